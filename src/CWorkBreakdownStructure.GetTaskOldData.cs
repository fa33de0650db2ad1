/*
 * Builds one DataSet of task data from a task query, three helper lookups and a related-items
 * query, copying each acceptable result into a named table. The revision number read by the task
 * query is passed to the rule set, resource and file lookups. Failures are caught and logged as a
 * message on moBaton, not rethrown, so callers get whatever tables were added before the
 * exception. Diagnostics record the start and end of each call.
 */
#region Directives
using Wrench_BL = PelvaNix;
using Wrench_MSGBLL = Wrench_MessageBank;
using Wrench_SQLBL = Wrench_SQLBank;
using WSE = Wrench_Shared.CEnumerator;
using System;
using System.Data;
using System.Collections.Generic;
using WUTL = Wrench_Utilities;
using WCON = Wrench_Utilities._CCOLCONSTANTS._COMMON.CONSTANTS;
using WCMD = Wrench_Utilities._CCOLCONSTANTS._COMMON.COMMAND_MANAGER_UTILITIES;
using WCDM = Wrench_Utilities.CDBManager;
using WMSGBLL = Wrench_MessageBank.CMsgManager;
using Newtonsoft.Json;
#endregion Directives

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        public DataSet GetTaskOldData(int iTaskId)
        {
            WUTL.CDiagnostics oDiag = new WUTL.CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataSet oDataSetTask;
            List<string> oSQLParam = null;
            List<string> oMessageParams = null;
            // Stays -1 if the task query returns no rows or TASK_REVNO does not parse, and the
            // later lookups are then called with -1.
            int iRevNo = -1;
            List<Wrench_DataContract.Utilities.SQL> oSqlList = null;
            string sSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(WSE.DiagnosisTrigger.Started);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // If anything before this line throws, the method returns null rather than an
                // empty DataSet.
                oDataSet = new DataSet();

                // Get Task Details.
                oSQLParam = new List<string>();
                oSQLParam.Add(iTaskId.ToString());

                sSQL = Wrench_SQLBL.CSQLManager.GetSQL(WSE.Modules.CWBS, 5);
                oSqlList = new List<Wrench_DataContract.Utilities.SQL>();
                oSqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQL, Parameter = oSQLParam });
                oDataSetTask = oDBManager.GetData(oSqlList);
                // TASK_DETAILS is added only when the query returns at least one row.
                if (oDataSetTask != null && oDataSetTask.Tables.Count > 0 && oDataSetTask.Tables[0].Rows.Count > 0)
                {
                    oDataSetTask.Tables[0].TableName = "TASK_DETAILS";
                    // A DataTable can belong to only one DataSet, so the table is copied before
                    // being added to the result.
                    oDataSet.Tables.Add(oDataSetTask.Tables["TASK_DETAILS"].Copy());
                    // Only the first row's revision is used.
                    int.TryParse(oDataSetTask.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iRevNo);
                }

                // Get Rule Set Details.
                oDataSetTask = GetRuleSetDetails(iTaskId, iRevNo);
                // Needs exactly two tables; with any other count, both rule set tables are left
                // out.
                if (oDataSetTask != null && oDataSetTask.Tables.Count == 2)
                {
                    oDataSetTask.Tables[0].TableName = "RULE_SET_DETAILS";
                    oDataSetTask.Tables[1].TableName = "RULE_SET_CRITERIA";
                    oDataSet.Tables.Add(oDataSetTask.Tables["RULE_SET_DETAILS"].Copy());
                    oDataSet.Tables.Add(oDataSetTask.Tables["RULE_SET_CRITERIA"].Copy());
                }
                // Get Task Resource Details.
                oDataSetTask = GetTaskResourceDetails(iTaskId, iRevNo);
                // Needs exactly three tables, but only the first two are named and copied.
                if (oDataSetTask != null && oDataSetTask.Tables.Count == 3)
                {
                    oDataSetTask.Tables[0].TableName = "TASK_RESOURCE";
                    oDataSetTask.Tables[1].TableName = "TASK_ACCESS_RESOURCE";
                    oDataSet.Tables.Add(oDataSetTask.Tables["TASK_RESOURCE"].Copy());
                    oDataSet.Tables.Add(oDataSetTask.Tables["TASK_ACCESS_RESOURCE"].Copy());
                }

                // Get Related Items
                oSQLParam = new List<string>();
                oSQLParam.Add(iTaskId.ToString());
                sSQL = Wrench_SQLBL.CSQLManager.GetSQL(WSE.Modules.CWBS, 124);
                oSqlList = new List<Wrench_DataContract.Utilities.SQL>();
                oSqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQL, Parameter = oSQLParam });
                oDataSetTask = oDBManager.GetData(oSqlList);
                // As with the task details, an empty result adds no RELATED_ITEMS table.
                if (oDataSetTask != null && oDataSetTask.Tables.Count > 0 && oDataSetTask.Tables[0].Rows.Count > 0)
                {
                    oDataSetTask.Tables[0].TableName = "RELATED_ITEMS";
                    oDataSet.Tables.Add(oDataSetTask.Tables["RELATED_ITEMS"].Copy());
                }

                // Get Related File Details.
                oDataSetTask = new DataSet();
                oDataSetTask = GetRelatedFileDetails(iTaskId, iRevNo);
                // Unlike the other steps, this one adds the table even when it has zero rows.
                if (oDataSetTask != null && oDataSetTask.Tables.Count > 0)
                {
                    oDataSetTask.Tables[0].TableName = "RELATED_FILES";
                    oDataSet.Tables.Add(oDataSetTask.Tables["RELATED_FILES"].Copy());
                }
            }
            catch (Exception ex)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                // The exception text is passed as the parameter of module message 1.
                moBaton.Messages.Add(Wrench_MSGBLL.CMsgManager.GetMessage(WSE.Modules.CWBS, 1, oMessageParams));
            }
            finally
            {
                oDataSetTask = null;
                // Runs on both the normal and the failure path, so every call records an end.
                oDiag.WrenchDiagnosis(WSE.DiagnosisTrigger.Ended);
                oDiag = null;

                oSQLParam = null;
                oMessageParams = null;
                sSQL = null;
                oSqlList = null;
            }
            return oDataSet;
        }
    }
}
