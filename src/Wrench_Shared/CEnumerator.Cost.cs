using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Cost groups the enums below and the numbers callers read from it directly.</summary>
        public static class Cost
        {
            public const int CostException = 1;
            /// <summary>BetaDistribution values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaDistribution
            {
                EMPTYDISTROPTIONS = 1,
                EMPTYTOTAL = 2,
                INVALIDBUDGETLINEITEMID = 3,
                INVALIDDISTDATEVALUE = 4,
                INVALIDPERCENTAGE = 5,
            }
            /// <summary>BudgetDistributionStartDate values as the callers name them; spellings of one name are aliases.</summary>
            public enum BudgetDistributionStartDate
            {
                MODE_FIRSTWEEK = 1,
            }
            /// <summary>BudgetProviderValidation values as the callers name them; spellings of one name are aliases.</summary>
            public enum BudgetProviderValidation
            {
                // CCost.BetaDistributeBudgetLineItem also asks Cost message 1 for BetaDistribution.EMPTYDISTROPTIONS: this one takes a number of its own.
                NODATAFOUND = 201,
            }
            /// <summary>BudgetStartDateMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum BudgetStartDateMode
            {
                START_DATE = 1,
            }
            /// <summary>ChangeOrderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChangeOrderStatus
            {
                // UpdateChangeOrder stamps the approver or rejecter at CHANGE_ORDER_STATUS 4 or 3 (CCost.UpdateChangeOrder), and a commitment
                // takes only a change order at 3 (CCost.ValidateUpdateCommitment): 3 is the approved order, 4 the rejected one.
                Approved = 3,
                DRAFT = 2,
                REJECTED = 4,
                Rejected = REJECTED,
            }
            /// <summary>ChangeOrderType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChangeOrderType
            {
                // Orders are made as 63 (a work order: items on commitments) and 64 (a transfer: items on budget line items),
                // the numbers ValidateCreateChangeOrder accepts and ChangeRequestType gives the requests an order item refers to;
                // ValidateUpdateChangeOrder reads the same two as Issue/Return, ValidateChangeOrderItem as PAY_ITEM/ADDITIONAL.
                Enm_CO_TYPE_PAY_ITEM = 63,
                Enm_CO_TYPE_ADDITIONAL = 64,
                Issue = Enm_CO_TYPE_PAY_ITEM,
                Return = Enm_CO_TYPE_ADDITIONAL,
            }
            /// <summary>ChangeRequestStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChangeRequestStatus
            {
                Approved = 1,
                DRAFT = 2,
                REJECTED = 3,
            }
            /// <summary>ChangeRequestType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChangeRequestType
            {
                Enm_CR_TYPE_ADDITION = 1,
                // Requests are made as 63 and 64 (ValidateCreateChangeRequest); ValidateUpdateChangeRequest reads the same two as INBOUND/OUTBOUND.
                INBOUND = NewVessel,
                OUTBOUND = EditCost,
                NewVessel = 63,
                EditCost = 64,
            }
            /// <summary>CMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMsg
            {
                BUDGET_LINE_ITEM_DISTRIBUTION_ENTER_TO_CALCULATE = 1,
                BUDGET_LINE_ITEM_DISTRIBUTION_FROMDATE_VALIDATE = 2,
                BUDGET_LINE_ITEM_DISTRIBUTION_FROM_TODATE_VALIDATE = 3,
                BUDGET_LINE_ITEM_DISTRIBUTION_INVALID_FROMDATE = 4,
                BUDGET_LINE_ITEM_DISTRIBUTION_INVALID_TODATE = 5,
                BUDGET_LINE_ITEM_DISTRIBUTION_NODATA = 6,
                BUDGET_LINE_ITEM_DISTRIBUTION_NO_FROMDATE_TODATE = 7,
                BUDGET_LINE_ITEM_DISTRIBUTION_TODATE_VALIDATE = 8,
                ERROR_VALIDATE_MANAGE_BUDGETLINE_ITEM_DISTRIBUTION = 9,
                INVALID_BUDGET_LINEITEM_ID = 10,
                TIME_PHASED_BUDGET_PLEASE_ENTER_DIST_START_DATE = 11,
                TIME_PHASED_BUDGET_PLEASE_VALID_WEEK_START_DAY = 12,
            }
            /// <summary>CommitmentInvoicePaymentStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommitmentInvoicePaymentStatus
            {
                GRN = 1,
            }
            /// <summary>CommitmentOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommitmentOperation
            {
                DELETED = 1,
                NEW = 2,
            }
            /// <summary>COST_BUDGET_DISTRIBUTION_OPERATION values as the callers name them; spellings of one name are aliases.</summary>
            public enum COST_BUDGET_DISTRIBUTION_OPERATION
            {
                Remove = 1,
                Show = 2,
            }
            /// <summary>CostMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum CostMessages
            {
                CHANGE_REQUEST_REF_NO_UNIQUE_EXCEPTION = 1,
                CHANGE_REQUEST_REF_NO_UNIQUE_VALIDATION = 2,
                CHANGE_REQUEST_STATUS_VALIDATION = 3,
                CHANGE_REQUEST_TYPE_VALIDATION = 4,
                FUTURE_DATE_EXCEPTION = 5,
                GET_CHANGE_REQUEST_REF_NO_EXCEPTION = 6,
                INVALID_DATE_EXCEPTION = 7,
            }
            /// <summary>CSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum CSQL
            {
                GET_BUDGET_DISTRIBUTION_HEADERDETAIL = 1,
            }
            /// <summary>Error values as the callers name them; spellings of one name are aliases.</summary>
            public enum Error
            {
                CostCode = 1,
                FinishBeforeConstructionForecastStart = 2,
                FinishBeforeParentPlanStart = 3,
                ForecastStartAfterConstructionPlanFinish = 4,
                ForecastStartAfterParentFinish = 5,
                ForecastStartAfterParentPlanFinish = 6,
                ForecastStartBeforeConstructionPlanStart = 7,
                InvalidInformation = 8,
                InvalidRule = 9,
                ParentMayNotBeEditable = 10,
                PaymentFinishAfterConPlanFinish = 11,
                PaymentFinishBeforeParentStart = 12,
                PaymentForecastFinishAfterConPlanFinish = 13,
                PaymentPercentage = 14,
                PaymentPlanFinishAfterStart = 15,
                PaymentPlanStartDateBeforeEditStart = 16,
                PaymentStartDateAfterConstructionEnd = 17,
                PaymentStartDateAfterParentFinish = 18,
                PaymentStartDateafterParentFinish = PaymentStartDateAfterParentFinish,
                PaymentStartDateBeforeParentPlanStart = 19,
                VOWDRange = 20,
            }
            /// <summary>ErrorMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorMsg
            {
                Enm_ADD_ORDER_ID_DOES_NOT_EXIST = 1,
                Enm_CHANGE_ORDER_HEADER_DOES_NOT_EXIST = 2,
                Enm_CHANGE_REQUEST_OF_ADD_TYPE_DOESNOT_HAVE_ORDER_ID = 3,
                Enm_DUPLICATE_CHANGE_ORDER_ITEM = 4,
                Enm_INVALID_CHANGE_ORDER_ITEM_DETAIL = 5,
                Enm_INVALID_CHANGE_REQUEST_DTL_ID = 6,
                Enm_NO_AMOUNT_FOR_ITEM = 7,
                Enm_NO_QUANTITY_FOR_ITEM = 8,
                Enm_NO_RATE_FOR_ITEM = 9,
                Enm_NULL_REFERENCE = 10,
                Enm_PAY_ITEM_ORDER_ID_DOES_NOT_EXIST = 11,
                Enm_REFERED_REQUEST_AND_ORDER_ARE_DIFF = 12,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                BASELINE = BASELINE_ID,
                BASELINE_ID = 18,
                BUDGET_DISTRIBUTION_DTL_ID = 19,
                BUDGET_LINEITEM_ID = COST_ID,
                CHANGE_ORDER_DTL_ID = 20,
                CHANGE_ORDER_ID = COST_ID,
                CHANGE_REQUEST = COST_ID,
                CHANGE_REQUEST_DTL_ID = 21,
                COMMITMENT_ATTACHMENT_ID = 22,
                COMMITMENT_BOQ_ID = 23,
                CommitmentInvoice = COMMITMENT_INVOICE_ID,
                COMMITMENT_INVOICE_ATTACHMENT_ID = 24,
                CommitmentInvoiceAttachments = COMMITMENT_INVOICE_ATTACHMENT_ID,
                COMMITMENT_INVOICE_ID = 25,
                COST_CODE_ID = COST_ID,
                COST_ID = 26,
                COST_PAYMENT_TERMS = COST_ID,
                Enm_COST_CHANGE_ORDER_DTL_ID = CHANGE_ORDER_DTL_ID,
                iCOST_ATTACHMENT = COMMITMENT_ATTACHMENT_ID,
                iCOST_COMMITMENT = COST_ID,
                iCOST_COMMITMENT_BOQ = COMMITMENT_BOQ_ID,
                kiCostCommitmentInvoiceAttachmentsID = COMMITMENT_INVOICE_ATTACHMENT_ID,
                NG_COST_COMM_ATTACH_ID = COMMITMENT_ATTACHMENT_ID,
                NG_COST_COMMITMENTBOQ_ID = COMMITMENT_BOQ_ID,
                OPERATION_LOG_ID = 16,
                spBudgetDistributionId = BUDGET_DISTRIBUTION_DTL_ID,
                CostChangeRequestId = CHANGE_REQUEST,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                COMMITMENT_DOES_NOT_EXIST = 5, // CCosts (its only user) reads COST 1 and 2 for its caught failure and missing input too: numbers of its own
                COMMITMENT_IN_PO_TRACKING = 6, // as COMMITMENT_DOES_NOT_EXIST
                CO_WITH_COMMITMENT_EXISTS = 3,
                CR_WITH_COMMITMENT_EXISTS = 4,
                iGENERAL_EXCEPTION = 5,
                iINCOMING_OBJECT_INVALID = 6,
            }
            /// <summary>Object values as the callers name them; spellings of one name are aliases.</summary>
            public enum Object
            {
                /// <summary>A document attached to an invoice: UpdateCommitmentInvoice pins it to its revision as Documents.DocumentRegister,
                /// CreateCommitmentInvoice as object type 0 (its literal).</summary>
                Document = (int)DocumentObjectType.InvoiceDocument,
                /// <summary>A stored file attached to an invoice, of the type ValidateCreateCommitmentInvoice checks as DocumentObjectType.Attachments.</summary>
                File_Tracker = (int)DocumentObjectType.Attachments,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                BILL_BOQ_ADDED = 1,
                BUDGET_LINEITEM_REMOVE = 2,
                ChangeOrderAddItem = 3,
                ChangeOrderEdit = 4,
                ChangeOrderRemove = 5,
                ChangeOrderRemoveItem = 6,
                ChangeOrderUpdateItem = 7,
                ChangeRequestRemove = 8,
                COMMITMENT_DELETED = 9,
                CREATE = 10,
                CREATE_CHANGE_ORDER = 11,
                CREATE_CHANGE_REQUEST_ITEM = 12,
                CreateInvoice = 13,
                Delete = 14,
                Edit = 15,
                EDIT_COMMITMENT = 16,
                EditPaymentTerm = 17,
                Enm_INSERT_COST_CHANGE_ORDER = 18,
                Enm_INSERT_COST_CHANGE_ORDER_ITEM = 19,
                INSERT_CHANGE_REQUEST_ITEM = 20,
                PAYMENT_TERM_ADDED = 21,
                PAYMENT_TERM_DELETED = 22,
                RemoveChangeRequestDetail = 23,
                REMOVE_CHANGE_REQUEST_ITEM = 24,
                UPDATE_CHANGE_REQUEST_ITEM = 25,
                UPDATE_CHANGE_REQUEST_RECORD = 26,
                Updated = 27,
                UpdateItem = 28,
                Update_Change_Request_Item = 29,
                CreateChangeRequest = 30,
            }
            /// <summary>PaymentTermType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PaymentTermType
            {
                INVOICE = 1,
                Schedule = 2,
                JMS = 3,
            }
            /// <summary>PaySQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum PaySQLs
            {
                GetBudgetLineItemExists = 1,
                GetConstructionDate = 2,
                GetParentPaymentTerm = 3,
                GetSumTermPercent = 4,
            }
            /// <summary>QueryIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryIndex
            {
                GetBudgetLineItemDetails = 1,
                GetBudgetLineItemList = 2,
                UpdateBudgetLineItem = 3,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Admin = 1,
                APPROVE = 2,
                // CreateBaseline freezes the project's budget under Benchmark on the project: the edit of its costs, as CreateBudgetLineItem's COST_EDIT on the project.
                Benchmark = Edit,
                BUDGET = 4,
                BUDGET_EDIT = 5,
                CHANGE = Edit,
                CHANGE_ORDER = 7,
                ChangeOrderReject = 8,
                ApproveRejectChangeOrder = ChangeOrderReject,
                ChangeOrderRemove = 9,
                Delete = ChangeOrderRemove,
                ChangeOrderSubmit = 10,
                CreateChangeOrder = ChangeOrderSubmit,
                CHANGE_REQUEST = 11,
                CHANGE_REQUEST_AMOUNT = 12,
                CHANGE_REQUEST_INFO = 13,
                COMMITMENT_EDIT = Edit,
                CommitmentEdit = COMMITMENT_EDIT,
                COST_EDIT = Edit,
                COST_FORECAST = 16,
                COST_ITEM = 17,
                Create = 18,
                CreateChangeRequest = 32,
                CREATE_COMMITMENT = Create,
                DETAIL_CHANGE_ORDER = 20,
                DETAIL_CHANGE_ORDER_INFO = 21,
                Edit = 22,
                EDITBUDGETLINEITEM = Edit,
                NOMINAL = 24,
                OTC = 25,
                REMOVE_COMMITMENT = Delete,
                // BetaDistributeBudgetLineItem saves a budget line item's distribution under SAVEOBJECT and ManageBudgetLineItemDistribution
                // under UPDATE_WITHIN_PROJECT_ORDER: the edit of a budget line item, as UpdateBudgetLineItem's EDITBUDGETLINEITEM.
                SAVEOBJECT = Edit,
                Update = Edit,
                // UpdateCommitmentInvoice's right on the invoice's commitment: the edit, as CreateCommitmentInvoice's is the Create right.
                UpdateCommitmentInvoicePaymentStatus = Edit,
                UPDATE_WITHIN_PROJECT_ORDER = Edit,
                WRITE = Edit,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                BUDGETLINEITEM = 1,
                CHECK_BUDGETLINEITEM_NO = 2,
                CREATE_BUDGET_LINEITEM = 3,
                Enm_GET_CHANGE_ORDER_HDR_PARENT_INFO_BY_ID = 4,
                Enm_GET_CHANGE_ORDER_TYPE_BY_ID = 5,
                Enm_GET_COST_PARENT_ORDER_ID_BY_SEVERAL_ID = 6,
                Enm_GET_COST_PAY_ITEM_ORDER_ID_BY_ID_MANAGE_CALC_QTY = 7,
                Enm_GET_COST_TENDER_ADD_ITEM_ORDER_ID_BY_ID = 8,
                GET_BUDGETLINEITEM_ORDERID = 9,
                spGetCommitmentOrderId = 10,
                SQL_DEL_BUDGET_LINEITEM_DTL = 11,
                SQL_DEL_BUDGET_LINEITEM_DTL_BY_BUDGET_ITEM_ID_AND_DIST_RULE_ID = 12,
                SQL_DEL_BUDGET_LINEITEM_DTL_BY_ID = 13,
                SQL_DEL_BUDGET_LINEITEM_HDR = 14,
                SQL_UPD_BUDGET_DISTRIBUTION_PARENT = 15,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                CHANGE_ORDER_BY_COMMITMENT = 1,
                CHANGE_REQUEST_BY_COMMITMENT = 2,
                DELETE_COMMITMENT = 3,
                DELETE_COP_COMMITMENT_DETAIL = 4,
                DELETE_COST_COMMITMENT_DETAIL = 5,
                DELETE_COST_NOTE = 6,
                DELETE_TEMP_COMM_DETAIL = 7,
                GET_JMS_NCR_BY_COMMITMENT = 8,
                RESET_JMS_COMMITMENT_DETAIL_INSER_TEMP = 9,
                RESET_JMS_COST_UPDATE = 10,
                RESET_JMS_TENDER_REQUEST = 11,
                SUM_UPDATE_BOQ_ITEM = 12,
                UPDATE_CHANGE_ORDER_STATUS = 13,
                UPDATE_CHANGE_REQUEST_STATUS = 14,
            }
            /// <summary>Statement_Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statement_Identifiers
            {
                COMMITMENT_BOQ_ADDITIONFROMCOMMITMENT = 1,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // ValidateUpdateCommitment's "change order is submitted" (CCost.ValidateCreateCommitment): the status 3 the create's check reads (CCost.ValidateUpdateCommitment).
                SUBMITTED = (int)ChangeOrderStatus.Approved,
            }
            /// <summary>TimePhasedBudgetMethod values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimePhasedBudgetMethod
            {
                // BUDGET_DISTRIBUTION_INTERVAL, passed on as Task.BetaTimeInterval.
                MONTH = 1,
                WEEK = 0,
            }
        }
    }
}
