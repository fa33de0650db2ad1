namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CCost.RemovePaymentTerms.cs.
    /// </summary>
    public static class CNS_COST_MSG
    {
        public enum MsgCPAYMENTTERMDETAILS
        {
            // 1 is also CCost.RemovePaymentTerms's literal for its caught failures ("... failed: {0}"): a number of its own
            MSGC_NO_PAYMENTTERMS_ADDED = 4,
            MSGC_PARENTVALIDATION_NOTPOSSIBLE_FOR_INVOICE = 2,
            MSGC_PAYMENT_TERM_DETAIL_MISSING = 3,
        }
    }
}
