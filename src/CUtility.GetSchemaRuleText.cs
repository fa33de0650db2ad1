/*
 * Builds SQL condition text from a rule operator and value, and builds an empty two-table DataSet
 * that describes rule input. MakingCondition turns each Operator into the text that follows a
 * column name. It quote-escapes values with EscapeQuotes and wraps them as N'...' literals. It
 * writes user and date placeholders into the SQL as _#WRENCH_TAG_START#_..._#WRENCH_TAG_END#_
 * markers, and normalises day offsets through DayOffset. GetSchemaRuleText does not call the
 * condition builder; it shares only the moBaton field, which it passes to the diagnostics and
 * tools helpers.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.HierarchicCategory;
using static Wrench_Shared.CEnumerator.Utilities;
using Operator = Wrench_Shared.CEnumerator.Utilities.Operator;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    public partial class CUtility
    {
          /// <summary>
          /// Returns only the right-hand part of a predicate, starting at the operator, so the
          /// caller must write the column expression in front of it. Each case first checks the
          /// exact placeholder strings, then falls back to the literal value. Any operator that
          /// reads sPropertyValue calls Equals, Contains or Replace on it, so it must not be null
          /// there; the two blank checks never read it.
          /// </summary>
          private string MakingCondition(Operator eOperator, string sPropertyValue = "", int iDataType = -1, string sFieldName = "")
        {
            string sConditionString = string.Empty;
            switch (eOperator)
            {
                case Operator.Starting:
                    // Placeholders are matched with ordinal, case-sensitive Equals, so "<<logged
                    // in user>>" takes the literal branch and is searched for as plain text.
                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        // Only a trailing % is used, so the column must begin with the
                        // current-user marker.
                        sConditionString = "LIKE N'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "LIKE N'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                    }
                    else
                    {
                        // Example: "O'Brien" becomes LIKE N'O''Brien%'; the N prefix makes it a
                        // Unicode literal.
                        sConditionString = "LIKE N'" + EscapeQuotes(sPropertyValue) + "%'";
                    }
                    break;
                // Ending puts the % before the value, so "abc" gives LIKE N'%abc'.
                case Operator.Ending:
                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        sConditionString = "LIKE N'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "LIKE N'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                    }
                    else
                    {
                        sConditionString = "LIKE N'%" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                // Containing wraps the value in % on both sides, so "abc" gives LIKE N'%abc%'.
                case Operator.Containing:
                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        sConditionString = "LIKE N'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "LIKE N'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                    }
                    else
                    {
                        sConditionString = "LIKE N'%" + EscapeQuotes(sPropertyValue) + "%'";
                    }
                    break;
                // Builds the same pattern as Containing, negated with NOT LIKE.
                case Operator.NotContaining:
                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        sConditionString = "NOT LIKE N'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "NOT LIKE N'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                    }
                    else
                    {
                        sConditionString = "NOT LIKE N'%" + EscapeQuotes(sPropertyValue) + "%'";
                    }
                    break;
                case Operator.EqualTo:
                    // Date handling happens only when the caller passes the Datetime type code.
                    // With the default of -1 or any other type, "<<Current Date>>" is not
                    // recognised and is compared as literal text.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            // CONVERT to char(10) keeps at most ten characters of the marker
                            // literal, and DATEADD with 0 days turns that text into a date value
                            // for the comparison.
                            sConditionString = " = " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            // Splitting "<<Current Date>>+5" on ">>" gives ["<<Current Date",
                            // "+5"], so element 1 is the offset and DayOffset turns it into 5,
                            // producing DATEADD(DAY,5,...). Text after a second ">>" falls into
                            // later elements and is ignored.
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            // A part after ">>" that is not a whole number, an empty one too,
                            // counts as no offset.
                            sConditionString = " = " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            // Other date values are quote-escaped and wrapped in plain single
                            // quotes, with no N prefix. They are then passed to FieldFormatter
                            // with the Datetime type, and its output follows the operator.
                            sConditionString = " = " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        // Unlike the LIKE cases, equality needs the whole column to be exactly the
                        // marker text.
                        sConditionString = "= N'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "= N'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                    }
                    else
                    {
                        // Example: "A'B" becomes " = N'A''B'".
                        sConditionString = " = " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }


                    break;
                case Operator.NotEqualTo:
                    // Mirrors EqualTo with <>, including the date-offset and user placeholder
                    // handling. The extra spaces after some operators do not change the SQL.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            sConditionString = " <> " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            // Same ">>" split as under EqualTo; only element 1 is read as the day
                            // offset.
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            sConditionString = " <>  " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            sConditionString = " <> " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                    {
                        sConditionString = " <> " + "N'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                    }
                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                    {
                        sConditionString = "<> " + "N'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                    }
                    else
                    {
                        sConditionString = " <> " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                case Operator.HasBeenBlank:
                    // For a string column with a field name, an empty string also counts as blank.
                    // The name is written into the SQL as given, so it must match the column
                    // expression the caller puts in front.
                    if (iDataType == (int)DataTypes.String && !string.IsNullOrEmpty(sFieldName))
                    {
                        // Once the caller prepends col, this reads "col IS NULL OR col = ''".
                        sConditionString = " IS NULL OR " + sFieldName + " = ''";
                    }
                    else
                    {
                        // Non-string types, or a string with no field name, test for NULL only.
                        sConditionString = " IS NULL ";
                    }
                    break;
                // Mirrors HasBeenBlank: once the caller prepends col, a string column with a field
                // name reads "col IS NOT NULL AND col <> ''".
                case Operator.HasBeenChangedToAnyValue:
                    if (iDataType == (int)DataTypes.String && !string.IsNullOrEmpty(sFieldName))
                    {
                        // For strings, an empty value does not count as a value either.
                        sConditionString = " IS NOT NULL AND " + sFieldName + " <> ''";
                    }
                    else
                    {
                        // Without a field name, or for non-string types, only NULL is excluded.
                        sConditionString = " IS NOT NULL ";
                    }
                    break;
                case Operator.GreaterThan:
                    // The ordering operators share EqualTo's date logic. User placeholders are not
                    // recognised here, so "<<LOGGED IN USER>>" is compared as literal text.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            sConditionString = " > " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            // Same ">>" split as under EqualTo; "<<Current Date>>-1" yields
                            // DATEADD(DAY,-1,...).
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            sConditionString = " >  " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            sConditionString = " > " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else
                    {
                        // Non-date values are always sent as Unicode string literals, whatever
                        // iDataType is; "10" becomes " > N'10'".
                        sConditionString = " > " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                case Operator.GreaterThanOrEqualTo:
                    // Same structure as GreaterThan, with >=.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            sConditionString = " >= " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            sConditionString = " >=  " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            sConditionString = " >= " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else
                    {
                        sConditionString = " >= " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                case Operator.LessThan:
                    // Same structure as GreaterThan, with <.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            sConditionString = " < " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            sConditionString = " <  " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            sConditionString = " < " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else
                    {
                        sConditionString = " < " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                case Operator.LessThanOrEqualTo:
                    // Same structure as GreaterThan, with <=.
                    if (iDataType != -1 && iDataType == (int)DataTypes.Datetime)
                    {
                        if (sPropertyValue.Equals("<<Current Date>>"))
                        {
                            sConditionString = " <= " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else if (sPropertyValue.Contains("<<Current Date>>"))
                        {
                            string[] arrOfSplit = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                            sConditionString = " <=  " + "DATEADD(DAY," + DayOffset(arrOfSplit[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                        }
                        else
                        {
                            sConditionString = " <= " + FieldFormatter(DataTypes.Datetime, "'" + EscapeQuotes(sPropertyValue) + "'");
                        }
                    }
                    else
                    {
                        sConditionString = " <= " + "N'" + EscapeQuotes(sPropertyValue) + "'";
                    }
                    break;
                // The value is a comma-separated list, so "a,b" gives " NOT IN (N'a',N'b')". Items
                // are not trimmed, so "a, b" yields N' b' with its leading space, and an empty
                // value gives " NOT IN (N'')". "<<LOGGED IN USER>>" is replaced before splitting,
                // so it can be one item among others; "<<CurrentLoginName>>" is not replaced.
                case Operator.NotInGroup:
                    sConditionString = " NOT IN (" + string.Join(",", from c in sPropertyValue.Replace("<<LOGGED IN USER>>", "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_").Split(',')
                                                                      select "N'" + EscapeQuotes(c) + "'") + ")";
                    break;
                // Same list handling as NotInGroup, but with IN. Each item is escaped on its own,
                // so "O'Neil,X" gives N'O''Neil',N'X'.
                case Operator.InGroup:
                    sConditionString = " IN (" + string.Join(",", from c in sPropertyValue.Replace("<<LOGGED IN USER>>", "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_").Split(',')
                                                                  select "N'" + EscapeQuotes(c) + "'") + ")";
                    break;

            }

            // Still empty when eOperator matched no case, so the caller receives "".
            return sConditionString;
        }

        /// <summary>
        /// Doubles each single quote, which is how SQL writes a quote inside a literal: it's
        /// becomes it''s. A null value comes back as null.
        /// </summary>
        private static string EscapeQuotes(string sValue)
        {
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Parsing and re-printing under the invariant culture means only a plain signed integer
        /// reaches the SQL. Text that will not parse is an offset of 0.
        /// </summary>
        private static string DayOffset(string sOffset)
        {
            int iOffset;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " +5 "
            // parses as 5 and "-2" as -2. "1.5", "5 days" and numbers beyond the int range fail
            // and become 0.
            if (!int.TryParse(sOffset, NumberStyles.Integer, CultureInfo.InvariantCulture, out iOffset))
            {
                iOffset = 0;
            }
            // Printing under the invariant culture always writes a negative offset with a plain
            // "-", so -2 becomes "-2" inside DATEADD.
            return iOffset.ToString(CultureInfo.InvariantCulture);
        }

       

        /// <summary>
        /// Each call returns a new DataSet that holds column definitions only and no rows.
        /// INPUT_MAIN has twelve columns, eight integer and four string. INPUT_KEYVALUE has three
        /// columns. Both tables carry CRITERIA_ID and SL_NO.
        /// </summary>
        public DataSet GetSchemaRuleText()
        {
            // Shares the class's moBaton by ref. Entry is recorded at the start of the try and
            // exit in the finally block, so the exit is logged even if building a table throws.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsCopy = null;
            DataTable odt = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ID_Method);

                CTools oTools = new CTools(ref moBaton);

                odsCopy = new DataSet();
               

                // Columns are added in call order; each call passes the table by ref together with
                // a DataTypes value.
                odt = new DataTable();
                odt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odt, "OPERATION_ID", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "OBJECT_ID", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "OBJECT_TYPE", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "CRITERIA_ID", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_ID", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "SL_NO", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "OPERATOR", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_TYPE", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_VALUE", DataTypes.String);
                oTools.AddInputDataColumn(ref odt, "CONDITION1", DataTypes.String);
                oTools.AddInputDataColumn(ref odt, "CONDITION2", DataTypes.String);
                oTools.AddInputDataColumn(ref odt, "CONDITION3", DataTypes.String);
                // The table is added to the DataSet before odt is reassigned, so reusing the
                // variable for the next table leaves this one in place.
                odsCopy.Tables.Add(odt);

                // The second table reuses odt and has three columns.
                odt = new DataTable();
                odt.TableName = "INPUT_KEYVALUE";
                oTools.AddInputDataColumn(ref odt, "CRITERIA_ID", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "SL_NO", DataTypes.Integer);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_KEY_VALUE", DataTypes.String);
                odsCopy.Tables.Add(odt);


            }
            finally
            {
                // Runs on success and on exception. There is no catch, so an exception from the
                // helpers propagates and no DataSet is returned.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.OD_Method);
                oDiag = null;
                odt = null;
            }

            // Returns the DataSet built above, holding both tables.
            return odsCopy;


        }
    }

   
}
