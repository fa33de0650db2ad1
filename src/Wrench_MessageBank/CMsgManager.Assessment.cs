namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region Assessment

        /// <summary>The module whose message bank holds the messages of the SQL reads (CEnumerator.SQL numbers).</summary>
        public const Wrench_Shared.CEnumerator.Modules MessageBank_SQL = Wrench_Shared.CEnumerator.Modules.SQL;

        /// <summary>Message numbers of the Assessment module.</summary>
        public enum AssessmentMsg
        {
            NoJMSFound = 1,
            FileInvalid = 2,
            ExceptionOccurred = 3,
        }

        #endregion
    }
}
