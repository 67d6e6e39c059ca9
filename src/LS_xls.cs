/*
 * Business-layer wrapper over the ls_xls DAO for Excel import and export, plus a folder cleanup
 * helper. Imports pass the file path and type straight through. Each export first deletes any
 * existing file at the target path, and the wage and wage-sum exports also delete trailing rows
 * from the first table before the DAO writes it. delfile removes the files directly inside a
 * folder and logs, rather than throws, any error.
 */
using System;
using System.Linq;
using GARTATRO.Model;
using GARTATRO.DAL_SQL;
using System.Data;
using System.IO;

namespace GARTATRO.BLL
{
    public class LS_xls
    {
        private GARTATRO.DAL_SQL.ls_xls xlsDAO = new GARTATRO.DAL_SQL.ls_xls();

        /// <summary>
        /// 上传excel生成dataset
        /// </summary>
        /// <param name="FileName">文件路径</param>
        /// <param name="type">1  院 否则 软件</param>
        /// <returns></returns>
        public datasetinfo uploadfile_xls(string FileName, string type)
        {
            datasetinfo dsinfo = xlsDAO.uploadfile_xls(FileName, type);
            return dsinfo;
        }

        /// <summary>
        /// dataset导出excel
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="filePath"></param>

        public transitinfo Write_xls(DataSet ds, string filePath)
        {
            //导出前检查是否已存在文件，如果有则删除
            if (File.Exists(filePath))
            {
                // Not wrapped in try/catch, so a file that cannot be deleted, for example one
                // still open, throws to the caller before the DAO runs.
                File.Delete(filePath);
            }

            transitinfo trinfo = xlsDAO.Write_xls(ds, filePath);
            return trinfo;


        }


        /// <summary>
        /// dataset导出工资条
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="filePath"></param>
        public transitinfo Write_xls_wage(DataSet ds, string filePath)
        {
            //导出前检查是否已存在文件，如果有则删除
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            //删掉最后累计的两行
            if (ds.Tables[0].Rows.Count > 1)
            {

                // Works on the caller's DataSet, so the caller sees the change; ds must hold at
                // least one table, the count > 1 guard leaves a table of zero or one row
                // untouched, and the last index is read again before each Delete.
                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].Delete();
                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].Delete();
            }

            transitinfo trinfo = xlsDAO.Write_xls_wage(ds, filePath);
            return trinfo;
        }

        /// <summary>
        /// 导出工资模板
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="filePath"></param>
        public void Write_xls_wageexample(DataSet ds, string filePath, string strDepartment)
        {
            //导出前检查是否已存在文件，如果有则删除
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The DAO's outcome is not returned, so callers of this export get no status.
            xlsDAO.Write_xls_wageexample(ds, filePath, strDepartment);

        }


        /// <summary>
        /// 导出工资汇总
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="filePath"></param>
        public transitinfo Write_xls_wagesum(DataSet ds, string filePath)
        {
            //导出前检查是否已存在文件，如果有则删除
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            //删掉最后累计的两行
            if (ds.Tables[0].Rows.Count > 1)
            {

                // Same trailing-row step as Write_xls_wage, again on the caller's DataSet.
                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].Delete();
                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].Delete();
            }

            transitinfo trinfo = xlsDAO.Write_xls_wagesum(ds, filePath);
            return trinfo;
        }


        /// <summary>
        /// 删除文件夹下的全部文件
        /// </summary>
        /// <param name="strPath">文件路径</param>
        public void delfile(string strPath)
        {
            GARTATRO.Model.filesetinfo filesinfo = new GARTATRO.Model.filesetinfo();

            // A null path also stops here, since Directory.Exists returns false for null.
            if (strPath != "" && System.IO.Directory.Exists(strPath))
            {
                try
                {
                    System.IO.DirectoryInfo m_info = new System.IO.DirectoryInfo(strPath);
                    // GetFiles without options lists only files directly in the folder, so
                    // subfolders and their contents are kept.
                    filesinfo.imgFiles = m_info.GetFiles();

                    if (filesinfo.imgFiles.Count() > 0)
                    {
                        for (int i = 0; i < filesinfo.imgFiles.Count(); i++)
                        {
                            System.IO.File.Delete(strPath + "\\" + filesinfo.imgFiles[i].ToString());
                        }
                    }

                }
                catch (Exception ex)
                {
                    ls_exception lsexce = new ls_exception();
                    // The catch sits outside the loop, so the first file that fails to delete
                    // stops the rest; the error is logged under this fixed label instead of
                    // thrown.
                    lsexce.insexception("LS_System.cs delfile", ex.Message);//写异常日志
                }
            }
        }

    }
}
