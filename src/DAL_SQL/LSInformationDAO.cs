/*
 * Reads and updates the site settings in ls_information, treated as one row: reads take the lowest
 * id and updates change every row. Number, Text and Ic each read one column with a logged
 * fallback. UpIc encodes IP addresses as comparable integers, and DataBack copies the whole
 * database with VACUUM INTO.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LS.DAL;
using LS.Model;
using Microsoft.Data.Sqlite;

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

        /// <summary>
        /// 密码强度
        /// </summary>
        public int PasswordStrength()
        {
            return Number("PasswordStrength", "psdgrade");
        }

        private static int Number(string Method, string Column)
        {
            // Convert.ToInt32 gives 0 when there is no row (null). A NULL value (DBNull) throws
            // instead, is logged, and also yields 0.
            return SqlHelper.Get("LSInformationDAO.cs " + Method, 0,
                () => Convert.ToInt32(SqlHelper.Scalar("SELECT " + Column + " FROM ls_information ORDER BY id LIMIT 1")));
        }

        /// <summary>
        /// 获取站点最后更新时间
        /// </summary>
        public string SelectUpdateTime()
        {
            return Text("SelectUpdateTime", "updatetime");
        }

        /// <summary>
        /// 获取站点根目录
        /// </summary>
        public string SelectDirectory()
        {
            return Text("SelectDirectory", "directory");
        }

        /// <summary>
        /// 获取模板风格备用
        /// </summary>
        public string GetDefaultStyle()
        {
            return Text("GetDefaultStyle", "defaultstyle");
        }

        //失败为空串
        private static string Text(string Method, string Column)
        {
            // Column is placed into the SQL text, so only the fixed names passed above belong
            // here.
            return SqlHelper.Get("LSInformationDAO.cs " + Method, string.Empty,
                () => Convert.ToString(SqlHelper.Scalar("SELECT " + Column + " FROM ls_information ORDER BY id LIMIT 1")));
        }

        /// <summary>
        /// 页面显示基本设置
        /// </summary>
        public DataSetInfo SelectInformation()
        {
            return SqlHelper.Select("LSInformationDAO.cs SelectInformation", "SELECT * FROM ls_information ORDER BY id LIMIT 1");
        }

        /// <summary>
        /// 目录更新时间
        /// </summary>
        public TransitInfo UdateTime()
        {
            // There is no WHERE clause, so every row gets the new time.
            return SqlHelper.Run("LSInformationDAO.cs UdateTime", "UPDATE ls_information SET updatetime = @p0",
                DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 更新基本信息；PasswordTest 为密码验证次数
        /// </summary>
        public TransitInfo Up(string Department, string Tel, string Email, string Beian,
            string PasswordTest, string StaffLoginNum, string ManagerLoginNum, string YanzhengView,
            string DefaultStyleW, string IPStar, string IPEnd, string PsdGrade)
        {
            // Values bind in argument order to @p0 through @p11, so PasswordTest lands in
            // logerrnum and DefaultStyleW in defaultstyle. Text values in INTEGER columns are
            // converted by SQLite's column affinity.
            return SqlHelper.Run("LSInformationDAO.cs Up",
                "UPDATE ls_information SET department = @p0, tel = @p1, email = @p2, beian = @p3, logerrnum = @p4, " +
                "stafflognum = @p5, managerlognum = @p6, yanzhengview = @p7, defaultstyle = @p8, ipstar = @p9, ipend = @p10, psdgrade = @p11",
                Department, Tel, Email, Beian, PasswordTest, StaffLoginNum, ManagerLoginNum, YanzhengView, DefaultStyleW, IPStar, IPEnd, PsdGrade);
        }

        /// <summary>
        /// 更新附属单位IP段：IcStar、IcEnd 为 a.b.c.d，按 a·10⁹+b·10⁶+c·10³+d 存储
        /// </summary>
        public TransitInfo UpIc(string IcStar, string IcEnd)
        {
            try
            {
                // Ip runs while the arguments are built, before Run is entered, so a malformed
                // address throws here. The outer catch logs it and returns it the same way Run
                // would.
                return SqlHelper.Run("LSInformationDAO.cs UpIc", "UPDATE ls_information SET icstar = @p0, icend = @p1", Ip(IcStar), Ip(IcEnd));
            }
            catch (Exception ex)
            {
                return new TransitInfo { StrException = SqlHelper.Log("LSInformationDAO.cs UpIc", ex) };
            }
        }

        private static long Ip(string Ip)
        {
            var str = Ip.Split('.');
            if (str.Length != 4) throw new FormatException("IP 地址格式不正确：" + Ip);
            return str.Aggregate(0L, (ip, part) => ip * 1000 + byte.Parse(part, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 附属单位IP段起点；未设置或失败时为 long.MaxValue，不含任何地址
        /// </summary>
        public long IcClientStar()
        {
            return Ic("IcClientStar", "icstar", long.MaxValue);
        }

        /// <summary>
        /// 附属单位IP段终点；未设置或失败时为 -1
        /// </summary>
        public long IcClientEnd()
        {
            // With both fallbacks, the start exceeds the end, so a test start ≤ x ≤ end holds for
            // no address.
            return Ic("IcClientEnd", "icend", -1);
        }

        private static long Ic(string Method, string Column, long Fail)
        {
            var value = Text(Method, Column);
            // An empty value gives Fail without a second log; this covers no row, NULL, the ''
            // default, and any read error already logged by Text. Text that is not a number is
            // logged and also gives Fail.
            return value == string.Empty ? Fail : SqlHelper.Get("LSInformationDAO.cs " + Method, Fail, () => Convert.ToInt64(value, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// 数据库名：数据库文件名，失败为空串
        /// </summary>
        public string GetDataName()
        {
            // The name comes from the cached connection string and is the full file name,
            // including its extension.
            return SqlHelper.Get("LSInformationDAO.cs GetDataName", string.Empty,
                () => Path.GetFileName(new SqliteConnectionStringBuilder(SqlHelper.ConnString).DataSource));
        }

        /// <summary>
        /// 数据库备份：将当前数据库完整复制到 Path（备份文件的完整路径，须尚不存在），成功为 "OK"，失败为异常信息
        /// </summary>
        public string DataBack(string Name, string Path)
        {
            // The path binds as a parameter, and a null StrException from Run becomes "OK".
            return SqlHelper.Run("LSInformationDAO.cs DataBack", "VACUUM INTO @p0", Path).StrException ?? "OK";
        }
    }
}
