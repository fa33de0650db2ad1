using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Wrench_Shared;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using DBManager = Wrench_Shared.CEnumerator.DBManager;

namespace Wrench_SQLBank
{
    /// <summary>
    /// The SQL bank (queries shipped with the code, one file per module under Wrench_SQLBank/Bank,
    /// embedded, each query under a "--#number" line) and the generic SQL builders.
    /// </summary>
    public partial class CSQLManager : CSQLManagerCodes
    {
        #region Constants

        /// <summary>Name of the table MakeParm fills.</summary>
        public const string PARM_TABLE = "PARMS";
        /// <summary>Marks a single quote inside a value given to GetSQL.</summary>
        public const string SINGLE_QUOTES = "*_NCS_SINGLE_QUOTES_*";

        #endregion

        #region Private Members

        private const string RESOURCE_FOLDER = ".Wrench_SQLBank.Bank.";
        private static readonly string[] masQuoteMarks = { SINGLE_QUOTES, "*_ZENDAVO_SINGLE_QUOTES_*" };
        /// <summary>The compact forms CTools.GetDate gives (CustomDateFormat.YYYYmmDDhhMMss and the like).</summary>
        private static readonly string[] masCompactDates = { "yyyyMMddHHmmss", "yyyyMMddHHmmssfff", "yyyyMMdd", "MMddyyyy", "MMddyyyyHHmmss" };
        /// <summary>The day-first form CTools.GetDate gives (CustomDateFormat.dd_slash_mm_slash_yyyy), read before the invariant month-first one.</summary>
        private static readonly string[] masDayFirstDates = { "dd/MM/yyyy" };
        private static readonly Regex moPlaceHolder = new Regex(@"\{(\d+)\}");
        private static readonly Regex moNumberExpression = new Regex(@"^\s*(?:[A-Za-z_][\w.]*(?:\(\s*[A-Za-z_][\w.]*\s*,\s*\d+\s*\))?\s*[+-]\s*\d+|[A-Za-z_][\w.]*\('(?:[^']|'')*'\)|[A-Za-z_]\w*\.[A-Za-z_]\w*|[A-Za-z_]\w*\(.*\*_NCS_SINGLE_QUOTES_\*.*\))\s*$");
        private static readonly Regex moEntry = new Regex(@"^--#(\d+)(@[\w.]+)?(?=\s|$)");
        private static readonly Lazy<Dictionary<int, Dictionary<string, string>>> moBank =
            new Lazy<Dictionary<int, Dictionary<string, string>>>(LoadBank);

        #endregion

        #region Bank

        /// <summary>
        /// The query of a module and number. With values, {0}, {1}... are replaced by them as given
        /// (the callers quote and escape their values; a quote marker becomes a quote); without,
        /// the placeholders stay for CDBManager to bind as parameters.
        /// </summary>
        /// <param name="enModule">Module of the query.</param>
        /// <param name="i">Number of the query.</param>
        /// <param name="forParams">Values for {0}, {1}...</param>
        /// <param name="sCaller">The caller's file: a number that callers read as different queries has a text
        /// per calling file ("--#1@CDocument.Revise") or class ("--#1@CDocument") beside the module's own.</param>
        public static string GetSQL(Modules enModule, int i, List<string> forParams = null, [CallerFilePath] string sCaller = "")
        {
            return GetSQL((int)enModule, ModuleName((int)enModule), i, forParams, sCaller);
        }

        /// <summary>The query whose number is given as a long.</summary>
        public static string GetSQL(Modules enModule, long i, List<string> forParams = null, [CallerFilePath] string sCaller = "")
        {
            return GetSQL(enModule, (int)i, forParams, sCaller);
        }

        /// <summary>The query whose number is an enum member.</summary>
        public static string GetSQL<TNumber>(Modules enModule, TNumber i, List<string> forParams = null, [CallerFilePath] string sCaller = "") where TNumber : struct, Enum
        {
            return GetSQL(enModule, Convert.ToInt32(i), forParams, sCaller);
        }

        /// <summary>The query of a module given by its number.</summary>
        public static string GetSQL(int enModule, int i, List<string> forParams = null, [CallerFilePath] string sCaller = "")
        {
            return GetSQL(enModule, ModuleName(enModule), i, forParams, sCaller);
        }

