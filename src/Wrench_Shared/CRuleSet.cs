/*
 * Two enums for tender-property validation: WrenchMsgID, numbered 1 to 23, and WrenchSqlRulesID,
 * numbered 1 to 5, each in alphabetical order of its names. Both start at 1, so
 * (int)WrenchMsgID.ActiveTenderLocExclusion and (int)WrenchSqlRulesID.ActiveLocation are both 1,
 * and mixing the two after a cast raises no error.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.ValidateTenderProperties.cs.
    /// </summary>
    public static class CRuleSet
    {
        /// <summary>
        /// Inserting a name in alphabetical place and renumbering would shift every later message
        /// number, such as TenderDescrition from 23. Adding at the end keeps the existing numbers.
        /// </summary>
        public enum WrenchMsgID
        {
            ActiveTenderLocExclusion = 1,
            ActiveTenderSpeXclusion = 2,
            AtleatOneSpeCliPresent = 3,
            BidOpeningDateLessThenBidSubdate = 4,
            BidOpeningDateMandatory = 5,
            BidStartDateGreatherThanBidEnd = 6,
            BidSubmissionDateGreaterThenBidOpeningDate = 7,
            BidSubmissionDateLessThenCurrentDate = 8,
            BidSubmissionDateMandatory = 9,
            CheckLocationIDExistence = 10,
            CheckSpecilisationIDExistence = 11,
            Check_CostCodeIDExistence = 12,
            Check_CurrencyIDExistence = 13,
            Check_OrderIDExistence = 14,
            Check_TaskIDExistence = 15,
            CurrencyMandatory = 16,
            Exception_General = 17,
            Exception_InvalidObject = 18,
            InvalidTenderRef = 19,
            InviteExpireDateLessBidStartDate = 20,
            ReferenceNoExistSell = 21,
            ReferenceNoExistence = 22,
            TenderDescrition = 23,
        }
        public enum WrenchSqlRulesID
        {
            ActiveLocation = 1,
            ActiveSpe = 2,
            SelectTenderSpecialisation = 3,
            TenderByProps = 4,
            TenderInByRef = 5,
        }
    }
}
