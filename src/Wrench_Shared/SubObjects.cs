namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.ValidateAttachTransmittalDocs.cs.
    /// </summary>
    public static class SubObjects
    {
        public const string INPUT_MAIN = "INPUT_MAIN";
        public const string INPUT_TRANS_DOC_DETAILS = "INPUT_TRANS_DOC_DETAILS";
        public const string PROCESS_DETAILS = "PROCESS_DETAILS";
    }
}
