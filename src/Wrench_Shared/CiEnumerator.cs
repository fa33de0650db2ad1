namespace Wrench_Shared
{
    /// <summary>
    /// Message numbers CCost.ValidateUpdateCommitmentInvoice.cs reads under the alias CiEnumerator.
    /// </summary>
    public static class CiEnumerator
    {
        public enum BizLogicErrors
        {
            UnhandledProcessingException = 9,
        }
    }
}
