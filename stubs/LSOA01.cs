// Stand-in for LSOA01, the vendor's licence component, which is not part of this repository.
// It always refuses: the licence check reports an exception and no component is licensed.
// No key, setting or class makes it pass.
using LS.Model;

namespace LS.DAL_SQL
{
    public class LSOA01
    {
        /// <summary>
        /// 授权检查：始终拒绝
        /// </summary>
        public LSOA01info OA01yrfjkyrddeyg59()
        {
            return new LSOA01info { Exception = 1, StaffNumA = string.Empty };
        }

        /// <summary>
        /// 已授权的组件：无
        /// </summary>
        public string[] ComponentsBL()
        {
            return new string[0];
        }
    }
}
