/*
 * Serves one data request for an order's RFI coordinator rows, and also defines and checks the
 * input DataSet layout for role-cost changes. The request path reads the order id and filter
 * criteria from the request, builds positional SQL parameters, fetches the SQL text and runs it
 * through the database manager. The schema method and the validator use the same table and column
 * names, so the two must be changed together. All three methods work through the shared moBaton,
 * which collects messages, and trace entry and exit through CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
	public partial class CProjects
	{
		#region "Internal Methods"

		/// <summary>
		/// Returns null when the request is null and a DataResponse from GetData on success. If
		/// GetData itself throws, it returns the empty DataResponse created just before the call.
		/// Exceptions become a message on moBaton instead of propagating, and ProcessStatus is set
		/// to 1 only after the query returns.
		/// </summary>
		public DataResponse GetProjectRFICoordinator(DataRequest oDataRequest)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CUtility oTools = null;
			List<string> loParameterValues = null;
			List<string> loSQLValues = null;
			Dictionary<string, string> loSQL = null;

			DataResponse oDataResponse = null;
			string lsFilterCondition = string.Empty;

			List<int> loSupplierIds = null;
			// Stays -1 unless an ORDER_ID property carries a boxed long, so an int or string value
			// is ignored and the SQL receives -1.
			long lnOrderId = -1;


			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// A null request returns null with ProcessStatus -1, and the finally block still
				// records the exit trace.
				if (oDataRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.Messages.RequestNull), "", -1, -1, "", 1, null, CEnumerator.MessageType.NONE);
					moBaton.Messages.ProcessStatus = -1;

					return oDataResponse;
				}

				new CTools(ref moBaton);

				// Property names are matched case-insensitively through ToUpper, and a null name
				// fails the is-string test and is skipped. If ORDER_ID appears more than once, the
				// last long value wins.
				for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
				{

					if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
					{
						if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
						{
							lnOrderId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
						}
					}
					else if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_PROPERTIES")
					{
						if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
						{
							loSupplierIds = new List<int>();
							loSupplierIds.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
						}
					}
				}

				oTools = new CUtility(ref moBaton);

				// With no criteria, or criteria that produce no text, lsFilterCondition stays
				// empty. Otherwise the text X returned by MakeFilterCondition becomes the extra
				// term " AND ( X )".
				if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
				{
					lsFilterCondition = oTools.MakeFilterCondition(oDataRequest.filterCriteria);
					if (lsFilterCondition.Length > 0)
					{
						lsFilterCondition = " AND " +  "( " + lsFilterCondition + " )";
					}
				}

				loSQL = new Dictionary<string, string>();
				
				// The SQL template takes its parameters by position: the order id first, then the
				// filter term or an empty string. This keeps two slots even when there is no
				// filter.
				loParameterValues = new List<string>();				
				loParameterValues.Add(lnOrderId.ToString());

				if (lsFilterCondition.Length > 0)
				{
					loParameterValues.Add(lsFilterCondition);
				}
				else
				{
					loParameterValues.Add(string.Empty);
				}

				loSQL.Add("ORDER_RFI_COORDINATOR", CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLManage.GetProjectRFICoordinator, loParameterValues));

				oDataResponse = new DataResponse();

				oDataResponse = new CDBManager(ref moBaton).GetData(loSQL);

				moBaton.Messages.ProcessStatus = 1;
			}
			catch (Exception ex)
			{
				// ProcessStatus is left as it was, and only the exception text is passed into the
				// message template.
				loSQLValues = new List<string>();
				loSQLValues.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.Messages.ExceptionOccured, loSQLValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.NONE);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;

				loSQLValues = null;
				loParameterValues = null;
				loSQL = null;

				oTools = null;
				loSupplierIds = null;
			}

			return oDataResponse;
		}

		/// <summary>
		/// Builds an empty DataSet describing the accepted input. INPUT_MAIN carries the process
		/// and order ids. The add table carries cost rows by GROUP_ID, and the update and remove
		/// tables use ORDER_GROUP_ID. There is no catch, so a failure propagates to the caller
		/// after the exit trace.
		/// </summary>
		public DataSet GetSchemaManageRoleCost()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet oDsSchema = null;
			DataTable oDTInput = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				CTools oTools = new CTools(ref moBaton);
				oDsSchema = new DataSet();
				//Main Table
				oDTInput = new DataTable();
				oDTInput.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oDsSchema.Tables.Add(oDTInput);

				oDTInput = new DataTable();
				oDTInput.TableName = "INPUT_ADD_ROLE_COST";
				oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "GROUP_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "COST", CEnumerator.DBManager.DataTypes.TYPE_FLOAT,true);
				oTools.AddInputDataColumn(ref oDTInput, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER, true);
				oTools.AddInputDataColumn(ref oDTInput, "OVERTIME_RATE", CEnumerator.DBManager.DataTypes.TYPE_FLOAT, true);
				oDsSchema.Tables.Add(oDTInput);

				oDTInput = new DataTable();
				oDTInput.TableName = "INPUT_UPDATE_ROLE_COST";
				oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "ORDER_GROUP_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "COST", CEnumerator.DBManager.DataTypes.TYPE_FLOAT, true);
				oTools.AddInputDataColumn(ref oDTInput, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.TYPE_BIGINT, true);
				oTools.AddInputDataColumn(ref oDTInput, "OVERTIME_RATE", CEnumerator.DBManager.DataTypes.TYPE_FLOAT, true);
				oDsSchema.Tables.Add(oDTInput);

				oDTInput = new DataTable();
				oDTInput.TableName = "INPUT_REMOVE_ROLE_COST";
				oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oTools.AddInputDataColumn(ref oDTInput, "ORDER_GROUP_ID", CEnumerator.DBManager.DataTypes.TYPE_NUMBER);
				oDsSchema.Tables.Add(oDTInput);

				// This key is set after all tables are added. Only INPUT_MAIN gets a DataTable
				// primary key, on PROCESS_ID alone, so loading a second row with the same process
				// id into it raises a constraint error.
				oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDTInput = null;

			}

			return oDsSchema;
		}

		/// <summary>
		/// Returns SUCCESS only when all four ValidateInputDataTable calls pass. Anything else,
		/// including a null DataSet or one with fewer than three tables, stays FAILURE. Messages
		/// from the checks are gathered in loMessages and copied to moBaton in finally, so they
		/// reach the caller even if a later check throws.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataManageRoleCost(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode loReturn = CEnumerator.ReturnCode.FAILURE;
			string lsInTable = string.Empty;
			string lsInColumn = string.Empty;
			string lsPKColumn = string.Empty;
			List<CMessage> loMessages = null;
			List<string> loErrKeys = null;

			bool lbValMain = false;
			bool lbValAdd = false;
			bool lbValUpdate = false;
			bool lbValRemove = false;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (oDsInput != null && oDsInput.Tables.Count >= 3)
				{
					loMessages = new List<CMessage>();
					CTools oTools = new CTools(ref moBaton);

					lsInTable = "INPUT_MAIN";
					lsInColumn = "PROCESS_ID,ORDER_ID";
					lsPKColumn = "PROCESS_ID,ORDER_ID";
					lbValMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref loMessages, ref oDsInput, lsInTable, lsInColumn, lsPKColumn);

					lsInTable = "INPUT_ADD_ROLE_COST";
					lsInColumn = "PROCESS_ID,GROUP_ID,COST,CURRENCY_ID,OVERTIME_RATE";
					// Key columns are passed only when the table exists and has rows. An absent or
					// empty table is still passed to ValidateInputDataTable, with an empty key
					// list. The update and remove blocks repeat this pattern with ORDER_GROUP_ID.
					lsPKColumn = string.Empty;
					if (oDsInput.Tables.Contains("INPUT_ADD_ROLE_COST") && oDsInput.Tables["INPUT_ADD_ROLE_COST"] != null && oDsInput.Tables["INPUT_ADD_ROLE_COST"].Rows.Count > 0)
					{
						lsPKColumn = "PROCESS_ID,GROUP_ID";
					}
					lbValAdd = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref loMessages, ref oDsInput, lsInTable, lsInColumn, lsPKColumn);

					lsInTable = "INPUT_UPDATE_ROLE_COST";
					lsInColumn = "PROCESS_ID,ORDER_GROUP_ID,COST,CURRENCY_ID,OVERTIME_RATE";
					lsPKColumn = string.Empty;
					if (oDsInput.Tables.Contains("INPUT_UPDATE_ROLE_COST") && oDsInput.Tables["INPUT_UPDATE_ROLE_COST"] != null && oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows.Count > 0)
					{
						lsPKColumn = "PROCESS_ID,ORDER_GROUP_ID";
					}
					lbValUpdate = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref loMessages, ref oDsInput, lsInTable, lsInColumn, lsPKColumn);

					lsInTable = "INPUT_REMOVE_ROLE_COST";
					lsInColumn = "PROCESS_ID,ORDER_GROUP_ID";
					lsPKColumn = string.Empty;
					if (oDsInput.Tables.Contains("INPUT_REMOVE_ROLE_COST") && oDsInput.Tables["INPUT_REMOVE_ROLE_COST"] != null && oDsInput.Tables["INPUT_REMOVE_ROLE_COST"].Rows.Count > 0)
					{
						lsPKColumn = "PROCESS_ID,ORDER_GROUP_ID";
					}
					lbValRemove = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref loMessages, ref oDsInput, lsInTable, lsInColumn, lsPKColumn);

					if (lbValMain && lbValAdd && lbValUpdate && lbValRemove)
					{

						loReturn = CEnumerator.ReturnCode.SUCCESS;

					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.Messages.InputParametersNull), "", -1, -1, "", 1, null, CEnumerator.MessageType.NONE);
				}

			}
			catch (Exception ex)
			{
				loErrKeys = new List<string>();
				loErrKeys.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.Messages.ExceptionOccured, loErrKeys), "", -1, -1, "", 1, null, CEnumerator.MessageType.NONE);
			}
			finally
			{
				if (loMessages != null && loMessages.Count > 0)
				{
					moBaton.Messages.AddRange(loMessages);
				}
				
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				loMessages = null;
				lsInColumn = null;
				loErrKeys = null;
			}

			return loReturn;
		}



		#endregion
	}
}
