/*
 * Drives the PartyPlatform controllers end to end through a signed-in admin session, one test per
 * feature area, from tasks and wishes through talks, elections and member records to studios,
 * transfers and participants. Each test saves records whose names get a random suffix from Name,
 * then finds them again with Row in a list action filtered by that name. It then checks the stored
 * or resolved fields and the follow-up actions, and most tests delete what they made at the end.
 * No test reads another test's records; all of them depend on the seeded admin id and department
 * held in the constants.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Tasks, wishes, talks, elections and member records (PartyPlatform).</summary>
    public class PartyPlatformTasksRecordsTests
    {
        /// <summary>
        /// Id of the seeded admin user; the tests also pass it as a department, company,
        /// organization and entity-type key (ReceiveDeptID, CompanyID, CallOutOrg_FK, EntityType),
        /// and the saves are expected to accept it in each place.
        /// </summary>
        const string Admin = "00000000-0000-0000-0000-000000000001";
        /// <summary>
        /// Used as the receiving department and organization of new records, so the admin turns up
        /// as the handler of tasks sent there and as the resolved name of its organization.
        /// </summary>
        const string Dept = "14000000-0000-0000-0000-000000000001"; // seeded; admin holds its main role
        /// <summary>
        /// Route prefix joined to every controller/action path in this class.
        /// </summary>
        const string P = "/PartyPlatform/";

        /// <summary>
        /// Adds the first 8 hex digits of a fresh Guid ("N" format has no dashes), e.g. "task" +
        /// "3f2a9c1b", so a keyword search in a list action matches only this run's record.
        /// </summary>
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Returns the first row of the response's "rows" array whose field equals value exactly;
        /// First throws when nothing matches and fails the test, so a call whose result is
        /// discarded still works as an existence check.
        /// </summary>
        static JToken Row(JToken list, string field, string value)
        {
            return list["rows"].First(r => (string)r[field] == value);
        }

        [Fact]
        public void TaskIsAssignedHandledAndChecked()
        {
            var w = Web.Admin();
            var name = Name("task");
            // AssignDate is today but LimitDate lies in 2000, so the handling done later counts as
            // overdue; sending it to Dept makes the admin, who holds that department's main role,
            // its handler.
            var m = w.Json(P + "PTask/SubmitForm", "KeyValue", "", "TaskName", name, "AssignDate", DateTime.Now.ToString("yyyy-MM-dd"),
                "LimitDate", "2000-01-01", "ReceiveDept", "第一工委", "ReceiveDeptID", Dept, "Score", "10");
            Assert.True((bool)m["Success"]);
            // The save message must end with "####" followed by the admin's id.
            Assert.EndsWith("####" + Admin, (string)m["Message"]);
            // Kept only for its pTaskOID (lowercase p in this response), which the delete at the
            // end needs.
            var task = Row(w.Json(P + "PTask/ListMyCreatedTask", "page", "1", "rows", "50", "keywords", name), "TaskName", name);

            // The handling row comes from the task save itself; no separate assignment call is
            // made before this lookup.
            var handle = Row(w.Json(P + "PTaskHandle/ListTaskForHandler", "page", "1", "rows", "50", "keywords", name), "TaskName", name);
            Assert.Equal("管理员", (string)handle["Handler"]);
            Assert.Equal("未办理", (string)handle["State"]);
            var id = (string)handle["PTaskHandleOID"];
            // Handling must come before the check: SubmitForm stores Result, then
            // SubmitCheckResult adds the real score 8.5 and its reason to the same handle id.
            Assert.True((bool)w.Json(P + "PTaskHandle/SubmitForm", "KeyValue", id, "Result", "done")["Success"]);
            Assert.True((bool)w.Json(P + "PTaskHandle/SubmitCheckResult", "KeyValue", id, "RealScore", "8.5", "ScoreReason", "ok")["Success"]);
            // With an empty KeyValue the check must fail rather than create anything.
            Assert.False((bool)w.Json(P + "PTaskHandle/SubmitCheckResult", "KeyValue", "", "RealScore", "1")["Success"]);
            var checkedOne = w.Json(P + "PTaskHandle/EntityJson", "KeyValue", id);
            Assert.Equal("done", (string)checkedOne["Result"]);
            Assert.Equal("是", (string)checkedOne["IsOverdue"]); // handled after the limit date
            // RealScore is read as a double, so the 8.5 sent as text is stored with its fraction.
            Assert.Equal(8.5, (double)checkedOne["RealScore"]);

            var rate = w.Json(P + "PTaskHandle/AnalysisTaskHandleRate");
            // Both analysis results are indexed by month starting at 0, so the current month sits
            // at Month - 1 (May → index 4); >= 1 leaves room for other tasks made in the same
            // month.
            Assert.True((int)rate["taskRecordes"][DateTime.Now.Month - 1] >= 1);
            Assert.True((int)w.Json(P + "PTask/AnalysisTaskAssign")["yData"][DateTime.Now.Month - 1] >= 1);
            // These views are only checked for containing the grid marker, not for any data.
            foreach (var page in new[] { "PTask/AnalysisTask", "PTaskHandle/DealTask", "PTaskHandle/CheckTask", "PTaskHandle/ViewTaskCheck" })
                Assert.Contains("zr.grid", w.Page(P + page));

            // Deleting the task must also remove its handling rows: the handle list searched by
            // the unique name then reports 0 records.
            Assert.True((bool)w.Json(P + "PTask/Delete", "KeyValues", (string)task["pTaskOID"])["Success"]);
            Assert.Equal(0, (int)w.Json(P + "PTaskHandle/ListJsonForGrid", "page", "1", "rows", "5", "keywords", name)["records"]);
        }

        [Fact]
        public void TaskToADepartmentWithoutPersonInChargeSaysSo()
        {
            var w = Web.Admin();
            // The admin id is given as the receiving department; that department has no person in
            // charge, so the save message must say so and name it.
            var m = w.Json(P + "PTask/SubmitForm", "KeyValue", "", "TaskName", Name("task"), "ReceiveDept", "总公司", "ReceiveDeptID", Admin);
            Assert.Contains("总公司 没有部门负责人。", (string)m["Message"]);
        }

        [Fact]
        public void WishIsReviewedPublishedAndFulfilled()
        {
            var w = Web.Admin();
            var title = Name("wish");
            // A new wish answers with its add message; the id is then read back from the creator's
            // own wish list.
            Assert.Equal("新增成功。", (string)w.Json(P + "PLittleWishes/SubmitForm", "KeyValue", "", "Title", title, "PLittleWishesContent", "books")["Message"]);
            var id = (string)Row(w.Json(P + "PLittleWishes/MyLitteWishesList", "page", "1", "rows", "50", "keywords", title), "Title", title)["PLittleWishesOID"];
            Assert.Equal("-3", (string)w.Json(P + "PLittleWishes/SetPublic", "KeyValue", id)["Code"]); // not reviewed yet
            // Status 1 marks the wish as reviewed, after which SetPublic succeeds.
            Assert.True((bool)w.Json(P + "PLittleWishes/SetLittleWishesStatus", "KeyValue", id, "LittleWishesStatus", "1")["Success"]);
            Assert.True((bool)w.Json(P + "PLittleWishes/SetPublic", "KeyValue", id)["Success"]);
            // Once the wish is public, setting its status back to 0 is refused with code -2.
            Assert.Equal("-2", (string)w.Json(P + "PLittleWishes/SetLittleWishesStatus", "KeyValue", id, "LittleWishesStatus", "0")["Code"]);
            // The first SetTop pins the wish; a second SetTop on the same wish must fail.
            Assert.True((bool)w.Json(P + "PLittleWishes/SetTop", "KeyValue", id)["Success"]);
            Assert.False((bool)w.Json(P + "PLittleWishes/SetTop", "KeyValue", id)["Success"]);
            var comeTrue = w.Json(P + "PLittleWishes/LittleWishesComeTrue", "page", "1", "rows", "50", "keywords", title);
            Row(comeTrue, "Title", title);
            // The unique title makes this list hold exactly one record.
            Assert.Equal(1, (int)comeTrue["records"]);
            Assert.Empty(w.Json(P + "PLittleWishes/LittleWishesComeTrue", "page", "2", "rows", "50", "keywords", title)["rows"]); // the pinned wish stands on the first page only
            // SubmitAchieve stores the solve text; SolveLittleWishes is called only for its
            // effect, after which the status reads 3.
            Assert.True((bool)w.Json(P + "PLittleWishes/SubmitAchieve", "KeyValue", id, "SolveContent", "bought")["Success"]);
            w.Json(P + "PLittleWishes/SolveLittleWishes", "KeyValue", id);
            var wish = w.Json(P + "PLittleWishes/EntityJson", "KeyValue", id);
            Assert.Equal("bought", (string)wish["SolveContent"]);
            Assert.Equal(3, (int)w.Json(P + "PLittleWishes/GetLittleWishesStatus", "KeyValue", id));
            // Greater than 0 because at least this wish has now been fulfilled.
            Assert.True((double)w.Json(P + "PLittleWishes/WishRealizationRate") > 0);
            // The detail and edit views get the wish's id in the query string, so they render an
            // existing record.
            foreach (var page in new[] { "MyLittleWishes", "ReviewLittleWishes", "AchieveLittleWishes", "MultiPageMyWish", "MultiPageAchieveWish", "LittleWishesDetail?KeyValue=" + id, "AchieveEdit?KeyValue=" + id })
                Assert.Contains("<h2>", w.Page(P + "PLittleWishes/" + page));
            Assert.True((bool)w.Json(P + "PLittleWishes/Delete", "KeyValues", id)["Success"]);
        }

        [Fact]
        public void ConnectPeopleTalkCollectsOpinions()
        {
            var w = Web.Admin();
            var theme = Name("talk");
            // The client picks the talk's id itself; saving with that KeyValue must create the
            // record, which is later found in the lists by this id.
            var id = Guid.NewGuid().ToString();
            // A save with an empty KeyValue and only a theme must be refused.
            Assert.False((bool)w.Json(P + "PConnectPeople/SubmitForm", "KeyValue", "", "PConnectPeopleTheme", theme)["Success"]);
            Assert.True((bool)w.Json(P + "PConnectPeople/SubmitForm", "KeyValue", id, "PConnectPeopleTheme", theme, "ConnecUserID", Admin,
                "OrgID", Dept, "TalkedUserType", "1", "TalkingTime", "2025-05-01", "TalkingAddr", "room 1")["Success"]);
            // The branch list resolves OrgID Dept to its organization name and TalkedUserType 1 to
            // its label.
            var row = Row(w.Json(P + "PConnectPeople/ListJsonForBranch", "page", "1", "rows", "50", "StartFlowFlag", "0", "keywords", theme,
                "TalkedUserType", "1", "BranchId", ""), "id", id);
            Assert.Equal("第一工委", (string)row["OrgName"]);
            Assert.Equal("群众", (string)row["TalkedUserType"]);
            // The company list, filtered by the department and a given branch id, must also hold
            // the talk; Row fails the test otherwise.
            Row(w.Json(P + "PConnectPeople/ListJsonForGridForCompany", "page", "1", "rows", "50", "StartFlowFlag", "0", "keywords", theme,
                "TalkedUserType", "1", "PeopleOrgId", Dept, "branchId", Guid.Empty.ToString()), "id", id);

            // The talk's id goes in the query string as ConnectPeopleOID while KeyValue stays
            // empty, so the opinion is saved as a new entry under this talk.
            Assert.True((bool)w.Json(P + "PConnectPeopleContent/SubmitForm?ConnectPeopleOID=" + id, "KeyValue", "", "UserID", Admin, "Opinion", "more lights")["Success"]);
            var print = w.Json(P + "PConnectPeople/EntityJsonForPrint", "KeyValue", id);
            Assert.Equal("more lights", (string)print["PConnectPeopleContentList"][0]["Opinion"]);
            // The print payload carries the talk's opinions and an image path ending in the talk
            // id plus ".png".
            Assert.EndsWith(id + ".png", (string)print["imgPath"]);
            Assert.Contains("more lights", w.Post(P + "PConnectPeopleContent/ListJsonForGrid", "ConnectOID", id));
            foreach (var page in new[] { "OpinionTable?ConnectPeopleID=" + id, "PartyJoinEdit?KeyValue=" + id, "QueryListForBranch", "QueryListForCompany" })
                Assert.Contains("<h2>", w.Page(P + "PConnectPeople/" + page));

            Assert.True((bool)w.Json(P + "PConnectPeople/Delete", "KeyValues", id)["Success"]);
            // Deleting the talk must also remove its opinions from the opinion list.
            Assert.DoesNotContain("more lights", w.Post(P + "PConnectPeopleContent/ListJsonForGrid", "ConnectOID", id));
        }

        [Fact]
        public void HeartToHeartTalksAreListedForCompanyAndBranch()
        {
            var w = Web.Admin();
            var text = Name("words");
            var m = w.Json(P + "PConversation/SubmitForm", "KeyValue", "", "TalkerUserID", Admin, "TalkedUserID", Admin, "TalkedUserType", "2",
                "OrgID", Dept, "TalkingContent", text);
            // For this save, Message holds the new record's id rather than a text.
            var id = (string)m["Message"];
            var row = Row(w.Json(P + "PConversation/ListCompanyConversation", "page", "1", "rows", "50", "keywords", text, "Type", "2", "OrgID", Dept), "PConversationOID", id);
            // TalkedUserType 2 comes back as its label in the company list.
            Assert.Equal("党员", (string)row["TalkedUserType"]);
            Row(w.Json(P + "PConversation/ListBranchConversation", "page", "1", "rows", "50", "keywords", text), "PConversationOID", id);
            // Filtering the same keyword by Type 1 must find nothing, since the talk was saved as
            // type 2.
            Assert.Equal(0, (int)w.Json(P + "PConversation/ListCompanyConversation", "page", "1", "rows", "5", "keywords", text, "Type", "1")["records"]);

            var join = Guid.NewGuid().ToString();
            // The party-join save takes a client-chosen id and echoes it back in Message.
            Assert.Equal(join, (string)w.Json(P + "PConversation/SubmitFormForPartyJoin", "KeyValue", join, "TalkerUserID", Admin, "TalkingContent", text)["Message"]);
            Assert.False((bool)w.Json(P + "PConversation/SubmitFormForPartyJoin", "KeyValue", "")["Success"]);
            var print = w.Json(P + "PConversation/EntityJsonForPrint", "KeyValue", id);
            // The print title is built from the talker's and the talked person's names, both the
            // admin here.
            Assert.Equal("管理员与管理员谈话记录", (string)print["title"]);
            Assert.EndsWith(id + ".png", (string)print["url"]);
            foreach (var page in new[] { "ConversationTable?ConversationOID=" + id, "ListForPartyJoin26", "EditForPartyJoin26", "EditForPartyJoinStep2", "QueryListForCompany", "QueryListForBranch" })
                Assert.Contains("<h2>", w.Page(P + "PConversation/" + page));
            // Delete takes a comma-separated list of ids, removing both records in one call.
            Assert.True((bool)w.Json(P + "PConversation/Delete", "KeyValues", id + "," + join)["Success"]);
        }

        [Fact]
        public void ElectionAndItsResultAreRecorded()
        {
            var w = Web.Admin();
            var title = Name("election");
            Assert.True((bool)w.Json(P + "PElection/SubmitForm", "KeyValue", "", "Title", title, "OrgID", Dept, "Vote", "30", "IsPublic", "true")["Success"]);
            var election = Row(w.Json(P + "PElection/ListJsonForGrid", "page", "1", "rows", "50", "keywords", title), "Title", title);
            // The result is tied to the election by its title, not by an id; the ElectionOID read
            // from its list row is what serves as its key for edit and delete.
            Assert.True((bool)w.Json(P + "PElectoralChange/SubmitForm", "KeyValue", "", "ElectionTitle", title, "PartyMber", "30", "ValidVote", "27", "InvalidVote", "1")["Success"]);
            var id = (string)Row(w.Json(P + "PElectoralChange/ListJsonForGrid", "page", "1", "rows", "50", "keywords", title), "ElectionTitle", title)["ElectionOID"];
            // Saving with an existing key edits rather than adds: only ValidVote changes from 27
            // to 26, and EntityJson then reads 26.
            Assert.Equal("编辑成功。", (string)w.Json(P + "PElectoralChange/SubmitForm", "KeyValue", id, "ElectionTitle", title, "ValidVote", "26")["Message"]);
            Assert.Equal(26, (int)w.Json(P + "PElectoralChange/EntityJson", "KeyValue", id)["ValidVote"]);
            // A malformed key makes Delete report failure.
            Assert.False((bool)w.Json(P + "PElectoralChange/Delete", "KeyValues", "not-an-id")["Success"]);
            Assert.True((bool)w.Json(P + "PElectoralChange/Delete", "KeyValues", id)["Success"]);
            Assert.True((bool)w.Json(P + "PElection/Delete", "KeyValues", (string)election["PElectionOID"])["Success"]);
            Assert.Contains("zr.grid", w.Page(P + "PElectoralChange/Index"));
        }

        [Fact]
        public void MemberRecordsOfLeadersHonoursRewardsAndTalents()
        {
            var w = Web.Admin();
            var post = Name("post");
            Assert.True((bool)w.Json(P + "PLeader/SubmitForm", "KeyValue", "", "UserID", Admin, "LeaderType", "2", "Post", post)["Success"]);
            // Without a UserID the leader save fails.
            Assert.False((bool)w.Json(P + "PLeader/SubmitForm", "KeyValue", "", "LeaderType", "2")["Success"]); // no such user
            // The list is filtered only by LeaderType, so the row is found by its unique post
            // among up to 200 rows; type 2 comes back as its label in LeaderName.
            var leader = Row(w.Json(P + "PLeader/ListJsonForGrid", "page", "1", "rows", "200", "LeaderType", "2"), "Post", post);
            Assert.Equal("副书记", (string)leader["LeaderName"]);
            // OrgNames is turned into text, so the check passes if the department's name appears
            // anywhere in it.
            Assert.Contains("第一工委", (string)w.Json(P + "PLeader/AnalysisLeaderNumberForAll")["OrgNames"].ToString());

            var honor = Name("honor");
            Assert.True((bool)w.Json(P + "PHonor/SubmitForm", "KeyValue", "", "HonorName", honor, "OwnerID", Admin)["Success"]);
            // OwnerID is resolved to the owner's name in the honor list.
            Assert.Equal("管理员", (string)Row(w.Json(P + "PHonor/ListJsonForGrid", "page", "1", "rows", "200", "TUserOId", Admin), "HonorName", honor)["Owner"]);
            var reward = Name("reward");
            Assert.True((bool)w.Json(P + "PReward/SubmitForm", "KeyValue", "", "RewardName", reward, "UserID", Admin, "UserName", "管理员")["Success"]);
            // The reward list is searched with the admin id as keyword and the reward is picked by
            // its unique name.
            var rewardId = (string)Row(w.Json(P + "PReward/ListJsonForGrid", "page", "1", "rows", "200", "keywords", Admin), "RewardName", reward)["PRewardOID"];
            var cert = Name("cert");
            Assert.True((bool)w.Json(P + "PTalent/SubmitForm", "KeyValue", "", "UserID", Admin, "CompanyID", Admin, "CertificateNumber", cert, "RegistrationYear", "2020")["Success"]);
            var talent = Row(w.Json(P + "PTalent/ListJsonForGrid", "page", "1", "rows", "50", "keywords", cert), "CertificateNumber", cert);

            foreach (var page in new[] { "PLeader/SubList", "PLeader/SubEdit", "PHonor/SubList", "PHonor/SubEdit" })
                Assert.Contains("<h2>", w.Page(P + page));
            Assert.True((bool)w.Json(P + "PLeader/Delete", "KeyValues", (string)leader["PLeaderOID"])["Success"]);
            Assert.True((bool)w.Json(P + "PReward/Delete", "KeyValues", rewardId)["Success"]);
            Assert.True((bool)w.Json(P + "PTalent/Delete", "KeyValues", (string)talent["PTalentOID"])["Success"]);
        }

        [Fact]
        public void InnovationStudiosAndAchievements()
        {
            var w = Web.Admin();
            var studio = Name("studio");
            // PersonInCharge is given as a user id here, and the list shows the user's name
            // through PersonInCharge_Text.
            Assert.True((bool)w.Json(P + "PInnovationStudio/SubmitForm", "KeyValue", "", "InnovationStudioName", studio, "PersonInCharge", Admin, "Score", "5")["Success"]);
            var row = Row(w.Json(P + "PInnovationStudio/ListJsonForGrid", "page", "1", "rows", "50", "keywords", studio), "InnovationStudioName", studio);
            Assert.Equal("管理员", (string)row["PersonInCharge_Text"]);
            // Saved again with a plain name instead of an id; EntityJson then returns that text
            // unchanged.
            Assert.True((bool)w.Json(P + "PInnovationStudio/SubmitForm", "KeyValue", (string)row["PInnovationStudioOID"], "InnovationStudioName", studio, "PersonInCharge", "张三")["Success"]);
            Assert.Equal("张三", (string)w.Json(P + "PInnovationStudio/EntityJson", "KeyValue", (string)row["PInnovationStudioOID"])["PersonInCharge"]);
            var achieve = Name("patent");
            Assert.True((bool)w.Json(P + "PInnovationAchieve/SubmitForm", "KeyValue", "", "AchieveName", achieve, "PV", "3", "CanComment", "true")["Success"]);
            var a = Row(w.Json(P + "PInnovationAchieve/ListJsonForGrid", "page", "1", "rows", "50", "keywords", achieve), "AchieveName", achieve);
            Assert.Contains("zr.grid", w.Page(P + "PInnovationStudio/QueryListForAll"));
            Assert.Contains("zr.grid", w.Page(P + "PInnovationAchieve/QueryListForAll"));
            Assert.True((bool)w.Json(P + "PInnovationStudio/Delete", "KeyValues", (string)row["PInnovationStudioOID"])["Success"]);
            Assert.True((bool)w.Json(P + "PInnovationAchieve/Delete", "KeyValues", (string)a["PInnovationAchieveOID"])["Success"]);
        }

        [Fact]
        public void TransfersAndParticipantsOfARecord()
        {
            var w = Web.Admin();
            var approver = Name("approver");
            // Moves the admin into Dept from the organization keyed by the admin id; the unique
            // approver text is how the row is found again.
            Assert.True((bool)w.Json(P + "POrgMobilize/SubmitForm", "KeyValue", "", "UserID", Admin, "UserName", "管理员", "CallInOrg_FK", Dept,
                "CallInOrgName", "第一工委", "CallOutOrg_FK", Admin, "Approver", approver)["Success"]);
            var move = Row(w.Json(P + "POrgMobilize/ListJsonForGrid", "page", "1", "rows", "200", "keywords", Admin), "Approver", approver);
            Assert.Equal("第一工委", (string)move["CallInOrgName"]);

            var record = Guid.NewGuid().ToString();
            Assert.False((bool)w.Json(P + "PParticipant/SubmitForm", "KeyValue", "", "ParticipantID", Admin)["Success"]); // no record given
            // EntityType and Entity tie the participant to a record; Entity is a fresh Guid, so
            // the list filtered by it must hold exactly one row, and Single throws otherwise.
            Assert.True((bool)w.Json(P + "PParticipant/SubmitForm", "KeyValue", "", "EntityType", Admin, "Entity", record, "ParticipantID", Admin, "Age", "40")["Success"]);
            var p = w.Json(P + "PParticipant/ListJsonForGrid", "page", "1", "rows", "50", "Entity", record)["rows"].Single();
            // ParticipantID is resolved to the participant's name.
            Assert.Equal("管理员", (string)p["ParticipantName"]);
            Assert.Contains("zr.grid", w.Page(P + "PParticipant/Index"));
            Assert.True((bool)w.Json(P + "POrgMobilize/Delete", "KeyValues", (string)move["POrgMobilizeOID"])["Success"]);
            Assert.True((bool)w.Json(P + "PParticipant/Delete", "KeyValues", (string)p["PParticipantOID"])["Success"]);
        }
    }
}
