namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.InheritRulesetToTask.cs.
    /// </summary>
    public static class RuleSet
    {
        public enum SQLStatements
        {
            GET_RULESET = 1,
            WBS_TASK_RULE_SET_SELECT_CONDITIONAL = 2,
        }
    }
}
