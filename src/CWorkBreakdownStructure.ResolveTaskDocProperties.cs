/*
 * Keeps two kinds of derived task data in step with the work breakdown structure. ManageTaskLevel
 * finds a task's level as its parent's level plus one, rejecting anything above 12. It copies the
 * parent's LEVEL_CODE_n and LEVEL_DESC_n values for levels 0 to level-1 into the task, then writes
 * the task's own WBS code and name into its own level slot. ResolveTaskDocProperties reads two
 * property rows for a task and a document, and passes the non-empty values that differ to
 * CDocument.UpdateDocument. Both methods report problems by adding messages to moBaton.Messages,
 * return Failed unless every step succeeds, and log diagnosis start and finish around their work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Manages the WBS Task Level Properties
        /// </summary>
        /// <param name="iTaskId">Task ID associated with level</param>
        /// <param name="eOperations">Operation on Task Level</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ManageTaskLevel(int iTaskId, CEnumerator.Task.Operations eOperations)
        {
            // Diagnosis is started inside the try and finished in the finally block, so every
            // return path, including the early validation returns, logs a Finish.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failed;
            List<string> oErrors = null;
            List<string> oParameters = null;
            List<string> oSQLs = new List<string>();
            string sSQLStmt = string.Empty;

            // oDS holds filter parameters for single-field lookups, while oDs and dsDS hold query
            // results; the two DataSet variables in the Move_Down/Up/Copy branch keep the parent
            // row separate from the child-level query.
            DataSet oDS, oDs = null;
            DataSet dsDS = null;
            int iParentTaskLevel = -1;
            int iCurrentTaskLevel = -1;
            DataSet sSetStmt = null;
            int iParentId = -1;
            string sTaskName = string.Empty;
            string sWbsCode = string.Empty;
            int iChildLevels = -1;

            List<Wrench_DataContract.Utilities.SQL> SqlLists = null;
            string sSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDb = new CDBManager(ref moBaton);

                // Non-positive ids are rejected before any query runs; eRC is still Failed here,
                // so the caller gets Failed with a WBS message.
                if (iTaskId <= 0) //validate inputs
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2), string.Empty,
                                         -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                    return eRC;
                }

                switch (eOperations)
                {
                    // Add sets up a newly inserted task: it reads the task's parent, code and
                    // name, derives its level from the parent, and writes the full level path into
                    // the task row.
                    case CEnumerator.Task.Operations.Add:
                        oParameters = new List<string>();
                        oParameters.Add(iTaskId.ToString());

                        // The same WBS query 15 is used later without filtering to read every
                        // LEVEL_CODE_n/LEVEL_DESC_n column; here FilterFields narrows it to the
                        // three fields needed for the task itself.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 15), "PARENT_ID,TASK_NAME,WBS_CODE");

                        oDs = new DataSet();
                        SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                        SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                        oDs = oDb.GetData(SqlLists);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            //data is present but parent id is a textbox control holding a value, not a data control, so can be null.
                            int.TryParse(oDs.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentId);
                            // If the task row is not found, iParentId stays -1 and sTaskName and
                            // sWbsCode stay empty, so the task is treated as top level with blank
                            // code and name.
                            sTaskName = oDs.Tables[0].Rows[0]["TASK_NAME"].ToString();
                            sWbsCode = oDs.Tables[0].Rows[0]["WBS_CODE"].ToString();
                        }

                        // Only a real parent has a level to look up; for a top-level task
                        // iParentTaskLevel stays -1, so the new level works out to 0.
                        if (iParentId > 0)
                        {
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.dbNumber, iParentId.ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                            // If the lookup fails, a message is recorded but processing continues
                            // with iParentTaskLevel at -1, so the task is written as level 0.
                            if (oDb.GetFieldValue<int>("WBS_DETAILS", "TASK_LEVEL", ref iParentTaskLevel, oDS) != CEnumerator.ReturnCode.Succeeded)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 243), string.Empty,
                                                     -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                            }
                        }
                        // Example: a parent at level 2 gives the task level 3, so slots 0 to 2 are
                        // copied from the parent and slot 3 gets the task's own code and name.
                        iCurrentTaskLevel = (iParentTaskLevel + 1);

                        // Level 12 is the highest allowed; level 13 would need LEVEL_CODE_13, so
                        // the task is rejected before any write.
                        if (iCurrentTaskLevel > 12) //validate > max WBS level
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 341), string.Empty,
                                                 -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                            return eRC;
                        }

                        //copy parent levels to current task_id
                        sSQLStmt = string.Empty;
                        oParameters = new List<string>();
                        //parent_id is zero at start of project, so null/empty data will cause validation error in CSQLManager.GetSQL
                        oParameters.Add(iParentId.ToString());
                        // The unfiltered query returns the parent's whole row, including every
                        // LEVEL_CODE_n and LEVEL_DESC_n column that the loop below reads by name.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 15);

                        oDs = new DataSet();
                        SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                        SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                        oDs = oDb.GetData(SqlLists);

                        // sSetStmt is built up by MakeParm through ref; starting from null means
                        // no parameters from the earlier task lookup carry over.
                        sSetStmt = null;

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // Copies parent slots 0 to iCurrentTaskLevel-1. For a top-level task
                            // the level is 0, so the loop does not run and only the task's own
                            // slot is set.
                            for (int j = 0; j <= (iCurrentTaskLevel - 1); j++)
                            {
                                CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + j), CEnumerator.DBManager.DataTypes.dbString //multiline field code_type
                                                        , oDs.Tables[0].Rows[0]["LEVEL_CODE_" + j.ToString()].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                                CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + j), CEnumerator.DBManager.DataTypes.dbString
                                                        , oDs.Tables[0].Rows[0]["LEVEL_DESC_" + j.ToString()].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);
                            }
                        }
                        // The task's own slot is always written, even when the parent row was not
                        // found, so a task missing from the parent query still gets its code and
                        // name at its derived level.
                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + iCurrentTaskLevel.ToString()), CEnumerator.DBManager.DataTypes.dbString
                                                 , sWbsCode, CEnumerator.DBManager.DBOperators.dbEqual);

                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + iCurrentTaskLevel.ToString()), CEnumerator.DBManager.DataTypes.dbString
                                               , sTaskName, CEnumerator.DBManager.DBOperators.dbEqual);

                        // Turns the collected name/value parameters into one SET clause text, for
                        // example LEVEL_CODE_0 = '0', LEVEL_DESC_0 = 'PROJ'. The client time zone
                        // is passed along with the parameters.
                        sSQLStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, sSetStmt);

                        //@cSetStmt = LEVEL_CODE_0 = '0', LEVEL_DESC_0 = 'PROJ', LEVEL_CODE_1 = '1.3', LEVEL_DESC_1 = 'MAN TASK'

                        oParameters = new List<string>();
                        oParameters.Add(sSQLStmt);
                        oParameters.Add(iTaskId.ToString());

                        // Query 1003 takes the SET clause as its first parameter and the task id
                        // as its second.
                        string sUpdateSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1003, oParameters);

                        // A failed update returns Failed with an editor message. Nothing before
                        // this point wrote to the database, so an early return leaves the task row
                        // unchanged.
                        if (oDb.ExecuteSQL(sUpdateSql) != CEnumerator.ReturnCode.Succeeded)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EDITOR, 26), string.Empty,
                                                 -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                            return eRC;
                        }
                        break;

                    // Move rewrites only the task's own level slot, using the TASK_LEVEL already
                    // stored on the task; parent slots and child levels are not touched.
                    case CEnumerator.Task.Operations.Move:
                        oParameters = new List<string>();
                        oParameters.Add(iTaskId.ToString());

                        // Here iParentTaskLevel holds the task's own TASK_LEVEL, not a parent
                        // level; it stays -1 if the row is missing or the value does not parse.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 15), "TASK_LEVEL,TASK_NAME,WBS_CODE");

                        oDs = new DataSet();
                        SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                        SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                        oDs = oDb.GetData(SqlLists);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            //data is present but task_level is a textbox control holding a value, not a data control, so can be null.
                            int.TryParse(oDs.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iParentTaskLevel);
                            sTaskName = oDs.Tables[0].Rows[0]["TASK_NAME"].ToString();
                            sWbsCode = oDs.Tables[0].Rows[0]["WBS_CODE"].ToString();
                        }

                        // Unlike Add, there is no +1: the stored level is used as is, and it is
                        // not checked against the level-12 limit.
                        iCurrentTaskLevel = iParentTaskLevel;

                        sSetStmt = null;

                        // Empty code or name values are left out of the SET clause, so existing
                        // column values are kept rather than blanked.
                        if (sWbsCode.Length > 0)
                        {
                            CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + iCurrentTaskLevel.ToString()), CEnumerator.DBManager.DataTypes.dbString
                                                 , sWbsCode, CEnumerator.DBManager.DBOperators.dbEqual);
                        }

                        if (sTaskName.Length > 0)
                        {
                            CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + iCurrentTaskLevel.ToString()), CEnumerator.DBManager.DataTypes.dbString
                                               , sTaskName, CEnumerator.DBManager.DBOperators.dbEqual);
                        }

                        // When both values are empty, nothing is written and the method still
                        // returns Succeeded.
                        if (sSetStmt != null)
                        {
                            sSQLStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, sSetStmt);

                            oParameters = new List<string>();
                            oParameters.Add(sSQLStmt.ToString());
                            oParameters.Add(iTaskId.ToString());
                            // This branch uses WBS query 1133 with the SET clause and task id, not
                            // the 1003 update used by Add and by the Move_Down/Up/Copy branch.
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1133, oParameters));

                            if (oSQLs.Count > 0)
                            {
                                // A failure here returns Failed without adding a message of its
                                // own; any message comes from ExecuteSQL.
                                if (oDb.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Succeeded)
                                {
                                    return eRC;
                                }
                            }
                        }
                        break;

                    // These three operations run the same per-row rebuild: for each task returned
                    // by query 224 for the given id, the level is recomputed from its parent, the
                    // parent's path is copied, and slots below the task are cleared.
                    case CEnumerator.Task.Operations.Move_Down:
                    case CEnumerator.Task.Operations.Move_Up:
                    case CEnumerator.Task.Operations.Copy:
                        oParameters = new List<string>();
                        oParameters.Add(iTaskId.ToString());

                        // Query 224 takes the starting task id, and every row it returns is
                        // handled as its own task.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 224);

                        oDs = new DataSet();
                        SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                        SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                        oDs = oDb.GetData(SqlLists);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // Rows are handled in the order the query returns them. Each task's
                            // parent level is read fresh from WBS_DETAILS, so a parent updated
                            // earlier in this loop gives its new level to its children.
                            for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                            {
                                // iTaskId is overwritten with each row's task id. The update at
                                // the end of the loop body targets that row's task, not the id
                                // passed in.
                                int.TryParse(oDs.Tables[0].Rows[i]["TASK_ID"].ToString(), out iTaskId);
                                int.TryParse(oDs.Tables[0].Rows[i]["PARENT_ID"].ToString(), out iParentId);
                                sTaskName = oDs.Tables[0].Rows[i]["TASK_NAME"].ToString();
                                sWbsCode = oDs.Tables[0].Rows[i]["WBS_CODE"].ToString();

                                // Reset for each row so a level from the previous row cannot leak
                                // into a top-level task or a failed lookup.
                                iParentTaskLevel = -1;
                                iChildLevels = -1;

                                // A parent id of 0 or less, including an unparsable value left at
                                // 0, counts as top level, so the task gets level 0.
                                if (iParentId > 0) //not top-level
                                {
                                    oDS = new DataSet();
                                    CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.dbNumber, iParentId.ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                                    if (oDb.GetFieldValue<int>("WBS_DETAILS", "TASK_LEVEL", ref iParentTaskLevel, oDS) != CEnumerator.ReturnCode.Succeeded)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 243), string.Empty,
                                                             -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                                    }
                                }

                                // The new level is computed before the range check below, because
                                // the copy loop needs it first.
                                iCurrentTaskLevel = (iParentTaskLevel + 1);

                                //copy parent levels to current task_id
                                sSQLStmt = string.Empty;
                                oParameters = new List<string>();
                                oParameters.Add(iParentId.ToString());
                                // oParameters now holds only the parent id. It is used again for
                                // query 225 further down.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 15);

                                dsDS = new DataSet();
                                SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                                SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                                dsDS = oDb.GetData(SqlLists);

                                //null the set no matter what, so previous structure sets are canceled
                                sSetStmt = null;

                                // If the parent row is not found, no parent slots are copied; only
                                // the task's own slot and the cleared child slots are written.
                                if (dsDS != null && dsDS.Tables.Count > 0 && dsDS.Tables[0].Rows.Count > 0)
                                {
                                    for (int j = 0; j <= (iCurrentTaskLevel - 1); j++)
                                    {
                                        // Stops the copy before it reads a LEVEL_CODE_13 column.
                                        // Example: a parent at level 13 gives level 14, and j
                                        // reaches 13, so Failed is returned here; a level of
                                        // exactly 13 passes the loop and is caught below.
                                        if (j > 12)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 341), string.Empty,
                                                                 -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                                            return eRC;
                                        }

                                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + j), CEnumerator.DBManager.DataTypes.dbString //multiline field code_type
                                                                , dsDS.Tables[0].Rows[0]["LEVEL_CODE_" + j.ToString()].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + j), CEnumerator.DBManager.DataTypes.dbString
                                                                , dsDS.Tables[0].Rows[0]["LEVEL_DESC_" + j.ToString()].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);
                                    }
                                }

                                // Same limit as in Add. Rows already updated earlier in this loop
                                // stay written when a later row fails here.
                                if (iCurrentTaskLevel > 12) //validate > max WBS level
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 341), string.Empty,
                                                         -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                                    return eRC;
                                }

                                // Slot iCurrentTaskLevel takes the row's own WBS code and task
                                // name, as in Add.
                                CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + iCurrentTaskLevel), CEnumerator.DBManager.DataTypes.dbString
                                                         , sWbsCode, CEnumerator.DBManager.DBOperators.dbEqual);

                                CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + iCurrentTaskLevel), CEnumerator.DBManager.DataTypes.dbString
                                                       , sTaskName, CEnumerator.DBManager.DBOperators.dbEqual);

                                // Query 225 is run with the parent id left in oParameters and is
                                // expected to return a MAX_LEVEL value; slots from the task's
                                // level + 1 up to that value are blanked.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 225);

                                dsDS = new DataSet();
                                SqlLists = new List<Wrench_DataContract.Utilities.SQL>();
                                // SqlLists and dsDS are rebuilt so the parent row read above is
                                // not reused as the MAX_LEVEL result.
                                SqlLists.Add(new Wrench_DataContract.Utilities.SQL() { Query = sSQL, Parameter = oParameters });
                                dsDS = oDb.GetData(SqlLists);

                                if (dsDS != null && dsDS.Tables.Count > 0 && dsDS.Tables[0].Rows.Count > 0)
                                {
                                    //data is present but max_level is a textbox control holding a value, not a data control, so can be null.
                                    int.TryParse(dsDS.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iChildLevels);

                                    // Example: task level 3 and MAX_LEVEL 5 clear slots 4 and 5.
                                    // If MAX_LEVEL does not parse, iChildLevels stays -1 and
                                    // nothing is cleared.
                                    for (int j = (iCurrentTaskLevel + 1); j <= iChildLevels; j++)
                                    {
                                        // Any slot above 12 ends the method with Failed before a
                                        // SET parameter is added for a column that does not exist.
                                        if (j > 12)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 341), string.Empty,
                                                                 -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                                            return eRC;
                                        }

                                        // An empty string is written rather than a null, so the
                                        // cleared slots hold empty text.
                                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_CODE_" + j), CEnumerator.DBManager.DataTypes.dbString
                                                                , "", CEnumerator.DBManager.DBOperators.dbEqual);

                                        CSQLManager.MakeParm(ref sSetStmt, ("LEVEL_DESC_" + j), CEnumerator.DBManager.DataTypes.dbString
                                                                , "", CEnumerator.DBManager.DBOperators.dbEqual);
                                    }
                                }

                                // sSQLStmt first holds the SET clause and is then reused for the
                                // full update statement built from it.
                                sSQLStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, sSetStmt);

                                oParameters = new List<string>();
                                oParameters.Add(sSQLStmt.ToString());
                                oParameters.Add(iTaskId.ToString());

                                // Same update as in Add (query 1003), applied to this row's task
                                // id.
                                sSQLStmt = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1003, oParameters);

                                // Returns on the first failed row; earlier rows keep their updates
                                // and later rows are not processed.
                                if (oDb.ExecuteSQL(sSQLStmt) != CEnumerator.ReturnCode.Succeeded)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EDITOR, 26), string.Empty,
                                                         -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                                    return eRC;
                                }
                            }
                        }
                        break;

                    default:
                        // Any other operation returns Unknown at once; no query runs and eRC is
                        // never set to Succeeded.
                        return CEnumerator.ReturnCode.Unknown; // no processing needed, but not an error
                }
                // Reached only when the selected branch finishes without an early return,
                // including Add or Move with no data found.
                eRC = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception ex)
            {
                // Any exception becomes a DATABASE message carrying ex.Message, and the method
                // returns Failed because eRC was not changed.
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 1, oErrors), string.Empty,
                                     -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // Runs after every return inside the try, so the Finish diagnosis matches the
                // Start call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                //set release to nothing
                oDiag = null;
                oSQLs = null;
                oDb = null;
                oDS = null;
                dsDS = null;
                oParameters = null;
                oErrors = null;
            }
            return eRC;
        }

        /// <summary>
        /// moves task document properties of parent, if exists
        /// </summary>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ResolveTaskDocProperties(int iTaskID, int iDocID, CEnumerator.Objects eObjectType)
        {
            // docProp is used both to get the update schema and to submit the change, so one
            // CDocument instance serves the whole call.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failed;
            CDocument docProp = new CDocument(ref moBaton);
            List<string> oErrors = null;
            List<string> oParameters = null;
            List<string> oSQLs = new List<string>();
            DataSet oDS;
            DataSet oDataSet = null;
            DataRow drNewRow = null;
            int iSource = 0;
            int iTarget = 0;
            int iValue = 0;
            bool blnData = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Only Task and PlanID object types are accepted; with any other type, or a
                // non-positive id, the method returns Failed with a message.
                if (iTaskID <= 0 || iDocID <= 0
                || ((eObjectType != CEnumerator.Objects.Task) && (eObjectType != CEnumerator.Objects.PlanID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2), string.Empty,
                                         -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
                    return eRC;
                }

                CDBManager dbm = new CDBManager(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(iTaskID.ToString());
                oParameters.Add(iDocID.ToString());
                // Query 213 takes the task id and then the document id, and must return a pair of
                // property rows to compare.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 213, oParameters)); //property propagations

                oDS = new DataSet();
                oDS = dbm.GetData(oSQLs);

                // Anything other than exactly two rows returns Unknown with no message, and no
                // update is tried.
                if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count != 2)
                {
                    eRC = CEnumerator.ReturnCode.Unknown;
                    return eRC;
                }

                // For a plan, row 1 is the source and row 0 is the target; a task sets its own
                // below. The document's schema and new row are built for both.
                if (eObjectType == CEnumerator.Objects.PlanID || eObjectType == CEnumerator.Objects.Task)
                {
                    // Defaults for a plan: copy from row 1 into the values sent for row 0's side.
                    iSource = 1;
                    iTarget = 0;

                    oDataSet = new DataSet();
                    // The schema comes from CDocument; the new row built here is the only row the
                    // update carries.
                    oDataSet = docProp.GetSchemaUpdateDocument();

                    //new field added to AddUpdateDoc
                    if (!oDataSet.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    {
                        // Two columns are added when the schema lacks them, so the assignments at
                        // the end cannot fail on a missing column.
                        oDataSet.Tables["INPUT_MAIN"]
                            .Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                    }

                    if (!oDataSet.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDataSet.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }
                    // The row is only created here; it is added to INPUT_MAIN later, and only if
                    // at least one value was set.
                    drNewRow = oDataSet.Tables["INPUT_MAIN"].NewRow();
                    drNewRow["PROCESS_ID"] = 1;
                    drNewRow["IDOC_ID"] = iDocID;
                }

                // For a task, row 0 is the source and row 1 is the target.
                if (eObjectType == CEnumerator.Objects.Task)
                {
                    // A task uses the opposite direction: row 0 is the source and row 1 the
                    // target.
                    iSource = 0;
                    iTarget = 1;
                }

                // Columns are matched by position in the result and by name in the update row, so
                // every compared column except OBJECT must also exist in INPUT_MAIN.
                for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
                {
                    //skip parent field if is empty or same as is on child
                    if ((oDS.Tables[0].Rows[iSource][i].ToString().Length > 0)
                    && (!(oDS.Tables[0].Rows[iSource][i].Equals(oDS.Tables[0].Rows[iTarget][i])))
                    && (oDS.Tables[0].Columns[i].ColumnName != "OBJECT"))
                    {
                        // GENO_KEY is copied only as a positive integer. A value that does not
                        // parse, or is 0 or less, is skipped and does not count as data.
                        if (oDS.Tables[0].Columns[i].ColumnName == "GENO_KEY")
                        {
                            iValue = 0;
                            int.TryParse(oDS.Tables[0].Rows[iSource][i].ToString(), out iValue);
                            // Example: a source GENO_KEY of "7" different from the target's is
                            // written as 7; a source "0" leaves the column unset.
                            if (iValue > 0)
                            {
                                drNewRow[oDS.Tables[0].Columns[i].ColumnName] = iValue;
                                blnData = true;
                            }
                        }
                        else
                        {
                            // All other columns are copied as their string form. Empty source
                            // values were already skipped above, so a blank never replaces a
                            // target value.
                            drNewRow[oDS.Tables[0].Columns[i].ColumnName] = oDS.Tables[0].Rows[iSource][i].ToString();
                            blnData = true;
                        }
                    }
                }

                // With no differing values, no update runs and the method still returns Succeeded.
                if (blnData)
                {   //new field added to AddUpdateDoc proc
                    // Both skip flags are set on every propagated row, so the document update runs
                    // without edit-security and custom-property handling.
                    drNewRow["SKIP_EDIT_SECURITY"] = 1;
                    drNewRow["SKIP_CUSTOM_PROPERTY"] = 1;
                    oDataSet.Tables["INPUT_MAIN"].Rows.Add(drNewRow);
                    // AcceptChanges marks the new row as Unchanged before the DataSet is passed to
                    // UpdateDocument.
                    oDataSet.AcceptChanges();

                    // Only a Failed result stops the method; any other return code from
                    // UpdateDocument is treated as success.
                    if (docProp.UpdateDocument(oDataSet, false) == CEnumerator.ReturnCode.Failed) //skip security check for this update
                    {
                        return eRC;
                    }
                }
                // Also reached when every source value was empty or already matched the target.
                eRC = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing column during assignment, become a WBS message
                // with the exception text, and the method returns Failed.
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oErrors), string.Empty,
                                     -1, -1, string.Empty, oMsgType: CEnumerator.MessageType.Code, oResultCode: CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // The Finish diagnosis is logged on every path, including the early Unknown and
                // Failed returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                
                //set release to nothing
                oDiag = null;
                oErrors = null;
                oParameters = null;
                docProp = null;
                oSQLs = null;
                oDataSet = null;
                oDS = null;
            }
            return eRC;
        }
    }
}
