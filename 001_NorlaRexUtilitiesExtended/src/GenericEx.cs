/*
 * Declares an internal class whose generic method returns true for any arguments.
 */
namespace NorlaRex.Utilities.Extended
{
    class GenericEx
    {
        #region Méthodes

        public dynamic ConvertToDBField<T>(T FieldType, dynamic dyn)
        {
            return true;
        }

        #endregion Méthodes
    }
}
