/*
 * Twelve string constants, each equal to its field name. Several repeat texts held elsewhere, such
 * as LOGIN_NAME, OBJECT_ID and PROCESS_ID, as separate constants, so a change to one copy does not
 * reach the others.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyChangeRequest.cs.
    /// </summary>
    public static class CDSConst
    {
        public const string EXTERNAL_MAIL_ID = "EXTERNAL_MAIL_ID";
        public const string EXT_MAIL_TYPE = "EXT_MAIL_TYPE";
        public const string LOGIN_NAME = "LOGIN_NAME";
        public const string MAIL_MODE = "MAIL_MODE";
        public const string MESSAGE = "MESSAGE";
        public const string OBJECT_ID = "OBJECT_ID";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string OPERATION_ID = "OPERATION_ID";
        public const string PRIORITY = "PRIORITY";
        public const string PROCESS_ID = "PROCESS_ID";
        public const string SUBJECT = "SUBJECT";
        public const string SUB_OPERATION_ID = "SUB_OPERATION_ID";
    }
}
