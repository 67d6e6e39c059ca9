/*
 * Drives LSStaff through the seeded staff 123 and 999 of 办公室, plus 300 added by AddGuan. It covers
 * adding staff with uniqueness checks on every identifier, updates, lookups, filtered and paged
 * selection, viewable departments, WeChat bindings, login with lockout and its log, password reset
 * by code, and import from a sheet. LSPublic is used only to count ls_staff rows.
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
    public class StaffTests : DbTest
    {
        private readonly LSStaff staff = new LSStaff();
        private readonly LSPublic pub = new LSPublic();

        /// <summary>
        /// SelectStaff finds a staff member by staff number or login name; the first row is used.
        /// </summary>
        private DataRow Row(string Staff)
        {
            return staff.SelectStaff(Staff).Ds.Tables[0].Rows[0];
        }

        private string Id(string Staff)
        {
            return Row(Staff)["id"].ToString();
        }

        /// <summary>
        /// The newest log row comes first, so this reads the result of the latest logged event.
        /// </summary>
        private string LastLog(string StaffId)
        {
            return staff.SelectStaffLog(StaffId).Ds.Tables[0].Rows[0]["密码验证"].ToString();
        }

        /// <summary>
        /// Asserts exactly one row and returns its staff number.
        /// </summary>
        private static string Only(LS.Model.DataSetInfo Dsinfo)
        {
            return Assert.Single(Dsinfo.Ds.Tables[0].AsEnumerable())["人员编号"].ToString();
        }

        private void AddGuan()
        {
            // The arguments are in this order: staff number, login name, password, card, name,
            // department, post, telephone and email.
            Assert.Null(staff.Ins("300", "guan", "pw300", "c300", "关羽", "财务部", "其他", "13800000300", "gy@a.com").StrException);
        }

        [Fact]
        public void Ins_RefusesAnyIdentifierInUse_ElseAddsANormalEmployedStaff()
        {
            AddGuan();
            var row = Row("guan");
            // A new staff member starts as 正常 and 在职.
            Assert.Equal(new[] { "300", "关羽", "正常", "在职" },
                new[] { row["人员编号"], row["姓名"], row["帐号状态"], row["在职状态"] }.Select(v => v.ToString()));

            // Every identifier is checked against those in use, and the message is the clashing
            // value followed by "有重复". None of the refused calls adds a row.
            Assert.Equal("123有重复", staff.Ins("123", "", "pw", "", "甲", "办公室", "无", "", "").StrException);
            Assert.Equal("guan有重复", staff.Ins("301", "guan", "pw", "", "甲", "办公室", "无", "", "").StrException);
            Assert.Equal("c300有重复", staff.Ins("301", "", "pw", "c300", "甲", "办公室", "无", "", "").StrException);
            Assert.Equal("13800000300有重复", staff.Ins("301", "", "pw", "", "甲", "办公室", "无", "13800000300", "").StrException);
            Assert.Equal("gy@a.com有重复", staff.Ins("301", "", "pw", "", "甲", "办公室", "无", "", "gy@a.com").StrException);
            // Identifiers are compared across columns as well: a staff number equal to an existing
            // login name is refused.
            Assert.Equal("guan有重复", staff.Ins("guan", "", "pw", "", "甲", "办公室", "无", "", "").StrException);
            Assert.Equal(3, pub.Rows("ls_staff"));
        }

        [Fact]
        public void GetStaffid_ProposesTheNumberAfterTheLargestNumericOne()
        {
            // The seeded largest numeric number is 999, so 1000 is proposed. A5000 is not numeric
            // and is ignored, so after 1000 exists the proposal is 1001.
            Assert.Equal("1000", staff.GetStaffid());
            staff.Ins("A5000", "", "pw", "", "甲", "办公室", "无", "", "");
            staff.Ins("1000", "", "pw", "", "乙", "办公室", "无", "", "");
            Assert.Equal("1001", staff.GetStaffid());
        }

        [Fact]
        public void UpdateStaff_PassesOverTheStaffsOwnRowAndLogsReEnabling()
        {
            var id = Id("123");
            // SetStaffZhuangtai and UpdateStaff take the row id, not the staff number.
            Assert.Null(staff.SetStaffZhuangtai(id, "禁用").StrException);
            Assert.Equal("禁用", Row("123")["帐号状态"]);

            // The staff's own identifiers do not count as repeats. Moving 帐号状态 from 禁用 back to 正常
            // writes the "状态重置为正常" log entry.
            Assert.Null(staff.UpdateStaff(id, "123", "zf", "c1", "u1", "o1", "w1", "张翼德", "办公室", "其他", "138", "zf@a.com", "正常", "在职").StrException);
            var row = Row("zf");
            Assert.Equal(new[] { "123", "张翼德", "其他", "u1", "o1", "w1", "正常" },
                new[] { row["人员编号"], row["姓名"], row["岗位"], row["unionid"], row["openid"], row["wxopenid"], row["帐号状态"] }.Select(v => v.ToString()));
            Assert.Equal("状态重置为正常", LastLog("123"));

            var id999 = Id("999");
            Assert.Equal("zf有重复", staff.UpdateStaff(id999, "999", "zf", "", "", "", "", "刘备", "办公室", "无", "", "", "正常", "在职").StrException);
            // The overload with row id, login name, telephone and email has its own conflict
            // messages; blank values raise no conflict.
            Assert.Equal("登录名有冲突，无法修改。", staff.UpdateStaff(id999, "zf", "", "").StrException);
            Assert.Equal("电话号码有冲突，无法修改。", staff.UpdateStaff(id999, "", "138", "").StrException);
            Assert.Null(staff.UpdateStaff(id, "zf", "139", "").StrException);
            Assert.Equal("139", staff.GetTel("123"));
        }

        [Fact]
        public void Edits_SetEmploymentPasswordAndDelete()
        {
            var id999 = Id("999");
            Assert.Null(staff.EditStaffZaizhi(id999, "离职").StrException);
            Assert.Equal("999", Only(staff.Select("所有", "所有", "所有", "离职")));

            // The third argument is stored as the password tag, and here a 密码重置 log row is
            // written; with tag "1" for 999 no log row appears.
            Assert.Null(staff.UpStaffPsd("123", "newpass", "0").StrException);
            Assert.Equal("0", staff.GetPsdTag("123"));
            Assert.Equal("密码重置", LastLog("123"));
            Assert.Equal("0", staff.Login("123", "newpass", "")[0]);
            staff.UpStaffPsd("999", "x", "1");
            Assert.Empty(staff.SelectStaffLog("999").Ds.Tables[0].Rows);

            Assert.Null(staff.Del(id999).StrException);
            Assert.Equal(1, pub.Rows("ls_staff"));
            // Once the row is deleted, the name lookup gives null.
            Assert.Null(staff.GetStaffName("999"));
        }

        [Fact]
        public void Finds_AnswerByIdDepartmentNameAndIdentifiers()
        {
            AddGuan();
            Assert.Equal(3, staff.GetStaff().Ds.Tables[0].Rows.Count);
            Assert.Equal("刘备", staff.GetStaff(Id("999")).Ds.Tables[0].Rows[0]["姓名"]);
            // The department and name-fragment overload matches "刘" within names. "所有" with an
            // empty fragment returns everyone.
            Assert.Equal("999", Only(staff.GetStaff("办公室", "刘")));
            Assert.Equal(3, staff.GetStaff("所有", "").Ds.Tables[0].Rows.Count);

            Assert.Equal("300", staff.GetStaffId("guan"));
            Assert.Equal("300", staff.GetStaffId("gy@a.com"));
            // An empty identifier finds nothing and gives null, and an empty card query returns no
            // rows.
            Assert.Null(staff.GetStaffId(""));
            Assert.Equal("300", Only(staff.SelectCardId("c300")));
            Assert.Empty(staff.SelectCardId("").Ds.Tables[0].Rows);
            Assert.Equal(new[] { "123", "999", "300" }, staff.SelectStaffId());
            // A staff member added through Ins has an empty password tag, and Login's first
            // element "0" means success.
            Assert.Equal(new[] { "关羽", "财务部", "0", "13800000300", "" },
                new[] { staff.GetStaffName("300"), staff.GetStaffDep("300"), staff.Login("300", "pw300", "")[0], staff.GetTel("300"), staff.GetPsdTag("300") });

            Assert.Equal("系统异常。", staff.GetStaffStaffId("123").StrException);
            Assert.Equal("系统异常。", staff.GetStaffA("guan").StrException);
        }

        [Fact]
        public void Select_FiltersOnEachFieldAndPages()
        {
            AddGuan();
            staff.SetStaffZhuangtai(Id("999"), "禁用");
            // The filters are department, post, 帐号状态 and 在职状态; "" and "所有" both leave a filter
            // off.
            Assert.Equal("300", Only(staff.Select("财务部", "", "", "")));
            Assert.Equal("300", Only(staff.Select("", "其他", "所有", "")));
            Assert.Equal("999", Only(staff.Select("所有", "", "禁用", "在职")));
            Assert.Empty(staff.Select("", "", "", "离职").Ds.Tables[0].Rows);

            // With page 2 of size 2, only the third row is on the page, while DsRowsCount still
            // reports all 3 matches.
            var page = staff.Select(2, 2, "", "", "", "");
            Assert.Equal(3, page.DsRowsCount);
            Assert.Equal("300", Only(page));
            Assert.Equal(2, staff.Select(2, 1, "办公室", "", "", "").DsRowsCount);
        }

        [Fact]
        public void ViewableDepartments_LimitWhomAStaffMaySee()
        {
            AddGuan();
            // EditDepartment sets the departments staff 123 may view, and ExistValue checks that
            // list. 999 has no list at all.
            Assert.Null(staff.EditDepartment(Id("123"), "财务部").StrException);
            Assert.True(staff.ExistValue("123", "财务部"));
            Assert.False(staff.ExistValue("123", "办公室"));
            Assert.False(staff.ExistValue("999", "财务部"));
            // RowsDepartment counts the staff 123 may view within the second argument: only 300
            // sits in 财务部, and none of the viewable ones is in 办公室.
            Assert.Equal(1, staff.RowsDepartment("123", "所有"));
            Assert.Equal(0, staff.RowsDepartment("123", "办公室"));
            Assert.Equal("300", Only(staff.GetStaffDepartment("123", "所有", 1, 10)));

            // The list is comma separated; nobody is in 人事部, and both seeded staff are in 办公室, so
            // the count is 2.
            staff.EditDepartment(Id("123"), "人事部,办公室");
            Assert.Equal(2, staff.RowsDepartment("123", ""));
            // "所有" grants every department, so all 3 staff are visible and the third one is on
            // page 2 of size 2.
            staff.EditDepartment(Id("123"), "所有");
            Assert.True(staff.ExistValue("123", "办公室"));
            Assert.Equal(3, staff.RowsDepartment("123", "所有"));
            Assert.Equal("300", Only(staff.GetStaffDepartment("123", "", 2, 2)));
        }

        [Fact]
        public void WeChat_BindingsAreFoundAgain()
        {
            // Bindings are keyed by staff number; an empty unionid matches nobody.
            Assert.Null(staff.UpdateUnIonid("123", "u-1").StrException);
            Assert.Equal("123", Only(staff.SelectStaffUnIonid("u-1")));
            Assert.Empty(staff.SelectStaffUnIonid("").Ds.Tables[0].Rows);
            Assert.Null(staff.UpdateOpenid("999", "o-9").StrException);
            Assert.Equal("o-9", staff.GetOpenId("999"));
        }

        [Fact]
        public void Login_WithTheRightPassword_GivesTheStaffAndLogsIt()
        {
            // The stored password does not contain the plain text. Login returns six strings: the
            // result code, staff number, name and department appear at positions 0, 1, 2 and 4.
            Assert.DoesNotContain("pass123", staff.GetPsd("123"));
            Assert.Equal(new[] { "0", "123", "张飞", "", "办公室", "" }, staff.Login("123", "pass123", "1.2.3.4"));
            var log = staff.SelectStaffLog("123").Ds.Tables[0].Rows[0];
            Assert.Equal(new[] { "密码", "正确", "1.2.3.4" }, new[] { log["登录方式"], log["密码验证"], log["登录IP"] }.Select(v => v.ToString()));
            // An unknown staff gets six empty strings back.
            Assert.Equal(new[] { "", "", "", "", "", "" }, staff.Login("nobody", "x", ""));
        }

        [Fact]
        public void Login_CountsWrongTriesInARow_DisablesAtTheLimit_AndLetsInAfter180Minutes_ButNotAfterADisableByAnAdmin()
        {
            // A wrong password gives code "2", and element 5 holds the tries left.
            Assert.Equal(new[] { "2", "4" }, staff.Login("123", "bad", "").Where((v, i) => i == 0 || i == 5));
            // A correct login resets the count, so the next four wrong tries again report 4, 3, 2
            // and 1.
            staff.Login("123", "pass123", "");
            for (var i = 4; i > 0; i--) Assert.Equal(i.ToString(), staff.Login("123", "bad", "")[5]);
            // The fifth wrong try in a row gives "3", disables the account and logs 禁用; after that
            // even the right password is refused.
            Assert.Equal("3", staff.Login("123", "bad", "")[0]);
            Assert.Equal("禁用", Row("123")["帐号状态"]);
            Assert.Equal("禁用", LastLog("123"));
            Assert.Equal("3", staff.Login("123", "pass123", "")[0]);

            // Moves the 禁用 log entry 181 minutes back, which is past the 180-minute wait, so the
            // next correct login succeeds and restores 正常.
            SqlHelper.Execute("UPDATE ls_stafflog SET \"登录时间\" = @p0 WHERE \"密码验证\" = '禁用'", DateTime.Now.AddMinutes(-181).ToString());
            Assert.Equal("0", staff.Login("123", "pass123", "")[0]);
            Assert.Equal("正常", Row("123")["帐号状态"]);

            // A disable set through SetStaffZhuangtai is not lifted by a correct password, neither
            // for 123 nor for 999, which has no lockout history.
            staff.SetStaffZhuangtai(Id("123"), "禁用");
            Assert.Equal("3", staff.Login("123", "pass123", "")[0]);
            staff.SetStaffZhuangtai(Id("999"), "禁用");
            Assert.Equal("3", staff.Login("999", "pass999", "")[0]);
        }

        [Fact]
        public void Log_PagesNewestFirst_AndClearKeepsTheNewestRowsOfThatStaff()
        {
            // This Ins overload writes a log row rather than a staff row; 999's single row is
            // written last.
            for (var i = 1; i <= 25; i++) staff.Ins("123", "t" + i, "张飞", "");
            staff.Ins("999", "x", "刘备", "");
            // Log pages hold 20 rows, newest first, with DsRowsCount giving all 26. Page 2 has the
            // remaining 6 rows, with the oldest, t1, last.
            var page = staff.SelectStaffLog(1);
            Assert.Equal(26, page.DsRowsCount);
            Assert.Equal(20, page.Ds.Tables[0].Rows.Count);
            Assert.Equal("x", page.Ds.Tables[0].Rows[0]["登录方式"]);
            Assert.Equal("t1", staff.SelectStaffLog(2).Ds.Tables[0].Rows[5]["登录方式"]);

            // ClearStaffLog keeps as many of that staff's newest rows as stafflognum says, here 3,
            // and leaves other staff's rows alone.
            SqlHelper.Execute("UPDATE ls_information SET stafflognum = 3");
            Assert.Null(staff.ClearStaffLog("123").StrException);
            Assert.Equal(new[] { "t25", "t24", "t23" },
                staff.SelectStaffLog("123").Ds.Tables[0].AsEnumerable().Select(r => r["登录方式"].ToString()));
            Assert.Single(staff.SelectStaffLog("999").Ds.Tables[0].Rows);
        }

        [Fact]
        public void ForgottenPassword_ChecksKeyAndAge_ThenSavesTheNewPassword()
        {
            staff.UpdateStaff(Id("123"), "", "13900000123", "zf@a.com");
            Assert.Equal("123", Only(staff.SelectMobile("13900000123")));
            Assert.Equal("123", Only(staff.SelectEmail("zf@a.com")));

            // UpdateForget stores the code. The two-argument ForgetViewReset only checks it and
            // answers "OK", and a wrong code on the three-argument form leaves the password
            // unchanged.
            Assert.Null(staff.UpdateForget("123", "8888").StrException);
            Assert.Equal("OK", staff.ForgetViewReset("123", "8888"));
            Assert.Equal("验证码不正确。", staff.ForgetViewReset("123", "1111", "bad").StrException);
            Assert.Equal("0", staff.Login("123", "pass123", "")[0]);

            // A correct code saves the new password and logs 密码重置. The code is then used up, so
            // checking it again gives "重设密码失败".
            Assert.Null(staff.ForgetViewReset("123", "8888", "newpw").StrException);
            Assert.Equal("密码重置", LastLog("123"));
            Assert.Equal("0", staff.Login("123", "newpw", "")[0]);
            Assert.Equal("重设密码失败", staff.ForgetViewReset("123", "8888"));

            staff.UpdateForget("999", "7777");
            // 重设密码 holds the code and its time as "code|time" in the current culture; 601 seconds
            // back is past the limit.
            SqlHelper.Execute("UPDATE ls_staff SET \"重设密码\" = @p0 WHERE \"人员编号\" = '999'",
                "7777|" + DateTime.Now.AddSeconds(-601).ToString(CultureInfo.CurrentCulture));
            Assert.Equal("验证码超时，请重新获取。", staff.ForgetViewReset("999", "7777"));
        }

        [Fact]
        public void Import_PadsShortPasswordsAndWritesTheSheetColumns()
        {
            // The sheet data is a DataSet with an "all" table of staff columns and a "depart"
            // table.
            var ds = new DataSet();
            var all = ds.Tables.Add("all");
            foreach (var c in new[] { "人员编号", "登录名", "智能卡", "姓名", "电话", "邮箱", "所属机构", "密码" }) all.Columns.Add(c);
            all.Rows.Add("401", "ma", "", "马超", "", "", "财务部", "12");
            all.Rows.Add("402", "", "", "黄忠", "", "", "办公室", "1234567");
            ds.Tables.Add("depart");

            var formatted = staff.DsFormant(ds);
            Assert.Equal(1, formatted.DsRowsCount);
            // InsStaff takes the Ds of DsFormant's result and adds both rows.
            Assert.Null(staff.InsStaff(formatted.Ds).StrException);

            Assert.Equal(4, pub.Rows("ls_staff"));
            var row = Row("ma");
            Assert.Equal(new[] { "401", "马超", "财务部", "无", "正常", "在职" },
                new[] { row["人员编号"], row["姓名"], row["所属机构"], row["岗位"], row["帐号状态"], row["在职状态"] }.Select(v => v.ToString()));
            // The short password "12" is padded with zeros to "120000"; the seven-character one is
            // kept as given.
            Assert.Equal("0", staff.Login("401", "120000", "")[0]);
            Assert.Equal("0", staff.Login("402", "1234567", "")[0]);

            ds.Tables["all"].Columns.Remove("人员编号");
            // Without the 人员编号 column the import fails and adds no row.
            Assert.NotNull(staff.InsStaff(ds).StrException);
            Assert.Equal(4, pub.Rows("ls_staff"));
        }
    }
}
