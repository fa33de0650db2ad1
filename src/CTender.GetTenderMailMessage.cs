/*
 * Builds the subject and HTML body of a tender notification mail and returns them as a one-row
 * table with SUBJECT and MESSAGE columns. Request properties supply the object id, object type,
 * mail operation and template. The operation is mapped to a sub-operation. For a tender, a
 * template is chosen from the caller or from the tender's stored settings, and the default mail
 * for the operation is the fallback. Any other object reads the template or default mail straight
 * from SQL. Six link tags are handed to the mail builders as omitted tags, and their HTML-encoded
 * forms are turned back into literal tags. Outcome and errors are reported through moBaton's
 * messages, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CObject;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using System.Web;
using System.Data.Common;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Retrieves the subject and message of a tender mail
        /// </summary>
        /// <param name="oGetTenderMailMsgRequest">Request to retrieve mail message</param>
        /// <returns>DataResponse : Single row 2 columns "SUBJECT" and "MESSAGE"</returns>
        public DataResponse GetTenderMailMessage(DataRequest oGetTenderMailMsgRequest)
        {
            // Diagnostics are bracketed: Watcher is raised at the start here and Farewell in the
            // finally block, so both run on every exit path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default(CDBManager);
            List<string> oErrorParams = default(List<string>);
            List<string> oSQLParams = default(List<string>);
            List<string> sSQL = default(List<string>);
            DataResponse oResponse = new DataResponse();
            String sErrorMsg = string.Empty;

            // Each of these starts at -1, meaning "not supplied". Later checks use > 0 or < 1, so
            // a supplied 0 or negative value behaves exactly like a missing one.
            Int64 lTenderHdrId = -1;
            Int64 lTenderHdrDocType = -1;
            Int64 lMailOptId = -1;
            Int64 lMailTemplateId = -1;
            CMail oMail = default(CMail);
            string sTempBody = string.Empty;
            string sSuject = string.Empty;
            DataSet oDataSet = default(DataSet);
            CTools oCTools = default(CTools);

            // Stays -1 when the operation matches none of the mapped operations, and that -1 is
            // still passed to the default-mail lookups.
            int iSubMailTypeId = -1;

            // Starts at -1 and keeps it when no column is chosen for the operation. int.TryParse
            // writes 0 on failure, so an empty or non-numeric column also fails the > 0 test.
            int iTmpMailTemplateId = -1;



            Dictionary<string, List<string>> oAdditionalInfo = new Dictionary<string, List<string>>();
            try
            {

                oDiag.WrenchDiagnosis(DiagnosisTrigger.Watcher);
                // A missing request or property list ends with a warning status and a response
                // whose DataList is never set.
                if (oGetTenderMailMsgRequest == null || oGetTenderMailMsgRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, TenderMessages.MissingRequestParam), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.ProcessStatus.UnsuccessWithWarning);
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.UnsuccessWithWarning;
                    return oResponse;
                }
                #region FORCE-FIT REQUEST PARAMETERS BASED ON MAIL OPERATION ID


                // Names are matched case-insensitively through ToUpper, and a non-string PROPERTY
                // is skipped. A value is taken only when it is boxed as Int64, so an Int32 value
                // leaves the -1. If a name repeats, the last matching entry wins.
                for (int index = 0; index < oGetTenderMailMsgRequest.objectProperties.Count; index++)
                {


                    if ((oGetTenderMailMsgRequest.objectProperties[index].PROPERTY is string) && (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY.ToUpper() == "OBJECT_ID"))
                    {
                        if (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE is System.Int64)
                            lTenderHdrId = oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE;
                    }
                    else if ((oGetTenderMailMsgRequest.objectProperties[index].PROPERTY is string) && (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY.ToUpper() == "OBJECT_TYPE"))
                    {
                        if (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE is System.Int64)
                            lTenderHdrDocType = oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE;
                    }
                    else if ((oGetTenderMailMsgRequest.objectProperties[index].PROPERTY is string) && (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY.ToUpper() == "MAIL_OPERATION_ID"))
                    {
                        if (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE is System.Int64)
                            lMailOptId = oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE;
                    }
                    else if ((oGetTenderMailMsgRequest.objectProperties[index].PROPERTY is string) && (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY.ToUpper() == "MAIL_TEMPLATE_ID"))
                    {
                        if (oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE is System.Int64)
                            lMailTemplateId = oGetTenderMailMsgRequest.objectProperties[index].PROPERTY_VALUE;
                    }
                }
                #endregion FORCE-FIT REQUEST PARAMETERS BASED ON MAIL OPERATION ID

                oAdditionalInfo = new Dictionary<string, List<string>>();
                // These six tags go to both mail builders under OMITED_TAGS, and the same list
                // drives the tag restoration after the lookups. A tag added here also needs its
                // own replacement below.
                oAdditionalInfo.Add("OMITED_TAGS", new List<string>() {
                        "<<Vendor Reject Web Access Link>>", "<<Vendor Approve Web Access Link>>",
                        "<<Tender Attachments Link-External>>", "<<External Web Access Link>>", "<<Internal Web Access Link>>",
                        "<<Reverse Bidding External Web Access Link>>" });


                // Maps the operation to its sub-operation, for example SendTender_POIssued to
                // LumpSumExtentionOrder. Any other positive operation keeps -1.
                if (lMailOptId > 0)
                {
                    if (lMailOptId == (int)MailOperation.SendTender_Bid_Submission_Reply)
                        iSubMailTypeId = (int)ERPMailSubOperation.BidSubmission;
                    else if (lMailOptId == (int)MailOperation.SendTender_Invitation)
                        iSubMailTypeId = (int)ERPMailSubOperation.Invitation;
                    else if (lMailOptId == (int)MailOperation.SendTender_Publishing)
                        iSubMailTypeId = (int)ERPMailSubOperation.PublishTender;
                    else if (lMailOptId == (int)MailOperation.SendTender_Republishing)
                        iSubMailTypeId = (int)ERPMailSubOperation.RepublishTender;
                    else if (lMailOptId == (int)MailOperation.SendTender_Closure)
                        iSubMailTypeId = (int)ERPMailSubOperation.CloseTender;
                    else if (lMailOptId == (int)MailOperation.SendTender_Reminder)
                        iSubMailTypeId = (int)ERPMailSubOperation.TenderReminder;
                    else if (lMailOptId == (int)MailOperation.SendTender_Obsolete)
                        iSubMailTypeId = (int)ERPMailSubOperation.ObsoleteTender;
                    else if (lMailOptId == (int)MailOperation.SendTender_POIssued)
                        iSubMailTypeId = (int)ERPMailSubOperation.LumpSumExtentionOrder;
                    else if (lMailOptId == (int)MailOperation.SendTender_CloseWithAwardPending)
                        iSubMailTypeId = (int)ERPMailSubOperation.CloseTenderWithAwardPending;
                }


                sSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oMail = new CMail(ref moBaton);
                // The template/default-mail builder path is used only for a positive id whose
                // object type equals Objects.Tender. Everything else, including a tender with no
                // id, takes the direct SQL branch.
                if (lTenderHdrId > 0 && lTenderHdrDocType == (int)Objects.Tender)
                {
                    // A positive template id from the caller takes precedence. The tender's stored
                    // template is looked up only when none was given.
                    if (lMailTemplateId < 1)
                    {
                        sSQL = new List<string>();
                        oSQLParams = new List<string>();
                        oSQLParams.Add(lTenderHdrId.ToString());
                        // Only the first row of the first table is read, and the operation selects
                        // which template column to parse.
                        sSQL.Add(CSQLManager.GetSQL(Modules.TENDER, TenderSQL.GET_MailTemplate_ByDocId, oSQLParams));
                        DataSet tmpDsTndrRoot = new DataSet();
                        tmpDsTndrRoot = oDBManager.GetData(sSQL, false);
                        if (tmpDsTndrRoot != null && tmpDsTndrRoot.Tables.Count > 0 && tmpDsTndrRoot.Tables[0].Rows.Count > 0)
                        {

                            // SendTender_CloseWithAwardPending has no column in this chain, so it
                            // keeps -1 and falls through to the default mail.
                            if (lMailOptId == (int)MailOperation.SendTender_Bid_Submission_Reply)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Invitation)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["INVITATION_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Publishing)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["PUBLISHING_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Republishing)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["REPUBLISHING_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Closure)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["CLOSURE_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Reminder)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["REMINDER_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_Obsolete)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["OBSOLETE_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            else if (lMailOptId == (int)MailOperation.SendTender_POIssued)
                                int.TryParse(tmpDsTndrRoot.Tables[0].Rows[0]["PO_ISSUED_TEMPLATE_ID"].ToString(), out iTmpMailTemplateId);
                            // Example: INVITATION_TEMPLATE_ID holding "0" or an empty value parses
                            // to 0, so lMailTemplateId stays -1 and the default mail for the
                            // operation is used instead.
                            if (iTmpMailTemplateId > 0)
                            {
                                lMailTemplateId = iTmpMailTemplateId;
                            }
                        }
                    }

                    // A configured template is preferred, with the default mail as the fallback.
                    // If neither id is positive, subject and body remain empty strings.
                    if (lMailTemplateId > 0)
                        oMail.GetConfiguredMail((int)lMailTemplateId, Objects.Tender, (int)lTenderHdrId, new List<int>() { (int)lTenderHdrId }, ref sSuject, ref sTempBody, oAdditionalInfo);
                    else if (lMailOptId > 0)
                        oMail.GetDefaultMail(new MailHeader() { OPERATION_ID = (int)lMailOptId, SUB_OPERATION_ID = iSubMailTypeId, CONTENT_TYPE = (int)ERPContentType.Html, OBJECT_ID = new List<int>() { (int)lTenderHdrId }, ADDITIONAL_INFORMATION = oAdditionalInfo }, ref sSuject, ref sTempBody);

                }
                else
                {
                    // Without a tender context the text comes straight from SQL. The template
                    // query's field list aliases HEADER_MESSGE as MESSAGE so that either query
                    // exposes the SUBJECT and MESSAGE columns read below.
                    if (lMailTemplateId > 0)
                    {
                        sSQL = new List<string>();
                        oSQLParams = new List<string>();
                        oSQLParams.Add(lMailTemplateId.ToString());
                        sSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MASTER, MasterSQL.GetMailTemplateById, oSQLParams), "SUBJECT,HEADER_MESSGE MESSAGE"));
                    }
                    else if (lMailOptId > 0)
                    {
                        // The parameter order is operation id, sub-operation id, then "1".
                        // Unmatched operations send -1 as the sub-operation.
                        oSQLParams = new List<string>();
                        oSQLParams.Add(lMailOptId.ToString());
                        oSQLParams.Add(iSubMailTypeId.ToString());
                        oSQLParams.Add("1");
                        sSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.COMMON, CommonSQL.GetDefaultMailByOperationId, oSQLParams), "SUBJECT,MESSAGE"));
                    }

                    // sSQL holds no statement when neither a template nor an operation id was
                    // given. Only the first returned row is used, and no row leaves subject and
                    // body empty.
                    oDataSet = new DataSet();
                    oDataSet = oDBManager.GetData(sSQL, false);
                    if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                    {
                        sSuject = oDataSet.Tables[0].Rows[0]["SUBJECT"].ToString();
                        sTempBody = oDataSet.Tables[0].Rows[0]["MESSAGE"].ToString();

                    }

                }
                // revert encoded tags, so the message will show the tags
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Reject Web Access Link>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;Vendor Reject Web Access Link&gt;&gt;", "<<Vendor Reject Web Access Link>>");
                // Each check succeeds while its tag is in the omitted list built above. The
                // Replace turns the HTML-encoded form back into the literal tag, so
                // "&lt;&lt;Internal Web Access Link&gt;&gt;" becomes "<<Internal Web Access
                // Link>>" in the returned body.
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<Vendor Approve Web Access Link>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;Vendor Approve Web Access Link&gt;&gt;", "<<Vendor Approve Web Access Link>>");
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<Tender Attachments Link-External>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;Tender Attachments Link-External&gt;&gt;", "<<Tender Attachments Link-External>>");
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<External Web Access Link>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;External Web Access Link&gt;&gt;", "<<External Web Access Link>>");
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<Internal Web Access Link>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;Internal Web Access Link&gt;&gt;", "<<Internal Web Access Link>>");
                if (oAdditionalInfo["OMITED_TAGS"].Contains("<<Reverse Bidding External Web Access Link>>"))
                    sTempBody = sTempBody.Replace("&lt;&lt;Reverse Bidding External Web Access Link&gt;&gt;", "<<Reverse Bidding External Web Access Link>>");

                // The result is always a single row, even when subject and body are empty, so
                // callers can read row 0 without checking the row count.
                oDataSet = new DataSet();
                var oTblRes = new DataTable("TENDER_MAIL_MESSAGE");
                oTblRes.Columns.Add("SUBJECT", typeof(System.String));
                oTblRes.Columns.Add("MESSAGE", typeof(System.String));
                oDataSet.Tables.Add(oTblRes);
                var oRow = oTblRes.NewRow();
                oRow["SUBJECT"] = sSuject;
                oRow["MESSAGE"] = sTempBody;
                oTblRes.Rows.Add(oRow);

                oCTools = new CTools(ref moBaton);
                // The table is handed back converted by DataSetToList rather than as a DataSet.
                oResponse.DataList = oCTools.DataSetToList(oDataSet);

                // Success is set only when execution reaches this point. An empty subject or body
                // still counts as successful.
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.Successful;

            }
            catch (Exception ex)
            {

                // The exception message becomes a parameter of the mail error text, added with
                // Unsuccessful status. DataList is left unset if the failure came before the
                // conversion above.
                oErrorParams = new List<string>();
                oErrorParams.Add(ex.Message);
                (moBaton).Messages.Add(CMsgManager.GetMessage(Modules.ERP_MAIL, ERPMailMessages.ERP_MAIL_ERROR1, oErrorParams), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.ProcessStatus.Unsuccessful);

            }
            finally
            {
                // Farewell here pairs with the Watcher call at the start. It also runs after the
                // early return for a missing request.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Farewell);
                oDiag = null;
                oDBManager = null;
                oErrorParams = null;

                oSQLParams = null;
                sSQL = null;

                oDataSet = null;
                oMail = null;

                oCTools = null;
            }

            // The same response object is returned on success and on the exception path. Callers
            // must check moBaton's messages to tell them apart.
            return oResponse;
        }

    }//end of class

}//end of namespace
