namespace Wrench_Shared
{
    /// <summary>
    /// Outcomes as the live-bid session code names them (the ReturnCode numbers).
    /// </summary>
    public enum WrenchCode
    {
        TRUE = (int)CEnumerator.ReturnCode.Success,
        FALSE = (int)CEnumerator.ReturnCode.Failure,
        DB_OPERATION_FAILED = (int)CEnumerator.ReturnCode.Failure,
    }
}
