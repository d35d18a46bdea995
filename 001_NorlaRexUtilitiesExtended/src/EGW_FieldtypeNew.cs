/*
 * Lists the field type categories that the database classes derive from ADO types. The tests show
 * the lower-case egw members coming from CommonFieldDef and CommonRecord, and the upper-case
 * members coming from CommonTblDef.TransformADOTypeToEnum.
 */
namespace NorlaRex.Utilities.InterfaceDef
{
    /// <summary>
    /// Catégories de champs communes à tous les systèmes, déduites des types ADO
    /// </summary>
    public enum EGW_FieldtypeNew
    {
        #region Catégories de CommonData

        egwDate,
        egwString,
        egwInteger,
        egwMoney,
        egwDecimal,
        egwNumeric,
        egwBigInteger,
        egwBoolean,
        egwBinary,
        egwMemoText,
        egwUnknown,
        egwOther,

        #endregion Catégories de CommonData

        #region Catégories de CommonTblDef

        CHAP_AWAIT,
        TXT_CHAI,
        BIT_BIN,
        INT_ENT,
        DATE_TEMPS,
        DEC_FLOAT,
        DEC_FIXE,
        BLOB,
        MEMO,
        NONE_DEF

        #endregion Catégories de CommonTblDef
    }
}
