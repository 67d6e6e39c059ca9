/*
 * Handles staff permissions per role and department, passing queries and deletes to
 * LSPermissionDAO. On insert it adds rules for the special department value 所有. Granting 所有
 * replaces any department-specific grants for that staff and role. While a 所有 grant exists,
 * further single-department grants for the role are refused.
 */
using System.Data;
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSPermission
    {
        private readonly LSStaffDAO LSStaffDAO = new LSStaffDAO();
        private readonly LSPermissionDAO PermissionDAO = new LSPermissionDAO();
        /// <summary>
        /// Returned by Ins; its StrException carries the rejection messages.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();

        /// <summary>
        /// 获取各角色对应的系统用户部门
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Role"></param>
        /// <returns></returns>
        public string[] GetDepartment(string StaffId, string Role)
        {
            return PermissionDAO.GetDepartment(StaffId, Role);

        }


        /// <summary>
        /// 检查是否已经设置审核员
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Role"></param>
        /// <returns></returns>
        public bool ExistStaff(string StaffId, string Role)
        {

            return PermissionDAO.ExistStaff(StaffId, Role);
        }


        /// <summary>
        /// 检查是否已经设置审核员
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public bool ExistStaff(string StaffId, string Role, string Department)
        {

            return PermissionDAO.ExistStaff(StaffId, Role, Department);
        }


        /// <summary>
        /// 查询系统用户部门权限
        /// </summary>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <param name="StaffId"></param>
        /// <returns></returns>
        public DataSetInfo SelectPermission(string Role, string Department, string StaffId)
        {
            return PermissionDAO.SelectPermission(Role, Department, StaffId);
        }


        /// <summary>
        /// 查询审核人权限
        /// </summary>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public DataTable SelectPermission(string Role, string Department)
        {
            return PermissionDAO.SelectPermission(Role, Department);
        }


        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="Staffid"></param>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public TransitInfo Ins(string Staffid, string Role, string Department)
        {

            // An exact match on staff, role and department is refused first with 重复设置.
            if (!PermissionDAO.ExistStaff(Staffid, Role, Department))
            {
                if (string.Equals(Department, "所有", System.StringComparison.Ordinal))
                {
                    // Granting 所有 deletes every existing grant for this staff and role before the
                    // insert, leaving a single 所有 row. The delete result is not checked.
                    PermissionDAO.Del(Staffid, Role);
                }
                else if (PermissionDAO.ExistStaff(Staffid, Role, "所有"))
                {//重复添加
                    // Returns at once with no insert, with the message written into the shared
                    // trinfo.
                    trinfo.StrException = "已经设置“所有”权限";
                    return trinfo;
                }
                // The staff name is looked up through LSStaffDAO.GetStaffName and stored with the
                // grant. If 所有 is already granted for a role, adding a named department fails, and
                // adding 所有 again is caught as a duplicate above.
                trinfo = PermissionDAO.InsPermission(Staffid, LSStaffDAO.GetStaffName(Staffid), Role, Department);
            }
            else
            {//重复添加
                trinfo.StrException = "重复设置";

            }
            return trinfo;
        }


        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public TransitInfo Del(string Id)
        {
            return PermissionDAO.Del(Id);
        }
    }
}
