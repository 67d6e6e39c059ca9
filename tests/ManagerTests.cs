/*
 * Exercises LSManager login, account upkeep, permission lists and the login log. As the tests read
 * it, element 0 of the array Login returns is the outcome: 0 let in, 1 unknown login name, 2 wrong
 * password, 3 disabled. Elements 1 to 3 are name, id number and rank, and element 4 is the number
 * of wrong tries left. Five wrong passwords in a row disable the account and write a 禁用 log row; a
 * disabled account opens again once that row is more than 180 minutes old. The helpers read the
 * log newest first.
 */
using System;
using System.Globalization;
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using LS.DAL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class ManagerTests : DbTest
    {
        private readonly LSManager manager = new LSManager();
        private readonly LSPublic pub = new LSPublic();

        /// <summary>
        /// Gives null instead of throwing when no manager has that login name, which the deletion
        /// tests rely on.
        /// </summary>
        private DataRow Row(string LoginName)
        {
            return manager.SelectManagerLoginName(LoginName).Ds.Tables[0].Rows.Cast<DataRow>().SingleOrDefault();
        }

        /// <summary>
        /// Reads the 密码验证 outcome of each row on log page 1, newest first.
        /// </summary>
        private string[] Results()
        {
            return manager.SelectManagerLog(1).Ds.Tables[0].Rows.Cast<DataRow>().Select(row => row["密码验证"].ToString()).ToArray();
        }

        private void Disable()
        {
            // Five wrong passwords in a row, enough to disable the account.
            for (var i = 0; i < 5; i++) manager.Login("admin", "bad", "1.2.3.4");
        }

        /// <summary>
        /// Moves the time of every 禁用 log row to the given moment, formatted with the current
        /// culture, so the 180-minute window can be tested without waiting.
        /// </summary>
        private void ForbidAt(DateTime Time)
        {
            SqlHelper.Execute("UPDATE ls_managerlog SET \"登录时间\" = @p0 WHERE \"密码验证\" = '禁用'", Time.ToString(CultureInfo.CurrentCulture));
        }

        [Fact]
        public void Login_RightPasswordLetsInAndIsLogged_UnknownNameIsRefused()
        {
            var result = manager.Login("admin", AdminPassword, "1.2.3.4");

            Assert.Equal(new[] { "0", "管理员", "1234567890", "超级管理员" }, result.Take(4));
            var row = manager.SelectManagerLog(1).Ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "admin", "1.2.3.4", "正确" }, new[] { row["登录名"], row["登录IP"], row["密码验证"] });
            // An unknown login name fails with outcome 1 even with the admin password.
            Assert.Equal("1", manager.Login("nobody", AdminPassword, "1.2.3.4")[0]);
        }

        [Fact]
        public void Login_WrongPasswordsCountDownFromTheLastRunThenDisable()
        {
            // One wrong try leaves 4; the correct login after it resets the run.
            Assert.Equal("4", manager.Login("admin", "bad", "")[4]);
            Assert.Equal("0", manager.Login("admin", AdminPassword, "")[0]);
            foreach (var left in new[] { "4", "3", "2", "1" })
            {
                var result = manager.Login("admin", "bad", "");
                // Each further wrong try reports outcome 2 and one fewer try left, from 4 down to
                // 1.
                Assert.Equal(new[] { "2", left }, new[] { result[0], result[4] });
            }

            // The fifth wrong try in the run disables the account, and from then on even the right
            // password gives outcome 3.
            Assert.Equal("3", manager.Login("admin", "bad", "")[0]);
            Assert.Equal("禁用", Row("admin")["zhuangtai"]);
            Assert.Equal("禁用", Results()[0]);
            Assert.Equal("3", manager.Login("admin", AdminPassword, "")[0]);
        }

        [Fact]
        public void Login_DisabledAccountIsLetInOnly180MinutesAfterItsDisableRow_AndALaterDisableByAnAdminHolds()
        {
            Disable();
            // 170 minutes is inside the 180-minute window, so the account stays shut.
            ForbidAt(DateTime.Now.AddMinutes(-170));
            Assert.Equal("3", manager.Login("admin", AdminPassword, "")[0]);

            ForbidAt(DateTime.Now.AddMinutes(-181));
            // 181 minutes is past the window, so login succeeds and the status goes back to 正常. A
            // reset row is logged between the success and the old disable row.
            Assert.Equal("0", manager.Login("admin", AdminPassword, "")[0]);
            Assert.Equal("正常", Row("admin")["zhuangtai"]);
            Assert.Equal(new[] { "正确", "状态重置为正常", "禁用" }, Results().Take(3));
            // The reset starts a fresh run, so one wrong try leaves 4.
            Assert.Equal("4", manager.Login("admin", "bad", "")[4]);

            // Disabling through UpdateManager keeps the account shut even though the only 禁用 log
            // row is older than 180 minutes.
            manager.UpdateManager(Row("admin")["id"].ToString(), "admin", "管理员", "1234567890", "超级管理员", "禁用");
            Assert.Equal("3", manager.Login("admin", AdminPassword, "")[0]);
            Assert.Equal("禁用", Row("admin")["zhuangtai"]);
        }

        [Fact]
        public void Login_AccountDisabledWithoutADisableRowStaysShut()
        {
            manager.UpdateManager(Row("admin")["id"].ToString(), "admin", "管理员", "1234567890", "超级管理员", "禁用");

            // With no 禁用 log row to time from, the status set by UpdateManager holds.
            Assert.Equal("3", manager.Login("admin", AdminPassword, "")[0]);
            Assert.Equal("禁用", Row("admin")["zhuangtai"]);
        }

        [Fact]
        public void InsManager_AddsAManagerAndRefusesADuplicateLoginNameOrIdNumber()
        {
            Assert.Null(manager.InsManager("zhang", "p1", "张三", "111", "普通", "正常").StrException);

            // The range [..4] takes outcome, name, id number and rank.
            Assert.Equal(new[] { "0", "张三", "111", "普通" }, manager.Login("zhang", "p1", "")[..4]);
            Assert.Equal(Row("zhang")["id"].ToString(), manager.GetId("111"));
            // GetId gives an empty string for an unknown id number.
            Assert.Equal("", manager.GetId("999"));
            Assert.Equal("普通", manager.SelectRankList("zhang"));
            // The same login name with a new id number, and a new login name with a used id
            // number, are both refused with one message, and no row is written.
            Assert.Equal("登录名或证件号有重复。", manager.InsManager("zhang", "p", "x", "222", "普通", "正常").StrException);
            Assert.Equal("登录名或证件号有重复。", manager.InsManager("li", "p", "x", "111", "普通", "正常").StrException);
            Assert.Null(Row("li"));
        }

        [Fact]
        public void UpdateManager_SetsThePassword()
        {
            Assert.Null(manager.UpdateManager(Row("admin")["id"].ToString(), "new123").StrException);

            Assert.Equal("0", manager.Login("admin", "new123", "")[0]);
            // The old password now counts as wrong.
            Assert.Equal("2", manager.Login("admin", AdminPassword, "")[0]);
        }

        [Fact]
        public void UpdateManager_SetsTheDetailsAndEndsTheRunOfWrongPasswords()
        {
            manager.Login("admin", "bad", "");
            manager.Login("admin", "bad", "");

            // Two wrong tries are on record before the update.
            Assert.Null(manager.UpdateManager(Row("admin")["id"].ToString(), "admin", "老王", "555", "普通", "正常").StrException);

            var row = Row("admin");
            Assert.Equal(new object[] { "老王", "555", "普通", "正常" }, new[] { row["managersname"], row["shenfenzheng"], row["rank"], row["zhuangtai"] });
            // After the update a wrong try leaves 4 again, so saving the details ends the run.
            Assert.Equal("4", manager.Login("admin", "bad", "")[4]);
        }

        [Fact]
        public void DelManager_DeletesButKeepsTheLastSuperAdministrator()
        {
            manager.InsManager("zhang", "p1", "张三", "111", "普通", "正常");
            Assert.Null(manager.DelManager("zhang").StrException);
            Assert.Null(Row("zhang"));

            // Deleting the only super administrator is refused and the row stays.
            Assert.Equal("系统应至少保留一位超级管理员", manager.DelManager("admin").StrException);
            Assert.NotNull(Row("admin"));

            manager.InsManager("boss", "p2", "老板", "222", "超级管理员", "正常");
            // Once another super administrator exists, admin can be deleted.
            Assert.Null(manager.DelManager("admin").StrException);
            Assert.Null(Row("admin"));
        }

        [Fact]
        public void SelectManagerStaff_ShowsTheRanksOfManagersWhoAreNotSuperAdministrators()
        {
            manager.InsManager("zhang", "p1", "张三", "111", "普通", "正常");
            manager.InsManager("li", "p2", "李四", "222", "普通", "正常");
            manager.InsRank("zhang", new[] { "公告", "留言" });

            // Maps each login name to the rank column as SelectManagerStaff shows it.
            var ranks = manager.SelectManagerStaff().Rows.Cast<DataRow>().ToDictionary(row => row["managersloginname"].ToString(), row => row["rank"].ToString());

            Assert.Equal("超级管理员", ranks["admin"]);
            // A manager with permissions shows them joined with 、 in the order given to InsRank; a
            // manager with none shows an empty string.
            Assert.Equal("公告、留言", ranks["zhang"]);
            Assert.Equal("", ranks["li"]);
            // SelectRank lists the managers of that rank, here in the order they were added.
            Assert.Equal(new object[] { "zhang", "li" }, manager.SelectRank("普通").Ds.Tables[0].Rows.Cast<DataRow>().Select(row => row["managersloginname"]));
        }

        [Fact]
        public void Ranks_AreAddedUpdatedFoundByRankAndDeleted()
        {
            manager.InsRank("zhang", new[] { "公告", "留言" });
            manager.InsRank("li", new[] { "留言" });
            Assert.Equal(new[] { "公告", "留言" }, manager.SelectRankArr("zhang"));

            manager.UpRank("zhang", new[] { "留言", "短信" });
            Assert.Equal(new[] { "留言", "短信" }, manager.SelectRankArr("zhang"));
            // UpRank on a name with no permission row creates one.
            manager.UpRank("wang", new[] { "公告" });
            Assert.Equal(new[] { "公告" }, manager.SelectRankArr("wang"));
            // Sorting in the test keeps the check independent of the order SelectRankM returns.
            Assert.Equal(new[] { "zhang", "li" }, manager.SelectRankM("留言").OrderByDescending(x => x));

            Assert.Null(manager.DelRank("zhang").StrException);
            Assert.Empty(manager.SelectRankArr("zhang"));
            Assert.Equal(new[] { "li" }, manager.SelectRankM("留言"));
        }

        /// <summary>
        /// A fixed day plus Minute minutes, formatted with the current culture, so a larger Minute
        /// gives a later log time.
        /// </summary>
        private static string Time(int Minute)
        {
            return new DateTime(2026, 1, 1).AddMinutes(Minute).ToString(CultureInfo.CurrentCulture);
        }

        [Fact]
        public void SelectManagerLog_GivesPagesOf20NewestFirstWithTheTotal()
        {
            // 25 rows, at minutes 1 to 25.
            for (var i = 1; i <= 25; i++) manager.InsManagerLog("admin", Time(i), "", "正确");

            var first = manager.SelectManagerLog(1);
            // Page 9 is past the end and gives the last page, which holds the five oldest rows.
            var last = manager.SelectManagerLog(9);

            Assert.Equal(25, first.DsRowsCount);
            Assert.Equal(20, first.Ds.Tables[0].Rows.Count);
            Assert.Equal(new DateTime(2026, 1, 1, 0, 25, 0), first.Ds.Tables[0].Rows[0]["登录时间"]);
            // 25 rows in pages of 20 leave 5 on the last page, newest first.
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }, last.Ds.Tables[0].Rows.Cast<DataRow>().Select(row => ((DateTime)row["登录时间"]).Minute));
        }

        [Fact]
        public void ClearManagerLog_KeepsTheNewestRowsOfThatManagerOnly()
        {
            // 103 admin rows at minutes 1 to 103, plus one zhang row at minute 0, which survives
            // clearing zhang.
            for (var i = 1; i <= 103; i++) manager.InsManagerLog("admin", Time(i), "", "正确");
            manager.InsManagerLog("zhang", Time(0), "", "正确");
            manager.ClearManagerLog("zhang");

            Assert.Null(manager.ClearManagerLog("admin").StrException);

            // Clearing admin keeps its newest 100 rows, drops minutes 1 to 3 and leaves zhang's
            // row alone.
            Assert.Equal(100, pub.Rows("ls_managerlog", "登录名", "admin"));
            Assert.False(pub.ExistValue("ls_managerlog", "登录时间", Time(3)));
            Assert.True(pub.ExistValue("ls_managerlog", "登录时间", Time(4)));
            Assert.True(pub.ExistValue("ls_managerlog", "登录时间", Time(0)));
        }
    }
}
