namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.UpdatePropertyGroup.cs.
    /// </summary>
    public static class CBizLogic
    {
        public const CEnumerator.Modules MODULE_ID = CEnumerator.Modules.BizLogic;
    }
}
