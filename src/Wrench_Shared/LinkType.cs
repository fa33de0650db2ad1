namespace Wrench_Shared
{
    /// <summary>
    /// Link types of the objects linked to a task (WBS_OBJECTS.LINK_TYPE), read by CWorkBreakdownStructure.AttachRelatedItem.cs and CWorkflow.ValidateAssign.cs.
    /// </summary>
    public static class LinkType
    {
        public const int Basline_Revision = 1;
        public const int Task = 2;
        public const int Default = 0;
    }
}
