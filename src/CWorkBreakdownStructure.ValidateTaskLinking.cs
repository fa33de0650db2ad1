/*
 * Validates input for linking predecessor tasks to a task, and describes and validates input for
 * removing a task; every result is reported through moBaton.Messages. ValidateTaskLinking is the
 * path that uses the database. It checks that the required tables are present and then calls
 * ValidateDataTaskLinking, which checks the shape of the tables through
 * CTools.ValidateInputDataTable. After that it confirms in WBS_DETAILS that the main task and each
 * predecessor exist, and it rejects self-links and predecessors found by a circular-dependency
 * query. GetSchemaRemoveTask and ValidateDataRemoveTask both work on the same INPUT_MAIN columns.
 * Each method brackets its work with a diagnosis Start and End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Resources;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Checks the shape of linking input in two ValidateInputDataTable passes, one over
        /// INPUT_MAIN and one over INPUT_TASK_LINKED_WBS_CREATE. Their messages are collected in a
        /// local list, and ReturnOk is returned only when both passes succeed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataTaskLinking(DataSet oDsInput)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            // The method starts as ReturnError, so any path where the two passes do not both
            // succeed reports an error.
            CEnumerator.ReturnCode nMainReturn = CEnumerator.ReturnCode.ReturnError;
            string sRequired = string.Empty;
            string sOptional = string.Empty;
            string sKey = string.Empty;
            List<CMessage> lstMsgs = null;
            bool bValidMain = false;
            bool bValidChildren = false;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // At this point lstMsgs is still null, so the finally block adds nothing beyond
                // the EmptyDataSet message.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.EmptyDataSet));
                    return nMainReturn;
                }

                CTools moTools = new CTools(ref moBaton);

                lstMsgs = new List<CMessage>();


                // Having fewer than two tables only adds an EmptyInput message. Both passes still
                // run, so all shape problems are reported together.
                if (oDsInput.Tables.Count < 2)
                {
                    lstMsgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.EmptyInput));
                }

                sRequired = "INPUT_MAIN";
                sOptional = "PROCESS_ID,TASK_ID";
                sKey = "PROCESS_ID,TASK_ID";

                // lstMsgs is passed by ref, so both passes add to the same list, which the finally
                // block moves onto the baton.
                bValidMain = moTools.ValidateInputDataTable(CEnumerator.Modules.W7_TASK, ref lstMsgs, ref oDsInput, sRequired, sOptional, sKey);

                // The key is cleared here, so the child pass uses no key columns unless the check
                // below sets them.
                sKey = string.Empty;

                sRequired = "INPUT_TASK_LINKED_WBS_CREATE";
                sOptional = "PROCESS_ID,PRE_TASK_ID,TYPE,LAG";

                // Key columns are set only when the link table exists and has rows. A missing or
                // empty table is validated with an empty key.
                if (oDsInput.Tables.Contains("INPUT_TASK_LINKED_WBS_CREATE") && oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count > 0)
                {
                    sKey = "PROCESS_ID,PRE_TASK_ID,TYPE";
                }


                // This pass runs even when the INPUT_MAIN pass has failed, and the result needs
                // both flags to be true.
                bValidChildren = moTools.ValidateInputDataTable(CEnumerator.Modules.W7_TASK, ref lstMsgs, ref oDsInput, sRequired, sOptional, sKey);

                if (bValidMain && bValidChildren)
                {
                    nMainReturn = CEnumerator.ReturnCode.ReturnOk;
                }
            }
            catch (Exception ex)
            {
                List<string> lstErrors = new List<string>();
                lstErrors.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.RunTimeError, lstErrors));
            }
            finally
            {
                // This runs on every path, including after an exception, so shape messages
                // gathered before a failure still reach the baton.
                if (lstMsgs != null && lstMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMsgs);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                moDiag = null;
                lstMsgs = null;
            }

            return nMainReturn;
        }

        /// <summary>
        /// This method is used for validating new linked task successors
        /// </summary>
        public CEnumerator.ReturnCode ValidateTaskLinking(DataSet oDsInput)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBMgr;
            CEnumerator.ReturnCode nMainReturn = CEnumerator.ReturnCode.ReturnError;
            bool bIsValid = true;
            DataSet odsMain = null;
            DataSet odsCurrentTasks = null;
            List<string> lstMsgs = null;
            int nMainTaskId = -1;
            List<string> lstSqlReplacements;
            List<string> lstSql;
            int nCurrentTaskId = -1;
            int nTrustedSource = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // At least two tables, an INPUT_MAIN row and an integer TASK_ID are required.
                // nMainTaskId is set here and used by every check below.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nMainTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.EmptyDataSet));
                    return nMainReturn;
                }

                // Without link rows there is nothing to link, and this case is reported with the
                // same EmptyDataSet message as missing input.
                if (!oDsInput.Tables.Contains("INPUT_TASK_LINKED_WBS_CREATE") || oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.EmptyDataSet));
                    return nMainReturn;
                }

                // The shape check posts its own messages, so nothing is added here when it fails.
                if (ValidateDataTaskLinking(oDsInput) != CEnumerator.ReturnCode.ReturnOk)
                {
                    return nMainReturn;
                }

                moDBMgr = new CDBManager(ref moBaton);
                CTools moTools = new CTools(ref moBaton);

                odsMain = new DataSet();
                // MakeParm builds a parameter dataset with TASK_ID equal to the main task.
                // GetRowCount then counts the matching WBS_DETAILS rows, and fewer than one means
                // the task does not exist.
                CSQLManager.MakeParm(ref odsMain, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, nMainTaskId.ToString(), CEnumerator.DBManager.DBOperators.OpEquals);
                if (moDBMgr.GetRowCount("WBS_DETAILS", "TASK_ID", odsMain) < 1)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.TaskNotFound));
                    return nMainReturn;
                }


                // TRUSTED_SOURCE is optional. When the column is missing the value stays -1, and
                // when it does not parse TryParse sets it to 0; in both cases it is not 1.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRUSTED_SOURCE"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRUSTED_SOURCE"].ToString(), out nTrustedSource);
                }

                // Only the value 1 skips the self-link, predecessor existence and
                // circular-dependency checks. Such input succeeds once the main task is found.
                if (nTrustedSource != 1)
                {
                    lstSql = new List<string>();
                    lstSqlReplacements = new List<string>();

                    lstSqlReplacements.Add(nMainTaskId.ToString());
                    lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.W7_TASK, (int)CEnumerator.SqlQuerySelect.ValidateLinkedTasksCircularDependency, lstSqlReplacements));

                    odsCurrentTasks = null;
                    odsCurrentTasks = new DataSet();
                    // The circular-dependency query runs once, for the main task, before the loop.
                    // Its rows are then looked up again for each predecessor.
                    odsCurrentTasks = moDBMgr.GetData(lstSql, false);

                    // The loop returns at the first failing row, so later rows are not checked and
                    // only one reason is reported.
                    for (int iRowv2 = 0; iRowv2 < oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count; iRowv2++)
                    {
                        // If PRE_TASK_ID does not parse, nCurrentTaskId becomes 0; it does not
                        // keep the previous row's value.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[iRowv2]["PRE_TASK_ID"].ToString(), out nCurrentTaskId);

                        // A task may not be its own predecessor. For example, a main task 10 with
                        // a row holding PRE_TASK_ID 10 fails here as CyclicConnection.
                        if (nMainTaskId == nCurrentTaskId)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.CyclicConnection));
                            return nMainReturn;
                        }
                        else
                        {
                            // A fresh parameter dataset is built for each row, so the TASK_ID
                            // parameter holds only the current predecessor.
                            odsMain = new DataSet();
                            CSQLManager.MakeParm(ref odsMain, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, nCurrentTaskId.ToString(), CEnumerator.DBManager.DBOperators.OpEquals);
                            if (moDBMgr.GetRowCount("WBS_DETAILS", "TASK_ID", odsMain) < 1)
                            {
                                bIsValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.TaskNotFound));
                                return nMainReturn;
                            }
                            else if (odsCurrentTasks != null && odsCurrentTasks.Tables.Count > 0 && odsCurrentTasks.Tables[0].Rows.Count > 0 && odsCurrentTasks.Tables[0].Select("TASK_ID = " + nCurrentTaskId).Length > 0)
                            {
                                bIsValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.CyclicConnection));
                                return nMainReturn;
                            }
                        }
                    }
                }

                // This is reached only when no check returned early.
                if (bIsValid)
                {
                    nMainReturn = CEnumerator.ReturnCode.ReturnOk;
                }
            }
            catch (Exception ex)
            {
                lstMsgs = new List<string>();
                lstMsgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.RunTimeError, lstMsgs));
            }
            finally
            {
                // This runs on every path, including the early returns, so each DiagnosisStart is
                // matched by a DiagnosisEnd.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                moDiag = null;
                moDBMgr = null;
                odsMain = null;
                lstMsgs = null;
                lstSqlReplacements = null;
                lstSql = null;
                odsCurrentTasks = null;
            }

            return nMainReturn;
        }

        /// <summary>
        /// Builds an empty dataset that describes remove-task input: INPUT_MAIN with PROCESS_ID,
        /// TASK_ID and CHECK_IN_REQUIRED. There is no catch block, so an exception reaches the
        /// caller after the finally block closes the diagnosis.
        /// </summary>
        private DataSet GetSchemaRemoveTask()
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DataSet odsReturn = new DataSet();
            DataTable odtTable = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);
                CTools moTools = new CTools(ref moBaton);


                #region ODT MAIN - FOR MAIN
                odtTable = new DataTable();
                odtTable.TableName = "INPUT_MAIN";

                moTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);

                moTools.AddInputDataColumn(ref odtTable, "TASK_ID", CEnumerator.DBManager.DataTypes.Int);

                moTools.AddInputDataColumn(ref odtTable, "CHECK_IN_REQUIRED", CEnumerator.DBManager.DataTypes.Int, true, false);

                odsReturn.Tables.Add(odtTable);

                // The primary key on PROCESS_ID makes the DataTable reject a second row with the
                // same PROCESS_ID.
                odsReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                #endregion
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                moDiag = null;
                odtTable = null;

            }
            return odsReturn;
        }

        /// <summary>
        /// Runs one ValidateInputDataTable pass over INPUT_MAIN with the columns that
        /// GetSchemaRemoveTask defines, keyed on PROCESS_ID and TASK_ID. It returns ReturnOk only
        /// when that pass succeeds.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveTask(DataSet oDsInput)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nMainReturn = CEnumerator.ReturnCode.ReturnError;
            string sRequired = string.Empty;
            string sOptional = string.Empty;
            string sKey = string.Empty;
            List<CMessage> lstMsgs = null;
            List<string> lstErrors = null;
            bool bValidMain = false;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // A null dataset or one with no tables is rejected before CTools is created, and
                // lstMsgs stays null.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.EmptyDataSet));
                    return nMainReturn;
                }

                CTools moTools = new CTools(ref moBaton);

                lstMsgs = new List<CMessage>();

                sRequired = "INPUT_MAIN";
                sOptional = "PROCESS_ID,TASK_ID,CHECK_IN_REQUIRED";
                sKey = "PROCESS_ID,TASK_ID";

                bValidMain = moTools.ValidateInputDataTable(CEnumerator.Modules.W7_TASK, ref lstMsgs, ref oDsInput, sRequired, sOptional, sKey);

                if (bValidMain)
                {
                    nMainReturn = CEnumerator.ReturnCode.ReturnOk;
                }
            }
            catch (Exception ex)
            {
                lstErrors = new List<string>();
                lstErrors.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.W7_TASK, (int)CEnumerator.ErrorNumber.RunTimeError, lstErrors));
            }
            finally
            {
                // Messages from the validation pass are moved to the baton on every path,
                // including after an exception.
                if (lstMsgs != null && lstMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMsgs);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                lstMsgs = null;
                moDiag = null;
                lstErrors = null;
            }

            return nMainReturn;
        }
    }
}
