/*
 * Stores notices in ls_notice and pages through them by department or by the manager who published
 * them. Both list methods use Page, which binds LIMIT and OFFSET as @p0 and @p1 and the filter
 * value as @p2, so each WHERE fragment passed to it must refer to @p2. InsNotice returns the new
 * id, which Up(string, string) uses to set the attachment name and GetAttachment reads back.
 */
using System;
using System.Globalization;
using System.Data;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 公告 ls_notice
    /// </summary>
    public class LSNoticeDAO
    {
        /// <summary>
        /// 查询单一项目的公告数据
        /// </summary>
        public DataSetInfo SelectNotice(string Id)
        {
            return SqlHelper.Select("LSNoticeDAO.cs SelectNotice", "SELECT * FROM ls_notice WHERE id = @p0", Id);
        }

        /// <summary>
        /// 获取已上传的公告附件名，无则为空串
        /// </summary>
        public string GetAttachment(string Id)
        {
            // Convert.ToString turns a null scalar into "", so a missing notice and a NULL
            // attachment both give an empty string.
            return SqlHelper.Get("LSNoticeDAO.cs GetAttachment", "",
                () => Convert.ToString(SqlHelper.Scalar("SELECT attachment FROM ls_notice WHERE id = @p0", Id)));
        }

        /// <summary>
        /// 查询公告数据：部门的公告与“所有”部门的公告，第 PageNum 页（从 1 起），新的在前；失败为空表
        /// </summary>
        public DataTable Select(int PageNum, int PageRows, string Department)
        {
            // A department's page also includes notices addressed to '所有'.
            return Page("Select", "department = @p2 OR department = '所有'", PageNum, PageRows, Department);
        }

        /// <summary>
        /// 查询发布公告数据：管理员发布的公告，第 PageNum 页（从 1 起），新的在前；失败为空表
        /// </summary>
        public DataTable SelectM(int PageNum, int PageRows, string ManagerId)
        {
            return Page("SelectM", "managerid = @p2", PageNum, PageRows, ManagerId);
        }

        private static DataTable Page(string Method, string Where, int PageNum, int PageRows, string Value)
        {
            // The offset comes from the 1-based page: PageNum 3 with PageRows 10 gives OFFSET 20,
            // which is rows 21 to 30, newest first. The fallback is a new empty DataTable.
            return SqlHelper.Get("LSNoticeDAO.cs " + Method, new DataTable(), () => SqlHelper.Query(
                "SELECT * FROM ls_notice WHERE " + Where + " ORDER BY id DESC LIMIT @p0 OFFSET @p1", PageRows, (PageNum - 1) * PageRows, Value));
        }

        /// <summary>
        /// 添加公告，返回新公告的 id，失败为 0
        /// </summary>
        public int InsNotice(string NoticeTitle, string NoticeContent, string Department, string NoticeManages, string ManagerId, string NoviceView)
        {
            // RETURNING id lets one statement both insert the row and yield its id; addtime is the
            // current time formatted with the current culture.
            return SqlHelper.Get("LSNoticeDAO.cs InsNotice", 0, () => Convert.ToInt32(SqlHelper.Scalar(
                "INSERT INTO ls_notice (title, content, department, noticemanages, managerid, noviceview, addtime) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) RETURNING id",
                NoticeTitle, NoticeContent, Department, NoticeManages, ManagerId, NoviceView, DateTime.Now.ToString(CultureInfo.CurrentCulture))));
        }

        /// <summary>
        /// 更新发布公告
        /// </summary>
        public TransitInfo Up(int Id, string NoticeTitle, string NoticeContent, string Department, string NoticeManages, string ManagerId, string NoviceView)
        {
            // Id binds as @p0 for the WHERE; attachment and addtime keep their values.
            return SqlHelper.Run("LSNoticeDAO.cs Up",
                "UPDATE ls_notice SET title = @p1, content = @p2, department = @p3, noticemanages = @p4, managerid = @p5, noviceview = @p6 " +
                "WHERE id = @p0", Id, NoticeTitle, NoticeContent, Department, NoticeManages, ManagerId, NoviceView);
        }

        /// <summary>
        /// 更新上传的公告附件
        /// </summary>
        public TransitInfo Up(string Id, string Att)
        {
            return SqlHelper.Run("LSNoticeDAO.cs Up", "UPDATE ls_notice SET attachment = @p1 WHERE id = @p0", Id, Att);
        }

        /// <summary>
        /// 删除公告信息
        /// </summary>
        public TransitInfo DelNotice(string Id)
        {
            return SqlHelper.Run("LSNoticeDAO.cs DelNotice", "DELETE FROM ls_notice WHERE id = @p0", Id);
        }
    }
}
