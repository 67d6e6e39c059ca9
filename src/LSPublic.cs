/*
 * Shared helpers for the business layer. They cover extension checks for uploads and image
 * formats, IP range matching, folder cleanup, and schema and row utilities passed to
 * LSPublicClassDAO. They also handle config string encryption through LSConfigStringDAO, an
 * amount-to-Chinese-capitals converter, in-memory DataTable search and paging, and page
 * calculation with HTML pager links. GetStarRows and Allowpage use the same page-count and
 * clamping rules, so a start row and the pager built from the same inputs agree. AddField is the
 * only method that writes the shared trinfo field.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Security.Cryptography;
using LS.Model;
using LS.DAL_SQL;
using System.Security;

namespace GARTATRO.BLL
{
    public class LSPublic
    {


        private TransitInfo trinfo = new TransitInfo();

        private readonly LSPublicClassDAO PublicDAO = new LSPublicClassDAO();

        private readonly LSConfigStringDAO ConfigStringDAO = new LSConfigStringDAO();

        private readonly LSOA01 OA01 = new LSOA01();

        /// <summary>
        /// Receives the message of any exception caught in DelFile.
        /// </summary>
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();

        /// <summary>
        /// 自动化办公系统部署的当前版本
        /// </summary>
        /// <returns></returns>
        public LSOA01info LSOA01Ver()
        {
            // Returns a fixed version string; nothing is read from configuration.
            LSOA01info info = new LSOA01info
            {
                Ver = "V8.00"
            };
            return info;
        }

        public System.Drawing.Imaging.ImageFormat GetImageFormat(string Suffix)
        {
            ImageFormat imgformat;
            // Suffix must include the leading dot and is lower-cased with the current culture, so
            // .JPG maps to Jpeg. Any unlisted suffix, including one without a dot, falls back to
            // MemoryBmp.
            switch (Suffix.ToLower())
            {
                case ".bmp": imgformat = ImageFormat.Bmp; break;
                case ".emf": imgformat = ImageFormat.Emf; break;
                case ".exif": imgformat = ImageFormat.Exif; break;
                case ".gif": imgformat = ImageFormat.Gif; break;
                case ".ico": imgformat = ImageFormat.Icon; break;
                case ".jpeg": imgformat = ImageFormat.Jpeg; break;
                case ".jpg": imgformat = ImageFormat.Jpeg; break;
                case ".png": imgformat = ImageFormat.Png; break;
                case ".tiff": imgformat = ImageFormat.Tiff; break;
                case ".wmf": imgformat = ImageFormat.Wmf; break;
                default: imgformat = ImageFormat.MemoryBmp; break;
            }
            return imgformat;
        }
        /// <summary>
        /// 支持上传的文件格式
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool InFileList(string FileName)
        {
            bool result = false;
            // The extension is taken from the last dot, so report.final.PDF yields .pdf and is
            // accepted. A name with no dot is rejected.
            int t = FileName.LastIndexOf(@".");
            if (t >= 0)
            {
                string fileext = FileName.Substring(t).ToLower(CultureInfo.CurrentCulture);
                // Only these eleven extensions are accepted, compared exactly after lower-casing;
                // anything else, such as .zip, returns false.
                if (fileext == ".txt" || fileext == ".doc" || fileext == ".docx" || fileext == ".xls" || fileext == ".xlsx" || fileext == ".ppt" || fileext == ".pptx" || fileext == ".pdf" || fileext == ".jpg" || fileext == ".gif" || fileext == ".png")
                {
                    result = true;
                }
            }
            return result;
        }

        #region 数据库操作
        /// <summary>
        /// 检查表是否存在
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public Boolean Tables(String TableName)
        {
            return (PublicDAO.ExistTable(TableName));
        }
        #endregion

        /// <summary>
        /// IP限制
        /// </summary>
        /// <param name="IP"></param>
        /// <param name="Dt"></param>
        /// <returns></returns>
        public bool IPInList(String IP, DataTable Dt)
        {
            Boolean result = false;
            if (!String.IsNullOrWhiteSpace(IP))
            {
                // A non-numeric octet, fewer than four parts or an unparsable bound throws inside
                // the try, and the method returns false. Parts after the fourth are ignored.
                try
                {
                    long num = 0;
                    string[] arrip = IP.Split('.');
                    num = Convert.ToInt64(arrip[0], CultureInfo.CurrentCulture) * 1000000000 + Convert.ToInt64(arrip[1], CultureInfo.CurrentCulture) * 1000000 + Convert.ToInt64(arrip[2], CultureInfo.CurrentCulture) * 1000 + Convert.ToInt32(arrip[3], CultureInfo.CurrentCulture);
                    for (int i = 0; i < Dt.Rows.Count; i++)
                    {
                        // Both bounds are inclusive, and the first matching row ends the search.
                        if (num >= Convert.ToInt64(Dt.Rows[i]["ipstar"].ToString(), CultureInfo.CurrentCulture) && num <= Convert.ToInt64(Dt.Rows[i]["ipend"].ToString(), CultureInfo.CurrentCulture))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="Path"></param>
        public void DelFile(string Path)
        {
            // Only files directly inside Path are deleted; subfolders and the folder itself
            // remain. A path that is not an existing directory does nothing.
            if (!string.IsNullOrWhiteSpace(Path))
            {
                if (Directory.Exists(Path))
                {
                    try
                    {
                        DirectoryInfo TheFolder = new DirectoryInfo(Path);
                        FileInfo[] files = TheFolder.GetFiles();
                        if ((files.Length != 0) && Directory.Exists(Path))
                        {//先判断是否存在要查询的路径，然后在配合file.length属性判断该目录下是否存在文件
                            for (int i = 0; i < files.Length; i++)
                            {
                                File.Delete(files[i].FullName);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure stops the loop and is written to the exception log under this
                        // tag. Files already deleted stay deleted.
                        Exlog.InsException("LS_System.cs DelFile", exception.Message);

                    }
                }
            }
        }

        /// <summary>
        /// 查询指定表的字段是否存在
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Project"></param>
        /// <returns></returns>
        public bool ExistProject(string Table, string Project)
        {
            return PublicDAO.ExistProject(Table, Project);
        }

        /// <summary>
        /// 表行数
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Field"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public int Rows(string Table, string Field, string Value)
        {
            return PublicDAO.Rows(Table, Field, Value);
        }
        /// <summary>
        /// 表中配置行数
        /// </summary>
        /// <param name="Table"></param>
        /// <returns></returns>
        public int Rows(string Table)
        {
            return PublicDAO.Rows(Table);
        }

        /// <summary>
        /// 表中添加字段
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Field"></param>
        /// <returns></returns>
        public TransitInfo InsField(string Table, string Field)
        {
            return PublicDAO.InsField(Table, Field);
        }

        /// <summary>
        /// 表中删除字段
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Field"></param>
        /// <returns></returns>
        public TransitInfo DelField(string Table, string Field)
        {
            return PublicDAO.DelField(Table, Field);
        }
        /// <summary>
        /// 表中字段重命名
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="OldField"></param>
        /// <param name="NewField"></param>
        /// <returns></returns>
        public TransitInfo RenameField(string Table, string OldField, string NewField)
        {
            return PublicDAO.RenameField(Table, OldField, NewField);
        }

        /// <summary>
        /// 加密LS字符串
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public string EncryptLsString(string Str)
        {
            return ConfigStringDAO.EncryptLsString(Str);
        }

        public string EncryptPassString(string Str)
        {
            return ConfigStringDAO.EncryptPassString(Str);
        }

        public Byte[] DecryptPassString()
        {
            return (ConfigStringDAO.DecryptPassString());
        }


        /// <summary>
        /// 设置字段默认值,已存在不修改
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="Field"></param>
        /// <param name="Default"></param>
        public TransitInfo SetFieldDefault(string TableName, string Field, string Default)
        {
            return PublicDAO.SetFieldDefault(TableName, Field, Default);
        }

        #region 公共类方法
        /// <summary>
        /// 获取系统用户授权的标识系统名称
        /// </summary>
        /// <returns></returns>
        public string ProjectName()
        {
            // Only a two-element result is mapped, using its second element as the system code.
            // Any other length, or an unlisted code, yields the generic 数据管理系统 name.
            string[] projectarr = OA01.ComponentsBL();
            if (projectarr.Length == 2)
            {
                switch (projectarr[1])
                {
                    case "gz": return "工资查询系统";
                    case "sb": return "设备借还系统";
                    case "wx": return "网络报修系统";
                    case "kq": return "网络考勤系统";
                    case "rl": return "人力资源管理系统";
                    case "kh": return "考核管理系统";
                    case "dc": return "问卷调查系统";
                    case "sy": return "授课管理系统";
                    case "cg": return "采购管理系统";
                    case "ys": return "文印管理系统";
                    case "cms": return "CMS管理系统";
                    case "zb": return "资金指标管理系统";
                }
            }
            return "数据管理系统";
        }


        /// <summary>
        /// 增加指定表的字段
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldType"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public TransitInfo AddField(string TableName, string FieldName, string FieldType, string DefaultValue)
        {
            // The column is added only when missing, with name and type passed as one definition:
            // ("t", "c", "int") becomes InsField("t", "c int"). A failed add returns at once.
            // Otherwise the default is applied whether the column was new or already existed.
            if (!PublicDAO.ExistProject(TableName, FieldName))
            {
                trinfo = PublicDAO.InsField(TableName, FieldName + " " + FieldType);
                if (trinfo.StrException != null)
                {
                    return trinfo;
                }
            }
            trinfo = PublicDAO.SetFieldDefault(TableName, FieldName, DefaultValue);
            return trinfo;

        }

        #region 财政需求
        /// <summary>
        /// 小写数字转人民币中文大写转换，但没有附加固定汉字，如：“壹仟贰佰叁拾陆元整”未包含“人民币”三字。
        /// </summary>
        /// <param name="Num">小写数字</param>
        /// <returns></returns>
        public string NumtoChinese(string Num)
        {
            decimal num;
            num = 0;
            try
            {
                // A parse failure leaves num at 0, and the current culture decides the decimal
                // separator.
                num = Convert.ToDecimal(Num);
            }
            catch
            {
            }
            // Math.Round on a decimal rounds halves to even, so 1.005 becomes 1.00 and 1.015
            // becomes 1.02.
            num = Math.Round(num, 2);//保留2位小数
            var cnums = new[] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };        //大写数字  
            var cunit = new[] { "", "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿" }; //大写单位
            var cn = new List<string> { "零拾", "零佰", "零仟", "零万", "零亿", "亿万", "零元", "零零", "零角", "零分" };
            var cm = new List<string> { "零", "零", "零", "万", "亿", "亿", "元", "零", "", "" };

            // Whole amounts get the 整 suffix; amounts with a fractional part do not.
            string finaloutput = (num % 1 == 0) ? "整" : ""; //如果是整数出现“xxx元整”
            string re = "";
            // Multiplying by 100 makes both decimal places whole digits, so each loop pass handles
            // exactly one digit.
            long number = (long)(Math.Abs(num) * 100);  //原数字的绝对值乘以100 没有小数
            int indx = 1;
            while (number != 0)
            {
                // Digits are taken from the lowest up and prefixed, so 1236 first yields
                // 壹仟贰佰叁拾陆元零角零分.
                re = cnums[number % 10] + cunit[indx] + re;
                number = number / 10;
                // Units run 分, 角, 元, 拾, 佰, 仟, 万, 拾, 佰, 仟, 亿 from the lowest digit up. After 亿 the
                // index wraps to 4, so higher digits cycle from 拾 to 亿 again.
                indx = (indx < 11) ? (indx + 1) : 4;
            }
            // Repeatedly finds the first cn pattern still present and replaces every occurrence
            // with its cm counterpart until none remain. For 1236, 零角 and then 零分 are removed,
            // giving 壹仟贰佰叁拾陆元 and finally 壹仟贰佰叁拾陆元整; 1.5 becomes 壹元伍角.
            string expr = cn.Where(t => re.Contains(t)).FirstOrDefault();
            while (expr != null)
            {
                int i = cn.IndexOf(expr);
                re = re.Replace(cn[i], cm[i]);
                expr = cn.Where(t => re.Contains(t)).FirstOrDefault();
            }
            // Zero, and any input that failed to parse, emits no digits and so returns an empty
            // string.
            re = (re == "") ? "" : (num < 0 ? "负" : "") + re + finaloutput; //负数（如退款）前加“负”
            return re;
        }
        #endregion
        #endregion


        /// <summary>
        /// Returns a copy of the schema holding each row in which any column's text contains Key,
        /// using an ordinal, case-sensitive match. A null table gives an empty table without
        /// columns. A blank key gives the schema with no rows rather than all rows.
        /// </summary>
        public DataTable DtSearch(DataTable Dt, string Key)
        {
            DataTable dt = new DataTable();
            if (Dt != null)
            {
                dt = Dt.Clone();
                if (!String.IsNullOrWhiteSpace(Key))
                {
                    if (Dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < Dt.Rows.Count; i++)
                        {
                            for (int j = 0; j < Dt.Columns.Count; j++)
                            {
                                if (Dt.Rows[i][j].ToString().Contains(Key))
                                {
                                    dt.ImportRow(Dt.Rows[i]);
                                    // Stopping at the first matching column imports each row at
                                    // most once.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return dt;
        }



        /// <summary>
        /// 根据记录数，每页起始行数，当前页返回起始行数
        /// </summary>
        /// <param name="RecCount"></param>
        /// <param name="PageRows"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public int GetStarRows(int RecCount, int PageRows, int Page)
        {
            // PageRows must be above zero because it divides the count. With 45 records at 20 per
            // page there are 3 pages: Page 0 becomes 1 with start 0, Page 2 starts at 20, and Page
            // 9 clamps to 3 and starts at 40. With no records the start is 0.
            int pageCount;
            int StarRows = 0;
            if (RecCount > 0)
            {
                pageCount = RecCount / PageRows;
                if (RecCount % PageRows > 0)
                {
                    pageCount = pageCount + 1;
                }
                if (Page < 1) //页数至少为1
                {
                    Page = 1;
                }
                if (Page > pageCount) //页数最大为总页数
                {
                    Page = pageCount;
                }
                StarRows = PageRows * (Page - 1); //起始行
            }
            return StarRows;
        }


        /// <summary>
        /// 计算分页信息
        /// </summary>
        /// <param name="RecCount"></param>
        /// <param name="RecordPerPage"></param>
        /// <param name="Page"></param>
        /// <param name="PageName"></param>
        /// <param name="Conditions"></param>
        /// <returns></returns>
        public string Allowpage(int RecCount, int RecordPerPage, int Page, string PageName, string Conditions)
        {
            // Builds a run of numbered HTML links around the current page. When there are more
            // than five pages, links to page 1 and to the last page are added if they fall outside
            // the run. Conditions is inserted verbatim after '?', so any query pairs it carries
            // need their own trailing '&'. RecordPerPage must be above zero, and no records yields
            // an empty string.
            string allowpage = "";
            StringBuilder sb = new StringBuilder();
            if (RecCount > 0)
            {
                int pageCount = RecCount / RecordPerPage;
                if (RecCount % RecordPerPage > 0)
                {
                    pageCount = pageCount + 1;
                }
                if (Page < 1)
                {
                    Page = 1;
                }
                if (Page > pageCount)
                {
                    Page = pageCount;
                }
                // The window runs from indexi - 2 to indexj. Near the start it covers pages 1 to
                // 5, capped at pageCount. Near the end it covers pageCount - 4 to pageCount,
                // starting no lower than 1. Elsewhere it covers Page - 2 to Page + 2.
                int indexi = Page;
                int indexj = Page + 2;
                if (Page < 3)
                {
                    indexi = 3;
                    if (indexj > (pageCount - 1))
                    {
                        indexj = pageCount;
                    }
                    else if (indexi + 2 > pageCount)
                    {
                        indexj = pageCount;
                    }
                    else
                    {
                        indexj = indexi + 2;
                    }
                }
                if (Page > (pageCount - 2))
                {
                    indexj = pageCount;
                    indexi = indexj - 2;
                    if (indexi < 3)
                    {
                        indexi = 3;
                    }
                }
                for (int i = (indexi - 2); i <= indexj; i++) //显示3页
                {
                    sb.Append("<a href = '" + PageName + "?" + Conditions + "Record_Per_Page=" + RecordPerPage.ToString() + "&page=" + i.ToString() + "'>");
                    if (i == Page)
                    {
                        sb.Append("<b >[" + i.ToString() + "]</b>");
                    }
                    else
                    {
                        sb.Append("[" + i.ToString() + "]");

                    }
                    sb.Append("</a> ");
                }
                allowpage = Convert.ToString(sb, CultureInfo.CurrentCulture);
                // With 10 pages, Page 6 shows [1] ... [4] to [8] ... [10], Page 1 shows [1] to [5]
                // ... [10], and Page 10 shows [1] ... [6] to [10].
                if (pageCount > 5 && Page > 3)
                {
                    allowpage = "<a href =" + PageName + "?" + Conditions + "Record_Per_Page=" + RecordPerPage.ToString() + "&page=1>[1]</a> ... " + allowpage;
                }
                if (pageCount > 5 && Page < (pageCount - 2))
                {
                    allowpage = allowpage + "... <a href =" + PageName + "?" + Conditions + "Record_Per_Page=" + RecordPerPage.ToString() + "&page=" + pageCount.ToString() + ">[" + pageCount.ToString() + "]</a>";
                }
            }
            return allowpage;
        }

        /// <summary>
        /// 检查指定表的配置是否存在
        /// </summary>
        /// <param name="Table"></param>
        /// <param name="Field"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool ExistValue(string Table, string Field, string Value)
        {
            return PublicDAO.ExistValue(Table, Field, Value);
        }
        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="ArrTable"></param>
        public void DelTable(string[] ArrTable)
        {

            // Names with no matching table are skipped, and drop results are not collected.
            for (int i = 0; i < ArrTable.Length; i++)
            {
                if (PublicDAO.ExistTable(ArrTable[i]))
                {
                    PublicDAO.DelTable(ArrTable[i]);
                }
            }
        }


        /// <summary>
        /// 表根据指定字段时间分页排序，
        /// </summary>
        /// <param name="Dt"></param>
        /// <param name="ColumnName"></param>
        /// <param name="PageNum"></param>
        /// <param name="PageRows"></param>
        /// <returns></returns>
        public DataTable DtPage(DataTable Dt, string ColumnName, int PageNum, int PageRows)
        {
            // Sorts ascending by the named column, which must hold non-null DateTime values.
            // PageNum 2 with 10 rows per page skips 10 rows and takes the next 10. The result uses
            // a cloned schema with imported rows, leaving Dt unchanged.
            var pagedRows = Dt.AsEnumerable().OrderBy(row => row.Field<DateTime>(ColumnName)).Skip((PageNum - 1) * PageRows).Take(PageRows);
            DataTable dt2 = Dt.Clone();

            foreach (var pagedRow in pagedRows)
            {
                dt2.ImportRow(pagedRow);
            }
            return dt2;
        }

        /// <summary>
        /// 获取数据表不允许为空的字段
        /// </summary>
        /// <param name="Table"></param>
        /// <returns></returns>
        public string[] GetIsNullField(string Table)
        {
            return PublicDAO.GetIsNullField(Table);
        }
    }
}
