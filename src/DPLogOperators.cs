namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CGenealogy.8.cs.
    /// </summary>
    public enum DPLogOperators
    {
        ALL = 1,
    }
}
