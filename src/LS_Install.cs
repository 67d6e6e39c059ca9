/*
 * Rebuilds the application's database tables one by one and sets the password of the "admin"
 * manager account. Each createTable_ method runs the same steps. It looks the table name up with
 * publicDAO.selectTable, drops the table with installDAO.delTable when that lookup reports rows,
 * and calls the matching installDAO create method. For information, managers, managerrank,
 * department, post, email and sms it then inserts seed rows with the matching ins_ method. Every
 * step returns a Model.transitinfo, and an nException above zero ends the sequence and is returned
 * at once. createTabel_LS chains all fourteen builders in a fixed order, and managerset updates or
 * inserts the "admin" login.
 */
using System;
namespace GARTATRO.BLL
{
    public class LS_Install
    {
        /// <summary>
        /// Does the drop, create, seed and connection-test work; an nException above zero in any
        /// result it returns is treated here as failure.
        /// </summary>
        private DAL_SQL.ls_install installDAO = new DAL_SQL.ls_install();
        /// <summary>
        /// Holds the latest step result; each public method assigns it and returns it, and
        /// managerset writes into whatever object it currently holds before reassigning it.
        /// </summary>
        private Model.transitinfo trinfo = new Model.transitinfo();
        /// <summary>
        /// Used only by managerset to find, update or insert the "admin" manager.
        /// </summary>
        private DAL_SQL.ls_managersDAO managersDAO = new DAL_SQL.ls_managersDAO();
        /// <summary>
        /// Receives the "admin" lookup in managerset.
        /// </summary>
        private Model.datasetinfo dsinfo = new Model.datasetinfo();
        /// <summary>
        /// Used only for the selectTable lookup that decides whether a table is dropped before it
        /// is created again.
        /// </summary>
        private DAL_SQL.ls_publicclass publicDAO = new DAL_SQL.ls_publicclass();
        /// <summary>
        /// Drops and recreates ls_information, then seeds it with ins_information. The seed runs
        /// only when creation reports no failure, and the seed's own result is returned unchanged.
        /// </summary>
        public Model.transitinfo createTable_information()
        {
            string tableName = "ls_information";
            trinfo = new Model.transitinfo();
            trinfo.nException = -1;
            // The lookup's result replaces trinfo entirely. A failure here returns before anything
            // is dropped or created.
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                // rowsnum above zero from the lookup is the only condition for dropping. With 0
                // rows the drop is skipped and creation runs at once.
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                // Creation runs only after a successful drop or a skipped one, so a failed drop
                // leaves the old table and returns the delTable result.
                trinfo = this.installDAO.createTable_information();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_information();
                    return trinfo;
                }
            }
        }
        /// <summary>
        /// Same drop-then-create steps for ls_notice, with no seed step. The create result is
        /// returned as is, whether it failed or not.
        /// </summary>
        public Model.transitinfo createTable_notice()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_notice";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_notice();
                return trinfo;
            }
        }

        /// <summary>
        /// Drops and recreates ls_guestbook; nothing is inserted afterwards, so the table starts
        /// empty.
        /// </summary>
        public Model.transitinfo createTable_guestbook()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_guestbook";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_guestbook();
                return trinfo;
            }
        }

        /// <summary>
        /// Drops and recreates ls_staff without seeding. Failures from the lookup, the drop or the
        /// create are returned at the step where they happen.
        /// </summary>
        public Model.transitinfo createTable_staff()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_staff";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_staff();
                return trinfo;
            }
        }

        /// <summary>
        /// strPassword is used only in the last step. It is passed unchanged to ins_managers once
        /// ls_managers has been created, so an earlier failure returns without using it.
        /// </summary>
        public Model.transitinfo createTable_managers(string strPassword)
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_managers";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_managers();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_managers(strPassword);
                    return trinfo;
                }
            }
        }

        /// <summary>
        /// Drops, recreates and then seeds ls_managerrank through ins_managerrank. The seed is
        /// skipped if creation reports nException above zero.
        /// </summary>
        public Model.transitinfo createTable_managerrank()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_managerrank";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_managerrank();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_managerrank();
                    return trinfo;
                }
            }
        }

        /// <summary>
        /// Drops, recreates and seeds ls_department. The returned value is the ins_department
        /// result when creation succeeds, or the create result otherwise.
        /// </summary>
        public Model.transitinfo createTable_department()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_department";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_department();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_department();
                    return trinfo;
                }
            }
        }

        /// <summary>
        /// Drops, recreates and seeds ls_post with ins_post, in the same order as the other seeded
        /// tables.
        /// </summary>
        public Model.transitinfo createTable_post()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_post";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_post();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_post();
                    return trinfo;
                }
            }
        }

        /// <summary>
        /// Drops and recreates ls_permission with no seed rows.
        /// </summary>
        public Model.transitinfo createTable_permission()
        {
            trinfo = new Model.transitinfo();

            string tableName = "ls_permission";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_permission();
                return trinfo;
            }
        }

        /// <summary>
        /// Drops and recreates ls_stafflog; the table is left empty.
        /// </summary>
        public Model.transitinfo createTable_stafflog()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_stafflog";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_stafflog();
                return trinfo;
            }
        }
        /// <summary>
        /// Drops and recreates ls_managerlog with no seed step. createTabel_LS calls it last, so
        /// its result is that method's final return value.
        /// </summary>
        public Model.transitinfo createTable_managerlog()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_managerlog";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_managerlog();
                return trinfo;
            }
        }
        /// <summary>
        /// Drops and recreates ls_exception without seeding. createTabel_LS calls it first, before
        /// any other table is touched.
        /// </summary>
        public Model.transitinfo createTable_exception()
        {
            trinfo = new Model.transitinfo();
            string tableName = "ls_exception";
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_exception();
                return trinfo;
            }
        }

        /// <summary>
        /// Drops, recreates and seeds ls_email with ins_email, returning the seed result when
        /// creation succeeds.
        /// </summary>
        public Model.transitinfo createTable_email()
        {
            string tableName = "ls_email";
            trinfo = new Model.transitinfo();
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_email();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_email();
                    return trinfo;
                }
            }
        }

        /// <summary>
        /// Drops, recreates and seeds ls_sms with ins_sms. A failed create returns before the seed
        /// is attempted.
        /// </summary>
        public Model.transitinfo createTable_sms()
        {
            string tableName = "ls_sms";
            trinfo = new Model.transitinfo();
            trinfo.nException = -1;
            trinfo = publicDAO.selectTable(tableName);
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                if (trinfo.rowsnum > 0)
                {
                    trinfo = this.installDAO.delTable(tableName);
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                }
                trinfo = this.installDAO.createTable_sms();
                if (trinfo.nException > 0)
                {
                    return trinfo;
                }
                else
                {
                    trinfo = this.installDAO.ins_sms();
                    return trinfo;
                }
            }
        }
        /// <summary>
        /// Runs the builders in this order: exception, information, notice, guestbook, staff,
        /// managers, managerrank, department, post, permission, stafflog, email, sms, managerlog.
        /// It stops at the first result with nException above zero and returns that result; on full
        /// success the managerlog result is returned. A stop partway leaves the earlier tables
        /// rebuilt and the later ones not called at all. strPassword reaches only
        /// createTable_managers.
        /// </summary>
        public Model.transitinfo createTabel_LS(string strPassword)
        {
            trinfo = createTable_exception();
            if (trinfo.nException > 0)
            {
                return trinfo;
            }
            else
            {
                trinfo = createTable_information();
                if (trinfo.nException > 0)
                {
                    // A failure from the information step is reported as 1, whatever code that
                    // step returned. The other steps pass their own results through.
                    trinfo.nException = 1;
                    return trinfo;
                }
                else
                {
                    trinfo = createTable_notice();
                    if (trinfo.nException > 0)
                    {
                        return trinfo;
                    }
                    else
                    {
                        trinfo = createTable_guestbook();
                        if (trinfo.nException > 0)
                        {
                            return trinfo;
                        }
                        else
                        {
                            trinfo = createTable_staff();
                            if (trinfo.nException > 0)
                            {
                                return trinfo;
                            }
                            else
                            {
                                trinfo = createTable_managers(strPassword);
                                if (trinfo.nException > 0)
                                {
                                    return trinfo;
                                }
                                else
                                {
                                    trinfo = createTable_managerrank();
                                    if (trinfo.nException > 0)
                                    {
                                        return trinfo;
                                    }
                                    else
                                    {
                                        trinfo = createTable_department();
                                        if (trinfo.nException > 0)
                                        {
                                            return trinfo;
                                        }
                                        else
                                        {
                                            trinfo = createTable_post();
                                            if (trinfo.nException > 0)
                                            {
                                                return trinfo;
                                            }
                                            else
                                            {
                                                trinfo = createTable_permission();
                                                if (trinfo.nException > 0)
                                                {
                                                    return trinfo;
                                                }
                                                else
                                                {
                                                    trinfo = createTable_stafflog();
                                                    if (trinfo.nException > 0)
                                                    {
                                                        return trinfo;
                                                    }
                                                    else
                                                    {
                                                        trinfo = createTable_email();
                                                        if (trinfo.nException > 0)
                                                        {
                                                            return trinfo;
                                                        }
                                                        else
                                                        {
                                                            trinfo = createTable_sms();
                                                            if (trinfo.nException > 0)
                                                            {
                                                                return trinfo;
                                                            }
                                                            else
                                                            {
                                                                trinfo = createTable_managerlog();
                                                                return trinfo;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands back installDAO.testConn's result and also stores it in trinfo.
        /// </summary>
        public Model.transitinfo testConn()
        {
            trinfo = this.installDAO.testConn();
            return trinfo;
        }

        /// <summary>
        /// Sets the password of the login "admin". If selectmanager_loginname finds a row, its id
        /// column is parsed and updatemanager is called with that id. Otherwise insmanager creates
        /// the account with fixed name, id, rank and status values.
        /// </summary>
        public Model.transitinfo managerset(string strPassword)
        {
            // This writes into the object trinfo currently holds, which may be a result handed
            // back by an earlier call on this instance.
            trinfo.nException = 0;
            dsinfo = managersDAO.selectmanager_loginname("admin");
            if (dsinfo.nException > 0)
            {
                // A lookup failure is reported as 1, not as the lookup's own code.
                trinfo.nException = 1;
                return trinfo;
            }
            else
            {
                // Only the first matching row is used when several rows have this login name.
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    int id = 0;
                    try
                    {
                        // The id goes through ToString and Convert.ToInt32. An empty or
                        // non-numeric value throws, is caught below and is reported as nException
                        // 1 with the account left unchanged.
                        id = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[0]["id"].ToString());
                    }
                    catch
                    {
                        trinfo.nException = 1;
                        return trinfo;
                    }
                    trinfo = this.managersDAO.updatemanager(id, strPassword);
                }
                else
                {
                    // No row matched, so the account is created with "管理员" as name, "1234567890"
                    // as id, " 超级管理员" as rank (with its leading space) and "正常" as status.
                    trinfo = this.managersDAO.insmanager("admin", strPassword, "管理员", "1234567890", " 超级管理员", "正常");
                }
                return trinfo;
            }
        }
    }
}
