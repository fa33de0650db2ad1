/*
 * Writes one document from the first row of INPUT_MAIN, together with its file, custom properties
 * and, for correspondence, the mail record, recipients, distribution files and reply links. After
 * checking the input and resolving revision text, origin and file, it takes one of three paths.
 * REVISION_STATUS 1 writes a DOC_INFO_REV row for an existing document, REVISION_STATUS 2 creates
 * a revision and updates the existing document, and any other value draws a new document id and
 * writes its rows inside a database transaction. The new-document path then releases or obsoletes
 * the document, copies its file to a drive path, updates number generation, links correspondence
 * and commits; after that come file storage, registration, logging, notification mail, address
 * book entries and a background checklist run. The finally block records the outcome for the
 * fetched mail, commits or rolls back any transaction still open, and closes the diagnosis started
 * on entry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CDocument
	{
		/// <summary>
		/// Returns Success, Warning or Failure. Warning means the document rows were written but a
		/// side step did not complete, such as storing the file from FILE_URL, logging, sending the
		/// notification mail or updating the address book. CanAddOldRevision is only handed to
		/// ValidateAddDocument, and bSendDefaultMail only decides whether the notification mail is
		/// built and sent. Because oDsInput is passed by ref, the columns this method adds or fills
		/// in INPUT_MAIN (IDOC_ID, FILE_ID, CORR_ID, INT_REV_NO, MAIL_IDS, DOC_NO, origin values)
		/// reach the caller.
		/// </summary>
		public CEnumerator.ReturnCode AddDocument(ref DataSet oDsInput, bool CanAddOldRevision = false, bool bSendDefaultMail = true)
		{
			// Each helper is built on the same moBaton, so the messages they add and the user,
			// server and time-zone values they read are shared with this method. The background
			// checklist started at the end is the only part built on a different baton.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CTools oTools = new CTools(ref moBaton);
			CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
			CMail oMail = new CMail(ref moBaton);
			CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Success;
			// Tracks the transaction this method opens. It is None until the Begin call, Success
			// while the transaction is open, and reset to None right before each commit or
			// rollback so the finally block never repeats one. The two revision paths return
			// before Begin, so their writes are never under this transaction.
			CEnumerator.ReturnCode eTransaction = CEnumerator.ReturnCode.None;
			DataSet oDsParams = null;
			CDBManager oDBManager = null;
			CUtility oUtility = null;
			List<string> liSQL = new List<string>();
			List<string> liParams = null;
			Dictionary<string, string> dicMailContent;
			CChecklist oChecklist = new CChecklist(ref moBaton);
			CChecklist oChecklistThread = null;
			// Stays -1 until a revision path finds the existing document with query 20, or the
			// new-document path draws an id from GetNextId. In the revision paths, -1 is also what
			// query 20 receives as its first parameter.
			int iDocID = -1;
			int iRevSeriesId = -1;
			int iRevNoIndex = -1;
			int iSheetSize = -1;
			int iUserRevSeriesId = -1;
			int iUserRevNoIndex = -1;
			int iCorrId = -1;
			int iMailDirection = -1;
			int iIsReleased = -1;
			int iOrderId = -1;
			int iTemplateFileNameLogic = -1;
			DataTable dtProcessDetails = null;
			DataSet oDsRelease = null;
			DataSet oDsObsolete = null;
			DataTable dtFileProperties = null;
			DataRow oDr = null;
			DataRow[] oDrNotifyUsers = null;
			// Stays empty unless the revision series lookup below succeeds. It is written as
			// REV_NO_VALUE and handed to the template file name generator.
			string sRevNoValue = string.Empty;
			// Holds the user revision text from REV_SERIES_DTL_MSTR. Its length decides the series
			// case of the user revision columns, and it is shown as the revision number in the
			// notification mail.
			string sUserRevNoValue = string.Empty;
			// Taken once per path from oTools.GetDate at second accuracy. It supplies the created,
			// edited and user revision dates, and on the new-document path it also serves as "now"
			// in the end-of-life check.
			string sCurrentDate = string.Empty;
			string sSetStatement = string.Empty;
			string sMailSubject = string.Empty;
			string sMailBody = string.Empty;
			string sOriginName = string.Empty;
			string sDriveFilePath = string.Empty;
			string sFileName = string.Empty;
			string sFileExtension = string.Empty;
			string sFileUrl = string.Empty;
			string sSourceFileLocation = string.Empty;
			string sEmailName = string.Empty;
			string sCompany = string.Empty;
			DateTime dtEndOfLife, dtNow;
			List<string> liErrors = null;
			int iServerId = -1;
			CEnumerator.Document.DocumentType eDocType;
			int iFileId = -1;
			int iTemplateId = -1;
			int iWrenchDocId = -1;
			int iNewFileId = -1;
			bool bPhysicalFileAvailable = true;
			DataSet oDsResult = new DataSet();
			DataSet oDsOrder = new DataSet();
			// Left at 0 when query 109 returns no usable row, which the REVISION_STATUS 1 path
			// maps to an internal revision number of -10.
			int iLeastRevNo = 0;
			int iIntRevNo = -1;
			int iGenoKey = -1;
			DataSet oDsUpdate, oDsMail;
			int iGenoCorres = -1;
			int iNumberType = -1;
			// Filled from DP_LEVEL_DOC.ALLOW_ADD_DUMMY_DOC_NO. Only the value 1 permits an empty
			// DOC_NO; a failed lookup leaves -1, which counts as not permitted.
			int iAllowDummyDocNo = -1;
			// Set to 1 only when a dummy number is generated for an empty DOC_NO, and only then is
			// IS_DUMMY_DOC_NO written to DOC_INFO.
			int iIsDummyDocNo = 0;
			int iUserRevSeries = 0;
			int iIsConfidential = 0;
			int iIsEncrypted = 0;
			// Read in the finally block from INPUT_DOC_CORRESPONDENCE.UNIQUE_MAIL_ID. It stays 0
			// for other document types or when the text is not an integer, and is passed to
			// UpdateFetchMailLog either way.
			int iUniqueMailId = 0;
			DataSet oDsCustomProps = null;
			DataSet oDsGenoProps = null;
			DataSet oDsProps = null;
			DataSet oDsAddressBook = null;
			DataSet oDsRegister = null;
			DataRow oDrAddress = null;
			CCustomProperties oCustomProperties = null;
			// True when the caller supplies an existing FILE_ID above 0 and gives no template or
			// source document. It later triggers the file's DOC_TYPE and registration updates and
			// the copy of the file to the drive path.
			bool bFileRegistered = false;
			// True only when dummy numbers are not allowed and no DOC_INFO row carries the trimmed
			// DOC_NO yet. It is handed to UpdateNumberGenerationStatus near the end.
			bool bNewDocNo = false;
			// Set when ManageFile fails inside a revision path, which then returns Warning instead
			// of Success. The file failure does not undo rows already written.
			bool bFileError = false;
			string sRecipientsTo = string.Empty;
			string sRecipientsCc = string.Empty;
			string sRecipientsBcc = string.Empty;
			string sInternalLink = string.Empty;
			string sExternalLink = string.Empty;
			int iRecipientType = -1;
			List<string> liRecipientSQL = null;
			List<string> liExtRecipientSQL = null;
			DataSet oDsCorrespondence = null;
			DataSet oDsDocInfo = null;
			DataRow oDrProps = null;
			DataRow oDrRegister = null;
			DataSet oDsFileUpdate = null;
			DataTable dtWebLink = null;
			List<Wrench_DataContract.Utilities.SQL> liQueries = null;
			decimal dLatitude = default(decimal);
			decimal dLongitude = default(decimal);
			float fAltitude = 0f;
			string sGpsLocation = string.Empty;
			DataSet oDsLinkCorr = null;
			int iParentCorrId = -1;
			// Serial number shared by the internal and external recipient rows of one
			// correspondence. It starts at 1 and rises by one for each recipient row that gets an
			// insert statement.
			int iSlNo = 1;
			DataSet oDsUsers = null;
			DataRow[] oDrRow = null;
			string sExternalRecepient = string.Empty;
			DataSet oDsGroups = null;
			int iGroupId = -1;
			int iGroupType = -1;
			DataSet oDsTeams = null;
			string sSymbl = string.Empty;
			DataSet oDsTemplate = new DataSet();
			// Stays 0 unless a REVISION_STATUS column is present; only the values 1 and 2 change
			// the flow.
			int iRevisionStatus = 0;
			DataSet oDsRevision = new DataSet();
			DataSet oDsLcsHistory = new DataSet();
			int iLcsRevNo = 0;
			int iLcsUserRevSeriesId = 0;
			int iUserRevNo = 0;
			// Numbers the rows of the link-correspondence input so each can be cut out by
			// GetSingleProcessInputData. It starts at 1 and grows with every link row added.
			int iProcessId = 1;
			DataSet oDsProcess = null;
			int iOriginId = 0;
			string sOriginType = string.Empty;
			string sOriginCode = string.Empty;
			DataSet oDsOrigin = null;
			// Nullable so that a NULL DP_LEVEL_DOC.DOC_ORIGIN_CODE can be told apart. The value -1
			// stands for a failed lookup, and the origin checks treat both cases the same way.
			int? iDocOriginCode = -1;
			DataSet oDsColumns;
			DataTable dtColumns;
			// Holds the baton returned by CUtility.CopyBaton; the background checklist is built on
			// it instead of on moBaton.
			CBaton oBatonCopy;
			// The inner catch turns any exception into Failure, so the finally block always sees a
			// settled eReturn before it chooses between commit and rollback.
			try
			{
				try
				{
					// Paired with the End call at the close of the finally block, which runs on
					// every exit, early returns included.
					oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
					// Only row 0 of INPUT_MAIN is ever read, so a dataset that is null, empty,
					// lacks INPUT_MAIN or has no rows in it is rejected up front. The thrown
					// NucleusException is caught below and becomes Failure with the catch's
					// message.
					if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
					{
						throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1));
					}
					// Nothing has been written yet at this point, so a validation failure returns
					// at once. The finally block still passes Failure to UpdateFetchMailLog.
					if (ValidateAddDocument(oDsInput, CanAddOldRevision) == CEnumerator.ReturnCode.Failure)
					{
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// An unparsable or empty GENO_KEY leaves 0, and every later lookup keyed by
					// the geno key then uses 0.
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
					oDsParams = new DataSet();
					oDBManager = new CDBManager(ref moBaton);
					CSQLManager.MakeParm(ref oDsParams, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					// The return code is not checked, so on a failed lookup the value stays -1.
					oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "ALLOW_ADD_DUMMY_DOC_NO", ref iAllowDummyDocNo, oDsParams);
					// When dummy numbers are not allowed, DOC_NO must be present, and a count of
					// DOC_INFO rows with the same trimmed number decides bNewDocNo. Example:
					// DOC_NO ' P-100 ' with no DOC_INFO row for 'P-100' gives a count of 0, so
					// bNewDocNo becomes true. When dummy numbers are allowed, this block is
					// skipped and bNewDocNo stays false.
					if (iAllowDummyDocNo != 1)
					{
						if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length <= 0)
						{
							// Reports the same message as the input guard above and returns
							// Failure before anything is written.
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
						oDsParams = new DataSet();
						CSQLManager.MakeParm(ref oDsParams, "DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetRowCount("DOC_INFO", "DOC_NO", oDsParams) == 0)
						{
							bNewDocNo = true;
						}
					}
					// Runs only when the caller sends a DOC_ORIGIN column and leaves it empty. The
					// gap is then filled from the current user's origin, which query 431 returns
					// for the user id.
					if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_ORIGIN"))
					{
						if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString().Length == 0)
						{
							oDsOrigin = new DataSet();
							liParams = new List<string>();
							liParams.Add(moBaton.iUserId.ToString());
							oDsOrigin = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 431, liParams), false);
							if (oDsOrigin != null && oDsOrigin.Tables.Count > 0 && oDsOrigin.Tables[0].Rows.Count > 0)
							{
								// The user's origin type and code are taken only when ORIGIN_ID is
								// above 0. Otherwise both stay empty strings, and any fill below
								// writes those empty strings into the row.
								int.TryParse(oDsOrigin.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
								if (iOriginId > 0)
								{
									sOriginType = oDsOrigin.Tables[0].Rows[0]["ORIGIN_TYPE"].ToString();
									sOriginCode = oDsOrigin.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
								}
								// When the caller gave an origin type, the user's code is used
								// only if the two types match exactly. When no type was given, the
								// geno-level DOC_ORIGIN_CODE setting decides in the else branch.
								if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString()))
								{
									if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString() == sOriginType)
									{
										oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] = sOriginCode;
										// AcceptChanges marks the filled value as unchanged, so
										// the row no longer shows it as a pending edit.
										oDsInput.AcceptChanges();
									}
								}
								else
								{
									oDsParams = new DataSet();
									CSQLManager.MakeParm(ref oDsParams, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
									// A lookup that does not return Success is recorded as -1.
									if (oDBManager.GetFieldValue<int?>("DP_LEVEL_DOC", "DOC_ORIGIN_CODE", ref iDocOriginCode, oDsParams) != CEnumerator.ReturnCode.Success)
									{
										iDocOriginCode = -1;
									}
									// The user's origin is applied when the setting equals the
									// user's origin type as text, is negative, or is NULL; the
									// type is also written when the setting is below 1 or NULL.
									// Example: a setting of -1 from a failed lookup fills both
									// code and type, while a setting of 3 with user origin type
									// '3' fills only the code. The HasValue tests are needed
									// because a NULL nullable compares false with every number.
									if (iDocOriginCode.ToString() == sOriginType || iDocOriginCode < 0 || !iDocOriginCode.HasValue)
									{
										oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] = sOriginCode;
										if (iDocOriginCode < 1 || !iDocOriginCode.HasValue)
										{
											oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = sOriginType;
										}
										oDsInput.AcceptChanges();
									}
								}
							}
						}
					}
					oDsParams = new DataSet();
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndex);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WRENCH_DOC_ID"].ToString(), out iWrenchDocId);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
					// Only the exact text '0' clears the flag; an empty or missing value keeps it
					// true. The flag is passed to CreateFileInfo whenever a new file record is
					// made.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PHYSICAL_FILE_AVAILABLE"].ToString().Equals("0"))
					{
						bPhysicalFileAvailable = false;
					}
					// The revision text is looked up only for a positive series with a
					// non-negative index. Example: series 5, index 0 reads EXTERNAL_REV_NO for (5,
					// 0); series 0 skips the lookup, and the empty sRevNoValue is written as
					// REV_NO_VALUE.
					if (iRevSeriesId > 0 && iRevNoIndex >= 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, iRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue<string>("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sRevNoValue, oDsParams) == CEnumerator.ReturnCode.Failure)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					oDsParams = new DataSet();
					// Either user revision column being non-blank triggers the lookup. A DBNull
					// cell is not null, so the null tests always pass and the trimmed-length tests
					// decide; an unparsable value becomes 0 in the lookup parameters.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString().Trim().Length > 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
					{
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeriesId);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iUserRevNoIndex);
						CSQLManager.MakeParm(ref oDsParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, iUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue<string>("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sUserRevNoValue, oDsParams) == CEnumerator.ReturnCode.Failure)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					// Guarantees a non-null string for the later sUserRevNoValue.Length tests.
					if (sUserRevNoValue == null)
					{
						sUserRevNoValue = string.Empty;
					}
					// A DOC_TYPE that does not parse leaves the enum's default value. The finally
					// block parses it again because an exception may stop the method before this
					// line is reached.
					Enum.TryParse<CEnumerator.Document.DocumentType>(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString(), out eDocType);
					int.TryParse(moBaton.iServerId.ToString(), out iServerId);
					// IS_CONFIDENTIAL is read only when a second table exists and
					// INPUT_DOC_CORRESPONDENCE has rows; otherwise it stays 0, and DOC_INFO gets
					// 0.
					if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
					{
						int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iIsConfidential);
					}
					// REVISION_STATUS 1 and 2 each handle an existing document and return early.
					// Any other value, or a missing column, falls through to the new-document
					// path.
					if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REVISION_STATUS"))
					{
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"].ToString(), out iRevisionStatus);
						if (iRevisionStatus == 1)
						{
							// Query 20 locates the existing document by trimmed DOC_NO and
							// SHEET_NO; iDocID is still -1 when sent as the first parameter.
							liParams = new List<string>();
							liParams.Add(iDocID.ToString());
							liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim());
							liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString());
							liQueries = new List<Wrench_DataContract.Utilities.SQL>();
							liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 20), Parameter = liParams });
							oDsResult = oDBManager.GetData(liQueries, false);
							// If no row or an empty IDOC_ID comes back, iDocID stays -1 and the
							// steps below run with -1.
							if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0 && oDsResult.Tables[0].Rows[0]["IDOC_ID"] != null && oDsResult.Tables[0].Rows[0]["IDOC_ID"].ToString().Trim().Length != 0)
							{
								int.TryParse(oDsResult.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iDocID);
							}
							// IDOC_ID is added when absent so the caller can read which document
							// the revision belongs to.
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
							{
								oDsInput.Tables["INPUT_MAIN"].Columns.Add("IDOC_ID", typeof(int));
							}
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] = iDocID;
							// An existing FILE_ID above 0 is reused. A missing column, unparsable
							// text, or a value of 0 or less makes CreateFileInfo create a new file
							// record, whose id goes into iFileId.
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID") || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId) || iFileId <= 0)
							{
								if (CreateFileInfo(eDocType, ref iFileId, iServerId, bPhysicalFileAvailable) == CEnumerator.ReturnCode.Failure)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
							liParams = new List<string>();
							liParams.Add(iDocID.ToString());
							liQueries = new List<Wrench_DataContract.Utilities.SQL>();
							// Query 109 gives the lowest internal revision number the document
							// already has.
							liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 109), Parameter = liParams });
							oDsResult = oDBManager.GetData(liQueries, false);
							if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0 && oDsResult.Tables[0].Rows[0]["LEAST_REV_NO"] != null && oDsResult.Tables[0].Rows[0]["LEAST_REV_NO"].ToString().Trim().Length != 0)
							{
								int.TryParse(oDsResult.Tables[0].Rows[0]["LEAST_REV_NO"].ToString(), out iLeastRevNo);
							}
							// Internal numbers for this kind of revision are negative and go down
							// by one each time. Example: no earlier value leaves 0, giving -10; a
							// lowest value of -10 gives -11, and -11 gives -12.
							if (iLeastRevNo >= 0)
							{
								iIntRevNo = -10;
							}
							else if (iLeastRevNo < 0)
							{
								iIntRevNo = iLeastRevNo - 1;
							}
							// INT_REV_NO is written back so the caller receives the number used
							// for DOC_INFO_REV and for the custom properties.
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("INT_REV_NO"))
							{
								oDsInput.Tables["INPUT_MAIN"].Columns.Add("INT_REV_NO", typeof(int));
							}
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"] = iIntRevNo;
							// One timestamp is taken and reused for every created, edited and user
							// revision date of this path, so they all match.
							sCurrentDate = oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default);
							oDsParams = new DataSet();
							CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), CEnumerator.DBManager.DBOperators.Equal);
							// A correspondence with an empty description falls back to its
							// MAIL_SUBJECT; every other case writes DOC_DESCRIPTION as given.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString().Trim().Length == 0 && eDocType == CEnumerator.Document.DocumentType.Correspondence && oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsParams, "SHEET_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "NO_OF_SHEETS", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), out iSheetSize);
							// A sheet size that is 0, negative or unparsable is written as NULL
							// rather than as its text.
							if (iSheetSize > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// -2 is written when no positive order id was given.
							if (iOrderId > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, "-2", CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsParams, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, sRevNoValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeries);
							// Three cases set the user revision columns. First, a non-blank
							// USER_REV_NO_INDEX with a non-negative index, looked-up text and a
							// positive series records that series revision with status 2. Second,
							// a given USER_REV_NO_VALUE with USER_REV_NO_STATUS '1' records an
							// override by the login name, with NULL index and internal number and
							// series 0. Otherwise the given value is written; if it is non-empty
							// it is marked as overridden with index -1, series 0 and internal
							// number 0, and if empty those three are NULL.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Equals(string.Empty) && iUserRevNoIndex >= 0 && sUserRevNoValue.Length > 0 && iUserRevSeries > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, iUserRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, sUserRevNoValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "2", CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Equals("1"))
							{
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
								{
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
								}
								else
								{
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
								}
							}
							// LCS_CODE and AUTOCAD_SPACE are passed through as text, and empty
							// values go to MakeParm unchanged.
							CSQLManager.MakeParm(ref oDsParams, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "AUTOCAD_SPACE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// FILE_COMPOSITION defaults to 0 when the cell is DBNull or blank.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							}
							// The external agency number and receipt date are written only when
							// given; otherwise those columns are left out of the statement.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "EXT_AGENCY_TRN_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "EXT_AGENCY_TRN_RCPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							// Only the text '1' marks the document dependent; any other value,
							// including blank, writes 0.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"].ToString().Equals("1"))
							{
								CSQLManager.MakeParm(ref oDsParams, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsParams, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "FETCH_MODE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "FETCH_OPTION", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// The revision row starts with status, version and association status
							// 0, and IS_PUBLISHED is set to 1 further down.
							CSQLManager.MakeParm(ref oDsParams, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "ASSOCIATION_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							// The negative number computed above, not REV_NO_INDEX, becomes the
							// row's INT_REV_NO.
							CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "CREATED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "SRV_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "AREACODE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// A blank REVISED_ON is replaced by a fresh timestamp.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISED_ON"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsParams, "REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISED_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsParams, "REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);
							}
							// liSQL is still empty here, so this batch holds only the DOC_INFO_REV
							// statement built from the collected parameters.
							liSQL.Add(CSQLManager.GetSQL("DOC_INFO_REV", oDsParams));
							// Reports message 26 of the Correspondence module and returns Failure.
							if (oDBManager.ExecuteSQL(liSQL) != CEnumerator.ReturnCode.Success)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
							// FILE_ID is written back so the caller learns the file id, including
							// one CreateFileInfo has just made.
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID"))
							{
								oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_ID", typeof(int));
							}
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iFileId;
							sFileName = string.Empty;
							// A non-blank FILE_URL means the file content is stored now through
							// ManageFile, using the extension of FILE_NAME and
							// SOURCE_FILE_LOCATION. Without a FILE_URL, this path stores no file.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
							{
								sFileUrl = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"]);
								sFileName = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"]);
								sFileExtension = Path.GetExtension(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString());
								sSourceFileLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_FILE_LOCATION"].ToString();
								// GPS values are read only when a GPS_LOCATION column exists. Each
								// coordinate column is optional, and an unparsable value leaves 0.
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LOCATION"))
								{
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LATITUDE"))
									{
										decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out dLatitude);
									}
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LONGITUDE"))
									{
										decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out dLongitude);
									}
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_ALTITUDE"))
									{
										float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out fAltitude);
									}
									// A DBNull cell is not null, so a present but empty
									// GPS_LOCATION gives an empty string. Null is passed only when
									// the column is missing.
									if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] != null)
									{
										sGpsLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();
									}
									else
									{
										sGpsLocation = null;
									}
								}
								else
								{
									sGpsLocation = null;
								}
								int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
								// A storage failure does not stop the revision; it only turns the
								// final result into Warning.
								if (ManageFile(iFileId, sFileName, sFileUrl, sSourceFileLocation, iIsEncrypted, sFileExtension, 0, "", "", dLatitude, dLongitude, fAltitude, sGpsLocation, -1, -1) == CEnumerator.ReturnCode.Failure)
								{
									bFileError = true;
								}
							}
							// Caller properties with OBJECT_TYPE 10 are saved against this
							// document with OBJECT_TYPE 0 and the negative revision number, which
							// ties them to this revision.
							if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
							{
								if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable().Any(row => 10 == row.Field<int>("OBJECT_TYPE")))
								{
									oCustomProperties = new CCustomProperties(ref moBaton);
									oDsCustomProps = new DataSet();
									oDsProps = new DataSet();
									int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
									oDsCustomProps = oCustomProperties.GetSchemaSaveCustomProperties();
									if (oDsCustomProps == null && oDsCustomProps.Tables.Count < 2)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 267, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
										eReturn = CEnumerator.ReturnCode.Failure;
										return eReturn;
									}
									// Only rows whose OBJECT_ID equals the geno key are kept.
									// CopyToDataTable throws when nothing matches, and the catch
									// below then reports Failure.
									oDsProps.Merge(oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == 10 && row.Field<int>("OBJECT_ID") == iGenoKey).CopyToDataTable());
									oDrProps = null;
									oDrProps = oDsCustomProps.Tables["INPUT_MAIN"].NewRow();
									oDrProps["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
									oDrProps["OBJECT_ID"] = iDocID;
									oDrProps["OBJECT_TYPE"] = 0;
									oDrProps["OBJECT_REV_NO"] = iIntRevNo;
									oDsCustomProps.Tables["INPUT_MAIN"].Rows.Add(oDrProps);
									// Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are
									// merged. MissingSchemaAction.Ignore drops any of these that
									// the target schema lacks instead of adding columns.
									oDsCustomProps.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsProps.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }), false, MissingSchemaAction.Ignore);
									oDsCustomProps.AcceptChanges();
									if (oCustomProperties.SaveCustomProperties(ref oDsCustomProps) == CEnumerator.ReturnCode.Failure)
									{
										eReturn = CEnumerator.ReturnCode.Failure;
										return eReturn;
									}
								}
							}
							// LCS history is written only when a user revision text was given.
							// ToString never yields null, so the length test decides.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
							{
								int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iLcsUserRevSeriesId);
								liParams = new List<string>();
								liParams.Add(iDocID.ToString());
								liParams.Add(iLcsUserRevSeriesId.ToString());
								oDsRevision = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 47, liParams), false);
								if (oDsRevision != null && oDsRevision.Tables.Count > 0 && oDsRevision.Tables[0].Rows.Count > 0)
								{
									// The LCS revision counter advances only when the stored value
									// is above 0. Example: 2 becomes 3, while 0, a negative value
									// or no row at all gives 0.
									int.TryParse(oDsRevision.Tables[0].Rows[0]["INT_LCS_REV_NO"].ToString(), out iLcsRevNo);
									if (iLcsRevNo > 0)
									{
										iLcsRevNo++;
									}
									else
									{
										iLcsRevNo = 0;
									}
								}
								oDsRevision = null;
								oDsRevision = new DataSet();
								liParams = new List<string>();
								liParams.Add(iDocID.ToString());
								oDsRevision = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 209, liParams), false);
								if (oDsRevision != null && oDsRevision.Tables.Count > 0 && oDsRevision.Tables[0].Rows.Count > 0)
								{
									// Query 209 reads the document's current INT_USER_REV_NO.
									int.TryParse(oDsRevision.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
								}
								// Example: a stored 3 gives 4 for the history row; no row leaves
								// 0, which gives 1; a negative stored value gives 0.
								if (iUserRevNo >= 0)
								{
									iUserRevNo++;
								}
								else
								{
									iUserRevNo = 0;
								}
								liParams = new List<string>();
								oDsLcsHistory = new DataSet();
								// The history row ties the negative internal revision, the user
								// and LCS counters, the user revision series and the file to this
								// document, with DOC_STATUS 0.
								CSQLManager.MakeParm(ref oDsLcsHistory, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "INT_LCS_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iLcsRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, iLcsUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsLcsHistory, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								// REVISED_ON is used when the column exists and is non-blank;
								// otherwise the timestamp of this path is used.
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REVISED_ON") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISED_ON"].ToString().Length > 0)
								{
									CSQLManager.MakeParm(ref oDsLcsHistory, "DOC_REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISED_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								else
								{
									CSQLManager.MakeParm(ref oDsLcsHistory, "DOC_REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
								}
								CSQLManager.MakeParm(ref oDsLcsHistory, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								liSQL = new List<string>();
								liSQL.Add(CSQLManager.GetSQL("DOC_LCS_HISTORY", oDsLcsHistory));
								sSetStatement = string.Empty;
								oDsLcsHistory = new DataSet();
								// The counter is raised once more and stored on the document
								// through query 1001, one past the number just used. Example: the
								// history row gets 4 and the document gets 5. The history insert
								// and this update run together in one ExecuteSQL call.
								iUserRevNo++;
								CSQLManager.MakeParm(ref oDsLcsHistory, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsLcsHistory);
								liParams.Add(sSetStatement);
								liParams.Add(iDocID.ToString());
								liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, liParams));
								if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.Failure)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
							// This path ends here, and only a file storage failure turns Success
							// into Warning.
							if (bFileError)
							{
								eReturn = CEnumerator.ReturnCode.Warning;
							}
							else
							{
								eReturn = CEnumerator.ReturnCode.Success;
							}
							return eReturn;
						}
						// REVISION_STATUS 2 creates a new revision of the existing document and
						// then updates the document's fields from the input, instead of writing a
						// DOC_INFO_REV row directly.
						if (iRevisionStatus == 2)
						{
							liParams = new List<string>();
							liQueries = new List<Wrench_DataContract.Utilities.SQL>();
							liParams.Add(iDocID.ToString());
							liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim());
							liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString());
							liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 20), Parameter = liParams });
							oDsResult = oDBManager.GetData(liQueries, false);
							if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0 && oDsResult.Tables[0].Rows[0]["IDOC_ID"] != null && oDsResult.Tables[0].Rows[0]["IDOC_ID"].ToString().Trim().Length != 0)
							{
								int.TryParse(oDsResult.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iDocID);
							}
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
							{
								oDsInput.Tables["INPUT_MAIN"].Columns.Add("IDOC_ID", typeof(int));
							}
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] = iDocID;
							// CreateRevision receives the document id found above (or -1),
							// together with the revision index and series parsed from the input.
							if (CreateRevision(iDocID, iRevNoIndex, iRevSeriesId) == CEnumerator.ReturnCode.Failure)
							{
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
							oDsUpdate = new DataSet();
							// GetSchemaUpdateDocument supplies the table layout UpdateDocument
							// expects. A single INPUT_MAIN row with PROCESS_ID 1 carries every
							// field copied from the caller's row.
							oDsUpdate = GetSchemaUpdateDocument();
							oDr = null;
							oDr = oDsUpdate.Tables["INPUT_MAIN"].NewRow();
							oDr["PROCESS_ID"] = 1;
							oDr["IDOC_ID"] = iDocID;
							oDr["GENO_KEY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"];
							oDr["DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"];
							// As in the other paths, an empty description of a correspondence
							// takes MAIL_SUBJECT.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString().Trim().Length == 0 && eDocType == CEnumerator.Document.DocumentType.Correspondence && oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
							{
								oDr["DOC_DESCRIPTION"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"].ToString();
							}
							else
							{
								oDr["DOC_DESCRIPTION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"];
							}
							oDr["SHEET_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
							oDr["NO_OF_SHEETS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"];
							oDr["SHEET_SIZE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"];
							oDr["ORDER_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"];
							oDr["TEMPLATE_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"];
							oDr["USER_REV_SERIES_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"];
							oDr["USER_REV_NO_INDEX"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"];
							oDr["USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"];
							oDr["USER_REV_NO_STATUS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"];
							oDr["LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"];
							oDr["AUTOCAD_SPACE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"];
							oDr["END_OF_LIFE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"];
							oDr["DOC_WF_TEAM_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"];
							oDr["FETCH_MODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_MODE"];
							oDr["FETCH_OPTION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_OPTION"];
							oDr["CLIENT_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"];
							oDr["VENDOR_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"];
							oDr["INT_APPR_STATUS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"];
							oDr["EXT_AGENCY_TRN_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"];
							oDr["EXT_AGENCY_TRN_RCPT_DATE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"];
							oDr["IS_DEPENDENT"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"];
							oDr["APR_REQ_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
							oDsUpdate.Tables["INPUT_MAIN"].Rows.Add(oDr);
							oDsUpdate.Tables["INPUT_MAIN"].AcceptChanges();
							// Unlike the other paths, every DOCUMENT_CUSTOM_PROPERTY row is
							// copied, whatever its OBJECT_TYPE or OBJECT_ID. Each is attached to
							// this document with OBJECT_TYPE 0 and PROCESS_ID 1, and the table is
							// only read when the dataset has more than two tables.
							if (oDsInput.Tables.Count > 2 && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
							{
								for (int iRow = 0; iRow < oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count; iRow++)
								{
									oDr = null;
									oDr = oDsUpdate.Tables["DOCUMENT_CUSTOM_PROPERTY"].NewRow();
									oDr["PROCESS_ID"] = 1;
									oDr["OBJECT_ID"] = iDocID;
									oDr["OBJECT_TYPE"] = 0;
									oDr["CHAR_FIELD"] = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows[iRow]["CHAR_FIELD"];
									oDr["CHAR_VALUE"] = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows[iRow]["CHAR_VALUE"];
									oDr["LOV_ID"] = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows[iRow]["LOV_ID"];
									oDsUpdate.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(oDr);
									oDsUpdate.Tables["DOCUMENT_CUSTOM_PROPERTY"].AcceptChanges();
								}
							}
							// UpdateDocument is called with both flags false. A Failure from it
							// returns Failure after CreateRevision has already run.
							if (UpdateDocument(oDsUpdate, false, false) == CEnumerator.ReturnCode.Failure)
							{
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
							// A positive FILE_ID from the caller is stored on the document through
							// query 1001, using a SET clause built for the client's time zone.
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId) && iFileId > 0)
							{
								oDsParams = new DataSet();
								CSQLManager.MakeParm(ref oDsParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
								liParams = new List<string>();
								liParams.Add(sSetStatement);
								liParams.Add(iDocID.ToString());
								if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, liParams)) == CEnumerator.ReturnCode.Failure)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
							oDsParams = new DataSet();
							CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// The stored FILE_ID is read back so that iFileId matches the
							// document, whether it was just set or came from the earlier steps. A
							// failed read reports message 258 and returns Failure.
							if (oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iFileId, oDsParams) != CEnumerator.ReturnCode.Success)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
							if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID"))
							{
								oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_ID", typeof(int));
							}
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iFileId;
							sFileName = string.Empty;
							// As in the other revision path, a non-blank FILE_URL is stored
							// through ManageFile, and a failure only sets bFileError.
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
							{
								sFileUrl = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"]);
								sFileName = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"]);
								sFileExtension = Path.GetExtension(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString());
								sSourceFileLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_FILE_LOCATION"].ToString();
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LOCATION"))
								{
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LATITUDE"))
									{
										decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out dLatitude);
									}
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LONGITUDE"))
									{
										decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out dLongitude);
									}
									if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_ALTITUDE"))
									{
										float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out fAltitude);
									}
									if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] != null)
									{
										sGpsLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();
									}
									else
									{
										sGpsLocation = null;
									}
								}
								else
								{
									sGpsLocation = null;
								}
								int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
								if (ManageFile(iFileId, sFileName, sFileUrl, sSourceFileLocation, iIsEncrypted, sFileExtension, 0, "", "", dLatitude, dLongitude, fAltitude, sGpsLocation, -1, -1) == CEnumerator.ReturnCode.Failure)
								{
									bFileError = true;
								}
							}
							// Ends the REVISION_STATUS 2 path with Warning when storing the file
							// failed, otherwise with Success.
							if (bFileError)
							{
								eReturn = CEnumerator.ReturnCode.Warning;
							}
							else
							{
								eReturn = CEnumerator.ReturnCode.Success;
							}
							return eReturn;
						}
					}
					// The new document id is drawn before the transaction begins further down.
					// GenerateDummyNumber also builds an empty DOC_NO from it.
					iDocID = GetNextId(CEnumerator.Document.Identifiers.Document, 1);
					// An empty DOC_NO is accepted only where dummy numbers are allowed, and is
					// replaced by a number generated from the new document id. The value set here
					// is what DOC_INFO, number generation, the log text and the mail later use.
					if (iAllowDummyDocNo == 1)
					{
						if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length <= 0)
						{
							oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] = GenerateDummyNumber(iDocID, 1);
							iIsDummyDocNo = 1;
						}
					}
					// A source document or a template supplies an existing file, which is copied
					// to a new file record. When both ids are set, the source document's FILE_ID
					// from DOC_INFO is copied, and the template is used only for naming the copy.
					if (iTemplateId > 0 || iWrenchDocId > 0)
					{
						oDsParams = new DataSet();
						if (iWrenchDocId > 0)
						{
							CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iWrenchDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// A failed read of the source document's FILE_ID reports message 258
							// and returns Failure before any copy is made.
							if (oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iFileId, oDsParams) != CEnumerator.ReturnCode.Success)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
						}
						else
						{
							oDsTemplate = new DataSet();
							liParams = new List<string>();
							liParams.Add(iTemplateId.ToString());
							// Query 391 returns the template's FILE_ID. A template with no row
							// reports message 268 and returns Failure.
							oDsTemplate = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 391, liParams), false);
							if (oDsTemplate != null && oDsTemplate.Tables.Count > 0 && oDsTemplate.Tables[0].Rows.Count > 0)
							{
								int.TryParse(oDsTemplate.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
							}
							else
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 268, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
						}
						// After the copy, iFileId refers to the new copy, never to the source
						// file.
						// CopyVaultToVault answers Exception on each refusal, never Failure; its other callers (CDocument.Revise, CSubmittal.RegisterSubmittalFiles) compare Success
						if (CopyVaultToVault(iFileId, moBaton.iServerId, ref iNewFileId, eDocType, "", true, CEnumerator.Document.FileOperation.Copy) != CEnumerator.ReturnCode.Success)
						{
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
						iFileId = iNewFileId;
						// Templates get a generated file name. TEMPLATE_FILE_NAME_LOGIC is
						// optional and stays -1 when the column is missing.
						if (iTemplateId > 0)
						{
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TEMPLATE_FILE_NAME_LOGIC"))
							{
								int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_FILE_NAME_LOGIC"].ToString(), out iTemplateFileNameLogic);
							}
							string sTemplateFileName = string.Empty;
							// The GPS values and ORIGINAL_F_NAME are written to the copied file
							// through query 1007 only when a name is generated. Otherwise the copy
							// keeps its name, and this step is skipped without an error.
							if (GenarateTemplateFileName(ref sTemplateFileName, iTemplateId, sRevNoValue, iFileId, oDsInput, iTemplateFileNameLogic) == CEnumerator.ReturnCode.Success)
							{
								oDsParams = new DataSet();
								// Each GPS column is written when it exists. A DBNull or
								// unparsable coordinate is written as 0, because TryParse leaves
								// 0.
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LATITUDE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"] != null)
								{
									decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out dLatitude);
									CSQLManager.MakeParm(ref oDsParams, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.Decimal, dLatitude.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LONGITUDE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"] != null)
								{
									decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out dLongitude);
									CSQLManager.MakeParm(ref oDsParams, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.Decimal, dLongitude.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_ALTITUDE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"] != null)
								{
									float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out fAltitude);
									CSQLManager.MakeParm(ref oDsParams, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.Float, fAltitude.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LOCATION") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] != null)
								{
									sGpsLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();
									CSQLManager.MakeParm(ref oDsParams, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.String, sGpsLocation, CEnumerator.DBManager.DBOperators.Equal);
								}
								CSQLManager.MakeParm(ref oDsParams, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes.String, sTemplateFileName, CEnumerator.DBManager.DBOperators.Equal);
								sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
								liParams = new List<string>();
								liParams.Add(sSetStatement.ToString());
								liParams.Add(iFileId.ToString());
								// A failed file update returns Failure; this method does not
								// remove the copy made above.
								if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, liParams)) != CEnumerator.ReturnCode.Success)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
						}
					}
					else if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId) && iFileId > 0)
					{
						// A positive FILE_ID from the caller means the file already exists, so no
						// new record is made and bFileRegistered flags the later updates. When
						// none of the three sources applies, CreateFileInfo makes a new file
						// record.
						bFileRegistered = true;
					}
					else if (CreateFileInfo(eDocType, ref iFileId, iServerId, bPhysicalFileAvailable) == CEnumerator.ReturnCode.Failure)
					{
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// Writes made through oDBManager after this call are settled by the commit
					// further down or by the rollback in the finally block; the file record work
					// above ran before it. A failed Begin returns Failure with eTransaction left
					// at Failure, so the finally block neither commits nor rolls back.
					eTransaction = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
					if (eTransaction == CEnumerator.ReturnCode.Failure)
					{
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// A fresh timestamp for the new document's created, edited and user revision
					// dates. It is also the "now" compared with END_OF_LIFE later.
					sCurrentDate = oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default);
					oDsParams = new DataSet();
					CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), CEnumerator.DBManager.DBOperators.Equal);
					// DOC_TYPE is stored as the enum's integer value.
					CSQLManager.MakeParm(ref oDsParams, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)eDocType).ToString(), CEnumerator.DBManager.DBOperators.Equal);
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString().Trim().Length == 0 && eDocType == CEnumerator.Document.DocumentType.Correspondence && oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					CSQLManager.MakeParm(ref oDsParams, "SHEET_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "NO_OF_SHEETS", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), out iSheetSize);
					if (iSheetSize > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
					}
					// iFileId here is the copied file, the caller's registered file, or the one
					// CreateFileInfo made.
					CSQLManager.MakeParm(ref oDsParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					if (iOrderId > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, "-2", CEnumerator.DBManager.DBOperators.Equal);
					}
					CSQLManager.MakeParm(ref oDsParams, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, sRevNoValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeries);
					// These are the same three user revision cases as on the REVISION_STATUS 1
					// path, but the override case is tested first. A row that meets both the
					// override test and the series test is therefore recorded as an override, and
					// the override here writes index -1, series 0 and internal number 0.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Equals("1"))
					{
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Equals(string.Empty) && iUserRevNoIndex >= 0 && sUserRevNoValue.Length > 0 && iUserRevSeries > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, iUserRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, sUserRevNoValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "2", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
						}
						else
						{
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsParams, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
						}
					}
					CSQLManager.MakeParm(ref oDsParams, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "AUTOCAD_SPACE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"].ToString().Length > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					}
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Length > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "EXT_AGENCY_TRN_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Length > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "EXT_AGENCY_TRN_RCPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"].ToString().Equals("1"))
					{
						CSQLManager.MakeParm(ref oDsParams, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsParams, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					}
					// END_OF_LIFE is stored as given and is compared with the current timestamp
					// further down.
					CSQLManager.MakeParm(ref oDsParams, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "FETCH_MODE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "FETCH_OPTION", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "ASSOCIATION_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					// A new document starts at internal revision 0, unlike the negative numbers of
					// the REVISION_STATUS 1 path.
					CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "CREATED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "SRV_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					// DOC_ORIGIN_TYPE and DOC_ORIGIN include any values filled in from the user's
					// origin at the start.
					CSQLManager.MakeParm(ref oDsParams, "DOC_ORIGIN_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "DOC_ORIGIN", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					// IS_DUMMY_DOC_NO is sent only for a generated number, so other documents
					// leave the column out of the statement.
					if (iIsDummyDocNo == 1)
					{
						CSQLManager.MakeParm(ref oDsParams, "IS_DUMMY_DOC_NO", CEnumerator.DBManager.DataTypes.Integer, iIsDummyDocNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					}
					CSQLManager.MakeParm(ref oDsParams, "AREACODE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
					CSQLManager.MakeParm(ref oDsParams, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Integer, iIsConfidential.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					// LCS_CODE_EDITED_ON gets a fresh timestamp only when an LCS code is given.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Length > 0)
					{
						CSQLManager.MakeParm(ref oDsParams, "LCS_CODE_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);
					}
					// The DOC_INFO statement goes first in the batch, so it comes before the
					// statements that carry the new IDOC_ID and CORR_ID.
					liSQL.Add(CSQLManager.GetSQL("DOC_INFO", oDsParams));
					// A correspondence needs an INPUT_DOC_CORRESPONDENCE row. Without one, the
					// method reports message 36 of the Correspondence module and returns Failure,
					// and the finally block rolls back the open transaction.
					if (eDocType == CEnumerator.Document.DocumentType.Correspondence)
					{
						if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
						{
							// The correspondence id is drawn from its own identifier series and
							// ties together the mail record, recipients, distribution files and
							// reply links.
							iCorrId = GetNextId(CEnumerator.Document.Identifiers.Correspondence, 1);
							oDsCorrespondence = new DataSet();
							int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString(), out iMailDirection);
							CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_ID", CEnumerator.DBManager.DataTypes.Integer, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_FROM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_TO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_TO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_CC", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_CC"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_BCC", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_BCC"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_BODY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_BODY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// A blank LETTER_DATE takes the current timestamp.
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"].ToString().Length == 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "LETTER_DATE", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "LETTER_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsCorrespondence, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["GROUP_CAPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "MAIL_DIRECTION", CEnumerator.DBManager.DataTypes.Integer, iMailDirection.ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_MODE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							// CORR_SOURCE, FETCH_MAIL_INFO_ID, SHORT_MESSAGE, FOLLOWUP_DUE_DATE,
							// COMMENTS, ORIGINAL_FILE_ID and USE_DISTRIBUTION_OPTION are written
							// only when given; blank values leave them out of the statement.
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							// A new correspondence starts with CORR_STATUS 0, and IS_READ and
							// REPLY_REQUIRED below default to 0 when blank.
							CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_READ"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "IS_READ", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_READ"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "IS_READ", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsCorrespondence, "UNIQUE_MAIL_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["UNIQUE_MAIL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FETCH_MAIL_INFO_ID"].ToString().Trim().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "FETCH_MAIL_INFO_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FETCH_MAIL_INFO_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsCorrespondence, "TRACK_MAIL", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TRACK_MAIL"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							CSQLManager.MakeParm(ref oDsCorrespondence, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "REPLY_REQUIRED", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							else
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "REPLY_REQUIRED", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["SHORT_MESSAGE"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["SHORT_MESSAGE"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["SHORT_MESSAGE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "SHORT_MESSAGE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["SHORT_MESSAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							// MAIL_DIRECTION 1 records the issue date and the reply expectation
							// fields. Any other value, including an unparsable one that becomes 0,
							// records the receipt date and who is to reply by when. In both cases
							// a blank date defaults to the current timestamp.
							if (iMailDirection == 1)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "EXPECTED_REPLY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsCorrespondence, "REPLAY_EXPECTED_FROM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLAY_EXPECTED_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsCorrespondence, "REPLY_RECEIVED_BY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"].ToString().Length == 0)
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_ISSUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
								}
								else
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_ISSUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
							}
							else
							{
								if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"].ToString().Length == 0)
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, sCurrentDate, CEnumerator.DBManager.DBOperators.Equal);
								}
								else
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "CORR_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								CSQLManager.MakeParm(ref oDsCorrespondence, "TO_BE_REPLIED_BY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsCorrespondence, "EXPECTED_REPLY_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							CSQLManager.MakeParm(ref oDsCorrespondence, "AGEING_DAYS_PRIORITY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["AGEING_DAYS_PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FETCH_MODE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "FETCH_MODE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FETCH_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "FOLLOWUP_DUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["COMMENTS"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "COMMENTS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["ORIGINAL_FILE_ID"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["ORIGINAL_FILE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["ORIGINAL_FILE_ID"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "ORIGINAL_FILE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["ORIGINAL_FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
							if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["USE_DISTRIBUTION_OPTION"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["USE_DISTRIBUTION_OPTION"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["USE_DISTRIBUTION_OPTION"].ToString().Length > 0)
							{
								CSQLManager.MakeParm(ref oDsCorrespondence, "USE_DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["USE_DISTRIBUTION_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
							}
						}
						else
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 36, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
						// Recipient statements are collected apart from liSQL so they can be
						// appended after the DOC_CORRESPONDENCE statement.
						liRecipientSQL = new List<string>();
						liExtRecipientSQL = new List<string>();
						// Recipient rows are read only when the dataset has more than two tables
						// and CORRESPONDENCE_RECIPIENTS has rows.
						if (oDsInput.Tables.Count > 2 && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0 && iCorrId != -1)
						{
							// Users, groups and teams are each fetched in one query before the
							// loop and then matched in memory. For users, each distinct login name
							// of a mode 1 row has its single quotes doubled and is wrapped in the
							// same marker text on both sides with an N prefix. The names are then
							// joined with commas into the one parameter of query 298.
							List<string> liLoginNames = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable().Where(row => row.Field<int>("RECIPIENTS_MODE") == 1).Select(row => "N*_NCS_SINGLE_QUOTES_*" + (row.Field<string>("RECIPIENTS") ?? string.Empty).Replace("'", "''") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToList();
							if (liLoginNames != null && liLoginNames.Count > 0)
							{
								liParams = new List<string>();
								liParams.Add(string.Join(",", liLoginNames));
								oDsUsers = new DataSet();
								oDsUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Correspondence, 298, liParams), false);
							}
							// GROUP_TYPE 2 rows with a positive GROUP_ID are looked up as groups
							// through query 323, and GROUP_TYPE 3 rows below as teams through
							// query 325. Both id lists are distinct and joined with commas.
							List<int?> liGroupIds = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable().Where(row => row.Field<int>("RECIPIENTS_MODE") == 1 && row.Field<int?>("GROUP_ID").HasValue && row.Field<int?>("GROUP_ID") > 0 && row.Field<int>("GROUP_TYPE") == 2).Select(row => row.Field<int?>("GROUP_ID")).Distinct().ToList();
							if (liGroupIds != null && liGroupIds.Count > 0)
							{
								liParams = new List<string>();
								liParams.Add(string.Join(",", liGroupIds));
								oDsGroups = new DataSet();
								oDsGroups = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Correspondence, 323, liParams), false);
							}
							List<int?> liTeamIds = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable().Where(row => row.Field<int>("RECIPIENTS_MODE") == 1 && row.Field<int?>("GROUP_ID").HasValue && row.Field<int?>("GROUP_ID") > 0 && row.Field<int>("GROUP_TYPE") == 3).Select(row => row.Field<int?>("GROUP_ID")).Distinct().ToList();
							if (liTeamIds != null && liTeamIds.Count > 0)
							{
								liParams = new List<string>();
								liParams.Add(string.Join(",", liTeamIds));
								oDsTeams = new DataSet();
								oDsTeams = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Correspondence, 325, liParams), false);
							}
							liParams = new List<string>();
							liParams.Add(iCorrId.ToString());
							// RECIPIENTS_MODE 1 rows are internal and RECIPIENTS_MODE 2 rows are
							// external; rows with any other mode are ignored.
							for (int iRow = 0; iRow < oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count; iRow++)
							{
								oDrRow = null;
								int.TryParse(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS_TYPE"].ToString(), out iRecipientType);
								// Every internal row gets a CORRESPONDENCE_RECIPIENTS insert and
								// the next serial number, even when its name is not found for the
								// display lists below. A blank READ_STATUS is written as 0.
								if (Convert.ToInt32(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS_MODE"]) == 1)
								{
									oDsParams = new DataSet();
									CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Integer, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "RECIPIENTS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["READ_STATUS"] != DBNull.Value && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["READ_STATUS"].ToString().Length > 0)
									{
										CSQLManager.MakeParm(ref oDsParams, "READ_STATUS", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["READ_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									}
									else
									{
										CSQLManager.MakeParm(ref oDsParams, "READ_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
									}
									CSQLManager.MakeParm(ref oDsParams, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "GROUP_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "GROUP_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["GROUP_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									liRecipientSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_RECIPIENTS", oDsParams));
									iSlNo++;
									oDrRow = null;
									sSymbl = string.Empty;
									// The row is matched against the group list with prefix '+',
									// the team list with prefix '++', or otherwise the user list
									// by LOGIN_NAME, with single quotes doubled for the Select
									// filter.
									int.TryParse(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["GROUP_TYPE"].ToString(), out iGroupType);
									int.TryParse(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["GROUP_ID"].ToString(), out iGroupId);
									if (iGroupId > 0 && iGroupType == 2)
									{
										sSymbl = "+";
										if (oDsGroups != null && oDsGroups.Tables.Count > 0)
										{
											oDrRow = oDsGroups.Tables[0].Select("GROUP_ID = " + iGroupId.ToString());
										}
									}
									else if (iGroupId > 0 && iGroupType == 3)
									{
										sSymbl = "++";
										if (oDsTeams != null && oDsTeams.Tables.Count > 0)
										{
											oDrRow = oDsTeams.Tables[0].Select("GROUP_ID = " + iGroupId.ToString());
										}
									}
									else if (oDsUsers != null && oDsUsers.Tables.Count > 0)
									{
										oDrRow = oDsUsers.Tables[0].Select("LOGIN_NAME = '" + oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS"].ToString().Replace("'", "''") + "'");
									}
									// RECIPIENTS_TYPE 0, 1 and 2 add to the To, Cc and Bcc display
									// lists. A group or team is added once per list, compared
									// case-insensitively with its prefix, while a user's USER_NAME
									// is appended each time. Example: group 'Design' twice in To
									// gives '+Design' once, and user 'User1' then gives
									// '+Design,User1'.
									if (iRecipientType == 0)
									{
										if (iGroupId > 0)
										{
											if (oDrRow != null && oDrRow.Length != 0)
											{
												if (!sRecipientsTo.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
												{
													sRecipientsTo = sRecipientsTo.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsTo + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
												}
											}
										}
										else if (oDrRow != null && oDrRow.Length != 0)
										{
											sRecipientsTo = sRecipientsTo.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsTo + "," + oDrRow[0]["USER_NAME"].ToString();
										}
									}
									else if (iRecipientType == 1)
									{
										if (iGroupId > 0)
										{
											if (oDrRow != null && oDrRow.Length != 0)
											{
												if (!sRecipientsCc.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
												{
													sRecipientsCc = sRecipientsCc.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsCc + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
												}
											}
										}
										else if (oDrRow != null && oDrRow.Length != 0)
										{
											sRecipientsCc = sRecipientsCc.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsCc + "," + oDrRow[0]["USER_NAME"].ToString();
										}
									}
									else if (iRecipientType == 2)
									{
										if (iGroupId > 0)
										{
											if (oDrRow != null && oDrRow.Length != 0)
											{
												if (!sRecipientsBcc.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
												{
													sRecipientsBcc = sRecipientsBcc.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsBcc + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
												}
											}
										}
										else if (oDrRow != null && oDrRow.Length != 0)
										{
											sRecipientsBcc = sRecipientsBcc.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsBcc + "," + oDrRow[0]["USER_NAME"].ToString();
										}
									}
								}
								else if (Convert.ToInt32(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS_MODE"]) == 2)
								{
									sExternalRecepient = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS"].ToString();
									bool bAlreadyListed = (sRecipientsTo.Length > 0 && iRecipientType == 0 && sRecipientsTo.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper()))
										|| (sRecipientsCc.Length > 0 && iRecipientType == 1 && sRecipientsCc.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper()))
										|| (sRecipientsBcc.Length > 0 && iRecipientType == 2 && sRecipientsBcc.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper()));
									if (bAlreadyListed)
									{
										continue;
									}
									oDsParams = new DataSet();
									CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Integer, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[iRow]["RECIPIENTS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "RECIPIENTS", CEnumerator.DBManager.DataTypes.String, sExternalRecepient, CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
									// A new external address gets a CORRESPONDENCE_EXT_RECIPIENTS
									// insert with the shared serial number and is appended to the
									// matching display list.
									liExtRecipientSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_EXT_RECIPIENTS", oDsParams));
									iSlNo++;
									if (iRecipientType == 0)
									{
										sRecipientsTo = sRecipientsTo.Length == 0 ? sExternalRecepient : sRecipientsTo + "," + sExternalRecepient;
									}
									else if (iRecipientType == 1)
									{
										sRecipientsCc = sRecipientsCc.Length == 0 ? sExternalRecepient : sRecipientsCc + "," + sExternalRecepient;
									}
									else if (iRecipientType == 2)
									{
										sRecipientsBcc = sRecipientsBcc.Length == 0 ? sExternalRecepient : sRecipientsBcc + "," + sExternalRecepient;
									}
								}
							}
						}
						// Each distribution file row gets its own id from GetNextId and the new
						// CORR_ID; IDOC_ID and FILE_ID are written only when given. These
						// statements join liSQL straight away, ahead of the DOC_CORRESPONDENCE
						// statement.
						if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD") && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
						{
							for (int iRow = 0; iRow < oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count; iRow++)
							{
								oDsParams = new DataSet();
								CSQLManager.MakeParm(ref oDsParams, "CORR_DISTRIBUTION_FILES_ID", CEnumerator.DBManager.DataTypes.Integer, GetNextId(CEnumerator.Document.Identifiers.CorrDistributionFiles, 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Integer, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["DOC_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["IDOC_ID"].ToString().Length > 0)
								{
									CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["FILE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["FILE_ID"].ToString().Length > 0)
								{
									CSQLManager.MakeParm(ref oDsParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								}
								CSQLManager.MakeParm(ref oDsParams, "IS_CHECKED", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["IS_CHECKED"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[iRow]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
								liSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_DISTRIBUTION_OPTION_FILES", oDsParams));
							}
						}
						if (iCorrId != -1)
						{
							if (sRecipientsCc.Length > 0 || sRecipientsTo.Length > 0 || sRecipientsBcc.Length > 0)
							{
								// Each display list longer than 1020 characters is cut to its
								// first 1020 and given '...', so it is stored as at most 1023
								// characters. Example: a 1500-character To list becomes 1020
								// characters plus '...'. Empty lists are not written.
								if (sRecipientsTo.Length > 1020)
								{
									sRecipientsTo = sRecipientsTo.Substring(0, 1020);
									sRecipientsTo += "...";
								}
								if (sRecipientsCc.Length > 1020)
								{
									sRecipientsCc = sRecipientsCc.Substring(0, 1020);
									sRecipientsCc += "...";
								}
								if (sRecipientsBcc.Length > 1020)
								{
									sRecipientsBcc = sRecipientsBcc.Substring(0, 1020);
									sRecipientsBcc += "...";
								}
								if (sRecipientsTo.Length > 0)
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "RECIPIENTS_TO", CEnumerator.DBManager.DataTypes.String, sRecipientsTo, CEnumerator.DBManager.DBOperators.Equal);
								}
								if (sRecipientsCc.Length > 0)
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "RECIPIENTS_CC", CEnumerator.DBManager.DataTypes.String, sRecipientsCc, CEnumerator.DBManager.DBOperators.Equal);
								}
								if (sRecipientsBcc.Length > 0)
								{
									CSQLManager.MakeParm(ref oDsCorrespondence, "RECIPIENTS_BCC", CEnumerator.DBManager.DataTypes.String, sRecipientsBcc, CEnumerator.DBManager.DBOperators.Equal);
								}
							}
							// DOC_CORRESPONDENCE is built from all the parameters collected above.
							// It is followed by query 1033 with the document id, and then by the
							// internal and external recipient inserts.
							liSQL.Add(CSQLManager.GetSQL("DOC_CORRESPONDENCE", oDsCorrespondence));
							liParams = new List<string>();
							liParams.Add(iDocID.ToString());
							liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1033, liParams));
							if (liRecipientSQL.Count > 0)
							{
								liSQL.AddRange(liRecipientSQL);
							}
							if (liExtRecipientSQL.Count > 0)
							{
								liSQL.AddRange(liExtRecipientSQL);
							}
						}
					}
					// For a caller-registered file, query 1007 sets the file's DOC_TYPE, and query
					// 1031 then sets STATUS 4 with the registration time and login name. Both run
					// right away rather than in the batch, and their return codes are not checked.
					if (bFileRegistered)
					{
						oDsFileUpdate = new DataSet();
						CSQLManager.MakeParm(ref oDsFileUpdate, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)eDocType).ToString(), CEnumerator.DBManager.DBOperators.Equal);
						sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFileUpdate);
						liParams = new List<string>();
						liParams.Add(sSetStatement);
						liParams.Add(iFileId.ToString());
						oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, liParams));
						oDsFileUpdate = new DataSet();
						CSQLManager.MakeParm(ref oDsFileUpdate, "STATUS", CEnumerator.DBManager.DataTypes.Integer, "4", CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsFileUpdate, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref oDsFileUpdate, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFileUpdate);
						liParams = new List<string>();
						liParams.Add(sSetStatement);
						liParams.Add(iFileId.ToString());
						oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1031, liParams));
					}
					// Runs the whole batch: DOC_INFO, any distribution files, the correspondence
					// record, query 1033 and the recipients. A failure reports message 26 of the
					// Correspondence module, and the finally block rolls the transaction back.
					if (oDBManager.ExecuteSQL(liSQL) != CEnumerator.ReturnCode.Success)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// Caller properties with OBJECT_TYPE 10 take priority; without them, the
					// properties configured for the geno key are loaded instead. Either way they
					// are saved against the new document with OBJECT_TYPE 0 and revision 0.
					bool bHasDocumentProperties = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0 && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable().Any(row => 10 == row.Field<int>("OBJECT_TYPE"));
					if (bHasDocumentProperties)
					{
						oCustomProperties = new CCustomProperties(ref moBaton);
						oDsCustomProps = new DataSet();
						oDsProps = new DataSet();
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
						oDsCustomProps = oCustomProperties.GetSchemaSaveCustomProperties();
						if (oDsCustomProps == null && oDsCustomProps.Tables.Count < 2)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 267, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
						// As on the revision path, only rows whose OBJECT_ID is the geno key are
						// kept, and CopyToDataTable throws when none match.
						oDsProps.Merge(oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == 10 && row.Field<int>("OBJECT_ID") == iGenoKey).CopyToDataTable());
						oDrProps = null;
						oDrProps = oDsCustomProps.Tables["INPUT_MAIN"].NewRow();
						oDrProps["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
						oDrProps["OBJECT_ID"] = iDocID;
						oDrProps["OBJECT_TYPE"] = 0;
						oDrProps["OBJECT_REV_NO"] = 0;
						oDsCustomProps.Tables["INPUT_MAIN"].Rows.Add(oDrProps);
						oDsCustomProps.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsProps.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }), false, MissingSchemaAction.Ignore);
						oDsCustomProps.AcceptChanges();
						if (oCustomProperties.SaveCustomProperties(ref oDsCustomProps) == CEnumerator.ReturnCode.Failure)
						{
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					else
					{
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
						oDsGenoProps = new DataSet();
						liParams = new List<string>();
						liQueries = new List<Wrench_DataContract.Utilities.SQL>();
						liParams.Add(iGenoKey.ToString());
						liParams.Add("0");
						liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString());
						liParams.Add("0");
						// Query 33 of the CustomProperties module receives the geno key, 0, the
						// process id and 0, and returns the configured property rows. When it
						// returns no rows, nothing is saved.
						liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.CustomProperties, 33), Parameter = liParams });
						oDsGenoProps = oDBManager.GetData(liQueries, false);
						if (oDsGenoProps != null && oDsGenoProps.Tables.Count > 0 && oDsGenoProps.Tables[0].Rows.Count > 0)
						{
							oCustomProperties = new CCustomProperties(ref moBaton);
							oDsCustomProps = new DataSet();
							oDsProps = new DataSet();
							int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
							oDsCustomProps = oCustomProperties.GetSchemaSaveCustomProperties();
							if (oDsCustomProps == null && oDsCustomProps.Tables.Count < 2)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 267, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
							oDrProps = null;
							oDrProps = oDsCustomProps.Tables["INPUT_MAIN"].NewRow();
							oDrProps["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
							oDrProps["OBJECT_ID"] = iDocID;
							oDrProps["OBJECT_TYPE"] = 0;
							oDrProps["OBJECT_REV_NO"] = 0;
							oDsCustomProps.Tables["INPUT_MAIN"].Rows.Add(oDrProps);
							// The returned rows are merged whole, unlike the caller's rows, which
							// are cut to four columns.
							oDsCustomProps.Tables["INPUT_PROPERTIES"].Merge(oDsGenoProps.Tables[0]);
							oDsCustomProps.AcceptChanges();
							if (oCustomProperties.SaveCustomProperties(ref oDsCustomProps) == CEnumerator.ReturnCode.Failure)
							{
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
						}
					}
					// Transmittals and templates are not replicated. Every other type that has a
					// file calls CreateAutoReplicationRequest, whose return code is not checked.
					switch (eDocType)
					{
						case CEnumerator.Document.DocumentType.Transmittal:
							break;
						case CEnumerator.Document.DocumentType.Template:
							break;
						default:
							if (iFileId > 0)
							{
								CreateAutoReplicationRequest(iFileId);
							}
							break;
					}
					// FILE_ID_ON_CHECK_IN records, through query 1001, the file the document was
					// added with.
					if (iFileId > 0)
					{
						oDsParams = new DataSet();
						CSQLManager.MakeParm(ref oDsParams, "FILE_ID_ON_CHECK_IN", CEnumerator.DBManager.DataTypes.Integer, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
						liParams = new List<string>();
						liParams.Add(sSetStatement);
						liParams.Add(iDocID.ToString());
						if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, liParams)) == CEnumerator.ReturnCode.Failure)
						{
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					iNumberType = 0;
					// Number type 0 is passed when creating the document's origin access. A
					// Failure returns at once, and the finally block rolls back the transaction.
					if (CreateDocUserOriginAccess(iDocID, iNumberType) == CEnumerator.ReturnCode.Failure)
					{
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// IS_RELEASED 1 releases the new document at once through Release. A failure
					// reports message 346 and returns Failure.
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_RELEASED"].ToString(), out iIsReleased);
					if (iIsReleased == 1)
					{
						oDsRelease = GetSchemaRelease();
						oDr = null;
						oDr = oDsRelease.Tables["INPUT_MAIN"].NewRow();
						oDr["PROCESS_ID"] = 1;
						oDr["IDOC_ID"] = iDocID;
						oDsRelease.Tables["INPUT_MAIN"].Rows.Add(oDr);
						oDsRelease.Tables["INPUT_MAIN"].AcceptChanges();
						dtProcessDetails = new DataTable();
						dtProcessDetails = oTools.CreateTableProcessDetails();
						if (Release(oDsRelease, ref dtProcessDetails, true) == CEnumerator.ReturnCode.Failure)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 346, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					// An END_OF_LIFE at or before the timestamp taken for this document makes it
					// obsolete right away. Example: an end of life of the previous day calls
					// Obsolete, while one a month ahead leaves the document as it is. A failure
					// reports message 347.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString().Trim().Equals(string.Empty))
					{
						DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString(), out dtEndOfLife);
						DateTime.TryParse(sCurrentDate, out dtNow);
						if (dtEndOfLife <= dtNow)
						{
							oDsObsolete = GetSchemaObsolete();
							oDr = null;
							oDr = oDsObsolete.Tables["INPUT_MAIN"].NewRow();
							oDr["PROCESS_ID"] = 1;
							oDr["IDOC_ID"] = iDocID;
							oDsObsolete.Tables["INPUT_MAIN"].Rows.Add(oDr);
							oDsObsolete.AcceptChanges();
							if (Obsolete(oDsObsolete) == CEnumerator.ReturnCode.Failure)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 347, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
								eReturn = CEnumerator.ReturnCode.Failure;
								return eReturn;
							}
						}
					}
					// Only files that came from a template, a source document or a caller
					// registration are copied to the drive path here. For a file made by
					// CreateFileInfo, the else branch only checks that the drive target is free.
					// The single | evaluates both operands and gives the same result as || for
					// these plain values.
					if ((iTemplateId > 0 || iWrenchDocId > 0) | bFileRegistered)
					{
						dtFileProperties = new DataTable();
						string sDrivePath = string.Empty;
						string sDriveFolder = string.Empty;
						liErrors = new List<string>();
						string sVaultPath = string.Empty;
						sFileName = string.Empty;
						// The file's properties must exist; without them the method returns
						// Failure with no message of its own.
						dtFileProperties = GetFileProperties(iFileId);
						if (dtFileProperties == null || dtFileProperties.Rows.Count < 1)
						{
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
						// Nothing is copied when no drive path comes back or when the vault path
						// has no extension.
						if (GetWrenchDrivePath(iFileId, ref sDrivePath, -1) == CEnumerator.ReturnCode.Success && sDrivePath.Length > 0)
						{
							string sVaultExtension = string.Empty;
							int iFileLinking = -1;
							int iAllowDuplicateFileName = -1;
							sDriveFolder = sDrivePath;
							sVaultPath = dtFileProperties.Rows[0]["VAULT_PATH"].ToString();
							sVaultExtension = Path.GetExtension(sVaultPath);
							if (sVaultExtension.Length > 0)
							{
								// When file linking is enabled for the order and extension, the
								// drive file keeps the original file name; otherwise the
								// duplicate-name setting decides.
								if (IsFileLinkingEnabled(iOrderId, sVaultExtension))
								{
									iFileLinking = 1;
								}
								sFileName = dtFileProperties.Rows[0]["ORIGINAL_F_NAME"].ToString();
								if (iFileLinking != 1)
								{
									// The duplicate-name setting comes from ORDER_MASTER for a
									// positive order id, otherwise from CONFIG_DOC. A failed read
									// reports message 2 and returns Failure.
									if (iOrderId > 0)
									{
										oDsParams = new DataSet();
										CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
										if (oDBManager.GetFieldValue<int>("ORDER_MASTER", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplicateFileName, oDsParams) == CEnumerator.ReturnCode.Failure)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
											eReturn = CEnumerator.ReturnCode.Failure;
											return eReturn;
										}
									}
									else
									{
										oDsParams = new DataSet();
										if (oDBManager.GetFieldValue<int>("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplicateFileName, null) == CEnumerator.ReturnCode.Failure)
										{
											moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
											eReturn = CEnumerator.ReturnCode.Failure;
											return eReturn;
										}
									}
									// When duplicate names are allowed, the drive name is prefixed
									// with the document number and sheet from query 28, so
									// documents sharing an original file name get different paths.
									// Example: DOC_NO 'P-100', sheet '02' and 'plan.pdf' give
									// '<drive path>\P-100_02_plan.pdf'; otherwise the path is
									// '<drive path>\plan.pdf'.
									if (iAllowDuplicateFileName == 1)
									{
										oDsDocInfo = new DataSet();
										liParams = new List<string>();
										liQueries = new List<Wrench_DataContract.Utilities.SQL>();
										liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 28), "DOC_NO,SHEET_NO"), Parameter = liParams });
										liParams.Add(iFileId.ToString());
										oDsDocInfo = oDBManager.GetData(liQueries, false);
										if (oDsDocInfo != null && oDsDocInfo.Tables.Count > 0 && oDsDocInfo.Tables[0].Rows.Count > 0)
										{
											sDrivePath = sDrivePath + "\\" + oDsDocInfo.Tables[0].Rows[0]["DOC_NO"].ToString() + "_" + oDsDocInfo.Tables[0].Rows[0]["SHEET_NO"].ToString() + "_" + sFileName;
										}
									}
									else
									{
										sDrivePath = sDrivePath + "\\" + sFileName;
									}
								}
								else
								{
									sDrivePath = sDrivePath + "\\" + sFileName;
								}
								// A file already at the target is never overwritten: message 184
								// is reported, and the Failure rolls back the transaction.
								if (File.Exists(sDrivePath))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 184, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
								if (!Directory.Exists(sDriveFolder))
								{
									Directory.CreateDirectory(sDriveFolder);
								}
								// CFileManager.CopyFile answers -1 on failure, and its error texts
								// are added to the baton's messages.
								if (new Wrench_FileManager.CFileManager(ref moBaton).CopyFile(sVaultPath, sDrivePath, ref liErrors) == -1)
								{
									moBaton.Messages.AddRange(liErrors);
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
								oDsParams = new DataSet();
								// After the copy, the file record points at the drive copy, with
								// VAULT_TYPE 1.
								CSQLManager.MakeParm(ref oDsParams, "VAULT_PATH", CEnumerator.DBManager.DataTypes.String, sDrivePath, CEnumerator.DBManager.DBOperators.Equal);
								CSQLManager.MakeParm(ref oDsParams, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
								sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
								liParams = new List<string>();
								liParams.Add(sSetStatement.ToString());
								liParams.Add(iFileId.ToString());
								if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, liParams)) != CEnumerator.ReturnCode.Success)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
						}
					}
					else
					{
						// For other files only ORIGINAL_F_NAME is checked. If it is given and the
						// drive file path built from it already exists, message 184 is reported
						// and Failure is returned.
						sDriveFilePath = string.Empty;
						sFileName = string.Empty;
						if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORIGINAL_F_NAME"))
						{
							sFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();
						}
						if (sFileName.Length > 0 && GetWrenchDriveFilePath(iFileId, ref sDriveFilePath, -1, sFileName) == CEnumerator.ReturnCode.Success && sDriveFilePath.Length > 0 && File.Exists(sDriveFilePath))
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 184, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					oDsParams = new DataSet();
					// GENO_CORRES 0 selects number type 0, and any other value selects 19. A
					// failed read sets Warning and leaves -1, which selects 19.
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
					CSQLManager.MakeParm(ref oDsParams, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "GENO_CORRES", ref iGenoCorres, oDsParams) != CEnumerator.ReturnCode.Success)
					{
						eReturn = CEnumerator.ReturnCode.Warning;
					}
					if (iGenoCorres == 0)
					{
						iNumberType = 0;
					}
					else
					{
						iNumberType = 19;
					}
					// Records in number generation that the trimmed DOC_NO is now used by the new
					// document; bNewDocNo tells whether DOC_INFO had that number before. A failure
					// returns Failure and rolls back.
					if (oNumberGenerator.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), iNumberType, iDocID, bNewDocNo) != CEnumerator.ReturnCode.Success)
					{
						eReturn = CEnumerator.ReturnCode.Failure;
						return eReturn;
					}
					// Links the new correspondence as a reply, first to PARENT_CORR_ID with its
					// CORR_GROUP_ID, then to each CORR_ID in INPUT_DOC_CORRESPONDENCE_LINK.
					// Example: a parent and two link rows become process ids 1, 2 and 3.
					if (eDocType == CEnumerator.Document.DocumentType.Correspondence)
					{
						oDsLinkCorr = GetSchemaLinkCorrespondence();
						if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
						{
							int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"].ToString(), out iParentCorrId);
							if (iParentCorrId > 0)
							{
								oDr = null;
								oDr = oDsLinkCorr.Tables["INPUT_MAIN"].NewRow();
								oDr["PROCESS_ID"] = iProcessId;
								oDr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"];
								oDr["REPLY_CORR_ID"] = iCorrId;
								oDr["CORR_GROUP_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_GROUP_ID"];
								oDsLinkCorr.Tables["INPUT_MAIN"].Rows.Add(oDr);
								iProcessId++;
							}
						}
						if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_LINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
						{
							for (int iRow = 0; iRow < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count; iRow++)
							{
								oDr = null;
								oDr = oDsLinkCorr.Tables["INPUT_MAIN"].NewRow();
								oDr["PROCESS_ID"] = iProcessId;
								oDr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows[iRow]["CORR_ID"];
								oDr["REPLY_CORR_ID"] = iCorrId;
								oDsLinkCorr.Tables["INPUT_MAIN"].Rows.Add(oDr);
								iProcessId++;
							}
						}
						if (oDsLinkCorr != null && oDsLinkCorr.Tables.Count > 0 && oDsLinkCorr.Tables["INPUT_MAIN"].Rows.Count > 0)
						{
							// Each link row is cut out by its PROCESS_ID and passed to
							// LinkCorrespondence on its own; any result other than Success stops
							// the method with Failure.
							iProcessId = 1;
							for (int iRow = 0; iRow < oDsLinkCorr.Tables["INPUT_MAIN"].Rows.Count; iRow++)
							{
								oDsProcess = new DataSet();
								int.TryParse(oDsLinkCorr.Tables["INPUT_MAIN"].Rows[iRow]["PROCESS_ID"].ToString(), out iProcessId);
								oDsProcess = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsLinkCorr, true);
								eReturn = LinkCorrespondence(oDsProcess);
								if (eReturn != CEnumerator.ReturnCode.Success)
								{
									eReturn = CEnumerator.ReturnCode.Failure;
									return eReturn;
								}
							}
						}
					}
					// The commit happens here, before the file is stored, registered, logged or
					// mailed, so a failure in those later steps cannot undo the document rows.
					// eTransaction is reset first so the finally block does not commit again, and
					// if the commit fails, the finally block does not try a rollback either.
					if (eTransaction == CEnumerator.ReturnCode.Success)
					{
						eTransaction = CEnumerator.ReturnCode.None;
						if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
						{
							oTools.TransactionErrorLogger("Method Name : AddDocument" + "\t" + " Transaction Commit Failed", null);
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					// IDOC_ID, FILE_ID and CORR_ID are added when absent and then filled so the
					// caller receives them. CORR_ID is -1 for documents that are not
					// correspondence.
					if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
					{
						oDsInput.Tables["INPUT_MAIN"].Columns.Add("IDOC_ID", typeof(int));
					}
					if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID"))
					{
						oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_ID", typeof(int));
					}
					if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CORR_ID"))
					{
						oDsInput.Tables["INPUT_MAIN"].Columns.Add("CORR_ID", typeof(int));
					}
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] = iDocID;
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iFileId;
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_ID"] = iCorrId;
					sFileName = string.Empty;
					// The file from FILE_URL is stored only now, after the commit. A failure sets
					// Warning, and the document stays added.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
					{
						sFileUrl = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"]);
						sFileName = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"]);
						sFileExtension = Path.GetExtension(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString());
						sSourceFileLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_FILE_LOCATION"].ToString();
						if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LOCATION"))
						{
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LATITUDE"))
							{
								decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out dLatitude);
							}
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LONGITUDE"))
							{
								decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out dLongitude);
							}
							if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_ALTITUDE"))
							{
								float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out fAltitude);
							}
							if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] != null)
							{
								sGpsLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();
							}
							else
							{
								sGpsLocation = null;
							}
						}
						else
						{
							sGpsLocation = null;
						}
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
						if (ManageFile(iFileId, sFileName, sFileUrl, sSourceFileLocation, iIsEncrypted, sFileExtension, 0, "", "", dLatitude, dLongitude, fAltitude, sGpsLocation, -1, -1) == CEnumerator.ReturnCode.Failure)
						{
							eReturn = CEnumerator.ReturnCode.Warning;
						}
					}
					// REGISTER_FILE '1' registers the file against the document, using the
					// caller's order and SOURCE_FILE_LOCATION.
					if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGISTER_FILE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGISTER_FILE"].ToString().Equals("1"))
					{
						oDsRegister = new DataSet();
						oDsRegister = GetSchemaRegisterFiles();
						oDrRegister = oDsRegister.Tables["INPUT_MAIN"].NewRow();
						oDrRegister["PROCESS_ID"] = 1;
						oDrRegister["IDOC_ID"] = iDocID;
						oDrRegister["FILE_ID"] = iFileId;
						if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
						{
							oDrRegister["ORDER_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"];
						}
						oDrRegister["SOURCE_FILE_LOCATION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_FILE_LOCATION"];
						oDsRegister.Tables["INPUT_MAIN"].Rows.Add(oDrRegister);
						// RegisterFiles (CDocument.ManageDocumentCommenting) answers Exception on each refusal, never Failure, as its own check's answer is compared there
						if (RegisterFiles(oDsRegister) == CEnumerator.ReturnCode.Exception)
						{
							eReturn = CEnumerator.ReturnCode.Failure;
							return eReturn;
						}
					}
					// Logs the add with the DOC_NO text; a logging failure only gives Warning.
					if (LogOperation(CEnumerator.Document.Operations.Add, iDocID, -1, 0, 0, "Document " + "'" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString() + "'" + " has been added.") == CEnumerator.ReturnCode.Failure)
					{
						eReturn = CEnumerator.ReturnCode.Warning;
					}
					if (bSendDefaultMail)
					{
						// A failure to read the notification resources reports message 234 and
						// returns Warning at once, skipping the mail, the address book update and
						// the checklist.
						if (GetNotificationResources(iDocID, 0, ref oDsResult, -1) == CEnumerator.ReturnCode.Failure)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 234, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
							eReturn = CEnumerator.ReturnCode.Warning;
							return eReturn;
						}
						if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
						{
							// Only users marked NOTIFY_ON_ADD 1 for OPERATION_TYPE 1 are mailed;
							// if there are none, no mail is built.
							oDrNotifyUsers = oDsResult.Tables[0].Select("NOTIFY_ON_ADD = 1  AND OPERATION_TYPE=1");
							if (oDrNotifyUsers != null && oDrNotifyUsers.Length != 0)
							{
								dicMailContent = new Dictionary<string, string>();
								sMailSubject = "Document '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString() + "' has been added.";
								dicMailContent.Add("DOCUMENT NUMBER", oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
								dicMailContent.Add("SHEET NUMBER", oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString());
								dicMailContent.Add("DOCUMENT DESCRIPTION", oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString());
								if (eDocType != CEnumerator.Document.DocumentType.Correspondence)
								{
									// Mails for documents that are not correspondence carry a
									// revision number: the text looked up from the user revision
									// series when there is one, otherwise USER_REV_NO_VALUE as
									// given.
									dicMailContent.Add("REVISION NUMBER", sUserRevNoValue.ToString().Trim().Length > 0 ? sUserRevNoValue : oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString());
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_ORIGIN") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString().Length > 0)
								{
									// The origin name is read from ORIGIN by origin type and code;
									// its return code is not checked.
									oDsParams = new DataSet();
									CSQLManager.MakeParm(ref oDsParams, "ORIGIN", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									CSQLManager.MakeParm(ref oDsParams, "ORIGIN_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
									oDBManager.GetFieldValue<string>("ORIGIN", "ORIGIN_NAME", ref sOriginName, oDsParams);
									dicMailContent.Add("ORIGIN NAME", sOriginName);
								}
								else
								{
									dicMailContent.Add("ORIGIN NAME", "");
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("EXT_AGENCY_TRN_NO") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Length > 0)
								{
									dicMailContent.Add("EXTERNAL AGENCY TRANSMITTAL NUMBER", oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString());
								}
								if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("EXT_AGENCY_TRN_RCPT_DATE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Length > 0)
								{
									dicMailContent.Add("EXTERNAL AGENCY TRANSMITTAL RECEIPT DATE", oTools.FormatDate(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString(), CEnumerator.Utilities.CustomDateFormat.DisplayDate));
								}
								// For a positive order id, the project number and description come
								// from order query 1. Without an order both entries are empty, and
								// an order that returns no row adds neither entry.
								if (iOrderId > 0)
								{
									liParams = new List<string>();
									liQueries = new List<Wrench_DataContract.Utilities.SQL>();
									liParams.Add(iOrderId.ToString());
									oDsOrder = new DataSet();
									liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Order, 1), Parameter = liParams });
									oDsOrder = oDBManager.GetData(liQueries, false);
									if (oDsOrder != null && oDsOrder.Tables.Count > 0 && oDsOrder.Tables[0].Rows.Count > 0)
									{
										dicMailContent.Add("PROJECT ID", oDsOrder.Tables[0].Rows[0]["ORDER_NO"].ToString());
										dicMailContent.Add("PROJECT DESCRIPTION", oDsOrder.Tables[0].Rows[0]["ORDER_DESCRIPTION"].ToString());
									}
								}
								else
								{
									dicMailContent.Add("PROJECT ID", "");
									dicMailContent.Add("PROJECT DESCRIPTION", "");
								}
								oUtility = new CUtility(ref moBaton);
								// Internal and external links to the new document are added only
								// when they are generated and non-empty.
								if (oUtility.GenerateWebLink(new int[] { iDocID }, CEnumerator.Objects.Document, ref dtWebLink, null) == CEnumerator.ReturnCode.Success)
								{
									if (dtWebLink != null && dtWebLink.Rows.Count > 0)
									{
										sInternalLink = dtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
										sExternalLink = dtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
									}
									if (sInternalLink.Length > 0)
									{
										dicMailContent.Add("INTERNAL LINK", sInternalLink);
									}
									if (sExternalLink.Length > 0)
									{
										dicMailContent.Add("EXTERNAL LINK", sExternalLink);
									}
								}
								string sSenderMailId = string.Empty;
								oDsParams = new DataSet();
								CSQLManager.MakeParm(ref oDsParams, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
								// The sender's external mail id appears in the signature beneath
								// the user's name; its lookup result is not checked.
								oDBManager.GetFieldValue<string>("USER_MSTR", "EXT_MAIL_ID", ref sSenderMailId, oDsParams);
								// The collected entries become a vertical HTML table with ':'
								// separators, followed by the signature.
								sMailBody = oTools.CreateHTMLTableVertical(dicMailContent, ":");
								sMailBody = sMailBody + "<br/><br/><br/><div>Regards,<br/>" + moBaton.sUserName + "<br/>(" + sSenderMailId + ")</div>";
								oDsMail = new DataSet();
								// The mail is sent only when its input schema is available. It has
								// one INPUT_MAIN row with PROCESS_ID 1 for the new document
								// (OBJECT_TYPE 0, operation 27) and one internal recipient row per
								// notified login name.
								if (oMail.GetInputSchema(CEnumerator.Mail.Operations.Send, ref oDsMail) == CEnumerator.ReturnCode.Success)
								{
									oDr = null;
									oDr = oDsMail.Tables["INPUT_MAIN"].NewRow();
									oDr["PROCESS_ID"] = 1;
									oDr["SUBJECT"] = sMailSubject;
									oDr["MESSAGE"] = sMailBody;
									oDr["OBJECT_ID"] = iDocID;
									oDr["OBJECT_TYPE"] = 0;
									oDr["PRIORITY"] = 0;
									oDr["OPERATION_ID"] = 27;
									oDsMail.Tables["INPUT_MAIN"].Rows.Add(oDr);
									for (int iRow = 0; iRow < oDrNotifyUsers.Length; iRow++)
									{
										oDr = oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
										oDr["PROCESS_ID"] = 1;
										oDr["LOGIN_NAME"] = oDrNotifyUsers[iRow]["LOGIN_NAME"].ToString();
										oDr["MAIL_MODE"] = 0;
										oDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
									}
									// A failed send gives Warning. MAIL_IDS is then copied back to
									// the caller from the mail's INPUT_MAIN row, provided that
									// table has a MAIL_ID column.
									if (oMail.MailOperations(CEnumerator.Mail.Operations.Send, ref oDsMail, true) == CEnumerator.ReturnCode.Failure)
									{
										eReturn = CEnumerator.ReturnCode.Warning;
									}
									if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
									{
										oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
									}
									if (oDsMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
									{
										oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = oDsMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
									}
								}
							}
						}
					}
					// Query 257, made distinct, receives the correspondence id (-1 for other
					// documents) and the login name. Each EMAIL_ADDRESS it returns is offered to
					// the user's address book.
					liQueries = new List<Wrench_DataContract.Utilities.SQL>();
					liParams = new List<string>();
					liParams.Add(iCorrId.ToString());
					liParams.Add(moBaton.msLoginName.ToString());
					liQueries.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Document, 257), 0, ""), Parameter = liParams });
					oDsProps = oDBManager.GetData(liQueries, false);
					if (oDsProps != null && oDsProps.Tables.Count > 0 && oDsProps.Tables[0].Rows.Count > 0)
					{
						oDsAddressBook = new DataSet();
						oUtility = new CUtility(ref moBaton);
						oDsAddressBook = oUtility.GetSchemaManageAddressBook();
						// The address book entry is owned by the current login name, with
						// OBJECT_TYPE 20 and OBJECT_SUB_TYPE 19.
						oDrAddress = oDsAddressBook.Tables["INPUT_MAIN"].NewRow();
						oDrAddress["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
						oDrAddress["OBJECT_TYPE"] = "20";
						oDrAddress["OBJECT_ID"] = moBaton.msLoginName;
						oDrAddress["OBJECT_SUB_TYPE"] = "19";
						oDsAddressBook.Tables["INPUT_MAIN"].Rows.Add(oDrAddress);
						for (int iRow = 0; iRow < oDsProps.Tables[0].Rows.Count; iRow++)
						{
							sEmailName = "";
							sCompany = "";
							// Only addresses that GetEmailName resolves are added, together with
							// the name and company it returns when these are non-empty.
							if (oUtility.GetEmailName(oDsProps.Tables[0].Rows[iRow]["EMAIL_ADDRESS"].ToString(), ref sEmailName, ref sCompany) == CEnumerator.ReturnCode.Success)
							{
								oDrAddress = oDsAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
								oDrAddress["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
								if (oDsProps.Tables[0].Rows[iRow]["EMAIL_ADDRESS"] != DBNull.Value)
								{
									oDrAddress["EMAIL_ADDRESS"] = oDsProps.Tables[0].Rows[iRow]["EMAIL_ADDRESS"].ToString();
								}
								if (sEmailName.Length > 0)
								{
									oDrAddress["EMAIL_NAME"] = sEmailName;
								}
								if (sCompany.Length > 0)
								{
									oDrAddress["COMPANY"] = sCompany;
								}
								oDsAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(oDrAddress);
							}
						}
						// ManageAddressBook runs only when at least one address was added; its
						// failure gives Warning.
						if (oDsAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0 && oUtility.ManageAddressBook(ref oDsAddressBook) == CEnumerator.ReturnCode.Failure)
						{
							eReturn = CEnumerator.ReturnCode.Warning;
						}
					}
					// Collects the not-null column names of INPUT_MAIN and the custom property
					// column names for the checklist. A DataTable can belong to only one DataSet,
					// so copies are added instead of the caller's tables.
					oChecklist = new CChecklist(ref moBaton);
					Dictionary<string, List<string>> liColumns = new Dictionary<string, List<string>>();
					oDsColumns = new DataSet();
					dtColumns = oDsInput.Tables["INPUT_MAIN"].Copy();
					oDsColumns.Tables.Add(dtColumns);
					oChecklist.GetAllNotNullColumnNames(oDsColumns, ref liColumns);
					oDsColumns = new DataSet();
					if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
					{
						DataTable dtCustomProperties = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Copy();
						oDsColumns.Tables.Add(dtCustomProperties);
						oChecklist.GetAllCustomPropertyColumnNames(oDsColumns, CEnumerator.Objects.Document, ref liColumns, false);
					}
					oUtility = new CUtility(ref moBaton);
					// The checklist runs on the baton returned by CopyBaton rather than on
					// moBaton.
					oBatonCopy = oUtility.CopyBaton(moBaton);
					oChecklistThread = new CChecklist(ref oBatonCopy);
					// Started without waiting, so the method returns while ProcessCheckList may
					// still be running, and its outcome does not affect eReturn.
					Task.Factory.StartNew(() =>
					{
						oChecklistThread.ProcessCheckList(iDocID, 0, true, liColumns);
					});
				}
				catch (Exception ex)
				{
					// Any exception, including the input guard's NucleusException, becomes Failure
					// with message 1 of the Document module carrying the exception text.
					eReturn = CEnumerator.ReturnCode.Failure;
					liErrors = new List<string>();
					liErrors.Add(ex.Message);
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, liErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
				}
			}
			finally
			{
				// eDocType is parsed again because an exception may have skipped the earlier
				// parse. UNIQUE_MAIL_ID is read only for correspondence with a correspondence row.
				if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
				{
					Enum.TryParse<CEnumerator.Document.DocumentType>(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString(), out eDocType);
					if (eDocType == CEnumerator.Document.DocumentType.Correspondence && oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
					{
						int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["UNIQUE_MAIL_ID"].ToString(), out iUniqueMailId);
					}
				}
				// On Success, the fetch-mail log is updated first and then a transaction still
				// open is committed; in the normal flow it was already committed above and
				// eTransaction is None. On any other result, Warning included, a transaction still
				// open is rolled back before the log is updated with that result.
				if (eReturn == CEnumerator.ReturnCode.Success)
				{
					UpdateFetchMailLog(iUniqueMailId, eReturn);
					if (eTransaction == CEnumerator.ReturnCode.Success)
					{
						eTransaction = CEnumerator.ReturnCode.None;
						if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
						{
							oTools.TransactionErrorLogger("Method Name : Add Document" + "\t" + " Transaction Commit Failed", null);
							eReturn = CEnumerator.ReturnCode.Failure;
						}
					}
				}
				else
				{
					if (eTransaction == CEnumerator.ReturnCode.Success)
					{
						eTransaction = CEnumerator.ReturnCode.None;
						if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
						{
							oTools.TransactionErrorLogger("Method Name : Add Document" + "\t" + " Transaction Rollback Failed", null);
							eReturn = CEnumerator.ReturnCode.Failure;
						}
					}
					UpdateFetchMailLog(iUniqueMailId, eReturn);
				}
				// Closes the diagnosis begun on entry, on every exit path.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
			}
			// For early returns inside the try block, the value was taken when the return ran.
			// Changes the finally block makes to eReturn reach the caller only when control falls
			// through to here.
			return eReturn;
		}
	}
}
