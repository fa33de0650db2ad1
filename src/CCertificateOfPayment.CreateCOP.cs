/*
 * Creates and updates certificate-of-payment header records, each after its own validation pass.
 * Both public methods collect SQL statements and audit details in lists, add more through
 * ManageCOP, and run all statements in one ExecuteSQL call. Audit details are logged only after
 * that call succeeds. Problems are reported by adding messages to moBaton.Messages and returning a
 * non-success code rather than by throwing; caught exceptions become internal-error messages. The
 * validation methods stop early on structural or access failures, but collect field-level failures
 * so that several messages can be reported at once.
 */
using System;

namespace PelvaNix {
	public partial class CCertificateOfPayment {

		/// <summary>
		/// Inserts a new COP header as a Draft and assigns it a new id. The insert and any
		/// statements added by ManageCOP run together, and the reference number is marked as used
		/// only afterwards. On any non-success result the id is cleared from the input object
		/// again.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode CreateCOP(Wrench_DataContract.CertificateOfPayment.COP ocop) {
			// Stays Failed on every early exit and on exceptions; it becomes Success only when the
			// end of the try block is reached.
			Wrench_Shared.CEnumerator.ReturnCode _oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed; //assume failed

			///<summary> Variable Declartion for procedure related objects</summary>
			Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			// Created inside the try block so that a constructor failure is caught and reported
			// like any other error.
			Wrench_Utilities.CDBManager _oDBManager = null;
			Wrench_Utilities.CTools _oTools = new Wrench_Utilities.CTools(ref moBaton);
			System.Data.DataSet _oDs;
			System.Collections.Generic.List<string> _sListOfParameters = null;
			System.Collections.Generic.List<string> _oStrList = null;
			// Audit entries are gathered here by AuditChange and ManageCOP, and are written by
			// LogOperation only after the SQL has executed.
			System.Collections.Generic.List<Wrench_DataContract.Utilities.LogDetails> _oListOfLogDetails = new System.Collections.Generic.List<Wrench_DataContract.Utilities.LogDetails>(); //for audit logging
			int _iCOPId = -1;
			try {
				//Log Diagnostics
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

				//Initiate DB Operation
				_oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				//Perform Validations
				if (ValidateCreateCOP(ocop) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed;
					goto TheExit;
				}

				// Each string added to this list is a complete SQL statement; ManageCOP appends
				// its own statements to the same list. GetNextId then reserves one id, which is
				// written both to the insert parameters and to the input object, so that ManageCOP
				// sees the new COP_ID.
				_oStrList = new System.Collections.Generic.List<string>();

				//Get generated system generated identities, if any defined in Current_Identity
				_iCOPId = GetNextId(Wrench_Shared.CEnumerator.CertificateOfPayment.Identifiers.CertificateOfPaymentMaster, 1);

				//Assigning the System generated Id's to respective objects
				ocop.copDetails.COP_ID = _iCOPId;

				// Each MakeParm call adds one column/value pair to the DataSet, and GetSQL turns
				// the pairs into the COP_HDR insert. Optional fields without a value are left out,
				// so the table's own defaults or nulls apply to them.
				_oDs = new System.Data.DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_ID),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, _iCOPId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				// ORDER_ID is read with .Value, so a null order id throws here and ends in the
				// catch block as an internal-error message.
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.ORDER_ID),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ocop.copDetails.ORDER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COMMITMENT_ID),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ocop.copDetails.COMMITMENT_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_REF_NO),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Str, ocop.copDetails.COP_REF_NO.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				// The status is always set to Draft, whatever the caller supplied;
				// ValidateUpdateCOP later allows edits only while the status is Draft or Rejected.
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_STATUS),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ((int)Wrench_Shared.CEnumerator.CertificateOfPayment.COPStatus.Draft).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				if (ocop.copDetails.CURRENCY_ID.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CURRENCY_ID),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ocop.copDetails.CURRENCY_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}

				// DateTime.MinValue counts as no date and is not written, the same as a null
				// CERTIFIED_ON.
				if (ocop.copDetails.CERTIFIED_ON.HasValue) {
					if (ocop.copDetails.CERTIFIED_ON.Value != System.DateTime.MinValue) {
						Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CERTIFIED_ON),
							Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, ocop.copDetails.CERTIFIED_ON.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
					}
				}
				if (ocop.copDetails.CLAIMED_AMOUNT.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CLAIMED_AMOUNT),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, ocop.copDetails.CLAIMED_AMOUNT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}
				if (ocop.copDetails.CERTIFICATION_AMOUNT.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CERTIFICATION_AMOUNT),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, ocop.copDetails.CERTIFICATION_AMOUNT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}
				// The creator and the last editor are both the current user, and both timestamps
				// come from GetDate at second accuracy, so a new record starts out looking just
				// edited.
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CREATED_BY),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CREATED_ON),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, _oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DBTimeStampFormat), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.LAST_EDITED_BY),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.LAST_EDITED_ON),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, _oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DBTimeStampFormat), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);

				// Only a statement string is stored; nothing touches the database until ExecuteSQL
				// runs.
				_oStrList.Add(Wrench_SQLBank.CSQLManager.GetSQL("COP_HDR", _oDs));

				//Do the audit related operations
				_oTools.AuditChange(_oListOfLogDetails, Wrench_Shared.CEnumerator.Objects.CertificateOfPayment, _iCOPId, -1, (int)Wrench_Shared.CEnumerator.ChangeOperation.Add,
					(Wrench_Shared.CEnumerator.Objects)(-1), -1, -1, "COP_HDR", nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_ID), string.Empty, _oDs, string.Empty, false);

				// Receives the list and the audit details by ref. A failure here leaves the header
				// insert unexecuted, because ExecuteSQL has not run yet.
				if (ManageCOP(ocop, ref _oStrList, ref _oListOfLogDetails) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed;
					goto TheExit;
				}
				// The Count check skips the database call when no statement was built.
				if (_oStrList.Count > 0 && _oDBManager.ExecuteSQL(_oStrList) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed;
					goto TheExit;
				}

				// Runs only after the statements have executed, so a reference number is marked
				// against the new id only when the record exists. It is skipped when COP_REF_NO is
				// null.
				if (ocop.copDetails.COP_REF_NO != null && new CNumberGenerator(ref moBaton).UpdateNumberGenerationStatus(ocop.copDetails.COP_REF_NO,
								(int)Wrench_Shared.CEnumerator.Objects.CertificateOfPayment, _iCOPId, false) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.SuccessWithWarning;
				}
				// The new id is written again so that the caller sees it after a successful
				// create.
				ocop.copDetails.COP_ID = _iCOPId;

				new PelvaNix.CUtility(ref moBaton).LogOperation(_oListOfLogDetails);

				_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
			} catch (Exception ex) {
				// The exception text is passed as a message parameter, and _oOutputRC keeps the
				// value it had when the exception was thrown.
				_sListOfParameters = new System.Collections.Generic.List<string>();
				_sListOfParameters.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP, (int)Wrench_Shared.CEnumerator.Message.OtherMessage,
					_sListOfParameters, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
			} finally {
				// Undoes the id assignment made before the insert, so a failed create never hands
				// back an id for a row that may not exist. Gotos to TheExit also pass through
				// here, because leaving the try block runs finally.
				if (_oOutputRC != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					ocop.copDetails.COP_ID = null;
				}
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
				_oDiagnostics = null;

				_oDBManager = null;
				_oTools = null;
				_sListOfParameters = null;
			}

		// Every goto lands here after the finally block has run.
		TheExit: { }
			return _oOutputRC;
		}

		///<summary>This procedure validates update COP request</summary>
		///<param name = "ocop">COP object</param>
		///<returns>Return code to indicate the success or failure of the operation</returns>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateCOP(Wrench_DataContract.CertificateOfPayment.COP ocop) {
			// Early exits (missing data, invalid input, project, access, missing record, status)
			// return at once. Field checks (currency, certified date, reference number) only clear
			// _bValidationResult, so all of their messages are added before the method returns
			// Failed.
			Wrench_Shared.CEnumerator.ReturnCode _oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed; //assume failed

			///<summary> Variable Declartion for procedure related objects</summary>
			Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			CUtility _oUtility = new CUtility(ref moBaton);
			Wrench_Utilities.CDBManager _oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Utilities.CTools _oTools = new Wrench_Utilities.CTools(ref moBaton);
			System.Data.DataSet _oDataSet = null;
			System.Data.DataSet _oDs = null;
			System.Collections.Generic.List<string> _oStrList = null;
			System.Collections.Generic.List<string> _sSafeSQLParams = null;
			bool _bValidationResult = true;

			int _iProjectID = -1;
			int _iCOPID = -1;
			try {
				//Log Diagnostics
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

				// Checked before COP_ID is dereferenced; this failure adds a NoDataObject message
				// itself, while failures from ValidateInputData, ValidateProject and CheckSecurity
				// add no message here.
				if (ocop == null || ocop.copDetails == null) {
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
						(int)Wrench_Shared.CEnumerator.Message.NoDataObject, (System.Collections.Generic.List<string>)null, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
					goto TheExit;
				}
				//Validate input in COP object for security and consisteny first
				if (_oUtility.ValidateInputData(ocop) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					goto TheExit;
				}
				// A null COP_ID throws InvalidOperationException; the catch block turns it into an
				// OtherMessage error and the method returns Failed.
				_iCOPID = ocop.copDetails.COP_ID.Value;
				// The project is checked only for a positive order id; a null, zero or negative
				// ORDER_ID skips the check.
				if (ocop.copDetails.ORDER_ID.HasValue) {
					if (ocop.copDetails.ORDER_ID.Value > 0) {
						_iProjectID = ocop.copDetails.ORDER_ID.Value;
						if (ValidateProject(_iProjectID) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
							goto TheExit;
						}
					}
				}

				// Requires write access on this specific COP for the login name; any result other
				// than Allow stops validation.
				CSecurity _oSecurity = new CSecurity(ref moBaton);
				if (_oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.CertificateOfPayment, _iCOPID,
					Wrench_Shared.CEnumerator.CertificateOfPayment.Security.WriteAccess, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allow) {
					goto TheExit;
				}

				_sSafeSQLParams = new System.Collections.Generic.List<string>();

				_sSafeSQLParams.Add(_iCOPID.ToString());

				// Loads the stored record, both to prove the COP exists and to read its current
				// status rather than trusting the status sent by the caller.
				_oDataSet = _oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.COP,
					(int)Wrench_Shared.CEnumerator.CertificateOfPayment.SQL.GetCOPDetails, _sSafeSQLParams), false);
				if (_oDataSet == null || _oDataSet.Tables.Count == 0 || _oDataSet.Tables[0].Rows.Count == 0) {
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
						(int)Wrench_Shared.CEnumerator.Message.COPNotFound, (System.Collections.Generic.List<string>)null, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
					goto TheExit;
				}

				// The stored COP_STATUS is converted through its string form to the enum. Only
				// Draft and Rejected records can be edited; for example, a record in any other
				// status is refused with InvalidCOPStatus.
				Wrench_Shared.CEnumerator.CertificateOfPayment.COPStatus eCOPStatus = (Wrench_Shared.CEnumerator.CertificateOfPayment.COPStatus)System.Convert.ToInt32(_oDataSet.Tables[0].Rows[0]["COP_STATUS"].ToString());
				if (eCOPStatus != Wrench_Shared.CEnumerator.CertificateOfPayment.COPStatus.Draft
					&& eCOPStatus != Wrench_Shared.CEnumerator.CertificateOfPayment.COPStatus.Rejected) {
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
						(int)Wrench_Shared.CEnumerator.Message.InvalidCOPStatus, (System.Collections.Generic.List<string>)null, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
					goto TheExit;
				}

				//Check Currency
				if (ocop.copDetails.CURRENCY_ID.HasValue) {
					// The currency must exist in CURRENCY_MASTER; a row count of zero or less
					// counts as not found.
					_oDs = new System.Data.DataSet();
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(ocop.copDetails.CURRENCY_ID), Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
						ocop.copDetails.CURRENCY_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
					if (_oDBManager.GetRowCount("CURRENCY_MASTER", "CURRENCY_ID", _oDs) <= 0) {
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
						(int)Wrench_Shared.CEnumerator.Message.CurrencyNotFound, (System.Collections.Generic.List<string>)null
						, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
						_bValidationResult = false;
					}
				}
				// Today's date is parsed from the GetDate string. If the parse fails, dt stays
				// DateTime.MinValue, and every certified date other than MinValue is then
				// rejected.
				DateTime dt;
				if (ocop.copDetails.CERTIFIED_ON.HasValue) {
					DateTime.TryParse(_oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MonthDayYear), out dt);
					// A certified date on or after dt is refused; for example, if dt is today, a
					// date one day earlier passes. MinValue is exempt because it means that no
					// date is stored.
					if (ocop.copDetails.CERTIFIED_ON.Value >= dt) {
						if (ocop.copDetails.CERTIFIED_ON.Value != System.DateTime.MinValue) {
							moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
								(int)Wrench_Shared.CEnumerator.Message.InvalidCertifiedOnDate, (System.Collections.Generic.List<string>)null, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
							_bValidationResult = false;
						}
					}
				}
				//Validate COP Reference Number
				if (ocop.copDetails.COP_REF_NO != null && ocop.copDetails.COP_REF_NO.Length > 0) {
					// Looks for other COP_HDR rows with the same reference number. The NotEqual
					// condition on COP_ID excludes this record; for example, COP 7 keeping its own
					// number finds no match, but reusing the number of COP 9 does.
					_oDs = new System.Data.DataSet();
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(ocop.copDetails.COP_REF_NO), Wrench_Shared.CEnumerator.DBManager.DataTypes.Str, ocop.copDetails.COP_REF_NO.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(ocop.copDetails.COP_ID), Wrench_Shared.CEnumerator.DBManager.DataTypes.Str, ocop.copDetails.COP_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.NotEqual);
					if (_oDBManager.GetRowCount("COP_HDR", "COP_ID", _oDs) > 0) {
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
							(int)Wrench_Shared.CEnumerator.Message.RefNumberCOPExists, (System.Collections.Generic.List<string>)null, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
						_bValidationResult = false;
					}
				}

				// Success only if none of the field checks cleared the flag.
				if (_bValidationResult) {
					_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
				}

			} catch (Exception ex) {
				_oStrList = new System.Collections.Generic.List<string>();
				_oStrList.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP,
					(int)Wrench_Shared.CEnumerator.Message.OtherMessage, _oStrList, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
			} finally {
				//Log Diagnostics
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

				_oDiagnostics = null;
				_oDBManager = null;
				_oUtility = null;
				_oStrList = null;
			}

		TheExit: { }

			return _oOutputRC;
		}

		///<summary>This procedure updates COP</summary>
		///<param name="ocop">COP object</param>
		///<returns>Returns the success or failure of the operation</returns>
		public Wrench_Shared.CEnumerator.ReturnCode UpdateCOP(Wrench_DataContract.CertificateOfPayment.COP ocop) {
			// Updates only the header columns that the caller supplied, plus the last-edited
			// fields. Unlike CreateCOP, it neither changes COP_STATUS nor touches the
			// reference-number generation status, and it leaves COP_ID on the input object
			// untouched on failure.
			Wrench_Shared.CEnumerator.ReturnCode _oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Failed; //assume failed

			///<summary> Variable Declartion for procedure related objects</summary>
			Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager _oDBManager = null;
			Wrench_Utilities.CTools _oTools = new Wrench_Utilities.CTools(ref moBaton);
			System.Data.DataSet _oDs;
			System.Collections.Generic.List<string> _sListOfParameters = null;
			System.Collections.Generic.List<string> _oSQLStringList = null;
			System.Collections.Generic.List<string> _oStrList = null;
			System.Collections.Generic.List<Wrench_DataContract.Utilities.LogDetails> _oListOfLogDetails = new System.Collections.Generic.List<Wrench_DataContract.Utilities.LogDetails>(); //for audit logging

			int _iCOPId = -1;
			try {
				//Log Diagnostics
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

				//Initiate DB Operation
				_oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				//Perform validations
				if (ValidateUpdateCOP(ocop) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					goto TheExit;
				}
				// Safe to read here, because ValidateUpdateCOP has already required a non-null
				// COP_ID.
				_iCOPId = ocop.copDetails.COP_ID.Value;

				_oStrList = new System.Collections.Generic.List<string>();

				// The DataSet holds only the columns to change, and it becomes the SET clause; an
				// empty COP_REF_NO is treated like null and the stored value is left as it is.
				_oDs = new System.Data.DataSet();

				//Set the input data for the details table
				if (ocop.copDetails.COP_REF_NO != null && ocop.copDetails.COP_REF_NO.Length > 0) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_REF_NO),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Str, ocop.copDetails.COP_REF_NO, Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}

				if (ocop.copDetails.CURRENCY_ID.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CURRENCY_ID),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ocop.copDetails.CURRENCY_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}

				// As in CreateCOP, DateTime.MinValue is treated as no date and is not written.
				if (ocop.copDetails.CERTIFIED_ON.HasValue && ocop.copDetails.CERTIFIED_ON.Value != System.DateTime.MinValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CERTIFIED_ON),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, ocop.copDetails.CERTIFIED_ON.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}
				if (ocop.copDetails.CLAIMED_AMOUNT.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CLAIMED_AMOUNT),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, ocop.copDetails.CLAIMED_AMOUNT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}
				if (ocop.copDetails.CERTIFICATION_AMOUNT.HasValue) {
					Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.CERTIFICATION_AMOUNT),
						Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, ocop.copDetails.CERTIFICATION_AMOUNT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				}

				// The last-edited user and time are added on every update, even when no other
				// field was supplied.
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.LAST_EDITED_BY),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
				Wrench_SQLBank.CSQLManager.MakeParm(ref _oDs, nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.LAST_EDITED_ON),
					Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, _oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DBTimeStampFormat), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);

				// Guards against an empty parameter set so that no UPDATE with an empty SET clause
				// is produced.
				if (_oDs != null && _oDs.Tables.Count > 0 && _oDs.Tables[0].Rows.Count > 0) {
					_oSQLStringList = new System.Collections.Generic.List<string>();
					// The SET clause is built using the client's time zone, and the COP id is the
					// second parameter for the UpdateCOPHeader template.
					_oSQLStringList.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, _oDs));
					_oSQLStringList.Add(_iCOPId.ToString());
					_oStrList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.COP, (int)Wrench_Shared.CEnumerator.CertificateOfPayment.RowBasedSQL.UpdateCOPHeader, _oSQLStringList));
				}

				//Do the audit related operations
				_oTools.AuditChange(_oListOfLogDetails, Wrench_Shared.CEnumerator.Objects.CertificateOfPayment, _iCOPId, -1, (int)Wrench_Shared.CEnumerator.ChangeOperation.Edit,
					(Wrench_Shared.CEnumerator.Objects)(-1), -1, -1, "COP_HDR", nameof(Wrench_DataContract.CertificateOfPayment.COPDetails.COP_ID), string.Empty, _oDs, string.Empty, false);

				// ManageCOP appends its statements after the header update, so all of them run in
				// the same ExecuteSQL call.
				if (ManageCOP(ocop, ref _oStrList, ref _oListOfLogDetails) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					goto TheExit;
				}
				// A database failure returns Failed without logging the audit details, so the
				// audit log records only edits that were executed.
				if (_oStrList.Count > 0 && _oDBManager.ExecuteSQL(_oStrList) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
					goto TheExit;
				}

				CUtility _oUtility = new CUtility(ref moBaton);
				_oUtility.LogOperation(_oListOfLogDetails);

				_oOutputRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
			} catch (Exception ex) {
				_sListOfParameters = new System.Collections.Generic.List<string>();
				_sListOfParameters.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COP, (int)Wrench_Shared.CEnumerator.Message.OtherMessage,
					_sListOfParameters, (int)Wrench_Shared.CEnumerator.MessageType.InternalError));
			} finally {
				_oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
				_oDiagnostics = null;

				_oDBManager = null;
				_oTools = null;
				_sListOfParameters = null;
			}

		// Reached from every goto after the finally block has run; _oOutputRC is still Failed
		// there.
		TheExit: { }
			return _oOutputRC;
		}
	}
}
