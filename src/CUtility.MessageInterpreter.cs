/*
 * Replaces <<name>> placeholders in an array of message strings, in place, with values read for
 * the objects listed in the input DataSet. Each placeholder is first turned into an internal
 * start/end tag pair. The names are resolved to mapping rows through GetMessageMapFields.
 * Per-object queries are built by MessageInterpreterQueries and run through CDBManager.GetData.
 * The tags are then replaced with field values, the sender's name and email, and an HTML table of
 * object properties, and any tag left without a value goes back to <<name>>. Checked failures add
 * a message to moBaton.Messages, put back the original strings and return Failure, while
 * exceptions are caught and reported as Failure.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    /// <summary>
    /// CUtility consists of all generic functions
    /// </summary>
    public partial class CUtility
    {
        /// <summary>
        /// This method takes message interpretation fields as the set of strings and interpretes in below mentioned way
        /// Fields are identified by "<<" and ">>" charater and those all set of fields are replaced with some of the configured
        /// Data Sets are populated by the fields extracted from the set string, where FIELD_NAME are excluded
        /// </summary>
        /// <param name="sMsg">In and Out (uses ref) string[], consists of Fields and Text in either of the variables</param>
        /// <param name="oDsInput">In (uses ref) DataSet, to which Message Interpretation fields will be fetched from</param>
        public CEnumerator.ReturnCode MessageInterpreter(ref string[] sMsg, ref DataSet oDsInput, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            // sRC starts as Failure so that every early return before the final assignment reports
            // failure.
            CEnumerator.ReturnCode sRC = CEnumerator.ReturnCode.Failure;
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            DataTable dtTable = null;
            // dsInputMappingFields receives the mapping rows for the placeholder names and later
            // gains the FIELD_VALUE column that the final substitution reads.
            // dsInputMappingFieldsModified first holds the property-column mappings and is later
            // reused for the queried field values.
            DataSet dsInputMappingFields = new DataSet();
            DataSet dsInputMappingFieldsModified = new DataSet();
            DataSet dsMapMsgFields = new DataSet();
            DataSet dsMappingFields = null;
            DataSet dsMappingFieldsModified = null;
            DataSet dsUserDetails = null;
            List<string> liErrors;
            List<string> liMatchedFields;
            List<string> liFields;
            List<string> liFieldsLog;
            List<string> liInputMappingFields;
            List<string> liInputMappingFieldsModified;
            List<string> liMappingFieldList;
            List<int> liInputModifiedMappingFields;
            // diMappedFields is passed by ref to both MessageInterpreterQueries calls. Any of its
            // entries supplies a field's value ahead of the query results.
            Dictionary<string, string> diMappedFields = null;
            Dictionary<string, string> diInputMappingFieldsModified = null;
            string sTempFieldNameDisplay = string.Empty;
            string sTableData = string.Empty;
            string[] sTempMsg;
            // blFlag is never set to false, so the two while loops below end only through break or
            // return.
            bool blFlag = true;
            bool blTable = false;
            bool blLoggedInUser = false;
            int iSTART = -1;
            int iEND = -1;
            int iObjectType = -1;
            int iRecordId = -1;
            int iObjectId;
            int iRoutingId;
            int iRoutingSubId;
            int iTempNumber;
            // These four ids keep -1 when INPUT_PROPERTIES has rows, because they are parsed only
            // in the branch taken when that table is empty.
            int iWorkFlowTeamId = -1;
            int iSourceStageId = -1;
            int iDestinationStageId = -1;
            int iResponse = -1;

            string sInterpretedBy = String.Empty;

            try
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oDBManager = new CDBManager(ref moBaton);

                // A failed validation returns before sMsg has been touched, so nothing needs to be
                // put back.
                if (ValidateDataMessageInterpreter(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return sRC;
                }

                // Enum.TryParse accepts any numeric string, even one naming no member, so
                // IsDefined is also needed to require a real CEnumerator.Objects value.
                bool blObjectTypeParsed = int.TryParse((oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"]).ToString(), out iObjectType);
                CEnumerator.Objects oObjectType;
                if (!blObjectTypeParsed || !Enum.TryParse(iObjectType.ToString(), out oObjectType) || !Enum.IsDefined(typeof(CEnumerator.Objects), oObjectType))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 2, null, 1));
                    return sRC;
                }

                // iRecordId starts at -1, so it takes the baton's server id here and is passed as
                // the record id to every MessageInterpreterQueries call.
                if (iRecordId <= 0)
                {
                    iRecordId = moBaton.iServerId;
                }

                // This is a snapshot of the caller's strings. The checked failure returns below
                // copy it back over sMsg so that the caller does not get half-tagged text.
                sTempMsg = new string[sMsg.Length];
                sMsg.CopyTo(sTempMsg, 0);

                for (int i = 0; i < sMsg.Length; i++)
                {
                    // This fixed phrase is literal text written with angle brackets, so its
                    // brackets are removed before the scan would treat it as a field.
                    if(sMsg[i].Contains("<<For your Action/Information>>"))
                    {
                        sMsg[i] = sMsg[i].Replace("<<For your Action/Information>>", "For your Action/Information");
                    }
                }

                liFieldsLog = new List<string>();

                // Each <<name>> becomes the internal tag pair and its name is logged. For example,
                // "Dear <<Name>>, case <<Id>>" logs Name and Id. Tagging the fields stops IndexOf
                // from finding already-handled fields again.
                for (int j = 0; j < sMsg.Length; j++)
                {
                    iSTART = sMsg[j].IndexOf("<<");
                    iEND = sMsg[j].IndexOf(">>");

                    if (iSTART == -1)
                    {
                        continue;
                    }

                    while (blFlag)
                    {
                        // This also catches a missing ">>", where iEND is -1, and a ">>" that
                        // comes before the first "<<". Either one fails the whole call with the
                        // strings put back.
                        if (iSTART > iEND)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 56, null, 1));
                            sTempMsg.CopyTo(sMsg, 0);
                            return sRC;
                        }

                        // The length is iEND - iSTART - 2 because "<<" precedes the name. For
                        // "<<Id>>" at index 0 that is 4 - 0 - 2 = 2 characters, giving "Id".
                        liFieldsLog.Add(sMsg[j].Substring(iSTART + 2, iEND - iSTART - 2));

                        sTempFieldNameDisplay = sMsg[j].Substring(iSTART + 2, iEND - iSTART - 2);
                        // Replace tags every occurrence in this string. A field repeated within
                        // one string is therefore logged once, but the same field in another
                        // string is logged again.
                        sMsg[j] = sMsg[j].Replace("<<" + sTempFieldNameDisplay + ">>", "_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_");

                        iSTART = sMsg[j].IndexOf("<<");

                        if (iSTART == -1)
                        {
                            break;
                        }

                        // Once one field has been tagged, a later "<<" with no ">>" after it ends
                        // the scan without an error and stays in the text.
                        iEND = sMsg[j].IndexOf(">>");

                        if (iEND == -1)
                        {
                            break;
                        }
                    }
                }

                liFields = new List<string>();
                liMatchedFields = new List<string>();

                // Special names only set flags. "Table" and "Insert Table" request the property
                // table, and the three user names request sender details. Every other name is
                // wrapped in the *_ZENDAVO_SINGLE_QUOTES_* marker, without duplicates, to form the
                // lookup list for GetMessageMapFields.
                for (int j = 0; j < liFieldsLog.Count; j++)
                {
                    if (liFieldsLog[j] == "Table" || liFieldsLog[j] == "Insert Table")
                    {
                        blTable = true;
                    }
                    else if (liFieldsLog[j] == "LOGGED IN USER" || liFieldsLog[j] == "Sender's Email Address" || liFieldsLog[j] == "Sender's Name")
                    {
                        blLoggedInUser = true;
                    }

                    if (!liFields.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + liFieldsLog[j] + "*_ZENDAVO_SINGLE_QUOTES_*")
                        && (liFieldsLog[j] != "Insert Table" && liFieldsLog[j] != "Table" && liFieldsLog[j] != "LOGGED IN USER" && liFieldsLog[j] != "Sender's Email Address" && liFieldsLog[j] != "Sender's Name"))
                    {
                        liFields.Add("*_ZENDAVO_SINGLE_QUOTES_*" + liFieldsLog[j] + "*_ZENDAVO_SINGLE_QUOTES_*");
                    }
                }



                //Get the Display Names(with UDT information)
                if (liFields.Count > 0)
                {
                    // A failed name lookup aborts the call. Names the lookup does not return are
                    // simply missing from liMatchedFields and later fall back to their <<name>>
                    // text.
                    if (GetMessageMapFields<string>(iObjectType, liFields.ToArray(), ref dsInputMappingFields) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 56, null, 1));
                        sRC = CEnumerator.ReturnCode.Failure;
                        sTempMsg.CopyTo(sMsg, 0);
                        return sRC;
                    }

                    if (dsInputMappingFields != null && dsInputMappingFields.Tables.Count > 0 && dsInputMappingFields.Tables.Contains("MAIL_MAP_FIELDS"))
                    {
                        for (int i = 0; i < dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows.Count; i++)
                        {
                            // liMatchedFields holds each distinct FIELD_NAME returned. It is the
                            // field list from which MessageInterpreterQueries builds the value
                            // queries.
                            if (!liMatchedFields.Contains(dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString()))
                            {
                                liMatchedFields.Add(dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                    //Column Names for all the field names are been generated
                }

                liInputModifiedMappingFields = new List<int>();
                liMappingFieldList = new List<string>();
                diInputMappingFieldsModified = new Dictionary<string, string>();
                // The columns for <<Insert Table>> come from the FIELD_ID values in
                // INPUT_PROPERTIES when that table has rows. Otherwise they come from the workflow
                // mail mapping for the team, stages and response in INPUT_MAIN. If
                // GetMessageMapFields fails for the ids, no error is raised and the column map
                // stays empty.
                if (oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count; i++)
                    {
                        // Non-numeric FIELD_ID values are skipped and duplicates are added once,
                        // so the values 5, 5, x, 7 give [5, 7].
                        if (int.TryParse(oDsInput.Tables["INPUT_PROPERTIES"].Rows[i]["FIELD_ID"].ToString(), out iTempNumber) && !liInputModifiedMappingFields.Contains(iTempNumber))
                        {
                            liInputModifiedMappingFields.Add(iTempNumber);
                        }
                    }

                    //Get the Display Names(with UDT information) of input fields
                    if (GetMessageMapFields<int>(iObjectType, liInputModifiedMappingFields.ToArray(), ref dsInputMappingFieldsModified) == CEnumerator.ReturnCode.Success)
                    {
                        if (dsInputMappingFieldsModified != null && dsInputMappingFieldsModified.Tables.Contains("MAIL_MAP_FIELDS"))
                        {
                            // Every distinct FIELD_ID must come back as exactly one mapping row.
                            // With [5, 7] and one returned row, the call fails with the strings
                            // put back.
                            if (liInputModifiedMappingFields.Count != dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows.Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 56, null, 1));
                                sRC = CEnumerator.ReturnCode.Failure;
                                sTempMsg.CopyTo(sMsg, 0);
                                return sRC;
                            }

                            diInputMappingFieldsModified = new Dictionary<string, string>();
                            for (int i = 0; i < dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows.Count; i++)
                            {
                                if (!diInputMappingFieldsModified.ContainsKey(dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString()))
                                {
                                    // This maps FIELD_NAME to FIELD_NAME_DISPLAY, keeping the
                                    // first display name when a FIELD_NAME repeats. The map later
                                    // renames the table's columns, and liMappingFieldList supplies
                                    // the field names for the table queries.
                                    diInputMappingFieldsModified.Add(dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString(), dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME_DISPLAY"].ToString());

                                    if (!liMappingFieldList.Contains(dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString()))
                                    {
                                        liMappingFieldList.Add(dsInputMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                else if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iWorkFlowTeamId) &&
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageId) &&
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestinationStageId) &&
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString(), out iResponse) &&
                        GetMailMappingDetails(ref dsMappingFieldsModified, iWorkFlowTeamId, iObjectType, iSourceStageId, iDestinationStageId, iResponse, 0) == CEnumerator.ReturnCode.Success)
                {
                    // This branch is reached when INPUT_PROPERTIES is empty, all four INPUT_MAIN
                    // ids parse and GetMailMappingDetails succeeds. The && chain stops at the
                    // first failed TryParse, which leaves 0 in that id and -1 in the ids after it.
                    // At least two tables must come back, one of them named MAIL_MAP_FIELDS.
                    if (dsMappingFieldsModified != null && dsMappingFieldsModified.Tables.Count > 1 && dsMappingFieldsModified.Tables.Contains("MAIL_MAP_FIELDS"))
                    {
                        for (int i = 0; i < dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows.Count; i++)
                        {
                            if (!diInputMappingFieldsModified.ContainsKey(dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString()))
                            {
                                diInputMappingFieldsModified.Add(dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString(), dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME_DISPLAY"].ToString());

                                if (!liMappingFieldList.Contains(dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString()))
                                {
                                    liMappingFieldList.Add(dsMappingFieldsModified.Tables["MAIL_MAP_FIELDS"].Rows[i]["FIELD_NAME"].ToString());
                                }
                            }
                        }
                    }
                }

                // With no INPUT_OBJECTS rows nothing is queried, so no values, sender details or
                // table are filled in. Every tag is turned back into <<name>> at the end and the
                // call still returns Success.
                if (oDsInput.Tables["INPUT_OBJECTS"].Rows.Count > 0)
                {
                    liInputMappingFields = new List<string>();
                    liInputMappingFieldsModified = new List<string>();

                    for (int i = 0; i < oDsInput.Tables["INPUT_OBJECTS"].Rows.Count; i++)
                    {
                        // These resets are overwritten by int.TryParse, which writes 0 when a cell
                        // does not parse. An empty ROUTING_SUB_ID therefore reaches the queries as
                        // 0, not -1.
                        iObjectId = -1;
                        iRoutingId = -1;
                        iRoutingSubId = -1;

                        int.TryParse(oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["OBJECT_ID"].ToString(), out iObjectId);
                        int.TryParse(oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_ID"].ToString(), out iRoutingId);
                        int.TryParse(oDsInput.Tables["INPUT_OBJECTS"].Rows[i]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);

                        // The value queries are built only from the first object row for which
                        // MessageInterpreterQueries leaves liInputMappingFields non-empty. Later
                        // rows skip this call, and liAdditionalInfo is passed only here.
                        if (liMatchedFields.Count > 0 && liInputMappingFields.Count == 0)
                        {
                            MessageInterpreterQueries
                                    (
                                        ref oDsInput,
                                        ref liInputMappingFields,
                                        ref diMappedFields,
                                        liMatchedFields,
                                        iObjectType,
                                        iObjectId,
                                        iRecordId,
                                        iRoutingId,
                                        iRoutingSubId,
                                        iWorkFlowTeamId,
                                        iSourceStageId,
                                        iDestinationStageId,
                                        iResponse,
                                        liAdditionalInfo
                                    );
                        }

                        // The table queries run for every object row with the same
                        // liInputMappingFieldsModified list and diMappedFields dictionary. The
                        // non-short-circuit & evaluates both bools and gives the same result as
                        // &&.
                        if (liMappingFieldList.Count > 0 & blTable)
                        {
                            MessageInterpreterQueries
                                (
                                    ref oDsInput,
                                    ref liInputMappingFieldsModified,
                                    ref diMappedFields,
                                    liMappingFieldList,
                                    iObjectType,
                                    iObjectId,
                                    iRecordId,
                                    iRoutingId,
                                    iRoutingSubId,
                                    iWorkFlowTeamId,
                                    iSourceStageId,
                                    iDestinationStageId,
                                    iResponse,
                                    null
                                );
                        }
                    }

                    // The email is read from USER_MSTR.EXT_MAIL_ID for moBaton.iUserId. Both
                    // LOGGED IN USER and Sender's Name take moBaton.sUserName, and the tags are
                    // replaced in every string.
                    if (blLoggedInUser) //Actioned By placeholder In ENGLISH
                    {
                        sInterpretedBy = string.Empty;
                        dsUserDetails = new DataSet();
                        CSQLManager.MakeParm(ref dsUserDetails, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.IsEqual);
                        oDBManager.GetFieldValue<string>("USER_MSTR", "EXT_MAIL_ID", ref sInterpretedBy, dsUserDetails);

                        for (int i = 0; i < sMsg.Length; i++)
                        {
                            sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + "LOGGED IN USER" + "_#WRENCH_TAG_END#_", moBaton.sUserName);
                            sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + "Sender's Name" + "_#WRENCH_TAG_END#_", moBaton.sUserName);
                            sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + "Sender's Email Address" + "_#WRENCH_TAG_END#_", sInterpretedBy);
                        }
                    }

                    // GetData may return several tables. The first row of each non-empty table
                    // becomes one row of a single combined table, so three result tables with rows
                    // give a three-row table.
                    if (liInputMappingFieldsModified.Count > 0)
                    {
                        // Getting the data from the DB and converting the caption to be friendly string, to make <<TABLE>> message configured readable 
                        dsMapMsgFields = new DataSet();
                        dsMappingFields = oDBManager.GetData(liInputMappingFieldsModified, true);

                        if (dsMappingFields != null && dsMappingFields.Tables.Count > 0)
                        {
                            for (int i = 0; i < dsMappingFields.Tables.Count; i++)
                            {
                                // Only the first result table's schema is cloned. Later tables add
                                // their first rows into that schema through ImportRow.
                                if (dsMapMsgFields.Tables.Count < 1)
                                {
                                    dsMapMsgFields.Tables.Add(dsMappingFields.Tables[i].Clone());
                                }

                                if (dsMappingFields.Tables[i].Rows.Count > 0)
                                {
                                    dsMapMsgFields.Tables[0].ImportRow(dsMappingFields.Tables[i].Rows[0]);
                                }
                            }


                            if (dsMapMsgFields != null && dsMapMsgFields.Tables.Count > 0 && dsMapMsgFields.Tables[0].Rows.Count > 0)
                            {
                                // SL_NO is renumbered 1..n in row order, so rows from three
                                // objects get 1, 2 and 3 whatever values the queries returned.
                                // AcceptChanges then marks the rows unchanged.
                                if (dsMapMsgFields.Tables[0].Columns.Contains("SL_NO"))
                                {
                                    for (int k = 0; k < dsMapMsgFields.Tables[0].Rows.Count; k++)
                                    {
                                        dsMapMsgFields.Tables[0].Rows[k]["SL_NO"] = k + 1;
                                    }
                                    dsMapMsgFields.Tables[0].AcceptChanges();
                                }
                            }
                        }

                        dtTable = dsMapMsgFields.Tables[0].Copy();

                        // The map passed here is the FIELD_NAME to FIELD_NAME_DISPLAY one built
                        // from INPUT_PROPERTIES or from the mail mapping.
                        oTools.ChangeColumnName(ref dtTable, diInputMappingFieldsModified); //Display Name Convertion

                        sTableData = oTools.CreateHTMLTable(dtTable, true);

                        // The HTML table is followed by a div hidden with display:none that
                        // carries the visibleOnlyForExtMail class and an empty <allbutton>
                        // element.
                        sTableData += "<div class='visibleOnlyForExtMail' style='display:none;'>";

                        sTableData += "<allbutton></allbutton>";

                        sTableData += "</div>";

                        for (int i = 0; i < sMsg.Length; i++)
                        {
                            // Only the Insert Table tag is replaced. A plain <<Table>> placeholder
                            // sets blTable but is left for the later passes, which turn it back
                            // into <<Table>> unless a mapping row has that display name.
                            sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + "Insert Table" + "_#WRENCH_TAG_END#_", sTableData);
                        }
                    }
                    else if (blTable && liMappingFieldList.Count == 0)
                    {
                        // A table was requested but no column mapping was found, so the call fails
                        // with the strings put back. If columns were found but no table queries
                        // came back, the tag is instead left as <<Insert Table>>.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 56, null, 1));
                        sRC = CEnumerator.ReturnCode.Failure;
                        sTempMsg.CopyTo(sMsg, 0);
                        return sRC;
                    }


                    //Replacing placeholders starts
                    if (liInputMappingFields.Count > 0)
                    {
                        // The variable now holds the queried values, whose column captions are
                        // matched against FIELD_NAME. liInputMappingFields can only be non-empty
                        // if liMatchedFields was, which needs MAIL_MAP_FIELDS to exist, so
                        // indexing that table by name below finds it.
                        dsInputMappingFieldsModified = oDBManager.GetData(liInputMappingFields, true);

                        if (dsInputMappingFields != null && dsInputMappingFields.Tables.Count > 0 && !dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Columns.Contains("FIELD_VALUE"))
                        {
                            dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Columns.Add("FIELD_VALUE");
                        }

                        if (dsInputMappingFieldsModified != null && dsInputMappingFieldsModified.Tables.Count > 0 && dsInputMappingFieldsModified.Tables[0].Rows.Count > 0)
                        {
                            // For each result column, the first map row whose FIELD_NAME equals
                            // the caption takes that column's value from the first result row.
                            // When FIELD_NAME contains a bracket, it must equal "[caption]"
                            // instead, so caption Status fills the row named [Status]. Rows whose
                            // FIELD_NAME is a key in diMappedFields take the dictionary value
                            // instead.
                            for (int i = 0; i < dsInputMappingFieldsModified.Tables[0].Columns.Count; i++)
                            {
                                for (int k = 0; k < dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows.Count; k++)
                                {
                                    if (diMappedFields != null && diMappedFields.ContainsKey(dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_NAME"].ToString()))
                                    {
                                        dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_VALUE"] = diMappedFields[dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_NAME"].ToString()].ToString();
                                    }
                                    else
                                    {
                                        if (dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_NAME"].ToString().Contains("["))
                                        {
                                            if (dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_NAME"].ToString() == "[" + dsInputMappingFieldsModified.Tables[0].Columns[i].Caption + "]")
                                            {
                                                dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_VALUE"] = dsInputMappingFieldsModified.Tables[0].Rows[0][i].ToString();
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_NAME"].ToString() == dsInputMappingFieldsModified.Tables[0].Columns[i].Caption)
                                            {
                                                dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].Rows[k]["FIELD_VALUE"] = dsInputMappingFieldsModified.Tables[0].Rows[0][i].ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                            // The second pass over the tags matches each tag's text
                            // case-insensitively against FIELD_NAME_DISPLAY or
                            // FIELD_NAME_DISPLAY_ENGLISH. Tags hold names as written in the
                            // message, not FIELD_NAME.
                            iSTART = -1;
                        iEND = -1;
                        for (int i = 0; i < sMsg.Length; i++)
                        {
                            iSTART = sMsg[i].IndexOf("_#WRENCH_TAG_START#_");
                            iEND = sMsg[i].IndexOf("_#WRENCH_TAG_END#_");

                            if (iSTART == -1 && iEND == -1)
                            {
                                continue;
                            }

                            while (blFlag)
                            {
                                // 20 is the length of _#WRENCH_TAG_START#_. For the name Id tagged
                                // at index 0, iEND is 22, so the length is 22 - 0 - 20 = 2.
                                sTempFieldNameDisplay = sMsg[i].Substring(iSTART + 20, iEND - iSTART - 20);

                                var rows = dsInputMappingFields.Tables["MAIL_MAP_FIELDS"].AsEnumerable().Where(row => row.Field<string>("FIELD_NAME_DISPLAY").ToString().ToUpper() == sTempFieldNameDisplay.ToUpper() || row.Field<string>("FIELD_NAME_DISPLAY_ENGLISH").ToString().ToUpper() == sTempFieldNameDisplay.ToUpper()).Select(row => row.Field<string>("FIELD_VALUE"));

                                List<string> values = rows.ToList();

                                // Check if any rows were returned.
                                if (values != null && values.Count > 0)
                                {
                                    // The first matching value replaces every copy of this tag in
                                    // the string. A matched row whose FIELD_VALUE was never set
                                    // yields null, and String.Replace with a null replacement
                                    // deletes the tag from the text.
                                    sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_", values.FirstOrDefault());
                                }
                                else
                                {
                                    // Putting <<name>> back also removes this tag's markers, so
                                    // the next IndexOf finds a different tag and the loop moves
                                    // on.
                                    sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_", "<<" + sTempFieldNameDisplay + ">>");
                                }

                                iSTART = sMsg[i].IndexOf("_#WRENCH_TAG_START#_");

                                if (iSTART == -1)
                                {
                                    break;
                                }

                                iEND = sMsg[i].IndexOf("_#WRENCH_TAG_END#_");

                                if (iEND == -1)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Any tag not replaced above is turned back into <<name>>, for example every tag
                // when INPUT_OBJECTS is empty, or Insert Table when no table rows were queried.
                for (int i = 0; i < sMsg.Length; i++)
                {
                    sMsg[i] = sMsg[i].Replace("_#WRENCH_TAG_START#_", "<<").Replace("_#WRENCH_TAG_END#_", ">>");
                }

                sRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception message is reported under FMG code 1. sMsg is not copied back from
                // sTempMsg here, so it keeps whatever replacements were made before the exception.
                sRC = CEnumerator.ReturnCode.Failure;
                liErrors = new List<string>();
                liErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FMG, 1, liErrors, 1));
            }
            finally
            {
                // Because this is in finally, the end trace also runs for the early returns inside
                // the try block.
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oTrace = null;
                oDBManager = null;
                oTools = null;
                dsInputMappingFields = null;
                liMatchedFields = null;
                liErrors = null;
                liMappingFieldList = null;
                dsMappingFields = null;
                liInputMappingFieldsModified = null;
                dsMappingFields = null;
                dsInputMappingFields = null;
                liInputMappingFieldsModified = null;
                sTempMsg = null;
            }

            return sRC;
        }
    }
}
