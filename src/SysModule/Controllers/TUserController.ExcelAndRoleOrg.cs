/*
 * Handles spreadsheet export and import of TUser records, edits a user's role and organization
 * links, and updates a user's party fields. Both xlsx exports and the import build their
 * Npoi.Mapper through MapTUser, so one table of Chinese column headings serves reading and writing
 * alike. Each export then hides extra columns before the workbook is streamed back. The role and
 * organization submits replace a user's links in two steps: first every existing map for the user
 * is deleted, then one map is inserted per posted id. The JSON actions reply with a JsonMessage
 * whose Code is "1" on success or "-1" on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.IO;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Npoi.Mapper;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        #region 导入导出
        /// <summary>
        /// 导出页面
        /// </summary>
        public ActionResult Export()
        {
            // Gives the export view (Code, FullName) pairs for the dictionary details whose parent
            // dictionary code is "PartyType". The filter runs in memory over everything FindAll
            // returns.
            ViewBag.DicItems = TDataDictionaryDetailBll.FindAll().Where(i => i.DataDictionary_Fk.Code == "PartyType").Select(i => new Tuple<string, string>(i.Code, i.FullName)).ToList();
            return View();
        }

        /// <summary>
        /// 导入页面
        /// </summary>
        public ActionResult Import()
        {
            return View();
        }

        /// <summary>
        /// 外部党员文件导出
        /// </summary>
        /// <param name="id">以逗号分隔的用户主键</param>
        public ActionResult OtherPartyExportXlsx(string id)
        {
            using (var memory = new MemoryStream())
            {
                // A null id throws at Split before any query runs. The current login's CompanyID
                // is passed along with the ids.
                var rows = _ITUserBll.GetExportData(id.Split(','), CurrentLoginUser.CompanyID);
                // MapTUser maps every heading first, and Ignore then removes these columns from
                // the output. This list hides PartyBranchName, which PartyExportXlsx keeps, so
                // only the other export shows the "所属党支部" column.
                var mapper = MapTUser<TUser>(new Mapper())
                    .Ignore<TUser>(
                    "TUserOID", 
                    "UserCode", 
                    "DomainName", 
                    "Account", 
                    "Password", 
                    "PartyBranch_FK",
                    "PartyBranchName",
                    "DeptID", 
                    "Pic", 
                    "PartyType", 
                    "IsRPCPartyMem", 
                    "PartyStage", 
                    "IsYouthLeague", 
                    "IsUnionMem", 
                    "IsYouthCommandos", 
                    "IsReserve"
                    );
                // Save writes the workbook into the stream. ToArray copies the bytes before the
                // using block disposes the stream.
                mapper.Save<TUser>(memory, rows);
                byte[] excel = memory.ToArray();
                return File(excel, "application/octet-stream", "users.xlsx");
            }
        }
        /// <summary>
        /// 在职党员文件导出
        /// </summary>
        /// <param name="id">以逗号分隔的用户主键</param>
        public ActionResult PartyExportXlsx(string id)
        {
            using (var memory = new MemoryStream())
            {
                var rows = _ITUserBll.GetExportData(id.Split(','), CurrentLoginUser.CompanyID);
                // Same as OtherPartyExportXlsx except that PartyBranchName is not ignored, so the
                // branch name column appears in this file.
                var mapper = MapTUser<TUser>(new Mapper())
                    .Ignore<TUser>(
                    "TUserOID",
                    "UserCode",
                    "DomainName",
                    "Account",
                    "Password",
                    "PartyBranch_FK",
                    "DeptID",
                    "Pic",
                    "PartyType",
                    "IsRPCPartyMem",
                    "PartyStage",
                    "IsYouthLeague",
                    "IsUnionMem",
                    "IsYouthCommandos",
                    "IsReserve"
                    );
                mapper.Save<TUser>(memory, rows);
                byte[] excel = memory.ToArray();
                return File(excel, "application/octet-stream", "users.xlsx");
            }
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        [HttpPost]
        public ActionResult ImportXlsx(HttpPostedFileBase file)
        {
            // The mapper reads the uploaded stream; a request with no file makes file null and
            // throws here. The importFunc installed by MapTUser converts each mapped cell.
            var usersMapper = MapTUser<TUser>(new Mapper(file.InputStream));
            var users = usersMapper.Take<TUser>();
            ViewBag.Count = users.Count();
            // ErrorColumnIndex > -1 marks a row where some cell's conversion failed. Rows are
            // saved only when no row carries such a mark, so one bad cell blocks the whole file.
            // ErrorMessages gives the view (RowNumber, ErrorColumnIndex) pairs.
            ViewBag.Succeed = !users.Any(i => i.ErrorColumnIndex > -1);
            ViewBag.ErrorMessages = users.Where(i => i.ErrorColumnIndex > -1).Select(i => new Tuple<int, int>(i.RowNumber, i.ErrorColumnIndex));
            if (ViewBag.Succeed)
            {
                try
                {
                    // Users are saved one at a time. An exception stops the loop and its message
                    // goes to ViewBag.Exception; this method does not undo users saved before that
                    // point.
                    foreach (var user in users.Select(i => i.Value))
                    {
                        // A fresh key replaces any 用户主键 value read from the sheet, so SaveOrUpdate
                        // always receives a new id.
                        user.TUserOID = Guid.NewGuid();
                        // Every imported user gets this same fixed password value.
                        user.Password = "20AEDA82E248A72FFAFF210CC1F9430D";
                        // These stamps and flags come from MapTUser's ignored system fields, which
                        // the sheet never supplies.
                        user.Sys_CreaterId = CurrentUserId;
                        user.Sys_CreateTime = DateTime.Now;
                        user.TUser_Flag = true;
                        user.TUser_ActiveFlag = true;
                        user.EditDate = DateTime.Now;
                        user.CreateTime = DateTime.Now;
                        user.CreateUserId = CurrentUserId;
                        user.EditUserId = CurrentUserId;
                        user.IsTemp = false;
                        user.IsChecked = false;
                        user.IsValid = true;
                        user.DelFlag = false;
                        user.IsFlowEnd = false;
                        user.IDN = 2012;
                        _ITUserBll.SaveOrUpdate(user);
                    }
                }
                catch (Exception ex)
                {
                    ViewBag.Exception = ex.Message;
                }
            }
            // The confirm view is rendered whether or not the import succeeded. It reads Count,
            // Succeed, ErrorMessages and, when set, Exception.
            return View("ImportConfirm");
        }

        /// <summary>
        /// The converter always looks up properties on TUser, whatever T is given.
        /// </summary>
        private Mapper MapTUser<T>(Mapper mapper)
        {
            // A per-cell converter: it sets the mapped property on the row object and returns
            // true, or returns false when any step throws. ImportXlsx sees such a false as the
            // row's ErrorColumnIndex.
            Func<IColumnInfo, object, bool> importFunc = (col, obj) =>
            {
                try
                {
                    // If the heading's property name is missing on TUser, p is null, and the
                    // resulting exception is caught and returned as false.
                    var p = typeof(TUser).GetProperty(col.Attribute.PropertyName);
                    // The Guid check comes before the null check, so a blank 用户主键 cell throws on
                    // ToString and fails. A value such as "abc" fails at Guid.Parse.
                    if (p.PropertyType== typeof(Guid))
                    {
                        p.GetSetMethod().Invoke(obj, new object[] { Guid.Parse(col.CurrentValue.ToString()) });
                    }
                    else if (col.CurrentValue==null)
                    {
                        // new object[1] passes a single null, which clears the property. For a
                        // non-nullable value-type property the call throws and the cell fails.
                        p.GetSetMethod().Invoke(obj, new object[1]);
                    }
                     else if (p.PropertyType == typeof(string))
                    {
                        // Strings go through ToString, so a numeric cell such as 1001 under 财务编号
                        // is stored as "1001".
                        p.GetSetMethod().Invoke(obj, new object[] { col.CurrentValue.ToString() });
                    }
                    else
                    {
                        // The raw cell value is passed unconverted. Reflection does not coerce
                        // types, so a double cell set into an int property throws and the cell
                        // fails.
                        p.GetSetMethod().Invoke(obj, new object[] { col.CurrentValue });
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            };
            
            // Keys are TUser property names and values are the sheet headings. Export writes these
            // headings, and import matches columns by them.
            var dict = new Dictionary<string, string>() { 
              {"TUserOID", "用户主键"} 
            , {"UserName", "用户名"} 
            , {"UserCode", "机构用户代码"} 
            , {"DomainName", "域名"} 
            , {"Account", "账号"} 
            , {"Password", "登录密码"} 
            , {"PartyBranch_FK", "所属党支部编号"} 
            , {"PartyBranchName", "所属党支部"} 
            , {"FinancialNo", "财务编号"} 
            , {"DeptID", "所属主部门ID"} 
            , {"DeptName", "所属部门"} 
            , {"Specialism", "科室"} 
            , {"IdentificationNo", "身份证号"} 
            , {"Gender", "性别"} 
            , {"Peoples", "民族"} 
            , {"NativePlace", "籍贯"} 
            , {"CalendarBirth", "生日"} 
            , {"GraduateSchool", "毕业院校"} 
            , {"EduBackground", "学历"} 
            , {"Major", "专业"} 
            , {"PoliticalStatus", "政治面貌"} 
            , {"JoinPartyTime", "入党日期"} 
            , {"FormalPartyMemberTime", "转为正式党员日期"} 
            , {"JoinWorkTime", "参工时间"} 
            , {"JoinCompanyTime", "入院时间"} 
            , {"PeopleType", "人员类别"} 
            , {"WorkTitle", "职称"} 
            , {"WorkStatus", "从业状态"} 
            , {"Telephone", "手机号"} 
            , {"Phone", "固定电话"} 
            , {"Address", "家庭住址"} 
            , {"PartyType", "党派类型"} 
            , {"IsRPCPartyMem", "是否是共产党员"} 
            , {"PartyStage", "所处入党阶段"} 
            , {"IsYouthLeague", "是否是共青团员"} 
            , {"IsUnionMem", "是否工会会员"} 
            , {"IsYouthCommandos", "是否是青年突击队"} 
            , {"IsReserve", "是否是预备役"} 
            };
            
            foreach (var key in dict.Keys)
            {
                // Map returns the mapper, and reassigning it keeps each registration in the chain.
                mapper = mapper.Map<T>(dict[key], key, importFunc);
            }
            // These system fields are never read from or written to a sheet; ImportXlsx fills most
            // of them after reading.
            return mapper.Ignore<T>("Sys_CreaterId", "Sys_CreateTime", "TUser_Flag", "TUser_ActiveFlag", "CompanyID", "EditDate", "CreateTime", "CreateUserId", "EditUserId", "EditContent", "IsTemp", "IsChecked", "IsValid", "OrderNo", "DelFlag", "IsFlowEnd", "IDN", "IsChanged", "IsDeleted");
        }
        #endregion
        /// <summary>
        /// 账号验证
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="recValue">字段值</param>
        /// <returns>是否重复</returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            // The reply is Code "1" when a TUser already has recValue in fieldName, and "0"
            // otherwise; no other JsonMessage field is set.
            string Code = "0";
            if (_ITUserBll.CheckFieldValueExist<TUser>(fieldName, recValue))
            {
                Code = "1";
            }
            JsonMessage jm = new JsonMessage();
            jm.Code = Code;
            return Content(jm.ToString());
        }

        #region 操作数据
        /// <summary>
        /// 根据TUserOID获取角色信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTRoleJson(string tUserOID)
        {
            var jgp = new JqGridParam();
            // A default JqGridParam is passed by ref. Each returned map gives the (TRoleOID,
            // TRoleName) pair of a role already assigned to the user.
            var data = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jgp, tUserOID);

            IEnumerable<Tuple<Guid, string>> s = data.Select(entity => new Tuple<Guid, string>(entity.TRole_Fk.TRoleOID, entity.TRole_Fk.TRoleName));
            
            return Content(s.ToJson());
        }

        /// <summary>
        /// 根据TUserOID获取未分配的角色信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTRoleNoTypeJson(string tUserOID)
        {
            int totalRecords = 0;
            // Guid.Parse throws here on a malformed id, and this action does not catch it. The
            // arguments 0, -1 and "TRoleName" are passed as given.
            var data = _ITRoleBll.FindTRoleListByTUserNot(Guid.Parse(tUserOID), 0, -1, "TRoleName", ref totalRecords);
            IEnumerable<Tuple<Guid, string>> s = data.Select(entity => new Tuple<Guid, string>(entity.TRoleOID, entity.TRoleName));

            return Content(s.ToJson());
        }

        /// <summary>
        /// 保存角色信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        /// <param name="tRoleStr">以逗号分隔的角色主键</param>
        [HttpPost]
        public ActionResult TRoleSubmitForm(string tUserOID, string tRoleStr)
        {
            try
            {
                //删除角色
                var mapJgp = new JqGridParam();
                // Existing maps are deleted first so that the posted list becomes the user's full
                // role set; an empty tRoleStr leaves the user with no roles.
                var mapList = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref mapJgp, tUserOID);
                foreach (var map in mapList)
                {
                    _ITRoleUserMapBll.Delete(map);
                }
                //新增
                var array = new ArrayList(tRoleStr.Split(','));
                // "".Split(',') yields one empty element, so Count > 0 alone is not enough; the !=
                // "" check keeps Guid.Parse("") from running. For example, "a,b" inserts two maps,
                // while "a," reaches Guid.Parse("") on its second piece and lands in the catch.
                if (array.Count > 0 && tRoleStr != "")
                {
                    foreach (var a in array)
                    {
                        TRoleUserMap rtp = new TRoleUserMap();
                        rtp.TRoleUserMapOID = Guid.NewGuid();

                        // The user is loaded again on every pass, once per role.
                        rtp.TUser_Fk = _ITUserBll.LoadFromId(Guid.Parse(tUserOID));
                        rtp.TRole_Fk = _ITRoleBll.LoadFromId(Guid.Parse(a.ToString()));

                        rtp.TRoleUserMap_Flag = true;
                        rtp.CreateTime = DateTime.Now;
                        rtp.CreateUserId = CurrentUserId;
                        rtp.IsTemp = false;
                        rtp.IsValid = true;
                        _ITRoleUserMapBll.SaveOrUpdate(rtp);
                    }
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // By the time the failure is reported, the deletions and any earlier inserts in
                // this method have already run and are not reversed here.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 根据TUserOID获取组织机构信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTOrganizeJson(string tUserOID)
        {
            var jgp = new JqGridParam();
            var data = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jgp, tUserOID);

            IEnumerable<Tuple<Guid, string>> s = data.Select(entity => new Tuple<Guid, string>(entity.TOrganize_Fk.TOrganizeOID, entity.TOrganize_Fk.OrgName));

            return Content(s.ToJson());
        }

        /// <summary>
        /// 根据TUserOID获取未分配的组织机构信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTOrganizeNoTypeJson(string tUserOID)
        {
            int totalRecords = 0;
            // An empty sort name is passed, unlike the "TRoleName" used for roles.
            var data = _ITOrganizeBll.FindTOrganizeListByTUserNot(Guid.Parse(tUserOID), 0, -1, "", ref totalRecords);
            IEnumerable<Tuple<Guid, string>> s = data.Select(entity => new Tuple<Guid, string>(entity.TOrganizeOID, entity.OrgName));

            return Content(s.ToJson());
        }

        /// <summary>
        /// 保存组织机构信息
        /// </summary>
        /// <param name="tUserOID">用户主键</param>
        /// <param name="tOrganizeStr">以逗号分隔的组织机构主键</param>
        [HttpPost]
        public ActionResult TOrganizeSubmitForm(string tUserOID, string tOrganizeStr)
        {
            try
            {
                //删除组织机构关联
                var mapJgp = new JqGridParam();
                // The same replace pattern as TRoleSubmitForm: all of the user's organization maps
                // are deleted first.
                var mapList = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref mapJgp, tUserOID);
                foreach (var map in mapList)
                {
                    _ITOrgUserMapBll.Delete(map);
                }
                //新增
                var array = new ArrayList(tOrganizeStr.Split(','));
                if (array.Count > 0 && tOrganizeStr != "")
                {
                    foreach (var a in array)
                    {
                        // mapJgp is reused from the deletion lookup. The user's maps were just
                        // deleted, so a hit here comes from a map still returned by the lookup,
                        // for example one saved earlier in this loop when the same organization id
                        // is posted twice. Such a hit aborts the action.
                        if (_ITOrgUserMapBll.FindListByForeignKeys(ref mapJgp, "", a.ToString(), tUserOID).Count < 1)
                        {
                            TOrgUserMap tOrgUserMap = new TOrgUserMap();
                            tOrgUserMap.TOrgUserMapOID = Guid.NewGuid();

                            tOrgUserMap.TUser_Fk = _ITUserBll.LoadFromId(Guid.Parse(tUserOID));
                            tOrgUserMap.TOrganize_Fk = _ITOrganizeBll.LoadFromId(Guid.Parse(a.ToString()));

                            _ITOrgUserMapBll.SaveOrUpdate(tOrgUserMap);
                        }
                        else
                        {
                            // The thrown message names the organization and the user. The catch
                            // below turns it into a Code "-1" reply after the earlier deletions
                            // have already run.
                            throw new Exception(_ITOrganizeBll.LoadFromId(Guid.Parse(a.ToString())).OrgName + "中已存在用户：" + _ITUserBll.LoadFromId(Guid.Parse(tUserOID)).UserName);
                        }
                    }
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        #endregion
        /// <summary>
        /// 修改密码
        /// </summary>
        public ActionResult ChangePassword()
        {
            return View();
        }
        //修改个人信息
        public ActionResult EditPersonalInfo()
        {
            return View();
        }

        //更新党派类型等信息
        [HttpPost]
        public ActionResult PartyUpd(string KeyValue, TUser formT)
        {
            try
            {
                // With an empty KeyValue nothing is saved, yet the reply still reads "新增成功。".
                // Otherwise only PartyType and IsRPCPartyMem are copied from formT, along with the
                // edit stamps; every other posted field is ignored.
                TUser tUser = new TUser();
                string Message = "新增成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    tUser = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    tUser.EditDate = DateTime.Now;
                    tUser.EditUserId = CurrentUserId;
                    tUser.PartyType = formT.PartyType;
                    tUser.IsRPCPartyMem = formT.IsRPCPartyMem;
                    _ITUserBll.SaveOrUpdate(tUser);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = Message;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
    }
}
