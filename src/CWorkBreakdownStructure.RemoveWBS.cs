/*
 * Deletes a work breakdown structure and keeps summary progress in step with task changes,
 * reporting every failure as a WARNING message on moBaton and a FAILED return code. RemoveWBS
 * reads the structure's tasks and removes them one at a time through ManageTask, deepest
 * TASK_LEVEL first. It then deletes the header and its linked records in one batch and logs the
 * deletion. ValidateRemoveWBS runs the delete permission, project manager and count checks,
 * gathering every failing reason before it answers. UpdateSummaryTaskDetailsForTask walks from a
 * task up through its parents, refreshing each parent, and then recomputes the structure's overall
 * percentage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Private Methods"
        private CEnumerator.ReturnCode UpdateSummaryTaskDetailsForTask(int iTaskId, bool bUpdateImmediateParentOnly = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;

            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.FAILED;

            DataSet oDs = null;
            DataSet oDsWP = null;
            DataSet oDsParents = new DataSet();

            string sSQL = string.Empty;
            List<string> lstParm = null;
            List<string> lstADO = null;

            int iParentId = 0;
            int iTaskLvl = 0;
            int iIsSummary = 0;
            int iWBSId = -1;
            int iWBSLvl = -1;
            int iCalcProgress = 0;

            bool bFailedOnParentUpdate = false;

            decimal dPercentComplete = 0;

            List<Wrench_DataContract.Utilities.SQL> lstSQL = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);

                // Ids below 1 are rejected before any database work, so the walk below always
                // starts from a real task id.
                if (iTaskId < 1)
                {
                    //Log this as an exception
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);

                    return CEnumerator.ReturnCode.FAILED;
                }

                oDBManager = new CDBManager(ref moBaton);

                #region "Get details related to the child tasks"

                lstParm = new List<string>();
                lstParm.Add(iTaskId.ToString());

                
                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();

                // Only the listed columns are kept from WBS query 4; the row gives the task's
                // level, which sets how many parents the loop climbs, and its WBS id, which the
                // later lookups need.
                lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4), "IS_SUMMARY,PERCENT_COMPLETED,TASK_LEVEL,WBS_ID"),
                    Parameter = lstParm
                });

                oDs = oDBManager.GetData(lstSQL);

                if (oDs == null || oDs.Tables.Count < 1)
                {
                    //Log this as an exception
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return CEnumerator.ReturnCode.FAILED;
                }

                if (oDs.Tables[0].Rows.Count < 1)
                {
                    //Log this as an exception
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return CEnumerator.ReturnCode.FAILED;
                }

                // int.TryParse writes 0 when a value cannot be parsed, so an unreadable WBS_ID
                // leaves iWBSId at 0 rather than its initial -1.
                int.TryParse(oDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                int.TryParse(oDs.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLvl);
                int.TryParse(oDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId);

                #endregion

                #region "Get details related to the WBS level"

                lstParm = new List<string>();
                lstParm.Add(iWBSId.ToString());

                
                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 36),
                    Parameter = lstParm
                });

                // The first TASK_LEVEL of query 36 becomes the WBS level; with no row iWBSLvl
                // stays -1, and only a value above 0 later selects query 226.
                oDsParents = oDBManager.GetData(lstSQL);

                if (oDsParents != null && oDsParents.Tables.Count > 0 && oDsParents.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsParents.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iWBSLvl);
                }

                #endregion

                #region "Get the calculation priority"
                // Replaced right away by GetData; the reset only clears the result of the previous
                // lookup.
                oDsParents = new DataSet();

                lstParm = new List<string>();
                lstParm.Add(iWBSId.ToString());

                
                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1), "CALC_PROGRESS_BASED_ON"),
                    Parameter = lstParm
                });

                // CALC_PROGRESS_BASED_ON selects the progress queries used in the loop and in the
                // final percentage; with no row it stays 0 and the 0 branches are taken.
                oDsParents = oDBManager.GetData(lstSQL);

                if (oDsParents != null && oDsParents.Tables.Count > 0 && oDsParents.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsParents.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iCalcProgress);
                }

                #endregion

                // The loop runs once per level above the task: a task at level 3 gives passes 2, 1
                // and 0, which refresh its parent, grandparent and great-grandparent. At level 0
                // or below the loop is skipped entirely.
                int iIteration = iTaskLvl;

                iIteration--;

                for (; iIteration > -1; iIteration--)
                {
                    lstParm = new List<string>();
                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();

                    // Cleared before MakeParm, which takes it by ref, so each pass builds its
                    // filter for the current iTaskId from an empty start.
                    oDsWP = null;

                    CSQLManager.MakeParm(ref oDsWP, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // PARENT_ID of the current task is read from WBS_DETAILS; a failed lookup
                    // stops the whole walk at once.
                    if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "PARENT_ID", ref iParentId, oDsWP) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        //Log this as an exception
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                        return CEnumerator.ReturnCode.FAILED;
                    }

                    // A failed status update does not stop the walk; it is remembered so the
                    // progress statements still run and the method ends FAILED.
                    if (UpdateSummaryTaskStatus(iParentId) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        enumReturnCode = CEnumerator.ReturnCode.FAILED;

                        bFailedOnParentUpdate = true;
                    }

                    lstParm = new List<string>();
                    lstParm.Add(iParentId.ToString());

                    // Value 1 adds query 1009 and value 0 adds query 1102; any other value adds
                    // neither, so only 1140 and 1010 run for the parent.
                    if (iCalcProgress == 1)
                    {
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1009),
                            Parameter = lstParm
                        });
                    }

                    if (iCalcProgress == 0)
                    {
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1102),
                            Parameter = lstParm
                        });
                    }

                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1140),
                        Parameter = lstParm
                    });

                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1010),
                        Parameter = lstParm
                    });

                    // Each statement goes to ExecuteSQL on its own, in list order; the first
                    // failure returns FAILED, and statements already executed for this parent or
                    // for lower parents are not undone here.
                    for (int iIndex = 0; iIndex < lstSQL.Count; iIndex++)
                    {
                        if (oDBManager.ExecuteSQL(new List<Wrench_DataContract.Utilities.SQL> { lstSQL[iIndex] }) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }

                    // With bUpdateImmediateParentOnly set, only the first parent is refreshed and
                    // the WBS percentage step below is skipped.
                    if (bUpdateImmediateParentOnly)
                    {
                        if (!bFailedOnParentUpdate)
                        {
                            enumReturnCode = CEnumerator.ReturnCode.SUCCESS;
                        }

                        return enumReturnCode;
                    }

                    // The parent becomes the current task, so the next pass looks up the next
                    // level up.
                    iTaskId = iParentId;
                }

                // When the loop was skipped because the level was 0 or below, this block still
                // runs unless bUpdateImmediateParentOnly is set. In that case the method simply
                // ends with SUCCESS.
                if (!bUpdateImmediateParentOnly)
                {
                    #region "Update WBS Detials"

                    sSQL = string.Empty;

                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();

                    lstADO = new List<string>();
                    lstADO.Add(iWBSId.ToString());

                    // Query choice: calculation mode 1 uses 196, mode 0 with a WBS level above 0
                    // uses 226, and mode 0 otherwise uses 197. Other modes select no query.
                    if (iCalcProgress == 1)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 196);
                    }
                    else if (iCalcProgress == 0 && iWBSLvl > 0)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 226);
                    }
                    else if (iCalcProgress == 0)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 197);
                    }

                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = sSQL,
                        Parameter = lstADO
                    });

                    oDsParents = new DataSet();

                    oDsParents = oDBManager.GetData(lstSQL);

                    if (oDsParents != null && oDsParents.Tables.Count > 0 && oDsParents.Tables[0].Rows.Count > 0)
                    {
                        // PERCENTAGE stays 0 when no row comes back. Values above 100 are capped,
                        // so 112.5 is stored as 100; values below 0 are left as they are.
                        decimal.TryParse(oDsParents.Tables[0].Rows[0]["PERCENTAGE"].ToString(), out dPercentComplete);

                        if (dPercentComplete > 100)
                        {
                            dPercentComplete = 100;
                        }
                    }

                    // The percentage is written only when moBaton has no command or its command
                    // carries no transaction. Under an open transaction the computed value is not
                    // stored by this method.
                    if (moBaton.moCMD == null || moBaton.moCMD.Transaction == null)
                    {
                        lstADO = new List<string>();
                        lstADO.Add(dPercentComplete.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        lstADO.Add(iWBSId.ToString());

                        // The percentage and id are formatted straight into the statement text
                        // instead of being passed as parameters. The invariant culture keeps a dot
                        // as the decimal separator under any current culture.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1020, lstADO);

                        lstSQL = new List<Wrench_DataContract.Utilities.SQL>();

                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = sSQL
                        });

                        if (oDBManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }
                    #endregion
                }

                // Success needs every parent status update in the walk to have succeeded;
                // statement failures have already returned FAILED.
                if (!bFailedOnParentUpdate)
                {
                    enumReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }

            catch (Exception ex)
            {
                
                // The exception text becomes the parameter of WBS message 1, and the return value
                // stays FAILED.
                lstParm = new List<string>();
                lstParm.Add(ex.Message);


                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lstParm), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);

            }
            finally
            {
                // The exit trace is recorded on every path, including the early returns inside the
                // try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITED);

                oDiagnostics = null;
                oDBManager = null;

                oDsWP = null;
                oDs = null;

                lstADO = null;
                lstParm = null;

                oDsParents = null;
            }

            return enumReturnCode;
        }

        /// <summary>
        /// Answers whether the WBS named in INPUT_MAIN may be deleted by the current login.
        /// Permission, project manager and count checks each clear bValid independently, so one
        /// call collects all of their messages. Only a failed count query stops the checks early.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveWBS(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.FAILED;

            DataSet oDsTemp = null;
            DataSet oDsDetails = null;

            List<string> lstADO = null;
            List<string> lstParm = null;
            List<string> lstTemp = null;

            bool bValid = true;

            int iWBSId = -1;
            int iCount = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);

                // If the input has tables but none named INPUT_MAIN, the indexer yields null and
                // reading Rows throws; the catch block then logs the error and FAILED is returned.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    //Log this as an exception
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSId);

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // A denied DELETE permission only clears bValid and adds no message here; the
                // checks below still run.
                if (oSecurity.CheckSecurity<CEnumerator.WorkBreakdownStructure.Security>(CEnumerator.Objects.WBS, iWBSId, CEnumerator.WorkBreakdownStructure.Security.DELETE, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    bValid = false;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsDetails = new DataSet();

                lstADO = new List<string>();
                lstParm = new List<string>();

                lstParm.Add(iWBSId.ToString());

                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1, lstParm));

                // This overload takes finished SQL strings, with the WBS id already placed into
                // the text by GetSQL.
                oDsDetails = oDBManager.GetData(lstADO);

                // An empty PROJECT_MANAGER lets the delete through. A different name blocks it,
                // and the comparison is ordinal and case-sensitive, so a login differing only in
                // letter case is refused.
                if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0 && oDsDetails.Tables[0].Rows[0]["PROJECT_MANAGER"].ToString().Length > 0 && !oDsDetails.Tables[0].Rows[0]["PROJECT_MANAGER"].ToString().Equals(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 324, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    bValid = false;
                }

                lstADO = new List<string>();
                lstParm = new List<string>();

                lstParm.Add(iWBSId.ToString());

                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 54, lstParm));

                oDsTemp = oDBManager.GetData(lstADO);

                // A missing result from query 54 ends validation at once with FAILED, unlike the
                // other checks.
                if (oDsTemp == null || oDsTemp.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }

                // No row counts as zero; any CNT above 0 blocks the delete with WBS message 71.
                if (oDsTemp.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["CNT"].ToString(), out iCount);

                    if (iCount > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 71, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                        bValid = false;
                    }
                }

                // SUCCESS only when the permission check, the manager check and the count check
                // all passed.
                if (bValid)
                {
                    enumReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }

            catch (Exception ex)
            {
                lstTemp = new List<string>();
                lstTemp.Add(ex.Message);

                // An exception leaves the result FAILED and carries its message into WBS message
                // 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lstTemp), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITED);

                oDiagnostics = null;

                oDsTemp = null;
                oDsDetails = null;

                lstADO = null;
                lstParm= null;
                lstTemp= null;
            }

            return enumReturnCode;
        }

        #endregion

        #region "Public Methods"
        /// <summary>
        /// Method to Remove/Delete one Work Breakdown Structure
        /// </summary>
        /// <param name="oDsInput">
        /// WBS InPut: 
        /// WBS ID : <see cref="System.Int32"/>: int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString()): MANDATORY 
        /// </param>
        /// <returns>CEnumerator.ReturnCode</returns>
        /// <remarks>
        /// WBS Remove must do the following:
        /// -Check the Tasks underneath this WBS
        /// -Remove the Tasks if any Tasks exist underneath the WBS
        /// -Remove the WBS and its links
        /// </remarks>
        public CEnumerator.ReturnCode RemoveWBS(DataSet oDsInput)
        {
            // The structure is removed even if some task removals fail. In that case the method
            // still returns FAILED after the deletion.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CTools oTools;

            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.FAILED;

            DataSet oDsWBSInput = null;
            DataSet oDsQueryResults = null;
            DataSet oDsDataSet = null;

            DataTable oDtProcessDetails = null;

            bool bValid = true;
            string sRawText = string.Empty;

            List<string> lstADO = null;
            List<string> lstParm = null;
            List<string> lstErrors = null;
            List<string> lstXImpacts = null;

            int iWBSId = -1;
            int iLatestWBSRev = 0;
            int iTaskId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);

                // Same input rule as ValidateRemoveWBS: a null dataset, no tables or an empty
                // INPUT_MAIN returns FAILED before anything is deleted.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    //Log this as an exception
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSId);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #region "Get all tasks in this WBS"

                lstADO = new List<string>();

                lstParm = new List<string>();
                lstParm.Add(iWBSId.ToString());

                // Query 45 for this WBS, narrowed to the task id, name and level columns; only
                // TASK_ID is read below.
                lstADO.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 45, lstParm), "TASK_ID,TASK_NAME,TASK_LEVEL"));

                oDsQueryResults = oDBManager.GetData(lstADO);

                if (oDsQueryResults == null || oDsQueryResults.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }

                // The loop reads rows through DefaultView, so tasks are removed in falling
                // TASK_LEVEL order. For example, levels 1, 3 and 2 are processed as 3, 2, 1.
                oDsQueryResults.Tables[0].DefaultView.Sort = "TASK_LEVEL DESC";

                #endregion

                #region "Remove all tasks"
                // Immediately replaced by the table from CreateTableProcessDetails.
                oDtProcessDetails = new DataTable();

                oDtProcessDetails = oTools.CreateTableProcessDetails();

                // The removal schema supplies INPUT_MAIN, and merging adds the process details
                // table. That table builds up across the loop and is copied back to the caller
                // afterward.
                oDsDataSet = GetSchemaRemoveTask();

                oDsDataSet.Merge(oDtProcessDetails);


                for (int iIndex = 0; iIndex < oDsQueryResults.Tables[0].Rows.Count; iIndex++)
                {
                    int.TryParse(oDsQueryResults.Tables[0].DefaultView[iIndex]["TASK_ID"].ToString(), out iTaskId);
                    
                    // INPUT_MAIN holds exactly one row per ManageTask call; it is cleared after
                    // each call so the next task is not removed twice.
                    var newRow = oDsDataSet.Tables["INPUT_MAIN"].NewRow();

                    newRow["PROCESS_ID"] = 1;
                    newRow["TASK_ID"] = iTaskId;

                    oDsDataSet.Tables["INPUT_MAIN"].Rows.Add(newRow);

                    // A failed removal only clears bValid; the remaining tasks are still
                    // attempted.
                    if (ManageTask(ref oDsDataSet, CEnumerator.Task.Operations.REMOVE) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        bValid = false;
                    }

                    oDsDataSet.Tables["INPUT_MAIN"].Rows.Clear();
                }

                // The process details table is first added to the caller's dataset. The rows
                // gathered during task removal are then merged into it, so the caller can read
                // per-task results.
                oDsInput.Merge(oDtProcessDetails);
                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsDataSet.Tables["PROCESS_DETAILS"]);

                #endregion

                #region "Get WBS details"

                lstADO = new List<string>();

                lstParm = new List<string>();
                lstParm.Add(iWBSId.ToString());

                sRawText = "WBS_ID,WBS_REF_NO,WBS_NAME,STATUS,WBS_REVNO,ORDER_ID,TENANT_ID,LAST_EDITED_BY,LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,CLOSED_BY,CLOSED_ON,REVISED_BY,REVISED_ON,REVISED_REASON,REMARKS,LOCKED_BY,LOCKED_ON";

                lstADO.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1, lstParm), sRawText));

                oDsWBSInput = oDBManager.GetData(lstADO);

                // By this point the tasks are already removed, so a missing header here returns
                // FAILED with the tasks gone and the header left in place.
                if (oDsWBSInput == null || oDsWBSInput.Tables.Count < 1 || oDsWBSInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }

                // The latest revision number is kept only for the deletion log entry.
                int.TryParse(oDsWBSInput.Tables[0].Rows[0]["WBS_REVNO"].ToString(), out iLatestWBSRev);

                #endregion

                #region "Remove WBS and Revision History"

                // Reset so MakeParm builds the delete parameters from the header row alone, not
                // from the task removal dataset.
                oDsDataSet = null;

                var oDr = oDsWBSInput.Tables[0].Rows[0];

                lstADO = new List<string>();

                CSQLManager.MakeParm(ref oDsDataSet, oDr);

                // The header delete is produced by the named statement WBS_HEADER_DEL from the
                // parameters made from the header row's columns.
                lstADO.Add(CSQLManager.GetSQL("WBS_HEADER_DEL", oDsDataSet));

                lstParm = new List<string>();
                lstParm.Add(iWBSId.ToString());

                // Queries 2040, 2005 and 2048 each receive just the WBS id, and the XGATE query
                // 2022 receives the literal 6 followed by the WBS id.
                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2040, lstParm));

                //remove StageGate-WBS link

                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2005, lstParm));

                //Item has been Xsponsored before. Revert has to happen
                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2048, lstParm));

                lstXImpacts = new List<string>();
                lstXImpacts.Add(6.ToString());
                lstXImpacts.Add(iWBSId.ToString());

                lstADO.Add(CSQLManager.GetSQL(CEnumerator.Modules.XGATE, 2022, lstXImpacts));

                // All five statements go to ExecuteSQL in a single call, unlike the per-statement
                // calls in UpdateSummaryTaskDetailsForTask; on failure nothing is logged.
                if (oDBManager.ExecuteSQL(lstADO) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
                    return enumReturnCode;
                }


                // Logged only after the delete batch succeeded, using the revision number read
                // from the header.
                LogOperation(CEnumerator.LogOperations.DELETE, CEnumerator.Objects.WBS, iWBSId, iLatestWBSRev, "WBS deleted.");

                #endregion

                // bValid reflects only the task removals; a clean header delete after a failed
                // task removal still returns FAILED.
                if (bValid)
                {
                    enumReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }

            catch (Exception ex)
            {
                lstErrors = new List<string>();
                lstErrors.Add(ex.Message);

                // An exception at any step after some tasks or records were removed leaves those
                // changes in place and returns FAILED.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lstErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.WARNING, null, CEnumerator.ReturnCode.FAILED);
            }

            finally
            {
                // The exit trace runs on every path, including each early return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITED);

                oDiagnostics = null;
                oTools= null;
                oDBManager = null;

                oDsWBSInput = null;
                oDsDataSet = null;
                oDsQueryResults = null;

                lstParm = null;
                lstErrors = null;
                lstADO = null;

                oDtProcessDetails= null;
                lstXImpacts = null;
            }

            return enumReturnCode;
        }

        #endregion
    }
}
