using System;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 留言板 ls_guestbook
    /// </summary>
    public class LSGuestBookDAO
    {
        /// <summary>
        /// 添加留言
        /// </summary>
        public TransitInfo Ins(string StaffId, string Name, string Department, string Neirong)
        {
            return SqlHelper.Run("LSGuestBookDAO.cs Ins",
                "INSERT INTO ls_guestbook (\"人员编号\", name, department, content, addtime) VALUES (@p0, @p1, @p2, @p3, @p4)",
                StaffId, Name, Department, Neirong, DateTime.Now.ToString(new Mg().Cu()));
        }
    }
}
