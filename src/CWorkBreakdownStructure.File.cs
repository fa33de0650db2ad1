/*
 * Reorders tasks within a work breakdown structure by their SLNO serial numbers, and builds the
 * empty input DataSets that callers fill for completing, revising and updating tasks. CutCopyTask
 * reads the SLNO values it needs through CDBManager.GetData, turns them into a list of
 * parameterised SQL statements from CSQLManager, and runs the whole list in one ExecuteSQL call.
 * It reports failure only through moBaton.Messages and its return code. The three GetSchema
 * methods each create an "INPUT_MAIN" table through CTools.AddInputDataColumn and key it on
 * PROCESS_ID; GetSchemaUpdateWBS also adds six more tables for resources and notifications. Every
 * method wraps its work in CDiagnostics METHOD and METHOD_END calls on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Methods

        /// <summary>
        /// Returns GC_SUCCESS or GC_FAILED and writes messages to moBaton instead of throwing.
        /// iOperation 0 moves the source task's SLNO block within the WBS. 1 and 2 take the same
        /// path, which opens a gap of iTaskCount positions and passes the source task id with an
        /// SLNO to statement 1063. For any other iOperation value nothing is queued, and the method
        /// still returns success once the source lookups pass. iTaskCount is read only by
        /// operations 1 and 2.
        /// </summary>
        public CEnumerator.ReturnCode CutCopyTask(int iWBSId, int iSourceTaskId, int iDestinationTaskId, int iTaskCount, int iOperation)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsInputSource = null;
            DataSet odsInputDestination = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.GC_FAILED;
            List<string> pasMethodName = null;
            List<string> pasParm = null;
            List<string> pasSQLList = null;
            // The -1 starting values last only until a parse. int.TryParse writes 0 when it fails,
            // so an unparsable SLNO becomes 0, not -1. A MAX_SLNO query that returns no rows
            // leaves its variable at -1.
            int lSourceParentId = -1;
            int lSourceMaxSLNO = -1;
            int lDestinationMaxSLNO = -1;
            int lSourceSLNO = -1;
            int lDestinationSLNO = -1;
            int lChildSLNO = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD);

                //Validate input
                if (iWBSId < 0)
                {
                    // Only a negative WBS id is rejected here, so 0 passes. The task ids are not
                    // checked before they are used in the queries below.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 2, null), "", -1);
                    return oReturnCode;
                }

                // Statements are only collected in pasSQLList until the single ExecuteSQL at the
                // end. Their order in the list is the order in which they are passed to
                // ExecuteSQL.
                pasSQLList = new List<string>();
                pasParm = new List<string>();

                oDBManager = new CDBManager(ref moBaton);

                //Get SLNO of source task
                pasParm = new List<string>();
                pasParm.Add(iSourceTaskId.ToString());
                // Query 4 is trimmed by FilterFields to the SLNO column. The source task must
                // exist for every iOperation, so a missing row fails with message 515 before any
                // branch runs.
                odsInputSource = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 4, pasParm), "SLNO"));
                if (odsInputSource == null || odsInputSource.Tables.Count < 1 || odsInputSource.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 515, null), "", -1);
                    return oReturnCode;
                }
                int.TryParse(odsInputSource.Tables[0].Rows[0]["SLNO"].ToString(), out lSourceSLNO);

                //Get MAX(SLNO) of source task
                pasParm = new List<string>();
                pasParm.Add(iSourceTaskId.ToString());
                odsInputSource = new DataSet();
                // Query 89 supplies MAX_SLNO for the source task. The move arithmetic below treats
                // lSourceSLNO through lSourceMaxSLNO as the source block. If no row comes back,
                // lSourceMaxSLNO stays -1.
                odsInputSource = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 89, pasParm));
                if (odsInputSource != null && odsInputSource.Tables.Count > 0 && odsInputSource.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsInputSource.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lSourceMaxSLNO);
                }

                // Operation 0 has three cases: destination below the source, destination above it,
                // or no destination task. Each case queues statements 1060, 1058 and 1059 in that
                // order.
                if (iOperation == 0)
                {

                    // A destination id of 0 or less means the end position comes from the
                    // WBS-level query 36, not from a task.
                    if (iDestinationTaskId > 0)
                    {
                        //Get SLNO of destination task
                        pasParm = new List<string>();
                        pasParm.Add(iDestinationTaskId.ToString());
                        // The destination task is checked in the same way as the source, and a
                        // missing row also fails with message 515.
                        odsInputDestination = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 4, pasParm), "SLNO"));
                        if (odsInputDestination == null || odsInputDestination.Tables.Count < 1 || odsInputDestination.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 515, null), "", -1);
                            return oReturnCode;
                        }
                        int.TryParse(odsInputDestination.Tables[0].Rows[0]["SLNO"].ToString(), out lDestinationSLNO);
                        // When both SLNOs are equal, neither inner branch runs and nothing is
                        // queued. ExecuteSQL is then skipped and the call reports success.
                        if (lDestinationSLNO > lSourceSLNO)
                        {
                            //Get MAX(SLNO) of destination task updated / obtained
                            pasParm = new List<string>();
                            pasParm.Add(iDestinationTaskId.ToString());
                            odsInputDestination = new DataSet();
                            // This query runs only when the destination comes after the source.
                            // Its MAX_SLNO becomes the last position the moved block will occupy.
                            odsInputDestination = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 89, pasParm));
                            if (odsInputDestination != null && odsInputDestination.Tables.Count > 0 && odsInputDestination.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(odsInputDestination.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lDestinationMaxSLNO);
                            }
                            //Update Slection(SLNO)
                            pasParm = new List<string>();
                            pasParm.Add(iWBSId.ToString());
                            // Example with the source block 3..5 and destination MAX_SLNO 10:
                            // statement 1060 receives the WBS id, 6 and 10, which is the span
                            // between the source block and the target end.
                            pasParm.Add((lSourceMaxSLNO + 1).ToString());
                            pasParm.Add(lDestinationMaxSLNO.ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1060, pasParm));
                            //Update Child(SLNO)
                            pasParm = new List<string>();
                            // With the same numbers the offset is 10 - 5 = 5. Statement 1058
                            // receives it with the range 3..5, and 3..5 shifted by 5 is 8..10,
                            // which ends exactly at destination MAX_SLNO.
                            pasParm.Add((lDestinationMaxSLNO - lSourceMaxSLNO).ToString());
                            pasParm.Add(iWBSId.ToString());
                            pasParm.Add(lSourceSLNO.ToString());
                            pasParm.Add(lSourceMaxSLNO.ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1058, pasParm));

                            //Update Revert Selection(SLNO)
                            pasParm = new List<string>();
                            // Statement 1059 receives 6, 3, the WBS id, -10 and -6. The negated
                            // pair carries the 1060 span 6..10 with its sign flipped, and 6 - 3 =
                            // 3 is the size of the source block.
                            pasParm.Add((lSourceMaxSLNO + 1).ToString());
                            pasParm.Add(lSourceSLNO.ToString());
                            pasParm.Add(iWBSId.ToString());
                            pasParm.Add((lDestinationMaxSLNO * -1).ToString());
                            pasParm.Add(((lSourceMaxSLNO + 1) * -1).ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1059, pasParm));
                        }
                        else if (lDestinationSLNO < lSourceSLNO)
                        {
                            pasParm = new List<string>();
                            pasParm.Add(iDestinationTaskId.ToString());
                            pasParm.Add(lSourceSLNO.ToString());
                            odsInputDestination = new DataSet();
                            // When the destination comes before the source, query 99 is given both
                            // the destination id and lSourceSLNO. The MAX_SLNO it returns marks
                            // where the source block should start, one past that value.
                            odsInputDestination = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 99, pasParm));
                            if (odsInputDestination != null && odsInputDestination.Tables.Count > 0 && odsInputDestination.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(odsInputDestination.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lDestinationMaxSLNO);
                            }

                            //Update Slection(SLNO)
                            pasParm = new List<string>();
                            pasParm.Add(iWBSId.ToString());
                            // In this direction the span passed to 1060 is the source block
                            // itself, for example 6..8.
                            pasParm.Add(lSourceSLNO.ToString());
                            pasParm.Add(lSourceMaxSLNO.ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1060, pasParm));

                            //Update Child(SLNO)
                            pasParm = new List<string>();
                            // Example: source 6..8 with destination MAX_SLNO 4. The offset is 8 -
                            // 6 + 1 = 3, the block size, applied to the range 5..5 that lies
                            // between the destination and the source.
                            pasParm.Add((lSourceMaxSLNO - lSourceSLNO + 1).ToString());
                            pasParm.Add(iWBSId.ToString());
                            pasParm.Add((lDestinationMaxSLNO + 1).ToString());
                            pasParm.Add((lSourceSLNO - 1).ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1058, pasParm));

                            //Update Revert Selection(SLNO)
                            pasParm = new List<string>();
                            // Statement 1059 receives 5, 4, the WBS id, -8 and -6. The difference
                            // 5 - 4 = 1 is the distance from the source start 6 to the new start
                            // 5, and -8..-6 is the 1060 span with its sign flipped.
                            pasParm.Add((lSourceSLNO - 1).ToString());
                            pasParm.Add(lDestinationMaxSLNO.ToString());
                            pasParm.Add(iWBSId.ToString());
                            pasParm.Add((lSourceMaxSLNO * -1).ToString());
                            pasParm.Add((lSourceSLNO * -1).ToString());
                            pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1059, pasParm));

                        }
                    }
                    else
                    {
                        //Get MAX(SLNO) of destination task updated / obtained
                        pasParm = new List<string>();
                        pasParm.Add(iWBSId.ToString());
                        odsInputDestination = new DataSet();
                        // Query 36 is keyed by the WBS id, not by a task. Its SLNO column serves
                        // as the target end position, and a negative result is raised to 0.
                        odsInputDestination = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 36, pasParm));
                        if (odsInputDestination != null && odsInputDestination.Tables.Count > 0 && odsInputDestination.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsInputDestination.Tables[0].Rows[0]["SLNO"].ToString(), out lDestinationSLNO);
                            if (lDestinationSLNO < 0)
                            {
                                lDestinationSLNO = 0;
                            }
                        }

                        //Update Slection(SLNO)
                        pasParm = new List<string>();
                        // The statements that follow repeat the destination-after-source pattern,
                        // with this WBS-level SLNO in place of the destination MAX_SLNO. Example:
                        // source 3..5 with value 12 gives 1060 the span 6..12 and gives 1058 the
                        // offset 7.
                        pasParm.Add(iWBSId.ToString());
                        pasParm.Add((lSourceMaxSLNO + 1).ToString());
                        pasParm.Add(lDestinationSLNO.ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1060, pasParm));

                        //Update Child(SLNO)
                        pasParm = new List<string>();
                        pasParm.Add((lDestinationSLNO - lSourceMaxSLNO).ToString());
                        pasParm.Add(iWBSId.ToString());
                        pasParm.Add(lSourceSLNO.ToString());
                        pasParm.Add(lSourceMaxSLNO.ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1058, pasParm));

                        //Update Revert Selection(SLNO)
                        pasParm = new List<string>();
                        pasParm.Add((lSourceMaxSLNO + 1).ToString());
                        pasParm.Add(lSourceSLNO.ToString());
                        pasParm.Add(iWBSId.ToString());
                        pasParm.Add((lDestinationSLNO * -1).ToString());
                        pasParm.Add(((lSourceMaxSLNO + 1) * -1).ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1059, pasParm));


                    }
                }

                else if (iOperation == 1 || iOperation == 2)
                {
                    //Get MAX(SLNO) of the work breakdown structure
                    pasParm = new List<string>();
                    // lChildSLNO is taken from query 36 for the whole WBS and clamped to at least
                    // 0. With a destination task it is the upper bound of the range that 1058
                    // shifts; without one it is the value passed to 1063.
                    pasParm.Add(iWBSId.ToString());
                    odsInputDestination = new DataSet();
                    odsInputDestination = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 36, pasParm));
                    if (odsInputDestination != null && odsInputDestination.Tables.Count > 0 && odsInputDestination.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(odsInputDestination.Tables[0].Rows[0]["SLNO"].ToString(), out lChildSLNO);
                        if (lChildSLNO < 0)
                        {
                            lChildSLNO = 0;
                        }
                    }

                    if (iDestinationTaskId > 0)
                    {
                        //Get SLNO and parent of destination task
                        pasParm = new List<string>();
                        pasParm.Add(iDestinationTaskId.ToString());
                        // PARENT_ID is read together with SLNO, and a missing destination task
                        // fails with message 515.
                        odsInputDestination = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 4, pasParm), "SLNO,PARENT_ID"));
                        if (odsInputDestination == null || odsInputDestination.Tables.Count < 1 || odsInputDestination.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 515, null), "", -1);
                            return oReturnCode;
                        }
                        int.TryParse(odsInputDestination.Tables[0].Rows[0]["SLNO"].ToString(), out lDestinationSLNO);
                        int.TryParse(odsInputDestination.Tables[0].Rows[0]["PARENT_ID"].ToString(), out lSourceParentId);

                        //Get MAX(SLNO) of destination task
                        pasParm = new List<string>();
                        pasParm.Add(iDestinationTaskId.ToString());
                        odsInputDestination = new DataSet();
                        odsInputDestination = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 89, pasParm));
                        if (odsInputDestination != null && odsInputDestination.Tables.Count > 0 && odsInputDestination.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsInputDestination.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out lDestinationMaxSLNO);
                        }

                        //Update following tasks(SLNO)
                        pasParm = new List<string>();
                        // Example: destination MAX_SLNO 7, WBS value 20 and iTaskCount 3.
                        // Statement 1058 receives offset 3 for the range 8..20, which leaves
                        // positions 8..10 free after the destination block.
                        pasParm.Add(iTaskCount.ToString());
                        pasParm.Add(iWBSId.ToString());
                        pasParm.Add((lDestinationMaxSLNO + 1).ToString());
                        pasParm.Add(lChildSLNO.ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1058, pasParm));

                        pasParm = new List<string>();
                        // Statement 1063 is queued after the shift and receives the source task id
                        // and the destination MAX_SLNO, 7 in the example above.
                        pasParm.Add(iSourceTaskId.ToString());
                        pasParm.Add(lDestinationMaxSLNO.ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1063, pasParm));
                    }
                    else
                    {
                        // Without a destination task, nothing is shifted, and 1063 receives the
                        // WBS-level value in place of a destination MAX_SLNO.
                        pasParm = new List<string>();
                        pasParm.Add(iSourceTaskId.ToString());
                        pasParm.Add(lChildSLNO.ToString());
                        pasSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 1063, pasParm));
                    }
                }

                // ExecuteSQL is called only when at least one statement was queued. A failure
                // returns GC_FAILED without adding a message here.
                if (pasSQLList.Count > 0 && oDBManager.ExecuteSQL(pasSQLList) != CEnumerator.ReturnCode.GC_SUCCESS)
                {//Failed while updating task
                    return oReturnCode;
                }

                // Success is set only after every lookup and the batch have passed. Each early
                // return above leaves the GC_FAILED value it started with.
                oReturnCode = CEnumerator.ReturnCode.GC_SUCCESS;
            }
            catch (Exception exc)
            {
                // An exception becomes TASK message 1 carrying the exception text. The method then
                // returns GC_FAILED and does not rethrow.
                pasParm = new List<string>();
                pasParm.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 1, pasParm), "", -1);
            }
            finally
            {
                // The finally block runs on every early return as well, so the METHOD_END
                // diagnostic always pairs with the METHOD call at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDBManager = null;
                oDiagnostics = null;
                odsInputDestination = null;
                odsInputSource = null;
                pasSQLList = null;
                pasParm = null;
                pasMethodName = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Builds a DataSet holding one empty "INPUT_MAIN" table for the caller to fill. There is
        /// no catch block, so an exception from CTools propagates to the caller after the
        /// METHOD_END diagnostic in finally.
        /// </summary>
        public DataSet GetSchemaCompleteTask()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtInputMain = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD);
	
                odtInputMain = new DataTable();

                CTools oTools = new CTools(ref moBaton);



                odtInputMain.TableName = "INPUT_MAIN";

                // The columns are added in a fixed order. NEED_RELEASED_OBJECT and CONSIDER_CHILD
                // are each passed "0" as an extra argument.
                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt, true, true);
                oTools.AddInputDataColumn(ref odtInputMain, "TASK_ID", CEnumerator.DBManager.DataTypes.dbBigInt, false); 
                oTools.AddInputDataColumn(ref odtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.dbNVarChar, true); 
                oTools.AddInputDataColumn(ref odtInputMain, "NEED_RELEASED_OBJECT", CEnumerator.DBManager.DataTypes.dbBigInt, false, false, "0");
                oTools.AddInputDataColumn(ref odtInputMain, "CONSIDER_CHILD", CEnumerator.DBManager.DataTypes.dbBigInt, false, false, "0");


                odsSchema.Tables.Add(odtInputMain);

                // Making PROCESS_ID the primary key requires it to be unique and non-null. Adding
                // a row with a duplicate PROCESS_ID throws a ConstraintException, and rows can be
                // looked up with Rows.Find.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);

                oDiagnostics = null;
                odtInputMain = null;
            }

            return odsSchema;
        }

        /// <summary>
        /// Follows the same pattern as GetSchemaCompleteTask, a single keyed "INPUT_MAIN" table,
        /// with its own columns for revising a task.
        /// </summary>
        public DataSet GetSchemaReviseTask()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtInputMain = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD);

                CTools oTools = new CTools(ref moBaton);
                odtInputMain = new DataTable();


                odtInputMain.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt, true, true);
                oTools.AddInputDataColumn(ref odtInputMain, "TASK_ID", CEnumerator.DBManager.DataTypes.dbBigInt, false);
                // The two flag columns receive different extra arguments: "0" for
                // IS_LEAVING_EXTERNAL_STAGE and "1" for NEED_TO_REVISE_CHILD.
                oTools.AddInputDataColumn(ref odtInputMain, "IS_LEAVING_EXTERNAL_STAGE", CEnumerator.DBManager.DataTypes.dbBigInt, true, false, "0");
                oTools.AddInputDataColumn(ref odtInputMain, "NEED_TO_REVISE_CHILD", CEnumerator.DBManager.DataTypes.dbBigInt, true, false, "1");

                odsSchema.Tables.Add(odtInputMain);

                // The key is looked up by table name, so it must match the TableName set above.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);

                oDiagnostics = null;
                odtInputMain = null;
            }

            return odsSchema;
        }

        /// <summary>
        /// Builds a seven-table DataSet: a keyed "INPUT_MAIN" row per WBS plus create, update and
        /// remove tables for resources and notification contents.
        /// </summary>
        public DataSet GetSchemaUpdateWBS()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtInputMain = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD);

                CTools oTools = new CTools(ref moBaton);
                odtInputMain = new DataTable();

                odtInputMain.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt, true, true);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_ID", CEnumerator.DBManager.DataTypes.dbBigInt, false);
                oTools.AddInputDataColumn(ref odtInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.dbBigInt, true);
                oTools.AddInputDataColumn(ref odtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.dbNVarChar, true);
                oTools.AddInputDataColumn(ref odtInputMain, "AUTO_SCH_OPTION", CEnumerator.DBManager.DataTypes.dbBigInt, true);
                oTools.AddInputDataColumn(ref odtInputMain, "NO_OF_DAYS", CEnumerator.DBManager.DataTypes.dbNVarChar, true);
                oTools.AddInputDataColumn(ref odtInputMain, "AUTO_SCHEDULED_BY", CEnumerator.DBManager.DataTypes.dbNVarChar, true);
                oTools.AddInputDataColumn(ref odtInputMain, "PROGRESS_AS_ON_DATE", CEnumerator.DBManager.DataTypes.dbNVarChar, true);


                // The local odtInputMain is reused for each new table. Reassigning it after
                // Tables.Add does not affect tables already in the DataSet.
                odsSchema.Tables.Add(odtInputMain);






                // The table names must stay distinct, because DataTableCollection.Add throws
                // DuplicateNameException when a name is already in the DataSet.
                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_RESOURCE_CREATE";

                // The resource tables get no primary key, so several rows can share one
                // PROCESS_ID, for example several logins.
                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dbNVarChar);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_PERMISSION", CEnumerator.DBManager.DataTypes.dbBigInt, true);


                odsSchema.Tables.Add(odtInputMain);




                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_RESOURCE_UPDATE";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dbNVarChar);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_PERMISSION", CEnumerator.DBManager.DataTypes.dbBigInt, true);


                odsSchema.Tables.Add(odtInputMain);


                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_RESOURCE_REMOVE";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "WBS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dbNVarChar);


                odsSchema.Tables.Add(odtInputMain);




                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_NOTIFICATION_CONTENTS_CREATE";

                // The notification create and update tables share the same four columns. The
                // delete table below keeps only PROCESS_ID and MAIL_EVENT.
                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_EVENT", CEnumerator.DBManager.DataTypes.dbBigInt, true);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.dbNVarChar, true);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_MESSAGE", CEnumerator.DBManager.DataTypes.dbNVarChar, true);


                odsSchema.Tables.Add(odtInputMain);




                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_NOTIFICATION_CONTENTS_UPDATE";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_EVENT", CEnumerator.DBManager.DataTypes.dbBigInt, true);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.dbNVarChar, true);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_MESSAGE", CEnumerator.DBManager.DataTypes.dbNVarChar, true);


                odsSchema.Tables.Add(odtInputMain);


                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_NOTIFICATION_CONTENTS_DELETE";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbBigInt);
                oTools.AddInputDataColumn(ref odtInputMain, "MAIL_EVENT", CEnumerator.DBManager.DataTypes.dbBigInt, true);


                odsSchema.Tables.Add(odtInputMain);




                // Only INPUT_MAIN is keyed, and its key is set after every table has been added,
                // by looking it up through its name.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);

                oDiagnostics = null;
                odtInputMain = null;
            }

            // The DataSet contains no rows. It returns only the table and column layout the caller
            // must fill.
            return odsSchema;
        }
        #endregion
    }
}
