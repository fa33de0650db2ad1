/*
 * Creates and updates RFI types with their user-group links, and looks up sub-origin details for a
 * dropdown, using the shared moBaton context for messages, user id and login. GetSubOriginDetails
 * reads origin values from the request, resolves the origin type, lets only the ADMIN login
 * through and runs a stored query. CreateRFIType and UpdateRFIType validate their input first.
 * They then open a transaction, write the main row through ManageMasterOperation, add or remove
 * links with one ExecuteSQL batch, and commit. The finally block rolls back whenever the
 * transaction was left open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WEnum = Wrench_Shared.CEnumerator;
using WMsg = Wrench_MessageBank;
using WTool = Wrench_Utilities;
using WData = Wrench_DataContract;
using WSQL = Wrench_SQLBank;
using WDbMgr = Wrench_Utilities.CDBManager;
using WDBEnum = Wrench_Shared.CEnumerator.DBManager;
using WMsgEnum = Wrench_Shared.CEnumerator;
using WShared = Wrench_Shared;

namespace PelvaNix
{
public partial class CMaster
{
	/// <summary>
	/// Method Name : GetSuboriginDetails (Used To get the details of Sub origin dropdown)
	/// </summary>
	public WData.Utilities.DataResponse GetSubOriginDetails(WData.Utilities.DataRequest oDataRequest)
	{
		// Errors are reported through moBaton.Messages rather than by exception, and the caller
		// then gets an empty DataResponse. Data is returned only when every check passes.
		WTool.CDiagnostics oDiag = new WTool.CDiagnostics(ref moBaton);
		WTool.CDBManager oDBMgr = new WTool.CDBManager(ref moBaton);
		CSecurity oSecurity = new CSecurity(ref moBaton);
		CUtility oUtil = new CUtility(ref moBaton);
		WData.Utilities.DataResponse oResponse = new WData.Utilities.DataResponse();
		List<string> lstErrors = null;
		List<string> lstParamValue = null;
		DataSet oParams = null;
		Dictionary<string, string> dicTables = null;
		string strComputedKey = string.Empty;
		string strObjectName = string.Empty;
		// A value of -1 means the property was not supplied, and the rejection check below depends
		// on that.
		int iOriginId = -1, iOriginType = -1;

		try
		{
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Entry);
			oDBMgr = new WTool.CDBManager(ref moBaton);

			if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
			{
				for (int iLoop = 0; iLoop < oDataRequest.objectProperties.Count; iLoop++)
				{
					var PROPERTY_NAME = string.Empty;

					// Names are matched exactly. A repeated name overwrites the earlier value, and
					// a non-numeric value makes Convert.ToInt32 throw, which ends in the catch
					// block with message 1.
					PROPERTY_NAME = Convert.ToString(oDataRequest.objectProperties[iLoop].PROPERTY);

					if (PROPERTY_NAME == "ORIGIN_ID")
					{
						iOriginId = Convert.ToInt32(oDataRequest.objectProperties[iLoop].PROPERTY_VALUE);
					}
					if (PROPERTY_NAME == "ORIGIN_TYPE")
					{
						iOriginType = Convert.ToInt32(oDataRequest.objectProperties[iLoop].PROPERTY_VALUE);
					}
				}
			}
			// The request is rejected only when both values are missing, so either one on its own
			// is enough. For example, ORIGIN_TYPE=2 alone passes, while an empty property list
			// fails with message 2.
			if (iOriginId < 0 && iOriginType < 0)
			{
				moBaton.Messages.Add(
				   WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 2, null)
				   , "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
				return oResponse;
			}
			// When an id is given, the type read from ORIGIN replaces any ORIGIN_TYPE sent by the
			// caller. An id of 0 skips the lookup and keeps the caller's type.
			if (iOriginId > 0)
			{
				oParams = new DataSet();
				WSQL.CSQLManager.MakeParm(ref oParams, "ORIGIN_ID", WDBEnum.DataTypes.Numeric, iOriginId.ToString(), WDBEnum.DBOperators.Equal);
				if (oDBMgr.GetFieldValue<int>("ORIGIN", "ORIGIN", ref iOriginType, oParams) != WEnum.ReturnCode.Success)
				{
					moBaton.Messages.Add(
					   WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 215, null)
					, "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
					return oResponse;
				}
			}
			//Authorization Check
			if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
			{
				// The login name is upper-cased and compared with ADMIN, and any other user gets
				// Admin message 18. This check runs after the origin lookup, so a failed lookup
				// reports message 215 even for a non-admin user.
				moBaton.Messages.Add(
				   WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Admin, 18, lstErrors, 1)
				   , "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
				return oResponse;
			}

			dicTables = new Dictionary<string, string>();
			lstParamValue = new List<string>();
			// Query 293 gets two values: the origin id, or "-1" when the type is 3, and then the
			// fixed "3". For example, ORIGIN_ID=5 with a stored type of 2 gives ["5","3"], and a
			// stored type of 3 gives ["-1","3"].
			lstParamValue.Add(iOriginType == 3 ? "-1" : iOriginId.ToString());
			lstParamValue.Add("3");
			dicTables.Add("SUB_ORIGIN_DETAILS", WSQL.CSQLManager.GetSQL(WEnum.Modules.Masters, 293, lstParamValue));
			// The result replaces the empty response. ProcessStatus is set to 1 only on this path.
			oResponse = oDBMgr.GetData(dicTables);
			moBaton.Messages.ProcessStatus = 1;
		}
		catch (Exception exc)
		{
			// Any exception is turned into Masters message 1 carrying the exception text, and
			// whatever oResponse held is returned.
			lstErrors = new List<string>();
			lstErrors.Add(exc.Message);
			moBaton.Messages.Add(
			   WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 1, lstErrors, 1)
			   , "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
		}
		finally
		{
			// The finally block runs on every return, including the early ones, so the exit
			// diagnosis is always recorded.
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Exit);
			oDiag = null;
			oDBMgr = null;
			lstErrors = null;
		}
		return oResponse;
	}

	/// <summary>
	/// Method Name : CreateRFIType 
	/// </summary>
	public WEnum.ReturnCode CreateRFIType(WData.Master.RFITypes oRFITypes)
	{
		WEnum.ReturnCode enReturnValue = WEnum.ReturnCode.Failure;
		WTool.CDiagnostics oDiag = new WTool.CDiagnostics(ref moBaton);
		// This field tracks whether a transaction is open. It is NoAction before Begin and after
		// the commit attempt, and holds Begin's result in between. The finally block rolls back
		// only when it is Success.
		WEnum.ReturnCode enFinalExecutionStatus = WEnum.ReturnCode.NoAction;
		WTool.CDBManager oDBMgr = new WTool.CDBManager(ref moBaton);
		CUtility oUtility = new CUtility(ref moBaton);

		WTool.CTools oTools = new WTool.CTools(ref moBaton);
		// Data Sets
		DataSet oRFITypeParm = null;
		DataSet oMainParm = null;
		// to handle errors
		List<string> lstErrors = null;
		List<string> lstBuildParamValue = null;
		int iRFITypeId = -1;
		string strComputedKey = string.Empty;
		string strObjectName = string.Empty;

		try
		{
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Entry);
			// Only FailedValidation stops here. The method then returns Failure, and the validator
			// has already posted its messages.
			if (ValidateCreateRFIType(oRFITypes) == WEnum.ReturnCode.FailedValidation)
			{
				return enReturnValue;
			}
			// ManageMasterOperation receives a single-row INPUT_MAIN table with PROCESS_ID 1 and
			// the RFI type fields.
			oMainParm = new DataSet();
			oMainParm.Tables.Add();
			oMainParm.Tables[0].TableName = "INPUT_MAIN";
			oMainParm.Tables[0].Columns.Add("PROCESS_ID", typeof(int));
			oMainParm.Tables[0].Columns.Add("RFI_TYPE", typeof(System.String));
			oMainParm.Tables[0].Columns.Add("DESCRIPTION", typeof(System.String));
			oMainParm.Tables[0].Columns.Add("RFI_CATEGORY", typeof(System.String));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_HIGH", typeof(System.String));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_MEDIUM", typeof(System.String));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_LOW", typeof(System.String));
			oMainParm.Tables[0].Rows.Add();
			oMainParm.Tables[0].Rows[0]["PROCESS_ID"] = 1;
			oMainParm.Tables[0].Rows[0]["RFI_TYPE"] = oRFITypes.rfiTypeDetails.RFI_TYPE;
			oMainParm.Tables[0].Rows[0]["DESCRIPTION"] = oRFITypes.rfiTypeDetails.DESCRIPTION;
			oMainParm.Tables[0].Rows[0]["RFI_CATEGORY"] = oRFITypes.rfiTypeDetails.RFI_CATEGORY;
			oMainParm.Tables[0].Rows[0]["AGEING_DAYS_HIGH"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_HIGH;
			oMainParm.Tables[0].Rows[0]["AGEING_DAYS_MEDIUM"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_MEDIUM;
			oMainParm.Tables[0].Rows[0]["AGEING_DAYS_LOW"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_LOW; ;


			// Begin must come before the create, so that the main row and the link rows commit or
			// roll back together.
			enFinalExecutionStatus = oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Begin);
			if (enFinalExecutionStatus == WEnum.ReturnCode.Failure)
			{
				return WEnum.ReturnCode.Failure;
			}
			//Create RFI Type in Database
			enReturnValue = ManageMasterOperation(WEnum.Masters.Operations.Create, 120, ref oMainParm);
			// A failed create returns while the transaction is still marked open, so the finally
			// block rolls it back.
			if (enReturnValue != WEnum.ReturnCode.Success)
			{
				return enReturnValue;
			}
			//Capturing RFI Type Id
			iRFITypeId = Convert.ToInt32(oMainParm.Tables[0].Rows[0]["NEW_OBJECT_ID"].ToString());

			// This list collects one statement per new link, and all of them run in a single
			// ExecuteSQL call inside the transaction. iRFITypeId is read from NEW_OBJECT_ID on the
			// row after the create, and it ties each link to the new type.
			lstBuildParamValue = new List<string>();
			// store rfi type mapping
			if (oRFITypes.rfiTypeUserGroupLinks != null && oRFITypes.rfiTypeUserGroupLinks.Count() > 0)
			{
				for (int iLoop = 0; iLoop < oRFITypes.rfiTypeUserGroupLinks.Count; iLoop++)
				{
					// On create, only links with OPERATION_ID 0 are written and all other links
					// are skipped. Each link gets a fresh parameter set so that values from
					// earlier links do not carry over.
					if (oRFITypes.rfiTypeUserGroupLinks[iLoop].OPERATION_ID == 0)
					{
						oRFITypeParm = new DataSet();
						WSQL.CSQLManager.MakeParm(ref oRFITypeParm, "RFI_TYPE_ID", WDBEnum.DataTypes.Numeric, iRFITypeId.ToString(), WDBEnum.DBOperators.Equal);
						WSQL.CSQLManager.MakeParm(ref oRFITypeParm, "USER_GROUP_CODE", WDBEnum.DataTypes.Numeric, oRFITypes.rfiTypeUserGroupLinks[iLoop].USER_GROUP_CODE.ToString(), WDBEnum.DBOperators.Equal);
						WSQL.CSQLManager.MakeParm(ref oRFITypeParm, "CREATED_BY", WDBEnum.DataTypes.Numeric, moBaton.iUserId.ToString(), WDBEnum.DBOperators.Equal);
						// CREATED_BY is the current moBaton user, and CREATED_ON is the date from
						// GetDate at HH accuracy in SQL date-time format.
						WSQL.CSQLManager.MakeParm(ref oRFITypeParm, "CREATED_ON", WDBEnum.DataTypes.DateTime, oTools.GetDate(WEnum.TimeAccuracy.HH, false, WEnum.Utilities.CustomDateFormat.RegularSQLDateTime), WDBEnum.DBOperators.Equal);
						lstBuildParamValue.Add(WSQL.CSQLManager.GetSQL("RFI_TYPE_USER_GROUPS", oRFITypeParm));
					}
				}

				// If no link qualifies, ExecuteSQL is not called and enReturnValue keeps the
				// Success from the create, so the commit still happens.
				if (lstBuildParamValue.Count > 0)
				{
					enReturnValue = oDBMgr.ExecuteSQL(lstBuildParamValue);
				}
			}

			if (enReturnValue == WEnum.ReturnCode.Success && enFinalExecutionStatus == WEnum.ReturnCode.Success)
			{
				// The status is reset before the commit so the finally block does not roll back.
				// This holds whether the commit succeeds or fails.
				enFinalExecutionStatus = WEnum.ReturnCode.NoAction;
				if (oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Commit) != WEnum.ReturnCode.Success)
				{
					oTools.TransactionErrorLogger("Method Name : CreateRFIType" + "\t" + " Transaction Commit Failed", null);
					return WEnum.ReturnCode.Failure;
				}
				// The new id is written back to the caller's object only after a successful
				// commit.
				oRFITypes.rfiTypeDetails.RFI_TYPE_ID = iRFITypeId;
			}
		}
		catch (Exception exc)
		{
			// If the exception was thrown after Begin succeeded, the status is still Success, so
			// the finally block rolls back.
			enReturnValue = WEnum.ReturnCode.Failure;
			lstErrors = new List<string>();
			lstErrors.Add(exc.Message);
			moBaton.Messages.Add(
				WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 1, lstErrors, 1)
				, "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
		}
		finally
		{
			// This covers every exit between Begin and the commit: early returns, failed SQL and
			// exceptions.
			if (enFinalExecutionStatus == WEnum.ReturnCode.Success)
			{
				if (oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Rollback) != WEnum.ReturnCode.Success)
				{
					oTools.TransactionErrorLogger("Method Name : CreateUser" + "\t" + " Transaction Rollback Failed", null);
				}
			}
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Exit);
			oDiag = null;
			oDBMgr = null;
			oTools = null;
			oRFITypeParm = null;
			lstErrors = null;
			lstBuildParamValue = null;
			oMainParm = null;
		}
		return enReturnValue;
	}

	/// <summary>
	/// Method Name : ValidateCreateRFIType
	/// </summary>
	private WEnum.ReturnCode ValidateCreateRFIType(WData.Master.RFITypes oRFITypes)
	{
		// The return value starts as FailedValidation, so every early return and the exception
		// path report failure. Only the last check turns it into Success.
		WEnum.ReturnCode enReturnValue = WEnum.ReturnCode.FailedValidation;
		WTool.CDiagnostics oDiag = new WTool.CDiagnostics(ref moBaton);
		WTool.CDBManager oDBMgr = new WTool.CDBManager(ref moBaton);
		WTool.CTools oUtility = new WTool.CTools(ref moBaton);
		CSecurity oSecurity = new CSecurity(ref moBaton);
		DataSet oParams = new DataSet();
		List<string> lstErrors = null;
		List<WShared.CMessage> lstMessage = new List<WShared.CMessage>();
		bool bIsValidRoleInput = true;
		try
		{
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Entry);
			if (oRFITypes == null)
			{
				bIsValidRoleInput = false;
				moBaton.Messages.Add(
					WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 2, null)
					, "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
				return enReturnValue;
			}
			// ValidateInputData fills lstMessage with its findings, and those messages are passed
			// on to moBaton.
			if (!oUtility.ValidateInputData(oRFITypes, ref lstMessage))
			{
				if (lstMessage != null && lstMessage.Count > 0)
				{
					moBaton.Messages.AddRange(lstMessage);
				}
				return enReturnValue;
			}

			// rfi type mapping
			if (oRFITypes.rfiTypeUserGroupLinks != null && oRFITypes.rfiTypeUserGroupLinks.Count > 0)
			{
				for (int iLoop = 0; iLoop < oRFITypes.rfiTypeUserGroupLinks.Count; iLoop++)
				{
					// Only links being added are checked. The loop does not stop at the first bad
					// code, so each unknown code posts its own message 63.
					if (oRFITypes.rfiTypeUserGroupLinks[iLoop].OPERATION_ID == 0)
					{
						oParams = new DataSet();
						WSQL.CSQLManager.MakeParm(ref oParams, "GROUP_CODE", WDBEnum.DataTypes.Numeric, oRFITypes.rfiTypeUserGroupLinks[iLoop].USER_GROUP_CODE.ToString(), WDBEnum.DBOperators.Equal);
						// A group code counts as valid when USER_GROUP_MSTR has at least one
						// matching row. For example, a count of 0 for code 12 marks the input
						// invalid.
						if (oDBMgr.GetRowCount("USER_GROUP_MSTR", "GROUP_DESC", oParams) < 1)
						{
							bIsValidRoleInput = false;
							lstErrors = new List<string>();
							moBaton.Messages.Add(
							   WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 63, lstErrors, 1)
							   , "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
						}
					}
				}
			}

			// bIsValidRoleInput stays true only if every new link passed the check above.
			if (bIsValidRoleInput)
			{
				enReturnValue = WEnum.ReturnCode.Success;
			}
		}
		catch (Exception exc)
		{
			lstErrors = new List<string>();
			lstErrors.Add(exc.Message);
			moBaton.Messages.Add(
				WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 1, lstErrors, 1)
				, "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
		}
		finally
		{
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Exit);
			oDiag = null;
			oDBMgr = null;
			oUtility = null;
			lstErrors = null;
			lstMessage = null;
			oParams = null;
		}

		return enReturnValue;
	}
	/// <summary>
	/// Method Name : UpdateRFIType 
	/// </summary>
	public WEnum.ReturnCode UpdateRFIType(WData.Master.RFITypes oRFITypes)
	{
		WEnum.ReturnCode enReturnValue = WEnum.ReturnCode.Failure;
		WTool.CDiagnostics oDiag = new WTool.CDiagnostics(ref moBaton);
		WEnum.ReturnCode enFinalExecutionStatus = WEnum.ReturnCode.NoAction;
		WTool.CDBManager oDBMgr = new WTool.CDBManager(ref moBaton);
		CUtility oUtility = new CUtility(ref moBaton);

		WTool.CTools oTools = new WTool.CTools(ref moBaton);
		// Data Sets
		DataSet oRFITypesParam = null;
		DataSet oMainParm = null;
		// to handle errors
		List<string> lstErrors = null;
		List<string> lstBuildParamValue = null;
		List<string> lstDelInput = null;
		int iRFITypes_ID = -1;
		string strComputedKey = string.Empty;
		string strObjectName = string.Empty;

		try
		{
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Entry);
			// Only a FailedValidation result stops the update, and the method then returns
			// Failure.
			if (ValidateUpdateRFIType(oRFITypes) == WEnum.ReturnCode.FailedValidation)
			{
				return enReturnValue;
			}
			// The row has the same layout as the one used for create, plus RFI_TYPE_ID, which
			// identifies the record to change.
			oMainParm = new DataSet();
			oMainParm.Tables.Add("INPUT_MAIN");
			oMainParm.Tables[0].Columns.Add("PROCESS_ID", typeof(int));
			oMainParm.Tables[0].Columns.Add("RFI_TYPE_ID", typeof(int));
			oMainParm.Tables[0].Columns.Add("RFI_TYPE", typeof(string));
			oMainParm.Tables[0].Columns.Add("DESCRIPTION", typeof(string));
			oMainParm.Tables[0].Columns.Add("RFI_CATEGORY", typeof(string));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_HIGH", typeof(string));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_MEDIUM", typeof(string));
			oMainParm.Tables[0].Columns.Add("AGEING_DAYS_LOW", typeof(string));
			oMainParm.Tables[0].Rows.Add();
			oMainParm.Tables[0].Rows[0]["PROCESS_ID"] = 1;
			oMainParm.Tables[0].Rows[0]["RFI_TYPE_ID"] = oRFITypes.rfiTypeDetails.RFI_TYPE_ID;

			// Null properties are not written, so their cells stay DBNull in the row passed to the
			// update.
			if (oRFITypes.rfiTypeDetails.RFI_TYPE != null)
			{
				oMainParm.Tables[0].Rows[0]["RFI_TYPE"] = oRFITypes.rfiTypeDetails.RFI_TYPE;
			}
			if (oRFITypes.rfiTypeDetails.DESCRIPTION != null)
			{
				oMainParm.Tables[0].Rows[0]["DESCRIPTION"] = oRFITypes.rfiTypeDetails.DESCRIPTION;
			}
			if (oRFITypes.rfiTypeDetails.RFI_CATEGORY != null)
			{
				oMainParm.Tables[0].Rows[0]["RFI_CATEGORY"] = oRFITypes.rfiTypeDetails.RFI_CATEGORY;
			}

			if (oRFITypes.rfiTypeDetails.AGEING_DAYS_HIGH != null)
			{
				oMainParm.Tables[0].Rows[0]["AGEING_DAYS_HIGH"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_HIGH;
			}
			if (oRFITypes.rfiTypeDetails.AGEING_DAYS_MEDIUM != null)
			{
				oMainParm.Tables[0].Rows[0]["AGEING_DAYS_MEDIUM"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_MEDIUM;
			}
			if (oRFITypes.rfiTypeDetails.AGEING_DAYS_LOW != null)
			{
				oMainParm.Tables[0].Rows[0]["AGEING_DAYS_LOW"] = oRFITypes.rfiTypeDetails.AGEING_DAYS_LOW;
			}


			//Capturing the Processing Result
			enFinalExecutionStatus = oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Begin);
			// If Begin fails, no transaction is open and the status is not Success, so the finally
			// block does not roll back.
			if (enFinalExecutionStatus == WEnum.ReturnCode.Failure)
			{
				return WEnum.ReturnCode.Failure;
			}

			//Update Master Id
			enReturnValue = ManageMasterOperation(WEnum.Masters.Operations.Update, 120, ref oMainParm);
			// A failed update returns while the transaction is still open, so the finally block
			// rolls it back.
			if (enReturnValue != WEnum.ReturnCode.Success)
			{
				return enReturnValue;
			}

			//Catching RFI Type ID
			iRFITypes_ID = (int)oRFITypes.rfiTypeDetails.RFI_TYPE_ID;

			// add and delete rfi type user group mapping
			if (oRFITypes.rfiTypeUserGroupLinks != null && oRFITypes.rfiTypeUserGroupLinks.Count() > 0)
			{
				lstBuildParamValue = new List<string>();
				// OPERATION_ID 0 builds an insert and 2 builds a delete, and any other value is
				// ignored. For example, the links (0,10), (2,7) and (1,4) produce an insert for
				// group 10 and then a delete for group 7, in list order.
				for (int iLoop = 0; iLoop < oRFITypes.rfiTypeUserGroupLinks.Count; iLoop++)
				{
					if (oRFITypes.rfiTypeUserGroupLinks[iLoop].OPERATION_ID == 0)
					{
						oRFITypesParam = new DataSet();
						WSQL.CSQLManager.MakeParm(ref oRFITypesParam, "RFI_TYPE_ID", WDBEnum.DataTypes.Numeric, iRFITypes_ID.ToString(), WDBEnum.DBOperators.Equal);
						WSQL.CSQLManager.MakeParm(ref oRFITypesParam, "USER_GROUP_CODE", WDBEnum.DataTypes.Numeric, oRFITypes.rfiTypeUserGroupLinks[iLoop].USER_GROUP_CODE.ToString(), WDBEnum.DBOperators.Equal);
						WSQL.CSQLManager.MakeParm(ref oRFITypesParam, "CREATED_BY", WDBEnum.DataTypes.Numeric, moBaton.iUserId.ToString(), WDBEnum.DBOperators.Equal);
						WSQL.CSQLManager.MakeParm(ref oRFITypesParam, "CREATED_ON", WDBEnum.DataTypes.DateTime, oTools.GetDate(WEnum.TimeAccuracy.HH, false, WEnum.Utilities.CustomDateFormat.RegularSQLDateTime), WDBEnum.DBOperators.Equal);
						lstBuildParamValue.Add(WSQL.CSQLManager.GetSQL("RFI_TYPE_USER_GROUPS", oRFITypesParam));
					}
					else if (oRFITypes.rfiTypeUserGroupLinks[iLoop].OPERATION_ID == 2)
					{
						// Query 2146 gets the RFI type id and the group code, in that order.
						lstDelInput = new List<string>();
						lstDelInput.Add(iRFITypes_ID.ToString());
						lstDelInput.Add(oRFITypes.rfiTypeUserGroupLinks[iLoop].USER_GROUP_CODE.ToString());
						lstBuildParamValue.Add(WSQL.CSQLManager.GetSQL(WEnum.Modules.Masters, 2146, lstDelInput));
					}
				}
				// When no link produces a statement, the Success from the update stands and the
				// commit proceeds.
				if (lstBuildParamValue.Count > 0)
				{
					enReturnValue = oDBMgr.ExecuteSQL(lstBuildParamValue);
				}
			}

			// Both the work result and the open transaction must be Success before committing. The
			// status is reset first so that the finally block cannot roll back afterwards.
			if (enReturnValue == WEnum.ReturnCode.Success && enFinalExecutionStatus == WEnum.ReturnCode.Success)
			{
				//Committing Transaction which was started in Database Manager
				enFinalExecutionStatus = WEnum.ReturnCode.NoAction;
				if (oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Commit) != WEnum.ReturnCode.Success)
				{
					oTools.TransactionErrorLogger("Method Name : UpdateRFIType" + "\t" + " Transaction Commit Failed", null);
					return WEnum.ReturnCode.Failure;
				}
				oRFITypes.rfiTypeDetails.RFI_TYPE_ID = iRFITypes_ID;
			}
		}
		catch (Exception exc)
		{
			enReturnValue = WEnum.ReturnCode.Failure;
			lstErrors = new List<string>();
			lstErrors.Add(exc.Message);
			moBaton.Messages.Add(
				WMsg.CMsgManager.GetMessage(WMsgEnum.Modules.Masters, 1, lstErrors, 1)
				, "", -1, -1, "", 1, null, WMsgEnum.MessageType.Error);
		}
		finally
		{
			//Rolling Back Database Transaction if the processing status was not success and the database transaction was started
			if (enFinalExecutionStatus == WEnum.ReturnCode.Success)
			{
				// The rollback runs only while the transaction is still marked open, and a failed
				// rollback is only logged.
				if (oDBMgr.DBTransaction(WDBEnum.DBTransactionCode.Rollback) != WEnum.ReturnCode.Success)
				{
					oTools.TransactionErrorLogger("Method Name : CreateUser" + "\t" + " Transaction Rollback Failed", null);
				}
			}
			oDiag.WrenchDiagnosis(WEnum.DiagnosisTrigger.Exit);
			oDiag = null;
			oDBMgr = null;
			oTools = null;
			oRFITypesParam = null;
			lstErrors = null;
			lstBuildParamValue = null;
			oMainParm = null;
			lstDelInput = null;
		}
		return enReturnValue;
	}
}
}
