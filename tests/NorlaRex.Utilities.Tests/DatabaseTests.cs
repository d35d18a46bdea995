/*
 * Exercises the database classes through xUnit. Most tests build a database with NewDatabase, act
 * on it through CommonRecords or CommonTblDef, then read the table back with a fresh CommonRecords
 * to check what was stored. The ADODB classes these calls go through run on SQLite, so column
 * types follow the declared types in NewDatabase's CREATE TABLE. The expected values pin down
 * text-to-type conversions, the key a new row receives, the messages set through ref msg, and
 * which failures return false and which throw.
 */
using ADODB;
using NorlaRex.Utilities.Database;
using NorlaRex.Utilities.InterfaceDef;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NorlaRex.Utilities.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Sorting by ID makes Rows(cnc)[0] Liège and Rows(cnc)[1] Namur, which the index-based
        /// asserts rely on.
        /// </summary>
        private const string AllCities = "SELECT * FROM Villes ORDER BY ID";

        /// <summary>
        /// A SQLite file of its own with the table Villes and two rows, Liège (ID 1) and Namur (ID 2).
        /// </summary>
        private static string NewDatabase(string cnc = null)
        {
            // A new Guid names the file, so each test starts from its own database;
            // Connection.Open looks only at the Data Source part, not at Provider.
            cnc = cnc ?? "Provider=SQLite;Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            string msg = "";
            // DROP TABLE IF EXISTS lets a caller pass a connection already used, as D7 and D10 do,
            // and still get exactly the two rows below, again with IDs 1 and 2.
            Assert.True(CommonTblDef.ExecuteCmd(cnc, "DROP TABLE IF EXISTS Villes; CREATE TABLE Villes " +
                "(ID integer PRIMARY KEY, Nom varchar(50), CP int, Prix decimal(10,2), Actif bit, Cree datetime)", ref msg), msg);
            var tblDef = new CommonTblDef();
            // No ID is given, so the integer primary key fills it in: Liège gets 1 and Namur gets
            // 2.
            tblDef.AddOneRecord(AllCities, cnc, new Dictionary<string, dynamic> { { "Nom", "Liège" }, { "CP", 4000 }, { "Prix", 1.5m }, { "Actif", true }, { "Cree", new DateTime(2024, 1, 31) } });
            tblDef.AddOneRecord(AllCities, cnc, new Dictionary<string, dynamic> { { "Nom", "Namur" }, { "CP", 5000 }, { "Prix", 2.25m }, { "Actif", false }, { "Cree", new DateTime(2024, 2, 1) } });
            return cnc;
        }

        private static List<CommonRecord> Rows(string cnc)
        {
            // Each call opens a new CommonRecords on the whole table, so it shows what is stored
            // now, not what an earlier object holds.
            return new CommonRecords(AllCities, cnc).ToList();
        }

        private static CommonRecord Record(params object[] pairs)
        {
            var cr = new CommonRecord();
            // Arguments alternate between name and value; an odd count makes pairs[i + 1] run past
            // the end of the array.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                cr.Add((string)pairs[i], pairs[i + 1]);
            }
            return cr;
        }

        [Fact]
        public void D1_TableNameOfSelect()
        {
            // GetTableName is expected to return the name after FROM with brackets kept and a
            // trailing semicolon dropped. CRLF breaks count as separators, and a column such as
            // DateFrom is not taken for FROM. With no FROM, or no SQL at all, it gives an empty
            // string.
            Assert.Equal("Villes", new SQLBuilder("select Nom from Villes where ID = 1").GetTableName());
            Assert.Equal("[Ma Table]", new SQLBuilder("SELECT * FROM [Ma Table] WHERE x = 1").GetTableName());
            Assert.Equal("Villes", new SQLBuilder("SELECT * FROM Villes;").GetTableName());
            Assert.Equal("Villes", new SQLBuilder("SELECT *\r\nFROM Villes\r\nWHERE ID = 1").GetTableName());
            Assert.Equal("Villes", new SQLBuilder("SELECT Nom, DateFrom FROM Villes").GetTableName());
            Assert.Equal("", new SQLBuilder("SELECT 1").GetTableName());
            Assert.Equal("", new SQLBuilder().GetTableName());
        }

        [Fact]
        public void D2_ColumnDescription()
        {
            // Only the category derived from the ADO type is checked here: adCurrency gives
            // egwMoney, adDouble egwDecimal, adSmallInt egwNumeric and adGUID egwUnknown.
            var def = new CommonFieldDef("Prix", DataTypeEnum.adCurrency, 8, 4, 3);
            Assert.Equal(EGW_FieldtypeNew.egwMoney, def.EGWFieldType);
            Assert.Equal(DataTypeEnum.adCurrency, def.ADODataType);
            Assert.Equal(EGW_FieldtypeNew.egwDecimal, new CommonFieldDef("x", DataTypeEnum.adDouble, 8, 0, 0).EGWFieldType);
            Assert.Equal(EGW_FieldtypeNew.egwNumeric, new CommonFieldDef("x", DataTypeEnum.adSmallInt, 2, 0, 0).EGWFieldType);
            Assert.Equal(EGW_FieldtypeNew.egwUnknown, new CommonFieldDef("x", DataTypeEnum.adGUID, 16, 0, 0).EGWFieldType);
            // A number outside DataTypeEnum, such as 999, falls to egwOther rather than
            // egwUnknown.
            Assert.Equal(EGW_FieldtypeNew.egwOther, new CommonFieldDef("x", (DataTypeEnum)999, 0, 0, 0).EGWFieldType);
        }

        [Fact]
        public void D3_OneRecord()
        {
            var cr = Record("Nom", "Liège", "CP", 4000);
            // Fields keep the order in which they were added.
            Assert.Equal(new[] { "Nom", "CP" }, cr.Cast<KeyValuePair<string, dynamic>>().Select(kvp => kvp.Key));
            // The text starts and ends with a newline and has one between fields. Each name is
            // padded to 40 characters: Nom (3 letters) plus 37 spaces, CP (2) plus 38.
            Assert.Equal("\nField : Nom" + new string(' ', 37) + "Value : Liège\nField : CP" + new string(' ', 38) + "Value : 4000\n", cr.ToString());
            // A name already present throws ArgumentException instead of replacing the value.
            Assert.Throws<ArgumentException>(() => cr.Add("Nom", "Namur"));
            // This one-argument form gives egwNumeric for adCurrency, unlike CommonFieldDef in D2,
            // which gives egwMoney.
            Assert.Equal(EGW_FieldtypeNew.egwNumeric, cr.TransformADOTypeToEnum(DataTypeEnum.adCurrency));
            string delimitor = "", insertKeyValue = "";
            // The ref form also fills delimitor and insertKeyValue: # and 1900/01/01 for a
            // timestamp, ' and MEMO for long text.
            Assert.Equal(EGW_FieldtypeNew.egwDate, cr.TransformADOTypeToEnum(DataTypeEnum.adDBTimeStamp, ref delimitor, ref insertKeyValue));
            Assert.Equal("#", delimitor);
            Assert.Equal("1900/01/01", insertKeyValue);
            Assert.Equal(EGW_FieldtypeNew.egwMemoText, cr.TransformADOTypeToEnum(DataTypeEnum.adLongVarWChar, ref delimitor, ref insertKeyValue));
            Assert.Equal("'", delimitor);
            Assert.Equal("MEMO", insertKeyValue);
        }

        [Fact]
        public void D4_ReadRows()
        {
            string cnc = NewDatabase();
            List<CommonRecord> rows = Rows(cnc);
            Assert.Equal(2, rows.Count);
            // Values come back in .NET types that follow the declared column types: integer ID as
            // int, decimal(10,2) as decimal, bit as bool and datetime as DateTime.
            Assert.Equal(1, rows[0].Fields["ID"]);
            Assert.Equal("Liège", rows[0].Fields["Nom"]);
            Assert.Equal(4000, rows[0].Fields["CP"]);
            Assert.Equal(1.5m, rows[0].Fields["Prix"]);
            Assert.Equal(true, rows[0].Fields["Actif"]);
            Assert.Equal(new DateTime(2024, 1, 31), rows[0].Fields["Cree"]);

            // With false as the third argument the collection is empty until ReadAllData is
            // called.
            var records = new CommonRecords("SELECT ID, Nom FROM Villes WHERE ID = 2", cnc, false);
            Assert.Empty(records);
            // With 1 the record holds Nom alone; ID, the SELECT's first column, is left out.
            records.ReadAllData(1);
            Assert.Equal(new[] { "Nom" }, records.Single().Fields.Keys);
        }

        [Fact]
        public void D5_UpdateRows()
        {
            string cnc = NewDatabase();
            // Without a key, Update changes the row that the SELECT returns (ID 1); the next call
            // names the key field and its value instead.
            new CommonRecords("SELECT * FROM Villes WHERE ID = 1", cnc, false, lockType: LockTypeEnum.adLockOptimistic).Update(Record("CP", 4020));
            new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic).Update(Record("Nom", "Namen"), "ID", 2);
            List<CommonRecord> rows = Rows(cnc);
            Assert.Equal(4020, rows[0].Fields["CP"]);
            Assert.Equal("Namen", rows[1].Fields["Nom"]);

            var records = new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic);
            string msg = "";
            // The row is matched on Nom ignoring case, so namen finds Namen. Nom, the field used
            // for the match, is not listed in ListChampOK; only Prix is. CurrentID takes the key
            // value as passed.
            Assert.True(records.Update(Record("Nom", "NAMEN", "Prix", "3.5"), "Nom", "namen", ref msg), msg);
            Assert.Equal(new List<string> { "Prix" }, records.ListChampOK);
            Assert.Equal("namen", records.CurrentID);
            // The text 5001 is stored in the int column CP as 5001, and the earlier text 3.5 is
            // stored in Prix as 3.5m.
            records.UpdateOneField("CP", "5001", 2, "ID");
            CommonRecord namur = Rows(cnc)[1];
            Assert.Equal(3.5m, namur.Fields["Prix"]);
            Assert.Equal(5001, namur.Fields["CP"]);
        }

        [Fact]
        public void D6_AddRow()
        {
            string cnc = NewDatabase();
            // With KeyName set and no ID in the record, CurrentID gives the new row's key, 3.
            var records = new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic) { KeyName = "ID" };
            // The text -1 for the bit column Actif reads back as true, as checked below on
            // Rows(cnc)[2].
            records.Add(Record("Nom", "Mons", "CP", 7000, "Actif", "-1"));
            Assert.Equal(3, records.CurrentID);

            records = new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic);
            string msg = "";
            // Here the key comes from an ID entry set to null instead of KeyName, and the row gets
            // 4. CP, given no value, reads back as DBNull.Value, and the text 2024-03-01 is stored
            // as a DateTime.
            Assert.True(records.Add(Record("ID", null, "Nom", "Arlon", "Cree", "2024-03-01"), ref msg), msg);
            Assert.Equal(4, records.CurrentID);
            CommonRecord arlon = Rows(cnc).Last();
            Assert.Equal("Arlon", arlon.Fields["Nom"]);
            Assert.Equal(new DateTime(2024, 3, 1), arlon.Fields["Cree"]);
            Assert.Equal(DBNull.Value, arlon.Fields["CP"]);
            Assert.Equal(true, Rows(cnc)[2].Fields["Actif"]);
        }

        [Fact]
        public void D7_DeleteRow()
        {
            string cnc = NewDatabase();
#pragma warning disable CS0618
            // CS0618 is the warning for an obsolete member, raised by this Delete overload that
            // takes no ref msg.
            Assert.True(new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic).Delete(Record("ID", 2), "ID", 2));
