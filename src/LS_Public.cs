/*
 * Shared helpers: maps a file suffix to a GDI+ ImageFormat and tests an upload name against a
 * fixed list of extensions. It also forwards string encryption, key retrieval and table queries to
 * ls_configstring and ls_publicclass.
 */
using System;
using LS.Model;
using LS.DAL_SQL;
using System.Drawing.Imaging;

namespace GARTATRO.BLL
{
    public class LS_Public
    {
        transitinfo trinfo = new transitinfo();
        ls_publicclass publicDAO = new ls_publicclass();
        ls_configstring configstringDAO = new ls_configstring();
        
        public ImageFormat getImageFormat(string suffix)
        {
            // Matching ignores case, and the suffix must include the dot. ".JPG" gives Jpeg, while
            // any unlisted suffix, including "jpg" without a dot, gives MemoryBmp.
            switch (suffix.ToLower())
            {
                case ".bmp":
                    return ImageFormat.Bmp;
                case ".emf":
                    return ImageFormat.Emf;
                case ".exif":
                    return ImageFormat.Exif;
                case ".gif":
                    return ImageFormat.Gif;
                case ".ico":
                    return ImageFormat.Icon;
                case ".jpg":
                    return ImageFormat.Jpeg;
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".png":
                    return ImageFormat.Png;
                case ".tiff":
                    return ImageFormat.Tiff;
                case ".wmf":
                    return ImageFormat.Wmf;
                default:
                    return ImageFormat.MemoryBmp;
            }
        }

        public string Encryplsstring(string str)
        {
            return configstringDAO.Encryplssting(str);
        }

        public string Encryppassting(string str)
        {
            return configstringDAO.Encryppassting(str);
        }

        /// <summary>
        /// Gives the same bytes that LS_Sms takes from ls_configstring.Decryppassting as the key
        /// for decrypting the stored SMS password.
        /// </summary>
        public byte[] Decryppasbyte()
        {
            return configstringDAO.Decryppassting();
        }

        //判断上传的文件是不是在内定的后缀，如果是返回true；如果不是，返回false
        public bool Filename(string strFilename)
        {
            bool b = false;
            Int32 n;
            string str;

            // Only the text from the last dot counts: "report.PDF" yields ".pdf" and passes,
            // "a.tar.gz" yields ".gz" and fails, and a name without a dot fails.
            n = strFilename.LastIndexOf(".");
            if (n >= 0)
            {
                str = strFilename.Substring(n).ToLower();
                if (str == ".txt" || str == ".doc" || str == ".docx" || str == ".xls" || str == ".xlsx" 
                    || str == ".ppt" || str == ".pptx" || str == ".pdf" 
                    || str == ".jpg" || str == ".gif" || str == ".png")
	            {
                    b = true;
	            }
            }
            return b;
        }

        public transitinfo selectTable(string strTableName)
        {
            trinfo = publicDAO.selectTable(strTableName);

            return trinfo;
        }
                
    }
}
