/*
 * Business logic for manager accounts and their login log. It checks logins and records each
 * attempt, and it locks an account once its recorded error count reaches the configured limit. It
 * refuses to delete the last "超级管理员" account, skips inserts and updates when selectconn reports
 * matching rows, and pages and trims the login log. Results come back in Model.transitinfo,
 * Model.datasetinfo, Model.ls_managersinfo or Model.allowpaging, and nException above zero is
 * treated as failure and returned early. Most other methods forward one call to managerDAO or
 * managerlogDAO.
 */
using System;
using System.Data;
namespace GARTATRO.BLL
{
    /// <summary>
    /// 功能：管理员类
    /// </summary>	
    public class LS_Manager
    {
        private DAL_SQL.ls_managerlogDAO managerlogDAO = new DAL_SQL.ls_managerlogDAO();
        private DAL_SQL.ls_managersDAO managerDAO = new DAL_SQL.ls_managersDAO();
        /// <summary>
        /// Shared result holder that several methods overwrite; clearmanagerlog resets it before
        /// returning.
        /// </summary>
        private Model.datasetinfo dsinfo = new Model.datasetinfo();
        /// <summary>
        /// Shared result holder; clearmanagerlog and some other methods write into the object it
        /// already holds instead of a new one.
        /// </summary>
        private Model.transitinfo trinfo = new Model.transitinfo();
        /// <summary>
        /// Checks the credentials with select_ls_managers and, unless its errormessage is 1, logs
        /// the attempt and applies the lockout rule. errormessage 0 is logged as "正确", and 2 is
        /// logged as "错误" with testnum set to the remaining tries. 3 is set here after locking.
        /// </summary>
        public Model.ls_managersinfo adminlogin(string UserName, string Password, string requesthost)
        {
            Model.ls_managersinfo minfo = this.managerDAO.select_ls_managers(UserName, Password);
            if (minfo.nException > 0)
            {
                return minfo;
            }
            else
            {
                if (minfo.errormessage != 1)
                {
                    DAL_SQL.ls_informationDAO informationDAO = new DAL_SQL.ls_informationDAO();
                    Model.datasetinfo informationinfo = informationDAO.selectinformation();
                    if (informationinfo.nException > 0)
                    {
                        minfo.nException = informationinfo.nException;
                        return minfo;
                    }
                    DataSet ds = informationinfo.ds;
                    // logerrnum from the first information row is the allowed error count. The row
                    // must exist and hold an integer, or Convert throws.
                    int maxtestnum = Convert.ToInt32(ds.Tables[0].Rows[0]["logerrnum"].ToString());
                    DAL_SQL.ls_managerlogDAO managerlogDAO = new DAL_SQL.ls_managerlogDAO();
                    Model.transitinfo tinfo = managerlogDAO.selecterrornum(UserName);
                    if (tinfo.nException > 0)
                    {
                        minfo.nException = tinfo.nException;
                        return minfo;
                    }
                    int nresult = -1;
                    // Example: with logerrnum 5 and 3 recorded errors, a wrong password is logged
                    // and testnum becomes 5 - 3 - 1 = 1. Once errnum reaches 5, the attempt is not
                    // logged; updatezhuangtai is called and errormessage becomes 3.
                    if (tinfo.errnum < maxtestnum)
                    {
                        // errormessage values other than 0 and 2 are neither logged nor changed
                        // here.
                        switch (minfo.errormessage)
                        {
                            case 0:
                                nresult = managerlogDAO.insls_managerlog(UserName, System.DateTime.Now.ToString(), requesthost, "正确");
                                if (nresult > 0)
                                {
                                    minfo.nException = nresult;
                                    return minfo;
                                }
                                break;
                            case 2:
                                nresult = managerlogDAO.insls_managerlog(UserName, System.DateTime.Now.ToString(), requesthost, "错误");
                                if (nresult > 0)
                                {
                                    minfo.nException = nresult;
                                    return minfo;
                                }
                                minfo.testnum = maxtestnum - tinfo.errnum - 1;
                                break;
                        }
                    }
                    else
                    {
                        nresult = managerDAO.updatezhuangtai(UserName);
                        if (nresult > 0)
                        {
                            minfo.nException = nresult;
                            return minfo;
                        }
                        minfo.errormessage = 3;
                    }
                }
                return minfo;
            }
        }
        public Model.datasetinfo selectmanager(int nid)
        {
            dsinfo = this.managerDAO.selectmanager(nid);
            return dsinfo;
        }
        public Model.datasetinfo selectmanager_loginname(string strLoginName)
        {
            dsinfo = this.managerDAO.selectmanager_loginname(strLoginName);
            return dsinfo;
        }
        public Model.datasetinfo ManagerRankSelect()
        {
            dsinfo = this.managerDAO.selectManagerRank();
            return dsinfo;
        }
        /// <summary>
        /// rowscount starts at -1 and becomes 1 only when a "超级管理员" is the sole row selectconn()
        /// counts, which means the delete was refused. Other ranks are deleted at once and the DAO
        /// result is returned.
        /// </summary>
        public Model.transitinfo delmanager(int nid)
        {
            trinfo = new Model.transitinfo();
            trinfo.rowscount = -1;
            Model.datasetinfo dsinfo = this.managerDAO.selectmanager(nid);
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;
                return trinfo;
            }
            else
            {
                // If no manager has this id, nothing is deleted and the fresh trinfo is returned
                // with rowscount still -1.
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    if (dsinfo.ds.Tables[0].Rows[0]["rank"].ToString() == "超级管理员")
                    {
                        Model.transitinfo selectconn = this.managerDAO.selectconn();
                        if (selectconn.nException > 0)
                        {
                            trinfo.nException = 1;
                            return trinfo;
                        }
                        if (selectconn.rowscount > 1)
                        {
                            Model.transitinfo tr = this.managerDAO.delmanager(nid);
                            if (tr.nException > 0)
                            {
                                return tr;
                            }
                            // Only the deleted row count is copied into the fresh trinfo; the
                            // DAO's own result object is returned only when it reports failure.
                            trinfo.rowsnum = tr.rowsnum;
                        }
                        else
                        {
                            trinfo.rowscount = 1;
                            return trinfo;
                        }
                    }
                    else
                    {
                        trinfo = this.managerDAO.delmanager(nid);
                        return trinfo;
                    }
                }
                return trinfo;
            }
        }
        public Model.transitinfo updatemanager(int nid, string strPassword)
        {
            trinfo = this.managerDAO.updatemanager(nid, strPassword);
            return trinfo;
        }
        /// <summary>
        /// selectconn with the id, manager id and login name runs first. rowscount above zero
        /// returns with no change made. Otherwise the log status for strLoginName is updated before
        /// the manager row itself.
        /// </summary>
        public Model.transitinfo updatemanager(int nid, string strLoginName, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            trinfo = this.managerDAO.selectconn(nid, strManagerId, strLoginName);
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }
            else
            {
                trinfo = managerlogDAO.updateManagerlogzhuantai(strLoginName);
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.managerDAO.updatemanager(nid, strLoginName, strManagerName, strManagerId, strRank, strZhuangtai);
                    return trinfo;
                }
            }
        }
        /// <summary>
        /// Inserts only when selectconn for the manager id and login name reports no rows;
        /// otherwise its result, with rowscount above zero, is returned.
        /// </summary>
        public Model.transitinfo inssmanager(string strLoginName, string strPassword, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            trinfo = this.managerDAO.selectconn(strManagerId, strLoginName);
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }
            else
            {
                trinfo = this.managerDAO.insmanager(strLoginName, strPassword, strManagerName, strManagerId, strRank, strZhuangtai);
                return trinfo;
            }
        }

        /// <summary>
        /// 功能：查询管理员登陆日志，并进行分页显示，一页为20条数据。
        /// 参数：nPage----------显示第nPage页的数据。
        /// 返回值：Model.datasetinfo ----数据集类
        /// </summary>
        public Model.datasetinfo selectmanagerlog(int nPage)
        {
            // The total from selectrowscount and nPage go to Allowpage, and its nPageStart is
            // passed with the page size to selectmanagerlog. Either failure is reported as
            // nException 1.
            dsinfo.nException = -1;
            int nTotalToShow = 20;
            Model.transitinfo trinfo = this.managerlogDAO.selectrowscount();
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }
            else
            {
                BLL.LS_Allowpaging all = new BLL.LS_Allowpaging();
                Model.allowpaging paginginfo = all.Allowpage(trinfo.rowscount, nTotalToShow, nPage);
                if (paginginfo.nException > 0)
                {
                    dsinfo.nException = 1;
                    return dsinfo;
                }
                else
                {
                    dsinfo = this.managerlogDAO.selectmanagerlog(paginginfo.nPageStart, nTotalToShow);
                    return dsinfo;
                }
            }
        }
        /// <summary>
        /// 功能：登陆日志页面分页导航
        /// 参数：nPage, int 当前页
        /// 参数：strPageName, stirng 导航链接
        /// 返回值：Model.allowpaging 分页类
        /// </summary>
        public Model.allowpaging managerlogPageHtml(int nPage, string strPageName)
        {
            // Uses its own DAO and result objects, leaving the class fields untouched. An empty
            // string is passed as the starting HTML for AllowpageList.
            Model.allowpaging allinfo = new Model.allowpaging();
            allinfo.nException = -1;
            DAL_SQL.ls_managerlogDAO ls_managerlogDAO = new DAL_SQL.ls_managerlogDAO();
            int nTotalToShow = 20;
            Model.transitinfo tr = ls_managerlogDAO.selectrowscount();
            if (tr.nException > 0)
            {
                allinfo.nException = tr.nException;
                return allinfo;
            }
            else
            {
                string strPagehtml = "";
                BLL.LS_Allowpaging all = new BLL.LS_Allowpaging();
                // strHtml and nException are copied from the paging result: -1 on success, 1 on failure.
                Model.allowpaging manpaging = all.AllowpageList(tr.rowscount, nTotalToShow, nPage, strPageName, strPagehtml);
                allinfo.strHtml = manpaging.strHtml;
                allinfo.nException = manpaging.nException;
                return allinfo;
            }
        }

        /// <summary>
        /// 功能：清除管理员超出保留数量的登陆日志记录。
        /// 参数：管理员登陆名
        /// 返回值：Model.transitinfo
        /// </summary>
        public Model.transitinfo clearmanagerlog(string strManagerLoginName)
        {
            // nException -1 is what is returned when no log row needs deleting.
            trinfo.nException = -1;
            // Stays 0 when there is no information row or managerlognum is empty, so every log row
            // for the login is deleted.
            int maxlog = 0;
            DAL_SQL.ls_informationDAO dals_informationDAO = new DAL_SQL.ls_informationDAO();
            dsinfo = dals_informationDAO.selectinformation();
            if (dsinfo.nException > 0)
            {
                trinfo.nException = dsinfo.nException;
                return trinfo;
            }
            else
            {
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    if (dsinfo.ds.Tables[0].Rows[0]["managerlognum"].ToString() != "")
                    {
                        maxlog = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[0]["managerlognum"].ToString());
                    }
                }
                dsinfo = this.managerlogDAO.selectmanagerlog_ManagerLoginName(strManagerLoginName);
                if (dsinfo.nException > 0)
                {
                    trinfo.nException = dsinfo.nException;
                    return trinfo;
                }
                else
                {
                    if (maxlog < dsinfo.ds.Tables[0].Rows.Count)
                    {
                        // Rows from index maxlog onward are deleted one by one by id, in the order
                        // selectmanagerlog_ManagerLoginName returns them. For example, maxlog 10
                        // with 13 rows deletes rows 10, 11 and 12. A failed delete stops the loop,
                        // and deletions already made stay in place.
                        for (int i = maxlog; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                        {
                            int id = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i]["id"].ToString());
                            trinfo = this.managerlogDAO.delmanagerlog(id);
                            if (trinfo.nException > 0)
                            {
                                return trinfo;
                            }
                        }
                    }
                    // dsinfo is replaced with an empty datasetinfo before returning. The returned
                    // value is the last delete result, or the -1 object when nothing was deleted.
                    dsinfo = new Model.datasetinfo();
                    return trinfo;
                }
            }
        }
        /// <summary>
        /// Forwards strZhengjian to managerDAO.delmanager_zhengjian and returns its result
        /// unchanged.
        /// </summary>
        public Model.transitinfo delmanager_zhengjian(string strZhengjian)
        {
            trinfo = this.managerDAO.delmanager_zhengjian(strZhengjian);
            return trinfo;
        }

        /// <summary>
        /// Forwards strStaff to managerDAO.selectmanager_staff, storing the result in dsinfo and
        /// returning it.
        /// </summary>
        public Model.datasetinfo selectmanager_staff(string strStaff)
        {
            dsinfo = this.managerDAO.selectmanager_staff(strStaff);
            return dsinfo;
        }
    }
}
