/*
 * Brings a document (IDOC) or task's checklist assignments in line with the checklists whose rule
 * text matches it. First it loads candidate checklists for the object. If none come back, it can
 * first check the given column names through a dummy-column query, and then loads checklists by
 * object type. It then loads the object's current assignments into oChkLstAssgn, which works as a
 * cleanup set. Each candidate whose rule selects the object gets an assignment inserted or
 * modified, with inherited rows for a task's sub-task documents, and is removed from that set.
 * Whatever is left is retired afterwards: its track rows are deleted and its header is marked
 * inactive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using PelvaNix;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Assigns the checklists whose rules match the object and retires assignments that no longer match
        /// </summary>
        /// <param name="oChkLstAutoAssgn">object the checklists are assigned to</param>
        /// <param name="liColumnNames">column names by source, used to find the applicable checklists</param>
        /// <returns>Success or Failure</returns>
        public CEnumerator.ReturnCode ManageAutoChecklistAssignment(Wrench_DataContract.Checklist.ChecklistTransactionHeader oChkLstAutoAssgn, Dictionary<string, List<string>> liColumnNames = null)
        {
            // The result stays Failure unless the whole run reaches its end. Every early error
            // path returns this value, except the early Success when no dummy column is found.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTool = null;

            DataSet oParm = null;
            DataSet oChkLstAssgn = null;
            DataSet oChkLst = new DataSet();
            DataSet oChksTsk = null;
            DataSet oGetDummyColumn = null;
            DataSet oSubTsk = null;

            string sSQLBankSQL = string.Empty;
            string sSetStatement = string.Empty;
            string sRuleText = string.Empty;
            List<string> sExc = null;
            List<string> sParam = null;
            List<Wrench_DataContract.Utilities.SQL> owqlList = null;
            List<string> sSQLList = null;

            int iCheckListId = -1;
            int iObjectType = -1;
            int iObjectId = -1;
            int iChkLstAssignId = -1;
            int iTaskId = -1;
            int iChkObjId = -1;
            int iChkObjType = -1;
            int iTaskMaxAssId = -1;
            string sInputMain = string.Empty;
            string sInputCustProp = string.Empty;
            string sInputAssgnProp = string.Empty;
            string sKeyColumn = string.Empty;
            DataSet oParam = new DataSet();


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterExit);

                // A null header is reported with OBJECT_NOT_SET before any database work.
                if (oChkLstAutoAssgn == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Messages.OBJECT_NOT_SET, null), "", -1, -1, "", (int)CEnumerator.MessageResource.DATABASE, null, CEnumerator.MessageType.Error, null);
                    return eReturnCode;
                }
                // Both values are cast to int, and they drive every query and parameter below.
                iObjectType = (int)oChkLstAutoAssgn.OBJECT_TYPE;
                iObjectId = (int)oChkLstAutoAssgn.OBJECT_ID;
                sSQLList = new List<string>();
                oDBMgr = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                owqlList = new List<Wrench_DataContract.Utilities.SQL>();

                // A document (IDOC) or a task gets its own candidate query keyed by object id. Any
                // other type skips both, leaving oChkLst as an empty DataSet with no tables, so
                // the fallback below is taken.
                if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.IDOC)
                {
                    sParam = new List<string>();
                    sParam.Add(iObjectId.ToString());
                    sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_IDOC);
                    owqlList = new List<Wrench_DataContract.Utilities.SQL>();
                    owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                    oChkLst = new DataSet();
                    oChkLst = oDBMgr.GetData(owqlList, false);
                }
                else if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.TASK)
                {
                    sParam = new List<string>();
                    sParam.Add(iObjectId.ToString());
                    sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_TASK);
                    owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                    oChkLst = new DataSet();
                    oChkLst = oDBMgr.GetData(owqlList, false);
                }

                // The fallback runs when the object-specific query returned nothing, or for object
                // types other than IDOC and TASK.
                if (oChkLst == null || oChkLst.Tables.Count < 1 || oChkLst.Tables[0].Rows.Count < 1)
                {
                    // The column-name dictionary is optional. Without it, the dummy-column check
                    // is skipped and the checklists are loaded by object type only.
                    if (liColumnNames != null && liColumnNames.Count() > 0)
                    {

                        if (liColumnNames.Keys.Contains("INPUT_MAIN"))
                        {
                            List<string> sColNames = liColumnNames["INPUT_MAIN"];

                            if (sColNames != null && sColNames.Count() > 0)
                            {
                                sInputMain = String.Join(",", sColNames);
                            }
                        }

                        if (liColumnNames.Keys.Contains("DOCUMENT_CUSTOM_PROPERTY"))
                        {
                            List<string> sColNames = liColumnNames["DOCUMENT_CUSTOM_PROPERTY"];

                            if (sColNames != null && sColNames.Count() > 0)
                            {
                                sInputCustProp = String.Join(",", sColNames);
                            }
                        }

                        // DOCUMENT_CUSTOM_PROPERTY and TASK_CUSTOM_PROPERTY both write
                        // sInputCustProp. When both keys have columns, the task list replaces the
                        // document list.
                        if (liColumnNames.Keys.Contains("TASK_CUSTOM_PROPERTY"))
                        {
                            List<string> sColNames = liColumnNames["TASK_CUSTOM_PROPERTY"];

                            if (sColNames != null && sColNames.Count() > 0)
                            {
                                sInputCustProp = String.Join(",", sColNames);
                            }
                        }

                        // With main and custom-property columns both present, the two view queries
                        // are joined with UNION ALL. With only one of them, that view query is
                        // used alone.
                        if (!string.IsNullOrEmpty(sInputMain) && !string.IsNullOrEmpty(sInputCustProp))
                        {

                            sParam = new List<string>();
                            sParam.Add(sInputMain);
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_VIEW, sParam);


                            sParam = new List<string>();
                            sParam.Add(sInputCustProp);
                            sSQLBankSQL = sSQLBankSQL + "  UNION ALL  " + CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_COMPUTED_VIEW, sParam);

                        }
                        else if (!string.IsNullOrEmpty(sInputMain))
                        {

                            sParam = new List<string>();
                            sParam.Add(sInputMain);
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_VIEW, sParam);
                        }
                        else if (!string.IsNullOrEmpty(sInputCustProp))
                        {

                            sParam = new List<string>();
                            sParam.Add(sInputCustProp);
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_COMPUTED_VIEW, sParam);
                        }

                        // The built SQL is passed to GET_DUMMY_COLUMN as text. Its single quotes
                        // are first swapped for a marker token so the text can sit inside another
                        // statement.
                        if (!string.IsNullOrEmpty(sInputMain) || !string.IsNullOrEmpty(sInputCustProp))
                        {
                            sParam = new List<string>();
                            sParam.Add(iObjectType.ToString());
                            sParam.Add(sSQLBankSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sSQLList = new List<string>();
                            sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.GET_DUMMY_COLUMN, sParam));

                            oGetDummyColumn = new DataSet();
                            oGetDummyColumn = oDBMgr.GetData(sSQLList, false);

                            // No dummy-column row ends the run with Success. Nothing is assigned
                            // and no existing assignment is retired.
                            if (oGetDummyColumn == null || oGetDummyColumn.Tables.Count <= 0 || oGetDummyColumn.Tables[0].Rows.Count <= 0)
                            {
                                return CEnumerator.ReturnCode.Success;
                            }
                        }
                    }

                    // Candidate checklists are loaded again, this time by object type alone, and
                    // replace whatever oChkLst held.
                    sParam = new List<string>();
                    sParam.Add(iObjectType.ToString());

                    sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHK_LST_AUTO_ASGN_LIB);
                    owqlList = new List<Wrench_DataContract.Utilities.SQL>();
                    owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                    oChkLst = new DataSet();
                    oChkLst = oDBMgr.GetData(owqlList, false);
                }

                // The current assignments are selected by object id, object type and the numeric
                // value of ActiveState.InActive, which is what an enum's GetHashCode returns.
                sParam = new List<string>();
                sParam.Add(iObjectId.ToString());
                sParam.Add(iObjectType.ToString());
                sParam.Add(CSQLManager.ActiveState.InActive.GetHashCode().ToString());
                sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHK_LST_AUTO_ASGN);
                owqlList = new List<Wrench_DataContract.Utilities.SQL>();
                owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                // Rows of this set that are still present after the loop are retired in the
                // cleanup pass. Each matched or failing checklist removes its rows below.
                oChkLstAssgn = new DataSet();
                oChkLstAssgn = oDBMgr.GetData(owqlList, false);

                // Each candidate gets its own statement batch in sSQLList, run at the end of the
                // pass only when the rule matched.
                for (int i = 0; i < oChkLst.Tables[0].Rows.Count; i++)
                {
                    oChksTsk = new DataSet();
                    sSQLList = new List<string>();

                    // An unparsable CHECKLIST_ID leaves iCheckListId at 0, because TryParse writes
                    // 0 on failure.
                    int.TryParse(oChkLst.Tables[0].Rows[i]["CHECKLIST_ID"].ToString(), out iCheckListId);
                    sRuleText = oChkLst.Tables[0].Rows[i]["RULE_TEXT"].ToString();

                    // If a rule query throws, that checklist's current assignments are taken out
                    // of the cleanup set, so they are kept rather than retired. oChksTsk stays an
                    // empty DataSet, so nothing new is assigned either.
                    try
                    {
                        // Empty rule text runs no query, so the checklist is not assigned. Its
                        // existing assignment is then retired in the cleanup pass.
                        if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.IDOC && sRuleText.Length > 0)
                        {
                            sParam = new List<string>();
                            // The rule is scoped to this one document. For object 12 and rule R,
                            // the parameter reads "AND DOC_INFO.IDOC_ID = 12 AND ( R ) ", with R's
                            // quotes replaced by the marker token.
                            sParam.Add("AND DOC_INFO.IDOC_ID = " + iObjectId + " AND " + "( " + sRuleText.Replace("'", "*_NCS_SINGLE_QUOTES_*") + " ) ");
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_IDOC_ON_RULE, sParam);
                            oChksTsk = oDBMgr.GetData(sSQLBankSQL, true);
                        }
                        else if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.TASK && sRuleText.Length > 0)
                        {
                            sParam = new List<string>();
                            sParam.Add("AND WD.TASK_ID = " + iObjectId + " AND " + "( " + sRuleText.Replace("'", "*_NCS_SINGLE_QUOTES_*") + " ) ");
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASGN_LIB_TASK_ON_RULE, sParam);
                            oChksTsk = oDBMgr.GetData(sSQLBankSQL, true);
                        }
                    }
                    catch (Exception)
                    {
                        if (oChkLstAssgn != null && oChkLstAssgn.Tables.Count > 0)
                        {
                            foreach (DataRow oKeptRow in oChkLstAssgn.Tables[0].Select("CHECKLIST_ID = " + iCheckListId))
                            {
                                oChkLstAssgn.Tables[0].Rows.Remove(oKeptRow);
                            }
                        }
                    }

                    // A rule matches when its query returns at least one row for the object.
                    if (oChksTsk != null && oChksTsk.Tables.Count > 0 && oChksTsk.Tables[0].Rows.Count > 0)
                    {
                        oParm = new DataSet();
                        CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.CHECKLIST_ID.ToString(), DBManager.DataTypes.INT, iCheckListId.ToString(), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_ID.ToString(), DBManager.DataTypes.INT, iObjectId.ToString(), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, iObjectType.ToString(), DBManager.DBOperators.Equals);

                        iChkLstAssignId = -1;
                        // If a header already exists for this checklist and object but its id
                        // cannot be read, the run stops with Failure. If no header exists,
                        // iChkLstAssignId stays -1 and a new one is inserted.
                        if (oDBMgr.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), oParm) > 0 && oDBMgr.GetFieldValue("CHECKLIST_ASSIGNMENT_HDR", Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), ref iChkLstAssignId, oParm) == CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Messages.ERR_GET_CHKLST_ASSGN_HEADER, null), "", -1, -1, "", (int)CEnumerator.MessageResource.DATABASE, null, CEnumerator.MessageType.Error, null);
                            return eReturnCode;
                        }

                        // An existing header is updated with MODIFY_ASSIGN_RECORD instead of being
                        // inserted again.
                        if (iChkLstAssignId > 0)
                        {
                            sParam = new List<string>();
                            sParam.Add(iChkLstAssignId.ToString());
                            sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.MODIFY_ASSIGN_RECORD, sParam));
                        }
                        else
                        {
                            // A new header gets the next CHECKLIST_ASSIGN_ID and IS_ACTIVE 1. It
                            // is marked Direct, copies RECURRING_TYPE from the candidate row, and
                            // is stamped with the current time to the second.
                            int iVal = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ASSIGN_ID, 1);

                            oParam = new DataSet();
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), DBManager.DataTypes.INT, iVal.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.CHECKLIST_ID.ToString(), DBManager.DataTypes.INT, iCheckListId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.IS_ACTIVE.ToString(), DBManager.DataTypes.INT, "1", DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.ASSIGN_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.AssignType.Direct).ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.OBJECT_ID.ToString(), DBManager.DataTypes.INT, oChkLstAutoAssgn.OBJECT_ID.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, oChkLstAutoAssgn.OBJECT_TYPE.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.RECURRING_TYPE.ToString(), DBManager.DataTypes.INT, oChkLst.Tables[0].Rows[i]["RECURRING_TYPE"].ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParam, CSQLManager.GetValue(Checklist.checklistAssign.ASSIGNED_ON), DBManager.DataTypes.DATETIMESTAMP, oTool.GetDate(TimeAccuracy.SECOND, true), DBManager.DBOperators.Equals);
                            sSQLList.Add(CSQLManager.GetSQL(Checklist.checklistAssign.CHECKLIST_ASSIGNMENT_HDR.ToString(), oParam));
                        }

                        // For a task, its sub-tasks are found with DMS_MAIN_FIND_SUB_TASK. Each
                        // row's OBJECT_ID receives an IDOC assignment inherited from that row's
                        // TASK_ID.
                        if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.TASK)
                        {
                            sParam = new List<string>();
                            sParam.Add(iObjectId.ToString());
                            sParam.Add(CSQLManager.ActiveState.InActive.GetHashCode().ToString());
                            sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMSMAIN, (int)CEnumerator.DMSMain.DMSMainSQLs.DMS_MAIN_FIND_SUB_TASK);
                            owqlList = new List<Wrench_DataContract.Utilities.SQL>();
                            oSubTsk = new DataSet();
                            owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                            oSubTsk = oDBMgr.GetData(owqlList, true);
                            if (oSubTsk != null && oSubTsk.Tables.Count > 0 && oSubTsk.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < oSubTsk.Tables[0].Rows.Count; j++)
                                {
                                    int.TryParse(oSubTsk.Tables[0].Rows[j]["TASK_ID"].ToString(), out iTaskId);
                                    int.TryParse(oSubTsk.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out iChkObjId);

                                    oParm = new DataSet();
                                    // The inherited header is looked up by checklist, the
                                    // document's object id and the IDOC type. The inherited task
                                    // id is not part of this lookup.
                                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.CHECKLIST_ID.ToString(), DBManager.DataTypes.INT, iCheckListId.ToString(), DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_ID.ToString(), DBManager.DataTypes.INT, iChkObjId.ToString(), DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.HeaderObjTypes.IDOC).ToString(), DBManager.DBOperators.Equals);

                                    iChkLstAssignId = -1;
                                    if (oDBMgr.GetRowCount("CHECKLIST_ASSIGNMENT_HDR", Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), oParm) > 0 && oDBMgr.GetFieldValue("CHECKLIST_ASSIGNMENT_HDR", Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), ref iChkLstAssignId, oParm) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Messages.ERR_GET_CHKLST_ASSGN_HEADER, null), "", -1, -1, "", (int)CEnumerator.MessageResource.DATABASE, null, CEnumerator.MessageType.Error, null);
                                        return eReturnCode;
                                    }

                                    // An existing document header is updated through
                                    // TASK_MOD_CHK_LST_ID, given the header id and the sub-task
                                    // id.
                                    if (iChkLstAssignId > 0)
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(iChkLstAssignId.ToString());
                                        sParam.Add(iTaskId.ToString());
                                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.CHECKLIST_AUTO_ASSGN_LIB_TASK_MOD_CHK_LST_ID, sParam));
                                    }
                                    else
                                    {

                                        // A new inherited header is built like a direct one, but
                                        // is marked Inherited and records the sub-task id and TASK
                                        // type as its inherited object.
                                        int iVal = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ASSIGN_ID, 1);

                                        oParam = new DataSet();
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), DBManager.DataTypes.INT, iVal.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.CHECKLIST_ID.ToString(), DBManager.DataTypes.INT, iCheckListId.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.IS_ACTIVE.ToString(), DBManager.DataTypes.INT, "1", DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.ASSIGN_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.AssignType.Inherited).ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.OBJECT_ID.ToString(), DBManager.DataTypes.INT, iChkObjId.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.HeaderObjTypes.IDOC).ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.RECURRING_TYPE.ToString(), DBManager.DataTypes.INT, oChkLst.Tables[0].Rows[i]["RECURRING_TYPE"].ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, CSQLManager.GetValue(Checklist.checklistAssign.ASSIGNED_ON), DBManager.DataTypes.DATETIMESTAMP, oTool.GetDate(TimeAccuracy.SECOND, true), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.INHERITED_OBJECT_ID.ToString(), DBManager.DataTypes.INT, iTaskId.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParam, Checklist.checklistAssign.INHERITED_OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.HeaderObjTypes.TASK).ToString(), DBManager.DBOperators.Equals);

                                        sSQLList.Add(CSQLManager.GetSQL(Checklist.checklistAssign.CHECKLIST_ASSIGNMENT_HDR.ToString(), oParam));
                                    }
                                }
                            }


                        }

                        // The matched checklist is removed from the cleanup set, so its current
                        // assignments are not retired afterwards.
                        if (oChkLstAssgn != null && oChkLstAssgn.Tables.Count > 0 && oChkLstAssgn.Tables[0].Rows.Count > 0)
                        {

                            DataRow[] deletedrow = null;

                            deletedrow = oChkLstAssgn.Tables[0].Select("CHECKLIST_ID = " + iCheckListId);

                            if (deletedrow != null && deletedrow.Length > 0)
                            {
                                for (int j = 0; j < deletedrow.Length; j++)
                                {
                                    oChkLstAssgn.Tables[0].Rows.Remove(deletedrow[j]);
                                }
                            }
                        }

                        // Each matched checklist's batch runs on its own. A failure returns
                        // Failure, and batches that already ran for earlier checklists remain
                        // applied.
                        if (oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Failure)
                        {
                            return eReturnCode;
                        }
                    }
                }

                //Clean Up Old Assginment 
                for (int k = 0; k < oChkLstAssgn.Tables[0].Rows.Count; k++)
                {
                    // Every assignment left in the set is retired in its own batch. For example,
                    // with three leftover rows, ExecuteSQL is called three times.
                    sSQLList = new List<string>();
                    int.TryParse(oChkLstAssgn.Tables[0].Rows[k]["CHECKLIST_ASSIGN_ID"].ToString(), out iChkLstAssignId);


                    sParam = new List<string>();
                    sParam.Add(iChkLstAssignId.ToString());
                    // The C-type and D-type track rows of the assignment are deleted before its
                    // header is marked deleted.
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.DELETE_CHECKLIST_C_TYPE_TRACK, sParam));

                    sParam = new List<string>();
                    sParam.Add(iChkLstAssignId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.DELETE_CHECKLIST_D_TYPE_TRACK, sParam));

                    oParm = new DataSet();
                    // The SET clause makes IS_ACTIVE 0 and passes null for the inherited object
                    // fields and ASSIGNED_ON. It is built with the client's time zone.
                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.IS_ACTIVE.ToString(), DBManager.DataTypes.INT, "0", DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.INHERITED_OBJECT_ID.ToString(), DBManager.DataTypes.INT, null, DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.INHERITED_OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, null, DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oParm, CSQLManager.GetValue(Checklist.checklistAssign.ASSIGNED_ON), DBManager.DataTypes.DATETIMESTAMP, null, DBManager.DBOperators.Equals);
                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oParm);

                    sParam = new List<string>();
                    sParam.Add(sSetStatement);
                    sParam.Add(iChkLstAssignId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.MARK_CHECKLIST_AS_DELETE, sParam));


                    // Retiring a task's assignment also retires the inherited assignments on its
                    // sub-task documents. The retired row's OBJECT_ID is used as the task id.
                    if (iObjectType == (int)CEnumerator.Checklist.HeaderObjTypes.TASK)
                    {
                        sParam = new List<string>();
                        sParam.Add(oChkLstAssgn.Tables[0].Rows[k]["OBJECT_ID"].ToString());
                        sParam.Add(CSQLManager.ActiveState.InActive.GetHashCode().ToString());
                        sSQLBankSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMSMAIN, (int)CEnumerator.DMSMain.DMSMainSQLs.DMS_MAIN_FIND_SUB_TASK);
                        owqlList = new List<Wrench_DataContract.Utilities.SQL>();
                        oSubTsk = new DataSet();
                        owqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sSQLBankSQL, Parameter = sParam });

                        oSubTsk = oDBMgr.GetData(owqlList, true);
                        if (oSubTsk != null && oSubTsk.Tables.Count > 0 && oSubTsk.Tables[0].Rows.Count > 0)
                        {
                            for (int j = 0; j < oSubTsk.Tables[0].Rows.Count; j++)
                            {
                                int.TryParse(oSubTsk.Tables[0].Rows[j]["TASK_ID"].ToString(), out iTaskId);
                                int.TryParse(oSubTsk.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out iChkObjId);

                                oParm = new DataSet();
                                // The inherited header is matched by checklist id, document object
                                // id, IDOC type and inherited task id. Here, unlike the assignment
                                // loop, there is no row-count check before GetFieldValue.
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.CHECKLIST_ID.ToString(), DBManager.DataTypes.INT, oChkLstAssgn.Tables[0].Rows[k]["CHECKLIST_ID"].ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_ID.ToString(), DBManager.DataTypes.INT, iChkObjId.ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, ((int)CEnumerator.Checklist.HeaderObjTypes.IDOC).ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.INHERITED_OBJECT_ID.ToString(), DBManager.DataTypes.INT, iTaskId.ToString(), DBManager.DBOperators.Equals);

                                if (oDBMgr.GetFieldValue("CHECKLIST_ASSIGNMENT_HDR", Checklist.checklistAssign.CHECKLIST_ASSIGN_ID.ToString(), ref iChkLstAssignId, oParm) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Messages.ERR_GET_CHKLST_ASSGN_HEADER, null), "", -1, -1, "", (int)CEnumerator.MessageResource.DATABASE, null, CEnumerator.MessageType.Error, null);
                                    return eReturnCode;
                                }

                                // Track deletes are queued only when the lookup produced a
                                // positive id. The deactivation statement below is queued in
                                // either case, using the current value of iChkLstAssignId.
                                if (iChkLstAssignId > 0)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(iChkLstAssignId.ToString());
                                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.DELETE_CHECKLIST_C_TYPE_TRACK, sParam));
                                    sParam = new List<string>();
                                    sParam.Add(iChkLstAssignId.ToString());
                                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.DELETE_CHECKLIST_D_TYPE_TRACK, sParam));
                                }

                                oParm = new DataSet();
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.IS_ACTIVE.ToString(), DBManager.DataTypes.INT, "0", DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.INHERITED_OBJECT_ID.ToString(), DBManager.DataTypes.INT, null, DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, Checklist.checklistAssign.INHERITED_OBJECT_TYPE.ToString(), DBManager.DataTypes.INT, null, DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParm, CSQLManager.GetValue(Checklist.checklistAssign.ASSIGNED_ON), DBManager.DataTypes.DATETIMESTAMP, null, DBManager.DBOperators.Equals);
                                sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oParm);

                                sParam = new List<string>();
                                sParam.Add(sSetStatement);
                                sParam.Add(iChkLstAssignId.ToString());
                                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.ChecklistAutoAssignmentSQLs.MARK_CHECKLIST_AS_DELETE, sParam));
                            }
                        }

                    }

                    // A failed batch stops the cleanup with Failure, leaving later leftover rows
                    // untouched.
                    if (oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                }

                // Success is set only after every match batch and cleanup batch has run.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception is reported as ERR_CHKLST_ASGN_AUTO and Failure is returned.
                // Batches already run by ExecuteSQL are not undone by this method.
                sExc = new List<string>();
                sExc.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Messages.ERR_CHKLST_ASGN_AUTO, sExc), "", -1, -1, "", (int)CEnumerator.MessageResource.DATABASE, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // The closing EnterExit diagnosis pairs with the opening one and runs on every
                // exit path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterExit);
                oDiagnostics = null;
                oDBMgr = null;
                oParm = null;
                sSQLBankSQL = string.Empty;
                sExc = null;
                sParam = null;
                owqlList = null;
                sSQLList = null;
            }

            return eReturnCode;
        }

    }
}
