/*
 * Writes history entries to TSHT_TIME_LOG_OPERATIONS for a time log each time it is saved,
 * submitted, resubmitted, approved or sent back. It also records delegation history when an
 * approver has been replaced by a scheduled reassigned user. LogOperation works out the
 * operation's sequence number from earlier history and reads the log's order ID and the workflow
 * mode. It then builds one or more insert statements, whose SENT_TO value depends on the
 * operation; for submit and resubmit it looks up approvers for the order and calls
 * IsScheduleReassignAvailable once per approver to swap in a reassigned user. All inserts go to
 * ExecuteSQL in one call, and delegation history is written only after that call succeeds. Both
 * methods report failures by adding messages to moBaton.Messages and returning nFail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using DelegationHistory = Wrench_DataContract.Delegation.DelegationHistory;

/// -----------------------------------------------------------------------------
/// Project    : PelvaNix.dll
/// Class      : CTimeSheet
/// -----------------------------------------------------------------------------
/// <summary>
///    A part of Library(PelvaNix.dll) for processing Timesheet data. 
///    Implements Save, Approve, Send Back and Submit on TimeSheet.
/// </summary>
/// -----------------------------------------------------------------------------
namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region TimeSheet processing
        /// <summary>
        /// Add/update the Timesheet history, based on the save, submit/resubmit, approve or send back operation.
        /// </summary>
        /// <param name="eOperation">Timesheet operation Save, submit/resubmit, approve, send back</param>
        /// <param name="iObject_ID">To identify timelog record</param>        
        /// <param name="sDescription">Remarks about the operation</param>
        /// <returns>return success or failure.</returns>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.TimeSheet.Status eOperation, int iObject_ID, string sDescription)
        {
            // Diagnostics are started at the top of the try block and closed in finally, so every
            // exit, including the early returns, logs a termination.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDelegation oDelegation = null;
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.nFail;
            DataSet oInputDataset = null;
            DataSet oOperation = null;
            DataSet oApprover = null;
            DataSet oPrevInfo = null;
            DataSet oSentInfo = null;
            DataRow[] drApprovers = null;
            List<string> lstError = null;
            List<string> lstSQL = null;
            List<string> lstValues = null;
            string sQuery = string.Empty;
            string sSentTo = string.Empty;
            string sUserWithDelegate = string.Empty;
            DataRow oRow = null;
            // -1 marks a value not yet read. For a non-save operation with no history row,
            // iOperationID stays -1, which gives PRE_OPERATION_ID -1 and OPERATION_ID 0.
            int iOperationID = -1;
            int iPreOperationID = -1;
            int iSubmitApproveMode = 0;
            int iOrderId = -1;
            int iOperationInsertID = 0;
            int iDelegationID = -1;
            int iReassignUserID = -1;
            string sDelegationQuery = string.Empty;
            DelegationHistory oDelegationHistory = new DelegationHistory();
            DataTable dtDelegationInfo = new DataTable();
            DataSet dsDelegationInfo = new DataSet();
            DataRow oDRow = null;

            // Holds one row per approver replaced by a scheduled reassigned user. Rows are
            // collected during the submit loop and turned into delegation history only after the
            // log inserts succeed, so no history is written for log entries that failed to save.
            dtDelegationInfo.TableName = "DELEGATION_INFO";
            oTools.AddInputDataColumn(ref dtDelegationInfo, "DELEGATED_USER_ID", CEnumerator.DBManager.DataTypes.eInteger);
            oTools.AddInputDataColumn(ref dtDelegationInfo, "DELEGATION_ID", CEnumerator.DBManager.DataTypes.eInteger);
            oTools.AddInputDataColumn(ref dtDelegationInfo, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInteger);
            oTools.AddInputDataColumn(ref dtDelegationInfo, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
            dsDelegationInfo.Tables.Add(dtDelegationInfo);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialization);

                // IDs below 1 are rejected by throwing. The catch block below turns this into a UI
                // error message built from the exception text, and the method returns nFail.
                if (iObject_ID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1));
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Save always starts a fresh chain, with OPERATION_ID 1 and PRE_OPERATION_ID 0,
                // whatever history already exists for the log.
                if (eOperation == CEnumerator.TimeSheet.Status.Save)
                {
                    iPreOperationID = 0;
                    iOperationID = 1;
                }
                else
                {
                    sQuery = string.Empty;
                    lstValues = new List<string>();
                    lstValues.Add(iObject_ID.ToString());
                    // Reads OPERATION_ID from the first row that query 26 returns for this log and
                    // chains from it. If that row holds 3, PRE_OPERATION_ID becomes 3 and the new
                    // OPERATION_ID becomes 4. A value that does not parse gives 0 and 1.
                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 26, lstValues);
                    oOperation = oDBManager.GetData(sQuery, false);
                    if (oOperation != null && oOperation.Tables.Count > 0 && oOperation.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oOperation.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationID);
                    }
                    iPreOperationID = iOperationID;
                    iOperationID = iOperationID + 1;
                }


                //Getting Order ID from TimeLog
                oInputDataset = new DataSet();
                // The order ID comes from the time log row whose TL_ID matches. It selects the
                // approver path below and is also passed to the reassignment lookup.
                CSQLManager.MakeParm(ref oInputDataset, "TL_ID", CEnumerator.DBManager.DataTypes.eInteger, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                oDBManager.GetFieldValue<int>("TSHT_TIME_LOGS", "ORDER_ID", ref iOrderId, oInputDataset);

                //Getting Submit Approve Setting mode from DB to know approval path
                oDBManager.GetFieldValue<int>("CONFIG_TIMESHEET", "SUBMIT_APPROVE_MODE", ref iSubmitApproveMode, null);

                // Each branch below adds insert statements to this list. Nothing is written to the
                // database until all of them are built.
                lstSQL = new List<string>();
                if (eOperation == CEnumerator.TimeSheet.Status.Save)
                {
                    // For Save, SENT_BY and SENT_TO are both the login user, so the entry stays
                    // with its author.
                    iOperationInsertID = GetNextID(CEnumerator.TimeSheet.Identifiers.OPERATION_LOG, 1);
                    oInputDataset = new DataSet();
                    CSQLManager.MakeParm(ref oInputDataset, "ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationInsertID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.eInteger, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "TL_ID", CEnumerator.DBManager.DataTypes.eInteger, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "PRE_OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iPreOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "SENT_BY", CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "SENT_TO", CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "REMARKS", CEnumerator.DBManager.DataTypes.eString, sDescription, CEnumerator.DBManager.DBOperators.eEquals);
                    // SENT_ON is the current date at second accuracy from CTools, passed as a
                    // string parameter like the other values.
                    CSQLManager.MakeParm(ref oInputDataset, "SENT_ON", CEnumerator.DBManager.DataTypes.eDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.eString, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.eEquals);
                    lstSQL.Add(CSQLManager.GetSQL("TSHT_TIME_LOG_OPERATIONS", oInputDataset));
                }
                else if (eOperation == CEnumerator.TimeSheet.Status.Submit ||
                    eOperation == CEnumerator.TimeSheet.Status.ReSubmit)
                {
                    //if resubmitted *login user is the sent to user.* ,Else get sent to the applicant.
                    oInputDataset = new DataSet();
                    // A resubmit keys the approver lookup on the login user. A first submit keys
                    // it on the owner of the time log, read from its login_name column. In the
                    // automatic modes, this same name also becomes the fallback approver.
                    if (eOperation == CEnumerator.TimeSheet.Status.ReSubmit)
                    {
                        sSentTo = moBaton.msLoginName;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oInputDataset, "TL_ID", CEnumerator.DBManager.DataTypes.eInteger, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        oDBManager.GetFieldValue<string>("TSHT_TIME_LOGS", "login_name", ref sSentTo, oInputDataset);
                    }

                    //Build the Query to get the Next Approver on the Assigned Path
                    sQuery = string.Empty;
                    lstValues = new List<string>();
                    lstValues.Add(sSentTo);
                    lstValues.Add(iOrderId.ToString());
                    // Query 5 receives the name and the order ID. Its result is trimmed to
                    // APPROVER and ORDER_ID, the only two columns the selection below reads.
                    sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 5, lstValues), "APPROVER,ORDER_ID");
                    oApprover = oDBManager.GetData(sQuery, false);

                    // When no approver is found, the two automatic workflow modes let the submit
                    // go on with a synthetic approver row. In any other mode, message 23 is raised
                    // and nothing is written.
                    if (oApprover == null || oApprover.Tables.Count < 1 || oApprover.Tables[0].Rows.Count < 1)
                    {
                        //Do not move beyond submit. Keep data in submit state for manual approval.
                        if (iSubmitApproveMode == (int)CEnumerator.TimeSheet.Timesheet_Workflow_Mode.eApproveOnSubmitAutomatically ||
                            iSubmitApproveMode == (int)CEnumerator.TimeSheet.Timesheet_Workflow_Mode.eImmediateApprovalAfterOnlySubmit)
                        {
                            //Add a dummy row into oApprover and go to approve state in one shot.
                            if (oApprover == null)
                            {
                                // The dataset and table are created when the query returned none,
                                // so that NewRow below has the two columns to fill.
                                oApprover = new DataSet();
                            }
                            if (oApprover.Tables.Count < 1)
                            {
                                oApprover.Tables.Add();
                                oApprover.Tables[0].Columns.Add("APPROVER", typeof(string));
                                oApprover.Tables[0].Columns.Add("ORDER_ID", typeof(int));
                            }
                            // The dummy row names sSentTo as approver and carries iOrderId as its
                            // ORDER_ID. The selection below therefore matches it both when
                            // iOrderId is positive (equality filter) and when it is not (the <= 0
                            // filter).
                            oRow = oApprover.Tables[0].NewRow();
                            oRow["APPROVER"] = sSentTo;
                            oRow["ORDER_ID"] = iOrderId.ToString();
                            oApprover.Tables[0].Rows.Add(oRow);
                            // The remark is appended directly to the description, so it is stored
                            // in every log row built after this point.
                            sDescription = sDescription + "Submission based control setting 'Automatic approval on submission'.";
                        }
                        else
                        {
                            // Returning inside try still runs finally, so diagnostics close
                            // normally; eReturn is still nFail here.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, null, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                            return eReturn;
                        }
                    }

                    // Approvers bound to this order are used first. If none match, or the log has
                    // no positive order ID, rows with a null or non-positive ORDER_ID serve as the
                    // general path. For order 7 the filter ORDER_ID = 7 is tried first; for order
                    // 0 only the general filter is used.
                    if (iOrderId > 0)
                    {
                        drApprovers = oApprover.Tables[0].Select("ORDER_ID = " + iOrderId.ToString());
                        if (drApprovers.Length == 0)
                        {
                            drApprovers = oApprover.Tables[0].Select("ORDER_ID IS NULL OR ORDER_ID <= 0");
                        }
                    }
                    else
                    {
                        drApprovers = oApprover.Tables[0].Select("ORDER_ID IS NULL OR ORDER_ID <= 0");
                    }

                    // Both filters can return nothing when the query returned only rows for other
                    // orders. That case is handled like having no approver.
                    if (drApprovers == null || drApprovers.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, null, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                        return eReturn;
                    }

                    // One log row is built per selected approver. Each row gets its own ID from
                    // GetNextID, but all share the same OPERATION_ID and PRE_OPERATION_ID, so two
                    // approvers on operation 4 give two rows both numbered 4.
                    for (int row = 0; row < drApprovers.Length; row++)
                    {
                        sUserWithDelegate = drApprovers[row]["APPROVER"].ToString(); // get user name from the record and check whether reassigned or not

                        // These are reset before each lookup so that an approver without a
                        // reassignment does not inherit IDs from the previous approver.
                        iDelegationID = -1;
                        iReassignUserID = -1;

                        // sQuery is passed as the reassigned-user output and holds SCHEDULED_USER
                        // when the result is nSuccess. The returned IDs are kept in
                        // DELEGATION_INFO so history can be written after the inserts succeed.
                        if (IsScheduleReassignAvailable(sUserWithDelegate, ref sQuery, ref iDelegationID, ref iReassignUserID, iOrderId, iObject_ID, (int)CEnumerator.ObjectType.eTimeLogs) == CEnumerator.ReturnCode.nSuccess)
                        {
                            //Collecting the Delegation Info
                            oDRow = dsDelegationInfo.Tables["DELEGATION_INFO"].NewRow();
                            oDRow["DELEGATED_USER_ID"] = iReassignUserID;
                            oDRow["DELEGATION_ID"] = iDelegationID;
                            oDRow["OBJECT_ID"] = iObject_ID;
                            oDRow["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.eTimeLogs;

                            dsDelegationInfo.Tables["DELEGATION_INFO"].Rows.Add(oDRow);

                            // AcceptChanges marks the new row as Unchanged. The rows are read back
                            // below by index only, not by row state.
                            dsDelegationInfo.AcceptChanges();

                            // If the scheduled user name is empty, the original approver stays as
                            // SENT_TO, but the delegation row already added is kept.
                            if (sQuery.Length > 0)
                            {
                                sUserWithDelegate = sQuery;
                            }
                        }

                        iOperationInsertID = GetNextID(CEnumerator.TimeSheet.Identifiers.OPERATION_LOG, 1);
                        oInputDataset = new DataSet();
                        CSQLManager.MakeParm(ref oInputDataset, "ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationInsertID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.eInteger, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "TL_ID", CEnumerator.DBManager.DataTypes.eInteger, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "PRE_OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iPreOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "SENT_BY", CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEquals);
                        // SENT_TO is the reassigned user when one was found, and otherwise the
                        // approver from the path.
                        CSQLManager.MakeParm(ref oInputDataset, "SENT_TO", CEnumerator.DBManager.DataTypes.eString, sUserWithDelegate, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "REMARKS", CEnumerator.DBManager.DataTypes.eString, sDescription, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.eString, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref oInputDataset, "SENT_ON", CEnumerator.DBManager.DataTypes.eDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.eEquals);
                        lstSQL.Add(CSQLManager.GetSQL("TSHT_TIME_LOG_OPERATIONS", oInputDataset));

                        //Flush the user with delegation
                        sUserWithDelegate = string.Empty;
                        // Clearing sQuery as well means the length check above sees only a name
                        // set by the next approver's lookup.
                        sQuery = string.Empty;
                    }
                }
                else //apply the common operation for all the operations,where no assigned approval path is needed. Approve and other operation types except save submit goes here.
                {
                    // Approve, SendBack and every status other than Save, Submit and ReSubmit come
                    // here and produce exactly one row. The list is created again, so it holds
                    // only this statement.
                    iOperationInsertID = GetNextID(CEnumerator.TimeSheet.Identifiers.OPERATION_LOG, 1);
                    oInputDataset = new DataSet();
                    lstSQL = new List<string>();
                    CSQLManager.MakeParm(ref oInputDataset, "ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationInsertID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.eInteger, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "TL_ID", CEnumerator.DBManager.DataTypes.eInteger, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "REMARKS", CEnumerator.DBManager.DataTypes.eString, sDescription, CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.eString, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "SENT_ON", CEnumerator.DBManager.DataTypes.eDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "SENT_BY", CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEquals);
                    CSQLManager.MakeParm(ref oInputDataset, "OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    // Approve chains to the previous operation but sets no SENT_TO. Statuses other
                    // than Approve and SendBack get neither SENT_TO nor PRE_OPERATION_ID.
                    if (eOperation == CEnumerator.TimeSheet.Status.Approve)
                    {
                        CSQLManager.MakeParm(ref oInputDataset, "PRE_OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, iPreOperationID.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                    }
                    else if (eOperation == CEnumerator.TimeSheet.Status.SendBack)
                    {
                        sQuery = string.Empty;
                        lstValues = new List<string>();
                        lstValues.Add(iObject_ID.ToString());
                        lstValues.Add(moBaton.msLoginName.ToString());
                        // Query 24, given the log and the login user, yields a PRE_OPERATION_ID.
                        // If it finds nothing, iPreOperationID keeps the value derived from query
                        // 26 above.
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 24, lstValues);
                        oPrevInfo = oDBManager.GetData(sQuery, false);
                        if (oPrevInfo != null && oPrevInfo.Tables.Count > 0 && oPrevInfo.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oPrevInfo.Tables[0].Rows[0]["PRE_OPERATION_ID"].ToString(), out iPreOperationID);
                        }
                        sQuery = string.Empty;
                        lstValues = new List<string>();
                        lstValues.Add(iObject_ID.ToString());
                        lstValues.Add(iPreOperationID.ToString());
                        // Query 25 fetches the entry with that operation ID. Its SENT_TO and
                        // PRE_OPERATION_ID are copied into the new row.
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 25, lstValues);
                        oSentInfo = oDBManager.GetData(sQuery, false);
                        // If query 25 returns nothing, the row is inserted with neither SENT_TO
                        // nor PRE_OPERATION_ID.
                        if (oSentInfo != null && oSentInfo.Tables.Count > 0 && oSentInfo.Tables[0].Rows.Count > 0)
                        {
                            CSQLManager.MakeParm(ref oInputDataset, "SENT_TO", CEnumerator.DBManager.DataTypes.eString, oSentInfo.Tables[0].Rows[0]["SENT_TO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                            CSQLManager.MakeParm(ref oInputDataset, "PRE_OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger, oSentInfo.Tables[0].Rows[0]["PRE_OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        }
                    }
                    lstSQL.Add(CSQLManager.GetSQL("TSHT_TIME_LOG_OPERATIONS", oInputDataset));
                }

                if (lstSQL.Count > 0)
                {
                    // All statements go to ExecuteSQL in one call. If it fails, message 26 of the
                    // TimeSheet module is raised and no delegation history is written.
                    if (oDBManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.nSuccess)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 26, null, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                        return eReturn;
                    }
                    else
                    {
                        // Delegation history is written once per collected row, and only after the
                        // inserts succeeded. A CDelegation is created on first use.
                        if (dsDelegationInfo != null && dsDelegationInfo.Tables.Count > 0 && dsDelegationInfo.Tables[0].Rows.Count > 0)
                        {
                            if (oDelegation == null)
                            {
                                oDelegation = new CDelegation(ref moBaton);
                            }

                            for (int i = 0; i < dsDelegationInfo.Tables["DELEGATION_INFO"].Rows.Count; i++)
                            {
                                int.TryParse(dsDelegationInfo.Tables["DELEGATION_INFO"].Rows[i]["DELEGATED_USER_ID"].ToString(), out iReassignUserID);
                                int.TryParse(dsDelegationInfo.Tables["DELEGATION_INFO"].Rows[i]["DELEGATION_ID"].ToString(), out iDelegationID);
                                // Each row's OBJECT_ID is the iObject_ID stored when the row was
                                // collected, so assigning it back to the parameter here keeps the
                                // same value.
                                int.TryParse(dsDelegationInfo.Tables["DELEGATION_INFO"].Rows[i]["OBJECT_ID"].ToString(), out iObject_ID);

                                oDelegationHistory = new DelegationHistory
                                {
                                    DELEGATED_USER_ID = iReassignUserID,
                                    DELEGATION_ID = iDelegationID,
                                    OBJECT_ID = iObject_ID,
                                    OBJECT_TYPE = (int)CEnumerator.ObjectType.eTimeLogs,
                                };
                                oDelegation.ManageDelegationHistory(oDelegationHistory);
                            }
                        }
                    }

                    // Success is set once the inserts have run, whether or not any delegation rows
                    // existed.
                    eReturn = CEnumerator.ReturnCode.nSuccess;
                }
                else
                {
                    // An empty statement list reports message 48 and leaves the result at nFail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 48, null, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown for an invalid ID, becomes message 1
                // carrying the exception text. The method then returns nFail instead of
                // rethrowing.
                lstError = new List<string>();
                lstError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lstError, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                eReturn = CEnumerator.ReturnCode.nFail;
            }
            finally
            {
                // This runs on every exit, including the early returns, and closes the diagnosis
                // opened at the start of the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Termination);
                oDiagnostics = null;
                oDBManager = null;
                oInputDataset = null;
                oTools = null;
                lstError = null;
                oApprover = null;
                lstSQL = null;
                oDelegationHistory = null;
                dtDelegationInfo = null;
                dsDelegationInfo = null;
            }

            // The result is nSuccess only when the insert batch ran successfully; every other path
            // leaves nFail.
            return eReturn;
        }

        /// <summary>
        /// Check whether the user will have a reassigned user. Will be used to send to user for Timesheets having path based configuration control settings.
        /// </summary>
        /// <param name="sLoginName">Login name of the applicant</param>
        /// <param name="sReassingedUser">Out parameter, returns reassigned user</param>
        /// <param name="iDelegationID">Out parameter returns Delegation Master ID</param>
        /// <param name="iReassignUserID">Out parameter, returns the associated user ID</param>
        /// <param name="iOrderId">In parameter, Associated time log Order ID, if we already have, if not pass 0</param>
        /// <param name="iObjectId">In parameter, Associated Object ID, pass -1 if Object ID is unknown</param>
        /// <param name="iObjectType">In parameter, Associated Object Type</param>
        /// <returns>Return Success or Failure</returns>
        public CEnumerator.ReturnCode IsScheduleReassignAvailable(string sLoginName, ref string sReassingedUser, ref int iDelegationID, ref int iReassignUserID, int iOrderId, int iObjectId, int iObjectType)
        {
            // Uses BizLogic query 38 to look up whether sLoginName has a scheduled reassignment,
            // and returns the first match. The ref values are written only when a row comes back,
            // so callers should reset them first, as LogOperation does.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFunctionReturn = CEnumerator.ReturnCode.nFail;
            List<string> lstError = null;
            List<string> lstValues = null;
            List<string> lstSQL = null;
            string sCurrentdate = string.Empty;
            DataSet oDataSet = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialization);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // The current date at second accuracy is passed to the query together with the
                // approved status value.
                sCurrentdate = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Second, false);
                lstValues = new List<string>();
                lstSQL = new List<string>();
                lstValues.Add(sLoginName);
                lstValues.Add(sCurrentdate);
                lstValues.Add(((int)CEnumerator.Status.eApproved).ToString());
                // The placeholder order is fixed: login name, current date, approved status, order
                // ID, object ID, object type. A non-positive order ID is sent as "-1", so 0 and -5
                // both become -1.
                if (iOrderId > 0)
                {
                    lstValues.Add(iOrderId.ToString());
                }
                else
                {
                    lstValues.Add("-1");
                }
                lstValues.Add(iObjectId.ToString());
                lstValues.Add(iObjectType.ToString());

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 38, lstValues));

                // The single statement runs through the list overload of GetData.
                oDataSet = oDBManager.GetData(lstSQL, false);

                // Only the first row is used. SCHEDULED_USER fills sReassingedUser, and
                // DELEGATION_ID and SCHEDULED_USER_ID are parsed into the IDs, becoming 0 if they
                // do not parse. nSuccess means a row was found, not that the user name is
                // non-empty.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    sReassingedUser = oDataSet.Tables[0].Rows[0]["SCHEDULED_USER"].ToString();
                    int.TryParse(oDataSet.Tables[0].Rows[0]["DELEGATION_ID"].ToString(), out iDelegationID);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["SCHEDULED_USER_ID"].ToString(), out iReassignUserID);
                    eFunctionReturn = CEnumerator.ReturnCode.nSuccess;
                }
            }
            catch (Exception ex)
            {
                // An exception becomes message 1 with the exception text and returns nFail.
                // Callers then get the same return value as for no reassignment, plus a UI error.
                lstError = new List<string>();
                lstError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lstError, 1), "", -1, -1, "", (int)CGlobal.MessageCategory.eUI_Error, null, CEnumerator.MessageType.eBoteErrorHandled, null, CEnumerator.ReturnCode.nFail, null);
                eFunctionReturn = CEnumerator.ReturnCode.nFail;
            }
            finally
            {
                // Closes the diagnosis opened at the start of the try block on every exit, whether
                // a row was found, none was, or an exception was caught.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Termination);
                oDiagnostics = null;
                lstError = null;
                lstSQL = null;
                sCurrentdate = string.Empty;
                oDataSet = null;
                lstValues = null;
            }
            return eFunctionReturn;
        }
        #endregion
    }
}
