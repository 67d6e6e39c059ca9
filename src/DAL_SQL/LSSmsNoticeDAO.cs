/*
 * Stores SMS templates in ls_smsnotice, each with a module, a template category, an SMS account
 * name, the template text and a signature. Templates are listed whole or by category in insertion
 * order and removed by row id; the class has no update.
 */
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 短信模板 ls_smsnotice
    /// </summary>
    public class LSSmsNoticeDAO
    {
        /// <summary>
        /// No duplicate check; several templates can share a category.
        /// </summary>
        public TransitInfo InsSmsNotice(string Modular, string TemplateCategories, string SmsName, string Template, string SmsSign)
        {
            return SqlHelper.Run("LSSmsNoticeDAO.cs InsSmsNotice",
                "INSERT INTO ls_smsnotice (modular, templatecategories, smsname, template, smssign) VALUES (@p0, @p1, @p2, @p3, @p4)",
                Modular, TemplateCategories, SmsName, Template, SmsSign);
        }

        public DataSetInfo SelectSmsNotice()
        {
            return SqlHelper.Select("LSSmsNoticeDAO.cs SelectSmsNotice", "SELECT * FROM ls_smsnotice ORDER BY id");
        }

        public DataSetInfo SelectSmsNotice(string TemplateCategories)
        {
            // The category must match exactly.
            return SqlHelper.Select("LSSmsNoticeDAO.cs SelectSmsNotice",
                "SELECT * FROM ls_smsnotice WHERE templatecategories = @p0 ORDER BY id", TemplateCategories);
        }

        public TransitInfo DelSmsNotice(int Id)
        {
            return SqlHelper.Run("LSSmsNoticeDAO.cs DelSmsNotice", "DELETE FROM ls_smsnotice WHERE id = @p0", Id);
        }
    }
}
