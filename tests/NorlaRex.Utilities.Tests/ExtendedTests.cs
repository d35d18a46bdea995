/*
 * Unit tests for the string, date, path and file extension methods of the utilities library, plus
 * its INI lookups. Most tests call an extension method directly and compare the result with a
 * fixed expectation. The INI and settings tests depend on configuration files supplied with the
 * test project. The web session test starts a separate ASP.NET application domain: WebHost
 * forwards a query string to SessionHandler, which copies it into the session and writes the text
 * after ASP constant replacement.
 */
using NorlaRex.Utilities.Extended;
using NorlaRex.Utilities.IniMngr;
using NorlaRex.Utilities.InterfaceDef;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit;

namespace NorlaRex.Utilities.Tests
{
    public class ExtendedTests
    {
        [Fact]
        public void E1_DatabaseValues()
        {
            Assert.Equal(DBNull.Value, "".AssignCheckDBNull());
            Assert.Equal("x", "x".AssignCheckDBNull());
            Assert.Equal(true, true.AssignCheckDBNull());
            Assert.Equal(DBNull.Value, ((DateTime?)null).AssignCheckDBNull());
            Assert.False(BoolEx.ToBool(DBNull.Value));
            Assert.True(BoolEx.ToBool(true));
            Assert.Null(DateTimeEx.ToNullableDateTime(DBNull.Value));
            Assert.Equal(new DateTime(2024, 1, 31), DateTimeEx.ToNullableDateTime(new DateTime(2024, 1, 31)));
            Assert.Equal("", StringEx.o(DBNull.Value));
            Assert.Equal("5", StringEx.o(5));
        }

        [Fact]
        public void E2_CommercialRounding()
        {
            Assert.Equal(2, 2.5.Arrondi());
            Assert.Equal(4, 3.5.Arrondi());
            Assert.Equal(3, 2.6.Arrondi());
            Assert.Equal(-3, (-2.7).Arrondi());
        }

