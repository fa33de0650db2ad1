/*
 * Runs the database side of rescheduling one work breakdown structure, identified by
 * oRequest.WBSId. Two read methods fill a DataSet from stored SQL templates picked by module and
 * number. The update methods each bulk-load the caller's task table into a '#'-named temporary
 * table and then run one or more templated statements keyed on the same WBS id. The early- and
 * late-date updates also read a task level and then run a per-level statement from that level
 * minus one down to zero. Every method brackets its work with start and end diagnosis on the
 * shared moBaton, records caught exceptions as a WBS system message on moBaton.Messages, and
 * reports the outcome through a CEnumerator.ReturnCode instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using WorkBreakdownStructure = Wrench_DataContract.WorkBreakdownStructure;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// Fills oDsSummaryTasks with the rows from WBS template 399 for the request's WBS id. The
        /// code turns Successful as soon as GetData returns without throwing, so a caller should
        /// still check the DataSet itself. If an exception occurs, the code stays Failed and the
        /// message goes to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode GetAllWBSLevels(WorkBreakdownStructure.RescheduleTaskDetails oRequest, ref DataSet oDsSummaryTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            // The diagnostics object and the DB manager both take moBaton by reference, and
            // moBaton also carries the message list the catch block appends to.
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);
                // The caller's reference is replaced before the query runs, so if GetData throws,
                // the caller gets this empty DataSet rather than whatever it passed in.
                oDsSummaryTasks = new DataSet();

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 399, lastr);
                oDsSummaryTasks = oDbManager.GetData(sSQL);
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Loads oDtTasks into #WBS_DETAILS2 and runs template 1200 for the WBS. It then reads
        /// TASK_LEVEL from template 36 and runs template 1201 once per level, from that value minus
        /// one down to zero. It stops at the first failing step, and steps already run are not
        /// undone here.
        /// </summary>
        public CEnumerator.ReturnCode UpdateEarlyDates(WorkBreakdownStructure.RescheduleTaskDetails oRequest, DataTable oDtTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            string sTempStr = string.Empty;
            DataSet oDsresult = new DataSet();
            int iMaxLevel = 0;
            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                // The statement is built here but executed only after the task table has been
                // loaded below, so a failed load skips it.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1200, lastr);
                sTempStr = "#WBS_DETAILS2";
                // Only an explicit Failed stops here; any other non-Successful code falls through
                // to the next check, which, like the later ones, accepts only Successful.
                enReturnCode = oDbManager.ExecuteSQL(oDtTasks, sTempStr, true);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    // These early exits add no message of their own. The finally block still runs,
                    // so the end diagnosis is recorded on every path.
                    return enReturnCode;
                }
                if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 36, lastr);
                oDsresult = oDbManager.GetData(sSQL);

                // A null result, or one with no tables, is treated as a read failure and reported
                // with GenTable message 26.
                if (oDsresult == null || oDsresult.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenTable, 26, null, CEnumerator.MessageType.System));
                    return CEnumerator.ReturnCode.Failed;
                }
                // With zero rows the level loop is skipped entirely and the method still reports
                // success.
                if (oDsresult.Tables[0].Rows.Count > 0)
                {
                    // If the value does not parse as an integer, TryParse leaves iMaxLevel at 0.
                    // The decrement then makes it -1, so no level statement runs.
                    int.TryParse(oDsresult.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iMaxLevel);
                    // Levels run from TASK_LEVEL minus one down to 0. For example, TASK_LEVEL 3
                    // gives passes at levels 2, 1 and 0, in that order.
                    iMaxLevel--;
                    while (iMaxLevel > -1)
                    {
                        lastr = new List<string>();
                        // Template 1201 receives the literal "1", the current level and the WBS id
                        // in that list order, so the positions must not be swapped.
                        lastr.Add("1");
                        lastr.Add(iMaxLevel.ToString());
                        lastr.Add(oRequest.WBSId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1201, lastr);
                        if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            // A failing level aborts the remaining, lower levels and reports
                            // GenTable message 26.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenTable, 26, null, CEnumerator.MessageType.System));
                            return CEnumerator.ReturnCode.Failed;
                        }
                        iMaxLevel--;
                    }
                }
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Loads oDtTasks into #WBS_DETAILS3 and then runs template 1202 for the WBS: one load, one
        /// statement and no level loop. As in the other updates, the load must not return Failed
        /// and the statement must return Successful.
        /// </summary>
        public CEnumerator.ReturnCode UpdateSummaryDuration(WorkBreakdownStructure.RescheduleTaskDetails oRequest, DataTable oDtTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            string sTempStr = string.Empty;
            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1202, lastr);
                sTempStr = "#WBS_DETAILS3";
                enReturnCode = oDbManager.ExecuteSQL(oDtTasks, sTempStr, true);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Follows the same load-then-run pattern as UpdateEarlyDates, with more stages in a fixed
        /// order: template 1203, then 1204, then a per-level 1205 loop, then 1218 and finally 1206.
        /// Each stage runs only if the previous one did not fail, so stopping partway leaves the
        /// earlier stages applied.
        /// </summary>
        public CEnumerator.ReturnCode UpdateLateDates(WorkBreakdownStructure.RescheduleTaskDetails oRequest, DataTable oDtTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            string sTempStr = string.Empty;
            DataSet oDsresult = new DataSet();
            int iMaxLevel = 0;
            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1203, lastr);
                // Each update method uses its own temporary table name, from #WBS_DETAILS2 to
                // #WBS_DETAILS5.
                sTempStr = "#WBS_DETAILS4";
                enReturnCode = oDbManager.ExecuteSQL(oDtTasks, sTempStr, true);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1204, lastr);
                // Here, and for templates 1218 and 1206 below, only an explicit Failed stops the
                // method. The load's follow-up statement above, by contrast, must return
                // Successful.
                enReturnCode = oDbManager.ExecuteSQL(sSQL);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 36, lastr);
                oDsresult = oDbManager.GetData(sSQL);

                if (oDsresult == null || oDsresult.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenTable, 26, null, CEnumerator.MessageType.System));
                    return CEnumerator.ReturnCode.Failed;
                }
                // Zero rows skips the loop but not the 1218 and 1206 stages that follow it.
                if (oDsresult.Tables[0].Rows.Count > 0)
                {
                    // The level range is derived as in UpdateEarlyDates. For example, TASK_LEVEL 1
                    // gives a single pass at level 0, and an unparsable value gives no pass.
                    int.TryParse(oDsresult.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iMaxLevel);
                    iMaxLevel--;
                    while (iMaxLevel > -1)
                    {
                        lastr = new List<string>();
                        // Template 1205 takes the same three arguments in the same order as 1201:
                        // "1", the level, then the WBS id.
                        lastr.Add("1");
                        lastr.Add(iMaxLevel.ToString());
                        lastr.Add(oRequest.WBSId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1205, lastr);
                        if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenTable, 26, null, CEnumerator.MessageType.System));
                            return CEnumerator.ReturnCode.Failed;
                        }
                        iMaxLevel--;
                    }
                }

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                // This runs only after every level pass has succeeded, or when the loop was
                // skipped.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1218, lastr);
                enReturnCode = oDbManager.ExecuteSQL(sSQL);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1206, lastr);
                enReturnCode = oDbManager.ExecuteSQL(sSQL);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                // Reached only when no stage returned Failed and no level pass returned anything
                // other than Successful.
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Fills oDsTasks with the rows from WBS template 400 for the request's WBS id. It has the
        /// same result rules as GetAllWBSLevels: Successful once GetData returns without throwing,
        /// and Failed with a WBS message on an exception.
        /// </summary>
        public CEnumerator.ReturnCode GetAllWBSTasks(WorkBreakdownStructure.RescheduleTaskDetails oRequest, ref DataSet oDsTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);
                // As in GetAllWBSLevels, the caller's reference is replaced with an empty DataSet
                // before the query, so a throw in GetData leaves it empty.
                oDsTasks = new DataSet();

                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 400, lastr);
                oDsTasks = oDbManager.GetData(sSQL);
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Runs GenTable template 2095 with "#WBS_DETAILS5" as its only argument. It then loads
        /// oDtTasks into that table and runs WBS template 1207. This is the only update that runs a
        /// GenTable statement before its load.
        /// </summary>
        public CEnumerator.ReturnCode UpdateTotalFloat(WorkBreakdownStructure.RescheduleTaskDetails oRequest, DataTable oDtTasks)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics thisDiagnostose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            List<string> lastr = null;
            List<string> lastr1 = null;
            string sSQL = string.Empty;
            string sTempStr = string.Empty;
            DataSet oDsresult = new DataSet();

            try
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDbManager = new CDBManager(ref moBaton);

                lastr = new List<string>();
                lastr.Add("#WBS_DETAILS5");
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.GenTable, 2095, lastr);
                // enReturnCode is still at its initial Failed here, so returning it reports
                // failure.
                if (oDbManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                lastr = new List<string>();
                lastr.Add(oRequest.WBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1207, lastr);
                // The same table name is passed to template 2095 above and used for the load here.
                sTempStr = "#WBS_DETAILS5";
                enReturnCode = oDbManager.ExecuteSQL(oDtTasks, sTempStr, true);
                if (enReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnCode;
                }
                // Any code other than Successful from template 1207 fails the method.
                if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                enReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                lastr1 = new List<string>();
                lastr1.Add(oException.Message);
                // Message 1 of the WBS module carries the exception text as its only argument,
                // matching the handling in the other methods.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lastr1, CEnumerator.MessageType.System));
            }
            finally
            {
                thisDiagnostose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                thisDiagnostose = null;
                oDbManager = null;
                lastr = null;
                lastr1 = null;
            }
            return enReturnCode;
        }

    }
}
