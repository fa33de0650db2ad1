/*
 * Builds SQL filter text for a search from a table of criteria rows. Join fragments are appended
 * to sQueryJoins and predicate fragments to sWhereClause, both passed by reference. For
 * search-entry and listing requests, list-of-values rows (LOV_TYPE = 1) are first turned into
 * aliased join pairs, with their conditions attached to the join text, and are then dropped from
 * the working table. The remaining rows are grouped by field name and then by range id. Rows
 * inside a range are chained with AND or OR, ranges are OR-ed in parentheses, and each field adds
 * one " AND (...)" block to the where clause. At the end, apostrophes in both outputs are replaced
 * by the same quote token the code writes wherever SQL quotes are needed.
 */
using Wrench_Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
namespace PelvaNix
{
    public partial class CSearch
    {
        /// <summary>
        /// Returns Successful, or Failed when the criteria table is null or empty or any step
        /// throws. The table must carry FIELD_NAME, FIELD_VALUE, OPERATOR, DATA_TYPE and RANGE_ID,
        /// plus LOV_TYPE and CHAR_ID when eMakeFor is SearchEntry or Listing. A missing column
        /// makes Select throw into the catch block. Both ref strings should be non-null: text is
        /// appended with + and +=, and their Length is read at the end, so a null that receives
        /// nothing would throw there. eMakeFor also picks the LOV column: LOV_DISPLAY text for
        /// SearchEntry, numeric LOV_ID for Listing.
        /// </summary>
        private CEnumerator.ReturnCode MakeFilterCondition(CEnumerator.Search.MakeFilterFor eMakeFor,
                                                           DataTable oDtCriteriaDetails,
                                                           CEnumerator.Search.SearchableObject eObjectType,
                                                           CEnumerator.Search.SearchType eSearchType,
                                                            ref string sWhereClause,
                                                            ref string sQueryJoins
                                          )
        {
            // The matching function-out call sits in the finally block, so it runs on every exit,
            // including both early returns.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            // Starts as Failed and is set to Successful only at the two success points, so an
            // exception caught below leaves the result Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CEnumerator.Search.Operator eCriteriaOperator;
            CEnumerator.Document.AssoicationStatus eAssociationStatus;
            CTools objTools = null;
            DataTable oDtCriteriaFields = null;
            DataSet oDsCriteriaRangeDetails = null;
            // sParams and sColumns are rebuilt before each CSQLManager.GetSQL call; the order of
            // their entries is the order the SQL template expects its parameters.
            List<string> sParams = null;
            // sWhereCondition collects the OR-ed range groups for one char id or one field.
            // sWhereCondition1 collects the rows of one range group, which are chained with AND or
            // OR.
            string sWhereCondition = string.Empty;
            string sWhereCondition1 = string.Empty;
            string sOperatorString = string.Empty;
            string sIdColumn = string.Empty;
            string sQueryColumn1 = string.Empty;
            string sQueryColumn = string.Empty;
            string sAttribute = string.Empty;
            string sOperatorSymbol = string.Empty;
            string sFieldValue = string.Empty;
            // sWhereCondition2 holds the template text that follows a NOT IN list.
            // sWhereCondition3 holds the comma-separated list itself, built only when every row of
            // a LOV range uses the IsEmpty operator.
            string sWhereCondition2 = string.Empty;
            string sWhereCondition3 = string.Empty;
            string sLocalPredicate = string.Empty;
            // True means the next LOV row with a value must emit a new pair of aliased joins; it
            // is reset to true at the start of each LOV range group.
            bool blnLovPresence = false;
            bool blnNoDocsOnly = false;
            // iAssociationIndex counts every LOV row across all char ids and ranges, which keeps
            // join aliases unique. Later it is reused to hold the parsed yes/no choice of a
            // document association field.
            int iAssociationOption = 0;
            int iAssociationIndex = 0;
            // Holds the parsed DATA_TYPE despite its name. 0 and 2 are rendered as numbers, 3 as a
            // date, and any other value, including the initial -1, as text.
            int iOperator = -1;
            // iOperatorVal is the numeric OPERATOR code of the current non-LOV row. It is 0 when
            // the cell is empty or not an integer, because int.TryParse writes 0 on failure.
            int iOperatorVal = 0;
            // Parsed from RANGE_ID for each LOV row. It is 0 when the range is empty, and that is
            // what lets unranged rows share one join pair.
            int iRangeFieldId = 0;
            DataTable oDtDistinctCharId = null;
            DataTable oDtDistinctLovRangeId = null;
            DataTable oDtLov = null;
            DataRow[] arrDrLovFields = null;
            List<string> sColumns = null;
            // Built from two quote tokens. It is the ISNULL fallback and the comparison value for
            // text fields under the "<>" and "{}" operators, and the value sent to the meeting
            // template for "{}".
            string sInvalidDateValue = "*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*";
            // Fallback for null date columns under "<>" and "{}", and the comparison value for
            // "{}". It is written into the SQL through DateTime.ToString(), so its text follows
            // the current culture.
            DateTime dteMinimumDateTimeValue = System.Convert.ToDateTime("1753-1-1");
            // Used in place of numeric values that fail to parse and as the ISNULL fallback for
            // numeric columns. For example, "abc" or "1,000" becomes -1, so such a filter matches
            // only rows whose column holds -1 or, under ISNULL, null.
            int iInvalidIntValue = -1;
            CUtility objUtility = new CUtility(ref moBaton);
            // Declared outside the loops, so a WBS_CODE row whose operator code is not 0, 6 or 9
            // reuses the mapping of an earlier row, starting from DoNothing.
            CEnumerator.Utilities.Operator eOperator = CEnumerator.Utilities.Operator.DoNothing;
            string strCompareField1 = string.Empty;

            try
            {
                // log function in
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionIn);

                // instantiate
                objTools = new CTools(ref moBaton);

                //return if no data
                if (oDtCriteriaDetails == null || oDtCriteriaDetails.Rows.Count == 0)
                {
                    // Adds the message to the shared baton and returns Failed directly.
                    // eReturnCode is not set here, but the finally block still logs function-out.
                    moBaton.Messages.Add(
                                                                 CMsgManager.GetMessage
                                                                 (
                                                                 CEnumerator.Modules.DocumentControl,
                                                                 (
                                                                 Convert.ToInt32
                                                                 (
                                                                 CModuleMessageBank.Documents.
                                                                  CreationSucceeded
                                                                  )
                                                         ), 
                                                         null, 
                                                             Convert.ToInt32(CEnumerator.MessageType.Information)
                                                                  ),
                                                                 "", 
                                                                 -1, 
                                                                 -1, 
                                                                 "", 
                                                                 1, 
                                                                 null,
                                                                 CEnumerator.MessageType.Information,
                                                                  null,
                                                                  CEnumerator.ReturnCode.Failed
                                                                 );
                    return CEnumerator.ReturnCode.Failed;
                }

                // Shared by the LOV row loop and the field-name loop; each loop resets it to 0
                // before use.
                int iRow1;
                #region CondtionForLOV
                // The LOV phase runs only for SearchEntry and Listing. For any other eMakeFor, LOV
                // rows stay in the table and are rendered by the field-name loop like ordinary
                // fields.
                if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry ||
                    eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)
                {

                    //Get ID column name(s)
                    if (eObjectType == CEnumerator.Search.SearchableObject.Document)
                        sIdColumn = "DOC_INFO.IDOC_ID";
                    else if (eObjectType == CEnumerator.Search.SearchableObject.Task)
                        sIdColumn = "ORDER_MASTER.ORDER_ID";
                    else if (eObjectType == CEnumerator.Search.SearchableObject.Transmittal)
                        sIdColumn = "TRANSMITTAL_MST.TRANS_ID";
                    else if (eObjectType == CEnumerator.Search.SearchableObject.Action)
                        sIdColumn = "WD.TASK_ID";

                    //Fetch only filed of LOV type
                    DataTable objLovType = new DataTable();
                    #region Condition for common LOV
                    // CopyToDataTable throws on an empty row array, so the Length check must come
                    // first; with no common-LOV rows, objLovType stays an empty table and the
                    // block below is skipped.
                    if (oDtCriteriaDetails.Select("LOV_TYPE = 1").Length > 0)
                    {
                        objLovType = oDtCriteriaDetails.Select("LOV_TYPE = 1").CopyToDataTable();
                    }

                    if (objLovType != null && objLovType.Rows.Count > 0)
                    {
                        DataView viewLovType = new DataView(objLovType);
                        // ToTable with distinct set to true yields one row per CHAR_ID value, so
                        // each char id is processed once.
                        oDtDistinctCharId = viewLovType.ToTable(true, "CHAR_ID");

                        if (oDtDistinctCharId != null && oDtDistinctCharId.Rows.Count > 0)
                        {
                            //Loop thru LOV chars found in the criteria
                            for (int i = 0; i < oDtDistinctCharId.Rows.Count; i++)
                            {
                                // Get all the criteria lines for a particular Char LOV
                                oDtLov = new DataTable();
                                // The char id value is concatenated unquoted into the Select
                                // filter, so the column must be numeric. CopyToDataTable cannot be
                                // empty here, because the char id came from these same rows.
                                oDtLov = oDtCriteriaDetails.Select("CHAR_ID=" + oDtDistinctCharId.Rows[i]["CHAR_ID"] + " AND LOV_TYPE = 1").CopyToDataTable();

                                // Conditions are gathered per char id; each char id adds its own "
                                // AND (...)" to the join text below.
                                sWhereCondition = string.Empty;

                                if (oDtLov != null && oDtLov.Rows.Count > 0)
                                {

                                    // Loop thru all the filter ranges provided for a particular char id
                                    sWhereCondition = string.Empty;
                                    DataView viewDistRangeId = new DataView(oDtLov);
                                    // One row per distinct RANGE_ID of this char id; a null range
                                    // id appears as a row whose value converts to an empty string.
                                    oDtDistinctLovRangeId = viewDistRangeId.ToTable(true, "RANGE_ID");

                                    if (oDtDistinctLovRangeId != null && oDtDistinctLovRangeId.Rows.Count > 0)
                                    {
                                        for (int j = 0; j < oDtDistinctLovRangeId.Rows.Count; j++)
                                        {
                                            // An empty range id selects rows where RANGE_ID is
                                            // null or 0 via ISNULL. Otherwise the id is converted
                                            // to int and matched exactly, and Convert.ToInt32
                                            // throws into the catch block on non-integer text.
                                            if (oDtDistinctLovRangeId.Rows[j]["RANGE_ID"].ToString().Length == 0)
                                            {
                                                arrDrLovFields = oDtLov.Select("ISNULL(RANGE_ID,0)= 0");
                                            }
                                            else
                                            {
                                                arrDrLovFields = oDtLov.Select("RANGE_ID=" + Convert.ToInt32(oDtDistinctLovRangeId.Rows[j]["RANGE_ID"].ToString()) + "");
                                            }
                                            if (arrDrLovFields != null && arrDrLovFields.Length != 0)
                                            {
                                                // Each range group starts with empty row conditions
                                                // and list, and with the join flag set, so its first
                                                // row with a value emits a join pair.
                                                sWhereCondition1 = string.Empty;
                                                sWhereCondition3 = string.Empty;
                                                blnLovPresence = true;

                                                DataTable objTableLov = new DataTable();
                                                objTableLov.Merge(arrDrLovFields.CopyToDataTable());

                                                // The list is built only when the count of IsEmpty
                                                // rows equals the total row count, meaning every row
                                                // in the range uses that operator. The "<>" branch
                                                // below takes effect only when this list is
                                                // non-empty.
                                                if (objTableLov != null && objTableLov.Rows.Count > 0 && objTableLov.Select("OPERATOR =" + (int)CEnumerator.Search.Operator.IsEmpty).Length > 0 && objTableLov.Select("OPERATOR =" + (int)CEnumerator.Search.Operator.IsEmpty).Length == objTableLov.Rows.Count)
                                                {
                                                    for (int iRowIndex = 0; iRowIndex < objTableLov.Rows.Count; iRowIndex++)
                                                    {
                                                        if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry)
                                                        {
                                                            if (sWhereCondition3.Length > 0)
                                                            {
                                                                sWhereCondition3 += " , ";
                                                                // SearchEntry compares display text, so each value
                                                                // is escaped for LIKE, passed through CompileSQL and
                                                                // wrapped in quote tokens. Entries are separated by
                                                                // " , ", giving text of the form token value token ,
                                                                // token value token.
                                                                sWhereCondition3 += @"*_ZENDAVO_SINGLE_QUOTES_*" + objTools.CompileSQL(objTableLov.Rows[iRowIndex]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")) + @"*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            else
                                                            {
                                                                sWhereCondition3 += @"*_ZENDAVO_SINGLE_QUOTES_*" + objTools.CompileSQL(objTableLov.Rows[iRowIndex]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")) + @"*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                        }
                                                        else if (eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)
                                                        {
                                                            // Listing compares numeric LOV ids, so each value
                                                            // must parse as a number. For example, the values
                                                            // "7" and "x" produce the list "7 ,-1".
                                                            sFieldValue = objTableLov.Rows[iRowIndex]["FIELD_VALUE"].ToString();
                                                            if (!decimal.TryParse(sFieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                                                            {
                                                                sFieldValue = iInvalidIntValue.ToString();
                                                            }
                                                            if (sWhereCondition3.Length > 0)
                                                            {
                                                                sWhereCondition3 += " ,";
                                                                sWhereCondition3 += sFieldValue;
                                                            }
                                                            else
                                                            {
                                                                sWhereCondition3 += sFieldValue;
                                                            }
                                                        }

                                                    }
                                                }

                                                // Each row of the range group is rendered in turn;
                                                // its condition text is appended to
                                                // sWhereCondition1.
                                                for (iRow1 = 0; iRow1 < arrDrLovFields.Length; iRow1++)
                                                {
                                                    // The counter rises even for rows skipped below for
                                                    // having no value, so alias numbers can have gaps.
                                                    ++iAssociationIndex;
                                                    // A LOV row with an empty FIELD_VALUE adds neither a
                                                    // join nor a condition.
                                                    if (arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Length != 0)
                                                    {
                                                        // Assigning rangeID in common LOV.
                                                        _ = int.TryParse(arrDrLovFields[iRow1]["RANGE_ID"].ToString(), out iRangeFieldId);
                                                        if (arrDrLovFields[iRow1]["DATA_TYPE"].ToString().Length > 0)
                                                        {
                                                            // DATA_TYPE is parsed only when present; if it is
                                                            // empty, iOperator keeps the value of an earlier
                                                            // row, starting at -1.
                                                            _ = int.TryParse(arrDrLovFields[iRow1]["DATA_TYPE"].ToString(), out iOperator);
                                                        }
                                                        if (arrDrLovFields[iRow1]["OPERATOR"].ToString().Length > 0)
                                                        {
                                                            // Enum.TryParse accepts either the operator name or
                                                            // its number. In this phase sOperatorString is not
                                                            // cleared between rows, so a row with an empty
                                                            // OPERATOR reuses the previous symbol.
                                                            _ = Enum.TryParse(arrDrLovFields[iRow1]["OPERATOR"].ToString(), out eCriteriaOperator);
                                                            sOperatorString = CEnumerator.Search.OperatorSymbol(eCriteriaOperator);
                                                        }

                                                        if (sWhereCondition1.Length > 0)
                                                        {
                                                            // Rows that belong to a range, or that hold dates,
                                                            // are chained with AND so they form a bounded range.
                                                            // Unranged rows are chained with OR, so two plain
                                                            // values A and B match either one.
                                                            if (arrDrLovFields[iRow1]["RANGE_ID"].ToString().Length > 0 || iOperator == 3 /*DateTime*/)
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " AND ";
                                                            }
                                                            else
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " OR ";
                                                            }
                                                        }

                                                        if (blnLovPresence)
                                                        {

                                                            // The alias suffix is the prefix, the counter and
                                                            // then the char id. For SearchEntry with counter 3
                                                            // and CHAR_ID 42, the tables are aliased
                                                            // LV_COMMONLOV342 and LM_COMMONLOV342.
                                                            if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry)
                                                                sAttribute = "_COMMONLOV" + iAssociationIndex;
                                                            else if (eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)
                                                                sAttribute = "_LOVONLY" + iAssociationIndex;

                                                            // The two templates hold the text placed before each
                                                            // alias in the join string built below: the
                                                            // value-table join and the master-table join.
                                                            sQueryColumn = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Search.QueryJoins.CommonLOVColumn);
                                                            sQueryColumn1 = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Search.QueryJoins.CommonLOV_JoinCondition);


                                                        }
                                                        sWhereCondition2 = string.Empty;
                                                        // The template parameters are, in order: alias with
                                                        // char id, the object type number, the compared
                                                        // column (LOV_DISPLAY or LOV_ID), and the value
                                                        // passed through CompileSQL or a single space.
                                                        if (sWhereCondition3.Length > 0)
                                                        {
                                                            sParams = new List<string>();
                                                            sParams.Add(sAttribute + arrDrLovFields[iRow1]["CHAR_ID"].ToString());
                                                            sParams.Add(((int)eObjectType).ToString());
                                                            if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry)
                                                                sParams.Add("LOV_DISPLAY");

                                                            else if (eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)

                                                                sParams.Add("LOV_ID");



                                                            if ((arrDrLovFields[iRow1]["FIELD_VALUE"] != System.DBNull.Value) && (arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Length > 0))
                                                            {
                                                                sParams.Add(objTools.CompileSQL(arrDrLovFields[iRow1]["FIELD_VALUE"].ToString()));
                                                            }
                                                            else
                                                            {
                                                                sParams.Add(" ");
                                                            }

                                                            // The resulting text is appended right after the
                                                            // closing parenthesis of a NOT IN list in the "<>"
                                                            // branch below.
                                                            sWhereCondition2 = CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Search.QueryJoins.JoinConditionforLovandMaster, sParams);

                                                        }
                                                        if (blnLovPresence)
                                                        {
                                                            // Ties the LV alias to the searched object's key
                                                            // column, object type and char id, then ties the LM
                                                            // alias to LV by char id and LOV id. Each row's
                                                            // condition then compares a column of the LM alias.
                                                            sQueryJoins += "" + sQueryColumn + "" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + " ON " + sIdColumn + "= LV" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".OBJECT_ID " +
                                                                            " AND  LV" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".OBJECT_TYPE =" + (int)eObjectType +
                                                                             "  AND LV" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".CHAR_ID=" + arrDrLovFields[iRow1]["CHAR_ID"] + "" + sQueryColumn1 + "" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] +
                                                                             " ON LM" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".CHAR_ID= LV" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".CHAR_ID" +
                                                                             " AND  LM" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".LOV_ID= LV" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"] + ".LOV_ID ";

                                                            // In an unranged group, only the first row with a
                                                            // value creates a join pair. The flag is then
                                                            // cleared and sAttribute is kept, so later rows in
                                                            // the group compare against the same aliases. Ranged
                                                            // rows keep the flag set and each get their own
                                                            // pair.
                                                            if (iRangeFieldId == 0)
                                                            {
                                                                blnLovPresence = false;
                                                            }
                                                        }



                                                        // Equals on the DataRow cell compares an object with
                                                        // the string "3", so this holds only when the cell
                                                        // holds that string. For SearchEntry, the value is
                                                        // converted with Convert.ToDateTime and written back
                                                        // as text in the current culture. Listing appends no
                                                        // condition for such rows.
                                                        if (arrDrLovFields[iRow1]["DATA_TYPE"].Equals("3"))
                                                        {
                                                            if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry)
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " LM" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"].ToString() +
                                                                                                ".LOV_DISPLAY = *_ZENDAVO_SINGLE_QUOTES_*" + Convert.ToDateTime(arrDrLovFields[iRow1]["FIELD_VALUE"].ToString()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sFieldValue = "";
                                                            string attName = string.Empty;
                                                            if (arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Length > 0)
                                                            {
                                                                // Escaping "[" before "_" matters: "A_[B" becomes
                                                                // "A_[[]B" and then "A[_][[]B". The reverse order
                                                                // would re-escape the brackets added for "_". Text
                                                                // rows using DoesNotBeginWith or IsEmpty escape only
                                                                // "[".
                                                                if (iOperator == 1 && sOperatorString.Length > 0)
                                                                {
                                                                    if ((sOperatorString.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.DoesNotBeginWith))) || (sOperatorString.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.IsEmpty))))
                                                                    {
                                                                        sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Replace("[", "[[]"));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Length > 0)
                                                                        {
                                                                            sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]"));
                                                                        }
                                                                        else
                                                                        {
                                                                            sFieldValue = arrDrLovFields[iRow1]["FIELD_VALUE"].ToString();
                                                                        }

                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Length > 0)
                                                                    {
                                                                        sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow1]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]"));
                                                                    }
                                                                    else
                                                                    {
                                                                        sFieldValue = arrDrLovFields[iRow1]["FIELD_VALUE"].ToString();
                                                                    }

                                                                }
                                                            }
                                                            // SearchEntry filters on the displayed LOV text,
                                                            // Listing on the numeric LOV id.
                                                            if (eMakeFor == CEnumerator.Search.MakeFilterFor.SearchEntry)
                                                                attName = "LOV_DISPLAY";

