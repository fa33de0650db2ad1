/*
 * Updates one stored risk action and then notifies the people attached to it. It checks the
 * request, builds a SET clause from only the fields the caller filled in plus the last-edit user
 * and time, runs the UPDATE_RISK_ACTION SQL, and then updates the actionee and notify lists. Each
 * step reports through the shared moBaton: its Messages collect errors, and its user id and client
 * time zone feed the SQL. The audit entry is prepared before the update runs but is logged only
 * after it succeeds. Mail lists are built for the actionee and notify entries and sent on a
 * background task that the method does not wait for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using Wrench_DataContract.RiskManagement;
namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Private Variables

        #endregion
        #region UPDATE RISK ACTION

        /// <summary>
        /// This function is used to update Risk Action
        /// </summary>
        /// <param name="oUpdateRiskAction"></param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode UpdateRiskAction(RiskActionDetail oUpdateRiskAction)
        {
            //Default Return value is error
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralError;

            //Collection to manage error Messages
            List<string> mliArguments = null;
            List<string> m_liMSWhereParameters = null;
            List<string> m_liSQL = null;



            // Holds the SET clause text built from oParameter; it becomes the first value
            // substituted into the UPDATE_RISK_ACTION SQL.
            string sSetSQLFrmMilestone = string.Empty;
            string sRiskActionName = string.Empty;
            // Function entry and exit are recorded through this object; the finally block records
            // the exit on every path, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oParameter = null;

            // Set to false when actionee or notify management fails; it then turns an otherwise
            // successful update into PartialSuccess.
            bool bRtnCode = true;
            // These two flags become true only when the matching list was non-empty and its update
            // succeeded; mail is built only if at least one is true.
            bool is_RiskActionee = false;
            bool is_RiskNotify = false;

            MailRequest oMailRequest = null;
            MailList oMailList = null;
            DataSet oDsMailDetails = null;
            CMail oMailThread = null;
            List<RiskActionee> lstriskActionee = null;
            List<RiskActionee> lstriskActioneeOwner = null;
            List<RiskNotify> lstriskNotify = null;
            // Becomes true once any mail list is added, so FrameMailStructure is never called with
            // an empty request.
            bool needMailObject = false;
            List<LogDetails> liLogdetails = new List<LogDetails>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // A missing request or missing riskAction adds INPUT_XML_INVALID and returns
                // GeneralError before any database work.
                if (oUpdateRiskAction == null || oUpdateRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT,
                            (int)CEnumerator.PresentationMessageIds.INPUT_XML_INVALID));
                    return eReturnCode;
                }

                // A GeneralError from validation ends the call with GeneralError and nothing
                // written.
                if (ValidateUpdateRiskAction(oUpdateRiskAction) == CEnumerator.ReturnCode.GeneralError)
                {
                    return eReturnCode;
                }


                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Collects one entry per column to change; the same DataSet later tells
                // AuditChange which fields were edited.
                oParameter = new DataSet();

                //Generate SQL : Set Parameters
                if (!string.IsNullOrEmpty(oUpdateRiskAction.riskAction.RISK_ACTION_NAME))
                {
                    // The name is only set when non-empty, so an empty name leaves the stored name
                    // as it is.
                    CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_NAME", CEnumerator.DBManager.DataTypes.STRING,
                                oUpdateRiskAction.riskAction.RISK_ACTION_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                }


                // Response, comments and description are checked only for null, so an empty string
                // is still written and clears the column.
                if (oUpdateRiskAction.riskAction.RISK_ACTION_RESPONSE != null)
                {
                    CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_RESPONSE", CEnumerator.DBManager.DataTypes.STRING,
                                     oUpdateRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (oUpdateRiskAction.riskAction.RISK_ACTION_COMMENTS != null)
                {
                    CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_COMMENTS", CEnumerator.DBManager.DataTypes.STRING,
                                     oUpdateRiskAction.riskAction.RISK_ACTION_COMMENTS, CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (oUpdateRiskAction.riskAction.RISK_ACTION_DESC != null)
                {
                    CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_DESC", CEnumerator.DBManager.DataTypes.STRING,
                                     oUpdateRiskAction.riskAction.RISK_ACTION_DESC, CEnumerator.DBManager.DBOperators.EQUAL);
                }

                // The due date is passed as its DateTime.ToString() text, so its format follows
                // the current culture.
                if (oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.HasValue)
                {
                    CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_DUE_DATE", CEnumerator.DBManager.DataTypes.DATE,
                                   oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY != null)
                {
                    // Only a priority above zero is written; zero or a negative value leaves the
                    // stored priority unchanged.
                    if (oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value > 0)
                    {
                        CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_PRIORITY", CEnumerator.DBManager.DataTypes.INTEGER,
                        oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                }

                if (oUpdateRiskAction.riskAction.RISK_ACTION_MODE != null)
                {
                    // Same rule as priority: only a mode above zero is written.
                    if (oUpdateRiskAction.riskAction.RISK_ACTION_MODE.Value > 0)
                    {
                        CSQLManager.MakeParm(ref oParameter, "RISK_ACTION_MODE", CEnumerator.DBManager.DataTypes.INTEGER,
                        oUpdateRiskAction.riskAction.RISK_ACTION_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                }

                //Generate SQL : Set Parameters - Last Edit Info(UserId, date)            
                CSQLManager.MakeParm(ref oParameter, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // Last-edit user and time are always added, so the SET clause is never empty even
                // when the caller changed nothing else.
                CSQLManager.MakeParm(ref oParameter, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EQUAL);

                sSetSQLFrmMilestone = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameter);

                //Store where clause parameters
                m_liMSWhereParameters = new List<string>() { sSetSQLFrmMilestone, oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value.ToString() };

                //Get SQL
                m_liSQL = new List<string>() { (CSQLManager.GetSQL(CEnumerator.Modules.RISK_MANAGEMENT, (int)CEnumerator.RiskManagementFunctionIds.UPDATE_RISK_ACTION, m_liMSWhereParameters)) };

                // The name for the audit message is the new name if one was supplied. Otherwise
                // the current name is read from RISK_ACTION by id. In that case the name is not
                // part of the update, so reading it before ExecuteSQL gives the same value.
                if (!string.IsNullOrEmpty(oUpdateRiskAction.riskAction.RISK_ACTION_NAME))
                {
                    sRiskActionName = oUpdateRiskAction.riskAction.RISK_ACTION_NAME;
                }
                else
                {
                    DataSet MSParams = new DataSet();
                    CSQLManager.MakeParm(ref MSParams, "RISK_ACTION_ID", CEnumerator.DBManager.DataTypes.INTEGER, oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    oDBManager.GetFieldValue("RISK_ACTION", "RISK_ACTION_NAME", ref sRiskActionName, MSParams);
                }

                // For example, the name "Backup server" gives "Risk Action Item has been updated
                // (Action Name: Backup server)."
                string sMessage = "Risk Action Item has been updated (Action Name: " + sRiskActionName + ").";

                //Log Details
                oUpdateRiskAction.liLogDetails = new List<LogDetails>();
                // Records the change against the parent RISK (RISK_ID) with RISK_ACTION as
                // sub-object, keyed by RISK_ACTION_ID and using oParameter as the changed fields.
                // liLogDetails was reset just above, so only this call's entries are collected. A
                // null RISK_ID throws and is caught.
                oTools.AuditChange(
                    oUpdateRiskAction.liLogDetails,
                    CEnumerator.Objects.RISK,
                    (int)oUpdateRiskAction.riskAction.RISK_ID.Value,           // Object ID
                    0,
                    (int)CEnumerator.AuditLogOperation.UPDATE,                         // operation Id 
                    CEnumerator.Objects.RISK_ACTION,
                    (int)oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value,
                    (int)CEnumerator.AuditLogMode.WEB,                     // mode 
                    "RISK_ACTION",
                    "",
                    "RISK_ACTION_ID = " + oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value,
                    oParameter,
                    sMessage,
                    false);

                // A failed update returns GeneralError before the actionees, notify users, audit
                // log or mail are touched.
                if (oDBManager.ExecuteSQL(m_liSQL) == CEnumerator.ReturnCode.GeneralError)
                {
                    return eReturnCode;
                }

                // A failure here does not abort the call. The main update is already executed, so
                // it is recorded as a partial result instead.
                if (oUpdateRiskAction.riskActionee != null && oUpdateRiskAction.riskActionee.Count > 0)
                {

                    if (ManageRiskActionee(oUpdateRiskAction) == CEnumerator.ReturnCode.GeneralError)
                    {
                        bRtnCode = false;
                    }
                    else
                    {
                        is_RiskActionee = true;
                    }
                }
                // Notify users are handled after actionees, whatever the actionee outcome was.
                if (oUpdateRiskAction.riskNotify != null && oUpdateRiskAction.riskNotify.Count > 0)
                {

                    if (ManageRiskNotify(oUpdateRiskAction) == CEnumerator.ReturnCode.GeneralError)
                    {
                        bRtnCode = false;
                    }
                    else
                    {
                        is_RiskNotify = true;
                    }
                }



                // The audit entries are written once the main update has succeeded, whatever the
                // sub-updates returned.
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.LogOperation(oUpdateRiskAction.liLogDetails);


                // Mail is considered only when at least one sub-update had entries and succeeded.
                if (is_RiskActionee || is_RiskNotify)
                {
                    oMailRequest = new MailRequest();
                    oMailRequest.mailList = new List<MailList>();
                    // PROCESS_ID numbers the mail lists 1, 2, 3 in the order they are added. If no
                    // entry has OPERATION_ID 18 but some have 17, the owner list gets 1.
                    int iProcessId = 1;

                    // The filters below read the request lists directly, not the success flags.
                    // Once either flag is set, every group with matching entries gets a mail list.
                    lstriskActionee = oUpdateRiskAction.riskActionee?.Where(x => x.OPERATION_ID == 18).ToList();
                    if (lstriskActionee != null && lstriskActionee.Count > 0)
                    {
                        // Actionee entries with OPERATION_ID 18 form the team mail
                        // (EXTERNALRISKACTIONTEAMMAIL) for this risk action id.
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value },
                            OPERATION_ID = (int)CEnumerator.Mail.MailOperation.RISKACTION,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.MailSubOperation.EXTERNALRISKACTIONTEAMMAIL,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.Normal,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ExtContentType.HTML
                        };
                        iProcessId++;

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        // One To recipient per matching actionee. A null ACTIONEE throws and lands
                        // in the catch after the database changes are already made.
                        oMailList.mailInternalUsers.AddRange(lstriskActionee.Select(x => new MailInternalUser()
                        {
                            USER_ID = x.ACTIONEE.Value,
                            MAIL_MODE = (int)CEnumerator.Mail.RecipientMode.To

                        }));
                        needMailObject = true;
                        oMailRequest.mailList.Add(oMailList);
                    }


                    lstriskActioneeOwner = oUpdateRiskAction.riskActionee?.Where(x => x.OPERATION_ID == 17).ToList();
                    if (lstriskActioneeOwner != null && lstriskActioneeOwner.Count > 0)
                    {
                        // Actionee entries with OPERATION_ID 17 form a separate list with
                        // sub-operation EXTERNALRISKACTIONMAIL.
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value },
                            OPERATION_ID = (int)CEnumerator.Mail.MailOperation.RISKACTION,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.MailSubOperation.EXTERNALRISKACTIONMAIL,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.Normal,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ExtContentType.HTML
                        };
                        iProcessId++;

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMailList.mailInternalUsers.AddRange(lstriskActioneeOwner.Select(x => new MailInternalUser()
                        {
                            USER_ID = x.ACTIONEE.Value,
                            MAIL_MODE = (int)CEnumerator.Mail.RecipientMode.To

                        }));
                        needMailObject = true;
                        oMailRequest.mailList.Add(oMailList);
                    }



                    lstriskNotify = oUpdateRiskAction.riskNotify?.Where(x => x.OPERATION_ID == 19).ToList();
                    if (lstriskNotify != null && lstriskNotify.Count > 0)
                    {

                        // Notify entries with OPERATION_ID 19 become the notify mail list,
                        // addressed to NOTIFY_USER_ID.
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value },
                            OPERATION_ID = (int)CEnumerator.Mail.MailOperation.RISKACTION,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.MailSubOperation.EXTERNALRISKACTIONNOTITYMAIL,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.Normal,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ExtContentType.HTML
                        };
                        iProcessId++;

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMailList.mailInternalUsers.AddRange(lstriskNotify.Select(x => new MailInternalUser
                        {
                            USER_ID = x.NOTIFY_USER_ID.Value,
                            MAIL_MODE = (int)CEnumerator.Mail.RecipientMode.To

                        }));
                        needMailObject = true;
                        oMailRequest.mailList.Add(oMailList);
                    }

                    if (needMailObject)
                    {
                        oDsMailDetails = new DataSet();
                        CMail oMail = new CMail(ref moBaton);
                        // FrameMailStructure fills oDsMailDetails. Sending starts only when it
                        // returns Success; otherwise no mail is sent and the return code is not
                        // affected.
                        if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                        {
                            CUtility oUtility1 = new CUtility(ref moBaton);
                            // The background sender is built on the baton returned by CopyBaton,
                            // not on moBaton.
                            CBaton mailbaton = oUtility1.CopyBaton(this.moBaton);
                            oMailThread = new CMail(ref mailbaton);
                            // The task is started and not awaited. The method can return before
                            // the mail is sent, and send errors never reach eReturnCode.
                            Task processTask = Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SendMail, ref oDsMailDetails, true, true);
                            });
                        }
                    }
                }





                // Reaching here means the main update was executed. A failed actionee or notify
                // update gives PartialSuccess instead of Success.
                if (!bRtnCode)
                {
                    /*
                        * in case of Update 
                        * when we try to update record and fails to complete successfully 
                        * we need to send this 
                        * when record is updated then send 
                        */

                    eReturnCode = CEnumerator.ReturnCode.PartialSuccess;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {

                // The exception text becomes the argument of UNKNOWN_ERROR. eReturnCode is still
                // GeneralError, because every statement that can throw runs before it is
                // reassigned.
                mliArguments = new List<string>();
                mliArguments.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT,
                                (int)CEnumerator.PresentationMessageIds.UNKNOWN_ERROR, mliArguments)
                                );


            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;

                // The lambda captures oMailThread and oDsMailDetails by variable, and they are not
                // cleared here. Nulling them would race with the running mail task.
                oDBManager = null;
                oParameter = null;
                mliArguments = null;
                oTools = null;
                m_liMSWhereParameters = null;
                m_liSQL = null;
                oMailRequest = null;
                oMailList = null;
                lstriskActionee = null;
                lstriskActioneeOwner = null;
                lstriskNotify = null;
            }
            // Also the exit for the catch path, returning the GeneralError default.
            return eReturnCode;
        }
        #endregion
    }
}
