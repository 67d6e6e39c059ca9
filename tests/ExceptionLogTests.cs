/*
 * Feeds ExcelToDataTable a text file named .xlsx and checks that the failure lands in the
 * exception log, read back through LS_Exception.selectexception. The test expects exactly one
 * logged row, whose source names the helper file and method.
 */
using System.Data;
using System.IO;
using System.Linq;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class ExceptionLogTests : DbTest
    {
        private static string[] Sources()
        {
            return new LS_Exception().selectexception().Ds.Tables[0].AsEnumerable()
                .Select(row => row["source"].ToString()).ToArray();
        }

        [Fact]
        public void ExcelToDataTable_LogsAFileThatIsNotAWorkbook()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "text.xlsx");
            File.WriteAllText(file, "not a workbook");

            using (var helper = new LSExcelHelper(file))
            {
                // The failure comes back as an empty StrException, not a null one.
                Assert.Equal("", helper.ExcelToDataTable(true).StrException);
            }

            Assert.Equal(new[] { "LS_Excelhelper.cs ExcelToDataTable" }, Sources());
        }
    }
}
