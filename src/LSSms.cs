/*
 * Handles SMS settings records and SMS notice templates by passing calls to LSSmsListDAO and
 * LSSmsNoticeDAO. It adds a duplicate check on template category before insert. When templates are
 * listed, it turns the module codes wx and ys into display names.
 */
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSSms
    {
        private readonly LSPublicClassDAO  LsPublicClassDAO= new LSPublicClassDAO();
        private readonly LSSmsNoticeDAO LsSmsnoticeDAO = new LSSmsNoticeDAO();
        private readonly LSSmsListDAO smsDAO = new LSSmsListDAO();
        /// <summary>
        /// Reused by the parameterless SelectSmsNotice for its query result.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Carries either the duplicate-template message or the insert result from InsSmsNotice.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();

        public DataSetInfo SelectSmsSet(string SmsName)
        {
            return smsDAO.SelectSmsSet(SmsName);
        }

        public DataSetInfo SelectSmsSetStatus(string Status)
        {
            return smsDAO.SelectSmsSetStatus(Status);
        }

        public string GetSign(string Status)
        {
            return smsDAO.GetSign(Status);
        }

        public TransitInfo UpdateSmsSet(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {

            return smsDAO.UpdateSmsSet(UserId, Passwd, Status, Channel, Sign, SmsName);
        }

        public TransitInfo InsSms(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {

            return smsDAO.InsSms(UserId, Passwd, Status, Channel, Sign, SmsName);
        }
        public TransitInfo InsSmsNotice(string Modular, string TemplateCategories, string SmsName, string Template, string SmsSign)
        {

            // A template category already present in ls_smsnotice is refused with a message, and
            // nothing is inserted.
            if (LsPublicClassDAO.Rows("ls_smsnotice", "templatecategories", TemplateCategories) > 0)
            {
                trinfo.StrException = "模板已经存在。";
                return trinfo;
            }
            trinfo = LsSmsnoticeDAO.InsSmsNotice(Modular, TemplateCategories, SmsName, Template, SmsSign);
            return trinfo;
        }

        public DataSetInfo SelectSmsNotice()
        {
            dsinfo = LsSmsnoticeDAO.SelectSmsNotice();
            // A query error is returned as is, before any row is read.
            if (dsinfo.StrException != null)
            {
                return dsinfo;
            }
            for (int i = 0; i < dsinfo.Ds.Tables[0].Rows.Count; i++)
            {
                // Module codes are rewritten only in the returned table: wx and ys get display
                // names, and any other code is left as stored.
                switch (dsinfo.Ds.Tables[0].Rows[i]["modular"].ToString())
                {
                    case "wx": dsinfo.Ds.Tables[0].Rows[i]["modular"] = "网络报修"; break;
                    case "ys": dsinfo.Ds.Tables[0].Rows[i]["modular"] = "文印管理"; break;
                }
            }
            return dsinfo;

        }

        public TransitInfo DelSmsNotice(int Id)
        {
            return LsSmsnoticeDAO.DelSmsNotice(Id);
        }

        public DataSetInfo SelectSmsNotice(string TemplateCategories)
        {
            return LsSmsnoticeDAO.SelectSmsNotice(TemplateCategories);
        }

        public string GetSmsName(string Status)
        {
            return smsDAO.GetSmsName(Status);
        }
    }
}
