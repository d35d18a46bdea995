/*
 * Describes table columns and record rows for the database layer. CommonFieldDef holds one
 * column's name, size, scale, position and a sample value; setting its ADO type through the
 * constructor also derives the application field category with its private mapping, so the two
 * type properties stay in step. CommonRecord stores a row as name-to-value pairs, can be
 * enumerated and printed, and carries two more mapping methods, one of which also returns a
 * delimiter and a placeholder string for each type. The mappings do not fully agree: currency maps
 * to egwMoney and floating or fixed-point types to egwDecimal in CommonFieldDef, but all of them
 * map to egwNumeric in CommonRecord.
 */
using NorlaRex.Utilities.InterfaceDef;
using ADODB;
using System.Collections;
using System;
using System.Collections.Generic;

// Ignore Spelling: Utilities Egw columnwidth Adodb adodb utils Struts array rowcount

namespace NorlaRex.Utilities.Database
{
    /// <summary>
    /// One column description, filled either field by field through the public setters or in one
    /// step by the five-argument constructor, which is the only path that sets the two type
    /// properties.
    /// </summary>
    public class CommonFieldDef
    {
        /// <summary>
        /// Set only as a side effect of the ADODataType setter, so it always matches the category
        /// of the last ADO type assigned.
        /// </summary>
        private EGW_FieldtypeNew _EGWFieldType;
        private DataTypeEnum _ADODataType;

        private string _Name;
        /// <summary>
        /// The Name of the Field.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Type of the EGW Field
        /// </summary>
        public EGW_FieldtypeNew EGWFieldType
        {
            get
            {
                return _EGWFieldType;
            }
            private set
            {
                _EGWFieldType = value;
            }
        }


        /// <summary>
        /// Type of the ado Field
        /// </summary>
        public DataTypeEnum ADODataType
        {
            get
            {
                return _ADODataType;
            }
            private set
            {
                // The category is derived before the raw type is stored; for adVarWChar the
                // category becomes egwString and then _ADODataType holds adVarWChar.
                EGWFieldType = TransformADOTypeToEnum(value);

                _ADODataType = value;
            }
        }
       
        private int _DefinedSize;
        /// <summary>
        /// The  DefinedSize of the Field.
        /// </summary>
        public int DefinedSize
        {
            get { return _DefinedSize; }
            set { _DefinedSize = value; }
        }

        private byte _NumericScale;
        /// <summary>
        /// The  NumericScale of the Field.
        /// </summary>
        public byte NumericScale
        {
            get { return _NumericScale; }
            set { _NumericScale = value; }
        }

        /// <summary>
        /// Neither constructor sets this, so it stays null until a caller assigns it.
        /// </summary>
        private object _FirstValue;
        /// <summary>
        /// A Sample of the First Value of the field used to define formating
        /// </summary>
        public object FirstValue
        {
            get { return _FirstValue; }
            set { _FirstValue = value; }
        }

        private Int32 _Index;
        public Int32 Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        /// <summary>
        /// Leaves ADODataType and EGWFieldType at their enum defaults, because their setters are
        /// private and only the other constructor assigns them; Name stays null until set.
        /// </summary>
        public CommonFieldDef()
        {
        }

        /// <summary>
        /// Arguments are stored without checks, so name may be null and definedSize or index may be
        /// negative.
        /// </summary>
        public CommonFieldDef(string name, DataTypeEnum aDODataType, Int32 definedSize, byte numericScale, Int32 index)
        {
            Name = name;
            // Goes through the private setter so EGWFieldType is filled too; assigning
            // _ADODataType directly would leave the category at its default.
            ADODataType = aDODataType;
            DefinedSize = definedSize ;
            NumericScale = numericScale;
            Index = index;
        }

