/*
 * Invites vendors to a tender and notifies them by mail. It checks the request and reads the
 * tender's revision and status. For vendor entries with OPERATION_ID 17, it looks up their origin
 * rows and builds one mail per row plus a summary mail, which are handed to a background mailer.
 * It then queues one vendor-status update per tender vendor, and a status move from 2 to 3 when it
 * applies, and runs them in one ExecuteSQL call. Only a successful execute makes the method return
 * SUCCESS, write the audit log and schedule the tender's task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;

using Wrench_MessageBank;

using Wrench_Shared;

using Wrench_SQLBank;

using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// This class represents the bizlogic(s) required for tender
    /// </summary>
    public partial class CTender
    {
        #region DataMembers


        #endregion

        #region InviteTender

        /// <summary>
        /// Method to add invite tender in the datatable
        /// </summary>
        /// <param name="oInviteTender">Invite Tender input request</param>
        /// <returns>Return code</returns>
        public CEnumerator.ReturnCode InviteTender(Wrench_DataContract.Tender.Tender oInviteTender) {
            // Starts as FAIL and is set to SUCCESS only after the batched SQL runs, so every early
            // return and the catch path report FAIL.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAIL;
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDbMgr = null;
            List<string> oParams = null;
            List<string> oValues = null;
            Wrench_Utilities.CTools oCTools = null;
            CMail oMailThread;
            int iTenderId = -1;
            int iTenderStatus = -1;
            int iRevNo = -1;
            DataSet oDsBm = null;
            string sSetStatement = string.Empty;
            DataSet oDsWhereClause = new DataSet();
            DataSet oDsData = null;
            DataSet oDsMailDetails = null;
            string sSQL = string.Empty;
            List<Wrench_DataContract.Utilities.SQL> oCommands = null;
            string sOriginIds = string.Empty;
            MailList oMailList = null;
            MailRequest oMailRequest = new MailRequest();
            CMail oMail = null;
            // Process ids count up from 1 for each vendor mail, and the summary mail takes the
            // next number; three vendor rows give 1, 2, 3 and then 4 for the summary.
            int iProccessId = 1;
            List<int> iOriginsList = null;
            int iTaskId = -1;
            List<Wrench_DataContract.Utilities.LogDetails> oLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            CUtility oCUtility;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicBegin);

                oDbMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                oCTools = new Wrench_Utilities.CTools(ref moBaton);

                oMail = new CMail(ref moBaton);

                if (oInviteTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCUREMENT, 2), "", -1,
                   -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }

                if (ValidateInviteTender(oInviteTender) == CEnumerator.ReturnCode.FAIL)
                {
                    return oReturnCode;
                }
                // When TENDER_ID is null, iTenderId stays -1 and is passed as "-1" to the header
                // lookup, the mails and the updates below.
                if(oInviteTender.tenderDetails.TENDER_ID != null) {
                    iTenderId = oInviteTender.tenderDetails.TENDER_ID.Value;
                }
                oParams = new List<string>();
                oParams.Add(iTenderId.ToString());
                oCommands = new List<Wrench_DataContract.Utilities.SQL>();
                oCommands.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PROCUREMENT, 15), Parameter = oParams });
                oDsData = new DataSet();
                // If query 15 returns no row, iRevNo and iTenderStatus keep -1, so the tender
                // status update is skipped and no audit entry is prepared.
                oDsData = oDbMgr.GetData(oCommands, false);
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    var sTenderNumber = oDsData.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    // int.TryParse writes 0 when the text is not a number, which replaces the -1
                    // default in that case.
                    int.TryParse(oDsData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                    int.TryParse(oDsData.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                }

                oValues = new List<string>();
                iOriginsList = new List<int>();
                // Only vendors with OPERATION_ID 17 are joined into a comma-separated list;
                // origins 4 and 9 give "4,9".
                sOriginIds = string.Join(",", oInviteTender.tenderVendor.Where(x => x.OPERATION_ID == 17).Select(x => x.ORIGIN_ID).ToList());

                oParams = new List<string>();
                oParams.Add(sOriginIds.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION_MASTER, 289, oParams);
                oCommands = new List<Wrench_DataContract.Utilities.SQL>();
                oCommands.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL });
                oDsData = new DataSet();
                oDsData = oDbMgr.GetData(oCommands, false);
                // With no origin rows the method returns FAIL here, before any mail is framed or
                // any status is changed.
                if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                {
                    return oReturnCode;
                }
                oMailRequest = new MailRequest();

                oMailRequest.mailList = new List<MailList>();
                oDsMailDetails = new DataSet();
                // Each origin row yields one mail to its DEFAULT_USER_ID, carrying the tender's
                // subject and message and the vendor origin in ADDITIONAL_INFORMATION.
                // Convert.ToInt32 throws on an empty or non-numeric id, which sends control to the
                // catch.
                for (var i=0;i< oDsData.Tables[0].Rows.Count;i++)
                {

                    Dictionary<string, List<string>> dicAdditionalData = new Dictionary<string, List<string>>
                    {
                        {"VENDOR_ORIGIN_ID", new List<string>{ oDsData.Tables[0].Rows[i]["ORIGIN_ID"].ToString() } },
                        {"ORIGIN_TYPE", new List<string>{ "1" } }
                    };

                    oMailList = new MailList();
                    ((ProcessRequest)oMailList).PROCESS_ID = iProccessId;
                    oMailList.mailHeader = new MailHeader() { OBJECT_ID = new List<int> { iTenderId }, OPERATION_ID = 113, SUB_OPERATION_ID = 5, SUBJECT = oInviteTender.tenderMail.SUBJECT, MESSAGE = oInviteTender.tenderMail.MESSAGE, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1, ADDITIONAL_INFORMATION = dicAdditionalData };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    oMailList.mailInternalUsers.Add(new MailInternalUser() { USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[i]["DEFAULT_USER_ID"].ToString()), MAIL_MODE = 0 });
                    oMailRequest.mailList.Add(oMailList);


                    iProccessId = iProccessId + 1;
                    iOriginsList.Add(Convert.ToInt32(oDsData.Tables[0].Rows[i]["ORIGIN_ID"].ToString()));

                }
                // The summary mail uses sub-operation 6 and lists every collected origin in
                // SUB_OBJECT_ID; no subject or message is set on it here.
                oMailList = new MailList();
                ((ProcessRequest)oMailList).PROCESS_ID = iProccessId;
                oMailList.mailHeader = new MailHeader() { OBJECT_ID = new List<int> { iTenderId }, SUB_OBJECT_ID = iOriginsList, OPERATION_ID = 113, SUB_OPERATION_ID = 6, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 };
                oMailRequest.mailList.Add(oMailList);

                // Mails go out only if framing succeeds and yields rows. A framing failure does
                // not stop the status updates that follow.
                if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SUCCESS && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The background mailer gets the baton returned by CopyBaton rather than
                    // moBaton itself. The task is not awaited, so its outcome never changes the
                    // return code and its exceptions do not reach this method's catch.
                    Wrench_Shared.CBaton moBatons = oUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref moBatons);
                    System.Threading.Tasks.Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ADD_EMAIL, ref oDsMailDetails, true, true));
                }

                // Unlike the mail lookup, this loop covers every tenderVendor entry whatever its
                // OPERATION_ID. A null ORIGIN_ID makes .Value throw before any SQL has run,
                // although mails may already have been queued.
                for (var i = 0; i < oInviteTender.tenderVendor.Count; i++)
                {
                    oDsBm = new DataSet();
                    CSQLManager.MakeParm(ref oDsBm, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUALTO);
                    // VENDOR_STATUS = 1 is rendered as a SET clause using the client time zone,
                    // and the statement is only queued in oValues here.
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsBm);
                    oParams = new List<string>();
                    oParams.Add(sSetStatement);
                    oParams.Add(iTenderId.ToString());
                    oParams.Add(oInviteTender.tenderVendor[i].ORIGIN_ID.Value.ToString());
                    oValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROCUREMENT, 1007, oParams));
                }

                // Update Tender Status
                if (iTenderStatus == 2)
                {
                    // Only a tender at status 2 moves to 3 and gets the inviting user and the
                    // current time. AuditChange records these same parameters into oLogDetails
                    // before the SET clause is built from them.
                    oDsBm = new DataSet();
                    CSQLManager.MakeParm(ref oDsBm, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "3", CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsBm, "INVITED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsBm, "INVITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.FULL_DATE_TIME, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.EQUALTO);
                    oCTools.AuditChange(oLogDetails, CEnumerator.Objects.TENDER, iTenderId, iRevNo, 17, CEnumerator.Objects.NONE, -1, -1, "TENDER_DTL", "TENDER_ID", "", oDsBm, "", false);
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsBm);
                    oParams = new List<string>();
                    oParams.Add(sSetStatement);
                    oParams.Add(iTenderId.ToString());
                    oValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROCUREMENT, 1001, oParams));
                }

                // All queued statements run in a single ExecuteSQL call. If nothing was queued,
                // for example with no tender vendors and a status other than 2, the method returns
                // FAIL.
                if (oValues.Count > 0 && oDbMgr.ExecuteSQL(oValues) == CEnumerator.ReturnCode.SUCCESS)
                {
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    oCUtility = new CUtility(ref moBaton);
                    // The audit entries are written only after the batch has succeeded.
                    oCUtility.LogOperation(oLogDetails);

                    oDsWhereClause = new DataSet();
                    CSQLManager.MakeParm(ref oDsWhereClause, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    // TASK_ID is read from TENDER_DTL after the update. Only a positive id
                    // triggers scheduled processing of that task.
                    oDbMgr.GetFieldValue<int>("TENDER_DTL", "TASK_ID", ref iTaskId, oDsWhereClause);
                    if (iTaskId > 0)
                    {
                        oCUtility.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.TASK, 2, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is wrapped into message 1 on the baton, and the return code
                // stays FAIL.
                List<string> oErrorParams = new List<string>();
                oErrorParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCUREMENT, 1, oErrorParams), "", -1,
                    -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The end marker is recorded on every path, including the early returns, and pairs
                // with BizLogicBegin.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEnd);
                oDiag = null;
                oDbMgr = null;
                oDsBm = null;
                oValues = null;
                oCTools = null;
                oParams = null;
                oDsWhereClause = new DataSet();
                oDsData = null;
                oCommands = null;
                oDsWhereClause = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