                                                            else if (eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)

                                                                attName = "LOV_ID";

                                                            // With no operator, data types 0 and 2 get an exact
                                                            // quoted match. Other types get an exact match for
                                                            // Listing and, for SearchEntry, a LIKE with N prefix
                                                            // and no added wildcard.
                                                            if (sOperatorString.Length == 0)
                                                            {
                                                                switch (iOperator)
                                                                {
                                                                    case 0:
                                                                    case 2:
                                                                        sOperatorSymbol = " = *_ZENDAVO_SINGLE_QUOTES_*";
                                                                        break;
                                                                    default:
                                                                        if (eMakeFor == CEnumerator.Search.MakeFilterFor.Listing)
                                                                            sOperatorSymbol = " = *_ZENDAVO_SINGLE_QUOTES_*";

                                                                        else
                                                                            sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*";
                                                                        break;
                                                                }
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            else if (sOperatorString.Equals("...%"))
                                                            {
                                                                sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                            }
                                                            else if (sOperatorString.Equals("%..."))
                                                            {
                                                                sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*%";
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_* ";
                                                            }
                                                            else if (sOperatorString.Equals("%...%"))
                                                            {
                                                                sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*%";
                                                                sLocalPredicate = "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                            }
                                                            else if ((sOperatorString.Equals("<>")) && sWhereCondition3.Length > 0)
                                                            {
                                                                sOperatorSymbol = "  NOT IN(";
                                                                sLocalPredicate = ")" + sWhereCondition2 + "";
                                                                sFieldValue = string.Empty;
                                                                sFieldValue = sWhereCondition3;

                                                            }
                                                            else if (sOperatorString.Equals("{}"))
                                                            {
                                                                sOperatorSymbol = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                                sFieldValue = iInvalidIntValue.ToString();
                                                            }

                                                            else
                                                            {
                                                                sOperatorSymbol = sOperatorString + " *_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            // Assembled as " LM", alias and char id, ".", the
                                                            // compared column, the operator text, the value and
                                                            // the closing text, so each condition reads against
                                                            // the master alias joined above.
                                                            sWhereCondition1 = sWhereCondition1 + " LM" + sAttribute + "" + arrDrLovFields[iRow1]["CHAR_ID"].ToString() +
                                                                                    "." + attName + "" + sOperatorSymbol + "" + sFieldValue +
                                                                                    "" + sLocalPredicate;
                                                        }
                                                    }
                                                }
                                                // Each range group is wrapped in parentheses and
                                                // OR-ed with the previous groups of the same char
                                                // id, so any one range may match.
                                                if (sWhereCondition1.Length > 0)
                                                {
                                                    if (sWhereCondition.Length > 0)
                                                    {
                                                        sWhereCondition = sWhereCondition + " OR " + "(" + sWhereCondition1 + ")";
                                                    }
                                                    else
                                                    {
                                                        sWhereCondition = sWhereCondition + " " + "(" + sWhereCondition1 + ")";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // LOV conditions are appended to sQueryJoins, not
                                    // sWhereClause, so they follow the join text emitted last for
                                    // this char id.
                                    if (sWhereCondition.Length > 0)
                                    {
                                        sQueryJoins = sQueryJoins + " AND (" + sWhereCondition + ")";
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // The working table is replaced by a copy holding only non-LOV rows, so the
                    // loop below does not see LOV rows again. If nothing is left, the method
                    // returns Successful here. This return skips the apostrophe replacement at the
                    // end.
                    if (oDtCriteriaDetails.Select("LOV_TYPE <> 1").Length > 0)
                    {
                        DataTable objTable = oDtCriteriaDetails.Select("LOV_TYPE <> 1").CopyToDataTable();
                        oDtCriteriaDetails = new DataTable();
                        oDtCriteriaDetails = objTable.Copy();
                    }
                    else
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successful;
                        return CEnumerator.ReturnCode.Successful;
                    }
                }

                #endregion

                // A fresh CTools instance is used for the field-name phase.
                objTools = new CTools(ref moBaton);

                oDtCriteriaFields = new DataTable();
                arrDrLovFields = null;

                // One row per distinct FIELD_NAME; every condition for a field ends up in one "
                // AND (...)" block.
                oDtCriteriaFields = new DataView(oDtCriteriaDetails).ToTable(true, "FIELD_NAME");

                if (oDtCriteriaFields != null && oDtCriteriaFields.Rows.Count > 0)
                {
                    for (iRow1 = 0; iRow1 < oDtCriteriaFields.Rows.Count; iRow1++)
                    {
                        // For transmittal searches, the LOGIN_NAME_TO and LOGIN_NAME_CC fields add
                        // nothing to the where clause here.
                        if (!((int)eObjectType == (int)CEnumerator.Search.SearchableObject.Transmittal && ((oDtCriteriaFields.Rows[iRow1]["FIELD_NAME"].ToString()).Equals("LOGIN_NAME_TO") || (oDtCriteriaFields.Rows[iRow1]["FIELD_NAME"].ToString()).Equals("LOGIN_NAME_CC"))))
                        {
                            oDsCriteriaRangeDetails = new DataSet();
                            // The field name goes through CompileSQL inside quotes in the Select
                            // filter. Merging a row array into an empty DataSet creates a table
                            // for those rows, and an empty array creates none, hence the table
                            // count check.
                            oDsCriteriaRangeDetails.Merge(oDtCriteriaDetails.Select("FIELD_NAME='" + objTools.CompileSQL(oDtCriteriaFields.Rows[iRow1]["FIELD_NAME"].ToString()) + "'"));



                            if (oDsCriteriaRangeDetails != null && oDsCriteriaRangeDetails.Tables.Count != 0 && oDsCriteriaRangeDetails.Tables[0].Rows.Count != 0)
                            {
                                //Added one by one from the criteria with the 'OR' or 'AND' operators
                                sWhereCondition = string.Empty;

                                // Rows of the field are split by RANGE_ID in the same way as in
                                // the LOV phase: null ranges are grouped through ISNULL, other
                                // ranges by exact id.
                                DataView oDvResult = new DataView(oDsCriteriaRangeDetails.Tables[0]);
                                oDtLov = oDvResult.ToTable(true, "RANGE_ID");
                                if (oDtLov != null && oDtLov.Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDtLov.Rows.Count; i++)
                                    {
                                        if (oDtLov.Rows[i]["RANGE_ID"].ToString().Length == 0)
                                        {
                                            arrDrLovFields = oDsCriteriaRangeDetails.Tables[0].Select("ISNULL(RANGE_ID,0)= 0");
                                        }
                                        else
                                        {
                                            arrDrLovFields = oDsCriteriaRangeDetails.Tables[0].Select("RANGE_ID=" + Convert.ToInt32(oDtLov.Rows[i]["RANGE_ID"].ToString()) + "");
                                        }
                                        if (arrDrLovFields != null && arrDrLovFields.Length != 0)
                                        {
                                            ////Added one by one from the criteria with the 'OR' or 'AND' operators
                                            sWhereCondition1 = string.Empty;
                                            for (int iRow = 0; iRow < arrDrLovFields.Length; iRow++)
                                            {
                                                // Unlike the LOV phase, the operator symbol and data
                                                // type are cleared for every row, so each row
                                                // depends only on its own cells.
                                                sOperatorString = string.Empty;
                                                iOperator = -1;
                                                //WEB2EQA203 enquniry check being added, the below DB is returing as empty, hence doing the conversion
                                                _ = int.TryParse(arrDrLovFields[iRow]["OPERATOR"].ToString(), out iOperatorVal);

                                                // A row is rendered when it has a value.
                                                // Does_Not_Exist is the only way an empty-valued row
                                                // gets through, and the DOC_STATUS branch renders
                                                // such a row as a comparison with -1.
                                                if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length != 0 || iOperatorVal == (int)Wrench_Shared.CEnumerator.Search.Operator.Does_Not_Exist)
                                                {
                                                    if (arrDrLovFields[iRow]["DATA_TYPE"].ToString().Length > 0)
                                                    {
                                                        _ = int.TryParse(arrDrLovFields[iRow]["DATA_TYPE"].ToString(), out iOperator);
                                                    }

                                                    if (arrDrLovFields[iRow]["OPERATOR"].ToString().Length > 0)
                                                    {
                                                        _ = Enum.TryParse(arrDrLovFields[iRow]["OPERATOR"].ToString(), out eCriteriaOperator);
                                                        sOperatorString = CEnumerator.Search.OperatorSymbol(eCriteriaOperator);
                                                    }

                                                    // Same chaining rule as in the LOV phase: AND inside
                                                    // a range or for dates, otherwise OR.
                                                    if (sWhereCondition1.Length > 0)
                                                    {
                                                        if (arrDrLovFields[iRow]["RANGE_ID"].ToString().Length > 0 || iOperator == 3 /*DateTime*/)
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + " AND ";
                                                        }
                                                        else
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + " OR ";
                                                        }
                                                    }

                                                    // Set only for the document association fields
                                                    // below, which route the row to the association
                                                    // helpers instead of the generic branch.
                                                    blnNoDocsOnly = false;

                                                    //Document index.
                                                    if (eObjectType == CEnumerator.Search.SearchableObject.Document)
                                                    {

                                                        // Each CONTAINS_ field picks the association status
                                                        // to test. The row's value is read later as the
                                                        // yes/no choice.
                                                        switch ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()))
                                                        {

                                                            case "CONTAINS_SPECTER":
                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InMSWord;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            case "CONTAINS_ATTACHMENT":

                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InFiles;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            case "CONTAINS_CLIENT_COMMENT":
                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InClientComment;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            case "CONTAINS_MARKUP":
                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InMarkUp;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            case "CONTAINS_COMMENT":
                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InComments;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            case "CONTAINS_SQUADCHECK":
                                                                iAssociationOption = (int)CEnumerator.Document.AssoicationStatus.Available_InSquadChecks;
                                                                blnNoDocsOnly = true;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }

                                                    // Person index
                                                    else if (eObjectType == CEnumerator.Search.SearchableObject.Person)
                                                    {

                                                        // Person fields are rendered by the meeting template
                                                        // with three parameters: the participant role
                                                        // numbers, the operator, and the value. LOGIN_NAME
                                                        // sends four role numbers joined by commas, so it
                                                        // matches a person in any of those roles.
                                                        switch ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()))
                                                        {
                                                            case "ORGANIZER":
                                                            case "INVITEE":
                                                            case "APPROVER":
                                                            case "CHAIRPERSON":
                                                            case "LOGIN_NAME":

                                                                sColumns = new List<string>();
                                                                if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("ORGANIZER"))  //Organizer in Meeting
                                                                {
                                                                    sColumns.Add(((int)CEnumerator.Tasks.MeetingParticipants.Organiser).ToString());
                                                                }
                                                                else if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("INVITEE"))   //INVITEE in Meeting
                                                                {
                                                                    sColumns.Add(((int)CEnumerator.Tasks.MeetingParticipants.Invitee).ToString());
                                                                }
                                                                else if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("APPROVER"))   //APPROVER in MOM
                                                                {

                                                                    sColumns.Add(((int)CEnumerator.Tasks.MeetingParticipants.Approver).ToString());
                                                                }
                                                                else if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("CHAIRPERSON"))   //CHAIRPERSON in MOM
                                                                {

                                                                    sColumns.Add(((int)CEnumerator.Tasks.MeetingMOM.Chairman).ToString());
                                                                }
                                                                else if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("LOGIN_NAME"))
                                                                {

                                                                    sColumns.Add(((int)CEnumerator.Tasks.MeetingMOM.Chairman).ToString() + ","
                                                                                + ((int)CEnumerator.Tasks.MeetingParticipants.Organiser).ToString() + ","
                                                                                + ((int)CEnumerator.Tasks.MeetingParticipants.Invitee).ToString() + ","
                                                                                + ((int)CEnumerator.Tasks.MeetingParticipants.Approver).ToString());
                                                                }

