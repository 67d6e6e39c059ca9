/*
 * Keeps display settings in ls_code, one set per codetype, through SqlHelper. Updates and deletes
 * select rows by codetype, so they affect every row of that type. insCode does not check whether
 * the type already exists.
 */
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 系统代码表 ls_code，以 codetype 区分
    /// </summary>
    public class lscodeDAO
    {
        /// <summary>
        /// 检索所有系统代码设置
        /// </summary>
        public DataSetInfo SelectCode()
        {
            // codeorder sets the order of the list, and id breaks ties between rows with equal
            // codeorder.
            return SqlHelper.Select("lscodeDAO.cs SelectCode", "SELECT * FROM ls_code ORDER BY codeorder, id");
        }

        /// <summary>
        /// 检索指定类型的系统代码设置
        /// </summary>
        public DataSetInfo SelectCode(string codetype)
        {
            // This query has no ORDER BY, so rows of one type come back in whatever order the
            // database returns them.
            return SqlHelper.Select("lscodeDAO.cs SelectCode", "SELECT * FROM ls_code WHERE codetype = @p0", codetype);
        }

        /// <summary>
        /// 添加系统代码设置
        /// </summary>
        public TransitInfo insCode(string codetype, int codewidth, int fontsize, int space, int codeorder)
        {
            return SqlHelper.Run("lscodeDAO.cs insCode",
                "INSERT INTO ls_code (codetype, codewidth, fontsize, space, codeorder) VALUES (@p0, @p1, @p2, @p3, @p4)",
                codetype, codewidth, fontsize, space, codeorder);
        }

        /// <summary>
        /// 修改系统代码设置
        /// </summary>
        public TransitInfo upCode(string codetype, int codewidth, int fontsize, int space, int codeorder)
        {
            // codetype binds to @p0 and is used only in the WHERE clause; @p1 to @p4 follow the
            // method's parameter order.
            return SqlHelper.Run("lscodeDAO.cs upCode",
                "UPDATE ls_code SET codewidth = @p1, fontsize = @p2, space = @p3, codeorder = @p4 WHERE codetype = @p0",
                codetype, codewidth, fontsize, space, codeorder);
        }

        /// <summary>
        /// 删除系统代码设置
        /// </summary>
        public TransitInfo delCode(string codetype)
        {
            return SqlHelper.Run("lscodeDAO.cs delCode", "DELETE FROM ls_code WHERE codetype = @p0", codetype);
        }
    }
}
