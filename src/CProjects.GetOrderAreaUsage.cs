/*
 * Two project-service operations share the class's moBaton, which carries diagnostics, messages
 * and the process status. GetOrderAreaUsage reads order area ids and an OPERATION value from the
 * request's properties and joins the ids into one comma-separated parameter. It then picks one of
 * two SQL statements from the SQL bank, depending on whether OPERATION is 0, and runs it through
 * the DB manager. GetSchemaManageProjectIPAddress builds a DataSet of empty input tables for
 * managing project IP addresses. Each method brackets its work between functional-block start and
 * end diagnosis calls, with the end call in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace PelvaNix
{
	public partial class CProjects
	{
		/// <summary>
		/// Returns a new, empty DataResponse unless at least one order area id is found, and
		/// otherwise returns whatever GetData produces. Failures are reported through moBaton
		/// messages, not thrown.
		/// </summary>
		public Wrench_DataContract.Utilities.DataResponse GetOrderAreaUsage(Wrench_DataContract.Utilities.DataRequest oDataRequest) {
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			CUtility oCUtility = null;
			Wrench_DataContract.Utilities.DataResponse response = new Wrench_DataContract.Utilities.DataResponse();
			List<string> textList = null;
			List<string> parameterValues = null;
			Dictionary<string, string> oDictSQL = null;
			List<int> otherId = null;
			string customFilter = string.Empty;
			string strOrderAreaList = string.Empty;
			// The default of -1 sends the query to the _ONLY statement; only an OPERATION value of
			// exactly 0 selects the other statement.
			int isOperationValueNumeric = -1;
			try {
				#region DIAGONOSIS
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.WrenchFunctionalBlockStart);
				#endregion
				// A null request logs INVALID_REQUEST, marks the process as failed and returns the
				// empty response; the finally block still logs the end diagnosis.
				if (oDataRequest == null) {
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic_Projects, (int)Wrench_Shared.CEnumerator.BizLogic_ProjectsCodes.INVALID_REQUEST, null, (int)Wrench_Shared.CEnumerator.LoggerCode.ERROR), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LoggerCode.ERROR, null, Wrench_Shared.CEnumerator.MessageType.ERROR_MESSAGE, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
					this.moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAILURE;
					return response;
				}
				// Property names are matched case-insensitively through ToUpper. If a name
				// repeats, the later entry overwrites the id list or operation value set by the
				// earlier one.
				for (int outerCount = 0; outerCount < oDataRequest.objectProperties.Count; outerCount++) {
					if (oDataRequest.objectProperties[outerCount].PROPERTY is string && oDataRequest.objectProperties[outerCount].PROPERTY.ToUpper() == "ORD_AREA_ID") {
						// A single numeric value becomes a one-element id list, for example 7
						// becomes [7].
						if (oDataRequest.objectProperties[outerCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[outerCount].PROPERTY_VALUE is int) {
							otherId = new List<int>();
							otherId.Add((int)oDataRequest.objectProperties[outerCount].PROPERTY_VALUE);
						} else if (oDataRequest.objectProperties[outerCount].PROPERTY_VALUE is List<int>) {
							otherId = new List<int>();
							otherId = oDataRequest.objectProperties[outerCount].PROPERTY_VALUE;
						} else if (oDataRequest.objectProperties[outerCount].PROPERTY_VALUE.ToObject<List<long>>() is List<long>) {
							otherId = new List<int>();
							otherId.AddRange(     oDataRequest.objectProperties[outerCount].PROPERTY_VALUE.ToObject<List<int>>());
						}
					}
					// OPERATION is recorded only when the value is boxed as a long, as integers
					// parsed from JSON are; any other type leaves the -1 default.
					if (oDataRequest.objectProperties[outerCount].PROPERTY is string && oDataRequest.objectProperties[outerCount].PROPERTY.ToUpper() == "OPERATION" &&  oDataRequest.objectProperties[outerCount].PROPERTY_VALUE is long) {
						isOperationValueNumeric = Convert.ToInt32( oDataRequest.objectProperties[outerCount].PROPERTY_VALUE);
					}
				}
				#region CUSTOM FILTER
				oCUtility = new CUtility(ref moBaton);
				if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0) {
					// A non-empty condition is wrapped as a conjunct, so "A = 1" becomes " AND ( A
					// = 1 )"; an empty result leaves customFilter empty.
					customFilter = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
					if (customFilter.Length > 0) {
						customFilter = " AND " + "( " + customFilter + " )";
					}
				}
				#endregion
				if (otherId != null && otherId.Count > 0) {
					// Ids [4, 9, 12] become "4,9,12", which is passed to GetSQL as its only
					// parameter.
					strOrderAreaList = String.Join(",", otherId.ToArray());
				}
				// With no ids, no query runs, yet the status below is still set to SUCCESS and the
				// empty response is returned.
				if (strOrderAreaList.Length > 0) {
					#region PREPARE STATEMENT
					oDictSQL = new Dictionary<string, string>();
					parameterValues = new List<string>();
					parameterValues.Add(strOrderAreaList);
					// Both statements are stored under the same key, ORDER_AREA_USAGE, so the
					// caller finds the result in the same place whichever was chosen.
					if (isOperationValueNumeric == 0) {
						oDictSQL.Add("ORDER_AREA_USAGE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic_Projects, (int)Wrench_Shared.CEnumerator.BizLogicProjectsSQLCodes.SQL_GET_PROJECT_ORDER_AREA_USAGE, parameterValues));
					} else {
						oDictSQL.Add("ORDER_AREA_USAGE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic_Projects, (int)Wrench_Shared.CEnumerator.BizLogicProjectsSQLCodes.SQL_GET_PROJECT_ORDER_AREA_USAGE_ONLY, parameterValues));
					}
					response = oCDBManager.GetData(oDictSQL);
					#endregion
				}
				moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.SUCCESS;
			} catch (Exception err) {
				#region ERROR LOGGING
				// The exception text is logged as ERROR_EXCEPTION_1, and the response is returned
				// as it stood when the error occurred.
				textList = new List<string>();
				textList.Add(err.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic_Projects, (int)Wrench_Shared.CEnumerator.BizLogic_ProjectsCodes.ERROR_EXCEPTION_1, textList, (int)Wrench_Shared.CEnumerator.LoggerCode.ERROR), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LoggerCode.ERROR, null, Wrench_Shared.CEnumerator.MessageType.ERROR_MESSAGE, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
				#endregion
			} finally {
				#region DIAGONOSIS
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.WrenchFunctionalBlockEnd);
				#endregion
				oDiagnostics = null;
				oCDBManager = null;
				textList = null;
				parameterValues = null;
				oDictSQL = null;
				oCUtility = null;
			}
			return response;
		}
			
		#region GET SCHEMAS
		/// <summary>
		/// Builds four tables: INPUT_MAIN keyed on PROCESS_ID, plus ADD_IP_ADDRESS,
		/// UPDATE_IP_ADDRESS and REMOVE_IP_ADDRESS. There is no catch block, so exceptions reach
		/// the caller after the finally block runs.
		/// </summary>
		public DataSet GetSchemaManageProjectIPAddress() {
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CTools oTools = null;
			DataSet dsDataSetSchema = null;
			DataTable dtDataSchema = null;
			try {
				#region DIAGONOSIS
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.WrenchFunctionalBlockStart);
				#endregion
				#region GET SCHEMAS
				oTools = new Wrench_Utilities.CTools(ref moBaton);
				dtDataSchema = new DataTable();
				dsDataSetSchema = new DataSet();
				#region INPUT SCHEMA - MAIN
				dtDataSchema.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref dtDataSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false);
				oTools.AddInputDataColumn(ref dtDataSchema, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false);
				dsDataSetSchema.Tables.Add(dtDataSchema);
				// The key is set after the table joins the DataSet. From then on, INPUT_MAIN
				// rejects a second row with the same PROCESS_ID.
				dsDataSetSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsDataSetSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
				#endregion
				#region INPUT SCHEMA - ADD IP_ADDRESS
				dtDataSchema = null;
				// A fresh DataTable is needed for each section, because a table can belong to only
				// one DataSet; adding the same instance again would throw.
				dtDataSchema = new DataTable();
				dtDataSchema.TableName = "ADD_IP_ADDRESS";
				oTools.AddInputDataColumn(ref dtDataSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_START", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_END", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				dsDataSetSchema.Tables.Add(dtDataSchema);
				#endregion
				#region INPUT SCHEMA - UPDATE IP_ADDRESS
				dtDataSchema = null;
				dtDataSchema = new DataTable();
				dtDataSchema.TableName = "UPDATE_IP_ADDRESS";
				oTools.AddInputDataColumn(ref dtDataSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				// Update and remove rows identify an existing address by ORDER_IP_ADDRESS_ID,
				// while add rows carry no id.
				oTools.AddInputDataColumn(ref dtDataSchema, "ORDER_IP_ADDRESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_START", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "IP_ADDRESS_END", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
				dsDataSetSchema.Tables.Add(dtDataSchema);
				#endregion
				#region INPUT SCHEMA - REMOVE IP_ADDRESS
				dtDataSchema = null;
				dtDataSchema = new DataTable();
				dtDataSchema.TableName = "REMOVE_IP_ADDRESS";
				oTools.AddInputDataColumn(ref dtDataSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				oTools.AddInputDataColumn(ref dtDataSchema, "ORDER_IP_ADDRESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
				dsDataSetSchema.Tables.Add(dtDataSchema);
				#endregion
				#endregion
			} finally {
				// Runs on both the normal and the exception path, so every start diagnosis is
				// paired with an end diagnosis.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.WrenchFunctionalBlockEnd);
				oDiagnostics = null;
				oTools = null;
				dtDataSchema = null;
			}
			return dsDataSetSchema;
		}
		#endregion
	}
}
