namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.16.cs.
    /// </summary>
    public enum PrequalificationAPI
    {
        RETRIEVEPREQUALIFICATIONDETAILS = 1,
    }
}
