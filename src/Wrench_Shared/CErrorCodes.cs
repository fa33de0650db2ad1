namespace Wrench_Shared
{
    /// <summary>
    /// Modules of the error codes; CUtility.AddMailMappingDetails.cs takes its mail-mapping queries and messages from WF_MailMapping.Module.
    /// </summary>
    public static class CErrorCodes
    {
        public static class WF_MailMapping
        {
            public const CEnumerator.Modules Module = CEnumerator.Modules.MAIL;
        }
    }
}
