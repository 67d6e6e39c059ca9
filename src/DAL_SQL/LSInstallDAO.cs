/*
 * Creates the schema and default rows of a new database. Create wraps each column list in CREATE
 * TABLE with an autoincrement id first, and every method reports through SqlHelper.Run. Failures
 * such as an already existing table therefore come back in StrException instead of throwing.
 * DATETIME columns are parsed into DateTime by SqlHelper.Query, while TEXT time columns come back
 * as strings. The insert methods need their tables to exist first, and nothing stops them from
 * running twice.
 */
using System;
using System.Globalization;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 安装：建表与默认数据。每张表以自增的 id 为主键。
    /// </summary>
    public class LSInstallDAO
    {
        /// <summary>
        /// There is no IF NOT EXISTS, so a second call fails with an error in StrException and
        /// leaves the existing table as it is. AUTOINCREMENT keeps ids of deleted rows from being
        /// reused, so ORDER BY id follows insertion order. Columns is used as raw SQL text.
        /// </summary>
        private static TransitInfo Create(string Method, string Table, string Columns)
        {
            return SqlHelper.Run("LSInstallDAO.cs " + Method,
                "CREATE TABLE " + Table + " (id INTEGER PRIMARY KEY AUTOINCREMENT, " + Columns + ")");
        }

        //异常日志
        public TransitInfo CreateTableException()
        {
            // addtime is DATETIME, so the current-culture text written by InsException is read
            // back as DateTime.
            return Create("CreateTableException", "ls_exception", "source TEXT, message TEXT, addtime DATETIME");
        }

        //常规设置：logerrnum 密码验证次数，stafflognum/managerlognum 日志保存数量，icstar/icend 附属单位IP段
        public TransitInfo CreateTableInformation()
        {
            // Column defaults fill whatever an insert leaves out. InsInformation names only three
            // columns, so logerrnum starts at 5, both log counts at 100 and psdgrade at 1. icstar
            // and icend default to '', which LSInformationDAO treats as unset. updatetime is TEXT
            // and reads back as a string.
            return Create("CreateTableInformation", "ls_information",
                "department TEXT DEFAULT '', tel TEXT DEFAULT '', email TEXT DEFAULT '', beian TEXT DEFAULT '', " +
                "logerrnum INTEGER DEFAULT 5, stafflognum INTEGER DEFAULT 100, managerlognum INTEGER DEFAULT 100, " +
                "yanzhengview TEXT DEFAULT '', defaultstyle TEXT DEFAULT '', ipstar TEXT DEFAULT '', ipend TEXT DEFAULT '', " +
                "psdgrade INTEGER DEFAULT 1, icstar TEXT DEFAULT '', icend TEXT DEFAULT '', updatetime TEXT DEFAULT '', directory TEXT DEFAULT ''");
        }

        //公告
        public TransitInfo CreateTableNotice()
        {
            // addtime is DATETIME, and attachment is the only column with a default.
            return Create("CreateTableNotice", "ls_notice",
                "title TEXT, content TEXT, department TEXT, noticemanages TEXT, managerid TEXT, noviceview TEXT, " +
                "attachment TEXT DEFAULT '', addtime DATETIME");
        }

        //留言板
        public TransitInfo CreateTableGuestBook()
        {
            // replytime has no default and stays NULL until a reply is written. Query parses only
            // string values, so NULL passes through.
            return Create("CreateTableGuestBook", "ls_guestbook",
                "\"人员编号\" TEXT, name TEXT, department TEXT, content TEXT, addtime DATETIME, " +
                "reply TEXT DEFAULT '', managename TEXT DEFAULT '', manageid TEXT DEFAULT '', replytime DATETIME");
        }

        //人员：列名与导入表格的列名一致
        public TransitInfo CreateTableStaff()
        {
            // Only the staff-number column is NOT NULL and all others have defaults, so an insert
            // naming just that column still yields a complete row.
            return Create("CreateTableStaff", "ls_staff",
                "\"人员编号\" TEXT NOT NULL, \"登录名\" TEXT DEFAULT '', \"密码\" TEXT DEFAULT '', \"智能卡\" TEXT DEFAULT '', " +
                "\"姓名\" TEXT DEFAULT '', \"所属机构\" TEXT DEFAULT '', \"岗位\" TEXT DEFAULT '无', \"电话\" TEXT DEFAULT '', " +
                "\"邮箱\" TEXT DEFAULT '', \"帐号状态\" TEXT DEFAULT '正常', \"在职状态\" TEXT DEFAULT '在职', \"权限\" TEXT DEFAULT '', " +
                "unionid TEXT DEFAULT '', openid TEXT DEFAULT '', wxopenid TEXT DEFAULT '', \"重设密码\" TEXT DEFAULT '', " +
                "\"可查看部门\" TEXT DEFAULT ''");
        }

        //管理员
        public TransitInfo CreateTableManagers()
        {
            // The login name is required, but nothing makes it unique, so duplicate login names
            // can be inserted.
            return Create("CreateTableManagers", "ls_managers",
                "managersloginname TEXT NOT NULL, managerspwd TEXT, managersname TEXT, shenfenzheng TEXT, rank TEXT, zhuangtai TEXT");
        }

        //机构
        public TransitInfo CreateTableDepartment()
        {
            return Create("CreateTableDepartment", "ls_department", "department TEXT NOT NULL");
        }

        //职务
        public TransitInfo CreateTablePost()
        {
            return Create("CreateTablePost", "ls_post", "post TEXT NOT NULL");
        }

        //审核人权限
        public TransitInfo CreateTablePermission()
        {
            return Create("CreateTablePermission", "ls_permission", "staffid TEXT, staffname TEXT, role TEXT, department TEXT");
        }

        //人员日志
        public TransitInfo CreateTableStaffLog()
        {
            // The login time column is DATETIME and comes back as DateTime.
            return Create("CreateTableStaffLog", "ls_stafflog",
                "\"人员编号\" TEXT, \"登录方式\" TEXT, \"姓名\" TEXT, \"登录时间\" DATETIME, \"登录IP\" TEXT, \"密码验证\" TEXT");
        }

        //事件
        public TransitInfo CreateTableEvent()
        {
            // addtime here is TEXT, unlike the other tables, so it is read back as a string.
            return Create("CreateTableEvent", "ls_event", "title TEXT, content TEXT, addtime TEXT");
        }

        //事件处理人
        public TransitInfo CreateTableEventM()
        {
            return Create("CreateTableEventM", "ls_event_m", "eventid INTEGER, managerid TEXT");
        }

        //忘记密码
        public TransitInfo CreateTableForget()
        {
            return Create("CreateTableForget", "ls_forget", "\"人员编号\" TEXT, forgetkey TEXT, forgettime TEXT");
        }

        //邮箱设置
        public TransitInfo CreateTableEmail()
        {
            // All columns are TEXT, including the SMTP port, which InsEmail sets to '25'.
            return Create("CreateTableEmail", "ls_email",
                "emailname TEXT, username TEXT, passwd TEXT, smtpname TEXT, smtpport TEXT, emailsign TEXT, " +
                "testemail TEXT, testnote TEXT, testtime TEXT");
        }

        //短信账户
        public TransitInfo CreateTableSmsList()
        {
            return Create("CreateTableSmsList", "ls_smslist",
                "userid TEXT, passwd TEXT, status TEXT, channel TEXT, sign TEXT, smsname TEXT");
        }

        //短信模板
        public TransitInfo CreateTableSmsNotice()
        {
            return Create("CreateTableSmsNotice", "ls_smsnotice",
                "modular TEXT, templatecategories TEXT, smsname TEXT, template TEXT, smssign TEXT");
        }

        //IP段
        public TransitInfo CreateTableIpList()
        {
            return Create("CreateTableIpList", "ls_iplist", "ipstar TEXT, ipend TEXT");
        }

        //微信账户
        public TransitInfo CreateTableWechat()
        {
            return Create("CreateTableWechat", "ls_wechat",
                "appid TEXT, appsecret TEXT, openappid TEXT, openappsecret TEXT, domain TEXT, accesstoken TEXT DEFAULT ''");
        }

        //微信模板
        public TransitInfo CreateTableWechatNotice()
        {
            return Create("CreateTableWechatNotice", "ls_wechatnotice", "modular TEXT, templatecategories TEXT, template TEXT");
        }

        //消息类别
        public TransitInfo CreateTableMessageType()
        {
            return Create("CreateTableMessageType", "ls_messagetype", "messagetype TEXT, messageorder INTEGER");
        }

        //系统代码表
        public TransitInfo CreateTableCode()
        {
            return Create("CreateTableCode", "ls_code",
                "codetype TEXT, codewidth INTEGER, fontsize INTEGER, space INTEGER, codeorder INTEGER");
        }

        //管理员登录日志
        public TransitInfo CreateTableManagerLog()
        {
            return Create("CreateTableManagerLog", "ls_managerlog",
                "\"登录名\" TEXT, \"登录时间\" DATETIME, \"登录IP\" TEXT, \"密码验证\" TEXT");
        }

        //管理员权限，以登录名为键
        public TransitInfo CreateTableManagerRank()
        {
            return Create("CreateTableManagerRank", "ls_managerrank", "managersloginname TEXT, rank TEXT");
        }

        //默认常规设置
        public TransitInfo InsInformation()
        {
            // Only defaultstyle, updatetime and directory are named; everything else takes the
            // column defaults. Calling this again adds a second row, which readers ignore because
            // they take the lowest id.
            return SqlHelper.Run("LSInstallDAO.cs InsInformation",
                "INSERT INTO ls_information (defaultstyle, updatetime, directory) VALUES ('default', @p0, '/')",
                DateTime.Now.ToString(CultureInfo.CurrentCulture));
        }

        //默认管理员 admin
        public TransitInfo InsManagers(string Password)
        {
            // The password is stored exactly as passed, so the caller decides its form. The login
            // name is fixed, and a second call adds another admin row.
            return SqlHelper.Run("LSInstallDAO.cs InsManagers",
                "INSERT INTO ls_managers (managersloginname, managerspwd, managersname, shenfenzheng, rank, zhuangtai) " +
                "VALUES ('admin', @p0, '管理员', '1234567890', '超级管理员', '正常')", Password);
        }

        //默认机构
        public TransitInfo InsDepartment()
        {
            return SqlHelper.Run("LSInstallDAO.cs InsDepartment", "INSERT INTO ls_department (department) VALUES ('办公室')");
        }

        //职务
        public TransitInfo InsPost(string Post)
        {
            // No uniqueness is declared, so the same post can be added more than once.
            return SqlHelper.Run("LSInstallDAO.cs InsPost", "INSERT INTO ls_post (post) VALUES (@p0)", Post);
        }

        //默认邮箱设置
        public TransitInfo InsEmail()
        {
            // Inserts the default settings row with empty strings rather than NULL, so Value
            // readers get empty text.
            return SqlHelper.Run("LSInstallDAO.cs InsEmail",
                "INSERT INTO ls_email (emailname, username, passwd, smtpname, smtpport, emailsign, testemail, testnote, testtime) " +
                "VALUES ('', '', '', '', '25', '', '', '这是一封测试邮件。', '')");
        }

        /// <summary>
        /// 测试链接
        /// </summary>
        public TransitInfo TestConn()
        {
            // Exercises the whole path of a real call: reading and decrypting the setting, opening
            // the file and executing the statement. Any failure along that path comes back in
            // StrException.
            return SqlHelper.Run("LSInstallDAO.cs TestConn", "SELECT 1");
        }
    }
}
