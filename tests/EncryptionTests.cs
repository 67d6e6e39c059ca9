/*
 * Checks that both encryptors reproduce the values stored in settings, that the stored connection
 * string still opens the database, and that DecryptPassString yields the SHA-256 digest of the
 * pass string's UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;
using GARTATRO.BLL;
using LS.DAL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class EncryptionTests : DbTest
    {
        private readonly LSPublic pub = new LSPublic();

        [Fact]
        public void Encrypt_GivesWhatLSConfigHoldsAndTheLibraryReadsItBack()
        {
            Assert.Equal(SqlHelper.GetSetting("LSString"), pub.EncryptLsString("Data Source=LS.db"));
            Assert.Equal(SqlHelper.GetSetting("PassString"), pub.EncryptPassString("GARTATRO.PassString"));
            // The same text must encrypt differently under the two methods.
            Assert.NotEqual(pub.EncryptLsString("Data Source=LS.db"), pub.EncryptPassString("Data Source=LS.db"));

            Assert.Null(new LSInstall().TestConn().StrException);
            Assert.Equal(SHA256.HashData(Encoding.UTF8.GetBytes("GARTATRO.PassString")), pub.DecryptPassString());
        }
    }
}
