/*
 * Builds the subject, routing message and copy message that workflow mail uses for one or more
 * objects, and writes them onto the caller's INPUT_MAIN row as ROUTE_SUBJECT, ROUTE_MESSAGE,
 * CC_MESSAGE and MAIL_TYPE. A single object, or two rows naming the same object, goes to
 * GetRoutingMessages. Several objects of type RUN, RTG or DRN go through SQL lookups for bulk
 * texts and then the utility message interpreter. When texts are still missing, or the operation
 * is Finalize or Transfer, they also go through GetRoutingMessagesBulk. Every method wraps its
 * work in StartProcess and FinishProcess diagnosis calls on the shared moBaton. The helpers check
 * an external-link response count and build an auto-send schema, and two are marked obsolete as
 * compile errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region main_methods
        /// <summary>
        /// Returns Proceed after writing the output columns, or the code of a failed validation or
        /// nested call. A null oDsInput skips all work and yields Abort. Any exception is caught
        /// and its message added to moBaton.Messages. The method then returns the last value of
        /// eReturnCode, which is Abort unless a nested call had already set it. When INPUT_OBJECTS
        /// holds no rows, neither branch runs, the added columns stay empty and Proceed is still
        /// returned.
        /// </summary>
        public CEnumerator.ReturnCode GetWFRoutingMessages(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Abort;
            // Ids start at -1, but int.TryParse below stores 0 when a column is blank or not
            // numeric, so a missing value reads as 0 rather than -1.
            int iObjectType = -1, iWFTeamId = -1, iOperation = -1, iSourceStageId = -1, iDestStageId = -1, iResponse = -1, iObjct = -1;
			bool bBulkSendMails = false;
            CEnumerator.Objects eObjecttype;
            string strMessage = string.Empty, strRouteMessage = string.Empty, strCCMessage = string.Empty, strSubjectRouteMsg = string.Empty;
            string strSubjectCCMsg = string.Empty, strSubjectBulkMsg = string.Empty, strBulkMsg = string.Empty, strStageDesc = string.Empty;
            string strStageDescSource = string.Empty, strMessageOverride = string.Empty, strReassignedUsersAdded = string.Empty;
            string strReassignedUsersRemoved = string.Empty;
            // Slot 0 holds the subject and slot 1 the body; MessageInterpreter rewrites both slots
            // in place through the ref argument.
            string[] strMessageList = new string[2];
            List<string> oList;
            List<string> oQuery = new List<string>();
            DataSet oDsRoutingInput = new DataSet(), oDsMailMain = new DataSet();
            DataRow oDrRoutingInput = null;
            DataSet oDsGet, oDsSource;
            CDBManager oDbManager;
            CUtility oUtility;
			bool bMail = false;
			Dictionary<string, List<string>> processList = null;
			int iStageCount = -1;
			// These two flags stay true unless the bulk query results carry no subject or no body;
			// a false flag later forces the request through GetRoutingMessagesBulk.
			bool bHasSubject = true;
			bool bHasMessage = true;
			string sSubject = string.Empty, sBody = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                if (oDsInput != null)
                {
                    // A failed validation returns Abort before any column is added to the caller's
                    // data.
                    if ((int)ValidateDataWFRoutingMessages(oDsInput) == (int)CEnumerator.Validate.Invalid)
                        return eReturnCode;

                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                    eObjecttype = (CEnumerator.Objects)iObjectType;
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out iOperation);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestStageId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString(), out iResponse);

                    // A blank MESSAGE becomes "Start". This text is used only in the multi-object
                    // branch, and only for object types other than RUN, RTG and DRN.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Trim().Length == 0)
                        strMessage = "Start";
                    else
                        strMessage = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();

                    oDbManager = new CDBManager(ref moBaton);
                    oUtility = new CUtility(ref moBaton);

                    // The output columns are added only when absent, so the writes at the end
                    // never hit a missing column and existing columns are reused.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTE_SUBJECT"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTE_SUBJECT", typeof(string));

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTE_MESSAGE"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTE_MESSAGE", typeof(string));

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CC_MESSAGE"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("CC_MESSAGE", typeof(string));

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_TYPE"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_TYPE", typeof(int));

                    if (oDsInput.Tables["INPUT_OBJECTS"] != null)
                    {
                        // Two rows naming the same object count as one object for mail. For
                        // example, OBJECT_IDs 42 and 42 give a Select count of 2 and set
                        // bBulkSendMails. IDs 42 and 43 leave it false, and the request falls to
                        // the multi-object branch.
                        if (oDsInput.Tables["INPUT_OBJECTS"].Rows.Count == 2)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_OBJECTS"].Rows[0]["OBJECT_ID"].ToString(), out iObjct);

                            if (oDsInput.Tables["INPUT_OBJECTS"].Select("OBJECT_ID=" + iObjct.ToString()).Count() == 2)
                                bBulkSendMails = true;
                        }
                    }

                    // A Transfer without a team looks up the team and destination stage through
                    // SQL 159, using the comma-joined ROUTING_IDs. ROUTING_ID must hold non-null
                    // ints, or Field<int> throws and the outer catch ends the call.
                    if (iOperation == (int)CEnumerator.Workflow.Operation.Transfer && iWFTeamId < 1)
                    {
                        List<string> oitems = new List<string>();
                        string strids = string.Join(",", oDsInput.Tables["INPUT_OBJECTS"].AsEnumerable().Select(row => row.Field<int>("ROUTING_ID")).ToArray());
                        if (!string.IsNullOrEmpty(strids))
                        {
                            oitems.Add(string.Join(",", strids));
                            oQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 159, oitems));
                            oitems = new List<string>();

                            DataSet oDsTeam = new DataSet();
                            oDsTeam = oDbManager.GetData(oQuery);

                            if (oDsTeam != null && oDsTeam.Tables.Count > 0)
                            {
                                if (oDsTeam.Tables[0].Rows.Count > 0)
                                {
                                    // Only the first returned row is used. If nothing comes back,
                                    // the team stays below 1 and the destination stage keeps its
                                    // input value.
                                    int.TryParse(oDsTeam.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                                    int.TryParse(oDsTeam.Tables[0].Rows[0]["STAGE_ID"].ToString(), out iDestStageId);
                                }
                            }
                        }
                    }

                    // The query list is reset so the bulk lookup below does not resend SQL 159 in
                    // the same batch.
                    oQuery = new List<string>();

                    // One object, or the same object listed twice, takes the single-message path.
                    // Only INPUT_OBJECTS row 0 is copied, with OBJECT_COUNT fixed at 1.
                    if ((oDsInput.Tables["INPUT_OBJECTS"] != null && oDsInput.Tables["INPUT_OBJECTS"].Rows.Count == 1) || (bBulkSendMails))
                    {
                        oDsRoutingInput = GetSchemaRoutingMessages();
                        oDrRoutingInput = oDsRoutingInput.Tables[0].NewRow();
                        oDrRoutingInput["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrRoutingInput["OBJECT_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[0]["OBJECT_ID"];
                        oDrRoutingInput["OBJECT_TYPE"] = iObjectType;
                        oDrRoutingInput["WF_TEAM_ID"] = iWFTeamId;
                        oDrRoutingInput["OPERATION"] = iOperation;
                        oDrRoutingInput["SOURCE_STAGE_ID"] = iSourceStageId;
                        oDrRoutingInput["DESTINATION_STAGE_ID"] = iDestStageId;
                        oDrRoutingInput["ROUTING_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[0]["ROUTING_ID"];
                        oDrRoutingInput["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[0]["ROUTING_SUB_ID"];
                        oDrRoutingInput["OBJECT_COUNT"] = 1;
                        oDrRoutingInput["RESPONSE"] = iResponse;

                        oDsRoutingInput.Tables[0].Rows.Add(oDrRoutingInput);

                        // GetRoutingMessages fills subject, messages and mail type on its own
                        // INPUT_MAIN table, and these are copied over only on Proceed. Any other
                        // code is returned at once, leaving the caller's output columns unset.
                        eReturnCode = GetRoutingMessages(ref oDsRoutingInput);

                        if (eReturnCode == CEnumerator.ReturnCode.Proceed)
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_SUBJECT"] = oDsRoutingInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_SUBJECT"];
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_MESSAGE"] = oDsRoutingInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_MESSAGE"];
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["CC_MESSAGE"] = oDsRoutingInput.Tables["INPUT_MAIN"].Rows[0]["CC_MESSAGE"];
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"] = oDsRoutingInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"];
                        }
                        else
                            return eReturnCode;
                    }
                    else if (oDsInput.Tables["INPUT_OBJECTS"] != null && oDsInput.Tables["INPUT_OBJECTS"].Rows.Count > 1)
                    {
                        // Only RUN, RTG and DRN get interpreted bulk texts. Other types fall to
                        // the else below and reuse strMessage for both route and copy messages.
                        if (eObjecttype == CEnumerator.Objects.RUN || eObjecttype == CEnumerator.Objects.RTG || eObjecttype == CEnumerator.Objects.DRN)
                        {
                            // iSource is a separate copy so that clearing it for the Begin case
                            // leaves iSourceStageId intact for the second-query test below.
                            int iSource = iSourceStageId;

                            // The team id is compared with StageID.Begin as it stands. In that
                            // case a destination of Start with a positive source moves to
                            // In_Progress, and the source sent to SQL becomes -1.
                            if (iWFTeamId == (int)CEnumerator.Workflow.StageID.Begin)
                            {
                                if (iDestStageId == (int)CEnumerator.Workflow.StageID.Start && iSourceStageId > 0)
                                    iDestStageId = (int)CEnumerator.Workflow.StageID.In_Progress;

                                iSource = -1;
                            }

                            // SQL 163 takes its parameters in this fixed order. Team is clamped to
                            // 0 and source to -1. The operator is "<>" when the destination is not
                            // positive, so a destination of -1 sends "<>" and "-1", while 7 sends
                            // "=" and "7". Process id is always 1.
                            oList = new List<string>();
                            // target team
                            oList.Add((iWFTeamId < 0 ? 0 : iWFTeamId).ToString());
                            // source stage
                            oList.Add((iSource <= 0 ? -1 : iSource).ToString());
                            // operator
                            oList.Add((iDestStageId <= 0 ? "<>" : "=").ToString());
                            // destination stage
                            oList.Add(iDestStageId.ToString());
                            // object type
                            oList.Add(((int)eObjecttype).ToString());
                            // process id
                            oList.Add((1).ToString());
                            // response
                            oList.Add(iResponse.ToString());

                            oQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 163, oList));

                            // In the Begin case a second query, SQL 82, joins the same batch with
                            // destination fixed at 2 and no response value. The code below reads
                            // its result as the second table.
                            if (iWFTeamId == (int)CEnumerator.Workflow.StageID.Begin)
                            {
                                if (iSourceStageId > 0 || iDestStageId > (int)CEnumerator.Workflow.StageID.Start)
                                {
                                    oList = new List<string>();
                                    // target team
                                    oList.Add(iWFTeamId.ToString());
                                    // source stage
                                    oList.Add(iSource.ToString());
                                    // operator
                                    oList.Add("=");
                                    // destination stage
                                    oList.Add("2");
                                    // object type
                                    oList.Add(((int)eObjecttype).ToString());
                                    // process id
                                    oList.Add((1).ToString());

                                    oQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 82, oList));
                                }
                            }
                            // run the query
                            oDsSource = oDbManager.GetData(oQuery);

                            if (oDsSource != null && oDsSource.Tables.Count > 0)
                            {
                                // Table 0 is used when its first row has a bulk subject or body.
                                // Its stage ids and response then replace the request's values.
                                // The placeholder "<<For your Action/Information>>" becomes the
                                // marker "@#$NCS$#@" so it can later be split into action and
                                // information texts.
                                if (oDsSource.Tables[0].Rows.Count > 0 && (oDsSource.Tables[0].Rows[0]["SUBJECT_BULK"].ToString().Length > 0 || oDsSource.Tables[0].Rows[0]["MESSAGE_BULK"].ToString().Length > 0))
                                {
                                    // override routing and mail messages, as source iWFTeamId of the routing might be different.
                                    int.TryParse(oDsSource.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageId);
                                    int.TryParse(oDsSource.Tables[0].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestStageId);
                                    int.TryParse(oDsSource.Tables[0].Rows[0]["RESPONSE"].ToString(), out iResponse);
                                    strSubjectBulkMsg = oDsSource.Tables[0].Rows[0]["SUBJECT_BULK"].ToString();
                                    strBulkMsg = oDsSource.Tables[0].Rows[0]["MESSAGE_BULK"].ToString();
                                    strBulkMsg = strBulkMsg.Replace("<<For your Action/Information>>", "@#$NCS$#@");
                                }
                                else if (iWFTeamId == (int)CEnumerator.Workflow.StageID.Begin)
                                {
                                    if (oDsSource.Tables.Count > 1)
                                    {
                                        if (oDsSource.Tables[1].Rows.Count > 0)
                                        {
                                            // override routing and mail messages, as source iWFTeamId of the routing might be different.
                                            int.TryParse(oDsSource.Tables[1].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageId);
                                            int.TryParse(oDsSource.Tables[1].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestStageId);
                                            int.TryParse(oDsSource.Tables[1].Rows[0]["RESPONSE"].ToString(), out iResponse);
                                            strBulkMsg = oDsSource.Tables[1].Rows[0]["MESSAGE_BULK"].ToString();
                                            strSubjectBulkMsg = oDsSource.Tables[1].Rows[0]["SUBJECT_BULK"].ToString();
                                            strBulkMsg = strBulkMsg.Replace("<<For your Action/Information>>", "@#$NCS$#@");
                                        }
                                    }
                                }

                                // Blank texts are stored as empty strings and clear bHasSubject or
                                // bHasMessage. If the queries return tables but no text, both
                                // flags become false here; if no tables come back, this block is
                                // skipped and both stay true.
                                if (!string.IsNullOrWhiteSpace(strSubjectBulkMsg))
                                    strMessageList[0] = strSubjectBulkMsg;
                                else
                                {
                                    strMessageList[0] = string.Empty;
                                    bHasSubject = false;
                                }
                                if (!string.IsNullOrWhiteSpace(strBulkMsg))
                                    strMessageList[1] = strBulkMsg;
                                else
                                {
                                    strMessageList[1] = string.Empty;
                                    bHasMessage = false;
                                }

                                // The interpreter input holds one INPUT_MAIN row with the possibly
                                // overridden stages and response, plus the object rows added
                                // below.
                                oDsMailMain = oUtility.GetSchemaMessageInterpreter();
                                
                                oDrRoutingInput = oDsMailMain.Tables["INPUT_MAIN"].NewRow();
                                oDrRoutingInput["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                oDrRoutingInput["OBJECT_TYPE"] = iObjectType;
                                oDrRoutingInput["WF_TEAM_ID"] = iWFTeamId;
                                oDrRoutingInput["SOURCE_STAGE_ID"] = iSourceStageId;
                                oDrRoutingInput["DESTINATION_STAGE_ID"] = iDestStageId;
                                oDrRoutingInput["RESPONSE"] = iResponse;
                                oDsMailMain.Tables["INPUT_MAIN"].Rows.Add(oDrRoutingInput);

                                // Each OBJECT_ID is added once; for example, input ids 5, 5, 9
                                // give two object rows for the interpreter.
                                for (int i = 0; i < oDsInput.Tables["INPUT_OBJECTS"].Rows.Count; i++)
                                {
                                    if (oDsMailMain == null || oDsMailMain.Tables[0].Rows.Count <= 0 || oDsMailMain.Tables["INPUT_OBJECTS"].Select("OBJECT_ID=" + oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["OBJECT_ID"].ToString()).Count() <= 0)
                                    {
                                        oDrRoutingInput = oDsMailMain.Tables["INPUT_OBJECTS"].NewRow();
                                        oDrRoutingInput["PROCESS_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["PROCESS_ID"];
                                        oDrRoutingInput["OBJECT_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["OBJECT_ID"];
                                        oDrRoutingInput["ROUTING_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_ID"];
                                        oDrRoutingInput["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_SUB_ID"];
                                        oDsMailMain.Tables["INPUT_OBJECTS"].Rows.Add(oDrRoutingInput);
                                    }
                                }
                                
                                // Commits the added rows so the dataset carries no pending changes
                                // when handed to the interpreter.
                                oDsMailMain.AcceptChanges();

                                // Reassign skips the interpreter, so bMail stays false and the
                                // texts remain as the query gave them.
                                if (iOperation != (int)CEnumerator.Workflow.Operation.Reassign)
                                {
									oUtility.MessageInterpreter(ref strMessageList, ref oDsMailMain, null);

									strSubjectBulkMsg = strMessageList[0];
									strBulkMsg = strMessageList[1];

                                    // bMail later sets MAIL_TYPE to Customize. It is true only
                                    // when interpretation leaves a non-empty subject or body.
                                    if (strSubjectBulkMsg.Length > 0 || strBulkMsg.Length > 0)
                                        bMail = true;
                                }
                            }

							// The bulk generator always runs for Finalize and Transfer. For other
							// operations it runs only when the subject or body is missing.
							if (iOperation == (int) CEnumerator.Workflow.Operation.Finalize || iOperation == (int) CEnumerator.Workflow.Operation.Transfer || !bHasMessage || !bHasSubject)
							{
								// Added and removed user lists are read only for Reassign and only
								// from columns that exist; otherwise they are passed on as empty
								// strings.
								if (iOperation == (int)CEnumerator.Workflow.Operation.Reassign)
								{
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REASSIGNED_USERS_ADDED"))
										strReassignedUsersAdded = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REASSIGNED_USERS_ADDED"].ToString();

									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REASSIGNED_USERS_REMOVED"))
										strReassignedUsersRemoved = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REASSIGNED_USERS_REMOVED"].ToString();
								}

								string strUserNames = string.Empty;
								string strStageName = string.Empty;

								oQuery = new List<string>();

								// SQL 121 takes the team clamped to 0, the source clamped to -1
								// and the destination as is. The stage names from its first row
								// are kept in strStageDescSource and strStageDesc.
								oList = new List<string>();
								// target team
								oList.Add((iWFTeamId < 0 ? 0 : iWFTeamId).ToString());
								// source stage
								oList.Add((iSourceStageId <= 0 ? -1 : iSourceStageId).ToString());
								// destination stage
								oList.Add((iDestStageId).ToString());
								oQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 121, oList));

								oDsGet = oDbManager.GetData(oQuery);

								if (oDsGet != null && oDsGet.Tables.Count > 0 && oDsGet.Tables[0].Rows.Count > 0)
								{
									strStageDescSource = oDsGet.Tables[0].Rows[0]["CURRENT_STAGE_NAME"].ToString();
									strStageDesc = oDsGet.Tables[0].Rows[0]["NEXT_STAGE_NAME"].ToString();
								}

								oDsRoutingInput = GetSchemaRoutingMessagesBulk();

								// One row is added per distinct OBJECT_ID, OBJECT_TYPE and
								// OPERATION. The last two are the same for every row, so this is
								// one row per OBJECT_ID. PROCESS_ID is the 1-based input position,
								// so ids 5, 5, 9 give PROCESS_IDs 1 and 3.
								for (int i = 0; i < oDsInput.Tables["INPUT_OBJECTS"].Rows.Count; i++)
								{
									if (oDsRoutingInput == null || oDsRoutingInput.Tables[0].Rows.Count <= 0 || oDsRoutingInput.Tables[0].Select("OBJECT_ID=" + oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE=" + iObjectType.ToString() + " AND OPERATION=" + iOperation.ToString()).Count() <= 0)
									{
										oDrRoutingInput = oDsRoutingInput.Tables[0].NewRow();
										oDrRoutingInput["PROCESS_ID"] = i + 1;
										oDrRoutingInput["OBJECT_ID"] = oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["OBJECT_ID"];
										oDrRoutingInput["OBJECT_TYPE"] = iObjectType;
										oDrRoutingInput["OPERATION"] = iOperation;
										// Reassign takes CURR_ROUTING_ID, and every other
										// operation takes ROUTING_ID. A blank value leaves the
										// column unset. A non-numeric value makes int.Parse throw,
										// which ends in the outer catch.
										if (iOperation == (int)CEnumerator.Workflow.Operation.Reassign)
										{
											if (oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["CURR_ROUTING_ID"].ToString().Length > 0)
												oDrRoutingInput["ROUTING_ID"] = int.Parse(oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["CURR_ROUTING_ID"].ToString());
										}
										else if (oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_ID"].ToString().Length > 0)
											oDrRoutingInput["ROUTING_ID"] = int.Parse(oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_ID"].ToString());

										oDsRoutingInput.Tables[0].Rows.Add(oDrRoutingInput);
									}
								}

								oDsRoutingInput.AcceptChanges();

								// Each key carries one value. ADD_USERS and REMOVE_USERS are empty
								// strings unless the Reassign columns supplied them.
								processList = new Dictionary<string, List<string>>();
								processList.Add("DESTINATION_STAGE_ID", new List<string>() { iDestStageId.ToString() });
								processList.Add("SOURCE_STAGE_ID", new List<string>() { iSourceStageId.ToString() });
								processList.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
								processList.Add("ADD_USERS", new List<string>() { strReassignedUsersAdded });
								processList.Add("REMOVE_USERS", new List<string>() { strReassignedUsersRemoved });

								// sSubject and sBody come back by reference, together with a
								// return code checked after the overrides below.
								eReturnCode = GetRoutingMessagesBulk(ref oDsRoutingInput, ref sSubject, ref sBody, processList);

								// The generated subject replaces the interpreted one when that was
								// blank, or for Transfer and Finalize; the body follows the same
								// rule. An Abort then returns before any output column is written.
								if (!bHasSubject || iOperation == (int)CEnumerator.Workflow.Operation.Transfer || iOperation == (int)CEnumerator.Workflow.Operation.Finalize)
									strSubjectBulkMsg = sSubject;

								if (!bHasMessage || iOperation == (int)CEnumerator.Workflow.Operation.Transfer || iOperation == (int)CEnumerator.Workflow.Operation.Finalize)
									strBulkMsg = sBody;
								
								if (eReturnCode == CEnumerator.ReturnCode.Abort)
									return eReturnCode;
							}

                            // A body containing the marker is split into two copies. For example,
                            // "Order @#$NCS$#@" gives route "Order For your Action." and copy
                            // "Order For your Information.". A body without the marker becomes the
                            // route message only, leaving the copy empty. A blank body leaves the
                            // route empty and the copy as "For your Information."
                            if (!string.IsNullOrWhiteSpace(strBulkMsg))
                            {
                                if (strBulkMsg.Contains("@#$NCS$#@"))
                                {
                                    strRouteMessage = strBulkMsg.Replace("@#$NCS$#@", "For your Action.");
                                    strCCMessage = strBulkMsg.Replace("@#$NCS$#@", "For your Information.");
                                }
                                else
                                {
                                    strRouteMessage = strBulkMsg;
                                }
                            }
                            else
                                strCCMessage = "For your Information.";

                            // This overwrites any copy text set just above, so whenever a subject
                            // is present the copy message equals the subject.
                            if (!string.IsNullOrWhiteSpace(strSubjectBulkMsg))
                            {
                                // for bulk process, the routing subject and the cc message take the bulk subject
                                strSubjectRouteMsg = strCCMessage = strSubjectBulkMsg;
                            }
                        }
                        else
                        {
                            // for the normal queue process, message does not require customization proeprty value interpreter and no differentiation between for your action and information 
                            strRouteMessage = strCCMessage = strMessage;
                        }

                        // These are written for every multi-object request, even when empty. The
                        // subject stays empty for object types outside RUN, RTG and DRN.
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_SUBJECT"] = strSubjectRouteMsg;
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_MESSAGE"] = strRouteMessage;
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CC_MESSAGE"] = strCCMessage;

                        // Customize is set only when the interpreter produced text. Reassign and
                        // object types outside RUN, RTG and DRN always get Technical.
                        if (bMail)
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"] = (int)CEnumerator.Workflow.MailType.Customize;
                        else
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_TYPE"] = (int)CEnumerator.Workflow.MailType.Technical;

                    }

                    // Reached whenever no early return or exception happened, including requests
                    // with no object rows.
                    eReturnCode = CEnumerator.ReturnCode.Proceed;
                }
            }
            catch (Exception oEx)
            {
                // Only the message text is kept. The exception does not propagate, so callers see
                // just the return code and moBaton.Messages.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                // FinishProcess runs on every path, including early returns and caught exceptions,
                // pairing the StartProcess call above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishProcess);
                oDiagnostics = null;
                oDbManager = null;
                strMessageList = null;
                oQuery = null;
                oDsGet = null;
                oUtility = null;
                oList = null;
                oDsMailMain = null;
            }

            return eReturnCode;
        }
        #endregion

        #region helper_methods
        /// <summary>
        /// Marked obsolete with error set to true, so any call fails to compile. Returns true when
        /// the next stage does not require parallel-stage approval. When approval is required, it
        /// returns true only if SQL 6 for the run, team and stage returns a row with null STATUS.
        /// Non-positive ids throw message 2, and an aborted field read throws message 3. With no
        /// catch, these exceptions leave the method after the finally block.
        /// </summary>
        [Obsolete("Method not in use", true)]
        bool AllPrevParallelStagesActivated(int iWFTeamID, int iRunId, int iNextStageId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            bool bIsActive = false;
            DataSet oDsParm = null, oDs;
            List<string> oItems = null;
            int iParallelStage = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                if (iWFTeamID > 0 && iRunId > 0 && iNextStageId > 0)
                {
                    // WF_TEAM_STAGE_DET
                    CSQLManager.MakeParm(ref oDsParm, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, iWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParm, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iNextStageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CDBManager dbManager = new CDBManager(ref moBaton);

                    // The approval setting is read from WF_TEAM_STAGE_DET, filtered on both the
                    // team id and the stage id built into oDsParm above.
                    if (dbManager.GetFieldValue("WF_TEAM_STAGE_DET", "APPROVAL_OF_PARALLEL_STAGES", ref iParallelStage, oDsParm) != CEnumerator.ReturnCode.Abort)
                    {
                        if (iParallelStage == (int)CEnumerator.Workflow.ParallelStageApprovalStatus.Required)
                        {
                            oItems = new List<string>();

                            oItems.Add(iRunId.ToString());
                            oItems.Add(iWFTeamID.ToString());
                            oItems.Add(iNextStageId.ToString());

                            oDs = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.WF, 6, oItems));
                            
                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Select("STATUS IS NULL").Length != 0)
                                bIsActive = true;
                        }
                        else
                            bIsActive = true;
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 3));
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 2));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishProcess);
                oDsParm = null;
                oDiagnostics = null;
                oDs = null;
                oItems = null;
            }

            return bIsActive;
        }

        /// <summary>
        /// Reports whether the RTG or RUN object has a nonzero response count. Negative ids and
        /// other object types throw message 2 before any query; an id of 0 passes. RTG uses SQL 79
        /// with the id alone, while RUN adds the RUN object type code and uses SQL 80. The result
        /// is false only when iCount ends at 0. int.TryParse also produces 0 when CNT is blank or
        /// not numeric.
        /// </summary>
        public bool IsExternalLink(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            List<string> oItems = null;
            string strQuery = string.Empty;
            bool b1stApproval = false;
            int iCount = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                if (iObjectId < 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 2));

                if (eObjectType != CEnumerator.Objects.RTG && eObjectType != CEnumerator.Objects.RUN)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 2));

                oItems = new List<string>();

                oItems.Add(iObjectId.ToString());

                if (eObjectType == CEnumerator.Objects.RTG)
                {
                    strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WF, 79, oItems);
                }
                else if (eObjectType == CEnumerator.Objects.RUN)
                {
                    oItems.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.RUN, CEnumerator.Modules.WF));

                    strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WF, 80, oItems);
                }

                oDs = new DataSet();

                // Only the first row's CNT column is read from the result.
                oDs = new CDBManager(ref moBaton).GetData(strQuery);

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                }

                // No responses exists for this form. hence first approval of ext workflow not yet reached.
                if (iCount == 0)
                {
                    b1stApproval = false;
                }
                else
                {
                    b1stApproval = true;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishProcess);
                oDiagnostics = null;
                oDs = null;
                oItems = null;
            }

            return b1stApproval;
        }

        /// <summary>
        /// Marked obsolete with error set to true, so it cannot be called. Reads STATUS from
        /// WF_RUN_STAGE_STATUS for the run and routing id, using -2 to mark an unread value.
        /// Proceed with -2 still in place throws message 11, and NoData returns StageStatus.Abort.
        /// Any other return code throws message 3, and non-positive ids throw message 2.
        /// </summary>
        [Obsolete("Use method GetRunStageProperty() instead of this method.", true)]
        CEnumerator.Workflow.StageStatus GetRunStageStatus(int iRunId, int iRoutingId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.Workflow.StageStatus oWFProcQueueResponse = CEnumerator.Workflow.StageStatus.Abort;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Abort;
            DataSet oDsParm = null;
            int iResponse = -2;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                if (iRunId > 0 && iRoutingId > 0)
                {
                    // WF_RUN_STAGE_STATUS
                    CSQLManager.MakeParm(ref oDsParm, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParm, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    eReturnCode = new CDBManager(ref moBaton).GetFieldValue("WF_RUN_STAGE_STATUS", "STATUS", ref iResponse, oDsParm);

                    if (eReturnCode == CEnumerator.ReturnCode.Proceed)
                    {
                        if (iResponse != -2)
                        {
                            // Any value other than -2 is cast straight to StageStatus, with no
                            // check that the enum defines it.
                            oWFProcQueueResponse = (CEnumerator.Workflow.StageStatus)iResponse;
                        }
                        else
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 11));
                    }
                    else if (eReturnCode == CEnumerator.ReturnCode.NoData)
                    {
                        oWFProcQueueResponse = CEnumerator.Workflow.StageStatus.Abort;
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 3));
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 2));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishProcess);
                oDsParm = null;
                oDiagnostics = null;
            }

            return oWFProcQueueResponse;
        }
        #endregion

        #region workflow_methods

        /// <summary>
        /// Builds an empty dataset with one INPUT_MAIN table holding integer PROCESS_ID, RUN_ID and
        /// ROUTING_ID columns, and no rows.
        /// </summary>
        DataSet GetSchemaAutoSend()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable oTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                CTools oTools = new CTools(ref moBaton);

                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oTools.AddInputDataColumn(ref oTable, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oTable, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer);
                oDsSchema.Tables.Add(oTable);
                // PROCESS_ID becomes the primary key, so adding a second row with the same
                // PROCESS_ID throws a constraint exception.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishProcess);
                oTable = null;
                oDiagnostics = null;
            }

            return oDsSchema;
        }
        #endregion
    }
}
