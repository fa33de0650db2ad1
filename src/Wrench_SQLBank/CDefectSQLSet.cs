namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.GetSnagGroupList.cs.
    /// </summary>
    public enum CDefectSQLSet
    {
        GET_GENERAL_CLAIMS = 1,
    }
}
