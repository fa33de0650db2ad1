/*
 * Reopens a closed risk action and records the change. ReopenRiskAction null-checks its input and
 * then calls ValidateReopenRiskAction. The validator loads the parent risk by action id and
 * requires that the risk is not closed, the action is closed, and the caller is the risk's owner
 * or creator. ReopenRiskAction then reloads the action row for its name and risk id, builds two
 * update statements that set the action back to Open and clear its taken and closed fields, and
 * runs them in one ExecuteSQL call; only on SuccessCompletedWithTran does it write an audit entry
 * and queue a notification mail on a background task with a copied baton. AuditChangeMangeLog is a
 * separate generic helper that gathers new values from object properties and old values from a
 * stored row into one LogPropertyDetails. Failures are reported by adding messages to the shared
 * moBaton, not by throwing.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using Wrench_DataContract.Mail;
    using Wrench_DataContract.RiskManagement;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    public partial class CRiskManagement
    {
        #region public functions
        #region ReopenRiskAction
        /// <summary>
        /// Decides whether the action in oReopenRiskAction may be reopened. It returns
        /// SuccessWithNoData when allowed and UnhandledError otherwise, and adds a message to
        /// moBaton for each refusal. ReopenRiskAction depends on exactly this distinction, so any
        /// new failure path must leave UnhandledError in place.
        /// </summary>
        public CEnumerator.ReturnCode ValidateReopenRiskAction(RiskActionDetail oReopenRiskAction)
        {
            // Starts as the failure code so every early return and the catch path report
            // UnhandledError; only the end of the try block overwrites it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnhandledError;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            string sCompiledSQL = string.Empty;
            List<string> arrParameters = null;
            CUtility oUtility = new CUtility(ref moBaton);
            string sAUTOMAIL_CATEGORY = string.Empty;
            DataSet dsRisk = null;
            List<string> strResult = null;
            // These stay -1 only if the row read is skipped. int.TryParse sets its out value to 0
            // when the column text does not parse, so a DBNull owner or creator becomes 0.
            int i_riskStatus = -1;
            int i_riskActionStatus = -1;
            int i_riskOwner = -1;
            int i_riskCreator = -1;
            try
            {
                #region function login
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Initializing Database Manager class with the Authentication Baton
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                #region Validate Input Object
                // A null request is rejected with message 2 before anything touches the database.
                if (oReopenRiskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.RiskManagement, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                #endregion
                #region Validate RISK exist in Database
                strResult = new List<string>();
                // RISK_ACTION_ID is a nullable whose Value throws when it holds no value; that
                // exception lands in the catch below and still yields UnhandledError.
                strResult.Add(oReopenRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                dsRisk = new DataSet();
                // Looks up the parent risk through the action id, keeping only the
                // RISK_SELECTION_FIELDS columns; the status, owner and creator read below come
                // from this row.
                dsRisk = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_SQLS.GET_RISK_DETAIL_BY_RISK_ACTION_ID, strResult), CEnumerator.RISK_MANAGEMENT_SQLS.FIELD_LIST.RISK_SELECTION_FIELDS));
                if (dsRisk == null || dsRisk.Tables.Count < 1 || dsRisk.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 45), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                #endregion

                #region Validate Risk status
                if (dsRisk != null && dsRisk.Tables.Count > 0 && dsRisk.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read, so any further rows returned by the query are
                    // ignored.
                    int.TryParse(dsRisk.Tables[0].Rows[0]["RISK_STATUS"].ToString(), out i_riskStatus);
                    int.TryParse(dsRisk.Tables[0].Rows[0]["RISK_ACTION_STATUS"].ToString(), out i_riskActionStatus);
                    int.TryParse(dsRisk.Tables[0].Rows[0]["RISK_OWNER"].ToString(), out i_riskOwner);
                    int.TryParse(dsRisk.Tables[0].Rows[0]["RISK_CREATED_BY"].ToString(), out i_riskCreator);
                }

                // First rule: an action cannot be reopened while its parent risk is Closed
                // (message 65).
                if (i_riskStatus == Convert.ToInt32(CEnumerator.RiskStatus.Closed))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 65), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                // Second rule: only an action whose status is exactly Closed can be reopened; Open
                // or any other status is refused with message 66.
                if (i_riskActionStatus != Convert.ToInt32(CEnumerator.RiskActionStatus.Closed))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 66), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                // Third rule: the current user id must equal the risk owner or the risk creator.
                // Example: user 12 with owner 12 and creator 30 passes, while user 5 against the
                // same row is refused with message 67.
                if ((moBaton.iUserId != i_riskOwner) && (moBaton.iUserId != i_riskCreator))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 67), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                #endregion
                // All three rules passed; SuccessWithNoData is the only non-failure result this
                // method returns.
                eReturnCode = CEnumerator.ReturnCode.SuccessWithNoData;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column in the risk row, becomes the
                // unhandled-exception message carrying its text, while eReturnCode stays
                // UnhandledError.
                arrParameters = new List<string>();
                arrParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_MESSAGE.MSG_UNHANDLED_EXCEPTION, arrParameters), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so the exit
                // diagnosis always pairs with the entry one.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oDBManager = null;
                arrParameters = null;
                strResult = null;
                dsRisk = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Reopens the risk action after validation by updating two tables, auditing and mailing.
        /// It returns SuccessCompletedWithTran when the updates ran, otherwise UnhandledError with
        /// messages in moBaton. The mail step runs after success is set, so nothing in it can undo
        /// the reopened state.
        /// </summary>
        public CEnumerator.ReturnCode ReopenRiskAction(RiskActionDetail oReopenRiskAction)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnhandledError;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataSet dsActionUpdate = null;
            DataSet dsActionMaster = null;
            CTools oTools = null;
            List<string> arrParameters = null;
            List<string> arrStr = null;
            List<string> arrSQLs = null;
            List<SQL> arrSQL = null;
            string compiledSQL = string.Empty;
            string sACTION_NAME = string.Empty;
            string strUpdateStatement = string.Empty;
            string riskName = string.Empty;
            MailList oMaillist = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
            CMail oMailThread = null;

            List<LogDetails> oLogDetails = new List<LogDetails>();
            string strOldMessage = string.Empty;
            int ri = -1;
            try
            {
                #region Entry
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Validate Input Object
                // Repeats the validator's null check; either way a null request ends with
                // UnhandledError and message 2.
                if (oReopenRiskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.RiskManagement, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                #endregion
                // The validator has already added its messages to moBaton, so this path just
                // returns; any result other than UnhandledError lets the reopen continue.
                if (ValidateReopenRiskAction(oReopenRiskAction) == CEnumerator.ReturnCode.UnhandledError)
                {
                    return eReturnCode;
                }
                #region Query to validate Risk Action ID already exist in the DB
                CDBManager oDBManager = new CDBManager(ref moBaton);
                arrStr = new List<string>();
                // The action id is both substituted into the SQL text and passed as the parameter
                // list of the SQL object.
                arrStr.Add(oReopenRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                compiledSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_SQLS.GET_RISK_ACTION_DETAIL_BY_ACTION_ID, arrStr), CEnumerator.RISK_ACTION_SQLS.FIELD_LIST.RISK_ACTION_SELECTION_FIELDS);
                arrSQL = new List<SQL>();
                arrSQL.Add(new SQL
                {
                    Query = compiledSQL,
                    Parameter = arrStr
                });
                dsActionMaster = new DataSet();
                // Reloads the action row itself; an empty result gives the same message 45 that
                // validation uses for a missing risk.
                dsActionMaster = oDBManager.GetData(arrSQL, false);
                if (dsActionMaster == null || dsActionMaster.Tables.Count < 1 || dsActionMaster.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 45), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                    return eReturnCode;
                }
                // The action name is kept only for the audit message text.
                sACTION_NAME = dsActionMaster.Tables[0].Rows[0]["RISK_ACTION_NAME"].ToString();
                // RISK_ID links the audit entry to the parent risk; a null or non-numeric value
                // throws here and ends in the catch block before any update runs.
                ri = System.Convert.ToInt32(dsActionMaster.Tables[0].Rows[0]["RISK_ID"].ToString());
                #endregion
                #region Build Update Risk_management
                arrSQLs = new List<string>();
                oTools = new CTools(ref moBaton);
                dsActionUpdate = new DataSet();
                // First statement: sets the actionee status to Open and nulls ACTION_TAKEN and
                // ACTION_TAKEN_ON, so the action reads as untaken again. The status is sent as the
                // text of the enum's integer value.
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.RISK_ACTIONEE_STATUS, CEnumerator.DBManager.DataTypes.Text, ((int)CEnumerator.RiskActionStatus.Open).ToString(), CEnumerator.DBManager.DBOperators.SetEqualsTo);
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.ACTION_TAKEN, CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.SetEqualsTo);
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.ACTION_TAKEN_ON, CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.SetEqualsTo);
                // GetSetStatement turns the parameter rows into a SET clause, with the client time
                // zone passed in for the DateTime field.
                strUpdateStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsActionUpdate);
                arrParameters = new List<string>();
                arrParameters.Add(strUpdateStatement);
                arrParameters.Add(oReopenRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                // The SET clause and the action id are the parameters of
                // UPDATE_OPEN_RISK_ACTION_DETAIL; nothing runs until both statements are
                // collected.
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_SQLS.UPDATE_OPEN_RISK_ACTION_DETAIL, arrParameters));
                #endregion
                #region Build Update Risk_management_action
                oTools = new CTools(ref moBaton);
                dsActionUpdate = new DataSet();
                // A new DataSet starts the second statement's parameters: the action status goes
                // back to Open and CLOSED_BY and CLOSED_ON are nulled.
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.RISK_ACTION_STATUS, CEnumerator.DBManager.DataTypes.Text, ((int)CEnumerator.RiskActionStatus.Open).ToString(), CEnumerator.DBManager.DBOperators.SetEqualsTo);
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.CLOSED_BY, CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.SetEqualsTo);
                CSQLManager.MakeParm(ref dsActionUpdate, CEnumerator.RISK_ACTION_SQLS.UPDATE_FIELD_LIST.CLOSED_ON, CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.SetEqualsTo);
                strUpdateStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsActionUpdate);
                arrParameters = new List<string>();
                arrParameters.Add(strUpdateStatement);
                arrParameters.Add(oReopenRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                // Both statements now sit in arrSQLs in this order and are handed to a single
                // ExecuteSQL call.
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_SQLS.UPDATE_OPEN_RISK_ACTION, arrParameters));
                #endregion

                CDBManager _oDBManager = new CDBManager(ref moBaton);
                // Only SuccessCompletedWithTran counts as success; any other code skips the audit
                // and returns UnhandledError at the check below.
                if (_oDBManager.ExecuteSQL(arrSQLs) == CEnumerator.ReturnCode.SuccessCompletedWithTran)
                {
                    #region Atuit Log Operation
                    // The same text is passed twice to AuditChange, in both message positions.
                    strOldMessage = "Risk Action Item has been reopened (Action Name: " + sACTION_NAME + ")";
                    // Logs against the parent risk ri and the action id; oLogDetails is handed to
                    // AuditChange and then to LogOperation.
                    oTools.AuditChange(oLogDetails, CEnumerator.Objects.Risk, ri, 0, (int)CEnumerator.Risk_Action_Log_Operations.update, CEnumerator.Objects.RiskAction, oReopenRiskAction.riskAction.RISK_ACTION_ID.Value, (int)CEnumerator.CRUD_Operations.Update, strOldMessage, "", "", null, strOldMessage, false);
                    CUtility oLogUtility = new CUtility(ref moBaton);
                    oLogUtility.LogOperation(oLogDetails);
                    #endregion
                    eReturnCode = CEnumerator.ReturnCode.SuccessCompletedWithTran;
                }
                // Reached with UnhandledError only after a failed ExecuteSQL, so no mail is sent.
                if (eReturnCode != CEnumerator.ReturnCode.SuccessCompletedWithTran)
                {
                    return eReturnCode;
                }
                #region Send Mail
                oMailRequest = new MailRequest();
                oMaillist = new MailList();
                // One bulk send-and-log request for the single reopened action, tagged as a
                // risk-action mail of the reopened kind with a status trigger.
                oMaillist.PROCESS_ID = (int)Wrench_Shared.CEnumerator.MailOperations.MailBulkSendAndLog;
                oMaillist.mailHeader = new MailHeader
                {
                    OBJECT_ID = new List<int> { oReopenRiskAction.riskAction.RISK_ACTION_ID.Value },
                    OPERATION_ID = Convert.ToInt32(CEnumerator.Mail.Operations.RiskActionMail),
                    SUB_OPERATION_ID = Convert.ToInt32(CEnumerator.Mail.RiskActionMailSubOperations.RiskActionReopened),
                    EXT_MAIL_TYPE = (int)CEnumerator.MailTrigger.Status,
                    CONTENT_TYPE = (int)CEnumerator.MailContentAddIn.RiskActionPane
                };
                oMailRequest.mailList = new List<MailList>();
                oMailRequest.mailList.Add(oMaillist);
                oDsMailDetails = new DataSet();
                CMail oMailFramer = new CMail(ref moBaton);
                // FrameMailStructure fills oDsMailDetails. Mail goes out only when it reports
                // SuccessWithData and the first table has rows; otherwise the method still returns
                // success.
                if (oMailFramer.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SuccessWithData)
                {
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        CUtility oCopyUtility = new CUtility(ref moBaton);
                        // The background task gets its own copy of the baton, so it does not share
                        // moBaton with this call, which goes on using it after returning.
                        CBaton oThreadingBaton = oCopyUtility.CopyBaton(moBaton);
                        oMailThread = new CMail(ref oThreadingBaton);
                        // Fire and forget: the task is not awaited, so the method returns before
                        // mail is sent, and exceptions thrown inside it never reach this catch
                        // block.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.RiskActionMail, ref oDsMailDetails, true, true);
                        });
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Once the updates ran, an exception in the audit step still returns
                // UnhandledError, while one in the mail step leaves SuccessCompletedWithTran; both
                // add this message.
                arrParameters = new List<string>();
                arrParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, CEnumerator.RISK_MANAGEMENT_MESSAGE.MSG_UNHANDLED_EXCEPTION, arrParameters), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
            }
            finally
            {
                #region Exit
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                dsActionUpdate = null;
                arrParameters = null;
                oTools = null;
                #endregion
            }
            return eReturnCode;
        }
        #endregion
        /// <summary>
        /// Builds one LogPropertyDetails for the listed properties of the objects in objDetails,
        /// joining values with commas. For Add and Update it gathers the objects' current values
        /// into NEW_VALUE, and for Update and Delete it gathers the matching columns of the first
        /// stored row into OLD_VALUE. Results reach the caller only through the object passed in;
        /// when null is passed, the instance created below is local and the result is lost.
        /// </summary>
        public void AuditChangeMangeLog<T>(List<T> objDetails, List<string> liPropertyName, LogPropertyDetails olstlogpropertyDetails
              , CEnumerator.Masters.Operations eActivity, int eSubActivityID, string sTableName, string sFilterCondition,string sCustomizedPropertyName = "")
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet arrOldDs = new DataSet();
            List<string> arrParameters;
            string propertyName = string.Empty;
            string strExistingValue = null;
            string strNewValue = null;
            int iProperty = -1;
            int iAction = -1;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (olstlogpropertyDetails == null)
                {
                    olstlogpropertyDetails = new LogPropertyDetails();
                }
                // Old values are loaded only when a table name is given. The filter length is
                // checked only after that, so a null filter is tolerated only when the table name
                // is empty.
                if (sTableName != null && sTableName.Length > 0 && sFilterCondition.Length > 0)
                {
                    arrParameters = new List<string>();
                    arrParameters.Add(sTableName);
                    arrParameters.Add(sFilterCondition);
                    arrOldDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CEnumerator.MASTER_SQLS.GET_TABLE_DETAIL, arrParameters), false);
                }
                // T's properties are read once, and each is matched against liPropertyName by
                // exact, case-sensitive name.
                PropertyInfo[] myPropertyInfo = typeof(T).GetProperties();
                foreach (T obj in objDetails)
                {
                    foreach (PropertyInfo pInfo in myPropertyInfo)
                    {
                        if (liPropertyName.Contains(pInfo.Name))
                        {
                            if (eActivity == CEnumerator.Masters.Operations.Add || eActivity == CEnumerator.Masters.Operations.Update)
                            {
                                propertyName = pInfo.Name;
                                // The value comes from the object's runtime type; a null value
                                // adds nothing to NEW_VALUE.
                                Object oNewProperty = obj.GetType().GetProperty(pInfo.Name).GetValue(obj, null);
                                if (oNewProperty != null)
                                {
                                    // Starts from the NEW_VALUE written by the previous match.
                                    // Example: with NEW_VALUE empty, properties A=5 then B=7 give
                                    // "5", then "5,7".
                                    strNewValue = Convert.ToString(olstlogpropertyDetails.NEW_VALUE);
                                    if (string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = oNewProperty.ToString();
                                    }
                                    else
                                    {
                                        strNewValue = strNewValue + "," + oNewProperty.ToString();
                                    }
                                }
                            }
                            if (arrOldDs != null && arrOldDs.Tables.Count > 0 && arrOldDs.Tables[0].Rows.Count > 0)
                            {
                                if (eActivity == CEnumerator.Masters.Operations.Update || eActivity == CEnumerator.Masters.Operations.Delete)
                                {
                                    // Old values come only from row 0 and only for names that are
                                    // columns of that table; DBNull columns are skipped, so no
                                    // empty slot enters the list.
                                    strExistingValue = Convert.ToString(olstlogpropertyDetails.OLD_VALUE);
                                    // This loop walks every name in liPropertyName, not only the
                                    // current property, and appends to OLD_VALUE as left by
                                    // earlier matches.
                                    for (int i = 0; i < liPropertyName.Count; i++)
                                    {
                                        if (arrOldDs.Tables[0].Columns.Contains(liPropertyName[i]))
                                        {
                                            propertyName = liPropertyName[i];
                                            if (string.IsNullOrEmpty(strExistingValue))
                                            {
                                                if (arrOldDs.Tables[0].Rows[0][propertyName] != DBNull.Value)
                                                {
                                                    strExistingValue = arrOldDs.Tables[0].Rows[0][propertyName].ToString();
                                                }
                                            }
                                            else
                                            {
                                                if (arrOldDs.Tables[0].Rows[0][propertyName] != DBNull.Value)
                                                {
                                                    strExistingValue = strExistingValue + "," + arrOldDs.Tables[0].Rows[0][propertyName].ToString();
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            // A customised name replaces whatever property or column name was seen
                            // last as FIELD_NAME.
                            if (!string.IsNullOrEmpty(sCustomizedPropertyName))
                            {
                                propertyName = sCustomizedPropertyName;
                            }
                            // A sub-activity id other than -1 takes precedence over the activity's
                            // enum value as ACTION_ID.
                            if (eSubActivityID != -1)
                            {
                                iAction = eSubActivityID;
                            }
                            else
                            {
                                iAction = Convert.ToInt32(eActivity);
                            }
                            olstlogpropertyDetails.ACTION_ID = iAction;
                            olstlogpropertyDetails.FIELD_NAME = propertyName;
                            // Empty results never overwrite values already held in the details
                            // object.
                            if (!string.IsNullOrEmpty(strNewValue))
                            {
                                olstlogpropertyDetails.NEW_VALUE = strNewValue;
                            }
                            if (!string.IsNullOrEmpty(strExistingValue))
                            {
                                olstlogpropertyDetails.OLD_VALUE = strExistingValue;
                            }
                            // iProperty is never changed here, so PROPERT_ID is always written as
                            // -1.
                            olstlogpropertyDetails.PROPERT_ID = iProperty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported under the Masters module and the method returns without
                // rethrowing; fields already written to the details object stay set.
                List<string> arrParameter = new List<string>();
                arrParameter.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, (int)CEnumerator.ExternalRiskMessage.MSG_UNHANDLED_EXCEPTION, arrParameter), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.UnhandledError, null);
                return;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                arrParameters = null;
            }
        }
        #endregion
    }
}
