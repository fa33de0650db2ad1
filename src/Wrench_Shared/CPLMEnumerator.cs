/*
 * Groups numbered values by area (BOM, CR, Document and ECN) and adds three top-level enums for
 * change-request validation. CR mixes int constants 1 to 9 with two enums, while the other areas
 * hold only enums. Equal names in different areas are different types: BOM.Status.Released,
 * Document.Status.Released and ECN.Status.Released are all 1, but they compare only after a cast
 * to int.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateApproveCR.cs.
    /// </summary>
    public static class CPLMEnumerator
    {
        public static class BOM
        {
            public enum Status
            {
                Released = 1,
            }
        }
        public static class CR
        {
            /// <summary>
            /// These are plain ints, not enum members, so the compiler accepts any int in their
            /// place. CR_Check_CN_Count is 2, and so are CR.Status.SubmittedDraft and
            /// QueryObject.CONFIG_CR.
            /// </summary>
            public const int CR_Check_Bom_Count_On_Third_Config_Set = 1;
            public const int CR_Check_CN_Count = 2;
            public const int CR_Check_Parts_Count = 3;
            public const int CR_Cnt_From_DocDefSheets = 4;
            public const int CR_Get_Checkouts_Out = 5;
            public const int CR_Get_IDOC_ID = 6;
            public const int CR_Select_Changerequests_Out = 7;
            public const int CR_Select_Relations_Out = 8;
            public const int CR_Status_Use2 = 9;
            /// <summary>CR_REQUESTS.REQUEST_STATUS: Open is the new request (CreateCR's CrRequestStatus.NEW), the status 0 that
            /// CChangeManagement.ValidateUpdateCR reads as a request neither submitted nor rejected, which alone may be updated or removed.</summary>
            public enum Request_Status
            {
                Complete = 1,
                /// <summary>
                /// As the zero member, Open is also default(Request_Status), so a field or array
                /// slot of this type that is never set reads as Open. Complete is 1.
                /// </summary>
                Open = 0,
            }
            public enum Status
            {
                RequestForChange = 1,
                SubmittedDraft = 2,
            }
        }
        public static class Document
        {
            public const int Doc_Counts_DescInName_SAME_Rev = 1;
            public enum Status
            {
                Released = 1,
            }
        }
        public static class ECN
        {
            public enum Status
            {
                Released = 1,
            }
        }
        public enum ModuleCallContractCalledFrom
        {
            Prevalidatecp = 1,
        }
        /// <summary>
        /// The numbers run from 1 to 12 in alphabetical order of the names. Inserting a name in
        /// alphabetical place and renumbering would shift every later value.
        /// </summary>
        public enum QueryObject
        {
            APPROVE_CR_WITHOUT_SUBMISSION = 1,
            CONFIG_CR = 2,
            CONFIG_PART = 3,
            CR_CATEGORY_MSTR = 4,
            CR_ID = 5,
            CR_MST = 6,
            CR_REF_NO = 7,
            IS_CR_REQ_PART = 8,
            OBJECT_TYPE = 9,
            REL_PART_ON_DOC_REL = 10,
            REV_HDR_SHT_WITH_DOCS = 11,
            REV_PART_ON_BOM_REV = 12,
        }
    }
}
