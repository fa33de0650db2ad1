namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CUICustomization.ValidateManageUIObjectLInks.cs.
    /// </summary>
    public enum CSQLQueryIndex
    {
        ExtendtoChildHierarchy = 1,
        GetGenoKeyFroMLevelCode = 2,
        GetUIObjLinksInfo = 3,
        UIObjLinksForwoPrperty = 4,
    }
}
