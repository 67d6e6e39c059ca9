/*
 * Round-trips DataTables through LSExcelHelper, writing with DataTableToExcel and reading back
 * with ExcelToDataTable. Each write and each read uses its own helper instance, disposed before
 * the next one opens the same file. Cases cover .xlsx and .xls, headers on or off, overwriting a
 * larger workbook, a header starting in column B, a repeated header name and an extension that
 * writes nothing. Each test works in its own temporary directory, so files from different tests
 * never share a path.
 */
using System.Data;
using System.IO;
using System.IO.Compression;
using GARTATRO.BLL;
using NPOI.XSSF.UserModel;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Two text columns and two rows; tests that need another shape copy it and change the
        /// copy.
        /// </summary>
        private static DataTable Sample()
        {
            var dt = new DataTable();
            dt.Columns.Add("人员编号");
            dt.Columns.Add("姓名");
            dt.Rows.Add("123", "张飞");
            dt.Rows.Add("999", "刘备");
            return dt;
        }

        /// <summary>
        /// A fresh temporary subdirectory per call keeps same-named files of different tests apart.
        /// </summary>
        private static string TempFile(string name)
        {
            return Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        }

        [Theory]
        [InlineData("staff.xlsx")]
        [InlineData("staff.xls")]
        public void Workbook_WithHeader_ReadsBackTheSameTable(string name)
        {
            var file = TempFile(name);
            using (var helper = new LSExcelHelper(file))
            {
                var written = helper.DataTableToExcel(Sample(), "sheet1", true);
                Assert.Null(written.StrException);
                // With a header, RowsCount counts the header row too: 2 data rows plus 1 header
                // row gives 3.
                Assert.Equal(3, written.RowsCount);
            }

            DataSet ds;
            using (var helper = new LSExcelHelper(file))
            {
                var read = helper.ExcelToDataTable(true);
                Assert.Null(read.StrException);
                ds = read.Ds;
            }

            var dt = ds.Tables[0];
            // The header row becomes the column names rather than a data row, so only 2 rows come
            // back.
            Assert.Equal(new[] { "人员编号", "姓名" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("刘备", dt.Rows[1]["姓名"]);
        }

        [Fact]
        public void Workbook_WrittenOverALargerOne_HoldsOnlyTheNewRows()
        {
            var file = TempFile("export.xlsx");
            var large = Sample();
            // 300 extra rows make the first workbook much larger than the one-row workbook that
            // later overwrites it.
            for (var i = 0; i < 300; i++)
            {
                large.Rows.Add(i.ToString(), "人员" + i);
            }
            var small = Sample();
            small.Rows.RemoveAt(1);
            foreach (var dt in new[] { large, small })
            {
                using (var helper = new LSExcelHelper(file))
                {
                    Assert.Null(helper.DataTableToExcel(dt, "sheet1", true).StrException);
                }
            }

            // Reading every archive entry through to the end fails the test if the second, smaller
            // write left the .xlsx an invalid archive.
            using (var zip = ZipFile.OpenRead(file))
            {
                foreach (var entry in zip.Entries)
                {
                    entry.Open().CopyTo(Stream.Null);
                }
            }
            using (var helper = new LSExcelHelper(file))
            {
                var dt = helper.ExcelToDataTable(true).Ds.Tables[0];
                // Only the smaller table's row remains; none of the 300 earlier rows carry over.
                Assert.Single(dt.Rows);
                Assert.Equal("张飞", dt.Rows[0]["姓名"]);
            }
        }

        [Fact]
        public void Workbook_WhoseHeaderStartsInColumnB_ReadsItsColumns()
        {
            var file = TempFile("colb.xlsx");
            // Written with NPOI directly so the cells sit in columns B and C (indices 1 and 2) and
            // column A stays empty.
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("sheet1");
            var cells = new[] { new[] { "人员编号", "姓名" }, new[] { "123", "张飞" } };
            for (var i = 0; i < cells.Length; i++)
            {
                var row = sheet.CreateRow(i);
                row.CreateCell(1).SetCellValue(cells[i][0]);
                row.CreateCell(2).SetCellValue(cells[i][1]);
            }
            using (var fs = File.Create(file))
            {
                workbook.Write(fs);
            }

            using (var helper = new LSExcelHelper(file))
            {
                var read = helper.ExcelToDataTable(true);
                Assert.Null(read.StrException);
                // The header is still found with column A empty, and the single data row is read
                // under its column name.
                Assert.Equal("张飞", Assert.Single(read.Ds.Tables[0].AsEnumerable())["姓名"]);
            }
        }

        [Fact]
        public void Workbook_WithoutHeader_ReadsEveryRowAsData()
        {
            var file = TempFile("staff.xls");
            using (var helper = new LSExcelHelper(file))
            {
                // Without a header only the 2 data rows are written.
                Assert.Equal(2, helper.DataTableToExcel(Sample(), "sheet1", false).RowsCount);
            }

            using (var helper = new LSExcelHelper(file))
            {
                var dt = helper.ExcelToDataTable(false).Ds.Tables[0];
                // With no header row, columns are named from Column1 onwards and the first sheet
                // row is read as data.
                Assert.Equal("Column1", dt.Columns[0].ColumnName);
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal("123", dt.Rows[0][0]);
            }
        }

        [Fact]
        public void Workbook_WithARepeatedHeaderName_IsRefused()
        {
            var dt = new DataTable();
            dt.Columns.Add("a");
            dt.Columns.Add("b");
            // Written without a header, this row becomes the first sheet row, which the read below
            // takes as a header with a repeated name.
            dt.Rows.Add("姓名", "姓名");
            var file = TempFile("dup.xlsx");
            using (var helper = new LSExcelHelper(file))
            {
                helper.DataTableToExcel(dt, "sheet1", false);
            }

            using (var helper = new LSExcelHelper(file))
            {
                // The read is refused with a message naming the repeated column.
                Assert.Equal("EXCEL有重复的列名：姓名", helper.ExcelToDataTable(true).StrException);
            }
        }

        [Fact]
        public void DataTableToExcel_WithAnUnknownExtension_WritesNoRows()
        {
            using (var helper = new LSExcelHelper(TempFile("staff.csv")))
            {
                var written = helper.DataTableToExcel(Sample(), "sheet1", true);
                Assert.Null(written.StrException);
                // An unknown extension writes nothing and reports no error, only a RowsCount of 0.
                Assert.Equal(0, written.RowsCount);
            }
        }
    }
}
