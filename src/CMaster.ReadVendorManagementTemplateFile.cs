/*
 * Reads an HTML form template and turns it into two tables: one row per field and one row per
 * option of a choice field. The file's text is fetched through CFileManager and cut into row
 * blocks at each w_row div. Each block is then searched for data-* attributes, labels and h2
 * headings. A heading block only sets the group name that later field blocks carry. Row numbering,
 * the last parsed property type and the current group name are shared across blocks, so the order
 * of blocks in the file shapes the output. Errors go to moBaton.Messages, and a diagnostics call
 * marks the end of every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using System.Linq;
using Wrench_DataContract;
using Newtonsoft.Json;
using System.Web;
using System.Net.Mail;
using System.Net.Mime;
using System.Globalization;
using Microsoft.Exchange.WebServices.Data;
using System.Security.Cryptography;
using System.IO;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Reads the template file and fills two tables: Tables[0] has one row per field and
        /// Tables[1] has one row per option of a choice field. Returns Success only when the whole
        /// file was walked without an exception. sError is always replaced by a fresh list, which
        /// the caller receives with the read errors in it.
        /// bIstemplateCreate picks where option ids come from: data-value when false, data-filter
        /// when true.
        /// </summary>
        public CEnumerator.ReturnCode ReadVendorManagementTemplateFile(string sFileUrl, ref DataSet oDsVendorManagement, ref List<string> sError, Boolean bIstemplateCreate = false)
        {
            // Stays GeneralError on every exit except the one after the block loop finishes, so
            // both early returns and the catch report failure.
            CEnumerator.ReturnCode Ret = CEnumerator.ReturnCode.GeneralError;
            // Created before the try so that the finally block can always report MethodCompleted,
            // including on the two early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sFileContent = string.Empty;
            List<string> slines = new List<string>();
            List<string> wrenchGrouping = new List<string>();
            List<string> wrenchTemplatePropertyName = new List<string>();
            List<string> wrenchTemplatePropertyDesc = new List<string>();
            List<string> wrenchTemplatePropertyValue = new List<string>();
            List<string> wrenchTemplatePropertyType = new List<string>();
            List<string> wrenchTemplatePropertyLOV = new List<string>();
            List<string> wrenchTemplatePropertyLOVFilter = new List<string>();
            List<string> wrenchTemplatePropertyMandatory = new List<string>();
            List<string> wrenchTemplatePropertyDescription = new List<string>();
            List<string> wrenchGroupName = new List<string>();
            List<string> sVar = null;
            string[] separators = null;
            string[] splittedLOVVal = null;
            string[] splittedLOVIds = null;
            DataRow drMapping = null;
            DataRow drLOVMapping = null;
            // Marks the boundary between items in multi-value attributes. It is turned into commas
            // for display values and used as the split token for option labels and ids.
            const string atomDelim = "@" + "#" + "$" + "ATOM" + "$" + "#" + "@";
            sError = new List<string>();
            try
            {
                separators = new string[1] { atomDelim };
                // An empty URL posts RequiredInfoNotPassed and returns before any table is built,
                // so oDsVendorManagement keeps whatever the caller passed in.
                if (sFileUrl == null || string.IsNullOrEmpty(sFileUrl))
                {
                    moBaton.Messages.Add
                   (CMsgManager.GetMessage
                   (CEnumerator.Modules.BizLogic,
                    (int)CEnumerator.MasterData.RequiredInfoNotPassed, null, 1), "",
                   -1, -1, "", 1, null, CEnumerator.MessageType.Error,
                   null, CEnumerator.ReturnCode.GeneralError, null);

                    return Ret;
                }
                CTools oTools = new CTools(ref moBaton);
                CFileManager oFolder = new CFileManager(ref moBaton);
                // The caller's DataSet is replaced outright. The order in which the tables are
                // added matters, because the code below reaches them only as Tables[0] for fields
                // and Tables[1] for options.
                oDsVendorManagement = new DataSet();
                DataTable dMapping = new DataTable();
                dMapping.Columns.Add("TEMPLATE_PROPERTY_NAME");
                dMapping.Columns.Add("TEMPLATE_PROPERTY_DESC");
                dMapping.Columns.Add("TEMPLATE_PROPERTY_TYPE");
                dMapping.Columns.Add("TEMPLATE_PROPERTY_VALUE");
                dMapping.Columns.Add("TEMPLATE_PROPERTY_INFO");
                dMapping.Columns.Add("IS_LOV");
                dMapping.Columns.Add("SL_NO");
                dMapping.Columns.Add("GROUP_NAME");
                dMapping.Columns.Add("DATA_TYPE");
                dMapping.Columns.Add("IS_MANDATORY");
                dMapping.Columns.Add("MAX_SCORE");

                oDsVendorManagement.Tables.Add(dMapping);

                DataTable dLOVMapping = new DataTable();
                dLOVMapping.Columns.Add("TEMPLATE_PROPERTY_NAME");
                dLOVMapping.Columns.Add("LOV_ID");
                dLOVMapping.Columns.Add("LOV_VALUE");
                oDsVendorManagement.Tables.Add(dLOVMapping);

                // The file extension picks how the content is pulled out. On failure the errors
                // filled into sError are copied to the message bank, and the caller gets the two
                // empty tables plus the same error list.
                if (oFolder.ExtractContentFromFile(sFileUrl, Path.GetExtension(sFileUrl), ref sFileContent, ref sError) != (int)CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.AddRange(sError);
                    return Ret;
                }

                // The quote style of the first w_row marker found decides the marker used for the
                // whole file. A file that mixes single- and double-quoted row classes is split
                // only on the double-quoted form.
                if (sFileContent.Contains("<div class=\"w_row"))
                    oFolder.ExtractContentBetweenStrings(sFileContent, ref slines, "<div class=\"w_row", "<div class=\"w_row");
                else
                    oFolder.ExtractContentBetweenStrings(sFileContent, ref slines, "<div class='w_row", "<div class='w_row");

                // These live outside the loop on purpose. ncounter numbers added fields 1, 2, 3
                // across the whole file. nTemplatePropertyType keeps the last parsed type, so a
                // block without data-propertytype is judged by the previous field's type.
                int nTemplatePropertyType = 0;
                int ncounter = 0;
                int lovSL_No = 0;
                string sProp = string.Empty;
                for (int i = 0; i < slines.Count; i++)
                {
                    // The per-block lists are reset on each pass. wrenchGroupName is not reset, so
                    // a heading's group name applies to every field block until the next heading.
                    wrenchGrouping = new List<string>();
                    wrenchTemplatePropertyName = new List<string>();
                    wrenchTemplatePropertyType = new List<string>();
                    wrenchTemplatePropertyDesc = new List<string>();
                    wrenchTemplatePropertyLOVFilter = new List<string>();
                    wrenchTemplatePropertyMandatory = new List<string>();
                    wrenchTemplatePropertyDescription = new List<string>();
                    splittedLOVVal = null;
                    wrenchTemplatePropertyLOV = new List<string>();
                    wrenchTemplatePropertyValue = new List<string>();
                    splittedLOVIds = null;
                    // A row is created for every block but reaches the table only after a
                    // non-empty data-key is found and the block is not a Label.
                    drMapping = oDsVendorManagement.Tables[0].NewRow();
                    int nIsLOV = 0;
                    // A heading block adds no field row. It only replaces the group name with the
                    // text between the h2 tag's first '>' and the closing tag.
                    if (slines[i].Contains("<h2"))
                    {
                        wrenchGrouping = null;
                        wrenchGroupName = null;
                        oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchGrouping, "<h2", "</h2>");
                        if (wrenchGrouping != null && wrenchGrouping.Count > 0)
                        {
                            oFolder.ExtractContentBetweenStrings(wrenchGrouping[0], ref wrenchGroupName, ">", "</h2>");
                        }
                    }
                    else
                    {
                        if (wrenchGroupName != null && wrenchGroupName.Count > 0)
                        {
                            drMapping["GROUP_NAME"] = HttpUtility.HtmlDecode(wrenchGroupName[0]).ToString();
                        }
                        // The mandatory list is reused here as scratch space for the max score. It
                        // is reset before its later uses, so nothing carries over into
                        // IS_MANDATORY.
                        if (slines[i].Contains("data-maxscore"))
                        {
                            wrenchTemplatePropertyMandatory = new List<string>();
                            if (slines[i].Contains("data-maxscore=\""))
                            {
                                oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyMandatory, "data-maxscore=\"", "\"");
                            }
                            else
                            {
                                oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyMandatory, "data-maxscore='", "'");
                            }
                            if (wrenchTemplatePropertyMandatory.Count > 0)
                            {
                                drMapping["MAX_SCORE"] = HttpUtility.HtmlDecode(wrenchTemplatePropertyMandatory[0]);
                            }
                        }
                        //PropertyName
                        if (slines[i].Contains("data-key"))
                        {
                            if (slines[i].Contains("data-key=\""))
                            {
                                oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyName, "data-key=\"", "\"");
                            }
                            else
                            {
                                oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyName, "data-key='", "'");
                            }
                            if (wrenchTemplatePropertyName.Count != 0)
                            {
                                // A block whose data-key is missing or empty is skipped as a
                                // whole: no row is added and the counter does not move.
                                if (wrenchTemplatePropertyName.Count > 0 && wrenchTemplatePropertyName[0].Length >= 1)
                                {
                                    drMapping["TEMPLATE_PROPERTY_NAME"] = wrenchTemplatePropertyName[0].ToString();

                                    //Template PropertyType
                                    if (slines[i].Contains("data-propertytype"))
                                    {
                                        if (slines[i].Contains("data-propertytype=\""))
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyType, "data-propertytype=\"", "\"");
                                        }
                                        else
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyType, "data-propertytype='", "'");
                                        }
                                        if (wrenchTemplatePropertyType.Count() > 0)
                                        {
                                            drMapping["TEMPLATE_PROPERTY_TYPE"] = wrenchTemplatePropertyType[0].ToString();
                                            // If the text is not numeric, TryParse sets
                                            // nTemplatePropertyType to 0. As a result, that field
                                            // matches none of the typed branches below.
                                            Int32.TryParse(wrenchTemplatePropertyType[0].ToString(), out nTemplatePropertyType);

                                            // Property types 3, 6 and 7 mark the field as a choice
                                            // field. Only those fields go on to build rows in the
                                            // option table.
                                            if (nTemplatePropertyType == 6 || nTemplatePropertyType == 7 || nTemplatePropertyType == 3)
                                                nIsLOV = 1;

                                            // Skips the block before it is numbered or added. For
                                            // example, heading, text field, Label, text field
                                            // gives SL_NO 1 and 2 to the two text fields only.
                                            if (nTemplatePropertyType == 5)//Label
                                                continue;

                                        }
                                    }
                                    //Template Property IS_MANDATORY
                                    if (slines[i].Contains("data-mandatory"))
                                    {
                                        wrenchTemplatePropertyMandatory = new List<string>();
                                        if (slines[i].Contains("data-mandatory=\""))
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyMandatory, "data-mandatory=\"", "\"");
                                        }
                                        else
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyMandatory, "data-mandatory='", "'");
                                        }
                                        // Only the text TRUE, in any case, counts as mandatory.
                                        // Any other value, an empty value or a missing attribute
                                        // stores 0.
                                        if ((wrenchTemplatePropertyMandatory.Count > 0) && (wrenchTemplatePropertyMandatory[0].ToUpper() == "TRUE"))
                                            drMapping["IS_MANDATORY"] = 1;
                                        else
                                            drMapping["IS_MANDATORY"] = 0;
                                    }
                                    else
                                    {
                                        drMapping["IS_MANDATORY"] = 0;
                                    }

                                    //Template Property label
                                    if (slines[i].Contains("<label"))
                                    {
                                        wrenchTemplatePropertyDesc = null;
                                        // The label's inner text is taken after the first '>' of
                                        // the opening label tag. It is then HTML-decoded into the
                                        // description column.
                                        oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyDesc, "<label", "</label>");
                                        if (wrenchTemplatePropertyDesc.Count > 0)
                                        {
                                            wrenchTemplatePropertyMandatory = new List<string>();
                                            oFolder.ExtractContentBetweenStrings(wrenchTemplatePropertyDesc[0], ref wrenchTemplatePropertyMandatory, ">", "</label>");
                                            if (wrenchTemplatePropertyMandatory.Count > 0 && wrenchTemplatePropertyMandatory[0].Length > 0)
                                            {

                                                drMapping["TEMPLATE_PROPERTY_DESC"] = HttpUtility.HtmlDecode(wrenchTemplatePropertyMandatory[0]).ToString();
                                            }
                                        }
                                    }
                                    //Template Property Description
                                    if (slines[i].Contains("data-description="))
                                    {
                                        wrenchTemplatePropertyDescription = new List<string>();
                                        if (slines[i].Contains("data-description=\""))
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyDescription, "data-description=\"", "\"");
                                        }
                                        else
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyDescription, "data-description='", "'");
                                        }
                                        if (wrenchTemplatePropertyDescription.Count > 0)
                                        {
                                            if (nTemplatePropertyType != (int)CEnumerator.TemplateProperyType_Enum.MultipleChoices)
                                            {
                                                if (wrenchTemplatePropertyDescription[0] != null && System.Convert.ToString(wrenchTemplatePropertyDescription[0]).Length > 0)
                                                {
                                                    drMapping["TEMPLATE_PROPERTY_VALUE"] = HttpUtility.HtmlDecode(wrenchTemplatePropertyDescription[0]).Replace(separators[0], ",");
                                                    splittedLOVVal = HttpUtility.HtmlDecode(wrenchTemplatePropertyDescription[0].ToString()).Split(separators, StringSplitOptions.None);
                                                }
                                            }
                                            else
                                            {
                                                if (wrenchTemplatePropertyDescription[0] != null && System.Convert.ToString(wrenchTemplatePropertyDescription[0]).Length > 0)
                                                    drMapping["TEMPLATE_PROPERTY_INFO"] = HttpUtility.HtmlDecode(wrenchTemplatePropertyDescription[0]).Replace(separators[0], ",");
                                            }
                                        }
                                    }

                                    // The row is added here, before the filter and value
                                    // attributes are read. Later assignments to drMapping still
                                    // change this same row, because it is now part of the table.
                                    ncounter = ncounter + 1;
                                    drMapping["SL_NO"] = ncounter;
                                    oDsVendorManagement.Tables[0].Rows.Add(drMapping);
                                    oDsVendorManagement.AcceptChanges();
                                    //Template Property Filter
                                    if (slines[i].Contains("data-filter"))
                                    {
                                        wrenchTemplatePropertyLOVFilter = new List<string>();

                                        if (slines[i].Contains("data-filter=\""))
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyLOVFilter, "data-filter=\"", "\"");
                                        }
                                        else
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyLOVFilter, "data-filter='", "'");
                                        }


                                    }
                                    //Template Property Dropdown values
                                    if (slines[i].Contains("data-value="))
                                    {
                                        wrenchTemplatePropertyLOV = new List<string>();
                                        if (slines[i].Contains("data-value=\""))
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyLOV, "data-value=\"", "\"");
                                        }
                                        else
                                        {
                                            oFolder.ExtractContentBetweenStrings(slines[i], ref wrenchTemplatePropertyLOV, "data-value='", "'");
                                        }

                                        // Nothing is written when data-value is missing or empty.
                                        // In that case a value taken from data-description stays
                                        // in place.
                                        if (wrenchTemplatePropertyLOV.Count() > 0 && wrenchTemplatePropertyLOV[0] != null && System.Convert.ToString(wrenchTemplatePropertyLOV[0]).Length > 0)
                                        {

                                            // Calendar values are HTML-decoded, parsed as a JSON
                                            // date and stored in yyyy/MM/dd HH:mm:ss form with
                                            // en-US formatting. Text that fails to parse throws,
                                            // which ends the whole read in the catch below.
                                            if (nTemplatePropertyType == (int)CEnumerator.TemplateProperyType_Enum.Calendar)
                                            {
                                                if (wrenchTemplatePropertyLOV[0] != "null")
                                                {
                                                    string sDate = JsonConvert.DeserializeObject<DateTime>(HttpUtility.HtmlDecode(wrenchTemplatePropertyLOV[0])).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                    drMapping["TEMPLATE_PROPERTY_VALUE"] = sDate;
                                                }
                                                else
                                                    wrenchTemplatePropertyLOV[0] = null;
                                            }
                                            else if (drMapping["TEMPLATE_PROPERTY_VALUE"] == null || (drMapping["TEMPLATE_PROPERTY_VALUE"] != null && System.Convert.ToString(drMapping["TEMPLATE_PROPERTY_VALUE"]).Length == 0))
                                            {
                                                // A checkbox keeps three states: TRUE gives 1, FALSE
                                                // gives 0, and any other text gives 2.
                                                if (nTemplatePropertyType == (int)CEnumerator.TemplateProperyType_Enum.CheckBox)
                                                {
                                                    if (wrenchTemplatePropertyLOV[0].ToUpper() == "TRUE")
                                                        drMapping["TEMPLATE_PROPERTY_VALUE"] = "1";
                                                    else if (wrenchTemplatePropertyLOV[0].ToUpper() == "FALSE")
                                                        drMapping["TEMPLATE_PROPERTY_VALUE"] = "0";
                                                    else
                                                        drMapping["TEMPLATE_PROPERTY_VALUE"] = "2";// for Vendor management Not Applicable State
                                                }
                                                else
                                                {
                                                    drMapping["TEMPLATE_PROPERTY_VALUE"] = HttpUtility.HtmlDecode(wrenchTemplatePropertyLOV[0]).Replace(separators[0], ",");
                                                }
                                            }
                                        }
                                    }
                                    drMapping["IS_LOV"] = nIsLOV;
                                    // A literal NULL in any case, from either attribute, is
                                    // cleared to null so that it is not stored as text.
                                    if (drMapping["TEMPLATE_PROPERTY_VALUE"] != null && System.Convert.ToString(drMapping["TEMPLATE_PROPERTY_VALUE"]).ToUpper() == "NULL")
                                    {
                                        drMapping["TEMPLATE_PROPERTY_VALUE"] = null;
                                    }

                                    oDsVendorManagement.AcceptChanges();

                                    // For a choice field, option ids come from data-value when
                                    // bIstemplateCreate is false and from data-filter when it is
                                    // true. With the flag false and no data-value, no ids are
                                    // found, even if a filter is present.
                                    if (nIsLOV == 1)
                                    {
                                        if ((wrenchTemplatePropertyLOV.Count > 0) && (bIstemplateCreate == false))
                                            splittedLOVIds = wrenchTemplatePropertyLOV[0].ToString().Split(separators, StringSplitOptions.None);
                                        else if (wrenchTemplatePropertyLOVFilter.Count > 0)
                                        {
                                            if (bIstemplateCreate == true)
                                                splittedLOVIds = wrenchTemplatePropertyLOVFilter[0].ToString().Split(separators, StringSplitOptions.None);
                                        }
                                        // Labels and ids are paired by position, and the label
                                        // list drives the loop. For example, labels [Red, Blue,
                                        // Green] with ids [1, x] give one option row, Red with id
                                        // 1. The id x does not parse, Green has no id, and any
                                        // extra ids are ignored.
                                        if (splittedLOVVal != null && splittedLOVIds != null && splittedLOVIds.Length > 0)
                                        {
                                            for (int j = 0; j < splittedLOVVal.Length; j++)
                                            {
                                                if (splittedLOVIds != null && splittedLOVIds.Count() > j && splittedLOVIds[j] != null && splittedLOVIds[j].ToString().Trim().Length > 0 && Int32.TryParse(splittedLOVIds[j].ToString(), out lovSL_No))
                                                {
                                                    drLOVMapping = oDsVendorManagement.Tables[1].NewRow();
                                                    drLOVMapping["TEMPLATE_PROPERTY_NAME"] = drMapping["TEMPLATE_PROPERTY_NAME"];
                                                    drLOVMapping["LOV_VALUE"] = splittedLOVVal[j];
                                                    drLOVMapping["LOV_ID"] = lovSL_No;
                                                    oDsVendorManagement.Tables[1].Rows.Add(drLOVMapping);
                                                    oDsVendorManagement.AcceptChanges();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A choice field with no labels or no ids ends up with
                                            // a null value. This also discards the comma-joined
                                            // labels written from data-description.
                                            drMapping["TEMPLATE_PROPERTY_VALUE"] = null;
                                        }
                                    }
                                    oDsVendorManagement.AcceptChanges();
                                }
                            }
                        }
                    }



                }
                // Reached only when every block was processed. Rows added before any exception
                // stay in the returned DataSet.
                Ret = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message argument. Ret stays GeneralError,
                // and the rows built so far remain in the tables.
                sVar = new List<string>();
                sVar.Add(ex.Message);
                moBaton.Messages.Add
                    (CMsgManager.GetMessage
                    (CEnumerator.Modules.MasterData,
                    (int)CEnumerator.MasterData.MessageMasterInsert, sVar, 1), "",
                   -1, -1, "", 1, null, CEnumerator.MessageType.Error,
                   null, CEnumerator.ReturnCode.GeneralError, null);

            }
            finally
            {
                drLOVMapping = null;
                drMapping = null;
                // Runs on every exit path, including the early returns inside the try. The local
                // references are cleared after it, but the ref parameters are not, so the caller
                // keeps both the DataSet and the error list.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodCompleted);
                oDiagnostics = null;
                sVar = null;
                slines = null;
                wrenchGrouping = null;
                wrenchTemplatePropertyName = null;
                wrenchTemplatePropertyType = null;
                wrenchTemplatePropertyDesc = null;
                wrenchTemplatePropertyLOVFilter = null;
                wrenchTemplatePropertyMandatory = null;
                wrenchTemplatePropertyDescription = null;
                wrenchGroupName = null;
                splittedLOVVal = null;
                splittedLOVIds = null;
                wrenchTemplatePropertyLOV = null;
                wrenchTemplatePropertyValue = null;
                drMapping = null;
                drLOVMapping = null;
                separators = null;
            }
            // Success only when the loop completed. In every other case it is GeneralError, and
            // the details are in moBaton.Messages.
            return Ret;
        }
    }
}
