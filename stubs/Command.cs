// Stand-in for ADO (ADODB) over SQLite: Command runs a text on its connection's SQLite file.
using Microsoft.Data.Sqlite;

namespace ADODB
{
    public class Command
    {
        public CommandTypeEnum CommandType { get; set; }

        public string CommandText { get; set; }

        public Connection ActiveConnection { get; set; }

        /// <summary>
        /// Runs CommandText and gives the count of rows affected.
        /// </summary>
        public void Execute(out object recordsAffected, object parameters = null)
        {
            using (SqliteCommand command = ActiveConnection.Sqlite.CreateCommand())
            {
                command.CommandText = CommandText;
                recordsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
