/*
 * Checks whether a transmittal may be released, using the TRANS_ID, RELEASED_ON, RELEASE_AGAIN,
 * PROCESS_ID and optional IS_LEGACY values of the first INPUT_MAIN row. It loads the transmittal
 * header and its document list in one batch, with a document query chosen by the stored
 * transmittal version. Header checks come first: uploads in progress, lock, dates, permissions,
 * mandatory report, status and counts. Then configuration flags, lifecycle code rules, a loop over
 * each document, and for request transmittals a walk over workflow responses. Hard problems return
 * Failure at once; soft ones clear a flag and add rows to the PROCESS_DETAILS table of the input,
 * so every problem document gets reported.
 */
#region "Imports..."

using System.Data;
using System.Linq;
using Wrench_Shared;

#endregion


#region "Namespace..."


namespace PelvaNix
{
    #region "Class, Enums and Delegates..."

    public partial class CTransmittal
	{

		#region "ValidateRelease() method..."
		////Purpose        : Validate the records for release.
		////Arguments      : oDsInput  
		private Wrench_Shared.CEnumerator.ReturnCode ValidateRelease(System.Data.DataSet oDsInput)
		{
			// Diagnostics start just below and are closed with the END trigger in the finally
			// block, so every exit path, including the early returns, is logged as finished.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			Wrench_Utilities.CDBManager oDBMgr = null;
			// Starts as Failure, and every early return hands back this value; only the final
			// bRetVal test can turn it into Success.
			CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
			CSecurity oSecurity = null;
			Wrench_Utilities.CTools oTools = null;
			CDocument objDoc = null;
			System.Data.DataSet oDsTransHdr = null;
			System.Data.DataSet oDsParam = null;
			System.Data.DataSet oDsTransmittalCount = null;
			System.Data.DataSet oDsCountInReport = null;
			System.Data.DataSet oDsSpecterCount = null;
			System.Data.DataSet oDsTempCount = null;
			System.Data.DataSet oDsXRefCount = null;
			System.Data.DataSet oDsWFCount = null;
			System.Data.DataSet oDsParentDate = null;
			System.Data.DataRow[] arrDrLoopRows = null;
		
			System.Collections.Generic.List<string> oParam = null;
			System.Collections.Generic.List<string> sInputTransmittalDocs = null;

			string sLoopDocName = string.Empty;
			string sFolderName = string.Empty;
			string sSQL = string.Empty;
			string sParentTransNo = string.Empty;
			string sDocID = string.Empty;
			string sReturn = string.Empty;
			string sObjectTypeCode = string.Empty;
			// If TRANS_ID is not numeric, int.TryParse overwrites this -1 with 0, so later lookups
			// run against transmittal 0 rather than failing.
			int nTransID = -1;
			int nReportID = 0;
			int nReturn = 0;
			int nAllowException = 0;
			int nTransCategory = 0;
			// Only a value of exactly 0 from the ALLOW column starts the duplicate revision query.
			// If the configuration query returns no row, the value is left as it was: -1 on the
			// first document, or the previous document's value after that.
			int nAllow = -1;
			int nParentTransID = 0;
			int nTempID = 0;
			int nLoopFileID = -1;
			int nTransCount = -1;
			int nTaskCount = -1;
			int nRowFlag = -1;
			int nClientDocMandatory = 0;
			int nLcsType = -1;
			int nLifecycleID = -1;
			// This and the next variable first hold the two lifecycle-code flags from the
			// transmittal type configuration. In the workflow response loop they are reassigned to
			// hold AUTO_ROUTE and the response's OBJECT_ID.
			int nAllowDocWithDiffLcs = -1;
			int nAllowDocWithDiffLcsInTransmittal = -1;
			int nLastTempID = -1;
			int nDocStatus = 0;
			int nEnablePublishing = 0;
			int nAllowOldVersionDocs = 0;
			int nAllowForOlderRevision = -1;
			int nAddProcess = 0;
			int nCRLCSType = 0;
			int nLoopIdocID = -2;
			int nOrderID = -1;
			int nReleaseAgain = 0;
			int nTransStatus = -1;
			int nUploadStatus = -1;
			int nSpecterCount = 0;
			int nSentToStageID = -1;
            // Holds TRANSMIT_OLD_REVISION from TRANSMITTAL_MST and is compared with the Legacy,
            // Latest and Revised values of TransmittalVersion. It picks the document list query
            // and the release permissions to check, and it also decides whether a re-release is
            // refused.
            int nIsLegacy = -1;
			// Defaults to 0 when INPUT_MAIN has no IS_LEGACY column. While it is 0, the mandatory
			// report, lifecycle code, client document number and request-response checks all run.
			int nIsLegacyInput = 0;
            // Cleared by soft failures that should not stop the remaining checks, so one call can
            // report many problem documents. It is read once at the end to decide Success.
            bool bRetVal = true;
			bool bIsTransmittalOpen = false;
			// Set to false when ALLOW_STATUS_INDPNDNT_LCS is "1". That turns off the per-document
			// lifecycle status rules for release-category transmittals.
			bool bAllowStatusChages = true;
			System.DateTime dtReleaseDate = new System.DateTime();
			System.DateTime dtCreatedOn = new System.DateTime();
			System.DateTime dtLatestDate = new System.DateTime();
			System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL> arrWrenchSQLCollection = null;
			try
			{
				/// Start Diagnostic logging..."
				oDiag.WrenchDiagnosis();
                // The method needs an INPUT_MAIN table with at least one row. Only row 0 is read,
                // so extra rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 2, null, 1));
                    return oReturn;
                }
				// ValidateDataRelease runs on the same input before any database access here. If
				// it returns Failure, this method returns Failure without adding a message of its
				// own.
				if (this.ValidateDataRelease(oDsInput) == CEnumerator.ReturnCode.Failure)
					return oReturn;
				oTools = new Wrench_Utilities.CTools(ref this.moBaton);
				
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out nTransID);

				oDBMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
				
				oDsParam = new System.Data.DataSet();
				// MakeParm adds one equality filter to the parameter DataSet. GetFieldValue then
				// reads TRANSMIT_OLD_REVISION for this TRANS_ID into nIsLegacy by reference. Any
				// result other than Success stops the validation.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "TRANS_ID", CEnumerator.DBManager.DataTypes.INTEGER, nTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
				if (oDBMgr.GetFieldValue("TRANSMITTAL_MST", "TRANSMIT_OLD_REVISION", ref nIsLegacy, oDsParam) != CEnumerator.ReturnCode.Success)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
					return oReturn;
				}

				if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
				{
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out nIsLegacyInput);
				}

				oDsParam = new System.Data.DataSet();
				// The three filters select UPLOAD_DETAILS rows for this transmittal whose upload
				// status is IN_PROCESS. Even one such row blocks release, so nothing is released
				// while its files are still being uploaded.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, nTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.TRANSMITTAL).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.UploadStatus.IN_PROCESS).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
#region "Getting Count of Assigned Uploaded Files"
				if (oDBMgr.GetRowCount("UPLOAD_DETAILS", "FILE_UPLOAD_ID", oDsParam) > 0)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 89, null, 1));
					return oReturn;
				}
#endregion
				oParam = new System.Collections.Generic.List<string>();
				oParam.Add(nTransID.ToString());
				arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
				// The header query is trimmed by FilterFields to the named columns. The header and
				// document queries share the same one-item parameter list holding the transmittal
				// id, and they are queued in this order so the result tables can be named by
				// position below.
				arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
				{
					Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_TRANSMITTAL), "TRANS_ID,TRANS_REF_NO,TRANS_CATEGORY,TRANS_STATUS,CREATED_ON,LOCKED_BY,REPORT_FILE_ID,TRANS_TYPE_CODE,PROJECT_ID,LCS_TYPE,LCS_CODE"),
					Parameter = oParam
				});
				// Exactly one document list query is added, chosen by version. For any other
				// version value only the header query is queued, and the two-table check below
				// then rejects the result.
				if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Legacy)
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_TRANSMITTAL_DOC_LIST), Parameter = oParam });
				else if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Latest)
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_EDRTRANSMITTAL_DOC_LIST), Parameter = oParam });
				else if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Revised)
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_EDRTRANSMITTAL_REVISED_DOC_LIST), Parameter = oParam });
				
				// A fresh CDBManager replaces the one created above, and this new instance serves
				// every remaining query in the method.
				oDBMgr = new Wrench_Utilities.CDBManager(ref this.moBaton);
				oDsTransHdr = new System.Data.DataSet();
				oDsTransHdr = oDBMgr.GetData(arrWrenchSQLCollection);
				if (oDsTransHdr == null || oDsTransHdr.Tables.Count < 2)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
					return oReturn;
				}
				// Table 0 is the header and table 1 the documents, matching the order in which the
				// queries were queued. Reordering the queued queries would swap these names.
				oDsTransHdr.Tables[0].TableName = "TRANS_HDR";
				oDsTransHdr.Tables[1].TableName = "TRANS_DOCS";
				if (oDsTransHdr.Tables["TRANS_HDR"].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 33, null, 1));
					return oReturn;
				}
				if (oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 34, null, 1));
					return oReturn;
				}
				// Any non-empty LOCKED_BY value on the header blocks release outright.
				if (oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["LOCKED_BY"].ToString().Length > 0)
				{
					sInputTransmittalDocs = new System.Collections.Generic.List<string>();
					sInputTransmittalDocs.Add("LOCKED_BY");
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 39, null, 1));
					return oReturn;
				}
				/// Check Parent Release Date..."
				System.DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString(), out dtReleaseDate);
				// A value that cannot be parsed becomes DateTime.MinValue. The next two lines drop
				// the time by formatting as yyyy/MM/dd and parsing back, so a release at 09:15 on
				// the creation day and a creation at 17:00 on that day both become midnight and
				// compare equal, which passes.
				System.DateTime.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["CREATED_ON"].ToString(), out dtCreatedOn);
				dtReleaseDate = System.Convert.ToDateTime(dtReleaseDate.ToString("yyyy/MM/dd"));
				dtCreatedOn = System.Convert.ToDateTime(dtCreatedOn.ToString("yyyy/MM/dd"));
				
				// PROJECT_ID becomes nOrderID, and a value above 0 makes later configuration reads
				// use the order-specific transmittal type rows instead of the global transmittal
				// type settings. TRANS_TYPE_CODE is kept in sFolderName and the transmittal's
				// LCS_CODE in sParentTransNo for those reads and for the lifecycle code
				// comparison.
				int.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["PROJECT_ID"].ToString(), out nOrderID);
				sFolderName = oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_TYPE_CODE"].ToString();
				sParentTransNo = oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["LCS_CODE"].ToString();
				// A missing or unparsable release date stays MinValue and skips both date checks.
				// A release date before the creation day is a hard failure.
				if (dtReleaseDate != System.DateTime.MinValue && dtReleaseDate < dtCreatedOn)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 35, null, 1));
					return oReturn;
				}

				// dtLatestDate comes from oTools.GetDate in the YYYYMMDD custom format. A release
				// date after it only clears bRetVal, so the remaining checks still run and add
				// their own messages.
				System.DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.YYYYMMDD), out dtLatestDate);
				if (dtReleaseDate != System.DateTime.MinValue && dtLatestDate < dtReleaseDate)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 81, null, 1));
					bRetVal = false;
				}

				// Check security
				oSecurity = new PelvaNix.CSecurity(ref this.moBaton);

				// Latest needs RELEASE_PUBLIC, Legacy needs RELEASE, and Revised needs both. A
				// result of 0 clears bRetVal but does not return, and one message-free flag covers
				// all three cases.
				if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Latest)
				{
					if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.RELEASE_PUBLIC, this.moBaton.msLoginName) == 0)
						bRetVal = false;
				}
				else if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Legacy)
				{
					if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.RELEASE, this.moBaton.msLoginName) == 0)
						bRetVal = false;
				}
				else if (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Revised)
				{
					if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.RELEASE_PUBLIC, this.moBaton.msLoginName) == 0)
						bRetVal = false;
					if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.RELEASE, this.moBaton.msLoginName) == 0)
						bRetVal = false;
				}

				#region "Mandatory transmittal report check"
				// A missing or non-numeric REPORT_FILE_ID parses to 0, which counts as no attached
				// report. The mandatory report rules below apply only when the input is not legacy
				// and no report is attached.
				int.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["REPORT_FILE_ID"].ToString(), out nReportID);

					if (nIsLegacyInput == 0 && nReportID <= 0)
				{

						// With an order, IS_TRANS_REPORT_MANDATORY is read from
						// ORDER_TRANSMITTAL_TYPES, and a lookup failure returns at once. Without
						// an order it is read from TRANSMITTAL_TYPE_MSTR, and a failure only adds
						// a message, so nReturn keeps whatever value the lookup left.
						if (nOrderID > 0)
					{

							oDsParam = new System.Data.DataSet();
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, sFolderName, CEnumerator.DBManager.DBOperators.EQUAL);
						if (oDBMgr.GetFieldValue("ORDER_TRANSMITTAL_TYPES", "IS_TRANS_REPORT_MANDATORY", ref nReturn, oDsParam) == CEnumerator.ReturnCode.Failure)
							{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
							return oReturn;
						}
					}
					else
					{

						oDsParam = new System.Data.DataSet();
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "TRANS_CODE", CEnumerator.DBManager.DataTypes.STRING, sFolderName, CEnumerator.DBManager.DBOperators.EQUAL);
						if (oDBMgr.GetFieldValue("TRANSMITTAL_TYPE_MSTR", "IS_TRANS_REPORT_MANDATORY", ref nReturn, oDsParam) == CEnumerator.ReturnCode.Failure)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						}
					}
					// When the report is mandatory but missing, the user's
					// ATTACH_TRANSMITTAL_REPORT flag must be 1, otherwise release stops. A
					// template must also be found, first as REPORT_TEMPLATE_ID on the order
					// transmittal type and then through the latest template attached at release.
					if (nReturn == 1)
					{
						oDsParam = new System.Data.DataSet();
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
						if (oDBMgr.GetFieldValue("USER_MSTR", "ATTACH_TRANSMITTAL_REPORT", ref nAllowException, oDsParam) == CEnumerator.ReturnCode.Failure)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						}
						if (nAllowException != 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 50, null, 1));

							return oReturn;
						}

						oDsParam = new System.Data.DataSet();
						// The type code and project id come straight from the header row, so a
						// header with PROJECT_ID 0 looks up the order row for order 0.
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
						Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["PROJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
						if (oDBMgr.GetFieldValue("ORDER_TRANSMITTAL_TYPES", "REPORT_TEMPLATE_ID", ref nTempID, oDsParam) == CEnumerator.ReturnCode.Failure)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						}
						if (nTempID <= 0)
					{
						oParam = new System.Collections.Generic.List<string>();
						oParam.Add(nTransID.ToString());
						arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
						arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
						{
							Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_TRANSMITTAL_LATEST_TEMPLATE_ATTACHED_AT_RELEASE),
							Parameter = oParam
						});
							oDsTempCount = new System.Data.DataSet();
						oDsTempCount = oDBMgr.GetData(arrWrenchSQLCollection);

							// No result table or no row is a hard failure before TEMPLATE_ID is
							// even read. A row whose TEMPLATE_ID is 0, empty or non-numeric gives
							// the separate missing-template message.
							if (oDsTempCount == null || oDsTempCount.Tables.Count < 1 || oDsTempCount.Tables[0].Rows.Count < 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
							return oReturn;
						}

							int.TryParse(oDsTempCount.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out nTempID);
						if (nTempID <= 0)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 57, null, 1));
							return oReturn;
						}
					}
					}
				}
