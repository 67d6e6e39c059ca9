/*
 * Checks the schema helpers on LSPublic against the installed SQLite tables. It covers existence
 * and row-count lookups on the seeded ls_staff, adding, renaming and dropping columns, setting
 * column defaults, and dropping whole tables.
 */
using GARTATRO.BLL;
using LS.DAL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class PublicTableTests : DbTest
    {
        private readonly LSPublic pub = new LSPublic();

        [Fact]
        public void LookUps_AnswerForInstalledTables()
        {
            Assert.True(pub.Tables("ls_staff"));
            Assert.False(pub.Tables("ls_nothing"));
            Assert.True(pub.ExistProject("ls_staff", "人员编号"));
            Assert.False(pub.ExistProject("ls_staff", "nothing"));
            Assert.Equal(2, pub.Rows("ls_staff"));
            // Both seeded staff belong to 办公室, so the filtered count equals the full count.
            Assert.Equal(2, pub.Rows("ls_staff", "所属机构", "办公室"));
            Assert.True(pub.ExistValue("ls_staff", "姓名", "刘备"));
            Assert.False(pub.ExistValue("ls_staff", "姓名", "曹操"));
            Assert.Contains("人员编号", pub.GetIsNullField("ls_staff"));
        }

        [Fact]
        public void Fields_AreAddedRenamedAndDropped()
        {
            // InsField takes the whole column definition, name and type, as one string.
            Assert.Null(pub.InsField("ls_post", "remark TEXT").StrException);
            Assert.True(pub.ExistProject("ls_post", "remark"));

            Assert.Null(pub.RenameField("ls_post", "remark", "note").StrException);
            Assert.False(pub.ExistProject("ls_post", "remark"));
            Assert.True(pub.ExistProject("ls_post", "note"));

            Assert.Null(pub.DelField("ls_post", "note").StrException);
            Assert.False(pub.ExistProject("ls_post", "note"));
        }

        [Fact]
        public void AddField_AddsAMissingFieldWhoseDefaultNewRowsTake()
        {
            Assert.Null(pub.AddField("ls_staff", "备注", "TEXT", "无备注").StrException);
            Assert.True(pub.ExistProject("ls_staff", "备注"));

            // InsExample adds two more staff rows after the column exists.
            new LSInstall().InsExample("p1", "p2");

            // Only the two new rows carry the default; the two seeded rows do not, so 2 of 4
            // match.
            Assert.Equal(2, pub.Rows("ls_staff", "备注", "无备注"));
            Assert.Equal(4, pub.Rows("ls_staff"));
        }

        [Fact]
        public void SetFieldDefault_LeavesADefaultThatIsAlreadyThere()
        {
            Assert.Null(pub.SetFieldDefault("ls_staff", "岗位", "其他").StrException);

            // dflt_value holds the default as SQL literal text, quotes included; the earlier '无'
            // remains and the call still reports no error.
            Assert.Equal("'无'", SqlHelper.Scalar("SELECT dflt_value FROM pragma_table_info('ls_staff') WHERE name = '岗位'"));
        }

        [Fact]
        public void SetFieldDefault_OnAMissingFieldFails()
        {
            Assert.NotNull(pub.SetFieldDefault("ls_staff", "nothing", "x").StrException);
        }

        [Fact]
        public void DelTable_DropsTheTable()
        {
            // Takes several table names and drops each of them, and leaves unlisted tables in
            // place.
            pub.DelTable(new[] { "ls_event", "ls_event_m" });

            Assert.False(pub.Tables("ls_event"));
            Assert.False(pub.Tables("ls_event_m"));
            Assert.True(pub.Tables("ls_staff"));
        }
    }
}
