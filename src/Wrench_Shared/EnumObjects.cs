namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.ValidatePersonalFolderRuleCriteria.cs.
    /// </summary>
    public enum EnumObjects
    {
        LockItem = 1,
    }
}
