/*
 * Business layer for the WeChat account configuration and notification template settings, built on
 * three data-access objects. The account is kept as one record that is updated when the ls_wechat
 * table has any rows and inserted otherwise. Templates are unique per category, and the template
 * list swaps module codes for display labels.
 */
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSWechat
    {
        private readonly LSPublicClassDAO LsPublicClassDAO = new LSPublicClassDAO();
        private readonly LSWechatNoticeDAO LsWechatNoticeDAO = new LSWechatNoticeDAO();
        private DataSetInfo dsinfo = new DataSetInfo();
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSWechatDAO LsWechatDAO = new LSWechatDAO();

        /// <summary>
        ///     检索微信账户信息
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectWechat()
        {
            return LsWechatDAO.SelectWechat();
        }

        /// <summary>
        ///     修改访问Token
        /// </summary>
        /// <param name="Accesstoken"></param>
        public TransitInfo UpdateWechat(string Accesstoken)
        {
            trinfo = LsWechatDAO.UpdateWechat(Accesstoken);
            return trinfo;
        }

        /// <summary>
        ///     收遇微信账户信息
        /// </summary>
        /// <param name="AppId"></param>
        /// <param name="Appsecret"></param>
        /// <param name="OpenAppid"></param>
        /// <param name="OpenAppsecret"></param>
        /// <param name="Domain"></param>
        public TransitInfo InsWechat(string AppId, string Appsecret, string OpenAppid, string OpenAppsecret,
            string Domain)
        {
            // Any existing row in ls_wechat means update, so this method inserts an account record
            // only into an empty table.
            if (LsPublicClassDAO.Rows("ls_wechat") > 0)
                trinfo = LsWechatDAO.UpdateWechat(AppId, Appsecret, OpenAppid, OpenAppsecret, Domain);
            else
                trinfo = LsWechatDAO.InsWechat(AppId, Appsecret, OpenAppid, OpenAppsecret, Domain);
            return trinfo;
        }

        /// <summary>
        ///     微信服务通知设置
        /// </summary>
        /// <param name="Modular"></param>
        /// <param name="TemplateCategories"></param>
        /// <param name="Template"></param>
        public TransitInfo Ins(string Modular, string TemplateCategories, string Template)
        {
            // A category already present in ls_wechatnotice is refused before insert, keeping one
            // template per category for lookup by category.
            if (LsPublicClassDAO.ExistValue("ls_wechatnotice", "templatecategories", TemplateCategories))
            {
                trinfo.StrException = "模板已经存在。";
                return trinfo;
            }

            trinfo = LsWechatNoticeDAO.Ins(Modular, TemplateCategories, Template);
            return trinfo;
        }

        /// <summary>
        ///     检索微信模版设置
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectWechatNotice()
        {
            dsinfo = LsWechatNoticeDAO.SelectWechatNotice();
            if (dsinfo.StrException != null) return dsinfo;
            // Rewrites the modular column in place: wx becomes 网络报修 and ys becomes 文印管理, and other
            // codes stay as they are. On a data-access error the result is returned before this
            // loop.
            for (var i = 0; i < dsinfo.Ds.Tables[0].Rows.Count; i++)
                switch (dsinfo.Ds.Tables[0].Rows[i]["modular"].ToString())
                {
                    case "wx":
                        dsinfo.Ds.Tables[0].Rows[i]["modular"] = "网络报修";
                        break;
                    case "ys":
                        dsinfo.Ds.Tables[0].Rows[i]["modular"] = "文印管理";
                        break;
                }

            return dsinfo;
        }

        /// <summary>
        ///     删除微信模版
        /// </summary>
        /// <param name="Id"></param>
        public TransitInfo Del(string Id)
        {
            trinfo = LsWechatNoticeDAO.Del(Id);
            return trinfo;
        }

        /// <summary>
        ///     获取微信通知的模板ID
        /// </summary>
        /// <returns></returns>
        public string GetWechatTemplate(string TemplateCategories)
        {
            return LsWechatNoticeDAO.GetWechatTemplate(TemplateCategories);
        }
    }
}
