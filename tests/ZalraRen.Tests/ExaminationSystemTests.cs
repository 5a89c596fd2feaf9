/*
 * Drives the examination and study module of the running web app over HTTP, mostly as the admin
 * session from Web.Admin(), and checks the JSON and pages it returns. The tests cover question
 * classes and banks, questions added by hand or imported from Excel, papers composed from
 * questions and given markers, online exams scored, answers marked and analysed, study materials
 * with favourites and history, and leaders' anniversaries. The helpers build on each other:
 * Question makes one question, ComposedPaper makes two and a finished paper holding them, and
 * SubmittedCard enrols the admin on that paper and submits answers. Records are found again by
 * their unique-looking title through a keyword search, so a test depends on its names not matching
 * records left by other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    public class ExaminationSystemTests
    {
        /// <summary>
        /// Route prefix shared by every controller call below.
        /// </summary>
        const string E = "/ExaminationSystem/";
        /// <summary>
        /// Ids of records that must already exist in the database: the admin user, the user wfdept,
        /// the root question bank, the bank whose name QuestionBankImportsExcelAndPicksAtRandom
        /// expects to be 党章党规, and a study material that can be previewed as a PDF.
        /// </summary>
        const string Admin = "00000000-0000-0000-0000-000000000001";
        const string Dept = "05000000-0000-0000-0000-000000000301"; // wfdept
        const string QuesTypeRoot = "09000000-0000-0000-0000-000000000001";
        const string QuesTypeDzdg = "09000000-0000-0000-0000-000000000002";
        const string SampleStudy = "09000000-0000-0000-0000-000000000201";

        /// <summary>A new question; its id.</summary>
        static string Question(Web w, string title, string quesClassId, string answer)
        {
            // An empty KeyValue asks SubmitForm to create a record; an id asks it to update that
            // record, as the tests below do when they edit.
            Assert.True((bool)w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", "", "Title", title, "Answer", answer, "QuestionScore", "5",
                "OptionNum", "2", "QuesClassId", quesClassId, "QuesTypeId", QuesTypeDzdg)["Success"]);
            // The new id is not in the reply, so the question is found again by its title and the
            // first match is taken; a title shared with another question could return the wrong
            // id.
            return (string)Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", title)[0]["QuestionId"];
        }

        /// <summary>A paper of 30 minutes with one part of two questions of 5 points (a true/false and a single choice), composed.</summary>
        static string[] ComposedPaper(Web w, string name)
        {
            // Class "2" is answered 对/错 and class "3" is answered with a letter, matching the
            // class ids that AnOnlineExamScoresTheObjectiveAnswers reads back as 2 and 3.
            var q1 = Question(w, name + "-判断", "2", "对");
            var q2 = Question(w, name + "-单选", "3", "A");
            // ExamScore 10 equals the one part's two questions at 5 points each. TimeLimitBegin is
            // asserted later as the card's StartTime "2024/01/01 00:00:00", and the far end date
            // keeps the paper open.
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name, "ExamTimeLimit", "30", "ExamScore", "10",
                "TimeLimitBegin", "2024-01-01", "TimeLimitEnd", "2099-01-01", "PaperTypeId", "2", "QuesTypeId", QuesTypeDzdg)["Success"]);
            var paper = (string)Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", name)[0]["PaperId"];
            // The part asks for 2 questions; finishMakePaper only succeeds once exactly that many
            // are attached.
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/SubmitForm", "KeyValue", "", "PaperId", paper, "PaperAndQuesName", "一、客观题", "Nums", "2", "PerScore", "5")["Success"]);
            var part = (string)Rows(w, E + "KExamPaperAndQues/ListJsonForGrid", "PaperId", paper)[0]["PaperAndQuesId"];
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q1 + "," + q2, "Type", "")["Success"]);
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", paper)["Success"]);
            // Callers index this array: p[0] paper, p[1] part, p[2] the true/false question, p[3]
            // the single choice question.
            return new[] { paper, part, q1, q2 };
        }

        /// <summary>The admin's answer card of the paper, submitted with the true/false right and the single choice wrong.</summary>
        static string SubmittedCard(Web w, string[] p)
        {
            // Enrolling a student creates an unsubmitted answer card for the paper.
            Assert.True((bool)w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", p[0], "StudentIds", Admin)["Success"]);
            // Sorting by TestCardID descending and taking the first card of this paper picks one
            // card when several exist.
            var card = (string)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false", "sidx", "TestCardID", "sord", "desc").First(r => (string)r["PaperId"] == p[0])["TestCardID"];
            // Answer keys are "questionId-classId". 对 matches q1's answer and B misses q2's answer
            // A, so only q1's 5 points count, which the next line checks.
            var m = w.Json(E + "KExamTestCard/SubmitAnswers", "AnswerJson", "{\"" + p[2] + "-2\":\"对\",\"" + p[3] + "-3\":\"B\"}", "PaperId", p[0], "TestCardID", card);
            Assert.Contains("您客观题总分约为：5", (string)m["Message"]);
            return card;
        }

        /// <summary>
        /// Posts a file as the multipart field "Filedata" and returns the raw reply text.
        /// </summary>
        static string Upload(string path, string fileName, byte[] content)
        {
            using (var http = new HttpClient { BaseAddress = new Uri(Web.BaseUrl) })
            using (var form = new MultipartFormDataContent())
            {
                // A separate signed-in admin session supplies the cookies, since HttpClient has
                // none of its own; without them the upload would not run as a signed-in user.
                var w = Web.Admin();
                http.DefaultRequestHeaders.Add("Cookie", w.Cookies.GetCookieHeader(new Uri(Web.BaseUrl)));
                form.Add(new ByteArrayContent(content), "Filedata", fileName);
                // Blocks on .Result because the tests are synchronous.
                return http.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Builds an Excel sheet in the column layout UploadExcel reads: a header row and two
        /// question rows titled title-1 and title-2.
        /// </summary>
        static byte[] Workbook(IWorkbook book, string title, bool withAnswers)
        {
            var sheet = book.CreateSheet("题目");
            var head = sheet.CreateRow(0);
            string[] heads = { "题目", "题干", "答案", "解析", "备选答案数量", "题型", "题库", "难度", "分值", "是否公开" };
            for (int i = 0; i < heads.Length; i++) head.CreateCell(i).SetCellValue(heads[i]);
            for (int r = 1; r <= 2; r++)
            {
                var row = sheet.CreateRow(r);
                row.CreateCell(0).SetCellValue(title + "-" + r);
                row.CreateCell(1).SetCellValue("题干" + r);
                // Leaving the answer cell out makes both data rows invalid; they are rows 2 and 3
                // in the sheet's one-based numbering, as the import reply reports.
                if (withAnswers) row.CreateCell(2).SetCellValue("A");
                row.CreateCell(4).SetCellValue(4);
                // Class 3 makes every imported question a single choice question, checked as 单选题
                // after the import.
                row.CreateCell(5).SetCellValue(3);
                // The bank id is written as text, and the import then files the questions under
                // QuesTypeDzdg, where the grid search looks for them.
                row.CreateCell(6).SetCellValue(QuesTypeDzdg);
                row.CreateCell(7).SetCellValue(2);
                row.CreateCell(8).SetCellValue(5);
                row.CreateCell(9).SetCellValue(1);
            }
            var ms = new MemoryStream();
            book.Write(ms);
            return ms.ToArray();
        }

        [Fact]
        public void QuestionClassesAndTypesAreTrees()
        {
            var w = Web.Admin();
            string name = "分类" + U();
            Assert.Contains("题目分类", w.Page(E + "KExamQuesClass/Index"));
            // ParentId "1" puts the class directly under the root, so the tree grid reports it at
            // level 1.
            Assert.True((bool)w.Json(E + "KExamQuesClass/SubmitForm", "KeyValue", "", "QuesClassName", name, "ParentId", "1", "OrderNo", "9")["Success"]);
            var row = Rows(w, E + "KExamQuesClass/ListJsonForGrid", "quesClassId", "1", "keywords", name).Single();
            string id = (string)row["QuesClassId"];
            var grid = JObject.Parse(w.Post(E + "KExamQuesClass/TreeGridListJson", "quesClassId", "1"))["rows"];
            Assert.Equal(1, (int)grid.Single(r => (string)r["QuesClassId"] == id)["level"]);
            // TreeJson nests children under their parent node; exactly one child of node "1" must
            // carry the new name.
            Assert.Equal(1, (int)w.Json(E + "KExamQuesClass/TreeJson").Single(r => (string)r["id"] == "1")["ChildNodes"].Count(c => (string)c["text"] == name));
            Assert.True((bool)w.Json(E + "KExamQuesClass/SubmitForm", "KeyValue", id, "QuesClassName", name + "改", "ParentId", "1")["Success"]);
            Assert.Equal(name + "改", (string)w.Json(E + "KExamQuesClass/EntityJson", "KeyValue", id)["QuesClassName"]);
            Assert.Equal("删除成功。", (string)w.Json(E + "KExamQuesClass/Delete", "KeyValues", id)["Message"]);

            string type = "题库" + U();
            Assert.True((bool)w.Json(E + "KExamQuesType/SubmitForm", "KeyValue", "", "QuesTypeName", type, "ParentId", QuesTypeRoot)["Success"]);
            string typeId = (string)Rows(w, E + "KExamQuesType/ListJsonForGrid", "quesTypeId", QuesTypeRoot, "keywords", type).Single()["QuesTypeId"];
            Assert.Equal("全部题库", (string)w.Json(E + "KExamQuesType/EntityJson", "KeyValue", typeId)["ParentName"]);
            Assert.Contains(typeId, w.Post(E + "KExamQuesType/TreeGridListJson", "quesTypeId", QuesTypeRoot));
            // With no root id the tree grid returns an empty body, not an empty JSON list.
            Assert.Equal("", w.Post(E + "KExamQuesType/TreeGridListJson", "quesTypeId", ""));
            w.Json(E + "KExamQuesType/Delete", "KeyValues", typeId);
            Assert.Empty(Rows(w, E + "KExamQuesType/ListJsonForGrid", "quesTypeId", QuesTypeRoot, "keywords", type));
        }

        [Fact]
        public void QuestionBankImportsExcelAndPicksAtRandom()
        {
            var w = Web.Admin();
            string t = "题" + U();
            var id = Question(w, t, "3", "A");
            Assert.Equal("党章党规", (string)w.Json(E + "KExamQuestion/EntityJson", "KeyValue", id)["QuesTypeName"]);
            // Editing by KeyValue changes the answer from A to B; the update is read back through
            // EntityJson.
            Assert.True((bool)w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", id, "Title", t + "改", "Answer", "B", "QuesClassId", "3")["Success"]);
            Assert.Equal("B", (string)w.Json(E + "KExamQuestion/EntityJson", "KeyValue", id)["Answer"]);
            w.Json(E + "KExamQuestion/Delete", "KeyValues", id);
            Assert.Empty(Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", t));

            Assert.Contains("批量上传试题", w.Page(E + "KExamQuestion/BulkUpload"));
            string x = "导入" + U();
            // The .xls and .xlsx formats are imported alike; each sheet adds its two questions.
            Assert.Equal("上传成功！2道题目已经入库", Upload(E + "KExamQuestion/UploadExcel", "q.xls", Workbook(new HSSFWorkbook(), x + "a", true)));
            Assert.Equal("上传成功！2道题目已经入库", Upload(E + "KExamQuestion/UploadExcel", "q.xlsx", Workbook(new XSSFWorkbook(), x + "b", true)));
            // A sheet whose rows lack answers is refused, and the count of 4 below shows that none
            // of its rows were stored.
            Assert.Contains("有错误的行号为：2 3", Upload(E + "KExamQuestion/UploadExcel", "bad.xlsx", Workbook(new XSSFWorkbook(), x + "c", false)));
            var rows = Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", x, "QuesTypeId", QuesTypeDzdg);
            // Four questions: two from the .xls and two from the .xlsx sheet, both titled with
            // prefix x.
            Assert.Equal(4, rows.Count);
            Assert.All(rows, r => Assert.Equal("单选题", (string)r["QuesClassName"]));

            // Asking for 2 random questions from the two whose titles start with x + "a" must
            // return exactly those two, so only the sets are compared, not their order.
            var picked = ((string)w.Json(E + "KExamQuestion/RntQuesId", "keywords", x + "a", "QuesClassId", "3", "Nums", "2")["QuesIds"]).Split(',');
            Assert.Equal(rows.Where(r => ((string)r["Title"]).StartsWith(x + "a")).Select(r => (string)r["QuestionId"]).OrderBy(s => s), picked.OrderBy(s => s));
            // The distribution counts every single choice question in the database, hence at least
            // the 4 just imported.
            Assert.Contains(w.Json(E + "KExamQuestion/GetQuesClassDistribution"), s => (string)s["name"] == "单选题" && (int)s["value"] >= 4);
            Assert.Contains("试题分析", w.Page(E + "KExamQuestion/QuesAnalyze"));
        }

        [Fact]
        public void PaperTypesAreATree()
        {
            var w = Web.Admin();
            string name = "试卷类" + U();
            Assert.Contains("试卷分类", w.Page(E + "KExamPaperType/ListTree"));
            // Created under type "2"; searching from root "1" still finds it, and the tree grid
            // puts it at level 2.
            Assert.True((bool)w.Json(E + "KExamPaperType/SubmitForm", "KeyValue", "", "PaperTypeName", name, "ParentId", "2")["Success"]);
            string id = (string)Rows(w, E + "KExamPaperType/ListJsonForGrid", "paperTypeId", "1", "keywords", name).Single()["PaperTypeId"];
            var grid = JObject.Parse(w.Post(E + "KExamPaperType/TreeGridListJson", "paperTypeId", "1"))["rows"];
            Assert.Equal(2, (int)grid.Single(r => (string)r["PaperTypeId"] == id)["level"]);
            // Listing the new type's own children for 全部试卷 gives nothing, since it has none.
            Assert.Empty(Rows(w, E + "KExamPaperType/ListJsonForGrid", "paperTypeId", id, "keywords", "全部试卷"));
            w.Json(E + "KExamPaperType/Delete", "KeyValues", id);
            Assert.DoesNotContain("\"PaperTypeId\":" + id + ",", w.Post(E + "KExamPaperType/TreeGridListJson", "paperTypeId", "1"));
        }

        [Fact]
        public void APaperIsComposedFromQuestionsAndGetsMarkers()
        {
            var w = Web.Admin();
            string name = "试卷" + U();
            var q1 = Question(w, name + "-1", "2", "对");
            var q2 = Question(w, name + "-2", "5", "要点");
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name, "ExamTimeLimit", "30", "ExamScore", "10", "PaperTypeId", "2", "QuesTypeId", QuesTypeDzdg)["Success"]);
            var paper = (string)Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", name, "PaperTypeId", "2").Single()["PaperId"];
            // Adding the same marker twice is refused with a message instead of creating a
            // duplicate.
            Assert.Equal("添加阅卷人员成功。", (string)w.Json(E + "KExamPaper/AddTeacherIdsToPaper", "KeyValue", paper, "TeacherIds", Admin)["Message"]);
            Assert.Equal("请勿重复添加已有人员", (string)w.Json(E + "KExamPaper/AddTeacherIdsToPaper", "KeyValue", paper, "TeacherIds", Admin)["Message"]);
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitTeacherIds", "KeyValue", paper, "TeacherIds", Admin)["Success"]);

            w.Json(E + "KExamPaperAndQues/SubmitForm", "KeyValue", "", "PaperId", paper, "PaperAndQuesName", "一", "Nums", "2", "PerScore", "5");
            var part = (string)Rows(w, E + "KExamPaperAndQues/ListJsonForGrid", "PaperId", paper).Single()["PaperAndQuesId"];
            // An empty id list is refused before anything is stored.
            Assert.Equal("您没有选择任何题目", (string)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", "")["Message"]);
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q1)["Success"]);
            // With one of the two required questions attached, finishing the paper is refused and
            // the reply names both counts.
            Assert.Contains("应出题2,实出题1", (string)w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", paper)["Message"]);
            // A question already in the part is refused and named in the reply.
            Assert.Contains("重复的题号为：" + q1, (string)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q1)["Message"]);
            w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q2);
            // "1" is not the id of a question, so the whole submission fails.
            Assert.StartsWith("提交失败", (string)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", "1")["Message"]);
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/RemoveQuesFromIds", "PaperAndQuesId", part, "QuesId", q2)["Success"]);
            // After removing q2 the part's comma-separated list holds only q1; q2 is then added
            // back so the paper can be finished.
            Assert.Equal(q1, (string)w.Json(E + "KExamPaperAndQues/EntityJson", "KeyValue", part)["QuesIds"]);
            w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q2);
            var info = w.Json(E + "KExamPaperAndQues/getMakePaperInfo", "PaperId", paper);
            // Two questions at 5 points each make 10.
            Assert.Equal(10.0, (double)info["sumAllScore"]);
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", paper)["Success"]);
            // A finished paper has Verify set to 1.
            Assert.Equal(1, (int)w.Json(E + "KExamPaper/EntityJson", "KeyValue", paper)["Verify"]);
            Assert.Contains("手工试卷", w.Page(E + "KExamPaper/ManualPaper"));
            Assert.Contains("考试成绩分析", w.Page(E + "KExamPaper/PaperListForAnalyze"));
        }

        [Fact]
        public void AnOnlineExamScoresTheObjectiveAnswers()
        {
            var w = Web.Admin();
            var p = ComposedPaper(w, "考试" + U());
            Assert.True((bool)w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", p[0], "StudentIds", Admin)["Success"]);
            var card = (string)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false", "sidx", "TestCardID", "sord", "desc").Single(r => (string)r["PaperId"] == p[0])["TestCardID"];
            // 30 minutes of ExamTimeLimit gives 1800 seconds left on an untouched card.
            Assert.Equal(1800, (int)w.Json(E + "KExamTestCard/PaperInfo", "PaperId", p[0], "TestCardID", card)["timeleft"]);
            var parts = w.Json(E + "KExamTestCard/PaperAndQuesInfo", "PaperId", p[0]);
            // The part lists its questions in the order they were submitted: true/false first,
            // then single choice.
            Assert.Equal(p[2] + "," + p[3], (string)parts[0]["ques_ids"]);
            Assert.Equal(new[] { 2, 3 }, w.Json(E + "KExamTestCard/QuestionInfo", "QuesIds", (string)parts[0]["ques_ids"]).Select(q => (int)q["class_id"]));
            Assert.Contains("在线考试", w.Page(E + "KExamTestCard/StartExam?PaperId=" + p[0] + "&TestCardID=" + card));

            // A temporary save stores 错 for q1 without submitting the card.
            w.Json(E + "KExamTestCard/SubmitForTemp", "AnswerJson", "{\"" + p[2] + "-2\":\"错\"}", "PaperId", p[0], "TestCardID", card, "usedTime", "10");
            var saved = w.Json(E + "KExamTestCard/PerQuestAnswer", "TestCardID", card, "PaperId", p[0]).Single();
            Assert.Equal("错", (string)saved["submitanswer"]);
            // scoreForQ is the question's own score of 5, even though the saved answer is wrong.
            Assert.Equal(5, (int)saved["scoreForQ"]);
            // The final answers replace the temporary one: 对 is right and B is wrong, giving 5.
            var m = w.Json(E + "KExamTestCard/SubmitAnswers", "AnswerJson", "{\"" + p[2] + "-2\":\"对\",\"" + p[3] + "-3\":\"B\"}", "PaperId", p[0], "TestCardID", card);
            Assert.Contains("您客观题总分约为：5，", (string)m["Message"]);
            // A card already submitted cannot be submitted again, so the second set of answers is
            // refused.
            Assert.False((bool)w.Json(E + "KExamTestCard/SubmitAnswers", "AnswerJson", "{\"" + p[2] + "-2\":\"错\",\"" + p[3] + "-3\":\"B\"}", "PaperId", p[0], "TestCardID", card)["Success"]);
            Assert.Equal(5.0, (double)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "true", "sidx", "TestCardID", "sord", "desc").Single(r => (string)r["TestCardID"] == card)["Score"]);
            // One answer item per question on the paper.
            Assert.Equal(2, Rows(w, E + "KExamTestAnswerItem/ListJsonForGrid", "TestCardID", card).Count);
            Assert.Contains("我的考试", w.Page(E + "KExamTestCard/AnsweredTCList"));
            Assert.Contains("试卷信息", w.Page(E + "KExamTestCard/ViewExamPaper?PaperId=" + p[0]));
        }

        [Fact]
        public void ANewPaperIsListedAmongTheManualPapersUnderItsTitle()
        {
            var w = Web.Admin();
            string name = "手工卷" + U();
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name, "ExamTimeLimit", "30", "PaperTypeId", "2", "QuesTypeId", QuesTypeDzdg)["Success"]);
            // MakeMethord "1" lists manual papers, which include one saved without any questions.
            Assert.Contains(w.Json(E + "KExamPaper/ManualPaperList", "MakeMethord", "1"), r => (string)r["PaperName"] == name);
            // A paper without PaperTypeId or QuesTypeId is still accepted and listed.
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name + "无类", "ExamTimeLimit", "30")["Success"]);
            Assert.Single(Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", name + "无类"));
        }

        [Fact]
        public void AfterATemporarySaveTheExamLeavesTheRestOfItsTime()
        {
            var w = Web.Admin();
            var p = ComposedPaper(w, "暂存" + U());
            w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", p[0], "StudentIds", Admin);
            var card = (string)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false", "sidx", "TestCardID", "sord", "desc").First(r => (string)r["PaperId"] == p[0])["TestCardID"];
            // usedTime counts minutes: 5 minutes used leaves 1800 - 5 × 60 = 1500 seconds.
            w.Json(E + "KExamTestCard/SubmitForTemp", "AnswerJson", "{\"" + p[2] + "-2\":\"对\"}", "PaperId", p[0], "TestCardID", card, "usedTime", "5");
            Assert.Equal(1500, (int)w.Json(E + "KExamTestCard/PaperInfo", "PaperId", p[0], "TestCardID", card)["timeleft"]);
        }

        [Fact]
        public void MarkersScoreTheAnswersAndScoresAreAnalysed()
        {
            var w = Web.Admin();
            string name = "阅卷" + U();
            var p = ComposedPaper(w, name);
            // Making the admin a marker of the paper lets the submitted card appear in the admin's
            // marking list.
            w.Json(E + "KExamPaper/SubmitTeacherIds", "KeyValue", p[0], "TeacherIds", Admin);
            var card = SubmittedCard(w, p);
            Assert.Contains(Rows(w, E + "KExamTestCard/ListJsonForMarkExam", "sidx", "TestCardID", "sord", "desc"), r => (string)r["TestCardID"] == card);
            var items = w.Json(E + "KExamTestCard/GetMarkExamAllInfo", "PaperId", p[0], "TestCardID", card)["paperAndQuestions"][0]["allquestions"];
            // The single choice question was answered B against A, so it is marked wrong.
            var wrong = items.Single(q => (string)q["quizid"] == p[3]);
            Assert.False((bool)wrong["stundentisright"]);
            // Giving 3 of the wrong question's 5 points is accepted for that answer item.
            Assert.Equal("已批阅此题", (string)w.Json(E + "KExamTestCard/ChangeMarkScore", "TestAnswerItemId", (string)wrong["itemid"], "getScore", "3")["result"]);
            // Finishing the marking removes the card from the list of cards awaiting marking.
            Assert.True((bool)w.Json(E + "KExamTestCard/MarkPaperFinish", "TestCardID", card));
            Assert.DoesNotContain(Rows(w, E + "KExamTestCard/ListJsonForMarkExam", "sidx", "TestCardID", "sord", "desc"), r => (string)r["TestCardID"] == card);

            var a = w.Json(E + "KExamTestCard/AnalysisPaper", "paperID", p[0], "TestCardId", card);
            // 5 for the right true/false plus 3 given by hand makes 8. RightRatio counts one of
            // two answers right, hence 50%, and the only marked card ranks first.
            Assert.Equal(8.0, (double)a["Score"]);
            Assert.Equal("50%", (string)a["RightRatio"]);
            Assert.Equal("1", (string)a["Rank"]);
            var dep = w.Json(E + "KExamPaper/GetDepScoreAnalysisIndex", "PaperID", p[0]);
            // The department average for the paper is the one score so far, 8.
            Assert.Equal(new[] { "8" }, dep["avgs"].Select(v => (string)v));
            Assert.Equal("2024/01/01 00:00:00", (string)Rows(w, E + "KExamTestCard/ListJsonForGridBykeywordSearch", "testtittle", name).Single(r => (string)r["TestCardID"] == card)["StartTime"]);
            // These figures cover every card in the database, so only broad ranges are checked.
            double ratio = (double)w.Json(E + "KExamTestAnswerItem/CorrectAnswerRatioAnalysis");
            Assert.InRange(ratio, 1, 99);
            Assert.InRange((double)w.Json(E + "KExamTestCard/AverageScoreAnalysis"), 0.1, 1000);
            Assert.Equal(6, w.Json(E + "KExamTestCard/GetPersonalAnalysisIndex")["stulist1"].Count());

            // wfdept's card leaves the single choice unanswered and is marked 99: admin's own analysis keeps admin's best
            w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", p[0], "StudentIds", Dept);
            // A second session signed in as wfdept answers its own card; the admin session then
            // marks it.
            var dept = new Web();
            dept.Json("/HomeSysModule/SubmitSignin", "UserName", "wfdept", "PassWord", "admin");
            var other = (string)Rows(dept, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false").First(r => (string)r["PaperId"] == p[0])["TestCardID"];
            dept.Json(E + "KExamTestCard/SubmitAnswers", "AnswerJson", "{\"" + p[2] + "-2\":\"对\"}", "PaperId", p[0], "TestCardID", other);
            var left = w.Json(E + "KExamTestCard/GetMarkExamAllInfo", "PaperId", p[0], "TestCardID", other)["paperAndQuestions"][0]["allquestions"];
            // The unanswered single choice still has an item, with a null student answer.
            Assert.Equal(JTokenType.Null, left.Single(q => (string)q["quizid"] == p[3])["studentanswer"].Type);
            // 99 is far above the question's 5 points and is still stored, making this card's
            // score higher than the admin's.
            w.Json(E + "KExamTestCard/ChangeMarkScore", "TestAnswerItemId", (string)left.Single(q => (string)q["quizid"] == p[2])["itemid"], "getScore", "99");
            var best = Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "true").Max(r => (double)r["Score"]);
            // The third entry of stulist1 must equal the highest score among the submitted cards
            // in the admin's list; the 99 given to wfdept's card does not raise it.
            Assert.Equal(best, double.Parse((string)w.Json(E + "KExamTestCard/GetPersonalAnalysisIndex")["stulist1"][2]));
            // These pages are only requested; their content is not checked.
            foreach (var page in new[] { "MarkList", "MarkExam", "ScoreList", "PersonalScoreList", "PersonalAnalyze", "ViewExam", "ViewAnsweredPaper", "AllAnsweredTCList" })
                w.Page(E + "KExamTestCard/" + page);
        }

        [Fact]
        public void StudyMaterialsAreViewedCountedAndPreviewedAsPdf()
        {
            var w = Web.Admin();
            // EntityJson with no key returns a fresh KStudyOID for a material not yet saved.
            string oid = (string)w.Json(E + "KStudy/EntityJson", "KeyValue", "")["KStudyOID"];
            // Saving through SubmitFormForAdd without an uploaded file is refused.
            Assert.Equal("请上传学习材料", (string)w.Json(E + "KStudy/SubmitFormForAdd", "KeyValue", oid, "StudyName", "x")["Message"]);
            string name = "材料" + U();
            Assert.True((bool)w.Json(E + "KStudy/SubmitForm", "KeyValue", "", "StudyName", name, "StudyType", "2", "FileType", "2")["Success"]);
            // StudyType "2" is the column named 典型案例.
            var row = Rows(w, E + "KStudy/ListJsonForGridMultiSearch", "keywords", name, "StudyType", "2", "FileType", "2").Single();
            Assert.Equal("典型案例", (string)row["StudyTypeName"]);
            string id = (string)row["id"];
            // Each AddStudyPV adds one view, so two calls give a PV of 2.
            w.Json(E + "KStudy/AddStudyPV", "StudyID", id);
            Assert.True((bool)w.Json(E + "KStudy/AddStudyPV", "StudyID", id)["Success"]);
            Assert.Equal(2, (int)w.Json(E + "KStudy/StudyInfoInit", "StudyID", id)["PV"]);
            // A material saved without a file has nothing to play or convert.
            Assert.Equal("未找到附件", (string)w.Json(E + "KStudy/GetVideoSource", "Entity", id)["Message"]);
            Assert.Equal("未找到附件", (string)w.Json(E + "KStudy/PreviewConvertPdf", "Entity", id)["Message"]);
            Assert.Contains(Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "1", "keywords", name), r => (string)r["id"] == id);

            // The seeded material has a file; converting it returns the PDF's path relative to the
            // page, and the PDF is then served under /Upload.
            var pdf = w.Json(E + "KStudy/PreviewConvertPdf", "Entity", SampleStudy);
            Assert.Equal("../../Upload/KStudy/ConvertPDF/sample.pdf", (string)pdf["Message"]);
            Assert.StartsWith("%PDF", w.Page("/Upload/KStudy/ConvertPDF/sample.pdf"));
            Assert.Contains("学习材料", w.Page(E + "KStudy/PDFDetail?StudyID=" + SampleStudy));
            // These pages are only requested; their content is not checked.
            foreach (var page in new[] { "Add", "HomeList", "VideoDetail", "Mail" }) w.Page(E + "KStudy/" + page);
            Assert.Equal("删除成功。", (string)w.Json(E + "KStudy/Delete", "KeyValues", id)["Message"]);
            // After deleting, the existence check answers "0".
            Assert.Equal("0", w.Post(E + "KStudy/IsStudyExists", "StudyID", id));
        }

        [Fact]
        public void TheIntegrityColumnKeepsItsOwnMaterials()
        {
            var w = Web.Admin();
            // The third entry of NumberRate counts materials; saving one more below must raise it
            // by exactly one.
            int before = (int)w.Json(E + "KStudy/AnalysisMaterialType")["NumberRate"][2];
            string name = "廉洁" + U();
            // Materials saved through the UncrruptedGov forms are listed under BusiType 2 and not
            // under BusiType 1.
            Assert.True((bool)w.Json(E + "KStudy/SubmitFormForUncrruptedGov", "KeyValue", "", "StudyName", name, "StudyType", "3", "Description", "案例正文")["Success"]);
            string id = (string)Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "2", "keywords", name).Single()["id"];
            Assert.Empty(Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "1", "keywords", name));
            Assert.Equal(before + 1, (int)w.Json(E + "KStudy/AnalysisMaterialType")["NumberRate"][2]);
            Assert.True((bool)w.Json(E + "KStudy/SubmitFormForUncrruptedGov", "KeyValue", id, "StudyName", name + "改", "StudyType", "3")["Success"]);
            Assert.Equal(name + "改", (string)w.Json(E + "KStudy/EntityJson", "KeyValue", id)["StudyName"]);
            string oid = Guid.NewGuid().ToString();
            // A material added through SubmitFormForAddUncrruptedGov under a new id has FileType
            // 0.
            Assert.True((bool)w.Json(E + "KStudy/SubmitFormForAddUncrruptedGov", "KeyValue", oid, "StudyName", name + "2")["Success"]);
            Assert.Equal(0, (int)w.Json(E + "KStudy/EntityJson", "KeyValue", oid)["FileType"]);
            Assert.Contains(w.Json(E + "KStudy/AnalysisFileType")["name"], n => (string)n == "图文");
            foreach (var page in new[] { "ListForUncrruptedGov", "AddForUncrruptedGov", "EditForUncrruptedGov?KeyValue=" + id, "HomeListForUncrruptedGov", "HomeListForUncrruptedGov2", "DetailForUncrruptedGov?StudyID=" + id, "AnalysisMaterials" })
                w.Page(E + "KStudy/" + page);
            // Delete takes several ids joined by commas.
            w.Json(E + "KStudy/Delete", "KeyValues", id + "," + oid);
            Assert.Empty(Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "2", "keywords", name));
        }

        [Fact]
        public void FavouritesToggleAndHistoryIsKept()
        {
            var w = Web.Admin();
            string name = "收藏" + U();
            w.Json(E + "KStudy/SubmitForm", "KeyValue", "", "StudyName", name, "StudyType", "1", "FileType", "2");
            string id = (string)Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "1", "keywords", name).Single()["id"];
            // With no StudyID the toggle answers "0" and changes nothing.
            Assert.Equal("0", w.Post(E + "KStudyPreference/SetCollectionForPDF", "StudyID", ""));
            // The first toggle marks the material as a favourite ("1") and records page 3; ILover
            // and the favourite count CV then read 1.
            Assert.Equal("1", w.Post(E + "KStudyPreference/SetCollectionForPDF", "StudyID", id, "CurrentPage", "3"));
            var info = w.Json(E + "KStudy/StudyInfoInit", "StudyID", id);
            Assert.Equal(1, (int)info["ILover"]);
            Assert.Equal(1, (int)info["CV"]);
            Assert.Equal("3", (string)Rows(w, E + "KStudyPreference/ListValidPreferenceForGrid", "preferType", "1", "keywords", name).Single()["Page"]);
            // The second toggle unmarks it ("2"): CV falls to 0 and the favourite leaves the valid
            // list.
            Assert.Equal("2", w.Post(E + "KStudyPreference/SetCollectionForPDF", "StudyID", id));
            Assert.Equal(0, (int)w.Json(E + "KStudy/StudyInfoInit", "StudyID", id)["CV"]);
            Assert.Empty(Rows(w, E + "KStudyPreference/ListValidPreferenceForGrid", "preferType", "1", "keywords", name));
            w.Json(E + "KStudy/AddStudyPV", "StudyID", id);
            // A view is kept as a history preference of type 2 with content 浏览.
            Assert.Equal("浏览", (string)Rows(w, E + "KStudyPreference/ListValidPreferenceForGrid", "preferType", "2", "keywords", name).Single()["PreferContent"]);
            // Both the unmarked favourite and the view are still stored for the material; only the
            // valid list leaves the unmarked favourite out.
            Assert.Equal(2, Rows(w, E + "KStudyPreference/ListJsonForGrid", "Study_FK", id).Count);
            w.Json(E + "KStudy/Delete", "KeyValues", id);
            // Deleting the material also removes its preferences from the valid list.
            Assert.Empty(Rows(w, E + "KStudyPreference/ListValidPreferenceForGrid", "keywords", name));
        }

        [Fact]
        public void LeadersAnniversariesAreKept()
        {
            var w = Web.Admin();
            string name = "领导" + U();
            Assert.True((bool)w.Json(E + "KLeaderBirth/SubmitForm", "KeyValue", "", "Leader", name, "Birthday", "1900-01-02", "DieDate", "1950-01-02", "HeadImg", "<a href=\"/Upload/a.png\">a</a>")["Success"]);
            var row = Rows(w, E + "KLeaderBirth/ListJsonForGrid", "keywords", name).Single();
            // Age runs from Birthday to DieDate: 1900-01-02 to 1950-01-02 is 50 years.
            Assert.Equal(50, (int)row["Age"]);
            Assert.Equal("1900-01-02", (string)row["Birthday"]);
            // Only the href of the submitted link is stored as the head image.
            Assert.Equal("/Upload/a.png", (string)row["HeadImg"]);
            string id = (string)row["PLeaderBirthOID"];
            // An image link that is not png, gif or jpg is refused.
            Assert.Equal("上传失败，上传的文件格式只能是：png gif jpg！", (string)w.Json(E + "KLeaderBirth/SubmitForm", "KeyValue", id, "Leader", name, "HeadImg", "<a href=\"/a.pdf\">a</a>")["Message"]);
            // The text 无 is accepted as a head image.
            Assert.True((bool)w.Json(E + "KLeaderBirth/SubmitForm", "KeyValue", id, "Leader", name, "HeadImg", "无", "LifeIntro", "生平")["Success"]);
            Assert.Equal("生平", (string)w.Json(E + "KLeaderBirth/EntityJson", "KeyValue", id)["LifeIntro"]);
            // The name may appear on the index page or in the self list; the two texts are joined
            // so that either one passes.
            Assert.Contains(name, w.Page(E + "KLeaderBirth/Index") + w.Post(E + "KLeaderBirth/ListSelfJsonForGrid", "keywords", name));
            w.Json(E + "KLeaderBirth/Delete", "KeyValues", id);
            Assert.Empty(Rows(w, E + "KLeaderBirth/ListJsonForGrid", "keywords", name));
        }
    }
}
