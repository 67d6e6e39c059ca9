/*
 * Reads and writes the ls_stafflog login log through SqlHelper, one SQL statement per method,
 * using id order as time order so the newest row has the highest id. Trimming a person's log takes
 * two calls in order: GetId finds the oldest id to keep, then DelAll removes that person's rows
 * below it.
 */
using System;
using System.Globalization;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 人员日志 ls_stafflog，按 id 排序，新的在前
    /// </summary>
    public class LSStaffLogDAO
    {
        /// <summary>
        /// 插入日志
        /// </summary>
        public TransitInfo Ins(string LoginId, string LoginType, string Name, string LoginTime, string LoginIp, string Result)
        {
            return SqlHelper.Run("LSStaffLogDAO.cs Ins",
                "INSERT INTO ls_stafflog (\"人员编号\", \"登录方式\", \"姓名\", \"登录时间\", \"登录IP\", \"密码验证\") VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                LoginId, LoginType, Name, LoginTime, LoginIp, Result);
        }

        /// <summary>
        /// 检索日志，一页
        /// </summary>
        public DataSetInfo SelectStaffLog(int StarRows, int PageRows)
        {
            // PageRows binds to LIMIT and StarRows to OFFSET, the reverse of the parameter order.
            // For example, StarRows 20 with PageRows 10 returns the 21st to 30th newest rows.
            return SqlHelper.Select("LSStaffLogDAO.cs SelectStaffLog",
                "SELECT * FROM ls_stafflog ORDER BY id DESC LIMIT @p0 OFFSET @p1", PageRows, StarRows);
        }

        /// <summary>
        /// 一个人员的日志
        /// </summary>
        public DataSetInfo SelectStaffLog(string StaffId)
        {
            return SqlHelper.Select("LSStaffLogDAO.cs SelectStaffLog",
                "SELECT * FROM ls_stafflog WHERE \"人员编号\" = @p0 ORDER BY id DESC", StaffId);
        }

        /// <summary>
        /// 最近一次禁用的时间，该禁用须未被其后的正确登录或“状态重置为正常”结束；没有此记录或无法读取时为 DateTime.MaxValue（不自动解禁）
        /// </summary>
        public DateTime GetForbidDate(string StaffId)
        {
            return SqlHelper.Get("LSStaffLogDAO.cs GetForbidDate", DateTime.MaxValue, () =>
            {
                // The subquery finds the highest id among 正确 or 状态重置为正常 rows, or 0 if there is
                // none. With ids 5 禁用, 8 正确 and 12 禁用, it gives 8, so row 12's time is returned;
                // without row 12, no row is found.
                var time = SqlHelper.Scalar("SELECT \"登录时间\" FROM ls_stafflog WHERE \"人员编号\" = @p0 AND \"密码验证\" = '禁用' " +
                    "AND id > ifnull((SELECT max(id) FROM ls_stafflog WHERE \"人员编号\" = @p0 AND \"密码验证\" IN ('正确', '状态重置为正常')), 0) " +
                    "ORDER BY id DESC LIMIT 1", StaffId);
                // The stored text is parsed under the current culture, so it has to be in a form
                // that culture reads.
                return time == null ? DateTime.MaxValue : DateTime.Parse(time.ToString(), CultureInfo.CurrentCulture);
            });
        }

        /// <summary>
        /// 保留的最早一行的 id：该人员第 KeepCount 新的日志；不足 KeepCount 行或异常为 0（不删除），KeepCount 小于 1 为 int.MaxValue（全部删除）
        /// </summary>
        public int GetId(string StaffId, int KeepCount)
        {
            // With int.MaxValue, DelAll's id < @p1 matches all of this person's rows.
            if (KeepCount < 1) return int.MaxValue;
            // OFFSET KeepCount - 1 picks the KeepCount-th newest id. With ids 10, 20, 30 and 40
            // and KeepCount 3, it gives 20, and DelAll then keeps three rows.
            return SqlHelper.Get("LSStaffLogDAO.cs GetId", 0, () => Convert.ToInt32(SqlHelper.Scalar(
                "SELECT ifnull((SELECT id FROM ls_stafflog WHERE \"人员编号\" = @p0 ORDER BY id DESC LIMIT 1 OFFSET @p1), 0)", StaffId, KeepCount - 1)));
        }

        /// <summary>
        /// 删除该人员 id 小于 Id 的日志
        /// </summary>
        public TransitInfo DelAll(string StaffId, int Id)
        {
            return SqlHelper.Run("LSStaffLogDAO.cs DelAll", "DELETE FROM ls_stafflog WHERE \"人员编号\" = @p0 AND id < @p1", StaffId, Id);
        }
    }
}
