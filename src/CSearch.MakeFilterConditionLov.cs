/*
 * Turns transmittal search criteria on the LOGIN_NAME_TO and LOGIN_NAME_CC fields into SQL text
 * appended to sQueryJoins. The text holds INNER JOINs of TRANS_TO_CC_DL_DET, each under its own
 * numbered alias, and after each field's joins a parenthesised condition that extends the last ON
 * clause. Criteria rows are grouped first by FIELD_NAME and then by RANGE_ID. Within a group, rows
 * become conditions joined by AND or OR, and the groups of one field are OR'd together. An alias
 * counter shared across all fields keeps every alias distinct. The method returns False for a
 * non-transmittal object or for criteria without either login field, True once processing
 * finishes, and Unknown when an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CSearch
    {
        #region Self Authored Methods

        /// <summary>
        /// Only the TRANSMITTAL object type is handled. eMakeFor picks SQL Server or Oracle quoting
        /// for value lists, and the comparison form used when a row has no operator. Text is only
        /// ever appended to sQueryJoins, so any join text the caller passes in stays in front of
        /// the new joins.
        /// </summary>
        private CEnumerator.ReturnCode MakeFilterConditionLov(
         CEnumerator.Search.MakeFilterFor eMakeFor
       , DataTable oDtCriteriaDetails
       , CEnumerator.Search.SearchableObject eObjectType
       , ref string sWhereClause
       , ref string sQueryJoins)
        {
            // Diagnostics are switched on here and off in the finally block. Because the early
            // returns sit inside the try, every exit closes the trace.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Only the normal path sets True, so this stays Unknown when an exception reaches the
            // catch.
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.Unknown;
            CEnumerator.Search.Operator eOperatorCode;
            CTools oTools = null;
            DataRow[] oDr = null;
            string sFilterApplied = string.Empty;
            string sClause = string.Empty;
            string sQueryData = string.Empty;
            string sFilterOn = string.Empty;
            string sFilterEnd = string.Empty;
            string sObjectID = string.Empty;
            string sClauseColumn = string.Empty;
            string sFilterOnNull = string.Empty;
            // Comma-separated value list, built only when every row of a range group uses the
            // multiple-value operator. A non-empty list enables the NOT IN form and keeps joins
            // being added for each row.
            string sGenralValue = string.Empty;
            // Keeps its previous value when a row's OPERATOR is empty, so such a row reuses the
            // operator of the row before it, possibly from another group or field.
            string sOperator = string.Empty;
            bool bWhere = false;
            // Starts at -1 and keeps the last parsed value when a row's DATA_TYPE is empty, so the
            // date and text checks may see an earlier row's type.
            int iDataType = -1;
            // Shared alias counter that grows by one each time a row passes the bWhere check, for
            // every field name. The first TO join is TCDD_TO_1, and a later CC join might be
            // TCDD_CC_2.
            int iRunningNumber = 0;
            DataTable oDTColumnName = null;
            DataTable oDtUniquefieldName = null;
            List<string> asVals = null;

            try
            {
                #region Diagnosis Code Tracing
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.On);
                #endregion

                oTools = new CTools(ref moBaton);

                switch (eObjectType)
                {
                    case CEnumerator.Search.SearchableObject.TRANSMITTAL:
                        {
                            // Without criteria rows there is nothing to filter on, and the caller
                            // gets False.
                            if (oDtCriteriaDetails == null || oDtCriteriaDetails.Rows.Count == 0)
                            {
                                return CEnumerator.ReturnCode.False;
                            }

                            // At least one login field must be present. Criteria on other fields
                            // alone produce no output.
                            if ((oDtCriteriaDetails.Select("FIELD_NAME= 'LOGIN_NAME_CC'").Length == 0) && (oDtCriteriaDetails.Select("FIELD_NAME= 'LOGIN_NAME_TO'").Length == 0))
                            {
                                return CEnumerator.ReturnCode.False;
                            }

                            // The transmittal key that each detail alias is joined to through its
                            // TRANS_ID.
                            sObjectID = "TRANSMITTAL_MST.TRANS_ID";

                            DataTable oDtList = new DataTable();

                            // Distinct field names, so each field is processed once however many
                            // criteria rows it has.
                            oDTColumnName = new DataView(oDtCriteriaDetails).ToTable(true, "FIELD_NAME");
                            if (oDTColumnName != null && oDTColumnName.Rows.Count > 0)
                            {
                                for (int iMainIndex = 0; iMainIndex < oDTColumnName.Rows.Count; iMainIndex++)
                                {
                                    DataTable oColumnName = new DataTable();
                                    // Copies all rows of the current field. The name passes
                                    // through CompileSQL before it is placed in the filter
                                    // expression.
                                    oColumnName = oDtCriteriaDetails
                                        .Select("FIELD_NAME='" + oTools.CompileSQL(oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString()) + "' ")
                                        .CopyToDataTable();

                                    sClause = string.Empty;
                                    // Reset for each field so that the first row of this field
                                    // with a value adds a join.
                                    bWhere = true;

                                    if (oColumnName != null && oColumnName.Rows.Count > 0)
                                    {
                                        sClause = string.Empty;

                                        // Distinct RANGE_ID values within the field. Each value
                                        // forms one group whose conditions are combined, and the
                                        // groups are later OR'd.
                                        oDtUniquefieldName = new DataView(oColumnName).ToTable(true, "RANGE_ID");

                                        if (oDtUniquefieldName != null && oDtUniquefieldName.Rows.Count > 0)
                                        {
                                            for (int iCount = 0; iCount < oDtUniquefieldName.Rows.Count; iCount++)
                                            {
                                                // An empty RANGE_ID (a null cell) selects rows whose
                                                // RANGE_ID is null or 0 through ISNULL, because a
                                                // plain RANGE_ID= comparison cannot match null.
                                                if (oDtUniquefieldName.Rows[iCount]["RANGE_ID"].ToString().Length == 0)
                                                {
                                                    oDr = oColumnName.Select("ISNULL(RANGE_ID,0)= 0");
                                                }
                                                else
                                                {
                                                    // Convert.ToInt32 throws on a non-numeric RANGE_ID,
                                                    // which ends in the catch and an Unknown result.
                                                    oDr = oColumnName.Select("RANGE_ID=" + Convert.ToInt32(oDtUniquefieldName.Rows[iCount]["RANGE_ID"].ToString()) + "");
                                                }

                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    // The condition text and the value list are reset
                                                    // per group, so one group's values never leak into
                                                    // the next.
                                                    sFilterOn = string.Empty;
                                                    sGenralValue = string.Empty;
                                                    oDtList = new DataTable();
                                                    oDtList.Merge(oDr.CopyToDataTable());

                                                    if (oDtList != null && oDtList.Rows.Count > 0)
                                                    {
                                                        // The list is built only when every row in the group
                                                        // carries the multiple-value operator. A mix leaves
                                                        // sGenralValue empty, and each row is then handled
                                                        // as a single value.
                                                        if (oDtList.Select("OPERATOR =" + (int)CEnumerator.Search.Operator.oMultipleValue).Length != 0)
                                                        {
                                                            if (oDtList.Select("OPERATOR =" + (int)CEnumerator.Search.Operator.oMultipleValue).Length == oDtList.Rows.Count)
                                                            {
                                                                for (int value = 0; value < oDtList.Rows.Count; value++)
                                                                {
                                                                    // For SQL Server, each value is wrapped in the quote
                                                                    // token and separated by " , ": values A and B give
                                                                    // tokenAtoken , tokenBtoken. For Oracle they are
                                                                    // joined bare with " ," as A ,B.
                                                                    if (eMakeFor == CEnumerator.Search.MakeFilterFor.SQL_SERVER)
                                                                    {
                                                                        if (sGenralValue.Length > 0)
                                                                        {
                                                                            sGenralValue = sGenralValue + " , " + "*_NCS_SINGLE_QUOTES_*" + Convert.ToString(oTools.CompileSQL(oDtList.Rows[value]["FIELD_VALUE"].ToString())) + "*_NCS_SINGLE_QUOTES_*";
                                                                        }
                                                                        else
                                                                        {
                                                                            sGenralValue = sGenralValue + "*_NCS_SINGLE_QUOTES_*" + Convert.ToString(oTools.CompileSQL(oDtList.Rows[value]["FIELD_VALUE"].ToString())) + "*_NCS_SINGLE_QUOTES_*";
                                                                        }
                                                                    }
                                                                    else if (eMakeFor == CEnumerator.Search.MakeFilterFor.ORACLE)
                                                                    {
                                                                        if (sGenralValue.Length > 0)
                                                                        {
                                                                            sGenralValue = sGenralValue + " ," + oTools.CompileSQL(oDtList.Rows[value]["FIELD_VALUE"].ToString()) + "";
                                                                        }
                                                                        else
                                                                        {
                                                                            sGenralValue = sGenralValue + "" + oTools.CompileSQL(oDtList.Rows[value]["FIELD_VALUE"].ToString()) + "";
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Rows with an empty FIELD_VALUE are skipped
                                                        // entirely. They add no join, no AND/OR joiner and
                                                        // no condition.
                                                        for (int iRow = 0; iRow < oDr.Length; iRow++)
                                                        {
                                                            if (oDr[iRow]["FIELD_VALUE"].ToString().Length != 0)
                                                            {
                                                                if (oDr[iRow]["DATA_TYPE"].ToString().Length > 0)
                                                                {
                                                                    // int.TryParse sets iDataType to 0 when the text is
                                                                    // not a number.
                                                                    int.TryParse(oDr[iRow]["DATA_TYPE"].ToString(), out iDataType);
                                                                }

                                                                if (oDr[iRow]["OPERATOR"].ToString().Length > 0)
                                                                {
                                                                    // Enum.TryParse accepts a member name or a numeric
                                                                    // string. On failure eOperatorCode holds the enum's
                                                                    // default value, and its symbol is used anyway.
                                                                    Enum.TryParse(oDr[iRow]["OPERATOR"].ToString(), out eOperatorCode);
                                                                    sOperator = CEnumerator.Search.OperatorSymbol(eOperatorCode);
                                                                }

                                                                // Conditions within a group are joined with AND when
                                                                // the row has a RANGE_ID or is a date, so all range
                                                                // bounds must hold. Otherwise they are joined with
                                                                // OR, so any one value matches.
                                                                if (sFilterOn.Length > 0)
                                                                {
                                                                    if (oDr[iRow]["RANGE_ID"].ToString().Length > 0 || iDataType == (int)CEnumerator.Search.UserInput.Date)
                                                                    {
                                                                        sFilterOn += " AND ";
                                                                    }
                                                                    else
                                                                    {
                                                                        sFilterOn += " OR ";
                                                                    }
                                                                }
                                                                if (bWhere)
                                                                {
                                                                    iRunningNumber++;

                                                                    // The alias prefix records the role being filtered.
                                                                    // The TO_CC_DL test added to the condition later is
                                                                    // what actually separates TO rows from CC rows in
                                                                    // the detail table.
                                                                    if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_TO"))
                                                                    {
                                                                        sQueryJoins = sQueryJoins + " INNER JOIN TRANS_TO_CC_DL_DET TCDD_TO_" + iRunningNumber + " ON " + sObjectID + "=TCDD_TO_" + iRunningNumber + ".TRANS_ID";
                                                                    }
                                                                    else if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_CC"))
                                                                    {
                                                                        sQueryJoins = sQueryJoins + " INNER JOIN TRANS_TO_CC_DL_DET TCDD_CC_" + iRunningNumber + " ON " + sObjectID + "=TCDD_CC_" + iRunningNumber + ".TRANS_ID";
                                                                    }

                                                                    // Without a value list, only one join is made per
                                                                    // field, and later rows and groups of that field
                                                                    // reuse the same alias number. With a list, every
                                                                    // row gets a fresh alias.
                                                                    if (sGenralValue.Length == 0)
                                                                    {
                                                                        bWhere = false;
                                                                    }
                                                                }

                                                                sQueryData = string.Empty;
                                                                // Stored SQL text is fetched only when a value list
                                                                // exists. It is used only by the NOT IN branch
                                                                // below.
                                                                if (sGenralValue.Length > 0)
                                                                {
                                                                    // Arguments for the stored text: the alias suffix
                                                                    // such as _TO_1, the compiled value or a single
                                                                    // space, and 0 for TO or 1 for CC. Any field name
                                                                    // other than TO gets the _CC_ suffix.
                                                                    asVals = new List<string>();
                                                                    if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_TO"))
                                                                    {
                                                                        asVals.Add("_TO_" + iRunningNumber);
                                                                    }
                                                                    else
                                                                    {
                                                                        asVals.Add("_CC_" + iRunningNumber);
                                                                    }
                                                                
                                                                    if (oDr[iRow]["FIELD_VALUE"] != DBNull.Value && oDr[iRow]["FIELD_VALUE"].ToString().Length > 0) 
                                                                    {
                                                                        asVals.Add(oTools.CompileSQL(oDr[iRow]["FIELD_VALUE"].ToString()));
                                                                    }
                                                                    else
                                                                    {
                                                                        asVals.Add(" ");
                                                                    }

                                                                    if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_TO"))
                                                                    {
                                                                        asVals.Add("0");
                                                                    }
                                                                    else if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_CC"))
                                                                    {
                                                                        asVals.Add("1");
                                                                    }

                                                                    // The result is placed after the closing parenthesis
                                                                    // of NOT IN, so it reaches the query only through
                                                                    // the <> branch.
                                                                    sQueryData = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CSQLManager.SQLs.BizLogic_Not_In_Users_Text, asVals);
                                                                }


                                                                // Rows whose DATA_TYPE cell equals the string "3"
                                                                // produce no condition. object.Equals compares type
                                                                // as well as value, so a non-string cell never
                                                                // matches this test.
                                                                if (oDr[iRow]["DATA_TYPE"].Equals("3") == false)
                                                                {
                                                                    sClauseColumn = string.Empty;
                                                                    sFilterApplied = string.Empty;

                                                                    // Square brackets are escaped as [[] for LIKE
                                                                    // matching. Underscores are also escaped as [_],
                                                                    // except for text compared with equals or
                                                                    // multiple-value, where they are kept. For a LIKE
                                                                    // operator, a_b[1] becomes a[_]b[[]1] before
                                                                    // CompileSQL.
                                                                    if (oDr[iRow]["FIELD_VALUE"].ToString().Length > 0)
                                                                    {
                                                                        if (iDataType == (int)CEnumerator.Search.UserInput.Text && sOperator.Length > 0 && (sOperator.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.oEquals)) || sOperator.Equals(CEnumerator.Search.OperatorSymbol(CEnumerator.Search.Operator.oMultipleValue))))
                                                                        {
                                                                            sFilterApplied = Convert.ToString(oTools.CompileSQL((oDr[iRow]["FIELD_VALUE"].ToString()).Replace("[", "[[]")));
                                                                        }
                                                                        else
                                                                        {
                                                                            sFilterApplied = Convert.ToString(oTools.CompileSQL((oDr[iRow]["FIELD_VALUE"].ToString()).Replace("[", "[[]").Replace("_", "[_]")));
                                                                        }
                                                                    }

                                                                    // Every condition compares the USER_ID column of the
                                                                    // detail alias.
                                                                    sClauseColumn = "USER_ID";

                                                                    // With no operator, numeric, year and all Oracle
                                                                    // values use "=" with a quoted literal. Other SQL
                                                                    // Server values use LIKE with an N prefix, which
                                                                    // marks a Unicode literal.
                                                                    if (sOperator.Length == 0)
                                                                    {
                                                                        if ((iDataType == (int)CEnumerator.Search.UserInput.Numeric) || (iDataType == (int)CEnumerator.Search.UserInput.Year) || (eMakeFor == CEnumerator.Search.MakeFilterFor.ORACLE))
                                                                        {
                                                                            sFilterOnNull = " = *_NCS_SINGLE_QUOTES_*";
                                                                        }
                                                                        else
                                                                        {
                                                                            sFilterOnNull = " like N*_NCS_SINGLE_QUOTES_*";
                                                                        }
                                                                        sFilterEnd = "*_NCS_SINGLE_QUOTES_*";
                                                                    }
                                                                    else if (sOperator.Equals("...%"))
                                                                    {
                                                                        sFilterOnNull = " like N*_NCS_SINGLE_QUOTES_*";
                                                                        sFilterEnd = "%*_NCS_SINGLE_QUOTES_* ";
                                                                    }
                                                                    else if (sOperator.Equals("%..."))
                                                                    {
                                                                        sFilterOnNull = " like N*_NCS_SINGLE_QUOTES_*%";
                                                                        sFilterEnd = "*_NCS_SINGLE_QUOTES_* ";
                                                                    }
                                                                    else if (sOperator.Equals("%...%"))
                                                                    {
                                                                        sFilterOnNull = " like N*_NCS_SINGLE_QUOTES_*%";
                                                                        sFilterEnd = "%*_NCS_SINGLE_QUOTES_* ";
                                                                    }
                                                                    else if (sOperator.Equals("<>") && sGenralValue.Length > 0)
                                                                    {
                                                                        sFilterOnNull = "  NOT IN(";
                                                                        sFilterEnd = ")" + sQueryData + "";
                                                                        sFilterApplied = string.Empty;
                                                                        sFilterApplied = sGenralValue;
                                                                    }
                                                                    else
                                                                    {
                                                                        sFilterOnNull = sOperator + " *_NCS_SINGLE_QUOTES_*";
                                                                        sFilterEnd = "*_NCS_SINGLE_QUOTES_*";
                                                                    }

                                                                    // For a TO row with value ab under a contains
                                                                    // operator and alias 1, this yields (
                                                                    // TCDD_TO_1.USER_ID like N token%ab%token  AND
                                                                    // TCDD_TO_1.TO_CC_DL = 0 ). CC rows test TO_CC_DL =
                                                                    // 1 instead. Any other field name builds no
                                                                    // condition here.
                                                                    if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_TO"))
                                                                    {
                                                                        sFilterEnd += " AND TCDD_TO_" + iRunningNumber + ".TO_CC_DL = 0";
                                                                        sFilterOn = sFilterOn + "( TCDD_TO_" + iRunningNumber + "." + sClauseColumn + "" + sFilterOnNull + "" + sFilterApplied + "" + sFilterEnd + " )";
                                                                    }
                                                                    else if (oDTColumnName.Rows[iMainIndex]["FIELD_NAME"].ToString().Equals("LOGIN_NAME_CC"))
                                                                    {
                                                                        sFilterEnd += " AND TCDD_CC_" + iRunningNumber + ".TO_CC_DL = 1";
                                                                        sFilterOn = sFilterOn + "( TCDD_CC_" + iRunningNumber + "." + sClauseColumn + "" + sFilterOnNull + "" + sFilterApplied + "" + sFilterEnd + " )";
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Each group's conditions are bracketed, and the
                                                        // groups of one field are OR'd, so a transmittal
                                                        // matches if any range group fully matches.
                                                        if (sFilterOn.Length > 0)
                                                        {
                                                            if (sClause.Length > 0)
                                                            {
                                                                sClause = sClause + " OR (" + sFilterOn + ")";
                                                            }
                                                            else
                                                            {
                                                                sClause = sClause + " (" + sFilterOn + ")";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The field's combined condition is appended right after
                                        // that field's joins, so it extends the ON clause of the
                                        // last INNER JOIN rather than a WHERE clause. Example:
                                        // INNER JOIN TRANS_TO_CC_DL_DET TCDD_TO_1 ON
                                        // TRANSMITTAL_MST.TRANS_ID=TCDD_TO_1.TRANS_ID AND ( ((
                                        // TCDD_TO_1.USER_ID ... ))).
                                        if (sClause.Length > 0)
                                        {
                                            sQueryJoins = sQueryJoins + " AND (" + sClause + ")";
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    // Every object type other than TRANSMITTAL is rejected without touching
                    // sQueryJoins.
                    default:
                        return CEnumerator.ReturnCode.False;
                }

                // This is reached even when no field produced a clause. True means the criteria
                // were processed, not that text was added.
                eRc = CEnumerator.ReturnCode.True;
            }
            catch (Exception oExc)
            {
                // The message is collected only locally, so callers learn of the failure only
                // through the Unknown return code.
                List<string> asDescription = new List<string>();
                asDescription.Add(oExc.Message);
            }
            finally
            {
                #region Diagnosis Code Tracing
                // Runs on every exit, matching the On call at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Off);
                #endregion

                // Local references are cleared before the result is returned. The ref strings keep
                // whatever was appended before any failure.
                oDr = null;
                oDiag = null;
                oTools = null;
                oDTColumnName = null;
                asVals = null;
                oDtUniquefieldName = null;
            }

            return eRc;
        }

        #endregion
    }
}
