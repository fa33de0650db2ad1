/*
 * Edits and removes cost change orders through a shared request context, moBaton, which supplies
 * the user, time zone, login and message list. UpdateChangeOrder validates the order, builds a SET
 * clause from only the header fields that are supplied plus edit stamps, and runs COST statement
 * 1010 for the order's CHANGE_ORDER_ID. After that it logs the edit by reference number and passes
 * detail rows to remove, update and add helpers in that order. RemoveChangeOrder first calls
 * ValidateRemoveChangeOrder, then runs two COST statements in one batch and logs the removal. Each
 * method adds any exception's message to moBaton.Messages and returns GeneralFailure unless it
 * reaches its own success assignment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data.SqlClient;
using Wrench_FileManager;
using PelvaNixLib = Wrench_DataContract.Cost;
using CEnumerator = Wrench_Shared.CEnumerator;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using System.Data.SqlTypes;


namespace PelvaNix
{	
	public partial class CCost
	{
		/// <summary>
		/// Returns DBSuccess once the header statement succeeds and no detail helper reports
		/// ValidationFailure. Other return codes from ValidateUpdateChangeOrder or from the detail
		/// helpers do not stop the flow.
		/// </summary>
		public CEnumerator.ReturnCode UpdateChangeOrder(Wrench_DataContract.Cost.ChangeOrder oChangeOrder)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
			CDBManager oDBMgr = null;
			List<String> lsMsgParams = null;
			List<string> lsSQLs = null;
			String mSQL = String.Empty;
			List<string> lsParms = null;
			DataSet mDS = null;
			CTools oTools = null;
			string sChangeOrderRefno = string.Empty;
			ChangeOrder oDetails = null;
			List<ChangeOrderDetail> lDetail = null;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter, String.Empty);
				oDBMgr = new CDBManager(ref moBaton);

				// Only ValidationFailure aborts here. Any other validation result lets the update
				// go ahead.
				if (ValidateUpdateChangeOrder(oChangeOrder) == CEnumerator.ReturnCode.ValidationFailure)
					return eReturnCode;


				mDS = new DataSet();
				lsSQLs = new List<string>();
				oTools = new CTools(ref moBaton);
				// Each optional header field becomes a parameter only when it is non-null or
				// non-empty. GetSetStatement therefore only sees fields the caller actually
				// supplied.
				if (!String.IsNullOrEmpty(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO))
				{
					CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_REF_NO", CEnumerator.DBManager.DataTypes.VARCHAR, oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO, CEnumerator.DBManager.DBOperators.Equals);
				}
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE != null)
				{ 
					CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, oChangeOrder.changeOrderHeader.CHANGE_ORDER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
				}

				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS != null)
				{
					CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS.ToString(), CEnumerator.DBManager.DBOperators.Equals);
				}
				 
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE != null)
				{
					// The change order date is written to the CREATED_ON column, not to a column
					// named after the property.
					CSQLManager.MakeParm(ref mDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oChangeOrder.changeOrderHeader.CHANGE_ORDER_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
				}

				if (!String.IsNullOrEmpty(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REMARKS))
				{
					CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, oChangeOrder.changeOrderHeader.CHANGE_ORDER_REMARKS, CEnumerator.DBManager.DBOperators.Equals);
				}
				// The last-edited user and time are always added, so the SET clause is never empty
				// even when no header field is supplied.
				CSQLManager.MakeParm(ref mDS, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref mDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.CurrentDateTime), CEnumerator.DBManager.DBOperators.Equals);

				// When status is 3 or 4, the current user and time are also stamped as approver or
				// rejecter.
				if (oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == 4 || oChangeOrder.changeOrderHeader.CHANGE_ORDER_STATUS == 3)
				{
					CSQLManager.MakeParm(ref mDS, "APPROVED_REJECTED_USER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref mDS, "APPROVED_REJECTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.CurrentDateTime), CEnumerator.DBManager.DBOperators.Equals);
				}

				// The client time zone from moBaton is passed along with every collected parameter
				// to build the SET text.
				mSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, mDS);

 

				lsParms = new List<string>();
				lsParms.Add(mSQL);
				// CHANGE_ORDER_ID is read with .Value, so a null id throws
				// InvalidOperationException. The catch block turns that into a GeneralFailure with
				// the exception message.
				lsParms.Add(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());

				lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST,1010,lsParms));

				if (lsSQLs.Count > 0)
				{
					if (oDBMgr.ExecuteSQL(lsSQLs) == CEnumerator.ReturnCode.DBSuccess)
					{

						// A supplied reference number is used for the log text as is. Otherwise it
						// is read back from COST_CHANGE_ORDER_HDR by id.
						if (!string.IsNullOrEmpty(oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO))
							sChangeOrderRefno = oChangeOrder.changeOrderHeader.CHANGE_ORDER_REF_NO;
						else
						{

							// A new DataSet is created so the header's SET parameters are not
							// mixed into this lookup filter.
							mDS = new DataSet();
							CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
							oDBMgr.GetFieldValue<string>("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ref sChangeOrderRefno, mDS);
						}

						LogOperation(CEnumerator.Cost.Operations.ChangeOrderEdit, Convert.ToInt32(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID), "Change Order has been '" + sChangeOrderRefno + "' edited.");

						// Detail rows are grouped by OPERATION_ID. Rows whose id is not remove,
						// update or add are ignored. The passes always run remove first, then
						// update, then add.
						if (oChangeOrder.changeOrderDetail !=null && oChangeOrder.changeOrderDetail.Count > 0)
						{
							// One oDetails object is reused for all three passes. Its header and
							// detail list are reassigned before each helper call, so each helper
							// sees only its own rows.
							oDetails = new ChangeOrder();
							oDetails.changeOrderHeader = new ChangeOrderHeader();
							oDetails.changeOrderDetail = new List<ChangeOrderDetail>();

							//remove
							lDetail = oChangeOrder.changeOrderDetail.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Cost.Operations.ChangeOrderRemoveItem).ToList();
							if (lDetail != null && lDetail.Count > 0)
							{
								oDetails.changeOrderHeader = oChangeOrder.changeOrderHeader;
								oDetails.changeOrderDetail = lDetail;
								// A ValidationFailure from any helper returns GeneralFailure right
								// away, and the later passes are skipped.
								if (RemoveChangeOrderItem(oDetails) == CEnumerator.ReturnCode.ValidationFailure)
									return eReturnCode;
							}


							//update
							lDetail = oChangeOrder.changeOrderDetail.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Cost.Operations.ChangeOrderUpdateItem).ToList();
							if (lDetail != null && lDetail.Count > 0)
							{
								oDetails.changeOrderHeader = oChangeOrder.changeOrderHeader;
								oDetails.changeOrderDetail = lDetail;
								if (UpdateChangeOrderItem(oDetails) == CEnumerator.ReturnCode.ValidationFailure)
									return eReturnCode;
							}

							//create
							lDetail = oChangeOrder.changeOrderDetail.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Cost.Operations.ChangeOrderAddItem).ToList();
							if (lDetail != null && lDetail.Count > 0)
							{
								oDetails.changeOrderHeader = oChangeOrder.changeOrderHeader;
								oDetails.changeOrderDetail = lDetail;
								if (CreateChangeOrderItem(oDetails) == CEnumerator.ReturnCode.ValidationFailure)
									return eReturnCode;
							}
							


						}



						// Reached only after the header statement reports DBSuccess. If ExecuteSQL
						// fails, the method falls through and returns GeneralFailure without
						// adding a message here.
						eReturnCode = CEnumerator.ReturnCode.DBSuccess;
					}
				}
			}
			catch (Exception oException)
			{
				// The exception text becomes the only parameter of the general exception message
				// for the COST module.
				lsMsgParams = new List<string>();
				lsMsgParams.Add(oException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (Int32)CEnumerator.GeneralMessages.Exception, lsMsgParams));
			}
			finally
			{
				// Finally also runs on the early returns above, so the exit diagnosis is recorded
				// on every path.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDBMgr = null;
				lsMsgParams = null;
				oTools = null;
				lsParms = null;
				lsSQLs = null;
				mDS = null;
				lDetail = null;
			}
			return eReturnCode;
		}

		/// <summary>
		/// Returns ValidationSuccess only when the order is non-null and the current login has
		/// ChangeOrderRemove access to it. A null order adds a FileRequired message under
		/// COSTCONTROL. Denied access returns GeneralFailure without adding a message here.
		/// </summary>
		public CEnumerator.ReturnCode ValidateRemoveChangeOrder(PelvaNixLib.ChangeOrder oChangeOrder)
		{
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;

			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			List<String> lsMsgParams = null;
			CDBManager oDBMgr = null;
			CTools oTools = null;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter, String.Empty);
				oDBMgr = new CDBManager(ref moBaton);
				oTools = new CTools(ref moBaton);




				if (oChangeOrder == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COSTCONTROL, (Int32)CEnumerator.FieldLenValidationMessages.FileRequired));
					return eReturnCode;
				}

				// The (int) cast on CHANGE_ORDER_ID throws if the id is null, as does a null
				// changeOrderHeader. Either exception is caught and reported as a COSTCONTROL
				// exception message.
				CSecurity oSecMgr = new CSecurity(ref moBaton);
				if (oSecMgr.CheckSecurity(CEnumerator.Objects.COST, (int)oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID, CEnumerator.Cost.Security.ChangeOrderRemove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Yes)
				{
					return eReturnCode;
				}


				eReturnCode = CEnumerator.ReturnCode.ValidationSuccess;
			}
			catch (Exception oException)
			{
				lsMsgParams = new List<string>();
				lsMsgParams.Add(oException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COSTCONTROL, (Int32)CEnumerator.GeneralMessages.Exception, lsMsgParams));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				lsMsgParams = null;
			}
			return eReturnCode;
		}
		/// <summary>
		/// Returns DBSuccess only when validation passes and the statement batch succeeds. The log
		/// entry is written only on that path.
		/// </summary>
		public CEnumerator.ReturnCode RemoveChangeOrder(PelvaNixLib.ChangeOrder oChangeOrder)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
			CDBManager oDBMgr = null;
			List<String> lsMsgParams = null;
			List<string> lsSQLs = null;
			List<string> lsParms = null;
			DataSet mDS = null;

			string sChangeOrderRefno = string.Empty;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter, String.Empty);
				oDBMgr = new CDBManager(ref moBaton);

				// Unlike UpdateChangeOrder, any result other than ValidationSuccess stops the
				// removal.
				if (ValidateRemoveChangeOrder(oChangeOrder) != CEnumerator.ReturnCode.ValidationSuccess)
					return eReturnCode;


				lsSQLs = new List<string>();
				lsParms = new List<string>();
				// The same single-parameter list feeds both statements. A null nullable id would
				// become an empty string here, but validation has already cast it.
				lsParms.Add(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.ToString());
				// Both statements go into one ExecuteSQL call, in the order 2016 then 2014.
				lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, 2016, lsParms));
				lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, 2014, lsParms));




				if (oDBMgr.ExecuteSQL(lsSQLs) == CEnumerator.ReturnCode.DBSuccess)
				{

					// The reference number is read only after the batch succeeds and is used just
					// for the log message text.
					mDS = new DataSet();
					CSQLManager.MakeParm(ref mDS, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
					oDBMgr.GetFieldValue<string>("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ref sChangeOrderRefno, mDS);

					LogOperation(CEnumerator.Cost.Operations.ChangeOrderRemove, Convert.ToInt32(oChangeOrder.changeOrderHeader.CHANGE_ORDER_ID), "Change Order has been '" + sChangeOrderRefno + "' removed");


					eReturnCode = CEnumerator.ReturnCode.DBSuccess;
				}

			}
			catch (Exception oException)
			{
				// The exception message is reported under the COST module, while
				// ValidateRemoveChangeOrder reports its exceptions under COSTCONTROL.
				lsMsgParams = new List<string>();
				lsMsgParams.Add(oException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (Int32)CEnumerator.GeneralMessages.Exception, lsMsgParams));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDBMgr = null;
				lsMsgParams = null;

				lsSQLs = null;
				lsParms = null;
				mDS = null;
			}
			return eReturnCode;
		}


    }
}
