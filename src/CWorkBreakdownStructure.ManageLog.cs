/*
 * Writes audit entries for one save of a work breakdown task by comparing the submitted input
 * DataSet with the rows loaded before the save. ManageLog works through fixed sections in order:
 * task header columns, task resources and access resources, related items, rule sets and rules,
 * correspondence, and related file details. Each section needs its own success flag in
 * sProcessStatus and its own input table. Key fields are resolved to display text through
 * CSQLManager.MakeParm parameter sets and CDBManager lookups, and each difference goes to
 * CTools.AuditChange. The sections share a small set of string and integer working variables,
 * which are reset between sections. Failures become entries in moBaton.Messages, and CDiagnostics
 * traces the start and end of every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;
using System.Globalization;

//Wrench
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Newtonsoft.Json;

namespace PelvaNix
{
    /// <summary>
    /// This class acts as an intermediate BizLogic to manage WBS.
    ///</summary>
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Compares the saved input with the data loaded before the save and writes audit entries
        /// for each section whose success flag appears in sProcessStatus. Errors are added to
        /// moBaton.Messages and are not thrown.
        /// </summary>
        public void ManageLog(System.Data.DataSet oDsInput, System.Data.DataSet oDsOldData, List<string> sProcessStatus)
        {
            // Created before the try block so that the finally block can still call its end trace
            // when anything inside the try throws. It takes moBaton by ref, the same shared
            // context that CTools and CDBManager receive further down.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays null unless an exception occurs. The catch block then fills it with the
            // exception message, which becomes the single parameter of the common error message.
            List<string> sParameters = null;
            // sNew and sOld carry the two sides of the next audit entry. In the list-style
            // sections, one of them holds the comma-joined list and the other stays empty. Whether
            // the list sits in old or new marks the entry as an add or a remove.
            string sNew = string.Empty;
            string sOld = string.Empty;
            // Set from OBJECT_TYPE in the related-item sections and fixed to DocumentInformation
            // in the correspondence sections. It is concatenated into log text, where C# prints
            // the enum member name, such as PartMaster. A number with no matching member is
            // printed as its digits.
            Wrench_Shared.CEnumerator.Objects eObject;
            // Has two roles. In the header, rule and file sections it is the name of the column
            // being compared. In the related-item and correspondence sections it accumulates the
            // comma-joined description of every item before a single entry is written.
            string sField = string.Empty;
            // Holds the raw input value of the current header column, which the Length checks use
            // to decide whether a lookup runs. In the resource sections it accumulates the
            // comma-joined names instead.
            string sPropertyValue = string.Empty;
            // Detail text passed as the last AuditChange argument. It names the rule or related
            // file that the changed field belongs to.
            string sChangeDetails = string.Empty;
            // Receives each user-name lookup by ref. It is cleared before every lookup, so a row
            // whose lookup leaves it untouched contributes an empty name rather than the previous
            // user's name.
            String sWfAssignmentUpdate = string.Empty;


            // oTools and oDBManager are assigned inside the try block. They are declared here so
            // that the finally block can clear them on every path.
            CTools oTools;
            CDBManager oDBManager;
            sOld.ToString();
            sNew.ToString();


            // Targets for DateTime.TryParse. A failed parse sets its out argument to
            // DateTime.MinValue, which is what ends up formatted wherever a guard does not replace
            // it.
            DateTime dtOld;
            DateTime dtNew;
            // Parameter container for the lookups. MakeParm adds a parameter to it by ref, so a
            // new DataSet is created before each lookup to keep parameters from earlier lookups
            // out of the next query. In the correspondence sections it also holds the query
            // result.
            DataSet oDataSet = null;
            // Holds OBJECT_TYPE in the related-item loops and the task's ORDER_ID in the SYSTEM_ID
            // and AREACODE_ID lookups.
            int iID = -1;
            // Holds the OBJECT_ID of a related item, then the task id used by the rule queries,
            // then the CORR_ID of each correspondence row.
            int iLocID = -1;
            // Passed to TrimEnd to strip the trailing commas that every accumulation loop appends
            // after each item.
            char[] splitter = { ',' };
            DataRow[] oDataRows;
            // Holds a rule set id read from input or old data. Only values greater than 0 trigger
            // a lookup, so a failed parse, which yields 0, is skipped.
            int iRuleSetID = -1;
            DataRow[] oDataRuleRows = null;
            DataSet oDsRuleSet = null;
            string sRuleName = string.Empty;
            // sQueries and sQueryParameters feed query 119 in the create block as plain SQL
            // strings built with their parameters. The remove block instead wraps the same query
            // and parameters in a Wrench_DataContract.Utilities.SQL object through oqueries.
            List<string> sQueries = null;
            List<string> sQueryParameters = null;
            // Parent part id found for a bill of materials. The second stage of that lookup uses
            // it as the PART_ID parameter.
            int iSceId = 0;
            // Link type of a related item. The value 0 is written as "Link" and anything else as
            // "Refer". The removal loop uses -1 to mean that no link type has been found yet.
            int iRelatedValue = -1;
            // Numeric forms of sOld and sNew for decimal columns. TryParse leaves 0 in either one
            // when its text does not parse.
            double dNew = 0; double dOld = 0;
            List<Wrench_DataContract.Utilities.SQL> oqueries = null;
            // LOG_OPERATION_TYPE of a removed related item. -1 means the column was not supplied.
            int iLogOp = -1;
            // Guards the rule-removal loop so that, however many RULE_TYPE 0 rows it meets, the
            // rule set removal is logged at most once per call.
            bool bRuleSetLogged;
            try
            {
                #region Set Variables
                // Start trace, paired with the end trace in the finally block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogMethodStrat);
                // Both helpers receive moBaton by ref, so they work against the same context that
                // this method reports its messages into.
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                #endregion
                #region Sanity Check
                // All sections below require both datasets to have tables and at least one status
                // flag. Each section then runs only if its own success flag is present in
                // sProcessStatus, so nothing is logged for a step that did not succeed.
                if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsOldData != null && oDsOldData.Tables.Count > 0 && sProcessStatus.Count > 0)
                {
                        //WorkBreakdown Columns Update action
                        if (sProcessStatus.Contains("sWbsHeaderSuccess") && oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0 && oDsOldData.Tables.Contains("TASK_DETAILS"))
                        {
                            // Only row 0 of INPUT_TASK_DETAILS and of TASK_DETAILS is read. Each
                            // save covers exactly one task.
                            for (int iColumn = 0; iColumn < oDsInput.Tables["INPUT_TASK_DETAILS"].Columns.Count; iColumn++)
                            {
                                // The loop walks the input table's columns rather than the old
                                // table's. A column that exists only in TASK_DETAILS is therefore
                                // never compared or logged.
                                sField = oDsInput.Tables["INPUT_TASK_DETAILS"].Columns[iColumn].ColumnName;
                                // Only columns that exist in both tables and have a non-null input
                                // value are compared. A null in the input means the field was not
                                // sent, not that it was cleared.
                                if (oDsOldData.Tables["TASK_DETAILS"].Columns.Contains(sField) && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sField] != DBNull.Value)
                                {
                                    // The date branch is chosen by the old column's type, because
                                    // the input column may carry the date as text. Both sides are
                                    // normalised to whole seconds, so differences below one second
                                    // produce no entry.
                                    if (oDsOldData.Tables["TASK_DETAILS"].Columns[sField].DataType == typeof(DateTime))
                                    {
                                        // If parsing fails, dtNew keeps DateTime.MinValue and is
                                        // still formatted into sNew. Both sides use the fixed
                                        // "yyyy/MM/dd HH:mm:ss" pattern under en-US, so the text
                                        // comparison below does not depend on the server culture.
                                        // For example, 5 March 2024 14:07 becomes "2024/03/05
                                        // 14:07:00".
                                        DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sField].ToString(), out dtNew);
                                        // A stored NULL date gives an empty old side. When a new
                                        // date is sent, the comparison then sees empty against a
                                        // formatted date and logs the date as newly set.
                                        if (oDsOldData.Tables["TASK_DETAILS"].Rows[0][sField] != DBNull.Value)
                                        {
                                            DateTime.TryParse(oDsOldData.Tables["TASK_DETAILS"].Rows[0][sField].ToString(), out dtOld);
                                            sOld = dtOld.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }
                                        else
                                            sOld = string.Empty;
                                        sNew = dtNew.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                    }
                                    else
                                    {
                                        // sNew is cleared before each lookup because GetFieldValue
                                        // fills it by ref. When the lookup is skipped, such as an
                                        // empty key, the new value is logged as empty rather than
                                        // carrying over from the previous column.
                                        sNew = string.Empty;

                                        // A new parameter set for every column, so a key parameter
                                        // added for the previous column is not sent with this
                                        // column's lookup.
                                        oDataSet = new DataSet();
                                        // Raw input text of the key. For the lookup fields, its
                                        // Length decides whether a lookup runs at all; an empty
                                        // key leaves sNew empty.
                                        sPropertyValue = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sField].ToString();
                                        // Key columns are resolved to readable names in their
                                        // master tables. Every column not listed here falls to the
                                        // default branch, which compares raw text.
                                        switch (sField)
                                        {
                                            // GENO_KEY, DOC_GENO_KEY and PART_GENO_KEY all resolve
                                            // through GENEALOGY.GENEALOGY_STRING. Each compares
                                            // against a different old column: OBJECT_DESC,
                                            // DOC_GENO and PART_GENO respectively.
                                            case "GENO_KEY":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("GENEALOGY", "GENEALOGY_STRING", ref sNew, oDataSet);
                                                }
                                                // For key-type fields, both sides are compared as
                                                // display text. The new side is looked up from the
                                                // key, and the old side is taken from a descriptive
                                                // column that the old-data query already returned,
                                                // so the log shows names rather than ids.
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["OBJECT_DESC"].ToString();
                                                break;
                                            // The team key resolves to WF_TEAM_MST.WF_TEAM_NAME.
                                            // An empty key leaves sNew empty, so clearing the team
                                            // logs the old name against empty.
                                            case "WF_TEAM_ID":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("WF_TEAM_MST", "WF_TEAM_NAME", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["WF_TEAM_NAME"].ToString();
                                                break;
                                            // Unlike the other key fields, this lookup has no
                                            // length check, so an empty CHECKLIST_ID is still sent
                                            // as the CHKL_TRN_ID parameter. The result is compared
                                            // with the old CHKL_DESCR.
                                            case "CHECKLIST_ID":
                                                CSQLManager.MakeParm(ref oDataSet, "CHKL_TRN_ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                oDBManager.GetFieldValue<String>("CHKL_TRN_HDR", "DESCR", ref sNew, oDataSet);
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["CHKL_DESCR"].ToString();
                                                break;
                                            // System codes are scoped to the task's order. The
                                            // lookup passes the input SYSTEM_ID as ORD_SYS_ID
                                            // together with the ORDER_ID taken from the old row,
                                            // both with the EqualTo operator.
                                            case "SYSTEM_ID":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    // If ORDER_ID in the old row does not parse, iID
                                                    // becomes 0, and "0" is what goes into the ORDER_ID
                                                    // parameter.
                                                    int.TryParse(oDsOldData.Tables["TASK_DETAILS"].Rows[0]["ORDER_ID"].ToString(), out iID);
                                                    CSQLManager.MakeParm(ref oDataSet, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.TextType, iID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("ORDER_SYSTEM", "SYSTEM_CODE", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["SYSTEM_CODE"].ToString();
                                                break;
                                            // Same order-scoped pattern as SYSTEM_ID. ORD_AREA_ID
                                            // and ORDER_ID select ORDER_AREA.AREA_DESCRIPTION,
                                            // which is compared with the old AREA_DESCRIPTION.
                                            case "AREACODE_ID":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    int.TryParse(oDsOldData.Tables["TASK_DETAILS"].Rows[0]["ORDER_ID"].ToString(), out iID);
                                                    CSQLManager.MakeParm(ref oDataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.TextType, iID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("ORDER_AREA", "AREA_DESCRIPTION", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["AREA_DESCRIPTION"].ToString();
                                                break;
                                            case "DOC_GENO_KEY":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("GENEALOGY", "GENEALOGY_STRING", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["DOC_GENO"].ToString();
                                                break;
                                            // The origin code is matched against the ID column of
                                            // DOC_ORG_MSTR. The resulting DESCR is compared with
                                            // the old ORIGIN_DESCR.
                                            case "DOC_ORGIN_CODE":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("DOC_ORG_MSTR", "DESCR", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["ORIGIN_DESCR"].ToString();
                                                break;
                                            // The origin name code is matched against ORIGIN_CODE
                                            // in ORIGIN. ORIGIN_NAME is compared with the old
                                            // ORIGIN_NAME.
                                            case "ORGIN_NAME_CODE":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_CODE", CEnumerator.DBManager.DataTypes.DateType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("ORIGIN", "ORIGIN_NAME", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["ORIGIN_NAME"].ToString();
                                                break;
                                            case "PART_GENO_KEY":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("GENEALOGY", "GENEALOGY_STRING", ref sNew, oDataSet);
                                                }
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["PART_GENO"].ToString();
                                                break;
                                            // Remarks are free text, so no lookup is made. Both
                                            // sides come straight from the two rows before the
                                            // carriage returns are removed.
                                            case "REMARKS":
                                                sNew = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REMARKS"].ToString();
                                                // Carriage returns are removed from both sides so
                                                // that a change from CRLF to LF line endings alone
                                                // does not count as an edit.
                                                sNew = sNew.Replace("\r", "");
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0]["REMARKS"].ToString();
                                                sOld = sOld.Replace("\r", "");

                                                break;
                                            // Both sides of a parent change are shown as WBS_CODE
                                            // values from WBS_DETAILS. For example, moving a task
                                            // from parent code 1.2 to 1.3 logs "1.2" to "1.3"
                                            // rather than two task ids.
                                            case "PARENT_ID":
                                                if (sPropertyValue.Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, sPropertyValue, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("WBS_DETAILS", "WBS_CODE", ref sNew, oDataSet);
                                                }

                                                // The old parent code is looked up only when a
                                                // PARENT_ID is stored. Otherwise sOld stays
                                                // empty. A fresh
                                                // DataSet is needed so the new-parent parameter is
                                                // not sent along with this one.
                                                sOld = string.Empty;
                                                // Both the DBNull test and the Length test are
                                                // needed: a NULL and an empty string each mean that
                                                // no parent is stored.
                                                if (oDsOldData.Tables["TASK_DETAILS"].Rows[0]["PARENT_ID"] != DBNull.Value && oDsOldData.Tables["TASK_DETAILS"].Rows[0]["PARENT_ID"].ToString().Length > 0)
                                                {
                                                    oDataSet = new DataSet();
                                                    CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, oDsOldData.Tables["TASK_DETAILS"].Rows[0]["PARENT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oDBManager.GetFieldValue<String>("WBS_DETAILS", "WBS_CODE", ref sOld, oDataSet);
                                                }
                                                break;

                                            // Columns without a lookup compare their text
                                            // directly. Decimal columns among them are compared
                                            // numerically just below, not by this text.
                                            default:
                                                sNew = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sField].ToString();
                                                sOld = oDsOldData.Tables["TASK_DETAILS"].Rows[0][sField].ToString();
                                                break;
                                        }
                                    }
                                    // Decimal columns are compared as numbers, not text, so
                                    // formatting differences such as "5" and "5.00" are not logged
                                    // as changes. If either side does not parse, it counts as 0,
                                    // so an empty old value against a new "0" is not logged.
                                    if (oDsOldData.Tables["TASK_DETAILS"].Columns[sField].DataType == typeof(decimal))
                                    {
                                        double.TryParse(sOld, out dOld);
                                        double.TryParse(sNew, out dNew);
                                        if (dOld != dNew)
                                        {
                                            oTools.AuditChange("TASK_DETAILS", sField, sOld, sNew, "");
                                        }
                                    }
                                    else
                                    {
                                        // Plain string equality is exact and case-sensitive, so
                                        // "Open" against "open" is logged as a change.
                                        if (sOld != sNew)
                                        {
                                            // Each changed column produces its own entry under
                                            // TASK_DETAILS, with the column name as the field and
                                            // empty detail text.
                                            oTools.AuditChange("TASK_DETAILS", sField, sOld, sNew, "");
                                        }
                                    }
                                }
                            }

                        }
                        // Shared string variables are reset between sections so that a value from
                        // one section never appears as the old or new value in the next.
                        sOld = string.Empty;
                        sNew = string.Empty;
                        sPropertyValue = string.Empty;

                        // Added resources are logged as a single entry: old is empty and new is a
                        // comma-separated list of user names. For example, three logins give
                        // "A,B,C". A login with no user found adds an empty name.
                        if (sProcessStatus.Contains("sAddResourcesSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE"))
                        {
                            // One USER_MSTR lookup per row to add. The login is matched against
                            // LOGIN_NAME, and the USER_NAME found is appended with a comma.
                            for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count; iRow++)
                            {
                                oDataSet = new DataSet();
                                // A new parameter set per row, so each lookup carries only this
                                // row's login.
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DateType, oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iRow]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                sWfAssignmentUpdate = string.Empty;
                                oDBManager.GetFieldValue<String>("USER_MSTR", "USER_NAME", ref sWfAssignmentUpdate, oDataSet);
                                sPropertyValue += sWfAssignmentUpdate + ",";
                            }
                            // TrimEnd removes the trailing comma that the loop appends after every
                            // name.
                            if (sPropertyValue.Length > 0)
                                sPropertyValue = sPropertyValue.TrimEnd(splitter);
                            // Checked again after trimming. If every lookup came back empty, the
                            // text is only commas and TrimEnd reduces it to nothing. For example,
                            // two unknown logins give ",," and then "", so no entry is written.
                            if (sPropertyValue.Length > 0)
                            {
                                sNew = sPropertyValue;
                                // Old empty and new holding the names is what marks this entry as
                                // an addition.
                                oTools.AuditChange("TASK_RESOURCES", "LOGIN_NAME", sOld, sNew, "");                                
                            }
                        }

                        sOld = string.Empty;
                        sNew = string.Empty;
                        sPropertyValue = string.Empty;
                        // Removals mirror additions: the joined list goes into the old value and
                        // the new value stays empty.
                        if (sProcessStatus.Contains("sRemoveResourcesSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_REMOVE"))
                        {
                            // Same name-building loop as the additions, reading
                            // INPUT_TASK_RESOURCES_REMOVE instead.
                            for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows.Count; iRow++)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DateType, oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows[iRow]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                sWfAssignmentUpdate = string.Empty;
                                oDBManager.GetFieldValue<String>("USER_MSTR", "USER_NAME", ref sWfAssignmentUpdate, oDataSet);
                                sPropertyValue += sWfAssignmentUpdate + ",";
                            }
                            if (sPropertyValue.Length > 0)
                                sPropertyValue = sPropertyValue.TrimEnd(splitter);
                            if (sPropertyValue.Length > 0)
                            {
                                // Putting the list into sOld and leaving sNew empty marks the
                                // entry as a removal.
                                sOld = sPropertyValue;
                                oTools.AuditChange("TASK_RESOURCES", "LOGIN_NAME", sOld, sNew, "");                                
                            }
                        }

                        sOld = string.Empty;
                        sNew = string.Empty;
                        sPropertyValue = string.Empty;
                        // Updates need the old TASK_RESOURCE rows to get the previous DURATION. An
                        // input row whose login has no match there is passed over without any
                        // entry.
                        if (sProcessStatus.Contains("sUpdateResourcesSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_UPDATE") && oDsOldData.Tables.Contains("TASK_RESOURCE"))
                        {
                            for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows.Count; iRow++)
                            {
                                // Single quotes are doubled so that a login name containing an
                                // apostrophe does not break the DataTable.Select filter
                                // expression.
                                oDataRows = oDsOldData.Tables["TASK_RESOURCE"].Select("LOGIN_NAME='" + oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows[iRow]["LOGIN_NAME"].ToString().Replace("'", "''") + "'");
                                // Only the first matching old row is used, even if the filter
                                // returns more than one.
                                if (oDataRows.Length > 0)
                                {
                                    oDataSet = new DataSet();
                                    // The lookup uses the login from the matched old row. The
                                    // resulting user name only labels the entry's detail text.
                                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DateType, oDataRows[0]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    sWfAssignmentUpdate = string.Empty;
                                    oDBManager.GetFieldValue<String>("USER_MSTR", "USER_NAME", ref sWfAssignmentUpdate, oDataSet);
                                    // Only DURATION is audited for updated resources. The user
                                    // name is attached as detail text, so entries for different
                                    // users stay distinguishable.
                                    oTools.AuditChange("TASK_RESOURCES", "DURATION",
                                    oDataRows[0]["DURATION"].ToString(),
                                    oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows[iRow]["DURATION"].ToString(),
                                     "(" + sWfAssignmentUpdate + ")");
                                }
                            }
                        }
                        sOld = string.Empty;
                        sNew = string.Empty;
                        sPropertyValue = string.Empty;
                        // Access resources depend on the same add and remove flags as task
                        // resources, but they log raw login names without a user-name lookup.
                        if (sProcessStatus.Contains("sAddResourcesSuccess") && oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE"))
                        {
                            // Access resources append the login names exactly as they appear in
                            // the input. For example, two rows give "login1,login2".
                            for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count; iRow++)
                            {
                                sPropertyValue += oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows[iRow]["LOGIN_NAME"].ToString() + ",";
                            }
                            if (sPropertyValue.Length > 0)
                                sPropertyValue = sPropertyValue.TrimEnd(splitter);
                            if (sPropertyValue.Length > 0)
                            {
                                sNew = sPropertyValue;
                                oTools.AuditChange("TASK_ACCESS_RESOURCES", "LOGIN_NAME", sOld, sNew, "");                                
                            }
                        }

                        sOld = string.Empty;
                        sNew = string.Empty;
                        sPropertyValue = string.Empty;
                        // Mirrors the access additions, with the joined logins placed in sOld.
                        if (sProcessStatus.Contains("sRemoveResourcesSuccess") && oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_REMOVE"))
                        {

                            for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Count; iRow++)
                            {
                                sPropertyValue += oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows[iRow]["LOGIN_NAME"].ToString() + ",";
                            }
                            if (sPropertyValue.Length > 0)
                                sPropertyValue = sPropertyValue.TrimEnd(splitter);
                            if (sPropertyValue.Length > 0)
                            {
                                sOld = sPropertyValue;
                                oTools.AuditChange("TASK_ACCESS_RESOURCES", "LOGIN_NAME", sOld, sNew, "");                               
                            }
                        }
                        #region Related Items

                        // sField is reused here as the accumulator for item descriptions, so it is
                        // cleared before the attach loop.
                        sOld = String.Empty;
                        sField = String.Empty;
                        if (sProcessStatus.Contains("sAttachingRelatedItemsSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_CREATE"))
                        {
                            // All attached items are collected into one entry, not one entry per
                            // item.
                            for (int iJobCardIndex = 0; iJobCardIndex < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count; iJobCardIndex++)
                            {
                                // Values that fail to parse become 0 through TryParse, so a bad
                                // OBJECT_TYPE maps to enum value 0.
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[iJobCardIndex]["OBJECT_TYPE"].ToString(), out iID);
                                // OBJECT_ID goes into iLocID, which supplies the key for the
                                // lookup chosen by the object type.
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[iJobCardIndex]["OBJECT_ID"].ToString(), out iLocID);
                                // A NULL or non-numeric LINK_TYPE parses to 0, so such an item is
                                // described as "Link".
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[iJobCardIndex]["LINK_TYPE"].ToString(), out iRelatedValue);
                                // OBJECT_TYPE is cast directly to the Objects enum. Types not
                                // handled in the switch still produce an entry, but with an empty
                                // name.
                                eObject = (Wrench_Shared.CEnumerator.Objects)iID;
                                // Cleared per row, so an object type with no case below gives an
                                // empty name instead of the previous item's name.
                                sNew = String.Empty;
                                switch (eObject)
                                {
                                    // Documents are named by DOC_INFO.DOC_NO and found by IDOC_ID.
                                    case Wrench_Shared.CEnumerator.Objects.DocumentInformation:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("DOC_INFO", "DOC_NO", ref sNew, oDataSet);
                                        break;
                                    // A related task is named by its TASK_NAME in WBS_DETAILS.
                                    case Wrench_Shared.CEnumerator.Objects.WorkBreakdownStructure:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("WBS_DETAILS", "TASK_NAME", ref sNew, oDataSet);
                                        break;
                                    // Parts are named by PART_MASTER.PART_NO.
                                    case Wrench_Shared.CEnumerator.Objects.PartMaster:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("PART_MASTER", "PART_NO", ref sNew, oDataSet);
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.BillOfMaterials:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "BOM_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        // A bill of materials is shown by its parent part number,
                                        // which takes two lookups: BOM header to parent part id,
                                        // then part id to PART_NO.
                                        oDBManager.GetFieldValue<int>("BOM_HDR", "PARENT_PART_ID", ref iSceId, oDataSet);
                                        // A new DataSet is created for the second stage, so the
                                        // BOM_ID parameter is not sent along with PART_ID.
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.TextType, iSceId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("PART_MASTER", "PART_NO", ref sNew, oDataSet);
                                        break;
                                    // Job cards are named by MOM_DETAILS.ITEM_HEADER and found by
                                    // ITEM_ID.
                                    case Wrench_Shared.CEnumerator.Objects.JobCard:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "ITEM_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("MOM_DETAILS", "ITEM_HEADER", ref sNew, oDataSet);
                                        break;

                                }
                                // LINK_TYPE 0 is shown as "Link" and any other value as "Refer".
                                // For example: Link PartMaster 'P-100'.
                                if (iRelatedValue == 0)
                                    sField += "Link" + " " + eObject + " '" + sNew + "'" + ",";
                                else
                                    sField += "Refer" + " " + eObject + " '" + sNew + "'" + ",";
                            }
                        }
                        // This block runs whether or not the attach section ran. Because sField
                        // was cleared beforehand, nothing is logged when the section was skipped.
                        if (sField.Length > 0)
                            sField = sField.TrimEnd(splitter);
                        if (sField.Length > 0)
                        {
                            sNew = sField;
                            // Attachments are logged as a single RELATED_ITEMS entry with an empty
                            // old value and all descriptions as the new value.
                            oTools.AuditChange("RELATED_ITEMS", "OBJECT", sOld, sNew, "");
                        }

                        sNew = string.Empty;
                        sField = string.Empty;
                        if (sProcessStatus.Contains("sRemovingRelatedItemsSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE"))
                        {
                            for (int iJobCardIndex = 0; iJobCardIndex < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count; iJobCardIndex++)
                            {
                                // Both optional values are reset for each row, so a value read for
                                // one removed item never applies to the next one.
                                iLogOp = -1;
                                iRelatedValue = -1;

                                // OBJECT_TYPE and OBJECT_ID are needed both for the WBS_OBJECTS
                                // fallback and for the name lookup below.
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[iJobCardIndex]["OBJECT_TYPE"].ToString(), out iID);
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[iJobCardIndex]["OBJECT_ID"].ToString(), out iLocID);
                                // LOG_OPERATION_TYPE and LINK_TYPE are optional columns; when they
                                // are absent, the defaults remain.
                                if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LOG_OPERATION_TYPE"))
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[iJobCardIndex]["LOG_OPERATION_TYPE"].ToString(), out iLogOp);
                                }
                                // A DBNull LINK_TYPE is skipped, so iRelatedValue stays negative.
                                if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LINK_TYPE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[iJobCardIndex]["LINK_TYPE"] != DBNull.Value)
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[iJobCardIndex]["LINK_TYPE"].ToString(), out iRelatedValue);

                                }

                                // The fallback lookup reads TASK_ID from row 0 of INPUT_MAIN, so
                                // that table must be present whenever a removed row lacks a
                                // LINK_TYPE.
                                oDataSet = new DataSet();
                                // A negative iRelatedValue means no usable LINK_TYPE came in with
                                // the input row, so the stored link type is read from WBS_OBJECTS
                                // using the task, object id and object type. iRelatedValue is
                                // reset at the start of each row.
                                if (iRelatedValue < 0)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TextType, iID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // If this lookup leaves iRelatedValue at -1, the item is
                                    // described as "Refer" below, because only exactly 0 gives
                                    // "Link".
                                    oDBManager.GetFieldValue<int>("WBS_OBJECTS", "LINK_TYPE", ref iRelatedValue, oDataSet);

                                }
                                eObject = (Wrench_Shared.CEnumerator.Objects)iID;
                                // Cleared per row so that an unmatched object type contributes an
                                // empty name.
                                sOld = string.Empty;
                                //get the Value based on the input-changes
                                switch (eObject)
                                {
                                    case Wrench_Shared.CEnumerator.Objects.DocumentInformation:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("DOC_INFO", "DOC_NO", ref sOld, oDataSet);
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.WorkBreakdownStructure:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("WBS_DETAILS", "TASK_NAME", ref sOld, oDataSet);
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.PartMaster:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("PART_MASTER", "PART_NO", ref sOld, oDataSet);
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.BillOfMaterials:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "BOM_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        // Same two-step bill of materials resolution as on the
                                        // attach side: BOM header to parent part id, then part id
                                        // to PART_NO.
                                        oDBManager.GetFieldValue<int>("BOM_HDR", "PARENT_PART_ID", ref iSceId, oDataSet);
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.TextType, iSceId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("PART_MASTER", "PART_NO", ref sOld, oDataSet);
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.JobCard:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "ITEM_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("MOM_DETAILS", "ITEM_HEADER", ref sOld, oDataSet);
                                        break;
                                }
                                //attach object                                
                                if (iRelatedValue == 0)
                                    sField += "Link" + " " + eObject + " " + sOld + ",";
                                else
                                    sField += "Refer" + " " + eObject + " " + sOld + ",";
                            }
                        }
                        if (sField.Length > 0)
                            sField = sField.TrimEnd(splitter);
                        if (sField.Length > 0)
                        {
                            sOld = sField;
                            // iLogOp holds the value read for the last row of
                            // INPUT_TASK_RELATED_ITEMS_REMOVE, since it is reset to -1 at the
                            // start of each row. A value of 10 writes one audit entry through
                            // AuditChange. Any other value, including -1 when the column is
                            // absent, adds a plain "<items> detached." line to moBaton.AuditChange
                            // instead.
                            if (iLogOp == 10)
                            {
                                oTools.AuditChange("RELATED_ITEMS", "OBJECT", sOld, sNew, "");
                            }
                            else
                            {
                                // With several rows the joined text is still one line. For
                                // example, "Link PartMaster P-100,Refer JobCard JC-7 detached.".
                                moBaton.AuditChange.Add(sOld + " detached.");
                            }

                        }

                        sNew = String.Empty;
                        sOld = String.Empty;
                        sField = String.Empty;
                        // Weightage updates also need the old RELATED_ITEMS rows, which provide
                        // the previous weightage and the label text.
                        if (sProcessStatus.Contains("sUpdatingRelatedItemsSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_UPDATE") && oDsOldData.Tables.Contains("RELATED_ITEMS"))
                        {
                            for (int iJobCardIndex = 0; iJobCardIndex < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Count; iJobCardIndex++)
                            {
                                // Weightage changes are matched only against old rows with
                                // LINK_TYPE 0, so only "Link" items are checked for weightage
                                // edits. OBJECT_ID and OBJECT_TYPE are put into the filter
                                // unquoted, so they must be numeric.
                                oDataRows = oDsOldData.Tables["RELATED_ITEMS"].Select("OBJECT_ID=" + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[iJobCardIndex]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE=" + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[iJobCardIndex]["OBJECT_TYPE"].ToString() + " AND LINK_TYPE=" + 0);
                                // The detail label combines the old row's OBJ_NO and
                                // OBJECT_TYPE_DESC. For example, "(P-100[Part])".
                                if (oDataRows.Length > 0)
                                {
                                    // An entry is written for every matched row without comparing
                                    // old and new WEIGHTAGE, so equal values are logged too.
                                    oTools.AuditChange("RELATED_ITEMS", "WEIGHTAGE",
                                    oDataRows[0]["WEIGHTAGE"].ToString(),
                                    oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[iJobCardIndex]["WEIGHTAGE"].ToString(),
                                    "(" + oDataRows[0]["OBJ_NO"].ToString() + "[" + oDataRows[0]["OBJECT_TYPE_DESC"].ToString() + "])");
                                }
                            }
                        }
                        #endregion
                        // From this point on, iLocID holds the task id that the rule queries use.
                        // It is reassigned by the correspondence loops further below.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iLocID);
                        #region WBS log Rule Create
                        // This block reads INPUT_RULE_CREATE without checking that the table
                        // exists, so the table must be present whenever this flag is set.
                        if (sProcessStatus.Contains("sCreateTaskRuleSuccess") && oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                        {
                            // A RULE_TYPE 0 row carries the rule set. Only its first row is used,
                            // and its name is fetched with query 119 for the rule set and task.
                            oDataRows = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE = 0");
                            if (oDataRows != null && oDataRows.Length > 0)
                            {
                                // RULE_ID of the RULE_TYPE 0 row is taken as the rule set id for
                                // query 119.
                                int.TryParse(oDataRows[0]["RULE_ID"].ToString(), out iRuleSetID);
                                if (iRuleSetID > 0)
                                {
                                    sQueries = new List<string>();
                                    sQueryParameters = new List<string>();
                                    oDsRuleSet = new DataSet();
                                    // The parameters go in the order rule set id then task id, and
                                    // GetSQL receives them in that order.
                                    sQueryParameters.Add(iRuleSetID.ToString());
                                    sQueryParameters.Add(iLocID.ToString());

                                    // A new CDBManager is created for the rule-set query, and
                                    // later blocks use this instance as well.
                                    oDBManager = new CDBManager(ref moBaton);
                                    // The GetSQL overload with parameters returns one SQL string,
                                    // which is passed in a plain string list.
                                    sQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 119, sQueryParameters));
                                    oDsRuleSet = oDBManager.GetData(sQueries, false);
                                    // Tables[0].Rows[0] assumes query 119 returns a row. If it
                                    // returns none, the exception is caught below and reported as
                                    // a message, and the remaining sections are skipped.
                                    sRuleName = oDsRuleSet.Tables[0].Rows[0]["RULE_SET_NAME"].ToString();
                                    sOld = string.Empty;
                                    // The rule set appears as added: empty old value and
                                    // RULE_SET_NAME as the new value.
                                    oTools.AuditChange("WBS_TASK_RULE_SET", "RULE_SET_ID", sOld, sRuleName, "");
                                }
                            }
                            // Rules other than the set row are logged one by one as new, using
                            // their description.
                            oDataRows = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE <> 0");
                            if (oDataRows != null && oDataRows.Length > 0)
                            {
                                // Each non-set rule gets its own WBS_TASK_RULES entry, with its
                                // RULE_DESCRIPTION as the new value.
                                for (int iRuleIndex = 0; iRuleIndex < oDataRows.Length; iRuleIndex++)
                                {
                                    sOld = string.Empty;
                                    oTools.AuditChange("WBS_TASK_RULES", "RULE_ID", sOld, oDataRows[iRuleIndex]["RULE_DESCRIPTION"].ToString(), "");
                                }
                            }
                        }
                        #endregion
                        #region WBS log Rule Update
                        // Updates compare against the RULE_SET_DETAILS rows loaded before the
                        // save, and they run only when that table holds at least one row.
                        if (sProcessStatus.Contains("sUpdateTaskRuleSuccess") && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0 && oDsOldData.Tables.Contains("RULE_SET_DETAILS") && oDsOldData.Tables["RULE_SET_DETAILS"].Rows.Count > 0)
                        {
                            for (int iRuleIndex = 0; iRuleIndex < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; iRuleIndex++)
                            {
                                // int.Parse throws on a non-numeric RULE_ID. The value is
                                // normalised before it goes into the Select filter.
                                oDataRuleRows = oDsOldData.Tables["RULE_SET_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex]["RULE_ID"].ToString()).ToString());
                                if (oDataRuleRows != null && oDataRuleRows.Length > 0)
                                {
                                    // The columns walked are those of the old RULE_SET_DETAILS
                                    // table. Each listed column is then read by name from the
                                    // input row, so INPUT_RULE_UPDATE must carry every listed
                                    // column that the old table has, or the indexer throws into
                                    // the catch block.
                                    for (int iColumn = 0; iColumn < oDataRuleRows[0].Table.Columns.Count; iColumn++)
                                    {
                                        sField = oDataRuleRows[0].Table.Columns[iColumn].ColumnName;
                                        // Reset per column, so a listed field that the input
                                        // leaves NULL compares empty with empty and writes
                                        // nothing.
                                        sOld = string.Empty;
                                        sNew = string.Empty;
                                        // Only these rule columns are audited; any other column in
                                        // RULE_SET_DETAILS is ignored.
                                        if (sField == "RULE_DESCRIPTION" || sField == "COMPLETION_PERCENTAGE" || sField == "FORECAST_FINISH_DATE" || sField == "PLAN_FINISH_DATE" || sField == "ACT_FINISH_DATE" || sField == "SL_NO" || sField == "RULE_TEXT" || sField == "SCHEDULE_CODE")
                                        {
                                            // As in the header section, the old column's type
                                            // decides whether the values are compared as formatted
                                            // dates.
                                            if (oDataRuleRows[0].Table.Columns[iColumn].DataType == typeof(DateTime))
                                            {
                                                // A NULL input date skips the whole date branch, so
                                                // it is never logged as clearing the date.
                                                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField] != DBNull.Value)
                                                {
                                                    DateTime.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField].ToString(), out dtNew);
                                                    DateTime.TryParse(oDataRuleRows[0][sField].ToString(), out dtOld);
                                                    // An empty date on either side is logged as empty
                                                    // text instead of the formatted MinValue that a
                                                    // failed parse leaves behind.
                                                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField] == DBNull.Value || oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField].ToString().Length == 0)
                                                        sNew = string.Empty;
                                                    else
                                                        sNew = dtNew.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                    if (oDataRuleRows[0][sField] == DBNull.Value || oDataRuleRows[0][sField].ToString().Length == 0)
                                                        sOld = string.Empty;
                                                    else
                                                        sOld = dtOld.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                }
                                            }
                                            else if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField] != DBNull.Value)
                                            {
                                                // Non-date fields compare the text of both rows,
                                                // trimmed in the test below.
                                                sOld = oDataRuleRows[0][sField].ToString();
                                                sNew = oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleIndex][sField].ToString();
                                            }
                                            // Values are trimmed before comparing, so changes that
                                            // only add or remove surrounding spaces are not
                                            // logged.
                                            if (sOld.Trim() != sNew.Trim())
                                            {
                                                // The detail uses the old RULE_DESCRIPTION. For
                                                // example, renaming rule "Inspect" to "Inspect all"
                                                // logs with the detail "in Rule 'Inspect'".
                                                sChangeDetails = "in Rule '" + oDataRuleRows[0]["RULE_DESCRIPTION"].ToString() + "'";
                                                oTools.AuditChange("WBS_TASK_RULES", sField, sOld, sNew, sChangeDetails);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        #region WBS log Rule Remove
                        // Both removal blocks read INPUT_RULE_SET_REMOVE directly, so that table
                        // must exist whenever sRemoveTaskRuleSuccess is set.
                        if (sProcessStatus.Contains("sRemoveTaskRuleSuccess") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                        {
                            // Each listed rule set with an id above 0 gets one removal entry: its
                            // RULE_SET_NAME from ORDER_RULE_SET_MSTR as the old value and empty as
                            // the new value.
                            for (int iRuleSetIndex = 0; iRuleSetIndex < oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count; iRuleSetIndex++)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows[iRuleSetIndex]["RULE_SET_ID"].ToString(), out iRuleSetID);
                                if (iRuleSetID > 0)
                                {
                                    oDataSet = new DataSet();
                                    // A new CDBManager is created for each rule set, and the later
                                    // sections keep using the last one created.
                                    oDBManager = new CDBManager(ref moBaton);
                                    CSQLManager.MakeParm(ref oDataSet, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.TextType, iRuleSetID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oDBManager.GetFieldValue<String>("ORDER_RULE_SET_MSTR", "RULE_SET_NAME", ref sRuleName, oDataSet);
                                    sNew = string.Empty;
                                    oTools.AuditChange("WBS_TASK_RULE_SET", "RULE_SET_ID", sRuleName, sNew, "");
                                }
                            }
                        }
                        // This block also reads RULE_SET_DETAILS from the old data without
                        // checking that it exists, so both that table and INPUT_RULE_REMOVE must
                        // be present with this flag.
                        if (sProcessStatus.Contains("sRemoveTaskRuleSuccess") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                        {
                            // Reset once before the loop, so the once-per-call limit covers all
                            // rows of INPUT_RULE_REMOVE.
                            bRuleSetLogged = false;
                            for (int iRuleIndex = 0; iRuleIndex < oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count; iRuleIndex++)
                            {
                                // Cleared per row, so a rule with no matching old row is logged
                                // with an empty old value.
                                sOld = string.Empty;
                                sNew = string.Empty;
                                // Only rules with RULE_TYPE 0 take this branch; they stand for the
                                // rule set as a whole. Other rules fall through to the else branch
                                // and are logged by their own description.
                                oDataRuleRows = oDsOldData.Tables["RULE_SET_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["INPUT_RULE_REMOVE"].Rows[iRuleIndex]["RULE_ID"].ToString()).ToString() + "AND RULE_TYPE = 0");
                                if (oDataRuleRows != null && oDataRuleRows.Length > 0)
                                {
                                    // RULE_SET_ID is read from the old row and checked against the
                                    // rule-set removals already listed in the input.
                                    int.TryParse(oDataRuleRows[0]["RULE_SET_ID"].ToString(), out iRuleSetID);
                                    // The rule set is logged as removed only once per call,
                                    // tracked by bRuleSetLogged. It is also skipped when the same
                                    // set is already listed in INPUT_RULE_SET_REMOVE, because the
                                    // rule set removal block above has already logged it.
                                    if (iRuleSetID > 0 && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Select("RULE_SET_ID=" + iRuleSetID.ToString()).Length == 0 && !bRuleSetLogged)
                                    {
                                        // iRuleSetID is overwritten here with the RULE_ID of the
                                        // matched row. That RULE_ID is what goes in as the first
                                        // parameter of query 119, just as in the create block.
                                        int.TryParse(oDataRuleRows[0]["RULE_ID"].ToString(), out iRuleSetID);
                                        sQueries = new List<string>();
                                        oqueries = new List<Wrench_DataContract.Utilities.SQL>();
                                        sQueryParameters = new List<string>();
                                        oDsRuleSet = new DataSet();
                                        sQueryParameters.Add(iRuleSetID.ToString());
                                        sQueryParameters.Add(iLocID.ToString());

                                        oDBManager = new CDBManager(ref moBaton);
                                        // GetSQL is called here without parameters, and the
                                        // parameter list travels in the SQL object's Parameter
                                        // property instead.
                                        oqueries.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 119), Parameter = sQueryParameters });
                                        oDsRuleSet = oDBManager.GetData(oqueries, false);
                                        // As in the create block, Tables[0].Rows[0] expects query
                                        // 119 to return a row. If it returns none, the exception
                                        // goes to the catch block.
                                        sRuleName = oDsRuleSet.Tables[0].Rows[0]["RULE_SET_NAME"].ToString();
                                        sNew = string.Empty;
                                        oTools.AuditChange("WBS_TASK_RULE_SET", "RULE_SET_ID", sRuleName, sNew, "");
                                        // Set only after the entry is written, so a failed lookup
                                        // does not stop a later row from logging the set.
                                        bRuleSetLogged = true;
                                    }
                                }
                                else
                                {
                                    sNew = string.Empty;
                                    // The second select drops the RULE_TYPE condition, so that a
                                    // non-set rule still finds its description. If no row is
                                    // found, the entry is written with an empty old value.
                                    oDataRuleRows = oDsOldData.Tables["RULE_SET_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["INPUT_RULE_REMOVE"].Rows[iRuleIndex]["RULE_ID"].ToString()).ToString());
                                    if (oDataRuleRows != null && oDataRuleRows.Length > 0)
                                    {
                                        sOld = oDataRuleRows[0]["RULE_DESCRIPTION"].ToString();
                                    }
                                    // Each non-set rule gets its own entry: its description as the
                                    // old value and empty as the new value.
                                    oTools.AuditChange("WBS_TASK_RULES", "RULE_ID", sOld, sNew, "");
                                }
                            }
                        }
                        #endregion
                        #region Correspondence
                        // The correspondence sections reuse sField as their accumulator, so it is
                        // cleared here.
                        sOld = string.Empty;
                        sField = string.Empty;
                        if (sProcessStatus.Contains("sAttachCorrespondenceSuccess") && oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE"))
                        {
                            for (int iCorrIndex = 0; iCorrIndex < oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count; iCorrIndex++)
                            {
                                // A CORR_ID that does not parse becomes 0, and 0 is then passed as
                                // the document query's parameter.
                                int.TryParse(oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[iCorrIndex]["CORR_ID"].ToString(), out iLocID);
                                // Correspondence is always treated as DocumentInformation, so only
                                // the first case of this switch runs.
                                eObject = Wrench_Shared.CEnumerator.Objects.DocumentInformation;
                                sNew = string.Empty;
                                switch (eObject)
                                {
                                    case Wrench_Shared.CEnumerator.Objects.DocumentInformation:
                                        oDataSet = new DataSet();
                                        sQueryParameters = new List<string>();
                                        oqueries = new List<Wrench_DataContract.Utilities.SQL>();
                                        // Query 44 receives the correspondence id as its only
                                        // parameter.
                                        sQueryParameters.Add(iLocID.ToString());
                                        // FilterFields narrows query 44 to DOC_NO. If no row comes
                                        // back, the document shows as empty text.
                                        oqueries.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DocumentInformation, 44), "DOC_NO"), Parameter = sQueryParameters });
                                        oDataSet = oDBManager.GetData(oqueries, false);
                                        // The guard covers a null result, no tables and no rows.
                                        // Any of these leaves the document number empty instead of
                                        // throwing.
                                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                            sNew = oDataSet.Tables[0].Rows[0]["DOC_NO"].ToString();
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.WorkBreakdownStructure:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("WBS_DETAILS", "TASK_NAME", ref sNew, oDataSet);
                                        break;
                                }
                                // Each item is written as "DOC_NO(DocumentInformation)" and joined
                                // with commas.
                                sField += sNew + "(" + eObject + ")" + ",";
                            }
                            if (sField.Length > 0)
                                sField = sField.TrimEnd(splitter);
                            if (sField.Length > 0)
                            {
                                // Attached correspondence is logged as one CORRESPONDENCE entry
                                // with empty old and the joined list as new.
                                sNew = sField;
                                oTools.AuditChange("CORRESPONDENCE", "OBJECT", sOld, sNew, "");
                            }
                        }

                        sNew = string.Empty;
                        sField = string.Empty;
                        if (sProcessStatus.Contains("sDetachCorrespondenceSuccess") && oDsInput.Tables.Contains("DETACH_CORRESPONDENCE"))
                        {
                            for (int iCorrIndex = 0; iCorrIndex < oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count; iCorrIndex++)
                            {
                                // Detached correspondence is resolved the same way, but each
                                // document number goes into sOld.
                                int.TryParse(oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[iCorrIndex]["CORR_ID"].ToString(), out iLocID);
                                eObject = Wrench_Shared.CEnumerator.Objects.DocumentInformation;
                                sOld = string.Empty;
                                switch (eObject)
                                {
                                    case Wrench_Shared.CEnumerator.Objects.DocumentInformation:
                                        oDataSet = new DataSet();
                                        sQueryParameters = new List<string>();
                                        oqueries = new List<Wrench_DataContract.Utilities.SQL>();
                                        sQueryParameters.Add(iLocID.ToString());
                                        oqueries.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DocumentInformation, 44), "DOC_NO"), Parameter = sQueryParameters });
                                        oDataSet = oDBManager.GetData(oqueries, false);
                                        // Same guard as on the attach side. A missing document
                                        // contributes "(DocumentInformation)" with no number in
                                        // front.
                                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                            sOld = oDataSet.Tables[0].Rows[0]["DOC_NO"].ToString();
                                        break;
                                    case Wrench_Shared.CEnumerator.Objects.WorkBreakdownStructure:
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.TextType, iLocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oDBManager.GetFieldValue<String>("WBS_DETAILS", "TASK_NAME", ref sOld, oDataSet);
                                        break;
                                }
                                // For example, two detached documents give
                                // "D-1(DocumentInformation),D-2(DocumentInformation)".
                                sField += sOld + "(" + eObject + ")" + ",";
                            }
                            if (sField.Length > 0)
                                sField = sField.TrimEnd(splitter);
                            if (sField.Length > 0)
                            {
                                sOld = sField;
                                // The list sits in sOld and sNew is left empty, which marks the
                                // entry as a detachment.
                                oTools.AuditChange("CORRESPONDENCE", "OBJECT", sOld, sNew, "");
                            }
                        }
                        #endregion
                        #region Related Files
                        sOld = string.Empty;
                        sNew = string.Empty;
                        sField = string.Empty;
                        // This flag begins with "b", unlike the others, and must match the status
                        // string exactly as it is added to sProcessStatus.
                        if (sProcessStatus.Contains("bUpdatingRelatedFileSuccess") && oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_UPDATE") && oDsOldData.Tables.Contains("RELATED_FILES"))
                        {
                            for (int iFileIndex = 0; iFileIndex < oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows.Count; iFileIndex++)
                            {
                                // int.Parse throws when RELATED_FILE_ID is not numeric. The
                                // exception is reported through the catch below.
                                oDataRows = oDsOldData.Tables["RELATED_FILES"].Select("RELATED_FILE_ID =" + int.Parse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[iFileIndex]["RELATED_FILE_ID"].ToString()).ToString());
                                if (oDataRows != null && oDataRows.Length > 0)
                                {
                                    // The columns walked are those of the old RELATED_FILES table.
                                    // Only the listed ones are audited.
                                    for (int iColumn = 0; iColumn < oDataRows[0].Table.Columns.Count; iColumn++)
                                    {
                                        sField = oDataRows[0].Table.Columns[iColumn].ColumnName;
                                        // Reset per column, so a field missing from the input or
                                        // sent as NULL compares empty with empty and is not
                                        // logged.
                                        sOld = string.Empty;
                                        sNew = string.Empty;
                                        // Only these related-file fields are audited. The file's
                                        // ORIGINAL_F_NAME goes into the detail text.
                                        if (sField == "GPS_LATITUDE" || sField == "GPS_LONGITUDE" || sField == "GPS_ALTITUDE" || sField == "GPS_LOCATION" || sField == "REMARKS" || sField == "PURPOSE_ID")
                                        {
                                            // Unlike the rule update, this checks that the column
                                            // exists in the input table before reading it, so a
                                            // partial input table is accepted.
                                            if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Columns.Contains(sField) && oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[iFileIndex][sField] != DBNull.Value)
                                            {
                                                if (sField == "PURPOSE_ID")
                                                {
                                                    // PURPOSE_ID is compared by purpose name: the old
                                                    // name comes from ASSOC_PURPOSE and the new one is
                                                    // looked up in ASSOCIATION_PURPOSE.
                                                    sOld = oDataRows[0]["ASSOC_PURPOSE"].ToString();
                                                    oDataSet = new DataSet();
                                                    CSQLManager.MakeParm(ref oDataSet, "PURPOSE_ID", CEnumerator.DBManager.DataTypes.TextType, oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[iFileIndex][sField].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    // The new purpose name comes from
                                                    // ASSOCIATION_PURPOSE.ASSOC_PURPOSE by PURPOSE_ID.
                                                    // Both sides of the entry are then purpose names.
                                                    oDBManager.GetFieldValue<String>("ASSOCIATION_PURPOSE", "ASSOC_PURPOSE", ref sNew, oDataSet);
                                                }
                                                else
                                                {
                                                    sOld = oDataRows[0][sField].ToString();
                                                    sNew = oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[iFileIndex][sField].ToString();
                                                }
                                            }
                                            // Trimmed comparison, as in the rule update. Values
                                            // that differ only in surrounding spaces are not
                                            // logged.
                                            if (sOld.Trim() != sNew.Trim())
                                            {
                                                // The detail names the file by its ORIGINAL_F_NAME.
                                                // For example, "in Related file 'photo.jpg'".
                                                sChangeDetails = "in Related file '" + oDataRows[0]["ORIGINAL_F_NAME"].ToString() + "'";
                                                oTools.AuditChange("RELATED_FILE", sField, sOld, sNew, sChangeDetails);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                }
                else
                {
                    // Missing input, missing old data or no status flags is reported as a failure
                    // message, and nothing is logged.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining sections and is turned into a user message; it
                // is not rethrown to the caller.
                sParameters = new List<string>();
                // The exception message is the only parameter of the common error message added to
                // moBaton.Messages.
                sParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, sParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The end-of-method diagnosis runs on every path, matching the start trace above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogMethodEnd);
                // References are cleared after the end trace. The trace uses oDiagnostics, so it
                // has to run before oDiagnostics is set to null.
                oDiagnostics = null;
                sParameters = null;
                oDataRuleRows = null;
                oDsRuleSet = null;
                sQueries = null;
                sQueryParameters = null;
                oTools = null;
                oDBManager = null;
                oDataSet = null;
                oqueries = null;
            }
        }
    }
}
