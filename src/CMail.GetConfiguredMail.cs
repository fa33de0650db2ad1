/*
 * Builds the subject and HTML body of a configured notification mail for one business object and
 * returns them through the two ref strings. A switch on the object type loads the template text
 * and fills some placeholders directly. It may also queue one SQL statement for a data table and
 * pick the id, type and sub-ids used for web links. After the switch, any queued statement is run,
 * its rows are turned into an HTML table, and the whole text passes through
 * CUtility.MessageInterpreter. The table is then put back in through a sentinel token. Errors are
 * caught, logged to moBaton.Messages and reported as Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMail
    {

        /// <summary>
        /// sSubject and sMessage are both input and output. If the object type matches no case, or
        /// no template row is found, the caller's own text still goes through MessageInterpreter
        /// and comes back interpreted. diAdditionalInfo holds keyed lists whose first element is
        /// read by value (Role, Operation, User, SubOperations, VENDOR_STATUS, USER_PWD). Some keys
        /// are also passed on whole (VENDOR_ORIGIN_ID, ORIGIN_TYPE) or checked for membership
        /// (OMITED_TAGS).
        /// </summary>
        public CEnumerator.ReturnCode GetConfiguredMail(int iMailTemplateId, CEnumerator.Objects eObjectType, int iObjectId, List<int> liSubObjectId, ref string sSubject, ref string sMessage, Dictionary<string, List<string>> diAdditionalInfo = null)
        {
            // Created before the try so the finally block can always log the Exit that pairs with
            // the Enter logged inside the try.
            CDiagnostics oDiag                         = new CDiagnostics(ref moBaton);
            CDBManager oSQLWrapper                     = null;
            CUtility oUtility                          = null;
            CTools oTools                              = null;
            List<string> liMessage                     = new List<string>();
            List<string> liSQLs                        = new List<string>();
            List<string> liParameters                  = new List<string>();
            List<string> liData                        = new List<string>();

            // Starts as Failure and only becomes Successfull as the last step of the try, so any
            // exception leaves Failure in place.
            CEnumerator.ReturnCode eRetVal             = CEnumerator.ReturnCode.Failure;
            DataSet odataSetLabelAndLookups            = null;
            DataSet odataSetMailTemplate               = null;

            // Index 0 carries the subject and index 1 the message into and out of
            // MessageInterpreter.
            string[] sParam                         = new string[2];
            string sFieldNames                         = string.Empty;
            string sParamValues                        = string.Empty;

            // -1 means no signature file; the check below treats only ids above zero as a real
            // file.
            int iSignatureFileId                       = -1;
            DataSet odataSetIssueCriteria              = null;
            // Stays -1 unless the correspondence lookup fills it; it is a decimal because that is
            // the type the lookup writes into, and it is narrowed to int afterwards.
            decimal dCorrespondenceId                  = decimal.MinusOne;
            string sWebAccessURL                       = string.Empty;
            // Set only in the Bid_Schedule, Bid_Issue_Request and Addendums paths. It gates the
            // web-link fill after the switch, so the other cases build their table without links
            // being written in.
            bool blDataTableOrderBy                    = false;

            // Object id handed to MessageInterpreter. Depending on the case it is the passed
            // object id, a correspondence id, or the first sub-object id.
            int iObjectIdMail                          = -1;
            // Ids whose web links are generated; stays empty for cases that never set it.
            List<int> liSubObjectIdForMail             = new List<int>();
            // Object type used only for web-link generation. It can differ from eObjectType, which
            // is what MessageInterpreter receives: Addendums sets NotSet here and Document always
            // sets Document.
            CEnumerator.Objects eObjectTypeForMail     = CEnumerator.Objects.Unknown;
            // Extra tag values passed to MessageInterpreter. Each case adds each key at most once,
            // so Dictionary.Add never meets a duplicate key.
            Dictionary<string, List<string>> diHTMLTags = new Dictionary<string, List<string>>();
            // Passed to GenerateWebLink; only the Addendums path adds an entry.
            Dictionary<string, List<string>> diHyperlink = new Dictionary<string, List<string>>(); 

            string sUserSignature                      = string.Empty;
            string sSheetIdentifier                    = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oSQLWrapper = new CDBManager(ref moBaton);
                oUtility    = new CUtility(ref moBaton);
                oTools      = new CTools(ref moBaton);
                odataSetLabelAndLookups = new DataSet();
                liData = new List<string>();

                odataSetMailTemplate = new DataSet();

                // Each case fills sMessage and sSubject from the first template row and may queue
                // at most one statement into liData. So after the switch, the first result table
                // is always that statement's data.
                switch (eObjectType)
                {
                    // Here the template is found by the object id through two MasterData queries
                    // rather than by iMailTemplateId. The second result table lists the FIELD_NAME
                    // rows that shape the data table.
                    case CEnumerator.Objects.Bid_Schedule:
                        liParameters.Add(iObjectId.ToString());
                        liSQLs = new List<string>();
                        liSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterData, 272, liParameters));
                        liSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterData, 273, liParameters));
                        odataSetMailTemplate = oSQLWrapper.GetData(liSQLs);

                        if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                        {
                            sMessage = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                            sSubject = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();

                            
                            // Only the message is searched for the signature tag. Every branch
                            // below removes the tag, either by inserting the signature or by
                            // deleting it.
                            if (sMessage.Contains("<<Signature>>"))
                            {
                                DataSet odataSetParm = new DataSet();
                                // The signature row is looked up by the current login name
                                // together with a CORR_MODE of 1.
                                CSQLManager.MakeParm(ref odataSetParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref odataSetParm, "CORR_MODE", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equal); 
                                oSQLWrapper.GetFieldValue("CORRESPONDENCE_SIGNATURE", "FILE_ID", ref iSignatureFileId, odataSetParm);
                                if (iSignatureFileId > 0)
                                {
                                    CDocument opCDocument = new CDocument(ref moBaton);
                                    string sCopiedFileName = string.Empty;
                                    // Copies the stored signature file out of the document vault
                                    // for this server without checking it out; sCopiedFileName
                                    // receives the copied file's path.
                                    opCDocument.CopyFromVault(iSignatureFileId, moBaton.iServerId, ref sCopiedFileName, null, CEnumerator.Document.FileOperation.DoNotCheckOut);
                                    CFileManager oFileManger = new CFileManager(ref moBaton);
                                    if (!string.IsNullOrEmpty(sCopiedFileName))
                                    {
                                        // Only the file name of the copy is kept and combined with
                                        // the file manager's temp path. If the copy is not there,
                                        // ReadAllText throws and the whole call ends in the catch
                                        // block with Failure.
                                        sUserSignature = System.IO.File.ReadAllText(System.IO.Path.Combine(oFileManger.GetTempFilePath(), System.IO.Path.GetFileName(sCopiedFileName)));
                                        // The signature text is inserted as is, preceded by two
                                        // HTML line breaks to set it apart from the body.
                                        sMessage = sMessage.Replace("<<Signature>>", "<br/><br/>"+ sUserSignature);
                                    }
                                    else {
                                        sMessage = sMessage.Replace("<<Signature>>", "");
                                    }                                        
                                } else { sMessage = sMessage.Replace("<<Signature>>", ""); }
                            }

                            // A data table is built only when the template has field rows and the
                            // message actually holds the table tag. Otherwise nothing is queued
                            // and the tag is left for MessageInterpreter.
                            if (odataSetMailTemplate.Tables[1].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                            {   
                                liParameters = new List<string>();
                                
                                liParameters.Add(5.ToString());
                                liParameters.Add(5.ToString()); 
                                DataSet odataSetIssueCriteriaMailDisplay = new DataSet();
                                // The first row's FIELD_NAMES value, if any, becomes the sheet
                                // identifier passed to the data query. With no row it stays empty.
                                odataSetIssueCriteriaMailDisplay = oSQLWrapper.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BID, 398, liParameters));

                                if (odataSetIssueCriteriaMailDisplay != null && odataSetIssueCriteriaMailDisplay.Tables.Count > 0 && odataSetIssueCriteriaMailDisplay.Tables[0].Rows.Count > 0)
                                {                                    
                                    sSheetIdentifier = odataSetIssueCriteriaMailDisplay.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                                }

                                // Joins the template's field names with commas; rows A and B give
                                // "A,B".
                                sFieldNames = string.Join(",", odataSetMailTemplate.Tables[1].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());

                                liParameters = new List<string>();
                                // Sub-object ids joined with commas, so [4, 9] becomes "4,9"; an
                                // empty list gives an empty string.
                                liParameters.Add(String.Join(",", liSubObjectId));
                                liParameters.Add("");
                                liParameters.Add("");
                                liParameters.Add(moBaton.sUserName);
                                // Single quotes in the sheet identifier are swapped for a marker
                                // token before it goes into the parameter list.
                                liParameters.Add(sSheetIdentifier.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                // OBJECT_ID is put in front of the field list so every data row
                                // keeps its key. The key is needed to match web links to rows and
                                // is removed again before the HTML table is built.
                                liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 286, liParameters), "OBJECT_ID," + sFieldNames));

                                blDataTableOrderBy = true;
                            }
                            // These values are set whenever a template row was found, even when no
                            // table was queued.
                            iObjectIdMail = iObjectId;
                            liSubObjectIdForMail = liSubObjectId;
                            eObjectTypeForMail = eObjectType;
                        }

                        break;

                    // Document templates are also found by object id, here through two DOCON
                    // queries.
                    case CEnumerator.Objects.Document:
                        liParameters.Add(iObjectId.ToString());
                        liSQLs = new List<string>();
                        liSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCON, 306, liParameters));
                        liSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCON, 307, liParameters));
                        odataSetMailTemplate = oSQLWrapper.GetData(liSQLs);

                        if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                        {
                            sMessage = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                            sSubject = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();

                            // Unlike the other cases, this one also needs at least one sub-object
                            // id. When any condition fails, the table tag is removed outright
                            // instead of being left in the text.
                            if (odataSetMailTemplate.Tables[1].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>") && liSubObjectId.Count > 0)
                            {   
                                sFieldNames = string.Join(",", odataSetMailTemplate.Tables[1].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                // Same comma list as a plain join, e.g. [12, 30] gives "12,30".
                                sParamValues = string.Join(",", liSubObjectId.Select(n => n.ToString()).ToArray());
                                
                                liParameters = new List<string>();
                                liParameters.Add(sParamValues);
                                // The field list here has no OBJECT_ID in front. These rows
                                // therefore carry no key column to match web links against, and
                                // that step is off for documents anyway because the order-by flag
                                // stays false.
                                liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCON, 310, liParameters), sFieldNames));
                            }
                            else {
                                sMessage = sMessage.Replace("<<Insert Table>>", "");
                            }

                            DataSet odataSetCorr = new DataSet();
                            // The document id is sent as a string-typed equality parameter on
                            // IDOC_ID.
                            CSQLManager.MakeParm(ref odataSetCorr, "IDOC_ID", CEnumerator.DBManager.DataTypes.String, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);                            
                            oSQLWrapper.GetFieldValue("DOC_CORRESPONDENCE", "CORR_ID", ref dCorrespondenceId, odataSetCorr);
                            // Convert.ToInt32 rounds the decimal to the nearest whole number; with
                            // no correspondence found the -1 start value gives -1.
                            iObjectIdMail = Convert.ToInt32(dCorrespondenceId);
                            liSubObjectIdForMail = liSubObjectId;
                            eObjectTypeForMail = CEnumerator.Objects.Document;
                        }

                        break;
                        
                    // This and the later cases load the template by iMailTemplateId through
                    // GetMailTemplateDetails and skip all work if that call does not report
                    // Successfull.
                    case CEnumerator.Objects.Bid_Issue_Request:                       
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                int   iMailOperation       = -1;
                                string sUser               = string.Empty;
                                int   iSubOperation        = -1;                               
                                string sConfigOperation    = string.Empty;

                                sMessage   = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                                sSubject   = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();                                
                                // The passed object id is always handed to MessageInterpreter
                                // under the MeetingId key.
                                diHTMLTags.Add("MeetingId", new List<string> { iObjectId.ToString() });

                                if (diAdditionalInfo != null && diAdditionalInfo.Count > 0)
                                {
                                    // Only the first element of the Role list is used. If the
                                    // dictionary has entries but no Role key, the text stays empty
                                    // and the Role tag is simply removed.
                                    if (diAdditionalInfo.Keys.Contains("Role") == true)
                                    {
                                        sConfigOperation   = diAdditionalInfo["Role"][0].ToString();
                                    }

                                    sMessage   = sMessage.Replace("<<Role>>", sConfigOperation);
                                    sSubject   = sSubject.Replace("<<Role>>", sConfigOperation);

                                    if (diAdditionalInfo.Keys.Contains("Operation") == true)
                                    {
                                        // Convert.ToInt32 throws on non-numeric text, which ends
                                        // the call in the catch block with Failure.
                                        iMailOperation = Convert.ToInt32(diAdditionalInfo["Operation"][0]);
                                        // The whole Operation list, not just its first item, is
                                        // passed on as a tag value.
                                        diHTMLTags.Add("Operation", diAdditionalInfo["Operation"]);
                                    }

                                    if (diAdditionalInfo.Keys.Contains("User") == true)
                                    {
                                        sUser = diAdditionalInfo["User"][0].ToString();
                                        diHTMLTags.Add("User", diAdditionalInfo["User"]);
                                    }

                                    if (diAdditionalInfo.Keys.Contains("SubOperations") == true)
                                    {
                                        // Stays -1 when SubOperations is absent, and -1 is then
                                        // sent to the query as is.
                                        iSubOperation = Convert.ToInt32(diAdditionalInfo["SubOperations"][0]);
                                    }
                                }
                                else
                                {
                                    // With no additional info at all, the Role tag is cleared from
                                    // both subject and message.
                                    sMessage   = sMessage.Replace("<<Role>>", "");
                                    sSubject   = sSubject.Replace("<<Role>>", "");
                                }

                                if (odataSetMailTemplate.Tables[1].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                                {   
                                    sFieldNames = string.Join(",", odataSetMailTemplate.Tables[1].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());

                                    // Operation value 6 selects BID query 338 with object id, user
                                    // and sub-operation. Any other value, including the -1
                                    // default, selects query 296 with object id and role text.
                                    if (iMailOperation == 6)
                                    {
                                        liParameters = new List<string>();
                                        liParameters.Add(iObjectId.ToString());
                                        liParameters.Add(sUser);
                                        liParameters.Add(iSubOperation.ToString());                                     

                                        liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 338, liParameters), "OBJECT_ID," + sFieldNames));
                                    }
                                    else
                                    {
                                        liParameters = new List<string>();
                                        liParameters.Add(iObjectId.ToString());
                                        liParameters.Add(sConfigOperation);
                                        liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 296, liParameters), "OBJECT_ID," + sFieldNames));
                                    }
                                    blDataTableOrderBy = true;
                                }
                                iObjectIdMail = iObjectId;
                                liSubObjectIdForMail = liSubObjectId;
                                eObjectTypeForMail = eObjectType;
                            }
                        }

                        break;

                    case CEnumerator.Objects.Bid_Vendor_Mail:
                        // Vendor mail never sets the web-link ids or the order-by flag and never
                        // queues a table, so only placeholder handling happens here.
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {

                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                sMessage = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                                sSubject = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();

                                if (sMessage.Contains("<<Tender Invite Confirmation>>"))
                                {

                                    // The invite tag becomes a small HTML table with Accept and
                                    // Reject links. Their hrefs are themselves placeholders left
                                    // in the text that goes to MessageInterpreter. Because this
                                    // runs before the OMITED_TAGS handling below, those hrefs can
                                    // still be escaped there.
                                    sMessage = sMessage.Replace("<<Tender Invite Confirmation>>", "<table style=\"border: 1px solid black; width: auto; \"><tbody><tr>" +
                                    "<td colspan=\"2\" style=\"color: Black; \">Do you wish to Participate in Bidding?</td>" +
                                  "</tr><tr>" +
                                    "<td> <a style=\"text-decoration: none; color: Green; font - weight:Bold; float:right; padding: 0px 7px\" " +
                                    "href=\"<<Vendor Approve Web Access Link>>\"> Accept</a></td>" +
                                    "<td><a style=\"text-decoration: none;color:Red;font-weight:Bold;float:left;padding:0px 7px\" " +
                                    "href=\"<<Vendor Reject Web Access Link>>\">Reject</a></td>" +
                                    "</tr></tbody></table>");
                                }

                                // The status tag is replaced with the first VENDOR_STATUS item;
                                // without that key the tag stays in both subject and message.
                                if (sMessage.Contains("<<Accepted/Rejected>>") || sSubject.Contains("<<Accepted/Rejected>>"))
                                {
                                    if (diAdditionalInfo != null && diAdditionalInfo.Count > 0 && diAdditionalInfo.Keys.Contains("VENDOR_STATUS"))
                                    {
                                        List<string> lstVendorStatus = diAdditionalInfo["VENDOR_STATUS"];
                                        sMessage = sMessage.Replace("<<Accepted/Rejected>>", lstVendorStatus[0]);
                                        sSubject = sSubject.Replace("<<Accepted/Rejected>>", lstVendorStatus[0]);
                                    }
                                }

                                if (diAdditionalInfo != null && diAdditionalInfo.Count > 0)
                                {
                                    if (diAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                    {
                                        // The whole list is forwarded as a tag value for
                                        // MessageInterpreter.
                                        diHTMLTags.Add("VENDOR_ORIGIN_ID", diAdditionalInfo["VENDOR_ORIGIN_ID"]);
                                    }
                                    if (diAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                    {
                                        diHTMLTags.Add("ORIGIN_TYPE", diAdditionalInfo["ORIGIN_TYPE"]);
                                    }
                                    if (diAdditionalInfo.Keys.Contains("OMITED_TAGS"))
                                    {
                                        // The loop body does not use i. Every pass runs the same
                                        // checks on the whole list, and after the first pass the
                                        // escaped text no longer matches, so later passes change
                                        // nothing.
                                        for (int i = 0; i < diAdditionalInfo["OMITED_TAGS"].Count; i++)
                                        {

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Reject Web Access Link>>"))
                                            {
                                                // Writing the tag with &lt; and &gt; entities means
                                                // the literal tag text is gone from the message. It
                                                // is not matched again later and shows as visible
                                                // text "<<...>>" in an HTML mail instead of a link.
                                                sMessage = sMessage.Replace("<<Vendor Reject Web Access Link>>", "&lt;&lt;Vendor Reject Web Access Link&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Approve Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Vendor Approve Web Access Link>>", "&lt;&lt;Vendor Approve Web Access Link&gt;&gt;");
                                            }
                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Tender Attachments Link-External>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Tender Attachments Link-External>>", "&lt;&lt;Tender Attachments Link-External&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<External Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<External Web Access Link>>", "&lt;&lt;External Web Access Link&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Internal Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Internal Web Access Link>>", "&lt;&lt;Internal Web Access Link&gt;&gt;");
                                            }
                                        }
                                    }

                                }

                            }
                            // Set whenever GetMailTemplateDetails succeeds, even if no template
                            // row came back.
                            iObjectIdMail = iObjectId;
                        }

                        break;


                    case CEnumerator.Objects.Tender_Bid:
                        // All template checks are folded into this one condition, so the inner
                        // check below repeats part of it. The master and detail tables are reached
                        // here by name rather than by position.
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull &&
                            odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows.Count > 0)
                            {
                                sMessage = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["HEADER_MESSGE"].ToString();
                                sSubject = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["SUBJECT"].ToString();
                            }

                            if (odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                            {
                                sFieldNames = string.Join(",", odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                liParameters = new List<string>();

                                // The comma-joined sub-object ids select the rows for BID query
                                // 303.
                                liParameters.Add(string.Join(",", liSubObjectId));
                                liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 303, liParameters), "OBJECT_ID," + sFieldNames));
                            }

                            // The first sub-object id becomes the interpreter's object id. The
                            // list must hold at least one id, since index 0 on an empty list
                            // throws and the call returns Failure through the catch block.
                            iObjectIdMail = liSubObjectId[0];
                            liSubObjectIdForMail = liSubObjectId;
                            eObjectTypeForMail = eObjectType;
                        }

                        break;

                    // Same flow as Tender_Bid, differing only in that the data comes from BID
                    // query 304.
                    case CEnumerator.Objects.Csmt_Bid:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows.Count > 0)
                                {
                                    sMessage = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["HEADER_MESSGE"].ToString();
                                    sSubject = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["SUBJECT"].ToString();
                                }

                                if (odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                                {
                                    sFieldNames = string.Join(",", odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                    liParameters = new List<string>();

                                    liParameters.Add(string.Join(",", liSubObjectId));
                                    liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 304, liParameters), "OBJECT_ID," + sFieldNames));
                                }
                                iObjectIdMail = liSubObjectId[0];
                                liSubObjectIdForMail = liSubObjectId;
                                eObjectTypeForMail = eObjectType;

                            }
                        }

                        break;

                    // Both object types share this path and BID query 305.
                    case CEnumerator.Objects.BKE_Bid:
                    case CEnumerator.Objects.Audit_Bid:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows.Count > 0)
                                {
                                    sMessage = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["HEADER_MESSGE"].ToString();
                                    sSubject = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["SUBJECT"].ToString();
                                }

                                if (odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                                {
                                    sFieldNames = string.Join(",", odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                    liParameters = new List<string>();

                                    liParameters.Add(string.Join(",", liSubObjectId));
                                    liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 305, liParameters), "OBJECT_ID," + sFieldNames));
                                }
                                iObjectIdMail = liSubObjectId[0];
                                liSubObjectIdForMail = liSubObjectId;
                                eObjectTypeForMail = eObjectType;

                            }
                        }
                        break;

                    // Same flow as the preceding bid cases, with BID query 306.
                    case CEnumerator.Objects.Amendments:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows.Count > 0)
                                {
                                    sMessage = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["HEADER_MESSGE"].ToString();
                                    sSubject = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["SUBJECT"].ToString();
                                }

                                if (odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                                {
                                    sFieldNames = string.Join(",", odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                    liParameters = new List<string>();

                                    liParameters.Add(string.Join(",", liSubObjectId));
                                    liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 306, liParameters), "OBJECT_ID," + sFieldNames));
                                }
                                iObjectIdMail = liSubObjectId[0];
                                liSubObjectIdForMail = liSubObjectId;
                                eObjectTypeForMail = eObjectType;
                            }
                        }

                        break;

                    // Addendums also fetches a sheet identifier, sets the order-by flag for link
                    // filling and asks GenerateWebLink for a document hyperlink column.
                    case CEnumerator.Objects.Addendums:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows.Count > 0)
                                {
                                    sMessage = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["HEADER_MESSGE"].ToString();
                                    sSubject = odataSetMailTemplate.Tables["MAIL_TEMPLATE_MSTR"].Rows[0]["SUBJECT"].ToString();
                                }

                                if (odataSetMailTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0 && sMessage.Contains("<<Insert Table>>"))
                                {
                                    liParameters = new List<string>();
                                    liParameters.Add(0.ToString());
                                    liParameters.Add(0.ToString());
                                    odataSetIssueCriteria = new DataSet();
                                    // The sheet identifier comes from BID query 261 called with
                                    // two zero parameters; with no row it stays empty.
                                    odataSetIssueCriteria = oSQLWrapper.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BID, 261, liParameters));

                                    if (odataSetIssueCriteria != null && odataSetIssueCriteria.Tables.Count > 0 && odataSetIssueCriteria.Tables[0].Rows.Count > 0)
                                    {
                                        sSheetIdentifier = odataSetIssueCriteria.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                                    }

                                    // Field names are read from the second table by position here,
                                    // while the check above uses the detail table by name.
                                    sFieldNames = string.Join(",", odataSetMailTemplate.Tables[1].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME")).ToArray());
                                    liParameters = new List<string>();

                                    // Four parameters: the id list, two empty strings and the
                                    // quote-marked sheet identifier; unlike Bid_Schedule, no user
                                    // name is passed.
                                    liParameters.Add(string.Join(",", liSubObjectId));
                                    liParameters.Add("");
                                    liParameters.Add("");
                                    liParameters.Add(sSheetIdentifier.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                    liData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BID, 307, liParameters), "OBJECT_ID," + sFieldNames));
                                    
                                    blDataTableOrderBy = true;
                                    // Maps the DOCUMENT_DTLS column to the link text Docs for
                                    // GenerateWebLink.
                                    diHyperlink.Add("DOCUMENT_DTLS", new List<string> { "Docs" });
                                }
                                liSubObjectIdForMail = liSubObjectId;
                                iObjectIdMail = iObjectId;
                                // NotSet is the type given to GenerateWebLink, while
                                // MessageInterpreter still receives Addendums through eObjectType.
                                eObjectTypeForMail = CEnumerator.Objects.NotSet;
                            }
                        }

                        break;

                    // Performs the same origin-tag forwarding and link-tag escaping as vendor
                    // mail, without the invite table or status text.
                    case CEnumerator.Objects.Bidder_Logo:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                sMessage = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                                sSubject = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();

                                if (diAdditionalInfo != null && diAdditionalInfo.Count > 0)
                                {
                                    if (diAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                    {
                                        diHTMLTags.Add("VENDOR_ORIGIN_ID", diAdditionalInfo["VENDOR_ORIGIN_ID"]);
                                    }
                                    if (diAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                    {
                                        diHTMLTags.Add("ORIGIN_TYPE", diAdditionalInfo["ORIGIN_TYPE"]);
                                    }
                                    if (diAdditionalInfo.Keys.Contains("OMITED_TAGS"))
                                    {
                                        // As in the vendor case, every pass repeats the same
                                        // replacements; only the first one changes the message.
                                        for (int i = 0; i < diAdditionalInfo["OMITED_TAGS"].Count; i++)
                                        {
                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Reject Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Vendor Reject Web Access Link>>", "&lt;&lt;Vendor Reject Web Access Link&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Approve Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Vendor Approve Web Access Link>>", "&lt;&lt;Vendor Approve Web Access Link&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Tender Attachments Link-External>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Tender Attachments Link-External>>", "&lt;&lt;Tender Attachments Link-External&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<External Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<External Web Access Link>>", "&lt;&lt;External Web Access Link&gt;&gt;");
                                            }

                                            if (diAdditionalInfo["OMITED_TAGS"].Contains("<<Internal Web Access Link>>"))
                                            {
                                                sMessage = sMessage.Replace("<<Internal Web Access Link>>", "&lt;&lt;Internal Web Access Link&gt;&gt;");
                                            }
                                        }
                                    }
                                }
                            }
                            iObjectIdMail = iObjectId;
                        }
                        break;

                    case CEnumerator.Objects.Bidders:
                        if (GetMailTemplateDetails(CEnumerator.Mail.MailTemplateType.Parameteric, iMailTemplateId, ref odataSetMailTemplate) == CEnumerator.ReturnCode.Successfull)
                        {
                            if (odataSetMailTemplate != null && odataSetMailTemplate.Tables.Count > 0 && odataSetMailTemplate.Tables[0].Rows.Count > 0)
                            {
                                sMessage = odataSetMailTemplate.Tables[0].Rows[0]["HEADER_MESSGE"].ToString();
                                sSubject = odataSetMailTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();

                                // The password goes only into the message. In the subject the tag
                                // is replaced with an empty string, so the password never appears
                                // in the subject line.
                                if (sMessage.Contains("<<Temporary Password>>") || sSubject.Contains("<<Temporary Password>>"))
                                {
                                    if (diAdditionalInfo != null && diAdditionalInfo.Count > 0 && diAdditionalInfo.Keys.Contains("USER_PWD"))
                                    {
                                        List<string> lstPassword = diAdditionalInfo["USER_PWD"];
                                        sMessage = sMessage.Replace("<<Temporary Password>>", lstPassword[0]);
                                        sSubject = sSubject.Replace("<<Temporary Password>>", "");
                                    }
                                }
                                
                                if (sMessage.Contains("<<Organization Logo>>")) {
                                    var sLogo = string.Empty;
                                    liParameters = new List<string>();
                                    // The logo is looked up by the current user's id through
                                    // SYSTEM query 70.
                                    liParameters.Add(moBaton.iUserId.ToString());
                                    DataSet oProjectLevelLogo = new DataSet();
                                    oProjectLevelLogo = oSQLWrapper.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SYSTEM, 70, liParameters));
                                    if (oProjectLevelLogo != null && oProjectLevelLogo.Tables.Count > 0 && oProjectLevelLogo.Tables[0].Rows.Count > 0)
                                    {
                                        string sLogoName = oProjectLevelLogo.Tables[0].Rows[0]["LOGO_NAME"].ToString();
                                        // The column's string form goes straight after a base64
                                        // data-URI prefix, so the stored value must already be
                                        // base64 text for the image to render.
                                        string sLogoBytes = oProjectLevelLogo.Tables[0].Rows[0]["LOGO_BINARY"].ToString();
                                        if (!string.IsNullOrWhiteSpace(sLogoName))
                                        {
                                            // The extension is the text after the last dot,
                                            // lower-cased; "crest.Logo.PNG" gives "png", and a
                                            // name with no dot is used whole and falls to the
                                            // default.
                                            switch (sLogoName.Split(new char[] { '.' }).ToArray().Last().ToLower())
                                            {
                                                case "png":
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "data:image/png;base64," + sLogoBytes);
                                                    break;
                                                case "jpg":
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "data:image/jpeg;base64," + sLogoBytes);
                                                    break;
                                                case "jpeg":
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "data:image/jpeg;base64," + sLogoBytes);
                                                    break;
                                                case "bmp":
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "data:image/bmp;base64," + sLogoBytes);
                                                    break;
                                                case "gif":
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "data:image/gif;base64," + sLogoBytes);
                                                    break;
                                                default:
                                                    // For an unknown extension the img tag is still
                                                    // inserted, but with an empty src.
                                                    sLogo = string.Format("<img style = \" height: 40px; margin-bottom: 3px; font-weight: bold; border-bottom: 1px solid #000000; padding-bottom: 2px;width: auto; \" id=\"header\" src=\"{0}\"/>", "");
                                                    break;
                                            }
                                        }
                                    }
                                    // If no row or no logo name was found, sLogo is still empty
                                    // and the tag is simply removed.
                                    sMessage = sMessage.Replace("<<Organization Logo>>", sLogo);
                                }
                                eObjectType = CEnumerator.Objects.Bidders;
                            }
                            // The Bidders path never queues a table or sets link ids, so only the
                            // object id for the interpreter is set.
                            iObjectIdMail = iObjectId;
                        }
                        break;
                  

                }
                // Runs only when a case queued a statement. Since each case queues at most one,
                // only the first result table is read.
                if (liData.Count > 0)
                {
                    odataSetLabelAndLookups = oSQLWrapper.GetData(liData);
                    if (odataSetLabelAndLookups != null && odataSetLabelAndLookups.Tables.Count > 0 && odataSetLabelAndLookups.Tables[0].Rows.Count > 0)
                    {
                        // Links are written in only for the cases that set the flag, and only when
                        // the data has at least one of the four link columns.
                        if (blDataTableOrderBy == true)
                        {
                            if (odataSetLabelAndLookups.Tables[0].Columns.Contains("INTERNAL_ATOM_URL") || odataSetLabelAndLookups.Tables[0].Columns.Contains("EXTERNAL_ATOM_URL") ||
                                odataSetLabelAndLookups.Tables[0].Columns.Contains("INTERNAL_WEB_LINK") || odataSetLabelAndLookups.Tables[0].Columns.Contains("EXTERNAL_WEB_LINK"))
                            {   
                                int[] iid = liSubObjectIdForMail.ToArray<int>();
                                DataTable odtWebLink = new DataTable();        
                                // Fills odtWebLink with one row per object carrying OBJECT_ID and
                                // the two ATOM URL columns; diHyperlink adds any extra link
                                // columns asked for.
                                oUtility.GenerateWebLink(iid, eObjectTypeForMail, ref odtWebLink, diHyperlink);

                                if (odtWebLink != null && odtWebLink.Rows.Count > 0)
                                {
                                    for (int iCount = 0; iCount < odtWebLink.Rows.Count; iCount++)
                                    {
                                        // Finds the data row whose key matches the link row, e.g.
                                        // the filter "OBJECT_ID = 17". Only the first match,
                                        // odrs[0], is updated.
                                        DataRow[] odrs = odataSetLabelAndLookups.Tables[0].Select("OBJECT_ID = " + Convert.ToInt32(odtWebLink.Rows[iCount]["OBJECT_ID"]));
                                        if (odrs != null && odrs.Length > 0)
                                        {
                                            if (odataSetLabelAndLookups.Tables[0].Columns.Contains("INTERNAL_ATOM_URL")) 
                                            {
                                                odrs[0]["INTERNAL_ATOM_URL"] = odtWebLink.Rows[iCount]["INTERNAL_ATOM_URL"].ToString();
                                            }

                                            if (odataSetLabelAndLookups.Tables[0].Columns.Contains("EXTERNAL_ATOM_URL")) 
                                            {
                                                odrs[0]["EXTERNAL_ATOM_URL"] = odtWebLink.Rows[iCount]["EXTERNAL_ATOM_URL"].ToString();                                            
                                            }

                                            if (odataSetLabelAndLookups.Tables[0].Columns.Contains("INTERNAL_WEB_LINK")) 
                                            {
                                                // Both web-link columns take their values from the
                                                // matching ATOM URL column of the link table:
                                                // internal from internal, external from external.
                                                odrs[0]["INTERNAL_WEB_LINK"] = odtWebLink.Rows[iCount]["INTERNAL_ATOM_URL"].ToString();
                                            }

                                            if (odataSetLabelAndLookups.Tables[0].Columns.Contains("EXTERNAL_WEB_LINK"))
                                            {
                                                odrs[0]["EXTERNAL_WEB_LINK"] = odtWebLink.Rows[iCount]["EXTERNAL_ATOM_URL"].ToString();
                                            }
                                        }                                        
                                    }
                                }
                            }
                        }

                        //Delete unwanted column like PK 
                        if (odataSetLabelAndLookups.Tables[0].Columns.Contains("OBJECT_ID"))
                        {
                            // Removed only after link matching, which needs the key. Removing it
                            // first would break the Select above, and keeping it would show the
                            // key as a column in the mail table.
                            odataSetLabelAndLookups.Tables[0].Columns.Remove("OBJECT_ID");
                        }

                        // The template's field rows (second table) and the fetched data are
                        // combined into one HTML table string.
                        string sHTMLTable = oTools.CreateHTMLTableForConfiguredMail(odataSetMailTemplate.Tables[1], odataSetLabelAndLookups.Tables[0]);

                        if (!string.IsNullOrEmpty(sHTMLTable))
                        {
                            // The table tag becomes a sentinel and the HTML is kept aside. This
                            // keeps the generated table out of MessageInterpreter. If the HTML is
                            // empty, the original tag stays in the text for the interpreter.
                            sMessage = sMessage.Replace("<<Insert Table>>", "_#WRENCH_DEFAULT_MAIL_HTML_TABLE#_");
                            sWebAccessURL = sHTMLTable;
                        }
                    }
                }

                sParam[0] = sSubject;
                sParam[1] = sMessage;

                // MessageInterpreter receives the caller's object type as an int and the chosen
                // mail object id. If it does not report Successfull, the subject and message keep
                // their pre-interpretation text.
                if (oUtility.MessageInterpreter(ref sParam, (int)eObjectType, iObjectIdMail, 0, 0, 0, diHTMLTags) == CEnumerator.ReturnCode.Successfull)
                {
                    sSubject = sParam[0];
                    sMessage = sParam[1];
                }

                // Puts the saved HTML table where the sentinel sits. With no table built, the
                // sentinel was never inserted and this replace changes nothing.
                sMessage = sMessage.Replace("_#WRENCH_DEFAULT_MAIL_HTML_TABLE#_", sWebAccessURL);

                // Success is reported even when no template was found or no case matched. Only an
                // exception leaves the result as Failure, which its callers test (Failed, GetFailed, -1).
                eRetVal = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception oEx)
            {
                // The exception text is wrapped in SYSTEM message 1 and added to the shared
                // messages. The ref strings may already hold partly processed template text at
                // this point.
                liMessage = new List<string>();
                liMessage.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 1, liMessage), "", -1, -1, "", 1);

            }
            finally
            {
                // Logs the exit in every case, success or failure, then drops the local
                // references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTools = null;
                liMessage = null;
                oUtility = null;
                oTools = null;
                liParameters = null;
                liSQLs = null;
            }

            return eRetVal;
        }
}
}
