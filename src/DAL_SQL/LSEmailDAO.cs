/*
 * Reads and writes the mail settings in ls_email. Reads take the row with the lowest id, while
 * UpdateEmailSet writes every row. Single values come from Value, which logs any failure and
 * yields an empty string.
 */
using System;
using System.Data;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 邮箱设置 ls_email（一行）
    /// </summary>
    public class LSEmailDAO
    {
        /// <summary>
        /// 查询邮箱设置，列序同 UpdateEmailSet 的参数：前六列为发送的设置，第七、八列为测试邮件的地址与内容
        /// </summary>
        public DataTable SelectEmailSet()
        {
            return SqlHelper.Get("LSEmailDAO.cs SelectEmailSet", new DataTable(), () => SqlHelper.Query(
                "SELECT emailname, username, passwd, smtpname, smtpport, emailsign, testemail, testnote, testtime FROM ls_email ORDER BY id"));
        }

        /// <summary>
        /// 获取发送方邮件地址（用于找回密码）
        /// </summary>
        public string GetEmailName()
        {
            return Value("GetEmailName", "emailname");
        }

        /// <summary>
        /// 获取测试邮件发送时间
        /// </summary>
        public string GetTestTime()
        {
            return Value("GetTestTime", "testtime");
        }

        /// <summary>
        /// 更新邮件设置，密码为加密后的
        /// </summary>
        public TransitInfo UpdateEmailSet(string EmailName, string UserName, string Passwd, string SmtpName,
            string SmtpPort, string EmailSign, string TestEmail, string TestNote, string TestTime)
        {
            // There is no WHERE clause, so every row in ls_email receives these values.
            return SqlHelper.Run("LSEmailDAO.cs UpdateEmailSet",
                "UPDATE ls_email SET emailname = @p0, username = @p1, passwd = @p2, smtpname = @p3, smtpport = @p4, " +
                "emailsign = @p5, testemail = @p6, testnote = @p7, testtime = @p8",
                EmailName, UserName, Passwd, SmtpName, SmtpPort, EmailSign, TestEmail, TestNote, TestTime);
        }

        private static string Value(string Method, string Column)
        {
            // Convert.ToString turns a missing row (null) or a NULL value (DBNull) into an empty
            // string. Column is placed into the SQL text, so only the fixed names passed by the
            // methods above belong here.
            return SqlHelper.Get("LSEmailDAO.cs " + Method, string.Empty,
                () => Convert.ToString(SqlHelper.Scalar("SELECT " + Column + " FROM ls_email ORDER BY id LIMIT 1")));
        }
    }
}
