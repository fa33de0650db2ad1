namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.UpdateRisk.cs.
    /// </summary>
    public enum UserActions
    {
        ADD = 1,
        ADD_LOG_ENTRY = 2,
        DELETE = 3,
        EDIT = 4,
    }
}
