/*
 * Serves JSON for the records that link organizations to users (TOrgUserMap). It covers a paged
 * grid, dropdown lists, a single record, create and edit, bulk delete and a file upload, plus
 * lookups of users under organizations and of the people in charge of them. Each action queries
 * through the business-layer properties, turns entities into anonymous objects with flattened
 * foreign-key ids and names, and returns them as text through JsonHelper. Grid queries take a
 * JqGridParam by ref, so the business layer can write total, page and records into it, and these
 * are read back after the query. Write actions never let an exception escape; they return a
 * JsonMessage string with Code "1" on success or "-1" on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Web.Security;
using System.Web.SessionState;
using System.Threading;
using ZalraRen.Service;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Dynamic;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// The business-layer dependencies are public settable properties. They must be set from
    /// outside before any action runs, because each action dereferences them without a null check.
    /// </summary>
    public class TOrgUserMapController : PublicController
    {
        #region 公共属性

        /// <summary>
        /// The main store for mapping rows, used by the grid, dropdown, form, delete and lookup
        /// actions.
        /// </summary>
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        public ITOrganizeBll _ITOrganizeBll { get; set; }

        public ITOrgRoleMapBll _ITOrgRoleMapBll { get; set; }

        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }

        #endregion

        #region Json数据输出相关

        /// <summary>
        /// The grid sends the names of projected columns as sidx. The two that come from related
        /// entities are rewritten to entity property paths so the query can sort on them.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TOrganize_Fk, string TUser_Fk, string tOrgUserMapOID)
        {
            var stopwatch = CommonHelper.TimerStart();
            // Example: sidx "TOrganize_FkName" becomes "TOrganize_Fk.OrgName", so rows sort by the
            // linked organization's name. Any other sidx passes through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TOrganize_FkName")
            {
                jqgridparam.sidx = "TOrganize_Fk.OrgName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TUser_FkName")
            {
                jqgridparam.sidx = "TUser_Fk.UserName";
            }

            // Filters by keywords and by the organization and user ids. The ref argument comes
            // back carrying the paging figures that obj reads below.
            var listT = _ITOrgUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TOrganize_Fk, TUser_Fk);
            // Each row looks up the creator's and editor's names with one FindEntityByGet call per
            // id, so a page of n rows costs up to 2n extra lookups. An empty Guid gives "" without
            // a lookup. A missing link or a null date also becomes "" instead of null.
            var rows = listT.Select(entity => new
            {
                CreateUserId_Name = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUserId_Name = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                TOrgUserMapOID = entity.TOrgUserMapOID,
                TOrgRoleMap_Flag = entity.TOrgRoleMap_Flag,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                TOrganize_FkOID = entity.TOrganize_Fk == null ? Guid.Empty : entity.TOrganize_Fk.TOrganizeOID,
                TOrganize_FkName = entity.TOrganize_Fk == null ? "" : entity.TOrganize_Fk.OrgName,
                TUser_FkOID = entity.TUser_Fk == null ? Guid.Empty : entity.TUser_Fk.TUserOID,
                TUser_FkName = entity.TUser_Fk == null ? "" : entity.TUser_Fk.UserName,
            });

            // total, page and records are read after the query, so they hold whatever the business
            // layer wrote into jqgridparam. costtime is the time elapsed since the stopwatch
            // started when the action began.
            var obj = new
            {
                total = jqgridparam.total,                                              ///总页数
                page = jqgridparam.page,                                                ///当前页
                records = jqgridparam.records,                                          ///总记录数
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = rows                                                             ///行数据
            };
            return Content(JsonHelper.ToJson(obj));
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TOrganize_Fk, string TUser_Fk, string TOrgUserMapOID)
        {
            IList<TOrgUserMap> listT = new List<TOrgUserMap>();
            // A non-empty record id takes precedence over the keyword and foreign-key filters. A
            // malformed id throws from Guid.Parse, and this action has no try/catch around it.
            if (TOrgUserMapOID != null && TOrgUserMapOID != "")
            {
                listT = _ITOrgUserMapBll.FindListById(Guid.Parse(TOrgUserMapOID));
            }
            else
            {
                listT = _ITOrgUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TOrganize_Fk, TUser_Fk);
            }
            // text and name carry the unit name of TOrganize_Fk, or "" when no unit is linked.
            var listTddl = listT.Select(entity => new { id = entity.TOrgUserMapOID, text = entity.TOrganize_Fk == null ? "" : entity.TOrganize_Fk.OrgName, value = entity.TOrgUserMapOID, name = entity.TOrganize_Fk == null ? "" : entity.TOrganize_Fk.OrgName });

            return Content(JsonHelper.ToJson(listTddl));
        }

        /// <summary>
        /// Returns one record in the same shape as a grid row. The one difference is that dates are
        /// formatted with the invariant culture. ValidateInput(false) turns off request validation
        /// for this action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must be a valid Guid. The code then dereferences the loaded entity, so the
            // id has to match an existing record.
            var t = _ITOrgUserMapBll.LoadFromId(Guid.Parse(KeyValue));

            var obj = new
            {
                CreateUserId_Name = t.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(t.CreateUserId).UserName,
                EditUserId_Name = t.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(t.EditUserId).UserName,
                TOrgUserMapOID = t.TOrgUserMapOID,
                TOrgRoleMap_Flag = t.TOrgRoleMap_Flag,
                EditDate = t.EditDate == null ? "" : ((DateTime)t.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = t.CreateTime == null ? "" : ((DateTime)t.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = t.CreateUserId,
                EditUserId = t.EditUserId,
                EditContent = t.EditContent,
                IsTemp = t.IsTemp,
                IsChecked = t.IsChecked,
                IsValid = t.IsValid,
                OrderNo = t.OrderNo,
                DelFlag = t.DelFlag,
                IsFlowEnd = t.IsFlowEnd,
                TOrganize_FkOID = t.TOrganize_Fk == null ? Guid.Empty : t.TOrganize_Fk.TOrganizeOID,
                TOrganize_FkName = t.TOrganize_Fk == null ? "" : t.TOrganize_Fk.OrgName,
                TUser_FkOID = t.TUser_Fk == null ? Guid.Empty : t.TUser_Fk.TUserOID,
                TUser_FkName = t.TUser_Fk == null ? "" : t.TUser_Fk.UserName,
            };
            return Content(JsonHelper.ToJson(obj));
        }

        //增加
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TOrgUserMap formT, string TOrganize_Fk, string TUser_Fk)
        {
            // Any exception from parsing, loading or saving is caught below and returned as a
            // failure message that carries the exception text.
            try
            {
                TOrgUserMap t = new TOrgUserMap();
                // The add message is chosen only when KeyValue is exactly the empty string. Any
                // other value selects the edit message.
                string operation = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Edit path: reloads the stored record and stamps the edit time and the
                    // current user. Creation fields and flags keep their stored values.
                    t = _ITOrgUserMapBll.LoadFromId(Guid.Parse(KeyValue));
                    t.EditDate = System.DateTime.Now;
                    t.EditUserId = CurrentUserId;
                    // On edit, the chosen user's CompanyID is set to the chosen organization and
                    // saved before the mapping is saved. Both ids must parse as Guids, or nothing
                    // is saved. If a later step fails, the user update has already been issued.
                    TUser user = new TUser();
                    user = _ITUserBll.LoadFromId(Guid.Parse(TUser_Fk));
                    user.CompanyID = Guid.Parse(TOrganize_Fk);
                    _ITUserBll.SaveOrUpdate(user);

                }
                else
                {
                    //主键
                    t.TOrgUserMapOID = Guid.NewGuid();
                    // New records get a fresh key, a creation stamp by the current user, and the
                    // flags TOrgRoleMap_Flag true, IsTemp false and IsValid true.
                    t.TOrgRoleMap_Flag = true;
                    t.CreateTime = System.DateTime.Now;
                    t.CreateUserId = CurrentUserId;
                    t.IsTemp = false;
                    t.IsValid = true;
                }

                //ToOne属性赋值（保存ID和Name，以保持与列表一致）

                if (!TOrganize_Fk.IsNullOrEmpty())
                {
                    // Links are stored as loaded entities rather than raw ids. An empty id sets
                    // the link to null, so on edit it clears a previously set organization or
                    // user.
                    t.TOrganize_Fk = _ITOrganizeBll.LoadFromId(Guid.Parse(TOrganize_Fk));
                }
                else
                    t.TOrganize_Fk = null;
                if (!TUser_Fk.IsNullOrEmpty())
                {
                    t.TUser_Fk = _ITUserBll.LoadFromId(Guid.Parse(TUser_Fk));
                }
                else
                    t.TUser_Fk = null;


                // One call persists both a newly built record and a reloaded one.
                _ITOrgUserMapBll.SaveOrUpdate(t);
                var resultContent = new JsonMessage { Success = true, Code = "1", Message = operation };
                return Content(resultContent.ToString());
            }
            catch (Exception ex)
            {
                var resultContent = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(resultContent.ToString());
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool canEdit = true;
                string operation = "删除失败。";
                // KeyValues is a comma-separated list of ids. For example, "a,b" yields two
                // entries, and each is parsed and deleted in turn.
                string[] IDs = KeyValues.Split(',');
                foreach (var id in IDs)
                {
                    operation = "有被引用的地方，不能删除。";
                }
                if (canEdit)
                {
                    // Deletes run one at a time in list order. A malformed or failing id throws
                    // partway, after the earlier ids have already been deleted, and the catch then
                    // reports failure.
                    foreach (var id in IDs)
                    {
                        _ITOrgUserMapBll.Delete(Guid.Parse(id));
                    }
                    // The success message replaces any earlier one once every delete has returned.
                    operation = "删除成功。";
                }
                var resultContent = new JsonMessage { Success = true, Code = "1", Message = operation };
                return Content(resultContent.ToString());
            }
            catch (Exception ex)
            {
                var resultContent = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(resultContent.ToString());
            }
        }

        /// <summary>
        /// Saves one posted file under ~/Upload/File/userid/&lt;yyyyMMdd&gt;/&lt;generated
        /// id&gt;&lt;extension&gt; and returns its metadata for the uploader.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Each upload waits one second, blocking its request thread, before any check is
                // made.
                Thread.Sleep(1000);
                string errorInfo = "";
                // A missing file, a file with no name or a zero-length file returns 404 rather
                // than the JSON error shape.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                string guid = CommonHelper.GetGuid;
                long FileSize = Filedata.ContentLength;//文件大小
                string FileEextension = Path.GetExtension(Filedata.FileName);//后缀名
                // Extensions that CommonHelper.IsServerScript flags are refused with an error JSON
                // before anything touches the disk.
                if (CommonHelper.IsServerScript(FileEextension))
                {
                    errorInfo = "不支持的文件类型。";
                    return Content(JsonHelper.ToJson(new { error = errorInfo }));
                }
                string date2 = DateTime.Now.ToString("yyyyMMdd");
                string ModelName = "userid";

                // The folder path is fixed as "userid", while the ModelName in the response is "".
                // Example: a ".pdf" upload lands at ~/Upload/File/userid/<today as
                // yyyyMMdd>/<guid>.pdf.
                string path = string.Format("~/Upload/File/{0}/{1}/{2}{3}", ModelName, date2, guid, FileEextension);
                string fullFileName = Server.MapPath(path);
                string fullFolder = Path.GetDirectoryName(fullFileName);
                // CreateDirectory does nothing when the folder already exists, so all uploads on
                // the same day share one folder.
                Directory.CreateDirectory(fullFolder);

                // An existing file at the computed path is left untouched. The response below is
                // still returned with that path as though the file had been saved.
                if (!System.IO.File.Exists(fullFileName))
                    {
                        Filedata.SaveAs(fullFileName);
                    }
                    // On success, error is "". The reply echoes FolderId, the client's file name,
                    // the virtual path, the size as a string and the extension.
                    var savedata = new
                    {
                        error = errorInfo,
                        newFile = new
                        {
                            FileId = guid,
                            FolderId = FolderId,
                            FileName = Filedata.FileName,
                            FilePath = path,
                            FileSize = FileSize.ToString(),
                            FileEextension = FileEextension,
                            ThumbnailPath = "",
                            ModelName = ""
                        }
                    };
                    return (Content(JsonHelper.ToJson(savedata)));
            }
            catch (Exception ex)
            {
                // Exceptions return the bare message text, not JSON, so the client receives a
                // different shape in this case.
                return Content(ex.Message);
            }
        }

		//
		// GET: /TOrgUserMap/TOrganize_FkListJsonForDdl/
		public ActionResult TOrganize_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TOrganizeOID)
		{
			IList<TOrganize> listT = new List<TOrganize>();
			// Organization dropdown, built like ListJsonForDdl. A non-empty id returns that
			// organization; otherwise the keyword search is used. id and value carry the key, and
			// text and name carry OrgName.
			if (TOrganizeOID != null && TOrganizeOID != "")
			{
				listT = _ITOrganizeBll.FindListById(Guid.Parse(TOrganizeOID));
			}
			else
			{
				listT = _ITOrganizeBll.FindListByKeyWords(ref jqgridparam, keywords);
			}
			var listTddl = listT.Select(entity => new { id = entity.TOrganizeOID, text = entity.OrgName, value = entity.TOrganizeOID, name = entity.OrgName });
			return Content(JsonHelper.ToJson(listTddl));
		}
		//
		// GET: /TOrgUserMap/TUser_FkListJsonForDdl/
		public ActionResult TUser_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserOID)
		{
			IList<TUser> listT = new List<TUser>();
			// User dropdown with the same logic. FindListByKeyWords receives null as its third
			// filter argument.
			if (TUserOID != null && TUserOID != "")
			{
				listT = _ITUserBll.FindListById(Guid.Parse(TUserOID));
			}
			else
			{
				listT = _ITUserBll.FindListByKeyWords(ref jqgridparam, keywords, null);
			}
			var listTddl = listT.Select(entity => new { id = entity.TUserOID, text = entity.UserName, value = entity.TUserOID, name = entity.UserName });
			return Content(JsonHelper.ToJson(listTddl));
		}

        /// <summary>
        /// 根据组织机构取其下的人员（组织机构时中心组用）
        /// </summary>
        /// <returns></returns>
        public ActionResult GetPersonForCompany()
        {
            return null;
        }

        /// <summary>
        /// 根据组织机构取其下的人员（组织机构时组织部用）
        /// </summary>
        /// <param name="OrganizeOIDs"></param>
        /// <returns></returns>
        public ActionResult GetPersonForOrg(JqGridParam jqgridparam, string OrganizeOIDs,string UserName="")
        {
            // For each comma-separated organization id, the users are gathered in one of two ways.
            // Organizations with OrganizeType "2" take users by branch membership through
            // FindBranchUserList; all others go through FindPersonListForCenternOrg. Results are
            // appended without merging, so a user reached from two ids appears twice.
            var stopwatch = CommonHelper.TimerStart();
            List<TUser> retUsers = new List<TUser>();
            List<string> OrgList = new List<string>();

            if (!string.IsNullOrEmpty(OrganizeOIDs))
            {
                OrgList = OrganizeOIDs.Split(',').ToList();
                foreach (var str in OrgList)
                {
                    var entity = _ITOrganizeBll.FindEntityByGet(Guid.Parse(str));
                    if (entity.OrganizeType == "2") //支部
                    {
                        retUsers.AddRange(FindBranchUserList(str));
                    }
                    else
                    {
                        retUsers.AddRange(_ITOrgUserMapBll.FindPersonListForCenternOrg(str));
                    }
                }
            }
            // The loop walks backwards so that RemoveAt does not shift entries it has not yet
            // visited. A user is dropped only when both DomainName and Account are non-empty and
            // either contains "admin" in any case. For example, Account "SysAdmin" with DomainName
            // "corp" is removed, but an empty DomainName keeps the user.
            for (int i = retUsers.Count - 1; i >= 0; i--) //去除admin账户
            {
                if (!retUsers[i].DomainName.IsNullOrEmpty() && !retUsers[i].Account.IsNullOrEmpty())
                {
                    if (retUsers[i].DomainName.ToLower().Contains("admin") || retUsers[i].Account.ToLower().Contains("admin"))
                    {
                        retUsers.RemoveAt(i);
                    }
                }
            }

            // The name filter is a case-sensitive substring match applied after the admin removal.
            // A user whose UserName is null would throw here.
            if (!string.IsNullOrEmpty(UserName)) //模糊查询下属人员
            {
                retUsers = retUsers.Where(i => i.UserName.Contains(UserName)).ToList();
            }

            // id and text both carry UserName, while value carries TUserOID. Nothing here passes
            // jqgridparam to a query, so total, page and records echo the bound request values,
            // and the full list is returned unpaged.
            var retjsonstr = retUsers.Select(entity => new { id = entity.UserName, text = entity.UserName, value = entity.TUserOID, name = entity.UserName });
            var obj = new
            {
                total = jqgridparam.total,                                              ///总页数
                page = jqgridparam.page,                                                ///当前页
                records = jqgridparam.records,                                          ///总记录数
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = retjsonstr                                                            ///行数据
            };

            return Content(JsonHelper.ToJson(obj));
        }

        /// <summary>
        /// 根据支部ID获取用户列表
        /// </summary>
        /// <param name="branchid"></param>
        /// <returns></returns>
        public List<TUser> FindBranchUserList(string branchid)
        {
            // The three arrays are parallel: position i pairs a property name, a value and an
            // operator. Here they form the single condition PartyBranch_FK = branchid.
            string[] strPropertyNames = new string[] { TUser.PropertyNamePartyBranch_FK };
            string[] strMysqlOp = new string[] { "=" };
            string[] ids = new string[] { branchid };
            return _ITUserBll.FindListByPropertyHql(strPropertyNames, ids, strMysqlOp, "").ToList();
        }

        #endregion 

        /// <summary>
        /// 根据机构取负责人
        /// </summary>
        /// <param name="OrganizeOIDs"></param>
        /// <returns></returns>
        public ActionResult GetPersonInChargeForOrg(string OrganizeOIDs)
        {
            // Collects the people in charge for each comma-separated organization id. Null or
            // empty results are skipped and duplicates are kept. An empty OrganizeOIDs returns an
            // empty list.
            List<TUser> retUsers = new List<TUser>();
            IList<TUser> user = new List<TUser>();
            List<string> OrgList = new List<string>();

            if (!string.IsNullOrEmpty(OrganizeOIDs))
            {
                OrgList = OrganizeOIDs.Split(',').ToList();
                foreach (var str in OrgList)
                {
                    user = _ITUserBll.FindPersonInChargeListForCenternOrg(str);
                    if (user != null && user.Count > 0)
                    {
                        retUsers.AddRange(user);
                    }
                    user = null;
                }
            }

            var retjsonstr = retUsers.Select(entity => new { id = entity.UserName, text = entity.UserName, value = entity.TUserOID, name = entity.UserName });
            return Content(JsonHelper.ToJson(retjsonstr));
        }

        /// <summary>
        /// 根据用户ID取其挂靠单位的分管领导
        /// </summary>
        /// <param name="userOID"></param>
        /// <returns></returns>
        public ActionResult GetPersonInChargeForUser(string userOID)
        {
            IList<TUser> retUsers = new List<TUser>();
            try
            {
                JqGridParam jqgridparam = new JqGridParam();
                IList<TOrgUserMap> OrgUserMaps = new List<TOrgUserMap>();
                // An empty userOID falls back to the current user's mappings.
                if (string.IsNullOrEmpty(userOID))
                {
                    OrgUserMaps = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString());
                }
                else
                {
                    OrgUserMaps = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, userOID);
                }

                JqGridParam jqgridparam2 = new JqGridParam();
                IList<TOrgRoleMap> roleMaps = new List<TOrgRoleMap>();
                IList<TRole> roles = new List<TRole>();
                // Chain: the user's mappings give organizations, each organization's role maps
                // give roles, and only maps with IsMainRole equal to true contribute. A mapping
                // with no organization throws here, and the catch below reports it.
                foreach (var orgUserMap in OrgUserMaps)
                {
                    string[] strPropertyNames = new string[] { TOrgRoleMap.PropertyNameTOrganize_Fk };
                    string[] ids = new string[] { orgUserMap.TOrganize_Fk.TOrganizeOID.ToString() };
                    string[] strMysqlOp = new string[] { " = " };
                    // jqgridparam2 is passed by ref to every query in both loops, so whatever one
                    // call writes into it is what the next call receives.
                    roleMaps = _ITOrgRoleMapBll.FindListByPropertyHql(ref jqgridparam2, strPropertyNames, ids, strMysqlOp);
                    foreach (var roleMap in roleMaps)
                    {
                        if (roleMap.IsMainRole == true) //只取主角色
                        {
                            roles.Add(roleMap.TRole_Fk);
                        }
                    }
                }

                IList<TRoleUserMap> roleUserMaps = new List<TRoleUserMap>();
                // All users holding each main role are added. A user in several roles, or a role
                // reached through several organizations, appears more than once.
                foreach (var role in roles)
                {
                    roleUserMaps = _ITRoleUserMapBll.FindListByFKTRole_FkKeys(ref jqgridparam2, role.TRoleOID.ToString());
                    foreach (var roleUserMap in roleUserMaps)
                    {
                        retUsers.Add(roleUserMap.TUser_Fk);
                    }
                }
                // Example: users with ids A and B build "A,B,", which is trimmed to "A,B". With no
                // users the string stays "", and the Contains check skips the trim.
                string useroids = "";
                foreach (var user in retUsers)
                {
                    useroids = useroids + user.TUserOID + ",";
                }
                if (useroids.Contains(',')) //去掉尾部的,
                {
                    useroids = useroids.Substring(0, useroids.LastIndexOf(','));
                }

                var result = new { TUserOIDs = useroids };
                return Content(JsonHelper.ToJson(result));
            }
            catch (Exception e)
            {
                // Failures return an object with ErrorMessage instead of TUserOIDs, so callers
                // must check which field is present.
                return Content(JsonHelper.ToJson(new { ErrorMessage = e.Message }));
            }
        }
    }
}
