/*
 * Builds HTML anchor links, internal and external, for a batch of object ids that share one object
 * type, and returns them as rows of a DataTable. The method runs one type-specific query, fetches
 * the native and external URL prefixes, and picks an output table layout. It then walks the ids,
 * encrypting an identifier string for each and writing anchors into type-specific columns. A
 * document whose row marks it as a correspondence is handed to another GenerateWebLink overload,
 * and that overload's rows are merged in. Exceptions become messages on moBaton, and a diagnostics
 * before/after pair brackets every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SCWebLink = Wrench_DataContract.Utilities.GenerateWebLink;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Enums = Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_SQLBank;
using Newtonsoft.Json;
using System.Web;

namespace PelvaNix
{
	public partial class CUtility
	{
		#region Methods

		#region Weblinks

		/// <summary>
		/// Fills oDtOutput with one row per id in oGenerateWebLink.OBJECT_ID. The exception is a
		/// correspondence-backed document, which contributes the merged rows of the overload call
		/// instead. The return code is GeneralError for null input, an unparsable type or blank
		/// prefixes. Otherwise it is whatever GetAtomURL returned, so reaching the end normally
		/// yields Successful.
		/// </summary>
		private Enums.ReturnCode GenerateWebLink(SCWebLink oGenerateWebLink, ref DataTable oDtOutput)
		{
			// Starts as GeneralError so every early return before GetAtomURL reports failure.
			// After GetAtomURL runs, this holds its result, and that result is what the final
			// return hands back.
			Enums.ReturnCode iRetVal = Enums.ReturnCode.GeneralError;
			CDBManager oWrenchDBManager = null;
			CCryptography oCryptographyManager = null;
			CTools oToolsManager = null;
			string sEncryptedTransIDs = string.Empty;
			string sNativeUrlPrefix = string.Empty;
			string sExternalUrlPrefix = string.Empty;
			string sEncryptedDocIDs = string.Empty;
			string sTransmittalNumber = string.Empty;
			string sCryptographyOutput = string.Empty;
			string sDocNumber = string.Empty;
			string sEntityName = string.Empty;
			// The -1 values mark "no matching row found". Unless a row supplies another value,
			// they end up inside the encrypted identifier strings as -1.
			int iRevisionNo = -1;
			int iLibID = -1;
			int iIDocID = -1;
			int iTransID = -1;
			int iCorrSource = -1;
			int iVersionNo = -1;
			int iID = -1;
			// Receives the results of the single type-specific query. Tables[0] is searched per id
			// inside the loop instead of querying once per item.
			DataSet oWRDataSet = new DataSet();
			DataTable oWeblinkDataTable = new DataTable();
			DataRow[] oDRRow = null;
			DataRow dr = null;
			List<string> raiseErrorList = null;
			List<string> sSQLList = new List<string>();
			List<string> sParmList = new List<string>();
			// Diagnostics is bracketed by the Before call at the top of try and the After call in
			// finally. Because early returns inside try still run finally, the After call happens
			// on every path.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			DateTime dtSubmissionDueDate = DateTime.MinValue;
            int iGenerateWebLink = -1;

            try
			{
				oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.Before);

				// Returns before oDtOutput is replaced, so in this case the caller's table is left
				// untouched.
				if (oGenerateWebLink == null)
				{
					//invalid input
					return iRetVal;
				}

				oCryptographyManager = new CCryptography(ref moBaton);
				CDocument oDocumentManager = new CDocument(ref moBaton);
				CUtility oUtilityManager = new CUtility(ref moBaton);
				oToolsManager = new CTools(ref moBaton);
				oWrenchDBManager = new CDBManager(ref moBaton);
				// Assigned early, so a caller that gets a failure from the prefix checks below
				// still receives an empty table, not its original one.
				oDtOutput = new DataTable();

				iID = Convert.ToInt32(oGenerateWebLink.OBJECT_TYPE);
				iGenerateWebLink = oGenerateWebLink.WEB_LINK_OPERATION_ID;
				// The string passed here is always numeric, and Enum.TryParse accepts any numeric
				// string even if no member has that value. An undefined type number therefore
				// passes and simply matches none of the switch cases below.
				if (!Enum.TryParse(iID.ToString(), out Enums.Objects objectType))
				{
					return iRetVal;
				}

				// Chooses the single query whose result set supplies names and numbers per id.
				// CONTRACTOR_REGISTRATION and RISKACTIONSESSION add no query here, so their SQL
				// list stays empty.
				switch (objectType)
				{
					case Enums.Objects.DOCUMENT:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENDOCUMENTSTOFETCHCONTENTFROMREPO, sParmList));
						break;
					case Enums.Objects.TASK:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENTASKS, sParmList));
						break;
					case Enums.Objects.SUBMITTAL:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENSUBMITTAL, sParmList));
						break;
					case Enums.Objects.TRANSMITTAL:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENTRANSMITTALS, sParmList));
						break;
					case Enums.Objects.MEETING:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENMEETING, sParmList));
						break;
					case Enums.Objects.CORRESPONDENCE:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENCORRESPONDENCE, sParmList));
						break;
					case Enums.Objects.TIMESHEET:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENTIMESHEET, sParmList));
						break;
					case Enums.Objects.RISKACTION:
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.WEBLINK, (int)WebLinkAPI.GENERATELINKTOALLOWEXTERNALUSERSTOOPENRISKACTION, sParmList));
						break;
					case Enums.Objects.PREQUALIFICATION_FORM:
						// The prequalification query comes from the PREQUALIFICATION module rather
						// than WEBLINK. It is the only one built with an entry in the parameter
						// list.
						sParmList.Add("");
						sSQLList.Add(CSQLManager.GetSQL(Enums.Modules.PREQUALIFICATION, (int)PrequalificationAPI.RETRIEVEPREQUALIFICATIONDETAILS, sParmList));
						break;
                }
				// All queued statements run in one call. Each case below reads only Tables[0],
				// filtered by its own id column.
				oWRDataSet = oWrenchDBManager.GetData(sSQLList);

				// determine the URL prefix so that we can append the item id to the URL prefix later
				iRetVal = GetAtomURL(oToolsManager.GetNativeServerID(), ref sNativeUrlPrefix, ref sExternalUrlPrefix);

				//Get core url
				if (iRetVal != Enums.ReturnCode.Successful)
				{
					return iRetVal;
				}

				// The vendor-registration view operation is exempt because its branch below stores
				// a relative path and uses neither prefix. Every other operation needs both
				// prefixes non-blank, or it returns GeneralError with an empty output table.
				if (iGenerateWebLink != (int)CEnumerator.WebLinkOperation.VendorRegistrationViewPrequlificationDetails)
				{
					// both the internal and the external url prefix are required
					if (string.IsNullOrWhiteSpace(sNativeUrlPrefix) || string.IsNullOrWhiteSpace(sExternalUrlPrefix))
					{
						return Enums.ReturnCode.GeneralError;
					}
				}

                // Contractor registration and prequalification get a column layout of their own,
                // and all other types share the NotSet layout. Each column written below must
                // exist in the layout chosen here, because the DataRow string indexer throws for
                // an unknown column name.
                if (objectType == Enums.Objects.CONTRACTOR_REGISTRATION || 
                    objectType == Enums.Objects.PREQUALIFICATION_FORM)
				{
					oDtOutput = CreateWebLinksTable(objectType);
				}
				else
				{
					oDtOutput = CreateWebLinksTable(Enums.Objects.NotSet);
				}

				// Each id yields one row, except correspondence-backed documents. Those add the
				// merged rows of the overload call and discard the row created for them.
				foreach (int iObjectID in oGenerateWebLink.OBJECT_ID)
				{
					// Resets all per-item state. Without this, a value from one item would leak
					// into the next. For example, if item 1 has a transmittal and item 2 does not,
					// item 2 would inherit item 1's encrypted transmittal id and its transmittal
					// link.
					sEncryptedDocIDs = string.Empty;
					sEncryptedTransIDs = string.Empty;
					sEntityName = string.Empty;
					sDocNumber = string.Empty;
					sCryptographyOutput = string.Empty;
					sTransmittalNumber = string.Empty;
					iRevisionNo = -1;
					iLibID = -1;
					iIDocID = -1;
					iVersionNo = -1;
					iTransID = -1;
					iCorrSource = -1;
					sParmList = new List<string>();

					// The row is created now but only added at the end of the loop body. The
					// document branch's continue statements skip that add, so its row is dropped.
					dr = oDtOutput.NewRow();
					iID = iObjectID;
					dr["OBJECT_ID"] = iID.ToString();

					switch (objectType)
					{
						case Enums.Objects.CONTRACTOR_REGISTRATION:
						{
						// For the view operation the JSON {"VendorRegistrationIndexId":"42"} is
						// encrypted, URL-encoded and appended to a relative path. No prefix or
						// anchor tag is added, which is why the prefix check above exempts this
						// operation.
						if (iGenerateWebLink == (int)CEnumerator.WebLinkOperation.VendorRegistrationViewPrequlificationDetails)
						{
							// create url
							sCryptographyOutput = string.Empty;
							sCryptographyOutput = (JsonConvert.SerializeObject(new Dictionary<string, string> { { "VendorRegistrationIndexId", iID.ToString() } }));
							oCryptographyManager = new CCryptography(ref moBaton);
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput);
                            sCryptographyOutput = "VendorManagement/VendorRegistration/DisplayVendorRegistrationUI?UIFilters=" + HttpUtility.UrlEncode(sCryptographyOutput);
							dr["VENDOR_REG_TEMP_URL"] = sCryptographyOutput;
						}
						else
						{
							// create url
							sCryptographyOutput = (JsonConvert.SerializeObject(new Dictionary<string, string> { { "VendorRegistrationId", iID.ToString() } }));
							oCryptographyManager = new CCryptography(ref moBaton);
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());
							dr["OBJECT_ID"] = iID.ToString();
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["HYPER_LINK_VIEW_REQUEST"] = "<a href='" + sExternalUrlPrefix
									+ "VendorManagement/VendorManagementMain/DispalyVendorManagementUI?UIFilters=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>"
									+ "Click here to view the submitted Registration form" + " </a>";
							}
						}
						}
						break;
						// The encrypted JSON carries both the detail id and its submission due
						// date, formatted as year/month/day followed by the time with
						// milliseconds. Only the first row matching PREQUALIFICATION_DTL_ID is
						// used.
						case Enums.Objects.PREQUALIFICATION_FORM:
						{
							// When no row matches, dtSubmissionDueDate stays DateTime.MinValue,
							// because it is reset per item.
							dtSubmissionDueDate = DateTime.MinValue;
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"PREQUALIFICATION_DTL_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
									dtSubmissionDueDate = Convert.ToDateTime(oDRRow[0]["SUBMISSION_DUE_DATE"]);
							}

							// create url
							sCryptographyOutput = (JsonConvert.SerializeObject(new Dictionary<string, string> { { "PrequalificationDtlId", iID.ToString() }, { "SubmissionDueDate", dtSubmissionDueDate.ToString("yyyy/MM/dd HH:mm:ss.fff") } }));
							oCryptographyManager = new CCryptography(ref moBaton);
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());
							dr["OBJECT_ID"] = iID.ToString();
							// Only an external link is produced for prequalification. With a blank
							// external prefix the row carries just OBJECT_ID.
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_PRE_QUALIFICATION_LINK"] = "<a href='" + sExternalUrlPrefix
									+ "VendorManagement/PrequalificationSubmission/DisplayVendorPrequalificationUI?UIFilters=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>"
									+ "Click here to provide Prequalification details" + " </a>";
							}
						}
						break;
						case Enums.Objects.DOCUMENT:
						{
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"IDOC_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									// Int32.TryParse sets its output to 0 on failure, so a null or
									// non-numeric CORR_SOURCE gives 0, not -1. In that case the
									// item is treated as an ordinary document.
									Int32.TryParse(oDRRow[0]["CORR_SOURCE"].ToString(), out iCorrSource);
									if (iCorrSource == 1)
									{
										// this document belongs to a correspondence, so link to the correspondence instead
										oWeblinkDataTable = new DataTable();
										// Delegates to the overload taking an id array and a type,
										// passing the row's CORR_ID as a correspondence. If that
										// call does not succeed, the item is skipped entirely and
										// produces no row.
										if (GenerateWebLink(new int[] { Convert.ToInt32(oDRRow[0]["CORR_ID"]) }, Enums.Objects.CORRESPONDENCE, ref oWeblinkDataTable) != Enums.ReturnCode.Successful)
										{
											continue;
										}
										// Merging adds the overload's rows to the output. The
										// continue that follows keeps the unused row dr out of the
										// table.
										oDtOutput.Merge(oWeblinkDataTable);
										continue;
									}
									sDocNumber = oDRRow[0]["DOC_NO"].ToString();
									// As with CORR_SOURCE, a null revision, version or transmittal
									// id parses to 0. The value stays -1 only when no IDOC_ID row
									// matched. A zero TRANS_ID therefore skips the transmittal
									// lookup below.
									Int32.TryParse(oDRRow[0]["INT_REV_NO"].ToString(), out iRevisionNo);
									Int32.TryParse(oDRRow[0]["VERSION_NO"].ToString(), out iVersionNo);
									Int32.TryParse(oDRRow[0]["TRANS_ID"].ToString(), out iTransID);
								}
							}

							dr["OBJECT_ID"] = iID.ToString();

							// The plain string uses _ATOM_ as a separator. For id 42, revision 3
							// and version 1 it reads
							// DocumentID=42_ATOM_RevisionNo=3_ATOM_GenoKey=-1_ATOM_ViewID=-1_ATOM_VersionNo=1
							// before encryption.
							sCryptographyOutput = "DocumentID=" + iID.ToString()
								+ "_ATOM_RevisionNo="
								+ iRevisionNo.ToString()
								+ "_ATOM_GenoKey=-1"
								+ "_ATOM_ViewID=-1"
								+ "_ATOM_VersionNo=" + iVersionNo.ToString();
							// Uses the CCryptography instance created before the loop. Only the
							// contractor-registration and prequalification branches replace it,
							// and the type is fixed for the whole batch.
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// check for the presence of a transmittal and create a url for it
							if (iTransID > 0)
							{
								// create a url for the transmittal
								DataSet oDsTransParm1 = new DataSet(); CSQLManager.MakeParm(ref oDsTransParm1, "TRANS_ID", Enums.DBManager.DataTypes.INT, iTransID.ToString(), Enums.DBManager.DBOperators.EQUAL);
								// Reads TRANS_REF_NO from TRANSMITTAL_MST for this TRANS_ID into
								// sTransmittalNumber, which becomes the visible text of the
								// transmittal anchors.
								oWrenchDBManager.GetFieldValue("TRANSMITTAL_MST", "TRANS_REF_NO", ref sTransmittalNumber, oDsTransParm1);
								// The transmittal link carries only the encrypted bare id. This
								// non-empty value is what the length checks below use to decide
								// whether to emit transmittal anchors.
								sEncryptedTransIDs = oCryptographyManager.EncryptString(iTransID.ToString());
							}

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
								// The encrypted value is URL-encoded so its characters cannot
								// break the query string. The anchor text is HTML-encoded so a
								// document number cannot inject markup. A missing row leaves the
								// text empty.
								dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sDocNumber) + " </a>";

								if (sEncryptedTransIDs.Length > 0)
								{
									dr["INTERNAL_TRANS_URL"] = "<a href='" + sNativeUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sEncryptedTransIDs) + "' target='_blank'>" + HttpUtility.HtmlEncode(sTransmittalNumber) + " </a>";
								}

							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sDocNumber) + " </a>";

								if (sEncryptedTransIDs.Length > 0)
								{
									dr["EXTERNAL_TRANS_URL"] = "<a href='" + sExternalUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sEncryptedTransIDs) + "' target='_blank'>" + HttpUtility.HtmlEncode(sTransmittalNumber) + " </a>";
								}

								// Despite the variable name, this holds the plain id. For id 42
								// the marker becomes <doc42></doc42>, placed in a hidden div that
								// is written only when an external prefix exists.
								sEncryptedDocIDs = iID.ToString();
								sEncryptedDocIDs = "<doc" + sEncryptedDocIDs + "></doc" + sEncryptedDocIDs + ">";

								// append block of html that will allow user to come back to application from outside the corporate network
								if (sEncryptedDocIDs.Length > 0)
								{
									dr["WF_SEND_OPERATIONS_URL"] = "<div class='visibleOnlyForExtMail' style='display:none;'>" + sEncryptedDocIDs + "</div>";
								}
							}
						}
						break;
						case Enums.Objects.TASK:
						{
							// Task details come from the TASK_ID row: the name used as anchor
							// text, the revision number and any transmittal id.
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"TASK_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									sEntityName = oDRRow[0]["TASK_NAME"].ToString();
									Int32.TryParse(oDRRow[0]["TASK_REVNO"].ToString(), out iRevisionNo);
									Int32.TryParse(oDRRow[0]["TRANS_ID"].ToString(), out iTransID);
								}
							}

							dr["OBJECT_ID"] = iID.ToString();

							// For task 7 at revision 2 the plain string is
							// TaskID=7_ATOM_RevisionNumber=2 before encryption. An unmatched task
							// gives TaskID=7_ATOM_RevisionNumber=-1.
							sCryptographyOutput = "TaskID=" + iID.ToString()
								+ "_ATOM_RevisionNumber=" + iRevisionNo.ToString();
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// check for the presence of a transmittal and create a url for it
							if (iTransID > 0)
							{
								// create a url for the transmittal
								DataSet oDsTransParm2 = new DataSet(); CSQLManager.MakeParm(ref oDsTransParm2, "TRANS_ID", Enums.DBManager.DataTypes.INT, iTransID.ToString(), Enums.DBManager.DBOperators.EQUAL);
								oWrenchDBManager.GetFieldValue("TRANSMITTAL_MST", "TRANS_REF_NO", ref sTransmittalNumber, oDsTransParm2);
								sEncryptedTransIDs = oCryptographyManager.EncryptString(iTransID.ToString());
							}

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
								dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "TaskDetails/DisplayTaskDetails?TaskID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";

								if (sEncryptedTransIDs.Length > 0)
								{
									dr["INTERNAL_TRANS_URL"] = "<a href='" + sNativeUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sEncryptedTransIDs) + "' target='_blank'>" + HttpUtility.HtmlEncode(sTransmittalNumber) + " </a>";
								}
							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "TaskDetails/DisplayTaskDetails?TaskID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";

								if (sEncryptedTransIDs.Length > 0)
								{
									dr["EXTERNAL_TRANS_URL"] = "<a href='" + sExternalUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sEncryptedTransIDs) + "' target='_blank'>" + HttpUtility.HtmlEncode(sTransmittalNumber) + " </a>";
								}
							}
						}
						break;
						case Enums.Objects.TRANSMITTAL:
						{
							// For transmittals, meetings, submittals and risk actions only the
							// bare id is encrypted. The matched row supplies just the reference
							// number or name shown as link text.
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"TRANS_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									sEntityName = oDRRow[0]["TRANS_REF_NO"].ToString();
								}
							}
							dr["OBJECT_ID"] = iID.ToString();

							// Here the object itself is a transmittal, so the main link targets
							// the transmittal page directly and there is no second transmittal
							// column.
							sCryptographyOutput = iID.ToString();
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
								dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
						}
						break;
						case Enums.Objects.MEETING:
						{
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"MEETING_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									// An unmatched meeting id still gets links, but the anchor
									// text is empty.
									sEntityName = oDRRow[0]["MEETING_REF_NO"].ToString();
								}
							}
							dr["OBJECT_ID"] = iID.ToString();

							sCryptographyOutput = iID.ToString();
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
								dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "Meeting/MeetingDetails?MeetingId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "Meeting/MeetingDetails?MeetingId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
						}
						break;
						case Enums.Objects.CORRESPONDENCE:
						{
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"CORR_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									// The correspondence link is keyed on the underlying document:
									// IDOC_ID, VERSION_NO and GENO_KEY from the CORR_ID row, not
									// on the correspondence id itself.
									sEntityName = oDRRow[0]["DOC_NO"].ToString();
									Int32.TryParse(oDRRow[0]["IDOC_ID"].ToString(), out iIDocID);
									Int32.TryParse(oDRRow[0]["VERSION_NO"].ToString(), out iVersionNo);
									Int32.TryParse(oDRRow[0]["GENO_KEY"].ToString(), out iLibID);
								}
							}
							dr["OBJECT_ID"] = iID.ToString();

							// Builds a query-string-shaped plain text. For IDOC_ID 55, version 2
							// and GENO_KEY 9 it reads
							// DocumentID=55&VersionNo=2&GenoKey=9&ViewID=-1&IsLatesetRevision=true&DocumentStatus=1
							// before encryption.
							sCryptographyOutput = "DocumentID=" + iIDocID + "&" + "VersionNo=" + iVersionNo + "&GenoKey=" + iLibID + "&ViewID=-1&IsLatesetRevision=true&DocumentStatus=1";
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
								// The encrypted, URL-encoded value is appended directly after the
								// question mark, with no parameter name in front of it.
								dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "Correspondence/ViewCorrespondence?" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
								dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "Correspondence/ViewCorrespondence?" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
						}
						break;
						case Enums.Objects.SUBMITTAL:
						{
							if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
							{
								oDRRow = oWRDataSet.Tables[0].Select(
								"SUBMITTAL_ID=" + iID.ToString());

								if (oDRRow != null && oDRRow.Length > 0)
								{
									sEntityName = oDRRow[0]["SUBMITTAL_REF_NO"].ToString();
								}
							}
							dr["OBJECT_ID"] = iID.ToString();
							// Submittals encrypt only the bare id and open through the
							// OpenSubmittalFromExternalLink action on both prefixes.
							sCryptographyOutput = iID.ToString();
							sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

							// create internal atom url
							if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
							{
							dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "Submittal/OpenSubmittalFromExternalLink?SubmittalID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
							if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
							{
							dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "Submittal/OpenSubmittalFromExternalLink?SubmittalID=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
							}
						}
						break;
                        case Enums.Objects.TIMESHEET:
                            {
                                // Timesheet links carry no id or encrypted value, so every
                                // timesheet row in a batch gets the same URLs.
                                dr["OBJECT_ID"] = iID.ToString();

                                if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
                                {
                                    // The matching TL_ID row only decides whether the link text is
                                    // set. Without a match the anchors are still written, but with
                                    // empty text.
                                    oDRRow = oWRDataSet.Tables[0].Select(
                                    "TL_ID =" + iID.ToString());

                                    if (oDRRow != null && oDRRow.Length > 0)
                                    {
                                        sEntityName = "Click here for details";
                                    }
                                }

                                // create internal atom url
                                if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
                                {
                                    // The link text is not HTML-encoded here, unlike the other
                                    // branches, because it is either the fixed string above or
                                    // empty.
                                    dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "Timesheet/TimesheetMain?iCallFromSmartFolder=1" + "' target='_blank'>" + sEntityName + " </a>";
                                }

                                if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
                                {
                                    dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "Timesheet/TimesheetMain?iCallFromSmartFolder=1" + "' target='_blank'>" + sEntityName + " </a>";
                                }

                                // create internal atom url -Approve/reject
                                if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
                                {
                                    // A second pair of columns holds the approve/reject links,
                                    // again without any id, under both prefixes when each is
                                    // non-blank.
                                    dr["TSHT_APP_REJ_ATOM_INTERNAL_URL"] = "<a href='" + sNativeUrlPrefix + "Timesheet/TimesheetMainFromExternalMail" + "' target='_blank'>" + "Click Here To Approve/Reject Timelog" + " </a>";
                                }

                                if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
                                {
                                    dr["TSHT_APP_REJ_ATOM_EXTERNAL_URL"] = "<a href='" + sExternalUrlPrefix + "Timesheet/TimesheetMainFromExternalMail" + "' target='_blank'>" + "Click Here To Approve/Reject Timelog" + " </a>";
                                }
                            }
                            break;
                        case Enums.Objects.RISKACTION:
                            {
                                // Risk actions look up RISK_ACTION_NAME by RISK_ACTION_ID for the
                                // anchor text and encrypt only the bare id.
                                if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
                                {
                                    oDRRow = oWRDataSet.Tables[0].Select(
                                    "RISK_ACTION_ID=" + iID.ToString());

                                    if (oDRRow != null && oDRRow.Length > 0)
                                    {
                                        sEntityName = oDRRow[0]["RISK_ACTION_NAME"].ToString();
                                    }
                                }
                                dr["OBJECT_ID"] = iID.ToString();

                                sCryptographyOutput = iID.ToString();
                                sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

                                // create internal atom url
                                if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
                                {
                                    dr["INTERNAL_ATOM_URL"] = "<a href='" + sNativeUrlPrefix + "RBS/RiskActionDetails?RiskActionId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
                                }
                                if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
                                {
                                    dr["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrlPrefix + "RBS/RiskActionDetails?RiskActionId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
                                }
                            }
                            break;
                        case Enums.Objects.RISKACTIONSESSION:
                            {
                                // Risk-action sessions read SESSION_NAME by SESSION_ID and write
                                // into SESSION_INTERNAL_WEB_LINK and SESSION_EXTERNAL_WEB_LINK
                                // rather than the shared ATOM columns.
                                if (oWRDataSet != null && oWRDataSet.Tables.Count > 0 && oWRDataSet.Tables[0].Rows.Count > 0)
                                {
                                    oDRRow = oWRDataSet.Tables[0].Select(
                                    "SESSION_ID=" + iID.ToString());

                                    if (oDRRow != null && oDRRow.Length > 0)
                                    {
                                        sEntityName = oDRRow[0]["SESSION_NAME"].ToString();
                                    }
                                }
                                dr["OBJECT_ID"] = iID.ToString();

                                sCryptographyOutput = iID.ToString();
                                sCryptographyOutput = oCryptographyManager.EncryptString(sCryptographyOutput.Trim());

                                // create internal atom url
                                if (!string.IsNullOrWhiteSpace(sNativeUrlPrefix))
                                {
                                    // The internal link targets session/RiskActionsessionDetails,
                                    // while the external link below uses the
                                    // session/sessionDetails path.
                                    dr["SESSION_INTERNAL_WEB_LINK"] = "<a href='" + sNativeUrlPrefix + "session/RiskActionsessionDetails?sessionId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
                                }
                                if (!string.IsNullOrWhiteSpace(sExternalUrlPrefix))
                                {
                                    dr["SESSION_EXTERNAL_WEB_LINK"] = "<a href='" + sExternalUrlPrefix + "session/sessionDetails?sessionId=" + HttpUtility.UrlEncode(sCryptographyOutput) + "' target='_blank'>" + HttpUtility.HtmlEncode(sEntityName) + " </a>";
                                }
                            }
                            break;
                    }

					// Reached for every type, including an undefined one. In that case the row
					// carries only OBJECT_ID.
					oDtOutput.Rows.Add(dr);
				}
				// Marks all rows Unchanged, so the caller receives a table with no pending Added
				// state. This also covers rows merged in from correspondence calls.
				oDtOutput.AcceptChanges();
			}
			catch (Exception oErrorException)
			{
				// The exception message is wrapped in the general exception message for internal
				// users and added to moBaton.Messages. Any rows added before the failure remain in
				// oDtOutput.
				raiseErrorList = new List<string>();
				raiseErrorList.Add(oErrorException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Enums.Modules.ROOT, (int)Enums.MessageCode.GENERALEXCEPTIONMESSAGE, raiseErrorList, (int)Enums.MessageType.INTERNALUSERMESSAGE), string.Empty, -1, -1);
			}
			finally
			{
				// Runs on every exit, including the early returns inside try. This pairs with the
				// Before diagnosis at the start.
				oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.After);
				oDiagnostics = default(CDiagnostics);
				oCryptographyManager = default(CCryptography);
				oToolsManager = default(CTools);
				oWRDataSet = default(DataSet);
				oWeblinkDataTable = default(DataTable);
				oDRRow = default(DataRow[]);
				raiseErrorList = default(List<string>);
				dr = default(DataRow);
				sParmList = default(List<string>);
			}

			// Reached after normal completion or after a caught exception. It returns the code
			// last stored in iRetVal.
			return iRetVal;
		}

		#endregion

		#endregion
	}
}