        /// <summary>The query of a module given by its name.</summary>
        public static string GetSQL(string enModule, int i, List<string> forParams = null, [CallerFilePath] string sCaller = "")
        {
            return GetSQL(ModuleKey(enModule), enModule, i, forParams, sCaller);
        }

        #endregion

        #region Parameter sets

        /// <summary>
        /// Appends one column/type/value/operator row to a parameter set (made when null). The set
        /// feeds GetSQL(table, set), GetSetStatement and the WHERE of CDBManager's field reads.
        /// </summary>
        public static ReturnCode MakeParm(ref DataSet oDataSet, string strParameter, DBManager.DataTypes oDataType, string strValue = null,
                                          DBManager.DBOperators oDBOperator = DBManager.DBOperators.Equal)
        {
            if (oDataSet == null)
            {
                oDataSet = new DataSet();
            }
            if (!oDataSet.Tables.Contains(PARM_TABLE))
            {
                DataTable oTable = oDataSet.Tables.Add(PARM_TABLE);
                oTable.Columns.Add("FIELD_NAME", typeof(string));
                oTable.Columns.Add("DATA_TYPE", typeof(int));
                oTable.Columns.Add("VALUE", typeof(string));
                oTable.Columns.Add("OPERATOR", typeof(int));
                // Callers (CGenealogy.InheritOrExtendGenealogySettings, CTimeSheet.UpdateTimesheet) read the field name of a parameter row as FieldName.
                oTable.Columns.Add("FieldName", typeof(string), "FIELD_NAME");
            }
            oDataSet.Tables[PARM_TABLE].Rows.Add(strParameter, (int)oDataType, strValue, (int)oDBOperator);
            return ReturnCode.Success;
        }

        /// <summary>The same row with the kind given by its number.</summary>
        public static ReturnCode MakeParm(ref DataSet oDataSet, string strParameter, int oDataType, string strValue = null,
                                          DBManager.DBOperators oDBOperator = DBManager.DBOperators.Equal)
        {
            return MakeParm(ref oDataSet, strParameter, (DBManager.DataTypes)oDataType, strValue, oDBOperator);
        }

        /// <summary>The same row with the kind and the operator given by their numbers.</summary>
        public static ReturnCode MakeParm(ref DataSet oDataSet, string strParameter, int oDataType, string strValue, int oDBOperator)
        {
            return MakeParm(ref oDataSet, strParameter, (DBManager.DataTypes)oDataType, strValue, (DBManager.DBOperators)oDBOperator);
        }

        /// <summary>Appends every column of a row to a parameter set, each equal to its value.</summary>
        public static ReturnCode MakeParm(ref DataSet oParmSet, DataRow oRow)
        {
            foreach (DataColumn oColumn in oRow.Table.Columns)
            {
                object oValue = oRow[oColumn];
                string sValue = oValue == DBNull.Value ? null
                              : oValue is DateTime ? ((DateTime)oValue).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                              : Convert.ToString(oValue, CultureInfo.InvariantCulture);
                MakeParm(ref oParmSet, oColumn.ColumnName, Wrench_Utilities.CDBManager.KindOf(oColumn.DataType), sValue);
            }
            return ReturnCode.Success;
        }

        /// <summary>An INSERT of the parameter set's columns and values into a table; a column given twice is written once, with the value given last.</summary>
        public static string GetSQL(string strPXName, DataSet oDataSet)
        {
            List<DataRow> oRows = LastOfEachField(oDataSet);
            return "INSERT INTO " + strPXName + " (" + string.Join(", ", oRows.Select(r => r["FIELD_NAME"].ToString())) + ") VALUES (" +
                   string.Join(", ", oRows.Select(r => Literal(r, null))) + ")";
        }

