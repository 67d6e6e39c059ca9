/*
 * Keeps the permission table's department and post lists in step with the department and post
 * tables, then serves permission rows. postPrivileges runs a two-way comparison on names: it
 * inserts names missing from the permission table and deletes ones no longer in the source table.
 * Departments are synced first, then posts. Any DAO result with nException above zero stops the
 * sync at once and returns that code, and changes already made stay in place. selectXiangmu runs
 * this sync first when the given post has no permission configuration yet.
 */
namespace GARTATRO.BLL
{
    /// <summary>
    /// 授权相关
    /// </summary>
    public class LS_Permission
    {
        /// <summary>
        /// Each public method in this class reads or writes the permission table through this
        /// object.
        /// </summary>
        private LS.DAL_SQL.ls_permissionDAO permissionDAO = new LS.DAL_SQL.ls_permissionDAO();

        //数据集，提示相关变量
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        //引用
        LS_Departmentandpost departmentBLL = new LS_Departmentandpost();
        //事务，提示相关变量
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Only selectXiangmu uses this, to check whether permission rows already exist for a post.
        /// </summary>
        LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();


        /// <summary>
        /// 职位权限
        /// </summary>
        /// <returns>执行结果。</returns>
        public LS.Model.datasetinfo postPrivileges()
        {
            // A fresh result object for each call, so an error code set by an earlier call does
            // not carry over into this sync.
            dsinfo = new LS.Model.datasetinfo();

            //赋值     //当与用户表中出现不一致的职位、部门名时，需增加，或删除
            LS.Model.datasetinfo dtempt;
            LS.Model.datasetinfo dempt;

            //循环，对部门
            dtempt = permissionDAO.selectDepartment();
            // dtempt holds the permission table's department names and dempt the department
            // table's. Both are compared on column 0 of their first table, as strings.
            dempt = departmentBLL.selectdepartment();
            //判断部门表中，出现了权限表中没有的部门信息
            for (int i = 0; i < dempt.ds.Tables[0].Rows.Count; i++)
            {
                //设置标志，确认对方数据集中是不是存在本节数据，j从0开始
                bool iscorrespond = false;
                // A linear search of the other list that stops at the first match, so duplicates
                // on either side count as one match. Example: departments {A, B} against
                // permission rows {B, C} inserts A here, and the next loop deletes C.
                for (int j = 0; j < dtempt.ds.Tables[0].Rows.Count; j++)
                {
                    if (dempt.ds.Tables[0].Rows[i][0].ToString() == dtempt.ds.Tables[0].Rows[j][0].ToString())
                    {
                        iscorrespond = true;
                        break;
                    }
                }

                //如果在权限列表中没有找到相应的部门，需增加
                if (!iscorrespond)
                {
                    // If an insert fails the method returns at once with that code, and rows
                    // already inserted or deleted stay changed.
                    trinfo = permissionDAO.insDepartment(dempt.ds.Tables[0].Rows[i][0].ToString());
                    //捕获错误
                    if (trinfo.nException > 0)
                    {
                        dsinfo.nException = trinfo.nException;
                        return dsinfo;
                    }
                }
            }
            //判断权限表中，出现了部门表中没有的部门信息
            for (int i = 0; i < dtempt.ds.Tables[0].Rows.Count; i++)
            {
                //设置标志，确认对方数据集中是不是存在本节数据，j从0开始
                bool iscorrespond = false;
                for (int j = 0; j < dempt.ds.Tables[0].Rows.Count; j++)
                {
                    if (dtempt.ds.Tables[0].Rows[i][0].ToString() == dempt.ds.Tables[0].Rows[j][0].ToString())
                    {
                        iscorrespond = true;
                        break;
                    }
                }
                //如果在部门表中没有找到相应的部门，需删除
                if (!iscorrespond)
                {
                    trinfo = permissionDAO.delDepartment(dtempt.ds.Tables[0].Rows[i][0].ToString());
                    //捕获错误
                    if (trinfo.nException > 0)
                    {
                        dsinfo.nException = trinfo.nException;
                        return dsinfo;
                    }
                }
            }

            //循环，对职位           
            dtempt = permissionDAO.selectPost();
            // The same two-way sync is repeated for posts, with a special case for 员工.
            dempt = departmentBLL.selectpost();
            //判断职位表中，出现了权限表中没有的职位信息
            for (int i = 0; i < dempt.ds.Tables[0].Rows.Count; i++)
            {
                // 员工 is never inserted into the permission table from the post list.
                if (dempt.ds.Tables[0].Rows[i][0].ToString() != "员工")     //职位表中非员工时，才考虑，因为是初始值
                {
                    //设置标志，确认对方数据集中是不是存在本节数据，j从0开始
                    bool iscorrespond = false;
                    for (int j = 0; j < dtempt.ds.Tables[0].Rows.Count; j++)
                    {
                        if (dempt.ds.Tables[0].Rows[i][0].ToString() == dtempt.ds.Tables[0].Rows[j][0].ToString())
                        {
                            iscorrespond = true;
                            break;
                        }
                    }

                    //如果在权限列表中没有找到相应的职位，需增加
                    if (!iscorrespond)
                    {
                        trinfo = permissionDAO.insPost(dempt.ds.Tables[0].Rows[i][0].ToString());
                        //捕获错误
                        if (trinfo.nException > 0)
                        {
                            dsinfo.nException = trinfo.nException;
                            return dsinfo;
                        }
                    }
                }
            }
            //判断权限表中，出现了职位表中没有的职位信息
            for (int i = 0; i < dtempt.ds.Tables[0].Rows.Count; i++)
            {
                // Any permission row named 员工 takes the else branch below and is deleted, whether
                // or not the post table has it.
                if (dtempt.ds.Tables[0].Rows[i][0].ToString() != "员工")     //职位表中非“员工”时，才考虑，因为是初始值
                {
                    //设置标志，确认对方数据集中是不是存在本节数据，j从0开始
                    bool iscorrespond = false;
                    for (int j = 0; j < dempt.ds.Tables[0].Rows.Count; j++)
                    {
                        if (dtempt.ds.Tables[0].Rows[i][0].ToString() == dempt.ds.Tables[0].Rows[j][0].ToString())
                        {
                            iscorrespond = true;
                            break;
                        }
                    }

                    //如果在职位表中没有找到相应的职位，需删除
                    if (!iscorrespond)
                    {
                        trinfo = permissionDAO.delPost(dtempt.ds.Tables[0].Rows[i][0].ToString());
                        //捕获错误
                        if (trinfo.nException > 0)
                        {
                            dsinfo.nException = trinfo.nException;
                            return dsinfo;
                        }
                    }
                }
                else
                {
                    // Deletes the 员工 row found in the permission table. An error aborts the sync,
                    // the same as the other deletes.
                    trinfo = permissionDAO.delPost(dtempt.ds.Tables[0].Rows[i][0].ToString());
                    //捕获错误
                    if (trinfo.nException > 0)
                    {
                        dsinfo.nException = trinfo.nException;
                        return dsinfo;
                    }
                }
            }

            //执行后，需查询相关权限数据，再返回

            dsinfo = permissionDAO.selectXiangmu();
            // Only the final selectXiangmu result is returned, so on success the caller sees that
            // query's nException, not a sync code.
            return dsinfo;
        }