#endregion
				// RELEASE_AGAIN of 1 marks a re-release. For Legacy transmittals that lets an
				// already RELEASED or ACKNOWLEDGED transmittal through; Revised and Latest
				// transmittals are refused further down. CLOSED is refused whether or not this
				// flag is set.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASE_AGAIN"].ToString(), out nReleaseAgain);
				int.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_STATUS"].ToString(), out nTransStatus);
				if (nReleaseAgain == 1)
				{
					bIsTransmittalOpen = true;
				}

				if(bIsTransmittalOpen == false)
				{
				if (nTransStatus == (int)CEnumerator.Transmittal.Status.RELEASED || nTransStatus == (int)CEnumerator.Transmittal.Status.ACKNOWLEDGED)
				{

					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 25, null, 1));
					return oReturn;
				}
				}

				if (nTransStatus == (int)CEnumerator.Transmittal.Status.CLOSED)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 54, null, 1));
					return oReturn;
				}
				if (((nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Revised) || (nIsLegacy == (int)CEnumerator.Transmittal.TransmittalVersion.Latest)) && (bIsTransmittalOpen == true))
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 25, null, 1));
					return oReturn;
				}
				arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

				// IS_CLIENT_DOC_NO_MANDATORY comes from the order transmittal type, using type
				// code and order id, or from the global transmittal type using only the code. No
				// row is a hard failure, because the flag must be known before the per-document
				// loop.
				if (nOrderID > 0)
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(sFolderName);
                    oParam.Add(nOrderID.ToString());
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_ORDER_TRANSMITTAL_TYPES), "IS_CLIENT_DOC_NO_MANDATORY"), Parameter = oParam });
				}
				else
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(sFolderName);
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANS_SETTINGS, (int)CEnumerator.TransSettings.QUERY_GET_TRANSMITTAL_TYPE), "IS_CLIENT_DOC_NO_MANDATORY"), Parameter = oParam });
				}

				oDsTransmittalCount = new System.Data.DataSet();
				oDsTransmittalCount = oDBMgr.GetData(arrWrenchSQLCollection);
				if (oDsTransmittalCount == null || oDsTransmittalCount.Tables.Count < 1 || oDsTransmittalCount.Tables[0].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
					return oReturn;
				}
				int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["IS_CLIENT_DOC_NO_MANDATORY"].ToString(), out nClientDocMandatory);
				int.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_CATEGORY"].ToString(), out nTransCategory);
				// A blank LCS_TYPE leaves nLcsType at -1, which matches neither lifecycle branch
				// in the per-document loop, so no status rule applies.
				if (oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["LCS_TYPE"].ToString().Length > 0)
				{
					int.TryParse(oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["LCS_TYPE"].ToString(), out nLcsType);
				}
				// For change request transmittals, CN_REL_TYPE from CONFIG_CR goes into
				// nCRLCSType. Only the value 1 turns on the per-document CR status check. A lookup
				// failure adds a message but continues with the value unchanged.
				if (nTransCategory == (int)CEnumerator.Transmittal.Category.CR)
				{
					//Validation of CR Lifecycle for change request transmittals
					if (oDBMgr.GetFieldValue("CONFIG_CR", "CN_REL_TYPE", ref nCRLCSType) == CEnumerator.ReturnCode.Failure)
					{
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
					}
				}
				
				// For request and change request transmittals, more task documents than
				// transmittal documents is a hard failure. For example, a TASK_DOC_COUNT of 5
				// against a TRANS_DOC_COUNT of 4 stops here. An empty result skips the comparison.
				if (nTransCategory == (int)CEnumerator.Transmittal.Category.REQUEST || nTransCategory == (int)CEnumerator.Transmittal.Category.CR)
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(nTransID.ToString());
					arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
					{
						Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_TRANSMITTAL_TASK_DOC_COUNT),
						Parameter = oParam
					});
					oDsTransmittalCount = new System.Data.DataSet();
					oDsTransmittalCount = oDBMgr.GetData(arrWrenchSQLCollection);
					if (oDsTransmittalCount != null && oDsTransmittalCount.Tables.Count > 0 && oDsTransmittalCount.Tables[0].Rows.Count > 0)
					{
						int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["TRANS_DOC_COUNT"].ToString(), out nTransCount);
						int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["TASK_DOC_COUNT"].ToString(), out nTaskCount);
						if (nTaskCount > nTransCount)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 65, null, 1));
							return oReturn;
						}
					}
				}

				oParam = new System.Collections.Generic.List<string>();
				oParam.Add(nTransID.ToString());
				arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
				// Reads the publishing, old-version and status-independent lifecycle flags for
				// this transmittal. The first two gate the cross-reference check, and the third
				// sets bAllowStatusChages. No row is a hard failure.
				arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
				{
					Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT_INDEX, (int)CEnumerator.DocumentIndex.QUERY_GET_TRANSMITTAL_DOC_CONFIG), "ENABLE_PUBLISHING,ALLOW_OLD_VERSION_DOCUMENTS,ALLOW_STATUS_INDPNDNT_LCS"),
					Parameter = oParam
				});
				oDsTransmittalCount = new System.Data.DataSet();
				oDsTransmittalCount = oDBMgr.GetData(arrWrenchSQLCollection);
				if (oDsTransmittalCount == null || oDsTransmittalCount.Tables.Count < 1 || oDsTransmittalCount.Tables[0].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
					return oReturn;
				}
				int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ENABLE_PUBLISHING"].ToString(), out nEnablePublishing);
				int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_OLD_VERSION_DOCUMENTS"].ToString(), out nAllowOldVersionDocs);
				if (oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_STATUS_INDPNDNT_LCS"].ToString().Equals("1"))
				{
					bAllowStatusChages = false;
				}

				/// Check if any of the doc is not eligible..."
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nAddProcess);
				
				// Same order or global choice as the client document flag, but here the parameters
				// are embedded by GetSQL and the text is run through GetData with false rather
				// than as an SQL object list. The two flags read here drive the lifecycle code
				// checks on the document list.
				if (nOrderID > 0)
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(sFolderName);
					oParam.Add(nOrderID.ToString());
					sSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_ORDER_TRANSMITTAL_TYPES, oParam), "ALLOW_DOC_WITH_TRANS_LCS,ALLOW_DOC_WITH_SAME_LCS");
					oDsTransmittalCount = new System.Data.DataSet();
					oDsTransmittalCount = oDBMgr.GetData(sSQL, false);
					if (oDsTransmittalCount == null || oDsTransmittalCount.Tables.Count < 1 || oDsTransmittalCount.Tables[0].Rows.Count < 1)
					{
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						return oReturn;
					}
					int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), out nAllowDocWithDiffLcs);
					int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), out nAllowDocWithDiffLcsInTransmittal);
				}
				else
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(sFolderName);
					sSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANS_SETTINGS, (int)CEnumerator.TransSettings.QUERY_GET_TRANSMITTAL_TYPE, oParam), "ALLOW_DOC_WITH_TRANS_LCS,ALLOW_DOC_WITH_SAME_LCS");
					oDsTransmittalCount = new System.Data.DataSet();
					oDsTransmittalCount = oDBMgr.GetData(sSQL, false);
					if (oDsTransmittalCount == null || oDsTransmittalCount.Tables.Count < 1 || oDsTransmittalCount.Tables[0].Rows.Count < 1)
					{
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						return oReturn;
					}
					int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), out nAllowDocWithDiffLcs);
					int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), out nAllowDocWithDiffLcsInTransmittal);
				}
				/// List of doc numbers..."
				if (oDsTransHdr != null && oDsTransHdr.Tables.Count > 0 && oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count > 0)
				{
					// Builds a comma-separated list of distinct document ids, so rows with ids 10,
					// 10 and 12 give "10,12". A null IDOC_ID is joined as an empty entry.
					int?[] arrIDOCs = oDsTransHdr.Tables["TRANS_DOCS"].AsEnumerable().Select(row => row.Field<int?>("IDOC_ID")).Distinct().ToArray();
					sDocID = string.Join(",", arrIDOCs);
				}
				else
				{
					// This branch reads the ids from the INPUT_TRANS_DOC_DETAILS table of the
					// input instead of the loaded document list.
					int?[] iDOCs = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].AsEnumerable().Select(row => row.Field<int?>("IDOC_ID")).Distinct().ToArray();
					sDocID = string.Join(",", iDOCs);
				}
				oParam = new System.Collections.Generic.List<string>();
				oParam.Add(sDocID);
				// Loads DOC_NO, IDOC_ID and LCS_CODE for the listed documents. An empty result is
				// a hard failure with a document-module message.
				sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT_INDEX, (int)CEnumerator.DocumentIndex.QUERY_GET_DOCS_LIST, oParam);
				oDsTransmittalCount = new System.Data.DataSet();
				oDsTransmittalCount = oDBMgr.GetData(sSQL, false);
				if (oDsTransmittalCount == null || oDsTransmittalCount.Tables.Count < 1 || oDsTransmittalCount.Tables[0].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 19, null, 1));
					return oReturn;
				}

				if (nIsLegacyInput == 0)
				{
					// When this flag is 1, each document's LCS_CODE must equal the transmittal's.
					// If the transmittal has a code, documents with a different or null code fail;
					// if it has none, documents with any code fail. Single quotes are doubled for
					// DataTable.Select, so a code O'B is matched as 'O''B'.
					if (nAllowDocWithDiffLcs == 1)
					{
						if (sParentTransNo.Length > 0)
						{
							arrDrLoopRows = oDsTransmittalCount.Tables[0].Select("LCS_CODE <>'" + sParentTransNo.Replace("'", "''") + "' OR LCS_CODE IS NULL");
							if (arrDrLoopRows != null && arrDrLoopRows.Length > 0)
							{
								for (int nCounter = 0; nCounter < arrDrLoopRows.Length; nCounter++)
								{
									sLoopDocName = arrDrLoopRows[nCounter]["DOC_NO"].ToString();
									int.TryParse(arrDrLoopRows[nCounter]["IDOC_ID"].ToString(), out nLoopIdocID);
										
									// The message is added before FillProcessDetails because that
									// call reads the newest entry in Messages as the failure text
									// for this document's row. Every soft per-document failure
									// below keeps the same order.
									this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 111, null, 1));
									oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sLoopDocName, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
									bRetVal = false;
								}
							}
						}
						else
						{
							arrDrLoopRows = oDsTransmittalCount.Tables[0].Select("LCS_CODE IS NOT NULL");
							if (arrDrLoopRows != null && arrDrLoopRows.Length > 0)
							{
								for (int nCounter = 0; nCounter < arrDrLoopRows.Length; nCounter++)
								{
									sLoopDocName = arrDrLoopRows[nCounter]["DOC_NO"].ToString();
									int.TryParse(arrDrLoopRows[nCounter]["IDOC_ID"].ToString(), out nLoopIdocID);
										
									this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 111, null, 1));
									oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sLoopDocName, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
									bRetVal = false;
								}
							}
						}
					}
					// DefaultView.ToTable(true, ...) returns distinct LCS_CODE values, and null
					// counts as one of them. Codes A, A and null give two rows, which means mixed
					// lifecycle codes and clears bRetVal.
					if (nAllowDocWithDiffLcsInTransmittal == 1)
					{
						if (oDsTransmittalCount.Tables[0].DefaultView.ToTable(true, "LCS_CODE").Rows.Count > 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 112, null, 1));
							bRetVal = false;
						}
					}
				}

				// Each document row of TRANS_DOCS goes through every check below in turn. Most
				// failures clear bRetVal and add a PROCESS_DETAILS row, so one pass reports all
				// documents. Only the cross-reference lookup failure and a missing CR status table
				// end the validation early.
				objDoc = new CDocument(ref this.moBaton);
				for (int nCounter = 0; nCounter < oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count; nCounter++)
				{
					int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["FILE_ID"].ToString(), out nLoopFileID);
					oDsParam = new System.Data.DataSet();
					Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, nLoopFileID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
					// Reads UPLOAD_STATUS for the document's FILE_ID. Any status other than
					// SUCCESS fails the document further down.
					if (oDBMgr.GetFieldValue("FILE_INDEX", "UPLOAD_STATUS", ref nUploadStatus, oDsParam) == CEnumerator.ReturnCode.Failure)
					{
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
						bRetVal = false;
					}
					
						// From here on, sDocID holds the document number used in messages and
						// process rows, no longer the id list built above.
						sDocID = oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["DOC_NO"].ToString();
					int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["IDOC_ID"].ToString(), out nLoopIdocID);
					// USER_REV_NO_VALUE is the revision label used, with REV_NO_VALUE as the
					// fallback when it is empty. The label is matched in the duplicate revision
					// query.
					sReturn = oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["USER_REV_NO_VALUE"].ToString();
					if (sReturn.Length == 0)
						sReturn = oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["REV_NO_VALUE"].ToString();

					// IS_OLD_REVISION of 1 exempts the document from the status-zero rule for
					// lifecycle type 0.
					int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["IS_OLD_REVISION"].ToString(), out nAllowForOlderRevision);

					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(nTransID.ToString());
					arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
					{
						Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_ALLOW_DOC_WITH_DUPLICATE_REV_NO),
						Parameter = oParam
					});
					oDsTransmittalCount = new System.Data.DataSet();
					oDsTransmittalCount = oDBMgr.GetData(arrWrenchSQLCollection);
					if (oDsTransmittalCount != null && oDsTransmittalCount.Tables.Count > 0 && oDsTransmittalCount.Tables[0].Rows.Count > 0)
					{
							int.TryParse(oDsTransmittalCount.Tables[0].Rows[0]["ALLOW"].ToString(), out nAllow);
					}

					if (nAllow == 0)
					{
						// The entries are positional arguments for the duplicate-revision query:
						// document id, comparison operators and values, the compiled type code,
						// and a clause excluding this transmittal so it never counts as its own
						// duplicate. The entry order must match the query's placeholders. Any
						// returned row is reported with the document number and revision.
						oParam = new System.Collections.Generic.List<string>();
						oParam.Add(nLoopIdocID.ToString());
						oParam.Add(">=");
						oParam.Add("0");
						oParam.Add("=");
						oParam.Add(sReturn);
						oParam.Add(">=");
						oParam.Add("0");
						oParam.Add("<>");
						oParam.Add("");
						oParam.Add("=");
						oParam.Add(oTools.CompileSQL(sFolderName));
						oParam.Add(" AND TM.TRANS_ID <>" + nTransID);

						sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_DUPLICATE_REV_NO_TRANSMITTAL_REPORTWISE, oParam);
						oDsTransmittalCount = new System.Data.DataSet();
						oDsTransmittalCount = oDBMgr.GetData(sSQL, false);
						if (oDsTransmittalCount != null && oDsTransmittalCount.Tables.Count > 0 && oDsTransmittalCount.Tables[0].Rows.Count > 0)
						{
							sInputTransmittalDocs = new System.Collections.Generic.List<string>();
							sInputTransmittalDocs.Add(sDocID);
							sInputTransmittalDocs.Add(sReturn);
							bRetVal = false;
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 383, sInputTransmittalDocs, 1));

							oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, (string)Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 383, sInputTransmittalDocs, 1), -1, CEnumerator.ErrorType.DATALOGIC);
						}
					}
					// nUploadStatus also carries over from the previous document if the FILE_INDEX
					// lookup fails, but that failure has already cleared bRetVal above.
					if (nUploadStatus != (int)CEnumerator.UploadStatus.SUCCESS)
					{
						bRetVal = false;
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 116, null, 1));
						oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
					}
					if (nIsLegacyInput == 0 && nClientDocMandatory == 1 && oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["CLIENT_DOC_NO"].ToString().Length == 0)
					{
						bRetVal = false;
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 117, null, 1));
						oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
					}
					int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["DOC_STATUS"].ToString(), out nDocStatus);

					// A raw DOC_STATUS of 4 fails the document with its own message, separate from
					// the lifecycle status rules further down.
					if (nDocStatus == 4)
					{
						bRetVal = false;
						this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 118, null, 1));
						oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
					}
					// int.Parse is used, so an empty or non-numeric SPECTER_DISPOSITION throws.
					// The catch block then ends the whole validation with Failure. For ACCEPTED
					// documents, a specter count is read for the document id, internal revision
					// and version, and a count of 0 or no row fails the document.
					if (int.Parse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["SPECTER_DISPOSITION"].ToString()) == (int)CEnumerator.Transmittal.Specter.ACCEPTED)
					{
						// Reset for each accepted document so that a count found for an earlier
						// document cannot let this one pass.
						nSpecterCount = 0;
						sInputTransmittalDocs = new System.Collections.Generic.List<string>();
						sInputTransmittalDocs.Add(nLoopIdocID.ToString());
						sInputTransmittalDocs.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["INT_REV_NO"].ToString());
						sInputTransmittalDocs.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["VERSION_NO"].ToString());
						arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
						arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
						{
							Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_TRANSMITTAL_SPECTER_COUNT_GEN),
							Parameter = sInputTransmittalDocs
						});
						oDsSpecterCount = new System.Data.DataSet();
						oDsSpecterCount = oDBMgr.GetData(arrWrenchSQLCollection);
						if (oDsSpecterCount != null && oDsSpecterCount.Tables.Count > 0 && oDsSpecterCount.Tables[0].Rows.Count > 0)
						{
							int.TryParse(oDsSpecterCount.Tables[0].Rows[0]["SPECTER_COUNT"].ToString(), out nSpecterCount);
						}
						if (nSpecterCount <= 0)
						{
							bRetVal = false;
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 119, null, 1));
							oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
						}
					}
					// Only for change request transmittals with CN_REL_TYPE 1. The QC lifecycle
					// query is filtered to STATUS with "0" and the document id, and a STATUS of
					// "1" or "0" fails the document. No table is a hard failure, while no row
					// passes.
					if (nTransCategory == (int)CEnumerator.Transmittal.Category.CR && nCRLCSType == 1)
					{
						//Check if CR Document status is Closed Completed/ Cancelled
						oParam = new System.Collections.Generic.List<string>();
						oParam.Add("0");
						oParam.Add(nLoopIdocID.ToString());
						arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
						arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
						{
							Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.QC_REPORT, (int)CEnumerator.QC.Queries.QUERY_GET_LCS), "STATUS"),
							Parameter = oParam
						});
						oDsCountInReport = new System.Data.DataSet();
						oDsCountInReport = oDBMgr.GetData(arrWrenchSQLCollection);
						if (oDsCountInReport == null || oDsCountInReport.Tables.Count < 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
							return oReturn;
						}
						if (oDsCountInReport.Tables[0].Rows.Count > 0)
                        {
							if (oDsCountInReport.Tables[0].Rows[0]["STATUS"].ToString().Equals("1") || oDsCountInReport.Tables[0].Rows[0]["STATUS"].ToString().Equals("0"))
                            {
								bRetVal = false;
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 120, null, 1));
								oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
							}
                        }
					}
					// Runs only when publishing is on and old-version documents are not allowed.
					// If GetExternalRefDetails fails, validation stops. Any referenced row whose
					// ORIGINAL_VERSION_NO differs from PUBLISHED_VERSION_NO fails the document,
					// recording literal text in PROCESS_DETAILS without adding a Messages entry.
					if (nEnablePublishing == 1 && nAllowOldVersionDocs == 0)
					{
					//Verify if xref documents are published
						oDsXRefCount = new System.Data.DataSet();
						if (objDoc.GetExternalRefDetails(nLoopIdocID, ref oDsXRefCount) == CEnumerator.ReturnCode.Failure)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 78, null, 1));
							return oReturn;
						}
						else if (oDsXRefCount != null && oDsXRefCount.Tables.Count > 0 && oDsXRefCount.Tables[0].Rows.Count > 0)
						{
							if (oDsXRefCount.Tables[0].Select("ORIGINAL_VERSION_NO <> PUBLISHED_VERSION_NO").Length > 0)
							{
								bRetVal = false;
								oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, "XRef Documents not published", -1, CEnumerator.ErrorType.DATALOGIC);
							}
						}
					}

                    // The trimmed length test keeps a blank origin code away from int.Parse, but a
                    // non-numeric code still throws. External documents whose RECEIPT_DETAILS is
                    // "1" need both an agency transmittal number and a receipt date.
                    if (oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["DOC_ORIGIN_CODE"].ToString().Trim().Length > 0 && int.Parse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["DOC_ORIGIN_CODE"].ToString()) == (int)CEnumerator.Transmittal.Origin.EXTERNAL && oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["RECEIPT_DETAILS"].ToString().Equals("1"))
                    {
                        if (oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["EXT_AGENCY_TRN_NO"].ToString().Length == 0 || oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Length == 0)
                        {
                            bRetVal = false;
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 121, null, 1));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
                        }
                    }

                    // A document whose IS_CHECKEDOUT is "1" fails.
                    if (oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["IS_CHECKEDOUT"].ToString().Equals("1"))
                    {
                        bRetVal = false;
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 122, null, 1));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
                    }
					// DOC_STATUS is read again from the same row, so nDocStatus holds the same
					// value used for the check against 4.
					int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[nCounter]["DOC_STATUS"].ToString(), out nDocStatus);
					// Lifecycle status rules apply only to release-category transmittals while
					// status checks are enabled. For type 0, the status must be 0 unless
					// IS_OLD_REVISION is 1. For types 1 and 3, only CHECKED_IN or UNDER_REVIEW
					// passes. Any other nLcsType, including -1 for a blank LCS_TYPE, has no rule.
					if (bAllowStatusChages == true && nTransCategory == (int)CEnumerator.Transmittal.Category.RELEASE)
					{
						if (nLcsType == 0 && nDocStatus != 0 && nAllowForOlderRevision != 1)
						{
							this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 32, null, 1));
							oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
							bRetVal = false;
						}
						if (nLcsType == 1 || nLcsType == 3)
						{
							switch (nDocStatus)
							{
								case (int)CEnumerator.Transmittal.DocStatus.CHECKED_IN:
								case (int)CEnumerator.Transmittal.DocStatus.UNDER_REVIEW:
									break;
								default:
									this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 32, null, 1));
									oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nAddProcess, "Release Transmittal", CEnumerator.Objects.TRANSMITTAL, nLoopIdocID, sDocID, CEnumerator.ReturnCode.Failure, this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.DATALOGIC);
									bRetVal = false;
									break;
							}
						}
					}
				}								
				// For non-legacy request transmittals, each workflow response row is checked. The
				// run's WF_TEAM_ID and the stage the response was sent back to are read, then the
				// last routing for that stage and team decides whether AUTO_ROUTE requires an
				// expected receive-back date on the parent. Any problem in this loop is a hard
				// failure.
				if (nIsLegacyInput == 0 && nTransCategory == (int)CEnumerator.Transmittal.Category.REQUEST)
				{
					oParam = new System.Collections.Generic.List<string>();
					oParam.Add(nTransID.ToString());
					arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
					arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
					{
						Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_TRANSMITTAL_RESPONSE_LIST),
						Parameter = oParam
					});
					oDsWFCount = new System.Data.DataSet();
					oDsWFCount = oDBMgr.GetData(arrWrenchSQLCollection);
					if (oDsWFCount != null && oDsWFCount.Tables.Count > 0 && oDsWFCount.Tables[0].Rows.Count > 0)
					{
						for (int j = 0; j < oDsWFCount.Tables[0].Rows.Count; j++)
						{
							int.TryParse(oDsWFCount.Tables[0].Rows[j]["QUEUE_ID"].ToString(), out nLastTempID);
							int.TryParse(oDsWFCount.Tables[0].Rows[j]["RUN_ID"].ToString(), out nParentTransID);
							int.TryParse(oDsWFCount.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), out nRowFlag);
							
							oDsParam = new System.Data.DataSet();
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, nParentTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
							// Reads WF_TEAM_ID for the response's RUN_ID into nLifecycleID. That
							// id and the stage found below are the two parameters of the
							// last-routing query.
							if (oDBMgr.GetFieldValue("WF_RUN", "WF_TEAM_ID", ref nLifecycleID, oDsParam) == CEnumerator.ReturnCode.Failure)
							{
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
								return oReturn;
							}

							oDsParam = new System.Data.DataSet();
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, nParentTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWFCount.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Transmittal.RETURN_ROUTE).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
							Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "SENT_TO", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
							// First looks for a RETURN_ROUTE history entry at this routing sent to
							// the current login. If none gives a stage above 0, the same lookup is
							// repeated without the login filter.
							if (oDBMgr.GetFieldValue("WF_RUN_ROUTING_HISTORY", "SENT_TO_STAGE_ID", ref nSentToStageID, oDsParam) == CEnumerator.ReturnCode.Failure)
							{
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
								return oReturn;
							}
							if (nSentToStageID <= 0)
							{
								oDsParam = new System.Data.DataSet();
								Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, nParentTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
								Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWFCount.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
								Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Transmittal.RETURN_ROUTE).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
								if (oDBMgr.GetFieldValue("WF_RUN_ROUTING_HISTORY", "SENT_TO_STAGE_ID", ref nSentToStageID, oDsParam) == CEnumerator.ReturnCode.Failure)
								{
									this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null, 1));
									return oReturn;
								}
							}

							oParam = new System.Collections.Generic.List<string>();
							oParam.Add(nSentToStageID.ToString());
							oParam.Add(nLifecycleID.ToString());
							arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
							arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL(){ Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_LAST_ROUTING),
								Parameter = oParam
							});
							oDsTempCount = new System.Data.DataSet();
							oDsTempCount = oDBMgr.GetData(arrWrenchSQLCollection);
							// No last-routing row is a hard failure reported through the inbox
							// module with "workflow" as the message parameter.
							if (oDsTempCount == null || oDsTempCount.Tables.Count < 1 || oDsTempCount.Tables[0].Rows.Count < 1)
							{
								System.Collections.Generic.List<string> sParam = new System.Collections.Generic.List<string>();
								sParam.Add("workflow");
								this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.INBOX, 3, sParam, 1));
								return oReturn;
							}
							int.TryParse(oDsTempCount.Tables[0].Rows[0]["AUTO_ROUTE"].ToString(), out nAllowDocWithDiffLcsInTransmittal);
							int.TryParse(oDsWFCount.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out nAllowDocWithDiffLcs);
							sObjectTypeCode = oDsWFCount.Tables[0].Rows[j]["OBJECT_TYPE"].ToString();
							// With AUTO_ROUTE 1, the response's parent must carry an
							// EXPECTED_RECEIVE_BACK_DATE. For a JOB object it is read from the
							// order dates query, and for a DOCUMENT object from the transmittal
							// dates query. Other object types are not checked, and an empty dates
							// result or no non-null date stops validation.
							if (nAllowDocWithDiffLcsInTransmittal == 1)
							{
								if (sObjectTypeCode == Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.JOB, CEnumerator.Modules.ORDER))
								{								
									oParam = new System.Collections.Generic.List<string>();
									oParam.Add(nAllowDocWithDiffLcs.ToString());
									arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
									arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
									{
										Query =Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.Order.QUERY_GET_DATES_FOR_ORDER),
										Parameter = oParam
									});
									oDsParentDate = new System.Data.DataSet();
									oDsParentDate = oDBMgr.GetData(arrWrenchSQLCollection);
									if (oDsParentDate != null && oDsParentDate.Tables.Count > 0 && oDsParentDate.Tables[0].Rows.Count > 0)
									{
										arrDrLoopRows = oDsParentDate.Tables[0].Select("EXPECTED_RECEIVE_BACK_DATE IS NOT NULL");
										if (arrDrLoopRows == null || arrDrLoopRows.Length <= 0)
										{
											this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 82, null, 1));
											return oReturn;
										}
									}
									else
									{
										this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 258, null, 1));
										return oReturn;
									}
								}
								if (sObjectTypeCode == Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOCUMENT, CEnumerator.Modules.DOCUMENT_INDEX))
								{								
									oParam = new System.Collections.Generic.List<string>();
									oParam.Add(nAllowDocWithDiffLcs.ToString());
									arrWrenchSQLCollection = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
									arrWrenchSQLCollection.Add(new Wrench_DataContract.Utilities.SQL()
									{
										Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.QUERY_GET_DATES_FOR_TRANSMITTAL),
										Parameter = oParam
									});
									oDsParentDate = new System.Data.DataSet();
									oDsParentDate = oDBMgr.GetData(arrWrenchSQLCollection);
									if (oDsParentDate != null && oDsParentDate.Tables.Count > 0 && oDsParentDate.Tables[0].Rows.Count > 0)
									{
										arrDrLoopRows = oDsParentDate.Tables[0].Select("EXPECTED_RECEIVE_BACK_DATE IS NOT NULL");
										if (arrDrLoopRows != null && arrDrLoopRows.Length >= 1)
										{
											// Moves on to the next response row once the parent
											// has at least one non-null expected receive-back
											// date.
											continue;
										}
										else
										{
											this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 82, null, 1));
											return oReturn;
										}
									}
									else
									{
										this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_INDEX, 258, null, 1));
										return oReturn;
									}
								}
							}
						}
					}
				}
				// Reached only when no early return or exception happened. Success is returned
				// just when no soft check cleared bRetVal; otherwise the result stays Failure,
				// with the gathered messages and process rows.
				if (bRetVal == true)
				oReturn = CEnumerator.ReturnCode.Success;
		}
			catch(System.Exception exc)
			{
				// The exception text becomes the parameter of the general transmittal error
				// message. oReturn is not touched here, so any exception yields Failure.
				sDocID = exc.Message;
				sInputTransmittalDocs = new System.Collections.Generic.List<string>();
				sInputTransmittalDocs.Add(sDocID);
				this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, sInputTransmittalDocs, 1));
			}
			finally
			{
				// Runs on every exit, including returns from inside the try block, so the END
				// diagnosis always pairs with the start call.
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				oDiag = null;
				oDBMgr = null;
				oSecurity = null;
				oTools = null;
				objDoc = null;
				oDsTransHdr = null;
				oDsParam = null;
				oDsTransmittalCount = null;
				oDsCountInReport = null;
				oDsSpecterCount = null;
				oDsTempCount = null;
				oDsXRefCount = null;
				oDsWFCount = null;
				oDsParentDate = null;
				arrDrLoopRows = null;
				oParam = null;
				sInputTransmittalDocs = null;
				arrWrenchSQLCollection = null;
			}
			// Returns Failure for every early exit and exception, and Success only when the final
			// bRetVal test set it.
			return oReturn;
		}


		#endregion
	}
	#endregion
}
#endregion
