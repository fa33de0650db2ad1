/*
 * Both methods are pre-checks that return ReturnCode.Success only when a requested operation may
 * proceed; otherwise they leave ReturnCode.Exception, usually with a message added to
 * moBaton.Messages. ValidateDataStartWorkFlow hands its DataSet to CWorkflow for the
 * start-workflow operation. ValidatePasteTask reads the task id, cut/copy mode, target parent and
 * target WBS id from the INPUT_MAIN row. It then runs a fixed sequence of database lookups and
 * security checks on the source task, the target project and the new parent, and returns at the
 * first failure. Each method brackets its work with diagnosis Start and End calls, and the End
 * call sits in finally so it runs on every return path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Delegates to CWorkflow.ValidateInputData for Workflow.Operations.StartWorkflow and
        /// returns its code unchanged. An exception is turned into message 1 carrying the exception
        /// text, and the result stays ReturnCode.Exception.
        /// </summary>
        private ReturnCode ValidateDataStartWorkFlow(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow oCWorkflow = new CWorkflow(ref moBaton);
            ReturnCode nrtn = ReturnCode.Exception;
            List<string> arrMessages = null;

            try
            {

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Passing the parameter by ref lets ValidateInputData replace the DataSet
                // reference, but that replacement stays inside this method because oDsInput itself
                // is a value parameter.
                nrtn = oCWorkflow.ValidateInputData(Workflow.Operations.StartWorkflow, ref oDsInput);

            }
            catch (Exception ex)
            {

                arrMessages = new List<string>();
                arrMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 1, arrMessages), "", -1, -1, "", 1);

            }
            finally
            {

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;


                oCWorkflow = null;

                arrMessages = null;

            }

            return nrtn;

        }

        /// <summary>
        /// Runs the paste checks in order and stops at the first failure. nrtn is set to Success
        /// only after the last check, so every early return yields ReturnCode.Exception. Security
        /// denials and a failed ValidateParentTaskProperties return without adding a message here,
        /// while the other failures add one.
        /// </summary>
        private ReturnCode ValidatePasteTask(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            ReturnCode nrtn = ReturnCode.Exception;
            CSecurity oCSecurity;
            CTools oCTools;
            string lsSQL = string.Empty;

            List<string> arrMessages = null;
            List<string> lsConstraintIDs = null;

            DataSet oSrcDs = null;
            DataSet oDsInput1 = null;
            DataSet oDsInput2 = null;
            DataTable oDt1 = null;
            DataTable oDt2 = null;
            DataTable oSrcDt = null;
            DataSet oDsResult = null;

            int lnTaskID = -1;
            int lnMode = -1;
            int lnParentID = -1;
            int lnGenoKey = -1;
            int lnStatus = 0;
            int lnFieldValue = -1;
            int lnIsSummary = 0;
            int lnResult = 0;
            int lnScheduleMode = -1;
            int lnCount;
            int lnProjectID;
            // Starts at 1 but is overwritten by the target's STATUS lookup, which sets it to 0
            // when the value does not parse.
            int lnCurrProcID = 1;

            try
            {

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validate input dataset
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains("INPUT_MAIN") == false
                || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                || oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows.Count < 1
                || Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskID) == false
                || Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUT_COPY"].ToString(), out lnMode) == false)
                {
                    // Reached for a missing INPUT_MAIN table, empty row sets, or a non-numeric
                    // TASK_ID or CUT_COPY. If INPUT_PASTE_OPTIONS is absent the condition throws
                    // instead, and the catch block reports it. This return still passes through
                    // finally, so the diagnosis End call is made.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 2), "", -1, -1, "", 1);
                    return nrtn;
                }

                // PARENT_ID and WBS_ID are parsed without checking the result, so a blank or
                // non-numeric value yields 0. A PARENT_ID of 0 therefore skips all new-parent
                // checks below, and the project checks then run against id 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out lnParentID);

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out lnProjectID);

                // In mode 0 a task cannot become its own parent; for example, TASK_ID 15 with
                // PARENT_ID 15 is rejected with message 369.
                if (lnParentID == lnTaskID && lnMode == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 369), "", -1, -1, "", 1);
                    return nrtn;
                }

                if (lnMode == 0)
                {
                    // Check if the task is being moved under its current parent.
                    oDsInput1 = null;
                    CSQLManager.MakeParm(ref oDsInput1, "TASK_ID", DBManager.DataTypes.Number, lnTaskID.ToString(), DBManager.DBOperators.EqualTo);

                    // Also rejects a mode 0 paste whose target parent equals the PARENT_ID already
                    // stored in WBS_DETAILS for the task. The lnFieldValue > 0 test keeps a stored
                    // parent of 0 from matching a target parent of 0.
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "PARENT_ID", ref lnFieldValue, oDsInput1) == ReturnCode.Success
                        && lnParentID == lnFieldValue && lnFieldValue > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 369), "", -1, -1, "", 1);
                        return nrtn;
                    }

                }

                if (lnMode == 0)
                {
                    // A move allows only a single paste option with value 0.
                    if (oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows.Count > 1 || (Int32.TryParse(oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows[0]["OPTIONS"].ToString(), out lnResult) && lnResult != 0))
                    {
                        // Rejected when more than one option row exists or when the single OPTIONS
                        // value parses to something other than 0. An OPTIONS value that does not
                        // parse passes this test.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 172), "", -1, -1, "", 1);
                        return nrtn;
                    }
                }

                //Get source project task details.
                lsConstraintIDs = new List<string>();
                lsConstraintIDs.Add(lnTaskID.ToString());
                // Mode 2 fetches the source with query 105 and every other mode with query 96.
                // Both take the task id as their only constraint, and later steps read the WBS_ID
                // and TASK_ID columns from the first table of the result.
                if (lnMode == 2)
                    oSrcDs = oCDBManager.GetData(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, 105, lsConstraintIDs));
                else
                    oSrcDs = oCDBManager.GetData(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, 96, lsConstraintIDs));


                // An empty source result stops here with message 515, which lets later code index
                // row 0 of oSrcDs.Tables[0].
                if (oSrcDs == null || oSrcDs.Tables.Count < 1 || oSrcDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 515), "", -1, -1, "", 1);
                    return nrtn;
                }

                // lnScheduleMode receives the source row's WBS_ID, and in mode 0 it must equal the
                // target WBS id; for example, a source in WBS 7 cut into WBS 9 fails with message
                // 173. If WBS_ID does not parse, the check is skipped and lnScheduleMode is 0.
                if (Int32.TryParse(oSrcDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out lnScheduleMode) && lnScheduleMode != lnProjectID && (lnMode == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 173), "", -1, -1, "", 1);
                    return nrtn;
                }

                // Create tools class instance
                oCTools = new CTools(ref moBaton);



                // Check schedule view security - target
                oCSecurity = new CSecurity(ref moBaton);

                // View access on the target WBS is required in every mode, and a denial returns
                // without adding a message here.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.WBS, lnProjectID, CEnumerator.WorkBreakdownStructure.Security.ViewWorkBreakdownStructureDetails, moBaton.msLoginName) != SecurityAccess.Allowed)
                {
                    return nrtn;
                }


                // Check when pasting into a different project
                if ((lnScheduleMode != lnProjectID) && lnMode != 2)
                {
                    // Get the project associated to the task.
                    oDsResult = null;
                    lsConstraintIDs = new List<string>();
                    lsConstraintIDs.Add(lnScheduleMode.ToString());
                    lsConstraintIDs.Add(lnProjectID.ToString());
                    oDsResult = oCDBManager.GetData(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, 247, lsConstraintIDs));

                    if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oDsResult.Tables[0].Rows[0]["IS_SAME"].ToString(), out lnCount);

                        if (lnCount == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 376), "", -1, -1, "", 1);
                            return nrtn;
                        }
                    }


                }

                // Every check in this block concerns the new parent and runs only when PARENT_ID
                // is positive.
                if (lnParentID > 0)
                {
                    // Check view security on the new parent task.
                    oDsInput2 = null;
                    CSQLManager.MakeParm(ref oDsInput2, "TASK_ID", DBManager.DataTypes.Number, lnParentID.ToString(), DBManager.DBOperators.EqualTo);

                    // A failed GENO_KEY lookup on the parent gives message 560. Task-level view
                    // security on the parent is checked only when GENO_KEY is positive.
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "GENO_KEY", ref lnGenoKey, oDsInput2) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 560), "", -1, -1, "", 1);
                        return nrtn;
                    }

                    if (lnGenoKey > 0)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.Task, lnParentID, CEnumerator.Task.Security.View, moBaton.msLoginName) != SecurityAccess.Allowed)
                        {
                            return nrtn;
                        }
                    }



                    // Validate new parent task's properties
                    oSrcDt = null;

                    // Builds a one-table DataSet named INPUT_MAIN from the source row for
                    // lnTaskID, with PARENT_ID replaced, for ValidateParentTaskProperties to read.
                    // CopyToDataTable throws when Select matches no rows, and the catch then
                    // reports message 1. Reassigning oDsInput changes only this method's local
                    // reference, not the caller's DataSet.
                    oSrcDt = oSrcDs.Tables[0].Select("TASK_ID=" + lnTaskID.ToString()).CopyToDataTable();
                    oSrcDt.Rows[0]["PARENT_ID"] = lnParentID;
                    oSrcDt.TableName = "INPUT_MAIN";
                    oDsInput = new DataSet();
                    oDsInput.Tables.Add(oSrcDt);


                    // A result of -1 means failure; the called method has already recorded its own
                    // messages.
                    if ((int)ValidateParentTaskProperties(ref oDsInput) == -1)
                    {
                        // Errors added to Baton's message collection in the above method
                        return nrtn;
                    }

                    //cyclic reference check
                    if (IsCyclicReferenceExists(lnParentID, lnTaskID, Objects.Task) == true)
                    {
                        // A true result from IsCyclicReferenceExists for this parent and task
                        // gives message 187.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 187), "", -1, -1, "", 1);
                        return nrtn;
                    }


                    /* 
                     * The status of the new parent tasks source should be in draft (status =  4)
                     * Active task cannot be
                     * added as a child task to a draft task.
                     */

                    oDsInput2 = null;
                    CSQLManager.MakeParm(ref oDsInput2, "TASK_ID", DBManager.DataTypes.Number, lnParentID.ToString(), DBManager.DBOperators.EqualTo);

                    // A failed STATUS lookup on the parent gives message 560, and the status read
                    // here decides whether the revise check below runs.
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "STATUS", ref lnStatus, oDsInput2) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 560), "", -1, -1, "", 1);
                        return nrtn;
                    }
                    // For a parent with status 4, ValidateReviseTask is run on the parent with a
                    // process-details table from CTools, and a -1 result gives message 176. Other
                    // statuses skip this check.
                    if (lnStatus == 4)
                    {
                        // new parent is draft. Revise it.
                        oDt2 = new DataTable();
                        oDt2 = oCTools.CreateTableProcessDetails();
                        if ((int)ValidateReviseTask(lnParentID, ref oDt2) == -1)
                        {
                            /*
                             * This would generally happen only when user in schedule does not have revise access and
                             * tries to paste the task as a child of root-summary task in a draft schedule.
                             */

                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 176), "", -1, -1, "", 1);
                            return nrtn;
                        }
                    }

                    // Check if the new parent task is summary.
                    oDsInput2 = null;
                    CSQLManager.MakeParm(ref oDsInput2, "TASK_ID", DBManager.DataTypes.Number, lnParentID.ToString(), DBManager.DBOperators.EqualTo);

                    // A failed IS_SUMMARY lookup on the parent gives message 560.
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "IS_SUMMARY", ref lnIsSummary, oDsInput2) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 560), "", -1, -1, "", 1);
                        return nrtn;
                    }
                    // An IS_SUMMARY of 0 rejects the parent with message 351. arrMessages is still
                    // null at this point, so no message arguments are passed.
                    if (lnIsSummary == 0)
                    {
                        // Non summary tasks cannot have child tasks.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 351, arrMessages), "", -1, -1, "", 1);
                        return nrtn;
                    }

                    // Check if the task being moved is a child. If so, need to check if its an unweighted task. 
                    // If so, new parent task cannot be a summary with weighted settings.
                    if (CheckIgnoreChildSummaryWeightage(lnParentID) == true)
                    {
                        // Runs only when CheckIgnoreChildSummaryWeightage returns true for the
                        // parent. Query 249 returns a CNT for the task, and a value above 0 gives
                        // message 352. An empty result, or a CNT that does not parse and so
                        // becomes 0, lets the paste continue.
                        oDsResult = null;
                        lsConstraintIDs = new List<string>();
                        lsConstraintIDs.Add(lnTaskID.ToString());
                        oDsResult = oCDBManager.GetData(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, 249, lsConstraintIDs));

                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDsResult.Tables[0].Rows[0]["CNT"].ToString(), out lnCount);

                            if (lnCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 352, arrMessages), "", -1, -1, "", 1);
                                return nrtn;
                            }
                        }
                    }
                }

                // If above checks do not fail, its global copy or local copy is valid
                // Check the target schedule's status.
                oDsInput1 = new DataSet();

                lsConstraintIDs = new List<string>();
                lsConstraintIDs.Add(lnProjectID.ToString());


                // Query 1 for the target WBS id is narrowed by FilterFields to its STATUS column.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, 1, lsConstraintIDs), "STATUS");


                oDsInput1 = oCDBManager.GetData(lsSQL);
                // A null result or one with no tables gives message 26 from the OutlineTask
                // module. A table with no rows gives message 558 from this module instead.
                if (oDsInput1 == null || oDsInput1.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.OutlineTask, 26), "", -1, -1, "", 1);
                    return nrtn;
                }
                if (oDsInput1.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsInput1.Tables[0].Rows[0]["STATUS"].ToString(), out lnCurrProcID);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 558), "", -1, -1, "", 1);
                    return nrtn;
                }

                // A target STATUS of 2 blocks the paste with message 532.
                if (lnCurrProcID == 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 532), "", -1, -1, "", 1);
                    return nrtn;
                }

                // Check source schedule security
                oDt1 = new DataView(oSrcDs.Tables[0]).ToTable(true, "TASK_ID");

                // Check if the user has individual task view security in source schedule.
                for (int lnCnt = 0; lnCnt < oDt1.Rows.Count; lnCnt++)
                {
                    // oDt1 holds the distinct TASK_ID values of the source result, and each one
                    // needs task view security. The first denied id ends the loop and returns
                    // without a message here, and an id that does not parse is checked as 0.
                    Int32.TryParse(oDt1.Rows[lnCnt]["TASK_ID"].ToString(), out lnFieldValue);

                    if ((oCSecurity.CheckSecurity(CEnumerator.Objects.Task, lnFieldValue, CEnumerator.Task.Security.View, moBaton.msLoginName) != SecurityAccess.Allowed))
                    {
                        return nrtn;
                    }
                }

                // Set to success. All tests passed
                nrtn = ReturnCode.Success;

            }
            catch (Exception ex)
            {

                // Any exception thrown during the checks, including one from a missing table or
                // column, becomes message 1 with the exception text, and nrtn stays Exception.
                arrMessages = new List<string>();
                arrMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 1, arrMessages), "", -1, -1, "", 1);

            }
            finally
            {

                // Runs on every return, including the early returns inside try, so every Start
                // diagnosis call is matched by an End call.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;


                oCTools = null;
                oCSecurity = null;

                arrMessages = null;

                oDsInput1 = null;
                oDsResult = null;

                oDt1 = null;
                oSrcDt = null;

            }

            return nrtn;

        }
    }
}
