namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ValidateAssign.cs.
    /// </summary>
    public static class WBSProperties
    {
        public static class DBFileds
        {
            public const string LINK_TYPE = "LINK_TYPE";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
        }
    }
}
