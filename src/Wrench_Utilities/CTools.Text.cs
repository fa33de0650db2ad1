using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Text, number, date and name helpers.
    /// </summary>
    public partial class CTools
    {
        #region Constants

        /// <summary>Language whose columns carry no suffix.</summary>
        private const string BASE_LANGUAGE = "en";

        /// <summary>Characters a document or sheet number may not hold.</summary>
        private static readonly char[] ILLEGAL_NUMBER_CHARACTERS = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '\'' };

        #endregion

        #region SQL text

        /// <summary>
        /// Makes a value fit to stand inside a quoted SQL literal: single quotes are doubled and the ends trimmed.
        /// </summary>
        /// <param name="sValue">The raw value.</param>
        public string CompileSQL(string sValue)
        {
            return sValue == null ? string.Empty : sValue.Replace("'", "''").Trim();
        }

        /// <summary>
        /// The column that holds a text in the session's language: the column itself for the base language,
        /// else the column suffixed with the language code (DESCRIPTION_DE for de-DE).
        /// </summary>
        /// <param name="sFieldName">The base-language column.</param>
        public string GetLanguageSpecificField(string sFieldName)
        {
            string sLanguage = string.IsNullOrEmpty(moBaton.msLanguage) ? BASE_LANGUAGE : new CultureInfo(moBaton.msLanguage).TwoLetterISOLanguageName;
            if (string.Equals(sLanguage, BASE_LANGUAGE, StringComparison.OrdinalIgnoreCase))
            {
                return sFieldName;
            }
            return sFieldName + "_" + sLanguage.ToUpperInvariant();
        }

        #endregion

        #region Values

        /// <summary>
        /// True when the value reads as a number in the invariant culture.
        /// </summary>
        public bool IsNumeric(object oValue)
        {
            decimal dValue;
            return oValue != null && oValue != DBNull.Value
                && decimal.TryParse(Convert.ToString(oValue, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out dValue);
        }

        /// <summary>
        /// True when the text is a well formed mail address.
        /// </summary>
        public bool IsValidEmailAddress(string sEmail)
        {
            try
            {
                return new MailAddress(sEmail).Address == sEmail.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies an arithmetic operator to two durations.
        /// </summary>
        public decimal ManageTimeDuration(decimal dFirst, decimal dSecond, CEnumerator.MathOperator eOperator)
        {
            if (eOperator == CEnumerator.MathOperator.Subtract)
            {
                return dFirst - dSecond;
            }
            switch (Enum.GetName(typeof(CEnumerator.MathOperator), eOperator))
            {
                case "Add":
                    return dFirst + dSecond;
                case "Multiply":
                    return dFirst * dSecond;
                default:
                    return dSecond == 0 ? 0 : dFirst / dSecond;
            }
        }

        /// <summary>
        /// Joins message parts into one text, one part per line.
        /// </summary>
        public string AlignText(List<string> oParts)
        {
            return oParts == null ? string.Empty : string.Join(Environment.NewLine, oParts);
        }

        #endregion

        #region Dates

        /// <summary>
        /// Re-writes a date text in one of the custom formats; a text that is no date is returned as given.
        /// </summary>
        /// <param name="sDate">A date text.</param>
        /// <param name="eFormat">The format wanted.</param>
        public string FormatDate(string sDate, CEnumerator.Utilities.CustomDateFormat eFormat)
        {
            DateTime dtDate;
            if (!DateTime.TryParse(sDate, out dtDate))
            {
                return sDate;
            }
            switch (eFormat)
            {
                case CEnumerator.Utilities.CustomDateFormat.TIME_STAMP_TOSECONDS:
                    return dtDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.DD_MM_YY:
                    return dtDate.ToString("dd-MM-yy", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY_HH_MM_SS_TT:
                    return dtDate.ToString("dd-MM-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.MMMM_ddSpace_yyyy:
                    return dtDate.ToString("MMMM dd yyyy", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.CalendarDate:
                    return dtDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.DDMMYYYY:
                    return dtDate.ToString("ddMMyyyy", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.Max_DateTime:
                    return dtDate.Date.AddDays(1).AddMilliseconds(-3).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.DisplayDate:
                    return dtDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                case CEnumerator.Utilities.CustomDateFormat.DD_MONTH_YY_HH_MM_AMPM:
                    return dtDate.ToString("dd MMMM yy hh:mm tt", CultureInfo.InvariantCulture);
                default:
                    return dtDate.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes a date the way the data layer compares dates (yyyy-MM-dd, with the time when asked).
        /// </summary>
        /// <param name="dtDate">The date.</param>
        /// <param name="bWithTime">True to include the time of day.</param>
        public string ManageDateFormat(DateTime dtDate, bool bWithTime)
        {
            return dtDate.ToString(bWithTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when two rows hold the same date in the given columns, compared down to the given accuracy
        /// (two empty values are the same).
        /// </summary>
        public bool CompareDates(DataRow oFirstRow, DataRow oSecondRow, string sFirstColumn, string sSecondColumn, CEnumerator.TimeAccuracy eAccuracy)
        {
            DateTime dtFirst, dtSecond;
            bool bFirst = DateTime.TryParse(oFirstRow[sFirstColumn].ToString(), out dtFirst);
            bool bSecond = DateTime.TryParse(oSecondRow[sSecondColumn].ToString(), out dtSecond);
            if (!bFirst || !bSecond)
            {
                return bFirst == bSecond && oFirstRow[sFirstColumn].ToString().Trim() == oSecondRow[sSecondColumn].ToString().Trim();
            }
            return TruncateDate(dtFirst, eAccuracy) == TruncateDate(dtSecond, eAccuracy);
        }

        /// <summary>
        /// Cuts a date down to the given accuracy.
        /// </summary>
        private static DateTime TruncateDate(DateTime dtDate, CEnumerator.TimeAccuracy eAccuracy)
        {
            switch (eAccuracy)
            {
                case CEnumerator.TimeAccuracy.Year: return new DateTime(dtDate.Year, 1, 1);
                case CEnumerator.TimeAccuracy.Month: return new DateTime(dtDate.Year, dtDate.Month, 1);
                case CEnumerator.TimeAccuracy.Day: return dtDate.Date;
                case CEnumerator.TimeAccuracy.Hour: return dtDate.Date.AddHours(dtDate.Hour);
                case CEnumerator.TimeAccuracy.Minute: return dtDate.Date.AddHours(dtDate.Hour).AddMinutes(dtDate.Minute);
                case CEnumerator.TimeAccuracy.Second: return dtDate.AddTicks(-(dtDate.Ticks % TimeSpan.TicksPerSecond));
                default: return dtDate;
            }
        }

        #endregion

        #region File names

        /// <summary>
        /// Drops from a file name every character the file system does not allow.
        /// </summary>
        public string RemoveIllegalCharacters_In_FileNames(string sFileName)
        {
            char[] aInvalid = Path.GetInvalidFileNameChars().Union(ILLEGAL_NUMBER_CHARACTERS).ToArray();
            return new string((sFileName ?? string.Empty).Where(c => !aInvalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// Success when the text holds none of the characters a document or sheet number may not hold, else Failure.
        /// </summary>
        public CEnumerator.ReturnCode FindIllegalCharacters(string sText)
        {
            return (sText ?? string.Empty).IndexOfAny(ILLEGAL_NUMBER_CHARACTERS) >= 0 ? CEnumerator.ReturnCode.Failure : CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// True when the name is a non-blank file name without characters the file system does not allow.
        /// </summary>
        public bool IsValidFilename(string sFileName)
        {
            return !string.IsNullOrWhiteSpace(sFileName) && sFileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && sFileName.IndexOfAny(ILLEGAL_NUMBER_CHARACTERS) < 0 && sFileName.Trim('.', ' ').Length > 0;
        }

        #endregion

        #region Objects

        /// <summary>
        /// The readable name of an object type ("Document Revision" for Document_Revision).
        /// </summary>
        /// <param name="eObject">The object type.</param>
        /// <param name="bTitleCase">True for the name as a title, false for it in lower case (inside a sentence).</param>
        public string GetObjectDescription(CEnumerator.Objects eObject, bool bTitleCase = true)
        {
            string sName = Enum.GetName(typeof(CEnumerator.Objects), eObject) ?? ((int)eObject).ToString();
            // A type under several names reads as the CEnumerator class of its Security enum, the name CSecurity checks it by (Masters, not LocationInformationMaster).
            Func<string, bool> fSecurityClass = n => typeof(CEnumerator).GetNestedType(n)?.GetNestedType("Security") != null;
            sName = fSecurityClass(sName) ? sName : Enum.GetNames(typeof(CEnumerator.Objects)).FirstOrDefault(n => fSecurityClass(n) && (CEnumerator.Objects)Enum.Parse(typeof(CEnumerator.Objects), n) == eObject) ?? sName;
            StringBuilder oText = new StringBuilder();
            for (int i = 0; i < sName.Length; i++)
            {
                char c = sName[i];
                if (c == '_')
                {
                    oText.Append(' ');
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && char.IsLower(sName[i - 1]))
                {
                    oText.Append(' ');
                }
                oText.Append(c);
            }
            string sText = oText.ToString().Trim();
            if (sText == sText.ToUpperInvariant())
            {
                sText = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(sText.ToLowerInvariant());
            }
            return bTitleCase ? sText : sText.ToLowerInvariant();
        }

        /// <summary>
        /// The description of one object (a document's, part's, task's or project's description), read
        /// by its id; empty when no such object exists or its type has no description here.
        /// </summary>
        /// <param name="eObject">The object type.</param>
        /// <param name="iObjectId">The object's id.</param>
        public string GetObjectDescription(CEnumerator.Objects eObject, int iObjectId)
        {
            string sTable, sKey, sField;
            switch (eObject)
            {
                case CEnumerator.Objects.DOCUMENT: sTable = "DOC_INFO"; sKey = "IDOC_ID"; sField = "DOC_DESCRIPTION"; break;
                case CEnumerator.Objects.PART: sTable = "PART_MASTER"; sKey = "PART_ID"; sField = "PART_DESC"; break;
                case CEnumerator.Objects.TASK: sTable = "WBS_DETAILS"; sKey = "TASK_ID"; sField = "TASK_NAME"; break;
                case CEnumerator.Objects.PROJECT: sTable = "ORDER_MASTER"; sKey = "ORDER_ID"; sField = "ORDER_DESCRIPTION"; break;
                default: return string.Empty;
            }
            DataSet oDsWhere = null;
            string sDescription = string.Empty;
            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsWhere, sKey, CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            new CDBManager(ref moBaton).GetFieldValue(sTable, sField, ref sDescription, oDsWhere);
            return sDescription ?? string.Empty;
        }

        #endregion
    }
}
