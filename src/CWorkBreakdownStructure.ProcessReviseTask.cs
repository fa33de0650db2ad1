/*
 * Revises a task and, depth-first, its descendant tasks found through the child-node query. For
 * each task it raises the revision number by one, may reset the status, and runs one batch of
 * generated SQL statements. Flags choose which of three queries supplies the starting rows. Each
 * row's children are revised before the row itself. After its batch runs, each task gets
 * custom-property revision, a log entry, predecessor auto-scheduling requests and a checklist
 * trigger. All database work goes through CDBManager with statement text from GetSQL, and every
 * message is added to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region GeneralPurposeMethods

        /// <summary>
        /// iTaskId must be 1 or more. bIsWbsRevised picks the WBS query and becomes the "1"/"0"
        /// argument of statements 3002-3005. When bIsWbsRevised is false, bNeedToReviseChild false
        /// limits the start to the task's own row. bIsLeavingExternalStage picks Plan over
        /// NotStarted. bRetainStatus keeps the status fields and suppresses the scheduling
        /// requests. iReviseWithWbs is passed through to 3002-3005. Every flag is handed unchanged
        /// to the recursive calls.
        /// </summary>
        CEnumerator.ReturnCode ProcessReviseTask(int iTaskId, ref DataTable oDtErrors, bool bIsWbsRevised = false, bool bNeedToReviseChild = true, bool bIsLeavingExternalStage = false, bool bRetainStatus = false, int iReviseWithWbs = 0)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager;
            CTools loTools;
            CCustomProperties oCustomProperties;
           
            // Stays Error on every early return and in the catch block; it only becomes Pass after
            // the whole row loop completes.
            CEnumerator.ReturnCode loRetCode = CEnumerator.ReturnCode.Error;
            DataSet loDs = null;
            DataSet loDsDB = null;
            DataSet loDs1 = null;
            DataSet loDs2 = null;
            DataSet loDsData = null;
            DataRow loNewRow = null;
            List<string> laErrorMessages = null;
            List<string> parameters = null;
            List<string> laParent = null;
            string loProcedureName = String.Empty;
            string lsSetStatement = string.Empty;
            int liTaskId = -1;
            int liChildId = -1;
            int liTaskRevNo = -1;
            int liTaskTemplateId = -1;
            int liParentOldObjectId = -1;
            int liLastObjectId = -1;
            int liTaskStatus = -1;
            List<SQL> loSqlParam = null;
            string lsSql = string.Empty;
            ChecklistTransactionHeader objChecklistTransactionHeader = null;
            int wbsId = -1;
            DataSet loDsWbs = null;
            CUtility loUtility = new CUtility(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStarting);
                // Rejects ids below 1 before any database access, with PRSchedule message 2.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRSchedule, 2));
                    return loRetCode;
                }
                loDBManager = new CDBManager(ref moBaton);
                CWorkflow loWorkflow = new CWorkflow(ref moBaton);
                
                // WBS_ID is read from WBS_DETAILS for this task; MakeParm receives loDsWbs by ref
                // to build the TASK_ID filter. A failed lookup returns Error without adding a
                // message here.
                loDsWbs = null;
                MakeParm(ref loDsWbs, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (loDBManager.GetFieldValue("WBS_DETAILS", "WBS_ID", ref wbsId, loDsWbs) != CEnumerator.ReturnCode.Pass)
                {
                    return loRetCode;
                }

                laParent = new List<string>();

                parameters = new List<string>();
                parameters.Add(iTaskId.ToString());
                // bIsWbsRevised is tested first, so it wins over bNeedToReviseChild. The WBS query
                // receives two parameters: the task id, then the WBS id.
                if (bIsWbsRevised)
                {
                    parameters.Add(wbsId.ToString());
                    loSqlParam = new List<SQL>();
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, (int)CEnumerator.Statement.vRevise_fsu_UpdateTaskRevNo);
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });
                    loDs = loDBManager.GetData(loSqlParam);
                }
                else if (!bNeedToReviseChild)
                {
                    // Statement 4, cut down to four columns and filtered by the task id alone, so
                    // only the requested task's own row is processed.
                    lsSql = FilterFields(GetSQL(CEnumerator.Modules.PRSchedule, 4),
                         "TASK_ID,STATUS,TASK_NAME,PARENT_ID");
                    loSqlParam = new List<SQL>();
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });
                    loDs = loDBManager.GetData(loSqlParam);
                }
                else
                {
                    // Default mode: the parent-of-WBS query, again with task id and WBS id.
                    parameters.Add(wbsId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, (int)CEnumerator.Statement.vRevise_fsu_UpdateTaskRevNoForParentOfWBS);
                    loSqlParam = new List<SQL>();
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });
                    loDs = loDBManager.GetData(loSqlParam);
                }

                // Only a null result is rejected here. An empty first table means the loop body
                // never runs and the method still returns Pass.
                if (loDs == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRSchedule, 515));
                    return loRetCode;
                }

                oCustomProperties = new CCustomProperties(ref moBaton);
                // One custom-property schema is built once and reused for every row; clearing
                // INPUT_MAIN at the top of each pass keeps exactly one task row in it per
                // ReviseCustomProperties call.
                loDs2 = oCustomProperties.GetSchemaReviseCustomProperties();
                for (int i = 0; i < loDs.Tables[0].Rows.Count; i++)
                {
                    loDs2.Tables["INPUT_MAIN"].Rows.Clear();

                    laParent = new List<string>();
                    // A TASK_ID that does not parse leaves liTaskId at 0, and the queries below
                    // then run with "0".
                    int.TryParse(loDs.Tables[0].Rows[i]["TASK_ID"].ToString(), out liTaskId);
                    parameters = new List<string>();
                    parameters.Add(liTaskId.ToString());

                    // Children are found per row and revised recursively before this row's own
                    // updates, so a subtree is handled bottom-up.
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, (int)CEnumerator.Statement.vRevise_fsu_FindChildNodes);
                    loSqlParam = new List<SQL>();
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });

                    loDs1 = loDBManager.GetData(loSqlParam);

                    if (loDs1 != null)
                    {
                        if (loDs1.Tables.Count > 0)
                        {
                           
                            if (loDs1.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < loDs1.Tables[0].Rows.Count; j++)
                                {
                                    int.TryParse(loDs1.Tables[0].Rows[j]["TASK_ID"].ToString(), out liChildId);
                                    // The recursive call's return code is not examined, so this
                                    // loop moves on to the parent row even if a child stops early.
                                    // Exceptions inside the child are caught by that child's own
                                    // catch block.
                                    ProcessReviseTask(liChildId,ref oDtErrors, bIsWbsRevised, bNeedToReviseChild, bIsLeavingExternalStage, bRetainStatus, iReviseWithWbs);
                                }
                            }
                        }
                    }

                    // The parent id is kept for the auto-scheduling decision made after this row's
                    // batch runs.
                    int.TryParse(loDs.Tables[0].Rows[i]["PARENT_ID"].ToString(), out liParentOldObjectId);

                    laParent = new List<string>();
                    loSqlParam = new List<SQL>();
                    parameters = new List<string>();
                    parameters.Add(liTaskId.ToString());
                    // Two queries go in one GetData call with the same single parameter. Result
                    // table 0 holds the task's revision, template key and status, and table 1
                    // holds its alternate-id rows.
                    lsSql = FilterFields(GetSQL(CEnumerator.Modules.PRSchedule, 4),
                        "TASK_REVNO,GENO_KEY,NEXT_MAND_DATE,STATUS");
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });

                    lsSql = FilterFields(
                        GetSQL(CEnumerator.Modules.PRSchedule,
                            (int)CEnumerator.Statement.ReviseTask_AlternateId), "OBJECT_TYPE,OBJECT_ID");
                    loSqlParam.Add(new SQL
                    {
                        Query = lsSql,
                        Parameter = parameters
                    });

                    loDsDB = loDBManager.GetData(loSqlParam);
                    laParent = new List<string>();
                    // A missing result set uses PRCommon message 26, while an empty task row below
                    // uses PRSchedule message 515; both stop the whole method with Error.
                    if (loDsDB == null || loDsDB.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRCommon, 26));
                        return loRetCode;
                    }


                    if (loDsDB.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRSchedule, 515));
                        return loRetCode;
                    }

                    int.TryParse(loDsDB.Tables[0].Rows[0]["STATUS"].ToString(), out liTaskStatus);
                    // A descendant row is skipped when it has alternate-id rows and status 4. It
                    // gets no batch, custom-property revision, log entry, scheduling or checklist,
                    // and liLastObjectId is left unchanged. The task passed in as iTaskId is never
                    // skipped this way.
                    if (loDsDB.Tables.Count > 1)
                    {
                        if (loDsDB.Tables[1].Rows.Count > 0)
                        {
                            if (liTaskStatus == 4 && liTaskId != iTaskId)
                            {
                                continue;
                            }
                        }
                    }

                    // Values that do not parse become 0; for example, a blank TASK_REVNO makes the
                    // new revision 1.
                    int.TryParse(loDsDB.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out liTaskRevNo);
                    int.TryParse(loDsDB.Tables[0].Rows[0]["GENO_KEY"].ToString(), out liTaskTemplateId);
                    int.TryParse(loDsDB.Tables[0].Rows[0]["STATUS"].ToString(), out liTaskStatus);

                    loTools = new CTools(ref moBaton);

                    parameters = new List<string>();
                    parameters.Add(liTaskId.ToString());
                    parameters.Add(moBaton.msLoginName);
                    // Statements 3002-3005 share five ordered arguments: task id, login name, a
                    // tick-precision timestamp, the WBS flag and iReviseWithWbs. The order matters
                    // because GetSQL receives them positionally.
                    parameters.Add(loTools.GetDate(CEnumerator.TimeAccuracy.Ticks));
                    if (bIsWbsRevised)
                    {
                        parameters.Add("1");
                    }
                    else
                    {
                        parameters.Add("0");
                    }
                    parameters.Add(iReviseWithWbs.ToString());
                    // GetSQL is given the parameters here, so it returns finished statement text;
                    // laParent collects every statement for this task, and they are only run
                    // together by ExecuteSQL further down.
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3002, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3003, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3004, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3005, parameters);
                    laParent.Add(lsSql);

                    // Statements 3006, 3018, 3019, 3007, 3008, 3009, 3026 and 3027 take only the
                    // task id. The order they are added in is the order they are handed to
                    // ExecuteSQL.
                    parameters = new List<string>();
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3006, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3018, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3019, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3007, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3008, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3009, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3026, parameters);
                    laParent.Add(lsSql);

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3027, parameters);
                    laParent.Add(lsSql);

                    // Statement 3029 gets the revision number as read, before the increment
                    // applied by the later statements.
                    parameters.Add(liTaskRevNo.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 3029, parameters);
                    laParent.Add(lsSql);

                    loDs1 = new DataSet();
                    // Status handling: when leaving an external stage, only STATUS is set to Plan.
                    // Otherwise both STATUS and PLAN_STATUS are set to NotStarted. With
                    // bRetainStatus neither field is touched.
                    if (!bRetainStatus)
                    {
                        if (bIsLeavingExternalStage)
                        {
                            MakeParm(ref loDs1, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.TaskStatusDefinition.Plan).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            MakeParm(ref loDs1, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.TaskStatusDefinition.NotStarted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            MakeParm(ref loDs1, "PLAN_STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.TaskStatusDefinition.NotStarted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                    MakeParm(ref loDs1, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Ticks, true), CEnumerator.DBManager.DBOperators.Equal);
                    // The stored revision becomes the read value plus one; a task at revision 2 is
                    // written as 3. Auto-scheduling is also turned off here, with option 0 and a
                    // null day count.
                    MakeParm(ref loDs1, "TASK_REVNO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "AUTO_SCH_OPTION", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "NO_OF_DAYS", CEnumerator.DBManager.DataTypes.Numeric, null, CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "AUTO_SCHEDULED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    // Actual start and finish dates, manual and automatic, are cleared only for
                    // status 4 and only when the status is not retained.
                    if (liTaskStatus == 4 && !bRetainStatus)
                    {
                        MakeParm(ref loDs1, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                        MakeParm(ref loDs1, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                        MakeParm(ref loDs1, "ACT_START_DATE_MANUAL", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                        MakeParm(ref loDs1, "ACT_FINISH_DATE_MANUAL", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                    }

                    // GetSetStatement turns the parameter DataSet into SET text using the client
                    // time zone. Statement 1003 then receives that text plus the task id.
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1003,
                        parameters);
                    laParent.Add(lsSql);

                    loDs1 = new DataSet();
                    lsSetStatement = string.Empty;
                    MakeParm(ref loDs1, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Ticks, true), CEnumerator.DBManager.DBOperators.Equal);
                    // The column is spelled TASK_REV_NO for statements 1045, 1048, 1049, 1051,
                    // 1161 and 1162, and TASK_REVNO for 1003, 1046, 1047 and 1050. Each set must
                    // use the spelling its statement expects.
                    MakeParm(ref loDs1, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1045,
                        parameters);
                    laParent.Add(lsSql);
                     
                    loDs1 = new DataSet();
                    lsSetStatement = String.Empty;
                    MakeParm(ref loDs1, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Ticks, true), CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "TASK_REVNO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1046,
                        parameters);
                    laParent.Add(lsSql);

                    loDs1 = new DataSet();
                    lsSetStatement = string.Empty;
                    MakeParm(ref loDs1, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Ticks, true), CEnumerator.DBManager.DBOperators.Equal);
                    MakeParm(ref loDs1, "TASK_REVNO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1047,
                        parameters);
                    laParent.Add(lsSql);

                    loDs1 = new DataSet();
                    // Statements 1048 through 1051, 1161 and 1162 set only the new revision
                    // number, without editor fields.
                    MakeParm(ref loDs1, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());

                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1048,
                        parameters);
                    laParent.Add(lsSql);

                    // Statement 1049 reuses the same SET text and task id as 1048.
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1049,
                        parameters);
                    laParent.Add(lsSql);

                    loDs1 = new DataSet();
                    MakeParm(ref loDs1, "TASK_REVNO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1050,
                        parameters);
                    laParent.Add(lsSql);


                    loDs1 = new DataSet();
                    MakeParm(ref loDs1, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1051,
                        parameters);
                    laParent.Add(lsSql);


                    loDs1 = new DataSet();
                    MakeParm(ref loDs1, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1161,
                        parameters);
                    laParent.Add(lsSql);

                                        loDs1 = new DataSet();
                    MakeParm(ref loDs1, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, (liTaskRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lsSetStatement = GetSetStatement(moBaton.clientTimeZone, loDs1);
                    parameters = new List<string>();
                    parameters.Add(lsSetStatement);
                    parameters.Add(liTaskId.ToString());
                    lsSql = GetSQL(CEnumerator.Modules.PRSchedule, 1162,
                        parameters);
                    laParent.Add(lsSql);
                    
                    // Every statement collected for this task is executed in one call. On failure
                    // the method returns Error with PRCommon message 26, and batches already
                    // executed for earlier rows or children are not undone here.
                    if (loDBManager.ExecuteSQL(laParent) != CEnumerator.ReturnCode.Pass)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRCommon, 26));
                        return loRetCode;
                    }

                    loNewRow = null;
                    // One INPUT_MAIN row identifies this task for the custom-property revision.
                    // AcceptChanges marks it unchanged before ReviseCustomProperties receives the
                    // DataSet by ref.
                    loNewRow = loDs2.Tables["INPUT_MAIN"].NewRow();
                    loNewRow["PROCESS_ID"] = (int)CEnumerator.CustomPropertyTypes.Number;
                    loNewRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                    loNewRow["OBJECT_ID"] = liTaskId;
                    loDs2.Tables["INPUT_MAIN"].Rows.Add(loNewRow);
                    loDs2.AcceptChanges();
                    // Only an Error result stops the method; any other return code lets processing
                    // continue.
                    if (oCustomProperties.ReviseCustomProperties(ref loDs2) == CEnumerator.ReturnCode.Error)
                    {
                        return loRetCode;
                    }
                    // The log entry records the revision number the task had before this revision.
                    LogOperation(CEnumerator.LogOperations.PostRevisionChecklist, CEnumerator.Objects.Task, liTaskId, liTaskRevNo, "Task revised.");
                    // Scheduling requests are throttled by parent. The first row, with
                    // liLastObjectId still -1, schedules itself. A row whose parent matches the
                    // previous row's also schedules itself. When the parent changes, the previous
                    // parent is scheduled instead. For rows with parents 10, 10, 20: the first two
                    // rows each schedule themselves, and the third schedules parent 10.
                    if (!bRetainStatus)
                    {
                        if (liParentOldObjectId != liLastObjectId)
                        {
                            if (liLastObjectId >= 0)
                            {
                                loUtility.ScheduledProcessRequest(liLastObjectId, CEnumerator.Objects.Task, (int)CEnumerator.AutoEvents.DateChange, (int)CEnumerator.AutoScheduleFor.Predecessor);
                            }
                            else
                            {
                                loUtility.ScheduledProcessRequest(liTaskId, CEnumerator.Objects.Task, (int)CEnumerator.AutoEvents.DateChange, (int)CEnumerator.AutoScheduleFor.Predecessor);
                            }
                        }
                        else
                        {
                            loUtility.ScheduledProcessRequest(liTaskId, CEnumerator.Objects.Task, (int)CEnumerator.AutoEvents.DateChange, (int)CEnumerator.AutoScheduleFor.Predecessor);
                        }
                        
                    }
                    // Updated even when bRetainStatus is set, so the parent tracking stays
                    // consistent across rows; skipped rows never reach this line.
                    liLastObjectId = liParentOldObjectId;
                    CChecklist loTaskChecklist = new CChecklist(ref moBaton);
                    objChecklistTransactionHeader = new ChecklistTransactionHeader();
                    objChecklistTransactionHeader.OBJECT_ID = liTaskId;
                    objChecklistTransactionHeader.OBJECT_TYPE = (int)CEnumerator.Objects.Task;
                    // The checklist is triggered per task after its revision; an Error result ends
                    // the method with Error.
                    if (loTaskChecklist.TriggerChecklist(objChecklistTransactionHeader) == CEnumerator.ReturnCode.Error)
                    {
                        return loRetCode;
                    }
                }
                // After the loop, the last parent seen is scheduled once. Unlike the in-loop
                // check, which accepts 0 (>= 0), this one requires an id above 0.
                if (liLastObjectId > 0 && !bRetainStatus)
                {
                    loUtility.ScheduledProcessRequest(liLastObjectId, CEnumerator.Objects.Task, (int)CEnumerator.AutoEvents.DateChange, (int)CEnumerator.AutoScheduleFor.Predecessor);
                }
                // Reached only when every row has finished without an early return.
                loRetCode = CEnumerator.ReturnCode.Pass;
            }
            catch (Exception ex)
            {
                // Any exception, including one from GetData, ExecuteSQL or a parsing step, is
                // reported as PRSchedule message 1 carrying the exception text, and the method
                // returns Error.
                laErrorMessages = new List<string>();
                laErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRSchedule, 1, laErrorMessages));
            }
            finally
            {
                // Runs on every exit path, early returns included, so every MethodStarting
                // diagnosis has a matching MethodEnding.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnding);
                oDiagnostics = null;
                loDBManager = null;
                loDs2 = null;
                loDs1 = null;
                loDs = null;
                loDs1 = null;
                loDsDB = null;
                laParent = null;
                parameters = null;
                laErrorMessages = null;
                loTools = null;
                oCustomProperties = null;
            }
            return loRetCode;
        }

        #endregion
    }
}
