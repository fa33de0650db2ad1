namespace PelvaNix
{
    public partial class CCustomProperties
    {
        #region Enumerations

        /// <summary>
        /// Table and column names of the custom property data sets (the input tables and the columns
        /// ValidateSaveCustomProperties reads and fills); callers use each name through ToString().
        /// </summary>
        public enum enumCustomPropertyDs
        {
            INPUT_MAIN,
            INPUT_PROPERTIES,
            PROCESS_DETAILS,
            PROCESS_ID,
            CLASS_ID,
            CHAR_ID,
            CHAR_NAME,
            CHAR_FIELD,
            CHAR_VALUE,
            LOV_ID,
            LOV_TYPE,
            LOV_VALUE,
            LOV_DISPLAY,
            FIELD_NAME,
            DATA_TYPE,
            CHECK_SECURITY,
            CAN_ADD,
            CAN_MODIFY,
            IS_LATEST_REV,
            UPDATE_PROPERTY,
        }

        #endregion
    }
}
