namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.9.cs.
    /// </summary>
    public enum Module_Common
    {
        INVALIDREQUEST = 1,
    }
}
