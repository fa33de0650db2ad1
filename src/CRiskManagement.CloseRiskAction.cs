/*
 * Closes a risk action for the logged-in user after checking that the action exists, is not
 * already in status 2 and that the user may act on it. ValidateCloseRiskAction reads the action
 * and its actionee rows and collects every failed rule as a message in moBaton.Messages.
 * CloseRiskAction then reloads the action and builds one or two UPDATE statements, depending on
 * whether the user is the risk owner or creator or only an actionee. It runs them through a single
 * ExecuteSQL call, writes an audit entry and starts a background mail send. Both methods report
 * failure only through ReturnCode.ERROR plus baton messages.
 */
using Wrench_DataContract.Utilities;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns SUCCESS only when every rule passes. Rules after the first failure still run, so
        /// the caller sees all applicable messages at once, not just the first.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCloseRiskAction(RiskActionDetail oCloseRiskAction)
        {
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.ERROR;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet dsRiskActionData = null;
            DataRow[] dr = null;
            List<string> oDtoMessageArguements = null;
            List<string> oParams = null;
            List<SQL> oSqls = null;
            int iRiskActionStatus = -1;
            int iRiskActionActionee = -1;
            string strMethod = string.Empty;
            bool blnValidate = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // A missing request or a missing riskAction adds message 2 and returns before any
                // database access.
                if (oCloseRiskAction is null || oCloseRiskAction.riskAction is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 2));
                    return retCode;
                }

                CDBManager oDbManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                // RISK_ACTION_ID is read with .Value, so a null id throws here and ends up in the
                // catch as message 1.
                oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                
                oSqls = new List<SQL>();
                // Both queries share the same one-element parameter list, the action id. The first
                // result table holds the action row and the second holds its actionee rows.
                oSqls.Add(new SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.GetRiskActionData), "RISK_ID,RISK_ACTION_STATUS,RISK_OWNER,RISK_CREATED_BY"),
                    Parameter = oParams
                });
                oSqls.Add(new SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.GetRiskActionActioneeData), "ACTIONEE,RISK_ACTIONEE_STATUS"),
                    Parameter = oParams
                });

                dsRiskActionData = new DataSet();
                dsRiskActionData = oDbManager.GetData(oSqls);

                // Only the action table is checked for rows. An action with no actionees still
                // passes this check and is handled by the actionee lookup below.
                if (dsRiskActionData is null || dsRiskActionData.Tables.Count < 1 || dsRiskActionData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 45));
                    return retCode;
                }

                // A null or non-numeric status parses to 0, which does not match 2.
                int.TryParse(dsRiskActionData.Tables[0].Rows[0]["RISK_ACTION_STATUS"].ToString(), out iRiskActionStatus);

                // Status 2 adds message 55, but validation continues so the ownership rules can
                // add their messages too.
                if (iRiskActionStatus == 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 55));
                    blnValidate = false;
                }

                // The casts need RISK_OWNER and RISK_CREATED_BY to come back as boxed Int32. A
                // DBNull throws and is reported as message 1. The owner and the creator skip the
                // actionee check entirely.
                if (moBaton.iUserId != (int)dsRiskActionData.Tables[0].Rows[0]["RISK_OWNER"] && moBaton.iUserId != (int)dsRiskActionData.Tables[0].Rows[0]["RISK_CREATED_BY"])
                {
                    // For example, user 7 with owner 3 and creator 5 reaches this line. The filter
                    // becomes "ACTIONEE =7" and selects that user's actionee rows from the second
                    // table.
                    dr = dsRiskActionData.Tables[1].Select("ACTIONEE =" + moBaton.iUserId.ToString());
                    if (dr is not null && dr.Length > 0)
                    {
                        // Only the first matching actionee row is read.
                        int.TryParse(dr[0]["RISK_ACTIONEE_STATUS"].ToString(), out iRiskActionActionee);
                        if (iRiskActionActionee == 2)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 57));
                            blnValidate = false;
                        }
                    }
                    else
                    {
                        // A user who is neither owner, creator nor actionee gets message 56 and
                        // fails validation.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 56));
                        blnValidate = false;
                    }                        
                }

                if (blnValidate)
                {
                    retCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 with the exception text, and retCode stays
                // ERROR.
                oDtoMessageArguements = new List<string>();
                oDtoMessageArguements.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 1, oDtoMessageArguements));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDtoMessageArguements = null;
                dsRiskActionData = null;
                dr = null;
                oParams = null;
                oSqls = null; 
            }
            return retCode;
        }

        /// <summary>
        /// Validates, then closes the action and returns SUCCESS once the update statements
        /// succeed. Auditing and mailing happen after that point and do not change the result,
        /// except through an exception message.
        /// </summary>
        public CEnumerator.ReturnCode CloseRiskAction(RiskActionDetail oCloseRiskAction)
        {
            CEnumerator.ReturnCode RetCode = CEnumerator.ReturnCode.ERROR;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            DataSet dsRiskActionData = null;
            DataSet dsPostData = null;
            CTools oUtilityTools = null;
            List<string> oDtoMessageArguements = null;
            List<string> oParams = null;
            List<string> oCompleteSqlBuilder = null;
            List<SQL> oSqls = null;
            int iRiskActionMode = -1;

            string strMethod = string.Empty;
            string strSql = string.Empty;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
            CMail oMail = null;
            CMail oMailThread = null;
            List<LogDetails> oLogDetails = new List<LogDetails>();
            string strRemarks = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                // The mail helper is created before the null check. It is only used after the
                // update succeeds.
                oMail = new CMail(ref moBaton);
                if (oCloseRiskAction is null || oCloseRiskAction.riskAction is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 2));
                    return RetCode;
                }

                // Any non-ERROR result from the validator lets the close proceed. Its messages are
                // already in the baton.
                if (ValidateCloseRiskAction(oCloseRiskAction) == CEnumerator.ReturnCode.ERROR)
                {
                    return RetCode;
                }

                oDbManager = new CDBManager(ref moBaton);
                oUtilityTools = new CTools(ref moBaton);

                oCompleteSqlBuilder = new List<string>();

                oParams = new List<string>();
                oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());

                oSqls = new List<SQL>();
                // The action is read again here, now with RISK_ACTION_NAME for the audit remark
                // and RISK_ACTION_MODE for the actionee branch.
                oSqls.Add(new SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.GetRiskActionData), "RISK_ID,RISK_ACTION_STATUS,RISK_OWNER,RISK_CREATED_BY,RISK_ACTION_NAME,RISK_ACTION_MODE"),
                    Parameter = oParams
                });                

                dsRiskActionData = new DataSet();
                dsRiskActionData = oDbManager.GetData(oSqls);

                if (dsRiskActionData is null || dsRiskActionData.Tables.Count < 1 || dsRiskActionData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 45));
                    return RetCode;
                }

                // The same casts as in the validator. The owner or creator closes the action for
                // everyone in two statements.
                if (moBaton.iUserId == (int)dsRiskActionData.Tables[0].Rows[0]["RISK_OWNER"] || moBaton.iUserId == (int)dsRiskActionData.Tables[0].Rows[0]["RISK_CREATED_BY"])
                {
                    dsPostData = new DataSet();
                    // The first SET clause marks the actionee status closed. It also records the
                    // response as ACTION_TAKEN only when it is non-empty, so an empty response
                    // leaves any stored value untouched.
                    CSQLManager.MakeParm(ref dsPostData, "RISK_ACTIONEE_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ObjectStatus.CLOSED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (!string.IsNullOrEmpty(oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE))
                    {
                        CSQLManager.MakeParm(ref dsPostData, "ACTION_TAKEN", CEnumerator.DBManager.DataTypes.STRING, oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    // The action date is taken at DAY accuracy in the DDMMMYYYY format and passed
                    // as a DATETIME parameter.
                    CSQLManager.MakeParm(ref dsPostData, "ACTION_TAKEN_ON", CEnumerator.DBManager.DataTypes.DATETIME, oUtilityTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DDMMMYYYY), CEnumerator.DBManager.DBOperators.EQUALS);

                    strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPostData);
                    oParams = new List<string>();
                    // UpdateRiskActionData takes the SET clause first and the action id second.
                    oParams.Add(strSql);
                    oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());

                    oCompleteSqlBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.UpdateRiskActionData, oParams));


                    // A fresh dataset is used so the second SET clause does not carry the columns
                    // of the first.
                    dsPostData = new DataSet();
                    CSQLManager.MakeParm(ref dsPostData, "RISK_ACTION_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ObjectStatus.CLOSED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsPostData, "CLOSED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsPostData, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oUtilityTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DDMMMYYYY), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (!string.IsNullOrEmpty(oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE))
                    {
                        CSQLManager.MakeParm(ref dsPostData, "RISK_ACTION_RESPONSE", CEnumerator.DBManager.DataTypes.STRING, oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPostData);
                    oParams = new List<string>();
                    oParams.Add(strSql);
                    oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());

                    // CloseRiskActionGlobally sets the action status closed, records the closing
                    // user and date, and records the response when it is non-empty.
                    oCompleteSqlBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.CloseRiskActionGlobally, oParams));


                }
                else
                {
                    // An actionee who is not owner or creator always updates their own actionee
                    // record first.
                    dsPostData = new DataSet();
                    CSQLManager.MakeParm(ref dsPostData, "RISK_ACTIONEE_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ObjectStatus.CLOSED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (!string.IsNullOrEmpty(oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE))
                    {
                        CSQLManager.MakeParm(ref dsPostData, "ACTION_TAKEN", CEnumerator.DBManager.DataTypes.STRING, oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    CSQLManager.MakeParm(ref dsPostData, "ACTION_TAKEN_ON", CEnumerator.DBManager.DataTypes.DATETIME, oUtilityTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DDMMMYYYY), CEnumerator.DBManager.DBOperators.EQUALS);

                    strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPostData);
                    oParams = new List<string>();
                    oParams.Add(strSql);
                    oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                    // The user id is a third parameter of UpdateActioneeRiskActionData, which is
                    // what ties this update to the caller's actionee row.
                    oParams.Add(moBaton.iUserId.ToString());

                    oCompleteSqlBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.UpdateActioneeRiskActionData, oParams));

                    // A null or non-numeric mode parses to 0, so such an action takes the
                    // global-close path below.
                    int.TryParse(dsRiskActionData.Tables[0].Rows[0]["RISK_ACTION_MODE"].ToString(), out iRiskActionMode);

                    if(iRiskActionMode == 2)
                    {
                        oParams = new List<string>();
                        oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                        oParams.Add(moBaton.iUserId.ToString());
                        // The response is inserted into the template text, so single quotes are
                        // doubled; for example O'Neil becomes O''Neil. A null response stays null
                        // through the ?. operator.
                        oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE?.Replace("'", "''"));
                        oCompleteSqlBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.ChangeRiskResponsecution, oParams));
                    }
                    else
                    {
                        // In any mode other than 2, the actionee's close also closes the action
                        // globally, with the same columns as the owner path.
                        dsPostData = new DataSet();
                        CSQLManager.MakeParm(ref dsPostData, "RISK_ACTION_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ObjectStatus.CLOSED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsPostData, "CLOSED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsPostData, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oUtilityTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DDMMMYYYY), CEnumerator.DBManager.DBOperators.EQUALS);
                        if (!string.IsNullOrEmpty(oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE))
                        {
                            CSQLManager.MakeParm(ref dsPostData, "RISK_ACTION_RESPONSE", CEnumerator.DBManager.DataTypes.STRING, oCloseRiskAction.riskAction.RISK_ACTION_RESPONSE, CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPostData);
                        oParams = new List<string>();
                        oParams.Add(strSql);
                        oParams.Add(oCloseRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());

                        oCompleteSqlBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMS, CSQLManager.SQLActions.CloseRiskActionGlobally, oParams));
                    }
                }

                // All statements built above go to one ExecuteSQL call, either two or three of
                // them. Nothing is audited or mailed unless it returns SUCCESS.
                if(oDbManager.ExecuteSQL(oCompleteSqlBuilder) == CEnumerator.ReturnCode.SUCCESS)
                {
                    // RetCode is set before auditing, so an exception in the audit or mail steps
                    // adds message 1 but still returns SUCCESS.
                    RetCode = CEnumerator.ReturnCode.SUCCESS;

                    // For example, an action named Inspect pump gives "Risk Action has been closed
                    // (Action Name: Inspect pump)".
                    strRemarks = "Risk Action has been closed (Action Name: " + dsRiskActionData.Tables[0].Rows[0]["RISK_ACTION_NAME"].ToString() + ")";
                    // The entry is logged against the parent risk, with RISK_ID converted from its
                    // string form, and the action id as the sub-object.
                    oUtilityTools.AuditChange(oLogDetails, CEnumerator.Objects.Risk, Convert.ToInt32(dsRiskActionData.Tables[0].Rows[0]["RISK_ID"].ToString()), 0, (int)CEnumerator.Utilities.LogArguementType.RiskActionRemark, CEnumerator.Objects.Risk_Action, oCloseRiskAction.riskAction.RISK_ACTION_ID.Value, 1, "", "", "", null, strRemarks);

                    CUtility oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(oLogDetails);

                }


                // Reached when ExecuteSQL did not succeed. The method returns ERROR without
                // auditing or mailing.
                if (RetCode != CEnumerator.ReturnCode.SUCCESS)
                {
                    return RetCode;
                }

                oMailRequest = new MailRequest();
                oMailList = new MailList();
                oMailList.PROCESS_ID = (int)CEnumerator.Process.RiskManagement;

                MailHeader oMailDetails = new MailHeader();
                // The mail request holds a single list whose header targets this one action id
                // with the RISK_ACTION_CLOSED operation and the CLOSE sub-operation.
                oMailDetails.OBJECT_ID = new List<int>() { oCloseRiskAction.riskAction.RISK_ACTION_ID.Value  };
                oMailDetails.OPERATION_ID = (int)CEnumerator.ModuleOperations.RISK_ACTION_CLOSED;
                oMailDetails.SUB_OPERATION_ID = (int)CEnumerator.RiskActionSubOperation.CLOSE;
                oMailDetails.EXT_MAIL_TYPE = (int)CEnumerator.ExtMailType.INTERNAL;
                oMailDetails.CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.URL;
                oMailList.mailHeader = oMailDetails;
                oMailRequest.mailList = new List<MailList>();
                oMailRequest.mailList.Add(oMailList);

                oDsMailDetails = new DataSet();
                // Mail is sent only when FrameMailStructure succeeds and yields at least one row.
                // Otherwise the method still returns SUCCESS with no mail.
                if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SUCCESS && oDsMailDetails is not null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The send runs on a copied baton, so the background task does not share
                    // moBaton with the caller after this method returns.
                    CBaton oDetachedBaton = oUtility.CopyBaton(moBaton);

                    oMailThread = new CMail(ref oDetachedBaton);
                    // The task is started and not awaited. Exceptions thrown inside it are not
                    // caught by this method's catch block.
                    Task.Factory.StartNew(() => {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref oDsMailDetails, true);
                    });
                }


            }
            catch (Exception ex)
            {
                oDtoMessageArguements = new List<string>();
                oDtoMessageArguements.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMS, 1, oDtoMessageArguements));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDbManager = null;
                oDtoMessageArguements = null;
                dsRiskActionData = null;
                dsPostData = null;
                oParams = null;
                oCompleteSqlBuilder = null;
                oSqls = null;
                oMailList = null;
                oMailRequest = null;
                oLogDetails = null;
                oUtilityTools = null;
            }
            return RetCode;

        }
    }
}
