/*
 * Tests LSDepartment on the installer's sample data, which already contains 办公室 and a staff member
 * "123" assigned to it.
 */
using System.Data;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class DepartmentTests : DbTest
    {
        private readonly LSDepartment depart = new LSDepartment();

        [Fact]
        public void Ins_AddsANewName_AndPassesOverOneAlreadyThere()
        {
            // Inserting a new name changes exactly one row.
            Assert.Equal(1, depart.Ins("财务部").RowsCount);
            Assert.Null(new LSDepartment().Ins("办公室").StrException);
            Assert.Equal(new[] { "办公室", "财务部" }, depart.GetDepartment());
            // Inserting 办公室 a second time gives no error, but the table still holds only one such
            // row.
            Assert.Equal(1, new LSPublic().Rows("ls_department", "department", "办公室"));
        }

        [Fact]
        public void Up_RenamesOnlyTheDepartmentRow_AndIsRefusedWhenTheNewNameExists()
        {
            depart.Ins("财务部");
            // This rename is refused because 办公室 already exists, so the list that follows is
            // unchanged.
            depart.Up("财务部", "办公室");
            Assert.Equal(new[] { "办公室", "财务部" }, depart.GetDepartment());

            Assert.Equal(1, depart.Up("办公室", "行政部").RowsCount);
            Assert.Equal(new[] { "行政部", "财务部" }, depart.GetDepartment());
            //人员的所属机构不随之改名
            Assert.Equal("办公室", new LSStaff().SelectStaff("123").Ds.Tables[0].Rows[0]["所属机构"]);
        }

        [Fact]
        public void Del_RemovesTheDepartment_AndSelectDepartmentListsTheRest()
        {
            depart.Ins("财务部");
            // 办公室 is removed from the sample data, leaving only the department added by this test.
            Assert.Equal(1, depart.Del("办公室").RowsCount);
            var dt = depart.SelectDepartment();
            Assert.Equal("财务部", Assert.Single(dt.AsEnumerable())["department"]);
            Assert.Equal(new[] { "财务部" }, depart.GetDepartment());
        }
    }
}
