/*
 * Groups mail texts under Mail.Col and Mail.Table, and user-role table names under UPDATES.
 * Mail.Col repeats the twelve texts of CSchemaTables_Mail and Mail.Table the three of
 * CSchemaTables_Mail's neighbour CSchemaConfigTable, here with names equal to their texts. Each
 * copy is its own constant.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyDocument.cs, CProjects.ManageUserRoles.cs.
    /// </summary>
    public static class CTable
    {
        public static class Mail
        {
            /// <summary>
            /// OPERATION_ID and SUB_OPERATION_ID keep the _ID that CSchemaTables_Mail drops from
            /// its names, though the texts are the same.
            /// </summary>
            public static class Col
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
            public static class Table
            {
                public const string INPUT_MAIL_RECIPIENTS_EXTERNAL = "INPUT_MAIL_RECIPIENTS_EXTERNAL";
                public const string INPUT_MAIL_RECIPIENTS_INTERNAL = "INPUT_MAIL_RECIPIENTS_INTERNAL";
                public const string INPUT_MAIN = "INPUT_MAIN";
            }
        }
        /// <summary>
        /// Reached as CTable.UPDATES.ADD_USER_ROLE and so on. The three texts follow the ADD_,
        /// REMOVE_ and UPDATE_ pattern that CTablenames uses for LCS and timesheet users.
        /// </summary>
        public static class UPDATES
        {
            public const string ADD_USER_ROLE = "ADD_USER_ROLE";
            public const string REMOVE_USER_ROLE = "REMOVE_USER_ROLE";
            public const string UPDATE_USER_ROLE = "UPDATE_USER_ROLE";
        }
    }
}