        /// <summary>
        /// Simply transform the variable ADO enum into a common enum used by all systems
        /// </summary>
        private EGW_FieldtypeNew TransformADOTypeToEnum (DataTypeEnum aDOType )
        {//  Here we define all possible SQL Server data type
            // adInteger and the unsigned types up to 32 bits go to egwInteger, while the signed
            // adSmallInt and adTinyInt go to egwNumeric; floating and fixed-point types go to
            // egwDecimal and currency alone to egwMoney.
            switch (aDOType)
            {
                case DataTypeEnum.adDate:
                case DataTypeEnum.adDBDate:
                case DataTypeEnum.adDBTime:
                case DataTypeEnum.adDBTimeStamp:
                    {
                        return EGW_FieldtypeNew.egwDate;
                    }
                case DataTypeEnum.adBSTR:
                case DataTypeEnum.adChar:
                case DataTypeEnum.adVarChar:
                case DataTypeEnum.adVarWChar:
                case DataTypeEnum.adWChar:
                    {
                        return EGW_FieldtypeNew.egwString;
                    }
                case DataTypeEnum.adInteger:
                case DataTypeEnum.adUnsignedTinyInt:
                case DataTypeEnum.adUnsignedSmallInt:
                case DataTypeEnum.adUnsignedInt:
                    {
                        return EGW_FieldtypeNew.egwInteger;
                    }
                case DataTypeEnum.adCurrency:
                    {
                        return EGW_FieldtypeNew.egwMoney;
                    }
                case DataTypeEnum.adDecimal:
                case DataTypeEnum.adDouble:
                case DataTypeEnum.adNumeric:
                case DataTypeEnum.adSingle:
                    {
                        return EGW_FieldtypeNew.egwDecimal;
                    }
                case DataTypeEnum.adSmallInt:
                case DataTypeEnum.adTinyInt:
                    {
                        return EGW_FieldtypeNew.egwNumeric;
                    }
                case DataTypeEnum.adBigInt:
                case DataTypeEnum.adUnsignedBigInt:
                    {
                        return EGW_FieldtypeNew.egwBigInteger;
                    }
                case DataTypeEnum.adBoolean:
                    {
                        return EGW_FieldtypeNew.egwBoolean;
                    }
                case DataTypeEnum.adLongVarBinary:
                    {
                        return EGW_FieldtypeNew.egwBinary;
                    }
                case DataTypeEnum.adLongVarChar:
                case DataTypeEnum.adLongVarWChar:
                    {
                        return EGW_FieldtypeNew.egwMemoText;
                    }
                // GUIDs, fixed and variable binaries, variants, arrays and the other listed ADO
                // types with no matching category return egwUnknown, which is kept apart from the
                // egwOther fallback.
                case DataTypeEnum.adEmpty:
                case DataTypeEnum.adError:
                case DataTypeEnum.adFileTime:
                case DataTypeEnum.adGUID:
                case DataTypeEnum.adBinary:
                case DataTypeEnum.adVarBinary:
                case DataTypeEnum.adIDispatch:
                case DataTypeEnum.adIUnknown:
                case DataTypeEnum.adPropVariant:
                case DataTypeEnum.adUserDefined:
                case DataTypeEnum.adVariant:
                case DataTypeEnum.adChapter:
                case DataTypeEnum.adVarNumeric:
                case DataTypeEnum.adArray:
                    {
                        return EGW_FieldtypeNew.egwUnknown;
                    }
                // Any value not named above, including an integer cast to DataTypeEnum outside the
                // ADO list, ends here and returns egwOther.
                default:
                    return EGW_FieldtypeNew.egwOther;
            }
        }
    }

    /// <summary>
    /// Implements the non-generic IEnumerable, so foreach over a record yields object items that
    /// the caller casts back to KeyValuePair&lt;string, dynamic&gt;.
    /// </summary>
    public class CommonRecord : System.Collections.IEnumerable
    {
        /// <summary>
        /// A dictionary of a least one field key with a value attached
        /// </summary>
        public Dictionary<string, dynamic> Fields;


        /// <summary>
        /// Builds the text by repeated concatenation, starting with a newline and adding one line
        /// per field in dictionary enumeration order. For key Id with value 5 the line is Field :
        /// Id, padded so the key fills 40 characters, then Value : 5. A null value prints as empty
        /// text, and an empty record gives just the newline.
        /// </summary>
        public override string ToString()
        {
            string formatedString = "\n";

            foreach (KeyValuePair<string,dynamic> keyPair in Fields)
            {
                // The negative alignment left-justifies the key in 40 characters; a longer key is
                // not cut, so the Value column shifts right on that line.
                formatedString = formatedString + string.Format("Field : {0,-40}Value : {1}\n", keyPair.Key, keyPair.Value);
            }

            return formatedString;
        }

