/*
 * Wraps one SQL query and one connection string around a single shared ADO connection and
 * recordset. Rows are loaded into a list of CommonRecord objects, and changes are written back
 * through the same recordset. The read and write methods open the connection and the recordset
 * when they find them closed, work on the rows the query returns, and close both when withClose is
 * true. Passing false keeps them open so the next call reuses the same cursor, and Close releases
 * them later. Incoming values go through ConvertForADO, which turns them into a .NET type that
 * matches each field's ADO type.
 */
using ADODB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorlaRex.Utilities.Database
{
    /// <summary>
    /// Enumerating an instance walks CR_List, so it only sees rows loaded by ReadAllData; Add,
    /// Update and Delete write to the recordset without touching that list.
    /// </summary>
    public class CommonRecords : IEnumerable<CommonRecord>
    {
        /// <summary>
        /// Column read into CurrentID after an insert or update; it can be changed through KeyName,
        /// and Add with a ref message replaces it with any field whose Attributes value is 90.
        /// </summary>
        private string _KeyName = "Counter";
        /// <summary>
        /// Filled only by ReadAllData and never cleared, so each read appends to what is already
        /// there.
        /// </summary>
        public List<CommonRecord> CR_List;
        /// <summary>
        /// One recordset and one connection are shared by every method, so an operation run with
        /// withClose false leaves them open with their cursor position for the next call.
        /// </summary>
        Recordset ADORS = new Recordset();
        Connection ADOConn = new Connection();
        /// <summary>
        /// Passed to every ADORS.Open; the default adLockReadOnly only lets ADO read, so Add,
        /// Update and Delete need an updatable lock type from the constructor.
        /// </summary>
        private LockTypeEnum LockType;
        /// <summary>
        /// Reset at the start of the bool Add and Update variants and filled with the names of
        /// fields assigned without error, in field order.
        /// </summary>
        private List<string> listChampOK;
        /// <summary>
        /// Name of the field being written when a bool Add or Update variant fails; reset to an
        /// empty string at the start of those calls.
        /// </summary>
        private string fieldOnErr;
        private string _SQL_Str, _Conn_Str;

        /// <summary>
        /// Stores the query and connection settings and loads all rows at once, so the connection
        /// is opened during construction and a failure there throws.
        /// </summary>
        public CommonRecords(string sQL_Str, string conn_Str, int firstFieldIndex = 0, bool withClose = true, LockTypeEnum lockType = LockTypeEnum.adLockReadOnly)
        {
            _SQL_Str = sQL_Str;
            _Conn_Str = conn_Str;
            CR_List = new List<CommonRecord>();
            LockType = lockType;
            ReadAllData(firstFieldIndex, withClose);
        }

        /// <summary>
        /// _KeyName = "Counter"
        /// </summary>
        public string KeyName
        {
            // Write-only: sets the column that Add and the first two Update overloads read into
            // CurrentID.
            set
            {
                _KeyName = value;
            }
        }

        /// <summary>
        /// Starts at -1 and only changes after a successful Add or Update, so -1 means no row has
        /// been written yet through this instance.
        /// </summary>
        object _CurrentID = -1;
        /// <summary>
        /// Same backing field the bool Add and Update variants set, exposed so a caller can see
        /// which field stopped the write.
        /// </summary>
        public string FieldOnErr
        {
            get
            {
                return fieldOnErr;
            }

            set
            {
                fieldOnErr = value;
            }
        }

        /// <summary>
        /// Holds the key of the last row written: the _KeyName field value after Add and the first
        /// two Update overloads, or the caller's key value after the bool Update.
        /// </summary>
        public object CurrentID
        {
            get
            {
                return _CurrentID;
            }

            set
            {
                _CurrentID = value;
            }
        }

        /// <summary>
        /// Lets a caller inspect, after a bool Add or Update, which fields were stored before any
        /// failure.
        /// </summary>
        public List<string> ListChampOK
        {
            get
            {
                return listChampOK;
            }

            set
            {
                listChampOK = value;
            }
        }

        /// <summary>
        /// Same as the first constructor except that loading is optional; with withReadData false
        /// nothing touches the database until a later call.
        /// </summary>
        public CommonRecords(string sQL_Str, string conn_Str, bool withReadData, int firstFieldIndex = 0, bool withClose = true, LockTypeEnum lockType = LockTypeEnum.adLockReadOnly)
        {
            LockType = lockType;
            _SQL_Str = sQL_Str;
            _Conn_Str = conn_Str;
            CR_List = new List<CommonRecord>();

            if (withReadData)
                ReadAllData(firstFieldIndex, withClose);
        }

        /// <summary>
        /// Lists the column schema rows for the table named in the restriction array and reads the
        /// name, type, table, catalog and schema of each into locals that are not kept; it uses
        /// ADOConn as it currently stands and does not open it.
        /// </summary>
        public void test()
        {
            Recordset rs = ADOConn.OpenSchema(
               SchemaEnum.adSchemaColumns,
               new Object[] { null, null, "Villes" });

            // Each schema row describes one column, and MoveNext is what ends the loop at EOF.
            while (!rs.EOF)
            {
                // Do stuff with the schema data.

                string Liste_de_champs_de_la_table = rs.Fields["COLUMN_NAME"].Value.ToString();                          // (nvarchar) Le nom du champ
                string Type_de_chaque_champ = rs.Fields["DATA_TYPE"].Value.ToString();                                   // (smallint) Le type du champ
                string TABLE_NAME = rs.Fields["TABLE_NAME"].Value.ToString();                                            // (nvarchar) Le nom de la table parent de ce champ (Reprendre SQL et enlever TOP 1 *)
                string TABLE_CATALOG = rs.Fields["TABLE_CATALOG"].Value.ToString();                                      // (nvarchar) Doit etre equal à la base de donnee CAT (Reprendre SQL et enlever TOP 1 *)
                string TABLE_SCHEMA = rs.Fields["TABLE_SCHEMA"].Value.ToString();                                        // (nvarchar) Doit etre equal à la base de donnee schema (Reprendre SQL et enlever TOP 1 *)

                // Increment the index to avoid an endless loop. :)
                rs.MoveNext();
            }
        }

        /// <summary>
        /// Soit le premier champ doit être la clef primaire (AUTOINCREMENT),
        /// soit on utlise le renvoi d'erreur (ref) et on détruit l'enregistrement
        /// </summary>
        /// <param name="firstFieldIndex"></param>
        public void ReadAllData(int firstFieldIndex = 0, bool withClose = true)
        {
            // Copies every row of the query into a new CommonRecord keyed by column name and
            // appends it to CR_List; the summary's rule about the first field being the primary
            // key is what firstFieldIndex lets a caller skip.
            try
            {
                // Opening only when closed lets a call made after one with withClose false reuse
                // the live connection.
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                // When the recordset is already open it is not rewound, so a second read after
                // withClose false starts at EOF and adds no rows.
                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                while (!ADORS.EOF)
                {
                    CommonRecord cr = new CommonRecord();
                    // Columns before firstFieldIndex are skipped: a query returning Id, Name, City
                    // with firstFieldIndex 1 yields records holding only Name and City.
                    for (int i = firstFieldIndex; i < ADORS.Fields.Count; i++)
                    {
                        cr.Add(ADORS.Fields[i].Name, ADORS.Fields[i].Value);
                    }
                    CR_List.Add(cr);
                    ADORS.MoveNext();
                }

                // Leaving both open lets a caller follow the read with writes on the same cursor,
                // but the caller must then call Close.
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Only the connection is closed here, and only when withClose is true, so a
                // failure during a withClose false call leaves it open.
                if (withClose && ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    ADOConn.Close();
                }
                // The original exception is replaced by a plain Exception whose message appends
                // the SQL text and the connection string, which makes the failing query visible to
                // the caller.
                throw new Exception($"{ex.Message}{Environment.NewLine}" +
                    $"SQL => {_SQL_Str}" +
                    $"{Environment.NewLine}CNC => {_Conn_Str}");
            }
        }

        /// <summary>
        /// Writes the record's values into every row the query returns, with no key test, so the
        /// query itself must select only the rows meant to change.
        /// </summary>
        public void Update(CommonRecord cr, bool withClose = true)
        {
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                // Starts from the cursor's current position; on a freshly opened recordset that is
                // the first row.
                while (!ADORS.EOF)
                {
                    foreach (KeyValuePair<string, dynamic> kvp in cr.Fields)
                    {
                        // Fields whose Attributes value is 90 are left untouched, and values are
                        // assigned raw without ConvertForADO, unlike the other write methods.
                        if (ADORS.Fields[kvp.Key].Attributes != 90)
                        {
                            ADORS.Fields[kvp.Key].Value = kvp.Value;
                        }
                    }

                    // Each row is committed with its own Update call before moving on.
                    ADORS.Update();

                    ADORS.MoveNext();
                }
                try
                {
                    // If reading the key column raises a COMException, CurrentID keeps its
                    // previous value and the update still counts as done.
                    CurrentID = ADORS.Fields[_KeyName].Value;
                }
                catch (COMException)
                {
                }
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Il est possible que la clef soit numérique en char ...
        /// </summary>
        /// <param name="cr"></param>
        /// <param name="uniqueKeyName"></param>
        /// <param name="uniqueKeyValue"></param>
        public void Update(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue, bool withClose = true)
        {
            // Scans the rows from the current position and rewrites every row whose key matches,
            // comparing both keys as strings so a numeric key stored as text still matches, as the
            // summary notes.
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                while (!ADORS.EOF)
                {
                    // String Equals here is ordinal and case-sensitive, so "abc" does not match
                    // "ABC" in this overload, unlike the bool Update.
                    if (ADORS.Fields[uniqueKeyName].Value.ToString().Equals(uniqueKeyValue.ToString()) == true)
                    {
                        // This element can be updated
                        foreach (KeyValuePair<string, dynamic> kvp in cr.Fields)
                        {
                            // The key field itself is never rewritten even when the record carries
                            // it.
                            if (kvp.Key != uniqueKeyName)
                            {
                                dynamic newValue = null;
                                // Converting by the target field's ADO type turns strings such as
                                // "12" into the .NET value the column expects, and blank values
                                // into DBNull.
                                ConvertForADO(ADORS.Fields[kvp.Key], kvp.Value, ref newValue);
                                ADORS.Fields[kvp.Key].Value = newValue;
                            }
                        }

                        ADORS.Update();
                    }

                    ADORS.MoveNext();
                }
                try
                {
                    // Read after the loop has run to EOF; a COMException is swallowed and leaves
                    // CurrentID unchanged.
                    CurrentID = ADORS.Fields[_KeyName].Value;
                }
                catch (COMException)
                {
                    // Pas d'incrément
                }
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Updates the single row located by ADO Find on the key and reports failure through
        /// bigRetMsg and a false return instead of throwing.
        /// </summary>
        public bool Update(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue, ref string bigRetMsg, bool withClose = true)
        {
            // Both trackers are reset first so their contents always describe this call only.
            fieldOnErr = "";
            listChampOK = new List<string>();

            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                // An empty result set is reported as "No record" and returns false before any
                // cursor movement; the recordset and connection stay open in that case.
                if (ADORS.RecordCount == 0)
                {
                    bigRetMsg = "No record";
                    return false;
                }

                // Rewinding is needed because a previous call with withClose false may have left
                // the cursor elsewhere, and Find searches forward from the current row.
                ADORS.MoveFirst();

                if (!ADORS.EOF)
                {
                    string delimitor = "";
                    string insertKeyValue = "";
                    // CommonRecord picks the delimiter that suits the key field's ADO type; only
                    // delimitor is used here.
                    cr.TransformADOTypeToEnum(ADORS.Fields[uniqueKeyName].Type, ref delimitor, ref insertKeyValue);

                    // With key "Id", value 42 and delimiter "'" the criterion is "Id = '42'"; with
                    // an empty delimiter it is "Id = 42".
                    string critere = string.Format("{0} = {2}{1}{2}", uniqueKeyName, uniqueKeyValue, delimitor);

                    // Find with skip 0 searches forward starting at the current row, which is the
                    // first row after MoveFirst.
                    ADORS.Find(critere, 0, SearchDirectionEnum.adSearchForward);

                    // This element is updated if it exist
                    if ((ADORS.Fields[uniqueKeyName].Value.ToString()).Equals(uniqueKeyValue.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // This element can be updated
                        foreach (KeyValuePair<string, dynamic> kvp in cr.Fields)
                        {
                            // The key field is skipped so the row cannot be moved to a different
                            // key by this call.
                            if(kvp.Key != uniqueKeyName)
                            {
                                dynamic newValue = null;
                                // Conversion sits outside the per-field try, so a parse failure is
                                // caught by the outer handler and reported as "Erreur : ..."
                                // without setting fieldOnErr.
                                ConvertForADO(ADORS.Fields[kvp.Key], kvp.Value, ref newValue);
                                try
                                {
                                    ADORS.Fields[kvp.Key].Value = newValue;
                                    listChampOK.Add(kvp.Key);
                                }
                                catch(Exception ex)
                                {
                                    // The first field that cannot be assigned stops the call;
                                    // fields listed in listChampOK so far were set on the row, but
                                    // ADORS.Update is not reached.
                                    fieldOnErr = kvp.Key;
                                    bigRetMsg = string.Format("Field : {0} Erreur : {1}", fieldOnErr, ex.Message);
                                    if (withClose)
                                    {
                                        ADOConn.Close();
                                    }
                                    return false;
                                }
                            }
                        }

                        ADORS.Update();
                    }
                }
                
                try
                {
                    // CurrentID takes the caller's key value rather than reading it back from the
                    // recordset.
                    CurrentID = uniqueKeyValue;
                }
                catch (COMException ex)
                {
                    // Pas d'incrément
                    bigRetMsg = ex.Message;
                    return false;
                }
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes "Erreur : " plus the exception message, and the method
                // returns false.
                bigRetMsg = string.Format("Erreur : {0}", ex.Message);
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Marked obsolete in favour of the overload with a ref message; this one reports failure
        /// only as false and gives no reason.
        /// </summary>
        [Obsolete("Use bool Delete(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue,ref string bigRetMsg")]
        /// <summary>
        /// Use bool Delete(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue, ref string bigRetMsg
        /// </summary>
        /// <param name="cr"></param>
        /// <param name="uniqueKeyName"></param>
        /// <param name="uniqueKeyValue"></param>
        public bool Delete(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue, bool withClose = true)
        {
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                // Scans from the current position and compares keys as strings, ordinal and
                // case-sensitive.
                while (!ADORS.EOF)
                {
                    if (ADORS.Fields[uniqueKeyName].Value.ToString().Equals(uniqueKeyValue.ToString()) == true)
                    {
                        // Only the first matching row is deleted, because the loop breaks right
                        // after.
                        ADORS.Delete(AffectEnum.adAffectCurrent);
                        break;
                    }
                    ADORS.MoveNext();
                }
                // Runs whether or not a row matched.
                ADORS.Update();

                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                // Every exception collapses to false with no message.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the single row found by ADO Find on the key, with the same "No record" check and
        /// criterion building as the bool Update.
        /// </summary>
        public bool Delete(CommonRecord cr, string uniqueKeyName, dynamic uniqueKeyValue, ref string bigRetMsg, bool withClose = true)
        {
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                // An empty result set returns false with "No record" before MoveFirst, which would
                // otherwise fail on an empty recordset.
                if (ADORS.RecordCount == 0)
                {
                    bigRetMsg = "No record";
                    return false;
                }

                ADORS.MoveFirst();

                if(!ADORS.EOF)
                {
                    string delimitor = "";
                    string insertKeyValue = "";
                    cr.TransformADOTypeToEnum(ADORS.Fields[uniqueKeyName].Type, ref delimitor, ref insertKeyValue);

                    // Example: key "Code" with value ABC and delimiter "'" gives "Code = 'ABC'".
                    string critere = string.Format("{0} = {2}{1}{2}", uniqueKeyName, uniqueKeyValue, delimitor);
                    
                    // The following comparison is ordinal and ignores case, so a key read as "abc"
                    // matches a requested "ABC".
                    ADORS.Find(critere, 0, SearchDirectionEnum.adSearchForward);

                    // This element is deleted if it exist
                    if ((ADORS.Fields[uniqueKeyName].Value.ToString()).Equals(uniqueKeyValue.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // This element can be deleted
                        ADORS.Delete(AffectEnum.adAffectCurrent);
                    }
                }
                
                // Runs whether or not a row was deleted.
                ADORS.Update();
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                // The exception message is passed back unchanged and the method returns false.
                bigRetMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one new row built from the record and throws on any failure after closing the
        /// connection when withClose is true.
        /// </summary>
        public void Add(CommonRecord cr, bool withClose = true)
        {
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }


                // AddNew makes the new blank row current, so the assignments below fill it rather
                // than an existing row.
                ADORS.AddNew();
                foreach (KeyValuePair<string, dynamic> kvp in cr.Fields)
                {
                    // Fields whose Attributes value is 90 are not written; every other field in
                    // the record must exist in the query's columns.
                    if (ADORS.Fields[kvp.Key].Attributes != 90)
                    {
                        dynamic newValue = null;
                        ConvertForADO(ADORS.Fields[kvp.Key], kvp.Value, ref newValue);
                        ADORS.Fields[kvp.Key].Value = newValue;
                    }
                }

                ADORS.Update();
                try
                {
                    // After Update the _KeyName field of the current row is read into CurrentID; a
                    // COMException there leaves CurrentID unchanged without failing the insert.
                    CurrentID = ADORS.Fields[_KeyName].Value;
                }
                catch (COMException)
                {
                    // Pas d'incrément
                }
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                throw ex;
            }
        }
        /// <summary>
        /// Turns a value into the .NET type matching the ADO field: null or blank text becomes
        /// DBNull, text fields get the trimmed string, numeric and date fields are parsed from the
        /// trimmed text, and the remaining types get the original value back.
        /// </summary>
        public bool ConvertForADO(Field field, dynamic itemToConvert, ref dynamic itemConverted)
        {
            // Cleared first so the ref target never keeps a stale value from the caller.
            itemConverted = null;

            // Null is turned into an empty string so it takes the blank path below and ends up as
            // DBNull.Value.
            if (itemToConvert == null)
                itemToConvert = "";

            // The untouched value is kept for the field types that must receive it as given, such
            // as GUID or binary.
            dynamic itemOriginal = itemToConvert;
            // Every input is reduced to text, so a bool true becomes "True" and a double follows
            // the current culture's formatting before parsing.
            if (itemToConvert.GetType() != typeof(string))
            {
                itemToConvert = itemToConvert.ToString();
            }

            string valInString = itemToConvert.ToString();
            // Trimming makes "  12 " parse as 12 and makes whitespace-only input count as empty.
            valInString = valInString.Trim();

            if (valInString.GetType() == typeof(string))
            {
                // An empty or whitespace-only value is stored as database NULL whatever the field
                // type.
                if (string.IsNullOrEmpty(valInString))
                {
                    // C'est une valeur nulle en base
                    itemConverted = DBNull.Value;
                    return true;
                }
                switch (field.Type)
                {
                    // 64-bit and unsigned 32-bit columns are parsed as long; text that is not an
                    // integer throws FormatException.
                    case DataTypeEnum.adBigInt:
                        //Indicates an eight-byte signed integer (DBTYPE_I8).
                    case DataTypeEnum.adUnsignedBigInt:
                        //Indicates an eight-byte, unsigned integer (DBTYPE_UI8).
                    case DataTypeEnum.adUnsignedInt:
                        //Indicates a four-byte, unsigned integer (DBTYPE_UI4).
                        itemConverted = long.Parse(valInString);
                        break;

                    // Every string column type receives the trimmed text unchanged.
                    case DataTypeEnum.adBSTR:
                        //Indicates a null-terminated character string (Unicode).
                    case DataTypeEnum.adChar:
                        //Indicates a String value (DBTYPE_STR).
                    case DataTypeEnum.adWChar:
                        //Indicates a null-terminated Unicode character string.
                    case DataTypeEnum.adVarChar:
                        //Indicates a String value.
                    case DataTypeEnum.adVarWChar:
                        //Indicates a null-terminated Unicode character string.
                        itemConverted = valInString;
                        break;

                    // "-1" and "0" are mapped to "true" and "false" first; other text goes to
                    // bool.Parse, which accepts "True" or "false" in any case and throws on
                    // anything else.
                    case DataTypeEnum.adBoolean:
                        //Indicates a Boolean value (DBTYPE_BOOL).
                        if(valInString == "-1")
                            valInString = "true";

                        if (valInString == "0")
                            valInString = "false";

                        itemConverted = bool.Parse(valInString);
                        break;

                    // All these numeric types, small integers included, are parsed as double after
                    // the separator swap below.
                    case DataTypeEnum.adSmallInt:
                        //Indicates a two-byte signed integer (DBTYPE_I2).
                    case DataTypeEnum.adSingle:
                        //Indicates a single-precision floating-point value (DBTYPE_R4).
                    case DataTypeEnum.adDouble:
                        //Indicates a double-precision floating-point value (DBTYPE_R8).
                    case DataTypeEnum.adCurrency:
                        //Indicates a currency value (DBTYPE_CY). Currency is a fixed-point number
                        //with four digits to the right of the decimal point. It is stored in an eight-byte signed integer scaled by 10,000.
                    case DataTypeEnum.adDecimal:
                        //Indicates an exact numeric value with a fixed precision and scale (DBTYPE_DECIMAL). If this type is specified,
                        //you also must set the NumericScale and Precision properties of the Field object accordingly
                        //before appending it to the Fields collection of a Recordset object.
                    case DataTypeEnum.adTinyInt:
                        //Indicates a one-byte signed integer (DBTYPE_I1).
                    case DataTypeEnum.adNumeric:
                        //Indicates an exact numeric value with a fixed precision and scale (DBTYPE_NUMERIC).
                        string separateurDecimal = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // A dot is replaced by the current culture's decimal separator, so under a
                        // comma culture "3.5" becomes "3,5" and parses as 3.5; under a dot culture
                        // nothing changes.
                        if (!string.IsNullOrEmpty(separateurDecimal))
                        {
                            valInString = valInString.Replace(".", separateurDecimal);
                        }
                        itemConverted = double.Parse(valInString);
                        break;

                    // Date and time columns use DateTime.Parse with the current culture, so the
                    // text must follow that culture's date format.
                    case DataTypeEnum.adDate:
                        //Indicates a date value (DBTYPE_DATE). A date is stored as a double,
                        //whole number part is the number of days since December 30, 1899, and the fractional part is a fraction of a day.
                    case DataTypeEnum.adDBDate:
                        //Indicates a date value (yyyymmdd) (DBTYPE_DBDATE).
                    case DataTypeEnum.adDBTime:
                        //Indicates a time value (hhmmss) (DBTYPE_DBTIME).
                    case DataTypeEnum.adDBTimeStamp:
                        //Indicates a date/time stamp (yyyymmddhhmmss format plus a fraction in billionths) (DBTYPE_DBTIMESTAMP).
                        itemConverted = DateTime.Parse(valInString);
                        break;

                    // Small and 32-bit integer columns are parsed as int; "12.0" or text beyond
                    // the int range throws.
                    case DataTypeEnum.adInteger:
                        //Indicates a four-byte signed integer (DBTYPE_I4).
                    case DataTypeEnum.adUnsignedTinyInt:
                        //Indicates a one-byte unsigned integer (DBTYPE_UI1).
                    case DataTypeEnum.adUnsignedSmallInt:
                        //Indicates a two-byte unsigned integer (DBTYPE_UI2).
                        itemConverted = int.Parse(valInString);
                        break;

                    // Long binary columns receive the trimmed text as is.
                    case DataTypeEnum.adLongVarBinary:
                        //Indicates a long binary value.
                        itemConverted = valInString;
                        break;

                    case DataTypeEnum.adLongVarChar:
                        //Indicates a long String value (Parameter object only).
                    case DataTypeEnum.adLongVarWChar:
                        //Indicates a long null-terminated Unicode string value (Parameter object only).
                        itemConverted = valInString;
                        break;

                    // These types get the original untrimmed value, so a caller must already pass
                    // the right .NET object for them.
                    case DataTypeEnum.adEmpty:
                    //Specifies no value (DBTYPE_EMPTY).
                    case DataTypeEnum.adIDispatch:
                    //Indicates a pointer to an IDispatch interface on an OLE object (DBTYPE_IDISPATCH).
                    case DataTypeEnum.adError:
                    //Indicates a 32-bit error code (DBTYPE_ERROR).
                    case DataTypeEnum.adVariant:
                    //Indicates an Automation Variant (DBTYPE_VARIANT).
                    case DataTypeEnum.adIUnknown:
                    //Indicates a pointer to an IUnknown interface on an OLE object (DBTYPE_IUNKNOWN).
                    case DataTypeEnum.adFileTime:
                    //Indicates a 64-bit value representing the number of 100-nanosecond intervals since January 1, 1601 (DBTYPE_FILETIME).
                    case DataTypeEnum.adGUID:
                    //Indicates a 128-bit unique identifier (GUID).
                    case DataTypeEnum.adBinary:
                    //Indicates a binary value (DBTYPE_BYTES).
                    case DataTypeEnum.adUserDefined:
                    //Indicates a user-defined variable (DBTYPE_UDT).
                    case DataTypeEnum.adChapter:
                    //Indicates a four-byte chapter value that identifies rows in a child rowset (DBTYPE_HCHAPTER).
                    case DataTypeEnum.adPropVariant:
                    //Indicates an Automation PROPVARIANT (DBTYPE_PROP_VARIANT).
                    case DataTypeEnum.adVarNumeric:
                    //Indicates a variable-length numeric value (Microsoft SQL Server 7.0 only).
                    case DataTypeEnum.adVarBinary:
                    //Indicates a binary value (Parameter object only).
                    case DataTypeEnum.adArray:
                    //Used in conjunction with another data type constant to indicate that the data is a safe array of that other type (DBTYPE_ARRAY).
                        itemConverted = itemOriginal;
                        break;

                    // Any ADO type not listed also gets the original value back.
                    default:
                        itemConverted = itemOriginal;
                        break;
                }
                // Returns true on every path that reaches here; parse failures throw instead of
                // returning false.
                return true;
            }
            else
            {
                // Il y a un err
                return false;
            }
        }

        /// <summary>
        /// Inserts one row and reports the failing field through bigRetMsg; with exitOnError false
        /// a failing field is reported but skipped, and the insert still goes ahead.
        /// </summary>
        public bool Add(CommonRecord cr, ref string bigRetMsg, bool withClose = true, bool exitOnError = true)
        {
            // Both trackers are reset so they describe only this insert.
            fieldOnErr = "";
            listChampOK = new List<string>();
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }

                ADORS.AddNew();
                foreach (KeyValuePair<string, dynamic> kvp in cr.Fields)
                {
                    try
                    {
                        // Set before any work on the field so a lookup failure on an unknown
                        // column is reported with that column's name.
                        fieldOnErr = kvp.Key;
                        // Conversion is inside this try, so a parse failure is reported per field,
                        // unlike in the bool Update.
                        if (ADORS.Fields[kvp.Key].Attributes != 90)
                        {
                            FieldOnErr = kvp.Key;
                            dynamic newValue = null;
                            ConvertForADO(ADORS.Fields[kvp.Key], kvp.Value, ref newValue);
                            ADORS.Fields[kvp.Key].Value = newValue;
                            listChampOK.Add(kvp.Key);
                        }
                        else
                        {
                            // The field with Attributes value 90 becomes the key column read into
                            // CurrentID after the insert, replacing the default "Counter" for
                            // later calls too.
                            _KeyName = kvp.Key;
                        }
                    }
                    catch (Exception exih)
                    {
                        // Each failure overwrites bigRetMsg, so with exitOnError false only the
                        // last failing field's message survives, and the method can return true
                        // with that message set.
                        bigRetMsg = string.Format("Field : {0} Erreur : {1}", fieldOnErr, exih.Message);
                        if (withClose && exitOnError)
                        {
                            ADOConn.Close();
                        }

                        // With exitOnError true the first bad field ends the call before
                        // ADORS.Update, so no row is saved.
                        if (exitOnError)
                        {
                            return false;
                        }
                        
                    }
                }

                // Saves the new row with every field that was assigned successfully.
                ADORS.Update();
                try
                {
                    // The key field of the saved row is read into CurrentID; a COMException leaves
                    // it unchanged.
                    CurrentID = ADORS.Fields[_KeyName].Value;
                }
                catch (COMException)
                {
                    // Pas d'incrément
                }
                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }

                // Any failure outside the per-field handling returns false with the raw exception
                // message.
                bigRetMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Il est possible que la clef soit numérique en char ...
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="keyValue"></param>
        /// <param name="keyName"></param>
        public void UpdateOneField(string fieldName, dynamic fieldValue, dynamic keyValue, string keyName, bool withClose = true)
        {
            string msg = string.Format("fieldName : {0}\n" +
                "fieldValue : {1}\n" +
                "keyName : {2}\n" +
                "keyValue : {3}\n", fieldName, fieldValue, keyName, keyValue);
            
            // Sets one field on every row whose keyName value matches keyValue as a string,
            // ordinal and case-sensitive, and throws on failure.
            try
            {
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Open(_Conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Open(_SQL_Str, ADOConn,
                        CursorTypeEnum.adOpenStatic,
                        LockType, (int)CommandTypeEnum.adCmdUnspecified);
                }
                else
                {
                    // When the recordset was left open by an earlier call, the cursor is rewound
                    // so the scan covers all rows; MoveFirst is skipped on an empty set, where it
                    // would fail.
                    if (ADORS.RecordCount != 0)
                    {
                        ADORS.MoveFirst();
                    }
                }

                while (!ADORS.EOF)
                {
                    // Every matching row is changed, not just the first one.
                    if (ADORS.Fields[keyName].Value.ToString().Equals(keyValue.ToString()) == true)
                    {
                        // This element can be updated
                      
                        dynamic newValue = null;
                        ConvertForADO(ADORS.Fields[fieldName], fieldValue, ref newValue);
                        // Only fieldName is converted and written, and each changed row is
                        // committed at once by the Update on the next line.
                        ADORS.Fields[fieldName].Value = newValue;
                        ADORS.Update();
                    }

                    ADORS.MoveNext();
                }

                if (withClose)
                {
                    ADORS.Close();
                    ADOConn.Close();
                }
            }
            catch (Exception ex)
            {
                if (withClose)
                {
                    if (ADOConn.State == (int)ObjectStateEnum.adStateOpen)
                        ADOConn.Close();
                }
                throw ex;
            }
        }

        #region Enumerator

        /// <summary>
        /// Yields the rows loaded by ReadAllData in the order they were read.
        /// </summary>
        public IEnumerator<CommonRecord> GetEnumerator()
        {
            foreach (CommonRecord cr in CR_List)
            {
                yield return cr;
            }
        }

        /// <summary>
        /// Non-generic form for foreach over IEnumerable, yielding the same rows.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (CommonRecord cr in CR_List)
            {
                yield return cr;
            }
        }

        #endregion

        /// <summary>
        /// Releases the recordset and then the connection, whichever is still open; this is how a
        /// caller ends a series of calls made with withClose false.
        /// </summary>
        public bool Close(ref string bigRetMsg)
        {
            bigRetMsg = "";
            try
            {
                if (ADORS.State != (int)ObjectStateEnum.adStateClosed)
                {
                    ADORS.Close();
                }
                if (ADOConn.State != (int)ObjectStateEnum.adStateClosed)
                {
                    ADOConn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                bigRetMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// GetFieldDelimitor
        /// </summary>
        /// <param name="cr"></param>
        /// <param name="myFieldName"></param>
        /// <param name="bigRetMsg"></param>
        /// <param name="delimitor"></param>
        /// <param name="insertKeyValue"></param>
        /// <returns></returns>
        public bool GetFieldDelimitor(CommonRecord cr, string myFieldName, ref string bigRetMsg, ref string delimitor, ref string insertKeyValue)
        {
            // Works only while both the connection and the recordset are open, that is after a
            // call made with withClose false, and otherwise returns false with a message.
            delimitor = "";
            try
            {
                // Nothing is opened here, because the field's type comes from the already open
                // recordset.
                if (ADOConn.State == (int)ObjectStateEnum.adStateClosed)
                {
                    bigRetMsg = "Connection closed";
                    return false;
                }

                if (ADORS.State == (int)ObjectStateEnum.adStateClosed)
                {
                    bigRetMsg = "Recordset closed";
                    return false;
                }

                // Fills delimitor and insertKeyValue through CommonRecord from the named field's
                // ADO type; an unknown field name is caught and reported through bigRetMsg.
                cr.TransformADOTypeToEnum(ADORS.Fields[myFieldName].Type, ref delimitor, ref insertKeyValue);
            }
            catch (Exception ex)
            {
                bigRetMsg = ex.Message;
                return false;
            }
            return true;
        }
    }
}
