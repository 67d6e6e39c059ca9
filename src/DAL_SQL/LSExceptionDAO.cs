/*
 * Writes, lists and clears the ls_exception log that SqlHelper.Log feeds.
 */
using System;
using System.Globalization;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 异常日志 ls_exception
    /// </summary>
    public class LSExceptionDAO
    {
        /// <summary>
        /// 记录异常；记录失败时不再抛出
        /// </summary>
        /// <param name="Source">"文件 方法"</param>
        /// <param name="Message">异常信息</param>
        public void InsException(string Source, string Message)
        {
            try
            {
                // Execute is used instead of Run, so a failed insert does not try to log itself.
                // addtime is current-culture text, which Query parses back because the column is
                // DATETIME.
                SqlHelper.Execute("INSERT INTO ls_exception (source, message, addtime) VALUES (@p0, @p1, @p2)",
                    Source, Message, DateTime.Now.ToString(CultureInfo.CurrentCulture));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 检索所有异常日志
        /// </summary>
        public DataSetInfo SelectException()
        {
            // Newest entries come first.
            return SqlHelper.Select("LSExceptionDAO.cs SelectException", "SELECT * FROM ls_exception ORDER BY id DESC");
        }

        /// <summary>
        /// 删除所有异常日志
        /// </summary>
        public TransitInfo DelException()
        {
            // Removes every entry; RowsCount gives how many were removed.
            return SqlHelper.Run("LSExceptionDAO.cs DelException", "DELETE FROM ls_exception");
        }
    }
}
