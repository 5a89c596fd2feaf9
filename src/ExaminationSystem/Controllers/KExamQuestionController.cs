/*
 * Serves the question-bank screens of an exam system as JSON. It lists, loads, saves and deletes
 * questions, picks random question ids for a paper, reports how many questions fall in each class
 * and each type, and imports questions in bulk from the first sheet of an Excel workbook. Every
 * action reads and writes through the four business-object properties, which must be assigned
 * before any request arrives, since nothing here creates them. Grid actions pass a JqGridParam by
 * ref and then read its total, page and records back into the response. The Excel import checks
 * the whole sheet with CheckEcxelLegal before it saves any row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.IO;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KExamQuestionController : PublicController
    {

        #region 构造函数和业务对象

        
        /// <summary>
        /// Business objects are public settable properties that no code here assigns; a request
        /// handled while one is null fails with a NullReferenceException at its first use.
        /// </summary>
        public IKExamQuestionBll _IKExamQuestionBll { get; set; }
        public IKExamQuesClassBll _IKExamQuesClassBll { get; set; }
        public IKExamQuesTypeBll _IKExamQuesTypeBll { get; set; }
        public IKExamPaperAndQuesBll _IKExamPaperAndQuesBll { get; set; }

        #endregion

        #region 基础数据





        /// <summary>
        /// 加载列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid组件</param>
        /// <param name="keywords">查询字符串</param>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string QuesClassId, string QuesTypeId, string questionId)
        {
            // The stopwatch started here is stopped inside the anonymous result, so costtime
            // covers the query and the row projection.
            Stopwatch timer = CommonHelper.TimerStart();

            // The grid sends sort names that match the flattened JSON fields, such as
            // QuesClassName. The query instead sorts by the navigation path on the entity, so the
            // name is mapped to QuesClassId.QuesClassName. Any other sidx, or a null one, passes
            // through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuesClassName")
            {
                jqgridparam.sidx = "QuesClassId.QuesClassName";
            }

            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuesTypeName")
            {
                jqgridparam.sidx = "QuesTypeId.QuesTypeName";
            }

            // jqgridparam is passed by ref, so the paging totals read below are whatever the
            // business object left in it after the query. The questionId parameter is not passed
            // on, so it does not affect the result.
            var list = _IKExamQuestionBll.FindListByForeignKeys(ref jqgridparam, keywords, QuesClassId, QuesTypeId);

            // Each row flattens the two related entities, class and type, into id and name pairs.
            // A question whose QuesClassId or QuesTypeId reference is null throws here when the
            // JSON is built.
            var JsonData = list.Select(entity => new
            {
                QuestionId = entity.QuestionId,
                QuestionName = entity.QuestionName,
                Title = entity.Title,
                QuestionType = entity.QuestionType,
                QuestionContent = entity.QuestionContent,
                QuestionAnalysis = entity.QuestionAnalysis,
                Answer = entity.Answer,
                QuestionScore = entity.QuestionScore,
                OptionNum = entity.OptionNum,
                OrderId = entity.OrderId,
                ParentId = entity.ParentId,
                IsRnd = entity.IsRnd,
                IsMedia = entity.IsMedia,
                MediaUrl = entity.MediaUrl,
                MediaTxt = entity.MediaTxt,
                Difficulty = entity.Difficulty,
                Inputer = entity.Inputer,
                ExamPaperClassId = entity.ExamPaperClassId,
                isPublic = entity.isPublic,
                TotalPeopleNums = entity.TotalPeopleNums,
                PassPeopleNums = entity.PassPeopleNums,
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
                QuesClassId=entity.QuesClassId.QuesClassId,
                QuesClassName = entity.QuesClassId.QuesClassName,
                QuesTypeId = entity.QuesTypeId.QuesTypeId,
                QuesTypeName = entity.QuesTypeId.QuesTypeName
            });

            // The shape total, page, records and rows is what the jqGrid client reads; costtime is
            // an extra field alongside them.
            var JsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = JsonData
            };

            return Content(JsonHelper.ToJson(JsonResult));


        }

        #region 组卷的列表加载
        /// <summary>
        /// 根据Ids查询的题库信息
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult FindListByQuesIds(JqGridParam jqgridparam, string QuesIds)
        {
            // Same flow as ListJsonForGrid, but rows are limited to the question ids in QuesIds
            // rather than filtered by keyword, class or type.
            Stopwatch timer = CommonHelper.TimerStart();

            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuesClassName")
            {
                jqgridparam.sidx = "QuesClassId.QuesClassName";
            }

            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "QuesTypeName")
            {
                jqgridparam.sidx = "QuesTypeId.QuesTypeName";
            }

            // QuesIds is handed over as received; its expected format is whatever
            // FindListByQuesIds parses, for example the comma-joined ids that RntQuesId returns.
            var list = _IKExamQuestionBll.FindListByQuesIds(ref jqgridparam, QuesIds);

            var JsonData = list.Select(entity => new
            {
                QuestionId = entity.QuestionId,
                QuestionName = entity.QuestionName,
                Title = entity.Title,
                QuestionType = entity.QuestionType,
                QuestionContent = entity.QuestionContent,
                QuestionAnalysis = entity.QuestionAnalysis,
                Answer = entity.Answer,
                QuestionScore = entity.QuestionScore,
                OptionNum = entity.OptionNum,
                OrderId = entity.OrderId,
                ParentId = entity.ParentId,
                IsRnd = entity.IsRnd,
                IsMedia = entity.IsMedia,
                MediaUrl = entity.MediaUrl,
                MediaTxt = entity.MediaTxt,
                Difficulty = entity.Difficulty,
                Inputer = entity.Inputer,
                ExamPaperClassId = entity.ExamPaperClassId,
                isPublic = entity.isPublic,
                TotalPeopleNums = entity.TotalPeopleNums,
                PassPeopleNums = entity.PassPeopleNums,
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
                QuesClassId = entity.QuesClassId.QuesClassId,
                QuesClassName = entity.QuesClassId.QuesClassName,
                QuesTypeId = entity.QuesTypeId.QuesTypeId,
                QuesTypeName = entity.QuesTypeId.QuesTypeName
            });

            var JsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = JsonData
            };

            return Content(JsonHelper.ToJson(JsonResult));


        }
        #endregion
        /// <summary>
        /// 动态加载下拉列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid组件</param>
        /// <param name="keywords">查询字符串</param>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
        {

            // Drop-down lists expect id and text pairs, so only the question id and name are sent,
            // and paging metadata is not returned.
            var list = _IKExamQuestionBll.FindListByKeyWords(ref jqgridparam, keywords);

            var JsonData = list.Select(entity => new
            {
                id=entity.QuestionId,
                text=entity.QuestionName

            });

            return Content(JsonHelper.ToJson(JsonData));


        }

        /// <summary>
        /// 加载实体
        /// </summary>
        /// <param name="KeyValue">键值</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // int.Parse throws on a null or non-numeric KeyValue. Nothing here catches it, so the
            // request fails with a server error instead of a JSON message.
            var entity = _IKExamQuestionBll.LoadFromId(int.Parse(KeyValue));
            var JsonResult = new
            {
                QuestionId = entity.QuestionId,
                QuestionName = entity.QuestionName,
                Title = entity.Title,
                QuestionType = entity.QuestionType,
                QuestionContent = entity.QuestionContent,
                QuestionAnalysis = entity.QuestionAnalysis,
                Answer = entity.Answer,
                QuestionScore = entity.QuestionScore,
                OptionNum = entity.OptionNum,
                OrderId = entity.OrderId,
                ParentId = entity.ParentId,
                IsRnd = entity.IsRnd,
                IsMedia = entity.IsMedia,
                MediaUrl = entity.MediaUrl,
                MediaTxt = entity.MediaTxt,
                Difficulty = entity.Difficulty,
                Inputer = entity.Inputer,
                ExamPaperClassId = entity.ExamPaperClassId,
                isPublic = entity.isPublic,
                TotalPeopleNums = entity.TotalPeopleNums,
                PassPeopleNums = entity.PassPeopleNums,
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
                QuesClassId = entity.QuesClassId.QuesClassId,
                QuesClassName = entity.QuesClassId.QuesClassName,
                QuesTypeId = entity.QuesTypeId.QuesTypeId,
                QuesTypeName = entity.QuesTypeId.QuesTypeName
            };
            var JsonData = JsonHelper.ToJson(JsonResult);
            return Content(JsonData);


        }
        /// <summary>
        /// 创建、修改实体
        /// </summary>
        /// <param name="KeyValue">键值</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, KExamQuestion formT, string QuesClassId,string QuesTypeId)
        {
            try
            {
                KExamQuestion entity = new KExamQuestion();
                // The message is picked only by comparing KeyValue with the empty string; the
                // branch below uses IsNullOrEmpty instead.
                string s = (KeyValue == "") ? "新增成功。" : "编辑成功。";

                DateTime nowDT = DateTime.Now;

                // Editing reloads the stored entity and copies only the form fields a user may
                // change, so counters such as TotalPeopleNums, flags and CreateTime keep their
                // stored values. EditDate is stamped with the same time value that would have gone
                // into CreateTime.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKExamQuestionBll.LoadFromId(int.Parse(KeyValue));
                    entity.Title = formT.Title;
                    entity.QuestionContent = formT.QuestionContent;
                    entity.QuestionAnalysis = formT.QuestionAnalysis;
                    entity.Answer = formT.Answer;
                    entity.QuestionScore = formT.QuestionScore;
                    entity.OptionNum = formT.OptionNum;
                    entity.OrderId = formT.OrderId;
                    entity.IsRnd = formT.IsRnd;
                    entity.Difficulty = formT.Difficulty;
                    entity.isPublic = formT.isPublic;
                    entity.EditDate = nowDT;
                }

                else
                {
                    // A new question gets the same editable fields plus fixed defaults: not
                    // temporary, checked, valid, not deleted, OrderNo 1 and flow not finished.
                    entity.Title = formT.Title;
                    entity.QuestionContent = formT.QuestionContent;
                    entity.QuestionAnalysis = formT.QuestionAnalysis;
                    entity.Answer = formT.Answer;
                    entity.QuestionScore = formT.QuestionScore;
                    entity.OptionNum = formT.OptionNum;
                    entity.OrderId = formT.OrderId;
                    entity.IsRnd = formT.IsRnd;
                    entity.Difficulty = formT.Difficulty;
                    entity.isPublic = formT.isPublic;
                    entity.CreateTime = nowDT;
                    entity.IsTemp = false;
                    entity.IsChecked = true;
                    entity.IsValid = true;
                    entity.DelFlag = false;
                    entity.OrderNo = 1;
                    entity.IsFlowEnd = false;
                }

                // Class and type are replaced only when an id is sent, so an edit without them
                // keeps the current references. The class id is parsed as an int and the type id
                // as a Guid. A bad value throws and ends in the catch below, which returns code
                // -1.
                if (!QuesClassId.IsNullOrEmpty())
                {
                    entity.QuesClassId = _IKExamQuesClassBll.LoadFromId(int.Parse(QuesClassId));
                }

                if (!QuesTypeId.IsNullOrEmpty())
                {
                    entity.QuesTypeId = _IKExamQuesTypeBll.LoadFromId(Guid.Parse(QuesTypeId));
                }

                // SaveOrUpdate covers both branches, so the same call inserts the new entity or
                // updates the loaded one.
                _IKExamQuestionBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = s;
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="KeyValues">键值</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool falgs = true;
                string sss = "删除失败。";
                // KeyValues is a comma-separated id list. The loop below only sets the message
                // text, and falgs stays true, so the whole string is always passed to the business
                // object's Delete.
                string[] Ids = KeyValues.Split(',');
                foreach (var it in Ids)
                {
                    sss = "有被引用的地方，不能删除。";
                }

                if (falgs)
                {
                    // The raw comma-separated string goes to Delete unchanged, so splitting and
                    // parsing the ids happen inside the business object.
                    _IKExamQuestionBll.Delete(KeyValues);

                    sss = "删除成功。";
                }

                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = sss;
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

        #region 组卷相关
        /// <summary>
        /// 获取当前试卷类型的数量分布
        /// </summary>
        /// <returns></returns>
        public ActionResult GetQuesClassDistribution()
        {
            // The DataTable must have QuesClassName and QuesClassNum columns; a missing column
            // throws when the rows are read.
            DataTable dataTable = _IKExamQuestionBll.GetQuesClassNum();
            var title1 = (from i in dataTable.Rows.Cast<DataRow>() select i["QuesClassName"].ToString()).ToArray();
            // Both columns are read from the same row order, so index i in the two arrays refers
            // to the same class.
            var dataInt= (from i in dataTable.Rows.Cast<DataRow>() select i["QuesClassNum"].ToString()).ToArray();

            var list = new List<Tuple<string, string>>();

            for (int i = 0; i < title1.Count(); i++)
            {
                // Each tuple holds the count first and the name second, and that order goes
                // straight into the UFSeries constructor. For example, a row with name A and count
                // 12 becomes the pair ("12", "A").
                list.Add(new Tuple<string, string>(dataInt[i], title1[i]));
            }

            var itemDetail = from i in list
                        select new UFSeries<string, string>(i.Item1, i.Item2);


            // Newtonsoft is called directly here instead of JsonHelper, so the output follows
            // Newtonsoft's default naming and formatting.
            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(itemDetail));


        }

        /// <summary>
        /// Same pairing as GetQuesClassDistribution, using the QuesTypeName and QuesTypeNum columns
        /// of GetQuesTypeNum.
        /// </summary>
        public ActionResult GetQuesTypeDistribution()
        {

            DataTable dataTable = _IKExamQuestionBll.GetQuesTypeNum();

            var title1 = (from i in dataTable.Rows.Cast<DataRow>() select i["QuesTypeName"].ToString()).ToArray();
            var dataInt = (from i in dataTable.Rows.Cast<DataRow>() select i["QuesTypeNum"].ToString()).ToArray();

            var list = new List<Tuple<string, string>>();

            for (int i = 0; i < title1.Count(); i++)
            {
                list.Add(new Tuple<string, string>(dataInt[i], title1[i]));
            }

            var itemDetail = from i in list
                             select new UFSeries<string, string>(i.Item1, i.Item2);


            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(itemDetail));
        }
        #endregion

        #region 随机组卷
        /// <summary>
        /// 根据试卷类型，题库类型，随机的对应题目数量
        /// </summary>
        /// <returns></returns>
        public ActionResult RntQuesId(JqGridParam jqgridparam, string keywords, string QuesClassId, string QuesTypeId, string Nums)
        {
            // Random picks are drawn from exactly the list this query returns for the given
            // jqgridparam and filters, so they can only name questions that appear in that result.
            var list = _IKExamQuestionBll.FindListByForeignKeys(ref jqgridparam, keywords, QuesClassId, QuesTypeId);

            // allCount is the last valid index, not the count. For example, 10 questions give 9,
            // and an empty list gives -1.
            var allCount = list.Count() - 1;

            // Nums must be an integer string; otherwise int.Parse throws and nothing catches it
            // here.
            int nums = int.Parse(Nums);
            
            // getRandomNum returns distinct indices between 0 and allCount, capped at the number
            // available. With 10 questions and Nums = 3 it returns three different indices such as
            // 7, 2 and 9.
            int[] _iarry = getRandomNum(nums, 0, allCount);




            var listQuesId = new List<string>();
            for (int i=0;i<_iarry.Length;i++)
            {
                // Indices map back to question ids, which are then joined with commas, such as
                // "41,12,88", for the client to send to FindListByQuesIds.
                listQuesId.Add(list[_iarry[i]].QuestionId.ToString());
            }

            var quesIds =string.Join(",", listQuesId);

            var  data = new 
            {
                QuesIds = quesIds

            };

            var  jsonData = JsonHelper.ToJson(data);

            return Content(jsonData);


        }


        /// <summary>
        /// Returns up to num distinct integers from minValue to maxValue inclusive, in the order
        /// they are drawn.
        /// </summary>
        public Int32[] getRandomNum(Int32 num, Int32 minValue, Int32 maxValue)
        {
            // When more values are asked for than the range holds, num shrinks to the range size.
            // For example, num 5 with range 0 to 2 becomes 3, and range 0 to -1 becomes 0, which
            // gives an empty array.
            if ((maxValue + 1 - minValue - num) < 0)
                num = maxValue + 1 - minValue;
            // The seed is the low 32 bits of the current tick count, so each call builds its own
            // Random.
            Int32 _thread = (Int32)DateTime.Now.Ticks;
            Random _r = new Random(_thread);
            Int32[] theResult = new Int32[num];
            Int32 tmpValue = 0;
            // The capacity is only an initial size estimate: num times the digit count of
            // maxValue.
            StringBuilder buff = new StringBuilder(num * maxValue.ToString().Trim().Length);
            for (Int32 i = 0; i <= num - 1; i++)
            {
                // Values already drawn are stored as "#n#" tokens, and the search matches a whole
                // token, so "#1#" is not found inside "#11#". The while loop redraws until it gets
                // a value not yet taken, and the clamp above keeps enough unused values for it to
                // end.
                tmpValue = _r.Next(minValue, maxValue);
                while (buff.ToString().Contains("#" + tmpValue.ToString().Trim() + "#"))
                    tmpValue = _r.Next(minValue, maxValue + 1);
                theResult[i] = tmpValue;
                buff.Append("#" + tmpValue.ToString().Trim() + "#");
            }
            return theResult;
        }

        #endregion



        #region 手工组卷
        /// <summary>
        /// 获取选中的试卷详细
        /// </summary>
        /// <param name="PaperAndQuesId">试卷Id</param>
        /// <returns></returns>
        public ActionResult MakeMajorInfo(string PaperAndQuesId)
        {
            // Convert.ToInt32 turns a null PaperAndQuesId into 0 and throws on non-numeric text.
            // The returned entity is used without a null check.
            var entity = _IKExamPaperAndQuesBll.FindEntityByGet(Convert.ToInt32(PaperAndQuesId));


            var num = 0;

            // The count is the number of comma-separated parts in QuesIds. For example, "3,8,15"
            // gives 3, while an empty string still gives 1 because Split returns one empty
            // element.
            if (entity.QuesIds == null)
            {
                num = 0;
            }

            else
            {
                var quesId = entity.QuesIds.Split(',').ToList() == null ? null : entity.QuesIds.Split(',').ToList();

                num = quesId.Count();

            }

            // The client gets two numbers to compare: how many questions the paper currently holds
            // and how many it is set to draw.
            var Jsondata = new
            {
                numPaperQues = num,//当前加载试卷中的题目数量
                numPaper = entity.Nums//试卷中抽题数量
            };


            return Content(JsonHelper.ToJson(Jsondata));
        }

        #endregion



        #region 批量上传
        /// <summary>
        /// 全速上传图片
        /// </summary>
        /// <param name="FolderId"></param>
        /// <param name="Filedata"></param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Each upload waits one second before any work begins.
                System.Threading.Thread.Sleep(1000);
                string error = "";
                // A missing, unnamed or zero-length file gets a 404 instead of a JSON message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                var guidFile = ZalraRen.Utility.CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                var fileEextension = Path.GetExtension(Filedata.FileName);//文件后缀
                // Extensions that CommonHelper.IsServerScript flags are refused with a 404 before
                // anything is written to disk.
                if (CommonHelper.IsServerScript(fileEextension))
                {
                    return HttpNotFound();
                }
                var folderName = DateTime.Now.ToString("yyyyMMdd");//文件保存目录路径
                var userId = "userid";
                // Files go to ~/Upload/File/userid/yyyyMMdd/guid plus the original extension. The
                // literal userid segment and the date folder group the files, and the GUID name
                // keeps uploads from colliding.
                string savePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, folderName, guidFile, fileEextension);
                string serverPath = Server.MapPath(savePath);
                var serverDir = Path.GetDirectoryName(serverPath);//目录路径
                // CreateDirectory does nothing when the folder already exists, so it is safe to
                // call on every upload.
                Directory.CreateDirectory(serverDir);//如果目录不存在则创建目录
                if (!System.IO.File.Exists(serverPath))
                {
                    Filedata.SaveAs(serverPath);
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                }
                //返回JSON数据
                var retMsg = new
                {
                    Success = error,
                    Data = new
                    {
                        Id = guidFile,
                        FolderId = FolderId,
                        FileName = Filedata.FileName,
                        FilePath = savePath,
                        Size = fileSize.ToString(),
                        FileEextension = fileEextension,
                        SizeGc = "",
                        SizeKB = "",
                        SortOrder = ""
                    }
                };
                // The Success field carries the error text, which is empty when no error was
                // recorded, and Data describes the stored file for the client.
                return Content(JsonHelper.ToJson(retMsg));
            }
            catch (Exception en)
            {
                // Failures return the bare exception message as plain text, not JSON, so the
                // client must handle both shapes.
                var retMsg = en.Message;
                return Content(retMsg);
            }

        }



        /// <summary>
        /// 加载类型
        /// </summary>
        /// <param name="jqgridparam">jqgrid组件</param>
        /// <param name="keywords">查询字符串</param>
        public ActionResult KExamQuesClassListJsonForDdl(JqGridParam jqgridparam, string keywords, string QuesClassId)
        {

            // When a class id is given, the list holds just that class so a drop-down can show the
            // current choice. Otherwise a keyword search fills it.
            IList<KExamQuesClass> list = new List<KExamQuesClass>();
            if (QuesClassId != null && QuesClassId != "")
                list = _IKExamQuesClassBll.FindListById(Convert.ToInt32(QuesClassId));
            else
                list = _IKExamQuesClassBll.FindListByKeyWords(ref jqgridparam, keywords);



            var JsonData = list.Select(entity => new
            {
                id=entity.QuesClassId,
                text=entity.QuesClassName
            });
            return Content(JsonHelper.ToJson(JsonData));


        }

        /// <summary>
        /// 加载类型
        /// </summary>
        /// <param name="jqgridparam">jqgrid组件</param>
        /// <param name="keywords">查询字符串</param>
        public ActionResult KExamQuesTypeListJsonForDdl(JqGridParam jqgridparam, string keywords, string QuesTypeId)
        {

            // Same as the class drop-down, but type ids are Guids, so Guid.Parse throws on a
            // malformed id.
            IList<KExamQuesType> list = new List<KExamQuesType>();
            if (QuesTypeId != null && QuesTypeId != "")
                list = _IKExamQuesTypeBll.FindListById(Guid.Parse(QuesTypeId));
            else
                list = _IKExamQuesTypeBll.FindListByKeyWords(ref jqgridparam, keywords);


            var JsonData = list.Select(entity => new
            {
                id=entity.QuesTypeId,
                text=entity.QuesTypeName
            });
            return Content(JsonHelper.ToJson(JsonData));


        }


        /// <summary>
        /// Excel表格的批量上传题目
        /// </summary>
        /// <param name="Filedata"></param>
        /// <returns></returns>
        public ActionResult UploadExcel(HttpPostedFileBase Filedata)
        {
            string error = "";
            if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
            {
                return HttpNotFound();
            }

            var FileName = Path.GetFileName(Filedata.FileName);

            // The extension check ignores case, so .xls, .XLS and .Xlsx all pass. Any other
            // extension returns a null result.
            var uploadExtension = (Path.GetExtension(FileName) ?? "").ToUpper();
            if (uploadExtension != ".XLS" && uploadExtension != ".XLSX")
                return null;

            //文件保存目录路径
            var guid = string.Format("~/Resource/UploadFile/KExamQuestion/{0}", System.Guid.NewGuid().ToString() + Path.GetExtension(FileName));

            var serverPath = Server.MapPath(guid);
            Directory.CreateDirectory(Path.GetDirectoryName(serverPath));
  
            if (!System.IO.File.Exists(serverPath))
            {
                Filedata.SaveAs(serverPath);
                try
                {
                    
                }
                catch (System.Exception ex)
                {
                    error = ex.Message;
                }
            }

            //将Excel文件读取出来
            IWorkbook workbook;
            // The workbook class depends on the extension: HSSF for the older .xls format and XSSF
            // for .xlsx. The stream is closed when the using block ends, after NPOI has read it.
            using (FileStream fsRead = new FileStream(serverPath, FileMode.Open))
            {
                if (Path.GetExtension(serverPath).ToUpper() == ".XLS")
                {
                    workbook = new HSSFWorkbook(fsRead);
                }
                else if (Path.GetExtension(serverPath).ToUpper() == ".XLSX")
                {
                    workbook = new XSSFWorkbook(fsRead);
                }
                else
                    return null;
            }
            // Only the first sheet is imported; any other sheets are ignored.
            ISheet sheet = workbook.GetSheetAt(0);


            //检测Excel文件内容的合法性
            var error_num = CheckEcxelLegal(sheet);
            if (error_num.Count() == 0)
            {
                var itor = sheet.GetRowEnumerator();  


                var rowNum = 0;  //记录一共录入了多少条
                while (itor.MoveNext())
                {
                    IRow record = itor.Current as IRow;

                    // Row index 0 is taken to be the header and is skipped. Data starts at the
                    // second spreadsheet row.
                    if (record.RowNum == 0)  //标题行
                        continue;




                    //指定空单元格的处理方式。用该枚举来定义处理空白或不存在的单元格时，是需要创建一个空单元格对象赋值，还是设置为null(有些情况下不创建能够减少代码)。   
                    MissingCellPolicy missingCellPolicy = MissingCellPolicy.RETURN_BLANK_AS_NULL;
                    try
                    {
                         // Column layout: 0 title, 1 stem, 2 answer, 3 analysis, 4 option count, 5
                         // class id, 6 type id as text, 7 difficulty, 8 score and 9 public flag.
                         // Columns 4, 5, 7 and 9 are read as numbers, so a text cell there throws
                         // and stops the import.
                         _IKExamQuestionBll.Save(new KExamQuestion
                        {
                            Title = GetCellValueAsString(record.GetCell(0, missingCellPolicy)), //题目
                            QuestionContent = GetCellValueAsString(record.GetCell(1, missingCellPolicy)),//题干
                            Answer = GetCellValueAsString(record.GetCell(2, missingCellPolicy)),//答案
                            QuestionAnalysis = GetCellValueAsString(record.GetCell(3, missingCellPolicy)),//解析
                            OptionNum = Convert.ToInt32(record.GetCell(4, missingCellPolicy).NumericCellValue),//备选答案数量

                            QuesClassId = _IKExamQuesClassBll.FindEntityByGet(Convert.ToInt32(record.GetCell(5, missingCellPolicy).NumericCellValue)),//试卷类型
                            QuesTypeId = _IKExamQuesTypeBll.FindEntityByGet(GetCellValueAsString(record.GetCell(6, missingCellPolicy))), //题目类型
                            Difficulty = Convert.ToInt32(record.GetCell(7, missingCellPolicy).NumericCellValue),//难度系数
                            QuestionScore = Convert.ToSingle(record.GetCell(8, missingCellPolicy) == null ? 0 : record.GetCell(8, missingCellPolicy).NumericCellValue),//题目所占分数
                            isPublic = Convert.ToBoolean(record.GetCell(9, missingCellPolicy).NumericCellValue),//是否公开

                            OrderId = 1,//试题默认排序为1 
                            IsRnd = true,//默认题目选择项是随机的
                            CreateTime = DateTime.Now,//时间
                            IsTemp = false,
                            IsChecked = true,
                            IsValid = true,
                            DelFlag = false,
                            OrderNo = 1,
                            IsFlowEnd = false

                        });
                    }
                    catch (System.Exception ex)
                    {
                        // Each row is saved as it is read, so if a save fails partway through, the
                        // rows already saved stay stored and only the error text comes back.
                        return Content("上传失败，请联系管理员 " + ex.Message);
                    }

                    // rowNum counts rows visited, including the header, and stops once it passes
                    // LastRowNum, the zero-based index of the last row.
                    if (++rowNum > sheet.LastRowNum)
                        break;

                }

                // The reported count is LastRowNum. For a header plus 20 questions with no gaps,
                // that is 20.
                return Content("上传成功！" + sheet.LastRowNum + "道题目已经入库");
            }
            else
            {
                var error_line = "";
                foreach (var i in error_num)
                {
                    // Bad rows are listed as one-based spreadsheet row numbers separated by
                    // spaces, such as "3 7 ".
                    error_line = error_line + i + " ";
                }

                return Content("上传失败！Excel内容有问题, 有错误的行号为：" + error_line + "。请根据上传规则认真检查修改后重新上传。".ToString());

            }



        }
        /// <summary>
        /// 判断传入的Excel表格是否存在空格栏
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private bool IsNullCell(ICell cell)
        {
            // A cell counts as empty when it is missing, blank, or a text cell holding only
            // whitespace. A numeric 0 is not empty.
            if (cell == null)
            {
                return true;
            }
            else
                return cell.CellType == CellType.Blank || (cell.CellType == CellType.String && string.IsNullOrWhiteSpace(cell.StringCellValue));

        }


        /// <summary>
        /// 检测Excel地址是否完整
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns>错误的行数</returns>
        private List<int> CheckEcxelLegal(ISheet sheet)
        {
            // Returns the one-based numbers of rows that miss a required cell; an empty list means
            // the sheet can be imported.
            var error_row = new List<int>();
            var itor = sheet.GetRowEnumerator();

            var rowNum = 0;  //记录一共录入了多少条

            // The header row is checked as well, so its required columns must also contain text.
            while (itor.MoveNext())
            {
                IRow record = itor.Current as IRow;
                //指定空单元格的处理方式。用该枚举来定义处理空白或不存在的单元格时，是需要创建一个空单元格对象赋值，还是设置为null(有些情况下不创建能够减少代码)。   
                MissingCellPolicy missingCellPolicy = MissingCellPolicy.RETURN_BLANK_AS_NULL;
                try
                {
                    // Columns 3 (analysis) and 8 (score) may be left empty. Every other column
                    // from 0 to 9 must have a value.
                    if (IsNullCell(record.GetCell(0, missingCellPolicy)) || IsNullCell(record.GetCell(1, missingCellPolicy)) || IsNullCell(record.GetCell(2, missingCellPolicy)) || IsNullCell(record.GetCell(4, missingCellPolicy)) || IsNullCell(record.GetCell(5, missingCellPolicy)) || IsNullCell(record.GetCell(6, missingCellPolicy)) || IsNullCell(record.GetCell(7, missingCellPolicy)) || IsNullCell(record.GetCell(9, missingCellPolicy)))
                    {
                        error_row.Add(record.RowNum + 1);
                    }
                }
                catch (System.Exception)
                {

                }
                if (++rowNum > sheet.LastRowNum)
                    break;

            }

            return error_row;
        }




        /// <summary>
        /// Cells are turned into text for the string columns.
        /// </summary>
        private string GetCellValueAsString(ICell cell)
        {
            if (cell == null)
                return "";
            // Only blank, string and numeric cells have values here; formula, boolean and error
            // cells all come back as an empty string.
            switch (cell.CellType)
            {

                case CellType.Blank:
                    return ""; // 空cell就返回空字串
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    // Numbers are converted to Int32 before formatting, so 12.0 becomes "12", and
                    // Convert rounds half to even, so 2.5 becomes "2" and 3.5 becomes "4". This is
                    // how a numeric type id in column 6 reaches FindEntityByGet as text.
                    return Convert.ToInt32(cell.NumericCellValue).ToString();
            }
            return "";
        }
        #endregion


        #region 组卷试题及分析界面
        /// <summary>
        /// 组卷界面
        /// </summary>
        /// <returns></returns>
        public ActionResult ManualMake()
        {
            // These four actions only return the view named after the action, with no model. Their
            // data comes from the JSON actions above.
            return View();
        }

        /// <summary>
        /// 随机组卷界面
        /// </summary>
        /// <returns></returns>
        public ActionResult RntMake()
        {
            return View();
        }

        /// <summary>
        /// 批量上传试题界面
        /// </summary>
        /// <returns></returns>
        public ActionResult BulkUpload()
        {
            return View();
        }

        /// <summary>
        /// 试题分析界面
        /// </summary>
        /// <returns></returns>
        public ActionResult QuesAnalyze()
        {
            return View();
        }
        #endregion


    }
}
