/*
 * Checks the stateless helpers on LSPublic and LS_incometax: image formats, allowed upload
 * extensions, IP ranges, amounts written in capitals, table search and paging, page links, folder
 * clearing, version and project name, and income tax brackets. Most cases pair a normal input with
 * an edge case such as empty, null, malformed or out-of-range values.
 */
using System;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class PublicHelperTests : DbTest
    {
        private readonly LSPublic pub = new LSPublic();

        [Fact]
        public void GetImageFormat_MapsSuffixesAndFallsBackToMemoryBmp()
        {
            // The suffix is matched without regard to case, and an unknown suffix gives MemoryBmp.
            Assert.Equal(ImageFormat.Png, pub.GetImageFormat(".PNG"));
            Assert.Equal(ImageFormat.Jpeg, pub.GetImageFormat(".jpg"));
            Assert.Equal(ImageFormat.MemoryBmp, pub.GetImageFormat(".xyz"));
        }

        [Fact]
        public void InFileList_AcceptsOnlyListedExtensions()
        {
            // Only the part after the last dot counts, in any case, and a name with no dot is
            // refused.
            Assert.True(pub.InFileList("report.final.PDF"));
            Assert.False(pub.InFileList("setup.exe"));
            Assert.False(pub.InFileList("noextension"));
        }

        [Fact]
        public void IPInList_ComparesEncodedAddressesWithTheRanges()
        {
            var dt = new DataTable();
            dt.Columns.Add("ipstar");
            dt.Columns.Add("ipend");
            dt.Rows.Add("10000000001", "10000000255");
            dt.Rows.Add("192168001000", "192168001255");

            Assert.True(pub.IPInList("192.168.1.77", dt));
            Assert.False(pub.IPInList("192.168.2.1", dt));
            // Addresses without four parts, or blank ones, are refused, not matched.
            Assert.False(pub.IPInList("192.168", dt));
            Assert.False(pub.IPInList(" ", dt));
        }

        [Theory]
        [InlineData("1236", "壹仟贰佰叁拾陆元整")]
        [InlineData("100.5", "壹佰元伍角")]
        [InlineData("100000000", "壹亿元整")]
        [InlineData("not a number", "")]
        public void NumtoChinese_WritesTheAmountInCapitals(string num, string expected)
        {
            Assert.Equal(expected, pub.NumtoChinese(num));
        }

        [Fact]
        public void DtSearch_KeepsRowsWithTheKeyInAnyColumn()
        {
            var dt = new DataTable();
            dt.Columns.Add("a");
            dt.Columns.Add("b");
            dt.Rows.Add("张飞", "办公室");
            dt.Rows.Add("刘备", "财务处");
            dt.Rows.Add("关羽", "办公楼");

            // "办公" occurs in column b of two rows. An empty key matches nothing, and a null table
            // gives an empty table instead of throwing.
            Assert.Equal(2, pub.DtSearch(dt, "办公").Rows.Count);
            Assert.Equal(0, pub.DtSearch(dt, "").Rows.Count);
            Assert.Equal(0, pub.DtSearch(null, "x").Rows.Count);
        }

        [Fact]
        public void GetStarRows_ClampsThePageIntoRange()
        {
            // The result is the first row of the page. With 45 rows at 20 per page there are 3
            // pages, so page 2 starts at 20, page 9 is clamped to page 3 and starts at 40, page 0
            // gives 0, and no rows gives 0.
            Assert.Equal(20, pub.GetStarRows(45, 20, 2));
            Assert.Equal(40, pub.GetStarRows(45, 20, 9));
            Assert.Equal(0, pub.GetStarRows(45, 20, 0));
            Assert.Equal(0, pub.GetStarRows(0, 20, 3));
        }

        [Fact]
        public void Allowpage_LinksThePagesAroundTheCurrentOneAndTheFirstAndLast()
        {
            // 200 records at 10 per page make 20 pages. Page 10 is bold, pages 8 to 12 are linked
            // around it, and [1] and [20] are added with "..." between them and that window.
            var html = pub.Allowpage(200, 10, 10, "list.aspx", "k=1&");

            Assert.StartsWith("<a href =list.aspx?k=1&Record_Per_Page=10&page=1>[1]</a> ... ", html);
            Assert.Contains("<b >[10]</b>", html);
            Assert.Contains("[8]", html);
            Assert.DoesNotContain("[7]", html);
            Assert.Contains("[12]", html);
            Assert.DoesNotContain("[13]", html);
            Assert.EndsWith("[20]</a>", html);
            // With no records no links are written at all.
            Assert.Equal("", pub.Allowpage(0, 10, 1, "list.aspx", ""));
        }

        [Fact]
        public void DtPage_SortsByTimeAndTakesThePage()
        {
            var dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("time", typeof(DateTime));
            dt.Rows.Add("c", new DateTime(2020, 3, 1));
            dt.Rows.Add("a", new DateTime(2020, 1, 1));
            dt.Rows.Add("b", new DateTime(2020, 2, 1));

            // Sorted by time the rows run a, b, c; page 2 of size 2 holds only c.
            var page = pub.DtPage(dt, "time", 2, 2);

            Assert.Single(page.Rows);
            Assert.Equal("c", page.Rows[0]["name"]);
        }

        [Fact]
        public void DelFile_EmptiesTheFolder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");

            pub.DelFile(dir);

            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void Licence_StandInRefusesSoTheProjectNameIsTheGeneralOne()
        {
            // Expects the version string "V8.00" and the general project name, which ProjectName
            // gives when the licence check refuses.
            Assert.Equal("V8.00", pub.LSOA01Ver().Ver);
            Assert.Equal("数据管理系统", pub.ProjectName());
        }

        [Theory]
        [InlineData("3000", "500", "3500", 0)]
        [InlineData("4500", "0", "3500", 30)]
        [InlineData("7500", "500", "3500", 245)]
        [InlineData("12000", "0", "3500", 1145)]
        [InlineData("20000", "0", "3500", 3120)]
        [InlineData("50000", "0", "3500", 11195)]
        [InlineData("60000", "0", "3500", 14270)]
        [InlineData("90000", "0", "3500", 25420)]
        public void Incometax_AppliesTheBracketOfTheTaxableAmount(string income, string insurance, string threshold, double expected)
        {
            // The taxable amount is income minus insurance minus threshold: 3000−500−3500 is below
            // zero and expects 0, and the other rows give 1000, 3500, 8500, 16500, 46500, 56500
            // and 86500, one in each bracket; the result is compared to six decimal places.
            Assert.Equal(expected, new LS_incometax().incometax(income, insurance, threshold), 6);
        }
    }
}
