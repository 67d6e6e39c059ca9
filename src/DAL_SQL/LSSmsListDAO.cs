/*
 * Keeps SMS account settings in ls_smslist, with smsname as the key UpdateSmsSet matches on.
 * Accounts are picked by status: GetSign and GetSmsName read the lowest-id row with that status
 * through Value, so when several accounts share a status the earliest inserted one is used.
 * Passwords are stored as given.
 */
using System;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 短信账户 ls_smslist，以 smsname 区分
    /// </summary>
    public class LSSmsListDAO
    {
        /// <summary>
        /// Nothing here stops a second row with the same smsname; UpdateSmsSet would then change
        /// both.
        /// </summary>
        public TransitInfo InsSms(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {
            return SqlHelper.Run("LSSmsListDAO.cs InsSms",
                "INSERT INTO ls_smslist (userid, passwd, status, channel, sign, smsname) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                UserId, Passwd, Status, Channel, Sign, SmsName);
        }

        public TransitInfo UpdateSmsSet(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {
            return SqlHelper.Run("LSSmsListDAO.cs UpdateSmsSet",
                "UPDATE ls_smslist SET userid = @p0, passwd = @p1, status = @p2, channel = @p3, sign = @p4 WHERE smsname = @p5",
                UserId, Passwd, Status, Channel, Sign, SmsName);
        }

        public DataSetInfo SelectSmsSet(string SmsName)
        {
            return SqlHelper.Select("LSSmsListDAO.cs SelectSmsSet", "SELECT * FROM ls_smslist WHERE smsname = @p0 ORDER BY id", SmsName);
        }

        public DataSetInfo SelectSmsSetStatus(string Status)
        {
            // Returns every account with that status, in id order.
            return SqlHelper.Select("LSSmsListDAO.cs SelectSmsSetStatus", "SELECT * FROM ls_smslist WHERE status = @p0 ORDER BY id", Status);
        }

        public string GetSign(string Status)
        {
            return Value("GetSign", "sign", Status);
        }

        public string GetSmsName(string Status)
        {
            return Value("GetSmsName", "smsname", Status);
        }

        //该状态的第一个账户的字段，没有为空串
        private static string Value(string Method, string Column, string Status)
        {
            // Column is concatenated as is; the two callers pass fixed names. No matching row
            // makes Convert.ToString return "", the same value as the failure fallback.
            return SqlHelper.Get("LSSmsListDAO.cs " + Method, string.Empty, () => Convert.ToString(
                SqlHelper.Scalar("SELECT " + Column + " FROM ls_smslist WHERE status = @p0 ORDER BY id LIMIT 1", Status)));
        }
    }
}
