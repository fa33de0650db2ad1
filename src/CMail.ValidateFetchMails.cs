/*
 * Validates input and mail settings, and reruns the harvest of one external mail. The retry path
 * has three steps: GetSchemaRetryFailedExternalMail describes the INPUT_MAIN table,
 * ValidateDataRetryFailedExternalMail checks input against that shape, and RetryFailedExternalMail
 * runs two SQL statements for the mail id and then passes a new harvest row to MailOperations. Two
 * lookup methods find a sender address and decrypted password for transmittal release, one from a
 * project or document and one from a transmittal type. ValidateFetchMails checks server settings,
 * access rights and sender configuration. Problems are recorded in the shared moBaton messages
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CMail
{
		#region Retry Failed External Mail

		#region Input Schema
		/// <summary>
		/// Builds an empty INPUT_MAIN table with two Int columns, PROCESS_ID and MAIL_ID, which
		/// callers fill and then pass to ValidateDataRetryFailedExternalMail.
		/// </summary>
		private DataSet GetSchemaRetryFailedExternalMail()
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

			// Create Datasets
			DataSet odsSchema = new DataSet();
			
			DataTable odtInput = null;
			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				CTools oTools = new CTools(ref moBaton);
				//---------------------------------------
				//Build input Main Schema.
				//---------------------------------------
				odtInput = new DataTable();
				odtInput.TableName = "INPUT_MAIN";
				//input Columns
				oTools.AddInputDataColumn(ref odtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
				oTools.AddInputDataColumn(ref odtInput, "MAIL_ID", CEnumerator.DBManager.DataTypes.Int, true);

				odsSchema.Tables.Add(odtInput);
				// The primary key is PROCESS_ID alone, so adding two rows with the same PROCESS_ID
				// is rejected, even when their MAIL_ID values differ.
				odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[]
															{
																odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
															};
			}
			catch (Exception ex)
			{
				// The exception is only recorded, so the caller may receive a DataSet without an
				// INPUT_MAIN table.
				moBaton.Messages.Add(ex.Message);
			}
			finally
			{
				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

				//----------
				//Release Memory.
				//----------
				odtInput = null;
				oDiagnosis = null;
			}
			return odsSchema;
		}


		/// <summary>
		/// Validate Input Data
		/// </summary>
		/// <param name="odsInputData">Dataset consisting meta data for input fields</param>
		private CEnumerator.ReturnCode ValidateDataRetryFailedExternalMail(DataSet odsInputData)
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

			//return code
			CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unsuccessful;

			// Collects validation messages locally; the finally block copies them into moBaton, so
			// they are kept even after an exception.
			List<CMessage> oaMessage = null;

			//Temps
			string sInputTableName = string.Empty;
			string sKey = string.Empty;
			string sType = string.Empty;

			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				if (odsInputData != null)
				{
					oaMessage = new List<CMessage>();


					#region "Initial Validation"

					// No Metadata
					if (odsInputData.Tables.Count == 0)
					{
						// An empty DataSet only adds a message here; the return code still depends
						// on ValidateInputDataTable below.
						oaMessage.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 21, null, 1));
					}
					#endregion "Initial validation"


					#region "Data Type validations"

					CTools oTools = new CTools(ref moBaton);
					//*****************************
					// DATA TYPE VALIDATIONS
					//input
					sInputTableName = "INPUT_MAIN";
					// Key and type lists name the same two columns, comma-separated, and are
					// passed unchanged to ValidateInputDataTable.
					sKey = "PROCESS_ID,MAIL_ID";
					sType = "PROCESS_ID,MAIL_ID";

					// Only a true result from this call turns the return code to Successful; every
					// other path keeps Unsuccessful.
					if (oTools.ValidateInputDataTable(CEnumerator.Modules.AUS, ref oaMessage, ref odsInputData, sInputTableName, sKey, sType, null))
					{
						iReturn = CEnumerator.ReturnCode.Successful;
					}

					#endregion "Data Type validations"
				}
				else
				{
					// A null DataSet is reported straight to moBaton, not through oaMessage.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 2));
				}
			}
			catch (Exception ex)
			{
				moBaton.Messages.Add(ex.Message);
			}
			finally
			{
				// Copies the messages only when there are any, so moBaton receives no empty batch.
				if (oaMessage != null && oaMessage.Count > 0)
				{
					moBaton.Messages.AddRange(oaMessage);
				}

				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

				oaMessage = null;
				oDiagnosis = null;
			}
			return iReturn;
		}
		#endregion  Input Schema

		/// <summary>
		/// Retry a failed external mail
		/// </summary>
		/// <param name="oDsInput">Dataset consisting input data</param>
		private CEnumerator.ReturnCode RetryFailedExternalMail(ref DataSet oDsInput)
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unsuccessful;

			//Temps
			List<string> oParamList = null;
			DataSet odsDocData = new DataSet();
			List<string> saSQL = null;
			// -1 is the value before parsing; TryParse overwrites it, with 0 on failure.
			int _iMailId = -1;

			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				if (oDsInput == null || oDsInput.Tables.Count < 1 )
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 2));
					return iReturn; 
				}
				// Only the first INPUT_MAIN row is used. A DBNull MAIL_ID becomes an empty string
				// and fails to parse. If INPUT_MAIN has no rows, Rows[0] throws and the catch
				// records the message.
				if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out _iMailId))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 2));
					return iReturn;
				}

				CDBManager oDBManager = new CDBManager(ref moBaton);
				oParamList = new List<string>();
				oParamList.Add(_iMailId.ToString());
			

				saSQL = new List<string>();
				// Both statements take the same single parameter, the mail id, and are sent
				// together in one ExecuteSQL call.
				saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.AUS, 1016, oParamList));
				saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.AUS, 1017, oParamList));

				
				// If the statements fail, the method reports a PRO-module message and stops before
				// any harvest is attempted.
				if (oDBManager.ExecuteSQL(saSQL) != CEnumerator.ReturnCode.Successful)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRO, 26));
					return iReturn;
				}

				DataRow odrRow;
				// The harvest row is added only when the schema is returned, but MailOperations
				// below runs either way. Without the row it receives an empty INPUT_MAIN.
				if (GetInputSchema(CEnumerator.Mail.Operations.MailHarvet, ref odsDocData) != CEnumerator.ReturnCode.Unsuccessful)
				{
					odrRow = odsDocData.Tables["INPUT_MAIN"].NewRow();
					odrRow["PROCESS_ID"] = 1;
					odrRow["MAIL_ID"] = _iMailId;
					odrRow["EXT_MAIL_TYPE"] = 1;
					odrRow["SEND_RECEIVE"] = 0; 
					odsDocData.Tables["INPUT_MAIN"].Rows.Add(odrRow);
					
				}

				// The result of the harvest operation becomes this method's return code.
				iReturn = MailOperations(CEnumerator.Mail.Operations.MailHarvet, ref odsDocData);
			}
			catch (Exception ex)
			{
				moBaton.Messages.Add(ex.Message);
			}
			finally
			{
				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oDiagnosis = null;
			}
			return iReturn;
		}
		#endregion Retry Failed External Mail

		#region Common Methods
		/// <summary>
		/// Get From Email related information to the object
		/// </summary>
		/// <param name="iObjectId">Object Id from which mail should be fetched</param>
		/// <param name="iObjectType">Object Type from which mail should be fetched</param>
		/// <param name="iOperationId">Operation Id for which mail should be fetched</param>
		/// <param name="sFromEmailAddress">Returns From Email Address</param>
		/// <param name="sFromEmailPassword">Returns From Email Password</param>
		private CEnumerator.ReturnCode ManageFromEmailAddress(int iObjectId, int iObjectType, int iOperationId, ref string sFromEmailAddress, ref string sFromEmailPassword, ref int iUseGenoMailIdForExtMails)
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unsuccessful;
			CCryptography sCryptography;
			List<string> oParamList = null;
			List<string> saSQL = null;
			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				
				
				// Any operation other than TransmittalRelease returns Successful at once and
				// leaves all ref outputs unchanged. GetHashCode on these enum values gives their
				// integer value for comparison.
				if (iOperationId != CEnumerator.Mail.Operations.TransmittalRelease.GetHashCode())
				{
					return CEnumerator.ReturnCode.Successful;
				}

				// Only project and document objects are looked up. Other types fall through to
				// Successful with the outputs untouched.
				if (iObjectType == CEnumerator.Objects.Project.GetHashCode() || iObjectType == CEnumerator.Objects.Document.GetHashCode())
				{
					saSQL = new List<string>();
					DataSet odsEmailAccount = new DataSet();
					oParamList = new List<string>();
					oParamList.Add(iObjectId.ToString());
					saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADM, 258, oParamList));

					odsEmailAccount = oDBManager.GetData(saSQL, false);

					if (odsEmailAccount != null && odsEmailAccount.Tables.Count > 0  && odsEmailAccount.Tables[0].Rows.Count > 0)
					{
						// TryParse sets the flag to 0 when the column is empty or not a number. In
						// that case the address and password keep their incoming values, and the
						// flag is overwritten with 0.
						int.TryParse(odsEmailAccount.Tables[0].Rows[0]["USE_GENO_EMAIL_ID_FOR_EXT_MAILS"].ToString(), out iUseGenoMailIdForExtMails);

						if (iUseGenoMailIdForExtMails == 1)
						{
							sFromEmailAddress = odsEmailAccount.Tables[0].Rows[0]["IN_MAIL_ID"].ToString();
							sFromEmailPassword = odsEmailAccount.Tables[0].Rows[0]["PASSWORD"].ToString();
							// A blank or whitespace-only password is returned as read, without
							// calling DecryptString.
							if(sFromEmailPassword.Trim().Length >0)
							{
								sCryptography = new CCryptography(ref moBaton);
								sFromEmailPassword = sCryptography.DecryptString(sFromEmailPassword);
							}
						}
					}
				}
				// Successful is also returned when no account row exists, so callers must test the
				// flag, not the return code, to know whether an address was supplied.
				iReturn = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception ex)
			{
				// The exception text is passed as the message parameter for AUS message 1.
				List<string> oaTemp = new List<string>();
				oaTemp.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 1, oaTemp));
			}
			finally
			{
				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				//----------
				//Release Memory.
				//----------
				oDiagnosis = null;
				oDBManager = null;
				oParamList = null;
				saSQL = null;
			}
			return iReturn;
		}

		/// <summary>
		/// Get From Email related information to the Transmittal Type
		/// </summary>
		/// <param name="iObjectId">Object Id from which mail should be fetched</param>
		/// <param name="iObjectType">Object Type from which mail should be fetched</param>
		/// <param name="iOperationId">Operation Id for which mail should be fetched</param>
		/// <param name="sFromEmailAddress">Returns From Email Address</param>
		/// <param name="sFromEmailPassword">Returns From Email Password</param>
		private CEnumerator.ReturnCode GetFromEmailAddressFromTransmittalType(int iObjectId, int iObjectType, int iOperationId, ref string sFromEmailAddress, ref string sFromEmailPassword, ref int iUseTransTypeMailIdForExtMails)
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unsuccessful;
			CCryptography sCryptography;
			List<string> oParamList = null;
			List<string> saSQL = null;
			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);


				if (iOperationId != CEnumerator.Mail.Operations.TransmittalRelease.GetHashCode())
				{
					return CEnumerator.ReturnCode.Successful;
				}
				
				// Same flow as ManageFromEmailAddress, but only for transmittal-type objects. It
				// reads the flag from USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE and the
				// credentials from EMAIL_ADDRESS and EMAIL_PWD.
				if (iObjectType == CEnumerator.Objects.TransmittalType.GetHashCode())
				{
					saSQL = new List<string>();
					DataSet odsEmailAccount = new DataSet();
					oParamList = new List<string>();
					oParamList.Add(iObjectId.ToString());
					saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADM, 300, oParamList));

				
					odsEmailAccount = oDBManager.GetData(saSQL, false);

					if (odsEmailAccount != null && odsEmailAccount.Tables.Count > 0 && odsEmailAccount.Tables[0].Rows.Count > 0)
					{
						// A missing or non-numeric flag parses to 0, so no address or password is
						// assigned.
						int.TryParse(odsEmailAccount.Tables[0].Rows[0]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString(), out iUseTransTypeMailIdForExtMails);
						if (iUseTransTypeMailIdForExtMails == 1)
						{
							sFromEmailAddress = odsEmailAccount.Tables[0].Rows[0]["EMAIL_ADDRESS"].ToString();
							sFromEmailPassword = odsEmailAccount.Tables[0].Rows[0]["EMAIL_PWD"].ToString();
							if (sFromEmailPassword.Trim().Length > 0)
							{
								sCryptography = new CCryptography(ref moBaton);
								sFromEmailPassword = sCryptography.DecryptString(sFromEmailPassword);
							}
						}
					}
				}
				// Successful does not mean an address was found; the ref flag carries that.
				iReturn = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception ex)
			{
				List<string> oaTemp = new List<string>();
				oaTemp.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 1, oaTemp));
			}
			finally
			{
				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				//----------
				//Release Memory.
				//----------
				oDiagnosis = null;
				oDBManager = null;
				oParamList = null;
				saSQL = null;
			}
			return iReturn;
		}

		/// <summary>
		/// Validate Fetch Mail
		/// </summary>
		/// <param name="oDsInput">Dataset consisting input data</param>
		private CEnumerator.ReturnCode ValidateFetchMails(ref DataSet oDsInput)
		{
			// Wrench Diagnostics
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CSecurity oSecurity = new CSecurity(ref moBaton);
			CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unsuccessful;
			List<string> oParamList = null;
			List<string> saSQL = null;
			DataSet odsMailSettings = null;
			DataSet odsReceivingMails = null;
			// Each of these values is -1 until a TryParse overwrites it, with 0 when parsing
			// fails.
			int iMailServerType = -1, iObjectType = -1, iObjectId = -1, iMailId = -1,  iDocRevSeriesID = -1, iGenoSends = -1;
			
			try
			{
				// Diagnoser Start
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				
				// Rejects a missing DataSet or an INPUT_MAIN table with no rows before any column
				// is read.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 2));
					return iReturn;
				}

				//Data Type validation
				if (ValidateDataFetchMail(oDsInput) == CEnumerator.ReturnCode.Unsuccessful)
				{
					// Stops without adding a message of its own when the data-type check fails.
					return iReturn;
				}

				// Reads from the first table by index, not by name. Unparseable values become 0,
				// which later fails the object-type checks.
				int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
				int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

				saSQL = new List<string>();
				odsMailSettings = new DataSet();

				//Check if Mail Server type is there
				saSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.AUS, 5), "MAIL_SERVER_TYPE, MAIL_FETCH_SERVER_NAME, MAIL_FETCH_PORT"));
				// Reads the single mail settings row, filtered to the server type, the fetch
				// server name and the fetch port.
				odsMailSettings = oDBManager.GetData(saSQL, false);

				// Missing settings and incomplete settings both report AUS message 34.
				if (odsMailSettings == null || odsMailSettings.Tables.Count < 1 || odsMailSettings.Tables[0].Rows.Count < 1)
				{

					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 34));
					return iReturn;
				}

				// An unparseable server type becomes 0 and reaches the unsupported-type branch,
				// unless 0 matches one of the four types.
				int.TryParse(odsMailSettings.Tables[0].Rows[0]["MAIL_SERVER_TYPE"].ToString(), out iMailServerType);

				if (iMailServerType == CEnumerator.MailManager.POP.GetHashCode() ||
					iMailServerType == CEnumerator.MailManager.IMAP.GetHashCode() ||
					iMailServerType == CEnumerator.MailManager.EWS.GetHashCode() ||
					iMailServerType == CEnumerator.MailManager.MSGraph.GetHashCode())
				{
					// EWS needs only a server name. MSGraph needs neither a name nor a port, so it
					// passes both checks.
					if (iMailServerType == CEnumerator.MailManager.EWS.GetHashCode() && odsMailSettings.Tables[0].Rows[0]["MAIL_FETCH_SERVER_NAME"].ToString() == string.Empty)
					{

						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 34));
						return iReturn;
					}

					// POP and IMAP need both a fetch server name and a port.
					if (iMailServerType == CEnumerator.MailManager.POP.GetHashCode() || iMailServerType == CEnumerator.MailManager.IMAP.GetHashCode())
					{
						if (odsMailSettings.Tables[0].Rows[0]["MAIL_FETCH_SERVER_NAME"].ToString() == string.Empty ||
							odsMailSettings.Tables[0].Rows[0]["MAIL_FETCH_PORT"].ToString() == string.Empty)
						{

							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 34));
							return iReturn;
						}
					}
					if (iObjectType == CEnumerator.Objects.Project.GetHashCode())
					{

						//! --> Check for the Project Access Permission
						if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, iObjectId, CEnumerator.Project.Security.SendMail, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Accessed)
						{
							// Denied access returns Unsuccessful without adding a message here.
							return iReturn;
						}

						//! check if Project Sender is having valid  information
						oParamList = new List<string>();
						saSQL = new List<string>();
						odsReceivingMails = new DataSet();

						oParamList.Add(iObjectId.ToString());
						saSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PRO, 6203, oParamList), "MAIL_GENO_KEY,MAIL_ID,MAIL_PASSWORD,DOC_REV_SERIES_ID"));
						// Reads the project's mail sender settings, including the key of the
						// configuration document that is checked below.
						odsReceivingMails = oDBManager.GetData(saSQL, false);

						if (odsReceivingMails == null || odsReceivingMails.Tables.Count < 1 || odsReceivingMails.Tables[0].Rows.Count < 1)
						{

							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 36));
							return iReturn;
						}

						// MAIL_GENO_KEY becomes iMailId, which is then used as the configuration
						// document id in the sender check further down.
						int.TryParse(odsReceivingMails.Tables[0].Rows[0]["MAIL_GENO_KEY"].ToString(), out iMailId);

						// A key of 0 or less, or an empty mail address, reports AUS message 36.
						if (iMailId <= 0 || odsReceivingMails.Tables[0].Rows[0]["MAIL_ID"].ToString() == string.Empty)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 36));
							return iReturn;
						}

						// A missing value leaves 0 here, which sends the revision series lookup to
						// the fallbacks below.
						int.TryParse(odsReceivingMails.Tables[0].Rows[0]["DOC_REV_SERIES_ID"].ToString(), out iDocRevSeriesID);

					}
					else if (iObjectType == CEnumerator.Objects.Document.GetHashCode())
					{
						if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjectId, CEnumerator.Document.Security.Read, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Accessed)
						{
							return iReturn;
						}
						// For a document object, the document itself is the configuration document
						// checked below.
						iMailId = iObjectId;
						oParamList = new List<string>();
						saSQL = new List<string>();
						odsReceivingMails = new DataSet();
						oParamList.Add(iObjectId.ToString());
						saSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADM, 6, oParamList), "IN_MAIL_ID,PASSWORD"));
						odsReceivingMails = oDBManager.GetData(saSQL, false);


						if (odsReceivingMails == null || odsReceivingMails.Tables.Count < 1 || odsReceivingMails.Tables[0].Rows.Count < 1)
						{

							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 39));
							return iReturn;
						}

						// A document row with an empty IN_MAIL_ID reports AUS message 39, the same
						// as a missing row.
						if (odsReceivingMails.Tables[0].Rows[0]["IN_MAIL_ID"].ToString() == string.Empty)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 39));
							return iReturn;
						}
					}
					else
					{
						// Objects that are neither projects nor documents are rejected with AUS
						// message 38.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 38));
						return iReturn;
					}

					//! check if the config document is a GENO sender
					oParamList = new List<string>();
					saSQL = new List<string>();
					odsReceivingMails = new DataSet();
					oParamList.Add(iMailId.ToString());
					// Reuses the ADM 6 query, now keyed by iMailId, to read the sender flag and
					// the revision series of the configuration document.
					saSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADM, 6, oParamList), "GENO_CORRES,REVISION_SERIES_ID"));
					odsReceivingMails = oDBManager.GetData(saSQL, false);

					if (odsReceivingMails == null || odsReceivingMails.Tables.Count < 1 || odsReceivingMails.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 2));
						return iReturn;
					}

					int.TryParse(odsReceivingMails.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out iGenoSends);

					// Any GENO_CORRES value other than 1, including an empty or non-numeric one,
					// rejects the fetch with AUS message 40.
					if (iGenoSends != 1)
					{

						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 40));
						return iReturn;
					}

					// The revision series is resolved in order: first the project's
					// DOC_REV_SERIES_ID, then the configuration document's REVISION_SERIES_ID,
					// then the CONFIG_DOC field value. For example, a project with 0 and a
					// document with 7 ends at 7.
					if(iDocRevSeriesID < 1)
					{
						int.TryParse(odsReceivingMails.Tables[0].Rows[0]["REVISION_SERIES_ID"].ToString(), out iDocRevSeriesID);
					}

					if (iDocRevSeriesID < 1)
					{
						oDBManager.GetFieldValue("CONFIG_DOC", "REV_SERIES_ID", ref iDocRevSeriesID);
					}
					if(iDocRevSeriesID < 1)
					{
						// All three sources gave less than 1, so the fetch is rejected with AUS
						// message 45.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 45));
						return iReturn;
					}
				}
				else
				{
					// Server types other than POP, IMAP, EWS and MSGraph are rejected with AUS
					// message 33.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 33));
					return iReturn;
				}

				// Reached only after every check passed; every earlier return leaves Unsuccessful.
				iReturn = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception ex)
			{
				// The exception text is passed as the parameter for AUS message 1, and the method
				// returns Unsuccessful.
				List<string> oaTemp = new List<string>();
				oaTemp.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUS, 1, oaTemp));
			}
			finally
			{
				// Diagnoser End
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				//----------
				//Release Memory.
				//----------
				oDiagnosis = null;
				oDBManager = null;
				oSecurity = null;
				oParamList = null;
				saSQL = null;
				odsMailSettings = null;
				odsReceivingMails = null;
			}
			return iReturn;
		}
		#endregion Common Methods
	}
}
