/*
 * Extension helpers on strings for path splitting, `<[NAME]>` token substitution, splitting,
 * character cleanup, encoding, login building, a checksum and file renaming. Token helpers share
 * one marker convention: a name wrapped in `<[` and `]>`, filled from app settings, an INI store,
 * the web session, a dictionary or the clock. Small helpers feed larger ones: `Left`/`Right` are
 * used throughout, `RemoveNoAlphaNumeric` feeds `ReplaceAccent`, which feeds `LoginConstruct`,
 * `ExtractFileName`/`ExtractFileExt` feed `RenameFile`, and `RestrictOneBlank` feeds
 * `ReplaceFieldAlias`. No state is kept between calls; configuration and the INI singleton are
 * read on each call.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Net.Mail;
using NorlaRex.Utilities.InterfaceDef;
using System.Web;
using NorlaRex.Utilities.IniMngr;

#endregion

namespace NorlaRex.Utilities.Extended
{
    /// <summary>
    /// All members are static and most are extension methods; apart from `o` and `ReDimPreserve`
    /// they extend `string`, and some ignore the receiver entirely.
    /// </summary>
    public static class StringEx
    {
        /// <summary>
        /// Décompose une chaine énoncée en tant que fichier
        /// </summary>
        /// <param name="str">Chaine représentant un chemin complet</param>
        /// <param name="path">Chemin du dossier parent</param>
        /// <param name="filter">Nom du fichier</param>
        static public void DecompPathFilter(this string str, ref string path, ref string filter)
        {
            // Null or empty input yields an empty path and the match-all filter rather than
            // throwing.
            if (string.IsNullOrEmpty(str))
            {
                path = "";
                filter = "*.*";
                return;
            }
            // Only the last backslash matters, so "C:\data\*.txt" gives path "C:\data\" (separator
            // kept) and filter "*.txt".
            int len = str.LastIndexOf("\\");
            if (len > -1)
            {
                // A path ending in a backslash is treated as a bare folder: the whole string is
                // the path and every file matches.
                if (len == (str.Length - 1))
                {
                    path = str;
                    filter = "*.*";
                }
                else
                {
                    path = str.Substring(0, (len + 1));
                    filter = str.Substring(len + 1);
                }
            }
            else
            {
                // Without any backslash the whole input is taken as the path, not as a file name.
                path = str;
                filter = "*.*";
            }
        }

        /// <summary>
        /// Suppression d'une chaine de caractères quelconque
        /// </summary>
        static public string SuppressExternString(this string str, string toSuppressLeft, string toSuppressRight = "", EFirstLast where = EFirstLast.Both)
        {
            // An empty right marker means the same marker is stripped on both sides.
            if (toSuppressRight == "") toSuppressRight = toSuppressLeft;
            if (!string.IsNullOrEmpty(str))
            {
                switch (where)
                {
                    case EFirstLast.First:
                        {
                            // Strips at most one occurrence: "[[x]" with "[" loses only the first
                            // bracket.
                            if (str.StartsWith(toSuppressLeft)) { str = str.Substring(toSuppressLeft.Length); }
                        } break;
                    case EFirstLast.Last:
                        {
                            if (str.EndsWith(toSuppressRight)) { str = str.Left(str.Length - toSuppressRight.Length); }
                        } break;
                    case EFirstLast.Both:
                        {
                            // Both is done as First then Last; for "[abc]" with "[" and "]" this
                            // gives "abc".
                            str = str.SuppressExternString(toSuppressLeft, "", where: EFirstLast.First).SuppressExternString(toSuppressLeft, toSuppressRight, EFirstLast.Last);
                        } break;
                }
            }
            return str;
        }

        /// <summary>
        /// Récupère le nom interne d'une clef
        /// </summary>
        static public string ConstanteName(this string str)
        {
            // Prefix and suffix are checked independently, so "<[KEY" becomes "KEY"; unlike
            // `GetConstanteName` there is no trim and a null receiver throws.
            if (str.StartsWith("<[")) { str = str.Substring(2); }
            if (str.EndsWith("]>")) { str = str.Substring(0, str.Length - 2); }
            return str;
        }

        /// <summary>
        /// Vérifie que la chaine en paramètre existe dans une liste dont les éléments sont séparés par un split
        /// </summary>
        /// <param name="separator">Caractère de séparation</param>
        /// <param name="key">Chaine de lecture du fichier de ocnfiguration</param>
        static public bool IsInAbrakadabra(this string str, string separator = "|", string key = "Abrakadabra")
        {
            // Every character of the separator string is a split point, so "|;" splits on either
            // character.
            char[] splitter = separator.ToArray();
            // The list comes from app settings on each call; a missing or empty entry makes every
            // lookup return false.
            string constante = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(constante)) { return false; }
            string[] codes = constante.Split(splitter);
            // Comparison is exact and case-sensitive against the untrimmed items, so "AB" does not
            // match " AB".
            return codes.Contains(str);
        }

        /// <summary>
        /// Increments the trailing integer of a code while keeping its zero-padding: "INV0041"
        /// becomes "INV0042", "999" becomes "1000", and a code with no digits comes back unchanged.
        /// </summary>
        static public string NextAutoNum(this string str)
        {
            // Null or empty input has nothing to increment and returns the fixed text "NA".
            if (string.IsNullOrEmpty(str)) { return "NA"; }
            int num = -1;
            int deb = str.Length;
            try
            {
                // Scans left to right for the first position whose whole remaining text parses as
                // an int, which is the trailing number; "A1B2" stops at the final "2" and yields
                // "A1B3".
                for (int i = 0; i < str.Length; i++)
                {
                    // Signs are skipped because `int.TryParse` accepts them: for "A-5" the '-'
                    // stays in the prefix and the result is "A-6" instead of parsing -5.
                    if (str.Substring(i, 1) == "-" || str.Substring(i, 1) == "+")
                    {
                        continue;
                    }
                    else if (int.TryParse(str.Substring(i), out num))
                    {
                        // Setting `i` to the length ends the loop at the first match; `num` keeps
                        // the parsed value.
                        deb = i;
                        i = str.Length;
                    }
                }
                // The prefix is everything before the number, e.g. "INV" for "INV0041".
                string str1 = str.Left(deb);
                // Builds a custom format with one '0' per original digit: four digits give
                // "{1:0000}".
                string MASK = "{1";
                for (int i = 0; i < str.Length - deb; i++)
                {
                    MASK = i == 0 ? MASK + ":0" : MASK + "0";
                }
                // When nothing parsed, `deb` still equals the length and the mask outputs only the
                // original text (argument 0).
                if (str.Length == deb)
                {
                    MASK = "{0}";
                }
                else
                {
                    // Double braces are literal braces, so "{1:0000}" becomes "{0}{1:0000}":
                    // prefix followed by the padded number.
                    MASK = string.Format("{{0}}{0}}}", MASK);
                }
                // A failed last `TryParse` has set `num` to 0, but the "{0}" mask ignores it in
                // that case.
                return string.Format(MASK, str1, (num + 1));
            }
            catch (Exception)
            {
                // Any formatting failure returns the input unchanged instead of throwing.
                return str;
            }
        }

        /// <summary>
        /// Returns a new array of the requested size holding as many old items as fit; extra slots
        /// stay null and a longer source is truncated.
        /// </summary>
        static public string[] ReDimPreserve(this string[] str, int length)
        {
            string[] arr = new string[length];

            // A null source yields an array of nulls of the requested length.
            if (str != null)
            {
                Array.Copy(str, arr, Math.Min(str.Length, arr.Length));
            }
            return arr;
        }



        /// <summary>
        /// Reads the value of "Data Source=" from a connection string, e.g. "Data
        /// Source=\"srv\\inst\";..." gives srv\inst.
        /// </summary>
        static public string ExtractDataSource(this string str)
        {
            string retour = "";
            // The key match is case-sensitive; when it is absent the result is an empty string.
            int pos = str.IndexOf("Data Source=");
            if (pos >= 0)
            {
                int posend = str.IndexOf(";", pos);
                if (posend < 0) posend = str.Length;
                // 12 is the length of "Data Source="; the value runs to the next ';' or to the end
                // of the string.
                retour = str.Substring(pos + 12, posend - pos - 12);
                retour = retour.Trim();
                // One surrounding double quote is dropped from each end after trimming.
                if (retour.Left(1) == "\"")
                {
                    retour = retour.Substring(1);
                }
                if (retour.Right(1) == "\"")
                {
                    retour = retour.Substring(0, retour.Length - 1);
                }
                return retour;
            }
            else
            { return retour; }
        }

        /// <summary>
        /// Same stripping as `ConstanteName`, but tolerant of null (returned as is) and trimming
        /// spaces first.
        /// </summary>
        static public string GetConstanteName(this string str)
        {
            #region Depuis Transforme_Constant_Value_From_Db
            if (str != null)
            {
                // Trimming first lets " <[KEY]> " resolve to "KEY".
                str = str.Trim();
                if (str.StartsWith("<["))
                {
                    str = str.Substring(2);
                }
                if (str.EndsWith("]>"))
                {
                    str = str.Left(str.Length - 2);
                }
            }
            return str;
            #endregion
        }

        /// <summary>
        /// Zero or negative length gives an empty string; a length at or above the string length
        /// returns the whole string, e.g. "abc".Right(5) is "abc".
        /// </summary>
        static public string Right(this string str, int length)
        {
            if (str.Length > length && length > 0)
                return str.Substring(str.Length - length);
            else
                return (length > 0) ? str : string.Empty;
        }

        /// <summary>
        /// Mirrors `Right` from the start: "abcdef".Left(2) is "ab", Left(0) is empty, Left(10) is
        /// the whole string.
        /// </summary>
        static public string Left(this string str, int length)
        {
            if (str.Length > length && length > 0)
                return str.Substring(0, length);
            else
                return (length > 0) ? str : string.Empty;
        }


        /// <summary>
        /// Splits on a multi-character separator; with `extractNull` true, "a,,b," with "," gives
        /// ["a", "", "b", ""], and with false gives ["a", "b"].
        /// </summary>
        static public List<string> SplitMulti(this string str, string separator, bool extractNull = true)
        {
            string toReduce = str;
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(toReduce))
            {
                // Each pass cuts the text before the next separator and drops that separator from
                // the remaining text.
                while (toReduce.IndexOf(separator) != -1)
                {
                    int idx = toReduce.IndexOf(separator);
                    if (extractNull)
                    {
                        list.Add(toReduce.Substring(0, idx));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(toReduce.Substring(0, idx)))
                        {
                            list.Add(toReduce.Substring(0, idx));
                        }
                    }
                    toReduce = toReduce.Substring(idx + separator.Length);
                }
                // The remainder after the last separator is added when non-empty; the `Count == 0`
                // test also guarantees at least one item, so "abc" gives ["abc"] and "," with
                // `extractNull` false gives [""].
                if (list.Count == 0 || !string.IsNullOrEmpty(toReduce)) list.Add(toReduce);
                // A trailing separator adds a final empty item when empties are kept; a string
                // that is only the separator is excluded, so "," gives [""] not ["", ""].
                if ((str.Length - separator.Length) > 0)
                {
                    if ((extractNull && str.Substring(str.Length - separator.Length) == separator))
                    {
                        list.Add(string.Empty);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Array form of `SplitMulti` with the same items in the same order.
        /// </summary>
        static public string[] SplitMultiToTable(this string str, string separator, bool extractNull = true)
        {
            List<string> liste = str.SplitMulti(separator, extractNull);
            string[] retour = new string[liste.Count];
            for (int i = 0; i < liste.Count; i++)
            {
                retour[i] = liste[i];
            }
            return retour;
        }

        /// <summary>
        /// Substitution is entirely delegated to the INI singleton under the given file key.
        /// </summary>
        static public string ReplaceWithIni(this string str, string FileKey)
        {
            return IniDataAccess.Instance.ReplaceString(str, FileKey);
        }

        /// <summary>
        /// Resolves a "&lt;[GCINI]&gt;section,key" reference through the INI singleton; text
        /// without the marker is returned unchanged.
        /// </summary>
        static public string Transforme_Cnc_Ini(this string str)
        {
            #region Depuis Transforme_Cnc_Ini
            string modele = "<[GCINI]>";
            if (str.Contains(modele))
            {
                // Everything before and including the marker is discarded, so only the reference
                // after it is used.
                int deb = str.IndexOf(modele) + modele.Length;
                str = str.Substring(deb);
                string section, key;
                // Splitting happens at the first comma, so "MAPPING,A,B" reads section "MAPPING"
                // with key "A,B".
                if (str.Contains(","))
                {
                    int pos = str.IndexOf(",");
                    section = str.Substring(0, pos);
                    key = str.Substring(pos + 1);
                }
                else
                {
                    // A reference without a comma is looked up as a key in a fixed default
                    // section.
                    section = "SMART_WINBOOKS";
                    key = str;
                }
                string value;
                // The result is whatever the INI store returns for that file, section and key, not
                // the input text.
                IniDataAccess.Instance.GetValue("GREENCONFIG", section, key, out value);
                return value;
            }
            else
            {
                return str;
            }
            #endregion
        }

        /// <summary>
        /// Replacement is delegated to the constants singleton with an empty second argument.
        /// </summary>
        static public string Transforme_Mis_Constant(this string str)
        {
            #region Depuis Transforme_Mis_Constant
                return MISConstants.Inst.ReplaceConstant(str, "");
            #endregion
        }

        /// <summary>
        /// Looks up `str` as a key in the MAPPING section of the INI store.
        /// </summary>
        static public string Transforme_Mapping(this string str)
        {
            #region Depuis Transforme_Mapping
            // For "Client" this builds "<[GCINI]>MAPPING,Client" and resolves it in the first
            // pass.
            string concat = string.Format("<[GCINI]>MAPPING,{0}", str);
            concat = concat.Transforme_Cnc_Ini();
            // If the value returned is itself a marker reference, it is uppercased and resolved
            // once more.
            concat = concat.ToUpper().Transforme_Cnc_Ini();
            // In lowercased text the uppercase marker cannot occur, so this last pass returns that
            // text as is and the mapping always comes out lowercase.
            return concat.ToLower().Transforme_Cnc_Ini();
            #endregion
        }

        /// <summary>
        /// Null or empty strings become DBNull.Value so they can be passed as database parameters
        /// meaning NULL; other strings are returned as objects.
        /// </summary>
        static public object AssignCheckDBNull(this string str)
        {
            #region Depuis AssignCheckDBNull
            if (string.IsNullOrEmpty(str))
            {
                return DBNull.Value;
            }
            else
            { return str; }
            #endregion
        }

        /// <summary>
        /// Récupère le répertoire d'un chemin en retournant le nom du répertoire parent
        /// </summary>
        /// <param name="Str">Chemin de la source</param>
        static public string GetChildDirectory(this string Str)
        {
            #region Depuis Class_Compta_Outil
            // Reversing the string makes the first backslash found the last one of the original
            // path.
            char[] sChar = Str.ToCharArray();
            Array.Reverse(sChar);
            string sRev = new string(sChar);
            int nPosEnd = sRev.IndexOf("\\");
            // Keeps only the last path segment: "C:\a\b\file.txt" gives "file.txt", "C:\a\" gives
            // an empty string, and text without a backslash is returned whole.
            sRev = nPosEnd < 0 ? sRev : sRev.Substring(0, nPosEnd);
            sChar = sRev.ToCharArray();
            Array.Reverse(sChar);
            return new string(sChar);
            #endregion
        }

        /// <summary>
        /// Recupère le chemin de la source au niveau du répertoire
        /// </summary>
        /// <param name="Str">Chemin de la source</param>
        static public string GetDirectory(this string Str)
        {
            #region Depuis Class_Compta_Outil
            // Same reversal trick as `GetChildDirectory`, keeping the other side of the last
            // backslash.
            char[] sChar = Str.ToCharArray();
            Array.Reverse(sChar);
            string sRev = new string(sChar);
            int nPosEnd = sRev.IndexOf("\\");
            // Keeps everything up to and including the last backslash: "C:\a\b\file.txt" gives
            // "C:\a\b\"; without a backslash the result is empty.
            sRev = nPosEnd < 0 ? string.Empty : sRev.Substring(nPosEnd);
            sChar = sRev.ToCharArray();
            Array.Reverse(sChar);
            return new string(sChar);
            #endregion
        }

        /// <summary>
        /// Turns a database value into text, mapping DBNull.Value to an empty string and using
        /// ToString for anything else.
        /// </summary>
        static public string o(dynamic dyn)
        {
            return !DBNull.Value.Equals(dyn) ? dyn.ToString() : string.Empty;
        }

        /// <summary>
        /// Replaces date tokens with values taken from the local clock at call time.
        /// </summary>
        static public string ReplaceSpecialConstant(this string str)
        {
            #region Check Date
            // Each token ends in "]>", so "<[NOWDATESQL]>" never matches inside "<[NOWDATESQL-1]>"
            // and the order of replacements does not matter. The -1 and -2 dates subtract 365 or
            // 730 days rather than calendar years, so across a February 29 they land one day
            // later. <[NOW]> and <[NOWDATE]> follow the current culture, while the SQL forms use
            // fixed patterns.
            return str.Replace("<[NOW]>", DateTime.Now.ToString()).
                Replace("<[NOWDATE]>", DateTime.Now.ToString("d")).
                Replace("<[NOWDATESQLDMY]>", DateTime.Now.ToString("dd-MM-yyyy")).
                Replace("<[NOWDATESQL]>", DateTime.Now.ToString("yyyy-MM-dd")).
                Replace("<[NOWDATESQL-1]>", DateTime.Now.Subtract(new TimeSpan(365, 0, 0, 0)).ToString("yyyy-MM-dd")).
                Replace("<[NOWDATESQL-2]>", DateTime.Now.Subtract(new TimeSpan(2 * 365, 0, 0, 0)).ToString("yyyy-MM-dd")).
                Replace("<[NOWMOIS]>", DateTime.Now.Month.ToString("00")).
                Replace("<[NOWYEAR]>", DateTime.Now.Year.ToString("0000")).
                Replace("<[NOWYEAR-1]>", (DateTime.Now.Year - 1).ToString("0000")).
                Replace("<[NOWYEAR-2]>", (DateTime.Now.Year - 2).ToString("0000"));
            #endregion
        }

        /// <summary>
        /// The receiver is ignored; the answer comes from the "typeOfApplication" app setting,
        /// compared case-insensitively, with DEFAULT for a missing or unknown value.
        /// </summary>
        static public ETypeOfApplication GetTypeOfApplication(this string str)
        {
            // Read on every call, so changes to the setting apply to the next call.
            string typeOfApplication = ConfigurationManager.AppSettings["typeOfApplication"];
            if (!string.IsNullOrEmpty(typeOfApplication))
            {
                if (typeOfApplication.Equals("WEB", StringComparison.OrdinalIgnoreCase))
                {
                    return ETypeOfApplication.WEB;
                }
                else if (typeOfApplication.Equals("WINFORM", StringComparison.OrdinalIgnoreCase))
                {
                    return ETypeOfApplication.WINFORM;
                }
            }
            return ETypeOfApplication.DEFAULT;
        }

        /// <summary>
        /// Fills user and focus tokens from the ASP.NET session, but only when the app setting says
        /// WEB; otherwise the text is returned unchanged.
        /// </summary>
        static public string ReplaceASPConstante(this string str)
        {
            #region Depuis Class_Compta_Outil

            // In WEB mode a current HttpContext with a session is required.
            if(str.GetTypeOfApplication() == ETypeOfApplication.WEB)
            {
                // "Login" is preferred and "UserLogin" is the fallback; a missing entry becomes an
                // empty string, so its token is erased rather than left in place.
                string gsUser = HttpContext.Current.Session["Login"] != null ? (string)HttpContext.Current.Session["Login"] : "";
                if (string.IsNullOrEmpty(gsUser))
                {
                    gsUser = HttpContext.Current.Session["UserLogin"] != null ? (string)HttpContext.Current.Session["UserLogin"] : "";
                }
                string dossier = HttpContext.Current.Session["Dossier"] != null ? (string)HttpContext.Current.Session["Dossier"] : "";
                string typefocus = HttpContext.Current.Session["TypeFocus"] != null ? (string)HttpContext.Current.Session["TypeFocus"] : "";
                string codefocus = HttpContext.Current.Session["CodeFocus"] != null ? (string)HttpContext.Current.Session["CodeFocus"] : "";

                // GSUSER and GS_USER are both spellings of the same user value.
                str = str.Replace("<[GSUSER]>", gsUser);
                str = str.Replace("<[GS_USER]>", gsUser);
                str = str.Replace("<[TYPEFOCUS]>", typefocus);
                str = str.Replace("<[CODEFOCUS]>", codefocus);
                // Three token names (CODEFOCUS, CODTIERS, CODE_TIERS) all receive the CodeFocus
                // session value.
                str = str.Replace("<[CODTIERS]>", codefocus);
                str = str.Replace("<[CODE_TIERS]>", codefocus);
                str = str.Replace("<[CODESOC]>", dossier);
            }

            #endregion
            return str;
        }

        /// <summary>
        /// Replaces one named token in both raw "&lt;[X]&gt;" and HTML-escaped
        /// "&amp;lt;[X]&amp;gt;" form, so text that went through `Replace_Illegal_CarHtml` still
        /// resolves: Remplace("Hi &amp;lt;[NAME]&amp;gt;", "NAME", "Bob") gives "Hi Bob".
        /// </summary>
        static public string Remplace(this string StrIn, string ToRep, string ByRep)
        {
            String StrOut = StrIn;

            // The escaped form matches what `Replace_Illegal_CarHtml` produces for "<" and ">".
            string startPattern = "&lt;[";
            string endPattern = "]&gt;";
            String pattern = $"{startPattern}{ToRep}{endPattern}";
            StrOut = StrOut.Replace(pattern, ByRep);

            startPattern = "<[";
            endPattern = "]>";
            pattern = $"{startPattern}{ToRep}{endPattern}";
            StrOut = StrOut.Replace(pattern, ByRep);
            return StrOut;
        }

        /// <summary>
        /// remplace les blancs cote extremes par un charatere donnee 
        /// </summary>

        static public string ReplaceBlank(this string str, string replaceBy)
        {
            // Outer spaces are trimmed away first, then every inner space is replaced: "  a b  c "
            // with "_" gives "a_b__c".
            str = str.Trim();
            while (str.IndexOf(" ") != -1)
            {
                str = str.Replace(" ", replaceBy);
            }
            return str;
        }

        /// <summary>
        /// remplacer les accents de types <br/>
        /// é è à ü ù û ô ö<br/>
        /// @ - . (valable pour les adresses emails qui seront de meme sensibles a l'application)<br/>
        /// Ainsi que certains caractères de surcode comme Reteline ou Copie dans Wb3_GFON utilisés par le dataLink  
        /// par diverres valeurs fournies en générées dans la table Trf_Tbl_Correspondance_Acces
        /// et si besoin le blanc <br/>
        /// </summary>
        static public string ReplaceAccent(this string str, bool removeBlank = false, bool removeArobase = true, bool removeMoins = true, bool removePoint = true)
        {
            // Unwanted punctuation is stripped first; `\w` accepts accented letters, so they
            // survive this step to be folded below.
            string str_return = str.RemoveNoAlphaNumeric(removeArobase, removeMoins, removePoint);
            str_return = str_return.Replace("é", "e");
            str_return = str_return.Replace("è", "e");
            str_return = str_return.Replace("à", "a");
            str_return = str_return.Replace("ü", "u");
            str_return = str_return.Replace("ù", "u");
            str_return = str_return.Replace("û", "u");
            str_return = str_return.Replace("ô", "o");
            str_return = str_return.Replace("ö", "o");
            str_return = str_return.Replace("ï", "i");
            // Uppercase accented forms come from ToUpper under the current culture; accented
            // letters not listed here, such as ê or ç, are kept as they are.
            str_return = str_return.Replace("é".ToUpper(), "E");
            str_return = str_return.Replace("è".ToUpper(), "E");
            str_return = str_return.Replace("à".ToUpper(), "A");
            str_return = str_return.Replace("ü".ToUpper(), "U");
            str_return = str_return.Replace("ù".ToUpper(), "U");
            str_return = str_return.Replace("û".ToUpper(), "U");
            str_return = str_return.Replace("ô".ToUpper(), "O");
            str_return = str_return.Replace("ö".ToUpper(), "O");
            // Hyphens only remain at this point when `removeMoins` is false; they become spaces,
            // which `removeBlank` then also deletes.
            str_return = str_return.Replace("-", " ");
            str_return = str_return.Replace("'", "_"); // rendre conforme a l'utilisation possible de ' dans les requetes sql
            str_return = str_return.Replace("\"", " "); // rendre conforme a l'utilisation possible de \" dans les requetes sql
            // Removing blanks last also removes the spaces that came from hyphens.
            str_return = removeBlank ? str_return.Replace(" ", "") : str_return; // rendre conforme à l'utilisation dans les fichiers
            return str_return;
        }

        /// <summary>
        /// on verifie si la chaine ne comporte que des lettre ou des chiffres et on ignore les caractere accentues
        /// </summary>
        static public bool isAlphaNumeric(this string strToCheck)
        {
            // Allows ASCII letters, digits, whitespace and commas only; the `*` makes an empty
            // string match, while accented letters fail.
            Regex objAlphaNumericPattern = new Regex("^[a-zA-Z0-9\\s,]*$");
            return objAlphaNumericPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// on verifie si dans la chaine on comporte au moins une lettre
        /// </summary>
        static public bool isOneLetter(this string strToCheck)
        {
            // True when at least one ASCII letter appears anywhere; "é1" is false.
            Regex objAlphaNumericPattern = new Regex("[a-zA-Z]");
            return objAlphaNumericPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// on vérifie que la chaine de character en est bien une
        /// </summary>
        static public bool isInteger(this string strToCheck)
        {
            // Uses `int.TryParse` with the current culture, so " -12 " is true while "12.0",
            // values beyond the int range and null are false.
            int num;
            return int.TryParse(strToCheck, out num);
        }

        /// <summary>
        /// Supprime tout les caractères non alphanumériques dans une chaine de caractère
        /// </summary>
        static public string RemoveNoAlphaNumeric(this string strIn, bool removeArobase = true, bool removeMoins = true, bool removePoint = true)
        {
            // `{0}` is filled with the characters to keep besides word characters and the space,
            // giving e.g. `[^\w\@ ]` when `@` is kept.
            string result = @"[^\w{0} ]";
            string removeOptional = "";
            if(!removeArobase) { removeOptional += @"\@"; }
            if(!removeMoins) { removeOptional += @"\-"; }
            // Inside a character class `.` is a literal dot, so kept dots need no escaping.
            if(!removePoint) { removeOptional += "."; }

            // With all flags true the pattern is `[^\w ]`, which removes everything except
            // letters, digits, underscore and the plain space (tabs are removed too).
            result = string.Format(result, removeOptional);
            try
            {
                // Null input makes Regex.Replace throw; the catch below turns that into an empty
                // string.
                return System.Text.RegularExpressions.Regex.Replace(strIn, result, "");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// traiter les login qui etaient dans le systeme precedant
        /// </summary>
        static public string LoginConstruct(this string str, string SecondKey, List<string> loginExistant)
        {
            // Produces a lowercase login from a name plus the first letter of `SecondKey`, made
            // unique against `loginExistant`; `SecondKey` must not be empty. Example: "Van den
            // Berg" with "Marc" gives VandenBerg, then VDBERG, then "vdbergm".
            string retour = ReplaceAccent(str, true);
            // VANDEN is shortened before VAN so it becomes "VD"; in the other order it would end
            // as "VDN". These replacements apply anywhere in the name, not just at its start.
            retour = retour.ToUpper().Replace("VANDEN", "VD");
            retour = retour.ToUpper().Replace("VAN", "V");
            retour = retour.ToUpper().Replace("DE", "D");
            // Names over 10 characters are cut to 10 before the initial is added, giving at most
            // 11 characters.
            if (retour.Length > 10)
                retour = retour.Substring(0, 10) + SecondKey.Substring(0, 1);
            else
                retour = retour + SecondKey.Substring(0, 1).ToLower();
            // Existing logins are compared case-insensitively.
            string loginTmp = loginExistant.SingleOrDefault(p => p.ToUpper() == retour.ToUpper());
            if (loginTmp != null)
            {
                // On a clash the first free numeric suffix is used: with "vdbergm" and "vdbergm1"
                // taken, the result is "vdbergm2".
                int n = 1;
                while (loginExistant.Count(p => p.ToUpper() == string.Format("{0}{1}", retour.ToUpper(), n)) > 0)
                    n++;
                retour = string.Format("{0}{1}", retour.ToUpper(), n);
            }
            return retour.ToLower();
        }

        /// <summary>
        /// Replaces each "&lt;[key]&gt;" token with its dictionary value; a value that itself
        /// contains a token may be expanded by a key processed later in dictionary order.
        /// </summary>
        static public string ReplaceConstantInModel(this string str, Dictionary<string, dynamic> dictioValues, bool replace_CrLf_Br = false)
        {
            #region depuis Transforme_DictioString_Value_In_Model
            string retour = str;
            foreach (KeyValuePair<string, dynamic> items in dictioValues)
            {
                // Dates use the short date pattern of the current culture.
                if (items.Value is DateTime)
                {
                    retour = retour.Replace(string.Format("<[{0}]>", items.Key), string.Format("{0}", ((DateTime)items.Value).ToShortDateString()));
                }
                else
                {
                    // Null values erase their token instead of leaving it in place.
                    string var = string.Format("{0}", items.Value == null ? "" : items.Value);
                    if (replace_CrLf_Br)
                    {
                        // Line breaks become "<br/>" for HTML output when requested.
                        var = var.Replace(System.Environment.NewLine, "<br/>");
                    }
                    retour = retour.Replace(string.Format("<[{0}]>", items.Key), var);
                }
            }
            return retour;
            #endregion
        }

        /// <summary>
        /// Computes one integer from three strings: each string, uppercased, gives a running
        /// product of per-character factors, and the three results are XORed. Empty inputs give 1
        /// each, so three empty strings give 1.
        /// </summary>
        static public int EVNELIN_Checksum(this string str1, string str2, string str3)
        {
            #region Depuis Transforme_Chaine_MISstd_To_EVNELIN

            // Uppercasing makes the result case-insensitive.
            string str = str1.ToUpper();
            string str_PposTmp = str2.ToUpper();
            string str_AcpteRecu = str3.ToUpper();
            int int_Verif = 1;
            string str_Zoom = "HAUT";
            int int_CheckSum;
            // Example: "AB" gives 65%27 = 11, then 11 * 12 = 132.
            for (int n = 0; n < str.Length; n++)
            {
                // The cast keeps only the low byte of each UTF-16 unit, so characters above 255
                // wrap around.
                int_CheckSum = (byte)str[n];
                int_CheckSum %= 27;
                // A zero factor is replaced (11 here, 13 and 17 in the other loops), so the value
                // is never multiplied by zero or divided by zero.
                if (int_CheckSum == 0) int_CheckSum = 11;
                // Direction switches to dividing above 10,000,000 and back to multiplying below
                // 100; between those bounds the current direction is kept.
                if (int_Verif > 10000000)
                    str_Zoom = "BAS";
                else if (int_Verif < 100)
                {
                    str_Zoom = "HAUT";
                }
                if (str_Zoom == "HAUT")
                {
                    // Multiplication only happens at or below 10,000,000 and factors are at most
                    // 26, so the product stays under 260,000,000 and fits in an int.
                    int_Verif *= int_CheckSum;
                }
                else if (str_Zoom == "BAS")
                {
                    // The quotient is computed in double and converted back through Arrondi.
                    int_Verif = ((double)int_Verif / int_CheckSum).Arrondi();
                }
            }
            // Second and third loops repeat the same scheme on the other two strings, differing
            // only in the substitute for a zero factor.
            int int_Verif1 = 1;
            str_Zoom = "HAUT";
            for (int n = 0; n < str_PposTmp.Length; n++)
            {
                int_CheckSum = (byte)str_PposTmp[n];
                int_CheckSum %= 27;
                if (int_CheckSum == 0) int_CheckSum = 13;
                if (int_Verif1 > 10000000)
                    str_Zoom = "BAS";
                else if (int_Verif1 < 100)
                {
                    str_Zoom = "HAUT";
                }
                if (str_Zoom == "HAUT")
                {
                    int_Verif1 *= int_CheckSum;
                }
                else if (str_Zoom == "BAS")
                {
                    int_Verif1 = ((double)int_Verif1 / int_CheckSum).Arrondi();
                }
            }
            int int_Verif2 = 1;
            str_Zoom = "HAUT";
            for (int n = 0; n < str_AcpteRecu.Length; n++)
            {
                int_CheckSum = (byte)str_AcpteRecu[n];
                int_CheckSum %= 27;
                if (int_CheckSum == 0) int_CheckSum = 17;
                if (int_Verif2 > 10000000)
                    str_Zoom = "BAS";
                else if (int_Verif2 < 100)
                {
                    str_Zoom = "HAUT";
                }
                if (str_Zoom == "HAUT")
                {
                    int_Verif2 *= int_CheckSum;
                }
                else if (str_Zoom == "BAS")
                {
                    int_Verif2 = ((double)int_Verif2 / int_CheckSum).Arrondi();
                }
            }
            // XOR combines the three running values into the checksum.
            return int_Verif1 ^ int_Verif ^ int_Verif2;
            #endregion
        }

        /// <summary>
        /// True when DateTime.Parse accepts the text under the current culture; null or any parse
        /// failure gives false.
        /// </summary>
        static public bool IsDate(this string str1)
        {
            #region Depuis Transforme_Chaine_MISstd_To_EVNELIN
            bool bisdate = false;
            try
            {
                DateTime.Parse(str1);
                bisdate = true;
            }
            catch (Exception)
            {
                bisdate = false;
            }
            return bisdate;

            #endregion
        }

        /// <summary>
        /// Convertit la chaine en base64
        /// </summary>
        static public string ToBase64(this string str)
        {
            #region Depuis Class_Compta_Outil
            // UTF-8 bytes are encoded, so `FromBase64` restores the exact text.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(bytes, 0, bytes.Length);
            #endregion
        }

        /// <summary>
        /// Conversion d'une cahine encodée en base 64
        /// </summary>
        static public string FromBase64(this string str)
        {
            #region Depuis Class_Compta_Outil
            // Input that is not valid Base64 throws FormatException here.
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(str));
            #endregion
        }

        /// <summary>
        /// Convertit la chaine en Hexadécimale
        /// </summary>
        static public string StringToHex(this string asciiString)
        {
            #region Depuis Class_Compta_Outil
            // Each char becomes its UTF-16 code in lowercase hex, at least two digits: "AB" gives
            // "4142".
            string hex = "";
            foreach (char i in asciiString)
            {
                // Codes above 0xFF produce more than two digits, so only text with codes up to
                // 0xFF converts back through `HexToString`.
                hex += string.Format("{0:x2}", (int)i);
            }
            return hex;
            #endregion
        }

        /// <summary>
        /// Conversion d'une chaine encodée en HEXA
        /// </summary>
        static public string HexToString(this string HexValue)
        {
            #region Depuis Class_Compta_Outil
            // Reads two hex digits per character, so the input length must be even: "4142" gives
            // "AB".
            string StrValue = "";
            while (HexValue.Length > 0)
            {
                // Each pair is parsed in base 16 and turned into the char with that code.
                StrValue += System.Convert.ToChar(System.Convert.ToUInt32(HexValue.Substring(0, 2), 16)).ToString();
                HexValue = HexValue.Substring(2, HexValue.Length - 2);
            }
            return StrValue;
            #endregion
        }

        /// <summary>
        /// vérifie que la chaine de character peut etre une adresse mail
        /// </summary>
        static public bool IsMail(this string str)
        {
            #region depuis Recup_CdeMess.cs
            try
            {
                MailAddress m = new MailAddress(str);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Returns the text after the last dot: "archive.tar.gz" gives "gz", "file." gives an empty
        /// string, and no dot also gives an empty string.
        /// </summary>
        static public string ExtractFileExt(this string str)
        {
            int nextPos = str.IndexOf(".");
            int lastTestPos = -1;
            while (nextPos >= 0)
            {
                lastTestPos = nextPos;
                nextPos = str.IndexOf(".", lastTestPos + 1);
            }
            if (lastTestPos > -1)
            {
                return str.Substring(lastTestPos + 1);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns everything before the last dot, directory included: "C:\x\report.pdf" gives
        /// "C:\x\report"; text without a dot is returned whole.
        /// </summary>
        static public string ExtractFileName(this string str)
        {
            int nextPos = str.IndexOf(".");
            int lastTestPos = -1;
            while (nextPos >= 0)
            {
                lastTestPos = nextPos;
                nextPos = str.IndexOf(".", lastTestPos + 1);
            }
            if (lastTestPos > -1)
            {
                return str.Left(lastTestPos);
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Moves file `str` to `destFileName`, which is rebuilt as name plus extension. On a name
        /// clash it either picks the first free "name(n).ext" or overwrites the existing file. The
        /// original source path is returned, not the new one.
        /// </summary>
        static public string RenameFile(this string str, string destFileName, bool VersionUp = true)
        {
            string ext = destFileName.ExtractFileExt();
            // The destination path is recombined from `ExtractFileName` and `ExtractFileExt`.
            if (!File.Exists($@"{destFileName.ExtractFileName()}.{ext}"))
            {
                File.Move(str, $@"{destFileName.ExtractFileName()}.{ext}");
            }
            else
            {
                if (VersionUp)
                {
                    int n = 1;
                    // Numbering starts at 1: with rep.csv and rep(1).csv present the file moves to
                    // rep(2).csv; the move is skipped when the source file no longer exists.
                    while (File.Exists($@"{destFileName.ExtractFileName()}({n}).{ext}")) { n++; }
                    if (File.Exists(str))
                    {
                        File.Move(str, $@"{destFileName.ExtractFileName()}({n}).{ext}");
                    }
                }
                else
                {
                    // Without versioning the existing destination is deleted first, because
                    // File.Move will not overwrite.
                    File.Delete($@"{destFileName.ExtractFileName()}.{ext}");
                    File.Move(str, $@"{destFileName.ExtractFileName()}.{ext}");
                }
            }
            // Returns the source path as given, even though the file has moved.
            return str;
        }

        /// <summary>
        /// Adds or removes a single trailing backslash on a folder path; null or empty input is
        /// returned unchanged.
        /// </summary>
        static public string Check_End_Directory(this string dirIn, bool NeedSlash = true)
        {
            string dirOut = dirIn;
            if (!string.IsNullOrEmpty(dirIn))
            {
                if (NeedSlash)
                {
                    // The test runs on trimmed text, but with `NeedSlash` true the slash is added
                    // to the untrimmed original, so surrounding spaces are kept.
                    if (dirIn.Trim().Right(1) == @"\")
                    {
                        ;
                    }
                    else
                    {
                        dirOut = dirIn + @"\";
                    }
                }
                else
                {
                    if (dirIn.Trim().Right(1) == @"\")
                    {
                        // Only one trailing backslash is removed, and the result is the trimmed
                        // text.
                        dirOut = dirIn.Trim().Left(dirIn.Trim().Length - 1);
                    }
                    else
                    {
                        ;
                    }
                }
            }
            return dirOut;
        }

        /// <summary>
        /// Suppression des caractères illégaux pour le l'encodage html/js
        /// </summary>
        static public string Replace_Illegal_CarHtml(this string str)
        {
            // The ampersand is escaped first; otherwise the "&" of the entities produced below
            // would be escaped again.
            string retour = str.Replace("&", "&amp;");
            retour = retour.Replace("'", "&#039;");
            retour = retour.Replace("\"", "&quot;");
            retour = retour.Replace("<", "&lt;");
            retour = retour.Replace(">", "&gt;");
            return retour;
        }

        /// <summary>
        /// Supprimer les 2 blanc ou plus consecutif
        /// </summary>
        static public string RestrictOneBlank(this string str)
        {
            // Trims, then collapses each run of spaces to one: "  a   b " gives "a b"; tabs are
            // not touched.
            str = str.Trim();
            string retour = string.Empty;
            bool lastIsBlank = false;
            foreach (char carTemp in str)
            {
                // A space directly after another space is dropped; `lastIsBlank` carries that
                // state from one character to the next.
                if (carTemp == ' ' && lastIsBlank)
                {
                    lastIsBlank = true;
                }
                else
                {
                    retour += $@"{carTemp}";
                    if (carTemp == ' ')
                    {
                        lastIsBlank = true;
                    }
                    else
                    {
                        lastIsBlank = false;
                    }
                }
            }
            return retour;
        }

        /// <summary>
        /// Remplacer un champ par un champ aliasé
        /// </summary>
        /// <param name="str">Chaine source</param>
        /// <param name="FieldName">Nom du champ</param>
        /// <param name="Alias">Alias du champ</param>
        static public string ReplaceFieldAlias(this string str, string FieldName, string Alias)
        {
            // Collapsing spaces first lets "Nom   as  [N]" match the single-spaced pattern.
            str = str.RestrictOneBlank();
            string strToRep = string.Format("{0} as [{1}]", FieldName, Alias);
            // The escaped literal is matched case-insensitively, so "NOM AS [n]" also matches. The
            // match evaluator inserts `FieldName` literally, so a "$" in it is never read as a
            // group reference. Example: "SELECT Nom as [N], Age" with Nom and N gives "SELECT Nom,
            // Age".
            str = Regex.Replace(str, Regex.Escape(strToRep), m => FieldName, RegexOptions.IgnoreCase);
            strToRep = string.Format("{0} as {1}", FieldName, Alias);
            str = Regex.Replace(str, Regex.Escape(strToRep), m => FieldName, RegexOptions.IgnoreCase);
            return str;
        }

        /// <summary>
        /// Builds a unique temporary file name from a new GUID without creating the file; the
        /// receiver is not used. Example: "C:\tmp", "csv", "exp_" gives "C:\tmp\exp_" + GUID +
        /// ".csv".
        /// </summary>
        static public string GetTempFile(this string str, string tempDirectory = "", string extension = "tmp", string prefix = "")
        {
            try
            {
                Guid newGuid = Guid.NewGuid();
                if (string.IsNullOrEmpty(tempDirectory))
                {
                    // With no folder given, the process's current directory is used.
                    tempDirectory = Directory.GetCurrentDirectory();
                }
                if (!string.IsNullOrEmpty(tempDirectory))
                {
                    if (tempDirectory.Right(1) != @"\")
                    {
                        tempDirectory += @"\";
                    }
                }
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = "";
                }
                // Default GUID formatting gives 36 characters with hyphens between the prefix and
                // the extension.
                return string.Format("{0}{1}{2}.{3}", tempDirectory, prefix, newGuid.ToString(), extension);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
