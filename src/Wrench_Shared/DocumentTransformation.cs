/*
 * Defines one enum, DocumentTransformation.Document, whose 44 members are listed in ordinal name
 * order and numbered 1 through 44 in that same order, so each name has its own distinct value.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument_Delete.cs.
    /// </summary>
    public static class DocumentTransformation
    {
        /// <summary>
        /// Every value is set explicitly, so a new member slotted in by name would have to take 45
        /// or above; renumbering existing members would make any int already holding one of them
        /// mean a different member.
        /// </summary>
        public enum Document
        {
            DocFileMarkDeleted = 1,
            DocFileMarkFlags = 2,
            DocInfoRomMarkDeleted = 3,
            DocInfoRomMarkFlags = 4,
            /// <summary>
            /// DocMarkuPfileMarkFlags (5) and DocMarkupFileMarkDeleted (6) differ in capital
            /// letters as well as in suffix, so they must be written exactly as spelled.
            /// </summary>
            DocMarkuPfileMarkFlags = 5,
            DocMarkupFileMarkDeleted = 6,
            EditCorrespondenceDocClearDXMLFlags = 7,
            EditCorrespondenceDocClearFlags = 8,
            EditCorrespondenceDocSetDXMLFlags = 9,
            EditCorrespondenceDocSetFlags = 10,
            GetDocumentDetails = 11,
            GetDocumentLinks = 12,
            GetFilesByDocumentId = 13,
            GetTaskByDocumentId = 14,
            MarkDocAttributesAsDeleted = 15,
            MarkDocCommentsAsDeleted = 16,
            /// <summary>
            /// MarkDocCommentsAsDeleted (16) and MarkDocCommentsAsDeleted_s (17) are separate
            /// members with separate values, as are the other pairs that differ only by _s.
            /// </summary>
            MarkDocCommentsAsDeleted_s = 17,
            MarkDocDeleted = 18,
            MarkDocDistributionAsDeleted = 19,
            MarkDocDistributionAsDeleted_s = 20,
            MarkDocFavouritesAsDeleted = 21,
            MarkDocHistoryAsDeleted = 22,
            MarkDocLatestInfoDeleted = 23,
            MarkDocNotesAsDeleted = 24,
            MarkDocPackageLinksAsDeleted = 25,
            MarkDocRelatedItemsDeleted = 26,
            MarkDocRelatedLinksAsDeleted = 27,
            MarkDocRelatedLinksAsDeleted_s = 28,
            MarkDocReviewAsDeleted = 29,
            MarkDocSubscriptionAsDeleted = 30,
            MarkDocTagsAsDeleted = 31,
            MarkDxmlsAsDeleted = 32,
            /// <summary>
            /// MarkDxmlsAsDeleted is 32 and MarkDxmlsasDeleted_s is 33; besides the suffix, "As"
            /// and "as" differ in case.
            /// </summary>
            MarkDxmlsasDeleted_s = 33,
            MarkProcessAndLogsAsDeleted = 34,
            MarkProcessAndLogsAsDeleted_s = 35,
            MarkReviseDocDeleted = 36,
            MarkRevisionRelatedItemsDeleted_s = 37,
            MarkTransmittalAndTransmittalDocAsDeleted = 38,
            MarkTransmittalAndTransmittalDocAsDeleted_s = 39,
            RemoveDocumentLinkObject = 40,
            UpdateDocDeletedBy = 41,
            UpdateDocFileDeleted = 42,
            UpdateDocFileReviseDeleted = 43,
            ValidateItemInFileForDeleteDocument = 44,
        }
    }
}
