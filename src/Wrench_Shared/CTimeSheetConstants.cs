namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTimeSheet.ReSubmitTimeSheet.cs.
    /// </summary>
    public static class CTimeSheetConstants
    {
        public const string RESUBMIT_DTL = "RESUBMIT_DTL";
        public const string TL_ID = "TL_ID";
    }
}
