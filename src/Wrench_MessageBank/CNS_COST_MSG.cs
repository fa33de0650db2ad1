namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CCost.22.cs.
    /// </summary>
    public static class CNS_COST_MSG
    {
        public enum MsgCPAYMENTTERMDETAILS
        {
            MSGC_NO_PAYMENTTERMS_ADDED = 1,
            MSGC_PARENTVALIDATION_NOTPOSSIBLE_FOR_INVOICE = 2,
            MSGC_PAYMENT_TERM_DETAIL_MISSING = 3,
        }
    }
}
