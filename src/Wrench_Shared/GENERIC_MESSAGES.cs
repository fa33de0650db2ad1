namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.CreateBlockMaster.cs.
    /// </summary>
    public enum GENERIC_MESSAGES
    {
        DATA_FOR_VALIDATION_MISSING = 1,
        UNHANDLED = 2,
    }
}
