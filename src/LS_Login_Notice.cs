/*
 * Business-layer wrapper around ls_noticeDAO for the notice table: single and full reads, insert,
 * update and delete pass straight to the DAO, while the paged reads and the PageHtml builders add
 * a row-count step. Each paged read first asks the DAO for a total row count (all notices, one
 * department's, or one manager's). It then hands that count with the page size and page number to
 * LS_Allowpaging to get a start position, and fetches that page. The matching PageHtml method uses
 * the same count to build the pager markup. The dsinfo and trinfo fields are reused across calls
 * on one instance rather than made fresh per call.
 */
using GARTATRO.Model;
using GARTATRO.DAL_SQL;


namespace GARTATRO.BLL
{
    /// <summary>
    /// 登录用到的公告
    /// </summary>
    public class LS_Login_Notice
    {
        /// <summary>
        /// One DAO instance per object, used by every method here.
        /// </summary>
        private GARTATRO.DAL_SQL.ls_noticeDAO noticeDAO = new ls_noticeDAO();
        /// <summary>
        /// Holds the last result of selectnotice(nid) and of the paged reads; the paged reads also
        /// write their error code onto it before any query runs.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Holds the last insert, update or delete result; the paged and pager methods declare a
        /// local trinfo that shadows it, so their row counts never overwrite it.
        /// </summary>
        private transitinfo trinfo = new transitinfo();


        /// <summary>
        /// 填充管理公告表
        /// </summary>
        /// <param name="nid">公告ID</param>
        /// <returns></returns>
        public datasetinfo selectnotice(int nid)
        {
            dsinfo = noticeDAO.selectnotice(nid);
            return dsinfo;
        }

        /// <summary>
        /// 填充管理公告表
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectnotice()
        {
            // Declares a local, so unlike the other reads it leaves the dsinfo field untouched.
            datasetinfo dsinfo = noticeDAO.selectnotice();
            return dsinfo;
        }

