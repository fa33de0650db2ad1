/*
 * Checks two project operations before they run: reopening a project, and adding or removing
 * user–discipline assignments on an order. Each operation has two methods. A shape check hands the
 * table and column lists to CTools.ValidateInputDataTable. A business check runs that shape check
 * first, then reads the project row and related counts through CDBManager and CSQLManager. All
 * four methods report problems by adding messages to the shared moBaton collection. They return
 * g_NCS_SUCCESS only when every check passes and g_NCS_ERROR otherwise, turning any exception into
 * a message instead of rethrowing it. Each call is bracketed by start and end diagnosis calls on a
 * CDiagnostics built from moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CProjects
	{
#region METHODS

#region VALIDATE

		/// <summary>
		/// Shape check for a reopen request. INPUT_MAIN must carry PROCESS_ID, ORDER_ID and
		/// REOPEN_REMARKS, with the same list passed as both the not-null and the required columns.
		/// The result is success only when ValidateInputDataTable returns true.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataReopenProject(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			// Starts as error so that every early return and the catch path report failure unless
			// the validator call switches it to success.
			CEnumerator.ReturnCode enmReturnValue = CEnumerator.ReturnCode.g_NCS_ERROR;
			string strTablesToCheck = string.Empty;
			string strNotNullColumns = string.Empty;
			string strRequiredColumns = string.Empty;
			List<CMessage> lstMsgs = null;
			List<string> lstReplaceValues = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_STARTS);

				if (oDsInput != null)
				{
					// A DataSet with no tables is rejected with generic message 36 before any
					// table is looked up by name.
					if (oDsInput.Tables.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_GENERIC, 36, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
						return enmReturnValue;
					}

					CTools oTools = new CTools(ref moBaton);
					// Validator messages collect in this local list and are copied into moBaton
					// only in the finally block, so they still reach the caller if an exception
					// ends the try.
					lstMsgs = new List<CMessage>();

					//INPUT_MAIN
					strTablesToCheck = "INPUT_MAIN";
					strNotNullColumns = "PROCESS_ID,ORDER_ID,REOPEN_REMARKS";
					strRequiredColumns = "PROCESS_ID,ORDER_ID,REOPEN_REMARKS";

					if (oTools.ValidateInputDataTable(CEnumerator.Modules.g_NCS_PROJECT,
														ref lstMsgs,
														ref oDsInput,
														strTablesToCheck,
														strNotNullColumns,
														strRequiredColumns,
														null))
					{
						enmReturnValue = CEnumerator.ReturnCode.g_NCS_SUCCESS;
					}
				}
				else
				{
					// A null DataSet gets project message 2 and returns error without touching
					// CTools.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
					return enmReturnValue;
				}
			}
			catch (Exception oExp)
			{
				lstReplaceValues = new List<string>();
				lstReplaceValues.Add(oExp.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 1, lstReplaceValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
			}
			finally
			{
				// Runs on every exit path, including the early returns, so messages gathered
				// before an exception are not lost.
				if (lstMsgs != null && lstMsgs.Count > 0) { moBaton.Messages.AddRange(lstMsgs); }
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_ENDS); oDiagnostics = null;
				strTablesToCheck = null; strRequiredColumns = null;
				lstMsgs = null; lstReplaceValues = null;
			}
			return enmReturnValue;
		}

		/// <summary>
		/// Decides whether the order named in INPUT_MAIN may be reopened. Missing input throws, and
		/// the catch turns that into message 1 carrying the exception text. The method then runs
		/// the shape check and loads the project row. After that, the security level, the revised
		/// status and, for enquiries, the availability of a next revision number can each block
		/// success.
		/// </summary>
		private CEnumerator.ReturnCode ValidateReopenProject(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CEnumerator.ReturnCode enmReturnValue = CEnumerator.ReturnCode.g_NCS_ERROR;
			DataSet dsProjectCheck = null, dsProjectRevisionCheck = null;
			string strColumns = string.Empty;
			List<string> lstReplaceValues = null, lstParams = null;
			int intOrderID = -1, intRevisedStatus = -1, intInternalRevisionNumber = -1;
			// Begins true, and each failing rule below sets it false without returning, so one
			// call can add several messages (for example both a status message and message 28).
			bool blnCheckRevision = true;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_STARTS);

				oDBManager = new CDBManager(ref moBaton);

				// The throw lands in this method's own catch, so the caller sees an error return
				// plus message 1, not an exception.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{ throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 2, null)); }

				// Shape errors have already been added to moBaton by the shape check, so this only
				// stops further work.
				if (ValidateDataReopenProject(oDsInput) == CEnumerator.ReturnCode.g_NCS_ERROR)
				{ return enmReturnValue; }

				// On a non-numeric ORDER_ID, int.TryParse sets intOrderID to 0 (overwriting the
				// -1), and order 0 is what gets queried and security-checked.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderID);

				lstParams = new List<string>();
				lstParams.Add(intOrderID.ToString());

				dsProjectCheck = new DataSet();
				strColumns = " ORDER_ID,PROJECT_ENQUIRY,GENO_KEY,INT_REV_NO,ORDER_STATUS,REV_SERIES_ID";
				// Project query 1 with the order id as its only parameter, narrowed by
				// FilterFields to the listed columns; the later steps read ORDER_STATUS,
				// PROJECT_ENQUIRY, INT_REV_NO and REV_SERIES_ID from its first row.
				dsProjectCheck = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_PROJECT, 1, lstParams), strColumns));

				// No matching project row gives message 245 and an immediate error, before the
				// security and status checks.
				if (dsProjectCheck == null || dsProjectCheck.Tables.Count < 1 || dsProjectCheck.Tables[0].Rows.Count < 1)
				{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 245, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); return enmReturnValue; }

				//USER SECURITY CHECK BEGIN

				CSecurity oSecurity = new CSecurity(ref moBaton);
				// Only the administrator access level keeps the flag set. Any other level clears
				// it without adding a message here, and the later checks still run and may add
				// their own messages.
				if (oSecurity.CheckSecurity(CEnumerator.Objects.g_NCS_OBJECT_PROJECT, intOrderID, CEnumerator.Project.Security.g_NCS_PROJECT_REOPEN, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.g_NCS_SECURITY_ADMINISTRATOR)
				{ blnCheckRevision = false; }

				//USER SECURITY CHECK END

				int.TryParse(dsProjectCheck.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out intRevisedStatus);
				// The order must already be in the revised status to be reopened. Otherwise the
				// message depends on the record type: 268 for an enquiry, 269 for anything else.
				if (intRevisedStatus != (int)CEnumerator.Project.ReviseStatus.g_NCS_PROJECT_REVISED)
				{
					// PROJECT_ENQUIRY is compared as text with the integer value of the enquiry
					// enum turned into a string, so only an exact textual match counts as an
					// enquiry.
					if (dsProjectCheck.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.g_NCS_ENQUIRY).ToString())) { moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 268, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); }
					else { moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 269, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); }

					blnCheckRevision = false;
				}

				//Validating maximum number of revision is reached or not
				if (dsProjectCheck.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.g_NCS_ENQUIRY).ToString()))
				{
					// The revision-limit check applies to enquiries only. The next number is
					// INT_REV_NO + 1; for example, a stored 3 makes the lookup ask for internal
					// revision 4 within the same REV_SERIES_ID. A non-numeric INT_REV_NO parses as
					// 0, so revision 1 is looked up.
					int.TryParse(dsProjectCheck.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intInternalRevisionNumber);

					dsProjectRevisionCheck = new DataSet();
					// Both filters use the equality operator, so the row count below counts series
					// detail rows matching this series and the next revision number together.
					CSQLManager.MakeParm(ref dsProjectRevisionCheck, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.g_NCS_DBMAN_DATATYPE_LITCHAR, (intInternalRevisionNumber + 1).ToString(), CEnumerator.DBManager.DBOperators.g_NCS_DBMAN_OPERATION_EQ);
					CSQLManager.MakeParm(ref dsProjectRevisionCheck, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.g_NCS_DBMAN_DATATYPE_LITCHAR, dsProjectCheck.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.g_NCS_DBMAN_OPERATION_EQ);

					// Zero matching rows in REV_SERIES_DTL_MSTR means the series offers no further
					// revision: message 28 is added and the flag is cleared.
					if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", dsProjectRevisionCheck) == 0)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 28, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnCheckRevision = false; }
				}
				// Success needs every earlier rule to have left the flag set: administrator
				// access, revised status and, for enquiries, an available next revision.
				if (blnCheckRevision) { enmReturnValue = CEnumerator.ReturnCode.g_NCS_SUCCESS; }
			}
			catch (Exception oExp)
			{
				lstReplaceValues = new List<string>();
				lstReplaceValues.Add(oExp.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 1, lstReplaceValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_ENDS); oDiagnostics = null;
				oDBManager = null; dsProjectCheck = null; dsProjectRevisionCheck = null;
				lstParams = null; strColumns = null; lstReplaceValues = null;
			}
			return enmReturnValue;
		}

		/// <summary>
		/// Shape check for user–discipline changes. The DataSet needs at least three tables.
		/// INPUT_MAIN must have PROCESS_ID and ORDER_ID. ADD_USER_DISCIPLINE and
		/// REMOVE_USER_DISCIPLINE always pass PROCESS_ID, LOGIN_NAME and DISCIPLINE_CODE as
		/// not-null columns, but pass them as required columns only when that table has rows. All
		/// three validator calls run even after one fails, so messages for every table are gathered
		/// in one pass.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataManageUserDisciplie(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode enmReturnValue = CEnumerator.ReturnCode.g_NCS_ERROR;
			string strTablesToCheck = string.Empty;
			string strNotNullColumns = string.Empty;
			string strRequiredColumns = string.Empty;
			List<CMessage> lstMsg = null;
			List<string> lstReplaceValues = null;
			bool blnIsInputMainCompleted = false, blnIsAddDisciplineCompleted = false, blnIsRemoveUserDisciplineCompleted = false;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_STARTS);

				if (oDsInput != null)
				{
					lstMsg = new List<CMessage>();
					// Fewer than three tables fails with generic message 36, before any table is
					// checked by name.
					if (oDsInput.Tables.Count < 3)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_GENERIC, 36, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
						return enmReturnValue;
					}

					CTools oTools = new CTools(ref moBaton);

					//INPUT_MAIN
					strTablesToCheck = "INPUT_MAIN";
					strNotNullColumns = "PROCESS_ID,ORDER_ID";
					strRequiredColumns = "PROCESS_ID,ORDER_ID";

					blnIsInputMainCompleted = oTools.ValidateInputDataTable(CEnumerator.Modules.g_NCS_PROJECT,
															ref lstMsg,
															ref oDsInput,
															strTablesToCheck,
															strNotNullColumns,
															strRequiredColumns,
															null);

					//ADD_USER_DISCIPLINE
					strTablesToCheck = "ADD_USER_DISCIPLINE";
					strNotNullColumns = "PROCESS_ID,LOGIN_NAME,DISCIPLINE_CODE";
					// DataTableCollection's string indexer returns null for an unknown name, so a
					// missing table takes the else branch just like an empty one and is validated
					// with an empty required list.
					if (oDsInput.Tables["ADD_USER_DISCIPLINE"] != null && oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count > 0)//not mandetory
					{ strRequiredColumns = "PROCESS_ID,LOGIN_NAME,DISCIPLINE_CODE"; }
					else
					{ strRequiredColumns = string.Empty; }

					blnIsAddDisciplineCompleted = oTools.ValidateInputDataTable(CEnumerator.Modules.g_NCS_PROJECT,
															ref lstMsg,
															ref oDsInput,
															strTablesToCheck,
															strNotNullColumns,
															strRequiredColumns,
															null);

					//REMOVE_USER_DISCIPLINE
					strTablesToCheck = "REMOVE_USER_DISCIPLINE";
					strNotNullColumns = "PROCESS_ID,LOGIN_NAME,DISCIPLINE_CODE";
					// Same optional rule as the add table: required columns are enforced only when
					// there are removal rows to check.
					if (oDsInput.Tables["REMOVE_USER_DISCIPLINE"] != null && oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count > 0)//not mandetory
					{ strRequiredColumns = "PROCESS_ID,LOGIN_NAME,DISCIPLINE_CODE"; }
					else
					{ strRequiredColumns = string.Empty; }

					blnIsRemoveUserDisciplineCompleted = oTools.ValidateInputDataTable(CEnumerator.Modules.g_NCS_PROJECT,
															ref lstMsg,
															ref oDsInput,
															strTablesToCheck,
															strNotNullColumns,
															strRequiredColumns,
															null);

					// All three tables must pass; one failing table is enough to return error
					// while still reporting the others' messages.
					if (blnIsInputMainCompleted && blnIsAddDisciplineCompleted && blnIsRemoveUserDisciplineCompleted)
					{ enmReturnValue = CEnumerator.ReturnCode.g_NCS_SUCCESS; }
				}
				else
				{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); }
			}
			catch (Exception oExp)
			{
				lstReplaceValues = new List<string>();
				lstReplaceValues.Add(oExp.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 1, lstReplaceValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
			}
			finally
			{
				if (lstMsg != null && lstMsg.Count > 0) { moBaton.Messages.AddRange(lstMsg); }
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_ENDS);
				oDiagnostics = null; lstMsg = null;
				strNotNullColumns = null; lstReplaceValues = null;
			}
			return enmReturnValue;
		}

		/// <summary>
		/// Business check for adding and removing user disciplines on one order. It runs the shape
		/// check, then refuses changes when the project is in revised status. Added pairs are then
		/// checked against the database: the logins must exist, the discipline codes must exist and
		/// no pair may be assigned already. Removed pairs must all be assigned already. Failing
		/// rules clear blnIsValidationSuccess and add messages but do not stop later checks. An
		/// empty result set returns at once.
		/// </summary>
		private CEnumerator.ReturnCode ValidateManageUserDiscipline(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CEnumerator.ReturnCode enmReturnValue = CEnumerator.ReturnCode.g_NCS_ERROR;
			DataSet dsManageUserDiscipline = null;
			string strColumn = string.Empty;
			List<string> lstReplaceValues = null, lstParams = null, lstSqlBanks = null;
			string strDisciplineCodes = string.Empty, strLoginName = string.Empty, strWhereClause = string.Empty;
			bool blnIsValidationSuccess = true;
			int intOrderStatus = 0, intProjectEnquiry = 0;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_STARTS);

				oDBManager = new CDBManager(ref moBaton);

				if (oDsInput == null || oDsInput.Tables.Count < 3 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{ throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 2, null)); }

				if (ValidateDataManageUserDisciplie(oDsInput) == CEnumerator.ReturnCode.g_NCS_ERROR)
				{ return enmReturnValue; }

				if (oDBManager == null) { oDBManager = new CDBManager(ref moBaton); }

				lstParams = new List<string>();
				lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

				dsManageUserDiscipline = new DataSet();
				strColumn = "PROJECT_ENQUIRY,ORDER_STATUS";
				// Same project query as the reopen check, reduced to PROJECT_ENQUIRY and
				// ORDER_STATUS. If no row comes back, the status check is skipped rather than
				// failing.
				dsManageUserDiscipline = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_PROJECT, 1, lstParams), strColumn));

				if(dsManageUserDiscipline != null && dsManageUserDiscipline.Tables.Count > 0 && dsManageUserDiscipline.Tables[0].Rows.Count > 0)
                {
					int.TryParse(dsManageUserDiscipline.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out intOrderStatus);
					int.TryParse(dsManageUserDiscipline.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out intProjectEnquiry);
                    // A revised order cannot have its disciplines changed: message 379 for a
                    // project record, 380 for anything else.
                    if (intOrderStatus == (int)CEnumerator.Project.ReviseStatus.g_NCS_PROJECT_REVISED)
					{
						lstReplaceValues = new List<string>();
						if (intProjectEnquiry == (int)CEnumerator.Project.ProjectEnquiry.g_NCS_PROJECT)
						{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 379, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); }
						else { moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 380, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); }

						blnIsValidationSuccess = false;
					}
                }

				if (oDsInput.Tables["ADD_USER_DISCIPLINE"] != null && oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count > 0)
				{
					// Builds three strings from the add rows, each value wrapped in the
					// *_NCS_SINGLE_QUOTES_* marker with an N prefix. These are a comma list of
					// discipline codes, a comma list of login names and an OR-joined list of
					// (LOGIN_NAME=… AND DISCIPLINE_CODE=…) pairs. Duplicates are kept, so rows
					// (u1,D1) and (u2,D1) put D1 into the code list twice.
					strDisciplineCodes = string.Join(",", oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("DISCIPLINE_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray());
					strLoginName = string.Join(",", oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").ToArray());
					strWhereClause = string.Join(" OR ", oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => "(LOGIN_NAME=" + "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + "AND DISCIPLINE_CODE=" + "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("DISCIPLINE_CODE") + "*_NCS_SINGLE_QUOTES_*" + ")").ToArray());

					dsManageUserDiscipline = new DataSet();
					lstSqlBanks = new List<string>();

					// User login name check
					lstParams = new List<string>();
					lstParams.Add(strLoginName);
					// Common query 8 receives the login list; its first row's COUNT is later
					// compared with the number of distinct input logins.
					lstSqlBanks.Add(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_COMMON, 8, lstParams));

					//Discipline check
					lstParams = new List<string>();
					lstParams.Add(strWhereClause);
					lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
					// Project query 19 receives the pair clause and the order id; the same query
					// is reused for removals below.
					lstSqlBanks.Add(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_PROJECT, 19, lstParams));

					// Discipline code check
					lstParams = new List<string>();
					lstParams.Add(strDisciplineCodes);
					lstSqlBanks.Add(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_COMMON, 28, lstParams));

					// The checks below read Tables[0], [1] and [2] as the results of the login,
					// assignment and discipline queries, in the order they were added to
					// lstSqlBanks, so reordering that list changes which count each check sees.
					dsManageUserDiscipline = oDBManager.GetData(lstSqlBanks);

					// Only the first result table is tested for presence. An empty result gives
					// generic message 26 and returns at once, skipping the removal checks.
					if (dsManageUserDiscipline == null || dsManageUserDiscipline.Tables.Count < 1 || dsManageUserDiscipline.Tables[0].Rows.Count < 1)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_GENERIC, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); return enmReturnValue; }

					// Distinct input logins versus the login query's COUNT, compared as strings.
					// For example, rows for u1, u1 and u2 give 2, so the database must report 2
					// known logins or message 290 is added.
					if (oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(dsManageUserDiscipline.Tables[0].Rows[0]["COUNT"].ToString()) == false)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 290, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnIsValidationSuccess = false; ; }

					// Detects repeated pairs inside the input itself. Two (u1,D1) rows give 1
					// distinct pair against 2 rows, so message 351 is added.
					if (oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME") + row.Field<string>("DISCIPLINE_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count.ToString()) == false)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 351, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnIsValidationSuccess = false; ; }

					// A COUNT above zero means at least one requested pair is already assigned on
					// this order; it reuses message 351. int.Parse throws on non-numeric text,
					// which ends in the catch with message 1.
					if (int.Parse(dsManageUserDiscipline.Tables[1].Rows[0]["COUNT"].ToString()) > 0)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 351, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnIsValidationSuccess = false; ; }

					// Distinct input discipline codes versus the discipline query's COUNT; any
					// mismatch (an unknown code, for example) adds message 320.
					if (oDsInput.Tables["ADD_USER_DISCIPLINE"].AsEnumerable().Select(row => row.Field<string>("DISCIPLINE_CODE")).Distinct().ToArray().Length.ToString().Equals(dsManageUserDiscipline.Tables[2].Rows[0]["COUNT"].ToString()) == false)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 320, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnIsValidationSuccess = false; ; }
				}

				if (oDsInput.Tables["REMOVE_USER_DISCIPLINE"] != null && oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count > 0)
				{
					// Removal pairs are built the same way as the add clause and checked with
					// project query 19 against the same order id.
					strWhereClause = string.Join(" OR ", oDsInput.Tables["REMOVE_USER_DISCIPLINE"].AsEnumerable().Select(row => "(LOGIN_NAME=" + "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + "AND DISCIPLINE_CODE=" + "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("DISCIPLINE_CODE") + "*_NCS_SINGLE_QUOTES_*" + ")").ToArray());

					dsManageUserDiscipline = new DataSet();
					lstSqlBanks = new List<string>();

					// User discipline check
					lstParams = new List<string>();
					lstParams.Add(strWhereClause);
					lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
					lstSqlBanks.Add(CSQLManager.GetSQL(CEnumerator.Modules.g_NCS_PROJECT, 19, lstParams));

					// Replaces the add results; only the first table of this new result is read.
					dsManageUserDiscipline = oDBManager.GetData(lstSqlBanks);

					if (dsManageUserDiscipline == null || dsManageUserDiscipline.Tables.Count < 1 || dsManageUserDiscipline.Tables[0].Rows.Count < 1)
					{ moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_GENERIC, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); return enmReturnValue; }

					// Every distinct removal pair must already exist. For example, removing
					// (u1,D1) and (u2,D2) when only the first is assigned gives COUNT 1 against 2
					// distinct pairs, so message 97 is added.
					if (oDsInput.Tables["REMOVE_USER_DISCIPLINE"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME") + row.Field<string>("DISCIPLINE_CODE")).Distinct().ToArray().Length.ToString().Equals(dsManageUserDiscipline.Tables[0].Rows[0]["COUNT"].ToString()) == false)
					{
						lstParams = new List<string>();
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 97, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null); blnIsValidationSuccess = false;
					}
				}
				// Success needs the status, add and remove checks all to have left the flag set.
				if (blnIsValidationSuccess) { enmReturnValue = CEnumerator.ReturnCode.g_NCS_SUCCESS; }
			}
			catch (Exception oExp)
			{
				lstReplaceValues = new List<string>();
				lstReplaceValues.Add(oExp.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.g_NCS_PROJECT, 1, lstReplaceValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.g_NCS_MSG_ERROR, null, CEnumerator.ReturnCode.g_NCS_ERROR, null);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.g_NCS_DIAGNOSIS_ENDS);

				oDiagnostics = null;
				oDBManager = null; dsManageUserDiscipline = null;
				lstParams = null; lstSqlBanks = null; lstReplaceValues = null;
				strDisciplineCodes = null; strLoginName = null; strWhereClause = null; strColumn = null;
			}
			return enmReturnValue;
		}
#endregion
#endregion

	}
}
