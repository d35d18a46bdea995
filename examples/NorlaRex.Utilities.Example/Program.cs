/*
 * Runs the database classes end to end on one table. It creates Villes when the table is missing,
 * adds two cities and lists them. It then changes one postal code, deletes the other row, lists
 * again and prints each column's ADO type and category. CommonTblDef calls take the marker string
 * IniCnc as it stands, while CommonRecords gets the string that Transforme_Cnc_Ini makes of it.
 */
using ADODB;
using NorlaRex.Utilities.Database;
using NorlaRex.Utilities.Extended;
using System;

namespace NorlaRex.Utilities.Example
{
    /// <summary>
    /// Shows the two libraries at work on the SQLite file that example.ini names.
    /// </summary>
    static class Program
    {
        const string IniCnc = "<[GCINI]>DATABASE,CNC";
        const string AllCities = "SELECT * FROM Villes ORDER BY ID";

        static void Main()
        {
            string msg = "";
            // Only a missing table is created, so a later run keeps earlier rows and its new
            // cities get the following IDs.
            if (!CommonTblDef.TableExist(IniCnc, "Villes"))
            {
                CommonTblDef.ExecuteCmd(IniCnc, "CREATE TABLE Villes (ID integer PRIMARY KEY, Nom varchar(50), CP int)", ref msg);
            }
            string cnc = IniCnc.Transforme_Cnc_Ini();

            object[] ids = new object[2];
            string[] names = { "Liège", "Namur" };
            for (int i = 0; i < names.Length; i++)
            {
                CommonRecord cr = new CommonRecord();
                cr.Add("ID", null);
                cr.Add("Nom", names[i]);
                // Gives 4000 for Liège (i = 0) and 5000 for Namur (i = 1).
                cr.Add("CP", (i + 4) * 1000);
                CommonRecords records = new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic);
                records.Add(cr, ref msg);
                // CurrentID, read after Add, is kept so the update and delete below can target
                // these two rows.
                ids[i] = records.CurrentID;
                Console.WriteLine("Added {0}, ID {1}", names[i], ids[i]);
            }
            List(cnc);

            new CommonRecords(AllCities, cnc, false, lockType: LockTypeEnum.adLockOptimistic).UpdateOneField("CP", 4020, ids[0], "ID");
            new CommonTblDef().DelOneRecord(AllCities, IniCnc, "ID", ids[1].ToString());
            Console.WriteLine("After CP 4020 for ID {0} and deleting ID {1}:", ids[0], ids[1]);
            List(cnc);

            foreach (CommonFieldDef field in new CommonTblDef(AllCities, IniCnc))
            {
                Console.WriteLine("Column {0}: {1}, {2}", field.Name, field.ADODataType, field.EGWFieldType);
            }
        }

        static void List(string cnc)
        {
            foreach (CommonRecord cr in new CommonRecords(AllCities, cnc))
            {
                Console.Write(cr);
            }
        }
    }
}
