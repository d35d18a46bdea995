/*
 * Reads the column definitions of an SQL query through ADO into a list of CommonFieldDef and adds,
 * updates or deletes single rows with the same kind of query. Each definition holds the column
 * name, ADO type, defined size, numeric scale, ordinal and the value of one chosen row, and the
 * class yields them by enumeration in column order. The write methods open the query as a static,
 * optimistic-locked recordset and find the target row by comparing the string form of its unique
 * key with the value given. They then copy values from a dictionary keyed by column name,
 * converting booleans, currency and empty strings on the way. Every method opens and closes its
 * own connection and first passes the connection string through Transforme_Cnc_Ini. Only ReadDef
 * fills the field list; the write methods replace it with an empty one, and it stays null until
 * one of them runs.
 */
using ADODB;
using NorlaRex.Utilities.Extended;
using NorlaRex.Utilities.InterfaceDef;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorlaRex.Utilities.Database
{
    /// <summary>
    /// Enumerating an instance yields the CommonFieldDef objects that the last ReadDef built, one
    /// per result column, in the order ADO reports the columns.
    /// </summary>
    public class CommonTblDef : IEnumerable<CommonFieldDef>
    {
        /// <summary>
        /// Stays null with the parameterless constructor until a method assigns it. ReadDef fills
        /// it, while AddOneRecord, UpdateOneRecord and DelOneRecord each replace it with an empty
        /// list, so enumerating after a write yields nothing.
        /// </summary>
        private List<CommonFieldDef> CFD_List = null;


        /// <summary>
        /// Loads the definitions at once, with FirstValue taken from the first row of the result.
        /// ReadDef applies Transforme_Cnc_Ini again to the string it receives here.
        /// </summary>
        public CommonTblDef(string sQL_Cmd, string conn_Str)
        {
            ReadDef(sQL_Cmd, conn_Str.Transforme_Cnc_Ini());
        }

        /// <summary>
        /// Same as the two-argument form, but FirstValue comes from the row whose UKField column
        /// formats to the same string as UKValue.
        /// </summary>
        public CommonTblDef(string sQL_Cmd, string conn_Str, string UKField, dynamic UKValue)
        {
            ReadDef(sQL_Cmd, conn_Str.Transforme_Cnc_Ini(), UKField, UKValue);
        }

        /// <summary>
        /// Leaves CFD_List null, so ReadDef must run before the instance is enumerated. The static
        /// helpers need no instance at all.
        /// </summary>
        public CommonTblDef()
        {
            
        }

        /// <summary>
        /// Returns true only when tableName equals a TABLE_NAME row of the provider's table schema;
        /// List.Contains compares strings ordinally, so "clients" does not match "Clients". Any
        /// exception, such as a failed connection, gives false, so false does not tell an absent
        /// table from an unreachable database.
        /// </summary>
        public static bool TableExist(string conn_Str, string tableName)
        {
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                // The connection string goes on the property, which is why Open below receives
                // empty strings for string, user and password.
                adoConnection.ConnectionString = conn_Str.Transforme_Cnc_Ini();
                List<string> liste = new List<string>();

                adoConnection.Open("","","",(int)ConnectOptionEnum.adConnectUnspecified);
                // Missing restriction values ask the provider for its whole table list, whatever
                // the TABLE_TYPE of each row.
                adoRecordSet = adoConnection.OpenSchema(SchemaEnum.adSchemaTables,System.Type.Missing,System.Type.Missing);
                while (!(adoRecordSet.EOF))
                {
                    // string.Format turns a null or DBNull name into an empty string instead of
                    // throwing.
                    liste.Add(string.Format("{0}", adoRecordSet.Fields["TABLE_NAME"].Value));
                    adoRecordSet.MoveNext();
                }
                adoRecordSet.Close();
                adoConnection.Close();
                return liste.Contains(tableName);
            }
            catch (Exception)
            {
                // Close on an object that was never opened raises an error of its own, so cleanup
                // failures are swallowed and false is still returned.
                try
                {
                    adoRecordSet.Close();
                    adoConnection.Close();
                }
                catch (Exception) { }
                return false;
            }
        }

        /// <summary>
        /// Runs one text command and reports success as a bool. BigRetMsg is cleared first, so it
        /// is "" after success and holds the exception message after any failure, including a
        /// failure to connect.
        /// </summary>
        public static bool ExecuteCmd(string conn_Str, string Cmd, ref string BigRetMsg)
        {
            BigRetMsg = "";
            try
            {
                ADODB.Connection cnn = new ADODB.Connection();
                cnn.ConnectionString = conn_Str.Transforme_Cnc_Ini();
                cnn.Open("", "", "", (int)ConnectOptionEnum.adConnectUnspecified);

                ADODB.Command cmd = new ADODB.Command();
                cmd.CommandType = CommandTypeEnum.adCmdText;
                cmd.CommandText = Cmd;
                cmd.ActiveConnection = cnn;
                Object recordsAffected;
                // The affected-row count lands in recordsAffected and is not used. Missing as the
                // parameter argument means the command text is sent without a parameter array.
                cmd.Execute(out recordsAffected, System.Reflection.Missing.Value);
                cnn.Close();

                return true;
            }catch(Exception e)
            {
                BigRetMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds CFD_List from the query's columns. Without UKValue, FirstValue comes from the
        /// first row. With UKValue, the cursor moves forward to the first row whose UKField value
        /// formats to that string. For example, with UKField "ID", UKValue "42" and rows having ID
        /// 7 then 42, it stops on the second row. If no row matches, the cursor ends at EOF and
        /// every FirstValue is null. On any error the connection is closed and the exception
        /// rethrown; the list may then hold only part of the columns.
        /// </summary>
        public void ReadDef(string sQL_Cmd, string conn_Str, string UKField = "ID", dynamic UKValue = null)
        {
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                CFD_List = new List<CommonFieldDef>();

                // Both parameterised constructors have already transformed the string before
                // passing it in, so in that path it goes through Transforme_Cnc_Ini twice.
                conn_Str = conn_Str.Transforme_Cnc_Ini();

                adoConnection.Open(conn_Str, "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                // The static cursor makes RecordCount return the real row count; a forward-only
                // cursor would report -1 and the row search below would never run. Read-only
                // locking is enough because nothing is written.
                adoRecordSet.Open(sQL_Cmd, adoConnection, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, (int)CommandTypeEnum.adCmdUnspecified);

                //Si on defini un premier enregistrement où faire démarrer la lecture
                bool firstMove = (UKValue != null) && (adoRecordSet.RecordCount >= 1);
                // An empty result skips the search and leaves the cursor at EOF, which later gives
                // null FirstValues.
                if (firstMove)
                {
                    bool hasField = false;
                    if(!adoRecordSet.EOF)
                    {
                        // The loop does not stop at the first hit; hasField only needs to become
                        // true once. The match ignores case under the current culture.
                        for(int i=0;i< adoRecordSet.Fields.Count; i++)
                        {
                            if (adoRecordSet.Fields[i].Name.Equals(UKField, StringComparison.CurrentCultureIgnoreCase))
                            {
                                hasField = true;
                            }
                        }
                    }

                    // When the key column is absent, the cursor stays on the first row instead of
                    // failing on Fields[UKField].
                    if (hasField)
                    {
                        while (!adoRecordSet.EOF)
                        {
                            // The field value is formatted as text before the comparison, so
                            // UKValue should be passed in string form, e.g. "42" for an integer
                            // key of 42.
                            if (string.Format("{0}", adoRecordSet.Fields[UKField].Value) == UKValue)
                            {
                                break;
                            }
                            adoRecordSet.MoveNext();
                        }
                    }
                }

                // Column metadata exists even when there are no rows, so an empty result still
                // yields one definition per column, with its index as the ordinal.
                for (int i=0;i< adoRecordSet.Fields.Count; i++) 
                {
                    CommonFieldDef c = new CommonFieldDef(adoRecordSet.Fields[i].Name,
                        adoRecordSet.Fields[i].Type,
                        adoRecordSet.Fields[i].DefinedSize,
                        adoRecordSet.Fields[i].NumericScale,
                        i);
                    // EOF here means either no rows or no row matching UKValue; both cases store
                    // null.
                    if (!adoRecordSet.EOF)
                    {
                        c.FirstValue = adoRecordSet.Fields[i].Value;
                    }
                    else
                    {
                        c.FirstValue = null;
                    }
                    
                    CFD_List.Add(c);
                }
                adoRecordSet.Close();
                adoConnection.Close();
            }
            catch (Exception)
            {
                // Only the connection is closed before the exception propagates; the recordset is
                // released with it.
                adoConnection.Close();
                throw;
            }
        }

        /// <summary>
        /// Transformation d'un type de donnée ADODB vers uin type de donnée exploitable dans EGDW
        /// </summary>
        /// <param name="aDOType">le type de donnée à translationner</param>
        /// <param name="whereDelimitor">le délimiteur d'une valeur pour la clause where</param>
        /// <param name="insertKeyValue">la valeur par défaut pour une clause insert</param>
        /// <returns></returns>
        public EGW_FieldtypeNew TransformADOTypeToEnum(DataTypeEnum aDOType, ref string whereDelimitor, ref string insertKeyValue)
        {
            // Maps an ADO column type to an EGW_FieldtypeNew category and sets two companions
            // through the ref parameters. whereDelimitor is the quote to put around a literal in a
            // where clause: "'" for text and memo, "#" for dates, empty for the rest.
            // insertKeyValue is a placeholder value matching the type. For example, adVarWChar
            // gives TXT_CHAI, "'" and "99999". The method uses no instance state.
            switch (aDOType)
            {
                case DataTypeEnum.adChapter :
                case DataTypeEnum.adVariant:
                case DataTypeEnum.adEmpty :
                case DataTypeEnum.adIDispatch :
                case DataTypeEnum.adError :
                case DataTypeEnum.adIUnknown :
                case DataTypeEnum.adFileTime :
                case DataTypeEnum.adGUID :
                case DataTypeEnum.adBinary :
                case DataTypeEnum.adUserDefined :
                case DataTypeEnum.adPropVariant :
                case DataTypeEnum.adVarNumeric :
                case DataTypeEnum.adVarBinary :
                case DataTypeEnum.adArray :
                    // Variant, object, binary, GUID and array types are grouped under CHAP_AWAIT
                    // with no delimiter.
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.CHAP_AWAIT;

                case DataTypeEnum.adBSTR :
                case DataTypeEnum.adChar :
                case DataTypeEnum.adWChar :
                case DataTypeEnum.adVarChar :
                case DataTypeEnum.adVarWChar :
                    whereDelimitor = "'";
                    insertKeyValue = "99999";
                    return EGW_FieldtypeNew.TXT_CHAI;

                case DataTypeEnum.adBoolean :
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.BIT_BIN;

				// Only these 32-bit and unsigned types give INT_ENT; adSmallInt and adTinyInt fall
				// into the DEC_FLOAT group below.
				case DataTypeEnum.adInteger :
				case DataTypeEnum.adUnsignedTinyInt :
				case DataTypeEnum.adUnsignedSmallInt :
				case DataTypeEnum.adUnsignedInt :
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.INT_ENT;

                case DataTypeEnum.adDate :
                case DataTypeEnum.adDBDate :
                case DataTypeEnum.adDBTime :
                case DataTypeEnum.adDBTimeStamp :
                    // The "#" delimiter follows the Jet/Access SQL syntax for date literals; the
                    // placeholder is a date string.
                    whereDelimitor = "#";
                    insertKeyValue = "1900/01/01";
                    return EGW_FieldtypeNew.DATE_TEMPS;

                case DataTypeEnum.adSmallInt :
                case DataTypeEnum.adSingle :
                case DataTypeEnum.adDouble :
                case DataTypeEnum.adCurrency :
                case DataTypeEnum.adDecimal :
                case DataTypeEnum.adTinyInt :
                case DataTypeEnum.adNumeric :
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.DEC_FLOAT;

				// 64-bit integers get their own category, DEC_FIXE, separate from the other
				// numeric types.
				case DataTypeEnum.adBigInt :
				case DataTypeEnum.adUnsignedBigInt :
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.DEC_FIXE;

                // Long binary columns use "1" as placeholder and no delimiter.
                case DataTypeEnum.adLongVarBinary :
                    whereDelimitor = "";
                    insertKeyValue = "1";
                    return EGW_FieldtypeNew.BLOB;

                case DataTypeEnum.adLongVarChar :
				case DataTypeEnum.adLongVarWChar :
                    whereDelimitor = "'";
                    insertKeyValue = "MEMO";
                    return EGW_FieldtypeNew.MEMO;

                // Any ADO type not listed above gives NONE_DEF with the numeric defaults.
                default :
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.NONE_DEF;

            }
        }

        /// <summary>
        /// Création d'un enregistrement dans une tble de Données
        /// </summary>
        /// <param name="sQL_Cmd">La commande SQL permettant de créer une table virtuelle contenant le schéma de la table</param>
        /// <param name="conn_Str">La chaîne de connection à la BD</param>
        /// <param name="FieldsToADD">Le dictionnaire des champs à ajouter et leur valeur</param>
        public void AddOneRecord(string sQL_Cmd, string conn_Str, Dictionary<string, dynamic> FieldsToAdd)
        {
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                // The field list is reset, so after this call the instance enumerates no
                // definitions.
                CFD_List = new List<CommonFieldDef>();

                adoConnection.Open(conn_Str.Transforme_Cnc_Ini(), "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                // Optimistic locking is what allows AddNew and Update on this recordset; read-only
                // would reject them.
                adoRecordSet.Open(sQL_Cmd, adoConnection, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic,(int)CommandTypeEnum.adCmdUnspecified);

                // Starts the new row as the current record; field assignments below go into it
                // until Update.
                adoRecordSet.AddNew(System.Type.Missing, System.Type.Missing);

                for (int i = 0; i < adoRecordSet.Fields.Count; i++)
                {
                    object obj = null;
                    if (FieldsToAdd.ContainsKey(adoRecordSet.Fields[i].Name))
                    {
                        if (adoRecordSet.Fields[i].Type == DataTypeEnum.adBoolean)
                        {
                            if (FieldsToAdd[adoRecordSet.Fields[i].Name].GetType() == typeof(bool))
                            {
                                obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                            }
                            else
                            {
                                // A non-bool value becomes true only when it equals "on"; for
                                // example "off", "1" or "true" all store false.
                                obj = (FieldsToAdd[adoRecordSet.Fields[i].Name] == "on");
                            }
                        }
                        else
                        {
                            if (FieldsToAdd[adoRecordSet.Fields[i].Name].GetType() == typeof(string))
                            {
                                // An empty string is stored as database NULL rather than as an
                                // empty text value.
                                if (string.IsNullOrEmpty(FieldsToAdd[adoRecordSet.Fields[i].Name]))
                                {
                                    obj = DBNull.Value;
                                }
                                else
                                {
                                    obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                                }
                            }
                            else
                            {
                                obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                            }
                        }

                        adoRecordSet.Fields[i].Value = obj;
                    }
                }

                // Update sends the new row to the database; nothing is written before this call.
                adoRecordSet.Update(System.Type.Missing, System.Type.Missing);
                adoRecordSet.Close();
                adoConnection.Close();
            }
            catch (Exception)
            {
                adoConnection.Close();
                throw;
            }

        }
        /// <summary>
        /// Création d'un enregistrement dans une tble de Données
        /// </summary>
        /// <param name="sQL_Cmd">La commande SQL permettant de créer une table virtuelle contenant le schéma de la table</param>
        /// <param name="conn_Str">La chaîne de connection à la BD</param>
        /// <param name="FieldsToADD">Le dictionnaire des champs à ajouter et leur valeur</param>
        /// <param name="uniqueKeyField">le nom du champ contenant la clé unique à ajouter</param>
        /// <param name="UKAdded">Valeur de retour ; Valeur de la clé unique de l'enregistrement ajouté si le champ est auto incrémenté
        ///                     Utilisable dans un InsertInto
        /// </param>
        public void AddOneRecord(string sQL_Cmd, string conn_Str, Dictionary<string, dynamic> FieldsToAdd, string uniqueKeyField, ref object UKAdded)
        {
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                CFD_List = new List<CommonFieldDef>();

                adoConnection.Open(conn_Str.Transforme_Cnc_Ini(), "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                adoRecordSet.Open(sQL_Cmd, adoConnection, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdUnspecified);

                adoRecordSet.AddNew(System.Type.Missing, System.Type.Missing);


                for (int i = 0; i < adoRecordSet.Fields.Count; i++)
                {
                    object obj = null;
                    if (FieldsToAdd.ContainsKey(adoRecordSet.Fields[i].Name))
                    {
                        if (adoRecordSet.Fields[i].Type == DataTypeEnum.adBoolean)
                        {
                            if(FieldsToAdd[adoRecordSet.Fields[i].Name].GetType() == typeof(bool))
                            {
                                obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                            }
                            else
                            {
                                obj = (FieldsToAdd[adoRecordSet.Fields[i].Name] == "on");
                            }
                        }
                        else
                        {
                            // Currency values are formatted to text and reparsed as double under
                            // the current culture. A "." is first replaced by the culture's
                            // currency decimal separator, so in a culture using "," the value
                            // "12.50" becomes "12,50" and parses to 12.5. Text that still fails to
                            // parse, including a null value that formats to "", stores 0.
                            if(adoRecordSet.Fields[i].Type == DataTypeEnum.adCurrency)
                            {
                                NumberFormatInfo nfi = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

                                string ch = string.Format("{0}", FieldsToAdd[adoRecordSet.Fields[i].Name]);
                                ch = ch.Replace(".", nfi.CurrencyDecimalSeparator);
                                double tmp = 0;
                                if (double.TryParse(ch, out tmp))
                                {
                                    obj = tmp;
                                }
                                else
                                {
                                    obj = 0d;
                                }
                            }
                            else
                            {
                                if (FieldsToAdd[adoRecordSet.Fields[i].Name].GetType() == typeof(string))
                                {
                                    if (string.IsNullOrEmpty(FieldsToAdd[adoRecordSet.Fields[i].Name]))
                                    {
                                        obj = DBNull.Value;
                                    }
                                    else
                                    {
                                        obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                                    }
                                }
                                else
                                {
                                    obj = FieldsToAdd[adoRecordSet.Fields[i].Name];
                                }
                            }

                            
                        }

                        adoRecordSet.Fields[i].Value = obj;
                    }
                }

                adoRecordSet.Update(System.Type.Missing, System.Type.Missing);

                // The key is read from the row just written while the recordset is still open, so
                // it reflects what the database stored, such as a generated number.
                UKAdded = adoRecordSet.Fields[uniqueKeyField].Value;
                adoRecordSet.Close();
                adoConnection.Close();
            }
            catch (Exception)
            {
                adoConnection.Close();
                throw;
            }

        }

        /// <summary>
        /// Mise à jour d'un enregistrement dans une tble de Données
        /// </summary>
        /// <param name="sQL_Cmd">La commande SQL permettant de créer une table virtuelle contenant le schéma de la table</param>
        /// <param name="conn_Str">La chaîne de connection à la BD</param>
        /// <param name="FieldsToUpdate">Le dictionnaire des champs à ajouter et leur valeur</param>
        /// <param name="uniqueKeyField">Le nom du unique KeyField</param>
        /// <param name="UKValue">La valeur de l'index du champ à mettre à jour; valeur de retour à la valeur du champ</param>
        /// <param name="addIfMissing">booléen indiquant si l'enregistrement doit être créé s'il n'existe pas</param>
        public void UpdateOneRecord(string sQL_Cmd, string conn_Str, Dictionary<string, dynamic> FieldsToUpdate, string uniqueKeyField, ref dynamic UKValue, bool addIfMissing = false)
        {
            bool missing = true;
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                CFD_List = new List<CommonFieldDef>();

                adoConnection.Open(conn_Str.Transforme_Cnc_Ini(), "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                adoRecordSet.Open(sQL_Cmd, adoConnection, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdUnspecified);

                // The scan is skipped on an empty result, leaving missing true so that
                // addIfMissing decides what happens.
                if (adoRecordSet.RecordCount >= 1)
                {
                    while (!adoRecordSet.EOF)
                    {
                        if (string.Format("{0}",adoRecordSet.Fields[uniqueKeyField].Value) == UKValue)
                        {
                            missing = false;
                            break;
                        }
                        adoRecordSet.MoveNext();
                    }
                }

                // AddNew makes the new row current, so the same assignment loop fills either the
                // found row or the new one.
                if (missing && addIfMissing)
                {
                    adoRecordSet.AddNew(System.Type.Missing, System.Type.Missing);
                }

                for (int i = 0; i < adoRecordSet.Fields.Count; i++)
                {
                    object obj = null;
                    if (FieldsToUpdate.ContainsKey(adoRecordSet.Fields[i].Name))
                    {
                        if (adoRecordSet.Fields[i].Type == DataTypeEnum.adBoolean)
                        {
                            // Unlike AddOneRecord, a null value is accepted here: for a boolean
                            // column it stores false.
                            if (FieldsToUpdate[adoRecordSet.Fields[i].Name] == null)
                            {
                                obj = false ;
                            }
                            else
                            {
                                if (FieldsToUpdate[adoRecordSet.Fields[i].Name].GetType() == typeof(bool))
                                {
                                    obj = FieldsToUpdate[adoRecordSet.Fields[i].Name];
                                }
                                else
                                {
                                    obj = (FieldsToUpdate[adoRecordSet.Fields[i].Name] == "on");
                                }
                            }
                        }
                        else
                        {
                            //Variable de transition
                            if (adoRecordSet.Fields[i].Type == DataTypeEnum.adCurrency)
                            {
                                NumberFormatInfo nfi = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

                                string ch = string.Format("{0}", FieldsToUpdate[adoRecordSet.Fields[i].Name]);
                                ch = ch.Replace(".", nfi.CurrencyDecimalSeparator);
                                double tmp = 0;
                                // As in AddOneRecord, a null or unparseable currency value becomes
                                // 0 rather than NULL.
                                if (double.TryParse(ch, out tmp))
                                {
                                    obj = tmp;
                                }
                                else
                                {
                                    obj = 0d;
                                }
                            }
                            else
                            {
                                // A null value for any other column stores database NULL, as an
                                // empty string does just below.
                                if (FieldsToUpdate[adoRecordSet.Fields[i].Name] == null)
                                {
                                    obj = DBNull.Value;
                                }
                                else
                                {
                                    if (FieldsToUpdate[adoRecordSet.Fields[i].Name].GetType() == typeof(string))
                                    {
                                        if (string.IsNullOrEmpty(FieldsToUpdate[adoRecordSet.Fields[i].Name]))
                                        {
                                            obj = DBNull.Value;
                                        }
                                        else
                                        {
                                            obj = FieldsToUpdate[adoRecordSet.Fields[i].Name];
                                        }
                                    }
                                    else
                                    {
                                        obj = FieldsToUpdate[adoRecordSet.Fields[i].Name];
                                    }
                                }
                            }

                        }

                        adoRecordSet.Fields[i].Value = obj;
                    }
                }

                // Update writes the pending changes; the key is read afterwards so that an added
                // row returns its stored key.
                adoRecordSet.Update(System.Type.Missing, System.Type.Missing);
                UKValue = adoRecordSet.Fields[uniqueKeyField].Value;
                
                adoRecordSet.Close();
                adoConnection.Close();
            }
            catch (Exception)
            {
                adoConnection.Close();
                throw;
            }
        }

        /// <summary>
        /// Suppression d'un enregistrement dans une tble de Données
        /// </summary>
        /// <param name="sQL_Cmd">La commande SQL permettant de créer une table virtuelle contenant le schéma de la table</param>
        /// <param name="conn_Str">La chaîne de connection à la BD</param>
        /// <param name="uniqueKeyField">Le nom du unique KeyField</param>
        /// <param name="UKValue">La valeur de l'index du champ à supprimer</param>
        public void DelOneRecord(string sQL_Cmd, string conn_Str, string uniqueKeyField, dynamic UKValue)
        {
            bool missing = true;
            ADODB.Recordset adoRecordSet = new ADODB.Recordset();
            ADODB.Connection adoConnection = new ADODB.Connection();
            try
            {
                CFD_List = new List<CommonFieldDef>();

                adoConnection.Open(conn_Str.Transforme_Cnc_Ini(), "", "", (int)ConnectOptionEnum.adConnectUnspecified);
                adoRecordSet.Open(sQL_Cmd, adoConnection, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdUnspecified);

                if (adoRecordSet.RecordCount >= 1)
                {
                    while (!adoRecordSet.EOF)
                    {
                        if (string.Format("{0}", adoRecordSet.Fields[uniqueKeyField].Value) == UKValue)
                        {
                            missing = false;
                            break;
                        }
                        adoRecordSet.MoveNext();
                    }
                }

                if (!missing)
                {
                    // adAffectCurrent limits the deletion to the row the scan stopped on, even if
                    // later rows share the same key.
                    adoRecordSet.Delete(AffectEnum.adAffectCurrent);
                }

                // Update runs whether or not a row was deleted.
                adoRecordSet.Update(System.Type.Missing, System.Type.Missing);

                adoRecordSet.Close();
                adoConnection.Close();
            }
            catch (Exception)
            {
                adoConnection.Close();
                throw;
            }

        }

        #region "IEnumerable, IEnumerator functions"

        /// <summary>
        /// The iterator is lazy: the list is read on the first MoveNext, so a null CFD_List throws
        /// then, not when the enumerator is created. ReadDef assigns a new list rather than
        /// clearing the old one, so an enumeration already in progress continues over the previous
        /// definitions.
        /// </summary>
        public IEnumerator<CommonFieldDef> GetEnumerator()
        {
            foreach(CommonFieldDef cdf in CFD_List)
            {
                yield return cdf;
            }
        }

        /// <summary>
        /// The non-generic interface yields the same definitions in the same order as the generic
        /// enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (CommonFieldDef cdf in CFD_List)
            {
                yield return cdf;
            }
        }

        #endregion

    }
}
