/*
 * Tests LSCode against a freshly installed database by comparing whole tables, each flattened to
 * one text line per row.
 */
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class CodeTests : DbTest
    {
        private readonly LSCode code = new LSCode();

        /// <summary>
        /// Joining the five columns per row lets a whole table be checked with a single
        /// Assert.Equal on a string array.
        /// </summary>
        private static string[] Rows(DataTable Table)
        {
            return Table.AsEnumerable().Select(row => string.Join(",", row["codetype"], row["codewidth"], row["fontsize"], row["space"], row["codeorder"])).ToArray();
        }

        [Fact]
        public void InsCode_AddsATypeThenUpdatesThatRow()
        {
            Assert.Null(code.insCode("条形码", 100, 12, 2, 2).StrException);
            Assert.Null(code.insCode("二维码", 80, 10, 1, 3).StrException);
            // Inserting a type that already exists is expected to update its one row, so RowsCount
            // is 1 and no second 条形码 row appears.
            var trinfo = code.insCode("条形码", 120, 14, 3, 1);

            Assert.Null(trinfo.StrException);
            Assert.Equal(1, trinfo.RowsCount);
            Assert.Equal(new[] { "条形码,120,14,3,1" }, Rows(code.SelectCode("条形码").Ds.Tables[0]));
            // The updated row now has codeorder 1 and comes before 二维码's 3, so the full list
            // changes order as well.
            Assert.Equal(new[] { "条形码,120,14,3,1", "二维码,80,10,1,3" }, Rows(code.SelectCode().Ds.Tables[0]));
        }

        [Fact]
        public void DelCode_RemovesOnlyThatType()
        {
            code.insCode("条形码", 100, 12, 2, 1);
            code.insCode("二维码", 80, 10, 1, 2);

            Assert.Equal(1, code.delCode("条形码").RowsCount);

            Assert.Empty(Rows(code.SelectCode("条形码").Ds.Tables[0]));
            Assert.Equal(new[] { "二维码,80,10,1,2" }, Rows(code.SelectCode().Ds.Tables[0]));
        }
    }
}
