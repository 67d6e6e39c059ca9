/*
 * Reads and updates the WeChat account settings in ls_wechat through SqlHelper. Neither UPDATE has
 * a WHERE clause, so both change every row in the table. The one-argument UpdateWechat writes only
 * accesstoken, and the five-argument one leaves the token untouched. InsWechat adds a row without
 * a token; it does not check for an existing row, so callers decide whether to insert or update.
 */
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 微信账户 ls_wechat（一行）
    /// </summary>
    public class LSWechatDAO
    {
        /// <summary>
        /// 检索微信账户信息
        /// </summary>
        public DataSetInfo SelectWechat()
        {
            return SqlHelper.Select("LSWechatDAO.cs SelectWechat", "SELECT * FROM ls_wechat ORDER BY id");
        }

        /// <summary>
        /// 修改访问Token
        /// </summary>
        public TransitInfo UpdateWechat(string Accesstoken)
        {
            return SqlHelper.Run("LSWechatDAO.cs UpdateWechat", "UPDATE ls_wechat SET accesstoken = @p0", Accesstoken);
        }

        /// <summary>
        /// 修改微信账户信息
        /// </summary>
        public TransitInfo UpdateWechat(string AppId, string Appsecret, string OpenAppid, string OpenAppsecret, string Domain)
        {
            return SqlHelper.Run("LSWechatDAO.cs UpdateWechat",
                "UPDATE ls_wechat SET appid = @p0, appsecret = @p1, openappid = @p2, openappsecret = @p3, domain = @p4",
                AppId, Appsecret, OpenAppid, OpenAppsecret, Domain);
        }

        /// <summary>
        /// 收录微信账户信息
        /// </summary>
        public TransitInfo InsWechat(string AppId, string Appsecret, string OpenAppid, string OpenAppsecret, string Domain)
        {
            return SqlHelper.Run("LSWechatDAO.cs InsWechat",
                "INSERT INTO ls_wechat (appid, appsecret, openappid, openappsecret, domain) VALUES (@p0, @p1, @p2, @p3, @p4)",
                AppId, Appsecret, OpenAppid, OpenAppsecret, Domain);
        }
    }
}
