/*
 * Reads, adds, answers and deletes messages in ls_guestbook through SqlHelper.Select or Run, with
 * times stored as current-culture text.
 */
using System;
using System.Globalization;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 留言板 ls_guestbook；分页查询从第 StarRows 行（从 0 起）取 PageRows 行，新的在前
    /// </summary>
    public class LSGuestBookDAO
    {
        /// <summary>
        /// 根据主键查询
        /// </summary>
        public DataSetInfo SelectGuestbook(string Id)
        {
            // The id is bound as text, but SQLite applies the column's integer affinity to it, so
            // "5" matches id 5.
            return SqlHelper.Select("LSGuestBookDAO.cs SelectGuestbook", "SELECT * FROM ls_guestbook WHERE id = @p0", Id);
        }

        /// <summary>
        /// 留言板查询
        /// </summary>
        public DataSetInfo SelectGuestBook(int StarRows, int PageRows)
        {
            // PageRows binds to LIMIT and StarRows to OFFSET. For example, StarRows 20 with
            // PageRows 10 returns the 21st to 30th newest messages.
            return SqlHelper.Select("LSGuestBookDAO.cs SelectGuestBook",
                "SELECT * FROM ls_guestbook ORDER BY id DESC LIMIT @p0 OFFSET @p1", PageRows, StarRows);
        }

        /// <summary>
        /// 留言板查询（用条件：人员编号）
        /// </summary>
        public DataSetInfo SelectGuestBook(int StarRows, int PageRows, string Zhengjian)
        {
            return SqlHelper.Select("LSGuestBookDAO.cs SelectGuestBook",
                "SELECT * FROM ls_guestbook WHERE \"人员编号\" = @p2 ORDER BY id DESC LIMIT @p0 OFFSET @p1", PageRows, StarRows, Zhengjian);
        }

        /// <summary>
        /// 留言板查询（用机构），“所有”为全部留言
        /// </summary>
        public DataSetInfo SelectGuestBookDepartment(int StarRows, int PageRows, string Department)
        {
            // @p2 appears twice and binds the same value both times. When Department equals the
            // literal in the first test, that test is true for every row and no filter applies.
            return SqlHelper.Select("LSGuestBookDAO.cs SelectGuestBookDepartment",
                "SELECT * FROM ls_guestbook WHERE @p2 = '所有' OR department = @p2 ORDER BY id DESC LIMIT @p0 OFFSET @p1",
                PageRows, StarRows, Department);
        }

        /// <summary>
        /// 留言板回复（管理员）
        /// </summary>
        public TransitInfo Up(string Id, string Content, string ManageName, string ManageId)
        {
            // Only the four reply columns change; the original message text and time stay as they
            // were.
            return SqlHelper.Run("LSGuestBookDAO.cs Up",
                "UPDATE ls_guestbook SET reply = @p1, managename = @p2, manageid = @p3, replytime = @p4 WHERE id = @p0",
                Id, Content, ManageName, ManageId, DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 添加留言
        /// </summary>
        public TransitInfo Ins(string StaffId, string Name, string Department, string Neirong)
        {
            // The staff number goes into the quoted first column. The reply columns take their
            // defaults, and replytime stays NULL.
            return SqlHelper.Run("LSGuestBookDAO.cs Ins",
                "INSERT INTO ls_guestbook (\"人员编号\", name, department, content, addtime) VALUES (@p0, @p1, @p2, @p3, @p4)",
                StaffId, Name, Department, Neirong, DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 删除留言
        /// </summary>
        public TransitInfo DelGuestBook(string Id)
        {
            return SqlHelper.Run("LSGuestBookDAO.cs DelGuestBook", "DELETE FROM ls_guestbook WHERE id = @p0", Id);
        }
    }
}