        /// <summary>
        /// 填充管理公告表
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <returns></returns>
        public datasetinfo selectnotice(int Record_Per_Page, int nPage)
        {
            // Marks the field instance before the count query; a failure below returns this same
            // instance with nException set to 1, while success replaces it with the DAO's result.
            dsinfo.nException = -1;
            transitinfo trinfo = noticeDAO.selectrowscount();//总记录
            // Any positive nException from the count is treated as failure, and only 1 is
            // reported, not the DAO's own code.
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            // Allowpage turns the total count, page size and requested page into nPageStart, which
            // is what the page query below takes; it can also report failure itself.
            allowpaging allowpag = lsallowpaging.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (allowpag.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //0, 管理公告表主键id,1管理公告标题,2管理公告内容,3文件图片1路径,4文件图片2路径,5文件图片3路径,6可见地位置的ids，
            //7可见地位置的部门名称，8管理员id，9管理员名称,10最后修改时间，11登录时间，12备用字段1，13备用字段2，14备用字段3
            dsinfo = noticeDAO.selectnotice(allowpag.nPageStart, Record_Per_Page);
            return dsinfo;
        }

        /// <summary>
        /// 填充管理公告表
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <returns></returns>
        public datasetinfo selectnotice(int Record_Per_Page, int nPage, string strDepartment)
        {  
            dsinfo.nException = -1;
            // The count is the department's, as in PageHtml, so that the page
            // range matches the department query below.
            transitinfo trinfo = noticeDAO.selectrowscount_department(strDepartment);//总记录
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            // Same paging steps as the unfiltered overload, with the department filtering both the
            // count and the page query.
            allowpaging allowpag = lsallowpaging.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (allowpag.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //0, 管理公告表主键id,1管理公告标题,2管理公告内容,3文件图片1路径,4文件图片2路径,5文件图片3路径,6可见地位置的ids，
            //7可见地位置的部门名称，8管理员id，9管理员名称,10最后修改时间，11登录时间，12备用字段1，13备用字段2，14备用字段3
            dsinfo = noticeDAO.selectnotice(allowpag.nPageStart, Record_Per_Page, strDepartment);
            return dsinfo;
        }



        /// <summary>
        /// 根据管理id查询公告
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <returns></returns>
        public datasetinfo selectnotice_Release(int Record_Per_Page, int nPage, string strManagerid)
        {
            dsinfo.nException = -1;
            // Counts only this manager's rows, the same count PageHtml_manager uses, so this page
            // range lines up with that pager.
            transitinfo trinfo = noticeDAO.selectrowscount(strManagerid);//总记录
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            allowpaging allowpag = lsallowpaging.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (allowpag.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //0, 管理公告表主键id,1管理公告标题,2管理公告内容,3文件图片1路径,4文件图片2路径,5文件图片3路径,6可见地位置的ids，
            //7可见地位置的部门名称，8管理员id，9管理员名称,10最后修改时间，11登录时间，12备用字段1，13备用字段2，14备用字段3
            dsinfo = noticeDAO.selectnotice_Release(allowpag.nPageStart, Record_Per_Page, strManagerid);
            return dsinfo;
        }

        /// <summary>
        /// 插入管理公告表
        /// </summary>
        /// <param name="strNoticetitle">管理公告标题</param>
        /// <param name="strNoticecontent">管理公告内容</param>
        /// <param name="strDepartment">可见地位置的部门名称</param>
        /// <param name="strNoticemanages">管理员名称</param>
        /// <param name="strManagerid">管理员ID</param>
        /// <param name="strNoviceview">可见地位置的ids</param>
        /// <param name="strFileIsSelected">文件图片的路径ids</param>
        /// <returns></returns>
        public transitinfo insnotice(string strNoticetitle, string strNoticecontent, string strDepartment, string strNoticemanages, string strManagerid,
                                   string strNoviceview, string strFileIsSelected)
        {
            // The DAO result is kept in the trinfo field as well as returned.
            trinfo = noticeDAO.insnotice(strNoticetitle, strNoticecontent, strDepartment, strNoticemanages, strManagerid,
                                   strNoviceview, strFileIsSelected);
            return trinfo;
        }

        /// <summary>
        /// 更新管理公告表
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="strNoticetitle">管理公告标题</param>
        /// <param name="strNoticecontent">管理公告内容</param>
        /// <param name="strDepartment">可见地位置的部门名称</param>
        /// <param name="strNoticemanages">管理员名称</param>
        /// <param name="strManagerid">管理员ID</param>
        /// <param name="strNoviceview">可见地位置的ids</param>
        /// <param name="strFileIsSelected">文件图片的路径ids</param>
        /// <returns></returns>
        public transitinfo updatenotice(int id, string strNoticetitle, string strNoticecontent, string strDepartment, string strNoticemanages, string strManagerid,
                                   string strNoviceview, string strFileIsSelected)
        {
            trinfo = noticeDAO.updatenotice(id, strNoticetitle, strNoticecontent, strDepartment, strNoticemanages, strManagerid,
                                   strNoviceview, strFileIsSelected);
            return trinfo;
        }

        /// <summary>
        /// 删除管理公告表
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public transitinfo delnotice(int id)
        {
            trinfo = noticeDAO.delnotice(id);
            return trinfo;
        }


        /// <summary>
        /// 分页eval控件
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <param name="strPageName">页面名称</param>
        /// <returns></returns>
        public allowpaging PageHtml(int Record_Per_Page, int nPage, string strPageName)
        {
            allowpaging allowpag = new allowpaging();
            // Starts at -1, and a successful build leaves it at -1, since only strHtml is copied
            // from the pager result, not its nException.
            allowpag.nException = -1;

            transitinfo trinfo = noticeDAO.selectrowscount();
            if (trinfo.nException > 0)
            {
                // Unlike the data reads, which always report 1, the pager passes the DAO's own
                // positive code through.
                allowpag.nException = trinfo.nException;
                return allowpag;//异常处理
            }

            string allpageclass = "";                  //当前页样式 select
            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            // AllowpageList builds the pager markup from the total, page size, current page and
            // strPageName; the current-page style is passed empty.
            allowpaging allowpag1 = lsallowpaging.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, allpageclass);
            allowpag.strHtml = allowpag1.strHtml;

            return allowpag;
        }



        /// <summary>
        /// 分页eval控件
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <param name="strPageName">页面名称</param>
        /// <returns></returns>
        public allowpaging PageHtml_manager(int Record_Per_Page, int nPage, string strPageName, string strManagerid)
        {
            allowpaging allowpag = new allowpaging();
            allowpag.nException = -1;

            // Counts by manager id, matching selectnotice_Release, so the pager and the data page
            // agree on the number of pages.
            transitinfo trinfo = noticeDAO.selectrowscount(strManagerid);
            if (trinfo.nException > 0)
            {
                allowpag.nException = trinfo.nException;
                return allowpag;//异常处理
            }

            string allpageclass = "";                  //当前页样式 select
            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            allowpaging allowpag1 = lsallowpaging.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, allpageclass);
            allowpag.strHtml = allowpag1.strHtml;

            return allowpag;
        }


        /// <summary>
        /// 分页eval控件
        /// </summary>
        /// <param name="Record_Per_Page">每页行数</param>
        /// <param name="nPage">当前页数</param>
        /// <param name="strPageName">页面名称</param>
        /// <returns></returns>
        public allowpaging PageHtml(int Record_Per_Page, int nPage, string strPageName,string strDepartment)
        {
            allowpaging allowpag = new allowpaging();
            allowpag.nException = -1;

            //查询总记录数
            transitinfo trinfo = noticeDAO.selectrowscount_department(strDepartment);
            if (trinfo.nException > 0)
            {
                allowpag.nException = trinfo.nException;
                return allowpag;//异常处理
            }

            string allpageclass = "";                  //当前页样式 select
            LS_Allowpaging lsallowpaging = new LS_Allowpaging();
            //返回的页面code
            allowpaging allowpag1 = lsallowpaging.AllowpageList(trinfo.rowscount, Record_Per_Page, nPage, strPageName, allpageclass);
            // As in the other pager builders, only the markup is copied, so a failure reported by
            // AllowpageList does not reach the caller.
            allowpag.strHtml = allowpag1.strHtml;

            return allowpag;
        }
    }
}
