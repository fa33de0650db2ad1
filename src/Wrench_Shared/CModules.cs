/*
 * Module names as strings, each equal to its own identifier, so CModules.SNAG_DETAILS is the text
 * SNAG_DETAILS; being const, the text is built into each caller.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCost.ValidateCreateCommitment.cs, CDefectManagement.GetSnagDetails.cs.
    /// </summary>
    public static class CModules
    {
        public const string COST = "COST";
        public const string CUSTOM_PROPERTIES = "CUSTOM_PROPERTIES";
        public const string DOCUMENT_COST_WORKS = "DOCUMENT_COST_WORKS";
        public const string SNAG_DETAILS = "SNAG_DETAILS";
        public const string TENDERING = "TENDERING";
    }
}
