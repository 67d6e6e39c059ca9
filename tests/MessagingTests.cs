/*
 * Exercises LSSms, which keeps SMS accounts and templates, LSWechat, which keeps one settings row
 * and its templates, and LSMessageType, which keeps an ordered list of message types. All run
 * against the test database. Templates of both kinds are unique by category, and both template
 * lists show the module codes wx and ys under module names in the modular column.
 */
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class MessagingTests : DbTest
    {
        /// <summary>
        /// Reads one column of every row as text, in row order.
        /// </summary>
        private static string[] Column(DataTable Dt, string Name)
        {
            return Dt.AsEnumerable().Select(row => row[Name].ToString()).ToArray();
        }

        [Fact]
        public void SmsAccounts_AreKeptByNameAndFoundByStatus()
        {
            var sms = new LSSms();
            Assert.Null(sms.InsSms("u1", "p1", "0", "c1", "【旧】", "甲").StrException);
            Assert.Null(sms.InsSms("u2", "p2", "0", "c2", "【办公室】", "乙").StrException);
            // UpdateSmsSet finds the account by its name, the last argument, and replaces the
            // other fields.
            Assert.Null(sms.UpdateSmsSet("u2x", "p2x", "1", "c2x", "【办公室】", "乙").StrException);

            var row = sms.SelectSmsSet("乙").Ds.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { "u2x", "p2x", "1", "c2x" }, new[] { "userid", "passwd", "status", "channel" }.Select(c => row[c].ToString()));
            // Only the account with status 1 is found; GetSign and GetSmsName read that account's
            // sign and name.
            Assert.Equal(new[] { "乙" }, Column(sms.SelectSmsSetStatus("1").Ds.Tables[0], "smsname"));
            Assert.Equal("【办公室】", sms.GetSign("1"));
            Assert.Equal("乙", sms.GetSmsName("1"));
            // The other account keeps its values.
            Assert.Equal("u1", sms.SelectSmsSet("甲").Ds.Tables[0].Rows[0]["userid"]);
        }

        [Fact]
        public void SmsTemplates_AreUniqueByCategoryAndShowModuleNames()
        {
            var sms = new LSSms();
            Assert.Null(sms.InsSmsNotice("wx", "报修受理", "乙", "T001", "【办公室】").StrException);
            Assert.Null(sms.InsSmsNotice("ys", "文印完成", "乙", "T002", "【办公室】").StrException);
            // A new instance refuses the category 报修受理, already used, even with another module and
            // template, so the refusal does not depend on instance state.
            Assert.Equal("模板已经存在。", new LSSms().InsSmsNotice("ys", "报修受理", "乙", "T003", "【办公室】").StrException);

            var all = sms.SelectSmsNotice().Ds.Tables[0];
            // Module codes wx and ys come back as 网络报修 and 文印管理.
            Assert.Equal(new[] { "网络报修", "文印管理" }, Column(all, "modular"));
            Assert.Equal(new[] { "T001", "T002" }, Column(all, "template"));

            var one = sms.SelectSmsNotice("文印完成").Ds.Tables[0];
            Assert.Equal(new[] { "T002" }, Column(one, "template"));
            // DelSmsNotice takes the numeric id.
            Assert.Null(sms.DelSmsNotice(System.Convert.ToInt32(one.Rows[0]["id"])).StrException);
            Assert.Equal(new[] { "T001" }, Column(sms.SelectSmsNotice().Ds.Tables[0], "template"));
        }

        [Fact]
        public void InsWechat_SavesTheFirstTimeAndLater()
        {
            var wechat = new LSWechat();
            Assert.Null(wechat.InsWechat("app1", "secret1", "open1", "opensecret1", "a.example.com").StrException);
            Assert.Equal(new[] { "app1" }, Column(wechat.SelectWechat().Ds.Tables[0], "appid"));

            // A second InsWechat replaces the first settings rather than adding a row, as the
            // Single below shows.
            Assert.Null(wechat.InsWechat("app2", "secret2", "open2", "opensecret2", "b.example.com").StrException);
            // UpdateWechat sets only the access token.
            Assert.Null(wechat.UpdateWechat("token2").StrException);

            var row = wechat.SelectWechat().Ds.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { "app2", "secret2", "open2", "opensecret2", "b.example.com", "token2" },
                new[] { "appid", "appsecret", "openappid", "openappsecret", "domain", "accesstoken" }.Select(c => row[c].ToString()));
        }

        [Fact]
        public void WechatTemplates_AreUniqueByCategoryAndShowModuleNames()
        {
            var wechat = new LSWechat();
            Assert.Null(wechat.Ins("wx", "报修受理", "W001").StrException);
            Assert.Null(wechat.Ins("ys", "文印完成", "W002").StrException);
            Assert.Equal("模板已经存在。", new LSWechat().Ins("ys", "报修受理", "W003").StrException);

            var all = wechat.SelectWechatNotice().Ds.Tables[0];
            Assert.Equal(new[] { "网络报修", "文印管理" }, Column(all, "modular"));
            // GetWechatTemplate looks a template up by its category.
            Assert.Equal("W002", wechat.GetWechatTemplate("文印完成"));

            Assert.Null(wechat.Del(all.Rows[1]["id"].ToString()).StrException);
            Assert.Equal(new[] { "W001" }, Column(wechat.SelectWechatNotice().Ds.Tables[0], "template"));
            // After the delete the lookup gives an empty string, not an error.
            Assert.Equal("", wechat.GetWechatTemplate("文印完成"));
        }

        [Fact]
        public void MessageTypes_AreAddedReorderedAndDeleted()
        {
            var types = new LSMessageType();
            // UpdateMessageType adds a type that is not there yet, with the given sort number.
            Assert.Null(types.UpdateMessageType("通知", 2).StrException);
            Assert.Null(types.UpdateMessageType("公告", 1).StrException);
            Assert.Null(types.UpdateMessageType("会议", 3).StrException);
            // Types are listed by their number, lowest first.
            Assert.Equal(new[] { "公告", "通知", "会议" }, Column(types.SelectMessageType().Ds.Tables[0], "messagetype"));

            // Setting 会议 to 0 moves it ahead of 公告, which has 1.
            Assert.Null(types.UpdateMessageType("会议", 0).StrException);
            Assert.Null(types.DelMessage("通知").StrException);
            Assert.Equal(new[] { "会议", "公告" }, Column(types.SelectMessageType().Ds.Tables[0], "messagetype"));
        }
    }
}
