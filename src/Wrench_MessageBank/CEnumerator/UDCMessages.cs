/*
 * Members are message numbers. The enum overloads of CMsgManager.GetMessage take a member's int
 * value and look it up in the bank of the module passed beside it.
 */
namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Messages of the user-defined (custom) characteristic checks; the value is the message number in the bank.</summary>
    public enum UDCMessages
    {
        /// <summary>
        /// Values run 1 to 25 in name order. Each value is a key in the bank file, so changing one
        /// makes its member read another line's text.
        /// </summary>
        ContiguousSpaces = 1,
        CustomCharacteristicExists = 2,
        CustomCharacteristicMandatory = 3,
        CustomCharMasterNotFound = 4,
        DataType = 5,
        DecimalSize_Decimal = 6,
        DecimalSize_Decimal_0 = 7,
        DecimalSize_GreaterThanZero = 8,
        DefaultVal_Exceeds_Length = 9,
        FieldSize = 10,
        FieldSize4000 = 11,
        FieldSize_NullOrInvalidValue = 12,
        INT_Default_DecPoint = 13,
        InvalidDataType = 14,
        InvalidLOVType = 15,
        InvalidValue = 16,
        LOVType_Not_Local = 17,
        Multiple_ResultSet = 18,
        NotAllowComma = 19,
        NotAllowedFieldNames = 20,
        QueryColumns = 21,
        QueryMandatory = 22,
        RADIO_Field_Size = 23,
        SplecialCharactersNotAllowed = 24,
        UDCExits = 25,
    }
}
