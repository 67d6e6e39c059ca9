/*
 * Static data access for one SQLite database. The connection string comes from the encrypted
 * LSString entry in LS.config beside the program; it is decrypted once and then cached. Each call
 * opens its own connection and disposes it before returning, and arguments are bound by position
 * as @p0, @p1 and so on. Execute, Scalar and Query throw on failure. Run, Select and Get wrap
 * them: they write the message to ls_exception and return a result object or a fallback instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LS.DAL_SQL;
using LS.Model;
using Microsoft.Data.Sqlite;

namespace LS.DAL
{
    /// <summary>
    /// 数据库帮助类：SQLite 数据库，连接串为 LS.config 中加密的 LSString；
    /// 参数按位置命名为 @p0、@p1……
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Decrypted connection string. It stays null until ConnString is first read and is then
        /// kept for the life of the process, so later edits to LS.config are not seen.
        /// </summary>
        private static string connString;

        /// <summary>
        /// Runs once before the class is first used. Without this provider, .NET Core cannot
        /// resolve legacy code pages by number.
        /// </summary>
        static SqlHelper()
        {
            //邮件使用代码页 936
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 读取程序目录下 LS.config 的 appSettings 配置
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string GetSetting(string Key)
        {
            // LS.config is loaded again on every call, and a missing or malformed file throws
            // here. The key match is exact and case-sensitive, the first match wins, and null
            // means no match.
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "LS.config"));
            foreach (XmlElement add in doc.SelectNodes("/configuration/appSettings/add"))
            {
                if (add.GetAttribute("key") == Key) return add.GetAttribute("value");
            }
            return null;
        }

        /// <summary>
        /// 解密后的连接串，相对的数据库文件以程序目录为准
        /// </summary>
        public static string ConnString
        {
            get
            {
                if (connString == null)
                {
                    var builder = new SqliteConnectionStringBuilder(new LSConfigStringDAO().DecryptLsString(GetSetting("LSString")));
                    // Path.Combine leaves an absolute DataSource unchanged and prefixes a relative
                    // one with the program directory, so data/ls.db ends up inside that directory.
                    builder.DataSource = Path.Combine(AppContext.BaseDirectory, builder.DataSource);
                    connString = builder.ToString();
                }
                return connString;
            }
        }

        public static SqliteConnection Open()
        {
            var conn = new SqliteConnection(ConnString);
            conn.Open();
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection Conn, string Sql, object[] Args)
        {
            var cmd = Conn.CreateCommand();
            cmd.CommandText = Sql;
            for (var i = 0; i < Args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, Args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        public static int Execute(string Sql, params object[] Args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, Sql, Args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string Sql, params object[] Args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, Sql, Args))
            {
                // ExecuteScalar gives the first column of the first row, null when there are no
                // rows, and DBNull for a NULL value.
                return cmd.ExecuteScalar();
            }
        }

        public static DataTable Query(string Sql, params object[] Args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, Sql, Args))
            using (var reader = cmd.ExecuteReader())
            {
                // All rows are buffered first, because a column's type can only be chosen after
                // every value in it has been seen.
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                //SQLite 的同一列可有不同类型的值：类型一致时保留，否则按文本
                var dt = new DataTable();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    //声明为 DATETIME 的列：写入的文本按当前区域性解析为时间
                    if (string.Equals(reader.GetDataTypeName(i), "DATETIME", StringComparison.OrdinalIgnoreCase))
                    {
                        dt.Columns.Add(reader.GetName(i), typeof(DateTime));
                        foreach (var row in rows.Where(row => row[i] is string))
                        {
                            // Text is parsed with the current culture, which matches how the DAO
                            // classes write times. Text that does not parse throws and fails the
                            // whole query.
                            row[i] = DateTime.Parse((string)row[i], CultureInfo.CurrentCulture);
                        }
                        continue;
                    }
                    var types = rows.Select(row => row[i]).Where(value => value != DBNull.Value).Select(value => value.GetType()).Distinct().ToList();
                    // A column becomes text when its non-NULL values have zero or several distinct
                    // types. Values 1 and 2 are both Int64 and keep that type; 1 together with "a"
                    // becomes string, with 1 turned into "1"; an all-NULL column becomes string.
                    var text = types.Count != 1;
                    dt.Columns.Add(reader.GetName(i), text ? typeof(string) : types[0]);
                    if (!text) continue;
                    foreach (var row in rows.Where(row => row[i] != DBNull.Value))
                    {
                        row[i] = Convert.ToString(row[i], CultureInfo.InvariantCulture);
                    }
                }
                foreach (var row in rows)
                {
                    dt.Rows.Add(row);
                }
                return dt;
            }
        }

        /// <summary>
        /// 执行语句；异常记入 ls_exception，并在 StrException 中返回
        /// </summary>
        /// <param name="Where">"文件 方法"</param>
        public static TransitInfo Run(string Where, string Sql, params object[] Args)
        {
            var trinfo = new TransitInfo();
            try
            {
                // RowsCount is set only on success and StrException only on failure, so a null
                // StrException means success.
                trinfo.RowsCount = Execute(Sql, Args);
            }
            catch (Exception ex)
            {
                trinfo.StrException = Log(Where, ex);
            }
            return trinfo;
        }

        /// <summary>
        /// 查询；结果为 Ds 的第一张表，异常记入 ls_exception，并在 StrException 中返回
        /// </summary>
        /// <param name="Where">"文件 方法"</param>
        public static DataSetInfo Select(string Where, string Sql, params object[] Args)
        {
            var dsinfo = new DataSetInfo();
            try
            {
                var ds = new DataSet();
                ds.Tables.Add(Query(Sql, Args));
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.StrException = Log(Where, ex);
            }
            return dsinfo;
        }

        /// <summary>
        /// 读取一个值；异常记入 ls_exception，返回 Fail
        /// </summary>
        /// <param name="Where">"文件 方法"</param>
        public static T Get<T>(string Where, T Fail, Func<T> Read)
        {
            try
            {
                // Fail is built by the caller before the call. Any exception thrown inside Read,
                // including from Query, is logged and replaced by Fail.
                return Read();
            }
            catch (Exception ex)
            {
                Log(Where, ex);
                return Fail;
            }
        }

        /// <summary>
        /// 查询结果第一列的值
        /// </summary>
        public static string[] Column(string Sql, params object[] Args)
        {
            // DBNull.ToString gives an empty string, so NULL values appear as empty entries, and
            // no rows give an empty array.
            return Query(Sql, Args).AsEnumerable().Select(row => row[0].ToString()).ToArray();
        }

        /// <summary>
        /// 记录异常，返回其消息
        /// </summary>
        public static string Log(string Where, Exception Ex)
        {
            // InsException uses Execute directly and swallows its own errors, so logging never
            // recurses and never throws from the insert.
            new LSExceptionDAO().InsException(Where, Ex.Message);
            return Ex.Message;
        }

        /// <summary>
        /// 表名、字段名作为标识符加引号
        /// </summary>
        public static string Quote(string Name)
        {
            return "\"" + Name.Replace("\"", "\"\"") + "\"";
        }
    }
}
