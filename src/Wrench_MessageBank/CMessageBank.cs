namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.GetNextId.cs, CChecklist.RemoveAllExistingCustomPropertyColumnNames.cs, CDefectManagement.UpdateIssueGroup.cs and others.
    /// </summary>
    public static class CMessageBank
    {
        public enum CDataValidation
        {
            MAIN_EXCEPTION = 1,
        }
        public static class MODULE
        {
            public const string ProcMaster = "ProcMaster";
        }
        public enum MainRepository
        {
            eMethodException = 1,
        }
    }
}
