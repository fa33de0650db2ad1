/*
 * Holds numeric message codes as int constants and a few small enums under CEnumerator.Messages,
 * so callers pass a code number rather than text. The constants are compile-time values, so each
 * caller copies the number into its own build, and renumbering one reaches a caller only after
 * that caller is recompiled. Some names are second spellings bound to another constant's value
 * rather than new numbers. The enums sit beside the constants with small numbers of their own, so
 * an enum cast to int can equal an unrelated constant.
 */
using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Messages groups the enums below and the numbers callers read from it directly.</summary>
        public static class Messages
        {
            /// <summary>
            /// The run from 203 to 233 is declared ahead of the run from 1 to 202. Declaration
            /// order has no effect on the values, so a new code must be checked against both runs
            /// to stay unique.
            /// </summary>
            public const int MSG_AREA_NOT_EXIST = 203;
            public const int MSG_APPROVER_NOT_EXIST = 204;
            public const int MSG_SPEC_NOT_EXIST = 205;
            public const int MSG_VENDOR_NOT_EXIST = 206;
            public const int MSG_RESOLVE_DUP_USER = 207;
            public const int MSG_USER_ALREADY_ACTIVE = 208;
            public const int MSG_USERS_ACTIVE_IN_ANOTHER_GROUUP = 209;
            public const int MSG_NOTI_DUP_USER = 210;
            public const int MSG_NOTI_USERS_ACTIVE_IN_ANOTHER_GROUP = 211;
            public const int MSG_CLOSURE_DUP_USER = 212;
            public const int MSG_CLOSURE_USERS_ACTIVE_IN_ANOTHER_GROUP = 213;
            public const int MSG_NO_RECORDS_FOR_UPDATE = 214;
            public const int MSG_SAVE_FAILED = 215;
            public const int MSG_SNAG_NOT_PASSED = 216;
            public const int MSG_SNAG_NAME_EXIST = 217;
            public const int MSG_TYPE_NOT_EXIST = 218;
            /// <summary>
            /// METHOD_FAILURE at 219 and INVALID_REQUEST at 220 sit inside the MSG_ run without
            /// that prefix, so the prefix does not mark which run a code belongs to.
            /// </summary>
            public const int METHOD_FAILURE = 219;
            public const int INVALID_REQUEST = 220;
            /// <summary>
            /// From here on the names use mixed case. Casing is part of a C# identifier, so callers
            /// must write each name exactly as declared.
            /// </summary>
            public const int EmptySubject = 221;
            public const int RFITypeRequired = 222;
            public const int RFICoordinatorRequired = 223;
            public const int ContractReferenceRequired = 224;
            public const int InvalidCoordinator = 225;
            public const int InvalidCostCode = 226;
            public const int CostImpactHasValueButNotChecked = 227;
            public const int InvalidWBS = 228;
            public const int ScheduleImpactHasValueButNotChecked = 229;
            public const int TargetTimeCannotLessThanNow = 230;
            public const int NumberRequired = 231;
            public const int DuplicateRFINo = 232;
            public const int EmptyConversation = 233;
            /// <summary>
            /// The second run starts at 1 and is not contiguous. Numbers such as 6, 17 to 24 and 56
            /// have no constant, so a lookup by number for them finds no name here.
            /// </summary>
            public const int ALREADYCLOSED = 1;
            public const int ApplicationError = 2;
            public const int CANNOT_ATTACH_DOCS_TO_PCK = 3;
            public const int Cannot_complete_request = 4;
            public const int CANNOT_UPDATE_CLOSED_PACKAGE = 5;
            public const int CharNotFound = 7;
            public const int CLASSIFICAITON_TYPE_NOT_AVAILABLE = 8;
            public const int CommitmentNotRetreived = 9;
            public const int CONVERSATION_EMPTY = 10;
            public const int COST_EXCEPTION = 11;
            /// <summary>
            /// Count is an ordinary code with value 12. It is not the number of constants in this
            /// class, which is far larger.
            /// </summary>
            public const int Count = 12;
            public const int CREATE_LINK_URL_UNHANDLED_EXCEPTION = 13;
            public const int DatabaseElement = 14;
            public const int DataNotFound = 15;
            public const int DATA_PROCESS_FAILURE = 16;
            public const int DEPENDENT_BLOCKS_VALUES_FOR_WRENCH_VALUES_NOT_PROVIDED = 25;
            public const int Email_Address_Required = 26;
            public const int EMPTY_OBJECT_PASSED = 27;
            public const int EP_ERROR_STRING = 28;
            public const int EP_ORDER_INPUT_EMPTY = 29;
            public const int EP_TIMESHEET_SUBMISSION_FAILED = 30;
            public const int ERR_DATA_SAVE = 31;
            public const int ERR_DATA_SAVE_LOG_OPERATION = 32;
            public const int ERROR = 33;
            public const int ERROR_ASSIGNMENT_EXIST = 34;
            public const int ERROR_BETA_VALUE_NOT_EXIST = 35;
            public const int ERROR_BUDGETED_DURATION = 36;
            public const int ERROR_CLASSIC_PLAN_REQUIRED = 37;
            public const int ERROR_FORECAST_DURATION_EDIT = 38;
            public const int ERROR_FORECAST_FINISH_DATE = 39;
            public const int ERROR_FORECAST_TO_DATE = 40;
            public const int ERROR_INCORRECT_TASK_DATA = 41;
            public const int ErrorInput = 42;
            public const int ERROR_NO_INPUT_TABLE = 43;
            public const int ErrorOccured = 44;
            public const int ERROR_PROJECT_RESOURCE_NOT_ASSIGNED = 45;
            public const int ERROR_REMAINING_DURATION = 46;
            public const int ERRRORINPUTPARAMETERS = 47;
            public const int EXCEED_CALENDAR_RANGE = 48;
            public const int EXCEPTION = 49;
            /// <summary>
            /// Exception takes EXCEPTION's value, 49, so the two names compare equal. A switch with
            /// a case for each of them fails to compile as a duplicate case label, and the same
            /// holds for every alias below.
            /// </summary>
            public const int Exception = EXCEPTION;
            public const int EXCEPTION_MESSAGE = 50;
            public const int ExceptionMessage = EXCEPTION_MESSAGE;
            public const int EXCEPTION_MSG = 51;
            public const int EXCEPTION_OCCURED = 52;
            public const int ExceptionOccured = EXCEPTION_OCCURED;
            /// <summary>
            /// Exception_Occurred is a separate code, 53. It does not share a value with
            /// EXCEPTION_OCCURED or its alias ExceptionOccured, which are both 52.
            /// </summary>
            public const int Exception_Occurred = 53;
            public const int ExpiredLink = 54;
            public const int FETCH_FROM_PRCHV_CALENDAR_DETAIL_FAILED = 55;
            public const int Genealogy_Not_Found = 57;
            public const int General = 58;
            public const int GET_ATMOS_URL_FAIL = 59;
            public const int GET_IN_PM_WS_GET_ORDER_FAILED = 62;
            public const int Hierarchy_Not_Yet_Set_Up = 63;
            public const int IDOC_ALREADY_USED = 65;
            public const int IDOC_NOT_EXISTS = 66;
            public const int IDOC_NOT_INTRNLLY_RELEASED = 67;
            public const int IDOC_ORDER_NOT_SAME_AS_PCK = 68;
            public const int IDOCS_CANNOT_ATTACHED_MORE_ONCE_PCK = 69;
            public const int InputParametersNull = 70;
            public const int InsufficientInformation = 72;
            public const int INVALID_DATA = 73;
            public const int INVALID_DATA_REQUEST = 74;
            public const int InvalidEmailId = 76;
            public const int InvalidFileId = 77;
            public const int InvalidFunctionParam = 78;
            public const int InvalidId = 79;
            public const int INVALID_INPUT = 80;
            /// <summary>
            /// InvalidInput is INVALID_INPUT, 80, under a second spelling. invalid_parameter at 81
            /// and INVALID_PARAMETERS at 82 are distinct codes, not aliases of it.
            /// </summary>
            public const int InvalidInput = INVALID_INPUT;
            public const int invalid_parameter = 81;
            public const int INVALID_PARAMETERS = 82;
            public const int INVALIDRFI = 83;
            public const int INVALID_TEMPLATE_INFO_KEYS = 84;
            public const int InvalidXChangeId = 85;
            public const int irregular_minute_resume_permission = 86;
            public const int LinkInvalidOrExpired = 87;
            public const int LinkOTPNotRequired = 88;
            public const int MAILTOMASTER_FAILURE = 89;
            public const int MAILTOMASTER_INSUFFICIENT_MAIL_INFO_FAILURE = 90;
            /// <summary>
            /// The number inside these names differs from the constant's value:
            /// Message_137_Invalid_OperationId is 93 and Message_1_ApplicationError is 98. Callers
            /// receive the value, not the number written in the name.
            /// </summary>
            public const int Message_137_Invalid_OperationId = 93;
            public const int Message_142_SignedOffMsg = 94;
            public const int Message_144_PartAlreadyObsoleted = 95;
            public const int Message_145_AlreadyWaitingForApproval = 96;
            public const int Message_154_PartNoDoesNotExist = 97;
            public const int Message_1_ApplicationError = 98;
            public const int Message_88_PartNoIsCreatedInAnotherPlant = 99;
            public const int Message_99_RejectionFailed = 100;
            public const int MethodException = 101;
            public const int MinTableCountRequired = 102;
            public const int minute_held_by_another_user = 103;
            public const int minutes_already_on_hold = 104;
            public const int minutes_already_part_of_held_meeting = 105;
            public const int minutes_not_on_hold = 106;
            public const int MISSING_INPUT_DATA = 107;
            /// <summary>
            /// MissingInputData follows MISSING_INPUT_DATA, so both are 107 and a check against
            /// either name matches the same code.
            /// </summary>
            public const int MissingInputData = MISSING_INPUT_DATA;
            public const int MobieNoRequired = 108;
            public const int ModuleError = 109;
            /// <summary>
            /// MSG_000_Error_Encountered_With_Msg is 110, not 0. As with the Message_ names above,
            /// the digits after MSG_ do not give the value.
            /// </summary>
            public const int MSG_000_Error_Encountered_With_Msg = 110;
            public const int MSG_001_No_Data_In_The_Object_To_Perform_Operation = 111;
            public const int MSG_002_Invalid_Data_In_The_Input_Dataset = 112;
            public const int MSG_026_Unable_To_Update_Information = 113;
            public const int MSG_156_VALID_XREF = 114;
            public const int MSG_169_NO_ACTIVE_CHAR_LIST = 115;
            public const int MsgDataError = 116;
            public const int MsgSystemError = 122;
            public const int NoData = 123;
            public const int NO_DATA_SELECTED = 124;
            public const int No_DataSet = 125;
            public const int No_DataSet_Configuration = 126;
            public const int no_minutes_action_holding_permission = 128;
            public const int no_minutes_action_resume_permission = 129;
            public const int NO_PACKAGE_FOUND = 131;
            public const int NORECORD_FOUND = 132;
            public const int no_such_minutes_found = 133;
            public const int NOT_AUTHORISED_ORDERS_SUBMIT = 134;
            public const int NOT_AUTHORISED_RECORDS_REJECT = 135;
            public const int NOT_AUTHORISED_RECORDS_SUBMIT = 136;
            public const int NOT_INVOLVED_IN_REVIEW = 137;
            public const int NULL_EXPRESSION = 138;
            public const int NullObject = 139;
            public const int Order_Not_Found = 140;
            public const int OTP_Expired = 141;
            public const int OTP_Required = 142;
            public const int OTPSendInLessThreeMinutes = 143;
            public const int OTPSentAlready = 144;
            public const int Password_Required = 145;
            public const int PERSONAL_FOLDER_INVLD = 146;
            public const int PERSONAL_FOLDER_LINK_NOT_AVAILABLE = 147;
            public const int PERSONAL_FOLDER_NOT_AVAILABLE = 148;
            public const int PERSONAL_FOLDER_OBJECT_NOT_AVAILABLE = 149;
            public const int PERSONAL_FOLDER_REQD = 150;
            public const int PresentationException = 151;
            public const int ProcessingFailed = 152;
            public const int ProjectTypesNotSaved = 154;
            public const int QUERY_COMP_DT_EARLIER_THAN_FORECAST_DT = 155;
            public const int QUERY_COMP_DT_EARLIER_THAN_PACK_CRT_DT = 156;
            public const int QUERY_COMP_DT_EARLIER_THAN_TDT = 157;
            public const int QUERY_FORECAST_DT_EARLIER_THAN_PACK_CRT_DT = 158;
            public const int REQ_SNAG = 159;
            public const int RequestNull = 160;
            public const int REQUIRED_PARAMETER = 161;
            public const int RFIDETAILEMPTY = 163;
            public const int SaveCertificateOfPayment = 165;
            public const int SQL_ERROR = 166;
            public const int SystemError = 167;
            /// <summary>
            /// system_error is defined as SystemError, so it is 167 and follows SystemError if that
            /// constant is renumbered. This alias never needs a separate update.
            /// </summary>
            public const int system_error = SystemError;
            public const int SystemIdNotFound = 168;
            public const int TemplateFileNotAvailable = 169;
            public const int TemplateRegisterIndexNotAvailable = 170;
            public const int TemplateToEditNotAvailable = 171;
            public const int TENDER_BIDEVAL_MEMBER_IS_NOT_SELECTED = 172;
            public const int TENDER_CANNOT_REMOVED_BECAUSE_OF_WORKINGPAPER_LINKED_IS_EXIST = 173;
            public const int TENDER_MANAGEMENT_TEAM_CANNOT_BE_NULL = 174;
            public const int THRALL_WORKING_PROCESS_COMPLETED = 175;
            public const int THREE_TABLE_NOT_AVAIL = 176;
            public const int TIMESHEET_EP_SIGNOFF_INPUT_EMPTY = 177;
            public const int Unable_to_get_OTP_ID = 179;
            public const int UncaughtException = 181;
            public const int Unexpected_error = 182;
            public const int UNEXPECTED_ERROR_HAS_OCCURED_WHILE_SAVING_TENDER_MANAGEMENT_TEAM = 183;
            public const int UNEXPECTED_ERROR_HAS_OCCURED_WHILE_VALIDATING_SAVE_TENDERMANAGEMENT_TEAM_DATA = 184;
            public const int UnhandledException = 185;
            public const int UploadFailed = 186;
            public const int USER_CANNOT_CLOSERFI = 187;
            public const int user_can_not_take_minute_action = 188;
            public const int VALIDATE_IN_DATASET_NULL = 189;
            public const int VALIDATE_IN_TABLES_COUNT_0 = 190;
            public const int VCF_FILE_IS_NOT_PDF = 191;
            public const int VCF_FILE_NOT_FOUND = 192;
            public const int VCF_INPUT_IS_INVALID = 193;
            public const int VCF_INVALID_SERVER_CONFIGURATION = 194;
            public const int VendorRegistrationHeaderNotAvailable = 195;
            public const int VendorRegistrationNotAvailable = 196;
            public const int WBS_NoDataFound = 197;
            public const int WorkflowInputMissing = 198;
            public const int WRENCH_TEMPLATE_NOT_CONFIGURED = 199;
            public const int Wrong_OTP = 200;
            public const int XChangeNotEnabled = 201;
            /// <summary>
            /// X_MUST_NOT_BE_EMPTY ends this run at 202, one below MSG_AREA_NOT_EXIST at 203, so
            /// the two runs meet without overlap. A new code numbered 203 or above would collide
            /// with the first run.
            /// </summary>
            public const int X_MUST_NOT_BE_EMPTY = 202;
            /// <summary>BL groups the enums below.</summary>
            public static class BL
            {
                /// <summary>TS values as the callers name them; spellings of one name are aliases.</summary>
                public enum TS
                {
                    /// <summary>
                    /// BL.TS.InputInvalid is 1 and has its own enum type, so it does not compare
                    /// with the int constants without a cast. Cast to int it gives 1, the same
                    /// number as ALREADYCLOSED.
                    /// </summary>
                    InputInvalid = 1,
                }
                /// <summary>WBS values as the callers name them; spellings of one name are aliases.</summary>
                public enum WBS
                {
                    // 1 is BL.TS.InputInvalid, which CWorkBreakdownStructure.CreateWBS also asks of BL: this one takes a number of its own.
                    LinkOrderError = 3,
                }
            }
            /// <summary>MessageTuning values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageTuning
            {
                /// <summary>
                /// Values start at 1, so default(MessageTuning), which is 0, matches neither
                /// member. An unassigned field of this type therefore holds a value with no name.
                /// </summary>
                ATTACH_AND_REPLACE_ALL = 1,
                UNCHANGED = 2,
            }
            /// <summary>WBS values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBS
            {
                /// <summary>
                /// This is Messages.WBS, a different type from BL.WBS. Code inside Messages but
                /// outside BL that writes WBS gets this one, and must qualify BL.WBS to reach the
                /// other. DataSetInvalid and BL.TS.InputInvalid are both 1, but they cannot be
                /// compared directly without casts.
                /// </summary>
                DataSetInvalid = 1,
            }
            /// <summary>Message numbers named by the kind of message (read as int).</summary>
            public enum MessageType
            {
                /// <summary>
                /// Values run from 1 to 3, so 0 has no name here. For example,
                /// (int)MessageType.ERROR_OCCURRED is 3, equal to
                /// Messages.CANNOT_ATTACH_DOCS_TO_PCK, so once the value is read as int the number
                /// alone no longer tells which name produced it.
                /// </summary>
                DATA_NOT_PROVIDED = 1,
                JOINTMEASUREMENTSHEET_HAS_BEEN_REJECTED = 2,
                ERROR_OCCURRED = 3,
            }
        }
    }
}
