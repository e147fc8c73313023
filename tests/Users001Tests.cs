/*
 * Checks the 001 server's logout and user pages under the galdeVel/ prefix, including how renames
 * change which names delete and duplicate checks accept.
 */
using Xunit;

namespace galdeVel.Tests
{
    [Collection("001")]
    public class Users001Tests
    {
        private readonly Served s;

        public Users001Tests(Served001 served)
        {
            s = served;
        }

        [Fact]
        public void LogoutAnswersForASessionAndWantsAnId()
        {
            Assert.Equal("status=0", s.Get("galdeVel/logout.aspx?id=7"));
            // Any id gets status 0 from logout, while a missing id gets status=3.
            Assert.Equal("status=3", s.Get("galdeVel/logout.aspx"));
        }

        [Fact]
        public void UsersAreAddedEditedAndDeleted()
        {
            Assert.Equal("status=0", s.PostField("galdeVel/userManage.aspx?action=adduser&username=dee&groupid=1&id=1", "password", "d"));
            // Sent as GET with no password, the duplicate is still refused, because the name is
            // taken.
            Assert.Equal("status=4294901892", s.Get("galdeVel/userManage.aspx?action=adduser&username=dee&groupid=1&id=1"));
            Assert.Equal("status=0", s.PostField("galdeVel/userManage.aspx?action=edit_user&username=dee&newname=dex&newgroup=2&groupid=1&id=1", "newpassword", "d2"));
            // The edit renamed dee to dex, so deleting the old name gets the unknown-name answer.
            Assert.Equal("status=4294901891", s.Get("galdeVel/userManage.aspx?action=deleteuser&username=dee&groupid=1&id=1"));
            Assert.Equal("status=0", s.Get("galdeVel/userManage.aspx?action=deleteuser&username=dex&groupid=1&id=1"));
            // Without groupid the page answers status=4.
            Assert.Equal("status=4", s.Get("galdeVel/userManage.aspx?action=deleteuser&username=dex&id=1"));
        }
    }
}
