using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 人员 ls_staff
    /// </summary>
    public class LSStaffDAO
    {
        /// <summary>
        /// 添加人员
        /// </summary>
        public TransitInfo Ins(string StaffId, string LoginName, string PassWord, string Cardid, string StaffName,
            string Department, string Post, string Tel, string Email, string Zhuangtai, string LoginSelect)
        {
            return SqlHelper.Run("LSStaffDAO.cs Ins",
                "INSERT INTO ls_staff (\"人员编号\", \"登录名\", \"密码\", \"智能卡\", \"姓名\", \"所属机构\", \"岗位\", \"电话\", \"邮箱\", \"帐号状态\", \"在职状态\") " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                StaffId, LoginName, PassWord, Cardid, StaffName, Department, Post, Tel, Email, Zhuangtai, LoginSelect);
        }
    }
}
