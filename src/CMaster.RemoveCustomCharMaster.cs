/*
 * Removes a custom characteristic master record, and reads such records back as a filtered list or
 * as details by id. RemoveCustomCharMaster first calls ValidateRemoveCustomCharMaster, which
 * checks the input, the Delete right, the id, and that no custom object table holds values in the
 * characteristic's field. It then looks up that field name, collects a batch of SQL statements and
 * runs them in a single ExecuteSQL call. The two read methods build SQL text through CSQLManager
 * by module and number and return the DataResponse from GetData. Every method reports problems by
 * adding messages to the shared moBaton and brackets its work with diagnostics Beg and End calls.
 */
using Wrench_Shared;
using System.Data;
using System.Collections.Generic;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
	public partial class CMaster
	{

		public CEnumerator.ReturnCode RemoveCustomCharMaster(CustomCharMaster oCustomCharMaster)
		{
			var olDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

			// Starts as FAIL and becomes SUCCESS only after the batch executes, so each early
			// return reports failure.
			CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.FAIL;
			var oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			DataSet loDataSet = null;
			DataSet loDataSetTableInfo = null;
			List<string> lsParam = null;
			List<string> loSQLs = null;

			int lnCharId = -1;

			string sCharCode = string.Empty;
			string sCharDesc = string.Empty;
			string sFieldName = string.Empty;

			#region "Remove Custom Prop Field"

			// STEP : CHECK IF ANY OF THE CFs ARE USING CUSTOM PROP-FIELD, DO NOT ALLOW TO REMOVE
			// STEP : DETERMINE THE CF-CP TABLE (USING FIELDNAME). REMOVE CP-FIELD.

			#endregion

			try
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beg);

				// Checked here, before validation runs, so a null object never reaches the CHAR_ID
				// accesses below.
				if (oCustomCharMaster == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
					return loReturnCode;
				}

				// The validator adds its own messages, so a FAIL here returns without adding
				// another.
				if (ValidateRemoveCustomCharMaster(oCustomCharMaster) == CEnumerator.ReturnCode.FAIL)
					return loReturnCode;

				// Validation returns SUCCESS only when CHAR_ID has a value of zero or more, so
				// Value does not throw here.
				lnCharId = oCustomCharMaster.CHAR_ID.Value;

				// STEP : FETCH THE FIELD-NAME AND DELETE THE CUSTOM PROPERTY FIELD


				loDataSet = new DataSet();

				lsParam = new List<string>();
				lsParam.Add(oCustomCharMaster.CHAR_ID.ToString());
				// Repeats the validator's lookup 137 to read FIELD_NAME. If it returns no row,
				// message 418 is added and the method returns FAIL.
				loDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 137, lsParam));
				if ((loDataSet == null || (loDataSet.Tables.Count == 0 || (loDataSet.Tables[0].Rows.Count == 0))))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 418), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
					return loReturnCode;
				}
				// Only the first row is read. This field name drives every statement built below.
				sFieldName = loDataSet.Tables[0].Rows[0]["FIELD_NAME"].ToString();

				#region "remove cust-prop mapping"

				// Statements are only collected into loSQLs here. None of them runs until
				// ExecuteSQL at the end.
				loSQLs = new List<string>();

				// STEP : DELETE THE CUST PROP ROW FROM CUST PROP MASTER.
				lsParam = new List<string>();
				lsParam.Add(lnCharId.ToString());
				// SQL 2037, keyed by the char id, is always the first statement in the batch.
				loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 2037, lsParam));

				#region "remove char-prop"

				// STEP : DELETE ALL PROP VALUES FOR THE RESPECTIVE CF-CP TABLE.
				// STEP : DELETE THE CHAR FROM CF-CP TABLE.

				// CUST-CHAR DETAILS TABLE
				lsParam = new List<string>();
				lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS");
				lsParam.Add(sFieldName);
				// Lookup 139 takes the table name and then the field name. When it returns a row,
				// that row's NAME column and the table name build a 4002 statement. When it
				// returns no row, no 4002 statement is added for this table.
				loDataSetTableInfo = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 139, lsParam));

				if (loDataSetTableInfo != null && (loDataSetTableInfo.Tables.Count > 0 && (loDataSetTableInfo.Tables[0].Rows.Count > 0)))
				{
					lsParam = new List<string>();
					lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS");
					lsParam.Add(loDataSetTableInfo.Tables[0].Rows[0]["NAME"].ToString());
					loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 4002, lsParam));
				}

				lsParam = new List<string>();
				lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS_REV");
				lsParam.Add(sFieldName);
				// Same check for the _REV table, reusing loDataSetTableInfo. This table's 4002
				// statement is added only if the lookup finds a row.
				loDataSetTableInfo = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 139, lsParam));

				if (loDataSetTableInfo != null && (loDataSetTableInfo.Tables.Count > 0 && (loDataSetTableInfo.Tables[0].Rows.Count > 0)))
				{
					lsParam = new List<string>();
					lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS_REV");
					lsParam.Add(loDataSetTableInfo.Tables[0].Rows[0]["NAME"].ToString());
					loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 4002, lsParam));
				}

				// CUST-PROP DETAILS TABLE

				lsParam = new List<string>();
				lsParam.Add(sFieldName);
				lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS");
				// SQL 4001 takes the field name first and the table name second, the reverse of
				// the 139 and 4002 order. It is added unconditionally, for this table and again
				// for the _REV table.
				loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 4001, lsParam));

				// CUST-PROP DETAILS HIST TABLE

				lsParam = new List<string>();
				lsParam.Add(sFieldName);
				lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS_REV");
				loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 4001, lsParam));

				#endregion

				// STEP : DELETE THE CUST PROP FIELD NAME FROM CUST PROP DETAILS TABLE

				lsParam = new List<string>();
				lsParam.Add(sFieldName);
				lsParam.Add("CUSTOM_OBJECT_CHAR_DETAILS");
				// SQL 2038 is always last. The batch therefore runs 2037, up to two 4002
				// statements, two 4001 statements, then 2038, which makes four to six statements.
				loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 2038, lsParam));

				#endregion

				// EXECUTE ALL SQL'S AT ONE GO
				if (loSQLs.Count > 0 && oDBManager.ExecuteSQL(loSQLs) == CEnumerator.ReturnCode.SUCCESS)
				{
					// loSQLs holds at least four statements, so the Count test always passes. A
					// non-SUCCESS result from ExecuteSQL leaves the return at FAIL, and this
					// method adds no message for it.
					loReturnCode = CEnumerator.ReturnCode.SUCCESS;
					// If LogOperation throws, the catch adds an error message, but the method
					// still returns SUCCESS because it was already set.
					LogOperation(CEnumerator.Masters.Operations.Delete, Convert.ToInt32(CFML_MasterOperationTypes.CHARACTERISTICS), lnCharId, "Characteristics Master " + sCharCode + " has been removed");
				}
			}
			catch (Exception ex)
			{
				// Any exception becomes message 1 carrying the exception text.
				lsParam = new List<string>();
				lsParam.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 1, lsParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
			}
			finally
			{
				// Runs on every exit from the try, including the early returns, so each Beg has a
				// matching End.
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				olDiagnostics = null;
				oDBManager = null;
				lsParam = null;
				loSQLs = null;
				lsParam = null;
				loDataSet = null;
				loDataSetTableInfo = null;
			}

			return loReturnCode;
		}

		/// <summary>
		/// Returns SUCCESS only when every check below passes. The order is input validation,
		/// Delete right, null object, id range, field lookup, then usage in custom object tables.
		/// </summary>
		private CEnumerator.ReturnCode ValidateRemoveCustomCharMaster(CustomCharMaster oCustomCharMaster)
		{
			CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.FAIL;

			var olDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			var oCTools = new Wrench_Utilities.CTools(ref moBaton);
			CSecurity oCSecurity = new CSecurity(ref moBaton);

			DataSet loDataSet = new DataSet();

			DataSet oDataSet = new DataSet();
			DataSet loGridDataSet = new DataSet();
			List<string> lsParam = null;
			List<CMessage> loValidationMessageList = new List<CMessage>();
			bool lbValid = true;
			string sFieldName = string.Empty;
			DataSet loCustObjTypeDataSet = null;
			CCustomProperties oCCustomProperties = null;
			string sTableName = string.Empty;

			try
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beg);

				// Messages from ValidateInputData are copied to the baton only when there are any.
				if (!oCTools.ValidateInputData(oCustomCharMaster, ref loValidationMessageList))
				{
					if (loValidationMessageList != null && loValidationMessageList.Count > 0)
						moBaton.Messages.AddRange(loValidationMessageList);
					return loReturnCode;
				}


				var orSecurity = new CSecurity(ref moBaton);
				// Without the Delete right the method returns FAIL, and adds no message here.
				if (orSecurity.CheckSecurity(CEnumerator.Objects.CFLMASTERS, Convert.ToInt32(CFML_MasterOperationTypes.CHARACTERISTICS), CEnumerator.Masters.Security.Delete, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
					return loReturnCode;

				// ValidateInputData has already received the object before this null check runs.
				if (oCustomCharMaster == null)
				{
					lbValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
					return loReturnCode;
				}
				// A missing or negative id marks the result invalid but does not return. The
				// lookup below still runs: a null CHAR_ID turns into an empty string parameter,
				// and the method ends with FAIL.
				if (!(oCustomCharMaster.CHAR_ID.HasValue) || (oCustomCharMaster.CHAR_ID < 0))
				{
					lbValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
				}


				loDataSet = new DataSet();

				lsParam = new List<string>();
				lsParam.Add(oCustomCharMaster.CHAR_ID.ToString());
				loDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 137, lsParam));
				// With no row for the id, message 418 is added and the method returns at once.
				if ((loDataSet == null || (loDataSet.Tables.Count == 0 || (loDataSet.Tables[0].Rows.Count == 0))))
				{
					lbValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 418), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
					return loReturnCode;
				}

				sFieldName = loDataSet.Tables[0].Rows[0]["FIELD_NAME"].ToString();

				#region "Validate Custom Prop Field"

				lsParam = new List<string>();
				lsParam.Add(sFieldName);
				// SQL 309, keyed by the field name, returns OBJECT_TYPE rows. Each type maps to a
				// table through GetCustomObjectTableName(type, false). With no rows, no usage
				// check runs and this step passes.
				loCustObjTypeDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 309, lsParam));

				if (loCustObjTypeDataSet != null && (loCustObjTypeDataSet.Tables.Count > 0 && (loCustObjTypeDataSet.Tables[0].Rows.Count > 0)))
				{
					oCCustomProperties = new CCustomProperties(ref moBaton);
					for (var i = 0; i <= loCustObjTypeDataSet.Tables[0].Rows.Count - 1; i++)
					{
						// int.Parse throws on a non-numeric OBJECT_TYPE. The catch then adds
						// message 1, and the result stays FAIL.
						sTableName = oCCustomProperties.GetCustomObjectTableName(int.Parse(loCustObjTypeDataSet.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()), false);
						lsParam = new List<string>();
						lsParam.Add(sFieldName);
						lsParam.Add(sTableName);
						// SQL 138 returns CNT for the field in that table. The first table with
						// CNT above 0 adds message 377 and stops the loop. For example, CNT "3"
						// fails the check, while "0" moves on to the next type.
						loDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 138, lsParam));
						if (loDataSet != null && (loDataSet.Tables.Count > 0 && (loDataSet.Tables[0].Rows.Count > 0 && (Convert.ToInt32(loDataSet.Tables[0].Rows[0]["CNT"].ToString()) > 0))))
						{
							lbValid = false;
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 377), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
							break;
						}
					}
				}
				#endregion

				// lbValid may already be false from the id check even when no table uses the
				// field.
				if (lbValid)
					loReturnCode = CEnumerator.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				lsParam = new List<string>();
				lsParam.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 1, lsParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
			}
			finally
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				olDiagnostics = null;
				oDBManager = null;
				oCTools = null;
				lsParam = null;
				loDataSet = null;
				loValidationMessageList = null;
			}

			return loReturnCode;
		}

		/// <summary>
		/// Has no security check. It returns the result sets of one GetData call, under the single
		/// key Characters.
		/// </summary>
		public DataResponse GetCustomCharMasterList(DataRequest oDataRequest)
		{
			var olDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			CUtility oCUtility = new CUtility(ref moBaton);
			CSecurity oCSecurity = new CSecurity(ref moBaton);
			CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
			DataResponse oDataResponse = new DataResponse();
			List<string> lsParam = null;
			Dictionary<string, string> loSQL = null;
			string lsFilterText = string.Empty;

			try
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beg);

				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				//STEP : forming filter condition
				oCUtility = new CUtility(ref moBaton);

				// A null oDataRequest throws here. The catch adds message 1, and the empty
				// DataResponse created above is returned.
				if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
				{
					lsFilterText = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
					if (lsFilterText.Length > 0)
					{
						// Example: if MakeFilterCondition returns "A = 1", the parameter becomes "
						// AND ( A = 1 )". With no criteria, or an empty condition, an empty string
						// is passed to SQL 144.
						lsFilterText = " AND " + "( " + lsFilterText + " )";
					}
				}

				loSQL = new Dictionary<string, string>();
				lsParam = new List<string>();
				lsParam.Add(lsFilterText);

				loSQL.Add("Characters", CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 144, lsParam));


				oDataResponse = oDBManager.GetData(loSQL);

				// A null response adds message 418, and null is returned to the caller.
				if (oDataResponse == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 418), "", -1, -1, String.Empty, 1, null, CEnumerator.MessageType.ERROR);
					return oDataResponse;
				}

				// ProcessStatus is set to 1 only on this success path.
				moBaton.Messages.ProcessStatus = 1;
			}
			catch (Exception ex)
			{
				var lsParam2 = new List<string>();
				lsParam2.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 1, lsParam2), "", -1, -1, String.Empty, 1, null, CEnumerator.MessageType.ERROR);
			}
			finally
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				olDiagnostics = null;
				lsParam = null;
				oDBManager = null;
				oCUtility = null;
			}

			return oDataResponse;
		}

		/// <summary>
		/// Requires the Read right. On denial, the empty DataResponse created above is returned
		/// with no message added here.
		/// </summary>
		public DataResponse GetCustomCharMasterDetails(DataRequest oDataRequest)
		{
			var olDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
			CUtility oCUtility = new CUtility(ref moBaton);
			CSecurity oCSecurity = new CSecurity(ref moBaton);
			DataResponse oDataResponse = new DataResponse();
			List<string> loParam = null;
			List<int> loList = null;
			Dictionary<string, string> loSQL = null;
			string lsCharIDs = string.Empty;

			try
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beg);

				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				CSecurity oCSecurityObj = new CSecurity(ref moBaton);
				if (oCSecurityObj.CheckSecurity(CEnumerator.Objects.CFLMASTERS, Convert.ToInt32(CFML_MasterOperationTypes.CHARACTERISTICS), CEnumerator.Masters.Security.Read, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
					return oDataResponse;

				//STEP : Check wheather characterstic id is not null. If not use that id else fetch all the records

				if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
				{
					for (var i = 0; i <= oDataRequest.objectProperties.Count - 1; i++)
					{
						var lsValue = string.Empty;

						// Only CHAR_ID entries are used. If several are present, the last one
						// overwrites lsCharIDs.
						if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY) == "CHAR_ID")
						{
							// A long value is used as its text, so 42 gives "42".
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
							{
								lsCharIDs = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
							}
							else if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
							{
								// The ToObject test passes for any non-null result. The values are
								// then read as integers and joined with commas, so 3 and 7 give
								// "3,7". A null or empty list leaves lsCharIDs unchanged.
								loList = oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>();

								if (loList != null && loList.Count > 0)
								{
									lsCharIDs = String.Join(",", loList.ToArray());
								}
							}
						}
					}
				}

				loSQL = new Dictionary<string, string>();
				loParam = new List<string>();
				// lsCharIDs is passed to SQL 236 as is, which is an empty string when no CHAR_ID
				// was supplied.
				loParam.Add(lsCharIDs);
				loSQL.Add("Characters", CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 236, loParam));
				// All three queries run in one GetData call, keyed Characters, DataType and
				// CharacteristicsType. SQL 156 and 157 take no parameters.
				loSQL.Add("DataType", CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 156));
				loSQL.Add("CharacteristicsType", CSQLManager.GetSQL(CEnumerator.Modules.MASTERLOGIC, 157));

				oDataResponse = oDBManager.GetData(loSQL);

				if (oDataResponse == null)
				{
					// A null response adds message 418 and returns null. Otherwise ProcessStatus
					// is set to 1.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 418), "", -1, -1, String.Empty, 1, null, CEnumerator.MessageType.ERROR);
					return oDataResponse;
				}

				moBaton.Messages.ProcessStatus = 1;
			}
			catch (Exception ex)
			{
				loParam = new List<string>();
				loParam.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERLOGIC, 1, loParam), "", -1, -1, String.Empty, 1, null, CEnumerator.MessageType.ERROR);
			}
			finally
			{
				olDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				olDiagnostics = null;
				oDBManager = null;
				loParam = null;
				oCUtility = null;
			}

			return oDataResponse;
		}
	}
}
