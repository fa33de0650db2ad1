using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Package groups the enums below.</summary>
        public static class Package
        {
            /// <summary>ApprovalResult values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApprovalResult
            {
                Pending = 1,
                Rejected = 2,
            }
            /// <summary>ApprovalType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApprovalType
            {
                DocumentController = 1,
                Reviewer = 2,
            }
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                Default = 0,
                MinorIterative = 1,
                IPackage = 2,
                EPackage = 3,
            }
            /// <summary>DataQuery values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataQuery
            {
                DocCinEditable = 1,
                GetAllPackageUsers = 2,
                GetAllPackageUsersExceptAuthor = 3,
                GetCurrentPackageUsers = 4,
                GetDocuments = 5,
                GetRejectUserName = 6,
                GetVersionNoandPkgNumber = 7,
                IsUserPkgCreator = 8,
            }
            /// <summary>DocResponse values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocResponse
            {
                BRIEF_TO_OTHERS = 1,
                // The response that asks for a revision (ManagePackageDocsResponse reads it as PackageResponse.RequestRevision)
                REQUEST_REVISION = PackageResponse.RequestRevision,
                // The response that closes the package once every document has it: the 3 ValidateManagePackageDocsResponse
                // counts the documents still without (GET_LOGIN_RESPONSE_COUNT) and the "Closed By" row's response type
                COMPLETE = 3,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                OPERATION_LOG_ID = 1,
                PACKAGE_ID = 2,
            }
            /// <summary>InputDocument values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputDocument
            {
                INPUT_MAIN = 1,
                INPUT_RESPONSE = 2,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                AdminRecipient = 1,
                // The approval's mail (ApprovePackage hands SendPackageMail the approver's sequence, which its Reply case alone reads)
                Approved = Reply,
                Close = 3,
                CREATE = 4,
                Reject = 5,
                Reply = 6,
                RequestRevision = 7,
                SecondLevelApprover = 8,
                Submit = 9,
                // The submit's mail: SubmitPackage sends it as Submitted, SendPackageMail reads it as Submit
                Submitted = Submit,
                TopLevelApprover = 11,
                UPDATE = 12,
            }
            /// <summary>PackageSystemStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum PackageSystemStatus
            {
                Submitted = (int)Status.Submitted,
                WIP = 2,
            }
            /// <summary>PackageUserType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PackageUserType
            {
                // The users SubmitPackage puts due and ApprovePackage reads as approvers (PackageUsers.Approver), the TYPE SendPackageMail selects them by
                Approver = PackageUsers.Approver,
                // The initiator's row CreatePackage writes (Roles.INITIATOR)
                Initiator = Roles.INITIATOR,
                PackageComplete = 3,
                Recipient = 4,
            }
            /// <summary>ProductType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProductType
            {
                PACKAGING = 1,
            }
            /// <summary>Properties values as the callers name them; spellings of one name are aliases.</summary>
            public enum Properties
            {
                Approvers = 1,
                DocumentControllers = 2,
                Documents = 3,
                Header = 4,
                ReviewHistory = 5,
                TransmittalLetter = 6,
            }
            /// <summary>ResponseType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResponseType
            {
                COMPLETE = DocResponse.COMPLETE,
            }
            /// <summary>Roles values as the callers name them; spellings of one name are aliases. INITIATOR is the TYPE of the
            /// initiator's package user row, apart from the user types a package takes (Allocation 1-3, the lead reviewer's 4).</summary>
            public enum Roles
            {
                INITIATOR = 6,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Create = 1,
                EDIT = 2,
                Modify = 3,
                NOMINAL = 4,
                Submit = 5,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_IDOC_TRANS_ID = 1,
                GET_LOGIN_RESPONSE_COUNT = 2,
                GET_PACKAGE_COMPLETED_DATE = 3,
                GET_PACKAGE_DETAILS = 4,
                IS_NEXT_PROCESSOR = 5,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                ChangesRequested = 1,
                CLARIFICATIONREQUESTED = 2,
                CLOSED = 3,
                DRAFT = 4,
                INITIATING = 5,
                LIVE = 6,
                QcInReview = 7,
                // The status CreatePackage writes (INITIATING) is the one its own document attach, the detach and the submit read
                // as an open, registered package
                Registered = INITIATING,
                Submitted = 9,
                WAITING_FOR_USER = 10,
            }
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                // CompletePackage writes Closed on PACKAGE_HDR.STATUS (Package.Status) and Completed on the completing user's
                // PACKAGE_USERS_HISTORY.STATUS (PackageUsersStatus)
                Closed = (int)Status.CLOSED,
                Completed = (int)PackageUsersStatus.Completed,
                New = 3,
                Ongoing = 4,
                Published = 5,
            }
            /// <summary>TableName values as the callers name them; spellings of one name are aliases.</summary>
            public enum TableName
            {
                PACKAGE_USERS_HISTORY = 1,
            }
            /// <summary>TableSchema groups the enums below.</summary>
            public static class TableSchema
            {
                /// <summary>BATON values as the callers name them; spellings of one name are aliases.</summary>
                public enum BATON
                {
                    COMPLETED_ON = 1,
                }
                /// <summary>INPUT_MAIN values as the callers name them; spellings of one name are aliases.</summary>
                public enum INPUT_MAIN
                {
                    PACKAGE_ID = 1,
                    PROCESS_ID = 2,
                    TRANS_ID = 3,
                }
                /// <summary>INPUT_RESPONSE values as the callers name them; spellings of one name are aliases.</summary>
                public enum INPUT_RESPONSE
                {
                    IDOC_ID = 1,
                    RESPONSE = 2,
                }
                /// <summary>PACKAGE values as the callers name them; spellings of one name are aliases.</summary>
                public enum PACKAGE
                {
                    PACKAGE_CATEGORY = 1,
                    PACKAGE_NUMBER = 2,
                    STATUS = 3,
                    VERSION_NO = 4,
                }
                /// <summary>PACKAGE_USERS values as the callers name them; spellings of one name are aliases.</summary>
                public enum PACKAGE_USERS
                {
                    NEXT_SEQUENCE = 1,
                    SEQUENCE = 2,
                    TYPE = 3,
                }
                /// <summary>PACKAGE_USERS_HISTORY values as the callers name them; spellings of one name are aliases.</summary>
                public enum PACKAGE_USERS_HISTORY
                {
                    LOGIN_NAME = 1,
                    PACKAGE_ID = 2,
                    STATUS = 3,
                    VERSION_NO = 4,
                }
                /// <summary>TRANSACTIONS values as the callers name them; spellings of one name are aliases.</summary>
                public enum TRANSACTIONS
                {
                    TRANS_ID = 1,
                }
            }
            /// <summary>UserStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserStatus
            {
                // The row ValidateApprovePackage reads as the user's active one is the row that SubmitPackage puts due and that
                // ApprovePackage then reads as due (PackageUsersStatus.Due)
                Active = (int)PackageUsersStatus.Due,
                TEMPORARY = 2,
            }
            /// <summary>UserStatusHistory values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserStatusHistory
            {
                ACCEPTED = 1,
                // The "Closed By" row: the user whose complete response closed the package, apart from Completed 1 and Due 2
                RESPONDED = 6,
            }
            /// <summary>UserType values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserType
            {
                CHANGER = 1,
                ORIGINATOR = 2,
            }
            /// <summary>WorkStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkStatus
            {
                FailedWork = 1,
                UnapprovedPackages = 2,
                UnassignedWork = 3,
            }
            /// <summary>Allocation (TYPE of a package user) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Allocation
            {
                Lead = 1,
                Producer = 2,
                Reviewer = 3,
            }
            /// <summary>AttachmentCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum AttachmentCategory
            {
                Application = 1,
                DigiCert = 2,
            }
            /// <summary>ReviewType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReviewType
            {
                FinalApprover = 1,
                QcReviewer = 2,
                Approver = 3,
            }
        }

        /// <summary>PackageCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageCategory
        {
            Bolt_On = 1,
            CodeReview = 2,
        }

        /// <summary>PackageDetailsType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageDetailsType
        {
            DocReview = Package.Roles.INITIATOR,
        }

        /// <summary>PackageHeader values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageHeader
        {
            ORDER_ID = 1,
        }

        /// <summary>PackageMgmt values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageMgmt
        {
            GetActivityList = 1,
            GetIDocPackageAssociation = 2,
            GetPackageDetails = 3,
        }

        /// <summary>PackageMsgs values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageMsgs
        {
            // CPackage.ApprovePackage sends it with no argument, so apart from the exception text (1), past MessageBank's 1-9
            ERROR_FETCHING_DATA = 10,
            // PACKAGE's exception text, 1, as CPackage.GetSchemaUpdatePackage/.SendPackageMail and MessageBank.Exception send it (2 is "Give the package input.", CPackage.ApprovePackage's SubmitPackage)
            EXECUTION_EXCEPTION = 1,
            INVALID_INPUT = 3,
            INVALID_USER = 4,
        }

        /// <summary>PackageResponse values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageResponse
        {
            // apart from Package.DocResponse.BRIEF_TO_OTHERS (1), a response of its own
            RequestRevision = 2,
        }

        /// <summary>PackageSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageSQLs
        {
            BackTrackPackageUsers = 1,
            ClearProcessIdFromPackageUsers = 2,
            GetPackageDetails = 3,
            GetPackageUsers = 4,
            GetPackageUserType = 5,
            GetProcessId = 6,
            MarkComplete = 7,
            PackageResponseUpdate = 8,
            PackageUserFinish = 9,
            ReRunPackageUsers = 10,
            UpdatePackageMaster = 11,
            UpdatePackageUsers = 12,
        }

        /// <summary>PackageStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageStatus
        {
            // PACKAGE_HDR.STATUS, the column Package.Status numbers too: the same states take its values; the package its
            // reviewers approved is the live one whose document responses ManagePackageDocsResponse takes from its accepted users
            Approved = (int)Package.Status.LIVE,
            Closed = (int)Package.Status.CLOSED,
            Open = (int)Package.Status.Registered,
            Rejected = (int)Package.Status.ChangesRequested,
            Submitted = (int)Package.Status.Submitted,
        }

        /// <summary>PackageUserResponse values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageUserResponse
        {
            Accepted = 1,
        }

        /// <summary>PackageUsers values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageUsers
        {
            // The approvers SubmitPackage puts due are the package's reviewers, the TYPE CreatePackage takes from its input and
            // GetPackageDetails lists as APPROVERS (Package.ApprovalType.Reviewer), which ValidateApprovePackage reads as QcReviewer
            Approver = (int)Package.ApprovalType.Reviewer,
            Deployer = 7,
            Developer = 3,
            Reviewer = 4,
            SubmittedBy = 5,
        }

        /// <summary>PackageUsersStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum PackageUsersStatus
        {
            Completed = 1,
            Due = 2,
        }

        /// <summary>PAD groups the enums below.</summary>
        public static class PAD
        {
            /// <summary>SQLId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLId
            {
                PERMISSION_LEVEL_ORIGIN = 1,
            }
        }

        /// <summary>Parameter groups the enums below.</summary>
        public static class Parameter
        {
            /// <summary>MessageOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageOperations
            {
                MasterMail = 1,
            }
        }

        /// <summary>ParserOperators groups the enums below.</summary>
        public static class ParserOperators
        {
            /// <summary>DataTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataTypes
            {
            }
        }

        /// <summary>Part groups the enums below.</summary>
        public static class Part
        {
            /// <summary>ChildObjectOperationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChildObjectOperationTypes
            {
                DELETE = 1,
                EDIT = 2,
                INSERT = 3,
                REPLACE = 4,
            }
            /// <summary>Criteria values as the callers name them; spellings of one name are aliases.</summary>
            public enum Criteria
            {
                UpdatePart = 1,
            }
            /// <summary>DocumentOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentOperations
            {
                /// <summary>A part document row to detach: OPERATION_ID 11, the literal DetachDocument (CPart.AttachDocument) takes them by (attach is 10).</summary>
                DETACHED = 11,
            }
            /// <summary>GetPartDetailNodeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum GetPartDetailNodeType
            {
                ConversionType = 1,
                Parent = 2,
                PartDocument = 3,
                PartPlant = 4,
                PartVendor = 5,
                RelatedItem = 6,
                UsageInformation = 7,
            }
            /// <summary>GetRevisionDetails values as the callers name them; spellings of one name are aliases.</summary>
            public enum GetRevisionDetails
            {
                RevDetails = 1,
                RevDocDetails = 2,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                LogOperationId = 1,
                Part = PartId,
                PartDocId = 3,
                PartId = 4,
                PartPlantId = 5,
            }
            /// <summary>LogOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogOperations
            {
                Approve = 16,
                AttachRelatedItem = 1,
                Create = 17,
                DeleteOrder = 2,
                DetachDocument = 3,
                DocumentAssociated = 4,
                ePART_RELEASED = 5,
                Obsolete = 18,
                PartDeleted = 6,
                PartPlantAdded = 7,
                PartPlantRemoved = 8,
                PartPlantUpdated = 9,
                PartUpdated = 10,
                RejectPart = 11,
                Revise_Part = 12,
                RevokePart = 13,
                Unlink = 14,
                Updated_Part = 15,
                PART = PartUpdated,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                GENERIC_EXCEPTION_ = 1,
                UNABLE_TO_SAVE_CUSTOM_PROPERTIES = 2,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                EditAccessIncorrect = 1,
                GeneralError = 2,
                InsufficientParameter = 3,
                InvalidPart = 4,
                InvalidPartStatus = 5,
                NoManPlantSet = 6,
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                ObsoletePart = PartOperation.OBSOLETE,
                RejectPart = PartOperation.REJECT,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ReplacePart = PartOperation.REPLACE,
            }
            /// <summary>PartStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum PartStatuses
            {
                Released = Status.RELEASED,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                DeletePart = 1,
                DeletePartFromBOM = 2,
                DeletePartFromGroup = 30099,
                DeletePartSecuritySettings = 4,
                DeletePartUserPrefs = 5,
                DeletePartWhereUsed = 6,
                DeleteRelatedPart = 7,
                GETPARTPLANTDETAILS = 8,
                GetSinglePartDetail = 9,
            }
            /// <summary>RelatedParts values as the callers name them; spellings of one name are aliases.</summary>
            public enum RelatedParts
            {
                ATTACHED = 12, // AttachRelatedItem (CPart.ValidatePartShapeAttributes) inserts the items its check ValidateAttachRelatedItem (CPart.ValidateAttachRelatedItem) takes by the first-commit literal 12
            }
            /// <summary>RelationshipTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum RelationshipTypes
            {
                Made_By_In = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ADD_INSERT_SUB_ASSEMBLIES = 1,
                AddPartWithParent = CREATE,
                Approve = 3,
                AssignResources = 4,
                BASIC_ALLOWED = 5,
                BOMSET = 6,
                CanAddAswBuilt = 7,
                CanAttribute = 8,
                CanBuild = 9,
                CanDelete = 10,
                CanEditAttributes = Edit,
                CanTake = 12,
                CanUseInBOM = 13,
                CanView = 14,
                CREATE = 15,
                Create = CREATE,
                CREATE_PROJECT_TEMPLATE = 16,
                DELETEGENEALOGY = 17,
                DeleteResources = 18,
                Edit = 19,
                Edit_Only_If_Part_Step_Approved = 20,
                EditPdAsBuilt = 21,
                eRELEASE = 22,
                eREVOKE = 23,
                /// <summary>The part's Revoke right (CAN_REVOKE), which ValidateRevokePart checks as eREVOKE (CPart.ReleasePart spells every name with an e).</summary>
                Revoke = eREVOKE,
                FLUSH_WORKFLOW = 24,
                GENEALOGY_EDIT_TARGET = 25,
                GN_PART_MAIN_ADD_REV = 26,
                iPartWorkflow = 27,
                LOGIN_IMPORT = 28,
                MANAGE_PART_SECURITY = 29,
                ManagePlants = 30,
                /// <summary>The right UpdatePart checks to change a part: its Edit right (as Masters.Security.Modify is EDIT).</summary>
                MODIFY = Edit,
                None = 0,
                PART_DETAILS_ADD = 32,
                PART_DETAILS_EDIT = 33,
                PART_GENO_SETTING = 34,
                PART_SAVE = 35,
                PART_SUBMIT = 36,
                PartsView = 37,
                /// <summary>The right to see the old revisions of a part, which GetPartRevisionHistory checks as PartsView.</summary>
                ViewOldRevisions = PartsView,
                READ_EDIT = 38,
                ReassignResources = 39,
                Redirect = 40,
                RejectPart = 41,
                /// <summary>The part's Reject right (CAN_REJECT), which ValidateObsoletePart checks as RejectPart.</summary>
                Reject = RejectPart,
                ReplacePart = 42,
                Revise = 43,
                ROUTE = 44,
                SignedOff = 45,
                TIMER_DELETE = 46,
                TIMER_EDIT = 47,
                Update = 48,
                ViewChildren = 49,
                View_Only_If_Part_Initialized = 50,
            }
            /// <summary>Sql values as the callers name them; spellings of one name are aliases.</summary>
            public enum Sql
            {
                PartInfo = 1,
                UpdatePartInfo = 2,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                DeletePartOrder = 1,
                DeletePartUOMConFactor = 2,
            }
            /// <summary>
            /// The status of a part (PART_STATUS). A new part or revision is inactive: 0, as CreatePart writes it and
            /// UpdatePart reads it; the other status names of the part code (ActiveStatus, OperationStatus,
            /// PartStatusDetails, PartStatuses) are these values.
            /// </summary>
            public enum Status
            {
                Active = 1,
                Approved = 2,
                Cancelled = 3,
                Closed = 4,
                InActive = 0,
                Inactive = InActive,
                InEdit = 6,
                InProgress = 7,
                NOT_APPLICABLE = 8,
                WorkInProcess = 9,
                RELEASED = 10,
            }
            /// <summary>ChangeApproval: the approval mode of a part (APPROVAL_MODE; 0 is the database default).</summary>
            public enum ChangeApproval
            {
                Normal = 0,
            }
            /// <summary>PartManagementMessages: message numbers of part creation (MasterData module).</summary>
            public enum PartManagementMessages
            {
                PART_CREATION_FAILED = 1,
                PART_PROPERTY_SAVE_FAILED = 2,
                PART_PLANT_PROPERTY_SAVE_FAILED = 3,
                INSERT_PART_EXP_LOG_FAILED = 4,
            }
            /// <summary>PartOperations: the OPERATION_ID that marks a child row of a part to be added.</summary>
            public enum PartOperations
            {
                DOCUMENT = 10,
                RELATED_ITEM = 13,
                SNV = 14,
                CREATE = 20,
                ALTERNATIVE_UOM = 23,
            }
            /// <summary>PartPlantOperations: the OPERATION_ID that marks a plant row of a part to be added.</summary>
            public enum PartPlantOperations
            {
                CREATE = (int)LogOperations.PartPlantAdded,
            }
        }

        /// <summary>PartMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartMessages
        {
            eCANT_REVOKE_PART = 1,
            eDIFF_PLANT_STATUS_OPERATION = 2,
            eDOES_NOT_EXIST = 3,
            eMANDATORY_CUSTPROP_PARTPLANT = 4,
            eMANDATORY_VALUES_CUSTOMPROPERTIES = 5,
            eNOT_APPROVED_CANNOT_RELEASE = 6,
            ePART_IS_ALREADY_RELEASED = 7,
            ePART_PLANT_NOT_EXIST = 8,
            ePART_STATUS_PARMS_NOT_VALID = 9,
            eSTATUS_PART_NOT_FOUND = 10,
            eVALIDATE_PART = 11,
        }

        /// <summary>
        /// The OPERATION_ID of a part item of ManagePart: each is the code its validator reads (create 1 and update 2 as
        /// written; approve as Operations.Edit, delete as Part.LogOperations.PartDeleted; the part-only codes of revise,
        /// release, revoke, reject, obsolete and replace are these).
        /// </summary>
        public enum PartOperation
        {
            APPROVE = Operations.EDIT,
            ATTACH_DOCUMENT = 12,
            CREATE = 1,
            DELETE = Part.LogOperations.PartDeleted,
            DETACH_DOCUMENT = 5,
            OBSOLETE = 4,
            REJECT = 7,
            RELEASE = 8,
            REPLACE = 9,
            REVISE = 10,
            REVOKE = 11,
            UPDATE = 2,
        }

        /// <summary>PartOrderOperationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartOrderOperationType
        {
            Delete = 1,
            DeleteUOMConvFactor = 2,
            InsertOrUpdate = 3,
        }

        /// <summary>PartRelationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartRelationType
        {
            PART_INSTALLED_IN_PART = 1,
        }

        /// <summary>PartsJsonOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartsJsonOperations
        {
            /// <summary>The status edit that releases a part (ValidateReleasePart).</summary>
            eEDIT = PartOperation.RELEASE,
            eNEW_REVISION = PartOperation.REVISE,
            eREJECT = PartOperation.REJECT,
            eREVOKE = PartOperation.REVOKE,
        }

        /// <summary>PartSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartSQL
        {
            ePART_STATUS_SEL_BY_PART_ID = 1,
            ePART_STATUS_UPD_BY_PART_ID = 2,
        }

        /// <summary>PartStatusDetails values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartStatusDetails
        {
            Discarded = Part.Status.Cancelled,
            Obsoleted = Part.Status.Closed,
            Rejected = 11,
            Signed_Off = Part.Status.RELEASED,
            Waiting_for_approval = Part.Status.InProgress,
        }

        /// <summary>PartyType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PartyType
        {
            Client = 1,
            Internal_Employee = 2,
            OtherFirm = 3,
            Vendor = 4,
        }

        /// <summary>PassThroughType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PassThroughType
        {
            Chemical = 1,
            Fixed_Screen = 2,
            Organization = 3,
            Project = 4,
        }

        /// <summary>PaymentMonthMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum PaymentMonthMode
        {
            NOT_SPECIFIED = 1,
            SHOW_MONTH = 2,
        }

        /// <summary>PaymentTermType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PaymentTermType
        {
            CONTRACTS = 1,
            VENDORREQUESTS = 2,
        }

        /// <summary>Payroll groups the enums below.</summary>
        public static class Payroll
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ExceptionOccured = 1,
            }
        }

        /// <summary>PDFConversion groups the enums below.</summary>
        public static class PDFConversion
        {
            /// <summary>PDFConversionExchangeFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum PDFConversionExchangeFields
            {
                FILE_ID = 1,
                FORCE_CREATE = 2,
                INPUT_MAIN = 3,
                OBJECT_ASSO_TYPE = 4,
                OBJECT_ID = 5,
                OBJECT_TYPE = 6,
                PROCESS_ID = 7,
            }
            /// <summary>ProcessType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcessType
            {
                DeleteCurrent = 1,
            }
        }

        /// <summary>PDFObjectAssoTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum PDFObjectAssoTypes
        {
            Released = 1,
        }

        /// <summary>PerformedOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum PerformedOperations
        {
            Certify = 1,
        }

        /// <summary>PersonalFolderQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum PersonalFolderQueries
        {
            DocumentsForSectionCount = 30100,
            DocumentsPlusSection = 30101,
            GetAddressBookValues = 30102,
            GetAddressBookValuesForCount = 30103,
            GetColumnInTempTable = 30104,
            GetContactValues = 30105,
            GetContactValuesForCount = 30106,
            GetDeletedItems = 30107,
            GetDeletedItemsCount = 30108,
            GetDocumentsForNonCompClause = 30109,
            GetDocumentsForNonCompClauseForCount = 30110,
            GetFolderItemCondition = 30111,
            GetFoldersColumnInTempTable = 30112,
            GetFoldersColumnIntoTempTable = 30113,
            GetFoldersColumnIntoTempTableCount = 30114,
            GetIdocs = 30115,
            GetIdocsCount = 30116,
            GetIssueItems = 30117,
            GetIssueItemsCount = 30118,
            GetLookupItems = 20,
            GetLookupItemsCount = 21,
            GetMaxOrderAreaLevel = 22,
            GetMeetings = 23,
            GetMeetingsCount = 24,
            GetOrderItems = 25,
            GetOrderItemsCount = 26,
            GetPersonalItems = 27,
            GetPersonalItemsCount = 28,
            GetRiskActions = 29,
            GetRiskActionsCount = 30,
            GetSentMails = 31,
            GetSentMailsCount = 32,
            GetTaskItems = 33,
            GetTaskItemsCount = 34,
            GetTransmittals = 35,
            GetTransmittalsCount = 36,
            GetValuesForTransOut = 37,
            GetValuesForTransOutForCount = 38,
            GetWbsItems = 39,
            GetWbsItemsCount = 40,
            GetWbsSummaryCondition = 41,
        }

        /// <summary>PersonalFolderRuleType groups the enums below and the numbers callers read from it directly.</summary>
        public static class PersonalFolderRuleType
        {
            public const int CRITERIA = 1;
            /// <summary>CriteriaType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CriteriaType
            {
                SEARCH = 1,
            }
        }

        /// <summary>PersonalFolderSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum PersonalFolderSQL
        {
            ExtentPersonalFolderRule = 30119,
            PERSONAL_FOLDER_HIDDEN_DELETE = 2,
            PERSONAL_FOLDER_ID_VALIDATION = 30120,
            PersonalFolderResultDataTypeGroup = 30122,
            PERSONAL_FOLDER_UNHIDE_VALIDATE = 5,
            PFPTD_ID_VALIDATION = 30121,
            GET_DOC_UNDER_REV_PROCESS = 20070,
            PF_FOLDER_TYPE_16 = 20071,
            PF_FOLDER_TYPE_16_COUNT = 20072,
            PF_FOLDER_TYPE_19 = 20073,
            PF_FOLDER_TYPE_19_COUNT = 20074,
            PF_FOLDER_TYPE_2 = 20075,
            PF_FOLDER_TYPE_21 = 20076,
            PF_FOLDER_TYPE_21_COUNT = 20077,
            PF_FOLDER_TYPE_24 = 20078,
            PF_FOLDER_TYPE_24_COUNT = 20079,
            PF_FOLDER_TYPE_2_COUNT = 20080,
            PF_FOLDER_TYPE_3 = 20081,
            PF_FOLDER_TYPE_39 = 20082,
            PF_FOLDER_TYPE_39_COUNT = 20083,
            PF_FOLDER_TYPE_3_COUNT = 20084,
            PF_FOLDER_TYPE_4 = 20085,
            PF_FOLDER_TYPE_4_COUNT = 20086,
            PF_FOLDER_TYPE_5 = 20087,
            PF_FOLDER_TYPE_5_COUNT = 20088,
            PF_FOLDER_TYPE_6 = 20089,
            PF_FOLDER_TYPE_6_COUNT = 20090,
            PF_FOLDER_TYPE_73 = 20091,
            PF_FOLDER_TYPE_73_COUNT = 20092,
            PF_FOLDER_TYPE_8 = 20093,
            PF_FOLDER_TYPE_8_COUNT = 20094,
            PF_GET_MAX_LEVEL = 20095,
            PF_PERSONAL_FOLDER_DELETED_ITEMS = 20096,
            PF_PERSONAL_FOLDER_DELETED_ITEMS_COUNT = 20097,
            PF_PERSONAL_FOLDER_ITEMS = 20098,
            PF_PERSONAL_FOLDER_ITEMS_COUNT = 20099,
            PF_PERSONAL_FOLDER_SENT_ITEMS = 20100,
            PF_PERSONAL_FOLDER_SENT_ITEMS_COUNT = 20101,
            PF_PERSONAL_FOLDER_SHARED_ITEMS = 20102,
            PF_PERSONAL_FOLDER_SHARED_ITEMS_COUNT = 20103,
            PF_PERSONAL_FOLDER_SUB_ITEMS = 20104,
            PF_PERSONAL_FOLDER_SUB_ITEMS_COUNT = 20105,
            PF_TASK_DELAY_CRITERIA = 20106,
            PF_TASK_FOLDER_ITEMS = 20107,
            PF_TASK_FOLDER_ITEMS_COUNT = 20108,
        }

        /// <summary>PersonalFolderSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum PersonalFolderSQLs
        {
            BEX_ADD_DETAILS = 30123,
            BEX_AMEND_DETAILS = 30124,
            BEX_REPLACE_DETAILS = 30125,
            CUSTOMLOV_DETAILS = 30126,
            DETAILSTR_LEVEL_FILTER = 30127,
            DETAILSTR_MULTIPLE_LEVEL_FILTER = 30128,
            FETCH_MODE_ALL_INFO_FILTER = 30129,
            FETCH_MODE_MULTIPLE_INFO_FILTER = 30130,
            FETCH_MODE_SINGLE_INFO_FILTER = 30131,
            HEADER_INFORMATION = 30132,
            NO_DETAIL_FILTER = 30133,
            OBJECT_INFO_DETAILS = 30134,
            OBJECT_LIST = 30135,
            PUBLISHED_GROUPS = 30136,
            PUBLISHED_ORDER = 30137,
            PUBLISHED_ORDER_ORIGIN = 30138,
            PUBLISHED_USERS = 30139,
            PUBLISHER_INFO = 30140,
            RULE_DETAILS = 30141,
            SELECTED_LEVEL = 20,
            SYS_CRITERIA_MATCH = 21,
            SYS_REPLACE_DETAILS = 22,
        }

        /// <summary>PersonalFolderSysCriteria groups the enums below.</summary>
        public static class PersonalFolderSysCriteria
        {
            /// <summary>ID values as the callers name them; spellings of one name are aliases.</summary>
            public enum ID
            {
                Active = 1,
                Completed = 2,
                Deferred = 3,
                Drafts = 4,
                Forgotten = 5,
                InBox = 6,
                Outbox = 7,
                SentItems = 8,
                Trash = 9,
                Unsent = 10,
                Waiting = 11,
            }
        }

        /// <summary>PG values as the callers name them; spellings of one name are aliases.</summary>
        public enum PG
        {
            GetBISCode = 1,
            GetTaskNameCode = 2,
        }

        /// <summary>PICSTG values as the callers name them; spellings of one name are aliases.</summary>
        public enum PICSTG
        {
            RESOURCE_TYPE = 1,
        }

        /// <summary>Plant groups the enums below.</summary>
        public static class Plant
        {
            /// <summary>PlantCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum PlantCodes
            {
                PIT = 1,
            }
        }

        /// <summary>PllannedDeliveryDate values as the callers name them; spellings of one name are aliases.</summary>
        public enum PllannedDeliveryDate
        {
        }

        /// <summary>POASchDBFields values as the callers name them; spellings of one name are aliases.</summary>
        public enum POASchDBFields
        {
            TASK_ID = 1,
        }

        /// <summary>PoQuotationStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum PoQuotationStatus
        {
            Open = 1,
        }

        /// <summary>POSM groups the enums below.</summary>
        public static class POSM
        {
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                RULESTATEMENT = 1,
            }
        }

        /// <summary>PostEntry values as the callers name them; spellings of one name are aliases.</summary>
        public enum PostEntry
        {
        }

        /// <summary>PRCSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum PRCSQL
        {
            PRC_GET_MY_MAIL_ITEMS = 1,
            PRC_GET_USER_PAGED_BOX = 2,
            PRC_GET_USER_PAGED_BOX_SEARCH = 3,
            PRC_GET_USER_PAGED_BOX_TOT_PAGES = 4,
        }

        /// <summary>Precarve groups the enums below.</summary>
        public static class Precarve
        {
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                // The number generator's object type of a package: the 40 a template records its numbers under (CNumberGenerator.ValidateGeneratedNumber), as UpdatePackage reads it (CPackage.UpdatePackage).
                PACKAGE = 40,
            }
        }

        /// <summary>Preferences values as the callers name them; spellings of one name are aliases.</summary>
        public enum Preferences
        {
            INTEGRATE_PART = 1,
        }

        /// <summary>Prequalification values as the callers name them; spellings of one name are aliases.</summary>
        public enum Prequalification
        {
            BID_NOT_AVAILABLE = 1,
            BID_OVERDUE = 2,
            GET_PRE_QUALIFICATION_ATTACHMENTS_BY_PREQUALIFICATION_DTL_ID = 3,
            GET_PRE_QUALIFICATION_BY_PREQUALIFICATION_DTL_ID = 4,
            GET_PRE_QUALIFICATION_PREQUALIFICATION_DTL_ID_INPUT_INVALID = 5,
            GET_PRE_QUALIFICATION_PROPERTIES_BY_PREQUALIFICATION_DTL_ID = 6,
            GET_PRE_QUALIFICATION_PROPERTIES_LOVS_BY_PREQUALIFICATION_DTL_ID = 7,
            GET_TEMPLATE_COUNT_FOR_PREQUALIFICATION = 8,
            PREQUALIFICATION_ATTACHMENTS = 9,
            PREQUALIFICATION_DETAILS = 10,
            PREQUALIFICATION_PROPERTIES = 11,
            PREQUALIFICATION_PROPERTIY_LOV = 12,
            PREQUALIFICATION_TEMPLATE_ALREADY_UPLOADED = 13,
            PREQUALIFICATION_TEMPLATE_ID_NOT_ASSIGNED = 14,
        }

        /// <summary>PresentationMessageIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum PresentationMessageIds
        {
            INPUT_XML_INVALID = 1,
            UNKNOWN_ERROR = 2,
        }

        /// <summary>Primary values as the callers name them; spellings of one name are aliases.</summary>
        public enum Primary
        {
            DESCRIPTION = 1,
            ID = 2,
            IP_ADDRESS = 3,
            LOG_TIME = 4,
            OBJECT_ID = 5,
            OBJECT_TYPE = 6,
            OPERATION_TYPE = 7,
            USER_ID = 8,
        }

        /// <summary>PrimitiveQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum PrimitiveQueries
        {
            PF_CRITRIA_RULE_TEXT = 30142,
        }

        /// <summary>Priority values as the callers name them; spellings of one name are aliases.</summary>
        public enum Priority
        {
            Low = 1,
            Normal = 2,
        }

        /// <summary>Procedure values as the callers name them; spellings of one name are aliases.</summary>
        public enum Procedure
        {
            Get_Contact_Detail = 30143,
            Get_Customer_Details = 2,
            Get_Default_Contact_Matrix = 3,
            Get_Default_Customer_Matrix = 4,
            Get_Default_Employee_Matrix = 5,
            Get_Default_Escalation_Contact_Matrix = 6,
            Get_Default_Escalation_Customer_Matrix = 7,
            Get_Default_Escalation_WorkOrder_Matrix = 8,
            Get_Default_Item_Object_Matrix = 9,
            Get_Default_Mail_WithoutObject = 10,
            Get_Default_MaterialRequest_and_Object_Matrix = 11,
            Get_Default_Project_Matrix = 12,
            Get_Default_Supplier_Matrix = 13,
            Get_Default_WorkOrder_Matrix = 14,
            Get_Employee_Details = 15,
            Get_Project_details_by_proj_ID = 16,
            Get_Supplier_Details = 17,
            Get_WorkOrder_Details_by_WO_ID = 18,
        }

        /// <summary>Process values as the callers name them; spellings of one name are aliases.</summary>
        public enum Process
        {
            ADD_MAIL_MAPPING = 1,
            FetchControlSettings = 2,
            FetchErrorLogsToCache = 3,
            FetchRadarActivities = 4,
            FetchRadarDiagnosticsDetails = 5,
            FetchTaskRule = 6,
            FetchWindowsActiveDirectoryUserList = 7,
            m_Create = 8,
            RiskManagement = 9,
            SEND_MAIL_OUTLOOK = 10,
        }

        /// <summary>Name of the process details table of an input.</summary>
        public const string PROCESS_DETAILS = "PROCESS_DETAILS";

        /// <summary>PROCESS_OPERATION values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROCESS_OPERATION
        {
            UPDATE_STATUS = 1,
        }

        /// <summary>PROCESS_REQUEST values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROCESS_REQUEST
        {
            PROCESS_ID = 1,
        }

        /// <summary>ProcessCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessCodes
        {
            DataReturned = 1,
        }

        /// <summary>ProcessData values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessData
        {
        }

        /// <summary>ProcessDefaults values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessDefaults
        {
        }

        /// <summary>ProcessId values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessId
        {
            RECIVEBACKON = 1,
        }

        /// <summary>ProcessIdentifier values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessIdentifier
        {
            DOCUMENT_UPDATE = 1,
        }

        /// <summary>ProcessModes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessModes
        {
            Add = 1,
            EditMultiple = 2,
            InternalAction = 3,
            Invite = 4,
            UpdateMultiple = 5,
            VendorAction = 6,
        }

        /// <summary>ProcessMsgKey values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessMsgKey
        {
            LENGTHS_NOT_EQUAL = 1,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>ProcessResponse values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessResponse
        {
            Success = 1,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>Status of a process as the callers set it into Messages.ProcessStatus, where it is read as a ReturnCode: each
        /// name has the ReturnCode value it means (Success = 1, Failure = -1); names read only as text keep values of their own.</summary>
        public enum ProcessStatus
        {
            COMPLETE = (int)ReturnCode.Success,
            COMPLETED = (int)ReturnCode.Success,
            Error = (int)ReturnCode.Failure,
            Errored = (int)ReturnCode.Failure,
            ERROR_ENCOUNTERED = (int)ReturnCode.Failure,
            FAIL = (int)ReturnCode.Failure,
            Fail = FAIL,
            Failed = (int)ReturnCode.Failure,
            FAILURE = (int)ReturnCode.Failure,
            Failure = FAILURE,
            HasSuccess = (int)ReturnCode.Success,
            HasValidationErrors = (int)ReturnCode.Failure,
            InProgress = (int)ReturnCode.Pending,
            Inprogress = InProgress,
            OK = (int)ReturnCode.Success,
            OwnerFailure = (int)ReturnCode.Failure,
            OwnerSuccess = (int)ReturnCode.Success,
            PartialFailure = (int)ReturnCode.PartialSuccess,
            PartialSuccess = (int)ReturnCode.PartialSuccess,
            sAddMasterSuccess = 17,
            sRemoveMasterSuccess = 18,
            Succeeded = (int)ReturnCode.Success,
            SUCCESS = (int)ReturnCode.Success,
            Success = SUCCESS,
            Successful = (int)ReturnCode.Success,
            sUpdateACTIVITY_MASTER = 22,
            sUpdateBLOCK_MASTER = 23,
            sUpdateMasterSuccess = 24,
            sUpdateORIGIN = 25,
            sUpdateUSER_GROUP_MSTR = 26,
            sUSERMSTRSuccess = 27,
            Unsuccessful = (int)ReturnCode.Failure,
            UnsuccessWithWarning = (int)ReturnCode.Warning,
            Missing = (int)ReturnCode.NoData,
        }

        /// <summary>ProcessType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessType
        {
            AddNew = 1,
            WRENCHXCHANGE_ENROLLMENT = 2,
        }

        /// <summary>ProcessTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProcessTypes
        {
            mTaskExtMailPush = 1,
            Outbox = 2,
        }

        /// <summary>ProductStructure groups the enums below.</summary>
        public static class ProductStructure
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AssignResources = 1,
                CanAttribute = 2,
                CanBuild = 3,
                CanDelete = 4,
                CanEdit = 5,
                CanLevel = 6,
                CanTake = 7,
                CanUseInBOM = 8,
                CanView = 9,
                Delete = CanDelete,
                Edit = CanEdit,
                View = CanView,
                FLUSH_WORKFLOW = 10,
                GN_PS_MAIN_ADD_REV = 11,
                MANAGE_PRODSTRUCTURE_SECURITY = 12,
                ManageStructure = 13,
                ModifyResources = 14,
                None = 0,
                ProductWorkflow = 15,
                ReassignResources = 16,
                Redirect = 17,
                View_Only_If_Assembly_Created = 18,
                View_Only_If_Assembly_Released = 19,
                ViewStructure = 20,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
                Approved = 2,
                Cancelled = 3,
                Closed = 4,
                Editable = 5,
                InEdit = 6,
                Obselete = 7,
                Release = 8,
                Released = 9,
                Scheduled = 10,
                WorkInProcess = 11,
            }
        }

        /// <summary>PROGRESS_VALUE_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROGRESS_VALUE_TYPE
        {
            ManHour = 1,
            Milestone = 2,
            PercentageComplete = 3,
        }

        /// <summary>ProgressEntity values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProgressEntity
        {
            CustomDefined = 1,
        }

        /// <summary>ProgressManagement groups the enums below.</summary>
        public static class ProgressManagement
        {
            /// <summary>RuleTransferType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleTransferType
            {
                AssociationType = 1,
                CorporateApprovalCode = 2,
                DocumentNoGenKey = 3,
                InternalApprovalCode = 4,
                LifeCycleStage = 5,
                LinkType = 6,
                MaterialStatus = 7,
                RevisionNumberUpdation = 8,
                TeamId = 9,
            }
            /// <summary>TaskRuleType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskRuleType
            {
                Default = 1,
                // RULE_TYPE 0: a task rule taken from a rule of a rule set (CEnumerator.TaskRuleType.Rule).
                Rule = 0,
            }
            /// <summary>TaskRuleUpdateOptions values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskRuleUpdateOptions
            {
                UpdateCustomProperty = 1,
            }
            /// <summary>TaskValueType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskValueType
            {
                MilestonePeriod1 = 1,
                WeightedRule = 2,
            }
        }

        /// <summary>ProgressStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProgressStatus
        {
            InProgress = 1,
        }

        /// <summary>ProgressType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProgressType
        {
            EARNED_VALUE = 1,
            PHYSICAL_PROGRESSION = 2,
        }

        /// <summary>ProgressValueType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProgressValueType
        {
            Duration = 1,
            Output = 2,
            UserInput = 3,
            Weightage = 4,
            DISPOSITION = 5,
            PERCENTAGE = 6,
        }

        /// <summary>ProjectActivity values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectActivity
        {
        }

        /// <summary>ProjectCreationSteps values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectCreationSteps
        {
        }

        /// <summary>ProjectEnquiry groups the enums below and the numbers callers read from it directly.</summary>
        public static class ProjectEnquiry
        {
            public const int Enquiry = 1;
            /// <summary>SQLCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCode
            {
                SELECT = 1,
            }
            /// <summary>Operation (SQL bank numbers of ProjectEnquiry) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                CheckIfTheOrderIsParentOrder = 1,
            }
        }

        /// <summary>ProjectFields values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectFields
        {
            END_DATE = 1,
            START_DATE = 2,
        }

        /// <summary>ProjectMessage_1 values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectMessage_1
        {
            BCGEN_001 = 1,
            BCGEN_033 = 2,
            BCGEN_INP_001 = 3,
        }

        /// <summary>ProjectMessageCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectMessageCode
        {
            BatonEmpty = 1,
            CantUpdateDeletedException = 2,
            ExceptionOccuredDuringValidation = 3,
            OrderNotExist = 4,
            ToDateLessThanFromDate = 5,
            ValidityDateCannotBelessThanCurrentDate = 6,
        }

        /// <summary>ProjectMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectMessages
        {
            AREA_USAGE_CHECK_RESPONSIBILITY_LOG = 1,
            AREA_USAGE_CHECK_REVISION = 2,
            AREA_USAGE_CHECK_TIMELILNE = 3,
            CLOSED_STATUS_ENQUIRY = 4,
            CLOSED_STATUS_ORDER = 5,
            DUPLICATE_AREA_CODE = 6,
            DUPLICATE_AREA_CODE_UPDATE = 7,
            ERR_MANAGE_AREA_VALIDATION = 8,
            FAILED_RELEASE_STATUS = 9,
            INVALID_AREA_ID = 10,
            INVALID_AREA_WEIGHTAGE = 11,
            INVALID_AREA_WEIGHTAGE_PBP = 12,
            INVALID_RESOURCE_AREA_ID = 13,
            INVALID_TEAM_ID = 14,
            INVALID_USER = 15,
            IS_USED_ANALYSIS = 16,
            MSG_EMPTY_PARAMETERS = 17,
            MSG_ERR_DURING = 18,
            MSG_INVALID_INPUT = 19,
            ORDER_ALREADY_RELEASED = 20,
            ORDER_NOT_FOUND = 21,
            PARENT_AREA_INVALID = 22,
            PARENT_CHILD_DERIVED_ERROR = 23,
            PARENT_CHILD_WEIGHTAGE_ERROR = 24,
            PBP_RETRIVE_FAILED = 25,
            SUBAREA_DELETE = 26,
            TASK_ALREADY_LOCKED = 27,
            TASK_NOT_UNDER_WBS = 28,
            WBS_ALREADY_LOCKED = 29,
            WBS_IS_APPROVED = 30,
            WBS_IS_IMPROPER = 31,
            ZERO_PARENT_WEIGHTAGE = 32,
        }

        /// <summary>ProjectMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectMsg
        {
            MISSING_EXECUTION_SEQUENCE = 1,
        }

        /// <summary>ProjectOrderStatus values as the callers name them (ORDER_STATUS: 2 the release is completed, 1 the project is closed by CompleteProject); spellings of one name are aliases.</summary>
        public enum ProjectOrderStatus
        {
            Completed = 2,
            Inactive = 1,
        }

        /// <summary>ProjectPO values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectPO
        {
        }

        /// <summary>ProjectQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectQueries
        {
            MANAGE_ORDER_APR_REQ_CODE_DELETE = 30147,
            VALIDATE_ORDER_APR_REQ_CODE = 2,
        }

        /// <summary>ProjectResource values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectResource
        {
        }

        /// <summary>ProjectRisk values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectRisk
        {
            GRAB_ORDERID_FROM_OBJ_SECURITY = 1,
        }

        /// <summary>Projects groups the enums below and the numbers callers read from it directly.</summary>
        public static class Projects
        {
            public const int GetLogDataTemplates = 1;
            public const string PROJECT_NAME = "PROJECT_NAME";
            /// <summary>ProjectMessageIDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectMessageIDs
            {
                ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_CONFIGURATIONS = 1,
                ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_DISTRIBUTION_OPTIONS = 2,
                ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_WORKFLOW_DISTRIBUTION_OPTIONS = 3,
                ZENDAVO_PROJECT_ID_NOEXIST = 4,
            }
        }

        /// <summary>PROJECTS_FETCHTASKS values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROJECTS_FETCHTASKS
        {
            GET_COUNT_FOR_OTHER_ORDERS_WITH_SAME_FILEPATH = 11,
            GET_FILEPATH = 12,
        }

        /// <summary>PROJECTS_MANAGE values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROJECTS_MANAGE
        {
            ALTER_FILE_PATH_DETAILS = 1,
            ALTER_GENEALOGY_DETAILS = 2,
            DELETE_FILE_PATH = 3,
            DELETE_GENEALOGY = 4,
        }

        /// <summary>PROJECTS_TaskOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROJECTS_TaskOperations
        {
            AddTask = 1,
            RemoveTask = 2,
            UpdateTask = 3,
        }

        /// <summary>ProjectsBizLogicConstants values as the callers name them; spellings of one name are aliases.</summary>
        public static class ProjectsBizLogicConstants
        {
            public const string ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS = "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS";
            public const string COUNT = "COUNT";
            public const string DOC_TYPE = "DOC_TYPE";
            public const string MAIL_TMPL_ID = "MAIL_TMPL_ID";
            public const string NUM_TEMPLATE_ID = "NUM_TEMPLATE_ID";
            public const string OPERATION_ID = "OPERATION_ID";
            public const string ORDER_ID = "ORDER_ID";
            public const string ORDER_TRANSTYPE_MAIL_TMPL_ID = "ORDER_TRANS_TYPE_MAIL_TMPL_ID";
            public const string REPORT_TEMPLATE_ID = "REPORT_TEMPLATE_ID";
            public const string STRING_COMMA = ",";
            public const string TRANS_CATEGORY = "TRANS_CATEGORY";
            public const string TRANS_TYPE_CODE = "TRANS_TYPE_CODE";
            public const string XCHANGE_INCOMING_TRANS_TYPE_CODE = "XCHANGE_INCOMING_TRANS_TYPE_CODE";
        }

        /// <summary>ProjectSecurityQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectSecurityQueries
        {
            AddressBookWithProjectSecurity = 1,
            ContactsWithProjectSecurity = 2,
            DocumentsWithIndependentDocuments = 3,
            DocumentsWithProjectSecurity = 4,
            GetDocumentsFilterWithProjectSecurityAndShowProjectIndependentDocumentsEnabled = 5,
            GetDocumentsFilterWithProjectSecurityEnabledAndShowProjectIndependentDocumentsDisabled = 6,
            GetPersonalFolderTransAccess = 7,
            GetProjectSecurityCondition = 8,
            IssuesWithIndependentDocuments = 9,
            IssuesWithProjectSecurity = 10,
            LookupItemsWithIndependentDocuments = 11,
            LookupItemsWithProjectSecurity = 12,
            TasksWithIndependentDocuments = 13,
            TasksWithProjectSecurity = 14,
            TransmittalsWithIndependentDocuments = 15,
            TransmittalsWithProjectSecurity = 16,
            WbsItemsWithProjectSecurity = 17,
        }

        /// <summary>ProjectsMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectsMessage
        {
            InputParameterInvalid = 1,
            SystemError = 2,
        }

        /// <summary>PROJECTSMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum PROJECTSMessages
        {
            MSG_INVALID_NUMBER_OF_INPUT = 1,
        }

        /// <summary>ProjectSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectSql
        {
            CO_09_010 = 30150,
            CO_09_011 = 2,
        }

        /// <summary>ProjectSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectSQL
        {
            AREA_USAGE_CHECK = 1,
            DELETE_AREA = 2,
            DELETE_AREA_RESOURCE = 3,
            GET_AREA_COUNT_BY_CODE = 4,
            GET_AREA_COUNT_BY_ID = 5,
            GET_AREA_COUNT_BY_ORDERID = 6,
            GET_AREAS_WEIGHTAGE_SUM_CREATE = 7,
            GET_AREAS_WEIGHTAGE_SUM_UPDATE = 8,
            GET_ORDER_STATUS = 9,
            GET_ROLE_COUNT = 10,
            GET_USER_COUNT_BY_LOGIN = 11,
            GET_USER_COUNT_RESOURCE = 12,
            SELECT_SUB_AREA = 13,
            WF_RUNID_DETAILS = 14,
        }

        /// <summary>ProjectSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectSQLs
        {
            GET_ADDED_USER_COUNT_MULTIPLE_FOXO = 1,
            GET_VALID_STATUS_BY_LIFECYCLE = 2,
            REMOVE_ORDER_LIFECYCLE_DISTRIBUTION = 3,
            REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_GROUPS = 4,
            REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS = 30149,
            REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS_EXTERNAL = 6,
            REMOVE_ORDER_MASTER_EMAIL_LIST = 7,
            VALIDATE_DISTRIBUTION_LIST = 8,
            VALIDATE_USER_GROUP = 9,
        }

        /// <summary>ProjectSQLTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectSQLTypes
        {
            LOAD_WORK_BREAKDOWN = 30148,
            TASK_AND_CHILD_TASKS = 2,
            TASK_DETAILS = 3,
        }

        /// <summary>ProjectsSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectsSQLs
        {
            DeleteOrderPrequalificationTemplate = 1,
            GetOrderPrequalificationTemplate = 2,
            GetPrequalificationTempList = 3,
            ORDERLCSCHKLIST_DEL = 4,
            ORDERLCSCHKLISTFAILED_CAUSE_DEL = 30151,
            ORDERLCSCHKLIST_MVMNT_DEL = 6,
            ORDERLCSCNTRLLIST_DEL = 7,
            ORDERLCS_DEL = 8,
            ORDERLCS_UPD = 9,
        }

        /// <summary>ProjectStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectStatus
        {
            Ongoing = 1,
        }

        /// <summary>ProjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectType
        {
            ENQUIRY = 1,
            VendorPrequalification = 2,
        }

        /// <summary>ProjSQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjSQLIds
        {
            FILTER_QUERY_WITH_PROJECT_SECURITY = 1,
            FILTER_QUERY_WITH_PROJECT_SECURITY_WITH_NULL = 2,
        }

        /// <summary>Properties groups the enums below and the numbers callers read from it directly.</summary>
        public static class Properties
        {
            public const string PROPERTY_DISPLAY_NAME = "PROPERTY_DISPLAY_NAME";
            /// <summary>LOVType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LOVType
            {
                YN = 1,
            }
        }

        /// <summary>PropertyExplorer groups the enums below.</summary>
        public static class PropertyExplorer
        {
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                Get_NoOrderToDisplay = 1,
            }
        }

        /// <summary>PropertyGroupType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PropertyGroupType
        {
            Default = 1,
            User_Group = 2,
        }

        /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
        public enum PropertyType
        {
            Checkbox = 1,
            Custom = 2,
            DateTime = 3,
            Industry = 4,
            MultiSelect = 5,
            pCharacteristic = PROPERTY_PICK_LIST,
            PROPERTY_ELEMENT_TEXT = 0,
            PROPERTY_PICK_LIST = 1,
            Select = 9,
            Standard = 10,
        }

        /// <summary>The parts of an issue GetIssueDetails reads (ISSUE_PROPERTIES), numbered as GetSnagDetails numbers a snag's parts.</summary>
        public enum PropIssueRelatedDetail
        {
            Issue = 0,
            ResolvedUserAssignment = 1,
            NotificationUser = 2,
            ClosureUsers = 3,
            Images = 4,
            Documents = 5,
            Files = 6,
            Tasks = 7,
            CustomProperty = 8,
            IssueHistory = 9,
        }

        /// <summary>ProviderConstants values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProviderConstants
        {
        }

        /// <summary>ProviderSQLType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProviderSQLType
        {
            PROVIDER = 1,
        }

        /// <summary>PS values as the callers name them; spellings of one name are aliases.</summary>
        public enum PS
        {
            GetCalHoliday = 1,
            GetNonWorkingDays = 2,
            GetProjCalendar = 3,
            GetUserNamesIncGrps = 4,
        }

        /// <summary>Public groups the enums below.</summary>
        public static class Public
        {
            /// <summary>eInformationCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum eInformationCode
            {
                enUnableToSaveData = 1,
            }
        }

        /// <summary>Publishing groups the enums below.</summary>
        public static class Publishing
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                CommonLocation = 1,
            }
        }

        /// <summary>PurchaseOrder values as the callers name them; spellings of one name are aliases.</summary>
        public enum PurchaseOrder
        {
        }

        /// <summary>PVM values as the callers name them; spellings of one name are aliases.</summary>
        public enum PVM
        {
            GET_SMS_CONTENT = 1,
            GET_SMS_PRIMARY_PROVIDER_DET = 2,
            GET_SMS_PROVIDER_DET = 3,
        }
    }
}
