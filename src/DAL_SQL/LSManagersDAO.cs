/*
 * Reads and writes manager accounts in ls_managers, found by login name, by row id or by the
 * shenfenzheng column. Writes go through SqlHelper.Run. Single-value reads go through Count and
 * Text, which give SqlHelper.Get the fallback (-1 or "") the summaries name for failure. The list
 * queries use Columns, which leaves out managerspwd, while SelectManagerLoginName selects every
 * column. Passwords are written exactly as passed in.
 */
using System;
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
            // SELECT * makes this the one read in the class that returns managerspwd.
            return SqlHelper.Select("LSManagersDAO.cs SelectManagerLoginName",
                "SELECT * FROM ls_managers WHERE managersloginname = @p0", LoginName);
        }

        /// <summary>
        /// 更新管理员密码
        /// </summary>
        public TransitInfo UpdateManager(string Id, string Password)
        {
            // Id is the row id, not the login name; the password is stored as given.
            return SqlHelper.Run("LSManagersDAO.cs UpdateManager",
                "UPDATE ls_managers SET managerspwd = @p1 WHERE id = @p0", Id, Password);
        }

        /// <summary>
        /// 管理员增加
        /// </summary>
        public TransitInfo InsManager(string LoginName, string Password, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            // This insert checks nothing itself; SelectConn(ManagerId, LoginName) counts clashes
            // on the ID number or login name.
            return SqlHelper.Run("LSManagersDAO.cs InsManager",
                "INSERT INTO ls_managers (managersloginname, managerspwd, managersname, shenfenzheng, rank, zhuangtai) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", LoginName, Password, ManagerName, ManagerId, Rank, Zhuangtai);
        }

        /// <summary>
        /// managerspwd is left out so account lists do not carry the stored password.
        /// </summary>
        private const string Columns = "id, managersloginname, managersname, shenfenzheng, rank, zhuangtai";

        /// <summary>
        /// 获取管理账户列表
        /// </summary>
        public DataSetInfo SelectManagerStaff()
        {
            return SqlHelper.Select("LSManagersDAO.cs SelectManagerStaff",
                "SELECT " + Columns + " FROM ls_managers ORDER BY id");
        }

        /// <summary>
        /// 指定权限的管理员
        /// </summary>
        public DataSetInfo SelectRank(string Rank)
        {
            return SqlHelper.Select("LSManagersDAO.cs SelectRank",
                "SELECT " + Columns + " FROM ls_managers WHERE rank = @p0 ORDER BY id", Rank);
        }

        /// <summary>
        /// 超级管理员账户数，失败为 -1
        /// </summary>
        public int SelectConn()
        {
            // Counts rows whose rank is exactly '超级管理员'.
            return Count("SelectConn", "SELECT COUNT(*) FROM ls_managers WHERE rank = '超级管理员'");
        }

        /// <summary>
        /// 证件号或登录名相同的管理员数，失败为 -1
        /// </summary>
        public int SelectConn(string ManagerId, string LoginName)
        {
            // The OR counts an account once even if it matches both values; one account with the
            // ID number and another with the login name give 2. Any result above 0 means a clash.
            return Count("SelectConn",
                "SELECT COUNT(*) FROM ls_managers WHERE shenfenzheng = @p0 OR managersloginname = @p1", ManagerId, LoginName);
        }

        /// <summary>
        /// 管理员权限，无此账户或失败为 ""
        /// </summary>
        public string GetRank(string LoginName)
        {
            return Text("GetRank", "SELECT rank FROM ls_managers WHERE managersloginname = @p0", LoginName);
        }

        /// <summary>
        /// 证件号对应的管理员ID，无此证件号或失败为 ""
        /// </summary>
        public string GetId(string ZhengJian)
        {
            // When several rows share the ID number, ORDER BY id makes the scalar the lowest id.
            return Text("GetId", "SELECT id FROM ls_managers WHERE shenfenzheng = @p0 ORDER BY id", ZhengJian);
        }

        /// <summary>
        /// 删除指定管理员账号
        /// </summary>
        public TransitInfo DelManager(string LoginName)
        {
            return SqlHelper.Run("LSManagersDAO.cs DelManager",
                "DELETE FROM ls_managers WHERE managersloginname = @p0", LoginName);
        }

        /// <summary>
        /// 更新账户状态
        /// </summary>
        public TransitInfo UpdateState(string LoginName, string State)
        {
            return SqlHelper.Run("LSManagersDAO.cs UpdateState",
                "UPDATE ls_managers SET zhuangtai = @p1 WHERE managersloginname = @p0", LoginName, State);
        }

        /// <summary>
        /// 更新管理员信息不包括密码
        /// </summary>
        public TransitInfo UpdateManager(string Id, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            // managersloginname and managerspwd stay unchanged; UpdateManager(Id, Password)
            // changes the password.
            return SqlHelper.Run("LSManagersDAO.cs UpdateManager",
                "UPDATE ls_managers SET managersname = @p1, shenfenzheng = @p2, rank = @p3, zhuangtai = @p4 WHERE id = @p0",
                Id, ManagerName, ManagerId, Rank, Zhuangtai);
        }

        /// <summary>
        /// The -1 fallback keeps a failed count apart from a real count of zero.
        /// </summary>
        private static int Count(string Method, string Sql, params object[] Args)
        {
            return SqlHelper.Get("LSManagersDAO.cs " + Method, -1, () => Convert.ToInt32(SqlHelper.Scalar(Sql, Args)));
        }

        /// <summary>
        /// A null scalar (no row) becomes "" through Convert.ToString. The invariant culture keeps
        /// a numeric id as plain digits.
        /// </summary>
        private static string Text(string Method, string Sql, params object[] Args)
        {
            return SqlHelper.Get("LSManagersDAO.cs " + Method, "",
                () => Convert.ToString(SqlHelper.Scalar(Sql, Args), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
