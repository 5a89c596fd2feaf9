/*
 * Serves exam-paper management as JSON text: grid and dropdown listings, a single paper for
 * editing, saving form edits, assigning marking teachers, deleting, file upload and a
 * per-department score summary. Papers are loaded and saved through the paper business object. The
 * paper-type and question-type objects turn posted ids into the references stored on a paper, and
 * the test-card object supplies the score analysis table. Every data action builds an anonymous
 * object or a JsonMessage and returns it through Content, so failures come back as a JsonMessage
 * with Success false and Code "-1" rather than as an HTTP error status.
 */
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
	public class KExamPaperController : PublicController
	{
		/// <summary>
		/// Each action below calls these business objects without a null check, so all four must be
		/// assigned before any request reaches the controller.
		/// </summary>
		public IKExamPaperBll _IKExamPaperBll { get; set; }
        public IKExamPaperTypeBll _IKExamPaperTypeBll { get; set; }
        public IKExamQuesTypeBll _IKExamQuesTypeBll { get; set; }
        public IKExamTestCardBll _IKExamTestCardBll { get; set; }

        /// <summary>
        /// The keywords and the two type ids are passed to the paper business object as filters,
        /// and jqgridparam is passed by ref so that total, page and records can be filled in and
        /// echoed back to the grid.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PaperTypeId, string QuesTypeId, string paperId)
		{
			// The elapsed time from here to the end of serialization setup is returned as
			// costtime.
			Stopwatch watch = CommonHelper.TimerStart();
            // The grid sorts on the flattened column name. It is rewritten to the property path of
            // the referenced type, so sorting by "PaperTypeName" sorts on
            // PaperTypeId.PaperTypeName, and "QuesTypeName" works the same way.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PaperTypeName")
            {
                jqgridparam.sidx = "PaperTypeId.PaperTypeName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuesTypeName")
            {
                jqgridparam.sidx = "QuesTypeId.QuesTypeName";
            }
            IList<KExamPaper> list = _IKExamPaperBll.FindListByForeignKeys(ref jqgridparam, keywords, PaperTypeId, QuesTypeId);
			// Each row nests the two type references as flat Xxx_Yyy fields, which the grid
			// columns and the sidx rewrite above depend on. A paper with no PaperTypeId or
			// QuesTypeId gets null in those fields.
			var JsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(watch),
				rows = from entity in list
					   select new
						{
                            entity.PaperId,
                            entity.PaperName,
                            entity.Title,
                            entity.TitleFontColor,
                            entity.ProvinceId,
                            entity.ExamTimeLimit,
                            entity.ExamScore,
                            entity.CoyeFrom,
                            entity.Author,
                            entity.Inputer,
                            entity.Intro,
                            entity.Recommend,
                            entity.Popular,
                            entity.IsTop,
                            entity.IsWhileAnswer,
                            entity.IsSaveAnswer,
                            entity.IsDelRecord,
                            entity.AnswerMethord,
                            entity.MakeMethord,
                            entity.Verify,
                            entity.AddDate,
                            entity.Hits,
                            entity.TestHits,
                            entity.IsRealExam,
                            entity.IsOpenTimeLimit,
                            entity.TimeLimitBegin,
                            entity.TimeLimitEnd,
                            entity.ScorePublicType,
                            entity.ScorePublicDate,
                            entity.IsRndQuestions,
                            entity.FullScreen,
                            entity.LockRight,
                            entity.ProtectPower,
                            entity.LockF5,
                            entity.AutoSaveTime,
                            entity.Teacher,
                            entity.CJDID,
                            entity.RndSize,
                            entity.DoTestMethord,
                            entity.TotalPeopleNums,
                            entity.PassScore,
                            entity.CreateTime,
                            entity.CreateUserId,
                            entity.EditContent,
                            entity.EditDate,
                            entity.IsTemp,
                            entity.IsChecked,
                            entity.IsValid,
                            entity.DelFlag,
                            entity.OrderNo,
                            entity.IsFlowEnd,
                            PaperTypeId_PaperTypeId = entity.PaperTypeId?.PaperTypeId,
                            PaperTypeId_PaperTypeName = entity.PaperTypeId?.PaperTypeName,
                            QuesTypeId_QuesTypeId = entity.QuesTypeId?.QuesTypeId,
                            QuesTypeId_QuesTypeName = entity.QuesTypeId?.QuesTypeName,

						}
			};
			return Content(JsonHelper.ToJson(JsonData));
		}

		/// <summary>
		/// Returns only id and name pairs for a dropdown. It uses the keyword search, which also
		/// fills jqgridparam by ref.
		/// </summary>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
		{
			IList<KExamPaper> list = _IKExamPaperBll.FindListByKeyWords(ref jqgridparam, keywords);
			var JsonData = from entity in list
				select new
					{
                        PaperId = entity.PaperId,
                        PaperName = entity.PaperName,
                    };
			return Content(JsonHelper.ToJson(JsonData));
		}

        /// <summary>
        /// Returns one paper in the same flat shape as a grid row, so a form can be filled from the
        /// same field names. A KeyValue that is not an integer makes int.Parse throw, and this
        /// action does not catch it.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            KExamPaper entity = _IKExamPaperBll.LoadFromId(int.Parse(KeyValue));
			var JsonData = new
			{
	            entity.PaperId,
                entity.PaperName,
                entity.Title,
                entity.TitleFontColor,
                entity.ProvinceId,
                entity.ExamTimeLimit,
                entity.ExamScore,
                entity.CoyeFrom,
                entity.Author,
                entity.Inputer,
                entity.Intro,
                entity.Recommend,
                entity.Popular,
                entity.IsTop,
                entity.IsWhileAnswer,
                entity.IsSaveAnswer,
                entity.IsDelRecord,
                entity.AnswerMethord,
                entity.MakeMethord,
                entity.Verify,
                entity.AddDate,
                entity.Hits,
                entity.TestHits,
                entity.IsRealExam,
                entity.IsOpenTimeLimit,
                entity.TimeLimitBegin,
                entity.TimeLimitEnd,
                entity.ScorePublicType,
                entity.ScorePublicDate,
                entity.IsRndQuestions,
                entity.FullScreen,
                entity.LockRight,
                entity.ProtectPower,
                entity.LockF5,
                entity.AutoSaveTime,
                entity.Teacher,
                entity.CJDID,
                entity.RndSize,
                entity.DoTestMethord,
                entity.TotalPeopleNums,
                entity.PassScore,
                entity.CreateTime,
                entity.CreateUserId,
                entity.EditContent,
                entity.EditDate,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd,
                PaperTypeId_PaperTypeId = entity.PaperTypeId?.PaperTypeId,
                PaperTypeId_PaperTypeName = entity.PaperTypeId?.PaperTypeName,
                QuesTypeId_QuesTypeId = entity.QuesTypeId?.QuesTypeId,
                QuesTypeId_QuesTypeName = entity.QuesTypeId?.QuesTypeName,

			};
			return Content(JsonHelper.ToJson(JsonData));
		}

		/// <summary>
		/// Creates a paper when KeyValue is null or empty, and otherwise loads and updates the
		/// stored one. Parse or load failures are caught and returned as a failure message that
		/// carries the exception text.
		/// </summary>
		[HttpPost]
		public ActionResult SubmitForm(string KeyValue, KExamPaper formT, string PaperTypeId, string QuesTypeId)
		{
            try
            {
                KExamPaper entity = new KExamPaper();
				// The success text is chosen by an exact comparison with the empty string.
				string isOkMsg = (KeyValue == "" ? "新增成功。" : "编辑成功。");
				if(!string.IsNullOrEmpty(KeyValue))
				{
					entity = _IKExamPaperBll.LoadFromId(int.Parse(KeyValue));
				}	
            // Verify, Hits, TestHits and TotalPeopleNums are set to 0 and AddDate and CreateTime
            // are stamped only when a new paper is created; an edit keeps the stored values.
            entity.Title = formT.Title;
            // Only these posted fields, plus the time limits and pass score below, are copied from
            // formT. Any other field keeps its stored value on an edit, or its default on a new
            // paper.
            entity.ExamTimeLimit = formT.ExamTimeLimit;
            entity.ExamScore = formT.ExamScore;
            entity.Inputer = formT.Inputer;
            entity.Intro = formT.Intro;
            if (string.IsNullOrEmpty(KeyValue))
            {
                entity.Verify = 0;
                entity.AddDate = DateTime.Now;
                entity.Hits = 0;
                entity.TestHits = 0;
                entity.TotalPeopleNums = 0;
                entity.CreateTime = DateTime.Now;
            }
            // IsRealExam and IsValid are forced to true on every save, whatever the form sent.
            entity.IsRealExam = true;
            entity.TimeLimitBegin = formT.TimeLimitBegin;
            entity.TimeLimitEnd = formT.TimeLimitEnd;
            entity.PassScore = formT.PassScore;
            entity.IsValid = true;
				// A type reference is replaced only when an id is posted. An empty id keeps the
				// current reference on an edit and leaves it unset on a new paper. The paper type
				// uses an integer id and the question type a Guid, so the posted strings must
				// parse accordingly.
				if (!PaperTypeId.IsNullOrEmpty())
                {
                    entity.PaperTypeId = _IKExamPaperTypeBll.LoadFromId(int.Parse(PaperTypeId));
				}
                if (!QuesTypeId.IsNullOrEmpty())
                {
                    entity.QuesTypeId = _IKExamQuesTypeBll.LoadFromId(Guid.Parse(QuesTypeId));
				}
				_IKExamPaperBll.SaveOrUpdate(entity);
				JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = isOkMsg };
				return Content(jsonMessage.ToString());
			}
			catch (Exception ex)
			{
				JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return Content(jsonMessage.ToString());
			}
		}

        /// <summary>
        /// Overwrites the whole Teacher string with TeacherIds. AddTeacherIdsToPaper, by contrast,
        /// merges new ids into the stored list. With an empty KeyValue a new paper holding only
        /// this field is saved.
        /// </summary>
        public ActionResult SubmitTeacherIds(string KeyValue, string TeacherIds)
        {
            try
            {
                KExamPaper entity = new KExamPaper();
                string isOkMsg = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKExamPaperBll.LoadFromId(int.Parse(KeyValue));
                }
                entity.Teacher = TeacherIds;

                _IKExamPaperBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = isOkMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 获取试卷分数分析(大队)
        /// </summary>
        /// <param name="PaperID"></param>
        /// <returns></returns>
        public ActionResult GetDepScoreAnalysisIndex(string PaperID)
        {
            string title = "";
            string[] department = null;
            string[] avgs = null;
            string[] min = null;
            string[] max = null;
            string[] count = null;
            // With no paper id, a title and empty arrays are still returned, so the response has
            // the same shape either way.
            if (PaperID.IsNullOrEmpty())
            {
                title = "当前没有考试";
                department = new string[] { };
                avgs = new string[] { };
                min = new string[] { };
                max = new string[] { };
                count = new string[] { };
            }
            else
            {
                // PaperID must parse as an integer here. The analysis query below receives the
                // original string.
                title = _IKExamPaperBll.FindEntityByGet(Convert.ToInt32(PaperID)).Title;

                DataTable dtRaly = _IKExamTestCardBll.GetDataTableOfScoreAnalysisByPaperId(PaperID);
                department = dtRaly.Rows.Cast<DataRow>().Select(i => i["DeptName"].ToString()).ToArray();
                // The average is rounded to a whole number with Math.Round's default banker's
                // rounding. For example, 72.5 gives "72" and 73.5 gives "74". The other columns
                // are passed through as their string form.
                avgs = dtRaly.Rows.Cast<DataRow>().Select(i => Math.Round(Convert.ToDouble(i["avg"]), 0).ToString()).ToArray();
                min = dtRaly.Rows.Cast<DataRow>().Select(i => i["min"].ToString()).ToArray();
                max = dtRaly.Rows.Cast<DataRow>().Select(i => i["max"].ToString()).ToArray();
                count = dtRaly.Rows.Cast<DataRow>().Select(i => i["count"].ToString()).ToArray();
            }
            // This action serializes with JsonConvert directly, and the property names here become
            // the JSON keys the chart reads.
            return Content(JsonConvert.SerializeObject(new { title, department, avgs, min, max, count }));
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
			try {
                 bool boolDel = true;
				string isDelOkMessage = "删除失败。";
                 string[] keyarr = KeyValues.Split(',');
                 foreach (string str in keyarr)
                 {
					isDelOkMessage = "有被引用的地方，不能删除。";
				}
				if(boolDel)
                {			      
					// The whole comma-separated string is handed to the business layer in one
					// call, not the split keys.
					_IKExamPaperBll.Delete(KeyValues);
					isDelOkMessage = "删除成功。";
				}
				// Any path that gets here reports Success true. Only an exception reports failure.
				JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = isDelOkMessage };
				return Content(jsonMessage.ToString());
			}
			catch (Exception ex) {
				JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return Content(jsonMessage.ToString());
			}
		}

		/// <summary>
		/// Saves one posted file under a new Guid name and returns its metadata. The file is not
		/// recorded anywhere by this action.
		/// </summary>
		public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
		{
			try {
				Thread.Sleep(1000);
				string uploadResult = "";
				// A missing file, an empty file name or zero length returns 404 instead of a JSON
				// message.
				if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) { return HttpNotFound(); }
				string Id = CommonHelper.GetGuid;
				long fileSize = Filedata.ContentLength;
				string fileEextension = Path.GetExtension(Filedata.FileName);
				// Extensions that CommonHelper classes as server script are refused with the same
				// 404.
				if (CommonHelper.IsServerScript(fileEextension)) { return HttpNotFound(); }
				string dateStr = DateTime.Now.ToString("yyyyMMdd");
				string userId = "userid";
				// The virtual path is ~/Upload/File/{userId}/{yyyyMMdd}/{guid}{ext}. For example,
				// a "report.pdf" upload becomes "<guid>.pdf" inside a folder named for the current
				// day.
				string fileNameNew = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, dateStr, Id, fileEextension);
				string fileName = Server.MapPath(fileNameNew);
				string filePath = Path.GetDirectoryName(fileName);
				// CreateDirectory succeeds if the folder already exists, so this is safe to call
				// on every upload.
				Directory.CreateDirectory(filePath);
				// Because the name is a new Guid, the file is expected not to exist. If it did,
				// the existing file is kept and the same metadata is still returned.
				if (!System.IO.File.Exists(fileName))
				{
					Filedata.SaveAs(fileName);
				}
				// FilePath is the virtual "~/" path, not the physical one, so callers receive a
				// path relative to the application.
				var JsonData = new
				{
					FileId = Id,
					FolderId = FolderId,
					FileName = Filedata.FileName,
					FilePath = fileNameNew,
					FileSize = fileSize.ToString(),
					FileEextension = fileEextension,
					Remark = "",
					Code1 = "",
					Code2 = ""
				};
				var JsonData2 = new
				{
					resultTxt = uploadResult,
					ReturnData = JsonData,
				};
				return Content(JsonHelper.ToJson(JsonData2));
			}
			catch (Exception ex)
			{
				// An exception returns only the raw message text, not the JSON shape of the
				// success path.
				return Content(ex.Message);
			}
		}
        /// <summary>
        /// When a type id is given, the dropdown list is whatever FindListById returns for that id,
        /// and keywords and paging are ignored. Otherwise a keyword search fills jqgridparam by
        /// ref.
        /// </summary>
        public ActionResult KExamPaperTypeListJsonForDdl(JqGridParam jqgridparam, string keywords, string PaperTypeId)
        {
            IList<KExamPaperType> list = new List<KExamPaperType>();
            if (PaperTypeId != null && PaperTypeId != "")
                list = _IKExamPaperTypeBll.FindListById(int.Parse(PaperTypeId));
            else
                list = _IKExamPaperTypeBll.FindListByKeyWords(ref jqgridparam, keywords);


            var JsonData = from entity in list
                           select new
                           {
                               PaperTypeId = entity.PaperTypeId,
                               PaperTypeName = entity.PaperTypeName,
                           };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Mirrors the paper-type dropdown, except that the question-type id must parse as a Guid.
        /// A malformed id throws, and this action does not catch it.
        /// </summary>
        public ActionResult KExamQuesTypeListJsonForDdl(JqGridParam jqgridparam, string keywords, string QuesTypeId)
        {
            IList<KExamQuesType> list = new List<KExamQuesType>();
            if (QuesTypeId != null && QuesTypeId != "")
                list = _IKExamQuesTypeBll.FindListById(Guid.Parse(QuesTypeId));
            else
                list = _IKExamQuesTypeBll.FindListByKeyWords(ref jqgridparam, keywords);


            var JsonData = from entity in list
                           select new
                           {
                               QuesTypeId = entity.QuesTypeId,
                               QuesTypeName = entity.QuesTypeName,
                           };
            return Content(JsonHelper.ToJson(JsonData));
        }

        //手工试卷首页
        public ActionResult ManualPaper()
        {
            return View();
        }

        //考试成绩分析
        //试卷列表
        public ActionResult PaperListForAnalyze()
        {
            return View();
        }
        /// <summary>
        /// 手工创建试卷
        /// </summary>
        /// <param name="MakeMethord"></param>
        /// <returns></returns>
        public ActionResult ManualPaperList(int MakeMethord)
        {
            // The list is materialised with ToList before projecting, so the null-conditional type
            // fields are evaluated on loaded objects. A paper without a type gets null in those
            // fields.
            var result = _IKExamPaperBll.FindAll().Where(i => i.MakeMethord == MakeMethord).ToList().Select(i => new
            {
                i.PaperId,
                i.PaperName,
                i.Title,
                i.TitleFontColor,
                i.ProvinceId,
                i.ExamTimeLimit,
                i.ExamScore,
                i.CoyeFrom,
                i.Author,
                i.Inputer,
                i.Intro,
                i.Recommend,
                i.Popular,
                i.IsTop,
                i.IsWhileAnswer,
                i.IsSaveAnswer,
                i.IsDelRecord,
                i.AnswerMethord,
                i.MakeMethord,
                i.Verify,
                i.AddDate,
                i.Hits,
                i.TestHits,
                i.IsRealExam,
                i.IsOpenTimeLimit,
                i.TimeLimitBegin,
                i.TimeLimitEnd,
                i.ScorePublicType,
                i.ScorePublicDate,
                i.IsRndQuestions,
                i.FullScreen,
                i.LockRight,
                i.ProtectPower,
                i.LockF5,
                i.AutoSaveTime,
                i.Teacher,
                i.CJDID,
                i.RndSize,
                i.DoTestMethord,
                i.TotalPeopleNums,
                i.PassScore,
                i.CreateTime,
                i.CreateUserId,
                i.EditContent,
                i.EditDate,
                i.IsTemp,
                i.IsChecked,
                i.IsValid,
                i.DelFlag,
                i.OrderNo,
                i.IsFlowEnd,
                PaperTypeId_PaperTypeId = i.PaperTypeId?.PaperTypeId,
                PaperTypeId_PaperTypeName = i.PaperTypeId?.PaperTypeName,
                QuesTypeId_QuesTypeId = i.QuesTypeId?.QuesTypeId,
                QuesTypeId_QuesTypeName = i.QuesTypeId?.QuesTypeName
            });
            //  Json对象
            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(result));
        }
        /// <summary>
        /// 向试卷中添加教师Id
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="TeacherIds"></param>
        /// <returns></returns>
        public ActionResult AddTeacherIdsToPaper(string KeyValue, string TeacherIds)
        {
            try
            {
                KExamPaper entity = new KExamPaper();
                string isOkMsg = "添加阅卷人员成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKExamPaperBll.LoadFromId(int.Parse(KeyValue));
                }
                // A null TeacherIds throws here. The catch below turns that into a failure
                // message.
                var TeacherIdsArr = TeacherIds.Split(',').ToList();
                // With no stored teachers, the posted string is taken as-is, so duplicates within
                // TeacherIds itself are kept.
                if (string.IsNullOrEmpty(entity.Teacher))
                {
                    entity.Teacher += TeacherIds;
                }
                else
                {
                    // Ids are compared as exact strings after splitting on commas, so "a" and " a"
                    // count as different.
                    var TeacherArr = entity.Teacher.Split(',').ToList();
                    List<string> mysTeacherIds = new List<string>();
                    foreach (string item in TeacherIdsArr)
                    {
                        mysTeacherIds.Add(item);
                    }
                    // Each posted id already stored is removed from the copy. For example, stored
                    // "a,b" with posted "b,c" leaves ["c"], and Teacher becomes "a,b,c".
                    for (int i = 0; i < TeacherIdsArr.Count; i++)
                    {
                        if (TeacherArr.Contains(TeacherIdsArr[i]))
                        {
                            // Remove drops only the first match, but a repeated posted id is
                            // visited once per occurrence. So posted "b,b" against stored "b"
                            // removes both.
                            mysTeacherIds.Remove(TeacherIdsArr[i]);
                        }
                    }
                    TeacherIds = string.Join(",", mysTeacherIds.ToArray());
                    // If every posted id was already present, Teacher is left unchanged and the
                    // success message becomes a notice about duplicates. It is still reported with
                    // Success true.
                    if (!TeacherIds.Equals(""))
                    {
                        entity.Teacher += "," + TeacherIds;
                    }
                    else
                    {
                        isOkMsg = "请勿重复添加已有人员";
                    }
                }
                _IKExamPaperBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = isOkMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }

        }
    }
}
