/*
 * Records a recipient's acknowledgement of a transmittal and manages the files attached to that
 * acknowledgement. It works on DataSet inputs whose table layouts the schema methods define.
 * Acknowledge checks its input and writes the acknowledgement fields and the Acknowledged status
 * in one update. When the add or remove table has rows, it then passes the same DataSet to
 * ManageAcknowledgeAttachment. That method calls ValidateManageAcknowledgeAttachment, which first
 * calls ValidateDataManageAcknowledgeAttachment for table structure and then checks status,
 * permission and file existence before any insert or delete is queued. The processing methods
 * report problems as messages on the shared moBaton and return a ReturnCode, and every method logs
 * entry and exit diagnostics.
 */
namespace PelvaNix
{
	// Project Name	:	Wrench
	// Module Name	:	BL_TRANSMITTAL
	// File Name	:	CTransmittal.cs
	// Description	:	Contains Functionality to process a Transmittal

	#region USING DIRECTIVES

	using System;
	using System.DirectoryServices;
	using System.Data;
	using System.Collections.Generic;

	using Wrench_Shared;
	using Wrench_Utilities;
	using Wrench_SQLBank;
	using Wrench_MessageBank;
	using Wrench_DataContract;
	using Model = Wrench_DataContract;
	using Contract = Wrench_DataContract;
	using Services = PelvaNix;
	using System.Linq;

	#endregion // End of Namespaces

    //Win 2 - tkt39
	/// <summary>
	/// This class contains methods to access Transmittal
	/// </summary>
	public partial class CTransmittal
	{

		//Win 2 - tkt39
		/// <summary>
		/// Used to Acknowledge transmittal by recipient
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		public CEnumerator.ReturnCode Acknowledge(DataSet oDsInput)
		{
			#region BEGIN METHODS DIAGNOSIS
			// Entry is logged before any validation so that every call, rejected ones included, is
			// traced; the matching Exit call sits in the finally block and runs on every return
			// path.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			CDBManager oDbManager = null;

			CTools oTools = null;

			// Starts as Error and is only raised at the end of the try block, so each early jump
			// to Label_Return_Error returns Error; the only values it can end with are Error,
			// WarningOperationFailed and Successful.
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Error;

			DataSet oDsGeneric = null;

			List<string> lsParam = null;

			List<string> lstStrParams = null;

			string sSQL = string.Empty;

			string sSetStatement = string.Empty;

			int iTransId = 0;

			#region CODE AREA

			try
			{
				// Requires a non-null DataSet holding an INPUT_MAIN table with at least one row,
				// because every later read uses row zero of that table; any further rows are
				// ignored.
				if (oDsInput == null || oDsInput.Tables.Count < 1
					|| !oDsInput.Tables.Contains("INPUT_MAIN")
					|| oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Message.DsNull), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);

					goto Label_Return_Error;
				}

				// Any Error from ValidateAcknowledge ends the call before a parameter is built or
				// anything is written to the database.
				if (ValidateAcknowledge(oDsInput) == CEnumerator.ReturnCode.Error)
				{
					goto Label_Return_Error;
				}

				oDsGeneric = new DataSet();
				oTools = new CTools(ref moBaton);

				#region FORM PARAMETERS

				// Each optional input column becomes a parameter only when it is not DBNull, so a
				// null value adds nothing to the set statement built below. Two fields are
				// renamed: REMARKS goes in as ACK_REMARKS and REFERENCE as ACK_REF. For example,
				// with REMARKS null and REFERENCE set, the parameters are ACKNOWLEDGE_BY,
				// ACKNOWLEDGE_ON, ACK_REF and the three system ones.
				if (oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["ACKNOWLEDGE_BY"] != DBNull.Value)
				{
					CSQLManager.MakeParm(ref oDsGeneric, "ACKNOWLEDGE_BY", CEnumerator.DBManager.DataTypes.String,
						oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["ACKNOWLEDGE_BY"].ToString());
				}

