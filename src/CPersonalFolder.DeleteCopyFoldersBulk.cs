/*
 * Collects up to ten stored SQL statements from CSQLManager for the PersonalFolders module and
 * runs them as one list through a single ExecuteSQL call. The first statement depends on the old
 * and parent folder IDs, and the other nine depend on the bulk operation ID. The method returns
 * Success only when that call succeeds or when there is nothing to run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;

namespace PelvaNix
{
	public partial class CPersonalFolder
	{
		public CEnumerator.ReturnCode DeleteCopyFoldersBulk(int iOldFolderId, int iParentFolderID, int iBulkOpertionID)
		{
			// Starts as GeneralError so that a thrown exception or a failed batch returns this
			// value.
			CEnumerator.ReturnCode oRtn = CEnumerator.ReturnCode.GeneralError;
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			CTools oTool = null;
			List<string> oErrMsg = null;
			List<string> oSQLs = null;
			List<string> aParam = null;

			bool bDbSuccess = true;
			string sErrorMessage = string.Empty;

			try {
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entrance);
				oDB = new CDBManager(ref moBaton);
				oTool = new CTools(ref moBaton);

				oSQLs = new List<string>();

				// The first statement is added only when both IDs are positive. Its parameters go
				// in this order: parent ID, old folder ID, then the current user ID.
				if(iOldFolderId > 0 && iParentFolderID > 0) {
					aParam = new List<string>();
					aParam.Add(iParentFolderID.ToString());
					aParam.Add(iOldFolderId.ToString());
					aParam.Add(moBaton.iUserId.ToString());
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2025, aParam));
				}

				// All nine statements share one parameter list that holds only the bulk operation
				// ID. ExecuteSQL receives them in the order they are added.
				if (iBulkOpertionID > 0) {
					aParam = new List<string>();
					aParam.Add(iBulkOpertionID.ToString());

					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2026, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2027, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2028, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2029, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2030, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2031, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2032, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2033, aParam));
					oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolders, 2034, aParam));
				}

				// With no qualifying IDs, for example all three set to 0, the list stays empty and
				// no query runs. The result is then Success.
				if(oSQLs.Count > 0 && oDB.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Success) {
					bDbSuccess = false;
				}

				if(bDbSuccess == true) {
					oRtn = CEnumerator.ReturnCode.Success;
				}
			} catch(Exception ex) {
				// The exception text is stored in moBaton.Messages as message 1, and the return
				// value stays GeneralError.
				oErrMsg = new List<string>();
				oErrMsg.Add(ex.Message.ToString());
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolders, 1, oErrMsg, 1));
			} finally {
				// The Exit diagnosis runs on every path, which pairs it with the Entrance call.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDB = null;
				oTool = null;
				oSQLs = null;
				oSQLs = null;
				oErrMsg = null;
				aParam = null;
			}

			return oRtn;
		}
	}
}
