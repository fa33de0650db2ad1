/*
 * Two private validators for the workflow class read a DataSet whose INPUT_MAIN table supplies IDs
 * in its first row. Each failure adds one error message to moBaton.Messages and returns Failure,
 * so callers must read that list to learn why. ValidateRobos checks that a run is READY, loads the
 * run's linked object id and type, and accepts only objects whose current status is in a fixed set
 * for that type. ValidateUpdateRoutingDetails checks proposed SEQUENCE and PLAN_DATE edits against
 * the stage's stakeholder rows, applies them to the fetched table, and then checks that plan dates
 * never fall as sequence rises. Both log diagnosis Enter and Leave, and turn any exception into a
 * DataError message.
 */
using System;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Collections.Generic;

namespace PelvaNix
{
	public partial class CWorkflow
	{
		/// <summary>
		/// Returns Success only when RUN_ID, ROUTING_ID and ROUTING_SUB_ID parse as integers,
		/// RUN_ID is nonzero, the run's status is READY, and the run's object passes its type
		/// check. ROUTING_ID and ROUTING_SUB_ID are checked only for being integers; their values
		/// land in outTmp and are not used.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateRobos(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			// Starts as Failure; every early exit and the catch return it unchanged, so only the
			// bValid branch at the end can set Success.
			Wrench_Shared.CEnumerator.ReturnCode lReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			DataSet lDSStat = null;
			List<string> loErrMessages= null;
			List<string> parameters = null;

