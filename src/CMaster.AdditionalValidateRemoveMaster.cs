/*
 * Checks whether a master record can be removed by looking for rows elsewhere that still point at
 * it, and builds and runs a read query for a master's data. AdditionalValidateRemoveMaster reads
 * the keys of the record from the first row of the INPUT_MAIN table and switches on the master ID.
 * Each case runs row counts, field lookups or stored SQL through CDBManager and adds error
 * messages to moBaton.Messages. GetMasterData looks up a table name and field list for a master
 * ID, narrows the SELECT by an object ID and caller criteria, and hands it to CDBManager. Both
 * methods share moBaton for messages and wrap their work in Enter and Exit diagnosis calls, with
 * the Exit call in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelvaNix;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CMaster
	{
		/// <summary>
		/// Returns Success only when the input passes the guard and no case has blocked removal. A
		/// master ID with no matching case skips the switch with flag still true, so it also
		/// returns Success. Blocking is done in two ways: some checks return Error at once, and
		/// others clear flag so the remaining checks of that case still run and add their own
		/// messages.
		/// </summary>
		public CEnumerator.ReturnCode AdditionalValidateRemoveMaster(int iMasterID, ref DataSet oDsInput)
		{
			CDiagnostics cDiagnostics = new CDiagnostics(ref moBaton);
			// Starts as Error, so every early return and the catch path report Error without
			// setting it again.
			CEnumerator.ReturnCode result = CEnumerator.ReturnCode.Error;
			CDBManager cDBManager = null;
			DataSet dataSet = null;
			DataSet dataSet2 = null;
			List<string> list = null;
			List<string> list3 = null;
			List<string> list4 = null;
			string empty = string.Empty;
			string empty3 = string.Empty;
			string empty5 = string.Empty;
			string empty8 = string.Empty;
			// Cleared by the soft checks in cases 66, 90 and 40. Those cases keep running after a
			// hit, so a caller can receive several reasons in one call.
			bool flag = true;
			int Result = -1;
			DataSet dataSet3 = null;
			decimal num = -1m;
			DataSet dataSet4;
			try
			{
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
				cDBManager = new CDBManager(ref moBaton);
				// Every case reads only row 0 of INPUT_MAIN. The guard requires that row to exist,
				// a PROCESS_ID column to be present and iMasterID to be at least 1. Otherwise
				// control skips to the message 2 error below.
				if (oDsInput != null && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") && iMasterID >= 1)
				{
					switch (iMasterID)
					{
						// Any ORDER_SYSTEM row whose SYSTEM_CODE equals the input GROUP_CODE
						// blocks removal. If the GROUP_CODE column is absent, nothing is checked
						// and this case passes.
						case 66:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GROUP_CODE"))
							{
								CSQLManager.MakeParm(ref dataSet, "SYSTEM_CODE", CEnumerator.DBManager.DataTypes.nvarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("ORDER_SYSTEM", "SYSTEM_CODE", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 308, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									flag = false;
								}
								list4 = new List<string>();
								list4.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString());
							}
							break;
						// First resolves ORIGIN_ID to ORIGIN_CODE and ORIGIN_STR with SQL 104. No
						// row means message 46 and an immediate Error. Reading a column that is
						// absent from the row throws, which ends in the catch block.
						case 90:
							list4 = new List<string>();
							list4.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());
							list3 = new List<string>();
							list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 104, list4));
							dataSet3 = new DataSet();
							dataSet3 = cDBManager.GetData(list3, false);
							if (dataSet3 == null || dataSet3.Tables.Count < 1 || dataSet3.Tables[0].Rows.Count < 1)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 46, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
								return result;
							}
							else
							{
								empty3 = dataSet3.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
								empty = dataSet3.Tables[0].Rows[0]["ORIGIN_STR"].ToString();
								list4 = new List<string>();
								// The order is ORIGIN_STR and then ORIGIN_CODE. This list supplies
								// the parameters for the three templates added next, so swapping
								// the two changes what those queries receive.
								list4.Add(empty);
								list4.Add(empty3);
								list3 = new List<string>();
								// The four queries go to GetData as one batch. Result table i
								// belongs to the i-th query added, so the order of these Add calls
								// decides which of messages 309 to 312 each count triggers.
								list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Staffing, 296, list4));
								list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KPI, 268, list4));
								list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 103, list4));
								// The Log query gets a new parameter list that holds only
								// ORIGIN_ID, not the code and string used by the three queries
								// above.
								list4 = new List<string>();
								list4.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());
								list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Log, 33, list4));
								dataSet2 = new DataSet();
								dataSet2 = cDBManager.GetData(list3, false);
								if (dataSet2 != null && dataSet2.Tables.Count > 0)
								{
									if (dataSet2.Tables.Count > 0 && dataSet2.Tables[0].Rows.Count > 0)
									{
										// TryParse sets Result to 0 when COUNT is not an integer,
										// so unreadable counts never block. Result is reused, and
										// each check overwrites it before testing it.
										int.TryParse(dataSet2.Tables[0].Rows[0]["COUNT"].ToString(), out Result);
										if (Result > 0)
										{
											list = new List<string>();
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 309, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
											flag = false;
										}
									}
									// Each index test guards against the batch returning fewer
									// tables than queries. A missing table simply skips its check.
									if (dataSet2.Tables.Count > 1 && dataSet2.Tables[1].Rows.Count > 0)
									{
										int.TryParse(dataSet2.Tables[1].Rows[0]["COUNT"].ToString(), out Result);
										if (Result > 0)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 310, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
											flag = false;
										}
									}
									if (dataSet2.Tables.Count > 2 && dataSet2.Tables[2].Rows.Count > 0)
									{
										int.TryParse(dataSet2.Tables[2].Rows[0]["COUNT"].ToString(), out Result);
										if (Result > 0)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 311, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
											flag = false;
										}
									}
									// Folds the parse into the condition. For a non-integer COUNT
									// the effect matches the three checks above, since a failed
									// parse leaves Result at 0.
									if (dataSet2.Tables.Count > 3 && dataSet2.Tables[3].Rows.Count > 0 && int.TryParse(dataSet2.Tables[3].Rows[0]["COUNT"].ToString(), out Result) && Result > 0)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 312, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
										flag = false;
									}
								}
							}
							break;
						// Resolves STATUS_ID to its STATUS_CODE in LIFECYCLE_STATUS_MASTER. The
						// later checks look up documents and DM data by that code, not by the ID.
						case 40:
							dataSet = new DataSet();
							CSQLManager.MakeParm(ref dataSet, "STATUS_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// A failed lookup returns message 3 with the fill-in "Life cycle
							// status" at once. Without a code, the two checks that follow would
							// have no value to search with.
							if (cDBManager.GetFieldValue("LIFECYCLE_STATUS_MASTER", "STATUS_CODE", ref empty5, dataSet) != CEnumerator.ReturnCode.Success)
							{
								list = new List<string>();
								list.Add("Life cycle status");
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 3, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
								return result;
							}
							dataSet = new DataSet();
							CSQLManager.MakeParm(ref dataSet, "LCS_CODE", CEnumerator.DBManager.DataTypes.nvarchar, empty5, CEnumerator.DBManager.DBOperators.Equal);
							// Any DOC_INFO row using the code blocks removal with message 313,
							// which takes two fill-in texts. The check is soft, so the DM query
							// still runs.
							if (cDBManager.GetRowCount("DOC_INFO", "LCS_CODE", dataSet) > 0)
							{
								list = new List<string>();
								list.Add("Life Cycle Status Code");
								list.Add("Document(s)");
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 313, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
								flag = false;
							}
							list4 = new List<string>();
							list3 = new List<string>();
							list4.Add(empty5);
							list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DM, 284, list4));
							dataSet4 = new DataSet();
							dataSet4 = cDBManager.GetData(list3, false);
							// Blocks only when the first column of the first row reads exactly "1"
							// as text. Any other value, or no row at all, lets this check pass.
							if (dataSet4 != null && dataSet4.Tables.Count > 0 && dataSet4.Tables[0].Rows.Count > 0 && dataSet4.Tables[0].Rows[0][0].ToString() == "1")
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 457, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
								flag = false;
							}
							break;
						// Checks only when both REV_SERIES_ID and INTERNAL_REV_NO are non-null and
						// the revision text is not empty. Both columns must exist, because the row
						// indexer throws for an unknown column.
						case 104:
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString().Length > 0)
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref dataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								// Unlike the other cases, this one fails when no row is found. At
								// least one REV_SERIES_DTL_MSTR row must match both the series and
								// the revision number, or message 404 is returned.
								if (cDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", dataSet) < 1)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 404, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						case 111:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RISK_PROBABILITY_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "RISK_PROBABILITY_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_PROBABILITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								// Reads the probability value into num, a decimal. The register
								// check below matches on that value, not on the probability ID.
								if (cDBManager.GetFieldValue("RISK_PROBABILITY_MASTER", "RISK_PROBABILITY_VALUE", ref num, dataSet) != CEnumerator.ReturnCode.Success)
								{
									list = new List<string>();
									list.Add("Risk");
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 3, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
								dataSet = new DataSet();
								// The value is passed as text from num.ToString(). For example, a
								// stored value of 0.5 becomes "0.5" and is compared with
								// NET_PROBABILITY_VALUE as a numeric parameter.
								CSQLManager.MakeParm(ref dataSet, "NET_PROBABILITY_VALUE", CEnumerator.DBManager.DataTypes.numeric, num.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("RISK_REGISTER_DTL", "NET_PROBABILITY_VALUE", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 314, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						// Any RISK_REGISTER_DTL row that uses the source blocks removal and
						// returns at once. A missing RISK_SOURCE_ID column skips the check.
						case 110:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RISK_SOURCE_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "RISK_SOURCE_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_SOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("RISK_REGISTER_DTL", "RISK_SOURCE_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 470, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						// Same pattern as case 110, applied to cause IDs in RISK_CAUSE_ANALYSIS,
						// with message 471.
						case 109:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RISK_CAUSE_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "RISK_CAUSE_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_CAUSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("RISK_CAUSE_ANALYSIS", "RISK_CAUSE_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 471, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						// Checks ORIGIN_LOCATION_LINK and then TENDER_LOCATION. The first hit
						// returns, so at most one message is added and the second table is not
						// counted.
						case 115:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOCATION_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "LOCATION_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("ORIGIN_LOCATION_LINK", "LOCATION_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 232, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
								// The parameter set is rebuilt rather than reused before each
								// count. A new DataSet keeps the second count from carrying the
								// first one's parameters along.
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "LOCATION_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("TENDER_LOCATION", "LOCATION_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 479, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						// Three tables are checked in a fixed order (origin links, tenders,
						// orders), and the first one holding the ID returns with its own message.
						case 114:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SPECIALISATION_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SPECIALISATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("ORIGIN_SPECIALISATION_LINK", "SPECIALISATION_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 233, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SPECIALISATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("TENDER_SPECIALISATION", "SPECIALISATION_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 480, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SPECIALISATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetRowCount("ORDER_SPECIALISATION", "SPECIALISATION_ID", dataSet) > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 487, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
						// Resolves UOM_ID to UOM_CODE first. The usage check in SQL 280 is keyed
						// by that code.
						case 56:
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("UOM_ID"))
							{
								dataSet = new DataSet();
								CSQLManager.MakeParm(ref dataSet, "UOM_ID", CEnumerator.DBManager.DataTypes.numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["UOM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (cDBManager.GetFieldValue("UOM_MSTR", "UOM_CODE", ref empty8, dataSet) != CEnumerator.ReturnCode.Success)
								{
									list = new List<string>();
									list.Add("UOM");
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 3, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
								list4 = new List<string>();
								list4.Add(empty8);
								list3 = new List<string>();
								list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 280, list4));
								dataSet2 = new DataSet();
								dataSet2 = cDBManager.GetData(list3, false);
								if (dataSet2 == null || dataSet2.Tables.Count <= 0 || dataSet2.Tables[0].Rows.Count <= 0)
								{
									// This break leaves the whole switch, not just the if. An
									// empty result from SQL 280 therefore counts as not in use,
									// and flag decides the outcome.
									break;
								}
								// EXIST is parsed like the COUNT columns. A non-integer value
								// gives 0, which does not block.
								int.TryParse(dataSet2.Tables[0].Rows[0]["EXIST"].ToString(), out Result);
								if (Result > 0)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 91, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
									return result;
								}
							}
							break;
					}
					// Only the soft checks can arrive here with flag false. The hard checks have
					// already returned Error.
					if (flag)
					{
						result = CEnumerator.ReturnCode.Success;
					}
					return result;
				}
				// Reached only when the guard fails: missing input, no INPUT_MAIN rows, no
				// PROCESS_ID column, or a master ID below 1.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
				result = CEnumerator.ReturnCode.Error;
			}
			catch (Exception ex)
			{
				// Any exception, including one from reading an absent column, is reported as
				// message 1 with its text. result keeps its starting value of Error.
				list = new List<string>();
				list.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 1, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
			}
			finally
			{
				// The finally block also runs for every early return inside the try block, so the
				// Exit diagnosis is recorded on all paths.
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				cDiagnostics = null;
				cDBManager = null;
				list = null;
				dataSet = null;
				dataSet3 = null;
				dataSet2 = null;
				list4 = null;
				list3 = null;
				dataSet4 = null;
			}
			return result;
		}
		/// <summary>
		/// Builds one SELECT for the table tied to the master ID, keyed by table name in a
		/// dictionary, and returns what CDBManager.GetData produces for it. On an exception, the
		/// DataResponse made at entry is returned without ProcessStatus being set to 1.
		/// </summary>
		public DataResponse GetMasterData(GetMasterDataRequest getMasterDataRequest)
		{
			CDiagnostics cDiagnostics = new CDiagnostics(ref moBaton);
			List<string> list = null;
			List<string> list2 = null;
			List<string> list3 = null;
			CDBManager cDBManager = null;
			DataSet dataSet = null;
			int Result = -1;
			int num = -1;
			object obj = -1;
			Dictionary<string, string> dictionary = null;
			string text = string.Empty;
			DataResponse dataResponse = new DataResponse();
			string text2 = string.Empty;
			CTools cTools = new CTools(ref moBaton);
			try
			{
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
				dataResponse = new DataResponse();
				cDBManager = new CDBManager(ref moBaton);
				dictionary = new Dictionary<string, string>();
				// Copies the request token into the response so the caller gets it back.
				dataResponse.Token = getMasterDataRequest.Token;
				num = getMasterDataRequest.MasterId;
				obj = getMasterDataRequest.ObjectId;
				if (getMasterDataRequest.Criteria != null)
				{
					text2 = getMasterDataRequest.Criteria;
				}
				list2 = new List<string>();
				list3 = new List<string>();
				// list2 starts with just the master ID. Both lookup templates use it, and the
				// object ID lookup later adds a second parameter to the same list.
				list2.Add(num.ToString());
				// SQL 80 supplies TABLE_NAME and SQL 83 supplies FILED_LIST. Both run in one
				// batch, and their results come back as tables 0 and 1.
				list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 80, list2));
				list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 83, list2));
				dataSet = new DataSet();
				dataSet = cDBManager.GetData(list3, false);
				if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0 && dataSet.Tables[1].Rows.Count > 0)
				{
					text = dataSet.Tables[0].Rows[0]["TABLE_NAME"].ToString();
					// Builds the base query. For example, TABLE_NAME "T" with FILED_LIST "A, B"
					// gives the entry "T" mapped to "SELECT A, B FROM T".
					dictionary.Add(text, "SELECT " + dataSet.Tables[1].Rows[0]["FILED_LIST"].ToString() + " FROM " + text);
				}
				if (obj != null)
				{
					// Adds the language-specific form of PROPERTY_NAME as the second parameter.
					// SQL 84 uses it together with the master ID to find the key field and its
					// data type.
					list2.Add(cTools.GetLanguageSpecificField("PROPERTY_NAME"));
					list3 = new List<string>();
					list3.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CommonMaster, 84, list2));
					dataSet = new DataSet();
					dataSet = cDBManager.GetData(list3, false);
					if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
					{
						// A DATA_TYPE that is not an integer leaves Result at 0 before it is
						// passed to TypeConvertion with the object ID.
						int.TryParse(dataSet.Tables[0].Rows[0]["DATA_TYPE"].ToString(), out Result);
						// Appends the key filter. Continuing the example with FIELD_NAME "ID", the
						// query becomes "SELECT A, B FROM T WHERE ID = " followed by the converted
						// object ID.
						dictionary[text] = dictionary[text] + " WHERE " + dataSet.Tables[0].Rows[0]["FIELD_NAME"].ToString() + " = " + TypeConvertion(Result, obj);
					}
				}
				// Caller criteria are added only when they contain more than blanks and a base
				// query exists. They join with AND after an existing WHERE, giving for example
				// "... WHERE ID = 5 AND X = 1". Otherwise they start a new WHERE.
				if (text2.Trim().Length > 0 && dictionary.ContainsKey(text))
				{
					if (dictionary[text].Contains(" WHERE "))
					{
						dictionary[text] = dictionary[text] + " AND " + text2;
					}
					else
					{
						dictionary[text] = dictionary[text] + " WHERE " + text2;
					}
				}
				// The response from GetData replaces the one built above. ProcessStatus is set to
				// 1 only if that call returns without throwing.
				dataResponse = cDBManager.GetData(dictionary, false, null);
				moBaton.Messages.ProcessStatus = 1;
			}
			catch (Exception ex)
			{
				// Errors are reported as message 1 with the exception text, in the same way as in
				// the removal check.
				list = new List<string>();
				list.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonMaster, 1, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
			}
			finally
			{
				// Runs on success and on exceptions alike, closing the diagnosis opened at entry
				// before the locals are cleared.
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				cDiagnostics = null;
				cDBManager = null;
				list2 = null;
				list = null;
				cTools = null;
				list3 = null;
				dataSet = null;
				dictionary = null;
			}
			return dataResponse;
		}
	}
}
