/*
 * Business rules for administrator accounts. Login checks the password against the manager table.
 * It counts the recent run of failed attempts in the login log and disables the account once that
 * run reaches the configured limit. A disabled account is re-enabled after 180 minutes. The other
 * methods pass account, rank and log work to the data access objects. Login calls GetState before
 * the password check, so an account whose waiting period has passed is reset and may log in on
 * that same call. The dsinfo and trinfo fields are shared and reassigned by most calls, so they
 * hold the result of the last call made on this instance.
 */
using System.Linq;
using System.Data;
using LS.Model;
using LS.DAL_SQL;
using System;
using System.Globalization;

namespace GARTATRO.BLL
{
    public class  LSManager
    {
        private readonly LSPublicClassDAO publicclassDAO = new LSPublicClassDAO();
        private readonly LSInformationDAO informationDAO = new LSInformationDAO();
        private readonly LSManagerLogDAO managerlogDAO = new LSManagerLogDAO();
        private readonly LSManagersDAO managerDAO = new LSManagersDAO();
        /// <summary>
        /// Reassigned by Login, SelectManagerStaff, SelectManagerLog and SelectRank, so it holds
        /// whatever the most recent of them fetched.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Set by Login when it disables an account, and by DelManager, UpdateManager, InsManager
        /// and ClearManagerLog. DelManager and InsManager write their rejection messages into its
        /// StrException.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Used only for the start-row calculation in SelectManagerLog.
        /// </summary>
        private readonly LSPublic LSPublicBLL = new LSPublic();
        private readonly LSManagerRankDAO LsManagerRankDAO = new LSManagerRankDAO();

        /// <summary>
        /// 管理员登陆验证
        /// </summary>
        /// <param name="UserName">登录名</param>
        /// <param name="Password">密码</param>
        /// <param name="RequestHost">用户请求IP</param>
        /// <returns>string[]{code ,appinfo,zhengjian,rank,maxnum}
        /// code参数定义：0表示密码验证通过，1无账户,2密码错误,3账户禁用
        /// appinfo:code=0(验证通过),appinfo=用户账户名称；
        /// code=2密码错误，maxnum=剩余次数；
        /// 其他情况返回空。
        /// </returns>
        public string[] Login(string UserName, string Password, string RequestHost)
        {
            // Every slot starts empty. When the account lookup reports an exception, this array is
            // returned untouched, so element 0 is empty rather than one of the numeric codes.
            string[] arrstring = new string[] { "", "", "" ,"","", "" };//定义返回state[0], appinfo[1], zhengjian[2], rank[3],[maxnum][4]
            dsinfo = managerDAO.SelectManagerLoginName(UserName);
            if (dsinfo.StrException == null)
            {
                // Exactly one matching row is required. Zero rows and more than one row both
                // report code 1.
                if (dsinfo.Ds.Tables[0].Rows.Count == 1)
                {
                    string indexstate = dsinfo.Ds.Tables[0].Rows[0]["zhuangtai"].ToString().Trim();
                    string indexpassword = dsinfo.Ds.Tables[0].Rows[0]["managerspwd"].ToString().Trim();
                    string indexname = dsinfo.Ds.Tables[0].Rows[0]["managersname"].ToString().Trim();
                    string rank = dsinfo.Ds.Tables[0].Rows[0]["rank"].ToString().Trim();
                    string zhengjian = dsinfo.Ds.Tables[0].Rows[0]["shenfenzheng"].ToString().Trim();
                    // GetState runs before the state test so that a disabled account whose waiting
                    // period has passed is written back as 正常 and can log in on this same request.
                    indexstate = GetState(UserName, indexstate);//状态

                    // The password test is an ordinal, case-sensitive comparison of the trimmed
                    // stored value with the supplied value as given.
                    if (string.Equals(indexstate, "正常", StringComparison.Ordinal))
                    {
                        //状态正常
                        if ((string.Equals(indexpassword, Password, StringComparison.Ordinal)))
                        {
                            //验证成功
                            managerlogDAO.InsManagerLog(UserName, System.DateTime.Now.ToString(CultureInfo.CurrentCulture), RequestHost, "正确");//登录日志入库
                            // On success the display name, ID number and rank come from the same
                            // row, and element 4 stays empty.
                            arrstring[0] ="0";
                            arrstring[1] = indexname;
                            arrstring[2] = zhengjian;
                            arrstring[3] = rank;
                        }
                        else
                        {
                            //密码错误
                            managerlogDAO.InsManagerLog(UserName, System.DateTime.Now.ToString(CultureInfo.CurrentCulture), RequestHost, "错误");//登录日志入库
                            int maxnum = informationDAO.LogNum();//获取常规设置密码验证次数的配置
                            // The failure logged just above is written before this read. The count
                            // below depends on the row order SelectManagerlog returns.
                            dsinfo = managerlogDAO.SelectManagerlog(UserName);
                            // indexi defaults to the total row count, which is the result when
                            // every returned row is a failure.
                            int indexi = dsinfo.Ds.Tables[0].Rows.Count;
                            // Counts the leading run of 错误 rows. The first row whose 密码验证 column
                            // differs stops the loop, and its index becomes the count; for
                            // example, rows 错误, 错误, 正确 give indexi = 2.
                            for (int i = 0; i < dsinfo.Ds.Tables[0].Rows.Count; i++)
                            {
                                if (!string.Equals(dsinfo.Ds.Tables[0].Rows[i]["密码验证"].ToString(), "错误", StringComparison.Ordinal))
                                {
                                    indexi = i;
                                    break;
                                }
                            }
                            // With maxnum 5 and indexi 2, the caller gets code 2 with 3 attempts
                            // remaining. Once indexi reaches maxnum, the account is disabled
                            // instead. A maxnum of zero or less disables on every wrong password.
                            if (indexi < maxnum)
                            {
                                arrstring[0]= "2";
                                arrstring[4] = (maxnum - indexi).ToString();
                            }
                            else//超过设置次数禁用账户
                            {
                                arrstring[0]= "3";
                                // The UpdateState result is stored but not checked. Code 3 is
                                // returned and a 禁用 entry is logged either way.
                                trinfo = managerDAO.UpdateState(UserName, "禁用");
                                managerlogDAO.InsManagerLog(UserName, System.DateTime.Now.ToString(CultureInfo.CurrentCulture), RequestHost, "禁用");//登录日志入库
                            }
                        }
                    }
                    else
                    {
                        // Any state other than exactly 正常 after GetState, including 禁用 still
                        // within its waiting period, returns code 3 without writing a log entry.
                        arrstring[0]= "3";
                    }

                }
                else
                {
                    //用户不存在    
                    arrstring[0]= "1";
                }
            }
            return arrstring;
        }

