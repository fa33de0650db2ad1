namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CSearch.LogSearch.cs: the criteria data types of a log search, numbered as
    /// CEnumerator.Search.DataType (0 a whole number, 3 a date; 1 is a text); BOOL is a type of its own.
    /// </summary>
    public enum CDataType
    {
        INT = (int)CEnumerator.Search.DataType.INTEGER,
        DATE = (int)CEnumerator.Search.DataType.DATE,
        BOOL = 4,
    }
}
