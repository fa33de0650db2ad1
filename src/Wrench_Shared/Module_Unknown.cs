namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.UpdateCostCode.cs.
    /// </summary>
    public enum Module_Unknown
    {
        UNKNOWN = 1,
    }
}
