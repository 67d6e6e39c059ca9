using System.Globalization;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 杂项：格式化与解析所用的区域性
    /// </summary>
    public class Mg
    {
        public CultureInfo Cu()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
