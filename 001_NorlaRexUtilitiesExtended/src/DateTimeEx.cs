#region Using

using System;

#endregion Using

namespace NorlaRex.Utilities.Extended
{
    /// <summary>
    /// Classe static pour les fonctions de DateTime
    /// </summary>
    public static class DateTimeEx
    {

        #region Méthodes

        /// <summary>
        /// Extension permettant la préparation des objets Datetime pour insert dans la base
        /// </summary>
        /// <param name="data">Paramètre obligatoire pour l'extension</param>
        /// <returns>Valeur pour insert dans la base</returns>
        public static object AssignCheckDBNull(this DateTime? data)
        {
            if (string.IsNullOrEmpty(data.ToString()))
            {
                return DBNull.Value;
            }
            else
            {
                return data;
            }
        }

        /// <summary>
        /// Convertit un valeur en DateTime Nullable valide.
        /// </summary>
        /// <param name="dyn">Valeur à convertir</param>
        /// <returns>La valeur convertie</returns>
        public static DateTime? ToNullableDateTime(dynamic dyn)
        {
            if (DBNull.Value.Equals(dyn))
            {
                return null;
            }
            else
            {
                return (DateTime?)dyn;
            }
        }

        #endregion Méthodes

    }
}
