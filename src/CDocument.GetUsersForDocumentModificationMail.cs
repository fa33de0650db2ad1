/*
 * Builds the subject, body and recipient lists for notification mails about changed documents,
 * using numbered stored queries run through CDBManager. GetMailDetailsForDocumentModificationMail1
 * turns one or more document ids and a modification type into a subject and an HTML body.
 * GetUsersForDocumentModificationMail runs a first query to collect linked document ids, uses them
 * to choose which SQL fragments go into a second recipient query, then removes the current login
 * and merges rows that share a login. CollectInfoForDocumentModificationMailBulk checks a batch of
 * IDOC_ID rows and calls the user lookup once per document. For each document that has recipients,
 * it adds a CONSOLIDATED_MAIL_DTLS row with a comma-joined recipient list. All three methods catch
 * exceptions, add them to moBaton.Messages and return Failure instead of throwing.
 */
namespace PelvaNix
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Diagnostics;
	using System.Linq;
	using System.Web;
	using Wrench_FileManager;
	using Wrench_MessageBank;
	using Wrench_Radar;
	using Wrench_Shared;
	using Wrench_SQLBank;
	using Wrench_Utilities;

	/// <summary>
	/// core document busines logic methodss
	/// </summary>
	public partial class CDocument
	{
		/// <returns> results </returns>
		public CEnumerator.ReturnCode GetMailDetailsForDocumentModificationMail1(List<string> sDocIds, CEnumerator.Document.ModificationType eDocModificationType, ref string sSubject, ref string sMessage)
		{
			// Fills sSubject and sMessage for the documents in sDocIds. They are assigned only on
			// the paths that find data and match a known type, so on other paths the caller gets
			// back the values it passed in.
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			CDBManager oDBM = null;
			CTools oTool = null;
			CEnumerator.ReturnCode sv_ret = CEnumerator.ReturnCode.Failure;
			List<string> osQuery = null;
			List<string> osParam = null;
			List<string> osErrMsg = null;
			Dictionary<string, string> oDictMailData = null;
			DataSet oDsMailData = null;
			// Holds the parsed document id. An id that fails int.TryParse becomes 0 and is still
			// used in the queries.
			int x = 0;
			string sTempDocIds = string.Empty;
			string sClientCommentNo = string.Empty;
			string sDate = string.Empty;
			string sMessage1 = string.Empty;
			string sUserName = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Input);

				oTool = new CTools(ref this.moBaton);

				oDBM = new CDBManager(ref this.moBaton);

				// The date is taken once, so every "... By/On" field in the mail shows the same
				// timestamp.
				sDate = oTool.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.DateAndTimeForLog);

				// Exactly one id takes the detailed single-document path and more than one takes
				// the tabular path. A null or empty list skips both, and the method still returns
				// Success with the outputs untouched.
				if (sDocIds != null && sDocIds.Count == 1)
				{
					int.TryParse(sDocIds[0], out x);

					#region [SQL- Get Document Numbers]

					osQuery = new List<string>();

					osErrMsg = new List<string>();
					// Here osErrMsg carries query arguments, and the same list feeds both query 10
					// and query 16, so both are filtered by the same id.
					osErrMsg.Add(x.ToString());

					osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 10, osErrMsg));
					osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 16, osErrMsg));

					// Both statements go through one GetData call. The code below reads table 0
					// for the document row and table 1 for DOC_NO, so their order in osQuery
					// matters.
					oDsMailData = oDBM.GetData(osQuery);
					#endregion

					if (oDsMailData != null && oDsMailData.Tables.Count > 1 && oDsMailData.Tables[1].Rows.Count > 0)
					{
						// DOC_NO from the first row of the second table is used only in the
						// client-comment sentences. It stays empty when that table is missing or
						// has no rows.
						sClientCommentNo = oDsMailData.Tables[1].Rows[0]["DOC_NO"].ToString();
					}

					// The keys become the row labels of the HTML table, in the order they are
					// added. Adding the same key twice in one branch would throw.
					oDictMailData = new Dictionary<string, string>();
					// The body is reset here so the client-comment branches can put a sentence
					// ahead of the table, while the other types start from an empty body.
					sMessage = string.Empty;

					if (oDsMailData != null && oDsMailData.Tables.Count > 0 && oDsMailData.Tables[0].Rows.Count > 0)
					{
						// Every branch reads only the first row of table 0. A type that matches
						// none of the branches leaves sSubject as passed in and renders a table
						// from an empty dictionary.
						if (eDocModificationType == CEnumerator.Document.ModificationType.Revision)
						{
							sSubject = "The following document has been revised. Document '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "'";
							oDictMailData.Add("Document Number", oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString());
							oDictMailData.Add("Document Description", oDsMailData.Tables[0].Rows[0]["OBJECT_DESC"].ToString());
							oDictMailData.Add("Project Number", oDsMailData.Tables[0].Rows[0]["ORDERNUMBER"].ToString());
							oDictMailData.Add("Project Description", oDsMailData.Tables[0].Rows[0]["ORDERNAME"].ToString());
							oDictMailData.Add("Revised By", this.moBaton.msLoginName);
							oDictMailData.Add("Revised On", sDate);
						}
						else if (eDocModificationType == CEnumerator.Document.ModificationType.Modify)
						{
							sSubject = "The following document has been modified. Document '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "'";
							oDictMailData.Add("Document Number", oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString());
							oDictMailData.Add("Document Description", oDsMailData.Tables[0].Rows[0]["OBJECT_DESC"].ToString());
							oDictMailData.Add("Project Number", oDsMailData.Tables[0].Rows[0]["ORDERNUMBER"].ToString());
							oDictMailData.Add("Project Description", oDsMailData.Tables[0].Rows[0]["ORDERNAME"].ToString());
							oDictMailData.Add("Modified By", this.moBaton.msLoginName);
							oDictMailData.Add("Modified On", sDate);
						}
						else if (eDocModificationType == CEnumerator.Document.ModificationType.Release)
						{
							sSubject = "The following document has been released. Document '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "'";
							oDictMailData.Add("Document Number", oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString());
							oDictMailData.Add("Document Description", oDsMailData.Tables[0].Rows[0]["OBJECT_DESC"].ToString());
							oDictMailData.Add("Project Number", oDsMailData.Tables[0].Rows[0]["ORDERNUMBER"].ToString());
							oDictMailData.Add("Project Description", oDsMailData.Tables[0].Rows[0]["ORDERNAME"].ToString());
							oDictMailData.Add("Released By", this.moBaton.msLoginName);
							oDictMailData.Add("Released On", sDate);
						}
						else if (eDocModificationType == CEnumerator.Document.ModificationType.AddClientComments)
						{
							// Client-comment mails leave out the document number and description.
							// Instead they put a sentence naming the comment and its deliverable
							// ahead of the project fields.
							sSubject = "Client Comment '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "' has been added.";
							sMessage = "Client Comment '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "' has been added against the deliverable '" + sClientCommentNo + "'.\n\n";
							oDictMailData.Add("Project Number", oDsMailData.Tables[0].Rows[0]["ORDERNUMBER"].ToString());
							oDictMailData.Add("Project Description", oDsMailData.Tables[0].Rows[0]["ORDERNAME"].ToString());
							oDictMailData.Add("Added By", this.moBaton.msLoginName);
							oDictMailData.Add("Added On", sDate);
						}
						else if (eDocModificationType == CEnumerator.Document.ModificationType.ModifyClientComments)
						{
							sSubject = "Client Comment '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "' has been edited.";
							sMessage = "Client Comment '" + oDsMailData.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() + "' corresponding to the deliverable '" + sClientCommentNo + "' has been edited.\n\n";
							oDictMailData.Add("Project Number", oDsMailData.Tables[0].Rows[0]["ORDERNUMBER"].ToString());
							oDictMailData.Add("Project Description", oDsMailData.Tables[0].Rows[0]["ORDERNAME"].ToString());
							oDictMailData.Add("Modified By", this.moBaton.msLoginName);
							oDictMailData.Add("Modified On", sDate);
						}

						// The collected fields are rendered as a vertical table, with ":" passed
						// as the separator argument.
						sMessage1 = oTool.CreateHTMLTableVertical(oDictMailData, ":");

						// Only edited client comments, revisions and modifications get a signature
						// block. Releases and added client comments end with the table.
						if (eDocModificationType == CEnumerator.Document.ModificationType.ModifyClientComments || eDocModificationType == CEnumerator.Document.ModificationType.Revision || eDocModificationType == CEnumerator.Document.ModificationType.Modify)
						{
							string sActualMailId = string.Empty;

							DataSet odsMailDtls = new DataSet();

							// Builds a parameter set that filters USER_MSTR on USER_ID equal to
							// the caller's user id.
							CSQLManager.MakeParm(ref odsMailDtls, "USER_ID", CEnumerator.DBManager.DataTypes.String, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

							// Reads the user's EXT_MAIL_ID into sActualMailId. It starts empty, so
							// the signature shows empty parentheses if the lookup leaves it
							// unchanged.
							oDBM.GetFieldValue<string>("USER_MSTR", "EXT_MAIL_ID", ref sActualMailId, odsMailDtls);

							sMessage1 = sMessage1 + "<br/><br/><br/><div>Regards,<br/>" + this.moBaton.sUserName + "<br/>(" + sActualMailId + ")</div>";
						}

						// Any sentence set by a client-comment branch stays in front of the table
						// and signature.
						sMessage = sMessage + sMessage1;
					}
				}
				else if (sDocIds != null && sDocIds.Count > 1)
				{
					// Each id is parsed and re-joined with commas. For example, "12", "x", "7"
					// give "12,0,7", because an id that does not parse becomes 0.
					foreach (string sDocId in sDocIds)
					{
						int.TryParse(sDocId, out x);
						sTempDocIds = sTempDocIds + x.ToString() + ",";
					}

					// This path has at least two ids, so the string is never empty here and the
					// trailing comma is always removed.
					if (sTempDocIds.Length > 0)
					{
						sTempDocIds = sTempDocIds.Remove(sTempDocIds.Length - 1);
					}

					#region [SQL- GetDocumentInfoFromDocIds]

					osQuery = new List<string>();

					osErrMsg = new List<string>();
					osErrMsg.Add(sTempDocIds);

					// Client-comment types load their rows with query 18 and all other types with
					// query 17. Both receive the joined id list.
					if (eDocModificationType == CEnumerator.Document.ModificationType.ModifyClientComments || eDocModificationType == CEnumerator.Document.ModificationType.AddClientComments)
					{
						osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 18, osErrMsg));
					}
					else
					{
						osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 17, osErrMsg));
					}

					#endregion

					#region [SQL- GetUserDetailsFromLogin]

					osErrMsg = new List<string>();
					osErrMsg.Add(this.moBaton.msLoginName.ToString());

					// This second query looks up the current login. Its result is read below as
					// table 1 to get the name shown in the body and signature.
					osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.USR, 2, osErrMsg));

					#endregion

					oDsMailData = new DataSet();
					oDsMailData = oDBM.GetData(osQuery);
					// sMessage1 stays empty when no document rows come back, so the mail then has
					// only the header sentence and signature.
					if (oDsMailData != null && oDsMailData.Tables.Count > 0 && oDsMailData.Tables[0].Rows.Count > 0)
					{
						// prepare table for sending mail
						sMessage1 = oTool.CreateHTMLTable(oDsMailData.Tables[0], true);
					}

					if (oDsMailData != null && oDsMailData.Tables.Count > 1 && oDsMailData.Tables[1].Rows.Count > 0)
					{
						// USER_NAME from the login lookup. It is empty if that table is missing or
						// has no rows, and the text then reads "by ." with a blank signature.
						sUserName = oDsMailData.Tables[1].Rows[0]["USER_NAME"].ToString();
					}

					// Every branch has the same shape: a header naming the user, the table, a
					// plain-text signature, and a pre wrapper so the "\n" breaks render in an HTML
					// mail. A type matching no branch leaves both outputs as passed in.
					if (eDocModificationType == CEnumerator.Document.ModificationType.Revision)
					{
						sSubject = "Multiple Documents have been revised.";

						sMessage = "The following documents have been revised by " + sUserName + ".\n\n";

						sMessage = sMessage + sMessage1;

						sMessage = sMessage + "\nRegards,\n" + sUserName + "\n";

						sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
					}
					else if (eDocModificationType == CEnumerator.Document.ModificationType.Modify)
					{
						sSubject = "Multiple Documents have been modified.";

						sMessage = "The following documents have been modified by " + sUserName + ".\n\n";

						sMessage = sMessage + sMessage1;

						sMessage = sMessage + "\nRegards,\n" + sUserName + "\n";

						sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
					}
					else if (eDocModificationType == CEnumerator.Document.ModificationType.Release)
					{
						sSubject = "Multiple Documents have been released.";

						sMessage = "The following documents have been released by " + sUserName + ".\n\n";

						sMessage = sMessage + sMessage1;

						sMessage = sMessage + "\nRegards,\n" + sUserName + "\n";

						sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
					}
					else if (eDocModificationType == CEnumerator.Document.ModificationType.AddClientComments)
					{
						sSubject = "Multiple Client Comments have been added.";

						sMessage = "The following client comments have been added by " + sUserName + ".\n\n";

						sMessage = sMessage + sMessage1;

						sMessage = sMessage + "\nRegards,\n" + sUserName + "\n";

						sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
					}
					else if (eDocModificationType == CEnumerator.Document.ModificationType.ModifyClientComments)
					{
						sSubject = "Multiple Client Comments have been modified.";

						sMessage = "The following client comments have been modified by " + sUserName + ".\n\n";

						sMessage = sMessage + sMessage1;

						sMessage = sMessage + "\nRegards,\n" + sUserName + "\n";

						sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
					}
				}

				// Reached whenever nothing threw, including when the queries returned no data.
				sv_ret = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				// add error message
				osErrMsg = new List<string>();
				osErrMsg.Add(ex.Message);

				// The exception text is logged as DOM message 1, and sv_ret stays Failure. The ref
				// outputs may already be partly assigned at this point.
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOM, 1, osErrMsg, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageDetailLevel.StackTrace, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				// Runs on every exit and pairs with the Input trigger at the start. oDiag is
				// created before the try, so it is never null here.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Return);

				oDiag = null;
				oDBM = null;
				osQuery = null;
				osParam = null;
				osErrMsg = null;
			}

			return sv_ret;
		}

		/// <summary>
		/// Gets user details (document admins & SubRev dependencies, if created).
		/// </summary>
		/// <returns> returns the results of this method </returns>
		public CEnumerator.ReturnCode GetUsersForDocumentModificationMail(int iDocID, int iRevision, string sDocNo, CEnumerator.Document.ModificationType eDocModificationType, ref DataSet oDsUsers, bool bNeedOperationType = false)
		{
			// Loads the recipients for a change to iDocID at iRevision into oDsUsers. The linked
			// ids found by the first query decide which optional SQL fragments are added to the
			// final query.
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			CDBManager oDBM = null;
			CEnumerator.ReturnCode sv_ret = CEnumerator.ReturnCode.Failure;
			List<string> osQuery = null;
			List<string> osParam = null;
			List<string> osErrMsg = null;
			DataSet oDsDocUsers = null;
			DataRow[] dr;
			string sParents = string.Empty;

			try
			{
				CTools _ = new CTools(ref this.moBaton);

				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Input);

				oDBM = new CDBManager(ref this.moBaton);

				oDsDocUsers = new DataSet();

				#region [SQL - GetModificationUsers]
				osQuery = new List<string>();

				osParam = new List<string>();
				// Query 25 receives "PARENTS", the document id and the revision, in that order.
				osParam.Add("PARENTS");
				osParam.Add(iDocID.ToString());
				osParam.Add(iRevision.ToString());

				osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 25, osParam));

				oDsDocUsers = oDBM.GetData(osQuery);

				if (oDsDocUsers != null && oDsDocUsers.Tables.Count > 0 && oDsDocUsers.Tables[0].Rows.Count > 0)
				{
					// Collects each distinct non-empty X_IDOC_ID and IDOC_ID. Wrapping ids in "#"
					// makes Contains match whole ids only, so 5 is not mistaken for part of 15.
					// For example, rows (5,9) and (9,12) give "#5#,#9#,#12#", which becomes
					// "5,9,12" once the markers are stripped.
					foreach (DataRow dtRow in oDsDocUsers.Tables[0].Rows)
					{
						if (dtRow["X_IDOC_ID"].ToString() != string.Empty && !sParents.Contains("#" + dtRow["X_IDOC_ID"].ToString() + "#"))
						{
							if (sParents.Length > 0)
							{
								sParents = sParents + ",";
							}

							sParents = sParents + "#" + dtRow["X_IDOC_ID"].ToString() + "#";
						}

						if (dtRow["IDOC_ID"].ToString() != string.Empty && !sParents.Contains("#" + dtRow["IDOC_ID"].ToString() + "#"))
						{
							if (sParents.Length > 0)
							{
								sParents = sParents + ",";
							}

							sParents = sParents + "#" + dtRow["IDOC_ID"].ToString() + "#";
						}
					}

					if (sParents.Length > 0)
					{
						sParents = sParents.Replace("#", "");
					}
				}

				osQuery = new List<string>();

				osParam = new List<string>();
				// Query 244 always receives eight values in a fixed order: document number, id, id
				// clause, then five fragments. Each fragment is either SQL or an empty string, so
				// the positions never shift.
				osParam.Add(sDocNo);
				osParam.Add(iDocID.ToString());

				// With linked ids the clause becomes " in (5,9,12)". Without them it compares
				// against iDocID alone.
				if (!string.IsNullOrWhiteSpace(sParents))
				{
					osParam.Add(" in (" + sParents + ")");
				}
				else
				{
					osParam.Add(" = " + iDocID + " ");
				}

				// Fragment 245 is added only when no linked ids were found and the change is not a
				// release.
				if (sParents.Length == 0 && eDocModificationType != CEnumerator.Document.ModificationType.Release)
				{
					//for DMS users.
					osErrMsg = new List<string>();
					osErrMsg.Add(iDocID.ToString());

					// Single quotes in each fragment are swapped for a marker string before the
					// fragment is placed inside query 244.
					osParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 245, osErrMsg).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
				}
				else
				{
					osParam.Add(string.Empty);
				}

				// Fragment 246 is added whenever linked ids exist, whatever the modification type.
				if (sParents.Length > 0)
				{
					// for Curve user
					osErrMsg = new List<string>();
					osErrMsg.Add(sDocNo);
					osErrMsg.Add(sParents);

					osParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 246, osErrMsg).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
				}
				else
				{
					osParam.Add(string.Empty);
				}
				
				// Fragment 247 is added only for a Modify change that has linked ids.
				if (sParents.Length > 0 && eDocModificationType == CEnumerator.Document.ModificationType.Modify)
				{
					osErrMsg = new List<string>();
					osErrMsg.Add(sDocNo);
					osErrMsg.Add(sParents);

					osParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 247, osErrMsg).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
				}
				else
				{
					osParam.Add(string.Empty);
				}
				
				// Fragment 248 is added when linked ids exist and the change is not a release.
				if (sParents.Length > 0 && eDocModificationType != CEnumerator.Document.ModificationType.Release)
				{
					// for Curve user
					osErrMsg = new List<string>();
					osErrMsg.Add(iDocID.ToString());
					osErrMsg.Add(sParents);

					osParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 248, osErrMsg).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
				}
				else
				{
					osParam.Add(string.Empty);
				}
				
				// Fragment 377 is added only for a Modify change with a positive document id.
				if (iDocID > 0 && eDocModificationType == CEnumerator.Document.ModificationType.Modify)
				{
					// for editor
					osErrMsg = new List<string>();
					osErrMsg.Add(iDocID.ToString());

					osParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 377, osErrMsg).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
				}
				else
				{
					osParam.Add(string.Empty);
				}

				osQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 244, osParam));

				#endregion

				// oDsUsers is replaced by the query result. A null or empty result skips all
				// post-processing, and the method still returns Success.
				oDsUsers = oDBM.GetData(osQuery);

				// remove the current Curve user from the list of users
				if (oDsUsers != null && oDsUsers.Tables.Count != 0 && oDsUsers.Tables[0].Rows.Count != 0)
				{
					if (oDsUsers != null && oDsUsers.Tables.Count > 0 && oDsUsers.Tables[0].Rows.Count > 0)
					{
						// The current login's rows are removed so the person making the change is
						// not mailed. Doubling quotes keeps names with apostrophes valid in the
						// filter, and a null login is treated as empty.
						dr = oDsUsers.Tables[0].Select("LOGIN_NAME='" + (this.moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'");

						if (dr != null && dr.Length != 0)
						{
							foreach (DataRow row in dr)
							{
								oDsUsers.Tables[0].Rows.Remove(row);
							}

							oDsUsers.Tables[0].AcceptChanges();
						}
					}

					// Both branches merge rows that share a key into one row whose ACTION joins
					// their ACTION values with commas. With bNeedOperationType the key also
					// includes OPERATION_TYPE, so a user keeps one row per operation type.
					if (bNeedOperationType)
					{
						// Merging happens on a copy, so this loop can index the original rows by
						// position while rows are removed from and added to the copy.
						DataSet oDsClone = oDsUsers.Copy();

						string sLoginName = string.Empty;
						int iOperation = -1;
						string sAction = string.Empty;

						// i holds the original row count, and the loop walks the unchanged
						// original table.
						for (int i = oDsUsers.Tables[0].Rows.Count, j = 0; j < i; j++)
						{
							sAction = string.Empty;

							sLoginName = oDsUsers.Tables[0].Rows[j]["LOGIN_NAME"].ToString();
							int.TryParse(oDsUsers.Tables[0].Rows[j]["OPERATION_TYPE"].ToString() , out iOperation);

							DataRow[] dr1 = oDsClone.Tables[0].Select("LOGIN_NAME = '" + sLoginName.Replace("'", "''") + "' AND OPERATION_TYPE =" + iOperation);

							// Only keys with more than one row are merged. For example, (ann, 1,
							// "Edit") and (ann, 1, "Review") become one row with ACTION
							// "Edit,Review". When a later row of the same key is visited, it finds
							// only the merged row and is skipped.
							if (dr1.Length > 1)
							{
								DataRow drLogin = oDsClone.Tables[0].NewRow();

								// The new row copies every column from the first match, so only
								// ACTION differs from that row.
								drLogin.ItemArray = dr1[0].ItemArray;

								foreach (DataRow row1 in dr1)
								{
									if (sAction.Length > 0)
									{
										sAction = sAction + ",";
									}

									sAction = sAction + row1["ACTION"].ToString();

									oDsClone.Tables[0].Rows.Remove(row1);
								}

								if (drLogin != null)
								{
									if (sAction.Length > 0)
									{
										drLogin["ACTION"] = sAction;
									}

									// The merged row is appended at the end, so the final row
									// order can differ from the query's order.
									oDsClone.Tables[0].Rows.Add(drLogin);
								}

								oDsClone.AcceptChanges();
							}
						}

						oDsUsers.Clear();

						// The result handed back is a copy of the merged clone. The original set
						// is cleared first.
						oDsUsers = oDsClone.Copy();
					}
					else
					{
						string sLoginName = string.Empty;
						string sAction = string.Empty;

						DataSet oDsClone = oDsUsers.Copy();

						for (int i = oDsUsers.Tables[0].Rows.Count, j = 0; j < i; j++)
						{
							sAction = string.Empty;

							sLoginName = oDsUsers.Tables[0].Rows[j]["LOGIN_NAME"].ToString();

							// Without an operation type the key is the login name alone, so each
							// user ends up in one row with all their actions joined.
							DataRow[] dr1 = oDsClone.Tables[0].Select("LOGIN_NAME = '" + sLoginName.Replace("'", "''") + "'");

							if (dr1.Length > 1)
							{
								DataRow drLogin = oDsClone.Tables[0].NewRow();

								drLogin.ItemArray = dr1[0].ItemArray;

								foreach (DataRow row1 in dr1)
								{
									if (sAction.Length > 0)
									{
										sAction = sAction + ",";
									}

									sAction = sAction + row1["ACTION"].ToString();

									oDsClone.Tables[0].Rows.Remove(row1);
								}

								if (drLogin != null)
								{
									if (sAction.Length > 0)
									{
										drLogin["ACTION"] = sAction;
									}

									oDsClone.Tables[0].Rows.Add(drLogin);
								}

								oDsClone.AcceptChanges();
							}
						}

						oDsUsers.Clear();

						oDsUsers = oDsClone.Copy();
					}
				}

				// Success covers every run that did not throw, even when no recipients were found.
				sv_ret = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				// add error message
				osErrMsg = new List<string>();
				osErrMsg.Add(ex.Message);

				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOM, 1, osErrMsg, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageDetailLevel.StackTrace, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Return);

				oDiag = null;
				oDBM = null;
				osQuery = null;
				osParam = null;
				osErrMsg = null;
			}

			return sv_ret;
		}

		private CEnumerator.ReturnCode CollectInfoForDocumentModificationMailBulk(ref DataSet roDsInput)
{
    // Checks the IDOC_ID values in roDsInput's INPUT_MAIN table, looks up recipients for each
    // document and adds one row per document to CONSOLIDATED_MAIL_DTLS. Failures for a single
    // document are written back into that document's input row.
    CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
    CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failure;
    CEnumerator.Document.ModificationType modType;

    List<string> queryList = null;
    List<string> argList = null;
    List<string> errMsgList = null;

    DataSet dbDataSet = null;
    DataSet documentDataSet = null;

    DataRow[] dbDataRows = null;
    DataRow[] documentDataRows = null;
    DataRow emailSendingRow = null;
    int iDocId = 0;
    int iRowCount = 0;
    int iDocCount1 = 0;
    int iRevision = 0;
    string sDocIds = string.Empty;
    string sDocNo = string.Empty;
    string sLoginNames = string.Empty;
    int iRevisionChange = 0;
    int iProcessId = 0;           
    try
    {
        CTools _ = new CTools(ref this.moBaton);
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Input);

        // Both INPUT_MAIN and CONSOLIDATED_MAIL_DTLS must exist in roDsInput. A missing table ends
        // in the catch block below.
        iRowCount = roDsInput.Tables["INPUT_MAIN"].Rows.Count;

        for (int i = 0; i < iRowCount; i++)
        {
            //updated to pull PROCESS_ID for the response.
            int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessId);
            // An id that does not parse becomes 0, so it passes the negative check below.
            int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["IDOC_ID"].ToString(), out iDocId);

            if (iDocId < 0)
            {
                //if there is any IDOC_ID value incorrect(less than zero), the whole process is stopped.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOM, 2, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageDetailLevel.StackTrace, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                return returnCode;
            }

            // Prefixing "," makes Contains match whole ids. For example, with "12," already
            // stored, id 2 looks for ",2," in ",12," and is added. iDocCount1 counts the distinct
            // ids.
            if (!("," + sDocIds).Contains("," + iDocId.ToString() + ","))
            {
                iDocCount1++;
                sDocIds = sDocIds + iDocId.ToString() + ",";
            }
        }

        if (sDocIds.Length > 0)
        {
            sDocIds = sDocIds.Remove(sDocIds.Length - 1);
        }

        CDBManager oDBM = new CDBManager(ref this.moBaton);

        #region [SQL - GetDocDataByIdocIds]
        queryList = new List<string>();

        argList = new List<string>();
        argList.Add(sDocIds.ToString());
        // Query 12 loads the document rows for all distinct ids in one call.
        queryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOM, 12, argList));
        #endregion

        dbDataSet = oDBM.GetData(queryList);

        if (dbDataSet != null && dbDataSet.Tables.Count > 0 && dbDataSet.Tables[0].Rows.Count > 0)
        {
            // If the counts differ, the else branch marks the missing ids and returns Failure
            // without building any mail rows.
            if (iDocCount1 == dbDataSet.Tables[0].Rows.Count)
            {
                //if yes, that means all IDOC_ID exist in the database. ie., all Ids are valid.
                //then next step will continue.
                for (int j = 0; j < dbDataSet.Tables[0].Rows.Count; j++)
                {
                    sLoginNames = string.Empty;
                    documentDataSet = new DataSet();

                    //DocId and its relevant data.
                    int.TryParse(dbDataSet.Tables[0].Rows[j]["IDOC_ID"].ToString(), out iDocId);
                    int.TryParse(dbDataSet.Tables[0].Rows[j]["INT_REV_NO"].ToString(), out iRevision);
                    int.TryParse(dbDataSet.Tables[0].Rows[j]["REVISION_CHANGE"].ToString(), out iRevisionChange);
                    // The first matching input row supplies PROCESS_ID. iProcessId is refreshed
                    // only when such a row exists.
                    dbDataRows = roDsInput.Tables["INPUT_MAIN"].Select("IDOC_ID=" + iDocId);
                    if (dbDataRows != null && dbDataRows.Length > 0)
                    {
                        int.TryParse(dbDataRows[0]["PROCESS_ID"].ToString(), out iProcessId);
                    }
                    sDocNo = dbDataSet.Tables[0].Rows[j]["DOC_NO"].ToString();

                    //select mail corresponding operation type.
                    if (iRevisionChange == 1)
                    {
                        modType = CEnumerator.Document.ModificationType.Revision;
                    }
                    else
                    {
                        modType = CEnumerator.Document.ModificationType.Modify;
                    }

                    // bNeedOperationType is left false, so each recipient appears once, merged by
                    // login alone.
                    returnCode = GetUsersForDocumentModificationMail(iDocId, iRevision, sDocNo, modType, ref documentDataSet);

                    if (returnCode == CEnumerator.ReturnCode.Success)
                    {
                        if (documentDataSet != null && documentDataSet.Tables.Count > 0 && documentDataSet.Tables[0].Rows.Count > 0)
                        {
                            // An empty filter returns all rows sorted by LOGIN_NAME, so the
                            // recipient list is alphabetical.
                            documentDataRows = documentDataSet.Tables[0].Select("", "LOGIN_NAME ASC");
                            if (documentDataRows != null && documentDataRows.Length > 0)
                            {
                                emailSendingRow = roDsInput.Tables["CONSOLIDATED_MAIL_DTLS"].NewRow();

                                emailSendingRow["PROCESS_ID"] = iProcessId;
                                emailSendingRow["OBJECT_ID"] = iDocId;
                                emailSendingRow["OBJECT_TYPE"] = CEnumerator.Objects.Special;  //for future to use this table pass Document type
                                emailSendingRow["OPERATION_TYPE"] = modType;
                                emailSendingRow["OPERATION_ID"] = CEnumerator.Mail.MailOperationList.DocumentAlteration; //from where this operation is being triggered. MailOperationList enum has all modules.

                                // Joins the sorted logins with commas, so bob and ann give
                                // "ann,bob". A document whose lookup succeeds with no users gets
                                // no mail row and no error mark.
                                for (int k = 0; k < documentDataRows.Length; k++)
                                {
                                    sLoginNames = sLoginNames + documentDataRows[k]["LOGIN_NAME"].ToString() + ",";
                                }

                                if (sLoginNames.Length > 0)
                                {
                                    sLoginNames = sLoginNames.Remove(sLoginNames.Length - 1);
                                }

                                emailSendingRow["RECIPIENTS"] = sLoginNames;

                                roDsInput.Tables["CONSOLIDATED_MAIL_DTLS"].Rows.Add(emailSendingRow);
                            }
                        }
                    }
                    else if (dbDataRows != null && dbDataRows.Length > 0)
                    {
                        //getting the users failed: mark this IDOC_ID in the input and go on with the others.
                        dbDataRows[0]["_NUCLEUS_ERROR_MESSAGE_"] = CMsgManager.GetMessage(CEnumerator.Modules.DOM, 258, null, 1);
                        // The failing document's input row gets message 258 and the lookup's
                        // return code as its status, and the loop moves on to the next document.
                        dbDataRows[0]["_PROCESS_STATUS_"] = (int)returnCode;
                    }
                }
            }
            else
            {
                //if the below: will throw error when any of the IDOC_ID is not as per our expectation.
                if (sDocIds.Length > 0)
                {
                    // A single id has no comma and is handled by the else branch, which marks it
                    // directly.
                    if (sDocIds.Contains(","))
                    {
                        string[] iDocIds = sDocIds.Split(',');

                        foreach (string docId in iDocIds)
                        {
                            if (dbDataSet != null && dbDataSet.Tables.Count > 0 && dbDataSet.Tables[0].Rows.Count > 0)
                            {
                                // Ids that query 12 returned are skipped. Each missing id gets
                                // message 258 and Failure status on its first matching input row.
                                documentDataRows = dbDataSet.Tables[0].Select("IDOC_ID=" + docId);

                                if (documentDataRows != null && documentDataRows.Length == 0)
                                {
                                    documentDataRows = roDsInput.Tables["INPUT_MAIN"].Select("IDOC_ID=" + docId);
                                    if (documentDataRows != null && documentDataRows.Length > 0)
                                    {
                                        documentDataRows[0]["_NUCLEUS_ERROR_MESSAGE_"] = CMsgManager.GetMessage(CEnumerator.Modules.DOM, 258, null, 1);
                                        documentDataRows[0]["_PROCESS_STATUS_"] = (int)returnCode;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        documentDataRows = roDsInput.Tables["INPUT_MAIN"].Select("IDOC_ID=" + sDocIds);

                        if (documentDataRows != null && documentDataRows.Length > 0)
                        {
                            documentDataRows[0]["_NUCLEUS_ERROR_MESSAGE_"] = CMsgManager.GetMessage(CEnumerator.Modules.DOM, 258, null, 1);
                            documentDataRows[0]["_PROCESS_STATUS_"] = (int)returnCode;
                        }
                    }
                }

                return returnCode;
            }
            // Commits the added mail rows and any error marks in roDsInput before Success is set.
            roDsInput.AcceptChanges();
           
        }
        else
        {
            // When query 12 returns nothing, no per-row marks are written. A general message 258
            // is logged and Failure is returned.
            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOM, 258, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageDetailLevel.StackTrace, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

            return returnCode;
        }

        returnCode = CEnumerator.ReturnCode.Success;
    }
    catch (Exception ex)
    {
        // add error message
        errMsgList = new List<string>();
        errMsgList.Add(ex.Message);

        // Exceptions are logged as DOM message 1, and returnCode keeps the value it had when the
        // exception was thrown.
        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOM, 1, errMsgList, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageDetailLevel.StackTrace, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
    }
    finally
    {
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Return);

        oDiag = null;
        queryList = null;
        argList = null;
        errMsgList = null;
    }

    return returnCode;
}
	}
}
