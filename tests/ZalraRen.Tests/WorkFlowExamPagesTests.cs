/*
 * Drives a running web application over HTTP through the shared Web helper, with each test signing
 * in as admin and walking one feature: a work item's time limit, opinions, context values and
 * route pages; an answered exam paper's review and analysis; taking a question off a composed
 * paper; attachments being uploaded, listed, downloaded and deleted; and the process-binding and
 * page-element forms. Paper builds a two-question paper that two tests share, and Param pulls
 * query values out of a work item's app URL. Each test checks that a page's markup names the
 * endpoint it calls and then calls that endpoint, so the calls within a test depend on their
 * order.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>The pages that offer a work item's limit, route and opinions, an answered paper's review, a paper's questions and a record's attachments.</summary>
    public class WorkFlowExamPagesTests
    {
        /// <summary>
        /// E is the path prefix for every exam endpoint; Leave is sent as the entity type id and
        /// Office as the role when a process is started.
        /// </summary>
        const string Leave = "72e7cc10-faa1-4bdd-acfe-0b2256e0d694", Office = "05000000-0000-0000-0000-000000000104", E = "/ExaminationSystem/";

        [Fact]
        public void AWorkItemsHandlingPanelSetsItsLimitAndLeadsToItsRouteAndOpinions()
        {
            var w = Web.Admin();
            string entity = Guid.NewGuid().ToString(), title = "时限" + U(), wf = "/SysModule/WorkFlow/";
            Assert.Equal("流程已成功启动", (string)w.Json(wf + "StartProcess", "entityid", entity, "EntityTypeId", Leave, "Role", Office, "EntityTitle", title,
                "ProcessDefCode", "LeaveApply_Wor1", "ProcessDefName", "")["Message"]);
            // Single requires exactly one listed work item whose object text starts with this
            // run's title, and it throws if there are none or several.
            string item = (string)((JArray)w.Json(wf + "GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title))["workItemId"];
            var panel = w.Page(wf + "WorkListNeedToDo?workItemId=" + item);
            foreach (var action in new[] { "SetLimitTime", "EntityJsonForLimited", "IsSavedIdeas", "WorkFlowProcDest", "WorkFlowIdeaView", "SetRelativeData", "AssignContextAtoB" })
                Assert.Contains(action, panel);
            // A well-formed limit is accepted with isSubmmit "1", and reading it back shows the
            // stored value with seconds appended.
            Assert.Equal("1", (string)w.Json(wf + "SetLimitTime", "entityId", entity, "workItemId", item, "limitTime", "2032-03-04 10:00")["isSubmmit"]);
            Assert.Equal("2032-03-04 10:00:00", (string)w.Json("/SysModule/TEntityWorkItem/EntityJsonForLimited", "workItemId", item, "entityId", entity)["LimitDate"]);
            // Text that is not a date/time is refused with a message rather than stored.
            Assert.Equal("时限格式不正确", (string)w.Json(wf + "SetLimitTime", "entityId", entity, "workItemId", item, "limitTime", "明天")["msg"]);

            // Before SaveOpinion no opinion exists for the item, and after it the same query
            // reports one, so the two checks bracket the save.
            Assert.False((bool)w.Json("/SysModule/TEntityWorkItemOpinion/IsSavedIdeas", "WorkItemId", item)["isSaved"]);
            // SaveOpinion needs the process instance id, which is only reachable through the work
            // item's app URL.
            string proc = Param(w, item, "procInstId");
            w.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", entity, "entityTypeId", Leave, "IsAgree", "1", "Opinion", "同意" + title, "NeedSign", "0",
                "workitemid", item, "proceIntId", proc, "ActDefId", "LeaveApply_Wor1_Act1");
            Assert.True((bool)w.Json("/SysModule/TEntityWorkItemOpinion/IsSavedIdeas", "WorkItemId", item)["isSaved"]);

            // Stores the title under context "route", copies it to "route2" and reads "route2"
            // back, so the final value proves the copy happened.
            w.Json(wf + "SetRelativeData", "procInstId", proc, "RelativeData", "route", "dataValue", title);
            Assert.Equal("赋值成功", (string)w.Json(wf + "AssignContextAtoB", "ContextAName", "route", "ContextBName", "route2", "workItemId", item)["msg"]);
            Assert.Equal(title, w.Post(wf + "GetAssignContextbyName", "workItemId", item, "ContextName", "route2"));

            Assert.Contains("WorkFlowProcDest?entityid={Entity}", w.Page("/SysModule/TEntityWorkItem/FlowAdminOperation"));
            Assert.Contains("isEntityExistInFlow", w.Page(wf + "WorkFlowProcDest?entityid=" + entity + "&entityType=" + Leave));
            Assert.Equal("true", w.Post(wf + "isEntityExistInFlow", "entityid", entity));
            Assert.Contains("WorkFlowIdeaView?entityId=", w.Page(wf + "WorkFlowProcDest?entityid=" + entity));
            // The signed opinion is found by entity id alone, with an empty process instance id.
            Assert.Equal("同意" + title, (string)w.Json("/SysModule/TEntityWorkItemOpinion/ListSignedIdeasForGrid", "procInstId", "", "entityId", entity)["rows"][0]["Opinion"]);
        }

        /// <summary>
        /// Splits the app URL at '?', then splits the query at '&amp;' and returns the text after
        /// "name=" in the first matching pair, so "x?a=1&amp;procInstId=9" with name procInstId
        /// gives "9". It throws if the URL has no '?' or no such pair, and the value is not
        /// URL-decoded.
        /// </summary>
        static string Param(Web w, string item, string name)
        {
            var url = (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
            return url.Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        /// <summary>A composed paper of two questions (a true/false and a single choice) on one part: paper, part, q1, q2.</summary>
        static string[] Paper(Web w, string name)
        {
            // Each entry is "class,answer": the first question is class 2 with answer 对, the
            // second class 3 with answer A. The index is appended to the title so the keyword
            // search finds just that question, and [0] takes its row.
            var q = new[] { "2,对", "3,A" }.Select((c, i) =>
            {
                w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", "", "Title", name + i, "Answer", c.Split(',')[1], "QuestionScore", "5", "OptionNum", "2",
                    "QuesClassId", c.Split(',')[0], "QuesTypeId", "09000000-0000-0000-0000-000000000002");
                return (string)Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", name + i)[0]["QuestionId"];
            }).ToArray();
            // Two questions at 5 points each make up the exam score of 10 and match the part's
            // Nums 2 and PerScore 5.
            w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", name, "ExamTimeLimit", "30", "ExamScore", "10", "TimeLimitBegin", "2024-01-01", "TimeLimitEnd", "2099-01-01",
                "PaperTypeId", "2", "QuesTypeId", "09000000-0000-0000-0000-000000000002");
            var paper = (string)Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", name)[0]["PaperId"];
            w.Json(E + "KExamPaperAndQues/SubmitForm", "KeyValue", "", "PaperId", paper, "PaperAndQuesName", "一、客观题", "Nums", "2", "PerScore", "5");
            var part = (string)Rows(w, E + "KExamPaperAndQues/ListJsonForGrid", "PaperId", paper)[0]["PaperAndQuesId"];
            // Attaches both questions to the single part, so the returned array is paper, part,
            // first question, second question.
            w.Json(E + "KExamPaperAndQues/SubmitQuesIds", "KeyValue", part, "QuesIds", q[0] + "," + q[1], "Type", "");
            return new[] { paper, part, q[0], q[1] };
        }

        [Fact]
        public void AnAnsweredPaperIsReviewedWithItsAnswersAndThePersonalAnalysisOpens()
        {
            var w = Web.Admin();
            var p = Paper(w, "复查" + U());
            w.Json(E + "KExamPaperAndQues/finishMakePaper", "PaperId", p[0]);
            // The paper is finished before students are added, and the unsubmitted card for this
            // paper is then looked up.
            w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", p[0], "StudentIds", "00000000-0000-0000-0000-000000000001");
            var card = (string)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false").First(r => (string)r["PaperId"] == p[0])["TestCardID"];
            // Answer keys are "questionId-classId"; the first answer matches the stored 对 while B
            // differs from the stored A, giving 1 of 2 right, which is the 50% checked below.
            w.Json(E + "KExamTestCard/SubmitAnswers", "AnswerJson", "{\"" + p[2] + "-2\":\"对\",\"" + p[3] + "-3\":\"B\"}", "PaperId", p[0], "TestCardID", card);

            Assert.Contains("ViewAnsweredPaper?PaperId={PaperId}&TestCardID={TestCardID}", w.Page(E + "KExamTestCard/AnsweredTCList"));
            Assert.Contains("PerQuestAnswer", w.Page(E + "KExamTestCard/ViewAnsweredPaper?PaperId=" + p[0] + "&TestCardID=" + card));
            var answers = w.Json(E + "KExamTestCard/PerQuestAnswer", "TestCardID", card, "PaperId", p[0]);
            Assert.Equal("B", (string)answers.Single(a => (string)a["questionid"] == p[3])["submitanswer"]);
            var scores = w.Page(E + "KExamTestCard/PersonalScoreList?PaperId=" + p[0] + "&TestCardID=" + card);
            Assert.Contains("PersonalAnalyze", scores);
            Assert.Contains("value=\"" + card + "\"", scores);
            Assert.Equal("50%", (string)w.Json(E + "KExamTestCard/AnalysisPaper", "paperID", p[0], "TestCardId", card)["RightRatio"]);
            Assert.Contains("GetPersonalAnalysisIndex", w.Page(E + "KExamTestCard/PersonalAnalyze"));
            Assert.Contains("ViewExam?PaperId={PaperId}", w.Page(E + "KExamTestCard/AllAnsweredTCList"));
        }

        [Fact]
        public void AQuestionIsTakenOffAPaperFromTheManualCompositionPage()
        {
            var w = Web.Admin();
            var p = Paper(w, "移出" + U());
            var page = w.Page(E + "KExamQuestion/ManualMake?PaperId=" + p[0]);
            foreach (var action in new[] { "getKExamPaperEditList", "FindListByQuesIds", "RemoveQuesFromIds" }) Assert.Contains(action, page);
            // Single asserts the paper has exactly one part, whose QuesIds lists both questions.
            var part = ((JArray)w.Json(E + "KExamPaperAndQues/getKExamPaperEditList", "PaperId", p[0])).Single();
            Assert.Equal(2, Rows(w, E + "KExamQuestion/FindListByQuesIds", "QuesIds", (string)part["QuesIds"]).Count);
            // Removing the second question succeeds once; repeating the removal reports failure,
            // and the part then lists only the first question.
            Assert.Equal("删除成功", (string)w.Json(E + "KExamPaperAndQues/RemoveQuesFromIds", "PaperAndQuesId", p[1], "QuesId", p[3])["Message"]);
            Assert.Equal("删除失败。", (string)w.Json(E + "KExamPaperAndQues/RemoveQuesFromIds", "PaperAndQuesId", p[1], "QuesId", p[3])["Message"]);
            Assert.Equal(p[2], (string)((JArray)w.Json(E + "KExamPaperAndQues/getKExamPaperEditList", "PaperId", p[0])).Single()["QuesIds"]);
        }

        [Fact]
        public void AStudyExperiencesAttachmentsAreListedDownloadedAndDeletedFromItsRow()
        {
            var w = Web.Admin();
            string title = "心得" + U(), c = "/SysModule/TAppendixFile/";
            w.Json("/PartyPlatform/PSudyNote/SubmitFormForExprience", "KeyValue", "", "NoteTitle", title);
            // The note's id is taken from the user's study-experience list by matching this run's
            // title.
            string note = (string)Rows(w, "/PartyPlatform/PSudyNote/ListStudyNoteForUser", "NoteType", "学习心得").Single(n => (string)n["NoteTitle"] == title)["PSudyNoteOID"];
            Assert.Contains("SimpleUploadFile?Entity={}", w.Page("/PartyPlatform/PSudyNote/MyExprienceList"));
            Assert.Contains("UploadFileViewer?Entity={}", w.Page("/PartyPlatform/PSudyNote/BranchExprienceList"));
            Assert.Contains("DeleteFile", w.Page(c + "SimpleUploadFile?Entity=" + note));
            // This client shares the admin session's cookies, so its uploads run as admin.
            var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) };
            foreach (var name in new[] { "a.txt", "b.txt" })
            {
                // Each file's content is its name plus the title, so a download can be compared
                // with a known string.
                var up = new MultipartFormDataContent { { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(name + title)), "Filedata", name },
                    { new StringContent(note), "Entity" }, { new StringContent(Guid.Empty.ToString()), "EntityType" } };
                Assert.Equal("上传成功", http.PostAsync(c + "FileUpload", up).Result.Content.ReadAsStringAsync().Result);
            }
            Assert.Equal(2, Rows(w, c + "ListJsonForGrid", "Entity", note).Count);
            // Both SubmitUploadify paths must answer 404 to a multipart post carrying an .aspx
            // file.
            foreach (var script in new[] { "/SysModule/TOrganizeExt/SubmitUploadify", "/SysModule/TEntityWorkItem/SubmitUploadify" })
                Assert.Equal(System.Net.HttpStatusCode.NotFound, http.PostAsync(script, new MultipartFormDataContent { { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("<%= 6*7 %>")), "Filedata", "x.aspx" } }).Result.StatusCode);
            // A second session signs in as another user and asks to delete b.txt; the admin's list
            // still shows both files afterwards.
            var other = new Web();
            other.Json("/HomeSysModule/SubmitSignin", "UserName", "applicant1", "PassWord", "admin");
            other.Post(c + "DeleteFile", "FileName", "b.txt", "EntityId", note);
            Assert.Equal(2, Rows(w, c + "ListJsonForGrid", "Entity", note).Count);
            // Only the admin's delete removes b.txt, leaving a.txt as the one file, so the entity
            // download returns a.txt's content.
            Assert.Equal("成功删除", w.Post(c + "DeleteFile", "FileName", "b.txt", "EntityId", note));
            Assert.Equal("a.txt", (string)Rows(w, c + "ListJsonForGrid", "Entity", note).Single()["AppendixFileName"]);
            Assert.Contains("DownloadFileByEntity?entity=" + note, w.Page(c + "UploadFileViewer?Entity=" + note));
            Assert.Equal("a.txt" + title, w.Page(c + "DownloadFileByEntity?entity=" + note));
            // An entity id with no files gets a fixed message instead of file content.
            Assert.Equal("没有附件！", w.Page(c + "DownloadFileByEntity?entity=" + Guid.NewGuid()));
            Assert.Contains("ListLearningMaterials", w.Page(c + "UploadFileForNote?Entity=04000000-0000-0000-0000-000000000041"));
        }

        [Fact]
        public void TheProcessBindingAndPageElementFormsOfferTheirChoices()
        {
            var w = Web.Admin();
            var binding = w.Page("/SysModule/TEntityTypeProcessDef/Form");
            Assert.Contains("TEntityTypeList", binding);
            Assert.Contains("ListRole", binding);
            string m = "/SysModule/TModuleElement/", dom = "el" + U();
            Assert.Contains("ListforEA", w.Page(m + "Form"));
            Assert.Contains("pick(", w.Page(m + "ListforEA"));
            // First throws if the dropdown offers no options; the first option's id is saved and
            // its text must come back as the element's Welraro_Module_FkName.
            var activity = ((JArray)w.Json(m + "Welraro_Module_FkListJsonForDdl", "keywords", "")).First();
            Assert.Equal("新增成功。", (string)w.Json(m + "SubmitForm", "KeyValue", "", "DomId", dom, "Welraro_Module_Fk", (string)activity["id"])["Message"]);
            Assert.Equal((string)activity["text"], (string)Rows(w, m + "ListJsonForGrid", "keywords", dom).Single()["Welraro_Module_FkName"]);
        }
    }
}
