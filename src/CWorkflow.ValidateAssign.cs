/*
 * Checks whether a workflow run may be started on an object, using the request in oDsInput: its
 * main table gives the object, its type and the chosen workflow team, and its resources table
 * gives stage assignees and plan dates. ValidateAssign first branches on the object type to find
 * the object's status, the caller's security level, and for documents and tasks a default workflow
 * team and an order id. It then runs a fixed chain of checks against the database and the input,
 * adding an error message to moBaton.Messages for each one that fails. Some checks return Failed
 * at once, while others only clear ValidateError and let later checks add their messages too.
 * Every exit path logs the method's start and end through CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Returns Succeeded when every check passes, otherwise Failed, with the reasons left as
        /// error messages on moBaton. It expects the INPUT_MAIN table to have at least one row, and
        /// it reads only row 0. It also reads the INPUT_RESOURCES table and, when robos are
        /// attached to the stage, the INPUT_ROBOS table.
        /// </summary>
        private ReturnCode ValidateAssign(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CChangeManagement oCRChange;
            CWorkBreakdownStructure oCWBS;
            CDBManager oDB;
            CSecurity oCSecurity;
            CTools oTools = new CTools(ref moBaton);
            // Starts as Failed and is set to Succeeded only near the end, so an early return or an
            // exception leaves it Failed.
            ReturnCode RetVal = ReturnCode.Failed;

            Objects iLogType = Objects.Undefined;
            SecurityAccess SecurityLevel = SecurityAccess.NoAccess;
            ReturnCode ret;
            DataTable oDT;
            DataRow[] oDR;
            List<string> oParms = null;
            List<int> oRobosList = null;
            // feature_id is the id of the stage the run starts at. It stays -1 until the robotic
            // or manual branch picks it, and it becomes 1 when the input names no resources.
            int feature_id = -1, object_id = 0, wf_id = 0, iStgID = -1;
            // iWF_Process_Type holds a Workflow.StageApprovalType as an int. The robotic branch
            // may fill it from a stage property; otherwise it comes from the input's
            // APPROVAL_OF_STAGE.
            int wfid_current, iSkipWFDocUsage, object_type = -1, iByPassFirstStageOnStart = -1, iWF_Process_Type = -1, iWFMandatoryForLinkedDoc = 0;
            int iAllowStartWFWithoutScheduling = -1;
            int iOrderId = -1, iOrdWFTeamId = -1;
            bool bEditable = false;
            bool bInPlan = false;
            bool bCheck = false;
            // Stays true until a check fails. Checks that do not return at once only clear this
            // flag, which lets several messages build up in a single call.
            bool ValidateError = true;
            bool bLinkedDocSearchDataExists = false;
            string sql = string.Empty, sUserRights = string.Empty;
            List<string> oLSTParms = null;
            DateTime? curdt = new Nullable<DateTime>();
            // Despite its name, this holds the team's ALL_STAGE_RES_MANDATORY flag. A value of 1
            // requires a recipient for every stage of the team.
            int IncludeActiveDocumentsOnly = -1;
            // The default workflow team found for a document or task. It is only looked up when
            // CAN_CHANGE_DEFAULT_WF_TEAM is 0, and it is compared with the requested team later
            // on.
            int iWF_Id = -1;
            int iCAN_CHANGE_DEFAULT_WF_TEAM = -1;
            DataSet ods = null;
            bool bValidateResourcesExists = false;
            // Holds the ORDER_ID of the document or task, read during the type switch. It feeds
            // the project-resource check, which is skipped when the value stays 0.
            int iDP_Level = 0;

            // Local helper that turns a module and message code, plus optional parameters, into an
            // error entry on moBaton.Messages. The entry has type msgerror and code
            // ReturnCode.Failed.
            void AddErrorMessage(Modules module, int iMsgCode, List<string> oMsgParms = null)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(module, iMsgCode, oMsgParms, 1), "", -1, -1, "", 1, null, MessageType.msgerror, null, ReturnCode.Failed, null);
            }

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartMethod);

                if (oDsInput == null)
                {
                    AddErrorMessage(Modules.Workflow, 2);
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                // Both the object id and its type must parse as ints. A missing table or row
                // throws here instead, and the catch block turns that into message 1.
                if (!int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.OBJECT_ID].ToString(), out object_id)
                    || !int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.OBJECT_TYPE].ToString(), out object_type))
                {
                    AddErrorMessage(Modules.Workflow, 2);
                    ValidateError = false;

                    return ReturnCode.Failed;
                }

                // The numeric type from the input is cast straight to Objects. A number with no
                // matching member falls to the default case of the switch, which sets nothing.
                iLogType = (Objects)object_type;

                oCSecurity = new CSecurity(ref moBaton);
                oDB = new CDBManager(ref moBaton);
                // Read once from SYS_CONFIG. A value of 0 makes documents and tasks look up a
                // default team here, and the check further down then rejects any other requested
                // team.
                oDB.GetFieldValue(Wrench_SQLBank.CSQLManager.TableNames.SYS_CONFIG, "CAN_CHANGE_DEFAULT_WF_TEAM", ref iCAN_CHANGE_DEFAULT_WF_TEAM);
                switch (iLogType)
                {
                    case Objects.iDoc:
                        {
                            CDocument oDoc = new CDocument(ref moBaton);
                            // A document passes the status check if it is either Completed or
                            // Editable. These two flags are tested together after the switch.
                            bInPlan = (oDoc.GetStatus(object_id) == Document.Status.Completed);
                            bEditable = (oDoc.GetStatus(object_id) == Document.Status.Editable);
                            // Every case with a security check shares this bypass. When the input
                            // has a SKIP_START_WORKFLOW_SECURITY column whose row-0 value parses
                            // to 1, full access is granted without calling CheckSecurity.
                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.iDoc, object_id, Document.Security.iDocWorkflow, moBaton.msLoginName, false);
                            }

                            if (iCAN_CHANGE_DEFAULT_WF_TEAM == 0)
                            {
                                oParms = new List<string>();
                                oParms.Add(object_id.ToString());
                                // The query keyed by the document id supplies its order id, its
                                // level key (GENO_KEY) and the team stored on its order. If no row
                                // comes back, all three stay at -1.
                                ods = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Common, 1, oParms), "ORDER_ID,GENO_KEY,ORD_WF_TEAM_ID"), true);

                                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(ods.Tables[0].Rows[0]["ORDER_ID"].ToString().Trim(), out iOrderId);
                                    int.TryParse(ods.Tables[0].Rows[0]["GENO_KEY"].ToString().Trim(), out iStgID);
                                    int.TryParse(ods.Tables[0].Rows[0]["ORD_WF_TEAM_ID"].ToString().Trim(), out iOrdWFTeamId);
                                }

                                int count = -1;
                                sql = string.Empty;
                                DataSet oDSDocVersion = new DataSet();

                                oParms = new List<string>();
                                oParms.Add(object_id.ToString());
                                oParms.Add(((int)DocVersionStatus.UnderRevision).ToString());

                                // Counts the document's versions that are UnderRevision. A count
                                // above 0 switches the default team to the level's revision team.
                                sql = CSQLManager.GetSQL(Modules.Workflow, 143, oParms);
                                oDSDocVersion = oDB.GetData(sql, false);

                                if (oDSDocVersion != null && oDSDocVersion.Tables.Count > 0 && oDSDocVersion.Tables[0].Rows.Count > 0)
                                    int.TryParse(oDSDocVersion.Tables[0].Rows[0]["COUNT"].ToString().Trim(), out count);

                                if (count > 0)
                                {
                                    DataSet DSDocLevel = new DataSet();
                                    CSQLManager.MakeParm(ref DSDocLevel, FMFields.GENO_KEY, DBManager.DataTypes.tyNum, iStgID.ToString());
                                    oDB.GetFieldValue<int>(CSQLManager.TableNames.DP_LEVEL_DOC, "WORK_FLOW_TEAM_ID_REVISION", ref iWF_Id, DSDocLevel);
                                }
                                else
                                {
                                    // With no revision in progress, the team stored on the order
                                    // is used first. Only when it is 0 or negative does the code
                                    // fall back to the WORK_FLOW_TEAM_ID of the document's level.
                                    // For example, ORD_WF_TEAM_ID 0 leads to a lookup in
                                    // DP_LEVEL_DOC by iStgID.
                                    iWF_Id = iOrdWFTeamId;
                                    if (iWF_Id <= 0)
                                    {
                                        iWF_Id = -1;

                                        DataSet DSDocLevel = new DataSet();
                                        CSQLManager.MakeParm(ref DSDocLevel, FMFields.GENO_KEY, DBManager.DataTypes.tyNum, iStgID.ToString());
                                        oDB.GetFieldValue<int>(CSQLManager.TableNames.DP_LEVEL_DOC, "WORK_FLOW_TEAM_ID", ref iWF_Id, DSDocLevel);
                                    }

                                }
                            }

                            DataSet DSDoc = new DataSet();
                            CSQLManager.MakeParm(ref DSDoc, FMFields.IDOC_ID, DBManager.DataTypes.tyNum, object_id.ToString());
                            // Reads the document's ORDER_ID into iDP_Level for the
                            // project-resource check. If the read fails, message 2 is added, but
                            // ValidateError is not cleared and the checks carry on.
                            ret = oDB.GetFieldValue<int>(CSQLManager.TableNames.DOC_INFO, "ORDER_ID", ref iDP_Level, DSDoc);
                            if (ret != ReturnCode.Succeeded)
                            {
                                AddErrorMessage(Modules.Workflow, 2);
                            }
                        }
                        break;
                    case Objects.Task:
                        {
                            oCWBS = new CWorkBreakdownStructure(ref moBaton);
                            // A task that is InProgress or NotStarted may start a workflow. A task
                            // that is only Created may start one only when CONFIG_WBS allows it
                            // through ALLOW_START_WF_WITHOUT_SCHEDULING = 1. Any other status
                            // leaves bInPlan false.
                            if (oCWBS.GetStatus_Task(object_id) == Task.Status.InProgress
                                || oCWBS.GetStatus_Task(object_id) == Task.Status.NotStarted)
                            {
                                bInPlan = true;
                            }
                            else
                            {
                                // fine, but only if it can start WF before scheduling
                                if (oCWBS.GetStatus_Task(object_id) == Task.Status.Created)
                                {
                                    oDB = new CDBManager(ref moBaton);
                                    if (oDB.GetFieldValue<int>(CSQLManager.TableNames.CONFIG_WBS, "ALLOW_START_WF_WITHOUT_SCHEDULING", ref iAllowStartWFWithoutScheduling) == ReturnCode.Succeeded
                                        && iAllowStartWFWithoutScheduling == 1)
                                    {
                                        bInPlan = true;
                                    }
                                }
                            }
                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                                 && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.Task, object_id, Task.Security.StartWorkFlow, moBaton.msLoginName, false);
                            }

                            oDB = new CDBManager(ref moBaton);
                            DataSet dsLevel = new DataSet();
                            CSQLManager.MakeParm(ref dsLevel, CSQLManager.StandardFields.TASK_ID, DBManager.DataTypes.tyNum, object_id.ToString());
                            // The task's level key is read from WBS_DETAILS. The two DP_LEVEL_TASK
                            // lookups below are keyed by it, so it must be fetched first.
                            oDB.GetFieldValue<int>("WBS_DETAILS", CSQLManager.StandardFields.GENO_KEY, ref iStgID, dsLevel);

                            if (iCAN_CHANGE_DEFAULT_WF_TEAM == 0)
                            {
                                dsLevel = new DataSet();
                                CSQLManager.MakeParm(ref dsLevel, FMFields.GENO_KEY, DBManager.DataTypes.tyNum, iStgID.ToString());
                                oDB.GetFieldValue<int>(CSQLManager.TableNames.DP_LEVEL_TASK, "WORK_FLOW_TEAM_ID", ref iWF_Id, dsLevel);
                            }

                            dsLevel = null;
                            CSQLManager.MakeParm(ref dsLevel, FMFields.GENO_KEY, DBManager.DataTypes.tyNum, iStgID.ToString());
                            // When the task's level makes workflow mandatory for linked documents,
                            // the code counts WBS_OBJECTS rows that link a document to this task
                            // with the default link type. Any such row sets
                            // bLinkedDocSearchDataExists, and that is rejected later with Common
                            // message 427.
                            oDB.GetFieldValue<int>(CSQLManager.TableNames.DP_LEVEL_TASK, "WF_MANDATORY_FOR_LINKED_DOC", ref iWFMandatoryForLinkedDoc, dsLevel);

                            if (iWFMandatoryForLinkedDoc == 1)
                            {
                                DataSet dst = new DataSet();
                                CSQLManager.MakeParm(ref dst, CSQLManager.StandardFields.TASK_ID, DBManager.DataTypes.tyNum, object_id.ToString());
                                CSQLManager.MakeParm(ref dst, WBSProperties.DBFileds.OBJECT_TYPE, DBManager.DataTypes.tyNum, ((int)CWorkBreakdownStructure.ObjectTypes.iDoc).ToString());
                                CSQLManager.MakeParm(ref dst, WBSProperties.DBFileds.LINK_TYPE, DBManager.DataTypes.tyNum, Wrench_Shared.LinkType.Default.ToString());

                                if (oDB.GetRowCount(CSQLManager.TableNames.WBS_OBJECTS, CSQLManager.StandardFields.TASK_ID, dst) > 0)
                                {
                                    bLinkedDocSearchDataExists = true;
                                }
                            }

                            oParms = new List<string>();
                            oParms.Add(object_id.ToString());
                            // The task's ORDER_ID comes from a GANTT query and goes into
                            // iDP_Level. It stays 0 when no row is returned.
                            sql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.GANTT, 4, oParms), "ORDER_ID");
                            DataSet oDSTaskINFO = new DataSet();
                            oDSTaskINFO = oDB.GetData(sql, false);
                            if (oDSTaskINFO != null && oDSTaskINFO.Tables.Count > 0 && oDSTaskINFO.Tables[0].Rows.Count > 0)
                                int.TryParse(oDSTaskINFO.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iDP_Level);
                        }
                        break;
                    case Objects.Change_MGMT:
                        {
                            oCRChange = new CChangeManagement(ref moBaton);
                            // A change request may start a workflow only while it is New or
                            // InProgress.
                            if (oCRChange.GetStatus_CR(object_id) == ChangeProposal.Status.New
                                || oCRChange.GetStatus_CR(object_id) == ChangeProposal.Status.InProgress)
                            {
                                bInPlan = true;
                            }

                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.Change_MGMT, object_id, ChangeProposal.Security.CRWorkflow, moBaton.msLoginName, false);
                            }

                        }
                        break;
                    case Objects.ChangeNote_MGMT:
                        {
                            oCRChange = new CChangeManagement(ref moBaton);
                            // A change note, by contrast, must already be Completed.
                            bInPlan = (oCRChange.GetStatus_CN(object_id) == ChangeNote.Status.Completed);

                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.ChangeNote_MGMT, object_id, ChangeNote.Security.CNWorkflow, moBaton.msLoginName, false);
                            }
                        }
                        break;
                    case Objects.Management_Meeting:
                        {
                            CMinutesOfMeeting CMOM;
                            CMOM = new CMinutesOfMeeting(ref moBaton);
                            // An action item must be New. Security is not checked for it, and full
                            // access is granted.
                            bInPlan = CMOM.GetStatus_ActionItem(object_id) == ActionItem.Status.New;
                            SecurityLevel = SecurityAccess.FullAccess;
                            break;
                        }
                    case Objects.iPart:
                         {
                            CPart oPart = new CPart(ref moBaton);
                            // A part must be InProgress, and a product structure must be Editable.
                            bInPlan = (oPart.GetStatus(object_id) == Part.Status.InProgress);

                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.iPart, object_id, Part.Security.iPartWorkflow, moBaton.msLoginName, false);
                            }
                        }   
                        break;
                    case Objects.Product:
                        {
                            CProductStructure oProduct = new CProductStructure(ref moBaton);
                            bInPlan = (oProduct.GetStatus(object_id) == ProductStructure.Status.Editable);

                            if (oDsInput.Tables[FMProperties.INPUT_MAIN].Columns.Contains(FMFields.SKIP_START_WORKFLOW_SECURITY)
                                && int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.SKIP_START_WORKFLOW_SECURITY].ToString(), out iSkipWFDocUsage)
                                && iSkipWFDocUsage == 1)
                            {
                                SecurityLevel = SecurityAccess.FullAccess;
                            }
                            else
                            {
                                SecurityLevel = oCSecurity.CheckSecurity(Objects.Product, object_id, ProductStructure.Security.ProductWorkflow, moBaton.msLoginName, false);
                            }
                        }
                        break;

                    case Objects.Params:
                        {
                            // Params objects pass both the status check and the security check
                            // unconditionally.
                            bInPlan = true;
                            SecurityLevel = SecurityAccess.FullAccess;
                            break;
                        }
                    // A time request's run is started by its submit (CTimeSheet.submitTimeRequest submitTimeRequest), which has checked its status
                    // and owner already (ValidateSubmitTimeRequest), as the Params case is started by its caller.
                    case Objects.TIMEREQUEST:
                        {
                            bInPlan = true;
                            SecurityLevel = SecurityAccess.FullAccess;
                            break;
                        }
                    // These types, and any unlisted type, set neither flag. bInPlan stays false
                    // and SecurityLevel stays NoAccess.
                    case Objects.fqDocVersion: break;
                    case Objects.RFA_Reviewer: break;
                    case Objects.RFA_Approver: break;
                    default: break;
                }


                // The status checks record a message but do not return. A Task gets 101, a
                // document that is neither Completed nor Editable gets 208, and other types get
                // 30, with RFA_Approver exempt. Both 208 and 30 carry the object's description as
                // a parameter.
                if (iLogType == Objects.Task && !bInPlan)
                {
                    AddErrorMessage(Modules.Workflow, 101);
                    ValidateError = false;
                }
                else if (iLogType == Objects.iDoc && !bInPlan && !bEditable)
                {
                    oLSTParms = new List<string>();
                    oLSTParms.Add(oTools.GetObjectDescription(iLogType, false));
                    AddErrorMessage(Modules.Workflow, 208, oLSTParms);
                    ValidateError = false;
                }
                else if (!bInPlan && iLogType != Objects.RFA_Approver && iLogType != Objects.iDoc)
                {
                    oLSTParms = new List<string>();
                    oLSTParms.Add(oTools.GetObjectDescription(iLogType, false));
                    AddErrorMessage(Modules.Workflow, 30, oLSTParms);
                    ValidateError = false;
                }

                // Without full access the method returns Failed straight away and adds no message
                // of its own. RFA_Approver is the only type that skips this check, so RFA_Reviewer
                // and fqDocVersion always stop here.
                if (SecurityLevel != SecurityAccess.FullAccess && iLogType != Objects.RFA_Approver)
                {
                    ValidateError = false;
                    return RetVal;
                }
                // The requested team comes from WF_ID in the input. A value that does not parse
                // leaves wf_id at 0. A team whose status is not Active gets message 99. Neither
                // case returns.
                if (!int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.WF_ID].ToString(), out wf_id))
                {
                    AddErrorMessage(Modules.Workflow, 2);
                    ValidateError = false;
                }
                else if (GetWFTeamStatus(wf_id) != Workflow.TeamStatus.Active)
                {
                    //Pls use an active Workflow
                    AddErrorMessage(Modules.Workflow, 99);
                    ValidateError = false;
                };

                // Enforces the default team. For example, if the document's default team iWF_Id is
                // 12 and the input asks for team 15, message 132 is added. When no default was
                // found, iWF_Id is -1 and the check is skipped.
                if (iCAN_CHANGE_DEFAULT_WF_TEAM == 0 && iWF_Id > 0)
                {
                    if (iLogType == Objects.iDoc || iLogType == Objects.Task)
                    {
                        int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.WF_ID].ToString(), out wfid_current);
                        if (iWF_Id != wfid_current)
                        {
                            AddErrorMessage(Modules.Workflow, 132);
                            ValidateError = false;
                        }
                    }
                }

                // Counts WF_RUN rows for this object id and the type's workflow code. Any existing
                // run means the object already has a workflow, so message 28 is added and the
                // method returns.
                DataSet dsParams = new DataSet();
                CSQLManager.MakeParm(ref dsParams, FMFields.OBJECT_ID, DBManager.DataTypes.tyNum, object_id.ToString());
                CSQLManager.MakeParm(ref dsParams, FMFields.OBJECT_TYPE, DBManager.DataTypes.tyText, CSQLManager.GetObjectTypeCode(iLogType, Modules.Workflow));
                oDB = new CDBManager(ref moBaton);
                if (oDB.GetRowCount(Wrench_SQLBank.CSQLManager.TableNames.WF_RUN, FMFields.WF_TEAM_ID, dsParams) != 0)
                {
                    oLSTParms = new List<string>();
                    oLSTParms.Add(oTools.GetObjectDescription(iLogType, false));
                    AddErrorMessage(Modules.Workflow, 28, oLSTParms);
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                // HasDirectOrIndirectWF decides whether another workflow reaches this object. If
                // it does, message 109 is added and the method returns.
                if (HasDirectOrIndirectWF(object_id, iLogType))
                {
                    AddErrorMessage(Modules.Workflow, 109);
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                // Rejects a task whose level makes workflow mandatory for linked documents when
                // the task has default-linked documents, as found during the Task case.
                if (iWFMandatoryForLinkedDoc == 1 & bLinkedDocSearchDataExists && iLogType == Objects.Task)
                {
                    AddErrorMessage(Modules.Common, 427);
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                // A robotic team must be available in this object's module. Its start stage is
                // then the team's stage with STAGE_TYPE Robotic, and that stage's
                // WithdrawForStageById property is used as the approval type.
                if (GetWorkflowType(wf_id) == Workflow.WorkflowType.Robotic)
                {
                    if (!WFAvailableInModule(wf_id, iLogType))
                    {
                        AddErrorMessage(Modules.Workflow, 16);
                        ValidateError = false;
                        return ReturnCode.Failed;
                    }

                    // as per robo code case this
                    DataSet DSRobo = new DataSet();
                    CSQLManager.MakeParm(ref DSRobo, "WF_TEAM_ID", DBManager.DataTypes.tyNum, wf_id.ToString());
                    CSQLManager.MakeParm(ref DSRobo, "STAGE_TYPE", DBManager.DataTypes.tyNum, Convert.ToInt32(Workflow.StageType.Robotic).ToString());
                    oDB = new CDBManager(ref moBaton);

                    ret = oDB.GetFieldValue(CSQLManager.TableNames.WF_TEAM_STAGE_DET, FMFields.STAGE_ID, ref feature_id, DSRobo);
                    // Message 135 covers both a failed lookup and a stage id below 1, which is how
                    // the -1 default shows up when no robotic stage exists.
                    if (ret != ReturnCode.Succeeded || feature_id < 1)
                    {
                        AddErrorMessage(Modules.Workflow, 135);
                        ValidateError = false;
                        return ReturnCode.Failed;
                    }

                    iWF_Process_Type = GetTeamStageProperty(Workflow.StageProperty.WithdrawForStageById, wf_id, feature_id);
                }
                else
                {
                    // For a manual team, the start stage is the STAGE_ID of the first resource
                    // row, and it must belong to the requested team in WF_TEAM_STAGE_DET. A
                    // non-numeric STAGE_ID throws and ends in the catch block. With no resource
                    // rows at all, stage 1 is assumed.
                    if (oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows.Count > 0)
                    {
                        feature_id = Convert.ToInt32(oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows[0][FMFields.STAGE_ID].ToString());
                        DataSet oDSCountStages = new DataSet();
                        CSQLManager.MakeParm(ref oDSCountStages, FMFields.WF_TEAM_ID, DBManager.DataTypes.tyNum, wf_id.ToString());
                        CSQLManager.MakeParm(ref oDSCountStages, FMFields.STAGE_ID, DBManager.DataTypes.tyNum, feature_id.ToString());
                        if (oDB.GetRowCount(CSQLManager.TableNames.WF_TEAM_STAGE_DET, CSQLManager.StandardFields.STAGE_ID, oDSCountStages) < 1)
                        {
                            AddErrorMessage(Modules.Workflow, 135);
                            ValidateError = false;
                            return ReturnCode.Failed;
                        }
                    }
                    else
                        feature_id = 1;
                }

                DataSet oDSDPFlags = new DataSet();
                CSQLManager.MakeParm(ref oDSDPFlags, FMFields.WF_TEAM_ID, DBManager.DataTypes.tyNum, wf_id.ToString());
                oDB = new CDBManager(ref moBaton);
                // A failed read of the team's ALL_STAGE_RES_MANDATORY flag is treated as a missing
                // team, so message 89 is added and the method returns.
                if (oDB.GetFieldValue<int>(Wrench_SQLBank.CSQLManager.TableNames.WF_TEAM_MST, "ALL_STAGE_RES_MANDATORY", ref IncludeActiveDocumentsOnly, oDSDPFlags)
                    != ReturnCode.Succeeded)
                {
                    AddErrorMessage(Modules.Workflow, 89);
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                if (IncludeActiveDocumentsOnly == 1)
                {
                    oParms = new List<string>();
                    oParms.Add(wf_id.ToString());
                    // Lists the team's stages. If there are none, message 3 names "Workflow Team
                    // Stage" and the method returns.
                    sql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Workflow, 27, oParms), "STAGE_ID,STAGE_NAME");

                    ods = new DataSet();

                    if (oDB == null)
                    {
                        oDB = new CDBManager(ref moBaton);
                    }
                    ods = oDB.GetData(sql, false);

                    if (ods == null || ods.Tables.Count < 1 || ods.Tables[0].Rows.Count < 1)
                    {
                        oLSTParms = new List<string>();
                        oLSTParms.Add("Workflow Team Stage");
                        AddErrorMessage(Modules.Workflow, 3, oLSTParms);
                        ValidateError = false;
                        return ReturnCode.Failed;
                    }
                    else
                    {
                        for (int i = 0; i < ods.Tables[0].Rows.Count; i++)
                        {
                            // Each listed stage needs at least one input resource of type
                            // Recipient. The loop stops at the first stage without one, so message
                            // 123 is added once at most and the method does not return.
                            oDR = oDsInput.Tables[FMProperties.INPUT_RESOURCES].Select("STAGE_ID = " + ods.Tables[0].Rows[i]["STAGE_ID"] + "AND RESOURCE_TYPE = " + (int)Workflow.ResourceType.Recipient);
                            if (oDR == null || oDR.Length < 1)
                            {
                                AddErrorMessage(Modules.Workflow, 123);
                                ValidateError = false;
                                break;
                            }
                        }
                    }
                }

                // Copies the resource rows of the start stage into oDT. oDT stays null when that
                // stage has none, and both the bypass check and ValidateNextStageResource must
                // cope with a null table.
                oDR = oDsInput.Tables[FMProperties.INPUT_RESOURCES].Select("STAGE_ID=" + feature_id);
                if (oDR != null && oDR.Length != 0)
                {
                    oDT = oDR.CopyToDataTable();
                }
                else
                {
                    oDT = null;
                }

                // A Sequential type taken from the robotic stage property is kept. Any other value
                // is overwritten by the input's APPROVAL_OF_STAGE. If that value does not parse,
                // TryParse leaves 0.
                if (iWF_Process_Type != (int)Workflow.StageApprovalType.Sequential)
                    int.TryParse(oDsInput.Tables[FMProperties.INPUT_MAIN].Rows[0][FMFields.APPROVAL_OF_STAGE].ToString(), out iWF_Process_Type);

                if (iWF_Process_Type == (int)Workflow.StageApprovalType.Sequential)
                {
                    DataSet oDSKeepDocsChkOutDP = new DataSet();
                    CSQLManager.MakeParm(ref oDSKeepDocsChkOutDP, FMFields.WF_TEAM_ID, DBManager.DataTypes.tyNum, wf_id.ToString());
                    // When the team bypasses its first stage on start, the start stage may have
                    // only the current user as a recipient. For example, login O'Neil is escaped
                    // to O''Neil for the Select filter, and a recipient row with any other login
                    // gets message 122.
                    if (oDB.GetFieldValue<int>(Wrench_SQLBank.CSQLManager.TableNames.WF_TEAM_MST, FMFields.BYPASS_FIRST_STAGE_ON_START, ref iByPassFirstStageOnStart, oDSKeepDocsChkOutDP)
                        == ReturnCode.Succeeded && iByPassFirstStageOnStart == 1)
                    {
                        if (oDT != null && oDT.Select("LOGIN_NAME <>'" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "' AND RESOURCE_TYPE = " + Convert.ToInt32(Workflow.ResourceType.Recipient)).Length != 0)
                        {
                            AddErrorMessage(Modules.Workflow, 122);
                            ValidateError = false;
                            return ReturnCode.Failed;
                        }
                    }
                }

                // ValidateNextStageResource checks the start stage's resources for the chosen
                // approval type. It must both succeed and report through bValidateResourcesExists
                // that resources exist. No message is added here when it fails.
                if (ValidateNextStageResource(oDT, (Workflow.StageApprovalType)iWF_Process_Type, ref bValidateResourcesExists)
                    != ReturnCode.Succeeded || !bValidateResourcesExists)
                {
                    ValidateError = false;
                    return ReturnCode.Failed;
                }

                //if workflow type is document then check the document of all tasks or the document if checkout
                if (iLogType == Objects.iDoc)
                {
                    CDocument oDoc = new CDocument(ref moBaton);
                    bCheck = oDoc.IsDocCheckedOut(object_id, ref sUserRights);
                }
                else if (iLogType == Objects.Task)
                {
                    oCWBS = new CWorkBreakdownStructure(ref moBaton);
                    bCheck = oCWBS.IsTaskDocsCheckedOut(object_id);
                }
                if (bCheck)
                {
                    AddErrorMessage(Modules.Workflow, 31);
                    ValidateError = false;
                }
                // Only rows that have a SEQUENCE take part in the date-order check.
                oDR = oDsInput.Tables[FMProperties.INPUT_RESOURCES].Select("SEQUENCE IS NOT NULL");
                DateTime? prevDate, presentDate;

                if (oDR != null && oDR.Length != 0)
                {
                    oDT = new DataTable();
                    oDT = oDR.CopyToDataTable();
                    // Sorting the default view and copying it with ToTable gives a new table whose
                    // rows really are in SEQUENCE then LOGIN_NAME order, which the loop below
                    // relies on.
                    oDT.DefaultView.Sort = "SEQUENCE,LOGIN_NAME";
                    oDT.AcceptChanges();
                    oDT = oDT.DefaultView.ToTable();
                    prevDate = null;
                    // Plan dates must not go down as SEQUENCE goes up. Rows with no date are
                    // skipped and do not reset prevDate. For example, sequence 1 on the 10th,
                    // sequence 2 undated and sequence 3 on the 9th fails with message 81, because
                    // sequence 3 is compared with the 10th.
                    for (int j = 0; j < oDT.Rows.Count; j++)
                    {
                        presentDate = null;
                        if (oDT.Rows[j]["PLAN_DATE"] != System.DBNull.Value)
                        {
                            presentDate = Convert.ToDateTime(oDT.Rows[j]["PLAN_DATE"].ToString());
                        }
                        if (oDT.Rows[j]["SEQUENCE"] != System.DBNull.Value && prevDate.HasValue && presentDate.HasValue && presentDate < prevDate)
                        {
                            AddErrorMessage(Modules.Workflow, 81);
                            ValidateError = false;
                            return ReturnCode.Failed;
                        }
                        else if (presentDate.HasValue)
                        {
                            prevDate = presentDate;
                        }
                    }
                }


                oTools = new CTools(ref moBaton);
                List<string> LstlLoginNames = new List<string>();
                // This pass goes over every resource row, not just the start stage. It gathers
                // distinct logins for the project check and rejects any plan date earlier than
                // today, compared as a date only, with message 114.
                for (int i = 0; i < oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows.Count; i++)
                {
                    if (!LstlLoginNames.Contains(oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows[i]["LOGIN_NAME"].ToString()))
                    {
                        LstlLoginNames.Add(oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows[i]["LOGIN_NAME"].ToString());
                    }
                    presentDate = null;
                    if (oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows[i]["PLAN_DATE"] != System.DBNull.Value)
                    {
                        presentDate = Convert.ToDateTime(oDsInput.Tables[FMProperties.INPUT_RESOURCES].Rows[i]["PLAN_DATE"].ToString());
                        curdt = Convert.ToDateTime(oTools.GetDate(TimeAccuracy.DateOnly));
                        if (presentDate < curdt)
                        {
                            AddErrorMessage(Modules.Workflow, 114);
                            ValidateError = false;
                            return ReturnCode.Failed;
                        }
                    }
                }

                if (iLogType == Objects.iDoc || iLogType == Objects.Task)
                {
                    CProjects oProjects = new CProjects(ref moBaton);
                    // For documents and tasks with a known order id, every assigned login must be
                    // a resource of that order's project. Failure returns without a message added
                    // here.
                    if (LstlLoginNames != null &&  LstlLoginNames.Count > 0 && iDP_Level > 0 && ! oProjects.IsProjectResource(LstlLoginNames ,iDP_Level))
                    {
                        ValidateError = false;
                        return ReturnCode.Failed;
                    }
                }

                oRobosList = new List<int>();
                // Robos set to run when the start stage activates each need their input in
                // INPUT_ROBOS. The loop stops at the first one that lacks input and adds message
                // 32. A robo that has its input sets RetVal to Succeeded directly.
                if (RobosAvailable(-1, wf_id, feature_id, Workflow.RobosActivateOn.WithTheActivation, ref oRobosList) && oRobosList.Count > 0)
                {
                    for (int i = 0; i < oRobosList.Count; i++)
                    {
                        if (RobosInputAvailable(oRobosList[i], oDsInput.Tables[FMProperties.INPUT_ROBOS]))
                        {
                            RetVal = ReturnCode.Succeeded;
                        }
                        else
                        {
                            AddErrorMessage(Modules.Workflow, 32);
                            RetVal = ReturnCode.Failed;
                            ValidateError = false;
                            break;
                        }
                    }
                }

                // Succeeded is set here only if no earlier check cleared ValidateError.
                if (ValidateError)
                {
                    RetVal = ReturnCode.Succeeded;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing table, row or column in the input, becomes
                // message 1 with the exception text as its parameter. RetVal keeps its last value.
                oLSTParms = new List<string>();
                oLSTParms.Add(ex.Message);
                AddErrorMessage(Modules.Workflow, 1, oLSTParms);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the diagnostics end marker
                // always matches the start marker.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EndMethod);
                ods = null;
                oDiagnostics = null;
                oDB = null;
                oCSecurity = null;
                oCWBS = null;
                oLSTParms = null;
                oDT = null;
                oCRChange = null;
                oRobosList = null;
                oTools = null;
            }
            return RetVal;
        }
    }
}
