/*
 * Loads a document's replication information into a DataSet of five named tables. The id is
 * validated, five SQL statements are built from the same one-element parameter list, and all of
 * them run in a single GetData call. Result tables are then renamed by position, so the i-th
 * query's result takes the i-th name. Failures are added to moBaton.Messages instead of being
 * thrown, and the return code stays Unsuccessful unless every step completes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Radar;


namespace PelvaNix
{
	public partial class CDocument
	{
	// <summary>
	// To get the Document Replication details
	// </summary>
	// <param name="iDocId" type="int">
	// <para>
	// Document Id
	// </para>
	// </param>
	// <param name="oDsReplicationDetails" type="System.Data.DataSet">
	// <para>
	// Replication Details dataset
	// </para>
	// </param>
	// <returns>
	// Returns the return code.
	// </returns>
	public CEnumerator.ReturnCode GetFileReplicationDetails(int iDocId, ref DataSet oDsReplicationDetails)
	{
		// The matching End diagnosis runs in the finally block, so it is logged on early returns
		// and exceptions too.
		CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
		CDBManager oDBManager = null;

		// Only set to Successful after the tables are renamed, so any earlier exit reports
		// failure.
		CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Unsuccessful;
		List<string> sstrParams = null;
		List<string> sstrSQls = null;
		List<string> sstrTables = null;
		List<string> sstrErrorParams = null;

		try
		{
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

			// Zero is accepted; only negative ids such as -1 are rejected here.
			if (iDocId < 0)
			{
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.InvalidDocumentID, null, 1),
					"", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccessful, null);

				return eReturnCode;
			}

			// This one list, holding just the id, is shared by all five queries.
			sstrParams = new List<string>();
			sstrParams.Add(iDocId.ToString());

			sstrSQls = new List<string>();

			// Names and queries must be added in matching order, because the rename loop pairs
			// them by index.
			sstrTables = new List<string>();
			sstrTables.Add("DOC_REPLICATION_DETAILS");
			sstrSQls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetDocReplicationDetails, sstrParams));

			sstrTables.Add("DOC_REPLICATION_SERVER_DETAILS");
			sstrSQls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetDocReplicationServerDetails, sstrParams));

			sstrTables.Add("ASSO_DOC_REPLICATION_DETAILS");
			sstrSQls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetAssoDocReplicationDetails, sstrParams));

			sstrTables.Add("ASSO_DOC_REPLICATION_SERVER_DETAILS");
			sstrSQls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetAssoDocReplicationServerDetails, sstrParams));
			
			sstrTables.Add("REFERRED_DOC_REPLICATION_DETAILS");
			sstrSQls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetReferredDocReplicationDetails, sstrParams));

			oDBManager = new CDBManager(ref moBaton);

			// The caller's DataSet is replaced by the result, so after a failure it may be null.
			oDsReplicationDetails = oDBManager.GetData(sstrSQls, false);
			// Getting fewer tables than queries, such as 4 for 5 names, counts as failure; any
			// extra tables keep their own names.
			if (oDsReplicationDetails == null || oDsReplicationDetails.Tables.Count < sstrTables.Count)
			{
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.GetFileReplicationDetailsFailed, null, 1),
					"", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccessful, null);

				return eReturnCode;
			}

			for (int i = 0; i < sstrTables.Count; i++)
			{
				oDsReplicationDetails.Tables[i].TableName = sstrTables[i];
			}

			eReturnCode = CEnumerator.ReturnCode.Successful;

		}
		catch (Exception ex)
		{
			// The exception is not rethrown; its message becomes a parameter of the error message,
			// and the method returns Unsuccessful.
			sstrErrorParams = new List<string>();
			sstrErrorParams.Add(ex.Message);
			moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Util.Exception, sstrErrorParams, 1),
				"", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccessful, null);
		}
		finally
		{
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
			oDiagnostics = null;

			oDBManager = null;
			sstrParams = null;
			sstrSQls = null;
			sstrTables = null;
			sstrErrorParams = null;
		}

		return eReturnCode;

	}
	}
}
