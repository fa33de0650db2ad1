/*
 * Builds and runs log searches from a table of filter criteria rows (field name, value, operator,
 * data type, range ID). LogSearch checks the input, then for user-management searches rewrites two
 * field names to table-qualified names and picks a join fragment. It then asks
 * MakeLogFilterCondition for a WHERE fragment and MakeLogQueryCreation for the full statement, and
 * runs that statement through CDBManager. MakeLogFilterCondition groups rows by field and then by
 * range ID, and EnsureLogFieldName and LogNumericValue throw on malformed input, which the
 * enclosing catch turns into a Failure. GetLogSearchCriteria and GetLogSearchDisplayDetails each
 * run a stored query keyed by the numeric object type. Every instance method reports errors by
 * adding to moBaton.Messages and returning Failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using MessageBank = Wrench_MessageBank;
using System.Globalization;
using CEnum = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CSearch
    {
        /// <summary>
        /// To search the logs
        /// </summary>
        /// <param name="oDsInput">
        /// Expecting input of
        ///     1. INPUT_CRITERIA_DETAILS
        /// INPUT_CRITERIA_DETAILS - Filter criteria with field name, value, operator, data type and range
        /// </param>
        /// <param name="oDsSearchResults">Search results</param>
        /// <returns>Success / Failure</returns>
        public CEnum.ReturnCode LogSearch(DataSet oDsInput, CEnum.Search.SearchableObject eObjectType, ref DataSet oDsSearchResults, bool bAllowDirtyReads = false)
        {
            // Starts as Failure and only becomes Success at the end of the try block, so every
            // early return and every caught exception yields Failure.
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);

            CDBManager oDBManager = null;
            CUtility oUtility = new CUtility(ref this.moBaton);

            List<string> sSQLs = null;
            List<string> sParams = null;

            string sSQL = string.Empty;
            string sWhereClause = string.Empty;
            string sQueryJoin = string.Empty;
            DataRow[] oArrDataRowActionDetails = null;

            try
            {
                // The matching Exit call is in the finally block, so it also runs after the early
                // returns inside this try.
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                // The parameter is overwritten here, so whatever the caller passed, the GetData
                // call below always runs with dirty reads allowed.
                bAllowDirtyReads = true;

                // A null DataSet or one with no tables is rejected with message SGUI_133 before
                // any table is looked up by name.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    this.moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(CEnum.Modules.Search,
                                                                                 CEnum.Search.MessageKeys.SGUI_133,
                                                                                 null,
                                                                                 1));
                    return eReturnCode;
                }

                // ValidateLogSearch is expected to add its own message on failure, so nothing more
                // is added here.
                if (ValidateLogSearch(oDsInput, eObjectType) == CEnum.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref this.moBaton);
                CTools oTool = new CTools(ref this.moBaton);

                //Make filter criteria
                if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    //Username Filter Condition is based on User Name or User Code or Both
                    if (eObjectType == CEnum.Search.SearchableObject.USER_MANAGEMENT)
                    {
                        //Change Field name to append table information
                        oArrDataRowActionDetails = oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME='LOGIN_NAME' OR FIELD_NAME='GROUP_CODE'");
                        // For user-management searches, criteria on LOGIN_NAME and GROUP_CODE are
                        // renamed to the aliased columns OL.LOGIN_NAME and UG.GROUP_CODE, because
                        // the user-management query template joins tables that use these aliases.
                        if (oArrDataRowActionDetails != null && oArrDataRowActionDetails.Length > 0)
                        {
                            for (int iCount = 0; iCount < oArrDataRowActionDetails.Length; iCount++)
                            {
                                // Both checks run on the same row, but a row renamed to
                                // OL.LOGIN_NAME no longer matches GROUP_CODE, so each row is
                                // renamed at most once.
                                if (oArrDataRowActionDetails[iCount]["FIELD_NAME"].ToString() == "LOGIN_NAME")
                                {
                                    oArrDataRowActionDetails[iCount]["FIELD_NAME"] = "OL.LOGIN_NAME";
                                }

                                if (oArrDataRowActionDetails[iCount]["FIELD_NAME"].ToString() == "GROUP_CODE")
                                {
                                    oArrDataRowActionDetails[iCount]["FIELD_NAME"] = "UG.GROUP_CODE";
                                }
                            }

                            // The renames are written into the caller's DataSet, and AcceptChanges
                            // commits them as unmodified rows, so the caller's criteria table
                            // keeps the qualified names after this call.
                            oDsInput.AcceptChanges();
                        }

                        //Check For Table Join Need
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'UG.GROUP_CODE'").Length > 0)
                        {
                            // The join fragment SGUI_108 is only added when at least one
                            // group-code criterion exists; otherwise sQueryJoin stays empty and
                            // the template gets an empty join slot.
                            sQueryJoin = CSQLManager.GetSQL(CEnum.Modules.Search, CEnum.Search.QueryFragmentKeys.SGUI_108);
                        }
                    }
                    // When the criteria table has no rows this call is skipped, sWhereClause stays
                    // empty, and the query is built without filters.
                    if (MakeLogFilterCondition(oDsInput.Tables["INPUT_CRITERIA_DETAILS"], eObjectType, ref sWhereClause) == CEnum.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                }

                //Make Query
                if (MakeLogQueryCreation(eObjectType,sQueryJoin, sWhereClause, ref sSQL) == CEnum.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                //Execute Query
                sSQLs = new List<string>();
                // The list holds exactly one statement, so GetData returns results for just that
                // query.
                sSQLs.Add(sSQL);
                if (sSQLs != null && sSQLs.Count > 0)
                {
                    oDsSearchResults = new DataSet();
                    oDsSearchResults = oDBManager.GetData(sSQLs, bAllowDirtyReads);
                    // The first result table is renamed so callers can find the rows as
                    // LOG_SEARCH_RESULT; if GetData returns no tables, the indexer throws and the
                    // catch below reports Failure.
                    oDsSearchResults.Tables[0].TableName = "LOG_SEARCH_RESULT";
                }

                eReturnCode = CEnum.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The exception text is passed as the single parameter of message SGUI_1 rather
                // than rethrown.
                sParams = new List<string>();
                sParams.Add(exc.Message);
                this.moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(CEnum.Modules.Search,
                                                                             CEnum.Search.MessageKeys.SGUI_1,
                                                                             sParams,
                                                                             1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                sSQLs = null;
                sParams = null;
                oDBManager = null;
                oDiag = null;
                oArrDataRowActionDetails = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Function to make the filter condition based on the criteria table
        /// </summary>
        /// <param name="oDtCriteriaDetails">Criteria Details Table</param>
        /// <param name="sWhereClause">Query</param>
        private CEnum.ReturnCode MakeLogFilterCondition(DataTable oDtCriteriaDetails, CEnum.Search.SearchableObject eObjectType,
                                                    ref string sWhereClause)
        {
            // Walks the criteria rows field by field and range group by range group, appending one
            // AND-joined group per field to sWhereClause.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failure;

            CTools oTool = null;

            DataTable oDtDistinctFiled = null;
            DataTable oDtDistinctRange = null;
            DataSet oDsUniqueField = null;
            DataRow[] oArrDataRowUniqueField = null;

            List<string> sParams = null;

            string sFieldValue = string.Empty;
            string sFilter = string.Empty;
            string sSqlOperator = string.Empty;
            string sSubQuery = string.Empty;
            string sSQL = string.Empty;
            string sValDate = string.Empty;
            string sValValue = string.Empty;
            string sValString = string.Empty;
            string sValLong = string.Empty;
            string sValBool = string.Empty;
            string sValInt = string.Empty;
            int iDataType = -1;
            CEnum.Search.Operator eOperator;
            List<string> slLogGenealogyString;

            try
            {
                // Exit is logged in finally, so it is paired with this Enter even on the
                // empty-input return.
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                oTool = new CTools(ref this.moBaton);

                // An empty table is reported as SGUI_133, the same message LogSearch uses for
                // missing input.
                if (oDtCriteriaDetails == null || oDtCriteriaDetails.Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(CEnum.Modules.Search,
                                                                                 CEnum.Search.MessageKeys.SGUI_133,
                                                                                 null,
                                                                                 1));
                    return eReturnCode;
                }

                oTool = new CTools(ref this.moBaton);

                //Seperate At Field Level
                oDtDistinctFiled = new DataTable();
                oArrDataRowUniqueField = null;
                // ToTable(true, FIELD_NAME) gives one row per distinct field name, so all criteria
                // on the same field end up in one parenthesised group.
                oDtDistinctFiled = new DataView(oDtCriteriaDetails).ToTable(true, new string[] { "FIELD_NAME" });
                if (oDtDistinctFiled != null && oDtDistinctFiled.Rows.Count > 0)
                {
                    for (int iCounter = 0; iCounter < oDtDistinctFiled.Rows.Count; iCounter++)
                    {
                        oDsUniqueField = new DataSet();
                        // Selects every criteria row for the current field; the selected rows are
                        // merged into a fresh DataSet so they can be regrouped by RANGE_ID below.
                        oDsUniqueField.Merge(oDtCriteriaDetails.Select("FIELD_NAME='" + oTool.CompileSQL(oDtDistinctFiled.Rows[iCounter]["FIELD_NAME"].ToString()) + "'"));
                        if (oDsUniqueField != null && oDsUniqueField.Tables.Count > 0 && oDsUniqueField.Tables[0].Rows.Count > 0)
                        {
                            // sFilter is reset per field so groups from one field never leak into
                            // the next field's AND clause.
                            sFilter = string.Empty;

                            //Seperate At Range ID Level
                            oDtDistinctRange = new DataView(oDsUniqueField.Tables[0]).ToTable(true, new string[] { "RANGE_ID" });
                            if (oDtDistinctRange != null && oDtDistinctRange.Rows.Count > 0)
                            {
                                for (int iInnerCounter = 0; iInnerCounter < oDtDistinctRange.Rows.Count; iInnerCounter++)
                                {
                                    // A DBNull RANGE_ID converts to an empty string, so rows
                                    // without a range are collected with ISNULL(RANGE_ID,0)=0,
                                    // which also picks up rows whose RANGE_ID is 0.
                                    if (oDtDistinctRange.Rows[iInnerCounter]["RANGE_ID"].ToString().Length == 0)
                                    {
                                        oArrDataRowUniqueField = oDsUniqueField.Tables[0].Select("ISNULL(RANGE_ID,0)= 0");
                                    }
                                    else
                                    {
                                        // Convert.ToInt32 throws on a non-numeric RANGE_ID, which
                                        // the outer catch turns into Failure.
                                        oArrDataRowUniqueField = oDsUniqueField.Tables[0].Select("RANGE_ID=" + Convert.ToInt32(oDtDistinctRange.Rows[iInnerCounter]["RANGE_ID"].ToString()) + "");
                                    }

                                    if (oArrDataRowUniqueField != null)
                                    {
                                        if (oArrDataRowUniqueField.Length > 0)
                                        {
                                            // sSubQuery collects the conditions of one range group
                                            // before it is wrapped in parentheses.
                                            sSubQuery = string.Empty;
                                            for (int iCounter2 = 0; iCounter2 < oArrDataRowUniqueField.Length; iCounter2++)
                                            {
                                                sSqlOperator = string.Empty;
                                                iDataType = -1;

                                                // Rows with an empty FIELD_VALUE produce no
                                                // condition and are not counted when choosing the
                                                // AND or OR joiner.
                                                if (oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString().Length > 0)
                                                {
                                                    // The field name is spliced into SQL without
                                                    // quoting, so this throws for any character other
                                                    // than letters, digits, underscore, dot or square
                                                    // brackets.
                                                    EnsureLogFieldName(oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString());

                                                    if (oArrDataRowUniqueField[iCounter2]["DATA_TYPE"].ToString().Length > 0)
                                                    {
                                                        // If DATA_TYPE is not a number, TryParse leaves
                                                        // iDataType at 0 rather than -1.
                                                        int.TryParse(oArrDataRowUniqueField[iCounter2]["DATA_TYPE"].ToString(), out iDataType);
                                                    }
                                                    
                                                    if (oArrDataRowUniqueField[iCounter2]["OPERATOR"].ToString().Length > 0)
                                                    {
                                                        // If the operator text does not parse, the out value
                                                        // is the enum's default and that member's symbol is
                                                        // used.
                                                        Enum.TryParse<CEnum.Search.Operator>(oArrDataRowUniqueField[iCounter2]["OPERATOR"].ToString(), out eOperator);
                                                        sSqlOperator = CEnum.Search.OperatorSymbol(eOperator);
                                                    }

                                                    // Rows that carry a RANGE_ID, or date rows, are
                                                    // joined with AND so that, for example, a from row
                                                    // and a to row on the same range form one interval;
                                                    // plain values of one field are joined with OR as
                                                    // alternatives.
                                                    if (sSubQuery.Length > 0)
                                                    {
                                                        if (oArrDataRowUniqueField[iCounter2]["RANGE_ID"].ToString().Length > 0 || iDataType == (int)CDataType.DATE)
                                                        {
                                                            sSubQuery += " AND ";
                                                        }
                                                        else
                                                        {
                                                            sSubQuery += " OR ";
                                                        }
                                                    }

                                                    // GENEALOGY_STRING gets its own SQL fragment instead
                                                    // of the generic string handling below.
                                                    if (oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                                    {
                                                        slLogGenealogyString = new List<string>();
                                                        // In the value, "[" becomes "[[]" and "_" becomes
                                                        // "[_]" so SQL Server LIKE treats them literally;
                                                        // brackets are escaped first so the brackets added
                                                        // for "_" are not escaped again, for example "a_b"
                                                        // becomes "a[_]b". Single quotes are then replaced
                                                        // by the marker token.
                                                        slLogGenealogyString.Add(oTool.CompileSQL(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()
                                                                                                .Replace("[","[[]").Replace("_", "[_]"))
                                                                                                .Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                                        // The fragment takes two parameters: the escaped
                                                        // value and the column name.
                                                        slLogGenealogyString.Add("GENEALOGY_STRING");

                                                        sFieldValue = CSQLManager.GetSQL(CEnum.Modules.Search, CEnum.Search.QueryFragmentKeys.SGUI_112, slLogGenealogyString);

                                                        // With no operator or with Like, the SGUI_112
                                                        // fragment is used; any other operator builds a
                                                        // direct comparison on the column.
                                                        if (sSqlOperator.Length == 0 || (sSqlOperator.Length > 0 && sSqlOperator.Equals("Like")))
                                                        {
                                                            sSubQuery += " " + sFieldValue;
                                                        }
                                                        else
                                                        {
                                                            // For "=" the raw value is used, because an equality
                                                            // test has no wildcards to escape; other operators
                                                            // get the same bracket escaping as the LIKE case.
                                                            sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() + " " + sSqlOperator + " "
                                                                          + "*_ZENDAVO_SINGLE_QUOTES_*" + oTool.CompileSQL(sSqlOperator.Equals("=") ? oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString() : oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()
                                                                                                             .Replace("[", "[[]").Replace("_", "[_]"))
                                                                          + "*_ZENDAVO_SINGLE_QUOTES_*";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        iDataType = -1;
                                                        if (oArrDataRowUniqueField[iCounter2]["DATA_TYPE"].ToString().Length > 0)
                                                        {
                                                            int.TryParse(oArrDataRowUniqueField[iCounter2]["DATA_TYPE"].ToString(), out iDataType);
                                                        }

                                                        // INT and BOOL values go through LogNumericValue,
                                                        // which throws on non-numbers, so the value is
                                                        // written unquoted only after it has been parsed.
                                                        if (iDataType == (int)CDataType.INT || iDataType == (int)CDataType.BOOL)
                                                        {
                                                            // With no operator, numeric criteria mean equality,
                                                            // for example value "5" gives "FIELD = 5".
                                                            if (sSqlOperator.Length == 0)
                                                            {
                                                                sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() +
                                                                             " = " + LogNumericValue(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString());
                                                            }
                                                            else if (sSqlOperator.Equals("Like"))
                                                            {
                                                                // Like on a numeric column is a prefix match on the
                                                                // quoted value, for example "12" gives like '12%',
                                                                // with no N prefix and no bracket escaping.
                                                                sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() +
                                                                             " like *_ZENDAVO_SINGLE_QUOTES_*" + oTool.CompileSQL(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()) +
                                                                             "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                            }
                                                            else
                                                            {
                                                                sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() +
                                                                             " " + sSqlOperator + " " +
                                                                             LogNumericValue(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString());
                                                            }
                                                        }
                                                        else if (iDataType == (int)CDataType.DATE)
                                                        {
                                                            // With no operator, a date criterion means "on or
                                                            // after": the column is cast to DATE so its time
                                                            // part is dropped, and the value is compared with
                                                            // >=.
                                                            if (sSqlOperator.Length == 0)
                                                            {
                                                                // Convert.ToDateTime reads the value with the
                                                                // current culture, and the value is then written
                                                                // back as yyyy/MM/dd with en-US formatting, so the
                                                                // SQL literal has a fixed layout whatever culture
                                                                // the input used.
                                                                sSubQuery += " " + "CAST(" +
                                                                                            oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() + " AS DATE)" +
                                                                                            " >= *_ZENDAVO_SINGLE_QUOTES_*" + Convert.ToDateTime(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")) +
                                                                                  "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            else if (sSqlOperator.Equals("Like"))
                                                            {
                                                                // Like on a date compares the cast column as a
                                                                // prefix of the formatted date followed by %.
                                                                sSubQuery += " " + "CAST(" +
                                                                                    oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() + " AS DATE)" +
                                                                                    " Like *_ZENDAVO_SINGLE_QUOTES_*" + Convert.ToDateTime(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")) +
                                                                                  "%*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                            else
                                                            {
                                                                sSubQuery += " " + "CAST(" +
                                                                                    oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() + " AS DATE)" +
                                                                                    " " + sSqlOperator + " *_ZENDAVO_SINGLE_QUOTES_*" + Convert.ToDateTime(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")) +
                                                                                  "*_ZENDAVO_SINGLE_QUOTES_*";
                                                            }
                                                        }
                                                        else if (sSqlOperator.Length == 0 || (sSqlOperator.Length > 0 && sSqlOperator.Equals("Like")))
                                                        {

                                                            // Any other type (a string, or a DATA_TYPE that is
                                                            // missing or unknown) with no operator or Like
                                                            // becomes a prefix search on an N-prefixed Unicode
                                                            // literal, for example "ad" gives like N'ad%'.
                                                            sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() + " like N*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                                        oTool.CompileSQL(oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()
                                                                                             .Replace("[", "[[]").Replace("_", "[_]")) +
                                                                         "%*_ZENDAVO_SINGLE_QUOTES_* ";
                                                        }
                                                        else if (sSqlOperator.Length > 0)
                                                        {
                                                            // Explicit operators on strings quote the value,
                                                            // escaping LIKE wildcards except for "=".
                                                            sSubQuery += " " + oArrDataRowUniqueField[iCounter2]["FIELD_NAME"].ToString() +
                                                                         " " + sSqlOperator + " " +
                                                                          "*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                          oTool.CompileSQL(sSqlOperator.Equals("=") ? oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString() : oArrDataRowUniqueField[iCounter2]["FIELD_VALUE"].ToString()
                                                                                            .Replace("[", "[[]").Replace("_", "[_]")) +
                                                                         "*_ZENDAVO_SINGLE_QUOTES_*";
                                                        }
                                                    }
                                                }
                                            }

                                            // A range group that ended up with no conditions,
                                            // because all its values were empty, adds nothing to
                                            // sFilter.
                                            if (sSubQuery.Length > 0)
                                            {
                                                if (sFilter.Length > 0)
                                                {
                                                    sFilter += " OR (" + sSubQuery + ")";
                                                }
                                                else
                                                {
                                                    sFilter += " (" + sSubQuery + ")";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (sFilter.Length > 0)
                            {
                                // Every field group is prefixed with AND, so a non-empty clause
                                // always starts with " AND (". For example, two LOGIN_NAME rows
                                // "ad" and "jo" without ranges give AND ( ( OL.LOGIN_NAME like
                                // N'ad%' OR OL.LOGIN_NAME like N'jo%'))., shown here with quotes
                                // rather than the marker.
                                sWhereClause += " AND (" + sFilter + ")";
                            }
                        }
                    }
                }

                if (sWhereClause.Length > 0)
                {
                    // Any single quotes still left in the finished clause are replaced by the
                    // marker token, so the clause carries only the marker and never a literal
                    // quote.
                    sWhereClause = sWhereClause.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                }

                eReturnCode = CEnum.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Exceptions from EnsureLogFieldName, LogNumericValue, Convert.ToDateTime or
                // Convert.ToInt32 all end up here as message SGUI_1, with the exception text as
                // its parameter.
                sParams = new List<string>();
                sParams.Add(exc.Message);
                this.moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(CEnum.Modules.Search,
                                                                             CEnum.Search.MessageKeys.SGUI_1,
                                                                             sParams,
                                                                             1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oDtDistinctFiled = null;
                oArrDataRowUniqueField = null;
                oDiag = null;
                oTool = null;
                sParams = null;
                oDsUniqueField = null;
                slLogGenealogyString = null;
                oDtDistinctRange = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Checks that a criteria field name is a plain (optionally qualified) column name
        /// </summary>
        private static void EnsureLogFieldName(string sFieldName)
        {
            // An empty name passes, since the loop has nothing to check. char.IsLetterOrDigit also
            // accepts non-ASCII letters and digits.
            foreach (char cChar in sFieldName)
            {
                if (!char.IsLetterOrDigit(cChar) && cChar != '_' && cChar != '.' && cChar != '[' && cChar != ']')
                {
                    // The exception reaches MakeLogFilterCondition's catch and turns the whole
                    // filter into a Failure.
                    throw new ArgumentException("Invalid field name: " + sFieldName);
                }
            }
        }

        /// <summary>
        /// Returns the numeric criteria value as an invariant SQL literal
        /// </summary>
        private static string LogNumericValue(string sValue)
        {
            decimal dValue;
            // NumberStyles.Float with the invariant culture accepts a sign, a "." decimal point,
            // an exponent and surrounding spaces, but no thousands separators, so "-12.5" passes
            // and "1,5" throws.
            if (!decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            {
                throw new FormatException("Invalid numeric value: " + sValue);
            }
            // Re-formatting the parsed decimal gives a culture-independent literal, for example "
            // 3 " becomes "3" and "1e2" becomes "100".
            return dValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Function to make the query based on the criteria
        /// </summary>
        /// <param name="eObjectType">Object Type</param>
        /// <param name="sQueryJoin">Join Criteria</param>
        /// <param name="sWhereClause">Filter Criteria</param>
        /// <param name="sQuery">Query</param>
        private CEnum.ReturnCode MakeLogQueryCreation(CEnum.Search.SearchableObject eObjectType
                                              , string sQueryJoin, string sWhereClause, ref string sQuery)
        {
            // Turns the join fragment and where clause into the final statement using the SGUI_109
            // template.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failure;

            List<string> sParams = null;
            List<string> slSqlList;

            string sFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);
                

                // Only USER_MANAGEMENT has a template here; for any other object type sQuery is
                // left as passed in and Success is still returned.
                if (eObjectType == CEnum.Search.SearchableObject.USER_MANAGEMENT)
                {
                    //Making the final query
                    slSqlList = new List<string>();

                    // The order matters: the template receives the join first and the where clause
                    // second.
                    slSqlList.Add(sQueryJoin);
                    slSqlList.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(CEnum.Modules.Search,
                                                    CEnum.Search.QueryFragmentKeys.SGUI_109,
                                                    slSqlList);
                }

                    eReturnCode = CEnum.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // A failure in the template lookup is reported as SGUI_1 with the exception text.
                sParams = new List<string>();
                sParams.Add(exc.Message);
                this.moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(CEnum.Modules.Search,
                                                                             CEnum.Search.MessageKeys.SGUI_1,
                                                                             sParams,
                                                                             1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oDiag = null;
                sParams = null;
                slSqlList = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Runs the SGUI_110 query with the object type's integer value as its only parameter and
        /// returns the whole result DataSet to the caller.
        /// </summary>
        public CEnum.ReturnCode GetLogSearchCriteria(CEnum.Search.SearchableObject eObjectType,
                                                      ref DataSet oDsSearchCriteria)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failure;

            CDBManager oDBManager = null;

            List<string> sParams = null;
            List<string> sSQLs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                sParams = new List<string>();
                sSQLs = new List<string>();
                // The enum is passed by its numeric value, so the stored query filters on the
                // integer, not on the name.
                sParams.Add(((int)eObjectType).ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnum.Modules.Search, CEnum.Search.QueryMethodKeys.SGUI_110, sParams));
    
                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref this.moBaton);
                }
                // Criteria lookups always run without dirty reads, unlike LogSearch.
                oDsSearchCriteria = oDBManager.GetData(sSQLs, false);
                eReturnCode = CEnum.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Unlike the search methods, this adds the raw exception text rather than a
                // message bank entry.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                sParams = null;
                sSQLs = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Same flow as GetLogSearchCriteria, but uses the SGUI_111 query to fetch the display
        /// details for the object type.
        /// </summary>
        public CEnum.ReturnCode GetLogSearchDisplayDetails(CEnum.Search.SearchableObject eObjectType,
                                                      ref DataSet oDsSearchDisplayDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failure;

            CDBManager oDBManager = null;

            List<string> sParams = null;
            List<string> sSQLs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                sParams = new List<string>();
                sSQLs = new List<string>();

                sParams.Add(((int)eObjectType).ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnum.Modules.Search,
                                                 CEnum.Search.QueryMethodKeys.SGUI_111,
                                                 sParams));
                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref this.moBaton);
                }
                // Display detail lookups also run without dirty reads.
                oDsSearchDisplayDetails = oDBManager.GetData(sSQLs, false);
                eReturnCode = CEnum.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The raw exception text is added to the messages and the return code stays
                // Failure.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                sParams = null;
                sSQLs = null;
            }

            return eReturnCode;
        }
    }
}