			int lRunId = 0;
			int moduleId = -1;
			int objId = 0;
			Wrench_Shared.CEnumerator.Objects oJobType;
			bool bValid = false;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
				if (oDsInput == null)
				{
					// A missing INPUT_MAIN table or an empty one throws here instead, and the
					// catch reports DataError rather than InvalidInput.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidInput, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else if(!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(),out lRunId)
					|| !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out int outTmp)
					|| !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out outTmp) || lRunId == 0)
				{
					// Reached when any of the three values is not an integer or RUN_ID parses to
					// 0, e.g. RUN_ID "12" with ROUTING_ID "abc".
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidInput, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else if (GetWFRunStatus(lRunId) != CEnumerator.Workflow.Status.READY)
				{
					//1. THE ROBO ALREADY EXISTS IN SYSTEM
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.RunExists, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else
				{
					// The run id is the only parameter given to the ValidRoboObject query.
					parameters = new List<string>() { lRunId.ToString() };
					lDSStat = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.sqlBank.ValidRoboObject, parameters), "OBJECT_ID,OBJECT_TYPE"));
					// Only the first result row is read. OBJECT_TYPE text is mapped through
					// CSQLManager.GetObjectTypeId, turned back into a string and reparsed, so
					// moduleId ends up holding the type's number.
					if (lDSStat == null || lDSStat.Tables.Count <= 0 || lDSStat.Tables[0].Rows.Count <= 0 || !int.TryParse(lDSStat.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out objId)
						|| !int.TryParse(CSQLManager.GetObjectTypeId(lDSStat.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out moduleId))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.NoData, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
						// Returning here still runs the finally block, so the Leave diagnosis is
						// logged.
						return lReturn;
					}
					// A moduleId that matches none of the cases below leaves bValid false, which
					// is then reported as an invalid state.
					oJobType = (CEnumerator.Objects)moduleId;
					switch (oJobType)
					{
						case CEnumerator.Objects.DOCM:
							CDocument oDocument = new CDocument(ref moBaton);
							// GetStatus is called once per comparison, so the status is fetched
							// again for each alternative until one matches or all fail.
							bValid = (oDocument.GetStatus(objId) == CEnumerator.Document.Status.Approved_Version
								|| oDocument.GetStatus(objId) == CEnumerator.Document.Status.Cancelled
								|| oDocument.GetStatus(objId) == CEnumerator.Document.Status.Closed
								|| oDocument.GetStatus(objId) == CEnumerator.Document.Status.Draft_Approved) ? true : false;
							break;
						case CEnumerator.Objects.WORK:
							CWorkBreakdownStructure oTask = new CWorkBreakdownStructure(ref moBaton);
							// A task passes only when it is FINISHED or STOPPED; any other task
							// status fails.
							bValid = (oTask.GetStatus_Task(objId) == CEnumerator.Task.Status.FINISHED
								|| oTask.GetStatus_Task(objId) == CEnumerator.Task.Status.STOPPED) ? true : false;
							break;
						case CEnumerator.Objects.CR:
							CChangeManagement oCR = new CChangeManagement(ref moBaton);
							// The same CChangeManagement class serves CR and CN, but through
							// different status getters and enums.
							bValid = (oCR.GetStatus_CR(objId) == CEnumerator.ChangeProposal.Status.APPROVED
								|| oCR.GetStatus_CR(objId) == CEnumerator.ChangeProposal.Status.REJECTED
								|| oCR.GetStatus_CR(objId) == CEnumerator.ChangeProposal.Status.WITHDRAWN) ? true : false;
							break;
						case CEnumerator.Objects.CN:
							CChangeManagement oCN = new CChangeManagement(ref moBaton);
							bValid = (oCN.GetStatus_CN(objId) == CEnumerator.ChangeNote.Status.CN_AUTHORISE
								|| oCN.GetStatus_CN(objId) == CEnumerator.ChangeNote.Status.CN_NOT_AUTHORISE
								|| oCN.GetStatus_CN(objId) == CEnumerator.ChangeNote.Status.CN_CANCELLED
								|| oCN.GetStatus_CN(objId) == CEnumerator.ChangeNote.Status.CN_CHANGED) ? true : false;
							break;
						case CEnumerator.Objects.ACT:
							CMinutesOfMeeting oMOM = new CMinutesOfMeeting(ref moBaton);
							bValid = (oMOM.GetStatus_ActionItem(objId) == CEnumerator.ActionItem.Status.DONE
								|| oMOM.GetStatus_ActionItem(objId) == CEnumerator.ActionItem.Status.CANCELLED) ? true : false;
							break;
						case CEnumerator.Objects.PART:
							CPart oPart = new CPart(ref moBaton);
							bValid = (oPart.GetStatus(objId) == CEnumerator.Part.Status.Approved
								|| oPart.GetStatus(objId) == CEnumerator.Part.Status.Cancelled) ? true : false;
							break;
						case CEnumerator.Objects.BOM:
							CProductStructure oProductStructure = new CProductStructure(ref moBaton);
							bValid = (oProductStructure.GetStatus(objId) == CEnumerator.ProductStructure.Status.Approved
								|| oProductStructure.GetStatus(objId) == CEnumerator.ProductStructure.Status.Cancelled) ? true : false;
							break;
						// TEST, SDOC and TASK break without setting bValid, so objects of these
						// types always end in OBJECT_NOT_IN_VALID_STATE.
						case CEnumerator.Objects.TEST:
							break;
						case CEnumerator.Objects.SDOC:
							break;
						case CEnumerator.Objects.TASK:
							break;
					}
					if (bValid)
					{
						//all the details are correct
						lReturn = CEnumerator.ReturnCode.Success;
					}
					else
					{
						// the object is not in a valid state
						loErrMessages = new List<string>();
						// The enum name of the object type fills the message's argument, e.g.
						// "CR".
						loErrMessages.Add(Convert.ToString(oJobType));
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.OBJECT_NOT_IN_VALID_STATE, loErrMessages, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
					}
				}
			}
			catch (Exception ex)
			{
				// Get the message list
				loErrMessages = new List<string>();
				loErrMessages.Add(ex.Message);
				// The exception text becomes the DataError message's argument.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.DataError, loErrMessages, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				// Finalize objects
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
				lDSStat = null;
				parameters = null;
				oDiag = null;
				loErrMessages = null;
			}
			return lReturn;
		}
		/// <summary>
		/// Returns Success when RUN_ID and PROCESS_ID parse and either INPUT_RESOURCE_DETAILS is
		/// absent or empty, or every check passes. Edits are written only into the fetched
		/// stakeholder table, which this method does not save.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateRoutingDetails(DataSet oDsInput)
		{

			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools oTools = null;
			Wrench_Shared.CEnumerator.ReturnCode lReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			DataSet lDSStakeHolders = null;
			DataTable dtHolders = null;
			DataRow[] drGetRows = null;
			DataRow[] drCheckRows = null;
			List<string> loErrMessages = null;
			List<string> parameters = null;

			// Only INPUT_RESOURCE_DETAILS rows with this PROCESS_ID (and the chosen STAGE_ID) are
			// checked.
			int processId = -1; //last selected process id
			int lRunId = 0;
			int stageId = -1;
			int inputSequence = -1;
			int stageStat = -1;
			int currRowStatus = -1;
			// These two nullable dates are reused: in the first loop they hold the new and stored
			// plan date of one user, in the second loop the running and current dates.
			DateTime? currPlanDate;
			DateTime? prevPlanDate;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
				if (oDsInput == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidInput, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out lRunId))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidInput, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out processId))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidInput, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
				}
				else
				{
					// Without resource detail rows no check runs and the method falls through to
					// Success.
					if (oDsInput.Tables.Contains("INPUT_RESOURCE_DETAILS") && oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows.Count > 0)
					{
						// STAGE_ID comes from the first detail row only; if it does not parse,
						// TryParse leaves stageId at 0.
						int.TryParse(oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[0]["STAGE_ID"].ToString(), out stageId);

						parameters = new List<string>() { lRunId.ToString(), stageId.ToString()};

						// Loads the stakeholder rows for this run and stage; the checks below rely
						// on their LOGIN_NAME, STATUS, STAGE_STATUS, SEQUENCE and PLAN_DATE
						// columns.
						lDSStakeHolders = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.sqlBank.GetWFStageStakeholders, parameters));
						if (lDSStakeHolders == null || lDSStakeHolders.Tables.Count <= 0 || lDSStakeHolders.Tables[0].Rows.Count <= 0)
						{
							//No stakeholders are exists for the given stage
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.NoStakeholdersFound, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
							return lReturn;
						}

						dtHolders = lDSStakeHolders.Tables[0];
						oTools = new CTools(ref moBaton);
						// If no detail rows match the process and stage, all checks are skipped
						// and the result is Success.
						drGetRows = oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Select("PROCESS_ID=" + processId + " AND STAGE_ID=" + stageId);
						if (drGetRows.Length > 0)
						{
							for (int loRowCntr = 0; loRowCntr < drGetRows.Length; loRowCntr++)
							{
								drCheckRows = null;
								// Single quotes in LOGIN_NAME are doubled so the filter literal
								// stays valid, e.g. O'Neil becomes 'O''Neil'.
								drCheckRows = dtHolders.Select("LOGIN_NAME='" + Convert.ToString(drGetRows[loRowCntr]["LOGIN_NAME"]).Replace("'", "''") + "'");

								// Zero matches or more than one match for the login both fail.
								if (drCheckRows.Length != 1)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.StakeholderNotFound, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
									return lReturn;
								}

								// A DBNull value gives an empty string, so TryParse yields 0 for
								// these fields.
								int.TryParse(drCheckRows[0]["STAGE_STATUS"].ToString(), out stageStat);
								int.TryParse(drCheckRows[0]["STATUS"].ToString(), out currRowStatus);

								// Each detail row carries one COLUMN_NAME/VALUE pair, so changing
								// both sequence and plan date for one user takes two rows.
								if (drGetRows[loRowCntr]["COLUMN_NAME"].ToString() == "SEQUENCE")
								{
									int.TryParse(drGetRows[loRowCntr]["VALUE"].ToString(), out inputSequence);

									// A VALUE that is not an integer parses to 0 and fails here as
									// well.
									if (inputSequence < 1)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.InvalidSequence, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
										return lReturn;
									}

									//is user has already performed any activity then won't allow to change sequence
									if (stageStat == (int)CEnumerator.Workflow.WFStageStatus.ASSIGNED)
									{
										// Once the stage is ASSIGNED, a user whose STATUS is set
										// and not WAITING cannot move to another sequence.
										// Resending the stored value passes, since the two are
										// compared as strings, e.g. "3" against "3".
										if (drCheckRows[0]["STATUS"] != DBNull.Value && currRowStatus != (int)CEnumerator.Workflow.WFUserStageStatus.WAITING
											&& inputSequence.ToString() != drCheckRows[0]["SEQUENCE"].ToString())
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.NotAllowToChangeSequence, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
											return lReturn;
										}

										//sequence can be repeated only if user is waiting for approval
										if (dtHolders.Select("STATUS <> " + (int)CEnumerator.Workflow.ApprovalStatus.WAITING + " AND SEQUENCE=" + inputSequence
											+ " AND LOGIN_NAME <> '" + Convert.ToString(drGetRows[loRowCntr]["LOGIN_NAME"]).Replace("'", "''") + "'").Length > 0)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.DuplicateSequenceNotAllowed, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
											return lReturn;
										}
									}

									// The new sequence is written into the stakeholder row, so
									// later detail rows and the ordering pass below check against
									// the updated values.
									drCheckRows[0]["SEQUENCE"] = inputSequence;
								}

								if (drGetRows[loRowCntr]["COLUMN_NAME"].ToString() == "PLAN_DATE")
								{
									// A DBNull VALUE means the plan date is being cleared; it
									// skips the past-date check.
									currPlanDate = null;
									if (drGetRows[loRowCntr]["VALUE"] != DBNull.Value)
									{
										// The value is read as a string and parsed with the
										// current culture.
										currPlanDate = Convert.ToDateTime(drGetRows[loRowCntr]["VALUE"].ToString());

										// Compared with the current time from CTools.GetDate at
										// second accuracy.
										if (currPlanDate < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.SECOND)))
										{
											//plan date should not be in past
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.PastDateNotAllowed, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
											return lReturn;
										}
									}

									prevPlanDate = null;
									if (drCheckRows[0]["PLAN_DATE"] != DBNull.Value)
									{
										prevPlanDate = Convert.ToDateTime(drCheckRows[0]["PLAN_DATE"].ToString());
									}

									//change in plan date is allowed only if user has waiting status
									if (stageStat == (int)CEnumerator.Workflow.WFStageStatus.ASSIGNED)
									{
										// Same rule as for sequence. Two nulls count as equal, and
										// null against a date counts as a change.
										if (drCheckRows[0]["STATUS"] != DBNull.Value && currRowStatus != (int)CEnumerator.Workflow.WFUserStageStatus.WAITING
											&& currPlanDate != prevPlanDate)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.NotAllowToChangeSequence, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
											return lReturn;
										}
									}

									if (currPlanDate == null)
									{
										// A cleared date is stored as DBNull so the ordering pass
										// treats it as having no date.
										drCheckRows[0]["PLAN_DATE"] = DBNull.Value;
									}
									else
									{
										drCheckRows[0]["PLAN_DATE"] = currPlanDate;
									}
								}
							}

							//check if sequence is lower then user should do activity 1st and if sequence is higher then user should not plan his activity before lower sequence user plan date

							dtHolders.AcceptChanges();
							dtHolders.DefaultView.Sort = "SEQUENCE,LOGIN_NAME";
							dtHolders.AcceptChanges();
							dtHolders = dtHolders.DefaultView.ToTable();

							// From here currPlanDate is the latest plan date seen so far in
							// sequence order.
							currPlanDate = null;

							for (int loRowCntr = 0; loRowCntr < dtHolders.Rows.Count; loRowCntr++)
							{
								prevPlanDate = null;
								if (dtHolders.Rows[loRowCntr]["PLAN_DATE"] != DBNull.Value)
								{
									prevPlanDate = Convert.ToDateTime(dtHolders.Rows[loRowCntr]["PLAN_DATE"].ToString());
								}

								// Fails when a row with a sequence plans earlier than a row ahead
								// of it. For example, sequence 1 on day 10 and sequence 2 on day 8
								// fails.
								if (dtHolders.Rows[loRowCntr]["SEQUENCE"] != DBNull.Value && currPlanDate != null && prevPlanDate != null
									&& prevPlanDate < currPlanDate)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.SequenceValidationIsWrong, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
									return lReturn;
								}

								// Rows without a plan date keep the running value, so sequence 1
								// on day 10, sequence 2 with no date, and sequence 3 on day 8
								// still fails.
								if (prevPlanDate != null)
								{
									currPlanDate = prevPlanDate;
								}
							}
						}
					}

					//all the details are correct
					lReturn = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				// Get the message list
				loErrMessages = new List<string>();
				loErrMessages.Add(ex.Message);
				// The exception text becomes the DataError message's argument, as in
				// ValidateRobos.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Errors.DataError, loErrMessages, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				// Finalize objects
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
				lDSStakeHolders = null;
				drCheckRows = null;
				dtHolders = null;
				drGetRows = null;
				parameters = null;
				oDiag = null;
				loErrMessages = null;
				oTools = null;
			}
			return lReturn;
		}

	}
}
