/*
 * Applies an update request to a stored link, and builds and checks an input table of PROCESS_ID,
 * LINK_ID, RECIPIENT and OTP. UpdateLink reads the request DataSet and calls ValidateUpdateLink to
 * get the link's current objects and distribution options. It merges the requested removals and
 * additions into id lists and queries the files those lists select. All statements go into one
 * list, which a single ExecuteSQL call runs at the end. Each method posts its messages to
 * moBaton.Messages and wraps its work in begin and end diagnosis calls. GetSchemaAccessLink builds
 * the INPUT_MAIN layout, and ValidateDataAccessLink checks a request against it through CTools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
	public partial class CUtility
	{
		/// <summary>
		/// Returns Error on bad input, a refused validation, a failed execution or an exception;
		/// otherwise Successful or ValidationInputWarning. roDsInput is changed in place, because a
		/// fallback distribution option row may be appended to its
		/// INPUT_LINK_DISTRIBUTION_OPTION_ADD table.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode UpdateLink(ref DataSet roDsInput)
		{
			var loDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager loDB = null;
			CDocument loDoc = null;
			CEnumerator.Document.AssociationType leDocumentAssociation;
			CEnumerator.Transmittal.DistributionOption leTransmittalAssociation;

			// Starting at Error lets every early return and the catch report failure without
			// setting leRet again.
			CEnumerator.ReturnCode leRet = Wrench_Shared.CEnumerator.ReturnCode.Error;
			CEnumerator.ReturnCode leRetValidInput = Wrench_Shared.CEnumerator.ReturnCode.Error;
			CEnumerator.Objects leObjType;

			List<string> loSQLS = new List<string>();
			List<string> loMessageParams = new List<string>();
			List<string> loLinkObjectList = null;
			List<string> loLinkObjectIdList = null;
			List<int> loDistOptionIdList = null;

			DataSet loDs = null;
			DataSet loDsOut = null;
			DataSet loDsValidData = null;
			DataRow loNewRow = null;
			DataRow[] laRows = null;
			DataColumn loCanDownloadColumn = null;

			string lsParm = string.Empty;
			string lsAllObjectParam = string.Empty;
			string lsDistOptionParam = string.Empty;
			int liLinkId = -1;
			int liObjType = -1;
			int liFileId = -1;
			long llObjectId = -1;
			int liDistOption = -1;
			// bRemoveObjects and bRemoveOptions mark that the request touches objects or options
			// at all. The two Found flags stay true only when that kind of change is removal
			// alone.
			bool bRemoveObjects = false;
			bool bRemoveOptions = false;
			bool bRemoveOptionFound = false;
			bool bRemoveObjectFound = false;

			try
			{
				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodBegin);

				// The request must have a first table with a row whose LINK_ID and PROCESS_ID
				// parse as Int32. Table 0 is taken to be INPUT_MAIN, which is later read by name.
				// A missing column throws and ends in the catch.
				if (roDsInput == null || roDsInput.Tables.Count == 0 || roDsInput.Tables[0].Rows.Count == 0 || !Int32.TryParse(roDsInput.Tables[0].Rows[0]["LINK_ID"].ToString(), out liLinkId) || !Int32.TryParse(roDsInput.Tables[0].Rows[0]["PROCESS_ID"].ToString(), out liFileId))
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Link, 2, null, 1),
						"", -1, -1, "", 1, null, CEnumerator.MessageType.Infomational);
					return leRet;
				}

				loDB = new CDBManager(ref moBaton);
				CTools loTools = new CTools(ref moBaton);

				// A refusal (ValidationInputError, or NotDefined as ValidateUpdateLink gives it) stops the update. A warning lets the update proceed
				// and is passed back at 501.
				leRetValidInput = ValidateUpdateLink(roDsInput, ref loDsValidData);
				if (leRetValidInput == CEnumerator.ReturnCode.ValidationInputError || leRetValidInput == CEnumerator.ReturnCode.NotDefined)
				{
					return leRet;
				}

				// loDs collects SET parameters for the link itself. A field that is DBNull or
				// empty adds no parameter, so it is left out of the SET statement.
				loDs = new DataSet();

				loLinkObjectList = new List<string>();

				// A failed Int32 parse leaves 0. Enum.TryParse accepts any integer string, so an
				// unknown number gives an undefined value that matches no case in the switch, and
				// loDsOut then stays null.
				Int32.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out liObjType);
				Enum.TryParse(liObjType.ToString(), out leObjType);

				if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"] != DBNull.Value &&
					roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString().Length > 0)
				{
					CSQLManager.MakeParm(ref loDs, "VERSION_SPECIFIC", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
				}

				if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"] != DBNull.Value &&
					roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString().Length > 0)
				{
					CSQLManager.MakeParm(ref loDs, "ALLOW_EXT_ACCESS", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
				}

				if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"] != DBNull.Value &&
					roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString().Length > 0)
				{
					CSQLManager.MakeParm(ref loDs, "ENABLE_OTP", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
				}

				if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"] != DBNull.Value &&
					roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"].ToString().Length > 0)
				{
					CSQLManager.MakeParm(ref loDs, "DIRECT_DOWNLOAD", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
				}

				if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"] != DBNull.Value &&
					roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString().Length > 0)
				{
					DateTime ldExpiresOn;
					// An unparsable date leaves DateTime.MinValue, which is still written.
					// ToString formats it in the current culture before MakeParm receives it.
					DateTime.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString(), out ldExpiresOn);
					CSQLManager.MakeParm(ref loDs, "EXPIRES_ON", CEnumerator.DBManager.DataTypes.DateTimeType,
						ldExpiresOn.ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
				}

				// Link template 1017 is queued only when at least one field was given, with the
				// SET text first and the link id second.
				if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
				{
					lsParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs);
					loMessageParams = new List<string>();
					loMessageParams.Add(lsParm);
					loMessageParams.Add(liLinkId.ToString());
					loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
						1017,
						loMessageParams));
				}

				// The merge starts from the object ids that ValidateUpdateLink returned in
				// LINK_OBJECTS.
				loLinkObjectIdList = new List<string>();

				if (loDsValidData.Tables.Contains("LINK_OBJECTS") &&
					loDsValidData.Tables["LINK_OBJECTS"].Rows.Count > 0)
				{
					for (int idx = 0; idx < loDsValidData.Tables["LINK_OBJECTS"].Rows.Count; idx++)
					{
						loLinkObjectIdList.Add(loDsValidData.Tables["LINK_OBJECTS"].Rows[idx]["OBJECT_ID"].ToString());
					}
				}

				if (roDsInput.Tables.Contains("INPUT_LINK_OBJECT_REMOVE") &&
					roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows.Count > 0)
				{
					// Only the first matching string is removed, and the raw input text is
					// compared. A removal of "011" therefore leaves "11" in place.
					bRemoveObjects = true;
					bRemoveObjectFound = true;

					for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows.Count; idx++)
					{
						loLinkObjectIdList.Remove(roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows[idx]["OBJECT_ID"].ToString());
					}
				}

				if (roDsInput.Tables.Contains("INPUT_LINK_OBJECT_ADD") &&
					roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count > 0)
				{
					// Any addition clears bRemoveObjectFound, so the per-item removal branch later
					// applies only to requests that remove objects and add none. Added ids are
					// parsed as Int64 and reformatted, and rows that fail to parse are skipped. An
					// id that is already present appears twice. Example: current ids 10, 11 and
					// 12, remove 11 and add 15, giving "10,12,15".
					bRemoveObjects = true;
					bRemoveObjectFound = false;

					for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count; idx++)
					{
						if (Int64.TryParse(roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[idx]["OBJECT_ID"].ToString(), out llObjectId))
						{
							loLinkObjectIdList.Add(llObjectId.ToString());
						}
					}
				}

				// An empty list leaves lsAllObjectParam as an empty string, and the file query
				// below still receives it.
				if (loLinkObjectIdList.Count > 0)
				{
					lsAllObjectParam = String.Join(",", loLinkObjectIdList.ToArray());
				}

				loDistOptionIdList = new List<int>();

				switch (leObjType)
				{
					case CEnumerator.Objects.Document:

						if (loDsValidData.Tables.Contains("LINK_DIST_OPTIONS") &&
							loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows.Count > 0)
						{
							for (int idx = 0; idx < loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows.Count; idx++)
							{
								// Enum.TryParse accepts either a name or a numeric string and
								// stores the option as an int. Rows that fail to parse are
								// skipped.
								if (Enum.TryParse(loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leDocumentAssociation))
								{
									loDistOptionIdList.Add((int)leDocumentAssociation);
								}
							}
						}

						if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_REMOVE") &&
						roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
						{
							bRemoveOptions = true;
							bRemoveOptionFound = true;

							for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count; idx++)
							{
								if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leDocumentAssociation))
								{
									// List<int>.Remove drops only one occurrence, so an option
									// listed twice keeps one copy.
									loDistOptionIdList.Remove((int)leDocumentAssociation);
								}
							}
						}

						if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_ADD") &&
							roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
						{
							bRemoveOptions = true;

							// The non-short-circuit OR only decides whether to reset the flag.
							// Since a true flag is set to false, bRemoveOptionFound is always
							// false once options are added.
							if (bRemoveOptionFound | bRemoveObjects)
							{
								bRemoveOptionFound = false;
							}

							for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; idx++)
							{
								if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leDocumentAssociation))
								{
									loDistOptionIdList.Add((int)leDocumentAssociation);
								}
							}
						}

						// With every option removed, the list falls back to Data (documents) or
						// All (transmittals). A matching row is also appended to the input's ADD
						// table so the insert loop at 416 stores it. In this case
						// lsDistOptionParam holds the fallback option.
						if (loDistOptionIdList.Count == 0)
						{
							loDistOptionIdList.Add((int)CEnumerator.Document.AssociationType.Data);

							// INPUT_LINK_DISTRIBUTION_OPTION_ADD is indexed by name with no
							// Contains check, so the request must carry this table even when it is
							// empty.
							loNewRow = roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
							loNewRow["PROCESS_ID"] = liFileId;
							loNewRow["DISTRIBUTION_OPTION"] = (int)CEnumerator.Document.AssociationType.Data;
							roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(loNewRow);
						}
						if (loDistOptionIdList.Count > 0)
						{
							lsDistOptionParam = String.Join(",", loDistOptionIdList.ToArray<int>());
						}

						// The parameters are the option list, the object list and the operator
						// "=". FilterFields narrows the result to the four columns that the
						// attachment rows read later.
						loMessageParams = new List<string>();
						loMessageParams.Add(lsDistOptionParam);
						loMessageParams.Add(lsAllObjectParam);
						loMessageParams.Add("=");

						loDsOut = loDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Link,
							146, loMessageParams),
							"LINK_OBJECT_ID, FILE_ID, ASSOCIATION_TYPE,DOC_TYPE"), false);
						break;
					case CEnumerator.Objects.Transmittal:
						if (loDsValidData.Tables.Contains("LINK_DIST_OPTIONS") &&
							loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows.Count > 0)
						{
							for (int idx = 0; idx < loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows.Count; idx++)
							{
								if (Enum.TryParse(loDsValidData.Tables["LINK_DIST_OPTIONS"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leTransmittalAssociation))
								{
									loDistOptionIdList.Add((int)leTransmittalAssociation);
								}
							}
						}

						if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_REMOVE") &&
						roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
						{
							bRemoveOptions = true;
							bRemoveOptionFound = true;

							for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count; idx++)
							{
								if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leTransmittalAssociation))
								{
									loDistOptionIdList.Remove((int)leTransmittalAssociation);
								}
							}
						}

						if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_ADD") &&
							roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
						{
							bRemoveOptions = true;

							if (bRemoveOptionFound | bRemoveObjects)
							{
								bRemoveOptionFound = false;
							}

							for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; idx++)
							{
								if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out leTransmittalAssociation))
								{
									loDistOptionIdList.Add((int)leTransmittalAssociation);
								}
							}
						}

						if (loDistOptionIdList.Count == 0)
						{
							loDistOptionIdList.Add((int)CEnumerator.Transmittal.DistributionOption.All);

							loNewRow = roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
							loNewRow["PROCESS_ID"] = liFileId;
							loNewRow["DISTRIBUTION_OPTION"] = (int)CEnumerator.Transmittal.DistributionOption.All;
							roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(loNewRow);
						}
						if (loDistOptionIdList.Count > 0)
						{
							lsDistOptionParam = String.Join(",", loDistOptionIdList.ToArray<int>());
						}

						loMessageParams = new List<string>();
						loMessageParams.Add(lsDistOptionParam);
						loMessageParams.Add(lsAllObjectParam);
						loMessageParams.Add("=");

						loDsOut = loDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Link,
							147, loMessageParams),
							"LINK_OBJECT_ID, FILE_ID, ASSOCIATION_TYPE,DOC_TYPE"), false);

						// The per-file download flag computed below needs an Int32 column. The
						// column is added only when the query did not return one.
						if (!loDsOut.Tables[0].Columns.Contains("CAN_DOWNLOAD"))
						{
							loCanDownloadColumn = new DataColumn("CAN_DOWNLOAD", typeof(Int32));
							loDsOut.Tables[0].Columns.Add(loCanDownloadColumn);
						}

						loDs = new DataSet();
						loDoc = new CDocument(ref moBaton);
						loDs = loDoc.GetSchemaCopyDocument();

						for (int idx = 0; idx < loDsOut.Tables[0].Rows.Count; idx++)
						{
							// INPUT_MAIN is cleared on each pass, so the copy validation sees
							// exactly one PROCESS_ID and FILE_ID row.
							loDs.Tables["INPUT_MAIN"].Rows.Clear();

							loNewRow = loDs.Tables["INPUT_MAIN"].NewRow();
							loNewRow["PROCESS_ID"] = liFileId;
							loNewRow["FILE_ID"] = loDsOut.Tables[0].Rows[idx]["FILE_ID"];
							loDs.Tables["INPUT_MAIN"].Rows.Add(loNewRow);

							// CAN_COPY is read back from loDs after the call, so the value comes
							// from whatever ValidateLinkCopyDocument wrote into that row. Any
							// other result marks the file Download.None.
							if (loDoc.ValidateLinkCopyDocument(loDs) == CEnumerator.ReturnCode.ValidationInputSuccess)
							{
								loDsOut.Tables[0].Rows[idx]["CAN_DOWNLOAD"] = loDs.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"];
							}
							else
							{
								loDsOut.Tables[0].Rows[idx]["CAN_DOWNLOAD"] = (int)CEnumerator.Download.None;
							}
						}

						// Only downloadable files stay in table 0 and get attachment rows later.
						// If no row matches, table 0 is left empty.
						laRows = loDsOut.Tables[0].Select("CAN_DOWNLOAD = 1");
						// CopyToDataTable throws on an empty sequence. With zero matches, Clone is
						// used instead, which keeps the columns and has no rows.
						DataTable loKeptTable = laRows.Length > 0 ? laRows.CopyToDataTable() : loDsOut.Tables[0].Clone();
						// The old table is removed before the kept one is added. When loDsOut held
						// a single table, the kept table becomes table 0 again.
						loDsOut.Tables.RemoveAt(0);
						loDsOut.Tables.Add(loKeptTable);
						break;
					// For Email no file query runs, so loDsOut stays null and the null check skips
					// the attachment loop.
					case CEnumerator.Objects.Email:
						break;
				}

				// For each object removal, link template 2037 is queued with the link id and the
				// object id, and unparsable ids are skipped. This table is read without a Contains
				// check, so the request must include it.
				for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows.Count; idx++)
				{
					if (!Int64.TryParse(roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows[idx]["OBJECT_ID"].ToString(), out llObjectId))
					{
						continue;
					}

					loMessageParams = new List<string>();
					loMessageParams.Add(liLinkId.ToString());
					loMessageParams.Add(llObjectId.ToString());
					loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
						2037,
						loMessageParams));
				}

				// The Contains test sits in the loop condition, so a request without this table
				// queues nothing here.
				for (int idx = 0; roDsInput.Tables.Contains("INPUT_LINK_OBJECT_ADD") && idx < roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count; idx++)
				{
					loDs = new DataSet();
					CSQLManager.MakeParm(ref loDs, "LINK_ID", CEnumerator.DBManager.DataTypes.Text,
						liLinkId.ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref loDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[idx]["OBJECT_ID"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);

					// Only documents carry revision and version numbers, taken from
					// OBJECT_INT_REV_NO and OBJECT_VER_NO.
					if (leObjType == CEnumerator.Objects.Document)
					{
						CSQLManager.MakeParm(ref loDs, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Text,
							roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[idx]["OBJECT_INT_REV_NO"].ToString(),
							CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref loDs, "VERSION_NO", CEnumerator.DBManager.DataTypes.Text,
							roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[idx]["OBJECT_VER_NO"].ToString(),
							CEnumerator.DBManager.DBOperators.Equals);
					}

					loSQLS.Add(CSQLManager.GetSQL("LINK_OBJECTS", loDs));
				}

				// For each option removal, template 2038 is queued with the link id and the option
				// number. This table must be present, as it is not checked with Contains.
				for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count; idx++)
				{
					if (!Int32.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out liDistOption))
					{
						continue;
					}

					loMessageParams = new List<string>();
					loMessageParams.Add(liLinkId.ToString());
					loMessageParams.Add(liDistOption.ToString());
					loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
						2038,
						loMessageParams));
				}

				// This loop also picks up the fallback option row appended during the switch.
				for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; idx++)
				{
					loDs = new DataSet();
					CSQLManager.MakeParm(ref loDs, "LINK_ID", CEnumerator.DBManager.DataTypes.Text,
						liLinkId.ToString(),
						CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref loDs, "DIST_OPTION", CEnumerator.DBManager.DataTypes.Text,
						roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(),
						CEnumerator.DBManager.DBOperators.Equals);

					loSQLS.Add(CSQLManager.GetSQL("LINK_OBJECT_DIST_OPTIONS", loDs));
				}

				// Both flags are true only when the request removes objects and options and adds
				// neither. That case queues template 2039 per removed object and 2038 per removed
				// option, instead of template 2034 and the attachment rows.
				if (bRemoveObjectFound && bRemoveOptionFound)
				{
					for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows.Count; idx++)
					{
						if (!Int64.TryParse(roDsInput.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows[idx]["OBJECT_ID"].ToString(), out llObjectId))
						{
							continue;
						}

						loMessageParams = new List<string>();
						loMessageParams.Add(liLinkId.ToString());
						loMessageParams.Add(llObjectId.ToString());
						loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
							2039,
							loMessageParams));
					}

					for (int idx = 0; idx < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count; idx++)
					{
						if (!Int32.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows[idx]["DISTRIBUTION_OPTION"].ToString(), out liDistOption))
						{
							continue;
						}

						loMessageParams = new List<string>();
						loMessageParams.Add(liLinkId.ToString());
						loMessageParams.Add(liDistOption.ToString());
						loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
							2038,
							loMessageParams));
					}
				}
				else if (bRemoveObjects | bRemoveOptions)
				{
					// Any other change to objects or options queues template 2034 with the link
					// id, then one LINK_OBJECT_ATTACHMENTS statement per row of loDsOut. Requests
					// that change only the link's own fields skip both branches. loDsOut was
					// queried from the merged id lists before any statement ran.
					loMessageParams = new List<string>();
					loMessageParams.Add(liLinkId.ToString());
					loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Link,
						2034,
						loMessageParams));

					for (int idx = 0; loDsOut != null && idx < loDsOut.Tables[0].Rows.Count; idx++)
					{
						loDs = new DataSet();
						CSQLManager.MakeParm(ref loDs, "LINK_ID", CEnumerator.DBManager.DataTypes.Text,
							liLinkId.ToString(),
							CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref loDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text,
							loDsOut.Tables[0].Rows[idx]["LINK_OBJECT_ID"].ToString(),
							CEnumerator.DBManager.DBOperators.Equals);

						// Every attachment row is typed as an EFile. The row's FILE_ID becomes the
						// attachment id, and its ASSOCIATION_TYPE becomes the attachment type.
						CSQLManager.MakeParm(ref loDs, "ATTACHMENT_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text,
							((int)CEnumerator.Objects.EFile).ToString(),
							CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref loDs, "ATTACHMENT_OBJECT_ID", CEnumerator.DBManager.DataTypes.Text,
							loDsOut.Tables[0].Rows[idx]["FILE_ID"].ToString(),
							CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref loDs, "ATTACHMENT_TYPE", CEnumerator.DBManager.DataTypes.Text,
							loDsOut.Tables[0].Rows[idx]["ASSOCIATION_TYPE"].ToString(),
							CEnumerator.DBManager.DBOperators.Equals);

						loSQLS.Add(CSQLManager.GetSQL("LINK_OBJECT_ATTACHMENTS", loDs));
					}
				}

				// The statements run in the order queued: the field update, object removals,
				// object additions, option removals, option additions, then the branch above. With
				// nothing queued, no call is made and the method still succeeds.
				if (loSQLS.Count > 0 && loDB.ExecuteSQL(loSQLS) != CEnumerator.ReturnCode.Successful)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Link, 26, null, 1),
						"", -1, -1, "", 1, null, CEnumerator.MessageType.Infomational);
					// A failed execution posts Link message 26 and returns the initial Error.
					return leRet;
				}

				// A validation warning is passed on to the caller even though the update ran.
				if (leRetValidInput == CEnumerator.ReturnCode.ValidationInputWarning)
				{
					leRet = CEnumerator.ReturnCode.ValidationInputWarning;
				}
				else
				{
					leRet = CEnumerator.ReturnCode.Successful;
				}
			}
			catch (Exception ex)
			{
				// The exception text becomes the parameter of Link message 1. leRet is still Error
				// here, because it is only set after a successful execution.
				loMessageParams = new List<string>();
				loMessageParams.Add(ex.Message);
				moBaton.Messages.Add(
					CMsgManager.GetMessage(CEnumerator.Modules.Link, 1, loMessageParams, 1),
					"", -1, -1, "", 1, null, CEnumerator.MessageType.Infomational);
			}
			finally
			{
				// finally also runs on the early returns, so every begin diagnosis is paired with
				// an end.
				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodEnd);
				loDiag = null;
				loDB = null;
				loDs = null;
				loSQLS = null;
				loMessageParams = null;
				loLinkObjectIdList = null;
			}
			return leRet;
		}

		/// <summary>
		/// Builds a single INPUT_MAIN table with PROCESS_ID as the primary key, so the DataTable
		/// rejects a second row with the same PROCESS_ID. There is no catch, so an exception from
		/// AddInputDataColumn propagates after the end diagnosis.
		/// </summary>
		private DataSet GetSchemaAccessLink()
		{
			var loDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			DataSet loDs = new DataSet();
			DataTable loTable = null;

			try
			{
				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodBegin);

				CTools loTools = new CTools(ref moBaton);

				loTable = new DataTable();
				loTable.TableName = "INPUT_MAIN";

				loTools.AddInputDataColumn(ref loTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Text, true, true);
				loTools.AddInputDataColumn(ref loTable, "LINK_ID", CEnumerator.DBManager.DataTypes.Text, false, false);
				loTools.AddInputDataColumn(ref loTable, "RECIPIENT", CEnumerator.DBManager.DataTypes.Memo, true, false);
				loTools.AddInputDataColumn(ref loTable, "OTP", CEnumerator.DBManager.DataTypes.Text, true, false);

				loDs.Tables.Add(loTable);
				loDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodEnd);
				loDiag = null;
				loTable = null;
			}
			return loDs;
		}

		/// <summary>
		/// Returns Error with Link message 2 when there is no DataSet or it has no tables. It
		/// returns Successful only when ValidateInputDataTable reports true for INPUT_MAIN and the
		/// two comma-separated field lists.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataAccessLink(DataSet oDsInput)
		{
			var loDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode leRet = CEnumerator.ReturnCode.Error;
			String lsRequiredInputFields = String.Empty;
			String lsInputFields = String.Empty;
			String lsTableName = String.Empty;
			List<CMessage> loMsgs = null;
			List<string> loMsgParams = null;

			try
			{
				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodBegin);

				if (oDsInput == null || oDsInput.Tables.Count < 1)
				{
					moBaton.Messages.Add(
					CMsgManager.GetMessage(CEnumerator.Modules.Link, 2, null, 1),
					"", -1, -1, "", 1, null, CEnumerator.MessageType.Infomational);
					return leRet;
				}

				CTools loTools = new CTools(ref moBaton);

				loMsgs = new List<CMessage>();
				lsTableName = "INPUT_MAIN";
				lsRequiredInputFields = "PROCESS_ID,LINK_ID,RECIPIENT,OTP";
				lsInputFields = "PROCESS_ID,LINK_ID";

				if (loTools.ValidateInputDataTable(CEnumerator.Modules.Link, ref loMsgs,
					ref oDsInput,
					lsTableName,
					lsRequiredInputFields,
					lsInputFields))
				{
					leRet = CEnumerator.ReturnCode.Successful;
				}
			}
			catch (Exception ex)
			{
				loMsgParams = new List<string>();
				loMsgParams.Add(ex.Message);
				moBaton.Messages.Add(
					CMsgManager.GetMessage(CEnumerator.Modules.Link, 1, loMsgParams, 1),
					"", -1, -1, "", 1, null, CEnumerator.MessageType.Infomational);
			}
			finally
			{
				// Messages gathered by ValidateInputDataTable are appended here, so they are kept
				// on every path. After an exception, they follow the exception's own message.
				if (loMsgs != null && loMsgs.Count > 0)
				{
					moBaton.Messages.AddRange(loMsgs);
				}

				loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ObjectMethodEnd);
				loMsgs = null;
				loDiag = null;
				loMsgParams = null;
			}
			return leRet;
		}
	}
}
