/*
 * Checks whether one work breakdown structure, given by its numeric id, may be completed, and
 * recomputes its progress figures. Every method rejects ids below 1, builds a CDBManager over the
 * shared moBaton and runs numbered statements from CSQLManager. Each posts problems to
 * moBaton.Messages and returns Error, and its finally block logs exit on every path.
 * UpdateSummaryTaskDetailsForWBS rolls progress up level by level through UpdateSummaryTaskStatus
 * and then stores one WBS percentage. The two completion-percentage methods run fixed statement
 * sequences, and the forecast one also runs a statement per level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Method:Private
        /// <summary>
        /// Determines if the Work Breakdown Structure can be fully completed
        /// </summary>
        /// <param name="iWBSId"> Work Breakdown Strucutre ID</param>
        private CEnumerator.ReturnCode ValidateCompleteWBS(int iWBSId)
        {
            // After the two early returns, the checks do not stop at the first failure: each later
            // check only clears bIsValid and adds its own message, so the caller can receive
            // several reasons at once. Success is returned only when every check passed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            DataSet odsWBSDetails = null;
            DataSet odsStatus = null;
            List<string> iaValue = null;
            List<string> oaValue = null;
            string lsSQl = string.Empty;
            bool bIsValid = true;
            int iTotalTaskCount = 0;
            int iWBSStatus = 0;
            int iCompletedTaskCount = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iWBSId < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), string.Empty);
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                // The filter holds only WBS_ID, so the count covers every task row of the WBS
                // whatever its status. Zero tasks means there is nothing to complete, and the
                // method returns at once.
                _ = CSQLManager.MakeParm(ref odsWBSDetails, "WBS_ID", CEnumerator.DBManager.DataTypes.typeNumber, iWBSId.ToString(),
                                         CEnumerator.DBManager.DBOperators.opEqualTo);
                iTotalTaskCount = oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", odsWBSDetails);

                if (iTotalTaskCount == 0)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 63), string.Empty);
                    return iReturn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The check uses the TaskDelete right for the current login. Anything short of
                // FullAccess makes the result invalid, but no message is added at this step.
                CEnumerator.SecurityAccess iSecure = oSecurity.CheckSecurity(CEnumerator.Objects.WorkBreakdownStructure, iWBSId,
                                                                             CEnumerator.WorkBreakdownStructure.Security.TaskDelete, moBaton.msLoginName);

                if (iSecure != CEnumerator.SecurityAccess.FullAccess)
                {
                    bIsValid = false;
                }

                // The two calls below build WBS_ID and STATUS into one filter on the DataSet
                // passed by ref. Setting it to null first keeps the earlier WBS_ID parameter from
                // being carried into the new filter.
                odsWBSDetails = null;
                _ = CSQLManager.MakeParm(ref odsWBSDetails, "WBS_ID", CEnumerator.DBManager.DataTypes.typeNumber, iWBSId.ToString(), 
                                               CEnumerator.DBManager.DBOperators.opEqualTo);
                _ = CSQLManager.MakeParm(ref odsWBSDetails, "STATUS", CEnumerator.DBManager.DataTypes.typeNumber, 
                                               ((int)CEnumerator.WorkBreakdownStructure.TaskStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.opEqualTo);

                iCompletedTaskCount = oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", odsWBSDetails);

                // Example: 10 task rows with 7 of them Completed gives 10 != 7, so message 64 is
                // added and the WBS cannot be completed.
                if (iTotalTaskCount != iCompletedTaskCount)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 64), string.Empty);
                    bIsValid = false;
                }

                odsStatus = new DataSet();
                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                // Statement 1 takes the WBS id as its only value and is cut down to the STATUS
                // column, giving the WBS's current status.
                lsSQl = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1, oaValue), "STATUS");
                odsStatus = oDBManager.GetData(lsSQl);

                if (odsStatus == null || odsStatus.Tables.Count == 0)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    bIsValid = false;
                }

                if (odsStatus.Tables[0].Rows.Count > 0)
                {
                    // TryParse writes 0 when STATUS does not parse, and the Complete comparison
                    // below is then made against 0.
                    _ = int.TryParse(odsStatus.Tables[0].Rows[0]["STATUS"].ToString(), out iWBSStatus);
                }
                else
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 558), string.Empty);
                    bIsValid = false;
                }

                // A WBS already marked Complete cannot be completed again.
                if (iWBSStatus == (int)CEnumerator.WorkBreakdownStructure.WBSStatus.Complete)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 322), string.Empty);
                    bIsValid = false;
                }

                if (bIsValid)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }

                return iReturn;
            }
            catch (Exception e)
            {
                // An exception becomes message 1 carrying its text, and Error is returned instead
                // of the exception propagating.
                iaValue = new List<string>();
                iaValue.Add(e.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, iaValue), string.Empty);
                return iReturn;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsWBSDetails = null;
                iaValue = null;
            }
        }

        /// <summary>
        /// Updates the summary task % complete for the WBS.
        /// </summary>
        private CEnumerator.ReturnCode UpdateSummaryTaskDetailsForWBS(int iWBSId)
        {
            // Rolls progress from lower task levels up to their parents one level at a time, then
            // computes a single percentage for the whole WBS and stores it. iCalcProgressBasedOn
            // selects between the Manual and Effort statements.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            DataSet odsSummaryTask = null;
            DataSet odsSummaryTaskParent = null;
            DataSet odsWBSData = null;
            List<string> oaValue = null;
            List<string> oaSQL = null;
            List<string> oaValue1 = null;
            string lsSQL = string.Empty;
            bool bErrorFlag = false;
            decimal dCalcPercentageComplete = new decimal();
            int iTaskLevel = 0;
            int iMaxTaskLevel = 0;
            int iCalcProgressBasedOn = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iWBSId < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), string.Empty);
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1, oaValue), "CALC_PROGRESS_BASED_ON");
                odsWBSData = new DataSet();
                odsWBSData = oDBManager.GetData(lsSQL);

                // If the WBS row is absent the mode stays 0, and a value that fails to parse also
                // gives 0 because TryParse writes 0 on failure.
                if (odsWBSData != null && odsWBSData.Tables.Count > 0 && odsWBSData.Tables[0].Rows.Count > 0)
                {
                    _ = int.TryParse(odsWBSData.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iCalcProgressBasedOn);
                }

                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 36, oaValue);
                // Statement 36 is read only for the TASK_LEVEL of its first row, which sets the
                // highest level to process. An empty table skips the level loop entirely.
                odsSummaryTask = oDBManager.GetData(lsSQL);

                if (odsSummaryTask == null || odsSummaryTask.Tables.Count < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                if (odsSummaryTask.Tables[0].Rows.Count > 0)
                {
                    _ = int.TryParse(odsSummaryTask.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                    iMaxTaskLevel = iTaskLevel;
                    // The loop starts one level below that value and counts down to 0 inclusive.
                    // Example: TASK_LEVEL 3 runs levels 2, 1 and 0. TASK_LEVEL 0 runs none, and
                    // iMaxTaskLevel 0 later selects statement 197 in Effort mode.
                    iTaskLevel = iTaskLevel - 1;

                    //loop to run through the task levels down to level 0 to calculate what is reqd to be done
                    for (; iTaskLevel > -1; iTaskLevel--)
                    {
                        // Each per-level statement takes the values "1", the current level and the
                        // WBS id, in that order.
                        oaValue = new List<string>();
                        oaSQL = new List<string>();
                        oaValue.Add("1");
                        oaValue.Add(iTaskLevel.ToString());
                        oaValue.Add(iWBSId.ToString());

                        // Manual adds 1006 and Effort adds 1104 ahead of 1139 and 1007, which are
                        // added in every mode. The list executes in order, and the first failure
                        // ends the method with message 26 and Error.
                        if (iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Manual)
                        {
                            oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1006, oaValue));
                        }

                        if (iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Effort)
                        {
                            oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1104, oaValue));
                        }

                        oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1139, oaValue));
                        oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1007, oaValue));

                        for (int i = 0; i < oaSQL.Count; i++)
                        {
                            if (oDBManager.ExecuteSQL(oaSQL[i]) != CEnumerator.ReturnCode.Success)
                            {
                                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                                return iReturn;
                            }
                        }

                        oaSQL = new List<string>();
                        oaValue = new List<string>();
                        oaValue.Add("1");
                        oaValue.Add(iTaskLevel.ToString());
                        oaValue.Add(iWBSId.ToString());
                        // Statement 39, with the same three values and cut down to TASK_ID, yields
                        // the task ids at this level. Each id is passed to
                        // UpdateSummaryTaskStatus.
                        oaSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 39, oaValue), "TASK_ID"));

                        odsSummaryTaskParent = oDBManager.GetData(oaSQL);

                        if(odsSummaryTaskParent == null || odsSummaryTaskParent.Tables.Count < 1)
                        {
                            _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                            return iReturn;
                        }

                        for (int j = 0; j < odsSummaryTaskParent.Tables[0].Rows.Count; j++)
                        {
                            // int.Parse throws on a non-numeric TASK_ID, which lands in the catch
                            // block. An Error from UpdateSummaryTaskStatus stops the walk at once,
                            // so the remaining tasks and lower levels are not processed.
                            CEnumerator.ReturnCode iSummaryTaskDetailsStatus = UpdateSummaryTaskStatus(int.Parse(odsSummaryTaskParent.Tables[0].Rows[j]["TASK_ID"].ToString()));

                            if (iSummaryTaskDetailsStatus == CEnumerator.ReturnCode.Error)
                            {
                                bErrorFlag = true;
                                return iReturn;
                            }
                        }
                    }
                }

                lsSQL = string.Empty;
                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());

                // Picks the query for the overall PERCENTAGE. Manual uses 196. Effort uses 226
                // when the first task level was above 0, and 197 when it was 0. For any other mode
                // lsSQL stays empty.
                if(iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Manual)
                {
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 196, oaValue);
                }
                else if (iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Effort && iMaxTaskLevel > 0)
                {
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 226, oaValue);
                }
                else if (iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Effort)
                {
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 197, oaValue);
                }

                odsSummaryTask = new DataSet();
                odsSummaryTask = oDBManager.GetData(lsSQL);

                if (odsSummaryTask != null && odsSummaryTask.Tables.Count > 0 && odsSummaryTask.Tables[0].Rows.Count > 0)
                {
                    // A missing row or an unparsable value leaves the percentage at 0. Values
                    // above 100 are capped, so 104.5 becomes 100; no lower bound is applied.
                    _ = decimal.TryParse(odsSummaryTask.Tables[0].Rows[0]["PERCENTAGE"].ToString(), out dCalcPercentageComplete);

                    if (dCalcPercentageComplete > 100)
                    {
                        dCalcPercentageComplete = 100;
                    }
                }

                // Statement 1020 writes the percentage only when moBaton has no command or that
                // command carries no transaction; inside a transaction this step skips the write.
                // InvariantCulture keeps the decimal point a period, so 87.5 is passed as "87.5"
                // under any current culture.
                if (moBaton.moCMD == null || moBaton.moCMD.Transaction == null)
                {
                    oaValue = new List<string>();
                    oaValue.Add(dCalcPercentageComplete.ToString(CultureInfo.InvariantCulture));
                    oaValue.Add(iWBSId.ToString());
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1020, oaValue);

                    if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                    {
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                        return iReturn;
                    }
                };

                if (!bErrorFlag)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }

                return iReturn;
            }
            catch (Exception e)
            {
                oaValue1 = new List<string>();
                oaValue1.Add(e.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, oaValue1), string.Empty);
                return iReturn;
            }
            finally
            {
                // Exit is logged here on every path, including the early returns inside the level
                // loop.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsSummaryTask = null;
                odsSummaryTaskParent = null;
                oaSQL = null;
                oaValue = null;
                oaValue1 = null;
                odsWBSData = null;
            }
        }
        /// <summary>
        /// Refreshes the actual completion percentage by running statement 1101 and then 1016, each
        /// with the WBS id as its only value. 1016 runs only if 1101 succeeded, and the first
        /// failure adds message 26 and returns Error.
        /// </summary>
        private CEnumerator.ReturnCode UpdateActualCompletionPercentage(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            string lsSQL = string.Empty;
            List<string> oaValue1 = null;
            List<string> oaValue = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iWBSId < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), string.Empty);
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                lsSQL = string.Empty;
                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1101, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1016, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                iReturn = CEnumerator.ReturnCode.Success;
                return iReturn;
            }
            catch (Exception e)
            {
                oaValue1 = new List<string>();
                oaValue1.Add(e.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, oaValue1), string.Empty);
                return iReturn;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oaValue = null;
                oaValue1 = null;
                lsSQL = string.Empty;
            }
        }

        /// <summary>
        /// Refreshes forecast completion. Six statements (1014, 1071, 1019, 1096, 1100 and 1015)
        /// run in that order with the WBS id, stopping with Error at the first failure. Per-level
        /// statements for the WBS's progress mode then follow.
        /// </summary>
        private CEnumerator.ReturnCode UpdateForecastCompletionPercentage(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            string lsSQL = string.Empty;
            List<string> oaValue1 = null;
            List<string> oaValue = new List<string>();
            DataSet odsData;
            DataSet odsData1 = new DataSet();
            // The mode keeps -1 only when the WBS row is missing, which then matches neither
            // Manual nor Effort. iTaskLevel keeps -1 when statement 36 returns no rows, so the
            // loop is skipped.
            int iCalcProgressBasedOn = -1;
            int iTaskLevel = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iWBSId < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), string.Empty);
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                lsSQL = string.Empty;
                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1014, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1071, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1019, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1096, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1100, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1015, oaValue);

                if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());

                // Statement 1 is read again for the progress mode after the six updates above have
                // run.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1, oaValue), "CALC_PROGRESS_BASED_ON");

                odsData = new DataSet();
                odsData = oDBManager.GetData(lsSQL);

                if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                {
                    _ = int.TryParse(odsData.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iCalcProgressBasedOn);
                }

                oaValue = new List<string>();
                oaValue.Add(iWBSId.ToString());
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 36, oaValue);
                odsData1 = oDBManager.GetData(lsSQL);

                if (odsData1 == null || odsData1.Tables.Count < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                    return iReturn;
                }

                if (odsData1.Tables[0].Rows.Count > 0)
                {
                    // Unlike the summary roll-up, this loop starts at the level read itself.
                    // Example: TASK_LEVEL 3 runs levels 3, 2, 1 and 0, and TASK_LEVEL 0 still runs
                    // level 0. An unparsable TASK_LEVEL becomes 0 through TryParse, so only level
                    // 0 runs.
                    _ = int.TryParse(odsData1.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);

                    //loop to run through the task levels down to level 0 to calculate what is reqd to be done
                    for (; iTaskLevel > -1; iTaskLevel--)
                    {
                        oaValue = new List<string>();
                        oaValue.Add("1");
                        oaValue.Add(iTaskLevel.ToString());
                        oaValue.Add(iWBSId.ToString());

                        // If the mode is neither Manual nor Effort, no statement runs for the
                        // level.
                        if (iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Manual)
                        {
                            // Manual uses 1112 and Effort uses 1113, each with "1", the level and
                            // the WBS id. A failure at any level ends with Error, so the lower
                            // levels are not run.
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1112, oaValue);
                        }else if(iCalcProgressBasedOn == (int)CEnumerator.WorkBreakdownStructure.Progress.Effort)
                        {
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 1113, oaValue);
                        }
                        else
                        {
                            continue;
                        }

                        if (oDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                        {
                            _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgMgrModule, 26), string.Empty);
                            return iReturn;
                        }
                    }
                }

                // Success is also returned when the mode matched neither branch and no level
                // statement ran.
                iReturn = CEnumerator.ReturnCode.Success;
                return iReturn;
            }
            catch (Exception e)
            {
                // As in the other methods, the exception text goes into message 1 and Error is
                // returned.
                oaValue1 = new List<string>();
                oaValue1.Add(e.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, oaValue1), string.Empty);
                return iReturn;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oaValue = null;
                oaValue1 = null;
                lsSQL = string.Empty;
                odsData1 = null;
                odsData = null;
            }
        }
        #endregion
    }
}
