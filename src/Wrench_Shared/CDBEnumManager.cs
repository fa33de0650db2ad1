namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.10.cs.
    /// </summary>
    public static class CDBEnumManager
    {
        public enum EnumObjectType
        {
            BOQhdr = 1,
            BudgetFollowUp = 2,
            CBSModule154 = 3,
            COP = 4,
            ChangeRequest = 5,
            DCN = 6,
            DocNumber = 7,
            DocumentReview = 8,
            Issue = 9,
            ItemMaster = 10,
            JMS = 11,
            LiveComment = 12,
            MoM = 13,
            NCR = 14,
            NCRDSB = 15,
            PWO = 16,
            PreQualification = 17,
            RFI = 18,
            RecordApprovalFlow = 19,
            RecordResponse = 20,
            Risk = 21,
            Snag = 22,
            TechnicalTender = 23,
            Tender = 24,
            Transmittal = 25,
            clsSubmittal = 26,
        }
    }
}
