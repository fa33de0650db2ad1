namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPart.ApprovePart.cs.
    /// </summary>
    public static class DBActionStatus
    {
        public const CEnumerator.ReturnCode NoData = CEnumerator.ReturnCode.Failure;
    }
}
