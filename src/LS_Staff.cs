/*
 * Business layer for staff records, the login log and password reset, built on the staff,
 * login-log, config and shared DAOs. Writes first check that staff number, login name and card id
 * are unique. Paged queries count rows, ask LS_Allowpaging for the start row, then fetch one page.
 * Staff queries pass their DataSet through ds_decry, which decrypts the 岗位 column in place. Login
 * combines the credential check with failure counting and lockout. Password reset stores a
 * date-prefixed key on the account, mails it as a link and later checks it. Codes above zero mean
 * failure; -1 marks success in several methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace GARTATRO.BLL
{
    /// <summary>
    /// 员工、登陆日志相关的界面
    /// 用途：
    /// 一般调用者如下：
    ///     首页：修改密码
    ///     个人档案管理：查看、删除
    ///     人员档案管理：查看、修改、删除、增加
    ///     登陆日志：查看、删除
    /// </summary>
    public class LS_Staff
    {
        private LS.DAL_SQL.ls_staffDAO staffDAO = new LS.DAL_SQL.ls_staffDAO();
        private LS.DAL_SQL.ls_stafflogDAO stafflogDAO = new LS.DAL_SQL.ls_stafflogDAO();
        /// <summary>
        /// Supplies the key bytes (Decryppassting) and the decryption (DecryDatasting) used for 岗位
        /// and rank values.
        /// </summary>
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
        private LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        //引用
        private LS_Email emailBLL = new LS_Email();
        //事务，提示相关变量
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        //数据集，提示相关变量
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="nid">员工id</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo selectstaff(int nid)
        {
            //查看员工，按员工id查找
            dsinfo = staffDAO.selectstaff(nid);
            // The 岗位 column is stored encrypted. ds_decry replaces it in place with plain text
            // before the caller sees it.
            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }
        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="strStaff">员工姓名</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo selectstaff(string strStaff)
        {
            //查看员工，按职工姓名查找
            dsinfo = staffDAO.selectstaff(strStaff);
            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }
        /// <summary>
        /// 员工，登陆相关
        /// </summary>
        /// <param name="strStaff">员工ID（员工编号）</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo selectstaff_login(string strStaff)
        {
            //登陆时，查看员工是否存在且可用
            dsinfo = staffDAO.selectstaff_login(strStaff);

            // No ds_decry pass is made here, so any 岗位 column comes back as stored.
            return dsinfo;
        }

        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="Record_Per_Page">每页记录数</param>
        /// <param name="nPage">当前页码</param>
        /// <param name="strStaff">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo selectstaff_department(int Record_Per_Page, int nPage, string strStaff, string strDepartment)
        {
            // -1 is set on the field's current object. The page query below replaces it unless an
            // earlier step fails.
            dsinfo.nException = -1;
            //获取:总记录数
            LS.Model.transitinfo tsinfo = staffDAO.selectconn_department(strStaff, strDepartment);
            if (tsinfo.nException > 0)
            {
                dsinfo.nException = tsinfo.nException;
                return dsinfo;
            }

            //将上面总记录转换成：HTML代码中，需要用到的总记录数及总页数等信息
            LS_Allowpaging allowpagingBLL = new LS_Allowpaging();
            // Allowpage turns the total row count, page size and page number into nPageStart, the
            // first row to fetch. Its error code is passed on.
            LS.Model.allowpaging allowpagingModel = allowpagingBLL.Allowpage(tsinfo.rowscount,
                Record_Per_Page, nPage);
            if (allowpagingModel.nException > 0)
            {
                dsinfo.nException = allowpagingModel.nException;
                return dsinfo;
            }

            //查看员工表
            dsinfo = staffDAO.selectstaff_Department(allowpagingModel.nPageStart,
                Record_Per_Page, strStaff, strDepartment);
            // dsrowscount carries the total across all pages, not the number of rows in this page.
            dsinfo.dsrowscount = tsinfo.rowscount;

            dsinfo = ds_decry(dsinfo);

            return dsinfo;
        }

        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="strZhengjian">员工证件号</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo selectstaff_zhengjian(string strZhengjian)
        {
            //查看员工，按员工证件号查找
            dsinfo = staffDAO.selectstaff_zhengjian(strZhengjian);

            //O记码查找
            LS_OA01 oa01BLL = new LS_OA01();
            // If this LS_OA01 call fails, the staff rows already read are returned with code 1 and
            // without decryption. On success, its strstaffnum is copied onto the result.
            LS.Model.ls_OA01info ls_oa01ModelInfo = oa01BLL.OA01yrfjkyrddeyg59();
            if (ls_oa01ModelInfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }
            dsinfo.strstaffnum = ls_oa01ModelInfo.strstaffnum;

            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }
        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="nid">员工id</param>
        /// <param name="strPassword">员工登陆口令</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.transitinfo updatestaff(int nid, string strPassword)
        {
            //修改密码
            trinfo = staffDAO.updatestaff(nid, strPassword);
            return trinfo;
        }
        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="nid">员工id</param>
        /// <param name="strLoginName">系统登陆名</param>
        /// <param name="strTel">手机号</param>
        /// <param name="strEmail">邮件</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.transitinfo updatestaff(int nid, string strLoginName, string strTel, string strEmail)
        {
            //查看是否有唯一限制的数据
            trinfo = staffDAO.selectconn(nid, strLoginName, strLoginName, strLoginName);
            // The login name is passed in all three uniqueness slots. A conflict returns with
            // rowscount above zero and the DAO's nException, so callers must check rowscount as
            // well as nException.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            //修改
            trinfo = staffDAO.updatestaff(nid, strLoginName, strTel, strEmail);
            return trinfo;
        }
        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="nid">员工id</param>
        /// <param name="strStaffId">员工编号</param>
        /// <param name="strLoginName">员工系统登陆ID</param>
        /// <param name="strCardid">员工证件号</param>
        /// <param name="strStaffName">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <param name="strPost">员工岗位</param>
        /// <param name="strTel">员工电话</param>
        /// <param name="strEmail">员工邮箱</param>
        /// <param name="strZhuangtai">员工状态。 可用|可用，但需改密码|不可用(不允许访问)</param>
        /// <param name="strLock">员工是否锁定。可用|不可用(此帐号被锁住)</param>
        /// <param name="strLoginSelect">主页面显示内容</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.transitinfo updatestaff(int nid, string strStaffId, string strLoginName, string strCardid,
            string strStaffName, string strDepartment, string strPost,
            string strTel, string strEmail, string strZhuangtai, string strLock, string strLoginSelect)
        {
            //查看是否有唯一限制的数据，是否有影响的数据冲突
            trinfo = staffDAO.selectconn(nid, strStaffId, strLoginName, strCardid);
            // On a conflict with another staff row (rowscount above zero), the counting result is
            // returned without updating anything.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            //状态。如果状态是正常，重置登陆日志
            if (strZhuangtai == "正常")
            {
                //重置 登陆日志
                trinfo = stafflogDAO.updatestafflogzhuantai(strStaffId);
                // Only the exact status 正常 resets the login log, keyed by strStaffId. A failed
                // reset returns before the staff row is updated.
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
            }

            //修改
            trinfo = staffDAO.updatestaff(nid, strStaffId, strLoginName, strCardid,
                strStaffName, strDepartment, strPost, strTel, strEmail, strZhuangtai, strLock, strLoginSelect);
            return trinfo;
        }
        /// <summary>
        /// 员工相关代码
        /// </summary>
        /// <param name="nid">员工id</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.transitinfo delstaff(int nid)
        {
            trinfo = staffDAO.delstaff(nid);
            return trinfo;
        }

        // 导入Excel

        /// <summary>
        /// 导入员工，C#层
        /// </summary>
        /// <param name="ds">Excel文件</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.datasetinfo insstaff(DataSet ds)
        {
            // The imported DataSet goes to the DAO unchanged. dsformant is the method in this
            // class that pads passwords and builds the preview table.
            dsinfo = staffDAO.insstaff(ds);
            return dsinfo;
        }

        /// <summary>
        /// 增加员工
        /// </summary>
        /// <param name="strStaffId">员工编号</param>
        /// <param name="strLoginName">员工系统登陆ID</param>
        /// <param name="strPassword">员工系统登陆口令</param>
        /// <param name="strCardid">员工证件号</param>
        /// <param name="strStaffName">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <param name="strPost">员工岗位</param>
        /// <param name="strTel">员工电话</param>
        /// <param name="strEmail">员工邮箱</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.transitinfo insstaff(string strStaffId, string strLoginName, string strPassword, string strCardid,
           string strStaffName, string strDepartment, string strPost,
           string strTel, string strEmail)
        {
            //判断编号，系统登陆ID，证件号有否已存在
            trinfo = staffDAO.selectconn(strStaffId, strLoginName, strCardid);
            // Staff number, login name and card id must all be unused. On a conflict the count
            // result is returned and nothing is inserted.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            trinfo = staffDAO.insstaff(strStaffId, strLoginName, strPassword, strCardid,
                strStaffName, strDepartment, strPost, strTel, strEmail);
            return trinfo;
        }
        /// <summary>
        /// 员工相关代码,分页超链接
        /// </summary>
        /// <param name="Record_Per_Page">每页记录数</param>
        /// <param name="nPage">当前页码</param>
        /// <param name="strPageName">被引用当前页面名称</param>
        /// <param name="strcodeStaff">员工姓名strCode码</param>
        /// <param name="strcodeDepartment">员工类别strCode码</param>
        /// <returns>员工相关信息</returns>
        public LS.Model.allowpaging PageHtml_Department(int Record_Per_Page, int nPage, string strPageName, string strcodeStaff, string strcodeDepartment)
        {
            LS.Model.allowpaging allowpagingModel = new LS.Model.allowpaging();
            // The result code stays -1 unless the count fails. Only strHtml is copied from
            // AllowpageList's result.
            allowpagingModel.nException = -1;

            string strStaff = "";
            if (strcodeStaff != null)
            {
                // '^' markers are stripped for the count query, so 王^ counts as 王. The raw codes,
                // markers included, go into the link parameters below.
                strStaff = strcodeStaff.Replace("^", "");
            }
            string strDepartment = "";
            if (strcodeDepartment != null)
            {
                strDepartment = strcodeDepartment.Replace("^", "");
            }
            //获取:总记录数
            LS.Model.transitinfo tsinfo = staffDAO.selectconn_department(strStaff, strDepartment);
            if (tsinfo.nException > 0)
            {
                allowpagingModel.nException = tsinfo.nException;
                return allowpagingModel;
            }

            // A null code concatenates as empty text. Example: staff 王^ and department null give
            // strkey=王^&strdepartment=&.
            string strpara = "strkey=" + strcodeStaff + "&strdepartment=" + strcodeDepartment + "&";

            //将上面总记录转换成：HTML代码中，需要用到的总记录数及总页数等信息
            LS_Allowpaging allowpagingBLL = new LS_Allowpaging();
            LS.Model.allowpaging pagingResult = allowpagingBLL.AllowpageList(tsinfo.rowscount,
                Record_Per_Page, nPage, strPageName, strpara);

            allowpagingModel.strHtml = pagingResult.strHtml;

            return allowpagingModel;
        }
        /// <summary>
        /// 登陆日志-查找
        /// </summary>
        /// <param name="nPage">当前页</param>
        /// <returns>执行结果</returns>
        public LS.Model.datasetinfo selectstafflog(int nPage)
        {
            dsinfo.nException = -1;
            // The page size is fixed at 20 here and in satfflogPageHtml, so the page links match
            // the rows fetched.
            int nRecord_Per_Page = 20;//每页记录数

            //获取:总记录数
            LS.Model.transitinfo tsinfo = stafflogDAO.selectrowscount();
            if (tsinfo.nException > 0)
            {
                // Count failures and paging failures are both reported as code 1.
                dsinfo.nException = 1;
                return dsinfo;
            }

            //将上面总记录转换成：HTML代码中，需要用到的总记录数及总页数等信息
            LS_Allowpaging allowpagingBLL = new LS_Allowpaging();
            LS.Model.allowpaging allowpagingModel = allowpagingBLL.Allowpage(tsinfo.rowscount,
                nRecord_Per_Page, nPage);
            if (allowpagingModel.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            // Unlike the staff queries, this sets no dsrowscount and runs no decryption pass.
            dsinfo = stafflogDAO.selectstafflog(allowpagingModel.nPageStart, nRecord_Per_Page);
            return dsinfo;

        }
        /// <summary>
        /// 登陆日志-分页超链接
        /// </summary>
        /// <param name="nPage">当前页</param>
        /// <param name="strPageName">被引用当前页面名称</param>
        /// <returns>执行结果</returns>
        public LS.Model.allowpaging satfflogPageHtml(int nPage, string strPageName)
        {
            LS.Model.allowpaging allowpagingModel = new LS.Model.allowpaging();
            allowpagingModel.nException = -1;

            int nRecord_Per_Page = 20;//每页记录数

            //获取:总记录数
            LS.Model.transitinfo tsinfo = stafflogDAO.selectrowscount();
            if (tsinfo.nException > 0)
            {
                allowpagingModel.nException = tsinfo.nException;
                return allowpagingModel;
            }
            // Login-log links carry no filter parameters.
            string strpara = "";
            LS_Allowpaging allowpagingBLL = new LS_Allowpaging();
            LS.Model.allowpaging pagingResult = allowpagingBLL.AllowpageList(tsinfo.rowscount,
                nRecord_Per_Page, nPage, strPageName, strpara);

            allowpagingModel.strHtml = pagingResult.strHtml;

            return allowpagingModel;
        }
        /// <summary>
        /// 是否能登录
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <param name="requesthost"></param>
        /// <returns></returns>
        public LS.Model.logininfo login(string UserName, string Password, string requesthost)
        {

            // errormessage from the DAO drives the rest: 1 is returned untouched, 0 is a correct
            // password and 2 a wrong one. 3 is set only below, on lockout.
            LS.Model.logininfo logininfoModel = staffDAO.select_staff(UserName, Password);
            if (logininfoModel.nException > 0)
            {
                return logininfoModel;
            }

            // Past this check the stored rank is decrypted and its last two characters dropped,
            // the same trimming ds_decry applies to 岗位.
            if (logininfoModel.errormessage != 1)   //如果登录状态为是能登录状态
            {
                #region 读取配置文件
                //实例化加密访问对象
                byte[] passkeyByte = configstringDAO.Decryppassting();

                //获取职位
                logininfoModel.rank = configstringDAO.DecryDatasting(logininfoModel.rank, passkeyByte).Remove(configstringDAO.DecryDatasting(logininfoModel.rank, passkeyByte).Length - 2);


                LS.DAL_SQL.ls_informationDAO informationDAO = new LS.DAL_SQL.ls_informationDAO();  //获取登录次数

                // The allowed number of failed logins is read from the first row's logerrnum
                // column, so the information table must hold at least one row.
                LS.Model.datasetinfo informationdatasetinfo = informationDAO.selectinformation();
                if (informationdatasetinfo.nException > 0)
                {
                    logininfoModel.nException = informationdatasetinfo.nException;
                    return logininfoModel;
                }
                DataSet ds = informationdatasetinfo.ds;

                //获取系统登录参数
                int nlogerrnum = Convert.ToInt32(ds.Tables[0].Rows[0]["logerrnum"].ToString());     //登录次数                
                #endregion

                //获取用户登陆日志错误次数
                LS.Model.transitinfo transitinfoModel = stafflogDAO.selecterrornum(logininfoModel.shenfenzheng);
                // errnum is this user's failure count from the login log, looked up by
                // shenfenzheng before this attempt is logged.
                if (transitinfoModel.nException > 0)
                {
                    logininfoModel.nException = transitinfoModel.nException;
                    return logininfoModel;
                }

                int nstate = -1;
                // Example with a limit of 5: errnum 0 to 4 lets the attempt be judged and logged,
                // and errnum 5 takes the lockout branch.
                if (transitinfoModel.errnum < nlogerrnum)  //当错误次数小于系统允许的错误次数时
                {
                    switch (logininfoModel.errormessage)      //按登录结果处理
                    {
                        // A correct password is logged as 正确 with the current time and
                        // requesthost. A logging failure becomes the result code.
                        case 0:     //密码正确                  
                            nstate = stafflogDAO.insls_log(logininfoModel.shenfenzheng, logininfoModel.loginname, logininfoModel.name, DateTime.Now.ToString(), requesthost, "正确");
                            if (nstate > 0) { logininfoModel.nException = nstate; return logininfoModel; }
                            break;
                        case 2:    //密码错误，提示用户密码输入错误                        
                            nstate = stafflogDAO.insls_log(logininfoModel.shenfenzheng, logininfoModel.loginname, logininfoModel.name, DateTime.Now.ToString(), requesthost, "错误");
                            if (nstate > 0) { logininfoModel.nException = nstate; return logininfoModel; }
                            // testnum is the number of tries left after this failure. With a limit
                            // of 5 and errnum 2 before this attempt, 5 - 2 - 1 = 2.
                            logininfoModel.testnum = nlogerrnum - transitinfoModel.errnum - 1;
                            break;
                    }
                    // Any other errormessage value reaches here without a log entry.
                    return logininfoModel;
                }
                else      //错误次数达到系统允许的错误次数
                {
                    // The account status is changed through updatezhuangtai by UserName, whatever
                    // errormessage was. Even a correct password gets errormessage 3 here, and no
                    // log entry is written.
                    nstate = staffDAO.updatezhuangtai(UserName);



                    if (nstate > 0) { logininfoModel.nException = nstate; return logininfoModel; }

                    logininfoModel.errormessage = 3;     //提示用户：超过系统允许的登录错误次数
                    return logininfoModel;
                }
            }
            return logininfoModel;
        }
        /// <summary>
        /// 查询员工单位的登陆日志信息
        /// </summary>
        /// <param name="strLoginId">经办人id</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectstafflog_Login(string strLoginId)
        {
            dsinfo = stafflogDAO.selectstafflog_Login(strLoginId);

            return dsinfo;
        }
        /// <summary>
        /// 清空登陆日志
        /// </summary>
        /// <param name="strLoginId">经办人id</param>
        /// <returns>执行结果</returns>
        public LS.Model.transitinfo clearstafflog(string strLoginId)
        {
            //保存成功时返回-1
            trinfo.nException = -1;
            // Stays 0 if the information table has no rows or a blank stafflognum, which makes the
            // loop below delete every log row for strLoginId.
            int nstafflognum = 0;
            LS.DAL_SQL.ls_informationDAO informationDAO = new LS.DAL_SQL.ls_informationDAO();
            //获取系统信息表中登陆日志数量
            dsinfo = informationDAO.selectinformation();
            if (dsinfo.nException > 0)
            {
                trinfo.nException = dsinfo.nException;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                if (dsinfo.ds.Tables[0].Rows[0]["stafflognum"].ToString() != "")
                {
                    nstafflognum = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[0]["stafflognum"].ToString());
                }
            }

            //获取单位员工单位的登陆日志信息
            dsinfo = stafflogDAO.selectstafflog_Login(strLoginId);
            if (dsinfo.nException > 0)
            {
                trinfo.nException = dsinfo.nException;
                return trinfo;
            }

            //经办人登录日志多余系统信息表中登陆日志数量时，
            if (nstafflognum < dsinfo.ds.Tables[0].Rows.Count)
            {
                //删除登录日志，
                for (int i = nstafflognum; i < dsinfo.ds.Tables[0].Rows.Count; i++)//需要删除的记录数 = 当前记录数（dsinfo.ds.Tables[0].Rows.Count） - 系统信息表中登陆日志数量
                {
                    // Rows from index nstafflognum onward are deleted one id at a time. With a
                    // limit of 50 and 60 rows, indices 50 to 59 go, ten rows. Which rows survive
                    // depends on the order selectstafflog_Login returns. The first failed delete
                    // stops the loop, and earlier deletes stay.
                    int nid = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i]["id"].ToString());
                    trinfo = stafflogDAO.delstafflog(nid);
                    //提示反馈信息
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
            }

            dsinfo = new LS.Model.datasetinfo();
            // trinfo is still -1 when nothing was deleted. Otherwise it holds the last delete's
            // result.
            return trinfo;
        }
        /// <summary>
        /// 单位部门转换，查询
        /// </summary>
        /// <param name="strStaff">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectstaff_Department(string strStaff, string strDepartment)
        {
            dsinfo = staffDAO.selectstaff_Department(strStaff, strDepartment);

            // Decrypts the 岗位 column of the unpaged result in place.
            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }
        /// <summary>
        /// 员工维护中使用的，查询所有
        /// </summary>
        /// <param name="strStaff">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <param name="strState">员工状态</param>
        /// <param name="strLock">员工是否锁定</param>
        /// <param name="strLoginselect">员工主页面显示内容</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectstaff(string strStaff, string strDepartment, string strState, string strLock, string strLoginselect)
        {
            // The DAO builds one condition string from the five filters. In the paged overload the
            // same string drives both the row count and the page query.
            string strPageConditions = staffDAO.strPage_Conditions(strStaff, strDepartment, strState, strLock, strLoginselect);

            dsinfo = staffDAO.select_staff_conditions(strPageConditions);

            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }
        /// <summary>
        /// 员工维护中使用的，查询,分页
        /// </summary>
        /// <param name="Record_Per_Page">每页记录数</param>
        /// <param name="nPage">页码</param>
        /// <param name="strStaff">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <param name="strState">员工状态</param>
        /// <param name="strLock">员工是否锁定</param>
        /// <param name="strLoginselect">员工主页面显示内容</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectstaff(int Record_Per_Page, int nPage, string strStaff, string strDepartment, string strState, string strLock, string strLoginselect)
        {
            string strPageConditions = staffDAO.strPage_Conditions(strStaff, strDepartment, strState, strLock, strLoginselect);

            //获取:总记录数
            trinfo = publicclassDAO.rowscount(strPageConditions, "ls_staff");
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //将上面总记录转换成：HTML代码中，需要用到的总记录数及总页数等信息
            LS_Allowpaging allowpagingBLL = new LS_Allowpaging();
            LS.Model.allowpaging allowpagingModel = allowpagingBLL.Allowpage(trinfo.rowscount,
                Record_Per_Page, nPage);
            if (allowpagingModel.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            dsinfo = staffDAO.selectstaff_Conditions(allowpagingModel.nPageStart,
                Record_Per_Page, strPageConditions);
            // dsrowscount is the total matching rows across all pages.
            dsinfo.dsrowscount = trinfo.rowscount;

            //直接转换为字符串，仅限于保持分页时使用。在下一页代码时，再进行解析
            if (trinfo.rowscount > Record_Per_Page)
            {
                // The filters are packed into a parameter string only when more than one page
                // exists, for example 45 rows at 20 per page. With 20 rows or fewer, strstaffnum
                // is not set here.
                dsinfo.strstaffnum = strPage_Conditionsstring(strStaff, strDepartment, strState, strLock, strLoginselect);
            }

            dsinfo.dsrowscount = trinfo.rowscount;

            dsinfo = ds_decry(dsinfo);
            return dsinfo;
        }

        /// <summary>
        /// 员工维护中使用的，分页查询条件转为参数字符串
        /// </summary>
        /// <param name="strStaff">员工姓名</param>
        /// <param name="strDepartment">员工类别</param>
        /// <param name="strState">员工状态</param>
        /// <param name="strLock">员工是否锁定</param>
        /// <param name="strLoginselect">员工主页面显示内容</param>
        /// <returns></returns>
        private string strPage_Conditionsstring(string strStaff, string strDepartment, string strState, string strLock, string strLoginselect)
        {
            // Each filter becomes key=value&, and an odd-length value gets '^' before the &, so
            // every written value has even length: 王 gives staff=王^& and 张三 gives staff=张三&. All
            // five arguments must be non-null, because Length is read.
            StringBuilder sbString = new StringBuilder();
            
            // 员工姓名
            if (strStaff.Length % 2 == 0)
            {
                sbString.Append("staff=" + strStaff + "&");
            }
            else
            {
                sbString.Append("staff=" + strStaff + "^&");
            }
            // 员工类别
            if (strDepartment.Length % 2 == 0)
            {
                sbString.Append("department=" + strDepartment + "&");
            }
            else
            {
                sbString.Append("department=" + strDepartment + "^&");
            }
            // 员工状态
            if (strState.Length % 2 == 0)
            {
                sbString.Append("state=" + strState + "&");
            }
            else
            {
                sbString.Append("state=" + strState + "^&");
            }

            // 员工是否锁定
            if (strLock.Length % 2 == 0)
            {
                sbString.Append("lock=" + strLock + "&");
            }
            else
            {
                sbString.Append("lock=" + strLock + "^&");
            }
            //主页面显示内容
            if (strLoginselect.Length % 2 == 0)
            {
                sbString.Append("loginselect=" + strLoginselect + "&");
            }
            else
            {
                sbString.Append("loginselect=" + strLoginselect + "^&");
            }
            return sbString.ToString();
        }
        /// <summary>
        /// 岗位，解码
        /// </summary>
        /// <param name="dsinfo"></param>
        /// <returns></returns>
        public LS.Model.datasetinfo ds_decry(LS.Model.datasetinfo dsinfo)
        {
            // A DataSet-less result is returned unchanged.
            if (dsinfo.ds == null)
            {
                return dsinfo;
            }
            //实例化加密访问对象
            byte[] passkeyByte = configstringDAO.Decryppassting();

            // Tables[0] must exist and have a 岗位 column. Rows are decrypted in place, so the
            // caller's DataSet is modified.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                //循环：对岗位字段进行解密
                string strString = "";
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    //岗位,解密，删除最后两位
                    strString = configstringDAO.DecryDatasting(dsinfo.ds.Tables[0].Rows[i]["岗位"].ToString(), passkeyByte);
                    // A value shorter than two characters after decryption is kept whole. Longer
                    // ones lose their last two characters, so abcd becomes ab.
                    if (strString.Length < 2)
                    {
                        dsinfo.ds.Tables[0].Rows[i]["岗位"] = strString;
                    }
                    else
                    {
                        dsinfo.ds.Tables[0].Rows[i]["岗位"] = strString.Remove(strString.Length - 2);
                    }

                }
            }

            return dsinfo;
        }
        /// <summary>
        /// 导入员工Excel文件,对密码进行格式化
        /// </summary>
        /// <param name="ds">Excel</param>
        /// <returns>数据集</returns>
        public LS.Model.datasetinfo dsformant(DataSet ds)
        {
            dsinfo.nException = 0;  //不会错，无需确认

            //克隆与ds表一模一样的表            
            DataTable dtempt = ds.Tables["all"].Clone();
            // Changing the column type is allowed only because the clone has no rows yet. It lets
            // padded passwords be stored as text whatever type the source column had.
            dtempt.Columns["密码"].DataType = Type.GetType("System.String");  //将密码设置为字符串格式
            //计算密码不足6位、需补齐的记录数
            int nstafnum = 0;
            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                DataRow row = dtempt.Rows.Add();
                //批量赋值
                for (int j = 0; j < dtempt.Columns.Count; j++)
                {
                    // Every cell is copied as its ToString text.
                    row[j] = ds.Tables["all"].Rows[i][j].ToString();
                }

                // Passwords shorter than six characters are right-padded with 0, so 123 becomes
                // 123000. nstafnum counts the padded rows and is returned in dsrowscount.
                if (row["密码"].ToString().Length < 6)       //密码处理。 密码至少是6位数，不够数时需用0补上
                {           
                    for (int j = row["密码"].ToString().Length; j < 6; j++)     //j从实际字符串长度开始，以0补上不足数
                    {
                        row["密码"] = row["密码"].ToString() + "0";
                    }
                    nstafnum++;
                }
            }

            //Excel视图,克隆与ds表一模一样的表            
            DataTable dview = dtempt.Clone();
            dview.TableName = "view";
            //Excel视图行数。Excel视图最多显示10行数据
            int ncount;
            // The preview table holds at most the first 10 rows of the padded data.
            if (dtempt.Rows.Count > 10)
            {
                ncount = 10;
            }
            else
            {
                ncount = dtempt.Rows.Count;
            }
            for (int i = 0; i < ncount; i++)
            {
                DataRow row = dview.Rows.Add();
                //批量赋值
                for (int j = 0; j < dview.Columns.Count; j++)
                {
                    row[j] = dtempt.Rows[i][j].ToString();
                }
            }

            //Excel部门表
            DataTable ddepartment = ds.Tables["depart"];

            // The input must already contain tables named depart, all and view, or Remove throws.
            // Removal comes before adding because dtempt keeps the name all and dview is named
            // view, so adding first would clash on names. The final table order is all, view,
            // depart.
            ds.Tables.Remove("depart");
            ds.Tables.Remove("all");
            ds.Tables.Remove("view");

            ds.Tables.Add(dtempt);
            ds.Tables.Add(dview);
            ds.Tables.Add(ddepartment);

            dsinfo.ds = ds;
            dsinfo.dsrowscount = nstafnum;

            return dsinfo;
        }
        /// <summary>
        /// 用于删除限制，查看部门是否有被使用
        /// </summary>
        /// <param name="strDepartment">部门名</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo selectconn_department(string strDepartment)
        {
            trinfo = staffDAO.selectconn_department(strDepartment);
            return trinfo;
        }
        /// <summary>
        /// 单位部门编辑
        /// </summary>
        /// <param name="strid">员工编号</param>
        /// <param name="strDepartment">部门名</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo editstaff_department(string strid, string strDepartment)
        {
            trinfo = staffDAO.editstaff_department(strid, strDepartment);
            return trinfo;
        }
        /// <summary>
        /// 单位职位编辑
        /// </summary>
        /// <param name="strStaffId">员工编号</param>
        /// <param name="strPost">职位</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo editstaff_post(string strStaffId, string strPost)
        {
            trinfo = staffDAO.editstaff_post(strStaffId, strPost);
            return trinfo;
        }
        /// <summary>
        /// 员工状态编辑
        /// </summary>
        /// <param name="strid">员工编号</param>
        /// <param name="strZhuangtai">状态</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo editstaff_zhuangtai(string strid, string strZhuangtai)
        {
            trinfo = staffDAO.editstaff_zhuangtai(strid, strZhuangtai);

            return trinfo;
        }
        /// <summary>
        /// 员工锁定编辑
        /// </summary>
        /// <param name="strid">员工编号</param>
        /// <param name="strLock">锁定状态</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo editstaff_lock(string strid, string strLock)
        {
            trinfo = staffDAO.editstaff_lock(strid, strLock);
            return trinfo;
        }
        /// <summary>
        /// 员工忘记密码
        /// </summary>
        /// <param name="strUser">系统登陆名</param>
        /// <param name="strUserName">姓名</param>
        /// <param name="strEmail">邮箱</param>
        /// <param name="projectA">项目名称</param>
        /// <param name="webURL">项目链接</param>
        /// <param name="company">单位名称</param>
        /// <param name="strUsercode">用户编码</param>
        /// <returns>执行结果。</returns>
        /// 步骤是：
        /// 1.判断账号能否在邮箱里找回
        /// 2.找回动作.发邮件
        public LS.Model.transitinfo forgetPasswd(string strUser, string strUserName, string strEmail, string projectA, string webURL, string company, string strUsercode)
        {
            // -1 is success. 1 is a lookup failure, and -2 means no account matched the login
            // name, name and email.
            trinfo.nException = -1;

            dsinfo = staffDAO.select_staff_Email(strUser, strUserName, strEmail);
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                //步骤2 生成重设密码链接，发邮件
                string strKey = DateTime.Today.ToString("yyyy-MM-dd") + System.Guid.NewGuid().ToString();

                // The key is today's date as yyyy-MM-dd followed by a GUID. forgetviewreset and
                // forgetreset compare its first 10 characters with today's date, so the link works
                // only on the day it was issued.
                string strhref = "<a href=\"" + webURL + "?user=" + strUsercode + "&k=" + strKey + "\">" + webURL + "?user=" + strUsercode + "&k=" + strKey + "</a>";
                string mailTitle = "重设密码";
                string mailBody = "<DIV style=\"FONT-SIZE: 14px\">" + strUserName
                                + "您好：<BR>您在" + company + projectA + "上提交了找回密码申请，请点击下面的链接进行重设密码："
                                + "<BR>" + strhref + " "
                                + "<BR>链接当天有效，请尽快登录系统重设密码。"
                                + "<BR><BR>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; " + company
                                + "<BR>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; " + DateTime.Now.ToString() + "</DIV>";

                // The key is stored on the account before the mail is built into a send. If
                // storing fails, no mail goes out. The email result is what the caller gets back.
                trinfo = staffDAO.update_loginforgetreset(strUser, strKey);
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }

                trinfo = emailBLL.toEmail(strEmail, mailTitle, mailBody);
            }
            else
            {
                trinfo.nException = -2;
                return trinfo;
            }
            return trinfo;
        }


        /// <summary>
        /// 员工类别，员工主页面显示内容编辑
        /// </summary>
        /// <param name="strid">员工编号</param>
        /// <param name="strLoginSelect">显示内容</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo editstaff_loginSelect(string strid, string strLoginSelect)
        {
            trinfo = staffDAO.editstaff_loginSelect(strid, strLoginSelect);
            return trinfo;
        }

        /// <summary>
        /// 员工忘记密码维护页面显示
        /// </summary>
        /// <param name="user">系统登陆名</param>
        /// <param name="key">用于验证的密匙</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo forgetviewreset(string user, string key)
        {
            // Exactly one account row must match the login name. Zero or several rows give -2.
            dsinfo = staffDAO.select_login(user);
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count == 1)
            {
                //验证key和表的内容是否相同，用户名是唯一的
                if (dsinfo.ds.Tables[0].Rows[0]["重设密码"].ToString().Trim() == key)
                {
                    //如果key的长度为6，则证明key是随机生成的密码
                    if (key.Length == 6)
                    {
                        // A six-character key skips the date check and is accepted whenever it
                        // matches the stored value.
                        trinfo.nException = -1;
                    }
                    else
                    {
                        //判断重置密码是否过期，超过当天失效
                        if (DateTime.Today.ToString("yyyy-MM-dd") == dsinfo.ds.Tables[0].Rows[0]["重设密码"].ToString().Trim().Substring(0, 10))
                        {
                            // -1 means the key is valid, -3 that its date prefix is not today, and
                            // -2 that it does not match the stored value.
                            trinfo.nException = -1;
                        }
                        else
                        {
                            trinfo.nException = -3;
                        }
                    }
                }
                else
                {
                    trinfo.nException = -2;
                }
            }
            else
            {
                trinfo.nException = -2;
                return trinfo;
            }
            return trinfo;
        }


        /// <summary>
        /// 员工忘记密码重设密码
        /// </summary>
        /// <param name="user">系统登陆名</param>
        /// <param name="key">用于验证的密匙</param>
        /// <param name="passwd">修改密码</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo forgetreset(string user, string key, string passwd)
        {
            trinfo.nException = -1;
            dsinfo = staffDAO.select_login(user);
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count == 1)
            {
                //验证key和表的内容是否相同，用户名是唯一的
                if (dsinfo.ds.Tables[0].Rows[0]["重设密码"].ToString().Trim() == key)
                {
                    //如果key的长度为6，则证明key是随机生成的密码
                    if (key.Length == 6)
                    {
                        // After the password is updated, the login log is reset by the row's 证件号.
                        // The reported result is then set to -1 whatever that reset returned.
                        trinfo = staffDAO.update_loginpasswd(user, passwd);
                        if (trinfo.nException > 0)
                        {
                            return trinfo;
                        }
                        //重置 登陆日志
                        trinfo = stafflogDAO.updatestafflogzhuantai(dsinfo.ds.Tables[0].Rows[0]["证件号"].ToString().Trim());
                        trinfo.nException = -1;
                    }
                    else
                    {
                        //判断重置密码是否过期，超过当天失效
                        if (DateTime.Today.ToString("yyyy-MM-dd") == dsinfo.ds.Tables[0].Rows[0]["重设密码"].ToString().Trim().Substring(0, 10))
                        {
                            // Same update and log reset as the six-character case, allowed only on
                            // the day the key was issued.
                            trinfo = staffDAO.update_loginpasswd(user, passwd);
                            if (trinfo.nException > 0)
                            {
                                return trinfo;
                            }
                            //重置 登陆日志
                            trinfo = stafflogDAO.updatestafflogzhuantai(dsinfo.ds.Tables[0].Rows[0]["证件号"].ToString().Trim());
                            trinfo.nException = -1;
                        }
                        else
                        {
                            trinfo.nException = -3;
                        }
                    }
                }
                else
                {
                    trinfo.nException = -2;
                }
            }
            else
            {
                trinfo.nException = -2;
                return trinfo;
            }
            return trinfo;
        }
        /// <summary>
        /// 员工忘记密码，按手机号查找
        /// </summary>
        /// <param name="strUser">系统登陆名</param>
        /// <param name="strUserName">姓名</param>
        /// <param name="strMobile">手机号</param>
        /// <returns>数据集。</returns>
        public LS.Model.datasetinfo select_staff_Mobile(string strUser, string strUserName, string strMobile)
        {
            dsinfo = staffDAO.select_staff_Mobile(strUser, strUserName, strMobile);

            return dsinfo;
        }
        /// <summary>
        /// 忘记密码，日志保存,员工忘记密码维护页面显示
        /// </summary>
        /// <param name="user">系统登陆名</param>
        /// <param name="forgetkey">重置密码</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo update_loginforgetreset(string user, string forgetkey)
        {
            // This is the same DAO call forgetPasswd uses to store a reset key on the account.
            trinfo = staffDAO.update_loginforgetreset(user, forgetkey);
            return trinfo;
        }
        /// <summary>
        /// Writes a 正确 log entry stamped with the current time, as login does on success. The DAO's
        /// return code is discarded.
        /// </summary>
        public void insls_log(string strLoginId, string strLoginName, string strName, string loginip)
        {
            stafflogDAO.insls_log(strLoginId, strLoginName, strName, System.DateTime.Now.ToString(), loginip, "正确");
        }
        //删除登录日志(根据经办人编号)
        public LS.Model.transitinfo delstafflog_staffnumber(string strStaffnumber)
        {
            trinfo = stafflogDAO.delstafflog_staffnumber(strStaffnumber);
            return trinfo;
        }

    }
}
