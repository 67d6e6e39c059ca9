/*
 * Records which departments a staff member may handle for a role in ls_permission, one row per
 * staff, role and department. The SelectPermission overloads filter through InDepartment, which
 * reads the department argument as @p1. A '所有' row matches any department, and an empty or '所有'
 * argument matches every row. The ExistStaff overloads go through Count, whose fallback is 0, so a
 * failed query reads as "not set".
 */
using System;
using System.Data;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 审核人权限 ls_permission：人员（staffid）对某角色（role）可审核的部门（department），
    /// 部门“所有”为全部部门。
    /// </summary>
    public class LSPermissionDAO
    {
        //查询的部门条件：“所有”或空不作限制，某一部门含该部门与“所有”的权限
        private const string InDepartment = "(ifnull(@p1, '') IN ('', '所有') OR department = @p1 OR department = '所有')";

        /// <summary>
        /// 删除权限
        /// </summary>
        public TransitInfo Del(string Id)
        {
            return SqlHelper.Run("LSPermissionDAO.cs Del", "DELETE FROM ls_permission WHERE id = @p0", Id);
        }

        /// <summary>
        /// 删除人员某角色的全部权限
        /// </summary>
        public TransitInfo Del(string StaffId, string Role)
        {
            return SqlHelper.Run("LSPermissionDAO.cs Del", "DELETE FROM ls_permission WHERE staffid = @p0 AND role = @p1", StaffId, Role);
        }

        /// <summary>
        /// 检查是否已经设置审核员
        /// </summary>
        public bool ExistStaff(string StaffId, string Role)
        {
            // True when any department is set for this staff member and role.
            return Count("ExistStaff", "staffid = @p0 AND role = @p1", StaffId, Role) > 0;
        }

        /// <summary>
        /// 检查是否已经设置审核员：部门须与所设的相同（“所有”只与“所有”相同）
        /// </summary>
        public bool ExistStaff(string StaffId, string Role, string Department)
        {
            // Exact match: asking about one department does not match a '所有' row, unlike the
            // InDepartment filter.
            return Count("ExistStaff", "staffid = @p0 AND role = @p1 AND department = @p2", StaffId, Role, Department) > 0;
        }

        /// <summary>
        /// 获取各角色对应的系统用户部门，失败为空数组
        /// </summary>
        public string[] GetDepartment(string StaffId, string Role)
        {
            // One entry per row in id order; the list can include '所有'.
            return SqlHelper.Get("LSPermissionDAO.cs GetDepartment", new string[0], () => SqlHelper.Column(
                "SELECT department FROM ls_permission WHERE staffid = @p0 AND role = @p1 ORDER BY id", StaffId, Role));
        }

        /// <summary>
        /// 添加权限
        /// </summary>
        public TransitInfo InsPermission(string StaffId, string StaffName, string Role, string Department)
        {
            // No duplicate check here; ExistStaff is the matching test.
            return SqlHelper.Run("LSPermissionDAO.cs InsPermission",
                "INSERT INTO ls_permission (staffid, staffname, role, department) VALUES (@p0, @p1, @p2, @p3)",
                StaffId, StaffName, Role, Department);
        }

        /// <summary>
        /// 查询审核人权限：失败为空表
        /// </summary>
        public DataTable SelectPermission(string Role, string Department)
        {
            // With department A, rows for A or '所有' are returned; with null, '' or '所有', every row
            // for the role is returned.
            return SqlHelper.Get("LSPermissionDAO.cs SelectPermission", new DataTable(), () => SqlHelper.Query(
                "SELECT * FROM ls_permission WHERE role = @p0 AND " + InDepartment + " ORDER BY id", Role, Department));
        }

        /// <summary>
        /// 查询系统用户部门权限
        /// </summary>
        public DataSetInfo SelectPermission(string Role, string Department, string StaffId)
        {
            // StaffId binds as @p2 because @p1 is taken by the department in InDepartment.
            return SqlHelper.Select("LSPermissionDAO.cs SelectPermission",
                "SELECT * FROM ls_permission WHERE role = @p0 AND " + InDepartment + " AND staffid = @p2 ORDER BY id", Role, Department, StaffId);
        }

        private static int Count(string Method, string Where, params object[] Args)
        {
            return SqlHelper.Get("LSPermissionDAO.cs " + Method, 0,
                () => Convert.ToInt32(SqlHelper.Scalar("SELECT COUNT(*) FROM ls_permission WHERE " + Where, Args)));
        }
    }
}
