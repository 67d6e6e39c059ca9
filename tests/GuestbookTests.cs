/*
 * Exercises LSGuestbook against a database holding one sample entry with id 1: inserting,
 * replying, paging over all entries, one staff number's or one department's, and deleting. The
 * paging tests first add five entries, six in all, and check both the page contents and
 * DsRowsCount, which holds the total of matching entries, not the page size.
 */
using System;
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using LS.Model;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class GuestbookTests : DbTest
    {
        private readonly LSGuestbook book = new LSGuestbook();

        /// <summary>
        /// Fails the test on any error, then lists the content column in row order.
        /// </summary>
        private static string[] Contents(DataSetInfo Dsinfo)
        {
            Assert.Null(Dsinfo.StrException);
            return Dsinfo.Ds.Tables[0].AsEnumerable().Select(row => row["content"].ToString()).ToArray();
        }

        /// <summary>After the sample entry (id 1, 123 of 办公室): 2 of 123 in 办公室, then 3 of 456 in 财务部.</summary>
        private void AddFive()
        {
            foreach (var (staff, dept, text) in new[]
                { ("123", "办公室", "a"), ("456", "财务部", "b"), ("123", "办公室", "c"), ("456", "财务部", "d"), ("456", "财务部", "e") })
            {
                Assert.Null(book.Ins(staff, "某人", dept, text).StrException);
            }
        }

        [Fact]
        public void Ins_AddsAnEntryThatSelectGuestbookFinds()
        {
            book.Ins("999", "刘备", "办公室", "你好");

            // The sample entry holds id 1, so the first insert gets id 2.
            var row = book.SelectGuestbook("2").Ds.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("999", row["人员编号"]);
            Assert.Equal("刘备", row["name"]);
            Assert.Equal("办公室", row["department"]);
            Assert.Equal("你好", row["content"]);
            Assert.IsType<DateTime>(row["addtime"]);
            // A new entry has no reply yet: replytime is null in the database, while reply is an
            // empty string.
            Assert.Equal(DBNull.Value, row["replytime"]);
            Assert.Equal("", row["reply"]);
            // An unknown id gives an empty table rather than an error.
            Assert.Empty(book.SelectGuestbook("99").Ds.Tables[0].Rows);
        }

        [Fact]
        public void Up_RecordsTheReplyAndItsTime()
        {
            var trinfo = book.Up("1", "在个人设置中修改。", "管理员", "1234567890");

            Assert.Null(trinfo.StrException);
            // RowsCount is the number of entries changed, 1 for an existing id.
            Assert.Equal(1, trinfo.RowsCount);
            var row = book.SelectGuestbook("1").Ds.Tables[0].Rows[0];
            Assert.Equal("在个人设置中修改。", row["reply"]);
            Assert.Equal("管理员", row["managename"]);
            Assert.Equal("1234567890", row["manageid"]);
            Assert.IsType<DateTime>(row["replytime"]);
            // The reply leaves the original question untouched.
            Assert.Equal("咨询：我的密码如何更改？", row["content"]);
        }

        [Fact]
        public void SelectGuestbook_PagesAllEntriesNewestFirstWithTheTotal()
        {
            AddFive();

            var page = book.SelectGuestbook(4, 2);

            // Six entries in pages of 4: page 2 holds the two oldest.
            Assert.Equal(new[] { "a", "咨询：我的密码如何更改？" }, Contents(page));
            Assert.Equal(6, page.DsRowsCount);
            Assert.Equal(new[] { "e", "d", "c", "b" }, Contents(book.SelectGuestbook(4, 1)));
            // A page past the end gives the last page again rather than an empty one.
            Assert.Equal(new[] { "a", "咨询：我的密码如何更改？" }, Contents(book.SelectGuestbook(4, 9)));
        }

        [Fact]
        public void SelectGuestbook_ByStaffNumber_PagesThatStaffsEntries()
        {
            AddFive();

            var page = book.SelectGuestbook(2, 2, "123");

            // Staff 123 has the sample entry, a and c; page 2 of size 2 holds only the oldest.
            Assert.Equal(new[] { "咨询：我的密码如何更改？" }, Contents(page));
            Assert.Equal(3, page.DsRowsCount);
            Assert.Equal(new[] { "c", "a" }, Contents(book.SelectGuestbook(2, 1, "123")));
            Assert.Equal(0, book.SelectGuestbook(2, 1, "000").DsRowsCount);
            // An unknown staff number gives a zero total and an empty table, not an error.
            Assert.Empty(Contents(book.SelectGuestbook(2, 1, "000")));
        }

        [Fact]
        public void SelectGuestbookDepartment_PagesOneDepartmentOrAll()
        {
            AddFive();

            var page = book.SelectGuestbookDepartment(2, 2, "财务部");
            Assert.Equal(new[] { "b" }, Contents(page));
            Assert.Equal(3, page.DsRowsCount);

            // The department value 所有 selects every department, so all six entries count and page
            // 2 of size 2 holds c and b.
            var all = book.SelectGuestbookDepartment(2, 2, "所有");
            Assert.Equal(new[] { "c", "b" }, Contents(all));
            Assert.Equal(6, all.DsRowsCount);
        }

        [Fact]
        public void DelGuestBook_RemovesThatEntry()
        {
            book.Ins("999", "刘备", "办公室", "你好");

            Assert.Equal(1, book.DelGuestBook("1").RowsCount);

            // Only the entry added here remains, and the total drops to 1.
            Assert.Equal(new[] { "你好" }, Contents(book.SelectGuestbook(10, 1)));
            Assert.Equal(1, book.SelectGuestbook(10, 1).DsRowsCount);
        }
    }
}
