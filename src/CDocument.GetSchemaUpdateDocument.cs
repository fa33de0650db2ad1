/*
 * Builds and returns an empty DataSet whose tables and columns describe the input for a document
 * update. The tables are a main record table, correspondence, recipient, custom property,
 * distribution-file add and remove tables, and link and delink tables. A replace table is added as
 * well when GetSchemaReplace returns any tables. The first eight tables are each created fresh,
 * named, filled column by column through CTools.AddInputDataColumn, and added in a fixed order,
 * while the ninth is a renamed structural copy of a table from GetSchemaReplace. Diagnostics are
 * logged on entry and, from a finally block, on exit, and no rows are ever added, so filling the
 * tables is left to callers.
 */
using System.Data;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns a new DataSet on every call, so rows a caller adds never reach another caller's
        /// copy. Nothing is caught here: a failure in CTools, GetSchemaReplace or any DataSet call
        /// propagates to the caller once the finally block has run, and then nothing is returned.
        /// </summary>
        public DataSet GetSchemaUpdateDocument()
        {
            // Created before the try so that the finally block always has an object to log the
            // CALLOUT with; moBaton is passed by reference here and again to the CTools instance
            // below, so both work on the same shared field.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSetUpdateDocument = new DataSet();
            DataSet oDSetReplace = null;
            DataTable oDTableTemp = null;
            try
            {
                // The CALLIN call sits inside the try, so even if it throws, the finally block
                // still logs the matching CALLOUT.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CALLIN);
                // A single CTools instance serves every AddInputDataColumn call in this method,
                // for all eight hand-built tables.
                CTools oTools = new CTools(ref moBaton);
                // Table - 1
                oDTableTemp = new DataTable();
                // Table names are the keys used for Tables[name] lookups, including the one on the
                // last line of the try. A DataSet refuses two tables with the same name, so each
                // name given here must be unique within oDSetUpdateDocument.
                oDTableTemp.TableName = "INPUT_MAIN";
                // PROCESS_ID and IDOC_ID pass false as the fourth argument, and every later column
                // of this table passes true, so these two are the only columns here that differ in
                // it. Columns keep the order of these calls, so any code reading columns by
                // ordinal depends on this sequence.
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                // From here on the calls differ only in column name and data type. Most use
                // decimal_, and varchar appears only at DOC_ORIGIN_TYPE, BULK_OPERATION_ID and
                // CLEAR_ALL_CORRESPONDENCE_RECIPIENTS.
                oTools.AddInputDataColumn(ref oDTableTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REV_NO_VALUE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "SHEET_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NO_OF_SHEETS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_STATUS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REV_REQ", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CLIENT_REF", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "LCS_CODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXT_AGENCY_TRN_NO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXT_AGENCY_TRN_RCPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "PERCENTAGE_COMPLETED_DOC", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "TRANS_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NEXT_LCS_CODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NEXT_LCS_REV_SER_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NEXT_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NEXT_USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "NEXT_REV_OVERRIDDEN", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "SHOW_IN_MYDOC", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FETCH_MODE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FETCH_OPTION", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USER_REV_COMMENTS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REV_REQ_INTERNAL", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "AUTOCAD_SPACE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_ORIGIN_TYPE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_ORIGIN", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "AREACODE_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CLEAR_ALL_CORRESPONDENCE_RECIPIENTS", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                // Becomes table index 0. The primary-key line at the end of the try finds this
                // table again by the name INPUT_MAIN, so renaming it here would break that lookup.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 2
                oDTableTemp = new DataTable();
                // Starts with the same PROCESS_ID and IDOC_ID definitions, arguments included, as
                // INPUT_MAIN; every column after them passes true as the fourth argument.
                oDTableTemp.TableName = "INPUT_DOC_CORRESPONDENCE";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_FROM", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_TO", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_CC", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_BCC", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_BODY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "MAIL_DIRECTION", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REPLY_REQUIRED", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXPECTED_REPLY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "HAS_ATTACHMENT", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REPLY_STATUS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REPLAY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REPLAY_EXPECTED_FROM", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "LETTER_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_ISSUE_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REPLY_RECEIVED_BY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "TO_BE_REPLIED_BY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "EXPECTED_REPLY_DATE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_MODE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IS_READ", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "UNIQUE_MAIL_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FETCH_MAIL_INFO_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "TRACK_MAIL", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                // FETCH_MODE is declared varchar in this table but decimal_ in INPUT_MAIN, so a
                // value moved between the two tables changes type.
                oTools.AddInputDataColumn(ref oDTableTemp, "FETCH_MODE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "AGEING_DAYS_PRIORITY", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FOLLOWUP_STATUS", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                // FOLLOWUP_DUE_DATE is the only dateTime column in this table; the rest are
                // decimal_ or varchar.
                oTools.AddInputDataColumn(ref oDTableTemp, "FOLLOWUP_DUE_DATE", CEnumerator.DBManager.DataTypes.dateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "COMMENTS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "SHORT_MESSAGE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "ORIGINAL_FILE_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_GROUP_ID", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "USE_DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                // Becomes table index 1.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 3
                oDTableTemp = new DataTable();
                oDTableTemp.TableName = "CORRESPONDENCE_RECIPIENTS";
                // PROCESS_ID is declared NUMBER in this table, while every other table here
                // declares it varchar. Several other columns in this table also use NUMBER, a type
                // no earlier table uses.
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "RECIPIENTS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "READ_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "READ_ON", CEnumerator.DBManager.DataTypes.dateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "RECIPIENTS_MODE", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);
                // GROUP_TYPE passes false as the fourth argument, like the two leading columns,
                // unlike the recipient columns around it.
                oTools.AddInputDataColumn(ref oDTableTemp, "GROUP_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, false, false, null, null, null, false, false, 0);
                // GROUP_ID is the only column in the whole set given a non-null fifth argument,
                // the string "0"; every other call passes null there.
                oTools.AddInputDataColumn(ref oDTableTemp, "GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, false, "0", null, null, false, false, 0);
                // Becomes table index 2.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 4
                oDTableTemp = new DataTable();
                // This table keys its rows by OBJECT_ID and OBJECT_TYPE instead of IDOC_ID.
                // PROCESS_ID, OBJECT_ID, OBJECT_TYPE and CHAR_FIELD pass false as the fourth
                // argument, while CHAR_VALUE and LOV_ID pass true.
                oDTableTemp.TableName = "DOCUMENT_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.decimal_, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "LOV_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                // Becomes table index 3.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 5
                oDTableTemp = null;
                oDTableTemp = new DataTable();
                // Only PROCESS_ID passes false as the fourth argument here, and IDOC_ID passes
                // true, unlike in the first four tables. IS_CHECKED and REMARKS exist only in this
                // add table, not in the remove table below.
                oDTableTemp.TableName = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_TYPE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IS_CHECKED", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "REMARKS", CEnumerator.DBManager.DataTypes.decimal_, true, false, null, null, null, false, false, 0);
                // Becomes table index 4.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 6
                oDTableTemp = null;
                oDTableTemp = new DataTable();
                // Repeats the add table's first four columns with identical arguments, so only the
                // table name separates files to add from files to remove.
                oDTableTemp.TableName = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "DOC_TYPE", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.varchar, true, false, null, null, null, false, false, 0);
                // Becomes table index 5.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 7
                oDTableTemp = new DataTable();
                // The link table and the delink table below have the same two columns with the
                // same arguments. Code filling them can tell them apart only by name, never by
                // structure.
                oDTableTemp.TableName = "INPUT_DOC_CORRESPONDENCE_LINK";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 8
                oDTableTemp = new DataTable();
                oDTableTemp.TableName = "INPUT_DOC_CORRESPONDENCE_DELINK";
                oTools.AddInputDataColumn(ref oDTableTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTableTemp, "CORR_ID", CEnumerator.DBManager.DataTypes.varchar, false, false, null, null, null, false, false, 0);
                // Becomes table index 7, the last table that is always present.
                oDSetUpdateDocument.Tables.Add(oDTableTemp);
                // Table - 9
                oDSetReplace = new DataSet();
                // GetSchemaReplace builds a separate DataSet, and only the structure of its
                // INPUT_MAIN table is carried over into this one.
                oDSetReplace = this.GetSchemaReplace();
                // When GetSchemaReplace returns null or a set with no tables, INPUT_REPLACE is
                // simply left out and the result has eight tables, so callers should look it up by
                // name and check for its presence. The lookup inside requires the returned set to
                // contain a table named INPUT_MAIN.
                if (oDSetReplace != null && oDSetReplace.Tables.Count > 0)
                {
                    oDTableTemp = null;
                    oDTableTemp = new DataTable();
                    // Clone copies the columns and constraints but no rows, and the copy belongs
                    // to no DataSet. That is what allows it to be added below, because
                    // DataSet.Tables.Add rejects a table that still belongs to another set, such
                    // as oDSetReplace.
                    oDTableTemp = oDSetReplace.Tables["INPUT_MAIN"].Clone();
                    // The rename must come before Add, because index 0 already holds a table named
                    // INPUT_MAIN and adding a second one with that name throws
                    // DuplicateNameException, which would abort the whole call.
                    oDTableTemp.TableName = "INPUT_REPLACE";
                    // Becomes table index 8 when present.
                    oDSetUpdateDocument.Tables.Add(oDTableTemp);
                }
                // Setting PrimaryKey marks PROCESS_ID in INPUT_MAIN as unique and non-null. Adding
                // two main rows that both carry the PROCESS_ID "P1" therefore raises
                // ConstraintException, and Rows.Find with a PROCESS_ID value can locate a main
                // row. No other table gets a key from this method, and INPUT_REPLACE keeps
                // whatever its source table had.
                oDSetUpdateDocument.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSetUpdateDocument.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs whether building the tables succeeded or threw, so each CALLIN logged above
                // is paired with a CALLOUT.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CALLOUT);
                // Clearing these locals only drops the references. INPUT_REPLACE is a clone and
                // does not depend on oDSetReplace, and oDSetUpdateDocument is not cleared, so the
                // returned set is unaffected.
                oDiagnostics = null;
                oDTableTemp = null;
                oDSetReplace = null;
            }
            // Reached only when no exception occurred; the returned set holds table and column
            // definitions, with every table empty.
            return oDSetUpdateDocument;
        }
    }
}
