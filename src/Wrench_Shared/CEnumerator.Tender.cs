using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Tender groups the enums below and the numbers callers read from it directly.</summary>
        public static class Tender
        {
            /// <summary>AdditionalInformation: the origin kinds of a tender's additional information.</summary>
            public static class AdditionalInformation
            {
                /// <summary>FormType: the form the additional information comes from.</summary>
                public enum FormType
                {
                    EForm = 1,
                }
            }
            /// <summary>TenderOperations: operations logged on a tender.</summary>
            public enum TenderOperations
            {
                Obsolete = 1,
            }
            public const int INPUT_PARAMETER_INVALID = 20230;
            public const int DATA_NOT_AVAILABLE = 20231;
            public const int ERROR_ID = 20232;
            public const int TENDER_CANCELLED = 20233;
            public const int ALRDAY_CLOSED = 20234;
            public const int ENQUIRY = (int)Mail.MailOperationList.ENQUIRY;
            public const int VENDOR_NOTIFICATION = (int)TenderMailSubOperation.VENDOR_NOTIFICATION;
            public const int VENDOR_BID_CLOSE = (int)TenderMailSubOperation.VENDOR_BID_CLOSE;
            public const int DeleteBidHeaderCurrency = 1;
            public const int DeleteBidHeaderOtherCharges = 2;
            public const int DeleteBidHeaderPartial = 3;
            public const int DeleteBidHeaderTC = 4;
            public const int DeleteBidVendorComm = 5;
            public const int DeleteTenderBid = 6;
            public const int GetLiveBidSessionDetail = 7;
            public const int GetTenderDetailForBid = 8;
            public const int S_UpdateTenderBid = 9;
            /// <summary>BIDOPERATION values as the callers name them; spellings of one name are aliases.</summary>
            public enum BIDOPERATION
            {
                Revise = 1,
            }
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                AGREEMENT = 1,
                Manual = 2,
                Online = 3,
                OPEN = 4,
                PURCHASE = 5,
                PURCHASE_ORDER = 6,
                SALES = 7,
                /// <summary>CreateBid's auction, whose bid keeps the session it is made in: the reverse auction of category 2 (TenderTypes.OVERALL).</summary>
                SINGLESQUID = 2,
            }
            /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
            public enum Columns
            {
                RECOMMENDATION_ID = 1,
                TENDER_ID = 2,
            }
            /// <summary>DataType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataType
            {
                BidSettings = 1,
                BillOfQuantityItems = 2,
                QuotationRequestDetails = 3,
                TenderBidEvaluatorDetails = 4,
                TenderDetails = 5,
                TenderLocation = 6,
                TenderManagementTeamDetails = 7,
                TenderSpecialization = 8,
                VendorDetails = 9,
            }
            /// <summary>eManageTender values as the callers name them; spellings of one name are aliases.</summary>
            public enum eManageTender
            {
                NoProject = 1,
                Project = 2,
            }
            /// <summary>eTenderSubmission values as the callers name them; spellings of one name are aliases.</summary>
            public enum eTenderSubmission
            {
                Cancelled = 1,
                Draft = 2,
                Submitted = 3,
                Withdrawn = 4,
            }
            /// <summary>Exceptions values as the callers name them; spellings of one name are aliases.</summary>
            public enum Exceptions
            {
                ALREADY_ACCEPTED_TENDER = 1,
                ALREADY_BEEN_ADDED = 2,
                ALREADY_BEEN_DECLINED = 3,
                ALREADY_DECLINED_TENDER = 4,
                BID_CLOSED = 5,
                BID_SUBMISSION_DATE_OVER = 6,
                CANT_REVERT_TENDER_CLOSED = 7,
                INVITATION_EXPIRED = 8,
                OBID_NULL = 9,
                REV_NOT_RECEIVE_INVITATION = 10,
                TENDER_NOT_EXIST = 11,
                TENDER_NOT_PUBLISHED = 12,
                UNEXPECTED_EROR = 13,
            }
            /// <summary>FieldsName values as the callers name them; spellings of one name are aliases.</summary>
            public enum FieldsName
            {
                LOCATION = 1,
                SPECIALISATION = 2,
                TENDER_INTERNAL_DISTRIBUTION = 3,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                BID = BID_ID,
                BID_ATTACHMENT = 2,
                BidAttachmentID = BID_ATTACHMENT,
                BID_DTL = 4,
                BID_ID = 5,
                BID_PARTICIPANT_ID = 6,
                OPERATION_LOG = 7,
                OperationLogId = OPERATION_LOG,
                PK_ID = TENDER_ATTACHMENT,
                RECOMMENDATION = 10,
                RECOMMENDATION_ATTACHMENT = 11,
                TENDER = 12,
                TENDER_ATTACHMENT = 13,
                TENDER_BID_DTL = BID_DTL,
                TENDER_BID_PARTICIPANTS_ID = BID_PARTICIPANT_ID,
                TENDER_BOQ = 16,
                TenderBOQID = TENDER_BOQ,
                TENDER_ID = TENDER,
                TENDER_RECOMMENDATION = RECOMMENDATION,
                TENDER_VENDOR = 20,
                TENDER_VENDOR_ID = TENDER_VENDOR,
            }
            /// <summary>MailSubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperation
            {
                TenderCompleted = 1,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                BusinessRuleValidationForTenderStatus = 1,
                EXCEPTION_FUNCTION = 2,
                MSG_ATTACHMENT_DESCRIPTION = 3,
                MSG_INVALID_TENDER_STATUS = 4,
                MSG_PARAM_MISSING = 5,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                BID_AVAILABLE = 1,
                BID_CLOSING_DATE = 2,
                BID_SUBMISSION_DATE_PAST = 3,
                BID_VENDOR_INACTIVE = 4,
                BID_VENDOR_STATUS_IS_ACTIVE = 5,
                BID_VENDOR_STATUS_IS_CANCELLED = 6,
                BID_VENDOR_STATUS_IS_COMPLETED = 7,
                CLOSED = 8,
                ERROR = 9,
                EXCEPTION = 10,
                GUI_VALIDATION = 11,
                NO_RECORDS = 12,
                NULL = 13,
                PROCEED_VENDOR = 14,
                RECOMMENDATION_EXISTS = 15,
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                ADD_TENDER_MANAGEMENT_TEAM = 1,
                COPY_VENDORS = 2,
                DELETE_TENDER_MANAGEMENT_TEAM = 3,
                UPDATE_VENDOR_COST = 4,
            }
            /// <summary>OPERATIONS values as the callers name them; spellings of one name are aliases.</summary>
            public enum OPERATIONS
            {
                AuctionClose = 1,
                Publish = 2,
                VendorResponsibility_Provide_Quote = 3,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                AcceptTender = 1,
                // ManageBidDetails writes the bid lines and split-ups that ValidateManageBidDetails checks under the names of
                // CEnumerator.Operations: new lines SCRATCHBID, revised lines BIDDETAILS, new split-ups BIDSPLITUPDETAILS (checked
                // against the rate types) and revised ones BIDSPLITUPTYPE (checked against the line's split-up).
                ADD = CEnumerator.Operations.SCRATCHBID,
                ADD_SPLIT_UP = CEnumerator.Operations.BIDSPLITUPDETAILS,
                Reject = 4,
                REVISED = CEnumerator.Operations.BIDDETAILS,
                REVISED_SPLIT_UP = CEnumerator.Operations.BIDSPLITUPTYPE,
                LOG_BUYER_TENDER = 8,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                ADD_INVITATION_ACCEPTED_STATUS = 1,
                BID_CLOSING_DATE = 30188,
                GET_LIST = 3,
                GET_TENDER_DETAILS = 4,
                GET_VENDOR_DETAILS_FOR_ACCEPT = 5,
                GET_VENDOR_INFORMATION_FOR_ACCEPT = 6,
                UPDATE_TENDER_STATUS = 7,
                UPDATE_VENDOR_STATUS = 8,
            }
            /// <summary>Query values as the callers name them; spellings of one name are aliases.</summary>
            public enum Query
            {
                CHECK_AUTH_USER_ID = 1,
                CHECK_AUTH_USER_ID_TENDER_TEAM = 2,
                GET_TENDER = 3,
                GET_VENDOR = 4,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ADD_AND_EDIT_TENDERS = 1,
                Full = 2,
                Modify = 3,
                NOMINAL = 4,
                TENDER_ACTIONS = 5,
                TENDER_ACTIONS_AWARD = 6,
                TENDER_ACTIONS_PUBLISHER = 7,
                TENDER_ACTIONS_QUALIFICATION = 8,
                TENDER_ACTIONS_REJECT = 9,
                TENDER_ACTIONS_REOPEN = 10,
                TENDER_ACTIONS_ROLLBACK = 11,
                UPDATE = 12,
                // CreateRecommendation asks the right to update the recommendations as UPDATE: the Edit right of the object type (CAN_EDIT).
                Edit = UPDATE,
            }
            /// <summary>Source values as the callers name them; spellings of one name are aliases.</summary>
            public enum Source
            {
                IDOC = 1,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_TENDER_BY_TENDER_ID = 1,
                GET_TENDER_DETAIL_BY_TENDER_ID = 2,
                GET_TENDER_ID_DATA_BY_TENDER_ATTACHMENT_ID = 3,
                GET_TENDER_ID_DATA_BY_TENDER_BOQ_ID = 4,
                GET_TENDER_ID_DATA_BY_TENDER_VENDOR_ID = 5,
                GetTenderInfo = 6,
                UPDATE_TENDER_BOQ_STATUS = 7,
            }
            /// <summary>SQLS values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLS
            {
                GET_ITEM_AMOUNTS_QV = 1,
                GET_VERIFY_RECHECK = 2,
                IS_REVERSE_BID_EXIST = 3,
                UPDATE_BID_SPLIT_UP = 4,
                UPDATE_REVISED_BID = 5,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                CHECK_VENDOR_TENDER_INVITED = 1,
                CREATE_BID_EXISTS = 2,
                GetBidHeader = 3,
                GET_TENDER_INFO_AND_VENDOR_INFO = 4,
                GetTenderStatus = 5,
                LIST_TENDER_FORM_VENDOR = 6,
                ResetQuoteTotal = 7,
                SetOriginStatusAndTimeStampIntoVendorResponsibility = 8,
                UPDATE_SSQUID_BID = 9,
                UpdateTenderDetails = 10,
                VALIDATE_BID_CREATE = 11,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                APPOINTED_AGENCY_EXPIRED = 1,
                APPOINTED_AGENCY_STRICTWARNING = 2,
                APPOINTED_AGENCY_WARNING = 3,
                APPOINTED_VENDOR = 4,
                Approved = TenderStatus.Approved,
                AWARDED = 6,
                CLOSED = CEnumerator.TenderStatus.Closed,
                Completed = 8,
                Opened = 9,
                Published = CEnumerator.TenderStatus.Published,
                Reopened = 11,
                Rescinded = 12,
            }
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                Draft = CEnumerator.TenderStatus.Draft,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                TENDER_RECOMMENDATION = 1,
            }
            /// <summary>TeamLogOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum TeamLogOperations
            {
                TENDER_SUBMITTED = 1,
            }
            /// <summary>TeamOperationsPermission values as the callers name them; spellings of one name are aliases.</summary>
            public enum TeamOperationsPermission
            {
                AnyTeamMemberOnly = 1,
                BidDraftingManager = 2,
                BidDraftsOnly = 3,
                BidEvaluationCreator = 4,
                BidEvaluationManager = 5,
                BidReviewManager = 6,
                CanRemove = 7,
                COMPLETE_DOCUMENT = 8,
                EDITVENDORPROCUREMENT = 9,
                FinalDecisionMakersOnly = 10,
                ID_AllowToAddRFI = 11,
                ISSUE_TENDER = 12,
                IsTenderCreator = 13,
                NORMAL = 14,
                ObsoleteTender = 15,
                Outsourced = 16,
                POST_TENDERS_TO_VENDORS = 17,
                Publish = 18,
                SalesProfessional = 19,
                Submit = 20,
                TechAndRisk = 21,
                Update = 22,
                VIEW_BOQ = 23,
                ViewCommitmentCost = 24,
                ViewTenderDetails = 25,
            }
            /// <summary>TenderBidEvaluatorsOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderBidEvaluatorsOperations
            {
                // ManageTenderBidEvaluators adds an evaluator on the literal 49 and removes one on 50.
                INSERT = 49,
                TENDER_BID_EVAL_OTP = 50,
            }
            /// <summary>TenderCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderCategory
            {
                Service = 1,
                Supply = 2,
                Work = 3,
                BQTender = 4,
                EForm = 5,
            }
            /// <summary>TenderMailSubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderMailSubOperation
            {
                AwardApprovalSubmitted = 1,
                BidSubmittedFromVendor = 2,
                CounterApprovalPendingReminder = 3,
                CounterApproved = 4,
                CounterRejected = 5,
                CounterSent = 6,
                DocumentUpdated = 7,
                InternalUserRemoved = 8,
                MatReqApproved = 9,
                MatReqRejected = 10,
                MatReqSubmitForVerification = 11,
                POApprovalPendingReminder = 12,
                POApproved = 13,
                POCancelRequest = 14,
                POIssue = 15,
                POOnHold = 16,
                POUpdated = 17,
                PRApprovalPendingReminder = 18,
                REGISTER_INTEREST = 19,
                RevIndustryForwardPreviewRequest = 20,
                SendRespone = 21,
                SubmitQueries = 22,
                SwitchedTenderToNegotiation = 23,
                SwitchedTenderToReverse = 24,
                SwitchedTenderToSpot = 25,
                TenderAwarded = 26,
                TenderCancelled = 27,
                TenderClosed = 28,
                TenderCreation = 29,
                TenderObsoleted = 30,
                TenderPublishing = 31,
                TenderRepublishing = 32,
                TenderTimeExtended = 33,
                VendorApprovalApproved = 34,
                VendorApprovalRejected = 35,
                VendorRemovedRestricted = 36,
                VendorRemovedUnqualified = 37,
                VENDOR_NOTIFICATION = 20228,
                VENDOR_BID_CLOSE = 20229,
            }
            /// <summary>TenderManagementTeamOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderManagementTeamOperations
            {
                INSERT = 1,
                /// <summary>The removal of a member (TENDERMANAGEMENT #2033): ValidateManageTenderManagementTeam reads it as Operation.DELETE_TENDER_MANAGEMENT_TEAM.</summary>
                UPDATE = Operation.DELETE_TENDER_MANAGEMENT_TEAM,
            }
            /// <summary>TenderQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderQueries
            {
                GET_MIN_VENDOR_BID_RATE_AMOUNT = 1,
                GET_TENDER_COMPARISION_BID_DETAILS = 2,
                GET_TENDER_COMPARISION_BID_SUMMARY = 3,
                GET_TENDER_COMPARISION_DETAILS = 4,
                GET_VENDOR_BOQ_BID_RATE_RATE = 5,
                GET_VENDOR_BOQ_BID_TAX_PERCENTAGE_RATE = 6,
                GET_VENDOR_BOQ_BID_TAX_RATE = 7,
                UPDATE_TENDER = 8,
            }
            /// <summary>TenderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderStatus
            {
                CANCEL = 30,
                CLOSED = CEnumerator.TenderStatus.Closed,
                Draft = CEnumerator.TenderStatus.Draft,
                Open = CEnumerator.TenderStatus.Open,
                Published = CEnumerator.TenderStatus.Published,
                Ready = 6,
                /// <summary>A tender ready for publishing (PublishTender, CTender.PublishTender): the submitted tender that SubmitTender writes (CTender.ValidateInviteTender).</summary>
                Ready_For_Publish = SUBMITTED,
                Re_bid = 8,
                RECOMMENDED = 9,
                /// <summary>SubmitTender's status, the one PublishTender publishes; not 10, a status ValidatePublishTender's literals (1, 5, 10, 11) refuse.</summary>
                SUBMITTED = 27,
                Submitted = SUBMITTED,
                TENDER_CANCELLED = 11,
                TENDER_CLOSED = 12,
                TimeErrors = 28,
                WON = 14,
                Approved = 15,
                Live = CEnumerator.TenderStatus.LIVE,
                Obsoleted = 29,
            }
            /// <summary>TenderStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderStatuses
            {
                /// <summary>The tender open for bids: CreateBid takes it as ACTIVE, UpdateBid, which changes the bid it made, as Published (CTender.ValidateSubmitBid), the status PublishTender writes.</summary>
                ACTIVE = CEnumerator.TenderStatus.Published,
                CANCELLED = 2,
                U_PENDING = 3,
            }
            /// <summary>TenderVendorStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderVendorStatus
            {
                /// <summary>A vendor proceeded with, whom ValidateCreateRecommendation takes (CTender.CreateRecommendation): one that submitted its bid (SubmitBid writes VendorStatus.Submitted).</summary>
                PROCEEDED = VendorStatus.Submitted,
                Tender_Published = 2,
                TENDER_RECOMMENDED = 3,
            }
            /// <summary>TEStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TEStatus
            {
                BidOpened = CEnumerator.TenderStatus.BID_OPENED,
            }
            /// <summary>VendorStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorStatus
            {
                Accepted = CEnumerator.TenderStatus.Accepted,
                /// <summary>InviteTender marks each invited vendor VENDOR_STATUS 1 (CTender.InviteTender).</summary>
                Invited = 1,
                /// <summary>ManageVendor adds vendors not yet selected; InviteTender selects only vendors of status 0 or 9 (CTender.ValidateInviteTender).</summary>
                NotSelected = 0,
                Rejected = CEnumerator.TenderStatus.Declined,
                ReSolicitation = 5,
                Submitted = 6,
            }
            /// <summary>VendorStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum VendorStatuses
            {
                /// <summary>The vendor that bids: AcceptTender writes it as Accepted, CreateBid reads it as ACTIVE.</summary>
                ACTIVE = VendorStatus.Accepted,
                BID_IN_PROGRESS = 2,
            }
            /// <summary>BidProperties (parts of a bid a caller asks for) values as the callers name them; spellings of one name are aliases.</summary>
            public enum BidProperties
            {
                BID_HEADER_DATA = 1,
                BID_DATA = 2,
                BID_HISTORY_DATA = 3,
                BID_ALERTS_DATA = 4,
            }
            /// <summary>SqlStatements values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlStatements
            {
                UpdateBidAttachment = 1,
                DestroyBidAttachment = 2,
                GetTenderVendors = 3,
            }
            /// <summary>DMLStatus: the VENDOR_STATUS a bid header is written with; a completed bid is a submitted one.</summary>
            public enum DMLStatus
            {
                Completed = VendorStatus.Submitted,
            }
            /// <summary>BidOwner: the ORIGIN_TYPE a bid mail is picked by.</summary>
            public enum BidOwner
            {
                Vendor = (int)OriginAndUserType.Vendor,
            }
        }
    }
}
