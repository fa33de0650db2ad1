using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;

namespace Wrench_Utilities
{
    /// <summary>
    /// HTML tables that the mail and notification texts embed.
    /// </summary>
    public partial class CTools
    {
        #region HTML tables

        /// <summary>
        /// Renders a table as an HTML table: one header row with the column names, then one row per data row.
        /// </summary>
        /// <param name="oDtData">The rows to render.</param>
        /// <param name="bWithHeader">True to render the header row.</param>
        /// <returns>The HTML text; empty for a null table.</returns>
        public string CreateHTMLTable(DataTable oDtData, bool bWithHeader = true)
        {
            StringBuilder oHtml = new StringBuilder();
            if (oDtData == null)
            {
                return string.Empty;
            }
            oHtml.Append("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\">");
            if (bWithHeader)
            {
                oHtml.Append("<tr>");
                foreach (DataColumn oColumn in oDtData.Columns)
                {
                    oHtml.Append("<th>").Append(WebUtility.HtmlEncode(oColumn.ColumnName.Replace('_', ' '))).Append("</th>");
                }
                oHtml.Append("</tr>");
            }
            foreach (DataRow oRow in oDtData.Rows)
            {
                oHtml.Append("<tr>");
                foreach (DataColumn oColumn in oDtData.Columns)
                {
                    oHtml.Append("<td>").Append(WebUtility.HtmlEncode(oRow[oColumn].ToString())).Append("</td>");
                }
                oHtml.Append("</tr>");
            }
            oHtml.Append("</table>");
            return oHtml.ToString();
        }

        /// <summary>
        /// Renders label/value pairs as a two-column HTML table, one pair per row, the label followed by the separator.
        /// </summary>
        /// <param name="oDicItems">Label to value, in the order to show.</param>
        /// <param name="sSeparator">Text put after each label.</param>
        public string CreateHTMLTableVertical(Dictionary<string, string> oDicItems, string sSeparator = "")
        {
            StringBuilder oHtml = new StringBuilder("<table border=\"0\" cellpadding=\"3\" cellspacing=\"0\">");
            if (oDicItems != null)
            {
                foreach (KeyValuePair<string, string> oItem in oDicItems)
                {
                    AppendVerticalRow(oHtml, oItem.Key, sSeparator, oItem.Value);
                }
            }
            return oHtml.Append("</table>").ToString();
        }

        /// <summary>
        /// Renders the rows of a table vertically: each column becomes a label/value row; rows follow one another.
        /// </summary>
        public string CreateHTMLTableVertical(DataTable oDtData, string sSeparator = "")
        {
            StringBuilder oHtml = new StringBuilder("<table border=\"0\" cellpadding=\"3\" cellspacing=\"0\">");
            if (oDtData != null)
            {
                foreach (DataRow oRow in oDtData.Rows)
                {
                    foreach (DataColumn oColumn in oDtData.Columns)
                    {
                        AppendVerticalRow(oHtml, oColumn.ColumnName.Replace('_', ' '), sSeparator, oRow[oColumn].ToString());
                    }
                }
            }
            return oHtml.Append("</table>").ToString();
        }

        /// <summary>
        /// Renders the data of a configured mail as an HTML table: the template rows (FIELD_NAME, with DISPLAY_NAME
        /// as the caption where the template has it) choose and order the columns of the data.
        /// </summary>
        /// <param name="oDtTemplate">Template detail rows.</param>
        /// <param name="oDtData">The data rows.</param>
        public string CreateHTMLTableForConfiguredMail(DataTable oDtTemplate, DataTable oDtData)
        {
            List<KeyValuePair<string, string>> oFields = GetConfiguredFields(oDtTemplate, oDtData);
            StringBuilder oHtml = new StringBuilder("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\"><tr>");
            foreach (KeyValuePair<string, string> oField in oFields)
            {
                oHtml.Append("<th>").Append(WebUtility.HtmlEncode(oField.Value)).Append("</th>");
            }
            oHtml.Append("</tr>");
            if (oDtData != null)
            {
                foreach (DataRow oRow in oDtData.Rows)
                {
                    oHtml.Append("<tr>");
                    foreach (KeyValuePair<string, string> oField in oFields)
                    {
                        oHtml.Append("<td>").Append(WebUtility.HtmlEncode(oRow[oField.Key].ToString())).Append("</td>");
                    }
                    oHtml.Append("</tr>");
                }
            }
            return oHtml.Append("</table>").ToString();
        }

        /// <summary>
        /// Renders the data of a configured mail vertically: per data row, one caption/value row per template field.
        /// </summary>
        public string CreateVerticalHTMLTableForConfiguredMail(DataTable oDtTemplate, DataTable oDtData)
        {
            List<KeyValuePair<string, string>> oFields = GetConfiguredFields(oDtTemplate, oDtData);
            StringBuilder oHtml = new StringBuilder("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\">");
            if (oDtData != null)
            {
                foreach (DataRow oRow in oDtData.Rows)
                {
                    foreach (KeyValuePair<string, string> oField in oFields)
                    {
                        AppendVerticalRow(oHtml, oField.Value, string.Empty, oRow[oField.Key].ToString());
                    }
                }
            }
            return oHtml.Append("</table>").ToString();
        }

        /// <summary>
        /// The (column, caption) pairs of a mail template that the data has.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetConfiguredFields(DataTable oDtTemplate, DataTable oDtData)
        {
            List<KeyValuePair<string, string>> oFields = new List<KeyValuePair<string, string>>();
            if (oDtTemplate == null || oDtData == null)
            {
                return oFields;
            }
            foreach (DataRow oRow in oDtTemplate.Rows)
            {
                string sField = oRow["FIELD_NAME"].ToString();
                string sCaption = oDtTemplate.Columns.Contains("DISPLAY_NAME") && oRow["DISPLAY_NAME"].ToString().Length > 0 ? oRow["DISPLAY_NAME"].ToString() : sField.Replace('_', ' ');
                if (oDtData.Columns.Contains(sField))
                {
                    oFields.Add(new KeyValuePair<string, string>(sField, sCaption));
                }
            }
            return oFields;
        }

        /// <summary>
        /// Appends one label/value row.
        /// </summary>
        private static void AppendVerticalRow(StringBuilder oHtml, string sLabel, string sSeparator, string sValue)
        {
            oHtml.Append("<tr><td><b>").Append(WebUtility.HtmlEncode(sLabel)).Append("</b></td><td>").Append(WebUtility.HtmlEncode(sSeparator))
                .Append("</td><td>").Append(WebUtility.HtmlEncode(sValue)).Append("</td></tr>");
        }

        #endregion
    }
}
