using Wrench_Shared;

namespace Wrench_Shared
{
    /// <summary>
    /// The numbers and names callers read as CMessage.X.Y: message and SQL bank numbers (enums, numbered in the
    /// order the callers name them), and table and column names (their own names). Declared in this base class so that
    /// `using static Wrench_Shared.CMessage` does not import them where a file means a type of the same name.
    /// </summary>
    public class CMessageCodes
    {
        #region Constants

        public const int CONTROLS_FAILURE = 1;
        public const int INVALID_LICENSE = 2;
        public const int INVALID_LICENSE_MODULE = 3;
        public const int LICENCE_EXPIRED = 4;
        public const int LOG_NOT_UPDATED = 5;

        #endregion

        /// <summary>B10 numbers.</summary>
        public enum B10
        {
            MSG_ERR_UNABLE_TO_PROCESS = 9,
            MSG_ERR_UNABLE_TO_ADD_DUPLICATE_RESOURCE = 15,
            MSG_ERR_INVALID_USER_GROUP_AND_USER = 3,
            MSG_SYSTEM_ERROR = 4,
        }

        /// <summary>CreatePersonalFolderLink numbers.</summary>
        public enum CreatePersonalFolderLink
        {
            INVALID_ARGUMENTS = 1,
            FOLDER_NOT_FOUND = 2,
            INVALID_OBJECT_TYPE = 3,
            INVALID_OBJECT_TYPE_ADD_TO_FOLDER = 4,
            NOT_A_CORRECT_FOLDER = 5,
            LINK_ALREADY_EXISTS = 6,
            UNKNOWN_OBJECT_ID = 7,
            NOT_INCOMING_DOCUMENT = 8,
            NOT_A_CORRESPONDENCE = 9,
            INVALID_DOC_REFERENCE = 10,
            BAD_PARAMETERS = 11,
        }

        /// <summary>D26 numbers.</summary>
        public enum D26
        {
            MSG_OPERATION_FAILED = 1,
        }

        /// <summary>MESSAGE_CATEGORY numbers.</summary>
        public enum MESSAGE_CATEGORY
        {
            INFO = 1,
            EXCEPTION = 2,
        }

        /// <summary>MESSAGE_DISPLAY_DURATION numbers.</summary>
        public enum MESSAGE_DISPLAY_DURATION
        {
            FIVE_SECONDS = 1,
        }

        /// <summary>MESSAGE_DISPLAY_POSITION numbers.</summary>
        public enum MESSAGE_DISPLAY_POSITION
        {
            TOP_RIGHT = 1,
        }

        /// <summary>MESSAGE_DISPLAY_TYPE numbers.</summary>
        public enum MESSAGE_DISPLAY_TYPE
        {
            STRICTLY_POP_UP = 1,
        }

        /// <summary>MessageType: the kinds of CEnumerator.MessageType callers read as numbers through CMessage.</summary>
        public enum MessageType
        {
            ERROR = (int)CEnumerator.MessageType.Error,
        }

        /// <summary>MessageCode numbers.</summary>
        public enum MessageCode
        {
            EC00025_Variable_not_initialized = 1,
            TC00001_Unexpected_exception = 2,
            EC00075_Invalid_number_of_tables = 3,
        }

        /// <summary>MessageCore numbers.</summary>
        public enum MessageCore
        {
            DATA_INCONSISTENCY = 9,
            DATABASE_TRANSACTION_FAILED = 2,
            DATA_VALIDATION_FAILED = 3,
            NO_INPUT_FOUND = 4,
        }

        /// <summary>MessageMode numbers.</summary>
        public enum MessageMode
        {
            Debugging = 1,
        }

        /// <summary>Xchange failures, read as message numbers of the business logic.</summary>
        public const int WXC_INVALID_PARAMETERS = 6;
        public const int WXC_INTERNAL_ERROR = 7;
    }
}
