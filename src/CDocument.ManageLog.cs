/*
 * Records field-level audit entries for a document edit and stores file details for a document.
 * ManageLog reads the first row of INPUT_MAIN and of INPUT_DOC_CORRESPONDENCE from both the new
 * and the stored datasets. It turns each compared value into comparable text: dates get one fixed
 * format, ids are looked up as display names, and flags become YES or NO. It then passes each
 * changed, whitelisted field to CTools.AuditChange. ManageFile with a DataSet reads the first
 * INPUT_MAIN row into typed values, can run a project address check and build a thumbnail, and
 * then calls the ManageFile overload that takes a document type. That overload creates a file
 * record when the id is not positive and then passes the resolved id on. All three methods share
 * moBaton for diagnostics, messages, the login id and the server id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Wrench_DataContract.Document;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using DataSet = System.Data.DataSet;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Compares the edited document and correspondence rows with their stored values and writes
        /// one audit entry for each changed, whitelisted field. oDsOldData must hold the same table
        /// names as oDsInput.
        /// </summary>
        public void ManageLog(DataSet oDsInput, DataSet oDsOldData)
        {
            // The diagnostics object is built before the try so that the finally block writes the
            // exit trace even when validation returns early. There is no catch block, so any
            // exception from a lookup or an audit call reaches the caller after that trace.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools;
            CDBManager oDB;
            // A new parameter set is made for every non-date field, and again before each
            // old-value lookup. Each query therefore gets a parameter set that holds only its own
            // key.
            DataSet oDsParms = null;

            #region String Declaration
            // These strings are shared by both loops. sFieldName is the current column, sValue is
            // the raw new text, sOldValue and sNewValue are the forms being compared, and
            // sTableName is the audit target chosen by the whitelist.
            string sFieldName = string.Empty;
            string sNewValue = string.Empty;
            string sOldValue = string.Empty;
            string sValue = string.Empty;
            string sTableName = string.Empty;
            #endregion String Declaration

            #region Date Time Declaration
            // TryParse assigns these on every call, even when parsing fails, so a date from an
            // earlier field never carries into the next one.
            DateTime dNewdt;
            DateTime dOlddt;
            #endregion Date Time Declaration
            // The TEMPLATE_ID case replaces both of these before each query.
            DataSet oDsData = new DataSet();
            List<string> myList = new List<string>();
            try
            {
                // The entry trace is recorded before the inputs are checked, so it is paired with
                // the exit trace in the finally block even on an early return.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // CTools writes the audit rows and CDBManager runs the name lookups. Both are
                // built on the shared moBaton.
                oTools = new CTools(ref moBaton);
                oDB = new CDBManager(ref moBaton);

                #region Data Validations
                // Without both datasets there is nothing to compare. A message is added and the
                // method returns without auditing anything.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsOldData == null || oDsOldData.Tables.Count <= 0)
                { 
                    // Message 2 of the DOCCTRL module records the missing input. The return below
                    // still runs the finally block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCCTRL, 2)); 
                    return; 
                }
                #endregion Data Validations
                // Only the first row of INPUT_MAIN is compared. A field is audited only if it
                // exists in both old and new tables and the new value is not DBNull, so clearing a
                // field to DBNull leaves no audit entry.
                if (oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsOldData.Tables.Contains("INPUT_MAIN") && oDsOldData.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    #region
                    //If Columns contains               
                    for (int a = 0; a < oDsInput.Tables["INPUT_MAIN"].Columns.Count; a++)
                    {
                        // The columns are taken from the new table. A column that exists only in
                        // the old table is never compared, so removing a column from the input
                        // means it is never audited.
                        sFieldName = oDsInput.Tables["INPUT_MAIN"].Columns[a].ColumnName;
                        // For example, if the new DOC_NO is DBNull and the old one is filled, the
                        // field is skipped completely, and neither branch below runs for it.
                        if (oDsOldData.Tables["INPUT_MAIN"].Columns.Contains(sFieldName) && oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName] != System.DBNull.Value)
                        {

                            #region IF Datatime found
                            // The column type is taken from the old table. Both sides are
                            // formatted to a fixed en-US pattern so that a change in culture or
                            // string form alone does not count as a change. If TryParse fails the
                            // value becomes DateTime.MinValue, giving "0001/01/01 00:00:00". An
                            // old DBNull compares as empty, so setting a date that was empty is
                            // always logged.
                            if (oDsOldData.Tables["INPUT_MAIN"].Columns[sFieldName].DataType == typeof(DateTime))
                            {
                                // The cell is turned into text and then parsed back with the
                                // current culture. The new date therefore goes through the same
                                // string path as the old one before both are formatted.
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString(), out dNewdt);
                                if (oDsOldData.Tables["INPUT_MAIN"].Rows[0][sFieldName] != DBNull.Value)
                                {
                                    // The old cell is converted the same way as the new one, so
                                    // both sides are normalised identically.
                                    DateTime.TryParse(oDsOldData.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString(), out dOlddt);
                                    // The pattern has no fractional seconds. Two times that differ
                                    // only in milliseconds give the same text, and no audit entry
                                    // is written for them.
                                    sOldValue = dOlddt.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));//Date ToString with format
                                }
                                else
                                {
                                    sOldValue = string.Empty;
                                }
                                // A new value that fails to parse still gets formatted, as the
                                // minimum date. It is compared and can be logged in that form.
                                sNewValue = dNewdt.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));//Date ToString with DateFormat
                            }

                            #endregion IF Datatime found
                            #region Else Non-ID field change
                            else
                            {
                                // Both values are reset for every field. A lookup case that breaks
                                // early on an empty new value then leaves both empty, so no change
                                // is seen and nothing is audited.
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                // A new parameter set is made here so that no parameter from the
                                // previous field's lookup reaches this field's query.
                                oDsParms = new DataSet();
                                // sValue only controls whether a lookup runs and supplies its key.
                                // The text actually compared comes from the case that handles the
                                // field.
                                sValue = oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString();
                                // Each listed id or flag column gets its own way of producing
                                // display text. Any column not listed falls to the default branch
                                // and is compared as raw text.
                                switch (sFieldName)
                                {
                                    // Ids are turned into their display text before comparing, so
                                    // the audit shows names rather than keys. The old side of
                                    // GENO_KEY uses the GENEALOGY_STRING already in the old row
                                    // and skips a second lookup. The old row must therefore
                                    // contain that column, or the indexer throws.
                                    case "GENO_KEY":
                                        {
                                            // Unlike the other lookup cases, an empty new key does
                                            // not end this case early. The old genealogy text is
                                            // still read, so clearing GENO_KEY while the old row
                                            // has a genealogy string gives an old value but an
                                            // empty new value, and the change is logged.
                                            if (sValue.Length > 0)
                                            {
                                                CSQLManager.MakeParm(ref oDsParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                                // The GENEALOGY_STRING found for the new key is
                                                // written into sNewValue through the ref argument.
                                                oDB.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sNewValue, oDsParms);
                                            }
                                            // The old side is read from the stored row and not
                                            // from the database. For an unchanged key, both sides
                                            // match only if this stored text equals what the
                                            // lookup returns.
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["GENEALOGY_STRING"].ToString().Length > 0)
                                            {
                                                sOldValue = oDsOldData.Tables["INPUT_MAIN"].Rows[0]["GENEALOGY_STRING"].ToString();
                                            }
                                            break;
                                        }
                                    // The team id is matched against WF_TEAM_ID in WF_TEAM_MST,
                                    // and WF_TEAM_NAME is compared. An empty old id leaves the old
                                    // name empty, so assigning a team for the first time is
                                    // logged.
                                    case "DOC_WF_TEAM_ID":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            CSQLManager.MakeParm(ref oDsParms, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                            oDB.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref sNewValue, oDsParms);
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString().Length > 0)
                                            {
                                                // A new parameter set keeps the old-id query from
                                                // being built on the set that holds the new id.
                                                oDsParms = new DataSet();
                                                CSQLManager.MakeParm(ref oDsParms, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, oDsOldData.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                                // The old team name is written into sOldValue, so
                                                // the audit entry shows both names rather than both
                                                // ids.
                                                oDB.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref sOldValue, oDsParms);
                                            }
                                            break;
                                        }
                                    // ORDER_ID is compared by ORDER_NO from ORDER_MASTER, so the
                                    // audit shows order numbers rather than keys.
                                    case "ORDER_ID":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            // The new order id is matched by equality on ORDER_ID
                                            // as a string parameter.
                                            CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                            oDB.GetFieldValue<string>("ORDER_MASTER", "ORDER_NO", ref sNewValue, oDsParms);
                                            // An old ORDER_ID of "-2" is treated as having no
                                            // order, so the old value stays empty and any new
                                            // order is logged as a change.
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsOldData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0 && oDsOldData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString() != "-2")
                                            {
                                                // The old-order query gets its own parameter set,
                                                // for the same reason as the team lookup.
                                                oDsParms = new DataSet();
                                                CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.STRING, oDsOldData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                                oDB.GetFieldValue<string>("ORDER_MASTER", "ORDER_NO", ref sOldValue, oDsParms);
                                            }
                                            break;
                                        }
                                    // TEMPLATE_ID runs the DOC_EG_02 SQL, with the id as the only
                                    // list argument, to get TEMPLATE_NAME.
                                    case "TEMPLATE_ID":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            oDsData = new DataSet();
                                            myList = new List<string>();
                                            myList.Add(sValue);
                                            // oDsData is replaced by the query result. If the
                                            // result has no tables or no rows, sNewValue stays
                                            // empty.
                                            oDsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCCTRL, (int)CSQLManager.DOCCTRLSQLs.DOC_EG_02, myList), false);
                                            // TEMPLATE_NAME is read through the DOC_EG_02 query
                                            // rather than GetFieldValue. The null test never
                                            // matches DBNull, so a DBNull name becomes an empty
                                            // string.
                                            if ((oDsData != null) && (oDsData.Tables.Count > 0) && (oDsData.Tables[0].Rows.Count > 0) && (oDsData.Tables[0].Rows[0]["TEMPLATE_NAME"] != null))
                                            {
                                                // For example, a template row whose name is "A1
                                                // Sheet" gives sNewValue "A1 Sheet". That text is
                                                // what gets compared and audited.
                                                sNewValue = oDsData.Tables[0].Rows[0]["TEMPLATE_NAME"].ToString();
                                            }

                                            // The old template name is only looked up when the
                                            // stored TEMPLATE_ID is non-empty. Otherwise it stays
                                            // empty and any new template counts as a change.
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString().Length > 0)
                                            {
                                                oDsData = new DataSet();
                                                myList = new List<string>();
                                                myList.Add(oDsOldData.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString());
                                                // The same query is run with the old id. It reads
                                                // the first row only, just as the new side does.
                                                oDsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCCTRL, (int)CSQLManager.DOCCTRLSQLs.DOC_EG_02, myList), false);
                                                if ((oDsData != null) && (oDsData.Tables.Count > 0) && (oDsData.Tables[0].Rows.Count > 0) && (oDsData.Tables[0].Rows[0]["TEMPLATE_NAME"] != null))
                                                {
                                                    sOldValue = oDsData.Tables[0].Rows[0]["TEMPLATE_NAME"].ToString();
                                                }
                                            }
                                            break;
                                        }
                                    // Revision series ids are compared by DESCR in
                                    // REV_SERIES_HDR_MST, and both sides are matched on
                                    // REV_SERIES_ID.
                                    case "REV_SERIES_ID":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            CSQLManager.MakeParm(ref oDsParms, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                            oDB.GetFieldValue<string>("REV_SERIES_HDR_MST", "DESCR", ref sNewValue, oDsParms);
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                                            {
                                                oDsParms = new DataSet();
                                                CSQLManager.MakeParm(ref oDsParms, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.STRING, oDsOldData.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                                // The old series description goes into sOldValue. An
                                                // old id with no matching row gives a result decided
                                                // by GetFieldValue.
                                                oDB.GetFieldValue<string>("REV_SERIES_HDR_MST", "DESCR", ref sOldValue, oDsParms);
                                            }
                                            break;
                                        }
                                    // No lookup is needed for this flag. A new non-empty value
                                    // with an empty old value becomes YES or NO against empty, so
                                    // setting the flag for the first time is logged.
                                    case "REV_REQ_INTERNAL":
                                        {
                                            if (sValue.Length > 0)
                                            {
                                                // Flags are logged as NO for "0" and YES for any
                                                // other non-empty value. For example, both "1" and
                                                // "2" map to YES, so a change between them is not
                                                // audited.
                                                sNewValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString() == "0" ? "NO" : "YES";
                                            }
                                            // The old flag is mapped only when it is non-empty. An
                                            // empty old value stays empty rather than becoming
                                            // YES.
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Length > 0)
                                            {
                                                sOldValue = oDsOldData.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString() == "0" ? "NO" : "YES";
                                            }
                                            break;
                                        }
                                    // Sheet sizes are matched on SHT_SIZE in DOC_SIZE_MSTR, and
                                    // SHT_DESC is compared.
                                    case "SHEET_SIZE":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            CSQLManager.MakeParm(ref oDsParms, "SHT_SIZE", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                            oDB.GetFieldValue<string>("DOC_SIZE_MSTR", "SHT_DESC", ref sNewValue, oDsParms);
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString().Length > 0)
                                            {
                                                oDsParms = new DataSet();
                                                CSQLManager.MakeParm(ref oDsParms, "SHT_SIZE", CEnumerator.DBManager.DataTypes.STRING, oDsOldData.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                                // The old size description is looked up with its own
                                                // parameter set, only when the stored size is
                                                // non-empty.
                                                oDB.GetFieldValue<string>("DOC_SIZE_MSTR", "SHT_DESC", ref sOldValue, oDsParms);
                                            }
                                            break;
                                        }
                                    // Origin types are matched on ID in DOC_ORG_MSTR, and DESCR is
                                    // compared.
                                    case "DOC_ORIGIN_TYPE":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            CSQLManager.MakeParm(ref oDsParms, "ID", CEnumerator.DBManager.DataTypes.STRING, sValue, CEnumerator.DBManager.DBOperators.EQUAL);
                                            oDB.GetFieldValue<string>("DOC_ORG_MSTR", "DESCR", ref sNewValue, oDsParms);
                                            if (oDsOldData.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString().Length > 0)
                                            {
                                                oDsParms = new DataSet();
                                                CSQLManager.MakeParm(ref oDsParms, "ID", CEnumerator.DBManager.DataTypes.STRING, oDsOldData.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                                // The old origin description goes into sOldValue, so
                                                // both sides of the audit are descriptions.
                                                oDB.GetFieldValue<string>("DOC_ORG_MSTR", "DESCR", ref sOldValue, oDsParms);
                                            }
                                            break;
                                        }
                                    // Raw text is compared here, and an old DBNull reads as empty,
                                    // so filling an empty field is logged. If a column holds
                                    // decimals, a difference in scale alone, as 1.0 against 1.00,
                                    // reads as a change.
                                    default:
                                        {
                                            sNewValue = oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString();
                                            sOldValue = oDsOldData.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString();
                                            break;
                                        }
                                }
                            }
                            #endregion Else Non-ID field change

                            // A change is only audited when the field appears in the whitelist.
                            // Other changed columns are skipped silently because sTableName stays
                            // empty.
                            if (sOldValue != sNewValue)
                            {
                                // Every field with its own lookup case in the switch is also in
                                // this list, so each lookup's text can reach the audit. Changed
                                // fields not in the list only cost the comparison.
                                if (sFieldName == "REV_NO_VALUE" || sFieldName == "DOC_DESCRIPTION" || sFieldName == "SHEET_NO"
                                    || sFieldName == "SHEET_SIZE" || sFieldName == "END_OF_LIFE" || sFieldName == "LCS_CODE"
                                    || sFieldName == "DOC_NO" || sFieldName == "EXPECTED_RCPT_DATE" || sFieldName == "GENO_KEY"
                                    || sFieldName == "REV_SERIES_ID" || sFieldName == "NO_OF_SHEETS" || sFieldName == "ORDER_ID"
                                    || sFieldName == "TEMPLATE_ID" || sFieldName == "CLIENT_DOC_NO" || sFieldName == "VENDOR_DOC_NO"
                                    || sFieldName == "USER_REV_NO_VALUE" || sFieldName == "AUTOCAD_SPACE" || sFieldName == "INT_APPR_STATUS_CODE"
                                    || sFieldName == "REV_REQ_INTERNAL"  || sFieldName == "APR_REQ_CODE" || sFieldName == "DOC_STATUS" || sFieldName == "DOC_WF_TEAM_ID"
                                    || sFieldName == "DOC_ORIGIN_TYPE" || sFieldName == "DOC_ORIGIN" || sFieldName == "EXT_AGENCY_TRN_RCPT_DATE" || sFieldName == "EXT_AGENCY_TRN_NO"
                                    || sFieldName == "APP_STAT_CODE" || sFieldName == "CLIENT_REF")
                                {
                                    sTableName = "DOC_INFO";
                                }
                                // Only a whitelisted field reaches AuditChange, because sTableName
                                // is set only by the list above.
                                if (sTableName != string.Empty && sFieldName != string.Empty)
                                {
                                    // The display texts are passed as the old and new values, with
                                    // an empty string as the last argument.
                                    oTools.AuditChange(sTableName, sFieldName, sOldValue, sNewValue, "");
                                }
                                // sTableName is cleared after each field so that the previous
                                // field's table name cannot carry over to a field that is not
                                // listed.
                                sTableName = string.Empty;
                            }
                        }
                    }
                    #endregion
                }
                // The old and new correspondence tables are compared on their first rows only.
                // Further rows in either table are never examined.
                if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsOldData.Tables.Contains("INPUT_DOC_CORRESPONDENCE") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    #region
                    //If Columns contains   
                    for (int a = 0; a < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Columns.Count; a++)
                    {
                        // The correspondence loop repeats the main loop. Columns come from the new
                        // table, and a column must also exist in the old table and be non-DBNull
                        // in the new row.
                        sFieldName = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[a].ColumnName;
                        if (oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Columns.Contains(sFieldName) && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName] != System.DBNull.Value)
                        {

                            #region IF Datatime found
                            // As in the main loop, the old table's column type decides whether a
                            // field is handled as a date.
                            if (oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Columns[sFieldName].DataType == typeof(DateTime))
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName].ToString(), out dNewdt);
                                if (oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName] != DBNull.Value)
                                {
                                    DateTime.TryParse(oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName].ToString(), out dOlddt);
                                    // The old correspondence date uses the same fixed en-US
                                    // pattern, so differences only in culture or millisecond
                                    // precision are not logged.
                                    sOldValue = dOlddt.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));//Date ToString with format
                                }
                                else
                                {
                                    sOldValue = string.Empty;
                                }
                                // A new date that fails to parse is formatted as the minimum date
                                // and compared in that form.
                                sNewValue = dNewdt.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));//Date ToString with DateFormat
                            }

                            #endregion IF Datatime found
                            #region Else Non-ID field change
                            else
                            {
                                // Both values are reset for each field. A case that breaks early
                                // on an empty new value leaves them equal, and nothing is audited.
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                oDsParms = new DataSet();
                                // The raw new text decides whether the MAIL_DIRECTION or
                                // REPLY_REQUIRED mapping runs.
                                sValue = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName].ToString();
                                switch (sFieldName)
                                {
                                    case "MAIL_DIRECTION":
                                        {
                                            if (sValue.Length <= 0)
                                            {
                                                break;
                                            }
                                            // The direction text is compared through the enum
                                            // names. "0" becomes INCOMING and anything else
                                            // becomes OUTGOING. The old side is mapped even when
                                            // the old value is empty, so an empty old value reads
                                            // as OUTGOING.
                                            sNewValue = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString() == 0.ToString() ? CEnumerator.Document.CorrespondenceType.INCOMING.ToString() : CEnumerator.Document.CorrespondenceType.OUTGOING.ToString();
                                            // For example, an old empty value and a new "1" both
                                            // map to OUTGOING and are not logged. An old "1" and a
                                            // new "0" give OUTGOING and INCOMING and are logged.
                                            sOldValue = oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString() == 0.ToString() ? CEnumerator.Document.CorrespondenceType.INCOMING.ToString() : CEnumerator.Document.CorrespondenceType.OUTGOING.ToString();
                                            break;
                                        }
                                    // This flag follows the same mapping as REV_REQ_INTERNAL: "0"
                                    // is NO, any other non-empty value is YES, and empty stays
                                    // empty.
                                    case "REPLY_REQUIRED":
                                        {
                                            if (sValue.Length > 0)
                                            {
                                                sNewValue = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"].ToString() == "0" ? "NO" : "YES";
                                            }
                                            if (oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"].ToString().Length > 0)
                                            {
                                                sOldValue = oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"].ToString() == "0" ? "NO" : "YES";
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            // Other correspondence columns are compared as raw
                                            // text, and an old DBNull reads as empty.
                                            sNewValue = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName].ToString();
                                            sOldValue = oDsOldData.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0][sFieldName].ToString();
                                            break;
                                        }
                                }
                            }
                            #endregion Else Non-ID field change

                            // LETTER_DATE, CORR_ISSUE_DATE and EXPECTED_REPLY_RECEIPT_DATE get
                            // here with the fixed date format when their old columns are typed as
                            // DateTime, and as raw text otherwise.
                            if (sOldValue != sNewValue)
                            {
                                // Fields listed here are written to the DOC_CORRESPONDENCE audit.
                                // Some names appear twice, which has no effect.
                                if (sFieldName == "EXPECTED_REPLY_RECEIPT_DATE" || sFieldName == "REPLAY_EXPECTED_FROM" || sFieldName == "REPLY_RECEIVED_BY" || sFieldName == "REPLY_REQUIRED"
                                    || sFieldName == "LETTER_DATE" || sFieldName == "CORR_ISSUE_DATE" || sFieldName == "REPLY_RECEIVED_BY" || sFieldName == "REPLAY_EXPECTED_FROM" || sFieldName == "MAIL_DIRECTION")
                                {
                                    sTableName = "DOC_CORRESPONDENCE";
                                }
                                if (sTableName != string.Empty && sFieldName != string.Empty)
                                {
                                    // The correspondence change is written with the same argument
                                    // order as the main audit: table, field, old text, new text
                                    // and an empty last argument.
                                    oTools.AuditChange(sTableName, sFieldName, sOldValue, sNewValue, "");
                                }
                                // The reset stops a listed field's table name from reaching the
                                // next field when that field is not listed.
                                sTableName = string.Empty;
                            }
                        }
                    }
                    #endregion
                }
            }
            finally
            {
            // The exit trace is written whether the method returns normally, returns early or
            // throws. The lines after it only drop local references, and the datasets passed in
            // are left unchanged.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
            oDiag = null;
            oTools = null;
            oDB = null;
            oDsParms = null;
            sFieldName = null;
            sValue = null;
            sOldValue = null;
            sNewValue = null;
            sTableName = null;
            }

        }

        /// <summary>
        /// Business Logic to Manage File
        /// </summary>
        /// <param name="oDsInput"> InputData - INPUT_MAIN</param>
        public CEnumerator.ReturnCode ManageFile(ref DataSet oDsInput)
        {
            // ManageFile with a DataSet reads the first INPUT_MAIN row and needs every column read
            // below to exist there. A missing column makes the indexer throw, and the catch turns
            // that into message 1.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The code changes only through the inner ManageFile call. The project-address stop
            // and any exception before that call both return UNEXPECTED_ERROR.
            var eReturnCode = CEnumerator.ReturnCode.UNEXPECTED_ERROR;
            List<string> myList = null;

            #region var Declaration
            // These defaults are overwritten by the reads below. TryParse sets 0 when it fails, so
            // after parsing an unreadable FILE_ID is 0, not -1.
            int iFileID = -1;
            string sFileName = string.Empty;
            string sFileURL = string.Empty;
            string sSourceLocation = string.Empty;
            int iDocType = -1;
            int iEncrypted = 0;
            string sFileType = string.Empty;
            // iOperationID is passed on as the iDocOperation argument. sSourcePath is forwarded
            // without change.
            int iOperationID = -1; string sSourcePath = string.Empty;
            // The document type stays NONE unless the file is new. Only a new file needs it when
            // its record is created.
            CEnumerator.Document.DocumentType eDocumentType = CEnumerator.Document.DocumentType.NONE;
            // The GPS values default to zero, and a failed parse below also leaves them at zero.
            decimal dGpsLatitude = new decimal();
            decimal dGpsLongitude = new decimal();
            float fGpsAltitude = new float();
            string sGpsLocation = string.Empty;
            string sBase64String = string.Empty;
            // Only a value of exactly 1 asks for a generated thumbnail. Any other number,
            // including the default, skips it.
            int iThumbnailRequired = -1;
            int iObjectId = -1;
            int iObjectType = -1;
            int iRelatedFile = -1;
            int iParentFileID = -1;
            #endregion var Declaration

            try {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Values that fail to parse keep their defaults or become 0. A missing FILE_ID
                // gives 0, which counts as a new file. The "!= null" checks never catch DBNull,
                // which becomes an empty string.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION_ID"].ToString(), out iOperationID);
                // FILE_ID decides the route: 0 or less creates a new file record, and a positive
                // id updates the existing one.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileID);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] != null)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                }
                // IS_ENCRYPTED is passed through as an integer without checking it. A non-numeric
                // value becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"].ToString(), out iEncrypted);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_TYPE"] != null)
                {
                    sFileType = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_TYPE"].ToString();
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] != null)
                {
                    sFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] != null)
                {
                    sFileURL = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_LOCATION"] != null)
                {
                    sSourceLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_LOCATION"].ToString();
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_PATH"] != null)
                {
                    sSourcePath = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_PATH"].ToString();
                }
                // The coordinates are parsed with the current culture, so the decimal separator in
                // the text must match that culture or the value falls back to zero.
                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out dGpsLatitude);
                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out dGpsLongitude);
                // Altitude is parsed as a float with the same culture rule, and falls back to
                // zero.
                float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out fGpsAltitude);
                // A DBNull location becomes an empty string, not null.
                sGpsLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] == null ? null : oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_THUMBNAIL_REQUIRED"] != null)
                {
                    // The thumbnail flag is parsed only here. It is used with BASE64_STRING below
                    // to decide whether a preview is built.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_THUMBNAIL_REQUIRED"].ToString(), out iThumbnailRequired);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE64_STRING"] != null)
                {
                    // A base64 string supplied by the caller stops thumbnail generation. It is
                    // forwarded as the thumbnail argument.
                    sBase64String = oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE64_STRING"].ToString();
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"] != null)
                {
                    // OBJECT_ID and OBJECT_TYPE are used only for the project address check and
                    // are not forwarded to the inner call.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"] != null)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELATED_FILE_ID"] != null)
                {
                    // The related and parent file ids are forwarded unchanged. A failed parse
                    // gives 0, not -1.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELATED_FILE_ID"].ToString(), out iRelatedFile);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"] != null)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"].ToString(), out iParentFileID);
                }

                // The network address check applies only when the upload targets a project object.
                // Only UNEXPECTED_ERROR stops the upload. Any other result, including a refusal
                // code, lets processing continue, so the refusal must already be recorded by
                // IsProjectConfiguredIPAddress.
                if (iObjectId > 0 && iObjectType == (int)CEnumerator.Project.ProjectType.PROJECT)
                {
                    // The check is run for the logged-in user, taken from moBaton.miLoginId,
                    // against the project id given by OBJECT_ID.
                    var result = new CUtility(ref moBaton).IsProjectConfiguredIPAddress(iObjectId, moBaton.miLoginId, true);
                    // This early return happens before any file record is created, so nothing is
                    // written for the upload.
                    if (result == CEnumerator.ReturnCode.UNEXPECTED_ERROR)
                        return eReturnCode;
                }

                if (iThumbnailRequired == 1 && sBase64String.Length == 0)
                {
                    #region Fetch base 64 string
                    // ManageThumbnail is only asked for a preview when the caller requested one
                    // and sent none. The result is written back into the input row so the caller
                    // receives the generated image.
                    ThumbnailHeader oThumbnailHeader = new ThumbnailHeader();
                    // For a new file this id is 0 or less, so ManageThumbnail gets only the URL
                    // and name to find the content.
                    oThumbnailHeader.FILE_ID = iFileID;
                    oThumbnailHeader.FILE_URL = sFileURL;
                    oThumbnailHeader.FILE_NAME = sFileName;
                    // ManageThumbnail fills sBase64String through the ref argument. That same
                    // string is then passed to the inner ManageFile as the thumbnail.
                    ManageThumbnail(oThumbnailHeader, ref sBase64String);
                    // The generated image is stored in the row before the file is saved. It stays
                    // in the row even if saving fails later.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE64_STRING"] = sBase64String;
                    #endregion Fetch base 64 string
                }
                // The document type is parsed only for a new file, because it is used only when a
                // file record must be created. For an existing file it stays NONE and is ignored
                // downstream. If the number is not a defined enum member, TryParse still succeeds
                // and yields that raw value.
                if (iFileID < 1)
                { 
                    // For example, a DOC_TYPE that could not be parsed leaves iDocType at 0, and
                    // the document type becomes the enum value 0.
                    Enum.TryParse<CEnumerator.Document.DocumentType>(iDocType.ToString(), out eDocumentType);
                }

                // iFileID is passed by ref, so a newly created file's id comes back here and can
                // be written into the row.
                eReturnCode = ManageFile(eDocumentType, sFileName, sFileURL, sSourceLocation, iEncrypted, ref iFileID, sFileType, iOperationID, sSourcePath, sBase64String, dGpsLatitude, dGpsLongitude, fGpsAltitude, sGpsLocation, iRelatedFile, iParentFileID);

                // The resolved id, whether new or existing, is written back and accepted, so the
                // caller can use the row without treating it as a pending change.
                if (iFileID > 0)
                {
                    // The row gets the final id, which is the new one for a created file.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iFileID;
                    // AcceptChanges applies to the whole dataset, including the BASE64_STRING
                    // written earlier. It is skipped when no positive id came back.
                    oDsInput.AcceptChanges();
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported as message 1 with the exception text, and the method
                // returns its current code, normally UNEXPECTED_ERROR.
                myList = new List<string>();
                myList.Add(e.Message);
                // Message 1 of the DOCCTRL module carries the exception text as its only argument.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCCTRL, 1, myList));
            }
            finally
            {
                // The exit trace is written for each path, including the early return after the
                // project address check.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
            myList = null;
            }

            // The caller gets UNEXPECTED_ERROR or whatever the inner ManageFile returned. Other
            // codes from the address check are not passed on.
            return eReturnCode;
        }
        /// <summary>
        /// Business Logic to Manage File
        /// </summary>
        public CEnumerator.ReturnCode ManageFile(CEnumerator.Document.DocumentType eDocumentType, string sFileName, string sFileURL, string sSourceLocation, int IEncrypted, ref int iFileID,
            string sFileType = "", int iDocOperation = -1, string sSourcePath = "", string sThumbnail = "", decimal dGpsLatitude = 0, decimal dGpsLongitude = 0, float fGpsAltitude = 0, string sGpsLocation = null, int iRelatedFileID = -1, int iParentFileID = -1)
        {
            // The typed ManageFile overload creates a file record when needed and then passes the
            // id to the ManageFile overload that takes a file id.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The result stays UNEXPECTED_ERROR unless that id-based overload is called and
            // returns something else.
            var functionalReturn = CEnumerator.ReturnCode.UNEXPECTED_ERROR;
            List<string> myList = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // An id of 0 or less, such as the 0 from an unreadable FILE_ID, is treated as a
                // new file.
                if (iFileID < 1)
                {
                    // CreateFileInfo uses the document type and moBaton.iServerId, and returns the
                    // new id through iFileID.
                    if (CreateFileInfo(eDocumentType, ref iFileID, moBaton.iServerId) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed creation returns UNEXPECTED_ERROR here without adding a
                        // message, so any explanation has to come from CreateFileInfo.
                        return functionalReturn;
                    }
                }

                // This guards against creation reporting success without setting a positive id. In
                // that case the details are not stored and UNEXPECTED_ERROR is returned.
                if (iFileID > 0)
                {
                    // The id-based overload gets every detail unchanged, and its code becomes this
                    // method's result.
                    functionalReturn = ManageFile(iFileID, sFileName, sFileURL, sSourceLocation, IEncrypted, sFileType, iDocOperation, sSourcePath, sThumbnail, dGpsLatitude, dGpsLongitude, fGpsAltitude, sGpsLocation, iRelatedFileID, iParentFileID);
                }
            }
            catch (Exception e)
            {
                myList = new List<string>();
                myList.Add(e.Message);
                // Exceptions are reported with the same message 1 pattern as the DataSet overload,
                // and UNEXPECTED_ERROR or the last assigned code is returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCCTRL, 1, myList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                myList = null;
            }

            // On the normal path this is the id-based overload's result. Otherwise it is
            // UNEXPECTED_ERROR.
            return functionalReturn;
        }
    }
}
