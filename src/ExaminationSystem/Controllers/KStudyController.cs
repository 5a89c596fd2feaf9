/*
 * Serves study materials over ASP.NET MVC. It handles grid, dropdown and single-record JSON reads,
 * form saves under business types 1 and 2, a delete that cascades to preference rows, view
 * counting, attachment preview and chart statistics. Data actions call the injected business-layer
 * objects and write their answer as a Content string, built either from an anonymous object passed
 * to JsonHelper.ToJson or from a JsonMessage. Saves load the stored row or create a new one, copy
 * the form fields, stamp audit fields and call SaveOrUpdate. Preview takes the first attachment of
 * an entity and converts Office formats to PDF through Office automation, but only when no
 * converted file exists yet.
 */
using ZalraRen.Data;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalraRen.Utility;
using ZalraRen.Service;
using System.IO;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    /// <summary>
    /// Members used here but not declared in this class, namely CurrentLoginUser, CurrentUserId and
    /// _ITUserBll, come from PublicController.
    /// </summary>
    public class KStudyController : PublicController
    {

        #region 反转控制的对象

        /// <summary>
        /// Dependencies are set from outside through public setters and stay null until then, so
        /// every data action assumes they were assigned before the request. This one performs all
        /// reads and writes of KStudy rows.
        /// </summary>
        public IKStudyBll _IKStudyBll
        {
            get;
            set;
        }


        /// <summary>
        /// Looks up attachments by an entity id string. SubmitFormForAdd, GetVideoSource and
        /// PreviewConvertPdf each use only the first row it returns.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll
        {
            get;
            set;
        }

        /// <summary>
        /// Turns a stored StudyType number into a display name through the 'PStudyStudyType'
        /// dictionary, in three grid actions and in EntityJson.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll
        {
            get;
            set;
        }


        /// <summary>
        /// Preference rows link a user to a study through Study_FK. Delete clears them before the
        /// study, AddStudyPV adds a view row, and StudyInfoInit reads the user's like state from
        /// them.
        /// </summary>
        public IKStudyPreferenceBll _IKStudyPreferenceBll
        {
            get;
            set;
        }

        /// <summary>
        /// Supplies the dictionary detail rows whose FullName and Code drive the two chart actions
        /// at the end of the class.
        /// </summary>
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll
        {
            get;
            set;
        }
        #endregion
        // GET: /ExaminationSystem/KStudy/

        #region　获取数据


        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string kStudyOID)
        {
            

            // The timer starts before the query, but see the envelope below for what costtime
            // actually covers.
            Stopwatch sw = CommonHelper.TimerStart();


            // jqgridparam is passed by ref so the business layer can write paging figures into it;
            // the response below echoes total, page and records from that same object after the
            // call.
            IList<KStudy> data = _IKStudyBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each row maps one KStudy for the grid. CreaterName costs one user lookup per row
            // with a non-empty creator, and StudyTypeName costs one dictionary lookup per row that
            // has a StudyType. Nullable dates become '' or formatted strings, null PV and CV
            // become 0, and StudyName is sent as xStudyName.
            IEnumerable<object> rows = data.Select(entity => new
            {

                CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", //编辑用户
                id = entity.KStudyOID,
                xStudyName = entity.StudyName,
                StudySubName = entity.StudySubName,
  

                StudyTypeName = entity.StudyType != null ? _ITDicCfgBll.getDicNamebyCode("PStudyStudyType"
                   , entity.StudyType.ToString()) : "",

                Description = entity.Description,
                Source = entity.Source,
                KeyWords = entity.KeyWords,
                FileTypeName = entity.FileType,
                Editorial_Dept = entity.Editorial_Dept != null ? entity.Editorial_Dept : "",
                Publish_Dept = entity.Publish_Dept,
                Publish_Date=entity.Publish_Date == null ?"": ((DateTime)(entity.Publish_Date)).ToString("yyyy-MM-dd"),
            
                FileUrl = entity.FileUrl,
                IsTop = entity.IsTop,
                PV = entity.PV==null?0:entity.PV,
                CV = entity.CV==null?0:entity.CV,
                PositiveNum = entity.PositiveNum,
                NegativeNum=entity.NegativeNum,

              

                isPublic = entity.isPublic,
                Score = entity.Score,
              

                RealScore = entity.RealScore,
                
                CompanyID = entity.CompanyID,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime=entity.Sys_CreateTime ==null?"":((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater=entity.Sys_Creater,
                EditDate=entity.EditDate ==null?"":((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss"),
                EditUserId=entity.EditUserId,
                IsTemp=entity.IsTemp,
                IsChecked=entity.IsChecked,
                IsValid=entity.IsValid,
                DelFlag=entity.DelFlag,
                OrderNo=entity.OrderNo,
                Backup1=entity.Backup1,
                Backup2=entity.Backup2,
                Backup3=entity.Backup3,
                Backup4=entity.Backup4,
                Backup5=entity.Backup5,
     

            });
            // Select is lazy, so the per-row user and dictionary lookups run only when
            // JsonHelper.ToJson enumerates rows. TimerEnd is evaluated earlier, while this object
            // is built, so costtime measures the query and not the row projection.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = rows

            };

            // All four grid actions answer with the same envelope of total, page, records,
            // costtime and rows.
            return Content(JsonHelper.ToJson(JsonData));
        }

       

        /// <summary>
        /// 学习材料统计-根据学习材料类型统计
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="kStudyOID"></param>
        /// <param name="BusiType"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGridByBusiType(JqGridParam jqgridparam, string keywords, string kStudyOID, string BusiType)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // This list comes from FindStudyMaterialByType, which takes no JqGridParam. The paging
            // fields in the response therefore repeat whatever the request bound into jqgridparam,
            // and keywords goes in the fourth argument.
            IList<KStudy> data = _IKStudyBll.FindStudyMaterialByType(BusiType, "", "", keywords);
            // The row shape matches ListJsonForGrid field for field.
            IEnumerable<object> rows = data.Select(entity => new
            {

                CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", //编辑用户
                id = entity.KStudyOID,
                xStudyName = entity.StudyName,
                StudySubName = entity.StudySubName,


                StudyTypeName = entity.StudyType != null ? _ITDicCfgBll.getDicNamebyCode("PStudyStudyType"
                   , entity.StudyType.ToString()) : "",

                Description = entity.Description,
                Source = entity.Source,
                KeyWords = entity.KeyWords,
                FileTypeName = entity.FileType,
                Editorial_Dept = entity.Editorial_Dept != null ? entity.Editorial_Dept : "",
                Publish_Dept = entity.Publish_Dept,
                Publish_Date = entity.Publish_Date == null ? "" : ((DateTime)(entity.Publish_Date)).ToString("yyyy-MM-dd"),

                FileUrl = entity.FileUrl,
                IsTop = entity.IsTop,
                PV = entity.PV == null ? 0 : entity.PV,
                CV = entity.CV == null ? 0 : entity.CV,
                PositiveNum = entity.PositiveNum,
                NegativeNum = entity.NegativeNum,



                isPublic = entity.isPublic,
                Score = entity.Score,


                RealScore = entity.RealScore,

                CompanyID = entity.CompanyID,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss"),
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
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = rows

            };

            return Content(JsonHelper.ToJson(JsonData));
        }


      public ActionResult ListJsonForGridMultiSearch(JqGridParam jqgridparam, string keywords, string StudyType,string FileType)
        {
            Stopwatch sw = CommonHelper.TimerStart();


            // The three arrays are read in parallel: index i pairs a property with a value and an
            // operator. StudyName is matched with like against keywords, and FileType and
            // StudyType are compared with = against the posted strings. The arrays must keep the
            // same length and order.
            string[] properyNames = new string[] { KStudy.PropertyNameStudyName, KStudy.PropertyNameFileType, KStudy.PropertyNameStudyType };
            string[] values = new string[] { keywords, FileType, StudyType };
            string[] logics = new string[] { " like ", "=", "=" };

            // This overload takes the grid parameter by ref for paging, unlike the four-argument
            // call in StudyInfoInit, which passes a sort field instead.
            IList<KStudy> data = _IKStudyBll.FindListByPropertyHql(ref jqgridparam, properyNames, values, logics);


            // Same row shape and lookups as the other grid actions.
            IEnumerable<object> rows = data.Select(entity => new
            {

                CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", //编辑用户
                id = entity.KStudyOID,
                xStudyName = entity.StudyName,
                StudySubName = entity.StudySubName,


                StudyTypeName = entity.StudyType != null ? _ITDicCfgBll.getDicNamebyCode("PStudyStudyType"
                   , entity.StudyType.ToString()) : "",

                Description = entity.Description,
                Source = entity.Source,
                KeyWords = entity.KeyWords,
                FileTypeName = entity.FileType,
                Editorial_Dept = entity.Editorial_Dept != null ? entity.Editorial_Dept : "",
                Publish_Dept = entity.Publish_Dept,
                Publish_Date = entity.Publish_Date == null ? "" : ((DateTime)(entity.Publish_Date)).ToString("yyyy-MM-dd"),

                FileUrl = entity.FileUrl,
                IsTop = entity.IsTop,
                PV = entity.PV == null ? 0 : entity.PV,
                CV = entity.CV == null ? 0 : entity.CV,
                PositiveNum = entity.PositiveNum,
                NegativeNum = entity.NegativeNum,



                isPublic = entity.isPublic,
                Score = entity.Score,


                RealScore = entity.RealScore,

                CompanyID = entity.CompanyID,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss"),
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
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = rows

            };

            return Content(JsonHelper.ToJson(JsonData));
        }


        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string kStudyOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();


            // FindSelfUnstartInfo supplies the list, with keywords and the paging object passed in
            // the same way as ListJsonForGrid.
            IList<KStudy> data = _IKStudyBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Rows here differ from the other grids. They carry the raw StudyType and FileType
            // numbers under their own names, with no dictionary name. Publish_Date keeps its time
            // part, PV and CV pass through as null, and Editorial_Dept is not defaulted to ''.
            IEnumerable<object> rows = data.Select(entity => new
            {

                CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", //编辑用户

                id = entity.KStudyOID,
                xStudyName = entity.StudyName,
                StudySubName = entity.StudySubName,

                StudyType = entity.StudyType,
              
                Description = entity.Description,
                Source = entity.Source,
                KeyWords = entity.KeyWords,
                FileType = entity.FileType,
                Editorial_Dept = entity.Editorial_Dept,
                Publish_Dept = entity.Publish_Dept,
                Publish_Date = entity.Publish_Date== null?"":((DateTime)(entity.Publish_Date)).ToString("yyyy-MM-dd HH:mm:ss"),
                FileUrl = entity.FileUrl,
                IsTop = entity.IsTop,
                PV = entity.PV,
                CV = entity.CV,
                PositiveNum = entity.PositiveNum,
                NegativeNum = entity.NegativeNum,



                isPublic = entity.isPublic,
                Score = entity.Score,


                RealScore = entity.RealScore,

                CompanyID = entity.CompanyID,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss"),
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
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = rows

            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 绑定下拉列表
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string KStudyOID)
        {

            // The empty list is only a starting value; both branches below replace it.
            IList<KStudy> data = new List<KStudy>();
            // A non-null, non-empty KStudyOID fetches that id through FindListById. Otherwise the
            // keyword search fills the list, paged through jqgridparam.
            if (KStudyOID != null && KStudyOID != "")
                data = _IKStudyBll.FindListById(KStudyOID);
            else
                data = _IKStudyBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The KStudyOID/KStudyOIDText pair and the id/text pair carry the same values, so a
            // dropdown can bind either naming.
            IEnumerable<object> rows = data.Select(entity => new
            {
                KStudyOID = entity.KStudyOID,
                KStudyOIDText = entity.StudyName,
                id = entity.KStudyOID,
                text = entity.StudyName
            });
            return Content(JsonHelper.ToJson(rows));
        }

        /// <summary>
        /// 获取实体信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            KStudy _Entity = null;
            // An empty KeyValue yields a blank KStudy, so the form receives defaults. A non-empty
            // value must be a Guid string: Guid.Parse throws FormatException otherwise, and this
            // action does not catch it.
            if (!string.IsNullOrEmpty(KeyValue))
                _Entity = _IKStudyBll.LoadFromId(Guid.Parse(KeyValue));
            else
                _Entity = new KStudy();

            // Every null is replaced with a default: '' for text, 0 for numbers, true for each
            // flag and the current user's IDN. StudyTypeName stays null when there is no type.
            // Stored dates use yyyy-MM-dd HH:mm:ss, while defaulted dates use
            // DateTime.Now.ToString() in the server culture's format. An empty KStudyOID becomes a
            // fresh Guid on every call, so a new-record form receives an id it can post back.
            var JsonData = new
            {
                CreaterName = _Entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(_Entity.Sys_Creater).UserName : "",
                KStudyOID = _Entity.KStudyOID == Guid.Empty ? Guid.NewGuid() : _Entity.KStudyOID,
                StudyName = _Entity.StudyName == null ? "" : _Entity.StudyName,
                StudySubName = _Entity.StudySubName == null ? "" : _Entity.StudySubName,
                StudyTypeName = _Entity.StudyType != null ? _ITDicCfgBll.getDicNamebyCode("PStudyStudyType", _Entity.StudyType.ToString()) : null,
                StudyType = _Entity.StudyType == null ? 0 : _Entity.StudyType,
                Description = _Entity.Description == null ? "" : _Entity.Description,
                Source = _Entity.Source == null ? "" : _Entity.Source,
                KeyWords = _Entity.KeyWords == null ? "" : _Entity.KeyWords,
                FileType = _Entity.FileType == null ? 0 : _Entity.FileType,
                Editorial_Dept = _Entity.Editorial_Dept == null ? "" : _Entity.Editorial_Dept,
                Publish_Dept = _Entity.Publish_Dept == null ? "" : _Entity.Publish_Dept,
                Publish_Date = _Entity.Publish_Date == null ? System.DateTime.Now.ToString() : ((DateTime)(_Entity.Publish_Date)).ToString("yyyy-MM-dd HH:mm:ss"),
                FileUrl = _Entity.FileUrl == null ? "" : _Entity.FileUrl,
                IsTop = _Entity.IsTop == null ? true : _Entity.IsTop,
                PV = _Entity.PV == null ? 0 : _Entity.PV,
                CV = _Entity.CV == null ? 0 : _Entity.CV,
                PositiveNum = _Entity.PositiveNum == null ? 0 : _Entity.PositiveNum,
                NegativeNum = _Entity.NegativeNum == null ? 0 : _Entity.NegativeNum,
                isPublic = _Entity.isPublic == null ? 0 : _Entity.isPublic,
                Score = _Entity.Score == null ? 0d : _Entity.Score,
                RealScore = _Entity.RealScore == null ? 0d : _Entity.RealScore,
                CompanyID = _Entity.CompanyID != Guid.Empty ? _Entity.CompanyID : Guid.Empty,
                Status = _Entity.Status == null ? "" : _Entity.Status,
                IDN = _Entity.IDN == null ? this.CurrentLoginUser.IDN : _Entity.IDN,
                StartFlowFlag = _Entity.StartFlowFlag == null ? true : _Entity.StartFlowFlag,
                IsFlowEnd = _Entity.IsFlowEnd == null ? true : _Entity.IsFlowEnd,
                Sys_CreateTime = _Entity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : ((DateTime)(_Entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = _Entity.Sys_Creater != Guid.Empty ? _Entity.Sys_Creater : Guid.Empty,
                EditDate = _Entity.EditDate == null ? System.DateTime.Now.ToString() : ((DateTime)(_Entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss"),
                EditUserId = _Entity.EditUserId != Guid.Empty ? _Entity.EditUserId : Guid.Empty,
                IsTemp = _Entity.IsTemp == null ? true : _Entity.IsTemp,
                IsChecked = _Entity.IsChecked == null ? true : _Entity.IsChecked,
                IsValid = _Entity.IsValid == null ? true : _Entity.IsValid,
                DelFlag = _Entity.DelFlag == null ? true : _Entity.DelFlag,
                OrderNo = _Entity.OrderNo == null ? 0 : _Entity.OrderNo,
                Backup1 = _Entity.Backup1 == null ? "" : _Entity.Backup1,
                Backup2 = _Entity.Backup2 == null ? "" : _Entity.Backup2,
                Backup3 = _Entity.Backup3 == null ? "" : _Entity.Backup3,
                Backup4 = _Entity.Backup4 == null ? "" : _Entity.Backup4,
                Backup5 = _Entity.Backup5 == null ? "" : _Entity.Backup5,
            };

            string msg = JsonHelper.ToJson(JsonData);
            return Content(msg);
        }

        #endregion



        #region 提交数据

        #region　提交表单


        /// <summary>
        /// 提交表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, KStudy formT)
        {
            // Any exception is turned into a code -1 JsonMessage carrying the exception text,
            // including a FormatException from Guid.Parse on KeyValue.
            try
            {
                KStudy _Entity = new KStudy();
                // The message depends on KeyValue alone: empty means insert, anything else means
                // edit.
                String LogMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Edits start from the stored row, so fields this action does not copy keep
                    // their saved values; on insert they keep KStudy's defaults. These are IsTemp,
                    // IsChecked, IsValid, DelFlag and OrderNo.
                    _Entity = _IKStudyBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else//新增
                {
                    // New rows get their key here rather than from the form, so any KStudyOID
                    // posted in formT is ignored.
                    _Entity.KStudyOID = Guid.NewGuid();
                }

                _Entity.StudyName = formT.StudyName;
                _Entity.StudySubName = formT.StudySubName;

                // Rows saved through this action get BusiniessType 1. SubmitFormForUncrruptedGov
                // stores 2, and the chart actions query with '2'.
                _Entity.BusiniessType = 1;

                _Entity.StudyType = formT.StudyType;


                _Entity.Description = formT.Description;
                _Entity.Source = formT.Source;
                _Entity.KeyWords = formT.KeyWords;

                _Entity.FileType = formT.FileType;
                _Entity.Editorial_Dept = formT.Editorial_Dept;
                _Entity.Publish_Dept = formT.Publish_Dept;
                _Entity.Publish_Date = formT.Publish_Date;
                _Entity.FileUrl = formT.FileUrl;
                _Entity.IsTop = formT.IsTop;

                _Entity.PV = formT.PV;
                _Entity.CV = formT.CV;
                _Entity.PositiveNum = formT.PositiveNum;
                _Entity.NegativeNum = formT.NegativeNum;




                _Entity.isPublic = formT.isPublic;
                _Entity.Score = formT.Score;


                _Entity.RealScore = formT.RealScore;

                _Entity.CompanyID = formT.CompanyID;
                _Entity.Status = formT.Status;
                // Creation stamps are set only on insert: IDN, both flow flags set to false,
                // create time and creator. Edit stamps are set only on update, so an edit never
                // overwrites who created the row.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    _Entity.IDN = this.CurrentLoginUser.IDN;
                    _Entity.StartFlowFlag = false;
                    _Entity.IsFlowEnd = false;
                    _Entity.Sys_CreateTime = System.DateTime.Now;
                    _Entity.Sys_Creater = this.CurrentUserId;
                }
                else
                {
                    _Entity.EditDate = System.DateTime.Now;
                    _Entity.EditUserId = this.CurrentUserId;
                }
                _Entity.Backup1 = formT.Backup1;
                _Entity.Backup2 = formT.Backup2;
                _Entity.Backup3 = formT.Backup3;
                _Entity.Backup4 = formT.Backup4;
                _Entity.Backup5 = formT.Backup5;



                // One call serves both branches, the loaded row on edit and the new row on insert.
                _IKStudyBll.SaveOrUpdate(_Entity);

                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                RM_Success.Code = "1";
                RM_Success.Message = LogMsg;
                // The reply is the JsonMessage's own string form, with Success true, Code '1' and
                // the insert or edit message.
                return Content(RM_Success.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Code = "-1";
                RM_Error.Message = "操作失败：" + ex.Message;
                return Content(RM_Error.ToString());
            }

        }
        #endregion

        /// <summary>
        /// 廉洁专用-提交表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [ValidateInput(false)]
        public ActionResult SubmitFormForUncrruptedGov(string KeyValue, KStudy formT)
        {
            try
            {
                KStudy _Entity = new KStudy();

                String LogMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    _Entity = _IKStudyBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else//新增
                {
                    _Entity.KStudyOID = Guid.NewGuid();
                }

                _Entity.StudyName = formT.StudyName;
                _Entity.StudySubName = formT.StudySubName;

                // The body differs from SubmitForm only in storing BusiniessType 2; field copying,
                // the insert/edit split and error handling are the same.
                _Entity.BusiniessType = 2;

                _Entity.StudyType = formT.StudyType;


                 
                _Entity.Description = formT.Description;
                _Entity.Source = formT.Source;
                _Entity.KeyWords = formT.KeyWords;

                _Entity.FileType = formT.FileType;
                _Entity.Editorial_Dept = formT.Editorial_Dept;
                _Entity.Publish_Dept = formT.Publish_Dept;
                _Entity.Publish_Date = formT.Publish_Date;
                _Entity.FileUrl = formT.FileUrl;
                _Entity.IsTop = formT.IsTop;

                _Entity.PV = formT.PV;
                _Entity.CV = formT.CV;
                _Entity.PositiveNum = formT.PositiveNum;
                _Entity.NegativeNum = formT.NegativeNum;




                _Entity.isPublic = formT.isPublic;
                _Entity.Score = formT.Score;


                _Entity.RealScore = formT.RealScore;

                _Entity.CompanyID = formT.CompanyID;
                _Entity.Status = formT.Status;
                // Same split as SubmitForm: creation stamps on insert, EditDate and EditUserId on
                // update.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    _Entity.IDN = this.CurrentLoginUser.IDN;
                    _Entity.StartFlowFlag = false;
                    _Entity.IsFlowEnd = false;
                    _Entity.Sys_CreateTime = System.DateTime.Now;
                    _Entity.Sys_Creater = this.CurrentUserId;
                }
                else
                {
                    _Entity.EditDate = System.DateTime.Now;
                    _Entity.EditUserId = this.CurrentUserId;
                }
                _Entity.Backup1 = formT.Backup1;
                _Entity.Backup2 = formT.Backup2;
                _Entity.Backup3 = formT.Backup3;
                _Entity.Backup4 = formT.Backup4;
                _Entity.Backup5 = formT.Backup5;

                _IKStudyBll.SaveOrUpdate(_Entity);

                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                RM_Success.Code = "1";
                RM_Success.Message = LogMsg;
                return Content(RM_Success.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Code = "-1";
                RM_Error.Message = "操作失败：" + ex.Message;
                return Content(RM_Error.ToString());
            }

        }


        /// <summary>
        /// 提交表单-附件上传后调用的
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitFormForAdd(string KeyValue, KStudy formT)
        {

            // The attachment check runs before the try block and is the first use of KeyValue. The
            // record must already have an uploaded file filed under that id; otherwise the caller
            // gets code -1 and nothing is saved. Exceptions thrown by the check itself are not
            // caught here.
            if (!_ITAppendixFileBll.IsEntityHasAppdixFile(KeyValue))
            {
                JsonMessage MyError = new JsonMessage();
                MyError.Success = false;
                MyError.Code = "-1";
                MyError.Message = "请上传学习材料";
                return Content(MyError.ToString());
            }
            try
            {
                KStudy _Entity = new KStudy();

                String LogMsg = "新增成功。";

                // This action always inserts. The client-supplied KeyValue becomes the primary
                // key, tying the new row to the attachments already stored under that id. A
                // malformed value throws inside the try.
                _Entity.KStudyOID = Guid.Parse(KeyValue);
               
                _Entity.StudyName = formT.StudyName;
                _Entity.StudySubName = formT.StudySubName;
                _Entity.BusiniessType = 1;

                _Entity.StudyType = formT.StudyType;


           
                _Entity.Description = formT.Description;
                _Entity.Source = formT.Source;
                _Entity.KeyWords = formT.KeyWords;

              
                //取出上传附件的类型


                IList<TAppendixFile> MyAppendixFile = new List<TAppendixFile>();
                // FileType comes from the first attachment's extension, compared
                // case-insensitively. 'Lesson.MP4' has '.mp4' and gives 1, 'notes.pdf' gives 2,
                // and no attachments give 0. Only the first row counts when several are attached.
                MyAppendixFile = _ITAppendixFileBll.FindListByEntityId(KeyValue);
                if (MyAppendixFile.Count > 0)
                {
                    if (MyAppendixFile[0].FileType.ToLower() == ".mp4")
                        _Entity.FileType = 1;
                    else
                        _Entity.FileType = 2;
                }
                else
                    _Entity.FileType = 0;

                _Entity.Editorial_Dept = formT.Editorial_Dept;
                _Entity.Publish_Dept = formT.Publish_Dept;
                _Entity.Publish_Date = formT.Publish_Date;
                _Entity.FileUrl = formT.FileUrl;
                _Entity.IsTop = formT.IsTop;

                _Entity.PV = formT.PV;
                _Entity.CV = formT.CV;
                _Entity.PositiveNum = formT.PositiveNum;
                _Entity.NegativeNum = formT.NegativeNum;




                _Entity.isPublic = formT.isPublic;
                _Entity.Score = formT.Score;


                _Entity.RealScore = formT.RealScore;

                // CompanyID comes from the logged-in user, not from the form as in SubmitForm.
                _Entity.CompanyID = this.CurrentLoginUser.CompanyID;
                _Entity.Status = formT.Status;
                // The creation stamps are set unconditionally because this action only inserts.
                _Entity.IDN = this.CurrentLoginUser.IDN;
                _Entity.StartFlowFlag = false;
                _Entity.IsFlowEnd = false;
                _Entity.Sys_CreateTime = System.DateTime.Now;
                _Entity.Sys_Creater = this.CurrentUserId;
                _Entity.Backup1 = formT.Backup1;
                _Entity.Backup2 = formT.Backup2;
                _Entity.Backup3 = formT.Backup3;
                _Entity.Backup4 = formT.Backup4;
                _Entity.Backup5 = formT.Backup5;



                _IKStudyBll.SaveOrUpdate(_Entity);

                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                RM_Success.Code = "1";
                RM_Success.Message = LogMsg;
                return Content(RM_Success.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Code = "-1";
                RM_Error.Message = "操作失败：" + ex.Message;
                return Content(RM_Error.ToString());
            }

        }


        /// <summary>
        /// 提交表单-附件上传后调用的-廉洁专用
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [ValidateInput(false)]
        public ActionResult SubmitFormForAddUncrruptedGov(string KeyValue, KStudy formT)
        {
            try
            {
                KStudy _Entity = new KStudy();

                String LogMsg = "新增成功。";

                // Insert-only with KeyValue as the key, like SubmitFormForAdd, but without its
                // attachment check, so an id with no uploaded file is accepted.
                _Entity.KStudyOID = Guid.Parse(KeyValue);

                _Entity.StudyName = formT.StudyName;
                _Entity.StudySubName = formT.StudySubName;
                _Entity.BusiniessType = 2;



                _Entity.Description = formT.Description;
                _Entity.Source = formT.Source;
                _Entity.KeyWords = formT.KeyWords;


                // FileType is fixed at 0, the same value SubmitFormForAdd uses when no attachment
                // exists.
                _Entity.FileType =0;
              

                _Entity.Editorial_Dept = formT.Editorial_Dept;
                _Entity.Publish_Dept = formT.Publish_Dept;
                _Entity.Publish_Date = formT.Publish_Date;
                _Entity.FileUrl = formT.FileUrl;
                _Entity.IsTop = formT.IsTop;

                _Entity.PV = formT.PV;
                _Entity.CV = formT.CV;
                _Entity.PositiveNum = formT.PositiveNum;
                _Entity.NegativeNum = formT.NegativeNum;




                _Entity.isPublic = formT.isPublic;
                _Entity.Score = formT.Score;


                _Entity.RealScore = formT.RealScore;

                // As in SubmitFormForAdd, company, IDN, creator and create time come from the
                // current login, and both flow flags start as false.
                _Entity.CompanyID = this.CurrentLoginUser.CompanyID;
                _Entity.Status = formT.Status;
                _Entity.IDN = this.CurrentLoginUser.IDN;
                _Entity.StartFlowFlag = false;
                _Entity.IsFlowEnd = false;
                _Entity.Sys_CreateTime = System.DateTime.Now;
                _Entity.Sys_Creater = this.CurrentUserId;
                _Entity.Backup1 = formT.Backup1;
                _Entity.Backup2 = formT.Backup2;
                _Entity.Backup3 = formT.Backup3;
                _Entity.Backup4 = formT.Backup4;
                _Entity.Backup5 = formT.Backup5;



                _IKStudyBll.SaveOrUpdate(_Entity);

                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                RM_Success.Code = "1";
                RM_Success.Message = LogMsg;
                return Content(RM_Success.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Code = "-1";
                RM_Error.Message = "操作失败：" + ex.Message;
                return Content(RM_Error.ToString());
            }

        }
        #endregion

        #region 删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues throws on Split and lands in the catch as code -1.
            try
            {
                bool NoBussiness = true;
                String LogMsg = "删除失败。";

                string[] Ids;
                // KeyValues is a comma-separated list of Guid strings; 'a,b' gives two ids. An
                // empty string yields one empty id, which Guid.Parse rejects in the second loop.
                Ids = KeyValues.Split(',');
                //第一步：先删除学习偏好表

                foreach (string Myid in Ids)
                {
                    // Preference rows point at a study through Study_FK, so the rows of every id
                    // are removed before any study is deleted. A fresh JqGridParam is created each
                    // time because the query takes it by ref.
                    IList<KStudyPreference> PData = new List<KStudyPreference>();
                    JqGridParam PjqgridParam = new JqGridParam();
                    PData = _IKStudyPreferenceBll.FindListByFKStudy_FKKeys(ref PjqgridParam, Myid);
                    foreach (KStudyPreference pItem in PData)

                        _IKStudyPreferenceBll.Delete(pItem);
                }

                    // The second pass parses each id. If one is malformed, it throws here after
                    // the preference rows for all ids are already gone and after earlier studies
                    // are deleted. The catch then reports code -1 without restoring them.
                    if (NoBussiness)
                {
                    //第二步：再删除此表信息
                    foreach (string Myid in Ids)
                        _IKStudyBll.Delete(Guid.Parse(Myid));
                    LogMsg = "删除成功。";
                }
                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                RM_Success.Code = "1";
                RM_Success.Message = LogMsg;
                return Content(RM_Success.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Code = "-1";
                RM_Error.Message = "操作失败：" + ex.Message;
                return Content(RM_Error.ToString());
            }
        }


        #endregion




        /// <summary>
        /// 计算学习材料总份数
        /// </summary>
        /// <returns></returns>
        public ActionResult CalcStudyMaterialVolumn()
        {
            int Num = 0;
            // The count is sent as a bare number under Message, not as a JsonMessage.
            Num = _IKStudyBll.FindCount();
            var JsonData = new
            {
                Message = Num

            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取学习材料文章信息:文章名称，浏览次数，评论次数，点赞次数，是否已经点赞
        /// </summary>
        /// <param name="StudyID"></param>
        /// <returns></returns>
        public ActionResult StudyInfoInit(string StudyID)
        {
            // StudyID must parse as a Guid. Neither a parse failure nor a null from
            // FindEntityByGet is caught here; a null study fails when its fields are read below.
            KStudy MyStudy = _IKStudyBll.FindEntityByGet(Guid.Parse(StudyID));
            IList<KStudyPreference> PData = new List<KStudyPreference>();
            // Four parallel conditions, all '=': this study, the current user, PreferType '1' and
            // IsValid '1'. AddStudyPV writes PreferType 2 for views, so view rows never match
            // here.
            string[] properyNames = new string[4] {  KStudyPreference.PropertyNameStudy_FK,KStudyPreference.PropertyNameUserID,KStudyPreference.PropertyNamePreferType ,KStudyPreference.PropertyNameIsValid
            };
            string[] values = new string[4] { StudyID,this.CurrentUserId.ToString(),"1","1" };
            string[] logics = new string[4] { "=", "=", "=", "="};

            // The rows are sorted by Sys_CreateTime, though only their count is used.
            PData = _IKStudyPreferenceBll.FindListByPropertyHql(properyNames, values, logics, "Sys_CreateTime");
            int ILover = 0;
            if(PData.Count >0)//已经点赞
                 ILover = 1;//已经点赞
            else
                ILover = 0;//未点赞


            // Lover reports the study's PositiveNum, not a count of preference rows. Null counters
            // are sent as 0.
            var JsonData = new
            {
                Title = MyStudy.StudyName,
                PV = MyStudy.PV??0,
                CV = MyStudy.CV??0,
                Lover = MyStudy.PositiveNum??0,
                ILover = ILover
            };

            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 增加页面浏览次数-数据插入关注表中
        /// </summary>
        /// <param name="StudyID"></param>
        /// <returns></returns>
        public ActionResult AddStudyPV(string StudyID)
        {
            try
            {
                // PV is read, incremented and saved: null becomes 1, and 7 becomes 8.
                KStudy MyItem = _IKStudyBll.FindEntityByGet(Guid.Parse(StudyID));
                if (MyItem.PV == null)
                    MyItem.PV = 1;
                else
                    MyItem.PV = MyItem.PV + 1;
                // The counter is saved before the view row is built, so the two writes are
                // separate calls.
                _IKStudyBll.SaveOrUpdate(MyItem);
                //关注表增加信息
                KStudyPreference _Entity = new KStudyPreference();
                // Each call records a new view row, so repeated visits by one user add one row per
                // visit.
                _Entity.KStudyPreferenceOID = Guid.NewGuid();
                _Entity.Study_FK = MyItem;
                _Entity.FileType = MyItem.FileType;
                _Entity.StudyName = MyItem.StudyName;
                _Entity.UserID = this.CurrentUserId;
                _Entity.UserName = this.CurrentLoginUser.UserName;
                // BranchID falls back to Guid.Empty and BranchName to '' when the user's
                // PartyBranch_FK is empty.
                _Entity.BranchID = !CurrentLoginUser.PartyBranch_FK.IsEmptyGuid() ? CurrentLoginUser.PartyBranch_FK : Guid.Empty;

                _Entity.BranchName = CurrentLoginUser.PartyBranch_FK.IsEmptyGuid() ? "" : CurrentLoginUser.PartyBranchName;
                // PreferType 2 with content '浏览' marks a view; the like check in StudyInfoInit
                // looks only for type 1.
                _Entity.PreferType = 2;
                _Entity.PreferContent = "浏览";
                _Entity.CompanyID = this.CurrentLoginUser.CompanyID;

                _Entity.IDN = this.CurrentLoginUser.IDN;
                _Entity.Sys_Creater = this.CurrentUserId;
                _Entity.Sys_CreateTime = System.DateTime.Now;
                _Entity.IsTemp = false;
                _Entity.IsValid = true;
                // If this save fails, the PV increment already saved stays in place. The reply
                // then has Success false and the exception text, but no Code.
                _IKStudyPreferenceBll.SaveOrUpdate(_Entity);

                JsonMessage RM_Success = new JsonMessage();
                RM_Success.Success = true;
                return Content(RM_Success.ToString());
            }
            catch(Exception ex)
            {
                JsonMessage RM_Error = new JsonMessage();
                RM_Error.Success = false;
                RM_Error.Message = ex.Message;
                return Content(RM_Error.ToString());
            }
        }

        #region 学习资料查看界面

        
        /// <summary>
        /// 跳转到详细信息-全部-从首页“培养内容”里面进入
        /// </summary>
        /// <returns></returns>
        public ActionResult Add()
        {
            // Returns the view named after the action, with no model. Every action in this region
            // does the same, so any data these pages show must come from separate requests.
            return View();
        }

        /// <summary>
        /// 跳转到详细信息-全部-从“我要学习”里面进入
        /// </summary>
        /// <returns></returns>
        public ActionResult HomeList()
        {
            return View();
        }
    


        /// <summary>
        /// PDF详细信息
        /// </summary>
        /// <returns></returns>
        public ActionResult PDFDetail()
        {
            return View();
        }


        /// <summary>
        /// 视屏详细信息
        /// </summary>
        /// <returns></returns>
        public ActionResult VideoDetail()
        {
            return View();
        }


        /// <summary>
        /// 廉政金句-信息发送;察廉明纪
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisMaterials()
        {
            return View();
        }


        /// <summary>
        /// 编辑-廉洁专用-修改
        /// </summary>
        /// <returns></returns>
        public ActionResult EditForUncrruptedGov()
        {
            return View();
        }

        /// <summary>
        /// 廉洁专用-列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListForUncrruptedGov()
        {
            return View();
        }


        /// <summary>
        /// 廉洁专用-新增
        /// </summary>
        /// <returns></returns>
        public ActionResult AddForUncrruptedGov()
        {
            return View();
        }

        /// <summary>
        ///  跳转到详细信息-全部-从首页“典型案例”,“生动党课”里面进入
        /// </summary>
        /// <returns></returns>
        public ActionResult HomeListForUncrruptedGov()
        {
            return View();
        }
        
        /// <summary>
        ///  跳转到详细信息-全部-从“廉洁专栏”里面进入
        /// </summary>
        /// <returns></returns>
        public ActionResult HomeListForUncrruptedGov2()
        {
            return View();
        }

        /// <summary>
        /// 廉洁专用-明白人培养详细信息
        /// </summary>
        /// <returns></returns>
        public ActionResult DetailForUncrruptedGov()
        {
            return View();
        }




        /// <summary>
        /// 用户邮箱信息体检
        /// </summary>
        /// <returns></returns>
        public ActionResult Mail()
        {
            return View();
        }

      




        #endregion




        /// <summary>
        /// 获取视频资源
        /// </summary>
        /// <param name="Entity"></param>
        /// <returns></returns>
        public ActionResult GetVideoSource(string Entity)
        {
            IList<TAppendixFile> MyFile = new List<TAppendixFile>();
            // Both strings stay empty unless the file is found on disk.
            string PhysicalPath = "";
            string MyFileSize = "";
            
            // Only the first attachment of the entity is considered.
            MyFile = _ITAppendixFileBll.FindListByEntityId(Entity);
            if (MyFile.Count > 0)
            {
                // The stored FilePath is passed to MapPath as a virtual path. A file missing on
                // disk gets the same code -2 reply as having no attachment row.
                FileInfo f = new FileInfo(Server.MapPath(MyFile[0].FilePath));
                if (f.Exists)
                {
                    // The size is rounded up to whole mebibytes: 5,500,000 bytes / 1,048,576 is
                    // about 5.25 and is reported as '6 MB', while a 0-byte file reports '0 MB'.
                    MyFileSize = Math.Ceiling(f.Length / (Math.Pow(1024, 2))) + " MB";
                    // Every '~' becomes '../..', turning the app-root path into one that climbs
                    // two levels; '~/Upload/v.mp4' becomes '../../Upload/v.mp4'.
                    PhysicalPath = ((MyFile[0].FilePath)).Replace("~", "../..");

                    // Success uses its own shape with returncode 1, while failures use JsonMessage
                    // with Code -2, so callers must handle both forms.
                    var JsonDataItem = new
                    {
                        returncode = 1,
                        PhysicalPath = PhysicalPath,
                        FileSize = MyFileSize

                    };

                    return Content(JsonHelper.ToJson(JsonDataItem));
                }
                else
                {
                    JsonMessage JMessage = new JsonMessage();
                    JMessage.Success = false;
                    JMessage.Code = "-2";
                    JMessage.Message = "未找到附件";
                    return Content(JMessage.ToString());
                }
            }
            else
            {
                JsonMessage JMessage = new JsonMessage();
                JMessage.Success = false;
                JMessage.Code = "-2";
                JMessage.Message = "未找到附件";
                return Content(JMessage.ToString());
            }

        }

        /// <summary>
        /// 获取PDF资源
        /// </summary>
        /// <param name="Entity"></param>
        /// <returns></returns>
        public ActionResult PreviewConvertPdf(string Entity)
        {
            IList<TAppendixFile> MyFile = new List<TAppendixFile>();
            string strSourceValues = "";

            // Uses the first attachment. With none, it replies with code -2 before any path work.
            MyFile = _ITAppendixFileBll.FindListByEntityId(Entity);
            if (MyFile.Count > 0)
            {
                // The path is kept in its stored, possibly URL-encoded form, because GetTargetPath
                // decodes it itself.
                strSourceValues = MyFile[0].FilePath;
            }
            else
            {
                JsonMessage JMessage = new JsonMessage();
                JMessage.Success = false;
                JMessage.Code = "-2";
                JMessage.Message = "未找到附件";
                return Content(JMessage.ToString());
            }


            // The path is URL-decoded before MapPath, so an encoded name such as 'a%20b.docx' maps
            // to the file 'a b.docx' on disk.
            string sourceValues = Server.MapPath(Server.UrlDecode(strSourceValues));

            string ext = Path.GetExtension(sourceValues);
            string targetValue = "";  //目标虚拟文件路径
            string mPhysicalTargetPath = "";  //目标物理文件路径

            // The extension is lower-cased, so '.DOCX' takes the Word branch. Office formats are
            // converted to a PDF in a ConvertPDF folder beside the source. Every other extension,
            // listed or not, returns the decoded source path unchanged.
            switch (ext.ToLower())
            {

                case ".xls":
                case ".xlsx":
                    // Conversion runs only when the PDF does not exist yet. The first preview pays
                    // for starting Office, and later previews reuse the file even if the source
                    // has since changed.
                    GetTargetPath(strSourceValues, ref targetValue, ref mPhysicalTargetPath);
                    //如果目标文件没有，则转换
                    if (!System.IO.File.Exists(Server.MapPath(targetValue)))
                    {
                        // Each converter takes physical source and target paths and reports
                        // success as a bool.
                        ExcelConvertToPDF(sourceValues, mPhysicalTargetPath);
                    }
                    break;
                case ".doc":
                case ".docx":
                    GetTargetPath(strSourceValues, ref targetValue, ref mPhysicalTargetPath);
                    //如果目标文件没有，则转换
                    if (!System.IO.File.Exists(Server.MapPath(targetValue)))
                    {
                        WordToPdf(sourceValues, mPhysicalTargetPath);
                    }
                    break;
                case ".ppt":
                case ".pptx":
                    GetTargetPath(strSourceValues, ref targetValue, ref mPhysicalTargetPath);
                    //如果目标文件没有，则转换
                    if (!System.IO.File.Exists(Server.MapPath(targetValue)))
                    {
                        PPTConvertToPDF(sourceValues, mPhysicalTargetPath);
                    }
                    break;
                case ".txt":
                    // Formats that need no conversion send back the decoded virtual path as it is.
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".pdf":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".jpg":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".jpeg":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".bmp":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".gif":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                case ".png":
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
                default:
                    targetValue = Server.UrlDecode(strSourceValues);
                    break;
            }




            JsonMessage JMessage2 = new JsonMessage();
            JMessage2.Success = true;
            JMessage2.Code = "1";
            // '~' becomes '../..' as in GetVideoSource; '~/Upload/ConvertPDF/a b.pdf' is returned
            // as '../../Upload/ConvertPDF/a b.pdf'.
            JMessage2.Message = targetValue.Replace("~", "../..");

            return Content(JMessage2.ToString());




        }


        /// <summary>
        /// 获取目标文件物理地址和目标文件虚拟目录
        /// </summary>
        /// <param name="url"></param>
        /// <param name="targetUrl"></param>
        /// <param name="physicaltargetPath"></param>
        public void GetTargetPath(string url, ref string targetUrl, ref string physicaltargetPath)
        {
            // The PDF file name is taken from the decoded physical path, while the folder part
            // below comes from the raw url.
            string physicalUrl = Server.MapPath(Server.UrlDecode(url));
            //文件名带扩展名，修改扩展名
            string pdf = Path.GetFileNameWithoutExtension(physicalUrl) + ".pdf";
            string physicalPath = Path.GetDirectoryName(physicalUrl) + "\\" + pdf;


            //虚拟URL
            int lastIndex = url.LastIndexOf("/");
            int pointIndex = url.LastIndexOf(".");
            // url must contain '/'. With none, LastIndexOf gives -1 and Substring(0, -1) throws
            // ArgumentOutOfRangeException. '~/Upload/a%20b.docx' gives the folder '~/Upload', so
            // targetUrl becomes '~/Upload/ConvertPDF/a b.pdf'.
            string targeturl = url.Substring(0, lastIndex);
            targetUrl = targeturl + "/ConvertPDF/" + pdf;
            // Both ref outputs are overwritten: the virtual target above and its physical path
            // here.
            physicaltargetPath = Server.MapPath(Server.UrlDecode(targetUrl));
        }


        #region WORD转化为PDF

        //Word to PDF   
        public bool WordToPdf(object sourcePath, string targetPath)
        {
            bool result = false;
            WdExportFormat exportFormat = WdExportFormat.wdExportFormatPDF;
            // Missing.Value fills every optional COM parameter. Documents.Open takes all of them
            // by ref, which is why sourcePath is typed object.
            object oMissing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Word.ApplicationClass appliction = null;
            Microsoft.Office.Interop.Word.Document document = null;
            try
            {
                // Each call starts its own Word instance through interop; the finally block closes
                // the document and quits Word even when opening or exporting throws.
                appliction = new Microsoft.Office.Interop.Word.ApplicationClass();
                document = appliction.Documents.Open(ref sourcePath, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                if (document != null)
                {
                    // Exports the whole document to targetPath as PDF optimised for print, without
                    // opening it afterwards. It includes document properties and structure tags,
                    // creates bookmarks from Word bookmarks, and does not produce PDF/A.
                    document.ExportAsFixedFormat(targetPath, exportFormat, false, WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange.wdExportAllDocument, 0, 0, WdExportItem.wdExportDocumentContent, true, true, WdExportCreateBookmarks.wdExportCreateWordBookmarks, true, true, false, ref oMissing);
                }
                // result becomes true once nothing has thrown, whether or not Open returned a
                // document.
                result = true;
            }
            catch
            {

                // Any failure, including Word being unavailable on the server, is reduced to
                // false, and the exception detail is dropped.
                result = false;
            }
            finally
            {
                if (document != null)
                {
                    // The document is closed before Word quits, so the application that owns it
                    // ends last.
                    document.Close(ref oMissing, ref oMissing, ref oMissing);
                    document = null;
                }
                if (appliction != null)
                {
                    appliction.Quit(ref oMissing, ref oMissing, ref oMissing);
                    appliction = null;
                }
            }
            return result;
        }


        
        #endregion

        #region PPT转化为PDF
        //PPT to PDF   
        public static bool PPTConvertToPDF(string sourcePath, string targetPath)
        {
            bool result;
            PpSaveAsFileType targetFileType = PpSaveAsFileType.ppSaveAsPDF;
            object oMissing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.PowerPoint.ApplicationClass application = null;
            Presentation presentation = null;
            try
            {
                application = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
                // Opens the file read-only, not as untitled, and without a window, so the source
                // is not modified and no PowerPoint window appears.
                presentation = application.Presentations.Open(sourcePath, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                if (presentation != null)
                {
                    // SaveAs with the PDF file type writes the converted copy; msoTrue embeds
                    // TrueType fonts.
                    presentation.SaveAs(targetPath, targetFileType, MsoTriState.msoTrue);
                }
                // As in WordToPdf, a null presentation still yields true.
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                // Close and Quit are attempted on every path, so a failed conversion still
                // releases the presentation and the application.
                if (presentation != null)
                {
                    presentation.Close();
                    presentation = null;
                }
                if (application != null)
                {
                    application.Quit();
                    application = null;
                }
            }
            return result;
        }
        #endregion

        #region Excel to PDF

        private bool ExcelConvertToPDF(string sourcePath, string targetPath)
        {

            bool result;
            object oMissing = System.Reflection.Missing.Value;
           Microsoft.Office.Interop.Excel.ApplicationClass application = null;
           Microsoft.Office.Interop.Excel.Workbook workBook = null;
            try
            {
                // Starts a new Excel instance for each call, and the workbook is opened with every
                // optional argument missing.
                application = new Microsoft.Office.Interop.Excel.ApplicationClass();
                object target = targetPath;
                object typeXlsx = Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF;
                workBook = application.Workbooks.Open(sourcePath, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing);
                // Writes the whole workbook as standard-quality PDF. It includes document
                // properties, respects print areas (IgnorePrintAreas false) and does not open the
                // result.
                workBook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, target, Microsoft.Office.Interop.Excel.XlFixedFormatQuality.xlQualityStandard, true, false, oMissing, oMissing, oMissing, oMissing);
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (workBook != null)
                {
                    workBook.Close(true, oMissing, oMissing);
                    workBook = null;
                }
                if (application != null)
                {
                    application.Quit();
                    application = null;
                }
                // Two rounds of collect and wait let the finalizers of the COM wrappers run,
                // releasing their references to Excel. The second round catches wrappers freed
                // only by the first round's finalizers.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return result;
        }

         



        #endregion



        /// <summary>
        /// 判断文章是否存在
        /// </summary>
        /// <param name="StudyID"></param>
        /// <returns></returns>
        public ActionResult IsStudyExists(string StudyID)
        {
            // A null from FindEntityByGet yields plain-text '0' and a found study yields '1'. A
            // StudyID that is not a Guid throws FormatException, which is not caught.
            KStudy MyFile = _IKStudyBll.FindEntityByGet(Guid.Parse(StudyID));

            if (MyFile ==null )//其实是文章不存在
                return Content("0");
            else
                return Content("1");


        }
        /// <summary>
        ///学习大数据-廉政教育-主题分布
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisMaterialType()
        {

            IList<TDataDictionaryDetail> MyDic = new List<TDataDictionaryDetail>();
            JqGridParam MyParam = new JqGridParam();
            string[] properyNames = new string[] { TDataDictionaryDetail.PropertyNameDataDictionary_Fk  };
            // Selects the detail rows of one fixed dictionary by its key.
            string[] values = new string[] { "094d0ce4-5307-4704-84e1-61b30c295994" };
            string[] logics = new string[] { "=" };
            MyDic = _ITDataDictionaryDetailBll.FindListByPropertyHql(properyNames, values, logics,"");
            // name and NumberRate are parallel arrays sized from the dictionary, so index i of
            // each describes the same entry. An empty dictionary gives two empty arrays.
            string[] name = new string[MyDic.Count];
            int[] NumberRate = new int[MyDic.Count];
            for (int i=0;i<MyDic.Count;i++)
            {
                name[i] = MyDic[i].FullName;
                // Each entry costs one query, so three entries give three queries. The first
                // argument is '2', matching the BusiniessType the UncrruptedGov submit actions
                // store, and the second is the entry's Code. Only the Count of the result is used.
                NumberRate[i] = _IKStudyBll.FindStudyMaterialByType("2", MyDic[i].Code, "", "").Count;//获取学习材料
            }


            // The anonymous members take their names from the locals, so the JSON keys are 'name'
            // and 'NumberRate'.
            var JsonData = new
            {
                name,
                NumberRate

            };
            string msg = JsonHelper.ToJson(JsonData);

            return Content(msg);


        }



        /// <summary>
        ///学习大数据-廉政教育-格式分布
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisFileType()
        {

            IList<TDataDictionaryDetail> MyDic = new List<TDataDictionaryDetail>();
            JqGridParam MyParam = new JqGridParam();
            string[] properyNames = new string[] { TDataDictionaryDetail.PropertyNameDataDictionary_Fk  };
            // Works like AnalysisMaterialType but reads another fixed dictionary.
            string[] values = new string[] { "a076a7e3-4635-4602-b65b-e7aba5248ed4" };
            string[] logics = new string[] { "=" };
            MyDic = _ITDataDictionaryDetailBll.FindListByPropertyHql(properyNames, values, logics,"");
            string[] name = new string[MyDic.Count];
            int[] NumberRate = new int[MyDic.Count];
            for (int i=0;i<MyDic.Count;i++)
            {
                name[i] = MyDic[i].FullName;
                // The entry's Code goes in the third argument of FindStudyMaterialByType instead
                // of the second, with one query per entry keeping name[i] and NumberRate[i]
                // aligned.
                NumberRate[i] = _IKStudyBll.FindStudyMaterialByType("2", "",MyDic[i].Code, "").Count;//获取学习材料
            }

            var JsonData = new
            {
                name,
                NumberRate

            };
            string msg = JsonHelper.ToJson(JsonData);

            return Content(msg);


        }
    }
}
