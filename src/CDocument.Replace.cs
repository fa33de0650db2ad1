/*
 * Replaces a stored document: it marks the file as checked out by the current login, runs the
 * shared Checkin with the operation set to Replace, and then writes an activity log entry whose
 * wording and target depend on the document type. The checkout flags written before check-in are
 * reverted through ClearCheckout when check-in reports failure, or when an exception is raised
 * after they were set. All database statements come from CSQLManager templates filled with a SET
 * clause and key values. Replace reports problems by adding messages to moBaton and returning
 * Failed rather than throwing. The file also builds the empty INPUT_MAIN schema that callers fill
 * to add cross-reference files.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
	public partial class CDocument
	{		
		/// <summary>
		/// Replaces Document.
		/// </summary>
		/// <param name="oDsInput">Dataset containing input parameters.</param>
		/// <returns>ReturnCode</returns>		
		public CEnumerator.ReturnCode Replace(DataSet oDsInput)
		{
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CTools oTools = null;
			// Starts as Failed, and only the successful check-in path sets it to Successful, so
			// every early return reports Failed.
			CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failed;
			CEnumerator.Document.DocumentType eDocType = CEnumerator.Document.DocumentType.File;
			DataSet oDs1 = null;
			DataTable oDT1 = null;
			List<string> sMsgParams = null;
			List<string> sPKColNames = null;
			string sSQL = string.Empty;
			string sFormInStatement = string.Empty;
			string sErrorDescription = string.Empty;
			string sFileName = string.Empty;
			int iFileID = 0;
			int iDocID = 0;
			int iRevNo = 0;
			int iVersionNo = 0;
			// Never set to true in this method, so Checkin always receives false here.
			bool bFileExists = false;
			// Records that the checkout update was reached, so the catch block knows whether there
			// are flags to revert.
			bool bCheckoutSet = false;
			int iObjectType = -1;
			string sDescription = string.Empty;
			DataSet oDSLinkingSource = null;

			// These stay -1 when no object link row is found, and are then logged as is.
			int iLinkedFileID = -1;
			int iLinkedRevNo = -1;
			int iLinkedVersionNo = -1;
			
			try
			{
				// The finally block writes MethodEnd on every exit path, including the early
				// returns inside try.
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
					
				// Requires an INPUT_MAIN table with at least one row whose FILE_ID parses as an
				// integer; only row 0 is read. A missing FILE_ID column throws here and is handled
				// by the catch below, before any flag is set.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || 
					!oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
					!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileID))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerMessages.INVALID_INPUT_PARAMETERS_PASSED, null, (int)CEnumerator.DebugLevel.Required));
					return iReturnCode;
				}

				oTools = new CTools(ref moBaton);				
				oDBManager = new CDBManager(ref moBaton);
				
				// ValidateReplace runs before any database change, so a rejected request leaves
				// the checkout flags untouched.
				if (ValidateReplace(oDsInput) != CEnumerator.ReturnCode.Successful)
				{
					return iReturnCode;
				}

				oDs1 = new DataSet();
				// Builds a SET clause marking the file checked out by the current login at the
				// current time with the comment "Document Replaced"; GET_CHECKOUT_INFO is filled
				// with that clause and the file ID, then executed.
				CSQLManager.MakeParm(ref oDs1, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref oDs1, "COUT_BY", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref oDs1, "COUT_ON", CEnumerator.DBManager.DataTypes.SMALLDATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true).ToString(), CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref oDs1, "COUT_COMMENT", CEnumerator.DBManager.DataTypes.NVARCHAR, "Document Replaced", CEnumerator.DBManager.DBOperators.Equals);
				sFormInStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs1);
				sPKColNames = new List<string>();
				sPKColNames.Add(sFormInStatement);
				sPKColNames.Add(iFileID.ToString());
				sSQL = CSQLManager.GetSQL(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerSQLs.GET_CHECKOUT_INFO, sPKColNames);
				
				// An empty statement from GetSQL skips execution and counts as success, so the
				// flow still continues to check-in.
				if (sSQL.Length > 0 && oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.DBManagerMessages.UNABLE_TO_EXECUTE_SQL, null, (int)CEnumerator.DebugLevel.Required));
					return iReturnCode;
				}

				bCheckoutSet = true;
				// Properties are read before Checkin runs, and these values feed the log entries
				// below.
				oDT1 = GetFileProperties(iFileID);

				// Row 0's OPERATION is forced to Replace before the table is passed to Checkin,
				// and the column is added first if the caller's table lacks it.
				if (!oDsInput.Tables[ "INPUT_MAIN" ].Columns.Contains( "OPERATION" ))
				{
					oDsInput.Tables[ "INPUT_MAIN" ].Columns.Add("OPERATION", typeof(int));
				}
				oDsInput.Tables[ "INPUT_MAIN" ].Rows[ 0 ][ "OPERATION" ] = (int)CEnumerator.Document.Operations.Replace;

				// The outcome decides the path: success leads to logging, and failure leads to
				// reverting the checkout flags.
				if (Checkin(oDsInput, bFileExists, true) == CEnumerator.ReturnCode.Successful)
				{					
					// Checked only after Checkin succeeds, so a missing properties row returns
					// Failed after the check-in has already run.
					if (oDT1 == null || oDT1.Rows.Count <= 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerMessages.UNABLE_TO_REPLACE_FILE, null, (int)CEnumerator.DebugLevel.Required));
						return iReturnCode;
					}

					// Unparsable values leave these IDs at 0. DOC_TYPE is cast directly, so it
					// must hold a value that unboxes to the enum.
					int.TryParse(oDT1.Rows[0]["IDOC_ID"].ToString(), out iDocID);
					int.TryParse(oDT1.Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
					int.TryParse(oDT1.Rows[0]["VERSION_NO"].ToString(), out iVersionNo);					
					eDocType = (CEnumerator.Document.DocumentType)oDT1.Rows[0]["DOC_TYPE"];

					// The four file-like types are logged under their document number; every other
					// type is treated as a linked object and logged against its link.
					switch (eDocType)
					{
						case CEnumerator.Document.DocumentType.File:
						case CEnumerator.Document.DocumentType.Document:
						case CEnumerator.Document.DocumentType.CAD:
						case CEnumerator.Document.DocumentType.Excel:
							
							//Document or File

							oDs1 = new DataSet();
							CSQLManager.MakeParm(ref oDs1, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
							
							// Fetches DOC_NO for the log text; for example, DOC_NO A-100 gives "
							// Document 'A-100' has been replaced. ".
							if (oDBManager.GetFieldValue("DOC_INFO", "DOC_NO", ref sDescription, oDs1) != CEnumerator.ReturnCode.Successful)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerMessages.UNABLE_TO_REPLACE_FILE, null, (int)CEnumerator.DebugLevel.Required));
								return iReturnCode;
							}
							
							sErrorDescription = " Document " + "'" + sDescription + "'"  + " has been replaced. ";
							LogOperation(CEnumerator.Document.Operations.Replace, iDocID, -1, iRevNo, iVersionNo, sErrorDescription);
							
							// Only the exact string "1" in MAKE_WIP triggers the status change; a
							// missing column, DBNull or any other value skips it.
							if (oDsInput.Tables[ "INPUT_MAIN" ].Columns.Contains( "MAKE_WIP" )
								&& oDsInput.Tables[ "INPUT_MAIN" ].Rows[ 0 ][ "MAKE_WIP" ].ToString().Equals("1"))
							{
								//Make the File WIP
								oDs1 = new DataSet();
								// UPDATE_STATUS is filled with a SET DOC_STATUS clause for WIP and
								// keyed by the document ID, not the file ID.
								CSQLManager.MakeParm(ref oDs1, "DOC_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Document.Status.WIP).ToString(), CEnumerator.DBManager.DBOperators.Equals);
								sFormInStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs1);
								sPKColNames = new List<string>();
								sPKColNames.Add(sFormInStatement);
								sPKColNames.Add(iDocID.ToString());

								sSQL = CSQLManager.GetSQL(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerSQLs.UPDATE_STATUS, sPKColNames);

								if (sSQL.Length > 0 && oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.DBManagerMessages.UNABLE_TO_EXECUTE_SQL, null, (int)CEnumerator.DebugLevel.Required));
									return iReturnCode;
								}

								LogOperation(CEnumerator.Document.Operations.MakeWIP, 
									iDocID,
									-1,
									iRevNo, 
									iVersionNo, 
									"Status changed to work in progress on replace");
							}

							break;

						default:

							// Fills iObjectType and sDescription from the document type;
							// iObjectType is not read afterwards in this method.
							oTools.GetAssociationDescription(((int)eDocType), ref iObjectType, ref sDescription);

							// ORIGINAL_F_NAME is read from the first table in the input, which
							// need not be INPUT_MAIN.
							sFileName = oDsInput.Tables[ 0 ].Rows[ 0 ][ "ORIGINAL_F_NAME" ].ToString();

							sPKColNames = new List<string>();
							oDSLinkingSource = new DataSet();
							sPKColNames.Add(iDocID.ToString());
							sPKColNames.Add(iFileID.ToString());

							// GET_OBJECT_LINKS is keyed by document ID and then file ID; only the
							// first returned row is used.
							oDSLinkingSource = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerSQLs.GET_OBJECT_LINKS, sPKColNames), false);

							if(oDSLinkingSource != null && oDSLinkingSource.Tables.Count > 0 &&
								oDSLinkingSource.Tables[0].Rows.Count > 0)
							{
								int.TryParse(oDSLinkingSource.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out iLinkedFileID);
								int.TryParse(oDSLinkingSource.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out iLinkedRevNo);
								int.TryParse(oDSLinkingSource.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out iLinkedVersionNo);
							}

							// Prefers the association description as the label; for example,
							// Drawing with file a.txt gives "Drawing 'a.txt' has been replaced. ".
							// An empty description falls back to " File 'a.txt' has been replaced.
							// ".
							if (sDescription.Length>0)
							{
								sErrorDescription = sDescription + " " + "'" + sFileName + "'" + " has been replaced. ";
							}
							else
							{
								sErrorDescription = " File " + "'" + sFileName + "'" + " has been replaced. ";
							}
							
							// Logged against the linked object, with the replaced file ID as the
							// second argument and -1 values when no link was found.
							LogOperation(CEnumerator.Document.Operations.Replace, iLinkedFileID, iFileID, iLinkedRevNo, iLinkedVersionNo, sErrorDescription);

							break;
					}

					iReturnCode = CEnumerator.ReturnCode.Successful;
				}
				else
				{
					// Check-in failed, so the checkout flags set above are reverted; the method
					// returns Failed whether or not the revert succeeds.
					if (!ClearCheckout(oDBManager, iFileID))
					{
						return iReturnCode;
					}
					
					iReturnCode = CEnumerator.ReturnCode.Failed;
				}
			}
			catch(Exception exc)
			{    
				// The exception text becomes the message parameter, and the method then returns
				// the Failed code it started with.
				sMsgParams = new List<string>();
				sMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerMessages.ERROR_OCCURED, sMsgParams, (int)CEnumerator.DebugLevel.Required));

				// Clear the checkout flags set before Checkin.
				if (bCheckoutSet && oDBManager != null)
				{
					// Reverts only when the checkout update was reached and the DB manager exists.
					// A failure in the revert is caught separately, so it adds its own message
					// instead of escaping the handler.
					try
					{
						ClearCheckout(oDBManager, iFileID);
					}
					catch (Exception excCleanup)
					{
						sMsgParams = new List<string>();
						sMsgParams.Add(excCleanup.Message);
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerMessages.ERROR_OCCURED, sMsgParams, (int)CEnumerator.DebugLevel.Required));
					}
				}
			}
			finally
			{
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);	
				
				// References are released on every exit path, including the early returns.
				oDiagnosis = null;
				oDBManager = null;
				oTools = null;
				oDs1 = null;
				oDT1 = null;
				sMsgParams = null;
				sPKColNames = null;
				oDSLinkingSource = null;
			}
			
			return iReturnCode;
		}

		/// <summary>
		/// Clears the checkout flags set before Checkin: IS_CHECKEDOUT 0, COUT_BY, COUT_ON and
		/// COUT_COMMENT null. False, with a message, when the update fails.
		/// </summary>
		private bool ClearCheckout(CDBManager oDBManager, int iFileID)
		{
			// Uses the same GET_CHECKOUT_INFO template and file-ID key as the checkout update in
			// Replace, but resets IS_CHECKEDOUT to 0 and passes null for the other three values.
			DataSet oDs1 = new DataSet();
			CSQLManager.MakeParm(ref oDs1, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.Equals);
			CSQLManager.MakeParm(ref oDs1, "COUT_BY", CEnumerator.DBManager.DataTypes.NVARCHAR, null, CEnumerator.DBManager.DBOperators.Equals);
			CSQLManager.MakeParm(ref oDs1, "COUT_ON", CEnumerator.DBManager.DataTypes.SMALLDATETIME, null, CEnumerator.DBManager.DBOperators.Equals);
			CSQLManager.MakeParm(ref oDs1, "COUT_COMMENT", CEnumerator.DBManager.DataTypes.NVARCHAR, null, CEnumerator.DBManager.DBOperators.Equals);
			string sFormInStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs1);
			List<string> sPKColNames = new List<string>();
			sPKColNames.Add(sFormInStatement);
			sPKColNames.Add(iFileID.ToString());
			string sSQL = CSQLManager.GetSQL(CEnumerator.Modules.FileManager, (int)CEnumerator.FileManagerSQLs.GET_CHECKOUT_INFO, sPKColNames);

			// An empty statement is not executed, and the method returns true.
			if (sSQL.Length > 0 && oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
			{
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.DBManagerMessages.UNABLE_TO_EXECUTE_SQL, null, (int)CEnumerator.DebugLevel.Required));
				return false;
			}
			return true;
		}

		#region ACTIVITY_MANAGEMENT
		
		#region Schemas 

		/// <summary>
		/// GetSchemaAddXrefFiles.
		/// </summary>
		/// <returns>DataSet</returns>
		public DataSet GetSchemaAddXrefFiles()
		{
			CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
			DataSet oDS = null;
			DataTable oDT1 = null;
			
			// There is no catch block, so an exception reaches the caller after MethodEnd is
			// logged.
			try
			{
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

				CTools oTools = new CTools(ref moBaton);
				oDT1 = new DataTable();				
				oDS = new DataSet();
				oDT1.TableName = "INPUT_MAIN";

				// PROCESS_ID is the only column added with the last flag set to true, and it
				// becomes the primary key below, so each row needs a distinct PROCESS_ID.
				oTools.AddInputDataColumn(ref oDT1, "PROCESS_ID", 	CEnumerator.DBManager.DataTypes.INTEGER, true, true);
				oTools.AddInputDataColumn(ref oDT1, "FILE_ID", 		CEnumerator.DBManager.DataTypes.INTEGER, true, false);
				oTools.AddInputDataColumn(ref oDT1, "FILE_NAME", 	CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
				oTools.AddInputDataColumn(ref oDT1, "FILE_LOCATION",CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
				oTools.AddInputDataColumn(ref oDT1, "ORDER_ID", 	CEnumerator.DBManager.DataTypes.INTEGER, true, false);
				oTools.AddInputDataColumn(ref oDT1, "PARENT_FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
				oTools.AddInputDataColumn(ref oDT1, "PARENT_FILE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
				oTools.AddInputDataColumn(ref oDT1, "QUANTITY", 	CEnumerator.DBManager.DataTypes.DECIMAL, true, false);
				oTools.AddInputDataColumn(ref oDT1, "MATERIAL", 	CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
				oTools.AddInputDataColumn(ref oDT1, "RESET_XREF_PATH",CEnumerator.DBManager.DataTypes.INTEGER, true, false);
				oDS.Tables.Add(oDT1);
				// Once the key is set, adding a row with a duplicate PROCESS_ID raises a
				// constraint error.
				oDS.Tables[ "INPUT_MAIN" ].PrimaryKey = new DataColumn[]{oDS.Tables[ "INPUT_MAIN" ].Columns[ "PROCESS_ID" ]};
			}
			finally
			{
				oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
				
				oDiagnosis = null;
				oDT1 = null;
			}
		
			// The returned set holds only the empty INPUT_MAIN table, for callers to fill.
			return oDS;
		}
		#endregion
		#endregion
	}
}
