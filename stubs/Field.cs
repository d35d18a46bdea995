// Stand-in for ADO (ADODB) over SQLite: Field and Fields, one column of a Recordset and its
// value in the current row, typed from the column's declared SQLite type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ADODB
{
    public class Field
    {
        #region Declared types

        static private readonly Dictionary<string, DataTypeEnum> DeclaredTypes = new Dictionary<string, DataTypeEnum>(StringComparer.OrdinalIgnoreCase)
        {
            { "integer", DataTypeEnum.adInteger }, { "int", DataTypeEnum.adInteger },
            { "bigint", DataTypeEnum.adBigInt }, { "smallint", DataTypeEnum.adSmallInt }, { "tinyint", DataTypeEnum.adUnsignedTinyInt },
            { "bit", DataTypeEnum.adBoolean }, { "boolean", DataTypeEnum.adBoolean },
            { "real", DataTypeEnum.adDouble }, { "float", DataTypeEnum.adDouble }, { "double", DataTypeEnum.adDouble },
            { "money", DataTypeEnum.adCurrency }, { "currency", DataTypeEnum.adCurrency },
            { "decimal", DataTypeEnum.adNumeric }, { "numeric", DataTypeEnum.adNumeric },
            { "date", DataTypeEnum.adDBTimeStamp }, { "datetime", DataTypeEnum.adDBTimeStamp },
            { "char", DataTypeEnum.adVarWChar }, { "varchar", DataTypeEnum.adVarWChar }, { "nvarchar", DataTypeEnum.adVarWChar }, { "text", DataTypeEnum.adVarWChar },
            { "memo", DataTypeEnum.adLongVarWChar }, { "ntext", DataTypeEnum.adLongVarWChar }, { "longtext", DataTypeEnum.adLongVarWChar },
            { "blob", DataTypeEnum.adLongVarBinary }, { "image", DataTypeEnum.adLongVarBinary }
        };

        /// <summary>
        /// The .NET type of a value and the size of each ADO type; any other type is adVariant, kept as read.
        /// </summary>
        static private readonly Dictionary<DataTypeEnum, Tuple<Type, int>> ValueTypes = new Dictionary<DataTypeEnum, Tuple<Type, int>>
        {
            { DataTypeEnum.adInteger, Tuple.Create(typeof(int), 4) },
            { DataTypeEnum.adBigInt, Tuple.Create(typeof(long), 8) },
            { DataTypeEnum.adSmallInt, Tuple.Create(typeof(short), 2) },
            { DataTypeEnum.adUnsignedTinyInt, Tuple.Create(typeof(byte), 1) },
            { DataTypeEnum.adBoolean, Tuple.Create(typeof(bool), 2) },
            { DataTypeEnum.adDouble, Tuple.Create(typeof(double), 8) },
            { DataTypeEnum.adCurrency, Tuple.Create(typeof(decimal), 8) },
            { DataTypeEnum.adNumeric, Tuple.Create(typeof(decimal), 19) },
            { DataTypeEnum.adDBTimeStamp, Tuple.Create(typeof(DateTime), 16) },
            { DataTypeEnum.adVarWChar, Tuple.Create(typeof(string), 255) },
            { DataTypeEnum.adLongVarWChar, Tuple.Create(typeof(string), int.MaxValue) },
            { DataTypeEnum.adLongVarBinary, Tuple.Create(typeof(byte[]), int.MaxValue) },
            { DataTypeEnum.adVariant, Tuple.Create(typeof(object), 0) }
        };

        /// <summary>
        /// The ADO type of a declared type such as varchar(50) or decimal(10,2).
        /// </summary>
        static internal DataTypeEnum TypeOf(string declaredType)
        {
            DataTypeEnum type;
            return DeclaredTypes.TryGetValue(declaredType.Split('(')[0].Trim(), out type) ? type : DataTypeEnum.adVariant;
        }

        #endregion Declared types

        private readonly Recordset _Owner;

        internal readonly int Index;
        internal readonly string BaseName;
        internal readonly bool IsKey;

        internal Field(Recordset owner, int index, string name, string declaredType, string baseName = null, bool isKey = false, bool autoIncrement = false)
        {
            _Owner = owner;
            Index = index;
            Name = name;
            BaseName = baseName ?? name;
            IsKey = isKey;
            Type = TypeOf(declaredType);
            string[] sizes = declaredType.Split('(', ',', ')');
            DefinedSize = sizes.Length > 2 ? int.Parse(sizes[1]) : ValueTypes[Type].Item2;
            NumericScale = sizes.Length > 3 ? byte.Parse(sizes[2]) : (byte)0;
            Attributes = autoIncrement ? 90 : 0;
        }

        public string Name { get; private set; }

        public DataTypeEnum Type { get; private set; }

        public int DefinedSize { get; private set; }

        public byte NumericScale { get; private set; }

        /// <summary>
        /// 90 for an autoincrement key column, as ADO reports an identity column; 0 otherwise.
        /// </summary>
        public int Attributes { get; private set; }

        /// <summary>
        /// The value in the current row: DBNull.Value for NULL, else a value of the field's type.
        /// A value set is kept until the Recordset's Update.
        /// </summary>
        public object Value
        {
            get { return _Owner.GetValue(Index); }
            set { _Owner.SetValue(Index, value); }
        }

        /// <summary>
        /// Converts a value read or written to the field's .NET type.
        /// </summary>
        internal object ToType(object value)
        {
            Type target = ValueTypes[Type].Item1;
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(byte[]))
            {
                return Encoding.UTF8.GetBytes(value.ToString());
            }
            return Convert.ChangeType(value, target);
        }
    }

    public class Fields
    {
        private readonly List<Field> _List;

        internal Fields(List<Field> list)
        {
            _List = list;
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public Field this[int index]
        {
            get { return _List[index]; }
        }

        /// <summary>
        /// The field of that name, ignoring case; an unknown name throws a COMException, as ADO does.
        /// </summary>
        public Field this[string name]
        {
            get
            {
                return _List.FirstOrDefault(field => field.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new COMException(string.Format("No field named {0}.", name));
            }
        }

        internal IEnumerable<Field> All
        {
            get { return _List; }
        }
    }
}
