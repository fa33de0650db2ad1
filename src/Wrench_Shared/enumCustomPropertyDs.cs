/*
 * Members are numbered 1 to 20 in alphabetical order, with no gaps or repeats; ToString gives a
 * member's text and a cast to int gives its number.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCustomProperties.ValidateSaveCustomProperties.cs.
    /// </summary>
    public enum enumCustomPropertyDs
    {
        CAN_ADD = 1,
        CAN_MODIFY = 2,
        CHAR_FIELD = 3,
        CHAR_ID = 4,
        CHAR_NAME = 5,
        CHAR_VALUE = 6,
        CHECK_SECURITY = 7,
        CLASS_ID = 8,
        DATA_TYPE = 9,
        FIELD_NAME = 10,
        /// <summary>
        /// INPUT_MAIN and PROCESS_DETAILS share only their text with the SubObjects constants.
        /// </summary>
        INPUT_MAIN = 11,
        INPUT_PROPERTIES = 12,
        IS_LATEST_REV = 13,
        LOV_DISPLAY = 14,
        LOV_ID = 15,
        LOV_TYPE = 16,
        LOV_VALUE = 17,
        PROCESS_DETAILS = 18,
        PROCESS_ID = 19,
        UPDATE_PROPERTY = 20,
    }
}
