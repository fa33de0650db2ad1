/*
 * Checks a proposed update to one document record before it is saved, and reports each rule it
 * breaks as a message in moBaton.Messages. It loads the stored record (the current revision, or a
 * given revision when CanModifyOldRevision is set) and returns a copy of it through oDsDocOld. It
 * then merges the changed input fields into a working copy, loDreDs, and sets unchanged input
 * cells to DBNull, so later checks can tell which fields changed. Security, workflow, revision,
 * date, folder, order, custom property, correspondence and transmittal rules then run against the
 * merged row and the stored snapshot. Most failures record a message and carry on, so one call can
 * report several problems; a few return at once, and any exception becomes message 1 with a
 * Failure result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;

using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;




namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only if every rule passes. oDsInput is changed in place: cells that
        /// match the stored record are cleared to DBNull. oDsDocOld is replaced with a fresh copy
        /// of the stored record as it was before the merge. CanModifyOldRevision selects the
        /// revision-specific lookup and the SPECIAL_OLD_REVISION_CHANGES permission in place of
        /// EDIT_PROPERTY, and it skips the originator-change workflow check.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateDocument(ref DataSet oDsInput, ref DataSet oDsDocOld, bool CanModifyOldRevision = false)
        {

            // The diagnostics object records entry here and exit in the finally block, so the exit
            // record is written on every path, including early returns and exceptions.
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);
            CTools moTools = null;
            // Holds the running result. Most checks below set it to Failure without returning, so
            // later checks still run and add their own messages; only the explicit returns end the
            // method early.
            int mnReturnCode = (int)CEnumerator.ReturnCode.Success;
            CWorkflow moWf = null;
            CSecurity moSecurity = null;
            CCustomProperties moCustomProperties = null;
            CUtility moUtilty = null;

            // The parsed identifiers start at -1, not 0, so "not read" can be told apart from a
            // real zero. int.TryParse overwrites its out value with 0 when parsing fails, so a
            // failed parse gives 0, not -1.
            int mnDocType = -1;
            int mnStatus = -1;
            int mnInternalDocStatus = -1;
            int mnFileID = -1;
            int mnVaultType = -1;
            CEnumerator.SecurityAccess meSecurityAccess = 0;

            int mnIs_Expedited = -1;
            int mnReceipt_Stage = -1;
            string strColNane = string.Empty;
            List<string> strParams = null;
            DataSet moDSTemp = null;
            CDBManager moDBManager = null;
            int mnInternalRev = -1;
            int mnSeriesId = -1;
            int mnDocRev = -1;
            DateTime dRevRcvDt;
            DateTime dCurrDate;
            DateTime dDocRcvdDt;
            int mnGenoKey = -1;
            int mnOldGenoKey = -1;
            int mnUserRevalidationThroughFolderNotification = -1;
            int mnGenoKeyOld = -1;
            int mnAutocadSpace = -1;
            int mnTemplateId = -1;
            // This value starts at 0 and nothing in the method changes it; it gates the
            // DOC_DESCRIPTION comparison further down.
            int mnDocNameCanOrig = 0;
            int mnUserVal = -1;
            int mnCustomPropertyGenoKey = -1;
            int mnVersion = -1;
            int mnArg = -1;
            int mnOrderId = -1;
            int mnOrderIdOld = -1;
            // Reassigned from each linked revision row during the order-restriction check; the
            // starting value is never read.
            int mnLinkedOrderId = 1;
            List<int> objectIds = null;
            List<int> orderIds = null;
            string msColName = string.Empty;
            bool isOriginatorUpdated = false;
            bool mbSkipEditCustoms = false;
            bool mbSecurity = false;
            bool mbEdit = false;
            bool mbMetaDataModified = false;
            bool mbValidateReciveBackOn = false;
            List<string> msCustomMsg = null;
            DataSet moWfDS = null;
            DataSet moDocInfo = null;
            DataTable idrDt = null;
            DataSet moDSSecurity = null;
            DataSet moApprStatDS = null;
            DataSet loDreDs = null;
            DataSet oCustDs = null;
            DataSet dsTemp2 = null;
            DataSet moOrderDS = null;
            DataSet moMultipleDocSeriesMust = null;
            DataSet moDocInputDS = null;
            DataSet moSecurityDS = null;
            DataRow[] oarrDataRow = null;
            DataRow[] drOrderRows = null;
            DataRow dr = null;
            // Shared scratch dates reused by several comparisons. TryParse sets them to
            // DateTime.MinValue when the text is empty or does not parse.
            DateTime newDate = System.DateTime.Now;
            DateTime oldDate = System.DateTime.Now;
            List<string> msModParams = null;

            string strMsg = string.Empty;
            string strLogMsg = string.Empty;
            bool mbValidateProperties = false;
            bool mbValidateCommentStatus = false;
            bool mbIsdocFlagedIN = false;
            bool mbValidateNewAppStsCode = false;
            bool mbValidateNewUsrRevValue = false;
            // Starts true and is cleared as soon as any field outside the approval-status group is
            // found to differ. A change made only to those status fields can then skip the
            // EDIT_PROPERTY permission check.
            bool mbStatusOnlyChange = true;
            bool mbUpdateASCOnly = false;
            bool mbValidateNewUsrRevSeries = false;
            bool mbValidateNewUsrRevIndex = false;
            bool mbValidateNewUsrRevStatus = false;
            bool mbSkipSubmissionValidation = false;
            int mnIntRev = 0;
            int mnVersionNo = 0;
            int mnEnableDrive = -1;
            CMessage moMessage = null;
            CTransmittal cktransmittal = null;
            DataSet oCknMainUpdateCustomerWorkspaceDs = null;
            DataRow moDR = null;
            List<SQL> iobjSQL = null;
            int mnDocStatus = -1;
            int mnCurrentGenoKey = -1;

            try
            {
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // The input must hold an INPUT_MAIN table with at least one row. Only row 0 is
                // read anywhere below, so any extra rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This throw is caught by the method's own catch block, which turns it into
                    // message 1 and a Failure result rather than letting it reach the caller.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 2));
                }

                // check for any restricted/invalid Idocs
                else if ((int)this.ValidateDataUpdateDocument(oDsInput) == (int)CEnumerator.ReturnCode.Failure)
                {
                    // ValidateDataUpdateDocument is expected to have added its own messages, so
                    // this branch returns without adding one.
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    return ((CEnumerator.ReturnCode)mnReturnCode);
                }

                moTools = new CTools(ref moBaton);
                moDBManager = new CDBManager(ref moBaton);
                // Each optional switch counts only when its column exists and row 0 holds exactly
                // the text "1"; "true", "01" or an empty cell leave the switch off.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY") == true &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_METADATA_SECURITY"].ToString().Equals("1") == true)
                {
                    // mbEdit on its own only skips the property-restriction block below.
                    mbEdit = true;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") == true &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1") == true)
                {
                    // SKIP_EDIT_SECURITY is broader than SKIP_EDIT_METADATA_SECURITY. It also sets
                    // mbSecurity, which grants EDIT_PROPERTY, SPECIAL_OLD_REVISION_CHANGES and
                    // MAINTAIN_INTERNAL_REVISION access without a lookup.
                    mbSecurity = true;
                    mbEdit = true;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_UPDATE_ASC_SECURITY") == true &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_UPDATE_ASC_SECURITY"].ToString().Equals("1") == true)
                {
                    // When set, approval-status change detection is skipped and the update is
                    // always treated as more than a status-only change.
                    mbUpdateASCOnly = true;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUBMISSION_VALIDATION") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SUBMISSION_VALIDATION"].ToString().Equals("1"))
                {
                    // Only turns off the external agency transmittal checks near the end of the
                    // method.
                    mbSkipSubmissionValidation = true;
                }
                #region Constraints for the DOCUMENT
                // The document id is read from the first table by position, not by name. A blank
                // or non-numeric IDOC_ID gives 0, and later lookups will not find that id.
                int.TryParse(oDsInput.Tables[0].Rows[0]["IDOC_ID"].ToString(), out mnDocType);

                // Folder checks run only when the caller sent a GENO_KEY column. The stored key is
                // read first so the input can be compared with it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GENO_KEY") == true)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnDocType.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                    if ((int)moDBManager.GetFieldValue<int>("DOC_INFO", "GENO_KEY", ref mnCurrentGenoKey, moDSTemp) ==
                        (int)CEnumerator.ReturnCode.Failure)
                    {
                        // A failed read is reported, but the method continues with
                        // mnCurrentGenoKey still -1. Any positive input key then counts as a
                        // folder change.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }

                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out mnGenoKey);
                    // The restricted-type check runs when the folder changes, or when
                    // correspondence data is present even if the folder is the same. The
                    // Tables.Count guard stops the correspondence table being looked up when only
                    // INPUT_MAIN exists.
                    if (mnGenoKey != mnCurrentGenoKey || (oDsInput.Tables.Count>1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0))
                    {
                        // Only a positive document id and a positive folder key are checked. A
                        // restricted result ends the method, and message 419 or 420 tells the
                        // correspondence case apart from a plain document.
                        if (mnDocType > 0 && mnGenoKey > 0 && IsRestrictedFileType(mnDocType, 0, mnGenoKey, (int)CEnumerator.Document.DocumentType.FILE))
                        {
                            if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 419));
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 420));
                            }
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            return ((CEnumerator.ReturnCode)mnReturnCode);
                        }
                    }
                }

                // When the caller leaves INT_REV_NO blank, the revision stored in DOC_INFO is
                // used. mnVersion then picks the revision for old-revision edits, custom property
                // checks and the order-restriction filter.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString().Length == 0)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnDocType.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                    if ((int)moDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref mnVersion, moDSTemp) ==
                        (int)CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out mnVersion);
                }
                #endregion
                #region Find the Document for comparing
                // Builds the lookup batch for the stored record. The first query returns the main
                // row and the second returns correspondence data, and the two results are renamed
                // to match the input table names.
                loDreDs = new DataSet();
                strParams = new List<string>();
                strParams.Add(mnDocType.ToString());
                iobjSQL = new List<SQL>();

                // Both queries share the same parameter list. In the old-revision case
                // GET_DOCUMENT_INFO therefore also gets the revision number as a second parameter.
                if (!CanModifyOldRevision)
                {
                    iobjSQL.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_8_DOCUMENT, (int)CEnumerator.Document.SQL.FIND_DOCUMENT_BY_DOCID),
                        Parameter = strParams
                    });
                }
                else
                {
                    strParams.Add(mnVersion.ToString());
                    iobjSQL.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_8_DOCUMENT, (int)CEnumerator.Document.SQL.FIND_DOCUMENT_VERSION),
                        Parameter = strParams
                    });
                }

                iobjSQL.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_8_DOCUMENT, (int)CEnumerator.Document.SQL.GET_DOCUMENT_INFO),
                    Parameter = strParams
                });
                loDreDs = moDBManager.GetData(iobjSQL, false);
                // Fewer than two result tables or no main row means the document (or the requested
                // revision) was not found. Messages 258 and 189 are joined into one message with
                // error code 189, and the method returns.
                if (loDreDs == null || loDreDs.Tables.Count < 2 || loDreDs.Tables[0].Rows.Count < 1)
                {
                    strMsg = CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258) + CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 189);
                    moMessage = new CMessage(strMsg);
                    moMessage.Code = CMsgManager.GetErrorCode(CEnumerator.Modules.BIZ_8_DOCUMENT, 189);
                    moBaton.Messages.Add(moMessage, "", -1, -1, String.Empty, 1);
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    return ((CEnumerator.ReturnCode)mnReturnCode);

                }

                loDreDs.Tables[0].TableName = "INPUT_MAIN";
                loDreDs.Tables[1].TableName = "INPUT_DOC_CORRESPONDENCE";
                // oDsDocOld is a deep copy taken before any merging, so it stays the unchanged
                // "before" snapshot that every later change test compares with.
                oDsDocOld = new DataSet();
                oDsDocOld = loDreDs.Copy();

                // Copies of these optional input tables are attached to the working set so
                // ValidateDocumentProperties, which receives loDreDs, can see recipients,
                // distribution file changes and links alongside the merged row.
                if (oDsInput.Tables.Contains("CORRESPONDENCE_RECIPIENTS"))
                {
                    idrDt = new DataTable();
                    idrDt = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Copy();
                    loDreDs.Tables.Add(idrDt);
                }
                if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"))
                {
                    idrDt = new DataTable();
                    idrDt = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Copy();
                    loDreDs.Tables.Add(idrDt);
                }
                if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"))
                {
                    idrDt = new DataTable();
                    idrDt = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Copy();
                    loDreDs.Tables.Add(idrDt);
                }
                if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_LINK"))
                {
                    idrDt = new DataTable();
                    idrDt = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Copy();
                    loDreDs.Tables.Add(idrDt);
                }
                if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_DELINK"))
                {
                    idrDt = new DataTable();
                    idrDt = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Copy();
                    loDreDs.Tables.Add(idrDt);
                }

                #endregion
                // Merge pass over every input column that also exists in the stored row, chosen by
                // the stored column's type. A changed value is written into loDreDs; an unchanged
                // or null value clears the input cell to DBNull. Input columns the stored row
                // lacks are left alone. IDOC_ID is never merged.
                moUtilty = new CUtility(ref moBaton);
                for (int dbcount = 0; dbcount < oDsInput.Tables["INPUT_MAIN"].Columns.Count; dbcount++)
                {
                    mnUserVal = -1;
                    msColName = oDsInput.Tables["INPUT_MAIN"].Columns[dbcount].ColumnName;

                    if (msColName != "IDOC_ID")
                    {
                        if (loDreDs.Tables["INPUT_MAIN"].Columns.Contains(msColName) == true)
                        {
                            // Dates are compared as text at minute precision. For example, an
                            // input of 10:15:40 against a stored 10:15:05 gives the same
                            // "dd-MM-yyyy HH:mm" string, so the change is ignored and the input
                            // cell is cleared.
                            if (loDreDs.Tables["INPUT_MAIN"].Columns[msColName].DataType == typeof(System.DateTime))
                            {
                                System.DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out newDate);
                                System.DateTime.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out oldDate);
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] == DBNull.Value || newDate.ToString("dd-MM-yyyy HH:mm") == oldDate.ToString("dd-MM-yyyy HH:mm"))
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Length > 0)
                                {
                                    // A changed date is converted from the caller's time zone
                                    // (moBaton.clientTimeZone) to server local time before it is
                                    // stored in the working row. The comparison above uses the
                                    // unconverted input value.
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = moUtilty.ConvertTimeZone(newDate, moBaton.clientTimeZone, TimeZoneInfo.Local);
                                }
                                else
                                {
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                            }
                            else if (loDreDs.Tables["INPUT_MAIN"].Columns[msColName].DataType == typeof(short) ||
                                loDreDs.Tables["INPUT_MAIN"].Columns[msColName].DataType == typeof(int) ||
                                    loDreDs.Tables["INPUT_MAIN"].Columns[msColName].DataType == typeof(long))
                            {
                                // For integer columns, a null or unchanged input is cleared,
                                // except for the four revision columns listed. Those keep their
                                // input values so the property-restriction block and the revision
                                // checks can still read them.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] == DBNull.Value)
                                {
                                    if (msColName != "USER_REV_SERIES_ID" &&
                                        msColName != "USER_REV_NO_INDEX" &&
                                        msColName != "INT_REV_NO" &&
                                        msColName != "REV_REQ_INTERNAL")
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                    }
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString() ==
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString())
                                {
                                    if (msColName != "USER_REV_SERIES_ID" &&
                                        msColName != "USER_REV_NO_INDEX" &&
                                        msColName != "INT_REV_NO"&&
                                        msColName != "REV_REQ_INTERNAL")
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                    }
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Equals(string.Empty) == true)
                                {
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                                else if (msColName == "USER_REV_NO_INDEX")
                                {
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Length > 0)
                                    {
                                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out mnUserVal);
                                        loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = mnUserVal;
                                    }
                                    else
                                    {
                                        loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = -1;
                                    }
                                }
                                else
                                {
                                    // A changed integer is stored as its parsed value. Text that
                                    // does not parse, such as "abc", is stored as 0.
                                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out mnUserVal);
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = mnUserVal;
                                }
                            }
                            else if (loDreDs.Tables[0].Columns[msColName].DataType == typeof(decimal))
                            {
                                // Both sides are parsed, and whatever fails to parse counts as 0,
                                // so a null input against a stored 0 counts as unchanged. The
                                // variable named oldNumber holds the parsed input value, and that
                                // is what gets written into the working row.
                                decimal oldNumber;
                                decimal newNumber;
                                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out oldNumber);
                                decimal.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out newNumber);

                                if (oldNumber == newNumber)
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] != DBNull.Value &&
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Length > 0)
                                {
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = oldNumber;
                                }

                            }
                            else if (loDreDs.Tables[0].Columns[msColName].DataType == typeof(double))
                            {
                                double oldNumber;
                                double newNumber;
                                double.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out oldNumber);
                                double.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString(), out newNumber);

                                if (oldNumber == newNumber )
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] != DBNull.Value &&
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Length > 0)
                                {
                                    loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = oldNumber;
                                }

                            }
                            else if (oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] == DBNull.Value ||
                              oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName].ToString() ==
                              loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString())
                            {
                                if (msColName != "USER_REV_NO_VALUE")
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName] = System.DBNull.Value;
                                }
                            }
                            else
                            {
                                // Any other difference, including an empty string against a stored
                                // value, replaces the stored value with the input object as is.
                                loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] = oDsInput.Tables["INPUT_MAIN"].Rows[0][msColName];
                            }
                        }
                    }
                }

                #region Manage Correspondence
                // The correspondence merge follows the same rules as the main-row merge, using row
                // 0 of each side, except that changed dates are stored without time-zone
                // conversion and changed text is stored as a string. The input's
                // INPUT_DOC_CORRESPONDENCE table is indexed directly here, so input without it
                // ends in the catch block.
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    for (int count = 0; count < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Columns.Count; count++)
                    {
                        mnUserVal = -1;
                        msColName = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[count].ColumnName;

                        if (loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Columns.Contains(msColName))
                        {
                            if (msColName != "IDOC_ID")
                            {
                                if (loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[msColName].DataType == typeof(System.DateTime))
                                {
                                    System.DateTime.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString(), out newDate);
                                    System.DateTime.TryParse(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString(), out oldDate);
                                    if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] == DBNull.Value || newDate.ToString("dd-MM-yyyy HH:mm") == oldDate.ToString("dd-MM-yyyy HH:mm"))
                                    {
                                        oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = System.DBNull.Value;
                                    }
                                    else if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString().Length > 0)
                                    {
                                        loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = newDate;
                                    }
                                    else
                                    {
                                        loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = System.DBNull.Value;
                                    }
                                }
                                else if (loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[msColName].DataType == typeof(short) ||
                                    loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[msColName].DataType == typeof(int) ||
                                    loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[msColName].DataType == typeof(long))
                                {
                                    if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] == DBNull.Value ||
                                        oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString() ==
                                        loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString())
                                    {
                                        oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = DBNull.Value;
                                    }
                                    else
                                    {
                                        int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString(), out mnUserVal);
                                        loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = mnUserVal;
                                    }
                                }
                                else if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] == DBNull.Value ||
                                    oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString() ==
                                    loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString())
                                {
                                    oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = System.DBNull.Value;
                                }
                                else
                                {
                                    loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][msColName].ToString();
                                }
                            }
                        }
                    }
                }
                #endregion

                // These flags are reset here, just before the status and security logic that sets
                // them.
                mbValidateProperties = false;
                mbValidateCommentStatus = false;
                mbIsdocFlagedIN = false;
                mbValidateNewAppStsCode = false;

                // Uses the merged status, so a status sent in the input takes effect here. A
                // registered document that already has a paper correspondence row in
                // DOC_CORRESPONDENCE cannot be edited, and the method stops with message 413.
                int.TryParse(loDreDs.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out mnDocStatus);
                if (mnDocStatus == (int)CEnumerator.Document.Status.REGISTERED)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnDocType.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref moDSTemp, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.CorrespondenceSource.PAPER).ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                    if (moDBManager.GetRowCount("DOC_CORRESPONDENCE", "IDOC_ID", moDSTemp) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 413));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        return ((CEnumerator.ReturnCode)mnReturnCode);
                    }
                }

                // Property-level restriction check, skipped when either edit-security switch is
                // set. It compares the proposed values with the rules returned for the user, the
                // folders and the orders involved.
                if (mbSecurity == false && mbEdit == false)
                {
                    if (moSecurity == null)
                    {
                        moSecurity = new CSecurity(ref moBaton);
                    }
                    // The old folder key comes from the snapshot and the new one from the merged
                    // row. When the input left GENO_KEY unchanged, the two are equal.
                    if (oDsDocOld.Tables[0].Rows[0]["GENO_KEY"] != DBNull.Value)
                    {
                        int.TryParse(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out mnOldGenoKey);
                    }
                    int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out mnGenoKey);

                    // The order id is read from the already-cleared input. For example, if the
                    // stored ORDER_ID is 7 and the merge cleared an unchanged 7 in the input,
                    // mnOrderId parses as 0 and only 7 goes into orderIds.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out mnOrderId);
                    if (oDsDocOld.Tables[0].Rows[0]["ORDER_ID"] != DBNull.Value)
                    {
                        int.TryParse(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out mnOrderIdOld);
                    }
                    objectIds = new List<int>();
                    // When the folder changes, both folders are checked: the new one (only if
                    // positive) first, then the old one. The old key is added even when it is -1.
                    // Example: a move from folder 12 to 15 gives [15, 12].
                    if (mnOldGenoKey != mnGenoKey) //keys are different so both has to be check bool restricted;
                    {
                        if (mnGenoKey > 0)
                        {
                            objectIds.Add(mnGenoKey);
                        }
                        objectIds.Add(mnOldGenoKey);
                    }
                    else
                        objectIds.Add(mnOldGenoKey);

                    orderIds = new List<int>();
                    // Only positive order ids are passed, so a document with no order on either
                    // side sends an empty list.
                    if (mnOrderId != mnOrderIdOld) //keys are different so both has to be check bool restricted;
                    {
                        if (mnOrderId > 0)
                        {
                            orderIds.Add(mnOrderId);
                        }
                        if (mnOrderIdOld > 0)
                        {
                            orderIds.Add(mnOrderIdOld);
                        }
                    }
                    else if (mnOrderIdOld > 0)
                    {
                        orderIds.Add(mnOrderIdOld);
                    }

                    // IsPropertyRestrictionEnabled fills moDSSecurity with the applicable
                    // restriction rules. The block runs only when restrictions apply to this user
                    // and these folders and orders.
                    if (moSecurity.IsPropertyRestrictionEnabled(CEnumerator.Objects.DOCUMENT,
                                           moBaton.msLoginName, ref moDSSecurity, orderIds, objectIds) && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {

                        // Builds the set of proposed values to test: a copy of the input main row
                        // without FETCH_MODE, with the correspondence row merged into the same
                        // table so its columns are checked too.
                        moDocInputDS = new DataSet();
                        idrDt = oDsInput.Tables["INPUT_MAIN"].Copy();
                        if (idrDt.Columns.Contains("FETCH_MODE"))
                        {
                            idrDt.Columns.Remove("FETCH_MODE");
                        }
                        moDocInputDS.Tables.Add(idrDt);
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                        {
                            idrDt = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Copy();
                            moDocInputDS.Tables[0].Merge(idrDt);
                        }


                        // Custom property values are added to the test set only when at least one
                        // rule targets a custom property and the input actually carries custom
                        // properties. A failure here is reported as 286, and the check goes on.
                        if (moDSSecurity.Tables[0].Select("PROPERTY_TYPE = " + (int)CEnumerator.ConfigurationGeneral.PropertyType.CUSTOM_PROPERTY).Length != 0)
                        {
                            if (oDsInput.Tables.Contains("DOCUMENT_CUSTOM_PROPERTY") && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                moCustomProperties = new CCustomProperties(ref moBaton);
                                if ((int)moCustomProperties.GetCustomPropertiesMetadataSecurity(CEnumerator.Objects.DOCUMENT, mnDocType, mnVersion, oDsInput, ref moDocInputDS) == (int)CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 286));
                                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                }
                            }
                        }
                        idrDt = null;
                        // These revision columns were kept in the input by the merge pass.
                        // Clearing them here when they match the snapshot stops unchanged revision
                        // values from being treated as attempted edits of restricted properties.
                        if (moDocInputDS.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["USER_REV_SERIES_ID"] = System.DBNull.Value;
                        }
                        if (moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_INDEX"] = System.DBNull.Value;
                        }
                        if (moDocInputDS.Tables[0].Rows[0]["INT_REV_NO"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["INT_REV_NO"] = System.DBNull.Value;
                        }
                        if (moDocInputDS.Tables[0].Rows[0]["REV_REQ_INTERNAL"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["REV_REQ_INTERNAL"] = System.DBNull.Value;
                        }
                        if (moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_VALUE"] = System.DBNull.Value;
                        }
                        if (moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString().Equals(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString()) == true)
                        {
                            moDocInputDS.Tables[0].Rows[0]["USER_REV_NO_STATUS"] = System.DBNull.Value;
                        }

                        // moSecurityDS receives one row for each violated restriction; an empty
                        // result means the proposed values pass.
                        moSecurity.ManagePropertyRestriction(CEnumerator.Objects.DOCUMENT, mnDocType, moDSSecurity, moDocInputDS, ref moSecurityDS);
                        if (moSecurityDS != null && moSecurityDS.Tables.Count > 0 && moSecurityDS.Tables[0].Rows.Count > 0)
                        {
                            // A single violation reports that row's own FAILURE text. Several
                            // violations are listed as their distinct display names, sorted and
                            // put in parentheses; for example "Title", "Title" and "Client Ref"
                            // become "(Client Ref,Title)" inside general message 39.
                            if (moSecurityDS.Tables[0].Rows.Count == 1)
                            {
                                strLogMsg = moSecurityDS.Tables[0].Rows[0]["FAILURE"].ToString();
                                msCustomMsg = new List<string>();
                                msCustomMsg.Add(strLogMsg);
                                moBaton.Messages.Add(strLogMsg);
                            }
                            else
                            {
                                //Distinct COLNAME 
                                String[] rowsdistinct = moSecurityDS.Tables[0].AsEnumerable().OrderBy(row => row.Field<string>("PROPERTY_DISP_NAME")).Select(row => row.Field<string>("PROPERTY_DISP_NAME") + (string.Empty)).Distinct().ToArray();
                                strLogMsg = "(" + string.Join(",", rowsdistinct) + ")";
                                msCustomMsg = new List<string>();
                                msCustomMsg.Add(strLogMsg);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_1_GENERAL, 39, msCustomMsg));
                            }
                            // Any restriction violation ends the method at once.
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            return ((CEnumerator.ReturnCode)mnReturnCode);
                        }
                    }
                }

                #region validated Document general property
                // General property validation runs on the merged working set and its attached
                // tables. A failure is recorded and checking continues.
                if ((int)this.ValidateDocumentProperties(loDreDs, false) == (int)CEnumerator.ReturnCode.Failure)
                {
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                }

                // The edit-permission check uses the merged INT_REV_NO and VERSION_NO, so it
                // applies to the revision being written.
                int.TryParse(loDreDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out mnIntRev);
                int.TryParse(loDreDs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out mnVersionNo);
                if (this.CanUserDoThisOperation(mnDocType, moBaton.msLoginName, CEnumerator.Document.Operations.EDIT_DOCUMENT, mnIntRev, mnVersionNo, CEnumerator.Document.DocumentType.DOCUMENT) == false)
                {
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                }

                #endregion
                #region validate initiator/recipient
                moWf = new CWorkflow(ref moBaton);
                moWfDS = new DataSet();
                // Records whether the user is an active participant in the document's workflow.
                // moWfDS keeps that workflow row for the receipt-stage exception below.
                if (moWf.IsActiveUser(mnDocType, CEnumerator.Objects.DOCUMENT, moBaton.msLoginName, ref moWfDS, false) == true)
                {
                    mbIsdocFlagedIN = true;
                }
                #endregion
                #region validate workflow and security
                // A fresh CSecurity replaces any instance created in the restriction block; all
                // remaining permission checks go through it.
                moSecurity = new CSecurity(ref moBaton);
                // Uses the snapshot status, so a document stored as end-of-life needs
                // EDIT_END_OF_LIFE_DOCUMENT, whatever status the input proposes.
                int.TryParse(oDsDocOld.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out mnStatus);
                if (mnStatus == (int)CEnumerator.Document.Status.EOL)
                {
                    meSecurityAccess = moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                       mnDocType,
                      CEnumerator.Document.Security.EDIT_END_OF_LIFE_DOCUMENT, moBaton.msLoginName,
                       false);
                    if (meSecurityAccess == CEnumerator.SecurityAccess.Granted)
                    {
                        mbValidateProperties = true;
                    }
                    else
                    {
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    if (mbUpdateASCOnly == false)
                    {
                        // Detects a change to any of the four approval-related fields: approval
                        // status code, client reference, receive-back date and revision-required
                        // flag. A field counts as changed when the merged value is not null and
                        // the snapshot value is null or differs after trimming. Checking stops at
                        // the first change found.
                        if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                        {
                            if (oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"] == DBNull.Value ||
                              ((oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"] != DBNull.Value) &&
                              (oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"].ToString().Trim() !=
                              loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim())))
                            {
                                mbValidateNewAppStsCode = true;
                            }
                        }

                        if (mbValidateNewAppStsCode == false && loDreDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                        {
                            if (oDsDocOld.Tables[0].Rows[0]["CLIENT_REF"] == DBNull.Value ||
                              ((oDsDocOld.Tables[0].Rows[0]["CLIENT_REF"] != DBNull.Value) &&
                              (oDsDocOld.Tables[0].Rows[0]["CLIENT_REF"].ToString().Trim() !=
                              loDreDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString().Trim())))
                            {
                                mbValidateNewAppStsCode = true;
                            }
                        }

                        if (mbValidateNewAppStsCode == false && loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                        {
                            if (oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"] == DBNull.Value ||
                              ((oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value) &&
                              (oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Trim() !=
                              loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim())))
                            {
                                mbValidateNewAppStsCode = true;
                            }
                        }
                        if (mbValidateNewAppStsCode == false && loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value)
                        {
                            if (oDsDocOld.Tables[0].Rows[0]["REV_REQ"] == DBNull.Value ||
                              ((oDsDocOld.Tables[0].Rows[0]["REV_REQ"] != DBNull.Value) &&
                              (oDsDocOld.Tables[0].Rows[0]["REV_REQ"].ToString().Trim() !=
                              loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Trim())))
                            {
                                mbValidateNewAppStsCode = true;
                            }
                        }

                        // Looks for a change in any other column apart from these eight. The first
                        // one found means the update is more than a status-only change, and the
                        // loop stops there.
                        for (int count = 0; count < loDreDs.Tables["INPUT_MAIN"].Columns.Count; count++)
                        {
                            if (loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("PROCESS_ID") == false &&
                                loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("IDOC_ID") == false &&
                                 loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("INT_REV_NO") == false &&
                                loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("APP_STAT_CODE") == false &&
                                loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("CLIENT_REF") == false &&
                                loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("RECIVE_BACK_ON") == false &&
                                loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("REV_REQ") == false &&
                                 loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Equals("APR_REQ_CODE") == false)
                            {
                                msColName = string.Empty;
                                msColName = loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString();
                                if (loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName] != DBNull.Value)
                                {
                                    if (oDsDocOld.Tables[0].Rows[0][msColName] == DBNull.Value ||
                                      ((oDsDocOld.Tables[0].Rows[0][msColName] != DBNull.Value) &&
                                      (oDsDocOld.Tables[0].Rows[0][msColName].ToString().Trim() !=
                                      loDreDs.Tables["INPUT_MAIN"].Rows[0][msColName].ToString().Trim())))
                                    {
                                        mbStatusOnlyChange = false;
                                        break;
                                    }
                                }
                            }

                        }

                    }
                    else
                    {
                        mbStatusOnlyChange = false;
                    }
                    // Custom property edits always count as more than a status-only change.
                    if (oDsInput.Tables.Contains("DOCUMENT_CUSTOM_PROPERTY") && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        mbStatusOnlyChange = false;
                    }
                    if (CanModifyOldRevision == false)
                    {
                        if (mbUpdateASCOnly == false)
                        {
                            // A changed approval field allows the limited "comment status" path
                            // only if CanAddApprovalStatusCode permits it for this document.
                            if (mbValidateNewAppStsCode == true && CanAddApprovalStatusCode(mnDocType) == true)
                            {
                                mbValidateCommentStatus = true;
                            }
                        }

                        // A status-only change, or the SKIP_EDIT_SECURITY switch, counts as
                        // granted without checking EDIT_PROPERTY.
                        if (mbSecurity == false && mbStatusOnlyChange == false)
                        {
                            meSecurityAccess = moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                              mnDocType,
                            CEnumerator.Document.Security.EDIT_PROPERTY, moBaton.msLoginName,
                             false);
                        }
                        else
                        {
                            meSecurityAccess = CEnumerator.SecurityAccess.Granted;
                        }
                        if (meSecurityAccess == CEnumerator.SecurityAccess.Granted)
                        {
                            mbValidateProperties = true;
                        }
                        else if (mbIsdocFlagedIN)
                        {
                            if (moWfDS != null && moWfDS.Tables.Count > 0 && moWfDS.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(moWfDS.Tables[0].Rows[0]["IS_EXTERNAL"].ToString(), out mnIs_Expedited);
                                int.TryParse(moWfDS.Tables[0].Rows[0]["RECEIPT_STAGE"].ToString(), out mnReceipt_Stage);
                            }
                            if (mnReceipt_Stage == 1 || mnIs_Expedited == 1)
                            {
                                mbValidateProperties = true;
                                if (meSecurityAccess != CEnumerator.SecurityAccess.Granted && moBaton.Messages != null && moBaton.Messages.Count > 0)
                                {
                                    // When the exception applies, the last message in
                                    // moBaton.Messages is removed.
                                    moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                                }
                            }
                            else
                            {
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                        else
                        {
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                    else
                    {
                        // Old-revision edits check SPECIAL_OLD_REVISION_CHANGES instead. A denial
                        // here sets no flag and does not change the return code.
                        if (mbSecurity == false)
                        {
                            meSecurityAccess = moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                              mnDocType,
                            CEnumerator.Document.Security.SPECIAL_OLD_REVISION_CHANGES, moBaton.msLoginName,
                            false);
                        }
                        else
                        {
                            meSecurityAccess = CEnumerator.SecurityAccess.Granted;
                        }

                        if (meSecurityAccess == CEnumerator.SecurityAccess.Granted)
                        {
                            mbValidateProperties = true;
                            if (mbValidateNewAppStsCode == true)
                            {
                                mbValidateCommentStatus = true;
                            }
                        }

                    }
                }
                // Runs only when an approval change was allowed but general property editing was
                // not. Any other column whose input text differs from the snapshot fails with
                // message 72 and ends the method.
                if (mbValidateCommentStatus == true && mbValidateProperties == false)
                {
                    for (int count = 0; count < loDreDs.Tables["INPUT_MAIN"].Columns.Count; count++)
                    {
                        strColNane = string.Empty;
                        strColNane = loDreDs.Tables["INPUT_MAIN"].Columns[count].ColumnName.ToString().Trim();
                        if (strColNane != "APP_STAT_CODE" &&
                            strColNane != "CLIENT_REF" &&
                            strColNane != "RECIVE_BACK_ON" &&
                            strColNane != "REV_REQ" &&
                            loDreDs.Tables["INPUT_MAIN"].Rows[0][count] != null && oDsDocOld.Tables[0].Columns.Contains(strColNane))
                        {

                            if (oDsDocOld.Tables[0].Rows[0][strColNane] == null ||
                             oDsInput.Tables["INPUT_MAIN"].Rows[0][strColNane].ToString().Trim() !=
                              oDsDocOld.Tables[0].Rows[0][strColNane].ToString().Trim())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 72));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                return ((CEnumerator.ReturnCode)mnReturnCode);
                            }
                        }

                    }
                }
                #endregion

                // The merged status decides which revision-series rule applies below.
                int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"].ToString(), out mnInternalDocStatus);

                // An approval change that cannot take the comment-status path fails whenever
                // messages have already been collected.
                if (mbValidateNewAppStsCode == true && mbValidateCommentStatus == false && moBaton.Messages != null &&
                    moBaton.Messages.Count > 0)
                {
                    //if approval status code has changed and thedoument cant add new status and document has other properties changed 
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                }

                #region Validate Aproval Status Code
                // A non-empty approval status code must exist in APPROV_STAT_MSTR (message 321).
                // It is then checked against the workflow task the document is currently in.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim().Equals(string.Empty) == false)
                {
                    moDSTemp = new DataSet();

                    CSQLManager.MakeParm(ref moDSTemp, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.CHAR, loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(),
                        CEnumerator.DBManager.DBOperators.Equals);
                    if (moDBManager.GetRowCount("APPROV_STAT_MSTR", "APP_STAT_CODE", moDSTemp) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 321));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }


                    moApprStatDS = new DataSet();
                    strParams = new List<string>();
                    msModParams = new List<string>();
                    strParams.Add(mnDocType.ToString());
                    // The two workflow queries return the current task of this object, with its
                    // approval status code, and the objects tied to that task's creator.
                    msModParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_7_WORKFLOW, (int)CEnumerator.Workflow.SQL.GET_OBJECT_IN_CURR_TASK_WF, strParams));
                    msModParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_7_WORKFLOW, (int)CEnumerator.Workflow.SQL.GET_TASK_CREATOR_OF_CURTASK, strParams));

                    moApprStatDS = moDBManager.GetData(msModParams, false);

                    if (moApprStatDS != null && moApprStatDS.Tables.Count > 0 && moApprStatDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(moApprStatDS.Tables[0].Rows[0]["TASK_ID"].ToString(), out mnArg);
                        // Fails with 161 when the current task has a workflow, the task's approval
                        // code differs from the new one, and the task also involves objects other
                        // than this document.
                        if (moWf.GetObjectWF(CEnumerator.Objects.TASK, mnArg, true) > 0 &&
                            moApprStatDS.Tables[0].Rows[0]["APP_STATUS_CODE"].Equals(loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString()) == false &&
                            moApprStatDS.Tables.Count > 1 && moApprStatDS.Tables[1].Rows.Count > 0 && moApprStatDS.Tables[1].Select("OBJECT_ID <> " + mnDocType.ToString()).Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 161));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                #endregion

                #region Validate Revision

                // Revision rules run only when REV_REQ changed. A NEW document that now requires a
                // revision needs the next index in its series; a DRAFT document that no longer
                // requires one needs the previous index. For example, with REV_NO_INDEX 3,
                // REV_SERIES_DTL_MSTR must hold index 4 or index 2 respectively; otherwise message
                // 59 is added.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["REV_REQ"] == DBNull.Value ||
                        ((oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value) &&
                        (loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Trim() !=
                        oDsDocOld.Tables[0].Rows[0]["REV_REQ"].ToString().Trim())))
                    {
                        int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString(), out mnDocRev);

                        int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out mnInternalRev);

                        int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out mnSeriesId);

                        moDSTemp = new DataSet();

                        CSQLManager.MakeParm(ref moDSTemp, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnSeriesId.ToString(),
                           CEnumerator.DBManager.DBOperators.Equals);
                        if (mnDocRev == (int)CEnumerator.Document.IsRevisionRequired.YES && mnInternalDocStatus == (int)CEnumerator.Document.Status.NEW)
                        {
                            CSQLManager.MakeParm(ref moDSTemp, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, (mnInternalRev + 1).ToString(),
                           CEnumerator.DBManager.DBOperators.Equals);
                            if (moDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", moDSTemp) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 59));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                        else if (mnDocRev == (int)CEnumerator.Document.IsRevisionRequired.NO && mnInternalDocStatus == (int)CEnumerator.Document.Status.DRAFT)
                        {
                            CSQLManager.MakeParm(ref moDSTemp, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, (mnInternalRev - 1).ToString(),
                           CEnumerator.DBManager.DBOperators.Equals);
                            if (moDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", moDSTemp) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 59));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }

                    }
                }
                #endregion
                #region Validate Receive back On
                // The receive-back date cannot be later than today as reported by moTools (message
                // 34), and it cannot be earlier than RELEASED_ON (message 35). Only the date parts
                // are compared; for example, a release on the 10th with receive-back on the 9th
                // fails.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim().Equals(string.Empty) == false)
                {

                    System.DateTime.TryParse(moTools.GetDate(CEnumerator.TimeAccuracy.Date), out dCurrDate);
                    System.DateTime.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), out dRevRcvDt);
                    if (dRevRcvDt.Date > dCurrDate.Date)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 34));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }

                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString().Trim().Equals(string.Empty) == false)
                    {
                        System.DateTime.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString(), out dDocRcvdDt);
                        if (dDocRcvdDt.Date > dRevRcvDt.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 35));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                #endregion

                #region Validate End of LIFE(EOL)

                // An end-of-life snapshot with a non-empty END_OF_LIFE in the merged row adds
                // message 41.
                if (mnStatus == (int)CEnumerator.Document.Status.EOL && loDreDs.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] != DBNull.Value)
                {
                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString().Trim().Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 41));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }


                #endregion

                // Decides whether the customer workspace must revalidate: it does when the
                // approval status code or the receive-back date changed.
                mbValidateReciveBackOn = false;

                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["APP_STAT_CODE"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim())))
                    {
                        mbValidateReciveBackOn = true;
                    }
                }

                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim())))
                    {
                        mbValidateReciveBackOn = true;
                    }
                }

                if (mbValidateReciveBackOn)
                {
                    // oldDate is taken from the cleared input and newDate from the merged row, so
                    // if the input's date was cleared as unchanged, oldDate is DateTime.MinValue.
                    System.DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), out oldDate);
                    System.DateTime.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), out newDate);

                    cktransmittal = new CTransmittal(ref moBaton);
                    oCknMainUpdateCustomerWorkspaceDs = new DataSet();
                    // CTransmittal supplies an empty schema that is filled with one row for this
                    // document. Failure to get the schema, or a failed validation, ends the method
                    // at once.
                    if ((int)cktransmittal.GetSchemaUpdateCustomerWorkSpace(ref oCknMainUpdateCustomerWorkspaceDs) == (int)CEnumerator.ReturnCode.Failure)
                    {

                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        return ((CEnumerator.ReturnCode)mnReturnCode);
                    }
                    moDR = oCknMainUpdateCustomerWorkspaceDs.Tables["INPUT_MAIN"].NewRow();
                    moDR["PROCESS_ID"] = 1;
                    moDR["OBJECT_ID"] = mnDocType;
                    moDR["OBJECT_TYPE"] = (int)CEnumerator.Objects.DOCUMENT;

                    // The row carries the merged receive-back date only when both the input and
                    // the merged values are non-empty and differ at minute precision; otherwise it
                    // carries DBNull, or keeps the column default when the merged value is empty.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim().Equals(string.Empty) == false)
                    {
                        if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim().Equals(string.Empty) == false)
                        {
                            if (newDate.ToString("dd-MM-yyyy HH:mm") != oldDate.ToString("dd-MM-yyyy HH:mm"))
                            {
                                moDR["RECIVE_BACK_ON"] = loDreDs.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString();
                            }
                            else
                            {
                                moDR["RECIVE_BACK_ON"] = System.DBNull.Value;
                            }
                        }
                    }
                    else
                    {
                        moDR["RECIVE_BACK_ON"] = System.DBNull.Value;
                    }

                    oCknMainUpdateCustomerWorkspaceDs.Tables["INPUT_MAIN"].Rows.Add(moDR);
                    // AcceptChanges commits the added row before it is handed to
                    // ValidateUpdateCustomerWorkspace.
                    oCknMainUpdateCustomerWorkspaceDs.AcceptChanges();
                    if ((int)cktransmittal.ValidateUpdateCustomerWorkspace(oCknMainUpdateCustomerWorkspaceDs) == (int)CEnumerator.ReturnCode.Failure)
                    {

                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        return ((CEnumerator.ReturnCode)mnReturnCode);
                    }

                }

                // Setting or changing END_OF_LIFE requires the MODIFY_END_OF_LIFE permission on
                // this document.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["END_OF_LIFE"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["END_OF_LIFE"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["END_OF_LIFE"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString().Trim())))
                    {
                        if (moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, mnDocType, CEnumerator.Document.Security.MODIFY_END_OF_LIFE, moBaton.msLoginName, false) !=
                            CEnumerator.SecurityAccess.Granted)
                        {
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }

                }

                #region Change Folder if META DATA has changed
                // Folder move checks run only when the merged row has a positive folder key. Any
                // difference from the old key marks the metadata as modified, which skips the
                // custom property checks later on.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] != DBNull.Value)
                {
                    int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out mnGenoKey);
                    if (oDsDocOld.Tables[0].Rows[0]["GENO_KEY"] != DBNull.Value)
                    {
                        int.TryParse(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out mnOldGenoKey);
                    }
                    if (mnGenoKey > 0)
                    {
                        if (mnGenoKey != mnOldGenoKey)
                        {
                            mbMetaDataModified = true;
                        }
                        // Moving from one stored folder to another needs ASSIGN_TO_FOLDER, checked
                        // against the new folder key.
                        if (oDsDocOld.Tables[0].Rows[0]["GENO_KEY"] != DBNull.Value &&
                            oDsDocOld.Tables[0].Rows[0]["GENO_KEY"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString().Trim())
                        {
                            if (moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                                mnGenoKey,
                                CEnumerator.Document.Security.ASSIGN_TO_FOLDER, moBaton.msLoginName, false) !=
                                CEnumerator.SecurityAccess.Granted)
                            {
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                            moDSTemp = new DataSet();
                            CSQLManager.MakeParm(ref moDSTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, mnGenoKey.ToString(),
                                                    CEnumerator.DBManager.DBOperators.Equals);
                            // GENO_CORRES is the correspondence mode of each folder. A read
                            // failure adds message 258 and leaves the value at -1.
                            if ((int)moDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "GENO_CORRES", ref mnUserRevalidationThroughFolderNotification, moDSTemp) ==
                                 (int)CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                            moDSTemp = new DataSet();
                            CSQLManager.MakeParm(ref moDSTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, mnOldGenoKey.ToString(),
                                                    CEnumerator.DBManager.DBOperators.Equals);
                            if ((int)moDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "GENO_CORRES", ref mnGenoKeyOld, moDSTemp) ==
                                (int)CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }


                            strParams = new List<string>();

                            // Both folders must use the same correspondence mode. For example, old
                            // mode NOTIFY_UNINTERRUPTED_WORKFORCE with a different new mode gives
                            // message 308, and any other mismatch gives 309.
                            if (mnGenoKeyOld == (int)CEnumerator.ConfigurationFolder.CorresPondenceMode.NOTIFY_UNINTERRUPTED_WORKFORCE &&
                                mnGenoKeyOld != mnUserRevalidationThroughFolderNotification)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 308));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                            else if (mnGenoKeyOld != mnUserRevalidationThroughFolderNotification)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 309));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }
                }
                #endregion


                #region update notification for any change in Properties
                // For current-revision edits, changes to identifying fields (document number,
                // client or vendor number, approval-required code, sheet number) or a folder move
                // count as originator updates, which are then checked against active workflow
                // tasks.
                if (CanModifyOldRevision == false)
                {
                    isOriginatorUpdated = false;
                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value)
                    {
                        if (oDsDocOld.Tables[0].Rows[0]["DOC_NO"] == DBNull.Value ||
                            ((oDsDocOld.Tables[0].Rows[0]["DOC_NO"] != DBNull.Value) &&
                            (oDsDocOld.Tables[0].Rows[0]["DOC_NO"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim())))
                        {
                            isOriginatorUpdated = true;
                            mbValidateNewUsrRevValue = true;
                        }
                    }

                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                    {
                        if (oDsDocOld.Tables[0].Rows[0]["CLIENT_DOC_NO"] == DBNull.Value ||
                            ((oDsDocOld.Tables[0].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value) &&
                            (oDsDocOld.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString().Trim())))
                        {
                            isOriginatorUpdated = true;
                        }
                    }

                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                    {
                        if (oDsDocOld.Tables[0].Rows[0]["VENDOR_DOC_NO"] == DBNull.Value ||
                            ((oDsDocOld.Tables[0].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value) &&
                            (oDsDocOld.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString().Trim())))
                        {
                            isOriginatorUpdated = true;
                        }
                    }

                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                    {
                        if (oDsDocOld.Tables[0].Rows[0]["APR_REQ_CODE"] == DBNull.Value ||
                            ((oDsDocOld.Tables[0].Rows[0]["APR_REQ_CODE"] != DBNull.Value) &&
                            (oDsDocOld.Tables[0].Rows[0]["APR_REQ_CODE"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString().Trim())))
                        {
                            isOriginatorUpdated = true;
                        }
                    }

                    if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] != null)
                    {
                        if (oDsDocOld.Tables[0].Rows[0]["SHEET_NO"] == null ||
                            ((oDsDocOld.Tables[0].Rows[0]["SHEET_NO"] != null) &&
                            (oDsDocOld.Tables[0].Rows[0]["SHEET_NO"].ToString().Trim() !=
                            loDreDs.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim())))
                        {
                            isOriginatorUpdated = true;
                            mbValidateNewUsrRevValue = true;
                        }
                    }

                    if (mnDocNameCanOrig == 1) //Is DOC Name is editable by Originator
                    {
                        if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] != null)
                        {
                            if (oDsDocOld.Tables[0].Rows[0]["DOC_DESCRIPTION"] == null ||
                                ((oDsDocOld.Tables[0].Rows[0]["DOC_DESCRIPTION"] != null) &&
                                (oDsDocOld.Tables[0].Rows[0]["DOC_DESCRIPTION"].ToString().Trim() !=
                                loDreDs.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString().Trim())))
                            {
                                isOriginatorUpdated = true;
                            }
                        }
                    }

                    // A folder key difference counts even when the folder block above did not run,
                    // as long as the two keys differ.
                    if (mnGenoKey != mnOldGenoKey)
                    {
                        isOriginatorUpdated = true;
                    }

                    if (isOriginatorUpdated)
                    {
                        strParams = new List<string>();
                        strParams.Add(mnDocType.ToString());
                        // GET_ACTIVE_WF_TASKS_OF_OBJECT returns rows with an IDOC_ID. If any id
                        // repeats, the update fails with 73. For example, ids 10, 10, 11 give 2
                        // distinct ids against 3 rows.
                        moDocInfo = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_7_WORKFLOW, (int)CEnumerator.Workflow.SQL.GET_ACTIVE_WF_TASKS_OF_OBJECT, strParams), false);
                        if (moDocInfo != null && moDocInfo.Tables.Count > 0 && moDocInfo.Tables[0].Rows.Count > 0)
                        {
                            if (moDocInfo.Tables[0].DefaultView.ToTable(true, "IDOC_ID").Rows.Count != moDocInfo.Tables[0].Rows.Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 73));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }
                }
                #endregion

                // The document's FILE_ID leads to its vault type, which the final ORDER_ID rule
                // uses. With no file the vault type stays -1.
                moDSTemp = new DataSet();
                CSQLManager.MakeParm(ref moDSTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnDocType.ToString(),
                     CEnumerator.DBManager.DBOperators.Equals);
                if ((int)moDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref mnFileID, moDSTemp) ==
                     (int)CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                }

                if (mnFileID > 0)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnFileID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if ((int)moDBManager.GetFieldValue<int>("FILE_INDEX", "VAULT_TYPE", ref mnVaultType, moDSTemp) ==
                         (int)CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }

                if (mbValidateNewUsrRevValue)
                {
                    int mnIsDummyDocNo = -1;
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnDocType.ToString(),
                         CEnumerator.DBManager.DBOperators.Equals);
                    if ((int)moDBManager.GetFieldValue<int>("DOC_INFO", "IS_DUMMY_DOC_NO", ref mnIsDummyDocNo, moDSTemp) ==
                         (int)CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }

                // A non-empty AUTOCAD_SPACE must be a defined value of
                // CEnumerator.Document.AutocadSpace. Unparsable text is tested as 0.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"].ToString().Trim().Equals(string.Empty) == false)
                {
                    int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"].ToString(), out mnAutocadSpace);
                    if (Enum.IsDefined(typeof(CEnumerator.Document.AutocadSpace), mnAutocadSpace) == false)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 322));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }

                // A positive template id must exist in TEMPLATE_HDR or TEMPLATE_HEADER. Message
                // 315 is added only when both lookups find nothing.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString().Trim().Equals(string.Empty) == false)
                {
                    int.TryParse(loDreDs.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out mnTemplateId);
                    if (mnTemplateId > 0)
                    {
                        moDSTemp = new DataSet();
                        CSQLManager.MakeParm(ref moDSTemp, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTemplateId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        if (moDBManager.GetRowCount("TEMPLATE_HDR", "TEMPLATE_ID", moDSTemp) < 1 && moDBManager.GetRowCount("TEMPLATE_HEADER", "TEMPLATE_ID", moDSTemp) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 315));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                // Correspondence rules use the merged correspondence row: LETTER_DATE is always
                // required (93). For a non-paper source, MAIL_DIRECTION 1 requires CORR_ISSUE_DATE
                // (95) and any other set direction requires CORR_RECEIPT_DATE (96).
                if (loDreDs.Tables.Count > 1 && loDreDs.Tables.Contains("INPUT_DOC_CORRESPONDENCE") && loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    if (string.Compare(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"].ToString().Trim(), string.Empty) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 93));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }

                    int mnCorrSource = 0;
                    int mnMailDirection = 0;
                    // A blank or unparsable source is treated as 0; a blank direction skips the
                    // date requirement.
                    if (loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] != DBNull.Value && loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString().Trim().Length != 0)
                    {
                        int.TryParse(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString(), out mnCorrSource);
                    }
                    if (mnCorrSource != (int)CEnumerator.CorrespondenceSource.PAPER)
                    {
                        if (loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"] != DBNull.Value && loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString().Trim().Length != 0)
                        {
                            int.TryParse(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString(), out mnMailDirection);
                            if (mnMailDirection == 1)
                            {
                                if (string.Compare(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"].ToString().Trim(), string.Empty) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 95));
                                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                }
                            }
                            else
                            {
                                if (string.Compare(loDreDs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"].ToString().Trim(), string.Empty) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 96));
                                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                }
                            }
                        }
                    }

                }

                // A non-empty internal approval status code must exist in INT_STAT_MSTR, otherwise
                // message 218 is added.
                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value && loDreDs.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim() != string.Empty)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.CHAR, loDreDs.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString(),
                                          CEnumerator.DBManager.DBOperators.Equals);
                    if (moDBManager.GetRowCount("INT_STAT_MSTR", "INTR_STAT_CODE", moDSTemp) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 218));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }

                // Changing the internal approval status, REV_REQ_INTERNAL or EXPECTED_RCPT_DATE
                // requires MAINTAIN_INTERNAL_REVISION, unless SKIP_EDIT_SECURITY is set.
                mbValidateNewUsrRevSeries = false;

                if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim())))
                    {
                        mbValidateNewUsrRevSeries = true;
                    }
                }

                if (mbValidateNewUsrRevSeries == false && loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["REV_REQ_INTERNAL"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["REV_REQ_INTERNAL"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Trim())))
                    {
                        mbValidateNewUsrRevSeries = true;
                    }
                }

                if (mbValidateNewUsrRevSeries == false && loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"] != DBNull.Value)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["EXPECTED_RCPT_DATE"] == DBNull.Value ||
                        ((oDsDocOld.Tables[0].Rows[0]["EXPECTED_RCPT_DATE"] != DBNull.Value) &&
                        (oDsDocOld.Tables[0].Rows[0]["EXPECTED_RCPT_DATE"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"].ToString().Trim())))
                    {
                        mbValidateNewUsrRevSeries = true;
                    }
                }

                if (mbSecurity == false && mbValidateNewUsrRevSeries == true)
                {
                    if (moSecurity == null)
                    {
                        moSecurity = new CSecurity(ref moBaton);
                    }
                    // With a non-positive document id the lookup is skipped, and the access value
                    // from the earlier permission check decides the outcome.
                    if (mnDocType > 0)
                    {
                        meSecurityAccess = moSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                                           mnDocType,
                                           CEnumerator.Document.Security.MAINTAIN_INTERNAL_REVISION, moBaton.msLoginName,
                                            false);
                    }
                    if (meSecurityAccess != CEnumerator.SecurityAccess.Granted)
                    {
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }
                mbValidateNewUsrRevIndex = false;
                mbValidateNewUsrRevStatus = false;
                // When value, index and series are all present, the combination must exist as one
                // row of REV_SERIES_DTL_MSTR. For example, value "B" must be the external number
                // of that index in that series, otherwise message 323 is added.
                if (loDreDs.Tables["INPUT_MAIN"].Columns.Contains("REV_NO_VALUE") &&
                    loDreDs.Tables["INPUT_MAIN"].Columns.Contains("REV_NO_INDEX") &&
                    loDreDs.Tables["INPUT_MAIN"].Columns.Contains("REV_SERIES_ID") &&
                    loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"].ToString().Length > 0 &&
                    loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0 &&
                    loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                {
                    moDSTemp = new DataSet();
                    CSQLManager.MakeParm(ref moDSTemp, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.CHAR,
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"].ToString(),
                       CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref moDSTemp, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER,
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(),
                       CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref moDSTemp, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER,
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(),
                      CEnumerator.DBManager.DBOperators.Equals);
                    if (moDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", moDSTemp) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 323));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }

                strParams = new List<string>();
                strParams.Add(mnDocType.ToString());
                moMultipleDocSeriesMust = new DataSet();
                iobjSQL = new List<SQL>();
                iobjSQL.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_8_DOCUMENT, (int)CEnumerator.Document.SQL.GET_MULTIPLE_DOC_SERIES_MUST),
                    Parameter = strParams
                });
                // This query must return a row for the document. Without one the method stops with
                // message 258.
                moMultipleDocSeriesMust = moDBManager.GetData(iobjSQL, false);
                if (moMultipleDocSeriesMust == null || moMultipleDocSeriesMust.Tables.Count < 1 || moMultipleDocSeriesMust.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                    mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    return ((CEnumerator.ReturnCode)mnReturnCode);
                }

                // When multiple revisions are not allowed, a new REV_NO_INDEX must come with a new
                // USER_REV_NO_VALUE (message 211), and a new value must not already be used by
                // this document according to IsUserRevisionExits (message 209). Both compare the
                // raw input with the query row.
                if (moMultipleDocSeriesMust.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1") == false)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0 &&
                          oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString() != moMultipleDocSeriesMust.Tables[0].Rows[0]["REV_NO_INDEX"].ToString())
                    {
                        mbValidateNewUsrRevIndex = true;
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 &&
                         oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != moMultipleDocSeriesMust.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString())
                    {
                        mbValidateNewUsrRevStatus = true;
                    }

                    if (mbValidateNewUsrRevIndex == true && mbValidateNewUsrRevStatus == false)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 211));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 &&
                        moMultipleDocSeriesMust.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() &&
                        IsUserRevisionExits(mnDocType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString()) == true)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 209));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }


                #region Order change
                // The order id is parsed again from the cleared input. Any difference from the
                // snapshot's ORDER_ID marks the metadata as modified, which turns off the custom
                // property checks below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out mnOrderId);
                if (oDsDocOld.Tables[0].Rows[0]["ORDER_ID"] != DBNull.Value)
                {
                    int.TryParse(oDsDocOld.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out mnOrderIdOld);
                }

                if (mnOrderId > 0 || mnOrderIdOld > 0)
                {
                    if (mnOrderId != mnOrderIdOld)
                    {
                        mbMetaDataModified = true;
                    }

                }
                #endregion

                // SKIP_CUSTOM_PROPERTY must be exactly "1" to turn off the custom property checks.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    mbSkipEditCustoms = true;
                }
                else
                {
                    mbSkipEditCustoms = false;
                }
                if (mbSkipEditCustoms == false && mbMetaDataModified == false)
                {
                    // Custom properties sent in the input are validated as a save request: only
                    // rows for this document's OBJECT_TYPE and OBJECT_ID are copied into a fresh
                    // schema from GetSchemaSaveCustomProperties.
                    if (oDsInput.Tables.Contains("DOCUMENT_CUSTOM_PROPERTY") == true &&
                         oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        moCustomProperties = new CCustomProperties(ref moBaton);

                        oCustDs = moCustomProperties.GetSchemaSaveCustomProperties();
                        oarrDataRow = null;
                        oarrDataRow = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.DOCUMENT + " AND OBJECT_ID = " + mnDocType);
                        if (oarrDataRow != null && oarrDataRow.Length > 0)
                        {
                            dsTemp2 = new DataSet();
                            dsTemp2.Merge(oarrDataRow);

                            dr = null;
                            dr = oCustDs.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;

                            // The header targets the new folder, as a DATADIC object, only when
                            // both keys are positive and differ; otherwise it targets the document
                            // itself.
                            if (mnGenoKey > 0 && mnOldGenoKey > 0 && mnOldGenoKey != mnGenoKey)
                            {
                                dr["OBJECT_ID"] = mnGenoKey;
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.DATADIC;

                            }
                            else
                            {

                                dr["OBJECT_ID"] = mnDocType;
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.DOCUMENT;
                            }

                            oCustDs.Tables["INPUT_MAIN"].Rows.Add(dr);

                            // Each selected property contributes its field, value and
                            // list-of-values id; ValidateSaveCustomProperties decides whether the
                            // set is acceptable.
                            for (int count = 0; count < dsTemp2.Tables[0].Rows.Count; count++)
                            {
                                dr = null;
                                dr = oCustDs.Tables["INPUT_PROPERTIES"].NewRow();
                                dr["PROCESS_ID"] = 1;
                                dr["CHAR_FIELD"] = dsTemp2.Tables[0].Rows[count]["CHAR_FIELD"];
                                dr["CHAR_VALUE"] = dsTemp2.Tables[0].Rows[count]["CHAR_VALUE"];
                                dr["LOV_ID"] = dsTemp2.Tables[0].Rows[count]["LOV_ID"];
                                oCustDs.Tables["INPUT_PROPERTIES"].Rows.Add(dr);
                            }
                            oCustDs.AcceptChanges();
                            if (moCustomProperties.ValidateSaveCustomProperties(ref oCustDs) != CEnumerator.ReturnCode.Success)
                            {
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }
                    else
                    {
                        // With no custom properties in the input, any mandatory custom properties
                        // defined for the folder must already be filled on the stored revision,
                        // otherwise message 76 is added.
                        strParams = new List<string>();
                        strParams.Add(((int)CEnumerator.Objects.DOCUMENT).ToString());
                        if (mnGenoKey > 0 && mnOldGenoKey > 0 && mnOldGenoKey != mnGenoKey)
                        {
                            strParams.Add(mnGenoKey.ToString());
                            mnCustomPropertyGenoKey = mnGenoKey;
                        }
                        else
                        {
                            strParams.Add(mnOldGenoKey.ToString());
                            mnCustomPropertyGenoKey = mnOldGenoKey;
                        }

                        oCustDs = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_18_CUSTOM_PROPERTY, (int)CEnumerator.CustomProperties.SQL.GET_MANDATORY_CUSTOM_PRP_FOR_OBJECT, strParams), "FIELD_NAME,CHAR_NAME"), false);
                        if (oCustDs != null && oCustDs.Tables.Count > 0 && oCustDs.Tables[0].Rows.Count > 0)
                        {
                            moCustomProperties = new CCustomProperties(ref moBaton);
                            if ((int)moCustomProperties.CheckMandatoryCustomProperties(mnDocType, mnVersion, CEnumerator.Objects.DOCUMENT, mnCustomPropertyGenoKey) != (int)CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_18_CUSTOM_PROPERTY, 76));
                                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }
                }


                #region Validate Order Id Restriction
                // A document given an order may not conflict with orders on its other revisions.
                // The check uses the revisions returned by FIND_IDOC_TO_CHECK_ORDERID and applies
                // only when the folder's ENABLE_WRENCH_DRIVE value is 1.
                if (mnOrderId > 0)
                {
                    strParams = new List<string>();
                    strParams.Add(mnDocType.ToString());
                    iobjSQL = new List<SQL>();
                    iobjSQL.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_8_DOCUMENT, (int)CEnumerator.Document.SQL.FIND_IDOC_TO_CHECK_ORDERID),
                        Parameter = strParams
                    });
                    moOrderDS = new DataSet();
                    moOrderDS = moDBManager.GetData(iobjSQL, false);

                    if (moOrderDS != null && moOrderDS.Tables.Count > 0 && moOrderDS.Tables[0].Rows.Count > 0)
                    {
                        moDSTemp = new DataSet();
                        CSQLManager.MakeParm(ref moDSTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, mnGenoKey.ToString(),
                                                CEnumerator.DBManager.DBOperators.Equals);
                        if ((int)moDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "ENABLE_WRENCH_DRIVE", ref mnEnableDrive, moDSTemp) ==
                             (int)CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 258));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }

                        if (mnEnableDrive == 1)
                        {
                            // Revisions later than the edited one take priority. For example, with
                            // mnVersion 2 and rows for revisions 1, 3 and 4, only 3 and 4 are
                            // checked; if none is later, every row is checked.
                            drOrderRows = moOrderDS.Tables[0].Select("INT_REV_NO > " + mnVersion.ToString());
                            if (drOrderRows != null && drOrderRows.Length != 0)
                            {
                                for (int count = 0; count < drOrderRows.Length; count++)
                                {
                                    int.TryParse(drOrderRows[count]["ORDER_ID"].ToString(), out mnLinkedOrderId);
                                    // Any positive linked order that differs from the new one
                                    // fails. The Contains test adds message 172 only once however
                                    // many rows conflict.
                                    if (mnLinkedOrderId > 0 && mnOrderId != mnLinkedOrderId &&
                                        !moBaton.Messages.Contains((string)CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 172)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 172));
                                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                    }
                                }
                            }
                            else
                            {
                                for (int count = 0; count < moOrderDS.Tables[0].Rows.Count; count++)
                                {
                                    int.TryParse(moOrderDS.Tables[0].Rows[count]["ORDER_ID"].ToString(), out mnLinkedOrderId);
                                    if (mnLinkedOrderId > 0 && mnOrderId != mnLinkedOrderId &&
                                        !moBaton.Messages.Contains((string)CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 172)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 172));
                                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Validate External Agency Transmittal
                // When the workflow requires an external agency transmittal, its number (37) and
                // receipt date (38) must be present. For example, clearing a stored number by
                // sending an empty string copies the empty value into the working row and fails.
                if (mbSkipSubmissionValidation == false && new CWorkflow(ref moBaton).ExternalAgencyTransmittalRequired(mnDocType, CEnumerator.Objects.DOCUMENT))
                {
                    if (oDsDocOld.Tables[0].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Length > 0)
                    {
                        if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString() == string.Empty)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 37));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                    else if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 37));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }

                    if (oDsDocOld.Tables[0].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Length > 0)
                    {
                        if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString() == string.Empty)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 38));
                            mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                        }
                    }
                    else if (loDreDs.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 38));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }
                #endregion

                // For vault type 1, a change to ORDER_ID between the stored and merged rows adds
                // message 360.
                if (mnVaultType == 1 && loDreDs.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != null)
                {
                    if (oDsDocOld.Tables[0].Rows[0]["ORDER_ID"] == null ||
                        ((oDsDocOld.Tables[0].Rows[0]["ORDER_ID"] != null) &&
                        (oDsDocOld.Tables[0].Rows[0]["ORDER_ID"].ToString().Trim() !=
                        loDreDs.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Trim())))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 360));
                        mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown for missing INPUT_MAIN data, becomes
                // message 1 with the exception text and a Failure result; nothing is rethrown.
                mnReturnCode = (int)CEnumerator.ReturnCode.Failure;
                List<string> strRemarks1 = new List<string>();
                strRemarks1.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_8_DOCUMENT, 1, strRemarks1));
            }
            finally
            {
                #region cleanup
                // Records the exit point even after early returns, so each entry record has a
                // matching exit.
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                moDiagnosis = null;
                moTools = null;
                moWf = null;
                moSecurity = null;
                strColNane = null;
                strParams = null;
                moDSTemp = null;
                moDBManager = null;
                moWfDS = null;
                moDocInfo = null;
                moOrderDS = null;
                drOrderRows = null;
                loDreDs = null;
                msModParams = null;
                moApprStatDS = null;
                moCustomProperties = null;
                dsTemp2 = null;
                idrDt = null;
                cktransmittal = null;
                oCknMainUpdateCustomerWorkspaceDs = null;
                moDR = null;
                iobjSQL = null;
                #endregion
            }
            // Returned when no check ended the method early; by now every failing check has
            // already added its message to moBaton.Messages.
            return ((CEnumerator.ReturnCode)mnReturnCode);
        }
    }
}
