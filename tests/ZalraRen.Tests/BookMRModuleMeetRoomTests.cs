/*
 * Integration tests that drive the meeting-room controllers over HTTP through the Web helper. They
 * cover room CRUD and list filters, booking time-clash checks, the per-day timeline, audit and
 * flow flags, and this module's own sign-in pages. NewRoom and NewBooking create a record, then
 * read its id back from a keyword-filtered list. Each test puts a fresh eight-character tag in its
 * names, so those lookups and counts find only that test's rows.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    public class BookMRModuleMeetRoomTests
    {
        /// <summary>
        /// Admin is used both as a room manager (MRCName) and as a booking's host department, and
        /// is the id the dropdown lists are expected to contain.
        /// </summary>
        const string Room = "/BookMRModule/MeetRoomInfo/", Book = "/BookMRModule/MeetRoomBookInfo/", Admin = "00000000-0000-0000-0000-000000000001";

        /// <summary>
        /// An empty KeyValue makes SubmitForm add rather than edit. The id comes back from the grid
        /// filtered by name, so Single() throws unless exactly one room carries that name; the
        /// callers' tag keeps it unique.
        /// </summary>
        static string NewRoom(Web w, string name, string manager = Admin)
        {
            Assert.True((bool)w.Json(Room + "SubmitForm", "KeyValue", "", "MRName", name, "MRMemCount", "12", "MRAddr", "3F", "MRCName", manager, "IsScreen", "true")["Success"]);
            return (string)w.Json(Room + "ListJsonForGrid", "page", "1", "rows", "5", "keywords", name)["rows"].Single()["MeetRoomInfo_OID"];
        }

        /// <summary>
        /// Like NewRoom, the booking is found again by room and name, so two bookings with the same
        /// name in one room would make Single() throw.
        /// </summary>
        static string NewBooking(Web w, string room, string name, string start, string end)
        {
            Assert.True((bool)w.Json(Book + "SubmitForm", "KeyValue", "", "BookMeetBookName", name, "MeetRoomInfo_FK", room, "HostDepartment", Admin,
                "MeetingSTime", start, "MeetingETime", end)["Success"]);
            return (string)w.Json(Book + "ListJsonForGrid", "page", "1", "rows", "5", "MeetRoomInfo_FK", room, "keywords", name)["rows"].Single()["MeetRoomBookInfoOid"];
        }

        /// <summary>
        /// self is the id of the booking being edited, which the check should not count as a clash;
        /// pass "" for a booking not yet saved.
        /// </summary>
        static JToken Check(Web w, string self, string room, string start, string end)
        {
            return w.Json(Book + "CheckMeetingTime", "MeetRoomBookInfoOid", self, "MeetRoomInfo_FK", room, "sTime", start, "eTime", end);
        }

        [Fact]
        public void RoomsAreSavedListedEditedAndDeleted()
        {
            var w = Web.Admin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), a = NewRoom(w, "RoomA-" + tag), b = NewRoom(w, "RoomB-" + tag);
            // The count is 2 because both names contain the tag and nothing else created in other
            // runs does.
            Assert.Equal(2, (int)w.Json(Room + "ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["records"]);
            // IsFieldValueExist answers Code "1" for a name already used and "0" for an unused
            // one.
            Assert.Equal("1", (string)w.Json(Room + "IsFieldValueExist", "fieldName", "MRName", "recValue", "RoomA-" + tag)["Code"]);
            Assert.Equal("0", (string)w.Json(Room + "IsFieldValueExist", "fieldName", "MRName", "recValue", "RoomC-" + tag)["Code"]);
            Assert.Contains(w.Json(Room + "MRCNameListJsonForDdl"), u => (string)u["id"] == Admin);

            // Only some fields are sent on this edit; the following EntityJson checks only the
            // name, member count and the manager's resolved display name (MRCNameName).
            Assert.Equal("编辑成功。", (string)w.Json(Room + "SubmitForm", "KeyValue", a, "MRName", "RoomA2-" + tag, "MRMemCount", "30", "MRCName", Admin)["Message"]);
            var e = w.Json(Room + "EntityJson", "KeyValue", a);
            Assert.Equal("RoomA2-" + tag, (string)e["MRName"]);
            Assert.Equal(30, (int)e["MRMemCount"]);
            Assert.Equal("管理员", (string)e["MRCNameName"]);

            Assert.Equal("删除成功。", (string)w.Json(Room + "Delete", "KeyValues", b)["Message"]);
            // After b is deleted, a, renamed but still tagged, is the only dropdown entry left for
            // the tag.
            Assert.Equal(a, (string)w.Json(Room + "ListJsonForDdl", "keywords", tag).Single()["id"]);
            Assert.Contains("会议室管理", w.Page(Room + "Index"));
            Assert.Contains("MRCNameListJsonForDdl", w.Page(Room + "Form?KeyValue=" + a));
        }

        [Fact]
        public void BookingAnOverlappingTimeIsRefusedAndTheTimelineShowsTheBooking()
        {
            var w = Web.Admin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), room = NewRoom(w, "BookRoom-" + tag);
            // The slot is checked as free before anything is booked, so the later refusal can only
            // come from the booking made here.
            Assert.True((bool)Check(w, "", room, "2031-05-06 09:00", "2031-05-06 10:00")["Success"]);
            string k = NewBooking(w, room, "Plan-" + tag, "2031-05-06 09:00", "2031-05-06 10:00");

            // 09:30–11:00 overlaps the 09:00–10:00 booking by half an hour, so the check fails,
            // and its message ends with the name of the booking in the way.
            var clash = Check(w, "", room, "2031-05-06 09:30", "2031-05-06 11:00");
            Assert.False((bool)clash["Success"]);
            Assert.EndsWith("Plan-" + tag, (string)clash["Message"]);

            // The timeline for 2031-05-06 names the room and lists one entry per booking that day;
            // asking for the next day returns an empty group.
            var axis = w.Json(Book + "GetMeetRoomAxis", "MeetRoomOid", room, "picktime", "2031-05-06");
            Assert.Equal("BookRoom-" + tag, (string)axis["groupsname"]);
            var g = axis["group"].Single();
            Assert.Equal("Plan-" + tag, (string)g["memo"]);
            Assert.Equal("总公司", (string)g["group"]);
            Assert.Empty(w.Json(Book + "GetMeetRoomAxis", "MeetRoomOid", room, "picktime", "2031-05-07")["group"]);

            Assert.Contains(w.Json(Book + "HostDepartmentListJsonForDdl"), o => (string)o["id"] == Admin);
            // A page of 500 rows is asked for so that the new booking is expected on the first
            // page of the caller's own bookings.
            Assert.Contains(w.Json(Book + "ListSelfJsonForGrid", "page", "1", "rows", "500")["rows"], r => (string)r["MeetRoomBookInfoOid"] == k);
            Assert.Equal("编辑成功。", (string)w.Json(Book + "SubmitForm", "KeyValue", k, "BookMeetBookName", "Plan2-" + tag, "MeetRoomInfo_FK", room,
                "HostDepartment", Admin, "MeetingSTime", "2031-05-06 13:00", "MeetingETime", "2031-05-06 14:00")["Message"]);
            // The edit moved the booking to 13:00, and EntityJson returns the time with seconds
            // appended.
            Assert.Equal("2031-05-06 13:00:00", (string)w.Json(Book + "EntityJson", "KeyValue", k)["MeetingSTime"]);
            foreach (var p in new[] { "BookMRHome", "EditMRBook?KeyValue=" + k, "SearchMRBook" }) Assert.Contains("会议", w.Page(Book + p));
            Assert.Equal("删除成功。", (string)w.Json(Book + "Delete", "KeyValues", k)["Message"]);
        }

        [Fact]
        public void ApprovingABookingSetsItsAuditStateAndEndsItsFlow()
        {
            var w = Web.Admin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), room = NewRoom(w, "AuditRoom-" + tag);
            string k = NewBooking(w, room, "Audit-" + tag, "2031-06-01 09:00", "2031-06-01 10:00");
            var before = w.Json(Book + "EntityJson", "KeyValue", k);
            Assert.Equal(0, (int)before["IsAudit"]);
            Assert.False((bool)before["IsFlowEnd"]);

            // ChangeIsAudit and WFEndStatusChange return a bare boolean, not an object with
            // Success.
            Assert.True((bool)w.Json(Book + "ChangeIsAudit", "BookMROid", k, "isAudit", "1"));
            Assert.True((bool)w.Json(Book + "WFEndStatusChange", "BookMROid", k));
            // The room is new, so filtering the grid by it yields just this booking, and Single()
            // holds.
            var after = w.Json(Book + "ListJsonForGrid", "page", "1", "rows", "5", "MeetRoomInfo_FK", room)["rows"].Single();
            Assert.Equal(1, (int)after["IsAudit"]);
            Assert.True((bool)after["IsFlowEnd"]);
        }

        [Fact]
        public void BookingHomeSignsInAndShowsItsMenuAndWorkLists()
        {
            // A plain Web, not Web.Admin(), so the test signs in through this module's own form
            // and can see the redirect that comes first.
            var w = new Web();
            Assert.Contains("登录", w.Page("/HomeBookMeetRoom/SignIn"));
            Assert.Equal("密码错误", (string)w.Json("/HomeBookMeetRoom/SubmitSignin", "UserName", "admin", "PassWord", "wrong")["Message"]);
            Assert.Equal(HttpStatusCode.Redirect, w.Get("/HomeBookMeetRoom/Accordionindex").StatusCode);
            Assert.True((bool)w.Json("/HomeBookMeetRoom/SubmitSignin", "UserName", "admin", "PassWord", "admin")["Success"]);

            Assert.Contains("待办事宜", w.Page("/HomeBookMeetRoom/Accordionindex"));
            Assert.Contains(w.Json("/HomeBookMeetRoom/LoadAccordionMenu"), m => (string)m["Location"] == "/BookMRModule/MeetRoomBookInfo/BookMRHome");
            Assert.Equal("admin", (string)w.Json("/HomeBookMeetRoom/getPersoninfo")["DomainName"]);
            Assert.Contains("待办事宜", w.Page("/HomeBookMeetRoom/TWorkItemList"));
            Assert.Contains("已办事宜", w.Page("/HomeBookMeetRoom/MyFinishedWorkList"));
            foreach (var p in new[] { "Index", "about", "SupportPage", "PersonCenter", "PersonalPage" }) w.Page("/HomeBookMeetRoom/" + p);
            // An unknown domain user gets Code "-2"; signing up with the taken name "admin" gets
            // Code "2".
            Assert.Equal("-2", (string)w.Json("/HomeBookMeetRoom/DomainLogin", "UserName", "nobody-" + Guid.NewGuid())["Code"]);
            Assert.Equal("2", (string)w.Json("/HomeBookMeetRoom/SubmitSignup", "UserName", "admin", "PassWord", "x")["Code"]);
        }

        [Fact]
        public void TheTimeCheckIgnoresTheBookingItselfAndOtherRooms()
        {
            var w = Web.Admin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), r1 = NewRoom(w, "R1-" + tag), r2 = NewRoom(w, "R2-" + tag);
            string k = NewBooking(w, r1, "Self-" + tag, "2031-07-01 09:00", "2031-07-01 10:00");
            // Passing k as self excludes the booking itself, so moving it to 09:30–10:30 overlaps
            // only itself and passes.
            Assert.True((bool)Check(w, k, r1, "2031-07-01 09:30", "2031-07-01 10:30")["Success"]);
            Assert.True((bool)Check(w, "", r2, "2031-07-01 09:00", "2031-07-01 10:00")["Success"]);
            // 10:00–11:00 starts exactly when the booking ends and is accepted, so touching ends
            // do not clash; 08:00–12:00 wholly contains it and is refused.
            Assert.True((bool)Check(w, "", r1, "2031-07-01 10:00", "2031-07-01 11:00")["Success"]);
            Assert.False((bool)Check(w, "", r1, "2031-07-01 08:00", "2031-07-01 12:00")["Success"]);
        }

        [Fact]
        public void ListsFilterByManagerAndByRoom()
        {
            var w = Web.Admin();
            // The "F-" room is saved with an empty manager, so filtering by MRCName = Admin must
            // return only the managed room.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), managed = NewRoom(w, "M-" + tag), free = NewRoom(w, "F-" + tag, "");
            var byManager = w.Json(Room + "ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag, "MRCName", Admin)["rows"];
            Assert.Equal(managed, (string)byManager.Single()["MeetRoomInfo_OID"]);

            NewBooking(w, managed, "InM-" + tag, "2031-08-01 09:00", "2031-08-01 10:00");
            NewBooking(w, free, "InF-" + tag, "2031-08-01 09:00", "2031-08-01 10:00");
            // Both bookings carry the tag, so the room filter alone must be what leaves just the
            // one in the free room.
            var inFree = w.Json(Book + "ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag, "MeetRoomInfo_FK", free)["rows"];
            Assert.Equal("InF-" + tag, (string)inFree.Single()["BookMeetBookName"]);
        }
    }
}
