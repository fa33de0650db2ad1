/*
 * Collects, validates and records operations performed on documents or files, and answers two
 * related lookups. A caller gets an empty input DataSet from GetSchemaLogOperation, fills the
 * first row of INPUT_MAIN, and passes it to the DataSet overload of LogOperation. That overload
 * runs ValidateLogOperation, which calls ValidateDataLogOperation for structure and then checks
 * the document or file. Only then does it call the typed overload, which builds parameters and
 * executes the DOC_OPERATION_LOG statement. The validating and logging methods report failures by
 * adding messages to the shared moBaton.Messages list and returning ReturnCode.Error, while
 * IsDocumentExists and NeedConsiderDependedChilds let exceptions reach their caller.
 */
namespace PelvaNix
{
	public partial class CDocument
	{
		/// <summary>
		/// Returns a new DataSet holding one empty INPUT_MAIN table of seven columns, keyed on
		/// PROCESS_ID. There is no catch, so an exception from AddInputDataColumn reaches the
		/// caller, although the finally block still stops diagnostics. Clearing oDtbl in the
		/// finally block does not affect the result, because the returned DataSet still holds the
		/// table.
		/// </summary>
		public System.Data.DataSet GetSchemaLogOperation()
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			System.Data.DataTable oDtbl = null;
			System.Data.DataSet oDs = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref this.moBaton);
				oDtbl = new System.Data.DataTable();
				oDs = new System.Data.DataSet();
				oDtbl.TableName = "INPUT_MAIN";
				// These column names must match the names that ValidateLogOperation and
				// LogOperation read from row 0, and the mandatory list in
				// ValidateDataLogOperation.
				oTool.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, true, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "OPERATION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oDs.Tables.Add(oDtbl);
				// Setting a primary key adds a unique constraint to the DataTable, so adding a
				// second row with the same PROCESS_ID throws a ConstraintException.
				oDs.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[]
				{
					oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
				};
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDtbl = null;
			}
			return oDs;
		}

		/// <summary>
		/// Performs the structural check on the input by passing the table name and two
		/// comma-separated column lists to CTools.ValidateInputDataTable. Returns Success only when
		/// that call returns true. Null input queues message Out 2 and returns Error, and an
		/// exception queues message Out 1 carrying the exception text.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateDataLogOperation(System.Data.DataSet oDsInput)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			// Starts as Error, and only the ValidateInputDataTable success path changes it.
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
			string sTableName = System.String.Empty;
			string sColumnMandatory = System.String.Empty;
			string sColumnRefInt = System.String.Empty;
			System.Collections.Generic.List<Wrench_Shared.CMessage> oErrors = null;
			System.Collections.Generic.List<string> oParams = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				if (oDsInput != null)
				{
					oErrors = new System.Collections.Generic.List<Wrench_Shared.CMessage>();
					// Queues a message when the DataSet has no tables, but does not return, so the
					// final result is still decided by ValidateInputDataTable below.
					if (oDsInput.Tables.Count < 1)
					{
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.OB, 36), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
					}
					Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref this.moBaton);
					sTableName = "INPUT_MAIN";
					// All seven schema columns are listed as mandatory. sColumnRefInt is passed
					// through as the next argument unchanged.
					sColumnMandatory = "PROCESS_ID,OPERATION_TYPE,IDOC_ID,FILE_ID,INT_REV_NO,VERSION_NO,DESCRIPTION";
					sColumnRefInt = "PROCESS_ID,OPERATION_TYPE";
					if (oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Out, ref oErrors, ref oDsInput, sTableName, sColumnMandatory, sColumnRefInt, null))
					{
						eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
					}
				}
				else
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
				}
			}
			catch (System.Exception ex)
			{
				oParams = new System.Collections.Generic.List<string>();
				oParams.Add(ex.Message);
				this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
			}
			finally
			{
				// Errors that ValidateInputDataTable collected into oErrors are copied here in the
				// finally block, so they are published even when an exception was caught above.
				if (oErrors != null && oErrors.Count > 0)
				{
					this.moBaton.Messages.AddRange(oErrors);
				}
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oErrors = null;
				oParams = null;
			}
			return eRetVal;
		}

		/// <summary>
		/// Checks the first INPUT_MAIN row in addition to the structural check. Each failed check
		/// sets bValidated to false without returning, so one call can queue several messages. For
		/// example, OPERATION_TYPE 9999 (if Operations does not define it) with IDOC_ID 0 and
		/// FILE_ID 0 queues message 310 and then message 2, and returns Error. Only the first row
		/// is examined.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode ValidateLogOperation(System.Data.DataSet oDsInput)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
			System.Data.DataTable oDtblDoc = null;
			System.Collections.Generic.List<string> oParams = null;
			int iOperationType = 0;
			bool bValidated = true;
			int iDocId = 0;
			int iFileId = 0;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				// The conditions short-circuit in order, so Tables["INPUT_MAIN"] is only read
				// after null, table-count and Contains checks have passed.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
				}
				else
				{
					if (this.ValidateDataLogOperation(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Success)
					{
						// A value that is not an integer, including a DBNull whose ToString is
						// empty, leaves iOperationType at 0. Such a value passes only if
						// Operations defines 0.
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION_TYPE"].ToString(), out iOperationType);
						if (!System.Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Document.Operations), iOperationType))
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 310), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
							bValidated = false;
						}
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
						// At least one of the two identifiers must be positive. Both missing or
						// non-numeric gives 0 and 0, which fails here.
						if (iDocId < 1 && iFileId < 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
							bValidated = false;
						}
						// IDOC_ID takes precedence. When it is positive, FILE_ID is not checked at
						// all. For example, IDOC_ID 5 with FILE_ID 7 only verifies document 5.
						if (iDocId > 0)
						{
							if (!this.IsDocumentExists(iDocId))
							{
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 19), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
								bValidated = false;
							}
						}
						else if (iFileId > 0)
						{
							// The file counts as existing when GetFileProperties returns a table
							// with at least one row. Null or an empty table fails with message 19.
							oDtblDoc = this.GetFileProperties(iFileId);
							if (oDtblDoc == null || oDtblDoc.Rows.Count < 1)
							{
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 19), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
								bValidated = false;
							}
						}
						if (bValidated)
						{
							eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				oParams = new System.Collections.Generic.List<string>();
				oParams.Add(ex.Message);
				this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDtblDoc = null;
				oParams = null;
			}
			return eRetVal;
		}

		/// <summary>
		/// Entry point for logging from an input DataSet. It repeats the emptiness guard,
		/// validates, parses row 0 into typed values and delegates to the typed overload. It
		/// returns Success only when both validation and the write succeed.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode LogOperation(System.Data.DataSet oDsInput)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
			int iObjectID = 0;
			int iFileId = 0;
			int iRevisionNo = 0;
			int iVersionNo = 0;
			int iOperationType = 0;
			System.Collections.Generic.List<string> oParams = new System.Collections.Generic.List<string>();
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
				}
				else
				{
					// Any code other than Error counts as passing here, not only Success.
					if (this.ValidateLogOperation(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Error)
					{
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iObjectID);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
						// INT_REV_NO and VERSION_NO are not range-checked by validation. TryParse
						// turns a non-numeric value into 0, which is then logged as 0.
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION_TYPE"].ToString(), out iOperationType);
						// The integer is cast straight to the enum, which validation has already
						// checked with IsDefined. A DBNull DESCRIPTION becomes an empty string
						// through ToString.
						if (this.LogOperation((Wrench_Shared.CEnumerator.Document.Operations)iOperationType, iObjectID, iFileId, iRevisionNo, iVersionNo, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString()) != Wrench_Shared.CEnumerator.ReturnCode.Error)
						{
							eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				oParams = new System.Collections.Generic.List<string>();
				oParams.Add(ex.Message);
				this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oParams = null;
			}
			return eRetVal;
		}

		/// <summary>
		/// Writes one operation-log row and can also be called directly without the DataSet path.
		/// It takes a fresh id from GetNextId, builds the parameter DataSet with MakeParm, has
		/// CSQLManager produce the DOC_OPERATION_LOG statement from it, and executes that
		/// statement. The result is normalised to Success or Error, and every failure also queues a
		/// message.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode LogOperation(Wrench_Shared.CEnumerator.Document.Operations eOperation, int iObject_ID, int iFileId, int iRevisionNo, int iVersionNo, string sDescription)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			Wrench_Utilities.CTools oTools = null;
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
			System.Data.DataSet oDbParams = null;
			System.Collections.Generic.List<string> oParams = null;
			string sSQL = string.Empty;
			int iNextID = 0;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				if (iObject_ID < 1 && iFileId < 1)
				{
					// The exception is caught by this method's own catch block, which turns it
					// into message Out 1 with the exception text and returns Error.
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2));
				}
				Wrench_Utilities.CDBManager oDbMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
				oTools = new Wrench_Utilities.CTools(ref this.moBaton);
				iNextID = this.GetNextId(Wrench_Shared.CEnumerator.Document.Identifiers.DOC_OPERATION_LOG, 1);
				// oDbParams starts as null and is passed by reference, so MakeParm is responsible
				// for creating it on the first call and appending on later ones.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iNextID.ToString());
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "OPERATION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, ((int)eOperation).ToString());
				// A non-positive identifier is sent as a null parameter value rather than as the
				// number. For example, IDOC_ID 0 with FILE_ID 12 logs a null document and file 12.
				if (iObject_ID > 0)
				{
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iObject_ID.ToString());
				}
				else
				{
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, null);
				}
				if (iFileId > 0)
				{
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString());
				}
				else
				{
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, null);
				}
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName);
				// The timestamp is produced by CTools.GetDate with minute accuracy and the
				// DD_MM_YYYY format option, and the session's login name and workstation id are
				// recorded with it.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "LOG_TIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Timestamp, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Minutes, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY));
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, sDescription);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iRevisionNo.ToString());
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iVersionNo.ToString());
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "IP_ADDRESS", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, this.moBaton.msWorkStationID);
				sSQL = Wrench_SQLBank.CSQLManager.GetSQL("DOC_OPERATION_LOG", oDbParams);
				eRetVal = oDbMgr.ExecuteSQL(sSQL);
				// Any result from ExecuteSQL other than Success is reduced to Error, with message
				// OB 26 queued.
				if (eRetVal != Wrench_Shared.CEnumerator.ReturnCode.Success)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.OB, 26), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
					eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
				}
				else
				{
					eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
				}
			}
			catch (System.Exception ex)
			{
				oParams = new System.Collections.Generic.List<string>();
				oParams.Add(ex.Message);
				this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
				eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDbParams = null;
				oTools = null;
				oParams = null;
			}
			return eRetVal;
		}

		/// <summary>
		/// Returns true when DOC_INFO has at least one row whose IDOC_ID equals the given id. An id
		/// below 1 throws NucleusException. There is no catch, so that exception and any database
		/// exception go to the caller. ValidateLogOperation only calls this with a positive id,
		/// inside its own try block.
		/// </summary>
		public bool IsDocumentExists(int iDocId)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			System.Data.DataSet oDbParams = null;
			bool bExists = false;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				if (iDocId < 1)
				{
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2));
				}
				Wrench_Utilities.CDBManager oDbMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
				oDbParams = null;
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDbParams, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iDocId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
				if (oDbMgr.GetRowCount("DOC_INFO", "IDOC_ID", oDbParams) > 0)
				{
					bExists = true;
				}
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDbParams = null;
			}
			return bExists;
		}

		/// <summary>
		/// Runs message-bank query Out 42 with the document id as its only parameter. Returns true
		/// only when the first row's CONSIDER_DEPENDENT reads exactly "1", and an empty result
		/// gives false. An id below 1 throws, and so does a null result or one with no tables. No
		/// catch is present, so these exceptions reach the caller.
		/// </summary>
		public bool NeedConsiderDependedChilds(int iDocId)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			System.Data.DataSet oDs = null;
			System.Collections.Generic.List<string> oParams = null;
			bool bRetVal = false;
			System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL> aRetSQL = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				if (iDocId < 1)
				{
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Out, 2));
				}
				Wrench_Utilities.CDBManager oDbMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
				oParams = new System.Collections.Generic.List<string>();
				oParams.Add(iDocId.ToString());
				aRetSQL = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>
				{
					new Wrench_DataContract.Utilities.SQL
					{
						Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Out, 42),
						Parameter = oParams
					}
				};
				oDs = oDbMgr.GetData(aRetSQL, false);
				// A result with a table but no rows is not an error and leaves the return value
				// false. Any value other than the string "1", such as "0" or an empty string from
				// DBNull, also gives false.
				if (oDs == null || oDs.Tables.Count < 1)
				{
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.OB, 26));
				}
				else if (oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["CONSIDER_DEPENDENT"].ToString().Equals("1"))
				{
					bRetVal = true;
				}
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDs = null;
				oParams = null;
				aRetSQL = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Builds the empty check-out input DataSet in the same way as GetSchemaLogOperation: one
		/// INPUT_MAIN table of thirteen columns keyed on PROCESS_ID. FILE_ID, MAC_ID and COUT_PATH
		/// pass false as the first flag to AddInputDataColumn, while the other columns pass true.
		/// Nothing in this file reads this schema back.
		/// </summary>
		public System.Data.DataSet GetSchemaCheckOut()
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			System.Data.DataSet oRetVal = null;
			System.Data.DataTable oDtbl = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
				oDtbl = new System.Data.DataTable();
				Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref this.moBaton);
				oRetVal = new System.Data.DataSet();
				oDtbl.TableName = "INPUT_MAIN";
				oTool.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, true, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, false, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "MAC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "COUT_PATH", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "COUT_COMMENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "PRESERVE_ORIGINAL_FILE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "LCS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "USER_REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "USER_REV_NO_INDEX", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "USER_REV_NO_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "REV_NO_INDEX", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "REV_NO_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oTool.AddInputDataColumn(ref oDtbl, "REV_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, (string)null, (string)null, (string)null, false, false, 0);
				oRetVal.Tables.Add(oDtbl);
				oRetVal.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[]
				{
					oRetVal.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
				};
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
				oDiag = null;
				oDtbl = null;
			}
			return oRetVal;
		}
	}
}
