/*
 * Turns personal-folder filter settings into T-SQL text and checks rule input before that text is
 * built. EnumConverter maps an object kind, an operation string and an enum value to a subtype
 * name, an AND/OR/bracket token, or an operator-plus-value fragment that has no left-hand column.
 * FieldFormatter wraps date values in CONVERT, and DayOffset turns the text after a "<<Current
 * Date>>" marker into a day count. IsValidPropertyValue reports through two ref flags whether a
 * value and operator fit a data type. CustomRuleMaking writes whole conditions for a few document
 * fields. The methods keep no state between calls; each result depends only on its arguments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Linq;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Picks its result with three nested keys: the object kind, a case-sensitive operation
        /// string that names which enum iEnumValue belongs to, and the enum member. Any combination
        /// with no matching case returns an empty string. For the "OPERATOR" operation the result
        /// starts at the comparison and leaves out the column, so eStartsWith with "abc" gives
        /// "LIKE 'abc%'". The caller supplies the column in front. iDataType and sFieldName only
        /// matter to the operator cases.
        /// </summary>
        public string EnumConverter(CEnumerator.Objects oParentOperationType, string sOperationTypeValue, int iEnumValue, string sPropertyValue = "", int iDataType = -1, string sFieldName = "")
        {
            // Stays empty when nothing below matches, for example an unknown operation string or
            // an integer that is not one of the handled enum members.
            string sSqlScript = string.Empty;
            // A null value skips the quoting step. The subtype and Condition paths never read the
            // value, so null is harmless there.
            if (sPropertyValue != null)
            {
                // Doubles each single quote so the value can sit between quotes in the generated
                // literal: O'Neil becomes O''Neil. This runs once, before every branch, so the
                // marker tests below compare against the quoted text. The markers contain no
                // quotes, so quoting leaves them unchanged.
                sPropertyValue = sPropertyValue.Replace("'", "''");
            }
            // Only four object kinds are handled. Any other kind falls straight through to the
            // empty result.
            switch (oParentOperationType)
            {
                case CEnumerator.Objects.DocumentPersonalFolder:
                    switch (sOperationTypeValue)
                    {
                        // Each document subtype member maps to text equal to its own member name,
                        // so Markups gives "Markups" and None gives "None".
                        case "DocumentPersonalFolderSubType":
                            // The cast does not check that iEnumValue is a defined member. An
                            // integer outside the listed members matches no case and leaves the
                            // result empty.
                            switch ((CEnumerator.PersonalFolder.DocumentPersonalFolderSubType)iEnumValue)
                            {
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.ClientComments:
                                    sSqlScript = "ClientComments";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.Comments:
                                    sSqlScript = "Comments";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.Markups:
                                    sSqlScript = "Markups";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.ReferencedDocuments:
                                    sSqlScript = "ReferencedDocuments";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.RelatedFiles:
                                    sSqlScript = "RelatedFiles";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.Specter:
                                    sSqlScript = "Specter";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.SquadCheckComments:
                                    sSqlScript = "SquadCheckComments";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.RecycleBin:
                                    sSqlScript = "RecycleBin";
                                    break;
                                case CEnumerator.PersonalFolder.DocumentPersonalFolderSubType.None:
                                    sSqlScript = "None";
                                    break;
                            }
                            break;
                    }
                    break;
                case CEnumerator.Objects.TaskPersonalFolder:
                    switch (sOperationTypeValue)
                    {
                        // The task folder has just two subtypes, and each maps to its member name.
                        case "TaskPersonalFolderSubType":
                            switch ((CEnumerator.PersonalFolder.TaskPersonalFolderSubType)iEnumValue)
                            {
                                case CEnumerator.PersonalFolder.TaskPersonalFolderSubType.TaskResources:
                                    sSqlScript = "TaskResources";
                                    break;
                                case CEnumerator.PersonalFolder.TaskPersonalFolderSubType.None:
                                    sSqlScript = "None";
                                    break;
                            }
                            break;
                    }
                    break;
                case CEnumerator.Objects.MailPersonalFolder:
                    // Uses an if instead of a switch, but the test is the same exact,
                    // case-sensitive string match that the other object kinds use.
                    if (sOperationTypeValue == "MailPersonalFolderSubType")
                    {
                        // Mail subtypes also map to their member names. An unlisted value leaves
                        // the result empty.
                        switch ((CEnumerator.PersonalFolder.MailPersonalFolderSubType)iEnumValue)
                        {
                            case CEnumerator.PersonalFolder.MailPersonalFolderSubType.TransmittalReleaseMail:
                                sSqlScript = "TransmittalReleaseMail";
                                break;
                            case CEnumerator.PersonalFolder.MailPersonalFolderSubType.WorkflowSendMail:
                                sSqlScript = "WorkflowSendMail";
                                break;
                            case CEnumerator.PersonalFolder.MailPersonalFolderSubType.DocumentSendMail:
                                sSqlScript = "DocumentSendMail";
                                break;
                            case CEnumerator.PersonalFolder.MailPersonalFolderSubType.None:
                                sSqlScript = "None";
                                break;
                        }
                    }

                    break;
                // Custom rules take two operation strings. "OPERATOR" builds a comparison from the
                // value. "Condition" gives the connectors and brackets that join comparisons.
                case CEnumerator.Objects.CustomRule:
                    switch (sOperationTypeValue)
                    {
                        case "OPERATOR":
                            // Every operator case below writes the complete right-hand side of a
                            // predicate: the comparison keyword and a quoted value, a tagged
                            // token, or a date expression.
                            switch ((CEnumerator.PersonalFolder.Operator)iEnumValue)
                            {
                                // Two exact markers are swapped for tagged CurrentUser and
                                // CurrentLoginName tokens, so the output carries the token instead
                                // of a literal name. Any other value becomes a prefix pattern.
                                case CEnumerator.PersonalFolder.Operator.eStartsWith:
                                    // The Equals test is exact and case-sensitive, so "<<logged in
                                    // user>>" is treated as literal text and ends up in the LIKE
                                    // pattern unchanged.
                                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                    {
                                        sSqlScript = "LIKE " + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                                    }
                                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                    {
                                        sSqlScript = "LIKE " + "'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                                    }
                                    else
                                    {
                                        // Example: "Smith" gives "LIKE 'Smith%'". The value has
                                        // already been quote-doubled, so "O'Neil" gives "LIKE
                                        // 'O''Neil%'".
                                        sSqlScript = "LIKE " + "'" + sPropertyValue + "%'";
                                    }

                                    break;
                                // This is the mirror of eStartsWith, with the wildcard in front:
                                // "Smith" gives "LIKE '%Smith'". The markers again become tagged
                                // tokens inside the pattern.
                                case CEnumerator.PersonalFolder.Operator.eEndsWith:
                                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                    {
                                        sSqlScript = "LIKE " + "'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                                    }
                                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                    {
                                        sSqlScript = "LIKE " + "'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                                    }
                                    else
                                    {
                                        sSqlScript = "LIKE " + "'%" + sPropertyValue + "'";
                                    }
                                    break;
                                // Wildcards go on both sides: "Smith" gives "LIKE '%Smith%'", and
                                // the user markers give the tagged token wrapped in % signs.
                                case CEnumerator.PersonalFolder.Operator.eContains:
                                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                    {
                                        sSqlScript = "LIKE " + "'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                                    }
                                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                    {
                                        sSqlScript = "LIKE " + "'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                                    }
                                    else
                                    {
                                        sSqlScript = "LIKE " + "'%" + sPropertyValue + "%'";
                                    }
                                    break;
                                // Has the same shape as eContains with NOT LIKE, so "Smith" gives
                                // "NOT LIKE '%Smith%'".
                                case CEnumerator.PersonalFolder.Operator.eDoesNotContain:
                                    if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                    {
                                        sSqlScript = "NOT LIKE " + "'%_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_%'";
                                    }
                                    else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                    {
                                        sSqlScript = "NOT LIKE " + "'%_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_%'";
                                    }
                                    else
                                    {
                                        sSqlScript = "NOT LIKE " + "'%" + sPropertyValue + "%'";
                                    }
                                    break;
                                // Only iDataType 3 takes the date path; the != -1 test adds
                                // nothing beyond the == 3 test. Every other type compares the
                                // value as quoted text and honours the two user markers.
                                case CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        // The bare marker means an offset of zero: the tagged
                                        // CurrentDate token is cut to 10 characters by
                                        // CONVERT(char(10), ...) and then passed through DATEADD
                                        // with 0 days.
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " = " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " = " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else
                                        {
                                            // Any other date value is quoted and passed to
                                            // FieldFormatter with its default style. This gives "
                                            // = CONVERT(NVARCHAR(10),'value',111) ", comparing the
                                            // value as style-111 text.
                                            sSqlScript = " = " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        // Non-date equality: the two markers become quoted tagged
                                        // tokens. Anything else is compared as quoted text, so
                                        // "42" gives " = '42'".
                                        if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                        {
                                            sSqlScript = "= " + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                                        }
                                        else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                        {
                                            sSqlScript = "= " + "'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                                        }
                                        else
                                        {
                                            sSqlScript = " = " + "'" + sPropertyValue + "'";
                                        }
                                    }
                                    break;
                                // Builds the same three-way date handling and the same marker
                                // handling as eIsEqualTo, with <> in place of =. The offset form
                                // is "<<Current Date>>-3" giving DATEADD(DAY,-3, ...).
                                case CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " <> " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " <>  " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else
                                        {
                                            sSqlScript = " <> " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                        {
                                            sSqlScript = " <> " + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'";
                                        }
                                        else if (sPropertyValue.Equals("<<CurrentLoginName>>"))
                                        {
                                            sSqlScript = "<> " + "'_#WRENCH_TAG_START#_CurrentLoginName_#WRENCH_TAG_END#_'";
                                        }
                                        else
                                        {
                                            sSqlScript = " <> " + "'" + sPropertyValue + "'";
                                        }
                                    }
                                    break;
                                // When iDataType is 1 and a field name is given, empty text counts
                                // as null too. With sFieldName "NAME" the fragment is " IS NULL OR
                                // NAME = ''", and the caller's column in front completes the first
                                // test. No parentheses are added here, so grouping is left to the
                                // surrounding text.
                                case CEnumerator.PersonalFolder.Operator.eIsNull:
                                    if (iDataType == 1 && !string.IsNullOrEmpty(sFieldName))
                                    {
                                        sSqlScript = " IS NULL OR " + sFieldName + " = ''";
                                    }
                                    else
                                    {
                                        sSqlScript = " IS NULL ";
                                    }
                                    break;
                                // This is the counterpart of eIsNull: with iDataType 1 and field
                                // "NAME" it gives " IS NOT NULL AND NAME <> ''". Otherwise it
                                // gives just " IS NOT NULL ".
                                case CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                    if (iDataType == 1 && !string.IsNullOrEmpty(sFieldName))
                                    {
                                        sSqlScript = " IS NOT NULL AND " + sFieldName + " <> ''";
                                    }
                                    else
                                    {
                                        sSqlScript = " IS NOT NULL ";
                                    }
                                    break;
                                // The date path matches eIsEqualTo with ">". Outside dates the
                                // value is compared as quoted text, and the user markers get no
                                // special handling here, so "10" gives " > '10'".
                                case CEnumerator.PersonalFolder.Operator.eIsGreaterThan:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " > " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " >  " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else
                                        {
                                            sSqlScript = " > " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        sSqlScript = " > " + "'" + sPropertyValue + "'";
                                    }
                                    break;
                                // Has the same structure as eIsGreaterThan with ">=". A "<<Current
                                // Date>> + 2" value yields DATEADD(DAY,2, ...) because DayOffset
                                // strips the spaces.
                                case CEnumerator.PersonalFolder.Operator.eIsGreaterThanOrEqualTo:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " >= " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " >=  " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else
                                        {
                                            sSqlScript = " >= " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        sSqlScript = " >= " + "'" + sPropertyValue + "'";
                                    }
                                    break;
                                // Has the same structure as eIsGreaterThan with "<". Non-date
                                // values are quoted, so the comparison follows the column's own
                                // type rules once the literal is converted.
                                case CEnumerator.PersonalFolder.Operator.eIsLessThan:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " < " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " <  " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";

                                        }
                                        else
                                        {
                                            sSqlScript = " < " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        sSqlScript = " < " + "'" + sPropertyValue + "'";
                                    }
                                    break;
                                // Has the same structure as eIsGreaterThan with "<=". A bad offset
                                // such as "<<Current Date>>abc" falls back to 0 days.
                                case CEnumerator.PersonalFolder.Operator.eIsLessThanOrEqualTo:
                                    if (iDataType != -1 && iDataType == 3)
                                    {
                                        if (sPropertyValue.Equals("<<Current Date>>"))
                                        {
                                            sSqlScript = " <= " + "DATEADD(DAY," + 0 + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else if (sPropertyValue.Contains("<<Current Date>>"))
                                        {
                                            string[] arrDate = sPropertyValue.Split(new string[] { ">>" }, StringSplitOptions.None);
                                            sSqlScript = " <=  " + "DATEADD(DAY," + DayOffset(arrDate[1]) + ",CONVERT(char(10),'_#WRENCH_TAG_START#_CurrentDate_#WRENCH_TAG_END#_', 126))";
                                        }
                                        else
                                        {
                                            sSqlScript = " <= " + FieldFormatter(CEnumerator.DBManager.DataTypes.DateTime, "'" + sPropertyValue + "'");
                                        }
                                    }
                                    else
                                    {
                                        sSqlScript = " <= " + "'" + sPropertyValue + "'";
                                    }
                                    break;
                                // Treats the value as a comma-separated list. Every "<<LOGGED IN
                                // USER>>" is replaced by the tagged token, then each item is
                                // quoted. Example: "a,b,<<LOGGED IN USER>>" gives " NOT IN
                                // ('a','b','<token>')". Items are not trimmed, so "a, b" keeps '
                                // b' with its space, and an empty value gives " NOT IN ('')". Only
                                // this one marker is substituted in lists.
                                case CEnumerator.PersonalFolder.Operator.eNotIn:
                                    sSqlScript = " NOT IN (" + string.Join(",", sPropertyValue.Replace("<<LOGGED IN USER>>", "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_").Split(',').Select(c => "'" + c + "'")) + ")";
                                    break;
                                // Builds the same list as eNotIn with IN, so "x,y" gives " IN
                                // ('x','y')".
                                case CEnumerator.PersonalFolder.Operator.eIn:
                                    sSqlScript = " IN (" + string.Join(",", sPropertyValue.Replace("<<LOGGED IN USER>>", "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_").Split(',').Select(c => "'" + c + "'")) + ")";
                                    break;

                            }
                            break;
                        // Condition values supply the joiners between comparisons: AND, OR, and
                        // the opening and closing brackets, each bracket padded with a space on
                        // its inner side.
                        case "Condition":
                            switch ((CEnumerator.PersonalFolder.Condition)iEnumValue)
                            {
                                case CEnumerator.PersonalFolder.Condition.AND:
                                    sSqlScript = "AND";
                                    break;
                                case CEnumerator.PersonalFolder.Condition.OR:
                                    sSqlScript = "OR";
                                    break;
                                case CEnumerator.PersonalFolder.Condition.eOpenBracet:
                                    sSqlScript = "( ";
                                    break;
                                case CEnumerator.PersonalFolder.Condition.eCloseBracet:
                                    sSqlScript = " )";
                                    break;

                            }
                            break;
                    }
                    break;
            }

            // Returns either the chosen fragment or the initial empty string.
            return sSqlScript;
        }

        /// <summary>
        /// Removes every space, parses the rest as an invariant-culture integer, and returns it as
        /// invariant text. Examples: " + 7" becomes "+7" and then "7"; "-3" stays "-3"; "abc", an
        /// empty string or a number beyond int range gives "0". Because the result is always a
        /// formatted int, only digits and an optional minus sign reach the DATEADD text.
        /// </summary>
        private static string DayOffset(string sOffset)
        {
            int iOffset;
            // NumberStyles.Integer accepts a leading sign. The Replace still matters because a
            // space between the sign and the digits, as in "+ 7", would otherwise fail the parse.
            if (!int.TryParse(sOffset.Replace(" ", ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out iOffset))
            {
                iOffset = 0;
            }
            return iOffset.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only DateTime changes its input. Every other listed type, and any unlisted one through
        /// the default case, returns sFieldName as given. The same method serves column names and
        /// quoted literal values, since EnumConverter passes it a quoted value.
        /// </summary>
        public string FieldFormatter(CEnumerator.DBManager.DataTypes oDataType, string sFieldName, int iDateStyle = -1)
        {
            string sSqlScript = string.Empty;

            switch (oDataType)
            {
                case CEnumerator.DBManager.DataTypes.BigInt:
                    sSqlScript = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.DateTime:
                    // CONVERT style 126 is the ISO 8601 form and 111 is yyyy/mm/dd. Casting to
                    // NVARCHAR(10) keeps only the date part, so both sides compare as date text.
                    // The trailing space is part of the returned text.
                    if (iDateStyle == 126)
                    {
                        sSqlScript = "CONVERT(NVARCHAR(10)," + sFieldName + ",126) ";
                    }
                    else
                    {
                        sSqlScript = "CONVERT(NVARCHAR(10)," + sFieldName + ",111) ";
                    }
                    break;
                case CEnumerator.DBManager.DataTypes.Decimal:
                    sSqlScript = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.Float:
                    sSqlScript = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.Int:
                    sSqlScript = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.TinyInt:
                    sSqlScript = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.VarChar:
                    sSqlScript = sFieldName;
                    break;
                default:
                    sSqlScript = sFieldName;
                    break;

            }


            return sSqlScript;
        }

        /// <summary>
        /// Reports through two ref flags whose values on entry are kept unless a check fails. Each
        /// check only ever sets a flag to false, so starting both at true and reading them
        /// afterwards gives the outcome. The first flag says the value does not fit, the second
        /// that the operator does not fit the data type. None of the parse calls throw on null or
        /// bad text; they just return false.
        /// </summary>
        public void IsValidPropertyValue(string sPropertyValue, int iDataType, int iOperator, ref bool bPropertyValueResult, ref bool bOperatorResult)
        {
            int iPropertyValue = -1;
            DateTime dtPropertyValue = new DateTime();
            decimal dcPropertyValue = new decimal();

            // First check for every data type: all operators except eIsNull and eIsNotNull need a
            // non-empty value. An empty value with eIsEqualTo clears bPropertyValueResult before
            // the type checks run.
            switch (iOperator)
            {
                case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                    break;
                default:
                    if (string.IsNullOrEmpty(sPropertyValue))
                        bPropertyValueResult = false;
                    break;


            }

            // Int branch. eIsNull, eIsNotNull, eIn and eNotIn skip the parse: the null tests need
            // no value, and list values such as "1,2" would not parse as one integer.
            if (iDataType == (int)CEnumerator.DBManager.DataTypes.Int) // int
            {

                switch (iOperator)
                {
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                    case (int)CEnumerator.PersonalFolder.Operator.eIn:
                    case (int)CEnumerator.PersonalFolder.Operator.eNotIn:
                        break;
                    default:

                        // Uses the current culture's integer rules: "12" passes, while "1.5" or
                        // "abc" clears bPropertyValueResult. After a good parse, the chain of
                        // switches accepts every operator named in any of its cases. Only an
                        // operator value outside those names reaches the innermost default and
                        // clears bOperatorResult.
                        if (int.TryParse(sPropertyValue, out iPropertyValue))
                        {

                            switch (iOperator)
                            {
                                case (int)CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                case (int)CEnumerator.PersonalFolder.Operator.eContains:
                                case (int)CEnumerator.PersonalFolder.Operator.eDoesNotContain:
                                    break;
                                default:
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.PersonalFolder.Operator.eEndsWith:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThan:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThanOrEqualTo:
                                            break;
                                        default:
                                            switch (iOperator)
                                            {
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                                                    break;
                                                default:
                                                    switch (iOperator)
                                                    {
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThan:
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThanOrEqualTo:
                                                            break;
                                                        default:
                                                            switch (iOperator)
                                                            {
                                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                                                case (int)CEnumerator.PersonalFolder.Operator.eNotIn:
                                                                    break;
                                                                default:
                                                                    switch (iOperator)
                                                                    {
                                                                        case (int)CEnumerator.PersonalFolder.Operator.eIn:
                                                                        case (int)CEnumerator.PersonalFolder.Operator.eStartsWith:
                                                                            break;
                                                                        default:
                                                                            {
                                                                                bOperatorResult = false;
                                                                            }
                                                                            break;
                                                                    }
                                                                    break;
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }


                        }
                        else
                        {
                            // Reached for a value that is not an integer, including a null one.
                            bPropertyValueResult = false;
                        }
                        break;
                }
            }
            else if (iDataType == (int)CEnumerator.DBManager.DataTypes.DateTime) // datetime
            {

                // DateTime branch. Null tests need no value. A value containing the "<<Current
                // Date>>" marker skips parsing, and other values must parse as a date under the
                // current culture.
                switch (iOperator)
                {
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                        break;
                    default:

                        // A null value goes to the parse, which fails, so the check needs no null
                        // guard of its own.
                        if (sPropertyValue == null || !sPropertyValue.Contains("<<Current Date>>"))
                        {
                            if (DateTime.TryParse(sPropertyValue, out dtPropertyValue))
                            {
                                // Once the date parses, only the equality, inequality, ordering
                                // and null operators are kept. eContains, eStartsWith, eIn and the
                                // others clear bOperatorResult.
                                switch (iOperator)
                                {
                                    case (int)CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                    case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThan:
                                    case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThanOrEqualTo:
                                        break;
                                    default:
                                        switch (iOperator)
                                        {
                                            case (int)CEnumerator.PersonalFolder.Operator.eIsLessThan:
                                            case (int)CEnumerator.PersonalFolder.Operator.eIsLessThanOrEqualTo:
                                                break;
                                            default:
                                                switch (iOperator)
                                                {
                                                    case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                                    case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                                                        break;
                                                    default:
                                                        switch (iOperator)
                                                        {
                                                            case (int)CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                                                break;
                                                            default:
                                                                {
                                                                    bOperatorResult = false;
                                                                }
                                                                break;
                                                        }
                                                        break;
                                                }
                                                break;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Reached when the text is neither a date nor a marker value, such
                                // as "tomorrow" or "abc".
                                bPropertyValueResult = false;
                            }
                        }
                        else
                        {
                            // Marker values are not parsed, so "<<Current Date>>abc" leaves
                            // bPropertyValueResult alone. EnumConverter's DayOffset then turns
                            // "abc" into 0 days. The operator rules are the same as for a parsed
                            // date.
                            switch (iOperator)
                            {
                                case (int)CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThan:
                                case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThanOrEqualTo:
                                    break;
                                default:
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThan:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThanOrEqualTo:
                                            break;
                                        default:
                                            switch (iOperator)
                                            {
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                                                    break;
                                                default:
                                                    switch (iOperator)
                                                    {
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                                            break;
                                                        default:
                                                            {
                                                                bOperatorResult = false;
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }
                        }

                        break;
                }
            }
            else if (iDataType == (int)CEnumerator.DBManager.DataTypes.Decimal) // decimal
            {

                // Decimal branch. Unlike the int branch, eIn and eNotIn are parsed too, so their
                // value must read as a single decimal under the current culture's number rules.
                switch (iOperator)
                {
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                        break;
                    default:

                        if (decimal.TryParse(sPropertyValue, out dcPropertyValue))
                        {

                            // Accepts the same operator set as the int branch, so a good decimal
                            // clears bOperatorResult only for an operator value outside the named
                            // cases.
                            switch (iOperator)
                            {
                                case (int)CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                case (int)CEnumerator.PersonalFolder.Operator.eContains:
                                case (int)CEnumerator.PersonalFolder.Operator.eDoesNotContain:
                                    break;
                                default:
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.PersonalFolder.Operator.eEndsWith:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThan:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsGreaterThanOrEqualTo:
                                            break;
                                        default:
                                            switch (iOperator)
                                            {
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                                                    break;
                                                default:
                                                    switch (iOperator)
                                                    {
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThan:
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIsLessThanOrEqualTo:
                                                            break;
                                                        default:
                                                            switch (iOperator)
                                                            {
                                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                                                case (int)CEnumerator.PersonalFolder.Operator.eNotIn:
                                                                    break;
                                                                default:
                                                                    switch (iOperator)
                                                                    {
                                                                        case (int)CEnumerator.PersonalFolder.Operator.eIn:
                                                                        case (int)CEnumerator.PersonalFolder.Operator.eStartsWith:
                                                                            break;
                                                                        default:
                                                                            {
                                                                                bOperatorResult = false;
                                                                            }
                                                                            break;
                                                                    }
                                                                    break;
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }

                        }
                        else
                        {
                            // Reached when the decimal parse fails, for example on "abc" or a null
                            // value.
                            bPropertyValueResult = false;
                        }


                        break;
                }



            }
            else if (iDataType == (int)CEnumerator.DBManager.DataTypes.VarChar) // string
            {

                // VarChar branch. Empty text was already rejected by the first check, so the only
                // further value failure here is null.
                switch (iOperator)
                {
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                    case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                        break;
                    default:
                        if (sPropertyValue != null)
                        {
                            // The ordering operators eIsGreaterThan, eIsGreaterThanOrEqualTo,
                            // eIsLessThan and eIsLessThanOrEqualTo are missing from every case
                            // list here, so with text they clear bOperatorResult. For example,
                            // eIsGreaterThan with "abc" keeps the value flag true and sets the
                            // operator flag false.
                            switch (iOperator)
                            {
                                case (int)CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                                case (int)CEnumerator.PersonalFolder.Operator.eContains:
                                case (int)CEnumerator.PersonalFolder.Operator.eDoesNotContain:
                                    break;
                                default:
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.PersonalFolder.Operator.eEndsWith:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsNull:
                                        case (int)CEnumerator.PersonalFolder.Operator.eIsNotNull:
                                            break;
                                        default:
                                            switch (iOperator)
                                            {
                                                case (int)CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                                                case (int)CEnumerator.PersonalFolder.Operator.eNotIn:
                                                    break;
                                                default:
                                                    switch (iOperator)
                                                    {
                                                        case (int)CEnumerator.PersonalFolder.Operator.eIn:
                                                        case (int)CEnumerator.PersonalFolder.Operator.eStartsWith:
                                                            break;
                                                        default:
                                                            {
                                                                bOperatorResult = false;
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }


                        }

                        else
                        {
                            // Flags only a null value; any non-null, non-empty string passes the
                            // value check.
                            bPropertyValueResult = false;
                        }
                        break;
                }



            }

        }

        /// <summary>
        /// Writes complete conditions, column included, for a few document fields where a single
        /// column comparison does not express the rule. Only DocumentPersonalFolder with
        /// eIsEqualTo, eIsNotEqualTo, eContains or eDoesNotContain, combined with one of the named
        /// field strings, yields text. Everything else returns an empty string. The value is
        /// quote-doubled first, as in EnumConverter.
        /// </summary>
        public string CustomRuleMaking(CEnumerator.Objects eObjects, string sFieldName, string sPropertyValue, CEnumerator.PersonalFolder.Operator eOperator, CEnumerator.PersonalFolder.PropertyType ePropertyType)
        {

            string sRule = "";
            // The value is used inside quoted literals below, so the doubled quotes keep each
            // literal closed where intended.
            if (sPropertyValue != null)
            {
                sPropertyValue = sPropertyValue.Replace("'", "''");
            }
            switch (eObjects)
            {
                case CEnumerator.Objects.DocumentPersonalFolder:
                    #region Document


                    switch (eOperator)
                    {
                        case CEnumerator.PersonalFolder.Operator.eIsEqualTo:
                            #region Document
                            // Check-out status is read from whether FILE_INDEX.COUT_BY holds a
                            // value, not from a status column. The field name only selects this
                            // rule and does not appear in the output.
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                // "1" asks for checked-out rows: COUT_BY is non-null and
                                // non-empty. Any other value, including "0" or "2", asks for rows
                                // where COUT_BY is null or empty.
                                if (sPropertyValue.Equals("1"))
                                {
                                    sRule = "(FILE_INDEX.COUT_BY  is not null AND FILE_INDEX.COUT_BY<>'')";
                                }

                                else
                                {
                                    sRule = "(FILE_INDEX.COUT_BY  is null OR FILE_INDEX.COUT_BY='')";
                                }

                            }



                            #endregion
                            break;
                        case CEnumerator.PersonalFolder.Operator.eIsNotEqualTo:
                            #region Document
                            // This is the inverse mapping: not-equal to "0" matches a filled
                            // COUT_BY, and any other value matches an empty one. So "not equal 1"
                            // and "equal 0" produce the same test.
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                if (sPropertyValue.Equals("0"))
                                {
                                    sRule = "(FILE_INDEX.COUT_BY  IS NOT NULL AND FILE_INDEX.COUT_BY <> '')";
                                }

                                else
                                {
                                    sRule = "(FILE_INDEX.COUT_BY  IS NULL OR FILE_INDEX.COUT_BY = '')";
                                }

                            }
                            #endregion
                            break;

                        // Recipient lists separated by ';' are rewritten with commas and wrapped
                        // in leading and trailing commas, so a '%,name,%' pattern matches whole
                        // entries only. For example 'a;bc' becomes ',a,bc,', which matches ',bc,'
                        // but not ',b,'.
                        case CEnumerator.PersonalFolder.Operator.eContains:
                            #region Document
                            if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC"))
                            {
                                // For the marker, the rule ORs two tests. The MAIL_CC column is
                                // matched against the tagged token followed directly by
                                // DBO.FNGETUSERNAME of that token. The RECIPIENTS_CC column is
                                // matched against the function result alone. The embedded line
                                // break and spaces are only layout inside the SQL text.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_CC" + ",';',',') + ',' Like  '%,'+'" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'+" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_CC" + ",';',',') + ',' Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";
                                }
                                else
                                {
                                    // Has the same two tests with the literal value. The mail
                                    // pattern is ',%,' + value + FNGETUSERNAME(value) + ',%', with
                                    // nothing between the value and the function's output.
                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_CC" + ",';',',') + ',' Like  '%," + sPropertyValue + "'" + "+" + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_CC" + ",';',',') + ',' Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";
                                }


                            }
                            else if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO"))
                            {
                                // Builds the same pair of tests for the TO side, using
                                // DOC_CORRESPONDENCE.MAIL_TO and RECIPIENTS_TO in place of the CC
                                // columns.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRule = "  ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_TO" + ",';',',') + ',' Like  '%,'+'" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'+" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_TO" + ",';',',') + ',' Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";


                                }
                                else
                                {
                                    sRule = " (  ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_TO" + ",';',',') + ',' Like  '%," + sPropertyValue + "'" + "+" + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_TO" + ",';',',') + ',' Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";
                                }

                            }
                            else if (sFieldName.Equals("WFRSS.USERS_TO"))
                            {
                                // WFRSS.USERS_TO gets a single test: its comma-wrapped list is
                                // matched against DBO.FNGETUSERNAME of the tagged token or the
                                // given value.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRule = "  (  ',' + REPLACE(" + "WFRSS.USERS_TO" + ",';',',') + ',' Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";
                                }
                                else
                                {
                                    sRule = " (  ',' + REPLACE(" + "WFRSS.USERS_TO" + ",';',',') + ',' Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";

                                }
                            }

                            #endregion
                            break;

                        // Mirrors eContains with not Like on each column. The two tests stay
                        // joined by Or, so the rule holds when either column lacks the entry.
                        case CEnumerator.PersonalFolder.Operator.eDoesNotContain:
                            #region Document
                            if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {

                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_CC" + ",';',',') + ',' not Like  '%,'+'" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'+" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%'\r\n"
                                   + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_CC" + ",';',',') + ',' not Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";
                                }
                                else
                                {
                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_CC" + ",';',',') + ',' not Like  '%," + sPropertyValue + "'" + "+" + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_CC" + ",';',',') + ',' not Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";
                                }


                            }
                            else if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_TO" + ",';',',') + ',' not Like  '%,'+'" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'+" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_TO" + ",';',',') + ',' not Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";
                                }
                                else
                                {
                                    sRule = " ( ',' +REPLACE(" + "DOC_CORRESPONDENCE.MAIL_TO" + ",';',',') + ',' not Like  '%," + sPropertyValue + "'" + "+" + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%'\r\n"
                                    + "                                             Or ',' + REPLACE(" + "DOC_CORRESPONDENCE.RECIPIENTS_TO" + ",';',',') + ',' not Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";
                                }

                            }
                            else if (sFieldName.Equals("WFRSS.USERS_TO"))
                            {
                                // The workflow recipient field again has a single test, using not
                                // Like against the function result.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRule = " (  ',' + REPLACE(" + "WFRSS.USERS_TO" + ",';',',') + ',' not Like  '%,' +" + "(DBO.FNGETUSERNAME('" + "_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_" + "'))" + "+',%' )";
                                }
                                else
                                {
                                    sRule = " ( ',' + REPLACE(" + "WFRSS.USERS_TO" + ",';',',') + ',' not Like  '%,'+ " + "(DBO.FNGETUSERNAME('" + sPropertyValue + "'))" + "+',%' )";
                                }
                            }
                            #endregion
                            break;


                    }
                    break;
                    #endregion
            }

            // Empty unless one of the field and operator pairs above matched.
            return sRule;
        }

    }


}
