/*
 * Three table-name texts. The TABLE_NAME_ prefix exists only in the C# names, so
 * TABLE_NAME_INPUT_MAIN is "INPUT_MAIN", the same text CTable.Mail.Table holds.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyWrenchXchange.cs.
    /// </summary>
    public static class CSchemaConfigTable
    {
        public const string TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL = "INPUT_MAIL_RECIPIENTS_EXTERNAL";
        public const string TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL = "INPUT_MAIL_RECIPIENTS_INTERNAL";
        public const string TABLE_NAME_INPUT_MAIN = "INPUT_MAIN";
    }
}
