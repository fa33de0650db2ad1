namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageLineItems.cs.
    /// </summary>
    public static class CSQL
    {
        public const int DELETE_LINE_ITEM = 30021;
        public const int DELETE_LINE_ITEMS_DOCUMENT = 30022;
        public const int DELETE_LINE_ITEM_DOCUMENTS = 9;
        public const int SET_LINE_ITEM = 4;
    }
}
