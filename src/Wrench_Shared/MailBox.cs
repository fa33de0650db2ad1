/*
 * Names a table and thirteen of its columns as string constants, and each column constant's value
 * equals its own name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.UpdateBatchMailId.cs.
    /// </summary>
    public static class MailBox
    {
        public const string BATCH_MAIL_ID = "BATCH_MAIL_ID";
        public const string DATE_SENT = "DATE_SENT";
        public const string HAS_ATTACHMENT = "HAS_ATTACHMENT";
        public const string MAIL_FROM = "MAIL_FROM";
        public const string MAIL_ID = "MAIL_ID";
        public const string MAIL_MODE = "MAIL_MODE";
        public const string MAIL_TO = "MAIL_TO";
        public const string MESSAGE = "MESSAGE";
        /// <summary>
        /// OBJECT_TYPE carries the same text as PRJ_WORK_PACKAGE.OBJECT_TYPE and
        /// FMFields.OBJECT_TYPE, but each is its own constant.
        /// </summary>
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string OPERATION_ID = "OPERATION_ID";
        public const string POP_STATUS = "POP_STATUS";
        public const string PRIORITY = "PRIORITY";
        public const string SUBJECT = "SUBJECT";
        /// <summary>
        /// TABLE is the only member whose value differs from its name; it holds the table name
        /// "MAIL_BOX", not a column.
        /// </summary>
        public const string TABLE = "MAIL_BOX";
    }
}
