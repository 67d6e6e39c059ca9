/*
 * Reads, pages, edits and deletes guestbook entries through ls_guestbookDAO. Each paged read first
 * asks the DAO for a row count under the same filter (none, strZhengjian or a department). It
 * passes that count to LS_Allowpaging.Allowpage for a start offset, then fetches the page from
 * that offset. Each PageHtml variant counts the same way and builds page-link HTML with
 * AllowpageList. A failure in the count or paging step comes back as nException = 1.
 */
using LS.Model;
using LS.DAL_SQL;

namespace GARTATRO.BLL
{
    public class LS_Login_Guestbook
    {
        private ls_guestbookDAO guestbookDAO = new ls_guestbookDAO();
        private ls_staffDAO staffDAO = new ls_staffDAO(); 
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Shared by the read methods: each sets nException on whatever object the last call left
        /// here, then replaces it with the DAO result.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        
        public datasetinfo selectguestbook(int nid)
        {
            //select * from guestbook where id =nid order by sTimes desc
            dsinfo = guestbookDAO.selectguestbook(nid);
            return dsinfo;
        }

        public datasetinfo selectguestbook(int Record_Per_Page, int nPage)
        {
            // Marks failure first; on the success path the DAO's own result is returned instead.
            dsinfo.nException = -1;  //失败

            //估计select count(*) from guestbook 
            transitinfo trinfo = guestbookDAO.selectrowscount();
            // Declared locally, so the trinfo field is left untouched.
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging page = new LS_Allowpaging();

            // With 45 rows, 10 per page and nPage 7, there are 5 pages, nPage is clamped to 5, and
            // the fetch starts at offset 40.
            allowpaging paging = page.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (paging.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //select top * from guestbook order by sTimes desc
            dsinfo = guestbookDAO.selectguestbook(paging.nPageStart, Record_Per_Page);
            return dsinfo;
        }

        public datasetinfo selectguestbook(int Record_Per_Page, int nPage, string strZhengjian)
        {
            dsinfo.nException = -1;  //失败

            //估计select count(*) from guestbook 
            transitinfo trinfo = guestbookDAO.selectrowscount(strZhengjian);
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging page = new LS_Allowpaging();

            allowpaging paging = page.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (paging.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //select top * from guestbook order by sTimes desc
            dsinfo = guestbookDAO.selectguestbook(paging.nPageStart, Record_Per_Page, strZhengjian);
            return dsinfo;
        }

        public datasetinfo selectguestbook_department(int Record_Per_Page, int nPage, string strDepartment)
        {
            dsinfo.nException = -1;  //失败

            //估计select count(*) from guestbook 
            transitinfo trinfo = guestbookDAO.selectrowscount_department(strDepartment);
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging page = new LS_Allowpaging();

            allowpaging paging = page.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (paging.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //select top * from guestbook order by sTimes desc
            dsinfo = guestbookDAO.selectguestbook_department(paging.nPageStart, Record_Per_Page, strDepartment);
            return dsinfo;
        }

        public transitinfo updateguestbook(int id, string strContent, string strManageName, string strManageZhengjian)
        {
            transitinfo trinfo = guestbookDAO.updateguestbook(id, strContent, strManageName, strManageZhengjian);
            return trinfo;
        }

        public transitinfo delguestbook(int id)
        {
            trinfo = guestbookDAO.delguestbook(id);
            return trinfo;
        }

        public allowpaging PageHtml(int Record_Per_Page, int nPage, string strPageName)
        {
            allowpaging paging = new allowpaging();
            paging.nException = -1;

            transitinfo trinfo = guestbookDAO.selectrowscount();
            if (trinfo.nException > 0)
            {
                paging.nException = 1;
                return paging;
            }

            // Empty, so the links carry only Record_Per_Page and page. Filters such as
            // strZhengjian in the overloads below are not put into the URLs.
            string strConditions = "";

            //获取页码
            LS_Allowpaging page = new LS_Allowpaging();
            // Replaces the -1 placeholder; nException and strHtml now come from AllowpageList.
            paging = page.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, strConditions);

            return paging;
        }

        public allowpaging PageHtml(int Record_Per_Page, int nPage, string strPageName, string strZhengjian)
        {
            allowpaging paging = new allowpaging();
            paging.nException = -1;

            transitinfo trinfo = guestbookDAO.selectrowscount(strZhengjian);
            if (trinfo.nException > 0)
            {
                paging.nException = 1;
                return paging;
            }

            string strConditions = "";

            //获取页码
            LS_Allowpaging page = new LS_Allowpaging();
            paging = page.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, strConditions);

            return paging;
        }

        public allowpaging PageHtml_Department(int Record_Per_Page, int nPage, string strPageName, string strDepartment)
        {
            allowpaging paging = new allowpaging();
            paging.nException = -1;

            transitinfo trinfo = guestbookDAO.selectrowscount_department(strDepartment);
            if (trinfo.nException > 0)
            {
                paging.nException = 1;
                return paging;
            }

            string strConditions = "";

            //获取页码
            LS_Allowpaging page = new LS_Allowpaging();
            paging = page.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, strConditions);

            return paging;
        }

        public transitinfo insguestbook(string strZhengjian, string strName, string strDepartment, string strNeirong)
        {
            // Passes the four values straight to the DAO and keeps its result in the shared trinfo
            // field.
            trinfo = guestbookDAO.insguestbook(strZhengjian, strName, strDepartment, strNeirong);
            return trinfo;
        }
    }
}
