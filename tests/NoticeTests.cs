/*
 * Exercises LSNotice against a database holding one sample notice with id 1: inserting, updating
 * the fields or the attachment, and deleting. It also pages notices for a department, for a
 * manager, and with LSPublic.DtPage. The last test drops the table and checks that each call fails
 * without throwing, returning a zero id, an empty table or string, or a StrException. It also
 * checks that the failures are logged with their source.
 */
using System;
using System.Globalization;
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using LS.DAL;
using LS.DAL_SQL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class NoticeTests : DbTest
    {
        private readonly LSNotice notice = new LSNotice();

        private static string[] Titles(DataTable Dt)
        {
            return Dt.AsEnumerable().Select(row => row["title"].ToString()).ToArray();
        }

        /// <summary>
        /// Fails the test on an error or when the id does not match exactly one notice.
        /// </summary>
        private DataRow Row(int Id)
        {
            var dsinfo = notice.SelectNotice(Id.ToString());
            Assert.Null(dsinfo.StrException);
            return dsinfo.Ds.Tables[0].Rows.Cast<DataRow>().Single();
        }

        [Fact]
        public void InsNotice_ReturnsTheNewIdThatSelectNoticeFinds()
        {
            var id = notice.InsNotice("放假", "周五放假。", "办公室", "审核人", "M1", "否");

            // The sample notice holds id 1, so the first insert returns 2.
            Assert.Equal(2, id);
            var row = Row(id);
            Assert.Equal("放假", row["title"]);
            Assert.Equal("周五放假。", row["content"]);
            Assert.Equal("办公室", row["department"]);
            Assert.Equal("审核人", row["noticemanages"]);
            Assert.Equal("M1", row["managerid"]);
            Assert.Equal("否", row["noviceview"]);
            // An unknown id gives an empty table, not an error.
            Assert.Empty(notice.SelectNotice("99").Ds.Tables[0].Rows);
        }

        [Fact]
        public void Up_ChangesEveryFieldOfThatNoticeOnly()
        {
            var id = notice.InsNotice("t", "c", "办公室", "m", "M1", "否");

            var trinfo = notice.Up(id, "新标题", "新内容", "财务部", "新审核人", "M2", "是");

            Assert.Null(trinfo.StrException);
            Assert.Equal(1, trinfo.RowsCount);
            var row = Row(id);
            Assert.Equal(new object[] { "新标题", "新内容", "财务部", "新审核人", "M2", "是" },
                new[] { "title", "content", "department", "noticemanages", "managerid", "noviceview" }.Select(c => row[c]));
            // The sample notice keeps its title, so Up changes only the given id.
            Assert.Equal("公告：系统开始测试", Row(1)["title"]);
        }

        [Fact]
        public void Attachment_IsSetThenRead()
        {
            // No attachment and an unknown id both give an empty string.
            Assert.Equal("", notice.GetAttachment("1"));

            // This two-argument Up sets only the attachment.
            Assert.Null(notice.Up("1", "a.docx").StrException);

            Assert.Equal("a.docx", notice.GetAttachment("1"));
            Assert.Equal("", notice.GetAttachment("99"));
        }

        [Fact]
        public void Select_PagesTheDepartmentsAndAllDepartmentsNoticesNewestFirst()
        {
            notice.InsNotice("办1", "c", "办公室", "m", "M1", "否");
            notice.InsNotice("财1", "c", "财务部", "m", "M1", "否");
            notice.InsNotice("所有2", "c", "所有", "m", "M1", "否");
            notice.InsNotice("办2", "c", "办公室", "m", "M1", "否");

            // A department sees its own notices and those for 所有, newest first; page 2 holds 办1
            // and the sample notice.
            Assert.Equal(new[] { "办2", "所有2" }, Titles(notice.Select(1, 2, "办公室")));
            Assert.Equal(new[] { "办1", "公告：系统开始测试" }, Titles(notice.Select(2, 2, "办公室")));
            // A page past the end is empty.
            Assert.Empty(Titles(notice.Select(3, 2, "办公室")));
            // 财务部 sees 所有2, its own 财1 and the sample notice, but no 办公室 notice.
            Assert.Equal(new[] { "所有2", "财1", "公告：系统开始测试" }, Titles(notice.Select(1, 10, "财务部")));
        }

        [Fact]
        public void DtPage_PagesTheSelectedNoticesByTheirTimeOldestFirst()
        {
            // Moving the sample a day back makes its time strictly earlier than the new notice's,
            // so the order by addtime is fixed.
            SqlHelper.Execute("UPDATE ls_notice SET addtime = @p0", DateTime.Now.AddDays(-1).ToString(CultureInfo.CurrentCulture));
            notice.InsNotice("放假", "c", "办公室", "m", "M1", "否");
            var notices = notice.Select(1, 10, "办公室");

            // DtPage orders the fetched table by addtime, oldest first, and takes page 1 of size
            // 1; page 2 holds the newer notice.
            Assert.Equal(new[] { "公告：系统开始测试" }, Titles(new LSPublic().DtPage(notices, "addtime", 1, 1)));
            Assert.Equal(new[] { "放假" }, Titles(new LSPublic().DtPage(notices, "addtime", 2, 1)));
        }

        [Fact]
        public void SelectM_PagesWhatThatManagerPublished()
        {
            notice.InsNotice("a", "c", "办公室", "m", "M1", "否");
            notice.InsNotice("b", "c", "办公室", "m", "M2", "否");
            notice.InsNotice("c", "c", "所有", "m", "M1", "否");

            // M1 published a and c; newest first, c fills page 1 and a fills page 2, while M2's
            // notice is left out.
            Assert.Equal(new[] { "c" }, Titles(notice.SelectM(1, 1, "M1")));
            Assert.Equal(new[] { "a" }, Titles(notice.SelectM(2, 1, "M1")));
            // The sample notice belongs to manager id 1234567890.
            Assert.Equal(new[] { "公告：系统开始测试" }, Titles(notice.SelectM(1, 10, "1234567890")));
        }

        [Fact]
        public void DelNotice_RemovesThatNotice()
        {
            var id = notice.InsNotice("a", "c", "所有", "m", "M1", "否");

            Assert.Equal(1, notice.DelNotice(id.ToString()).RowsCount);

            // Only the sample notice remains.
            Assert.Equal(new[] { "公告：系统开始测试" }, Titles(notice.Select(1, 10, "办公室")));
        }

        [Fact]
        public void WithoutTheTable_CallsFailAndAreLogged()
        {
            // Dropping ls_notice makes every call below fail.
            new LSPublic().DelTable(new[] { "ls_notice" });

            // InsNotice reports failure as id 0.
            Assert.Equal(0, notice.InsNotice("a", "c", "所有", "m", "M1", "否"));
            Assert.Empty(notice.Select(1, 10, "办公室").Rows);
            Assert.Empty(notice.SelectM(1, 10, "M1").Rows);
            Assert.Equal("", notice.GetAttachment("1"));
            Assert.NotNull(notice.SelectNotice("1").StrException);
            Assert.NotNull(notice.DelNotice("1").StrException);
            // The log names the source file and method of each failure.
            var sources = new LS_Exception().selectexception().Ds.Tables[0].AsEnumerable().Select(row => row["source"].ToString());
            Assert.Contains("LSNoticeDAO.cs InsNotice", sources);
            Assert.Contains("LSNoticeDAO.cs Select", sources);
            Assert.Contains("LSNoticeDAO.cs GetAttachment", sources);
        }
    }
}
