/*
 * Validates the DataSet inputs for several mail operations and builds the empty input layout for
 * internal mail. Each ValidateData method follows one pattern: record a diagnostic on entry,
 * reject a null DataSet, check the table count, pass each expected table to
 * CTools.ValidateInputDataTable, and return Success only when every check passed. Errors are
 * gathered in a local list and moved into the shared moBaton.Messages in the finally block, so
 * they are reported even when an exception cuts the checks short. GetSchemaInternalMail builds the
 * same four tables, with the same column names, that ValidateDataInternalMail checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CGlobal;
using static Wrench_Utilities.CMapper;
using Microsoft.Exchange.WebServices.Data;

#pragma warning disable IDE0017	// Simplify object initialization
#pragma warning disable IDE0028	// Simplify collection initialization
#pragma warning disable IDE1006	// Naming rule violation
#pragma warning disable CS0168  // Variable needed in catch block


namespace PelvaNix
{
	public partial class CMail
	{
		#region private methods

		/// <summary>
		/// Checks the four internal-mail tables. The result is Success only if all five flags end
		/// true: the table checks for main, internal recipients, external recipients and
		/// attachments, plus the per-process recipient rule.
		/// </summary>
		private ReturnCode ValidateDataInternalMail(DataSet odsInputData)
		{
			// The diagnostics object shares moBaton, so its Input and Output calls frame
			// everything this method records.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);

			Wrench_Utilities.CTools oTools = null;
			ReturnCode nRetVal = ReturnCode.Failure;
			List<CMessage> oMessages = null;
			DataRow[] odrArray;
			string sTableName = String.Empty;
			string sName = String.Empty;
			string sValues = String.Empty;
			// Each flag starts false, so a table whose check never runs counts as failed.
			bool bIsMAIN_ok = false;
			bool bIsMAIL_RECIPIENTS_INTERNAL_ok = false;
			bool bIsMAIL_RECIPIENTS_EXTERNAL_ok = false;
			bool bIsMAIL_ATTACHMENT_EXTERNAL_ok = false;

			// Unlike the table flags, this starts true and only a process with no recipient turns
			// it false.
			bool bIsRecipientOk = true;
			int nProcessId = 0;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();

					// The message is only recorded here; the flow still goes on to the per-table
					// checks, which decide the result.
					if (odsInputData.Tables.Count < 4)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					oTools = new Wrench_Utilities.CTools(ref moBaton);

					sTableName = "INPUT_MAIN";//Main
					// sValues lists the table's columns and sName a subset of them, both as
					// comma-separated text handed to ValidateInputDataTable.
					sValues = "PROCESS_ID,SUBJECT,MESSAGE,OBJECT_ID,OBJECT_TYPE,PRIORITY,OPERATION_ID,EXT_MAIL_TYPE,SUB_OPERATION_ID,ACCESS_KEY,ACCESS_KEY_TYPE";
					sName = "PROCESS_ID,OPERATION_ID,EXT_MAIL_TYPE";
					// oMessages is passed by ref, so messages from this and the later table checks
					// all land in the one list that the finally block flushes.
					bIsMAIN_ok = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null);

					if (bIsMAIN_ok)
					{

						//Exclude validating objects for EDMS mail
						odrArray = odsInputData.Tables["INPUT_MAIN"].Select("OPERATION_ID<>3");
						// Only checked when INPUT_MAIN itself passed, because the filter below
						// reads its OPERATION_ID, OBJECT_ID and OBJECT_TYPE columns.
						if(odrArray != null && odrArray.Length > 0)
						{
							// CopyToDataTable throws on an empty row set, so it runs only when the
							// filter above matched at least one row.
							DataTable odt = odrArray.CopyToDataTable();
							// Example: rows with OPERATION_ID 1 and 3, where only the operation 3
							// row lacks OBJECT_ID; the copy holds just the operation 1 row,
							// nothing matches, and bIsMAIN_ok stays true.
							odrArray = odt.Select("OBJECT_ID IS NULL OR OBJECT_TYPE IS NULL");
							if (odrArray != null && odrArray.Length != 0)
							{
								bIsMAIN_ok = false;
								// The list was already created above, so this guard does not
								// change the flow here.
								if (oMessages == null)
								{
									oMessages = new List<CMessage>();
								}
								oMessages.Add(CMsgManager.GetMessage(Modules.Mail, 250, null, CEnumerator.Severity.Error));
							}
						}

					}
					

					// Recipient tables pass null for the subset list, unlike INPUT_MAIN.
					sTableName = "INPUT_MAIL_RECIPIENTS_INTERNAL";//Recipents 
					sValues = "PROCESS_ID,LOGIN_NAME,MAIL_MODE,SL_NO";
					bIsMAIL_RECIPIENTS_INTERNAL_ok = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, null, null);

					sTableName = "INPUT_MAIL_RECIPIENTS_EXTERNAL";//Recipents 
					sValues = "PROCESS_ID,EXTERNAL_MAIL_ID,MAIL_MODE,SL_NO";
					bIsMAIL_RECIPIENTS_EXTERNAL_ok = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, null, null);
					// Both recipient tables must have passed before their PROCESS_ID columns are
					// queried.
					if (bIsMAIL_RECIPIENTS_INTERNAL_ok && bIsMAIL_RECIPIENTS_EXTERNAL_ok)
					{
						//Every mail should have atleast 1 recipient
						for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
						{
							// Rows whose PROCESS_ID does not parse as an Int32 are skipped and
							// never fail this check.
							if(Int32.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out nProcessId))
							{
								// A process passes if either recipient table holds a row with its
								// id. Example: main ids 5 and 7, internal rows for 5 only, no
								// external rows; 5 passes, 7 matches nothing in both.
								if (odsInputData.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Select("PROCESS_ID=" + nProcessId.ToString()).Length < 1
									&& odsInputData.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Select("PROCESS_ID=" + nProcessId.ToString()).Length < 1)
								{
									// The loop does not stop here, so message 251 is added once
									// for every process without recipients.
									bIsRecipientOk = false;
									if (oMessages == null)
									{
										oMessages = new List<CMessage>();
									}
									oMessages.Add(CMsgManager.GetMessage(Modules.Mail, 251, null, CEnumerator.Severity.Error));
								}
							}
						}

					}

					// The attachment table is checked whatever happened above, so its messages are
					// collected too.
					sTableName = "INPUT_MAIL_ATTACHMENT";
					sValues = "PROCESS_ID,IDOC_ID,REV_NO,DOC_ASSODOC";
					bIsMAIL_ATTACHMENT_EXTERNAL_ok = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, null, null);

					// All five flags are required; a failure in any one table leaves the result at
					// Failure.
					if (bIsMAIN_ok && bIsMAIL_RECIPIENTS_INTERNAL_ok && bIsMAIL_RECIPIENTS_EXTERNAL_ok && bIsRecipientOk && bIsMAIL_ATTACHMENT_EXTERNAL_ok)
					{
						nRetVal = ReturnCode.Success;
					}
				}
				else
				{
					// A null DataSet writes straight to moBaton.Messages, since no local list
					// exists yet.
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}

			}
			catch (System.Exception oEx)
			{
				// Only the exception text is stored; messages gathered before the throw are still
				// flushed in finally.
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				
				// The flush happens in finally so it also runs on the exception path.
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}
				// The Output diagnostic is recorded on every path, matching the Input call at the
				// start.
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				odrArray = null;
				oDiag = null;
				oTools = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Checks only INPUT_MAIN, with PROCESS_ID as the subset, and returns Success when that
		/// single table passes.
		/// </summary>
		private ReturnCode ValidateDataExternalMail(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = CEnumerator.ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					// Here only a DataSet with no tables raises message 21, since a single table
					// is expected.
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,MAIL_ID,LOGIN_NAME,EXT_MAIL_TYPE,SEND_RECEIVE,ACCESS_KEY,ACCESS_KEY_TYPE";
					sName = "PROCESS_ID";

					// The result follows this one call; message 21 above does not by itself force
					// Failure.
					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = CEnumerator.ReturnCode.Success;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Same shape as the external-mail check, but the INPUT_MAIN column list differs.
		/// </summary>
		private ReturnCode ValidateDataTestMail(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = CEnumerator.ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,MAIL_ID,LOGIN_NAME,FROM_EMAIL_ID,FROM_EMAIL_PWD,ACCESS_KEY,ACCESS_KEY_TYPE";
					sName = "PROCESS_ID";

					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = CEnumerator.ReturnCode.Success;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Checks the INPUT_MAIN table for a batch mail request.
		/// </summary>
		private ReturnCode ValidateDataBatchMail(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					//-----------------------------
					//Verifying Main table passed
					//-----------------------------
					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,BATCH_MAIL_ID,SUBJECT,MESSAGE,ACCESS_KEY,ACCESS_KEY_TYPE";
					// Both PROCESS_ID and BATCH_MAIL_ID are in the subset handed to the table
					// check.
					sName = "PROCESS_ID,BATCH_MAIL_ID";

					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = ReturnCode.Success;
					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Checks a two-column INPUT_MAIN for a delete request.
		/// </summary>
		private ReturnCode ValidateDataDeleteMail(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					//-----------------------------
					//Verifying Main table passed
					//-----------------------------
					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,MAIL_ID";
					// Here the subset equals the full column list.
					sName = "PROCESS_ID,MAIL_ID";

					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = ReturnCode.Success;
					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Checks INPUT_MAIN for a folder change, with every listed column also in the subset.
		/// </summary>
		private ReturnCode ValidateDataChangeMailFolder(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					//-----------------------------
					//Verifying Main table passed
					//-----------------------------
					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,MAIL_ID,FOLDER_ID";
					sName = "PROCESS_ID,MAIL_ID,FOLDER_ID";

					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = ReturnCode.Success;
					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Checks INPUT_MAIN for a fetch request; the date, server id and folder name columns are
		/// listed but left out of the subset.
		/// </summary>
		private ReturnCode ValidateDataFetchMail(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = ReturnCode.Failure;

			List<CMessage> oMessages = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					if (odsInputData.Tables.Count == 0)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					//-----------------------------
					//Verifying Main table passed
					//-----------------------------
					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,MAIL_FROM_DATE,MAIL_TO_DATE,MAIL_SERVER_UID,FOLDER_NAME";
					sName = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";

					if (oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null))
					{
						nRetVal = ReturnCode.Success;
					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				oDiag = null;
			}

			return nRetVal;
		}
		
		/// <summary>
		/// Checks two tables, INPUT_MAIN and INPUT_MAIL_DETAILS, and returns Success only when both
		/// pass.
		/// </summary>
		private ReturnCode ValidateDataDeleteFromMailServer(DataSet odsInputData)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			ReturnCode nRetVal = ReturnCode.Failure;

			List<CMessage> oMessages = null;
			List<string> osParams = null;

			string sName = string.Empty;
			string sTableName = string.Empty;
			string sValues = string.Empty;
			bool bIsValidData = false;
			bool bIsValidMail = false;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);

				if (odsInputData != null)
				{
					oMessages = new List<CMessage>();
					// Two tables are expected here, so fewer than two raises message 21, while the
					// flow still continues.
					if (odsInputData.Tables.Count < 2)
					{
						oMessages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 21, null, Severity.Error));
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

					//-----------------------------
					//Verifying Main table passed
					//-----------------------------
					sTableName = "INPUT_MAIN";
					sValues = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";
					sName = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";

					// The first result is stored rather than tested at once, so the second table
					// is still checked and its messages collected.
					bIsValidData = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null);

					sTableName = "INPUT_MAIL_DETAILS";
					sValues = "PROCESS_ID, MAIL_SERVER_UID";
					sName = "PROCESS_ID, MAIL_SERVER_UID";

					bIsValidMail = oTools.ValidateInputDataTable(Modules.UILSDChecks, ref oMessages, ref odsInputData, sTableName, sValues, sName, null);

					if (bIsValidData && bIsValidMail)
					{
						nRetVal = ReturnCode.Success;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 2));
				}
			}
			catch (System.Exception oEx)
			{
				// Unlike the other methods, the exception text is passed as a parameter to message
				// 1 instead of being added raw.
				osParams = new List<string>();
				osParams.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UILSDChecks, 1, osParams));
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				oMessages = null;
				osParams = null;
				oDiag = null;
			}

			return nRetVal;
		}

		/// <summary>
		/// Builds an empty DataSet with the four internal-mail tables and their typed columns, for
		/// use as the input layout.
		/// </summary>
		private DataSet GetSchemaInternalMail()
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			DataSet odsResultSet = new DataSet();
			DataTable odtProcess = null;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Input);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				// The same local variable is reused for each table; once a table is added to the
				// DataSet, the DataSet holds it.
				odtProcess = new DataTable();

				odtProcess.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref odtProcess, "PROCESS_ID", DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref odtProcess, "SUBJECT", DBManager.DataTypes.String, true);
				oTools.AddInputDataColumn(ref odtProcess, "MESSAGE", DBManager.DataTypes.String, true);
				oTools.AddInputDataColumn(ref odtProcess, "OBJECT_ID", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "OBJECT_TYPE", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "PRIORITY", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "OPERATION_ID", DBManager.DataTypes.Number);
				// This column alone passes extra arguments: false, false and the text "0".
				oTools.AddInputDataColumn(ref odtProcess, "EXT_MAIL_TYPE", DBManager.DataTypes.Number, false, false, "0");
				oTools.AddInputDataColumn(ref odtProcess, "SUB_OPERATION_ID", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "ACCESS_KEY", DBManager.DataTypes.String, true);
				oTools.AddInputDataColumn(ref odtProcess, "ACCESS_KEY_TYPE", DBManager.DataTypes.Number, true);
				// OBJECT_SUB_ID is part of the layout but is not in the column list that
				// ValidateDataInternalMail checks.
				oTools.AddInputDataColumn(ref odtProcess, "OBJECT_SUB_ID", DBManager.DataTypes.Number, true);
				odsResultSet.Tables.Add(odtProcess);

				odtProcess = new DataTable();
				odtProcess.TableName = "INPUT_MAIL_RECIPIENTS_INTERNAL";
				oTools.AddInputDataColumn(ref odtProcess, "PROCESS_ID", DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref odtProcess, "LOGIN_NAME", DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref odtProcess, "MAIL_MODE", DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref odtProcess, "SL_NO", DBManager.DataTypes.Number, true);
				odsResultSet.Tables.Add(odtProcess);

				odtProcess = new DataTable();
				odtProcess.TableName = "INPUT_MAIL_RECIPIENTS_EXTERNAL";
				// Every column in the external recipient table passes true, unlike the internal
				// table, where only SL_NO does.
				oTools.AddInputDataColumn(ref odtProcess, "PROCESS_ID", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "EXTERNAL_MAIL_ID", DBManager.DataTypes.String, true);
				oTools.AddInputDataColumn(ref odtProcess, "MAIL_MODE", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "SL_NO", DBManager.DataTypes.Number, true);
				odsResultSet.Tables.Add(odtProcess);
				
				odtProcess = new DataTable();
				odtProcess.TableName = "INPUT_MAIL_ATTACHMENT";
				oTools.AddInputDataColumn(ref odtProcess, "PROCESS_ID", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "IDOC_ID", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "REV_NO", DBManager.DataTypes.Number, true);
				oTools.AddInputDataColumn(ref odtProcess, "DOC_ASSODOC", DBManager.DataTypes.Number, true);
				odsResultSet.Tables.Add(odtProcess);

				// A DataTable primary key forbids duplicate or null values, so each INPUT_MAIN row
				// needs its own PROCESS_ID. The recipient and attachment tables have no key and
				// can hold many rows per process.
				odsResultSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsResultSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
				
			}
			catch (System.Exception oEx)
			{
				// On an exception the partly built DataSet is still returned, holding whichever
				// tables were added before the throw.
				moBaton.Messages.Add(oEx.Message);
			}
			finally
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.Output);
				odtProcess = null;
				oDiag = null;
			}

			return odsResultSet;
		}		

		#endregion
	}
}
