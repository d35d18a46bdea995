#region Using

using System;

#endregion Using

namespace NorlaRex.Utilities.Extended
{
    /// <summary>
    /// Classe static pour les fonctions de bool
    /// </summary>
    public static class BoolEx
    {

        #region Méthodes

        /// <summary>
        /// Méthode d'extensions pour préparer les booleans pour l'insert dans la base de donnée
        /// </summary>
        /// <param name="str">Paramètre nécessaire pour l'extension</param>
        /// <returns>La valeur pour insert dans la base</returns>
        public static object AssignCheckDBNull(this bool str)
        {
            return str;
        }

        /// <summary>
        /// Convertis un valeur en bool
        /// </summary>
        /// <param name="obj">Valeur à convertir</param>
        /// <returns>La valeur convertie</returns>
        public static bool ToBool(dynamic obj)
        {
            if (DBNull.Value.Equals(obj))
            {
                return false;
            }
            else
            {
                return (bool)obj;
            }
        }

        #endregion Méthodes

    }
}
