/*
 * Maintains department and post names and prepares bulk staff imports. The insert and rename
 * methods first look up the target name with the DAO's selectconn. They return that lookup result
 * unchanged when it reports an error or an existing row, and otherwise run the DAO write.
 * SelectDepartment validates an imported table named "all" column by column, then adds a
 * de-duplicated copy named "depart" to the same DataSet. UpdateDepartmentAndPost reads "depart"
 * and feeds each row to insdepartment and inspost. Results travel in transitinfo and datasetinfo,
 * where nException above zero signals failure.
 */
using System;
using LS.Model;
using LS.DAL_SQL;
using System.Text.RegularExpressions;
using System.Data;

namespace GARTATRO.BLL
{
    public class LS_Departmentandpost
    {
        ls_departmentDAO departDAO = new ls_departmentDAO();
        ls_postDAO postDAOs = new ls_postDAO();
        /// <summary>
        /// Reassigned by every method below that returns a transitinfo, so the object a caller
        /// receives is held here until the next call on this instance.
        /// </summary>
        transitinfo trinfo = new transitinfo();

        public transitinfo insdepartment(string strDepartment)
        {
            //判断部门是否存在
            trinfo = departDAO.selectconn(strDepartment);
            // A found row means the name already exists. The lookup result comes back with
            // rowscount above zero and nothing is inserted, so callers must check rowscount as
            // well as nException to tell a duplicate from a success.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            //插入部门
            trinfo = departDAO.insdepartment(strDepartment);
            return trinfo;
        }

        public transitinfo deldepartment(string strDepartment)
        {
            trinfo = departDAO.deldepartment(strDepartment);
            return trinfo;
        }

        public transitinfo updatedepartment(string oldstrdepartmetn, string newstrdepartment)
        {
            //判断修改的化的名称部门是否存在
            trinfo = departDAO.selectconn(newstrdepartment);
            // Only the new name is checked. Renaming to a name that is already present returns the
            // lookup result and leaves the old row unchanged.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            trinfo = departDAO.updatedepartment(oldstrdepartmetn, newstrdepartment);
            return trinfo;
        }

        public datasetinfo selectdepartment()
        {
            return departDAO.selectdepartment();
        }

        //岗位
        public transitinfo inspost(string strPost)
        {
            //检查岗位是否已存在
            trinfo = postDAOs.selectconn(strPost);
            // Same duplicate check as for departments, applied to post names.
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            trinfo = postDAOs.inspost(strPost);
            return trinfo;
        }

        public transitinfo delpost(string strPost)
        {
            trinfo = postDAOs.delpost(strPost);
            return trinfo;
        }

        public transitinfo updatepost(string oldstrpost, string newstrpost)
        {

            //判断修改的化的名称部门是否存在
            trinfo = postDAOs.selectconn(newstrpost);
            if (trinfo.nException > 0 || trinfo.rowscount > 0)
            {
                return trinfo;
            }
            trinfo = postDAOs.updatepost(oldstrpost, newstrpost);
            return trinfo;
        }


        public datasetinfo selectpost()
        {
            return postDAOs.selectpost();
        }

