// Stand-in for ADO (ADODB) over SQLite: the enumerations, with the names that part 002 uses.
namespace ADODB
{
    /// <summary>
    /// Members count up from 0 in this stub, unlike ADO's fixed codes: adBigInt is 20 in ADO but 4
    /// here.
    /// </summary>
    public enum DataTypeEnum
    {
        adEmpty,
        adTinyInt,
        adSmallInt,
        adInteger,
        adBigInt,
        adUnsignedTinyInt,
        adUnsignedSmallInt,
        adUnsignedInt,
        adUnsignedBigInt,
        adSingle,
        adDouble,
        adCurrency,
        adDecimal,
        adNumeric,
        adBoolean,
        adError,
        adUserDefined,
        adVariant,
        adIDispatch,
        adIUnknown,
        adGUID,
        adDate,
        adDBDate,
        adDBTime,
        adDBTimeStamp,
        adBSTR,
        adChar,
        adVarChar,
        adLongVarChar,
        adWChar,
        adVarWChar,
        adLongVarWChar,
        adBinary,
        adVarBinary,
        adLongVarBinary,
        adChapter,
        adFileTime,
        adPropVariant,
        adVarNumeric,
        adArray
    }

    public enum LockTypeEnum
    {
        adLockReadOnly,
        adLockOptimistic
    }

    public enum CursorTypeEnum
    {
        adOpenStatic
    }

    public enum ObjectStateEnum
    {
        adStateClosed = 0,
        adStateOpen = 1
    }

    public enum ConnectOptionEnum
    {
        adConnectUnspecified = -1
    }

    public enum CommandTypeEnum
    {
        adCmdUnspecified = -1,
        adCmdText
    }

    public enum SchemaEnum
    {
        adSchemaTables,
        adSchemaColumns
    }

    public enum SearchDirectionEnum
    {
        adSearchForward
    }

    public enum AffectEnum
    {
        adAffectCurrent
    }
}
