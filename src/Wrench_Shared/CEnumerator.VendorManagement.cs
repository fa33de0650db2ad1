using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>VendorManagement groups the enums below and the numbers callers read from it directly.</summary>
        public static class VendorManagement
        {
            public const int GET_ORDERID_FROM_VEN_ID = 1;
            public const int SUBMIT_PREQUALIFICATION_REQUEST_INPUT_INVALID = 2;
            /// <summary>AuthenticationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum AuthenticationStatus
            {
                AUTHENTICATION_STATUS = 1,
                OTP_Verified = 2,
                Pending_OTP_Verification = 3,
            }
            /// <summary>DBQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum DBQueries
            {
                DeleteVendorRegisterIndex = 1,
                LogGetPrequalificationRequestDetail = 2,
                UpdatePrequalificationRequestDetail = 3,
                UpdateVendorRegisterIndex = 4,
            }
            /// <summary>GuestAccessTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum GuestAccessTypes
            {
                PreQualification = 1,
            }
            /// <summary>GuestState values as the callers name them; spellings of one name are aliases.</summary>
            public enum GuestState
            {
                Verified = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                PrequalificationDetails = 1,
                PREQUALIFICATION_DTL_ID = PrequalificationDetails,
                PREQUALIFICATION_ID = VendorPrequalification,
                PrequalificationOperationLog = 4,
                RegistrationOperationLog = 5,
                VendorPrequalification = 6,
                VendorRegistration = 7,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                ApproveVendor = 1,
                CancelVendorPQ = 2,
                FwdApprovedVendor = 3,
                FwdRegistration = 4,
                FwdRejectedVendor = 11,
                InviteResendPQ = 6,
                PreQualification = 7,
                PreQualVendor = 8,
                Registration = 9,
                ReInviteVendor = 10,
                RejectVendor = 5, // CVendorManagement.RejectVendorRegistration frames the rejection, an external mail to the vendor (EXT_MAIL_TYPE 1), with the literal 5
            }
            /// <summary>MessageCatalogue values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCatalogue
            {
                InvalidRequestObject = 1,
                ProcessPrequalificationRequestException = 2,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                DUPLICATE_VENDOR_NOT_ALLOWED = 1,
                EMAILID_ALREADY_EXISTS = 2,
                ERROR_GENERATING_ID = 3,
                ERROR_IN_DATABASE_OPERATION = 4,
                ExceptionOccured = 5,
                FOUND_RETURN_CODE_BUT_ACTUAL_DATA_NOT_FOUND = 6,
                GENERAL_EXCEPTION = 7,
                InvalidPrequalification = 8,
                InvalidScore = 9,
                InvalidStatus = 10,
                NATIVE_SERVERID_NOT_FOUND = 11,
                NoDtlsDataFound = 12,
                NoPreqDataFound = 13,
                NullObject = 14,
                OBJECTS_NULL = 15,
                OOBJECT_NULL_VENDORREGISTRATION = 16,
                PAST_DATES_NOT_ALLOWED = 17,
                PREQUALIFICATION_NUMBER_ALREADY_EXIST = 18,
                ProgressNotSaveable = 19,
                SubmissionDueDate = 20,
                TEMPLATE_NOT_EXIST = 21,
                TEMPLATE_STANDARD_FILE_NOT_UPLOADED = 22,
                VENDOR_NOT_EXIST = 23,
                VENDORTEMPLATEID_MANDATORY = 24,
            }
            /// <summary>OperationID values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationID
            {
                PrequalifyingVendorAdded = 1,
                PrequalifyingVendorDeleted = 2,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Certified = 1,
                CREATE = 2,
                Edit = 3,
                ProcessPrequalification = 4,
                PUBLISH = 5,
                ReadPrequalification = 6,
                REGISTRATION_INSERT = 7,
                REJECT_VENDOR_REGISTRATION = 8,
                Remove = 9,
                RemovePrequalification = 10,
                SubmitVendor = 11,
                SubmitVendorPrequal = 12,
                Submit_Vendor_Registration = 13,
                Update = 14,
                UpdatePrequalification = 15,
                UpdateSubmitVendorPrequal = 16,
                UpdateVendorPrequal = 17,
            }
            /// <summary>Parameters values as the callers name them; spellings of one name are aliases.</summary>
            public enum Parameters
            {
                REGISTER_NAME = 1,
                REGISTER_URL = 2,
                REMARKS = 3,
                TEMPLATE_ID = 4,
                VENDOR_REGISTER_INDEX_ID = 5,
                VendorRegistrationIndexId = 6,
            }
            /// <summary>PrebidStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum PrebidStatus
            {
                Deadline = 1,
                Ongoing = 2,
                Submitted = 3,
            }
            /// <summary>PrequalificationHeaderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum PrequalificationHeaderStatus
            {
                Disqualified = 1,
                Qualified = 2,
            }
            /// <summary>PrequalificationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum PrequalificationStatus
            {
                Disqualified = 1,
                Qualified = 2,
                Saved = 3,
                Submited = 4,
            }
            /// <summary>Progress values as the callers name them; spellings of one name are aliases. A vendor is approved as
            /// PrequalificationStatus.Qualified, declined as Disqualified and submitted as Submited; a published prequalification
            /// (Status.PUBLISHED) is validated.</summary>
            public enum Progress
            {
                Approved = 2,
                Declined = 1,
                Submitted = 4,
                Terminated = 5,
                Validated = 3,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                NEXTIDENTIFIERS = 1,
                ReadPrequalificationDetails = 2,
                ReadPrequalificationDetailStatus = 3,
                ReadPrequalificationHeader = 4,
                RemovePrequalificationAccessToStaff = 5,
                RemovePrequalificationAccessToVendors = 6,
                RemovePrequalificationDetail = 7,
                RemovePrequalificationHeader = 8,
                RemovePrequalificationProperties = 9,
            }
            /// <summary>RegistrationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RegistrationStatus
            {
                Approved = 1,
                Certified = 7,
                Confirmed = 3,
                Declined = 4,
                Pending = 5,
                /// <summary>A submitted registration not yet certified: SubmitVendorRegistration writes it as Status.PendingApproval, the status RejectVendorRegistration refuses or takes, and CertifyVendorRegistration takes it as UnCertified.</summary>
                UnCertified = Status.PendingApproval,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                CanReject = 1,
                Certify = 2,
                CreateTemplate = 3,
                CREATE_VENDOR_PREQUALIFICATION = 4,
                Edit = 5,
                OBJECT_SECURITY_VENDOR_REGISTRATION = 6,
                OBJECT_SECURITY_VENDOR_SUPPLY = 7,
                PROJECT_SECURITY = 8,
                PUBLISH = 9,
                UpdatePrequalificationInfo = 10,
            }
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                PrequalificationDtlsScore = 1,
                PrequalificationPropertyScore = 2,
                PrequalificationStatus = 3,
                SelectPrequalDetailCountQualified = 4,
                SelectPrequalificationHeader = 5,
                TotalPropertyScore = 6,
                VALIDATE_PREQUALIFICATION_DETAIL = 7,
                VALIDATE_PREQUALIFIED_VENDORS = 8,
            }
            /// <summary>SqlIds values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlIds
            {
                GET_VENDOR_REGISTRATION_ATTACHMENTS = 1,
                GET_VENDOR_REGISTRATION_BY_ID = 2,
                GET_VENDOR_REGISTRATION_DETAILS_BY_ID = 3,
                GET_VENDOR_REGISTRATION_TEMPLATE = 4,
                GET_VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV = 5,
                UPDATE_VENDOR_REGISTRATION_HEADER = 6,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                SelectVendorRegistrationDtl = 1,
                SelectVendorRegistrationHdr = 2,
                UpdateVendorRegistrationHdr = 3,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Open = 1,
                PendingApproval = 2,
                PUBLISHED = 3,
                REJECTED = 4,
                Returned = 5,
            }
            /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperations
            {
                Invitation = 1,
                PrequalificationApprove = 2,
                PrequalificationReject = 3,
            }
            /// <summary>Table values as the callers name them; spellings of one name are aliases.</summary>
            public enum Table
            {
                VENDOR_REGISTER_INDEX = 1,
            }
            /// <summary>VENDOR_PREQUALIFICATION_DTL_STATUS values as the callers name them; spellings of one name are aliases.</summary>
            public enum VENDOR_PREQUALIFICATION_DTL_STATUS
            {
                OPEN = 1,
            }
            /// <summary>VENDOR_PREQUALIFICATION_STATUS values as the callers name them; spellings of one name are aliases.</summary>
            public enum VENDOR_PREQUALIFICATION_STATUS
            {
                OPEN = 1,
            }
            /// <summary>VendorPrequalificationMailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorPrequalificationMailType
            {
                VendorCancelied = 1,
                VendorNotice = 2,
            }
            /// <summary>VendorPrequalificationOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorPrequalificationOperations
            {
                // A vendor taken off is the one ValidateUpdatePrequalificationDetails (CVendorManagement.ValidateUpdatePrequalificationDetails) reads as PrequalifyingVendorDeleted, not its Added (1).
                Remove = OperationID.PrequalifyingVendorDeleted,
                Removed = 2,
                Update = 3,
            }
            /// <summary>VendorPrequalificationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorPrequalificationStatus
            {
                Initiated = 1,
                UnderReview = 2,
            }
            /// <summary>VendorPrequalificationStatusDetail values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorPrequalificationStatusDetail
            {
                Removed = 1,
            }
            /// <summary>VendorRegisterIndexOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorRegisterIndexOperation
            {
                Add = 1,
                Delete = 3,
                Edit = 2,
            }
            /// <summary>VendorRegistrationProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorRegistrationProperties
            {
                VENDOR_DETAILS = 1,
                VENDOR_REGISTRATION_ATTACHMENTS = 2,
                VENDOR_REGISTRATION_TEMPLATE = 3,
                VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV = 4,
            }
            /// <summary>VendorRegistrationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorRegistrationStatus
            {
                PASSWORD_VALIDATED = 1,
            }
        }
    }
}
