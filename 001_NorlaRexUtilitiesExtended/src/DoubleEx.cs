#region Using


#endregion Using

namespace NorlaRex.Utilities.Extended
{
    /// <summary>
    /// Classe static pour les fonctions de double
    /// </summary>
    public static class DoubleEx
    {

        #region Méthodes

        /// <summary>
        /// Fonction pour l'arrondi commercial.
        /// </summary>
        /// <param name="dbl">Valeur à arrondir</param>
        /// <returns>La valeur arrondi</returns>
        public static int Arrondi(this double dbl)
        {
            if (dbl < 0)
                return -(-dbl).Arrondi();
            if (((int)dbl) % 2 == 0)
            {
                if (dbl - (int)dbl > 0.5)
                    return ((int)dbl) + 1;
                else
                    return (int)dbl;
            }
            else
            {
                if (dbl - (int)dbl >= 0.5)
                    return ((int)dbl) + 1;
                else
                    return (int)dbl;
            }
        }

        #endregion Méthodes

    }
}
