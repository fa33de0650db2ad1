/*
 * Validates and applies an update to a change request, and checks whether a change request may be
 * removed. UpdateChangeRequest first calls ValidateUpdateChangeRequest. It then builds a SET
 * clause from the header fields that were supplied, runs the header update, and logs the
 * operation. Finally it passes the detail rows to the remove, update and create helpers, grouped
 * by OPERATION_ID. Each method reports problems by adding messages to moBaton.Messages and
 * returning FAILURE, and exceptions are caught and reported as system errors.
 * ValidateRemoveChangeRequest only checks for null and for the caller's security right.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

using Wrench_DataContract.Cost;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using CEnumerator = Wrench_Shared.CEnumerator;

#endregion Namespaces

namespace PelvaNix
{
	public partial class CCost
	{
		//-------------------------------------------------------------------------
		// Checks for the security on the change request.
		//-------------------------------------------------------------------------
		private CEnumerator.ReturnCode ValidateUpdateChangeRequest(ChangeRequest oUpdateChangeRequest)
		{
			// The result starts as FAILURE and is set to SUCCESS only at the end of the try block,
			// so every early return and every caught exception yields FAILURE.
			CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.FAILURE;
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			List<string> aMessageParameters = null;
			List<string> aParameters = null;
			string sSelectStatement = string.Empty;
			DataSet oDataSet = null;
			int iCount = -1;
			DateTime oDate = DateTime.Now;
			DateTime oContractEffectiveDate = DateTime.Now;
			DateTime oContractEndDate = DateTime.Now;
			try
			{
				// Pairs with the Exit trigger in the finally block, which runs on early returns
				// too.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);

				oDBManager = new CDBManager(ref moBaton);

				#region Check whether the parent object is null

				// Only the request itself is checked here. A null changeRequestHeader, or a
				// CHANGE_REQUEST_ID without a value, throws in the security check below and is
				// reported through the catch block as a system error.
				if (oUpdateChangeRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.NULL_OBJECT_EXCEPTION, null));
					return iResult;
				}

				#endregion Check whether the parent object is null

				#region Check whether the user has rights to update a Change Request

				CSecurity oSecurity = new CSecurity(ref moBaton);
				// Rights are checked for this CHANGE_REQUEST_ID with the Update right and the
				// login name. A denial returns FAILURE without this method adding a message.
				if (oSecurity.CheckSecurity(CEnumerator.Objects.CHANGE_REQUEST, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value, CEnumerator.Cost.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
				{
					return iResult;
				}

				#endregion Check whether the user has rights to update a Change Request

				#region Check whether CHANGE_REQUEST_REF_NO is unique in COST_CHANGE_REQUEST_HDR

				// Uniqueness is checked only when a reference number is supplied; a null or empty
				// value skips the whole check.
				if (!string.IsNullOrEmpty(oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO))
				{
					aParameters = new List<string>();
					// Single quotes are doubled because the value is placed into SQL text, so a
					// value such as O'Neil becomes O''Neil. The record's ID goes in as the second
					// template parameter.
					aParameters.Add(oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO.Replace("'", "''"));
					aParameters.Add(oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());
					sSelectStatement = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.CostSQLMessages.CHECK_UNIQUE_CHANGE_REQUEST_REF_NO_A, aParameters);
					oDataSet = new DataSet();
					oDataSet = oDBManager.GetData(sSelectStatement);

					// A missing table or row is treated as a failure with its own message,
					// distinct from the message for a duplicate.
					if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.CHANGE_REQUEST_REF_NO_UNIQUE_EXCEPTION, null));
						return iResult;
					}

					// If COUNT cannot be parsed, TryParse sets iCount to 0 and the check passes. A
					// count of 1 or more means the reference number is taken, for example "1"
					// fails.
					int.TryParse(oDataSet.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
					if (iCount > 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.CHANGE_REQUEST_REF_NO_UNIQUE_VALIDATION, null));
						return iResult;
					}
				}

				#endregion Check whether CHANGE_REQUEST_REF_NO is unique in COST_CHANGE_REQUEST_HDR

				#region Check the value of CHANGE_REQUEST_TYPE

				// The type is optional, but when present it must equal INBOUND or OUTBOUND; any
				// other integer is rejected.
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE.HasValue && (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE != (int)CEnumerator.Cost.ChangeRequestType.INBOUND && oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE != (int)CEnumerator.Cost.ChangeRequestType.OUTBOUND))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.CHANGE_REQUEST_TYPE_VALIDATION, null));
					return iResult;
				}

				#endregion Check the value of CHANGE_REQUEST_TYPE

				#region Check the value of CHANGE_REQUEST_STATUS

				// The status must be a defined member of ChangeRequestStatus. An integer with no
				// matching member, such as one past the last value, is rejected.
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS.HasValue && !Enum.IsDefined(typeof(CEnumerator.Cost.ChangeRequestStatus), oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS.Value))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.CHANGE_REQUEST_STATUS_VALIDATION, null));
					return iResult;
				}

				#endregion Check the value of CHANGE_REQUEST_STATUS

				#region Check the value for CHANGE_REQUEST_DATE

				// Today's date at day accuracy comes from CTools as text. If it cannot be parsed,
				// oDate keeps the DateTime.Now value it was declared with.
				DateTime.TryParse(new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Day), out oDate);
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.HasValue)
				{
					// DateTime.MinValue is treated as an invalid date rather than as no date.
					if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.Value == DateTime.MinValue)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.INVALID_DATE_EXCEPTION, null));
						return iResult;
					}
					else if (DateTime.Compare(oDate, Convert.ToDateTime(oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.Value).Date) < 0)
					{
						// Only the date part of the request is compared. A request dated today
						// passes, while one dated a day after today makes Compare return a
						// negative value and is rejected.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.FUTURE_DATE_EXCEPTION, null));
						return iResult;
					}
				}

				#endregion Check the value for CHANGE_REQUEST_DATE

				iResult = CEnumerator.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				// The exception text becomes the parameter of the system error message, and
				// iResult stays FAILURE.
				aMessageParameters = new List<string>();
				aMessageParameters.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.SYSTEM_ERROR, aMessageParameters));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDBManager = null;
				aMessageParameters = null;
				aParameters = null;
				oDataSet = null;
			}

			return iResult;
		}

		//-------------------------------------------------------------------------
		// Method to save Change Request details
		//-------------------------------------------------------------------------
		public CEnumerator.ReturnCode UpdateChangeRequest(ChangeRequest oUpdateChangeRequest)
		{
			CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.FAILURE;
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CTools oTools = null;
			List<string> aMessageParameters = null;
			List<string> aSQLStatement = null;
			List<string> aParameters = null;
			string sUpdateStatement = string.Empty;
			string sChangeRequestRefNo = string.Empty;
			List<ChangeRequestDetail> oChangeRequestDetails = null;
			ChangeRequest oChangeRequest = null;
			DataSet oDs = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);

				#region Check whether the parent object is null

				// The database manager is created before the null check, so it exists on every
				// path that reaches the queries.
				oDBManager = new CDBManager(ref moBaton);
				if (oUpdateChangeRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.NULL_OBJECT_EXCEPTION, null));
					return iResult;
				}

				#endregion Check whether the parent object is null

				#region Do validation

				// Validation repeats the null check and adds the security, uniqueness, type,
				// status and date checks. Only a FAILURE return stops the update.
				if (ValidateUpdateChangeRequest(oUpdateChangeRequest) == CEnumerator.ReturnCode.FAILURE)
				{ return iResult; }

				#endregion Do validation

				oTools = new CTools(ref moBaton);
				aSQLStatement = new List<string>();
				oDs = new DataSet();

				#region Check the values in the child objects
				/* CHANGE_REQUEST_REF_NO 			
				 * CHANGE_REQUEST_TYPE				
				 * CHANGE_REQUEST_DATE 				
				 * CHANGE_REQUEST_STATUS			
				 * CHANGE_REQUEST_REMARKS 			
				 */
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO != null)
				{
					// Null header fields are left out of the SET clause, so the stored values
					// stay. An empty reference number is not null, so it is written here even
					// though validation skipped its uniqueness check.
					CSQLManager.MakeParm(ref oDs, "CHANGE_REQUEST_REF_NO", CEnumerator.DBManager.DataTypes.TEXT, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO, CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE != null)
				{
					CSQLManager.MakeParm(ref oDs, "CHANGE_REQUEST_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE != null)
				{
					// The request's CHANGE_REQUEST_DATE is written to the CREATED_ON column.
					CSQLManager.MakeParm(ref oDs, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS != null)
				{
					CSQLManager.MakeParm(ref oDs, "CHANGE_REQUEST_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REMARKS != null)
				{
					CSQLManager.MakeParm(ref oDs, "CHANGE_REQUEST_REMARKS", CEnumerator.DBManager.DataTypes.TEXT, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REMARKS, CEnumerator.DBManager.DBOperators.EqualTo);
				}

				// The audit columns are always added, so the SET clause is never empty.
				CSQLManager.MakeParm(ref oDs, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				// LAST_EDITED_ON is taken at day accuracy, the same accuracy used for today's date
				// during validation.
				CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, (oTools.GetDate(CEnumerator.TimeAccuracy.Day)), CEnumerator.DBManager.DBOperators.EqualTo);

				// The SET clause is built with the client's time zone, and together with the
				// record ID it fills the UPDATE_CHANGE_REQUEST_HEADER template.
				sUpdateStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
				aParameters = new List<string>();
				aParameters.Add(sUpdateStatement);
				aParameters.Add(oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());
				aSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.CostSQLMessages.UPDATE_CHANGE_REQUEST_HEADER, aParameters));

				// The header statement runs in its own ExecuteSQL call before any detail helper is
				// called.
				if (oDBManager.ExecuteSQL(aSQLStatement) == CEnumerator.ReturnCode.FAILURE)
				{ return iResult; }

				#endregion Check the values in the child objects

				#region Log operation

				// The log message needs a reference number. The request's value is used when it is
				// non-empty; otherwise the stored value is read by CHANGE_REQUEST_ID.
				if (oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO != null && oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO.ToString().Length > 0)
				{
					sChangeRequestRefNo = oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO;
				}
				else
				{
					oDs = new DataSet();
					CSQLManager.MakeParm(ref oDs, "CHANGE_REQUEST_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					// If the stored reference number cannot be read, the method returns FAILURE
					// after the header statement has already been executed.
					if (oDBManager.GetFieldValue("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref sChangeRequestRefNo, oDs) == CEnumerator.ReturnCode.FAILURE)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.CostMessages.GET_CHANGE_REQUEST_REF_NO_EXCEPTION, null));
						return iResult;
					}
				}

				// The log entry is written before any detail rows are processed and uses the
				// UPDATE_CHANGE_REQUEST_RECORD operation with the record's ID.
				LogOperation(CEnumerator.Cost.Operations.UPDATE_CHANGE_REQUEST_RECORD, oUpdateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value, "Change Request " + sChangeRequestRefNo + " created");

				#endregion Log operation

				#region Update child objects

				// Detail rows are optional; a null or empty list ends the update after the header
				// and the log.
				if (oUpdateChangeRequest.changeRequestDetail != null && oUpdateChangeRequest.changeRequestDetail.Count > 0)
				{
					// A single wrapper is reused for every group, and the request's header is
					// assigned to it again before each helper call.
					oChangeRequest = new ChangeRequest();
					oChangeRequest.changeRequestHeader = new ChangeRequestHeader();
					oChangeRequest.changeRequestDetail = new List<ChangeRequestDetail>();

					#region Remove Items

					// Rows are grouped by OPERATION_ID and processed in this order: removals, then
					// updates, then creations. Rows with any other OPERATION_ID are ignored. Where
					// with ToList returns an empty list rather than null.
					oChangeRequestDetails = oUpdateChangeRequest.changeRequestDetail.Where(x => x.OPERATION_ID == (int)CEnumerator.Cost.Operations.REMOVE_CHANGE_REQUEST_ITEM).ToList();
					if (oChangeRequestDetails != null && oChangeRequestDetails.Count > 0)
					{
						oChangeRequest.changeRequestHeader = oUpdateChangeRequest.changeRequestHeader;
						oChangeRequest.changeRequestDetail = oChangeRequestDetails;

						// The first helper that fails stops the method, and the groups after it
						// are not processed.
						if (RemoveChangeRequestItem(oChangeRequest) == CEnumerator.ReturnCode.FAILURE) { return iResult; }
					}

					#endregion Remove Items

					#region Update Items

					oChangeRequestDetails = oUpdateChangeRequest.changeRequestDetail.Where(x => x.OPERATION_ID == (int)CEnumerator.Cost.Operations.UPDATE_CHANGE_REQUEST_ITEM).ToList();
					if (oChangeRequestDetails != null && oChangeRequestDetails.Count > 0)
					{
						oChangeRequest.changeRequestHeader = oUpdateChangeRequest.changeRequestHeader;
						oChangeRequest.changeRequestDetail = oChangeRequestDetails;

						if (UpdateChangeRequestItem(oChangeRequest) == CEnumerator.ReturnCode.FAILURE) { return iResult; }
					}

					#endregion Update Items

					#region Create Items

					oChangeRequestDetails = oUpdateChangeRequest.changeRequestDetail.Where(x => x.OPERATION_ID == (int)CEnumerator.Cost.Operations.CREATE_CHANGE_REQUEST_ITEM).ToList();
					if (oChangeRequestDetails != null && oChangeRequestDetails.Count > 0)
					{
						oChangeRequest.changeRequestHeader = oUpdateChangeRequest.changeRequestHeader;
						oChangeRequest.changeRequestDetail = oChangeRequestDetails;

						if (CreateChangeRequestItem(oChangeRequest) == CEnumerator.ReturnCode.FAILURE) { return iResult; }
					}

					#endregion Create Items
				}

				#endregion Update child objects

				// SUCCESS is reached only after the header update, the log entry and every detail
				// group that had rows have all succeeded.
				iResult = CEnumerator.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				aMessageParameters = new List<string>();
				aMessageParameters.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.SYSTEM_ERROR, aMessageParameters));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDBManager = null;
				oDs = null;
				aMessageParameters = null;
				oTools = null;
				aSQLStatement = null;
				aParameters = null;
				oChangeRequestDetails = null;
				oChangeRequest = null;
			}

			return iResult;
		}

		//-------------------------------------------------------------------------
		// Checks for the security on the change request.
		//-------------------------------------------------------------------------
		private CEnumerator.ReturnCode ValidateRemoveChangeRequest(ChangeRequest oRemoveChangeRequest)
		{
			// As in the update path, FAILURE is the default and is replaced only at the end of the
			// try block.
			CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.FAILURE;
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			List<string> aMessageParameters = null;
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);

				CDBManager oDBManager = new CDBManager(ref moBaton);

				#region Check whether the parent object is null

				// A null header or CHANGE_REQUEST_ID is not checked here; either one throws in the
				// security check and is reported as a system error.
				if (oRemoveChangeRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.NULL_OBJECT_EXCEPTION, null));
					return iResult;
				}

				#endregion Check whether the parent object is null

				#region Check whether the user has rights to remove a Change Request

				CSecurity oSecurity = new CSecurity(ref moBaton);
				// Permission to remove is checked with the Update right on the change request, not
				// a separate remove right.
				if (oSecurity.CheckSecurity(CEnumerator.Objects.CHANGE_REQUEST, oRemoveChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value, CEnumerator.Cost.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
				{
					return iResult;
				}

				#endregion Check whether the user has rights to remove a Change Request

				iResult = CEnumerator.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				aMessageParameters = new List<string>();
				aMessageParameters.Add(ex.Message);
				// The exception text is passed into the system error message, and the result stays
				// FAILURE.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.CoreMessages.SYSTEM_ERROR, aMessageParameters));
			}
			finally
			{
				// The exit diagnosis runs on every path and pairs with the Method trigger at the
				// start.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				aMessageParameters = null;
			}

			return iResult;
		}
	}
}
