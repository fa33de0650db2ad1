/*
 * Updates one activity master record and its four child lists (sub activities, disciplines,
 * project types and workflow stages), then records an audit trail. The method first validates the
 * request, then collects SQL statements into a single list: one header update, plus, for each
 * child row, an insert when OPERATION_ID is 0 or a delete when it is 2. Rows with any other
 * operation id add no statement. The pre-update data is read before the list goes to one
 * ExecuteSQL call. Only if that call succeeds is a new-data set built from the request and passed
 * with the old data to ManageLog and LogOperation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "Update the Activity Master Detail"
        /// <summary>
        /// Returns SUCCESSFUL only when ExecuteSQL succeeds; validation failures and exceptions
        /// return ERROR. An exception raised after that success, for example during audit logging,
        /// still returns SUCCESSFUL but adds an error message to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode UpdateActivityMaster(ActivityMasters oActivityMasters)
        {
            // Wrench Diagnosis class initialization.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Local variables.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;

            CDBManager moDBManager = new CDBManager(ref moBaton);
            DataSet odUIDataSet = null;
            DataSet odOldDataSet = null;
            DataSet odNewDataSet = null;
            List<string> sParamList = null;
            List<string> sSQLStatement = null;
            List<string> sMessage = null;

            // Both ids start at -1 until they are set. iActivityId comes from the header and keys
            // every statement below.
            int iActivityId = -1;
            // Holds the next id to hand to a newly inserted sub activity; it is only used when at
            // least one row has OPERATION_ID 0.
            int iActivityDetailId = -1;

            try
            {
                // Wrench Diagnosis - Method Entry trigger.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);

                #region In Parameter Validation
                // A null request adds master-module message 2 to the baton and returns ERROR
                // without touching the database.
                if (oActivityMasters == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null, 1));
                    return CEnumerator.ReturnCode.ERROR;
                }
                // At this point eReturnCode is still ERROR, so a failed validation returns ERROR
                // without building any statement.
                if (ValidateUpdateActivityMaster(oActivityMasters) == CEnumerator.ReturnCode.ERROR)
                {
                    return eReturnCode;
                }
                #endregion

                iActivityId = (int)oActivityMasters.activityMasterHeader.ACTIVITY_ID;

                #region Main header
                odUIDataSet = new DataSet();
                // The header update is always queued, even when no child list changes, so the
                // statement list is never empty when the execute step is reached.
                CSQLManager.MakeParm(ref odUIDataSet, "ACTIVITY_DESCRIPTION", DBManager.DataTypes.STRING, oActivityMasters.activityMasterHeader.ACTIVITY_DESCRIPTION.ToString(), DBManager.DBOperators.EQUALS_TO);
                sSQLStatement = new List<string>();
                sParamList = new List<string>();
                // The parameter order matters for template 1015: first the SET clause built for
                // the client time zone, then the activity id.
                sParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odUIDataSet));
                sParamList.Add(iActivityId.ToString());
                sSQLStatement.Add(CSQLManager.GetSQL(Modules.MASTER, 1015, sParamList));
                #endregion

                #region "Sub Activity Details"
                if (oActivityMasters.subActivityDetails != null)
                {
                    // The rest of the block runs only if at least one sub activity is marked for
                    // insert (0) or delete (2).
                    if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2).Count() > 0)
                    {
                        // Reserves one id per inserted row, and the loop treats the returned value
                        // as the first id of a contiguous block. For example, with three inserts
                        // and a returned value of 50, the rows get 50, 51 and 52.
                        if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0).Count() > 0)
                            iActivityDetailId = GetNextId(Masters.Identifiers.SUB_ACTIVITY_ID, oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0).Count());

                        for (int i = 0; i < oActivityMasters.subActivityDetails.Count; i++)
                        {
                            if (oActivityMasters.subActivityDetails[i].OPERATION_ID == 0)
                            {
                                odUIDataSet = new DataSet();
                                CSQLManager.MakeParm(ref odUIDataSet, "ACTIVITY_ID", DBManager.DataTypes.INT, iActivityId.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "SUB_ACTIVITY_ID", DBManager.DataTypes.INT, iActivityDetailId.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "SUB_ACTIVITY_DESCRIPTION", DBManager.DataTypes.STRING, oActivityMasters.subActivityDetails[i].SUB_ACTIVITY_DESCRIPTION.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "IS_DELETED", DBManager.DataTypes.INT, "0", DBManager.DBOperators.EQUALS_TO);
                                // Every new sub activity is inserted into TSHT_ACTIVITY_DETAILS
                                // with IS_DELETED 0, linking it to the current activity.
                                sSQLStatement.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_DETAILS", odUIDataSet));

                                // The id advances only after an insert, so deleted rows use none
                                // of the reserved ids.
                                iActivityDetailId++;
                            }
                            else if (oActivityMasters.subActivityDetails[i].OPERATION_ID == 2)
                            {
                                odUIDataSet = new DataSet();
                                // Deleting a sub activity is a soft delete: template 1016 sets
                                // IS_DELETED to 1 for the row matching the activity id and
                                // SUB_ACTIVITY_ID. A null SUB_ACTIVITY_ID makes .Value throw, and
                                // the catch block then reports the exception.
                                CSQLManager.MakeParm(ref odUIDataSet, "IS_DELETED", DBManager.DataTypes.INT, "1", DBManager.DBOperators.EQUALS_TO);
                                sParamList = new List<string>();
                                sParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odUIDataSet));
                                sParamList.Add(iActivityId.ToString());
                                sParamList.Add(oActivityMasters.subActivityDetails[i].SUB_ACTIVITY_ID.Value.ToString());
                                sSQLStatement.Add(CSQLManager.GetSQL(Modules.MASTER, 1016, sParamList));
                            }
                        }
                    }
                }
                #endregion

                #region "Activity Discpline"
                if (oActivityMasters.activityDiscpline != null)
                {
                    // Disciplines follow the same pattern: 0 inserts a row, 2 deletes it, and any
                    // other value is ignored.
                    if (oActivityMasters.activityDiscpline.Where(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2).Count() > 0)
                    {
                        for (int i = 0; i < oActivityMasters.activityDiscpline.Count; i++)
                        {
                            if (oActivityMasters.activityDiscpline[i].OPERATION_ID == 0)
                            {
                                odUIDataSet = new DataSet();
                                CSQLManager.MakeParm(ref odUIDataSet, "ACTIVITY_ID", DBManager.DataTypes.INT, iActivityId.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "DISCPLINE_CODE", DBManager.DataTypes.STRING, oActivityMasters.activityDiscpline[i].DISCPLINE_CODE.ToString(), DBManager.DBOperators.EQUALS_TO);
                                // Adds a link row joining this activity and the discipline code.
                                sSQLStatement.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_DISCIPLINE", odUIDataSet));
                            }
                            else if (oActivityMasters.activityDiscpline[i].OPERATION_ID == 2)
                            {
                                sParamList = new List<string>();
                                sParamList.Add(iActivityId.ToString());
                                // The discipline code is written as text into template 2016, so
                                // single quotes are doubled first. For example, O'B becomes O''B.
                                // The insert path passes the code through MakeParm instead.
                                sParamList.Add(oActivityMasters.activityDiscpline[i].DISCPLINE_CODE.ToString().Replace("'", "''"));
                                // Removes the link identified by activity id and discipline code.
                                sSQLStatement.Add(CSQLManager.GetSQL(Modules.MASTER, 2016, sParamList));
                            }
                        }
                    }
                }
                #endregion

                #region "Activity Project Types"
                if (oActivityMasters.activityProjectTypes != null)
                {
                    if (oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2).Count() > 0)
                    {
                        for (int i = 0; i < oActivityMasters.activityProjectTypes.Count; i++)
                        {
                            if (oActivityMasters.activityProjectTypes[i].OPERATION_ID == 0)
                            {
                                odUIDataSet = new DataSet();
                                CSQLManager.MakeParm(ref odUIDataSet, "ACTIVITY_ID", DBManager.DataTypes.INT, iActivityId.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "ORDER_TYPE_ID", DBManager.DataTypes.INT, oActivityMasters.activityProjectTypes[i].ORDER_TYPE_ID.ToString(), DBManager.DBOperators.EQUALS_TO);
                                // Project types are linked by ORDER_TYPE_ID in
                                // TSHT_ACTIVITY_ORDER_TYPE.
                                sSQLStatement.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_ORDER_TYPE", odUIDataSet));
                            }
                            else if (oActivityMasters.activityProjectTypes[i].OPERATION_ID == 2)
                            {
                                sParamList = new List<string>();
                                sParamList.Add(iActivityId.ToString());
                                sParamList.Add(oActivityMasters.activityProjectTypes[i].ORDER_TYPE_ID.ToString());
                                // Template 2017 removes the link matching both the activity id and
                                // ORDER_TYPE_ID.
                                sSQLStatement.Add(CSQLManager.GetSQL(Modules.MASTER, 2017, sParamList));
                            }
                        }
                    }
                }
                #endregion

                #region "Activity Workflow"
                if (oActivityMasters.activityWorkflow != null)
                {
                    if (oActivityMasters.activityWorkflow.Where(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2).Count() > 0)
                    {
                        for (int i = 0; i < oActivityMasters.activityWorkflow.Count; i++)
                        {
                            if (oActivityMasters.activityWorkflow[i].OPERATION_ID == 0)
                            {
                                odUIDataSet = new DataSet();
                                CSQLManager.MakeParm(ref odUIDataSet, "ACTIVITY_ID", DBManager.DataTypes.INT, iActivityId.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "WF_TEAM_ID", DBManager.DataTypes.INT, oActivityMasters.activityWorkflow[i].WF_TEAM_ID.ToString(), DBManager.DBOperators.EQUALS_TO);
                                CSQLManager.MakeParm(ref odUIDataSet, "STAGE_ID", DBManager.DataTypes.INT, oActivityMasters.activityWorkflow[i].STAGE_ID.ToString(), DBManager.DBOperators.EQUALS_TO);
                                // A workflow link is identified by the pair WF_TEAM_ID and
                                // STAGE_ID, and both values are stored.
                                sSQLStatement.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_WORKFLOW", odUIDataSet));
                            }
                            else if (oActivityMasters.activityWorkflow[i].OPERATION_ID == 2)
                            {
                                sParamList = new List<string>();
                                sParamList.Add(iActivityId.ToString());
                                sParamList.Add(oActivityMasters.activityWorkflow[i].WF_TEAM_ID.ToString());
                                sParamList.Add(oActivityMasters.activityWorkflow[i].STAGE_ID.ToString());
                                // Template 2018 deletes using the activity id plus both the team
                                // id and the stage id, in that order.
                                sSQLStatement.Add(CSQLManager.GetSQL(Modules.MASTER, 2018, sParamList));
                            }
                        }
                    }
                }
                #endregion

                // Fetch the old database values.
                odOldDataSet = GetMasterOldData("ACTIVITY_MASTER", iActivityId, "", "");

                // The old data was read before this point so that it reflects the state before the
                // update; reading it after ExecuteSQL would make old and new match.
                if (sSQLStatement.Count > 0)
                {
                    // All collected statements go to the database in one call, and audit logging
                    // runs only when that call reports SUCCESSFUL.
                    if (moDBManager.ExecuteSQL(sSQLStatement) == ReturnCode.SUCCESSFUL)
                    {
                        eReturnCode = ReturnCode.SUCCESSFUL;

                        #region "Update the records for audit".
                        odNewDataSet = new DataSet();

                        // ActivityMaster Table
                        DataTable poMasterTable = null;
                        // The new side of the audit comparison is built from the request objects,
                        // not read back from the database. Its table names match the tables that
                        // were written, and each child list contributes all of its rows, including
                        // those with unhandled operation ids.
                        poMasterTable = CUtility.CreateDataTable<ActivityMasterHeader>(oActivityMasters.activityMasterHeader);
                        poMasterTable.TableName = "TSHT_ACTIVITY_MASTER";
                        odNewDataSet.Tables.Add(poMasterTable);

                        // ActivityDetail
                        if (oActivityMasters.subActivityDetails != null)
                        {
                            poMasterTable = null;
                            poMasterTable = CUtility.CreateDataTable<SubActivityDetails>(oActivityMasters.subActivityDetails);
                            poMasterTable.TableName = "TSHT_ACTIVITY_DETAILS";
                            odNewDataSet.Tables.Add(poMasterTable);
                        }

                        // activityDiscpline
                        if (oActivityMasters.activityDiscpline != null)
                        {
                            poMasterTable = null;
                            poMasterTable = CUtility.CreateDataTable<ActivityDiscplines>(oActivityMasters.activityDiscpline);
                            poMasterTable.TableName = "TSHT_ACTIVITY_DISCIPLINE";
                            odNewDataSet.Tables.Add(poMasterTable);
                        }

                        // ActivityProjectTypes
                        if (oActivityMasters.activityProjectTypes != null)
                        {
                            poMasterTable = null;
                            poMasterTable = CUtility.CreateDataTable<ActivityProjectTypes>(oActivityMasters.activityProjectTypes);
                            poMasterTable.TableName = "TSHT_ACTIVITY_ORDER_TYPE";
                            odNewDataSet.Tables.Add(poMasterTable);
                        }

                        // ActivityWorkflow
                        if (oActivityMasters.activityWorkflow != null)
                        {
                            poMasterTable = null;
                            poMasterTable = CUtility.CreateDataTable<ActivityWorkflow>(oActivityMasters.activityWorkflow);
                            poMasterTable.TableName = "TSHT_ACTIVITY_WORKFLOW";
                            odNewDataSet.Tables.Add(poMasterTable);
                        }

                        // Determine the sytem tables to be checked for audit records.
                        List<string> psSystemTables = new List<string>();
                        // Names the system table set that tells ManageLog which tables to compare
                        // for this update.
                        psSystemTables.Add("sUpdateACTIVITY_MASTER");
                        ManageLog(odNewDataSet, odOldDataSet, psSystemTables, null);

                        ManageLog(odNewDataSet, odOldDataSet, psSystemTables, null);

                        // The change texts on moBaton.AuditChange are joined with spaces and one
                        // trailing semicolon is removed. For example, ["a;", "b;"] becomes "a;
                        // b;", then "a; b".
                        List<string> osResult = moBaton.AuditChange;
                        string message = string.Join(" ", osResult);
                        if (message.EndsWith(";"))
                        {
                            message = message.Remove(message.Length - 1, 1);
                        }
                        // Logs the update under code 48 for this activity id, using the joined
                        // change text as the message.
                        LogOperation(Masters.Operations.UPDATE, 48, iActivityId, message);
                        #endregion
                    }
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes master-module message 1 on the baton. The exception
                // is not rethrown, and eReturnCode keeps whatever value it had when the exception
                // occurred.
                sMessage = new List<string>();
                sMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, sMessage, 1));
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns at the null
                // check and at validation.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                moDBManager = null;
                odUIDataSet = null;
                sMessage = null;
                sSQLStatement = null;
            }
            return eReturnCode;
        }
        #endregion   
    }
}
