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

-- issue 12: meetings, activities, rules and intranet search
-- Entity types of the feedback rows (PFeedback.EntityType): code 1 meetings, 2 activities.
INSERT INTO TEntityType (TEntityTypeOID, EntityTypeCode, EntityTypeName, EntitiyTable, IsTemp, IsValid, CreateTime, CreateUserId, EditUserId) VALUES
('58976d1e-54f5-44dd-819d-f08f1c524192', '1', '会议', 'PMeeting', 0, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'),
('439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c', '2', '活动', 'PActivity', 0, 1, NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000');

-- Dictionaries: meeting types (PMeetingMeetingType) and activity types (PActivityType).
INSERT INTO TDataDictionary (DataDictionaryOID, Code, FullName, ParentId, CreateDate, EditDate, Enabled) VALUES
('12000000-0000-0000-0000-000000000101', 'PMeetingMeetingType', '会议类型', '00000000-0000-0000-0000-000000000000', NOW(), NOW(), '1'),
('e4309311-99f0-46ba-976e-3149efd02491', 'PActivityType', '活动类型', '00000000-0000-0000-0000-000000000000', NOW(), NOW(), '1');
INSERT INTO TDataDictionaryDetail (DataDictionaryDetailOID, DataDictionary_Fk, Code, FullName, SortCode, ParentId, CreateDate, CreateUserId, EditDate, EditUserId, Enabled) VALUES
('12000000-0000-0000-0000-000000000111', '12000000-0000-0000-0000-000000000101', '1', '支部党员大会', '1', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1'),
('12000000-0000-0000-0000-000000000112', '12000000-0000-0000-0000-000000000101', '2', '支部委员会', '2', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1'),
('12000000-0000-0000-0000-000000000113', '12000000-0000-0000-0000-000000000101', '3', '党小组会', '3', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1'),
('12000000-0000-0000-0000-000000000114', '12000000-0000-0000-0000-000000000101', '4', '党课', '4', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1'),
('12000000-0000-0000-0000-000000000121', 'e4309311-99f0-46ba-976e-3149efd02491', '1', '主题党日', '1', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1'),
('12000000-0000-0000-0000-000000000122', 'e4309311-99f0-46ba-976e-3149efd02491', '2', '志愿服务', '2', '00000000-0000-0000-0000-000000000000', NOW(), '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000', '1');
INSERT INTO TDicCfg (TDicCfgOID, TableFieldName, TDataDictionary_Fk, TDicCfg_Flag, IsTemp, IsValid, Sys_Creater, Sys_CreateTime, EditUserId) VALUES
('12000000-0000-0000-0000-000000000131', 'PMeetingMeetingType', '12000000-0000-0000-0000-000000000101', 1, 0, 1, '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000'),
('12000000-0000-0000-0000-000000000132', 'PActivityType', 'e4309311-99f0-46ba-976e-3149efd02491', 1, 0, 1, '00000000-0000-0000-0000-000000000001', NOW(), '00000000-0000-0000-0000-000000000000');

-- The menu of the meetings, activities, rules and intranet pages.
INSERT INTO TEntityActivity (TEntityActivityOID, Name, FuncPage, ParentId, OrderNo, IsToplevel, TEntityActivity_Flag, TEntityActivity_ActiveFlag) VALUES
('12000000-0000-0000-0000-000000000001', '支部会议', '/PartyPlatform/PMeeting/BranchMeetingList', '00000000-0000-0000-0000-000000000000', 1201, 1, 1, 1),
('12000000-0000-0000-0000-000000000002', '我的会议', '/PartyPlatform/PMeeting/MyMeetingList', '00000000-0000-0000-0000-000000000000', 1202, 1, 1, 1),
('12000000-0000-0000-0000-000000000003', '会议统计', '/PartyPlatform/PMeeting/AnalysisMeeting', '00000000-0000-0000-0000-000000000000', 1203, 1, 1, 1),
('12000000-0000-0000-0000-000000000004', '会议议题', '/PartyPlatform/PMeetingIssue/Index', '00000000-0000-0000-0000-000000000000', 1204, 1, 1, 1),
('12000000-0000-0000-0000-000000000005', '业务关联', '/PartyPlatform/PBusinessRelation/BuildRelationship', '00000000-0000-0000-0000-000000000000', 1205, 1, 1, 1),
('12000000-0000-0000-0000-000000000006', '工作开展目录', '/PartyPlatform/PBusinessOpen/BusinessOpenDir', '00000000-0000-0000-0000-000000000000', 1206, 1, 1, 1),
('12000000-0000-0000-0000-000000000007', '党员活动', '/PartyPlatform/PActivity/HomeActivityList', '00000000-0000-0000-0000-000000000000', 1207, 1, 1, 1),
('12000000-0000-0000-0000-000000000008', '规章', '/PartyPlatform/PRules/QueryList', '00000000-0000-0000-0000-000000000000', 1208, 1, 1, 1),
('12000000-0000-0000-0000-000000000009', '制度', '/PartyPlatform/PRegime/QueryList', '00000000-0000-0000-0000-000000000000', 1209, 1, 1, 1),
('12000000-0000-0000-0000-000000000010', '督查', '/PartyPlatform/PSupervision/QueryList', '00000000-0000-0000-0000-000000000000', 1210, 1, 1, 1),
('12000000-0000-0000-0000-000000000011', '内网检索', '/PartyPlatform/Intranet/Index', '00000000-0000-0000-0000-000000000000', 1211, 1, 1, 1);
INSERT INTO TRoleEntityMap (TRoleModuleMapOID, TRole_Fk, TModule_Fk, TRoleModuleMap_Flag, IsTemp, IsValid, CreateUserId, EditUserId)
SELECT UUID(), '00000000-0000-0000-0000-000000000001', TEntityActivityOID, 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000' FROM TEntityActivity WHERE TEntityActivityOID LIKE '12000000-%';
