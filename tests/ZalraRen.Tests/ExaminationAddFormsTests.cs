/*
 * Drives the exam system's pages over HTTP. The first test is table-driven: for each of four pages
 * it checks the add link, submits two records, finds them in the matching list by suffix, then
 * deletes them. It also checks that six list pages have no add button. The other tests check that
 * a non-numeric question class is refused. They then build a manual paper with two parts, attach
 * one question to each, finish it and assign an examinee.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>The exam pages' 新增 forms, and a manual paper's parts (大题) made from its page.</summary>
    public class ExaminationAddFormsTests
    {
        /// <summary>
        /// E is the prefix of every URL here; QuesTypeDzdg is the question type id given to the
        /// questions and the paper.
        /// </summary>
        const string E = "/ExaminationSystem/", Admin = "00000000-0000-0000-0000-000000000001", QuesTypeDzdg = "09000000-0000-0000-0000-000000000002";

        [Fact]
        public void EachExamPageAddsTwoRecordsFromItsNewForm()
        {
            var w = Web.Admin();
            string u = U();
            var names = new[] { "甲" + u, "乙" + u };
            // page, its 新增 link, the fields as the form sends them ({0}: the name), the list and its arguments, the name and id columns
            var pages = new[]
            {
                new[] { "KExamQuesClass/Index", "Form?fields=QuesClassName,QuesClassCode,ParentId,Enable,OrderNo&ParentId=1", "QuesClassName,{0},QuesClassCode,C,ParentId,1,Enable,true,OrderNo,9",
                    "KExamQuesClass/ListJsonForGrid", "quesClassId,1", "QuesClassName", "QuesClassId" },
                new[] { "KExamQuesType/Index", "Form?fields=QuesTypeName,intro,ParentId,OrderNo,Enable&ParentId=09000000-0000-0000-0000-000000000001", "QuesTypeName,{0},intro,I,ParentId,09000000-0000-0000-0000-000000000001,OrderNo,9,Enable,true",
                    "KExamQuesType/ListJsonForGrid", "quesTypeId,09000000-0000-0000-0000-000000000001", "QuesTypeName", "QuesTypeId" },
                new[] { "KExamPaperType/ListTree", "Form?fields=PaperTypeName,TypeName,OrderId,IsDefault,OrderNo,ParentId,Enable&ParentId=1", "PaperTypeName,{0},TypeName,T,OrderId,9,IsDefault,false,OrderNo,9,ParentId,1,Enable,true",
                    "KExamPaperType/ListJsonForGrid", "paperTypeId,1", "PaperTypeName", "PaperTypeId" },
                new[] { "KExamQuestion/ManualMake", "Form?fields=Title,QuestionContent,QuestionAnalysis,Answer,QuestionScore,OptionNum,OrderId,IsRnd,Difficulty,isPublic,QuesClassId,QuesTypeId",
                    "Title,{0},QuestionContent,,QuestionAnalysis,,Answer,A,QuestionScore,5,OptionNum,2,OrderId,,IsRnd,,Difficulty,1,isPublic,true,QuesClassId,3,QuesTypeId," + QuesTypeDzdg,
                    "KExamQuestion/ListJsonForGrid", "keywords," + u, "Title", "QuestionId" },
            };
            foreach (var p in pages)
            {
                Assert.Contains(p[1], w.Page(E + p[0]));
                string controller = p[0].Split('/')[0];
                foreach (var name in names)
                    Assert.Equal("新增成功。", (string)w.Json(E + controller + "/SubmitForm", new[] { "KeyValue", "" }.Concat(string.Format(p[2], name).Split(',')).ToArray())["Message"]);
                // Lists can hold rows from other runs, so only rows whose name column ends with
                // this run's suffix are kept.
                var mine = Rows(w, E + p[3], p[4].Split(',')).Where(r => ((string)r[p[5]]).EndsWith(u)).ToList();
                // Both sides are sorted, so the list's row order does not matter; the test needs
                // exactly the two names.
                Assert.Equal(names.OrderBy(s => s), mine.Select(r => (string)r[p[5]]).OrderBy(s => s));
                // The records are deleted by their id column so later runs start from the same
                // data.
                foreach (var r in mine) w.Json(E + controller + "/Delete", "KeyValues", (string)r[p[6]]);
            }
            // These pages are expected to render "_new: false" in their script, that is, no add
            // form.
            foreach (var page in new[] { "KStudyPreference/Index", "KExamTestCard/AnsweredTCList", "KExamTestCard/AllAnsweredTCList", "KExamTestCard/MarkList",
                "KExamTestCard/PersonalScoreList", "KExamTestCard/ScoreList" })
                Assert.Contains("_new: false", w.Page(E + page));
        }

        [Fact]
        public void AQuestionWhoseClassIsNotANumberIsNotAdded()
        {
            var w = Web.Admin();
            string t = "错" + U();
            // "单选题" cannot be parsed as a number, and the reply carries .NET's FormatException
            // text after the failure prefix.
            Assert.Equal("操作失败：Input string was not in a correct format.", (string)w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", "", "Title", t, "Answer", "A",
                "QuesClassId", "单选题", "QuesTypeId", QuesTypeDzdg)["Message"]);
            // The refused question must leave no row behind.
            Assert.Empty(Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", t));
        }

        [Fact]
        public void AManualPaperGetsTwoPartsFromItsPageAndIsTaken()
        {
            var w = Web.Admin();
            string name = "大题卷" + U();
            // The paper page's script prefills a new part's PaperId from the chosen paper; the
            // question page posts the chosen ids to SubmitQuesIds with Type MANUAL. The calls
            // below repeat both requests.
            Assert.Contains("_form: '/ExaminationSystem/KExamPaperAndQues/Form', _new: '/ExaminationSystem/KExamPaperAndQues/Form?fields=PaperId,PaperAndQuesName,Nums,PerScore,OrderId&PaperId=' + paper.value",
                w.Page(E + "KExamPaper/ManualPaper"));
            Assert.Contains("KExamPaperAndQues/SubmitQuesIds', { KeyValue: document.getElementById('part').value, QuesIds: ids.value, Type: 'MANUAL' }", w.Page(E + "KExamQuestion/ManualMake"));
            Assert.True((bool)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name, "ExamTimeLimit", "30", "ExamScore", "10",
                "TimeLimitBegin", "2024-01-01", "TimeLimitEnd", "2099-01-01", "PaperTypeId", "2", "QuesTypeId", QuesTypeDzdg)["Success"]);
            // MakeMethord "1" is the filter under which the just-saved paper is looked up by its
            // title.
            string paper = (string)w.Json(E + "KExamPaper/ManualPaperList", "MakeMethord", "1").Single(r => (string)r["PaperName"] == name)["PaperId"];
            // Each triple is part name, question class id and answer; i + 1 becomes the part's
            // OrderId. Each pass returns the new question's id. ToList runs the lazy Select now,
            // so both parts and questions exist before the parts are listed below.
            var parts = new[] { new[] { "一、判断题", "2", "对" }, new[] { "二、单选题", "3", "A" } }.Select((s, i) =>
            {
                Assert.Equal("新增成功。", (string)w.Json(E + "KExamPaperAndQues/SubmitForm", "KeyValue", "", "PaperId", paper, "PaperAndQuesName", s[0], "Nums", "1", "PerScore", "5", "OrderId", (i + 1).ToString())["Message"]);
                Assert.True((bool)w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", "", "Title", name + s[0], "Answer", s[2], "QuesClassId", s[1], "QuesTypeId", QuesTypeDzdg)["Success"]);
                return (string)Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", name + s[0]).Single()["QuestionId"];
            }).ToList();
            // Sorting by OrderId ("1", "2") puts ids in the same order as parts, which the loop
            // below relies on to pair part i with question i.
            var ids = Rows(w, E + "KExamPaperAndQues/ListJsonForGrid", "PaperId", paper).OrderBy(r => (string)r["OrderId"]).Select(r => (string)r["PaperAndQuesId"]).ToList();
            Assert.Equal("一、判断题", (string)w.Json(E + "KExamPaperAndQues/EntityJson", "KeyValue", ids[0])["PaperAndQuesName"]);
            // With no question attached yet, finishing is refused: the first part expects 1
            // question and has 0.
            Assert.Equal("不能完成组卷：一、判断题应出题1,实出题0", (string)w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", paper)["Message"]);
            for (int i = 0; i < 2; i++)
                Assert.Equal("提交成功，请您去大题列表查看已经提交的题目", (string)w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", ids[i], "QuesIds", parts[i], "Type", "MANUAL")["Message"]);
            Assert.True((bool)w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", paper)["Success"]);
            // Adding Admin as an examinee produces a test card, which the unsubmitted list must
            // then show under the paper's title.
            Assert.Equal("完成添加考试人员", (string)w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", paper, "StudentIds", Admin)["Message"]);
            Assert.Contains(Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false"), r => (string)r["PaperId"] == paper && (string)r["TestTitle"] == name);
        }
    }
}
