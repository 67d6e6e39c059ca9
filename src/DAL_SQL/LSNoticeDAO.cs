using System;
using LS.DAL;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 公告 ls_notice
    /// </summary>
    public class LSNoticeDAO
    {
        /// <summary>
        /// 添加公告，返回新公告的 id，失败为 0
        /// </summary>
        public int InsNotice(string NoticeTitle, string NoticeContent, string Department, string NoticeManages, string ManagerId, string NoviceView)
        {
            try
            {
                return Convert.ToInt32(SqlHelper.Scalar(
                    "INSERT INTO ls_notice (title, content, department, noticemanages, managerid, noviceview, addtime) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) RETURNING id",
                    NoticeTitle, NoticeContent, Department, NoticeManages, ManagerId, NoviceView, DateTime.Now.ToString(new Mg().Cu())));
            }
            catch (Exception ex)
            {
                SqlHelper.Log("LSNoticeDAO.cs InsNotice", ex);
                return 0;
            }
        }
    }
}