				if (oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["ACKNOWLEDGE_ON"] != DBNull.Value)
				{
					CSQLManager.MakeParm(ref oDsGeneric, "ACKNOWLEDGE_ON", CEnumerator.DBManager.DataTypes.Date,
						oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["ACKNOWLEDGE_ON"].ToString());
				}

				if (oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["REMARKS"] != DBNull.Value)
				{
					CSQLManager.MakeParm(ref oDsGeneric, "ACK_REMARKS", CEnumerator.DBManager.DataTypes.String,
						oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["REMARKS"].ToString());
				}

				if (oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["REFERENCE"] != DBNull.Value)
				{
					CSQLManager.MakeParm(ref oDsGeneric, "ACK_REF", CEnumerator.DBManager.DataTypes.String,
						oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["REFERENCE"].ToString());
				}

				// These three parameters are added on every call: the login name from moBaton, the
				// current time from CTools at millisecond accuracy, and the Acknowledged status as
				// its integer value. The set statement therefore carries them even when every
				// optional field was null.
				CSQLManager.MakeParm(ref oDsGeneric, "ACK_BY_SYS", CEnumerator.DBManager.DataTypes.String,
						moBaton.msLoginName);
				CSQLManager.MakeParm(ref oDsGeneric, "ACK_ON_SYS", CEnumerator.DBManager.DataTypes.Date,
					oTools.GetDate(CEnumerator.TimeAccuracy.MilliSeconds, CConstants.bMoveTrue));
				CSQLManager.MakeParm(ref oDsGeneric, "TRANS_STATUS", CEnumerator.DBManager.DataTypes.Number,
					((int)CEnumerator.Transmittal.TransmittalStatus.Acknowledged).ToString());

				// The set statement is built from every parameter collected above, using the
				// client time zone held in moBaton.
				sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsGeneric);

				// TryParse leaves iTransId at 0 when TRANS_ID is empty or not a whole number, so
				// such input reaches the update with 0 as the transmittal id.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["TRANS_ID"].ToString(), out iTransId);

