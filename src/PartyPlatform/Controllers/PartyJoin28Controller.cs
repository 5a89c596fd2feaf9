/*
 * Serves PartyJoin28 records to a jqGrid-based page as JSON text: two grid listings, a dropdown
 * listing, a single-record loader for the edit form, a create-or-update submit and a
 * comma-separated bulk delete. Every action works through the injected _IPartyJoin28Bll and
 * returns its payload with Content, serialized by JsonHelper or by JsonMessage.ToString(). The
 * grid actions pass the JqGridParam to the data layer by ref and then read its total, page and
 * records back for the paging envelope. EntityJson and SubmitForm share one KeyValue convention:
 * empty means a new record, otherwise it is the Guid string of a stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using Newtonsoft.Json;
using ZalraRen.Service;
using ZalraRen.Utility;
using Common;
using System.Globalization;
using System.Diagnostics;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using Npoi.Mapper;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 党支部活动的信息表
    /// 2017-05-04
    /// </summary>
    public class PartyJoin28Controller : PublicController
    {
        #region "入口"
        /// <summary>
        /// 通用的注入
        /// </summary>


        public IPartyJoin28Bll _IPartyJoin28Bll { get; set; }




        #endregion
       
        #region "jqGrid页面数据、增删改" 
        
        #region 显示jqGrid数据
        /// <summary>
        /// jqGrid数据展现的函数
        /// </summary>
        /// <returns></returns>  
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string partyJoin28OID)
        {
            // Timing starts before the query so costtime covers the data-layer call; the value is
            // read when the envelope object below is built.
            Stopwatch watch = CommonHelper.TimerStart();
            //获取可显示数据
            IList<PartyJoin28> listT = _IPartyJoin28Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so this projection, including one user lookup per row for the
            // creator name, runs only when ToJson enumerates rows, after the timer has been read.
            // A null or empty-Guid creator gives an empty name without a lookup. Dates use an
            // invariant 24-hour pattern, so 3 pm prints hour 15, and a missing date becomes an
            // empty string.
            var listTsDto = listT.Select(entity => new
            {
                Sys_CreaterT = entity.Sys_Creater != null && entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin28OID=entity.PartyJoin28OID,
                Title=entity.Title,
                UserID=entity.UserID,
                UserName=entity.UserName,
                IsFinished=entity.IsFinished,
                FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN=entity.IDN,
                Sys_CreateTime= !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate= !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId,
                IsTemp=entity.IsTemp,
                IsChecked=entity.IsChecked,
                IsValid=entity.IsValid,
                DelFlag=entity.DelFlag,
                OrderNo=entity.OrderNo,
                Backup1=entity.Backup1,
                Backup2=entity.Backup2,
                Backup3=entity.Backup3,
                Backup4=entity.Backup4,
                Backup5=entity.Backup5
           });
            // Because jqgridparam went by ref, total, page and records hold whatever the data
            // layer set during the query; this is the envelope jqGrid reads for paging.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = listTsDto
            };
            // The text comes from JsonHelper's serializer, which is also the point where the
            // deferred row projection actually executes.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// jqGrid数据展现的函数
        /// </summary>
        /// <returns></returns>  
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin28OID)
        {
            // Same timing and envelope as ListJsonForGrid; only the data-layer query differs.
            Stopwatch watch = CommonHelper.TimerStart();
            //获取可显示数据
            IList<PartyJoin28> listT = _IPartyJoin28Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Row shape matches ListJsonForGrid field for field, with the same deferred per-row
            // creator lookup and date formatting.
            var listTsDto = listT.Select(entity => new
            {
                Sys_CreaterT = entity.Sys_Creater != null && entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin28OID = entity.PartyJoin28OID,
                Title = entity.Title,
                UserID = entity.UserID,
                UserName = entity.UserName,
                IsFinished = entity.IsFinished,
                FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            });
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = listTsDto
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 选择菜单时候的下拉框的内容
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin28OID)
        {
            //获取可显示数据
            IList<PartyJoin28> listT = new List<PartyJoin28>();
            // A non-empty id takes priority: paging and keywords are ignored and FindListById
            // decides the result; otherwise the same paged, keyword-filtered query as the main
            // grid runs.
            if (!string.IsNullOrEmpty(PartyJoin28OID))
                listT = _IPartyJoin28Bll.FindListById(PartyJoin28OID);
            else listT = _IPartyJoin28Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            //类型转成所需
            var listTsDto = from entity in listT select new { id = entity.PartyJoin28OID, text = entity.Title, pid = entity.PartyJoin28OID, pText = entity.Title };
            // Each item maps id and pid to the same OID and text and pText to the same Title, so
            // the list carries no parent-child nesting, and the bare array is returned without a
            // paging envelope.
            return Content(JsonHelper.ToJson(listTsDto));
        }
       
        #endregion

        #region 根据id返回单个json对象
        /// <summary>
        /// 点击行的时候获取某个具体信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin28 partyJoin28 = null;
            // A non-empty KeyValue must be a Guid string; Guid.Parse throws FormatException
            // otherwise, and this action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                partyJoin28=_IPartyJoin28Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // The blank entity's OID is the empty Guid, which the projection swaps for a fresh
                // Guid.NewGuid() so the form gets a key.
                partyJoin28 = new PartyJoin28();
            }

            // 某个通用的字段转换
            var listTsDto = new
            {
                Sys_CreaterT = partyJoin28.Sys_Creater != null && partyJoin28.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(partyJoin28.Sys_Creater).UserName : "",
                PartyJoin28OID=partyJoin28.PartyJoin28OID==new Guid() ? Guid.NewGuid() : partyJoin28.PartyJoin28OID,
                Title=partyJoin28.Title==null ? "" : partyJoin28.Title,
                UserID=partyJoin28.UserID==new Guid() ? new Guid() : partyJoin28.UserID,
                UserName=partyJoin28.UserName==null ? "" : partyJoin28.UserName,
                IsFinished=!partyJoin28.IsFinished.HasValue ? true : partyJoin28.IsFinished,
                FinishTime= partyJoin28.FinishTime.HasValue ? partyJoin28.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                IDN=partyJoin28.IDN==null ? CurrentLoginUser.IDN : partyJoin28.IDN,
                Sys_CreateTime= partyJoin28.Sys_CreateTime.HasValue ? partyJoin28.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = partyJoin28.Sys_Creater == new Guid() ? new Guid() : partyJoin28.Sys_Creater,
                EditDate= partyJoin28.EditDate.HasValue ? partyJoin28.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = partyJoin28.EditUserId == new Guid() ? new Guid() : partyJoin28.EditUserId,
                IsTemp=!partyJoin28.IsTemp.HasValue ? true : partyJoin28.IsTemp,
                IsChecked=!partyJoin28.IsChecked.HasValue ? true : partyJoin28.IsChecked,
                IsValid=!partyJoin28.IsValid.HasValue ? true : partyJoin28.IsValid,
                DelFlag=!partyJoin28.DelFlag.HasValue ? true : partyJoin28.DelFlag,
                OrderNo=partyJoin28.OrderNo==null ? 0 : partyJoin28.OrderNo,
                Backup1=partyJoin28.Backup1==null ? "" : partyJoin28.Backup1,
                Backup2=partyJoin28.Backup2==null ? "" : partyJoin28.Backup2,
                Backup3=partyJoin28.Backup3==null ? "" : partyJoin28.Backup3,
                Backup4=partyJoin28.Backup4==null ? "" : partyJoin28.Backup4,
                Backup5=partyJoin28.Backup5==null ? "" : partyJoin28.Backup5
            };
            // For a blank entity the defaults are: null flags become true, OrderNo becomes 0, null
            // strings become empty, IDN comes from the logged-in user, and a missing date becomes
            // the current time in DateTime.ToString()'s culture-dependent format rather than the
            // fixed pattern used for stored dates.
            string json = JsonHelper.ToJson(listTsDto);
            return Content(json);
        }


        #endregion

        #region 编辑保存信息
        /// <summary>
        /// 提交表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin28 formT)
        {
            // Any exception, such as a malformed Guid or a failed save, becomes a failure
            // JsonMessage with Code -1 and the exception text instead of an error page.
            try
            {
               // 如果是新增那么就有赋值，如果是旧的就取出来
                PartyJoin28 partyJoin28 = new PartyJoin28();
                // The message is picked by the same KeyValue test that later chooses create stamps
                // or edit stamps.
                string tipMessage = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored entity, so columns this method doesn't copy,
                    // like IsTemp, IsChecked, IsValid, DelFlag and OrderNo, keep their saved
                    // values.
                    partyJoin28 = _IPartyJoin28Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here; the uncopied columns stay at the defaults of
                    // a new PartyJoin28.
                    partyJoin28.PartyJoin28OID=Guid.NewGuid();
                }
                    // Only the fields assigned below come from formT; anything else posted is
                    // ignored.
                    partyJoin28.Title=formT.Title;
                    partyJoin28.UserID=formT.UserID;
                    partyJoin28.UserName=formT.UserName;
                    partyJoin28.IsFinished=formT.IsFinished;
                    partyJoin28.FinishTime=formT.FinishTime;
                    // IDN is overwritten from the logged-in user on every save, edits included, so
                    // an edit stores the editor's IDN.
                    partyJoin28.IDN=CurrentLoginUser.IDN;
                    // Create and edit stamps are exclusive: a new record gets no EditDate or
                    // EditUserId, and an edit leaves Sys_CreateTime and Sys_Creater untouched.
                    if (string.IsNullOrEmpty(KeyValue))
                    {
                        partyJoin28.Sys_CreateTime=DateTime.Now;
                        partyJoin28.Sys_Creater=CurrentUserId;
                    }
                    else
                    {
                        partyJoin28.EditDate=DateTime.Now;
                        partyJoin28.EditUserId=CurrentUserId;
                    }
                    partyJoin28.Backup1=formT.Backup1;
                    partyJoin28.Backup2=formT.Backup2;
                    partyJoin28.Backup3=formT.Backup3;
                    partyJoin28.Backup4=formT.Backup4;
                    partyJoin28.Backup5=formT.Backup5;
                // Both new and loaded entities go through SaveOrUpdate; choosing insert or update
                // is left to the data layer.
                _IPartyJoin28Bll.SaveOrUpdate(partyJoin28);
             
                // Success with Code 1 is reported once SaveOrUpdate returns without throwing.
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = tipMessage };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }

          
        }
        #endregion

        #region 删除信息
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
                // 能否删除的限制
                bool canDel = true;
                string tipMessage = "删除失败。";
                // A null KeyValues throws here and is caught below; an empty string splits into
                // one empty id, which fails Guid.Parse.
                string[] ids = KeyValues.Split(',');//切分数据为数组
                //判断能否删除
                foreach (string id in ids)
                {
                    tipMessage = "有被引用的地方，不能删除。";
                }
                if (canDel)
                {
                    foreach (string id in ids)
                    {
                        // Ids are deleted one call at a time in input order, so an exception stops
                        // the loop with earlier ids already gone; for "a,b" with b malformed, a is
                        // deleted before Guid.Parse fails on b.
                        _IPartyJoin28Bll.Delete(Guid.Parse(id));
                    }
                    tipMessage = "删除成功。";
                }
                // This path reports Success true and Code 1 with whatever tipMessage holds at this
                // point.
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = tipMessage };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Failures carry Code -1 and the exception text after the failure prefix, the same
                // shape as SubmitForm's error reply.
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

       
        #endregion
        #endregion
    }
}
