/*
 * Business layer for staff accounts. Most public methods pass straight through to the staff,
 * staff-log, information and config data-access objects. A few add rules of their own: duplicate
 * checks before a person is added or edited, padding of imported passwords, and paged listing with
 * a total count. Login locks an account after repeated wrong passwords and unlocks it after a set
 * time, and the forgot-password check compares a stored code and its issue time. Results come back
 * in TransitInfo or DataSetInfo objects whose StrException carries any error text, and the
 * instance keeps one of each in fields that later calls overwrite.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSStaff
    {
        /// <summary>
        /// Used here only to turn a total row count, page size and page number into the starting
        /// row for paged queries.
        /// </summary>
        private readonly LSPublic LSPublicBLL = new LSPublic();
        /// <summary>
        /// Only its OA01yrfjkyrddeyg59 result is read, in GetStaffStaffId and GetStaffA, to choose
        /// between an error text and a staff number.
        /// </summary>
        private readonly LSOA01 OA01 = new LSOA01();

        /// <summary>
        /// Used for a table row count in SelectStaffLog and for the id existence check in
        /// GetStaffid.
        /// </summary>
        private readonly LSPublicClassDAO publicclassDAO = new LSPublicClassDAO();
        /// <summary>
        /// Supplies the LogNum attempt limit used by Login and the StaffLogNum setting used by
        /// ClearStaffLog.
        /// </summary>
        private readonly LSInformationDAO InformationDAO = new LSInformationDAO();
        private readonly LSStaffDAO staffDAO = new LSStaffDAO();
        private readonly LSStaffLogDAO stafflogDAO = new LSStaffLogDAO();
        /// <summary>
        /// Used only for CheckPsd during Login.
        /// </summary>
        private readonly LSConfigStringDAO ConfigStringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Shared result holders that methods either replace with a data-access result or mark with
        /// StrException before returning, so the returned object can be the same one a later call
        /// on this instance changes.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private DataSetInfo dsinfo = new DataSetInfo();


        /// <summary>
        /// 小程序用户与员工绑定
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Unionid"></param>
        /// <returns></returns>
        public TransitInfo UpdateUnIonid(string StaffId, string Unionid)
        {
            return staffDAO.UpdateUnIonid(StaffId, Unionid);
        }


        /// <summary>
        /// 查询微信是否和员工绑定
        /// </summary>
        /// <param name="Unionid"></param>
        /// <returns></returns>
        public DataSetInfo SelectStaffUnIonid(string Unionid)
        {
            return staffDAO.SelectStaffUnIonid(Unionid);
        }

        /// <summary>
        /// 公众号用户id绑定
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Openid"></param>
        /// <returns></returns>
        public TransitInfo UpdateOpenid(string StaffId, string Openid)
        {
            return staffDAO.UpdateOpenid(StaffId, Openid);
        }


        public DataSetInfo GetStaff(string Id)
        {
            return staffDAO.GetStaff(Id);
        }

        /// <summary>
        /// 获取用户基本信息
        /// </summary>
        /// <param name="StaffId"></param>
        /// <returns></returns>
        public DataSetInfo GetStaffStaffId(string StaffId)
        {
            dsinfo = staffDAO.GetStaffStaffId(StaffId);
            // The record is loaded first, then a staff number from OA01.OA01yrfjkyrddeyg59 is
            // attached; when that call reports Exception above zero, the record is returned with
            // the fixed error text instead.
            var info = OA01.OA01yrfjkyrddeyg59();
            if (info.Exception > 0)
            {
                dsinfo.StrException = "系统异常。";
                return dsinfo;
            }

            dsinfo.StrStaffNum = info.StaffNumA;
            return dsinfo;
        }

        public string GetPsd(string StaffId)
        {
            return staffDAO.GetPsd(StaffId);
        }

        public string GetPsdTag(string StaffId)
        {
            return staffDAO.GetPsdTag(StaffId);
        }

        public string GetTel(string StaffId)
        {
            return staffDAO.GetTel(StaffId);
        }

        public string GetOpenId(string StaffId)
        {
            return staffDAO.GetOpenId(StaffId);
        }

        public string[] SelectStaffId()
        {
            return staffDAO.SelectStaffId();
        }

        /// <summary>
        /// 获取人员基本信息
        /// </summary>
        /// <returns></returns>
        public DataSetInfo GetStaff()
        {
            return staffDAO.GetStaff();
        }

        public DataSetInfo GetStaffA(string Staff)
        {
            dsinfo = staffDAO.GetStaffA(Staff);
            // Unlike GetStaffStaffId, a lookup error here is returned before the OA01 call is
            // made.
            if (dsinfo.StrException != null) return dsinfo;
            var info = OA01.OA01yrfjkyrddeyg59();
            if (info.Exception > 0)
            {
                dsinfo.StrException = "系统异常。";
                return dsinfo;
            }

            dsinfo.StrStaffNum = info.StaffNumA;
            return dsinfo;
        }

        /// <summary>
        /// 据部门检索人员
        /// </summary>
        /// <param name="Department"></param>
        /// <param name="Staff"></param>
        /// <returns></returns>
        public DataSetInfo GetStaff(string Department, string Staff)
        {
            return staffDAO.GetStaff(Department, Staff);
        }

        /// <summary>
        /// 检索所有人员基本信息
        /// </summary>
        /// <param name="Department"></param>
        /// <param name="Post"></param>
        /// <param name="State"></param>
        /// <param name="Loginselect"></param>
        /// <returns></returns>
        public DataSetInfo Select(string Department, string Post, string State, string Loginselect)
        {
            return staffDAO.Select(Department, Post, State, Loginselect);
        }

        /// <summary>
        /// 检索人员基本信息
        /// </summary>
        /// <param name="PageRows"></param>
        /// <param name="Page"></param>
        /// <param name="Department"></param>
        /// <param name="Post"></param>
        /// <param name="State"></param>
        /// <param name="LoginSelect"></param>
        /// <returns></returns>
        public DataSetInfo Select(int PageRows, int Page, string Department, string Post, string State, string LoginSelect)
        {
            // The same four filters go to both the count and the page query so they agree;
            // DsRowsCount then holds the total of all matching rows, not the size of the returned
            // page, letting callers work out the page count.
            var rows = staffDAO.GetRows(Department, Post, State, LoginSelect);
            var Star = LSPublicBLL.GetStarRows(rows, PageRows, Page);
            dsinfo = staffDAO.Select(Star, PageRows, Department, Post, State, LoginSelect);
            dsinfo.DsRowsCount = rows;
            return dsinfo;
        }

        /// <summary>
        /// 导入人员时的数据格式化
        /// </summary>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public DataSetInfo DsFormant(System.Data.DataSet Ds)
        {
            dsinfo = new DataSetInfo();
            //密码格式化
            var table = Ds.Tables["all"].Clone();
            // Clone copies only the schema, so the password column type can still be changed here;
            // every cell is then copied as text, so the column holds strings even where the sheet
            // gave numbers.
            table.Columns["密码"].DataType = Type.GetType("System.String");
            var num = 0;
            for (var j = 0; j < Ds.Tables["all"].Rows.Count; j++)
            {
                var newrow = table.Rows.Add();
                for (var t = 0; t < table.Columns.Count; t++
                ) newrow[t] = Ds.Tables["all"].Rows[j][t].ToString();

                // Passwords shorter than six characters get trailing zeros, e.g. 123 becomes
                // 123000 and an empty one becomes 000000; num counts the padded rows and is
                // returned in DsRowsCount.
                if (newrow["密码"].ToString().Length >= 6) continue;
                for (var k = newrow["密码"].ToString().Length; k < 6; k++) newrow["密码"] = newrow["密码"] + "0";
                num++;
            }


            var ta = Ds.Tables["depart"];
            // The clone keeps the name all, so the original must be removed before the new table
            // is added or the names would clash; depart is taken out and re-added after it. Both
            // tables named all and depart must exist in Ds, or Remove throws.
            Ds.Tables.Remove("depart");
            Ds.Tables.Remove("all");
            Ds.Tables.Add(table);
            Ds.Tables.Add(ta);
            dsinfo.Ds = Ds;
            dsinfo.DsRowsCount = num;
            return dsinfo;
        }

        /// <summary>
        /// 检索可查询的人员列表
        /// </summary>
        /// <param name="Staff"></param>
        /// <param name="Department"></param>
        /// <param name="PageNum"></param>
        /// <param name="PageRows"></param>
        /// <returns></returns>
        public DataSetInfo GetStaffDepartment(string Staff, string Department, int PageNum, int PageRows)
        {
            return staffDAO.GetStaffDepartment(Staff, Department, PageNum, PageRows);
        }

        /// <summary>
        /// 检索登录人员基本信息
        /// </summary>
        /// <param name="Staff"></param>
        /// <returns></returns>
        public DataSetInfo SelectStaff(string Staff)
        {
            return staffDAO.SelectStaff(Staff);
        }

        /// <summary>
        ///    修改人员密码
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="PassWord"></param>
        /// <param name="PsdTag"></param>
        /// <returns></returns>
        public TransitInfo UpStaffPsd(string StaffId, string PassWord, string PsdTag)
        {
            trinfo = staffDAO.UpStaffPsd(StaffId, PassWord, PsdTag);
            // A PsdTag of 0 marks a system password reset and adds a 密码重置 log entry; any other tag
            // only updates the password.
            if (PsdTag=="0")
            {
                stafflogDAO.Ins(StaffId, "系统", "", DateTime.Now.ToString(), "", "密码重置");
            }
            return trinfo;
        }

        #region 修改人员信息

        /// <summary>
        ///     修改人员信息
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="LoginName"></param>
        /// <param name="Tel"></param>
        /// <param name="Email"></param>
        public TransitInfo UpdateStaff(string Id, string LoginName, string Tel, string Email)
        {
            // Each non-blank field is checked on its own with Id passed along, and the first count
            // above zero stops the update with a message naming that field; blank fields skip the
            // check and go to UpdateStaff as given.
            if (!string.IsNullOrWhiteSpace(LoginName) && staffDAO.DuplicateCheck(LoginName, Id) > 0)
            {
                trinfo.StrException = "登录名有冲突，无法修改。";
                return trinfo;
            }

            if (!string.IsNullOrWhiteSpace(Tel) && staffDAO.DuplicateCheck(Tel, Id) > 0)
            {
                trinfo.StrException = "电话号码有冲突，无法修改。";
                return trinfo;
            }

            if (!string.IsNullOrWhiteSpace(Email) && staffDAO.DuplicateCheck(Email, Id) > 0)
            {
                trinfo.StrException = "邮箱有冲突，无法修改。";
                return trinfo;
            }

            trinfo = staffDAO.UpdateStaff(Id, LoginName, Tel, Email);
            return trinfo;
        }

        /// <summary>
        ///    修改人员信息
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="StaffId"></param>
        /// <param name="LoginName"></param>
        /// <param name="CardId"></param>
        /// <param name="StaffName"></param>
        /// <param name="Department"></param>
        /// <param name="Post"></param>
        /// <param name="Tel"></param>
        /// <param name="Email"></param>
        /// <param name="Zhuangtai"></param>
        /// <param name="LoginSelect"></param>
        /// <returns></returns>
        public TransitInfo UpdateStaff(string Id, string StaffId, string LoginName, string CardId, string Unionid,
            string Openid
            , string WxOpenid, string StaffName, string Department, string Post, string Tel, string Email,
            string Zhuangtai, string LoginSelect)
        {
            //查重
            var instr = new string[] {StaffId, LoginName, CardId, Tel, Email};
            // Checks StaffId, LoginName, CardId, Tel and Email in that order. A positive count
            // means the value is already in use and a negative one means the check itself failed,
            // and either returns before anything is written. Unionid, Openid and WxOpenid are not
            // checked.
            for (var i = 0; i < instr.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(instr[i])) continue;
                var j = staffDAO.DuplicateCheck(instr[i], Id);
                if (j > 0)
                {
                    trinfo.StrException = instr[i] + "有重复";
                    return trinfo;
                }

                if (j < 0)
                {
                    trinfo.StrException = instr[i] + "查重异常，无法添加";
                    return trinfo;
                }
            }
            //处理解禁日志

            if (Zhuangtai== "正常")
            {
                // The current state is read before the update below overwrites it, so a reset log
                // entry is written only when a disabled account is set back to 正常.
                if (string.Equals(staffDAO.GetStaffState(StaffId), "禁用", StringComparison.Ordinal))
                {
                    stafflogDAO.Ins(StaffId, "系统", "", DateTime.Now.ToString(), "", "状态重置为正常");
                }
            }
            

            //修改人员信息
            trinfo = staffDAO.UpdateStaff(Id, StaffId, LoginName, CardId, Unionid, Openid, WxOpenid, StaffName,
                Department, Post, Tel, Email, Zhuangtai, LoginSelect);
            return trinfo;
        }

        #endregion

        #region 删除人员

        /// <summary>
        ///     删除人员
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public TransitInfo Del(string Id)
        {
            trinfo = staffDAO.Del(Id);
            return trinfo;
        }

        #endregion

        #region 批量导入人员

        public DataSetInfo InsStaff(System.Data.DataSet Ds)
        {
            dsinfo = staffDAO.InsStaff(Ds);
            return dsinfo;
        }

        #endregion

        #region 添加人员

        /// <summary>
        ///     添加人员
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="LoginName"></param>
        /// <param name="PassWord"></param>
        /// <param name="Cardid"></param>
        /// <param name="StaffName"></param>
        /// <param name="Department"></param>
        /// <param name="Post"></param>
        /// <param name="Tel"></param>
        /// <param name="Email"></param>
        public TransitInfo Ins(string StaffId, string LoginName, string PassWord, string Cardid, string StaffName,
            string Department, string Post, string Tel, string Email)
        {
            //查重
            var instr = new string[] {StaffId, LoginName, Cardid, Tel, Email};
            for (var i = 0; i < instr.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(instr[i])) continue;
                // Same order and outcomes as in UpdateStaff, but DuplicateCheck is given the value
                // alone, with no record id.
                var j = staffDAO.DuplicateCheck(instr[i]);
                if (j > 0)
                {
                    trinfo.StrException = instr[i] + "有重复";
                    return trinfo;
                }

                if (j < 0)
                {
                    trinfo.StrException = instr[i] + "查重异常，无法添加";
                    return trinfo;
                }
            }


            // New staff always start with account state 正常 and employment state 在职.
            return staffDAO.Ins(StaffId, LoginName, PassWord, Cardid, StaffName, Department, Post, Tel, Email, "正常",
                "在职");
        }

        #endregion

        #region 检索人员操作日志

        /// <summary>
        ///     检索日志，标签页
        /// </summary>
        /// <param name="Page"></param>
        /// <returns></returns>
        public DataSetInfo SelectStaffLog(int Page)
        {
            // Page size is fixed at 20, and DsRowsCount gets the row count of the whole
            // ls_stafflog table.
            const int PageRow = 20;
            var rows = publicclassDAO.Rows("ls_stafflog");
            var star = LSPublicBLL.GetStarRows(rows, PageRow, Page);
            dsinfo = stafflogDAO.SelectStaffLog(star, PageRow);
            dsinfo.DsRowsCount = rows;
            return dsinfo;
        }

        /// <summary>
        ///     插入访问日志
        /// </summary>
        /// <param name="LoginId"></param>
        /// <param name="LoginType"></param>
        /// <param name="Name"></param>
        /// <param name="LoginIp"></param>
        public void Ins(string LoginId, string LoginType, string Name, string LoginIp)
        {
            // Records an access with the result 正确, the same value a successful password login
            // writes.
            stafflogDAO.Ins(LoginId, LoginType, Name, DateTime.Now.ToString(CultureInfo.CurrentCulture), LoginIp, "正确");
        }

        /// <summary>
        ///     登录使用
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Password"></param>
        /// <param name="requesthost"></param>
        /// <returns></returns>
        public string[] Login(string StaffId, string Password, string requesthost)
        {
            // Returns six strings. Entry [0] is 0 on success, 2 after a wrong password with
            // attempts left, and 3 when the account is disabled or has just been disabled. On
            // success [1]–[4] hold id, name, permission and department, and for code 2 entry [5]
            // holds the attempts left. When the lookup reports an error, every entry stays empty.
            var rel = new[] {"", "", "", "", "", ""};
            //检索员工信息
            dsinfo = staffDAO.GetStaffStaffId(StaffId);
            if (dsinfo.StrException == null)
            {
                // Only the first row of the lookup result is read.
                var State = dsinfo.Ds.Tables[0].Rows[0]["帐号状态"].ToString().Trim();
                var Psd = dsinfo.Ds.Tables[0].Rows[0]["密码"].ToString().Trim();
                var StaffName = dsinfo.Ds.Tables[0].Rows[0]["姓名"].ToString().Trim();
                var Permission = dsinfo.Ds.Tables[0].Rows[0]["权限"].ToString().Trim();
                var department = dsinfo.Ds.Tables[0].Rows[0]["所属机构"].ToString().Trim();
                // GetState may lift an expired ban first, so an account disabled more than 180
                // minutes ago can log in on this same call.
                State = GetState(StaffId, State); //获取员工状态及处理
                //密码比较：Psd 是存下的加盐散列
                if (string.Equals(State, "正常", StringComparison.Ordinal))
                {
                    // CheckPsd compares the typed password with the stored value read above.
                    if (ConfigStringDAO.CheckPsd(Psd, Password))
                    {
                        stafflogDAO.Ins(StaffId, "密码", StaffName, DateTime.Now.ToString(CultureInfo.CurrentCulture), requesthost, "正确");
                        rel[0] = "0";
                        rel[1] = StaffId;
                        rel[2] = StaffName;
                        rel[3] = Permission;
                        rel[4] = department;
                    }

                    else
                    {
                        stafflogDAO.Ins(StaffId, "密码", StaffName, DateTime.Now.ToString(), requesthost, "错误");
                        //是否需要禁用
                        var logNum = InformationDAO.LogNum();
                        // The failure is logged before the log is read back. errNum counts the
                        // leading rows whose result is 错误 and stops at the first other entry, or
                        // equals the row count if every row is 错误. With a LogNum of 5 and rows 错误,
                        // 错误, 正确, errNum is 2 and the caller is told 3 attempts remain.
                        dsinfo = stafflogDAO.SelectStaffLog(StaffId);
                        var errNum = dsinfo.Ds.Tables[0].Rows.Count;
                        for (var k = 0; k < dsinfo.Ds.Tables[0].Rows.Count; k++)
                            if (!string.Equals(dsinfo.Ds.Tables[0].Rows[k]["密码验证"].ToString(), "错误",
                                StringComparison.Ordinal))
                            {
                                errNum = k;
                                break;
                            }

                        // When errNum reaches the limit, the account is set to 禁用 and a 禁用 entry
                        // is logged.
                        if (errNum < logNum)
                        {
                            rel[0] = "2";
                            rel[5] = (logNum - errNum).ToString();
                        }
                        else
                        {
                            rel[0] = "3";
                            trinfo = staffDAO.UpdateZhuangtai(StaffId, "禁用");
                            stafflogDAO.Ins(StaffId, "密码", StaffName, DateTime.Now.ToString(), requesthost, "禁用");
                        }
                    }
                }

                else
                {
                    // A state other than 正常 after GetState, such as a ban younger than 180
                    // minutes, returns code 3 without checking the password or writing a log.
                    rel[0] = "3";
                }
            }
            return rel;
        }

        private string GetState(string StaffId, string State)
        {
            // A disabled account is re-enabled once more than 180 minutes have passed since
            // GetForbidDate, e.g. after 200 minutes; the new state is saved and logged as a system
            // reset. At 180 minutes or fewer the state stays 禁用.
            if (string.Equals(State, "禁用", StringComparison.Ordinal))
                if ((DateTime.Now - stafflogDAO.GetForbidDate(StaffId)).TotalMinutes > 180)
                {
                    State = "正常";
                    staffDAO.UpdateZhuangtai(StaffId, State);
                    stafflogDAO.Ins(StaffId, "系统", "", DateTime.Now.ToString(), "", "状态重置为正常");
                }

            return State;
        }

        public DataSetInfo SelectStaffLog(string LoginId)
        {
            return stafflogDAO.SelectStaffLog(LoginId);
        }

        /// <summary>
        ///     清空日志
        /// </summary>
        public TransitInfo ClearStaffLog(string StaffId)
        {
            // Passes the StaffLogNum setting and the staff id to GetId, then deletes through
            // DelAll with the id it returns.
            var logNum = InformationDAO.StaffLogNum();
            var id = stafflogDAO.GetId(StaffId, logNum);
            dsinfo = stafflogDAO.SelectStaffLog(StaffId);
            trinfo = stafflogDAO.DelAll(StaffId, id);
            return trinfo;
        }

        #endregion

        public DataSetInfo SelectCardId(string StaffCardId)
        {
            return staffDAO.SelectCardId(StaffCardId);
        }


        #region 设置人员状态

        /// <summary>
        ///     设置人员状态
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Zhuangtai"></param>
        public TransitInfo SetStaffZhuangtai(string Id, string Zhuangtai)
        {
            return staffDAO.SetStaffZhuangtai(Id, Zhuangtai);
        }

        #endregion

        #region 编辑在职离职状态

        /// <summary>
        ///     编辑在职离职状态
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="LoginSelect"></param>
        public TransitInfo EditStaffZaizhi(string Id, string LoginSelect)
        {
            return staffDAO.EditStaffZaizhi(Id, LoginSelect);
        }

        #endregion

        #region 忘记密码

        /// <summary>
        ///     忘记密码
        /// </summary>
        /// <param name="User"></param>
        /// <param name="ForgetKey"></param>
        public TransitInfo UpdateForget(string User, string ForgetKey)
        {
            return staffDAO.UpdateForget(User, ForgetKey);
        }

        /// <summary>
        ///     忘记密码用
        /// </summary>
        /// <param name="Mobile"></param>
        /// <returns></returns>
        public DataSetInfo SelectMobile(string Mobile)
        {
            return staffDAO.SelectMobile(Mobile);
        }

        /// <summary>
        ///     忘记密码用
        /// </summary>
        /// <param name="Email"></param>
        /// <returns></returns>
        public DataSetInfo SelectEmail(string Email)
        {
            return staffDAO.SelectEmail(Email);
        }


        /// <summary>
        ///     忘记密码重设视图
        /// </summary>
        /// <param name="User"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string ForgetViewReset(string User, string Key)
        {
            string rel;
            //获取员工信息
            var tag = staffDAO.GetPsdTag(User);
            // The stored tag must have the form code|issue time, and a value that does not split
            // into exactly two parts is rejected. A code issued 11 minutes ago is 660 seconds old,
            // above the 600-second limit, so it times out even if it matches; within the limit it
            // must equal Key exactly. A blank tag gives the generic failure text.
            if (!string.IsNullOrWhiteSpace(tag))
            {
                var t = tag.Split('|');
                if (t.Length == 2)
                {
                    if ((DateTime.Now - Convert.ToDateTime(t[1], CultureInfo.CurrentCulture)).TotalSeconds > 600)
                        rel = "验证码超时，请重新获取。";
                    else if (t[0] == Key) rel = "OK";
                    else rel = "验证码不正确。";
                }
                else
                {
                    rel = "验证码有误，请重新获取。";
                }
            }

            else
            {
                rel = "重设密码失败";
            }

            return rel;
        }

        /// <summary>
        ///     忘记密码重设视图
        /// </summary>
        /// <param name="User"></param>
        /// <param name="Key"></param>
        /// <param name="Passwd"></param>
        /// <returns></returns>
        public TransitInfo ForgetViewReset(string User, string Key, string Passwd)
        {
            // Repeats the same code check, and only on OK saves the new password with an empty tag
            // and then writes a 密码重置 log. Any other result text becomes StrException, and a failed
            // save returns before the log entry is written.
            var str = ForgetViewReset(User, Key);

            if (str == "OK")
            {
                //保存新密码
                trinfo = staffDAO.UpStaffPsd(User, Passwd, string.Empty);
                if (trinfo.StrException != null) return trinfo;
                //保存系统密码修改日志
                trinfo = stafflogDAO.Ins(User, "系统", "", DateTime.Now.ToString(CultureInfo.CurrentCulture), "", "密码重置");
            }
            else
            {
                trinfo.StrException = str;
            }

            return trinfo;
        }

        #endregion

        /// <summary>
        ///     获取员工编号
        /// </summary>
        /// <param name="Staff"></param>
        /// <returns></returns>
        public string GetStaffId(string Staff)
        {
            return staffDAO.GetStaffId(Staff);
        }

        /// <summary>
        ///     获取最大员工编号 （自动生成员工编号使用）
        /// </summary>
        /// <returns></returns>
        public string GetStaffid()
        {
            var max = staffDAO.SelectMaxId();
            // Only an all-digit id shorter than ten characters is incremented, which keeps it
            // within Int32: the largest, 999999999, becomes 1000000000. The value goes up by one
            // until ls_staff has no such 人员编号; e.g. 0123 becomes 124, since leading zeros are
            // lost. An exception inside the loop is swallowed and the last value reached is
            // returned, while a non-numeric or longer id gives an empty string.
            if (max.Length < 10 && Regex.IsMatch(max, @"^\d{1,}$"))
                try
                {
                    do
                    {
                        max = (Convert.ToInt32(max, CultureInfo.CurrentCulture) + 1).ToString();
                    } while (publicclassDAO.ExistValue("ls_staff", "人员编号", max));
                }
                catch
                {
                }
            else max = string.Empty;

            return max;
        }

        /// <summary>
        ///     据人员编号获取姓名
        /// </summary>
        /// <param name="StaffId"></param>
        /// <returns></returns>
        public string GetStaffName(string StaffId)
        {
            return staffDAO.GetStaffName(StaffId);
        }

        /// <summary>
        ///     据人员获取部门
        /// </summary>
        /// <param name="StaffId"></param>
        /// <returns></returns>

        public string GetStaffDep(string StaffId)
        {
            return staffDAO.GetStaffDep(StaffId);
        }

        /// <summary>
        /// 修改可查看部门
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public TransitInfo EditDepartment(string Id, string Department)
        {
            return staffDAO.EditDepartment(Id, Department);
        }

        /// <summary>
        /// 员工是否具备编辑部门权限
        /// </summary>
        /// <param name="Staff"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public bool ExistValue(string Staff, string Department)
        {
            return staffDAO.ExistValue(Staff, Department);
        }

        /// <summary>
        /// 检索可查询的人员数量
        /// </summary>
        /// <param name="Staff"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public int RowsDepartment(string Staff, string Department)
        {
            return staffDAO.RowsDepartment(Staff, Department);
        }
    }
}
