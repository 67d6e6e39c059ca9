/*
 * Business layer for site settings and maintenance, mostly forwarding to the information and
 * exception-log data-access objects. Its own logic backs up the database by name and deletes a
 * backup file with any error logged. It also tests whether a dotted IPv4 address falls in a
 * configured numeric range and returns a fixed HTML licence text. Errors from the file delete and
 * the IP test go to the exception log rather than being thrown.
 */
using System;
using System.Globalization;
using System.IO;
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSSystem
    {
        private readonly LSInformationDAO informationDAO = new LSInformationDAO();
        private TransitInfo trinfo = new TransitInfo();
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();

        /// <summary>
        ///     页面显示基本设置
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectInformation()
        {
            dsinfo = informationDAO.SelectInformation();
            return dsinfo;
        }

        /// <summary>
        ///     获取站点最后更新时间
        /// </summary>
        /// <returns></returns>
        public string SelectUpdateTime()
        {
            return informationDAO.SelectUpdateTime();
        }

        /// <summary>
        ///     获取站点根目录
        /// </summary>
        /// <returns></returns>
        public string SelectDirectory()
        {
            return informationDAO.SelectDirectory();
        }

        /// <summary>
        ///     密码强度
        /// </summary>
        /// <returns></returns>
        public int PasswordStrength()
        {
            return informationDAO.PasswordStrength();
        }

        /// <summary>
        ///     目录更新时间
        /// </summary>
        public void UdateTime()
        {
            informationDAO.UdateTime();
        }

        /// <summary>
        ///     更新基本信息
        /// </summary>
        /// <param name="Department"></param>
        /// <param name="Tel"></param>
        /// <param name="Email"></param>
        /// <param name="Beian"></param>
        /// <param name="PasswordTest"></param>
        /// <param name="StaffLoginNum"></param>
        /// <param name="ManagerLoginNum"></param>
        /// <param name="YanzhengView"></param>
        /// <param name="DefaultStyleW"></param>
        /// <param name="IPStar"></param>
        /// <param name="IPEnd"></param>
        /// <param name="PsdGrade"></param>
        /// <returns></returns>
        public TransitInfo Up(string Department, string Tel, string Email, string Beian,
            string PasswordTest, string StaffLoginNum, string ManagerLoginNum, string YanzhengView,
            string DefaultStyleW, string IPStar, string IPEnd, string PsdGrade)
        {
            return informationDAO.Up(Department, Tel, Email, Beian, PasswordTest, StaffLoginNum, ManagerLoginNum,
                YanzhengView, DefaultStyleW, IPStar, IPEnd, PsdGrade);
        }

        /// <summary>
        ///     更新账户IC（确保永久日志的存储安全）
        /// </summary>
        /// <param name="IcStar"></param>
        /// <param name="IcEnd"></param>
        /// <returns></returns>
        public TransitInfo UpIc(string IcStar, string IcEnd)
        {
            trinfo = informationDAO.UpIc(IcStar, IcEnd);
            return trinfo;
        }

        #region 数据备份

        /// <summary>
        ///     数据库备份
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        public string DataBack(string Path)
        {
            var Name = informationDAO.GetDataName();
            // An empty database name from GetDataName skips the backup and returns an empty
            // string; otherwise the data-access result string is returned as is.
            return Name != string.Empty ? informationDAO.DataBack(Name, Path) : string.Empty;
        }

        /// <summary>
        ///     备份失败后删除残缺文件
        /// </summary>
        /// <param name="DataBackPath"></param>
        /// <param name="DataBackFileName"></param>
        /// <returns></returns>
        public string DataBackFileDel(string DataBackPath, string DataBackFileName)
        {
            try
            {
                // File.Delete does not throw for a missing file, so OK can also mean there was
                // nothing to delete; other failures are logged under this method's tag and
                // reported as 删除备份异常.
                File.Delete(Path.Combine(DataBackPath, DataBackFileName));
            }
            catch (Exception Ex)
            {
                Exlog.InsException("LSSystem.cs DataBackFileDel", Ex.Message);
                return "删除备份异常";
            }

            return "OK";
        }

        #endregion

        /// <summary>
        ///     删除所有异常日志
        /// </summary>
        public TransitInfo DelException()
        {
            return Exlog.DelException();
        }

        /// <summary>
        ///     判定IP是否属于附属单位
        /// </summary>
        /// <param name="IP"></param>
        /// <returns></returns>
        public bool IsClient(string IP)
        {
            var rel = false;

            if (!string.IsNullOrWhiteSpace(IP))
                try
                {
                    long ip = 0;
                    var str = IP.Split('.');
                    ip = Convert.ToInt64(str[0], CultureInfo.CurrentCulture) * 1000000000 + Convert.ToInt64(str[1], CultureInfo.CurrentCulture) * 1000000 +
                         Convert.ToInt64(str[2], CultureInfo.CurrentCulture) * 1000 + Convert.ToInt32(str[3], CultureInfo.CurrentCulture);

                    var IcClientStar = informationDAO.IcClientStar();
                    var IcClientEnd = informationDAO.IcClientEnd();
                    if (ip >= IcClientStar && ip <= IcClientEnd)
                        rel = true;
                }
                catch (Exception Ex)
                {
                    Exlog.InsException("LSSystem.cs IsClient", Ex.Message);
                }

            return rel;
        }

        /// <summary>
        ///     返回话语协议
        /// </summary>
        /// <returns></returns>
        public string Xieyi()
        {
            // Returns a fixed HTML fragment with the user licence agreement, styled inline, for
            // display as is.
            return
                "<div style =\" line-height :200%\"><div style =\"font-weight :bold ; text-align :center \">用户许可协议 </div><br /> 1、软件使用协议   <br />  本协议是用户(自然人、法人或社会团体)与示例软件有限公司之间关于“示例软件”产品（包括但不限于示例数据管理系统、示例工资查询系统、示例设备借还系统、示例网络考勤系统、示例人力资源管理系统、示例考核查询系统、示例网络报修系统等以下简称“本软件产品”）的法律协议。一旦安装、复制或以其他方式使用本软件产品，即表示同意接受协议各项条件的约束。如果用户不同意协议的条件，请不要使用本软件产品。<br />   2、软件产品保护条款   <br />  （1）本软件产品之著作权及其它知识产权等相关权利或利益（包括但不限于现已取得或未来可取得之著作权、专利权、商标权、商业秘密等）皆为示例软件有限公司所有。本软件产品受中华人民共和国版权法及国际版权条约和其他知识产权法及条约的保护。用户仅获得本软件产品的非排他性使用权。 <br />   （2）用户不得：将本软件产品提供给授权之外的用户使用；删除本软件及其他副本上一切关于版权的信息；对本软件进行修改、对其制作衍生作品、反向工程，如反汇编、反编译等；试图从本软件产品中取得源代码，或从本软件产品中摘取部分内容作其他应用。<br />   （3）本软件产品以现状方式提供，示例软件有限公司不保证本软件产品能够或不能够完全满足用户需求，在用户手册、帮助文件、使用说明书等软件文档中的介绍性内容仅供用户参考，不得理解为对用户所做的任何承诺。示例软件有限公司保留对软件版本进行升级，对功能、内容、结构、界面、运行方式等进行修改或自动更新的权利。     <br />      （４）使用本软件产品由用户自己承担风险，示例软件有限公司对软件本身的缺陷、运行错误等而对用户造成的任何直接或间接损失，包括但不限于数据丢失、利润损失、丧失商业机会等均不承担赔偿责任。示例软件有限公司对用户因软件遗失、被盗、被误用、账号被盗、网络攻击或被擅自修改、计算机设备故障、操作失误等情况造成的损失不负责任。  <br />   （５）如果您未能遵守本协议的任何一项条款，示例软件有限公司有权立即终止本协议，并保留通过法律手段追究责任的权利。<br />     3、示例软件有限公司具有对以上各项条款内容的最终解释权和修改权。如用户对示例软件有限公司的解释或修改有异议，应当立即停止使用本软件产品。用户继续使用本软件产品的行为将被视为对示例软件有限公司的解释或修改的接受。<br />       4、因本协议所发生的纠纷，双方同意按照中华人民共和国法律，由示例软件有限公司所在地有管辖权的法院处理。    <br /> <br /><br />   <div style =\"text-align :right \">  示例软件有限公司<br /> 2015．10．22</div> </div> ";
        }

        /// <summary>
        ///     检索所有异常日志
        /// </summary>
        public DataSetInfo SelectException()
        {
            dsinfo = Exlog.SelectException();
            return dsinfo;
        }

        /// <summary>
        ///     获取模板风格备用
        /// </summary>
        /// <returns></returns>
        public string GetDefaultStyle()
        {
            return informationDAO.GetDefaultStyle();
        }
    }
}
