/*
 * Checks that a transmittal attach-documents input DataSet holds the two required tables,
 * INPUT_MAIN and INPUT_TRANS_DOC_DETAILS, with their expected columns and keys. The method returns
 * Success only when both tables pass validation, and Exception in every other case. Validation
 * messages collect in a local list and are appended to the shared baton's messages in the finally
 * block, so they reach the caller even when an exception is caught.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;


namespace PelvaNix
{
	public partial class CTransmittal
	{
		#region Module Variables
		#endregion

		#region Methods
		#region ValidateDataAttachTransmittalDocs
		private CEnumerator.ReturnCode ValidateDataAttachTransmittalDocs(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			// Starts as Exception so that a null dataset, too few tables, a failed table check or
			// a caught exception all return Exception without setting it again.
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Exception;
			string sTableName = string.Empty;
			string sTableKeys = string.Empty;
			string sTableColumns = string.Empty;
			List<CMessage> olstMessages = null;
			List<string> olstReplaceTokens = null;
			bool bInputMainHdrTableValid = false;
			bool bInputTransDocDetailsHdrTableValid = false;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

				CTools oTools = new CTools(ref moBaton);

				olstMessages = new List<CMessage>();

				if (oDsInput != null)
				{
					// Only the table count is checked here; for example, a dataset with one table
					// adds message 36 and returns Exception.
					if (oDsInput.Tables.Count >= 2)
					{
						CTools oSPTools = new CTools(ref moBaton);

						sTableName = "INPUT_MAIN";
						sTableColumns = "PROCESS_ID, TRANS_ID";
						sTableKeys = "PROCESS_ID,TRANS_ID";

						// The second table is validated even when this one fails, so messages for
						// both tables are reported together.
						bInputMainHdrTableValid = oSPTools.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref olstMessages, ref oDsInput, sTableName, sTableColumns, sTableKeys);

						sTableName = "INPUT_TRANS_DOC_DETAILS";
						sTableColumns = "PROCESS_ID," +
							"IDOC_ID," +
							"COPIES," +
							"REMARKS," +
							"USER_REV_SERIES_ID," +
							"USER_REV_NO_INDEX," +
							"USER_REV_NO_VALUE," +
							"ROUTE_ON_RELEASE," +
							"PRINT_SIZE," +
							"EXPECTED_RCPT_DATE," +
							"EXPECTED_RECEIVE_BACK_DATE," +
							"INT_APPR_STATUS_CODE," +
							"INT_REV_NO," +
							"VERSION_NO," +
							"IS_OLD_REVISION";
						sTableKeys = "PROCESS_ID,IDOC_ID";

						bInputTransDocDetailsHdrTableValid = oSPTools.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref olstMessages, ref oDsInput, sTableName, sTableColumns, sTableKeys);

						if (bInputMainHdrTableValid == true && bInputTransDocDetailsHdrTableValid == true)
						{
							eRetVal = CEnumerator.ReturnCode.Success;
						}
					}
					else
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 36));
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, (int)CMsgManager.CMsgCodes.ValidationFailureIncompleteData));
				}
			}
			catch (Exception ex)
			{
				olstReplaceTokens = new List<string>();
				olstReplaceTokens.Add(ex.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, (int)CMsgManager.CMsgCodes.CatchException, olstReplaceTokens));
			}
			finally
			{
				// Messages gathered by ValidateInputDataTable are moved to the baton on every
				// path, including after a caught exception.
				if (olstMessages != null && olstMessages.Count > 0)
					moBaton.Messages.AddRange(olstMessages);

				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

				olstReplaceTokens = null;
				olstMessages = null;
				oDiagnostics = null;
			}
			return eRetVal;
		}
		#endregion
		#endregion
	}
}
