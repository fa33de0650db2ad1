/*
 * Holds two change-order operations of the partial CCost class, both using the shared moBaton for
 * the user id, login name and message list. CreateChangeOrder runs ValidateCreateChangeOrder,
 * reserves an id with GetNextId, builds and executes the header statement, logs the operation and
 * then hands any detail lines to CreateChangeOrderItem. ValidateUpdateChangeOrder checks write
 * permission, loads the stored change order and, when a row is found, checks the reference number,
 * type, status, date and approval permission of the incoming header. Both methods report failures
 * through moBaton.Messages and return Fail, and catch exceptions into a message rather than
 * rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using Wrench_DataContract;
using Wrench_DataContract.Cost;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using System.Reflection;

namespace PelvaNix
{
	public partial class CCost
	{
		/// <summary>
		/// Creating change order
		/// </summary>
		/// <param name="oChangeOrder"></param>
		/// <returns></returns>
		public CEnumerator.ReturnCode CreateChangeOrder(ChangeOrder oChangeOrder)
		{
			// Start is logged here and End in the finally block, so the pair is recorded on every
			// exit, early returns included.
			CDiagnostics oDiags = new CDiagnostics(ref moBaton);
			// Stays Fail unless the header statement executes successfully, so any exit before
			// that reports Fail.
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Fail;
			CDBManager oDBM = null;
			DataSet oParms = null;
			CTools oTools = null;
			List<string> ooPMsg = null;
			List<string> oSQLChangeOrderItem = new List<string>();

			int iChangeOrderId = -1;

			try
			{
				oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				oTools = new CTools(ref moBaton);
				oDBM = new CDBManager(ref moBaton);

				// A failed validation returns before an id is reserved or any SQL runs; the
				// finally block still logs End.
				CEnumerator.ReturnCode eResult = ValidateCreateChangeOrder(oChangeOrder);
				if (eResult == CEnumerator.ReturnCode.Fail)
				{
					return eReturnCode;
				}

				// The id is taken before the insert, so if ExecuteSQL fails the reserved id is not
				// written back to the caller's header.
				iChangeOrderId = GetNextId(CEnumerator.Cost.Identifiers.CHANGE_ORDER_ID);

				// oParms starts as null and is passed by ref, so the parameter set is built up
				// across these MakeParm calls and read once by GetSQL below.
				CSQLManager.MakeParm(ref oParms, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iChangeOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref oParms, "CHANGE_ORDER_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO, CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref oParms, "CHANGE_ORDER_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref oParms, "CHANGE_ORDER_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				// Null or empty remarks add no remarks parameter at all.
				if (!string.IsNullOrEmpty(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REMARKS))
				{
					CSQLManager.MakeParm(ref oParms, "CHANGE_ORDER_REMARKS", CEnumerator.DBManager.DataTypes.STRING, oChangeOrder.changeOrderHeader.CHANGE_ORDER_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
				}

				// A date supplied by the caller becomes CREATED_ON; otherwise the current time at
				// second accuracy is used.
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE != null)
				{
					CSQLManager.MakeParm(ref oParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}
				else
				{
					CSQLManager.MakeParm(ref oParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
				}

				// On creation the current user is recorded both as creator and as last editor.
				CSQLManager.MakeParm(ref oParms, "CREATED_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref oParms, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);

				// ORDER_ID is read through .Value, so a null order id throws here and ends in the
				// catch block with Fail.
				CSQLManager.MakeParm(ref oParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oChangeOrder.changeOrderHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				// Approver fields are filled only when the order is created already Approved or
				// Rejected; any other status leaves them out.
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (int)CEnumerator.Cost.ChangeOrderStatus.Approved || oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (int)CEnumerator.Cost.ChangeOrderStatus.Rejected)
				{
					CSQLManager.MakeParm(ref oParms, "APPROVED_REJECTED_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oParms, "APPROVED_REJECTED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
				}

				if (oChangeOrder.changeOrderHeader.CATEGORY_ID.HasValue)
				{
					CSQLManager.MakeParm(ref oParms, "CATEGORY_ID", CEnumerator.DBManager.DataTypes.NUMBER, oChangeOrder.changeOrderHeader.CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}

				// One statement for the COST_CHANGE_ORDER_HDR table is built from the parameter
				// set and is the only entry in the list executed next.
				oSQLChangeOrderItem.Add(CSQLManager.GetSQL("COST_CHANGE_ORDER_HDR", oParms));

				if (oDBM.ExecuteSQL(oSQLChangeOrderItem) == CEnumerator.ReturnCode.Success)
				{
					// The new id is written back to the caller's object only after success, before
					// CreateChangeOrderItem runs.
					oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID = iChangeOrderId;
					LogOperation(CEnumerator.Cost.Operations.CREATE_CHANGE_ORDER, iChangeOrderId, "Change Order has been '" + oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO + "' created.");
					eReturnCode = CEnumerator.ReturnCode.Success;
				}

				// Detail lines are processed only after the header succeeded; a null or empty
				// detail list leaves the result as Success with just the header.
				if(eReturnCode == CEnumerator.ReturnCode.Success && oChangeOrder.changeOrderDetail != null && oChangeOrder.changeOrderDetail.Count > 0)
				{
					// The header was already executed in its own ExecuteSQL call, and this method
					// issues no statement to remove it when item creation returns Fail.
					if (CreateChangeOrderItem(oChangeOrder) == CEnumerator.ReturnCode.Fail)
					{
						eReturnCode = CEnumerator.ReturnCode.Fail;
						return eReturnCode;
					}
				}

			}
			catch (Exception ex)
			{
				// The exception text becomes the parameter of COST message 1, tagged as a DBError;
				// the return code keeps whatever value it had when the exception was thrown.
				ooPMsg = new List<string>();
				ooPMsg.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 1, ooPMsg, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
			}
			finally
			{
				oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

				oDiags = null;
				oDBM = null;
				ooPMsg = null;
				oTools = null;
				oSQLChangeOrderItem = null;
				oParms = null;
			}

			return eReturnCode;
		}

		/// <summary>
		/// Returns Success only after every check passes; when query 33 finds no stored row, all
		/// field checks are skipped and Success is still returned. It can also change the caller's
		/// header, as the status handling below shows.
		/// </summary>
		public CEnumerator.ReturnCode ValidateUpdateChangeOrder(ChangeOrder oChangeOrder)
		{
			CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.Fail;
			CDiagnostics oDiags = new CDiagnostics(ref moBaton);
			CDBManager oDBM = null;
			DataSet oDS_Count = null;
			CSecurity oSecu = null;
			List<string> ooPMsg = null;
			List<string> oSQLChangeOrderItem = null;
			string msSQL = string.Empty;
			CTools oTools = null;
			DataSet oDS = null;

			// Filled from the stored row; stays -1 if the value does not parse as an int.
			int iOldChangeOrderStatus = -1;
			int iCount = -1;
			int iOrderId = -1;
			DateTime dCurrentDate = DateTime.MinValue;

			try
			{
				oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);			

				oDBM = new CDBManager(ref moBaton);
				oTools = new CTools(ref moBaton);
				
				// The null check comes after diagnostics start, so a null argument still gets the
				// End entry from the finally block.
				if (oChangeOrder == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
					return returnValue;
				}

				oSecu = new CSecurity(ref moBaton);

				// Requires CHANGE_ORDER_ID to have a value; without WRITE access on the
				// change-order object the method returns Fail without adding a message of its own.
				if (oSecu.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.CHNG_ORD, oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value, CEnumerator.Cost.Security.WRITE,
						moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
				{
					return returnValue;
				}

				oSQLChangeOrderItem = new List<string>();
				// The list holds positional arguments for the numbered query; query 33 takes the
				// change order id, and its first row supplies CHANGE_ORDER_STATUS and ORDER_ID for
				// the status check below.
				oSQLChangeOrderItem.Add(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.ToString());
				
				oDS = new DataSet();
				oDS = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COST, 33, oSQLChangeOrderItem), false);

				if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
				{
					// The reference number is checked only when one is supplied: query 51 gets the
					// reference number and the order's own id, an empty result gives message 79,
					// and a COUNT above zero gives message 60.
					if (!string.IsNullOrEmpty(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO))
					{
						oSQLChangeOrderItem = new List<string>();
						oSQLChangeOrderItem.Add(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO);
						oSQLChangeOrderItem.Add(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());

						msSQL = CSQLManager.GetSQL(CEnumerator.Modules.COST, 51, oSQLChangeOrderItem);
						oDS_Count = new DataSet();
						oDS_Count = oDBM.GetData(msSQL, false);
						if (oDS_Count == null || oDS_Count.Tables.Count < 1 || oDS_Count.Tables[0].Rows.Count < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 79, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
						// A COUNT that does not parse leaves iCount at 0, which passes the check.
						int.TryParse(oDS_Count.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);

						if (iCount > 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 60, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
					}

					// A null type is left alone; a supplied type must be Return or Issue,
					// otherwise message 61.
					if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != null)
					{
						if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != (int)CEnumerator.Cost.ChangeOrderType.Return && oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != (int)CEnumerator.Cost.ChangeOrderType.Issue)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 61, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
					}

					if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS != null)
					{
						// Enum.IsDefined checks the raw int against the enum's defined values, so
						// a number outside ChangeOrderStatus gives message 62.
						if (!Enum.IsDefined(typeof(CEnumerator.Cost.ChangeOrderStatus), oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS.Value))
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 62, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
					}

					if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE != null)
					{
						// DateTime.MinValue is rejected with message 89; a date later than the
						// current time is rejected with message 63. For example, with a current
						// time of 10:00:00 and an order date of 10:00:01, Compare returns a
						// negative value and the update fails.
						if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE.Value == DateTime.MinValue)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 89, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
						DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Second), out dCurrentDate);

						if (DateTime.Compare(dCurrentDate, Convert.ToDateTime(oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE.Value)) < 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 63, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
							return returnValue;
						}
					}

					if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS != null)
					{
						// An extra APPROVE check on FORCE_ACCT_GENERATION for the stored ORDER_ID
						// applies only when the new status is Approved or Rejected and the stored
						// status is neither; a stored Approved or Rejected status skips the check.
						if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (int)CEnumerator.Cost.ChangeOrderStatus.Approved || oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == (int)CEnumerator.Cost.ChangeOrderStatus.Rejected)
						{
							int.TryParse(oDS.Tables[0].Rows[0]["CHANGE_ORDER_STATUS"].ToString(), out iOldChangeOrderStatus);
							int.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
							if (iOldChangeOrderStatus != (int)CEnumerator.Cost.ChangeOrderStatus.Approved && iOldChangeOrderStatus != (int)CEnumerator.Cost.ChangeOrderStatus.Rejected)
							{
								if (iOldChangeOrderStatus != oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS.Value)
								{
									if (oSecu.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.FORCE_ACCT_GENERATION, iOrderId, CEnumerator.Cost.Security.APPROVE,
									moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
									{
										return returnValue;
									}
								}
								else
								{
									oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS = null;
								}
							}

						}
					}
				}

				// Reached when every check passed, or when no stored row was found.
				returnValue = CEnumerator.ReturnCode.Success;

			}
			catch (Exception ex)
			{
				ooPMsg = new List<string>();
				ooPMsg.Add(ex.Message);
				// Exceptions here are reported with COMMON message 1, while CreateChangeOrder uses
				// COST message 1.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, ooPMsg, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.DBError, null, CEnumerator.ReturnCode.Fail, null);
			}
			finally
			{
				oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

				oDiags = null;
				oDBM = null;
				oSecu = null;
				ooPMsg = null;
				oTools = null;
				oSQLChangeOrderItem = null;
				oDS = null;
				oDS_Count = null;
			}

			return returnValue;
		}
	}
}
