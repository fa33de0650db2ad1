/*
 * Deletes one or more work breakdown tasks and everything tied to them, and checks the input for
 * assigning a workflow to a task. RemoveTask reads the task id from INPUT_MAIN and queries the
 * rows to remove. For each row it removes any workflow run, deletes the task's detail and history
 * rows in one batch, and resets the parent task. It then drops the task's custom properties,
 * releases its document numbers and deletes its attached files. After the loop it queues a
 * percent-complete recalculation for the parent, or for the WBS when there is no parent.
 * ValidateDataAssignWF only checks that the required columns of its input are present and
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{
		/// <summary>
		/// Returns Failure on any early exit or exception, Success when every row is processed, and
		/// a separate code when the tasks are gone but a document number could not be released.
		/// Work already sent to the database for earlier rows is not undone by a later failure.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode RemoveTask(DataSet oDsInput)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDbManager = null;
			CNumberGenerator oNumbering = null;
			CCustomProperties oCustomProperties = null;
			CWorkflow oWorkFlow = null;
			Wrench_Utilities.CTools oTools = null;
			CDocument oDocument = null;

			// Starts as Failure so every early return reports failure without setting it; it
			// becomes Success only at the end of the try block.
			Wrench_Shared.CEnumerator.ReturnCode lnRc = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			// Sticky across all rows: once any number release fails, it stays Failure and changes
			// the final return code.
			Wrench_Shared.CEnumerator.ReturnCode lnDocDelSts = Wrench_Shared.CEnumerator.ReturnCode.Success;

			DataSet oDsTmp = null;
			DataSet oDsInputWf = null;
			DataSet oDsParams = null;
			DataSet oDsCpdata = null;
			DataSet oDsInputFile = null;
			DataSet oDsTasks = null;
			DataRow oDrNew = null;

			string lcSQL = string.Empty;
			string lcSetStatement = string.Empty;
			List<string> loParamVal = null;
			List<string> loSQLBank = null;
			List<string> loParams = null;

			int lnTaskId = -1;
			int lnParentId = -1;
			int lnTaskRevNo = -1;
			int lnWbsRevno = -1;
			int lnWbsId = -1;
			int lnWbsSlNo = -1;
			bool lbRc = true;

			CUtility oUtility = new CUtility(ref moBaton);

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.System);

				// Checks only the first INPUT_MAIN row for a numeric TASK_ID; if the INPUT_MAIN
				// table itself is absent, the name lookup yields null and the exception lands in
				// the catch block instead.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskId) == false)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2),
						"",
						-1,
						-1,
						"",
						(int)Wrench_Shared.CEnumerator.MessageLevel.Message,
						null,
						Wrench_Shared.CEnumerator.MessageType.Error,
						null,
						Wrench_Shared.CEnumerator.ReturnCode.Failure);

					return lnRc;
				}

				oDbManager = new Wrench_Utilities.CDBManager(ref moBaton);
				oWorkFlow = new CWorkflow(ref moBaton);
				oTools = new Wrench_Utilities.CTools(ref moBaton);
				oNumbering = new CNumberGenerator(ref moBaton);
				oCustomProperties = new CCustomProperties(ref moBaton);

				// Runs after the helpers are built, so a validation failure still passes through
				// the finally block and its Alert diagnosis.
				if (ValidateRemoveTask(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
				{
					return lnRc;
				}

				loParamVal = new List<string>();
				loParamVal.Add(lnTaskId.ToString());
				lcSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 92, loParamVal);
				// Each row this query returns is handled as one task in the loop below, so a
				// single input id can remove several tasks.
				oDsTmp = oDbManager.GetData(lcSQL);

				if (oDsTmp == null || oDsTmp.Tables.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DBManager, 26), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Message, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure);
					return lnRc;
				}

				for (int i = 0; i < oDsTmp.Tables[0].Rows.Count; i++)
				{
					// TryParse writes 0 when the text does not parse, so a DBNull PARENT_ID
					// becomes 0 and the later "> 0" tests treat the task as having no parent.
					// These variables are overwritten on every row, so after the loop they hold
					// the values of the last row.
					int.TryParse(oDsTmp.Tables[0].Rows[i]["PARENT_ID"].ToString(), out lnParentId);
					int.TryParse(oDsTmp.Tables[0].Rows[i]["TASK_ID"].ToString(), out lnTaskId);
					int.TryParse(oDsTmp.Tables[0].Rows[i]["TASK_REVNO"].ToString(), out lnTaskRevNo);
					int.TryParse(oDsTmp.Tables[0].Rows[i]["WBS_REVNO"].ToString(), out lnWbsRevno);
					int.TryParse(oDsTmp.Tables[0].Rows[i]["WBS_ID"].ToString(), out lnWbsId);

					// Remove workflow for this task, if any
					if (oDsTmp.Tables[0].Rows[i]["RUN_ID"].ToString() != string.Empty && int.Parse(oDsTmp.Tables[0].Rows[i]["RUN_ID"].ToString()) > 0)
					{
						// The workflow removal runs before any delete, and a failure here returns
						// before this task's rows are touched, though tasks from earlier rows stay
						// removed.
						oDsInputWf = new DataSet();

						if (oWorkFlow.GetInputSchema(Wrench_Shared.CEnumerator.Workflow.Operations.Remove, ref oDsInputWf) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{
							return lnRc;
						}

						if (oDsInputWf != null && oDsInputWf.Tables.Count > 0)
						{
							oDrNew = null;

							oDrNew = oDsInputWf.Tables["INPUT_MAIN"].NewRow();
							// PROCESS_ID 1 and the run id form the single row the workflow Remove
							// operation reads.
							oDrNew["PROCESS_ID"] = 1;
							oDrNew["RUN_ID"] = int.Parse(oDsTmp.Tables[0].Rows[i]["RUN_ID"].ToString());
							oDsInputWf.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
							oDsInputWf.AcceptChanges();
						}

						if (oWorkFlow.WFOperations(Wrench_Shared.CEnumerator.Workflow.Operations.Remove, ref oDsInputWf) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{
							return lnRc;
						}
					}

					// The file list is read now, before the batch deletes run, and is used only
					// after the batch, when the files are deleted one by one.
					oDsTasks = new DataSet();
					loSQLBank = new List<string>();

					loParamVal = new List<string>();
					loParamVal.Add(lnTaskId.ToString());
					lcSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 315, loParamVal);
					oDsTasks = oDbManager.GetData(lcSQL);

					// Carry out all the deletes -- from detail table first

					loSQLBank = new List<string>();
					loParamVal = new List<string>();

					loParamVal.Add(lnTaskId.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2011, loParamVal));

					loParamVal = new List<string>();
					loParamVal.Add(lnTaskId.ToString());
					// The literal 1 is passed as the second parameter for this statement and again
					// in the statements below that take it.
					loParamVal.Add((1).ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2012, loParamVal));

					loParamVal = new List<string>();
					loParamVal.Add(lnTaskId.ToString());

					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2007, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2047, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2046, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2006, loParamVal));

					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2014, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2030, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2031, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2032, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2024, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2023, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2027, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2034, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2033, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2041, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2051, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2052, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2053, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2065, loParamVal));

					// Following have no Old Value History
					loParamVal = new List<string>();
					loParamVal.Add((1).ToString());
					loParamVal.Add(lnTaskId.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Radar, 2022, loParamVal));

					loParamVal = new List<string>();
					loParamVal.Add(lnTaskId.ToString());
					loParamVal.Add((1).ToString());
					loParamVal.Add(lnTaskRevNo.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SQLBank, 2041, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SQLBank, 2042, loParamVal));
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SQLBank, 2043, loParamVal));

					// Now for update
					oDsParams = null;
					// A fresh parameter list is needed because the set clause is the first
					// parameter here, unlike the statements before it.
					loParamVal = new List<string>();
					lcSetStatement = string.Empty;

					// MakeParm adds to oDsParams, which was nulled just before, so the set clause
					// holds exactly these two columns: the login name and the current time to the
					// second.
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"LAST_EDITED_BY",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Text,
							moBaton.msLoginName,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
						"LAST_EDITED_ON",
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
						oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, true, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.Full),
						Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					// The client time zone is passed so the date value is rendered for that zone
					// in the set clause.
					lcSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);

					loParamVal.Add(lcSetStatement);
					loParamVal.Add(lnTaskId.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 1003, loParamVal));

					loParamVal = new List<string>();
					// The WBS revision number comes first and the task id second for this
					// statement.
					loParamVal.Add(lnWbsRevno.ToString());
					loParamVal.Add(lnTaskId.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 3012, loParamVal));

					loParamVal = new List<string>();
					loParamVal.Add(lnTaskId.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 2013, loParamVal));

					// Assign 0 percent complete for parent task
					if (lnParentId > 0)
					{
						lcSetStatement = string.Empty;
						oDsParams = null;

						// Resets the parent to 0 percent and status 0 and clears all its actual,
						// internal and baseline dates, including the manual ones covered below.
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"PERCENT_COMPLETED",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Decimal,
							(0).ToString(),
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"STATUS",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
							(0).ToString(),
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"ACT_START_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"ACT_FINISH_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"INTR_START_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"INTR_FINISH_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"BASELINE_START_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"BASELINE_FINISH_DATE",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						// Incase task was set manual earlier
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"ACT_START_DATE_MANUAL",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"ACT_FINISH_DATE_MANUAL",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date,
							null,
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

						lcSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);

						loParamVal = new List<string>();
						loParamVal.Add(lcSetStatement);
						// Uses the raw PARENT_ID text of the row rather than lnParentId; both hold
						// the same value when the block is reached, since lnParentId must be above
						// 0.
						loParamVal.Add(oDsTmp.Tables[0].Rows[i]["PARENT_ID"].ToString());
						loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 1022, loParamVal));
					}

					// Remove WBS Task Attachment
					oDsParams = null;
					// Looks up the task's SLNO while its WBS_DETAILS row still exists, because the
					// batch that deletes it has not run yet; statement 1061 needs that serial
					// number.
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"TASK_ID",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
							lnTaskId.ToString(),
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					// A -1 result aborts before this task's batch executes, so this task stays
					// intact while tasks from earlier rows remain removed.
					if ((int)oDbManager.GetFieldValue<int>("WBS_DETAILS", "SLNO", ref lnWbsSlNo, oDsParams) == -1)
					{
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 568),
							"",
							-1,
							-1,
							"",
							(int)Wrench_Shared.CEnumerator.MessageLevel.Message,
							null,
							Wrench_Shared.CEnumerator.MessageType.Error,
							null,
							Wrench_Shared.CEnumerator.ReturnCode.Failure);
						return lnRc;
					}

					loParamVal = new List<string>();
					loParamVal.Add(lnWbsId.ToString());
					loParamVal.Add(lnWbsSlNo.ToString());
					loSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 1061, loParamVal));

					// Every statement queued for this task goes to the database in one ExecuteSQL
					// call, in the order they were added; a failure returns Failure before custom
					// properties, numbers or files are touched.
					if (oDbManager.ExecuteSQL(loSQLBank) != Wrench_Shared.CEnumerator.ReturnCode.Success)
					{ moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DBManager, 26), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Message, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); return lnRc; }

					oDrNew = null;
					// Custom properties are removed after the batch succeeds, as a separate call
					// that is not part of that batch.
					oDsCpdata = oCustomProperties.GetSchemaRemoveCustomProperties();
					oDrNew = oDsCpdata.Tables["INPUT_MAIN"].NewRow();
					oDrNew["PROCESS_ID"] = 1;
					oDrNew["OBJECT_ID"] = lnTaskId;
					oDrNew["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.Task;

					oDsCpdata.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
					oDsCpdata.Tables["INPUT_MAIN"].AcceptChanges();

					if (oCustomProperties.RemoveCustomProperties(ref oDsCpdata) != Wrench_Shared.CEnumerator.ReturnCode.Success)
					{ return lnRc; }

					// Reset per row so one task's release failures do not mark the next task,
					// while lnDocDelSts keeps the overall result.
					lbRc = true;

					// Release numbers
					if (oDsTmp.Tables[0].Rows[i]["DOC_NO"] != DBNull.Value && oDsTmp.Tables[0].Rows[i]["DOC_NO"].ToString().Length > 0)
					{
						if (oNumbering.MarkDeletedNumbers(oDsTmp.Tables[0].Rows[i]["DOC_NO"].ToString(), (int)Wrench_Shared.CEnumerator.Numbering.GroupId.DefaultModule) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{ lbRc = false; }
					}

					if (oDsTmp.Tables[0].Rows[i]["CLIENT_DOC_NO"] != DBNull.Value && oDsTmp.Tables[0].Rows[i]["CLIENT_DOC_NO"].ToString().Length > 0)
					{
						if (oNumbering.MarkDeletedNumbers(oDsTmp.Tables[0].Rows[i]["CLIENT_DOC_NO"].ToString(), (int)Wrench_Shared.CEnumerator.Numbering.GroupId.DefaultModule) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{ lbRc = false; }
					}

					if (oDsTmp.Tables[0].Rows[i]["VENDOR_DOC_NO"] != DBNull.Value && oDsTmp.Tables[0].Rows[i]["VENDOR_DOC_NO"].ToString().Length > 0)
					{
						if (oNumbering.MarkDeletedNumbers(oDsTmp.Tables[0].Rows[i]["VENDOR_DOC_NO"].ToString(), (int)Wrench_Shared.CEnumerator.Numbering.GroupId.DefaultModule) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{ lbRc = false; }
					}

					if (lbRc == false)
					{ lnDocDelSts = Wrench_Shared.CEnumerator.ReturnCode.Failure; }

					// Remove File, if any, associated
					if (oDsTasks != null && oDsTasks.Tables.Count > 0 && oDsTasks.Tables[0].Rows.Count > 0)
					{
						oDocument = new CDocument(ref moBaton);

						// One delete request is built per attached file row, each with its own
						// fresh schema dataset.
						for (int k = 0; k < oDsTasks.Tables[0].Rows.Count; k++)
						{
							oDsInputFile = oDocument.GetSchemaDeleteFile();
							oDrNew = null;

							oDrNew = oDsInputFile.Tables["INPUT_MAIN"].NewRow();
							oDrNew["PROCESS_ID"] = 1;
							oDrNew["FILE_ID"] = oDsTasks.Tables[0].Rows[k]["FILE_ID"];

							oDsInputFile.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
							oDsInputFile.AcceptChanges();

							// The return code is not checked, so a file that fails to delete does
							// not stop the removal or change the result.
							oDocument.DeleteFile(oDsInputFile);
						}
					}

					// Logged once per task, after its batch, properties, numbers and files have
					// been handled.
					LogOperation(Wrench_Shared.CEnumerator.LogOperations.Removed, Wrench_Shared.CEnumerator.Objects.Task, lnTaskId, lnTaskRevNo, "Task removed.");
				}// For all selected tasks

				// Reset so that only the lookup below can make it positive; if the last row had no
				// parent the lookup is skipped and it stays -1.
				lnTaskId = -1;

				// Update Percent complete for parent task
				if (lnParentId > 0)
				{
					oDsParams = null;
					// Only the parent of the last processed row is considered here, since
					// lnParentId was overwritten on every row.
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams,
							"PARENT_ID",
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
							lnParentId.ToString(),
							Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					// GetFieldValue answers -1 also when no row matches (no task left under the
					// parent): only a -1 while a task is still there is a failed lookup. On that
					// failure the tasks are already deleted, so only the recalculation is skipped.
					if ((int)oDbManager.GetFieldValue<int>("WBS_DETAILS", "TASK_ID", ref lnTaskId, oDsParams) == -1 && oDbManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsParams) > 0)
					{
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 515),
										"",
										-1,
										-1,
										"",
										(int)Wrench_Shared.CEnumerator.MessageLevel.Message,
										null,
										Wrench_Shared.CEnumerator.MessageType.Error,
										null,
										Wrench_Shared.CEnumerator.ReturnCode.Failure);
						return lnRc;
					}
				}

				// When the lookup found a remaining task under the parent, its id replaces
				// lnParentId, so the percent-complete request below is raised for that task id.
				if (lnTaskId > 0)
				{
					lnParentId = lnTaskId;
				}

				if (lnParentId > 0)
				{
					// The recalculation is queued as a scheduled process at object level rather
					// than run here.
					oUtility.ScheduledProcessRequest(lnParentId, Wrench_Shared.CEnumerator.Objects.Task,
						(int)Wrench_Shared.CEnumerator.ScheduledProcesses.PERCENT_COMPLETED, (int)Wrench_Shared.CEnumerator.ActionLevel.Object);
				}
				else
				{
					// With no parent, the WBS total is updated directly, using the WBS id from the
					// last processed row.
					UpdateWBSActualPercentage(lnWbsId);
				}

				lnRc = Wrench_Shared.CEnumerator.ReturnCode.Success;
			}
			catch (Exception exc)
			{
				// The exception text becomes a parameter of the generic error message; lnRc stays
				// Failure.
				loParams = new List<string>();
				loParams.Add(exc.Message);

				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, loParams),
								"",
								-1,
								-1,
								"",
								(int)Wrench_Shared.CEnumerator.MessageLevel.Message,
								null,
								Wrench_Shared.CEnumerator.MessageType.Error,
								null,
								Wrench_Shared.CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				// Runs on every path, early returns included, so the Alert diagnosis always pairs
				// with the System diagnosis taken at the start.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Alert);
				oDiagnostics = null;
				oDbManager = null;
				oWorkFlow = null;
				oTools = null;
				oDsParams = null;
				oDsTmp = null;
				oDrNew = null;
				loParamVal = null;
				loSQLBank = null;
				loParams = null;
				oNumbering = null;
				oCustomProperties = null;
				oDsInputWf = null;
			}

			// If there was no error yet and count still points to Success
			// then finally success should be overridden with "Panic_Test_Complete"
			if (lnRc == Wrench_Shared.CEnumerator.ReturnCode.Success)
			{ lnRc = (int)lnDocDelSts == -1 ? Wrench_Shared.CEnumerator.ReturnCode.Panic_Test_Complete : lnRc; }

			// Early returns inside the try leave the method with Failure before reaching this
			// point, so the remap above applies only to a fully completed run.
			return lnRc;
		}

		/// <summary>
		/// Returns Success only when the tools helper accepts INPUT_MAIN with PROCESS_ID, TASK_ID
		/// and WF_TEAM_ID present and non-null; any other outcome is Failure.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateDataAssignWF(DataSet oDsInput)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode lnRc = Wrench_Shared.CEnumerator.ReturnCode.Failure;

			string lcDataTableName = string.Empty;
			string lcInConditions = string.Empty;
			string lcInNullabilityStatus = string.Empty;
			List<Wrench_Shared.CMessage> loMessages = null; 
			List<string> loMessage = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.System);

				// Only a null dataset or one with no tables is caught here; a missing INPUT_MAIN
				// table is left to ValidateInputDataTable.
				if (oDsInput == null || oDsInput.Tables.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2),
													   "",
													   -1,
													   -1,
													   "",
													   (int)Wrench_Shared.CEnumerator.MessageLevel.Message,
													   null,
													   Wrench_Shared.CEnumerator.MessageType.Error,
													   null,
													   Wrench_Shared.CEnumerator.ReturnCode.Failure);
					return lnRc;
				}

				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
				loMessages = new List<Wrench_Shared.CMessage>();

				// The same three column names are given both as required columns and as columns
				// that must not be null.
				lcDataTableName = "INPUT_MAIN";
				lcInConditions = "PROCESS_ID,TASK_ID,WF_TEAM_ID";
				lcInNullabilityStatus = "PROCESS_ID,TASK_ID,WF_TEAM_ID";

				// Messages from the check collect in loMessages rather than on moBaton directly.
				if (oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BizLogic,
					ref loMessages,
					ref oDsInput,
					lcDataTableName,
					lcInConditions,
					lcInNullabilityStatus))
				{ lnRc = Wrench_Shared.CEnumerator.ReturnCode.Success; }
			}
			catch (Exception exc)
			{
				loMessage = new List<string>();
				loMessage.Add(exc.Message);

				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, loMessage),
													   "",
													   -1,
													   -1,
													   "",
													   (int)Wrench_Shared.CEnumerator.MessageLevel.Message,
													   null,
													   Wrench_Shared.CEnumerator.MessageType.Error,
													   null,
													   Wrench_Shared.CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				// Copies collected messages onto moBaton in finally, so they are reported whether
				// validation passed, failed or threw.
				if (loMessages != null && loMessages.Count > 0)
				{ moBaton.Messages.AddRange(loMessages); }

				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Alert);
				oDiagnostics = null;				
				loMessages = null;
				loMessage = null;
			}

			return lnRc;
		}
	}
}
