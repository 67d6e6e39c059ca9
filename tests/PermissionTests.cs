/*
 * Exercises LSPermission, which gives a staff member a role for one department or for "所有",
 * against the seeded staff 123 and 999. Ins adds grants, SelectPermission, GetDepartment and
 * ExistStaff read them back, and Del removes a grant by row id.
 */
using System.Data;
using System.Linq;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class PermissionTests : DbTest
    {
        private readonly LSPermission permission = new LSPermission();

        /// <summary>
        /// Joins each row as "staffid:department" in table order, so a whole result, order
        /// included, compares as one array.
        /// </summary>
        private static string[] Staff(DataTable Dt)
        {
            return Dt.AsEnumerable().Select(row => row["staffid"] + ":" + row["department"]).ToArray();
        }

        /// <summary>
        /// Fails at the setup line if Ins reports an error, so a later assertion does not fail for
        /// an unclear reason.
        /// </summary>
        private void Set(string StaffId, string Role, string Department)
        {
            Assert.Null(new LSPermission().Ins(StaffId, Role, Department).StrException);
        }

        [Fact]
        public void Ins_StoresTheStaffName_RefusesARepeat_AndAllReplacesTheRoleRows()
        {
            Assert.Equal(1, permission.Ins("123", "审核", "办公室").RowsCount);
            // Ins is given no name, so staffname must come from the staff record of 123.
            var row = Assert.Single(permission.SelectPermission("审核", "所有").AsEnumerable());
            Assert.Equal("张飞", row["staffname"]);
            Assert.Equal("重复设置", permission.Ins("123", "审核", "办公室").StrException);

            Set("123", "审核", "财务部");
            Set("123", "复核", "办公室");
            // A "所有" grant replaces the staff's other rows for that role: the 办公室 and 财务部 rows for
            // 审核 go, and the 复核 row stays.
            Set("123", "审核", "所有");
            Assert.Equal(new[] { "所有" }, permission.GetDepartment("123", "审核"));
            Assert.Equal(new[] { "办公室" }, permission.GetDepartment("123", "复核"));
            // While "所有" is held, a single department is refused with its own message and a second
            // "所有" counts as a repeat; neither call changes the rows.
            Assert.Equal("已经设置“所有”权限", new LSPermission().Ins("123", "审核", "财务部").StrException);
            Assert.Equal("重复设置", new LSPermission().Ins("123", "审核", "所有").StrException);
            Assert.Equal(new[] { "所有" }, permission.GetDepartment("123", "审核"));
        }

        [Fact]
        public void ExistStaff_ByRole_AndByTheExactDepartment()
        {
            Set("123", "审核", "所有");
            Set("999", "审核", "办公室");
            Assert.True(permission.ExistStaff("999", "审核"));
            Assert.False(permission.ExistStaff("999", "复核"));
            Assert.True(permission.ExistStaff("999", "审核", "办公室"));
            Assert.False(permission.ExistStaff("999", "审核", "财务部"));
            Assert.True(permission.ExistStaff("123", "审核", "所有"));
            // Department matching is exact, so 123's "所有" grant does not answer for 办公室.
            Assert.False(permission.ExistStaff("123", "审核", "办公室"));
        }

        [Fact]
        public void SelectPermission_ADepartmentTakesItsOwnAndAllRows_AllTakesEvery()
        {
            Set("123", "审核", "所有");
            Set("999", "审核", "办公室");
            Set("999", "审核", "财务部");
            Set("999", "复核", "办公室");
            // A department query returns that department's rows plus each "所有" row of the role;
            // the 复核 row is never included.
            Assert.Equal(new[] { "123:所有", "999:办公室" }, Staff(permission.SelectPermission("审核", "办公室")));
            Assert.Equal(new[] { "123:所有", "999:办公室", "999:财务部" }, Staff(permission.SelectPermission("审核", "所有")));

            // The overload with a staff number returns a DataSetInfo; with a department it still
            // includes that staff's "所有" row.
            var mine = permission.SelectPermission("审核", "所有", "999");
            Assert.Null(mine.StrException);
            Assert.Equal(new[] { "999:办公室", "999:财务部" }, Staff(mine.Ds.Tables[0]));
            Assert.Equal(new[] { "999:财务部" }, Staff(permission.SelectPermission("审核", "财务部", "999").Ds.Tables[0]));
            Assert.Equal(new[] { "123:所有" }, Staff(permission.SelectPermission("审核", "财务部", "123").Ds.Tables[0]));
        }

        [Fact]
        public void Del_RemovesOneRowById()
        {
            Set("999", "审核", "办公室");
            Set("999", "审核", "财务部");
            // No "所有" row exists here, so the first 办公室 row is 999's.
            var id = permission.SelectPermission("审核", "办公室").Rows[0]["id"].ToString();
            Assert.Equal(1, permission.Del(id).RowsCount);
            Assert.Equal(new[] { "财务部" }, permission.GetDepartment("999", "审核"));
        }
    }
}
