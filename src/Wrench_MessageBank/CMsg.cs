namespace Wrench_MessageBank
{
    /// <summary>
    /// Message numbers that callers name through CMsg; the value is the number in the bank file of the
    /// module the caller gives.
    /// </summary>
    public static partial class CMsg
    {
        #region Enums

        /// <summary>Numbers of the general labels: an unexpected error, a bad input and failed id checks.</summary>
        public enum Labels
        {
            ProgramException = 14,
            Invalid_Data = 9001,
            Invalid_Payload = 9002,
            Generic_Fail = 9003,
            Invalid_Id = 9004,
            Invalid_Server_ID = 9005,
            NEW_Id_VALIDATION_FAILED = 9006,
            SQLGenNoData = 9007,
        }

        #endregion
    }
}
