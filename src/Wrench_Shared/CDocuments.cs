namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageLog.cs.
    /// </summary>
    public enum CDocuments
    {
        GetCorrespondenceTemplates = 1,
        SQLInternalStatusCode = 2,
    }
}
