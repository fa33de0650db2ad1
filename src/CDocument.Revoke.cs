/*
 * Builds the input schema, validation and execution for revoking an obsolete document, and the
 * schema and data check for a version rollback. Revoke runs the same input check as ValidateRevoke
 * and then calls ValidateRevoke itself. Only after both pass does it open a database transaction,
 * reread the document row and call Revise with a one-row dataset from GetSchemaRevise. It then
 * writes the revoke fields through a generated SET statement and logs the operation. Every method
 * reports problems by adding entries to the shared moBaton.Messages rather than throwing. Revoke's
 * finally block commits or rolls back depending on the final return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
	public partial class CDocument
	{
		/// <summary>
		/// Returns an empty INPUT_MAIN schema that callers fill before calling Revoke. There is no
		/// catch block, so an exception from AddInputDataColumn reaches the caller after the exit
		/// diagnosis is logged.
		/// </summary>
		public DataSet GetSchemaRevoke()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet dsTemp = null;
			DataTable dtTemp = null;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
				CTools oTools = new CTools(ref moBaton);
				dtTemp = new DataTable();
				dsTemp = new DataSet();
				dtTemp.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref dtTemp, "PROCESS_ID", DBManager.DataTypes.Integer, true, true, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref dtTemp, "IDOC_ID", DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref dtTemp, "REVOKE_COMMENTS", DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
				dsTemp.Tables.Add(dtTemp);
				// Keying on PROCESS_ID makes the DataTable reject a second row with the same
				// PROCESS_ID. Revoke and ValidateRevoke read only Rows[0] in any case.
				dsTemp.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsTemp.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
				oDiag = null;
				dtTemp = null;
			}
			return dsTemp;
		}
		/// <summary>
		/// Returns Success only when every gate passes: the first INPUT_MAIN row has a numeric
		/// IDOC_ID, ValidateDataRevoke succeeds, the document exists, DOC_STATUS can be read,
		/// security is Clear, the document is not checked out and its status is Obsolete.
		/// </summary>
		public ReturnCode ValidateRevoke(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			ReturnCode enmReturnCode = ReturnCode.Failure;
			DataSet dsChkDocCO = null;
			List<string> strArrCheck = null;
			string strQuery = string.Empty;
			string strErrorMsg = string.Empty;
			int IDoc_Id = 0;
			int intDocInfoStatus = 0;
			bool blnProceedFlag = true;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);

				// A DBNull IDOC_ID becomes "" through ToString, so TryParse fails and message 2 is
				// added. A missing IDOC_ID column throws instead, and the catch block reports it
				// as a general exception.
				if (oDsInput != null && oDsInput.Tables.Count >= 1 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1
					&& int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out IDoc_Id))
				{
					// If ValidateDataRevoke fails, this method adds no message of its own and
					// returns Failure.
					if (this.ValidateDataRevoke(oDsInput) == ReturnCode.Success)
					{
						if (this.IsDocumentExists(IDoc_Id))
						{
							CDBManager oDBManager = new CDBManager(ref moBaton);
							dsChkDocCO = new DataSet();
							CSQLManager.MakeParm(ref dsChkDocCO, "IDOC_ID", DBManager.DataTypes.Integer, IDoc_Id.ToString(), DBManager.DBOperators.Equal);
							// Only an explicit Failure stops the check, so any other return code
							// from GetFieldValue lets validation continue with the status it read.
							if (oDBManager.GetFieldValue("DOC_INFO", "DOC_STATUS", ref intDocInfoStatus, dsChkDocCO) != ReturnCode.Failure)
							{
								CSecurity oSecurity = new CSecurity(ref moBaton);

								int intFlagUserAccess = (int)oSecurity.CheckSecurity(Objects.HM, IDoc_Id, CEnumerator.Document.Security.Revoke, moBaton.msLoginName, false);
								// A denied security check returns immediately without adding a
								// message here, and the finally block still logs the exit.
								if (intFlagUserAccess != (int)SecurityAccess.Clear)
								{
									blnProceedFlag = false;
									return enmReturnCode;
								}

								string strUserName = string.Empty;
								// The checked-out test and the status test both run and only clear
								// the flag, so one call can report both messages together.
								if (this.IsDocCheckedOut(IDoc_Id, ref strUserName))
								{
									blnProceedFlag = false;
									moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 24), string.Empty, -1, -1, string.Empty, 1);//Document is checked out
								}

								// Only a status equal to DocStatus.Obsolete passes; any other
								// status adds message 103 and the result stays Failure.
								if (intDocInfoStatus != (int)CEnumerator.DocStatus.Obsolete)
								{
									blnProceedFlag = false;
									moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 103), string.Empty, -1, -1, string.Empty, 1);//Document Status Obsolete- Revoke Failure
								}

								if (blnProceedFlag == true)
								{
									enmReturnCode = ReturnCode.Success;
								}
							}
							else
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 258), string.Empty, -1, -1, string.Empty, 1);//Document Info doesn't exist
							}
						}
						else
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 19), string.Empty, -1, -1, string.Empty, 1);//Document Not exists
						}
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 2), string.Empty, -1, -1, string.Empty, 1);//Input Dataset incorrect
				}
			}
			catch (Exception Ex)
			{
				strArrCheck = new List<string>();
				strArrCheck.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 1, strArrCheck, 1), string.Empty, -1, -1, string.Empty, 1);//General Exception
			}
			finally
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
				oDiag = null;
				strArrCheck = null;
			}
			return enmReturnCode;
		}
		/// <summary>
		/// Returns Success, PartialSuccess when the update succeeded but LogOperation failed, or
		/// Failure. When Revise or the update fails, per-document results go into the caller's
		/// PROCESS_DETAILS table.
		/// </summary>
		public ReturnCode Revoke(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CTools oTools = null;

			ReturnCode enmReturnCode = ReturnCode.Failure;
			ReturnCode enmDBTxnFlag = ReturnCode.Init;

			DataSet dsReadData = null;
			DataSet dsInput = null;
			DataSet dsGetData = null;
			DataTable dtTemp = null;
			DataRow rowUpdatePrcDetails = null;

			List<string> strArrCheck = null;
			List<string> strKeys = null;

			string strModuleName = string.Empty;
			string strRevokeComments = string.Empty;
			string strQuery = string.Empty;
			string strDocNumber = string.Empty;
			string strRevisionComments = string.Empty;
			string strReference = string.Empty;
			string strErrorMsg = string.Empty;

			int intIDoc_Id = 0;
			int intObsoleteComments = 0;
			int intDocStatusOnObsolete = 0;
			int intVersionNo = 0;
			int intIntRevNo = 0;

			bool blnTransactionFlag = true;
			bool blnLogFlag = false;

			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
				// This repeats ValidateRevoke's input check so that bad input gets message 2 here,
				// before any other work.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
					!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out intIDoc_Id))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 2), string.Empty, -1, -1, string.Empty, 1); //Input Dataset incorrect
					return enmReturnCode;
				}

				// Validation runs before the transaction starts, so enmDBTxnFlag is still Init on
				// this return and the finally block neither commits nor rolls back.
				if (this.ValidateRevoke(oDsInput) != ReturnCode.Success)
				{
					return enmReturnCode;
				}

				oDBManager = new CDBManager(ref moBaton);
				// Once this returns Success, the finally block owns the commit or rollback. Every
				// early return after this point therefore ends in a rollback.
				enmDBTxnFlag = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.StartTransaction);
				if (enmDBTxnFlag == ReturnCode.Failure)
				{
					// If the start fails, enmDBTxnFlag holds Failure, so the finally block makes
					// no rollback attempt.
					return ReturnCode.Failure;
				}

				strKeys = new List<string>();
				strKeys.Add(intIDoc_Id.ToString());
				strQuery = CSQLManager.GetSQL(Modules.HM, 1, strKeys);
				// Cuts the query down to the four columns read below.
				strQuery = CSQLManager.FilterFields(strQuery, "STATUS_ON_OBSOLETE,INT_REV_NO,VERSION_NO,DOC_NO");

				dsGetData = new DataSet();
				// oDBManager is reassigned here, so the later ExecuteSQL and the finally block's
				// commit or rollback go through this instance, not the one that called
				// StartTransaction.
				oDBManager = new CDBManager(ref moBaton);
				dsGetData = oDBManager.GetData(strQuery, false);
				if (dsGetData == null || dsGetData.Tables.Count < 1 || dsGetData.Tables[0].Rows.Count < 1)
				{
					// An empty result returns Failure, which rolls back the started transaction in
					// finally.
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PM, 26), string.Empty, -1, -1, string.Empty, 1);//Document doesn't exist
					return enmReturnCode;
				}

				strDocNumber = dsGetData.Tables[0].Rows[0]["DOC_NO"].ToString();
				strModuleName = "Revoke Document";
				// Any value that fails to parse leaves its variable at 0.
				int.TryParse(dsGetData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intIntRevNo);
				int.TryParse(dsGetData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out intVersionNo);
				// intObsoleteComments holds the STATUS_ON_OBSOLETE value, which is written back as
				// DOC_STATUS further down.
				int.TryParse(dsGetData.Tables[0].Rows[0]["STATUS_ON_OBSOLETE"].ToString(), out intObsoleteComments);

				oTools = new CTools(ref moBaton);
				strRevisionComments = "Revoked from obsolete status on " + oTools.GetDate(CEnumerator.TimeAccuracy.Second) + " by " + moBaton.msLoginName;

				dsReadData = GetSchemaRevise();
				if (dsReadData == null || dsReadData.Tables.Count < 1)
				{
					return ReturnCode.Failure;
				}
				// A single row with PROCESS_ID 1 asks Revise to revise only this document, with
				// the generated revision comment.
				rowUpdatePrcDetails = dsReadData.Tables["INPUT_MAIN"].NewRow();
				rowUpdatePrcDetails["PROCESS_ID"] = 1;
				rowUpdatePrcDetails["IDOC_ID"] = intIDoc_Id;
				rowUpdatePrcDetails["REVISION_COMMENTS"] = strRevisionComments;
				dsReadData.Tables["INPUT_MAIN"].Rows.Add(rowUpdatePrcDetails);
				dsReadData.AcceptChanges();
				// This guarantees the caller's dataset has a PROCESS_DETAILS table before
				// FillProcessDetails or the merge below writes into it.
				if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
				{
					dtTemp = new DataTable();
					dtTemp.TableName = "PROCESS_DETAILS";
					dtTemp = oTools.CreateTableProcessDetails();
					oDsInput.Tables.Add(dtTemp);
				}
				// Revise is asked to update status but not percentage. If it fails, the
				// transaction flag is cleared, which leads to Failure and a rollback.
				if (this.Revise(dsReadData, bUpdatePercentage: false, bUpdateStatus: true) == ReturnCode.Failure)
				{
					blnTransactionFlag = false;
					// Copies Revise's per-document results into the caller's dataset so the
					// failure details reach the caller.
					if (dsReadData.Tables.Contains("PROCESS_DETAILS") && oDsInput.Tables.Contains("PROCESS_DETAILS"))
					{
						oDsInput.Tables["PROCESS_DETAILS"].Merge(dsReadData.Tables["PROCESS_DETAILS"]);
					}
					else if (dsReadData.Tables.Contains("PROCESS_DETAILS") && !oDsInput.Tables.Contains("PROCESS_DETAILS"))
					{
						oDsInput.Tables.Add(dsReadData.Tables["PROCESS_DETAILS"]);
					}
				}
				else
				{
					// MakeParm builds dsInput by ref. It starts as null so that only the
					// parameters below are in it.
					dsInput = null;
					strRevokeComments = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVOKE_COMMENTS"].ToString();
					CSQLManager.MakeParm(ref dsInput, "IDOC_ID", DBManager.DataTypes.Integer, intIDoc_Id.ToString(), DBManager.DBOperators.Equal);
					// Clears the obsolete fields, records who revoked the document and when, and
					// resets END_OF_LIFE. For example, a stored STATUS_ON_OBSOLETE of s becomes
					// DOC_STATUS s, and STATUS_ON_OBSOLETE becomes 0.
					CSQLManager.MakeParm(ref dsInput, "OBSOLETE_COMMENTS", DBManager.DataTypes.String, string.Empty, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "OBSOLETE_BY", DBManager.DataTypes.String, null, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "OBSOLETE_ON", DBManager.DataTypes.DateTime, null, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "REVOKE_COMMENTS", DBManager.DataTypes.String, strRevokeComments, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "REVOKED_BY", DBManager.DataTypes.String, moBaton.msLoginName, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "REVOKED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true).ToString(), DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "END_OF_LIFE", DBManager.DataTypes.DateTime, null, DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "STATUS_ON_OBSOLETE", DBManager.DataTypes.Integer, "0", DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref dsInput, "DOC_STATUS", DBManager.DataTypes.Integer, intObsoleteComments.ToString(), DBManager.DBOperators.Equal);
					// Turns the parameters into a SET clause, passing the client time zone for the
					// date values.
					string setValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsInput);

					strKeys = new List<string>();
					strKeys.Add(setValues);
					strKeys.Add(intIDoc_Id.ToString());
					// SQL template 1001 receives the SET clause and the document id as its two
					// keys.
					strQuery = CSQLManager.GetSQL(Modules.HM, 1001, strKeys);

					// An empty query skips the update without failing and goes straight on to
					// logging.
					if (strQuery.Length > 0)
					{
						if (oDBManager.ExecuteSQL(strQuery) != ReturnCode.Success)
						{
							// The error text is the last message in moBaton, taken as the one
							// ExecuteSQL left there.
							oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], intIDoc_Id, strModuleName, Objects.HM, intIDoc_Id, strDocNumber, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.System);
							blnTransactionFlag = false;  //set the transaction flag to false
							return enmReturnCode;
						}
					}

					// A logging failure is recorded in PROCESS_DETAILS but does not clear the
					// transaction flag. The update is committed and the result becomes
					// PartialSuccess.
					if (this.LogOperation(Document.Operations.REVOKE, intIDoc_Id, -1, intIntRevNo, intVersionNo, "Document revoked.") != ReturnCode.Success)
					{						
						oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], intIDoc_Id, strModuleName, Objects.HM, intIDoc_Id, strDocNumber, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.System);
						blnLogFlag = true;
					}
				}

				// Only reached without an early return. A failed Revise keeps Failure; otherwise
				// blnLogFlag decides between PartialSuccess and Success.
				if (blnTransactionFlag)
                {
					if(blnLogFlag)
                    {
						enmReturnCode = ReturnCode.PartialSuccess;
					}
                    else
                    {
						enmReturnCode = ReturnCode.Success;
                    }
				}
			}
			catch (Exception Ex)
			{
				strArrCheck = new List<string>();
				strArrCheck.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 1, strArrCheck, 1), string.Empty, -1, -1, string.Empty, 1);//General Exception
			}
			finally
			{
				// Commit happens only on Success or PartialSuccess, and only if the transaction
				// was actually started. An exception caught above leaves Failure and so leads to
				// rollback.
				if (enmReturnCode == ReturnCode.Success || enmReturnCode == ReturnCode.PartialSuccess)
				{
					if (enmDBTxnFlag == ReturnCode.Success)
					{
						// The flag is reset before the call, so the commit or rollback is tried
						// only once.
						enmDBTxnFlag = ReturnCode.Init;
						ReturnCode enmDBHandlerFlag = oDBManager.DBTransaction(DBManager.DBTransactionCode.CommitTransaction);
						if (enmDBHandlerFlag != ReturnCode.Success)
						{
							// A failed commit is written to the transaction error log and turns
							// the result into Failure, even after a successful update.
							oTools.TransactionErrorLogger("Method Name : Revoke" + "\t" + " Transaction Commit Failed");
							enmReturnCode = ReturnCode.Failure;
						}
					}
				}
				else
				{
					if (enmDBTxnFlag == ReturnCode.Success)
					{
						enmDBTxnFlag = ReturnCode.Init;
						ReturnCode enmDBHandlerFlag = oDBManager.DBTransaction(DBManager.DBTransactionCode.Rollback);
						if (enmDBHandlerFlag != ReturnCode.Success)
						{
							oTools.TransactionErrorLogger("Method Name : Revoke" + "\t" + " Transaction Rollback Failed");
							enmReturnCode = ReturnCode.Failure;
						}
					}
				}

				oDiag.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
				oDiag = null;
				oDBManager = null;
				oTools = null;

				dsGetData = null;
				dtTemp = null;

				dsReadData = null;
				dsInput = null;
				rowUpdatePrcDetails = null;

				strArrCheck = null;
				strKeys = null;


			}
			return enmReturnCode;
		}
		/// <summary>
		/// Returns an empty INPUT_MAIN schema for a version rollback, keyed on PROCESS_ID. Like
		/// GetSchemaRevoke, it has no catch block.
		/// </summary>
		public DataSet GetSchemaRollBackVersion()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet dsTemp = null;
			DataTable dtTemp = null;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
				CTools oTools = new CTools(ref moBaton);
				dsTemp = new DataSet();
				dtTemp = new DataTable();
				dtTemp.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref dtTemp, "PROCESS_ID", DBManager.DataTypes.Integer, true, true, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref dtTemp, "IDOC_ID", DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref dtTemp, "VERSION_NO", DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref dtTemp, "REVISION_NO", DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				dsTemp.Tables.Add(dtTemp);
				dsTemp.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsTemp.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
				oDiag = null;
				dtTemp = null;
			}
			return dsTemp;
		}
		/// <summary>
		/// Checks only the shape of the rollback input, not the database. A null dataset adds
		/// message 2, a dataset with no tables adds PM message 36, and otherwise
		/// ValidateInputDataTable decides the result.
		/// </summary>
		public ReturnCode ValidateDataRollBackVersion(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			ReturnCode enmReturnCode = ReturnCode.Failure;
			string strTableName = string.Empty;
			string strColumnsWithMandatoryCheck = string.Empty;
			string strIdentityErrStr = string.Empty;
			List<CMessage> moBatonValidate = null;
			List<string> strArrCheck = null;
			try
			{
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
				if (oDsInput != null)
				{
					moBatonValidate = new List<CMessage>();
					if (oDsInput.Tables.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PM, 36), string.Empty, -1, -1, string.Empty, 1);
						return enmReturnCode;
					}

					CTools oTools = new CTools(ref moBaton);
					strTableName = "INPUT_MAIN";
					strColumnsWithMandatoryCheck = "PROCESS_ID,IDOC_ID,VERSION_NO,REVISION_NO";
					strIdentityErrStr = "PROCESS_ID,IDOC_ID,VERSION_NO,REVISION_NO";

					// Every listed column is passed as mandatory to ValidateInputDataTable for
					// INPUT_MAIN. That method collects its messages in moBatonValidate instead of
					// moBaton.
					if (oTools.ValidateInputDataTable(Modules.HM, ref moBatonValidate, ref oDsInput, strTableName, strColumnsWithMandatoryCheck, strIdentityErrStr))
					{
						enmReturnCode = ReturnCode.Success;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 2), string.Empty, -1, -1, string.Empty, 1);//Input Dataset incorrect
				}
			}
			catch (Exception Ex)
			{
				strArrCheck = new List<string>();
				strArrCheck.Add(Ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HM, 1, strArrCheck, 1), string.Empty, -1, -1, string.Empty, 1);//General Exception
			}
			finally
			{
				// Collected validation messages are copied into moBaton here, so they reach the
				// caller even when an exception occurred after validation.
				if (moBatonValidate != null && moBatonValidate.Count > 0)
				{
					moBaton.Messages.AddRange(moBatonValidate);
				}
				oDiag.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
				strArrCheck = null;
				moBatonValidate = null;
				oDiag = null;
			}
			return enmReturnCode;
		}
	}
}
