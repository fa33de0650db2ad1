/*
 * Turns one request DataSet into a batch of SQL statements that remove, add and update one order's
 * transmittal types and their related rows, then sends the batch in a single ExecuteSQL call. The
 * order id comes from INPUT_MAIN. After the shape check and ValidateManageTranstype pass, the
 * optional input tables are visited in a fixed sequence: types, mail templates, auto-numbering
 * values, distribution options, then exchange origins, each appending to one shared statement
 * list. While building, the method reads the database through the same CDBManager to fill in
 * missing aging days and numbering templates, and takes new ids from GetNextId, but the statements
 * it builds are sent together at the end. EscapeTranstypeText doubles quotes in codes and
 * ToTranstypeNumber normalises numeric keys, throwing on bad input; the catch reports any
 * exception through moBaton.Messages and the method returns FAIL.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
	/// <summary>
	/// This class is used to perform Project related operations.
	/// </summary>

	public partial class CProjects
	{
		/// <summary>
		/// Applies every requested change to one order's transmittal types as one batch of SQL. The
		/// input names its tables by operation (REMOVE_/ADD_/UPDATE_ for types, mail templates,
		/// auto-numbering blocks, distribution options and exchange origins), and each table is
		/// optional. Returns SUCCESS, FALSE when nothing was requested, or FAIL.
		/// </summary>
		public CEnumerator.ReturnCode ManageTranstype(DataSet oDsInput)
		{
			// Instantiate the diagonostic object
			CDiagnostics oWDiagnosis = new CDiagnostics(ref moBaton);
			// Created only after the input checks and validation pass. This one instance serves
			// the aging and template lookups made while statements are built, and the final
			// ExecuteSQL.
			CDBManager oCDBM = null;
			// Return Value
			CEnumerator.ReturnCode nReturnValue = CEnumerator.ReturnCode.FAIL;
			// Temporary Variables
			DataSet oDSNew = null;
			// Receives the two-table result of the aging lookup for ADD rows that carry no
			// AGING_DAYS. It is replaced for each such row, so one row's result is never read for
			// the next.
			DataSet oDSGot = null;
			// Used only in the catch block, to carry the exception message into the message
			// lookup.
			List<string> oList = null;
			// Reassigned to a fresh list wherever a statement needs positional parameters. GetSQL
			// is handed the list as built, and the removal path appends to it after use, so
			// sharing one list between rows would leak values.
			List<string> oListParams = null;
			// The batch, appended in section order and executed in that order. Its count also
			// decides between returning FALSE and attempting execution.
			List<string> oListSQL = null;
			// Holds the two lookup queries for a derived aging value. The order in which they are
			// added fixes which result table is the master lookup (0) and which is the order
			// lookup (1).
			List<string> oAgingSQLPieces = null;

			// Holds the SET clause text from GetSetStatement. It is reused by the type updates and
			// by the auto-numbering block updates.
			string szData = string.Empty;
			// -1 marks that no aging was found. It is reset to -1 before each lookup so a previous
			// row's aging never carries over to the next ADD row.
			int nAging = -1;
			// Starts at -1 and is overwritten by the TryParse of INPUT_MAIN's ORDER_ID. Every
			// statement below uses this single value, so one call only ever touches one order.
			int nOrderId = -1;
			// Numbering template for each added auto-numbering block. It is reset per row and
			// filled from the request tables or, failing those, from the database.
			int nTemplateBlkId = -1;
			// Holds a newly reserved id for both mail-template rows and auto-numbering block rows.
			// Each use takes a new id from GetNextId before its row's parameters are built.
			int nBlkReserveId = -1;

			// Everything from the input checks to execution runs inside this try. Any exception
			// becomes FAIL with a message, including a column missing from an input table or an
			// unparsable key.
			try
			{
                oWDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CLASS_ENTRY);
				// Step - 1 - Verify that the number of tables and the rows input is good for us.
				// The DataSet will contain the INPUT table and also the input values. So we check
				// against atleast four tables present.
				if (oDsInput == null || oDsInput.Tables.Count < 4 || 
					oDsInput.Tables.Contains("INPUT_MAIN") == false || 
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || 
					int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderId) == false)
				{
					// Thrown inside the try, so the catch records the message and the method
					// returns FAIL.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessages.INSUFFICIENT_INPUT, null, 1));
				}

				// Step - 2 - Validate Input
				if (ValidateManageTranstype(oDsInput) == CEnumerator.ReturnCode.FAIL)
				{
					// Validation failure returns FAIL before any statement is built.
					return nReturnValue;
				}

				// The batch list is created only after validation succeeds, so the early
				// validation return leaves no list or database object behind.
				oListSQL = new List<string>();
				// A single CDBManager bound to the shared baton serves every read made during
				// building and the final ExecuteSQL.
				oCDBM = new CDBManager(ref moBaton);

				// Removals are queued before adds and updates. The list is executed in the order
				// it is built, so a code removed and added in one request is deleted first and
				// then inserted.
				if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE") && oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count > 0)
				{
					// Each removed code clears its transmittal records, documents, blocks,
					// references, files, markups, reserves, release history, seals and outgoing
					// mail for this order.
					for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count; i ++)
					{
						// A new list per removed code is required because two more parameters are
						// appended after the ninth delete. Reusing one list across rows would hand
						// the second row six parameters and the third eight.
						oListParams = new List<string>();
						oListParams.Add(nOrderId.ToString());
						// Example: for order 7 and code A'B the list is ["7", "A''B"] for each of
						// the nine transmittal deletes that follow.
						oListParams.Add(EscapeTranstypeText(oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString()));

						// The same two-element list feeds all nine transmittal deletes, queued in
						// this fixed sequence. Each removed code adds eleven statements, so three
						// removed codes queue 33.
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_TYPES_ALL, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOCS_BLKS, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOCS, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOC_REFERENCE, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_FILES, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOC_MARKUP, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOC_RESERVE, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_RELEASE_HISTORY, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_DOC_SEAL, oListParams));
						// The order and code parameters are extended only after the nine
						// transmittal deletes are built. Those deletes take two parameters, while
						// the outgoing-mail deletes also need the owning control tables for types
						// and docs.
						oListParams.Add(((int)CEnumerator.ControlTables.ORDER_TRANSMITTAL_TYPES).ToString());
						oListParams.Add(((int)CEnumerator.ControlTables.ORDER_TRANSMITTAL_DOCS).ToString());
						// The two outgoing-mail deletes come from the COMMON module rather than
						// BIZLOGIC. They receive all four parameters: order id, escaped code, and
						// the two control-table identifiers appended above.
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CSQLManager.QueryIDs.COMMON_DEL_OUTGOING_MAIL_ADDRESS, oListParams));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CSQLManager.QueryIDs.COMMON_DEL_OUTGOING_MAIL_ATTACH, oListParams));
					}
				}

				// Each ADD row becomes one insert into ORDER_TRANSMITTAL_TYPES, generated from a
				// per-row parameter set.
				if (oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count; i ++)
					{
						// A new parameter set is created per row so that values from a previous
						// row never reach the next statement.
						oDSNew = new DataSet();
						// The order always comes from INPUT_MAIN, never from the ADD row. Every
						// column named below must exist in the ADD table: DataRow's string indexer
						// throws for an unknown column, and the catch then returns FAIL for the
						// whole batch.
						CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						// The code reaches MakeParm as given, while the delete and update paths
						// pass it through EscapeTranstypeText before handing it to GetSQL.
						CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// These columns are added for every row without an emptiness test. A
						// DBNull value reaches MakeParm as an empty string, because
						// DBNull.ToString() returns empty.
						CSQLManager.MakeParm(ref oDSNew, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["NUM_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "REV_REQ_EXT_AGENCY_DOCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REV_REQ_EXT_AGENCY_DOCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "IS_CLIENT_DOC_NO_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["IS_CLIENT_DOC_NO_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "CONVERT_RPT_TO_PDF", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["CONVERT_RPT_TO_PDF"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["START_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// LAST_GENERATED_NO is passed as a STRING parameter, unlike
						// START_SERIAL_NO just above, which is a NUMBER.
						CSQLManager.MakeParm(ref oDSNew, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["LAST_GENERATED_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "IS_LCS_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["IS_LCS_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["DISTR_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "OVERRIDE_DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["OVERRIDE_DISTR_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// The input column REQ_MAIL_ATTACH_DISTR_USERS maps to the parameter name
						// REQ_MAIL_ATTCH_DISTR_USERS. The update path uses the same pair, so
						// renaming either side means changing both places.
						CSQLManager.MakeParm(ref oDSNew, "REQ_MAIL_ATTCH_DISTR_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REQ_MAIL_ATTACH_DISTR_USERS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ROUTE_ON_RELEASE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "FILTER_RESOURCES", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["FILTER_RESOURCES"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "REPORT_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REPORT_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["TRANS_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Optional settings are added only when present and non-empty. A missing
						// value leaves the column out of the insert rather than inserting NULL or
						// an empty string.
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "CAN_OVERRIDE_DISTRIBUTION_LIST", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTOMATIC_LIVE_COMMENTS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTOMATIC_LIVE_COMMENTS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "AUTOMATIC_LIVE_COMMENTS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTOMATIC_LIVE_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REF_DOC_DET_IN_COVERSHEET"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REF_DOC_DET_IN_COVERSHEET"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "REF_DOC_DET_IN_COVERSHEET", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["REF_DOC_DET_IN_COVERSHEET"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "SEND_MAILS_IN_BCC", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// AGING_DAYS is checked without a DBNull test because DBNull.ToString() is
						// empty, so DBNull also takes the fallback branch.
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AGING_DAYS"].ToString().Length > 0)
						{
							// Any non-empty AGING_DAYS text is passed on as given, with no lookup.
							// It is not parsed or range-checked here.
							CSQLManager.MakeParm(ref oDSNew, "AGING_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AGING_DAYS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						}
						else
						{
							// When no aging is given, it is looked up in two places. The first is
							// the master transmittal type for this code; the second is this
							// order's existing transmittal types. The first non-empty value found
							// wins.
							nAging = -1;
							// A new piece list per row keeps exactly two queries in each GetData
							// call, which the result-table indexes below depend on.
							oAgingSQLPieces = new List<string>();
							oListParams = new List<string>();

							// The master lookup is keyed by the escaped code alone, without the
							// order id.
							oListParams.Add(EscapeTranstypeText(oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString()));
							oAgingSQLPieces.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CSQLManager.QueryIDs.PRJ_GET_TRANSMITTALTYPE_BY_TRANSTYPECD, oListParams), "AGING_DAYS"));
							oListParams = new List<string>();
							// The order lookup is given only the order id, and the code below
							// reads Rows[0] of its result. The fallback aging therefore comes from
							// the first row returned for the order, whatever code that row belongs
							// to.
							oListParams.Add(nOrderId.ToString());
							oAgingSQLPieces.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_GET_ORDER_TRANSMITTAL_TYPES, oListParams), "AGING_DAYS"));
							// Assigned so oDSGot is not null before GetData runs; the GetData
							// result then replaces it.
							oDSGot = new DataSet();
							if (oAgingSQLPieces.Count > 0)
							{
								// The two pieces run together, and the result tables are read in
								// the same order the pieces were added: table 0 is the master
								// lookup and table 1 is the order lookup.
								oDSGot = oCDBM.GetData(oAgingSQLPieces, false);

								// With fewer than two result tables neither source is read, nAging
								// stays -1, and the row gets no AGING_DAYS.
								if (oDSGot != null && oDSGot.Tables.Count > 1)
								{
									// Only Rows[0] of the master result is consulted. A row whose
									// AGING_DAYS is empty counts as no value, and the order table
									// is tried instead.
									if (oDSGot.Tables[0] != null && oDSGot.Tables[0].Rows.Count > 0 && oDSGot.Tables[0].Rows[0]["AGING_DAYS"].ToString().Length > 0)
									{
										// Example: the master returns 14, so nAging becomes 14 and
										// the order table is not consulted. If the master value is
										// non-empty but not numeric, TryParse sets nAging to 0 and
										// the order table is still skipped, because this branch
										// was taken.
										int.TryParse(oDSGot.Tables[0].Rows[0]["AGING_DAYS"].ToString(), out nAging);
									}
									else if (oDSGot.Tables[1] != null && oDSGot.Tables[1].Rows.Count > 0 && oDSGot.Tables[1].Rows[0]["AGING_DAYS"].ToString().Length > 0)
									{
										// Reached only when the master lookup had no row or an
										// empty AGING_DAYS. For example, an empty master value and
										// an order row holding 21 give nAging 21.
										int.TryParse(oDSGot.Tables[1].Rows[0]["AGING_DAYS"].ToString(), out nAging);
									}
								}
							}
							// A derived aging is written only when it is positive. Otherwise
							// AGING_DAYS is omitted and the database default applies.
							if (nAging > 0)
							{
								CSQLManager.MakeParm(ref oDSNew, "AGING_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, nAging.ToString(), CEnumerator.DBManager.DBOperators.Other);
							}
						}
						// The remaining optional settings follow the same present-and-non-empty
						// rule as those before the aging block. A missing value leaves the column
						// out of the insert.
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "RELEASE_MAIL_MODE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "IS_TRANS_REPORT_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_TRANS_LCS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_TRANS_LCS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_DOC_WITH_TRANS_LCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_SAME_LCS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_SAME_LCS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_DOC_WITH_SAME_LCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// EMAIL_ADDRESS and EMAIL_PWD go in as STRING parameters; every other
						// optional setting in this block is a NUMBER.
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_PWD"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_PWD"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_PWD", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["EMAIL_PWD"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["DISTRIBUTION_LINK_EXPIRY_DAYS"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["DISTRIBUTION_LINK_EXPIRY_DAYS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "DISTRIBUTION_LINK_EXPIRY_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["DISTRIBUTION_LINK_EXPIRY_DAYS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"] != DBNull.Value && oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"].ToString(), CEnumerator.DBManager.DBOperators.Other);

						// The insert is generated from the parameter set, so only the columns
						// added above appear in it.
						oListSQL.Add(CSQLManager.GetSQL("ORDER_TRANSMITTAL_TYPES", oDSNew));
					}
				}

				// Each UPDATE row yields at most one UPDATE of ORDER_TRANSMITTAL_TYPES, matched by
				// code and order. TRANS_TYPE_CODE is never put in the SET clause, so an existing
				// type keeps its code.
				if (oDsInput.Tables.Contains("UPDATE_TRANS_TYPE") && oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count; i ++)
					{
						// A fresh parameter set per row keeps one row's columns out of another
						// row's SET clause. As in the add path, each column read below must exist
						// in the UPDATE table, or the indexer throws and the batch fails.
						oDSNew = new DataSet();
						// NUM_TEMPLATE_ID is always included, so an UPDATE row always produces a
						// SET clause, even when every other column is DBNull.
						CSQLManager.MakeParm(ref oDSNew, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["NUM_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Each column here has three states. Non-empty text sets the column to
						// that value. An empty string (not DBNull) clears it to NULL. DBNull
						// leaves the column out of the SET clause, so the stored value is kept.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REV_REQ_EXT_AGENCY_DOCS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "REV_REQ_EXT_AGENCY_DOCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REV_REQ_EXT_AGENCY_DOCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REV_REQ_EXT_AGENCY_DOCS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "REV_REQ_EXT_AGENCY_DOCS", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_CLIENT_DOC_NO_MANDATORY"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "IS_CLIENT_DOC_NO_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_CLIENT_DOC_NO_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_CLIENT_DOC_NO_MANDATORY"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "IS_CLIENT_DOC_NO_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CONVERT_RPT_TO_PDF"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "CONVERT_RPT_TO_PDF", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CONVERT_RPT_TO_PDF"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CONVERT_RPT_TO_PDF"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "CONVERT_RPT_TO_PDF", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						// This START_SERIAL_NO belongs to the transmittal type row. Auto-numbering
						// blocks carry their own START_SERIAL_NO, which is changed in the
						// UPDATE_TRANS_AUTO_GEN_VALUES section.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["START_SERIAL_NO"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["START_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["START_SERIAL_NO"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						// An empty LAST_GENERATED_NO is cleared with a null STRING parameter,
						// matching its STRING type in the insert.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["LAST_GENERATED_NO"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["LAST_GENERATED_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["LAST_GENERATED_NO"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_LCS_MANDATORY"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "IS_LCS_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_LCS_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_LCS_MANDATORY"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "IS_LCS_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["DISTR_OPTION"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["DISTR_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["DISTR_OPTION"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["OVERRIDE_DISTR_OPTION"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "OVERRIDE_DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["OVERRIDE_DISTR_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["OVERRIDE_DISTR_OPTION"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "OVERRIDE_DISTR_OPTION", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						// Uses the same input-to-parameter name mapping as the add path: the
						// REQ_MAIL_ATTACH_DISTR_USERS input feeds the REQ_MAIL_ATTCH_DISTR_USERS
						// parameter.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REQ_MAIL_ATTACH_DISTR_USERS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "REQ_MAIL_ATTCH_DISTR_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REQ_MAIL_ATTACH_DISTR_USERS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REQ_MAIL_ATTACH_DISTR_USERS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "REQ_MAIL_ATTCH_DISTR_USERS", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ROUTE_ON_RELEASE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ROUTE_ON_RELEASE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ROUTE_ON_RELEASE"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						// Unlike the add path, an empty AGING_DAYS here clears the column to NULL.
						// No master or order lookup is made on update.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AGING_DAYS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "AGING_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AGING_DAYS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AGING_DAYS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "AGING_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["FILTER_RESOURCES"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "FILTER_RESOURCES", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["FILTER_RESOURCES"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["FILTER_RESOURCES"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "FILTER_RESOURCES", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						// For this column an empty string does not clear the value: it writes 1.
						// DBNull still leaves the stored value unchanged.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", CEnumerator.DBManager.DataTypes.NUMBER, 1.ToString(), CEnumerator.DBManager.DBOperators.Other);
						// An empty string writes 0 rather than NULL. The same empty-means-0 rule
						// holds for CAN_OVERRIDE_DISTRIBUTION_LIST, RELEASE_MAIL_MODE and
						// IS_TRANS_REPORT_MANDATORY below.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "SEND_MAILS_IN_BCC", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["SEND_MAILS_IN_BCC"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "SEND_MAILS_IN_BCC", CEnumerator.DBManager.DataTypes.NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.Other);
						// REPORT_TEMPLATE_ID and TRANS_CATEGORY return to the empty-means-NULL
						// rule.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REPORT_TEMPLATE_ID"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "REPORT_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REPORT_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REPORT_TEMPLATE_ID"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "REPORT_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["TRANS_CATEGORY"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["TRANS_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["TRANS_CATEGORY"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "CAN_OVERRIDE_DISTRIBUTION_LIST", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["CAN_OVERRIDE_DISTRIBUTION_LIST"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "CAN_OVERRIDE_DISTRIBUTION_LIST", CEnumerator.DBManager.DataTypes.NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Only a non-empty value is written. Empty and DBNull both leave the
						// stored value unchanged, so this column cannot be cleared through this
						// path.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AUTOMATIC_LIVE_COMMENTS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "AUTOMATIC_LIVE_COMMENTS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AUTOMATIC_LIVE_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// REF_DOC_DET_IN_COVERSHEET follows the same set-only rule: empty and
						// DBNull both keep the stored value.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REF_DOC_DET_IN_COVERSHEET"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "REF_DOC_DET_IN_COVERSHEET", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["REF_DOC_DET_IN_COVERSHEET"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Both tests must pass, so this column is likewise set only from non-empty
						// text and is never cleared here.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"] != DBNull.Value && oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "RELEASE_MAIL_MODE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["RELEASE_MAIL_MODE"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "RELEASE_MAIL_MODE", CEnumerator.DBManager.DataTypes.NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "IS_TRANS_REPORT_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["IS_TRANS_REPORT_MANDATORY"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "IS_TRANS_REPORT_MANDATORY", CEnumerator.DBManager.DataTypes.NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Only DBNull is skipped here. An empty string is passed through as the
						// value itself and is not treated as a request to clear the column.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["DISTRIBUTION_LINK_EXPIRY_DAYS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "DISTRIBUTION_LINK_EXPIRY_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["DISTRIBUTION_LINK_EXPIRY_DAYS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_TRANS_LCS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_DOC_WITH_TRANS_LCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_SAME_LCS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_DOC_WITH_SAME_LCS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE is also set-only; empty and
						// DBNull leave it as stored.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// EMAIL_ADDRESS and EMAIL_PWD each have the three states independently. An
						// empty value nulls that column alone, so one can be cleared while the
						// other is kept.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_ADDRESS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_PWD"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_PWD", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_PWD"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["EMAIL_PWD"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "EMAIL_PWD", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.Other);
						// Like the link-expiry columns above, only DBNull is skipped here; empty
						// text is passed as the value.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK is read only in this update
						// path. The add path never sets it, so the insert for a new type leaves it
						// out.
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);
						if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"].ToString().Length > 0)
							CSQLManager.MakeParm(ref oDSNew, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						else if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["WRENCH_XCHANGE_ENABLED"] != DBNull.Value)
							CSQLManager.MakeParm(ref oDSNew, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.Other);

						// The statement is built only when the parameter set holds at least one
						// row of parameters.
						if (oDSNew != null && oDSNew.Tables.Count > 0 && oDSNew.Tables[0].Rows.Count > 0)
						{
							// The SET clause is built with the client's time zone, and the row is
							// matched by code and order.
							szData = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSNew);
							// The parameter order here is SET clause, escaped code, then order id,
							// which differs from the order-then-code list used by the removal
							// deletes.
							oListParams = new List<string>();
							oListParams.Add(szData);
							oListParams.Add(EscapeTranstypeText(oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString()));
							oListParams.Add(nOrderId.ToString());
							oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_UPD_ORDER_TRANSMITTAL_TYPES, oListParams));
						}
					}
				}

				// A mail-template removal is keyed by its own ORDER_TRANS_TYPE_MAIL_TMPL_ID alone;
				// neither the order nor the code is passed.
				if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE_MAIL_TMPL") && oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Count; i ++)
					{
						oListParams = new List<string>();
						// A malformed id here throws, which abandons the whole batch, not just
						// this row.
						oListParams.Add(ToTranstypeNumber(oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows[i]["ORDER_TRANS_TYPE_MAIL_TMPL_ID"]));
						oListSQL.Add (CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_TYPE_MAIL_TMPL, oListParams));
					}
				}

				// Each added template row records a newly reserved id, this order, the code, and
				// OPERATION_ID and MAIL_TMPL_ID as given.
				if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_MAIL_TMPL") && oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Count; i ++)
					{
						// A fresh id is reserved for every template row before its insert
						// statement is built.
						nBlkReserveId = GetNextId(CEnumerator.Project.Identifiers.ORDER_TRANS_TYPE_MAIL_TMPL_ID, 1);

						oDSNew = new DataSet();
						// The reserved id becomes the row's key. Ids are taken from GetNextId
						// during building, before the batch is executed.
						CSQLManager.MakeParm(ref oDSNew, "ORDER_TRANS_TYPE_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, nBlkReserveId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i]["OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i]["MAIL_TMPL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);

						oListSQL.Add(CSQLManager.GetSQL("ORDER_TRANS_TYPE_MAIL_TMPL ", oDSNew));
					}
				}

				// Block removals are keyed by BLK_RESERVE_ID alone and are queued before the block
				// updates and additions.
				if (oDsInput.Tables.Contains("REMOVE_TRANS_AUTO_GEN_VALUES") && oDsInput.Tables["REMOVE_TRANS_AUTO_GEN_VALUES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_AUTO_GEN_VALUES"].Rows.Count; i ++)
					{
						oListParams = new List<string>();

						oListParams.Add (ToTranstypeNumber(oDsInput.Tables["REMOVE_TRANS_AUTO_GEN_VALUES"].Rows[i]["BLK_RESERVE_ID"]));
						oListSQL.Add (CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANSMITTAL_AUTO_GEN_VALUES, oListParams));
					}
				}

				if (oDsInput.Tables.Contains("UPDATE_TRANS_AUTO_GEN_VALUES") && oDsInput.Tables["UPDATE_TRANS_AUTO_GEN_VALUES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["UPDATE_TRANS_AUTO_GEN_VALUES"].Rows.Count; i ++)
					{
						oDSNew = new DataSet();
						// START_SERIAL_NO is added unconditionally, even when empty, because no
						// emptiness or DBNull test is made here.
						CSQLManager.MakeParm(ref oDSNew, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_TRANS_AUTO_GEN_VALUES"].Rows[i]["START_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// Only START_SERIAL_NO can be changed on an existing block, which is
						// identified by its BLK_RESERVE_ID.
						szData = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSNew);
						oListParams = new List<string>();
						oListParams.Add(szData);
						// A non-numeric or DBNull BLK_RESERVE_ID throws in ToTranstypeNumber,
						// which abandons the whole batch.
						oListParams.Add(ToTranstypeNumber(oDsInput.Tables["UPDATE_TRANS_AUTO_GEN_VALUES"].Rows[i]["BLK_RESERVE_ID"]));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_UPD_ORDER_TRANSMITTAL_AUTO_GEN_VALUES, oListParams));
					}
				}

				// Added blocks are queued after the type inserts and updates, so they follow those
				// statements in the executed batch.
				if (oDsInput.Tables.Contains("ADD_TRANS_AUTO_GEN_VALUES") && oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows.Count; i ++)
					{
						// Reset per row so a template id found for one block never carries over to
						// the next block.
						nTemplateBlkId = -1;
						// The numbering template for a new auto-numbering block comes from this
						// same request first. The ADD row for the code is checked, then the UPDATE
						// row. This is needed because those rows are only queued in the batch and
						// are not yet in the database.
						if (oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0 &&
							oDsInput.Tables["ADD_TRANS_TYPE"].Select("TRANS_TYPE_CODE ='" + oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString().Replace("'", "''") + "'").Length > 0)
						{
							// Quotes in the code are doubled because the DataTable.Select filter
							// uses the same quoted-literal syntax.
							int.TryParse(oDsInput.Tables["ADD_TRANS_TYPE"].Select("TRANS_TYPE_CODE ='" + oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString().Replace("'", "''") + "'")[0]["NUM_TEMPLATE_ID"].ToString(), out nTemplateBlkId);
						}
						else if (oDsInput.Tables.Contains("UPDATE_TRANS_TYPE") && oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0 &&
							oDsInput.Tables["UPDATE_TRANS_TYPE"].Select("TRANS_TYPE_CODE ='" + oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString().Replace("'", "''") + "'").Length > 0)
						{
							// As with the ADD table, only the first matching row's NUM_TEMPLATE_ID
							// is used when several UPDATE rows share the code.
							int.TryParse(oDsInput.Tables["UPDATE_TRANS_TYPE"].Select("TRANS_TYPE_CODE ='" + oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString().Replace("'", "''") + "'")[0]["NUM_TEMPLATE_ID"].ToString(), out nTemplateBlkId);
						}

						// A value below 1 means no matching row was found or the template id did
						// not parse (TryParse leaves 0). Only then is the stored NUM_TEMPLATE_ID
						// of the order's transmittal type read from the database.
						if (nTemplateBlkId < 1)
						{
							oDSNew = new DataSet();
							// The database lookup reads the stored transmittal type by this order
							// and the block's code, not by any request row.
							CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
							CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
							oCDBM.GetFieldValue("ORDER_TRANSMITTAL_TYPES", "NUM_TEMPLATE_ID", ref nTemplateBlkId, oDSNew);
						}

						// Every added block gets its own newly reserved BLK_RESERVE_ID.
						nBlkReserveId = GetNextId(CEnumerator.Project.Identifiers.DOCUMENT_ORDER_BLOCK_RESERVE_ID, 1);

						oDSNew = new DataSet();
						// The block row combines a new reserve id, this order, the block's code,
						// the template id resolved above, and BLK_ID and START_SERIAL_NO from the
						// request row.
						CSQLManager.MakeParm(ref oDSNew, "BLK_RESERVE_ID", CEnumerator.DBManager.DataTypes.NUMBER, nBlkReserveId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						// nTemplateBlkId is written as it stands after the lookups; no test of its
						// value follows.
						CSQLManager.MakeParm(ref oDSNew, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, nTemplateBlkId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "BLK_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["BLK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows[i]["START_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						
						oListSQL.Add(CSQLManager.GetSQL("ORDER_TRANS_AUTO_GEN_VALUES ", oDSNew));
					}
				}

				if (oDsInput.Tables.Contains("REMOVE_TRANS_DISTRIBUTION_OPTION") && oDsInput.Tables["REMOVE_TRANS_DISTRIBUTION_OPTION"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_DISTRIBUTION_OPTION"].Rows.Count; i ++)
					{
						oListParams = new List<string>();
						oListParams.Add(nOrderId.ToString());
						oListParams.Add(EscapeTranstypeText(oDsInput.Tables["REMOVE_TRANS_DISTRIBUTION_OPTION"].Rows[i]["TRANS_TYPE_CODE"].ToString()));
						// A distribution option is identified by order, code and document type
						// together.
						oListParams.Add(ToTranstypeNumber(oDsInput.Tables["REMOVE_TRANS_DISTRIBUTION_OPTION"].Rows[i]["DOC_TYPE"]));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANS_DISTR_OPTIONS, oListParams));
					}
				}

				// Each added option stores the order, code, DOC_TYPE and NEED_REF_DOC as given.
				// Nothing here checks for an existing row first.
				if (oDsInput.Tables.Contains("ADD_TRANS_DISTRIBUTION_OPTION") && oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Count; i ++)
					{
						oDSNew = new DataSet();
						CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i]["DOC_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i]["NEED_REF_DOC"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						oListSQL.Add(CSQLManager.GetSQL("DISTRIBUTION_OPTION_ORDER ", oDSNew));
					}
				}

				// Each origin removal passes only the order id and the normalised ORIGIN_ID to its
				// query; no TRANS_TYPE_CODE is passed.
				if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN") && oDsInput.Tables["REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count; i ++)
					{
						oListParams = new List<string>();
						oListParams.Add(nOrderId.ToString());
						oListParams.Add(ToTranstypeNumber(oDsInput.Tables["REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows[i]["ORIGIN_ID"]));
						oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CSQLManager.QueryIDs.IU_DEL_ORDER_TRANS_TYPE_XCHANGE_ORIGIN, oListParams));
					}
				}

				// Each added origin row links this order, a code and an ORIGIN_ID taken from the
				// request.
				if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_EXCHANGE_ORIGIN") && oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count > 0)
				{
					for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count; i ++)
					{
						oDSNew = new DataSet();
						CSQLManager.MakeParm(ref oDSNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						CSQLManager.MakeParm(ref oDSNew, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows[i]["ORIGIN_ID"].ToString(), CEnumerator.DBManager.DBOperators.Other);
						oListSQL.Add(CSQLManager.GetSQL("ORDER_TRANS_TYPE_XCHANGE_ORIGIN", oDSNew));
					}
				}

				// An empty batch returns FALSE, which callers can tell apart from FAIL: nothing
				// was requested and nothing was executed.
				if (oListSQL.Count > 0)
				{
					// All queued statements go in one ExecuteSQL call. Any result other than
					// SUCCESS leaves the return value as FAIL.
					if (oCDBM.ExecuteSQL(oListSQL) == CEnumerator.ReturnCode.SUCCESS)
					{
						nReturnValue = CEnumerator.ReturnCode.SUCCESS;
					}
				}
				else
				{
					nReturnValue = CEnumerator.ReturnCode.FALSE;
				}
			}
			catch(Exception oException)
			{
				// Every exception, including parse failures on keys, is reported as a message and
				// the method returns FAIL. Because execution happens last, no partial batch has
				// been sent when such an exception occurs.
				oList = new List<string>();
				// Only the exception message is kept; the exception type and stack trace are not
				// passed on.
				oList.Add(oException.Message);

				// The message is appended to the baton's Messages list. This is the only error
				// detail the method leaves behind, because the return value is just FAIL.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessages.EXCEPTION, oList, 1));
			}
			finally
			{
				// Paired with the entry trace above, so the exit is logged on every path,
				// including early returns and exceptions.
				oWDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CLASS_EXIT);
				// References are released on every path; nothing is closed or disposed here.
				oWDiagnosis = null;
				oCDBM = null;
				oDSNew = null;
				oList = null;
				oListParams = null;
				oListSQL = null;
				oAgingSQLPieces = null;
				oDSGot = null;
			}

			// nReturnValue stays FAIL unless it was set explicitly. A validation failure, an
			// exception, or a non-SUCCESS result from ExecuteSQL all end here as FAIL.
			return nReturnValue;
		}

		/// <summary>
		/// Doubles single quotes so the text can sit inside a quoted SQL literal, so O'Brien
		/// becomes O''Brien. Null yields an empty string rather than throwing.
		/// </summary>
		private static string EscapeTranstypeText(string szValue)
		{
			// Example: null gives an empty string, "A'B" gives "A''B", and text without quotes is
			// returned unchanged.
			return szValue == null ? string.Empty : szValue.Replace("'", "''");
		}

		/// <summary>
		/// Normalises a numeric key before it is placed in SQL text: the value is parsed as a long
		/// and printed back, so " 0042 " becomes "42". Non-numeric text, DBNull (whose ToString is
		/// empty) and values beyond the long range all throw. The method's catch turns that into
		/// FAIL before any statement has run.
		/// </summary>
		private static string ToTranstypeNumber(object oValue)
		{
			// long.Parse with its default style accepts a leading sign, so "+7" becomes "7" and
			// "-3" stays "-3". A null argument throws on ToString before parsing is reached.
			return long.Parse(oValue.ToString().Trim()).ToString();
		}

	}
}
