/*
 * Gathers seventeen parameter key names as string constants, each equal to its own name, so every
 * key text is written only once.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs.
    /// </summary>
    public static class ParamKeys
    {
        /// <summary>
        /// DEST_SERVER_ID, ORIGINAL_SERVER_ID, SERVER_ID, SOURCE_SERVER_ID and TARGET_SERVER_ID are
        /// five distinct keys, so a value stored under one is not found under another.
        /// </summary>
        public const string DEST_SERVER_ID = "DEST_SERVER_ID";
        public const string DOC_ID_ASSO = "DOC_ID_ASSO";
        public const string DOC_TYPE = "DOC_TYPE";
        public const string FILE_ID = "FILE_ID";
        /// <summary>
        /// IDOC_ID holds the same text as FMFields.IDOC_ID but is a separate constant.
        /// </summary>
        public const string IDOC_ID = "IDOC_ID";
        public const string ORIGINAL_SERVER_ID = "ORIGINAL_SERVER_ID";
        /// <summary>
        /// ORIGINAL_VAULT_PATH and VAULT_PATH are separate keys with different texts.
        /// </summary>
        public const string ORIGINAL_VAULT_PATH = "ORIGINAL_VAULT_PATH";
        public const string PROCESSED_ON = "PROCESSED_ON";
        public const string PROCESS_ID = "PROCESS_ID";
        public const string RAISED_FROM_MACHINE = "RAISED_FROM_MACHINE";
        public const string REMARKS = "REMARKS";
        public const string SERVER_ID = "SERVER_ID";
        public const string SOURCE_SERVER_ID = "SOURCE_SERVER_ID";
        public const string STATUS = "STATUS";
        public const string TARGET_SERVER_ID = "TARGET_SERVER_ID";
        public const string VAULT_PATH = "VAULT_PATH";
        public const string VAULT_TYPE = "VAULT_TYPE";
    }
}
