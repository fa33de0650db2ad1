/*
 * Pastes a task and the rows returned beneath it into a work breakdown structure. With CUT_COPY 0
 * it moves the existing rows; with 1 or 2 it inserts fresh copies under the parent and WBS named
 * in INPUT_MAIN. After validation, PasteTask reads the source rows into one DataTable and adds
 * NEW_TASK_ID and NEW_PARENT_ID columns that map old ids to new ones. It then takes the level
 * shift from the target parent and the date range from the target order. Every write runs inside
 * one transaction opened before the first change; any failure after that leaves the result at
 * FailedUndone, so the finally block rolls back, while the success path commits. The
 * INPUT_PASTE_OPTIONS rows decide which dates, statuses, resources, codes, objects, rules,
 * correspondence and custom properties travel with each copy.
 */
#region "NameSpace"
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Task;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.WorkBreakdownStructure;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using SQL = Wrench_DataContract.Utilities.SQL;
#endregion
namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{
		/// <summary>
		/// Returns Successful once the paste has committed, and FailedUndone otherwise, with the
		/// error text added to moBaton.Messages. oDsInput also carries results back. INPUT_MAIN's
		/// first row gains NEW_TASK_ID, which holds the new root copy's id, or -1 after a move.
		/// With the transmittal-status option, a CHILD_TASK_LIST table pairing each old TASK_ID
		/// with its NEW_TASK_ID is merged in. bFromUpdateTask adds scheduled requests for a moved
		/// task and its old parent, and updates the last-access record.
		/// </summary>
		public ReturnCode PasteTask(DataSet oDsInput, bool bFromUpdateTask = false)
		{

			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CTools oTools = new CTools(ref moBaton);
			CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);

			// iReturn starts at FailedUndone and is raised only on the success path near the end.
			// Any return or exception before that point therefore reaches the finally block as a
			// failure and rolls the transaction back.
			ReturnCode iReturn = ReturnCode.FailedUndone;
			// Records whether BeginTransaction succeeded. It is reset to default after an explicit
			// commit or rollback, so the finally block does not end the same transaction a second
			// time.
			ReturnCode iDBTransaction = default(ReturnCode);

			List<string> iParamData = null;
			List<string> loSQLs = null;
			List<string> iSQLData = null;
			List<SQL> loSQLData = null;

			DataSet oDScopyData = null;
			DataSet oDSobjects = null;
			DataSet oDStask_users = null;
			DataSet oDSWBSObjects = null;
			DataSet oDStask_rules = null;
			DataSet oDStask_correspondence = null;
			DataSet oDSTaskExtLinkDS = null;
			DataSet oDSWFTeams = null;
			DataSet oDSSystems = null;
			DataSet oDSAreas = null;
			DataSet oDBDataParam = null;

			DataTable odtChildrenTask = null;
			DataTable odtChildTaskList = null;

			DataRow[] oDRRows = null;
			DataRow[] oDRRule = null;
			DataRow[] oDRSystem = null;
			DataRow[] oDRArea = null;

			// Id of the task the caller picked; in the copy branch its row is the root of the
			// pasted subtree.
			int iTask_IDToPaste = -1;
			int iWBS_TaskToPasteUnder = -1;
			// Used two ways: in the copy loop it is the current row's new parent, and in the move
			// branch it is the moved task's original parent, which is reset afterwards.
			int iParentId = -1;
			// Target parent task; 0 or less means the task is pasted at the top level of the WBS.
			int iFinalParentId = -1;
			int iOrderId = -1;
			int iOrgWBSId = -1;
			int iNextTaskId = -1;
			int iTask_ID = -1;
			int iStatus = -1;
			int iNewTaskId = -1;
			// Level shift subtracted from each pasted row's TASK_LEVEL, worked out once from the
			// root row and the target parent.
			int iIndex = 0;
			int iOrgTaskLevel = -1;
			int iTaskLevel = -1;
			// 0 takes the move branch, 1 and 2 take the copy branch, and any other value pastes
			// nothing and is rolled back.
			int iCutCopy = -1;
			// Holds the target parent's STATUS; a value of 4 makes the parent go through
			// ProcessReviseTask before children are added.
			int iCopyStatus = 0;
			int iOption = -1;
			int iTaskID = -1;
			int iGenoKey = -1;
			int iDocGenoKey = -1;
			int iWFTeamId = -1;
			int iDocWFTeamId = -1;
			int iNewWFTeamId = -1;
			int iSystemId = -1;
			int iAreaId = -1;
			int iNewSystemId = -1;
			int iNewAreaId = -1;
			int iNextRuleId = -1;
			int iProjectedProgress = -1;
			int iIsProjectedProgress = -1;
			decimal dManHourRate = 0;
			decimal dTotalDuration = 0;
			decimal dBudgetedCost = 0;
			// Set true only when one of the two branches runs to its end; it decides between
			// commit and rollback after the branches.
			bool bStartDateIsTrue = false;
			bool bIsTransmittalExists = false;
			bool bCanUseSystem = false;
			bool bCanUseArea = false;
			// Reset to true for each row. It ends true only when dates are copied and every
			// checked date of the row lies inside the order's start and end dates.
			bool bStartDateInScope = true;
			bool bCopyTransmittalStatus = false; //Added for Task Systematic Copy Changes
			bool bCopySystem = false; //Added for Task Systematic Copy Changes
			bool bCopyArea = false; //Added for Task Systematic Copy Changes
			bool bCopyDates = false; //Added for Task Systematic Copy Changes
			bool bCopyResources = false; //Added for Task Systematic Copy Changes
			bool bCopyOrgUnit = false; //Added for Task Systematic Copy Changes
			bool bCopyWorkflow = false; //Added for Task Systematic Copy Changes
			bool bCopyObjects = false; //Added for Task Systematic Copy Changes
			bool bCopyRemarks = false; //Added for Task Systematic Copy Changes
			bool bCopyCorrespondence = false; //Added for Task Systematic Copy Changes
			bool bCopyWBSRule = false; //Added for Task Systematic Copy Changes
			bool bCopyCustomProperties = false; //Added for Task Systematic Copy Changes
			string sProjectStDate = string.Empty; 
			string sProjectEndDate = string.Empty; 
			string sNewWBSCode = string.Empty;
			string sSQL = string.Empty;
			string sSystem = string.Empty;
			string sDrawingArea = string.Empty;

			string sSQL1 = string.Empty;
			CChecklist oChecklist = null;
			CUtility oUtility1 = new CUtility(ref moBaton);
			int iCheckListTaskId = -1;
			try
			{
				oDiagnostics.WrenchDiagnosis();

				//To Check the Required Data
				if (ValidateDataPasteTask(oDsInput) != ReturnCode.Successful)
				{
					// Both validators run before the transaction opens, so returning here needs no
					// rollback.
					return ReturnCode.FailedUndone;
				}

				//To Check the given data already there or not
				if (ValidatePasteTask(oDsInput) != ReturnCode.Successful)
				{
					return ReturnCode.FailedUndone;
				}

				// Besides guarding against missing tables and rows, the TryParse calls in this
				// condition fill iTask_IDToPaste and iCutCopy. A non-numeric TASK_ID or CUT_COPY
				// posts message 2 and stops before any database work.
				if ((oDsInput == null) || (oDsInput.Tables.Count < 2) || (oDsInput.Tables.Contains("INPUT_MAIN") == false) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || (oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows.Count < 1) || (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTask_IDToPaste) == false) || (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUT_COPY"].ToString(), out iCutCopy) == false))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 2, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
					return ReturnCode.FailedUndone;
				}

				// TryParse writes 0 when parsing fails, so an empty PARENT_ID becomes 0 and every
				// later iFinalParentId > 0 test takes the top-level path. An empty WBS_ID likewise
				// becomes 0.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out iFinalParentId);
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBS_TaskToPasteUnder);

				// Moving a task under itself is treated as a no-op and reported as Successful.
				// Copies with the same ids are not stopped here.
				if ((iFinalParentId == iTask_IDToPaste) && (iCutCopy == 0))
				{
					return ReturnCode.Successful;
				}

				//get Option Value
				int.TryParse(oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows[0]["OPTIONS"].ToString(), out iOption);


				//Get Data to Paste
				iParamData = new List<string>();
				iParamData.Add(iTask_IDToPaste.ToString());
				// Mode 2 reads the source rows with task query 105 and the other modes with query
				// 96, each keyed on the task to paste. Later code treats every row other than that
				// task as a descendant whose parent is also in the table.
				if (iCutCopy == 2)
				{
					sSQL = CSQLManager.GetSQL(Modules.Task, 105);
					loSQLData = new List<SQL>();
					loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
					oDScopyData = oDBManager.GetData(loSQLData);
					
				}
				else
				{
					sSQL = CSQLManager.GetSQL(Modules.Task, 96);
					loSQLData = new List<SQL>();
					loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
					oDScopyData = oDBManager.GetData(loSQLData);
				}

				// An empty result posts message 515 and returns before the transaction begins.
				if ((oDScopyData == null) || (oDScopyData.Tables.Count < 1) || (oDScopyData.Tables[0].Rows.Count < 1))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 515, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
					return ReturnCode.FailedUndone;
				}

				//Add New Columns In the Data Set
				oDScopyData.Tables[0].Columns.Add("NEW_TASK_ID", typeof(int));
				// NEW_TASK_ID and NEW_PARENT_ID hold the old-to-new id mapping. Child rows read
				// their parent's NEW_TASK_ID from here, and CHILD_TASK_LIST is built from it.
				oDScopyData.Tables[0].Columns.Add("NEW_PARENT_ID", typeof(int));

				// Pasted rows take IS_PROJECTED_PROGRESS from the target parent, or from the
				// CONFIG_WBS default when pasting at top level. The move branch compares this
				// value with the moved task's own flag.
				if (iFinalParentId > 0)
				{
					oDBDataParam = null;
					CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iFinalParentId.ToString(), DBOperators.Equal);
					oDBManager.GetFieldValue("WBS_DETAILS", "IS_PROJECTED_PROGRESS", ref iProjectedProgress, oDBDataParam);
				}
				else
				{
					oDBManager.GetFieldValue("CONFIG_WBS", "PROJECTED_PROGRESS", ref iProjectedProgress);
				}
				iIndex = 0;
				oDBDataParam = null;

				//Get New Level
				if (iFinalParentId > 0)
				{
					// Reads only TASK_LEVEL and STATUS of the target parent. A parent that cannot
					// be read posts message 560 before the transaction starts.
					oDSobjects = null;
					iParamData = new List<string>();
					iParamData.Add(iFinalParentId.ToString());
					sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 4), "TASK_LEVEL,STATUS");
					loSQLData = new List<SQL>();
					loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
					oDSobjects = oDBManager.GetData(loSQLData);

					if ((oDSobjects != null) && (oDSobjects.Tables.Count > 0) && (oDSobjects.Tables[0].Rows.Count > 0))
					{
						int.TryParse(oDSobjects.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
						int.TryParse(oDSobjects.Tables[0].Rows[0]["STATUS"].ToString(), out iCopyStatus);
					}
					else
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 560, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
						return ReturnCode.FailedUndone;
					}
				}

				// The first returned row's level is taken as the subtree's top level, so the
				// source query is expected to return the pasted task first.
				int.TryParse(oDScopyData.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iOrgTaskLevel);

				if (iFinalParentId > 0)
				{
					//get difference in Task Level 
					iIndex = iOrgTaskLevel - (iTaskLevel + 1);
				}
				else
				{
					// Under a parent the root lands one level below it. For example, a root at
					// level 5 pasted under a level-2 parent gives iIndex = 5 - (2 + 1) = 2, so it
					// becomes level 3 and a level-6 child becomes 4. At top level the root becomes
					// 0: from level 3, iIndex is 3 and a level-4 child becomes 1.
					iIndex = iOrgTaskLevel;
				}

				// The order of the target WBS supplies the project dates, man-hour rate, system
				// codes and area codes. Without it the paste stops with message 561.
				oDBDataParam = null;
				CSQLManager.MakeParm(ref oDBDataParam, "WBS_ID", DataTypes.Int, iWBS_TaskToPasteUnder.ToString(), DBOperators.Equal);

				if (oDBManager.GetFieldValue("WBS_HEADER", "ORDER_ID", ref iOrderId, oDBDataParam) != ReturnCode.Successful)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 561, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
					return ReturnCode.FailedUndone;
				}

				//To Get WBS Details
				oDSobjects = null;
				iParamData = new List<string>();
				iParamData.Add(iOrderId.ToString());

				sSQL = CSQLManager.GetSQL(Modules.Order, 1);
				loSQLData = new List<SQL>();
				loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
				oDSobjects = oDBManager.GetData(loSQLData);

				if ((oDSobjects != null) && (oDSobjects.Tables.Count > 0) && (oDSobjects.Tables[0].Rows.Count > 0))
				{
					// When the order query returns no row, both dates stay empty. The date scope
					// check then never runs, so every row is treated as out of scope.
					sProjectStDate = oDSobjects.Tables[0].Rows[0]["START_DATE"].ToString();
					sProjectEndDate = oDSobjects.Tables[0].Rows[0]["END_DATE"].ToString();
				}

				//For SQL Server Transaction Locking While Inserting is Complete
				iDBTransaction = oDBManager.DBTransaction(DBTransactionCode.BeginTransaction);
				// Every write from here on is inside this transaction. A failed begin returns at
				// once, and the finally block does nothing because iDBTransaction is not
				// Successful.
				if (iDBTransaction == ReturnCode.FailedUndone)
				{
					return ReturnCode.FailedUndone;
				}

				//Revise the target parent task when its status requires it
				if ((iFinalParentId > 0) && (iCopyStatus == 4))
				{
					// A target parent in STATUS 4 is revised before anything is added under it. A
					// failure posts message 176, and the transaction rolls back.
					if (ProcessReviseTask(iFinalParentId, ref odtChildrenTask, false, false, false, false, 0) == ReturnCode.FailedUndone)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 176, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
						return ReturnCode.FailedUndone;
					}
				}

				// Copy branch: each source row becomes a new task inserted with fresh ids,
				// followed by the related rows chosen by the paste options.
				if (iCutCopy == 1 || iCutCopy == 2) //Modified for Task Systematic Copy Changes
				{
					// Every option row switches on one flag. Values not listed leave all flags
					// unchanged, and iOption ends up holding the last row's value.
					for (int iOptionRow = 0; iOptionRow < oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows.Count; iOptionRow++)
					{
						int.TryParse(oDsInput.Tables["INPUT_PASTE_OPTIONS"].Rows[iOptionRow]["OPTIONS"].ToString(), out iOption);
						switch (iOption)
						{
							case (int)CTask.PasteOptions.TaskTransmittalStatus:
								bCopyTransmittalStatus = true;
								break;
							case (int)CTask.PasteOptions.TaskDates:
                                bCopyDates = true;
								break;
							case (int)CTask.PasteOptions.ResourceCalendar:
								bCopyResources = true;
								break;
							case (int)CTask.PasteOptions.SystemCode:
								bCopySystem = true;
								break;
							case (int)CTask.PasteOptions.AreaCodes:
								bCopyArea = true;
								break;
							case (int)CTask.PasteOptions.OrgUnit:
								bCopyOrgUnit = true;
								break;
							case (int)CTask.PasteOptions.WorkflowTeam:
								bCopyWorkflow = true;
								break;
							case (int)CTask.PasteOptions.Objects:
								bCopyObjects = true;
								break;
                            case (int)CTask.PasteOptions.Remarks:
								bCopyRemarks = true;
								break;
							case (int)CTask.PasteOptions.Correspondance:
								bCopyCorrespondence = true;
								break;
                            case (int)CTask.PasteOptions.WBSRule:
								bCopyWBSRule = true;
								break;
                            case (int)CTask.PasteOptions.CustomProperties:
								bCopyCustomProperties = true;
								break;
						}
					}

					//Get the system codes of the order
					if (bCopySystem == true)
					{
						// The target order's system list is read once before the loop. Each row's
						// system code is then matched against it by text, not by id.
						oDSSystems = null;
						iParamData = new List<string>();
						iParamData.Add(iOrderId.ToString());
						loSQLData = new List<SQL>();
						sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Order, 6), "ORD_SYS_ID,SYSTEM_CODE");
						loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
						oDSSystems = oDBManager.GetData(loSQLData);
					}

					//Get the area codes of the order
					if (bCopyArea == true)
					{
						// The target order's area list is read once, for the same code-based
						// matching as systems.
						oDSAreas = null;
						iParamData = new List<string>();
						iParamData.Add(iOrderId.ToString());
						loSQLData = new List<SQL>();
						sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Order, 7, iParamData), "ORD_AREA_ID, AREA_CODE");
						loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
						oDSAreas = oDBManager.GetData(loSQLData);
					}

					//loop through the datatable constructed with all tasks to be pasted
					for (int k = 0; (k) <= (oDScopyData.Tables[0].Rows.Count - 1); k++)
					{
						// Per-row state is reset so a flag, object set or correspondence set from
						// the previous row never carries into this one.
						oDRRows = null;
						bIsTransmittalExists = false;
						bCanUseSystem = false;
						bCanUseArea = false;
						bStartDateInScope = true;
						oDStask_correspondence = null;
						oDSWBSObjects = null;
						// Defaults the budget to 0. It is replaced by the computed cost when
						// resources exist, or by null when resources are not copied.
						oDScopyData.Tables[0].Rows[k]["BUDGETED_COST"] = 0.0D;
						int.TryParse(oDScopyData.Tables[0].Rows[k]["TASK_ID"].ToString(), out iTaskID);
						if (bCopyTransmittalStatus == true)
						{
							// Checked on the source task. An existing transmittal later forces the
							// copy back to STATUS 1 with its actual dates cleared, and stops a
							// workflow from being started for it.
							bIsTransmittalExists = IsTransmittalExists(iTaskID);
						}
						if (bCopyResources == true)
						{
							loSQLData = new List<SQL>();
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							// Both resource queries take the source task id and its current
							// revision. The batch returns durations per user in Tables[0] and the
							// task's users in Tables[1].
							iParamData.Add(oDScopyData.Tables[0].Rows[k]["TASK_REVNO"].ToString());
							sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 98), "TASK_ID,LOGIN_NAME,GROUP_CODE,TASK_REVNO,DURATION");
							loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
							sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 185), "TASK_ID,LOGIN_NAME");
							loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
							oDStask_users = oDBManager.GetData(loSQLData);
							if ((oDStask_users != null) && (oDStask_users.Tables.Count > 0) && (oDStask_users.Tables[0].Rows.Count > 0))
							{
								oDSobjects = null;
								iParamData = new List<string>();
								iParamData.Add(iOrderId.ToString());
								loSQLData = new List<SQL>();
								// The man-hour rate comes from the target order, so the copy is
								// costed at the destination's rate.
								sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Order, 1), "MAN_HOUR_RATE");
								loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
								oDSobjects = oDBManager.GetData(loSQLData);
								if ((oDSobjects != null) && (oDSobjects.Tables.Count > 0) && (oDSobjects.Tables[0].Rows.Count > 0))
								{
									decimal.TryParse(oDSobjects.Tables[0].Rows[0]["MAN_HOUR_RATE"].ToString(), out dManHourRate);
								}
								// Budget is the sum of the non-empty durations times the rate. For
								// example, durations 8 and 4 with rate 50 give (8 + 4) * 50 = 600.
								// A task with no resource rows keeps the 0 set above.
								dTotalDuration = 0;
								for (int iUser = 0; iUser < oDStask_users.Tables[0].Rows.Count; iUser++)
								{
									if (oDStask_users.Tables[0].Rows[iUser]["DURATION"].ToString().Length > 0)
									{
										dTotalDuration += Convert.ToDecimal(oDStask_users.Tables[0].Rows[iUser]["DURATION"].ToString());
									}
								}
								dBudgetedCost = dTotalDuration * dManHourRate;
								oDScopyData.Tables[0].Rows[k]["BUDGETED_COST"] = dBudgetedCost;
							}
						}
						else
						{
							// Not copying resources stores a null budget rather than 0.
							oDScopyData.Tables[0].Rows[k]["BUDGETED_COST"] = DBNull.Value;
						}

						//Find the workflow team for the systematic copy
						if (iCutCopy == 2)
						{
							// Mode 2 only: works out a workflow team for the copy from the
							// DP_LEVEL_TASK and DP_LEVEL_DOC settings. In the other modes the
							// copied WF_TEAM_ID stays as read.
							iNewWFTeamId = -1;
							iWFTeamId = -1;
							iDocWFTeamId = -1;
							int.TryParse(oDScopyData.Tables[0].Rows[k]["GENO_KEY"].ToString(), out iGenoKey);
							int.TryParse(oDScopyData.Tables[0].Rows[k]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);
							// Summary tasks skip the lookup, so their iNewWFTeamId stays -1 and
							// their WF_TEAM_ID is not replaced.
							if (!oDScopyData.Tables[0].Rows[k]["IS_SUMMARY"].ToString().Equals("1"))
							{
								oDBDataParam = null;
								CSQLManager.MakeParm(ref oDBDataParam, "GENO_KEY", DataTypes.Int, iGenoKey.ToString(), DBOperators.Equal);
								// A failed read posts message 562 and rolls back the whole paste.
								// A read that finds nothing is not treated as a failure here.
								if (oDBManager.GetFieldValue("DP_LEVEL_TASK", "WORK_FLOW_TEAM_ID", ref iWFTeamId, oDBDataParam) == ReturnCode.FailedUndone)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 562, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
									return ReturnCode.FailedUndone;
								}
								if (oDScopyData.Tables[0].Rows[k]["IS_DOCUMENTTASK"].ToString().Equals("1"))
								{
									oDBDataParam = null;
									CSQLManager.MakeParm(ref oDBDataParam, "GENO_KEY", DataTypes.Int, iDocGenoKey.ToString(), DBOperators.Equal);
									if (oDBManager.GetFieldValue("DP_LEVEL_DOC", "WORK_FLOW_TEAM_ID", ref iDocWFTeamId, oDBDataParam) == ReturnCode.FailedUndone)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 563, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
										return ReturnCode.FailedUndone;
									}
									// For document tasks, the document-level team wins when it is
									// above 1; otherwise the task-level team is used. For example,
									// a doc team of 1 and a task team of 7 give 7. Team ids of 0
									// or 1 are treated as no team.
									if (iDocWFTeamId > 1)
									{
										iNewWFTeamId = iDocWFTeamId;
									}
									else
									{
										iNewWFTeamId = iWFTeamId;
									}
								}
								else if (iWFTeamId > 1)
								{
									iNewWFTeamId = iWFTeamId;
								}
							}
							// The team is kept only if it appears in the list returned by workflow
							// query 57 for parameter 1. When that list is empty, the team is kept
							// unchecked.
							if (iNewWFTeamId > 1)
							{
								oDSWFTeams = null;
								iParamData = new List<string>();
								iParamData.Add("1");
								loSQLData = new List<SQL>();
								sSQL = CSQLManager.GetSQL(Modules.Workflow, 57);
								loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
								oDSWFTeams = oDBManager.GetData(loSQLData);
								if ((oDSWFTeams != null) && (oDSWFTeams.Tables.Count > 0) && (oDSWFTeams.Tables[0].Rows.Count > 0) && (oDSWFTeams.Tables[0].Select("WF_TEAM_ID = " + iNewWFTeamId).Length == 0))
								{
									iNewWFTeamId = -1;
								}
							}
							// For tasks that are not document tasks, a team found in the list from
							// workflow query 58 is dropped.
							if ((iNewWFTeamId > 1) && !oDScopyData.Tables[0].Rows[k]["IS_DOCUMENTTASK"].ToString().Equals("1"))
							{
								oDSWFTeams = null;
								iParamData = new List<string>();
								iParamData.Add("2");
								iParamData.Add("3");
								loSQLData = new List<SQL>();
								sSQL = CSQLManager.GetSQL(Modules.Workflow, 58);
								loSQLData.Add(new SQL{ Query = sSQL, Parameter = iParamData });
								oDSWFTeams = oDBManager.GetData(loSQLData);
								if ((oDSWFTeams != null) && (oDSWFTeams.Tables.Count > 0) && (oDSWFTeams.Tables[0].Rows.Count > 0) && (oDSWFTeams.Tables[0].Select("WF_TEAM_ID = " + iNewWFTeamId).Length != 0))
								{
									iNewWFTeamId = -1;
								}
							}
							// A surviving team is written with STATUS_UPDATE_METHOD 1. Later,
							// unless the OrgUnit option is set, both are cleared again.
							if (iNewWFTeamId > 1)
							{
								oDScopyData.Tables[0].Rows[k]["WF_TEAM_ID"] = iNewWFTeamId;
								oDScopyData.Tables[0].Rows[k]["STATUS_UPDATE_METHOD"] = 1;
							}
						}

						//Check whether the system code exists in the target order
						if ((bCopySystem == true) && (oDSSystems != null) && (oDSSystems.Tables.Count > 0) && (oDSSystems.Tables[0].Rows.Count > 0))
						{
							// The source ORD_SYS_ID is turned into its SYSTEM_CODE, and that code
							// is looked up in the target order's list. A match supplies the
							// target's ORD_SYS_ID; no match leaves bCanUseSystem false, and
							// SYSTEM_ID is cleared below.
							int.TryParse(oDScopyData.Tables[0].Rows[k]["SYSTEM_ID"].ToString(), out iSystemId);
							if (iSystemId > 0)
							{
								oDBDataParam = null;
								CSQLManager.MakeParm(ref oDBDataParam, "ORD_SYS_ID", DataTypes.Int, iSystemId.ToString(), DBOperators.Equal);
								if (oDBManager.GetFieldValue("ORDER_SYSTEM", "SYSTEM_CODE", ref sSystem, oDBDataParam) == ReturnCode.Successful)
								{
									// The code goes through oTools.CompileSQL before it is placed
									// inside the quoted DataTable filter.
									oDRSystem = oDSSystems.Tables[0].Select("SYSTEM_CODE = '" + oTools.CompileSQL(sSystem) + "'");
									if ((oDRSystem != null) && (oDRSystem.Length > 0))
									{
										bCanUseSystem = true;
										int.TryParse(oDRSystem[0]["ORD_SYS_ID"].ToString(), out iNewSystemId);
									}
								}
							}
						}

						//Check whether the area code exists in the target order
						if ((bCopyArea == true) && (oDSAreas != null) && (oDSAreas.Tables.Count > 0) && (oDSAreas.Tables[0].Rows.Count > 0))
						{
							// Same code-based remapping as for systems, using ORDER_AREA and the
							// target order's area list.
							int.TryParse(oDScopyData.Tables[0].Rows[k]["AREACODE_ID"].ToString(), out iAreaId);
							if (iAreaId > 0)
							{
								oDBDataParam = null;
								CSQLManager.MakeParm(ref oDBDataParam, "ORD_AREA_ID", DataTypes.Int, iAreaId.ToString(), DBOperators.Equal);
								if (oDBManager.GetFieldValue("ORDER_AREA", "AREA_CODE", ref sDrawingArea, oDBDataParam) == ReturnCode.Successful)
								{
									oDRArea = oDSAreas.Tables[0].Select("AREA_CODE = '" + oTools.CompileSQL(sDrawingArea) + "'");
									if ((oDRArea != null) && (oDRArea.Length > 0))
									{
										bCanUseArea = true;
										int.TryParse(oDRArea[0]["ORD_AREA_ID"].ToString(), out iNewAreaId);
									}
								}
							}
						}

						//Check whether the task dates are within the project dates
						if ((bCopyDates == true) && (sProjectStDate.Length > 0))
						{
							// Empty strings mean the date is not set, and such a date is skipped
							// in the checks below.
							string sForecastStartDate = oDScopyData.Tables[0].Rows[k]["FORECAST_START_DATE"].ToString();
							string sForecastFinishDate = oDScopyData.Tables[0].Rows[k]["FORECAST_FINISH_DATE"].ToString();
							string sActStartDate = oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"].ToString();
							string sActFinishDate = oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE"].ToString();
							string sPlanStartDate = oDScopyData.Tables[0].Rows[k]["PLAN_START_DATE"].ToString();
							string sPlanFinishDate = oDScopyData.Tables[0].Rows[k]["PLAN_FINISH_DATE"].ToString();

							// The checks stop at the first date outside the order's range. For
							// example, an order from 1 March to 30 June and a forecast start of 15
							// February mark the row out of scope before any later date is read.
							// DateTime.Parse throws on text it cannot read, which ends in the
							// catch block and a rollback.
							if ((sForecastStartDate.Length > 0) && (DateTime.Parse(sForecastStartDate) < DateTime.Parse(sProjectStDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sProjectEndDate.Length > 0) && (sForecastFinishDate.Length > 0) && (DateTime.Parse(sForecastFinishDate) > DateTime.Parse(sProjectEndDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sActStartDate.Length > 0) && (DateTime.Parse(sActStartDate) < DateTime.Parse(sProjectStDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sProjectEndDate.Length > 0) && (sActStartDate.Length > 0) && (DateTime.Parse(sActStartDate) > DateTime.Parse(sProjectEndDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sActFinishDate.Length > 0) && (DateTime.Parse(sActFinishDate) < DateTime.Parse(sProjectStDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sProjectEndDate.Length > 0) && (sActFinishDate.Length > 0) && (DateTime.Parse(sActFinishDate) > DateTime.Parse(sProjectEndDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sProjectStDate.Length > 0) && (sPlanStartDate.Length > 0) && (DateTime.Parse(sPlanStartDate) < DateTime.Parse(sProjectStDate)))
							{
								bStartDateInScope = false;
							}
							else if ((sProjectEndDate.Length > 0) && (sPlanFinishDate.Length > 0) && (DateTime.Parse(sPlanFinishDate) > DateTime.Parse(sProjectEndDate)))
							{
								bStartDateInScope = false;
							}
						}
						else
						{
							// Rows whose dates are not copied, or whose order has no start date,
							// count as out of scope. This also zeroes their status below when the
							// transmittal-status option is set.
							bStartDateInScope = false;
						}

						// The source WBS is kept before WBS_ID is overwritten with the target.
						// Rule copying and WBS code generation compare the two.
						int.TryParse(oDScopyData.Tables[0].Rows[k]["WBS_ID"].ToString(), out iOrgWBSId);
						oDScopyData.Tables[0].Rows[k]["WBS_ID"] = iWBS_TaskToPasteUnder;

						//Set the new parent
						if (int.Parse(oDScopyData.Tables[0].Rows[k]["TASK_ID"].ToString()) == iTask_IDToPaste)
						{
							// Only the pasted root gets the target parent. At top level it gets a
							// null parent.
							if (iFinalParentId > 0)
							{
								oDScopyData.Tables[0].Rows[k]["NEW_PARENT_ID"] = iFinalParentId;
							}
							else
							{
								oDScopyData.Tables[0].Rows[k]["NEW_PARENT_ID"] = DBNull.Value;
							}
						}
						else
						{
							// A descendant takes its parent's NEW_TASK_ID. This needs the parent
							// row to have been handled earlier in the loop; otherwise that value
							// is still empty, int.Parse throws, and the paste rolls back.
							oDRRule = oDScopyData.Tables[0].Select("TASK_ID = " + oDScopyData.Tables[0].Rows[k]["PARENT_ID"].ToString());
							if ((oDRRule != null) && (oDRRule.Length > 0))
							{
								oDScopyData.Tables[0].Rows[k]["NEW_PARENT_ID"] = int.Parse(oDRRule[0]["NEW_TASK_ID"].ToString());
							}
						}

						// Each row draws a new task id. The root's id is also kept in iNewTaskId
						// for CutCopyTask, notifications and the caller.
						iNextTaskId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.TaskId);
						oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"] = iNextTaskId;
						if (int.Parse(oDScopyData.Tables[0].Rows[k]["TASK_ID"].ToString()) == iTask_IDToPaste)
						{
							iNewTaskId = iNextTaskId;
						}

						//Get the objects of the task
						if ((bCopyWorkflow | bCopyObjects) & bCopyDates && (bStartDateInScope == true))
						{
							// The condition reads as ((workflow or objects) and dates) and in
							// scope. For example, choosing only Objects without TaskDates fetches
							// no objects.
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							oDSWBSObjects = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 55, iParamData), "TASK_ID, TASK_REV_NO, LINK_TYPE, OBJECT_ID, OBJECT_TYPE,  WEIGHTAGE, PERCENTAGE_PROGRESS, LAST_EDITED_BY, LAST_EDITED_ON, WORK_PERCENT,ROW_STATUS"));
							if ((oDSWBSObjects != null) && (oDSWBSObjects.Tables.Count > 0) && (oDSWBSObjects.Tables[0].Rows.Count > 0))
							{
								if (bCopyObjects == true)
								{
									// Object links of LINK_TYPE 1 are moved onto the new task at
									// revision 0 and marked 'A' for the insert further down.
									oDRRows = oDSWBSObjects.Tables[0].Select("LINK_TYPE = 1");
									if ((oDRRows != null) && (oDRRows.Length > 0))
									{
										for (int iObject = 0; iObject < oDRRows.Length; iObject++)
										{
											oDRRows[iObject]["TASK_ID"] = iNextTaskId;
											oDRRows[iObject]["TASK_REV_NO"] = 0;
											oDRRows[iObject]["ROW_STATUS"] = "A";
											oDRRows[iObject]["LAST_EDITED_BY"] = moBaton.msLoginName;
											oDRRows[iObject]["LAST_EDITED_ON"] = oTools.GetDate(TimeAccuracy.Millisecond, false);
										}
									}
								}
								if (bCopyWorkflow == true)
								{
									oDRRows = null;
									// LINK_TYPE 0 rows are copied only when the row ended up with
									// no workflow team. The team was resolved above but not yet
									// cleared by the OrgUnit rule, which runs later.
									int.TryParse(oDScopyData.Tables[0].Rows[k]["WF_TEAM_ID"].ToString(), out iNewWFTeamId);
									if (iNewWFTeamId < 1)
									{
										oDRRows = oDSWBSObjects.Tables[0].Select("LINK_TYPE = 0");
										if ((oDRRows != null) && (oDRRows.Length > 0))
										{
											for (int iObject = 0; iObject < oDRRows.Length; iObject++)
											{
												oDRRows[iObject]["TASK_ID"] = iNextTaskId;
												oDRRows[iObject]["TASK_REV_NO"] = 0;
												oDRRows[iObject]["ROW_STATUS"] = "A";
												oDRRows[iObject]["LAST_EDITED_BY"] = moBaton.msLoginName;
												oDRRows[iObject]["LAST_EDITED_ON"] = oTools.GetDate(TimeAccuracy.Millisecond, false);
											}
										}
									}
								}
							}
						}

						//Get the correspondence of the task
						if (bCopyCorrespondence & bCopyTransmittalStatus && (bStartDateInScope == true))
						{
							// Correspondence is read only when both Correspondence and
							// TaskTransmittalStatus are chosen and the row is in scope; otherwise
							// the set stays null and nothing is inserted.
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							oDStask_correspondence = oDBManager.GetData(CSQLManager.GetSQL(Modules.Task, 149, iParamData));
							if ((oDStask_correspondence != null) && (oDStask_correspondence.Tables.Count > 0) && (oDStask_correspondence.Tables[0].Rows.Count > 0))
							{
								for (int iCorr = 0; iCorr < oDStask_correspondence.Tables[0].Rows.Count; iCorr++)
								{
									// Rows are retargeted in memory, and the insert further down
									// takes TASK_ID from these rows.
									oDStask_correspondence.Tables[0].Rows[iCorr]["TASK_ID"] = iNextTaskId;
								}
							}
						}

						//Get the rules of the task
						if ((bCopyWBSRule == true) && (iWBS_TaskToPasteUnder == iOrgWBSId))
						{
							// Rules are copied only when the source task's WBS is the target WBS.
							loSQLs = new List<string>();
							iSQLData = new List<string>();
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							loSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 100, iParamData), "RULE_SET_ID, TASK_ID, TASK_REV_NO"));
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							// loSQLs keeps growing, and the last GetData runs all five queries.
							// They return, in order, rule sets, rules, rule attribute details,
							// custom rule details and custom rule LOV details as Tables[0] to
							// Tables[4].
							loSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 31, iParamData), "RULE_ID, TASK_ID, TASK_REV_NO, SL_NO, RULE_TYPE, RULE_DESCRIPTION, RULE_TEXT, COMPLETION_PERCENTAGE, FORECAST_FINISH_DATE, PLAN_FINISH_DATE, RULE_TEXT_INTERNAL,PLANNED_VALUE,CUM_PERCENTAGE_PROGRESS,CUST_PLANNED_VALUE,EARLY_FINISH_DATE,LATE_FINISH_DATE"));
							iParamData = new List<string>();
							
							iParamData.Add(iTaskID.ToString());
							loSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 101, iParamData), "RULE_ID, TASK_ID, TASK_REV_NO, ATTRIBUTE_ID, ATTRIBUTE_VALUE"));
							oDStask_rules = oDBManager.GetData(loSQLs);
							
							iParamData = new List<string>();                            
							iParamData.Add(iTaskID.ToString());
							loSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 222, iParamData), "CUSTOM_RULE_ID,RULE_ID,OBJECT_TYPE,CLASS_ID,CHAR_ID,LOV_TYPE,CONSIDER_ALL_LOV,VALUE"));
							
							oDStask_rules = oDBManager.GetData(loSQLs);
							iParamData = new List<string>();
							iParamData.Add(iTaskID.ToString());
							loSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 223, iParamData), "CUSTOM_RULE_ID,RULE_ID,LOV_ID"));
							
							oDStask_rules = oDBManager.GetData(loSQLs);
							// All five tables must be present and at least one rule set must
							// exist; otherwise no rule rows of any kind are copied.
							if ((oDStask_rules != null) && (oDStask_rules.Tables.Count > 4) && (oDStask_rules.Tables[0].Rows.Count > 0))
							{
								for (int m = 0; (m) <= (oDStask_rules.Tables[0].Rows.Count - 1); m++)
								{
									oDBDataParam = null;
									CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
									// Each rule set is linked to the new task at revision 0. The
									// statements collect in iSQLData and join this row's insert
									// batch.
									CSQLManager.MakeParm(ref oDBDataParam, "RULE_SET_ID", DataTypes.Int, oDStask_rules.Tables[0].Rows[m]["RULE_SET_ID"].ToString(), DBOperators.Equal);
									iSQLData.Add(CSQLManager.GetSQL("WBS_TASK_RULE_SET", oDBDataParam));
								}
								if (oDStask_rules.Tables[1].Rows.Count > 0)
								{
									oDRRule = null;
									// Only rules of the Task rule type are copied, and each gets a
									// new WBS_TASK_RULE_ID drawn below.
									oDRRule = oDStask_rules.Tables[1].Select("RULE_TYPE =" + (int)Wrench_Shared.CEnumerator.Task.TaskRuleTypes.Task);
									if ((oDRRule != null) && (oDRRule.Length > 0))
									{
										for (int n = 0; (n) <= (oDRRule.Length - 1); n++)
										{
											oDBDataParam = null;
											iNextRuleId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.TaskRuleId);
											CSQLManager.MakeParm(ref oDBDataParam, "WBS_TASK_RULE_ID", DataTypes.Int, iNextRuleId.ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "RULE_ID", DataTypes.Int, oDRRule[n]["RULE_ID"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "SL_NO", DataTypes.Int, oDRRule[n]["SL_NO"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "RULE_TYPE", DataTypes.Int, oDRRule[n]["RULE_TYPE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "RULE_DESCRIPTION", DataTypes.Varchar2, oDRRule[n]["RULE_DESCRIPTION"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "RULE_TEXT", DataTypes.Varchar2, oDRRule[n]["RULE_TEXT"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "COMPLETION_PERCENTAGE", DataTypes.Decimal, oDRRule[n]["COMPLETION_PERCENTAGE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "FORECAST_FINISH_DATE", DataTypes.DateTime, oDRRule[n]["FORECAST_FINISH_DATE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "PLAN_FINISH_DATE", DataTypes.DateTime, oDRRule[n]["PLAN_FINISH_DATE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "RULE_TEXT_INTERNAL", DataTypes.Varchar2, oDRRule[n]["RULE_TEXT_INTERNAL"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "PLANNED_VALUE", DataTypes.Decimal, oDRRule[n]["PLANNED_VALUE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "CUM_PERCENTAGE_PROGRESS", DataTypes.Decimal, oDRRule[n]["CUM_PERCENTAGE_PROGRESS"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "CUST_PLANNED_VALUE", DataTypes.Decimal, oDRRule[n]["CUST_PLANNED_VALUE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "EARLY_FINISH_DATE", DataTypes.DateTime, oDRRule[n]["EARLY_FINISH_DATE"].ToString(), DBOperators.Equal);
											CSQLManager.MakeParm(ref oDBDataParam, "LATE_FINISH_DATE", DataTypes.DateTime, oDRRule[n]["LATE_FINISH_DATE"].ToString(), DBOperators.Equal);
											iSQLData.Add(CSQLManager.GetSQL("WBS_TASK_RULES", oDBDataParam));
										}
										// Attribute, custom and LOV detail rows are copied only
										// when at least one Task-type rule exists. They keep their
										// RULE_ID and CUSTOM_RULE_ID values and point at the new
										// task.
										if (oDStask_rules.Tables[2].Rows.Count > 0)
										{
											for (int o = 0; (o) <= (oDStask_rules.Tables[2].Rows.Count - 1); o++)
											{
												oDBDataParam = null;
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "RULE_ID", DataTypes.Int, oDStask_rules.Tables[2].Rows[o]["RULE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "ATTRIBUTE_ID", DataTypes.Int, oDStask_rules.Tables[2].Rows[o]["ATTRIBUTE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "ATTRIBUTE_VALUE", DataTypes.Varchar2, oDStask_rules.Tables[2].Rows[o]["ATTRIBUTE_VALUE"].ToString(), DBOperators.Equal);
												iSQLData.Add(CSQLManager.GetSQL("WBS_TASK_RULES_DTL", oDBDataParam));
											}
										}
										if (oDStask_rules.Tables[3].Rows.Count > 0)
										{
											for (int q = 0; (q) <= (oDStask_rules.Tables[3].Rows.Count - 1); q++)
											{
												oDBDataParam = null;
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "CUSTOM_RULE_ID", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["CUSTOM_RULE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "RULE_ID", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["RULE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "OBJECT_TYPE", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["OBJECT_TYPE"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "CLASS_ID", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["CLASS_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "CHAR_ID", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["CHAR_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "CONSIDER_ALL_LOV", DataTypes.Int, oDStask_rules.Tables[3].Rows[q]["CONSIDER_ALL_LOV"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "VALUE", DataTypes.Varchar2, oDStask_rules.Tables[3].Rows[q]["VALUE"].ToString(), DBOperators.Equal);
												iSQLData.Add(CSQLManager.GetSQL("WBS_TASK_RULE_CUSTOM_DTLS", oDBDataParam));
											}
										}
										if (oDStask_rules.Tables[4].Rows.Count > 0)
										{
											for (int r = 0; (r) <= (oDStask_rules.Tables[4].Rows.Count - 1); r++)
											{
												oDBDataParam = null;
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "CUSTOM_RULE_ID", DataTypes.Int, oDStask_rules.Tables[4].Rows[r]["CUSTOM_RULE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "RULE_ID", DataTypes.Int, oDStask_rules.Tables[4].Rows[r]["RULE_ID"].ToString(), DBOperators.Equal);
												CSQLManager.MakeParm(ref oDBDataParam, "LOV_ID", DataTypes.Int, oDStask_rules.Tables[4].Rows[r]["LOV_ID"].ToString(), DBOperators.Equal);
												iSQLData.Add(CSQLManager.GetSQL("WBS_TASK_RULE_CUSTOM_LOV_DTLS", oDBDataParam));
											}
										}
									}
								}
							}
						}

						// Applies the level shift; with iIndex 2 a level-6 row becomes level 4.
						oDScopyData.Tables[0].Rows[k]["TASK_LEVEL"] = int.Parse(oDScopyData.Tables[0].Rows[k]["TASK_LEVEL"].ToString()) - iIndex;
						// Stores the serial number negated, so a source SLNO of 3 is inserted as
						// -3.
						oDScopyData.Tables[0].Rows[k]["SLNO"] = int.Parse(oDScopyData.Tables[0].Rows[k]["SLNO"].ToString()) * -1;
						// Copies start with no progress, and they are inserted at revision 0
						// whatever the source revision was.
						oDScopyData.Tables[0].Rows[k]["PERCENT_COMPLETED"] = 0;
						oDScopyData.Tables[0].Rows[k]["WORK_PERCENT"] = 0;
						oDScopyData.Tables[0].Rows[k]["TASK_REVNO"] = 0;

						//call the common processes
						if (bCopyTransmittalStatus == true)
						{
							// With the transmittal-status option, the source STATUS is kept except
							// in the three cases below. Those reset it and clear all four
							// actual-date fields. Each later case can override an earlier one.
							if (bIsTransmittalExists == true)
							{
								oDScopyData.Tables[0].Rows[k]["STATUS"] = 1;
								if (oDScopyData.Tables[0].Columns.Contains("PLAN_STATUS"))
								{
									oDScopyData.Tables[0].Rows[k]["PLAN_STATUS"] = 1;
								}
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE_MANUAL"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE_MANUAL"] = DBNull.Value;
							}

							// A finished document task (STATUS 4, IS_DOCUMENTTASK 1) is reopened
							// at STATUS 1.
							if ((int.Parse(oDScopyData.Tables[0].Rows[k]["STATUS"].ToString()) == 4) && (int.Parse(oDScopyData.Tables[0].Rows[k]["IS_DOCUMENTTASK"].ToString()) == 1))
							{
								oDScopyData.Tables[0].Rows[k]["STATUS"] = 1;
								if (oDScopyData.Tables[0].Columns.Contains("PLAN_STATUS"))
								{
									oDScopyData.Tables[0].Rows[k]["PLAN_STATUS"] = 1;
								}
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE_MANUAL"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE_MANUAL"] = DBNull.Value;
							}
							// Out-of-scope rows always end at STATUS 0, even after the two cases
							// above.
							if (bStartDateInScope == false)
							{
								oDScopyData.Tables[0].Rows[k]["STATUS"] = 0;
								if (oDScopyData.Tables[0].Columns.Contains("PLAN_STATUS"))
								{
									oDScopyData.Tables[0].Rows[k]["PLAN_STATUS"] = 0;
								}
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_START_DATE_MANUAL"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE_MANUAL"] = DBNull.Value;
							}
						}
						else
						{
							// Without the option, every copy starts at STATUS 0 with no actual
							// dates.
							oDScopyData.Tables[0].Rows[k]["STATUS"] = 0;
							if (oDScopyData.Tables[0].Columns.Contains("PLAN_STATUS"))
							{
								oDScopyData.Tables[0].Rows[k]["PLAN_STATUS"] = 0;
							}
							oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["ACT_START_DATE_MANUAL"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE_MANUAL"] = DBNull.Value;
						}

						// Copied dates survive only for rows in scope. Otherwise every planning,
						// interim, constraint, early and late date and PLANNING_MODE is cleared.
						if (bCopyDates == true)
						{
							if (bStartDateInScope == false)
							{
								oDScopyData.Tables[0].Rows[k]["FORECAST_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["FORECAST_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["PLAN_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["PLAN_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["INTR_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["INTR_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["CONSTRAINT_START"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["CONSTRAINT_FINISH"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["PLANNING_MODE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["EARLY_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["EARLY_FINISH_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["LATE_START_DATE"] = DBNull.Value;
								oDScopyData.Tables[0].Rows[k]["LATE_FINISH_DATE"] = DBNull.Value;
							}
						}
						else
						{
							oDScopyData.Tables[0].Rows[k]["FORECAST_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["FORECAST_FINISH_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["PLAN_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["PLAN_FINISH_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["INTR_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["INTR_FINISH_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["CONSTRAINT_START"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["CONSTRAINT_FINISH"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["PLANNING_MODE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["EARLY_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["EARLY_FINISH_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["LATE_START_DATE"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["LATE_FINISH_DATE"] = DBNull.Value;
						}

						// The remapped area is written only when the option is set and a matching
						// code was found; otherwise AREACODE_ID is null.
						if (bCopyArea == true)
						{
							if (bCanUseArea == false)
							{
								oDScopyData.Tables[0].Rows[k]["AREACODE_ID"] = DBNull.Value;
							}
							else
							{
								oDScopyData.Tables[0].Rows[k]["AREACODE_ID"] = iNewAreaId;
							}
						}
						else
						{
							oDScopyData.Tables[0].Rows[k]["AREACODE_ID"] = DBNull.Value;
						}

						// Same rule for systems: the target order's ORD_SYS_ID when matched,
						// otherwise null.
						if (bCopySystem == true)
						{
							if (bCanUseSystem == false)
							{
								oDScopyData.Tables[0].Rows[k]["SYSTEM_ID"] = DBNull.Value;
							}
							else
							{
								oDScopyData.Tables[0].Rows[k]["SYSTEM_ID"] = iNewSystemId;
							}
						}
						else
						{
							oDScopyData.Tables[0].Rows[k]["SYSTEM_ID"] = DBNull.Value;
						}

						//set default value 
						if (bCopyOrgUnit == false)
						{
							// Without the OrgUnit option, the team and update method are cleared.
							// This overrides the team resolved for mode 2 as well.
							oDScopyData.Tables[0].Rows[k]["WF_TEAM_ID"] = DBNull.Value;
							oDScopyData.Tables[0].Rows[k]["STATUS_UPDATE_METHOD"] = 0;
						}

						// Remarks are copied only when the Remarks option is set.
						if (bCopyRemarks == false)
						{
							oDScopyData.Tables[0].Rows[k]["REMARKS"] = DBNull.Value;
						}

						// A null NEW_PARENT_ID parses to 0, so top-level pastes skip the parent
						// counter update below.
						int.TryParse(oDScopyData.Tables[0].Rows[k]["NEW_PARENT_ID"].ToString(), out iParentId);

						sNewWBSCode = string.Empty;

						// Only summary tasks carry a WBS_CODE in the insert.
						if (oDScopyData.Tables[0].Rows[k]["IS_SUMMARY"].ToString().Equals("1"))
						{
							try
							{
								// Within the same WBS, or in mode 2, a fresh code is generated for
								// the new parent. Across WBSs in mode 1, the source code is kept.
								if (iOrgWBSId == iWBS_TaskToPasteUnder || iCutCopy ==2)
								{
									// Takes the first row of the generated table. A missing table
									// or row throws and is caught just below.
									sNewWBSCode = GenerateWBSCode(iWBS_TaskToPasteUnder, iParentId, 1)
									.Tables[0].Rows[0]["WBS_CODE"].ToString(); //sNewWBSCode will be generated for Insert mode
								}
								else
								{
									sNewWBSCode = oDScopyData.Tables[0].Rows[k]["WBS_CODE"].ToString();
								}
							}
							catch (Exception loEx)
							{
								// Only the exception message is posted here, and the return leaves
								// iReturn at FailedUndone so the finally block rolls back.
								moBaton.Messages.Add(loEx.Message);
								return ReturnCode.FailedUndone;
							}
						}

						//To Insert into WBS_DETAILS
						oDBDataParam = null;

						// Builds the WBS_DETAILS insert from the adjusted row. Ownership columns
						// use the current login and time, and PARENT_ID takes NEW_PARENT_ID.
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_NAME", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["TASK_NAME"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_REVNO", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["TASK_REVNO"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "WBS_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["WBS_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PARENT_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["NEW_PARENT_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_LEVEL", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["TASK_LEVEL"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "SLNO", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["SLNO"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "FORECAST_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["FORECAST_START_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "FORECAST_FINISH_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["FORECAST_FINISH_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PLAN_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["PLAN_START_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PLAN_FINISH_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["PLAN_FINISH_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "INTR_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["INTR_START_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "INTR_FINISH_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["INTR_FINISH_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CONSTRAINT_START", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["CONSTRAINT_START"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CONSTRAINT_FINISH", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["CONSTRAINT_FINISH"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "STATUS", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["STATUS"].ToString(), DBOperators.Equal);
						// PLAN_STATUS and the optional columns below are sent only when the source
						// query returned them, so the insert follows whatever columns that query
						// provides.
						if (oDScopyData.Tables[0].Columns.Contains("PLAN_STATUS"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "PLAN_STATUS", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["PLAN_STATUS"].ToString(), DBOperators.Equal);
						}
						CSQLManager.MakeParm(ref oDBDataParam, "AREACODE_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["AREACODE_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "SYSTEM_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["SYSTEM_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["ACT_START_DATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_FINISH_dATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["ACT_FINISH_dATE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_START_DATE_MANUAL", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["ACT_START_DATE_MANUAL"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_FINISH_DATE_MANUAL", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["ACT_FINISH_DATE_MANUAL"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "WF_TEAM_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["WF_TEAM_ID"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "STATUS_UPDATE_METHOD", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["STATUS_UPDATE_METHOD"].ToString(), DBOperators.Equal);
						// A copy still at STATUS 4 is inserted as 100 percent complete; every
						// other copy gets the 0 set earlier.
						if (int.Parse(oDScopyData.Tables[0].Rows[k]["STATUS"].ToString()) == 4)
						{
							CSQLManager.MakeParm(ref oDBDataParam, "PERCENT_COMPLETED", DataTypes.Decimal, "100", DBOperators.Equal);
						}
						else
						{
							CSQLManager.MakeParm(ref oDBDataParam, "PERCENT_COMPLETED", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["PERCENT_COMPLETED"].ToString(), DBOperators.Equal);
						}
						CSQLManager.MakeParm(ref oDBDataParam, "WORK_PERCENT", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["WORK_PERCENT"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "BUDGETED_COST", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["BUDGETED_COST"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "REMARKS", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["REMARKS"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "IS_DOCUMENTTASK", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IS_DOCUMENTTASK"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "DOC_GENO_KEY", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["DOC_GENO_KEY"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CONSTRAINT_CREATED_BY", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["CONSTRAINT_CREATED_BY"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_BY", DataTypes.Varchar2, moBaton.msLoginName, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, false), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "GENO_KEY", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["GENO_KEY"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PRIORITY", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["PRIORITY"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "IS_MILESTONE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IS_MILESTONE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "IS_EXPORTABLE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IS_EXPORTABLE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "IS_SUMMARY", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IS_SUMMARY"].ToString(), DBOperators.Equal);

						// sNewWBSCode is filled only for summary rows, matching this condition.
						if (oDScopyData.Tables[0].Rows[k]["IS_SUMMARY"].ToString().Equals("1"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "WBS_CODE", DataTypes.Varchar2, sNewWBSCode, DBOperators.Equal);
						}

						CSQLManager.MakeParm(ref oDBDataParam, "CUST_WEIGHTAGE", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["CUST_WEIGHTAGE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "IS_CUST_SCH", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IS_CUST_SCH"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CONTRIBUTION_TO_PROJECT", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["CONTRIBUTION_TO_PROJECT"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "DOC_ORGIN_CODE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["DOC_ORGIN_CODE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ORGIN_NAME_CODE", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["ORGIN_NAME_CODE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_CODE", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["TASK_CODE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "APR_REQ_CODE", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["APR_REQ_CODE"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PART_GENO_KEY", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["PART_GENO_KEY"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CLIENT_DOC_NO", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["CLIENT_DOC_NO"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "VENDOR_DOC_NO", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["VENDOR_DOC_NO"].ToString(), DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CREATED_BY", DataTypes.Varchar2, moBaton.msLoginName, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "CREATED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, false), DBOperators.Equal);

						if (oDScopyData.Tables[0].Columns.Contains("WEIGHTAGE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "WEIGHTAGE", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["WEIGHTAGE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("CONTRIBUTION_TOWARDS"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "CONTRIBUTION_TOWARDS", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["CONTRIBUTION_TOWARDS"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("PROGRESS_VALUE_TYPE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "PROGRESS_VALUE_TYPE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["PROGRESS_VALUE_TYPE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("BUDGETED_QUANTITY"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "BUDGETED_QUANTITY", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["BUDGETED_QUANTITY"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("CONVERSION_FACTOR"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "CONVERSION_FACTOR", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["CONVERSION_FACTOR"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("AS_BUILT_QUANTITY"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "AS_BUILT_QUANTITY", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["AS_BUILT_QUANTITY"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("UOM"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "UOM", DataTypes.Varchar2, oDScopyData.Tables[0].Rows[k]["UOM"].ToString(), DBOperators.Equal);
						}



						// Non-summary copies are always inserted with PLANNING_MODE 1. Summary
						// copies keep a non-empty PLANNING_MODE, and none is sent once the date
						// clearing above has set it to null.
						if (!oDScopyData.Tables[0].Rows[k]["IS_SUMMARY"].ToString().Equals("1"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "PLANNING_MODE", DataTypes.Int, "1", DBOperators.Equal);
						}
						else if (oDScopyData.Tables[0].Columns.Contains("PLANNING_MODE"))
						{
							if (oDScopyData.Tables[0].Rows[k]["PLANNING_MODE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDBDataParam, "PLANNING_MODE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["PLANNING_MODE"].ToString(), DBOperators.Equal);
							}
						}

						if (oDScopyData.Tables[0].Columns.Contains("DOC_CREATED_ON"))
						{
							if (oDScopyData.Tables[0].Rows[k]["DOC_CREATED_ON"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDBDataParam, "DOC_CREATED_ON", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["DOC_CREATED_ON"].ToString(), DBOperators.Equal);
							}
						}

						if (oDScopyData.Tables[0].Columns.Contains("IGNORE_CHILD_SUMMARY_WEIGHTAGE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "IGNORE_CHILD_SUMMARY_WEIGHTAGE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("BOOK_RESOURCE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "BOOK_RESOURCE", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["BOOK_RESOURCE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("EARLY_START_DATE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "EARLY_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["EARLY_START_DATE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("EARLY_FINISH_DATE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "EARLY_FINISH_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["EARLY_FINISH_DATE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("EARLY_PERCENT"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "EARLY_PERCENT", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["EARLY_PERCENT"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("LATE_START_DATE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "LATE_START_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["LATE_START_DATE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("LATE_FINISH_DATE"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "LATE_FINISH_DATE", DataTypes.DateTime, oDScopyData.Tables[0].Rows[k]["LATE_FINISH_DATE"].ToString(), DBOperators.Equal);
						}

						if (oDScopyData.Tables[0].Columns.Contains("LATE_PERCENT"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "LATE_PERCENT", DataTypes.Decimal, oDScopyData.Tables[0].Rows[k]["LATE_PERCENT"].ToString(), DBOperators.Equal);
						}
						// Every copy takes the projected-progress flag read for the target parent,
						// or the CONFIG_WBS default.
						CSQLManager.MakeParm(ref oDBDataParam, "IS_PROJECTED_PROGRESS", DataTypes.Int, iProjectedProgress.ToString(), DBOperators.Equal);
						if (oDScopyData.Tables[0].Columns.Contains("ACTIVITY_ID"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "ACTIVITY_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["ACTIVITY_ID"].ToString(), DBOperators.Equal);
						}
						if (oDScopyData.Tables[0].Columns.Contains("SUB_ACTIVITY_ID"))
						{
							CSQLManager.MakeParm(ref oDBDataParam, "SUB_ACTIVITY_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["SUB_ACTIVITY_ID"].ToString(), DBOperators.Equal);
						}
						// One batch per row starts with the WBS_DETAILS insert. Resource, user,
						// correspondence, object, rule and external-link inserts are appended, and
						// the whole batch runs at once further down.
						loSQLs = new List<string>();
						loSQLs.Add(CSQLManager.GetSQL("WBS_DETAILS", oDBDataParam));
						//To update the Sequence Number
						if (iParentId > 0)
						{
							// Increments the new parent's WBS_CODE_COUNTER, counting null as 0; a
							// counter of 4 becomes 5. This statement runs on its own, before the
							// row's insert batch.
							oDBDataParam = null;

							CSQLManager.MakeParm(ref oDBDataParam, "WBS_CODE_COUNTER", DataTypes.Int, "ISNULL(WBS_CODE_COUNTER,0) + 1", DBOperators.Equal);
							sSQL1 = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDBDataParam);

							iParamData = new List<string>();
							iParamData.Add(sSQL1);
							iParamData.Add(iParentId.ToString());

							if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Task, 1003, iParamData)) != ReturnCode.Successful)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
								return ReturnCode.FailedUndone;
							}
						}

						//To insert into WBS_TASK_RESOURCE_DUR
						if (bCopyResources == true)
						{
							// Copies each per-user duration row to the new task at revision 0,
							// stamped with the current login.
							if ((oDStask_users != null) && (oDStask_users.Tables.Count > 0) && (oDStask_users.Tables[0].Rows.Count > 0))
							{
								for (int s = 0; (s) <= (oDStask_users.Tables[0].Rows.Count - 1); s++)
								{
									oDBDataParam = null;
									CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "LOGIN_NAME", DataTypes.Varchar2, oDStask_users.Tables[0].Rows[s]["LOGIN_NAME"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "TASK_REVNO", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["TASK_REVNO"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "DURATION", DataTypes.Decimal, oDStask_users.Tables[0].Rows[s]["DURATION"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "GROUP_CODE", DataTypes.Int, oDStask_users.Tables[0].Rows[s]["GROUP_CODE"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_BY", DataTypes.Varchar2, moBaton.msLoginName, DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, false), DBOperators.Equal);
									loSQLs.Add(CSQLManager.GetSQL("WBS_TASK_RESOURCE_DUR", oDBDataParam));
								}

								// Copies the task's user list from the second resource table.
								if ((oDStask_users.Tables[1] != null) && (oDStask_users.Tables[1].Rows.Count > 0))
								{
									for (int i1 = 0; (i1) <= (oDStask_users.Tables[1].Rows.Count - 1); i1++)
									{
										oDBDataParam = null;
										CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LOGIN_NAME", DataTypes.Varchar2, oDStask_users.Tables[1].Rows[i1]["LOGIN_NAME"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "TASK_REVNO", DataTypes.Int, oDScopyData.Tables[0].Rows[k]["TASK_REVNO"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_BY", DataTypes.Varchar2, moBaton.msLoginName, DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, false), DBOperators.Equal);
										loSQLs.Add(CSQLManager.GetSQL("WBS_TASK_USERS", oDBDataParam));

									}
								}
							}
						}

						//to insert into task_correspondence
						if (bCopyCorrespondence == true)
						{
							// Runs only when correspondence was read above, which also needed the
							// transmittal-status option and an in-scope row.
							if ((oDStask_correspondence != null) && (oDStask_correspondence.Tables.Count > 0) && (oDStask_correspondence.Tables[0].Rows.Count > 0))
							{
								for (int t = 0; (t) <= (oDStask_correspondence.Tables[0].Rows.Count - 1); t++)
								{
									oDBDataParam = null;
									CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, oDStask_correspondence.Tables[0].Rows[t]["TASK_ID"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "INT_REV_NO", DataTypes.Int, "0", DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "CORR_ID", DataTypes.Int, oDStask_correspondence.Tables[0].Rows[t]["CORR_ID"].ToString(), DBOperators.Equal);
									CSQLManager.MakeParm(ref oDBDataParam, "GROUP_CAPTION", DataTypes.Varchar2, oDStask_correspondence.Tables[0].Rows[t]["GROUP_CAPTION"].ToString(), DBOperators.Equal);
									loSQLs.Add(CSQLManager.GetSQL("TASK_CORRESPONDENCE", oDBDataParam));
								}
							}
						}

						//To Insert into WBS_Object
						if ((bCopyObjects == true) || (bCopyWorkflow == true))
						{
							// Inserts object links whose ROW_STATUS is 'A'. These include every
							// row retargeted to the new task above.
							if ((oDSWBSObjects != null) && (oDSWBSObjects.Tables.Count > 0) && (oDSWBSObjects.Tables[0].Rows.Count > 0))
							{
								oDRRows = null;
								oDRRows = oDSWBSObjects.Tables[0].Select("ROW_STATUS = 'A'");
								if ((oDRRows != null) && (oDRRows.Length > 0))
								{
									for (int l = 0; (l) <= (oDRRows.Length - 1); l++)
									{
										oDBDataParam = null;

										CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, oDRRows[l]["TASK_ID"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "TASK_REV_NO", DataTypes.Int, oDRRows[l]["TASK_REV_NO"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LINK_TYPE", DataTypes.Int, oDRRows[l]["LINK_TYPE"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "OBJECT_ID", DataTypes.Int, oDRRows[l]["OBJECT_ID"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "OBJECT_TYPE", DataTypes.Int, oDRRows[l]["OBJECT_TYPE"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "WEIGHTAGE", DataTypes.Int, oDRRows[l]["WEIGHTAGE"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "PERCENTAGE_PROGRESS", DataTypes.Decimal, oDRRows[l]["PERCENTAGE_PROGRESS"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "WORK_PERCENT", DataTypes.Decimal, oDRRows[l]["WORK_PERCENT"].ToString(), DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_BY", DataTypes.Varchar2, moBaton.msLoginName, DBOperators.Equal);
										CSQLManager.MakeParm(ref oDBDataParam, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, false), DBOperators.Equal);
										loSQLs.Add(CSQLManager.GetSQL("WBS_OBJECTS", oDBDataParam));
									}
								}
							}
						}

						// Appends the rule statements built for this row, so rules are inserted
						// after the task row they point at.
						if ((iSQLData != null) && (iSQLData.Count > 0))
						{
							loSQLs.AddRange(iSQLData);
						}

                        // Only the first external link of the source task is copied to the new
                        // task.
                        oDSTaskExtLinkDS = oDBManager.GetData(CSQLManager.GetSQL(Modules.Task, 387, new List<string>() { iTaskID.ToString() }));

                        if (oDSTaskExtLinkDS != null && oDSTaskExtLinkDS.Tables != null && oDSTaskExtLinkDS.Tables[0].Rows.Count > 0)
						{
                            //Insert data to Ext link

                            oDBDataParam = null;                            
							CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iNextTaskId.ToString(), DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDBDataParam, "EXT_LINK_ID", DataTypes.Varchar2, oDSTaskExtLinkDS.Tables[0].Rows[0]["EXT_LINK_ID"].ToString(), DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDBDataParam, "EXT_LINK_TYPE", DataTypes.Int, oDSTaskExtLinkDS.Tables[0].Rows[0]["EXT_LINK_TYPE"].ToString(), DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDBDataParam, "REF_OBJECT_ID", DataTypes.Varchar2, oDSTaskExtLinkDS.Tables[0].Rows[0]["REF_OBJECT_ID"].ToString(), DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDBDataParam, "REF_OBJECT_TYPE", DataTypes.Varchar2, oDSTaskExtLinkDS.Tables[0].Rows[0]["REF_OBJECT_TYPE"].ToString(), DBOperators.Equal);
                            loSQLs.Add(CSQLManager.GetSQL("WBS_TASK_EXTERNAL_LINKS", oDBDataParam));
                        }

                        // Runs the whole batch for this row. A failure posts message 26 and rolls
                        // back everything pasted so far.
                        if (oDBManager.ExecuteSQL(loSQLs) != ReturnCode.Successful)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}
						// Custom properties are copied from the source task to the new one only
						// after the new row exists.
						if ((bCopyCustomProperties == true) && (UpdateCustomProperties(iTaskID, iNextTaskId, 0) != ReturnCode.Successful))
						{
							return ReturnCode.FailedUndone;
						}
						// Starts a workflow for the copy only with the transmittal-status option,
						// an in-scope row, no existing transmittal and a STATUS other than 4.
						if ((bCopyTransmittalStatus == true) && ((bStartDateInScope == true) && (bIsTransmittalExists == false) && (int.Parse(oDScopyData.Tables[0].Rows[k]["STATUS"].ToString()) != 4)))
						{
							if (StartWFOnPaste(iTaskID, iNextTaskId) != ReturnCode.Successful)
							{
								return ReturnCode.FailedUndone;
							}
						}

						// Logs creation of the new task at its inserted revision.
						LogOperation(CEnumerator.LogOperations.Create, CEnumerator.Objects.Task, int.Parse(oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString()), int.Parse(oDScopyData.Tables[0].Rows[k]["TASK_REVNO"].ToString()), "Task Created.", -1, 0, -1);

						//To send the Notification
						oUtility1.ScheduledProcessRequest(int.Parse(oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString()), CEnumerator.Objects.Task, 1, 0);
						// The first request targets the row just inserted. This one always targets
						// the pasted root, so it is repeated once for each row.
						oUtility1.ScheduledProcessRequest(iNewTaskId, CEnumerator.Objects.Task, 2, 0);

						//to Manage TaskLevel
						if (ManageTaskLevel(iNextTaskId, CEnumerator.Task.Operations.AddParent) != ReturnCode.Successful)
						{
							// ManageTaskLevel runs for each new task, inside the same transaction.
							return ReturnCode.FailedUndone;
						}
                        //To process the CheckList of the new task
                        oUtility1 = new CUtility(ref moBaton);

                        // The checklist work gets its own copy of the baton, and oUtility1 is
                        // rebuilt just above for each row.
                        CBaton oBaton2 = oUtility1.CopyBaton(moBaton);

                        oChecklist = new CChecklist(ref oBaton2);
                        int.TryParse(oDScopyData.Tables[0].Rows[k]["NEW_TASK_ID"].ToString(), out iCheckListTaskId);
						// The checklist and task id are copied into fresh locals so the lambda
						// sees this row's values. The task is started without being awaited, so
						// its result does not affect the return code or the transaction.
						CChecklist oTaskChecklist = oChecklist;
						int iTaskForCheckList = iCheckListTaskId;
						System.Threading.Tasks.Task.Factory.StartNew(() =>
						{
							oTaskChecklist.ProcessCheckList(iTaskForCheckList, 1, true);
						});
						  
					} //to copy task (loop through the datarow, pasting each row at a time)

					//To Update the Summary field starts

					if (CutCopyTask(iWBS_TaskToPasteUnder, iNewTaskId, iFinalParentId, oDScopyData.Tables[0].Rows.Count, iCutCopy) != ReturnCode.Successful)
					{
						// CutCopyTask receives the new root id, the target parent, the WBS, the
						// mode and the number of pasted rows. A failure rolls back every inserted
						// row.
						return ReturnCode.FailedUndone;
					}
					// A parent that receives a pasted task is marked IS_SUMMARY 1.
					if (iFinalParentId > 0)
					{
						oDBDataParam = null;

						CSQLManager.MakeParm(ref oDBDataParam, "IS_SUMMARY", DataTypes.Int, "1".ToString(), DBOperators.Equal);
						sSQL1 = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDBDataParam);

						iParamData = new List<string>();
						iParamData.Add(sSQL1);
						iParamData.Add(iFinalParentId.ToString());

						if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Task, 1003, iParamData)) != ReturnCode.Successful)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}
					}

					if (bCopyTransmittalStatus == true)
					{
						// The caller's DataSet gets a CHILD_TASK_LIST table, created when missing,
						// so later transmittal handling can pair old and new task ids.
						if (oDsInput.Tables.Contains("CHILD_TASK_LIST") == false)
						{
							oDsInput.Tables.Add("CHILD_TASK_LIST");
						}
						// ToTable(true, ...) keeps distinct rows of the four listed columns. Merge
						// appends them to any rows already in the table.
						odtChildTaskList = new System.Data.DataView(oDScopyData.Tables[0]).ToTable(true, new string[]{"TASK_ID", "TASK_NAME", "NEW_TASK_ID", "IS_SUMMARY"});
						oDsInput.Tables["CHILD_TASK_LIST"].Merge(odtChildTaskList);
					}
					// Marks the copy as complete so the code after the branches commits.
					bStartDateIsTrue = true;
				}

				else if (iCutCopy == 0)
				{//Move
					//foreach dataRows ( Update the Tasklevel)
					for (int m = 0; (m) <= (oDScopyData.Tables[0].Rows.Count - 1); m++)
					{

						// Move branch: rows keep their ids and only TASK_LEVEL changes. The moved
						// root also gets the new PARENT_ID.
						int.TryParse(oDScopyData.Tables[0].Rows[m]["TASK_ID"].ToString(), out iTaskID);

						//Build the SQL Statement
						oDBDataParam = null;
						// The root's current parent is kept in iParentId before it changes, for
						// the reset of the old parent further down.
						if (int.Parse(oDScopyData.Tables[0].Rows[m]["TASK_ID"].ToString()) == iTask_IDToPaste)
						{
							int.TryParse(oDScopyData.Tables[0].Rows[m]["PARENT_ID"].ToString(), out iParentId);
							if (iFinalParentId > 0)
							{
								CSQLManager.MakeParm(ref oDBDataParam, "PARENT_ID", DataTypes.Int, iFinalParentId.ToString(), DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDBDataParam, "PARENT_ID", DataTypes.Int, string.Empty, DBOperators.Equal);
							}
						}
						// Applies the same shift as for copies; with iIndex 2 a level-5 row moves
						// to level 3. An empty PARENT_ID value is sent for top-level moves.
						CSQLManager.MakeParm(ref oDBDataParam, "TASK_LEVEL", DataTypes.Int, (int.Parse(oDScopyData.Tables[0].Rows[m]["TASK_LEVEL"].ToString()) - iIndex).ToString(), DBOperators.Equal);

						sSQL1 = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDBDataParam);

						iParamData = new List<string>();
						iParamData.Add(sSQL1);
						iParamData.Add(iTaskID.ToString());

						// Each row is updated with its own statement, and a failure posts message
						// 26 and rolls back all rows moved so far.
						if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Task, 1003, iParamData)) != ReturnCode.Successful)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}
					}

					// For a move, CutCopyTask receives the original task id, since no new id
					// exists.
					if (CutCopyTask(iWBS_TaskToPasteUnder, iTask_IDToPaste, iFinalParentId, oDScopyData.Tables[0].Rows.Count, iCutCopy) != ReturnCode.Successful)
					{
						return ReturnCode.FailedUndone;
					}

                    //to Manage TaskLevel using Rollup process( to handle bookearly & booklate)
                    if (ManageTaskLevel(iTask_IDToPaste, CEnumerator.Task.Operations.Move) != ReturnCode.Successful)
                    {
                        // Levels and the early and late bookings are rolled up for the moved
                        // subtree through the Move operation.
                        return ReturnCode.FailedUndone;
                    }

                    //check if new projected progress is different from the old one
                    oDBDataParam = null;

					// Reads the moved task's current flag and compares it with the flag taken from
					// the target parent or the WBS configuration.
					CSQLManager.MakeParm(ref oDBDataParam, "TASK_ID", DataTypes.Int, iTask_IDToPaste.ToString(), DBOperators.Equal);
					oDBManager.GetFieldValue("WBS_DETAILS", "IS_PROJECTED_PROGRESS", ref iIsProjectedProgress, oDBDataParam);

					// On a difference, the target's value is pushed down to the moved task's
					// children.
					if (iProjectedProgress != iIsProjectedProgress)
					{
						if (ManageProjectedProgressofChildTasks(iTask_IDToPaste, iProjectedProgress) == ReturnCode.FailedUndone)
						{
							return ReturnCode.FailedUndone;
						}
					}

					// As with copies, the new parent is marked IS_SUMMARY 1.
					if (iFinalParentId > 0)
					{
						oDBDataParam = null;

						CSQLManager.MakeParm(ref oDBDataParam, "IS_SUMMARY", DataTypes.Int, "1".ToString(), DBOperators.Equal);
						sSQL1 = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDBDataParam);

						iParamData = new List<string>();
						iParamData.Add(sSQL1);
						iParamData.Add(iFinalParentId.ToString());

						if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Task, 1003, iParamData)) != ReturnCode.Successful)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}
					}
					// Only calls coming from an update schedule a request for the moved task here.
					if (bFromUpdateTask)
					{
						oUtility1.ScheduledProcessRequest(iTask_IDToPaste, CEnumerator.Objects.Task, 1, 0);

					}

					//Reset the original parent summary field.
					if (iParentId > 0)
					{
						// The old parent's progress, status and all date fields, including
						// baseline and manual actual dates, are reset through task query 1022.
						sSQL1 = string.Empty;

						oDBDataParam = null;

						CSQLManager.MakeParm(ref oDBDataParam, "PERCENT_COMPLETED", DataTypes.Decimal, "0", DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "STATUS", DataTypes.Int, "0", DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_START_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_FINISH_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "FORECAST_START_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "FORECAST_FINISH_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "INTR_START_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "INTR_FINISH_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "BASELINE_START_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "BASELINE_FINISH_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PLAN_START_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "PLAN_FINISH_DATE", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_START_DATE_MANUAL", DataTypes.DateTime, null, DBOperators.Equal);
						CSQLManager.MakeParm(ref oDBDataParam, "ACT_FINISH_DATE_MANUAL", DataTypes.DateTime, null, DBOperators.Equal);
						sSQL1 = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDBDataParam);

						iParamData = new List<string>();
						iParamData.Add(sSQL1);
						iParamData.Add(iParentId.ToString());

						if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Task, 1022, iParamData)) != ReturnCode.Successful)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}

						oDBDataParam = null;
						CSQLManager.MakeParm(ref oDBDataParam, "PARENT_ID", DataTypes.Int, iParentId.ToString(), DBOperators.Equal);

						//To get the Child task
						// No task left under the old parent is no failure (the parent is taken below): only a failed read (Exception, as UpdateTask's reads compare) stops.
						if (oDBManager.GetFieldValue("WBS_DETAILS", "TASK_ID", ref iTask_ID, oDBDataParam) == ReturnCode.Exception)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 515, null), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
							return ReturnCode.FailedUndone;
						}

						// Some task still under the old parent is used for the request when one is
						// found; otherwise the old parent itself is used.
						if (iTask_ID > 0)
						{
							iStatus = iTask_ID;
						}
						else
						{
							iStatus = iParentId;
						}

						// The request is made only for calls coming from an update.
						if ((iStatus > 0) & bFromUpdateTask)
						{
							oUtility1.ScheduledProcessRequest(iStatus, CEnumerator.Objects.Task, 1, 0);
						}
					}
					// Marks the move as complete so the code after the branches commits.
					bStartDateIsTrue = true;
				}

				//If nothing was pasted
				if (bStartDateIsTrue == false)
				{
					// Reached only when no branch ran, for example with CUT_COPY 3. The
					// transaction is rolled back here and FailedUndone is returned.
					iReturn = ReturnCode.FailedUndone;
					if (iDBTransaction == ReturnCode.Successful)
					{
						iDBTransaction = default(ReturnCode);
						if (oDBManager.DBTransaction(DBTransactionCode.RollbackTransaction) != ReturnCode.Successful)
						{
							oTools.TransactionErrorLogger("Method Name : TaskScheduleAndStartWorkflow" + "\t" + " Transaction Rollback Failed");
							return ReturnCode.FailedUndone;
						}
					}
					return iReturn;
				}
				else
				{
					// Successful is set before the commit, so the finally block knows this path
					// ended well.
					if (iReturn != ReturnCode.FailedButCommit)
					{
						iReturn = ReturnCode.Successful;
					}
					//For SQL Server Transaction Locking While Inserting is Complete
					if (iDBTransaction == ReturnCode.Successful)
					{
						// Commits explicitly and clears iDBTransaction so the finally block does
						// not commit again. A failed commit is logged and returns FailedUndone.
						iDBTransaction = default(ReturnCode);
						if (oDBManager.DBTransaction(DBTransactionCode.CommitTransaction) != ReturnCode.Successful)
						{
							oTools.TransactionErrorLogger("Method Name : TaskScheduleAndStartWorkflow" + "\t" + " Transaction Commit Failed");
							return ReturnCode.FailedUndone;
						}
					}
					//If OutputDs does not Contains NEW_TASK_ID Then need to add that Column
					if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_TASK_ID") == false)
					{
						// The column is added when missing so the caller can always read
						// NEW_TASK_ID. The value is written through Tables[0], so INPUT_MAIN is
						// expected to be the first table.
						oDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_TASK_ID", typeof(int));
					}
					//Need to add value for NEW_TASK_ID
					oDsInput.Tables[0].Rows[0]["NEW_TASK_ID"] = iNewTaskId;
					
					// Last access goes to the new root copy, or to the original task after a move,
					// where iNewTaskId is still -1.
					if ((iReturn != ReturnCode.FailedUndone) && bFromUpdateTask)
					{
						if (iNewTaskId > 0) //Changes made to update the new taskid instead old Taskid For Last Access.
						{
							UpdateWBSLastAccess(CEnumerator.Objects.Task, iNewTaskId);
						}
						else
						{
							UpdateWBSLastAccess(CEnumerator.Objects.Task, iTask_IDToPaste);
						}
					}
					iReturn = ReturnCode.Successful;
				}
			}

			//if Exception occoured the Pasting
			catch (Exception loEx)
			{
				// The exception text is passed into message 1. iReturn is still FailedUndone here
				// in practice, so the finally block rolls back.
				iSQLData = new List<string>();
				iSQLData.Add(loEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 1, iSQLData), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.FailedUndone, null);
			}
			finally
			{
				// Commits only if the transaction is still open after a successful run. The
				// success path normally committed already and cleared iDBTransaction.
				if (iReturn == ReturnCode.Successful || iReturn == ReturnCode.FailedButCommit)
				{
					if (iDBTransaction == ReturnCode.Successful)
					{
						iDBTransaction = default(ReturnCode);
						if (oDBManager.DBTransaction(DBTransactionCode.CommitTransaction) != ReturnCode.Successful)
						{
							oTools.TransactionErrorLogger("Method Name : PasteTask" + "\t" + " Transaction Commit Failed");
							iReturn = ReturnCode.FailedUndone;
						}
					}
				}
				else
				{
					// Every failure path that left the transaction open ends here with a rollback.
					// A failed rollback is logged.
					if (iDBTransaction == ReturnCode.Successful)
					{
						iDBTransaction = default(ReturnCode);
						if (oDBManager.DBTransaction(DBTransactionCode.RollbackTransaction) != ReturnCode.Successful)
						{
							oTools.TransactionErrorLogger("Method Name : PasteTask" + "\t" + " Transaction Rollback Failed");
							iReturn = ReturnCode.FailedUndone;
						}
					}
				}
				
				// Closes the diagnostics started at the top on every path, including early returns
				// after the transaction began.
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Completed);

				// Drops all references held by this call; this block runs for both normal and
				// early returns.
				oDiagnostics = null;
				oDBManager = null;
				oDSAreas = null;
				oDSSystems = null;
				oDRArea = null;
				oDRSystem = null;
				iSQLData = null;
				loSQLs = null;
				iParamData = null;
				oDScopyData = null;
				oDStask_users = null;
				oDSWBSObjects = null;
				oDStask_correspondence = null;
				oDStask_rules = null;
				oDBDataParam = null;
				oDSobjects = null;
				oDSWFTeams = null;
				odtChildrenTask = null;
				odtChildTaskList = null;
                oDRRows = null;
                oDRRule = null;
				loSQLData = null;
			}
			return iReturn;
		}//PasteTask function ends
	}//CWorkBreakDownStructure class ends
}//NameSpace ends
