using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员 ls_managers
    /// </summary>
    public class LSManagersDAO
    {
        /// <summary>
        /// 根据登录名获取管理员信息
        /// </summary>
        public DataSetInfo SelectManagerLoginName(string LoginName)
        {
            return SqlHelper.Select("LSManagersDAO.cs SelectManagerLoginName",
                "SELECT * FROM ls_managers WHERE managersloginname = @p0", LoginName);
        }

        /// <summary>
        /// 更新管理员密码
        /// </summary>
        public TransitInfo UpdateManager(string Id, string Password)
        {
            return SqlHelper.Run("LSManagersDAO.cs UpdateManager",
                "UPDATE ls_managers SET managerspwd = @p1 WHERE id = @p0", Id, Password);
        }

        /// <summary>
        /// 管理员增加
        /// </summary>
        public TransitInfo InsManager(string LoginName, string Password, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            return SqlHelper.Run("LSManagersDAO.cs InsManager",
                "INSERT INTO ls_managers (managersloginname, managerspwd, managersname, shenfenzheng, rank, zhuangtai) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", LoginName, Password, ManagerName, ManagerId, Rank, Zhuangtai);
        }
    }
}
