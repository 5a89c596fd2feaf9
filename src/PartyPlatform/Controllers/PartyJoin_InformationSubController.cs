/*
 * Serves detail rows that belong to a parent information record and to a PartyJoin16 record, as
 * JSON for jqGrid pages, dropdowns and an edit form. The three grid actions load entities through
 * the detail business object and flatten each one into an anonymous row. In those rows, dates use
 * the invariant yyyy-MM-dd HH:mm:ss form, and a missing parent or member link becomes Guid.Empty
 * or empty text. The rows are then wrapped with paging numbers and elapsed time. EntityJson fills
 * the form, SubmitForm copies posted fields onto a loaded or new entity and saves it, and Delete
 * removes comma-separated keys; all three rely on the injected business-object properties being
 * set.
 */
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    #region 命名空间

    using ZalraRen.Data;
    using ZalraRen.Utility;
    using ZalraRen.Service;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;

    #endregion

    /// <summary>
    /// 明细
    /// </summary>
    public class PartyJoin_InformationSubController : PublicController
    {

        #region 字段、属性构造函数等

        /// <summary>
        /// 业务层
        /// </summary>
        public IPartyJoin_InformationSubBll _IPartyJoin_InformationSubBll
        {
            get;
            set;
        }

        /// <summary>
        /// Business object for the parent information records. SubmitForm uses it to resolve the
        /// posted parent key, and PJ_Information_FKListJsonForDdl uses it for its list. Both
        /// dereference it, so it must be assigned before either action runs.
        /// </summary>
        public IPartyJoin_InformationBll _IPartyJoin_InformationBll { get; set; }

        #endregion

        #region     对象操作

        /// <summary>
        /// Ajax请求Grid数据列表列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数类集</param>
        /// <param name="keywords">查询的Key</param>
        /// <param name="PJ_Information_FK">基本信息表Key</param>
        /// <returns>Json字符</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_Information_FK, string pJ_InformationSubOID)
        {
            // The stopwatch starts before the query, so the reported costtime covers the data load
            // and the row projection.
            Stopwatch timerVisit = CommonHelper.TimerStart();
            // The grid sorts by its own column name, PJ_InformationName, which exists only in the
            // projected row and not on the entity. It is mapped to the property path through the
            // parent link. For example, a sidx of " PJ_InformationName " matches after Trim and
            // becomes PJ_Information_FK.InformationName. Any other sidx passes through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PJ_InformationName")
            {
                jqgridparam.sidx = "PJ_Information_FK.InformationName";
            }
            // jqgridparam is passed by ref. Paging numbers are read from it only after this call,
            // so whatever the call writes back is what the client receives.
            IList<PartyJoin_InformationSub> query = _IPartyJoin_InformationSubBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_Information_FK);
            // Each row with a non-empty creator triggers its own user lookup to show the creator's
            // name. A page of n such rows therefore makes n lookups. Nullable dates become empty
            // text rather than null, so the grid always receives a string.
            var result = query.Select(entity => new {PartyCreateName= entity.Sys_Creater != default(Guid)?_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName:"",
                entity.PJ_InformationSubOID,
                entity.InformationName,
                entity.Remark,
                entity.Num,
                entity.IsFinished,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                PJ_InformationOID_PJ_InformationSub_FK = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.PJ_InformationOID : Guid.Empty),
                PJ_InformationName = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.InformationName : ""),
                PartyJoin16OID_PJ_InformationSub_FK = ((entity.PartyJoin_KF != null) ? entity.PartyJoin_KF.PartyJoin16OID: Guid.Empty),
            });

            // The envelope follows jqGrid's JSON reader: total pages, the current page, the record
            // count and rows. costtime is added for display.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerVisit),
                rows = result
            };

            // The anonymous projection is lazy, so the per-row lookups run here during
            // serialization, after costtime has already been measured.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Ajax请求本人未开始的明细Grid数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数类集</param>
        /// <param name="keywords">查询的Key</param>
        /// <returns>Json字符</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_Information_FK, string pJ_InformationSubOID)
        {
            // Same timing and envelope as ListJsonForGrid. Filtering to the current user's
            // unstarted rows is left entirely to FindSelfUnstartInfo, which receives only the grid
            // parameters and keywords.
            Stopwatch timerVisit = CommonHelper.TimerStart();
            // Unlike ListJsonForGrid, there is no sidx remapping here. A sort on
            // PJ_InformationName reaches the business object as-is.
            IList<PartyJoin_InformationSub> query = _IPartyJoin_InformationSubBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var result = query.Select(entity => new
            {
                PartyCreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.PJ_InformationSubOID,
                entity.InformationName,
                entity.Remark,
                entity.Num,
                entity.IsFinished,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                PJ_InformationOID_PJ_InformationSub_FK = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.PJ_InformationOID : Guid.Empty),
                PJ_InformationName = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.InformationName : ""),
                PartyJoin16OID_PJ_InformationSub_FK = ((entity.PartyJoin_KF != null) ? entity.PartyJoin_KF.PartyJoin16OID : Guid.Empty),
            });

            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerVisit),
                rows = result
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Ajax请求Grid数据列表列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数类集</param>
        /// <param name="PartyJoin16OID">党员Key</param>
        /// <returns>Json字符</returns>
        public ActionResult ListJsonForGridSub(JqGridParam jqgridparam, string PartyJoin16OID)
        {
            Stopwatch timerVisit = CommonHelper.TimerStart();

            // Selects rows whose PartyJoin_KF equals the given key, with the "=" operator, ordered
            // by the parent's InformationNo. jqgridparam is never passed in, so total, page and
            // records below are just the values bound from the request, echoed back unchanged.
            IList<PartyJoin_InformationSub> query = _IPartyJoin_InformationSubBll.FindListByPropertyHql(new string[] { "PartyJoin_KF" }, new string[] { PartyJoin16OID }, new string[] { "=" }, "PJ_Information_FK.InformationNo");
            // RequireNum is added only in this list. It comes from the parent's InformationNeedNum
            // and is null when the row has no parent, so the page can set a row's Num against the
            // parent's requirement.
            var result = query.Select(entity => new
            {
                PartyCreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.PJ_InformationSubOID,
                entity.InformationName,
                entity.Remark,
                RequireNum = entity.PJ_Information_FK != null ? entity.PJ_Information_FK.InformationNeedNum : default(int?),
                entity.Num,
                entity.IsFinished,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                PJ_InformationOID_PJ_InformationSub_FK = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.PJ_InformationOID : Guid.Empty),
                PJ_InformationName = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.InformationName : ""),
                PartyJoin16OID_PJ_InformationSub_FK = ((entity.PartyJoin_KF != null) ? entity.PartyJoin_KF.PartyJoin16OID : Guid.Empty),
            });

            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerVisit),
                rows = result
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 下拉框数据
        /// </summary>
        /// <param name="jqgridparam">Jqgrid传参数</param>
        /// <param name="keywords">简单查询匹配字符串</param>
        /// <param name="PJ_Information_FK">所属活动信息编码</param>
        /// <param name="PJ_InformationSubOID">表主键</param>
        /// <returns>Json字符串</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_Information_FK, string PJ_InformationSubOID)
        {
            // A non-empty PJ_InformationSubOID means a value has already been picked. Only that
            // record is fetched, without paging, so the dropdown can display it. Otherwise a
            // keyword and parent-filtered page is loaded.
            IList<PartyJoin_InformationSub> query = new List<PartyJoin_InformationSub>();
            //如果是选择项目，不用分页
            if (PJ_InformationSubOID != null && PJ_InformationSubOID != "")
                query = _IPartyJoin_InformationSubBll.FindListById(PJ_InformationSubOID);
            else
                query = _IPartyJoin_InformationSubBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_Information_FK);

            // value/text and id/name carry the same key and name twice, so widgets expecting
            // either naming can bind the same result. The output is a bare array with no paging
            // envelope.
            var result = query.Select(entity => new
            {
                value = entity.PJ_InformationSubOID,
                text = entity.InformationName,
                id = entity.PJ_InformationSubOID,
                name = entity.InformationName,
            });

            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 获取表单数据
        /// </summary>
        /// <param name="KeyValue">实体key</param>
        /// <returns>json字符串</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin_InformationSub entity = null;
            // An empty KeyValue produces a blank entity, so the form opens with the defaults
            // chosen below. A non-empty value that is not a Guid makes Guid.Parse throw. This
            // action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin_InformationSubBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PartyJoin_InformationSub();
            }
            // Defaults for missing values: Num and OrderNo become 0, and the nullable flags become
            // true. IDN comes from the logged-in user, and the three dates fall back to
            // DateTime.Now. Stored dates use the invariant format, but those fallbacks use
            // DateTime.ToString(), which follows the current thread culture, so the two can differ
            // in layout.
            var result = new
            {
                PartyCreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PJ_InformationSubOID = entity.PJ_InformationSubOID != default(Guid) ? entity.PJ_InformationSubOID : default(Guid),
                InformationName = (entity.InformationName == null) ? "" : entity.InformationName,
                Remark = (entity.Remark == null) ? "" : entity.Remark,
                Num = (!entity.Num.HasValue) ? 0 : entity.Num,
                IsFinished = (!entity.IsFinished.HasValue) ? true : entity.IsFinished,
                FinishTime = (entity.FinishTime.HasValue) ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                IDN = (!entity.IDN.HasValue) ? CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = (entity.Sys_CreateTime.HasValue) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != default(Guid) ? entity.Sys_Creater : default(Guid),
                EditDate = (entity.EditDate.HasValue) ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != default(Guid) ? entity.EditUserId : default(Guid),
                IsTemp = (!entity.IsTemp.HasValue) ? true : entity.IsTemp,
                IsChecked = (!entity.IsChecked.HasValue) ? true : entity.IsChecked,
                IsValid = (!entity.IsValid.HasValue) ? true : entity.IsValid,
                DelFlag = (!entity.DelFlag.HasValue) ? true : entity.DelFlag,
                OrderNo = (!entity.OrderNo.HasValue) ? 0 : entity.OrderNo,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5,
                PJ_InformationOID_PJ_InformationSub_FK = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.PJ_InformationOID : Guid.Empty),
                PJ_InformationName = ((entity.PJ_Information_FK != null) ? entity.PJ_Information_FK.InformationName : ""),
                PartyJoin16OID_PJ_InformationSub_FK = ((entity.PartyJoin_KF != null) ? entity.PartyJoin_KF.PartyJoin16OID : Guid.Empty),
            };
            var json = JsonHelper.ToJson(result);

            return Content(json);
        }

        /// <summary>
        /// 修改模式
        /// </summary>
        /// <param name="KeyValue">修改主键Key</param>
        /// <param name="formT">表单对象集</param>
        /// <returns>执行状态信息</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin_InformationSub formT, string PJ_Information_FK)
        {
            // Every failure below is caught, including a bad Guid, a missing record or a save
            // error. It is returned as JSON with Code -1 and the exception text, instead of an
            // HTTP error.
            try
            {
                //取实体
                PartyJoin_InformationSub entity = new PartyJoin_InformationSub();
                // The message is chosen here from KeyValue alone, before anything is loaded or
                // saved.
                string Message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored entity, so any field not assigned below keeps
                    // its stored value. That includes OrderNo and the IsTemp, IsChecked, IsValid
                    // and DelFlag flags.
                    entity = _IPartyJoin_InformationSubBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh key. A non-empty key posted in the form replaces
                    // it in the next step, and does so for edits as well.
                    entity.PJ_InformationSubOID = Guid.NewGuid();
                }

                if (formT.PJ_InformationSubOID != default(Guid)) entity.PJ_InformationSubOID = formT.PJ_InformationSubOID;
                entity.InformationName = formT.InformationName;
                entity.Remark = formT.Remark;
                entity.Num = formT.Num;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // IDN is always taken from the logged-in user, whatever the form posted. Saving an
                // existing row therefore moves it to the editor's IDN.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation stamps Sys_CreateTime and Sys_Creater, while an edit stamps only
                // EditDate and EditUserId. This way the creator fields survive later edits.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                
                //外键赋值
                if (!MyExtensions.IsNullOrEmpty(PJ_Information_FK))
                {
                    // The parent is loaded by key from its own business object, so the saved link
                    // points to the stored parent record. A non-Guid string makes the Guid
                    // constructor throw, and the catch handles it.
                    entity.PJ_Information_FK = _IPartyJoin_InformationBll.LoadFromId(new Guid(PJ_Information_FK));
                }
                else
                    entity.PJ_Information_FK = null;
                // The member link is replaced only when the form supplied one. Otherwise an edit
                // keeps the existing link, and a new record saves with none.
                if (formT.PartyJoin_KF != null) entity.PartyJoin_KF = formT.PartyJoin_KF;
                //保存实体
                _IPartyJoin_InformationSubBll.SaveOrUpdate(entity);
                //返回成功信息
                var json = new JsonMessage { Success = true, Code = "1", Message = Message };
                // The Success, Code and Message shape is what the page reads to decide whether to
                // close the form or show the error text.
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                //返回异常信息
                return Content(json.ToString());
            }

        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="KeyValues">逗号分隔的主键</param>
        /// <returns>action result</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues throws at Split. Like a malformed key, it is caught and reported
            // with Code -1.
            try
            {
                bool flag = true;

                // Keys are comma-separated Guids, for example "a,b" gives two keys. Whitespace is
                // not trimmed, so " b" is passed to Guid.Parse with its leading space.
                string[] arrVal = KeyValues.Split(',');
                string resultMessage = "删除失败。";

                # region 构造判断依赖关系

                // This loop only assigns resultMessage. flag is not changed anywhere, so the
                // deletion branch below always runs.
                foreach (string keyVal in arrVal)
                {
                    {
                        resultMessage = "有被引用的地方，不能删除。";
                    }
                }
                # endregion

                if (flag)
                {
                    // Deletes happen one at a time. If the third key fails to parse, the first two
                    // are already deleted before the catch reports failure.
                    foreach (string keyVal in arrVal)
                    {
                        _IPartyJoin_InformationSubBll.Delete(Guid.Parse(keyVal));
                    }
                    resultMessage = "删除成功。";
                }

                // Reaching this line means every key was processed, and the message has been
                // replaced with the success text.
                var json = new JsonMessage { Success = true, Code = "1", Message = resultMessage };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                //返回异常信息
                return Content(json.ToString());
            }
        }


        /// <summary>
        /// 外键PJ_Information_FK的下拉框数据
        /// </summary>
        /// <param name="jqgridparam">Jqgrid传参数</param>
        /// <param name="keywords">简单查询匹配字符串</param>
        /// <param name="PJ_InformationOID">表主键</param>
        /// <returns>Json字符串</returns>
        public ActionResult PJ_Information_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_InformationOID)
        {
            // This mirrors ListJsonForDdl but lists parent information records. A given
            // PJ_InformationOID fetches just that record. Otherwise FindListByKeyWords returns a
            // keyword-filtered page.
            IList<PartyJoin_Information> query = new List<PartyJoin_Information>();
            //如果是选择项目，不用分页
            if (PJ_InformationOID != null && PJ_InformationOID != "")
                query = _IPartyJoin_InformationBll.FindListById(PJ_InformationOID);
            else
                query = _IPartyJoin_InformationBll.FindListByKeyWords(ref jqgridparam, keywords);

            // The same duplicated value/text and id/name pairs as the detail dropdown, built from
            // the parent's key and InformationName.
            var result = query.Select(entity => new
            {
                value = entity.PJ_InformationOID,
                text = entity.InformationName,
                id = entity.PJ_InformationOID,
                name = entity.InformationName,
               
            });

            return Content(JsonHelper.ToJson(result));
        }

        #endregion
    }
}
