/*
 * Opens a workflow run for one object from a caller-supplied DataSet, writes the run, its stage
 * status, resource lists and routing history, and then fires the follow-up actions. ProcessAssign
 * reads INPUT_MAIN (one row describing the object, team and comments) and INPUT_RESOURCES (one row
 * per assigned user). It picks the target stage, either from the input for a NoFlow team or from
 * the team's StandardTask stage. Nearly every insert is queued in one SQL list and executed in a
 * single ExecuteSQL call. Guided-run steps, scheduled reassignments and checklist triggering come
 * after that call and depend on the rows it wrote. The new run and routing ids are written back
 * into the caller's DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using PelvaNix;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using DataTable = System.Data.DataTable;
using FieldType = Wrench_Shared.CEnumerator.BizLogic.FieldType;
using Wrench_DataContract.ShortMessage;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Returns Success only after the batch, the guided and delegation steps and the write-back
        /// have all completed. Early exits and caught exceptions return Failure, and every failure
        /// path adds a message to moBaton.Messages except the bare early returns. The method also
        /// changes oDsInput: it adds columns and stamps run and routing ids onto its rows.
        /// </summary>
        private CEnumerator.ReturnCode ProcessAssign(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            CTools oCTools = new CTools(ref moBaton);
            // Starts as Failure so that each bare "return ReturnCode" on a failed lookup reports
            // failure. It is only set to Success near the end.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CEnumerator.Workflow.WorkflowType iWorkflowType = CEnumerator.Workflow.WorkflowType.NoFlow;
            // oDsLockedBeforeAssignment is only filled in the non-NoFlow branch. In the NoFlow
            // case it stays null, so no resource row is ever flagged as manually added.
            DataSet oDsLockedBeforeAssignment = null, oDSTemp = null, oDSTemp1 = null, oDSTemp2 = null;
            DataTable oDtTeamStageProp= null;
            DataRow[] oDrInputOther = null,oDrInputUser = null;
            List<string> lstStr = null;
            List<int> lstCreatedRobos = null;
            List<string> lstSQL = null,lstParams=null;
            DataSet oDSPostProcess = null;
            string strSql = string.Empty;
            int iObjectId = 0;                            //Object_Id
            int iObjectType = -1;                         //Object_type 
            int iRunId = 0;                               //Run Id
            // The -1 starting values mark ids and settings not yet resolved. Each path below
            // either fills them or returns before they are used.
            int iTeamId = -1, iWFTeamStageId = -1,iApprovalOfStage=-1;  //Team_id,Stage_Id
            int iStageType = -1,iUserAccess = -1;       //Stage type , User access
            int iRoutingId=0;                //Routing Id
            bool bHold = false;
            // Seeded with the current system date. Inside the routing loop, each DateTime.TryParse
            // overwrites it, including with DateTime.MinValue when parsing fails.
            DateTime dtPlan = Convert.ToDateTime(oCTools.GetDate(CEnumerator.TimeAccuracy.Hour, false, CEnumerator.Utilities.CustomDateFormat.SystemDateFormat));
            List<ShortMessage> lstShortMessages = new List<ShortMessage>();
            int iRevNo = -1,iUserRevNo=-1, iVersion =-1 ;
            CUtility oCUtility = new CUtility(ref moBaton);
            
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validates the three ids needed by everything below. A missing INPUT_MAIN table
                // or an empty row set throws instead of failing here, and the catch block turns
                // that into a logged Failure.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), out iTeamId) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId))
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 2, null, 1), string.Empty, -1, -1, string.Empty, 1);
                    return CEnumerator.ReturnCode.Failure;
                }

                // Both ids are reserved before any row is built, because WF_RUN, the stage status,
                // the resource lists and the routing history all reference them.
                iRunId = GetNextId(CEnumerator.Workflow.Identifiers.WorkflowRun);
                iRoutingId = GetNextId(CEnumerator.Workflow.Identifiers.WorkflowRunRouting);
                // The workflow type decides where the stage and its settings come from, and later
                // whether guided-only steps (percentage and robots) run.
                iWorkflowType = GetWorkflowType(iTeamId);

                oCDBManager = new CDBManager(ref moBaton);
                // A NoFlow team has no configured stage lookup. The stage, approval mode and
                // access all come from the input or fixed values.
                if (iWorkflowType == CEnumerator.Workflow.WorkflowType.NoFlow)
                {
                    // Takes STAGE_ID from the first resource row. Convert.ToInt32 throws on a
                    // non-numeric value, and that lands in the catch block.
                    if (oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                        iWFTeamStageId = Convert.ToInt32(oDsInput.Tables["INPUT_RESOURCES"].Rows[0]["STAGE_ID"].ToString());
                    else
                        iWFTeamStageId = 1;   // reassign case;
                    // APPROVAL_OF_STAGE must parse here. Otherwise the method returns the
                    // still-Failure code without adding a message.
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_OF_STAGE"].ToString(), out iApprovalOfStage))
                        return ReturnCode;
                    // NoFlow runs always use access 0 and the Approval stage type, whatever the
                    // team defines.
                    iUserAccess = 0;
                    iStageType = CEnumerator.Workflow.StageType.Approval.GetHashCode();
                }
                else
                {
                    // Looks up the team's stage whose STAGE_TYPE is StandardTask. That stage
                    // replaces any STAGE_ID the caller sent and drives the resource filter below.
                    oDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDSTemp, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString((int)CEnumerator.Workflow.StageType.StandardTask), CEnumerator.DBManager.DBOperators.Equals);
                    if (oCDBManager.GetFieldValue<int>("WF_TEAM_STAGE_DET", "STAGE_ID", ref iWFTeamStageId, oDSTemp) != CEnumerator.ReturnCode.Success)
                        return ReturnCode;
                    if (GetTeamStageProperties(iTeamId, iWFTeamStageId, ref oDtTeamStageProp) != CEnumerator.ReturnCode.Success)
                        return ReturnCode;
                    // The stage must define numeric USR_ACCESS, STAGE_TYPE and APPROVAL_OF_STAGE
                    // in its first property row. Any non-numeric value stops the assignment with
                    // message 135.
                    if (!int.TryParse(oDtTeamStageProp.Rows[0]["USR_ACCESS"].ToString(),out iUserAccess) || !int.TryParse(oDtTeamStageProp.Rows[0]["STAGE_TYPE"].ToString(),out iStageType) || !int.TryParse(oDtTeamStageProp.Rows[0]["APPROVAL_OF_STAGE"].ToString(),out iApprovalOfStage))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 135, null, 1), string.Empty, -1, -1, string.Empty, 1);
                        return  ReturnCode;
                    }
                    // Loads the resources the team already has for this object before the new ones
                    // are written. The resource loop compares against this snapshot to decide
                    // which users were added manually.
                    if (GetWFResources(iObjectId, iObjectType, iTeamId, ref oDsLockedBeforeAssignment, false) != CEnumerator.ReturnCode.Success)
                        return ReturnCode;
                }

                // Collects every statement that is executed together in the single ExecuteSQL call
                // after the routing loop.
                lstSQL = new List<string>();
                // For documents, the first queued statement links the document to this team. It is
                // built from a SET clause on DOC_WF_TEAM_ID plus the object id.
                if (iObjectType == CEnumerator.Workflow.ObjectType.Document.GetHashCode())
                {
                    strSql=string.Empty;
                    oDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDSTemp, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSTemp);
                    lstParams = new List<string>();
                    lstParams.Add(strSql);
                    lstParams.Add(iObjectId.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, lstParams));
                }

                // Picks the resource rows for the chosen stage only, sorted by RESOURCE_TYPE
                // descending. Its length fixes the routing sub-ids. For example, three rows give
                // history sub-ids 1, 2 and 3, and a WF_RUN ROUTING_SUB_ID of 4.
                oDrInputOther = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + iWFTeamStageId.ToString(), "RESOURCE_TYPE DESC");
                oDSTemp = new DataSet();
                CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // OBJECT_TYPE is stored as a text code derived from the numeric object type, while
                // the other ids are stored as integers.
                CSQLManager.MakeParm(ref oDSTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, CSQLManager.GetObjectTypeCode((CEnumerator.Objects)iObjectType, CEnumerator.Modules.BizLogic), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "STATUS", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.StatusRun.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)iWorkflowType), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                // Set to one past the number of routing rows written below, matching the 1-based
                // sub-ids assigned in the history loop.
                CSQLManager.MakeParm(ref oDSTemp, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(oDrInputOther.Length + 1), CEnumerator.DBManager.DBOperators.Equals);
                // A fresh CTools replaces the one created at declaration. The GetDate calls from
                // here on go through this instance.
                oCTools = new CTools(ref moBaton);
                CSQLManager.MakeParm(ref oDSTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Hour, false, CEnumerator.Utilities.CustomDateFormat.SystemDateFormat), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "SERVER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                lstSQL.Add(CSQLManager.GetSQL("WF_RUN", oDSTemp));

                oDSPostProcess = new DataSet();
                // The revision values are reset to -1 so that object types other than Task and
                // Document store -1 for INT_REV_NO and omit the other two columns.
                iRevNo = -1;
                iUserRevNo = -1;
                iVersion = -1;
                if (iObjectType == CEnumerator.Workflow.ObjectType.Task.GetHashCode())//Task
                {
                    oDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDSTemp, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // For a task only TASK_REVNO is read. A failed read aborts the assignment
                    // before anything is written.
                    if (oCDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iRevNo, oDSTemp) != CEnumerator.ReturnCode.Success)
                        return ReturnCode;
                }
                else if (iObjectType == CEnumerator.Workflow.ObjectType.Document.GetHashCode())//Document
                {
                    lstParams=new List<string>();
                    lstParams.Add(iObjectId.ToString());
                    // Reuses document query 13 but narrows it to the three revision columns. Each
                    // int.TryParse that fails sets its value to 0 rather than leaving -1, so a
                    // non-numeric column is still written as 0 below.
                    strSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 13, lstParams), "INT_REV_NO,INT_USER_REV_NO,VERSION_NO");
                    oDSPostProcess = oCDBManager.GetData(strSql, false);
                    // With no document row, all three values stay -1. INT_REV_NO is then written
                    // as -1, and the user revision and version are left out.
                    if (oDSPostProcess.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDSPostProcess.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                        int.TryParse(oDSPostProcess.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                        int.TryParse(oDSPostProcess.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersion);
                    }
                }
                oDSTemp = new DataSet();
                // The stage status row ties the routing id and run id to the chosen stage. It
                // starts as ongoing, not held, not external, and counted as an entry.
                CSQLManager.MakeParm(ref oDSTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iWFTeamStageId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString((int)CEnumerator.Workflow.StatusRouting.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "IS_HELD", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "ACTIVATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Hour, false, CEnumerator.Utilities.CustomDateFormat.SystemDateFormat), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(1), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(iApprovalOfStage), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(iStageType), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "IS_EXTERNAL", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDSTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(iRevNo), CEnumerator.DBManager.DBOperators.Equals);
                // Only non-negative user revision and version numbers are written, so -1 means
                // "column not supplied" rather than a stored value.
                if(iUserRevNo >= 0)
                    CSQLManager.MakeParm(ref oDSTemp, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (iVersion >= 0)
                    CSQLManager.MakeParm(ref oDSTemp, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, iVersion.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                lstSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_STATUS", oDSTemp));

                //--Insert Resource List
                for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                {
                    oDrInputUser = null;
                    // int.Parse throws on a missing or non-numeric RESOURCE_TYPE, which aborts the
                    // whole assignment through the catch block.
                    if (int.Parse(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.CCType.Standard)
                    {
                        oDSTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, (oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["STAGE_ID"]).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, Convert.ToString(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"]), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["SEQUENCE"]), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.SendMail.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                        // Only standard resources carry SEQUENCE, LOCK_SEQUENCE, SEND_MAIL and
                        // PLAN_DATE. The CC branch writes just run, stage and login.
                        CSQLManager.MakeParm(ref oDSTemp, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOCK_SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DateTime, Convert.ToString(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["PLAN_DATE"]), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDsLockedBeforeAssignment != null)
                        {
                            // Single quotes in the login are doubled so the DataTable filter
                            // expression stays valid. The match requires the same login, stage and
                            // Standard type in the pre-assignment snapshot.
                            oDrInputUser = oDsLockedBeforeAssignment.Tables[0].Select("LOGIN_NAME='" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND STAGE_ID='" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["STAGE_ID"].ToString() + "'" + " AND RESOURCE_TYPE=" + CEnumerator.Workflow.CCType.Standard.GetHashCode());
                        }
                        // The flag is set only when the snapshot exists and has no matching row,
                        // meaning the user was not among the existing resources. When the snapshot
                        // is null, as in the NoFlow case, the column is not set.
                        if ((oDrInputUser != null) && (oDrInputUser.Length == 0))
                        {
                            CSQLManager.MakeParm(ref oDSTemp, "MANUALLY_ADDED", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.AddedTypeAuto.Added), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        lstSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", oDSTemp));
                    }
                    else
                    {
                        oDSTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, (oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["STAGE_ID"]).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, Convert.ToString(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"]), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDsLockedBeforeAssignment != null)
                        {
                            // Same snapshot check as for standard rows, but it matches on the CC
                            // resource type.
                            oDrInputUser = oDsLockedBeforeAssignment.Tables[0].Select("LOGIN_NAME='" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND STAGE_ID='" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["STAGE_ID"].ToString() + "'" + " AND RESOURCE_TYPE=" + CEnumerator.Workflow.CCType.CC.GetHashCode());
                        }
                        if ((oDrInputUser != null) && (oDrInputUser.Length == 0))
                        {
                            CSQLManager.MakeParm(ref oDSTemp, "MANUALLY_ADDED", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.AddedTypeAuto.Added), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        lstSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST", oDSTemp));
                    }
                }

                // These three columns are added when missing so the routing loop can stamp each
                // resource row with the ids it was routed under. The caller can read those ids
                // after the method returns.
                if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID"))
                {
                    DataColumn oDc = new DataColumn("ROUTING_SUB_ID", System.Type.GetType("System.Int32"));
                    oDc.AllowDBNull = true;
                    oDsInput.Tables["INPUT_RESOURCES"].Columns.Add(oDc);
                }
                if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID"))
                {
                    DataColumn oDc = new DataColumn("ROUTING_ID", System.Type.GetType("System.Int32"));
                    oDc.AllowDBNull = true;
                    oDsInput.Tables["INPUT_RESOURCES"].Columns.Add(oDc);
                }
                if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("RUN_ID"))
                {
                    DataColumn oDc = new DataColumn("RUN_ID", System.Type.GetType("System.Int32"));
                    oDc.AllowDBNull = true;
                    oDsInput.Tables["INPUT_RESOURCES"].Columns.Add(oDc);
                }

                //// -- Insert in route history table
                for (int i = 0; i < oDrInputOther.Length; i++)
                {
                    // The routing comment is shared by all rows. It is resolved to a message
                    // content id once, and the id is cached back into INPUT_MAIN so later
                    // iterations take the reuse branch.
                    string sRoutingComments = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString();
                    int iMessageContentId = -1;
                    // An empty comment leaves the id at -1, and the history row then carries no
                    // ROUTING_COMMENTS_ID.
                    if (!string.IsNullOrEmpty(sRoutingComments))
                    {
                        // A positive ROUTING_COMMENTS_ID already on the input is used as-is. A
                        // non-numeric, non-empty value makes int.Parse throw into the catch block.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID") && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                        {
                            iMessageContentId = int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                        }
                        else
                        {

                            oDSTemp = new DataSet();


                            lstParams = new List<string>();
                            // Query 175 receives the comment length and the quote-escaped text, so
                            // an identical comment already stored is looked up and reused instead
                            // of being inserted again.
                            lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                            lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Replace("'", "''"));
                            oDSTemp = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 175, lstParams), false);
                            if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSTemp.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out iMessageContentId);
                            }
                            else
                            {
                                // When no stored comment matches, a new message content id is
                                // reserved. The row is stored with the run id as its object, so it
                                // belongs to this run.
                                int iId_Message_Content_Id = GetNextId(CEnumerator.Workflow.Identifiers.MessageContent);
                                oDSTemp = new DataSet();


                                CSQLManager.MakeParm(ref oDSTemp, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.Integer, iId_Message_Content_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDSTemp, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDSTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDSTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Workflow.MessageObject.MessageContent).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // This insert runs immediately, outside the batched list, so the
                                // message content exists before the batch executes. A failed
                                // insert stops the assignment with message 26.
                                if (oCDBManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDSTemp)) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 26, null, 1), string.Empty, -1, -1, string.Empty, 1);
                                    return CEnumerator.ReturnCode.Failure;
                                }
                                iMessageContentId = iId_Message_Content_Id;
                                // in-app notification triggered

                                oCUtility.ScheduledProcessRequest(iId_Message_Content_Id, CEnumerator.Objects.MessageContent, (int)CEnumerator.Schedule.AlertMessageContents, (int)CEnumerator.RemarksRequired.NotRequired);

                            }
                            // Caching the id on INPUT_MAIN means the second and later routing rows
                            // skip both the lookup and the insert. AcceptChanges marks the edit as
                            // committed in the DataSet.
                            if (iMessageContentId > 0)
                            {
                                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"] = iMessageContentId;
                                oDsInput.AcceptChanges();
                            }
                        }

                    }
                    oDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDSTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The sub-id is the loop position plus one. With two resources, the rows get
                    // sub-ids 1 and 2 under the same routing id.
                    CSQLManager.MakeParm(ref oDSTemp, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, (i + 1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "SENT_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "SENT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Hour, false, CEnumerator.Utilities.CustomDateFormat.SystemDateFormat), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iWFTeamStageId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "SENT_TO", CEnumerator.DBManager.DataTypes.Text, Convert.ToString(oDrInputOther[i]["LOGIN_NAME"]), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "STATUS", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.StatusRouting.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                    if (iMessageContentId != -1)
                    {
                        CSQLManager.MakeParm(ref oDSTemp, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Integer, iMessageContentId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    CSQLManager.MakeParm(ref oDSTemp, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(iUserAccess), CEnumerator.DBManager.DBOperators.Equals);
                    // Standard resources take the next-stage request text as a guided,
                    // non-progress route. CC resources take the CC request text as a NoFlow route
                    // with progress on. Any other type gets neither set of columns.
                    if (int.Parse(Convert.ToString(oDrInputOther[i]["RESOURCE_TYPE"])) == (int)CEnumerator.Workflow.CCType.Standard)
                    {
                        CSQLManager.MakeParm(ref oDSTemp, "REQUEST", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_FOR_NEXT_STAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.WorkflowType.Guided), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.Progress.OFF), CEnumerator.DBManager.DBOperators.Equals);
                        // For first-come approval with a single standard resource, the sequence is
                        // forced to 1. Otherwise each row keeps the sequence it was given.
                        if (iApprovalOfStage == CEnumerator.Workflow.StageApproval.FirstCome.GetHashCode())
                        {
                            // Counts the standard rows among this stage's resources.
                            // CopyToDataTable is safe here only because the loop body runs when
                            // the array is non-empty. For example, one standard and two CC rows
                            // give cnt 1, so that user's sequence becomes 1.
                            int cnt = oDrInputOther.CopyToDataTable().Select("RESOURCE_TYPE=" + CEnumerator.Workflow.CCType.Standard.GetHashCode().ToString()).Length; ;
                            if (cnt == 1)
                                CSQLManager.MakeParm(ref oDSTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, (1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            else
                                CSQLManager.MakeParm(ref oDSTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(oDrInputOther[i]["SEQUENCE"]), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDSTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(oDrInputOther[i]["SEQUENCE"]), CEnumerator.DBManager.DBOperators.Equals);
                        }
                    }
                    else if (int.Parse(Convert.ToString(oDrInputOther[i]["RESOURCE_TYPE"])) == (int)CEnumerator.Workflow.CCType.CC)
                    {
                        CSQLManager.MakeParm(ref oDSTemp, "REQUEST", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_FOR_NEXT_STAGE_CC_USER"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.WorkflowType.NoFlow), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSTemp, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.Progress.ON), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    CSQLManager.MakeParm(ref oDSTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    // PLAN_DATE is written only when the row's value parses as a date. An empty or
                    // invalid value leaves the column out.
                    if (DateTime.TryParse(Convert.ToString(oDrInputOther[i]["PLAN_DATE"]), out dtPlan))
                    {
                        CSQLManager.MakeParm(ref oDSTemp, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DateTime, dtPlan.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    CSQLManager.MakeParm(ref oDSTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Hour, false, CEnumerator.Utilities.CustomDateFormat.SystemDateFormat), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.AlertStatus.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString((int)CEnumerator.Workflow.SendMail.Ongoing), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDrInputOther[i]["RESOURCE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSTemp, "WF_OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer, System.Convert.ToString(CEnumerator.Workflow.Operations.Assign.GetHashCode()), CEnumerator.DBManager.DBOperators.Equals);
                    // EXTERNAL_OPERATION_ID is passed through from the resource row as text, with
                    // no parsing or check.
                    CSQLManager.MakeParm(ref oDSTemp, "EXTERNAL_OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer, oDrInputOther[i]["EXTERNAL_OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    lstSQL.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", oDSTemp));
                    // Finds the input resource row for this stage, login and type and stamps it
                    // with the routing ids. When several rows match, only the first one is
                    // stamped.
                    DataRow[] dr = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + iWFTeamStageId.ToString() + "  AND LOGIN_NAME = '" + oDrInputOther[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE = " + oDrInputOther[i]["RESOURCE_TYPE"].ToString(), "RESOURCE_TYPE DESC");
                    if (dr != null && dr.Length > 0)
                    {
                        // The ids are assigned as strings. The Int32 columns added above convert
                        // them on assignment.
                        dr[0]["ROUTING_ID"] = iRoutingId.ToString();
                        dr[0]["ROUTING_SUB_ID"] = (i + 1).ToString();
                        dr[0]["RUN_ID"] = iRunId.ToString();
                    }
                    

                }
                //No Standard Resources Available
                lstParams = new List<string>();
                // Statements 1032 and 1033 are keyed by the run id, and 1021, 1023 and 1024 by the
                // routing id. All of them are appended after the rows they refer to, so they see
                // those rows when the batch runs in list order.
                lstParams.Add(iRunId.ToString());
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1032, lstParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1033, lstParams));
                lstParams = new List<string>();
                lstParams.Add(iRoutingId.ToString());
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1021, lstParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1023, lstParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1024, lstParams));
                oDSTemp = new DataSet();
                CSQLManager.MakeParm(ref oDSTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The lock row for the run is the last statement in the batch.
                lstSQL.Add(CSQLManager.GetSQL("WF_RUN_LOCK", oDSTemp));

                oCDBManager = new CDBManager(ref moBaton);
                // Executes the whole list in one call: the document link, WF_RUN, stage status,
                // resource lists, routing history, the numbered statements and the run lock.
                if (oCDBManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 26, null, 1), string.Empty, -1, -1, string.Empty, 1);
                    return CEnumerator.ReturnCode.Failure;
                }

                // Guided runs alone get progress recalculation and robot activation, both after
                // the batch has been written.
                if (iWorkflowType == CEnumerator.Workflow.WorkflowType.Guided)  //  ----Guided
                {
                    if (UpdatePercentage(iRunId, iRoutingId, CEnumerator.Workflow.Operations.Assign) != CEnumerator.ReturnCode.Success)
                        return CEnumerator.ReturnCode.Failure;

                    //----------- Call Robos
                    if (RobosAvailable(iRunId, iTeamId, iWFTeamStageId, CEnumerator.Workflow.RobosActivateOn.Assign, ref lstCreatedRobos)) // Check Available Robos
                    {
                        for (int i = 0; i < lstCreatedRobos.Count; i++)
                        {
                            // A robot that fails while setting bHold is tolerated, and the loop
                            // moves on. Since bHold is not reset between robots, once it is set,
                            // later failures are tolerated too.
                            if (ActivateRobos(lstCreatedRobos[i], iRunId, iRoutingId, ref bHold, CEnumerator.Workflow.RobosActivateOn.Assign, oDsInput) != CEnumerator.ReturnCode.Success)
                            {
                                if (!bHold)
                                    return CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }
                }

                // Call Scheduled reassign activation
                if (IsScheduledReassignAvailable(iRunId, -1, -1, -1, ref oDSTemp1, -1))    // Atleast one -ve is required
                {
                    ReturnCode = WFOperations(CEnumerator.Workflow.Operations.RUN_DELEGATION, ref oDSTemp1, lstShortMessages);
                    if (lstShortMessages != null && lstShortMessages.Count > 0)
                    {
                        new CShortMessage(ref moBaton);
                    }
                    // A delegation failure is returned as-is after the assignment rows are already
                    // in place.
                    if (ReturnCode != CEnumerator.ReturnCode.Success)
                        return ReturnCode;
                }                      
                // Success is set before the write-back and checklist steps, so only an exception
                // raised there can still add a failure message.
                ReturnCode = CEnumerator.ReturnCode.Success;

                // Adds ROUTING_ID and RUN_ID to INPUT_MAIN when missing and fills them, so the
                // caller can see the ids of the run just created.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_ID", typeof(int));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"] = iRoutingId;
                oDsInput.AcceptChanges();
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("RUN_ID", typeof(int));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"] = iRunId;
                oDsInput.AcceptChanges();

               var oCChecklist = new CChecklist(ref moBaton);
                // The checklist header identifies the object by id and numeric type only. It is
                // built after the run exists so checklist logic can see the new assignment.
                var checklistTransactionHeader = new Wrench_DataContract.Checklist.ChecklistTransactionHeader()
                {
                    OBJECT_ID = iObjectId,
                    OBJECT_TYPE = iObjectType
                };
                oCChecklist.TriggerChecklist(checklistTransactionHeader);
               
            }


            catch (Exception errorMessage)
            {
                // Any exception, including a missing table, an empty row set or a failed parse, is
                // reported through message 1 with its text. The method then returns the ReturnCode
                // it had reached.
                lstStr = new List<string>();
                lstStr.Add(errorMessage.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lstStr, 1), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // Logs leaving the method on every path, including the early returns inside the
                // try block.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                lstStr = null;
                oCTools = null;
                oDSTemp = null;
                lstSQL = null;
                lstCreatedRobos = null;
                oCDBManager = null;
                oCDiagnostics = null;
                oDtTeamStageProp = null;
                oDrInputOther = null;
                oDSTemp2 = null;
                lstParams = null;
                lstShortMessages = null;
            }

            // Reached after the try block completes or after an exception, and carries Success,
            // Failure or the delegation result.
            return ReturnCode;
        }
    }
}
