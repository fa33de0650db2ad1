/*
 * Task-level work breakdown operations that share one shape: a diagnostics entry call, SQL taken
 * from CSQLManager templates and run through a CDBManager, problems recorded in moBaton.Messages,
 * and a finally block that logs exit before a jump to the End label returns.
 * CompleteTaskOnPercentageComplete chooses progress queries by the task's progress value type,
 * derives actual start and finish dates from the results and passes a one-row INPUT_MAIN data set
 * to CompleteTask. CheckResourceBookingAllowed settles the level at which time may be booked
 * against a task, AutoCorrectSchedules sends a batch of statements for a WBS or task in one
 * ExecuteSQL call, and CanUserDoThisOperation gates access to confidential orders. The two
 * GetRoleActualDuration methods load role duration data with a task-name fragment chosen by the
 * configured display style.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// 如果进度值是跟WBS相关联的，那么当WBS PC 到100%时自动完成该任务
        /// </summary>
        /// <param name="iTaskID"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode CompleteTaskOnPercentageComplete(int iTaskID)
        {
            // Returns Successful after CompleteTask has been called, Error when the task has no
            // progress-type row, and NoReturnCode for a task id of 0 or less or after a caught
            // exception. CompleteTask's own return value is not examined.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> oParamList = null;
            List<string> oSqlAggregrate = new List<string>();
            DataSet oDs = null, oRes = null, oCodeDs = null;
            DataRow oRow = null;
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.NoReturnCode;
            List<SQL> oSQLList = null;
            string sSql = string.Empty;
            // Both dates start at the call time; the finish date keeps that value when no progress
            // row comes back but a start date is found below.
            DateTime oDateStart = DateTime.Now, oDateFinishNew = DateTime.Now;
            bool bCanWork = false;
            int iProgressType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                if (iTaskID > 0)
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oSqlAggregrate = new List<string>();
                    //获取当前该任务的PROGRESS_VALUE_TYPE
                    oParamList = new List<string>();
                    oParamList.Add(iTaskID.ToString());
                    oSQLList = new List<SQL>();
                    oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetProgressValueType), Parameter = oParamList });
                    oDs = new DataSet();
                    // The first row of this result supplies PROGRESS_VALUE_TYPE now and
                    // ACT_START_DATE further down.
                    oDs = oCDBManager.GetData(oSQLList, false);
                  
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        oSQLList = new List<SQL>();
                        // A value that does not parse becomes 0. For any type other than the three
                        // below, oSQLList stays empty and GetData is called with an empty list.
                        int.TryParse(oDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType);
                        // Each known type queues two statements: a type-specific progress or
                        // milestone query, read as table 0, and GetStartLatestTimelogByTaskID,
                        // read as table 1.
                        if (iProgressType == (int)CEnumerator.PROGRESS_VALUE_TYPE.PercentageComplete)
                        {
                            //获取任务关联的WBS是否客户端都到100%
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSAvgProgressByTaskID), Parameter = oParamList });
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetStartLatestTimelogByTaskID), Parameter = oParamList });
                        }
                        else if (iProgressType == (int)CEnumerator.PROGRESS_VALUE_TYPE.ManHour)
                        {
                            //获取任务关联的WBS是否客户端都到100%
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSAvgProgressByTaskIDBaseOnManhour), Parameter = oParamList });
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetStartLatestTimelogByTaskID), Parameter = oParamList });
                        }
                        else if (iProgressType == (int)CEnumerator.PROGRESS_VALUE_TYPE.Milestone)
                        {
                            //M里程碑的任务即可
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetIsWBSMProgressByTaskID), Parameter = oParamList });
                            oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetStartLatestTimelogByTaskID), Parameter = oParamList });
                        }
                      

                        oRes = oCDBManager.GetData(oSQLList, false);
                        // Any row in table 0 allows dates to be written: its ACT_FINISH_DATE
                        // becomes both the finish and a provisional start. A DBNull in that column
                        // makes Convert.ToDateTime throw, and the catch turns it into a message.
                        if (oRes != null && oRes.Tables.Count > 0 && oRes.Tables[0].Rows.Count > 0)
                        {
                            bCanWork = true;
                            oDateFinishNew = Convert.ToDateTime(oRes.Tables[0].Rows[0]["ACT_FINISH_DATE"]);

                            //确定推荐的进度状态为限制性开始
                            oDateStart = oDateFinishNew;
                        }

                        // The task's own actual start, when present, overrides the provisional
                        // start; only without it is the latest timelog's ACT_FINISH_DATE from
                        // table 1 used. Example: a task started earlier keeps that start while its
                        // finish comes from the progress row.
                        if (oDs.Tables[0].Rows[0]["ACT_START_DATE"] != System.DBNull.Value)
                        {
                            bCanWork = true;
                            oDateStart = Convert.ToDateTime(oDs.Tables[0].Rows[0]["ACT_START_DATE"]);
                        }
                        else if (oRes != null && oRes.Tables.Count > 1 && oRes.Tables[1].Rows.Count > 0 && oRes.Tables[1].Rows[0]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                        {
                            bCanWork = true;
                            oDateStart = Convert.ToDateTime(oRes.Tables[1].Rows[0]["ACT_FINISH_DATE"]);
                        }
                        oRes = new DataSet();
                        oRow = null;

                        //获取GetSchemaCompleteTask Task的完成参数表
                        oRes = GetSchemaCompleteTask();

                        // SKIP_EDIT_SECURITY is added as an int column when the schema lacks it,
                        // because the row below always sets it.
                        if (!oRes.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oRes.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        if (oRes != null && oRes.Tables.Count > 0)
                        {
                            // bCanWork only decides whether dates are written; the row is built
                            // and CompleteTask is called either way.
                            if (bCanWork)
                            {
                                // Columns.Add with only a name creates string columns, so the
                                // DateTime values assigned below are stored as text.
                                if (!oRes.Tables["INPUT_MAIN"].Columns.Contains("ACT_FINISH_DATE"))
                                {
                                    oRes.Tables["INPUT_MAIN"].Columns.Add("ACT_FINISH_DATE");
                                }
                                if (!oRes.Tables["INPUT_MAIN"].Columns.Contains("ACT_START_DATE"))
                                {
                                    oRes.Tables["INPUT_MAIN"].Columns.Add("ACT_START_DATE");
                                }
                            }

                            oRow = oRes.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 001;//自动完成的任务process_id=1
                            oRow["TASK_ID"] = iTaskID;
                            oRow["NEED_RELEASED_OBJECT"] = 1;
                            oRow["SKIP_EDIT_SECURITY"] = 1;
                            if (bCanWork)
                            {
                                oRow["ACT_START_DATE"] = oDateStart;
                                oRow["ACT_FINISH_DATE"] = oDateFinishNew;
                            }

                            oRes.Tables["INPUT_MAIN"].Rows.Add(oRow);
                            // AcceptChanges marks the new row Unchanged before the set is handed
                            // to CompleteTask.
                            oRes.AcceptChanges();
                            //调用任务完成的方法
                            this.CompleteTask(oRes);
                        }
                    }
                    else
                    {
                        // No progress-type row: Error is returned at once; the finally block still
                        // logs exit.
                        eRtnCode = CEnumerator.ReturnCode.Error;
                        return eRtnCode;
                    }
                    // Set after CompleteTask whatever it did, including when the progress type
                    // matched none of the three branches.
                    eRtnCode = CEnumerator.ReturnCode.Successful;
                }
                // The jump passes through the finally block to the single return at End.
                goto End;
                //============================================================================================================================
                //Exception Management
                //============================================================================================================================
            }
            catch (Exception ex)
            {
                // The raw exception text is recorded, and the return code stays NoReturnCode.
                moBaton.Messages.Add(ex.Message);
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oCDBManager = null;
                oParamList = null;
                oDs = null;
                oRes = null;
                oRow = null;
                oSQLList = null;

            }

        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return eRtnCode;
        }

        /// <summary>
        /// 检查任务分配工时的等级
        /// </summary>
        /// <param name="iTaskID"></param>
        /// <param name="eBookLevels"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CheckResourceBookingAllowed(int iTaskID, ref CEnumerator.WorkBreakdownStructure.ResourceBookedLevels eBookLevels)
        {
            // Sets eBookLevels from, in order, the task's TIME_BOOKING_LEVEL, its
            // assigned-resource count and its assignment-restriction count, then clears it if a
            // configured single-input rule applies. Traces: TIME_BOOKING_LEVEL 0 gives TaskLevel;
            // non-zero with CNT 3 gives WorkPackageLevel; non-zero, CNT 0 and restriction CNT 2
            // gives ResourceLevel; non-zero with both counts 0 leaves NoLevel.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> oParamList = null;
            List<string> oParamList2 = null;
            List<string> oSqlAggregrate = new List<string>();
            DataSet oDs = null, oDs2 = null;
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.NoReturnCode;
            int iIsAllowInputTime = 0;
            int iIsAllowInputTimeSub = 0;
            int iResAssignTypeRest = 0;
            int iTaskType = -1;
            // Reset before anything else, so a task id of 0 or less returns NoLevel with
            // NoReturnCode.
            eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.NoLevel;

            List<SQL> oSQLList = null;
            string sSql = string.Empty, sTaskNames = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                //============================================================================================================================
                //Start	Diagnosis(Step 1/6)
                if (iTaskID > 0)
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oSqlAggregrate = new List<string>();

                    oParamList = new List<string>();
                    oParamList.Add(iTaskID.ToString());
                    oSQLList = new List<SQL>();
                    // FilterFields narrows the AddNewTask template to TIME_BOOKING_LEVEL. A
                    // missing row leaves the value 0, which is handled like an explicit 0 and
                    // gives TaskLevel.
                    oSQLList.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.AddNewTask), "TIME_BOOKING_LEVEL"), Parameter = oParamList });
                    oDs = new DataSet();
                    oDs = oCDBManager.GetData(oSQLList, false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    { int.TryParse(oDs.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out iIsAllowInputTime); }

                    if (iIsAllowInputTime == 0)
                    {
                        eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.TaskLevel;
                    }
                    else
                    {
                        oParamList = new List<string>();
                        oParamList.Add(iTaskID.ToString());
                        oSQLList = new List<SQL>();
                        // Only asked when booking is not at task level, so iIsAllowInputTimeSub
                        // stays 0 otherwise and a TaskLevel task never reaches WorkPackageLevel.
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetAssignResource), Parameter = oParamList });
                        oDs = new DataSet();
                        oDs = oCDBManager.GetData(oSQLList, false);
                        if(oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iIsAllowInputTimeSub);
                        }
                        
                    }
                    if (iIsAllowInputTimeSub > 0)
                    {
                        eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.WorkPackageLevel;
                    }
                    else if (iIsAllowInputTime != 0)
                    {
                        oParamList = new List<string>();
                        oParamList.Add(iTaskID.ToString());
                        oSQLList = new List<SQL>();
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetResourceAssignRestrict), Parameter = oParamList });
                        oDs = new DataSet();
                        oDs = oCDBManager.GetData(oSQLList, false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iResAssignTypeRest);
                           
                        }
                    }

                    // iResAssignTypeRest is only set in the branch above, so ResourceLevel never
                    // replaces WorkPackageLevel.
                    if (iResAssignTypeRest > 0)
                    {
                        eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.ResourceLevel;
                    }

                    //判断任务是否进行了规则属性的限制（时间单一输入的类型）===》 传出false和变更后的message
                    oDs2 = new DataSet();
                    oParamList2 = new List<string>();
                    oParamList2.Add(iTaskID.ToString());
                    // This runs for every positive task id after a level has been chosen; here
                    // GetSQL already takes the parameter list and the finished SQL string goes
                    // straight to GetData.
                    oDs2 = oCDBManager.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetCInfigureTask, oParamList2), false);
                    if (oDs2 != null && oDs2.Tables.Count > 0 && oDs2.Tables[0].Rows.Count > 0)
                    {
                        // CONFIGURE_TYPE is taken from the first row only, while TASK_NAME from
                        // every row is joined with blank lines for the message.
                        int.TryParse(oDs2.Tables[0].Rows[0]["CONFIGURE_TYPE"].ToString(), out iTaskType);
                        sTaskNames = String.Join("\n\n", oDs2.Tables[0].AsEnumerable().Select(row => row.Field<string>("TASK_NAME")));
                        // Types 1 and 2 both clear the level and add a message naming the tasks,
                        // with message ids taken from the AddNewTask and AddNewTask1 enum values.
                        // The method then returns NoReturnCode, not Successful.
                        if (iTaskType == 1)
                        {
                            eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.NoLevel;
                            oParamList2 = new List<string>();
                            oParamList2.Add(sTaskNames);
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.AddNewTask, oParamList2), string.Empty);
                            return eRtnCode;
                        }
                        else if (iTaskType == 2)
                        {
                            eBookLevels = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.NoLevel;
                            oParamList2 = new List<string>();
                            oParamList2.Add(sTaskNames);
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.AddNewTask1, oParamList2), string.Empty);
                            return eRtnCode;
                        }
                    }

                    // Any other CONFIGURE_TYPE, or no row at all, keeps the level chosen above.
                    eRtnCode = CEnumerator.ReturnCode.Successful;
                }
                goto End;
                //============================================================================================================================
                //Exception Management
                //============================================================================================================================
            }
            catch (Exception ex)
            {
                // After an exception the level keeps whatever had been assigned before it, and the
                // code stays NoReturnCode.
                moBaton.Messages.Add(ex.Message);
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oCDBManager = null;
                oParamList = null;
                oSqlAggregrate = null;
                oDs = null;
                oSQLList = null;


            }

        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return eRtnCode;
        }

        public CEnumerator.ReturnCode AutoCorrectSchedules(int iWBSId, int iTaskId = 0)
        {
            // Sends a batch of WBS statements in one ExecuteSQL call, scoped by a WBS id, a task
            // id or both; the WBS's MIN_RULE_DATE_AS_SCH_START setting decides whether four extra
            // statements are queued first. Returns Successful only when ExecuteSQL reports
            // success.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.NoReturnCode;
            string sSql = string.Empty;

            List<string> oParamList = null;
            List<string> oSqlAggregrate = null;
            List<string> oMsgList = null;

            int iWbsIdTemp = -1;
            int iWbsMinJudgeTaskDate = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                //============================================================================================================================
                //Exception Management
                //============================================================================================================================
                //参数非空检查
                if (iWBSId < 1 && iTaskId < 1)
                {
                    //NoCallingParameter
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodAll.NoCallingParameter));
                    // Both ids below 1, including the default iTaskId of 0, leave nothing to scope
                    // the batch by, so NoCallingParameter is recorded.
                    return eRtnCode;
                }

                oCDBManager = new CDBManager(ref moBaton);
                if (iWBSId > 0)
                {
                    iWbsIdTemp = iWBSId;
                }
                else
                {
                    // With only a task id, the WBS id is looked up in WBS_DETAILS by TASK_ID; it
                    // is used only to read the configuration, not to filter the statements.
                    DataSet oDs1 = new DataSet();
                    CSQLManager.MakeParm(ref oDs1, "TASK_ID", CEnumerator.DBManager.DataTypes.IntegerType, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    oCDBManager.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref iWbsIdTemp, oDs1);
                }

                //取判定任务日期的推荐规则值
                oParamList = new List<string>();
                oParamList.Add(iWbsIdTemp.ToString());
                // Only MIN_RULE_DATE_AS_SCH_START is kept; with no row the value stays -1, and a
                // value that fails to parse becomes 0.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetConfigWbsByWbsId, oParamList), "MIN_RULE_DATE_AS_SCH_START");
                DataSet oDs = new DataSet();
                oDs = oCDBManager.GetData(sSql, false);
                if(oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["MIN_RULE_DATE_AS_SCH_START"].ToString(), out iWbsMinJudgeTaskDate);
                }

                // Every template gets two filter fragments, " AND WBS_ID = n" and " AND TASK_ID =
                // n", or empty strings. Example: AutoCorrectSchedules(0, 42) gives an empty first
                // fragment and " AND TASK_ID = 42".
                oParamList = new List<string>();
                if (iWBSId > 0)
                {
                    oParamList.Add(" AND WBS_ID = " + iWBSId.ToString());
                }
                else
                {
                    oParamList.Add(string.Empty);
                }

                if (iTaskId > 0)
                {
                    oParamList.Add(" AND TASK_ID = " + iTaskId.ToString());
                }
                else
                {
                    oParamList.Add(string.Empty);
                }
                oSqlAggregrate = new List<string>();
                // Only the JudgeBySchStart rule queues these four statements, and they sit ahead
                // of the four that are always queued.
                if (iWbsMinJudgeTaskDate == (int)CEnumerator.ValueJudgeTaskDateAs.JudgeBySchStart)
                {
                    sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSCompletedDetails, oParamList);
                    oSqlAggregrate.Add(sSql);

                    sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSActFinishSchStartMinToNowDetails, oParamList);
                    oSqlAggregrate.Add(sSql);

                    sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSActFinishSchStartMinToNowDetails_WithIgnoreNext, oParamList);
                    oSqlAggregrate.Add(sSql);

                    sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSActirallyAvgTimeMinToNowDetails_WithIgnoreNext, oParamList);
                    oSqlAggregrate.Add(sSql);
                }

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSProgressDetailIsCompleted, oParamList);
                oSqlAggregrate.Add(sSql);

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSProgressValueIsValidDetails, oParamList);
                oSqlAggregrate.Add(sSql);

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSProgressDetailIsCompleted_WithIgnoreNext, oParamList);
                oSqlAggregrate.Add(sSql);

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSProgressValueIsValidDetails_WithIgnoreNext, oParamList);
                oSqlAggregrate.Add(sSql);

                // All queued statements go to a single ExecuteSQL call; any result other than
                // Successful records WBSCalculateFailed and returns NoReturnCode.
                if (oCDBManager.ExecuteSQL(oSqlAggregrate) != CEnumerator.ReturnCode.Successful)
                {
                    //WBSCalculateFailed
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Utilities, (int)CEnumerator.MethodUtilities.WBSCalculateFailed));
                    return eRtnCode;
                }

                //============================================================================================================================
                //Successful
                eRtnCode = CEnumerator.ReturnCode.Successful;
                goto End;
            }
            catch (Exception ex)
            {
                // Exceptions become a SystemFatalError message carrying the exception text.
                oMsgList = new List<string>();
                oMsgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodAll.SystemFatalError, oMsgList));
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oCDBManager = null;
                oParamList = null;
                oSqlAggregrate = null;
                oMsgList = null;
            }
        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return eRtnCode;
        }

        /// <summary>
        /// 验证用户是否可以操作改WBS节点数据
        /// 如果命令参数需要检查机密项目的权限则进行此验证
        /// 管理员、项目经理、项务时刻表管理员、WBS管理员跳过此验证
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="sLoginName"></param>
        /// <returns></returns>
        public bool CanUserDoThisOperation(int Id, string sLoginName)
        {
            // Returns true unless the parameters are missing, the WBS node is not found, or the
            // node belongs to a confidential order with no ORDER_RESOURCES row for the login; each
            // false result adds its own message. There is no catch block, so exceptions from the
            // database calls reach the caller after the finally block runs.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            // Starts true so the non-confidential path can reach End without setting it.
            bool bRtn = true;
            List<string> oMsgList = null;
            List<string> oParamList = null;
            int iOrderId = -1;
            int iIsConfidential = -1;
            DataSet oDs = null, oDsCounter = null;
            string sSql = string.Empty;
            List<SQL> oSQLList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                //============================================================================================================================
                //Exception Management
                //============================================================================================================================
                //参数非空检查
                if (Id < 1 || sLoginName.Trim().Length == 0)
                {
                    //NoCallingParameter
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.AllModules_CommonLogic, (int)CEnumerator.MethodAll.NoCallingParameter));
                    // A login of only spaces counts as missing, the same as an id below 1.
                    bRtn = false;
                    return bRtn;
                }

                //检查项目是否机密
                oCDBManager = new CDBManager(ref moBaton);
                oDsCounter = new DataSet();
                oParamList = new List<string>();
                oParamList.Add(Id.ToString());
                // Only IS_CONFIDENTIAL and ORDER_ID are kept from the GetOrderInfoByWbsTaskId
                // template, which takes the node id as its parameter.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetOrderInfoByWbsTaskId), "IS_CONFIDENTIAL,ORDER_ID");
                oSQLList = new List<SQL>();
                oSQLList.Add(new SQL() { Query = sSql, Parameter = oParamList });
                oDsCounter = oCDBManager.GetData(oSQLList, false);
                if (oDsCounter == null || oDsCounter.Tables.Count < 1 || oDsCounter.Tables[0].Rows.Count < 1)
                {
                    //此级WBS节点（项目节点、部分节点或任务节点）不存在
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetWBSLevelDetail_WBSNotExisted_Error));
                    bRtn = false;
                    return bRtn;
                }

                // Values that do not parse become 0; an ORDER_ID of 0 skips the confidential check
                // and leaves the result true.
                int.TryParse(oDsCounter.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iIsConfidential);
                int.TryParse(oDsCounter.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);


                //检查机密项目操作权限
                if (iOrderId > 0 && iIsConfidential == (int)CEnumerator.YES_NO.Yes)
                {
                    // Applies only when the node has an order and IS_CONFIDENTIAL equals
                    // YES_NO.Yes: the login must then have at least one ORDER_RESOURCES row
                    // matching both ORDER_ID and LOGIN_NAME.
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.IntegerType, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringType, sLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oCDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDs) < 1)
                    {
                        //无权操作机密项目
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.ORD, (int)CEnumerator.MethodOrder.NoAccessRightForConfidentialOrder_Error));
                        bRtn = false;
                        return bRtn;
                    }
                }
                //============================================================================================================================
                //Successful
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oMsgList = null;
                oParamList = null;
                oDsCounter = null;
                oDs = null;
                oCDBManager = null;
            }
        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return bRtn;
        }

        public CEnumerator.ReturnCode GetRoleActualDurationList(string sFilterCondition, ref DataSet oDsRoleActualDurationList)
        {
            // Loads role actual-duration rows into the ref data set using a template that takes
            // the caller's filter text and a task-name fragment. Returns Successful once GetData
            // has returned, whatever the result holds.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.NoReturnCode;
            List<string> oMsgList = null;
            List<string> oParamList = null;
            string sSql = string.Empty;
            string sSqlLanguage = string.Empty;
            int iWBSLevelDisplayStyle = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                //get the display style
                oCDBManager = new CDBManager(ref moBaton);
                // Read from CONFIG_WBS with no filter; the initial 0 is what the switch sees if
                // GetFieldValue leaves the value unchanged.
                oCDBManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplayStyle, null);

                //get the selected language
                oParamList = new List<string>();
                // The prefix "WD." is the only parameter passed to the task-name fragment
                // templates.
                oParamList.Add("WD.");
                //0.english 1.chinese
                switch (iWBSLevelDisplayStyle)
                {
                    // Only the chinese style selects the Chinese fragment; english and any other
                    // value fall to the same default fragment.
                    case (int)CEnumerator.WBSLevelDisplayStyle.english:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionByFlag, oParamList);
                        break;
                    case (int)CEnumerator.WBSLevelDisplayStyle.chinese:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionForChineseByFlag, oParamList);
                        break;
                    default:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionByFlag, oParamList);
                        break;
                }

                // The caller's data set is replaced before the query runs, so if GetData throws
                // the caller is left holding this empty DataSet.
                oDsRoleActualDurationList = new DataSet();
                oParamList = new List<string>();
                if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Length > 0)
                {
                    // Every single quote in the filter, and in the fragment below, is replaced by
                    // the token *_NCS_SINGLE_QUOTES_* before it becomes a template parameter.
                    oParamList.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                }
                else
                {
                    // Without a filter the first parameter is an empty string.
                    oParamList.Add(string.Empty);
                }
                oParamList.Add(sSqlLanguage.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS,(int)CEnumerator.MethodWorkBreakdownStructure.GetRoleActualDurationList, oParamList);
                oDsRoleActualDurationList = oCDBManager.GetData(sSql, false);

                //ok
                eRtnCode = CEnumerator.ReturnCode.Successful;
                goto End;
            }
            catch (Exception ex)
            {
                oMsgList = new List<string>();
                oMsgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodAll.SystemFatalError, oMsgList));
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oMsgList = null;
                oCDBManager = null;
                oCDBManager = null;
                oParamList = null;
            }
        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return eRtnCode;
        }


        public CEnumerator.ReturnCode GetRoleActualDurationDetails(int iWBSTaskGroupActualId, ref DataSet oDsRoleActualDurationDetails)
        {
            // Follows the same steps as GetRoleActualDurationList, except that the first template
            // parameter is a task group actual id instead of filter text.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.NoReturnCode;
            List<string> oMsgList = null;
            List<string> oParamList = null;
            string sSql = string.Empty;
            string sSqlLanguage = string.Empty;
            int iWBSLevelDisplayStyle = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryExitPerformance);

                //============================================================================================================================
                //Exception Management
                //============================================================================================================================
                //参数非空检查
                if (iWBSTaskGroupActualId < 1)
                {
                    //NoCallingParameter
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodAll.NoCallingParameter));
                    // A non-positive id returns NoReturnCode before the ref data set is touched.
                    return eRtnCode;
                }

                //============================================================================================================================
                //get the display style
                oCDBManager = new CDBManager(ref moBaton);
                oCDBManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplayStyle, null);

                //get the selected language
                oParamList = new List<string>();
                oParamList.Add("WD.");
                //0.english 1.chinese
                switch (iWBSLevelDisplayStyle)
                {
                    case (int)CEnumerator.WBSLevelDisplayStyle.english:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionByFlag, oParamList);
                        break;
                    case (int)CEnumerator.WBSLevelDisplayStyle.chinese:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionForChineseByFlag, oParamList);
                        break;
                    default:
                        sSqlLanguage = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetTaskNameSelectionForUnionByFlag, oParamList);
                        break;
                }

                // Replaced before the query, as in the list method, so a failed query leaves an
                // empty DataSet with the caller.
                oDsRoleActualDurationDetails = new DataSet();
                oParamList = new List<string>();
                // The id goes first and the quote-escaped name fragment second; the id comes from
                // an integer, so no escaping is applied to it.
                oParamList.Add(iWBSTaskGroupActualId.ToString());
                oParamList.Add(sSqlLanguage.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                sSql = CSQLManager.GetSQL((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodWorkBreakdownStructure.GetRoleActualDurationDetails, oParamList);
                oDsRoleActualDurationDetails = oCDBManager.GetData(sSql, false);

                //ok
                eRtnCode = CEnumerator.ReturnCode.Successful;
                goto End;
            }
            catch (Exception ex)
            {
                oMsgList = new List<string>();
                oMsgList.Add(ex.Message);
                // Exceptions become a SystemFatalError message with the exception text, and the
                // code stays NoReturnCode.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WBS, (int)CEnumerator.MethodAll.SystemFatalError, oMsgList));
                goto End;
            }
            finally
            {
                //============================================================================================================================
                //End Diagnosis(Step 3/6)	
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //============================================================================================================================
                //Clean Resources(Step 4/6)
                oDiagnostics = null;
                oMsgList = null;
                oCDBManager = null;
                oCDBManager = null;
                oParamList = null;
            }
        End:
            //============================================================================================================================
            //Return(Step 6/6)
            return eRtnCode;
        }
    }
}
