using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Validate values as the callers name them; spellings of one name are aliases.</summary>
        public enum Validate
        {
            Invalid = -1, // CWorkflow.GetWFRoutingMessages (its only user) compares ValidateDataWFRoutingMessages' answer with it: Failure (-1) for a refused input, Success (1) for a good one
        }

        /// <summary>Validation values as the callers name them; spellings of one name are aliases.</summary>
        public enum Validation
        {
            ALPHA_TO_DATE_GRATER_THAN_CURRENT_DATE = 1,
            INVALID_INTERVAL = 2,
            INVALID_MONTH_RULE = 3,
            INVALID_SUNDAY_RULE = 4,
            PAYMENT_DATE_NOT_WITHIN_PAYMENT_TERM_DATE = 5,
            PAYMENT_DISTRIBUTION_NOT_SELECTED = 6,
            REQUEST_CANNOT_BE_NULL = 7,
            System_Exception = 8,
            Task_UnSuccessful = 9,
            User_Not_Found = 10,
            ZERO_ALPHA_BETA_NOT_ALLOWED = 11,
        }

        /// <summary>ValidationMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ValidationMessages
        {
            DB_EXECUTION_ERROR = 1,
            PROC_ERR_MSG = 9,
        }

        /// <summary>Validations values as the callers name them; spellings of one name are aliases.</summary>
        public enum Validations
        {
            MIN_EXISTENCE = 1,
            TRANSMITTAL_VERIFY = 2,
        }

        /// <summary>Validity values as the callers name them; spellings of one name are aliases.</summary>
        public enum Validity
        {
            Valid = 1,
        }

        /// <summary>ValidMenus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ValidMenus
        {
            TSRT_AUCTION = 1,
        }

        /// <summary>ValueJudgeTaskDateAs values as the callers name them; spellings of one name are aliases.</summary>
        public enum ValueJudgeTaskDateAs
        {
            JudgeBySchStart = 1,
        }

        /// <summary>ValueShown values as the callers name them; spellings of one name are aliases.</summary>
        public enum ValueShown
        {
            Yes = 1,
        }

        /// <summary>VareNumbers values as the callers name them; spellings of one name are aliases.</summary>
        public enum VareNumbers
        {
            NOT_USED = 1,
            STATUS_FAILURE = (int)ReturnCode.Failure,
            STATUS_SUCCESS = (int)ReturnCode.Success,
        }

        /// <summary>Vault groups the enums below.</summary>
        public static class Vault
        {
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                Document = 1,
                Output = 2,
            }
        }

        /// <summary>VaultUpload values as the callers name them; spellings of one name are aliases.</summary>
        public enum VaultUpload
        {
            VaultUploaded = Document.UploadStatus.Complete,
        }

        /// <summary>Vendor groups the enums below.</summary>
        public static class Vendor
        {
            /// <summary>VendorStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorStatus
            {
                QuoteInvitationPending = 1,
            }
        }

        /// <summary>VendorManagementMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorManagementMessage
        {
            InvalidRequest = 1,
            RegistrationDetailsRequestVendorFail = 2,
        }

        /// <summary>VendorManagementMessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorManagementMessageID
        {
            SqlException = 1,
            VnDIdValidation = 2,
        }

        /// <summary>VendorManagementSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorManagementSQL
        {
            GetVendorRegisTemplateProperties = 1,
            GetVendorRegisTemplatePropertiesLOV = 2,
            GetVendorRegisterAttachment = 3,
            GetVendorRegisterIndexInfo = 4,
            GetVendorRegisterProperties = 5,
            GetVendorPrequalificationDetailsByOrderId = 6,
        }

        /// <summary>VendorManagementSQLID values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorManagementSQLID
        {
            DeleteVendorRegistrationAttachmentId = 1,
            UpdateVendorRegistrationAttachmentId = 2,
        }

        /// <summary>VendorPO values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorPO
        {
        }

        /// <summary>Message bank numbers of the VALIDATIONS module, read as ints.</summary>
        public static class ValidationsMessages
        {
            public const int MSG_MISSING_PARAMETERS = 1;
        }
    }

    public partial class CEnumeratorBase
    {
        /// <summary>VendorRegistration groups the enums below.</summary>
        public static class VendorRegistration
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                VENDOR_REGISTRATION_ID_NOT_GENERATED = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>VendorRegistrationMessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorRegistrationMessageID
        {
            NovendorRegistration = 1,
            VendorRegistrationIdValidation = 2,
        }

        /// <summary>VendorStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum VendorStatus
        {
            ANY = 1,
        }

        /// <summary>Verfication values as the callers name them; spellings of one name are aliases.</summary>
        public enum Verfication
        {
            Email = 1,
        }

        /// <summary>View groups the enums below.</summary>
        public static class View
        {
            /// <summary>ReturnCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReturnCodes
            {
                VIEW_CONTENT_FETCH_FAILED = 1,
                VIEW_FETCH_FAILED = 2,
            }
        }

        /// <summary>viewCODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum viewCODE
        {
            TimeSheetCustomProperty = 1,
        }

        /// <summary>ViewDoc groups the enums below.</summary>
        public static class ViewDoc
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                IDOC_ID = 1,
                ORDER_ID = 2,
                TRANS_ID = 3,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                DOCUMENT_INFO = 1,
                TRANSMITTAL_ATTACHMENT = 2,
            }
        }

        /// <summary>ViewIndex values as the callers name them; spellings of one name are aliases.</summary>
        public enum ViewIndex
        {
            Default = 1,
        }

        /// <summary>ViewTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ViewTypes
        {
            UTILITY_GRID_VIEW = 1,
            UTILITY_TABLE_SCHEMA = 2,
        }

        /// <summary>VRules values as the callers name them; spellings of one name are aliases.</summary>
        public enum VRules
        {
            TABLE_DATASET_NULL = 1,
        }

        /// <summary>VUApp values as the callers name them; spellings of one name are aliases.</summary>
        public enum VUApp
        {
            DrawingDocType = 1,
            MajorDocType = 2,
            MinorDocType = 3,
            OBSType = 4,
            OtherInputDocumentType = 5,
            WordExcelDocType = 6,
        }
    }
}