        /// <summary>
        /// 获取状态，判断是否需要自动启用
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="State"></param>
        /// <returns></returns>
        private string GetState(string UserName, string State)
        {
            // Only a 禁用 state is examined; any other value is returned unchanged.
            if (string.Equals(State, "禁用", StringComparison.Ordinal))
            {
                //禁用账户受相应间隔时间影响可自动启用
                if ((System.DateTime.Now - managerlogDAO.GetForbidDate(UserName)).TotalMinutes > 180)
                {
                    // Reached only when strictly more than 180 minutes have passed since
                    // GetForbidDate: 181 minutes resets the account, exactly 180 does not. The new
                    // state is saved and then logged with an empty host before being returned.
                    State = "正常";
                    managerDAO.UpdateState(UserName, State);
                    managerlogDAO.InsManagerLog(UserName, System.DateTime.Now.ToString(CultureInfo.CurrentCulture), "", "状态重置为正常");//登录日志入库
                }


            }
            return State;
        }

        /// <summary>
        /// Returns the rank string stored for the login name; DelManager uses the same GetRank call
        /// to detect 超级管理员.
        /// </summary>
        public string SelectRankList(string LoginName)
        {
            return managerDAO.GetRank(LoginName);
        }

        /// <summary>
        /// 根据管理账户获取管理员信息
        /// </summary>
        /// <param name="LoginName">用户名</param>
        /// <returns>管理账户信息</returns>
        public DataSetInfo SelectManagerLoginName(string LoginName)
        {
            return managerDAO.SelectManagerLoginName(LoginName);
        }

