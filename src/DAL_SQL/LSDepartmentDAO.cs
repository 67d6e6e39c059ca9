/*
 * Maintains ls_department by department name. Inserts, deletes and renames go through
 * SqlHelper.Run and report errors in StrException; reads go through SqlHelper.Get and fall back to
 * an empty table or array.
 */
using System.Data;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 机构 ls_department，按名称（department）增删改
    /// </summary>
    public class LSDepartmentDAO
    {
        /// <summary>
        /// 加入机构
        /// </summary>
        public TransitInfo InsDepartment(string Department)
        {
            return SqlHelper.Run("LSDepartmentDAO.cs InsDepartment", "INSERT INTO ls_department (department) VALUES (@p0)", Department);
        }

        /// <summary>
        /// 删除机构
        /// </summary>
        public TransitInfo DelDepartment(string Department)
        {
            // Matching is by name, so every row with that name is removed. RowsCount 0 means none
            // matched.
            return SqlHelper.Run("LSDepartmentDAO.cs DelDepartment", "DELETE FROM ls_department WHERE department = @p0", Department);
        }

        /// <summary>
        /// 更新机构：只改机构表中的名称
        /// </summary>
        public TransitInfo UpdateDepartment(string OldDepartment, string NewDepartment)
        {
            // The new name binds to @p1 and the old name to @p0, opposite to their order in the
            // SQL text. Every row with the old name is renamed.
            return SqlHelper.Run("LSDepartmentDAO.cs UpdateDepartment",
                "UPDATE ls_department SET department = @p1 WHERE department = @p0", OldDepartment, NewDepartment);
        }

        /// <summary>
        /// 查询机构：id、department，失败为空表
        /// </summary>
        public DataTable SelectDepartment()
        {
            return SqlHelper.Get("LSDepartmentDAO.cs SelectDepartment", new DataTable(),
                () => SqlHelper.Query("SELECT * FROM ls_department ORDER BY id"));
        }

        /// <summary>
        /// 获取部门名称，失败为空数组
        /// </summary>
        public string[] GetDepartment()
        {
            // Names come back in id order, which is insertion order.
            return SqlHelper.Get("LSDepartmentDAO.cs GetDepartment", new string[0],
                () => SqlHelper.Column("SELECT department FROM ls_department ORDER BY id"));
        }
    }
}
