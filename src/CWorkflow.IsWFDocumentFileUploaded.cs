/*
 * Runs an automatic route for a workflow run and checks whether a workflow object's document query
 * comes back empty. ProcessAutoRoute reads RUN_ID and ROUTING_ID from the caller's INPUT_MAIN row
 * and loads the latest stage. If the current login is not among that stage's users, it adds that
 * login for the duration of the route. It then builds a send dataset from the configured routing
 * details, executes the route and increments the auto-close attempt counter. When no route is
 * configured or routing fails, it fills the caller's mail dataset so the senders can be notified.
 * IsWFDocumentFileUploaded runs a single document query and returns a flag based on its row count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;



namespace PelvaNix
{
  public partial class CWorkflow
    {
        #region Route Autorouting
        /// <summary>
        /// Returns Failure on every path except the one that reaches the final success assignment
        /// near the end, so early returns hand back the still-initial Failure value. oDsMail is
        /// passed by reference and is only replaced when a notification mail is prepared, in the
        /// no-auto-route branch or the route-failure branch, and both of those still return
        /// Failure.
        /// </summary>
        private ReturnCode ProcessAutoRoute(DataSet oDsInput, ref DataSet oDsMail)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            ReturnCode eReturnCodeRoute = ReturnCode.Failure;
            ReturnCode eReturnCodeAutoRoute = ReturnCode.Failure;
            CMail oMailBiz = null;
            CDBManager oDBMgr = null;
            DataSet oDsObj = null;
            DataSet oDsAssignedUsers = null;
            DataSet oInDs = null;
            DataSet oDsRoutDtls = null;
            DataSet oDsAutoRoute = null;
            DataSet oDsMandatory = null;
            DataSet oDsParm = null;
            DataRow oDr = null;
            DataRow[] oDrMandatoryRes = null;
            DataRow oRow = null;
            DataRow oMandatoryRow = null;
            List<string> sInput = null;
            string sSQL = string.Empty;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            string oObjectType = string.Empty;
            string sParams = string.Empty;
            string sNucleusWhere = string.Empty;
            int nRunId = 0;
            int nRoutingId = 0;
            int nStageId = -1;
            int nOperationType = -1;
            int nObjectId = 0;
            bool bAssignUserToRunResFlag = false;
            MailHeader oMailHeader = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // TryParse failure is treated as missing input, for example a RUN_ID of "" or
                // "abc". If Tables.Count is above zero but INPUT_MAIN is absent or has no rows,
                // the indexing throws instead. The outer catch then logs it under PROCESS_ROUTE
                // rather than this message.
                if (oDsInput == null ||
                    oDsInput.Tables.Count == 0 ||
                    (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunId)) ||
                    (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRoutingId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,
                                                                         (int)WorkflowMessages.RUN_ID_AND_ROUTING_ID_MISSING), CUtility.BlankString,
                                                                         CUtility.NullInteger, CUtility.NullInteger, CUtility.BlankString, 1, null,
                                                                         CEnumerator.MessageType.ERROR, CUtility.NullInteger,
                                                                        ReturnCode.Failure, null);

                    return ReturnCode.Failure;
                }

                sInput = new List<string>();
                sInput.Add(nRunId.ToString());
                sInput.Add(nRoutingId.ToString());

                // Only the first row of this result is used, and its STAGE_ID, OBJECT_TYPE,
                // STAGE_NAME and OBJECT_ID columns are read later when building mail, so the
                // filtered field list must keep all four.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                                       .LATEST_ROUTE_DETAILS, sInput), "STAGE_ID,OBJECT_TYPE,STAGE_NAME,OBJECT_ID");

                oDBMgr = new CDBManager(ref moBaton);
                oDsObj = new DataSet();
                oDsObj = oDBMgr.GetData(sSQL);
                if (oDsObj != null && oDsObj.Tables.Count > 0 && oDsObj.Tables[0].Rows.Count > 0)
                {
                    // nStageId starts at -1, but if STAGE_ID does not parse, TryParse sets it to
                    // 0, and that 0 is what the assignment query and any resource row receive.
                    Int32.TryParse(oDsObj.Tables[0].Rows[0]["STAGE_ID"].ToString(), out nStageId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,
                                                                         (int)WorkflowMessages.LATEST_ROUTE_DETAILS_NOT_FOUND), CUtility.BlankString,
                                                                         CUtility.NullInteger, CUtility.NullInteger, CUtility.BlankString, 1, null,
                                                                         CEnumerator.MessageType.ERROR, CUtility.NullInteger,
                                                                        ReturnCode.Failure, null);

                    return eReturnCodeAutoRoute;
                }

                // Check whether the current user is assigned to the stage_details or not if not assign this user to the stage_details. 
                sInput = new List<string>();
                sInput.Add(nRunId.ToString());
                sInput.Add(nStageId.ToString());
                // The query takes the run id and the stage id just read, in that order, and
                // returns the LOGIN_NAME values assigned to that stage of the run.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                                           .CHK_USER_ASSIGNED_TO_AUTO_ROUTE_STAGE, sInput), "LOGIN_NAME");

                oDsAssignedUsers = new DataSet();
                oDsAssignedUsers = oDBMgr.GetData(sSQL);

                if (oDsAssignedUsers != null && oDsAssignedUsers.Tables.Count > 0 && oDsAssignedUsers.Tables[0].Rows.Count > 0)
                {
                    // Single quotes in the login are doubled so the DataTable filter stays a valid
                    // string literal, for example ab'c becomes 'ab''c'. A null login is matched as
                    // the empty string.
                    oDrMandatoryRes = oDsAssignedUsers.Tables[0].Select("LOGIN_NAME ='" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'");
                    // if the user is not mandtory, then add the user who initiated the route as Mandatory resource for this stage 
                    if (oDrMandatoryRes == null || oDrMandatoryRes.Length == 0)
                    {
                        // This flag is the only signal for the cleanup block after a successful
                        // route to demote and remove the login added here. If it is not set, the
                        // cleanup leaves run resources alone.
                        bAssignUserToRunResFlag = true;
                        eReturnCodeRoute = GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources, ref oInDs);

                        // The modify-resource input schema must be obtained before rows can be
                        // built; on failure the method stops with Failure before touching the
                        // database.
                        if (eReturnCodeRoute == ReturnCode.Failure)
                            return eReturnCodeAutoRoute;

                        // These columns are added only if the modify-stage-resource input schema lacks them.
                        // SKIP_REASSIGN_SECURITY = 1 lets the reassignment run without the usual
                        // reassign check, and ROUTING_COMMENTS_ID marks the comment as an
                        // auto-send assignment.
                        if (!oInDs.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                            oInDs.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));

                        if (!oInDs.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                            oInDs.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));

                        // The INPUT_MAIN row and the INPUT_RESOURCES row both carry PROCESS_ID 1.
                        // MAIL_REQUIRED 0 is set on the main row, and the routing comment text and
                        // id label this assignment as made for auto send.
                        oMandatoryRow = oInDs.Tables["INPUT_MAIN"].NewRow();
                        oMandatoryRow["PROCESS_ID"] = 1;
                        oMandatoryRow["RUN_ID"] = nRunId;
                        oMandatoryRow["STAGE_ID"] = nStageId;
                        oMandatoryRow["ROUTING_COMMENTS"] = "User reassigned for auto send";
                        oMandatoryRow["MAIL_REQUIRED"] = 0;
                        oMandatoryRow["SKIP_REASSIGN_SECURITY"] = 1;
                        oMandatoryRow["ROUTING_COMMENTS_ID"] = (int)CEnumerator.RoutingComments.USER_ASSIGNED_FOR_AUTO_SEND;
                        oInDs.Tables["INPUT_MAIN"].Rows.Add(oMandatoryRow);

                        // The current login is added as a NOTIFY_TODO resource with
                        // ADD_UPDATE_DELETE_REOPEN 0. The cleanup later changes this same user to
                        // NOTIFY_ONLY and deletes the auto-send assignment.
                        oMandatoryRow = oInDs.Tables["INPUT_RESOURCES"].NewRow();
                        oMandatoryRow["PROCESS_ID"] = 1;
                        oMandatoryRow["LOGIN_NAME"] = moBaton.msLoginName;
                        oMandatoryRow["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.RouteResourceType.NOTIFY_TODO;
                        oMandatoryRow["ADD_UPDATE_DELETE_REOPEN"] = 0;
                        oInDs.Tables["INPUT_RESOURCES"].Rows.Add(oMandatoryRow);

                        oInDs.AcceptChanges();

                        // If this modification fails, nothing has been routed yet and the method
                        // returns Failure; messages from WFOperations are left to that operation.
                        eReturnCodeRoute = WFOperations(CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE, ref oInDs);

                        if (eReturnCodeRoute == ReturnCode.Failure)
                            return eReturnCodeAutoRoute;
                    }
                }
                else
                {
                    // An empty or missing assigned-users result is reported with the same
                    // LATEST_ROUTE_DETAILS_NOT_FOUND message as a missing route, so the two cases
                    // cannot be told apart from the message alone.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,
                                                                         (int)WorkflowMessages.LATEST_ROUTE_DETAILS_NOT_FOUND), CUtility.BlankString,
                                                                         CUtility.NullInteger, CUtility.NullInteger, CUtility.BlankString, 1, null,
                                                                         CEnumerator.MessageType.ERROR, CUtility.NullInteger,
                                                                        ReturnCode.Failure, null);

                    return eReturnCodeAutoRoute;
                }

                // CollectInfoForRouting fills oDsRoutDtls. The code below reads its WF_DETAILS,
                // STAGE_DETAILS, MAIL_DETAILS and RESOURCE_DETAILS tables, always from row 0
                // except for the resource loop.
                if (CollectInfoForRouting(nRoutingId, ref oDsRoutDtls) == ReturnCode.Failure)
                    return eReturnCodeAutoRoute;

                // Where no auto route is configured prepare the mail to users who sent it
                if (oDsRoutDtls == null || oDsRoutDtls.Tables.Count <= 2 ||
                    !oDsRoutDtls.Tables.Contains("RESOURCE_DETAILS") ||
                    oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows.Count <= 0)
                {
                    sInput = new List<string>();
                    sInput.Add(nRoutingId.ToString());

                    oDsMandatory = new DataSet();

                    // GET_MANDATORY_RESOURCES is keyed only by the routing id. Its SENT_BY column
                    // supplies the mail recipients, and with no rows no mail is built, but the
                    // AUTO_ROUTE_NOT_EXIST message below is still logged.
                    oDsMandatory = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                                           .GET_MANDATORY_RESOURCES, sInput));

                    if (oDsMandatory != null && oDsMandatory.Tables.Count > 0 && oDsMandatory.Tables[0].Rows.Count > 0)
                    {
                        sNucleusWhere = oDsObj.Tables[0].Rows[0]["STAGE_NAME"].ToString();
                        oObjectType = oDsObj.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();

                        CUtility oUtility = new CUtility(ref moBaton);

                        // The OBJECT_TYPE text from the latest route details is converted here to
                        // the integer written into the mail's OBJECT_TYPE column.
                        nOperationType = oUtility.GetNucleusObjectAgainstClientObject(CUtility.NullInteger, oObjectType);

                        Int32.TryParse(oDsObj.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjectId);

                        oMailHeader = new MailHeader();

                        oMailHeader.OBJECT_ID = new List<int> { nRoutingId };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.Operations.Route;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.Mail.MailSubOperationId.WF_AUTO_SEND_MAIL_FROM_BIZ;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Auto_Route;

                        oMailBiz = new CMail(ref moBaton);
                        // GetDefaultMail fills sSubject and sMessage by reference from a header
                        // that identifies the routing id, the Route operation and the auto-route
                        // content type.
                        oMailBiz.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                        oMailBiz = new CMail(ref moBaton);

                        // The caller's oDsMail reference is replaced here, so whatever it held
                        // before is dropped once a notification is prepared.
                        oDsMail = new DataSet();

                        // The SendMail input schema supplies INPUT_MAIN and
                        // INPUT_MAIL_RECIPIENTS_INTERNAL. If it cannot be loaded, the method
                        // returns Failure and oDsMail is left as an empty DataSet.
                        eReturnCode = oMailBiz.GetInputSchema(CEnumerator.Mail.Operations.SendMail, ref oDsMail);

                        if (eReturnCode != ReturnCode.Success)
                        {
                            return eReturnCodeAutoRoute;
                        }

                        oDr = oDsMail.Tables["INPUT_MAIN"].NewRow();
                        oDr["PROCESS_ID"] = 1;
                        oDr["SUBJECT"] = sSubject;
                        oDr["MESSAGE"] = sMessage;
                        oDr["OBJECT_ID"] = nObjectId;
                        oDr["OBJECT_TYPE"] = nOperationType;
                        oDr["PRIORITY"] = 0;
                        oDr["OPERATION_ID"] = (int)CEnumerator.Operations.Route;
                        oDr["EXT_MAIL_TYPE"] = 1;
                        oDsMail.Tables["INPUT_MAIN"].Rows.Add(oDr);

                        // Each mandatory-resource row becomes one To recipient. Duplicate SENT_BY
                        // values produce duplicate recipient rows because nothing here removes
                        // them.
                        for (int nCnt = 0; nCnt < oDsMandatory.Tables[0].Rows.Count; nCnt++)
                        {
                            oDr = oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            oDr["PROCESS_ID"] = 1;
                            oDr["LOGIN_NAME"] = oDsMandatory.Tables[0].Rows[nCnt]["SENT_BY"].ToString();
                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.To;
                            oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                        }

                        oDsMail.AcceptChanges();
                    }

                    // This error is added whether or not a mail was prepared, so a caller can send
                    // oDsMail and still see AUTO_ROUTE_NOT_EXIST in the messages.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,
                                                                         (int)WorkflowMessages.AUTO_ROUTE_NOT_EXIST), CUtility.BlankString,
                                                                         CUtility.NullInteger, CUtility.NullInteger, CUtility.BlankString, 1, null,
                                                                         CEnumerator.MessageType.ERROR, CUtility.NullInteger,
                                                                        ReturnCode.Failure, null);

                    return eReturnCodeAutoRoute;
                }

                oDsAutoRoute = new DataSet();

                // The return code of GetInputSchema is not checked here. The row writes below
                // assume the send (route) schema contains INPUT_MAIN, INPUT_STAGES and
                // INPUT_RESOURCES.
                GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_Send, ref oDsAutoRoute);

                oRow = oDsAutoRoute.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["RUN_ID"] = nRunId;
                oRow["ROUTING_ID"] = nRoutingId;
                // ROUTING_SUB_ID comes from the first WF_DETAILS row. It is later copied into the
                // caller's INPUT_MAIN and used as a key for the cleanup statements.
                oRow["ROUTING_SUB_ID"] = oDsRoutDtls.Tables["WF_DETAILS"].Rows[0]["ROUTING_SUB_ID"];

                oDsAutoRoute.Tables["INPUT_MAIN"].Rows.Add(oRow);
                oDsAutoRoute.AcceptChanges();

                // Handling Stages
                if (!oDsAutoRoute.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                    oDsAutoRoute.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));

                // Only the first STAGE_DETAILS row is routed. Its APPROVAL_OF_PARALLEL_STAGES
                // value is stored as APPROVAL_OF_STAGE for the send operation.
                oRow = oDsAutoRoute.Tables["INPUT_STAGES"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["STAGE_ID"] = oDsRoutDtls.Tables["STAGE_DETAILS"].Rows[0]["STAGE_ID"];
                oRow["APPROVAL_OF_STAGE"] = oDsRoutDtls.Tables["STAGE_DETAILS"].Rows[0]["APPROVAL_OF_PARALLEL_STAGES"];
                oRow["STAGE_TYPE"] = oDsRoutDtls.Tables["STAGE_DETAILS"].Rows[0]["STAGE_TYPE"];

                // Checking blank values for a missing mail
                if (oDsRoutDtls.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"].ToString().Length != 0)
                {
                    oRow["TASK_FOR_NEXT_STAGE"] = oDsRoutDtls.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                    oRow["TASK_FOR_NEXT_STAGE_CC_USER"] = oDsRoutDtls.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                }
                else
                {
                    oRow["TASK_FOR_NEXT_STAGE"] = "Auto send";
                    oRow["TASK_FOR_NEXT_STAGE_CC_USER"] = "Auto send";
                }

                oRow["IS_FINAL_TRANSMITTAL"] = (int)CEnumerator.MakeSelection.NO;

                // ROUTING_COMMENTS_ID is set only in the fallback branch. When MAIL_DETAILS
                // supplies a message, that column keeps its default for the row.
                if (oDsRoutDtls.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"].ToString().Length != 0)
                {
                    oRow["ROUTING_COMMENTS"] = oDsRoutDtls.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"];
                }
                else
                {
                    oRow["ROUTING_COMMENTS"] = "Auto send";
                    oRow["ROUTING_COMMENTS_ID"] = (int)CEnumerator.RoutingComments.AUTO_SEND_COMMENT;
                }

                oDsAutoRoute.Tables["INPUT_STAGES"].Rows.Add(oRow);
                oDsAutoRoute.AcceptChanges();

                // Handling Resources
                for (int nCnt = 0; nCnt < oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows.Count; nCnt++)
                {
                    oRow = oDsAutoRoute.Tables["INPUT_RESOURCES"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["STAGE_ID"] = oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows[nCnt]["STAGE_ID"];
                    oRow["LOGIN_NAME"] = oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows[nCnt]["LOGIN_NAME"];
                    oRow["RESOURCE_TYPE"] = oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows[nCnt]["ROUTE_SUB_TYPE"];
                    oRow["SEQUENCE"] = oDsRoutDtls.Tables["RESOURCE_DETAILS"].Rows[nCnt]["SEQUENCE"];
                    oDsAutoRoute.Tables["INPUT_RESOURCES"].Rows.Add(oRow);
                }

                oDsAutoRoute.AcceptChanges();

                // Performing Auto route
                eReturnCodeRoute = ProcessRoute(oDsAutoRoute, CEnumerator.Workflow.Operations.RouteComplete_Execution);

                // Increasing Auto close Attempt by one irrespective of operation successful or failure

                oDsParm = new DataSet();
                // The value is passed as the text AUTO_CLOSE_ATTEMPT + 1 with the ExpressionStart
                // operator, so the increment is built from the stored column. For example, a
                // stored 2 becomes 3.
                CSQLManager.MakeParm(ref oDsParm, "AUTO_CLOSE_ATTEMPT", CEnumerator.DBManager.DataTypes.Integer, "AUTO_CLOSE_ATTEMPT + 1", CEnumerator.DBManager.DBOperators.ExpressionStart);
                sParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);

                sInput = new List<string>();
                sInput.Add(sParams);
                sInput.Add(nRunId.ToString());

                sInput.Add(nRoutingId.ToString());
                // The statement is filled with the SET text, the run id and the routing id, in
                // that order.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs.UPDATE_AUTO_CLOSE_ATTEMPT_IN_WF_DETAILS, sInput);

                // A failed counter update returns Failure even if the route itself succeeded, and
                // in that case the later cleanup of a temporarily added user is not reached.
                if (oDBMgr.ExecuteSQL(sSQL) == ReturnCode.Failure)
                {
                    return eReturnCodeAutoRoute;
                }


                // This branch builds the same notification as the no-auto-route branch, using the
                // same mandatory resources and the same mail header. It does not add
                // AUTO_ROUTE_NOT_EXIST and leaves ProcessRoute's own messages as they are.
                if (eReturnCodeRoute == ReturnCode.Failure) // Auto routing operation failed prepare the mail notification to the user
                {
                    // Prepare the mail to mandatory resources
                    sInput = new List<string>();
                    sInput.Add(nRoutingId.ToString());

                    oDsMandatory = new DataSet();

                    oDsMandatory = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                                           .GET_MANDATORY_RESOURCES, sInput));

                    if (oDsMandatory != null && oDsMandatory.Tables.Count > 0 && oDsMandatory.Tables[0].Rows.Count > 0)
                    {
                        sNucleusWhere = oDsObj.Tables[0].Rows[0]["STAGE_NAME"].ToString();

                        oObjectType = oDsObj.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();

                        CUtility oUtility = new CUtility(ref moBaton);

                        nOperationType = oUtility.GetNucleusObjectAgainstClientObject(CUtility.NullInteger, oObjectType);

                        Int32.TryParse(oDsObj.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjectId);

                        oMailHeader = new MailHeader();

                        oMailHeader.OBJECT_ID = new List<int> { nRoutingId };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.Operations.Route;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.Mail.MailSubOperationId.WF_AUTO_SEND_MAIL_FROM_BIZ;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Auto_Route;

                        oMailBiz = new CMail(ref moBaton);
                        oMailBiz.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                        oMailBiz = new CMail(ref moBaton);

                        oDsMail = new DataSet();

                        eReturnCode = oMailBiz.GetInputSchema(CEnumerator.Mail.Operations.SendMail, ref oDsMail);

                        if (eReturnCode != ReturnCode.Success)
                        {
                            return eReturnCodeAutoRoute;
                        }

                        oDr = oDsMail.Tables["INPUT_MAIN"].NewRow();
                        oDr["PROCESS_ID"] = 1;
                        oDr["SUBJECT"] = sSubject;
                        oDr["MESSAGE"] = sMessage;
                        oDr["OBJECT_ID"] = nObjectId;
                        oDr["OBJECT_TYPE"] = nOperationType;
                        oDr["PRIORITY"] = 0;
                        oDr["OPERATION_ID"] = (int)CEnumerator.Operations.Route;
                        oDr["EXT_MAIL_TYPE"] = 1;
                        oDsMail.Tables["INPUT_MAIN"].Rows.Add(oDr);

                        for (int nCnt = 0; nCnt < oDsMandatory.Tables[0].Rows.Count; nCnt++)
                        {
                            oDr = oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            oDr["PROCESS_ID"] = 1;
                            oDr["LOGIN_NAME"] = oDsMandatory.Tables[0].Rows[nCnt]["SENT_BY"].ToString();
                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.To;
                            oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                        }

                        oDsMail.AcceptChanges();
                    }
                    return eReturnCodeAutoRoute;
                }

                // Set clean up of this user for this run at auto route completion
                try
                {
                    // The sub id and the stage, resource and mail tables of the send dataset are
                    // written back into the caller's input, so the caller can see what was routed.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_SUB_ID"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_SUB_ID", typeof(int));

                    // The caller's first INPUT_MAIN row receives the ROUTING_SUB_ID used by the
                    // send, and the column is added first if that table lacks it.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"] = oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"];

                    oDsInput.Merge(oDsAutoRoute.Tables["INPUT_STAGES"]);
                    oDsInput.Merge(oDsAutoRoute.Tables["INPUT_RESOURCES"]);
                    oDsInput.Merge(oDsAutoRoute.Tables["INPUT_MAIL"]);

                    // Only a user added earlier in this call is handled. It is first set to
                    // NOTIFY_ONLY with GUIDED_UNGUIDED 0 for this run, routing id and sub id, and
                    // then its auto-send assignment is deleted.
                    if (bAssignUserToRunResFlag)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Workflow.RouteResourceType.NOTIFY_ONLY).ToString(), CEnumerator.DBManager.DBOperators.ExpressionStart);
                        CSQLManager.MakeParm(ref oDsParm, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.ExpressionStart);
                        sParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);

                        sInput = new List<string>();
                        sInput.Add(sParams);
                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString());
                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString());
                        // The SET text comes first, then RUN_ID, ROUTING_ID and ROUTING_SUB_ID
                        // taken from the send dataset's main row; the delete below uses the same
                        // three keys without the SET text.
                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                              .UPDATE_RUN_RESOURCES_ASSIGNED_FOR_AUTO_ROUTE, sInput);

                        // The results of both cleanup statements are not checked, so their failure
                        // does not change the returned code.
                        oDBMgr.ExecuteSQL(sSQL);

                        sInput = new List<string>();

                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString());
                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString());
                        sInput.Add(oDsAutoRoute.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (long)WorkflowSQLs
                                             .DELETE_USER_ASSIGNED_FOR_AUTO_SEND_IN_RUN_RESOURCES, sInput);

                        oDBMgr.ExecuteSQL(sSQL);
                    }
                }
                catch
                {
                    // Continue silently
                }

                // This is the only assignment of Success, reached only after the route and the
                // counter update both succeed.
                eReturnCodeAutoRoute = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The exception message becomes the PROCESS_ROUTE message parameter. The method
                // then falls through to the final return with Failure, because Success was not yet
                // set.
                List<string> sMsgParams = new List<string>();
                sMsgParams.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,
                    (int)WorkflowMessages.PROCESS_ROUTE, sMsgParams, (int)CEnumerator.MessageType.ERROR),
                    CUtility.BlankString,
                    CUtility.NullInteger, CUtility.NullInteger, CUtility.BlankString, (int)CEnumerator.MessageType.ERROR, null,
                    CEnumerator.MessageType.ERROR, CUtility.NullInteger,
                    CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, and logs function exit before
                // clearing local references. oDsMail is not cleared, so a mail prepared for the
                // caller survives.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiag = null;
                oMailBiz = null;
                oDsObj = null;
                oDsAssignedUsers = null;
                oInDs = null;
                oDsRoutDtls = null;
                oDsAutoRoute = null;
                oDrMandatoryRes = null;
                oMandatoryRow = null;
                oDr = null;
                oRow = null;
                sInput = null;
            }
            return eReturnCodeAutoRoute;
        }
        #endregion

        #region Check whether Doc is uploaded or not For WF
        /// <summary>
        /// Returns true only when the document query yields at least one table whose first table
        /// has zero rows. It returns false when rows exist or when the result is null or has no
        /// tables.
        /// </summary>
        public bool IsWFDocumentFileUploaded(int iObjectId, CEnumerator.Objects eObjectType, ref DataSet oDsDocDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            bool bIsFileUploaded = false;
            List<string> sInput = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                // An object id of zero or below throws NucleusException with
                // DOC_DETAILS_CNT_NOT_BE_ZERO. With no catch here, it reaches the caller after the
                // finally block runs.
                if (iObjectId > 0)
                {
                    sInput = new List<string>();
                    sInput.Add(iObjectId.ToString());
                    // The object type enum is passed as its integer value, after the object id, as
                    // the second query argument.
                    sInput.Add(((int)eObjectType).ToString());

                    oDbMgr = new CDBManager(ref moBaton);
                    oDsDocDetails = oDbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow,
                        (long)WorkflowSQLs.GET_DOC_INFORMATION, sInput));

                    // For example, a first table with zero rows gives true, and one with two rows
                    // gives false.
                    if (oDsDocDetails != null && oDsDocDetails.Tables.Count > 0 && oDsDocDetails.Tables[0].Rows.Count == 0)
                        bIsFileUploaded = true;
                    else
                        bIsFileUploaded = false;
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)
                        WorkflowMessages.DOC_DETAILS_CNT_NOT_BE_ZERO));
            }
            finally
            {
                // Runs on return and on the thrown exception, and logs function exit before the
                // locals are cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiag = null;
                // The reference parameter is set to null here, so on every exit the caller's
                // oDsDocDetails is null, and only the returned flag carries the result.
                oDsDocDetails = null;
                oDbMgr = null;
                sInput = null;
            }
            return bIsFileUploaded;
        }
        #endregion
    }

}
