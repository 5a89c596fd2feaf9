/*
 * Serves the JSON endpoints behind the exam-paper section (大题) pages: grid and dropdown listings,
 * single-record load, create/edit, delete, and management of the comma-separated question-id list
 * each section holds in QuesIds. Every action returns raw JSON via Content, either a projected
 * anonymous object or a JsonMessage whose Code is "1" on success and "-1" on failure. Sections
 * belong to a paper through the PaperId navigation, and paper data comes from _IKExamPaperBll.
 * Questions are filled in with SubmitQuesIds and RemoveQuesFromIds, getMakePaperInfo reports the
 * score totals, and finishMakePaper sets the paper's Verify to 1 once every section holds exactly
 * Nums question ids.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Collections.Generic;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KExamPaperAndQuesController : PublicController
    {
        #region 属性字段
        /// <summary>
        /// Both business-layer services are public settable properties and are never assigned in
        /// this class, so they must be injected before any action runs.
        /// </summary>
        public IKExamPaperAndQuesBll _IKExamPaperAndQuesBll { get; set; }
        public IKExamPaperBll _IKExamPaperBll { get; set; }
        #endregion

        #region 视图结果

        #region 获取试卷大题的jqGrid对象
        /// <summary>
        /// Builds the jqGrid payload; the query receives jqgridparam by ref, and the total, page
        /// and records it carries afterwards are copied into the response.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string PaperId,string paperAndQuesId)
        {  
            Stopwatch stopwatch = CommonHelper.TimerStart();            
            // The grid shows the paper name as a flat "PaperName" column, but the entity reaches
            // it through the PaperId navigation, so the sort key becomes the nested path
            // "PaperId.PaperName".
            if (!string.IsNullOrEmpty(jqgridparam.sidx) && jqgridparam.sidx.Trim() == "PaperName")
            {
                jqgridparam.sidx = "PaperId.PaperName";
            }
            var queryData = _IKExamPaperAndQuesBll.FindListByForeignKeys(ref jqgridparam, keywords, PaperId).Select(entity => new
            {
                entity.PaperAndQuesId,
                entity.PaperAndQuesName,
                entity.QuesIds,
                entity.OrderId,
                entity.Title,
                entity.QuesType,
                entity.PerScore,
                entity.Nums,
                entity.Intro,
                entity.CreateTime,
                entity.CreateUserId,
                entity.EditDate,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd,
                entity.PaperId.PaperId,
                entity.PaperId.PaperName,
                })
            ;
             
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = queryData
            };
            return Content(JsonHelper.ToJson(jsondata));
        }
        #endregion

        #region 获取试卷大题的下拉数据
        /// <summary>
        /// Returns id/text pairs for a dropdown, filtered only by keywords and not by paper.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
        {           
            var queryData1 = _IKExamPaperAndQuesBll.FindListByKeyWords(ref jqgridparam, keywords).Select(entity => new
            {
                id = entity.PaperAndQuesId,
                text = entity.PaperAndQuesName,
            });

            return Content(JsonHelper.ToJson(queryData1));
        } 
        #endregion

        #region 获取表单JSON
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // int.Parse throws on an empty or non-numeric KeyValue, and this action has no catch,
            // so such a request ends in an unhandled error rather than a JsonMessage.
            var entity = _IKExamPaperAndQuesBll.LoadFromId(int.Parse(KeyValue));                
            var jsondata = new
            {
                entity.PaperAndQuesId,
                entity.PaperAndQuesName,
                entity.QuesIds,
                entity.OrderId,
                entity.Title,
                entity.QuesType,
                entity.PerScore,
                entity.Nums,
                entity.Intro,
                entity.CreateTime,
                entity.CreateUserId,
                entity.EditDate,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd,
                entity.PaperId.PaperId,
                entity.PaperId.PaperName,
            };     
            string sb = JsonHelper.ToJson(jsondata);
            return Content(sb);
        }
        #endregion

        #region 提交表单Form
        /// <summary>
        /// QuesIds and QuesType are never copied from the form here; the question list is
        /// maintained only through SubmitQuesIds and RemoveQuesFromIds.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KExamPaperAndQues formT, string PaperId)
        {
            try
            {
                KExamPaperAndQues entity = new KExamPaperAndQues();
                DateTime toDate = DateTime.Now;
                string mess = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty KeyValue loads the stored row and overwrites just the editable
                // fields, keeping its creation data; otherwise a new entity gets fixed defaults
                // (checked, valid, not deleted, OrderNo 1).
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKExamPaperAndQuesBll.LoadFromId(int.Parse(KeyValue));
                    entity.PaperAndQuesName = formT.PaperAndQuesName;
                    entity.OrderId = formT.OrderId;
                    entity.Title = formT.Title;                    
                    entity.PerScore = formT.PerScore;
                    entity.Nums = formT.Nums;
                    entity.Intro = formT.Intro;
                    entity.EditDate = toDate;
                }
                else
                {
                    entity.PaperAndQuesName = formT.PaperAndQuesName;
                    entity.OrderId = formT.OrderId;
                    entity.Title = formT.Title;
                    entity.PerScore = formT.PerScore;
                    entity.Nums = formT.Nums;
                    entity.Intro = formT.Intro;
                    entity.CreateTime = toDate;
                    entity.IsTemp = false;
                    entity.IsChecked = true;
                    entity.IsValid = true;
                    entity.DelFlag = false;
                    entity.OrderNo = 1;
                    entity.IsFlowEnd = false;
                }

                // The paper link is replaced only when PaperId is supplied, so an edit without
                // PaperId keeps the section's current paper.
                if (!string.IsNullOrEmpty(PaperId))
                {
                    entity.PaperId = _IKExamPaperBll.LoadFromId(int.Parse(PaperId));
                }
                _IKExamPaperAndQuesBll.SaveOrUpdate(entity);
                var jsonMess = new JsonMessage { Success = true, Code = "1", Message = mess };
                return Content(jsonMess.ToString());
            }
            catch (Exception ex)
            {
                // Any failure while loading, parsing or saving is returned as a Code "-1" message
                // that carries the exception text.
                var jsonMess = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMess.ToString());
            }
        }
        #endregion

        #region 删除记录
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool ret = true;
                string strRetMess = "删除失败。";
                string[] KeyValuess = KeyValues.Split(',');
                foreach (string s in KeyValuess)
                {
                    strRetMess = "有被引用的地方，不能删除。";
                 }
                if (ret)
                {
                    // The whole comma-separated KeyValues string is passed to the business layer
                    // in one call.
                    _IKExamPaperAndQuesBll.Delete(KeyValues);
                    strRetMess = "删除成功。";
                }
                var jsonMess = new JsonMessage { Success = true, Code = "1", Message = strRetMess };
                return Content(jsonMess.ToString());
            }
            catch (Exception ex)
            {
                var jsonMess = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMess.ToString());
            }
        } 
        #endregion
        
        #region 从数据库获取组卷信息
         
        /// <summary>
        /// Compares the paper's planned ExamScore with the sum of PerScore × Nums over its
        /// sections, e.g. sections of 5 × 2.0 and 10 × 1.0 give sumAllScore 20.
        /// </summary>
        public ActionResult getMakePaperInfo(string PaperId)
        {
            JqGridParam jqgridparam = new JqGridParam();
            var childrenList = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqgridparam, PaperId);
            ZalraRen.Data.KExamPaper parentEntity = this._IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
            // Nullable accumulator: if any section's product is null, the sum becomes null and
            // stays null for the rest of the loop.
            float? sumAllScore = 0;

            foreach (KExamPaperAndQues item in childrenList)
            {
                sumAllScore = sumAllScore + item.PerScore * item.Nums;
            }
              
            var jsonData = new
            {
                totalScore = parentEntity.ExamScore,
                sumAllScore = sumAllScore,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 结束组卷
        /// <summary>
        /// Completes the paper only when each section's stored id count equals its Nums; the first
        /// mismatching section stops the check and its name, expected and actual counts are
        /// returned.
        /// </summary>
        public ActionResult finishMakePaper(string PaperId)
        {
            ZalraRen.Data.KExamPaper parentEntity = this._IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
            JqGridParam jqgridparam = new JqGridParam();
            var childrenList = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqgridparam, PaperId);
            for (var i = 0; i < childrenList.Count; i++)
            {
                // Empty entries are dropped, so "4,9," and "4,9" both count as 2, and a null
                // QuesIds counts as 0.
                int num = (childrenList[i].QuesIds ?? "").Split(
                    new[] {","},
                    StringSplitOptions.RemoveEmptyEntries).Length;
                if (num != childrenList[i].Nums)
                {
                    var jsonData = new JsonMessage
                    {
                        Success = false,
                        Code = "-1",
                        Message = "不能完成组卷：" + childrenList[i].PaperAndQuesName + "应出题" + childrenList[i].Nums + ",实出题" + num
                    };
                    return Content(jsonData.ToString());
                }
            }

             
            // Verify = 1 is written only after every section has passed the count check.
            parentEntity.Verify = 1;

            _IKExamPaperBll.SaveOrUpdate(parentEntity);
            var jsonData1 = new JsonMessage {Success = true, Code = "1", Message = "您已经组卷完成，现在可以选择考试人员进行考试了："};
            return Content(jsonData1.ToString());
        }
        #endregion
        #endregion

        #region 按PaperId获取试卷下拉JSON数据
        /// <summary>
        /// A non-empty PaperId returns just that paper; otherwise the list comes from a keyword
        /// search.
        /// </summary>
        public ActionResult KExamPaperListJsonForDdl(JqGridParam jqgridparam, string keywords,string PaperId)
        {
            IList<KExamPaper> queryData1=new List<KExamPaper>();
            if (PaperId!=null&&PaperId!="")
                queryData1 = _IKExamPaperBll.FindListById(int.Parse(PaperId));
            else
                queryData1 = _IKExamPaperBll.FindListByKeyWords(ref jqgridparam, keywords);
            var queryData2 = queryData1.Select(entity => new
            {
                id = entity.PaperId,
                text = entity.PaperName,
            });

            return Content(JsonHelper.ToJson(queryData2));
        }
        #endregion

        #region 按PaperId获取大题的详细信息

        public ActionResult getKExamPaperEditList(JqGridParam jqgridparam, string keywords, string PaperId)
        {
            // Without a PaperId the list stays empty, so the response is an empty JSON array
            // rather than an error.
            IList<KExamPaperAndQues> queryData1=new List<KExamPaperAndQues>();
            if (PaperId != null && PaperId != ""){
                queryData1 = _IKExamPaperAndQuesBll.FindListByForeignKeys(ref jqgridparam, keywords, PaperId);
            }
         
            var queryData2 = queryData1.Select(i => new
                {
                    PaperAndQuesId = i.PaperAndQuesId,
                    PaperId = i.PaperId.PaperId,
                    PaperAndQuesName = i.PaperAndQuesName,
                    QuesIds=i.QuesIds,
                    Nums = i.Nums,
                    PerScore=i.PerScore,
                    OrderId = i.OrderId,
                    
                }) 
                ;

            return Content(JsonHelper.ToJson(queryData2));
        }
        #endregion

        #region 提交QuesIds集合

        [HttpPost]
        public ActionResult SubmitQuesIds(string KeyValue,string QuesIds,string Type)
        {
            
            // "RNT" replaces the section's whole QuesIds with the posted string, with no count or
            // duplicate check, so repeated calls overwrite earlier results.
            if (Type=="RNT")
            {
                KExamPaperAndQues entity = _IKExamPaperAndQuesBll.FindEntityByGet(int.Parse(KeyValue));
                entity.QuesIds = QuesIds;
                _IKExamPaperAndQuesBll.SaveOrUpdate(entity);
                var jsonMess1 = new JsonMessage { Success = true, Code = "1", Message = "已经随机成功，多次随机将覆盖之前的随机结果" };
                return Content(jsonMess1.ToString());
                
            }
            else
            {
                KExamPaperAndQues entity = _IKExamPaperAndQuesBll.FindEntityByGet(int.Parse(KeyValue));
               
                // Split without removing empty entries, so every comma-separated piece, including
                // empty ones, counts toward the limit checked below.
                List<string> quesIdList = (QuesIds ?? "").Split(',').ToList();
                List<string> hasQuesIdList=new List<string>();
                    
                if (QuesIds == "" || QuesIds == null || QuesIds=="undefined")//前台验证题目
                {

                    var jsonMess = new JsonMessage { Success = false, Code = "-1", Message = "您没有选择任何题目" };
                    return Content(jsonMess.ToString());

                }
                
                //后台验证数量是否足够
                List<string> entityQuesId;
                List<string> entityQuesId2;

                // entityQuesId holds the ids already stored on the section; a null QuesIds starts
                // from empty lists.
                if (entity.QuesIds == null)
                {
                    entityQuesId = new List<string>();
                    entityQuesId2 = new List<string>();

                }
                else
                {
                    entityQuesId = entity.QuesIds.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // entityQuesId2 is the same list object as entityQuesId, so each id appended
                    // in the loop below is also seen by later Contains checks, and a repeated id
                    // in one submission is reported as a duplicate.
                    entityQuesId2 = entityQuesId;
                }

                // The limit counts the raw submission before duplicates are removed: with Nums 5
                // and 3 stored ids, submitting 3 ids gives 6 > 5 and is rejected with a message
                // saying only 2 may be added.
                if (entityQuesId.Count() + quesIdList.Count() > entity.Nums)
                {
                    int temp = Convert.ToInt32(entity.Nums) - entityQuesId.Count();
                    string strtemp = "提交失败！题目总数大于规定的" +  entity.Nums+"个，您只能提交"+temp +"个，但是您提交了"+quesIdList.Count()+"个";
                    var jsonMess = new JsonMessage { Success = false, Code = "-1", Message = strtemp };
                    return Content(jsonMess.ToString());
                
                }

                //找到重复的题
                
                foreach (string str in quesIdList)
                {
                    // Ids already present are collected for the warning text; only new ids are
                    // appended.
                    if (entityQuesId.Contains(str))
                        hasQuesIdList.Add(str);
                    else
                        entityQuesId2.Add(str);
                }
                

                if (hasQuesIdList.Count() != 0)
                {
                    // New ids are saved even when duplicates were found; the duplicates are listed
                    // in a warning while Success stays true.
                    entity.QuesIds = string.Join(",", entityQuesId2.ToArray());
                    _IKExamPaperAndQuesBll.SaveOrUpdate(entity);
                    string mess = "提交成功！警告：您提交的题，与已有的题目集合有重复的题，重复的题号为："+ string.Join(",", hasQuesIdList.ToArray());
                    var jsonMess1 = new JsonMessage { Success = true, Code = "1", Message = mess };
                    return Content(jsonMess1.ToString());
                }
                
                else
                {
                    entity.QuesIds=string.Join(",",entityQuesId2.ToArray());
                    _IKExamPaperAndQuesBll.SaveOrUpdate(entity);
                    string mess1 = "提交成功，请您去大题列表查看已经提交的题目";
                    var jsonMess1 = new JsonMessage { Success = true, Code = "1", Message = mess1 };
                    return Content(jsonMess1.ToString());
           
                }
            }
        }

        #endregion

        #region 删除某项大题下的某题
   
        /// <summary>
        /// Removes one question id from a section's comma-separated QuesIds and saves the rewritten
        /// string.
        /// </summary>
        public ActionResult RemoveQuesFromIds(string PaperAndQuesId, string QuesId)
        {
            
            try
            {
                string strRetMess = "删除失败。";

                var entity = _IKExamPaperAndQuesBll.FindEntityByGet(int.Parse(PaperAndQuesId));
                // IndexOf is a substring test, so it can match inside a longer id; the
                // exact-element Contains check below decides whether anything is actually removed.
                int CC = entity.QuesIds.IndexOf(QuesId);
                if (CC > -1)
                {
                    List<string> entityQuesIdList = entity.QuesIds.Split(',').ToList();
                    if (entityQuesIdList.Contains(QuesId))
                    {
                        // List.Remove drops only the first exact match, so one copy of a repeated
                        // id stays in the list.
                        entityQuesIdList.Remove(QuesId);
                    }
                    entity.QuesIds = string.Join(",", entityQuesIdList);
                    _IKExamPaperAndQuesBll.SaveOrUpdate(entity);
                    strRetMess = "删除成功";
                    var jsonMess1 = new JsonMessage { Success = true, Code = "1", Message = strRetMess };
                    return Content(jsonMess1.ToString());
                }

                else
                {
                    // When the id is not found the response has Success true but Code "-1" with
                    // the failure text.
                    var jsonMess1 = new JsonMessage { Success = true, Code = "-1", Message = strRetMess };
                    return Content(jsonMess1.ToString());
                }
            }
            catch (Exception ex)
            {
                // A null QuesIds on the section makes IndexOf throw, and this handler turns that
                // into a failure message.
                var jsonMess = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMess.ToString());
            }
        } 
        #endregion
    }
}
