/*
 * Approves a joint measurement sheet in two steps. ValidateApproveJMS checks the sheet, the
 * caller, the parent order and the sheet's items, and reports each problem as a message on
 * moBaton. ApproveJMS then reloads the sheet and builds an update that marks it approved by the
 * current user. Inside one database transaction it creates a commitment payment term for each item
 * row, runs the update and commits. After the commit it may queue a notification mail to the
 * submitter on a background task, then records an audit entry. oRetCodeLoc records whether a
 * transaction is open, so the finally block rolls back whenever a begun transaction was neither
 * committed nor already released.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using JointMeasurementSheet = Wrench_DataContract.JointMeasurementSheet;
using Cost = Wrench_DataContract.Cost;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        /// <summary>
        /// Runs the pre-approval checks in a fixed order and returns at the first blocking failure
        /// with a message added. The order-status and item checks only clear bItemValidate, so
        /// several of their messages can pile up in one call. Success is returned only when every
        /// check passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateApproveJMS(JointMeasurementSheet.JMS ojms)
        {
            // Stays Failed on every early return and on an exception; it becomes Success only at
            // the end.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);

            DataSet ods = null;
            DataSet odsJMSDetails = null;
            DataSet odsSubmitter = null;
            DataSet odsJMSItemDetails = null;

            DataRow[] odrItemDetails;

            List<string> osParms = null;
            List<string> osParms1 = null;

            string sProjectPrefix = string.Empty;
            bool bItemValidate = true;

            int iJMSId = -1;
            int iOrderId = -1;
            int iCommitmentId = -1;
            int iProjectEnquiry = -1;
            int iOrderStatus = -1;
            int iJMSStatus = -1;
            int iOriginId = -1;
            int iOrigin = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Input Validation
                // A missing payload or missing details block is rejected before any database
                // access.
                if (ojms == null || ojms.jmsDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 2, null));
                    return oRetCode;
                }
                // ValidateInputData adds no message here, so any message on failure comes from
                // that call.
                if (oUtility.ValidateInputData(ojms) != CEnumerator.ReturnCode.Success)
                {
                    return oRetCode;
                }
                // When JMS_ID is null or not positive, the lookup is skipped and iJMSStatus stays
                // -1, so the status check below rejects the request with message 24.
                if (ojms.jmsDetails.JMS_ID != null && ojms.jmsDetails.JMS_ID > 0)
                {
                    osParms1 = new List<string>();
                    osParms1.Add(ojms.jmsDetails.JMS_ID.ToString());
                    odsJMSDetails = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DAL_JMS, 1, osParms1), false);
                    if (odsJMSDetails != null && odsJMSDetails.Tables.Count > 0 && odsJMSDetails.Tables[0].Rows.Count > 0)
                    {
                        iJMSId = (int)ojms.jmsDetails.JMS_ID;
                        // int.TryParse writes 0 when the column text does not parse, so a null
                        // ORDER_ID or COMMITMENT_ID becomes 0 rather than staying -1.
                        int.TryParse(odsJMSDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(odsJMSDetails.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out iCommitmentId);
                        int.TryParse(odsJMSDetails.Tables[0].Rows[0]["JMS_STATUS"].ToString(), out iJMSStatus);
                        int.TryParse(odsJMSDetails.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 6, null));
                        return oRetCode;
                    }
                }
                // Only a sheet whose stored JMS_STATUS is 1 can go on to approval. Any other
                // value, including the -1 default, stops here.
                if (iJMSStatus != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 24, null));
                    return oRetCode;
                }

                //JMS Security Check
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied check returns Failed without this method adding any message of its own.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.JOINT_MEASUREMENT_SHEET, iJMSId, CEnumerator.JointMeasurementSheet.Security.Approve_JMS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    return oRetCode;
                }

                //User Validation
                osParms1 = new List<string>();
                // Looks up the logged-in user. A user with no row is rejected with message 11, and
                // the user's ORIGIN_ID replaces the value read from the sheet row.
                osParms1.Add(moBaton.iUserId.ToString());
                odsSubmitter = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DAL_ADMIN, 114, osParms1), false);
                if (odsSubmitter != null && odsSubmitter.Tables.Count > 0 && odsSubmitter.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsSubmitter.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
                    int.TryParse(odsSubmitter.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 11, null));
                    return oRetCode;
                }

                //Order Validation
                ods = new DataSet();
                osParms1 = new List<string>();
                osParms1.Add(iOrderId.ToString());
                // FilterFields limits the order query to the four named columns. An order that
                // cannot be found stops validation with message 4.
                ods = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DAL_COMMON, 1, osParms1), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);
                if (ods == null || ods.Tables.Count < 1 || ods.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 4, null));
                    return oRetCode;
                }
                int.TryParse(ods.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);
                int.TryParse(ods.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                // An order status of 1 blocks approval without returning at once. The message text
                // gets a prefix taken from message 264 when PROJECT_ENQUIRY is 0, otherwise from
                // 265, and the item checks below still run.
                if (iOrderStatus == 1)
                {
                    sProjectPrefix = (CMsgManager.GetMessage(CEnumerator.Modules.DAL_COMMON, iProjectEnquiry == 0 ? 264 : 265, null)).ToString();
                    osParms = new List<string>();
                    osParms.Add(sProjectPrefix);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 13, osParms));
                    bItemValidate = false;
                }

                //JMS Item Details Validation
                osParms1 = new List<string>();
                osParms1.Add(iCommitmentId.ToString());
                osParms1.Add(iJMSId.ToString());
                // Item rows are fetched by commitment and sheet together. A result with no rows
                // stops validation with message 22.
                odsJMSItemDetails = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DAL_JMS, 7, osParms1), false);
                if (odsJMSItemDetails == null || odsJMSItemDetails.Tables.Count == 0 || odsJMSItemDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 22, null));
                    return oRetCode;
                }
                // Rows without a JMS_ITEM_ID are left out, so only real sheet items are checked
                // for an approved quantity.
                odrItemDetails = odsJMSItemDetails.Tables[0].Select("JMS_ITEM_ID IS NOT NULL" + "");
                for (int j = 0; j < odrItemDetails.Length; j++)
                {
                    // Each item with a null APPROVED_QTY adds message 19 tagged with its
                    // ITEM_SLNO, and the loop goes on to report every such item. An ITEM_SLNO that
                    // cannot be converted throws and ends up in the catch below.
                    if (odrItemDetails[j]["APPROVED_QTY"] == System.DBNull.Value)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 19, null), "ValidateManageJMS", (int)CEnumerator.Objects.JOINT_MEASUREMENT_SHEET, Convert.ToInt32(odrItemDetails[j]["ITEM_SLNO"].ToString()));
                        bItemValidate = false;
                    }
                }
                #endregion

                // True here only if neither the order-status check nor any item check cleared the
                // flag.
                if (bItemValidate)
                {
                    oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception becomes message 1 carrying the exception text, and the method
                // returns Failed.
                osParms = new List<string>();
                osParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 1, osParms));
            }
            finally
            {
                // Closes the diagnostics span opened at the start, on both the success and the
                // failure paths.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oUtility = null;
                osParms = null;
            }
            return oRetCode;
        }
        /// <summary>
        /// Public entry point. It returns Failed with messages on moBaton if validation, loading,
        /// payment-term creation, the update or the commit fails. Mail sending and audit logging
        /// happen only after a successful commit.
        /// </summary>
        public CEnumerator.ReturnCode ApproveJMS(JointMeasurementSheet.JMS ojms)
        {
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;

            // Success means a transaction has begun and has not been committed yet. The finally
            // block reads it to decide whether to roll back.
            CEnumerator.ReturnCode oRetCodeLoc = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CTools oTool = new CTools(ref moBaton);
            CCost oCost = new CCost(ref moBaton);
            MailList oMailList = null;
            MailRequest oMailReq = null;

            DataSet odsMailDetails;
            DataSet ods = null;
            DataSet odsGetJMS = null;
            DataSet odsJmsItemDetails = null;

            List<string> osParms = null;
            List<string> osParms1 = null;
            List<string> osSqlParms = null;
            List<LogDetails> oMDetails;

            int iCommitmentId = -1;
            int iOriginId = -1;
            int iSubmittedBy = -1;
            string sRefNo = string.Empty;

            try
            {
                oDB = new CDBManager(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validate
                // All validation messages have already been added by ValidateApproveJMS, so this
                // returns without adding more.
                if (ValidateApproveJMS(ojms) != CEnumerator.ReturnCode.Success)
                {
                    return oRetCode;
                }
                #endregion

                #region Get
                osSqlParms = new List<string>();
                osSqlParms.Add(ojms.jmsDetails.JMS_ID.ToString());
                // Reloads the sheet to get the commitment, the submitter and the reference number
                // used by the payment terms and the mail below.
                odsGetJMS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DAL_JMS, 1, osSqlParms), false);
                if (odsGetJMS != null && odsGetJMS.Tables.Count > 0 && odsGetJMS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsGetJMS.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out iCommitmentId);
                    int.TryParse(odsGetJMS.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                    int.TryParse(odsGetJMS.Tables[0].Rows[0]["SUBMITTED_BY"].ToString(), out iSubmittedBy);
                    sRefNo = odsGetJMS.Tables[0].Rows[0]["JMS_REF_NO"].ToString();
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 6, null));
                    return oRetCode;
                }
                #endregion                      
              
                #region PreUpdate
                ods = new DataSet();
                // Builds the column values for the approval update: the Approved status, the
                // current user as approver, and the current time to the second.
                CSQLManager.MakeParm(ref ods, "JMS_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.JMSStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref ods, "APPROVED_BY", CEnumerator.DBManager.DataTypes.Int, ((int)moBaton.iUserId).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref ods, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);
                osParms1 = new List<string>();
                // The SET clause is built with the client's time zone. Statement 1001 takes it
                // together with the sheet id, and it is only queued here, not run until after the
                // payment terms are created.
                osParms1.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, ods));  
                osParms1.Add(ojms.jmsDetails.JMS_ID.ToString());
                osSqlParms = new List<string>();
                osSqlParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.DAL_JMS, 1001, osParms1));
                #endregion

                osParms = new List<string>();
                osParms.Add(ojms.jmsDetails.JMS_ID.ToString());
                // Unlike validation, this item query is filtered only by sheet id and its rows are
                // not filtered by JMS_ITEM_ID. An empty result returns before any transaction is
                // opened.
                odsJmsItemDetails = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DAL_JMS, 9, osParms), false);
                if (odsJmsItemDetails == null || odsJmsItemDetails.Tables.Count == 0 || odsJmsItemDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 5, null));
                    return oRetCode;
                }

                // If the begin fails, oRetCodeLoc is Failed and the finally block attempts no
                // rollback.
                oRetCodeLoc = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (oRetCodeLoc == CEnumerator.ReturnCode.Failed) 
                { 
                    return oRetCode; 
                }

                #region Cost Item Creation
                // Creates one payment term for each item row. A null APPROVED_AMOUNT makes
                // Convert.ToDecimal throw, which reaches the catch, and the open transaction is
                // then rolled back in finally.
                for (int i = 0; i < odsJmsItemDetails.Tables[0].Rows.Count; i++)
                {
                    Cost.PaymentTerm oPayTerm = new Cost.PaymentTerm();
                    oPayTerm.paymentTermDetail = new Cost.PaymentTermDetail();
                    oPayTerm.paymentTermDetail.OBJECT_ID = iCommitmentId;
                    oPayTerm.paymentTermDetail.OBJECT_TYPE = (int)CEnumerator.Objects.COMMITMENT;
                    oPayTerm.paymentTermDetail.CERT_VOWD_AMOUNT = Convert.ToDecimal(odsJmsItemDetails.Tables[0].Rows[i]["APPROVED_AMOUNT"]);
                    // A null budget line item leaves BUDGET_LINEITEM_ID unset on the term.
                    if (odsJmsItemDetails.Tables[0].Rows[i]["BUDGET_LINEITEM_ID"] != DBNull.Value)
                    {
                        oPayTerm.paymentTermDetail.BUDGET_LINEITEM_ID = Convert.ToInt32(odsJmsItemDetails.Tables[0].Rows[i]["BUDGET_LINEITEM_ID"]);
                    }
                    oPayTerm.paymentTermDetail.JMS_ID = ojms.jmsDetails.JMS_ID;
                    oPayTerm.paymentTermDetail.PAYMENT_TERM_TYPE = (int)CEnumerator.Cost.PaymentTermType.JMS;
                    // The current system date is fetched as text and parsed, so it must come back
                    // in a format that Convert.ToDateTime accepts.
                    oPayTerm.paymentTermDetail.VOWD_APPROVAL_DATE = Convert.ToDateTime(oTool.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.SystemDate));
                    // With a reference number of "JMS-7", the description becomes "JMS
                    // Approved:JMS-7".
                    oPayTerm.paymentTermDetail.PAYMENT_TERM_DESC = "JMS Approved:" + sRefNo;
                    oPayTerm.paymentTermDetail.SKIP_COST_SECURITY = 1;
                    // If any term fails, the method returns Failed with the transaction still
                    // open, and finally rolls it back.
                    if (oCost.CreatePaymentTerms(oPayTerm) != CEnumerator.ReturnCode.Success)
                    {
                        return oRetCode;
                    }
                }
                #endregion

                // Always holds the single approval update built above. If it were empty, oRetCode
                // would stay Failed and the transaction would be rolled back.
                if (osSqlParms.Count>0)
                {
                    oRetCode = oDB.ExecuteSQL(osSqlParms);
                }
                // A failed update skips the commit, mail and audit. oRetCodeLoc is still Success,
                // so finally rolls back the payment terms and the update.
                if (oRetCode == CEnumerator.ReturnCode.Success)
                {
                    if (oRetCodeLoc == CEnumerator.ReturnCode.Success)
                    {                    
                        // On a failed commit the error is logged and Failed is returned.
                        // oRetCodeLoc is not reset, so finally also tries a rollback.
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTool.TransactionErrorLogger("Method Name : ApproveJMS" + "\t" + " Transaction Commit Failed");
                            return CEnumerator.ReturnCode.Failed;
                        }
                        // Cleared after a successful commit so that finally does not roll back
                        // work already committed.
                        oRetCodeLoc = CEnumerator.ReturnCode.Failed;
                    }

                    // Only a sheet with a positive SUBMITTED_BY gets a notification, and it is
                    // sent only to that submitter.
                    if (iSubmittedBy > 0)
                    {
                        odsMailDetails = new DataSet();

                        #region Mail
                        oMailReq = new MailRequest();
                        oMailReq.mailList = new List<MailList>();
                        oMailList = new MailList();
                        // One mail list is built for the sheet, tied to the ApproveJMS operation
                        // with sub-operation 2 and sent as HTML email.
                        oMailList.PROCESS_ID = (int)CEnumerator.Mail.Process.WrenchMail;
                        MailList MyRowData = oMailList;
                        MyRowData.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { (int)ojms.jmsDetails.JMS_ID },
                            OPERATION_ID = (int)CEnumerator.JointMeasurementSheet.Operations.ApproveJMS,
                            SUB_OPERATION_ID = 2,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.EMail,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.HTML
                        };
                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        // The submitter is the only recipient, in the TO field.
                        oMailList.mailInternalUsers.Add(new MailInternalUser
                        {
                            USER_ID = iSubmittedBy,
                            MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO
                        });

                        oMailReq.mailList.Add(oMailList);
                        CMail oMail = new CMail(ref moBaton);
                        // FrameMailStructure fills odsMailDetails. Sending is queued only if that
                        // call succeeds and returns at least one row.
                        if (oMail.FrameMailStructure(oMailReq, ref odsMailDetails) == CEnumerator.ReturnCode.Success && odsMailDetails != null && odsMailDetails.Tables.Count > 0 && odsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oUtilities = new CUtility(ref moBaton);
                            // The background task works with the baton returned by CopyBaton
                            // rather than moBaton, which this method keeps using after the task
                            // starts.
                            Wrench_Shared.CBaton oBatonThread = oUtilities.CopyBaton(moBaton);

                            CMail oMailThread = new CMail(ref oBatonThread);
                            // The task runs without being awaited, so a mail failure neither
                            // changes the return code nor undoes the committed approval.
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ReadMailBody, ref odsMailDetails, true, true);
                            });
                        }
                        #endregion
                    }
                    oMDetails = new List<LogDetails>();
                    // Records an audit entry for the sheet with change code 4, starting from an
                    // empty details list. LogOperation then writes whatever AuditChange added to
                    // that list.
                    oTool.AuditChange(oMDetails, CEnumerator.Objects.JOINT_MEASUREMENT_SHEET, (int)ojms.jmsDetails.JMS_ID, -1, 4);

                    CUtility olog = new CUtility(ref moBaton);
                    olog.LogOperation(oMDetails);

                    // Reached only after the update succeeded and, if a transaction had begun,
                    // after it was committed.
                    oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // oRetCode keeps its current value, so an exception thrown after the update
                // succeeded still returns Success along with message 1.
                osParms = new List<string>();
                osParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL_JMS, 1, osParms));
            }
            finally
            {
                // Rolls back only while a begun transaction is still uncommitted. A failed
                // rollback is logged but not reported to the caller.
                if (oRetCodeLoc == CEnumerator.ReturnCode.Success)
                {
                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oTool.TransactionErrorLogger("Method Name : ApproveJMS" + "\t" + " Transaction Rollback Failed");
                    }
                }
                // Ends the diagnostics span after any rollback, so the span covers the transaction
                // cleanup as well.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oTool = null;
                osParms = null;
            }
            return oRetCode;
        }


    }

}
