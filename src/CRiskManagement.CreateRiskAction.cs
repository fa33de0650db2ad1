/*
 * Creates one risk action row and then attaches its actionees and notify users, returning SUCCESS,
 * INFO or the starting value of -1 to the caller. After validation, it reserves an id, collects
 * column values as parameters in a DataSet, turns them into one SQL statement and records an audit
 * entry. It then runs the statement and calls ManageRiskActionee and ManageRiskNotify on the same
 * request object. Unless the action is added as closed, it builds one mail batch per saved group
 * and sends it on a background task. Errors go to moBaton.Messages, whose iUserId is also used as
 * the creator and editor of the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_Radar;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns SUCCESS when everything is saved, INFO when the row is inserted but saving
        /// actionees or notify users fails, and the starting value of -1 when input is missing,
        /// validation returns NullOrEmpty, the insert fails or an exception is thrown.
        /// </summary>
        public CEnumerator.ReturnCode CreateRiskAction(RiskActionDetail oCreateRiskAction)
        {
            int iRiskActionId = -1;
            string sSuccessMessage = string.Empty;
            bool bSuccess = true;
            bool bIsActioneeSaved = false;
            bool bIsNotifySaved = false;
            CUtility oBizUtility = null;
            List<string> lstMsg = null;
            MailList oMailDefinition = null;
            DataSet oDsMailDetails = null;
            CMail oMailThread = null;
            MailRequest oMailRequest = null;

            // Every early return passes this -1 value back, so callers must test for SUCCESS or
            // INFO rather than for one failure code.
            CEnumerator.ReturnCode oResult = (CEnumerator.ReturnCode)(-1);
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDs = null;
            List<string> lstSQL = null;
                       
            try
            {
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Only a missing request or a missing riskAction adds the input-details error
                // message here; later failures use other paths.
                if (oCreateRiskAction == null || oCreateRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK, 
                        (int)CEnumerator.RisksMessage.CREATE_RISK_ACTION_ERROR_INPUT_DETAILS, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return oResult;
                }
               
                // Only a NullOrEmpty result from validation stops creation; any other code,
                // including a non-success one, lets the insert go ahead.
                if (ValidateCreateRiskAction(oCreateRiskAction) != CEnumerator.ReturnCode.NullOrEmpty)
                {
                    oBizUtility = new CUtility(ref moBaton);
                    CDBManager oCDBManager = new CDBManager(ref moBaton);
                    oTools = new CTools(ref moBaton);
                    // The id is fetched before the insert because the same value goes into the
                    // row, the audit entry, the request object and the mail headers.
                    iRiskActionId = GetNextId(CEnumerator.Risk.Identifiers.RISK_ACTION, 1);

                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "RISK_ACTION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iRiskActionId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDs, "RISK_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateRiskAction.riskAction.RISK_ID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDs, "RISK_ACTION_NAME", CEnumerator.DBManager.DataTypes.TEXT, oCreateRiskAction.riskAction.RISK_ACTION_NAME, CEnumerator.DBManager.DBOperators.NONE);

                    // Optional text columns are only added when non-empty, so a null or ""
                    // response, comment or description leaves that column out of the statement
                    // altogether.
                    if (!string.IsNullOrEmpty(oCreateRiskAction.riskAction.RISK_ACTION_RESPONSE))
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_RESPONSE", CEnumerator.DBManager.DataTypes.TEXT, oCreateRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.NONE);
                    }

                    if (!string.IsNullOrEmpty(oCreateRiskAction.riskAction.RISK_ACTION_COMMENTS))
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_COMMENTS", CEnumerator.DBManager.DataTypes.TEXT, oCreateRiskAction.riskAction.RISK_ACTION_COMMENTS, CEnumerator.DBManager.DBOperators.NONE);
                    }
                    if (!string.IsNullOrEmpty(oCreateRiskAction.riskAction.RISK_ACTION_DESC))
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_DESC", CEnumerator.DBManager.DataTypes.TEXT, oCreateRiskAction.riskAction.RISK_ACTION_DESC, CEnumerator.DBManager.DBOperators.NONE);
                    }

                    // A due date equal to DateTime.MinValue, for example an unset
                    // default(DateTime), is treated like no date and is not written.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE.HasValue)
                    {
                        if (oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value > DateTime.MinValue)
                        {
                            CSQLManager.MakeParm(ref oDs, "RISK_ACTION_DUE_DATE", CEnumerator.DBManager.DataTypes.DATE, oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        }
                    }
                    // Priority is written only when it is positive; null, 0 or a negative value
                    // leaves the column out.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY != null && oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_PRIORITY", CEnumerator.DBManager.DataTypes.NUMBER, oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    }
                    // When the mode is null or not positive, ADHOC is stored instead, so every
                    // created action has a mode.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_MODE != null && oCreateRiskAction.riskAction.RISK_ACTION_MODE > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_MODE", CEnumerator.DBManager.DataTypes.NUMBER, oCreateRiskAction.riskAction.RISK_ACTION_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_MODE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Risk.RiskActionMode.ADHOC).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    }
                    // A status parameter is only added for ADD_AS_CLOSED == 1; any other value
                    // adds no status column.
                    if (oCreateRiskAction.riskAction.ADD_AS_CLOSED == 1)
                    {
                        CSQLManager.MakeParm(ref oDs, "RISK_ACTION_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Risk.RiskActionStatus.CLOSED).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    }                                        
                    CSQLManager.MakeParm(ref oDs, "CREATED_BY ", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    // The creation and last-edited timestamps come from two separate GetDate calls
                    // at seconds precision.
                    CSQLManager.MakeParm(ref oDs, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECONDS, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECONDS, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NONE);

                    lstSQL = new List<string>();
                    // All the parameters gathered above become a single statement for the
                    // RISK_ACTION table, which is the only entry in the list.
                    lstSQL.Add(CSQLManager.GetSQL("RISK_ACTION", oDs));
                    if (oCreateRiskAction.riskAction.ADD_AS_CLOSED == 1)
                    {
                        sSuccessMessage = "Risk action " + oCreateRiskAction.riskAction.RISK_ACTION_NAME + " has been created in closed status.";
                    }
                    else
                    {
                        sSuccessMessage = "Risk Action item has been created (Action Name: " + oCreateRiskAction.riskAction.RISK_ACTION_NAME + ").";
                    }
                    // A new log list replaces anything the caller passed in, and the audit entry
                    // for the insert is added to it before the SQL runs, keyed by the RISK_ID and
                    // the new action id.
                    oCreateRiskAction.liLogDetails = new List<LogDetails>();
                    oTools.AuditChange(oCreateRiskAction.liLogDetails, CEnumerator.Objects.RISK, oCreateRiskAction.riskAction.RISK_ID.Value, 0, (int)CEnumerator.Operations.CREATE, CEnumerator.Objects.RISK_ACTION, iRiskActionId, 0, "RISK_ACTION", "", "RISK_ACTION_ID = " + iRiskActionId, oDs, sSuccessMessage, false);

                    // If the insert fails, nothing more is saved, LogOperation is not called and
                    // no message is added here.
                    if (oCDBManager.ExecuteSQL(lstSQL) == CEnumerator.ResultNotOk)
                    {
                        return oResult;
                    }
                    // The new id is written back before the actionee and notify steps, which
                    // receive this whole request object.
                    oCreateRiskAction.riskAction.RISK_ACTION_ID = iRiskActionId;

                    // If actionees fail to save, the inserted row is kept, and the failure only
                    // turns the final result into INFO.
                    if (oCreateRiskAction.riskActionee != null && oCreateRiskAction.riskActionee.Count > 0)
                    {
                        if (ManageRiskActionee(oCreateRiskAction) == CEnumerator.ResultNotOk)
                        {
                            bSuccess = false;
                        }
                        else
                        {
                            bIsActioneeSaved = true;
                        }
                    }
                    // Notify users are handled the same way as actionees; a failure in one does
                    // not skip the other.
                    if (oCreateRiskAction.riskNotify != null && oCreateRiskAction.riskNotify.Count > 0)
                    {
                        if (ManageRiskNotify(oCreateRiskAction) == CEnumerator.ResultNotOk)
                        {
                            bSuccess = false;
                        }
                        else
                        {
                            bIsNotifySaved = true;
                        }
                    }
                    
                    // The log list is written whether or not the actionee and notify saves worked,
                    // and only after both have run.
                    oBizUtility.LogOperation(oCreateRiskAction.liLogDetails);

                    // Mail goes out only when at least one group was saved and the action was not
                    // created as closed.
                    if (bIsActioneeSaved || bIsNotifySaved)
                    { 
                        if(oCreateRiskAction.riskAction.ADD_AS_CLOSED != 1)
                        {
                            // PROCESS_ID numbers the batches in order: with both groups, actionees
                            // get 1 and notify users get 2; with only notify users, they get 1.
                            int iProcessID = 1;
                            oMailRequest = new MailRequest();
                            oMailRequest.mailList = new List<MailList>();

                            if (bIsActioneeSaved)
                            {
                                oMailDefinition = new MailList();
                                oMailDefinition.PROCESS_ID = iProcessID;
                                oMailDefinition.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int>() { iRiskActionId },
                                    OPERATION_ID = (int)CEnumerator.Mail.Ref.RISK_ACTION,
                                    SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.CREATED,
                                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalMailType.EXTERNAL_ONLY,
                                    CONTENT_TYPE = (int)CEnumerator.EmailContentType.Html
                                };
                                iProcessID = iProcessID + 1;
                                oMailDefinition.mailInternalUsers = new List<MailInternalUser>();
                                // Each actionee becomes an internal mail recipient. A null
                                // ACTIONEE makes .Value throw, which lands in the catch block and
                                // returns -1 even though the row is already inserted.
                                oMailDefinition.mailInternalUsers.AddRange(oCreateRiskAction.riskActionee.Select(x => { return new MailInternalUser() { USER_ID = x.ACTIONEE.Value, MAIL_MODE = (int)CEnumerator.Mail.UserModes.NONE }; }));
                                oMailRequest.mailList.Add(oMailDefinition);
                            }

                            if (bIsNotifySaved)
                            {
                                oMailDefinition = new MailList();
                                oMailDefinition.PROCESS_ID = iProcessID;
                                oMailDefinition.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int>() { iRiskActionId },
                                    OPERATION_ID = (int)CEnumerator.Mail.Ref.RISK_ACTION,
                                    SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.CREATED_NOTIFY,
                                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalMailType.EXTERNAL_ONLY,
                                    CONTENT_TYPE = (int)CEnumerator.EmailContentType.Html
                                };
                                iProcessID = iProcessID + 1;
                                oMailDefinition.mailInternalUsers = new List<MailInternalUser>();
                                // Notify recipients come from NOTIFY_USER_ID in the same way,
                                // under the CREATED_NOTIFY sub-operation instead of CREATED.
                                oMailDefinition.mailInternalUsers.AddRange(oCreateRiskAction.riskNotify.Select(x => { return new MailInternalUser() { USER_ID = x.NOTIFY_USER_ID.Value, MAIL_MODE = (int)CEnumerator.Mail.UserModes.NONE }; }));
                                oMailRequest.mailList.Add(oMailDefinition);
                            }
                            oDsMailDetails = new DataSet();
                            CMail oBizMail = new CMail(ref moBaton);
                            // The mail DataSet is sent only when FrameMailStructure returns
                            // SUCCESS; any other result drops the mail without changing the
                            // method's result.
                            if (oBizMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SUCCESS)
                            {
                                CUtility oBizUtilityClone = new CUtility(ref moBaton);
                                // The background sender is built on the baton returned by
                                // CopyBaton instead of on moBaton, which this method and its
                                // caller keep using after returning.
                                CBaton oBatonClone = oBizUtilityClone.CopyBaton(moBaton);
                                oMailThread = new CMail(ref oBatonClone);
                                // The task is not awaited, so the method returns before the mail
                                // is sent, and an exception inside the task is not caught by this
                                // method's catch block.
                                Task.Factory.StartNew(() => {
                                    oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref oDsMailDetails, true, true);
                                });
                            }
                        }
                                                
                    }

                    // bSuccess is false only when an actionee or notify save returned ResultNotOk,
                    // giving INFO instead of SUCCESS.
                    if (!bSuccess)
                    {
                        oResult = CEnumerator.ReturnCode.INFO;
                    }
                    else
                    {
                        oResult = CEnumerator.ReturnCode.SUCCESS;
                    }
                    return oResult;
                }
                else return oResult;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the argument list of the
                // CREATE_RISK_ACTION_ERROR message added to moBaton.
                lstMsg = new List<string>();
                lstMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK,
                    (int)CEnumerator.RisksMessage.CREATE_RISK_ACTION_ERROR, lstMsg, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                return oResult;
            }
            finally
            {
                // Runs on every return path, including the early ones, so an exit trace is always
                // written after the entry trace.
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oLog = null;
                oDs = null;
                lstMsg = null;
                oTools = null;
                lstSQL = null;
                oMailDefinition = null;
                oMailRequest = null;
            }
        }
    }
}
