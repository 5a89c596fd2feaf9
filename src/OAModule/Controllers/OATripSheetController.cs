/*
 * Serves trip sheet records as JSON for a web grid, a dropdown, an edit form and a print page, and
 * saves or deletes them. The grid actions pass JqGridParam by reference to the query, then read
 * the paging totals back from it. Each row is flattened with its creator's user name and
 * timestamps as invariant strings. EntityJson and EntityJsonForPrint swap nulls for defaults so a
 * blank form still gets values, and the print version adds up to six sub rows and fields from the
 * linked trip application. SubmitForm and Delete answer with a JsonMessage string whose code is 1
 * on success and -1 on any caught exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Data;
using System.Diagnostics;
using System.Globalization;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Relies on the user service, the current user id and the login user's IDN, all inherited from
    /// PublicController.
    /// </summary>
    public class OATripSheetController : PublicController
    {
        /// <summary>
        /// Loads, queries, saves and deletes the trip sheet entities; every action here
        /// dereferences it, so it must be assigned first.
        /// </summary>
        public IOATripSheetBll _IOATripSheetBll { get; set; }

        /// <summary>
        /// Used only by EntityJsonForPrint, to load the sub rows whose foreign key is the sheet id.
        /// </summary>
        public IOATripSheet_SubBll _IOATripSheet_SubBll { get; set; }

        /// <summary>
        /// Used only by EntityJsonForPrint, to load the application named by the sheet's
        /// OABusiTripApply_FK.
        /// </summary>
        public IOABusiTripApplyBll _IOABusiTripApplyBll { get; set; }

        /// <summary>
        /// The keywords filter and the paging are applied inside the business layer; this action
        /// only shapes its result.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oATripSheetOID)
        {
            // Starts the timer reported back as costtime.
            Stopwatch watch = CommonHelper.TimerStart();            

            // Passed by ref so that total, page and records read below are the values the query
            // leaves in jqgridparam.
            IList<OATripSheet> list = _IOATripSheetBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Select is lazy, so the per-row user lookups run only when ToJson enumerates rows,
            // after costtime has already been taken. Each row with a non-empty creator costs one
            // user lookup. A null time becomes an empty string, and a time of 21:05:03 prints with
            // a 24-hour "21:05:03".
            var setData = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null &&entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
		OATripSheetOID = entity.OATripSheetOID,
		DeptName = entity.DeptName,
		DeptID = entity.DeptID,
		OperatorPerson = entity.OperatorPerson,
		TrafficOverFlag = entity.TrafficOverFlag,
		TrafficOver = entity.TrafficOver,
		StayOverFlag = entity.StayOverFlag,
		StayOver = entity.StayOver,
		TolMount = entity.TolMount,
		backup1 = entity.backup1,
		backup2 = entity.backup2,
		backup3 = entity.backup3,
		OABusiTripApply_FK = entity.OABusiTripApply_FK,
		OABillSheet_FK = entity.OABillSheet_FK,
		Sys_CreateTime = entity.Sys_CreateTime ==null?"":((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_Creater = entity.Sys_Creater,
		IDN = entity.IDN,
		Status = entity.Status,
		StartFlowFlag = entity.StartFlowFlag,
		IsFlowEnd = entity.IsFlowEnd,
		Sys_EditDate = entity.Sys_EditDate ==null?"":((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_EditUserId = entity.Sys_EditUserId,
		OATripSheet_Flag = entity.OATripSheet_Flag,
		OATripSheet_ActiverFlag = entity.OATripSheet_ActiverFlag,
            });

            // The field names total, page, records and rows are the shape the grid reads.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = setData
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Returns the same row shape as ListJsonForGrid and differs only in the business-layer
        /// query, FindSelfUnstartInfo.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oATripSheetOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();            

            IList<OATripSheet> list = _IOATripSheetBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Same lazy projection as the other grid, so the user lookups here also fall outside
            // costtime.
            var setData = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null &&entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
		OATripSheetOID = entity.OATripSheetOID,
		DeptName = entity.DeptName,
		DeptID = entity.DeptID,
		OperatorPerson = entity.OperatorPerson,
		TrafficOverFlag = entity.TrafficOverFlag,
		TrafficOver = entity.TrafficOver,
		StayOverFlag = entity.StayOverFlag,
		StayOver = entity.StayOver,
		TolMount = entity.TolMount,
		backup1 = entity.backup1,
		backup2 = entity.backup2,
		backup3 = entity.backup3,
		OABusiTripApply_FK = entity.OABusiTripApply_FK,
		OABillSheet_FK = entity.OABillSheet_FK,
		Sys_CreateTime = entity.Sys_CreateTime ==null?"":((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_Creater = entity.Sys_Creater,
		IDN = entity.IDN,
		Status = entity.Status,
		StartFlowFlag = entity.StartFlowFlag,
		IsFlowEnd = entity.IsFlowEnd,
		Sys_EditDate = entity.Sys_EditDate ==null?"":((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_EditUserId = entity.Sys_EditUserId,
		OATripSheet_Flag = entity.OATripSheet_Flag,
		OATripSheet_ActiverFlag = entity.OATripSheet_ActiverFlag,
            });

            // Paging values come from jqgridparam after the query has updated it.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = setData
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// A non-empty OATripSheetOID selects records by id. Otherwise it runs the same filtered,
        /// paged query as the grid, and the paging totals are not returned.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OATripSheetOID)
        {
            IList<OATripSheet> list = new List<OATripSheet>();

            if (OATripSheetOID != null && OATripSheetOID != "")
                list = _IOATripSheetBll.FindListById(OATripSheetOID);
            else
                list = _IOATripSheetBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each option carries the sheet id and department name twice, as Text/Text1 and
            // value1/value2.
            var setData = list.Select(entity => new
            {
                Text = entity.OATripSheetOID,
                Text1 = entity.DeptName,
		value1=entity.OATripSheetOID,
		value2=entity.DeptName,
            });

            // Serialized as a bare array, with no paging wrapper.
            return Content(JsonHelper.ToJson(setData));
        }

        /// <summary>
        /// 得到一个OATripSheet实例，以Json形式输出
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A missing KeyValue gives a blank entity, so the form opens in create mode. A
            // KeyValue that is not a GUID throws from Guid.Parse, and nothing here catches it.
            OATripSheet entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOATripSheetBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OATripSheet();
            }

            // Builds the form model by replacing unset values with defaults. A blank entity gets a
            // fresh Guid on every call, true for each flag, and the current user's IDN. A null
            // time becomes DateTime.Now.ToString() in the current culture's format, not the
            // invariant format used for stored times. Sys_CreaterName is empty when the creator is
            // Guid.Empty.
            var setData = new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OATripSheetOID = entity.OATripSheetOID == default(Guid) ? Guid.NewGuid() : entity.OATripSheetOID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
		DeptID = entity.DeptID == default(Guid) ? default(Guid) : entity.DeptID,
		OperatorPerson = entity.OperatorPerson == null ? "" : entity.OperatorPerson,
		TrafficOverFlag = entity.TrafficOverFlag == null ? true : entity.TrafficOverFlag,
		TrafficOver = entity.TrafficOver == null ? "" : entity.TrafficOver,
		StayOverFlag = entity.StayOverFlag == null ? true : entity.StayOverFlag,
		StayOver = entity.StayOver == null ? "" : entity.StayOver,
		TolMount = entity.TolMount == decimal.Zero ? decimal.Zero : entity.TolMount,
		backup1 = entity.backup1 == null ? "" : entity.backup1,
		backup2 = entity.backup2 == null ? "" : entity.backup2,
		backup3 = entity.backup3 == null ? "" : entity.backup3,
		OABusiTripApply_FK = entity.OABusiTripApply_FK == default(Guid) ? default(Guid) : entity.OABusiTripApply_FK,
		OABillSheet_FK = entity.OABillSheet_FK == default(Guid) ? default(Guid) : entity.OABillSheet_FK,
		Sys_CreateTime =entity.Sys_CreateTime == null?DateTime.Now.ToString():((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_Creater =entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
		IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
		Status = entity.Status == null ? "" : entity.Status,
		StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
		IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
		Sys_EditDate =entity.Sys_EditDate == null?DateTime.Now.ToString():((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
		Sys_EditUserId =entity.Sys_EditUserId == default(Guid) ? default(Guid) : entity.Sys_EditUserId,
		OATripSheet_Flag = entity.OATripSheet_Flag == null ? true : entity.OATripSheet_Flag,
		OATripSheet_ActiverFlag = entity.OATripSheet_ActiverFlag == null ? true : entity.OATripSheet_ActiverFlag,
            };
            // Returned as raw content rather than JsonResult, the same as the other actions.
            var jsonData = JsonHelper.ToJson(setData);
            return Content(jsonData);
        }

        /// <summary>
        /// 得到一个OATripSheet实例，以Json形式输出
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(JqGridParam jqGridParam, string KeyValue)
        {
            // Blank starting values let an empty KeyValue still produce output, with empty sub
            // rows and default application fields.
            OATripSheet entity = new OATripSheet();
            IList<OATripSheet_Sub> list = new List<OATripSheet_Sub>();
            var busiTripApply = new OABusiTripApply();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // The sheet must load first, because the application lookup below uses its
                // OABusiTripApply_FK.
                entity = _IOATripSheetBll.LoadFromId(Guid.Parse(KeyValue));
                list = _IOATripSheet_SubBll.FindListByFKOATripSheet_FKKeys(ref jqGridParam, KeyValue);//加载子列表

                busiTripApply = _IOABusiTripApplyBll.FindEntityByGet(entity.OABusiTripApply_FK);
            }


            //定义二维数组,用于保存子列表
            var list2 = new string[6, 15];
            // Copies at most the first six sub rows. With eight sub rows, rows 0 to 5 are filled
            // and the last two are left out; with two, rows 2 to 5 stay all null.
            for (int i = 0; i < 6 && i < list.Count; i++)
            {
                // Column 0 joins begin and end dates as yyyy/MM/dd with the 到 separator, and
                // column 1 joins the two addresses the same way.
                list2[i, 0] = list[i].BeginDate.DateFormat("yyyy/MM/dd") + "到" + list[i].EndDate.DateFormat("yyyy/MM/dd");
                list2[i, 1] = list[i].FromAddress + " 到 " + list[i].ToAddr;
                // Columns 2 to 6 hold the five fee amounts, passed through ToFormatString.
                list2[i, 2] = list[i].TrifficFee.ToFormatString().ToString();
                list2[i, 3] = list[i].OfficeFee.ToFormatString().ToString();
                list2[i, 4] = list[i].OilFee.ToFormatString().ToString();
                list2[i, 5] = list[i].RoadFee.ToFormatString().ToString();
                list2[i, 6] = list[i].OtherFee.ToFormatString().ToString();
                // Columns 7 to 14 hold the stay counts and fee, tip counts and the three subsidy
                // values. Only the stay fee goes through ToFormatString; the rest use plain
                // ToString.
                list2[i, 7] = list[i].StayPerNum.ToString();
                list2[i, 8] = list[i].StayPerDay.ToString();
                list2[i, 9] = list[i].StayFee.ToFormatString().ToString();
                list2[i, 10] = list[i].TipPerNum.ToString();
                list2[i, 11] = list[i].TipPerDay.ToString();
                list2[i, 12] = list[i].FoodSubside.ToString();
                list2[i, 13] = list[i].TrafficSubside.ToString();
                list2[i, 14] = list[i].SubsideMoney.ToString();
            }

            // Uses the same defaulting rules as EntityJson, plus the trip application's address,
            // project, borrowed money, phone and reason, and the sub-row grid as subTable.
            var setData = new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OATripSheetOID = entity.OATripSheetOID == default(Guid) ? Guid.NewGuid() : entity.OATripSheetOID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                DeptID = entity.DeptID == default(Guid) ? default(Guid) : entity.DeptID,
                OperatorPerson = entity.OperatorPerson == null ? "" : entity.OperatorPerson,
                TrafficOverFlag = entity.TrafficOverFlag == null ? true : entity.TrafficOverFlag,
                TrafficOver = entity.TrafficOver == null ? "" : entity.TrafficOver,
                StayOverFlag = entity.StayOverFlag == null ? true : entity.StayOverFlag,
                StayOver = entity.StayOver == null ? "" : entity.StayOver,
                TolMount = entity.TolMount == decimal.Zero ? decimal.Zero : entity.TolMount,
                backup1 = entity.backup1 == null ? "" : entity.backup1,
                backup2 = entity.backup2 == null ? "" : entity.backup2,
                backup3 = entity.backup3 == null ? "" : entity.backup3,
                OABusiTripApply_FK = entity.OABusiTripApply_FK == default(Guid) ? default(Guid) : entity.OABusiTripApply_FK,
                OABillSheet_FK = entity.OABillSheet_FK == default(Guid) ? default(Guid) : entity.OABillSheet_FK,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_EditUserId = entity.Sys_EditUserId == default(Guid) ? default(Guid) : entity.Sys_EditUserId,
                OATripSheet_Flag = entity.OATripSheet_Flag == null ? true : entity.OATripSheet_Flag,
                OATripSheet_ActiverFlag = entity.OATripSheet_ActiverFlag == null ? true : entity.OATripSheet_ActiverFlag,

                TripAddr = busiTripApply.TripAddr,
                SubPjtName = busiTripApply.SubPjtName,
                BorrowMoney = busiTripApply.BorrowMoney,
                ConnectPhone = busiTripApply.ConnectPhone,
                ApplyReason = busiTripApply.ApplyReason,
                subTable = list2


            };
            var jsonData = JsonHelper.ToJson(setData);
            return Content(jsonData);
        }

        /// <summary>
        /// 提交OATripSheet实例的修改
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OATripSheet formT)
        {
            // Any exception, including a bad GUID in KeyValue, is turned into a failure message
            // carrying the exception text.
            try
            {
                string msg = "新增成功。";
                OATripSheet entity = new OATripSheet();

                // A non-empty KeyValue edits the stored entity; otherwise a new id is generated,
                // and any id posted in formT is not used.
                if (! string.IsNullOrEmpty(KeyValue))
                {
                    msg = "编辑成功。";
                    entity = _IOATripSheetBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else {
                    entity.OATripSheetOID = Guid.NewGuid();
                }

                // Only these form fields are copied; the id, the audit fields and the flags below
                // are set by the server.
                entity.DeptName = formT.DeptName;
                entity.DeptID = formT.DeptID;
                entity.OperatorPerson = formT.OperatorPerson;
                entity.TrafficOverFlag = formT.TrafficOverFlag;
                entity.TrafficOver = formT.TrafficOver;
                entity.StayOverFlag = formT.StayOverFlag;
                entity.StayOver = formT.StayOver;
                entity.TolMount = formT.TolMount;
                entity.backup1 = formT.backup1;
                entity.backup2 = formT.backup2;
                entity.backup3 = formT.backup3;
                entity.OABusiTripApply_FK = formT.OABusiTripApply_FK;
                entity.OABillSheet_FK = formT.OABillSheet_FK;
                // Creation time and creator are set only on create, so an edit keeps the original
                // values.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                // Replaced on every save with the IDN of whoever saves.
                entity.IDN = CurrentLoginUser.IDN;
                entity.Status = formT.Status;
                // Every save, including an edit, sets both workflow flags back to false and
                // OATripSheet_Flag to true.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OATripSheet_Flag = true;
                entity.OATripSheet_ActiverFlag = formT.OATripSheet_ActiverFlag;

                // A single call covers both insert and update; the message tells which branch was
                // taken.
                _IOATripSheetBll.SaveOrUpdate(entity);
                var retmsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(retmsg.ToString());
            }
            catch (Exception ex)
            {
                var retmsg = new JsonMessage { Success = false,Code = "-1", Message = "操作失败："+ex.Message };
                return Content(retmsg.ToString());
            }
        }


        /// <summary>
        /// 删除OATripSheet实例
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // The first failure stops the loop and returns Success false with the exception text.
            // Ids listed before it have already been passed to Delete.
            try
            {
                var isok = true;
                string retstr = "删除失败。";
                // Expects comma-separated GUIDs. With "a,,b", a is deleted, and then Guid.Parse of
                // the empty entry throws. A null KeyValues throws here, inside the try.
                string[] reids = KeyValues.Split(',');

                if (isok)
                {
                    // Ids are deleted one call at a time, in the order given.
                    foreach (string re in reids)
                    {
                        _IOATripSheetBll.Delete(Guid.Parse(re));
                    }
                    retstr = "删除成功。";
                }



                var retmsg = new JsonMessage { Success = true, Code = "1", Message = retstr };
                return Content(retmsg.ToString());
            }
            catch (Exception ex)
            {
                var retmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(retmsg.ToString());
            }
        }


        /// <summary>
        /// Renders the default view for this action, which carries no model.
        /// </summary>
        public ActionResult TripSheetPage()
        {
            return View();
        }
    }
}
