#region Using

using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;

#endregion Using

namespace NorlaRex.Utilities.IniMngr
{
    /// <summary>
    /// Lecture des fichiers INI dont le chemin est donné par une clef des appSettings
    /// </summary>
    public class IniDataAccess
    {

        #region Propriétés

        static private readonly IniDataAccess _Instance = new IniDataAccess();

        /// <summary>
        /// Instance unique partagée
        /// </summary>
        static public IniDataAccess Instance
        {
            get { return _Instance; }
        }

        #endregion Propriétés

        #region Méthodes

        /// <summary>
        /// Lit la valeur d'une clef dans une section du fichier INI
        /// </summary>
        /// <param name="fileKey">Clef des appSettings donnant le chemin du fichier INI (relatif au dossier de l'application)</param>
        /// <param name="section">Nom de la section</param>
        /// <param name="key">Nom de la clef</param>
        /// <param name="value">La valeur lue, "" si elle manque</param>
        /// <returns>Vrai si la valeur a été trouvée</returns>
        public bool GetValue(string fileKey, string section, string key, out string value)
        {
            value = "";
            string path = ConfigurationManager.AppSettings[fileKey];
            if (string.IsNullOrEmpty(path)) { return false; }
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(path)) { return false; }

            string currentSection = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string ligne = line.Trim();
                if (ligne.StartsWith(";")) { continue; }
                if (ligne.StartsWith("[") && ligne.EndsWith("]"))
                {
                    currentSection = ligne.Substring(1, ligne.Length - 2).Trim();
                    continue;
                }
                int pos = ligne.IndexOf("=");
                if (pos > 0 && section.Equals(currentSection, StringComparison.OrdinalIgnoreCase)
                    && key.Equals(ligne.Substring(0, pos).Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    value = ligne.Substring(pos + 1).Trim();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Remplace chaque &lt;[SECTION,CLEF]&gt; par sa valeur dans le fichier INI ; une valeur absente laisse la marque
        /// </summary>
        /// <param name="str">Chaine source</param>
        /// <param name="fileKey">Clef des appSettings donnant le chemin du fichier INI</param>
        public string ReplaceString(string str, string fileKey)
        {
            return Regex.Replace(str, @"<\[([^,\]]+),([^\]]+)\]>", m =>
            {
                string value;
                return GetValue(fileKey, m.Groups[1].Value, m.Groups[2].Value, out value) ? value : m.Value;
            });
        }

        #endregion Méthodes

    }
}
