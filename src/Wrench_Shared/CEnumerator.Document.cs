using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Document groups the enums below and the numbers callers read from it directly.</summary>
        public static class Document
        {
            public const int DocumentCNDeleteFailed = 101;
            public const int DocumentCRDeleteFailed = 102;
            public const int DocumentDetailsNotFound = 103;
            public const int DocumentPartDeleteFailed = 104;
            public const int DocumentRevisionNotFound = 105;
            public const int DocumentTaskDeleteFailed = 106;
            public const int GetAssoDocReplicationDetails = 7;
            public const int GetAssoDocReplicationServerDetails = 8;
            public const int GetDocReplicationDetails = 9;
            public const int GetDocReplicationServerDetails = 10;
            public const int GetFileReplicationDetailsFailed = 11;
            public const int GetReferredDocReplicationDetails = 12;
            public const int GetUserIDFastResponseForOriginWiseDocPrivilege = 13;
            public const int InvalidDocumentID = 14;
            /// <summary>The SQL symbol of a document filter operator ("BETWEEN", "<="); any other gives "" (a LIKE).</summary>
            public static string OperatorSymbol(Operator eOperator)
            {
                switch (eOperator)
                {
                    case Operator.Between: return "BETWEEN";
                    case Operator.Less_Than_or_Equal_to: return "<=";
                    default: return string.Empty;
                }
            }
            public const int ReadDocumentHeaderInfo = 16;
            public const int UpdateDocument = 17;
            /// <summary>AgeingDaysPriority values as the callers name them; spellings of one name are aliases.</summary>
            public enum AgeingDaysPriority
            {
            }
            /// <summary>Association values as the callers name them; spellings of one name are aliases.</summary>
            public enum Association
            {
                derived_from = 1,
                manpower = 2,
                reference = 3,
                ref_to_sp = 4,
                sop = 5,
                toolpath_attachment = 6,
                tpr = 7,
                ucpi_artifacts = 8,
            }
            /// <summary>AssociationOption values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssociationOption
            {
                Available = 1,
                NotAvailable = 2,
            }
            /// <summary>AssociationType values as the callers name them; spellings of one name are aliases. The link
            /// distribution options keep the numbers CUtility.CreateLink stores and reads (-1 all documents, 0 latest, 1 amendment, 4 issue,
            /// 6 continuation, 10 cancelled, 11 supporting, 13 reference documents).</summary>
            public enum AssociationType
            {
                Allocated = 46,
                AMENDMENT = 1,
                Assign = 3,
                Associate = 47,
                Attachment = 5,
                AttachmentTransmittal = 48,
                CANCELLED = 10,
                Clone = 8,
                Compiled_Doc_File = 9,
                Context_Document = 49,
                CONTINUATION = 6,
                CUSTOMER_COMMENTS = 12,
                Data = 50,
                Document_Selected_While_Creating = 14,
                Duplicate = 15,
                ECN = 16,
                Email = 17,
                IDocCopy = 18,
                InternalRevMigration = 19,
                INVALID = 20,
                ISSUE = 4,
                LATEST = 0,
                Mail_Attached_Document = 23,
                Main = 24,
                Markup = 25,
                Model_Folder = 26,
                Native = 27,
                None = -2,
                NotDefined = 28,
                Other_Document_Association = 29,
                PDF = 30,
                REFERENCE = 31,
                Reference = REFERENCE,
                ReferenceCopy = 32,
                REFERENCE_DOCUMENTS = 13,
                Repair = 34,
                Revision = 35,
                SCHEMATICS = 36,
                SIP = 37,
                Supersede = 38,
                SUPPORTING_DOCUMENTS = 11,
                TradePackage = 40,
                UNKNOWN = -1,
                Unknown = UNKNOWN,
                Vendor = 42,
                VersionCopy = 43,
                VersionMigration = 44,
                Voucher = 45,
                DOCUMENT_ATTACHMENT = Attachment,
                LATEST_REVISION = LATEST,
            }
            /// <summary>AssociationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssociationTypes
            {
                Input = 1,
                InputDocument = 2,
                Output = 3,
                OutputConsolidatedPDF = 4,
                OutputDocument = 5,
                PrivateRef = 6,
                Reference = 7,
                ReplicatedSource = 8,
                WorkingRef = 9,
            }
            /// <summary>AssoicationStatus values as the callers name them; spellings of one name are aliases. DOC_INFO.ASSOCIATION_STATUS
            /// is a set of these flags (GetPossibilities matches by bit); the search and the document search name one flag for each
            /// CONTAINS_* field (Available_InMSWord is Specter, ...); AlreadySelected and PHONE are the highest statuses they count up to.</summary>
            public enum AssoicationStatus
            {
                Specter = 1,
                Attachment = 2,
                ClientComment = 4,
                Markup = 8,
                Comment = 16,
                Squadcheck = 32,
                AlreadySelected = 63,
                PHONE = 64,
                Available_InMSWord = Specter,
                Available_InFiles = Attachment,
                Available_InClientComment = ClientComment,
                Available_InMarkUp = Markup,
                Available_InComments = Comment,
                Available_InSquadChecks = Squadcheck,
            }
            /// <summary>AssoicationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssoicationType
            {
                All = 1,
                Attachment = 2,
                ClientComment = 3,
                Comment = 4,
                Specter = 5,
                SquadCheck = 6,
            }
            /// <summary>AutocadSpace values as the callers name them; spellings of one name are aliases.</summary>
            public enum AutocadSpace
            {
            }
            /// <summary>CallType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CallType
            {
                SQL_SelectDocumentDetails = 1,
            }
            /// <summary>CheckIn values as the callers name them; spellings of one name are aliases.</summary>
            public enum CheckIn
            {
                Attachment = 1,
                Designated = 2,
                Vault = 3,
            }
            /// <summary>CheckOutXml values as the callers name them; spellings of one name are aliases.</summary>
            public enum CheckOutXml
            {
                Add = 1,
                Remove = 2,
            }
            /// <summary>ColumnName values as the callers name them; spellings of one name are aliases.</summary>
            public static class ColumnName
            {
                public const string ASSO_VER_NO = "ASSO_VER_NO";
                public const string DOC_ID_ASSO = "DOC_ID_ASSO";
                public const string DOC_TYPE = "DOC_TYPE";
                public const string FILE_ID = "FILE_ID";
                public const string IDOC_ID = "IDOC_ID";
                public const string INT_REV_NO = "INT_REV_NO";
                public const string IS_DELETED = "IS_DELETED";
                public const string IS_LATEST = "IS_LATEST";
                public const string IS_LATEST_REV = "IS_LATEST_REV";
                public const string IS_LATEST_VER = "IS_LATEST_VER";
                public const string RELATED_FILE_ID = "RELATED_FILE_ID";
                public const string VERSION_NO = "VERSION_NO";
            }
            /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
            public static class Columns
            {
                public const string iDocId = "IDOC_ID";
                public const string ProcessId = "PROCESS_ID";
            }
            /// <summary>ConfidentialFile values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConfidentialFile
            {
                Confidential = 1,
            }
            /// <summary>ContractFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum ContractFields
            {
                DOC_NO = 1,
                IDOC_ID = 2,
                INT_REV_NO = 3,
                REF_IDOC_ID = 4,
                REF_INT_REV_NO = 5,
                VERSION_NO = 6,
            }
            /// <summary>CorrespondenceFollowUp values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrespondenceFollowUp
            {
                AUTO_STOP_FOLLOWING_DUE_DATE_PASSED = 1,
                FOLLOW_UP_ACTIVE = 2,
                NONE = 0,
                NoResponse = 3,
                Open = 4,
                Responded = 5,
                STOP_FOLLOWING = 6,
            }
            /// <summary>CorrespondenceHierarchy values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrespondenceHierarchy
            {
                CorrespondenceConversation = 1,
                CorrespondenceNormal = 2,
            }
            /// <summary>CorrespondenceRecipientGroupType values as the callers name them; spellings of one name are aliases.</summary>
            /// <remarks>As the recipients' GROUP_TYPE is written and read (CDocument.AddDocument/.UpdateDocument/.SaveAsDocument): 1 a user or address, 2 a user group, 3 a team.</remarks>
            public enum CorrespondenceRecipientGroupType
            {
                User = 1,
                InternalGroup = 2,
                ExternalGroup = 3,
            }
            /// <summary>CorrespondenceRecipientMode values as the callers name them; spellings of one name are aliases.</summary>
            /// <remarks>As RECIPIENTS_MODE is written and read (CDocument.AddDocument/.UpdateDocument/.SaveAsDocument): 1 internal login names (To), 2 outside addresses (Cc).</remarks>
            public enum CorrespondenceRecipientMode
            {
                To = 1,
                Cc = 2,
            }
            /// <summary>CorrespondenceSource values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrespondenceSource
            {
                Web = 1,
            }
            /// <summary>CorrespondenceSourceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrespondenceSourceType
            {
                REFERENCE = 1,
            }
            /// <summary>CorrespondenceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrespondenceType
            {
                INCOMING = 1,
                OUTGOING = 2,
            }
            /// <summary>CorresSourceConstants values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorresSourceConstants
            {
                Incoming = 1,
            }
            /// <summary>DefaultPDF values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefaultPDF
            {
                G_DEFAULT = 1,
            }
            /// <summary>DOC_MGMT_ERROR_CODES values as the callers name them; spellings of one name are aliases.</summary>
            public enum DOC_MGMT_ERROR_CODES
            {
                DATA_REQUIRED = 1,
                DOC_ID_MISSING = 2,
                INVALID_DOC = 3,
                UNHANDLED_EXCEPTION = 4,
                USER_CAN_NOT_PERFORM_ADD_APPROVAL_STATUS_CODE_OPERATION = 5,
            }
            /// <summary>DOC_STORED_PROC values as the callers name them; spellings of one name are aliases.</summary>
            public enum DOC_STORED_PROC
            {
                DOC_VERSION_GET_SERVER_MAPPING = 1,
            }
            /// <summary>DocInitiateType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocInitiateType
            {
                NewRev = 1,
                RevPromote = 2,
            }
            /// <summary>DOCMGMT_SQL_QUERY_MAP_ENUM values as the callers name them; spellings of one name are aliases.</summary>
            public enum DOCMGMT_SQL_QUERY_MAP_ENUM
            {
                CAN_DELETE_DOC = 1,
                DELETE_DOC_VER = 2,
                GET_DOC_INFO_ASC_CONFIG = 3,
                GET_DOC_SINGLE_ROW = 4,
                GET_DOC_VER_INFO = 5,
                GET_LEAST_DOC_ASC_EVENT = 6,
                GET_VAULT_PATH = 7,
                INSERT_DOC_INFO_VER = 8,
                UPDATE_DOC_INFO_VERSION_NO = 9,
            }
            /// <summary>DOCMGMT_SQL_QUERY_MAP_ENUM_V2406 values as the callers name them; spellings of one name are aliases.</summary>
            public enum DOCMGMT_SQL_QUERY_MAP_ENUM_V2406
            {
                DELETE_DOCUMENT = 22002,
            }
            /// <summary>DOCMGMT_SQL_QUERY_MAP_ENUM_V2529 values as the callers name them; spellings of one name are aliases.</summary>
            public enum DOCMGMT_SQL_QUERY_MAP_ENUM_V2529
            {
                GET_COUNT_DOC_ASC_EVENT = 22003,
            }
            /// <summary>DocProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocProperties
            {
                CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS = 1,
                FILE_ID = 2,
                GENO_KEY = 3,
                INT_REV_NO = 4,
                NUMBER_OF_VERSIONS = 5,
                VERSION_NO = 6,
            }
            /// <summary>DocStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocStatus
            {
                /// <summary>No code writes a deleted document status; 1 is an approved document's (CDocument.ValidateDeleteAssoDocument), which CTransmittal.ValidateTransmittalDocs must take: kept apart.</summary>
                DELETED = -2,
                NEW = 2,
                // The status Obsolete writes into DOC_INFO.DOC_STATUS (CDocument.Obsolete: 4).
                OBSOLETE = Wrench_Shared.CEnumerator.Document.Status.OBSOLETE,
                WAREHOUSED = 4,
            }
            /// <summary>DocType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocType
            {
                eNonProject = 1,
            }
            /// <summary>DocTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocTypes
            {
                DOCUMENT = 1,
                IDOC = 2,
                IDOC_DOCUMENT = 3,
                IDOC_WHOLE_DOCUMENT = 4,
                INVOICE_DETAIL = 5,
                User_Report = 6,
            }
            /// <summary>DocumentMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentMsg
            {
                IdocIdNotFound = 1,
                RecordNotFound = 2,
            }
            /// <summary>DocumentMsgs values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentMsgs
            {
                OB_DEFAULT_VIEWER_ALREADY_EXISTS = 1,
                OB_INVALID_CC_RESOURCE = 2,
                OB_INVALID_OBJECT = 3,
                OB_NOT_NGEN_TEMPLATE = 4,
                OB_NULL_TEMPLATEID = 5,
                OB_ONLY_MST = 6,
                OB_SESS_ALREADY_CLOSED = 7,
                OB_USER_NO_REVISE_ACCESS = 8,
                OB_VALIDATE_PRINT_FAILED = 9,
                OB_VALIDATE_UPLOAD_FAILED = 10,
                OB_VIEWER_ALREADY_EXISTS = 11,
                OB_VIEWER_NOT_EXISTS = 12,
            }
            /// <summary>DocumentProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentProperties
            {
                ALL = 1,
                ASSO_ATTACHMENT = 2,
                AssociatedData = 3,
                AssociatedDocumentInformation = 4,
                AssociatedDocuments = AssociatedData,
                Attachment = 6,
                BasicInfo = 7,
                ClientComment = 8,
                Comments = 9,
                CorrespondenceDistributionOption = 10,
                CorrespondenceDistributionOption_Files = 11,
                CorrespondenceRecients = 12,
                COUT_BY = 13,
                COUT_COMMENT = 14,
                COUT_ON = 15,
                DOC_BASE_LAYER = DocumentDetails,
                DocumentDetails = 17,
                DocumentReferences = 18,
                FILE_NAME = 19,
                IS_CHECKEDOUT = 20,
                LinkedTask = 21,
                Markup = 22,
                MESSAGE = 23,
                OperationLog = 24,
                RelatedCorrespondenceDetails = 25,
                RevisionHistory = 26,
                Spector = 27,
                SquadCheck = 28,
                SUBJECT = 29,
                VersionHistory = 30,
                WorkingFile = 31,
            }
            /// <summary>DocumentQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentQueries
            {
                GetFileIndexDetails = 1,
                GetUniqueColumnValues = 2,
            }
            /// <summary>DocumentRevisionSeriesDetails values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentRevisionSeriesDetails
            {
                DefaultRevisionSeriesDtl = 1,
                DocGenealogyRevisionSeriesDtl = 2,
                ProjectDocRevisionSeriesDtl = 3,
                StandardRevisionSeriesDtl = 4,
            }
            /// <summary>DocumentStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentStatus
            {
                Approved = 3,
                ApprovedRestricted = 4,
                ISSUED = 1,
                Issued = ISSUED,
                // The status Release writes (CEnumerator.DocumentStatus.Released), which ValidateAddAssoDocument reads from DOC_STATUS.
                released = Wrench_Shared.CEnumerator.DocumentStatus.Released,
            }
            /// <summary>DocumentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentType
            {
                ACD = 1,
                ACDColorSheets = 2,
                ACDLKP = 3,
                AD = 4,
                AD_PRC = 5,
                ARCColorSheets = 6,
                Archived_Document = 7,
                ArticlesOfBequeathal = 8,
                ArticlesOfIncorporation = 9,
                ATTACHMENT = 10,
                BidDocument = 11,
                BidForm = 12,
                BidVersion = 13,
                BIM_MODELASSO = 14,
                BulkImportLogFile = 221,
                CAD = 15,
                CHECKLIST_ATTACHMENT = 16,
                ChecklistAttachmentDoc = 17,
                ClinicalReport = 18,
                CM = 19,
                CN = 20,
                CNAG = 21,
                COMMENT = 22,
                COMMENT_ATTACHMENT = 23,
                Comments = 24,
                COMMONATTACHMENT = 25,
                COMMONEMAILATTACHMENT = 26,
                ConsolidationFile = 27,
                CORRESPONDENCE = 28,
                Correspondence = CORRESPONDENCE,
                Cost_COMM = 29,
                DD = 30,
                DEFECT_MANAGEMENT_FILE = 31,
                DefectManagement_IssueImage = 32,
                DeletedDocument = 33,
                Deviation_Minor_Version = 34,
                DISCUSSION_ATTACHMENT = 35,
                DOC = 36,
                DocLink = 37,
                DOCMASTER = 38,
                DOCTYPE_EXCEL = 39,
                DOCUMENT = 40,
                Document = DOCUMENT,
                DOCUMENTLIST = 41,
                Documents = 42,
                Draft = 43,
                DRAWING = 44,
                DTL_ENHANCEMENT = 222,
                DynamicProcedure = 45,
                DynamicToolPath = 46,
                eCTD_File = 47,
                eInvalid = 220,
                Email_Attachment_Document = 48,
                EmailDocument = 49,
                Empty = 50,
                EquipmentManuals = 51,
                eTemplates = 52,
                Excel = 53,
                EXT = 54,
                EXT_DD_GLOBAL = 55,
                EXT_DD_GLOB_FPG = 223,
                EXT_DD_GLOB_GOVG_DOCS = 224,
                EXT_DD_GLOB_HPPGG = 225,
                EXT_DD_GLOB_OPGG = 226,
                EXT_DD_GLOB_OTHDOCS = 227,
                EXT_DD_GLOSSARY = 228,
                EXT_DOC_L1 = 229,
                EXT_DOC_L2 = 230,
                EXT_DOC_L3 = 231,
                EXT_DOC_L4 = 232,
                EXT_DOP = 233,
                EXTERNAL_LINK = 56,
                EXT_REG = 234,
                EXT_ST_CHECKLIST = 57,
                EXT_ST_SRVY_VEC = 58,
                EXT_TKG = 235,
                FabricationManual = 59,
                FidAmendment = 60,
                FidForm = 61,
                FidVersion = 62,
                FILE = 63,
                File = FILE,
                FileDoc = 64,
                File_Minor_Version = 65,
                FileReference = 66,
                FLOW_DIAGRAM = 67,
                Folder = 68,
                Folder_Minor_Version = 69,
                For_Image = 70,
                Form = 71,
                GeneralDocument = 72,
                GLO_FINAL_SOW = 236,
                GLO_INVITATION_TO_REQUEST_FOR_PROPOSAL = 237,
                GLO_RFQ = 238,
                GLO_RFQ_SUPPLEMENTS = 73,
                GLO_RFQ_SUPPLEMENTS_TR = 239,
                GLO_TERMS_OF_REFFERENCE_AMAN = 240,
                GLO_TERMS_OF_REFFERENCE_GHASHAM = 241,
                GSBlank = 74,
                GSExternal = 75,
                GSFlash = 76,
                GSLezzer = 77,
                GTT = 78,
                GTT_ADD_DISCIPLINE = 79,
                GTT_CHANGE_REASON = 80,
                ICCMIN = 81,
                iCOST_COMMITMENT = 82,
                IFD = 83,
                IFL = 84,
                IFR = 85,
                INCORRESPONDENCE = 86,
                InputFileDoc = 87,
                IntermediateGraphics = 88,
                Invalid = 89,
                IR = 242,
                Issue = 90,
                ISSUE_ATTACHMENT = 91,
                ItemMasterVersion = 92,
                JMSAttachment = 93,
                Label = 94,
                LabelCalibration = 95,
                LabelDesignChange = 96,
                LabelinSAP = 97,
                LabelMaintenance = 98,
                LabelOther = 99,
                LabelPM = 100,
                LabelValidation = 101,
                LabelVerification = 102,
                Letter = 103,
                Link = 104,
                LinkApproved = 105,
                LINKED_DOCUMENT = 106,
                MailBoxAttachments = 107,
                MANUAL_ATTACHMENT = 108,
                MAP_ANNOTATION = 109,
                MAP_ANNOTATION_DATA = 243,
                MAP_ANNOTATION_OBJECTS = 244,
                MARKUP_ATTACHMENT = 110,
                MARKUP_IMAGE = 111,
                MARKUP_PDF = 112,
                MARKUP_SESSION = 113,
                MASTER = 114,
                Master = MASTER,
                Masters_Template = 245,
                MATERIAL = 115,
                MD11 = 116,
                Meeting = 117,
                MEETINGDOC = 118,
                Meeting_Docs = 119,
                MEETINGMINUTES = 120,
                MOBILE_MARKUP = 121,
                NativeGraphics = 122,
                NCR = 123,
                NCR_IMAGE = 124,
                NewDocument = 125,
                NONE = 0,
                None = NONE,
                Normal = 126,
                Other = 127,
                OUTCORRESPONDENCE = 128,
                OutputFileDoc = 129,
                PACKAGE = 130,
                PACKAGE_WITH_LINKS = 131,
                PDFASSO = 132,
                PDFASSOColorSheets = 133,
                PDFASSOForClientUse = 134,
                PHOTOGRAPHS = 135,
                POApproval = 136,
                PREQUALIFICATIONREPORT = 137,
                PRIMARY = 138,
                PRIMARY_WITH_LINKS = 139,
                Print_Job = 140,
                PROCESS_DOCUMENT = 141,
                Project = 142,
                ProjectProposal = 143,
                PROJMASTER = 144,
                PurchaseOrderAmendment = 145,
                PWBLCARD = 246,
                QA_CHECKLIST = 146,
                QTS = 147,
                QTS_HANDOVER_INSPECTION_PUNCH_LIST = 247,
                QTS_HANDOVER_SCORECARD = 148,
                QTS_SHIPMENT_INSPECTION_PUNCH_LIST = 149,
                QuotationDocument = 150,
                QuotationForm = 151,
                QuotationVersion = 152,
                RefDoc = 153,
                REF_SPECIALISATION_FILES = 154,
                Ref_Specter_Automation = 155,
                Ref_Specter_Internal = 156,
                ReplicatedDoc = 157,
                REPORT = 158,
                REQUEST = 159,
                RequestForInformation = 160,
                RESTORED_ORIGINAL_MODEL = 161,
                REVISION_INFORMATION_SHEET = 162,
                SalesCreditAmendment = 163,
                SalesOrder = 164,
                SalesOrderAmendment = 165,
                SD = 166,
                SHOPDRAWING = 167,
                SNAG_IMAGES = 168,
                Snippets = 169,
                SOAFromEmail = 170,
                SP = 171,
                SpecterBequeathal = 172,
                SpecterOrganization = 173,
                StaticProcedure = 174,
                StdDoc = 175,
                SUBMITTAL = 176,
                SUBMITTAL_INFORMATION = 248,
                SUBMITTALS = 249,
                TASK_ATTACHMENT = 177,
                TaskFile = 178,
                Tasks = 179,
                TCD = 180,
                Template = 181,
                TemplateDocument = 182,
                Template_Minor_Version = 183,
                TENDER = 184,
                Tender = TENDER,
                Tracking_File = 185,
                Tracking_File_Minor_Version = 186,
                Tracking_Transaction_Minor_Version = 187,
                Training = 188,
                Transaction = 189,
                Transaction_Minor_Version = 190,
                TRANSIENT = 191,
                Transmital_Document = 192,
                TRANSMITTAL = 193,
                Transmittal = TRANSMITTAL,
                TransmittalDoc = 194,
                TreeNode = 195,
                UCPI_Ref_Cecom = 196,
                UCPI_Ref_NonSpecter = 197,
                UCPI_Ref_Specter = 198,
                Undefined = 199,
                UploadDocument = 200,
                URSColorSheets = 201,
                UserImage = 202,
                UserImageFolderPath = 203,
                UserPhoto = 204,
                UserSignature = 205,
                UserSignatureFolderPath = 206,
                VENDOR = 207,
                VendorPrequalification = 208,
                View = 209,
                VM_PREQUALIFICATION_ADDITIONAL_DOCUMENT_TEMPORARY = 9, // an attachment removal: ValidateManagePrequalificationAttachments (CVendorManagement.ValidateManagePrequalificationAttachments) reads the same request's removals as OPERATION_ID 9
                VM_PREQUALIFICATION_ATTACHMENT = 211,
                VM_PREQUALIFICATION_ATTACHMENTS_WITH_COST_DESCRIPTION_TEMPORARY = 212,
                VM_PREQUALIFICATION_ATTACHMENT_TEMPORARY = 8, // an added attachment (an upload or a stored FILE_ID): CVendorManagement.ValidateManagePrequalificationAttachments checks the same request's additions as OPERATION_ID 8
                WIP_Archived_Document = 214,
                WorkingDoc = 215,
                WorkingDwgIFD = 216,
                WorkingDwgIFP = 217,
                Work_In_Progress = 218,
                XL_DOWNLOAD_TEMPLATES = 219,
                XLSTEMPLATE_COLUMN_MAPPING = 250,
                eForInformation = 251,
                eForVoting = 252,
                PUBLISHED = 253,
                INFORMATIONALFILE = 254,
                OLE = 255,
                INFO = 256,
                ECO = 257,
                ECN = 258,
                ECR = 259,
                DISPATCH = 260,
                RNNOTICE = 261,
                AGENDA = 262,
                ATTENDANCE = 263,
                MEMO = 264,
                MINUTES = 265,
                STANDARD = 266,
                MATDATASHEET = 267,
                ECM = 268,
                REVIEWMATERIAL = 269,
                PARTDRAWING = 270,
                DefectImageDocuments = 271,
            }
            /// <summary>DocumentTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentTypes
            {
                Action = 1,
                // The correspondence (ValidateDocumentProperties checks this type with its INPUT_DOC_CORRESPONDENCE, which AddDocument saves as DocumentType.CORRESPONDENCE).
                Attachment = DocumentType.CORRESPONDENCE,
                Change = 3,
                DocSignOff = 4,
                FormChanged = 5,
                FormDataModified = 6,
                FormNew = 7,
                Incoming = 8,
                Md5DataDump = 9,
                Normal = 10,
                Package = 11,
                Reference = 12,
                Spec = 13,
                Submittal = 14,
                Tracking = 15,
                Transmittal = 16,
                WorkingDoc = 17,
                WorkSpace = 18,
            }
            /// <summary>ENU_DOC_MSGS values as the callers name them; spellings of one name are aliases.</summary>
            public enum ENU_DOC_MSGS
            {
                DOC_UNAVALIBLE_TO_OPERATED = 1,
            }
            /// <summary>ErrorList values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorList
            {
                BuildVersionIsLessThanRequestedVersion = 1,
                NoDocumentsFound = 2,
                Success = 3,
            }
            /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Errors
            {
                DOC_DOESNT_EXISTS = 1,
                DOCUMENT_GET_FAIL = 2,
                DOCUMENT_ID_CANT_BE_BLANK = 3,
                EXCEPTION = 4,
            }
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                APR_REQ_CODE = 1,
                CLIENT_DOC_NO = 2,
                DOC_NO = 3,
                GENO_KEY = 4,
                SHEET_NO = 5,
                SYSTEM_ID = 6,
                VENDOR_DOC_NO = 7,
            }
            /// <summary>FileAssociationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileAssociationType
            {
                Document = 1,
                External = 2,
                ExternalLink = 3,
                RelatedFile = 4,
            }
            /// <summary>FileKey values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileKey
            {
            }
            /// <summary>FileManagerProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileManagerProperties
            {
                SERVER_VAULT_PATH = 1,
                VAULT_PATH = 2,
            }
            /// <summary>FileOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileOperation
            {
                adjust = 1,
                Copy = 2,
                create = 3,
                CreateNewDocVersion = 4,
                DoNotCheckOut = 5,
                None = 0,
                Read = 6,
                ReplaceAndRead = 7,
                REVISE = 10,
                SaveAndReplace = 8,
                ViewRead = 9,
                EMAIL_AS_EML = 11,
            }
            /// <summary>FileProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileProperties
            {
                DOC_NO = 1,
                DOC_TYPE = 2,
                IDOC_ID = 3,
                INT_REV_NO = 4,
                VERSION_NO = 5,
            }
            /// <summary>FileStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileStatus
            {
                SUBMITED = 1,
            }
            /// <summary>FileTemplatePropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileTemplatePropertyType
            {
                DbTableColumn = 1,
                Property = 2,
            }
            /// <summary>FileVersion values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileVersion
            {
            }
            /// <summary>FromSource values as the callers name them; spellings of one name are aliases.</summary>
            public enum FromSource
            {
            }
            /// <summary>ID values as the callers name them; spellings of one name are aliases.</summary>
            public enum ID
            {
                C28126_GetDocumentInfoForAssociatedDocuments = 1,
                C28127_GetDocumentInfoForRefLinkOrAtt = 2,
                C28138_GetDocumentInfoDetailsForSameRevision = 3,
                C28427_SetDefaultFlagToBase = 4,
                C28468_GetDocumentAssociationDefaultList = 5,
                C28469_UpdateDefaultFlagForAsso = 6,
                C28987_GetCommentSharingAndMarkupSharingType = 7,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                AssociationId = Asso_Id,
                Asso_Id = 2,
                BatchId = 3,
                CommentId = 4,
                CorrDistributionFiles = CorrespondenceDistributionFilesId,
                CORR_DISTRIBUTION_FILES_ID = CorrespondenceDistributionFilesId,
                CorrelateId = 7,
                Correspondence = CorrelateId,
                CorrespondenceDistributionFilesId = 9,
                DMS_DOCUMENT_FILE_REPLICATION_LOG = FileReplicationLog_Id,
                DOC_COMMENT_ID = CommentId,
                DocId = 12,
                DocInfoLinksPreservationId = 13,
                DOC_OPERATION_LOG = OperationLogId,
                DOC_OPERATION_LOG_ID = OperationLogId,
                DocOriginId = 16,
                DOC_REGISTER_FILE_DTL_ID = RegisterFileDtlId,
                Document = DocId,
                DocumentId = DocId,
                Documents = 20,
                FileAssoID = 21,
                FileAssoId = FileAssoID,
                FileId = 22,
                File_Name_Template_Id = FileNameTemplatesId,
                FileNameTemplatesId = 24,
                FileReplicationLog_Id = 25,
                FileUploadLog_Id = 26,
                LIVE_COMMENT_SESSION_ID = 27,
                LiveCommentSessionLog = 28,
                OperationLogId = 29,
                PDFConversionQueueCollection = PDFQueueId,
                PDFQueueId = 31,
                PKId = 32,
                RegisterFileDtlId = 33,
                RevisionId = 34,
                TEMPLATE = 36,
                TEMPLATE_DETAILS = 37,
                WxReactAppSessionId = 35,
                ID_DOC_INFO_LINKS_PRESERVED = DocInfoLinksPreservationId,
            }
            /// <summary>IndMgmtType values as the callers name them; spellings of one name are aliases.</summary>
            public enum IndMgmtType
            {
                INSERT = 1,
            }
            /// <summary>InputColumns values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputColumns
            {
                FILE_ID = 1,
                OPERATION = 2,
            }
            /// <summary>InputDS groups the enums below.</summary>
            public static class InputDS
            {
                /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
                public enum Tables
                {
                    INPUT_MAIN = 1,
                }
            }
            /// <summary>InputTables values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputTables
            {
                INPUT_MAIN = 1,
            }
            /// <summary>IsConfidential values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsConfidential
            {
                Yes = 1,
            }
            /// <summary>IsRevisionRequired values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsRevisionRequired
            {
                // REV_REQ is a 0/1 flag: CChangeManagement.ApproveCR clears it with 0 in the same UpdateDocument input, CDocument.cs reads 1 as required.
                NO = 0,
                YES = 1,
            }
            /// <summary>IssueImageType values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueImageType
            {
                // An issue's own images are 1, as UpdateIssue adds them (ImageType.BaseImage, CDefectManagement.UpdateIssue); a step's are 2 (ProcessIssue).
                BeforeCorrection = 1,
                AfterCorrection = 2,
            }
            /// <summary>KEYMGMT_SQL_QUERY_MAP_ENUM values as the callers name them; spellings of one name are aliases.</summary>
            public enum KEYMGMT_SQL_QUERY_MAP_ENUM
            {
                GET_HELPKEYS = 1,
            }
            /// <summary>LiveCommentSessionStates values as the callers name them; spellings of one name are aliases.</summary>
            public enum LiveCommentSessionStates
            {
                Closed = 2,
                Opened = 1,
            }
            /// <summary>LiveCommentSessionStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum LiveCommentSessionStatus
            {
                CLOSED = 2,
            }
            /// <summary>LiveCommentViewer values as the callers name them; spellings of one name are aliases.</summary>
            public enum LiveCommentViewer
            {
                PDF = 1,
            }
            /// <summary>LiveCommentViewerType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LiveCommentViewerType
            {
                PRIVATE = 1,
            }
            /// <summary>MailSubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperation
            {
                eApprove = 1,
                eLateApproval = 2,
                eOnHold = 3,
                eReject = 4,
                eResume = 5,
                eSecuredMail = 6,
                eWithdrawRerouting = 7,
                InterComment = 8,
                Submit = 9,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                EXCEPTION = 1,
                FILE_DETAILS_NOT_EXIST = 2,
                iHEADER_REV_NO_INVALID = 3,
                INPUT_MISSING = 4,
                NO_FILE_CHECKOUT = 5,
                NO_FILE_PROPERTIES = 6,
            }
            /// <summary>MessageBankIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageBankIndex
            {
                ExceptionOccured = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ActionRestrictedWithGivenStatus = 1,
                BreakDependencyAccessDenied = 2,
                DocumentIsInCheckedOutState = 3,
                DocumentNotFound = 4,
                ErrException = 5,
                ErrInvalidFileObjectType = 6,
                ErrorWhileGetExternalRefDetails = 7,
                ErrVersionNoNotFound = 8,
                Exception = 9,
                ExceptionOccurred = 10,
                FILE_IS_ALREADY_UPLOADED = 11,
                FILE_NOT_EXISTS = 12,
                FILE_REG_MUST_BE_SEF = 13,
                GENERIC_INVALID_PARAMETER = 14,
                InputDocumentAdded = 15,
                InputDocumentAssociated = 16,
                InvalidApprovalStatus = 17,
                INVALID_FILE_TYPE_TO_UPLOAD = 18,
                InvalidInputData = 19,
                InValidInputParameters = 20,
                INVALID_STATUS_TO_GET_FILE_DOWNLOADED = 21,
                OutputConsolidatedPDFAdded = 22,
                OutputDocumentAdded = 23,
                OutputDocumentAssociated = 24,
                PrivateReferenceAdded = 25,
                ReplicatedDocumentAdded = 26,
                RESTRICTED_FILE_TYPE = 27,
                RevisionDoNotExists = 28,
                UnableToReviseRevisionSeried = 29,
                WorkingReferenceAdded = 30,
            }
            /// <summary>ModificationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModificationType
            {
                AddClientComments = 1,
                Created = 2,
                Deprecated = 3,
                Modify = 4,
                ModifyClientComments = 5,
                Published = 6,
                Release = 7,
                Revised = 8,
                Revision = Revised,
                Updated = Modify,
            }
            /// <summary>ObjectSubtype values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectSubtype
            {
                DOCUMENT_PROCESS = 1,
            }
            /// <summary>ObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectSubType
            {
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                DOCUMENTS = 1,
            }
            /// <summary>OperationCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationCategory
            {
                ASSOCIATION = 1,
                DOCUMENT = 2,
                TRANSMITTAL = 3,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Add = 1,
                AddAssoDocuments = 2,
                AdminVersionRollback = 3,
                Approve = 4,
                CHECKIN = 5,
                CheckIn = CHECKIN,
                CHECKOUT = 6,
                CheckOut = CHECKOUT,
                CopyDocument = 7,
                CREATE = 8,
                DELETE = 9,
                Delete = DELETE,
                DeleteDocument = 10,
                DelinkDocument = 11,
                DocumentEdited = 12,
                DOCUMENTREFURLED = 53,
                EDIT = 13,
                Edit = EDIT,
                EDIT_DOCUMENT = 14,
                eTransmittal = 15,
                FileDocAssociation = 16,
                FILE_REPLACE = 17,
                ISSUE = 18,
                LINK = 19,
                Link = LINK,
                LinkDocument = 20,
                LiveSessionClosed = 21,
                LiveSessionDeleted = 22,
                LiveSessionRevised = 23,
                LoginFailed = 24,
                MailImport = 27,
                MakeWIP = 26,
                Modify_Client_Comment = 28,
                MODIFY_DOCUMENTS = 29,
                Obsolete = 30,
                ObsoleteRevision = 31,
                Persist = 32,
                Recall = 33,
                Release = 34,
                RemovalOfAssociation = 35,
                RemoveFromTrans = 36,
                REPLACE = 37,
                Replace = REPLACE,
                ReplaceDocument = 38,
                REVIEW = 39,
                REVISE = 40,
                Revise = REVISE,
                ReviseCheckIn = 41,
                REVOKE = 42,
                Revoke = REVOKE,
                RollBackVersion = 43,
                StatusChange = 44,
                TransmitalRemove = 45,
                TRANSMITTAL_RELEASE = 46,
                UndoCheckOut = 47,
                Undocheckout = UndoCheckOut,
                Unknown = 48,
                UploadRevision = 49,
                ViewDocument = 50,
                Withdraw = 51,
                XREF = 52,
                eVersion = 54,
                eCancel = 55,
                eClose = 56,
                eEdit = EDIT,
                eFix = 57,
                ePrintVoting = 58,
                eCheckOut = CHECKOUT,
                eCheckIn = CHECKIN,
                eUndoCheckOut = UndoCheckOut,
                eDocumentRollback = 59,
                eWithdrawDocument = Withdraw,
                eProperty = 60,
                eAttachment = 61,
                eRefDoc = 62,
                eReferDoc = 63,
                eLaunchDocument = 64,
                eArchive = 65,
                Modified = 66,
                Xref_Linking = XREF,
            }
            /// <summary>Operator values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operator
            {
                Between = 1,
                Less_Than_or_Equal_to = 2,
            }
            /// <summary>OriginType values as the callers name them; spellings of one name are aliases.</summary>
            public enum OriginType
            {
                // ValidateCreateTask and ValidateUpdateTask read one DOC_ORGIN_CODE (a DOC_ORG_MSTR id) as CUSTOMER/OTHERS and as
                // Client/Office against the same tables; the vendor type is 1, as CMaster.ManageOrigin and Master.Origins.Vendor write it, and
                // the customer type 3, as CMaster.AdditionalValidateAddMaster numbers DOC_ORG_MSTR (2 is the approver). ValidateManageOrigin takes an
                // origin type that this enum defines and checks 0 (internal) and 2 as CMaster.AdditionalValidateAddMaster does; CMaster.ValidateManageOrigin names type 2
                // "Other Units", the OTHUNIT_HDR_MSTR codes the task checks read under OTHERS: INTERNAL is 0 and OTHERS 2.
                CUSTOMER = 3,
                Client = CUSTOMER,
                DISCIPLINE = 7,
                Discipline = DISCIPLINE,
                Facility = 4,
                INTERNAL = 0,
                MAIN_CONTRACTOR = 6,
                Office = OTHERS,
                OTHER = 8,
                OTHERS = 2,
                SUBCONTRACTOR = 10,
                VENDOR = (int)CEnumerator.Master.Origins.Vendor,
                Vendor = VENDOR,
            }
            /// <summary>PDFOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum PDFOperations
            {
                ADD_DOC = 1,
            }
            /// <summary>ProcessIDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcessIDs
            {
                AddNewRevision = 1,
            }
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases. ValidateGetRevisionInfo reads GetRevisionInfo's property type under these names (a life-cycle status is a Status).</summary>
            public enum PropertyType
            {
                Format = (int)DocPropertyTypes.ORDER,
                Status = (int)DocPropertyTypes.LIFE_CYCLE_STATUS,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases. DocumentInfo is a DOC_CORE query
            /// beside the LinkCorrespondence ones (1-6) that CDocument.LinkCorrespondence reads from the same module.</summary>
            public enum Queries
            {
                DocumentInfo = 7,
            }
            /// <summary>Query values as the callers name them; spellings of one name are aliases.</summary>
            public enum Query
            {
                CheckExSettings = 1,
                CheckLatestRevision = 2,
                CreateAutoAttachSpector = 3,
                GetExternalRefDetails = 4,
                GetExternalRefDetailsWithoutVersion = 5,
                GetExternalRefWithVersionNo = 6,
                GetLatestTED = 7,
            }
            /// <summary>QueryResult values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryResult
            {
                DocGeneaAsciation = 1,
            }
            /// <summary>RevisionNoStatus values as the callers name them; spellings of one name are aliases. DOC_INFO.USER_REV_NO_STATUS
            /// as AddDocument and UpdateDocument write it (CDocument.AddDocument/.UpdateDocument): 1 a user revision overridden by hand, 2 one taken from its series.</summary>
            public enum RevisionNoStatus
            {
                Assigned = 2,
                Overridden = 1,
            }
            /// <summary>RevisionStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RevisionStatus
            {
                System = 1,
            }
            /// <summary>SearchPurpose values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchPurpose
            {
                CreatedByMe = 1,
                DocumentRecall = 2,
                ReceivedBy = 3,
                UserFile = 4,
            }
            /// <summary>SearchType values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchType
            {
                All = 1,
                DMSRevisionSearch = 2,
                Project = 3,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddAssoDocument = 1,
                AddDerivedDocsAsso = 2,
                // A derived-from association is a squad check (ValidateAddAssoDocument counts it under ALLOW_MULTIPLE_SQUAD_CHECK): the AddSquadCheckComments right that CSecurity.GetSecurityAccessFieldBasedOnStatus/.GetSecurityAccessFields map.
                AddSquadCheckComments = AddDerivedDocsAsso,
                AddDocumentWithParent = 3,
                ADD_EDIT = 4,
                ADD_INSERT_DOCUMENTS_INTO_WORKFLOW = 5,
                AddReferenceDocsAsso = 6,
                AddSpecterManually = 7,
                AddSpecterManuallyNotReleased = 8,
                // Adding a specter by hand to a document not released is the AddSpecter right, which CSecurity.GetSecurityAccessFieldBasedOnStatus maps for the statuses short of release.
                AddSpecter = AddSpecterManuallyNotReleased,
                AddToolpathAttachmentDoc = 9,
                AddTprDocsAsso = 10,
                AddUCPIArtifactsDoc = 11,
                AdminVersionRollback = 12,
                HandleOldRevisions = AdminVersionRollback,
                ALLOW_TO_MANAGE_COMMENTS = 13,
                Approve = 14,
                AssignResources = 15,
                ASSIGN_TO_FOLDER = 16,
                AutoAccess = 17,
                BreakDependency = 18,
                BULK_DOCUMENT_UPLOAD = 19,
                CanAccessCS = 20,
                Can_Bookmark = 21,
                Can_Cancel_Checked_Out_Document = 22,
                Can_Delete_Attached_Drawing = 23,
                Can_Delete_Checked_Out_Document = 24,
                Can_Delete_Document = 25,
                Can_Delete_Running_Document = 26,
                Can_Download_Image = 27,
                Can_Manage_Comments = 28,
                Can_Mark_Or_Store_Markups = 29,
                Can_Modify_Checked_Out_Document = 30,
                Can_Move_Checked_Out_Document = 31,
                Can_Move_Object = 32,
                Can_Open = 33,
                Can_Open_WF_Appendix = 34,
                Can_Print_Image = 35,
                Can_Propagate_Delete = 36,
                Can_Publish_Document = 37,
                Can_Relink_External_Files = 38,
                Can_Request_Correspondence = 39,
                Can_Request_Requestion = 40,
                Can_Review = 41,
                Can_Review_Markups = 42,
                CanRevision = 43,
                Can_Set_Item_Applicability = 44,
                Can_Set_Reply_Due_Date = 45,
                Can_Sign_Posted_Document = 46,
                Can_View = 47,
                Can_VIew_Commented_Markups = 48,
                CHANGE = 49,
                CheckIn = 50,
                CHECKOUT = 51,
                CheckOut = CHECKOUT,
                Checkout = CHECKOUT,
                CHECKOUT_OBSO_ER = 52,
                Copyable = 157,
                CreateMail = 53,
                CREATE_NEW_REVISION = 54,
                CREATE_PROJECT_TEMPLATE = 55,
                DD_CHECKOUT = 56,
                Delete = 57,
                DELETE_ARF_ASSO_DOC = 58,
                // Removing an associated document (DeleteAssoDocument's checks, CDocument.ValidateDeleteAssoDocument, their only reader) is the document's
                // Delete right; they had numbers no rights field maps, so every such removal was refused.
                DELETE_ASSO_DOC = Delete,
                DELETE_ASSO_DOC_LINK = Delete,
                DELETE_ATTACH_FILES_APPROVED = 61,
                DELETE_ATTACH_FILES_CHECK_IN = 62,
                DELETE_ATTACH_FILES_NEW = 63,
                DELETE_ATTACH_FILES_RETURNED = 64,
                DELETEGENEALOGY = 65,
                DeleteLinks = 66,
                DeleteResources = 67,
                // Removing a stage's resources (CWorkflow.ValidateModifyStageResource) is the reassign-remove right (CAN_REASSIGN_REMOVE) that CSecurity.GetSecurityAccessFields maps.
                ReassignRemove = DeleteResources,
                DELETE_SO_ASSO_DOC = 68,
                Discard = 69,
                DocCopyCapability = 70,
                DOC_GENO_SETTING = 71,
                DocOpenIssue = 72,
                DocOpenView = 73,
                DOC_SEC_SFC_CONS_RO = 74,
                DOCUMENT_10_1 = 75,
                DOCUMENT_CHECKOUT = CHECKOUT,
                DOCUMENT_CONTROL_ATTACH_MODIFY_DETAIL_ENHANCEMENT = 77,
                DOCUMENT_CONTROL_MAP_ANNOTATION = 78,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ACCESSED_EXIT = 79,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_AGGREGATE = 80,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_CIVIL = 81,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_COMMUNICATION = 82,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_DELIVERY = 83,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ELECTRICAL = 84,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ENVIRONMENT = 85,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_HEALTH_SAFTEY = 86,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INDUSTRIAL_HYGIENE = 87,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INFORMATION = 88,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INSTRUMENT = 89,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_LOGISTICS = 90,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_MECHANICAL = 91,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PIPING = 92,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PROCESS = 93,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PROJECT = 94,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_SPECIAL = 95,
                DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_STRUCTURAL = 96,
                DOCUMENT_CONTROL_MODIFY_QTS_HANDOVER_SCORECARD = 97,
                DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT = 98,
                DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_GTT_DC = 99,
                DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_ON_DOCCD = 100,
                DOCUMENT_CONTROL_QTS_SHIPMENT_INSPECTION_PUNCH_LIST_MODIFY_ATTACHMENT = 101,
                DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE = 102,
                DOCUMENT_MAINTENANCE_DOCUMENTS_SECONDARY_EMBED = 103,
                DOCUMENT_PWBLCARD_UPDATE = 104,
                DOCUMENT_TEMPLATE_ADMIN = 105,
                DownloadFile = 106,
                DP_DOCUMENT_THAT_IS_IDCd_NOT_REVISED = 107,
                EDIT = 108,
                Edit = EDIT,
                EditAuthoring = 109,
                EditDelete = 110,
                EditDetails = 111,
                EDIT_END_OF_LIFE_DOCUMENT = 112,
                Edit_Link = 113,
                Edit_Only_if_Suspended = 114,
                EditOtherUsersCheckOut = 115,
                EDIT_PROPERTY = EDIT,
                EXTERNAL_DP_DOCUMENT_THAT_IS_NOT_A_MASTER = 117,
                FLUSH_WORKFLOW = 118,
                // Flushing a document's workflow is the FlushWorkflow right (CAN_FLUSH_WORKFLOW) that CSecurity.GetSecurityAccessFields maps.
                FlushWorkflow = FLUSH_WORKFLOW,
                FormAccessView = 119,
                GENEALOGY_EDIT_TARGET = 120,
                GN_DOC_MAIN_ADD_REV = 121,
                iDocWorkflow = 122,
                StartWorkFlow = iDocWorkflow,
                LinkOtherDocument = 123,
                MAINTAIN_CHECKPOINTS = 124,
                // Maintaining a checklist's check points is the UpdateMultipleCheckList right (CAN_UPDATE_MULT_CHECKLIST) that CSecurity.GetSecurityAccessFields maps.
                UpdateMultipleCheckList = MAINTAIN_CHECKPOINTS,
                MAINTAIN_INTERNAL_REVISION = 125,
                MANAGE_DOCUMENT_SECURITY = 126,
                MANAGE_FILES = 127,
                MODIFY_END_OF_LIFE = 128,
                None = 0,
                _NO_REV_SECURITY = 129,
                Obsolete = 130,
                OpenLatestVersion = 131,
                // The operations right LinkDocument checks (its only reader, CDocument.ValidateLinkDocument) before it links the document: the
                // document's Edit right, as WRITE is; it had a number no rights field maps, so every link was refused with an empty right name.
                OPERATIONS = EDIT,
                OTHERS_WIP_CHECKOUT = 133,
                PREVALIDATE = 134,
                Read = 135,
                ReassignResources = 136,
                // Reassigning a stage's resources (CWorkflow.ValidateModifyStageResource) is the reassign right (CAN_REASSIGN_RESOURCES) that CSecurity.GetSecurityAccessFields maps.
                ReassignResource = ReassignResources,
                Revise = 137,
                REVISE_DP_DOCUMENT_CONTROLLED_BY_DP = 138,
                Revoke = 139,
                Savetoworkspace = 140,
                SEND = 141,
                SetChecklist = 142,
                AssignCheckList = SetChecklist,
                SHARED = 143,
                SPECIAL_OLD_REVISION_CHANGES = 144,
                TN_CanCopy = 145,
                UndoCheckOut = 146,
                Update = EDIT,
                Upload = 148,
                View = 149,
                Viewable = 150,
                ViewChildren = 151,
                ViewFile = 152,
                ViewOnly = 153,
                View_Only_if_My_Document_or_Released = 154,
                // The write right (RevokeRequest's check on a document), as Update: the document's Edit right, as Masters, Cost and Workflow WRITE are their Edit.
                WRITE = EDIT,
                XLSTEMPLATE_COLUMN_MAPPING_UPDATE = 156,
                EditWorkInProgress = 158,
                EditTransmittalReleased = 159,
                EditWorkFlowCompleted = 160,
                ViewWorkInProgress = 161,
                ViewTransmittalReleased = 162,
                ViewWorkFlowCompleted = 163,
                // The right to handle obsolete documents (CAN_HANDLE_OBSELETE, which CSecurity.GetSecurityAccessFieldBasedOnStatus asks of every action on an obsolete
                // document, Revoke's too), granted by the name CSecurity.GetSecurityAccessFields maps (SecurityTypes.HandleObsolete).
                HandleObsolete = 164,
            }
            /// <summary>SessionFileOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SessionFileOperations
            {
                Add = 1,
                None = 0,
            }
            /// <summary>SessionTransmittalCCResource values as the callers name them; spellings of one name are aliases.</summary>
            public enum SessionTransmittalCCResource
            {
                DO_NOT_INVITE = 0,
                INVITE = 1,
            }
            /// <summary>ShareType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ShareType
            {
                FILE_OWNER = 1,
                SHARED_VIEW = 2,
            }
            /// <summary>SpecterDisposition values as the callers name them; spellings of one name are aliases.</summary>
            public enum SpecterDisposition
            {
                none = 0,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                AddFileOriginDocument = 1,
                AddFileOriginIdocdocDocDetail = 2,
                AddFileOriginIdocdocInvoicePage = 3,
                AddFileOriginIdocPrintFax = 4,
                AddFileOriginInvoiceDocInvoicePage = 5,
                CheckDocEscalation = 6,
                CheckPrtInvoiceDocEscalation = 7,
                CheckPrtInvoiceDocEscalationCount = 8,
                CheckPrtNFaxEscalation = 9,
                CheckPrtNFaxEscalationPage = 10,
                CheckPrtNFaxEscalationPageCount = 11,
                CheckPrtNFaxInIntray = 12,
                CheckPrtWiseDocEscalation = 13,
                CheckPrtWiseDocEscalationCount = 14,
                CREATE_TEMP_INPUT_FILE = 15,
                FIND_DOCUMENT_BY_DOCID = 16,
                FIND_DOCUMENT_VERSION = 17,
                FIND_IDOC_TO_CHECK_ORDERID = 18,
                GET_AUTO_ATTACHED_DETAILS_FILE_WISE = 19,
                GET_DOCUMENT_INFO = 20,
                GET_FILE_DETAILS = 21,
                GET_MULTIPLE_DOC_SERIES_MUST = 22,
                GetOriginBPOShareType = 23,
                IsFileLinkingEnabled = 24,
                SELECT_FILE_DETAILS = 25,
                SelMasterData = 26,
                UPDATE_FILE_DETAILS = 27,
            }
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                OB_VALIDATE_DOC_UPLOAD_FAILED = 1,
                OB_VALIDATE_PRINT_FAILED = 2,
            }
            /// <summary>SQLIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLIndex
            {
                DocumentQuery = 1,
                KeywordSearchQueryWithPriority = 2,
                LikeGenealogy = 3,
                QueryBaseKeyword = 4,
                QueryRevComment = 5,
                QueryRevReviewRecordStatus = 6,
            }
            /// <summary>SQLProc values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLProc
            {
                DeleteExistingLiveCommentSessionFile = 1,
                DeleteLiveCommentSessionActivities = 2,
                DeleteLiveCommentSessionfiles = 3,
                DeleteLiveCommentSessionMembers = 4,
                DeleteLiveCommentSessionResources = 5,
                DeleteUnNotifiedLiveUserDetailsFile = 6,
                Modify_LiveCommentSession = 7,
                Select_LiveCommentSessionFiles = 8,
                Select_LiveCommentSessionMembers = 9,
            }
            /// <summary>SqlQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlQueries
            {
                DeleteReferenceDocRecord = 1,
                GetDocumentAllInfo = 2,
                GetDocumentOnLatestandObsoletedRevision = 3,
                UpdateRevision = 4,
                UpdateRevisionObsoleteCondition = 5,
            }
            /// <summary>SQLQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQueries
            {
                GET_DEFAULTASSORELTD_DOCNFO = 1,
            }
            /// <summary>SQLQuery values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQuery
            {
                GetLinkedObjects = 1,
            }
            /// <summary>SQLQueryIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQueryIndex
            {
                GET_DOC_FOR_CHECK_IMPLICIT_MAJ_VER = 1,
                GET_DOC_FOR_CHECK_LATEST_REV = 2,
                GET_DOC_FOR_CHECK_LATEST_VER_REV = 3,
                GET_DOC_FOR_CHECK_MAJ_VER = 4,
                GET_FILE_FOR_CHECK_LATEST_VER = 5,
                GET_FILE_FOR_CHECK_VER = 6,
                GET_FILE_PROPERTIES = 7,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                DELETE_FILE_INDEX_FOR_OLD_FILE_ID = 1,
                IS_OLD_REVISION = 2,
                UPDATE_FILE_INDEX_FOR_NEW_FILE_ID = 3,
                UPDATE_FILE_INDEX_FOR_OLD_FILE_ID = 4,
                UPDATE_UPLOAD_STATUS = 5,
                UPDATE_UPLOAD_STATUS_FOR_OLD_REVISION = 6,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Accepted = 1,
                Active = 2,
                // CDocument.ValidateDeleteAssoDocument reads DOC_STATUS 1 as approved; CWorkflow.ValidateRegret compares GetStatus (DOC_STATUS) with this.
                Approved = 1,
                Approved_Version = 19,
                Archived = 5,
                Cancelled = 6,
                Closed = 7,
                Completed = 8,
                Confirmed = 9,
                DRAFT = 10,
                Draft = DRAFT,
                Draft_Approved = 11,
                Editable = WorkInProgress,
                EOL = 13,
                FINAL = 14,
                Final = FINAL,
                InternalDocument_Open = 15,
                IN_WORKFLOW = 16,
                NEW = 17,
                NoResponse = 18,
                OBSOLETE = 4,
                Obsolete = OBSOLETE,
                Open = 20,
                Pending = 21,
                ReadyForApproval = 22,
                REGISTERED = 23,
                // The status Release writes (CEnumerator.DocumentStatus.Released), which GetStatus reads back.
                Released = Wrench_Shared.CEnumerator.DocumentStatus.Released,
                ReleasedForUseByOther = 25,
                Released_NON_STD = 26,
                Released_STD = 27,
                Revised = 28,
                // The status IssueDocument writes (DocumentStatus.ISSUED) and logs as "Document transmittal released.".
                TransmittalReleased = DocumentStatus.ISSUED,
                UnderDesign = 30,
                UnderReview = 31,
                Unknown = 32,
                Void = 33,
                WIP = WorkInProgress,
                // The status Release writes, in which a document's workflow ends (CSecurity.GetSecurityAccessFieldBasedOnStatus's status-wise rights).
                WorkflowCompleted = Released,
                WorkInProgress = 0,
            }
            /// <summary>SubModule values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubModule
            {
                GetAssignedObjects = 1,
                SQL_UpdateFile = 2,
            }
            /// <summary>TableName values as the callers name them; spellings of one name are aliases.</summary>
            public enum TableName
            {
                FILE_INDEX = 1,
            }
            /// <summary>TableNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum TableNames
            {
                FILE_INDEX = 1,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                DOC_INFO = 1,
                DOC_REF_DOC = 2,
            }
            /// <summary>TransientStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransientStatus
            {
                Creation = 1,
            }
            /// <summary>TreeView values as the callers name them; spellings of one name are aliases.</summary>
            public enum TreeView
            {
                GetMaxVersionForName = 1,
            }
            /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
            public enum Type
            {
                Attachment = 1,
                Comment = 2,
                DigitalSocialMedia = 3,
                Drawing = 4,
                Email = 5,
                MailAttachment = 6,
                Markup = 7,
                MeetingMinutes = 8,
                Normal = 9,
                Shortcut = 10,
                Transmittal = 11,
                VP = 12,
            }
            /// <summary>Types values as the callers name them; spellings of one name are aliases.</summary>
            public enum Types
            {
                Document = 1,
                Drawing = 2,
                DrawingDetail = 3,
                FileTransmittal = 4,
                Folder = 5,
                LinkedDocument = 6,
                MarkupFile = 7,
                MarkupToolsetDataFile = 8,
                MSProject = 9,
                Others = 10,
                Print = 11,
                Revision = 12,
                SchedulingSlip = 13,
                TransmittalAttachmnetBackup = 14,
                TransmittalBackup = 15,
            }
            /// <summary>Upload values as the callers name them; spellings of one name are aliases.</summary>
            public enum Upload
            {
                Complete = UploadStatus.Complete,
            }
            /// <summary>UploadStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum UploadStatus
            {
                AVAILABLE_ON_SERVER = Complete,
                Complete = 2,
                Incomplete = 3,
                Uploaded = 4,
            }
            /// <summary>VaultType values as the callers name them; spellings of one name are aliases.</summary>
            public enum VaultType
            {
                Native = 1,
                NonNative = 2,
            }
            /// <summary>VersionInfo groups the enums below.</summary>
            public static class VersionInfo
            {
                /// <summary>RevisionType values as the callers name them; spellings of one name are aliases. ValidateGetRevisionInfo reads GetRevisionInfo's object type under these names (a document is a File).</summary>
                public enum RevisionType
                {
                    DPFile = (int)DataObjectTypes.ORDER,
                    File = (int)DataObjectTypes.DOCUMENT,
                }
            }
            /// <summary>WF_SQL_QUERY_MAP_ENUM values as the callers name them; spellings of one name are aliases.</summary>
            public enum WF_SQL_QUERY_MAP_ENUM
            {
                IS_ASC_ON_DOC = 1,
            }
            /// <summary>ResultSetTable values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResultSetTable
            {
                FILE_ORIGIN = 1,
            }
            /// <summary>Document bank query: the genealogy key and creator of a document ({0} document id).</summary>
            public const int GetObjectInfo = 9301;
        }
    }
}
