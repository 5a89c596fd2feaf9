#region 程序集

// ZalraRen ,
// Areas/PartyPlatform/Controllers/PTaskController.cs

#endregion
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
/// <summary>
///PTaskController
/// </summary>
    public class PTaskController : PublicController
    {
        public IPTaskBll _IPTaskBll { get; set; }
        public IPTaskHandleBll _IPTaskHandleBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #region 列表

        /// <summary>
        /// 列表
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pTaskOID)
        {
            // The stopwatch starts before the query, and CommonHelper.TimerEnd reads it when
            // jsonResult is built. Select is deferred, so the per-row user lookups below run
            // during ToJson and are not counted in costtime.
            Stopwatch sw = CommonHelper.TimerStart();
            // The query takes jqgridparam by ref and writes the paging totals (total, page,
            // records) back into it. jsonResult then reads those totals, so the call must come
            // before jsonResult is built.
            var list = _IPTaskBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each grid row is a flat projection. sysCreaterUserName costs one _ITUserBll lookup
            // per row whose creator is not Guid.Empty; an empty creator gives "". AssignDate here
            // is formatted to month only ("yyyy-MM", e.g. 2024-03). The other date fields use
            // fixed invariant-culture formats, and null dates become "".
            var jsonData = list.Select(entity => new
            { 
                sysCreaterUserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                pTaskOID = entity.PTaskOID,
                TaskName= entity.TaskName,
                TaskDescription= entity.TaskDescription,
                AssignDate= (entity.AssignDate == null ? "" : entity.AssignDate.Value.ToString("yyyy-MM", DateTimeFormatInfo.InvariantInfo)),
                LimitDate= (entity.LimitDate == null ? "" : entity.LimitDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                AssignDept= entity.AssignDept,
                AssignDeptID= entity.AssignDeptID,
                ReceiveDept= entity.ReceiveDept,
                ReceiveDeptID= entity.ReceiveDeptID,
                EntityType= entity.EntityType,
                Score= entity.Score,
                RealScore= entity.RealScore,
                Status= entity.Status, 
                IDN= entity.IDN,
                StartFlowFlag= entity.StartFlowFlag,
                IsFlowEnd= entity.IsFlowEnd, 
                Sys_CreateTime= (entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater= entity.Sys_Creater, 
                EditDate= (entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                EditUserId= entity.EditUserId, 
                IsTemp= entity.IsTemp, 
                IsChecked= entity.IsChecked, 
                IsValid= entity.IsValid, 
                DelFlag= entity.DelFlag, 
                OrderNo= entity.OrderNo, 
                Backup1= entity.Backup1, 
            	Backup2= entity.Backup2, 
            	Backup3= entity.Backup3, 
            	Backup4= entity.Backup4, 
            	Backup5= entity.Backup5, 
            });
            // The envelope uses the total/page/records/rows shape that the grid reads, plus
            // costtime from the stopwatch.
            var jsonResult = new
            {
                total = jqgridparam.total,
                page =  jqgridparam.page,
                records =  jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = jsonData
            };
            // The JSON is returned as plain Content, so the response body is the serialized string
            // from ToJson.
            return Content(jsonResult.ToJson());
        }

        /// <summary>
        /// 列表
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pTaskOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // Rows come from FindSelfUnstartInfo, which also fills jqgridparam's paging totals by
            // ref. The rest of the action matches ListJsonForGrid, except AssignDate keeps the
            // full "yyyy-MM-dd" format.
            var list = _IPTaskBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = list.Select(entity => new
            {
                sysCreaterUserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                pTaskOID = entity.PTaskOID,
                TaskName = entity.TaskName,
                TaskDescription = entity.TaskDescription,
                AssignDate = (entity.AssignDate == null ? "" : entity.AssignDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                LimitDate = (entity.LimitDate == null ? "" : entity.LimitDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                AssignDept = entity.AssignDept,
                AssignDeptID = entity.AssignDeptID,
                ReceiveDept = entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID,
                EntityType = entity.EntityType,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater = entity.Sys_Creater,
                EditDate = (entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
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
            });
            var jsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = jsonData
            };
            return Content(jsonResult.ToJson());
        }

        /// <summary>
        /// 列表
        /// </summary>
        public ActionResult ListMyCreatedTask(JqGridParam jqgridparam, string keywords, string userID)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // The three arrays are parallel: position i pairs a property, its value and its
            // operator. This gives creator = user id and TaskName like keywords.
            string[] propertyNames = { PTask.PropertyNameSys_Creater, PTask.PropertyNameTaskName };
            // A null or empty userID falls back to the logged-in user's id, so calling without
            // userID lists the caller's own tasks.
            string[] keyValues = { userID.IsNullOrEmpty() ? CurrentUserId.ToString() : userID, keywords };
            string[] operations = { "=", "like" };

            // Any sort column or direction sent by the grid is overwritten, so this list is always
            // newest-created first.
            jqgridparam.sidx = PTask.PropertyNameSys_CreateTime;
            jqgridparam.sord = "DESC";

            // The query returns the page of matching tasks and stores the paging totals in
            // jqgridparam for the envelope below.
            var list = _IPTaskBll.FindListByPropertyHql(ref jqgridparam, propertyNames, keyValues, operations);
            // This is the same row projection as ListSelfJsonForGrid, including the per-row
            // creator-name lookup.
            var jsonData = list.Select(entity => new
            {
                sysCreaterUserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                pTaskOID = entity.PTaskOID,
                TaskName = entity.TaskName,
                TaskDescription = entity.TaskDescription,
                AssignDate = (entity.AssignDate == null ? "" : entity.AssignDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                LimitDate = (entity.LimitDate == null ? "" : entity.LimitDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                AssignDept = entity.AssignDept,
                AssignDeptID = entity.AssignDeptID,
                ReceiveDept = entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID,
                EntityType = entity.EntityType,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater = entity.Sys_Creater,
                EditDate = (entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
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
            });
            var jsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = jsonData
            };
            return Content(jsonResult.ToJson());
        }
        #endregion

        #region 获取数据

        /// <summary>
        /// 取到datasource 列表
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PTaskOID)
        {
            // The list is pre-initialised, but both branches below replace it, so the empty list
            // is never returned as-is.
            IList<PTask> list = new List<PTask>();
            // A non-empty PTaskOID returns only the matching task(s). Otherwise a keyword search
            // with grid paging is used.
            if (PTaskOID != null && PTaskOID != "")
                list = _IPTaskBll.FindListById(PTaskOID);
            else
                list = _IPTaskBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries the id and name twice, as DataKey/DataValue and as Key/Value, so
            // dropdown code expecting either naming can bind to it.
            var jsonData = list.Select(entity => new
            {
                DataKey = entity.PTaskOID,
                DataValue = entity.TaskName,
                Key = entity.PTaskOID,
                Value = entity.TaskName
            });

            // The body is a bare JSON array with no paging envelope.
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 表单

        /// <summary>
        /// 表单Json
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With ValidateInput(false), ASP.NET request validation is switched off for this
            // action's input.
            PTask entity = null;
            if (!KeyValue.IsNullOrEmpty())
            {
                // Guid.Parse throws FormatException on a non-GUID KeyValue. There is no catch
                // here, so the exception leaves the action.
                entity = _IPTaskBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue yields a blank PTask, and the projection below fills in the
                // defaults for a new-task form.
                entity = new PTask();
            }

            // Null or missing values get form defaults. Strings become "", RealScore and OrderNo
            // become 0, and the boolean flags become true. A missing IDN takes the logged-in
            // user's IDN. A new task gets a freshly generated pTaskOID on every call. Missing
            // Sys_CreateTime and EditDate use DateTime.Now.ToString(), which follows the current
            // culture rather than the fixed "yyyy-MM-dd HH:mm:ss" used for stored values.
            var jsonData = new
            {
                sysCreaterUserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                pTaskOID = entity.PTaskOID == Guid.Empty ? Guid.NewGuid() : entity.PTaskOID,
                TaskName = entity.TaskName == null ? "" : entity.TaskName,
                TaskDescription = entity.TaskDescription == null ? "" : entity.TaskDescription,
                AssignDate = (entity.AssignDate == null ? "" : entity.AssignDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                LimitDate = (entity.LimitDate == null ? "" : entity.LimitDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)),
                AssignDept = entity.AssignDept == null ? "" : entity.AssignDept,
                AssignDeptID = entity.AssignDeptID == null ? "" : entity.AssignDeptID,
                ReceiveDept = entity.ReceiveDept == null ? "" : entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID == null ? "" : entity.ReceiveDeptID,
                EntityType = entity.EntityType == Guid.Empty ? Guid.Empty : entity.EntityType,
                Score = entity.Score,
                RealScore = entity.RealScore == null ? 0 : entity.RealScore,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = (entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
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
            //将类转化为json格式
            var jsonResult = jsonData.ToJson();
            return Content(jsonResult);
        }

        /// <summary>
        /// 提交表单
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PTask formT)
        {
            // message collects notes about departments without a person in charge. It is declared
            // outside the try so the failure response can still include them.
            String message = "";
            try
            {
                // An empty KeyValue means create. Otherwise the first record found by id is
                // reused, so a save keeps fields that are not overwritten below.
                var existing = KeyValue.IsNullOrEmpty() ? null : _IPTaskBll.FindListById(KeyValue).FirstOrDefault();
                var entity = existing ?? new PTask();
                // A given KeyValue that matches no record still produces a new entity carrying
                // that id. A malformed KeyValue throws here and ends in the Code "-2" response.
                entity.PTaskOID = KeyValue.IsNullOrEmpty() ? Guid.NewGuid() : Guid.Parse(KeyValue);
                entity.TaskName = formT.TaskName;
                entity.TaskDescription = formT.TaskDescription;
                entity.AssignDate = formT.AssignDate;
                entity.LimitDate = formT.LimitDate;
                entity.AssignDept = formT.AssignDept;
                entity.AssignDeptID = formT.AssignDeptID;
                entity.ReceiveDept = formT.ReceiveDept;
                entity.ReceiveDeptID = formT.ReceiveDeptID;
                entity.EntityType = formT.EntityType;
                // CompanyID and IDN come from the logged-in user, never from the posted form.
                entity.CompanyID = CurrentLoginUser.CompanyID;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                entity.IDN = CurrentLoginUser.IDN;
                // StartFlowFlag, IsFlowEnd and IsTemp are reset to false on every save, including
                // edits of an existing task.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.IsTemp = false;
                // Creation time and creator are stamped only for new records, so edits keep the
                // original values.
                if (existing == null)
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.IsValid = true;
                entity.DelFlag = false;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // The task is saved before its handle records are rebuilt. A failure in the block
                // below returns Code "-2" after this save has already happened.
                _IPTaskBll.SaveOrUpdate(entity);
                #region 生成多个handle实体
                // This builds a comma-terminated list of the chosen handlers' user ids, e.g.
                // "id1,id2,". The trailing comma is trimmed after the loop.
                String handlerOIDs = "";
                // Handles are rebuilt only when receiving departments were posted. With none, the
                // task's existing handle records are left untouched.
                if (!string.IsNullOrEmpty(formT.ReceiveDeptID))
                {
                    // 先删除掉该任务的所有任务处置情况
                    IList<PTaskHandle> pHandleBeforeList = new List<PTaskHandle>(); ;
                    // The fresh JqGridParam is passed only to satisfy the ref parameter. The
                    // lookup is by this task's id with an empty keyword.
                    JqGridParam jqgridparam = new JqGridParam();
                    pHandleBeforeList = _IPTaskHandleBll.FindListByForeignKeys(ref jqgridparam, "", entity.PTaskOID.ToString());
                    foreach (PTaskHandle item in pHandleBeforeList)
                    {
                        _IPTaskHandleBll.Delete(item);
                    }
                    //构建任务处理对象
                    String[] DeptOID = formT.ReceiveDeptID.Split(','); String[] DeptNames = formT.ReceiveDept.Split(',');
                    // ReceiveDeptID and ReceiveDept are split on commas and read by the same
                    // index, so names must appear in the same order as ids. If there are fewer
                    // names than ids, DeptNames[i] throws IndexOutOfRangeException, which the
                    // catch turns into the failure response.
                    for (int i = 0; i < DeptOID.Count(); i++)
                    {
                        PTaskHandle pTaskHandle = new PTaskHandle();
                        pTaskHandle.PTaskHandleOID = Guid.NewGuid();
                        // Each handle points at the saved task and copies its name, description,
                        // dates and score, but takes its own department from position i.
                        pTaskHandle.PTask_FK = entity;
                        pTaskHandle.TaskName = entity.TaskName;
                        pTaskHandle.TaskDescription = entity.TaskDescription;
                        pTaskHandle.AssignDate = entity.AssignDate;
                        pTaskHandle.LimitDate = entity.LimitDate;
                        pTaskHandle.ReceiveDept = DeptNames[i];
                        pTaskHandle.ReceiveDeptID = DeptOID[i];
                        pTaskHandle.Score = entity.Score;
                        pTaskHandle.Sys_CreateTime = DateTime.Now;
                        pTaskHandle.Sys_Creater = CurrentUserId;
                        //根据任务处置的组织机构，把组织的负责人查询出来
                        IList<TUser> user = new List<TUser>();
                        // This looks up the people in charge of department DeptOID[i] to decide
                        // who handles this copy of the task.
                        user = _ITUserBll.FindPersonInChargeListForCenternOrg(DeptOID[i]); //查询该任务的处理人及处理人ID
                        // Only the first person returned is used as handler. With none, the
                        // department name is added to message and the handle still gets saved,
                        // with no handler set.
                        if (user.Count >= 1)
                        {
                            pTaskHandle.Handler = user[0].UserName.ToString();
                            pTaskHandle.HandlerID = user[0].TUserOID;
                            pTaskHandle.IDN = user[0].IDN;
                            handlerOIDs = handlerOIDs + user[0].TUserOID + ",";
                        }
                        else
                        {
                            message = message + DeptNames[i] + " 没有部门负责人。";
                        }
                        // One handle is saved per listed department: three department ids give
                        // three PTaskHandle records.
                        _IPTaskHandleBll.SaveOrUpdate(pTaskHandle);
                    }
                }
                #endregion
                // The trailing comma is dropped, e.g. "id1,id2," becomes "id1,id2". A string of
                // length 0 or 1 becomes "".
                handlerOIDs = (handlerOIDs.Length > 1) ? handlerOIDs.Substring(0, handlerOIDs.Length - 1) : ""; //原Guid最后有一个","
                // The success message joins three parts: the fixed text, any missing-person notes,
                // then "####" followed by the handler ids, so everything after "####" is the id
                // list.
                var jsonT = new JsonMessage { Success = true, Code = "1", Message = "任务创建成功。" + message + "####" + handlerOIDs };
                return Content(jsonT.ToString());
            }
            catch (Exception ex)
            {
                // Code "-2" marks failure. Notes gathered before the exception are placed before
                // the exception text.
                var jsonT = new JsonMessage { Success = false, Code = "-2", Message = "操作失败：" + message + ex.Message };
                return Content(jsonT.ToString());
            }
        }
        #endregion

        #region 删除表单

        /// <summary>
        /// 删除表单
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool delFlag = true;
                string message = "删除失败。";
                // KeyValues is a comma-separated list of task ids, e.g. "a,b" deletes two tasks.
                string[] arr = KeyValues.Split(',');
                // Handles for every listed id are removed in a first pass, before any task is
                // deleted, so no handle is left pointing at a deleted task.
                foreach (string keyValue in arr)
                {
                    // 先删除handle逻辑上的外键（数据库中没有作用，分别以外键2个属性，上外键对应的对象，FK_PTask，Id_PTask_FK）

                    IList<PTaskHandle> pHandleBeforeList = new List<PTaskHandle>(); ;
                    JqGridParam jqgridparam = new JqGridParam();
                    // The lookup uses the handle's PTask_FK link with a throwaway JqGridParam for
                    // the ref parameter.
                    pHandleBeforeList = _IPTaskHandleBll.FindListByFKPTask_FKKeys(ref jqgridparam, keyValue);
                    foreach (PTaskHandle item in pHandleBeforeList)
                    {
                        _IPTaskHandleBll.Delete(item);
                    }
                }

                if (delFlag)
                {
                    //删除 
                    foreach (string keyValue in arr)
                    {
                        // Each id must parse as a GUID. A malformed one throws here, after the
                        // first pass has already deleted the handles of all listed ids, and the
                        // catch returns Code "-1".
                        _IPTaskBll.Delete(Guid.Parse(keyValue));
                    }
                    message = "删除成功。";
                }

                // Success is true whenever no exception occurred, with message set to the success
                // text.
                var jsonT = new JsonMessage { Success = true, Message = message, Code = "1" };
                return Content(jsonT.ToString());
            }
            catch (Exception ex)
            {
                var jsonT = new JsonMessage { Success = false, Message = "操作失败：" + ex.Message, Code = "-1" };
                return Content(jsonT.ToString());
            }
        }
        #endregion

        #region  视图功能
        #region 功分析
        // GET: /PartyPlatform/PTask/AnalysisTask
        /// <summary>
        /// 任务分析
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisTask()
        {
            // This returns the default view for the analysis page. The chart data comes separately
            // from AnalysisTaskAssign.
            return View();
        }
        public ActionResult AnalysisTaskAssign()
        {
            // The two arrays are parallel: months[i] is the first day of month i+1 of the current
            // year, and times[i] is that month's assigned-task count.
            string[] months = new string[12];
            int[] times = new int[12];
            int year = DateTime.Now.Year;
            for (int i = 0; i < 12; i++)
            {
                // ToShortDateString uses the current culture, so the label format and the string
                // passed to the count query depend on server culture.
                months[i] = new DateTime(year, i + 1, 1).ToShortDateString();
                // The range runs from the first day to the last day of the month. For example,
                // February starts on Feb 1; adding one month gives Mar 1, and subtracting one day
                // gives Feb 28 (or 29). Both bounds are passed as strings.
                times[i] = _IPTaskBll.GetMonthlyTaskAssignNumber(months[i].ToString(), months[i].ToDateTime().AddMonths(1).AddDays(-1).ToString());
            }
            // xData holds the 12 month labels and yData the matching counts, index for index.
            var jsonT = new { xData = months, yData = times };
            return Content(jsonT.ToJson());
        }
        #endregion
        #endregion
    }
}
