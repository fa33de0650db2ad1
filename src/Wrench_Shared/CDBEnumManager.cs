namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.ValidateGeneratedNumber.cs: the object types whose numbers IsNumberAlreadyUsed looks up, numbered as its cases note them.
    /// </summary>
    public static class CDBEnumManager
    {
        public enum EnumObjectType
        {
            BOQhdr = 30,
            BudgetFollowUp = 26,
            CBSModule154 = 54,
            COP = 110,
            ChangeRequest = 3,
            DCN = 4,
            DocNumber = 0,
            DocumentReview = 19,
            Issue = 70,
            ItemMaster = 2,
            JMS = 91,
            LiveComment = 86,
            MoM = 9,
            NCR = 71,
            NCRDSB = 40,
            PWO = 5,
            PreQualification = 84,
            RFI = 93,
            RecordApprovalFlow = 17,
            RecordResponse = 53,
            Risk = 72,
            Snag = 69,
            TechnicalTender = 101,
            Tender = 90,
            Transmittal = 13,
            clsSubmittal = 39,
        }
    }
}
