/*
 * Re-publishes a tender and checks whether a tender may be revised, both as members of the partial
 * CTender class working through the shared moBaton. RePublishTender first reads the tender's
 * revision number and status. It then builds invitation mails for the quoting vendors and queues
 * SQL that resets vendor responsibilities and the quote total, reopening the tender if it was
 * Submitted. That SQL runs in one transaction, after which each existing bid is revised and the
 * notification configurations are set up. The finally block commits or rolls back, and the
 * prepared mail task starts only after a successful commit. ValidateReviseTender checks user
 * permission, order security and an allowed tender status.
 */
using System;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Notifications;

namespace PelvaNix
{
    /// <summary>
    /// Contains business rules bound to all Tender objects.
    /// </summary>
    public partial class CTender
    {
        #region Declarations


        #endregion

        /// <summary>
        /// Returns Success only when the queued SQL ran, every bid revision succeeded and the
        /// commit in the finally block succeeded. Every early return leaves lReturnStatus at
        /// Failure, so any open transaction is rolled back.
        /// </summary>
        public CEnumerator.ReturnCode RePublishTender(Wrench_DataContract.Tender.Tender oRePublishTender)
        {

            // Stays Failure until the bid revisions finish; the finally block decides between
            // commit and rollback by reading this value.
            CEnumerator.ReturnCode lReturnStatus = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oQueryParams = null;
            List<string> lstErrorParam = null;
            CTools oTools = null;
            int lTenderId = -1;
            int lTenderStatus = -1;
            DataSet oTenderDs = null;
            List<string> lstParam = null;
            string lstrSQL = string.Empty;
            DataSet ds = new DataSet();
            string lstrOriginIDs = string.Empty;
            DataSet dsMailDetails = null;
            List<SQL> oSQL = null;
            string vendorid = string.Empty;
            MailList moMailList = null;
            MailRequest oRequest = null;
            CMail oMail = null;
            int number = 1;
            List<int> empIDs = null;
            int intTenderRevNo = -1;
            DataSet oDataSetRe = null;
            DataSet dsBid = null;
            CEnumerator.ReturnCode lResultBid = CEnumerator.ReturnCode.Success;
            BidHeader oBidHeader = null;
            Wrench_DataContract.Tender.Bid oBid = null;
            string lstrVendorOriginId = string.Empty;
            CNotifications oNotify = new CNotifications(ref moBaton);
            DataSet oNotificationDataSet = null;
            // Nullable because it receives TENDER_SETTINGS.CLOSURE_TEMPLATE_ID, which is then
            // passed on as MAIL_TEMPLATE_ID for the closure notification.
            int? lAttemptTemplateId = -1;
            int lConfigCount = -1;
            List<LogDetails> lstLogDetails = new List<LogDetails>();
            CUtility oUtility;
            int lTaskID = -1;
            // Set to Success only after the transaction has started, so the finally block commits
            // or rolls back only when a transaction is actually open.
            CEnumerator.ReturnCode leResultTxn = CEnumerator.ReturnCode.Failure;
            // Created only when mail details were framed, and started only after the commit
            // succeeds, so vendors are never mailed about a rolled-back republish.
            Task oMailTask = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methodstarted);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);

                //Check if the request is null
                if (oRePublishTender == null)
                {
                    // A null request is rejected before any database work, so no transaction
                    // exists at this return.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchTender, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorAlert, null);
                    return lReturnStatus;
                }



                //Validate CValidatePublishTender
                if (ValidateRePublishTender(oRePublishTender) == CEnumerator.ReturnCode.Failure)
                {
                    // Validation failures return Failure; any messages come from the validator,
                    // not from this method.
                    return lReturnStatus;
                }


                if (oRePublishTender.tenderDetails.TENDER_ID != null)
                {
                    // When TENDER_ID is null, lTenderId stays -1 and every later query runs with
                    // -1 as the tender id.
                    lTenderId = Convert.ToInt32(oRePublishTender.tenderDetails.TENDER_ID);
                }