				lsParam = new List<string>();
				lsParam.Add(sSetStatement);
				lsParam.Add(iTransId.ToString());
				// The AcknowledgeTransmittal template receives two positional values, the set
				// statement first and the transmittal id second; swapping them changes what the
				// template gets.
				sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Biz_Transmittal,
                    (int)CEnumerator.Transmittal.Sql.AcknowledgeTransmittal, lsParam);
				#endregion

				oDbManager = new CDBManager(ref moBaton);
				// An empty SQL string skips the update without counting as an error, while a
				// failed ExecuteSQL returns Error before any attachment work starts.
				if (sSQL.Length > CConstants.iMoveZero)
				{
					if (oDbManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Error)
					{
						goto Label_Return_Error;
					}
				}


				// Attachment work runs only if the add or remove table has at least one row. Both
				// tables are read without a Contains check, so callers must supply both, even
				// empty, as GetSchemaManageAcknowledgeAttachment builds them; an absent one ends
				// in the catch block with an AppError message.
				if (oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Count > 0
					|| oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Rows.Count > 0)
				{
					// A failed attachment step does not undo the acknowledgement already written;
					// the call then returns WarningOperationFailed instead of Error.
					if (ManageAcknowledgeAttachment(oDsInput) == CEnumerator.ReturnCode.Error)
					{
						eRetVal = CEnumerator.ReturnCode.WarningOperationFailed;
					}
				}


				// Only a result not already set to WarningOperationFailed is raised to Successful,
				// so a written acknowledgement with a rejected attachment list stays a warning.
				if (eRetVal != CEnumerator.ReturnCode.WarningOperationFailed)
				{
					eRetVal = CEnumerator.ReturnCode.Successful;
				}

			}
			catch (Exception exp)
			{
				// Any exception, whether from the database or from reading an absent table or
				// column, becomes an AppError message carrying the exception text, and the method
				// returns Error.
				lstStrParams = new List<string>();
				lstStrParams.Add(exp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
					(int)CEnumerator.Transmittal.Message.AppError, lstStrParams), CConstants.sMoveSpace,
                    CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                    CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                    CEnumerator.ReturnCode.Error, null);
				goto Label_Return_Error;
			}
			finally
			{
				// Runs on every path, including the jumps to Label_Return_Error out of the try and
				// catch blocks, so the exit trace always pairs with the entry trace.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDbManager = null;
				oTools = null;
				oDsGeneric = null;
				lsParam = null;
				lstStrParams = null;
			}

		Label_Return_Error:
			#endregion // End of CODE AREA
			return eRetVal;

		}//Win 2 - tkt39

		/// <summary>
		/// Used to get schema for manage acknowledge attachment
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public DataSet GetSchemaManageAcknowledgeAttachment()
		{
			#region BEGIN METHODS DIAGNOSIS
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			CTools oTools = null;

			DataSet oDsSchema = null;

			DataTable oDataTable = null;

			#region CODE AREA

			try
			{
				// Builds the empty three-table input layout that ManageAcknowledgeAttachment and
				// its validators read: INPUT_MAIN for the transmittal, plus one table for files to
				// add and one for files to remove.
				oTools = new CTools(ref moBaton);
				oDsSchema = new DataSet();
				oDataTable = new DataTable();

				#region INPUT  uploaded files for a transmittal DEFINITION


				oDataTable.TableName = "INPUT_MAIN";

				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);
				oTools.AddInputDataColumn(ref oDataTable, "TRANS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);
				oDsSchema.Tables.Add(oDataTable);
				// Making PROCESS_ID the primary key means the DataTable rejects a second
				// INPUT_MAIN row with the same PROCESS_ID, and the key column cannot hold null.
				oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};

				//add ACKNOWLEDGEment files
				oDataTable = null; //To Reused
				oDataTable = new DataTable();
				

				oDataTable.TableName = "INPUT_ACKNOWLEDGE_ATTACHMENT_ADD";
				// In both file tables PROCESS_ID is nullable in its column definition but flagged
				// for required-field validation, whereas FILE_ID and DESCRIPTION are not flagged.
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: true, bDoRequiredFieldValidation: true);
				oTools.AddInputDataColumn(ref oDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: true, bDoRequiredFieldValidation: false);
				oTools.AddInputDataColumn(ref oDataTable, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, bIsNullable: true, bDoRequiredFieldValidation: false);
				oDsSchema.Tables.Add(oDataTable); 


				//delete ACKNOWLEDGE files
				oDataTable = null; //To Reused
				oDataTable = new DataTable();


				oDataTable.TableName = "INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE";
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: true, bDoRequiredFieldValidation: true);
				oTools.AddInputDataColumn(ref oDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: true, bDoRequiredFieldValidation: false);
				oDsSchema.Tables.Add(oDataTable);


				#endregion

			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oTools = null;
				oDataTable = null;
			}

		#endregion

			return oDsSchema;

		}//Win 2 - tkt39

		/// <summary>
		/// Use for Manage Acknowledgement
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateDataManageAcknowledgeAttachment(DataSet oDsInput)
		{
			#region BEGIN METHODS DIAGNOSIS
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			#region DECLARATIONS

			// Stays Error unless all three table checks pass; null input and too few tables also
			// return Error.
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Error;

			string sTables = string.Empty;

			string sCols = string.Empty;
			string sAllCols = string.Empty;

			// Messages from the table checks are gathered here and copied to moBaton in the
			// finally block, so they reach the caller on success, failure and exception alike.
			List<CMessage> oMessages = null;

			List<string> lstStrParams = null;
			bool bMainTemp = false;

			bool bADD_AttmntValidation = false;

			bool bREMOVE_AttmntValidation = false;

			#endregion

			#region CODE AREA
			try
			{
				if (oDsInput != null)
				{
					oMessages = new List<CMessage>();

					#region DATASET VALIDATIONS


					// Fewer than three tables fails at once with a structure message; this count
					// does not check which tables are present.
					if (oDsInput.Tables.Count < 3)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
							(int)CEnumerator.Transmittal.Message.DsStructureError), CConstants.sMoveSpace,
                            CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                            CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Error, null);

						goto Label_Return_Error;
					}
					#endregion Main / Header Dataset

					CTools oTools = new CTools(ref moBaton);

					#region INPUT VALIDATIONS

					#region Main / Header Table

					sTables = "INPUT_MAIN";
					sCols = "PROCESS_ID,TRANS_ID";
					sAllCols = "PROCESS_ID,TRANS_ID";

					// INPUT_MAIN is validated with an extra list of all allowed columns, which the
					// two file tables are not given; each call receives its column names as one
					// comma-separated string.
					bMainTemp = oTools.ValidateInputDataTable(CEnumerator.Modules.Biz_Transmittal, ref oMessages,
						ref oDsInput, sTables, sCols, sAllCols);

					#endregion Main / Header Table

					#region INPUT_ACKNOWLEDGE_ATTACHMENT_ADD

					sTables = "INPUT_ACKNOWLEDGE_ATTACHMENT_ADD";
					sCols = "PROCESS_ID,FILE_ID,DESCRIPTION";

					bADD_AttmntValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.Biz_Transmittal, ref oMessages,
						ref oDsInput, sTables, sCols);

					#endregion // INPUT_ACKNOWLEDGE_ATTACHMENT

					#region INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE

					sTables = "INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE";
					sCols = "PROCESS_ID,FILE_ID";

					bREMOVE_AttmntValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.Biz_Transmittal, ref oMessages,
						ref oDsInput, sTables, sCols);

					#endregion // INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE

					#endregion INPUT VALIDATIONS

					// All three checks run before this test, so messages from every table are
					// gathered even when the first one fails; a single false result is enough to
					// return Error.
					if (bMainTemp == true && bREMOVE_AttmntValidation == true && bADD_AttmntValidation == true)
					{
						eRetVal = CEnumerator.ReturnCode.Successful;
					}

				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage
						(CEnumerator.Modules.Biz_Transmittal, (int)CEnumerator.Transmittal.Message.DsNull),
						CConstants.sMoveSpace, CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
				}
			}
			catch (Exception exp)
			{
				lstStrParams = new List<string>();
				lstStrParams.Add(exp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
					(int)CEnumerator.Transmittal.Message.AppError, lstStrParams), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
				goto Label_Return_Error;
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}

				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oMessages = null;
				lstStrParams = null;
			}
		#endregion // End of CODE AREA

		Label_Return_Error:
			return eRetVal;

		}//Win 2 - tkt39

		/// <summary>
		/// Used to manage acknowledge attachment
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateManageAcknowledgeAttachment(DataSet oDsInput)
		{
			#region BEGIN METHODS DIAGNOSIS
			// Decides whether the current user may change the acknowledgement attachments of the
			// transmittal named in INPUT_MAIN. Structure errors and failed database lookups leave
			// early with a message. Each failed business rule only clears bCanManage, and checking
			// goes on.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			#region DECLARATIONS

			CDBManager oDbManager = null;

			CSecurity oSecurity = null;

			CDocument oDocument = null;

			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Error;

			DataSet oDsGeneric = null;

			DataSet oDsTransmit = null;

			List<string> lsParam = null;

			List<string> lstStrParams = null;

			int iTransId = 0;

			int iTransStatus = 0;

			int iFileId = 0;

			bool bCanManage = true;

			bool bIsOriginator = false;

			// Only a value of 1 selects the stale-transmittal permission below; -1 and every other
			// value lead to the ordinary admin permission.
			int iIsOldRev = -1;

			#endregion

			#region CODE AREA

			try
			{
				// Same entry rule as ManageAcknowledgeAttachment, including at least three tables,
				// because the add table is read further down.
				if (oDsInput == null || oDsInput.Tables.Count < 3
					|| !oDsInput.Tables.Contains("INPUT_MAIN")
					|| oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Message.DsNull), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);

					goto Label_Return_Error;
				}

				if (ValidateDataManageAcknowledgeAttachment(oDsInput) == CEnumerator.ReturnCode.Error)
				{
					goto Label_Return_Error;
				}

				// A TRANS_ID that does not parse leaves 0, which is then used for both lookups and
				// the detail query.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["TRANS_ID"].ToString(), out iTransId);

				#region GET TRANSMITTAL STATUS AND VALIDATE STATUS


				oDbManager = new CDBManager(ref moBaton);
				oDsGeneric = new DataSet();

				CSQLManager.MakeParm(ref oDsGeneric, "TRANS_ID", CEnumerator.DBManager.DataTypes.Number, iTransId.ToString());

				// Only an acknowledged transmittal may have its acknowledgement attachments managed;
				// a failed lookup is reported as transmittal not found.
				if (oDbManager.GetFieldValue("TRANSMITTAL_MST", "TRANS_STATUS", ref iTransStatus, oDsGeneric) == CEnumerator.ReturnCode.Error)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Message.TransmittalNotFound), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
					goto Label_Return_Error;
				}

				// A status other than Acknowledged clears bCanManage, but checking continues, so
				// the permission and file checks below still run.
				if (iTransStatus != (int)CEnumerator.Transmittal.TransmittalStatus.Acknowledged)
				{
					bCanManage = false;
				}

				#endregion

				#region GET TRANSMITTAL OLD REVISION STATUS

				// A new parameter set with the same TRANS_ID is used for the old-revision lookup;
				// a failure here is also reported as transmittal not found.
				oDsGeneric = new DataSet();

				CSQLManager.MakeParm(ref oDsGeneric, "TRANS_ID", CEnumerator.DBManager.DataTypes.Number, iTransId.ToString());

				if (oDbManager.GetFieldValue("TRANSMITTAL_MST", "TRANSMIT_OLD_REVISION", ref iIsOldRev, oDsGeneric) == CEnumerator.ReturnCode.Error)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Message.TransmittalNotFound), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
					goto Label_Return_Error;
				}
				#endregion

				#region CHECK IF User IS ORIGINATOR OR NOT

				oDsTransmit = new DataSet();

				lsParam = new List<string>();
				lsParam.Add(iTransId.ToString());
				lsParam.Add(moBaton.msLoginName);
				// The detail query gets the transmittal id and the login name, in that order, and
				// the first row's USER_ID decides whether the user is the originator.
				oDsTransmit = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Transmittal,
					(int)CEnumerator.Transmittal.Sql.GetTransmittalDetails, lsParam));

				// The user counts as originator only when the query returns a row whose USER_ID is
				// non-null, non-empty and exactly equal to the login name under ordinal,
				// case-sensitive string comparison.
				if (oDsTransmit != null && oDsTransmit.Tables.Count > 0
					&& oDsTransmit.Tables[CConstants.iMoveZero].Rows.Count > 0
                    && oDsTransmit.Tables[CConstants.iMoveZero].Rows[CConstants.iMoveZero]["USER_ID"] != DBNull.Value
                    && oDsTransmit.Tables[CConstants.iMoveZero].Rows[CConstants.iMoveZero]["USER_ID"].ToString().Length > 0
                    && oDsTransmit.Tables[CConstants.iMoveZero].Rows[CConstants.iMoveZero]["USER_ID"].ToString() == moBaton.msLoginName)
				{
					bIsOriginator = true;
				}

				#endregion

				#region CHECK SECURITY IF NOT ORIGINATOR

				// Originators skip the permission check entirely. Others need
				// StaleTransmittalAdmin on an old revision and TransmittalAdmin otherwise, and any
				// answer but Allow clears bCanManage. For example, a non-originator on a
				// transmittal with revision flag 0 who holds only StaleTransmittalAdmin is
				// refused.
				if (!bIsOriginator)
				{
					oSecurity = new CSecurity(ref moBaton);
					//if OLD REVISION

					if (iIsOldRev == 1)
					{
						if (oSecurity.CheckSecurity<CEnumerator.Transmittal.Security>(CEnumerator.Objects.Transmittal, -1, CEnumerator.Transmittal.Security.StaleTransmittalAdmin,
							moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
						{
							bCanManage = false;

						}//Win 2 - tkt39
					}
					else
					{
						if (oSecurity.CheckSecurity<CEnumerator.Transmittal.Security>(CEnumerator.Objects.Transmittal, -1, CEnumerator.Transmittal.Security.TransmittalAdmin,
							moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
						{
							bCanManage = false;
						}//Win 2 - tkt39
					}

				}
				#endregion

				#region file / document validations
				oDocument = new CDocument(ref moBaton);
				// Every FILE_ID in the add table must exist as a document file; one absent file
				// clears bCanManage, and a value that does not parse is checked as 0. Rows in the
				// remove table are not checked here.
				for (int i = 0; i < oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Count; i++)
				{
					int.TryParse(oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows[i]["FILE_ID"].ToString(), out iFileId);


					if (!oDocument.IsFileExists(iFileId))
					{
						bCanManage = false;
					}

				}
				#endregion file / document validations


				// When bCanManage is false this method adds no message of its own, so the caller
				// gets only the Error code.
				if (bCanManage)
				{
					eRetVal = CEnumerator.ReturnCode.Successful;
				}


			}
			catch (Exception exp)
			{
				lstStrParams = new List<string>();
				lstStrParams.Add(exp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
					(int)CEnumerator.Transmittal.Message.AppError, lstStrParams), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
				goto Label_Return_Error;
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDbManager = null;
				oSecurity = null;
				oDocument = null;
				oDsTransmit = null;
				oDsGeneric = null;
				lsParam = null;
				lstStrParams = null;
			}

		#endregion // End of CODE AREA

		Label_Return_Error:
			return eRetVal;

		}//Win 2 - tkt39

		//Win 2 - tkt39

		/// <summary>
		/// Used to manage acknowledge attachment
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		public CEnumerator.ReturnCode ManageAcknowledgeAttachment(DataSet oDsInput)
		{
			#region BEGIN METHODS DIAGNOSIS
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			#region DECLARATIONS
			CDBManager oDbManager = null;

			// Stays Error unless at least one statement was built and the whole list ran
			// successfully; with both file tables empty the result is Error.
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Error;

			DataSet oDsGeneric = null;

			List<string> lsParam = null;
			List<string> lstStrParams = null;

			List<string> oLstSql = null;

			int iTransId = 0;

			int iFileId = 0;

			#endregion

			#region CODE AREA

			try
			{
				if (oDsInput == null || oDsInput.Tables.Count < 3
					|| !oDsInput.Tables.Contains("INPUT_MAIN")
					|| oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Message.DsNull), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);

					goto Label_Return_Error;
				}

				// All status, permission and file checks happen in the validator; nothing is built
				// or executed if it returns Error.
				if (ValidateManageAcknowledgeAttachment(oDsInput) == CEnumerator.ReturnCode.Error)
				{
					goto Label_Return_Error;
				}

				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[CConstants.iMoveZero]["TRANS_ID"].ToString(), out iTransId);


				#region INSERT BLOCK
				oLstSql = new List<string>();

				if (oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows.Count; i++)
					{
						// Each add row gets its own parameter set of TRANS_ID, ACK_FILE_ID and
						// ACK_FILE_REMARKS, turned into a statement for the TRANS_ACK_ATTACHMENT
						// table. FILE_ID and DESCRIPTION are passed as their string forms, so a
						// DBNull description becomes an empty string.
						oDsGeneric = new DataSet();

						CSQLManager.MakeParm(ref oDsGeneric, "TRANS_ID", CEnumerator.DBManager.DataTypes.Number,
							iTransId.ToString());

						CSQLManager.MakeParm(ref oDsGeneric, "ACK_FILE_ID", CEnumerator.DBManager.DataTypes.Number,
							oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows[i]["FILE_ID"].ToString());

						CSQLManager.MakeParm(ref oDsGeneric, "ACK_FILE_REMARKS", CEnumerator.DBManager.DataTypes.String,
							oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Rows[i]["DESCRIPTION"].ToString());

						oLstSql.Add(CSQLManager.GetSQL("TRANS_ACK_ATTACHMENT", oDsGeneric));
						oDsGeneric = null;
					}

				}
				#endregion

				#region DELETE BLOCK

				if (oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Rows.Count > 0)
				{
					for (int r = 0; r < oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Rows.Count; r++)
					{
						// Removal rows are keyed by the transmittal id and the parsed FILE_ID,
						// with 0 used when FILE_ID does not parse.
						int.TryParse(oDsInput.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Rows[r]["FILE_ID"].ToString(), out iFileId);

						lsParam = new List<string>();
						lsParam.Add(iTransId.ToString());
						lsParam.Add(iFileId.ToString());

						oLstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Transmittal,
						(int)CEnumerator.Transmittal.Sql.DeleteTransAckAttachment, lsParam));

					}

				}


				#endregion


				oDbManager = new CDBManager(ref moBaton);

				// Add statements are queued before remove statements, and the whole list goes to
				// ExecuteSQL in one call; with two add rows and one remove row the list holds
				// three statements in that order.
				if (oLstSql.Count > 0 && oDbManager.ExecuteSQL(oLstSql) == CEnumerator.ReturnCode.Successful)
				{
					eRetVal = CEnumerator.ReturnCode.Successful;
				}

			}
			catch (Exception exp)
			{
				lstStrParams = new List<string>();
				lstStrParams.Add(exp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Transmittal,
					(int)CEnumerator.Transmittal.Message.AppError, lstStrParams), CConstants.sMoveSpace,
                        CConstants.iMoveSpace, CConstants.iMoveSpace, CConstants.sMoveSpace,
                        CConstants.iMoveSpace, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Error, null);
				goto Label_Return_Error;
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDbManager = null;
				oDsGeneric = null;
				lsParam = null;
				lstStrParams = null;
				oLstSql = null;
			}

		#endregion // End of CODE AREA

		Label_Return_Error:
			return eRetVal;

		}//Win 2 - tkt39

		//Win 2 - tkt39

		/// <summary>
		/// Used to get schema for attach transmittal docs
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public DataSet GetSchemaAttachTransmittalDocs()
		{
			#region BEGIN METHODS DIAGNOSIS
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
			#endregion

			CTools oTools = null;

			DataSet oDsSchema = null;

			DataTable oDataTable = null;


			#region CODE AREA

			try
			{
				// Builds an empty input layout of INPUT_MAIN carrying the transmittal id and
				// INPUT_TRANS_DOC_DETAILS carrying one row per document, identified by IDOC_ID,
				// with its revision, copy and date details.
				oTools = new CTools(ref moBaton);
				oDataTable = new DataTable();

				oDsSchema = new DataSet();


				#region INPUT  uploaded files for a transmittal DEFINITION


				oDataTable.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);
				oTools.AddInputDataColumn(ref oDataTable, "TRANS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);

				oDsSchema.Tables.Add(oDataTable);
				// As in the other schema, PROCESS_ID is the primary key of INPUT_MAIN, so the
				// DataTable rejects duplicate PROCESS_ID rows.
				oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};

				oDataTable = null; //To Reused
				oDataTable = new DataTable();


				oDataTable.TableName = "INPUT_TRANS_DOC_DETAILS";

				// PROCESS_ID and IDOC_ID are declared non-nullable without required-field
				// validation, while the remaining columns take the AddInputDataColumn defaults.
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);
				oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: false, bDoRequiredFieldValidation: false);
				oTools.AddInputDataColumn(ref oDataTable, "COPIES", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref oDataTable, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref oDataTable, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref oDataTable, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "PRINT_SIZE", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.Date);
				oTools.AddInputDataColumn(ref oDataTable, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref oDataTable, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.String);
				oTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number);
				oTools.AddInputDataColumn(ref oDataTable, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number);
				// IS_OLD_REVISION is the only column given a default value, "0", through
				// AddInputDataColumn.
				oTools.AddInputDataColumn(ref oDataTable, "IS_OLD_REVISION", CEnumerator.DBManager.DataTypes.Number, sDefaultValue: "0");

				oDsSchema.Tables.Add(oDataTable);


				#endregion

			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oTools = null;
				oDataTable = null;
			}

			#endregion

			return oDsSchema;

		}//Win 2 - tkt39
	}
}
