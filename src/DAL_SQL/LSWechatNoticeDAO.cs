/*
 * Stores WeChat notice template settings in ls_wechatnotice and looks up a template by its
 * category through SqlHelper. Rows for the same category may repeat, so GetWechatTemplate takes
 * the one with the lowest id.
 */
using System;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 微信模板 ls_wechatnotice
    /// </summary>
    public class LSWechatNoticeDAO
    {
        /// <summary>
        /// 微信服务通知设置
        /// </summary>
        public TransitInfo Ins(string Modular, string TemplateCategories, string Template)
        {
            return SqlHelper.Run("LSWechatNoticeDAO.cs Ins",
                "INSERT INTO ls_wechatnotice (modular, templatecategories, template) VALUES (@p0, @p1, @p2)",
                Modular, TemplateCategories, Template);
        }

        /// <summary>
        /// 检索微信模版设置
        /// </summary>
        public DataSetInfo SelectWechatNotice()
        {
            return SqlHelper.Select("LSWechatNoticeDAO.cs SelectWechatNotice", "SELECT * FROM ls_wechatnotice ORDER BY id");
        }

        /// <summary>
        /// 删除微信模版
        /// </summary>
        public TransitInfo Del(string Id)
        {
            // Id is passed as text and bound to @p0 as the value for the id comparison.
            return SqlHelper.Run("LSWechatNoticeDAO.cs Del", "DELETE FROM ls_wechatnotice WHERE id = @p0", Id);
        }

        /// <summary>
        /// 获取微信通知的模板ID，没有为空串
        /// </summary>
        public string GetWechatTemplate(string TemplateCategories)
        {
            // Convert.ToString turns both a null result and a DBNull into an empty string, so a
            // missing category gives an empty string rather than null.
            return SqlHelper.Get("LSWechatNoticeDAO.cs GetWechatTemplate", string.Empty, () => Convert.ToString(SqlHelper.Scalar(
                "SELECT template FROM ls_wechatnotice WHERE templatecategories = @p0 ORDER BY id LIMIT 1", TemplateCategories)));
        }
    }
}