                //Get Tender Revision No
                lstParam = new List<string>();
                lstParam.Add(lTenderId.ToString());
                List<SQL> lstSql = new List<SQL>();
                lstSql.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.GetTenderStatus),
                    Parameter = lstParam
                });
                oTenderDs = new DataSet();
                // The GetTenderStatus query supplies the revision number used by the audit entry
                // and the status that decides whether the tender is reopened.
                oTenderDs = oDBManager.GetData(lstSql);

                // With no matching row, intTenderRevNo and lTenderStatus stay -1, so the
                // Submitted-to-Open update further down is skipped.
                if (oTenderDs != null && oTenderDs.Tables.Count > 0 && oTenderDs.Tables[0].Rows.Count > 0)
                {
                    string lblnSecondTimeBatch = oTenderDs.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    int.TryParse(oTenderDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intTenderRevNo);
                    int.TryParse(oTenderDs.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out lTenderStatus);
                }
                oQueryParams = new List<string>();
                
                empIDs = new List<int>();
                // Only vendors whose OPERATION_ID is VendorResponsibility_Provide_Quote are
                // mailed. For example, vendors with origin ids 12 and 15 give "12,15", which
                // becomes the single parameter of the vendor list query.
                vendorid = string.Join(",", oRePublishTender.tenderVendor.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.OPERATIONS.VendorResponsibility_Provide_Quote).Select(x => x.ORIGIN_ID).ToList());
                lstParam = new List<string>();
                lstParam.Add(vendorid.ToString());

                lstrSQL = CSQLManager.GetSQL(CEnumerator.Modules.WrenchCompany, (int)CEnumerator.Company.SQLs.GetVendorListFromOriginId, lstParam);
                    oSQL = new List<SQL>();
                    oSQL.Add(new SQL()
                    {
                        Query = lstrSQL
                    });

                    ds = new DataSet();
                    ds = oDBManager.GetData(oSQL);

                // If no vendor rows come back, the method returns Failure before any transaction
                // starts, so nothing is updated.
                if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
                {
                    return lReturnStatus;
                }
                oRequest = new MailRequest();
                oRequest.mailList = new List<MailList>();

                dsMailDetails = new DataSet();


                // Each vendor row becomes its own mail entry, numbered through PROCESS_ID from 1.
                // For example, three rows give entries 1, 2 and 3, and the summary entry after the
                // loop gets 4.
                for (int row = 0; row < ds.Tables[0].Rows.Count; row++)

                {

                    // ADDITIONAL_INFORMATION carries the vendor origin id and the Vendor origin
                    // type with each mail header.
                    Dictionary<string, List<string>> additionalInfo = new Dictionary<string, List<string>>();
                    additionalInfo.Add("VENDOR_ORIGIN_ID", new List<string>() {
                            ds.Tables[0].Rows[row]["ORIGIN_ID"].ToString() });

                    additionalInfo.Add("ORIGIN_TYPE", new List<string>
                        {
                            ((int)CEnumerator.OriginAndUserType.Vendor).ToString()
                        });



                    moMailList = new MailList();
                    moMailList.PROCESS_ID = number;


                    moMailList.mailHeader = new MailHeader()
                    {
                        OBJECT_ID = new List<int>() { lTenderId },
                        OPERATION_ID = 115,
                        SUB_OPERATION_ID = 3,
                        SUBJECT = oRePublishTender.tenderMail.SUBJECT,
                        MESSAGE = oRePublishTender.tenderMail.MESSAGE,
                        EXT_MAIL_TYPE = (int)CEnumerator.EXTMailActionType.Alert,
                        CONTENT_TYPE = (int)CEnumerator.Mail.eContentType.HTML,
                        ADDITIONAL_INFORMATION = additionalInfo
                    };

                    moMailList.mailInternalUsers = new List<MailInternalUser>() {
                        new MailInternalUser(){
                            // The mail goes to the vendor row's DEFAULT_USER_ID. An empty or
                            // DBNull value makes Convert.ToInt32 throw, and the catch block then
                            // ends the method with Failure.
                            USER_ID = Convert.ToInt32(ds.Tables[0].Rows[row]["DEFAULT_USER_ID"].ToString()),
                            MAIL_MODE = (int)CEnumerator.Mail.eMailMode.TO
                        }
                    };
                    oRequest.mailList.Add(moMailList);
                    number++;
                    // Collects the origin id of each mailed vendor, and the summary entry below
                    // passes the list as SUB_OBJECT_ID.
                    empIDs.Add(Convert.ToInt32(ds.Tables[0].Rows[row]["ORIGIN_ID"].ToString()));
                }

                // A single extra entry uses the same operation id as the vendor mails with a
                // different sub-operation id. It has no subject, message or recipients of its own,
                // only the tender and the list of vendor origin ids.
                moMailList = new MailList();
                moMailList.PROCESS_ID = number;
                moMailList.mailHeader = new MailHeader()
                {
                    OBJECT_ID = new List<int>() { lTenderId },
                    SUB_OBJECT_ID = empIDs,
                    OPERATION_ID = 115,
                    SUB_OPERATION_ID = 4,
                    EXT_MAIL_TYPE = (int)CEnumerator.EXTMailActionType.Alert,
                    CONTENT_TYPE = (int)CEnumerator.Mail.eContentType.HTML
                };
                oRequest.mailList.Add(moMailList);

                // The mail task is built only when FrameMailStructure succeeds and returns at
                // least one row. Otherwise the republish goes on without sending mail.
                if (oMail.FrameMailStructure(oRequest, ref dsMailDetails) == CEnumerator.ReturnCode.Success && dsMailDetails != null && dsMailDetails.Tables.Count > 0 && dsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oCopyUtility = new CUtility(ref moBaton);
                    CBaton oThreadBaton = oCopyUtility.CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref oThreadBaton);
                    // Mail is sent on a background task that has its own copy of the baton, so the
                    // mail thread does not share moBaton with this request. It is prepared here
                    // and started only after the transaction below commits.
                    oMailTask = new Task(() =>
                    {

                        // dsMailDetails is captured by the lambda, so the task works on the framed
                        // mail details when it finally starts.
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Add_Edit, ref dsMailDetails, true, true);
                    });
                }



                //Update all vendor responsibility tasks
                for (int z = 0; z < oRePublishTender.tenderVendor.Count; z++)
                {

                    ds = new DataSet();
                    // Puts the vendor responsibility back to QuoteInvitationPending and sets
                    // SUBMITTED_ON to DateTime.MinValue.
                    CSQLManager.MakeParm(ref ds, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Vendor.VendorStatus.QuoteInvitationPending).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref ds, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DateTime, DateTime.MinValue.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);


                    // lstrOriginIDs holds the SET clause built from the two parameters, not a list
                    // of ids; it is the first parameter of the update query.
                    lstrOriginIDs = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);

                    lstParam = new List<string>();
                    lstParam.Add(lstrOriginIDs);
                    lstParam.Add(lTenderId.ToString());
                    // ORIGIN_ID.Value throws when a vendor has no origin id, which ends the method
                    // through the catch block with Failure.
                    lstParam.Add(oRePublishTender.tenderVendor[z].ORIGIN_ID.Value.ToString());
                    oQueryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.SetOriginStatusAndTimeStampIntoVendorResponsibility, lstParam));
                }

                // Joins the origin ids of all vendors, for example "12,15,20". GetBidHeader uses
                // this list to find the bids to revise.
                lstrVendorOriginId = string.Join(",", oRePublishTender.tenderVendor.Select(x => x.ORIGIN_ID).ToArray());
                // Only a tender in Submitted status is moved back to Open, with the current user
                // and time stamped as publisher. Tenders in any other status keep their status.
                if (lTenderStatus == (int)CEnumerator.Tender.TenderStatus.Submitted)
                {
                    //Update Tender
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Tender.TenderStatus.Open).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref ds, "PUBLISHED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref ds, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds), CEnumerator.DBManager.DBOperators.EqualTo);
                    // Records the tender field changes in lstLogDetails; they are written by
                    // LogOperation only after the SQL and the bid revisions succeed.
                    oTools.AuditChange(lstLogDetails, CEnumerator.Objects.Tender, lTenderId, intTenderRevNo, (int)CEnumerator.Tender.OPERATIONS.Publish, CEnumerator.Objects.None, -1, -1, "TENDER_DTL", "TENDER_ID", "", ds, "");

                    lstrSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);
                    lstParam = new List<string>();
                    lstParam.Add(lstrSQL);
                    lstParam.Add(lTenderId.ToString());
                    oQueryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.UpdateTenderDetails, lstParam));
                }

                //Update quote number to 0
                lstParam = new List<string>();
                lstParam.Add(lTenderId.ToString());
                // Added on every call, so the batch always contains at least this quote reset
                // statement.
                oQueryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.ResetQuoteTotal, lstParam));

                if (oQueryParams.Count > 0)
                {
                    // A failed transaction start returns at once with leResultTxn still Failure,
                    // so the finally block neither commits nor rolls back.
                    leResultTxn = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                    if (leResultTxn == CEnumerator.ReturnCode.Failure)
                    {
                        return lReturnStatus;
                    }

                    // All queued statements run inside the open transaction. If ExecuteSQL fails,
                    // lReturnStatus stays Failure and the finally block rolls back.
                    if (oDBManager.ExecuteSQL(oQueryParams) == CEnumerator.ReturnCode.Success)
                    {
                        lstParam = new List<string>();
                        lstParam.Add(lTenderId.ToString());
                        lstParam.Add(lstrVendorOriginId);
                        lstSql = new List<SQL>();
                        lstSql.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.GetBidHeader, lstParam)
                        });


                        dsBid = new DataSet();
                        // Bid headers are read inside the transaction, after the vendor
                        // responsibilities and quote total have been reset.
                        dsBid = oDBManager.GetData(lstSql);

                        if (dsBid != null && dsBid.Tables.Count > 0 && dsBid.Tables[0].Rows.Count > 0)
                        {

                            for (int rowNo = 0; rowNo < dsBid.Tables[0].Rows.Count; rowNo++)
                            {
                                oBidHeader = new BidHeader()
                                {
                                    BID_ID = Convert.ToInt32(dsBid.Tables[0].Rows[rowNo]["BID_ID"].ToString()),
                                    TENDER_ID = lTenderId,
                                    OPERATION_ID = (int)CEnumerator.Tender.BIDOPERATION.Revise,
                                    TENDER_INT_REV_NO = Convert.ToInt32(dsBid.Tables[0].Rows[rowNo]["TENDER_INT_REV_NO"].ToString()),
                                };

                                oBid = new Wrench_DataContract.Tender.Bid()
                                {
                                    PROCESS_ID = oRePublishTender.PROCESS_ID ?? 1,
                                    bidHeader = oBidHeader,

                                };

                                lResultBid = ReviseBid(oBid);
                                if (lResultBid == CEnumerator.ReturnCode.Failure)
                                {
                                    // A failed bid revision stops the loop. Because lReturnStatus
                                    // is still Failure, the finally block rolls back everything,
                                    // including bids already revised.
                                    return lReturnStatus;
                                }

                            }
                           
                        }
                        // Set before the logging and notification steps. An exception thrown after
                        // this point is caught, but the status stays Success and the transaction
                        // is still committed.
                        lReturnStatus = CEnumerator.ReturnCode.Success;

                        oUtility = new CUtility(ref moBaton);
                        oUtility.LogOperation(lstLogDetails);

                        DataSet dsRe = new DataSet();
                        CSQLManager.MakeParm(ref dsRe, "TENDER_ID", CEnumerator.DBManager.DataTypes.Number, lTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // Reads the TASK_ID on TENDER_DTL; the scheduled process request is made
                        // only when the tender has a positive task id.
                        oDBManager.GetFieldValue("TENDER_DTL", "TASK_ID", ref lTaskID, dsRe);
                        if (lTaskID > 0)
                        {
                            oUtility.ScheduledProcessRequest(lTaskID, CEnumerator.Objects.Task, 2);
                        }
                        lstParam = new List<string>();
                        lstParam.Add(((int)CEnumerator.Objects.Tender).ToString());
                        lstParam.Add(lTenderId.ToString());
                        lstParam.Add(((int)CEnumerator.Tender.OPERATIONS.Publish).ToString());
                        lstParam.Add(((int)CEnumerator.BusinessRule.NotificationEventType.BID_OPENING).ToString());
                        lstParam.Add(((int)CEnumerator.BusinessRule.NotificationTriggeringType.ACTUAL).ToString());


                        oDataSetRe = new DataSet();
                        // Counts the business rule actionees set up for the tender's Publish
                        // operation with a bid-opening event and actual triggering.
                        oDataSetRe = (oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Organization, (int)CEnumerator.Organization.SQLs.CountBusinessRuleActioneesByOperationID, lstParam), false));

                        if (oDataSetRe != null && oDataSetRe.Tables.Count > 0 && oDataSetRe.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSetRe.Tables[0].Rows[0]["CNT"].ToString(), out lConfigCount);
                        }
                        // The bid-opening notification configuration is created only when the
                        // count is exactly 1. A count of 0 or 2 skips it, as does a missing row,
                        // which leaves lConfigCount at -1.
                        if (lConfigCount == 1)
                        {
                            List<NotificationActioneeType>ActioneeType = new List<NotificationActioneeType>();

                            ActioneeType.Add(new NotificationActioneeType { 
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int)CEnumerator.BusinessRule.ActioneeType.TENDER_VENDOR
                            });
                            // Registers a bid-opening notification for the tender under the
                            // Publish sub-type, addressed to the tender vendors.
                            oNotify.CreateNotificationConfiguration(new NotificationConfiguration()
                            {
                                PROCESS_ID = 1,
                                notificationSettings = new NotificationSettings
                                {
                                    OPERATION_ID = (int)CEnumerator.BusinessRule.OPERATION.Add_Edit,
                                    OBJECT_TYPE = (int)CEnumerator.Objects.Tender,
                                    OBJECT_ID = lTenderId,
                                    OBJECT_SUB_TYPE = (int)CEnumerator.Tender.OPERATIONS.Publish,
                                    DESCRIPTION = "Bid opening mail for tender republishing",
                                    DURATION = 0,
                                    NOTIFICATION_EVENT_TYPE = (int)CEnumerator.BusinessRule.NotificationEventType.BID_OPENING,
                                    NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.BusinessRule.NotificationTriggeringType.ACTUAL
                                },
                                notificationActioneeTypes = ActioneeType
                            });
                        }

                        lstParam = new List<string>();
                        lstParam.Add(((int)CEnumerator.Objects.Tender).ToString());
                        lstParam.Add(lTenderId.ToString());
                        lstParam.Add(((int)CEnumerator.Tender.OPERATIONS.AuctionClose).ToString());
                        lstParam.Add(((int)CEnumerator.BusinessRule.NotificationEventType.MAIL).ToString());
                        lstParam.Add(((int)CEnumerator.BusinessRule.NotificationTriggeringType.ACTUAL).ToString());

                        oDataSetRe = new DataSet();
                        // The same count query, this time for the AuctionClose operation with a
                        // mail event. It reuses lConfigCount for the closure decision below.
                        oDataSetRe = (oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Organization, (int)CEnumerator.Organization.SQLs.CountBusinessRuleActioneesByOperationID, lstParam), false));

                        if (oDataSetRe != null && oDataSetRe.Tables.Count > 0 && oDataSetRe.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSetRe.Tables[0].Rows[0]["CNT"].ToString(), out lConfigCount);
                        }

                        oNotificationDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oNotificationDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Number, lTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // Reads the tender's closure template id, which becomes the mail template
                        // of the closure notification.
                        oDBManager.GetFieldValue("TENDER_SETTINGS", "CLOSURE_TEMPLATE_ID", ref lAttemptTemplateId, oNotificationDataSet);

                        // As with bid opening, the closure configuration is created only when the
                        // count read into lConfigCount is exactly 1.
                        if (lConfigCount == 1)
                        {
                            List<NotificationActioneeType> notificationActioneeTypes = new List<NotificationActioneeType>();

                            notificationActioneeTypes.Add(new NotificationActioneeType
                            {
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int)CEnumerator.BusinessRule.ActioneeType.TENDER_VENDOR
                            });

                            notificationActioneeTypes.Add(new NotificationActioneeType
                            {
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int)CEnumerator.BusinessRule.ActioneeType.EMPLOYEE
                            });

                            // Registers a closure mail notification for the AuctionClose sub-type,
                            // addressed to both tender vendors and employees.
                            oNotify.CreateNotificationConfiguration(new NotificationConfiguration()
                            {
                                PROCESS_ID = 1,
                                notificationSettings = new NotificationSettings
                                {
                                    OPERATION_ID = (int)CEnumerator.BusinessRule.OPERATION.Add_Edit,
                                    OBJECT_TYPE = (int)CEnumerator.Objects.Tender,
                                    OBJECT_ID = lTenderId,
                                    OBJECT_SUB_TYPE = (int)CEnumerator.Tender.OPERATIONS.AuctionClose,
                                    DESCRIPTION = "Closure mail for tender republishing",
                                    DURATION = 0,
                                    NOTIFICATION_EVENT_TYPE = (int)CEnumerator.BusinessRule.NotificationEventType.MAIL,
                                    NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.BusinessRule.NotificationTriggeringType.ACTUAL,
                                    MAIL_TEMPLATE_ID = lAttemptTemplateId

                                },
                                notificationActioneeTypes = notificationActioneeTypes
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a baton message holding its text. lReturnStatus is not
                // changed here, so the finally block goes by whatever status was reached.
                lstErrorParam = new List<string>();
                lstErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchTender, 1, lstErrorParam), "");
            }

            finally
            {
                // Commits only when the work succeeded. CustomError1 is treated the same way as
                // Success for this decision.
                if (lReturnStatus == CEnumerator.ReturnCode.Success || lReturnStatus == CEnumerator.ReturnCode.CustomError1)
                {
                    if (leResultTxn == CEnumerator.ReturnCode.Success)
                    {
                        // Cleared before the commit so the transaction counts as closed whether or
                        // not the commit succeeds.
                        leResultTxn = CEnumerator.ReturnCode.Failure;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : RepublishTender" + "\t" + " Transaction Commit Failed", null);

                            // A failed commit turns the result into Failure and the mail task is
                            // never started, so no invitations go out.
                            lReturnStatus = CEnumerator.ReturnCode.Failure;
                        }
                        else if (oMailTask != null)
                        {
                            // The mail task starts only here, after a successful commit.
                            oMailTask.Start();
                        }
                    }
                }
                else if (leResultTxn == CEnumerator.ReturnCode.Success)
                {
                    leResultTxn = CEnumerator.ReturnCode.Failure;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : RepublishTender" + "\t" + " Transaction Rollback Failed", null);

                        // A failed rollback is logged and reported as Failure.
                        lReturnStatus = CEnumerator.ReturnCode.Failure;
                    }
                }
                // Runs on every path, including the early returns inside the try block, so each
                // start diagnosis gets a matching end.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methodended);
                oDiagnostics = null;
                oDBManager = null;
                oQueryParams = null;
                oTools = null;
                lstErrorParam = null;
                ds = null;
                ds = new DataSet();
                oSQL = null;
                oTenderDs = null;
                ds = null;
                oDataSetRe = null;
            }

            // On the normal path this returns the status after the finally block, so a failed
            // commit is reported as Failure.
            return lReturnStatus;
        }

        /// <summary>
        /// Returns Success only if the request is present, the input data is valid, the user may
        /// publish the tender, security on the tender's order is Granted and the tender is in an
        /// allowed status. Every other path returns Authentication_Failure.
        /// </summary>
        public CEnumerator.ReturnCode ValidateReviseTender(Wrench_DataContract.Tender.Tender oReviseTender)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            // Every rejection returns this initial value; only the final step replaces it with
            // Success.
            CEnumerator.ReturnCode lAuthenticated = CEnumerator.ReturnCode.Authentication_Failure;
            List<string> lstErrorParam = null;
            CUtility oUtil = null;

            int lTenderId = -1;




            List<string> lstrParams = null;
            List<SQL> lstSQLClosure = null;

            int lTenderStatus1 = -1;
            // The order id comes from the tender status row and is used for the order security
            // check. It stays -1 when that row is missing.
            int lOrderId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methodstarted);
                oDBManager = new CDBManager(ref moBaton);
                oUtil = new CUtility(ref moBaton);

                //Check if the request is null
                if (oReviseTender == null)
                {
                    // A null request adds a message and is rejected before any database access.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchTender, 2), "");
                    return lAuthenticated;
                }


                //Validate 
                if (oUtil.ValidateInputData(oReviseTender) == CEnumerator.ReturnCode.Failure)
                {
                    return lAuthenticated;
                }

                if (oReviseTender.tenderDetails.TENDER_ID != null)
                {
                    // A null TENDER_ID leaves lTenderId at -1 for the status lookup and the
                    // permission checks.
                    lTenderId = Convert.ToInt32(oReviseTender.tenderDetails.TENDER_ID);
                }

                lstrParams = new List<string>();
                lstrParams.Add(lTenderId.ToString());
                lstSQLClosure = new List<SQL>();
                lstSQLClosure.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.WrenchTender, (int)CEnumerator.Tender.SQLs.GetTenderStatus),
                    Parameter = lstrParams
                });


                DataSet ods = new DataSet();
                // With no row returned, both lTenderStatus1 and lOrderId stay -1. The status check
                // below then rejects the tender, provided the permission checks pass.
                ods = oDBManager.GetData(lstSQLClosure, false);

                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(ods.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out lTenderStatus1);
                    int.TryParse(ods.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lOrderId);
                 
                }

                // The user needs the team Publish permission on this tender; a Failure here
                // returns without a message from this method.
                if (CanUserDoThisOperation(lTenderId, CEnumerator.Tender.TeamOperationsPermission.Publish) == CEnumerator.ReturnCode.Failure)
                {
                    return lAuthenticated;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Access is checked against the order that owns the tender under
                // ProjectTenderManagement, for the logged-in user.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Order, lOrderId, CEnumerator.Project.Security.ProjectTenderManagement, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return lAuthenticated;
                }
               


                // Only TimeErrors, Draft, Published and Ready tenders pass. For example, a
                // Submitted tender fails all four comparisons and gets message 47 with its status
                // description, while a Draft tender stops at the second test and goes on to
                // Success.
                if (lTenderStatus1 != (int)CEnumerator.Tender.TenderStatus.TimeErrors)
                 {
                      if (lTenderStatus1 != (int)CEnumerator.Tender.TenderStatus.Draft)
                      {
                     if (lTenderStatus1 != (int)CEnumerator.Tender.TenderStatus.Published)
                    {
                         if (lTenderStatus1 != (int)CEnumerator.Tender.TenderStatus.Ready)
                        {
                                  lstrParams = new List<string>();
                                  lstrParams.Add(GetTenderStatusDescription(lTenderStatus1));
                                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchTender, 47, lstrParams), "");
                                  return lAuthenticated;
                        }
                        }
                        }
                    }



                lAuthenticated = CEnumerator.ReturnCode.Success;

                return lAuthenticated;
            }

            catch (Exception ex)
            {
                // Exceptions are reported through the baton, and the method still returns
                // Authentication_Failure.
                lstErrorParam = new List<string>();
                lstErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchTender, 1, lstErrorParam), "");

                return lAuthenticated;
            }

            finally
            {
                // Logs the method end on every path, whether the method returns early, succeeds or
                // throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methodended);
                oDiagnostics = null;
                lstErrorParam = null;
            }
        }
    }
}
