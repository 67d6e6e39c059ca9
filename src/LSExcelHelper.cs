/*
 * Converts between DataTables and Excel workbooks with NPOI, choosing the .xlsx format or the
 * older .xls format from the file name given to the constructor. DataTableToExcel writes one sheet
 * of text cells and reports the rows written; ExcelToDataTable reads the first sheet into a
 * single-table DataSet. Both methods open a FileStream into the fs field and leave it open, and
 * Dispose closes it, so the instance should be disposed after use. Caught errors go to the
 * exception log through LSExceptionDAO, and the caller sees only StrException set.
 */
using System;
using System.Data;
using System.IO;
using LS.DAL_SQL;
using LS.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GARTATRO.BLL
{
    /// <summary>
    /// Meant for one file per instance: the file name is fixed at construction, and every call
    /// returns the same DataSetInfo or TransitInfo object.
    /// </summary>
    public class LSExcelHelper : IDisposable
    {
        //记录日志异常
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();

        private readonly string fileName;
        private readonly DataSetInfo dsinfo = new DataSetInfo();
        private readonly TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Holds the stream from the most recent call; Dispose closes only this one.
        /// </summary>
        private FileStream fs;
        private bool disposed;
        private IWorkbook workbook;

        //构造函数
        /// <param name="FileName">文件名称</param>
        public LSExcelHelper(string FileName)
        {
            fileName = FileName;
            disposed = false;
        }
        //导入导出
        //数据表导出到Excel文件
        #region 数据表导出到Excel文件
        /// <summary>
        /// 数据表导出到Excel文件
        /// </summary>
        /// <param name="Data">导出的数据集</param>
        /// <param name="SheetName">保存到EXCEL的SHEET名</param>
        /// <param name="IsColumnWritten">第一行是否写入列名</param>
        /// <returns>写入的行数</returns>
        public TransitInfo DataTableToExcel(DataTable Data, string SheetName, bool IsColumnWritten)
        {
            // The file is created, or an existing one cut to nothing, before the extension is checked,
            // so an unknown extension still leaves a file and returns RowsCount 0.
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // The .xlsx test comes first because every .xlsx name also contains .xls. Matching is
            // ordinal and case-sensitive and needs the extension after the first character, so
            // report.XLSX selects no format.
            if (fileName.IndexOf(".xlsx", StringComparison.Ordinal) > 0)
            {
                workbook = new XSSFWorkbook();
            }
            else if (fileName.IndexOf(".xls", StringComparison.Ordinal) > 0)
            {
                workbook = new HSSFWorkbook();
            }
            try
            {
                int i, j;
                ISheet sheet;
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(SheetName);
                }
                else
                {
                    trinfo.RowsCount = 0;
                    return trinfo;
                }
                if (IsColumnWritten)
                {
                    //写入DataTable的列名
                    var headerRow = sheet.CreateRow(0);
                    for (var col = 0; col < Data.Columns.Count; col++)
                    {
                        headerRow.CreateCell(col).SetCellValue(Data.Columns[col].ColumnName);
                    }

                    // j is the next sheet row index: data starts at row 1 after a header and at
                    // row 0 otherwise.
                    j = 1;
                }
                else
                {
                    j = 0;
                }

                //写入DataTable的数据
                for (i = 0; i < Data.Rows.Count; i++)
                {
                    var dataRow = sheet.CreateRow(j);
                    for (var col = 0; col < Data.Columns.Count; col++)
                    {
                        // Every value is written as text through ToString, so numbers and dates
                        // become strings and DBNull becomes an empty text.
                        dataRow.CreateCell(col).SetCellValue(Data.Rows[i][col].ToString());
                    }
                    j++;
                }
                workbook.Write(fs, false);
                // RowsCount counts sheet rows including the header: 3 data rows give 4 with
                // IsColumnWritten true and 3 without it.
                trinfo.RowsCount = j;
                return trinfo;
            }
            catch (Exception ex)
            {
                // Only the log receives the exception message; the caller gets StrException
                // without details.
                exlog.InsException("LS_Excelhelper.cs DataTableToExcel", ex.Message);
                trinfo.StrException = "";
                return trinfo;
            }
        }
        #endregion

        #region Excel文件导出到数据表
        /// <summary>
        /// Excel文件导出到数据表
        /// </summary>
        /// <param name="IsFirstRowColumn">EXCEL第一行是否为列名</param>
        /// <returns>数据表集</returns>
        public DataSetInfo ExcelToDataTable(bool IsFirstRowColumn)
        {
            ISheet sheet = null;
            var data = new DataTable();
            int startRow;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (fileName.IndexOf(".xlsx", StringComparison.Ordinal) > 0)
                    //XLSX文件，为XSSFWorkbook对象
                {
                    workbook = new XSSFWorkbook(fs, false);
                }
                else if (fileName.IndexOf(".xls", StringComparison.Ordinal) > 0)
                    //XLS文件，为HSSFWorkbook对象
                {
                    workbook = new HSSFWorkbook(fs);
                }
                if (workbook.NumberOfSheets > 0)
                {
                    sheet = workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    // The header, or the first data row when IsFirstRowColumn is false, is always
                    // sheet row 0, and its LastCellNum, one past the last cell index, sets how
                    // many columns every row gets.
                    var firstRow = sheet.GetRow(0);
                    var cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数
                    if (IsFirstRowColumn)
                    {
                        // Header cells are read as strings, so a numeric header cell throws and is
                        // logged; a repeated header text stops the import with an error naming
                        // that text and no DataSet.
                        for (var i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            for (var j = 0; j < data.Columns.Count; j++)
                            {
                                if (data.Columns[j].ColumnName == firstRow.GetCell(i).StringCellValue)
                                {
                                    dsinfo.StrException = "EXCEL有重复的列名：" + firstRow.GetCell(i).StringCellValue;
                                    return dsinfo;
                                }
                            }
                            var column = new DataColumn(firstRow.GetCell(i).StringCellValue);
                            data.Columns.Add(column);
                        }

                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        // Without headers, the columns get DataTable's default names Column1,
                        // Column2 and so on.
                        for (var i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            data.Columns.Add(new DataColumn());
                        }

                        startRow = sheet.FirstRowNum;
                    }
                    //最后一行的标号
                    var rowCount = sheet.LastRowNum;
                    // LastRowNum is the last row's index, hence <=; rows NPOI has no record of are
                    // skipped, so blank sheet rows add no empty DataRows.
                    for (var i = startRow; i <= rowCount; ++i)
                    {
                        var row = sheet.GetRow(i);
                        if (row == null) continue; //没有数据的行默认是null
                        var dataRow = data.NewRow();
                        // Cells outside the header's columns are ignored; missing cells stay DBNull.
                        // Table column 0 is the header's first cell, which need not be in column A.
                        for (var j = firstRow.FirstCellNum; j < cellCount; ++j)
                        {
                            if (row.GetCell(j) != null)
                                dataRow[j - firstRow.FirstCellNum] = row.GetCell(j).ToString(); //同理，没有数据的单元格都默认是null
                        }
                        data.Rows.Add(dataRow);
                    }
                }
                

                // Also reached when the workbook has no sheet, which gives a DataSet with one
                // empty table.
                var ds = new DataSet();
                ds.Tables.Add(data);
                dsinfo.Ds = ds;
                return dsinfo;
            }
            catch (Exception ex)
            {
                exlog.InsException("LS_Excelhelper.cs ExcelToDataTable", ex.Message);
                dsinfo.StrException = "";
                return dsinfo;
            }
        }
        #endregion

        //实现IDisposable接口
        //释放资源
        #region 释放占用的资源
        /// <summary>
        /// 释放占用的资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region 保护方法，释放资源
        /// <summary>
        /// 保护方法，释放资源
        /// </summary>
        /// <param name="disposing">True：包含受管资源的对象；否则，值False表示该对象仅包含非托管资源。</param>
        /// <remarks>
        /// Dispose(bool disposing)执行两种不同的清理操作。
        /// 如果 disposing 等于 true，则 Dispose(bool disposing) 方法释放对象引用的任何托管对象。
        /// 如果 disposing 等于 false，则 Dispose(bool disposing) 方法将不引用其他对象。
        /// 无论 disposing 的值是什么，对象自身的任何非托管资源都必须释放。
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    //Dispose(bool disposing) executed with disposing equal to true.
                    fs?.Close();
                }

                //Dispose(bool disposing) executed with disposing equal to false.
                fs = null;
                disposed = true;
            }
        }
        #endregion
    }
}