        [Fact]
        public void E3_PathPieces()
        {
            string path = "", filter = "";
            @"C:\dir\file.txt".DecompPathFilter(ref path, ref filter);
            Assert.Equal(@"C:\dir\", path);
            Assert.Equal("file.txt", filter);
            "".DecompPathFilter(ref path, ref filter);
            Assert.Equal("*.*", filter);
            Assert.Equal("b", @"C:\a\b".GetChildDirectory());
            Assert.Equal(@"C:\a\", @"C:\a\b".GetDirectory());
            Assert.Equal("file.txt", "file.txt".GetChildDirectory());
            Assert.Equal("", "file.txt".GetDirectory());
            Assert.Equal(@"C:\a\", @"C:\a".Check_End_Directory());
            Assert.Equal(@"C:\a", @"C:\a\".Check_End_Directory(false));
            Assert.Equal("txt", "a.b.txt".ExtractFileExt());
            Assert.Equal("a.b", "a.b.txt".ExtractFileName());
            Assert.Equal("", "noext".ExtractFileExt());
        }

        [Fact]
        public void E4_RenameFile_AddsVersionWhenTaken()
        {
            // A fresh GUID-named folder keeps repeated runs from finding files left over from
            // earlier runs.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string first = Path.Combine(dir, "a.txt"), second = Path.Combine(dir, "b.txt"), dest = Path.Combine(dir, "c.txt");
            File.WriteAllText(first, "1");
            File.WriteAllText(second, "2");
            first.RenameFile(dest);
            // The destination is already taken by the first rename, so the second file lands under
            // a numbered name, c(1).txt, and c.txt keeps "1".
            second.RenameFile(dest);
            Assert.Equal("1", File.ReadAllText(dest));
            Assert.Equal("2", File.ReadAllText(Path.Combine(dir, "c(1).txt")));
            File.WriteAllText(first, "3");
            // Passing false overwrites the existing destination instead of adding a number, so
            // c.txt now holds "3".
            first.RenameFile(dest, false);
            Assert.Equal("3", File.ReadAllText(dest));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void E5_TempFileName()
        {
            string name = "".GetTempFile(@"C:\tmp", "csv", "exp_");
            Assert.StartsWith(@"C:\tmp\exp_", name);
            Assert.EndsWith(".csv", name);
            // The prefix @"C:\tmp\exp_" is 11 characters long, so the 36-character GUID starts at
            // index 11, right before ".csv".
            Assert.True(Guid.TryParse(name.Substring(11, 36), out Guid _));
            // Two calls with the same arguments must give different names, because a new GUID is
            // taken each time.
            Assert.NotEqual(name, "".GetTempFile(@"C:\tmp", "csv", "exp_"));
        }

        [Fact]
        public void E6_CuttingAndSplitting()
        {
            Assert.Equal("ab", "abcd".Left(2));
            Assert.Equal("cd", "abcd".Right(2));
            Assert.Equal("", "abcd".Left(0));
            Assert.Equal("abc", "[abc]".SuppressExternString("[", "]"));
            Assert.Equal("abc]", "[abc]".SuppressExternString("[", "]", EFirstLast.First));
            // Empty items between consecutive separators are kept by default; passing false drops
            // them.
            Assert.Equal(new List<string> { "a", "", "b" }, "a;;b".SplitMulti(";"));
            Assert.Equal(new List<string> { "a", "b" }, "a;;b".SplitMulti(";", false));
            // A trailing separator yields a trailing empty entry, so "a||b||" gives three items.
            Assert.Equal(new[] { "a", "b", "" }, "a||b||".SplitMultiToTable("||"));
            // New slots are null while existing items keep their positions.
            Assert.Equal(new[] { "a", null, null }, new[] { "a" }.ReDimPreserve(3));
            Assert.Equal("a b", "  a    b ".RestrictOneBlank());
            Assert.Equal("a_b_c", " a b c ".ReplaceBlank("_"));
        }

        [Fact]
        public void E7_ConstantTokens()
        {
            Assert.Equal("NAME", "<[NAME]>".ConstanteName());
            Assert.Equal("NAME", " <[NAME]> ".GetConstanteName());
            // Both the raw token and its HTML-encoded form are replaced.
            Assert.Equal("1 and 1", "<[X]> and &lt;[X]&gt;".Remplace("X", "1"));
            var values = new Dictionary<string, dynamic> { { "NOM", "a" + Environment.NewLine + "b" }, { "DATE", new DateTime(2024, 1, 31) }, { "VIDE", null } };
            // With true, new lines become <br/>, dates use the short date format and a null value
            // becomes an empty string.
            Assert.Equal("a<br/>b/" + new DateTime(2024, 1, 31).ToShortDateString() + "/",
                "<[NOM]>/<[DATE]>/<[VIDE]>".ReplaceConstantInModel(values, true));
        }

        [Fact]
        public void E8_DateConstants()
        {
            DateTime now = DateTime.Now;
            // The expectation is built from the same clock as the replacement: NOWDATESQL gives
            // yyyy-MM-dd, NOWYEAR-1 gives the previous year with four digits and NOWMOIS gives the
            // month with two digits.
            Assert.Equal($"{now:yyyy-MM-dd} {now.Year - 1:0000} {now.Month:00}",
                "<[NOWDATESQL]> <[NOWYEAR-1]> <[NOWMOIS]>".ReplaceSpecialConstant());
        }

        [Fact]
        public void E9_MemberOfSettingsList()
        {
            // "B2" is in the configured list, but "B" is not, so items must match whole and not by
            // prefix.
            Assert.True("B2".IsInAbrakadabra());
            Assert.False("B".IsInAbrakadabra());
            // With separator "|" and key "MissingKey" the lookup finds no list, so no item is a
            // member.
            Assert.False("B2".IsInAbrakadabra("|", "MissingKey"));
        }

        [Fact]
        public void E10_NextAutoNum()
        {
            // The trailing number is incremented and keeps its zero-padded width, so 0099 becomes
            // 0100; an empty input gives "NA".
            Assert.Equal("FA0100", "FA0099".NextAutoNum());
            Assert.Equal("A-6", "A-5".NextAutoNum());
            Assert.Equal("NA", "".NextAutoNum());
        }

        [Fact]
        public void E11_ExtractDataSource()
        {
            // Spaces and quotes around the value are stripped, and the value ends at the next ';';
            // with no Data Source entry the result is empty.
            Assert.Equal(@"c:\db.mdb", "Provider=Jet;Data Source= \"c:\\db.mdb\" ;User=y".ExtractDataSource());
            Assert.Equal("x.db", "Data Source=x.db".ExtractDataSource());
            Assert.Equal("", "Provider=Jet".ExtractDataSource());
        }

        [Fact]
        public void E12_IniValues()
        {
            // A "section,key" pair after the GCINI marker reads that INI value; a single name such
            // as DOSSIER reads a value without giving a section.
            Assert.Equal("Data Source=d10.db", "<[GCINI]>database,cnc".Transforme_Cnc_Ini());
            Assert.Equal("DEMO", "<[GCINI]>DOSSIER".Transforme_Cnc_Ini());
            Assert.Equal("customer", "Client".Transforme_Mapping());
            // A known MAPPING token is replaced, while an unknown one is left unchanged in the
            // output.
            Assert.Equal("x Customer <[MAPPING,Nope]>", "x <[MAPPING,Client]> <[MAPPING,Nope]>".ReplaceWithIni("GREENCONFIG"));
        }

        [Fact]
        public void E12_IniErrorPaths()
        {
            // A missing key or a missing section both return false and set the out value to an
            // empty string, not null.
            Assert.False(IniDataAccess.Instance.GetValue("GREENCONFIG", "DATABASE", "NOPE", out string value));
            Assert.Equal("", value);
            Assert.False(IniDataAccess.Instance.GetValue("NOSUCHKEY", "DATABASE", "CNC", out value));
            Assert.Equal("", value);
            Assert.Equal("", "<[GCINI]>NOSECTION,CNC".Transforme_Cnc_Ini());
            // Text without the GCINI marker is returned unchanged.
            Assert.Equal("no marker", "no marker".Transforme_Cnc_Ini());
        }

        [Fact]
        public void E13_MisConstants()
        {
            // CODESOC becomes "001", and an unknown token stays in place.
            Assert.Equal("001-<[UNKNOWN]>", "<[CODESOC]>-<[UNKNOWN]>".Transforme_Mis_Constant());
        }

        [Fact]
        public void E14_ApplicationType()
        {
            // Outside a web host the application type is WINFORM, and ASP constants are left
            // unchanged.
            Assert.Equal(ETypeOfApplication.WINFORM, "".GetTypeOfApplication());
            Assert.Equal("<[GSUSER]>", "<[GSUSER]>".ReplaceASPConstante());
        }

        [Fact]
        public void E14_WebSessionConstants()
        {
            string web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web");
            Directory.CreateDirectory(Path.Combine(web, "bin"));
            // The ASP.NET host loads code from the bin folder under its physical path, so the test
            // assembly and the library assembly are copied there.
            foreach (Type type in new[] { typeof(WebHost), typeof(StringEx) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(web, "bin", Path.GetFileName(type.Assembly.Location)), true);
            }
            // The host lives in a new application domain, and WebHost derives from
            // MarshalByRefObject so Get can be called across it.
            var host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", web);
            // CODE_TIERS has no query value of its own, yet it yields C42, the same as CODEFOCUS.
            Assert.Equal("bob/SOC1/CLI/C42/C42", host.Get("Login=bob&Dossier=SOC1&TypeFocus=CLI&CodeFocus=C42"));
        }

        [Fact]
        public void E15_TextCleaning()
        {
            // Accents and the apostrophe are removed; passing true keeps or produces upper case.
            Assert.Equal("ete a lecole", "été à l'école".ReplaceAccent());
            Assert.Equal("ELEVE", "ÉLÈVE".ReplaceAccent(true));
            // With these flags '@' and '.' are kept; the defaults drop them as well as '!'.
            Assert.Equal("a@b.c", "a@b.c!".RemoveNoAlphaNumeric(false, true, false));
            Assert.Equal("abc", "a@b.c!".RemoveNoAlphaNumeric());
            // Each of <, >, ', & and " is replaced by its HTML entity.
            Assert.Equal("&lt;a href=&#039;x&#039;&gt;&amp;&quot;", "<a href='x'>&\"".Replace_Illegal_CarHtml());
            // The alias clause is removed together with its surrounding spaces, leaving a single
            // blank before FROM.
            Assert.Equal("SELECT Nom FROM T", "SELECT Nom  as  [Name] FROM T".ReplaceFieldAlias("Nom", "Name"));
        }

        [Fact]
        public void E16_Checks()
        {
            // Spaces and commas count as allowed, while an accented letter does not.
            Assert.True("abc 12,3".isAlphaNumeric());
            Assert.False("é".isAlphaNumeric());
            Assert.True("12a".isOneLetter());
            Assert.False("123".isOneLetter());
            Assert.True("12".isInteger());
            Assert.False("1.2".isInteger());
            Assert.True("2024-01-31".IsDate());
            Assert.False("nope".IsDate());
            Assert.True("a@b.com".IsMail());
            Assert.False("not a mail".IsMail());
        }

        [Fact]
        public void E17_LoginConstruct()
        {
            Assert.Equal("vdammej", "Van Damme".LoginConstruct("Jean", new List<string>()));
            // Taken logins are compared without regard to case, and the numeric suffix moves past
            // "vdammej1" to 2.
            Assert.Equal("vdammej2", "Van Damme".LoginConstruct("Jean", new List<string> { "VDAMMEJ", "vdammej1" }));
            // For a long name the result is eleven characters long.
            Assert.Equal("abcdfghijkk", "Abcdefghijklm".LoginConstruct("Kim", new List<string>()));
        }

        [Fact]
        public void E18_EvnelinChecksum()
        {
            Assert.Equal(12 ^ 11 ^ 13, "a".EVNELIN_Checksum("b", "c"));
            Assert.Equal(11 ^ 13 ^ 17, "Q".EVNELIN_Checksum("Q", "Q"));
            Assert.Equal(1 ^ 1 ^ 1, "".EVNELIN_Checksum("", ""));
        }

        [Fact]
        public void E19_Base64AndHex()
        {
            Assert.Equal("aMOpbGxv", "héllo".ToBase64());
            Assert.Equal("héllo", "aMOpbGxv".FromBase64());
            // Each character becomes two hexadecimal digits, and HexToString reverses this.
            Assert.Equal("4142", "AB".StringToHex());
            Assert.Equal("AB", "4142".HexToString());
        }
    }

    /// <summary>
    /// ASP.NET application hosted in its own domain, whose web.config sets typeOfApplication to WEB.
    /// </summary>
    public class WebHost : MarshalByRefObject
    {
        /// <summary>
        /// The request writes its output into the StringWriter, so the returned text is the
        /// handler's response.
        /// </summary>
        public string Get(string query)
        {
            var writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("session.ashx", query, writer));
            return writer.ToString();
        }
    }

    /// <summary>
    /// Fills the session from the query, then answers the text with its ASP constants replaced.
    /// </summary>
    public class SessionHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Each request gets a new handler instance.
        /// </summary>
        public bool IsReusable => false;

        /// <summary>
        /// Implementing IRequiresSessionState makes context.Session available here.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The session must be filled before the replacement, because ReplaceASPConstante reads
            // these values from it.
            foreach (string key in context.Request.QueryString)
            {
                context.Session[key] = context.Request.QueryString[key];
            }
            context.Response.Write("<[GSUSER]>/<[CODESOC]>/<[TYPEFOCUS]>/<[CODEFOCUS]>/<[CODE_TIERS]>".ReplaceASPConstante());
        }
    }
}
