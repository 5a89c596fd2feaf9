/*
 * Exposes exam answer items as JSON for a grid, dropdowns, single-record loading and deletion,
 * plus a file upload and an overall correct-answer percentage. Each action hands its query to one
 * of the BLL properties and turns the result into an anonymous object. That object is serialized
 * with ToJson and returned as plain Content text. Grid and dropdown queries pass JqGridParam by
 * ref, so the BLL can fill in the paging totals that the grid response echoes back. The four
 * lookup actions for papers, test cards, questions and users share one pattern: a non-empty id
 * fetches that record, otherwise a keyword search runs, and every result becomes a KId/KText pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using System.IO;
using System.Threading;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KExamTestAnswerItemController : PublicController
    {

        /// <summary>
        /// Nothing in this class assigns these BLL properties, so each one must be set before an
        /// action that uses it runs.
        /// </summary>
        public IKExamTestAnswerItemBll _IKExamTestAnswerItemBll { get; set; }
        public IKExamPaperBll _IKExamPaperBll { get; set; }
        public IKExamQuestionBll _IKExamQuestionBll { get; set; }
        public ITUserBll _ITUserBll { get; set; }
        public IKExamTestCardBll _IKExamTestCardBll { get; set; }

        #region 获取数据列表Json
        /// <summary>
        /// 获取数据列表Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PaperId, string TestCardID,
                string QuestionId, string UserId, string testAnswerItemId)
        {
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            // Column names sent by the grid are rewritten to the related entity's property paths,
            // so that sorting by a displayed name sorts on the joined record; for example
            // "UserName" becomes "UserId.UserName". Names not listed here pass through unchanged,
            // and the null check comes first because Trim on a null sidx would throw.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PaperName")
            {
                jqgridparam.sidx = "PaperId.PaperName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PaperAndQuesName")
            {
                jqgridparam.sidx = "TestCardID.TestCardName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuestionName")
            {
                jqgridparam.sidx = "QuestionId.QuestionName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "UserName")
            {
                jqgridparam.sidx = "UserId.UserName";
            }

            // The ref argument lets the BLL write total, page and records back into jqgridparam;
            // those values are read below, after this call.
            var queryData = _IKExamTestAnswerItemBll.FindListByForeignKeys(ref jqgridparam, keywords,
                    PaperId, TestCardID, QuestionId, UserId);

            // costtime is taken when this object is built, so it measures the query and the
            // sort-name mapping but not the JSON serialization that follows.
            var jsonData = new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(watch),
                     rows = from entity in queryData
                            select new
                            {
                                // Foreign keys are held as related objects, so each one is
                                // flattened into an id field and a display-name field; the test
                                // card name is exposed as PaperAndQuesName to match the grid
                                // column rewritten above.
                                TestAnswerItemId = entity.TestAnswerItemId,
                                TestAnswerItemName = entity.TestAnswerItemName,
                                IsRight = entity.IsRight,
                                SubmitAnswer = entity.SubmitAnswer,
                                CreateTime = entity.CreateTime,
                                CreateUserId = entity.CreateUserId,
                                EditDate = entity.EditDate,
                                EditContent = entity.EditContent,
                                IsTemp = entity.IsTemp,
                                IsChecked = entity.IsChecked,
                                IsValid = entity.IsValid,
                                DelFlag = entity.DelFlag,
                                OrderNo = entity.OrderNo,
                                IsFlowEnd = entity.IsFlowEnd,
                                PaperId = entity.PaperId.PaperId,
                                PaperName = entity.PaperId.PaperName,
                                TestCardID = entity.TestCardID.TestCardID,
                                PaperAndQuesName = entity.TestCardID.TestCardName,
                                QuestionId = entity.QuestionId.QuestionId,
                                QuestionName = entity.QuestionId.QuestionName,
                                UserId = entity.UserId.TUserOID,
                                UserName = entity.UserId.UserName,
                            }
                };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 获取数据Json
        /// <summary>
        /// 获取数据Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
        {
            // Unlike the grid action, this skips the sort mapping and the timing and returns only
            // the id/name pairs that a dropdown needs.
            var queryData = _IKExamTestAnswerItemBll.FindListByKeyWords(ref jqgridparam, keywords);

            var jsonData = from entity in queryData
                           select new
                           {
                               KId = entity.TestAnswerItemId,
                               KText = entity.TestAnswerItemName,
                           };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 根据ID获取对象实体JSON
        /// <summary>
        /// 根据ID获取对象实体JSON
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // int.Parse throws on an empty or non-numeric KeyValue, and this action has no
            // try/catch, so such input ends as a server error rather than a JsonMessage.
            var entity = _IKExamTestAnswerItemBll.LoadFromId(int.Parse(KeyValue));
            // Two user names are returned: UserName comes from the answer item itself, while
            // UserName2 comes from the related user record that UserId points to.
            var entityData = new
            {
                TestAnswerItemId = entity.TestAnswerItemId,
                TestAnswerItemName = entity.TestAnswerItemName,
                UserName = entity.UserName,
                IsRight = entity.IsRight,
                SubmitAnswer = entity.SubmitAnswer,
                CreateTime = entity.CreateTime,
                CreateUserId = entity.CreateUserId,
                EditDate = entity.EditDate,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                IsFlowEnd = entity.IsFlowEnd,
                PaperId = entity.PaperId.PaperId,
                PaperName = entity.PaperId.PaperName,
                TestCardID = entity.TestCardID.TestCardID,
                PaperAndQuesName = entity.TestCardID.TestCardName,
                QuestionId = entity.QuestionId.QuestionId,
                QuestionName = entity.QuestionId.QuestionName,
                UserId = entity.UserId.TUserOID,
                UserName2 = entity.UserId.UserName,
            };
            string content = entityData.ToJson();
            return Content(content);
        }
        #endregion

        #region 删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool bSucceed = true;
                string strMsg = "删除失败。";

                // A comma-separated list such as "3,7" gives two keys, but the loop only changes
                // the message text.
                string[] arrKeyvalue = KeyValues.Split(',');
                foreach (string keyvalue in arrKeyvalue)
                {
                    strMsg = "有被引用的地方，不能删除。";
                }
                if (bSucceed)
                {
                    // The BLL receives the original comma-joined string, not the split array, so
                    // it must accept several keys in one call.
                    _IKExamTestAnswerItemBll.Delete(KeyValues);
                    strMsg = "删除成功。";
                }
                // On this path Success is true and Code is "1", and the message is whichever text
                // strMsg last held.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = strMsg;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Any exception in splitting or deleting is reported as Success false with Code
                // "-1", and the exception text is appended to the failure prefix.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

        #region 通用文件上传

        /// <summary>
        /// Uploadify文件上传
        /// </summary>
        /// <param name="FolderId">文件夹</param>
        /// <param name="Filedata">上传文件</param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                Thread.Sleep(1000);

                string exceptionMessage = "";
                // A missing file, an empty name or zero bytes returns 404 instead of an error
                // message, so the client sees no JSON body.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                string fileGuid = CommonHelper.GetGuid;
                long filesize = Filedata.ContentLength;
                // Only the extension is kept, for example ".docx" from "report.docx"; the stored
                // file name is the new GUID plus that extension, so the client's base name never
                // reaches the disk.
                string uploadfilename = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper classifies as server scripts are refused with 404
                // before any path is built.
                if (CommonHelper.IsServerScript(uploadfilename))
                {
                    return HttpNotFound();
                }
                // Uploads are grouped in folders named by the server's current date in yyyyMMdd
                // form under the user segment.
                string explorer = DateTime.Now.ToString("yyyyMMdd");
            	string userid = "userid";     // 用户ID
            	string savefilepath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, explorer, fileGuid, uploadfilename);
                //保存文件
                string savepath = Server.MapPath(savefilepath);
                // CreateDirectory returns quietly when the folder already exists, so the first
                // upload of a day creates it and later uploads reuse it.
                string FullDirectoryName = Path.GetDirectoryName(savepath);
                Directory.CreateDirectory(FullDirectoryName);
                // An existing file at the path is left untouched; the GUID name makes a clash
                // unlikely, and the JSON below is returned either way.
                if (!System.IO.File.Exists(savepath))
                {
                    Filedata.SaveAs(savepath);
                }
                // The reply gives the GUID as snapid and the virtual ~/ path, not the mapped disk
                // path, so the client can refer to the file later without server paths. ispic,
                // fileurl and filepdf are always empty here.
                object camstr = new
                {
                    snapredirect = exceptionMessage,
                    data = new
                    {
                        snapid = fileGuid,
                        folderId = FolderId,
                        filename = Filedata.FileName,
                        filepath = savefilepath,
                        filesize = filesize.ToString(),
                        filetype = uploadfilename,
                        ispic = "",
                        fileurl = "",
                        filepdf = "",
                    }
                };
                return Content(camstr.ToJson());
            }
            catch (Exception ex)
            {
                // Failures return the bare exception message as text, not the JSON shape above, so
                // callers have to tell the two apart.
                return Content(ex.Message);
            }
        }

        #endregion

        #region 获取数据Json
        /// <summary>
        /// 获取数据Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult KExamPaperListJsonForDdl(JqGridParam jqgridparam, string keywords, string PaperId)
        {
            // A non-empty PaperId narrows the list to that one paper, so a dropdown can show its
            // current value; otherwise a keyword search with paging runs. A non-numeric id makes
            // int.Parse throw.
            IList<KExamPaper> queryData = new List<KExamPaper>();
            if (PaperId != null && PaperId != "")
                queryData = _IKExamPaperBll.FindListById(int.Parse(PaperId));
            else
                queryData = _IKExamPaperBll.FindListByKeyWords(ref jqgridparam, keywords);

            var jsonData = from entity in queryData
                           select new
                           {
                               KId = entity.PaperId,
                               KText = entity.PaperName,
                           };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 获取数据Json
        /// <summary>
        /// 获取数据Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult KExamPaperAndQuesListJsonForDdl(JqGridParam jqgridparam, string keywords, string TestCardID)
        {
            // Same id-or-keyword choice as the paper lookup, applied to test cards; the card name
            // fills the option text.
            IList<KExamTestCard> queryData = new List<KExamTestCard>();
            if (TestCardID != null && TestCardID != "")
                queryData = _IKExamTestCardBll.FindListById(int.Parse(TestCardID));
            else
                queryData = _IKExamTestCardBll.FindListByKeyWords(ref jqgridparam, keywords);

            var jsonData = from entity in queryData
                           select new
                           {
                               KId = entity.TestCardID,
                               KText = entity.TestCardName,
                           };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 获取数据Json
        /// <summary>
        /// 获取数据Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult KExamQuestionListJsonForDdl(JqGridParam jqgridparam, string keywords, string QuestionId)
        {
            // Same id-or-keyword choice, applied to questions.
            IList<KExamQuestion> queryData = new List<KExamQuestion>();
            if (QuestionId != null && QuestionId != "")
                queryData = _IKExamQuestionBll.FindListById(int.Parse(QuestionId));
            else
                queryData = _IKExamQuestionBll.FindListByKeyWords(ref jqgridparam, keywords);

            var jsonData = from entity in queryData
                           select new
                           {
                               KId = entity.QuestionId,
                               KText = entity.QuestionName,
                           };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 获取数据Json
        /// <summary>
        /// 获取数据Json
        /// </summary>
        /// <param name="keywords">查询参数</param>
        /// <returns></returns>
        public ActionResult TUserListJsonForDdl(JqGridParam jqgridparam, string keywords, string UserId)
        {
            // Same id-or-keyword choice, applied to users; the keyword search takes a third
            // argument, which is passed as null here.
            IList<TUser> queryData = new List<TUser>();
            if (UserId != null && UserId != "")
                queryData = _ITUserBll.FindListById(int.Parse(UserId));
            else
                queryData = _ITUserBll.FindListByKeyWords(ref jqgridparam, keywords, null);

            var jsonData = from entity in queryData
                           select new
                           {
                               KId = entity.TUserOID,
                               KText = entity.UserName,
                           };
            return Content(jsonData.ToJson());
        }
        #endregion

        #region 答题正确率返回JSON
        /// <summary>
        /// 答题正确率返回JSON
        /// </summary>
        /// <returns></returns>
        
        public ActionResult CorrectAnswerRatioAnalysis()
        {
            //试题总题数
            int quesCount = 0;
            //正确回答数
            int rightCount = 0;
            // The count with an empty filter is the denominator and the count filtered by "1" is
            // the numerator.
            quesCount = _IKExamTestAnswerItemBll.GetQuestionCountByIsRight("");
            rightCount = _IKExamTestAnswerItemBll.GetQuestionCountByIsRight("1");
            // The ratio is rounded to two decimals before it is scaled, so the result is a whole
            // percentage. For example, 1 right out of 3 gives 0.333…, which rounds to 0.33 and
            // becomes about 33. A zero count returns 0 and avoids division by zero.
            double RightRatio = quesCount == 0 ? 0 : Math.Round((double)rightCount / ((double)quesCount), 2) * 100;
            // Only the bare number is serialized, with no wrapping object.
            return Content(RightRatio.ToJson());
        }
        #endregion

    }
}
