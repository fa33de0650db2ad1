/*
 * Refreshes an order's work breakdown task rules and its workflow copy recipients. It reads rows
 * from SQL bank queries, reshapes them into the input tables that
 * CWorkBreakdownStructure.ManageTask and CWorkflow.WFProcess take, and hands them on. Both public
 * methods share moBaton, which carries the diagnostics context and collects error messages. Each
 * method starts at InternalAppError and changes the result only on the paths that set it. A caught
 * exception becomes a message on moBaton, and a finally block closes the diagnosis on every
 * return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
	public partial class CProjects
	{
		/// <summary>
		/// Builds one entry of the comma-joined login list passed to SQL bank entry 33. A null name
		/// counts as empty. Each apostrophe becomes two copies of the marker string. The result
		/// gets N plus the marker in front and the marker at the end. Example: O'Brien gives N,
		/// marker, O, marker, marker, Brien, marker.
		/// </summary>
		private static string FormatLoginNameLiteral(string sLoginName)
		{
			string sEscaped = (sLoginName ?? string.Empty).Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*");
			return "N*_NCS_SINGLE_QUOTES_*" + sEscaped + "*_NCS_SINGLE_QUOTES_*";
		}

		/// <summary>
		/// Rebuilds the task rules of an order's WBS with one ManageTask update per distinct task,
		/// then optionally rolls up the WBS percentage. A flag parameter equal to 1 enables copying
		/// of its field into update rows; any other value leaves that field out. The result is
		/// Success on completion, Failure when the WBS query returns no rows, and InternalAppError
		/// for bad input, schema or ManageTask errors, or exceptions.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode RefreshRulesetWBS(int iOrderID, int iUpdPlanFinish, int iUpdForecastFinish, int iUpdPercentCompltn, int iUpdCriteria, int iUpdWBSPercent)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.InternalAppError;
			List<string> vasParms = null;
			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				
				Wrench_Utilities.CDBManager oDBManager = null;
				CWorkBreakdownStructure oWorkBreakdown = new CWorkBreakdownStructure(ref moBaton);
				
				// A non-positive order ID is rejected before any database work, with message 2 and
				// InternalAppError.
				if (iOrderID <= 0)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorMessage, null, Wrench_Shared.CEnumerator.ReturnCode.InternalAppError, null);
					return iRetVal;
				}
				
				System.Data.DataSet oDsOrder_Input = new System.Data.DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsOrder_Input, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
				
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				vasParms = new List<string>();
				// An order with no ORDER_MASTER row stops here with message 246, so the WBS query
				// never runs for an unknown order.
				if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsOrder_Input) == 0)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 246), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorMessage, null, Wrench_Shared.CEnumerator.ReturnCode.InternalAppError, null);
					return iRetVal;
				}
				
				// Entry 98 gets three parameters in this order: the order ID, the operator "!="
				// and "-1". The rows it returns hold one rule each, with TASK_ID, OP_TYPE and the
				// rule fields read below.
				List<string> vasWBSParm = new List<string>();
				vasWBSParm.Add(iOrderID.ToString());
				vasWBSParm.Add("!=");
				vasWBSParm.Add("-1");
				string sWBSQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 98, vasWBSParm);
				
				System.Data.DataSet oWBS_DS = new System.Data.DataSet();
				oWBS_DS = oDBManager.GetData(sWBSQuery, false);
				
				
				if (oWBS_DS != null && oWBS_DS.Tables.Count > 0 && oWBS_DS.Tables[0].Rows.Count > 0)
				{
					int iWBSID = 0;
					int iWBSRevno = 0;
					
					// WBS_ID and WBS_REVNO come from the first row only, and an unparsable value
					// leaves 0. Both feed UpdateWBSPercentage and the log entry.
					int.TryParse(oWBS_DS.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSID);
					int.TryParse(oWBS_DS.Tables[0].Rows[0]["WBS_REVNO"].ToString(), out iWBSRevno);
					
					// Each TASK_ID is processed once. Rows for tasks 7, 7 and 9 give two loop
					// passes, and the two rules of task 7 are gathered by the Select below.
					System.Data.DataTable oDistinctTasks = new System.Data.DataView(oWBS_DS.Tables[0]).ToTable(true, "TASK_ID");
					
					System.Data.DataSet oManageTaskSchemaDS = new DataSet();
					if (oDistinctTasks != null && oDistinctTasks.Rows.Count > 0)
					{
						// The update schema is fetched once and then cloned per task, so a schema
						// failure stops before any task is touched.
						if (oWorkBreakdown.GetInputSchemaManageTask(Wrench_Shared.CEnumerator.Task.Operations.Update, ref oManageTaskSchemaDS) == Wrench_Shared.CEnumerator.ReturnCode.InternalAppError)
						{
							return iRetVal;
						}
						
						// The column is added only when the schema lacks it, so every main row
						// below can set it to 1.
						if (!oManageTaskSchemaDS.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
						{
							oManageTaskSchemaDS.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
						}
						
						int iTaskID = 0;
						// iSeqCount keeps rising across tasks, so the first task's rows carry
						// PROCESS_ID 1, the second's 2, and so on. Within one task, the main row
						// and its rule rows share that number.
						int iSeqCount = 0;
						System.Data.DataSet oManageTaskDS = null;
						
						for (int iwBS = 0; iwBS < oDistinctTasks.Rows.Count; iwBS++)
						{
							oManageTaskDS = null;
							oManageTaskDS = new DataSet();
							// Clone copies the table structure without rows, so each ManageTask
							// call carries only the current task's main row and rules.
							oManageTaskDS = oManageTaskSchemaDS.Clone();
							
							int.TryParse(oDistinctTasks.Rows[iwBS]["TASK_ID"].ToString(), out iTaskID);
							
							DataRow[] dRows = null;
							dRows = oWBS_DS.Tables[0].Select("TASK_ID =" + iTaskID);
							if (dRows != null && dRows.Length > 0)
							{
								DataRow odInsertRow;
								
								for (int ircnt = 0; ircnt < dRows.Length; ircnt++)
								{
									// Only one main row is created per task. The first rule row
									// creates it, and later rule rows find it through the Select,
									// so iSeqCount is not advanced again for the same task.
									if (oManageTaskDS.Tables["INPUT_MAIN"].Rows.Count < 1)
									{
										iSeqCount++;
										odInsertRow = oManageTaskDS.Tables["INPUT_MAIN"].NewRow();
										odInsertRow["PROCESS_ID"] = iSeqCount;
										odInsertRow["TASK_ID"] = iTaskID;
										odInsertRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
										oManageTaskDS.Tables["INPUT_MAIN"].Rows.Add(odInsertRow);
									}
									else
									{
										DataRow[] odMainRow = null;
										odMainRow = oManageTaskDS.Tables["INPUT_MAIN"].Select("TASK_ID =" + iTaskID);
										if (odMainRow == null || odMainRow.Length < 1)
										{
											iSeqCount++;
											odInsertRow = oManageTaskDS.Tables["INPUT_MAIN"].NewRow();
											odInsertRow["PROCESS_ID"] = iSeqCount;
											odInsertRow["TASK_ID"] = iTaskID;
											odInsertRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
											oManageTaskDS.Tables["INPUT_MAIN"].Rows.Add(odInsertRow);
										}
									}
									
									// OP_TYPE "U" feeds INPUT_RULE_UPDATE and "I" feeds
									// INPUT_RULE_CREATE. Any other value only makes sure the main
									// row exists.
									if (dRows[ircnt]["OP_TYPE"].ToString().Equals("U"))
									{
										odInsertRow = null;
										odInsertRow = oManageTaskDS.Tables["INPUT_RULE_UPDATE"].NewRow();
										odInsertRow["PROCESS_ID"] = iSeqCount;
										odInsertRow["RULE_ID"] = dRows[ircnt]["RULE_ID"];
										odInsertRow["RULE_DESCRIPTION"] = dRows[ircnt]["RULE_DESCRIPTION"].ToString();
										odInsertRow["SL_NO"] = dRows[ircnt]["SL_NO"];
										odInsertRow["CUST_PLANNED_VALUE"] = dRows[ircnt]["COMPLETION_CUST_PERCENTAGE_RULE"];

										// An update row leaves a field unset unless its flag is 1.
										if (iUpdPlanFinish == 1)
										{
											odInsertRow["PLAN_FINISH_DATE"] = dRows[ircnt]["PLAN_FINISH_DATE"];
										}

										if (iUpdForecastFinish == 1)
										{
											odInsertRow["FORECAST_FINISH_DATE"] = dRows[ircnt]["FORECAST_FINISH_DATE"];
										}

										if (iUpdPercentCompltn == 1)
										{
											int iProgressValueType = 0;
											// When the column is absent or its value cannot be
											// parsed, iProgressValueType stays 0 and is compared
											// as 0.
											if (dRows[ircnt].Table.Columns.Contains("PROGRESS_VALUE_TYPE")) { int.TryParse(dRows[ircnt]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType); }
											// Rules of the ProgressSlider type keep their own
											// completion percentage; every other type takes
											// COMPLETION_PERCENTAGE_RULE.
											if (iProgressValueType != (int)Wrench_Shared.CEnumerator.RuleProgressValueTypes.ProgressSlider) { odInsertRow["COMPLETION_PERCENTAGE"] = dRows[ircnt]["COMPLETION_PERCENTAGE_RULE"]; }
										}

										if (iUpdCriteria == 1)
										{
											// DBNull prints as an empty string, so a null or empty
											// RULE_TEXT is written as string.Empty rather than
											// DBNull. RULE_TEXT_INTERNAL below is handled the same
											// way.
											if (dRows[ircnt]["RULE_TEXT"].ToString().Length == 0)
											{
												odInsertRow["RULE_TEXT"] = string.Empty;
											}
											else
											{
												odInsertRow["RULE_TEXT"] = dRows[ircnt]["RULE_TEXT"];
											}
											
											if (dRows[ircnt]["RULE_TEXT_INTERNAL"].ToString().Length == 0)
											{
												odInsertRow["RULE_TEXT_INTERNAL"] = string.Empty;
											}
											else
											{
												odInsertRow["RULE_TEXT_INTERNAL"] = dRows[ircnt]["RULE_TEXT_INTERNAL"];
											}
										}
										
										oManageTaskDS.Tables["INPUT_RULE_UPDATE"].Rows.Add(odInsertRow);
									}
									
									if (dRows[ircnt]["OP_TYPE"].ToString().Equals("I"))
									{
										odInsertRow = null;
										odInsertRow = oManageTaskDS.Tables["INPUT_RULE_CREATE"].NewRow();
										odInsertRow["PROCESS_ID"] = iSeqCount;
										odInsertRow["RULE_ID"] = dRows[ircnt]["RULE_ID"];
										odInsertRow["SL_NO"] = dRows[ircnt]["SL_NO"];
										
										odInsertRow["RULE_TYPE"] = 0;
										odInsertRow["RULE_DESCRIPTION"] = dRows[ircnt]["RULE_DESCRIPTION"].ToString();
										// Created rules always copy both dates and both
										// percentages, whatever the update flags say.
										odInsertRow["PLAN_FINISH_DATE"] = dRows[ircnt]["PLAN_FINISH_DATE"];
										odInsertRow["FORECAST_FINISH_DATE"] = dRows[ircnt]["FORECAST_FINISH_DATE"];
										odInsertRow["COMPLETION_PERCENTAGE"] = dRows[ircnt]["COMPLETION_PERCENTAGE_RULE"];
										odInsertRow["CUST_PLANNED_VALUE"] = dRows[ircnt]["COMPLETION_CUST_PERCENTAGE_RULE"];
										
										oManageTaskDS.Tables["INPUT_RULE_CREATE"].Rows.Add(odInsertRow);
									}
								}
								
								// ManageTask runs once per task with rules. An InternalAppError
								// ends the method at once, and tasks submitted earlier in the loop
								// are not reverted here.
								if (oWorkBreakdown.ManageTask(ref oManageTaskDS, Wrench_Shared.CEnumerator.Task.Operations.Update) == Wrench_Shared.CEnumerator.ReturnCode.InternalAppError)
								{
									return iRetVal;
								}
							}
						}
						
						// The percentage roll-up runs only after every task has been submitted.
						if (iUpdWBSPercent == 1)
						{
							if (oWorkBreakdown.UpdateWBSPercentage(iWBSID) == Wrench_Shared.CEnumerator.ReturnCode.InternalAppError)
							{
								return iRetVal;
							}
						}
					}
					
					// The log entry is written whenever WBS rows were found, even when no task was
					// processed.
					oWorkBreakdown.LogOperation(Wrench_Shared.CEnumerator.LogOperations.RefreshWBS, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iWBSID, iWBSRevno, "WBS refreshed.");
				}
				else
				{
					// With no WBS rows, message 201 is added with the still-empty parameter list,
					// and the method returns Failure rather than InternalAppError.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 201, vasParms), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorMessage, null, Wrench_Shared.CEnumerator.ReturnCode.InternalAppError, null);
					iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return iRetVal;
				}
				
				iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
			}
			#region Catch_Block
			catch (System.Exception Exc)
			{
				// The exception text becomes the only parameter of message 1. iRetVal is still
				// InternalAppError here, because Success is assigned only as the last step of the
				// try block.
				vasParms = new List<string>();
				vasParms.Add(Exc.Message.ToString());
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 1, vasParms), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorMessage, null, Wrench_Shared.CEnumerator.ReturnCode.InternalAppError, null);
			}
			#endregion
			finally
			{
				// The finally block also runs on every early return, so each entry diagnosis is
				// matched by an exit.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
			}
			return iRetVal;
		}
	
		/// <summary>
		/// Rebuilds workflow recipients for an order and runs the RefreshResources operation.
		/// INPUT_MAIN supplies ORDER_ID, and the four change tables supply LOGIN_NAME values. The
		/// dataset is passed by ref because, when the workflow call fails, its per-process results
		/// are merged into or added as PROCESS_DETAILS on the caller's dataset. The result is
		/// Success, NOTFOUND, Failure, or InternalAppError when the workflow fails or an exception
		/// occurs.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode RefreshWorkflow_CcUsers(ref System.Data.DataSet oDsInput)
		{
			List<string> vasParms = null;
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			
			Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.InternalAppError;
			
			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				
				Wrench_Utilities.CDBManager oDBManager = null;
				List<string> vasSQLs = new List<string>();
				string sSQL = string.Empty;
				string sUnionSQL = string.Empty;
				string sResSQL = string.Empty;
				string sLoginNames = string.Empty;
				string sNewCCSQL = string.Empty;
				string sOldCCSQL = string.Empty;
				System.Data.DataSet oDB_Results = null;
				System.Data.DataSet oDsForWF = null;
				System.Data.DataTable oDtForWF = null;
				System.Data.DataTable oDtProcessDetails = null;
				System.Data.DataTable oDtInputResourcesModified = null;
				System.Data.DataTable oDtInputMain = null;
				System.Data.DataColumn oDColumn = null;
				int iOrderID = -1;
				
				// The check covers at least five tables and one INPUT_MAIN row. The four change
				// tables are read by name later, so a missing one surfaces only as an exception
				// there, which the catch block reports.
				if (oDsInput == null || oDsInput.Tables.Count < 5 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					// The thrown exception is caught below and reported as message 1, and the
					// result is InternalAppError.
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 2));
				}
				
				// Only the first INPUT_MAIN row is read. TryParse overwrites the initial -1, so an
				// unparsable ORDER_ID becomes 0.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
				
				vasParms = new List<string>();
				vasParms.Add(iOrderID.ToString());
				
				// Four queries are built, each with the order ID alone: entry 125 into sResSQL,
				// 127 into sOldCCSQL, 126 into sSQL and 128 into sNewCCSQL.
				sResSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 125, vasParms);
				
				vasParms = new List<string>();
				vasParms.Add(iOrderID.ToString());
				sOldCCSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 127, vasParms);
				
				vasParms = new List<string>();
				vasParms.Add(iOrderID.ToString());
				sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 126, vasParms);
				
				vasParms = new List<string>();
				vasParms.Add(iOrderID.ToString());
				sNewCCSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 128, vasParms);
				
				
				// With no change rows at all, one unfiltered UNION ALL of all four queries is the
				// only statement.
				if (oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count < 1 && oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count < 1 && oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count < 1 && oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count < 1)
				{
					sSQL = sResSQL + " UNION ALL " + sSQL + " UNION ALL " + sOldCCSQL + " UNION ALL " + sNewCCSQL;
					vasSQLs.Add(sSQL);
				}
				else
				{
					// Each non-empty change table adds one statement from entry 33. That statement
					// receives a union with apostrophes replaced by the marker, plus the login
					// list. Added resources use sResSQL and sSQL, added roles use sSQL, removed
					// resources use the old and new CC queries, and removed roles use sNewCCSQL.
					if (oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count > 0)
					{
						for (int icnt = 0; icnt < oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count; icnt++)
						{
							// sLoginNames is not cleared between the four tables. If added
							// resources list ann and removed roles list bob, the removed-role
							// statement receives both names.
							if (sLoginNames.Length < 1)
							{
								sLoginNames = FormatLoginNameLiteral(oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
							else
							{
								sLoginNames = sLoginNames + "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
						}
						
						sUnionSQL = sResSQL + " UNION ALL " + sSQL;
						vasParms = new List<string>();
						vasParms.Add(sUnionSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
						vasParms.Add(sLoginNames);
						vasSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 33, vasParms));
					}
					
					if (oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count > 0)
					{
						for (int icnt = 0; icnt < oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count; icnt++)
						{
							if (sLoginNames.Length < 1)
							{
								sLoginNames = FormatLoginNameLiteral(oDsInput.Tables["INPUT_ADD_ROLE"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
							else
							{
								sLoginNames = sLoginNames + "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_ADD_ROLE"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
						}
						
						sUnionSQL = sSQL;
						vasParms = new List<string>();
						vasParms.Add(sUnionSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
						vasParms.Add(sLoginNames);
						vasSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 33, vasParms));
					}
					
					if (oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count > 0)
					{
						for (int icnt = 0; icnt < oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count; icnt++)
						{
							if (sLoginNames.Length < 1)
							{
								sLoginNames = FormatLoginNameLiteral(oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
							else
							{
								sLoginNames = sLoginNames + "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
						}
						
						sUnionSQL = sOldCCSQL + " UNION ALL " + sNewCCSQL;
						vasParms = new List<string>();
						vasParms.Add(sUnionSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
						vasParms.Add(sLoginNames);
						vasSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 33, vasParms));
					}
					
					if (oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count > 0)
					{
						for (int icnt = 0; icnt < oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count; icnt++)
						{
							if (sLoginNames.Length < 1)
							{
								sLoginNames = FormatLoginNameLiteral(oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
							else
							{
								sLoginNames = sLoginNames + "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows[icnt]["LOGIN_NAME"].ToString());
							}
						}
						
						sUnionSQL = sNewCCSQL;
						vasParms = new List<string>();
						vasParms.Add(sUnionSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
						vasParms.Add(sLoginNames);
						vasSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 33, vasParms));
					}
				}
				
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				oDB_Results = new DataSet();
				// All statements collected in vasSQLs go in one GetData call, and the loop below
				// merges the returned tables.
				oDB_Results = oDBManager.GetData(vasSQLs, false);
				
				if (oDB_Results != null && oDB_Results.Tables.Count > 0)
				{
					
					oDsForWF = new System.Data.DataSet();
					oDtForWF = new DataTable();
					oDtInputMain = new DataTable();
					oDtInputResourcesModified = new DataTable();
					oDtProcessDetails = new DataTable();
					string[] sFields = null;
					for (int iOutCnt = 0; iOutCnt < oDB_Results.Tables.Count; iOutCnt++)
					{
						// Merging into an empty table adopts the first result's columns. Later
						// tables append their rows and add any columns it lacks.
						oDtForWF.Merge(oDB_Results.Tables[iOutCnt]);
					}
					
					if (oDtForWF != null && oDtForWF.Rows.Count > 0)
					{
						sFields = new string[] {"PROCESS_ID", "RUN_ID", "STAGE_ID", "ROUTING_COMMENTS"};
						
						// The key compares PROCESS_ID, RUN_ID, STAGE_ID and the comments field by
						// field, so a null STAGE_ID is its own value, and the first row of each
						// group is kept.
						oDtInputMain = oDtForWF.DefaultView.ToTable(true, sFields).Rows.OfType<DataRow>()
							.GroupBy(row => new { ProcessID = row.Field<long>("PROCESS_ID"), RunID = row.Field<int>("RUN_ID"), StageID = row.Field<int?>("STAGE_ID"), Comments = row.Field<string>("ROUTING_COMMENTS") }).Select(g => g.OrderBy(r => r.Field<long>("PROCESS_ID")).First()).CopyToDataTable<DataRow>();
						
						oDtInputMain.TableName = "INPUT_MAIN";
						if (!oDtInputMain.Columns.Contains("SKIP_REASSIGN_SECURITY"))
						{
							oDColumn = new DataColumn();
							oDColumn.ColumnName = "SKIP_REASSIGN_SECURITY";
							oDColumn.DataType = typeof(int);
							oDColumn.AllowDBNull = false;
							oDColumn.DefaultValue = 1;
							oDtInputMain.Columns.Add(oDColumn);
						}
						// Setting PROCESS_ID as the key throws when two kept rows share a
						// PROCESS_ID with a different run, stage or comment. That exception is
						// reported by the catch block.
						oDtInputMain.PrimaryKey = new DataColumn[] {oDtInputMain.Columns["PROCESS_ID"]};
						
						
						sFields = new string[] {"PROCESS_ID", "ROUTING_SUB_ID", "LOGIN_NAME", "RESOURCE_TYPE", "ADD_UPDATE_DELETE_REOPEN"};
						
						// The group key is a single string joined from PROCESS_ID, LOGIN_NAME,
						// RESOURCE_TYPE and ADD_UPDATE_DELETE_REOPEN. Process 12, login ann, type
						// 2 and flag 1 give "12ann21", and a null RESOURCE_TYPE adds nothing to
						// the key. ROUTING_SUB_ID is not in the key, so the first row of each
						// group decides it.
						oDtInputResourcesModified = oDtForWF.DefaultView.ToTable(true, sFields).Rows.OfType<DataRow>()
							.GroupBy(row => ((row.Field<long>("PROCESS_ID") + row.Field<string>("LOGIN_NAME") + row.Field<int?>("RESOURCE_TYPE") + row.Field<int>("ADD_UPDATE_DELETE_REOPEN")))).Select(g => g.OrderBy(r => r.Field<long>("PROCESS_ID")).First()).CopyToDataTable<DataRow>();
						
						oDtInputResourcesModified.TableName = "INPUT_RESOURCES";
						Wrench_Utilities.CTools oCommon = new Wrench_Utilities.CTools(ref moBaton);
						// SEQUENCE and PLAN_DATE are added with no values set here.
						oCommon.AddInputDataColumn(ref oDtInputResourcesModified, "SEQUENCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
						oCommon.AddInputDataColumn(ref oDtInputResourcesModified, "PLAN_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime);
						
						
						sFields = new string[] {"PROCESS_ID", "OBJECT_DESC", "OBJECT_TYPE", "PROCESS_DESC"};
						
						// PROCESS_DESC is outside the key, so the first row of each process,
						// description and type group supplies it.
						oDtProcessDetails = oDtForWF.DefaultView.ToTable(true, sFields).Rows.OfType<DataRow>()
							.GroupBy(row => ((row.Field<long>("PROCESS_ID") + row.Field<string>("OBJECT_DESC") + row.Field<int>("OBJECT_TYPE")))).Select(g => g.OrderBy(r => r.Field<long>("PROCESS_ID")).First()).CopyToDataTable<DataRow>();
						
						oDtProcessDetails.TableName = "PROCESS_DETAILS";
						oDtProcessDetails.PrimaryKey = new DataColumn[] {oDtProcessDetails.Columns["PROCESS_ID"]};

						oDsForWF.Tables.Add(oDtInputMain);
						oDsForWF.Tables.Add(oDtInputResourcesModified);
						oDsForWF.Tables.Add(oDtProcessDetails);
						// AcceptChanges marks every copied row as unchanged before the extra
						// columns are added and the dataset is handed over.
						oDsForWF.AcceptChanges();
						
						// REASSIGN_TYPE defaults to 0, unlike SKIP_REASSIGN_SECURITY, which is
						// non-null with a default of 1.
						if (!oDsForWF.Tables["INPUT_MAIN"].Columns.Contains("REASSIGN_TYPE"))
						{
							oDColumn = new DataColumn();
							oDColumn.ColumnName = "REASSIGN_TYPE";
							oDColumn.DataType = typeof(int);
							oDColumn.DefaultValue = 0;
							oDsForWF.Tables["INPUT_MAIN"].Columns.Add(oDColumn);
						}
						
						if (!oDsForWF.Tables["INPUT_RESOURCES"].Columns.Contains("DELEGATION_ID"))
						{
							oDsForWF.Tables["INPUT_RESOURCES"].Columns.Add("DELEGATION_ID", typeof(int));
						}
						if (!oDsForWF.Tables["INPUT_RESOURCES"].Columns.Contains("BATCH_DELEGATION_ID"))
						{
							oDsForWF.Tables["INPUT_RESOURCES"].Columns.Add("BATCH_DELEGATION_ID", typeof(int));
						}
						
						oDsForWF.AcceptChanges();
						CWorkflow oCWorkflow = new CWorkflow(ref moBaton);
						// Only a Success from WFProcess sets Success; any other result runs the
						// branch below.
						if (oCWorkflow.WFProcess(Wrench_Shared.CEnumerator.Workflow.Operations.RefreshResources, ref oDsForWF, true) == Wrench_Shared.CEnumerator.ReturnCode.Success)
						{
							iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
						}
						else
						{
							// The merge matches rows on the shared PROCESS_ID key. It brings
							// INPUT_MAIN's columns, including any that WFProcess added, onto each
							// process's detail row.
							oDtProcessDetails.Merge(oDsForWF.Tables["INPUT_MAIN"]);
							System.Data.DataTable oDtCopyForCEWS = new System.Data.DataTable();
							oDtCopyForCEWS = oDtProcessDetails.Copy();
							
							// Each status column is renamed only when present, so a table without
							// one passes through unchanged.
							if (oDtCopyForCEWS.Columns.Contains("_PROCESS_STATUS_"))
							{
								oDtCopyForCEWS.Columns["_PROCESS_STATUS_"].ColumnName = "PROCESS_STATUS";
							}
							
							if (oDtCopyForCEWS.Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
							{
								oDtCopyForCEWS.Columns["_NUCLEUS_ERROR_MESSAGE_"].ColumnName = "NUCLEUS_ERROR_MESSAGE";
							}
							oDtCopyForCEWS.AcceptChanges();
							
							// The copy is merged into the caller's PROCESS_DETAILS or added as a
							// new table. iRetVal stays InternalAppError, so the caller learns of
							// the failure from the result and reads the per-process detail from
							// the table.
							if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
							{
								oDsInput.Tables["PROCESS_DETAILS"].Merge(oDtCopyForCEWS.Copy());
							}
							else
							{
								oDsInput.Tables.Add(oDtCopyForCEWS.Copy());
							}
						}
					}
					else
					{
						// Queries that return no rows give NOTFOUND, as RefreshWorkflow_ToUsers answers them, and no workflow call is made.
						iRetVal = Wrench_Shared.CEnumerator.ReturnCode.NOTFOUND;
						return iRetVal;
					}
				}
				else
				{
					// A null result or one with no tables returns Failure without adding a
					// message.
					iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return iRetVal;
				}
			}
			#region Catch_Block
			catch (System.Exception Exc)
			{
				// The exception text is passed as the parameter of message 1. The return value
				// keeps whatever was set before the throw, which is InternalAppError on every path
				// shown.
				vasParms = new List<string>();
				vasParms.Add(Exc.Message.ToString());
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DB_BIZLOGIC, 1, vasParms), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorMessage, null, Wrench_Shared.CEnumerator.ReturnCode.InternalAppError, null);
			}
			#endregion
			finally
			{
				// Exit diagnosis runs on every return, including NOTFOUND and Failure.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
			}
			return iRetVal;
		}
	}
}