#pragma warning restore CS0618
            Assert.Equal(new object[] { 1 }, Rows(cnc).Select(r => (object)r.Fields["ID"]));

            // Rebuilding on the same file restores both rows before the second delete, which finds
            // Namur from the lower-case namur.
            NewDatabase(cnc);
            string msg = "";
            Assert.True(new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic).Delete(Record("Nom", ""), "Nom", "namur", ref msg), msg);
            Assert.Equal(new object[] { "Liège" }, Rows(cnc).Select(r => (object)r.Fields["Nom"]));
        }

        [Fact]
        public void D8_CloseDelimiterConversion()
        {
            string cnc = NewDatabase();
            var records = new CommonRecords(AllCities, cnc, 0, false);
            string msg = "x", delimitor = "", insertKeyValue = "";
            // For the text column Nom, the delimiter is ' and insertKeyValue is 99999, the same
            // pair CommonTblDef gives for adVarWChar in D16.
            Assert.True(records.GetFieldDelimitor(new CommonRecord(), "Nom", ref msg, ref delimitor, ref insertKeyValue));
            Assert.Equal("'", delimitor);
            Assert.Equal("99999", insertKeyValue);
            // A successful Close clears msg from x to an empty string; afterwards
            // GetFieldDelimitor returns false with Connection closed.
            Assert.True(records.Close(ref msg));
            Assert.Equal("", msg);
            Assert.False(records.GetFieldDelimitor(new CommonRecord(), "Nom", ref msg, ref delimitor, ref insertKeyValue));
            Assert.Equal("Connection closed", msg);

            var connection = new Connection();
            connection.Open(cnc, "", "", -1);
            var rs = new Recordset();
            // ConvertForADO is fed Fields of a Recordset opened directly on the same file;
            // adLockReadOnly is enough because values are only converted, not written.
            rs.Open(AllCities, connection, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, -1);
            dynamic value = null;
            // Text is trimmed and parsed: " 42 " becomes the int 42 for CP, and "0" becomes false
            // for the bit column Actif.
            Assert.True(records.ConvertForADO(rs.Fields["CP"], " 42 ", ref value));
            Assert.Equal(42, value);
            records.ConvertForADO(rs.Fields["Actif"], "0", ref value);
            Assert.Equal(false, value);
            records.ConvertForADO(rs.Fields["Prix"], 2.5m, ref value);
            // The decimal 2.5m given for Prix comes back equal to 2.5, and null becomes
            // DBNull.Value.
            Assert.Equal(2.5, value);
            records.ConvertForADO(rs.Fields["Cree"], "2024-01-31", ref value);
            Assert.Equal(new DateTime(2024, 1, 31), value);
            records.ConvertForADO(rs.Fields["Nom"], null, ref value);
            Assert.Equal(DBNull.Value, value);
            Assert.True(CommonTblDef.ExecuteCmd(cnc, "CREATE TABLE Codes (ID integer PRIMARY KEY, Code uniqueidentifier, Total bigint)", ref msg), msg);
            // The same Recordset is opened again on Codes. uniqueidentifier has no entry in
            // Field's declared types, so that column is adVariant and its text comes back
            // unchanged. bigint turns 5000000000, past int's 2147483647, into a long.
            rs.Open("SELECT * FROM Codes", connection, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, -1);
            records.ConvertForADO(rs.Fields["Code"], "6f9619ff-8b86-d011-b42d-00c04fc964ff", ref value);
            Assert.Equal("6f9619ff-8b86-d011-b42d-00c04fc964ff", value);
            records.ConvertForADO(rs.Fields["Total"], "5000000000", ref value);
            Assert.Equal(5000000000L, value);
            connection.Close();
        }

        [Fact]
        public void D9_ColumnSchemaWalk()
        {
            var records = new CommonRecords(AllCities, NewDatabase(), 0, false);
            // Passes as long as test() throws nothing and Close afterwards returns true.
            records.test();
            string msg = "";
            Assert.True(records.Close(ref msg));
        }

        [Fact]
        public void D10_TableDefinition()
        {
            // The marker form used by the example program is passed instead of a file path;
            // NewDatabase's DROP TABLE resets the two rows even if the file it reaches holds
            // earlier data.
            string cnc = NewDatabase("<[GCINI]>DATABASE,CNC");
            var def = new CommonTblDef(AllCities, cnc).ToList();
            Assert.Equal(new[] { "ID", "Nom", "CP", "Prix", "Actif", "Cree" }, def.Select(c => c.Name));
            // Index numbers the columns in SELECT order from 0. Nom's varchar(50) gives
            // DefinedSize 50, and Prix's decimal(10,2) gives NumericScale 2.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, def.Select(c => c.Index));
            Assert.Equal(DataTypeEnum.adVarWChar, def[1].ADODataType);
            Assert.Equal(EGW_FieldtypeNew.egwString, def[1].EGWFieldType);
            Assert.Equal(50, def[1].DefinedSize);
            Assert.Equal(2, def[3].NumericScale);
            Assert.Equal(EGW_FieldtypeNew.egwBoolean, def[4].EGWFieldType);
            // FirstValue is the column's value in the first row read. Given a field name, matched
            // here from nom, and a value, the Nom column shows Namur; with no row it is null.
            Assert.Equal("Liège", def[1].FirstValue);
            Assert.Equal("Namur", new CommonTblDef(AllCities, cnc, "nom", "Namur").ElementAt(1).FirstValue);
            Assert.Null(new CommonTblDef("SELECT * FROM Villes WHERE ID = 0", cnc).First().FirstValue);
        }

        [Fact]
        public void D11_TableExists()
        {
            string cnc = NewDatabase();
            Assert.True(CommonTblDef.TableExist(cnc, "Villes"));
            Assert.False(CommonTblDef.TableExist(cnc, "Nope"));
            // A connection string without a Data Source cannot be opened, and TableExist is
            // expected to return false rather than throw.
            Assert.False(CommonTblDef.TableExist("Provider=SQLite", "Villes"));
        }

        [Fact]
        public void D12_RunCommand()
        {
            string cnc = NewDatabase();
            // msg starts as x so the test shows that success clears it; a failed command returns
            // false with SQLite's syntax error text in msg.
            string msg = "x";
            Assert.True(CommonTblDef.ExecuteCmd(cnc, "CREATE TABLE Pays (Code char(2))", ref msg));
            Assert.Equal("", msg);
            Assert.True(CommonTblDef.TableExist(cnc, "Pays"));
            Assert.False(CommonTblDef.ExecuteCmd(cnc, "CREATE TABL Oops", ref msg));
            Assert.Contains("syntax error", msg);
        }

        [Fact]
        public void D13_AddOneRecord()
        {
            string cnc = NewDatabase();
            object added = null;
            // Text values are converted to the column types: 7.25 becomes the decimal 7.25m, on
            // becomes true for the bit column Actif, and an empty string for CP becomes NULL.
            // added receives the new ID, 3.
            new CommonTblDef().AddOneRecord(AllCities, cnc, new Dictionary<string, dynamic> { { "Nom", "Mons" }, { "Prix", "7.25" }, { "Actif", "on" }, { "CP", "" } }, "ID", ref added);
            Assert.Equal(3, added);
            CommonRecord mons = Rows(cnc)[2];
            Assert.Equal("Mons", mons.Fields["Nom"]);
            Assert.Equal(7.25m, mons.Fields["Prix"]);
            Assert.Equal(true, mons.Fields["Actif"]);
            Assert.Equal(DBNull.Value, mons.Fields["CP"]);

            // ID 1 already exists, so both overloads are expected to throw, and the row count
            // stays at 3.
            var doublon = new Dictionary<string, dynamic> { { "ID", 1 }, { "Nom", "Doublon" } };
            Assert.ThrowsAny<Exception>(() => new CommonTblDef().AddOneRecord(AllCities, cnc, doublon));
            Assert.ThrowsAny<Exception>(() => new CommonTblDef().AddOneRecord(AllCities, cnc, doublon, "ID", ref added));
            Assert.Equal(3, Rows(cnc).Count);
        }

        [Fact]
        public void D14_UpdateOneRecord()
        {
            string cnc = NewDatabase();
            dynamic key = "1";
            // key goes in as the text 1 and comes back as the int 1. A null for the bit column
            // Actif reads back as false, not DBNull.
            new CommonTblDef().UpdateOneRecord("SELECT * FROM Villes WHERE ID = 1", cnc, new Dictionary<string, dynamic> { { "CP", 4020 }, { "Actif", null } }, "ID", ref key, true);
            Assert.Equal(1, key);
            List<CommonRecord> rows = Rows(cnc);
            Assert.Equal(2, rows.Count);
            Assert.Equal(4020, rows[0].Fields["CP"]);
            Assert.Equal(false, rows[0].Fields["Actif"]);

            key = "99";
            // A key with no matching row and true as the last argument adds a row instead: key
            // comes back as 3 and the new row holds Mons.
            new CommonTblDef().UpdateOneRecord(AllCities, cnc, new Dictionary<string, dynamic> { { "Nom", "Mons" } }, "ID", ref key, true);
            Assert.Equal(3, key);
            Assert.Equal("Mons", Rows(cnc)[2].Fields["Nom"]);

            key = "98";
            // Without that flag, a missing key such as 98 throws and no row is added.
            Assert.ThrowsAny<Exception>(() => new CommonTblDef().UpdateOneRecord(AllCities, cnc, new Dictionary<string, dynamic> { { "Nom", "Arlon" } }, "ID", ref key));
            Assert.Equal(3, Rows(cnc).Count);
        }

        [Fact]
        public void D15_DelOneRecord()
        {
            string cnc = NewDatabase();
            new CommonTblDef().DelOneRecord("SELECT * FROM Villes WHERE ID = 1", cnc, "ID", "1");
            Assert.Equal(new object[] { 2 }, Rows(cnc).Select(r => (object)r.Fields["ID"]));
            // Deleting an ID that no row has, 7, throws nothing and leaves the remaining row in
            // place.
            new CommonTblDef().DelOneRecord(AllCities, cnc, "ID", "7");
            Assert.Single(Rows(cnc));
            // A SELECT on a table that does not exist, Ville, throws.
            Assert.ThrowsAny<Exception>(() => new CommonTblDef().DelOneRecord("SELECT * FROM Ville", cnc, "ID", "2"));
        }

        [Fact]
        public void D16_TypeCategoryAndDelimiter()
        {
            var def = new CommonTblDef();
            string delimitor = "", insertKeyValue = "";
            // CommonTblDef maps to the upper-case categories. Text gives ' with insertKeyValue
            // 99999, and a timestamp gives #. adBigInt gives DEC_FIXE, long binary gives BLOB with
            // 1, and an unknown type gives NONE_DEF with an empty delimiter.
            Assert.Equal(EGW_FieldtypeNew.TXT_CHAI, def.TransformADOTypeToEnum(DataTypeEnum.adVarWChar, ref delimitor, ref insertKeyValue));
            Assert.Equal("'", delimitor);
            Assert.Equal("99999", insertKeyValue);
            Assert.Equal(EGW_FieldtypeNew.DATE_TEMPS, def.TransformADOTypeToEnum(DataTypeEnum.adDBTimeStamp, ref delimitor, ref insertKeyValue));
            Assert.Equal("#", delimitor);
            Assert.Equal(EGW_FieldtypeNew.DEC_FIXE, def.TransformADOTypeToEnum(DataTypeEnum.adBigInt, ref delimitor, ref insertKeyValue));
            Assert.Equal(EGW_FieldtypeNew.BLOB, def.TransformADOTypeToEnum(DataTypeEnum.adLongVarBinary, ref delimitor, ref insertKeyValue));
            Assert.Equal("1", insertKeyValue);
            Assert.Equal(EGW_FieldtypeNew.NONE_DEF, def.TransformADOTypeToEnum((DataTypeEnum)999, ref delimitor, ref insertKeyValue));
            Assert.Equal("", delimitor);
        }

        [Fact]
        public void ErrorPaths_EmptyResultReadOnlyAndBadSql()
        {
            string cnc = NewDatabase();
            const string none = "SELECT * FROM Villes WHERE ID = 0";
            string msg = "";
            // A SELECT that returns no row makes both Update and Delete return false with msg set
            // to No record.
            Assert.False(new CommonRecords(none, cnc, false, lockType: LockTypeEnum.adLockOptimistic).Update(Record("CP", 1), "ID", 0, ref msg));
            Assert.Equal("No record", msg);
            msg = "";
            Assert.False(new CommonRecords(none, cnc, false, lockType: LockTypeEnum.adLockOptimistic).Delete(Record("CP", 1), "ID", 0, ref msg));
            Assert.Equal("No record", msg);

            msg = "";
            // Without adLockOptimistic the Add is expected to fail: it returns false with a
            // message, and the table keeps its two rows.
            Assert.False(new CommonRecords(AllCities, cnc, false).Add(Record("Nom", "Mons"), ref msg));
            Assert.NotEmpty(msg);
            Assert.Equal(2, Rows(cnc).Count);

            // A SELECT on an unknown table throws from the constructor, with the statement after
            // SQL => in the message.
            Exception ex = Assert.Throws<Exception>(() => new CommonRecords("SELECT * FROM Nope", cnc));
            Assert.Contains("SQL => SELECT * FROM Nope", ex.Message);
        }
    }
}
