/*
 * Moves a WBS task one level in (indent) or out (outdent), and builds two empty input schemas for
 * this class. ChangeTaskLevel checks the input DataSet and reads the task's PARENT_ID, SLNO and
 * WBS_ID. On indent, the TASK_ID of a next-sibling lookup becomes the new parent, and SLNO
 * renumbering updates may be queued. On outdent, the TASK_ID from a lookup keyed by the current
 * parent becomes the new parent. It then queues an update of the task's PARENT_ID (and SLNO on
 * outdent) and flags the new parent with IS_SUMMARY. All queued SQL and ManageTaskLevel run in one
 * transaction that the finally block commits or rolls back, and errors go into moBaton's message
 * list as a failure ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;


namespace PelvaNix
{
    /// <summary>
    /// Class for doing Business Logic operations on the Wrench standard WBS page
    /// </summary>
    public partial class CWorkBreakdownStructure
    {

        #region Public Functions
        #region Function "ChangeTaskLevel"

        /// <summary>
        /// To Change task levels
        /// </summary>
        /// <param name="oDsInput">DataSetInput</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ChangeTaskLevel(DataSet oDsInput)
        {

            // All three helpers are built over the same moBaton, which also supplies the message
            // list and the client time zone used further down.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Starts as failure so every early return inside the try reports failure; only a run
            // that reaches the end of the try sets success.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.RetVal_FunctionFailure;
            // Shows whether a transaction is open: it becomes success only when Begin succeeds,
            // and it is reset to failure just before each End or Rollback, so the finally block
            // never closes the same transaction twice.
            CEnumerator.ReturnCode lnTransactionCommitStatus = CEnumerator.ReturnCode.RetVal_FunctionFailure;
            DataSet loDsForParm = null, loDsData1 = null, loDsData2 = null, loDSet = null;
            List<string> laList = null;
            List<string> laListParam = null;
            List<string> laListSQL = null;
            string lsValue = string.Empty;
            bool lbIsIndeOutdent = false;
            int lnTaskID = CConstantBank.InValidValue;
            int lnParentID = CConstantBank.InValidValue;
            int lnInput_Parent_Id = CConstantBank.InValidValue;
            int lnWbsId = CConstantBank.InValidValue;
            int lnSiblingSlno = CConstantBank.InValidValue;
            int lnSlnoInput = CConstantBank.InValidValue;
            int lnParendTaskLevel = CConstantBank.InValidValue;
            int lnParent_Slno = CConstantBank.InValidValue;
            // These start at 0 so that a query returning no row leaves them at 0; a zero
            // lnChildSlnoWithTaskLevel then skips the renumbering statements.
            int lnMaxParentSLNO = 0, lnMaxChldSLNO = 0, lnChildSlnoWithTaskLevel = 0;

            #region Try

            try
            {
                // Entry is logged before any check so that the exit call in finally pairs with it
                // on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);


                #region Validation Of Input Parameters

                // The short-circuit order matters, because each test guards the index used by the
                // next. A null TASK_ID turns into an empty string and fails TryParse. A missing
                // TASK_ID column makes the row indexer throw, which the catch then reports.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                   !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManagement,
                       (int)WorkBreakdownStructureConstants.MSG_INVALID_INPUT_PARAMETERS)
                       , string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                       (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                    return lnRetVal;
                }
                oDBMgr = new CDBManager(ref moBaton);

                //Validation for Incoming Parameters
                if (ValidateDataChangeTaskLevel(oDsInput) != CEnumerator.ReturnCode.RetVal_Success)
                {
                    return lnRetVal;
                }

                //Task Level can be changed only when Moving towards the task ( indenting ) 
                //or Moving the tasks away from it ( Outdenting ).
                //We change the task level because we move it there
                if (ValidateChangeTaskLevel(oDsInput) != CEnumerator.ReturnCode.RetVal_Success)
                {
                    return lnRetVal;
                }

                // Collects every data-changing statement so they can run together inside one
                // transaction later; nothing is written to the database before that point.
                laListSQL = new List<string>();
                laListParam = new List<string>();


                #endregion

                #region Collecting Necessary  Input Values

                //To Get The Basic Info of the Task
                laListParam.Add(lnTaskID.ToString());

                // Reads the task's current PARENT_ID, SLNO, TASK_LEVEL and WBS_ID, using the
                // column list passed to FilterFields.
                loDSet = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.SQLID_GetTaskBasicInfo, laListParam), "PARENT_ID, SLNO, TASK_LEVEL, WBS_ID, WF_TEAM_ID, STATUS"),
                    false);
                // A null result or a result with no table means the query itself failed and gets a
                // generic module message; an empty table, checked next, means no task has this
                // TASK_ID.
                if (loDSet == null || loDSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 26),
                        string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                        (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                    return lnRetVal;
                }
                if (loDSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.MSG_NONMATCHING_TASKID),
                        string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                        (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                    return lnRetVal;
                }

                // TryParse writes 0 when a value is null or not numeric, so in that case these
                // variables end up as 0 rather than CConstantBank.InValidValue.
                int.TryParse(loDSet.Tables[0].Rows[0]["PARENT_ID"].ToString(), out lnInput_Parent_Id);
                // Holds the task's own TASK_LEVEL, read from its basic-info row.
                int.TryParse(loDSet.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out lnParendTaskLevel);
                int.TryParse(loDSet.Tables[0].Rows[0]["SLNO"].ToString(), out lnSlnoInput);
                int.TryParse(loDSet.Tables[0].Rows[0]["WBS_ID"].ToString(), out lnWbsId);

                // Builds the filter TASK_ID = current parent id to read that parent's SLNO from
                // WBS_DETAILS; loDsForParm is replaced before it is reused for the SET clause.
                CSQLManager.MakeParm(ref loDsForParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, lnInput_Parent_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                oDBMgr.GetFieldValue("WBS_DETAILS", "SLNO", ref lnParent_Slno, loDsForParm);

                #endregion

                //
                //If Indent flag is set to true --> Make task as child of its next task
                //
                if (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INDENT_OUTDENT"].ToString()) == (int)CEnumerator.Task.Indent)
                {
                    //
                    // Used in 1001 : To Get TaskId and Slno From Concurrent Task
                    //
                    laListParam = new List<string>();
                    laListParam.Add(lnTaskID.ToString());

                    // The row found here supplies the new parent: its TASK_ID becomes lnParentID
                    // and its SLNO is kept in lnSiblingSlno.
                    loDSet = oDBMgr.GetData(
                        CSQLManager.FilterFields(
                        CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.SQLID_GET_NEXT_SIBLING,
                        laListParam), "TASK_ID,SLNO"),
                        false);
                    if (loDSet == null || loDSet.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 26),
                            string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                            (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                        return lnRetVal;
                    }
                    //  If next sibling Id is 0 ie there are no concurrent sibling we have parentID as 0.
                    if (loDSet.Tables[0].Rows.Count < 1)
                    {
                        // With no row, the new parent id is 0, so the SET clause below writes
                        // PARENT_ID = 0 and no task gets IS_SUMMARY.
                        lnParentID = 0;

                    }
                    else
                    {
                        int.TryParse(loDSet.Tables[0].Rows[0]["TASK_ID"].ToString(), out lnParentID);
                        int.TryParse(loDSet.Tables[0].Rows[0]["SLNO"].ToString(), out lnSiblingSlno);
                    }

                    //Used in 1002
                    laListParam = new List<string>();
                    laListParam.Add(lnInput_Parent_Id.ToString());

                    // Reads the highest child SLNO under the current parent; the value stays 0 if
                    // the query returns no row.
                    loDSet = oDBMgr.GetData(
                        CSQLManager.GetSQL(
                        CEnumerator.Modules.TaskManagement,
                        (int)WorkBreakdownStructureConstants.SQLID_RET_MAX_CHILD_SLNO, laListParam),
                        false);
                    if (loDSet != null && loDSet.Tables.Count > 0 && loDSet.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDSet.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lnMaxParentSLNO);
                    }

                    //Used in 1002
                    laListParam = new List<string>();
                    laListParam.Add(lnTaskID.ToString());

                    // Uses the same query template as above, but keyed by the task's own id
                    // instead of its parent's.
                    loDSet = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                        (int)WorkBreakdownStructureConstants.SQLID_RET_MAX_CHILD_SLNO,
                        laListParam), false);
                    if (loDSet != null && loDSet.Tables.Count > 0 && loDSet.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDSet.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lnMaxChldSLNO);
                    }

                    //1003
                    laListParam = new List<string>();
                    laListParam.Add(lnInput_Parent_Id.ToString());
                    laListParam.Add(lnSlnoInput.ToString());
                    laListParam.Add(lnWbsId.ToString());

                    // Looks up an SLNO from the current parent, the task's SLNO and the WBS id; a
                    // result above 0 is what enables the three renumbering statements below.
                    loDSet = oDBMgr.GetData(
                        CSQLManager.FilterFields(
                        CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.SQLID_GET_SLNO_WITH_TASK_LEVEL,
                        laListParam), "SLNO"),
                        false);
                    if (loDSet != null && loDSet.Tables.Count > 0 && loDSet.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDSet.Tables[0].Rows[0]["SLNO"].ToString(), out lnChildSlnoWithTaskLevel);
                    }

                    if (lnChildSlnoWithTaskLevel > 0)
                    {
                        laListParam = new List<string>();
                        laListParam.Add(lnWbsId.ToString());
                        laListParam.Add(lnChildSlnoWithTaskLevel.ToString());
                        laListParam.Add(lnMaxParentSLNO.ToString());

                        // Each template takes its values in the order they are added to
                        // laListParam, so changing the order of the Add calls changes the
                        // generated SQL.
                        laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                            (int)WorkBreakdownStructureConstants.SQLID_UPDATE_NEXT_SIBLING_SLNO, laListParam));
                        //1058


                        laListParam = new List<string>();
                        // This is the offset passed to the child-node update; for example,
                        // lnMaxParentSLNO 20 and lnMaxChldSLNO 12 give 8.
                        laListParam.Add((lnMaxParentSLNO - lnMaxChldSLNO).ToString());
                        laListParam.Add(lnWbsId.ToString());
                        laListParam.Add(lnSlnoInput.ToString());
                        laListParam.Add(lnMaxChldSLNO.ToString());


                        laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.SQLID_UPDATE_CHILD_NODE,
                            laListParam));

                        laListParam = new List<string>();
                        laListParam.Add(lnChildSlnoWithTaskLevel.ToString());
                        laListParam.Add(lnSlnoInput.ToString());
                        laListParam.Add(lnWbsId.ToString());
                        // The last two values are passed negated; with lnMaxParentSLNO 20 and
                        // lnChildSlnoWithTaskLevel 9 they become -20 and -9.
                        laListParam.Add((lnMaxParentSLNO * -1).ToString());
                        laListParam.Add((lnChildSlnoWithTaskLevel * -1).ToString());
                        laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                            (int)WorkBreakdownStructureConstants.SQLID_UPDATE_REMAINING_NODE,
                            laListParam));
                    }
                    laListParam = new List<string>();
                    laListParam.Add(lnTaskID.ToString());
                    // Queued on every indent, whether or not the renumbering ran, and always after
                    // the renumbering statements in the list.
                    laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                        (int)WorkBreakdownStructureConstants.SQLID_UPDATE_PARENT_ID_OF_NEW_CHILD,
                        laListParam));
                }
                else/*If Indent flag is set to false --> Make task as sibling of its Parent task*/
                {
                    // This flag is set only here, so the task's SET clause includes SLNO only when
                    // outdenting.
                    lbIsIndeOutdent = true;
                    //To retrieve Parent SLNO  to do Outdent the task
                    laListParam = new List<string>();
                    laListParam.Add(lnInput_Parent_Id.ToString());
                    laListParam.Add(lnSlnoInput.ToString());
                    laListParam.Add(lnWbsId.ToString());
                    // The lookup is keyed by the current parent, the task's SLNO and the WBS id;
                    // only TASK_ID is read from the result, and it becomes the new parent id.
                    loDSet = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.SQLID_GET_PARENT_NEXT_SIBLING_ID_SLNO,
                        laListParam), "TASK_ID,SLNO"),
                        false);
                    if (loDSet == null || loDSet.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 26),
                            string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                            (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                        return lnRetVal;
                    }
                    // Unlike the indent branch, an empty result here ends the method with an error
                    // instead of falling back to parent id 0.
                    if (loDSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManagement, (int)WorkBreakdownStructureConstants.MSG_NONMATCHING_TASKID),
                            string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                            (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                        return lnRetVal;
                    }
                    int.TryParse(loDSet.Tables[0].Rows[0]["TASK_ID"].ToString(), out lnParentID);

                    // to declare and set the initial Value,
                    // in further calculation based on the next sibling of Parent we assign the SLNO further

                    lnSiblingSlno = lnSlnoInput;

                    //1004
                    laListParam = new List<string>();
                    laListParam.Add(lnTaskID.ToString());

                    // This statement is queued before the SET update, so in the list it comes
                    // ahead of the statement that writes the new PARENT_ID and SLNO.
                    laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                        (int)WorkBreakdownStructureConstants.SQLID_UPDATE_PARENT_ID_OUTDENT_CASE,
                        laListParam));
                }

                // A fresh parameter set keeps the TASK_ID filter built for the parent SLNO lookup
                // out of the SET clause.
                loDsForParm = new DataSet();
                if (lbIsIndeOutdent)
                {
                    // On outdent this writes the task's own current SLNO, which that branch copied
                    // into lnSiblingSlno.
                    CSQLManager.MakeParm(ref loDsForParm, "SLNO",
                    CEnumerator.DBManager.DataTypes.Int, lnSiblingSlno.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // Any id below 1, including 0 from an empty sibling lookup or a failed parse, is
                // stored as PARENT_ID 0.
                if (lnParentID < 1)
                {
                    CSQLManager.MakeParm(ref loDsForParm, "PARENT_ID",
                        CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equals);
                }
                else
                {
                    CSQLManager.MakeParm(ref loDsForParm, "PARENT_ID",
                        CEnumerator.DBManager.DataTypes.Int, lnParentID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                // Turns the accumulated parameters into SET text using moBaton's client time zone;
                // the template takes this text first and the task id second.
                lsValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsForParm);
                laListParam = new List<string>();
                laListParam.Add(lsValue);
                laListParam.Add(lnTaskID.ToString());


                laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                    (int)WorkBreakdownStructureConstants.SQLID_UPDATE_TASK_AS_PARENT_TO_CONCURRENT_SIBLING,
                    laListParam));

                // The new parent gets IS_SUMMARY = 1 through the same update template; this is
                // skipped when the task ends up with PARENT_ID 0.
                if (lnParentID > 0)
                {
                    loDsForParm = new DataSet();
                    CSQLManager.MakeParm(ref loDsForParm, "IS_SUMMARY",
                        CEnumerator.DBManager.DataTypes.Int, "1", CEnumerator.DBManager.DBOperators.Equals);

                    lsValue = string.Empty;
                    lsValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsForParm);
                    laListParam = new List<string>();
                    laListParam.Add(lsValue);
                    laListParam.Add(lnParentID.ToString());


                    laListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManagement,
                        (int)WorkBreakdownStructureConstants.SQLID_UPDATE_TASK_AS_PARENT_TO_CONCURRENT_SIBLING, laListParam));
                }

                // The transaction begins only after all statements are built, so failures in the
                // reads above need no rollback; if Begin fails, the status stays failure and
                // finally leaves the database alone.
                lnTransactionCommitStatus = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (lnTransactionCommitStatus == CEnumerator.ReturnCode.RetVal_FunctionFailure)
                {
                    return CEnumerator.ReturnCode.RetVal_FunctionFailure;
                }

                // All queued statements go through a single ExecuteSQL call; if it fails, the
                // return leaves the transaction open and the finally block rolls it back.
                if (oDBMgr.ExecuteSQL(laListSQL) != CEnumerator.ReturnCode.RetVal_Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 26)
                        , string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                        (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                    return lnRetVal;
                }

                // ManageTaskLevel runs inside the same transaction after the parent changes, so
                // its failure also rolls back every queued update.
                if (ManageTaskLevel(lnTaskID, CEnumerator.Task.Operations.UpdateID) != CEnumerator.ReturnCode.RetVal_Success)
                {
                    return lnRetVal;
                }

                if (lnTransactionCommitStatus == CEnumerator.ReturnCode.RetVal_Success)
                {
                    // The status is reset before End so that, whether the commit succeeds or
                    // fails, finally does not try to end or roll back this transaction again.
                    lnTransactionCommitStatus = CEnumerator.ReturnCode.RetVal_FunctionFailure;
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.RetVal_Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : ChangeTaskLevel" + "\t" + " Transaction Commit Failed", null);
                        return CEnumerator.ReturnCode.RetVal_FunctionFailure;
                    }
                }

                // Runs after the commit, outside the transaction, and its return code is not
                // checked.
                UpdateWBSLastAccess(CEnumerator.Objects.Task, lnTaskID);

                lnRetVal = CEnumerator.ReturnCode.RetVal_Success;


                #region Catch

            }
            catch (Exception Ex)
            {
                laListParam = new List<string>();

                laListParam.Add(Ex.Message);

                // The exception text becomes the message parameter; the finally block then rolls
                // back if a transaction is still open.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManagement, 1, laListParam),
                    string.Empty, CConstantBank.InValidValue, CConstantBank.InValidValue, string.Empty,
                    (int)CEnumerator.TaxPayingEntity.Consultant, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CConstantBank.FunctionFailure, null);
                lnRetVal = CEnumerator.ReturnCode.RetVal_FunctionFailure;

                #endregion

            }
            finally
            {
                // Success or validation failure commits a still-open transaction, and any other
                // code rolls it back; lnTransactionCommitStatus being success is what marks the
                // transaction as open.
                if (lnRetVal == CEnumerator.ReturnCode.RetVal_Success || lnRetVal == CEnumerator.ReturnCode.RetVal_ValidationFailure)
                {
                    if (lnTransactionCommitStatus == CEnumerator.ReturnCode.RetVal_Success)
                    {
                        lnTransactionCommitStatus = CEnumerator.ReturnCode.RetVal_FunctionFailure;
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.RetVal_Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ChangeTaskLevel" + "\t" + " Transaction Commit Failed", null);
                            lnRetVal = CEnumerator.ReturnCode.RetVal_FunctionFailure;
                        }
                    }
                }
                else if (lnTransactionCommitStatus == CEnumerator.ReturnCode.RetVal_Success)
                {
                    lnTransactionCommitStatus = CEnumerator.ReturnCode.RetVal_FunctionFailure;
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RetVal_Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : ChangeTaskLevel" + "\t" + " Transaction Rollback Failed", null);
                        lnRetVal = CEnumerator.ReturnCode.RetVal_FunctionFailure;
                    }
                }

                // Exit diagnostics run on every path, including early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                #region Dispose

                oDiag = null;
                oDBMgr = null;
                loDsData2 = null;
                loDsData1 = null;
                loDsForParm = null;
                laListParam = null;
                laListSQL = null;
                laList = null;

                #endregion
            }
            #endregion

            // Returns lnRetVal as finally may have changed it. The return statements inside the
            // try captured their value before finally ran, so finally cannot change those results.
            return lnRetVal;
        }

        #endregion

        /// <summary>
        /// To get DataSet schema for PasteTask.
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaPasteTask()
        {
            // Returns table and column definitions only, with no rows in them.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet1 = new DataSet();
            DataTable oDataTable = null;

            // There is no catch, so an exception while building the tables propagates after
            // finally logs the exit.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                                 
                //Create a local reference for our tools
                CTools oTools = new CTools(ref moBaton);


                oDataTable = new DataTable();

                oDataTable.TableName = "INPUT_MAIN";

                // Only each column's name and data type are evident here; what the two boolean
                // flags control is decided inside AddInputDataColumn.
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "CUT_COPY", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "WBS_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PARENT_ID", CEnumerator.DBManager.DataTypes.Int, true, false);

                oDataSet1.Tables.Add(oDataTable);


                // INPUT_PASTE_OPTIONS shares the PROCESS_ID column name with INPUT_MAIN, but no
                // relation is declared between the two tables.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PASTE_OPTIONS";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OPTIONS", CEnumerator.DBManager.DataTypes.Text, false, false);

                oDataSet1.Tables.Add(oDataTable);
                // The key is set after both tables are added; PROCESS_ID becomes the key of
                // INPUT_MAIN, so ADO.NET rejects a row whose PROCESS_ID is null or duplicated.
                oDataSet1.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet1.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                oDiag = null;
                oDataTable = null;
            }
            return oDataSet1;
        }

        /// <summary>
        /// To get DataSet schema for WBSFilter.
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaWBSFilter()
        {
            // Builds a single-table schema with no rows, in the same way as GetSchemaPasteTask.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet1 = new DataSet();
            DataTable oDataTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                //Create a local reference for our tools
                CTools oTools = new CTools(ref moBaton);


                oDataTable = new DataTable();

                oDataTable.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDataTable, "CONDITION", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "VALUE", CEnumerator.DBManager.DataTypes.Text, true, false);

                oDataSet1.Tables.Add(oDataTable);

                // CONDITION is the key, so each condition may appear at most once in the filter
                // input; adding a duplicate raises a ConstraintException.
                oDataSet1.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet1.Tables["INPUT_MAIN"].Columns["CONDITION"] };

            }
            finally
            {
                // Logs the exit even when building the schema throws, since this method has no
                // catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                oDiag = null;
                oDataTable = null;
            }
            return oDataSet1;
        }

        #endregion

    }
}
