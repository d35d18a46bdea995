using System;
using System.Linq;

namespace NorlaRex.Utilities.Database
{
    public class SQLBuilder
    {
        string _SQL;

        public SQLBuilder()
        {
           
        }
        public SQLBuilder(string sql)
        {
            _SQL = sql;
        }

        public string SQL
        {
            get
            {
                return this._SQL;
            }
            set
            {
                this._SQL = value;
            }
        }

        public string GetTableName()
        {
            try
            {
                int s = this._SQL.IndexOf("from", StringComparison.OrdinalIgnoreCase);
                if (s == -1)
                {
                    return "";
                }

                int e = 0;

                var c = this._SQL.Substring((s + 4));
                c = c.TrimStart();
                if (c.StartsWith("["))//if start with [
                {
                    e = c.Substring(1).IndexOf("]") + 2;
                }
                else
                {
                    e = c.IndexOf(" ");
                    if (e == -1)
                    {
                        e = c.IndexOf(";");
                        if (e == -1)
                        {
                            e = c.Length;
                        }
                    }
                }

                return c.Substring(0, e);

            }
            catch (Exception)
            {
                return "";
            }

        }

    }
}
