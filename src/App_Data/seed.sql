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

-- issue 8: meeting rooms: the menu rows of room maintenance, booking, booking search/approval and the booking home.
INSERT INTO TEntityActivity (TEntityActivityOID, Name, FuncPage, ParentId, OrderNo, IsToplevel, TEntityActivity_Flag, TEntityActivity_ActiveFlag) VALUES
('08000000-0000-0000-0000-000000000001', '会议室管理', '/BookMRModule/MeetRoomInfo/Index', '00000000-0000-0000-0000-000000000000', 801, 1, 1, 1),
('08000000-0000-0000-0000-000000000002', '会议室预订', '/BookMRModule/MeetRoomBookInfo/BookMRHome', '00000000-0000-0000-0000-000000000000', 802, 1, 1, 1),
('08000000-0000-0000-0000-000000000003', '预订查询与审批', '/BookMRModule/MeetRoomBookInfo/SearchMRBook', '00000000-0000-0000-0000-000000000000', 803, 1, 1, 1),
('08000000-0000-0000-0000-000000000004', '会议室预定首页', '/HomeBookMeetRoom/Accordionindex', '00000000-0000-0000-0000-000000000000', 804, 1, 1, 1);

INSERT INTO TRoleEntityMap (TRoleModuleMapOID, TRole_Fk, TModule_Fk, TRoleModuleMap_Flag, IsTemp, IsValid, CreateUserId, EditUserId) VALUES
('08000000-0000-0000-0000-000000000101', '00000000-0000-0000-0000-000000000001', '08000000-0000-0000-0000-000000000001', 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'),
('08000000-0000-0000-0000-000000000102', '00000000-0000-0000-0000-000000000001', '08000000-0000-0000-0000-000000000002', 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'),
('08000000-0000-0000-0000-000000000103', '00000000-0000-0000-0000-000000000001', '08000000-0000-0000-0000-000000000003', 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'),
('08000000-0000-0000-0000-000000000104', '00000000-0000-0000-0000-000000000001', '08000000-0000-0000-0000-000000000004', 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000');
