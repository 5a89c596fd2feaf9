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

-- issue 3: SysModule users, organizations, roles and permissions: the menu and the organization structure types a new tenant gets.
INSERT INTO TEntityActivity (TEntityActivityOID, Name, FuncPage, ParentId, OrderNo, IsToplevel, TEntityActivity_Flag, TEntityActivity_ActiveFlag) VALUES
('03000000-0000-0000-0000-000000000001', '系统管理', '', '00000000-0000-0000-0000-000000000000', 30, 1, 1, 1),
('03000000-0000-0000-0000-000000000002', '用户管理', '/SysModule/TUser/Export', '03000000-0000-0000-0000-000000000001', 1, 0, 1, 1),
('03000000-0000-0000-0000-000000000003', '用户导入', '/SysModule/TUser/Import', '03000000-0000-0000-0000-000000000001', 2, 0, 1, 1),
('03000000-0000-0000-0000-000000000004', '党员名册', '/SysModule/TUser/PartyUserList', '03000000-0000-0000-0000-000000000001', 3, 0, 1, 1),
('03000000-0000-0000-0000-000000000005', '党员统计', '/SysModule/TUser/AnalysisPartyMember', '03000000-0000-0000-0000-000000000001', 4, 0, 1, 1),
('03000000-0000-0000-0000-000000000006', '修改密码', '/SysModule/TUser/ChangePassword', '03000000-0000-0000-0000-000000000001', 5, 0, 1, 1),
('03000000-0000-0000-0000-000000000007', '个人信息', '/SysModule/TUser/EditPersonalInfo', '03000000-0000-0000-0000-000000000001', 6, 0, 1, 1),
('03000000-0000-0000-0000-000000000008', '组织机构', '/SysModule/TOrganize/ListTreeForBackground', '03000000-0000-0000-0000-000000000001', 7, 0, 1, 1),
('03000000-0000-0000-0000-000000000009', '租户管理', '/SysModule/TIDN/Index', '03000000-0000-0000-0000-000000000001', 8, 0, 1, 1),
('03000000-0000-0000-0000-000000000010', '角色管理', '/SysModule/TRole/RoleList', '03000000-0000-0000-0000-000000000001', 9, 0, 1, 1),
('03000000-0000-0000-0000-000000000011', '岗位管理', '/SysModule/TRole/PostList', '03000000-0000-0000-0000-000000000001', 10, 0, 1, 1),
('03000000-0000-0000-0000-000000000012', '用户角色', '/SysModule/TRoleUserMap/Index', '03000000-0000-0000-0000-000000000001', 11, 0, 1, 1),
('03000000-0000-0000-0000-000000000013', '用户机构', '/SysModule/TOrgUserMap/Index', '03000000-0000-0000-0000-000000000001', 12, 0, 1, 1),
('03000000-0000-0000-0000-000000000014', '机构角色', '/SysModule/TOrgRoleMap/Index', '03000000-0000-0000-0000-000000000001', 13, 0, 1, 1),
('03000000-0000-0000-0000-000000000015', '角色菜单', '/SysModule/TRoleEntityMap/Index', '03000000-0000-0000-0000-000000000001', 14, 0, 1, 1),
('03000000-0000-0000-0000-000000000016', '页面元素', '/SysModule/TModuleElement/Index', '03000000-0000-0000-0000-000000000001', 15, 0, 1, 1),
('03000000-0000-0000-0000-000000000017', '动作模型', '/SysModule/TActModel/Index', '03000000-0000-0000-0000-000000000001', 16, 0, 1, 1),
('03000000-0000-0000-0000-000000000018', '活动权限', '/SysModule/TEntityActPermission/Index', '03000000-0000-0000-0000-000000000001', 17, 0, 1, 1),
('03000000-0000-0000-0000-000000000019', '授权规则', '/SysModule/TAuthRule/Index', '03000000-0000-0000-0000-000000000001', 18, 0, 1, 1),
('03000000-0000-0000-0000-000000000020', '群组', '/SysModule/TGroup/Index', '03000000-0000-0000-0000-000000000001', 19, 0, 1, 1),
('03000000-0000-0000-0000-000000000021', '项目组', '/SysModule/TProjectTeam/Index', '03000000-0000-0000-0000-000000000001', 20, 0, 1, 1);

INSERT INTO TRoleEntityMap (TRoleModuleMapOID, TRole_Fk, TModule_Fk, TRoleModuleMap_Flag, IsTemp, IsValid, CreateUserId, EditUserId)
SELECT CONCAT('03000001', SUBSTRING(TEntityActivityOID, 9)), '00000000-0000-0000-0000-000000000001', TEntityActivityOID, 1, 0, 1, '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'
FROM TEntityActivity WHERE TEntityActivityOID LIKE '03000000-%';

INSERT INTO TDataDictionary (DataDictionaryOID, Code, FullName, ParentId, Enabled, SortCode, CreateDate, EditDate) VALUES
('13e7feb2-c53b-4b82-a8e1-04b21c842416', 'OrgStructureType', '机构类型', '00000000-0000-0000-0000-000000000000', '1', '1', NOW(), NOW());
INSERT INTO TDataDictionaryDetail (DataDictionaryDetailOID, DataDictionary_Fk, Code, FullName, ParentId, Enabled, SortCode, CreateDate, EditDate, CreateUserId, EditUserId) VALUES
('03000002-0000-0000-0000-000000000001', '13e7feb2-c53b-4b82-a8e1-04b21c842416', '1', '行政机构', '00000000-0000-0000-0000-000000000000', '1', '1', NOW(), NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000'),
('03000002-0000-0000-0000-000000000002', '13e7feb2-c53b-4b82-a8e1-04b21c842416', '2', '党组织', '00000000-0000-0000-0000-000000000000', '1', '2', NOW(), NOW(), '00000000-0000-0000-0000-000000000001', '00000000-0000-0000-0000-000000000000');
