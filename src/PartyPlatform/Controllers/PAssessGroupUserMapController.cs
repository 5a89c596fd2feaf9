/*
 * Serves assessment-group membership records as JSON to a jqGrid-based front end and writes
 * changes back through the injected business-logic object. Each read action fetches a list of
 * PAssessGroupUserMap entities and projects it into anonymous objects. The projection formats
 * dates with the invariant "yyyy-MM-dd HH:mm:ss" pattern and resolves the creator's user name with
 * one _ITUserBll lookup per row. The grid actions pass JqGridParam by ref so the paging totals the
 * business layer leaves in it can be copied into the response. The write actions stamp IDN and
 * creation or edit metadata from the logged-in user and answer with a JsonMessage whose Code is
 * "1" on success or "-1" on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Globalization;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{ 
    /// <summary>
    /// _ITUserBll, CurrentLoginUser and CurrentUserId are used below without being declared in this
    /// class, so they are inherited from PublicController.
    /// </summary>
    public class PAssessGroupUserMapController : PublicController
    {

        //
        // GET: /PAssessGroupUserMap/

        #region 字段

        /// <summary>
        /// 业务逻辑：评估小组成员
        /// </summary>
        public IPAssessGroupUserMapBll _IPAssessGroupUserMapBll { get; set; }
        #endregion
        #region 页面操作

        /// <summary>
        /// 获取数据列表（专给jqgrid使用）
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assGroupUserMap)
        {
            // The timer starts before the query, and costtime is evaluated in the initializer
            // before rows, so the reported time covers the fetch but not the per-row user lookups.
            Stopwatch sw = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so total, page and records are read only after the
            // business layer has updated them.
            IList<PAssessGroupUserMap> list = _IPAssessGroupUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = (
                    from entity in list
                    select new
                    {
                        // A creator equal to Guid.Empty yields "" and skips the lookup; otherwise
                        // each row costs one user query, so a 20-row page with creators makes 20
                        // extra lookups.
                        Sys_CreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        AssGroupUserMap = entity.AssGroupUserMap,
                        AssessGroup_FK = entity.AssessGroup_FK,
                        UserId_FK = entity.UserId_FK,
                        UserName = entity.UserName,
                        IsInCharge = entity.IsInCharge,
                        Status = entity.Status,
                        IDN = entity.IDN,
                        StartFlowFlag = entity.StartFlowFlag,
                        IsFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        EditUserId = entity.EditUserId,
                        IsTemp = entity.IsTemp,
                        IsChecked = entity.IsChecked,
                        IsValid = entity.IsValid,
                        DelFlag = entity.DelFlag,
                        OrderNo = entity.OrderNo
                    }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 自我评估初始化页面获取数据列表（专给jqgrid使用）
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assGroupUserMap)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // Only the query differs from ListJsonForGrid; the row shape is identical, so the same
            // grid column model can bind to either action.
            IList<PAssessGroupUserMap> list = _IPAssessGroupUserMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = (
                    from entity in list
                    select new
                    {
                        // The ToArray at the end forces these lookups to run here, before
                        // serialization, just as in ListJsonForGrid.
                        Sys_CreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        AssGroupUserMap = entity.AssGroupUserMap,
                        AssessGroup_FK = entity.AssessGroup_FK,
                        UserId_FK = entity.UserId_FK,
                        UserName = entity.UserName,
                        IsInCharge = entity.IsInCharge,
                        Status = entity.Status,
                        IDN = entity.IDN,
                        StartFlowFlag = entity.StartFlowFlag,
                        IsFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        EditUserId = entity.EditUserId,
                        IsTemp = entity.IsTemp,
                        IsChecked = entity.IsChecked,
                        IsValid = entity.IsValid,
                        DelFlag = entity.DelFlag,
                        OrderNo = entity.OrderNo
                    }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 获取小组成员
        /// </summary>
        /// <returns></returns>
        public ActionResult GetMemberList(string KeyValue)
        {
            // The three arrays are parallel and matched by index, so this builds the single
            // condition AssessGroup_FK = KeyValue.
            string[] propertyNames = new string[]{PAssessGroupUserMap.PropertyNameAssessGroup_FK};
            string[] values = new string[]{KeyValue};
            string[] operators = new string[] { "=" };
            // Returns every member of the group with no paging, so the response is a bare array
            // rather than the total/page/records envelope.
            IList<PAssessGroupUserMap> list = _IPAssessGroupUserMapBll.FindListByPropertyHql(propertyNames, values, operators, "");
            // There is no ToArray here, so the query is deferred and the per-row creator lookups
            // run while JsonHelper.ToJson enumerates it.
            var JsonData = (
                    from entity in list
                    select new
                    {
                        Sys_CreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        AssGroupUserMap = entity.AssGroupUserMap,
                        AssessGroup_FK = entity.AssessGroup_FK,
                        UserId_FK = entity.UserId_FK,
                        UserName = entity.UserName,
                        IsInCharge = entity.IsInCharge,
                        IDN = entity.IDN,
                        Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater
                    });
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取Option选项（专给jqgrid使用）
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssGroupUserMap)
        {
            IList<PAssessGroupUserMap> list = new List<PAssessGroupUserMap>();
            // A non-empty AssGroupUserMap selects records by that key; otherwise the paged
            // foreign-key query runs, and its updated jqgridparam is discarded because only the
            // rows are returned.
            if (AssGroupUserMap != null && AssGroupUserMap != "")
                list = _IPAssessGroupUserMapBll.FindListById(AssGroupUserMap);
            else
                list = _IPAssessGroupUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var JsonData =
                    from entity in list
                    select new
                    {
                        // value and holderCol1 both carry the membership key, while text and
                        // holderCol2 both carry the group key, so the option label shows the
                        // group's Guid.
                        value = entity.AssGroupUserMap,
                        text = entity.AssessGroup_FK,
                        holderCol1 = entity.AssGroupUserMap,
                        holderCol2 = entity.AssessGroup_FK
                    };

            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 获取信息

        /// <summary>
        /// 根据Key获得表实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PAssessGroupUserMap entry = null;
            // An empty key skips the load, and Guid.Parse throws a FormatException on a malformed
            // key, which propagates because this action has no try block.
            if (!String.IsNullOrEmpty(KeyValue))
            {
                entry =_IPAssessGroupUserMapBll.LoadFromId(Guid.Parse(KeyValue));
            }
            // A missing record is replaced by a blank entity, so the form receives the defaults
            // chosen below instead of an error.
            if (entry == null)
            {
                entry = new PAssessGroupUserMap();
            }
            // Flags that are null fall back to true, OrderNo to 0 and IDN to the logged-in user's
            // value. Missing dates become DateTime.Now.ToString(), which uses the current culture
            // rather than the fixed pattern used for stored dates.
            var JsonData = new
            {
                Sys_CreaterName = entry.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entry.Sys_Creater).UserName,
                AssGroupUserMap = entry.AssGroupUserMap == default(Guid) ? default(Guid) : entry.AssGroupUserMap,
                AssessGroup_FK = entry.AssessGroup_FK == default(Guid) ? default(Guid) : entry.AssessGroup_FK,
                UserId_FK = entry.UserId_FK == default(Guid) ? default(Guid) : entry.UserId_FK,
                UserName = entry.UserName == null ? "" : entry.UserName,
                IsInCharge = entry.IsInCharge == null ? true : entry.IsInCharge,
                Status = entry.Status == null ? "" : entry.Status,
                IDN = entry.IDN == null ? CurrentLoginUser.IDN : entry.IDN,
                StartFlowFlag = entry.StartFlowFlag == null ? true : entry.StartFlowFlag,
                IsFlowEnd = entry.IsFlowEnd == null ? true : entry.IsFlowEnd,
                Sys_CreateTime = entry.Sys_CreateTime == null ? DateTime.Now.ToString() : entry.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entry.Sys_Creater == default(Guid) ? default(Guid) : entry.Sys_Creater,
                EditDate = entry.EditDate == null ? DateTime.Now.ToString() : entry.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entry.EditUserId == default(Guid) ? default(Guid) : entry.EditUserId,
                IsTemp = entry.IsTemp == null ? true : entry.IsTemp,
                IsChecked = entry.IsChecked == null ? true : entry.IsChecked,
                IsValid = entry.IsValid == null ? true : entry.IsValid,
                DelFlag = entry.DelFlag == null ? true : entry.DelFlag,
                OrderNo = entry.OrderNo == null ? 0 : entry.OrderNo
            };
            
            string JsonString = JsonHelper.ToJson(JsonData);
            return Content(JsonString);
        }
        #endregion

        #region 提交表单

        /// <summary>
        /// 表单提交
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessGroupUserMap formT)
        {
            try
            {
                // This blank entity is kept only on the add path; the edit path replaces it with
                // the loaded record.
                PAssessGroupUserMap PAssessGroupUserMap = new PAssessGroupUserMap();
               
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // A malformed or unknown key makes this throw or yield null, and either way
                    // the catch turns the failure into a Code "-1" message.
                    PAssessGroupUserMap = _IPAssessGroupUserMapBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new key is generated for adds, but the next line overrides it whenever the
                    // form posts a non-empty key. For example, an add that posts key X saves the
                    // record under X.
                    PAssessGroupUserMap.AssGroupUserMap = Guid.NewGuid();
                }
                if (formT.AssGroupUserMap != Guid.Empty) PAssessGroupUserMap.AssGroupUserMap=formT.AssGroupUserMap;
                // Every editable field is copied from the form, so a field the form leaves blank
                // overwrites the stored value on edit.
                PAssessGroupUserMap.AssessGroup_FK = formT.AssessGroup_FK;
                PAssessGroupUserMap.UserId_FK = formT.UserId_FK;
                PAssessGroupUserMap.UserName = formT.UserName;
                PAssessGroupUserMap.IsInCharge = formT.IsInCharge;
            
                PAssessGroupUserMap.Status = formT.Status;
                // IDN is always the current user's, and both flow flags are reset to false on
                // every save, including edits of records whose flow has already started.
                PAssessGroupUserMap.IDN =  CurrentLoginUser.IDN;
                PAssessGroupUserMap.StartFlowFlag = false;
                PAssessGroupUserMap.IsFlowEnd = false;
                // Creation stamps are set only on add, so edits keep the loaded Sys_CreateTime and
                // Sys_Creater and record the editor in EditDate and EditUserId instead.
                if (String.IsNullOrEmpty(KeyValue))
                {
                    PAssessGroupUserMap.Sys_CreateTime = DateTime.Now;
                    PAssessGroupUserMap.Sys_Creater = CurrentUserId;
                }
                else
                {
                    PAssessGroupUserMap.EditDate = DateTime.Now;
                    PAssessGroupUserMap.EditUserId = CurrentUserId;
                }
                _IPAssessGroupUserMapBll.SaveOrUpdate(PAssessGroupUserMap);

                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = message;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from parsing, loading or saving ends up here, and its message is
                // appended to the failure text returned to the client.
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 添加小组成员
        /// </summary>
        /// <param name="GroupOid">小组主键</param>
        /// <param name="AssGroupUser">用户主键，逗号分隔</param>
        public ActionResult SubmitGroupUser(string GroupOid, string AssGroupUser)
        {
            //用户
            string[] AssGroupUserArr = AssGroupUser.Split(',');

            // Collects the names of users who are already members, and only its count is used, to
            // choose the reply message.
            List<string> list = new List<string>();

            foreach (string userId in AssGroupUserArr)
            {
                
                // Two parallel conditions are matched by index, so a record is found only when
                // both the group and the user match.
                string[] propertyNames = new string[] { PAssessGroupUserMap.PropertyNameAssessGroup_FK, PAssessGroupUserMap.PropertyNameUserId_FK };
                string[] values = new string[] { GroupOid, userId };
                string[] operators = new string[] { "=", "=" };
                IList<PAssessGroupUserMap> userMap = _IPAssessGroupUserMapBll.FindListByPropertyHql(propertyNames, values, operators, "");
                
                // An existing membership is skipped rather than duplicated. For "a,b" where a is
                // already in the group, a is recorded here, b is created, and the reply says
                // duplicates were not added.
                if (userMap.Count > 0)
                {
                    list.Add(userMap[0].UserName);
                }
                else
                {
                    // New members are never in charge, their name is copied from the user record
                    // at this moment, and the flow flags are left at the entity's defaults.
                    PAssessGroupUserMap PAssessGroupUserMap = new PAssessGroupUserMap();
                    PAssessGroupUserMap.AssGroupUserMap = Guid.NewGuid();
                    // GroupOid and each userId are parsed inside the loop with no try block, so a
                    // malformed id throws out of the action after earlier users in the list have
                    // already been saved.
                    PAssessGroupUserMap.AssessGroup_FK = Guid.Parse(GroupOid);
                    PAssessGroupUserMap.IsInCharge = false;
                    PAssessGroupUserMap.UserId_FK = Guid.Parse(userId);
                    PAssessGroupUserMap.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(userId)).UserName;
                    PAssessGroupUserMap.Sys_CreateTime = DateTime.Now;
                    PAssessGroupUserMap.Sys_Creater = CurrentUserId;
                    PAssessGroupUserMap.IDN = CurrentLoginUser.IDN;
                    _IPAssessGroupUserMapBll.SaveOrUpdate(PAssessGroupUserMap);
                }
            }
            // Success is true in both branches, and only the message tells the caller whether some
            // users were skipped.
            if (list.Count > 0)
            {
                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = "重复成员未添加，其余成员已经添加！";
                return Content(JsonHelper.ToJson(json));
            }
            else
            {
                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = "添加成功";
                return Content(JsonHelper.ToJson(json));
            }
           
            
        }

        #endregion

        #region 删除数据
        /// <summary>
        ///批量删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool r = true;
                string Messages = "删除失败。";
                // Keys arrive comma-separated, and each must parse as a Guid when it reaches the
                // delete loop.
                string[] KeyValue = KeyValues.Split(',');
                foreach (string key in KeyValue)
                {
                  
                    #region 检测是否已经被参照引用
                    if (r == false)
                    {
                        Messages = "有被引用的地方，不能删除。";
                    }	
                    #endregion
                }
				if(r == true)
				{
					// Records are deleted one at a time, so an exception partway through goes to
					// the catch after the earlier keys have already been removed.
					foreach (string key in KeyValue)
					{
						_IPAssessGroupUserMapBll.Delete(Guid.Parse(key));
					}
					Messages = "删除成功。";
				}
                
                // Reaching this point means no exception occurred, so Success is true and Messages
                // holds the outcome text.
                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = Messages;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is returned with Code "-1" so the grid can show why the
                // delete stopped.
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }
        #endregion
        #region 设置小组长
        /// <summary>
        /// 设置小组长
        /// </summary>
        /// <returns></returns>
        public ActionResult SetCharge()
        {
            // Returns the default view with no model, so the page must load its member data
            // through the JSON actions above.
            return View();
        }
        #endregion
    }
}
