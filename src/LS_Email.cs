/*
 * Reads and updates the stored mail settings through a data-access object, and sends HTML mail
 * over SMTP with SSL using those settings. toEmail loads the settings, checks that every column of
 * the first row is filled, then builds the client and message from that row. It reports the
 * outcome through the nException field of a transitinfo object. The dsinfo and trinfo fields are
 * reused across calls, so each call overwrites what the previous one left.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Mail;
using LS.DAL_SQL;
using LS.Model;
namespace GARTATRO.BLL
{
   public class LS_Email
    {

       /// <summary>
       /// configstringDAO supplies the byte array and the decryption that turn the stored password
       /// into the SMTP credential.
       /// </summary>
       ls_configstring configstringDAO = new ls_configstring();
       ls_emailDAO emailDAO = new ls_emailDAO();
       datasetinfo dsinfo = new datasetinfo();
       transitinfo trinfo = new transitinfo();
        #region 读取邮件参数

        /// <summary>
        /// 读取邮件参数
        /// </summary>
        public datasetinfo selectemailset()
        {
            
                dsinfo = emailDAO.selectemailset();
                return dsinfo;
            
        }
        #endregion

        #region 更新系统邮件参数
        /// <summary>
        /// 更新系统邮件参数
        /// </summary>
        public transitinfo updateemailset(string emailname, string username, string passwd, string smtpname, string smtpport, string emailsign)
        {
            trinfo = emailDAO.updateemailset(emailname, username, passwd, smtpname, smtpport, emailsign);
            return trinfo;
        }
        #endregion

        #region 发送mail

        /// <summary>
        /// 发送mail
        /// </summary>
        public transitinfo toEmail(string strEmail, string strTitle, string strBody)
        {
            // Starts at -1 and stays -1 only when every check passes and Send returns without
            // throwing.
            trinfo.nException = -1;
            dsinfo =emailDAO.selectemailset();
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;//没有配置系统参数
                return trinfo;
            }
            else
            {
                // A null or blank value in any column of the first row, including passwd or
                // emailsign, stops sending with code 2.
                for (int i = 0; i < dsinfo.ds.Tables[0].Columns.Count; i++)
                {
                    if (dsinfo.ds.Tables[0].Rows[0][i] == null || dsinfo.ds.Tables[0].Rows[0][i].ToString().Trim() == "")
                    {
                        trinfo.nException = 2;   //邮件参数没有配置
                        return trinfo;
                    }                    
                }
                try
                {
                    byte[] b = configstringDAO.Decryppassting();
                    using SmtpClient smtpcl = new SmtpClient();
                    smtpcl.DeliveryMethod = SmtpDeliveryMethod.Network;
                    smtpcl.EnableSsl = true;
                    smtpcl.Host = dsinfo.ds.Tables[0].Rows[0]["smtpname"].ToString().Trim();//指定发送邮件的smtp服务器
                    // A non-numeric port throws here, inside the try, so it comes back as code 3
                    // rather than escaping the method.
                    smtpcl.Port = Convert.ToInt32(dsinfo.ds.Tables[0].Rows[0]["smtpport"].ToString().Trim());//smtp端口
                    smtpcl.Credentials = new NetworkCredential(dsinfo.ds.Tables[0].Rows[0]["username"].ToString().Trim(), configstringDAO.DecryDatasting(dsinfo.ds.Tables[0].Rows[0]["passwd"].ToString(), b));//验证你发送的邮箱的用户名和密码
                    using MailMessage mailmsg = new MailMessage();
                    
                    mailmsg.Priority = MailPriority.High;//设置优先级
                    // Code page 936 encodes the sender display name, and the body below uses the
                    // same code page.
                    mailmsg.From = new MailAddress(dsinfo.ds.Tables[0].Rows[0]["emailname"].ToString().Trim(), dsinfo.ds.Tables[0].Rows[0]["emailsign"].ToString().Trim(), System.Text.Encoding.GetEncoding(936));//发件人地址及署名
                    mailmsg.To.Add(strEmail);//设置收件人
                    mailmsg.Subject = strTitle;//邮件主题
                    mailmsg.IsBodyHtml = true;//设置html格式
                    mailmsg.BodyEncoding = Encoding.GetEncoding(936);
                    mailmsg.Body = strBody;//邮箱内容 
                    smtpcl.Send(mailmsg);//发送邮件
                }             
                catch
                {
                    // Every failure from decryption, address parsing or Send maps to code 3, and
                    // the exception itself is discarded.
                    trinfo.nException = 3;//邮件发送出现异常
                    return trinfo;
                } return trinfo; 
            }
            
        }
        #endregion
        
    }
}
