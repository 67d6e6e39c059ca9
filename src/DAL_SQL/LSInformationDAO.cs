using System;
using LS.DAL;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 常规设置 ls_information（一行）
    /// </summary>
    public class LSInformationDAO
    {
        /// <summary>
        /// 获取常规设置密码验证次数的配置
        /// </summary>
        public int LogNum()
        {
            return Number("LogNum", "logerrnum");
        }

        /// <summary>
        /// 获取常规设置管理员登录日志保存数量
        /// </summary>
        public int ManagerLogNum()
        {
            return Number("ManagerLogNum", "managerlognum");
        }

        /// <summary>
        /// 获取常规设置人员日志保存数量
        /// </summary>
        public int StaffLogNum()
        {
            return Number("StaffLogNum", "stafflognum");
        }

        private static int Number(string Method, string Column)
        {
            try
            {
                return Convert.ToInt32(SqlHelper.Scalar("SELECT " + Column + " FROM ls_information ORDER BY id LIMIT 1"));
            }
            catch (Exception ex)
            {
                SqlHelper.Log("LSInformationDAO.cs " + Method, ex);
                return 0;
            }
        }
    }
}
