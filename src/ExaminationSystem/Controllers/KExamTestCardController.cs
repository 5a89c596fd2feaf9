/*
 * Serves the answer-card side of an online exam as an MVC controller. It lists cards for grids,
 * edits and deletes card records, feeds the exam page with paper, question-group and question
 * data, records and scores answers, supports manual marking and computes summary statistics. A
 * card links one paper to one user, answer items belong to a card, and paper-question groups map
 * comma-separated question ids to a per-question score. An exam run calls PaperInfo,
 * PaperAndQuesInfo and QuestionInfo to build the page, SubmitForTemp any number of times, then
 * SubmitAnswers once. Marking then uses GetMarkExamAllInfo, ChangeMarkScore for each item and
 * MarkPaperFinish.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using System.Linq.Expressions;
using ZalraRen;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Data;
using Newtonsoft.Json.Linq;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{

    public class KExamTestCardController : PublicController
    {

        #region 初始服务
        /// <summary>
        /// The five business-layer services are assigned from outside the class, and no action here
        /// sets them, so every action assumes they are populated before it runs; _ITUserBll,
        /// CurrentUserId and CurrentLoginUser come from the inherited PublicController.
        /// </summary>
        public IKExamTestCardBll _IKExamTestCardBll { get; set; }

        public IKExamPaperBll _IKExamPaperBll { get; set; }

        public IKExamPaperAndQuesBll _IKExamPaperAndQuesBll { get; set; }

        public IKExamQuestionBll _IKExamQuestionBll { get; set; }

        public IKExamTestAnswerItemBll _IKExamTestAnswerItemBll { get; set; }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取所有数据(带关键字查询)
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="username"></param>
        /// <param name="testtittle"></param>
        /// <param name="departmentID"></param>
        /// <param name="specialityID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGridBykeywordSearch(JqGridParam jqgridparam, string username, string testtittle, string departmentID, string specialityID)
        {
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the service can fill in its paging totals, which the
            // response object below reads back.
            IList<KExamTestCard> list = _IKExamTestCardBll.FindListBySearchKeyword(ref jqgridparam, testtittle, username, departmentID, specialityID);

            // Each row looks up its paper three times to add the exam window and full score.
            // TimeLimitBegin and TimeLimitEnd are read through .Value, so a paper missing either
            // date throws. Select is lazy, so these lookups run only when JsonHelper.ToJson walks
            // the rows, after costtime has already been taken.
            var query = list.Select(entity => new
            {
                TestCardID = entity.TestCardID,
                UserId = entity.UserId,
                PaperId = entity.PaperId,
                TestTitle = entity.TestTitle,
                UserName = entity.UserName,
                Score = entity.Score,
                IsSubmit = entity.IsSubmit,
                StartTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitBegin.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                EndTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitEnd.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                totalScore = _IKExamPaperBll.FindEntityByGet(entity.PaperId).ExamScore
            });

            // This is the jqGrid paging shape (total pages, current page, record count) plus the
            // elapsed time and the rows; the client grid relies on these exact property names.
            var jsonParam = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页
                records = jqgridparam.records,//记录数
                costtime = CommonHelper.TimerEnd(timer),
                rows = query
            };

            return Content(JsonHelper.ToJson(jsonParam));
        }

        /// <summary>
        /// 根据部门id获得给部门提交试卷的试卷
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid2(JqGridParam jqgridparam, string paperID, string isSubmit)
        {
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();

            // Cards are restricted to the given paper and to the logged-in user's PartyBranch_FK;
            // isSubmit is passed through to the service as text without parsing.
            IList<KExamTestCard> list = _IKExamTestCardBll.GetDeptAnsweredTestCard(ref jqgridparam, paperID, CurrentLoginUser.PartyBranch_FK, isSubmit);

            var query = list.Select(entity => new
            {
                TestCardID = entity.TestCardID,
                TestCardName = entity.TestCardName,
                UserId = entity.UserId,
                PaperId = entity.PaperId,
                TestTitle = entity.TestTitle,
                UserName = entity.UserName,
                CardNum = entity.CardNum,
                QuestionSerialNum = entity.QuestionSerialNum,
                SubmitAnswer = entity.SubmitAnswer,
                Score = entity.Score,
                SubjectiveScore = entity.SubjectiveScore,
                DeptName = entity.DeptName,

                StartTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitBegin.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                EndTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitEnd.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                totalScore = _IKExamPaperBll.FindEntityByGet(entity.PaperId).ExamScore
            });

            var jsonParam = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页
                records = jqgridparam.records,//记录数
                costtime = CommonHelper.TimerEnd(timer),
                rows = query
            };

            return Content(JsonHelper.ToJson(jsonParam));
        }

        /// <summary>
        /// 获取当前用户的答卷
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string testCardID, string isSubmit)
        {
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();

            // The list is scoped to CurrentUserId from the base controller, so a user only ever
            // sees their own cards here.
            IList<KExamTestCard> list = _IKExamTestCardBll.GetAvailableTestCard(ref jqgridparam, CurrentUserId, isSubmit);

            var query = list.Select(entity => new
            {
                TestCardID = entity.TestCardID,
                UserId = entity.UserId,
                PaperId = entity.PaperId,
                TestTitle = entity.TestTitle,
                UserName = entity.UserName,
                Score = entity.Score,
                IsSubmit = entity.IsSubmit,
                SubjectiveScore = entity.SubjectiveScore,
                StartTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitBegin.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                EndTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitEnd.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                totalScore = _IKExamPaperBll.FindEntityByGet(entity.PaperId).ExamScore
            });

            var jsonParam = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页
                records = jqgridparam.records,//记录数
                costtime = CommonHelper.TimerEnd(timer),
                rows = query
            };

            return Content(JsonHelper.ToJson(jsonParam));
        }

        /// <summary>
        /// 单张答卷分析：得分、答对率、名次
        /// </summary>
        /// <param name="paperID"></param>
        /// <param name="TestCardId"></param>
        /// <returns></returns>
        public ActionResult AnalysisPaper(string paperID, string TestCardId)
        {
            // A fresh JqGridParam exists only to satisfy the ref parameter; the paging values it
            // collects are not used by this action.
            JqGridParam jqgridparam = new JqGridParam();
            IList<KExamTestAnswerItem> answerlist = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jqgridparam, TestCardId);
            int rightcount = 0;
            int allcount = answerlist.Count();
            double ratio = 0;
            if (allcount != 0)
            {
                // Only items whose IsRight is exactly true are counted; a null or false IsRight
                // counts as wrong, but the item still counts toward allcount.
                foreach (var item in answerlist)
                {
                    if (item.IsRight == true)
                    {
                        rightcount++;
                    }
                }
                ratio = (double)rightcount / (double)allcount;
            }
            else
            {
                ratio = 0;
            }
            // The ratio is rounded to two places before scaling, so percent is a whole number. For
            // example, 3 right of 4 gives 0.75, then 75, then "75%". A card with no items gives
            // "0%".
            ratio = Math.Round(ratio, 2);
            double percent = ratio * 100;

            // The list is treated as ascending by score, so rank = Count - i gives the last
            // (highest) card rank 1. With 5 cards and the target at index 1, rank is 4. Equal
            // scores still get distinct ranks by list position, and a card missing from the list
            // keeps rank 0.
            List<KExamTestCard> cardlistbysort = _IKExamTestCardBll.FindListByPaperIdSortByScore(paperID).ToList();
            int rank = 0;
            for (int i = 0; i < cardlistbysort.Count; i++)
            {
                if (cardlistbysort[i].TestCardID.ToString().Equals(TestCardId))
                {
                    rank = cardlistbysort.Count - i;
                }
            }

            // int.Parse throws on a non-numeric TestCardId, and nothing in this action catches it.
            KExamTestCard card = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardId));
            var query = new
            {
                Score = card.Score,
                RightRatio = percent.ToString() + "%",
                Rank = rank.ToString()
            };

            return Content(JsonHelper.ToJson(query));
        }
        #endregion

        #region 在线考试

       public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
       {
           // Produces ID/Text pairs for a dropdown, taking the card's TestCardName as the display
           // text.
           IList<KExamTestCard> jsonData = _IKExamTestCardBll.FindListByKeyWords(ref jqgridparam, keywords);
           var query = jsonData.Select(entity => new
           {
               ID = entity.TestCardID,
               Text = entity.TestCardName
           });
           return Content(JsonHelper.ToJson(query));
        }
       #endregion

        #region 实体操作

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must parse as an integer card id; the exception from int.Parse is not
            // caught. Every stored field of the card is echoed back for the edit form.
            var jsonData = _IKExamTestCardBll.LoadFromId(int.Parse(KeyValue));
            var jsonParam = new
            {
                TestCardID = jsonData.TestCardID,
                TestCardName = jsonData.TestCardName,
                UserId = jsonData.UserId,
                PaperId = jsonData.PaperId,
                TestTitle = jsonData.TestTitle,
                UserName = jsonData.UserName,
                CardNum = jsonData.CardNum,
                QuestionSerialNum = jsonData.QuestionSerialNum,
                SubmitAnswer = jsonData.SubmitAnswer,
                Score = jsonData.Score,
                AddDate = jsonData.AddDate,
                ExamTime = jsonData.ExamTime,
                Remark = jsonData.Remark,
                IsSubmit = jsonData.IsSubmit,
                HasUsedTime = jsonData.HasUsedTime,
                isRealTest = jsonData.isRealTest,
                SessionRnd = jsonData.SessionRnd,
                TotalQuestionNums = jsonData.TotalQuestionNums,
                UnFinishNums = jsonData.UnFinishNums,
                UserIp = jsonData.UserIp,
                Locked = jsonData.Locked,
                IsWarned = jsonData.IsWarned,
                WarnTimes = jsonData.WarnTimes,
                FirstInTime = jsonData.FirstInTime,
                IsMarked = jsonData.IsMarked,
                MarkTeacher = jsonData.MarkTeacher,
                MarkMessage = jsonData.MarkMessage,
                MarkDate = jsonData.MarkDate,
                SubjectiveScore = jsonData.SubjectiveScore,
                CreateTime = jsonData.CreateTime,
                CreateUserId = jsonData.CreateUserId,
                EditDate = jsonData.EditDate,
                EditContent = jsonData.EditContent,
                IsTemp = jsonData.IsTemp,
                IsChecked = jsonData.IsChecked,
                IsValid = jsonData.IsValid,
                DelFlag = jsonData.DelFlag,
                OrderNo = jsonData.OrderNo,
                IsFlowEnd = jsonData.IsFlowEnd
            };

            string strJson = JsonHelper.ToJson(jsonParam);
            return Content(strJson);
        }
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KExamTestCard formT)
        {
            KExamTestCard entity;

            JsonMessage jsonMsg;

            try
            {
                entity = new KExamTestCard();
                // The success text is chosen by comparing with "" only, while the load below uses
                // IsNullOrEmpty, so a null KeyValue also creates a new card.
                string resultStr = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // With a key, the existing card is loaded and updated in place; without one, the
                // new entity from above is saved as an insert by SaveOrUpdate.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKExamTestCardBll.LoadFromId(int.Parse(KeyValue));
                }

                // Every field is copied from the posted form, so on an edit any field the form
                // does not post is overwritten with the model binder's default value rather than
                // kept.
                entity.TestCardName = formT.TestCardName;
                entity.UserId = formT.UserId;
                entity.PaperId = formT.PaperId;
                entity.TestTitle = formT.TestTitle;
                entity.UserName = formT.UserName;
                entity.CardNum = formT.CardNum;
                entity.QuestionSerialNum = formT.QuestionSerialNum;
                entity.SubmitAnswer = formT.SubmitAnswer;
                entity.Score = formT.Score;
                entity.AddDate = formT.AddDate;
                entity.ExamTime = formT.ExamTime;
                entity.Remark = formT.Remark;
                entity.IsSubmit = formT.IsSubmit;
                entity.HasUsedTime = formT.HasUsedTime;
                entity.isRealTest = formT.isRealTest;
                entity.SessionRnd = formT.SessionRnd;
                entity.TotalQuestionNums = formT.TotalQuestionNums;
                entity.UnFinishNums = formT.UnFinishNums;
                entity.UserIp = formT.UserIp;
                entity.Locked = formT.Locked;
                entity.IsWarned = formT.IsWarned;
                entity.WarnTimes = formT.WarnTimes;
                entity.FirstInTime = formT.FirstInTime;
                entity.IsMarked = formT.IsMarked;
                entity.MarkTeacher = formT.MarkTeacher;
                entity.MarkMessage = formT.MarkMessage;
                entity.MarkDate = formT.MarkDate;
                entity.SubjectiveScore = formT.SubjectiveScore;
                entity.CreateTime = formT.CreateTime;
                entity.CreateUserId = formT.CreateUserId;
                entity.EditDate = formT.EditDate;
                entity.EditContent = formT.EditContent;
                entity.IsTemp = formT.IsTemp;
                entity.IsChecked = formT.IsChecked;
                entity.IsValid = formT.IsValid;
                entity.DelFlag = formT.DelFlag;
                entity.OrderNo = formT.OrderNo;
                entity.IsFlowEnd = formT.IsFlowEnd;

                _IKExamTestCardBll.SaveOrUpdate(entity);

                jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = resultStr;
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a bad KeyValue or a save error, is reported as JSON with
                // Code "-1" and the exception message instead of an HTTP error status.
                jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool result = true;
                string resultStr = "删除失败。";
                // The ids are split, but the whole comma-separated string is handed to the service
                // in a single Delete call.
                string[] ids = KeyValues.Split(',');

                foreach (var id in ids)
                {
                    resultStr = "有被引用的地方，不能删除。";
                }

                if (result == true)
                {
                    _IKExamTestCardBll.Delete(KeyValues);
                    resultStr = "删除成功。";
                }

                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = resultStr;
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 公用方法

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);

                string suffix;
                string filePath;
                string fileId;
                string returnmsg = "";
                int size;
                // A missing file, a missing file name or zero content length all return 404 before
                // anything is written.
                if ((Filedata != null) && (!string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength != 0))
                {
                    // A GUID file name keeps uploads with the same original name from colliding;
                    // the original name is only echoed back in the response.
                    fileId = CommonHelper.GetGuid;
                    size = Filedata.ContentLength;
                    suffix = Path.GetExtension(Filedata.FileName);
                    // The extension is checked with CommonHelper.IsServerScript, and a match is
                    // answered with 404 so that script files are never stored.
                    if (CommonHelper.IsServerScript(suffix)) return HttpNotFound();
                    string date = DateTime.Now.ToString("yyyyMMdd");
                    string userid = "userid";
                    // The layout is ~/Upload/File/userid/{yyyyMMdd}/{guid}{ext}; for example,
                    // "notes.pdf" becomes {guid}.pdf under that day's folder.
                    filePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, date, fileId, suffix);
                    //创建文件夹
                    string serverPath = Server.MapPath(filePath);
                    string serverpath = Path.GetDirectoryName(serverPath);
                    // Directory.CreateDirectory also creates missing parent folders and does
                    // nothing if the folder already exists.
                    Directory.CreateDirectory(serverpath);
                    //判断文件是否已存在
                    if (!System.IO.File.Exists(serverPath))
                    {
                        // A file already at the path is left untouched rather than overwritten.
                        Filedata.SaveAs(serverPath);
                    }
                }
                else
                {
                    return HttpNotFound();
                }
                // The response describes the stored file by id, folder, original name, virtual
                // path, size in bytes and extension; title, direct and tags are always empty.
                var returnValue = new
                {
                    id = fileId,
                    folderId = FolderId,
                    name = Filedata.FileName,
                    filepath = filePath,
                    size = size.ToString(),
                    type = suffix,
                    title = "",
                    direct = "",
                    tags = ""
                };
                var results = new
                {
                    message = returnmsg,
                    value = returnValue
                };
                return Content(JsonHelper.ToJson(results));
            }
            catch (Exception ex)
            {
                // On failure the bare exception message is returned as plain text, not JSON, so
                // the caller has to handle both forms.
                return Content(ex.Message);
            }
        }

        #endregion

        #region 在线考试主页面

        #region 在线考试

        /// <summary>
        /// 在线考试
        /// </summary>
        /// <returns></returns>
        public ActionResult StartExam()
        {
            return View();
        }

        /// <summary>
        /// 答卷信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ViewAnsweredPaper()
        {
            return View();
        }

        /// <summary>
        /// 试卷信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ViewExamPaper()
        {
            return View();
        }
        #endregion
        #region 考试评估

        /// <summary>
        /// 成绩统计
        /// </summary>
        /// <returns></returns>
        public ActionResult ScoreList()
        {
            return View();
        }
        /// <summary>
        /// 个人考试分析
        /// </summary>
        /// <returns></returns>
        public ActionResult PersonalScoreList()
        {
            return View();
        }

        #endregion
        #region 阅卷

        /// <summary>
        /// 查看考卷
        /// </summary>
        /// <returns></returns>
        public ActionResult ViewExam()
        {
            return View();
        }
        /// <summary>
        /// 待阅试卷列表
        /// </summary>
        /// <returns></returns>
        public ActionResult MarkList()
        {
            return View();
        }

        /// <summary>
        /// 阅卷
        /// </summary>
        /// <returns></returns>
        public ActionResult MarkExam()
        {
            return View();
        }

        /// <summary>
        /// 个人分析
        /// </summary>
        /// <returns></returns>
        public ActionResult PersonalAnalyze()
        {
            return View();
        }

        /// <summary>
        /// 部门答卷列表
        /// </summary>
        /// <returns></returns>
        public ActionResult AllAnsweredTCList()
        {
            return View();
        }

        #endregion
        #endregion

        #region 在线考试方法集 一审的接口和方法

        /// <summary>
        /// 根据试卷id获取试卷相关信息(仅试卷本身和时间检测)
        /// </summary>
        /// <param name="PaperId"></param>
        /// <returns></returns>
        public ActionResult PaperInfo(string PaperId,string TestCardID)
        {
            // Both ids must parse as integers. The card supplies time already used and the paper
            // supplies the limit.
            KExamPaper entity = _IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
var cardentity = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
int hasusedtime = 0;
// HasUsedTime is stored as a string. AddStudentIdsToTestCard writes string.Empty for a fresh card,
// which is read as 0; a null value reaches int.Parse and throws.
if (@cardentity.HasUsedTime =="")
{
    hasusedtime = 0;
    }else{
        hasusedtime =  int.Parse(@cardentity.HasUsedTime);
    }
            bool flag = true;
string title= entity.Title;
// The remaining amount is in the same unit as ExamTimeLimit and is then multiplied by 60. For
// example, a limit of 60 with 20 used gives 2400. A null ExamTimeLimit makes the whole result
// null.
int? lasttime = (entity.ExamTimeLimit - hasusedtime)*60;

            var query = new
            {
                result = flag,
                message = title,
                timeleft = lasttime,
            };

            string strJson = JsonHelper.ToJson(query);
            return Content(strJson);
        }

        /// <summary>
        /// 根据试卷id获取试卷相关信息(试卷和题型信息)
        /// </summary>
        /// <param name="PaperId"></param>
        /// <returns></returns>
        public ActionResult PaperAndQuesInfo(string PaperId)
        {
            JqGridParam jqgridparam=new JqGridParam(); 
            // Returns the paper's question groups; the client reads class_id from the group's
            // Nums, score from PerScore and the group's question ids from ques_ids.
            IList<KExamPaperAndQues> list = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqgridparam, PaperId);
            var query = list.Select(i => new
            {
                Name = i.PaperAndQuesName,
                class_id = i.Nums,
                score = i.PerScore,
                intro = i.Intro,
                ques_ids = i.QuesIds,
            });


            string strJson = JsonHelper.ToJson(query);
            return Content(strJson);
        }

        /// <summary>
        /// 根据题目ids（可能是ques1,ques2的形式）来获取试卷的题目信息(对应的分别是quest[i])
        /// </summary>
        /// <param name="QuesIds"></param>
        /// <returns></returns>
        public ActionResult QuestionInfo(string QuesIds)
        {
            JqGridParam jqgridparam = new JqGridParam();
            // Ids are split on commas and each one must parse as an integer. Output keeps the
            // input order, and an empty QuesIds yields one empty token, which makes int.Parse
            // throw.
            List<string> strQuesIds = QuesIds.Split(',').ToList();
            var query = new List<KExamQuestion>();
            for (int i = 0; i < strQuesIds.Count(); i++)
            {
                KExamQuestion quesComplete = _IKExamQuestionBll.FindEntityByGet(int.Parse(strQuesIds[i]));
                query.Add(quesComplete);
            }
            // class_id here is the question's own class id, the value that SubmitAnswers switches
            // on to decide scoring.
            var queryJson = query.Select(i => new
            {
                quizid = i.QuestionId,
                quiztext = i.Title,
                quizcontent = i.QuestionContent,
                optionsnum = i.OptionNum,
                class_id = i.QuesClassId.QuesClassId,
                orderid = i.OrderId
            });

            string strJson = JsonHelper.ToJson(queryJson);
            return Content(strJson);
        }

        /// <summary>
        /// 获取该次试卷每道题的已经填的答卷
        /// </summary>
        /// <param name="TestCardID"></param>
        /// <param name="PaperId"></param>
        /// <returns></returns>
        public ActionResult PerQuestAnswer(string TestCardID, string PaperId)
        {
            JqGridParam jqgridparam = new JqGridParam();
            // Loads the answer items already saved for this card, so a resumed exam can refill its
            // answers.
            IList<KExamTestAnswerItem> list = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jqgridparam, TestCardID);

            JqGridParam jqgridparam2 = new JqGridParam();
            IList<KExamPaperAndQues> kepaqlist = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqgridparam2, PaperId);

            // The per-question score comes from the group whose QuesIds lists the question as an
            // exact token, so "5" does not match "15". SingleOrDefault throws if two groups list
            // the same question, and a question in no group yields null and a
            // NullReferenceException.
            var query = list.Select(i => new
            {
                questionid = i.QuestionId.QuestionId,
                submitanswer = i.SubmitAnswer,
                scoreForQ=Convert.ToInt32(kepaqlist.SingleOrDefault(j => j.QuesIds.Split(',').Contains(i.QuestionId.QuestionId.ToString())).PerScore),
            });

            string strJson = JsonHelper.ToJson(query);
            return Content(strJson);
        }
        #endregion

        #region Excel或json，即学员的答案

        /// <summary>
        /// 提交试卷，保存答卷、分数等
        /// </summary>
        /// <param name="AnswerJson"></param>
        /// <param name="PaperId"></param>
        /// <param name="TestCardID"></param>
        /// <returns></returns>
        public ActionResult SubmitAnswers(string AnswerJson, string PaperId, string TestCardID)
        {
            KExamTestCard ownCard = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
            // Only the card's owner may submit, and only while IsSubmit is not true; once a card
            // is submitted, further submissions are refused here.
            if (ownCard.UserId != CurrentUserId || ownCard.IsSubmit == true) return Content(new JsonMessage { Success = false, Code = "-1", Message = "只能作答本人未交的答卷" }.ToString());
            // JObject.Parse throws on malformed AnswerJson, and that error is not caught in this
            // action.
            JObject o = JObject.Parse(AnswerJson);//解析出学员答案JSON

            StringBuilder normalanswerstr = new StringBuilder();//创建字符串变量，存放所有题目的答案
            float scoreS = 0;//答对的题总分
            JqGridParam jq = new JqGridParam();
            IList<KExamTestAnswerItem> ketailist = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jq,TestCardID);//获取该次答卷下的所有答题卡详情
            JqGridParam jqPaperQues = new JqGridParam();
            IList<KExamPaperAndQues> paperQuesList = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqPaperQues, PaperId);//试卷题型及每题分值
            // When the card has no items yet, every answer creates a new item and no lookup
            // against existing ones is needed.
            bool isfirsttime = false;
            if (ketailist.Count() == 0)
            {
                isfirsttime = true;
            }
            // Each property name must start with the numeric question id before any '-'. For
            // example, "57-3" and "57" both resolve to question 57.
            foreach (var i in o.Properties())//遍历所有答案属性
            {
                KExamTestAnswerItem keyi = null;
                if (isfirsttime)//如果是第一次提交答案
                {
                    keyi = new KExamTestAnswerItem();//创建实体类
                }
                else
                {
                    // An existing item for the question is reused so a resubmission updates rather
                    // than duplicates it. SingleOrDefault throws if the card already holds two
                    // items for one question, and a question not seen before gets a new item.
                    keyi=ketailist.SingleOrDefault(m=>m.QuestionId.QuestionId==Convert.ToInt32((i.Name).Split('-').First())) ?? new KExamTestAnswerItem();
                }

                // Each answer triggers separate lookups for the paper, card, question (twice) and
                // user, so cost grows with the number of answered questions.
                keyi.PaperId = _IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
                keyi.TestCardID = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));//赋值其他属性
                keyi.QuestionId = _IKExamQuestionBll.FindEntityByGet(int.Parse((i.Name).Split('-').First()));//试卷的题目题库id
                keyi.UserId = _ITUserBll.FindEntityByGet(CurrentUserId);//试卷下的学员
                keyi.UserName = CurrentLoginUser.UserName;
                keyi.SubmitAnswer = o[i.Name].Value<string>();//提交的答案

                KExamQuestion quesComplete = _IKExamQuestionBll.FindEntityByGet(keyi.QuestionId.QuestionId);//根据key.QuestionId查找完整的题目内容及题干
                string quesIdStr = keyi.QuestionId.QuestionId.ToString();
                // Unlike PerQuestAnswer, this takes the first matching group and tolerates a null
                // QuesIds; a question listed in no group scores 0.
                KExamPaperAndQues paperQues = paperQuesList.FirstOrDefault(j => j.QuesIds != null && j.QuesIds.Split(',').Contains(quesIdStr));
                float scoreSingle = paperQues == null ? 0 : Convert.ToSingle(paperQues.PerScore);//每题的分值
                // Classes 2, 3 and 4 are scored automatically by exact, case-sensitive string
                // equality with the stored answer. Any other class keeps IsRight and GetScore as
                // loaded (defaults for a new item), leaving it to manual marking. For example, two
                // correct 2-point answers give scoreS = 4.
                switch (quesComplete.QuesClassId.QuesClassId)
                {
                    case 2://判断
                        if (quesComplete.Answer == keyi.SubmitAnswer)
                        {
                            scoreS = scoreS + scoreSingle;
                            keyi.IsRight = true;
                            keyi.GetScore = scoreSingle;
                        }
                        else
                        {
                            keyi.IsRight = false;
                            keyi.GetScore = 0;
                        }
                        break;
                    case 3://单选
                        if (quesComplete.Answer == keyi.SubmitAnswer)
                        {
                            scoreS = scoreS + scoreSingle;
                            keyi.IsRight = true;
                            keyi.GetScore = scoreSingle;
                        }
                        else
                        {
                            keyi.IsRight = false;
                            keyi.GetScore = 0;
                        }
                        break;
                    case 4:
                        if (quesComplete.Answer == keyi.SubmitAnswer)
                        {
                            scoreS = scoreS + scoreSingle;
                            keyi.IsRight = true;
                            keyi.GetScore = scoreSingle;
                        }
                        else
                        {
                            keyi.IsRight = false;
                            keyi.GetScore = 0;
                        }
                        break;
                }
                // Each answer is appended as id, "@#@", answer, then "##@##"; for example,
                // question 57 answered "A" gives "57@#@A##@##". Answers follow the property order
                // of the JSON.
                normalanswerstr.Append(keyi.QuestionId.QuestionId + "@#@" + keyi.SubmitAnswer + "##@##");

                _IKExamTestAnswerItemBll.SaveOrUpdate(keyi);//保存到数据库
            }
            // The card is reloaded and its Score is replaced by the objective total only.
            // ChangeMarkScore later rebuilds the total from all item scores.
            KExamTestCard cardent = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
            string normalanswer = normalanswerstr.ToString();

            cardent.Score = scoreS;
            cardent.SubmitAnswer = normalanswer;
            // Setting IsSubmit to true makes the guard at the top of this action and SubmitForTemp
            // refuse any further changes to the card.
            cardent.IsSubmit = true;
            _IKExamTestCardBll.SaveOrUpdate(cardent);
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Success = true;
            jsonMsg.Code = "1";
            jsonMsg.Message = "成功暂存：将在3秒后自动关闭页面" + " , 您客观题总分约为：" + scoreS + "，注意这并不是您本卷的最终分数";
            return Content(jsonMsg.ToString());
        }


        #endregion

        #region 答卷列表

        public ActionResult AnsweredTCList()
        {
            return View();
        }

        #endregion

        #region 继续考试

        /// <summary>
        /// 暂存答卷，保存已答题目和剩余时间
        /// </summary>
        /// <param name="AnswerJson"></param>
        /// <param name="PaperId"></param>
        /// <param name="TestCardID"></param>
        /// <param name="usedTime"></param>
        /// <returns></returns>
        public ActionResult SubmitForTemp(string AnswerJson, string PaperId, string TestCardID, string usedTime)
        {
            KExamTestCard ownCard = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
            // This is the same owner and not-yet-submitted guard as SubmitAnswers, so a submitted
            // card cannot be reopened by a temporary save.
            if (ownCard.UserId != CurrentUserId || ownCard.IsSubmit == true) return Content(new JsonMessage { Success = false, Code = "-1", Message = "只能作答本人未交的答卷" }.ToString());
            JObject o = JObject.Parse(AnswerJson);//解析出学员答案JSON

            StringBuilder normalanswerstr = new StringBuilder();//存放所有题目的答案
            // The initial true is immediately replaced by whether the card already has items.
            bool isfirsttime = true;
            int timelimit = 0;//考试时长
            int lefttime = 0;//剩余时间
            JqGridParam jq = new JqGridParam();
            IList<KExamTestAnswerItem> ketailist = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jq, TestCardID);//获取该次答卷下的所有答题卡详情
            isfirsttime = ketailist.Count() == 0;
            foreach (var i in o.Properties())//遍历所有答案属性
            {
                KExamTestAnswerItem keyi = null;
                if (isfirsttime)//如果是第一次提交答案
                {
                    keyi = new KExamTestAnswerItem();
                }
                else
                {
                    keyi = ketailist.SingleOrDefault(m => m.QuestionId.QuestionId == Convert.ToInt32((i.Name).Split('-').First())) ?? new KExamTestAnswerItem();
                }

                keyi.PaperId = _IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
                keyi.TestCardID = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
                keyi.QuestionId = _IKExamQuestionBll.FindEntityByGet(int.Parse((i.Name).Split('-').First()));//试卷的题目题库id
                keyi.UserId = _ITUserBll.FindEntityByGet(CurrentUserId);
                keyi.UserName = CurrentLoginUser.UserName;
                keyi.SubmitAnswer = o[i.Name].Value<string>();//提交的答案

                KExamQuestion quesComplete = _IKExamQuestionBll.FindEntityByGet(keyi.QuestionId.QuestionId);
                // Objective answers get IsRight only. GetScore is not touched, so points are
                // assigned only by SubmitAnswers or by marking.
                switch (quesComplete.QuesClassId.QuesClassId)
                {
                    case 2://判断
                    case 3://单选
                    case 4:
                        keyi.IsRight = quesComplete.Answer == keyi.SubmitAnswer;
                        break;
                }
                normalanswerstr.Append(keyi.QuestionId.QuestionId + "@#@" + keyi.SubmitAnswer + "##@##");

                _IKExamTestAnswerItemBll.SaveOrUpdate(keyi);//保存到数据库
            }
            timelimit = Convert.ToInt32(_IKExamPaperBll.FindEntityByGet(int.Parse(PaperId)).ExamTimeLimit);
            // usedTime is parsed as a double and rounded by Convert.ToInt32, which rounds halves
            // to even ("12.5" gives 12, "12.6" gives 13). HasUsedTime then equals that rounded
            // value, so the client must send the total time used so far. With a limit of 60 and
            // "25.4", HasUsedTime is "25" and PaperInfo later reports 2100.
            lefttime = timelimit - Convert.ToInt32(Convert.ToDouble(usedTime));

            KExamTestCard cardent = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
            string normalanswer = normalanswerstr.ToString();

            cardent.HasUsedTime = (timelimit - lefttime).ToString();
            cardent.SubmitAnswer = normalanswer;
            // IsSubmit stays false so the exam can be resumed and saved again.
            cardent.IsSubmit = false;
            _IKExamTestCardBll.SaveOrUpdate(cardent);
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Success = true;
            jsonMsg.Code = "1";
            jsonMsg.Message = "成功暂存：将在3秒后自动关闭页面";
            return Content(jsonMsg.ToString());
        }
        #endregion

        #region 阅卷
        public ActionResult ListJsonForMarkExam(JqGridParam jqgridparam)
        {
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();

            // Lists cards awaiting marking for the current user as marker; the row shape matches
            // the other grid actions, with the same per-row paper lookups.
            IList<KExamTestCard> list = _IKExamTestCardBll.GetMarkTestCard(ref jqgridparam, CurrentUserId);
            
            var query = list.Select(entity => new
            {
                TestCardID = entity.TestCardID,
                TestCardName = entity.TestCardName,
                UserId = entity.UserId,
                PaperId = entity.PaperId,
                TestTitle = entity.TestTitle,
                UserName = entity.UserName,
                CardNum = entity.CardNum,
                QuestionSerialNum = entity.QuestionSerialNum,
                SubmitAnswer = entity.SubmitAnswer,
                Score = entity.Score,
                SubjectiveScore = entity.SubjectiveScore,

                StartTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitBegin.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                EndTime = _IKExamPaperBll.FindEntityByGet(entity.PaperId).TimeLimitEnd.Value.ToString("yyyy/MM/dd HH:mm:ss"),
                totalScore = _IKExamPaperBll.FindEntityByGet(entity.PaperId).ExamScore
            });

            var jsonParam = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页
                records = jqgridparam.records,//记录数
                costtime = CommonHelper.TimerEnd(timer),
                rows = query
            };

            return Content(JsonHelper.ToJson(jsonParam));
        }

        public ActionResult GetMarkExamAllInfo(string PaperId, string TestCardID)
        {
            JqGridParam jqgridparam = new JqGridParam(); 
            
            JqGridParam jqgridparam1 = new JqGridParam();
            KExamPaper paperentity = _IKExamPaperBll.FindEntityByGet(int.Parse(PaperId));
            KExamTestCard testcardentity = _IKExamTestCardBll.FindEntityByGet(int.Parse(TestCardID));
            IList<KExamTestAnswerItem> ketailist = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jqgridparam, TestCardID);
            // Builds groups with their questions fully expanded, each with the correct answer and
            // this card's answer. Every QuesIds token is parsed with int.Parse, so a null or
            // non-numeric QuesIds throws. The four student fields use ?. and are null for an
            // unanswered question, and SingleOrDefault throws if the card holds two items for one
            // question.
            IList<KExamPaperAndQues> paperAndQuesList = _IKExamPaperAndQuesBll.FindListByForeignKeys1(ref jqgridparam1, PaperId);
            //根据题目ids（可能是ques1,ques2的形式）来获取试卷的题目信息(对应的分别是quest[i])
            var query = new
            {
                paperName=paperentity.Title,
                paperAndQuestions = paperAndQuesList.Select(i => new
                {
                    Name = i.PaperAndQuesName,
                    class_id = i.Nums,
                    score = i.PerScore,
                    intro = i.Intro,
                    ques_ids = i.QuesIds,
                    allquestions = i.QuesIds.Split(',').Select(j => _IKExamQuestionBll.FindEntityByGet(int.Parse(j))).Select(j => new
                    {
                        quizid = j.QuestionId,
                        quiztext = j.Title,
                        quizcontent = j.QuestionContent,
                        optionsnum = j.OptionNum,
                        class_id = j.QuesClassId.QuesClassId,
                        orderid = j.OrderId,
                        rightanswer = j.Answer,
                        stundentisright = ketailist.SingleOrDefault(k => k.QuestionId.QuestionId == j.QuestionId)?.IsRight,
                        studentanswer = ketailist.SingleOrDefault(k => k.QuestionId.QuestionId == j.QuestionId)?.SubmitAnswer,
                        itemid = ketailist.SingleOrDefault(k => k.QuestionId.QuestionId == j.QuestionId)?.TestAnswerItemId,
                        statuinitscore = ketailist.SingleOrDefault(k => k.QuestionId.QuestionId == j.QuestionId)?.GetScore
                    })
                }),
            };

            string strJson = JsonHelper.ToJson(query);
            return Content(strJson);

        }

        public ActionResult ChangeMarkScore(string TestAnswerItemId, string getScore)
        {
            JqGridParam jq = new JqGridParam();
            // TestAnswerItemId must be numeric; the item is loaded so that both its score and its
            // owning card are available.
            KExamTestAnswerItem answer = _IKExamTestAnswerItemBll.FindEntityByGet(Convert.ToInt32(TestAnswerItemId));//获取答卷详情
            // getScore must be an integer string: Convert.ToInt32 throws on "7.5" and returns 0
            // for null.
            answer.GetScore = Convert.ToInt32(getScore);//赋值

            _IKExamTestAnswerItemBll.SaveOrUpdate(answer);//保存

            // The card total is rebuilt from every item's GetScore, not adjusted by a difference,
            // so repeated marking of one item cannot double-count. For example, items at 2, 2 and
            // 0 with the last marked 6 give 10.
            IList<KExamTestAnswerItem> answerlist = _IKExamTestAnswerItemBll.FindListByForeignKeys3(ref jq, answer.TestCardID.TestCardID.ToString());//所属试卷
            double totalscore=0;
            foreach (var i in answerlist)
            {
                totalscore = totalscore + Convert.ToDouble(i.GetScore);
            }
            KExamTestCard card = _IKExamTestCardBll.FindEntityByGet(answer.TestCardID.TestCardID);
            // This overwrites the objective-only Score written by SubmitAnswers with the full
            // total.
            card.Score = totalscore;
            _IKExamTestCardBll.SaveOrUpdate(card);//保存试卷总分（主观题的加分）

            var query = new
            {
                result = "已批阅此题",
            };

            string strJson = JsonHelper.ToJson(query);
            return Content(strJson);
        }

        public ActionResult MarkPaperFinish(string TestCardID)
        {
            KExamTestCard card = _IKExamTestCardBll.FindEntityByGet(Convert.ToInt32(TestCardID));
            // 1 marks the card as finished; AddStudentIdsToTestCard creates cards with 0.
            card.IsMarked = 1;
            _IKExamTestCardBll.SaveOrUpdate(card);

            return Content(JsonHelper.ToJson(true));
        }
        #endregion

        #region 考评分析

        public ActionResult GetPersonalAnalysisIndex()
        {
            //答卷基础得分率

            List<KExamTestAnswerItem> list1 = _IKExamTestAnswerItemBll.FindAll().ToList();//获取所有的答题详情
            int c1i = 0;
            foreach (KExamTestAnswerItem ent in list1)
            {
                if (ent.IsRight==true)
                {
                    c1i++;
                }
            }
            // System-wide share of answer items marked right, rounded to two places; for example,
            // 45 right of 60 gives 0.75.
            float basescoreratio = (float)c1i / (float)list1.Count();//基础答题得分率=答对的点数/答题次数
            basescoreratio = (float)Math.Round((double)basescoreratio, 2);

            //试卷得分率


            IQueryable<KExamTestCard> list2 = _IKExamTestCardBll.FindAll();//获取所有的答卷
            double totalscore = 0;//答卷总分值
            int q = 0;
            // Only submitted cards are averaged. Each is expected to carry a Score, because
            // double.Parse cannot read the empty text that a null Score gives.
            foreach (KExamTestCard key in list2)
            {
                if (key.IsSubmit==true)
                {
                    q++;
                    totalscore = totalscore + double.Parse(key.Score.ToString());
                }
            }
            double paperscore = Math.Round((totalscore / q), 1);//平均分数（当前考试回顾下）

            List<KExamTestCard> cardlistbysort = _IKExamTestCardBll.FindListByPaperIdSortByScore("").ToList();

            // Like AnalysisPaper, this treats the sorted list as ascending, so the last card gives
            // the highest score and the first the lowest; an empty list gives "0" for both.
            var maxscore = cardlistbysort.Count == 0 ? "0" : (cardlistbysort[cardlistbysort.Count - 1].Score.ToString());//当前最高得分
            var minscore = cardlistbysort.Count == 0 ? "0" : (cardlistbysort[0].Score.ToString());//当前最低得分
            int allqd = _IKExamQuestionBll.FindCount();
            int allpaper = _IKExamPaperBll.FindCount();
            //个人答卷基础得分率

            JqGridParam jqgridparam1 = new JqGridParam();
            // Answer items are filtered by the current user's id as text, giving the personal
            // counterpart of the system-wide ratio above.
            IList<KExamTestAnswerItem> list3 = _IKExamTestAnswerItemBll.FindListByForeignKeys4(ref jqgridparam1, CurrentUserId.ToString());
            int count1 = 0;
            float xunzhefenlv = 0;
            foreach (var entity in list3)
            {
                if (entity.IsRight == true)
                    count1++;
            }
            xunzhefenlv = (float)count1 / (float)list3.Count();
            xunzhefenlv = (float)Math.Round((double)xunzhefenlv, 2);

            //个人平均得分率（已完成的考试）
            string[] keyvalues1 = new string[2] { "UserId", "IsSubmit" };
            string[] keyvalues2 = new string[2] { CurrentUserId.ToString(), "True" };
            string[] opterater = new string[2] { "=", "=" };
            // The parallel arrays form conditions UserId = current user and IsSubmit = "True",
            // matched by position, so the three arrays must stay the same length and order.
            IList<KExamTestCard> list4 = _IKExamTestCardBll.FindListByPropertyHql(keyvalues1, keyvalues2, opterater, "");//找到该用户所有已完成的考试纪录
            double score1 = 0;
            foreach (var ent in list4)
            {
                // A null Score is skipped in the sum but the card still counts in the divisor
                // below; for example, 80, null and 70 give 150 / 3 = 50.
                if (ent.Score!=null)
                {
                    score1 = score1 + double.Parse(ent.Score.ToString());
                }
            }//总得分
            double pratio = Math.Round(score1 / (list4.Count), 1);//平均分
            
            List<KExamTestCard> cardlistbysort2 = _IKExamTestCardBll.FindListByPaperIdSortByScore(CurrentUserId.ToString()).ToList();

            var maxscore2 = cardlistbysort2.Count == 0 ? "0" : (cardlistbysort2[cardlistbysort2.Count - 1].Score.ToString());
            var minscore2 = cardlistbysort2.Count == 0 ? "0" : (cardlistbysort2[0].Score.ToString());
            var quescounts = list3.Count;//个人答题总次数
            var papercounts = list4.Count;//个人考试总次数

            // The client reads both lists by position in this order: correct ratio, average score,
            // highest, lowest, question count, paper count. stulist2 holds system-wide figures and
            // stulist1 the current user's own.
            List<string> stulist2 = new List<string>();
            stulist2.Add(basescoreratio.ToString());
            stulist2.Add(paperscore.ToString());
            stulist2.Add(maxscore);
            stulist2.Add(minscore);
            stulist2.Add(allqd.ToString());
            stulist2.Add(allpaper.ToString());

            List<string> stulist1 = new List<string>();
            stulist1.Add(xunzhefenlv.ToString());
            stulist1.Add(pratio.ToString());
            stulist1.Add(maxscore2);
            stulist1.Add(minscore2);
            stulist1.Add(quescounts.ToString());
            stulist1.Add(papercounts.ToString());
            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(new { stulist2, stulist1 }));
        }

        /// <summary>
        /// 为试卷添加考试人员，为每个新人员生成答卷
        /// </summary>
        /// <param name="KeyValue">试卷id</param>
        /// <param name="StudentIds">考试人员id，以逗号分隔</param>
        /// <returns></returns>
        public ActionResult AddStudentIdsToTestCard(string KeyValue, string StudentIds)
        {
            try
            {
                KExamTestCard entity=null;
                TUser user=null;
                KExamPaper pagerentity = new KExamPaper();
                // KeyValue is the paper id; its title is copied into every new card.
                pagerentity = _IKExamPaperBll.LoadFromId(int.Parse(KeyValue));
                var title = pagerentity.Title;
                string resultStr = "完成添加考试人员";
                List<string> students = StudentIds.Split(',').ToList();
                JqGridParam jqgridparam = new JqGridParam();
                IList<KExamTestCard> cardlist = _IKExamTestCardBll.FindListByPaperId(ref jqgridparam, KeyValue);
                if (cardlist.Count() > 0)
                {
                    // Students who already have a card for this paper are dropped by comparing
                    // Guid.ToString output, which is lowercase with hyphens, so ids sent in
                    // another form are not matched. An id repeated within StudentIds is not
                    // removed by this step.
                    students.RemoveAll(student => cardlist.Any(card => card.UserId.ToString().Equals(student)));//如果已经添加过则不添加
                }
                for (int i = 0; i < students.Count(); i++)
                {
                    // Guid.Parse throws on a malformed id. Cards saved before that point stay
                    // saved, and the catch below returns its fixed message whatever the cause.
                    user = _ITUserBll.LoadFromId(Guid.Parse(students[i]));
                    var UserName=user.UserName;
                    // A new card starts unsubmitted with score 0, IsMarked 0 and an empty
                    // HasUsedTime, which PaperInfo reads as no time used. DeptId is taken from the
                    // user's PartyBranch_FK.
                    entity = new KExamTestCard();
                             entity.PaperId=int.Parse(KeyValue);
                             entity.TestTitle = title;
                             entity.UserId = Guid.Parse(students[i]);
                             entity.UserName = UserName;
                             entity.IsSubmit = false;
                             entity.HasUsedTime =string.Empty;
                             entity.CreateTime = DateTime.Now;
                             entity.IsValid = true;
                             entity.IsFlowEnd = false;
                             entity.OrderNo = 1;
                             entity.DelFlag = false;
                             entity.IsChecked = true;
                             entity.IsTemp = false;
                             entity.Score = 0;
                             entity.IsMarked = 0;
                    entity.DeptId = user.PartyBranch_FK;
                    _IKExamTestCardBll.SaveOrUpdate(entity);
                        }
                JsonMessage jsonMsg = new JsonMessage();//返回结果
                        jsonMsg.Success = true;
                        jsonMsg.Code = "1";
                        jsonMsg.Message = resultStr;

                return Content(jsonMsg.ToString());
            }
            catch (Exception)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：请勿添加已有人员";
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 考试成绩平均分统计
        /// </summary>
        /// <returns></returns>
        public ActionResult AverageScoreAnalysis()
        {
            
            // Loads all cards and filters them in memory; only submitted cards take part in the
            // average.
            IQueryable<KExamTestCard> list = _IKExamTestCardBll.FindAll();
            double alls = 0;
            int c = 0;
            foreach (var i in list)
            {
                if (i.IsSubmit == true)//如果有提交则按总分算，没有提交不予考虑
                {
                    c++;
                    // A submitted card with no Score counts as 0. For example, 80, 90 and null
                    // give 170 / 3, rounded to 56.7.
                    alls = alls + double.Parse(i.Score.HasValue ? i.Score.ToString() : "0.0");
                }
            }
            //求平均分
            double avescorea = Math.Round(alls / c, 1);
            return Content(JsonHelper.ToJson(avescorea));
        }

        #endregion
    }
}
