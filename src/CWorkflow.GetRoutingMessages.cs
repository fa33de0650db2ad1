/*
 * Builds the subject, routing message and CC text for one workflow step and writes them back into
 * the caller's INPUT_MAIN row. The ids, operation and free-text message come from row 0 of
 * INPUT_MAIN, and the operation picks a branch. One branch looks up a workflow-specific mail in
 * the WF SQL bank and runs it through CUtility.MessageInterpreter; the others ask
 * CMail.GetDefaultMail for a template chosen by operation, object type and team. Fallbacks then
 * fill an empty route message through RoutingMessage and an empty subject from stage names or
 * fixed text. The results go into ROUTE_SUBJECT, ROUTE_MESSAGE, CC_MESSAGE and MAIL_TYPE, which
 * are created when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace PelvaNix {
    public partial class CWorkflow {
        /// <summary>
        /// Returns Passed only after the four output columns of row 0 have been written. It returns
        /// Failed when oDsInput is null, when ValidateDataRoutingMessages fails, or when anything
        /// throws; in the throwing case the exception text is appended to moBaton.Messages. The
        /// DataSet is changed in place: columns may be added to INPUT_MAIN and row 0 is
        /// overwritten, so the caller reads the results from the same object it passed in.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetRoutingMessages(ref DataSet oDsInput) {
            #region MUST BE ALL CLASSES' FIRST
            // Start is signalled at the top of the try and Stop in finally, so every exit is
            // bracketed by the pair, including the early validation return and a thrown exception.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starts as Failed and is set to Passed only as the last statement of the try. A null
            // input, a validation failure or any exception therefore all leave Failed.
            Wrench_Shared.CEnumerator.ReturnCode iReturn = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            #endregion

            #region MUST BE VARIABLES IN APPLIED HIERARCHY ORDER
            // The step identifiers below are all parsed with int.TryParse. An empty or non-numeric
            // value leaves 0, which the later <= 0 and > 0 tests treat as not supplied.
            int iObjectId = 0;
            int iObjectTyper = 0;
            // Typed view of iObjectTyper. The cast accepts any integer, so a value outside the
            // enum matches none of the WBS_TASK, DOCUMENT or ADHOC_MAIL tests and falls through to
            // the generic handling.
            Wrench_Shared.CEnumerator.Objects eObjectType;
            int iWFTeamId = 0;
            int iOperation = 0;
            // For the piping team the action branch can rewrite this value from Submit to Vendor.
            // Every later use sees the rewritten value, including the interpreter rows, the
            // stage-name lookups and the mail headers.
            int iSourceStageId = 0;
            int iDestinationStageId = 0;
            // Becomes OBJECT_ID in most default mail headers. The Onhold branch may replace a
            // non-positive value with one read from the database.
            int iRoutingId = 0;
            #endregion

            #region MUST BE ALL ENUM'S TYPES
            #endregion

            #region MUST BE ALL CLASSES VARIABLES
            #endregion

            #region DATE VARIABLES
            #endregion

            #region STRING VARIABLES
            // Holds the caller's MESSAGE, or the literal Start when MESSAGE is blank. It becomes
            // the route and CC text only for object types outside the three that get database
            // mail.
            string sMessage = string.Empty;
            string sActionSubject = string.Empty;
            // Text for copied recipients. It stays empty unless a branch sets it, and it is
            // written to CC_MESSAGE even when bDisable blanks the two route fields.
            string sCcMessage = string.Empty;
            // The final routing body. If it is still empty after the operation branches,
            // RoutingMessage is asked to fill it.
            string sRouteMessage = string.Empty;
            // The final subject. If it is still empty after the operation branches, it is built
            // from stage names or a fixed phrase near the end.
            string sRouteSubject = string.Empty;
            string sSourceStage = string.Empty;
            string sDestinationStage = string.Empty;
            string sObjectNo = string.Empty;
            // Working subject and body. They are first filled from the workflow-specific mail in
            // the database. They are then replaced by default-template text when the matching bAdd
            // flag is false, and unconditionally in the Onhold, Redirected and ManagerReAssign
            // branches.
            string sSubject = string.Empty;
            string sContent = string.Empty;
            // Single-slot buffer passed by ref to MessageInterpreter. The text to interpret goes
            // into slot 0, and the interpreted result is read back from slot 0.
            string[] sMessages = new string[1];
            #endregion

            #region INTEGER VARIABLES
            int iSubRoutingId = 0;
            #endregion

            #region LIST VARIABLES
            // Statements collected here are sent together to oDBMgr.GetData. The action branch
            // appends up to three, and each later lookup starts a fresh list holding one
            // statement, so stale statements are never re-run.
            List<string> xSWhere = new List<string>();
            #endregion

            #region DATASET VARIABLES
            // Receives the single-statement lookups of the Onhold routing id and of the stage-name
            // subject. Each use starts from a new DataSet before the query result is assigned.
            DataSet dSResultWorkflowResult = new DataSet();
            // Receives the batched action-mail queries. The table index in the result matches the
            // order in which the statements were appended to xSWhere.
            DataSet dSResultWorkflow = new DataSet();
            DataSet dSParam;
            // Reused for both rows of each interpreter parameter set, one row in table 0 and one
            // in table 1.
            DataRow oDrNew = null;
            #endregion

            #region CLASS
            // Assigned just before the branches, but still nulled in finally, which is why both
            // are declared outside the try.
            Wrench_Utilities.CDBManager oDBMgr;
            CUtility oUtility;
            #endregion

            #region CUSTOM VARIABLES
            // Set when any workflow-specific mail row is chosen, and it alone decides MAIL_TYPE: 1
            // when true, 0 otherwise. The default-template paths never set it.
            bool bIsApproval = false;
            Wrench_DataContract.Mail.MailHeader oMailHeader = null;
            // Shared by every branch. GetDefaultMail returns its template through the two ref
            // strings sRouteMessageSubject and sRouteMessageContent.
            CMail oCMail = new CMail(ref moBaton);
            // Source stage used in the second and third action queries. It equals iSourceStageId
            // except for the piping team, where it is forced to -1.
            int iSrcStageAction;
            // When true, ROUTE_SUBJECT and ROUTE_MESSAGE are written empty. It is set for
            // OnHoldCompleted and ManagerReAssign when there is no positive routing id.
            bool bDisable = false;
            // Stay true unless the workflow-specific mail was found with a blank subject or body.
            // A false flag makes the default-mail cases copy the template subject or body into the
            // working value, and it also forces the default lookup for Finish.
            bool bAddSubject = true;
            bool bAddMessage = true;
            // Outputs of GetDefaultMail. They keep the last template fetched, and stay empty when
            // no object-type case built a header.
            string sRouteMessageSubject = string.Empty;
            string sRouteMessageContent = string.Empty;
            // The RESPONSE value, passed as the last parameter of query 163. It stays 0 when
            // RESPONSE is DBNull, empty or not numeric.
            int iDays = 0;
            #endregion

            try {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                // A null input skips all work, and the method returns Failed without adding a
                // message to the baton.
                if (oDsInput != null) {

                    #region Validate
                    // Returning from inside the try still runs finally, so the diagnostic Stop and
                    // the cleanup happen for a failed validation too.
                    if (ValidateDataRoutingMessages(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed) {
                        return Wrench_Shared.CEnumerator.ReturnCode.Failed;
                    }
                    #endregion

                    #region Extract Information
                    // does not change through the workflow
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    // Every read below takes row 0 of INPUT_MAIN and ignores any later rows; the
                    // same row receives the outputs at the end.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectTyper);
                    eObjectType = (Wrench_Shared.CEnumerator.Objects)iObjectTyper;

                    // The team id decides both the piping-specific query and template variants
                    // and, through comparisons with Teams.PIPING, whether several default texts
                    // apply at all.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                    // The operation code selects the branch below. A value matching none of the
                    // listed operations skips every branch and reaches only the generic fallbacks.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out iOperation);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestinationStageId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                    // Carried only into the interpreter parameter rows, next to the routing id.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iSubRoutingId);
                    // The DBNull and length checks make RESPONSE optional. When it is missing,
                    // iDays keeps its initial 0.
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString().Length > 0) {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString(), out iDays);
                    }

                    // Trim is used only to decide whether MESSAGE is blank; a non-blank MESSAGE is
                    // kept with its original spacing. For example, a value of three spaces gives
                    // Start, while ' Hi ' stays ' Hi '.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Trim().Length == 0) {
                        sMessage = "Start";
                    } else {
                        sMessage = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();
                    }
                    #endregion

                    #region Get The Task Archetype
                    // Created here for use by the operation branches and by the stage-name subject
                    // fallback further down.
                    oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
                    oUtility = new CUtility(ref moBaton);

                    // These four operations share one path: try a workflow-specific mail from the
                    // database, then fall back to a default template chosen per operation. Onhold,
                    // Offhold, Redirected and ManagerReAssign each have their own branch below.
                    if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Start ||
                        iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.OnHoldCompleted ||
                        iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Finish ||
                        iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.StageProcessUpdate) {

                        #region Action Message
                        // Also reset to action right before RoutingMessage is called further down.
                        sActionSubject = "action";

                        // Only these three object types get database mail lookups. Any other type
                        // takes the else branch, where both the route text and the CC text are the
                        // caller's message.
                        if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK ||
                            eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT ||
                            eObjectType == Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL
                            ) {
                            #region Default Action Message
                            // Workflow specific message first, else the default '<<For your Action/Information>>' message
                            List<string> lDefaultActionMessageList = new List<string>();
                            // Parameters for query 81: object type, object id clamped to 0, source
                            // stage or -1 when not positive, a comparison operator, and the
                            // destination. The operator and value pair covers both cases: a
                            // destination of 7 gives '=' and '7', while a destination of 0 gives
                            // '<>' and '0'.
                            lDefaultActionMessageList.Add(((int)eObjectType).ToString()); // Parm 0
                            lDefaultActionMessageList.Add((iObjectId < 0 ? 0 : iObjectId).ToString());    // Parm 1
                            lDefaultActionMessageList.Add((iSourceStageId <= 0 ? -1 : iSourceStageId).ToString());    // Parm 2
                            lDefaultActionMessageList.Add((iDestinationStageId <= 0 ? "<>" : "=").ToString());    // Parm 3
                            lDefaultActionMessageList.Add(iDestinationStageId.ToString());    // Parm 4
                            // Only the statement text is appended here. Nothing runs until GetData
                            // executes the whole batch.
                            xSWhere.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 81, lDefaultActionMessageList));

                            //< 230309 : allow mail sending for pipeline QR > default's the mails for destination used for mail templates when '1' and '2'
                            iSrcStageAction = iSourceStageId;
                            // For the piping team, a destination of Submit with a positive source
                            // stage is moved to Vendor, and the source used by the next two
                            // queries becomes -1. Query 81 was already built with the original
                            // destination, so it and the later queries can carry different
                            // destination ids.
                            if (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                if (iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Submit && iSourceStageId > 0) {
                                    iDestinationStageId = (int)Wrench_Shared.CEnumerator.QRStages.Vendor;
                                }
                                iSrcStageAction = -1;
                            }

                            // Parameters for query 163 use the same clamping rules. They carry the
                            // team, the possibly adjusted source and destination, the object type,
                            // a fixed 1 and iDays. Example: source 0, destination 3 and no
                            // RESPONSE give '-1', '=', '3' in slots 1 to 3 and '0' in slot 6.
                            lDefaultActionMessageList = new List<string>();
                            lDefaultActionMessageList.Add((iWFTeamId < 0 ? 0 : iWFTeamId).ToString()); // Parm 0
                            lDefaultActionMessageList.Add((iSrcStageAction <= 0 ? -1 : iSrcStageAction).ToString());    // Parm 1
                            lDefaultActionMessageList.Add((iDestinationStageId <= 0 ? "<>" : "=").ToString());    // Parm 2
                            lDefaultActionMessageList.Add(iDestinationStageId.ToString());    // Parm 3
                            lDefaultActionMessageList.Add(((int)eObjectType).ToString());    // Parm 4
                            lDefaultActionMessageList.Add((1).ToString());    // Parm 5
                            lDefaultActionMessageList.Add(iDays.ToString());    // Parm 6
                            xSWhere.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 163, lDefaultActionMessageList));

                            //< 230309 : allow mail sending for pipeline QR > default's the mails for destination used for mail templates when '1' and '2'
                            if (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                // For the piping team, query 82 is added only when a source stage
                                // exists or the destination lies beyond Submit. It uses the -1
                                // source, a fixed '=' with '2' as the destination, and a fixed 1.
                                // When it is skipped, the batch has two statements and the
                                // Tables[2] test below fails on its count check.
                                if (iSourceStageId > 0 || iDestinationStageId > (int)Wrench_Shared.CEnumerator.QRStages.Submit) {
                                    lDefaultActionMessageList = new List<string>();
                                    lDefaultActionMessageList.Add(iWFTeamId.ToString()); // Parm 0
                                    lDefaultActionMessageList.Add(iSrcStageAction.ToString());    // Parm 1
                                    lDefaultActionMessageList.Add("=");    // Parm 2
                                    lDefaultActionMessageList.Add("2");    // Parm 3
                                    lDefaultActionMessageList.Add(((int)eObjectType).ToString());    // Parm 4
                                    lDefaultActionMessageList.Add((1).ToString());    // Parm 5
                                    xSWhere.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 82, lDefaultActionMessageList));
                                }
                            }
                            // Runs the batch in one call. The checks below read Tables[0],
                            // Tables[1] and Tables[2] as the results of the first, second and
                            // third statements.
                            dSResultWorkflow = oDBMgr.GetData(xSWhere, false);
                            // With a null result or no tables, both bAdd flags stay true and
                            // sSubject and sContent stay empty, so interpretation and the
                            // action/information split are skipped entirely.
                            if (dSResultWorkflow != null && dSResultWorkflow.Tables.Count > 0) {
                                if (dSResultWorkflow.Tables[0].Rows.Count > 0) {
                                    // The first result wins, and its row is used even when
                                    // MAIL_CONTENT or MAIL_SUBJECT is empty. The second table's
                                    // row is taken only if its SUBJECT or MESSAGE is non-empty,
                                    // and the third only for the piping team. Any chosen row marks
                                    // the mail as an approval type.
                                    sContent = dSResultWorkflow.Tables[0].Rows[0]["MAIL_CONTENT"].ToString();
                                    sSubject = dSResultWorkflow.Tables[0].Rows[0]["MAIL_SUBJECT"].ToString();
                                    bIsApproval = true;
                                } else if (dSResultWorkflow.Tables.Count > 1 && dSResultWorkflow.Tables[1].Rows.Count > 0 &&
                                    (dSResultWorkflow.Tables[1].Rows[0]["SUBJECT"].ToString().Length > 0 || dSResultWorkflow.Tables[1].Rows[0]["MESSAGE"].ToString().Length > 0)) {
                                    // Reached only when the query 81 result had no rows, so a
                                    // workflow-specific row always outranks this one.
                                    sContent = dSResultWorkflow.Tables[1].Rows[0]["MESSAGE"].ToString();
                                    sSubject = dSResultWorkflow.Tables[1].Rows[0]["SUBJECT"].ToString();
                                    bIsApproval = true;
                                } else if (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING && dSResultWorkflow.Tables.Count > 2 && dSResultWorkflow.Tables[2].Rows.Count > 0) {
                                    // search for default mail only if the mail is not found previously
                                    sContent = dSResultWorkflow.Tables[2].Rows[0]["MESSAGE"].ToString();
                                    // The third result is read only when neither earlier table
                                    // supplied a usable row.
                                    sSubject = dSResultWorkflow.Tables[2].Rows[0]["SUBJECT"].ToString();
                                    bIsApproval = true;
                                }

                                #region Messages interpreter - Content
                                // must be in first place
                                sContent = sContent.Replace("<<For your Action/Information>>", "@#$NCS$#@");

                                // A blank body skips interpretation and clears bAddMessage, so a
                                // default-mail case below can take the template body instead.
                                if (!string.IsNullOrWhiteSpace(sContent)) {
                                    sMessages[0] = sContent;
                                    // The interpreter schema has two tables. The first gets
                                    // process, object type, team, both stages and RESPONSE -1; the
                                    // second gets process, object and both routing ids.
                                    // AcceptChanges leaves the new rows in the unchanged state
                                    // before the set is handed over.
                                    dSParam = oUtility.GetSchemaMessageInterpreter();
                                    oDrNew = dSParam.Tables[0].NewRow();
                                    oDrNew["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDrNew["OBJECT_TYPE"] = iObjectTyper;
                                    oDrNew["WF_TEAM_ID"] = iWFTeamId;
                                    oDrNew["SOURCE_STAGE_ID"] = iSourceStageId;
                                    oDrNew["DESTINATION_STAGE_ID"] = iDestinationStageId;
                                    oDrNew["RESPONSE"] = -1;
                                    dSParam.Tables[0].Rows.Add(oDrNew);

                                    oDrNew = dSParam.Tables[1].NewRow();
                                    oDrNew["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDrNew["OBJECT_ID"] = iObjectId;
                                    oDrNew["ROUTING_ID"] = iRoutingId;
                                    oDrNew["ROUTING_SUB_ID"] = iSubRoutingId;
                                    dSParam.Tables[1].Rows.Add(oDrNew);
                                    dSParam.AcceptChanges();

                                    // The action/information marker was swapped for the token
                                    // before this call, so the token passes through interpretation
                                    // and is searched for afterwards.
                                    oUtility.MessageInterpreter(ref sMessages, ref dSParam, null);
                                    // The interpreted text replaces the raw body, and the token
                                    // test further down runs on this interpreted result.
                                    sContent = sMessages[0];
                                } else {
                                    bAddMessage = false;
                                }
                                #endregion

                                #region Messages interpreter
                                // The subject gets the same two-row parameter set, built from a
                                // fresh schema instead of reusing the one passed by ref to the
                                // content call.
                                if (!string.IsNullOrWhiteSpace(sSubject)) {
                                    sMessages[0] = sSubject;
                                    dSParam = oUtility.GetSchemaMessageInterpreter();
                                    oDrNew = dSParam.Tables[0].NewRow();
                                    oDrNew["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDrNew["OBJECT_TYPE"] = iObjectTyper;
                                    oDrNew["WF_TEAM_ID"] = iWFTeamId;
                                    oDrNew["SOURCE_STAGE_ID"] = iSourceStageId;
                                    oDrNew["DESTINATION_STAGE_ID"] = iDestinationStageId;
                                    oDrNew["RESPONSE"] = -1;
                                    dSParam.Tables[0].Rows.Add(oDrNew);

                                    oDrNew = dSParam.Tables[1].NewRow();
                                    oDrNew["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDrNew["OBJECT_ID"] = iObjectId;
                                    oDrNew["ROUTING_ID"] = iRoutingId;
                                    oDrNew["ROUTING_SUB_ID"] = iSubRoutingId;
                                    dSParam.Tables[1].Rows.Add(oDrNew);
                                    dSParam.AcceptChanges();

                                    oUtility.MessageInterpreter(ref sMessages, ref dSParam, null);
                                    // The interpreted subject later becomes the route subject and
                                    // the CC text.
                                    sSubject = sMessages[0];
                                } else {
                                    // No subject provided, the default mail subject is used later
                                    bAddSubject = false;
                                }
                                #endregion

                                // One body is split for two audiences: the token becomes 'For your
                                // Action.' in the route message and 'For your Information.' in the
                                // CC message. Without the token, the body goes to the route
                                // message only and CC stays empty. With no body, CC gets just the
                                // information line.
                                if (!string.IsNullOrWhiteSpace(sContent)) {
                                    if (sContent.Contains("@#$NCS$#@")) {
                                        sRouteMessage = sContent.Replace("@#$NCS$#@", "For your Action.");
                                        sCcMessage = sContent.Replace("@#$NCS$#@", "For your Information.");
                                    } else {
                                        sRouteMessage = sContent;
                                    }
                                } else {
                                    sCcMessage = "For your Information.";
                                }

                                // A non-blank subject becomes both the route subject and the CC
                                // text, replacing any CC body set just above. For example, subject
                                // 'Review X' with a tokenised body ends with CC_MESSAGE 'Review
                                // X'.
                                if (!string.IsNullOrWhiteSpace(sSubject)) {
                                    sRouteSubject = sCcMessage = sSubject;
                                }
                            }
                            #endregion
                        } else {
                            // No database mail exists for these object types, so the caller's
                            // message, or Start, is used for both audiences.
                            sRouteMessage = sCcMessage = sMessage;
                        }

                        // Default templates are fetched for Start, OnHoldCompleted and
                        // StageProcessUpdate every time, but for Finish only when the database
                        // mail lacked a subject or body. An object type outside the three handled
                        // ones still enters here for the non-Finish operations, but no case below
                        // builds a header for it.
                        if (!bAddMessage || !bAddSubject || iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Start || iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.OnHoldCompleted || iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.StageProcessUpdate) {
                            dSParam = new DataSet();
                            // Reads STAGE_NAME from WF_TEAM_STAGE_DET for this team and the
                            // destination stage into sDestinationStage. The source stage name is
                            // read only when a source stage exists.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iDestinationStageId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            oDBMgr.GetFieldValue<string>("WF_TEAM_STAGE_DET", "STAGE_NAME", ref sDestinationStage, dSParam);

                            if (iSourceStageId > 0) {
                                dSParam = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iSourceStageId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                oDBMgr.GetFieldValue<string>("WF_TEAM_STAGE_DET", "STAGE_NAME", ref sSourceStage, dSParam);
                            }

                            // Each case builds a MailHeader for the object type and then fills
                            // only the working values that the database mail left blank. The
                            // default case changes nothing.
                            switch (iOperation) {
                                case (int)Wrench_Shared.CEnumerator.GlobalOperation.Start:
                                    #region Start: Default
                                    #region Task
                                    if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                                        // Start headers carry the object id itself as OBJECT_ID.
                                        // They choose the Pipeline operation for the piping team
                                        // and Task otherwise, with an initiate sub-operation per
                                        // object type.
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iObjectId };
                                        oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline :(int)Wrench_Shared.CEnumerator.MailOperation.Task) ;
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.Start : (int)Wrench_Shared.CEnumerator.MailSubOperationTask.Initiate);    // Task Initiate Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iObjectId };
                                        oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline : (int)Wrench_Shared.CEnumerator.MailOperation.Task);
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRStart : (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.QRInitiate);    // QR Initiate/Creation Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iObjectId };
                                        oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline : (int)Wrench_Shared.CEnumerator.MailOperation.Task);
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.ADHOCInitiate : (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.Initiate);    // ADHOC Initiate Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    }

                                    // Template text replaces a working value only when the
                                    // database mail left it blank, so a workflow-specific subject
                                    // or body that was found is kept.
                                    if (!bAddSubject) {
                                        sSubject = sRouteMessageSubject;
                                    }

                                    if (!bAddMessage) {
                                        sContent = sRouteMessageContent;
                                    }
                                    #endregion
                                    #endregion
                                    break;
                                case (int)Wrench_Shared.CEnumerator.GlobalOperation.OnHoldCompleted:
                                    #region OnHoldCompleted : Default
                                    // A hold completion needs a routing id. Without one, bDisable
                                    // is set and the route fields are written empty at the end.
                                    if (iRoutingId > 0) {
                                        #region Task
                                        if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            // From this case on, headers use the routing id as
                                            // OBJECT_ID and the object id as SUB_OBJECT_ID, with
                                            // OBJECT_TYPE set explicitly.
                                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK;
                                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline : (int)Wrench_Shared.CEnumerator.MailOperation.Task);
                                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.HoldCompleted : (int)Wrench_Shared.CEnumerator.MailSubOperationTask.HoldCompleted);    // Task On-Hold Mail
                                            // For piping, the sub-operation depends on the
                                            // destination: Submit or Vendor gives HoldCompleted,
                                            // and any other stage gives StageHoldCompleted. The
                                            // value from the ternary above is overwritten here in
                                            // both cases.
                                            if(iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                                if(iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Submit || iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Vendor) {
                                                    oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.HoldCompleted;
                                                } else {
                                                    oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.StageHoldCompleted;
                                                }
                                            }
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT;
                                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline : (int)Wrench_Shared.CEnumerator.MailOperation.Task);
                                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRHoldCompleted : (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.HoldCompleted);    // QR On-Hold Mail
                                            // Same destination split for documents: Submit or
                                            // Vendor gives QRHoldCompleted, and any other stage
                                            // gives QRStageHoldCompleted.
                                            if (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                                if (iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Submit || iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Vendor) {
                                                    oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRHoldCompleted;
                                                } else {
                                                    oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRStageHoldCompleted;
                                                }
                                            }
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL;
                                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.Pipeline : (int)Wrench_Shared.CEnumerator.MailOperation.Task);
                                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.ADHOCHoldCompleted : (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.HoldCompleted);    // ADHOC On-Hold Mail
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        }

                                        if (!bAddSubject) {
                                            sSubject = sRouteMessageSubject;
                                        }

                                        if (!bAddMessage) {
                                            sContent = sRouteMessageContent;
                                        }
                                        #endregion
                                    } else {
                                        // on hold after completed does not indicate a valid workflow path, nothing is sent
                                        bDisable = true;
                                    }
                                    #endregion
                                    break;
                                case (int)Wrench_Shared.CEnumerator.GlobalOperation.Finish:
                                    #region Finish : Default
                                    // Finish defaults exist only for teams whose id compares
                                    // greater than Teams.PIPING. The piping team and lower ids
                                    // keep whatever sSubject and sContent the database produced.
                                    if (iWFTeamId > (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                        #region Task
                                        if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            // A non-positive routing id gives an empty OBJECT_ID
                                            // list instead of a list holding 0.
                                            if (iRoutingId > 0) {
                                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            } else {
                                                oMailHeader.OBJECT_ID = new List<int>();
                                            }
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK;
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Finish;
                                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationTask.Completed;    // Task Closed Mail
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            // Finish headers also pass the team id to the template
                                            // lookup, unlike the Start and hold-completion
                                            // headers.
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            if (iRoutingId > 0) {
                                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            } else {
                                                oMailHeader.OBJECT_ID = new List<int>();
                                            }
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT;
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Finish;
                                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.Completed;    // QR Approved Mail
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                            if (iRoutingId > 0) {
                                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                            } else {
                                                oMailHeader.OBJECT_ID = new List<int>();
                                            }
                                            oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL;
                                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Finish;
                                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.Completed;    // ADHOC Completed Mail
                                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                        }

                                        if (!bAddSubject) {
                                            sSubject = sRouteMessageSubject;
                                        }

                                        if (!bAddMessage) {
                                            sContent = sRouteMessageContent;
                                        }
                                        #endregion
                                    }
                                    #endregion
                                    break;
                                case (int)Wrench_Shared.CEnumerator.GlobalOperation.StageProcessUpdate:
                                    #region StageProcessUpdate : Default
                                    // Progress headers pass the routing id even when it is 0, set
                                    // no SUB_OBJECT_ID and add no DESTINATION_STAGE_ID to
                                    // ADDITIONAL_INFORMATION.
                                    if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                        oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK;
                                        oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.StageProcess;
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.StageProcessUpdate : (int)Wrench_Shared.CEnumerator.MailSubOperationTask.ProcessUpdate);    // Task Progress Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                        oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT;
                                        oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.StageProcess;
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRStageProcessUpdate : (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.ProcessUpdate);    // QR Progress Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                                        oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                        oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                        oMailHeader.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL;
                                        oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.StageProcess;
                                        oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.ADHOCStageProcessUpdate : (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.ProcessUpdate);    // ADHOC Progress Mail
                                        oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                        oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                        oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                        oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                                    }

                                    if (!bAddSubject) {
                                        sSubject = sRouteMessageSubject;
                                    }

                                    if (!bAddMessage) {
                                        sContent = sRouteMessageContent;
                                    }
                                    #endregion
                                    break;
                                default:
                                    break;
                            }

                            // The route fields are filled from the working values only if the
                            // split above left them blank. The route subject is already set
                            // whenever the database subject was non-blank.
                            if (string.IsNullOrWhiteSpace(sRouteSubject)) {
                                sRouteSubject = sSubject;
                            }

                            if (string.IsNullOrWhiteSpace(sRouteMessage)) {
                                sRouteMessage = sContent;
                            }
                        }
                        #endregion
                    } else if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Onhold) {
                        #region Onhold
                        // Fetches the task name or document number into sObjectNo and wraps it
                        // with a leading space and single quotes, so ABC-1 becomes a space
                        // followed by 'ABC-1'.
                        if (eObjectType == Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                            dSParam = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            oDBMgr.GetFieldValue<string>("WBS_DETAILS", "TASK_NAME", ref sObjectNo, dSParam);
                            sObjectNo = " '" + sObjectNo + "'";
                        } else if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                            dSParam = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dSParam, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            oDBMgr.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref sObjectNo, dSParam);
                            sObjectNo = " '" + sObjectNo + "'";
                        }

                        // When the caller gave no routing id, query 145 with the object id and its
                        // WF type code supplies one from the first row. If no row comes back, the
                        // id stays as it was and the header below carries it unchanged.
                        if (iRoutingId <= 0) {
                            xSWhere = new List<string>();
                            List<string> lSpecificOnHOldMessageList = new List<string>();
                            lSpecificOnHOldMessageList.Add(iObjectId.ToString()); // Parm 0
                            lSpecificOnHOldMessageList.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(eObjectType, Wrench_Shared.CEnumerator.Modules.WF));    // Parm 1
                            xSWhere.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 145, lSpecificOnHOldMessageList));
                            dSResultWorkflowResult = new DataSet();
                            dSResultWorkflowResult = oDBMgr.GetData(xSWhere, false);

                            if (dSResultWorkflowResult != null && dSResultWorkflowResult.Tables.Count > 0 && dSResultWorkflowResult.Tables[0].Rows.Count > 0) {
                                int.TryParse(dSResultWorkflowResult.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                            }
                        }

                        // The raw integer is compared against the same enum values, so this chain
                        // picks the same object type as the enum tests used elsewhere.
                        if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                            #region Task
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.WorkFlow;
                            // On-hold headers use the WorkFlow operation. For piping, tasks and
                            // documents share the pipeline Onhold sub-operation, while ad hoc
                            // mails get ADHOCOnhold.
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.Onhold : (int)Wrench_Shared.CEnumerator.MailSubOperationTask.Onhold);    // Task On-hold
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            #endregion
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                            #region QR
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.WorkFlow;
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.Onhold : (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.Onhold);    // QR On-hold
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            #endregion
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                            #region ADHOC Mail
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.WorkFlow;
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.ADHOCOnhold : (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.Onhold);
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            #endregion
                        }

                        // Unlike the action path, the template subject and body replace the
                        // working values unconditionally. Both are empty when no object-type
                        // branch ran.
                        sSubject = sRouteMessageSubject;
                        sContent = sRouteMessageContent;

                        // Teams above PIPING get the template body as it is. For the piping team
                        // the body is prefixed and every \n becomes \r\n, so A\nB turns into the
                        // prefix line, a blank line, then A and B on separate lines. Lower team
                        // ids keep an empty route message and reach RoutingMessage later.
                        if (sContent.Length > 0 && iWFTeamId > (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                            sRouteMessage = sContent;
                        }

                        if (sContent.Length > 0 && iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                            sRouteMessage = "The following item is redirected to your workspace.\n\n" + sContent;
                            sRouteMessage = sRouteMessage.Replace("\n", "\r\n");
                        }

                        // A non-empty template subject becomes both the route subject and the CC
                        // text. An empty one leaves both to the fallbacks, where the route subject
                        // may come from stage names.
                        if (sSubject.Length > 0) {
                            sRouteSubject = sSubject;
                            sCcMessage = sRouteSubject;
                        }
                        #endregion
                    } else if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Offhold) {
                        #region Off Hold
                        // Off-hold picks PipelineOffhold or Offhold at the operation level. For
                        // piping, the sub-operation splits again on whether the destination is
                        // Submit or Vendor.
                        if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.PipelineOffhold : (int)Wrench_Shared.CEnumerator.MailOperation.Offhold);
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ?
                                (iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Submit || iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Vendor ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.Offhold : (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.StageOffhold) :
                                (int)Wrench_Shared.CEnumerator.MailSubOperationTask.Offhold);    // Task Off-hold Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.PipelineOffhold : (int)Wrench_Shared.CEnumerator.MailOperation.Offhold);
                            // Documents follow the same piping split, between QROffhold and
                            // QRStageOffhold.
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ?
                                (iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Submit || iDestinationStageId == (int)Wrench_Shared.CEnumerator.QRStages.Vendor ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QROffhold : (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.QRStageOffhold) :
                                (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.Offhold);    // QR Off-hold Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailOperation.PipelineOffhold : (int)Wrench_Shared.CEnumerator.MailOperation.Offhold);
                            oMailHeader.SUB_OPERATION_ID = (iWFTeamId == (int)Wrench_Shared.CEnumerator.Teams.PIPING ? (int)Wrench_Shared.CEnumerator.MailSubOperationPipeline.ADHOCOffhold : (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.Offhold);    // ADHOC Off-hold Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        }

                        // The route fields are still empty on entry to this branch, so the
                        // template values are copied as they are. CC text is never set here, so
                        // CC_MESSAGE is written empty for Offhold.
                        if (string.IsNullOrWhiteSpace(sRouteSubject)) {
                            sRouteSubject = sRouteMessageSubject;
                        }

                        if (string.IsNullOrWhiteSpace(sRouteMessage)) {
                            sRouteMessage = sRouteMessageContent;
                        }
                        #endregion
                    } else if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Redirected) {
                        #region Redirected
                        // Every object type uses the Task operation with its own Redirected
                        // sub-operation. The team id is passed in ADDITIONAL_INFORMATION rather
                        // than selecting pipeline variants.
                        if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationTask.Redirected;    // Task Redirect Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.Redirected;    // QR Redirect Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                            oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                            oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                            oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                            oMailHeader.OBJECT_TYPE = iObjectTyper;
                            oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                            oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.Redirected;    // ADHOC Redirect Mail
                            oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                            oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                            oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                            oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                            oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                        }

                        sSubject = sRouteMessageSubject;
                        sContent = sRouteMessageContent;

                        // Only teams above PIPING take the template body. For the others the route
                        // message stays empty and RoutingMessage fills it below.
                        if (sContent.Length > 0 && iWFTeamId > (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                            sRouteMessage = sContent;
                        }

                        // A template subject feeds both the route subject and the CC text, as in
                        // the Onhold branch.
                        if (sSubject.Length > 0) {
                            sRouteSubject = sSubject;
                            sCcMessage = sRouteSubject;
                        }
                        #endregion
                    } else if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.ManagerReAssign) {
                        #region ManagerReAssign
                        // Reassignment needs a routing id. Without one, bDisable blanks the route
                        // fields and only the CC text, empty here, is written.
                        if (iRoutingId > 0) {
                            #region Messages interpreter - Content
                            if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.WBS_TASK) {
                                oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                oMailHeader.OBJECT_TYPE = iObjectTyper;
                                oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                                oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationTask.ManagerReassign;
                                oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT) {
                                oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                oMailHeader.OBJECT_TYPE = iObjectTyper;
                                oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                                oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationDocument.ManagerReassign;
                                oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            } else if (iObjectTyper == (int)Wrench_Shared.CEnumerator.Objects.ADHOC_MAIL) {
                                oMailHeader = new Wrench_DataContract.Mail.MailHeader();
                                oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                oMailHeader.SUB_OBJECT_ID = new List<int>() { iObjectId };
                                oMailHeader.OBJECT_TYPE = iObjectTyper;
                                oMailHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailOperation.Task;
                                oMailHeader.SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.MailSubOperationADHOC.ManagerReassign;
                                oMailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.ModuleEmbeddedTemplate.Default;
                                oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTyper.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { iDestinationStageId.ToString() });
                                oMailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oCMail.GetDefaultMail(oMailHeader, ref sRouteMessageSubject, ref sRouteMessageContent);
                            }

                            sSubject = sRouteMessageSubject;
                            sContent = sRouteMessageContent;

                            // Same rule as Redirected: only teams above PIPING use the template
                            // body directly.
                            if (sContent.Length > 0 && iWFTeamId > (int)Wrench_Shared.CEnumerator.Teams.PIPING) {
                                sRouteMessage = sContent;
                            }

                            if (sSubject.Length > 0) {
                                sRouteSubject = sSubject;
                                sCcMessage = sRouteSubject;
                            }
                            #endregion
                        } else {
                            bDisable = true;
                        }
                        #endregion
                    }

                    // Last resort for the body. Any path that ends with an empty route message
                    // asks RoutingMessage to build one from the input set, including an unknown
                    // operation. In the disabled cases its result is still blanked at the end.
                    if (sRouteMessage.Length == 0) {
                        sActionSubject = "action";
                        RoutingMessage(oDsInput, ref sRouteMessage, ref sActionSubject);
                    }

                    if (sRouteSubject.Length == 0) {
                        // The order of these tests matters: Offhold is checked first, then teams
                        // above PIPING, and only then Start. As a result, Start for such a team
                        // gets a stage-based subject, not 'Workflow started.'.
                        if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Offhold) {
                            sRouteSubject = "For your information.";
                        } else if (iWFTeamId > (int)Wrench_Shared.CEnumerator.Teams.PIPING) {

                            // Query 83, narrowed to STAGE_NAME, names the finished source stage.
                            // With source 'Check' and destination 'Approve' the subject becomes
                            // 'Finished Check do Approve'; with only a destination it is 'Do
                            // Approve'; if neither lookup returns a row it stays empty.
                            if (iSourceStageId > 0) {
                                xSWhere = new List<string>();
                                List<string> lQRSourceStageActionMessageList = new List<string>();
                                lQRSourceStageActionMessageList.Add(iWFTeamId.ToString()); // Parm 0
                                lQRSourceStageActionMessageList.Add(iSourceStageId.ToString());    // Parm 1
                                xSWhere.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 83, lQRSourceStageActionMessageList), "STAGE_NAME"));
                                dSResultWorkflowResult = new DataSet();
                                dSResultWorkflowResult = oDBMgr.GetData(xSWhere, false);
                                if (dSResultWorkflowResult != null && dSResultWorkflowResult.Tables.Count > 0 && dSResultWorkflowResult.Tables[0].Rows.Count > 0) {
                                    sRouteSubject = "Finished " + dSResultWorkflowResult.Tables[0].Rows[0]["STAGE_NAME"].ToString();
                                }
                            }

                            if (iDestinationStageId > 0) {
                                xSWhere = new List<string>();
                                List<string> lQRDestinationStageActionMessageList = new List<string>();
                                lQRDestinationStageActionMessageList.Add(iWFTeamId.ToString()); // Parm 0
                                lQRDestinationStageActionMessageList.Add(iDestinationStageId.ToString());    // Parm 1
                                xSWhere.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WF, 83, lQRDestinationStageActionMessageList), "STAGE_NAME"));
                                dSResultWorkflowResult = new DataSet();
                                dSResultWorkflowResult = oDBMgr.GetData(xSWhere, false);
                                if (dSResultWorkflowResult != null && dSResultWorkflowResult.Tables.Count > 0 && dSResultWorkflowResult.Tables[0].Rows.Count > 0) {
                                    if (sRouteSubject.Length == 0) {
                                        sRouteSubject = "Do " + dSResultWorkflowResult.Tables[0].Rows[0]["STAGE_NAME"].ToString();
                                    } else {
                                        sRouteSubject += " do " + dSResultWorkflowResult.Tables[0].Rows[0]["STAGE_NAME"].ToString();
                                    }
                                }
                            }
                        } else if (iOperation == (int)Wrench_Shared.CEnumerator.GlobalOperation.Start) {
                            sRouteSubject = "Workflow started.";
                        } else {
                            sRouteSubject = "Activity completed.";
                        }
                    }

                    // The output columns are created on demand, so callers may pass INPUT_MAIN
                    // without them. MAIL_TYPE is an int column and the other three are strings.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTE_SUBJECT")) {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTE_SUBJECT", typeof(string));
                    }

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTE_MESSAGE")) {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTE_MESSAGE", typeof(string));
                    }

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CC_MESSAGE")) {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("CC_MESSAGE", typeof(string));
                    }

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_TYPE")) {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_TYPE", typeof(int));
                    }

                    // Disabled steps write empty route subject and message but keep CC_MESSAGE as
                    // computed.
                    if (bDisable) {
                        sRouteSubject = string.Empty;
                        sRouteMessage = string.Empty;
                    }

                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_SUBJECT"] = sRouteSubject;
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_MESSAGE"] = sRouteMessage;
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CC_MESSAGE"] = sCcMessage;
                    // message type default as 0
                    if (bIsApproval) {
                        // 1 marks a mail that came from a workflow-specific row; default-template
                        // and fallback texts give 0.
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"] = 1;
                    } else {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"] = 0;
                    }

                    // Set only after every output has been written, so a caller that sees Passed
                    // can rely on all four columns.
                    iReturn = Wrench_Shared.CEnumerator.ReturnCode.Passed;
                    #endregion
                }
            } catch (Exception oExec) {
                // Any exception is reduced to its message on the baton, for example a missing
                // INPUT_MAIN table or column during extraction. The return value stays Failed
                // because Passed is assigned last.
                moBaton.Messages.Add(oExec.Message);
            } finally {
                // Runs on every exit, including the early validation return, so the diagnostic
                // Stop always pairs with Start.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                oDBMgr = null;
                sMessages = null;
                xSWhere = null;
                dSResultWorkflow = null;
                dSResultWorkflowResult = null;
                oUtility = null;
                oDrNew = null;
                dSParam = null;
            }

            return iReturn;
        }
    }
}
