namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GenerateWebLink.SCWebLink.cs.
    /// </summary>
    public enum PrequalificationAPI
    {
        RETRIEVEPREQUALIFICATIONDETAILS = 1,
    }
}
