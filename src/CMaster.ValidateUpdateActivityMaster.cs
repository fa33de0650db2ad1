/*
 * Checks an activity master update request before it is applied, and returns AOK only when every
 * check passes. Model validation, the security check and a missing header each return at once. The
 * later checks do not stop at the first problem: each failing check adds a message to
 * moBaton.Messages and clears isValidSAP, so the caller gets every problem together. Lookups
 * against the activity, discipline, order type and workflow team tables each build a fresh
 * parameter DataSet and count matching rows. Any exception becomes a general-failure message, and
 * diagnostics Start and Finish bracket the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;

namespace PelvaNix
{
	public partial class CMaster
	{
		private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateActivityMaster(Wrench_DataContract.Master.ActivityMasters oActivityMasters)
		{
			// Stays Failure unless the final flag check sets AOK, so every early return and the
			// catch path report failure.
			Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			// Each helper is built with moBaton by ref, and messages from all checks collect in
			// moBaton.Messages.
			Wrench_Utilities.CDiagnostics oCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager dbmanager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Utilities.CTools tools = new Wrench_Utilities.CTools(ref moBaton);
			CSecurity security = new CSecurity(ref moBaton);
			DataSet dsData = new DataSet();
			List<string> args = null;
			List<CMessage> modelValidationMessages = new List<CMessage>();
			// Cleared by any failing check below; later checks still run so that all their
			// messages are gathered.
			bool isValidSAP = true;

			try
			{
				// Paired with the Finish call in finally, which also runs on the early returns.
				oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				// Messages from model validation are copied into moBaton only when some were
				// returned.
				if (! tools.ValidateInputData(oActivityMasters, ref modelValidationMessages))
				{
					if (modelValidationMessages != null && modelValidationMessages.Count > 0)
					{
						moBaton.Messages.AddRange(modelValidationMessages);
					}
					return functionReturnValue;
				}
				// A denied security check returns Failure without adding a message here.
				if (security.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Masters, (int) Wrench_Shared.CEnumerator.Masters.MasterItems.Masters, Wrench_Shared.CEnumerator.Masters.Security.Master_Maint, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.AccessOk)
				{
					return functionReturnValue;
				}
				// Returns at once because every later check reads the header or its lists.
				if (oActivityMasters == null || oActivityMasters.activityMasterHeader == null)
				{
					isValidSAP = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.ACTIVITY_DETAILS_ERROR), "");
					return functionReturnValue;
				}
				// A missing or negative id is recorded but does not return, so the existence
				// lookup below still runs.
				if (!oActivityMasters.activityMasterHeader.ACTIVITY_ID.HasValue || oActivityMasters.activityMasterHeader.ACTIVITY_ID < 0)
				{
					isValidSAP = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.ACTIVITY_DETAILS_ERROR), "");
				}
				// A fresh DataSet keeps each lookup to its own parameters, since MakeParm adds to
				// the set passed by ref.
				dsData = new DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, oActivityMasters.activityMasterHeader.ACTIVITY_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
				// A count below 1 means no activity master row has this id.
				if (dbmanager.GetRowCount(Wrench_Shared.CInternalDBTables.TSHT_ACTIVITY_MASTER, "ACTIVITY_ID", dsData) < 1)
				{
					isValidSAP = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.INVALID_ACTIVITY_ID), "");
				}
				if (oActivityMasters.subActivityDetails != null)
				{
					// Only rows with OPERATION_ID 0 are checked here; any number of blank
					// descriptions among them yields one message, e.g. rows {0, ""} and {0, null}
					// give a single HEADER_ERROR.
					if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0 && (x.SUB_ACTIVITY_DESCRIPTION == null || x.SUB_ACTIVITY_DESCRIPTION.ToString().Length == 0)).Count() >= 1)
					{
						isValidSAP = false;
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.HEADER_ERROR), "");
					}
				}
				if (oActivityMasters.subActivityDetails != null)
				{
                    // Groups OPERATION_ID 0 rows with a description by that description
                    // (OPERATION_ID is always 0 in the key); descriptions A, B, A give one key, A.
                    var duplicates = oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0 && x.SUB_ACTIVITY_DESCRIPTION != null).GroupBy(i => new { i.SUB_ACTIVITY_DESCRIPTION, i.OPERATION_ID })
											.Where(g => g.Count() > 1).Select(g => g.Key);

                    if(duplicates.Count() > 0)
					{
						isValidSAP = false;
                        args = new List<string>();
                        // For the example above the argument reads "Sub Activity Description (A)",
                        // and all duplicated descriptions are joined with commas.
                        args.Add(@"Sub Activity Description (" + string.Join(@",", duplicates.Select(a=> a.SUB_ACTIVITY_DESCRIPTION.ToString()).ToArray()) + @")");
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.ELEMENT_DUPLICATE, args), "");
                    }
				}
				if (oActivityMasters.activityDiscpline != null)
				{
					// This pre-check only skips the loop when no OPERATION_ID 0 rows exist; the
					// loop filters on the same condition row by row.
					if (oActivityMasters.activityDiscpline.Where(x=> x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityDiscpline.Count; i++)
						{
							if (oActivityMasters.activityDiscpline[i].OPERATION_ID == 0)
							{
								dsData = new DataSet();
								Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DISCPLINE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, oActivityMasters.activityDiscpline[i].DISCPLINE_CODE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
								// One DSIPLANE_DETAILS_INVALID message is added per missing code,
								// so two unknown codes give two identical messages.
								if (dbmanager.GetRowCount(Wrench_Shared.CInternalDBTables.DISCIPLINE_MSTR, "DISCPLINE_CODE", dsData) < 1)
								{
									isValidSAP = false;
									moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.DSIPLANE_DETAILS_INVALID), "");
								}
							}
						}
					}
				}
				if (oActivityMasters.activityDiscpline != null)
				{
					// Codes ME, EL, ME among OPERATION_ID 0 rows give one duplicate key and the
					// argument "Discipline Code (ME)".
					var duplicates = oActivityMasters.activityDiscpline.Where(x=> x.OPERATION_ID == 0).GroupBy(i => new { i.DISCPLINE_CODE, i.OPERATION_ID})
											.Where(g => g.Count() > 1).Select(g => g.Key);

                    if (duplicates.Count() > 0)
					{
						isValidSAP = false;
                        args = new List<string>();
                        args.Add(@"Discipline Code (" + string.Join(@",", duplicates.Select(a=> a.DISCPLINE_CODE.ToString()).ToArray()) + @")");
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.ELEMENT_DUPLICATE, args), "");
                    }
				}
				if (oActivityMasters.activityProjectTypes != null)
				{
					if (oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityProjectTypes.Count; i++)
						{
							if (oActivityMasters.activityProjectTypes[i].OPERATION_ID == 0)
							{
								dsData = new DataSet();
								// Each OPERATION_ID 0 project type is looked up by ORDER_TYPE_ID
								// in the order type master.
								Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ORDER_TYPE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, oActivityMasters.activityProjectTypes[i].ORDER_TYPE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
								if (dbmanager.GetRowCount(Wrench_Shared.CInternalDBTables.ORDER_TYPE_MSTR, "ORDER_TYPE_ID", dsData) < 1)
								{
									isValidSAP = false;
									moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.PROJECTTYPE_DETAILS_INVALID), "");
								}
							}
						}
					}
				}
				if (oActivityMasters.activityProjectTypes != null)
				{
					// Ids 3, 5, 3 give the argument "Project Type (3)"; the same id on a row with
					// another OPERATION_ID is not counted.
					var duplicates = oActivityMasters.activityProjectTypes.Where(x=> x.OPERATION_ID == 0).GroupBy(i => new { i.ORDER_TYPE_ID, i.OPERATION_ID})
											.Where(g => g.Count() > 1).Select(g => g.Key);

                    if (duplicates.Count() > 0)
					{
						isValidSAP = false;
                        args = new List<string>();
                        args.Add(@"Project Type (" + string.Join(@",", duplicates.Select(a=> a.ORDER_TYPE_ID.ToString()).ToArray()) + @")");
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.ELEMENT_DUPLICATE, args), "");
                    }
				}
				if (oActivityMasters.activityWorkflow != null)
				{
					if (oActivityMasters.activityWorkflow.Where(x=> x.OPERATION_ID == 0).Count() > 0)
					{
						for (int i = 0; i < oActivityMasters.activityWorkflow.Count; i++)
						{
							if (oActivityMasters.activityWorkflow[i].OPERATION_ID == 0)
							{
								dsData = new DataSet();
								// Team and stage are both added as parameters to the same DataSet,
								// and the count is then taken from the workflow team table by
								// WF_TEAM_ID.
								Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, oActivityMasters.activityWorkflow[i].WF_TEAM_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
								Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, oActivityMasters.activityWorkflow[i].STAGE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
								if (dbmanager.GetRowCount(Wrench_Shared.CInternalDBTables.WF_TEAM_MST, "WF_TEAM_ID", dsData) < 1)
								{
									isValidSAP = false;
									moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.WORKFLOW_DETAILS_INVALID), "");
								}
							}
						}
					}
				}
				if (oActivityMasters.activityWorkflow != null)
				{
					// A row is a duplicate only when both team and stage match: (1,2) and (1,3)
					// pass, while (1,2) twice fails.
					var duplicates = oActivityMasters.activityWorkflow.Where(x => x.OPERATION_ID == 0).GroupBy(i => new { i.WF_TEAM_ID, i.STAGE_ID, i.OPERATION_ID })
											.Where(g => g.Count() > 1).Select(g => g.Key);

                    if (duplicates.Count() > 0)
					{
						isValidSAP = false;
						// Unlike the other duplicate checks, this message lists no values.
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.WORKFLOW_DUPLICATE), "");
					}
				}
				// True only when no check above cleared the flag.
				if (isValidSAP)
				{
					functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.AOK;
				}
			}
			catch (Exception x)
			{
                // The exception text goes into the general-failure message, and the return value
                // stays Failure.
                args = new List<string>();
                args.Add(x.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SettingSAPOrgUnit, Wrench_Shared.CMsgConstants.GENERAL_FAILURE_WITH_DETAILS, args), "");
			}
			finally
			{
				// Runs after both early and normal returns, so Finish is always paired with Start.
				oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish);
                oCDiagnostics = null;
				dbmanager = null;
				tools = null;
				args = null;
				modelValidationMessages = null;
				dsData = null;
			}
			// Reached after the try block finishes or the catch handles an exception; early
			// returns left from inside the try.
			return functionReturnValue;
		}
	}
}
