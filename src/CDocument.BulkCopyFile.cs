/*
 * Builds SQL text for a document search and copies files listed in a DataSet. MakeFilterCondition
 * turns criteria rows into INNER JOIN text for list-of-value characteristics and into WHERE text
 * grouped by FIELD_NAME and then by RANGE_ID. It appends both to the caller's ref strings.
 * MakeQueryCreation adds keyword search, a revision UNION and the user's project security settings
 * to caller-supplied fragments, and returns a paged query and a count query. GetSchemaBulkCopyFile
 * defines the INPUT_MAIN table that BulkCopyFile reads; BulkCopyFile copies each row's SOURCE_PATH
 * to TARGET_PATH and merges status and error columns back into the input. Every helper shares
 * moBaton, which is passed by ref, and failures are reported as messages on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Data.SqlClient;
using Wrench_FileManager;
using Wrench_DataContract.Utilities;
using Newtonsoft.Json;

namespace PelvaNix
{
    /// <summary>
    /// Responsible for Launching correct methods for managing documents. Also managing all the pre processing before the process call
    /// Also manages the post processing after the call
    /// </summary>
    public partial class CDocument
    {
        #region Private Methods
        /// <summary>
        /// Function to Set Filter Conditions for Searching Documents In Document Manager.
        /// </summary>
        /// <param name="sWhereClause"></param>
        /// <param name="sQueryJoins"></param>
        /// <returns>Return code of the transaction</returns>
        private CEnumerator.ReturnCode MakeFilterCondition(bool bCallforCustomProperty, DataTable oDtCriteriaDetails, ref string sWhereClause, ref string sQueryJoins)
        {
            // Created before the try so the finally block can always close the diagnosis, even
            // after an early return.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failed, so every early exit except the two explicit success paths reports
            // failure.
            CEnumerator.ReturnCode rCodeReturned = CEnumerator.ReturnCode.Failed;

            CEnumerator.Document.Operator eDocOperator;
            CEnumerator.Document.AssoicationStatus eDocAssociationStatus;
            CTools oTools = null;
            DataTable odtTableNameFilter = null;
            DataTable odtAttributeGroupFilter = null;
            DataSet odsData = null;
            DataRow[] drDocDetails = null;
            List<string> sParameters = null;
            string sWhereClauseEachiteration = string.Empty;
            // Collects the conditions of one RANGE_ID group. It is reset for each group and then
            // wrapped in parentheses.
            string sLowerBoundValueParam = string.Empty;
            string sOperator = string.Empty;
            string sAssociationQuery = string.Empty;
            string sGeneralQuery = string.Empty;
            string sOrCondtion = string.Empty;
            bool bIsSpecterToBeCounted = false;
            int iAssociationStatus = 0;
            int iFlagValue = 0;
            // Despite its name, this holds the row's DATA_TYPE. It is -1 when the column is empty.
            // Int32.TryParse sets it to 0 when the text is not a number, so an unparsable
            // DATA_TYPE is then handled as DATA_TYPE 0.
            int iOperator = -1;
            DataTable dtLovCharacteristicRadio = null;
            DataTable dtLovTableName = null;
            DataRow[] drCharacteristicRadio = null;
            List<string> sLovParameters = null;
            try
            {
                // Setting The Diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // Creating the instance of CTools
                oTools = new CTools(ref moBaton);

                // Check If Dataset Is empty, Throw Error.
                if (oDtCriteriaDetails == null || oDtCriteriaDetails.Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMS, (int)CEnumerator.SystemMessageBankIndex.SearchCriteriaRequired, null, 1), "", -1, -1, "", 1);
                    return rCodeReturned;
                }
             // Custom-property mode splits the criteria. Rows with LOV_TYPE 1 become joins against
             // the list-of-value tables. All other rows go on through the generic WHERE building
             // below.
             if (bCallforCustomProperty == true)
                {
                    dtLovCharacteristicRadio = new DataTable();
                    // The count is checked first because CopyToDataTable throws when given no
                    // rows.
                    if (oDtCriteriaDetails.Select("LOV_TYPE = 1").Length > 0)
                    {
                        dtLovCharacteristicRadio = oDtCriteriaDetails.Select("LOV_TYPE = 1").CopyToDataTable();
                    }
                    if (dtLovCharacteristicRadio != null && dtLovCharacteristicRadio.Rows.Count > 0)
                    {
                        // Distinct CHAR_ID values, so each characteristic gets exactly one join
                        // pair however many values were chosen for it.
                        dtLovTableName = new DataView(dtLovCharacteristicRadio).ToTable(true, new string[] { "CHAR_ID" });
                        if (dtLovTableName != null && dtLovTableName.Rows.Count > 0)
                        {
                            for (int iLovRow = 0; iLovRow < dtLovTableName.Rows.Count; iLovRow++)
                            {
                                // The value is round-tripped through Int32, so only digits reach
                                // the aliases and the filter. For example, CHAR_ID 12 yields the
                                // aliases LV12 and LM12 and the condition CHAR_ID=12.
                                string sCharId = Convert.ToInt32(dtLovTableName.Rows[iLovRow]["CHAR_ID"]).ToString(CultureInfo.InvariantCulture);
                                // The first join keeps value rows for this document with
                                // OBJECT_TYPE 0 and this characteristic. The second join resolves
                                // each one to its master row by LOV_ID. The per-id aliases let
                                // several characteristics be joined in the same query.
                                sQueryJoins += " INNER JOIN CUSTOM_OBJECT_CHAR_LOV_VALUES LV" + sCharId + " ON DOC_INFO.IDOC_ID= LV" + sCharId + ".OBJECT_ID  AND  LV" + sCharId +
                                        ".OBJECT_TYPE =0  AND LV" + sCharId + ".CHAR_ID=" + sCharId +
                                        " INNER JOIN CUSTOM_LOV_MSTR LM" + sCharId + " ON LM" + sCharId + ".CHAR_ID= LV" + sCharId + ".CHAR_ID AND  LM" + sCharId + ".LOV_ID= LV" + sCharId + ".LOV_ID ";
                                drCharacteristicRadio = oDtCriteriaDetails.Select("CHAR_ID=" + sCharId + " AND LOV_TYPE = 1");
                                if (drCharacteristicRadio != null && drCharacteristicRadio.Length > 0)
                                {
                                    sOrCondtion = string.Empty;
                                    // Opens a parenthesised OR list right after the last ON
                                    // clause, so the chosen values become part of the LM join
                                    // condition.
                                    sQueryJoins += "AND (";
                                    for (int iRadio = 0; iRadio < drCharacteristicRadio.Length; iRadio++)
                                    {
                                        // "OR" is added only between values, never before the
                                        // first one. For two values A and B the result reads
                                        // roughly "LM12.LOV_VALUE like N…A%… OR LM12.LOV_VALUE
                                        // like N…B%…".
                                        if (sOrCondtion.Length > 0)
                                        {
                                            sOrCondtion += "OR";
                                        }

                                        if (drCharacteristicRadio[iRadio]["DATA_TYPE"].Equals("3"))
                                        {
                                            // The value is parsed as a date with the current
                                            // culture, and the DateTime is written back in its
                                            // default string form for an equality test.
                                            sOrCondtion += " LM" + sCharId + ".LOV_VALUE = *_NCS_SINGLE_QUOTES_*" + Convert.ToDateTime(drCharacteristicRadio[iRadio]["FIELD_VALUE"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                        }
                                        else
                                        {
                                            // "[" becomes "[[]" and "_" becomes "[_]" so that both
                                            // match literally in LIKE. The trailing % makes it a
                                            // prefix match, and the N prefix marks a Unicode
                                            // literal. For example, "A_B" becomes a pattern for
                                            // "A[_]B%".
                                            sOrCondtion += " LM" + sCharId + ".LOV_VALUE like N*_NCS_SINGLE_QUOTES_*" + oTools.CompileSQL(drCharacteristicRadio[iRadio]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")) + "%*_NCS_SINGLE_QUOTES_* ";
                                        }
                                    }
                                    sQueryJoins += sOrCondtion + ")";
                                }
                            }
                        }
                    }
                    // The non-LOV rows replace oDtCriteriaDetails, so the generic loop below never
                    // sees the LOV_TYPE 1 rows again.
                    DataTable dtLovCharacteristics = new DataTable();
                    if (oDtCriteriaDetails.Select("LOV_TYPE <> 1").Length > 0)
                    {
                        dtLovCharacteristics = oDtCriteriaDetails.Select("LOV_TYPE <> 1").CopyToDataTable();

                        oDtCriteriaDetails = new DataTable();
                        oDtCriteriaDetails = dtLovCharacteristics.Copy();
                    }
                    else
                    {
                        // When every row was LOV_TYPE 1, only joins are produced. The method then
                        // returns before the WHERE building and before the apostrophe replacement
                        // at the end.
                        rCodeReturned = CEnumerator.ReturnCode.Successful;
                        return rCodeReturned;
                    }

                }
                oTools = new CTools(ref moBaton);
                odtTableNameFilter = new DataTable();
                // One entry per distinct FIELD_NAME. Each produces at most one " AND (…)" group in
                // sWhereClause.
                odtTableNameFilter = new DataView(oDtCriteriaDetails).ToTable(true, new string[] { "FIELD_NAME" });
                if (odtTableNameFilter != null && odtTableNameFilter.Rows.Count > 0)
                {

                    for (int ifilterTabel = 0; ifilterTabel < odtTableNameFilter.Rows.Count; ifilterTabel++)
                    {
                        odsData = new DataSet();
                        // Merging a DataRow array into an empty DataSet creates a table with the
                        // rows' schema. With no matching rows no table is created, which is why
                        // Tables.Count is checked next.
                        odsData.Merge(oDtCriteriaDetails.Select("FIELD_NAME='" + oTools.CompileSQL(odtTableNameFilter.Rows[ifilterTabel]["FIELD_NAME"].ToString()) + "'"));
                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                        {
                            sWhereClauseEachiteration = string.Empty;
                            // Distinct RANGE_ID values within this field. Each becomes one
                            // parenthesised group, and the groups are ORed in
                            // sWhereClauseEachiteration.
                            odtAttributeGroupFilter = new DataView(odsData.Tables[0]).ToTable(true, new string[] { "RANGE_ID" });
                            if (odtAttributeGroupFilter != null && odtAttributeGroupFilter.Rows.Count > 0)
                            {
                                for (int ifilter = 0; ifilter < odtAttributeGroupFilter.Rows.Count; ifilter++)
                                {
                                    // An empty RANGE_ID (DBNull) selects the rows whose range is
                                    // null or 0. Any other value is converted to Int32 and
                                    // selected exactly.
                                    if(odtAttributeGroupFilter.Rows[ifilter]["RANGE_ID"].ToString().Length == 0)
                                        drDocDetails = odsData.Tables[0].Select("ISNULL(RANGE_ID,0)= 0");
                                    else
                                        drDocDetails = odsData.Tables[0].Select("RANGE_ID=" + Convert.ToInt32(odtAttributeGroupFilter.Rows[ifilter]["RANGE_ID"].ToString() + ""));
                                    
                                    if (drDocDetails != null && drDocDetails.Length > 0)
                                    {
                                        sLowerBoundValueParam = string.Empty;
                                        for (int ifilterRange = 0; ifilterRange < drDocDetails.Length; ifilterRange++)
                                        {
                                            sOperator = string.Empty;
                                            iOperator = -1;
                                            // Rows with an empty FIELD_VALUE are skipped entirely.
                                            // They add neither a connector nor a condition.
                                            if (drDocDetails[ifilterRange]["FIELD_VALUE"].ToString().Length > 0)
                                            {
                                                if (drDocDetails[ifilterRange]["DATA_TYPE"].ToString().Length > 0)
                                                {
                                                    Int32.TryParse(drDocDetails[ifilterRange]["DATA_TYPE"].ToString(), out iOperator);
                                                }
                                                if (drDocDetails[ifilterRange]["OPERATOR"].ToString().Length > 0)
                                                {
                                                    // Enum.TryParse accepts either the member name or
                                                    // its number. When parsing fails, the enum's default
                                                    // value is still passed to OperatorSymbol.
                                                    Enum.TryParse(drDocDetails[ifilterRange]["OPERATOR"].ToString(), out eDocOperator);
                                                    sOperator = CEnumerator.Document.OperatorSymbol(eDocOperator);
                                                }

                                                // A connector is added only when a condition already
                                                // exists. It is AND when the row has a RANGE_ID or
                                                // DATA_TYPE 3, otherwise OR. For example, two rows
                                                // with RANGE_ID 5 using ">=" 10 and "<=" 20 give "F
                                                // >= 10 AND F <= 20". Two text rows without a range
                                                // give "F like … OR F like …".
                                                if (sLowerBoundValueParam.Length > 0)
                                                {
                                                    if(drDocDetails[ifilterRange]["RANGE_ID"].ToString().Length > 0  || iOperator == 3)
                                                        sLowerBoundValueParam += " AND ";
                                                    else
                                                        sLowerBoundValueParam += " OR ";
                                                }

                                                bIsSpecterToBeCounted = false;
                                                // The six CONTAINS_ fields map to an association
                                                // status instead of a column comparison. Any other
                                                // field name leaves bIsSpecterToBeCounted false and
                                                // falls through to the branches below.
                                                switch (drDocDetails[ifilterRange]["FIELD_NAME"].ToString())
                                                {
                                                    case "CONTAINS_SPECTER":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.Specter;
                                                        bIsSpecterToBeCounted = true;
                                                        break;
                                                    case "CONTAINS_ATTACHMENT":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.Attachment;
                                                        bIsSpecterToBeCounted = true;
                                                        break;
                                                    case "CONTAINS_CLIENT_COMMENT":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.ClientComment;
                                                        bIsSpecterToBeCounted = true;
                                                        break;
                                                    case "CONTAINS_MARKUP":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.Markup;
                                                        bIsSpecterToBeCounted = true;
                                                        break;
                                                    case "CONTAINS_COMMENT":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.Comment;
                                                        bIsSpecterToBeCounted = true;
                                                        break;
                                                    case "CONTAINS_SQUADCHECK":
                                                        iAssociationStatus = (int)CEnumerator.Document.AssoicationStatus.Squadcheck;
                                                        bIsSpecterToBeCounted = true;
                                                        break;

                                                }
                                                if (bIsSpecterToBeCounted)
                                                {
                                                    sAssociationQuery = string.Empty;
                                                    if (drDocDetails[ifilterRange]["FIELD_VALUE"].ToString().Length > 0)
                                                    {
                                                        // Only a FIELD_VALUE that parses to 1 produces an
                                                        // association criterion. Any other value adds no
                                                        // condition text.
                                                        Int32.TryParse(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString(), out iFlagValue);
                                                        // The status is round-tripped through its numeric
                                                        // string to obtain the enum value that
                                                        // CreateCriteaForAsciationStatus expects.
                                                        Enum.TryParse(iAssociationStatus.ToString(), out eDocAssociationStatus);
                                                        if (iFlagValue == 1)
                                                        {
                                                            sAssociationQuery = CreateCriteaForAsciationStatus(eDocAssociationStatus);
                                                        }
                                                        if (sAssociationQuery.Length > 0)
                                                        {
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + sAssociationQuery;
                                                        }
                                                    }

                                                }
                                                else if (drDocDetails[ifilterRange]["FIELD_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                                {
                                                    sParameters = new List<string>();
                                                    // The value gets the same LIKE escaping as text
                                                    // fields before it is inserted into the
                                                    // LikeGenealogy template from the SQL bank.
                                                    sParameters.Add(oTools.CompileSQL(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")));
                                                    sGeneralQuery = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.LikeGenealogy, sParameters);
                                                    //If The Operator is LIKE
                                                    if (sOperator.Length == 0 || (sOperator.Length > 0 && sOperator.Equals("like")))
                                                    {
                                                        sLowerBoundValueParam = sLowerBoundValueParam + " " + sGeneralQuery;
                                                    }
                                                    else
                                                    {
                                                        sLowerBoundValueParam = sLowerBoundValueParam + " " + drDocDetails[ifilterRange]["FIELD_NAME"].ToString() + " " + sOperator + " " +
                                                                        "*_NCS_SINGLE_QUOTES_*" + oTools.CompileSQL(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                                    }
                                                }
                                                else
                                                {
                                                    // The field name is quoted and lowercased part by
                                                    // part before it is placed in the SQL. See
                                                    // QuoteFieldName.
                                                    string sFieldName = QuoteFieldName(drDocDetails[ifilterRange]["FIELD_NAME"].ToString());
                                                    iOperator = -1;
                                                    if (drDocDetails[ifilterRange]["DATA_TYPE"].ToString().Length > 0)
                                                    {
                                                        Int32.TryParse(drDocDetails[ifilterRange]["DATA_TYPE"].ToString(), out iOperator);
                                                    }
                                                    // DATA_TYPE 0 or 2 is numeric. The value is parsed
                                                    // and reprinted with the invariant culture, so the
                                                    // decimal separator is always "."; "1.50" stays
                                                    // "1.50". Text that is not a number throws and ends
                                                    // in the catch with Failed. With no operator the
                                                    // comparison is "=".
                                                    if (iOperator == 0 || iOperator == 2)
                                                    {
                                                        string sNumericValue = Convert.ToDecimal(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                                                        if (sOperator.ToString().Length == 0)
                                                        {
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + sFieldName + " = " + sNumericValue;
                                                        }
                                                        else
                                                        {
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + sFieldName + " " + sOperator + " " + sNumericValue;
                                                        }
                                                    }
                                                    else if (iOperator == 3)
                                                    {
                                                        if (sOperator.ToString().Length == 0)
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + "CAST(" + sFieldName + " AS DATE)" + " >= " +
                                                                            "*_NCS_SINGLE_QUOTES_*" + Convert.ToDateTime(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")) + "*_NCS_SINGLE_QUOTES_*";
                                                        else
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + "CAST(" + sFieldName + " AS DATE)" + " " + sOperator + " " +
                                                                                "*_NCS_SINGLE_QUOTES_*" + Convert.ToDateTime(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")) + "*_NCS_SINGLE_QUOTES_*";
                                                    }
                                                    else
                                                    {
                                                        // Any other DATA_TYPE is text. With no operator, or
                                                        // with "like", it becomes an escaped prefix LIKE;
                                                        // any other operator compares against the quoted
                                                        // value.
                                                        if (sOperator.Length == 0 || (sOperator.Length > 0 && sOperator.Equals("like")))
                                                        {
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + sFieldName + " like N*_NCS_SINGLE_QUOTES_*" +
                                                                 oTools.CompileSQL(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")) + "%*_NCS_SINGLE_QUOTES_* ";
                                                        }
                                                        else if (sOperator.Length > 0)
                                                        {
                                                            sLowerBoundValueParam = sLowerBoundValueParam + " " + sFieldName + " " + sOperator + " " +
                                                                 "*_NCS_SINGLE_QUOTES_*" + oTools.CompileSQL(drDocDetails[ifilterRange]["FIELD_VALUE"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Each non-empty range group is parenthesised. Groups
                                        // after the first are joined with OR, so two groups give "
                                        // (A) OR (B)".
                                        if (sLowerBoundValueParam.Length > 0)
                                        {
                                            if (sWhereClauseEachiteration.Length > 0)
                                            {
                                                sWhereClauseEachiteration = sWhereClauseEachiteration + " OR (" + sLowerBoundValueParam + ")";
                                            }
                                            else
                                            {
                                                sWhereClauseEachiteration = sWhereClauseEachiteration + " (" + sLowerBoundValueParam + ")";
                                            }
                                        }
                                    }
                                }
                            }
                            if (sWhereClauseEachiteration.Length > 0)
                            {
                                // Each field's block is prefixed with " AND ", so it extends
                                // whatever condition the caller already placed in sWhereClause.
                                sWhereClause = sWhereClause + " AND (" + sWhereClauseEachiteration + ")";
                            }
                        }

                    }
                }
                // Any apostrophe still left in the accumulated strings, including text the caller
                // passed in, is replaced with the same placeholder token the fragments above use.
                if (sQueryJoins.Length > 0)
                {
                    sQueryJoins = sQueryJoins.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                }
                if (sWhereClause.Length > 0)
                {
                    sWhereClause = sWhereClause.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                }
                rCodeReturned = CEnumerator.ReturnCode.Successful;
                return rCodeReturned;
            }
            catch (Exception oExp)
            {
                // The exception text is inserted into the DMS exception message, and Failed is
                // returned. The ref strings keep whatever had been appended before the failure.
                sParameters = new List<string>();
                sParameters.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMS, (int)CEnumerator.Document.MessageBankIndex.ExceptionOccured, sParameters, 1), "", -1, -1, "", 1);
                return rCodeReturned;
            }
            finally
            {
                //Setting the Diagnostics End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                odtTableNameFilter = null;
                drDocDetails = null;
                oDiag = null;
                oTools = null;
                sParameters = null;
                dtLovCharacteristicRadio = null;
                dtLovTableName = null;
                drCharacteristicRadio = null;
                odsData = null;
                sLovParameters = null;
            }
        }

        /// <summary>
        /// Function to make the search queries.
        /// </summary>
        /// <param name="eSearchType"></param>
        /// <param name="iRowCount"></param>
        /// <param name="iPageNumber"></param>
        /// <param name="sBaseQueryColums"></param>
        /// <param name="sQueryJoin"></param>
        /// <param name="sWhereClause"></param>
        /// <param name="sOrderByClause"></param>
        /// <param name="sExpectedFields"></param>
        /// <param name="sKeyWordSearchValue"></param>
        /// <param name="bPersonalFolderSearch"></param>
        /// <param name="sQuery"></param>
        /// <param name="sCountQuery"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode MakeQueryCreation(CEnumerator.Document.SearchType eSearchType, int iRowCount, int iPageNumber, string sBaseQueryColums, string sQueryJoin, string sWhereClause,
                                          string sOrderByClause, string sExpectedFields, string sKeyWordSearchValue,
                                          bool bPersonalFolderSearch, ref string sQuery, ref string sCountQuery)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rCodeReturned = CEnumerator.ReturnCode.Failed;
            List<string> sParameters = null;
            List<string> sSearchParameters = null;
            List<string> sProjectSecurityParameters = null;
            List<string> sBaseQueryParameters = null;
            string sSQL = string.Empty;
            List<string> sProjectSecurityQuery = null;
            // The default full-text function. It switches to FREETEXTTABLE when the keyword
            // contains "+".
            string sSearchKeyWord = "CONTAINSTABLE";

            try
            {
                // Setting The Diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // Since the Fixed columns are same for both files revision and document, those columns are appended to the sExpectedFields.
                if (eSearchType.Equals(CEnumerator.Document.SearchType.DMSRevisionSearch))
                {
                    // Revision searches add a comment join and a review-record-status column, both
                    // taken from the SQL bank.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.QueryRevComment);
                    sQueryJoin = sQueryJoin + " " + sSQL;

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.QueryRevReviewRecordStatus);
                    sBaseQueryColums = sBaseQueryColums + " , " + sSQL;
                    // This is a substring test, so any mention of ASSOCIATION_TYPE in the caller's
                    // clause suppresses the default filter, which lists the six association types.
                    if (! sWhereClause.Contains("ASSOCIATION_TYPE"))
                    {
                        sWhereClause = sWhereClause + " AND ASSOCIATION_TYPE IN(" + (int)CEnumerator.Document.AssoicationType.All + "," + (int)CEnumerator.Document.AssoicationType.Specter +
                                                                              "," + (int)CEnumerator.Document.AssoicationType.ClientComment + "," + (int)CEnumerator.Document.AssoicationType.SquadCheck
                                                                              + "," + (int)CEnumerator.Document.AssoicationType.Comment + "," + (int)CEnumerator.Document.AssoicationType.Attachment + ")";
                    }
                    // Revision rows also expose IDOC_ID as LINK_OBJECT_ID, together with
                    // ASSOCIATION_TYPE.
                    sExpectedFields = sExpectedFields + ", IDOC_ID LINK_OBJECT_ID,ASSOCIATION_TYPE";

                }
                // DOC_TYPE and IS_DEPENDENT are added only when the field list is non-empty and
                // does not already contain them as a substring.
                if (sExpectedFields.Length > 0 && !(sExpectedFields.Contains("DOC_TYPE")))
                {
                    sExpectedFields = sExpectedFields + ", DOC_TYPE";
                }
                if (sExpectedFields.Length > 0 && !(sExpectedFields.Contains("IS_DEPENDENT")))
                {
                    sExpectedFields = sExpectedFields + ", IS_DEPENDENT";
                }
                // If any keyword is fetch database.
                if (sKeyWordSearchValue.Length > 0)
                {
                    //check whether "+" sign is used in keyword search. "+" sign is used and keyword search does not contains %
                    if (sKeyWordSearchValue.Contains("+"))
                    {
                        // "+" switches to FREETEXTTABLE, and each "+" becomes a space;
                        // "pump+valve" becomes "pump valve".
                        sKeyWordSearchValue = sKeyWordSearchValue.Replace("+", " ");
                        sSearchKeyWord = "FREETEXTTABLE";
                    }
                    //check whether "%" sign is used in keyword search.
                    if (sKeyWordSearchValue.Contains("%"))
                    {
                        // "%" becomes the full-text wildcard "*"; "pum%" becomes "pum*".
                        sKeyWordSearchValue = sKeyWordSearchValue.Replace("%", "*");
                    }
                    // Apostrophes are doubled so the keyword can sit inside a SQL string literal;
                    // "it's" becomes "it''s".
                    sKeyWordSearchValue = sKeyWordSearchValue.Replace("'", "''");
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.QueryBaseKeyword);
                    sQueryJoin = sQueryJoin + " " + sSQL;

                    sSearchParameters = new List<string>();
                    sSearchParameters.Add(sKeyWordSearchValue);
                    sSearchParameters.Add(sSearchKeyWord);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.KeywordSearchQueryWithPriority, sSearchParameters);
                    // The keyword value and the chosen function name fill the priority search
                    // template, which is appended after the base keyword join.
                    sQueryJoin = sQueryJoin + " " + sSQL;

                }
                // Only the joins and the base columns get the placeholder token here. The where
                // clause and field list are passed to the template as they are.
                sQueryJoin = sQueryJoin.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                sBaseQueryColums = sBaseQueryColums.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                // Final Query Created Based on the conditions.

                sBaseQueryParameters = new List<string>();
                // The order of these four entries fixes which placeholder of the DocumentQuery
                // template each one fills.
                sBaseQueryParameters.Add(sExpectedFields);
                sBaseQueryParameters.Add(sBaseQueryColums);
                sBaseQueryParameters.Add(sQueryJoin);
                sBaseQueryParameters.Add(sWhereClause);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DMS, (int)CEnumerator.Document.SQLIndex.DocumentQuery, sBaseQueryParameters);

                // For Document Revision, add Document Query Upon the Revision Query, to get Document History as well (for Document Forms Link)
                //To Get Document Revisions in Personal Folder Documennt Search Result.
                if (eSearchType.Equals(CEnumerator.Document.SearchType.DMSRevisionSearch))
                {
                    // Outside personal-folder searches, a copy of the query against the revision
                    // table is UNIONed on. Every DOC_INFO is first renamed to DOC_INFO_REV, and
                    // then the ASSO and LINKS tables and the full-text source table are restored.
                    // For example, DOC_INFO_ASSO passes through DOC_INFO_REV_ASSO and ends as
                    // DOC_INFO_ASSO again.
                    if (!bPersonalFolderSearch)
                    {
                        sSQL = sQuery;
                        sSQL = sSQL.Replace("DOC_INFO", "DOC_INFO_REV");
                        sSQL = sSQL.Replace("DOC_INFO_REV_ASSO", "DOC_INFO_ASSO");
                        sSQL = sSQL.Replace("DOC_INFO_REV_LINKS", "DOC_INFO_LINKS");
                        sSQL = sSQL.Replace("LEFT JOIN CONTAINSTABLE (DOC_INFO_REV,", "LEFT JOIN CONTAINSTABLE (DOC_INFO,");
                        sSQL = sSQL.Replace("LEFT JOIN FREETEXTTABLE (DOC_INFO_REV,", "LEFT JOIN FREETEXTTABLE (DOC_INFO,");

                        sQuery = sQuery + " UNION " + sSQL;
                    }
                }

                //Getting the SQL
                sProjectSecurityParameters = new List<string>();
                sProjectSecurityQuery = new List<string>();

                sProjectSecurityParameters.Add(moBaton.msLoginName);
                // Reads the current login's security settings and keeps only ENABLE_PROJ_SECURITY
                // and SHOW_PROJ_INDEPENDENT_DOCS.
                sProjectSecurityQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.SQLIndex.GetSecuritySettings, sProjectSecurityParameters), "ENABLE_PROJ_SECURITY,SHOW_PROJ_INDEPENDENT_DOCS"));
                CDBManager oDBManager = new CDBManager(ref moBaton);

                // Getting the data from the Database
                DataSet odsProjectSecuritySettings = new DataSet();
                odsProjectSecuritySettings = oDBManager.GetData(sProjectSecurityQuery, false);

                // IF Project SECURITY IS ENABLED
                if (odsProjectSecuritySettings != null && odsProjectSecuritySettings.Tables.Count > 0 && odsProjectSecuritySettings.Tables[0].Rows.Count > 0 &&
                    odsProjectSecuritySettings.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString().Equals("1"))
                {
                    sProjectSecurityParameters = null;

                    sProjectSecurityParameters = new List<string>();
                    // The whole query is embedded as a template parameter, so its apostrophes are
                    // replaced with the placeholder token first.
                    sProjectSecurityParameters.Add(sQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    sProjectSecurityParameters.Add(moBaton.msLoginName);
                    // IF Project Security Should be Filtered Based On the User Own Setting.
                    if (odsProjectSecuritySettings.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString().Equals("1"))
                    {
                        // IF Project Security Should be Filtered Based On the User Own Setting and ASSIGNED WORKFLOWS ARE SHOWN.
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.PC, (int)CEnumerator.Project.SQL.GetDMSQueryBasedOnProjSecurityWithDependents, sProjectSecurityParameters);
                    }
                    else
                    {
                        // IF Project Security Should be Filtered Based On the User Own Setting and ASSIGNED WORKFLOWS ARE NOT SHOWN.
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.PC, (int)CEnumerator.Project.SQL.GetDMSQueryBasedOnProjSecurity, sProjectSecurityParameters);
                    }
                }

                // COUNT QUERY; If Iteration Based on Revision Search then the SQL need make distinct
                sCountQuery = CSQLManager.MakeDistinct(sQuery, 0, "");
                sCountQuery = CSQLManager.FilterFields(sCountQuery, "COUNT(1) OBJECT_COUNT");

                // ACTUAL QUERY               
                sQuery = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByClause + ") AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sQuery, ""), 0, "") + ") ROW_NUM", iRowCount, iPageNumber);

                rCodeReturned = CEnumerator.ReturnCode.Successful;
                return rCodeReturned;
            }
            catch (Exception oExp)
            {
                sParameters = new List<string>();
                sParameters.Add(oExp.Message);
                // The exception text is reported through the DMS message bank, and Failed is
                // returned. sQuery and sCountQuery may hold partly built text at this point.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMS, (int)CEnumerator.Document.MessageBankIndex.ExceptionOccured, sParameters, 1), "", -1, -1, "", 1);
                return rCodeReturned;
            }
            finally
            {
                //Setting the Diagnostics End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiag = null;
                sParameters = null;
                sSearchParameters = null;
                sProjectSecurityParameters = null;
            }
        }
        /// <summary>
        /// Quotes each part of a (possibly qualified) column name as a SQL identifier.
        /// </summary>
        private static string QuoteFieldName(string sFieldName)
        {
            // SqlCommandBuilder accepts a double quote as prefix and suffix. QuoteIdentifier
            // doubles any embedded double quote in a part.
            SqlCommandBuilder oBuilder = new SqlCommandBuilder { QuotePrefix = "\"", QuoteSuffix = "\"" };
            // Splitting on "." quotes each part of a qualified name separately; "DOC_INFO.Title"
            // becomes "doc_info"."title" with each part in double quotes.
            string[] sParts = sFieldName.Split('.');
            for (int iPart = 0; iPart < sParts.Length; iPart++)
            {
                sParts[iPart] = oBuilder.QuoteIdentifier(sParts[iPart].ToLowerInvariant());
            }
            return string.Join(".", sParts);
        }
        #endregion Private Methods
        #region BulkCopy
        /// <summary>
        /// Returns an empty DataSet holding the INPUT_MAIN table that BulkCopyFile reads: an
        /// integer PROCESS_ID plus nvarchar SOURCE_PATH and TARGET_PATH. There is no catch, so
        /// exceptions reach the caller after the finally block ends the diagnosis.
        /// </summary>
        public DataSet GetSchemaBulkCopyFile()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsSchema = null;
            DataTable odtTable = null;
            try
            {
                // Setting The Diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);
                CTools oTools = new CTools(ref moBaton);
                odtTable = new DataTable();
                odsSchema = new DataSet();

                odtTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DTypeINT, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref odtTable, "SOURCE_PATH", CEnumerator.DBManager.DataTypes.DTypeNVARCHAR, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref odtTable, "TARGET_PATH", CEnumerator.DBManager.DataTypes.DTypeNVARCHAR, false, false, null, null, null, false, false, 0);
                odsSchema.Tables.Add(odtTable);

                // PROCESS_ID becomes the primary key, so the DataTable.Merge in BulkCopyFile
                // updates the matching row instead of appending a duplicate.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiag = null;
                odtTable = null;
            }
            return odsSchema;
        }
        /// <summary>
        /// Copies one file per INPUT_MAIN row. Each row is then written back with a
        /// _PROCESS_STATUS_ and a _NUCLEUS_ERROR_MESSAGE_ column. The return value is the status of
        /// the last row processed, or -1 when there are no rows or an exception occurs before the
        /// first copy.
        /// </summary>
        public Int32 BulkCopyFile(ref DataSet roDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sErrMsg = string.Empty;
            CFileManager CFileMain = new CFileManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            int iStatus = -1;
            CEnumerator.ReturnCode rCodeReturned = CEnumerator.ReturnCode.Failed;

            List<string> sProcessLog = null;
            int iRowcount;
            int iProcessId = 0;
            DataSet odsSingleProcessInput;
            DataTable roDtProcessDetails = new DataTable();
            DataTable odtProcessDetails = new DataTable();
            try
            {
                // Setting The Diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                oTools = new CTools(ref moBaton);

                roDtProcessDetails = oTools.CreateTableProcessDetails();
                odtProcessDetails = oTools.CreateTableProcessDetails();
                // The row count is taken once. Merging rows back by primary key updates existing
                // rows rather than adding new ones.
                iRowcount = roDsInput.Tables["INPUT_MAIN"].Rows.Count;
                for (int iMainRow = 0; iMainRow < iRowcount; iMainRow++)
                {
                    odsSingleProcessInput = new DataSet();
                    // An unparsable PROCESS_ID leaves iProcessId at 0.
                    Int32.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[iMainRow]["PROCESS_ID"].ToString(), out iProcessId);
                    odsSingleProcessInput = oTools.GetSingleProcessInputData<DataSet>(iProcessId, roDsInput, true);

                    // Paths are read from the first row of the first table in the single-process
                    // DataSet. The integer result of CopyFile is then cast to ReturnCode.
                    iStatus = CFileMain.CopyFile(odsSingleProcessInput.Tables[0].Rows[0]["SOURCE_PATH"].ToString(), odsSingleProcessInput.Tables[0].Rows[0]["TARGET_PATH"].ToString(), ref sProcessLog);
                    rCodeReturned = (CEnumerator.ReturnCode)iStatus;

                    sErrMsg = string.Empty;
                    // Check Whether any Error/Warning Happened
                    oTools.ManageMessage(iProcessId, ref sErrMsg);
                    //MANAGING THE PROCESS DETAILS @ BizManager.BulkSummary has all the stuff.
                    if (odtProcessDetails != null && odtProcessDetails.Rows.Count > 0)
                    {
                        roDtProcessDetails.Merge(odtProcessDetails);
                    }
                    // Both result columns are added as strings when missing, so the numeric status
                    // code is stored as its text.
                    if (!odsSingleProcessInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        odsSingleProcessInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));

                    odsSingleProcessInput.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)rCodeReturned;

                    if (!odsSingleProcessInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        odsSingleProcessInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));

                    odsSingleProcessInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sErrMsg;

                    // DataTable.Merge adds missing columns by default and, through the PROCESS_ID
                    // key, updates the original row with the status and message.
                    roDsInput.Tables["INPUT_MAIN"].Merge(odsSingleProcessInput.Tables["INPUT_MAIN"]);
                }
                if (roDtProcessDetails != null && roDtProcessDetails.Rows.Count > 0)
                {
                    // The accumulated process details are returned to the caller as an extra table
                    // in the same DataSet, but only when there are any.
                    roDsInput.Tables.Add(roDtProcessDetails);
                }
                return iStatus;
            }
            catch (Exception exp)
            {
                // Only the raw exception text is recorded. Rows processed before the failure keep
                // their merged status.
                moBaton.Messages.Add(exp.Message);
                return iStatus;
            }
            finally
            {
                // Setting the Diagnostics End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiag = null;
                // ExitHandler runs in finally, with a fresh log list, on every exit path including
                // exceptions.
                sProcessLog = new List<string>();
                oTools.ExitHandler(null, ref sProcessLog, false);
                oTools = null;
                sProcessLog = null;
                roDtProcessDetails = null;
                odsSingleProcessInput = null;
                CFileMain = null;
                odtProcessDetails = null;
            }
        }
        #endregion BulkCopy
    }
}
