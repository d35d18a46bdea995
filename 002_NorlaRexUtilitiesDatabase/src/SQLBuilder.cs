/*
 * Holds a SQL text and extracts the first table name that follows a FROM keyword, returning an
 * empty string when no FROM exists or parsing throws.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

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
                // The \b boundaries keep words like "fromDate" from matching, and only the first
                // FROM counts, so "SELECT a FROM t1 JOIN t2" yields "t1". A null SQL makes
                // Regex.Match throw, which the catch turns into "".
                Match fromMatch = Regex.Match(this._SQL, @"\bfrom\b", RegexOptions.IgnoreCase);
                int s = fromMatch.Success ? fromMatch.Index : -1;
                if (s == -1)
                {
                    return "";
                }

                int e = 0;

                var c = this._SQL.Substring(s + fromMatch.Length);
                c = c.TrimStart();
                if (c.StartsWith("["))//if start with [
                {
                    // Searching after the opening bracket and adding 2 keeps both brackets: "[My
                    // Table] x" gives index 8, e = 10, result "[My Table]".
                    e = c.Substring(1).IndexOf("]") + 2;
                }
                else
                {
                    // Example: "Users WHERE id=1" gives e = 5, result "Users".
                    e = c.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                    if (e == -1)
                    {
                        // Reached only when no whitespace follows the name, so "Users;" gives
                        // "Users".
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
