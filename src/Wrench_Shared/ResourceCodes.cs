namespace Wrench_Shared
{
    /// <summary>
    /// Message numbers the meeting gateway raises, named by their resource codes (Bnnn = message nnn).
    /// </summary>
    public enum ResourceCodes
    {
        B002 = 2,
        B003 = 3,
    }
}
