/*
 * Checks whether a change request may be rejected or closed, and closes it by updating its stored
 * status. CloseCR first runs ValidateCloseCR. That method requires a non-null request and Edit
 * access, and the CR_MST status must be Completed. Only then does CloseCR write a Closed status
 * with the current user and time. ValidateRejectCR checks Edit access, the stored status, the
 * category flag for drafted requests and pending requests. If the request is in a workflow, it
 * builds a Reject input row and passes it to the workflow's validation. Failures are reported
 * through moBaton.Messages plus a Failed return code, and caught exceptions become a message built
 * from the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.ChangeManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    #region CChangeManagement

    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns Successful only when every check passes; each failing check returns Failed, and
        /// most of them add a ChangeMgmt message first.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRejectCR(CR oChangeRequest)
        {
            // Starting at Failed means every early return and the catch path report failure
            // without assigning RetValue again.
            CEnumerator.ReturnCode RetValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CWorkflow oCWFltyWork = null;
            DataSet odsGetCR = null;
            DataSet odsRoutingInfo = null;
            DataSet odsWorkflowInfo = null;
            DataSet odsInput = null;
            DataRow odrInput = null;
            List<string> oMessage = null;
            List<string> lstMessageParameters = null;
            List<string> loSqlStatement = new List<string>();

            bool bResult = true;
            // The -1 values are only starting values; Int32.TryParse below replaces them, with 0
            // when a column does not parse.
            int iCRId = -1;
            int iCRStatus = -1;
            int iCRCategory = -1;
            int iApprovalWithoutSubmissionFlag = -1;
            int iObjectRunId = -1;
            int iObjectRoutingId = -1;
            int iObjectRoutingSubId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The null check has to come before anything reads cRHeader; a null request gets
                // message 2.
                if (oChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return RetValue;
                }
                // An exception while reading the ID is caught below and reported as message 1 with
                // the exception text.
                iCRId = oChangeRequest.cRHeader.CR_ID.Value;
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // A Deny on Edit access returns Failed without adding a message in this method.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.ChangeRequest, iCRId, CEnumerator.ChangeProposal.Security.Edit, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                {
                    return RetValue;
                }
                else
                {
                    //to check the CR status                      
                    loSqlStatement = new List<string>();
                    lstMessageParameters = new List<string>();
                    lstMessageParameters.Add(iCRId.ToString());
                    // SQL 14 takes the CR ID as its only parameter; an empty result is reported as
                    // message 57, not found or not visible.
                    loSqlStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.ChangeMgmt, 14, lstMessageParameters));
                    odsGetCR = oDBManager.GetData(loSqlStatement, false);
                    if (odsGetCR == null || odsGetCR.Tables.Count < 1 || odsGetCR.Tables[0].Rows.Count < 1)
                    {
                        // This CR is not in system or you do not have privileges to view this.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 57, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        RetValue = CEnumerator.ReturnCode.Failed;
                        bResult = false;
                        return RetValue;
                    }

                    // If STATUS or CR_CATEGORY does not parse, TryParse sets the value to 0, not
                    // -1. A status of 0 is that of a new (drafted) change request, the first branch below.
                    Int32.TryParse(odsGetCR.Tables[0].Rows[0]["STATUS"].ToString(), out iCRStatus);
                    Int32.TryParse(odsGetCR.Tables[0].Rows[0]["CR_CATEGORY"].ToString(), out iCRCategory);

                    // A drafted request can be rejected only if its category's
                    // APPROVE_CR_WITHOUT_SUBMISSION flag is nonzero. For example, a flag of 0
                    // gives message 92, and a failed lookup gives message 57.
                    if(iCRStatus == (int)CEnumerator.ChangeProposal.Status.Drafted)
                    {
                        odsInput = new DataSet();
                        CSQLManager.MakeParm(ref odsInput, "CATEGORY_ID", CEnumerator.DBManager.DataTypes.NumericType, iCRCategory.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetFieldValue("CR_CATEGORY_MSTR", "APPROVE_CR_WITHOUT_SUBMISSION", ref iApprovalWithoutSubmissionFlag, odsInput) != CEnumerator.ReturnCode.Successful)
                        {
                            bResult = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 57, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            return RetValue;
                        }
                        else if (iApprovalWithoutSubmissionFlag == 0)
                        {
                            bResult = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 92, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            return RetValue;
                        }
                    }
                    else if(iCRStatus == (int)CEnumerator.ChangeProposal.Status.Completed 
                        || iCRStatus == (int)CEnumerator.ChangeProposal.Status.Closed
                        || iCRStatus == (int)CEnumerator.ChangeProposal.Status.Rejected)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 91, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        return RetValue;
                    }

                    //to check the CR Request is not exist
                    odsInput = new DataSet();
                    CSQLManager.MakeParm(ref odsInput, "CR_ID", CEnumerator.DBManager.DataTypes.NumericType, iCRId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref odsInput, "REQUEST_STATUS", CEnumerator.DBManager.DataTypes.NumericType, CEnumerator.ChangeProposal.Request.Requested.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("CR_REQUESTS", "REQUEST_ID", odsInput) > 0)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 93, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        return RetValue;
                    }
                    //to check the CR is in any workflow
                    oCWFltyWork = new CWorkflow(ref moBaton);
                    // A positive result from GetObjectWF sends the request through the workflow
                    // check. Zero or less skips that check, so the request passes on the earlier
                    // checks alone.
                    if (oCWFltyWork.GetObjectWF(CEnumerator.Objects.ChangeRequest, iCRId, true) > 0 )//Draft Mode
                    {
                        lstMessageParameters = new List<string>();
                        lstMessageParameters.Add(iCRId.ToString());
                        lstMessageParameters.Add("DCR");
                        lstMessageParameters.Add(moBaton.msLoginName);
                        odsRoutingInfo = null;
                        // SQL 54 is given the CR ID, the literal "DCR" and the login name, and is
                        // cut down to the four routing columns read below.
                        odsRoutingInfo = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 54, lstMessageParameters), "STAGE_TYPE,ROUTING_SUB_ID,ROUTING_ID,RUN_ID"), false);

                        // With no routing row, message 49 is added and bResult is cleared, but the
                        // method does not return here; it ends with Failed at the bResult test.
                        if (odsRoutingInfo == null || odsRoutingInfo.Tables.Count == 0 || odsRoutingInfo.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 49, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            bResult = false;
                        }
                        else
                        {
                            // Only the first routing row is used; a value that does not parse
                            // becomes 0.
                            Int32.TryParse(odsRoutingInfo.Tables[0].Rows[0]["RUN_ID"].ToString(), out iObjectRunId);
                            Int32.TryParse(odsRoutingInfo.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iObjectRoutingId);
                            Int32.TryParse(odsRoutingInfo.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iObjectRoutingSubId);

                            // GetInputSchema fills the DataSet with the Reject input layout. A
                            // single INPUT_MAIN row is then built with the routing position,
                            // PROCESS_ID 1 and a fixed comment.
                            odsWorkflowInfo = new DataSet();
                            oCWFltyWork.GetInputSchema(CEnumerator.Workflow.Operations.Reject, ref odsWorkflowInfo);
                            odrInput = odsWorkflowInfo.Tables["INPUT_MAIN"].NewRow();
                            odrInput["PROCESS_ID"] = 1;
                            odrInput["RUN_ID"] = iObjectRunId;
                            odrInput["ROUTING_ID"] = iObjectRoutingId;
                            odrInput["ROUTING_SUB_ID"] = iObjectRoutingSubId;
                            odrInput["ROUTING_COMMENTS"] = "Workflow completed. Change Proposal Rejected.";
                            odsWorkflowInfo.Tables["INPUT_MAIN"].Rows.Add(odrInput);

                            // The column is added only when the schema lacks it. The flag is then
                            // set to 1 on Rows[0], which is taken to be the row just added.
                            if (!odsWorkflowInfo.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST"))
                                odsWorkflowInfo.Tables["INPUT_MAIN"].Columns.Add("AUTO_CLOSE_CHECKLIST", typeof(System.Int32));
                            odsWorkflowInfo.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"] = 1;

                            // Any result other than Successful fails the check; this method adds
                            // no message of its own for it.
                            if (oCWFltyWork.ValidateWFOperations(CEnumerator.Workflow.Operations.Reject, ref odsWorkflowInfo) != CEnumerator.ReturnCode.Successful)
                            {
                                bResult = false;
                            }
                        }
                    }

                    // By this point, bResult is false only if the routing lookup or the workflow
                    // validation failed.
                    if (bResult)
                        RetValue = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Errors thrown anywhere in the try block become message 1 carrying the exception
                // text, and the method returns Failed.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 1, oMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // This runs on every exit, including the early returns, so each entry diagnosis
                // gets a matching exit diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oMessage = null;
            }
            return RetValue;
        }
        #region "Close CR"
        /// <summary>       
        /// Function to Close CR
        /// </summary>
        /// <param name="ochangeRequest">contains CR id.</param>
        /// <returns>enReturnValue</returns>
        public CEnumerator.ReturnCode CloseCR(CR ochangeRequest)
        {
            #region Declarations
            // Failed is the default, so a failed update or a caught exception returns Failed.
            CEnumerator.ReturnCode RetValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCTools = null;
            CWorkflow oCWFltyWork = new CWorkflow(ref moBaton);
            DataSet odsGetCR = new DataSet();
            List<string> oMessage = null;
            List<string> loSQLStatement = null;
            List<string> loSqlParameters = new List<string>();

            int iCrId = -1;
            CEnumerator.ReturnCode enReturnCode;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                // Validation must pass before any update. Only a Failed result stops here, and the
                // validator's messages are already in moBaton.Messages.
                enReturnCode = ValidateCloseCR(ochangeRequest);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                // Validations succuess. Try to Update.                                    
                iCrId = ochangeRequest.cRHeader.CR_ID.Value;

                // This DataSet holds the fields to set: STATUS becomes Closed, LAST_EDITED_BY the
                // current user ID, and LAST_EDITED_ON the current time to the second.
                odsGetCR = new DataSet();
                CSQLManager.MakeParm(ref odsGetCR, "STATUS", CEnumerator.DBManager.DataTypes.NumericType, CEnumerator.ChangeProposal.Status.Closed.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref odsGetCR, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NumericType, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref odsGetCR, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.NotApplicable), CEnumerator.DBManager.DBOperators.Equal);

                loSqlParameters = new List<string>();                  
                // GetSetStatement builds the SET text from those fields using the client time
                // zone. SQL 1006 receives that text and the CR ID as its two parameters.
                loSqlParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsGetCR));
                loSqlParameters.Add(iCrId.ToString());
                loSQLStatement = new List<string>();
                loSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.ChangeMgmt, 1006, loSqlParameters));

                // The Count test always holds, because one statement was just added. The result
                // depends on ExecuteSQL alone, and a failed update returns Failed without a
                // message added here.
                if (loSQLStatement.Count > 0 && oDBManager.ExecuteSQL(loSQLStatement) == CEnumerator.ReturnCode.Successful)
                {
                    RetValue = CEnumerator.ReturnCode.Successful;
                }
                return RetValue;
            }
            catch (Exception ex)
            {
                // An exception here becomes message 1 with the exception text, and the method
                // falls through to return Failed.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 1, oMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // The exit diagnosis is written on every path, including the early return after
                // failed validation.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                loSQLStatement = null;
                oCTools = null;
            }
            return RetValue;
        }

        /// <summary>
        /// Function to Validate the Close CR
        /// </summary>
        /// <param name="oChangeRequest"> Contains Change request details</param>
        /// <returns>enReturnValue</returns>
        private CEnumerator.ReturnCode ValidateCloseCR(CR oChangeRequest)
        {
            #region Declarations
            // Returns Successful only for a non-null request the user may edit whose stored status
            // is Completed; any other case returns Failed.
            CEnumerator.ReturnCode RetValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsInput = null;
            List<string> oMessage = null;

            bool bResult = true;
            int iCrId = -1;
            int iCRStatus = -1;
            #endregion Declarations

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Message 2 is added for a null request, and the method returns before anything is
                // read from it.
                if (oChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return RetValue;
                }

                iCrId = oChangeRequest.cRHeader.CR_ID.Value;

                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // Without Edit access, the method returns Failed without adding a message here.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.ChangeRequest, iCrId, CEnumerator.ChangeProposal.Security.Edit, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                {
                    return RetValue;
                }

                #region Check if the CR exists.
                odsInput = new DataSet();
                CSQLManager.MakeParm(ref odsInput, "CR_ID", CEnumerator.DBManager.DataTypes.NumericType, iCrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The status is read from CR_MST for this ID. Any lookup result other than
                // Successful is treated as a missing request and gives message 3 with "Change
                // Proposal" as its parameter.
                if(oDBManager.GetFieldValue("CR_MST", "STATUS", ref iCRStatus, odsInput) != CEnumerator.ReturnCode.Successful)
                {
                    bResult = false;
                    oMessage = new List<string>();
                    oMessage.Add("Change Proposal");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 3, oMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return RetValue;
                }
                #endregion Check if the CR exists.

                #region Check if the CR status
                // Testing for Closed first gives an already-closed request its own message (62)
                // rather than the generic one below.
                if (iCRStatus == CEnumerator.ChangeProposal.Status.Closed.GetHashCode())
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 62, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return RetValue;
                }

                // Every status other than Completed is refused with message 61. For example, a
                // drafted or rejected request cannot be closed.
                if (iCRStatus != CEnumerator.ChangeProposal.Status.Completed.GetHashCode())
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 61, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return RetValue;
                }
                #endregion Check if the CR status

                // bResult is always true here, because every failure above returns at once.
                if (bResult)
                    RetValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Errors thrown in the try block, such as from reading the ID, become message 1
                // with the exception text.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeMgmt, 1, oMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // The exit diagnosis is written whichever return path was taken.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oMessage = null;
            }
            return RetValue;
        }


        #endregion       
    }
    #endregion
}
