namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.10.cs.
    /// </summary>
    public enum SPQueryVariables
    {
        GET_PARENT_SERVER_INFO = 1,
    }
}