        /// <summary>
        /// 获取管理账户列表
        /// </summary>
        /// <returns>管理账户列表</returns>
        public DataTable SelectManagerStaff()
        {
            // The rank-rewriting loop below is skipped when the query reports an exception.
            dsinfo = managerDAO.SelectManagerStaff();
            if (dsinfo.StrException == null)
            {
                for (int i = 0; i < dsinfo.Ds.Tables[0].Rows.Count; i++)
                {
                    // Rows ranked 超级管理员 keep that text. Every other row's rank cell is replaced by
                    // all of its ranks from LsManagerRankDAO joined with 、, so ranks A and B
                    // become A、B. A null result leaves the stored cell as it is.
                    if (!string.Equals(dsinfo.Ds.Tables[0].Rows[i]["rank"].ToString(), "超级管理员", StringComparison.Ordinal))
                    {//非超级管理员显示所有具有权限
                        string[] allrank = LsManagerRankDAO.Select(dsinfo.Ds.Tables[0].Rows[i]["managersloginname"].ToString());
                        if (null != allrank)
                        {
                            dsinfo.Ds.Tables[0].Rows[i]["rank"] = string.Join("、", allrank);
                        }
                    }

                }
            }

            return dsinfo.Ds.Tables[0];
        }

        /// <summary>
        /// 删除指定管理员账号
        /// </summary>
        /// <param name="ManagerLogin">登录系统账户</param>
        /// <returns></returns>
        public TransitInfo DelManager(string ManagerLogin)
        {
            // The target account's rank is read first. Only deleting a 超级管理员 is gated, and it goes
            // ahead only when SelectConn() returns more than 1.
            if (string.Equals(managerDAO.GetRank(ManagerLogin), "超级管理员", StringComparison.Ordinal))
            {
                //超级管理员至少保留一个账户
                if (managerDAO.SelectConn() > 1)
                {
                    trinfo = managerDAO.DelManager(ManagerLogin);
                }
                else
                {
                    // No delete is attempted; the message is placed in the shared trinfo and
                    // returned.
                    trinfo.StrException = "系统应至少保留一位超级管理员";
                }
            }
            else
            {
                trinfo = managerDAO.DelManager(ManagerLogin);
            }
            return trinfo;

        }

        /// <summary>
        /// 更新用户密码
        /// </summary>
        /// <param name="Id">管理员ID</param>
        /// <param name="Password">新密码</param>
        /// <returns></returns>
        public TransitInfo UpdateManager(string Id, string Password)
        {
            // The new password is passed to the data layer as given, with no checks in this layer.
            return managerDAO.UpdateManager(Id, Password);
        }

        /// <summary>
        /// 更新管理员信息不包括密码
        /// </summary>
        /// <param name="Id">管理员ID</param>
        /// <param name="LoginName">初始登录系统账户</param>
        /// <param name="ManagerName">姓名</param>
        /// <param name="ManagerId">身份证号</param>
        /// <param name="Rank">权限</param>
        /// <param name="Zhuangtai">状态</param>
        /// <returns></returns>
        public TransitInfo UpdateManager(string Id, string LoginName, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            // The log update for LoginName runs first and its result is discarded. The returned
            // TransitInfo reflects only the manager row update, which is keyed by Id.
            managerlogDAO.UpdateManagerlog(LoginName);
            trinfo = managerDAO.UpdateManager(Id, ManagerName, ManagerId, Rank, Zhuangtai);

            return trinfo;
        }

        /// <summary>
        /// 管理员增加
        /// </summary>
        /// <param name="LoginName">初始登录系统账户</param>
        /// <param name="Password">密码</param>
        /// <param name="ManagerName">姓名</param>
        /// <param name="ManagerId">身份证号</param>
        /// <param name="Rank">权限</param>
        /// <param name="Zhuangtai">状态</param>
        /// <returns></returns>
        public TransitInfo InsManager(string LoginName, string Password, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            // The insert is refused when SelectConn finds any existing row matching the ID number
            // or the login name; otherwise the insert result is returned.
            if (managerDAO.SelectConn(ManagerId, LoginName) > 0)
            {
                trinfo.StrException = "登录名或证件号有重复。";
            }
            else
            {
                trinfo = managerDAO.InsManager(LoginName, Password, ManagerName, ManagerId, Rank, Zhuangtai);
            }
            return trinfo;
        }

        /// <summary>
        /// 获取管理员登录记录
        /// </summary>
        /// <param name="Page">当前页</param>
        /// <returns>管理员登录记录</returns>
        public DataSetInfo SelectManagerLog(int Page)
        {
            // Pages are fixed at 20 rows. With 45 log rows and Page 5, GetStarRows clamps to page
            // 3, so the query starts at row 40. DsRowsCount carries the total of 45 back so the
            // caller can build the pager.
            int pagerows = 20;
            int recorderCount = publicclassDAO.Rows("ls_managerlog");//记录数
            int starrows = LSPublicBLL.GetStarRows(recorderCount, pagerows, Page);
            dsinfo = managerlogDAO.SelectManagerLog(starrows, pagerows);
            dsinfo.DsRowsCount = recorderCount;
            return dsinfo;
        }

