/*
 * Checks the LSInstall setup steps through LSPublic lookups. CreateTableLS rebuilds every table
 * with default rows and the given admin password, and InsExample adds sample data on top. TestConn
 * opens the database, and ManagerSet sets the admin password whether or not a manager row exists.
 * AllTables lists the 23 tables that CreateTableLS must leave behind.
 */
using GARTATRO.BLL;
using LS.DAL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class InstallTests : DbTest
    {
        private static readonly string[] AllTables =
        {
            "ls_information", "ls_notice", "ls_guestbook", "ls_staff", "ls_managers", "ls_code", "ls_department",
            "ls_post", "ls_permission", "ls_stafflog", "ls_forget", "ls_managerlog", "ls_exception", "ls_event",
            "ls_event_m", "ls_iplist", "ls_email", "ls_smslist", "ls_messagetype", "ls_smsnotice", "ls_wechat",
            "ls_wechatnotice", "ls_managerrank"
        };

        private readonly LSInstall install = new LSInstall();
        private readonly LSPublic pub = new LSPublic();

        [Fact]
        public void CreateTableLS_OnAFilledDatabase_StartsOverWithAllTablesAndDefaultRows()
        {
            // This runs on the already filled test database, so the zero counts below show the old
            // rows are gone, not just that new ones were added.
            Assert.Null(install.CreateTableLS("newpass").StrException);

            Assert.All(AllTables, table => Assert.True(pub.Tables(table), table));
            Assert.Equal(0, pub.Rows("ls_staff"));
            Assert.Equal(0, pub.Rows("ls_guestbook"));
            Assert.Equal(1, pub.Rows("ls_managers"));
            // The single manager row carries the password passed in.
            Assert.Equal(1, pub.Rows("ls_managers", "managerspwd", "newpass"));
            Assert.True(pub.ExistValue("ls_managers", "rank", "超级管理员"));
            Assert.True(pub.ExistValue("ls_managers", "zhuangtai", "正常"));
            Assert.Equal(1, pub.Rows("ls_information"));
            Assert.Equal(1, pub.Rows("ls_department", "department", "办公室"));
            Assert.True(pub.ExistValue("ls_post", "post", "其他"));
            Assert.True(pub.ExistValue("ls_post", "post", "无"));
            Assert.Equal(1, pub.Rows("ls_email"));
        }

        [Fact]
        public void InsExample_AddsTheSampleStaffNoticeAndGuestbookEntry()
        {
            // Starting from CreateTableLS gives an empty staff table, so each count of 1 below is
            // a sample row only.
            install.CreateTableLS("newpass");

            Assert.Null(install.InsExample("p1", "p2").StrException);

            Assert.Equal(1, pub.Rows("ls_staff", "人员编号", "123"));
            Assert.Equal(1, pub.Rows("ls_staff", "人员编号", "999"));
            Assert.Equal(1, pub.Rows("ls_notice", "department", "所有"));
            Assert.Equal(1, pub.Rows("ls_guestbook", "人员编号", "123"));
        }

        [Fact]
        public void TestConn_ReachesTheDatabase()
        {
            Assert.Null(install.TestConn().StrException);
        }

        [Fact]
        public void ManagerSet_GivesAdminANewPassword()
        {
            Assert.Null(install.ManagerSet("changed").StrException);

            Assert.Equal(1, pub.Rows("ls_managers"));
            // The existing admin row is updated rather than a second row added.
            Assert.Equal(1, pub.Rows("ls_managers", "managerspwd", "changed"));
        }

        [Fact]
        public void ManagerSet_MakesAdminWhenThereIsNone()
        {
            // Raw SQL empties the managers table so ManagerSet has no row to update.
            SqlHelper.Execute("DELETE FROM ls_managers");

            Assert.Null(install.ManagerSet("fresh").StrException);

            Assert.Equal(1, pub.Rows("ls_managers", "managersloginname", "admin"));
            Assert.Equal(1, pub.Rows("ls_managers", "managerspwd", "fresh"));
            Assert.True(pub.ExistValue("ls_managers", "rank", "超级管理员"));
        }
    }
}
