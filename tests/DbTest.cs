using GARTATRO.BLL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARTATRO.BLL.Tests
{
    /// <summary>
    /// Each test starts from a database freshly made by the installer, with the sample data.
    /// </summary>
    public abstract class DbTest
    {
        protected const string AdminPassword = "admin123";

        protected DbTest()
        {
            Assert.Null(new LSInstall().CreateTableLS(AdminPassword).StrException);
            Assert.Null(new LSInstall().InsExample("pass123", "pass999").StrException);
        }
    }
}
