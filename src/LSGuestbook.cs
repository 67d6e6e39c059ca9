/*
 * Passes guestbook queries, replies, inserts and deletes through to the data access layer, adding
 * paging to the list queries. Each paged query first counts the matching ls_guestbook rows.
 * LSPublic.GetStarRows turns that count, the page size and the page number into a starting row,
 * and one page is fetched from there. The total count is then stored in DsRowsCount so the caller
 * can work out the number of pages.
 */
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    //留言板业务逻辑层
    public class LSGuestbook
    {
        //杂项实例化
        private readonly LSPublic LSPublicBLL = new LSPublic();
        //帮助类数据访问层接口实例化
        private readonly LSPublicClassDAO LSPublicClassDAO = new LSPublicClassDAO();
        //留言数据访问接口实例化
        private readonly LSGuestBookDAO guestbookDAO = new LSGuestBookDAO();
        /// <summary>
        /// Replaced by the object each paged query gets back from the data access layer.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();

        //用户查询
        //留言板查询
        #region 根据主键查询
        /// <summary>
        /// 根据主键查询
        /// </summary>
        /// <param name="Id">留言板主键ID</param>
        /// <returns>错误提示</returns>
        public DataSetInfo SelectGuestbook(string Id)
        {
            return
                guestbookDAO.SelectGuestbook(Id);
        }
        #endregion

        #region 留言板查询
        /// <summary>
        /// 留言板查询
        /// </summary>
        /// <param name="PageRows">每页多少条</param>
        /// <param name="Page">当前页数</param>
        /// <returns>错误提示</returns>
        public DataSetInfo SelectGuestbook(int PageRows, int Page)
        {
            // The whole table is counted because this query has no filter.
            var rows = LSPublicClassDAO.Rows("ls_guestbook");
            dsinfo = guestbookDAO.SelectGuestBook(LSPublicBLL.GetStarRows(rows, PageRows, Page), PageRows);
            dsinfo.DsRowsCount = rows;
            return dsinfo;
        }
        #endregion

        #region 留言板查询（用条件）
        /// <summary>
        /// 留言板查询（用条件）
        /// </summary>
        /// <param name="PageRows">每页多少条</param>
        /// <param name="Page">当前页数</param>
        /// <param name="Zhengjian">证件号</param>
        /// <returns>错误提示</returns>
        public DataSetInfo SelectGuestbook(int PageRows, int Page, string Zhengjian)
        {
            // The filter value is matched against the 人员编号 column, and the same value goes to the
            // page query, so the count and the page use one filter.
            var rows = LSPublicClassDAO.Rows("ls_guestbook", "人员编号", Zhengjian);
            var starRow = LSPublicBLL.GetStarRows(rows, PageRows, Page);
            dsinfo = guestbookDAO.SelectGuestBook(starRow, PageRows, Zhengjian);
            dsinfo.DsRowsCount = rows;
            return dsinfo;
        }
        #endregion
        #region 留言板查询（用机构）
        /// <summary>
        /// 留言板查询（用机构）
        /// </summary>
        /// <param name="PageRows">每页多少条</param>
        /// <param name="Page">当前页数</param>
        /// <param name="Department">部门</param>
        /// <returns></returns>
        public DataSetInfo SelectGuestbookDepartment(int PageRows, int Page, string Department)
        {
            int rows;
            // The literal 所有 selects the unfiltered count; any other value counts the rows whose
            // department column equals it exactly. Department is passed unchanged to the page
            // query in both cases.
            if (string.Equals(Department, "所有", System.StringComparison.Ordinal))
                rows = LSPublicClassDAO.Rows("ls_guestbook");
            else
                rows = LSPublicClassDAO.Rows("ls_guestbook", "department", Department);

            dsinfo = guestbookDAO.SelectGuestBookDepartment(LSPublicBLL.GetStarRows(rows, PageRows, Page),
                PageRows, Department);
            dsinfo.DsRowsCount = rows;
            return dsinfo;
        }
        #endregion
        //增加
        #region 留言板回复（管理员）
        /// <summary>
        /// 留言板回复（管理员）
        /// </summary>
        /// <param name="Id">留言主键</param>
        /// <param name="Content">回复内容</param>
        /// <param name="ManageName">管理者姓名</param>
        /// <param name="ManageId">管理者编号</param>
        /// <returns>错误提示</returns>
        public TransitInfo Up(string Id, string Content, string ManageName, string ManageId)
        {
            // The reply content and manager fields go straight to the data access layer with no
            // checks here.
            return
                guestbookDAO.Up(Id, Content, ManageName, ManageId);
        }
        #endregion

        #region 添加留言
        /// <summary>
        /// 添加留言
        /// </summary>
        /// <param name="StaffId">留言人编号</param>
        /// <param name="Name">姓名</param>
        /// <param name="Department">部门</param>
        /// <param name="Neirong">内容</param>
        /// <returns>错误提示</returns>
        public TransitInfo Ins(string StaffId, string Name, string Department, string Neirong)
        {
            return
                guestbookDAO.Ins(StaffId, Name, Department, Neirong);
        }
        #endregion

        #region 删除留言
        /// <summary>
        /// 删除留言
        /// </summary>
        /// <param name="Id">留言主键ID</param>
        /// <returns>错误提示</returns>
        public TransitInfo DelGuestBook(string Id)
        {
            return
                guestbookDAO.DelGuestBook(Id);
        }
        #endregion
    }
}
