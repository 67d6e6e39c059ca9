/*
 * Stores staff in ls_staff, whose Chinese column names are quoted identifiers, and serves logins,
 * lookups, paging and bulk import. IsStaff finds a person by any of five identifier columns.
 * DuplicateCheck counts clashes across the same five columns to keep that lookup to one person.
 * The three paths that write 密码 (Ins, InsStaff, UpStaffPsd) store ConfigStringDAO.HashPsd of the
 * input, so GetPsd returns the stored hash. The Filter and Viewable fragments fix which @p
 * positions each query that uses them must bind.
 */
using System;
using System.Globalization;
using System.Data;
using System.Linq;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 人员 ls_staff。Id 为行 id，StaffId 为人员编号；Staff 为登录人员的任一标识：
    /// 人员编号、登录名、智能卡、电话或邮箱（查重保证这些值在人员之间不重复）。
    /// 可查看部门：以“,”分隔的部门名，“所有”为全部部门。
    /// </summary>
    public class LSStaffDAO
    {
        //密码存为 HashPsd 的加盐散列，不存明文
        private readonly LSConfigStringDAO ConfigStringDAO = new LSConfigStringDAO();

        //Staff 所指的人员
        private const string IsStaff = "@p0 <> '' AND @p0 IN (\"人员编号\", \"登录名\", \"智能卡\", \"电话\", \"邮箱\")";

        //Select、GetRows 的条件：空或“所有”不作限制
        private const string Filter =
            "(ifnull(@p0, '') IN ('', '所有') OR \"所属机构\" = @p0) AND (ifnull(@p1, '') IN ('', '所有') OR \"岗位\" = @p1) AND " +
            "(ifnull(@p2, '') IN ('', '所有') OR \"帐号状态\" = @p2) AND (ifnull(@p3, '') IN ('', '所有') OR \"在职状态\" = @p3)";

        //Staff（@p0）可查看、且属于 Department（@p1，空或“所有”为其可查看的全部部门）的人员
        private const string Viewable =
            "FROM ls_staff s, (SELECT \"可查看部门\" AS v FROM ls_staff WHERE " + IsStaff + " LIMIT 1) w " +
            "WHERE (w.v = '所有' OR s.\"所属机构\" <> '' AND instr(',' || w.v || ',', ',' || s.\"所属机构\" || ',') > 0) " +
            "AND (ifnull(@p1, '') IN ('', '所有') OR s.\"所属机构\" = @p1)";

        /// <summary>
        /// 添加人员
        /// </summary>
        public TransitInfo Ins(string StaffId, string LoginName, string PassWord, string Cardid, string StaffName,
            string Department, string Post, string Tel, string Email, string Zhuangtai, string LoginSelect)
        {
            // The eleven values bind in column order, with the password hashed; columns not
            // listed, such as 可查看部门 and 重设密码, get the table's defaults.
            return SqlHelper.Run("LSStaffDAO.cs Ins",
                "INSERT INTO ls_staff (\"人员编号\", \"登录名\", \"密码\", \"智能卡\", \"姓名\", \"所属机构\", \"岗位\", \"电话\", \"邮箱\", \"帐号状态\", \"在职状态\") " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                StaffId, LoginName, ConfigStringDAO.HashPsd(PassWord), Cardid, StaffName, Department, Post, Tel, Email, Zhuangtai, LoginSelect);
        }

        /// <summary>
        /// 批量导入人员：写入“all”表中 ls_staff 也有的列，一个事务
        /// </summary>
        public DataSetInfo InsStaff(DataSet Ds)
        {
            // The result wraps the caller's DataSet, and DsRowsCount adds up the rows inserted.
            var dsinfo = new DataSetInfo { Ds = Ds };
            try
            {
                // Every ls_staff column except id can be filled, so an import never sets row ids.
                var fields = SqlHelper.Query("SELECT name FROM pragma_table_info('ls_staff') WHERE name <> 'id'")
                    .AsEnumerable().Select(row => row["name"].ToString()).ToList();
                // The rows must be in a table named "all"; if there is none, table is null, the
                // next line throws, and the catch reports it.
                var table = Ds.Tables["all"];
                // Only columns whose names exactly match an ls_staff column are written; other
                // sheet columns are ignored.
                var columns = table.Columns.Cast<DataColumn>().Where(c => fields.Contains(c.ColumnName)).ToList();
                using (var conn = SqlHelper.Open())
                using (var tran = conn.BeginTransaction())
                {
                    var cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    // One insert is prepared with placeholders in column order: columns 人员编号 and
                    // 姓名 give "VALUES (@p0, @p1)".
                    cmd.CommandText = "INSERT INTO ls_staff (" + string.Join(", ", columns.Select(c => SqlHelper.Quote(c.ColumnName))) +
                        ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
                    foreach (DataRow row in table.Rows)
                    {
                        // Parameters are cleared for each row because AddWithValue would otherwise
                        // add a second @p0.
                        cmd.Parameters.Clear();
                        for (var i = 0; i < columns.Count; i++)
                        {
                            // Every value is stored as trimmed text; a DBNull cell becomes ""
                            // rather than NULL.
                            var value = row[columns[i]].ToString().Trim();
                            // The 密码 column is hashed the same way Ins does it.
                            cmd.Parameters.AddWithValue("@p" + i, columns[i].ColumnName == "密码" ? ConfigStringDAO.HashPsd(value) : value);
                        }
                        dsinfo.DsRowsCount += cmd.ExecuteNonQuery();
                    }
                    // Commit runs only after every row is inserted; an exception skips it, and
                    // disposing the transaction rolls back the rows already written.
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // The count is reset so a rolled-back import does not report rows as inserted.
                dsinfo.DsRowsCount = 0;
                dsinfo.StrException = SqlHelper.Log("LSStaffDAO.cs InsStaff", ex);
            }
            return dsinfo;
        }

        /// <summary>
        /// 查重：人员编号、登录名、智能卡、电话、邮箱等于 Value 的人员数，异常为 -1
        /// </summary>
        public int DuplicateCheck(string Value)
        {
            // Passes "0" as the row id to leave out of the count.
            return DuplicateCheck(Value, "0");
        }

        /// <summary>
        /// 查重，不计行 Id
        /// </summary>
        public int DuplicateCheck(string Value, string Id)
        {
            // "@p0 IN (...)" tests the value against all five columns of each row. A value equal
            // to one person's phone and another person's login name gives 2. A row whose own id
            // equals Id is left out.
            return SqlHelper.Get("LSStaffDAO.cs DuplicateCheck", -1, () => Convert.ToInt32(SqlHelper.Scalar(
                "SELECT COUNT(*) FROM ls_staff WHERE id <> @p1 AND @p0 IN (\"人员编号\", \"登录名\", \"智能卡\", \"电话\", \"邮箱\")", Value, Id)));
        }

        /// <summary>
        /// 修改人员信息
        /// </summary>
        public TransitInfo UpdateStaff(string Id, string LoginName, string Tel, string Email)
        {
            // Changes only login name, phone and email; DuplicateCheck(Value, Id) checks new
            // values without counting this row.
            return SqlHelper.Run("LSStaffDAO.cs UpdateStaff",
                "UPDATE ls_staff SET \"登录名\" = @p1, \"电话\" = @p2, \"邮箱\" = @p3 WHERE id = @p0", Id, LoginName, Tel, Email);
        }

        /// <summary>
        /// 修改人员信息
        /// </summary>
        public TransitInfo UpdateStaff(string Id, string StaffId, string LoginName, string CardId, string Unionid, string Openid,
            string WxOpenid, string StaffName, string Department, string Post, string Tel, string Email, string Zhuangtai, string LoginSelect)
        {
            // Id binds as @p0 and the other thirteen values follow in column order; 密码, 重设密码 and
            // 可查看部门 are left unchanged.
            return SqlHelper.Run("LSStaffDAO.cs UpdateStaff",
                "UPDATE ls_staff SET \"人员编号\" = @p1, \"登录名\" = @p2, \"智能卡\" = @p3, unionid = @p4, openid = @p5, wxopenid = @p6, " +
                "\"姓名\" = @p7, \"所属机构\" = @p8, \"岗位\" = @p9, \"电话\" = @p10, \"邮箱\" = @p11, \"帐号状态\" = @p12, \"在职状态\" = @p13 WHERE id = @p0",
                Id, StaffId, LoginName, CardId, Unionid, Openid, WxOpenid, StaffName, Department, Post, Tel, Email, Zhuangtai, LoginSelect);
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        public TransitInfo Del(string Id)
        {
            return SqlHelper.Run("LSStaffDAO.cs Del", "DELETE FROM ls_staff WHERE id = @p0", Id);
        }

        /// <summary>
        /// 设置人员状态
        /// </summary>
        public TransitInfo SetStaffZhuangtai(string Id, string Zhuangtai)
        {
            // Finds the person by row id; UpdateZhuangtai changes the same column by staff number.
            return SqlHelper.Run("LSStaffDAO.cs SetStaffZhuangtai", "UPDATE ls_staff SET \"帐号状态\" = @p1 WHERE id = @p0", Id, Zhuangtai);
        }

        /// <summary>
        /// 据人员编号设置人员状态
        /// </summary>
        public TransitInfo UpdateZhuangtai(string StaffId, string Zhuangtai)
        {
            return SqlHelper.Run("LSStaffDAO.cs UpdateZhuangtai", "UPDATE ls_staff SET \"帐号状态\" = @p1 WHERE \"人员编号\" = @p0", StaffId, Zhuangtai);
        }

        /// <summary>
        /// 编辑在职离职状态
        /// </summary>
        public TransitInfo EditStaffZaizhi(string Id, string LoginSelect)
        {
            return SqlHelper.Run("LSStaffDAO.cs EditStaffZaizhi", "UPDATE ls_staff SET \"在职状态\" = @p1 WHERE id = @p0", Id, LoginSelect);
        }

        /// <summary>
        /// 修改可查看部门
        /// </summary>
        public TransitInfo EditDepartment(string Id, string Department)
        {
            // The list is read as comma-separated names compared whole against 所属机构, so an entry
            // with surrounding spaces matches no department.
            return SqlHelper.Run("LSStaffDAO.cs EditDepartment", "UPDATE ls_staff SET \"可查看部门\" = @p1 WHERE id = @p0", Id, Department);
        }

        /// <summary>
        /// 修改人员密码
        /// </summary>
        public TransitInfo UpStaffPsd(string StaffId, string PassWord, string PsdTag)
        {
            // The new hash and 重设密码 are written together for the person with this staff number.
            return SqlHelper.Run("LSStaffDAO.cs UpStaffPsd",
                "UPDATE ls_staff SET \"密码\" = @p1, \"重设密码\" = @p2 WHERE \"人员编号\" = @p0", StaffId, ConfigStringDAO.HashPsd(PassWord), PsdTag);
        }

        /// <summary>
        /// 忘记密码：重设密码记为“验证码|时间”
        /// </summary>
        public TransitInfo UpdateForget(string User, string ForgetKey)
        {
            // Stores the key, a '|', then the current time formatted with the current culture.
            return SqlHelper.Run("LSStaffDAO.cs UpdateForget", "UPDATE ls_staff SET \"重设密码\" = @p1 WHERE \"人员编号\" = @p0",
                User, ForgetKey + "|" + DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 小程序用户与员工绑定
        /// </summary>
        public TransitInfo UpdateUnIonid(string StaffId, string Unionid)
        {
            return SqlHelper.Run("LSStaffDAO.cs UpdateUnIonid", "UPDATE ls_staff SET unionid = @p1 WHERE \"人员编号\" = @p0", StaffId, Unionid);
        }

        /// <summary>
        /// 公众号用户id绑定
        /// </summary>
        public TransitInfo UpdateOpenid(string StaffId, string Openid)
        {
            return SqlHelper.Run("LSStaffDAO.cs UpdateOpenid", "UPDATE ls_staff SET openid = @p1 WHERE \"人员编号\" = @p0", StaffId, Openid);
        }

        /// <summary>
        /// 获取人员基本信息
        /// </summary>
        public DataSetInfo GetStaff()
        {
            return SqlHelper.Select("LSStaffDAO.cs GetStaff", "SELECT * FROM ls_staff ORDER BY id");
        }

        /// <summary>
        /// 据行 id 检索人员
        /// </summary>
        public DataSetInfo GetStaff(string Id)
        {
            return SqlHelper.Select("LSStaffDAO.cs GetStaff", "SELECT * FROM ls_staff WHERE id = @p0", Id);
        }

        /// <summary>
        /// 据部门检索人员：Department 空或“所有”为全部部门，Staff 为姓名中的文字（空为全部）
        /// </summary>
        public DataSetInfo GetStaff(string Department, string Staff)
        {
            // An empty Staff makes instr return 1 for every non-NULL name, so only the department
            // filter applies.
            return SqlHelper.Select("LSStaffDAO.cs GetStaff",
                "SELECT * FROM ls_staff WHERE (ifnull(@p0, '') IN ('', '所有') OR \"所属机构\" = @p0) " +
                "AND instr(\"姓名\", ifnull(@p1, '')) > 0 ORDER BY id", Department, Staff);
        }

        /// <summary>
        /// 据人员标识检索人员
        /// </summary>
        public DataSetInfo GetStaffA(string Staff)
        {
            // IsStaff matches the value against the five identifier columns; its @p0 <> '' test
            // keeps an empty value from matching people whose columns are blank.
            return SqlHelper.Select("LSStaffDAO.cs GetStaffA", "SELECT * FROM ls_staff WHERE " + IsStaff, Staff);
        }

        /// <summary>
        /// 检索登录人员基本信息
        /// </summary>
        public DataSetInfo SelectStaff(string Staff)
        {
            return SqlHelper.Select("LSStaffDAO.cs SelectStaff", "SELECT * FROM ls_staff WHERE " + IsStaff, Staff);
        }

        /// <summary>
        /// 获取用户基本信息；人员编号不存在时 StrException 不为 null
        /// </summary>
        public DataSetInfo GetStaffStaffId(string StaffId)
        {
            var dsinfo = SqlHelper.Select("LSStaffDAO.cs GetStaffStaffId", "SELECT * FROM ls_staff WHERE \"人员编号\" = @p0", StaffId);
            // The message is set only when the query succeeded and found nothing; a failed query
            // keeps its own StrException.
            if (dsinfo.StrException == null && dsinfo.Ds.Tables[0].Rows.Count == 0) dsinfo.StrException = "人员编号不存在。";
            return dsinfo;
        }

        /// <summary>
        /// 一个部门的人员
        /// </summary>
        public DataSetInfo GetStaffDepartment(string Department)
        {
            return SqlHelper.Select("LSStaffDAO.cs GetStaffDepartment",
                "SELECT * FROM ls_staff WHERE \"所属机构\" = @p0 ORDER BY id", Department);
        }

        /// <summary>
        /// 检索可查询的人员列表，PageNum 为页码（从 1 起）
        /// </summary>
        public DataSetInfo GetStaffDepartment(string Staff, string Department, int PageNum, int PageRows)
        {
            // Viewable binds Staff as @p0 and Department as @p1, so LIMIT and OFFSET are @p2 and
            // @p3; PageNum 2 with PageRows 15 gives OFFSET 15. The viewer's list is joined as w,
            // so an unknown Staff returns no rows. A list "A,B" matches department "B" through
            // instr(",A,B,", ",B,"), but not a department named "AB".
            return SqlHelper.Select("LSStaffDAO.cs GetStaffDepartment",
                "SELECT s.* " + Viewable + " ORDER BY s.id LIMIT @p2 OFFSET @p3",
                Staff, Department, PageRows, (PageNum - 1) * PageRows);
        }

        /// <summary>
        /// 检索可查询的人员数量
        /// </summary>
        public int RowsDepartment(string Staff, string Department)
        {
            // Uses the same fragment as GetStaffDepartment, so the count agrees with the pages.
            return Number("RowsDepartment", "SELECT COUNT(*) " + Viewable, Staff, Department);
        }

        /// <summary>
        /// 员工是否可查看（编辑）部门
        /// </summary>
        public bool ExistValue(string Staff, string Department)
        {
            // SQL's AND binds tighter than OR, so a stored list of '所有' grants any department.
            // Otherwise Department must be a single non-empty name that appears whole in the list.
            return Number("ExistValue", "SELECT COUNT(*) FROM ls_staff WHERE " + IsStaff +
                " AND (\"可查看部门\" = '所有' OR @p1 <> '' AND instr(',' || \"可查看部门\" || ',', ',' || @p1 || ',') > 0)", Staff, Department) > 0;
        }

        /// <summary>
        /// 检索所有人员基本信息
        /// </summary>
        public DataSetInfo Select(string Department, string Post, string State, string Loginselect)
        {
            // Filter binds department, post, account state and employment state as @p0 to @p3; a
            // null, empty or '所有' argument switches that condition off.
            return SqlHelper.Select("LSStaffDAO.cs Select", "SELECT * FROM ls_staff WHERE " + Filter + " ORDER BY id",
                Department, Post, State, Loginselect);
        }

        /// <summary>
        /// 检索人员基本信息，一页
        /// </summary>
        public DataSetInfo Select(int StarRows, int PageRows, string Department, string Post, string State, string LoginSelect)
        {
            // StarRows is a row offset bound as @p5, not a page number as in GetStaffDepartment.
            return SqlHelper.Select("LSStaffDAO.cs Select", "SELECT * FROM ls_staff WHERE " + Filter + " ORDER BY id LIMIT @p4 OFFSET @p5",
                Department, Post, State, LoginSelect, PageRows, StarRows);
        }

        /// <summary>
        /// 符合条件的人员数
        /// </summary>
        public int GetRows(string Department, string Post, string State, string LoginSelect)
        {
            // Uses the same Filter as Select, so the total matches the listed rows.
            return Number("GetRows", "SELECT COUNT(*) FROM ls_staff WHERE " + Filter, Department, Post, State, LoginSelect);
        }

        /// <summary>
        /// 据智能卡检索人员
        /// </summary>
        public DataSetInfo SelectCardId(string StaffCardId)
        {
            // The @p0 <> '' test keeps an empty card number from matching people whose card column
            // is blank; the phone, email and unionid lookups below use the same test.
            return SqlHelper.Select("LSStaffDAO.cs SelectCardId", "SELECT * FROM ls_staff WHERE @p0 <> '' AND \"智能卡\" = @p0", StaffCardId);
        }

        /// <summary>
        /// 忘记密码用：据电话检索人员
        /// </summary>
        public DataSetInfo SelectMobile(string Mobile)
        {
            return SqlHelper.Select("LSStaffDAO.cs SelectMobile", "SELECT * FROM ls_staff WHERE @p0 <> '' AND \"电话\" = @p0", Mobile);
        }

        /// <summary>
        /// 忘记密码用：据邮箱检索人员
        /// </summary>
        public DataSetInfo SelectEmail(string Email)
        {
            return SqlHelper.Select("LSStaffDAO.cs SelectEmail", "SELECT * FROM ls_staff WHERE @p0 <> '' AND \"邮箱\" = @p0", Email);
        }

        /// <summary>
        /// 查询微信是否和员工绑定
        /// </summary>
        public DataSetInfo SelectStaffUnIonid(string Unionid)
        {
            return SqlHelper.Select("LSStaffDAO.cs SelectStaffUnIonid", "SELECT * FROM ls_staff WHERE @p0 <> '' AND unionid = @p0", Unionid);
        }

        /// <summary>
        /// 所有人员编号
        /// </summary>
        public string[] SelectStaffId()
        {
            // Falls back to an empty array.
            return SqlHelper.Get("LSStaffDAO.cs SelectStaffId", new string[0],
                () => SqlHelper.Column("SELECT \"人员编号\" FROM ls_staff ORDER BY id"));
        }

        /// <summary>
        /// 最大的纯数字人员编号（按数值），没有时为“0”，异常为空串
        /// </summary>
        public string SelectMaxId()
        {
            // GLOB '*[^0-9]*' excludes any value containing a non-digit. Ordering by the length
            // after stripping leading zeros, then by the text, compares values as numbers without
            // converting them. For "0099", "100" and "98" the stripped lengths are 2, 3 and 2, so
            // "100" wins. The value is returned as stored, and "0" comes from ?? when no row
            // qualifies.
            return SqlHelper.Get("LSStaffDAO.cs SelectMaxId", string.Empty, () => Convert.ToString(SqlHelper.Scalar(
                "SELECT \"人员编号\" FROM ls_staff WHERE \"人员编号\" <> '' AND \"人员编号\" NOT GLOB '*[^0-9]*' " +
                "ORDER BY length(ltrim(\"人员编号\", '0')) DESC, ltrim(\"人员编号\", '0') DESC LIMIT 1") ?? "0"));
        }

        /// <summary>
        /// 获取员工编号
        /// </summary>
        public string GetStaffId(string Staff)
        {
            // Returns the first matching staff number, or null when nobody matches.
            return Text("GetStaffId", "SELECT \"人员编号\" FROM ls_staff WHERE " + IsStaff, Staff);
        }

        /// <summary>
        /// 据人员编号获取姓名
        /// </summary>
        public string GetStaffName(string StaffId)
        {
            return Field("GetStaffName", "姓名", StaffId);
        }

        /// <summary>
        /// 据人员获取部门
        /// </summary>
        public string GetStaffDep(string StaffId)
        {
            return Field("GetStaffDep", "所属机构", StaffId);
        }

        /// <summary>
        /// 帐号状态
        /// </summary>
        public string GetStaffState(string StaffId)
        {
            return Field("GetStaffState", "帐号状态", StaffId);
        }

        public string GetPsd(string StaffId)
        {
            // Returns the stored hash, not the password.
            return Field("GetPsd", "密码", StaffId);
        }

        public string GetPsdTag(string StaffId)
        {
            return Field("GetPsdTag", "重设密码", StaffId);
        }

        public string GetTel(string StaffId)
        {
            return Field("GetTel", "电话", StaffId);
        }

        public string GetOpenId(string StaffId)
        {
            return Field("GetOpenId", "openid", StaffId);
        }

        //据人员编号取一个字段，人员不存在或异常为 null
        private static string Field(string Method, string Column, string StaffId)
        {
            // Column is a fixed name from the callers, quoted as an identifier; the person is
            // matched by 人员编号.
            return Text(Method, "SELECT " + SqlHelper.Quote(Column) + " FROM ls_staff WHERE \"人员编号\" = @p0", StaffId);
        }

        private static string Text(string Method, string Sql, params object[] Args)
        {
            // The ?. gives null when there is no row or the value is NULL, the same value as the
            // failure fallback.
            return SqlHelper.Get("LSStaffDAO.cs " + Method, null, () => SqlHelper.Scalar(Sql, Args)?.ToString());
        }

        private static int Number(string Method, string Sql, params object[] Args)
        {
            // The 0 fallback makes a failed count read as zero and ExistValue return false.
            return SqlHelper.Get("LSStaffDAO.cs " + Method, 0, () => Convert.ToInt32(SqlHelper.Scalar(Sql, Args)));
        }
    }
}
