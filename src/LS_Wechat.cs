/*
 * Business-layer wrapper for WeChat settings and notification templates, built on two data access
 * objects. Saving settings first reads the stored settings and updates them when a row exists, or
 * inserts otherwise. Saving a template rejects a category that is already present. Listing
 * templates replaces known module codes with display labels before returning. Results pass through
 * the shared fields trinfo and dsinfo, which each call overwrites.
 */
using GARTATRO.DAL_SQL;
using GARTATRO.Model;
namespace GARTATRO.BLL
{
    public class LS_Wechat
    {
        ls_wechatnoticeDAO ls_wechatnoticeDAO = new ls_wechatnoticeDAO();
        datasetinfo dsinfo = new datasetinfo();//读取数据
        transitinfo trinfo = new transitinfo();
        ls_wechatDAO ls_wechatDAO = new ls_wechatDAO();

        /*加载微信基本设置*/
        public datasetinfo selectwechat()
        {
            dsinfo = ls_wechatDAO.selectwechat();
            return dsinfo;
        }
        /*保存accesstoken*/
        public transitinfo updatewechat(string accesstoken)
        {
            trinfo = ls_wechatDAO.updatewechat(accesstoken);
            return trinfo;
        }
        /*录入或修改微信设置*/
        public transitinfo inswechat(string appid, string appsecret, string open_appid, string open_appsecret, string domain)
        {
            dsinfo = ls_wechatDAO.selectwechat();
            if (dsinfo.strException != null)
            {
                // The read error is copied onto the transit result, so the caller gets it through
                // the same type that a write returns.
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // Only the first table's row count decides the path: any existing row leads to an
            // update of the single settings record, and no rows lead to an insert.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                trinfo = ls_wechatDAO.updatewechat(appid,
           appsecret,
            open_appid,
           open_appsecret,
            domain);
            }
            else
            {
                trinfo = ls_wechatDAO.inswechat(
                    appid,
                   appsecret,
                    open_appid,
                   open_appsecret,
                    domain);
            }
            return trinfo;
        }
        /*录入微信模板*/
        public transitinfo inswechatnotice(string modular, string templatecategories, string template)
        {
            trinfo = ls_wechatnoticeDAO.selectconn_templatecategories(templatecategories);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // A non-zero count for the category means a template already exists; the message is
            // set on the lookup result and returned, so no insert runs.
            if (trinfo.rowscount > 0)
            {
                trinfo.strException = "模板已经存在。";
                return trinfo;
            }
            trinfo = ls_wechatnoticeDAO.inswechatnotice(modular, templatecategories, template);
            return trinfo;
        }
        /*查询数据*/
        public datasetinfo selectls_wechatnotice()
        {
            dsinfo = ls_wechatnoticeDAO.selectls_wechatnotice();
            if (dsinfo.strException != null)
            {
                // On error the rows are returned without the label mapping.
                return dsinfo;
            }
            /*修改为中文*/
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                // Module codes "wx" and "ys" are replaced in place with Chinese display labels;
                // any other value is left unchanged, and the changes live only in the returned
                // data set.
                switch (dsinfo.ds.Tables[0].Rows[i]["modular"].ToString())
                {
                    case "wx":
                        dsinfo.ds.Tables[0].Rows[i]["modular"] = "网络报修";
                        break;
                    case "ys":
                        dsinfo.ds.Tables[0].Rows[i]["modular"] = "文印管理";
                        break;
                    default:
                        break;
                }
            }
            return dsinfo;
        }
        /*模板删除*/
        public transitinfo delwechatnotice(int nid)
        {
            trinfo = ls_wechatnoticeDAO.delwechatnotice(nid);
            return trinfo;
        }
        /*查询类别是否存在*/
        public datasetinfo selectwechatnotice(string templatecategories)
        {
            dsinfo = ls_wechatnoticeDAO.selectwechatnotice(templatecategories);
            return dsinfo;
        }
    }
}