        /// <summary>
        /// 增加登录日志
        /// </summary>
        /// <param name="LoginName">登录名</param>
        /// <param name="LoginTime">登录时间yyyy-MM-dd hh:mm:ss</param>
        /// <param name="LoginIp">登录IP</param>
        /// <param name="LoginYanzheng">验证结果</param>
        /// <returns></returns>
        public TransitInfo InsManagerLog(string LoginName, string LoginTime, string LoginIp, string LoginYanzheng)
        {
            return managerlogDAO.InsManagerLog(LoginName, LoginTime, LoginIp, LoginYanzheng);
        }

        /// <summary>
        /// 清除登录日志
        /// </summary>
        /// <param name="ManagerLoginName">管理员账户名</param>
        /// <returns></returns>
        public TransitInfo ClearManagerLog(string ManagerLoginName)
        {
            int maxnum = informationDAO.ManagerLogNum();//获取常规设置登录日志保存数量
            // The boundary GetId derives from the configured keep count is passed unchanged to
            // DelAll for the same account.
            int indexi = managerlogDAO.GetId(ManagerLoginName, maxnum);
            trinfo = managerlogDAO.DelAll(ManagerLoginName, indexi);
            return trinfo;
        }

        public DataSetInfo SelectRank(string Rank)
        {
            dsinfo = managerDAO.SelectRank(Rank);
            return dsinfo;
        }


        /// <summary>
        /// 增加管理员权限
        /// </summary>
        /// <param name="ManagerId">管理员ID</param>
        /// <param name="ArrRank">权限</param>
        public void InsRank(string ManagerId, string[] ArrRank)
        {
            // Each entry is inserted in order with no check against ranks already stored. An empty
            // array inserts nothing, and per-insert results are not collected.
            for (int i = 0; i < ArrRank.Length; i++)
            {
                LsManagerRankDAO.Ins(ManagerId, ArrRank[i]);
            }
        }


        /// <summary>
        /// 删除管理员权限
        /// </summary>
		/// <param name="ManagerId">管理员ID</param>
        /// <returns></returns>
        public TransitInfo DelRank(string ManagerId)
        {
            // Uses the single-argument Del for the manager, while UpRank removes ranks one at a
            // time.
            return LsManagerRankDAO.Del(ManagerId);
        }

        /// <summary>
        /// 查询管理员权限
        /// </summary>
        /// <param name="ManagerId">管理员ID</param>
        /// <returns></returns>
        public string[] SelectRankArr(string ManagerId)
        {
            return LsManagerRankDAO.Select(ManagerId);
        }

        public string GetId(string ZhengJian)
        {
            return managerDAO.GetId(ZhengJian);
        }

        /// <summary>
        /// 更新管理员权限
        /// </summary>
		/// <param name="ManagerId">管理员ID</param>
        /// <param name="ArrRank">权限</param>
		public void UpRank(string ManagerId, string[] ArrRank)
        {
            // Applies the difference between stored and requested ranks: requested ranks missing
            // from storage are inserted, stored ranks absent from the request are deleted, and
            // shared ones are left alone. Stored A,B and requested B,C inserts C and deletes A.
            // When Select returns null, neither loop runs and nothing changes.
            string[] oldrank = LsManagerRankDAO.Select(ManagerId);
            if (null != oldrank)
            {
                for (int i = 0; i < ArrRank.Length; i++)
                {
                    if (!oldrank.Contains(ArrRank[i]))
                    {
                        LsManagerRankDAO.Ins(ManagerId, ArrRank[i]);
                    }
                }
                for (int i = 0; i < oldrank.Length; i++)
                {
                    if (!ArrRank.Contains(oldrank[i]))
                    {
                        LsManagerRankDAO.Del(ManagerId, oldrank[i]);
                    }
                }

            }
        }


        /// <summary>
        /// Same rank DAO as SelectRankArr, but queried by a rank value instead of a manager
        /// identifier.
        /// </summary>
        public string[] SelectRankM(string Rank)
        {
            return LsManagerRankDAO.SelectM(Rank);
        }
    }
}
