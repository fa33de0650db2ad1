/*
 * Enumerates paths through a configured workflow by walking stage links recursively, appending
 * each link taken as a row to a caller-owned DataTable tagged with a path id and a serial number
 * within that path. PathFinder fetches the successor and/or predecessor links of the source stage
 * through GetLinkedStages, adds each acceptable link to the current path and calls itself from
 * that link's destination stage. Every level shares the table, the path counter and the serial
 * counter through ref parameters. A second or later link out of one stage forks a new path id that
 * starts with a copy of the rows the path held when the call began. When a link is refused, every
 * row of the current path id is deleted, and each level's finally block commits the table with
 * AcceptChanges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{

    public partial class CWorkflow
    {
        /// <summary> 
        /// This method is use to identify linked stages available in configured workflow
        /// </summary> 
        /// <param name="roDtStages">DataTable about available stage</param>
        /// <param name="iWFTeamId">WF team id</param>
        /// <param name="iSourceStageId">Source stage id between which will find stages</param>
        /// <param name="ePredecessor_Successor">What types of stages will check. Options are provided in Predecessor_Successor enum</param>
        /// <param name="iPathId">Id for unique path</param>
        /// <param name="iPathStageSlNo">Unique serial number in the path</param>
        /// <param name="iRunId">Run id</param>
        /// <param name="iTargetStageId">Stop processing if reach this stage</param>
        /// <param name="oDsActiveStageDetails">Active stage details of the run</param>
        /// <returns>An enum CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode PathFinder(ref DataTable roDtStages, int iWFTeamId, int iSourceStageId, CEnumerator.Workflow.Predecessor_Successor ePredecessor_Successor, ref int iPathId, ref int iPathStageSlNo, int iRunId = 0, int iTargetStageId = 0, DataSet oDsActiveStageDetails = null)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;
            DataTable dtDepartmentStages = null;
            DataTable dtPathAvailable = new DataTable();
            DataTable dtTemp = null;
            DataRow[] drPath = null;
            bool bInValidPath = false;
            DataRow[] drTargetStage = null;
            bool bProcessIgnore = false;
            _ = string.Empty;
            List<string> iParam;
            CDBManager oManager = new CDBManager(ref moBaton);
            bool bChildPathNotMoveBackward = false;

            try
            {
                // With a run id, the run's active stages are loaded only when the caller passed no
                // populated set, so the first level queries and every recursive level reuses the
                // same DataSet instance handed down below.
                if (iRunId > 0)
                {
                    if ((oDsActiveStageDetails == null) || (oDsActiveStageDetails.Tables.Count == 0) || (oDsActiveStageDetails.Tables[0].Rows.Count == 0))
                    {
                        oDsActiveStageDetails = new DataSet();
                        iParam = new List<string>
                        {
                            iRunId.ToString()
                        };
                        // SQL entry 78 of the workflow module is run with the run id as its single
                        // parameter; the first table is read as one row per active stage with
                        // STAGE_ID and UPDATE_STATUS columns.
                        oDsActiveStageDetails = oManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.tWFWRENCH, 78, iParam));

                    }
                }

                // A run with exactly one active stage sets the flag at once, which blocks every
                // recursive call at this level, so only the source stage's direct links are
                // recorded.
                if ((oDsActiveStageDetails != null) && (oDsActiveStageDetails.Tables.Count > 0) && (oDsActiveStageDetails.Tables[0].Rows.Count == 1))
                {
                    bChildPathNotMoveBackward = true;
                }
                if ((oDsActiveStageDetails != null) && (oDsActiveStageDetails.Tables.Count > 0) && (oDsActiveStageDetails.Tables[0].Rows.Count > 0))
                {

                    // With several active stages and rows already recorded, each active stage that
                    // is the DESTINATION_STAGE_ID of a recorded row with STATUS 0 gets
                    // UPDATE_STATUS 1 in the shared DataSet, so the mark carries into deeper and
                    // later calls. Once no active row has an UPDATE_STATUS other than 1, recursion
                    // is switched off for this level. E.g. active stages 5 and 7 with only a
                    // recorded row into 5: stage 7 stays unmarked and recursion goes on.
                    if ((roDtStages != null) && (roDtStages.Rows.Count > 0) && (!bChildPathNotMoveBackward))
                    {

                        for (int i2 = 0; i2 < oDsActiveStageDetails.Tables[0].Rows.Count; i2++)
                        {
                            if (roDtStages.Select("DESTINATION_STAGE_ID=" + Convert.ToInt32(oDsActiveStageDetails.Tables[0].Rows[i2]["STAGE_ID"].ToString()) + " AND STATUS =" + 0).Length > 0)
                            {
                                oDsActiveStageDetails.Tables[0].Rows[i2]["UPDATE_STATUS"] = 1;
                            }
                        }
                        if (oDsActiveStageDetails.Tables[0].Select("UPDATE_STATUS <> 1").Length == 0)
                        {
                            bChildPathNotMoveBackward = true;
                        }

                    }

                }


                // The incoming path id is kept before the clamp below; the entry-snapshot rows
                // carrying it are what every fork in this call copies as its prefix.
                int iCurrentPath = iPathId;
                // Ids and serials below 1 start at 1; both are ref values shared with the caller
                // and all recursive levels, so whatever they hold on return is where the caller
                // carries on numbering.
                if (iPathId <= 0)
                {
                    iPathId = 1;

                }
                if (iPathStageSlNo <= 0)
                {
                    iPathStageSlNo = 1;

                }

                if (roDtStages != null)
                {
                    // Snapshot of the table as it was on entry, so a fork starts with the prefix
                    // this call received and not with rows added by an earlier sibling's
                    // recursion.
                    dtPathAvailable = roDtStages.Copy();

                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.JumpIn);
                // When neither a team id nor a source stage id is given, only a debug message is
                // logged and Success is returned; the finally block still runs.
                if ((iWFTeamId < 1) && (iSourceStageId < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.tWFWRENCH, 2,
                        null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Debug, null);
                    return eReturnCode;
                }

                if ((ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.SUCCESSOR) || (ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.BOTH))
                {
                    // Records that the successor walk ran, so the predecessor walk below starts on
                    // a fresh path id.
                    bInValidPath = true;

                    dtDepartmentStages = GetLinkedStages(iWFTeamId, iSourceStageId, CEnumerator.Workflow.Predecessor_Successor.SUCCESSOR, iRunId);

                    // A stage with no successors ends the current path: the id moves on and the
                    // serial resets to 0. Because the caller's next fork increments again, path
                    // ids can have gaps, e.g. a dead end on path 1 leaves 2 unused when the caller
                    // forks to 3.
                    if (dtDepartmentStages.Rows.Count == 0)
                    {
                        iPathId = iPathId + 1;
                        iPathStageSlNo = 0;
                    }

                    for (int i = 0; i < dtDepartmentStages.Rows.Count; i++)
                    {
                        // Every link after the first forks the walk: a new path id is taken,
                        // numbering restarts at 1 and the snapshot rows of the entry path are
                        // imported under the new id with fresh serials. E.g. an entry path holding
                        // two rows forked to path 4 gives them serials 1 and 2, and the link added
                        // next gets 3.
                        if (i > 0)
                        {
                            iPathId = iPathId + 1;
                            iPathStageSlNo = 1;
                            dtTemp = dtPathAvailable.Copy();
                            drPath = dtTemp.Select("PATH_ID=" + iCurrentPath.ToString());
                            for (int y = 0; y < drPath.Length; y++)
                            {
                                drPath[y]["PATH_ID"] = iPathId;
                                drPath[y]["STAGE_SL_NO"] = iPathStageSlNo++;
                                roDtStages.ImportRow(drPath[y]);
                            }
                            // Committing here also purges rows deleted by an earlier refused link.
                            roDtStages.AcceptChanges();
                            dtTemp = null;
                        }

                        // On a first call without a table, the schema comes from the linked-stage
                        // rows plus the path columns, IS_VALID_PATH defaulting to 1; the snapshot
                        // becomes an empty clone, so later forks in this call copy no prefix.
                        if (roDtStages == null)
                        {
                            roDtStages = dtDepartmentStages.Clone();
                            if (!(roDtStages.Columns.Contains("PATH_ID")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "PATH_ID", CEnumerator.DBManager.DataTypes._INTEGER);
                            }
                            if (!(roDtStages.Columns.Contains("STAGE_SL_NO")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "STAGE_SL_NO", CEnumerator.DBManager.DataTypes._INTEGER);
                            }
                            if (!(roDtStages.Columns.Contains("IS_VALID_PATH")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "IS_VALID_PATH", CEnumerator.DBManager.DataTypes._INTEGER, sDefaultValue: "1");
                            }
                            dtPathAvailable = roDtStages.Clone();
                        }
                        // Reset per link; when set, the whole current path id is discarded after
                        // this link.
                        bProcessIgnore = false;
                        // A successor link is accepted when nothing is recorded yet, when it is
                        // unconditional (IS_COND 0), or when it is conditional and the current
                        // path has fewer rows ending at the link's source stage than its
                        // LINK_COUNT. Any other IS_COND value is refused once the table has rows.
                        if ((roDtStages.Rows.Count == 0) ||
                            (Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"].ToString()) == 0) ||
                            ((Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"].ToString()) == 1) &&
                             (roDtStages.Select("DESTINATION_STAGE_ID=" + dtDepartmentStages.Rows[i]["SOURCE_STAGE_ID"].ToString() + " AND PATH_ID=" + iPathId.ToString()).Length <
                              Convert.ToInt32(dtDepartmentStages.Rows[i]["LINK_COUNT"].ToString()))))
                        {
                            // Unconditional link: its destination must not already appear as
                            // source or destination in the current path, which keeps the walk from
                            // circling a loop; otherwise the path is dropped.
                            if (Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"].ToString()) != 1)
                            {
                                if (roDtStages.Select("(SOURCE_STAGE_ID=" + Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]).ToString() + " OR DESTINATION_STAGE_ID=" + Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]).ToString() + ") AND PATH_ID=" + iPathId.ToString()).Length < 1)
                                {
                                    // The row passes through a one-row clone so the path columns
                                    // are set and accepted before it is imported into the shared
                                    // table with the next serial.
                                    dtTemp = roDtStages.Clone();
                                    dtTemp.ImportRow(dtDepartmentStages.Rows[i]);
                                    dtTemp.Rows[0]["PATH_ID"] = iPathId;
                                    dtTemp.Rows[0]["STAGE_SL_NO"] = iPathStageSlNo++;
                                    dtTemp.AcceptChanges();
                                    roDtStages.ImportRow(dtTemp.Rows[0]);
                                    // Recursion goes on from the destination unless the
                                    // active-stage flag is set, the destination is the target
                                    // stage, or its STAGE_TYPE is 1; a Failed result from any
                                    // deeper level returns Failed at once, skipping the remaining
                                    // links.
                                    if ((!bChildPathNotMoveBackward) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]) != iTargetStageId) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["STAGE_TYPE"]) != 1) && (PathFinder(ref roDtStages,
                                    iWFTeamId,
                                    Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]),
                                    CEnumerator.Workflow.Predecessor_Successor.SUCCESSOR,
                                    ref iPathId,
                                    ref iPathStageSlNo,
                                    iRunId,
                                    iTargetStageId,
                                    oDsActiveStageDetails
                                    ) != CEnumerator.ReturnCode.Success))
                                    {
                                        eReturnCode = CEnumerator.ReturnCode.Failed;
                                        return eReturnCode;
                                    }
                                }
                                else
                                {
                                    bProcessIgnore = true;
                                }


                            }
                            else if (roDtStages.Select("SOURCE_STAGE_ID=" + dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"].ToString() + " AND PATH_ID=" + iPathId.ToString()).Length <
                                    Convert.ToInt32(dtDepartmentStages.Rows[i]["LINK_COUNT"].ToString()))
                            {

                                // Conditional link: it is added while the current path has fewer
                                // rows leaving the destination stage than LINK_COUNT, which bounds
                                // how often one path may pass through that stage, and recursion
                                // follows the rules above.
                                dtTemp = roDtStages.Clone();
                                dtTemp.ImportRow(dtDepartmentStages.Rows[i]);
                                dtTemp.Rows[0]["PATH_ID"] = iPathId;
                                dtTemp.Rows[0]["STAGE_SL_NO"] = iPathStageSlNo++;
                                dtTemp.AcceptChanges();
                                roDtStages.ImportRow(dtTemp.Rows[0]);
                                if ((!bChildPathNotMoveBackward) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]) != iTargetStageId) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["STAGE_TYPE"]) != 1) && (PathFinder(ref roDtStages,
                                    iWFTeamId,
                                    Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]),
                                    CEnumerator.Workflow.Predecessor_Successor.SUCCESSOR,
                                    ref iPathId,
                                    ref iPathStageSlNo,
                                    iRunId,
                                    iTargetStageId,
                                    oDsActiveStageDetails

                                    ) != CEnumerator.ReturnCode.Success))
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Failed;
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                bProcessIgnore = true;
                            }
                        }
                        else
                        {
                            bProcessIgnore = true;
                        }



                        // Deleting every row of the current id drops the whole path, not just this
                        // link; deeper calls may already have advanced iPathId, so this removes
                        // whichever path is current now. Deleted rows drop out of later Select
                        // calls and are removed when AcceptChanges runs.
                        if (bProcessIgnore)
                        {
                            foreach (DataRow r in roDtStages.Select("PATH_ID=" + iPathId.ToString()))
                            {
                                r.Delete();
                            }
                        }

                    }

                }




                if ((ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.PREDECESSOR) || (ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.BOTH))
                {
                    // After a successor walk, the predecessor walk starts on the next path id with
                    // serial 0, so its first added row carries serial 0 unless a fork renumbers
                    // it.
                    if (bInValidPath)
                    {
                        bInValidPath = false;
                        iPathId = iPathId + 1;
                        iPathStageSlNo = 0;
                    }
                    // Predecessor links go through the same fork and schema steps as the successor
                    // loop, and the walk still moves on to each row's DESTINATION_STAGE_ID.
                    dtDepartmentStages = GetLinkedStages(iWFTeamId, iSourceStageId, CEnumerator.Workflow.Predecessor_Successor.PREDECESSOR, iRunId);

                    for (int i = 0; i < dtDepartmentStages.Rows.Count; i++)
                    {
                        if (i > 0)
                        {
                            iPathId = iPathId + 1;
                            iPathStageSlNo = 1;
                            dtTemp = dtPathAvailable.Copy();
                            drPath = dtTemp.Select("PATH_ID=" + iCurrentPath.ToString());
                            for (int y = 0; y < drPath.Length; y++)
                            {
                                drPath[y]["PATH_ID"] = iPathId;
                                drPath[y]["STAGE_SL_NO"] = iPathStageSlNo++;
                                roDtStages.ImportRow(drPath[y]);
                            }
                            roDtStages.AcceptChanges();
                            dtTemp = null;
                        }

                        if (roDtStages == null)
                        {
                            roDtStages = dtDepartmentStages.Clone();
                            if (!(roDtStages.Columns.Contains("PATH_ID")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "PATH_ID", CEnumerator.DBManager.DataTypes._INTEGER);
                            }
                            if (!(roDtStages.Columns.Contains("STAGE_SL_NO")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "STAGE_SL_NO", CEnumerator.DBManager.DataTypes._INTEGER);
                            }
                            if (!(roDtStages.Columns.Contains("IS_VALID_PATH")))
                            {
                                oTools.AddInputDataColumn(ref roDtStages, "IS_VALID_PATH", CEnumerator.DBManager.DataTypes._INTEGER, sDefaultValue: "1");
                            }
                            dtPathAvailable = roDtStages.Clone();
                        }

                        bProcessIgnore = false;
                        // A conditional predecessor link needs two checks: fewer rows in the
                        // current path leaving the destination stage than LINK_COUNT, and no row
                        // in that path with the same LINK_ID, so one link is taken at most once
                        // per path.
                        if ((roDtStages.Rows.Count == 0) || (Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"].ToString()) == 0) ||
                            ((Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"].ToString()) == 1) &&
                             (roDtStages.Select("SOURCE_STAGE_ID=" + dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"].ToString() + " AND PATH_ID=" + iPathId.ToString()).Length <
                              (Convert.ToInt32(dtDepartmentStages.Rows[i]["LINK_COUNT"].ToString()))) &&
                             (roDtStages.Select("PATH_ID=" + iPathId.ToString() + " AND LINK_ID=" +
                                 dtDepartmentStages.Rows[i]["LINK_ID"]).Length < 1)))
                        {
                            if (Convert.ToInt32(dtDepartmentStages.Rows[i]["IS_COND"]) != 1)
                            {
                                // Unconditional link: the destination must not appear as source or
                                // destination in any row with PATH_DIRECTION 1, across all paths
                                // and not only the current one.
                                if (roDtStages.Select("(SOURCE_STAGE_ID=" + Convert.ToInt32(
                                dtDepartmentStages.Rows[i][
                                    "DESTINATION_STAGE_ID"]).ToString() + " OR DESTINATION_STAGE_ID=" + Convert.ToInt32(
                                    dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]).ToString() +
                                        ") AND PATH_DIRECTION=1").Length < 1)
                                {
                                    // It also must not already be the source of a row in the
                                    // current path; failing either check drops the path.
                                    if (roDtStages.Select("SOURCE_STAGE_ID=" + dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"].ToString() + " AND PATH_ID=" + iPathId.ToString()).Length < 1)
                                    {
                                        dtTemp = roDtStages.Clone();
                                        dtTemp.ImportRow(dtDepartmentStages.Rows[i]);
                                        dtTemp.Rows[0]["PATH_ID"] = iPathId;
                                        dtTemp.Rows[0]["STAGE_SL_NO"] = iPathStageSlNo++;
                                        dtTemp.AcceptChanges();
                                        roDtStages.ImportRow(dtTemp.Rows[0]);
                                        // Unlike the successor walk there is no STAGE_TYPE check
                                        // here, so recursion continues through any stage other
                                        // than the target while the active-stage flag is clear.
                                        if ((!bChildPathNotMoveBackward) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]) != iTargetStageId) && (PathFinder(ref roDtStages,
                                        iWFTeamId,
                                        Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]),
                                        CEnumerator.Workflow.Predecessor_Successor.PREDECESSOR,
                                        ref iPathId,
                                        ref iPathStageSlNo,
                                        iRunId,
                                        iTargetStageId,
                                        oDsActiveStageDetails
                                        ) != CEnumerator.ReturnCode.Success))
                                        {
                                            eReturnCode = CEnumerator.ReturnCode.Failed;
                                            return eReturnCode;
                                        }
                                    }
                                    else
                                    {
                                        bProcessIgnore = true;
                                    }

                                }
                                else
                                {
                                    bProcessIgnore = true;
                                }


                            }
                            else if (roDtStages.Select("SOURCE_STAGE_ID=" + dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"].ToString() + " AND PATH_ID=" + iPathId.ToString()).Length <
                                Convert.ToInt32(dtDepartmentStages.Rows[i]["LINK_COUNT"].ToString()))
                            {
                                // A conditional predecessor link that passes its count check is
                                // added and walked the same way as an unconditional one.
                                dtTemp = roDtStages.Clone();
                                dtTemp.ImportRow(dtDepartmentStages.Rows[i]);
                                dtTemp.Rows[0]["PATH_ID"] = iPathId;
                                dtTemp.Rows[0]["STAGE_SL_NO"] = iPathStageSlNo++;
                                dtTemp.AcceptChanges();
                                roDtStages.ImportRow(dtTemp.Rows[0]);
                                if ((!bChildPathNotMoveBackward) && (Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]) != iTargetStageId) && (PathFinder(ref roDtStages,
                                    iWFTeamId,
                                    Convert.ToInt32(dtDepartmentStages.Rows[i]["DESTINATION_STAGE_ID"]),
                                    CEnumerator.Workflow.Predecessor_Successor.PREDECESSOR,
                                    ref iPathId,
                                    ref iPathStageSlNo,
                                    iRunId,
                                    iTargetStageId,
                                    oDsActiveStageDetails
                                    ) != CEnumerator.ReturnCode.Success))
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Failed;
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                bProcessIgnore = true;
                            }
                        }
                        else
                        {
                            bProcessIgnore = true;
                        }

                        if (bProcessIgnore)
                        {
                            foreach (DataRow r in roDtStages.Select("PATH_ID=" + iPathId.ToString()))
                            {
                                r.Delete();
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception, such as a missing column or a failed conversion in the checks
                // above, is recorded as a message and turns the result into Failed, which each
                // calling level returns in turn.
                moBaton.Messages.Add(e.Message);
                eReturnCode = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs at every level, early returns included: closes the diagnostic entry and
                // commits the shared table, so deleted path rows are purged and the caller sees
                // only Unchanged rows.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ComeOut);
                dtPathAvailable = null;
                dtDepartmentStages = null;
                dtTemp = null;
                oDiag = null;
                drPath = null;
                drTargetStage = null;
                oTools = null;
                oManager = null;
                iParam = null;
                if (roDtStages != null)
                {
                    roDtStages.AcceptChanges();
                }
            }

            // Success unless an exception was caught here; a failing deeper call has already
            // returned Failed above.
            return eReturnCode;
        }
    }
}
