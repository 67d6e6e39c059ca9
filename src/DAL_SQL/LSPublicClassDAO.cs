using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 表与字段的通用操作；表名、字段名作为标识符
    /// </summary>
    public class LSPublicClassDAO
    {
        /// <summary>
        /// 检查表是否存在
        /// </summary>
        public bool ExistTable(string TableName)
        {
            // Only entries of type 'table' count; views and indexes with the same name do not.
            return Count("LSPublicClassDAO.cs ExistTable",
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", TableName) > 0;
        }

        /// <summary>
        /// 查询指定表的字段是否存在
        /// </summary>
        public bool ExistProject(string Table, string Project)
        {
            return Count("LSPublicClassDAO.cs ExistProject",
                "SELECT COUNT(*) FROM pragma_table_info(@p0) WHERE name = @p1", Table, Project) > 0;
        }

        /// <summary>
        /// 检查指定表的配置是否存在
        /// </summary>
        public bool ExistValue(string Table, string Field, string Value)
        {
            // True when at least one row has Field equal to Value.
            return Rows(Table, Field, Value) > 0;
        }

        /// <summary>
        /// 表中配置行数
        /// </summary>
        public int Rows(string Table)
        {
            return Count("LSPublicClassDAO.cs Rows", "SELECT COUNT(*) FROM " + SqlHelper.Quote(Table));
        }

        /// <summary>
        /// 表行数
        /// </summary>
        public int Rows(string Table, string Field, string Value)
        {
            return Count("LSPublicClassDAO.cs Rows",
                "SELECT COUNT(*) FROM " + SqlHelper.Quote(Table) + " WHERE " + SqlHelper.Quote(Field) + " = @p0", Value);
        }

        /// <summary>
        /// 表中添加字段，Field 为“字段名 类型”
        /// </summary>
        public TransitInfo InsField(string Table, string Field)
        {
            // Splits at the first space only: "age INTEGER NOT NULL DEFAULT 0" gives the name
            // "age" and the rest "INTEGER NOT NULL DEFAULT 0". Only the name is quoted; the rest
            // goes into the SQL as written, and a bare name adds a column with no type.
            var parts = Field.Trim().Split(new[] { ' ' }, 2);
            var definition = SqlHelper.Quote(parts[0]) + (parts.Length > 1 ? " " + parts[1] : "");
            return SqlHelper.Run("LSPublicClassDAO.cs InsField",
                "ALTER TABLE " + SqlHelper.Quote(Table) + " ADD COLUMN " + definition);
        }

        /// <summary>
        /// 表中删除字段
        /// </summary>
        public TransitInfo DelField(string Table, string Field)
        {
            // SQLite refuses to drop some columns, for example a PRIMARY KEY or UNIQUE column, and
            // that error comes back through Run.
            return SqlHelper.Run("LSPublicClassDAO.cs DelField",
                "ALTER TABLE " + SqlHelper.Quote(Table) + " DROP COLUMN " + SqlHelper.Quote(Field));
        }

        /// <summary>
        /// 表中字段重命名
        /// </summary>
        public TransitInfo RenameField(string Table, string OldField, string NewField)
        {
            return SqlHelper.Run("LSPublicClassDAO.cs RenameField",
                "ALTER TABLE " + SqlHelper.Quote(Table) + " RENAME COLUMN " + SqlHelper.Quote(OldField) + " TO " + SqlHelper.Quote(NewField));
        }

        /// <summary>
        /// 删除表
        /// </summary>
        public TransitInfo DelTable(string Table)
        {
            return SqlHelper.Run("LSPublicClassDAO.cs DelTable", "DROP TABLE " + SqlHelper.Quote(Table));
        }

        /// <summary>
        /// 获取数据表不允许为空的字段
        /// </summary>
        public string[] GetIsNullField(string Table)
        {
            // notnull is quoted because NOTNULL is an SQLite keyword.
            return SqlHelper.Get("LSPublicClassDAO.cs GetIsNullField", new string[0],
                () => SqlHelper.Column("SELECT name FROM pragma_table_info(@p0) WHERE \"notnull\" = 1", Table));
        }

        /// <summary>
        /// 设置字段默认值，已有默认值的字段不修改。
        /// SQLite 不能修改字段的默认值，所以按新的字段定义重建该表。
        /// </summary>
        public TransitInfo SetFieldDefault(string TableName, string Field, string Default)
        {
            // A result with no StrException means either the default was set or there was nothing
            // to do.
            var trinfo = new TransitInfo();
            try
            {
                var columns = SqlHelper.Query("SELECT * FROM pragma_table_info(@p0)", TableName);
                // The name match is an exact, case-sensitive C# comparison.
                var column = columns.AsEnumerable().FirstOrDefault(row => row["name"].ToString() == Field);
                if (column == null)
                {
                    // An unknown field is reported without touching the table.
                    trinfo.StrException = "字段不存在：" + Field;
                    return trinfo;
                }
                // A column that already has a default is left alone and reported as success.
                if (column["dflt_value"] != DBNull.Value)
                {
                    return trinfo;
                }
                var definitions = new List<string>();
                foreach (DataRow row in columns.Rows)
                {
                    var definition = SqlHelper.Quote(row["name"].ToString()) + " " + row["type"];
                    if (Convert.ToInt64(row["pk"]) > 0) definition += " PRIMARY KEY AUTOINCREMENT";
                    if (Convert.ToInt64(row["notnull"]) > 0) definition += " NOT NULL";
                    // The new default becomes a quoted string literal with single quotes doubled,
                    // so O'Brien becomes 'O''Brien'. Other columns keep their dflt_value text,
                    // which is already SQL.
                    if (row == column) definition += " DEFAULT '" + Default.Replace("'", "''") + "'";
                    else if (row["dflt_value"] != DBNull.Value) definition += " DEFAULT " + row["dflt_value"];
                    definitions.Add(definition);
                }
                var table = SqlHelper.Quote(TableName);
                // The new table is built under the name TableName + "_default", then renamed.
                var temp = SqlHelper.Quote(TableName + "_default");
                using (var conn = SqlHelper.Open())
                using (var tran = conn.BeginTransaction())
                {
                    var cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    // Create, copy, drop and rename run as one command in the transaction. SELECT
                    // * copies by position, which works because the definitions keep the original
                    // column order. If any statement throws, Commit is skipped and disposing the
                    // transaction rolls back the rebuild.
                    cmd.CommandText = "CREATE TABLE " + temp + " (" + string.Join(", ", definitions) + "); INSERT INTO " + temp +
                        " SELECT * FROM " + table + "; DROP TABLE " + table + "; ALTER TABLE " + temp + " RENAME TO " + table;
                    cmd.ExecuteNonQuery();
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // The logged message is returned in StrException.
                trinfo.StrException = SqlHelper.Log("LSPublicClassDAO.cs SetFieldDefault", ex);
            }
            return trinfo;
        }

        /// <summary>
        /// The first argument is the full log label, not just a method name.
        /// </summary>
        private static int Count(string Where, string Sql, params object[] Args)
        {
            return SqlHelper.Get(Where, 0, () => Convert.ToInt32(SqlHelper.Scalar(Sql, Args)));
        }
    }
}
