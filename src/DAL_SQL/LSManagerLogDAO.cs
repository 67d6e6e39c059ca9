/*
 * Records and reads rows of ls_managerlog, a log keyed by login name in which 密码验证 holds the
 * outcome of a login attempt or a state change. Reads sort by id descending, so id order is the
 * time order. GetForbidDate and UpdateManagerlog both decide by looking at the newest entries for
 * a login name. GetId and DelAll work as a pair: GetId finds the newest id past the rows to keep,
 * and DelAll removes that row and every older one for the name.
 */
using System;
using System.Globalization;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员登录日志 ls_managerlog，按 id 排序
    /// </summary>
    public class LSManagerLogDAO
    {
        /// <summary>
        /// Shared select list; the double quotes make the Chinese names SQL identifiers rather than
        /// string literals.
        /// </summary>
        private const string Columns = "id, \"登录名\", \"登录时间\", \"登录IP\", \"密码验证\"";

        /// <summary>
        /// 增加登录日志
        /// </summary>
        public TransitInfo InsManagerLog(string LoginName, string LoginTime, string LoginIp, string LoginYanzheng)
        {
            // The login time is stored as the string the caller passes, whereas UpdateManagerlog
            // formats DateTime.Now itself.
            return SqlHelper.Run("LSManagerLogDAO.cs InsManagerLog",
                "INSERT INTO ls_managerlog (\"登录名\", \"登录时间\", \"登录IP\", \"密码验证\") VALUES (@p0, @p1, @p2, @p3)",
                LoginName, LoginTime, LoginIp, LoginYanzheng);
        }

        /// <summary>
        /// 指定管理员的登录日志，最新的在前
        /// </summary>
        public DataSetInfo SelectManagerlog(string UserName)
        {
            return SqlHelper.Select("LSManagerLogDAO.cs SelectManagerlog",
                "SELECT " + Columns + " FROM ls_managerlog WHERE \"登录名\" = @p0 ORDER BY id DESC", UserName);
        }

        /// <summary>
        /// 获取管理员登录记录（一页），最新的在前
        /// </summary>
        public DataSetInfo SelectManagerLog(int StarRows, int PageRows)
        {
            // Arguments bind by position, so StarRows is @p0 (the OFFSET) and PageRows is @p1 (the
            // LIMIT); StarRows 20 with PageRows 10 returns the 21st to 30th newest rows.
            return SqlHelper.Select("LSManagerLogDAO.cs SelectManagerLog",
                "SELECT " + Columns + " FROM ls_managerlog ORDER BY id DESC LIMIT @p1 OFFSET @p0", StarRows, PageRows);
        }

        /// <summary>
        /// 最近一次禁用的时间，该禁用须未被其后的正确登录或“状态重置为正常”结束；无此记录或失败为 DateTime.MaxValue（不自动启用）
        /// </summary>
        public DateTime GetForbidDate(string UserName)
        {
            return SqlHelper.Get("LSManagerLogDAO.cs GetForbidDate", DateTime.MaxValue, () =>
            {
                // The subquery takes the id of the latest '正确' or '状态重置为正常' entry, or 0 when there
                // is none, and only '禁用' rows after it count. For ids 5 禁用, 8 正确, 12 禁用 the time
                // of id 12 is returned; without id 12 no row matches.
                var time = SqlHelper.Scalar("SELECT \"登录时间\" FROM ls_managerlog WHERE \"登录名\" = @p0 AND \"密码验证\" = '禁用' " +
                    "AND id > ifnull((SELECT max(id) FROM ls_managerlog WHERE \"登录名\" = @p0 AND \"密码验证\" IN ('正确', '状态重置为正常')), 0) " +
                    "ORDER BY id DESC LIMIT 1", UserName);
                // No matching row gives DateTime.MaxValue; the stored text must parse under the
                // current culture, or Parse throws inside the delegate given to SqlHelper.Get.
                return time == null ? DateTime.MaxValue : DateTime.Parse(time.ToString(), CultureInfo.CurrentCulture);
            });
        }

        /// <summary>
        /// 结束连续的密码错误记录：最新一条为“错误”时记一条“错误次数重置”
        /// </summary>
        public TransitInfo UpdateManagerlog(string LoginName)
        {
            // INSERT … SELECT with no FROM yields one row only when the WHERE holds, so the test
            // and the insert are a single statement. Nothing is written when the name has no
            // entries or its newest entry is not '错误'. The IP column is set to an empty string.
            return SqlHelper.Run("LSManagerLogDAO.cs UpdateManagerlog",
                "INSERT INTO ls_managerlog (\"登录名\", \"登录时间\", \"登录IP\", \"密码验证\") SELECT @p0, @p1, '', '错误次数重置' " +
                "WHERE (SELECT \"密码验证\" FROM ls_managerlog WHERE \"登录名\" = @p0 ORDER BY id DESC LIMIT 1) = '错误'",
                LoginName, DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 保留最新 KeepCount 条时，应删除的最新一条的 id；无须删除或失败为 0
        /// </summary>
        public int GetId(string ManagerLoginName, int KeepCount)
        {
            // OFFSET skips the newest KeepCount rows: with 150 rows and KeepCount 100 this returns
            // the 101st newest id. With KeepCount rows or fewer the scalar is null, and
            // Convert.ToInt32 turns that into 0.
            return SqlHelper.Get("LSManagerLogDAO.cs GetId", 0, () => Convert.ToInt32(SqlHelper.Scalar(
                "SELECT id FROM ls_managerlog WHERE \"登录名\" = @p0 ORDER BY id DESC LIMIT 1 OFFSET @p1", ManagerLoginName, KeepCount)));
        }

        /// <summary>
        /// 清除指定管理员 id 不大于 Id 的登录日志
        /// </summary>
        public TransitInfo DelAll(string ManagerLoginName, int Id)
        {
            // Called with GetId's result, deleting ids up to and including it leaves the newest
            // KeepCount rows for that login name.
            return SqlHelper.Run("LSManagerLogDAO.cs DelAll",
                "DELETE FROM ls_managerlog WHERE \"登录名\" = @p0 AND id <= @p1", ManagerLoginName, Id);
        }
    }
}
