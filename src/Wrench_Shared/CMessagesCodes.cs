/*
 * Holds plain int constants and small nested enums, none with behavior. A caller reads a constant
 * as CMessages.NAME and an enum member as CMessages.Enum.Member, because members of a base class
 * are reached through the derived class name. Every value is a compile-time constant, so a caller
 * built against this class keeps the number it was compiled with until it is rebuilt.
 */
using Wrench_Shared;

namespace Wrench_Shared
{
    /// <summary>
    /// The numbers and names callers read as CMessages.X.Y: message and SQL bank numbers (enums, numbered in the
    /// order the callers name them), and table and column names (their own names). Declared in this base class so that
    /// `using static Wrench_Shared.CMessages` does not import them where a file means a type of the same name.
    /// </summary>
    public class CMessagesCodes
    {
        #region Constants

        /// <summary>
        /// Numbers in this block run from 1 to 39, each used once, except that 30019 stands where 2
        /// would fall. Nothing here checks that they are unique, so a new constant must be given a
        /// value not already taken.
        /// </summary>
        public const int BIZCHECKLIST_ADDRULE_EXCEPTION = 1;
        public const int BIZCHECKLIST_BAU_RULESQL = 30019;
        public const int BIZCHECKLIST_METADATA_MISSING = 3;
        public const int BIZCHECKLIST_RULESQL = 4;
        public const int BIZCHECKLIST_RULES_OBJECT_NULL = 5;
        public const int BIZCHECKLIST_RULE_DATASET_PROP_MISSING = 6;
        public const int BIZCHECKLIST_RULE_MISSING_CORRECTEDDATASET = 7;
        public const int BIZCHECKLIST_RULE_NOTEXISTS = 8;
        public const int BIZCHECKLIST_RULE_RESTRICTEDTYPE = 9;
        public const int BIZLOGIC_DOC_SIZE_INVALID = 10;
        public const int BIZLOGIC_GENERIC_ERRMSG = 11;
        public const int BIZLOGIC_INVALID_DATA_PASSED_TO_METHOD = 12;
        public const int BIZLOGIC_NO_DATA_FOUND = 13;
        public const int BIZLOGIC_ORG_ALREADY_EXISTS = 14;
        public const int BIZLOGIC_ORIGIN_TYPE_VALIDATION = 15;
        public const int BIZLOGIC_VALIDATION_FAILED = 16;
        public const int CHECKPOINT_DUPLICATE = 17;
        /// <summary>
        /// CProjects here is an int constant with the value 18, not a type.
        /// </summary>
        public const int CProjects = 18;
        public const int ERR_EXCEPTION = 19;
        public const int ERR_MAIL_NOT_SENT = 20;
        public const int ERR_NULL_OBJECT = 21;
        public const int ERR_SNAGS_NOT_UPDATED = 22;
        public const int ERR_SNAG_ALREADY_CLOSED = 23;
        public const int ERR_SNAG_NOT_CLOSED = 24;
        public const int EXCEPTION = 25;
        public const int ErrorInputtingData = 26;
        public const int GenericError = 27;
        public const int GenericNoInput = 28;
        public const int INPUT_MISSING = 29;
        public const int INSUFFICIENT_INPUT = 30;
        public const int MSG_TENDERS_OPERATIONS_MISSING_PERMISSIONS = 31;
        public const int NO_DATA_AVAIL = 32;
        public const int NO_TASK_NOTIFICATION_DETAILS = 33;
        public const int REVISION_DUPLICATE = 34;
        public const int REVISION_EXT_EXISTS = 35;
        public const int REVISION_INVALID_REV_REQ = 36;
        public const int REVISION_REQUIRED = 37;
        public const int REVISION_SERIES_NOT_ALLOWED_WITH_EXT = 38;
        public const int SCORE_INVALID = 39;

        #endregion

        /// <summary>Attributes numbers.</summary>
        public enum Attributes
        {
            /// <summary>
            /// Each nested enum numbers its members from 1 on its own, so the same number in two
            /// enums is no clash; a cast such as (int)CMessages.Masters.AddDefectCategory gives 2.
            /// </summary>
            IS_WRENCH = 1,
        }

        /// <summary>DefectManagement numbers.</summary>
        public enum DefectManagement
        {
            ExceptionOccurred = 1,
        }

        /// <summary>EnumMessageCode numbers.</summary>
        public enum EnumMessageCode
        {
            NOT_AVAIL_FOR_XACTION = 1,
            /// <summary>
            /// The enum's ToString gives the member name exactly as written, mixed case included,
            /// here CANT_EXECUTE_try_catch_finally.
            /// </summary>
            CANT_EXECUTE_try_catch_finally = 2,
            INVALID_CODE = 3,
            IS_DISABLED = 4,
        }

        /// <summary>Masters numbers.</summary>
        public enum Masters
        {
            InputParameterIsMissing = 1,
            AddDefectCategory = 2,
            SelectedParentCategoryCodeIsInvalidSelectAnotherParentCategoryCodefromMaster = 3,
            CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain = 4,
            Only5FloatsAreAllowed = 5,
            TypeShouldBeFromTheList = 6,
            DefectCategoryCodeDoesNotExists = 7,
            DefectCategoryCodeAlreadyExistsPleaseTryAnotherCode = 8,
            DecideSerialNumberBasedOnParentCategoryID = 9,
            DecideSerialNumberWhenNthereIsNoParentCategoryID = 10,
        }

        /// <summary>MessageCodes numbers.</summary>
        public enum MessageCodes
        {
            DATA_RECEIVED_FROM_SCREEN_ARE_NULL = 1,
            ACTIVITY_CODE_NOT_FOUND = 2,
            ACTIVITY_DESCRIPTION_NOT_FOUND = 3,
            ACTIVITY_CODE_ALREADY_EXISTS = 4,
            SUB_ACTIVITY_DESCRIPTION_NOT_FOUND = 5,
            DUPLICATE_ENTRIES_FOUND_INPUT_DATA = 6,
            DISCPLINE_TYPE_NOT_FOUND = 7,
            ORDER_TYPE_CODE_NOT_FOUND = 8,
            WORK_FLOW_TEAM_OR_STAGE_NOT_FOUND = 9,
            DUPLICATE_ENTRIES_FOUND = 10,
            FAILED_TO_CREATE_ACTIVITY_MASTER = 11,
        }

        /// <summary>MessageId numbers.</summary>
        public enum MessageId
        {
            /// <summary>
            /// Members are declared out of numeric order and leave gaps (no 1, 2, 7, 8 or 10 to
            /// 14): ERROR_SQL_EXECUTION is 9 and ERROR_NON_EXISTENT_NEXT_ID is 15, so a cast reads
            /// the assigned number, never the position. Casting an int with no member, such as
            /// (MessageId)1, still gives a value, whose ToString is "1".
            /// </summary>
            ERROR_SQL_EXECUTION = 9,
            ERROR_NON_EXISTENT_NEXT_ID = 15,
            ERROR_NATIVE_SERVER_ID = 3,
            ERROR_NEGATIVE_NEXT_ID = 4,
            ERROR_MISSING_OBJECT_ID = 5,
            ERROR_GENERIC = 6,
        }

        /// <summary>MessageReaction numbers.</summary>
        public enum MessageReaction
        {
            /// <summary>
            /// The enum has a single member, and default(MessageReaction) is 0, which names no
            /// member, so an unset field of this type prints as 0, not OKOnly.
            /// </summary>
            OKOnly = 1,
        }
    }
}
