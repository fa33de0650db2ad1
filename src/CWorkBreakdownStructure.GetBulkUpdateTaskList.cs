/*
 * Reads task data for a work breakdown structure: it checks an input DataSet for task event logs,
 * loads event logs and their detail rows through SQL templates, and builds a task list for bulk
 * updates. Every method brackets its work with StartLogic and EndLogic diagnostics on the shared
 * moBaton. The two event-log getters throw NucleusException to their caller, while the validation
 * and bulk-list methods catch errors, add them to moBaton.Messages and return a code. The bulk
 * list has two overloads: the filter overload reads the WBS header's order, turns today's date and
 * the filter into a calendar window through CUtility, and passes that window to the date overload,
 * which runs a windowed query, a pending query or a UNION of both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Data Management Task Event Log
        #region Function : ValidateDataManageTaskEventLog

        /// <summary>
        /// Returns LogicSuccess only when ValidateInputDataTable accepts INPUT_MAIN. Problems go
        /// into a local list that the finally block appends to moBaton.Messages, so callers read
        /// the details there. A null DataSet adds Error_NoObjectNull and returns LogicError.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageTaskEventLog(DataSet oDsInput)
        {
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            // Starts as LogicError, so any path other than a passing table check reports failure.
            CEnumerator.ReturnCode enRC = CEnumerator.ReturnCode.LogicError;
            List<string> oRepData = null;

            List<CMessage> oMessages = null;
            string lsInputMain = string.Empty;
            string lsColToCheck = string.Empty;
            string lsKeyCols = string.Empty;
            try
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartLogic);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    CTools foTools = new CTools(ref moBaton);

                    // Having fewer than two tables adds a message but does not stop the method.
                    // The table check still runs, and the return code follows only that check.
                    if (oDsInput.Tables.Count < 2)
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_MissingDataInputs, null, 1));

                    lsInputMain = "INPUT_MAIN";
                    // The same two columns are passed both as the columns to check and as the key
                    // columns.
                    lsColToCheck = "PROCESS_ID,TASK_ID";
                    lsKeyCols = "PROCESS_ID,TASK_ID";


                    if (foTools.ValidateInputDataTable(CEnumerator.Modules.Logic_Work_Breakdown, ref oMessages, ref oDsInput, lsInputMain, lsColToCheck, lsKeyCols))
                        enRC = CEnumerator.ReturnCode.LogicSuccess;
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_NoObjectNull, null), "");
            }
            catch (Exception loEx)
            {
                oRepData = new List<string>();
                oRepData.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_LogicExecFailed, oRepData), "");
            }
            finally
            {
                // Handed on as the class's other input checks do (CWorkBreakdownStructure.UpdateTaskResource): ManageTaskEventLog adds no text of its own.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);
                // EndLogic runs in finally so it pairs with StartLogic even when an exception was
                // caught.
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogic);
                oDiags = null;
                oMessages = null;
                oRepData = null;
            }
            return enRC;
        }
        #endregion Function : ValidateDataManageTaskEventLog
        #endregion

        /// <summary>
        /// Has no catch, so callers get a NucleusException when the task id is below 1 or when the
        /// query returns no tables. A result that has a table with zero rows is returned as it is,
        /// unlike GetTaskEventLogDetails, which rejects it.
        /// </summary>
        private DataSet GetTaskEventLog(int iTaskId)
        {
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            DataSet oDsResults = null;
            List<string> oRepData = null;

            string lsSQL = string.Empty;
            try
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartLogic);

                

                // A zero or negative id fails before any database object is created.
                if (iTaskId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_NoObjectNull, null));

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oRepData = new List<string>();
                oRepData.Add(iTaskId.ToString());

                // The task id is the only argument filled into the GetTaskEventLog template.
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.GetTaskEventLog, oRepData);

                oDsResults = oDBManager.GetData(lsSQL);

                if ((oDsResults == null) || (oDsResults.Tables.Count < 1) )
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DataAccess_Specification, CMsgConstants.Error_GetSpecLogFailed, null));
                }
            }
            finally
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogic);
                oDiags = null;
                lsSQL = string.Empty;
                oRepData = null;
            }
            return oDsResults;
        }

        /// <summary>
        /// Fills the GetTaskEventLogDetails template with two arguments: the event log id and an
        /// optional version clause. It throws NucleusException when the id is below 1 and when the
        /// first table has no rows, so it never returns an empty result.
        /// </summary>
        public DataSet GetTaskEventLogDetails(int iTaskEventLogId, List<int> iVersionList)
        {
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            DataSet oDsResults = null;
            List<string> oRepData = null;

            string lsSQL = string.Empty;
            string lsVersion = string.Empty;
            try
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartLogic);



                if (iTaskEventLogId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_NoObjectNull, null));

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oRepData = new List<string>();
                oRepData.Add(iTaskEventLogId.ToString());
                // For example, versions [1,3] become "AND VERSION_NO IN (1,3)". A null or empty
                // list passes an empty string, so the template still gets its second argument but
                // no version clause.
                if(iVersionList != null && iVersionList.Count > 0)
                {
                    lsVersion = String.Join(",", iVersionList);
                    lsVersion = "AND VERSION_NO IN (" + lsVersion + ")";
                    oRepData.Add(lsVersion);
                }
                else
                    oRepData.Add("");

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.GetTaskEventLogDetails, oRepData);

                oDsResults = oDBManager.GetData(lsSQL);

                if ((oDsResults == null) || (oDsResults.Tables.Count < 1) || (oDsResults.Tables[0].Rows.Count == 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_DataItemMissing, null));
                }
            }
            finally
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogic);
                oDiags = null;
                lsSQL = string.Empty;
                oRepData = null;
            }
            return oDsResults;
        }

        #region Task Bulk Update
        /// <summary>
        /// Filter overload. It returns LogicSuccess once the date overload has been called without
        /// an exception escaping. When iWBSId is 0 or less it does nothing, returns LogicError and
        /// leaves roDsTaskList untouched. Exceptions are reported on moBaton as
        /// Error_LogicExecFailed.
        /// </summary>
        public CEnumerator.ReturnCode GetBulkUpdateTaskList(int iWBSId, List<int> iTaskId, int iFilter, int iShowPending, ref DataSet roDsTaskList)
        {
            CEnumerator.ReturnCode enRC = CEnumerator.ReturnCode.LogicError;
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            List<string> oRepData = null;
            DataSet oDatasetWbsHeader;

            // Filled by ref from WBS_HEADER.ORDER_ID. start and end are filled by ref in
            // GetCalenderStartEnd, and if either stays MinValue, the date overload skips its
            // windowed query.
            int orderID = -1;
            CTools poTools = new CTools(ref moBaton);
            DateTime currentdate;
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;

            CUtility poUtitlity = new CUtility(ref moBaton);

            try
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartLogic);
                oDBManager = new CDBManager(ref moBaton);

                if (iWBSId > 0)
                {
                    oDatasetWbsHeader = new DataSet();
                    // Builds the parameter set WBS_ID = iWBSId for the header lookup.
                    CSQLManager.MakeParm(ref oDatasetWbsHeader, "WBS_ID", CEnumerator.DBManager.DataTypes.Integer, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue<int>("WBS_HEADER", "ORDER_ID", ref orderID, oDatasetWbsHeader);

                    // Today's date at date accuracy, in yyyyMMdd format, is converted back into a
                    // DateTime to serve as the base for the calendar window.
                    currentdate = Convert.ToDateTime(poTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMdd));
                    poUtitlity.GetCalenderStartEnd(orderID, currentdate, iFilter, ref start, ref end);


                    // The date overload replaces roDsTaskList with a new DataSet before it
                    // queries.
                    GetBulkUpdateTaskList(iWBSId, iTaskId, start, end, iShowPending, ref roDsTaskList);

                    enRC = CEnumerator.ReturnCode.LogicSuccess;
                }
            }
            catch (Exception loEx)
            {
                oRepData = new List<string>();
                oRepData.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_LogicExecFailed, oRepData), "");
            }
            finally
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogic);
                oDiags = null;
                oDBManager = null;
                oRepData = null;                
            }
            return enRC;
        }

        /// <summary>
        /// Date overload. When neither dtFrom nor dtTo is MinValue it builds the windowed template,
        /// and when iShowPending is above 0 it builds the pending template. If both apply, their
        /// UNION runs; otherwise the one that applies runs. When iWBSId is 0 or less no query runs,
        /// yet it returns LogicSuccess with roDsTaskList set to an empty DataSet.
        /// </summary>
        public CEnumerator.ReturnCode GetBulkUpdateTaskList(int iWBSId, List<int> iTaskId, DateTime dtFrom, DateTime dtTo, int iShowPending, ref DataSet roDsTaskList)
        {
            CEnumerator.ReturnCode enRC = CEnumerator.ReturnCode.LogicError;
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            List<string> oRepData = null;
            string lsSQL = string.Empty;
            string lsSQL1 = string.Empty;
            string lsSQL2 = string.Empty;
            string lsTaskId = string.Empty;
            try
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartLogic);
                // Reset first, so the caller never keeps an earlier DataSet; if the query throws,
                // this empty DataSet stays.
                roDsTaskList = new DataSet();
                oDBManager = new CDBManager(ref moBaton);

                if (iTaskId != null && iTaskId.Count > 0)
                {
                    // For example, [5,9] gives "5,9", later used as " AND WD.TASK_ID IN (5,9)". A
                    // null or empty list leaves lsTaskId empty, so each template gets an empty
                    // string and no task clause.
                    lsTaskId = String.Join(",", iTaskId);
                }

                if (iWBSId > 0)
                {
                    if (dtFrom != DateTime.MinValue && dtTo != DateTime.MinValue)
                    {
                        oRepData = new List<string>();
                        oRepData.Add(iWBSId.ToString());
                        // Invariant culture keeps "/" and ":" literal. In custom formats these
                        // follow the current culture's separators, so without it the text handed
                        // to SQL could change from machine to machine.
                        oRepData.Add(dtFrom.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        oRepData.Add(dtTo.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        if (lsTaskId.Trim().Length > 0)
                        {
                            oRepData.Add(" AND WD.TASK_ID IN (" + lsTaskId + ")");
                        }
                        else
                        {
                            oRepData.Add("");
                        }
                        lsSQL1 = CSQLManager.GetSQL(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.GetRelevantTaskListForBulk, oRepData);
                        lsSQL = lsSQL1;
                    }

                    // The pending template takes only the WBS id and the task clause, with no
                    // window. Assigning lsSQL here overrides the windowed query, and the step
                    // below combines the two when both apply.
                    if (iShowPending > 0)
                    {
                        oRepData = new List<string>();
                        oRepData.Add(iWBSId.ToString());
                        if (lsTaskId.Trim().Length > 0)
                        {
                            oRepData.Add(" AND WD.TASK_ID IN (" + lsTaskId + ")");
                        }
                        else
                        {
                            oRepData.Add("");
                        }
                        lsSQL2 = CSQLManager.GetSQL(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.GetPendingTaskListForBulk, oRepData);
                        lsSQL = lsSQL2;
                    }


                    // Uses the same test as the two blocks above, so the UNION happens only when
                    // both statements were built. UNION also drops rows that appear in both sets.
                    if (dtFrom != DateTime.MinValue && dtTo != DateTime.MinValue && iShowPending > 0)
                    {
                        lsSQL = lsSQL1 + " UNION " + lsSQL2;
                    }

                    // The returned DataSet replaces the empty one made at the start.
                    roDsTaskList = oDBManager.GetData(lsSQL);
                }

                // Reached when no exception was thrown, including when iWBSId was 0 or less and
                // nothing was queried.
                enRC = CEnumerator.ReturnCode.LogicSuccess;
            }
            catch (Exception loEx)
            {
                oRepData = new List<string>();
                oRepData.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Logic_Work_Breakdown, CMsgConstants.Error_LogicExecFailed, oRepData), "");
            }
            finally
            {
                // Runs on every exit, pairing EndLogic with StartLogic.
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogic);
                oDiags = null;
                oDBManager = null;
                lsSQL = string.Empty;
                oRepData = null;
            }
            return enRC;
        }
        #endregion
    }
}
