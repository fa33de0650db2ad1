/*
 * Handles a vendor accepting a tender invitation through two public methods and one private
 * helper. AcceptTender first runs ValidateAcceptTender, which reads the tender, the vendor row and
 * the vendor information in one batch of three queries and checks dates and statuses against them.
 * Only after that passes does it write the new vendor status and acceptance time, send the
 * invitation-workflow mail on a background task and log the operation. ValidateDataRejectTender
 * only checks for null and runs the shared input validation. Problems go into moBaton.Messages
 * with a FunctionFailure result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using System.Dynamic;
using System.Net.Mail;
using System.Net.NetworkInformation;
using Wrench_DataContract.Tender;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Data.Common;
using Microsoft.SqlServer.Server;
using static Wrench_Shared.CEnumerator.Masters;
using Utilities = Wrench_DataContract.Utilities;
namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns Successful only after the bid passes the field validation and every database
        /// rule. Every rejection adds exactly one exception message to moBaton.Messages and returns
        /// early. The finally block still writes the Class_END diagnosis on those paths.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAcceptTender(Bid oBid)
        {
            CDiagnostics oLogger = new(ref moBaton);
            CDBManager oDBManager = null;
            List<String> oErrMessages = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode vReturn = CEnumerator.ReturnCode.FunctionFailure;
            // The -1 defaults matter. A null TENDER_ID or ORIGIN_ID is sent to the queries as the
            // text "-1". A status that is never read stays -1, which matches none of the statuses
            // tested below.
            int variableTenderId = -1;
            int variableVendorOriginId = -1;
            int variableStatus = -1;
            int variableVendorStatus = -1;
            int variableCategoryType = -1;
            List<string> param_list = null;
            List<Utilities.SQL> sql_query_list = null;
            DataSet loDS = null;
            try
            {
                // Paired with the Class_END call in finally, so every exit, early returns
                // included, is bracketed in the diagnostics log.
                oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Class_START);
                oDBManager = new(ref moBaton);
                CUtility oUtility = new(ref moBaton);
                #region DATAVALIDATION
                // I) Validate Non-Null passed by reference objects
                if(oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.OBID_NULL, null),type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                // I) Validate User Input And PreExisting Business Logic Data
                if (ValidateDataAcceptTender(oBid) == CEnumerator.ReturnCode.FunctionFailure)
                {
                    // ValidateDataAcceptTender adds its own messages, so this return adds nothing
                    // further.
                    return vReturn;
                }
                if (oBid.bidHeader.TENDER_ID != null)
                    variableTenderId = (int)oBid.bidHeader.TENDER_ID;
                if (oBid.bidHeader.ORIGIN_ID != null)
                    variableVendorOriginId = (int)oBid.bidHeader.ORIGIN_ID;
                // II) PreExisting Business Logic And Validation Through Database
                param_list = new List<string>();  
                // The first query takes only the tender id. Its result is read below as table 0,
                // the tender row.
                param_list.Add(variableTenderId.ToString());
                sql_query_list = new List<Utilities.SQL>();
                sql_query_list.Add(new Utilities.SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Queries.GET_TENDER_DETAILS),
                    Parameter = param_list
                });
                // A new list is needed for each query, because each SQL entry keeps its own
                // Parameter reference. Reusing one list would give all three queries the same
                // values. This second query expects origin id first, then tender id.
                param_list = new List<string>();
                param_list.Add(variableVendorOriginId.ToString());
                param_list.Add(variableTenderId.ToString());
                sql_query_list.Add(new Utilities.SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Queries.GET_VENDOR_DETAILS_FOR_ACCEPT),
                    Parameter = param_list
                });
                // The third query is keyed only by tender id. Its result is read as table 2, which
                // holds the invitation expiry.
                param_list = new List<string>();
                param_list.Add(variableTenderId.ToString());
                sql_query_list.Add(new Utilities.SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Queries.GET_VENDOR_INFORMATION_FOR_ACCEPT),
                    Parameter = param_list
                });
                loDS = new();
                // The three queries go to the database in one GetData call. The code below reads
                // the results by position: table 0 holds the tender, table 1 the vendor status and
                // table 2 the invitation data.
                loDS = oDBManager.GetData(sql_query_list);
                // Any missing DataSet, zero tables, or an empty row set among the tables that came
                // back counts as a tender that does not exist. For example, three tables with
                // table 1 empty fail here. The Count guards only test the tables that are present,
                // so a DataSet with just one non-empty table passes this check.
                if (loDS == null || loDS.Tables.Count == 0 || (loDS != null && loDS.Tables.Count > 0 && loDS.Tables[0].Rows.Count == 0) || (loDS != null && loDS.Tables.Count > 1 && loDS.Tables[1].Rows.Count == 0) || (loDS != null && loDS.Tables.Count > 2 && loDS.Tables[2].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.TENDER_NOT_EXIST, null), type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                // The flag is compared as text, so only a value whose string form is exactly "1"
                // blocks the bid.
                if (loDS.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.BID_SUBMISSION_DATE_OVER, null), type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                if (loDS != null && loDS.Tables.Count > 0 && loDS.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse sets the out value to 0 when parsing fails, so an unreadable
                    // status or category becomes 0, not -1.
                    int.TryParse(loDS.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out variableStatus);
                    int.TryParse(loDS.Tables[0].Rows[0]["CATEGORY"].ToString(), out variableCategoryType);
                }
                // The date and closed-state checks in this block apply only to spot-sales tenders.
                // Other categories go straight to the status checks.
                if (variableCategoryType == Convert.ToInt32(CEnumerator.TenderCategory.SpotSales))
                {
                    // For spot sales, a tender that is closed for submission or already has
                    // updated bid details cannot be accepted.
                    if (variableStatus == (long)CEnumerator.TenderStatus.SubmissionClosed || variableStatus == (long)CEnumerator.TenderStatus.BidDetailsUpdated)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.CANT_REVERT_TENDER_CLOSED, null), type: CEnumerator.MessageType.Exception);
                        return vReturn;
                    }
                    else
                    {
                        // A DBNull expiry skips this check. Otherwise the stored expiry is
                        // compared with the current minute, which GetDate returns as text in the
                        // DD_SLASH_MM_SLASH_YYYY format and DateTime.Parse reads back. An earlier
                        // expiry means the invitation has lapsed.
                        if (loDS.Tables[2].Rows[0]["INVITATION_EXPIRE_ON"] != System.DBNull.Value && (DateTime.Parse(loDS.Tables[2].Rows[0]["INVITATION_EXPIRE_ON"].ToString()) < DateTime.Parse(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.DD_SLASH_MM_SLASH_YYYY))))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.INVITATION_EXPIRED, null), type: CEnumerator.MessageType.Exception);
                            return vReturn;
                        }
                        // A spot-sales bid start date earlier than the current minute is reported
                        // as BID_CLOSED.
                        if (DateTime.Parse(loDS.Tables[0].Rows[0]["BID_START_DATE"].ToString()) < DateTime.Parse(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.DD_SLASH_MM_SLASH_YYYY)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.BID_CLOSED, null), type: CEnumerator.MessageType.Exception);
                            return vReturn;
                        }
                    }
                }
                // VendorsAdded gets its own message, TENDER_NOT_PUBLISHED, ahead of the general
                // status gate below.
                if (variableStatus == (long)CEnumerator.TenderStatus.VendorsAdded)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.TENDER_NOT_PUBLISHED, null), type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                // Acceptance is only allowed while the tender is TenderPublished,
                // AcceptedPendingBid or DeclinedPendingBid. Any other value, including 0 from a
                // failed parse, is rejected as not having received an invitation.
                if (variableStatus != (long)CEnumerator.TenderStatus.TenderPublished && variableStatus != (long)CEnumerator.TenderStatus.AcceptedPendingBid && variableStatus != (long)CEnumerator.TenderStatus.DeclinedPendingBid)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.REV_NOT_RECEIVE_INVITATION, null), type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                if (loDS != null && loDS.Tables.Count > 1 && loDS.Tables[1].Rows.Count > 0)
                {
                    // If table 1 is missing, variableVendorStatus stays -1 and the switch below
                    // takes the default branch.
                    int.TryParse(loDS.Tables[1].Rows[0]["VENDOR_STATUS"].ToString(), out variableVendorStatus);
                }
                switch (variableVendorStatus)
                {
                    // A vendor already in AcceptedPendingBid passes with no further checks.
                    case (int)CEnumerator.TenderStatus.AcceptedPendingBid:
                        break;
                    case (int)CEnumerator.TenderStatus.BidSubmitted:
                    case (int)CEnumerator.TenderStatus.BidDetailsUpdated:
                    // BidSubmitted, BidDetailsUpdated and every unlisted status, -1 included,
                    // share the block below.
                    default:
                        {
                            // Treats the vendor as having already accepted if it has submitted or
                            // updated a bid, or if INVITATION_ACCEPTED_ON has any text. A DBNull
                            // value turns into an empty string, so it does not count. The message
                            // depends on the category. A category that is neither export nor spot
                            // sales falls through without a message.
                            if (variableVendorStatus == (int)CEnumerator.TenderStatus.BidSubmitted || variableVendorStatus == (int)CEnumerator.TenderStatus.BidDetailsUpdated || loDS.Tables[1].Rows[0]["INVITATION_ACCEPTED_ON"].ToString().Length > 0)
                            {
                                if (variableCategoryType == Convert.ToInt32(CEnumerator.TenderCategory.ExportTenderSales))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.ALREADY_ACCEPTED_TENDER, null), type: CEnumerator.MessageType.Exception);
                                    return vReturn;
                                }
                                else if (variableCategoryType == Convert.ToInt32(CEnumerator.TenderCategory.SpotSales))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.ALREADY_BEEN_ADDED, null), type: CEnumerator.MessageType.Exception);
                                    return vReturn;

                                }
                            }
                            // A vendor that declined earlier is refused with a category-specific
                            // message. A vendor in another category, or with any other status,
                            // reaches the break and passes.
                            if (variableVendorStatus == (long)CEnumerator.TenderStatus.Declined)
                            {
                                if (variableCategoryType == Convert.ToInt32(CEnumerator.TenderCategory.ExportTenderSales))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.ALREADY_DECLINED_TENDER, null), type: CEnumerator.MessageType.Exception);
                                    return vReturn;
                                }
                                else if (variableCategoryType == Convert.ToInt32(CEnumerator.TenderCategory.SpotSales))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.ALREADY_BEEN_DECLINED, null), type: CEnumerator.MessageType.Exception);
                                    return vReturn;

                                }
                            }
                            break;
                        }
                }
                // Validation Complete
                vReturn = CEnumerator.ReturnCode.Successful;
                #endregion
            }
            catch (Exception e)
            {
                // The exception text becomes the parameter of UNEXPECTED_EROR. vReturn is still
                // FunctionFailure here, because it is only set to Successful as the last step of
                // the try block.
                oErrMessages = new List<string>();
                oErrMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Exceptions.UNEXPECTED_EROR, forParams: oErrMessages),type: CEnumerator.MessageType.Exception);
            }
            finally
            {
                // Runs on every exit, the early returns included.
                oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Class_END);
                oLogger = null;
                oErrMessages = null;
                oDBManager = null;
                oTools = null;
                param_list = null;
                sql_query_list = null;
                loDS = null;
            }
            return vReturn;
        }
        /// <summary>
        /// Performs the acceptance once ValidateAcceptTender succeeds. The result is Successful as
        /// soon as the status update runs. The mail step and the log step come after that, so an
        /// exception in them is reported as UNEXPECTED_EROR while the method still returns
        /// Successful.
        /// </summary>
        public CEnumerator.ReturnCode AcceptTender(Bid oBid)
        {
            CEnumerator.ReturnCode vReturn = CEnumerator.ReturnCode.FunctionFailure;
            CDiagnostics oLogger = new(ref moBaton);
            CDBManager oDBManager = null;
            List<String> oErrMessages = null;
            CTools oTools = null;
            int variableTenderId = -1;
            int variableVendorOriginId = -1;
            int variableStatus = -1;
            int variableInternalRev = -1;
            DataSet oDS = null;
            List<String> variableOldVendorStatus = null;
            string variableTenderRef = string.Empty;
            List<Utilities.SQL> sql_query_list = null;
            MailList mailList = null;
            MailRequest mailRequest = null;
            CMail oMailThread;
            CMail oMail = null;
            int processid = 1;
            DataSet oDsMailDetails = null;
            try
            {
                oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Class_START);
                oDBManager = new(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new(ref moBaton);
                CUtility oUtility = new(ref moBaton);
                #region  DATA_VALIDATION
                // I) Validate Non-Null passed by reference objects
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.OBID_NULL, null), type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                // II) Validate Input Parameters and PreExisting Business Logic
                if (ValidateAcceptTender(oBid) == CEnumerator.ReturnCode.FunctionFailure)
                {
                    // The validator has already added its message, so this return adds none.
                    return vReturn;
                }
                // III) Operation
                if (oBid.bidHeader.TENDER_ID != null)
                    variableTenderId = (int)oBid.bidHeader.TENDER_ID;
                if (oBid.bidHeader.ORIGIN_ID != null)
                    variableVendorOriginId = (int)oBid.bidHeader.ORIGIN_ID;
                // The tender row is read again here to get the reference number, status and
                // internal revision. They are used to choose the new vendor status and to fill the
                // operation log.
                variableOldVendorStatus = new List<string>();
                variableOldVendorStatus.Add(variableTenderId.ToString());
                sql_query_list = new List<Utilities.SQL>();
                sql_query_list.Add(new Utilities.SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Queries.GET_TENDER_DETAILS),
                    Parameter = variableOldVendorStatus
                });
                oDS = new();
                // If no row comes back, the reference number stays empty, the status stays -1 and
                // the revision stays -1. The else branch below then applies.
                oDS = oDBManager.GetData(sql_query_list);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    variableTenderRef = oDS.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    // TryParse leaves 0 for an unparsable status or revision, not -1.
                    int.TryParse(oDS.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out variableStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out variableInternalRev);
                }
                DataSet oCurrentState = new();
                // The vendor status written depends on the tender's status. A Declined tender
                // gives AcceptedPendingBid, SubmissionClosed gives BidSubmitted, and anything else
                // gives Accepted.
                if (variableStatus == Convert.ToInt32(CEnumerator.TenderStatus.Declined))
                    CSQLManager.MakeParm(ref oCurrentState, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.Int, Convert.ToInt32(CEnumerator.TenderStatus.AcceptedPendingBid).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                else if (variableStatus == Convert.ToInt32(CEnumerator.TenderStatus.SubmissionClosed))
                    CSQLManager.MakeParm(ref oCurrentState, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.Int, Convert.ToInt32(CEnumerator.TenderStatus.BidSubmitted).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                else
                    CSQLManager.MakeParm(ref oCurrentState, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.Int, Convert.ToInt32(CEnumerator.TenderStatus.Accepted).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                // The acceptance time is the current minute, taken as text in the
                // DD_SLASH_MM_SLASH_YYYY format. Together with VENDOR_STATUS it makes up the
                // columns to assign.
                CSQLManager.MakeParm(ref oCurrentState, "INVITATION_ACCEPTED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.DD_SLASH_MM_SLASH_YYYY), CEnumerator.DBManager.DBOperators.Assignment);
                // Turns the collected assignments into one SET clause and passes it the client
                // time zone from moBaton.
                string variableSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oCurrentState);
                variableOldVendorStatus = new List<string>();
                List<string> variableQueryList = new();
                // The list is reused as the template parameters for the update, in this order: SET
                // clause, tender id, vendor origin id. The order has to match the
                // ADD_INVITATION_ACCEPTED_STATUS template.
                variableOldVendorStatus.Add(variableSetStatement);
                variableOldVendorStatus.Add(variableTenderId.ToString());
                variableOldVendorStatus.Add(variableVendorOriginId.ToString());
                // Here GetSQL takes the parameters directly and returns finished SQL text.
                // ExecuteSQL receives only text, with no separate parameter list.
                variableQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Queries.ADD_INVITATION_ACCEPTED_STATUS, variableOldVendorStatus));
                // If the update fails, vReturn stays FunctionFailure, and no mail is sent and no
                // operation is logged.
                if (variableQueryList.Count > 0 && oDBManager.ExecuteSQL(variableQueryList) == CEnumerator.ReturnCode.Successful)
                {
                    // Success is set before the mail step, so a mail that is not built or not sent
                    // does not change the result.
                    vReturn = CEnumerator.ReturnCode.Successful;
                    mailRequest = new MailRequest();
                    mailRequest.mailList = new List<MailList>();
                    #region Mail code
                    oDsMailDetails = new DataSet();
                    // Extra values for the mail template: the vendor origin id, the origin type
                    // marker and the literal status text "Accepted".
                    Dictionary<string, List<string>> strings = new();
                    strings.Add("VENDOR_ORIGIN_ID", new List<string> { variableVendorOriginId.ToString() });
                    strings.Add("ORIGIN_TYPE", new List<string> { ((long)CEnumerator.MailAdditionalInfo.VENDOR_ORIGIN_MAIL).ToString() });
                    strings.Add("VENDOR_STATUS", new List<string> { "Accepted" });
                    mailList = new MailList();
                    mailList.PROCESS_ID = processid;
                    // One mail entry, for process 1, addressed to the invitation sub-operation of
                    // the vendor-tenders workflow for this tender id.
                    mailList.mailHeader = new MailHeader()
                    {
                        OBJECT_ID = new List<int> { variableTenderId },
                        OPERATION_ID = (int)CEnumerator.MailOperation.VendorTenders,
                        SUB_OPERATION_ID = (int)CEnumerator.Mail.TenderMailOperation.Inviation,
                        EXT_MAIL_TYPE = (int)CEnumerator.MailExtType.Workflow,
                        CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Email,
                        ADDITIONAL_INFORMATION = strings

                    };
                    mailRequest.mailList.Add(mailList);
                    // FrameMailStructure fills oDsMailDetails. Nothing is sent unless it succeeds
                    // and its first table has at least one row.
                    if (oMail.FrameMailStructure(mailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Successful)
                    {
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oUtility1 = new(ref moBaton);
                            // The background task gets a CMail built on the baton that CopyBaton
                            // returns, not on moBaton itself.
                            CBaton newBaton = oUtility1.CopyBaton(moBaton);
                            oMailThread = new CMail(ref newBaton);
                            // The task is started and never awaited. The method returns before the
                            // mail goes out, and the catch below never sees any exception raised
                            // inside the task.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.EmailOutBox, ref oDsMailDetails, true, true);
                                return;
                            });
                        }
                    }
                    #endregion Mail code
                    // Records the acceptance against the tender id and internal revision. If the
                    // tender row was missing, this uses an empty reference and a revision of -1.
                    LogOperation(CEnumerator.Tender.Operations.AcceptTender, "Tender '" + variableTenderRef + "' has been accepted.", variableTenderId, variableInternalRev);
                }
                #endregion
            }
            catch (Exception e)
            {
                // Also catches failures from the mail setup and LogOperation. If those fail after
                // the update, the message is added but the returned value stays Successful.
                oErrMessages = new List<string>();
                oErrMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Exceptions.UNEXPECTED_EROR, forParams: oErrMessages),type: CEnumerator.MessageType.Exception);
            }
            finally
            {
                oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Class_END);
                oLogger = null;
                oDBManager = null;
                oTools = null;
                oErrMessages = null;
                variableOldVendorStatus = null;
                oDS = null;
                sql_query_list = null;
            }
            return vReturn;
        }
        /// <summary>
        /// Checks only that oBid is present and that CUtility.ValidateInputData accepts it. It does
        /// not touch the database. Unlike the other methods, it writes no Class_START diagnosis,
        /// only Class_END.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRejectTender(Bid oBid)
        {
            CDiagnostics oLogger = new(ref moBaton);

            CEnumerator.ReturnCode vReturn = CEnumerator.ReturnCode.FunctionFailure;
            List<String> oErrMessages = null;
            CUtility oUtility = null;
            try
            {

                oUtility = new CUtility(ref moBaton);
                // I) Validate Non-Null passed by reference objects
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (long)CEnumerator.Tender.Exceptions.OBID_NULL, null),type: CEnumerator.MessageType.Exception);
                    return vReturn;
                }
                // II) Validate User Input
                if (oUtility.ValidateInputData(oBid) == CEnumerator.ReturnCode.FunctionFailure)
                {
                    return vReturn;
                }
                // III) Validation Completed
                vReturn = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception e)
            {
                oErrMessages = new List<string>();
                oErrMessages.Add(e.Message);
                // Unexpected errors here are reported under the Masters module's UNEXPECTED_EROR,
                // not under Tender.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, (int)CEnumerator.Masters.Exceptions.UNEXPECTED_EROR, forParams: oErrMessages),type: CEnumerator.MessageType.Exception);
                vReturn = CEnumerator.ReturnCode.FunctionFailure;
            }
            finally
            {
                oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Class_END);
                oLogger = null;
                oErrMessages = null;
                oUtility = null;
            }
            // Returns FunctionFailure on every path except the one that reaches the end of the try
            // block.
            return vReturn;
        }
    }
}
