/*
 * Keeps the pairs of manager login name and rank in ls_managerrank, one row per pair. Deletes can
 * remove all ranks of a name or a single pair. The two queries return one column in id order
 * through the shared Column helper. Ins makes no duplicate check.
 */
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员权限 ls_managerrank，以登录名为键
    /// </summary>
    public class LSManagerRankDAO
    {
        /// <summary>
        /// 增加管理员权限
        /// </summary>
        public TransitInfo Ins(string LoginName, string Rank)
        {
            return SqlHelper.Run("LSManagerRankDAO.cs Ins",
                "INSERT INTO ls_managerrank (managersloginname, rank) VALUES (@p0, @p1)", LoginName, Rank);
        }

        /// <summary>
        /// 删除管理员权限
        /// </summary>
        public TransitInfo Del(string LoginName)
        {
            // Removes every rank row for the login name; the two-argument overload removes only
            // the matching pair.
            return SqlHelper.Run("LSManagerRankDAO.cs Del",
                "DELETE FROM ls_managerrank WHERE managersloginname = @p0", LoginName);
        }

        /// <summary>
        /// 删除管理员的一项权限
        /// </summary>
        public TransitInfo Del(string LoginName, string Rank)
        {
            return SqlHelper.Run("LSManagerRankDAO.cs Del",
                "DELETE FROM ls_managerrank WHERE managersloginname = @p0 AND rank = @p1", LoginName, Rank);
        }

        /// <summary>
        /// 查询管理员权限；无权限为空数组，失败为 null
        /// </summary>
        public string[] Select(string LoginName)
        {
            return Column("Select", "SELECT rank FROM ls_managerrank WHERE managersloginname = @p0 ORDER BY id", LoginName);
        }

        /// <summary>
        /// 具有指定权限的管理员登录名；无为空数组，失败为 null
        /// </summary>
        public string[] SelectM(string Rank)
        {
            return Column("SelectM", "SELECT managersloginname FROM ls_managerrank WHERE rank = @p0 ORDER BY id", Rank);
        }

        /// <summary>
        /// Adds the file name to the method label and hands SqlHelper.Get null as the fallback.
        /// Select and SelectM therefore return null on failure, and whatever SqlHelper.Column
        /// returns when no rows match.
        /// </summary>
        private static string[] Column(string Method, string Sql, params object[] Args)
        {
            return SqlHelper.Get("LSManagerRankDAO.cs " + Method, null, () => SqlHelper.Column(Sql, Args));
        }
    }
}
