// Stand-in for ADO (ADODB) over SQLite: Recordset, a static cursor that keeps the rows of its
// SELECT and writes a new, changed or deleted row to the base table by its primary key.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace ADODB
{
    public class Recordset
    {
        private Connection _Connection;
        private string _Table;
        private bool _ReadOnly;
        private List<object[]> _Rows = new List<object[]>();
        private int _Position;
        private bool _IsNew;
        private bool[] _Changed;
        private object[] _Original;

        public Recordset()
        {
        }

        /// <summary>
        /// A read-only recordset of rows already read, as OpenSchema gives.
        /// </summary>
        internal Recordset(string[] names, string[] declaredTypes, IEnumerable<object[]> rows)
        {
            _ReadOnly = true;
            Fields = new Fields(names.Select((name, i) => new Field(this, i, name, declaredTypes[i])).ToList());
            _Rows = rows.ToList();
            State = (int)ObjectStateEnum.adStateOpen;
        }

        public Fields Fields { get; private set; }

        public int State { get; private set; }

        public int RecordCount
        {
            get { return _Rows.Count; }
        }

        public bool EOF
        {
            get { return _Position >= _Rows.Count; }
        }

        /// <summary>
        /// Runs the SELECT and keeps its rows; adLockReadOnly refuses every change.
        /// </summary>
        public void Open(string source, Connection activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
        {
            // cursorType and options are ignored here. Calling Open on an open Recordset simply
            // reads the new SELECT, whereas ADO raises an error when Open is called on an open
            // Recordset.
            _Connection = activeConnection;
            _ReadOnly = lockType == LockTypeEnum.adLockReadOnly;
            _Rows = new List<object[]>();
            _Position = 0;
            _Changed = null;
            using (SqliteCommand command = activeConnection.Sqlite.CreateCommand())
            {
                command.CommandText = source;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    List<Field> fields = new List<Field>();
                    foreach (DataRow column in reader.GetSchemaTable().Rows)
                    {
                        string table = column["BaseTableName"] as string;
                        string baseName = column["BaseColumnName"] as string;
                        object[] info = string.IsNullOrEmpty(table) ? null
                            : activeConnection.TableInfo(table).FirstOrDefault(c => baseName.Equals((string)c[1], StringComparison.OrdinalIgnoreCase));
                        if (info == null)
                        {
                            fields.Add(new Field(this, fields.Count, reader.GetName(fields.Count), ""));
                            continue;
                        }
                        _Table = _Table ?? table;
                        bool isKey = (long)info[5] > 0;
                        bool autoIncrement = isKey && "integer".Equals((string)info[2], StringComparison.OrdinalIgnoreCase)
                            && activeConnection.TableInfo(table).Count(c => (long)c[5] > 0) == 1;
                        fields.Add(new Field(this, fields.Count, reader.GetName(fields.Count), (string)info[2], (string)info[1], isKey, autoIncrement));
                    }
                    Fields = new Fields(fields);
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        _Rows.Add(fields.Select(field => field.ToType(row[field.Index])).ToArray());
                    }
                }
            }
            State = (int)ObjectStateEnum.adStateOpen;
        }

        public void Close()
        {
            _Rows.Clear();
            State = (int)ObjectStateEnum.adStateClosed;
        }

        public void MoveFirst()
        {
            _Position = 0;
        }

        public void MoveNext()
        {
            // At EOF this does nothing, where ADO raises an error. MoveNext and MoveFirst here
            // never write pending changes, whereas ADO calls Update before leaving an edited row.
            if (!EOF)
            {
                _Position++;
            }
        }

        /// <summary>
        /// Takes "Name = value", the value possibly wrapped in ' or #, and moves forward from the
        /// current row to the first row whose field equals it (text ignoring case), else to EOF.
        /// </summary>
        public void Find(string criteria, int skipRecords = 0, SearchDirectionEnum searchDirection = SearchDirectionEnum.adSearchForward)
        {
            // Only the = form is read, and skipRecords and searchDirection are ignored; ADO's Find
            // also accepts <, >, <=, >=, <> and LIKE.
            string[] pair = criteria.Split(new[] { '=' }, 2);
            Field field = Fields[pair[0].Trim()];
            string text = pair[1].Trim();
            if (text.Length > 1 && (text[0] == '\'' || text[0] == '#') && text[text.Length - 1] == text[0])
            {
                text = text.Substring(1, text.Length - 2);
            }
            object wanted = field.ToType(text);
            while (!EOF && !(wanted is string
                ? string.Equals(_Rows[_Position][field.Index] as string, (string)wanted, StringComparison.OrdinalIgnoreCase)
                : wanted.Equals(_Rows[_Position][field.Index])))
            {
                _Position++;
            }
        }

        public void AddNew(object fieldList = null, object values = null)
        {
            CheckWritable();
            _Rows.Add(Fields.All.Select(field => (object)DBNull.Value).ToArray());
            _Position = _Rows.Count - 1;
            _IsNew = true;
            _Changed = new bool[Fields.Count];
        }

        /// <summary>
        /// Writes the pending new row (INSERT, its autoincrement key then filled in) or the
        /// changed row (UPDATE by the primary key); without a pending change it does nothing.
        /// </summary>
        public void Update(object fieldList = null, object values = null)
        {
            // fieldList and values are ignored here, whereas ADO assigns them to the current row
            // before saving.
            if (_Changed == null)
            {
                return;
            }
            object[] row = _Rows[_Position];
            List<Field> changed = Fields.All.Where(field => _Changed[field.Index]).ToList();
            using (SqliteCommand command = _Connection.Sqlite.CreateCommand())
            {
                foreach (Field field in changed)
                {
                    command.Parameters.AddWithValue("$v" + field.Index, row[field.Index]);
                }
                if (_IsNew)
                {
                    command.CommandText = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})", _Table,
                        string.Join(", ", changed.Select(field => "\"" + field.BaseName + "\"")),
                        string.Join(", ", changed.Select(field => "$v" + field.Index)));
                }
                else
                {
                    command.CommandText = string.Format("UPDATE \"{0}\" SET {1}{2}", _Table,
                        string.Join(", ", changed.Select(field => string.Format("\"{0}\" = $v{1}", field.BaseName, field.Index))),
                        KeyFilter(command, _Original));
                }
                command.ExecuteNonQuery();
                if (_IsNew)
                {
                    command.CommandText = "SELECT last_insert_rowid()";
                    foreach (Field field in Fields.All.Where(field => field.Attributes == 90))
                    {
                        row[field.Index] = field.ToType(command.ExecuteScalar());
                    }
                }
            }
            _IsNew = false;
            _Changed = null;
        }

        /// <summary>
        /// Deletes the current row from the table at once.
        /// </summary>
        public void Delete(AffectEnum affectRecords)
        {
            CheckWritable();
            CheckCurrent();
            using (SqliteCommand command = _Connection.Sqlite.CreateCommand())
            {
                command.CommandText = string.Format("DELETE FROM \"{0}\"{1}", _Table, KeyFilter(command, _Rows[_Position]));
                command.ExecuteNonQuery();
            }
            // After Delete the next row becomes current here, whereas ADO keeps the deleted row
            // current until a move; affectRecords is also ignored.
            _Rows.RemoveAt(_Position);
            _Changed = null;
        }

        #region Current row

        internal object GetValue(int index)
        {
            CheckCurrent();
            return _Rows[_Position][index];
        }

        internal void SetValue(int index, object value)
        {
            CheckWritable();
            CheckCurrent();
            object[] row = _Rows[_Position];
            if (_Changed == null)
            {
                _Changed = new bool[row.Length];
                _Original = (object[])row.Clone();
            }
            row[index] = Fields[index].ToType(value);
            _Changed[index] = true;
        }

        private void CheckWritable()
        {
            if (_ReadOnly)
            {
                throw new COMException("The recordset is read-only.");
            }
        }

        private void CheckCurrent()
        {
            if (EOF)
            {
                throw new COMException("There is no current record.");
            }
        }

        /// <summary>
        /// The WHERE clause on the primary key's values in the row, added to the command as parameters.
        /// </summary>
        private string KeyFilter(SqliteCommand command, object[] row)
        {
            List<Field> keys = Fields.All.Where(field => field.IsKey).ToList();
            if (keys.Count == 0)
            {
                throw new COMException(string.Format("The table {0} has no primary key in the recordset.", _Table));
            }
            foreach (Field key in keys)
            {
                command.Parameters.AddWithValue("$k" + key.Index, row[key.Index]);
            }
            return " WHERE " + string.Join(" AND ", keys.Select(key => string.Format("\"{0}\" = $k{1}", key.BaseName, key.Index)));
        }

        #endregion Current row
    }
}
