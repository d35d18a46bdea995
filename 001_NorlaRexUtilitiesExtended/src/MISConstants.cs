#region Using

using System.Configuration;
using System.Text.RegularExpressions;

#endregion Using

namespace NorlaRex.Utilities.Extended
{
    /// <summary>
    /// Constantes MIS lues dans les appSettings
    /// </summary>
    public class MISConstants
    {

        #region Propriétés

        static private readonly MISConstants _Inst = new MISConstants();

        /// <summary>
        /// Instance unique partagée
        /// </summary>
        static public MISConstants Inst
        {
            get { return _Inst; }
        }

        #endregion Propriétés

        #region Méthodes

        /// <summary>
        /// Remplace chaque constante &lt;[NOM]&gt; par la valeur de la clef prefix + NOM des appSettings
        /// </summary>
        /// <param name="str">Chaine source</param>
        /// <param name="prefix">Préfixe des clefs dans les appSettings</param>
        /// <returns>La chaine dont les constantes connues sont remplacées ; les autres restent</returns>
        public string ReplaceConstant(string str, string prefix)
        {
            return Regex.Replace(str, @"<\[([^\]]+)\]>", m => ConfigurationManager.AppSettings[prefix + m.Groups[1].Value] ?? m.Value);
        }

        #endregion Méthodes

    }
}
