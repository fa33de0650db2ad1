/*
 * Closes a checklist trigger: it reads the trigger's status and owning object, runs a chain of
 * database checks, then writes the closed status and clears the reminder state. Each failed check
 * adds a message to moBaton.Messages and returns early with GenericFault. An already closed
 * checklist is the exception: it returns Failure with no message. When the workflow says the
 * checklist must be completed and validation is not skipped, stage rules and stage ids from
 * filterCriteria can move the exception-count check to another trigger id. Any exception becomes a
 * module message and leaves the GenericFault result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Checklist = Wrench_DataContract.Checklist;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CChecklist
    {
        #region CloseChecklist
        /// <summary>
        /// Returns Success only after both update statements run. bSkipValidation bypasses only the
        /// pending-exception check, not the attendance, revision or last-editor lookups.
        /// filterCriteria is read only for WTSDT.STAGE_ID entries.
        /// </summary>
        public CEnumerator.ReturnCode CloseChecklist(Checklist.ChecklistClosureDetail oCloseCheckList, bool bSkipValidation = false, List<Wrench_DataContract.Utilities.FilterCriteria> filterCriteria = null)
        {
            // Starts as GenericFault so every early return and the catch block report failure
            // without setting a code.
            CEnumerator.ReturnCode nRtnCode = CEnumerator.ReturnCode.GenericFault;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            DataSet oDataSet = null;
            CTools oTools = null;
            string sSql = string.Empty;
            List<string> oParameters = null;
            DataSet oSQLParams = null;
            List<string> oQueries = null;
            string sSetStmnt = string.Empty;

            List<Utilities.SQL> oWrenchSQLs = null;
            int nObjRevNo = -1;
            int nObjType = -1, nObjId = -1, nAllowToCloseWhenHasOptional = -1;
            int nCheckListTriggerId = -1, nExceptionCnt = -1, nIsAttended = -1;
            int nLastAssignee = -1;
            DataSet dsAction = null;
            string sStageIDs = string.Empty;
            string sTemp = string.Empty;
            DataSet dsAction1 = null;

            try
            {
                // Paired with the Off call in the finally block, so diagnostics are switched off
                // on every return path, early ones included.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.On);

                oDBMgr = new CDBManager(ref moBaton);

                // Validate input
                if (oCloseCheckList == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 2));
                    return nRtnCode;
                }

                oDBMgr = new CDBManager(ref moBaton);

                //check if checklist is already closed
                oParameters = new List<string>();
                // This single-item list, holding the trigger id, is reused by the workflow-info
                // query below.
                oParameters.Add(oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString());
                // FilterFields limits the status query to the three columns read below.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.GetChecklistStatus), "OBJECT_ID,OBJECT_TYPE,CHECKLIST_STATUS");
                                
                oWrenchSQLs = new List<Utilities.SQL>();
                oWrenchSQLs.Add(new Utilities.SQL() { Query = sSql, Parameter = oParameters });
                oDataSet = new DataSet();
                oDataSet = oDBMgr.GetData(oWrenchSQLs, false);

                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 3));
                    return nRtnCode;
                }
                
                // Convert.ToInt32 throws on a non-numeric status, and the catch block turns that
                // into a module message.
                int nCheckListStatus = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["CHECKLIST_STATUS"].ToString());
                
                // On a parse failure TryParse sets the out value to 0, not -1, so an unparsable
                // type matches neither DOC nor WBS below.
                Int32.TryParse(oDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out nObjType);
                Int32.TryParse(oDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjId);

                if (nCheckListStatus == (int)CEnumerator.CheckListStatus.Closed)
                {
                    //Already closed!
                    nRtnCode = CEnumerator.ReturnCode.Failure;
                    return nRtnCode;
                }

                //validations
                //validate optional transmittals are forwarded/have replies
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WRKFL, (int)CEnumerator.SQLID_WRKFL.GetChecklistInfo), "CHKLST_TOBE_COMPLETED");
                
                // Reuses oParameters from the status query, so this lookup is also keyed by the
                // trigger id.
                oWrenchSQLs = new List<Utilities.SQL>();
                oWrenchSQLs.Add(new Utilities.SQL() { Query = sSql, Parameter = oParameters });
                oDataSet = new DataSet();
                oDataSet = oDBMgr.GetData(oWrenchSQLs, false);
                
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 3));
                    return nRtnCode;
                }
                
                // If the column cannot be parsed, the value becomes 0 and the pending-exception
                // check below is skipped.
                Int32.TryParse(oDataSet.Tables[0].Rows[0]["CHKLST_TOBE_COMPLETED"].ToString(), out nAllowToCloseWhenHasOptional);

                //if skip validations is sent, then skip this check
                if (nAllowToCloseWhenHasOptional == 1 && !bSkipValidation)
                {
                    // By default the exception check uses the checklist's own trigger id. That
                    // holds when no rules come back or filterCriteria is null.
                    nCheckListTriggerId = oCloseCheckList.CHECKLIST_TRIGGER_ID;
                    oParameters = new List<string>();
                    oParameters.Add(nCheckListTriggerId.ToString());
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.GetChecklistStatusApprTypeid);
                                       
                    oWrenchSQLs = new List<Utilities.SQL>();
                    oWrenchSQLs.Add(new Utilities.SQL() { Query = sSql, Parameter = oParameters });
                    dsAction1 = new DataSet();
                    // Returns the stage rules for this trigger; each row's RULE_TEXT feeds one
                    // redirect query below.
                    dsAction1 = oDBMgr.GetData(oWrenchSQLs, true);

                    if(dsAction1 != null && dsAction1.Tables.Count > 0 && dsAction1.Tables[0].Rows.Count>0 && filterCriteria!=null)
                    {
                        // Reset so a trigger id is used only if one of the rule queries actually
                        // returns one; if none does, the exception check is skipped.
                        nCheckListTriggerId = -1;
                        // Keeps only integer stage values. For example, "12", "abc" and "15" give
                        // sStageIDs "12,15". If none parse, sStageIDs stays empty and is still
                        // passed as a parameter.
                        List<string> FilterCriteria = filterCriteria.Where(x => x.PROPERTY == "WTSDT.STAGE_ID").Select(x => x.PROPERTY_VALUE)
                            .Where(sValue => int.TryParse(sValue, out int nStageId)).ToList();
                        if (FilterCriteria != null && FilterCriteria.Count() > 0)
                        {
                            sStageIDs = string.Join(",", FilterCriteria);
                        }
                        for (int iRow = 0; iRow < dsAction1.Tables[0].Rows.Count; iRow++)
                        {
                            // An empty RULE_TEXT is passed as an empty string, so the query runs
                            // with no extra condition.
                            sTemp = dsAction1.Tables[0].Rows[iRow]["RULE_TEXT"].ToString();
                            if (sTemp.Length > 0)
                            {
                                // Turns a rule such as X=1 into " AND ( X=1 )" so it can be
                                // appended as an extra condition.
                                sTemp = " AND " + "( " + sTemp + " )";
                                //2-Sep-2021:To handle single quote in sql
                                sTemp = sTemp.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            }

                            oParameters = new List<string>();
                            oParameters.Add(oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString());
                            oParameters.Add(sStageIDs.ToString());
                            oParameters.Add(sTemp);
                            // This overload of GetSQL is given the parameters directly, and the
                            // resulting text is run through the plain-string GetData overload.
                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.GetChecklistTriggerIdByStageRule, oParameters);
                            dsAction = new DataSet();
                            dsAction = oDBMgr.GetData(sSql, true);
                            if (dsAction != null && dsAction.Tables.Count > 0 && dsAction.Tables[0].Rows.Count > 0)
                            {
                                // Each row's query can overwrite the trigger id. The last row that
                                // returns a result wins, and rows with no result keep the earlier
                                // value.
                                Int32.TryParse(dsAction.Tables[0].Rows[0]["CHECKLIST_TRIGGER_ID"].ToString(), out nCheckListTriggerId);
                            }


                        }
                    }

                    // Runs only when a positive trigger id was found, either the original one or
                    // one chosen by a stage rule.
                    if (nCheckListTriggerId > 0)
                    {
                        oParameters = new List<string>();
                        oParameters.Add(nCheckListTriggerId.ToString());
                        oParameters.Add(this.moBaton.iUserId.ToString());
                        oParameters.Add(this.moBaton.msLoginName);
                        // The count is scoped by the trigger id, the current user id and the login
                        // name. Any count above zero blocks the closure with message 44.
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.GetExceptionChecklistCountForTransmPendNotification);
                        
                        oWrenchSQLs = new List<Utilities.SQL>();
                        oWrenchSQLs.Add(new Utilities.SQL() { Query = sSql, Parameter = oParameters });
                        oDataSet = new DataSet();
                        oDataSet = oDBMgr.GetData(oWrenchSQLs, false);

                        Int32.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nExceptionCnt);

                        if (nExceptionCnt > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 44));
                            return nRtnCode;
                        }
                    }
                }
                //1028 - Closure based on workflow control

                if (nObjType == (int)CEnumerator.ObjectType.DOC)
                {
                    //get the Doc No revision
                    oSQLParams = new DataSet();
                    CSQLManager.MakeParm(ref oSQLParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nObjId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A result of -1 from GetFieldValue is treated as a failed lookup and aborts
                    // the closure with a transmittal message.
                    if ((int)oDBMgr.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref nObjRevNo, oSQLParams) == -1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSM, 258));
                        return nRtnCode;
                    }
                }
                else if (nObjType == (int)CEnumerator.ObjectType.WBS)
                {
                    //get the task revision
                    oSQLParams = new DataSet();
                    CSQLManager.MakeParm(ref oSQLParams, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, nObjId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Same pattern as the DOC branch, but reads the task revision and reports a
                    // DECM message on failure.
                    if ((int)oDBMgr.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref nObjRevNo, oSQLParams) == -1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DECM, 515));
                        return nRtnCode;
                    }
                }


                /***************************************************************************/
                //validate for attendance requirement                
                oParameters = new List<string>();
                oParameters.Add(oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString());
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.ChecklistAttendenceCount);
                
                oWrenchSQLs = new List<Utilities.SQL>();
                oWrenchSQLs.Add(new Utilities.SQL() { Query = sSql, Parameter = oParameters });
                oDataSet = new DataSet();
                oDataSet = oDBMgr.GetData(oWrenchSQLs, false);
                // A count above zero means the workflow records attendance, and it maps to
                // IS_ATTENDED 1. Zero maps to 0.
                Int32.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nExceptionCnt);

                if (nExceptionCnt > 0)
                {
                    nIsAttended = 1; //Workflow requires attendance, hence user needs to record attendance
                }
                else
                {
                    nIsAttended = 0;
                }

                /***************************************************************************/

                //To put the last modified user as closed user
                oSQLParams = new DataSet();
                CSQLManager.MakeParm(ref oSQLParams, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.Int, oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The recorded closer is the trigger's last editor, not necessarily the caller. A
                // failed lookup aborts with the same message as a missing checklist.
                if ((int)oDBMgr.GetFieldValue<int>("CHECKLIST_TRIGGER_HDR", "LAST_EDITED_USER_ID", ref nLastAssignee, oSQLParams) == -1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 3));
                    return nRtnCode;
                }

                // For example, LAST_EDITED_USER_ID 0 or a negative value makes the current user
                // the closer.
                if (nLastAssignee <= 0)
                {
                    nLastAssignee = this.moBaton.iUserId; //No last user recorded, so closing user is the current user
                }

                //---User Time--
                oTools = new CTools(ref moBaton);
                //---User Time--
                oSQLParams = new DataSet();

                // Each MakeParm call adds one column/value row to oSQLParams, and GetSetStatement
                // combines them into a single assignment list for the update.
                CSQLManager.MakeParm(ref oSQLParams, "CHECKLIST_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.CheckListStatus.Closed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLParams, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Int, nObjRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLParams, "CHECKLIST_REMARKS", CEnumerator.DBManager.DataTypes.String, oCloseCheckList.CHECKLIST_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLParams, "CLOSED_USER_ID", CEnumerator.DBManager.DataTypes.Int, nLastAssignee.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // CLOSED_ON is taken from CTools.GetDate at one-second accuracy.
                CSQLManager.MakeParm(ref oSQLParams, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLParams, "IS_ATTENDED", CEnumerator.DBManager.DataTypes.Int, nIsAttended.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The client's time zone is passed along with the parameters, including the
                // DateTime CLOSED_ON value.
                sSetStmnt = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oSQLParams);

                oParameters = new List<string>();
                oParameters.Add(sSetStmnt);
                oParameters.Add(oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString());
                oQueries = new List<string>();
                // The set statement and the trigger id are placed into the UpdateChecklistStatus
                // template, which is collected here rather than run immediately.
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.UpdateChecklistStatus, oParameters));               

                //Clear checklist reminder status
                oParameters = new List<string>();
                oParameters.Add(oCloseCheckList.CHECKLIST_TRIGGER_ID.ToString());                
                // The reminder-clearing statement is queued after the status update so that both
                // go through one ExecuteSQL call.
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHKST, (int)CEnumerator.SQLID_CHKST.ClearChecklistReminderStatus, oParameters));

                // A -1 from ExecuteSQL leaves the result as GenericFault. No message is added
                // here.
                if (oQueries.Count > 0 && (int)oDBMgr.ExecuteSQL(oQueries) == -1)
                {
                    return nRtnCode;
                }                

                nRtnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                List<string> str = new List<string>();
                str.Add(ex.Message);
                // The exception text goes into message 1 of the CHKST module. The return code
                // stays GenericFault, because Success is set only after the updates.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHKST, 1, str));
            }
            finally
            {
                //Diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Off);

                oDiagnostics = null;

                //Destory objects
                oDBMgr = null;
                oDataSet = null;
                oParameters = null;

                oSQLParams = null;
                oQueries = null;
                oWrenchSQLs = null;
            }
            // Reached after success or after the catch block. Early returns inside try skip it,
            // but the finally block still runs for them.
            return nRtnCode;
        }
        #endregion

    }
}
