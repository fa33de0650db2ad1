/*
 * Checks and carries out change-request and change-order operations against the shared baton. Each
 * method writes a START and FINISH diagnostics trace and reports problems by adding messages to
 * moBaton.Messages. Each returns GNRL_ERROR unless every step passes, and then returns SUCCESSFUL.
 * RemoveChangeRequestItem builds one SQL statement per detail row, runs them as a batch, then logs
 * the removal under the request's reference number. ValidateCreateChangeOrder runs a fixed chain
 * of checks and stops at the first one that fails. When no order id is supplied, it finds the
 * order from the first detail. In both methods an exception is caught and reported as general
 * message 1 with the exception text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CCost
	{
		#region Functions

		/// <summary>
		/// Removes the listed detail rows of one change request. The header is dereferenced without
		/// a null check, so a missing header throws and ends in the catch block. An empty detail
		/// list runs no SQL, writes no log entry and still returns SUCCESSFUL.
		/// </summary>
		public CEnumerator.ReturnCode RemoveChangeRequestItem(ChangeRequest oRemoveCRItem)
		{
			CEnumerator.ReturnCode enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GNRL_ERROR;
			CDiagnostics loDiagnostics;

			loDiagnostics = new CDiagnostics(ref moBaton);

			CDBManager loDBM = null;

			List<string> loErrMsgs = null;
			List<string> loToExec = null;
			List<string> loParms = null;

			string lsSqlQuery = string.Empty;
			DataSet loDataSet = null;

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

				loDBM = new CDBManager(ref moBaton);
				// A null request or detail list is reported with general message 2 before any SQL
				// is built.
				if (oRemoveCRItem == null || oRemoveCRItem.changeRequestDetail == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchGeneral, 2
						, null, 1), "");
					return enReturnCode;
				}
				
				loToExec = new List<string>();

				if (oRemoveCRItem.changeRequestDetail.Count > 0)
				{
					// Each detail yields one statement from template 2011 with the header id first
					// and the detail id second. For example, three details give three statements
					// that share the same header id.
					for(int i = 0; i < oRemoveCRItem.changeRequestDetail.Count; i++)
					{
						loParms = new List<string>();
						loParms.Add(oRemoveCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());
						loParms.Add(oRemoveCRItem.changeRequestDetail[i].CHANGE_REQUEST_DTL_ID.Value.ToString());

						loToExec.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchCost, 2011, loParms));
					}

					// All statements go to the database in one ExecuteSQL call. Only an explicit
					// FAILURE stops here, and this path adds no message.
					if(loDBM.ExecuteSQL(loToExec) == CEnumerator.ReturnCode.FAILURE)
					{
						return enReturnCode;
					}

					loDataSet = new DataSet();
					CSQLManager.MakeParm(ref loDataSet, "CHANGE_REQUEST_ID", CEnumerator.DBManager.DataTypes.INTEGER
						, oRemoveCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

					// The reference number is read after the statements have run and is used only
					// for the log text; lsSqlQuery holds that value. If the lookup fails, message
					// 73 is reported and GNRL_ERROR returned, although the statements have already
					// executed.
					if(loDBM.GetFieldValue<string>("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref lsSqlQuery, loDataSet) == CEnumerator.ReturnCode.FAILURE)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 73, null, 1), "");
						return enReturnCode;
					}
					LogOperation(CEnumerator.Cost.Operations.RemoveChangeRequestDetail, oRemoveCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value
						, "Change request item removed for change request " + lsSqlQuery);
				}
				enReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
			}
			catch (Exception ex)
			{
				loErrMsgs = new List<string>();
				loErrMsgs.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchGeneral, 1, loErrMsgs), "");
			}
			finally
			{
				// Runs on every exit, including the early returns inside try, so each START trace
				// gets a matching FINISH.
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);

				loDiagnostics = null;
				loDBM = null;
				loDataSet = null;
				loErrMsgs = null;
				loToExec = null;
				loParms = null;
			}

			return enReturnCode;
		}

		/// <summary>
		/// Checks in this order: input present, reference number unused, type 63 or 64, status a
		/// defined ChangeOrderStatus, date not after today, order found, and submit right held.
		/// REJECTED and DRAFT orders also need the reject right. It may write the resolved order id
		/// into the caller's header, even if a later check fails.
		/// </summary>
		public CEnumerator.ReturnCode ValidateCreateChangeOrder(ChangeOrder oChangeOrder)
		{
			CEnumerator.ReturnCode enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GNRL_ERROR;
			CDiagnostics loDiagnostics;

			loDiagnostics = new CDiagnostics(ref moBaton);

			CDBManager loDBM = null;
			CSecurity loSecurity = null;

			List<string> loErrMsgs = null;
			List<string> loParms = null;

			string lsSqlQuery = string.Empty;
			DataSet loDataSet = null;
			DataSet loOrderDataSet = null;
			DataSet loOrderProgramDataSet = null;

			CTools loTools = null;
			DateTime ldOderScheduleDate = System.DateTime.Now;
			DateTime ldOrderDate = System.DateTime.Now;
			DateTime ldChangeOrderDate = System.DateTime.Now;
			int liOrderID = -1;

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

				loDBM = new CDBManager(ref moBaton);
				loTools = new CTools(ref moBaton);

				if (oChangeOrder == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 2
						, null, 1), "");
					return enReturnCode;
				}

				// check if change order number is available or not
				loDataSet = new DataSet();
				// Any existing header row with the same reference number makes this a duplicate,
				// reported as message 60.
				CSQLManager.MakeParm(ref loDataSet, "CHANGE_ORDER_REF_NO", CEnumerator.DBManager.DataTypes.STRING
					, oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO, CEnumerator.DBManager.DBOperators.EQUAL);

				if(loDBM.GetRowCount("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", loDataSet) > 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 60), "");
					return enReturnCode;
				}

				// checking if change order type is valid or not
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != 63
					&& oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != 64)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 61), "");
					return enReturnCode;
				}

				// checking if change order status is valid or not
				if (!Enum.IsDefined(typeof(CEnumerator.Cost.ChangeOrderStatus), oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 62), "");
					return enReturnCode;
				}

				// If the date string does not parse, TryParse leaves DateTime.MinValue. That is
				// earlier than any change order date, so the check below then rejects with message
				// 63.
				_ = DateTime.TryParse(loTools.GetDate(CEnumerator.TimeAccuracy.DAY), out ldOderScheduleDate);

				// Only the date part is compared: a change order dated today passes, one dated
				// tomorrow fails.
				if (ldOderScheduleDate < oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE.Value.Date)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 63), "");
					return enReturnCode;
				}
				// checking order id #step - 1
				if (oChangeOrder.changeOrderHeader.ORDER_ID != null && oChangeOrder.changeOrderHeader.ORDER_ID > 0)
				{
					// checking if order id is valid or not #step - 2
					loDataSet = new DataSet();
					// A positive ORDER_ID from the caller takes priority over the details and must
					// match a row in ORDER_MASTER.
					CSQLManager.MakeParm(ref loDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER
						, oChangeOrder.changeOrderHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

					if (loDBM.GetRowCount("ORDER_MASTER", "ORDER_ID", loDataSet) < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 80), "");
						return enReturnCode;
					}
					// checking user has rights to create change order #step - 3
					loSecurity = new CSecurity(ref moBaton);
					// A denied security check returns GNRL_ERROR without adding a message in this
					// method.
					if (loSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.ChangeOrder
						, (Int32)oChangeOrder.changeOrderHeader.ORDER_ID, CEnumerator.Cost.Security.ChangeOrderSubmit
						, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
					{
						return enReturnCode;
					}
				}
				else if (oChangeOrder.changeOrderDetail != null && oChangeOrder.changeOrderDetail.Count > 0
					&& oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE == 63)
				{
					// checking if order id is valid or not #step - 2 
					loParms = new List<string>();
					// Only the first detail's OBJECT_ID is used. Template 27 must return a row
					// with an ORDER_ID column; no rows gives message 54.
					loParms.Add(oChangeOrder.changeOrderDetail[0].OBJECT_ID.Value.ToString());

					lsSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.WrenchCost, 27, loParms);

					loOrderProgramDataSet = loDBM.GetData(lsSqlQuery);
					if (loOrderProgramDataSet == null || loOrderProgramDataSet.Tables.Count < 1 || loOrderProgramDataSet.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 54), "");
						return enReturnCode;
					}

					// A non-numeric or empty ORDER_ID leaves liOrderID at 0, which fails the check
					// below with message 80.
					Int32.TryParse(loOrderProgramDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderID);
					if (liOrderID < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 80), "");
						return enReturnCode;
					}
					// The found id replaces the header's ORDER_ID, so the security checks and the
					// caller use it.
					oChangeOrder.changeOrderHeader.ORDER_ID = liOrderID;
					// checking user has rights to create change order #step - 3
					loSecurity = new CSecurity(ref moBaton);
					if (loSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.ChangeOrder
						, (Int32)oChangeOrder.changeOrderHeader.ORDER_ID, CEnumerator.Cost.Security.ChangeOrderSubmit
						, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
					{
						return enReturnCode;
					}
				}
				else if (oChangeOrder.changeOrderDetail != null && oChangeOrder.changeOrderDetail.Count > 0
					&& oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE == 64)
				{
					loParms = new List<string>();
					loParms.Add(oChangeOrder.changeOrderDetail[0].OBJECT_ID.Value.ToString());

					// Same lookup as the type 63 branch but with template 28, reporting message 55
					// when nothing is found.
					lsSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.WrenchCost, 28, loParms);

					loOrderDataSet = new DataSet();
					loOrderDataSet = loDBM.GetData(lsSqlQuery);
					if (loOrderDataSet == null || loOrderDataSet.Tables.Count < 1 || loOrderDataSet.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 55), "");
						return enReturnCode;
					}

					Int32.TryParse(loOrderDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderID);
					if (liOrderID < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 80), "");
						return enReturnCode;
					}
					oChangeOrder.changeOrderHeader.ORDER_ID = liOrderID;
					loSecurity = new CSecurity(ref moBaton);
					if (loSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.ChangeOrder
						, (Int32)oChangeOrder.changeOrderHeader.ORDER_ID, CEnumerator.Cost.Security.ChangeOrderSubmit
						, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
					{
						return enReturnCode;
					}
				}
				else
				{
					// Reached when no positive ORDER_ID was given and there are no details to find
					// one from.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchCost, 80), "");
					return enReturnCode;
				}

				// loSecurity is set here, because each branch that reaches this point created it.
				// This second check runs against the same ORDER_ID as the submit check.
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (Int32)CEnumerator.Cost.ChangeOrderStatus.REJECTED
					|| oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (Int32)CEnumerator.Cost.ChangeOrderStatus.DRAFT)
				{
					if(loSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.ChangeOrder
						, (Int32)oChangeOrder.changeOrderHeader.ORDER_ID, CEnumerator.Cost.Security.ChangeOrderReject
						, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
					{
						return enReturnCode;
					}
				}

				enReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
			}
			catch (Exception ex)
			{
				loErrMsgs = new List<string>();
				loErrMsgs.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchGeneral, 1, loErrMsgs), "");
			}
			finally
			{
				// As in RemoveChangeRequestItem, the FINISH trace is written on every exit,
				// including each early return above.
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);

				loDiagnostics = null;
				loDBM = null;
				loSecurity = null;
				loDataSet = null;
				loErrMsgs = null;
				loTools = null;
				loParms = null;
				loOrderProgramDataSet = null;
				loOrderDataSet = null;
			}

			return enReturnCode;
		}

		#endregion

	}
}
