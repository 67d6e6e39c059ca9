using System.Data;
using System.Diagnostics;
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
        public void DelFile_LogsAFileThatCannotBeDeleted()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var file = Path.Combine(dir, "locked.txt");
            File.WriteAllText(file, "x");
            Process.Start("chattr", "+i " + file).WaitForExit();
            try
            {
                new LSPublic().DelFile(dir);
            }
            finally
            {
                Process.Start("chattr", "-i " + file).WaitForExit();
            }

            Assert.True(File.Exists(file));
            Assert.Contains("LS_System.cs DelFile", Sources());
        }

        [Fact]
        public void ExcelToDataTable_LogsAFileThatIsNotAWorkbook()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "text.xlsx");
            File.WriteAllText(file, "not a workbook");

            using (var helper = new LSExcelHelper(file))
            {
                Assert.Equal("", helper.ExcelToDataTable(true).StrException);
            }

            Assert.Equal(new[] { "LS_Excelhelper.cs ExcelToDataTable" }, Sources());
        }
    }
}
