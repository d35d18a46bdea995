// Stand-in for ADO (ADODB) over SQLite: Connection opens the SQLite file that the connection
// string's Data Source names; Provider and the other OLE DB parts are left out.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ADODB
{
    public class Connection
    {
        internal SqliteConnection Sqlite;

        public string ConnectionString { get; set; }

        public int State
        {
            get { return (int)(Sqlite == null ? ObjectStateEnum.adStateClosed : ObjectStateEnum.adStateOpen); }
        }

        /// <summary>
        /// Opens the connection string given, or ConnectionString when it is empty.
        /// </summary>
        public void Open(string connectionString, string userId, string password, int options)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
            }
            string dataSource = (ConnectionString ?? "").Split(';')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1].Trim().Trim('"'))
                .FirstOrDefault();
            if (dataSource == null)
            {
                throw new COMException("The connection string names no Data Source.");
            }
            SqliteConnection sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dataSource }.ToString());
            sqlite.Open();
            Sqlite = sqlite;
        }

        public void Close()
        {
            if (Sqlite != null)
            {
                Sqlite.Dispose();
                Sqlite = null;
            }
        }

        /// <summary>
        /// adSchemaTables: a row per table with TABLE_NAME. adSchemaColumns: a row per column with
        /// COLUMN_NAME, DATA_TYPE, TABLE_NAME, TABLE_CATALOG and TABLE_SCHEMA, only for the table
        /// named third in the restrictions when one is named.
        /// </summary>
        public Recordset OpenSchema(SchemaEnum schema, object restrictions = null, object schemaId = null)
        {
            List<string> tables = Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'")
                .Select(row => (string)row[0]).ToList();
            if (schema == SchemaEnum.adSchemaTables)
            {
                return new Recordset(new[] { "TABLE_NAME" }, new[] { "text" }, tables.Select(name => new object[] { name }));
            }
            string table = (restrictions as object[])?.ElementAtOrDefault(2) as string;
            List<object[]> columns = new List<object[]>();
            foreach (string name in tables.Where(name => table == null || name.Equals(table, StringComparison.OrdinalIgnoreCase)))
            {
                foreach (object[] column in TableInfo(name))
                {
                    columns.Add(new object[] { column[1], (int)Field.TypeOf((string)column[2]), name, "main", "" });
                }
            }
            return new Recordset(new[] { "COLUMN_NAME", "DATA_TYPE", "TABLE_NAME", "TABLE_CATALOG", "TABLE_SCHEMA" },
                new[] { "text", "integer", "text", "text", "text" }, columns);
        }

        /// <summary>
        /// The table's columns: cid, name, declared type, notnull, default, primary key position.
        /// </summary>
        internal List<object[]> TableInfo(string table)
        {
            return Query("SELECT * FROM pragma_table_info($table)", table);
        }

        internal List<object[]> Query(string sql, string table = null)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand command = Sqlite.CreateCommand())
            {
                command.CommandText = sql;
                if (table != null)
                {
                    command.Parameters.AddWithValue("$table", table);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }
    }
}
