/*
 * Validates a request to create an activity master and returns Successfull only if every check
 * passes, otherwise Undefined. It first runs the generic input validation and a security check for
 * Add on ActivityMaster, and returns at once if either fails. It then checks the header fields,
 * checks that ACTIVITY_CODE is not already in the database, and for each child list checks only
 * the rows whose OPERATION_ID is 0, both against lookup tables and for duplicates. A failed check
 * adds a message to moBaton.Messages and validation goes on, so the caller gets every problem
 * found in one pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_DataContract.Master;

using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;

using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Utilities.CTools;
using static Wrench_Utilities.CDBManager;

namespace PelvaNix
{
	public partial class CMaster
	{
		private CEnumerator.ReturnCode ValidateCreateActivityMaster(ActivityMasters oActivityMasters)
		{
			// Undefined is the default result, and every early return hands it back unchanged, so
			// only a full pass reaches Successfull.
			CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.Undefined;
			// The diagnostics object records entry here and exit in the finally block, so the pair
			// is logged on every path, including the early returns.
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CTools oTools = new CTools(ref moBaton);
			CSecurity oSecurity = new CSecurity(ref moBaton);
			DataSet Inputset = new DataSet();

			List<string> Params = null;
			List<CMessage> InputValidationMessageList = new List<CMessage>();
			// Each check can only set this flag to false, never back to true, so one failing rule
			// is enough to block success.
			bool IsInputValid = true;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEntry);
				//Validate InputData
				if (!oTools.ValidateInputData<ActivityMasters>(oActivityMasters, ref InputValidationMessageList))
				{
					// Messages from the generic validator are copied to the shared list only when
					// it produced some; the method then returns Undefined in either case.
					if (InputValidationMessageList != null && InputValidationMessageList.Count > 0)
						moBaton.Messages.AddRange(InputValidationMessageList);
					return functionReturnValue;
				}
				//Security Check
				CSecurity oSecurity1 = new CSecurity(ref moBaton);
				// Any answer other than Allow ends validation with Undefined, and this method adds
				// no message of its own for that case.
				if (oSecurity1.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Masters.ActivityMaster, CEnumerator.Masters.Security.Add, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
					return functionReturnValue;
				//VALIDATION RULES 
				//1. ACTIVITY MASTER PARAMETERS

				if (oActivityMasters == null || oActivityMasters.activityMasterHeader == null)
				{
					IsInputValid = false;
					// Stops at once, because every later rule reads activityMasterHeader.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DATA_RECEIVED_FROM_SCREEN_ARE_NULL));
					return functionReturnValue;
				}

				// A null value or an empty string counts as missing, but a string made only of
				// spaces passes this check.
				if ((oActivityMasters.activityMasterHeader.ACTIVITY_CODE == null) || oActivityMasters.activityMasterHeader.ACTIVITY_CODE.ToString().Length == 00)
				{
					IsInputValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.ACTIVITY_CODE_NOT_FOUND));
				}

				if ((oActivityMasters.activityMasterHeader.ACTIVITY_DESCRIPTION == null) || oActivityMasters.activityMasterHeader.ACTIVITY_DESCRIPTION.ToString().Length == 0)
				{
					IsInputValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.ACTIVITY_DESCRIPTION_NOT_FOUND));
				}

				Inputset = new DataSet();
				// Counts rows in TSHT_ACTIVITY_MASTER with the same ACTIVITY_CODE, and any count
				// above zero means the code is already taken.
				CSQLManager.MakeParm(ref Inputset, "ACTIVITY_CODE", CEnumerator.DBManager.DataTypes.STRING, oActivityMasters.activityMasterHeader.ACTIVITY_CODE, CEnumerator.DBManager.DBOperators.EqualTo);
				if (oDBManager.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_CODE", Inputset) > 0)
				{
					IsInputValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.ACTIVITY_CODE_ALREADY_EXISTS));
				}
				//2. SUB ACTIVITY DETAIL PARAMETERS
				if ((oActivityMasters.subActivityDetails != null))
				{
					// Adds one message no matter how many new rows have an empty description.
					if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0 && (x.SUB_ACTIVITY_DESCRIPTION == null || x.SUB_ACTIVITY_DESCRIPTION.ToString().Length == 0)).Count() > 0)
					{
						IsInputValid = false;
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.SUB_ACTIVITY_DESCRIPTION_NOT_FOUND));
					}
				}
				//3. CHECK FOR DUPLICATE SUB ACTIVITY DESCRIPTION
				if ((oActivityMasters.subActivityDetails != null))
				{
					// All rows here have OPERATION_ID 0, so in effect the grouping is by
					// description alone. For example, the descriptions "A", "B", "A" give group A
					// a count of 2, and that group is flagged.
					if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.SUB_ACTIVITY_DESCRIPTION,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Count() > 0)
					{
						IsInputValid = false;
						Params = new List<string>();
						// Runs the same grouping again to list the repeated values, so the example
						// above yields the parameter "Sub Activity Description (A)".
						Params.Add("Sub Activity Description (" + string.Join(",", oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.SUB_ACTIVITY_DESCRIPTION,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Select(a => Convert.ToString(a.SUB_ACTIVITY_DESCRIPTION)).ToArray()) + ")");
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DUPLICATE_ENTRIES_FOUND_INPUT_DATA, Params));
					}
				}

				//4. ACTIVITY DISICPLINE  PARAMETERS
				if ((oActivityMasters.activityDiscpline != null))
				{
					// The outer Count only decides whether the loop runs at all, while the loop
					// checks OPERATION_ID again for each row.
					if (oActivityMasters.activityDiscpline.Where(x => x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityDiscpline.Count; i++)
						{
							if (oActivityMasters.activityDiscpline[i].OPERATION_ID == 0)
							{
								Inputset = new DataSet();
								CSQLManager.MakeParm(ref Inputset, "DISCPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING, (oActivityMasters.activityDiscpline[i].DISCPLINE_CODE).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								// A count below 1 means the code is not in DISCIPLINE_MSTR. The
								// message is added once per missing row, so two unknown codes add
								// it twice.
								if (oDBManager.GetRowCount("DISCIPLINE_MSTR", "DISCPLINE_CODE", Inputset) < 1)
								{
									IsInputValid = false;
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DISCPLINE_TYPE_NOT_FOUND));
								}
							}
						}
					}
				}

				if ((oActivityMasters.activityDiscpline != null))
				{
					if (oActivityMasters.activityDiscpline.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.DISCPLINE_CODE,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Count() > 0)
					{
						IsInputValid = false;
						Params = new List<string>();
						Params.Add("Discipline Code (" + string.Join(",", oActivityMasters.activityDiscpline.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.DISCPLINE_CODE,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Select(a => a.DISCPLINE_CODE.ToString()).ToArray()) + ")");
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DUPLICATE_ENTRIES_FOUND_INPUT_DATA, Params));
					}
				}

				//5. ACTIVITY PROJECT PARAMETERS
				if (oActivityMasters.activityProjectTypes != null)
				{
					if (oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityProjectTypes.Count; i++)
						{
							if (oActivityMasters.activityProjectTypes[i].OPERATION_ID == 0)
							{
								Inputset = new DataSet();
								// The id is passed as text, but the parameter is declared with the
								// INTEGER type.
								CSQLManager.MakeParm(ref Inputset, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oActivityMasters.activityProjectTypes[i].ORDER_TYPE_ID).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								// A count below 1 means this project type is not in
								// ORDER_TYPE_MSTR, and each such row adds a message.
								if (oDBManager.GetRowCount("ORDER_TYPE_MSTR", "ORDER_TYPE_ID", Inputset) < 1)
								{
									IsInputValid = false;
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.ORDER_TYPE_CODE_NOT_FOUND));
								}
							}
						}
					}
				}
				//6. CHECK FOR DUPLICATE PROJECT TYPE
				if (oActivityMasters.activityProjectTypes != null)
				{
					// Duplicates are found by ORDER_TYPE_ID among the new rows, and the repeated
					// ids are joined with commas into the message parameter.
					if (oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.ORDER_TYPE_ID,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Count() > 0)
					{
						IsInputValid = false;
						Params = new List<string>();
						Params.Add("Project Type (" + string.Join(",", oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.ORDER_TYPE_ID,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Select(a => Convert.ToString(a.ORDER_TYPE_ID)).ToArray()) + ")");
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DUPLICATE_ENTRIES_FOUND_INPUT_DATA, Params));
					}
				}

				//7. ACTIVITY WORKFLOW PARAMETERS

				if ((oActivityMasters.activityWorkflow != null))
				{
					if (oActivityMasters.activityWorkflow.Where(x => x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityWorkflow.Count; i++)
						{
							if (oActivityMasters.activityWorkflow[i].OPERATION_ID == 0)
							{
								Inputset = new DataSet();
								// The team and stage values are added to the same parameter set,
								// and a zero count adds the single team-or-stage message.
								CSQLManager.MakeParm(ref Inputset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oActivityMasters.activityWorkflow[i].WF_TEAM_ID).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref Inputset, "STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oActivityMasters.activityWorkflow[i].STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								if (oDBManager.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", Inputset) < 1)
								{
									IsInputValid = false;
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.WORK_FLOW_TEAM_OR_STAGE_NOT_FOUND));
								}
							}
						}
					}
				}

				if ((oActivityMasters.activityWorkflow != null))
				{
					// Grouping is by the team and stage pair. So (5,1) and (5,2) are both allowed,
					// while (5,1) given twice is flagged.
					if (oActivityMasters.activityWorkflow.Where(x => x.OPERATION_ID == 0)
						.GroupBy(i => new
						{
							i.WF_TEAM_ID,
							i.STAGE_ID,
							i.OPERATION_ID
						}) // specify fields to group by
						.Where(g => g.Count() > 1)
						.Select(g => g.Key).Count() > 0)
					{
						IsInputValid = false;
						// Unlike the other duplicate checks, this message carries no parameters
						// naming the repeated values.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.DUPLICATE_ENTRIES_FOUND));
					}
				}

				// This is the only place where the result becomes Successfull.
				if (IsInputValid)
				{
					functionReturnValue = CEnumerator.ReturnCode.Successfull;
				}
			}
			catch (Exception ex)
			{
				// The exception text becomes the parameter of the failure message, and the result
				// stays Undefined.
				Params = new List<string>();
				Params.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CMessages.MessageCodes.FAILED_TO_CREATE_ACTIVITY_MASTER, Params));

			}
			finally
			{
				// The exit diagnostic is written here, so it still runs after an early return or
				// an exception.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisExit);
				oDiag = null;
				oDBManager = null;
				oTools = null;
				Params = null;
				InputValidationMessageList = null;
				Inputset = null;
			}

			return functionReturnValue;
		}
	}
}