        /// <summary>The same INSERT into the table an enum member names (or its Description names, where the member names the insert).</summary>
        public static string GetSQL<TTable>(TTable strPXName, DataSet oDataSet) where TTable : struct, Enum
        {
            System.ComponentModel.DescriptionAttribute oTable = (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(typeof(TTable).GetField(strPXName.ToString()), typeof(System.ComponentModel.DescriptionAttribute));
            return GetSQL(oTable == null ? strPXName.ToString() : oTable.Description, oDataSet);
        }

        /// <summary>The same INSERT into the table Wrench_Shared.CEnumerator.Tables numbers (callers pass the number of its name).</summary>
        public static string GetSQL(int iTable, DataSet oDataSet)
        {
            return GetSQL(Wrench_Shared.CEnumerator.Tables.Name(iTable), oDataSet);
        }

        /// <summary>The same INSERT as GetSQL(table, set).</summary>
        public static string MakeSQL(string strPXName, DataSet oDataSet)
        {
            return GetSQL(strPXName, oDataSet);
        }

        /// <summary>
        /// The "COLUMN = value, ..." list of an UPDATE from a parameter set; date-times given in the
        /// client's time zone are stored in the server's. A column given twice (two rights that map to one
        /// field) is set once, to the value given last.
        /// </summary>
        public static string GetSetStatement(TimeZoneInfo oClientTimeZone, DataSet oDataSet)
        {
            return string.Join(", ", LastOfEachField(oDataSet).Select(r => r["FIELD_NAME"] + " = " + Literal(r, oClientTimeZone)));
        }

        /// <summary>
        /// The WHERE of a parameter set with its values as {n} placeholders, the values appended to
        /// oValues (for CDBManager to bind). Empty when the set has no rows.
        /// </summary>
        public static string MakeWhere(DataSet oDataSet, List<string> oValues)
        {
            List<string> oConditions = new List<string>();
            foreach (DataRow oRow in ParmRows(oDataSet))
            {
                string sField = oRow["FIELD_NAME"].ToString();
                // The callers give "NULL" for a field that has no value (a root's parent id).
                string sValue = oRow["VALUE"] == DBNull.Value || oRow["VALUE"].ToString() == "NULL" ? null : oRow["VALUE"].ToString();
                // A number given empty (a nullable id's ToString()) has no value, as Literal reads it.
                if (sValue != null && sValue.Trim().Length == 0 && Literal(oRow, null) == "NULL")
                {
                    sValue = null;
                }
                DBManager.DBOperators eOperator = (DBManager.DBOperators)Convert.ToInt32(oRow["OPERATOR"]);
                Func<string, string> fnBind = v => { oValues.Add(v); return "{" + (oValues.Count - 1) + "}"; };
                switch (eOperator)
                {
                    case DBManager.DBOperators.IsNull:
                        oConditions.Add(sField + " IS NULL");
                        break;
                    case DBManager.DBOperators.IsNotNull:
                        oConditions.Add(sField + " IS NOT NULL");
                        break;
                    case DBManager.DBOperators.In:
                    case DBManager.DBOperators.NotIn:
                        oConditions.Add(sField + (eOperator == DBManager.DBOperators.In ? " IN (" : " NOT IN (") +
                                        string.Join(", ", (sValue ?? string.Empty).Split(',').Select(v => fnBind(v.Trim()))) + ")");
                        break;
                    case DBManager.DBOperators.Between:
                        string[] asRange = (sValue ?? string.Empty).Split(',');
                        oConditions.Add(sField + " BETWEEN " + fnBind(asRange[0].Trim()) + " AND " + fnBind(asRange.Length > 1 ? asRange[1].Trim() : null));
                        break;
                    default:
                        oConditions.Add(sValue == null && eOperator == DBManager.DBOperators.Equal ? sField + " IS NULL"
                                        : sValue == null && eOperator == DBManager.DBOperators.NotEqual ? sField + " IS NOT NULL"
                                        : sField + " " + OperatorText(eOperator) + " " + fnBind(sValue));
                        break;
                }
            }
            return oConditions.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", oConditions);
        }

        #endregion

        #region Query builders

        /// <summary>Replaces the select list of a query by the given fields (none given: the query's own).</summary>
        public static string FilterFields(string responseString, string headerFields)
        {
            int iSelect, iFrom;
            // A field list led by T-SQL's "TOP n" (GetSentItems builds one) keeps the first n rows: PostgreSQL's LIMIT.
            Match oTop = Regex.Match(headerFields ?? string.Empty, @"^\s*TOP\s*\(?(\d+)\)?\s*", RegexOptions.IgnoreCase);
            if (oTop.Success)
            {
                return FilterFields(responseString, headerFields.Substring(oTop.Length)) + " LIMIT " + oTop.Groups[1].Value;
            }
            // T-SQL's bracketed names ([Sl.No], SendPackageMail's list) are PostgreSQL's quoted identifiers: "Sl.No".
            headerFields = Regex.Replace(headerFields ?? string.Empty, @"\[([^\]]+)\]", "\"$1\"");
            if (string.IsNullOrEmpty(headerFields) || !FindSelectList(responseString, out iSelect, out iFrom))
            {
                return responseString;
            }
            return responseString.Substring(0, iSelect) + " " + headerFields + " " + responseString.Substring(iFrom);
        }

        /// <summary>Makes a query DISTINCT, keeping only the first iRowCount rows when it is above 0.</summary>
        public static string MakeDistinct(string sSQL, int iRowCount = -1, string sAlias = "")
        {
            int iSelect, iFrom;
            if (FindSelectList(sSQL, out iSelect, out iFrom) && !Regex.IsMatch(sSQL.Substring(iSelect), @"^\s*DISTINCT\b", RegexOptions.IgnoreCase))
            {
                sSQL = sSQL.Substring(0, iSelect) + " DISTINCT" + sSQL.Substring(iSelect);
            }
            return iRowCount > 0 ? "SELECT * FROM (" + sSQL + ") DISTINCT_ROWS" + sAlias + " LIMIT " + iRowCount : sSQL;
        }

        /// <summary>Orders a query by the given fields.</summary>
        public static string MakeOrder(string sSQL, string sFields, DBManager.OrderBy eOrder = DBManager.OrderBy.Ascending)
        {
            if (string.IsNullOrWhiteSpace(sFields))
            {
                return sSQL;
            }
            string sDirection = eOrder == DBManager.OrderBy.Descending ? " DESC" : " ASC";
            // A page from MakePageWise ends in LIMIT/OFFSET, which must follow the ORDER BY.
            Match oPage = Regex.Match(sSQL, @"\sLIMIT\s+\d+\s+OFFSET\s+\d+\s*$", RegexOptions.IgnoreCase);
            return sSQL.Substring(0, oPage.Success ? oPage.Index : sSQL.Length) + " ORDER BY " + string.Join(", ", sFields.Split(',').Select(f => f.Trim())
                       .Select(f => Regex.IsMatch(f, @"\s(ASC|DESC)$", RegexOptions.IgnoreCase) ? f : f + sDirection)) + (oPage.Success ? oPage.Value : "");
        }

        /// <summary>Page iPageNo (from 1) of iPageSize rows of a query; all rows when iPageSize is not above 0.</summary>
        public static string MakePageWise(string sSQL, int iPageSize, int iPageNo)
        {
            if (iPageSize <= 0)
            {
                return sSQL;
            }
            return "SELECT * FROM (" + sSQL + ") PAGE_ROWS LIMIT " + iPageSize + " OFFSET " + (Math.Max(iPageNo, 1) - 1) * iPageSize;
        }

        #endregion

        #region Private Methods

        private static string GetSQL(int iModule, string sModuleName, int iNumber, List<string> oParams, string sCaller)
        {
            Dictionary<string, string> oQueries;
            string sSQL = null;
            if (!moBank.Value.TryGetValue(iModule, out oQueries) || (sSQL = BankEntry(oQueries, iNumber, sCaller)) == null)
            {
                throw new NucleusException("The SQL bank has no query " + iNumber + " for module " + sModuleName + ".");
            }
            if (oParams == null)
            {
                return sSQL;
            }
            sSQL = moPlaceHolder.Replace(sSQL, m =>
            {
                int iIndex = int.Parse(m.Groups[1].Value);
                return iIndex < oParams.Count ? oParams[iIndex] ?? string.Empty : m.Value;
            });
            foreach (string sMark in masQuoteMarks)
            {
                sSQL = sSQL.Replace(sMark, "'");
            }
            return sSQL;
        }

        private static List<DataRow> ParmRows(DataSet oDataSet)
        {
            if (oDataSet == null || oDataSet.Tables.Count == 0)
            {
                return new List<DataRow>();
            }
            DataTable oTable = oDataSet.Tables.Contains(PARM_TABLE) ? oDataSet.Tables[PARM_TABLE] : oDataSet.Tables[0];
            return oTable.Rows.Cast<DataRow>().ToList();
        }

        /// <summary>The parameter rows with a column named twice kept once, as the row given last.</summary>
        private static List<DataRow> LastOfEachField(DataSet oDataSet)
        {
            return ParmRows(oDataSet).GroupBy(r => r["FIELD_NAME"].ToString().ToUpperInvariant()).Select(g => g.Last()).ToList();
        }

        /// <summary>A parameter row's value as an SQL literal of its kind.</summary>
        private static string Literal(DataRow oRow, TimeZoneInfo oClientTimeZone)
        {
            if (oRow["VALUE"] == DBNull.Value)
            {
                return "NULL";
            }
            string sValue = oRow["VALUE"].ToString();
            decimal dNumber;
            DateTime dtValue;
            switch ((DBManager.DataTypes)Convert.ToInt32(oRow["DATA_TYPE"]))
            {
                case DBManager.DataTypes.Integer:
                case DBManager.DataTypes.BIGINT:
                case DBManager.DataTypes.TINYINT:
                case DBManager.DataTypes.Decimal:
                case DBManager.DataTypes.FLOAT:
                case DBManager.DataTypes.DOUBLE:
                    if (sValue.Trim().Length == 0)
                    {
                        return "NULL";
                    }
                    if (decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumber))
                    {
                        // Callers clear a column with int.MinValue (FlushCRWorkflow: "so that ... SUBMITTED_BY are cleared").
                        if (dNumber == int.MinValue)
                        {
                            return "NULL";
                        }
                        return dNumber.ToString(CultureInfo.InvariantCulture);
                    }
                    // Callers give a number as an expression the database works out: a column raised or lowered by a number
                    // ("NEXT_ID+1", "ISNULL(C, 0) + 1"), a function of a quoted text ("dbo.fnGetuserID('name')") or a column of
                    // another row of the statement ("D.COLUMN", CGenealogy.InheritOrExtendGenealogySettings), or a function of the column and a text the caller
                    // marks with SINGLE_QUOTES (ReviseTender's "RIGHT('00' + CAST((CAST(REVISION AS INT) + 1) as NVARCHAR), 2)", CTender.ReviseTender).
                    if (moNumberExpression.IsMatch(sValue))
                    {
                        return sValue;
                    }
                    break;
                case DBManager.DataTypes.Boolean:
                    bool bValue;
                    if (bool.TryParse(sValue, out bValue))
                    {
                        return bValue ? "1" : "0";
                    }
                    break;
                case DBManager.DataTypes.DateTime:
                case DBManager.DataTypes.Date:
                    if (sValue.Trim().Length == 0)
                    {
                        return "NULL";
                    }
                    if (DateTime.TryParseExact(sValue, masDayFirstDates, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue) ||
                        DateTime.TryParse(sValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue) ||
                        DateTime.TryParseExact(sValue, masCompactDates, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
                    {
                        // and a date column with DateTime.MinValue (CRiskManagement.ReopenRiskRegister's reopen, CTender.RePublishTender).
                        if (dtValue == DateTime.MinValue)
                        {
                            return "NULL";
                        }
                        if (oClientTimeZone != null && (DBManager.DataTypes)Convert.ToInt32(oRow["DATA_TYPE"]) == DBManager.DataTypes.DateTime)
                        {
                            dtValue = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dtValue, DateTimeKind.Unspecified), oClientTimeZone, TimeZoneInfo.Local);
                        }
                        return "'" + dtValue.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                    }
                    break;
            }
            return "'" + sValue.Replace("'", "''") + "'";
        }

