/*
 * Checks login, logout, user management, server info and the stopped-server answer on the 002
 * server. Users are sent with the password as a form field through PostField, and the user list is
 * matched as text with its sections and numbered entries.
 */
using Xunit;

namespace galdeVel.Tests
{
    [Collection("002")]
    public class Users002Tests
    {
        private readonly Served s;

        public Users002Tests(Served002 served)
        {
            s = served;
        }

        [Fact]
        public void LoginGivesASessionForTheRightPasswordOnly()
        {
            Assert.Equal("status=0", s.PostField("userManage.aspx?action=adduser&username=ann&groupid=1&id=1", "password", "pw"));
            // A right password sent as a form field gives a session id of 1 or more.
            Assert.Matches("^status=0&id=[1-9][0-9]*$", s.PostField("login.aspx?username=ann", "password", "pw"));
            Assert.Equal("status=4294901889&id=0", s.PostField("login.aspx?username=ann", "password", "wrong"));
            // A password in the query string fails like a wrong one, so only the form field
            // counts.
            Assert.Equal("status=4294901889&id=0", s.Get("login.aspx?username=ann&password=pw"));
        }

        [Fact]
        public void LogoutAnswersForASessionAndWantsAnId()
        {
            Assert.Equal("status=0", s.Get("logout.aspx?id=7"));
            Assert.Equal("status=3", s.Get("logout.aspx"));
        }

        [Fact]
        public void UsersAreAddedEditedListedAndDeleted()
        {
            Assert.Equal("status=0", s.PostField("userManage.aspx?action=adduser&username=bob&groupid=2&id=1", "password", "b1"));
            Assert.Equal("status=4294901892", s.PostField("userManage.aspx?action=adduser&username=bob&groupid=2&id=1", "password", "b1"));
            Assert.Equal("status=0", s.PostField("userManage.aspx?action=adduser&username=root&groupid=0&id=1", "password", "r"));
            // The edit renames bob to bobby, moves him to group 1 and changes his password in one
            // call.
            Assert.Equal("status=0", s.PostField("userManage.aspx?action=edit_user&username=bob&newname=bobby&newgroup=1&groupid=0&id=1", "newpassword", "b2"));
            string list = s.Get("getUserlist.aspx?id=1");
            Assert.StartsWith("status=0&value=[Administraotrs]\n", list);
            Assert.Contains("=root;r\n", list);
            // Group 1 entries appear under [Operators] after a Number line, each as name;password
            // under its own numbered key.
            Assert.Matches("\\[Operators\\]\nNumber=[0-9]+\n(Number[0-9]+=[^\n]*\n)*Number[0-9]+=bobby;b2\n", list);
            // The rename replaced bob instead of adding a second entry.
            Assert.DoesNotContain("bob;", list);
            // The delete succeeds with groupid=0 even though bobby was moved to group 1.
            Assert.Equal("status=0", s.Get("userManage.aspx?action=deleteuser&username=bobby&groupid=0&id=1"));
            Assert.DoesNotContain("bobby", s.Get("getUserlist.aspx?id=1"));
            Assert.Equal("status=4294901891", s.Get("userManage.aspx?action=deleteuser&username=bobby&groupid=0&id=1"));
        }

        [Fact]
        public void UserManageWantsAGroupAndAnIdAndAKnownGroup()
        {
            Assert.Equal("status=4", s.Get("userManage.aspx?action=adduser&username=cy&id=1"));
            Assert.Equal("status=3", s.Get("userManage.aspx?action=adduser&username=cy&groupid=1"));
            // Group 3 is refused with 4294901893, while groups 0, 1 and 2 were accepted above.
            Assert.Equal("status=4294901893", s.Get("userManage.aspx?action=adduser&username=cy&groupid=3&id=1"));
            // An edit with neither newname nor newgroup also answers status=4, like a missing
            // groupid.
            Assert.Equal("status=4", s.Get("userManage.aspx?action=edit_user&username=cy&groupid=1&id=1"));
        }

        [Fact]
        public void ServerInfoGivesTheVersion()
        {
            Assert.Matches("^status=0&value=.+", s.Get("getServerInfo.aspx?id=1"));
        }

        [Fact]
        public void PagesSayWhenTheServerIsNotRunning()
        {
            // With the data folder moved away, pages answer status=2; login does so without
            // checking the password.
            Assert.Equal("status=2", s.Stopped(() => s.Get("getServerInfo.aspx?id=1")));
            Assert.Equal("status=2", s.Stopped(() => s.Get("login.aspx?username=ann&password=pw")));
        }
    }
}
