/*
 * Builds one parameterised template query for a single object and appends it to the caller's list;
 * the query yields the placeholder values a message needs. Before picking the query, it gathers
 * the values that take their own work. Web-link URLs come from GenerateWebLink. Distribution or
 * attachment links are made through GetSchemaCreateLink, CreateLink and CreateLinkURL and wrapped
 * as HTML anchors. A task's linked documents become an HTML table in oInnerHtmlTables. The
 * logged-in user's name and external mail id are looked up. A switch on the object type then fills
 * a positional parameter list, fetches the numbered query text from CSQLManager.GetSQL and narrows
 * it to the requested fields. It returns SuccessWithNoData when a query was appended, Failure when
 * no fields were asked for or the type has no case, and GenericError otherwise, including on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        //2023.1.1 INTERPRETER CODE FOR MESSAGES START -->
        public CEnumerator.ReturnCode MessageInterpreterQueries(ref DataSet oDsInput,ref List<string> sQuery, 
         ref Dictionary<string, string> oInnerHtmlTables, List<string> sFields, int iObjectType, int iObjectId,
         int iServerId = 0, int iRoutingId = 0, int iRoutingSubId = 0, int iWFTeamId = -1, int iSourceStageId = 0,
           int iDestinationStageId = 0, int iResponse = -1, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            CEnumerator.Document.DocumentType eDocType;
            // Starts as GenericError, so any path that neither appends a query nor sets Failure
            // returns GenericError. That includes an exception and a case whose template comes
            // back empty.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GenericError;
            CWorkBreakdownStructure oCWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
            CEnumerator.Objects eObject;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTools = new CTools(ref moBaton);
            List<string> sMsg = null, sLocalQuery = null, sLocalParam = null;
            DataSet oDsLocal = null, oDsLoggedInUser = null, oDsLinkParam = null, oDsLoginDetails = null,
                oDsDocLinkMaster = null;
            // Filled by GenerateWebLink through a ref argument; it is created here so that
            // argument is never null when passed.
            DataTable oDtWebLink = new DataTable();
            DataRow oDr = null;
            int[] iObjectIds;
            // Set from the LINK_ID column after CreateLink. If that value does not parse as an
            // integer, it stays -1 and no anchor is built for that link.
            int iLinkId = -1;
            // These link strings are shared across the independent sections below. Each section
            // that runs fills some of them, and the final switch passes them by position. A string
            // whose section did not run reaches the query as an empty parameter, keeping its slot
            // rather than shifting the others.
            string sTaskLinkedDoc = string.Empty, sUserName = string.Empty, sExternalMailId = string.Empty;
            string sInternalTransAttachmentLink = string.Empty, sExternalTransAttachmentLink = string.Empty,
                 sQuery_temp = string.Empty, sTmplt = string.Empty, sTransmittalDocLink = string.Empty, sLinkDesc = string.Empty,
                 sInternalExternalTransDocLink = string.Empty, sInternalWebLinkExternalLogin = string.Empty, sExternalWebLinkExternalLogin = string.Empty;
            string sInternalAtomUrl = string.Empty, sExternalAtomUrl = string.Empty,
                 sInternalSpectorUrl = string.Empty, sExternalSpectorUrl = string.Empty, sInternalTransUrl = string.Empty, sExternalTransUrl = string.Empty;
            string sPreQualLink = string.Empty, sTenderApproveLinkExternal = string.Empty, sTenderApproveLinkInternal = string.Empty, sTenderRejectLinkExternal = string.Empty,
                sWorkflowSendOperationsUrl = string.Empty, sSessionWebLinkExternal = string.Empty, sSessionWebLinkInternal = string.Empty,
                sMeetingAttachmentLinkExternal = string.Empty, sMeetingAttachmentLinkInternal = string.Empty, sAppRejAtomInternalUrl = string.Empty, 
                sAppRejAtomExternalUrl = string.Empty, sReverseBiddingWebLinkExternal = string.Empty, sBidRoomWebLinkExternal = string.Empty;
            DataSet oDsReport = null;
            string sHyperLinkViewRequest = string.Empty;
            List<string> liQuery = null;
            DateTime dtExpiryDate;
            DataSet oDsOtpEnable = null;
            // iOtpEnable stays 0 when neither OTP query returns a row or when the value read does
            // not parse as an integer.
            int iOtpEnable = 0, iProjectId=0;

            try
            {
                // Paired with the End trigger in the finally block. Because finally also runs on
                // the early return for a bad object type, every call records both a start and an
                // end.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // sQuery is passed by ref, so a list created here is the one the caller receives.
                // The built query is appended to the list, never swapped in for it.
                if (sQuery == null)
                {
                    sQuery = new List<string>();
                }
                // A server id of zero or below falls back to the one held on the shared baton.
                if (iServerId <= 0)
                {
                    iServerId = moBaton.iServerId;
                }
                // The object type arrives as an int. On a parse failure, message 2 of the
                // Web_WWService module is logged to the baton and GenericError is returned before
                // any database work is done.
                if (!Enum.TryParse<CEnumerator.Objects>(iObjectType.ToString(), out eObject))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Web_WWService, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return eReturnCode;
                }

                // Web links are generated only when at least one of these five fields is requested
                // and the object type is in the list; otherwise every URL string stays empty.
                // sFields must not be null, because Contains on a null list throws and the call
                // ends in the catch block with GenericError.
                if ((sFields.Contains("INTERNAL_WEB_LINK") || sFields.Contains("EXTERNAL_WEB_LINK") 
                    || sFields.Contains("TRANS_INTERNAL_WEB_LINK") || sFields.Contains("TRANS_EXTERNAL_WEB_LINK") 
                    || sFields.Contains("WF_SEND_OPERATIONS")) && 
                    (eObject == CEnumerator.Objects.Tasks || eObject == CEnumerator.Objects.Document 
                    || eObject == CEnumerator.Objects.Transmittal || eObject == CEnumerator.Objects.Users || 
                    eObject == CEnumerator.Objects.Meeting || eObject == CEnumerator.Objects.BoqClarification || 
                    eObject == CEnumerator.Objects.TenderShortlisting || eObject == CEnumerator.Objects.Register || 
                    eObject == CEnumerator.Objects.DailyCheckList || eObject == CEnumerator.Objects.TenderOfferLetterHTML || 
                    eObject == CEnumerator.Objects.VendorReg || eObject == CEnumerator.Objects.Tenders || 
                    eObject == CEnumerator.Objects.OfflineTender || eObject == CEnumerator.Objects.BoqBidroom || 
                    eObject == CEnumerator.Objects.BulkEmailHTML || eObject == CEnumerator.Objects.HtmlMailTemp || 
                    eObject == CEnumerator.Objects.MeetingSession || eObject == CEnumerator.Objects.WorkFlow || 
                    eObject == CEnumerator.Objects.TenderAttachments))
                {
                    iObjectIds = new int[] { iObjectId };
                    // GenerateWebLink reports success as Success (CUtility.GenerateWebLink; CDocument.AddDocument, CWorkflow.GetWorkflowTeams/.CollectInfoForRouting1 and CUtility.MailMessageInterpreter compare that). Only the first row is
                    // read, because a single object id is passed in. The column names read below
                    // differ by object type, so each branch must match the columns that type
                    // produces.
                    if (GenerateWebLink(iObjectIds, eObject, ref oDtWebLink, liAdditionalInfo) == CEnumerator.ReturnCode.Success && oDtWebLink != null && oDtWebLink.Rows.Count > 0)
                    {
                        // Document reads seven columns. The spector pair, the trans pair and the
                        // send-operations URL are passed on only by the Document case of the
                        // switch below.
                        if (eObject == CEnumerator.Objects.Document)
                        {
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                            sInternalSpectorUrl = oDtWebLink.Rows[0]["INTERNAL_SPECTOR_URL"].ToString();
                            sExternalSpectorUrl = oDtWebLink.Rows[0]["EXTERNAL_SPECTOR_URL"].ToString();
                            sInternalTransUrl = oDtWebLink.Rows[0]["INTERNAL_TRANS_URL"].ToString();
                            sExternalTransUrl = oDtWebLink.Rows[0]["EXTERNAL_TRANS_URL"].ToString();
                            sWorkflowSendOperationsUrl= oDtWebLink.Rows[0]["WF_SEND_OPERATIONS_URL"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.Register)
                        {
                            // Register reads only the view-request hyperlink, which the Register
                            // case later pairs with the object id in a list of its own.
                            sHyperLinkViewRequest = oDtWebLink.Rows[0]["HYPER_LINK_VIEW_REQUEST"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.DailyCheckList)
                        {
                            // DailyCheckList needs only the external pre-qualification link; its
                            // case passes it alongside the object id and the baton's user name.
                            sPreQualLink = oDtWebLink.Rows[0]["EXTERNAL_PRE_QUALIFICATION_LINK"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.TenderOfferLetterHTML)
                        {
                            // Offer letters read the approve/reject atom URLs in addition to the
                            // plain atom pair. The offer-letter case passes all four, internal
                            // before external in each pair.
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                            sAppRejAtomExternalUrl = oDtWebLink.Rows[0]["TSHT_APP_REJ_ATOM_EXTERNAL_URL"].ToString();
                            sAppRejAtomInternalUrl = oDtWebLink.Rows[0]["TSHT_APP_REJ_ATOM_INTERNAL_URL"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.Tenders)
                        {
                            // Tenders reads seven columns. The mapping is not one to one by name:
                            // the approve-external slot takes TENDER_ATTACHMENTS_LINK_EXTERNAL,
                            // approve-internal takes VENDOR_APPROVE_WEB_LINK, and reject-external
                            // takes VENDOR_REJECT_WEB_LINK.
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                            sTenderApproveLinkExternal = oDtWebLink.Rows[0]["TENDER_ATTACHMENTS_LINK_EXTERNAL"].ToString();
                            sTenderApproveLinkInternal = oDtWebLink.Rows[0]["VENDOR_APPROVE_WEB_LINK"].ToString();
                            sTenderRejectLinkExternal = oDtWebLink.Rows[0]["VENDOR_REJECT_WEB_LINK"].ToString();
                            sReverseBiddingWebLinkExternal = oDtWebLink.Rows[0]["REVERSE_BIDDING_EXTERNAL_WEB_LINK"].ToString();
                            sBidRoomWebLinkExternal = oDtWebLink.Rows[0]["BID_ROOM_EXTERNAL_WEB_LINK"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.BoqBidroom)
                        {
                            // BoqBidroom reads the same first five columns as Tenders, without the
                            // reverse-bidding and bid-room links.
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                            sTenderApproveLinkExternal = oDtWebLink.Rows[0]["TENDER_ATTACHMENTS_LINK_EXTERNAL"].ToString();
                            sTenderApproveLinkInternal = oDtWebLink.Rows[0]["VENDOR_APPROVE_WEB_LINK"].ToString();
                            sTenderRejectLinkExternal = oDtWebLink.Rows[0]["VENDOR_REJECT_WEB_LINK"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.Meeting)
                        {
                            // Meeting adds the internal and external attachment links to the atom
                            // pair; the Meeting case passes all four.
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                            sMeetingAttachmentLinkExternal = oDtWebLink.Rows[0]["MEETING_ATTACHMENTS_LINK_EXTERNAL"].ToString();
							sMeetingAttachmentLinkInternal = oDtWebLink.Rows[0]["MEETING_ATTACHMENTS_LINK_INTERNAL"].ToString();
                        }
                        else if (eObject == CEnumerator.Objects.MeetingSession)
                        {
                            // MeetingSession reads no atom URLs, only the two session links, which
                            // its case passes internal first.
                            sSessionWebLinkExternal = oDtWebLink.Rows[0]["SESSION_EXTERNAL_WEB_LINK"].ToString();
                            sSessionWebLinkInternal = oDtWebLink.Rows[0]["SESSION_INTERNAL_WEB_LINK"].ToString();
                        }
                        else
                        {
                            // The remaining listed types read just the internal and external atom
                            // URLs. These are Tasks, Transmittal, Users, BoqClarification,
                            // TenderShortlisting, VendorReg, OfflineTender, BulkEmailHTML,
                            // HtmlMailTemp, WorkFlow and TenderAttachments.
                            sInternalAtomUrl = oDtWebLink.Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            sExternalAtomUrl = oDtWebLink.Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                        }
                    }
                }
                // Distribution links are created only for transmittals. For any other type these
                // two fields leave both trans doc link strings empty.
                if (sFields.Contains("INTERNAL_DIST_WEB_LINK") || sFields.Contains("EXTERNAL_DIST_WEB_LINK"))
                {
                    if (eObject == CEnumerator.Objects.Transmittal)
                    {
                        oDbManager = new CDBManager(ref moBaton);
                        sLocalQuery = new List<string>();
                        sLocalParam = new List<string>();
                        sLocalParam.Add(iObjectId.ToString());
                        // GetData returns one table per query, in the order added. Table 0 holds
                        // the DOC_TYPE rows, table 1 the EXPIRY_DATE, and tables 2 and 3 the
                        // ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK value.
                        sLocalQuery.Add(CSQLManager.GetSQL(Modules.Transmittal, 69, sLocalParam));
                        sLocalParam = new List<string>();
                        sLocalParam.Add(iObjectId.ToString());
                        sLocalQuery.Add(CSQLManager.GetSQL(Modules.Transmittal, 66, sLocalParam));
                        sLocalParam = new List<string>();
                        sLocalParam.Add(iObjectId.ToString());
                        sLocalQuery.Add(CSQLManager.GetSQL(Modules.Transmittal, 70, sLocalParam));
                        // Query 71 reuses the parameter list built for query 70, since both take
                        // only the transmittal id.
                        sLocalQuery.Add(CSQLManager.GetSQL(Modules.Transmittal, 71, sLocalParam));

                        oDsOtpEnable = oDbManager.GetData(sLocalQuery, false);
                        if (oDsOtpEnable != null && oDsOtpEnable.Tables.Count > 0 )
                        {
                            // The OTP flag from table 2 takes precedence; table 3 is read only
                            // when table 2 has no rows. Example: table 2 empty and table 3 holding
                            // 1 gives iOtpEnable = 1.
                            if (oDsOtpEnable.Tables[2].Rows.Count > 0)
                            {
                                int.TryParse(oDsOtpEnable.Tables[2].Rows[0]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"].ToString(), out iOtpEnable);
                            }
                            else if (oDsOtpEnable.Tables[3].Rows.Count > 0)
                            {
                                int.TryParse(oDsOtpEnable.Tables[3].Rows[0]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"].ToString(), out iOtpEnable);
                            }
                        }
                        
                        oDsDocLinkMaster = new DataSet();
                        // GetSchemaCreateLink supplies the INPUT_MAIN, INPUT_LINK_OBJECT_ADD and
                        // INPUT_LINK_DISTRIBUTION_OPTION_ADD tables filled below. Every row copies
                        // PROCESS_ID from the first INPUT_MAIN row of oDsInput, so oDsInput must
                        // carry that table with at least one row or the call ends in the catch
                        // block.
                        oDsDocLinkMaster = GetSchemaCreateLink();
                        oDr = oDsDocLinkMaster.Tables["INPUT_MAIN"].NewRow();
                        oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDr["OBJECT_TYPE"] = iObjectType;                            
                        // The link header allows external access and takes the OTP flag found
                        // above, which is 0 when no OTP row was read.
                        oDr["ALLOW_EXTERNAL_ACCESS"] = 1;
                        oDr["ENABLE_OTP"] = iOtpEnable;
                        // An expiry date is set only when table 1 has a row whose EXPIRY_DATE
                        // parses as a date; otherwise the column keeps whatever the schema gives
                        // it.
                        if (oDsOtpEnable != null && oDsOtpEnable.Tables.Count > 1 && oDsOtpEnable.Tables[1].Rows.Count > 0
                            && DateTime.TryParse(oDsOtpEnable.Tables[1].Rows[0]["EXPIRY_DATE"].ToString(), out dtExpiryDate))
                        {
                            oDr["EXPIRY_DATE"] = dtExpiryDate;
                        }
                        oDsDocLinkMaster.Tables["INPUT_MAIN"].Rows.Add(oDr);

                        oDr = oDsDocLinkMaster.Tables["INPUT_LINK_OBJECT_ADD"].NewRow();
                        oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        // A single object row ties the link to this transmittal id.
                        oDr["OBJECT_ID"] = iObjectId;
                        oDsDocLinkMaster.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Add(oDr);

                        oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                        oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        // Option 101 is always the first distribution row, added before any option
                        // derived from document types.
                        oDr["DISTRIBUTION_OPTION"] = 101;
                        oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                        //Transmittal Linked Docuements Doc Type
                        oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                        // Each DOC_TYPE is parsed into a document type and mapped to a
                        // distribution option; a row whose DOC_TYPE does not parse adds nothing. A
                        // parsed type that matches no case is still added, with
                        // DISTRIBUTION_OPTION left unset.
                        if (oDsOtpEnable != null && oDsOtpEnable.Tables.Count > 0 && oDsOtpEnable.Tables[0].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsOtpEnable.Tables[0].Rows.Count; iRow++)
                            {
                                if (Enum.TryParse(oDsOtpEnable.Tables[0].Rows[iRow]["DOC_TYPE"].ToString(), out eDocType))
                                {
                                    oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                                    oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    // Example: DOC_TYPE rows DRAWING, SHOPDRAWING, MD11 and
                                    // ATTACHMENT give option rows 101, -1, 1 and 6. MD11 also maps
                                    // to 1, but that option already exists, so no row is added for
                                    // it.
                                    switch (eDocType)
                                    {
                                        case CEnumerator.Document.DocumentType.DRAWING:
                                            oDr["DISTRIBUTION_OPTION"] = -1;
                                            break;
                                        case CEnumerator.Document.DocumentType.DOCUMENTLIST:
                                            oDr["DISTRIBUTION_OPTION"] = 0;
                                            break;
                                        case CEnumerator.Document.DocumentType.PREQUALIFICATIONREPORT:
                                        case CEnumerator.Document.DocumentType.SHOPDRAWING:
                                        case CEnumerator.Document.DocumentType.MD11:
                                        case CEnumerator.Document.DocumentType.ICCMIN:
                                        case CEnumerator.Document.DocumentType.MEETINGDOC:
                                            // The five types that share option 1 add it at most
                                            // once. The continue resumes the for loop rather than
                                            // leaving the switch, so the row made at the top of
                                            // this iteration is never added.
                                            if (oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].AsEnumerable().Any(row => row.Field<int>("DISTRIBUTION_OPTION") == 1))
                                            {
                                                continue;
                                            }
                                            oDr["DISTRIBUTION_OPTION"] = 1;
                                            break;
                                        case CEnumerator.Document.DocumentType.MATERIAL:
                                            oDr["DISTRIBUTION_OPTION"] = 4;
                                            break;
                                        case CEnumerator.Document.DocumentType.ATTACHMENT:
                                            oDr["DISTRIBUTION_OPTION"] = 6;
                                            break;
                                        case CEnumerator.Document.DocumentType.COMMONATTACHMENT:
                                            oDr["DISTRIBUTION_OPTION"] = 10;
                                            break;
                                        case CEnumerator.Document.DocumentType.PHOTOGRAPHS:
                                            oDr["DISTRIBUTION_OPTION"] = 11;
                                            break;
                                        case CEnumerator.Document.DocumentType.MEETINGMINUTES:
                                            oDr["DISTRIBUTION_OPTION"] = 13;
                                            break;
                                        case CEnumerator.Document.DocumentType.COMMONEMAILATTACHMENT:
                                            oDr["DISTRIBUTION_OPTION"] = 102;
                                            break;
                                    }
                                    // Rows reach the table only here, so each parsed,
                                    // non-duplicate document type adds exactly one option row.
                                    oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);
                                    oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                                }
                            }
                        }


                        // AcceptChanges marks every added row as Unchanged before the DataSet is
                        // handed to CreateLink.
                        oDsDocLinkMaster.AcceptChanges();

                        // Any return code other than GenericError counts as success here.
                        // CreateLink takes the DataSet by ref, and the new link id is read back
                        // from LINK_ID in its first INPUT_MAIN row.
                        if (CreateLink(ref oDsDocLinkMaster) != CEnumerator.ReturnCode.GenericError)
                        {
                            if (int.TryParse(oDsDocLinkMaster.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(),
                                out iLinkId))
                            {
                                oDsLinkParam = new DataSet();
                                // The link id is used as a varchar equality filter to read
                                // LINK_DESC from LINK_HDR into sLinkDesc.
                                CSQLManager.MakeParm(ref oDsLinkParam, "LINK_ID", CEnumerator.DBManager.DataTypes.Varchar, iLinkId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                oDbManager.GetFieldValue("LINK_HDR", "LINK_DESC", ref sLinkDesc, oDsLinkParam);
                                if (CreateLinkURL(new int[]{ iLinkId }, ref oDsLocal) == CEnumerator.ReturnCode.Success)   // CreateLinkURL answers Success, as CUtility.GetLinkDetails compares it
                                {
                                    // In this branch the object is always a transmittal, so the
                                    // anchor text becomes this fixed label in place of the
                                    // LINK_DESC value just read.
                                    if (iObjectType == (int)CEnumerator.Objects.Transmittal)
                                    {
                                        sLinkDesc = "View / Download files";

                                    }
                                    // CreateLinkURL returns the URLs in the first row of
                                    // ATOM_LINK_URL. Each anchor is built only when its URL is
                                    // neither DBNull nor empty. Example: an INT_URL of u gives <a
                                    // href='u'>View / Download files </a>, with a space before the
                                    // closing tag.
                                    if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"].ToString().Length > 0)
                                    {
                                        sInternalExternalTransDocLink = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"].ToString() + "'>" +
                                                        sLinkDesc + " </a>";
                                    }
                                    // EXT_URL feeds sTransmittalDocLink, which the Transmittal
                                    // case passes right after the internal anchor.
                                    if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"].ToString().Length > 0)
                                    {
                                        sTransmittalDocLink = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"].ToString() + "'>" +
                                                    sLinkDesc + " </a>";
                                    }
                                }
                            }
                            // PROCESS_DETAILS rows from link creation are merged into the caller's
                            // oDsInput whenever CreateLink did not return GenericError, even if no
                            // link id was parsed. Nothing is merged when either DataSet lacks that
                            // table.
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS") && oDsDocLinkMaster.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsDocLinkMaster.Tables["PROCESS_DETAILS"]);
                            }
                        }
                    }
                }
                if (sFields.Contains("ATTACHMENT_EXTERNAL_WEB_LINK_LOGIN") || sFields.Contains("ATTACHMENT_EXTERNAL_WEB_LINK")
                    || sFields.Contains("ATTACHMENT_INTERNAL_WEB_LINK") || sFields.Contains("ATTACHMENT_INTERNAL_WEB_LINK_LOGIN"))
                {
                    // Attachment links are built only for BOQ clarifications, and only when query
                    // 349 for the object returns at least one row.
                    if (eObject == CEnumerator.Objects.BoqClarification)
                    {
                        oDbManager = new CDBManager(ref moBaton);
                        oDsLoggedInUser = null;
                        oDsLoginDetails = new DataSet();
                        sLocalQuery = new List<string>();
                        sLocalParam = new List<string>();
                        sLocalParam.Add(iObjectId.ToString());
                        sLocalQuery.Add(CSQLManager.GetSQL(Modules.Web_WWService, 349, sLocalParam));
                        oDsLoginDetails = oDbManager.GetData(sLocalQuery, false);
                        if (oDsLoginDetails != null && oDsLoginDetails.Tables.Count > 0 && oDsLoginDetails.Tables[0].Rows.Count > 0)
                        {
                            oDsDocLinkMaster = new DataSet();
                            oDsDocLinkMaster = GetSchemaCreateLink();
                            oDr = oDsDocLinkMaster.Tables["INPUT_MAIN"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["OBJECT_TYPE"] = iObjectType;
                            oDr["ALLOW_EXTERNAL_ACCESS"] = 1;
                            // Unlike the transmittal link, this header sets DIRECT_DOWNLOAD to 0
                            // and sets neither an OTP flag nor an expiry date.
                            oDr["DIRECT_DOWNLOAD"] = 0;
                            oDsDocLinkMaster.Tables["INPUT_MAIN"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_OBJECT_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["OBJECT_ID"] = iObjectId;
                            oDsDocLinkMaster.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Add(oDr);

                            // Eight fixed option rows follow, in the order 6, -1, 11, 13, 4, 1, 0
                            // and 10. In the transmittal mapping above these are the values for
                            // attachments, drawings, photographs, meeting minutes, materials, the
                            // option-1 types, document lists and common attachments.
                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 6;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = -1;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 11;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 13;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 4;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 1;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 0;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);

                            oDr = oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDr["DISTRIBUTION_OPTION"] = 10;
                            oDsDocLinkMaster.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(oDr);


                            oDsDocLinkMaster.AcceptChanges();

                            // This uses the same read-back as the transmittal branch: the link id
                            // comes from LINK_ID in the first INPUT_MAIN row after CreateLink.
                            if (CreateLink(ref oDsDocLinkMaster) != CEnumerator.ReturnCode.GenericError)
                            {
                                if (int.TryParse(oDsDocLinkMaster.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(),
                                    out iLinkId))
                                {
                                    oDsLinkParam = new DataSet();
                                    CSQLManager.MakeParm(ref oDsLinkParam, "LINK_ID", CEnumerator.DBManager.DataTypes.Varchar, iLinkId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    oDbManager.GetFieldValue("LINK_HDR", "LINK_DESC", ref sLinkDesc, oDsLinkParam);
                                    if (CreateLinkURL(new int[] { iLinkId }, ref oDsLocal) == CEnumerator.ReturnCode.Success)   // as CUtility.GetLinkDetails compares it
                                    {
                                        // Each requested field builds its own anchor from a
                                        // different ATOM_LINK_URL column, so several anchors can
                                        // be set in one call. sLinkDesc is overwritten before
                                        // each, so the LINK_DESC read above never reaches these
                                        // anchors.
                                        if (sFields.Contains("ATTACHMENT_INTERNAL_WEB_LINK"))
                                        {

                                            sLinkDesc = "Click here to access attachments (Internal Network)";
                                            if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"].ToString().Length > 0)
                                            {
                                                sInternalTransAttachmentLink = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["INT_URL"].ToString() + "'>" +
                                                                    sLinkDesc + " </a>";
                                            }
                                        }
                                        if (sFields.Contains("ATTACHMENT_EXTERNAL_WEB_LINK"))
                                        {
                                            sLinkDesc = "Click here to access attachments (Public Internet)";
                                            if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"].ToString().Length > 0)
                                            {
                                                sExternalTransAttachmentLink = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["EXT_URL"].ToString() + "'>" +
                                                                sLinkDesc + " </a>";
                                            }
                                        }
                                        // The LOGIN variants read the RESTRICTED_INT_URL and
                                        // RESTRICTED_EXT_URL columns and reuse the labels of the
                                        // plain internal and external links.
                                        if (sFields.Contains("ATTACHMENT_INTERNAL_WEB_LINK_LOGIN"))
                                        {
                                            sLinkDesc = "Click here to access attachments (Internal Network)";
                                            if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_INT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_INT_URL"].ToString().Length > 0)
                                            {
                                                sInternalWebLinkExternalLogin = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_INT_URL"].ToString() + "'>" +
                                                                   sLinkDesc + " </a>";
                                            }
                                        }
                                        if (sFields.Contains("ATTACHMENT_EXTERNAL_WEB_LINK_LOGIN"))
                                        {
                                            sLinkDesc = "Click here to access attachments (Public Internet)";
                                            if (oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_EXT_URL"] != DBNull.Value && oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_EXT_URL"].ToString().Length > 0)
                                            {
                                                sExternalWebLinkExternalLogin = "<a href='" + oDsLocal.Tables["ATOM_LINK_URL"].Rows[0]["RESTRICTED_EXT_URL"].ToString() + "'>" +
                                                                sLinkDesc + " </a>";
                                            }
                                        }

                                    }

                                }
                                // As in the transmittal branch, PROCESS_DETAILS is merged whenever
                                // CreateLink did not return GenericError, whether or not the link
                                // id parsed.
                                if (oDsInput.Tables.Contains("PROCESS_DETAILS") && oDsDocLinkMaster.Tables.Contains("PROCESS_DETAILS"))
                                {
                                    oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsDocLinkMaster.Tables["PROCESS_DETAILS"]);
                                }
                            }
                        }
                    }
                }

                //get all the attachments which are linked and are indexed and put in html tables
                if (sFields.Contains("TASK_LINKED_DOCS") && eObject == CEnumerator.Objects.Tasks)
                {
                    oDbManager = new CDBManager(ref moBaton);
                    sLocalQuery = new List<string>();
                    sLocalParam = new List<string>();
                    sLocalParam.Add(iObjectId.ToString());
                    sLocalQuery.Add(CSQLManager.GetSQL(Modules.Web_WWService, 223, sLocalParam));
                    // Query 223 takes the task id. Its rows are rendered by
                    // CTools.CreateHTMLTable; with no rows, message 169 is shown instead, padded
                    // with a non-breaking space on each side.
                    oDsLocal = oDbManager.GetData(sLocalQuery, false);
                    if (oDsLocal != null && oDsLocal.Tables.Count > 0 && oDsLocal.Tables[0].Rows.Count > 0 )
                    {
                        sTaskLinkedDoc = oTools.CreateHTMLTable(oDsLocal.Tables[0], true);                        
                    }
                    else
                    {
                        sTaskLinkedDoc = "&nbsp;" + CMsgManager.GetMessage(Modules.Web_WWService, 169, null, 1) + "&nbsp;";
                    }
                    // oInnerHtmlTables is passed by ref, so a dictionary created here reaches the
                    // caller.
                    if (oInnerHtmlTables == null)
                    {
                        oInnerHtmlTables = new Dictionary<string, string>();
                    }
                    // An existing TASK_LINKED_DOCS entry is kept as it is; the newly built table
                    // is dropped rather than overwriting it.
                    if (!oInnerHtmlTables.ContainsKey("TASK_LINKED_DOCS"))
                    {
                        oInnerHtmlTables.Add("TASK_LINKED_DOCS", "<b>Linked Documents:</b>" + sTaskLinkedDoc);
                    }                    
                }

                // Both lookups filter USER_MSTR on the baton's login name. The USER_NAME and
                // EXT_MAIL_ID found are passed only by the Document and Tasks cases.
                if (sFields.Contains("LOGGED_IN_USER"))
                {
                    oDbManager = new CDBManager(ref moBaton);
                    oDsLoggedInUser = new DataSet();
                    CSQLManager.MakeParm(ref oDsLoggedInUser, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Varchar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);

                    oDbManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sUserName, oDsLoggedInUser);
                }
                if (sFields.Contains("EXT_MAIL_ID"))
                {
                    oDbManager = new CDBManager(ref moBaton);
                    oDsLoggedInUser = new DataSet();
                    CSQLManager.MakeParm(ref oDsLoggedInUser, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Varchar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);

                    oDbManager.GetFieldValue("USER_MSTR", "EXT_MAIL_ID", ref sExternalMailId, oDsLoggedInUser);
                }
                // Every case that keeps this list starts with object id, routing id and routing
                // sub id at positions 0, 1 and 2; cases that build a new list drop them. The query
                // texts take parameters by position, so the add order in each case must match its
                // query number.
                sLocalParam = new List<string>();
                sLocalParam.Add(iObjectId.ToString());
                sLocalParam.Add(iRoutingId.ToString());
                sLocalParam.Add(iRoutingSubId.ToString());
                // An empty field list sets Failure and builds no query.
                if (sFields.Count > 0)
                {
                    // The switch tests the raw integer, which equals the parsed eObject used in
                    // the link sections above.
                    switch (iObjectType)
                    {
                        case (int)CEnumerator.Objects.Document:                                 
                            oDbManager = new CDBManager(ref moBaton);
                            liQuery = new List<string>();
                            liQuery.Add(((int)CEnumerator.Objects.Document).ToString());
                            liQuery.Add(((int)CEnumerator.Objects.Document).ToString());
                            oDsReport = new DataSet();
                            // Query 398 takes a pair of object type ids and yields the FIELD_NAMES
                            // text. If it returns no row, sQuery_temp stays empty and an empty
                            // string goes into the parameter list.
                            oDsReport = oDbManager.GetData(CSQLManager.GetSQL(Modules.Web_WWService, 398, liQuery), false);                            
                            if (oDsReport != null && oDsReport.Tables.Count > 0 && oDsReport.Tables[0].Rows.Count > 0 )
                            {
                                sQuery_temp =  oDsReport.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                            }
                            // Document passes twenty parameters: the three above, six URLs and
                            // four workflow values. Then come the user name, the field names, the
                            // send-operations URL, the literal 1, the external mail id, the
                            // mail-to user name and the UTC offset.
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);                            
                            sLocalParam.Add(sInternalSpectorUrl);
                            sLocalParam.Add(sExternalSpectorUrl);
                            sLocalParam.Add(sInternalTransUrl);
                            sLocalParam.Add(sExternalTransUrl);
                            // With a routing id, query 152 of Data_Mgmt fills only the workflow
                            // values the caller left at zero or below. Example: defaults iWFTeamId
                            // = -1 and iResponse = -1 with a routing row of team 7 and a null
                            // RESPONSE give team 7 and response -1.
                            if (iRoutingId > 0)
                            {
                                liQuery = new List<string>();
                                liQuery.Add(iRoutingId.ToString());
                                oDsLocal = new DataSet();
                                oDsLocal = oDbManager.GetData(CSQLManager.GetSQL(Modules.Data_Mgmt, 152, liQuery), false);
                                if (oDsLocal != null && oDsLocal.Tables.Count > 0 && oDsLocal.Tables[0].Rows.Count > 0)
                                {
                                    if (iWFTeamId <= 0)
                                    {
                                        // WF_TEAM_ID and DESTINATION_STAGE_ID are converted
                                        // without a DBNull check, unlike the source stage and
                                        // response. A null in either ends the call in the catch
                                        // block.
                                        iWFTeamId = Convert.ToInt32(oDsLocal.Tables[0].Rows[0]["WF_TEAM_ID"]);
                                    }
                                    if (iSourceStageId <= 0)
                                    {
                                        if (oDsLocal.Tables[0].Rows[0]["SOURCE_STAGE_ID"] != DBNull.Value && oDsLocal.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString().Length > 0)
                                        {
                                            iSourceStageId = Convert.ToInt32(oDsLocal.Tables[0].Rows[0]["SOURCE_STAGE_ID"]);
                                        }
                                    }
                                    if (iDestinationStageId <= 0)
                                    {
                                        iDestinationStageId = Convert.ToInt32(oDsLocal.Tables[0].Rows[0]["DESTINATION_STAGE_ID"]);
                                    }
                                    if (iResponse <= 0)
                                    {
                                        if (oDsLocal.Tables[0].Rows[0]["RESPONSE"] != DBNull.Value && oDsLocal.Tables[0].Rows[0]["RESPONSE"].ToString().Length > 0)
                                        {
                                            iResponse = Convert.ToInt32(oDsLocal.Tables[0].Rows[0]["RESPONSE"]);
                                        }
                                    }
                                }
                            }
                            sLocalParam.Add(iWFTeamId.ToString());
                            sLocalParam.Add(iSourceStageId.ToString());
                            sLocalParam.Add(iDestinationStageId.ToString());
                            sLocalParam.Add(iResponse.ToString());

                            sLocalParam.Add(sUserName.ToString());
                            // Each single quote in the field-name text is replaced by the marker
                            // *_NCS_SINGLE_QUOTES_* before it becomes a parameter, so the value
                            // placed into the query text holds no raw quote characters.
                            sLocalParam.Add(sQuery_temp.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sLocalParam.Add(sWorkflowSendOperationsUrl.ToString());
                            sLocalParam.Add("1");
                            // A null external mail id becomes an empty string, so its parameter
                            // position is still filled.
                            if (sExternalMailId != null)
                            {
                                sLocalParam.Add(sExternalMailId);
                            }
                            else
                            {
                                sLocalParam.Add("");
                            }
                            if (liAdditionalInfo != null)
                            {
                                // MAIL_TO_USERNAME supplies the first item of its list. An empty
                                // list under that key makes the index throw, and the call ends in
                                // the catch block. Without the key, an empty string holds the
                                // slot.
                                if (liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("MAIL_TO_USERNAME"))
                                {
                                    List<string> lsInfo = liAdditionalInfo["MAIL_TO_USERNAME"];
                                    sLocalParam.Add(lsInfo[0].ToString());
                                }
                                else
                                {
                                    sLocalParam.Add("");
                                }
                               
                            }
                            else
                            {
                                sLocalParam.Add("");
                            }
                           
                            // The offset is the local clock's, shown as UTC followed by the zzz
                            // format; at an offset of +05:30 the value is UTC+05:30.
                            sLocalParam.Add("UTC" + DateTime.Now.ToString("zzz"));
                            // The filled query text is handed to CSQLManager.FilterFields with the
                            // requested fields joined by commas; for fields A and B the second
                            // argument is A,B.
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 71, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Tasks:                            
                            oDbManager = new CDBManager(ref moBaton);
                            liQuery = new List<string>();
                            liQuery.Add(((int)CEnumerator.Objects.Tasks).ToString());
                            liQuery.Add(((int)CEnumerator.Objects.Tasks).ToString());

                            oDsReport = new DataSet();
                            oDsReport = oDbManager.GetData(CSQLManager.GetSQL(Modules.Web_WWService, 398, liQuery), false);
                            if (oDsReport != null && oDsReport.Tables.Count > 0 && oDsReport.Tables[0].Rows.Count > 0)
                            {
                                sQuery_temp = oDsReport.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                            }

                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            // Tasks passes fifteen parameters: the three base values, the atom
                            // pair and the four workflow values as given, with no routing lookup.
                            // Then come the user name, the field names, an empty string from
                            // DBNull.Value.ToString(), the external mail id, the mail-to user name
                            // and the UTC offset.
                            sLocalParam.Add(iWFTeamId.ToString());
                            sLocalParam.Add(iSourceStageId.ToString());
                            sLocalParam.Add(iDestinationStageId.ToString());
                            sLocalParam.Add(iResponse.ToString());

                            sLocalParam.Add(sUserName.ToString());
                            sLocalParam.Add(sQuery_temp.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sLocalParam.Add(DBNull.Value.ToString());
                            sLocalParam.Add(sExternalMailId);
                            if (liAdditionalInfo != null)
                            {
                                if (liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("MAIL_TO_USERNAME"))
                                {
                                    List<string> lsInfo = liAdditionalInfo["MAIL_TO_USERNAME"];
                                    sLocalParam.Add(lsInfo[0].ToString());
                                }
                                else
                                {
                                    sLocalParam.Add("");
                                }
                            }
                            else
                            {
                                sLocalParam.Add("");
                            }

                            sLocalParam.Add("UTC" + DateTime.Now.ToString("zzz"));
                            // Only Tasks and Transmittal wrap the filtered query with MakeOrder,
                            // sorting on TRANS_ID in descending order.
                            sTmplt = CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 72, sLocalParam), string.Join(",", sFields.ToArray())), "TRANS_ID", CEnumerator.DBManager.OrderBy.Desc);
                            break;
                        case (int)CEnumerator.Objects.WorkFlow:                            
                            // WorkFlow puts the four workflow values before the atom pair, the
                            // reverse of the Document order.
                            sLocalParam.Add(iWFTeamId.ToString());
                            sLocalParam.Add(iSourceStageId.ToString());
                            sLocalParam.Add(iDestinationStageId.ToString());
                            sLocalParam.Add(iResponse.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            if (liAdditionalInfo != null)
                            {
                                // IDOC_ID is normalised through an integer, so 007 becomes 7. A
                                // missing key or a null or empty list passes the text null
                                // instead. A non-numeric value throws and the call ends in the
                                // catch block.
                                if (liAdditionalInfo.Count>0 && liAdditionalInfo.Keys.Contains("IDOC_ID"))
                                {
                                    List<string> lsInfo = liAdditionalInfo["IDOC_ID"];
                                    if (lsInfo != null && lsInfo.Count() > 0)
                                    {
                                        sLocalParam.Add(Convert.ToInt32(lsInfo[0]).ToString());
                                    }
                                    else
                                    {
                                        sLocalParam.Add("null");
                                    }                                    
                                }
                                else
                                {
                                    sLocalParam.Add("null");
                                }
                                
                            }
                            else
                            {
                                sLocalParam.Add("null");
                            }                            

                            if (liAdditionalInfo != null)
                            {
                                if (liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("MAIL_TO_USERNAME"))
                                {
                                    List<string> lsInfo = liAdditionalInfo["MAIL_TO_USERNAME"];
                                    sLocalParam.Add(lsInfo[0].ToString());
                                }
                                else
                                {
                                    sLocalParam.Add("");
                                }

                            }
                            else
                            {
                                sLocalParam.Add("");
                            }

                            sLocalParam.Add("UTC" + DateTime.Now.ToString("zzz"));
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 73, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Workteam:                            
						    // Workteam and Vendor pass only the three base values and the four
						    // workflow values, seven in all, with no URL or field-name lookup.
						    sLocalParam.Add(iWFTeamId.ToString());
                            sLocalParam.Add(iSourceStageId.ToString());
                            sLocalParam.Add(iDestinationStageId.ToString());
                            sLocalParam.Add(iResponse.ToString());
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 74, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Vendor:
							sLocalParam.Add(iWFTeamId.ToString());
                            sLocalParam.Add(iSourceStageId.ToString());
                            sLocalParam.Add(iDestinationStageId.ToString());
                            sLocalParam.Add(iResponse.ToString());
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 75, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Transmittal:                           
                            oDbManager = new CDBManager(ref moBaton);
                            oDsLoggedInUser = new DataSet();
                            CSQLManager.MakeParm(ref oDsLoggedInUser, "TRANS_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            oDbManager.GetFieldValue("TRANSMITTAL_MST", "PROJECT_ID", ref iProjectId, oDsLoggedInUser);
                            liQuery = new List<string>();
                            // Unlike the other cases, query 398 gets DistGroup then Transmittal as
                            // its two ids rather than the same type twice.
                            liQuery.Add(((int)CEnumerator.Objects.DistGroup).ToString());
                            liQuery.Add(((int)CEnumerator.Objects.Transmittal).ToString());
                            oDsReport = new DataSet();
                            oDsReport = oDbManager.GetData(CSQLManager.GetSQL(Modules.Web_WWService, 398, liQuery), false);
                            if (oDsReport != null && oDsReport.Tables.Count > 0 && oDsReport.Tables[0].Rows.Count > 0)
                            {
                                sQuery_temp = oDsReport.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                            }

                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            // The two anchors from the distribution-link section follow the atom
                            // pair. Both are empty unless a dist web-link field was requested. The
                            // list holds ten parameters in all.
                            sLocalParam.Add(sInternalExternalTransDocLink);
                            sLocalParam.Add(sTransmittalDocLink);

                            sLocalParam.Add(sQuery_temp.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sLocalParam.Add(DBNull.Value.ToString());
                            sTmplt = CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 76, sLocalParam), string.Join(",", sFields.ToArray())), "TRANS_ID", CEnumerator.DBManager.OrderBy.Desc);
                            break;
                        case (int)CEnumerator.Objects.Users:
                            oDbManager = new CDBManager(ref moBaton);
                            liQuery = new List<string>();
                            liQuery.Add(((int)CEnumerator.Objects.Users).ToString());
                            liQuery.Add(((int)CEnumerator.Objects.Users).ToString());
                            oDsReport = new DataSet();
                            oDsReport = oDbManager.GetData(CSQLManager.GetSQL(Modules.Web_WWService, 398, liQuery), false);
                            if (oDsReport != null && oDsReport.Tables.Count > 0 && oDsReport.Tables[0].Rows.Count > 0)
                            {
                                sQuery_temp = oDsReport.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                            }
                            // Users passes seven parameters: the base three, the atom pair, the
                            // field names and an empty string.
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sLocalParam.Add(sQuery_temp.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sLocalParam.Add(DBNull.Value.ToString());
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 105, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Distribution:                            
                            // Distribution uses only the three base parameters; DistributionUser
                            // below adds one empty string to them.
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 111, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
			            case (int)CEnumerator.Objects.DistributionUser:
                            sLocalParam.Add(DBNull.Value.ToString());
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 180, sLocalParam), string.Join(",", sFields.ToArray()));
				            break;
                        case (int)CEnumerator.Objects.Meeting:
                            // Meeting passes the base three, the atom pair and then the internal
                            // and external meeting attachment links.
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							sLocalParam.Add(sMeetingAttachmentLinkInternal);
							sLocalParam.Add(sMeetingAttachmentLinkExternal);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 99, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
						// BOQ Clarification Email Template
						case (int)CEnumerator.Objects.BoqClarification:																			
							// This case gets ten parameters: the base three, the atom pair, an
							// empty slot and the four attachment anchors. The anchors go in the
							// order external login, external, internal, internal login, which
							// differs from the order they were built in.
							sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sLocalParam.Add(DBNull.Value.ToString());
                            sLocalParam.Add(sExternalWebLinkExternalLogin);
							sLocalParam.Add(sExternalTransAttachmentLink);
							sLocalParam.Add(sInternalTransAttachmentLink);
                            sLocalParam.Add(sInternalWebLinkExternalLogin);
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 200, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
                        case (int)CEnumerator.Objects.TenderShortlisting:
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 263, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
                        case (int)CEnumerator.Objects.Register:
                            // Register and the cases below that assign a new list drop the routing
                            // ids and build only the parameters their query takes; here that is
                            // the object id and the view-request link.
                            sLocalParam = new List<string>();
                            sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sHyperLinkViewRequest);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 275, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
						//Case Daily Check List
						case (int)CEnumerator.Objects.DailyCheckList:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sLocalParam.Add(sPreQualLink);
                            // This is the baton's sUserName, not the USER_NAME looked up from
                            // USER_MSTR.
                            sLocalParam.Add(moBaton.sUserName);
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 276, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.TenderOfferLetterHTML:
                            // The offer-letter list holds only the four URLs, with no object id.
                            sLocalParam = new List<string>();
							sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sLocalParam.Add(sAppRejAtomInternalUrl);
                            sLocalParam.Add(sAppRejAtomExternalUrl);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 272, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
                        case (int)CEnumerator.Objects.VendorReg:
                            oDbManager = new CDBManager(ref moBaton);
                            liQuery = new List<string>();
                            liQuery.Add(((int)CEnumerator.Objects.VendorReg).ToString());
                            liQuery.Add(((int)CEnumerator.Objects.VendorReg).ToString());
                            oDsReport = new DataSet();
                            oDsReport = oDbManager.GetData(CSQLManager.GetSQL(Modules.Web_WWService, 398, liQuery), false);
                            if (oDsReport != null && oDsReport.Tables.Count > 0 && oDsReport.Tables[0].Rows.Count > 0)
                            {
                                sQuery_temp = oDsReport.Tables[0].Rows[0]["FIELD_NAMES"].ToString();
                            }
                            // VendorReg reads its FIELD_NAMES first and then starts a new list of
                            // five: object id, atom pair, the baton's user name and the marked
                            // field names.
                            sLocalParam = new List<string>();
                            sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sLocalParam.Add(moBaton.sUserName);
                            sLocalParam.Add(sQuery_temp.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 286, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
						case (int)CEnumerator.Objects.Tenders:																			
                            sLocalParam = new List<string>();
                            sLocalParam.Add(iObjectId.ToString());
							sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							sLocalParam.Add(sTenderApproveLinkExternal);
							sLocalParam.Add(sTenderApproveLinkInternal);
							sLocalParam.Add(sTenderRejectLinkExternal);
                            // VENDOR_ORIGIN_ID is passed as an integer string, with -1 when
                            // absent. Its first item must parse as an integer, or the call ends in
                            // the catch block.
                            if (liAdditionalInfo != null && liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                            {
                                List<string> liInfo = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                sLocalParam.Add(Convert.ToInt32(liInfo[0]).ToString());
                            }
                            else
                            {
                                sLocalParam.Add("-1");
                            }
                            sLocalParam.Add(sReverseBiddingWebLinkExternal);
                            sLocalParam.Add(sBidRoomWebLinkExternal);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 297, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.ApproveRejectTenderOffer:																			
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 301, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.OfflineTender:
                            sLocalParam = new List<string>();
						 	sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 314, sLocalParam), string.Join(",", sFields.ToArray()));
                            break;
						//Standard Email Template
						case (int)CEnumerator.Objects.OtherSendMail:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 308, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.BoqDoc:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 309, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.DailyVerification:
						// Daily verification and daily qualification share query 310 with the
						// object id as its only parameter.
						case (int)CEnumerator.Objects.DailyQualification:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 310, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.ActiveOperaions:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 306, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.BoqBidroom:		
                            // BoqBidroom passes the object id, the atom pair and the same three
                            // tender links that Tenders passes, without the vendor origin or
                            // bidding links.
                            sLocalParam = new List<string>();
                            sLocalParam.Add(iObjectId.ToString());
							sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							sLocalParam.Add(sTenderApproveLinkExternal);
							sLocalParam.Add(sTenderApproveLinkInternal);
							sLocalParam.Add(sTenderRejectLinkExternal);
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 318, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.BulkEmailHTML:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 327, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.HtmlMailTemp:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 334, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.MeetingSession:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
							sLocalParam.Add(sSessionWebLinkInternal);
							sLocalParam.Add(sSessionWebLinkExternal);							
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 359, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
						case (int)CEnumerator.Objects.SystemGeneratedTz:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
                            // MAIL_TO_USER_ID is passed through an integer conversion and defaults
                            // to 0 when not supplied.
                            if (liAdditionalInfo != null && liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("MAIL_TO_USER_ID"))
                            {
                                List<string> liInfo = liAdditionalInfo["MAIL_TO_USER_ID"];
                                sLocalParam.Add(Convert.ToInt32(liInfo[0]).ToString());
                            }
                            else
                            {
                                sLocalParam.Add("0");
                            }
                            sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Web_WWService, 367, sLocalParam), string.Join(",", sFields.ToArray()));							
							break;
						case (int)CEnumerator.Objects.TenderAttachments:
                            sLocalParam = new List<string>();
							sLocalParam.Add(iObjectId.ToString());
                            sLocalParam.Add(sInternalAtomUrl);
                            sLocalParam.Add(sExternalAtomUrl);
							// This case takes its query from the Tender module rather than from
							// Web_WWService.
							sTmplt = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Tender, 79, sLocalParam), string.Join(",", sFields.ToArray()));
							break;
                        default:
                            // A type with no case sets Failure. sTmplt stays empty, so the check
                            // below leaves Failure in place.
                            eReturnCode = CEnumerator.ReturnCode.Failure;
                            break;
                    }
                }

                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Failure;
                }

                // At most one query is appended per call. The query is only built here, not run,
                // which is why the code is SuccessWithNoData; a template that comes back empty
                // leaves the earlier code unchanged.
                if (sTmplt.Length > 0)
                {
                    sQuery.Add(sTmplt);
                    eReturnCode = CEnumerator.ReturnCode.SuccessWithNoData;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the parse and index errors noted above, returns
                // GenericError and logs message 1 with the exception text. sQuery keeps whatever
                // it held before the failing step.
                eReturnCode = CEnumerator.ReturnCode.GenericError;                
                sMsg = new List<string>();
                sMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Web_WWService, 1, sMsg, 1), string.Empty, -1, -1, string.Empty,
                         1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                // Runs on every exit, including the early return for an unparsable object type.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDsDocLinkMaster = null;
                oDsLinkParam = null;
                oTools = null;
                sMsg = null;
                sLocalParam = null;
                sLocalQuery = null;
            }
            return eReturnCode;
        }                      
        //2023.1.1 INTERPRETER CODE FOR MESSAGES END -->
    }
}
