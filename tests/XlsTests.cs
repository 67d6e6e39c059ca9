/*
 * Tests the spreadsheet import path of the staff and department logic. Each test writes a sheet
 * through LSXls, reads it back with UploadFileXls, and passes the result on through LSDepartment
 * and LSStaff. The checks cover department validation, staff insertion, password padding, error
 * codes with row numbers, round-tripping of written files and salary templates.
 */
using System.Data;
using System.IO;
using System.Linq;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class XlsTests : DbTest
    {
        private readonly LSXls xls = new LSXls();

        /// <summary>
        /// A new temporary subdirectory is created on every call, so two files with the same name
        /// never overwrite each other.
        /// </summary>
        private static string TempFile(string Name)
        {
            return Path.Combine(Directory.CreateTempSubdirectory().FullName, Name);
        }

        //导入页的表格：人员编号, 登录名, 智能卡, 姓名, 电话, 邮箱, 所属机构, 密码
        private string Sheet(params string[][] Rows)
        {
            // The eight headers match the import sheet, so any row passed in must hold eight cells
            // in that order.
            var dt = new DataTable();
            foreach (var name in new[] { "人员编号", "登录名", "智能卡", "姓名", "电话", "邮箱", "所属机构", "密码" }) dt.Columns.Add(name);
            foreach (var row in Rows) dt.Rows.Add(row);
            var ds = new DataSet();
            ds.Tables.Add(dt);
            var file = TempFile("staff.xlsx");
            // A failed write stops the test here rather than failing later during import.
            Assert.Null(xls.WriteExcel(ds, file).StrException);
            return file;
        }

        private static string[] Column(DataTable Dt, string Name)
        {
            return Dt.AsEnumerable().Select(row => row[Name].ToString()).ToArray();
        }

        [Fact]
        public void Import_ChecksPadsInsertsStaffAndAddsNewDepartmentsOnce()
        {
            // 财务部 appears twice, so the department list further on should hold it only once.
            var file = Sheet(
                new[] { "300", "guan", "c300", "关羽", "13800000300", "gy@a.com", "财务部", "123" },
                new[] { "301", "", "", "赵云", "", "", "办公室", "654321" },
                new[] { "302", "", "", "马超", "010-12345678", "", "财务部", "" });
            var dsinfo = xls.UploadFileXls(file);
            Assert.Null(dsinfo.StrException);
            var depart = new LSDepartment();
            dsinfo = depart.SelectDepartment(dsinfo);
            // A null StrStaffNum means no cell failed validation.
            Assert.Null(dsinfo.StrStaffNum);
            Assert.Equal(new[] { "办公室", "财务部" }, Column(dsinfo.Ds.Tables["depart"], "所属机构"));

            var staff = new LSStaff();
            dsinfo = staff.DsFormant(dsinfo.Ds);
            Assert.Equal(2, dsinfo.DsRowsCount);
            var ins = staff.InsStaff(dsinfo.Ds);
            Assert.Null(ins.StrException);
            // The count of 3 covers every sheet row.
            Assert.Equal(3, ins.DsRowsCount);
            Assert.Null(depart.UpdateDepartmentAndPost(dsinfo.Ds).StrException);

            Assert.Equal(new[] { "办公室", "财务部" }, depart.GetDepartment());
            // The short password "123" is expected to be padded to "123000", and the empty
            // password of 302 to "000000"; the six-character "654321" stays as written.
            Assert.Equal("0", staff.Login("300", "123000", "127.0.0.1")[0]);
            Assert.Equal("0", staff.Login("302", "000000", "127.0.0.1")[0]);
            Assert.Equal("0", staff.Login("301", "654321", "127.0.0.1")[0]);
            var row = staff.SelectStaff("guan").Ds.Tables[0].Rows[0];
            // Fields the sheet does not supply are expected to default to post 无 and account
            // status 正常.
            Assert.Equal(new[] { "关羽", "财务部", "无", "正常" }, new[] { row["姓名"], row["所属机构"], row["岗位"], row["帐号状态"] });
        }

        [Fact]
        public void Import_ABadCellGivesItsCodeAndRow_TheFirstColumnChecking()
        {
            var ok = new[] { "300", "", "", "关羽", "", "", "财务部", "123456" };
            var badTel = new[] { "301", "", "", "赵云", "12345", "", "财务部", "123456" };
            var badId = new[] { "3", "", "", "马超", "", "", "财务部", "123456" };
            var badDepartment = new[] { "303", "", "", "黄忠", "", "", "2部", "123456" };

            var dsinfo = new LSDepartment().SelectDepartment(xls.UploadFileXls(Sheet(ok, ok, badTel)));
            // The bad phone sits on the third row, so the code is "notel" with row 3, and no
            // depart table is added after a failure.
            Assert.Equal(("notel", 3), (dsinfo.StrStaffNum, dsinfo.DsRowsCount));
            Assert.False(dsinfo.Ds.Tables.Contains("depart"));

            dsinfo = new LSDepartment().SelectDepartment(xls.UploadFileXls(Sheet(badTel, badDepartment, badId)));
            // The bad phone is on row 1, yet the bad staff number on row 3 is reported. The
            // staff-number column is checked across every row before the other columns.
            Assert.Equal(("nozhengjian", 3), (dsinfo.StrStaffNum, dsinfo.DsRowsCount));
            dsinfo = new LSDepartment().SelectDepartment(xls.UploadFileXls(Sheet(ok, badDepartment)));
            // DsRowsCount carries the row number of the bad cell, counting data rows from 1.
            Assert.Equal(("nodepartment", 2), (dsinfo.StrStaffNum, dsinfo.DsRowsCount));
        }

        [Fact]
        public void WriteExcel_WritesTheFirstTable_ThatReadsBackTheSame()
        {
            var file = Sheet(new[] { "300", "guan", "", "关羽", "", "", "财务部", "123" }, new[] { "301", "", "", "赵云", "", "", "办公室", "" });
            // The imported sheet comes back as a table named "all".
            var dt = xls.UploadFileXls(file).Ds.Tables["all"];
            Assert.Equal(8, dt.Columns.Count);
            Assert.Equal("所属机构", dt.Columns[6].ColumnName);
            Assert.Equal(new[] { "300", "guan", "", "关羽", "", "", "财务部", "123" }, dt.Rows[0].ItemArray.Select(v => v.ToString()));
            Assert.Equal(new[] { "赵云" }, Column(dt, "姓名").Skip(1));
        }

        [Fact]
        public void WriteExample_OneColumnPerProject_OneRowPerStaff_OrTenSamples()
        {
            // Adds one staff member in 财务部 so that one department template has a real row.
            Assert.Null(new LSStaff().Ins("300", "", "pw300", "", "关羽", "财务部", "无", "", "").StrException);
            DataTable Example(string Department)
            {
                var projects = new DataTable();
                projects.Columns.Add("project");
                projects.Rows.Add("基本工资");
                projects.Rows.Add("奖金");
                var ds = new DataSet();
                ds.Tables.Add(projects);
                var file = TempFile("salary.xlsx");
                xls.WriteExample(ds, file, Department);
                return new LSXls().UploadFileXls(file).Ds.Tables[0];
            }

            var all = Example("所有");
            Assert.Equal(new[] { "人员编号", "基本工资", "奖金" }, all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "123", "999", "300" }, Column(all, "人员编号"));
            // The sample amounts are expected to be multiples of 100 below 10000.
            Assert.All(Column(all, "奖金"), v => Assert.True(int.Parse(v) % 100 == 0 && int.Parse(v) < 10000));
            Assert.Equal(new[] { "300" }, Column(Example("财务部"), "人员编号"));
            // A department with no staff gets ten sample rows numbered 1000 through 1009.
            Assert.Equal(Enumerable.Range(1000, 10).Select(i => i.ToString()), Column(Example("人事部"), "人员编号"));
        }
    }
}
