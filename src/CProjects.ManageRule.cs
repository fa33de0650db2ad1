/*
 * Applies one batch of rule edits taken from an input DataSet whose named tables carry removals,
 * additions and updates of rules, their attribute details and their custom characteristic details.
 * After the input check and ValidateManageRule pass, each change becomes SQL text appended to one
 * list in a fixed order: removals, new rules (whose fresh ids are first copied into their detail
 * rows), detail inserts, custom detail inserts, then updates. That list runs in a single
 * ExecuteSQL call. If it succeeds, each rule touched through its details gets a second batch that
 * refreshes ACT_DATE_MODE from a count query. Messages go to moBaton and the outcome is a
 * ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
	public partial class CProjects
	{
		/// <summary>
		/// Returns Success only when the input has rows, validation passes and each ExecuteSQL call
		/// made returns Success. This method adds its own message only for empty input, an unknown
		/// rule set or an exception. It also changes oDsInput: it adds RULE_ID to ADD_RULE_DTL and
		/// IS_PROCESSED to ADD_CUSTOM_RULE_DTL when they are missing, and fills RULE_ID cells, so
		/// the caller sees those edits afterwards. Every table read below must exist in the input,
		/// even if empty, because a missing name yields null and the exception ends in the catch.
		/// </summary>
		public CEnumerator.ReturnCode ManageRule(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CTools oCTools;
			// Starts as Failure so every early return reports failure without another assignment.
			CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
			List<string> parmValues = null;
			// Sequence number for new rules. It is read from the rule set when the set changes and
			// incremented by one after each insert.
			int slNo = 0;
			int max_id = 0;
			int ruleSetId = 0;
			// Filled by GetFieldValue for custom details; it stays -1 until a lookup succeeds.
			int dataType = -1;
			DateTime convertedDate;
			List<string> arrSQL = null;
			List<string> arrTableColumns = null;
			List<string> arrTableColumnSQL = null;
			string values = string.Empty;
			string statement = string.Empty;
			string customValues = string.Empty;
			string lovValues = string.Empty;
			// True here means no batch has failed yet. Only a failed ExecuteSQL sets it false, and
			// only true leads to Success.
			bool isError = true;
			CDBManager oCDBManager;
			DataTable dt = null;
			DataSet ds = null;
			DataRow[] dr = null;
			DataSet dsParms = null;
			DataSet dsRuleSetId = null;
			DataSet oDsRuleData = null;
			DataColumn oDc = null;
			DataSet dsRulesData = null;
			DataSet dsCharParms = null;
			// Ids of rules whose details were added or removed. Duplicates are allowed here and
			// are removed before the follow-up queries.
			List<int> lstAlertPriRuleIds = new List<int>();
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
				// No tables or no rows in the first table means nothing to do. A message is added
				// and Failure returned before any database work.
				if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, parmValues));
					return oReturnCode;
				}
				if (this.ValidateManageRule(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					return oReturnCode;
				}
				// Every statement is collected here in order and executed together later, so
				// nothing is written while the input is still being read.
				arrSQL = new List<string>();
				oCDBManager = new CDBManager(ref moBaton);
				oCTools = new CTools(ref moBaton);
				if (oDsInput.Tables["REMOVE_RULE"].Rows.Count > 0)
				{
					// Builds a comma list of distinct ids, e.g. rows 5, 5, 7 give "5,7", which is
					// the single parameter of statements 2091 and 2090. The loop below then adds
					// 2049 and 2048 once per row, including repeated ids.
					string[] values1 = (from row in oDsInput.Tables["REMOVE_RULE"].AsEnumerable() select "" + row.Field<int?>("RULE_ID")).Distinct().ToArray();
					values1 = values1.Where(removeValue => removeValue != null).ToArray();
					values = string.Join(",", values1);
					parmValues = new List<string>();
					parmValues.Add(values);
					arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2091, parmValues));
					arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2090, parmValues));
					for (int i = 0; i < oDsInput.Tables["REMOVE_RULE"].Rows.Count; i++)
					{
						parmValues = new List<string>();
						// Convert.ToInt32 throws on DBNull, so a row without RULE_ID ends the
						// method in the catch.
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_RULE"].Rows[i]["RULE_ID"]).ToString());
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2049, parmValues));
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2048, parmValues));
					}
				}
				if (oDsInput.Tables["REMOVE_RULE_DTL"].Rows.Count > 0)
				{
					// Each detail removal is keyed by rule and attribute. The rule id is kept for
					// the ACT_DATE_MODE refresh.
					for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_DTL"].Rows.Count; i++)
					{
						parmValues = new List<string>();
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["RULE_ID"]).ToString());
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"]).ToString());
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2053, parmValues));
						lstAlertPriRuleIds.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["RULE_ID"]));
					}
				}
				if (oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count > 0)
				{
					// Custom detail removal is keyed by characteristic, class, object type and
					// rule, and emits 2093 before 2092 for each row.
					for (int i = 0; i < oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count; i++)
					{
						parmValues = new List<string>();
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"]).ToString());
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"]).ToString());
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"]).ToString());
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"]).ToString());
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2093, parmValues));
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2092, parmValues));
						lstAlertPriRuleIds.Add(Convert.ToInt32(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"]));
					}
				}
				dt = new DataTable();
				if (oDsInput.Tables["ADD_RULE"].Rows.Count > 0)
				{
					// The column is added so new rule ids can be written into detail rows before
					// those rows are inserted further down.
					if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0 && !oDsInput.Tables["ADD_RULE_DTL"].Columns.Contains("RULE_ID"))
					{
						oDsInput.Tables["ADD_RULE_DTL"].Columns.Add("RULE_ID", typeof(int));
					}
					// Sorting keeps rows of one set adjacent, so the set's SL_NO is read once and
					// then counted up across its rules. Unsorted set ids 10, 12, 10 would read set
					// 10 twice and restart its numbering.
					oDsInput.Tables["ADD_RULE"].DefaultView.Sort = "RULE_SET_ID ASC";
					dt = oDsInput.Tables["ADD_RULE"].DefaultView.ToTable();
					for (int i = 0; i < dt.Rows.Count; i++)
					{
						// A lookup runs whenever the set id differs from the previous row's.
						// int.Parse throws on a non-numeric set id, which ends in the catch.
						if (ruleSetId != int.Parse(dt.Rows[i]["RULE_SET_ID"].ToString()))
						{
							int.TryParse(dt.Rows[i]["RULE_SET_ID"].ToString(), out ruleSetId);
							arrTableColumnSQL = new List<string>();
							parmValues = new List<string>();
							parmValues.Add(dt.Rows[i]["RULE_SET_ID"].ToString());
							arrTableColumnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 60, parmValues));
							dsRuleSetId = new DataSet();
							dsRuleSetId = oCDBManager.GetData(arrTableColumnSQL);
							// An unknown rule set stops the method at this point. Nothing
							// collected in arrSQL has been executed yet.
							if (dsRuleSetId == null || dsRuleSetId.Tables.Count == 0 || dsRuleSetId.Tables[0].Rows.Count == 0)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZRULE, 26, null, 1));
								return oReturnCode;
							}
							// The SL_NO read is used as-is for the first new rule of the set. For
							// example, 4 gives 4, 5 and 6 to three rules of that set in sorted
							// order.
							int.TryParse(dsRuleSetId.Tables[0].Rows[0]["SL_NO"].ToString(), out slNo);
						}
						// A new rule id is drawn for every ADD_RULE row, before its detail rows
						// are matched.
						max_id = this.GetNextId(CEnumerator.Project.Identifiers.OverlayRule);
						if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
						{
							// Detail rows are matched to this new rule by description, and also by
							// set id when the detail table has RULE_SET_ID. The description passes
							// through CompileSQL before it goes into the filter. Matched rows
							// receive max_id, so with no set column, a later rule with the same
							// description overwrites the earlier id.
							if (!oDsInput.Tables["ADD_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
							{
								dr = oDsInput.Tables["ADD_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "'");
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
							else
							{
								dr = oDsInput.Tables["ADD_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "' AND RULE_SET_ID = " + dt.Rows[i]["RULE_SET_ID"]);
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
						}
						// Custom details are matched only where RULE_ID IS NULL, so rows already
						// holding an id keep it. Object types 0 and 1 are matched in two passes
						// that assign the same id; rows of other object types get no id here.
						if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
						{
							if (!oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
							{
								dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "' AND RULE_ID IS NULL AND OBJECT_TYPE = 0");
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
							else
							{
								dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "' AND RULE_ID IS NULL AND RULE_SET_ID = " + dt.Rows[i]["RULE_SET_ID"] + "AND OBJECT_TYPE = 0");
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
							if (!oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
							{
								dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "' AND RULE_ID IS NULL AND OBJECT_TYPE = 1");
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
							else
							{
								dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(dt.Rows[i]["RULE_DESCRIPTION"].ToString()) + "' AND RULE_ID IS NULL AND RULE_SET_ID = " + dt.Rows[i]["RULE_SET_ID"] + "AND OBJECT_TYPE = 1");
								if (dr != null && dr.Length > 0)
								{
									for (int j = 0; j < dr.Length; j++)
									{
										dr[j]["RULE_ID"] = max_id;
									}
								}
							}
						}
						// One ORDER_RULE insert is built per ADD_RULE row from named parameters.
						// Each value is passed as text with its declared type.
						dsParms = new DataSet();
						CSQLManager.MakeParm(ref dsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, max_id.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, slNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Integer, dt.Rows[i]["RULE_SET_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, dt.Rows[i]["RULE_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "RULE_TEXT", CEnumerator.DBManager.DataTypes.String, dt.Rows[i]["RULE_TEXT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "COMPLETION_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Number, dt.Rows[i]["COMPLETION_PERCENTAGE_RULE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, dt.Rows[i]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, dt.Rows[i]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.String, dt.Rows[i]["RULE_TEXT_INTERNAL"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "APPLY_ONLY_WHILE_ROUTING", CEnumerator.DBManager.DataTypes.Integer, dt.Rows[i]["APPLY_ONLY_WHILE_ROUTING"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						CSQLManager.MakeParm(ref dsParms, "COMPLETION_CUST_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Number, dt.Rows[i]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						arrSQL.Add(CSQLManager.GetSQL("ORDER_RULE", dsParms));
						// Advances the sequence for the next rule of the same set.
						slNo++;
					}
				}
				// Only detail rows with a RULE_ID, either supplied or assigned above, are
				// inserted. Rows that matched no new rule are skipped without a message.
				if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_RULE_DTL"].Rows.Count; i++)
					{
						dsParms = new DataSet();
						if (oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref dsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
							CSQLManager.MakeParm(ref dsParms, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
							CSQLManager.MakeParm(ref dsParms, "ATTRIBUTE_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
							arrSQL.Add(CSQLManager.GetSQL("ORDER_RULE_DTLS", dsParms));
							lstAlertPriRuleIds.Add(Convert.ToInt32(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"]));
						}
					}
				}
				if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
				{
					// When added, the column gives 0 to all existing rows. Rows set to 1 below are
					// skipped by the loop, so each group of custom rows is inserted once.
					oDc = new DataColumn();
					oDc.ColumnName = "IS_PROCESSED";
					oDc.DataType = typeof(int);
					oDc.DefaultValue = 0;
					if (!oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("IS_PROCESSED"))
					{
						oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Add(oDc);
					}
					for (int i = 0; i < oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count; i++)
					{
						if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["IS_PROCESSED"].ToString().Equals("0"))
						{
							// Collects every row with the same class, characteristic, rule and
							// object type as the current one. That group becomes one custom rule
							// record with its own new id.
							dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"] + " AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"] + "AND RULE_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"] + "AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"]);
							if (dr != null && dr.Length > 0)
							{
								max_id = this.GetNextId(CEnumerator.Project.Identifiers.OverlayCustomRule);
								// The group's LOV ids, with nulls dropped, are joined for an IN
								// clause in query ATTR 43; e.g. 3, null, 8 give "3,8". With no LOV
								// ids, an empty string is passed, so the query filters only on
								// characteristic and class.
								Nullable<int>[] values2 = dr.Select(row => row.Field<Nullable<int>>("LOV_ID")).ToArray();
								values2 = values2.Where(removeValue => removeValue != null).ToArray();
								customValues = string.Join(",", values2);
								parmValues = new List<string>();
								parmValues.Add(Convert.ToInt32(dr[0]["CHAR_ID"]).ToString());
								parmValues.Add(Convert.ToInt32(dr[0]["CLASS_ID"]).ToString());
								if (customValues.Length > 0)
								{
									parmValues.Add(" AND LOV_ID IN (" + customValues + ")");
								}
								else
								{
									parmValues.Add(string.Empty);
								}
								lovValues = string.Empty;
								dsRulesData = new DataSet();
								dsRulesData = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ATTR, 43, parmValues));
								// Each LOV_VALUE is wrapped in the marker on both sides. Entries
								// whose value is empty or null become two bare markers and are
								// dropped, e.g. values A, empty, B leave two entries.
								if (dsRulesData != null && dsRulesData.Tables[0] != null && dsRulesData.Tables[0].Rows.Count > 0)
								{
									string[] tmp = dsRulesData.Tables[0].AsEnumerable().Select(row => "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOV_VALUE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
									tmp = tmp.Where(removeValue => removeValue != "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").ToArray();
									lovValues = string.Join(",", tmp);
								}
								dsParms = new DataSet();
								CSQLManager.MakeParm(ref dsParms, "CUSTOM_RULE_ID", CEnumerator.DBManager.DataTypes.Integer, max_id.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref dsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, dr[0]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref dsParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, dr[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref dsParms, "CHAR_ID", CEnumerator.DBManager.DataTypes.Integer, dr[0]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref dsParms, "CLASS_ID", CEnumerator.DBManager.DataTypes.Integer, dr[0]["CLASS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								CSQLManager.MakeParm(ref dsParms, "CONSIDER_ALL_LOV", CEnumerator.DBManager.DataTypes.Integer, dr[0]["CONSIDER_ALL_LOV"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
								// Only the group's first row decides the source of VALUE. With a
								// LOV_ID it is the joined LOV values with markers removed, e.g.
								// "A,B"; otherwise it is the row's own VALUE.
								if (dr[0]["LOV_ID"].ToString().Length > 0)
								{
									lovValues = lovValues.Replace("*_NCS_SINGLE_QUOTES_*", "");
									CSQLManager.MakeParm(ref dsParms, "VALUE", CEnumerator.DBManager.DataTypes.String, lovValues, CEnumerator.DBManager.DBOperators.EqualTo);
								}
								else
								{
									dsCharParms = new DataSet();
									CSQLManager.MakeParm(ref dsCharParms, "CHAR_ID", CEnumerator.DBManager.DataTypes.Integer, dr[0]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
									// The data type is read from CUSTOM_CHAR_MSTR for this
									// characteristic. For type code 3, the value is converted from
									// the client time zone to local time and written as yyyy/MM/dd
									// with en-US culture. A failed parse, another code or a failed
									// lookup keeps the raw value.
									if (oCDBManager.GetFieldValue("CUSTOM_CHAR_MSTR", "DATA_TYPE", ref dataType, dsCharParms) == CEnumerator.ReturnCode.Success)
									{
										if (dataType == 3)
										{
											if (DateTime.TryParse(CSQLManager.ConvertTimeZone(dr[0]["VALUE"].ToString(), moBaton.clientTimeZone, TimeZoneInfo.Local), out convertedDate))
											{
												CSQLManager.MakeParm(ref dsParms, "VALUE", CEnumerator.DBManager.DataTypes.String, convertedDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")), CEnumerator.DBManager.DBOperators.EqualTo);
											}
											else
											{
												CSQLManager.MakeParm(ref dsParms, "VALUE", CEnumerator.DBManager.DataTypes.String, dr[0]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
											}
										}
										else
										{
											CSQLManager.MakeParm(ref dsParms, "VALUE", CEnumerator.DBManager.DataTypes.String, dr[0]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
										}
									}
									else
									{
										CSQLManager.MakeParm(ref dsParms, "VALUE", CEnumerator.DBManager.DataTypes.String, dr[0]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
									}
								}
								// One custom detail insert is made per group. Its rule id is
								// recorded for the refresh.
								arrSQL.Add(CSQLManager.GetSQL("ORDER_RULE_CUSTOM_DTLS", dsParms));
								lstAlertPriRuleIds.Add(Convert.ToInt32(dr[0]["RULE_ID"]));
								// Only rows with a LOV_ID are marked processed, and each gets a
								// LOV link row only if query 43 returned that LOV id. Rows without
								// LOV_ID stay at 0, so the outer loop visits them again.
								for (int j = 0; j < dr.Length; j++)
								{
									if (dr[j]["LOV_ID"].ToString().Length > 0)
									{
										dr[j]["IS_PROCESSED"] = 1;
										DataRow[] dr1 = null;
										dr1 = dsRulesData.Tables[0].Select("LOV_ID = " + dr[j]["LOV_ID"]);
										if (dr1 != null && dr1.Length > 0)
										{
											dsParms = new DataSet();
											CSQLManager.MakeParm(ref dsParms, "CUSTOM_RULE_ID", CEnumerator.DBManager.DataTypes.Integer, max_id.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
											CSQLManager.MakeParm(ref dsParms, "LOV_ID", CEnumerator.DBManager.DataTypes.Integer, dr1[0]["LOV_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
											arrSQL.Add(CSQLManager.GetSQL("ORDER_RULE_CUSTOM_LOV_DTLS", dsParms));
										}
									}
								}
							}
						}
					}
				}
				// Each update builds its SET list only from non-null columns. A row whose listed
				// columns are all null emits no 1015 statement.
				if (oDsInput.Tables["UPDATE_RULE"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["UPDATE_RULE"].Rows.Count; i++)
					{
						dsParms = new DataSet();
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_DESCRIPTION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_TEXT"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "RULE_TEXT", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_TEXT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["COMPLETION_PERCENTAGE_RULE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "COMPLETION_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["UPDATE_RULE"].Rows[i]["COMPLETION_PERCENTAGE_RULE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["FORECAST_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["UPDATE_RULE"].Rows[i]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["PLAN_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["UPDATE_RULE"].Rows[i]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_TEXT_INTERNAL"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_TEXT_INTERNAL"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["APPLY_ONLY_WHILE_ROUTING"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "APPLY_ONLY_WHILE_ROUTING", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["UPDATE_RULE"].Rows[i]["APPLY_ONLY_WHILE_ROUTING"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["SL_NO"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["UPDATE_RULE"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["COMPLETION_CUST_PERCENTAGE_RULE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref dsParms, "COMPLETION_CUST_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["UPDATE_RULE"].Rows[i]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						}
						if (dsParms != null && dsParms.Tables.Count > 0 && dsParms.Tables[0].Rows.Count > 0)
						{
							statement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
							parmValues = new List<string>();
							parmValues.Add(statement);
							parmValues.Add(Convert.ToInt32(oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_ID"]).ToString());
							arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1015, parmValues));
						}
						if (oDsInput.Tables["UPDATE_RULE"].Rows[i]["SL_NO"] != DBNull.Value)
						{
							oDsRuleData = new DataSet();
							arrTableColumns = new List<string>();
							parmValues = new List<string>();
							parmValues.Add(Convert.ToInt32(oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_ID"]).ToString());
							arrTableColumns.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 62, parmValues));
							oDsRuleData = oCDBManager.GetData(arrTableColumns);
							if (oDsRuleData != null && oDsRuleData.Tables.Count > 0 && oDsRuleData.Tables[0].Rows.Count > 0 && !(oDsRuleData.Tables[0].Rows[0]["SL_NO"].ToString().Equals(oDsInput.Tables["UPDATE_RULE"].Rows[i]["SL_NO"])))
							{
								parmValues = new List<string>();
								parmValues.Add(oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_ID"].ToString());
								parmValues.Add(oDsInput.Tables["UPDATE_RULE"].Rows[i]["SL_NO"].ToString());
								parmValues.Add(oDsRuleData.Tables[0].Rows[0]["RULE_SET_ID"].ToString());
							}
						}
					}
				}
				// Every detail update sets ATTRIBUTE_VALUE keyed by rule and attribute. Unlike
				// rule updates, it is always emitted, even for an empty value.
				if (oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count; i++)
					{
						dsParms = new DataSet();
						CSQLManager.MakeParm(ref dsParms, "ATTRIBUTE_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						statement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
						parmValues = new List<string>();
						parmValues.Add(statement);
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["RULE_ID"]).ToString());
						parmValues.Add(Convert.ToInt32(oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"]).ToString());
						arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1018, parmValues));
					}
				}
				// A single call runs all collected statements. With an empty list, no call is made
				// and the method still counts as successful.
				if (arrSQL.Count > 0 && oCDBManager.ExecuteSQL(arrSQL) != CEnumerator.ReturnCode.Success)
				{
					isError = false;
				}
				// This step runs only if the main batch did not fail. For each distinct rule id,
				// query 252 returns CNT, which is written to ACT_DATE_MODE through the same 1015
				// update used for rule edits; e.g. ids 4, 4, 9 give two queries.
				if (isError && lstAlertPriRuleIds.Count > 0)
				{
					arrSQL = new List<string>();
					lstAlertPriRuleIds = lstAlertPriRuleIds.Distinct().ToList();
					for (int i = 0; i < lstAlertPriRuleIds.Count; i++)
					{
						ds = new DataSet();
						parmValues = new List<string>();
						parmValues.Add(lstAlertPriRuleIds[i].ToString());
						ds = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 252, parmValues));
						// A rule for which the query returns no row gets no refresh statement.
						if (ds != null && ds.Tables[0].Rows.Count > 0)
						{
							dsParms = new DataSet();
							CSQLManager.MakeParm(ref dsParms, "ACT_DATE_MODE", CEnumerator.DBManager.DataTypes.Integer, ds.Tables[0].Rows[0]["CNT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
							statement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
							parmValues = new List<string>();
							parmValues.Add(statement);
							parmValues.Add(lstAlertPriRuleIds[i].ToString());
							arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1015, parmValues));
						}
					}
					if (arrSQL.Count > 0 && oCDBManager.ExecuteSQL(arrSQL) != CEnumerator.ReturnCode.Success)
					{
						isError = false;
					}
				}
				// The only place Success is set, so an exception or any failed batch leaves
				// Failure.
				if (isError)
				{
					oReturnCode = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from a missing input table or an unconvertible id,
				// is reported with its message. Failure is then returned.
				parmValues = new List<string>();
				parmValues.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, parmValues));
			}
			finally
			{
				// Runs on every path, including the early returns, so each Enter diagnosis is
				// paired with an Exit.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				dt = null;
				ds = null;
				dr = null;
				dsParms = null;
				oDsRuleData = null;
				oDiagnostics = null;
				oCDBManager = null;
				parmValues = null;
				arrSQL = null;
				oCTools = null;
				arrTableColumnSQL = null;
				arrTableColumns = null;
				oDc = null;
				dsRulesData = null;
				dsCharParms = null;
				dsRuleSetId = null;
			}
			return oReturnCode;
		}
	}
}
