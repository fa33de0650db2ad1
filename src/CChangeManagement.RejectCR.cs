/*
 * Checks whether an object may have a change request raised against it, deletes a change request's
 * records, and rejects a change request inside one database transaction. The methods report
 * failures by adding messages to moBaton.Messages and returning a code or flag, and they share
 * moBaton with every helper they build. RemoveCR runs ValidateRemoveCR before deleting. RejectCR
 * runs ValidateRejectCR, begins a transaction, rejects any workflow run, stamps the status, sends
 * mail, and then commits or rolls back in its finally block. CanObjectCreateCR collects every
 * failed check it reaches as a message and returns one boolean.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.ChangeManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns true only when every check it reaches passes and nothing throws. A failed check
        /// adds its own message and clears bPassedTest, and most checks keep going, so one call can
        /// report several problems. iCrID defaults to -1 and is used only as the third parameter of
        /// the active-CR query.
        /// </summary>
        private bool CanObjectCreateCR(int iObjectId, int iObjectType, int iCrID = -1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet dsResults = null;
            DataSet dsObjectData = null;
            List<string> sParms = null;
            List<string> liParms = null;
            string sObjectDesc = string.Empty;
            string sObjectTypeDesc = string.Empty;
            int iAutoCN = -1;
            int iCNRelType = -1;

            // Filled from the CNT column of the auto change-note query; any value above zero
            // counts toward blocking in the test below.
            int iLockStatus = 0;

            bool bPassedTest = true;

            bool bRet = false;

            int iDocStatus = -1;
            int iUploadStatus = -1;

            try
            {
                CUtility utility = new CUtility(ref moBaton);
                // An invalid object is reported but does not stop the method, so the later checks
                // still run against the same id and type.
                if (!utility.isValidObject(iObjectId, iObjectType))
                {
                    liParms = new List<string>();
                    liParms.Add("object");

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 17, liParms));

                    bPassedTest = false;
                }

                // Both descriptions are read up front because they fill the placeholders of the
                // auto change-note message further down.
                sObjectDesc = oTools.GetObjectDescription((CEnumerator.Objects)iObjectType, iObjectId);
                sObjectTypeDesc = oTools.GetObjectDescription((CEnumerator.Objects)iObjectType, false);

                //first check to see if the parent is checked in
                if (iObjectType == 0)
                {
                    // Type code 0 takes the document path: a security prevalidation against
                    // DOCUMENT, then a status lookup. A failed security check returns false at
                    // once, so no status messages follow it.
                    CSecurity csSecurity = new CSecurity(ref moBaton);

                    //  Check If Object Is Locked
                    if (csSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iObjectId, CEnumerator.Document.Security.PREVALIDATE, moBaton.msLoginName, false) !=
                        CEnumerator.SecurityAccess.HaveAccess)
                    {
                        bPassedTest = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 100),
                         "Prevalidatecp", (int)CEnumerator.Objects.DOCUMENT, iObjectId, "");
                        return bPassedTest;
                    }

                    liParms = new List<string>();
                    liParms.Add(iObjectId.ToString());
                    dsObjectData = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.Core.GET_DOC_STATUS_UPLOAD_STATUS, liParms));

                    // A missing status row ends the checks early with false, because the status
                    // fields below cannot be read.
                    if (dsObjectData == null || dsObjectData.Tables.Count == 0 || dsObjectData.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGT, 258));
                        bPassedTest = false;
                        return bPassedTest;
                    }

                    // int.TryParse sets the target to 0 when the value is empty or not numeric, so
                    // an unreadable DOC_STATUS becomes 0, not -1, and the upload and checkout
                    // tests then compare against 0.
                    int.TryParse(dsObjectData.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                    int.TryParse(dsObjectData.Tables[0].Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);

                    // Upload and checkout are tested independently, so a document that is both not
                    // uploaded and checked out gets two messages.
                    if (iUploadStatus != (int)CEnumerator.UploadStatus.UPLOADED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGT, 82),
                         "Prevalidatecp", (int)CEnumerator.Objects.DOCUMENT, iObjectId, "");
                        bPassedTest = false;
                    }

                    if (iDocStatus == (int)CEnumerator.DocumentStatus.IsCheckedOut)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 19));
                        bPassedTest = false;
                    }
                }
                else if (iObjectType == (int)CEnumerator.Objects.BOM)
                {
                    dsResults = new DataSet();

                    liParms = new List<string>();
                    liParms.Add(iObjectId.ToString());
                    // A missing BOM row returns false at once; otherwise the status and run id
                    // tests below run in turn.
                    dsResults = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.Core.GET_BOM_STATUS, liParms));

                    if (dsResults == null || dsResults.Tables.Count < 1 || dsResults.Tables[0].Rows.Count < 1)
                    {
                        liParms = new List<string>();
                        liParms.Add("BOM");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 3, liParms));
                        bPassedTest = false;
                        return bPassedTest;
                    }
                    // The status is compared as text against the enum's integer rendered by
                    // ToString, so the stored value must match that exact string; for example, a
                    // stored value with leading spaces fails the checked-in test.
                    if (!dsResults.Tables[0].Rows[0]["BOM_STATUS"].ToString().Equals(((int)CEnumerator.ObjectLockStatus.CheckedIn).ToString()))
                    {
                        liParms = new List<string>();
                        liParms.Add("BOM");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 21, liParms));
                        bPassedTest = false;
                    }
                    // DBNull renders as an empty string, so the pending message is raised only
                    // when a run id is present and the status text equals Pending.
                    if (!dsResults.Tables[0].Rows[0]["RUN_ID"].ToString().Equals(string.Empty))
                    {
                        if (dsResults.Tables[0].Rows[0]["BOM_STATUS"].ToString().Equals(((int)CEnumerator.ObjectLockStatus.Pending).ToString())
                            )
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 22));
                            bPassedTest = false;
                        }
                    }
                }
                else if (iObjectType == (int)CEnumerator.Objects.PART)
                {
                    dsResults = new DataSet();

                    liParms = new List<string>();
                    liParms.Add(iObjectId.ToString());
                    // Same pattern as the BOM branch but reading PART_STATUS. Other object types
                    // skip straight to the shared checks below.
                    dsResults = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.Core.GET_PART_STATUS, liParms));

                    if (dsResults == null || dsResults.Tables.Count < 1 || dsResults.Tables[0].Rows.Count < 1)
                    {
                        liParms = new List<string>();
                        liParms.Add("Part");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 3, liParms));
                        bPassedTest = false;
                        return bPassedTest;
                    }
                    if (!dsResults.Tables[0].Rows[0]["PART_STATUS"].ToString().Equals(((int)CEnumerator.ObjectLockStatus.CheckedIn).ToString()))
                    {
                        liParms = new List<string>();
                        liParms.Add("Part");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 21, liParms));
                        bPassedTest = false;
                    }
                    if (!dsResults.Tables[0].Rows[0]["RUN_ID"].ToString().Equals(string.Empty))
                    {
                        if (dsResults.Tables[0].Rows[0]["PART_STATUS"].ToString().Equals(((int)CEnumerator.ObjectLockStatus.Pending).ToString())
                            )
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 22));
                            bPassedTest = false;
                        }
                    }
                }

                //Check if parent is locked to another user or in workflow
                dsResults = new DataSet();
                liParms = new List<string>();
                liParms.Add(iObjectId.ToString());
                liParms.Add(iObjectType.ToString());
                // Runs for every object type, including one that already failed. A missing row
                // skips this test rather than failing it.
                dsResults = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.Core.GET_AUTO_CN_ALLOWED, liParms));
                if (dsResults != null && dsResults.Tables.Count > 0 && dsResults.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsResults.Tables[0].Rows[0]["AUTO_CN"].ToString(), out iAutoCN);
                    int.TryParse(dsResults.Tables[0].Rows[0]["CN_REL_TYPE"].ToString(), out iCNRelType);
                    int.TryParse(dsResults.Tables[0].Rows[0]["CNT"].ToString(), out iLockStatus);

                    // All three must hold to block: AUTO_CN above 0, CN_REL_TYPE equal to the
                    // form-driven type, and CNT above 0. For example, AUTO_CN 1 with a matching
                    // CN_REL_TYPE and CNT 0 passes.
                    if (iAutoCN > 0 && iCNRelType == (int)CEnumerator.CNRelType.AUTO_DRIVEN_BY_FORM && iLockStatus > 0)
                    {
                        liParms = new List<string>();
                        liParms.Add("Change Note");
                        liParms.Add(sObjectTypeDesc);
                        liParms.Add(sObjectDesc);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 18, liParms));
                        bPassedTest = false;
                    }
                }

                //Check if any CR's are already attached to this object
                dsResults = new DataSet();
                liParms = new List<string>();
                liParms.Add(iObjectId.ToString());
                liParms.Add(iObjectType.ToString());
                // The CR id, -1 unless the caller passes one, is the third query parameter after
                // the object id and type.
                liParms.Add(iCrID.ToString());
                dsResults = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.Core.GET_ACTIVE_CR_FOR_OBJECT, liParms));
                if (dsResults != null && dsResults.Tables.Count >= 1 && dsResults.Tables[0].Rows.Count >= 1)
                {
                    // The message reuses the query parameter list, so its placeholders receive the
                    // object id, the type and the CR id in that order.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 83, liParms),
                        "Prevalidatecp", iObjectType, iObjectId, "");
                    bPassedTest = false;
                }

                // bRet stays false after any failed check or a caught exception. Early returns
                // inside the try return bPassedTest, which is already false at those points.
                if (bPassedTest == true)
                    bRet = true;
            }
            catch (Exception ex)
            {
                // An exception becomes a generic core message carrying its text, and the method
                // returns false.
                sParms = new List<string>(); sParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, sParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null; oDBMan = null; dsResults = null; sParms = null; liParms = null; oTools = null;
            }
            return bRet;
        }

        /// <summary>
        /// Deletes a change request's impact and header rows in one ExecuteSQL batch. It returns
        /// SUCCESSFUL only when that batch succeeds; a null request, a failed validation or an
        /// exception returns FAILURE.
        /// </summary>
        public CEnumerator.ReturnCode RemoveCR(CR oChangeRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.FAILURE;
            CDBManager oDBMan = new CDBManager(ref moBaton);
            List<string> sParms = null;
            List<string> lsSQL = null;

            List<string> liParms = null;
            int iCRID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if (oChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMGT, 2));
                    return iRetCode;
                }

                //  Validate The Object   
                if (ValidateRemoveCR(oChangeRequest) == CEnumerator.ReturnCode.FAILURE)
                    return iRetCode;

                // CR_ID goes through ToString and TryParse, so an unparseable value leaves iCRID
                // at 0 and the deletes are built for id 0.
                int.TryParse(oChangeRequest.cRHeader.CR_ID.ToString(), out iCRID);

                lsSQL = new List<string>();
                liParms = new List<string>();
                liParms.Add(iCRID.ToString());
                // Both delete statements use the same one-item parameter list holding the CR id,
                // and the impact delete is queued before the header delete.
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.ChangeManagement.DELETE_CR_IMPACT, liParms));
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.ChangeManagement.DELETE_CR_HEADER, liParms));


                if (lsSQL.Count > 0)
                {
                    if (oDBMan.ExecuteSQL(lsSQL) == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        iRetCode = CEnumerator.ReturnCode.SUCCESSFUL;
                    }
                }

            }
            catch (Exception ex)
            {
                sParms = new List<string>(); sParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, sParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null; oDBMan = null; lsSQL = null; sParms = null;
            }
            return iRetCode;
        }

        /// <summary>
        /// bPassedTest starts true and nothing in the body clears it, so the result is SUCCESSFUL.
        /// Only an exception inside the try would leave FAILURE and add a core message.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveCR(CR oChangeRequest)
        {
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.FAILURE;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            bool bPassedTest = true;


            DataSet dsCR = new DataSet();
            DataSet dsResults = new DataSet();
            DataSet dsDocSecurity = new DataSet();
            List<string> sParms = null;
            List<CMessage> oMessageList = new List<CMessage>();

            try
            {

                if (bPassedTest)
                {

                    iRetCode = CEnumerator.ReturnCode.SUCCESSFUL;
                }

            }
            catch (Exception ex)
            {
                sParms = new List<string>();
                sParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, sParms));
            }


            return iRetCode;
        }

        /// <summary>
        /// After ValidateRejectCR passes, rejects the CR's workflow run when one exists, sets the
        /// CR status to rejected with the user and time, then sends a notification mail. The
        /// finally block commits on success and rolls back otherwise. A mail failure alone turns a
        /// committed result into PARTIAL_SUCCESSFUL.
        /// </summary>
        public CEnumerator.ReturnCode RejectCR(CR ochangeRequest)
        {
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.FAILURE;
            // COMPLETEWITHERRORS means no transaction is open yet. The finally block commits or
            // rolls back only when this holds SUCCESSFUL, so returns taken before BEGIN touch no
            // transaction.
            CEnumerator.ReturnCode iTransCode = CEnumerator.ReturnCode.COMPLETEWITHERRORS;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMan = null;
            CTools oTools = null;
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);

            DataSet dsParms = new DataSet();
            DataSet dsResults = new DataSet();
            DataSet dsWF = new DataSet();

            DataSet dsWorkflowData = null;
            DataRow drWorkflowData = null;

            List<string> liParms = null;
            List<string> lsSQL = new List<string>();

            int iCRId = -1;
            int iWorkflowID = -1;

            int iRunID = -1;
            int iRouteID = -1;
            int iRouteSubID = -1;
            bool bSMTPError = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDBMan = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (ValidateRejectCR(ochangeRequest) == CEnumerator.ReturnCode.FAILURE)
                {
                    return iRetCode;
                }

                iCRId = (int)ochangeRequest.cRHeader.CR_ID;
                // The workflow id is looked up before the transaction begins. An id of 0 or below
                // skips the workflow steps and goes straight to the status update.
                iWorkflowID = oWorkflow.GetObjectWF(CEnumerator.Objects.CHANGEPROPOSAL, iCRId, true);

                // Only a SUCCESSFUL code here lets the finally block commit or roll back later.
                iTransCode = oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if (iTransCode == CEnumerator.ReturnCode.FAILURE)
                {
                    return iRetCode;
                }

                //WorkFlow Object;
                if (iWorkflowID > 0)
                {
                    //1//Get RunID, RouteID and RouteSubID to Call WFOperation for Workflow Query Here.
                    liParms = new List<string>();
                    liParms.Add(iCRId.ToString());
                    liParms.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.CHANGEPROPOSAL, CEnumerator.Modules.WORKFLOW));
                    liParms.Add(moBaton.msLoginName);
                    // The run is found by CR id, the workflow module's object type code for change
                    // proposals and the current login name. FilterFields limits the select to the
                    // three routing columns read below.
                    dsResults = oDBMan.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, WorkFlow_SQL.GET_LOCKED_RUN_ID, liParms), "RUN_ID, ROUTING_ID, ROUTING_SUB_ID"));
                    if (dsResults != null && dsResults.Tables.Count > 0 && dsResults.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsResults.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunID);
                        int.TryParse(dsResults.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRouteID);
                        int.TryParse(dsResults.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRouteSubID);

                        //2//------Reject the Workflow------.
                        dsWF = new DataSet();
                        // Each FAILURE return from here on leaves iRetCode at FAILURE, so the
                        // finally block rolls back the open transaction.
                        if (oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.REJECT, ref dsWF) == CEnumerator.ReturnCode.FAILURE)
                        {
                            return CEnumerator.ReturnCode.FAILURE;
                        }

                        // The reject input needs the process id plus the run and routing ids found
                        // above, and a fixed text is stored as the routing comment.
                        drWorkflowData = dsWF.Tables["INPUT_MAIN"].NewRow();
                        drWorkflowData["PROCESS_ID"] = ochangeRequest.PROCESS_ID;
                        drWorkflowData["RUN_ID"] = iRunID;
                        drWorkflowData["ROUTING_ID"] = iRouteID;
                        drWorkflowData["ROUTING_SUB_ID"] = iRouteSubID;
                        drWorkflowData["ROUTING_COMMENTS"] = "Workflow completed. Change Proposal Rejected.";
                        dsWF.Tables["INPUT_MAIN"].Rows.Add(drWorkflowData);

                        // AcceptChanges marks the added row as unchanged before the set is handed
                        // to WFOperations.
                        dsWF.AcceptChanges();

                        if (oWorkflow.WFOperations(CEnumerator.Workflow.Operations.REJECT, ref dsWF, null) == CEnumerator.ReturnCode.FAILURE)
                        {
                            return CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                    else
                    {
                        // A workflow exists but no run row came back for this CR and login, so the
                        // rejection stops and the transaction rolls back.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGT, 129));
                        return CEnumerator.ReturnCode.FAILURE;
                    }
                }
                //3//---------------Update CR table :  Set status to 'Rejected' and CANCELLED_ON & CANCELLED_BY-------------.

                //Update Status In CHANGE_REQUEST Table.
                dsParms = new DataSet();
                // STATUS is stored as the text of the REJECTED enum's integer, CANCELLED_BY as the
                // current user id, and CANCELLED_ON as the current time to the second.
                CSQLManager.MakeParm(ref dsParms, "STATUS", CEnumerator.DBManager.DataTypes.STRING, ((int)CEnumerator.ChangeRequestStatus.REJECTED).ToString(), CEnumerator.DBManager.DBOperators.INSERT);
                CSQLManager.MakeParm(ref dsParms, "CANCELLED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.INSERT);
                CSQLManager.MakeParm(ref dsParms, "CANCELLED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECONDS), CEnumerator.DBManager.DBOperators.INSERT);

                liParms = new List<string>();
                // GetSetStatement turns the three parameters into one SET clause using the
                // client's time zone, and the CR id follows as the second parameter.
                liParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms));
                liParms.Add(iCRId.ToString());


                lsSQL = new List<string>();
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE, CEnumerator.SQL.ChangeManagement.UPDATE_CR_STATUS, liParms));

                //Execute the update statement.
                if (lsSQL.Count > 0)
                {
                    // A failed update returns FAILURE, which makes the finally block roll back.
                    if (oDBMan.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        return iRetCode;
                    }
                }

                //SEND MAIL NOTIFICATION STARTS
                if (SendMail(iCRId, CEnumerator.Mail.MailOperationList.NOTIFICATION_ON_ACTION, ref dsWorkflowData) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    // Mail is attempted before the finally block commits, and its failure rolls
                    // nothing back; it only adds a message and sets bSMTPError for the result.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 97));
                    bSMTPError = true;
                }
                //SEND MAIL NOTIFICATION ENDS

                iRetCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception ex)
            {
                List<string> sParms = new List<string>();
                sParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, sParms));
            }
            finally
            {
                // Runs on every exit from the try, including early returns. iTransCode is reset
                // before the commit or rollback so the transaction is ended at most once.
                if (iRetCode == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    if (iTransCode == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        iTransCode = CEnumerator.ReturnCode.COMPLETEWITHERRORS;
                        if (oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            // A failed commit turns iRetCode into FAILURE, and the check after the
                            // finally block sees that on normal completion.
                            oTools.TransactionErrorLogger("Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "\t" + " Transaction Commit Failed");
                            iRetCode = CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }
                else
                {
                    // Any result other than SUCCESSFUL is forced to FAILURE before the rollback.
                    iRetCode = CEnumerator.ReturnCode.FAILURE;
                    if (iTransCode == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        iTransCode = CEnumerator.ReturnCode.COMPLETEWITHERRORS;
                        if (oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "\t" + " Transaction Rollback Failed");
                            iRetCode = CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);


                oDiag = null; oDBMan = null; lsSQL = null; oTools = null;
            }
            // Reached only when the try ran to its end or an exception was caught, because early
            // returns inside the try already returned their value. A committed rejection whose
            // mail failed becomes PARTIAL_SUCCESSFUL.
            if (iRetCode == CEnumerator.ReturnCode.SUCCESSFUL)
            {
                if (bSMTPError)
                {
                    iRetCode = CEnumerator.ReturnCode.PARTIAL_SUCCESSFUL;
                }
            }
            return iRetCode;
        }
    }
}
