/*
 * Sets up the application's database. CreateTableLS drops the known tables, recreates them one at
 * a time and seeds default rows; InsExample adds sample staff, a notice and a guestbook entry;
 * ManagerSet creates or resets the admin account. Each step assigns its TransitInfo to the shared
 * trinfo field, and the methods return at the first step whose StrException is non-null, so a
 * failure leaves the earlier tables or rows in place. TestConn forwards the data access layer's
 * connection test.
 */
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    //安装组件业务逻辑层
    public class LSInstall
    {
        //安装数据访问层接口实例化
        private readonly LSInstallDAO InstallDAO = new LSInstallDAO();
        private TransitInfo trinfo = new TransitInfo();
        private DataSetInfo dsinfo = new DataSetInfo();

        //管理者数据访问层接口实例化
        private readonly LSManagersDAO ManagersDAO = new LSManagersDAO();

        //公告数据访问层接口实例化
        private readonly LSNoticeDAO NoticeDAO = new LSNoticeDAO();
        //人员数据访问层接口实例化
        private readonly LSStaffDAO StaffDAO = new LSStaffDAO();
        //留言板数据访问接口实例化
        private readonly LSGuestBookDAO GuestbookDAO = new LSGuestBookDAO();
        //杂项操作
        private readonly LSPublic LsPublicBLL = new LSPublic();
        //初始化数据库
        #region 创建默认角色和表
        /// <summary>
        /// 创建默认角色和表
        /// </summary>
        /// <param name="Password">管理者密码</param>
        /// <returns>错误提示</returns>
        public TransitInfo CreateTableLS(string Password)
        {
            // These 23 names match the 23 tables created below, so a rerun starts from the same
            // set of tables.
            var deleteTables = new[] { "ls_information", "ls_notice",
                "ls_guestbook", "ls_staff", "ls_managers"
                , "ls_code", "ls_department", "ls_post", "ls_permission", "ls_stafflog", "ls_forget"
                , "ls_managerlog", "ls_exception", "ls_event", "ls_event_m", "ls_iplist", "ls_email"
                , "ls_smslist", "ls_messagetype", "ls_smsnotice", "ls_wechat", "ls_wechatnotice", "ls_managerrank" };
            LsPublicBLL.DelTable(deleteTables);

            // Tables are created in this fixed order, and each result is checked before the next
            // step; a failing step returns its own TransitInfo and no later table is created.
            trinfo = InstallDAO.CreateTableException();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableInformation();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableNotice();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableGuestBook();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableStaff();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableManagers();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableDepartment();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTablePost();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTablePermission();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableStaffLog();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableEvent();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableEventM();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableForget();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableEmail();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableSmsList();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableSmsNotice();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableIpList();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableWechat();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableWechatNotice();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableMessageType();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableCode();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableManagerLog();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }
            trinfo =
                InstallDAO.CreateTableManagerRank();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            // Seeding starts only after all 23 tables exist. It adds the information row, the
            // first manager with Password, a department, and the posts 其他 and 无.
            trinfo = InstallDAO.InsInformation();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            trinfo = InstallDAO.InsManagers(Password);
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            trinfo = InstallDAO.InsDepartment();
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            trinfo = InstallDAO.InsPost("其他");
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            trinfo = InstallDAO.InsPost("无");
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            // The email settings row is seeded last, and its result becomes the method's result,
            // so a result without StrException means every step passed.
            trinfo = InstallDAO.InsEmail();

            return trinfo;
        }
        #endregion

        #region 测试链接
        /// <summary>
        /// 测试链接
        /// </summary>
        /// <returns>错误提示</returns>
        public TransitInfo TestConn()
        {
            trinfo = InstallDAO.TestConn();
            return trinfo;
        }
        #endregion

        //添加样本数据
        #region 添加样本数据
        /// <summary>
        /// 添加样本数据
        /// </summary>
        /// <param name="Password">第一个样本人员的密码</param>
        /// <param name="Password1">第二个样本人员的密码</param>
        /// <returns>错误提示</returns>
        public TransitInfo InsExample(string Password, string Password1)
        {
            // Both sample staff use the department 办公室 and the post 无, and the second one uses
            // Password1; the first one's id 123 is reused below as the guestbook author.
            trinfo = StaffDAO.Ins("123", "",
                Password, "", "张飞", "办公室", "无", "", "", "正常", "在职");
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            trinfo = StaffDAO.Ins("999", "",
                Password1, "", "刘备", "办公室", "无", "", "", "正常", "在职");
            if (trinfo.StrException != null)
            {
                return trinfo;
            }

            // InsNotice gives the new notice's id, 0 when the insert fails.
            if (NoticeDAO.InsNotice("公告：系统开始测试", "这是公告内容。",
                "所有", "管理员", "1234567890", "是"
                ) == 0)
            {
                // The failure is written onto the TransitInfo returned by the second staff insert,
                // because InsNotice returns a number rather than a TransitInfo; both sample staff
                // rows remain.
                trinfo.StrException = "添加样本公告失败。";
                return trinfo;
            }


            // The result of this last insert is returned as the method's result.
            trinfo = GuestbookDAO.Ins("123", "张飞", "办公室", "咨询：我的密码如何更改？");
            return trinfo;
        }
        #endregion
        //管理员账户设置
        #region 管理员账户设置
        /// <summary>
        /// 管理员账户设置
        /// </summary>
        /// <param name="Password">管理者密码</param>
        /// <returns>错误提示</returns>
        public TransitInfo ManagerSet(string Password)
        {
            // A new TransitInfo carries any lookup error, since SelectManagerLoginName returns a
            // DataSetInfo.
            trinfo = new TransitInfo();
            dsinfo = ManagersDAO.SelectManagerLoginName("admin");
            if (dsinfo.StrException != null)
            {
                trinfo.StrException = dsinfo.StrException;
                return trinfo;
            }

            // When an admin login exists, the id from the first matching row is used to update its
            // password; otherwise a new admin is inserted with fixed name, number, rank and status
            // values.
            if (dsinfo.Ds.Tables[0].Rows.Count > 0)
            {
                trinfo = ManagersDAO.UpdateManager(dsinfo.Ds.Tables[0].Rows[0]["id"].ToString(), Password);
            }
            else
            {
                trinfo = ManagersDAO.InsManager("admin", Password
                , "管理员", "1234567890", "超级管理员", "正常");
            }
            return trinfo;
        }
        #endregion
    }
}
