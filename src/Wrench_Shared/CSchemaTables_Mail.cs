/*
 * Twelve column-name texts for mail notification input. CTable.Mail.Col holds the same twelve
 * texts, each as a separate constant, so a change here does not reach there.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyWrenchXchange.cs.
    /// </summary>
    public static class CSchemaTables_Mail
    {
        public const string COLUMN_EXTERNAL_MAIL_ID = "EXTERNAL_MAIL_ID";
        public const string COLUMN_EXT_MAIL_TYPE = "EXT_MAIL_TYPE";
        public const string COLUMN_LOGIN_NAME = "LOGIN_NAME";
        public const string COLUMN_MAIL_MODE = "MAIL_MODE";
        public const string COLUMN_MESSAGE = "MESSAGE";
        public const string COLUMN_OBJECT_ID = "OBJECT_ID";
        public const string COLUMN_OBJECT_TYPE = "OBJECT_TYPE";
        /// <summary>
        /// COLUMN_OPERATION and COLUMN_SUB_OPERATION leave out the _ID that their texts,
        /// "OPERATION_ID" and "SUB_OPERATION_ID", end with. Every other name here is COLUMN_
        /// followed by its exact text.
        /// </summary>
        public const string COLUMN_OPERATION = "OPERATION_ID";
        public const string COLUMN_PRIORITY = "PRIORITY";
        public const string COLUMN_PROCESS_ID = "PROCESS_ID";
        public const string COLUMN_SUBJECT = "SUBJECT";
        public const string COLUMN_SUB_OPERATION = "SUB_OPERATION_ID";
    }
}
