/*
 * Starts workflow routing past the start stage when the workflow's bypass setting is on, and sends
 * a notice mail if that start fails; it also builds the default SMS text for workflow mail
 * notifications. The routing method reads row 0 of INPUT_MAIN and the INPUT_RESOURCES rows from
 * the caller's DataSet. It may first add the current login to the start stage through WFProcess
 * with MODIFY_STAGE_RESOURCE, then gathers routing details with CollectInfoForRouting and passes a
 * bypass DataSet to WFProcess with Start. Both methods use the moBaton context for the login name,
 * the user name and the Messages list that collects errors. Both catch exceptions and report
 * through a CEnumerator.ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using System.Web;
using System.Security.Cryptography;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data.SqlClient;
using System.Net.Mail;

using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Configuration;
using System.Threading.Tasks;
using Objects = Wrench_Shared.CEnumerator.Objects;
using System.Security;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        // AutoRoute on Workflow Start
        public Wrench_Shared.CEnumerator.ReturnCode AutoRouteOnWorkflowStart(System.Data.DataSet oDsInput)
        {
            // Returns Success in three cases: the bypass setting is off, the object is neither an
            // OTM document nor an OTM task, or the bypass start succeeds. Returns
            // RoutingProcessCancelled when the routing details come back empty, and
            // ProcessingError otherwise, usually with a message in moBaton.Messages. After a
            // successful start, the caller's INPUT_MAIN row can receive MAIL_IDS. The finally
            // block traces diagnostics on exit, so early returns are traced too.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);

            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref this.moBaton);

            Wrench_Utilities.CDBManager oDbMgr;
            PelvaNix.CMail oMail;

            // eRet starts as ProcessingError, so the invalid-input return reports failure. The
            // Success value later left by the bypass-setting lookup is what lets the routing block
            // below run.
            Wrench_Shared.CEnumerator.ReturnCode eRet = Wrench_Shared.CEnumerator.ReturnCode.ProcessingError;
            System.Data.DataSet oDataSet = null;

            System.Data.DataSet oDsByPass = null;
            System.Data.DataSet oDsInputTemp = null;
            System.Data.DataSet oDsRoutingDetails = null;

            System.Data.DataSet oDsMail = null;
            System.Data.DataTable oDtWfStages = null;
            System.Data.DataTable oDtResources = null;

            System.Data.DataRow[] oDrStagesByPass = null;
            System.Data.DataRow oDrInputMain = null;
            System.Data.DataRow oDrInputResources = null;

            System.Data.DataRow[] oDrTemp = null;
            System.Data.DataRow[] oDrStages = null;
            System.Data.DataRow oDrTemp1 = null;

            System.Collections.Generic.List<string> sParam = null;
            System.Collections.Generic.List<string> sFields = null;

            string sDocNo = string.Empty;
            string sMailSubject = string.Empty;
            string sMailBody = string.Empty;
            string sSQL = string.Empty;
            string sStageName = string.Empty;
            string sUserName = string.Empty;


            // These ids are filled by the TryParse checks. iStageId stays 0 for an independent
            // workflow because only the other branch looks it up.
            int iWfId = 0;
            int iObjectId = -1;
            int iObjectType = -1;
            int iStageId = 0;
            int iRunId = 0;
            int iRoutingId = 0;
            int iSettingsValue = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                // The checks short-circuit, so each TryParse runs only after the earlier ones
                // succeed. RUN_ID and ROUTING_ID must exist as columns and parse to positive
                // numbers, while WF_ID, OBJECT_TYPE and OBJECT_ID only have to parse. A missing or
                // empty INPUT_MAIN table does not fail here: it throws inside the try and ends in
                // the catch.
                if (oDsInput == null || oDsInput.Tables.Count == 0
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), out iWfId)
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType)
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId)
                    || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID")
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId)
                    || iRunId <= 0
                    || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID")
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId)
                    || iRoutingId <= 0)
                {
                    //// error occured = Invalid Input Data
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Settings
                        , (int)CEnumerator.MessageTypes.Settings.BizLogic
                        , null, (int)CEnumerator.MessageIds.IDS_INVALID_INPUT).Text);
                    // Returns ProcessingError, the initial value of eRet.
                    return eRet;
                }

                oDbMgr = new CDBManager(ref this.moBaton);

                // An independent workflow skips the stage lookup and just sets Success. Any other
                // type takes the Approval-type stage of this workflow from WF_TEAM_STAGE_DET. That
                // stage id is later used to find the current login's resources and the mail
                // recipients.
                if (GetWorkflowType(iWfId) == CEnumerator.Workflow.WorkflowType.Independant)
                {
                    eRet = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    oDataSet = new System.Data.DataSet();

                    CSQLManager.MakeParm(ref oDataSet, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int
                        , iWfId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oDataSet, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Int
                        , System.Convert.ToString((int)CEnumerator.Workflow.Stage.Type.Approval), CEnumerator.DBManager.DBOperators.Equal);

                    // On failure the DB manager's own return code goes straight back to the
                    // caller.
                    eRet = oDbMgr.GetFieldValue("WF_TEAM_STAGE_DET", "STAGE_ID", ref iStageId, oDataSet);

                    if (eRet != CEnumerator.ReturnCode.Success)
                    {
                        return eRet;
                    }
                }

                // A new parameter DataSet carries only the WF_TEAM_ID filter for the
                // bypass-setting lookup.
                oDataSet = new System.Data.DataSet();

                CSQLManager.MakeParm(ref oDataSet, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int
                    , iWfId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // A failed lookup becomes ProcessingError. Any value other than
                // BypassStageOnStart.On returns eRet, which this lookup left as Success, so an off
                // setting counts as a normal finish.
                eRet = oDbMgr.GetFieldValue("WF_TEAM_MST", "BYPASS_FIRST_STAGE_ON_START", ref iSettingsValue, oDataSet);

                if (eRet != CEnumerator.ReturnCode.Success)
                {
                    eRet = CEnumerator.ReturnCode.ProcessingError;
                    return eRet;
                }
                else if (iSettingsValue != (int)CEnumerator.Workflow.BypassStageOnStart.On)
                {
                    //// Setting is off, exit
                    return eRet;
                }

                // Only objects whose OTM type code is a document or a task are routed. For any
                // other type the block is skipped and eRet, still Success, is returned.
                if (CSQLManager.GetObjectTypeCode((CEnumerator.Objects)iObjectType, CEnumerator.Modules.OTM).Equals(CEnumerator.CodeValue.OTMDocument)
                    || CSQLManager.GetObjectTypeCode((CEnumerator.Objects)iObjectType, CEnumerator.Modules.OTM).Equals(CEnumerator.CodeValue.OTMTask))
                {
                    // Looks for the current login among the caller's resources for that stage.
                    // Single quotes in the login are doubled so the DataTable filter stays
                    // well-formed; for example, a login ab'c produces LOGIN_NAME = 'ab''c'.
                    oDrStages = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + iStageId.ToString() + " AND LOGIN_NAME = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'");

                    // When the login is not a resource of that stage, it is added to the stage as
                    // an Action resource through a MODIFY_STAGE_RESOURCE call before any routing.
                    // Only a ProcessingError result aborts; any other return code continues.
                    if (oDrStages == null || oDrStages.Length == 0)
                    {
                        oDsInputTemp = GetSchemaModifyStageResources();

                        oDrInputMain = oDsInputTemp.Tables["INPUT_MAIN"].NewRow();
                        oDrInputMain["PROCESS_ID"] = 1;
                        oDrInputMain["RUN_ID"] = iRunId;
                        oDrInputMain["STAGE_ID"] = iStageId;
                        oDrInputMain["ROUTING_COMMENTS"] = moBaton.msLoginName + " reassigned to start stage for auto send";
                        oDrInputMain["MAIL_REQUIRED"] = 1;
                        oDsInputTemp.Tables["INPUT_MAIN"].Rows.Add(oDrInputMain);

                        oDrInputResources = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                        oDrInputResources["PROCESS_ID"] = 1;
                        oDrInputResources["LOGIN_NAME"] = moBaton.msLoginName;
                        oDrInputResources["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.Resource.Type.Action;
                        // ADD_UPDATE_DELETE_REOPEN is 0 for this single row. Its PROCESS_ID of 1
                        // matches the INPUT_MAIN row added above.
                        oDrInputResources["ADD_UPDATE_DELETE_REOPEN"] = 0;

                        oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputResources);

                        if (WFProcess(CEnumerator.Workflow.Operations.MODIFY_STAGE_RESOURCE, ref oDsInputTemp, false) == CEnumerator.ReturnCode.ProcessingError)
                        {
                            eRet = CEnumerator.ReturnCode.ProcessingError;
                            return eRet;
                        }
                    }

                    oDsRoutingDetails = new System.Data.DataSet();
                    // A ProcessingError from collecting the routing details stops the method here.
                    // A null or table-less result is handled by the next check instead.
                    if (CollectInfoForRouting(iRoutingId, ref oDsRoutingDetails, 0) == CEnumerator.ReturnCode.ProcessingError)
                    {
                        eRet = CEnumerator.ReturnCode.ProcessingError;
                        return eRet;
                    }

                    // Null or table-less details set RoutingProcessCancelled. That value skips the
                    // whole bypass block and is returned at the end.
                    if (oDsRoutingDetails == null || oDsRoutingDetails.Tables.Count <= 0 || oDsRoutingDetails.Tables.Count <= 0)
                    {
                        eRet = CEnumerator.ReturnCode.RoutingProcessCancelled;
                    }

                    if (eRet == CEnumerator.ReturnCode.Success)
                    {
                        // Builds the bypass input under PROCESS_ID 1. It holds one INPUT_MAIN row
                        // with the run, the routing and the ROUTING_SUB_ID of the first WF_DETAILS
                        // row, one INPUT_STAGES row per stage, and the INPUT_RESOURCES rows chosen
                        // below.
                        oDsInputTemp = GetSchemaByPass();

                        oDrInputMain = oDsInputTemp.Tables["INPUT_MAIN"].NewRow();
                        oDrInputMain["PROCESS_ID"] = 1;
                        oDrInputMain["RUN_ID"] = iRunId;
                        oDrInputMain["ROUTING_ID"] = iRoutingId;
                        oDrInputMain["ROUTING_SUB_ID"] = oDsRoutingDetails.Tables["WF_DETAILS"].Rows[0]["ROUTING_SUB_ID"];
                        oDsInputTemp.Tables["INPUT_MAIN"].Rows.Add(oDrInputMain);

                        // The default-comment branches below write ROUTING_COMMENTS_ID, so the
                        // column is added to INPUT_STAGES when the schema lacks it.
                        if (!oDsInputTemp.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                        {
                            oDsInputTemp.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(Int32));
                        }


                        // The subject of the first MAIL_DETAILS row becomes both task texts when
                        // it is non-empty; otherwise a fixed auto-send text is used. If that first
                        // row's MESSAGE is empty, the comment is the fixed text plus the
                        // DocumentAutoSend id. Otherwise, when MAIL_DETAILS has a STAGE_ID column,
                        // the MESSAGE of the first row for this stage is used, falling back to the
                        // fixed text and id. Without that column, the first row's MESSAGE applies
                        // to every stage. MAIL_DETAILS needs at least one row, or reading row 0
                        // throws into the catch.
                        for (int i = 0; i < oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows.Count; i++)
                        {
                            oDrInputMain = oDsInputTemp.Tables["INPUT_STAGES"].NewRow();
                            oDrInputMain["PROCESS_ID"] = 1;
                            oDrInputMain["STAGE_ID"] = oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"];
                            if (oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"].ToString().Length != 0)
                            {
                                oDrInputMain["TASK_FOR_NEXT_STAGE"] = oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                                oDrInputMain["TASK_FOR_NEXT_STAGE_CC_USER"] = oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                            }
                            else
                            {
                                oDrInputMain["TASK_FOR_NEXT_STAGE"] = "Document auto  send from start stage";
                                oDrInputMain["TASK_FOR_NEXT_STAGE_CC_USER"] = "Document auto send from start stage";

                            }

                            if (oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"].ToString().Length != 0)
                            {
                                if (oDsRoutingDetails.Tables["MAIL_DETAILS"].Columns.Contains("STAGE_ID"))
                                {
                                    // Example: with MAIL_DETAILS rows for stages 5 and 7, stage 7
                                    // takes the MESSAGE of its own row. Stage 9, which has no row,
                                    // gets the fixed text and the DocumentAutoSend comment id.
                                    if (oDsRoutingDetails.Tables["MAIL_DETAILS"].Select("STAGE_ID=" + oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"].ToString()).Length != 0)
                                    {
                                        oDrInputMain["ROUTING_COMMENTS"] = oDsRoutingDetails.Tables["MAIL_DETAILS"].Select("STAGE_ID=" + oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"].ToString())[0]["MESSAGE"].ToString();
                                    }
                                    else
                                    {
                                        oDrInputMain["ROUTING_COMMENTS"] = "Document auto send from start stage";
                                        oDrInputMain["ROUTING_COMMENTS_ID"] = (int)CEnumerator.Workflow.SelectCommentId.DocumentAutoSend;

                                    }
                                }
                                else
                                {
                                    oDrInputMain["ROUTING_COMMENTS"] = oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"];
                                }

                            }
                            else
                            {
                                oDrInputMain["ROUTING_COMMENTS"] = "Document auto send from start stage";
                                oDrInputMain["ROUTING_COMMENTS_ID"] = (int)CEnumerator.Workflow.SelectCommentId.DocumentAutoSend;
                            }
                            oDsInputTemp.Tables["INPUT_STAGES"].Rows.Add(oDrInputMain);
                        }

                        // Resources are chosen in three ways. With no RESOURCE_DETAILS rows, every
                        // stage gets the current login as an Action resource. When STAGE_DETAILS
                        // and RESOURCE_DETAILS have the same number of distinct STAGE_ID values,
                        // every resource row is copied. Otherwise the current login fills in: it
                        // is the only resource of a single stage, or, with several stages, each
                        // stage copies its own resource rows and a stage with none gets the login.
                        if (oDsRoutingDetails.Tables.Contains("RESOURCE_DETAILS") && oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows.Count > 0)
                        {
                            oDtWfStages = new System.Data.DataTable();
                            // ToTable(true, ...) keeps only distinct STAGE_ID values. Example:
                            // stages 10 and 20 with resources only on 10 give counts 2 and 1, so
                            // the per-stage path runs and stage 20 receives the current login.
                            oDtWfStages = oDsRoutingDetails.Tables["STAGE_DETAILS"].DefaultView.ToTable(true, new string[] { "STAGE_ID" });


                            oDtResources = new System.Data.DataTable();
                            oDtResources = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].DefaultView.ToTable(true, new string[] { "STAGE_ID" });

                            if (oDtWfStages.Rows.Count == oDtResources.Rows.Count)
                            {
                                for (int i = 0; i < oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows.Count; i++)
                                {
                                    oDrInputMain = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                                    oDrInputMain["PROCESS_ID"] = 1;
                                    oDrInputMain["STAGE_ID"] = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows[i]["STAGE_ID"];
                                    oDrInputMain["LOGIN_NAME"] = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows[i]["LOGIN_NAME"];
                                    // RESOURCE_TYPE takes the ROUTE_SUB_TYPE of the routing
                                    // details. SEQUENCE and PLAN_DATE are carried over unchanged.
                                    oDrInputMain["RESOURCE_TYPE"] = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows[i]["ROUTE_SUB_TYPE"];
                                    oDrInputMain["SEQUENCE"] = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows[i]["SEQUENCE"];
                                    oDrInputMain["PLAN_DATE"] = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Rows[i]["PLAN_DATE"];
                                    oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputMain);
                                }
                            }
                            else
                            {
                                // With a single stage, no RESOURCE_DETAILS rows are copied, and
                                // the current login becomes that stage's only Action resource.
                                if (oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows.Count == 1)
                                {
                                    oDrInputMain = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                                    oDrInputMain["PROCESS_ID"] = 1;
                                    oDrInputMain["STAGE_ID"] = oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[0]["STAGE_ID"];
                                    oDrInputMain["LOGIN_NAME"] = moBaton.msLoginName;
                                    oDrInputMain["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.Resource.Type.Action;
                                    oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputMain);
                                }
                                else
                                {
                                    for (int i = 0; i < oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows.Count; i++)
                                    {
                                        // The stage id is appended without quotes, so the filter
                                        // compares it as a number.
                                        oDrTemp = oDsRoutingDetails.Tables["RESOURCE_DETAILS"].Select("STAGE_ID =" + oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"]);
                                        if (oDrTemp != null && oDrTemp.Length > 0)
                                        {
                                            for (int j = 0; j < oDrTemp.Length; j++)
                                            {
                                                oDrInputMain = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                                                oDrInputMain["PROCESS_ID"] = 1;
                                                oDrInputMain["STAGE_ID"] = oDrTemp[j]["STAGE_ID"];
                                                oDrInputMain["LOGIN_NAME"] = oDrTemp[j]["LOGIN_NAME"];
                                                oDrInputMain["RESOURCE_TYPE"] = oDrTemp[j]["ROUTE_SUB_TYPE"];
                                                oDrInputMain["SEQUENCE"] = oDrTemp[j]["SEQUENCE"];
                                                oDrInputMain["PLAN_DATE"] = oDrTemp[j]["PLAN_DATE"];
                                                oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputMain);
                                            }
                                        }
                                        else
                                        {
                                            oDrInputMain = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                                            oDrInputMain["PROCESS_ID"] = 1;
                                            oDrInputMain["STAGE_ID"] = oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"];
                                            oDrInputMain["LOGIN_NAME"] = moBaton.msLoginName;
                                            oDrInputMain["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.Resource.Type.Action;
                                            oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputMain);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows.Count; i++)
                            {
                                oDrInputMain = oDsInputTemp.Tables["INPUT_RESOURCES"].NewRow();
                                oDrInputMain["PROCESS_ID"] = 1;
                                oDrInputMain["STAGE_ID"] = oDsRoutingDetails.Tables["STAGE_DETAILS"].Rows[i]["STAGE_ID"];
                                oDrInputMain["LOGIN_NAME"] = moBaton.msLoginName;
                                oDrInputMain["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.Resource.Type.Action;
                                oDsInputTemp.Tables["INPUT_RESOURCES"].Rows.Add(oDrInputMain);
                            }
                        }

                        // Only a ProcessingError from the Start call triggers the failure mail.
                        // Any other result falls through to the MAIL_IDS copy and Success.
                        if (WFProcess(CEnumerator.Workflow.Operations.Start, ref oDsInputTemp, false) == CEnumerator.ReturnCode.ProcessingError)
                        {
                            // eRet is set first, so every return inside this block reports the
                            // failed start. That includes the returns taken when the mail can't be
                            // prepared.
                            eRet = CEnumerator.ReturnCode.ProcessingError;

                            System.Data.DataSet oDsMailTemp;
                            oMail = new CMail(ref moBaton);

                            oDsMailTemp = new System.Data.DataSet();

                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.Create, ref oDsMailTemp) != CEnumerator.ReturnCode.Success)
                            {
                                return eRet;
                            }

                            // sDocNo comes from DOC_INFO.DOC_NO for a document or from
                            // WBS_DETAILS.TASK_NAME for a task; other object types leave it empty.
                            // A failed lookup returns before any mail is built.
                            if (iObjectType == (int)CEnumerator.Objects.Document)
                            {
                                oDataSet = new System.Data.DataSet();

                                CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int
                                    , iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                if (oDbMgr.GetFieldValue("DOC_INFO", "DOC_NO", ref sDocNo, oDataSet) != CEnumerator.ReturnCode.Success)
                                {
                                    eRet = CEnumerator.ReturnCode.ProcessingError;
                                    return eRet;
                                }
                            }
                            else if (iObjectType == (int)CEnumerator.Objects.Task)
                            {
                                oDataSet = new System.Data.DataSet();

                                CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.Int
                                    , iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                if (oDbMgr.GetFieldValue("WBS_DETAILS", "TASK_NAME", ref sDocNo, oDataSet) != CEnumerator.ReturnCode.Success)
                                {
                                    eRet = CEnumerator.ReturnCode.ProcessingError;
                                    return eRet;
                                }
                            }

                            //Retrieving Stage Name for Mail

                            sFields = new System.Collections.Generic.List<string>();
                            // GET_USER_NAME is given the run id and the first stage of the bypass
                            // input. Its first row supplies STAGE_NAME and USER_NAME for the mail
                            // text. If no row comes back, the method returns ProcessingError
                            // without sending a mail.
                            sFields.Add(iRunId.ToString());
                            sFields.Add(oDsInputTemp.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString());

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.OTM, (int)OTMSQLS.GET_USER_NAME, sFields);

                            oDsByPass = new System.Data.DataSet();
                            oDsByPass = oDbMgr.GetData(sSQL, false);

                            if (oDsByPass == null || oDsByPass.Tables.Count < 1 || oDsByPass.Tables[0].Rows.Count < 1)
                            {
                                return eRet;
                            }

                            sStageName = oDsByPass.Tables[0].Rows[0]["STAGE_NAME"].ToString();

                            // An empty USER_NAME falls back to the baton's user name.
                            if (oDsByPass.Tables[0].Rows[0]["USER_NAME"].ToString().Length > 0)
                            {
                                sUserName = oDsByPass.Tables[0].Rows[0]["USER_NAME"].ToString();
                            }
                            else
                            {
                                sUserName = moBaton.sUserName;
                            }

                            // The enum name of the object type starts both texts. Example: for
                            // document D-100, stage Review and user X, the subject reads Document
                            // 'D-100' is in your workspace. The body names D-100, X and the Review
                            // stage, asks that it be sent to X, and is signed with the baton's
                            // user name.
                            sMailSubject = ((CEnumerator.Objects)iObjectType).ToString() + " '" + sDocNo + "' is in your workspace.";
                            sMailBody = "This message was sent due to the failure of bypassing" + " " + ((CEnumerator.Objects)iObjectType).ToString() + " " + "'" + sDocNo + "'" + " " + "to" + " " + sUserName + " "
                                + "in the" + " " + sStageName + " " + "stage." + "\n"
                                + "Please sent this to" + " " + sUserName + "." + "\n\n\n"
                                + " Regards" + "\n"
                                + moBaton.sUserName;

                            oDrTemp1 = oDsMailTemp.Tables["INPUT_MAIN"].NewRow();
                            oDrTemp1["PROCESS_ID"] = 1;
                            oDrTemp1["SUBJECT"] = sMailSubject;
                            oDrTemp1["MESSAGE"] = sMailBody;
                            oDrTemp1["OBJECT_ID"] = iObjectId;
                            oDrTemp1["OBJECT_TYPE"] = iObjectType;
                            oDrTemp1["PRIORITY"] = 0;
                            oDrTemp1["OPERATION_ID"] = (int)CEnumerator.Mail.ModuleSettings.Workflow;
                            oDrTemp1["EXT_MAIL_TYPE"] = (int)CEnumerator.Mail.ExternalMailType.Notification;
                            oDsMailTemp.Tables["INPUT_MAIN"].Rows.Add(oDrTemp1);

                            // AcceptChanges sets the added rows to the Unchanged state. The
                            // recipient loop does the same after each row it adds.
                            oDsMailTemp.AcceptChanges();

                            // The recipients are the INPUT_RESOURCES rows of the caller's original
                            // input for iStageId, each added as a TO recipient. If there are none,
                            // the mail is created with no internal recipient rows.
                            oDrTemp = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID = " + iStageId);
                            if (oDrTemp != null && oDrTemp.Length > 0)
                            {
                                for (int i = 0; i < oDrTemp.Length; i++)
                                {
                                    oDrTemp1 = oDsMailTemp.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    oDrTemp1["PROCESS_ID"] = 1;
                                    oDrTemp1["LOGIN_NAME"] = oDrTemp[i]["LOGIN_NAME"].ToString();
                                    oDrTemp1["MAIL_MODE"] = (int)Wrench_Shared.CEnumerator.Mail.MailMode.TO;
                                    oDsMailTemp.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDrTemp1);
                                    oDsMailTemp.AcceptChanges();
                                }
                            }

                            //Sending mail to user
                            oMail.MailOperations(CEnumerator.Mail.Operations.Create, ref oDsMailTemp, true);

                            // The result of MailOperations has no effect on the outcome, which
                            // stays ProcessingError.
                            return eRet;
                        }

                        //Modify Input Parameters to contain Mail Ids
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS")
                            && oDsInputTemp.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS")
                            )
                        {
                            // After a successful start, the MAIL_IDS value held in the bypass
                            // input's INPUT_MAIN is copied to the caller's first INPUT_MAIN row.
                            // This happens only when both tables have that column.
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = oDsInputTemp.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"];
                        }
                        eRet = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (System.Exception exc)
            {
                ////Catch all errors from this process
                sParam = new System.Collections.Generic.List<string>();
                // Exceptions are swallowed into the baton messages and ProcessingError is returned.
                eRet = CEnumerator.ReturnCode.ProcessingError;
                // The exception text is the single parameter of the IDS_EXCEPTION message.
                sParam.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OTM
                    , (int)CEnumerator.MessageTypes.OTM.BizLogic
                    , sParam, (int)CEnumerator.MessageIds.IDS_EXCEPTION).Text);
            }
            finally
            {
                sParam = null;
                oDataSet = null;
                oDbMgr = null;
                // Exiting is traced here, so early returns inside the try are traced as well.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
                oDsByPass = null;
                oDsInputTemp = null;
                oDsRoutingDetails = null;
                oDsInputTemp = null;
                oDrInputMain = null;
                oDrStagesByPass = null;
            }

            return eRet;
        }




        /// <summary>
        /// 1. MessageId = 14, 15, 21, 22 OR 28
        ///     Subject:    A document "[Document No]" is now in your workspace for [Action].
        /// 2. MessageId = 23
        ///     Subject:    A document "[Document No]" is escalated to you for action.
        /// 3. MessageId = 48 OR 49
        ///     Subject:    A document "[Document No]" is delayed.
        /// </summary>
        /// <param name="eNotificationType">Mail operation that triggers the notification</param>
        /// <param name="rsSMSContent">Receives the SMS text</param>
        public CEnumerator.ReturnCode GetDefaultSmsMessage(
            CEnumerator.Mail.MailOperationList eNotificationType
            , CEnumerator.Objects eObjectType
            , int iObjectId
            , ref string rsSMSContent
            , Dictionary<string, string> oSMSContentValues = null
            , bool bIsMultiple = false
            )
        {
            // Fills oSMSContentValues under fixed labels chosen by object type, then formats the
            // template for eNotificationType into rsSMSContent. Returns Success once the template
            // step finishes, even for a type with no case, where rsSMSContent is left as passed
            // in. Returns ProcessingError when the object query finds nothing or when any step
            // throws, such as the dictionary indexer reading a missing key.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oDbMgr;
            Wrench_Utilities.CTools oTools;

            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.ProcessingError;

            System.Data.DataSet oDsSMS = new System.Data.DataSet();
            System.Data.DataTable oDt = new System.Data.DataTable();

            System.Data.DataSet oDsTemp = null;

            List<string> oSQLs = new List<string>();
            List<string> oSQLFields;
            List<string> oMessageFields;

            string sDocTypename = string.Empty;
            string sNumberTypeName = string.Empty;
            string sProjectNameTypeName = string.Empty;
            string sDueDateTypeName = string.Empty;
            string sActionTypeName = string.Empty;
            string sApprProcessTypeName = string.Empty;
            string sOperationName = string.Empty;

            string sErrMsg = string.Empty;
            string sSMSContent = string.Empty;
            string sSQLField;
            string sValue;

            string sUserName = string.Empty;
            int iQueryRequired = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                oDbMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
                oTools = new Wrench_Utilities.CTools(ref this.moBaton);

                oDsTemp = new System.Data.DataSet();
                // The sender name comes from USER_MST for the current login, and the login itself
                // is used when that lookup fails. The DocumentCompleted and AckNotification texts
                // use it.
                CSQLManager.MakeParm(ref oDsTemp, CEnumerator.Users.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.String
                    , this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);

                if (oDbMgr.GetFieldValue(CEnumerator.TableName.USER_MST.ToString(), CEnumerator.Users.USER_NAME.ToString()
                    , ref sUserName, oDsTemp) != CEnumerator.ReturnCode.Success)
                {
                    sUserName = this.moBaton.msLoginName;
                }


                int i;
                oSQLFields = new List<string>();
                oMessageFields = new List<string>();
                // The object id is the only field of the first info query for each object type.
                oSQLFields.Add(iObjectId.ToString());

                // Document, Task and RFI set the same key labels, except that the number label is
                // DOCUMENT NUMBER for documents and TASK NAME otherwise. Each of them queues one
                // info query from its own module. Any other type records IDS_INVALID_INPUT but
                // continues with no query.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.Document:
                        {
                            sDocTypename = "OBJECT TYPE";
                            sNumberTypeName = "DOCUMENT NUMBER";
                            sProjectNameTypeName = "PROJECT ID";
                            sDueDateTypeName = "DUE DATE";
                            sActionTypeName = "ACTION";
                            sApprProcessTypeName = "STAGE APPROVAL TYPE";
                            sOperationName = "WF OPERATION";
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DMT, (int)DMTSQLS.GET_BASIC_DOC_INFO, oSQLFields));
                            iQueryRequired = 1;

                            break;
                        }
                    case CEnumerator.Objects.Task:
                        {
                            sDocTypename = "OBJECT TYPE";
                            sNumberTypeName = "TASK NAME";
                            sProjectNameTypeName = "PROJECT ID";
                            sDueDateTypeName = "DUE DATE";
                            sActionTypeName = "ACTION";
                            sApprProcessTypeName = "STAGE APPROVAL TYPE";
                            sOperationName = "WF OPERATION";

                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PIS, (int)PMSQLS.GET_TASK_SERVICE_INFO, oSQLFields));
                            iQueryRequired = 1;
                            break;
                        }
                    case CEnumerator.Objects.RFI:
                        {
                            sDocTypename = "OBJECT TYPE";
                            sNumberTypeName = "TASK NAME";
                            sProjectNameTypeName = "PROJECT ID";
                            sDueDateTypeName = "DUE DATE";
                            sActionTypeName = "ACTION";
                            sApprProcessTypeName = "STAGE APPROVAL TYPE";
                            sOperationName = "WF OPERATION";

                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)RFISQLS.GET_RFI_SERVICE_INFO, oSQLFields));
                            iQueryRequired = 1;
                            break;
                        }

                    default:
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMT
                                , (int)CEnumerator.MessageTypes.DMT.BizLogic, null, (int)CEnumerator.MessageIds.IDS_INVALID_INPUT).Text);
                            break;
                        }
                }

                // A caller-supplied dictionary is filled in place. Dictionary.Add throws when a
                // key added here already exists in it, and the catch then returns ProcessingError.
                if (oSMSContentValues == null)
                {
                    oSMSContentValues = new Dictionary<string, string>();
                }

                oSMSContentValues.Add(sDocTypename, oTools.GetObjectDescription(eObjectType));

                // With bIsMultiple set no query runs, so only OBJECT TYPE and the caller's own
                // keys are available. The plural sentences below read only OBJECT TYPE and ACTION.
                if (iQueryRequired == 1 && !(bIsMultiple))
                {
                    oDsSMS = oDbMgr.GetData(oSQLs, false);

                    // A null result or one without tables returns ProcessingError with
                    // IDS_DOES_NOT_EXIST. A table with no rows instead throws at Rows[0] and ends
                    // in the catch.
                    if (oDsSMS == null || oDsSMS.Tables.Count < 1)
                    {
                        oMessageFields = new List<string>();
                        oMessageFields.Add(eObjectType.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON
                            , (int)CEnumerator.MessageTypes.COMMON.BizLogic
                            , oMessageFields, (int)CEnumerator.MessageIds.IDS_DOES_NOT_EXIST).Text);

                        return eRet;
                    }

                    // The number column is IDOC_NO for documents, TASK_NAME for tasks and DOC_NO
                    // otherwise, which here means RFI.
                    oSMSContentValues.Add(sNumberTypeName, oDsSMS.Tables[0].Rows[0][eObjectType == CEnumerator.Objects.Document
                        ? CEnumerator.Documents.IDOC_NO.ToString() : (eObjectType == CEnumerator.Objects.Task 
                        ? CEnumerator.WBSDetails.TASK_NAME.ToString() : CEnumerator.TransactionMain.DOC_NO.ToString())].ToString());

                    //The project id is used for the template only when the notification parameter is "{1}".
                    //The check is required as the result doesn't contain the project name for some modules
                    if (oDsSMS.Tables[0].Columns.Contains(CEnumerator.Projects.PROJECT_NAME.ToString()))
                    {
                        oSMSContentValues.Add(sProjectNameTypeName, oDsSMS.Tables[0].Rows[0][CEnumerator.Projects.PROJECT_NAME.ToString()].ToString());
                    }

                    // The DUE DATE key is added only when the query result has a due date.
                    if (oDsSMS.Tables[0].Columns.Contains(CEnumerator.TransactionMain.DUE_DATE.ToString())
                        && oDsSMS.Tables[0].Rows[0][CEnumerator.TransactionMain.DUE_DATE.ToString()] != DBNull.Value)
                    {
                        // The pattern MMMM d gives the full month name in the current culture
                        // followed by the day without a leading zero.
                        oSMSContentValues.Add(sDueDateTypeName, Convert.ToDateTime(oDsSMS.Tables[0].Rows[0][CEnumerator.TransactionMain.DUE_DATE.ToString()]).ToString("MMMM d"));
                    }

                    CUtility oUtilityApi = new CUtility(ref this.moBaton);

                    // Tasks get no extra fields. Documents run a workflow user-details query with
                    // the object id, the Document type code and the id three more times. RFI runs
                    // GET_TASK_USER_DETAILS with the id alone. SetCustomFields is passed the
                    // dictionary by ref together with that query.
                    if (eObjectType != CEnumerator.Objects.Task)
                    {
                        if (eObjectType == CEnumerator.Objects.Document)
                        {
                            oSQLs = new List<string>();
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)SecuritySQLS.GET_USER_DETAILS_USING_WF, new List<string> { iObjectId.ToString()
                                , ((int)CEnumerator.Objects.Document).ToString(), iObjectId.ToString(), iObjectId.ToString(), iObjectId.ToString() }));
                            oUtilityApi.SetCustomFields(ref oSMSContentValues, oSQLs);
                        }
                        else
                        {
                            oSQLs = new List<string>();
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)SecuritySQLS.GET_TASK_USER_DETAILS, new List<string> { iObjectId.ToString() }));
                            oUtilityApi.SetCustomFields(ref oSMSContentValues, oSQLs);
                        }
                    }
                }

                // ACTION, STAGE APPROVAL TYPE and WF OPERATION are never added by this method, so
                // they must come from the caller's dictionary or from SetCustomFields. Any missing
                // key read through the indexer throws into the catch.
                switch (eNotificationType)
                {
                    case CEnumerator.Mail.MailOperationList.RemindOnDue:
                        {
                            // This is the only template that tolerates a missing due date: it puts
                            // a single space before the final period instead.
                            rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName]
                                    + "' in your workspace is scheduled to be completed on " + (oSMSContentValues.ContainsKey(sDueDateTypeName)
                                    ? oSMSContentValues[sDueDateTypeName] : " ") + ".";

                            break;
                        }

                    case CEnumerator.Mail.MailOperationList.OnEscalate:
                        {
                            // The PROJECT ID line is appended only when the value is non-empty,
                            // and the later templates repeat this. The key itself must still
                            // exist, since the indexer reads it.
                            rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName]
                                + "' is escalated to you for action."
                                + (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "");

                            break;
                        }
                    case CEnumerator.Mail.MailOperationList.RemindOnOverdue:
                    case CEnumerator.Mail.MailOperationList.OnOverdue:
                        {
                            // Both overdue operations share this text. It reads DUE DATE through
                            // the indexer, so an absent or null due date makes it throw.
                            rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName] + "' is delayed"
                                    + "." + (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "")
                                    + "\nDue Date : " + oSMSContentValues[sDueDateTypeName]; ;
                            break;
                        }
                    //Following messages are used to alert for workflow resource modifications
                    case CEnumerator.Mail.MailOperationList.DECISION_ASSIGNED:
                    case CEnumerator.Mail.MailOperationList.ESCALATE_ASSIGNED:
                    case CEnumerator.Mail.MailOperationList.WF_START_ASSIGNED:
                    case CEnumerator.Mail.MailOperationList.WF_RESTART_ASSIGNED:
                    case CEnumerator.Mail.MailOperationList.ROUTING_ASSIGNED:
                        // All five assigned-resource operations share this text. bIsMultiple swaps
                        // in a plural sentence that has no number or project line.
                        if (bIsMultiple)
                        {
                            rsSMSContent = "Multiple " + oSMSContentValues[sDocTypename] + "s have now arrived in your workspace for " + oSMSContentValues[sActionTypeName] + ".";
                        }
                        else
                        {
                            rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName] + "' is now in your workspace for " +
                                oSMSContentValues[sActionTypeName] + "." +
                                (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "");
                        }
                        break;
                    case CEnumerator.Mail.MailOperationList.RESOURCES_MODIFIED:
                        rsSMSContent = "The workflow resources of " + oSMSContentValues[sDocTypename] + " '" +
                        oSMSContentValues[sNumberTypeName] + "' is now changed. This is for your " + oSMSContentValues[sActionTypeName] + "." + (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "");
                        break;
                    case CEnumerator.Mail.MailOperationList.DocumentCompleted:
                        // The verb is "closed" when STAGE APPROVAL TYPE converts to
                        // SkipWithoutApproval, and "completed" otherwise. An ACTION equal to
                        // Workflow.Action.FYI adds a line saying the item in the reader's
                        // workspace is now activated. Both keys are optional here, but
                        // Convert.ToInt32 throws on non-numeric text.
                        rsSMSContent = "'" + sUserName + "' has " + (oSMSContentValues.ContainsKey(sApprProcessTypeName)
                            && Convert.ToInt32(oSMSContentValues[sApprProcessTypeName]) == (int)CEnumerator.WorkflowApprovalType.SkipWithoutApproval ? "closed" : "completed") +
                            " the " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName] + "'." +
                            (oSMSContentValues.ContainsKey(sActionTypeName)
                            && Convert.ToInt32(oSMSContentValues[sActionTypeName]) == (int)CEnumerator.Workflow.Action.FYI
                            ? "\nThe " + oSMSContentValues[sDocTypename] + " in your workspace is now activated." : "")
                            + (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "");
                        break;
                    case CEnumerator.Mail.MailOperationList.WFReDirect:
                        if (bIsMultiple)
                        {
                            rsSMSContent = "Multiple " + oSMSContentValues[sDocTypename] + "s are redirected to your workspace for " + oSMSContentValues[sActionTypeName] + ".";
                        }
                        else
                        {
                            rsSMSContent = "The " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName] + "' is redirected to your workspace for " + oSMSContentValues[sActionTypeName]
                                + "." + (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID : " + oSMSContentValues[sProjectNameTypeName] : "");
                        }
                        break;
                    case CEnumerator.Mail.MailOperationList.AckNotification:
                        {
                            // When WF OPERATION is present and differs from the StopWorkflow code,
                            // the text says the item was removed. When the key is absent or holds
                            // that code, the text says the item was acknowledged by sUserName, in
                            // singular or plural form.
                            if (oSMSContentValues.ContainsKey(sOperationName)
                                && !oSMSContentValues[sOperationName].Equals(((int)CEnumerator.Workflow.Operations.StopWorkflow).ToString()))
                            {
                                rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " '" + oSMSContentValues[sNumberTypeName] + "' is now removed from your workspace." +
                                (oSMSContentValues[sProjectNameTypeName].Length > 0 ? "\nPROJECT ID: " + oSMSContentValues[sProjectNameTypeName] : "");
                            }
                            else
                            {
                                if (!bIsMultiple)
                                {
                                    rsSMSContent = "A " + oSMSContentValues[sDocTypename] + " has been removed from your workspace as it was acknowledged by " + sUserName + ".";
                                }
                                else
                                {
                                    rsSMSContent = "Multiple " + oSMSContentValues[sDocTypename] + " are removed from your workspace as they are acknowledged by " + sUserName + ".";
                                }
                            }
                            break;
                        }
                }

                // Reached only when no step threw, including for notification types that have no
                // case in the switch.
                eRet = CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception exc)
            {
                ////Catch all errors from this process
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                oDsSMS = null;
                oDsTemp = null;
                // Setting the parameter to null clears only this method's reference. A
                // caller-supplied dictionary keeps the keys added above.
                oSMSContentValues = null;
                // Exiting is traced on every path, including the early return after an empty
                // query.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
                oDbMgr = null;
                oSQLs = null;
                oTools = null;
                oMessageFields = null;
                oSQLFields = null;
            }

            return eRet;
        }
    }
}