                                                                // An empty operator and "{}" both become "=". For
                                                                // "{}", the value sent is the sInvalidDateValue text
                                                                // instead of the row's value.
                                                                if ((sOperatorString.Length == 0) || (sOperatorString.Equals("{}")))
                                                                {
                                                                    sColumns.Add("=");
                                                                }
                                                                else
                                                                {
                                                                    sColumns.Add(sOperatorString);
                                                                }
                                                                if ((sOperatorString.Length > 0) && (sOperatorString.Equals("{}")))
                                                                {
                                                                    sColumns.Add(sInvalidDateValue.ToString());
                                                                }
                                                                else
                                                                {
                                                                    sColumns.Add(objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString()));
                                                                }

                                                                sQueryColumn1 = CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Search.QueryJoins.MeetingWhereClause, sColumns);
                                                                sWhereCondition1 = sWhereCondition1 + " " + sQueryColumn1 + "";

                                                                // continue skips the rest of the chain, so the row
                                                                // adds only the meeting template text. Person fields
                                                                // not listed here fall through to the chain below.
                                                                continue;
                                                        }
                                                    }

                                                    //Task Index.
                                                    else if (eObjectType == CEnumerator.Search.SearchableObject.Action)
                                                    {
                                                        // Operator codes 0, 6 and 9 map to IsEqual, EndsWith
                                                        // and Contains. The rule is built on "WD.WBS_CODE",
                                                        // restricted to non-summary tasks, and then every
                                                        // "WD." is rewritten to "TASK_INFO.".
                                                        if ((arrDrLovFields[iRow]["FIELD_NAME"].ToString()).Equals("WBS_CODE"))
                                                        {
                                                            if (iOperatorVal == 0)
                                                            {
                                                                eOperator = CEnumerator.Utilities.Operator.IsEqual;
                                                            }
                                                            else if (iOperatorVal == 6)
                                                            {
                                                                eOperator = CEnumerator.Utilities.Operator.EndsWith;
                                                            }
                                                            else if (iOperatorVal == 9)
                                                            {
                                                                eOperator = CEnumerator.Utilities.Operator.Contains;
                                                            }
                                                            strCompareField1 = objUtility.CustomRuleMaking
                                                                                      (
                                                                                          CEnumerator.Objects.Document,
                                                                                          "WD." + arrDrLovFields[iRow]["FIELD_NAME"].ToString(),
                                                                                          arrDrLovFields[iRow]["FIELD_VALUE"].ToString(),
                                                                                          eOperator,
                                                                                          CEnumerator.PersonalFolder.PropertyType.StartsFrom,
                                                                                          arrDrLovFields[iRow]["FIELD_VALUE"].ToString()
                                                                                      );
                                                            strCompareField1 = strCompareField1 + " AND TASK_INFO.IS_SUMMARY = 0 ";
                                                            strCompareField1 = strCompareField1.Replace("WD.", "TASK_INFO.");

                                                            sWhereCondition1 = sWhereCondition1 + " " + strCompareField1;
                                                            continue;
                                                        }
                                                    }
                                                    // The value is parsed into iAssociationIndex. The
                                                    // Available choice uses the helper that tests for
                                                    // the association and the NotAvailable choice uses
                                                    // its negating counterpart. Any other value adds no
                                                    // condition.
                                                    if (blnNoDocsOnly)
                                                    {
                                                        sQueryColumn = string.Empty;

                                                        if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0)
                                                        {
                                                            _ = int.TryParse((arrDrLovFields[iRow]["FIELD_VALUE"].ToString()), out iAssociationIndex);
                                                            _ = Enum.TryParse((iAssociationOption.ToString()), out eAssociationStatus);

                                                            if (iAssociationIndex == (int)CEnumerator.Document.AssociationOption.Available)    //Available
                                                            {
                                                                sQueryColumn = CreateCriteaForAsciationStatus(eAssociationStatus);
                                                            }
                                                            else if (iAssociationIndex == (int)CEnumerator.Document.AssociationOption.NotAvailable)     //Not Available
                                                            {
                                                                sQueryColumn = CreateCriteaForAsciationStatusForNo(eAssociationStatus);
                                                            }

                                                            if (sQueryColumn.Length > 0)
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " " + sQueryColumn;
                                                            }
                                                        }

                                                    }

                                                    // For searching document index using more than one associating value
                                                    // For searching tasks index using geneology string
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("GENEALOGY_STRING") && sOperatorString.Length == 0)
                                                    {
                                                        sColumns = new List<string>();
                                                        sColumns.Add(objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                                        sColumns.Add("GENEALOGY_STRING");
                                                        sQueryColumn = CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Document.QueryResult.DocGeneaAsciation, sColumns);

                                                        sWhereCondition1 = sWhereCondition1 + " " + sQueryColumn;
                                                    }

                                                    // For searching document index using more than one associating value
                                                    // FOR tasks index Using Doc genealogy
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("DOC_GENEALOGY_STRING") && sOperatorString.Length == 0)
                                                    {
                                                        sColumns = new List<string>();
                                                        sColumns.Add(objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]")).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                                        sColumns.Add("DOC_GENEALOGY_STRING");
                                                        sQueryColumn = CSQLManager.GetSQL(CEnumerator.Modules.DocumentControl, (int)CEnumerator.Document.QueryResult.DocGeneaAsciation, sColumns);

                                                        sWhereCondition1 = sWhereCondition1 + " " + sQueryColumn;
                                                    }

                                                    //tasks tab . comes when WBS is not there
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("WBS_AVAILABLE"))
                                                    {
                                                        // Value "0" selects rows without a WBS id and "1"
                                                        // rows with one, with null treated as 0; other
                                                        // values add nothing.
                                                        if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0 && arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Equals("0"))
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + "ISNULL(WBS_ID,0) = 0";
                                                        }
                                                        else if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0 && arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Equals("1"))
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + "ISNULL(WBS_ID,0) <> 0";
                                                        }

                                                    }

                                                    //tasks tab . comes when no cbs is there
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("CBS_AVAILABLE"))
                                                    {
                                                        // Same scheme as WBS_AVAILABLE, applied to CBS_ID.
                                                        if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0 && arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Equals("0"))
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + "ISNULL(CBS_ID,0) = 0";
                                                        }
                                                        else if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0 && arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Equals("1"))
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + "ISNULL(CBS_ID,0) <> 0";
                                                        }

                                                    }
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("DOC_STATUS"))
                                                    {
                                                        if (arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0)
                                                        {
                                                            sFieldValue = arrDrLovFields[iRow]["FIELD_VALUE"].ToString();
                                                            if (!decimal.TryParse(sFieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                                                            {
                                                                sFieldValue = iInvalidIntValue.ToString();
                                                            }

                                                            if (sOperatorString.Length == 0)
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " (DOC_STATUS  = " + sFieldValue + " )";
                                                            }
                                                            else if (sOperatorString.Equals("{}"))
                                                            {
                                                                // "{}" matches rows whose status is null, because
                                                                // ISNULL maps null to -1 before the comparison.
                                                                sWhereCondition1 = sWhereCondition1 + " (ISNULL(DOC_STATUS," + iInvalidIntValue + ") = " + iInvalidIntValue + " )";
                                                            }
                                                            else if ((!sOperatorString.Equals("...%")) && (!sOperatorString.Equals("%...")) && (!sOperatorString.Equals("%...%")))
                                                            {
                                                                sWhereCondition1 = sWhereCondition1 + " (DOC_STATUS " + sOperatorString + " " + sFieldValue + " )";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached only for a Does_Not_Exist row with no
                                                            // value; it compares status with -1.
                                                            sWhereCondition1 = sWhereCondition1 + " (DOC_STATUS =" + iInvalidIntValue + " )";
                                                        }
                                                    }

                                                    //Project Search for Inquiry and Project tab
                                                    else if (arrDrLovFields[iRow]["FIELD_NAME"].ToString().Equals("PROJECT_SEARCH_TYPE") && arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Length > 0)
                                                    {
                                                        sOperatorSymbol = string.Empty;
                                                        //Search for Projects
                                                        if ((arrDrLovFields[iRow]["FIELD_VALUE"].ToString()).Equals(((int)CEnumerator.Search.ProjectSearchType.Project).ToString()))
                                                        {
                                                            sWhereCondition1 = sWhereCondition1 + "PROJECT_ENQUIRY = 0";
                                                        }
                                                    }


                                                    else
                                                    {

                                                        // Generic rendering for all other fields: the data
                                                        // type chooses how the column, operator and value
                                                        // are written.
                                                        iOperator = -1;

                                                        if (arrDrLovFields[iRow]["DATA_TYPE"].ToString().Length > 0)
                                                        {
                                                            _ = int.TryParse(arrDrLovFields[iRow]["DATA_TYPE"].ToString(), out iOperator);
                                                        }

                                                        sOperatorSymbol = string.Empty;
                                                        sLocalPredicate = string.Empty;
                                                        #region sOperatorSymbol

                                                        // With no operator, numbers get " =" with a bare
                                                        // value, so value 12 on field F gives " F  =12".
                                                        // Dates get " >= " with a quoted value, meaning on
                                                        // or after. Text gets a LIKE with % after the value,
                                                        // meaning begins with.
                                                        if (sOperatorString.Length == 0)
                                                        {
                                                            if ((iOperator == 0) || (iOperator == 2))
                                                            {
                                                                sOperatorSymbol = " =";
                                                                sLocalPredicate = "";
                                                            }
                                                            else if (iOperator == 3)
                                                            {
                                                                sOperatorSymbol = " >= *_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            else
                                                            {
                                                                sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                            }
                                                        }
                                                        else if (sOperatorString.Equals("...%"))
                                                        {
                                                            sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*";
                                                            sLocalPredicate = "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                        }
                                                        else if (sOperatorString.Equals("%..."))
                                                        {
                                                            sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*%";
                                                            sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_* ";
                                                        }
                                                        else if (sOperatorString.Equals("%...%"))
                                                        {
                                                            sOperatorSymbol = " like N*_ZENDAVO_SINGLE_QUOTES_*%";
                                                            sLocalPredicate = "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                        }
                                                        else if (sOperatorString.Equals("{}"))
                                                        {
                                                            if ((iOperator == 0) || (iOperator == 2))
                                                            {
                                                                sOperatorSymbol = "=";
                                                                sLocalPredicate = "";
                                                            }
                                                            else
                                                            {
                                                                sOperatorSymbol = "=" + " N*_ZENDAVO_SINGLE_QUOTES_*";
                                                                sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                        }
                                                        else if ((iOperator == 0) || (iOperator == 2))
                                                        {
                                                            sOperatorSymbol = sOperatorString;
                                                            sLocalPredicate = "";
                                                        }
                                                        else
                                                        {
                                                            sOperatorSymbol = sOperatorString + " N*_ZENDAVO_SINGLE_QUOTES_*";
                                                            sLocalPredicate = "*_ZENDAVO_SINGLE_QUOTES_*";
                                                        }
                                                        #endregion
                                                        #region sAttribute
                                                        // For numbers under "<>" or "{}", the column is
                                                        // wrapped in ISNULL with -1. "<> 5" then also
                                                        // matches null rows, and "{}" matches only null
                                                        // rows.
                                                        if ((iOperator == 0) || (iOperator == 2))
                                                        {
                                                            if (sOperatorString.Length > 0)
                                                            {
                                                                if (sOperatorString.Equals("<>") || sOperatorString.Equals("{}"))
                                                                {
                                                                    sAttribute = "ISNULL(" + arrDrLovFields[iRow]["FIELD_NAME"].ToString() + " ," + iInvalidIntValue + ")";
                                                                }
                                                                else
                                                                {
                                                                    sAttribute = arrDrLovFields[iRow]["FIELD_NAME"].ToString();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sAttribute = arrDrLovFields[iRow]["FIELD_NAME"].ToString();
                                                            }

                                                            // NumberStyles.Float accepts a sign, decimal point,
                                                            // exponent and surrounding spaces, so "12.5" and
                                                            // "1e3" pass through unchanged. "1,000" becomes -1.
                                                            sFieldValue = arrDrLovFields[iRow]["FIELD_VALUE"].ToString();
                                                            if (!decimal.TryParse(sFieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                                                            {
                                                                sFieldValue = iInvalidIntValue.ToString();
                                                            }

                                                            if (sOperatorString.Length > 0 && sOperatorString.Equals("{}"))
                                                            {
                                                                sFieldValue = iInvalidIntValue.ToString();
                                                            }
                                                        }
                                                        else if (iOperator == 3)
                                                        {
                                                            if (sOperatorString.Length > 0)
                                                            {
                                                                if (sOperatorString.Equals("<>") || sOperatorString.Equals("{}"))
                                                                {
                                                                    sAttribute = "ISNULL(CAST(" + arrDrLovFields[iRow]["FIELD_NAME"].ToString() + " AS DATE) ,*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                                                dteMinimumDateTimeValue.ToString() + "*_ZENDAVO_SINGLE_QUOTES_*)";
                                                                }
                                                                else
                                                                {
                                                                    sAttribute = "CAST(" + arrDrLovFields[iRow]["FIELD_NAME"].ToString() + " AS DATE)";
                                                                }
                                                            }
                                                            else
                                                            {

                                                                sAttribute = "CAST(" + arrDrLovFields[iRow]["FIELD_NAME"].ToString() + " AS DATE)";
                                                            }

                                                            if (sOperatorString.Length > 0 && sOperatorString.Equals("{}"))
                                                            {
                                                                sFieldValue = dteMinimumDateTimeValue.ToString();
                                                            }
                                                            else
                                                            {
                                                                // Convert.ToDateTime parses with the current culture
                                                                // and throws into the catch block on unparseable
                                                                // text. The value is written back in year/month/day
                                                                // order with the en-US culture.
                                                                DateTime dteDateValue = Convert.ToDateTime(arrDrLovFields[iRow]["FIELD_VALUE"].ToString());
                                                                sFieldValue = dteDateValue.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                                            }

                                                        }

                                                        else
                                                        {
                                                            // For text under "<>" or "{}", the column is wrapped
                                                            // in ISNULL with the sInvalidDateValue text, so null
                                                            // rows compare as that text.
                                                            if (sOperatorString.Length > 0)
                                                            {
                                                                if (sOperatorString.Equals("<>") || sOperatorString.Equals("{}"))
                                                                {
                                                                    sAttribute = "ISNULL(" + arrDrLovFields[iRow]["FIELD_NAME"].ToString() + " , *_ZENDAVO_SINGLE_QUOTES_*" + sInvalidDateValue.ToString() + "*_ZENDAVO_SINGLE_QUOTES_*)";
                                                                }
                                                                else
                                                                {
                                                                    sAttribute = arrDrLovFields[iRow]["FIELD_NAME"].ToString();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sAttribute = arrDrLovFields[iRow]["FIELD_NAME"].ToString();
                                                            }

                                                            if (sOperatorString.Length > 0)
                                                            {
                                                                // Values for the IsEmpty, DoesNotBeginWith and
                                                                // oEquals symbols go through CompileSQL without LIKE
                                                                // escaping. Other operators escape "[" and "_", and
                                                                // "{}" uses the sInvalidDateValue text.
                                                                if (sOperatorString.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.IsEmpty)) || sOperatorString.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.DoesNotBeginWith)) || sOperatorString.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.oEquals)))
                                                                {
                                                                    sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString());
                                                                }

                                                                else
                                                                {
                                                                    if (sOperatorString.Length > 0 && sOperatorString.Equals("{}"))
                                                                    {
                                                                        sFieldValue = sInvalidDateValue.ToString();
                                                                    }
                                                                    else
                                                                    {
                                                                        sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]"));
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sFieldValue = objTools.CompileSQL(arrDrLovFields[iRow]["FIELD_VALUE"].ToString().Replace("[", "[[]").Replace("_", "[_]"));
                                                            }
                                                        }
                                                        #endregion
                                                        // Each condition is a space, the column expression,
                                                        // a space, the operator text, the value and the
                                                        // closing text.
                                                        sWhereCondition1 = sWhereCondition1 + " " + sAttribute + " " + sOperatorSymbol + "" + sFieldValue +
                                                                             "" + sLocalPredicate;



                                                    }
                                                }
                                            }
                                            // Range groups of one field are parenthesised and
                                            // OR-ed. Two ranges give " (a AND b) OR (c AND d)".
                                            if (sWhereCondition1.Length > 0)
                                            {
                                                if (sWhereCondition.Length > 0)
                                                {
                                                    sWhereCondition = sWhereCondition + " OR " + "(" + sWhereCondition1 + ")";
                                                }
                                                else
                                                {
                                                    sWhereCondition = sWhereCondition + " " + "(" + sWhereCondition1 + ")";
                                                }
                                            }
                                        }
                                    }
                                }
                                // Every field contributes one block, ANDed onto whatever
                                // sWhereClause already holds, so all fields must match.
                                if (sWhereCondition.Length > 0)
                                {
                                    sWhereClause = sWhereClause + " AND (" + sWhereCondition + ")";
                                }
                            }
                        }
                    }
                }

                //Change to solve the single quote issue
                if (sQueryJoins.Length > 0)
                {
                    // Every apostrophe in the join and where text is replaced by the quote token,
                    // including any text the caller passed in.
                    sQueryJoins = sQueryJoins.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                }
                if (sWhereClause.Length > 0)
                {
                    sWhereClause = sWhereClause.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                }
                // Reached only when every step above completed without throwing.
                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {

                // The exception text becomes the message parameter; eReturnCode stays Failed, and
                // that is what the method returns.
                var lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(
                                                         CMsgManager.GetMessage
                                                         (
                                                         CEnumerator.Modules.DocumentControl,
                                                         Convert.ToInt32(CModuleMessageBank.Documents.ReferenceFieldUpdateErr),
                                                         lstParam,
                                                         Convert.ToInt32(CEnumerator.MessageType.Information)
                                                              ),
                                                             "",
                                                             -1,
                                                             -1,
                                                             "",
                                                             1,
                                                             null,
                                                             CEnumerator.MessageType.Information,
                                                              null,
                                                              CEnumerator.ReturnCode.Failed
                                                             );
            }
            finally
            {
                // Runs on every path, including the early returns, so function-in and function-out
                // logging stay paired.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionOut);
                oDtCriteriaFields = null;
                arrDrLovFields = null;
                objDiag = null;
                objTools = null;
                sParams = null;
                oDsCriteriaRangeDetails = null;
                oDtLov = null;
                oDtDistinctLovRangeId = null;
                oDtDistinctCharId = null;
                sColumns = null;
            }

            // Returns Successful or Failed; the two early returns in the body return their own
            // values directly.
            return eReturnCode;
        }
    }
}