        public CommonRecord()
        {
            // Fields is a public field, so callers may replace it; Add, ToString and enumeration
            // all read it and need it non-null. Keys use the default string comparer, so Name and
            // name are separate fields.
            Fields = new Dictionary<string, dynamic> ();
        }

        /// <summary>
        /// Add a value to the Common Record. Note that if we get twice the same key name, an exception is thrown because this is not allowed
        /// </summary>
        public void Add (string fieldName, dynamic fieldValue)
        {
            try
            {
                // Dictionary.Add throws ArgumentException for a key already present and
                // ArgumentNullException for a null key, and in both cases the record is left
                // unchanged.
                Fields.Add(fieldName, fieldValue);
            }
            catch (Exception)
            {

                // Rethrows the same exception with its stack trace kept, so the caller sees the
                // dictionary error as it was raised.
                throw;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Iteration is deferred until the caller's loop runs; adding to Fields during that
            // loop makes the dictionary enumerator throw InvalidOperationException.
            foreach (KeyValuePair<string,dynamic> keyPair in Fields)
            {
                yield return keyPair;
            }
        }

        /// <summary>
        /// Same mapping as the CommonFieldDef version, except that currency, decimal, double,
        /// numeric and single all return egwNumeric here instead of egwMoney or egwDecimal; no
        /// member of this class calls it.
        /// </summary>
        public EGW_FieldtypeNew TransformADOTypeToEnum(DataTypeEnum aDOType)
        {//  Here we define all possible SQL Server data type
            switch (aDOType)
            {
                case DataTypeEnum.adDate:
                case DataTypeEnum.adDBDate:
                case DataTypeEnum.adDBTime:
                case DataTypeEnum.adDBTimeStamp:
                    {
                        return EGW_FieldtypeNew.egwDate;
                    }
                case DataTypeEnum.adBSTR:
                case DataTypeEnum.adChar:
                case DataTypeEnum.adVarChar:
                case DataTypeEnum.adVarWChar:
                case DataTypeEnum.adWChar:
                    {
                        return EGW_FieldtypeNew.egwString;
                    }
                case DataTypeEnum.adInteger:
                case DataTypeEnum.adUnsignedTinyInt:
                case DataTypeEnum.adUnsignedSmallInt:
                case DataTypeEnum.adUnsignedInt:
                    {
                        return EGW_FieldtypeNew.egwInteger;
                    }
                case DataTypeEnum.adCurrency:
                case DataTypeEnum.adDecimal:
                case DataTypeEnum.adDouble:
                case DataTypeEnum.adNumeric:
                case DataTypeEnum.adSingle:
                case DataTypeEnum.adSmallInt:
                case DataTypeEnum.adTinyInt:
                    {
                        return EGW_FieldtypeNew.egwNumeric;
                    }
                case DataTypeEnum.adBigInt:
                case DataTypeEnum.adUnsignedBigInt:
                    {
                        return EGW_FieldtypeNew.egwBigInteger;
                    }
                case DataTypeEnum.adBoolean:
                    {
                        return EGW_FieldtypeNew.egwBoolean;
                    }
                case DataTypeEnum.adLongVarBinary:
                    {
                        return EGW_FieldtypeNew.egwBinary;
                    }
                case DataTypeEnum.adLongVarChar:
                case DataTypeEnum.adLongVarWChar:
                    {
                        return EGW_FieldtypeNew.egwMemoText;
                    }
                case DataTypeEnum.adEmpty:
                case DataTypeEnum.adError:
                case DataTypeEnum.adFileTime:
                case DataTypeEnum.adGUID:
                case DataTypeEnum.adBinary:
                case DataTypeEnum.adVarBinary:
                case DataTypeEnum.adIDispatch:
                case DataTypeEnum.adIUnknown:
                case DataTypeEnum.adPropVariant:
                case DataTypeEnum.adUserDefined:
                case DataTypeEnum.adVariant:
                case DataTypeEnum.adChapter:
                case DataTypeEnum.adVarNumeric:
                case DataTypeEnum.adArray:
                    {
                        return EGW_FieldtypeNew.egwUnknown;
                    }
                default:
                    return EGW_FieldtypeNew.egwOther;
            }
        }

        /// <summary>
        /// Every branch assigns both ref strings, so whatever the caller passed in is always
        /// replaced; because they are ref rather than out, the caller's variables must still be
        /// definitely assigned before the call. For adVarChar it sets whereDelimitor to a single
        /// quote, insertKeyValue to 99999 and returns egwString.
        /// </summary>
        public EGW_FieldtypeNew TransformADOTypeToEnum(DataTypeEnum aDOType,
            ref string whereDelimitor,
            ref string insertKeyValue)
        {//  Here we define all possible SQL  data type
            // The returned category matches the one-argument overload above for every case; only
            // the two ref strings add information.
            switch (aDOType)
            {
                case DataTypeEnum.adBigInt:
                case DataTypeEnum.adUnsignedBigInt:
                    {
                        whereDelimitor = "";
                        insertKeyValue = "-1";
                        return EGW_FieldtypeNew.egwBigInteger;
                    }
                case DataTypeEnum.adBSTR:
                case DataTypeEnum.adChar:
                case DataTypeEnum.adVarChar:
                case DataTypeEnum.adWChar:
                case DataTypeEnum.adVarWChar:
                    {
                        whereDelimitor = "'";
                        insertKeyValue = "99999";
                        return EGW_FieldtypeNew.egwString;
                    }
                case DataTypeEnum.adBoolean:
                    {
                        whereDelimitor = "";
                        insertKeyValue = "-1";
                        return EGW_FieldtypeNew.egwBoolean;
                    }
                case DataTypeEnum.adCurrency:
                case DataTypeEnum.adDouble:
                case DataTypeEnum.adSingle:
                case DataTypeEnum.adNumeric:
                case DataTypeEnum.adDecimal:
                case DataTypeEnum.adSmallInt:
                case DataTypeEnum.adTinyInt:
                    {
                        whereDelimitor = "";
                        insertKeyValue = "-1";
                        return EGW_FieldtypeNew.egwNumeric;
                    }
                case DataTypeEnum.adDate:
                case DataTypeEnum.adDBDate:
                case DataTypeEnum.adDBTime:
                case DataTypeEnum.adDBTimeStamp:
                    {
                        // Date types are the only case that uses # as the delimiter; strings and
                        // memo text use a single quote, and every other type sets an empty string.
                        whereDelimitor = "#";
                        insertKeyValue = "1900/01/01";
                        return EGW_FieldtypeNew.egwDate;
                    }
                case DataTypeEnum.adInteger:
                case DataTypeEnum.adUnsignedTinyInt:
                case DataTypeEnum.adUnsignedSmallInt:
                case DataTypeEnum.adUnsignedInt:
                    {
                        whereDelimitor = "";
                        insertKeyValue = "-1";
                        return EGW_FieldtypeNew.egwInteger;
                    }
                case DataTypeEnum.adLongVarBinary:
                    {
                        whereDelimitor = "";
                        // Long binary is the only case outside text and dates whose insertKeyValue
                        // is 1 rather than -1.
                        insertKeyValue = "1";
                        return EGW_FieldtypeNew.egwBinary;
                    }
                case DataTypeEnum.adLongVarChar:
                case DataTypeEnum.adLongVarWChar:
                    {
                        whereDelimitor = "'";
                        // Memo text shares the single-quote delimiter with strings but gets its
                        // own placeholder, MEMO, instead of 99999.
                        insertKeyValue = "MEMO";
                        return EGW_FieldtypeNew.egwMemoText ;
                    }
                case DataTypeEnum.adEmpty:
                case DataTypeEnum.adError:
                case DataTypeEnum.adFileTime:
                case DataTypeEnum.adGUID:
                case DataTypeEnum.adBinary:
                case DataTypeEnum.adVarBinary:
                case DataTypeEnum.adIDispatch:
                case DataTypeEnum.adIUnknown:
                case DataTypeEnum.adPropVariant:
                case DataTypeEnum.adUserDefined:
                case DataTypeEnum.adVariant:
                case DataTypeEnum.adChapter:
                case DataTypeEnum.adVarNumeric:
                case DataTypeEnum.adArray:
                    {
                        whereDelimitor = "";
                        insertKeyValue = "-1";
                        return EGW_FieldtypeNew.egwUnknown;
                    }
                // Sets the same values as the egwUnknown group, an empty delimiter and -1, and
                // differs from it only in the returned category.
                default:
                    whereDelimitor = "";
                    insertKeyValue = "-1";
                    return EGW_FieldtypeNew.egwOther;
            }
        }
         
    }
}
