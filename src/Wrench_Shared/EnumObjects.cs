namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.4.cs.
    /// </summary>
    public enum EnumObjects
    {
        LockItem = 1,
    }
}
