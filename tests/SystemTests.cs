/*
 * Tests LSSystem, which keeps the single ls_information settings row and manages backups and the
 * exception log. Settings are saved with Up or UpIc and read back through SelectInformation and
 * the narrower getters. DataBack copies the database to a new SQLite file and DataBackFileDel
 * deletes one; their failures are returned as text and also written to the log that
 * SelectException and DelException read and clear.
 */
using System;
using System.Globalization;
using System.Data;
using System.IO;
using System.Linq;
using GARTATRO.BLL;
using LS.DAL;
using LS.DAL_SQL;
using Microsoft.Data.Sqlite;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class SystemTests : DbTest
    {
        private readonly LSSystem sys = new LSSystem();

        private DataRow Information()
        {
            // ls_information holds one row of settings, so only the first row is read.
            return sys.SelectInformation().Ds.Tables[0].Rows[0];
        }

        private string[] Sources()
        {
            // Lists the source of each logged exception in the order SelectException returns them.
            return sys.SelectException().Ds.Tables[0].AsEnumerable().Select(row => row["source"].ToString()).ToArray();
        }

        [Fact]
        public void Settings_AreShownSavedAndReadBack()
        {
            Assert.Equal("default", Information()["defaultstyle"]);
            Assert.Equal("/", sys.SelectDirectory());

            // The arguments follow the column order listed below.
            Assert.Null(sys.Up("某单位", "0123-4567", "a@b.cn", "备案1号", "3", "50", "60", "是", "blue", "1.1.1.1", "2.2.2.2", "2").StrException);

            var row = Information();
            // Numeric settings come back from SQLite as long values, hence 3L, 50L, 60L and 2L.
            Assert.Equal(new object[] { "某单位", "0123-4567", "a@b.cn", "备案1号", 3L, 50L, 60L, "是", "blue", "1.1.1.1", "2.2.2.2", 2L },
                new[] { "department", "tel", "email", "beian", "logerrnum", "stafflognum", "managerlognum", "yanzhengview", "defaultstyle", "ipstar", "ipend", "psdgrade" }
                    .Select(column => row[column]).ToArray());
            Assert.Equal(2, sys.PasswordStrength());
            Assert.Equal("blue", sys.GetDefaultStyle());
        }

        [Fact]
        public void UdateTime_StampsTheUpdateTime()
        {
            SqlHelper.Execute("UPDATE ls_information SET updatetime = @p0", new DateTime(2020, 1, 2).ToString(CultureInfo.CurrentCulture));
            // One second of slack covers the rounding of the stored time string.
            var before = DateTime.Now.AddSeconds(-1);

            sys.UdateTime();

            var time = DateTime.Parse(sys.SelectUpdateTime(), CultureInfo.CurrentCulture);
            Assert.InRange(time, before, DateTime.Now);
        }

        [Fact]
        public void IsClient_AnswersForTheRangeThatUpIcSets()
        {
            // No client range covering this address is set before UpIc.
            Assert.False(sys.IsClient("192.168.1.50"));

            Assert.Null(sys.UpIc("192.168.1.10", "192.168.1.200").StrException);

            // Both ends of the range count as inside: .10 matches and .201 does not.
            Assert.True(sys.IsClient("192.168.1.10"));
            Assert.True(sys.IsClient("192.168.1.50"));
            Assert.False(sys.IsClient("192.168.1.201"));
            Assert.False(sys.IsClient("192.168.2.5"));
            Assert.False(sys.IsClient("192.168.1"));
            Assert.False(sys.IsClient("a.b.c.d"));

            //格式不正确的地址段不保存，原地址段不变
            Assert.NotNull(sys.UpIc("192.168.1", "192.168.1.300").StrException);
            Assert.True(sys.IsClient("192.168.1.50"));
        }

        [Fact]
        public void DataBack_WritesACopyThatDataBackFileDelDeletes()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var file = Path.Combine(dir, "back.db");

            Assert.Equal("OK", sys.DataBack(file));

            // Pooling=False releases the file when the connection closes, so the copy can be
            // deleted afterwards.
            using (var conn = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT group_concat(\"姓名\", ',') FROM (SELECT \"姓名\" FROM ls_staff ORDER BY id)";
                // The copy holds the seeded staff rows and the settings row.
                Assert.Equal("张飞,刘备", cmd.ExecuteScalar());
                cmd.CommandText = "SELECT defaultstyle FROM ls_information";
                Assert.Equal("default", cmd.ExecuteScalar());
            }

            Assert.Equal("OK", sys.DataBackFileDel(dir, "back.db"));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void Backup_FailuresAreAnsweredAndLogged()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var file = Path.Combine(dir, "back.db");
            Assert.Equal("OK", sys.DataBack(file));

            //已有的备份不被覆盖
            var failure = sys.DataBack(file);
            // A failure comes back as the error text instead of an exception: a file that already
            // exists, or a folder that does not exist.
            Assert.Contains("already exists", failure);
            Assert.Contains("SQLite Error", sys.DataBack(Path.Combine(dir, "no", "back.db")));

            Assert.Equal("删除备份异常", sys.DataBackFileDel(Path.Combine(dir, "no"), "back.db"));

            // The newest entry comes first, so the failure from DataBackFileDel leads, and the
            // "already exists" failure is the oldest, at index 2.
            Assert.Equal(new[] { "LSSystem.cs DataBackFileDel", "LSInformationDAO.cs DataBack", "LSInformationDAO.cs DataBack" }, Sources());
            // The logged message is the same text DataBack returned.
            Assert.Equal(failure, sys.SelectException().Ds.Tables[0].Rows[2]["message"]);
        }

        [Fact]
        public void DelException_EmptiesTheLog()
        {
            // The path's folder does not exist, so the backup fails and writes exactly one log
            // entry.
            sys.DataBack(Path.Combine("/no", "back.db"));
            Assert.Single(Sources());

            Assert.Null(sys.DelException().StrException);

            Assert.Empty(Sources());
        }

        [Fact]
        public void Xieyi_ReturnsTheAgreement()
        {
            Assert.Contains("用户许可协议", sys.Xieyi());
        }
    }
}
