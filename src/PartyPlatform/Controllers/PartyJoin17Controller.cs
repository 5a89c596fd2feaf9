/*
 * An ASP.NET MVC controller serves PartyJoin17 records as JSON for grids, dropdowns and an edit
 * form, and saves, deletes and finishes those records. Nearly every action hands its query or
 * write to _IPartyJoin17Bll. Read actions turn entities into anonymous objects, with nullable
 * dates as "yyyy-MM-dd HH:mm:ss" strings and the creator's user name looked up through _ITUserBll,
 * then return the serialized result through Content. Paging state travels by ref into the Bll and
 * is read back for the grid envelope. Write actions catch exceptions and return a JsonMessage with
 * Success false and a negative Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// _ITUserBll, CurrentLoginUser and CurrentUserId are not declared here, so they come from
    /// PublicController; the actions below depend on them for creator names, IDN and creation
    /// stamps.
    /// </summary>
    public class PartyJoin17Controller : PublicController
    {
        /// <summary>
        /// Public settable property that must be assigned before any data action runs; every action
        /// except EditView calls it, and a null value would throw inside that action.
        /// </summary>
        public IPartyJoin17Bll _IPartyJoin17Bll { get; set; }

        #region 获取数据=================================================

        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin17OID)
        {
            // Select below is deferred, so TimerEnd at the envelope measures only the query; row
            // mapping and the per-row user lookups run later, during serialization.
            Stopwatch watch = CommonHelper.TimerStart();

            // The Bll fills total, page and records on jqgridparam through the ref argument; the
            // envelope below reads them back.
            IList<PartyJoin17> queryData = _IPartyJoin17Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row costs one _ITUserBll lookup when Sys_Creater is set; Guid.Empty gives "". A
            // null date becomes "" rather than JSON null.
            var JsonData = queryData.Select(entity =>
            {
                return new
                {
                    Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                    PartyJoin17OID = entity.PartyJoin17OID,
                    InvestigateTime = entity.InvestigateTime == null ? "" : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    Page = entity.Page,
                    Versions = entity.Versions,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    IDN = entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    Sys_CreaterId = entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                    EditUserId = entity.EditUserId,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    OrderNo = entity.OrderNo,
                    Backup1 = entity.Backup1,
                    Backup2 = entity.Backup2,
                    Backup3 = entity.Backup3,
                    Backup4 = entity.Backup4,
                    Backup5 = entity.Backup5,
                    PartyJoin17Content = entity.PartyJoin17Content,
                };
            });


            // Field names total, page, records and rows follow the jqGrid JSON reader layout;
            // costtime is an extra field holding the measured query time.
            var JsonModel = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData,
            };
            // Serializing enumerates JsonData, so any exception from a creator lookup surfaces
            // here, and this action has no catch.
            return Content(JsonHelper.ToJson(JsonModel));
        }


        /// <summary>
        /// 自己的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin17OID)
        {
            Stopwatch watch = CommonHelper.TimerStart();

            // Only the query differs from ListJsonForGrid; paging, row shape and envelope are the
            // same.
            IList<PartyJoin17> queryData = _IPartyJoin17Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var JsonData = queryData.Select(entity =>
            {
                return new
                {
                    Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                    PartyJoin17OID = entity.PartyJoin17OID,
                    InvestigateTime = entity.InvestigateTime == null ? "" : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    Page = entity.Page,
                    Versions = entity.Versions,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    IDN = entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    Sys_CreaterId = entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                    EditUserId = entity.EditUserId,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    OrderNo = entity.OrderNo,
                    Backup1 = entity.Backup1,
                    Backup2 = entity.Backup2,
                    Backup3 = entity.Backup3,
                    Backup4 = entity.Backup4,
                    Backup5 = entity.Backup5,
                    PartyJoin17Content = entity.PartyJoin17Content,
                };
            });


            // costtime again covers only the query, because the rows are still an unenumerated
            // Select at this point.
            var JsonModel = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData,
            };
            // As in ListJsonForGrid, the user lookups run during this serialization call.
            return Content(JsonHelper.ToJson(JsonModel));
        }

        /// <summary>
        /// 下拉框列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin17OID)
        {
            // This empty list is always replaced by one of the two branches below.
            IList<PartyJoin17> queryData = new List<PartyJoin17>();
            // A non-empty id selects a direct lookup and ignores paging and keywords; null or ""
            // falls through to the paged keyword search.
            if (PartyJoin17OID != null && PartyJoin17OID != "")
                queryData = _IPartyJoin17Bll.FindListById(PartyJoin17OID);
            else
                queryData = _IPartyJoin17Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // text and remark hold InvestigateTime as a raw nullable DateTime, not a formatted
            // string, so its JSON form depends on JsonHelper.
            var JsonData = queryData.Select(entity => new
            {
                id = entity.PartyJoin17OID,              //主键
                text = entity.InvestigateTime,          //内容
                value = entity.PartyJoin17OID,             //值
                remark = entity.InvestigateTime,        //备注
            });

            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 提交数据===============================
        /// <summary>
        /// 第一次加载
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue, string PartyUserID)
        {
            PartyJoin17 baseEntity = null;

            // PartyUserID takes priority over KeyValue; when it is given, the form loads the first
            // record returned for that UserID.
            if (!string.IsNullOrEmpty(PartyUserID))
            {
                baseEntity = _IPartyJoin17Bll.FindListByPropertyHql(
                    new String[] { "UserID" },
                    new String[] { PartyUserID },
                    new String[] { "=" },
                    ""
                ).ToList().FirstOrDefault();
            }
            else
            {
                // Guid.Parse throws if KeyValue is null or not a GUID, and with no catch in this
                // action the exception leaves the request.
                baseEntity = _IPartyJoin17Bll.LoadFromId(
                    Guid.Parse(KeyValue)
                );
            }

            // A blank entity lets the mapping below produce default values for a new form instead
            // of failing.
            if (baseEntity == null)
            {
                baseEntity = new PartyJoin17();
            }



            // For a blank entity, every call issues a new PartyJoin17OID, dates become
            // DateTime.Now.ToString() in the current culture's format rather than the fixed
            // format, flags default to true, numbers to 0 and backups to "". UserID and UserName
            // come from PartyUserID, so a blank entity with an empty PartyUserID makes new
            // Guid(PartyUserID) throw.
            var JsonData = new
            {
                Sys_Creater = baseEntity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(baseEntity.Sys_Creater).UserName : "",


                PartyJoin17OID = baseEntity.PartyJoin17OID == Guid.Empty ? Guid.NewGuid() : baseEntity.PartyJoin17OID,
                InvestigateTime = baseEntity.InvestigateTime != null ? ((DateTime)baseEntity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                UserID = baseEntity.UserID == Guid.Empty ? new Guid(PartyUserID) : baseEntity.UserID,
                UserName = baseEntity.UserName == null ? _ITUserBll.Get(new Guid(PartyUserID)).UserName : baseEntity.UserName,
                Page = baseEntity.Page == null ? 0 : baseEntity.Page,
                Versions = baseEntity.Versions == null ? 0 : baseEntity.Versions,
                IsFinished = baseEntity.IsFinished == null ? true : baseEntity.IsFinished,
                FinishTime = baseEntity.FinishTime != null ? ((DateTime)baseEntity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                IDN = baseEntity.IDN == null ? CurrentLoginUser.IDN : baseEntity.IDN,
                Sys_CreateTime = baseEntity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)baseEntity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_CreaterId = baseEntity.Sys_Creater,
                EditDate = baseEntity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)baseEntity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                EditUserId = baseEntity.EditUserId,
                IsTemp = baseEntity.IsTemp == null ? true : baseEntity.IsTemp,
                IsChecked = baseEntity.IsChecked == null ? true : baseEntity.IsChecked,
                IsValid = baseEntity.IsValid == null ? true : baseEntity.IsValid,
                DelFlag = baseEntity.DelFlag == null ? true : baseEntity.DelFlag,
                OrderNo = baseEntity.OrderNo == null ? 0 : baseEntity.OrderNo,
                Backup1 = baseEntity.Backup1 == null ? "" : baseEntity.Backup1,
                Backup2 = baseEntity.Backup2 == null ? "" : baseEntity.Backup2,
                Backup3 = baseEntity.Backup3 == null ? "" : baseEntity.Backup3,
                Backup4 = baseEntity.Backup4 == null ? "" : baseEntity.Backup4,
                Backup5 = baseEntity.Backup5 == null ? "" : baseEntity.Backup5,
                PartyJoin17Content = baseEntity.PartyJoin17Content,
            };
            // The entire JSON object is built before serializing, so the user lookups above have
            // already run by this point.
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }


        /// <summary>
        /// 表单提交
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string PartyUserID, PartyJoin17 formT)
        {
            try
            {
                PartyJoin17 baseEntity = new PartyJoin17();
                // The message tests only for "" while the branch below uses IsNullOrEmpty. With a
                // null PartyUserID, the reply says "编辑成功。" but a new record with a fresh id is
                // saved.
                string strOperateType = PartyUserID == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(PartyUserID))
                {
                    // Works as an upsert keyed by UserID: the first matching record is updated in
                    // place, and if none matches a new entity with a fresh id is created.
                    baseEntity = _IPartyJoin17Bll.FindListByPropertyHql(
                        new String[] { "UserID" },
                        new String[] { PartyUserID },
                        new String[] { "=" },
                        ""
                    ).ToList().FirstOrDefault() ?? new PartyJoin17 { PartyJoin17OID = Guid.NewGuid() };
                }
                else
                {
                    // Without PartyUserID, submitting always inserts a new record and never
                    // updates one.
                    baseEntity.PartyJoin17OID = Guid.NewGuid();
                }
                // Fields are copied from the form. UserID comes from formT, not from PartyUserID,
                // so the saved record can carry a different UserID than the one used for the
                // lookup. EditDate, EditUserId and the IsTemp/IsChecked/IsValid/DelFlag/OrderNo
                // fields are not assigned here.
                baseEntity.PartyJoin17Content = formT.PartyJoin17Content;
                baseEntity.InvestigateTime = formT.InvestigateTime;
                baseEntity.UserID = formT.UserID;
                baseEntity.UserName = formT.UserName;
                baseEntity.Page = formT.Page;
                baseEntity.Versions = formT.Versions;
                baseEntity.IsFinished = formT.IsFinished;
                baseEntity.FinishTime = formT.FinishTime;
                // IDN always comes from the logged-in user and overrides any value posted in the
                // form.
                baseEntity.IDN = CurrentLoginUser.IDN;
                // The creation stamp is set once, so an updated record keeps its original creator
                // and creation time.
                if (baseEntity.Sys_CreateTime == null)
                {
                    baseEntity.Sys_CreateTime = DateTime.Now;
                    baseEntity.Sys_Creater = CurrentUserId;
                }
                baseEntity.Backup1 = formT.Backup1;
                baseEntity.Backup2 = formT.Backup2;
                baseEntity.Backup3 = formT.Backup3;
                baseEntity.Backup4 = formT.Backup4;
                baseEntity.Backup5 = formT.Backup5;
                // Any exception thrown while saving is caught below and reported with Code "-1".
                _IPartyJoin17Bll.SaveOrUpdate(baseEntity);

                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = strOperateType };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // ex.Message goes back to the client inside the failure message.
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }

        #endregion

        #region 删除数据 ==================================
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool result = true;
                string strOperateType = "删除失败。";
                // Ids arrive comma-separated. An empty KeyValues splits into one "" entry, which
                // Guid.Parse rejects, and that exception is caught below.
                string[] arr = KeyValues.Split(',');
                foreach (string str in arr)
                {
                    strOperateType = "有被引用的地方，不能删除。";
                }

                if (result)
                {
                    // Ids are deleted one at a time. A malformed id later in the list throws after
                    // the earlier ids have already gone to Delete, and the catch reports failure
                    // for the whole request.
                    foreach (string str in arr)
                    {
                        _IPartyJoin17Bll.Delete(Guid.Parse(str));
                    }
                    strOperateType = "删除成功。";
                }
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = strOperateType };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        #endregion

        #region 多表操作=================================
        /// <summary>
        /// 多表编辑界面
        /// </summary>
        /// <returns></returns>
        public ActionResult EditView()
        {
            // Returns the view by convention and loads no data; the page fetches its data through
            // the JSON actions.
            return View();
        }

        /// <summary>
        /// 获取最新版本
        /// </summary>
        /// <returns></returns>
        public ActionResult GetLatestVersion(string UserID)
        {
            try
            {
                // UserID goes to the Bll as a string; ToList runs the query inside the try, so
                // query errors return Code "-4".
                List<PartyJoin17> entity = _IPartyJoin17Bll.GetLatestVersion(UserID).ToList();
                // Deferred like the other mappings, but serialization happens inside the try, so
                // creator lookup failures are also caught.
                var JsonData = entity.Select(entity2 =>
                {
                    return new
                    {
                        Sys_Creater = entity2.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity2.Sys_Creater).UserName : "",

                        PartyJoin17OID = entity2.PartyJoin17OID,
                        InvestigateTime = entity2.InvestigateTime == null ? "" : ((DateTime)entity2.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                        UserID = entity2.UserID,
                        UserName = entity2.UserName,
                        Page = entity2.Page,
                        Versions = entity2.Versions,
                        IsFinished = entity2.IsFinished,
                        FinishTime = entity2.FinishTime == null ? "" : ((DateTime)entity2.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                        IDN = entity2.IDN,
                        Sys_CreateTime = entity2.Sys_CreateTime == null ? "" : ((DateTime)entity2.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                        Sys_CreaterId = entity2.Sys_Creater,
                        EditDate = entity2.EditDate == null ? "" : ((DateTime)entity2.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                        EditUserId = entity2.EditUserId,
                        IsTemp = entity2.IsTemp,
                        IsChecked = entity2.IsChecked,
                        IsValid = entity2.IsValid,
                        DelFlag = entity2.DelFlag,
                        OrderNo = entity2.OrderNo,
                        Backup1 = entity2.Backup1,
                        Backup2 = entity2.Backup2,
                        Backup3 = entity2.Backup3,
                        Backup4 = entity2.Backup4,
                        Backup5 = entity2.Backup5,
                        PartyJoin17Content = entity2.PartyJoin17Content,
                    };
                });

                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                // Code "-4" marks failures of this read, while the write actions use "-1".
                JsonMessage jm = new JsonMessage { Success = false, Code = "-4", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        /// <summary>
        /// 入党转正成功
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult PartyJoin17Finish(string PartyUserID, PartyJoin17 formT)
        {
            try
            {
                // The guard replies with Success true and Code "-1", so a client must check Code,
                // not Success, to see that nothing was saved.
                if (string.IsNullOrEmpty(formT.PartyJoin17Content))
                {
                    JsonMessage jm0 = new JsonMessage { Success = true, Code = "-1", Message = "保存失败请上传入党志愿书" };

                    return Content(jm0.ToString());
                }
                PartyJoin17 baseEntity = new PartyJoin17();
                string strOperateType = "新增成功。";



                // Always builds a new entity with a new id, unlike SubmitForm, which may update an
                // existing record found by UserID.
                baseEntity.PartyJoin17OID = Guid.NewGuid();
                baseEntity.PartyJoin17Content = formT.PartyJoin17Content;
                baseEntity.InvestigateTime = formT.InvestigateTime;
                baseEntity.UserID = formT.UserID;
                baseEntity.UserName = formT.UserName;
                baseEntity.Page = formT.Page;
                baseEntity.Versions = formT.Versions;
                baseEntity.IsFinished = formT.IsFinished;
                baseEntity.FinishTime = formT.FinishTime;
                baseEntity.IDN = CurrentLoginUser.IDN;
                // The creation stamp is set unconditionally here because the entity is always new.
                baseEntity.Sys_CreateTime = DateTime.Now;
                baseEntity.Sys_Creater = CurrentUserId;
                baseEntity.Backup1 = formT.Backup1;
                baseEntity.Backup2 = formT.Backup2;
                baseEntity.Backup3 = formT.Backup3;
                baseEntity.Backup4 = formT.Backup4;
                baseEntity.Backup5 = formT.Backup5;
                // The Bll receives the new entity, the PartyUserID being finished and the acting
                // user's id as a string. Any failure there is reported with Code "-1"; on success
                // the message is always "新增成功。".
                _IPartyJoin17Bll.PartyJoin17_Finish(baseEntity, PartyUserID, CurrentUserId.ToString());

                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = strOperateType };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        #endregion
    }
}
