/*
 * Wraps department data access with duplicate-name checks, and validates spreadsheet rows of staff
 * data before departments are imported. SelectDepartment(DataSetInfo) checks the columns of the
 * table named all in a fixed order. It stops at the first bad value with an error code and a
 * 1-based row number; otherwise it adds a copy named depart that holds one row per department
 * name. UpdateDepartmentAndPost then walks that depart table and inserts each name through Ins.
 * Ins, Up and UpdateDepartmentAndPost share the trinfo field, so a skipped insert or update
 * returns whatever an earlier call on the same instance left there.
 */
using System.Data;
using System.Text.RegularExpressions;
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    //部门业务逻辑层
    public class LSDepartment
    {
        //部门设置数据访问层接口实例化
        private readonly LSDepartmentDAO departDAO = new LSDepartmentDAO();
        /// <summary>
        /// Starts as an empty TransitInfo, so a first call that skips its write returns this empty
        /// result.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSPublicClassDAO LSPublicClassDAO = new LSPublicClassDAO();

        //加入机构
        public TransitInfo Ins(string Department)
        {
            //查询机构是否有重复值
            if (LSPublicClassDAO.Rows("ls_department", "department", Department) == 0)
            {
                // Reached only when Rows reports no ls_department row whose department column
                // equals the name, so inserting an existing name does nothing and reports no
                // error.
                trinfo =
                    departDAO.InsDepartment(Department);
            }

            return trinfo;
        }
        //删除机构
        public TransitInfo Del(string Department)
        {
            // There is no existence check before the delete; the data access result is passed
            // through and also kept in trinfo.
            trinfo =
                departDAO.DelDepartment(Department);
            return trinfo;
        }
        //更新机构
        public TransitInfo Up(string OldDepartmetn, string NewDepartment)
        {
            //查询机构是否有重复值
            if (LSPublicClassDAO.Rows("ls_department", "department", NewDepartment) == 0)
            {
                // Only the new name is checked, so renaming a department to its own name finds one
                // match and changes nothing; for example, Up("办公室", "办公室") returns the previous
                // result without calling UpdateDepartment.
                trinfo =
                    departDAO.UpdateDepartment(OldDepartmetn, NewDepartment);
            }

            return trinfo;
        }
        #region 查询机构
        /// <summary>
        /// 查询机构
        /// </summary>
        /// <returns>机构表</returns>
        public DataTable SelectDepartment()
        {
            return departDAO.SelectDepartment();
        }
        #endregion

        #region 同时更新机构和职务
        /// <summary>
        /// 同时更新机构和职务
        /// </summary>
        /// <param name="Ds">数据表</param>
        /// <returns>事物状态</returns>
        public TransitInfo UpdateDepartmentAndPost(DataSet Ds)
        {
            // Tables["depart"] is the deduplicated copy that SelectDepartment(DataSetInfo) adds,
            // so that method has to run on this set first.
            if (Ds.Tables["depart"].Rows.Count > 0)
            {
                if (Ds.Tables["depart"].Columns.Contains("所属机构"))
                {
                    for (var i = 0; i < Ds.Tables["depart"].Rows.Count; i++)
                    {
                        if (Ds.Tables["depart"].Columns.Contains("所属机构"))
                        {
                            // Only department names are inserted here; a name that is already
                            // stored is skipped by Ins rather than reported.
                            trinfo = Ins(Ds.Tables["depart"].Rows[i]["所属机构"].ToString());

                            // Stops at the first insert whose StrException is set, leaving later
                            // rows unprocessed; departments inserted before it stay stored.
                            if (trinfo.StrException != null)
                            {
                                return trinfo;
                            }
                        }
                    }
                }
            }
            return trinfo;
        }
        #endregion

        #region 查询机构（Excel处理用）
        /// <summary>
        /// 查询机构（Excel处理用）
        /// </summary>
        /// <param name="Dsinfo">机构数据表</param>
        /// <returns>机构数据表</returns>
        public DataSetInfo SelectDepartment(DataSetInfo Dsinfo)
        {
            // An empty all table leaves the set untouched, so no depart table is added.
            if (Dsinfo.Ds.Tables["all"].Rows.Count > 0)
            {
                // The checks below read the all table, while only this copy is deduplicated and
                // added, so the all table keeps every row.
                var dt = Dsinfo.Ds.Tables["all"].Copy();
                dt.TableName = "depart";
                //验证人员编号
                if (dt.Columns.Contains("人员编号"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        // The trimmed value must be 2 to 25 characters, none of them from the
                        // excluded set, so a blank staff number fails; the login name and smart
                        // card checks below skip blank values instead.
                        if (!Regex.IsMatch(
                                Dsinfo.Ds.Tables["all"].Rows[i]["人员编号"].ToString().Trim(),
                                "^[^%><'&*=!\"?]{2,25}$"))
                        {
                            // Each failure sets an error code in StrStaffNum and a 1-based row
                            // number, so a bad value in the third data row (i = 2) gives
                            // DsRowsCount 3; because columns are checked one after another, only
                            // the first failing column is reported.
                            Dsinfo.StrStaffNum = "nozhengjian";
                            Dsinfo.DsRowsCount = i + 1;
                            return Dsinfo;
                        }
                    }
                }
                //验证登录名
                if (dt.Columns.Contains("登录名"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Dsinfo.Ds.Tables["all"].Rows[i]["登录名"].ToString()))
                        {
                            if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["登录名"].ToString().Trim(),
                                    "^[^%><'&*=!\"?]{2,20}$"))
                            {
                                Dsinfo.StrStaffNum = "nologinid";
                                Dsinfo.DsRowsCount = i + 1;
                                return Dsinfo;
                            }
                        }
                    }
                }
                //验证智能卡
                if (dt.Columns.Contains("智能卡"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Dsinfo.Ds.Tables["all"].Rows[i]["智能卡"].ToString()))
                        {
                            // With {0,50} the only limits are a length of at most 50 and the
                            // excluded characters.
                            if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["智能卡"].ToString().Trim(),
                                    "^[^%><'&*=!\"?]{0,50}$"))
                            {
                                Dsinfo.StrStaffNum = "nocardid";
                                Dsinfo.DsRowsCount = i + 1;
                                return Dsinfo;
                            }
                        }
                    }
                }
                //验证姓名
                if (dt.Columns.Contains("姓名"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        // The name is required and follows the same 2 to 25 character rule as the
                        // staff number.
                        if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["姓名"].ToString().Trim(),
                                "^[^%><'&*=!\"?]{2,25}$"))
                        {
                            Dsinfo.StrStaffNum = "noname";
                            Dsinfo.DsRowsCount = i + 1;
                            return Dsinfo;
                        }
                    }
                }
                //验证电话
                if (dt.Columns.Contains("电话"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Dsinfo.Ds.Tables["all"].Rows[i]["电话"].ToString()))
                        {
                            // The whole value must be 11 digits, or 7 to 8 digits, optionally with
                            // a 3 or 4 digit area code and a 1 to 4 digit extension, such as
                            // 010-12345678-123.
                            if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["电话"].ToString().Trim(),
                                    @"^((\d{11})|(\d{7,8})|(\d{4}|\d{3})-(\d{7,8})|(\d{4}|\d{3})-(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1})|(\d{7,8})-(\d{4}|\d{3}|\d{2}|\d{1}))$"))
                            {
                                Dsinfo.StrStaffNum = "notel";
                                Dsinfo.DsRowsCount = i + 1;
                                return Dsinfo;
                            }
                        }
                    }
                }
                //验证邮箱
                if (dt.Columns.Contains("邮箱"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Dsinfo.Ds.Tables["all"].Rows[i]["邮箱"].ToString()))
                        {
                            // Must be an address as a whole and be at most 100 characters after
                            // trimming.
                            if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["邮箱"].ToString().Trim(),
                                    @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.[a-zA-Z0-9]{2,7}$") || Dsinfo.Ds.Tables["all"].Rows[i]["邮箱"].ToString().Trim().Length > 100)
                            {
                                Dsinfo.StrStaffNum = "noemail";
                                Dsinfo.DsRowsCount = i + 1;
                                return Dsinfo;
                            }
                        }
                    }
                }
                //验证所属机构
                if (dt.Columns.Contains("所属机构"))
                {
                    for (var i = 0; i < Dsinfo.Ds.Tables["all"].Rows.Count; i++)
                    {
                        // A department must be 2 to 20 letters, digits or CJK characters in U+4E00
                        // to U+9FA5 and must not start with a digit, so 办公室 passes and 1部 fails.
                        if (!Regex.IsMatch(Dsinfo.Ds.Tables["all"].Rows[i]["所属机构"].ToString().Trim(),
                                "^(?!\\d)[a-zA-Z0-9\u4e00-\u9fa5]{2,20}$"))
                        {
                            Dsinfo.StrStaffNum = "nodepartment";
                            Dsinfo.DsRowsCount = i + 1;
                            return Dsinfo;
                        }
                    }
                    // Keeps the last occurrence of each department name. For each row from the
                    // bottom, every earlier row with the same text is removed, and i is
                    // decremented because each removal shifts row i down one place. For rows A, B,
                    // A: i = 2 removes row 0 and i becomes 1; then B has no equal row before it,
                    // leaving B, A.
                    for (var i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        var info = dt.Rows[i]["所属机构"].ToString();
                        for (var j = i - 1; j >= 0; j--)
                        {
                            if (dt.Rows[j]["所属机构"].ToString() == info)
                            {
                                dt.Rows.RemoveAt(j);
                                i--;
                            }
                        }

                        if (i < 0)
                            break;
                    }
                }

                // DataTableCollection.Add throws if the set already holds a table named depart, so
                // this method can add its copy only once per set.
                Dsinfo.Ds.Tables.Add(dt);
            }
            return Dsinfo;
        }
        #endregion

        #region 获取部门
        /// <summary>
        /// 获取部门
        /// </summary>
        /// <returns></returns>
        public string[] GetDepartment()
        {
            return departDAO.GetDepartment();
        }
        #endregion

    }
}
