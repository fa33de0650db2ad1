/*
 * Validates an input DataSet describing changes to an order's transaction types and returns
 * Successful only when every check passes. It first checks INPUT_MAIN and the order ID and calls
 * ValidateDataManageTranstype. It then checks optional sections in a fixed order: added, updated
 * and removed transaction types, removed and added mail templates, added distribution options and
 * added exchange origins. Most sections join input values into comma lists, build queries with
 * CSQLManager.GetSQL, run them through one CDBManager and compare the returned COUNT values with
 * counts from the input. Most failures add a moBaton message and clear a shared pass flag, so
 * later sections still run and report.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Web;
using System.Web.UI;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.File;
using static Wrench_Shared.CEnumerator.Mail;


namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Returns Failed by default, and any early return or caught exception leaves Failed in
        /// place. The result becomes Successful only at the end of the try block, when the shared
        /// pass flag is still true. oDsInput must hold at least four tables including INPUT_MAIN;
        /// each named section table it may also hold is optional.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageTranstype(DataSet oDsInput)
        {
            // Diagnostics wrap the whole call: APIEntry is logged at the start of the try and
            // APIExit in finally, so exit is logged on every path, including early returns and
            // exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWrenchDb = null;
            DataSet loDbParams = null;
            DataSet loDs = null;
            
            // Starts as Failed so that every early return below reports failure without having to
            // set it.
            CEnumerator.ReturnCode loRet = CEnumerator.ReturnCode.Failed;
            // Filled by Enum.TryParse for each row of ADD_TRANS_TYPE_MAIL_TMPL and read only
            // inside that loop.
            CEnumerator.Mail.MailOperationList oMailOpID;

            DataRow[] loDataRow = null;
            List<string> lsParams = null;
            // Holds the SQL texts sent in one GetData call; each section starts a new list before
            // adding its queries.
            List<string> lsSqlFactoryParams = null;
            // Holds the ORDER_TRANSTYPE_MAIL_TMPL_ID values from REMOVE_TRANS_TYPE_MAIL_TMPL. It
            // stays null when that table is absent or empty, which the add-template section treats
            // as nothing removed.
            List<string> lsRowRemove = null;
            // These three comma lists are reassigned by each section before use, so no value
            // carries from one section's queries into the next.
            string lsCommaSepTransTypeCode = string.Empty;
            string lsCommaSepTmplID = string.Empty;
            string lsCommaSepReportTmpID = string.Empty;
            // Stays -1 until parsed from INPUT_MAIN; the guard below throws when parsing fails, so
            // every later query receives a parsed order ID.
            int liOrderID = -1;
            int liExistingTransCount = -1;
            int liReportTmpCount = -1;
            int liReportTransTypeCount = -1;
            // Shared pass flag: validation failures in any section clear it instead of returning,
            // so one call can report several problems. Only this flag decides the final result.
            bool lbValidateAddUpdate = true;
            
            // These four hold flags parsed from each matching update row. Each TryParse overwrites
            // its value, writing 0 when the text does not parse.
            int liHasReqMatchExtAgencyDocs = -1;
            int liCommonEmailIDwithTransAckRelease = -1;
            int liAllowTransAckOnlyToRecipients = -1;
            int liTransCategory = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIEntry);
                // Requires at least four tables, an INPUT_MAIN table with a row, and an ORDER_ID
                // in its first row that parses as an int; e.g. an ORDER_ID of "12a" fails TryParse
                // and throws. The throw is caught below, so the caller receives Failed plus a
                // message rather than an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 4
                        || !oDsInput.Tables.Contains("INPUT_MAIN")
                        || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                        || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.ProjectsBizLogicConstants.ORDER_ID].ToString(), out liOrderID))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2,
                        null, 1));
                }

                // Further input checks run in ValidateDataManageTranstype; its Failed result ends
                // validation before any database access.
                if (ValidateDataManageTranstype(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return loRet;
                }
                // One database manager is shared by the add, update, remove, mail-template and
                // distribution sections; the exchange-origin loop creates a new one for each row.
                oWrenchDb = new CDBManager(ref moBaton);

                //ADD TRANSTYPE
                if (oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                {
                    // Rejects duplicate codes within the add request by comparing, as strings, the
                    // distinct count of TRANS_TYPE_CODE values with the row count; e.g. codes A,
                    // B, A give 2 against 3 and fail. On that failure none of this section's
                    // database checks run.
                    if (!oDsInput.Tables["ADD_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE)).Distinct().ToArray().Length
                            .ToString().Equals(oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 346, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        lbValidateAddUpdate = false;
                    }
                    else
                    {
                        // Each code is wrapped in the marker prefix and suffix used by the SQL
                        // templates and joined with STRING_COMMA, giving a single list argument
                        // for the queries built below.
                        lsCommaSepTransTypeCode = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                oDsInput.Tables["ADD_TRANS_TYPE"]
                                .AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE) +
                                                                "*_NCS_SINGLE_QUOTES_*").ToArray());

                        // Template IDs are read with Field<int>, which throws on a null value;
                        // such an exception ends in the catch block.
                        lsCommaSepTmplID = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                oDsInput.Tables["ADD_TRANS_TYPE"]
                                .AsEnumerable().Select(row => row.Field<int>(CEnumerator.ProjectsBizLogicConstants.NUM_TEMPLATE_ID)).ToArray());

                        // REPORT_TEMPLATE_ID is optional per row. Values are read as nullable ints
                        // and the nulls are dropped, so the list can be empty; repeated values are
                        // kept in it.
                        var unique = oDsInput.Tables["ADD_TRANS_TYPE"]
                            .AsEnumerable().Select(row => row.Field<int?>(CEnumerator.ProjectsBizLogicConstants.REPORT_TEMPLATE_ID)).ToArray();
                        unique = unique.Where(removeValue => removeValue != null).ToArray();
                        lsCommaSepReportTmpID = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                unique);

                        // Query order fixes the result positions read below. Table 0 is compared
                        // with the distinct codes, table 1 with the distinct template IDs, and
                        // table 2 is read as a count of existing codes. Table 3 is read only when
                        // the fourth query was added.
                        lsParams = new List<string> { lsCommaSepTransTypeCode };
                        lsSqlFactoryParams = new List<string>();
                        lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 31, lsParams));
                        lsParams = new List<string> { lsCommaSepTmplID };
                        lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 32, lsParams));

                        lsParams = new List<string> { lsCommaSepTransTypeCode, liOrderID.ToString() };
                        lsSqlFactoryParams.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.PROJECTS,
                            24,
                            lsParams));

                        // The report-template query is added only when some row has a report
                        // template; otherwise no fourth query is sent and the table-3 check is
                        // skipped by its Tables.Count guard.
                        if (lsCommaSepReportTmpID.Length > 0)
                        {
                            lsParams = new List<string>();
                            lsParams.Add(lsCommaSepReportTmpID);
                            lsSqlFactoryParams.Add(CSQLManager.GetSQL(
                                CEnumerator.Modules.COMMON,
                                72,
                                lsParams));
                        }

                        // The new DataSet is replaced at once by the result of GetData; the null
                        // check below handles a missing result.
                        loDs = new DataSet();
                        loDs = oWrenchDb.GetData(lsSqlFactoryParams);
                        // Fewer than three result tables, or an empty first table, counts as a
                        // failed lookup. A message is added and Failed is returned at once,
                        // skipping all remaining sections.
                        if (loDs == null || loDs.Tables.Count < 3 || loDs.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FBLAPI, 26, null, 1),
                                string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            return loRet;
                        }

                        // The distinct code count must equal the COUNT in the first row of table
                        // 0; e.g. three distinct codes against a COUNT of 2 raise message 303 and
                        // clear the flag.
                        if (!oDsInput.Tables["ADD_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE)).Distinct().ToArray().Length
                                .ToString().Equals(loDs.Tables[0].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 303, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                        // Same comparison for distinct template IDs against the COUNT in table 1,
                        // raising message 304 on a mismatch.
                        if (!oDsInput.Tables["ADD_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<int>(CEnumerator.ProjectsBizLogicConstants.NUM_TEMPLATE_ID)).Distinct().ToArray().Length
                                .ToString().Equals(loDs.Tables[1].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 304, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                        // A positive COUNT in table 2 raises message 346, the same message used
                        // above for duplicates within the request. If the value does not parse,
                        // TryParse writes 0 and the check passes.
                        int.TryParse(loDs.Tables[2].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString(), out liExistingTransCount);
                        if (liExistingTransCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 346, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                        // Runs only when the report-template query was sent and returned at least
                        // one row.
                        if (loDs.Tables.Count > 3 && loDs.Tables[3].Rows.Count > 0)
                        {
                            int.TryParse(loDs.Tables[3].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString(), out liReportTransTypeCount);
                            // Counts distinct non-empty REPORT_TEMPLATE_ID values; DBNull is
                            // excluded because its ToString is empty. For example, 5, 5 and null
                            // give 1. The count is turned into a string and parsed back into
                            // liReportTmpCount.
                            int.TryParse(oDsInput.Tables["ADD_TRANS_TYPE"].AsEnumerable()
                                .Select(row => row[CEnumerator.ProjectsBizLogicConstants.REPORT_TEMPLATE_ID]).Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString()
                                ,out liReportTmpCount);

                            // A mismatch with the count from table 3 raises message 305.
                            if (liReportTransTypeCount != liReportTmpCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 305, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                                lbValidateAddUpdate = false;
                            }
                        }
                    }
                }

                //UPDATE TRANSTYPE
                if (oDsInput.Tables.Contains("UPDATE_TRANS_TYPE") && oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0)
                {
                    // The update section builds the same marked code list, but it reads
                    // NUM_TEMPLATE_ID and REPORT_TEMPLATE_ID as strings, not ints.
                    lsCommaSepTransTypeCode = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                oDsInput.Tables["UPDATE_TRANS_TYPE"]
                                .AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE) +
                                                                "*_NCS_SINGLE_QUOTES_*").ToArray());

                    lsCommaSepTmplID = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                oDsInput.Tables["UPDATE_TRANS_TYPE"]
                                .AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.NUM_TEMPLATE_ID)).ToArray());

                    // Every report template ID is wrapped in the markers. A null or empty value
                    // yields only the two markers back to back, which the next step removes,
                    // leaving only rows that had a value.
                    var uniqueReportTmplID = oDsInput.Tables["UPDATE_TRANS_TYPE"]
                                .AsEnumerable().Select(row => "*_NCS_SINGLE_QUOTES_*" +
                                                                row.Field<string>(CEnumerator.ProjectsBizLogicConstants.REPORT_TEMPLATE_ID) +
                                                                "*_NCS_SINGLE_QUOTES_*").ToArray();
                    uniqueReportTmplID = uniqueReportTmplID.Where(removeValue => removeValue != "*_NCS_SINGLE_QUOTES_*" +
                                                                "*_NCS_SINGLE_QUOTES_*").ToArray();

                    lsCommaSepReportTmpID = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                uniqueReportTmplID);


                    // Query order fixes the result positions read below. Table 0 is compared with
                    // the distinct codes, table 1 with the distinct template IDs, and table 2 is
                    // scanned row by row. Table 3 is read only when the report-template query was
                    // added.
                    lsParams = new List<string> { lsCommaSepTransTypeCode, liOrderID.ToString() };
                    lsSqlFactoryParams = new List<string>();
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 24, lsParams));
                    
                    lsParams = new List<string> { lsCommaSepTmplID };
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 32, lsParams));

                    lsParams = new List<string> { lsCommaSepTransTypeCode, liOrderID.ToString() };
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 334, lsParams));

                    if (lsCommaSepReportTmpID.Length > 0)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(lsCommaSepReportTmpID);
                        lsSqlFactoryParams.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.COMMON,
                            72,
                            lsParams));
                    }


                    loDs = new DataSet();
                    loDs = oWrenchDb.GetData(lsSqlFactoryParams);
                    // Only two tables are required here; tables 2 and 3 are each guarded by their
                    // own Tables.Count check before use.
                    if (loDs == null || loDs.Tables.Count < 2 || loDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FBLAPI, 26, null, 1),
                            string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        return loRet;
                    }
                    // The distinct count of update codes must match the COUNT in table 0, or
                    // message 303 is raised.
                    if (!oDsInput.Tables["UPDATE_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE)).Distinct().ToArray().Length
                            .ToString().Equals(loDs.Tables[0].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 303, null, 1),
                            string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        lbValidateAddUpdate = false;
                    }

                    // The distinct count of template ID strings must match the COUNT in table 1,
                    // or message 304 is raised. Because values are compared as strings, "7" and
                    // "07" count as two different IDs.
                    if (!oDsInput.Tables["UPDATE_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.NUM_TEMPLATE_ID)).Distinct().ToArray().Length
                            .ToString().Equals(loDs.Tables[1].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 304, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        lbValidateAddUpdate = false;
                    }

                    // Same report-template count check as in the add section, compared against
                    // table 3.
                    if (loDs.Tables.Count > 3 && loDs.Tables[3].Rows.Count > 0)
                    {
                        int.TryParse(loDs.Tables[3].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString(), out liReportTransTypeCount);
                        int.TryParse(oDsInput.Tables["UPDATE_TRANS_TYPE"].AsEnumerable()
                            .Select(row => row[CEnumerator.ProjectsBizLogicConstants.REPORT_TEMPLATE_ID]).Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString()
                            , out liReportTmpCount);

                        if (liReportTransTypeCount != liReportTmpCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 305, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }
                    }

                    // For each row of table 2, finds the update rows whose TRANS_TYPE_CODE equals
                    // that row's XCHANGE_INCOMING_TRANS_TYPE_CODE. Only the first match is
                    // checked.
                    if (loDs.Tables.Count > 2 && loDs.Tables[2].Rows.Count > 0)
                    {
                        for (int i = 0; i < loDs.Tables[2].Rows.Count; ++i)
                        {   
                            DataRow[] lsRow = oDsInput.Tables["UPDATE_TRANS_TYPE"].Select(
                                CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" + loDs.Tables[2].Rows[i][CEnumerator.ProjectsBizLogicConstants.XCHANGE_INCOMING_TRANS_TYPE_CODE].ToString() + "'");
                             
                            if (lsRow != null && lsRow.Length > 0 )
                            {   
                                // A flag that fails to parse, such as an empty value, becomes 0
                                // and passes; only a parsed 1 triggers the matching message below.
                                int.TryParse(lsRow[0]["REV_REQ_EXT_AGENCY_DOCS"].ToString(), out liHasReqMatchExtAgencyDocs);
                                int.TryParse(lsRow[0]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString(), out liCommonEmailIDwithTransAckRelease);
                                int.TryParse(lsRow[0][CEnumerator.ProjectsBizLogicConstants.ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS].ToString(), out liAllowTransAckOnlyToRecipients);
                                int.TryParse(lsRow[0][CEnumerator.ProjectsBizLogicConstants.TRANS_CATEGORY].ToString(), out liTransCategory);

                                // TRANS_CATEGORY must come out as 0 or 1. An unparsable value
                                // becomes 0 and passes, while a value of 2, for example, raises
                                // message 433.
                                switch (liTransCategory)
                                {
                                    case 0:
                                    case 1:
                                        break;
                                    default:
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 433, null, 1),
                                            string.Empty, -1, -1, string.Empty,(int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                                        lbValidateAddUpdate = false;
                                        break;
                                }
                                    
                                // For a matched row, a value of 1 in any of these three flags is
                                // rejected, each with its own message: 432, 435 and 434 in turn.
                                if (liHasReqMatchExtAgencyDocs == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 432, null, 1),
                                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                                    lbValidateAddUpdate = false;
                                }

                                if (liCommonEmailIDwithTransAckRelease == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 435, null, 1),
                                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                                    lbValidateAddUpdate = false;
                                }

                                if (liAllowTransAckOnlyToRecipients == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 434, null, 1),
                                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                                    lbValidateAddUpdate = false;
                                }
                            }
                        }
                    }
                }

                //REMOVE TRANSTYPE
                if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE") && oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count > 0)
                {
                    // Remove builds the same code list and runs only PROJECTS 24 with the order
                    // ID. Its COUNT must equal the distinct code count; e.g. codes X, X, Y need a
                    // COUNT of 2.
                    lsCommaSepTransTypeCode = string.Join(
                                CEnumerator.ProjectsBizLogicConstants.STRING_COMMA,
                                oDsInput.Tables["REMOVE_TRANS_TYPE"]
                                .AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE) +
                                                                "*_NCS_SINGLE_QUOTES_*").ToArray());

                    lsParams = new List<string> { lsCommaSepTransTypeCode, liOrderID.ToString() };
                    lsSqlFactoryParams = new List<string>();
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 24, lsParams));

                    loDs = new DataSet();
                    loDs = oWrenchDb.GetData(lsSqlFactoryParams);
                    // A missing or empty result counts as a failed lookup and returns Failed at
                    // once.
                    if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FBLAPI, 26, null, 1),
                            string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        return loRet;
                    }
                    if (!oDsInput.Tables["REMOVE_TRANS_TYPE"].AsEnumerable().Select(row => row.Field<string>(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE)).ToArray().Distinct().Count()
                            .ToString().Equals(loDs.Tables[0].Rows[0][CEnumerator.ProjectsBizLogicConstants.COUNT].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 303, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                        lbValidateAddUpdate = false;
                    }
                }

                //REMOVE TRANSTYPE TMPL
                if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE_MAIL_TMPL") && oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
                {
                    // Only collects IDs; nothing is validated here. The add-template section reads
                    // this list, so this section must run before it.
                    lsRowRemove = new List<string>();
                    for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Count; ++i)
                    {
                        lsRowRemove.Add(oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"]
                            .Rows[i][CEnumerator.ProjectsBizLogicConstants.ORDER_TRANSTYPE_MAIL_TMPL_ID].ToString());
                    }
                }

                //ADD TRANSTYPE TMPL
                if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_MAIL_TMPL") && oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
                {
                    // Both queries take only the order ID. Rows of table 0 are matched against new
                    // templates after removals are filtered out, and table 1 supplies the known
                    // transaction type codes.
                    lsParams = new List<string> { liOrderID.ToString() };
                    lsSqlFactoryParams = new List<string>();
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 220, lsParams));
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 9, lsParams));

                    loDs = new DataSet();
                    loDs = oWrenchDb.GetData(lsSqlFactoryParams);

                    // When removals were given, rows whose ORDER_TRANSTYPE_MAIL_TMPL_ID is in
                    // lsRowRemove are excluded, so a template removed and re-added in one request
                    // is not flagged as a duplicate. For example, removing IDs 4 and 9 builds a
                    // NOT IN (4,9) filter. Otherwise all rows of table 0 are used.
                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0 && lsRowRemove != null && lsRowRemove.Count > 0)
                    {
                        loDataRow = loDs.Tables[0].Select(
                            CEnumerator.ProjectsBizLogicConstants.ORDER_TRANSTYPE_MAIL_TMPL_ID + " NOT IN (" + string.Join(CEnumerator.ProjectsBizLogicConstants.STRING_COMMA, lsRowRemove) + ")");
                    }
                    else
                    {
                        loDataRow = loDs.Tables[0].Select();
                    }

                    //CHECK IF TRANSTTYPE IS INCLUDED
                    for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Count; ++i)
                    {
                        // A new template's code counts as known if it appears in table 1 for this
                        // order or among the ADD_TRANS_TYPE rows of the same request.
                        bool lbIsTransTypeExisting = false;
                        if (loDs != null && loDs.Tables.Count > 1 && loDs.Tables[1].Rows.Count > 0
                            && loDs.Tables[1].Select(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" + 
                            oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE].ToString() + "'").Length > 0)
                        {
                            lbIsTransTypeExisting = true;
                        }

                        if (!lbIsTransTypeExisting && oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0
                            && oDsInput.Tables["ADD_TRANS_TYPE"].Select(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" +
                            oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE].ToString() + "'").Length > 0)
                        {
                            lbIsTransTypeExisting = true;
                        }

                        // Message 172 is added only if moBaton does not already hold it, so
                        // several rows with unknown codes report it once; the flag is cleared
                        // together with that message.
                        if (!lbIsTransTypeExisting && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS,172,null,1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 172, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                        bool lbIsValidMailOperation = false;
                        // OPERATION_ID must parse into MailOperationList and be one of the three
                        // listed operations. Any other value, or text that does not parse, raises
                        // message 173, added at most once.
                        if (Enum.TryParse(oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.OPERATION_ID].ToString(), out oMailOpID))
                        {
                            switch (oMailOpID)
                            {
                                case CEnumerator.Mail.MailOperationList.ORDER_NEW_REPORT_RELEASE_M:
                                case CEnumerator.Mail.MailOperationList.ORDER_RESUBMISSION:
                                case CEnumerator.Mail.MailOperationList.ORDER_NEW_REPORT_RELEASE_MS:
                                    lbIsValidMailOperation = true;
                                    break;
                            }
                        }

                        if (!lbIsValidMailOperation && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS,  173, null, 1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 173, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                        // For a known code, an existing row in loDataRow with the same
                        // TRANS_TYPE_CODE, OPERATION_ID and MAIL_TMPL_ID counts as a duplicate and
                        // raises message 174 at most once. The kept rows are copied into a new
                        // DataTable so Select can filter them.
                        if (lbIsTransTypeExisting && loDataRow != null && loDataRow.Length > 0 
                            && loDataRow.CopyToDataTable().Select(
                            CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" + oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE].ToString() + "'" +
                            " AND " + CEnumerator.ProjectsBizLogicConstants.OPERATION_ID + " = " + oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.OPERATION_ID].ToString() + "" +
                            " AND " + CEnumerator.ProjectsBizLogicConstants.MAIL_TMPL_ID + " = " + oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows[i][CEnumerator.ProjectsBizLogicConstants.MAIL_TMPL_ID].ToString()).Length > 0
                            && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 174, null, 1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 174, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                    }
                }

                //ADD TRANSTYPE DIST OPRIONS

                if (oDsInput.Tables.Contains("ADD_TRANS_DISTRIBUTION_OPTION") && oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Count > 0)
                {
                    // Runs the same two order queries as the template section; only table 1 is
                    // used here, for the code check.
                    lsParams = new List<string> { liOrderID.ToString() };
                    lsSqlFactoryParams = new List<string>();
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 220, lsParams));
                    lsSqlFactoryParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 9, lsParams));
                    loDs = oWrenchDb.GetData(lsSqlFactoryParams);

                    for (int i = 0; i < oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows.Count; ++i)
                    {   
                        // DOC_TYPE must be non-null and its integer value a defined DocumentType
                        // member, or message 199 is raised for that row, with no once-only check.
                        // A non-numeric DOC_TYPE makes Convert.ToInt32 throw, and the catch
                        // reports it.
                        if (!(oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i][CEnumerator.ProjectsBizLogicConstants.DOC_TYPE] != DBNull.Value
                                && Enum.IsDefined(typeof(DocumentType), Convert.ToInt32(oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i][CEnumerator.ProjectsBizLogicConstants.DOC_TYPE].ToString()))))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 199, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }
                        // Same known-code rule as for mail templates: the code must appear in
                        // table 1 for this order or in ADD_TRANS_TYPE of this request.
                        bool lbIsTransTypeExisting = false;

                        if (loDs != null && loDs.Tables.Count > 1 && loDs.Tables[1].Rows.Count > 0
                            && loDs.Tables[1].Select(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" +
                            oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i][CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE].ToString() + "'").Length > 0)
                        {
                            lbIsTransTypeExisting = true;
                        }

                        if (!lbIsTransTypeExisting && oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0
                            && oDsInput.Tables["ADD_TRANS_TYPE"].Select(CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE + " = '" +
                            oDsInput.Tables["ADD_TRANS_DISTRIBUTION_OPTION"].Rows[i][CEnumerator.ProjectsBizLogicConstants.TRANS_TYPE_CODE].ToString() + "'").Length > 0)
                        {
                            lbIsTransTypeExisting = true;
                        }

                        if (!lbIsTransTypeExisting && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 172, null, 1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 172, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);

                            lbValidateAddUpdate = false;
                        }

                    }
                }

                //ADD TRANSTYPE EXCHANGE ORIGIN OPTIONS

                if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_EXCHANGE_ORIGIN") && oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count > 0)
                {
                    // Each origin is checked with its own CDBManager and a parameter set holding
                    // ORDER_ID and ORIGIN_ID.
                    for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows.Count; ++i)
                    {
                        oWrenchDb = new CDBManager(ref moBaton);
                        loDbParams = new DataSet();
                        CSQLManager.MakeParm(ref loDbParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, liOrderID.ToString());
                        CSQLManager.MakeParm(ref loDbParams, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_TRANS_TYPE_EXCHANGE_ORIGIN"].Rows[i]["ORIGIN_ID"].ToString());


                        // If GetRowCount returns one or more for ORDER_TRANS_TYPE_XCHANGE_ORIGIN
                        // with these parameters, COMMON message 151 is added and Failed is
                        // returned at once. Later origin rows are then not checked.
                        if(oWrenchDb.GetRowCount("ORDER_TRANS_TYPE_XCHANGE_ORIGIN", "ORIGIN_ID", loDbParams) >= 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 151, null, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);
                            return loRet;
                        }
                    }
                }

                // Reached only when no section returned early; the result then depends only on the
                // shared flag.
                if(lbValidateAddUpdate)
                {
                    loRet = CEnumerator.ReturnCode.Successful;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException from the input guard, is reported
                // as message 1 with the exception text as its parameter. loRet stays Failed.
                lsParams = null;
                lsParams = new List<string>();
                lsParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, lsParams, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverityType.DATA_RELATED_PROBLEM, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Logs APIExit and drops references on every path; the return value was already
                // set by the try or catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIExit);
                oDiag = null;
                oWrenchDb = null;
                loDs = null;
                lsParams = null;
                lsSqlFactoryParams = null;
            }
            return loRet;
        }

    }
}
