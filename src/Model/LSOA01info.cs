/*
 * Authorization result: a version, a status where values above zero mean failure, and a staff
 * count.
 */
namespace LS.Model
{
    /// <summary>
    /// 授权信息：版本、检查结果（大于 0 为异常）、授权人员数
    /// </summary>
    public class LSOA01info
    {
        public string Ver { get; set; }

        public int Exception { get; set; }

        public string StaffNumA { get; set; }
    }
}
