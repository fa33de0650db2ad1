namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChecklist.GetCheckListHistory.cs.
    /// </summary>
    public enum UTILITIES
    {
        CHECKLIST_ATTACHMENT_DETAILS = 1,
        CHECKLIST_DETAILS = 2,
        CHECKLIST_HEADER = 3,
    }
}
