/*
 * Serves JSON for party-organization leader records: grid listings, dropdown items, a single
 * record for a form, create or edit, delete, and per-organization leader counts. Reads and writes
 * go through _IPLeaderBll. The filtered grid listing and new records are scoped to
 * CurrentLoginUser.CompanyID. Each grid row is flattened into an anonymous object, with the
 * creator's name and the leader-type label looked up per row. The three public BLL properties must
 * be assigned before any action runs, since every action that queries calls through them without a
 * null check.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 党组织负责人Controller
    /// </summary>
    public class PLeaderController : PublicController
    {
        // 党组织负责人IBllBase泛型接口
        public IPLeaderBll _IPLeaderBll { get; set; }
        // 数据字典
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        // 机构
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// 根据IBLLBase泛型接口方法查询数据，返回Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string LeaderType, string TUserOId)
        {
            // The stopwatch is stopped when JsonData is built, but the Select below is deferred
            // and only runs during JsonHelper.ToJson. So costtime covers the query and not the
            // per-row name and dictionary lookups.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();
            // This empty list is only a placeholder; one of the two branches below always replaces
            // it.
            IList<PLeader> list = new List<PLeader>();//定义一个集合
            // With a TUserOId, only that user's records in the current company are returned, and
            // keywords and LeaderType are ignored. The three arrays line up by index as property,
            // value and operator, so this means UserID = TUserOId and CompanyID = the login
            // company.
            if (!string.IsNullOrEmpty(TUserOId))
            {
                //个人自己的记录
                list = _IPLeaderBll.FindListByPropertyHql(ref jqgridparam,
                    new string[] { PLeader.PropertyNameUserID
                  ,PLeader.PropertyNameCompanyID
                   },
                    new string[] { TUserOId
                  ,CurrentLoginUser.CompanyID.ToString() 
                  },
                    new string[] { " = "
                  ,"="
                  });
            }
            else
            {
                // Without a user id, the listing is filtered by keywords and LeaderType inside the
                // current company. jqgridparam is passed by ref so the query can fill in its
                // paging totals.
                list = _IPLeaderBll.FindListByType(ref jqgridparam, keywords, LeaderType,
                    CurrentLoginUser.CompanyID.ToString());
            }
            // Each row may cost two extra lookups: the creator's user record when Sys_Creater is
            // not Guid.Empty, and the "PLeaderLeaderType" dictionary label when LeaderType is
            // non-empty. For 20 rows that is up to 40 calls. Null dates become "", and
            // AppointmentTime is date-only here ("yyyy-MM-dd").
            var data = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                entity.PLeaderOID,
                entity.UserName,
                /// <summary>
                /// 冗余UserId，用以快速关联到该用户
                /// </summary>
                entity.UserID,
                /// <summary>
                /// 职位
                /// </summary>
                entity.LeaderType,
                LeaderName = (entity.LeaderType != null && entity.LeaderType != "") ? _ITDicCfgBll.getDicNamebyCode("PLeaderLeaderType", entity.LeaderType) : "",

                AppointmentTime = entity.AppointmentTime == null ? "" : entity.AppointmentTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 任现职时间
                /// </summary>
                entity.Post,
                /// <summary>
                /// 任同职时间
                /// </summary>
                entity.SamePostTime,
                /// <summary>
                /// 任当前教育单位基层党组织现职时间
                /// </summary>
                entity.CurrPostTime,
                entity.Status,
                /// <summary>
                /// 用户的级别
                /// </summary>
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,

                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.Backup1,
                entity.Backup2,
                entity.Backup3,
                entity.Backup4,
                entity.Backup5,
            });
            // total, page and records are read after the query, because the BLL call above set
            // them through the ref parameter.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = data,
            };
            // Serializing here is what actually enumerates the projection, so any exception from a
            // row lookup surfaces at this point.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 根据IBLLBase泛型接口方法查询数据，返回Json。查看【任职未开始】的信息，使用到了流程
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pLeaderOID)
        {
            // Timing behaves as in ListJsonForGrid: costtime excludes the deferred per-row
            // lookups.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();
            IList<PLeader> list = new List<PLeader>();//定义一个集合
            // Only keywords is passed to the query, and no company filter is given here, unlike
            // ListJsonForGrid.
            list = _IPLeaderBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row shape as ListJsonForGrid, except AppointmentTime keeps the time
            // ("yyyy-MM-dd HH:mm:ss"). Clients reading both endpoints get two different formats
            // for this field.
            var data = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.PLeaderOID,
                entity.UserName,
                /// <summary>
                /// 冗余UserId，用以快速关联到该用户
                /// </summary>
                entity.UserID,
                /// <summary>
                /// 职位
                /// </summary>
                entity.LeaderType,
                LeaderName = (entity.LeaderType != null && entity.LeaderType != "") ? _ITDicCfgBll.getDicNamebyCode("PLeaderLeaderType", entity.LeaderType) : "",

                AppointmentTime = entity.AppointmentTime == null ? "" : entity.AppointmentTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 任现职时间
                /// </summary>
                entity.Post,
                /// <summary>
                /// 任同职时间
                /// </summary>
                entity.SamePostTime,
                /// <summary>
                /// 任当前教育单位基层党组织现职时间
                /// </summary>
                entity.CurrPostTime,
                entity.Status,
                /// <summary>
                /// 用户的级别
                /// </summary>
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,

                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.Backup1,
                entity.Backup2,
                entity.Backup3,
                entity.Backup4,
                entity.Backup5,
            });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = data,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取ddl数组
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PLeaderOID)
        {
            IList<PLeader> list = new List<PLeader>();//定义一个集合
            // A non-empty PLeaderOID selects records by that id. Otherwise a keyword search fills
            // a page and updates jqgridparam.
            if (PLeaderOID != null && PLeaderOID != "")
                list = _IPLeaderBll.FindListById(PLeaderOID);
            else
                list = _IPLeaderBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries id/text for the dropdown and repeats the same values under
            // PLeaderOID/UserName.
            var data = list.Select(entity => new
            {
                id = entity.PLeaderOID,
                text = entity.UserName,
                PLeaderOID = entity.PLeaderOID,
                UserName = entity.UserName,
            });
            // Returns a bare JSON array with no paging metadata, even when jqgridparam was paged.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 根据主键字段查询数据，返回Json
        /// 注意[HttpPost]特性和[ValidateInput(false)]特性
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Stays null only if neither branch runs; both branches assign it.
            PLeader entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A malformed KeyValue makes Guid.Parse throw. This action has no try/catch, so
                // the error is not wrapped in a JsonMessage.
                entity = _IPLeaderBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                //第二个默认值，赋值在信息查看页面
                entity = new PLeader();
            }
            // For a blank entity the form gets defaults. PLeaderOID is a fresh Guid, so two calls
            // give two different ids. Dates are set to DateTime.Now.ToString(), which uses the
            // server's current culture, while stored dates use the invariant "yyyy-MM-dd
            // HH:mm:ss". Flags default to true, OrderNo to 0, and IDN to the current user's.
            // Sys_CreaterName is "" whenever Sys_Creater is Guid.Empty.
            var JsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PLeaderOID = entity.PLeaderOID == Guid.Empty ? Guid.NewGuid() : entity.PLeaderOID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                LeaderType = entity.LeaderType == null ? "" : entity.LeaderType,
                AppointmentTime = entity.AppointmentTime != null ? entity.AppointmentTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Post = entity.Post == null ? "" : entity.Post,
                SamePostTime = entity.SamePostTime == null ? "" : entity.SamePostTime,
                CurrPostTime = entity.CurrPostTime == null ? "" : entity.CurrPostTime,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
            };
            // Both paths return the same property set, so the form can bind one shape.
            string rs = JsonHelper.ToJson(JsonData);
            return Content(rs);
        }

        /// <summary>
        /// 添加修改
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PLeader formT)
        {
            // Any failure, from Guid.Parse, a null lookup or SaveOrUpdate, is returned as
            // Success=false, Code "-1", with the exception message appended.
            try
            {
                // Used as-is only for an add. The edit branch replaces it with the loaded record.
                PLeader entity = new PLeader();
                //返回提示信息
                string strResult = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                // On edit, the stored record is loaded and UserName is taken from the form.
                // CompanyID, Sys_Creater and Sys_CreateTime keep their stored values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // If no record matches KeyValue, later assignments fail and the catch reports
                    // the error.
                    entity = _IPLeaderBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.UserName = formT.UserName;
                    
                }
                else//可插入默认值
                {
                    // On add, the id is generated here. UserName is read from the user record for
                    // formT.UserID, not from the submitted UserName. Creator, creation time and
                    // company come from the logged-in user.
                    entity.PLeaderOID = Guid.NewGuid();
                    entity.UserName = _ITUserBll.FindEntityByGet(formT.UserID).UserName;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    //设置公司
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                }

                // These assignments apply to both add and edit, so an edit can change UserID
                // without updating UserName to match.
                entity.UserID = formT.UserID;
                entity.LeaderType = formT.LeaderType;
                entity.AppointmentTime = formT.AppointmentTime;
                entity.Post = formT.Post;
                entity.SamePostTime = formT.SamePostTime;
                entity.CurrPostTime = formT.CurrPostTime;
                entity.Status = formT.Status;
                // IDN is always overwritten with the saving user's value, whatever the form sent.
                entity.IDN = CurrentLoginUser.IDN;//级别
                // Every save, including an edit, resets both flow flags to false.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                //修改或添加
                _IPLeaderBll.SaveOrUpdate(entity);
                // Code "1" with the add or edit message chosen before any work began.
                JsonMessage JsonData = new JsonMessage();
                JsonData.Success = true;
                JsonData.Code = "1";
                JsonData.Message = strResult;
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage JsonData = new JsonMessage();
                JsonData.Success = false;
                JsonData.Code = "-1";
                JsonData.Message = "操作失败：" + ex.Message;
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 删除数据方法
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues throws on Split and is reported through the catch as Code "-1".
            try
            {
                bool flagForDelete = true;
                string strResult = "删除失败。";
                // Ids are comma-separated. An empty segment, as in "a,,b", fails Guid.Parse.
                string[] arrayIds = KeyValues.Split(',');
                foreach (var temp in arrayIds)
                {
                    strResult = "有被引用的地方，不能删除。";
                }
                //无引用
                if (flagForDelete == true)
                {
                    // Records are deleted one at a time in order. If a later id fails, the earlier
                    // ones are already gone while the response reports failure.
                    foreach (var tempKeyValue in arrayIds)
                    {
                        _IPLeaderBll.Delete(Guid.Parse(tempKeyValue));
                    }
                    // Reached only after every id was deleted without an exception.
                    strResult = "删除成功。";
                }
                // Success is true with Code "1" whenever no exception occurred; the outcome is
                // described in Message.
                JsonMessage JsonData = new JsonMessage();
                JsonData.Success = true;
                JsonData.Code = "1";
                JsonData.Message = strResult;
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Same failure shape as SubmitForm, so clients handle both actions alike.
                JsonMessage JsonData = new JsonMessage();
                JsonData.Success = false;
                JsonData.Code = "-1";
                JsonData.Message = "操作失败：" + ex.Message;
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 关联明细业务（如果有，可实现轻松删除、修改、添加任意一个View里面）
        /// </summary>
        /// <returns></returns>
        public ActionResult SubList()
        {
            // Returns the default view with no model; any data is loaded by the view itself.
            return View();
        }

        /// <summary>
        /// 添加修改
        /// </summary>
        /// <returns></returns>
        public ActionResult SubEdit()
        {
            // Returns the default view with no model, like SubList.
            return View();
        }
        /// <summary>
        /// 根据IBLLBase泛型接口方法查询数据，返回Json
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisLeaderNumberForAll()
        {
            //定义一个集合
            IList<TOrganize> listOrganize1 = new List<TOrganize>();
            //工委列表
            listOrganize1 = _ITOrganizeBll.FindOrgsByOrganizeType(
                                                                  "1"
                                                                  , ""
                                                                  , "1"
                                                                  , ""
                                                                  );

            // These five arrays run parallel: index i in every array refers to listOrganize1[i].
            // With no organizations, all five are empty.
            string[] OrgNames1 = new string[listOrganize1.Count];
            string[] OrgIds1 = new string[listOrganize1.Count];
            int[] r1 = new int[listOrganize1.Count];
            int[] r2 = new int[listOrganize1.Count];
            int[] r3 = new int[listOrganize1.Count];


            // Makes three count queries per organization. For 4 organizations that is 12 calls,
            // and each array has 4 entries.
            for (int i = 0; i < listOrganize1.Count; i++)
            {
                OrgNames1[i] = listOrganize1[i].OrgName;
                OrgIds1[i] = listOrganize1[i].TOrganizeOID.ToString();
                // R1, R2 and R3 hold the counts for leader types "1", "2" and "3" in that order.
                r1[i] = _IPLeaderBll.FindLeaderNumberByType(OrgIds1[i], "1");
                r2[i] = _IPLeaderBll.FindLeaderNumberByType(OrgIds1[i], "2");
                r3[i] = _IPLeaderBll.FindLeaderNumberByType(OrgIds1[i], "3");

            }

            //返回给前台的信息
            var data = new
            {
                OrgNames = OrgNames1,
                OrgIds = OrgIds1,
                R1 = r1,
                R2 = r2,
                R3 = r3
            };

            // The client pairs OrgNames, OrgIds and R1 to R3 by position, so the arrays must stay
            // the same length and order.
            string res = JsonHelper.ToJson(data);

            // Returned as raw content, like the other JSON actions here.
            return Content(res);
        }
    }
}
