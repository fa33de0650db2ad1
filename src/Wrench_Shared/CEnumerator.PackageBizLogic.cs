/*
 * Gives each package validation entry its own explicit number, 1 through 22, with no aliases, so a
 * value cast back to this enum names exactly one member.
 */
namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>
        /// Numbers of the package validations in the BizLogicNew module: the queries (SQL bank) and the messages (message bank).
        /// </summary>
        public enum PackageBizLogic
        {
            /// <summary>
            /// Every value is written out, so reordering these lines changes no number.
            /// </summary>
            GetPackageStatus = 1,
            GetPackageAttachments = 2,
            GetPackageDocs = 3,
            GetUserReviewSeq = 4,
            MainDsNoTable = 5,
            PackageIDInvalid = 6,
            DocsAttachIncorrectStatus = 7,
            AttachedDocUsedInCases = 8,
            ExceptionMessage = 9,
            ValidateDetachPackageDocs = 10,
            SubmitPackageInvalidStatus = 11,
            SubmitPackageAppAttachMissing = 12,
            SubmitPackageAppAttachMissingIP = 13,
            SubmitPackageDcAttachMissing = 14,
            SubmitPackageDocMissing = 15,
            UserNotAssociated = 16,
            NoReviewRole = 17,
            NoReviewChangesMade = 18,
            PackageStatusInReview = 19,
            NotFinalApprover = 20,
            NotQcReviewerOrFinalApprover = 21,
            /// <summary>
            /// A new entry would take the next unused number, 23; reusing any of 1 to 22 would make
            /// it an alias of an existing member.
            /// </summary>
            AtleastOneQcReviewerShouldBeAvailable = 22,
        }
    }
}
