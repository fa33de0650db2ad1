/*
 * Eight compile-time int constants, 1 to 8, one per name; as consts they can serve as switch
 * labels, and changing a value changes every reader's lookup.
 */
namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CProject.Rule.cs.
    /// </summary>
    public static class Bl_Project_SQL
    {
        public const int RemoveCustomRule = 1;
        public const int RemoveCustomRuleDetail = 2;
        public const int Remove_Rule = 3;
        public const int Remove_RuleAssnt_RuleSet = 4;
        public const int Remove_RuleDetail_RuleSet = 5;
        public const int Remove_RuleSet = 6;
        public const int Remove_Rule_RuleSet = 7;
        public const int UpdateRuleSet = 8;
    }
}
