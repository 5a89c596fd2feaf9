/*
 * Exposes TIDN records to a web front end as JSON through MVC actions that all hand their work to
 * the injected business-layer services. Reads format the entities into anonymous objects,
 * resolving creator and editor user names and formatting dates with invariant culture. Creating a
 * TIDN builds a complete starting tenant in sequence: a root organization, child organizations
 * taken from data-dictionary details, an administrator role, an administrator user, and the
 * organization–role, organization–user and role–user links. Edits, the flag toggles and deletes
 * act only on the TIDN row, and a delete is refused while any organization, role or user still
 * refers to one of the ids. An upload action stores a posted file under a generated name and
 * returns its metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Security;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.SysModule.Controllers
{
	/// <summary>
	/// Relies on the inherited CurrentUserId and _ITUserBll for audit fields, creator and editor
	/// name lookups, and creating the administrator user.
	/// </summary>
	public class TIDNController : PublicController
	{
		#region IOC 容器负责注入实现类
		
		/// <summary>
		/// _ITIDNBll does every TIDN read, save and delete. Delete also uses the organization and
		/// role services for reference counts. The four mapping and dictionary services are used
		/// only on SubmitForm's creation path.
		/// </summary>
		public ITIDNBll _ITIDNBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        public ITRoleBll _ITRoleBll { get; set; }
        public ITOrgRoleMapBll _ITOrgRoleMapBll { get; set; }
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll { get; set; }
        #endregion
        
        #region 列表

        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tIDNOID)
		{
			// 计时器
			Stopwatch watch = CommonHelper.TimerStart();
			// jqgridparam is passed by ref and its total, page and records are read right after,
			// so this query must run before the JSON object is built.
			var result = _ITIDNBll.FindListByForeignKeys(ref jqgridparam, keywords);
			var jsonData = new
			{
				total = jqgridparam.total,  //总页数
				page = jqgridparam.page,   //当前页
				records = jqgridparam.records,  //总记录数
				costtime = CommonHelper.TimerEnd(watch),  //用时
				rows = from entity in result
				       select new
				       {
                           // Each row with a non-empty CreateUserId or EditUserId costs one user
                           // lookup. A page of 20 rows with both ids set makes 40 lookups.
                           CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,//创建人
                           EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,//修改人
					       entity.TIDNOID,
                           entity.OrganizeName,
                           entity.RootOrganizeId,
                           entity.TIDN_Flag,
                           entity.TIDN_ActivityFlag,
                           entity.Sys_Creater,
				           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : (Convert.ToDateTime(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
			               EditDate=entity.EditDate == null ? "":  ( Convert.ToDateTime(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),//修改时间
				           CreateTime=entity.CreateTime == null ? "":  ( Convert.ToDateTime(entity.CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           entity.CreateUserId,
                           entity.EditUserId, 
                           entity.EditContent, 
                           entity.IsTemp, 
                           entity.IsChecked, 
                           entity.IsValid, 
                           entity.DelFlag, 
                           entity.IsFlowEnd, 
                           entity.OrderNo}                            
			};
			// Null dates in the rows above become empty strings; others use the fixed pattern
			// yyyy-MM-dd HH:mm:ss, so the output does not depend on server culture.
			return Content(jsonData.ToJson());
		}
		#endregion
		
		#region 列表
		/// <summary>
		/// Returns a bare JSON array for dropdowns, with no paging totals, unlike ListJsonForGrid.
		/// </summary>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TIDNOID)
		{
		    IList<TIDN> result=new List<TIDN>();
            // A non-empty TIDNOID selects the single-id lookup; int.Parse throws FormatException
            // on non-numeric text such as "abc". Null or "" falls back to the keyword search.
            if (TIDNOID != null && TIDNOID != "")
                result = _ITIDNBll.FindListById(int.Parse(TIDNOID));
            else
                result = _ITIDNBll.FindListByForeignKeys(ref jqgridparam, keywords);
		    var ddlData = from entity in result
				       select new
				       {
                           // id and name repeat TIDNOID and OrganizeName so dropdown code can bind
                           // to generic keys while the original property names stay available.
                           id =entity.TIDNOID,
                           name=entity.OrganizeName ,
                           entity.TIDNOID,
                           entity.OrganizeName,
				       };
			return Content(ddlData.ToJson());
		}
        #endregion

        #region 获取数据
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action only.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
		{
            // KeyValue must be an integer string, or int.Parse throws before any lookup.
            TIDN entity = _ITIDNBll.LoadFromId(int.Parse(KeyValue));//传入对象，可急切加载

			// Same field set and formatting as one row of ListJsonForGrid, so one form can be
			// filled from either.
			var jsonData = new
			           {
                            CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,//创建人
                            EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,//修改人
				            entity.TIDNOID,
                            entity.OrganizeName,
                            entity.RootOrganizeId,
                            entity.TIDN_Flag,
                            entity.TIDN_ActivityFlag,
                            entity.Sys_Creater,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : (Convert.ToDateTime(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditDate = entity.EditDate == null ? "" : (Convert.ToDateTime(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),//修改时间
                            CreateTime = entity.CreateTime == null ? "" : (Convert.ToDateTime(entity.CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.CreateUserId,
                            entity.EditUserId,
                            entity.EditContent,
                            entity.IsTemp,
                            entity.IsChecked,
                            entity.IsValid,
                            entity.DelFlag,
                            entity.IsFlowEnd,
                            entity.OrderNo 
			            };
			return Content(jsonData.ToJson());
		}
		#endregion

		#region 提交数据
		[HttpPost]
		public ActionResult SubmitForm(string KeyValue, TIDN formT)
		{
            // Any exception from parsing or a save is turned into a JSON failure whose message
            // text comes from the exception. Records already saved before the failure are not
            // removed by this method.
            try
            {
                var entity = new TIDN();
                // An empty KeyValue means create; anything else means edit of that id.
                var msg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit only OrganizeName is taken from the posted form, with EditDate and
                    // EditUserId stamped. The flags and the linked organization, role and user
                    // records are left unchanged.
                    entity = _ITIDNBll.LoadFromId(int.Parse(KeyValue));
                    entity.OrganizeName = formT.OrganizeName;
                    entity.EditDate = DateTime.Now;//修改时间
                    entity.EditUserId = CurrentUserId;//修改人
                    _ITIDNBll.SaveOrUpdate(entity);
                }
                else
                {
                    entity.OrganizeName = formT.OrganizeName;
                    // A new TIDN starts with both TIDN_Flag and TIDN_ActivityFlag true, which is
                    // the state SetValid and SetVisible later toggle.
                    entity.TIDN_Flag = true;
                    entity.TIDN_ActivityFlag = true;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.CreateTime = DateTime.Now;//创建时间
                    entity.CreateUserId = CurrentUserId;//创建人Guid
                    entity.IsTemp = false;//非暂存
                    entity.IsValid = true;//正常
                    // The TIDN is saved before the dependent records, which take the entity object
                    // or its TIDNOID as their IDN value.
                    _ITIDNBll.SaveOrUpdate(entity);

                    //添加组织机构
                    TOrganize tOrganize= new TOrganize();
                    // The root organization's ParentId is Guid.Empty and its RootOrgOID is its own
                    // id, which marks it as the top of this TIDN's organization tree.
                    tOrganize.TOrganizeOID = Guid.NewGuid();
                    tOrganize.OrgName = formT.OrganizeName;
                    tOrganize.OrganizeType= "1";
                    tOrganize.ParentId = Guid.Empty;
                    tOrganize.RootOrgOID = tOrganize.TOrganizeOID;
                    tOrganize.TOrganize_Flag = true;
                    tOrganize.TOrganize_ActiveFlag = true;
                    tOrganize.IDN = entity;
                    tOrganize.CreateTime = DateTime.Now;//创建时间
                    tOrganize.CreateUserId = CurrentUserId;//创建人Guid
                    tOrganize.IsTemp = false;//非暂存
                    tOrganize.IsValid = true;//正常
                    _ITOrganizeBll.SaveOrUpdate(tOrganize);

                    IList<TDataDictionaryDetail> result = new List<TDataDictionaryDetail>();
                    JqGridParam jqgridparam = new JqGridParam();
                    //结构类型
                    result = _ITDataDictionaryDetailBll.FindListByPropertyHql(new[] { TDataDictionaryDetail.PropertyNameDataDictionary_Fk }, new[] { "13e7feb2-c53b-4b82-a8e1-04b21c842416" }, new[] { "=" }, "");
                    foreach (TDataDictionaryDetail detail in result)
                    {
                        //添加组织机构
                        TOrganize tOrganizeChild = new TOrganize();
                        tOrganizeChild.TOrganizeOID = Guid.NewGuid();
                        tOrganizeChild.OrgName = detail.FullName;
                        // The dictionary Code is used as both OrganizeCode and OrganizeType. The
                        // root organization uses type "1" and no code.
                        tOrganizeChild.OrganizeCode = detail.Code;
                        tOrganizeChild.OrganizeType = detail.Code;
                        // Children point to the root organization as both parent and root, giving
                        // a two-level tree.
                        tOrganizeChild.ParentId = tOrganize.TOrganizeOID;
                        tOrganizeChild.TOrganize_ActiveFlag = true;
                        tOrganizeChild.TOrganize_Flag = true;
                        tOrganizeChild.RootOrgOID = tOrganize.TOrganizeOID;
                        tOrganizeChild.IDN = entity;
                        tOrganizeChild.CreateTime = DateTime.Now;//创建时间
                        tOrganizeChild.CreateUserId = CurrentUserId;//创建人Guid
                        tOrganizeChild.IsTemp = false;//非暂存
                        tOrganizeChild.IsValid = true;//正常
                        _ITOrganizeBll.SaveOrUpdate(tOrganizeChild);
                    }

                    //添加角色
                    TRole tRole = new TRole();
                    tRole.TRoleOID = Guid.NewGuid();
                    // If the organization is named X, the role is named X followed by the
                    // administrator-role suffix. Its OrganizeID and CompanyID are both the root
                    // organization's id.
                    tRole.TRoleName = tOrganize.OrgName  + "机构管理员角色";
                    tRole.ParentId = Guid.Parse("00000000-0000-0000-0000-000000000001");
                    tRole.RoleDesc = "一个组织机构只有一个机构管理员，权限是创建本机构的子组织、角色及人员";
                    tRole.OrganizeID = tOrganize.TOrganizeOID;
                    tRole.RoleTypeCode = 0;
                    tRole.IDN = entity;
                    tRole.CompanyID = tOrganize.TOrganizeOID;
                    tRole.Sys_Creater = CurrentUserId;
                    tRole.Sys_CreateTime = DateTime.Now;
                    tRole.TRole_Flag = true;
                    tRole.TRole_ActiveFlag = true;
                    tRole.CreateTime = DateTime.Now;//创建时间
                    tRole.CreateUserId = CurrentUserId;//创建人Guid
                    tRole.IsTemp = false;//非暂存
                    tRole.IsValid = true;//正常
                    _ITRoleBll.SaveOrUpdate(tRole);

                    //添加组织角色映射表
                    TOrgRoleMap tOrgRoleMap = new TOrgRoleMap();
                    tOrgRoleMap.TOrgRoleMappOID = Guid.NewGuid();
                    // Links the new role to the root organization only, not to the child
                    // organizations.
                    tOrgRoleMap.TOrganize_Fk = tOrganize;
                    tOrgRoleMap.TRole_Fk = tRole;
                    tOrgRoleMap.TOrgRoleMap_Flag = true;
                    tOrgRoleMap.CreateTime = DateTime.Now;//创建时间
                    tOrgRoleMap.CreateUserId = CurrentUserId;//创建人Guid
                    tOrgRoleMap.IsTemp = false;//非暂存
                    tOrgRoleMap.IsValid = true;//正常
                    _ITOrgRoleMapBll.SaveOrUpdate(tOrgRoleMap);

                    //添加用户
                    TUser tUser = new TUser();
                    tUser.TUserOID = Guid.NewGuid();
                    tUser.UserName = tOrganize.OrgName + "管理员";
                    // UserCode and Account come from entity.TIDNOID as it stands after the earlier
                    // save. With TIDNOID 7, UserCode is "7" and Account is "admin7".
                    tUser.UserCode = entity.TIDNOID.ToString();
                    tUser.Account ="admin" + entity.TIDNOID.ToString();
                    // Stores the MD5 hex hash produced by FormsAuthentication of a fixed initial
                    // password, not the plain text.
                    tUser.Password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("admin", "MD5");
                    tUser.Sys_CreaterId = CurrentUserId;
                    tUser.Sys_CreateTime = DateTime.Now;
                    // The user is created with TUser_ActiveFlag false and TUser_Flag true.
                    tUser.TUser_ActiveFlag = false;
                    tUser.TUser_Flag = true;
                    tUser.CompanyID = tOrganize.TOrganizeOID;
                    // Unlike the organization and role, which reference the TIDN object, the
                    // user's IDN holds the integer TIDNOID.
                    tUser.IDN = entity.TIDNOID;
                    tUser.CreateTime = DateTime.Now;//创建时间
                    tUser.CreateUserId = CurrentUserId;//创建人Guid
                    tUser.IsValid = true;//正常
                    tUser.IsTemp = false;//非暂存
                    _ITUserBll.SaveOrUpdate(tUser);

                    //添加单位人员关系表
                    TOrgUserMap tOrgUserMap = new TOrgUserMap();
                    tOrgUserMap.TOrgUserMapOID = Guid.NewGuid();
                    // Attaches the administrator user to the root organization.
                    tOrgUserMap.TOrganize_Fk = tOrganize;
                    tOrgUserMap.TUser_Fk = tUser;
                    tOrgUserMap.TOrgRoleMap_Flag = true;
                    tOrgUserMap.CreateTime = DateTime.Now;//创建时间
                    tOrgUserMap.CreateUserId = CurrentUserId;//创建人Guid
                    tOrgUserMap.IsValid = true;//正常
                    tOrgUserMap.IsTemp = false;//非暂存
                    _ITOrgUserMapBll.SaveOrUpdate(tOrgUserMap);

                    //添加角色人员关系表
                    TRoleUserMap tRoleUserMap = new TRoleUserMap();
                    tRoleUserMap.TRoleUserMapOID = Guid.NewGuid();
                    // Gives the administrator user the new administrator role, completing the
                    // links between organization, role and user.
                    tRoleUserMap.TRole_Fk = tRole;
                    tRoleUserMap.TUser_Fk =tUser;
                    tRoleUserMap.TRoleUserMap_Flag = true;
                    tRoleUserMap.CreateTime = DateTime.Now;//创建时间
                    tRoleUserMap.CreateUserId = CurrentUserId;//创建人Guid
                    tRoleUserMap.IsValid = true;//正常
                    tRoleUserMap.IsTemp = false;//非暂存
                    _ITRoleUserMapBll.SaveOrUpdate(tRoleUserMap);
                }
                // Code "1" with Success true marks success on both paths; only the message text
                // differs between create and edit.
                var message = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(message.ToString());
            }
            catch (Exception ex)
            {
                var message = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(message.ToString());
            }
		}
		#endregion
		#region 启用/禁用
		/// <summary>
		/// Responds with plain text codes: "0" when no id is given, "1" when the record was
		/// switched off, "2" when it was switched on.
		/// </summary>
		public ActionResult SetValid(string TIDNOID)
		{
            if (!string.IsNullOrEmpty(TIDNOID))
            {

                var entity = new TIDN();
                // A non-numeric TIDNOID throws FormatException here; this action has no try/catch.
                entity = _ITIDNBll.FindEntityByGet(int.Parse(TIDNOID));//传入对象，立即加载
                int flag = 0;
                // TIDN_Flag and IsValid are always set to the same value. A record with TIDN_Flag
                // true ends with both false and returns "1"; otherwise both become true and it
                // returns "2".
                if (entity.TIDN_Flag == true)
                {
                    entity.IsValid = false;
                    entity.TIDN_Flag = false;
                    flag = 1;
                }
                else
                {
                    entity.IsValid = true;
                    entity.TIDN_Flag = true;
                    flag = 2;
                }

                _ITIDNBll.SaveOrUpdate(entity);
                return Content(flag.ToString());
            }
            else
            {
                return Content("0");
            }            
		}
		#endregion

        #region 是否显示子集
        /// <summary>
        /// Same response codes as SetValid, but only TIDN_ActivityFlag is flipped and IsValid is
        /// left as it was.
        /// </summary>
        public ActionResult SetVisible(string TIDNOID)
        {
            if (!string.IsNullOrEmpty(TIDNOID))
            {

                var entity = new TIDN();
                entity = _ITIDNBll.FindEntityByGet(int.Parse(TIDNOID));//传入对象，立即加载
                int flag = 0;
                if (entity.TIDN_ActivityFlag == true)
                {
                    entity.TIDN_ActivityFlag = false;
                    flag = 1;
                }
                else
                {
                    entity.TIDN_ActivityFlag = true;
                    flag = 2;
                }

                _ITIDNBll.SaveOrUpdate(entity);
                return Content(flag.ToString());
            }
            else
            {
                return Content("0");
            }
        }
        #endregion

        #region 删除数据

        [HttpPost]
        public ActionResult Delete(string KeyValues)
		{
			try {
				// Starts true and becomes false as soon as any id in the list has references; then
				// no id in the list is deleted.
				bool childExists = true;
				var msg = "删除失败。";

				// KeyValues is a comma-separated id list such as "3,5". Split always returns at
				// least one element, so the loop body runs at least once.
				string[] ids = KeyValues.Split(',');
				foreach (string id in ids) {
                    // The id string is compared against the IDN property of organizations, roles
                    // and users. For id "3" with two organizations, one role and one user
                    // referring to it, the sum is 4, and deletion is refused.
                    if (_ITOrganizeBll.FindCount(TOrganize.PropertyNameIDN, id) + _ITRoleBll.FindCount(TRole.PropertyNameIDN, id) + _ITUserBll.FindCount(TUser.PropertyNameIDN, id) > 0) childExists = false;
                    msg = "有被引用的地方，不能删除。";
                }

				// Deletion is all-or-nothing per request. Ids are only parsed as integers here, so
				// a non-numeric id fails inside the try and produces the failure message.
				if (childExists) {
					foreach (string id in ids) {
                        _ITIDNBll.Delete(int.Parse(id)); // 真删
					}
                    msg = "删除成功。";
				}
				// Success is true and Code is "1" whether or not rows were deleted; the message
				// distinguishes a refused delete from a completed one.
				var message = new JsonMessage { Success = true, Code = "1", Message = msg };
				return Content(message.ToString());
			} catch (Exception ex) {
				var message = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return Content(message.ToString());
			}
		}
		#endregion

        /// <summary>
        /// Saves one uploaded file and returns JSON holding its generated id, path, size and
        /// extension. FolderId is echoed back unchanged.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every call waits one second before doing any work.
                System.Threading.Thread.Sleep(1000);
                string strid = "";//错误信息

                //验证文件
                if (null == Filedata || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                var fileGuid = CommonHelper.GetGuid;
                long filesize = Filedata.ContentLength;//文件大小，单位字节
                string fileEextension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript flags are refused with a 404 before
                // anything is written.
                if (CommonHelper.IsServerScript(fileEextension))
                {
                    return HttpNotFound();
                }
                var createDate = DateTime.Now.ToString("yyyyMMdd");
                var createUserId = "userid";
                // The path has the form ~/Upload/File/userid/{yyyyMMdd}/{fileGuid}{extension}. An
                // upload of report.pdf is stored as {fileGuid}.pdf in that day's folder, and the
                // original name is kept only in the returned JSON.
                var savePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", createUserId, createDate, fileGuid, fileEextension);//文件保存的路径

                //创建文件夹，保存文件
                var path = Server.MapPath(savePath);
                var dir = Path.GetDirectoryName(path);
                // CreateDirectory creates any missing folders along the path and does nothing if
                // they already exist.
                Directory.CreateDirectory(dir);
                // An existing file at the generated path is left as it is and not overwritten,
                // though the metadata is returned either way.
                if (!System.IO.File.Exists(path))
                {
                    Filedata.SaveAs(path);//保存文件
                }
                var info = new
                {
                    FileId = fileGuid,
                    FolderId = FolderId,
                    FileName = Filedata.FileName,
                    FilePath = savePath,
                    Size = filesize.ToString(),
                    Type = fileEextension,
                    State = "",
                    Remark = "",
                    Description = ""
                };
                // ErrorInfo is always an empty string on this path; errors come back through the
                // catch below.
                var returnData = new { ErrorInfo = strid, PostInfo = info };
                return Content(returnData.ToJson());
            }
            catch (Exception ex)
            {
                // Failures return only the raw exception message as plain text, not the JSON shape
                // of a successful upload.
                return Content(ex.Message);
            }
        }
	}
}
