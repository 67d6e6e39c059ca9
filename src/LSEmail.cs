/*
 * Reads, stores and uses the outgoing mail settings kept by the email data access layer.
 * UpdateEmailSet encrypts the password with the key from DecryptPassString before storing it, and
 * both send methods decrypt it with that same key, so the two sides must use one key source.
 * ToEmail and ToTestEmail load the first settings row and refuse to send when any of its leading
 * columns is blank. They then build an SSL SMTP client and a high-priority HTML message from the
 * stored values and turn any failure into a fixed error text.
 */
using LS.DAL_SQL;
using LS.Model;
using System;
using System.Globalization;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace GARTATRO.BLL
{
    //邮件业务逻辑层
    public class LSEmail
    {
        //加密字符串数据访问层接口实例化
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        //邮箱设置数据访问层接口实例化
        private readonly LSEmailDAO EmailDAO = new LSEmailDAO();
        /// <summary>
        /// Each send starts a fresh result; StrException is set on failure.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();

        //邮箱设置
        //邮箱设置查询
        #region 查询邮箱设置
        /// <summary>
        /// 查询邮箱设置
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmailSet()
        {
            return
                EmailDAO.SelectEmailSet();
        }
        #endregion

        #region 获取发送方邮件地址（用于找回密码）
        /// <summary>
        /// 获取发送方邮件地址（用于找回密码）
        /// </summary>
        /// <returns>发送方邮件地址</returns>
        public string GetEmailName()
        {
            return EmailDAO.GetEmailName();
        }
        #endregion

        #region 更新邮件设置
        /// <summary>
        /// 更新邮件设置
        /// </summary>
        /// <param name="EmailName">发送方邮箱地址</param>
        /// <param name="UserName">发送方邮箱帐户</param>
        /// <param name="Passwd">发送方邮箱密码</param>
        /// <param name="SmtpName">发送方SMTP</param>
        /// <param name="SmtpPort">发送方端口</param>
        /// <param name="EmailSign">邮件签名</param>
        /// <param name="TestEmail">测试邮箱地址</param>
        /// <param name="TestNote">测试邮件内容</param>
        /// <param name="TestTime">测试时间</param>
        /// <returns></returns>
        public TransitInfo UpdateEmailSet(string EmailName, string UserName, string Passwd, string SmtpName,
            string SmtpPort, string EmailSign, string TestEmail, string TestNote, string TestTime)
        {
            // Only the encrypted text reaches UpdateEmailSet; the plain password is not passed on.
            Passwd = ConfigstringDAO.EncryDataString(Passwd, ConfigstringDAO.DecryptPassString());
            return EmailDAO.UpdateEmailSet(
                EmailName,
                UserName,
                Passwd,
                SmtpName,
                SmtpPort,
                EmailSign,
                TestEmail,
                TestNote,
                TestTime
                );
        }
        #endregion

        //发送邮件
        #region 发送邮件
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="Email">收件方邮箱地址</param>
        /// <param name="Title">邮件标题</param>
        /// <param name="Body">邮件内容</param>
        /// <returns></returns>
        public TransitInfo ToEmail(string Email, string Title, string Body)
        {
            trinfo = new TransitInfo();
            // ds.Rows[0] is read directly, so the settings table needs at least one row;
            // LSInstall.CreateTableLS seeds it through InsEmail.
            var ds = EmailDAO.SelectEmailSet();

            // A normal send checks the first six columns by position, while ToTestEmail checks
            // eight.
            for (var j = 0; j < 6; j++)
            {
                if (ds.Rows[0][j] == null || string.IsNullOrWhiteSpace(ds.Rows[0][j].ToString()))
                {
                    trinfo.StrException = "邮箱参数不全。";
                    return trinfo;
                }
            }

            var datapass = string.Empty;
            // A blank stored password is not decrypted, and the credential then gets an empty
            // password.
            if (!string.IsNullOrWhiteSpace(ds.Rows[0]["passwd"].ToString().Trim()))
            {
                datapass = ConfigstringDAO.DecryDataString(ds.Rows[0]["passwd"].ToString().Trim()
                    , ConfigstringDAO.DecryptPassString());
            }

            try
            {
                // The port is parsed with the current culture; a non-numeric value throws inside
                // the try and is reported as the generic send error.
                using var smtpClient = new SmtpClient //邮件的发送Smtp设置
                {
                    DeliveryMethod = SmtpDeliveryMethod.Network, //指定电子邮件发送方式
                    EnableSsl = true, //指定SMTP服务器是否使用安全套接字层 (SSL) 加密连接
                    Host = ds.Rows[0]["smtpname"].ToString().Trim(), //指定用于发送电子邮件的SMTP服务器
                    Port = Convert
                        .ToInt32(ds.Rows[0]["smtpport"].ToString().Trim(), CultureInfo.CurrentCulture) //指定用于发送电子邮件的端口 
                };
                //指定从此SMTP客户端发送的电子邮件的发送人和密码

                smtpClient.Credentials = new NetworkCredential(ds.Rows[0]["username"].ToString().Trim(),
                    datapass);
                // The sender's display name is the stored signature, encoded with code page 936,
                // the same encoding used for the body.
                using var mailMessage = new MailMessage
                {
                    Priority = MailPriority.High,
                    From = new MailAddress(ds.Rows[0]["emailname"].ToString().Trim(),
                        ds.Rows[0]["emailsign"].ToString().Trim(), Encoding.GetEncoding(936))
                }; //邮件内容

                // MailAddressCollection.Add accepts a comma-separated list, so Email may name
                // several recipients; a malformed address throws and ends in the catch.
                mailMessage.To.Add(Email); //收件方邮箱
                mailMessage.Subject = Title; //标题
                mailMessage.IsBodyHtml = true; //是否为html格式
                mailMessage.BodyEncoding = Encoding.GetEncoding(936); //邮件体编码格式
                mailMessage.Body = Body; //邮件体
                smtpClient.Send(mailMessage); //发送邮件
            }
            catch
            {
                // The exception itself is discarded, so the caller learns only that sending
                // failed, not why.
                trinfo.StrException = "邮件发送异常。";
                return trinfo;
            }

            return trinfo;
        }
        #endregion

        #region 发送测试邮件
        /// <summary>
        /// 发送测试邮件
        /// </summary>
        /// <returns></returns>
        public TransitInfo ToTestEmail()
        {
            trinfo = new TransitInfo();
            var ds = EmailDAO.SelectEmailSet();
            for (var j = 0; j < 8; j++)
            {
                if (ds.Rows[0][j] == null || string.IsNullOrWhiteSpace(ds.Rows[0][j].ToString()))
                {
                    trinfo.StrException = "邮箱参数不全。";
                    return trinfo;
                }
            }
            var datapass = string.Empty;
            if (!string.IsNullOrWhiteSpace(ds.Rows[0]["passwd"].ToString().Trim()))
            {
                datapass = ConfigstringDAO.DecryDataString(ds.Rows[0]["passwd"].ToString().Trim()
                    , ConfigstringDAO.DecryptPassString());
            }
            try
            {
                using var smtpClient = new SmtpClient //邮件的发送Smtp设置
                {
                    DeliveryMethod = SmtpDeliveryMethod.Network, //指定电子邮件发送方式
                    EnableSsl = true, //指定SMTP服务器是否使用安全套接字层 (SSL) 加密连接
                    Host = ds.Rows[0]["smtpname"].ToString().Trim(), //指定用于发送电子邮件的SMTP服务器
                    Port = Convert
                        .ToInt32(ds.Rows[0]["smtpport"].ToString().Trim(), CultureInfo.CurrentCulture) //指定用于发送电子邮件的端口 
                };
                //指定从此SMTP客户端发送的电子邮件的发送人和密码
                smtpClient.Credentials = new NetworkCredential(ds.Rows[0]["username"].ToString().Trim(),
                    datapass);
                using var mailMessage = new MailMessage
                {
                    Priority = MailPriority.High,
                    From = new MailAddress(ds.Rows[0]["emailname"].ToString().Trim(),
                        ds.Rows[0]["emailsign"].ToString().Trim(), Encoding.GetEncoding(936))
                }; //邮件内容
                // The test mail goes to the stored test address and uses the stored test note as
                // both subject and body.
                mailMessage.To.Add(ds.Rows[0]["testemail"].ToString().Trim()); //收件方邮箱
                mailMessage.Subject = ds.Rows[0]["testnote"].ToString().Trim(); //标题
                mailMessage.IsBodyHtml = true; //是否为html格式
                mailMessage.BodyEncoding = Encoding.GetEncoding(936); //邮件体编码格式
                mailMessage.Body = ds.Rows[0]["testnote"].ToString().Trim(); //邮件体
                smtpClient.Send(mailMessage); //发送邮件
            }
            catch
            {
                trinfo.StrException = "邮件发送异常。";
                return trinfo;
            }
            return trinfo;
        }
        #endregion

        #region 获取测试邮件发送时间
        /// <summary>
        /// 获取测试邮件发送时间
        /// </summary>
        /// <returns>测试邮件发送时间</returns>
        public string GetTestTime()
        {
            return EmailDAO.GetTestTime();
        }
        #endregion
    }
}
