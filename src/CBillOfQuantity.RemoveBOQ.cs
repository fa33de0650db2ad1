/*
 * Removes a bill-of-quantity header, and holds the checks run before one is created or removed.
 * RemoveBOQ calls ValidateRemoveBOQ, runs a single SQL command built from BOQ_ID, and logs the
 * deletion only when that command succeeds. ValidateCreateBOQ is the matching gate for creation.
 * Both validators follow the same path: reject a null or invalid header, resolve the owning order,
 * check the caller's permission on it, read the order's status row, and test for related rows.
 * Each failure adds a message to moBaton.Messages and returns nFailure, so callers read the reason
 * from the baton, not from the return code.
 */
using System;
using System.Collections.Generic;
using System.Data;

using static Wrench_Shared.CEnumerator;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.BillOfQuantity;

namespace PelvaNix
{
	public partial class CBillOfQuantity
	{
		/// <summary>
		/// Returns nSuccess only when the header passes every check below. Hard failures return at
		/// once, while a restricted order status only clears lbValid, so the duplicate check still
		/// runs and can add its own message.
		/// </summary>
		private CEnumerator.ReturnCode ValidateCreateBOQ(BOQHdr oboqHdr)
		{
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.nFailure;

			CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
			CUtility oUtilities = new CUtility(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);

			DataSet moDataSet = null;
			DataSet loDS = null;

			List<string> loFilterValue = null;
			List<string> lsParams = null;

			string lsRestricted = string.Empty;
			bool lbValid = true;

			// Stays -1 unless ORDER_ID is positive or a specialisation lookup fills it; that value
			// then drives the security check and the order query.
			int lnOrderID = -1;
			int lnStatus = -1;
			int lnProjStatus = -1;

			try
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nEnter);

				if (oboqHdr == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 2, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				if (oUtilities.ValidateInputData(oboqHdr) != ReturnCode.nSuccess)
				{
					return rc;
				}

				// A missing or non-positive ORDER_ID skips the existence check rather than failing
				// it.
				if (oboqHdr.ORDER_ID.HasValue)
				{
					if (oboqHdr.ORDER_ID > 0)
					{
						lnOrderID = oboqHdr.ORDER_ID.Value;

						moDataSet = new DataSet();
						CSQLManager.MakeParm(ref moDataSet, "ORDER_ID", DBManager.DataTypes.nTypeNumber, oboqHdr.ORDER_ID.Value.ToString(), DBManager.DBOperators.nEqual);

						if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", moDataSet) < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 40, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
							return rc;
						}
					}
				}

				if (oboqHdr.ORDER_SPECIALISATION_ID.HasValue)
				{
					if (oboqHdr.ORDER_SPECIALISATION_ID > 0)
					{
						moDataSet = new DataSet();
						CSQLManager.MakeParm(ref moDataSet, "ORDER_SPECIALISATION_ID", DBManager.DataTypes.nTypeNumber, oboqHdr.ORDER_SPECIALISATION_ID.Value.ToString(), DBManager.DBOperators.nEqual);

						// GetFieldValue writes the specialisation's ORDER_ID into lnOrderID by
						// reference, so a specialisation that belongs to another order is rejected
						// with the same message as an unknown order.
						if (oDBManager.GetFieldValue("ORDER_SPECIALISATION", "ORDER_ID", ref lnOrderID, moDataSet) == ReturnCode.nSuccess)
						{
							if (lnOrderID != oboqHdr.ORDER_ID.Value)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 40, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
								return rc;
							}
						}
					}
				}

				CSecurity oSecurity = new CSecurity(ref moBaton);

				// No message is added here when access is not granted; the method just returns
				// nFailure.
				if (oSecurity.CheckSecurity(Objects.nOrderProject, lnOrderID, CEnumerator.Project.Security.nCreateBOQ, moBaton.msLoginName, false) != SecurityAccess.nGranted) return rc;

				loDS = new DataSet();

				loFilterValue = new List<string>();
				loFilterValue.Add(lnOrderID.ToString());

				loDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.nOrderProject, 1, loFilterValue), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);

				if (loDS == null || loDS.Tables.Count < 1 || loDS.Tables[0].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 40, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				// TryParse leaves 0 on an empty or non-numeric cell, so a blank PROJECT_ENQUIRY
				// selects message 264 below, and a blank ORDER_STATUS is not treated as
				// restricted.
				int.TryParse(loDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out lnProjStatus);
				int.TryParse(loDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out lnStatus);

				if (lnStatus == 1)
				{
					// The project-enquiry flag picks the text substituted into message 42: 0 gives
					// message 264, and any other value, such as 1 or 2, gives 265.
					lsRestricted = CMsgManager.GetMessage(Modules.nOrderProject, lnProjStatus == 0 ? 264 : 265, null, 1).ToString();
					lsParams = new List<string>();
					lsParams.Add(lsRestricted);
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 42, lsParams, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					lbValid = false;
				}

				moDataSet = new DataSet();
				CSQLManager.MakeParm(ref moDataSet, "ORDER_ID", DBManager.DataTypes.nTypeNumber, lnOrderID.ToString(), DBManager.DBOperators.nEqual);
				CSQLManager.MakeParm(ref moDataSet, "ORDER_SPECIALISATION_ID", DBManager.DataTypes.nTypeNumber, oboqHdr.ORDER_SPECIALISATION_ID.Value.ToString(), DBManager.DBOperators.nEqual);

				// Allows one BOQ per order and specialisation pair: any existing BOQ_HDR row
				// matching both values fails the create.
				if (oDBManager.GetRowCount("BOQ_HDR", "BOQ_ID", moDataSet) > 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 41, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				if (lbValid)
				{
					rc = ReturnCode.nSuccess;
				} 
			}
			catch (Exception Ex)
			{
				// Any exception becomes message 1 carrying the exception text, and rc keeps its
				// nFailure value.
				lsParams = new List<string>();
				lsParams.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 1, lsParams, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
			}
			finally
			{
				// Runs on every early return as well, so each nEnter diagnosis is paired with an
				// nLeave.
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nLeave);
				oDiagnostic = null;
				oDBManager = null;
				oUtilities = null;
				lsParams = null;
			}

			return rc;
		}

		/// <summary>
		/// Deletes the BOQ named by BOQ_ID once ValidateRemoveBOQ passes, and returns the result of
		/// ExecuteSQL. Validation failures and exceptions return nFailure, with their messages
		/// already on the baton.
		/// </summary>
		public CEnumerator.ReturnCode RemoveBOQ(BOQHdr obOQHdr)
		{
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.nFailure;

			CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CTools oTools = new CTools(ref moBaton);

			List<string> loErrorParams = new List<string>();
			List<string> loParams = new List<string>();
			List<string> loSQLCommands = new List<string>();

			string lsMsg = string.Empty;

			try
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nEnter);
				// Created inside the try block, so a failure while constructing the database
				// manager is reported through the catch below.
				oDBManager = new CDBManager(ref moBaton);

				if (ValidateRemoveBOQ(obOQHdr) != ReturnCode.nSuccess)
				{
					return rc;
				}

				loParams = new List<string>();

				loParams.Add (obOQHdr.BOQ_ID.ToString());

				// Statement 2017 of the BOQ module is filled with BOQ_ID as its only parameter.
				loSQLCommands.Add(CSQLManager.GetSQL(Modules.nBOQ, 2017, loParams));

				if (loSQLCommands.Count > 0)
				{
					rc = oDBManager.ExecuteSQL(loSQLCommands);
				}


				if (rc == ReturnCode.nSuccess)
				{
					lsMsg = (string)CMsgManager.GetMessage(Modules.nBOQ, 47, null, 1);
					// The operation log entry is written only after a successful execute, with
					// message 47 as its text.
					LogOperation(BillOfQuantity.Operations.nBOQDeleted, obOQHdr.BOQ_ID.Value, -1, 0, lsMsg);

					rc = ReturnCode.nSuccess;
				}

			}
			catch (Exception Ex)
			{
				loErrorParams = new List<string>();
				loErrorParams.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 1, loErrorParams, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
			}
			finally
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nLeave);
				oDiagnostic = null;
				oDBManager = null;
				oTools = null;
				loErrorParams = null;
				loSQLCommands = null;
				loParams = null;
			}

			return rc;
		}

		/// <summary>
		/// Same shape as ValidateCreateBOQ, but the order is found through the existing BOQ header
		/// instead of being supplied by the caller.
		/// </summary>
		private CEnumerator.ReturnCode ValidateRemoveBOQ(BOQHdr oboqHdr)
		{
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.nFailure;

			CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
			CUtility oUtilities = new CUtility(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);

			List<string> loParams = null;
			DataSet loDS = null;
			DataSet moDataSet = null;
			string lsRestricted = string.Empty;

			bool lbValid = true;

			int lnOrderID = -1;
			int lnStatus = -1;
			int lnProjStatus = -1;

			try
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nEnter);

				if (oboqHdr == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 2, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				if (oUtilities.ValidateInputData(oboqHdr) != ReturnCode.nSuccess)
				{
					return rc;
				}

				// A null, zero or negative BOQ_ID fails with message 2, the same message used for
				// a null header.
				if (oboqHdr.BOQ_ID.HasValue && oboqHdr.BOQ_ID > 0)
				{
					moDataSet = new DataSet();
					CSQLManager.MakeParm(ref moDataSet, "BOQ_ID", DBManager.DataTypes.nTypeNumber, oboqHdr.BOQ_ID.Value.ToString(), DBManager.DBOperators.nEqual);

					// If ORDER_ID cannot be read from BOQ_HDR for this BOQ_ID, message 4 is
					// reported and nothing further is checked.
					if (oDBManager.GetFieldValue("BOQ_HDR", "ORDER_ID", ref lnOrderID, moDataSet) != ReturnCode.nSuccess)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 4, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
						return rc;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 2, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				CSecurity oSecurity = new CSecurity(ref moBaton);

				// Removal is gated by the same nCreateBOQ permission that creation uses, checked
				// against the order that owns the BOQ.
				if (oSecurity.CheckSecurity(Objects.nOrderProject, lnOrderID, CEnumerator.Project.Security.nCreateBOQ, moBaton.msLoginName, false) != SecurityAccess.nGranted) return rc;

				loDS = new DataSet();

				loParams = new List<string>();
				loParams.Add(lnOrderID.ToString());

				loDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.nOrderProject, 1, loParams), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);

				if (loDS == null || loDS.Tables.Count < 1 || loDS.Tables[0].Rows.Count < 1)
				{
					// Unlike the create path, a missing order row here reports message 221 of the
					// order-project module.
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nOrderProject, 221, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					return rc;
				}

				int.TryParse(loDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out lnProjStatus);
				int.TryParse(loDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out lnStatus);

				// An ORDER_STATUS of 1 marks the order as restricted. The status text is chosen by
				// PROJECT_ENQUIRY exactly as in ValidateCreateBOQ.
				if (lnStatus == 1)
				{
					lsRestricted = CMsgManager.GetMessage(Modules.nOrderProject, lnProjStatus == 0 ? 264 : 265, null, 1).ToString();
					List<string> loFilterValues = new List<string>();
					loFilterValues.Add(lsRestricted);
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 42, loFilterValues, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					lbValid = false;
				}

				moDataSet = new DataSet();

				CSQLManager.MakeParm(ref moDataSet, "BOQ_ID", DBManager.DataTypes.nTypeNumber, oboqHdr.BOQ_ID.Value.ToString(), DBManager.DBOperators.nEqual);

				// A BOQ that still has item rows in BOQ_ITEM_DTL cannot be removed. Like the
				// status check, this only clears lbValid, so both messages can be reported
				// together.
				if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ID", moDataSet) > 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 46, null, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
					lbValid = false;
				}

				if (lbValid)
				{
					rc = ReturnCode.nSuccess;
				}
			}
			catch (Exception Ex)
			{
				// Exceptions are reported as message 1 with the exception text, leaving rc at
				// nFailure.
				loParams = new List<string>();
				loParams.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.nBOQ, 1, loParams, 1), "", -1, -1, "", 1, null, MessageType.nInfo, null, ReturnCode.nFailure, null);
			}
			finally
			{
				// Pairs the nEnter diagnosis on every exit path, including the early returns
				// above.
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.nLeave);
				oDiagnostic = null;
				oDBManager = null;
				oUtilities = null;
				loParams = null;
			}

			return rc;
		}
	}
}