        private static string OperatorText(DBManager.DBOperators eOperator)
        {
            switch (eOperator)
            {
                case DBManager.DBOperators.NotEqual: return "<>";
                case DBManager.DBOperators.GreaterThan: return ">";
                case DBManager.DBOperators.GreaterThanOrEqual: return ">=";
                case DBManager.DBOperators.LessThan: return "<";
                case DBManager.DBOperators.LessThanOrEqual: return "<=";
                case DBManager.DBOperators.Like: return "LIKE";
                case DBManager.DBOperators.NotLike: return "NOT LIKE";
            }
            return "=";
        }

        /// <summary>Finds the select list of the outermost SELECT: from after SELECT to its FROM.</summary>
        private static bool FindSelectList(string sSQL, out int iSelect, out int iFrom)
        {
            iSelect = iFrom = -1;
            Match oSelect = Regex.Match(sSQL, @"\bSELECT\b", RegexOptions.IgnoreCase);
            if (!oSelect.Success)
            {
                return false;
            }
            iSelect = oSelect.Index + oSelect.Length;
            int iDepth = 0;
            bool bQuoted = false;
            for (int i = iSelect; i < sSQL.Length; i++)
            {
                char c = sSQL[i];
                if (c == '\'')
                {
                    bQuoted = !bQuoted;
                }
                else if (!bQuoted && c == '(')
                {
                    iDepth++;
                }
                else if (!bQuoted && c == ')')
                {
                    iDepth--;
                }
                else if (!bQuoted && iDepth == 0 && (i == 0 || !char.IsLetterOrDigit(sSQL[i - 1]) && sSQL[i - 1] != '_') &&
                         string.Compare(sSQL, i, "FROM", 0, 4, StringComparison.OrdinalIgnoreCase) == 0 &&
                         (i + 4 == sSQL.Length || !char.IsLetterOrDigit(sSQL[i + 4]) && sSQL[i + 4] != '_'))
                {
                    iFrom = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The entry of a number for a caller: the one written for its file ("1@CDocument.Revise"), else for its class
        /// ("1@CDocument"), else the module's own ("1"); null when there is none. A gateway piece is first told from the
        /// business piece of the same name by its folder ("27@GateWay.CMaster.Users"). An entry whose text is only another
        /// entry's key ("#17@CMeeting.GetMeetingDetails", "#3001") gives that entry's text.
        /// </summary>
        internal static string BankEntry(Dictionary<string, string> oEntries, int iNumber, string sCaller)
        {
            string[] asFolders = (sCaller ?? string.Empty).Split('/', '\\');
            string sFile = asFolders[asFolders.Length - 1];
            if (sFile.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                sFile = sFile.Substring(0, sFile.Length - 3);
            }
            string sEntry;
            foreach (string sKey in new[] { iNumber + "@" + (asFolders.Length > 1 ? asFolders[asFolders.Length - 2] + "." : string.Empty) + sFile,
                                            iNumber + "@" + sFile, iNumber + "@" + sFile.Split('.')[0], iNumber.ToString() })
            {
                if (oEntries.TryGetValue(sKey, out sEntry))
                {
                    string sShared;
                    return sEntry.StartsWith("#") && oEntries.TryGetValue(sEntry.Substring(1), out sShared) ? sShared : sEntry;
                }
            }
            return null;
        }

        /// <summary>The module's name as the enum first declares its number (aliases share the number); the message bank names modules the same way.</summary>
        internal static string ModuleName(int iModule)
        {
            FieldInfo oField = typeof(Modules).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => (int)f.GetValue(null) == iModule);
            return oField != null ? oField.Name : iModule.ToString();
        }

        /// <summary>The number of a module named in any of its spellings.</summary>
        internal static int ModuleKey(string sModule)
        {
            return (int)(Modules)Enum.Parse(typeof(Modules), sModule.Trim(), true);
        }

        private static Dictionary<int, Dictionary<string, string>> LoadBank()
        {
            Dictionary<int, Dictionary<string, string>> oBank = new Dictionary<int, Dictionary<string, string>>();
            Assembly oAssembly = typeof(CSQLManager).Assembly;
            foreach (string sResource in oAssembly.GetManifestResourceNames())
            {
                int iAt = sResource.IndexOf(RESOURCE_FOLDER, StringComparison.Ordinal);
                if (iAt < 0 || !sResource.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string sModule = sResource.Substring(iAt + RESOURCE_FOLDER.Length);
                int iModule = ModuleKey(sModule.Substring(0, sModule.Length - 4));
                Dictionary<string, string> oQueries;
                if (!oBank.TryGetValue(iModule, out oQueries))
                {
                    oQueries = new Dictionary<string, string>();
                    oBank[iModule] = oQueries;
                }
                string sNumber = null;
                StringBuilder oText = new StringBuilder();
                using (StreamReader oReader = new StreamReader(oAssembly.GetManifestResourceStream(sResource)))
                {
                    for (string sLine = oReader.ReadLine(); ; sLine = oReader.ReadLine())
                    {
                        Match oEntry = sLine == null ? Match.Empty : moEntry.Match(sLine);
                        if (sLine == null || oEntry.Success)
                        {
                            if (sNumber != null)
                            {
                                oQueries[sNumber] = oText.ToString().Trim();
                            }
                            if (sLine == null)
                            {
                                break;
                            }
                            sNumber = int.Parse(oEntry.Groups[1].Value) + oEntry.Groups[2].Value;
                            oText.Clear();
                        }
                        else if (sNumber != null)
                        {
                            oText.AppendLine(sLine);
                        }
                    }
                }
            }
            return oBank;
        }

        #endregion
    }
}
