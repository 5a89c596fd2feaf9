-- First data of a new database, run once at start while there is no user (MvcApplication.Seed).
-- Tenant, root organization, admin role, user admin / admin (MD5 as SubmitSignin compares it), the menu.
INSERT INTO TIDN (TIDNOID, OrganizeName, RootOrganizeId, TIDN_Flag, TIDN_ActivityFlag, IsTemp, IsValid, CreateTime, CreateUserId, EditUserId, Sys_Creater)
VALUES (1, '总公司', '00000000-0000-0000-0000-000000000001', 1, 1, 0, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001');

INSERT INTO TOrganize (TOrganizeOID, OrgName, OrganizeCode, OrganizeType, ParentId, RootOrgOID, IDN, TOrganize_Flag, TOrganize_ActiveFlag, Enable, IsTemp, IsValid, OrderNo, CreateTime, CreateUserId, EditUserId, CompanyID)
VALUES ('00000000-0000-0000-0000-000000000001', '总公司', '1', '1', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001', 1, 1, 1, 1, 0, 1, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001');

INSERT INTO TRole (TRoleOID, TRoleName, RoleDesc, ParentId, OrganizeID, IDN, CompanyID, RolePost, RoleTypeCode, TRole_Flag, TRole_ActiveFlag, Enable, IsTemp, IsValid, IsMainRole, OrderNo, CreateTime, CreateUserId, EditUserId, Sys_Creater)
VALUES ('00000000-0000-0000-0000-000000000001', '系统管理员', '系统管理员角色', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001', 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', 0, 1, 1, 1, 0, 1, 1, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001');

INSERT INTO TUser (TUserOID, UserName, DomainName, Account, UserCode, Password, IDN, CompanyID, DeptID, DeptName, PartyBranch_FK, Gender, TUser_Flag, TUser_ActiveFlag, IsTemp, IsValid, DelFlag, OrderNo, CreateTime, CreateUserId, EditUserId, Sys_CreaterId)
VALUES ('00000000-0000-0000-0000-000000000001', '管理员', 'admin', 'admin', 'admin', '21232F297A57A5A743894A0E4A801FC3', 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000001', '总公司', '00000000-0000-0000-0000-000000000000', '1', 1, 1, 0, 1, 0, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001');

INSERT INTO TOrgUserMap (TOrgUserMapOID, TOrganize_Fk, TUser_Fk, TOrgRoleMap_Flag, IsTemp, IsValid, DelFlag, CreateTime, CreateUserId, EditUserId)
VALUES ('00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000001', 1, 0, 1, 0, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000');

INSERT INTO TRoleUserMap (TRoleUserMapOID, TRole_Fk, TUser_Fk, TRoleUserMap_Flag, IsMainRole, IsTemp, IsValid, DelFlag, CreateTime)
VALUES ('00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000001', 1, 1, 0, 1, 0, NOW());

-- Work item states of the workflow engine (WfMC style codes).
INSERT INTO TEntityWorkItemStatus (EntityWorkItemStatusCode, EntityWorkItemStatusName) VALUES
('open.running', '待办'), ('open.running.reading', '知会'), ('open.running.helping', '协办'), ('open.running.addsigned', '加签'),
('closed.completed', '已办'), ('closed.terminated', '终止');

-- The menu (TEntityActivity) and the admin role's access to it (TRoleEntityMap).
INSERT INTO TEntityActivity (TEntityActivityOID, Name, FuncPage, ParentId, OrderNo, IsToplevel, TEntityActivity_Flag, TEntityActivity_ActiveFlag) VALUES
('10000000-0000-0000-0000-000000000001', '待办事宜', '/HomeSysModule/TWorkItemList', '00000000-0000-0000-0000-000000000000', 1, 1, 1, 1),
('10000000-0000-0000-0000-000000000002', '已办事宜', '/HomeSysModule/MyFinishedWorkList', '00000000-0000-0000-0000-000000000000', 2, 1, 1, 1),
('10000000-0000-0000-0000-000000000003', '个人中心', '/HomeSysModule/PersonCenter', '00000000-0000-0000-0000-000000000000', 3, 1, 1, 1);

INSERT INTO TRoleEntityMap (TRoleModuleMapOID, TRole_Fk, TModule_Fk, TRoleModuleMap_Flag, IsTemp, IsValid, CreateUserId, EditUserId)
SELECT UUID(), '00000000-0000-0000-0000-000000000001', TEntityActivityOID, 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000' FROM TEntityActivity;

-- issue 9: ExaminationSystem (question bank, papers, online exams, marking, study materials).
-- Question classes: 1 is the root; the exam scores 2 (判断), 3 (单选) and 4 (多选) from their answers, 5 (简答) is marked.
INSERT INTO KExamQuesClass (QuesClassId, QuesClassName, QuesClassCode, ParentId, Enable, OrderNo, IsTemp, IsChecked, IsValid, DelFlag, IsFlowEnd, CreateUserId) VALUES
(1, '全部题型', 'ALL', 0, 1, 1, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
(2, '判断题', 'PD', 1, 1, 2, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
(3, '单选题', 'DX', 1, 1, 3, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
(4, '多选题', 'DDX', 1, 1, 4, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
(5, '简答题', 'JD', 1, 1, 5, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001');
INSERT INTO KExamQuesType (QuesTypeId, QuesTypeName, ClassesName, ParentId, Enable, OrderNo, CreateDate, IsTemp, IsChecked, IsValid, DelFlag, IsFlowEnd, CreateUserId) VALUES
('09000000-0000-0000-0000-000000000001', '全部题库', 'ALL', '00000000-0000-0000-0000-000000000000', 1, 1, NOW(), 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000002', '党章党规', 'DZDG', '09000000-0000-0000-0000-000000000001', 1, 2, NOW(), 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001');
INSERT INTO KExamPaperType (PaperTypeId, PaperTypeName, TypeName, ParentId, Enable, OrderNo, IsTemp, IsChecked, IsValid, DelFlag, IsFlowEnd, CreateUserId) VALUES
(1, '全部试卷', 'ALL', 0, 1, 1, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001'),
(2, '知识测试', 'ZSCS', 1, 1, 2, 0, 1, 1, 0, 0, '00000000-0000-0000-0000-000000000001');

-- Study material themes (KStudy.StudyType, read through TDicCfg PStudyStudyType) and file formats (KStudy.FileType).
INSERT INTO TDataDictionary (DataDictionaryOID, Code, FullName, ParentId, Enabled, IsTree, SortCode, CreateDate, EditDate) VALUES
('094d0ce4-5307-4704-84e1-61b30c295994', 'PStudyStudyType', '学习材料主题', '00000000-0000-0000-0000-000000000000', '1', 0, '1', NOW(), NOW()),
('a076a7e3-4635-4602-b65b-e7aba5248ed4', 'PStudyFileType', '学习材料格式', '00000000-0000-0000-0000-000000000000', '1', 0, '2', NOW(), NOW());
INSERT INTO TDataDictionaryDetail (DataDictionaryDetailOID, DataDictionary_Fk, Code, FullName, ParentId, Enabled, SortCode, CreateDate, CreateUserId, EditDate, EditUserId) VALUES
('09000000-0000-0000-0000-000000000101', '094d0ce4-5307-4704-84e1-61b30c295994', '1', '理论学习', '00000000-0000-0000-0000-000000000000', '1', '1', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000102', '094d0ce4-5307-4704-84e1-61b30c295994', '2', '典型案例', '00000000-0000-0000-0000-000000000000', '1', '2', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000103', '094d0ce4-5307-4704-84e1-61b30c295994', '3', '生动党课', '00000000-0000-0000-0000-000000000000', '1', '3', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000110', 'a076a7e3-4635-4602-b65b-e7aba5248ed4', '0', '图文', '00000000-0000-0000-0000-000000000000', '1', '1', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000111', 'a076a7e3-4635-4602-b65b-e7aba5248ed4', '1', '视频', '00000000-0000-0000-0000-000000000000', '1', '2', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001'),
('09000000-0000-0000-0000-000000000112', 'a076a7e3-4635-4602-b65b-e7aba5248ed4', '2', '文档', '00000000-0000-0000-0000-000000000000', '1', '3', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000001');
INSERT INTO TDicCfg (TDicCfgOID, TableFieldName, TDataDictionary_Fk, TDicCfg_Flag, IsTemp, IsValid, EditUserId, Sys_Creater) VALUES
('09000000-0000-0000-0000-000000000120', 'PStudyStudyType', '094d0ce4-5307-4704-84e1-61b30c295994', 1, 0, 1, '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001');

-- One study material with its document, for the PDF preview.
INSERT INTO KStudy (KStudyOID, StudyName, BusiniessType, StudyType, FileType, PV, CV, IDN, CompanyID, EditUserId, Sys_Creater, Sys_CreateTime, StartFlowFlag, IsFlowEnd, IsValid) VALUES
('09000000-0000-0000-0000-000000000201', '学习材料示例', 1, 1, 2, 0, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000', '00000000-0000-0000-0000-000000000001', NOW(), 0, 0, 1);
INSERT INTO TAppendixFile (TAppendixFileOID, Entity, EntityType, AppendixFileName, FilePath, FileType, UploadDate, UploadUser, IsValid) VALUES
('09000000-0000-0000-0000-000000000202', '09000000-0000-0000-0000-000000000201', '00000000-0000-0000-0000-000000000000', 'sample.docx', '~/Upload/KStudy/sample.docx', '.docx', NOW(), '00000000-0000-0000-0000-000000000001', 1);

-- The menu of the exams and study materials.
INSERT INTO TEntityActivity (TEntityActivityOID, Name, FuncPage, ParentId, OrderNo, IsToplevel, TEntityActivity_Flag, TEntityActivity_ActiveFlag) VALUES
('09000000-0000-0000-0000-000000000300', '在线考试与学习', '', '00000000-0000-0000-0000-000000000000', 90, 1, 1, 1),
('09000000-0000-0000-0000-000000000301', '题目分类', '/ExaminationSystem/KExamQuesClass/Index', '09000000-0000-0000-0000-000000000300', 1, 0, 1, 1),
('09000000-0000-0000-0000-000000000302', '题库类型', '/ExaminationSystem/KExamQuesType/Index', '09000000-0000-0000-0000-000000000300', 2, 0, 1, 1),
('09000000-0000-0000-0000-000000000303', '题库', '/ExaminationSystem/KExamQuestion/ManualMake', '09000000-0000-0000-0000-000000000300', 3, 0, 1, 1),
('09000000-0000-0000-0000-000000000304', '随机组卷', '/ExaminationSystem/KExamQuestion/RntMake', '09000000-0000-0000-0000-000000000300', 4, 0, 1, 1),
('09000000-0000-0000-0000-000000000305', '批量上传试题', '/ExaminationSystem/KExamQuestion/BulkUpload', '09000000-0000-0000-0000-000000000300', 5, 0, 1, 1),
('09000000-0000-0000-0000-000000000306', '试题分析', '/ExaminationSystem/KExamQuestion/QuesAnalyze', '09000000-0000-0000-0000-000000000300', 6, 0, 1, 1),
('09000000-0000-0000-0000-000000000307', '试卷分类', '/ExaminationSystem/KExamPaperType/ListTree', '09000000-0000-0000-0000-000000000300', 7, 0, 1, 1),
('09000000-0000-0000-0000-000000000308', '手工试卷', '/ExaminationSystem/KExamPaper/ManualPaper', '09000000-0000-0000-0000-000000000300', 8, 0, 1, 1),
('09000000-0000-0000-0000-000000000309', '我的考试', '/ExaminationSystem/KExamTestCard/AnsweredTCList', '09000000-0000-0000-0000-000000000300', 9, 0, 1, 1),
('09000000-0000-0000-0000-000000000310', '待阅试卷', '/ExaminationSystem/KExamTestCard/MarkList', '09000000-0000-0000-0000-000000000300', 10, 0, 1, 1),
('09000000-0000-0000-0000-000000000311', '成绩统计', '/ExaminationSystem/KExamTestCard/ScoreList', '09000000-0000-0000-0000-000000000300', 11, 0, 1, 1),
('09000000-0000-0000-0000-000000000312', '考试成绩分析', '/ExaminationSystem/KExamPaper/PaperListForAnalyze', '09000000-0000-0000-0000-000000000300', 12, 0, 1, 1),
('09000000-0000-0000-0000-000000000313', '我要学习', '/ExaminationSystem/KStudy/HomeList', '09000000-0000-0000-0000-000000000300', 13, 0, 1, 1),
('09000000-0000-0000-0000-000000000314', '学习材料', '/ExaminationSystem/KStudy/Index', '09000000-0000-0000-0000-000000000300', 14, 0, 1, 1),
('09000000-0000-0000-0000-000000000315', '廉洁专栏', '/ExaminationSystem/KStudy/ListForUncrruptedGov', '09000000-0000-0000-0000-000000000300', 15, 0, 1, 1),
('09000000-0000-0000-0000-000000000316', '学习大数据', '/ExaminationSystem/KStudy/AnalysisMaterials', '09000000-0000-0000-0000-000000000300', 16, 0, 1, 1),
('09000000-0000-0000-0000-000000000317', '我的收藏', '/ExaminationSystem/KStudyPreference/Index', '09000000-0000-0000-0000-000000000300', 17, 0, 1, 1),
('09000000-0000-0000-0000-000000000318', '领导人纪念日', '/ExaminationSystem/KLeaderBirth/Index', '09000000-0000-0000-0000-000000000300', 18, 0, 1, 1);
INSERT INTO TRoleEntityMap (TRoleModuleMapOID, TRole_Fk, TModule_Fk, TRoleModuleMap_Flag, IsTemp, IsValid, CreateUserId, EditUserId)
SELECT CONCAT('09000000-0000-0000-0001-', SUBSTRING(TEntityActivityOID, 25)), '00000000-0000-0000-0000-000000000001', TEntityActivityOID, 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'
FROM TEntityActivity WHERE TEntityActivityOID LIKE '09000000-0000-0000-0000-%';