        //常用人员批量导入
        public datasetinfo SelectDepartment(datasetinfo dsinfo)
        {
            // An empty strstaffnum on return means every check passed. Otherwise strstaffnum holds
            // a code for the failed column, and dsrowscount holds the 1-based row of the first bad
            // value in that column.
            dsinfo.nException = 0;
            dsinfo.strstaffnum = "";
            //检查数据是否正确
            if (dsinfo.ds.Tables["all"].Rows.Count > 0)
            {
                // Requires dsinfo.ds to hold a table named "all". The copy is made now but added
                // to the DataSet only after all checks pass, so a failed check leaves no "depart"
                // table. A table with zero rows is neither checked nor copied.
                DataTable dtDepartment = dsinfo.ds.Tables["all"].Copy();
                dtDepartment.TableName = "depart";
            
                int i;
                //检测格式	证件号不为空，匹配是所有数字、中文、字母组成，长度在2~25之间
                if (dtDepartment.Columns.Contains("证件号"))
                {
                    // Columns are checked one after another across all rows, so the reported error
                    // comes from the first failing column in this order, not the earliest row. A
                    // bad 证件号 in row 5 is reported before a bad 姓名 in row 2. Blank 证件号 values
                    // fail.
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        // The trimmed value may contain only ASCII letters, digits and characters
                        // in the CJK range of the pattern, and must be 2 to 25 characters long.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["证件号"].ToString().Trim(), "^[a-zA-Z0-9\u4e00-\u9fa5]+$") || dsinfo.ds.Tables["all"].Rows[i]["证件号"].ToString().Trim().Length < 2 || dsinfo.ds.Tables["all"].Rows[i]["证件号"].ToString().Trim().Length > 25)
                        {
                            dsinfo.strstaffnum = "nozhengjian";
                            dsinfo.dsrowscount = i + 1;		//错误行
                            return dsinfo;
                        }
                    }
                }

                //登录名不为空，匹配是所有数字、中文、字母组成，长度在2~20之间
                if (dtDepartment.Columns.Contains("登录名"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        // Blank login names are allowed. Non-blank ones follow the same character
                        // rule, with a limit of 20 characters.
                        if (dsinfo.ds.Tables["all"].Rows[i]["登录名"].ToString().Trim() != "")
                        {
                            if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["登录名"].ToString().Trim(), "^[a-zA-Z0-9\u4e00-\u9fa5]+$") || dsinfo.ds.Tables["all"].Rows[i]["登录名"].ToString().Trim().Length < 2 || dsinfo.ds.Tables["all"].Rows[i]["登录名"].ToString().Trim().Length > 20)
                            {
                                dsinfo.strstaffnum = "nologinid";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //卡号不为空，匹配是所有数字、中文、字母组成，长度不超过50
                if (dtDepartment.Columns.Contains("卡号"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["卡号"].ToString().Trim() != "")
                        {
                            // Card numbers have no minimum length, only the character rule and a
                            // 50-character limit.
                            if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["卡号"].ToString().Trim(), "^[a-zA-Z0-9\u4e00-\u9fa5]+$") || dsinfo.ds.Tables["all"].Rows[i]["卡号"].ToString().Trim().Length > 50)
                            {
                                dsinfo.strstaffnum = "nocardid";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //姓名不为空，匹配是所有数字、中文、字母组成，长度在2~25之间
                if (dtDepartment.Columns.Contains("姓名"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        // A name is required: a blank or one-character value fails the 2-to-25
                        // length test.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["姓名"].ToString().Trim(), "^[a-zA-Z0-9\u4e00-\u9fa5]+${2,20}") || dsinfo.ds.Tables["all"].Rows[i]["姓名"].ToString().Trim().Length < 2 || dsinfo.ds.Tables["all"].Rows[i]["姓名"].ToString().Trim().Length > 25)
                        {
                            dsinfo.strstaffnum = "noname";
                            dsinfo.dsrowscount = i + 1;		//错误行
                            return dsinfo;
                        }
                    }
                }

                //部门不为空，匹配不仅仅是数字，只能是所有数字、中文、字母组成，长度在2~16之间
                if (dtDepartment.Columns.Contains("部门"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        // The (?!\d) look-ahead rejects any department whose first character is a
                        // digit, so "1部" fails while "部1" passes. A blank value fails because +
                        // needs at least one character. Length must be 2 to 16.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["部门"].ToString().Trim(), @"^(?!\d)[a-zA-Z0-9\u4e00-\u9fa5]+$") || dsinfo.ds.Tables["all"].Rows[i]["部门"].ToString().Trim().Length < 2 || dsinfo.ds.Tables["all"].Rows[i]["部门"].ToString().Trim().Length > 16)
                        {
                            dsinfo.strstaffnum = "nodepartment";
                            dsinfo.dsrowscount = i + 1;		//错误行
                            return dsinfo;
                        }
                    }
                }

                //岗位不为空，匹配不仅仅是数字，只能是所有数字、中文、字母组成，长度在2~16之间
                if (dtDepartment.Columns.Contains("岗位"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        // Unlike departments, blank posts pass here, and UpdateDepartmentAndPost
                        // skips them later.
                        if (dsinfo.ds.Tables["all"].Rows[i]["岗位"].ToString().Trim() != "")
                        {
                            if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["岗位"].ToString().Trim(), @"^(?!\d)[a-zA-Z0-9\u4e00-\u9fa5]+$") || dsinfo.ds.Tables["all"].Rows[i]["岗位"].ToString().Trim().Length < 2 || dsinfo.ds.Tables["all"].Rows[i]["岗位"].ToString().Trim().Length > 16)
                            {
                                dsinfo.strstaffnum = "nopost";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //电话不为空，
                if (dtDepartment.Columns.Contains("电话"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["电话"].ToString().Trim() != "")
                        {
                            // 电话正则表达式
                            if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["电话"].ToString().Trim(), @"^((\d{11})|(\d{7,8})|(\d{4}|\d{3})-(\d{7,8})|(\d{4}|\d{3})-(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1})|(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1}))$"))
                            {
                                dsinfo.strstaffnum = "notel";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //邮箱为空，长度在100之间
                if (dtDepartment.Columns.Contains("邮箱"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["邮箱"].ToString().Trim() != "")
                        {
                            if (!System.Text.RegularExpressions.Regex.IsMatch(dsinfo.ds.Tables["all"].Rows[i]["邮箱"].ToString().Trim(), @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.[a-zA-Z0-9]{2,7}$") || dsinfo.ds.Tables["all"].Rows[i]["邮箱"].ToString().Trim().Length > 100)
                            {
                                dsinfo.strstaffnum = "noemail";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //帐号状态不为空，匹配只能是，1正常2禁用
                if (dtDepartment.Columns.Contains("帐号状态"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["帐号状态"].ToString().Trim() != "")
                        {
                            // The trimmed text must equal one of the two listed words exactly; any
                            // other non-blank value fails.
                            if (dsinfo.ds.Tables["all"].Rows[i]["帐号状态"].ToString().Trim() != "正常" && dsinfo.ds.Tables["all"].Rows[i]["帐号状态"].ToString().Trim() != "禁用")
                            {
                                dsinfo.strstaffnum = "nozhuangtai";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //账号锁定不为空，匹配只能是，1未锁，2锁定
                if (dtDepartment.Columns.Contains("账号锁定"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["账号锁定"].ToString().Trim() != "")
                        {
                            if (dsinfo.ds.Tables["all"].Rows[i]["账号锁定"].ToString().Trim() != "未锁" && dsinfo.ds.Tables["all"].Rows[i]["账号锁定"].ToString().Trim() != "锁定")
                            {
                                dsinfo.strstaffnum = "nosuoding";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }

                //登录选择不为空，匹配只能是，全部允许；仅证件号登录；仅登录名登录
                if (dtDepartment.Columns.Contains("登录选择"))
                {
                    for (i = 0; i < dsinfo.ds.Tables["all"].Rows.Count; i++)
                    {
                        if (dsinfo.ds.Tables["all"].Rows[i]["登录选择"].ToString().Trim() != "")
                        {
                            if (dsinfo.ds.Tables["all"].Rows[i]["登录选择"].ToString().Trim() != "全部允许" && dsinfo.ds.Tables["all"].Rows[i]["登录选择"].ToString().Trim() != "仅证件号登录" && dsinfo.ds.Tables["all"].Rows[i]["登录选择"].ToString().Trim() != "仅登录名登录")
                            {
                                dsinfo.strstaffnum = "noxuanze";
                                dsinfo.dsrowscount = i + 1;		//错误行
                                return dsinfo;
                            }
                        }
                    }
                }


                //删除重复的部门、岗位
                string bu, gang;
                int j, k;
                // Removes duplicates from the copy only; "all" keeps every row. The key is the
                // pair 部门 and 岗位 when both columns exist, otherwise whichever one exists. With
                // neither column, the copy is added unchanged. Values are compared untrimmed and
                // case-sensitively.
                if (dtDepartment.Columns.Contains("部门") && dtDepartment.Columns.Contains("岗位"))
                {
                    // Walks upward. For row i, every earlier row with the same key is removed.
                    // Each removal above i shifts row i up by one, so i-- keeps i on the same row.
                    // The last occurrence survives: rows A, B, A become B, A.
                    for (i = dtDepartment.Rows.Count - 1; i >= 0; i--)
                    {
                        bu = dtDepartment.Rows[i]["部门"].ToString();
                        gang = dtDepartment.Rows[i]["岗位"].ToString();

                        // Comparison starts at the row directly above row i.
                        j = i - 1;
                        for (k = j; k >= 0; k--)
                        {
                            if (dtDepartment.Rows[k]["部门"].ToString() == bu && dtDepartment.Rows[k]["岗位"].ToString() == gang)
                            {
                                dtDepartment.Rows.RemoveAt(k);
                                i--;
                            }
                        }
                        if (i < 0)
                        {
                            break;
                        }
                    }
                }
                else if (dtDepartment.Columns.Contains("部门") && !dtDepartment.Columns.Contains("岗位"))
                {
                    for (i = dtDepartment.Rows.Count - 1; i >= 0; i--)
                    {
                        bu = dtDepartment.Rows[i]["部门"].ToString();

                        j = i - 1;
                        for (k = j; k >= 0; k--)
                        {
                            if (dtDepartment.Rows[k]["部门"].ToString() == bu)
                            {
                                dtDepartment.Rows.RemoveAt(k);
                                i--;
                            }
                        }
                        if (i < 0)
                        {
                            break;
                        }
                    }
                }
                else if (!dtDepartment.Columns.Contains("部门") && dtDepartment.Columns.Contains("岗位"))
                {
                    for (i = dtDepartment.Rows.Count - 1; i >= 0; i--)
                    {
                        gang = dtDepartment.Rows[i]["岗位"].ToString();

                        j = i - 1;
                        for (k = j; k >= 0; k--)
                        {
                            if (dtDepartment.Rows[k]["岗位"].ToString() == gang)
                            {
                                dtDepartment.Rows.RemoveAt(k);
                                i--;
                            }
                        }
                        if (i < 0)
                        {
                            break;
                        }
                    }
                }
                // DataSet table names must be unique, so a second call with the same DataSet
                // throws here.
                dsinfo.ds.Tables.Add(dtDepartment);
            }
            return dsinfo;
        }

        /// <summary>
        /// Inserts each department and post in "depart" that is not there yet, and stops at the
        /// first database error. Names that already exist, and empty posts, are skipped and are not
        /// treated as errors.
        /// </summary>
        public transitinfo UpdateDepartmentAndPost(DataSet ds)
        {
            // Starts at 0, so a table with no rows, or with neither column, returns success. This
            // sets nException on whatever object the field holds, which may be a result an earlier
            // call already returned.
            trinfo.nException = 0;
            // Requires the "depart" table that SelectDepartment adds to the DataSet.
            if (ds.Tables["depart"].Rows.Count > 0
                && (ds.Tables["depart"].Columns.Contains("部门") || ds.Tables["depart"].Columns.Contains("岗位")))
            {
                //部门表里musers表里没有的，坐回插入，存在的返回行号
                for (int k = 0; k < ds.Tables["depart"].Rows.Count; k++)
                {
                    //部门
                    if (ds.Tables["depart"].Columns.Contains("部门"))
                    {
                        // Within each row the department is handled before the post. An existing
                        // name comes back with rowscount above zero and nException not above zero,
                        // so the loop carries on. Values are passed untrimmed, although validation
                        // checked the trimmed text.
                        trinfo = insdepartment(ds.Tables["depart"].Rows[k]["部门"].ToString());
                        if (trinfo.nException > 0)
                        {
                            // Returns at the first failure without undoing inserts this method
                            // already made for earlier rows.
                            return trinfo;
                        }
                    }
                    //岗位
                    if (ds.Tables["depart"].Columns.Contains("岗位") && ds.Tables["depart"].Rows[k]["岗位"].ToString().Trim() != "")
                    {
                        trinfo = inspost(ds.Tables["depart"].Rows[k]["岗位"].ToString());
                        if (trinfo.nException > 0)
                        {
                            return trinfo;
                        }
                    }
                }
            }
            // After a full run this is the result of the last insdepartment or inspost call, or
            // the initial 0 when neither ran.
            return trinfo;
        }

    }
}
