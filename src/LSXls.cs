/*
 * Moves staff data between Excel files and DataSets through LSExcelHelper. Imports read the first
 * sheet with header names and rename its table to all, the name DsFormant in LSStaff expects.
 * Exports write the first table of a DataSet, and WriteExample builds a sample sheet with one
 * column per project and random amounts for each staff member.
 */
using System;
using System.Globalization;
using System.Data;
using System.IO;
using LS.DAL_SQL;
using LS.Model;

namespace GARTATRO.BLL
{
    public class LSXls
    {
        private readonly LSStaffDAO staffDAO = new LSStaffDAO();
        private DataSetInfo dsinfo = new DataSetInfo();
        private TransitInfo trinfo = new TransitInfo();


        /// <summary>
        ///     导入excel存储到DataTable
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public DataSetInfo UploadFileXls(string FileName)
        {
            using (var excelHelper = new LSExcelHelper(FileName))
            {
                //使用第一行的列名(所有列都为string类型)
                dsinfo = excelHelper.ExcelToDataTable(true);
            }

            if (dsinfo.StrException != null) return dsinfo;
            // The rename to all matches the table name DsFormant looks up after import.
            if (dsinfo.Ds.Tables[0] != null) dsinfo.Ds.Tables[0].TableName = "all";

            return dsinfo;
        }

        /// <summary>
        ///     dataset 到excel
        /// </summary>
        /// <param name="Ds">数据集</param>
        /// <param name="FilePath">要导出的文件路径</param>
        /// <returns></returns>
        public TransitInfo WriteExcel(DataSet Ds, string FilePath)
        {
            using (var excelHelper = new LSExcelHelper(FilePath))
            {
                trinfo = excelHelper.DataTableToExcel(Ds.Tables[0], "sheet1", true);
            }

            return trinfo;
        }

        public TransitInfo WriteExample(DataSet Ds, string FilePath, string Department)
        {
            // Any existing file at the path is removed before writing.
            if (File.Exists(FilePath)) File.Delete(FilePath);

            //创建投产表
            var dt = new DataTable();
            dt.Columns.Add("人员编号");


            // 人员编号 comes first, then one column per row of Ds.Tables[0], named by its project
            // value; a repeated project name makes Columns.Add throw.
            for (var i = 0; i < Ds.Tables[0].Rows.Count; i++) dt.Columns.Add(Ds.Tables[0].Rows[i]["project"].ToString());
            Random r;
            r = new Random();

            if (string.Equals(Department, "所有", StringComparison.Ordinal))
                dsinfo = staffDAO.GetStaff();
            else
                dsinfo = staffDAO.GetStaffDepartment(Department);
            if (dsinfo.StrException != null) return new TransitInfo { StrException = dsinfo.StrException };


            // With staff found, one row is filled per person; with none, ten placeholder ids from
            // 1000 to 1009 are used so the sample still has rows. Each amount is a random multiple
            // of 100 from 0 to 9900, since Next(100) returns 0 to 99.
            if (dsinfo.Ds.Tables[0].Rows.Count > 0)
                for (var j = 0; j < dsinfo.Ds.Tables[0].Rows.Count; j++)
                {
                    var r1 = dt.NewRow();
                    r1[0] = dsinfo.Ds.Tables[0].Rows[j]["人员编号"].ToString();
                    for (var j1 = 0; j1 < Ds.Tables[0].Rows.Count; j1++) r1[j1 + 1] = (r.Next(100) * 100).ToString(CultureInfo.CurrentCulture);

                    dt.Rows.Add(r1);
                }
            else
                for (var j = 0; j < 10; j++)
                {
                    var r1 = dt.NewRow();
                    r1[0] = "100" + j.ToString(CultureInfo.CurrentCulture);
                    for (var j1 = 0; j1 < Ds.Tables[0].Rows.Count; j1++) r1[j1 + 1] = (r.Next(100) * 100).ToString(CultureInfo.CurrentCulture);

                    dt.Rows.Add(r1);
                }


            // The caller's DataSet is emptied and given the sample table, because WriteExcel
            // writes only Tables[0].
            Ds.Tables.Clear();
            Ds.Tables.Add(dt);
            return WriteExcel(Ds, FilePath);
        }
    }
}
