/*
 * Validates and applies changes to the document and meeting templates linked to an order. Callers
 * pass a DataSet with an INPUT_MAIN row carrying ORDER_ID, plus optional add and remove tables of
 * TEMPLATE_ID rows. GetSchemaManageMeetingTemplates builds the empty meeting version of that
 * shape. Each public Manage method first runs its private Validate method, which queries the
 * database, records any problems as messages on moBaton and returns Error unless every check
 * passed. Only after that does the Manage method build one batch of removal statements followed by
 * addition statements and run it through a single ExecuteSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

using static Wrench_Shared.CEnumerator;


namespace PelvaNix
{
	/// <summary>
	/// Contains methods related to all Project operations.
	/// </summary>
	public partial class CProjects
	{
		/// <summary>
		/// Checks a document-template request before ManageDocTemplates writes anything. After the
		/// data-level check, every later check runs even when an earlier one has failed, so the
		/// caller receives all messages at once. The lbAssignOrderProjectTemplates flag collects
		/// the outcome, and only a flag that is still true yields Success.
		/// </summary>
		private ReturnCode ValidateManageDocTemplates(DataSet oDsInput)
		{
			var lofDiag = new CDiagnostics(ref moBaton);
			CDBManager lof_Manager = null;
			ReturnCode loRtn = ReturnCode.Error;

			List<string> loSQL = null;
			List<string> loStrParams = null;

			string sAddList = string.Empty;
			string sRemoveList = string.Empty;
			List<string> saAddDocTemplates = new List<string>();
			List<string> saRemoveDocTemplates = null;

			DataSet lofDs = null;
			DataTable loDT = null;

			int iOrderId = -1;
			int rv = -1;
			int loTmplAssignedCount = -1;
			int loINMEnquiryCount = 0;
			bool lbAssignOrderProjectTemplates = true;

			int lnOrderCount = 0;

			string loTmplListForChangeStatus = string.Empty;

			DataSet lofDsResult = null; 

			try
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
				lof_Manager = new CDBManager(ref moBaton);

				// The shape check throws, and the catch below turns the exception into message 1
				// carrying its text and returns Error. The finally block still logs the diagnostic
				// exit. At least three tables are required, although only INPUT_MAIN is inspected
				// here.
				if (oDsInput == null || oDsInput.Tables.Count < 3 ||
				   !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, 2));
				}

				// Only an explicit Error from the data-level check stops here; any other return
				// code lets validation continue.
				if (ValidateDataManageDocTemplates(oDsInput) == ReturnCode.Error)
				{
					return loRtn;
				}

				// Check Project status
				Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
				// If ORDER_ID is empty or not numeric, TryParse leaves iOrderId at 0. The status
				// query is then skipped, and the later queries receive "0" as the order.
				if (iOrderId > 0)
				{
					if (lof_Manager == null)
					{
						lof_Manager = new CDBManager(ref moBaton);
					}

					loStrParams = new List<string>();
					loStrParams.Add(iOrderId.ToString());

					lofDsResult = new DataSet();
					// The query from BizLogic 1 is narrowed to these two columns before it runs.
					loTmplListForChangeStatus = "PROJECT_ENQUIRY,ORDER_STATUS";

					lofDsResult = lof_Manager.GetData(
						CSQLManager.FilterFields(
							CSQLManager.GetSQL(Modules.BizLogic, 1, loStrParams),
							loTmplListForChangeStatus
						)
					);

					if (lofDsResult != null && lofDsResult.Tables.Count > 0 && lofDsResult.Tables[0].Rows.Count > 0)
					{
						// lnOrderCount receives the ORDER_STATUS value. A status of 1 blocks the
						// change, and the message chosen depends on whether PROJECT_ENQUIRY is
						// also 1 (message 379) or not (message 380).
						Int32.TryParse(lofDsResult.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out lnOrderCount);
						Int32.TryParse(lofDsResult.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out loINMEnquiryCount);


						if (lnOrderCount == 1)
						{
							loSQL = new List<string>();

							if (loINMEnquiryCount == 1)
							{
								moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 379, null)
								);
							}
							else
							{
								moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 380, null)
								);
							}

							lbAssignOrderProjectTemplates = false;
						}
					}
				}


				if (oDsInput.Tables.Contains("ADD_DOC_TEMPLATES") && oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count > 0)
				{
					//Input IDs from Inputmain

					for (int i = 0; i < oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count; i++)
					{
						saAddDocTemplates.Add(Convert.ToString(oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows[i]["TEMPLATE_ID"]));
					}

					 // The IDs are joined into one comma-separated parameter; for example, rows 5,
					 // 7 and 7 give "5,7,7".
					 sAddList = string.Join(",", saAddDocTemplates);

					loSQL = new List<string>();
					loStrParams = new List<string>();

					loStrParams.Add(sAddList.ToString());
					loSQL.Add(
						CSQLManager.GetSQL(Modules.SRCLogic, 30, loStrParams)
					);

					// Check the number of templates are available for add
					loStrParams.Add(iOrderId.ToString());
					loSQL.Add(
						CSQLManager.GetSQL(Modules.BizLogic, 22, loStrParams)
					);

					// Both queries go to one GetData call; the first query's COUNT is read from
					// Tables[0] and the second's from Tables[1].
					lofDs = lof_Manager.GetData(loSQL);

					if (lofDs != null && lofDs.Tables.Count > 0 && lofDs.Tables[0].Rows.Count > 0)
					{
						//Validate count of TEMPLATE ids from DB.
						Int32.TryParse(lofDs.Tables[0].Rows[0]["COUNT"].ToString(), out loTmplAssignedCount);

						loDT = new DataTable();
						// ToTable(true, ...) keeps only distinct TEMPLATE_ID values, so the first
						// query's COUNT is compared with the number of unique IDs. For rows 5, 7
						// and 7 the expected count is 2.
						loDT = oDsInput.Tables["ADD_DOC_TEMPLATES"].DefaultView.ToTable(true, "TEMPLATE_ID");

						if (loTmplAssignedCount != loDT.Rows.Count)
						{
							moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 315, null)
								);

							lbAssignOrderProjectTemplates = false;
						}
						//Validate count of docs to add to the table.
						Int32.TryParse(lofDs.Tables[1].Rows[0]["COUNT"].ToString(), out rv);
						if (rv > 0)
						{
							moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 348, null)
								);

							lbAssignOrderProjectTemplates = false;
						}

						// Duplicates in the add table fail on their own. Rows 5, 7 and 7 give 2
						// distinct IDs against 3 rows, so message 348 is added even when both
						// database checks passed.
						if (loDT.Rows.Count != oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count)
						{
							moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 348, null)
								);

							lbAssignOrderProjectTemplates = false;
						}
					}
				}

				if (oDsInput.Tables.Contains("REMOVE_DOC_TEMPLATES") && oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count > 0)
				{
					//Input IDs from Inputmain
					saRemoveDocTemplates = new List<string>();
					for (int j = 0; j < oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count; j++)
					{
						saRemoveDocTemplates.Add(Convert.ToString(oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows[j]["TEMPLATE_ID"]));
					}

					// The removal list is passed with the order ID to the same query 22 used for
					// additions.
					sRemoveList = string.Join(",", saRemoveDocTemplates);

					lofDs = new DataSet();
					loSQL = new List<string>();
					loStrParams = new List<string>();

					// Check which templates are available for update 
					loStrParams.Add(sRemoveList);
					loStrParams.Add(iOrderId.ToString());
					loSQL.Add(
						CSQLManager.GetSQL(Modules.BizLogic, 22, loStrParams)
					);

					lofDs = lof_Manager.GetData(loSQL);

					if (lofDs != null && lofDs.Tables.Count > 0 && lofDs.Tables[0].Rows.Count > 0)
					{

						rv = -1;
						// This branch compares against the raw row count, not the distinct count,
						// so with rows 4 and 4 the query's COUNT must be 2 to pass.
						Int32.TryParse(lofDs.Tables[0].Rows[0]["COUNT"].ToString(), out rv);

						//Validate count of TEMPLATE ids from DB. 
						if (rv != oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count)
						{
							moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 315, null)
								);

							lbAssignOrderProjectTemplates = false;
						}
					}
				}

				// Reached only without an exception; any failed check above has already cleared
				// the flag and left loRtn at Error.
				if (lbAssignOrderProjectTemplates)
				{
					loRtn = ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				loStrParams = new List<string>();
				loStrParams.Add(ex.Message);

				moBaton.Messages.Add(
					CMsgManager.GetMessage(Modules.BizLogic, 1, loStrParams), "", -1, -1, ""
				);

				return loRtn;
			}
			finally
			{
				// Exit logging runs on every path, including the early return after the data check
				// and the return in the catch.
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
				lof_Manager = null;
				loSQL = null;
				loStrParams = null;
				lofDiag = null;
				lofDs = null;
				sAddList = null;
				loDT = null;
				saAddDocTemplates = null;
				sRemoveList = string.Empty;
				saRemoveDocTemplates = null;
				lofDsResult = null;
			}

			return loRtn;
		}

		/// <summary>
		/// Applies document-template changes for the order once ValidateManageDocTemplates passes.
		/// It returns Error for bad input, failed validation or a failed batch; Success when the
		/// batch ran; and SuccessWithNoChange when neither list produced a statement.
		/// </summary>
		public ReturnCode ManageDocTemplates(DataSet oDsInput)
		{
			ReturnCode loRtn = ReturnCode.Error;

			var lofDiag = new CDiagnostics(ref moBaton);
			CDBManager lof_Manager = null;
			List<string> loSQL = null;
			List<string> loStrParams = null;

			DataSet lofDs = null;
			int iOrderId = -1;

			try
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
				lof_Manager = new CDBManager(ref moBaton);

				// The same shape check runs before validation, so malformed input ends in message
				// 1 through the catch without querying the database.
				if (oDsInput == null || oDsInput.Tables.Count < 3 ||
				   !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, 2));
				}

				if (ValidateManageDocTemplates(oDsInput) == ReturnCode.Error)
				{
					return loRtn;
				}

				// iOrderId is parsed again here, and it is 0 when ORDER_ID is not numeric.
				Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
				
				loSQL = new List<string>();
				
				// Removal statements are queued before addition statements, so they run first
				// within the single batch.
				if (oDsInput.Tables.Contains("REMOVE_DOC_TEMPLATES") && oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count; i++)
					{
						loStrParams = new List<string>();

						loStrParams.Add(iOrderId.ToString());
						loStrParams.Add(oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString());

						// Each removal is its own statement from BizLogic 2032, taking the order
						// ID first and the template ID second.
						loSQL.Add(CSQLManager.GetSQL(Modules.BizLogic, 2032, loStrParams));
					}
				}

				if (oDsInput.Tables.Contains("ADD_DOC_TEMPLATES") && oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count; i++)
					{
						lofDs = new DataSet();

						// Each addition gets a fresh parameter DataSet holding ORDER_ID and
						// TEMPLATE_ID as INT equality parameters. GetSQL builds one statement for
						// ORDER_DOC_TEMPLATES from it, so two add rows produce two statements.
						CSQLManager.MakeParm(ref lofDs, "ORDER_ID", DBManager.DataTypes.INT, iOrderId.ToString(), DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref lofDs, "TEMPLATE_ID", DBManager.DataTypes.INT, oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString(), DBManager.DBOperators.Equal);
						
						loSQL.Add(CSQLManager.GetSQL("ORDER_DOC_TEMPLATES", lofDs));
					}
				}

				if (loSQL.Count > 0)
				{
					// The whole batch goes through one ExecuteSQL call; a failure adds Common
					// message 26 and returns Error.
					if (lof_Manager.ExecuteSQL(loSQL) != ReturnCode.Success)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26));
						return loRtn;
					}
					else
					{
						loRtn = ReturnCode.Success;
					}
				}
				else
				{
					// Reached when both lists are absent or empty, for example when three tables
					// are present but the add and remove tables have no rows.
					loRtn = ReturnCode.SuccessWithNoChange;
				}
			}
			catch (Exception ex)
			{
				loStrParams = new List<string>();
				loStrParams.Add(ex.Message);

				moBaton.Messages.Add(
					CMsgManager.GetMessage(Modules.BizLogic, 1, loStrParams), "", -1, -1, ""
				);

				return loRtn;
			}
			finally
			{
				lof_Manager = null;
				loSQL = null;
				loStrParams = null;
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
				lofDiag = null;
				loStrParams = null;

				lofDs = null;
			}

			return loRtn;
		}

		#region "Manage Meeting Templates"

		/// <summary>
		/// Builds the empty input DataSet for ManageMeetingTemplates. INPUT_MAIN has PROCESS_ID and
		/// ORDER_ID, and the add and remove tables each have PROCESS_ID and TEMPLATE_ID, all typed
		/// INT. Its three tables meet the minimum table count that the Manage and Validate methods
		/// demand. There is no catch, so an exception reaches the caller after the exit is logged.
		/// </summary>
		public DataSet GetSchemaManageMeetingTemplates()
		{
			var lofDiag = new CDiagnostics(ref moBaton);

			DataSet lofDs = null;
			DataTable loDT = null;

			try
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

				CTools lofTools = new CTools(ref moBaton);

				lofDs = new DataSet();

				// INPUT_MAIN
				loDT = new DataTable();
				loDT.TableName = "INPUT_MAIN";
				lofTools.AddInputDataColumn(ref loDT, "PROCESS_ID", DBManager.DataTypes.INT);
				lofTools.AddInputDataColumn(ref loDT, "ORDER_ID", DBManager.DataTypes.INT);
				lofDs.Tables.Add(loDT);

				// ADD_MEETING_TEMPLATES
				loDT = new DataTable();
				loDT.TableName = "ADD_MEETING_TEMPLATES";
				lofTools.AddInputDataColumn(ref loDT, "PROCESS_ID", DBManager.DataTypes.INT);
				lofTools.AddInputDataColumn(ref loDT, "TEMPLATE_ID", DBManager.DataTypes.INT);
				lofDs.Tables.Add(loDT);

				// REMOVE_MEETING_TEMPLATES
				loDT = new DataTable();
				loDT.TableName = "REMOVE_MEETING_TEMPLATES";
				lofTools.AddInputDataColumn(ref loDT, "PROCESS_ID", DBManager.DataTypes.INT);
				lofTools.AddInputDataColumn(ref loDT, "TEMPLATE_ID", DBManager.DataTypes.INT);
				lofDs.Tables.Add(loDT);

				// set primary key
				lofDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { lofDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
				lofDiag = null;
				loDT = null;
			}

			return lofDs;
		}

		/// <summary>
		/// Applies meeting-template changes the same way ManageDocTemplates applies document ones.
		/// It uses ValidateManageMeetingTemplates, removal query 2144 and ORDER_MEETING_TEMPLATES,
		/// and has the same three outcomes: Error, Success and SuccessWithNoChange.
		/// </summary>
		public ReturnCode ManageMeetingTemplates(DataSet oDsInput)
		{
			ReturnCode loRtn = ReturnCode.Error;

			var lofDiag = new CDiagnostics(ref moBaton);
			CDBManager lof_Manager = null;
			List<string> loSQL = null;
			List<string> loStrParams = null;

			DataSet lofDs = null;
			int iOrderId = -1;

			try
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
				lof_Manager = new CDBManager(ref moBaton);

				if (oDsInput == null || oDsInput.Tables.Count < 3 ||
				   !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, 2));
				}

				if (ValidateManageMeetingTemplates(oDsInput) == ReturnCode.Error)
				{
					return loRtn;
				}

				Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

				loSQL = new List<string>();

				// Removals are queued before additions, each removal taking the order ID and then
				// the template ID.
				if (oDsInput.Tables.Contains("REMOVE_MEETING_TEMPLATES") && oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Count; i++)
					{
						loStrParams = new List<string>();

						loStrParams.Add(iOrderId.ToString());
						loStrParams.Add(oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString());

						loSQL.Add(CSQLManager.GetSQL(Modules.BizLogic, 2144, loStrParams));
					}
				}

				if (oDsInput.Tables.Contains("ADD_MEETING_TEMPLATES") && oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Count; i++)
					{
						lofDs = new DataSet();

						// A fresh parameter set per row gives one ORDER_MEETING_TEMPLATES
						// statement for each add row.
						CSQLManager.MakeParm(ref lofDs, "ORDER_ID", DBManager.DataTypes.INT, iOrderId.ToString(), DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref lofDs, "TEMPLATE_ID", DBManager.DataTypes.INT, oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString(), DBManager.DBOperators.Equal);

						loSQL.Add(CSQLManager.GetSQL("ORDER_MEETING_TEMPLATES", lofDs));
					}
				}

				if (loSQL.Count > 0)
				{
					// One ExecuteSQL call runs the whole batch; a failure adds Common message 26
					// and returns Error.
					if (lof_Manager.ExecuteSQL(loSQL) != ReturnCode.Success)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26));
						return loRtn;
					}
					else
					{
						loRtn = ReturnCode.Success;
					}
				}
				else
				{
					loRtn = ReturnCode.SuccessWithNoChange;
				}
			}
			catch (Exception ex)
			{
				loStrParams = new List<string>();
				loStrParams.Add(ex.Message);

				moBaton.Messages.Add(
					CMsgManager.GetMessage(Modules.BizLogic, 1, loStrParams), "", -1, -1, ""
				);

				return loRtn;
			}
			finally
			{
				lof_Manager = null;
				loSQL = null;
				loStrParams = null;
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
				lofDiag = null;
				loStrParams = null;

				lofDs = null;
			}

			return loRtn;
		}

		/// <summary>
		/// Differs from the document validation in several ways. The data check must return
		/// QueryInputDataValidationSucced rather than merely avoid Error. There is no order-status
		/// check and no database check on removals. The only database check is that query 234
		/// counts none of the added templates for the order.
		/// </summary>
		private ReturnCode ValidateManageMeetingTemplates(DataSet oDsInput)
		{
			var lofDiag = new CDiagnostics(ref moBaton);
			CDBManager lof_Manager = null;
			ReturnCode loRtn = ReturnCode.Error;

			List<string> loSQL = null;
			List<string> loStrParams = null;

			string sAddList = string.Empty;
			List<string> saAddDocTemplates = new List<string>();
			List<string> saRemoveDocTemplates = null;

			DataSet lofDs = null;

			int iOrderId = -1;
			int rv = -1;
			bool lbAssignOrderProjectTemplates = true;

			try
			{
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
				lof_Manager = new CDBManager(ref moBaton);

				if (oDsInput == null || oDsInput.Tables.Count < 3 ||
				   !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, 2));
				}

				if (ValidateDataManageMeetingTemplates(oDsInput) != ReturnCode.QueryInputDataValidationSucced)
				{
					return loRtn;
				}

				Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
				
				// Removal IDs are gathered only to filter the add list below.
				if (oDsInput.Tables.Contains("REMOVE_MEETING_TEMPLATES") && oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Count > 0)
				{
					//Input IDs from Inputmain
					saRemoveDocTemplates = new List<string>();
					for (int i = 0; i < oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Count; i++)
					{
						saRemoveDocTemplates.Add(Convert.ToString(oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows[i]["TEMPLATE_ID"]));
					}
				}

				if (oDsInput.Tables.Contains("ADD_MEETING_TEMPLATES") && oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Count > 0)
				{
					//Input IDs from Inputmain

					for (int i = 0; i < oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Count; i++)
					{
						// An ID that appears in both lists is left out of the check. With add rows
						// 3 and 8 and remove row 8, only "3" is sent to query 234.
						if (saRemoveDocTemplates == null || (saRemoveDocTemplates != null && !saRemoveDocTemplates.Contains(Convert.ToString(oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows[i]["TEMPLATE_ID"]))))
						{
							saAddDocTemplates.Add(Convert.ToString(oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows[i]["TEMPLATE_ID"]));
						}
					}

					sAddList = string.Join(",", saAddDocTemplates);

					loSQL = new List<string>();
					loStrParams = new List<string>();

					loStrParams.Add(sAddList.ToString());
					loStrParams.Add(iOrderId.ToString());
					loSQL.Add(
						CSQLManager.GetSQL(Modules.BizLogic, 234, loStrParams)
					);

					// Check the number of templates are available for update
					
					lofDs = lof_Manager.GetData(loSQL);

					if (lofDs != null && lofDs.Tables.Count > 0 && lofDs.Tables[0].Rows.Count > 0)
					{
						//Validate count of docs to add to the table.
						Int32.TryParse(lofDs.Tables[0].Rows[0]["COUNT"].ToString(), out rv);
						// A COUNT above zero adds message 349 and blocks the change; a missing or
						// unparsable COUNT leaves rv at 0 and passes.
						if (rv > 0)
						{
							moBaton.Messages.Add(
									CMsgManager.GetMessage(Modules.BizLogic, 349, null)
								);

							lbAssignOrderProjectTemplates = false;
						}
					}
				}

				if (lbAssignOrderProjectTemplates)
				{
					loRtn = ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				loStrParams = new List<string>();
				loStrParams.Add(ex.Message);

				moBaton.Messages.Add(
					CMsgManager.GetMessage(Modules.BizLogic, 1, loStrParams), "", -1, -1, ""
				);

				return loRtn;
			}
			finally
			{
				// Exit logging runs on every path, including the early return when the data check
				// does not succeed.
				lofDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
				lof_Manager = null;
				loSQL = null;
				loStrParams = null;
				lofDiag = null;
				lofDs = null;
				sAddList = null;
				saAddDocTemplates = null;
				saRemoveDocTemplates = null;
			}

			return loRtn;
		}

		#endregion
	}
}
