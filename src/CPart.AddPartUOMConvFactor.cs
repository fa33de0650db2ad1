/*
 * Deletes a part's orders and adds, updates or deletes its unit-of-measure conversion factors,
 * each through a pair of private methods: one that validates and one that writes. Each writer
 * picks the items in one of oPart's child lists by OPERATION_ID and calls its validator, which
 * re-filters the same items. It then builds one SQL statement per item, runs them all in a single
 * ExecuteSQL call and records the change through LogOperation. Validators add a business-rule
 * message to moBaton.Messages for each failing check and return Success only when no check failed.
 * moBaton is the shared state passed by ref to every helper, and each method records Entry and
 * Exit diagnosis around its work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using Wrench_DataContract.Part;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CPart
	{

		#region "Part Orders"



		/// <summary>
		/// Deletes every order on oPart whose OPERATION_ID is Delete, after
		/// ValidateDeletePartOrders confirms each one exists. It returns Success only when
		/// validation passes and the batch executes; otherwise it returns BusinessRuleException
		/// with messages already queued on moBaton.
		/// </summary>
		private CEnumerator.ReturnCode DeletePartOrders(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);
			ProcessDetail oProcDetail = new ProcessDetail();
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			DataSet ds = new DataSet();
			List<string> parmlist = new List<string>();
			List<string> lstSQL = new List<string>();
			List<PartOrders> parlst = null;
			List<string> lst = null;
			string tempstr = string.Empty;
			int partid = -1;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// parlst holds only the orders marked Delete; orders carrying any other operation
				// are ignored here.
				parlst = oPart.PartOrders.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.Delete).ToList<PartOrders>();
				

				if (parlst == null)
				{

					// if it is null
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																(int)CEnumerator.MsgBizRules.PART_ORDERS_INVALID), "", -1, -1, "");

				}
				else
				{
					// The validator re-reads the same Delete-marked orders from oPart. When it
					// fails, its messages are already queued, so nothing more is added here and rc
					// stays BusinessRuleException.
					if (ValidateDeletePartOrders(oPart) == CEnumerator.ReturnCode.Success)
					{
						 // PART_ID is nullable, and Value throws when it is empty; the catch below
						 // turns that into a plain Exception.
						 partid = oPart.PartInfo.PART_ID.Value;

						// for every seleted item ... build the sql for deleting the item
						for (int i = 0; i < parlst.Count; i++)
						{
							// A new list per order keeps the parameters positional: part id,
							// internal revision, order id. For part 12, revision 3 and order 40,
							// the template gets ["12", "3", "40"].
							parmlist = new List<string>();

							parmlist.Add(partid.ToString());
							parmlist.Add(oPart.PartInfo.INT_REV_NO.ToString());
							parmlist.Add(parlst[i].ORDER_ID.ToString());

							lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BUSINESSRULES, (int)CEnumerator.Part.SQLs.DeletePartOrder, parmlist));


						} // end for

						// now execute the statement
						if (oDB.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Success)
						{
							// All statements go to the database in one ExecuteSQL call. On
							// failure, a component error message is queued and
							// BusinessRuleException is returned without logging, though the
							// finally block still runs.
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMPONENTS,
																	   (int)CEnumerator.MsgComponent.ERROR_IN_DELETE), "", -1, -1, "");
							
							return rc;
						}

						//log the delete operation
						LogOperation(CEnumerator.Part.LogOperations.DeleteOrder, partid, 0, "Part Order removed");

						// if there was no errors during the delete for loop , then the status is a success
						rc = CEnumerator.ReturnCode.Success; // all good
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message text is carried on; the original exception type and stack trace
				// are not passed to the caller.
				throw new Exception(ex.Message);
			}
			finally
			{
				// Runs on every exit path, including the early return after a failed execute, so
				// Exit diagnosis is always paired with Entry.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				parlst = null;
				tempstr = string.Empty;
				oDB = null;
			}
			return rc;

		}
		/// <summary>
		/// Checks that every Delete-marked order on oPart has a PART_ORDER row for this part. It
		/// counts rows that match both PART_ID and ORDER_ID, and returns Success only if every
		/// count is non-zero.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDeletePartOrders(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);
			ProcessDetail oProcDetail = new ProcessDetail();
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			DataSet ds = new DataSet();
			List<string> parmlist = new List<string>();
			List<PartOrders> lst = null;
			string tempstr = string.Empty;
			bool isvalid = true;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				int partid = oPart.PartInfo.PART_ID.Value;

				lst = oPart.PartOrders.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.Delete).ToList();

				if (lst == null || lst.Count < 0)
				{

					// if it is null //PART_ORDERS_INVALID
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																(int)CEnumerator.MsgBizRules.PART_ORDERS_INVALID), "", -1, -1, "");


				}


				// check that each order exists for the part
				for (int i = 0; i < lst.Count; i++)
				{
					// A fresh DataSet per order holds just this order's PART_ID and ORDER_ID
					// equality conditions for the row count.
					ds = new DataSet();
					CSQLManager.MakeParm(ref ds, "PART_ID", CEnumerator.DBManager.DataTypes.TypeInt32,
											oPart.PartInfo.PART_ID.Value.ToString(),
											CEnumerator.DBManager.DBOperators.EqualTo);

					CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.TypeInt32,
										lst[i].ORDER_ID.ToString(),
										CEnumerator.DBManager.DBOperators.EqualTo);


					// A count of zero means the order is not on this part. The loop keeps going,
					// so each missing order adds its own ORDER_ID_NOT_FOUND message. For example,
					// if orders 40 and 41 are sent and 41 is absent, one message is queued and the
					// method returns BusinessRuleException.
					if (oDB.GetRowCount("PART_ORDER", "ORDER_ID", ds) == 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																	(int)CEnumerator.MsgBizRules.ORDER_ID_NOT_FOUND),
																	 "", -1, -1, "");
						isvalid = false;
					}

				}

				// isvalid starts true and only the not-found branch clears it, so an empty Delete
				// list yields Success.
				if (isvalid)
				{
					rc = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				tempstr = string.Empty;
				oDB = null;
				ds = null;
			}
			return rc;
		}


		#endregion "Part Orders"


		#region "Part UOM CON Factor"

		/// <summary>
		/// Writes every conversion factor on oPart marked InsertOrUpdate, once
		/// ValidateAddPartUOMConvFactor accepts all of them. Each item becomes one statement built
		/// from the PART_UOM_CONV_FACTOR table name and a parameter DataSet of five columns.
		/// </summary>
		private CEnumerator.ReturnCode AddPartUOMConvFactor(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);
			ProcessDetail oProcDetail = new ProcessDetail();
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			DataSet ds = new DataSet();
			DataSet dsParams = new DataSet();
			List<string> parmlist = new List<string>();
			List<string> lstSQL = new List<string>();
			List<PartUOMConvFactor> lst = null;
			string tempstr = string.Empty;
			int partid = -1;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (ValidateAddPartUOMConvFactor(oPart) == CEnumerator.ReturnCode.Success)
				{
					partid = oPart.PartInfo.PART_ID.Value;

					lst = oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.InsertOrUpdate).ToList();

					for (int i = 0; i < lst.Count; i++)
					{
						// dsParams is reset to null and passed by ref, so each item's parameter
						// set starts empty rather than from the previous item's values.
						dsParams = null;
						// Values are passed as strings, and the DataTypes argument sets how each
						// column is typed. Note that the CONV_TYPE property feeds the CON_TYPE
						// column.
						CSQLManager.MakeParm(ref dsParams, "PART_ID", CEnumerator.DBManager.DataTypes.TypeString,
												partid.ToString(),
												CEnumerator.DBManager.DBOperators.EqualTo);

						CSQLManager.MakeParm(ref dsParams, "CON_ID", CEnumerator.DBManager.DataTypes.TypeString,
											lst[i].CON_ID.ToString(),
											CEnumerator.DBManager.DBOperators.EqualTo);

						CSQLManager.MakeParm(ref dsParams, "CON_TYPE", CEnumerator.DBManager.DataTypes.TypeString,
											 lst[i].CONV_TYPE.ToString(),
											 CEnumerator.DBManager.DBOperators.EqualTo);

						CSQLManager.MakeParm(ref dsParams, "CON_UOM_ID", CEnumerator.DBManager.DataTypes.TypeString,
											lst[i].CON_UOM_ID.ToString(),
											CEnumerator.DBManager.DBOperators.EqualTo);

						// CON_FACT goes in as Int32; the validator has already rejected factors of
						// zero or below.
						CSQLManager.MakeParm(ref dsParams, "CON_FACT", CEnumerator.DBManager.DataTypes.TypeInt32,
									lst[i].CON_FACT.ToString(),
									CEnumerator.DBManager.DBOperators.EqualTo);

						// This GetSQL overload takes a table name and a parameter DataSet, unlike
						// the template-number overload used by the delete methods.
						lstSQL.Add(CSQLManager.GetSQL("PART_UOM_CONV_FACTOR", dsParams));

					} // end for 

					// now execute the statement
					if (oDB.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Success)
					{
						// On a failed batch, this queues the message and returns
						// BusinessRuleException before logging.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMPONENTS,
																	(int)CEnumerator.MsgComponent.ERROR_IN_DELETE), "", -1, -1, "");
						return rc;
					}

					//log the operation
					LogOperation(CEnumerator.Part.LogOperations.DeleteOrder, partid, 0, "Part UOM Convertion updated.");
					// Reached only after validation and execution both succeed.
					rc = CEnumerator.ReturnCode.Success;
				}

			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				tempstr = string.Empty;
				oDB = null;
			}
			return rc;
		}
		/// <summary>
		/// Validates every InsertOrUpdate item on oPart. Each item must match a row from the
		/// COOF_CONVUOMID_PARTID query and must have a CON_FACT above zero. Exceptions are not
		/// rethrown; they become a SYSTEM_EXCEPTION message and the method returns
		/// BusinessRuleException.
		/// </summary>
		private CEnumerator.ReturnCode ValidateAddPartUOMConvFactor(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);

			DataSet ds = null;
			List<string> parmlist = null;
			List<PartUOMConvFactor> lst = null;
			string tempstr = string.Empty;
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			bool isvalid = true;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				lst = oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.InsertOrUpdate).ToList();

				if (oPart == null || lst.Count < 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
															  (int)CEnumerator.MsgBizRules.PART_ORDERS_INVALID),
															 "", -1, -1, "");
				}
				else
				{
					for (int i = 0; i < lst.Count; i++)
					{
						parmlist = new List<string>();

						parmlist.Add(lst[i].CON_ID.ToString());
						parmlist.Add(lst[i].CON_UOM_ID.ToString());
						// The third template parameter is the part's SHAPE_ID. The lookup is keyed
						// by conversion id, conversion unit and shape.
						parmlist.Add(oPart.PartInfo.SHAPE_ID.ToString());

						tempstr = CSQLManager.GetSQL(CEnumerator.Modules.BUSINESSRULES, (int)CEnumerator.BRbizrules.COOF_CONVUOMID_PARTID, parmlist);

						ds = oDB.GetData(tempstr, false);

						// check if ds is not nothing
						if (ds == null || (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count <= 0))
						{
							// The item fails when GetData returns null or when its first table has
							// no rows. A result with no tables at all does not fail this check.
							isvalid = false;
							parmlist = new List<string>();
							parmlist.Add("Conversion Factor");

							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																	  (int)CEnumerator.MsgBizRules.INVALID_CON_ID),
																	 "", -1, -1, "");
						}

						// check if the con factor <= 0
						if (lst[i].CON_FACT <= 0)
						{
							// A factor of zero or below fails. Both checks run for every item, so
							// an item with no lookup row and CON_FACT 0 queues two INVALID_CON_ID
							// messages.
							isvalid = false;
							parmlist = new List<string>();
							parmlist.Add("Conversion Factor");

							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																	  (int)CEnumerator.MsgBizRules.INVALID_CON_ID),
																	 "", -1, -1, "");

						}
					}
				}

				if (isvalid)
				{
					rc = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				// ex.ToString() carries the full exception text into the SYSTEM_EXCEPTION message.
				// rc is still BusinessRuleException at this point, so the caller writes nothing.
				parmlist = new List<string>();
				parmlist.Add(ex.ToString());

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
									 (int)CEnumerator.MsgBizRules.SYSTEM_EXCEPTION, parmlist),
									 "", -1, -1, "");
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				parmlist = null;
				tempstr = string.Empty;
				oDB = null;
			}

			return rc;
		}
		/// <summary>
		/// Deletes every conversion factor on oPart marked DeleteUOMConvFactor once
		/// ValidateDeletePartUOMConvFactor accepts them all. Unlike the other writers, its log
		/// entry passes the part's INT_REV_NO.Value rather than 0, which throws if that revision is
		/// empty.
		/// </summary>
		private CEnumerator.ReturnCode DeletePartUOMConvFactor(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);
			ProcessDetail oProcDetail = new ProcessDetail();
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			DataSet ds = new DataSet();
			List<string> parmlist = null;
			List<string> lstSQL = new List<string>();
			List<PartUOMConvFactor> lst = null;
			string tempstr = string.Empty;
			int partid = -1;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (ValidateDeletePartUOMConvFactor(oPart) == CEnumerator.ReturnCode.Success)
				{
					partid = oPart.PartInfo.PART_ID.Value;

					lst = oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.DeleteUOMConvFactor).ToList();

					for (int i = 0; i < lst.Count; i++)
					{
						parmlist = new List<string>();

						parmlist.Add(partid.ToString());
						// The delete template receives only the part id and CON_ID. CON_UOM_ID is
						// checked by the validator but is not part of the statement's parameters.
						parmlist.Add(lst[i].CON_ID.ToString());

						lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BUSINESSRULES,
														 (int)CEnumerator.Part.SQLs.DeletePartUOMConFactor,
														 parmlist));

					} // end for 

					// now execute the statement
					if (oDB.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Success)
					{
						// A failed batch queues this message and returns BusinessRuleException
						// without logging.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMPONENTS,
																	(int)CEnumerator.MsgComponent.ERROR_IN_DELETE), "", -1, -1, "");
						return rc;
					}

					//log the delete operation
					LogOperation(CEnumerator.Part.LogOperations.DeleteOrder, partid, oPart.PartInfo.INT_REV_NO.Value, "Part UOM Convertion Removed.");
					rc = CEnumerator.ReturnCode.Success;
				}

			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				tempstr = string.Empty;
				oDB = null;
			}
			return rc;
		}
		/// <summary>
		/// Checks that each DeleteUOMConvFactor item matches a stored conversion row for this part.
		/// Exceptions are turned into a SYSTEM_EXCEPTION message instead of being rethrown, so the
		/// delete is simply refused.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDeletePartUOMConvFactor(Part oPart)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);
			CDBManager oDB = new CDBManager(ref moBaton);
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.BusinessRuleException;
			List<string> parmlist = null;
			List<PartUOMConvFactor> lst = null;
			DataSet ds = null;
			bool isvalid = true;
			string tempstr = string.Empty;
			string msg = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				lst = oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == (int)CEnumerator.PartOrderOperationType.DeleteUOMConvFactor).ToList();

				if (oPart == null || lst.Count < 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
															  (int)CEnumerator.MsgBizRules.PART_ORDERS_INVALID),
															 "", -1, -1, "");
				}

				for (int i = 0; i < lst.Count; i++)
				{
					// Each item gets its own DataSet holding its PART_ID, CON_UOM_ID and CON_ID
					// equality conditions.
					ds = new DataSet();
					CSQLManager.MakeParm(ref ds, "PART_ID", CEnumerator.DBManager.DataTypes.TypeInt32,
											oPart.PartInfo.PART_ID.ToString(),
											CEnumerator.DBManager.DBOperators.EqualTo);

					CSQLManager.MakeParm(ref ds, "CON_UOM_ID", CEnumerator.DBManager.DataTypes.TypeInt32,
										lst[i].CON_UOM_ID.ToString(),
										CEnumerator.DBManager.DBOperators.EqualTo);

					CSQLManager.MakeParm(ref ds, "CON_ID", CEnumerator.DBManager.DataTypes.TypeInt32,
										lst[i].CON_ID.ToString(),
										CEnumerator.DBManager.DBOperators.EqualTo);


					// A delete is refused if no PART_UOM_CONV_FACTOR row matches this
					// part, unit and conversion. Every item is checked, so all refusals are
					// reported together.
					if (oDB.GetRowCount("PART_UOM_CONV_FACTOR", "CON_UOM_ID", ds) == 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
																	(int)CEnumerator.MsgBizRules.INVALID_CON_ID),
																	 "", -1, -1, "");
						isvalid = false;
					}
				}

				if (isvalid)
				{
					rc = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				// The full exception text goes into the message list. rc is still
				// BusinessRuleException here, so DeletePartUOMConvFactor writes nothing.
				parmlist = new List<string>();
				parmlist.Add(ex.ToString());

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSRULES,
									 (int)CEnumerator.MsgBizRules.SYSTEM_EXCEPTION, parmlist),
									 "", -1, -1, "");
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				parmlist = null;
				tempstr = string.Empty;
				oDB = null;
			}

			return rc;
		}
		#endregion "Part UOM Con Factor"

	}
}
