/*
 * Removes resources from a task and checks whether a task and the tasks under it may be revised.
 * RemoveTaskResource checks the input DataSet and runs two validators. It then builds one list of
 * parameterized SQL entries from the two removal tables and runs them in a single ExecuteSQL call.
 * ValidateDataReviseTask checks the fields of INPUT_MAIN. ValidateReviseTask loads the task rows,
 * checks the caller's rights, then recursively runs status, workflow, transmittal and check-out
 * checks on each row, writing every failure into the shared oDtErrors table. All methods report
 * through moBaton's message list, and each wraps its work in FunctionStart/FunctionEnd
 * diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Remove Task Resource

        /// <summary>
        /// Returns Success only when input checks, both validators and the SQL batch all pass;
        /// every other path returns Failure. TASK_ID is read from Tables[0] rather than by name, so
        /// the input is expected to have INPUT_MAIN as its first table.
        /// </summary>
        private ReturnCode RemoveTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;

            ReturnCode eReturn = ReturnCode.Failure;
            List<string> sParams1 = null;
            List<string> oSql1 = null;

            int iTaskId = -1;
            List<SQL> oSql = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionStart);

                // The conditions short-circuit left to right, so no table or row is indexed until
                // the counts are known. For example, a DataSet holding only INPUT_MAIN fails at
                // the first count check, because 1 is less than 2.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 2, null, 1));
                    return eReturn;
                }

                // Each validator's result is cast to ReturnCode, and anything other than Success,
                // including a warning, stops the method before any SQL is built.
                ReturnCode eRet = (ReturnCode)ValidateDataRemoveTaskResource(oDsInput);

                if (eRet != ReturnCode.Success)
                {
                    return eReturn;
                }
                eRet = (ReturnCode)ValidateRemoveTaskResource(oDsInput);

                if (eRet != ReturnCode.Success)
                {
                    return eReturn;
                }
                // The database manager is created only after validation passes, so rejected input
                // never touches the database.
                oDbManager = new CDBManager(ref moBaton);

                oSql = new List<SQL>();
                oSql1 = new List<string>();

                // One entry for SQL 2016 is added per access-resource row, with parameters [task
                // id, LOGIN_NAME].
                if (oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Count; i++)
                    {

                        // A new list is made for every row because each SQL object keeps a
                        // reference to its Parameter list. Reusing one list would leave every
                        // entry holding the last row's login name.
                        sParams1 = new List<string>();
                        sParams1.Add(iTaskId.ToString());
                        sParams1.Add(oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows[i]["LOGIN_NAME"].ToString());

                        oSql.Add(new SQL
                        {
                            Query = CSQLManager.GetSQL(Modules.WBS, 2016),
                            Parameter = sParams1
                        });

                    }
                }


                // One entry for SQL 2017 is added per resource row, followed by a single 1117 and
                // a single 1125 entry that take only the task id. The task-level statements are
                // added only when this table has rows. For three login rows this block adds five
                // entries.
                if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows.Count; i++)
                    {
                        sParams1 = new List<string>();
                        sParams1.Add(iTaskId.ToString());
                        sParams1.Add(oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows[i]["LOGIN_NAME"].ToString());

                        oSql.Add(new SQL
                        {
                            Query = CSQLManager.GetSQL(Modules.WBS, 2017),
                            Parameter = sParams1
                        });

                    }
                    // This one-item list is shared by the 1117 and 1125 entries; it is not changed
                    // after being added.
                    sParams1 = new List<string>();
                    sParams1.Add(iTaskId.ToString());

                    oSql.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.WBS, 1117),
                        Parameter = sParams1
                    });

                    oSql1.Add(CSQLManager.GetSQL(Modules.WBS, 1125, sParams1));
                    oSql.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.WBS, 1125),
                        Parameter = sParams1
                    });

                }

                // When neither removal table has rows, nothing is executed and the method still
                // returns Success.
                if (oSql.Count > 0)
                {
                    // The whole list goes in one call, in the order it was built: access removals,
                    // then resource removals, then the two task-level statements. A non-Success
                    // result adds a database message and returns Failure.
                    if (oDbManager.ExecuteSQL(oSql) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Database, 26, null, 1));
                        return eReturn;
                    }
                }


                eReturn = ReturnCode.Success;
            }

            catch (Exception ex)
            {
                // The exception text becomes the detail of the generic WBS error message, and the
                // method returns Failure.
                System.Collections.Generic.List<String> sMsgDetails = new System.Collections.Generic.List<String>();
                sMsgDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 1, sMsgDetails));
                return eReturn;
            }
            finally
            {
                // Runs on every exit, including the early returns, so each FunctionStart logged
                // above has a matching FunctionEnd. oDiagnostics is created before the try block
                // so that it is available here.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oSql1 = null;
                sParams1 = null;
                oDbManager = null;
                oSql = null;
            }
            return eReturn;
        }
        #endregion


        #region Validate Revise Task

        /// <summary>
        /// Returns Success only when INPUT_MAIN passes ValidateInputDataTable, with PROCESS_ID,
        /// TASK_ID and TASK_STATUS required and PROCESS_ID, TASK_ID as key fields. A null DataSet
        /// adds a message to moBaton and returns Failure.
        /// </summary>
        private ReturnCode ValidateDataReviseTask(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eRet = ReturnCode.Failure;
            List<String> sMsgDetails = null;
            List<CMessage> oMessages = null;
            String sTableName = string.Empty;
            String sRequiredFields = string.Empty;
            String sKeyFields = string.Empty;

            try
            {

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionStart);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // An empty DataSet only adds a message to the local list; the table check
                    // below still runs and decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        oMessages.Add(CMsgManager.GetMessage(Modules.WBS, 24, null, 1));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sRequiredFields = "PROCESS_ID,TASK_ID,TASK_STATUS";
                    sKeyFields = "PROCESS_ID,TASK_ID";

                    if (oTools.ValidateInputDataTable(Modules.WBS, ref oMessages, ref oDsInput, sTableName, sRequiredFields, sKeyFields) == true)
                    {
                        eRet = ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 2, null, 1));
                    return eRet;
                }

            }

            catch (Exception ex)
            {
                sMsgDetails = new List<string>();
                sMsgDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 1, sMsgDetails));
                return eRet;
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oMessages = null;
                sMsgDetails = null;
            }
            return eRet;
        }

        /// <summary>
        /// Validates one task and the rows its query returns, recursing into the tasks found by SQL
        /// 72. The result is Success when no check failed. It is FailWarning once any row hits a
        /// transmittal or check-out failure, and Failure otherwise. Failures are also written into
        /// oDtErrors, one row per failed check, through FillProcessDetails.
        /// </summary>
        private ReturnCode ValidateReviseTask(Int32 iTaskId, ref DataTable oDtErrors, bool bIsWbsRevised = false, bool bNeedToReviseChild = true, bool bIsLeavingExternalStage = false, bool bRetainStatus = false, bool bTaskReviseOnDocRevise = false,Wrench_Shared.CEnumerator.Task.RevisePurpose eRevisePurpose = Wrench_Shared.CEnumerator.Task.RevisePurpose.Undefined)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            CSecurity oSecurity;
            CWorkflow oWorkflow;

            CTools oTools;

            ReturnCode eRet = ReturnCode.Failure;

            Objects eObject = Objects.Task;

            DataSet oDS = null;
            DataSet oDsNext = null;
            DataSet oDsParent = null;
            DataRow[] oRows = null;
            DataSet oWholeData = null;
            DataSet oDSWorkflow = null;

            List<String> sParams = null;
            List<String> oSQL = null;
            List<String> sMsgDetails = null;

            String sTaskName = string.Empty;
            String sRevise = "Revise";

            bool bIsAuthorised = true;

            Int32 iStatus = -1;
            Int32 iChildTaskId = -1;
            Int32 iIsSummary = -1;
            Int32 iWbsStatus = -1;
            Int32 iObjectTaskId = -1;
            Int32 iObjectType = -1;
            Int32 iCtValue = 0;
            Int32 iOut = 0;
            Int32 iWbsIdOut = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionStart);
                // Task ids below 1 are rejected before any database work.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 2, null, 1));
                    return eRet;
                }
                oDbManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);
                oTools = new CTools(ref moBaton);
                DataSet oTmpWbs = null;
                CSQLManager.MakeParm(ref oTmpWbs, "TASK_ID", DBManager.DataTypes.Integer, iTaskId.ToString(), DBManager.DBOperators.Equals);
                // WBS_ID is looked up from WBS_DETAILS by TASK_ID. If the lookup fails, the method
                // returns Failure without adding a message of its own.
                if (oDbManager.GetFieldValue("WBS_DETAILS", "WBS_ID", ref iWbsIdOut, oTmpWbs) != ReturnCode.Success)
                {
                    return eRet;
                }

                sParams = new List<String>();
                oSQL = new List<String>();
                sParams.Add(iTaskId.ToString());
                sParams.Add(iWbsIdOut.ToString());
                sRevise = "Revise";



                // Picks the row source: SQL 94 when the WBS is being revised, SQL 4 narrowed to
                // four columns when children are not revised, and SQL 78 otherwise. Each takes
                // [task id, WBS id]. Later code reads TASK_ID, TASK_NAME and WBS_ID from these
                // rows, so any query chosen here must return those columns.
                if (bIsWbsRevised)
                {
                    oSQL.Add(CSQLManager.GetSQL(Modules.WBS, 94, sParams));
                }
                else
                {
                    if (!bNeedToReviseChild)
                    {
                        oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WBS, 4, sParams), "TASK_ID,STATUS,TASK_NAME,WBS_ID"));
                    }
                    else
                    {
                        oSQL.Add(CSQLManager.GetSQL(Modules.WBS, 78, sParams));
                    }
                }



                oDS = oDbManager.GetData(oSQL, false);

                if (oDS == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Database, 26, null, 1));
                    return eRet;
                }

                // The whole operation is refused only when the purpose is not Process, rows exist,
                // the user is not an active workflow user on the task, and the user lacks the
                // Revise right on the WBS taken from the first row. The row count is tested before
                // Rows[0] is read.
                if (eRevisePurpose != Task.RevisePurpose.Process && oDS.Tables[0].Rows.Count > 0 && !(oWorkflow.IsActiveUser(iTaskId, Objects.Task, moBaton.msLoginName, ref oDSWorkflow, false)) && oSecurity.CheckSecurity(Objects.WBS, int.Parse(oDS.Tables[0].Rows[0]["WBS_ID"].ToString()), WorkBreakdownStructure.Security.Revise, moBaton.msLoginName, false) != SecurityAccess.Authorized)
                {

                    // The task name for the error row comes from the fetched rows when the task is
                    // among them; otherwise it is read from WBS_DETAILS.
                    oRows = oDS.Tables[0].Select("TASK_ID =" + iTaskId);
                    if (oRows.Length != 0)
                    {
                        sTaskName = oRows[0]["TASK_NAME"].ToString();
                    }
                    else
                    {
                        oDsParent = new DataSet();
                        CSQLManager.MakeParm(ref oDsParent, "TASK_ID", DBManager.DataTypes.Integer, iTaskId.ToString(), DBManager.DBOperators.Equals);
                        oDbManager.GetFieldValue("WBS_DETAILS", "TASK_NAME", ref sTaskName, oDsParent);
                    }

                    // The most recent baton message is recorded as the reason for the failure.
                    oTools.FillProcessDetails(oDtErrors, iTaskId, sRevise, Objects.Task, iTaskId, sTaskName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                    return eRet;
                }



                // bIsAuthorised is not reset for each row, so a failure on any row keeps the final
                // result from being Success.
                for (Int32 iChild = 0; iChild < oDS.Tables[0].Rows.Count; iChild++)
                {
                    sParams = new List<string>();
                    oSQL = new List<String>();

                    // If TASK_ID does not parse, TryParse sets iChildTaskId to 0, and the queries
                    // below run with 0.
                    Int32.TryParse(oDS.Tables[0].Rows[iChild]["TASK_ID"].ToString(), out iChildTaskId);
                    sParams.Add(iChildTaskId.ToString());
                    oSQL.Add(CSQLManager.GetSQL(Modules.WBS, 72, sParams));
                    oDsNext = oDbManager.GetData(oSQL, false);

                    if (oDsNext == null || oDsNext.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Database, 26, null, 1));
                        return eRet;
                    }
                    if (oDsNext.Tables[0].Rows.Count > 0)
                    {
                        for (int ict = 0; ict < oDsNext.Tables[0].Rows.Count; ict++)
                        {
                            Int32.TryParse(oDsNext.Tables[0].Rows[ict]["TASK_ID"].ToString(), out iCtValue);
                            // Each next task is validated with the same flags, except
                            // bTaskReviseOnDocRevise, which is passed as false. The recursive
                            // result is not assigned, so its failures reach the caller only as
                            // rows in oDtErrors and messages on moBaton.
                            ValidateReviseTask(iCtValue, ref oDtErrors, bIsWbsRevised,bNeedToReviseChild,bIsLeavingExternalStage,bRetainStatus,false,eRevisePurpose);
                        }
                    }

                    sParams = new List<String>();
                    oSQL = new List<String>();

                    sParams.Add(iChildTaskId.ToString());
                    // Four queries are sent together, and the table renames below depend on their
                    // results coming back in this order: details, linked objects, transmittals,
                    // check-out count.
                    oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WBS, 4, sParams), "STATUS,IS_SUMMARY,WBS_STATUS"));
                    oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WBS, 51, sParams), "OBJECT_TYPE,OBJECT_ID"));
                    oSQL.Add(CSQLManager.GetSQL(Modules.WBS, 68, sParams));
                    oSQL.Add(CSQLManager.GetSQL(Modules.WBS, 69, sParams));

                    oWholeData = oDbManager.GetData(oSQL, false);
                    // Fewer than four result tables is treated as a database error and ends
                    // validation for the whole call.
                    if (oWholeData == null || oWholeData.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Database, 26, null, 1));
                        return eRet;
                    }


                    oWholeData.Tables[0].TableName = "WBS_DETAILS";
                    oWholeData.Tables[1].TableName = "OBJECT_DETAILS";
                    oWholeData.Tables[2].TableName = "TRANSMITTAL";
                    oWholeData.Tables[3].TableName = "CHECK_OUT_INFO";

                    // iStatus is read for this row here, or -1 when there is no row or it does not
                    // parse. Tasks with linked objects that are not the top task are skipped only
                    // when this status is CreateByFile.
                    if (oWholeData.Tables["WBS_DETAILS"].Rows.Count < 1 || !Int32.TryParse(oWholeData.Tables["WBS_DETAILS"].Rows[0]["STATUS"].ToString(), out iStatus))
                    {
                        iStatus = -1;
                    }
                    // A row that is not the top task, has linked objects and has status
                    // CreateByFile gets no checks at all.
                    if (oWholeData.Tables.Count > 0 && oWholeData.Tables.Contains("OBJECT_DETAILS") && oWholeData.Tables["OBJECT_DETAILS"].Rows.Count > 0 && iStatus == (int)Task.Status.CreateByFile && iChildTaskId != iTaskId)
                    {
                        //do not validate with status as create by file
                        // do not check validation if child is file
                    }

                    else
                    {
                        // Per-row permission uses the CreateSubtask right on the task itself.
                        // Active workflow users and the Process purpose bypass it. No new message
                        // is added here, so the error row reuses the latest baton message.
                        if (!(oWorkflow.IsActiveUser(iChildTaskId, Objects.Task, moBaton.msLoginName, ref oDSWorkflow, false)) && eRevisePurpose!=Task.RevisePurpose.Process && oSecurity.CheckSecurity(Objects.Task, iChildTaskId,
                                                                Wrench_Shared.CEnumerator.Task.Security.CreateSubtask, moBaton.msLoginName, false) != SecurityAccess.Authorized)
                        {
                            bIsAuthorised = false;
                            oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                        }

                        // A missing details row stops the whole call with message 515 and returns
                        // the current eRet, which may already be FailWarning.
                        if (oWholeData.Tables["WBS_DETAILS"].Rows.Count < 1)
                        {
                            bIsAuthorised = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 515, null, 1));
                            return (ReturnCode)eRet;
                        }
                        // An External task is blocked unless the caller is leaving the external
                        // stage; a YetToRevise task is always blocked. Both cases use message 118.
                        if (Int32.TryParse(oWholeData.Tables["WBS_DETAILS"].Rows[0]["STATUS"].ToString(), out iStatus))
                        {
                            iOut = 0;
                            if (iStatus == (int)Task.Status.External && !bIsLeavingExternalStage)
                            {
                                bIsAuthorised = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 118, null, 1));

                                oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                            }
                            else if (iStatus == (int)Task.Status.YetToRevise)
                            {
                                bIsAuthorised = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 118, null, 1));
                                oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);


                            }



                        }


                        // A summary task with status CreateByFile is blocked only when children
                        // are to be revised.
                        if ((Int32.TryParse(oWholeData.Tables["WBS_DETAILS"].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary) && iIsSummary == 1 && iStatus == (int)Task.Status.CreateByFile) & bNeedToReviseChild)
                        {
                            bIsAuthorised = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 117, null, 1));

                            oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                        }

                        // A WBS_STATUS of 2 blocks the row with message 191.
                        if (Int32.TryParse(oWholeData.Tables["WBS_DETAILS"].Rows[0]["WBS_STATUS"].ToString(), out iWbsStatus) && iWbsStatus == 2)
                        {
                            bIsAuthorised = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 191, null, 1));
                            oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                        }




                        // Open or Completed tasks with no workflow of their own are checked
                        // through their linked objects. The first object that has a direct or
                        // indirect workflow records one error, and the scan stops there.
                        if (iStatus == (int)Task.Status.Open || iStatus == (int)Task.Status.Completed)
                        {
                            if (oWorkflow.GetObjectWF(Objects.Task, iChildTaskId, true) < 1)
                            {
                                for (int i = 0; i < oWholeData.Tables["OBJECT_DETAILS"].Rows.Count; i++)
                                {
                                    Int32.TryParse(oWholeData.Tables["OBJECT_DETAILS"].Rows[i]["OBJECT_ID"].ToString(), out iObjectTaskId);
                                    Int32.TryParse(oWholeData.Tables["OBJECT_DETAILS"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                                    // Enum.TryParse accepts any integer string, even one that
                                    // matches no defined Objects member. If parsing fails, eObject
                                    // becomes the default value.
                                    Enum.TryParse<Objects>(iObjectType.ToString(), out eObject);
                                    if (oWorkflow.HasDirectOrIndirectWF(iObjectTaskId, eObject))
                                    {
                                        bIsAuthorised = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 119, null, 1));
                                        oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                                        break;
                                    }
                                }
                            }
                        }

                        // Existing transmittal rows block the revise and set the result to
                        // FailWarning.
                        if (iOut == 0 && oWholeData.Tables["TRANSMITTAL"].Rows.Count > 0)
                        {
                            bIsAuthorised = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 121, null, 1));
                            eRet = ReturnCode.FailWarning;
                            oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                        }
                        // A CNT above zero in the first check-out row blocks the revise with
                        // FailWarning. A CNT that is not numeric makes Int32.Parse throw, which is
                        // handled by the catch below.
                        if (oWholeData.Tables["CHECK_OUT_INFO"].Rows.Count > 0 && Int32.Parse(oWholeData.Tables["CHECK_OUT_INFO"].Rows[0]["CNT"].ToString()) > 0)
                        {
                            bIsAuthorised = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 122, null, 1));
                            eRet = ReturnCode.FailWarning;
                            oTools.FillProcessDetails(oDtErrors, iChildTaskId, sRevise, Objects.Task, iChildTaskId, oDS.Tables[0].Rows[iChild]["TASK_NAME"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, ErrorType.Custom);
                        }
                    }


                }


                // Success is set only here, after every row passed every check.
                if (bIsAuthorised)
                {
                    eRet = ReturnCode.Success;
                }


            }

            catch (Exception ex)
            {
                // An exception returns the current eRet, which may be Failure or FailWarning, and
                // adds the exception text to the generic WBS error message.
                sMsgDetails = new List<string>();
                sMsgDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 1, sMsgDetails));
                return eRet;
            }

            finally
            {
                // Closes the diagnostics bracket on every exit path, including the early returns
                // inside the loop.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oDbManager = null;
                oWorkflow = null;
                oDsNext = null;
                oWholeData = null;
                oDS = null;
                sParams = null;
                oSQL = null;
                sMsgDetails = null;
                oSecurity = null;
                oTools = null;
                oDsParent = null;
            }
            return eRet;
        }

        #endregion
    }



}
