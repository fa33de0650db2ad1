/*
 * Six upper-case text constants. Some field names drop underscores that their values keep: DOCTYPE
 * holds "DOC_TYPE" and IDOCID holds "IDOC_ID". ENABLE_PROJ_SECURITY and LINK_OBJECT_ID keep
 * theirs.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CSearch.MakeQueryCreation.cs.
    /// </summary>
    public static class AttributeName
    {
        public const string ASSOCIATIONTYPE = "ASSOCIATION_TYPE";
        public const string DOCTYPE = "DOC_TYPE";
        public const string ENABLE_PROJ_SECURITY = "ENABLE_PROJ_SECURITY";
        public const string IDOCID = "IDOC_ID";
        public const string ISDEPENDENT = "IS_DEPENDENT";
        public const string LINK_OBJECT_ID = "LINK_OBJECT_ID";
    }
}
