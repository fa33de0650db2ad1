namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CSearch.8.cs.
    /// </summary>
    public enum CDataType
    {
        BOOL = 1,
        DATE = 2,
        INT = 3,
    }
}
