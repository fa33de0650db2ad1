/*
 * Checks whether a tender settings update may go ahead, returning Success only when every check
 * passes and Unknown otherwise. It looks up the tender's order, status and category by tender ID,
 * then applies a team permission check and project security checks for the login in moBaton,
 * chosen by that status and category. Users in distribution entries with OPERATION_ID 15 must each
 * exist in USER_MSTR and not be disabled. Null input, an unknown user or an exception each add a
 * message to moBaton.Messages, while a failed permission check returns without adding a message
 * here.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
	public partial class CTender
	{

		/// <summary>
		/// Every early return passes the initial Unknown, so a caller can treat anything but
		/// Success as a rejection; the finally block still runs for those returns.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateTenderSettings(
			Wrench_DataContract.Tender.Tender oUpdateTenderSettings
		)
		{
			Wrench_Shared.CEnumerator.ReturnCode lnReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Unknown;
			Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager dBManager = null;
			List<string> list = null;
			CUtility cUtility = new CUtility(ref moBaton);
			Wrench_Utilities.DataSetMapper dataSetMapper = new Wrench_Utilities.DataSetMapper();
			System.Data.DataSet dataSet = null;
			bool flag = true;
			// These -1 defaults remain when TENDER_ID is null or the lookup finds no row, but a
			// column that is present and not numeric becomes 0 instead, because int.TryParse
			// writes 0 when it fails.
			int tenderStatus = -1;
			int tenderId = -1;
			int orderId = -1;
			int category = -1;
			List<string> list2 = null;
			List<Wrench_DataContract.Utilities.SQL> list3 = null;
			System.Data.DataSet dataSet2 = null;
			List<Wrench_DataContract.Tender.TenderInternalDistribtionList> list4 = null;
			try
			{
				int? tender_ID;
				try
				{
					cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enabled);
					dBManager = new Wrench_Utilities.CDBManager(ref moBaton);
					Wrench_Utilities.CTools cTools = new Wrench_Utilities.CTools(ref moBaton);
					// Only the outer object is checked here; if tenderSettings is null, the access
					// below throws, and the catch turns that into message 1 and Unknown.
					if (oUpdateTenderSettings == null)
					{
						moBaton.Messages.Add(
							Wrench_MessageBank.CMsgManager.GetMessage(
								Wrench_Shared.CEnumerator.Modules.TENDER,
								2,
								null
							),
							"",
							-1,
							-1,
							"",
							1,
							default(int?),
							Wrench_Shared.CEnumerator.MessageType.Debug_Info,
							default(int?),
							Wrench_Shared.CEnumerator.ReturnCode.Unknown
						);
						return lnReturnCode;
					}
					tender_ID = oUpdateTenderSettings.tenderSettings.TENDER_ID;
					if (tender_ID.HasValue)
					{
						tender_ID = oUpdateTenderSettings.tenderSettings.TENDER_ID;
						tenderId = tender_ID.Value;
					}
					// The tender ID goes in as a string parameter, so with no TENDER_ID the query
					// runs with "-1".
					list2 = new List<string>();
					list2.Add(tenderId.ToString());
					list3 = new List<Wrench_DataContract.Utilities.SQL>();
					list3.Add(
						new Wrench_DataContract.Utilities.SQL
						{
							Query = Wrench_SQLBank.CSQLManager.GetSQL(
								Wrench_Shared.CEnumerator.Modules.TENDER,
								15
							),
							Parameter = list2
						}
					);
					dataSet2 = new System.Data.DataSet();
					dataSet2 = dBManager.GetData(list3, false);
					// Only the first row is read, and an empty or missing result leaves all three
					// values at -1.
					if (dataSet2 != null && dataSet2.Tables.Count > 0 && dataSet2.Tables[0].Rows.Count > 0)
					{
						int.TryParse(dataSet2.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
						int.TryParse(dataSet2.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out tenderStatus);
						int.TryParse(dataSet2.Tables[0].Rows[0]["CATEGORY"].ToString(), out category);
					}
					// Status 1 skips the team permission check, while any other status, including
					// -1, fails if CanUserDoThisOperation returns Error. For example, status 3
					// with a non-Error result goes on to the existing-contract checks below.
					if (
						tenderStatus != 1
						&& CanUserDoThisOperation(tenderId, Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.Update)
						== Wrench_Shared.CEnumerator.ReturnCode.Error
					)
					{
						return lnReturnCode;
					}
					// Category 1 selects the tender permission and category 2 the site visit
					// permission on the order's project, both checked against moBaton.msLoginName;
					// any other category, such as -1, passes with no security check.
					if (tenderStatus == 1)
					{
						if (category == 1)
						{
							if (
								new CSecurity(ref moBaton).CheckSecurity(
									Wrench_Shared.CEnumerator.Objects.Project,
									orderId,
									Wrench_Shared.CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_TENDER,
									moBaton.msLoginName
								) != Wrench_Shared.CEnumerator.SecurityAccess.Allow
							)
							{
								return lnReturnCode;
							}
						}
						else if (
							category == 2
							&& new CSecurity(ref moBaton).CheckSecurity(
								Wrench_Shared.CEnumerator.Objects.Project,
								orderId,
								Wrench_Shared.CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_SITEVISIT,
								moBaton.msLoginName
							) != Wrench_Shared.CEnumerator.SecurityAccess.Allow
						)
						{
							return lnReturnCode;
						}
					}
					else if (tenderStatus != 1)
					{
						if (category == 1)
						{
							if (
								new CSecurity(ref moBaton).CheckSecurity(
									Wrench_Shared.CEnumerator.Objects.Project,
									orderId,
									Wrench_Shared.CEnumerator.Project.Security.UPDATE_EXISTING_CONTRACT_TENDER,
									moBaton.msLoginName
								) != Wrench_Shared.CEnumerator.SecurityAccess.Allow
							)
							{
								return lnReturnCode;
							}
						}
						else if (
							category == 2
							&& new CSecurity(ref moBaton).CheckSecurity(
								Wrench_Shared.CEnumerator.Objects.Project,
								orderId,
								Wrench_Shared.CEnumerator.Project.Security.UPDATE_EXISTING_CONTRACT_SITEVISIT,
								moBaton.msLoginName
							) != Wrench_Shared.CEnumerator.SecurityAccess.Allow
						)
						{
							return lnReturnCode;
						}
					}
					// Only entries with OPERATION_ID 15 are checked, and a null or empty list
					// passes.
					if (
						oUpdateTenderSettings.tenderInternalDistribtionList != null
						&& oUpdateTenderSettings.tenderInternalDistribtionList.Count > 0
					)
					{
						list4 = oUpdateTenderSettings
							.tenderInternalDistribtionList
							.Where((Wrench_DataContract.Tender.TenderInternalDistribtionList x) => x.OPERATION_ID == 15)
							.ToList();
						if (list4 != null && list4.Count > 0)
						{
							for (int i = 0; i < list4.Count; i++)
							{
								// A new DataSet is built for each entry, so the row count filter
								// holds that entry's USER_ID together with USERDISABLED 0.
								dataSet = new System.Data.DataSet();
								Wrench_SQLBank.CSQLManager.MakeParm(
									ref dataSet,
									"USER_ID",
									Wrench_Shared.CEnumerator.DBManager.DataTypes.Integers,
									list4[i].USER_ID.ToString(),
									Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal
								);
								Wrench_SQLBank.CSQLManager.MakeParm(
									ref dataSet,
									"USERDISABLED",
									Wrench_Shared.CEnumerator.DBManager.DataTypes.Integers,
									"0",
									Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal
								);
								// A zero or negative count is treated as a failure, and the loop
								// stops at the first such user.
								if (dBManager.GetRowCount("USER_MSTR", "USER_ID", dataSet) <= 0)
								{
									moBaton.Messages.Add(
										Wrench_MessageBank.CMsgManager.GetMessage(
											Wrench_Shared.CEnumerator.Modules.TENDER,
											27,
											null
										),
										"",
										-1,
										-1,
										"",
										1,
										default(int?),
										Wrench_Shared.CEnumerator.MessageType.Debug_Info,
										default(int?),
										Wrench_Shared.CEnumerator.ReturnCode.Unknown
									);
									return lnReturnCode;
								}
							}
						}
					}
					// Reaching this point means no check returned early, so Success is set.
					if (flag)
					{
						lnReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
					}
				}
				catch (System.Exception ex)
				{
					// The exception text is passed to message 1 as its argument, and lnReturnCode
					// stays Unknown.
					list = new List<string>();
					list.Add(ex.Message);
					moBaton.Messages.Add(
						Wrench_MessageBank.CMsgManager.GetMessage(
							Wrench_Shared.CEnumerator.Modules.TENDER,
							1,
							list
						),
						"",
						-1,
						-1,
						"",
						1,
						default(int?),
						Wrench_Shared.CEnumerator.MessageType.Debug_Info,
						default(int?),
						Wrench_Shared.CEnumerator.ReturnCode.Unknown
					);
				}
			}
			finally
			{
				// This runs on every exit, including the early returns, so the diagnostics enabled
				// at the start are switched off again.
				cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Disabled);
				cDiagnostics = null;
				dBManager = null;
				list = null;
			}
			return lnReturnCode;
		}
	}
}
