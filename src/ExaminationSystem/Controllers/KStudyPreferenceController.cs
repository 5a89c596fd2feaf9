/*
 * Serves JSON for a jqGrid list, a dropdown and an edit form over KStudyPreference records, and
 * toggles the current user's favourite on a study. Each grid action starts a timer and passes its
 * JqGridParam by ref to a service query, which fills in total, page and records. The action then
 * projects every entity to an anonymous row and serializes it with JsonHelper. EntityJson feeds
 * the form and SubmitForm writes it back, loading the stored record when a key is given and
 * creating one otherwise. SetCollectionForPDF keeps the study's CV counter in step as a favourite
 * is added or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Diagnostics;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    /// <summary>
    /// 管理学习收藏偏记录
    /// 其他偏好类型(1：收藏，2：评论，3：打分)
    /// </summary>
    public class KStudyPreferenceController : PublicController
    {
        /// <summary>
        /// Public settable services used by the actions below; they must be set before any action
        /// runs.
        /// </summary>
        public IKStudyPreferenceBll _IKStudyPreferenceBll { get; set; }
        public IKStudyBll _IKStudyBll { get; set; }

        /// <summary>
        /// Paged grid data filtered by keywords and the Study_FK key; the kStudyPreferenceOID
        /// parameter is not used here.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Study_FK, string kStudyPreferenceOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // The grid sorts by the column name it shows, and Study_FKName is not a property of
            // the entity. Sorting on that column is rewritten to the related study's name, so sidx
            // "Study_FKName" becomes "Study_FK.StudyName" before the query. Other sort columns
            // pass through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "Study_FKName")
            {
                jqgridparam.sidx = "Study_FK.StudyName";
            }
            // The ref argument lets the service write the paging totals back into jqgridparam,
            // which the JSON below then reads.
            IList<KStudyPreference> kStudyPreferenceList = _IKStudyPreferenceBll.FindListByForeignKeys(ref jqgridparam, keywords, Study_FK);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in kStudyPreferenceList
                        select new
                        {
                            // Every row with a non-empty creator triggers its own user lookup, so
                            // a page of 20 rows can mean up to 20 extra calls.
                            Sys_Creater_Name = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            KStudyPreferenceOID = entity.KStudyPreferenceOID,
                            StudyName = entity.StudyName,
                            UserID = entity.UserID,
                            UserName = entity.UserName,
                            BranchID = entity.BranchID,
                            BranchName = entity.BranchName,
                            PreferType = entity.PreferType,
                            PreferContent = entity.PreferContent,
                            Page = entity.Page,
                            ViewTime = entity.ViewTime,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            CompanyID = entity.CompanyID,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                            Study_FK_Id = entity.Study_FK == null ? Guid.Empty : entity.Study_FK.KStudyOID,
                            Study_FK_Name = entity.Study_FK == null ? "" : entity.Study_FK.StudyName
                        }).ToArray()
            };
            // The rows are materialized with ToArray, so all user lookups run before
            // serialization.
            return Content(JsonHelper.ToJson(JsonData));
        }                
        /// <summary>
        /// Same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo with only
        /// keywords. No Study_FKName sort rewrite is applied, and Study_FK is not passed on.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string Study_FK, string kStudyPreferenceOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();            
            // This query fills jqgridparam's paging fields by ref, just as the other grid query
            // does.
            IList<KStudyPreference> kStudyPreferenceList = _IKStudyPreferenceBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in kStudyPreferenceList
                        select new
                        {
                            Sys_Creater_Name = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            KStudyPreferenceOID = entity.KStudyPreferenceOID,
                            StudyName = entity.StudyName,
                            UserID = entity.UserID,
                            UserName = entity.UserName,
                            BranchID = entity.BranchID,
                            BranchName = entity.BranchName,
                            PreferType = entity.PreferType,
                            PreferContent = entity.PreferContent,
                            Page = entity.Page,
                            ViewTime = entity.ViewTime,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            CompanyID = entity.CompanyID,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                            Study_FK_Id = entity.Study_FK == null ? Guid.Empty : entity.Study_FK.KStudyOID,
                            Study_FK_Name = entity.Study_FK == null ? "" : entity.Study_FK.StudyName
                        }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
                
        /// <summary>
        /// Dropdown source. A non-empty KStudyPreferenceOID selects that record by id, and the
        /// keyword and foreign-key filters are then ignored. Otherwise the paged foreign-key query
        /// runs.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string Study_FK, string KStudyPreferenceOID)
        {   
            IList<KStudyPreference> kStudyPreferenceList = new List<KStudyPreference>();
            if (KStudyPreferenceOID != null && KStudyPreferenceOID != "")
                kStudyPreferenceList = _IKStudyPreferenceBll.FindListById(KStudyPreferenceOID);
            else
                kStudyPreferenceList = _IKStudyPreferenceBll.FindListByForeignKeys(ref jqgridparam, keywords, Study_FK);
            var JsonData = (from entity in kStudyPreferenceList
                            select new
                            {
                                // Each option carries the record key as both id and value, and the
                                // linked study's name as both text and name. The name is empty
                                // when no study is linked.
                                id = entity.KStudyPreferenceOID,
                                text = entity.Study_FK == null ? "" : entity.Study_FK.StudyName,
                                value = entity.KStudyPreferenceOID,
                                name = entity.Study_FK == null ? "" : entity.Study_FK.StudyName
                            }).ToList();
            return Content(JsonHelper.ToJson(JsonData));
        }       
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue yields a blank entity, so the form opens with defaults. A
            // non-empty value that is not a GUID makes Guid.Parse throw.
            KStudyPreference entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IKStudyPreferenceBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new KStudyPreference();
            }
            // For a blank entity, a fresh GUID is generated as the key on every call and is not
            // stored. Nullable flags default to true and IDN defaults to the logged-in user's.
            var jsonData = new
            {
                Sys_Creater_Name = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                KStudyPreferenceOID = entity.KStudyPreferenceOID == Guid.Empty ? Guid.NewGuid() : entity.KStudyPreferenceOID,
                StudyName = entity.StudyName == null ? "" : entity.StudyName,
                UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                BranchID = entity.BranchID == Guid.Empty ? Guid.Empty : entity.BranchID,
                BranchName = entity.BranchName == null ? "" : entity.BranchName,
                PreferType = entity.PreferType == null ? 0 : entity.PreferType,
                PreferContent = entity.PreferContent == null ? "" : entity.PreferContent,
                Page = entity.Page == null ? "" : entity.Page,
                ViewTime = entity.ViewTime == null ? 0 : entity.ViewTime,
                Score = entity.Score == null ? 0 : entity.Score,
                RealScore = entity.RealScore == null ? 0 : entity.RealScore,
                CompanyID = entity.CompanyID == Guid.Empty ? Guid.Empty : entity.CompanyID,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Study_FK_Id = entity.Study_FK == null ? Guid.Empty : entity.Study_FK.KStudyOID,
                Study_FK_Name = entity.Study_FK == null ? "" : entity.Study_FK.StudyName
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// Creates or updates one record from form fields and replies with a JsonMessage. Code "1"
        /// means success; code "-1" carries the exception text.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KStudyPreference formT, string Study_FK)
        {
            KStudyPreference entity;
            try
            { 
                entity = new KStudyPreference();
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty KeyValue loads the stored record so that fields not copied below
                // keep their values. Examples are IsTemp, IsValid, DelFlag and OrderNo.
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKStudyPreferenceBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.KStudyPreferenceOID = Guid.NewGuid();
                }
                entity.StudyName = formT.StudyName;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.BranchID = formT.BranchID;
                entity.BranchName = formT.BranchName;
                entity.PreferType = formT.PreferType;
                entity.PreferContent = formT.PreferContent;
                entity.Page = formT.Page;
                entity.ViewTime = formT.ViewTime;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.CompanyID = formT.CompanyID;
                entity.Status = formT.Status;
                // IDN always comes from the logged-in user, not the form. Both flow flags are
                // reset to false on every save, including edits.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // On an edit the original creation time and creator are kept, and only a new
                // record gets Now and the current user.
                entity.Sys_CreateTime = String.IsNullOrEmpty(KeyValue) ? System.DateTime.Now : entity.Sys_CreateTime;
                entity.Sys_Creater = String.IsNullOrEmpty(KeyValue) ? CurrentUserId : entity.Sys_Creater;                              
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                //Study_FK
                if (!Study_FK.IsNullOrEmpty())
                {
                    entity.Study_FK = _IKStudyBll.LoadFromId(Study_FK);
                }
                else
                    entity.Study_FK = null;
                // A single call both inserts and updates. Any exception from loading, parsing or
                // saving lands in the catch below.
                _IKStudyPreferenceBll.SaveOrUpdate(entity);
                 
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm1 = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm1.ToString());
            }
        }

        /// <summary>
        /// KeyValues is a comma-separated list of record GUIDs.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        { 
            try
            {
                bool sucess = true;
                string strmess = "删除失败。";
                var ids = KeyValues.Split(',');  // id1,id2,...

                foreach (var strid in ids)
                {
                    strmess = "有被引用的地方，不能删除。";
                }
                if (sucess)
                {
                    // Records are deleted one at a time. If a later id fails Guid.Parse or the
                    // delete throws, records deleted earlier stay deleted and the catch reports
                    // failure.
                    foreach (var strid in ids)
                    {
                        _IKStudyPreferenceBll.Delete(Guid.Parse(strid));
                    }
                    strmess = "删除成功。";
                }
                
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = strmess };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm1 = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm1.ToString());
            }
        }

        //------------------- 引用 ---------------------
        public ActionResult Study_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string KStudyOID)
        {
            IList<KStudy> kStudyList = new List<KStudy>();
            if (KStudyOID != null && KStudyOID != "")
                kStudyList = _IKStudyBll.FindListById(KStudyOID);
            else
                kStudyList = _IKStudyBll.FindListByKeyWords(ref jqgridparam, keywords);
            var JsonData = (from entity in kStudyList
                            select new
                            {
                                // The study key is sent as both id and value, and StudyName as
                                // both text and name.
                                id = entity.KStudyOID,
                                text = entity.StudyName,
                                value = entity.KStudyOID,
                                name = entity.StudyName
                            }).ToList();
            return Content(JsonHelper.ToJson(JsonData));
        }

        
        /// <summary>
        /// 在收藏表中添加收藏项
        /// </summary>
        /// <param name="StudyID"></param>
        /// <returns></returns>
        public ActionResult SetCollectionForPDF(string StudyID, string CurrentPage)
        {
            // Returns "0" for an empty StudyID, "2" after cancelling an existing favourite and "1"
            // after adding one. The study is fetched before either branch because both change its
            // CV count.
            if (!string.IsNullOrEmpty(StudyID))
            { 
                KStudy studyEntity=new KStudy();
                studyEntity = _IKStudyBll.FindEntityByGet(Guid.Parse(StudyID)); 
                IList<KStudyPreference> kStudyPreferenceList = new List<KStudyPreference>();
                // An active favourite is matched on four equal conditions: this study, this user,
                // PreferType 1 and IsValid 1. The results are ordered by Sys_CreateTime.
                string[] _filterProperty = { KStudyPreference.PropertyNameStudy_FK, KStudyPreference.PropertyNameUserID, KStudyPreference.PropertyNamePreferType, KStudyPreference.PropertyNameIsValid };
                string[] _filterValue = { StudyID, CurrentUserId.ToString(), "1", "1" };
                string[] _compareOpration = { "=", "=", "=", "=" };
                kStudyPreferenceList = _IKStudyPreferenceBll.FindListByPropertyHql(_filterProperty, _filterValue, _compareOpration, "Sys_CreateTime");
               
                // When matches exist, only the first one is set invalid rather than deleted.
                if (kStudyPreferenceList.Count > 0)
                {
                    //取消收藏 
                    kStudyPreferenceList[0].IsValid = false;
                    _IKStudyPreferenceBll.SaveOrUpdate(kStudyPreferenceList[0]);

                    // CV is lowered by one but never below zero. For example, 3 becomes 2, while 0
                    // or a negative value becomes 0.
                    if (studyEntity.CV>0)
                        studyEntity.CV = studyEntity.CV - 1;
                    else
                    {
                        studyEntity.CV = 0;
                    }                 
                    _IKStudyBll.SaveOrUpdate(studyEntity);
                    return Content("2");
                }
                else
                {
                    //添加收藏 
                    KStudyPreference entity = new KStudyPreference();
                    // The new favourite copies the study's name and file type, and records the
                    // page the user was on.
                    entity.KStudyPreferenceOID = Guid.NewGuid();
                    entity.Study_FK =studyEntity;                   
                    entity.StudyName = studyEntity.StudyName;   
                    entity.FileType = studyEntity.FileType;
                    //以用户excuse实体信息为导向
                    entity.UserID = CurrentUserId;
                    entity.UserName = CurrentLoginUser.UserName;
                    // A user with an empty party-branch key gets Guid.Empty and an empty branch
                    // name.
                    entity.BranchID = CurrentLoginUser.PartyBranch_FK.IsEmptyGuid() ? Guid.Empty : CurrentLoginUser.PartyBranch_FK;
                    entity.BranchName = CurrentLoginUser.PartyBranch_FK.IsEmptyGuid() ? "" : CurrentLoginUser.PartyBranchName;  
                    entity.PreferType = 1;
                    entity.PreferContent = "收藏"; 
                    entity.Page = CurrentPage;
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    _IKStudyPreferenceBll.SaveOrUpdate(entity);

                    // A null CV counts as 0, so the first favourite on a fresh study sets CV to 1.
                    studyEntity.CV = (studyEntity.CV ?? 0) + 1;
                    
                    _IKStudyBll.SaveOrUpdate(studyEntity);
                    return Content("1");
                }
                
            }
            else
            {
                return Content("0");
            }
        }

       
        /// <summary>
        /// jqgrid列表，功能: 我的学习界面
        /// 当 preferType 有值时，表示当前列表数据根据收藏、已学习状态进行过滤
        /// 否则直接显示所有收藏、已学习的数据，且不进行过滤
        /// </summary>
        /// <param name="jqgridparam">jqgrid组件</param>
        /// <param name="keywords">关键词</param>
        /// <param name="preferType">收藏、已学习状态</param>
        /// <returns></returns>
        public ActionResult ListValidPreferenceForGrid(JqGridParam jqgridparam, string keywords, string preferType)
        {
            // Lists only the current user's entries. preferType is passed through to the service,
            // which decides how it filters.
            Stopwatch watch = CommonHelper.TimerStart();
             
            IList<KStudyPreference> kStudyPreferenceList = _IKStudyPreferenceBll.FindValidPreferenceList(ref jqgridparam, keywords, CurrentUserId.ToString(), preferType);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in kStudyPreferenceList
                        select new
                        {
                            // Rows carry the linked study's KStudyOID and FileType so the client
                            // can open the study itself.
                            Id = entity.KStudyPreferenceOID,
                            KStudyOID = entity.Study_FK.KStudyOID,
                            FileType = entity.FileType,
                            StudyName = entity.StudyName,
                            UserID = entity.UserID,
                            UserName = entity.UserName,
                            BranchID = entity.BranchID,
                            BranchName = entity.BranchName,
                            PreferType = entity.PreferType,
                            PreferContent = entity.PreferContent,
                            Page = entity.Page,
                            ViewTime = entity.ViewTime
                        }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData)); 
        }
         
    }
}
