namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Tables the SQL bank builds statements for by name (the name of a member is its table).</summary>
    public enum Tables
    {
        VIEW_USER_DEFAULTS = 1,
        VIEW_CRITERIA = 2,
        VIEW_CRITERIA_KEY_VALUES = 3,
    }
}
