/*
 * Validates a request to create a snag group before it is saved. It returns ReturnCode.OK only
 * when every check passes, and the -1 code otherwise. It stops at the first hard failure: a null
 * request, an order missing from ORDER_MASTER, a denied SNAGLIST_SAVE security check, or a group
 * name already used on the same order. The optional header fields and the resolve, notification
 * and closure user lists are then checked only when supplied, and each failure adds an error to
 * moBaton.Messages and clears bSave while the remaining checks still run. At least one optional
 * field or list must be supplied, exceptions become a SYS001 message, and diagnostics shut down on
 * every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using DataContract = Wrench_DataContract;

namespace PelvaNix
{
	public partial class CDefectManagement
	{
		public CEnumerator.ReturnCode ValidateCreateSnagGroup(DataContract.DefectManagement.SnagGroup oCreateSnagGroup)
		{
			// The cast of -1 is the failure value returned by every early exit; only the final
			// bSave test replaces it with OK.
			CEnumerator.ReturnCode iReturnCode = (CEnumerator.ReturnCode)(-1);
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			string sSQLCallStatement = string.Empty;
			List<string> Err = null;
			CUtility oUtility = new CUtility(ref moBaton);
			DataSetMapper dsMapper = new DataSetMapper();
			DataSet ds = null;
			// bOverride records that at least one optional header field or user list was supplied;
			// bSave starts true and is cleared by any failed optional check, so errors accumulate
			// instead of returning early.
			bool bOverride = false;
			bool bSave = true;

			try
			{
				// The BIZLOGIC trigger is paired with the SHUTDOWN trigger in finally, which also
				// runs on each early return below.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZLOGIC);
				oDB = new CDBManager(ref moBaton);
				new CTools(ref moBaton);

				// A null request is rejected before any property is read, since every later check
				// dereferences snagGroupHeader.
				if (oCreateSnagGroup == null)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(
							CEnumerator.Modules.DEFECTMANAGEMENT,
							(int)CEnumerator.DefectManagementMessage.E002,
							null,
							(int)CEnumerator.MessageType.ERROR
							)
						);
					return iReturnCode;
				}

				ds = new DataSet();
				// ORDER_ID is read through .Value, so a header with no order id throws here and is
				// reported through the catch as SYS001 rather than E011.
				CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
				// GetRowCount serves as an existence test; zero matching rows in ORDER_MASTER
				// means the order does not exist.
				if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", ds) <= 0)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(
							CEnumerator.Modules.ORDERUTILITIES,
							(int)CEnumerator.OrderUtilitiesMessage.E011,
							null,
							(int)CEnumerator.MessageType.ERROR
							)
						);
					return iReturnCode;
				}

				#region MIS-3269 - Security Checks
				CSecurity OSecurity = new CSecurity(ref moBaton);
				// Access is checked against the order id; on denial this method adds no message of
				// its own and returns the failure code.
				if (OSecurity.CheckSecurity(CEnumerator.Objects.SNAGLIST, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value, CEnumerator.SnagList.Security.SNAGLIST_SAVE, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
				{
					return iReturnCode;
				}
				#endregion MIS-3269 - Security Checks

				#region Duplicate Object Check
				ds = new DataSet();
				// Group name and order id together form the uniqueness key, so the same name on a
				// different order passes, while a second match on this order yields E011.
				CSQLManager.MakeParm(ref ds, "GROUP_NAME", CEnumerator.DBManager.DataTypes.TEXT, oCreateSnagGroup.snagGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
				CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
				if (oDB.GetRowCount("SNAG_GROUP_HDR", "SNAG_GROUP_ID", ds) > 0)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(
							CEnumerator.Modules.DEFECTMANAGEMENT,
							(int)CEnumerator.DefectManagementMessage.E011,
							null,
							(int)CEnumerator.MessageType.ERROR
							)
						);
					return iReturnCode;
				}
				#endregion Duplicate Object Check

				#region Validate SnagGroup Header fields

				// From here on each supplied field sets bOverride, and a failed lookup clears
				// bSave without returning.
				if (oCreateSnagGroup.snagGroupHeader.ORIGIN_ID != null)
				{
					bOverride = true;

					ds = new DataSet();
					CSQLManager.MakeParm(ref ds, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
					if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", ds) <= 0)
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E014,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				if (oCreateSnagGroup.snagGroupHeader.ORD_AREA_ID != null)
				{
					bOverride = true;

					ds = new DataSet();
					// Both the area id and the order id are filter parameters, so an area id that
					// belongs to another order gives a zero count and E015.
					CSQLManager.MakeParm(ref ds, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
					CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
					if (oDB.GetRowCount("ORDER_AREA", "ORD_AREA_ID", ds) <= 0)
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E015,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				if (oCreateSnagGroup.snagGroupHeader.APPROVER != null)
				{
					bOverride = true;

					// APPROVER is known to be non-null inside this branch, so the ?? 0 fallback
					// never applies.
					if (!oUtility.IsValidUser(oCreateSnagGroup.snagGroupHeader.APPROVER ?? 0))
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E021,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				// Int32.MinValue is treated like null here, so a header carrying MinValue neither
				// sets bOverride nor runs the lookup.
				if (oCreateSnagGroup.snagGroupHeader.SPECIALISATION_ID != null && oCreateSnagGroup.snagGroupHeader.SPECIALISATION_ID != Int32.MinValue)
				{
					bOverride = true;

					ds = new DataSet();
					CSQLManager.MakeParm(ref ds, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
					if (oDB.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", ds) < 1)
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E123,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				if (oCreateSnagGroup.snagGroupHeader.VENDOR_ID != null && oCreateSnagGroup.snagGroupHeader.VENDOR_ID != Int32.MinValue)
				{
					bOverride = true;

					ds = new DataSet();
					// The vendor id is matched against the ORIGIN_ID column of the ORIGIN table;
					// no matching row reports E124.
					CSQLManager.MakeParm(ref ds, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
					if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", ds) < 1)
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E124,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				#endregion Validate SnagGroup Header fields

				#region Validate SnagGroup Resolve User fields

				if (oCreateSnagGroup.snagGroupResolveUsers != null && oCreateSnagGroup.snagGroupResolveUsers.Count > 0)
				{
					bOverride = true;

					// More than one resolve user reports E121, yet the loop below still validates
					// every entry.
					if (oCreateSnagGroup.snagGroupResolveUsers.Count > 1)
					{
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E121,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}

					for (int i = 0; i < oCreateSnagGroup.snagGroupResolveUsers.Count; i++)
					{
						if (oCreateSnagGroup.snagGroupResolveUsers[i].USER_ID != null)
						{
							// Entries with a null USER_ID are skipped; an invalid user clears
							// bSave without adding a message in this method.
							if (!oUtility.IsValidUser(oCreateSnagGroup.snagGroupResolveUsers[i].USER_ID ?? 0))
							{
								bSave = false;
							}
						}
					}

					// Check for duplicates
					if (oCreateSnagGroup.snagGroupResolveUsers.Count != oCreateSnagGroup.snagGroupResolveUsers.Select(x => x.USER_ID).Distinct().Count())
					{
						// Distinct on USER_ID treats nulls as one value, so ids [5, 5, 7] give a
						// count of 3 against 2 distinct and report E026, and two entries both
						// lacking USER_ID also count as duplicates.
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E026,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				#endregion Validate SnagGroup Resolve User fields

				#region Validate SnagGroup Notification User fields

				if (oCreateSnagGroup.snagGroupNotificationUsers != null && oCreateSnagGroup.snagGroupNotificationUsers.Count > 0)
				{
					bOverride = true;

					// Notification users follow the resolve-user pattern but have no limit on how
					// many may be listed.
					for (int x = 0; x < oCreateSnagGroup.snagGroupNotificationUsers.Count; x++)
					{
						if (oCreateSnagGroup.snagGroupNotificationUsers[x].USER_ID != null)
						{
							if (!oUtility.IsValidUser(oCreateSnagGroup.snagGroupNotificationUsers[x].USER_ID ?? 0))
							{
								bSave = false;
							}
						}
					}

					// Check for duplicates
					if (oCreateSnagGroup.snagGroupNotificationUsers.Count != oCreateSnagGroup.snagGroupNotificationUsers.Select(x => x.USER_ID).Distinct().Count())
					{
						// For example, ids [3, null, null] give 3 entries against 2 distinct
						// values, so E027 is reported.
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E027,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}

				#endregion Validate SnagGroup Notification User fields

				#region Validate SnagGroup Closure User fields

				if (oCreateSnagGroup.snagGroupClosureUsers != null && oCreateSnagGroup.snagGroupClosureUsers.Count > 0)
				{
					bOverride = true;

					// Closure users are validated the same way, with null ids skipped and invalid
					// ids clearing bSave.
					for (int x = 0; x < oCreateSnagGroup.snagGroupClosureUsers.Count; x++)
					{
						if (oCreateSnagGroup.snagGroupClosureUsers[x].USER_ID != null)
						{
							if (!oUtility.IsValidUser(oCreateSnagGroup.snagGroupClosureUsers[x].USER_ID ?? 0))
							{
								bSave = false;
							}
						}
					}

					// Check for duplicates
					if (oCreateSnagGroup.snagGroupClosureUsers.Count != oCreateSnagGroup.snagGroupClosureUsers.Select(x => x.USER_ID).Distinct().Count())
					{
						// E028 marks a repeated closure USER_ID, nulls included, under the same
						// count-versus-distinct test.
						moBaton.Messages.Add(
							CMsgManager.GetMessage(
								CEnumerator.Modules.DEFECTMANAGEMENT,
								(int)CEnumerator.DefectManagementMessage.E028,
								null,
								(int)CEnumerator.MessageType.ERROR
								)
							);
						bSave = false;
					}
				}
				#endregion Validate SnagGroup Closure User fields

				// Check that we have one header field as a minimum
				if (!bOverride)
				{
					// With bOverride false no optional check ran, so bSave is still true. Without
					// this return, a request naming only an order and a group name would be
					// accepted.
					moBaton.Messages.Add(
						CMsgManager.GetMessage(
							CEnumerator.Modules.DEFECTMANAGEMENT,
							(int)CEnumerator.DefectManagementMessage.E035,
							null,
							(int)CEnumerator.MessageType.ERROR
							)
						);
					return iReturnCode;
				}

				// When bSave is false the -1 code is returned, and the messages added above
				// explain each failed check.
				if (bSave)
					iReturnCode = CEnumerator.ReturnCode.OK;
				return iReturnCode;
			}
			catch (Exception ex)
			{
				// The exception text is passed as the argument list for the SYS001 message.
				Err = new List<string>();
				Err.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)(CEnumerator.DefectManagementMessage.SYS001), Err, (int)CEnumerator.MessageType.ERROR));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SHUTDOWN);
				// Clearing these references happens after the SHUTDOWN diagnosis, on both the
				// normal and the exception path.
				oDiagnostics = null;
				oDB = null;
				Err = null;
				oUtility = null;
			}
			// Only reached after the catch, because every path through the try returns;
			// iReturnCode is still -1 at this point.
			return iReturnCode;
		}
	}
}
