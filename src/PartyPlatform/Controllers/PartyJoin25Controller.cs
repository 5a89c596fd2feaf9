/*
 * Serves JSON endpoints for PartyJoin25 records: paged grid lists, dropdown option lists, a
 * single-record form payload, create/edit submission, batch delete and duplicate-value checks.
 * Each action hands data access to the injected _IPartyJoin25Bll, builds an anonymous object,
 * serializes it with JsonHelper and returns it as raw content rather than a JsonResult. The grid
 * actions pass JqGridParam by reference so the BLL can fill in the paging totals, which are echoed
 * back with the elapsed time from CommonHelper's timer. The write actions catch every exception
 * and always answer through JsonMessage, with Code "1" on success and "-1" on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel.DataAnnotations;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Collections;


namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Holds no per-request state of its own; the BLL property is the only member declared here,
    /// and user and login details are read through this.
    /// </summary>
    public class PartyJoin25Controller : PublicController
    {
        /// <summary>
        ///  注入BLL
        /// </summary>
        public IPartyJoin25Bll _IPartyJoin25Bll { get; set; }

        #region





        #region 获取列表json数据方法

        /// <summary>
        /// 描述：获取PartyJoin25
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="partyJoin25OID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin25OID)
        {

            //计时开始
            Stopwatch sw = CommonHelper.TimerStart();


            // jqgridparam goes in by ref, so the total, page and records read further down are the
            // values the BLL set after paging, not the ones the client sent.
            IList<PartyJoin25> list = _IPartyJoin25Bll.FindListByForeignKeys(ref jqgridparam,
                keywords);
            //转换为用于显示的实体
            var q = from entity in list
                    select new
                    {

                        // Each row with a non-empty creator GUID triggers its own user lookup, so
                        // a page of 20 rows can cost up to 20 extra calls; Guid.Empty gives "".
                        // Dates use the invariant "yyyy-MM-dd HH:mm:ss" format, and a missing date
                        // becomes "" so the grid never receives null.
                        Sys_CreaterName = entity.Sys_Creater == default(Guid)
                         ? ""
                         : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,//创建人
                           entity.PartyJoin25OID,
                           entity.Title,
                           entity.CheckMark,
                           entity.UserID,
                           entity.UserName,
                           entity.PartyJoin25Content,
                           entity.IsFinished,
                           FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           entity.IDN,
                           Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           entity.Sys_Creater,
                           EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

                    };

            //输出数据
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),//计时计算结束
                rows = q
            };
            // The shape {total, page, records, costtime, rows} is the one the jqGrid client reads;
            // renaming any key breaks the grid binding.
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion

        /// <summary>
        /// Returns exactly the same row shape as ListJsonForGrid, so one grid column layout serves
        /// both; only the source query differs, since rows come from FindSelfUnstartInfo.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin25OID)
        {

            //计时开始
            Stopwatch sw = CommonHelper.TimerStart();


            // As in ListJsonForGrid, the by-ref JqGridParam carries the paging totals back from
            // the BLL.
            IList<PartyJoin25> list = _IPartyJoin25Bll.FindSelfUnstartInfo(ref jqgridparam,
                keywords);
            //转换为用于显示的实体
            var q = from entity in list
                    select new
                    {

                        // Same per-row creator lookup and date formatting as ListJsonForGrid; a
                        // change to one projection should be mirrored in the other to keep the two
                        // grids consistent.
                        Sys_CreaterName = entity.Sys_Creater == default(Guid)
                         ? ""
                         : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,//创建人
                           entity.PartyJoin25OID,
                           entity.Title,
                           entity.CheckMark,
                           entity.UserID,
                           entity.UserName,
                           entity.PartyJoin25Content,
                           entity.IsFinished,
                           FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           entity.IDN,
                           Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           entity.Sys_Creater,
                           EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

                    };

            //输出数据
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),//计时计算结束
                rows = q
            };
            return Content(JsonHelper.ToJson(jsonData));
        }


        #region 获取数据列表的联动下拉方法

        /// <summary>
        /// 描述：获取PartyJoin25，主要供联动DDL中的被联动菜单请求服务器相应数据
        /// </summary>
        /// <param name="PartyJoin25OID">上级菜单的ID</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin25OID)
        {

            // Starts as an empty list, but both branches below replace it, so the projection
            // always runs over a BLL result.
            IList<PartyJoin25> list = new List<PartyJoin25>();//定义集合

            // A non-empty id selects rows by that id. A null or "" id falls through to the paged
            // keyword search, so a dropdown with no parent selection still receives options.
            if (PartyJoin25OID != null && PartyJoin25OID != "")//如果有传参数ID过来
            {
                list = this._IPartyJoin25Bll.FindListById(PartyJoin25OID);//根据ID获取数据
            }
            else
            {
                list = _IPartyJoin25Bll.FindListByForeignKeys(ref jqgridparam,
                    keywords);
            }


            //转换为用于显示的实体
            var qList = from entity in list
                        select new
                        {
                            // Each option carries the key and title twice, as PartyJoin25OID/Title
                            // and as id/text, so consumers that bind either pair of names can use
                            // the same response.
                            PartyJoin25OID = entity.PartyJoin25OID,
                            Title = entity.Title,
                            id = entity.PartyJoin25OID,
                            text = entity.Title
                        };


            // The response is a bare JSON array of options with no paging wrapper, unlike the grid
            // actions.
            return Content(JsonHelper.ToJson(qList));//此种方式支持Grid的下拉Data属性,json数据里面需要首先列ID和Name

        }

        #endregion

        #region 数据初始化



        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {

            PartyJoin25 entity = null;
            // A non-empty key loads the stored record. Guid.Parse throws FormatException on a
            // value that is not a GUID, and nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin25Bll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                // An empty key yields a blank entity, so the form is filled with the defaults
                // chosen below.
                entity = new PartyJoin25();
            }

            // Builds the form payload with defaults for unset values: a fresh GUID for an unsaved
            // record, true for the flag fields, 0 for CheckMark and OrderNo, "" for strings, and
            // the login user's IDN. A missing date becomes DateTime.Now.ToString(), which follows
            // the server's current culture, while stored dates use the invariant "yyyy-MM-dd
            // HH:mm:ss" format.
            var jsonData = new
            {

                Sys_CreaterName = entity.Sys_Creater == default(Guid)
                 ? ""
                 : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,//创建人

                PartyJoin25OID = entity.PartyJoin25OID == default(Guid) ? Guid.NewGuid() : entity.PartyJoin25OID,
                Title = entity.Title == null ? "" : entity.Title,
                CheckMark = entity.CheckMark == null ? 0 : entity.CheckMark,
                UserID = entity.UserID == default(Guid) ? default(Guid) : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                PartyJoin25Content = entity.PartyJoin25Content == null ? "" : entity.PartyJoin25Content,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,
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
            // The JSON string is built here and returned as plain content, the same way as every
            // other action in this controller.
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);

        }

        #endregion

        #region 表单提交方法

        /// <summary>
        /// 描述:表单提交
        /// </summary>
        /// <param name="KeyValue">表主键</param>
        /// <param name="formT">实体</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin25 formT)
        {

            // Any exception, including a bad GUID in KeyValue or a failed save, is turned into
            // Success=false, Code "-1", with the exception message appended to the failure text.
            try
            {


                PartyJoin25 entity = new PartyJoin25();
                // The success text is chosen up front: an empty key means a create, anything else
                // means an edit.
                string strMessage = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))//如果传入的主键不为空，则加载原实体（用在编辑表单中）
                {
                    // The edit path starts from the stored record, so fields not copied from formT
                    // below (IsTemp, IsChecked, IsValid, DelFlag, OrderNo and the creation stamps)
                    // keep their saved values.
                    entity = _IPartyJoin25Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // The create path ignores any key posted in formT and always generates a new
                    // GUID on the server.
                    entity.PartyJoin25OID = Guid.NewGuid();//生成新的唯一主键(自定义表)
                }


                // Only these business fields are taken from the posted form; the key and the audit
                // fields are never copied from the client.
                entity.Title = formT.Title;
                entity.CheckMark = formT.CheckMark;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.PartyJoin25Content = formT.PartyJoin25Content;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // A create stamps IDN, creation time and creator. An edit stamps only the edit
                // time and editor, leaving the creation data as loaded.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = this.CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = this.CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;


                // The same call persists both the create and the edit path.
                this._IPartyJoin25Bll.SaveOrUpdate(entity);

                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMessage;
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

        #region Delete方法

        /// <summary>
        /// 描述：删除PartyJoin25
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {

            try
            {

                bool deleteAttr = true;//判断
                string strMessage = "删除失败。";
                // The list is comma-separated, so "a,b" gives two ids. A null KeyValues throws
                // here, and an empty segment such as the one left by a trailing comma fails
                // Guid.Parse. Either error lands in the catch block below.
                string[] strIds = KeyValues.Split(',');

                foreach (string t in strIds)
                {
                    strMessage = "有被引用的地方，不能删除。";
                }

                if (deleteAttr)
                {
                    // Ids are deleted one at a time in list order. If a later id fails to parse or
                    // delete, the deletions already issued for earlier ids are not undone here.
                    foreach (string t in strIds)
                    {
                        this._IPartyJoin25Bll.Delete(Guid.Parse(t));
                    }

                    // This message replaces the earlier texts, so a run with no exception always
                    // reports "删除成功。".
                    strMessage = "删除成功。";
                }


                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMessage;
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

        #region 验证重复字段
        /// <summary>
        /// Sets Code to "1" when the BLL finds recValue already stored in fieldName and "0"
        /// otherwise. Only Code is set on the message; the validation plugin reads just that field.
        /// </summary>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {



            string Code = "0";

            if (_IPartyJoin25Bll.CheckFieldValueExist<PartyJoin25>(fieldName, recValue) == true)
            {
                Code = "1";
            }
            JsonMessage jm = new JsonMessage();
            jm.Code = Code;
            return Content(jm.ToString());//此种也支持验证插件 返回 {"Code":"1"}

        }
        #endregion

        #region 在父字段范围内的验证重复字段
        /// <summary>
        /// Works like IsFieldValueExist but passes the scope field and value and filterWhere
        /// through to the BLL, so a value is checked for duplicates only within that scope; "1"
        /// means a duplicate exists.
        /// </summary>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {



            string Code = "0";

            if (_IPartyJoin25Bll.CheckFieldValueExistInScrop<PartyJoin25>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere) == true)
            {
                Code = "1";
            }
            JsonMessage jm = new JsonMessage();
            jm.Code = Code;
            return Content(jm.ToString());//此种也支持验证插件 返回 {"Code":"1"}

        }
        #endregion

        #endregion






    }//end Class
}
