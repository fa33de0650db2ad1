/*
 * Fills mail templates with record data and builds the SQL those templates need.
 * MailMessageInterpreter rewrites content lines in place: it expands the table marker, turns each
 * <<name>> placeholder into an internal tag, looks the names up in the MAIL_MAP_FIELDS map through
 * GetMessageMapFields, and runs the queries from MessageInterpreterQueries. It then swaps the tags
 * for values, or back to <<name>> when no value matches. MailMessageInterpreterQueries builds the
 * one request-for-information query, GetLinkConfiguredDetails loads link settings for an object
 * type, and GetTransmittalAccessQuery returns a per-user access filter. Every method logs failures
 * to moBaton.Messages instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Replaces placeholders in liMailContent with data for the first object in
        /// oMailHeader.OBJECT_ID and returns SUCCESS, or ERROR after logging a message. The list is
        /// changed in place, so callers read the result from liMailContent. liAdditionalInfo is
        /// only passed on to MessageInterpreterQueries.
        /// </summary>
        public CEnumerator.ReturnCode MailMessageInterpreter(ref List<string> liMailContent, MailHeader oMailHeader, HTMLTableDetails oHTMLTableDetails, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.ERROR;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CTools oTools = new CTools(ref moBaton);
            CMail oMail = new CMail(ref moBaton);
            DataSet oDs = new DataSet();
            DataSet oDsFieldCnvt = new DataSet();
            DataSet oDsData = null;
            DataSet oDsFieldNames = null;
            List<string> liMessageFiledNames = null;
            List<string> liErrorMsg = null;
            List<string> oQueries = null;
            List<string> liValues = null;
            List<string> liSQLInputs = null;
            List<string> liQueryFiledNames = new List<string>();
            Dictionary<string, string> dictFieldNameValue = null;
            string sTempFieldNameDisplay = string.Empty;
            string sUserName = string.Empty;
            // Holds a copy of the content taken after table expansion and before any placeholder
            // is tagged; the error paths append it to liMailContent.
            List<string> liContent = new List<string>();
            // bFlag is never set to false, so both while loops below end only through break.
            bool bFlag = true;
            bool bHasLoginUserField = false;
            int iStartPos = -1;
            int iEndPos = -1;
            int iObjectType = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDbMgr = new CDBManager(ref moBaton);

                CEnumerator.Objects objTypeEnum;

                iObjectType = (int)oMailHeader.OBJECT_TYPE;
                // The header's object type must be a defined CEnumerator.Objects member; otherwise
                // message 2 is logged and ERROR is returned before any content is touched.
                if (!Enum.TryParse(iObjectType.ToString(), out objTypeEnum) || !Enum.IsDefined(typeof(CEnumerator.Objects), objTypeEnum))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
                    return iReturnCode;
                }

                // Table markers are expanded first, so the later scan for << and >> no longer sees
                // "<<Insert Table>>" as a field. Each line that holds the marker gets a freshly
                // built table from oHTMLTableDetails.
                for (int iCount = 0; iCount < liMailContent.Count; iCount++)
                {
                    if (liMailContent[iCount].Contains("<<Insert Table>>"))
                    {
                        string sTableContent = string.Empty;
                        oMail.GetMailMessageHTMLTable(oHTMLTableDetails, ref sTableContent);
                        liMailContent[iCount] = liMailContent[iCount].Replace("<<Insert Table>>", sTableContent);
                    }
                }

                liContent.AddRange(liMailContent);

                liMessageFiledNames = new List<string>();
                for (int iCount = 0; iCount < liMailContent.Count; iCount++)
                {
                    // Each line is scanned placeholder by placeholder. A found placeholder is
                    // renamed to the internal tag form, so the next IndexOf("<<") moves on to the
                    // following one.
                    iStartPos = liMailContent[iCount].IndexOf("<<");
                    iEndPos = liMailContent[iCount].IndexOf(">>");
                    while (bFlag)
                    {
                        if (iStartPos != -1)
                        {
                            // This also catches a "<<" with no ">>" at all, since iEndPos is then
                            // -1 and smaller than any found start.
                            if (iStartPos > iEndPos)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 56), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
                                liMailContent.AddRange(liContent);
                                return iReturnCode;
                            }
                            // Takes the text between the markers: in "Hi <<NAME>>" start is 3 and
                            // end is 9, so Substring(5, 4) gives "NAME".
                            liMessageFiledNames.Add(liMailContent[iCount].Substring(iStartPos + 2, iEndPos - iStartPos - 2));
                            sTempFieldNameDisplay = liMailContent[iCount].Substring(iStartPos + 2, iEndPos - iStartPos - 2);

                            // Replace changes every copy of this placeholder in the line at once,
                            // so a name repeated on one line is recorded once. Names repeated on
                            // other lines are recorded again and removed below.
                            liMailContent[iCount] = liMailContent[iCount].Replace("<<" + sTempFieldNameDisplay + ">>", "_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_");
                            iStartPos = liMailContent[iCount].IndexOf("<<");
                            // The loop goes on only if the rewritten line still has both a "<<"
                            // and a ">>"; a line with just one of them stops being scanned.
                            if (iStartPos != -1)
                            {
                                iEndPos = liMailContent[iCount].IndexOf(">>");
                                if (iEndPos != -1)
                                {
                                    continue;
                                }
                            }
                        }
                        break;
                    }
                }

                liSQLInputs = new List<string>();
                liValues = new List<string>();
                for (int iCount = 0; iCount < liMessageFiledNames.Count; iCount++)
                {
                    // Every distinct name except "LOGGED IN USER" is wrapped in the
                    // "*_NCS_SINGLE_QUOTES_*" marker on both sides before the map lookup. The
                    // duplicate check compares wrapped forms, so two names differing only in case
                    // both go through.
                    if ((liMessageFiledNames[iCount] != "LOGGED IN USER") && (!liSQLInputs.Contains("*_NCS_SINGLE_QUOTES_*" + liMessageFiledNames[iCount] + "*_NCS_SINGLE_QUOTES_*")))
                    {
                        liSQLInputs.Add("*_NCS_SINGLE_QUOTES_*" + liMessageFiledNames[iCount] + "*_NCS_SINGLE_QUOTES_*");
                    }
                    else if (liMessageFiledNames[iCount] == "LOGGED IN USER")
                    {
                        // The logged-in user is filled from the user table below, not from the
                        // field map.
                        bHasLoginUserField = true;
                    }
                }
                if (liSQLInputs.Count > 0)
                {
                    // A failed map lookup logs message 56, appends the saved copy to liMailContent
                    // and returns ERROR.
                    if (GetMessageMapFields<string>((int)objTypeEnum, liSQLInputs.ToArray(), ref oDs) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 56), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
                        iReturnCode = CEnumerator.ReturnCode.ERROR;
                        liMailContent.AddRange(liContent);
                        return iReturnCode;
                    }
                    if ((oDs != null) && (oDs.Tables.Count > 0) && oDs.Tables.Contains("MAIL_MAP_FIELDS"))
                    {
                        // Collects the distinct FIELD_NAME values of the matched map rows; these
                        // are the columns the data queries must return.
                        for (int iCount = 0; iCount < oDs.Tables["MAIL_MAP_FIELDS"].Rows.Count; iCount++)
                        {
                            if (!liValues.Contains(oDs.Tables["MAIL_MAP_FIELDS"].Rows[iCount]["FIELD_NAME"].ToString()))
                            {
                                liValues.Add(oDs.Tables["MAIL_MAP_FIELDS"].Rows[iCount]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                }

                oQueries = new List<string>();
                // Queries are built only when at least one mapped field exists and the header
                // carries an object id; only OBJECT_ID[0] is used.
                if (liValues != null && liValues.Count > 0 && oMailHeader.OBJECT_ID != null && oMailHeader.OBJECT_ID.Count > 0)
                {
                    MessageInterpreterQueries(ref oDsFieldCnvt, ref oQueries, ref dictFieldNameValue, liValues, iObjectType, oMailHeader.OBJECT_ID[0], moBaton.iServerId, 0, 0, -1, 0, 0, -1, liAdditionalInfo);
                }
                if (bHasLoginUserField)
                {
                    oDsFieldNames = new DataSet();

                    // Looks up USER_NAME in USER_MSTR for the row whose LOGIN_NAME equals the
                    // session login name.
                    CSQLManager.MakeParm(ref oDsFieldNames, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDbMgr.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, oDsFieldNames) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // If the lookup fails or gives an empty name, the tag stays and is turned
                        // back into "<<LOGGED IN USER>>" by the final loop.
                        if (sUserName.Length > 0)
                        {
                            for (int iCount = 0; iCount < liMailContent.Count; iCount++)
                            {
                                liMailContent[iCount] = liMailContent[iCount].Replace("_#WRENCH_TAG_START#_" + "LOGGED IN USER" + "_#WRENCH_TAG_END#_", sUserName);
                            }
                        }
                    }
                }

                // Without queries the value pass is skipped, and the final loop restores every tag
                // to its <<name>> form.
                if (oQueries.Count > 0)
                {
                    oDsData = oDbMgr.GetData(oQueries, true);
                    if (oDs != null && oDs.Tables.Count > 0)
                    {
                        // Adds a FIELD_VALUE column to the map table when missing, to carry each
                        // field's resolved value into the replacement pass. This indexes
                        // MAIL_MAP_FIELDS by name, so the table must exist whenever queries were
                        // built.
                        if (!oDs.Tables["MAIL_MAP_FIELDS"].Columns.Contains("FIELD_VALUE"))
                        {
                            oDs.Tables["MAIL_MAP_FIELDS"].Columns.Add("FIELD_VALUE");
                        }
                    }
                    // Only the first row of the first result table is read, so each field takes
                    // one value.
                    if ((oDsData != null) && (oDsData.Tables.Count > 0) && oDsData.Tables[0].Rows.Count > 0)
                    {
                        for (int iColCount = 0; iColCount < oDsData.Tables[0].Columns.Count; iColCount++)
                        {
                            for (int iMailCount = 0; iMailCount < oDs.Tables["MAIL_MAP_FIELDS"].Rows.Count; iMailCount++)
                            {
                                // A value from dictFieldNameValue, filled by
                                // MessageInterpreterQueries, wins over query columns. Otherwise a
                                // bracketed name such as "[Due Date]" matches the column captioned
                                // "Due Date", and a plain name must equal the caption exactly.
                                if ((dictFieldNameValue != null) && dictFieldNameValue.ContainsKey(oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_NAME"].ToString()))
                                {
                                    oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_VALUE"] = dictFieldNameValue[oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_NAME"].ToString()];
                                }
                                else if ((oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_NAME"].ToString()).Contains('['))
                                {
                                    if (oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_NAME"].ToString() == "[" + oDsData.Tables[0].Columns[iColCount].Caption + "]")
                                    {
                                        oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_VALUE"] = oDsData.Tables[0].Rows[0][iColCount].ToString();
                                        // After a match the inner loop stops, so each column fills
                                        // at most the first map row whose name matches it.
                                        break;
                                    }
                                }
                                else if (oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_NAME"].ToString() == oDsData.Tables[0].Columns[iColCount].Caption)
                                {
                                    oDs.Tables["MAIL_MAP_FIELDS"].Rows[iMailCount]["FIELD_VALUE"] = oDsData.Tables[0].Rows[0][iColCount].ToString();
                                    break;
                                }

                            }
                        }
                    }

                    iStartPos = -1;
                    iEndPos = -1;
                    for (int iCount = 0; iCount < liMailContent.Count; iCount++)
                    {
                        // Second scan, over the internal tags that the first scan created.
                        iStartPos = liMailContent[iCount].IndexOf("_#WRENCH_TAG_START#_");
                        iEndPos = liMailContent[iCount].IndexOf("_#WRENCH_TAG_END#_");
                        while (bFlag)
                        {
                            if (iStartPos != -1 || iEndPos != -1)
                            {
                                // The start tag is 20 characters long: for
                                // "_#WRENCH_TAG_START#_NAME_#WRENCH_TAG_END#_" start is 0 and end
                                // is 24, so Substring(20, 4) gives "NAME".
                                sTempFieldNameDisplay = liMailContent[iCount].Substring(iStartPos + 20, iEndPos - iStartPos - 20);

                                // The placeholder text is compared, ignoring case, with both the
                                // display name and its English form, so a template may use either.
                                // The first matching row's value is used. A matched row with no
                                // value gives null, and Replace with null removes the tag, leaving
                                // empty text.
                                List<string> value = oDs.Tables["MAIL_MAP_FIELDS"].AsEnumerable().Where(row => row.Field<string>("FIELD_NAME_DISPLAY").ToString().ToUpper() == sTempFieldNameDisplay.ToUpper() || row.Field<string>("FIELD_NAME_DISPLAY_ENGLISH").ToString().ToUpper() == sTempFieldNameDisplay.ToUpper()).Select(row => row.Field<string>("FIELD_VALUE")).ToList();
                                if (value != null && value.Count > 0)
                                {
                                    liMailContent[iCount] = liMailContent[iCount].Replace("_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_", value[0]);
                                }
                                else
                                {
                                    // Unmatched placeholders go back to <<name>> at once, which
                                    // also keeps the next IndexOf from finding the same tag again.
                                    liMailContent[iCount] = liMailContent[iCount].Replace("_#WRENCH_TAG_START#_" + sTempFieldNameDisplay + "_#WRENCH_TAG_END#_", "<<" + sTempFieldNameDisplay + ">>");
                                }

                                iStartPos = liMailContent[iCount].IndexOf("_#WRENCH_TAG_START#_");
                                if (iStartPos != -1)
                                {
                                    iEndPos = liMailContent[iCount].IndexOf("_#WRENCH_TAG_END#_");
                                    if (iEndPos != -1)
                                    {
                                        continue;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                // Turns any tag still left, such as those skipped when no queries ran, back into
                // the << >> form the template used.
                for (int iCount = 0; iCount < liMailContent.Count; iCount++)
                {
                    liMailContent[iCount] = liMailContent[iCount].Replace("_#WRENCH_TAG_START#_", "<<").Replace("_#WRENCH_TAG_END#_", ">>");
                }

                iReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception excp)
            {
                iReturnCode = CEnumerator.ReturnCode.ERROR;
                liErrorMsg = new List<string>();
                liErrorMsg.Add(excp.Message);
                // Any exception becomes ERROR plus message 1 carrying the exception text;
                // liMailContent may then hold partly replaced lines.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 1, liErrorMsg), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDbMgr = null;
                oDs = null;
                liMessageFiledNames = null;
                liErrorMsg = null;
                oDsData = null;
                liContent = null;
            }
            return iReturnCode;
        }
        /// <summary>
        /// Builds the SQL that gets mail field values for request-for-information operations and
        /// stores it in sQuery. Returns SUCCESS only when a query was added, NO_DATA when no mapped
        /// fields or an unknown operation is found, and otherwise the ERROR code it starts with.
        /// </summary>
        public CEnumerator.ReturnCode MailMessageInterpreterQueries(List<string> liFieldNamesDesc, List<string> liMsgContentFields, MailHeader oMailHeader, ref List<string> sQuery, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.ERROR;
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
            CEnumerator.Objects objTypeEnum;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> liErrorMsg = null;
            List<string> liArgsList = null;
            DataSet oDsLoggedUser = null;
            DataTable dtWeblink = new DataTable();
            int[] oIntObjects;
            string sQueryText = string.Empty;
            string sGetRTDs = string.Empty;
            string sGetResponseFromEmail = string.Empty;
            string sGetRelatedDocuments = string.Empty;
            string sGetRFA_Details = string.Empty;
            string sGetBidSubmissionDetail = string.Empty;
            string sGetPriceRequestDetail = string.Empty;
            string sGetIPMs = string.Empty;
            string sGetProjectAndDCDetails = string.Empty;
            string sGetObjectDetails = string.Empty;
            string sGetComponentDetails = string.Empty;
            string sInternalWebLink = string.Empty;
            string sExternalWebLink = string.Empty;
            string sGetActionItems = string.Empty;
            string sGetTransmittalDetails = string.Empty;
            string sGetOriginatorNameProcesssed = string.Empty;
            string sEMailAddress = string.Empty;
            string sLoggedUserName = string.Empty;
            DataSet oDs = new DataSet();
            List<string> liRequiredMailFields = new List<string>();
            int iObjectType = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // A null sQuery gets a new list so that Add cannot fail. When mapped fields exist,
                // a new list replaces whatever the caller passed in.
                if (sQuery == null)
                {
                    sQuery = new List<string>();
                }

                iObjectType = (int)oMailHeader.OBJECT_TYPE;
                if (!Enum.TryParse(iObjectType.ToString(), out objTypeEnum))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
                    return iReturnCode;
                }

                liRequiredMailFields = new List<string>();
                if (liFieldNamesDesc.Count > 0)
                {
                    // Unlike MailMessageInterpreter, these names go to GetMessageMapFields as
                    // given, with no quote markers added.
                    if (GetMessageMapFields<string>((int)objTypeEnum, liFieldNamesDesc.ToArray(), ref oDs) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 56), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
                        iReturnCode = CEnumerator.ReturnCode.ERROR;
                        return iReturnCode;
                    }
                    if ((oDs != null) && (oDs.Tables.Count > 0) && oDs.Tables.Contains("MAIL_MAP_FIELDS"))
                    {
                        // The query selects by FIELD_NAME_DESC, so the distinct descriptions of
                        // the matched map rows make up the required column list.
                        liRequiredMailFields = oDs.Tables["MAIL_MAP_FIELDS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME_DESC")).Distinct().ToList();
                    }
                }

                if (liMsgContentFields.Contains("INTERNAL_WEB_LINK") || liMsgContentFields.Contains("EXTERNAL_WEB_LINK"))
                {
                    // Web links are generated only for tagged items, components and INFOEXP
                    // objects, and only when the content asks for either link. Other types pass
                    // empty link strings into the query.
                    if (objTypeEnum == CEnumerator.Objects.TAGGED || objTypeEnum == CEnumerator.Objects.COMPONENT || objTypeEnum == CEnumerator.Objects.INFOEXP)
                    {
                        // Only the first object id is used; an empty OBJECT_ID list would throw
                        // here and end in the catch.
                        oIntObjects = new int[1] { oMailHeader.OBJECT_ID[0] };
                        if (GenerateWebLink(oIntObjects, objTypeEnum, ref dtWeblink, liAdditionalInfo) == CEnumerator.ReturnCode.SUCCESS && dtWeblink != null && dtWeblink.Rows.Count > 0)
                        {
                            sInternalWebLink = dtWeblink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalWebLink = dtWeblink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                        }
                    }
                }

                if (liMsgContentFields.Contains("LOGGED_IN_USER"))
                {
                    CDBManager oDbMgr = new CDBManager(ref moBaton);
                    oDsLoggedUser = new DataSet();
                    CSQLManager.MakeParm(ref oDsLoggedUser, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    oDbMgr.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLoggedUserName, oDsLoggedUser);
                }

                if (liRequiredMailFields.Count > 0)
                {
                    sQuery = new List<string>();

                    switch (oMailHeader.OPERATION_ID)
                    {
                        // For these operations no query is built, so sQueryText stays empty and
                        // the return code keeps its starting value.
                        case (int)CEnumerator.Mail.MailOperationList.COMPONENT_PRICELIST:
                        case (int)CEnumerator.Mail.MailOperationList.COMPONENT_BOM:
                        case (int)CEnumerator.Mail.MailOperationList.COMPONENT_EFL:
                        case (int)CEnumerator.Mail.MailOperationList.DOCUMENT_ATTACHMENT:
                        case (int)CEnumerator.Mail.MailOperationList.ACTION_ITEM_STATUS_CHANGE:
                        case (int)CEnumerator.Mail.MailOperationList.ACTION_ITEM_COMPLETION:
                        case (int)CEnumerator.Mail.MailOperationList.ACTION_ITEM_DELETE:
                        case (int)CEnumerator.Mail.MailOperationList.WORKFLOW_ITEM_STATUS_CHANGE:
                            break;
                        case (int)CEnumerator.Mail.MailOperationList.REQUEST_FOR_INFORMATION:
                            switch (oMailHeader.SUB_OPERATION_ID)
                            {
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_BLOCK_SCOPE:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_BID_SUBMISSION:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_PRICING_REQUEST:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_PRICING_RESPONSE:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_INVOICE_AUTHORIZATION_FOR_PAYMENT:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_INVOICE_AUTHORIZATION_FOR_PAYMENT_NOTIFICATION:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_INVOICE_PAYMENT_APPROVED:
                                case (int)CEnumerator.RequestForInformation.MailSubOperations.RFI_PRICING_CC_REQUEST:
                                    // Arguments for SQL 327, in order: comma-joined required
                                    // fields, object id, internal link, external link.
                                    // FilterFields then narrows the statement to the fields named
                                    // in liMsgContentFields.
                                    liArgsList = new List<string>();
                                    liArgsList.Add(string.Join(",", liRequiredMailFields));
                                    liArgsList.Add(oMailHeader.OBJECT_ID[0].ToString());
                                    liArgsList.Add(sInternalWebLink);
                                    liArgsList.Add(sExternalWebLink);
                                    sQueryText = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAL, 327, liArgsList), string.Join(",", liMsgContentFields.ToArray()));
                                    break;
                            }
                            break;
                        default:
                            iReturnCode = CEnumerator.ReturnCode.NO_DATA;
                            break;
                    }
                }
                else
                {
                    iReturnCode = CEnumerator.ReturnCode.NO_DATA;
                }

                // Only a non-empty query is appended, and only then does the method report
                // SUCCESS.
                if (sQueryText.Length > 0)
                {
                    sQuery.Add(sQueryText);
                    iReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception excp)
            {
                iReturnCode = CEnumerator.ReturnCode.ERROR;
                liErrorMsg = new List<string>();
                liErrorMsg.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 1, liErrorMsg), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                liErrorMsg = null;
            }
            return iReturnCode;
        }
        /// <summary>
        /// Loads link configuration rows for an object type into oDsLinkConfigurationDtls using SQL
        /// 362. Returns SUCCESS only when the first table has at least one row; an empty result
        /// returns ERROR without logging any message.
        /// </summary>
        public CEnumerator.ReturnCode GetLinkConfiguredDetails(int iObjectType, ref DataSet oDsLinkConfigurationDtls)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            List<string> liError = new List<string>();
            List<string> liQueries = new List<string>();
            List<string> liSQLInputs = new List<string>();
            CTools oTools = null;

            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.ERROR;
            try
            {
                oDbMgr = new CDBManager(ref moBaton);

                liQueries = new List<string>();
                liSQLInputs = new List<string>();
                oTools = new CTools(ref moBaton);
                liSQLInputs.Add(iObjectType.ToString());
                // The second SQL argument is the DESCRIPTION column name for the session language,
                // so the query reads descriptions in the user's language.
                liSQLInputs.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));

                liQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAL, 362, liSQLInputs));
                // The caller's DataSet is always replaced, so on failure it is empty or holds
                // whatever GetData returned.
                oDsLinkConfigurationDtls = new DataSet();

                if (liQueries.Count > 0)
                {
                    oDsLinkConfigurationDtls = oDbMgr.GetData(liQueries, false);
                }

                if (oDsLinkConfigurationDtls != null && oDsLinkConfigurationDtls.Tables.Count > 0 && oDsLinkConfigurationDtls.Tables[0].Rows.Count > 0)
                {
                    iReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                liError = new List<string>();
                liError.Add(ex.Message);
                // Errors here are logged under the URL module, not MAL.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.URL, 1, liError), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                liError = null;
                liSQLInputs = null;
                liQueries = null;
            }
            return iReturnCode;
        }
        /// <summary>
        /// Returns in sAccessQuery a filter query that limits transmittal or attachment records to
        /// the current user, built from SQL 380.
        /// </summary>
        public CEnumerator.ReturnCode GetTransmittalAccessQuery(int iObjectType, ref string sAccessQuery)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> liSQLInputs = null;
            List<string> liError = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.ERROR;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The ADMIN login returns SUCCESS and leaves sAccessQuery as the caller passed it.
                if (moBaton.msLoginName == "ADMIN")
                {
                    return CEnumerator.ReturnCode.SUCCESS;
                }

                CDBManager oDbMgr = new CDBManager(ref moBaton);

                // Transmittal objects pass the user id with "TRANSMITTAL_MST", and attachments
                // pass it with "TM"; SQL 380 takes these two inputs in that order.
                if (iObjectType == (int)CEnumerator.Objects.TM_TE)
                {
                    liSQLInputs = new List<string>();
                    liSQLInputs.Add(moBaton.iUserId.ToString());
                    liSQLInputs.Add("TRANSMITTAL_MST");
                }
                else if (iObjectType == (int)CEnumerator.Objects.ATTACHMENT)
                {
                    liSQLInputs = new List<string>();
                    liSQLInputs.Add(moBaton.iUserId.ToString());
                    liSQLInputs.Add("TM");
                }
                else
                {
                    // Any other object type also returns SUCCESS with sAccessQuery untouched.
                    return CEnumerator.ReturnCode.SUCCESS;
                }

                sAccessQuery = CSQLManager.GetSQL(CEnumerator.Modules.MAL, 380, liSQLInputs);

                iReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                liError = new List<string>();
                liError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAL, 1, liError), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                liSQLInputs = null;
            }
            return iReturnCode;
        }
    }
}
