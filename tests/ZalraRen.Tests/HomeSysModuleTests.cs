/*
 * Tests for the system home controller and the error pages, run over HTTP through the Web helper.
 * They cover password and unknown-user sign-in replies, the cookies a good sign-in sets, the menu
 * and work lists, the redirect for callers not signed in, and sign-up with a name already taken.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace ZalraRen.Tests
{
    public class HomeSysModuleTests
    {
        [Fact]
        public void SignInSetsTheUserAndOrganizationCookies()
        {
            var w = new Web();
            Assert.Contains("登录", w.Page("/HomeSysModule/SignIn"));
            var wrong = w.Json("/HomeSysModule/SubmitSignin", "UserName", "admin", "PassWord", "not-admin");
            Assert.False((bool)wrong["Success"]);
            Assert.Equal("密码错误", (string)wrong["Message"]);
            var nobody = w.Json("/HomeSysModule/SubmitSignin", "UserName", "nobody", "PassWord", "admin");
            // A wrong password and an unknown user fail differently: the former by message, the
            // latter with Code "-2".
            Assert.Equal("-2", (string)nobody["Code"]);

            var ok = w.Json("/HomeSysModule/SubmitSignin", "UserName", "admin", "PassWord", "admin");
            Assert.True((bool)ok["Success"]);
            // Cookies are read from the helper's container for the base URL; after sign-in it must
            // hold LoginUserKey and UserOrganizeOid set to the admin organization id.
            var cookies = w.Cookies.GetCookies(new System.Uri(Web.BaseUrl)).Cast<Cookie>().ToDictionary(c => c.Name, c => c.Value);
            Assert.True(cookies.ContainsKey("LoginUserKey"));
            Assert.Equal("00000000-0000-0000-0000-000000000001", cookies["UserOrganizeOid"]);
            var me = w.Json("/HomeSysModule/getPersoninfo");
            // The field name is spelled UserDoamin in the reply, and the test reads it as it
            // stands.
            Assert.Equal("admin", (string)me["UserDoamin"]);
            Assert.True((bool)w.Json("/HomeSysModule/getAdminRole", "userId", (string)me["UserOID"])["Success"]);
        }

        [Fact]
        public void HomeShowsTheToDoListAndTheMenu()
        {
            var w = Web.Admin();
            Assert.Contains("待办事宜", w.Page("/HomeSysModule/Accordionindex"));
            var menu = w.Json("/HomeSysModule/LoadAccordionMenu");
            Assert.Contains(menu, m => (string)m["Location"] == "/HomeSysModule/MyFinishedWorkList");
            Assert.Contains("已办事宜", w.Page("/HomeSysModule/MyFinishedWorkList"));
        }

        [Fact]
        public void HomeWithoutSignInGoesToTheErrorPage()
        {
            var r = new Web().Get("/HomeSysModule/Accordionindex");
            Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
            // Without a sign-in, Accordionindex answers with a redirect whose target begins with
            // /Support/ErrorInit.
            Assert.StartsWith("/Support/ErrorInit", r.Headers.Location.OriginalString);
        }

        [Fact]
        public void SignUpRefusesATakenLoginName()
        {
            var m = new Web().Json("/HomeSysModule/SubmitSignup", "UserName", "admin", "PassWord", "x");
            Assert.Equal("2", (string)m["Code"]);
        }

        [Fact]
        public void ErrorPagesShowTheirMessage()
        {
            var w = new Web();
            // ErrorInit shows the Message query value, with "+" decoded as a space.
            Assert.Contains("no such record", w.Page("/Support/ErrorInit?Message=no+such+record&Code=2"));
            Assert.Contains("404", w.Page("/Support/ErrorInit404"));
        }
    }
}