        /// <summary>
        /// 授权相关
        /// </summary>
        /// <param name="strPost">职位</param>
        /// <param name="strDepartment">部门</param>
        /// <param name="strPrivileges">授权</param>
        /// <returns>执行结果。</returns>
        public LS.Model.transitinfo updataPrivileges(string strPost, string strDepartment, string strPrivileges)
        {
            // A straight pass-through. The DAO's result, including nException, is returned
            // unchanged.
            trinfo = permissionDAO.updataPrivileges(strPost, strDepartment, strPrivileges);
            return trinfo;
        }

        /// <summary>
        /// 查询，根据岗位查询权限
        /// </summary>
        /// <param name="strPost">岗位名称</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectXiangmu(string strPost)
        {
            //查看数据库中是否有权限配置
            trinfo = publicclassDAO.selectproject("ls_permission", strPost);
            // A lookup failure is reported as code 1, not as the DAO's own code.
            if (trinfo.nException > 0)
            {
                dsinfo.nException = 1;
                return dsinfo;
            }

            //没有则建立默认权限
            if (trinfo.columnscount < 1)
            {
                // Rebuilding runs the full sync, which adds permission rows for every department
                // and post, not only strPost. A sync error is returned as is.
                LS.Model.datasetinfo dempt = postPrivileges();
                if (dempt.nException > 0)
                {
                    return dempt;
                }
            }

            dsinfo = permissionDAO.selectXiangmu(strPost);
            return dsinfo;
        }
        /// <summary>
        /// 查询，授权的各个部门
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectDepartment()
        {
            dsinfo = permissionDAO.selectDepartment();
            return dsinfo;
        }
        /// <summary>
        /// 查询，授权的各个岗位
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectPost()
        {
            dsinfo = permissionDAO.selectPost();
            return dsinfo;
        }
    }
}
