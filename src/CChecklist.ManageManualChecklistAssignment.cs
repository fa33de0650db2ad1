/*
 * Adds, reactivates or removes a manual checklist assignment for a user or a task, then
 * re-triggers checklists across the related user or task hierarchy. The OPERATION_ID of the
 * incoming header picks the path: Delete queues statements that remove the assignment's tasks and
 * either deactivate the assignment (when trigger records exist) or remove it, and Save either
 * reactivates an existing row or inserts a new one. Task-level assignments also reach each user
 * entity of the task through rows marked as inherited from that task. Each path collects SQL text
 * in one list and runs it in a single ExecuteSQL call, so lookups made while building the list
 * still see the database as it was before this call. Every failure adds a message to the shared
 * moBaton and returns Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Checklist;
using ChecklistTransactionHeader = Wrench_DataContract.Checklist.ChecklistTransactionHeader;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// <para>Method        : CChecklist.ManageManualChecklistAssignment</para>
        /// <para>Description   : Manages the manual checklist assignment whether to delete, update or insert.</para>
        /// <para>Return Value  : ReturnCode</para>
        /// <para>Arguments     : ChecklistTransactionHeader</para>
        /// </summary>
        public CEnumerator.ReturnCode ManageManualChecklistAssignment(ChecklistTransactionHeader oChkLstManualAssgn)
        {
            #region Variable Declarations

            // Starts as Failed so every early return and the catch report failure; only a run that
            // reaches the end of the try sets Successful.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failed;

            // The diagnostics object shares moBaton by reference, so its entry and exit records go
            // to the same context the messages below are added to.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            CTools oTools = null;

            DataSet dsParm = null;

            DataSet dsCount = null;

            DataSet dsChkLstAsgn = null;

            DataSet dsTaskEntities = null;

            string strSQL = String.Empty;

            string strSetClause = String.Empty;

            List<string> strMessages = null;

            List<string> strParameters = null;

            List<SQL> Queries = null;

            List<string> arldartaResults = null;

            // Assignment id taken from the input in the Delete path, or a freshly reserved id for
            // a new row in the Save path; it is one of the two values offered back to the caller.
            int iCheckLstAsgnId = -1;

            // Object type and id of the assignment; in Delete they come from the stored row, in
            // Save from the input, and after either path they decide which hierarchy gets
            // re-triggered. Left at -1 when neither path runs, which skips the trigger step.
            int iObjType = -1;

            int iObjId = -1;

            int iTaskId = -1;

            int iTskEntObjId = -1;

            int iChkLstMstId = -1;

            // Holds the id of a user's row that is tied to a task, found per task entity in both
            // the Delete and Save loops.
            int iChkListId = -1;

            // Id of an existing row for the same checklist and object, found in the Save path;
            // stays -1 when no such row exists, which sends Save to the insert branch.
            int iChkLstAsgnId = -1;

            // Reserved id for each new row added for a task's user entity.
            int iCheckLstBaseAssgnId = -1;

            // Recurring type read from CHECKLIST_MASTER when the input does not supply one.
            int iChkLstRt = -1;

            DataSet dsChkLstMstOp = null;

            ChecklistTransactionHeader oChkLstHdr = null;

            #endregion Variable Declarations

            try
            {
                // Records entry; the matching exit record is written in finally, so it runs on
                // every early return too.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                ///Validations check
                if (oChkLstManualAssgn == null)
                {
                    // A null header adds the ParameterRag message and returns Failed before any
                    // database object is created.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.ParameterRag, null),
                                                                                       string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);

                    return rc;
                }

                // All other input checks are delegated; on failure this method returns Failed
                // without adding a message of its own.
                if (ValidateManageManualChecklistAssignment(oChkLstManualAssgn) == CEnumerator.ReturnCode.Failed)
                    return rc;

                // Batch of SQL strings built by the paths below and executed together with one
                // ExecuteSQL call per path.
                arldartaResults = new List<string>();

                oDBManager = new CDBManager(ref moBaton);

                // Used only to stamp ASSIGNED_ON with the current time at second accuracy.
                oTools = new CTools(ref moBaton);

                //Delete Manual checklist assignments
                if (oChkLstManualAssgn.OPERATION_ID == (int)CEnumerator.Operations.Delete)
                {
                    //Delete Checklist and it's Items' tasks here
                    iCheckLstAsgnId = (int)oChkLstManualAssgn.CHECKLIST_ASSIGN_ID;

                    //Delete Checklist Task(s) 
                    strParameters = new List<string>();
                    // Removes tasks created for the checklist itself; the statement is only queued
                    // here and runs with the rest of the batch.
                    strParameters.Add(iCheckLstAsgnId.ToString());
                    arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ManualChklstTsk, strParameters));

                    //Delete Checklist Item's Task(s) 
                    strParameters = new List<string>();
                    strParameters.Add(iCheckLstAsgnId.ToString());
                    // Removes tasks created for the checklist's items, keyed by the same
                    // assignment id.
                    arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ManualChklstItemTsk, strParameters));

                    dsCount = new DataSet();
                    // Builds a one-condition filter CHECKLIST_ASSIGN_ID = id for the row count
                    // against CHECKLIST_TRIGGER_HDR.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ASSIGN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ASSIGN_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                    // When trigger records exist for the assignment, the row is kept but
                    // deactivated and reset, and its trigger records are removed; otherwise the
                    // assignment row itself is removed.
                    if (oDBManager.GetRowCount("CHECKLIST_TRIGGER_HDR", "CHECKLIST_ASSIGN_ID", dsCount) > 0)
                    {
                        /// check to see if this checklist is inherited from any other source.
                        /// checking in checklist_trigger table.
                        /// if the trigger is not inverted from the parent table set the checklsit to :
                        /// checklist_assignment_hdr.is_active = 0
                        /// assigned_on = today's date
                        /// this allows the checklist to retrigger.

                        dsCount = new DataSet();
                        // Deactivates the row, clears both inheritance columns by passing null,
                        // and sets ASSIGNED_ON to now, so the row no longer counts as inherited
                        // and carries a fresh assignment time.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "ASSIGNED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.Equals);

                        // Turns the parameter set into a SET clause, applying the client time zone
                        // to the date value.
                        strSetClause = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCount);

                        strParameters = new List<string>();
                        strParameters.Add(strSetClause);
                        strParameters.Add(iCheckLstAsgnId.ToString());
                        // ChecklistAssignUpdate takes two parameters in this order: the SET
                        // clause, then the assignment id.
                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistAssignUpdate, strParameters));


                        //Delete Checklist Disabled Item(s)
                        strParameters = new List<string>();
                        strParameters.Add(iCheckLstAsgnId.ToString());
                        // Trigger header and detail removals are queued after the update, keyed by
                        // the same assignment id.
                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistTriggerHdrD, strParameters));

                        //Delete Checklist Trigger Detail
                        strParameters = new List<string>();
                        strParameters.Add(iCheckLstAsgnId.ToString());
                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistTriggerDtlD, strParameters));
                    }
                    else
                    {
                        //Delete Checklist Assignment
                        strParameters = new List<string>();
                        strParameters.Add(iCheckLstAsgnId.ToString());
                        // Without trigger records the assignment is removed outright through
                        // ChecklistAssignD.
                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistAssignD, strParameters));
                    }


                    //Fetch the checklist assignment
                    strParameters = new List<string>();
                    strParameters.Add(iCheckLstAsgnId.ToString());
                    // The SQL text is fetched without parameters here; the parameter list travels
                    // with the query in the SQL object passed to GetData.
                    strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.FetchChecklistAssignment);

                    Queries = new List<SQL>();
                    dsChkLstAsgn = new DataSet();
                    Queries.Add(new SQL()
                    {
                        Query = strSQL,
                        Parameter = strParameters,
                    });

                    // Nothing queued above has run yet, so this read still sees the assignment row
                    // even when a removal for it is queued.
                    dsChkLstAsgn = oDBManager.GetData(Queries, false);

                    // If the assignment cannot be read, the method returns Failed and the queued
                    // statements are never executed.
                    if (dsChkLstAsgn == null || dsChkLstAsgn.Tables.Count < 1 || dsChkLstAsgn.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.UnableToFetchDB, null),
                                   string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);
                        return rc;
                    }

                    // TryParse leaves 0 when a column is empty or DBNull, so a missing OBJECT_ID
                    // gives 0 and the hierarchy re-trigger at the end is skipped by its
                    // greater-than-zero checks.
                    int.TryParse(dsChkLstAsgn.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjId);
                    int.TryParse(dsChkLstAsgn.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjType);
                    int.TryParse(dsChkLstAsgn.Tables[0].Rows[0]["CHECKLIST_ID"].ToString(), out iChkLstMstId);

                    // Only a task assignment cascades: each user entity of the task may hold a row
                    // inherited from it that must be cleared as well.
                    if (iObjType == (int)CEnumerator.CMObjectType.Task)
                    {
                        //Task Parameters
                        strParameters = new List<string>();
                        strParameters.Add(iObjId.ToString());
                        // EntityTasksToTrigger takes the task id and the User object type and
                        // returns rows with TASK_ID and OBJECT_ID columns, one per user entity.
                        strParameters.Add(((int)CEnumerator.CMObjectType.User).ToString());
                        strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TASKMANAGER, (int)CEnumerator.TaskManager.Queries.EntityTasksToTrigger);

                        Queries = new List<SQL>();
                        dsTaskEntities = new DataSet();
                        Queries.Add(new SQL()
                        {
                            Query = strSQL,
                            Parameter = strParameters,
                        });

                        dsTaskEntities = oDBManager.GetData(Queries, false);

                        if (dsTaskEntities != null && dsTaskEntities.Tables.Count > 0 && dsTaskEntities.Tables[0].Rows.Count > 0)
                        {
                            // Each row is one user entity of the task; a failed lookup for any of
                            // them aborts the whole call before anything is executed.
                            for (int iCnt = 0; iCnt < dsTaskEntities.Tables[0].Rows.Count; iCnt++)
                            {
                                int.TryParse(dsTaskEntities.Tables[0].Rows[iCnt]["TASK_ID"].ToString(), out iTaskId);
                                int.TryParse(dsTaskEntities.Tables[0].Rows[iCnt]["OBJECT_ID"].ToString(), out iTskEntObjId);

                                dsCount = new DataSet();
                                // Matches the user's row for the same checklist that is inherited
                                // from this task: checklist id, user id, User type and
                                // INHERITED_OBJECT_ID = task id.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iChkLstMstId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iTskEntObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, ((int)CEnumerator.CMObjectType.User).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);


                                // Short-circuit: when the count is 0, GetFieldValue is not called
                                // and control goes to the else branch; only a row that exists but
                                // cannot be read is an error.
                                if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", dsCount) > 0 && oDBManager.GetFieldValue<int>("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", ref iChkListId, dsCount) == CEnumerator.ReturnCode.Failed)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.UnableToFetchDB, null),
                                               string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);
                                    return rc;
                                }
                                else
                                {
                                    // For a matched row, its tasks and item tasks are queued for
                                    // removal and the row is deactivated the same way as the
                                    // task's own assignment, using its own id.
                                    if (iChkListId > 0)
                                    {
                                        //Delete Checklist and it's Items' tasks here
                                        //Delete Checklist Task(s) 
                                        strParameters = new List<string>();
                                        strParameters.Add(iChkListId.ToString());
                                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ManualChklstTsk, strParameters));

                                        //Delete Checklist Item's Task(s) 
                                        strParameters = new List<string>();
                                        strParameters.Add(iChkListId.ToString());
                                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ManualChklstItemTsk, strParameters));

                                        dsCount = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        // Same reset as for the parent assignment: inactive,
                                        // inheritance cleared, ASSIGNED_ON set to now.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "ASSIGNED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.Equals);

                                        strSetClause = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCount);

                                        strParameters = new List<string>();
                                        strParameters.Add(strSetClause);
                                        strParameters.Add(iChkListId.ToString());
                                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistAssignUpdate, strParameters));
                                    }
                                }

                            }
                        }
                    }

                    // Executes the whole Delete batch at once; a failure returns Failed, and the
                    // re-trigger step that follows is skipped.
                    if (arldartaResults.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(arldartaResults) == CEnumerator.ReturnCode.Failed)
                            return rc;
                    }
                }

                /// Create/Update Checklist Assignment
                if (oChkLstManualAssgn.OPERATION_ID == (int)CEnumerator.Operations.Save)
                {
                    // Starts an empty batch for the Save path.
                    arldartaResults = new List<string>();

                    dsCount = new DataSet();
                    // CHECKLIST_ID, OBJECT_ID and OBJECT_TYPE are read with .Value; a null in any
                    // of them throws InvalidOperationException, which ends in the catch with
                    // Failed.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.OBJECT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.OBJECT_TYPE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                    // Looks for a row for this checklist and object whatever its IS_ACTIVE value,
                    // so a row deactivated by an earlier Delete is found and reused instead of a
                    // second row being inserted.
                    if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", dsCount) > 0 && oDBManager.GetFieldValue<int>("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", ref iChkLstAsgnId, dsCount) == CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.UnableToFetchDB, null),
                                               string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);
                        return rc;
                    }

                    // From here the object type and id come from the input, so the re-trigger step
                    // after Save uses the saved object.
                    iObjType = (int)oChkLstManualAssgn.OBJECT_TYPE;
                    iObjId = (int)oChkLstManualAssgn.OBJECT_ID;
                    // A positive id means a row already exists and may only need reactivating;
                    // otherwise a new row is inserted.
                    if (iChkLstAsgnId > 0)
                    {
                        //Update the Manual Checklist if already exists
                        dsCount = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjType.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                        // Same filter plus IS_ACTIVE = 1. Example: a row exists with IS_ACTIVE 0,
                        // so the count is 0 and the reactivating update is queued; if the row is
                        // already active, the count is 1 and nothing is queued.
                        if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ID", dsCount) < 1)
                        {
                            dsCount = new DataSet();
                            // Reactivation sets IS_ACTIVE 1 and ASSIGN_TYPE 1 and clears both
                            // inheritance columns, turning an inherited row back into a manual
                            // one; ASSIGNED_ON is left as stored.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "ASSIGN_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "INHERITED_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                            // A recurring type from the input takes precedence; otherwise the
                            // master checklist's RECURRING_TYPE is read and copied.
                            if (oChkLstManualAssgn.RECURRING_TYPE != null)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.RECURRING_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                dsChkLstMstOp = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsChkLstMstOp, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                // The return code of this read is not checked; iChkLstRt is
                                // written as it stands afterwards.
                                oDBManager.GetFieldValue<int>("CHECKLIST_MASTER", "RECURRING_TYPE", ref iChkLstRt, dsChkLstMstOp);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iChkLstRt.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            }

                            strSetClause = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCount);

                            strParameters = new List<string>();
                            strParameters.Add(strSetClause);
                            // Update is keyed by the existing row's id, so the row keeps its id.
                            strParameters.Add(iChkLstAsgnId.ToString());

                            arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.ChecklistAssignUpdate, strParameters));
                        }
                    }
                    else
                    {
                        //insert new assignment

                        iCheckLstAsgnId = GetNextId(Identifiers.ChecklistAssignment, 1);
                        dsParm = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "CHECKLIST_ASSIGN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iCheckLstAsgnId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        // A new manual row is active with ASSIGN_TYPE 1 and no inheritance columns
                        // set, matching what a reactivated row holds.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "ASSIGN_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjType.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                        if (oChkLstManualAssgn.RECURRING_TYPE != null)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.RECURRING_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            dsChkLstMstOp = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsChkLstMstOp, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            oDBManager.GetFieldValue<int>("CHECKLIST_MASTER", "RECURRING_TYPE", ref iChkLstRt, dsChkLstMstOp);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iChkLstRt.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // ASSIGNED_ON is set to the current time at second accuracy, unlike the
                        // reactivation update, which keeps the stored value.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "ASSIGNED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.Equals);
                        // This overload builds the insert for CHECKLIST_ASSIGNMENT_HDR from the
                        // column set in dsParm.
                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL("CHECKLIST_ASSIGNMENT_HDR", dsParm));
                    }

                    // Saving a task assignment also gives each user entity of the task a row,
                    // either by tying an existing row to the task or by inserting an inherited
                    // one.
                    if (iObjType == (int)CEnumerator.CMObjectType.Task)
                    {
                        //Task Parameters
                        strParameters = new List<string>();
                        strParameters.Add(iObjId.ToString());
                        strParameters.Add(((int)CEnumerator.CMObjectType.User).ToString());
                        strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TASKMANAGER, (int)CEnumerator.TaskManager.Queries.EntityTasksToTrigger);

                        Queries = new List<SQL>();
                        dsTaskEntities = new DataSet();
                        Queries.Add(new SQL()
                        {
                            Query = strSQL,
                            Parameter = strParameters,
                        });

                        dsTaskEntities = oDBManager.GetData(Queries, false);

                        if (dsTaskEntities != null && dsTaskEntities.Tables.Count > 0 && dsTaskEntities.Tables[0].Rows.Count > 0)
                        {
                            // Each user entity is handled on its own; any failed lookup aborts the
                            // call with nothing executed from this batch.
                            for (int iCnt = 0; iCnt < dsTaskEntities.Tables[0].Rows.Count; iCnt++)
                            {
                                int.TryParse(dsTaskEntities.Tables[0].Rows[iCnt]["TASK_ID"].ToString(), out iTaskId);
                                int.TryParse(dsTaskEntities.Tables[0].Rows[iCnt]["OBJECT_ID"].ToString(), out iTskEntObjId);

                                dsCount = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iTskEntObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, ((int)CEnumerator.CMObjectType.User).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                                // This lookup matches any assignment of the checklist to the user,
                                // direct or inherited. So a user who already has it never gets a
                                // second row; one who has none is left at zero and gets a new row.
                                iChkListId = 0;
                                if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", dsCount) > 0 && oDBManager.GetFieldValue<int>("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", ref iChkListId, dsCount) == CEnumerator.ReturnCode.Failed)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.UnableToFetchDB, null),
                                               string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);
                                    return rc;
                                }
                                else
                                {
                                    // The user already holds the checklist, so no new row is
                                    // added; at most the existing row is tied to this task.
                                    if (iChkListId > 0)
                                    {
                                        // Update the existing checklist with the task it is inherited from
                                        dsCount = new DataSet();
                                        // Checks whether the task's own row was already active
                                        // before this call; the queued insert or reactivation has
                                        // not run yet.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iObjType.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                                        // Example: the task's row is new or was inactive, so the
                                        // count is 0 and the user's row is tied to the task; if
                                        // the task's row was already active, the user's row is
                                        // left as it is.
                                        if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ID", dsCount) < 1)
                                        {
                                            strParameters = new List<string>();
                                            strParameters.Add(iChkListId.ToString());
                                            strParameters.Add(iTaskId.ToString());
                                            // InheritChecklistAssignUpdate takes the user's
                                            // assignment id, then the task id.
                                            arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.InheritChecklistAssignUpdate, strParameters));
                                        }
                                    }
                                    else
                                    {
                                        // Assign the checklist to the task's entity, inherited from the task
                                        iCheckLstBaseAssgnId = GetNextId(Identifiers.ChecklistAssignment, 1);
                                        dsParm = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "CHECKLIST_ASSIGN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iCheckLstBaseAssgnId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "IS_ACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        // ASSIGN_TYPE 2 together with INHERITED_OBJECT_ID and
                                        // INHERITED_OBJECT_TYPE set marks this row as derived from
                                        // the task; the Delete path later finds it by
                                        // INHERITED_OBJECT_ID.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "ASSIGN_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, "2", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iTskEntObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, ((int)CEnumerator.CMObjectType.User).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                                        // Same recurring type rule as the task's own row, so the
                                        // user's row gets the same value.
                                        if (oChkLstManualAssgn.RECURRING_TYPE != null)
                                        {
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.RECURRING_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        }
                                        else
                                        {
                                            dsChkLstMstOp = new DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsChkLstMstOp, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                            oDBManager.GetFieldValue<int>("CHECKLIST_MASTER", "RECURRING_TYPE", ref iChkLstRt, dsChkLstMstOp);
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "RECURRING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iChkLstRt.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        }

                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "ASSIGNED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.Equals);
                                        // Links the row to its source task; this is the column the
                                        // Delete path matches on when clearing derived rows.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "INHERITED_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, iTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "INHERITED_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.AsInt, ((int)CEnumerator.Task.CMInhObjType.Task).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                        arldartaResults.Add(Wrench_SQLBank.CSQLManager.GetSQL("CHECKLIST_ASSIGNMENT_HDR", dsParm));
                                    }

                                }

                            }
                        }
                    }
                    // Executes the whole Save batch once; a failure returns Failed before the id
                    // is written back and before the re-trigger step.
                    if (arldartaResults.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(arldartaResults) == CEnumerator.ReturnCode.Failed)
                            return rc;
                    }
                    // Passes the row id back through the input object. Example: an existing row 42
                    // gives 42; otherwise the reserved id, such as 101, is used.
                    oChkLstManualAssgn.CHECKLIST_ASSIGN_ID = iChkLstAsgnId > 0 ? iChkLstAsgnId : iCheckLstAsgnId;
                }
                // Runs after Delete or Save whenever the object is a user or task with a positive
                // id; any other OPERATION_ID leaves iObjType at -1 and only the success code is
                // set.
                if (iObjType == (int)CEnumerator.CMObjectType.User && iObjId > 0)
                {
                    strParameters = new List<string>();
                    // FetchUserHierarchy takes the current user id, the assignment's object id and
                    // the UserBase type, in that order.
                    strParameters.Add(moBaton.iUserId.ToString());
                    strParameters.Add(iObjId.ToString());
                    strParameters.Add(((int)CEnumerator.Checklist.CMObjTypes.UserBase).ToString());
                    strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.FetchUserHierarchy);

                    Queries = new List<SQL>();
                    dsTaskEntities = new DataSet();
                    Queries.Add(new SQL()
                    {
                        Query = strSQL,
                        Parameter = strParameters,
                    });

                    dsTaskEntities = oDBManager.GetData(Queries, false);

                    if (dsTaskEntities != null && dsTaskEntities.Tables.Count > 0 && dsTaskEntities.Tables[0].Rows.Count > 0)
                    {
                        for (int iCnt = 0; iCnt < dsTaskEntities.Tables[0].Rows.Count; iCnt++)
                        {
                            // A fresh header per row carries only OBJECT_ID and OBJECT_TYPE into
                            // TriggerChecklist.
                            oChkLstHdr = new ChecklistTransactionHeader();
                            ///Assign the user id stored in the user hierachy.
                            oChkLstHdr.OBJECT_ID = Convert.ToInt32(dsTaskEntities.Tables[0].Rows[iCnt]["OBJECT_ID"]);
                            oChkLstHdr.OBJECT_TYPE = iObjType;
                            TriggerChecklist(oChkLstHdr);
                        }
                    }
                }
                else if (iObjType == (int)CEnumerator.CMObjectType.Task && iObjId > 0)
                {
                    strParameters = new List<string>();
                    strParameters.Add(moBaton.iUserId.ToString());
                    strParameters.Add(iObjId.ToString());
                    // Same call shape as the user branch, with the TaskBase type and the
                    // FetchTaskHierarchy query.
                    strParameters.Add(((int)CEnumerator.Checklist.CMObjTypes.TaskBase).ToString());
                    strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Queries.FetchTaskHierarchy);

                    Queries = new List<SQL>();
                    dsTaskEntities = new DataSet();
                    Queries.Add(new SQL()
                    {
                        Query = strSQL,
                        Parameter = strParameters,
                    });

                    dsTaskEntities = oDBManager.GetData(Queries, false);

                    if (dsTaskEntities != null && dsTaskEntities.Tables.Count > 0 && dsTaskEntities.Tables[0].Rows.Count > 0)
                    {
                        for (int iCnt = 0; iCnt < dsTaskEntities.Tables[0].Rows.Count; iCnt++)
                        {
                            oChkLstHdr = new ChecklistTransactionHeader();
                            oChkLstHdr.OBJECT_ID = Convert.ToInt32(dsTaskEntities.Tables[0].Rows[iCnt]["OBJECT_ID"]);
                            // The object type stays that of the saved or removed assignment, here
                            // Task.
                            oChkLstHdr.OBJECT_TYPE = iObjType;
                            TriggerChecklist(oChkLstHdr);
                        }
                    }
                }
                // Reached only when no early return and no exception occurred, including after the
                // re-trigger loops finish.
                rc = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception is reported as GeneralException carrying its message; rc is still
                // Failed at this point.
                strMessages = new List<string>();
                strMessages.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.CMessage.GeneralException, strMessages),
                                             string.Empty, -1, -1, string.Empty, (int)CEnumerator.StackTraceType.Next, (int)CEnumerator.MessageType.Error);
            }
            finally
            {
                // Writes the exit record whether the method succeeded, returned early or threw.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);

                #region Clear Memory

                // Releases all local references.
                oDiagnostics = null;

                oDBManager = null;

                oTools = null;

                dsParm = null;

                dsCount = null;

                dsChkLstAsgn = null;

                dsTaskEntities = null;

                strMessages = null;

                strParameters = null;

                Queries = null;

                arldartaResults = null;

                dsChkLstMstOp = null;
                oChkLstHdr = null;
                #endregion Clear Memory
            }

            // Returns Failed unless the try ran to its end.
            return rc;
        }
    }
}
