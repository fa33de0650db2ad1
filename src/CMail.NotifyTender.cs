/*
 * Builds tender notification mails by adding rows to a mail schema DataSet that the caller passes
 * in. NotifyTender checks the request, then switches on the header's sub-operation. Each case gets
 * a subject and message from one of three sources: the request's own text, a template id read from
 * the database, or the default mail. It then adds an INPUT_MAIN row plus internal and, in some
 * cases, external recipient rows. A shared PROCESS_ID ties the rows together: the request's
 * process id when one mail has many recipients, or a new random id when each recipient gets a
 * separate mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Services;
using System.Net.Mail;
using System.Net.Configuration;

namespace PelvaNix
{
    using Wrench_DataContract.Mail;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    using static Wrench_Shared.CEnumerator;
    public partial class CMail
    {
        /// <summary>
        /// Returns Successful once the chosen case has finished, even when that case queued
        /// nothing. Returns Failed when request fields are missing, when a text helper reports
        /// Failed, or when any exception occurs. oDsMailSchema is both input and output: every case
        /// first passes it to GetInputSchema and then adds rows to its INPUT_MAIN,
        /// INPUT_MAIL_RECIPIENTS_INTERNAL and INPUT_MAIL_RECIPIENTS_EXTERNAL tables, so the caller
        /// reads the queued mails from it afterwards. Several cases also write into
        /// oMailList.mailHeader, so the caller's header can come back with different
        /// ADDITIONAL_INFORMATION.
        /// </summary>
        private CEnumerator.ReturnCode NotifyTender(MailList oMailList, ref DataSet oDsMailSchema)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default(CDBManager);
            CUtility oUtility = default(CUtility);
            CMail oMail = default(CMail);
            List<string> lsMessages = new List<string>();
            List<string> lsTab = new List<string>();
            // Starts as Failed and becomes Successful only on the last statement of the try. So
            // the validation return, each helper-failure return and the catch block all return
            // Failed without setting it again.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failed;
            int nOperationID = -1;
            string sSubject = String.Empty;
            string sMessage = String.Empty;
            int nProcessID = 1;
            DataRow dr = null;
            List<int> iUserIds = null;
            List<string> lstMail = null;
            DataSet oDsResults = null;
            // Slot 0 holds the subject and slot 1 the message. MessageInterpreter takes the array
            // by ref, and both slots are read back only when it returns Successful; otherwise the
            // text from before interpretation is kept.
            string[] sTemplateAppliedSubject = new string[2];
            CEnumerator.Tender.TenderMailSubOperation subOperation;
            // Per-mail PROCESS_ID for the cases that queue one mail per result row. It links each
            // INPUT_MAIN row to the single recipient row added right after it. In the
            // award-approval case it is parsed from the request's PROCESS_ID instead.
            int nInsertedRowId = -1;
            // -1 means no template was found. Every case treats a value above 0 as a configured
            // template id. Anything else, including a 0 left by a failed TryParse, sends the case
            // to the default mail.
            int nMailTemplateID = -1;
            DataSet oDs = null;
            // Extra values handed to the mail builders in the per-vendor cases. It is rebuilt for
            // every result row, so one row's ORIGIN_ID never carries over to the next.
            Dictionary<string, List<string>> dictTenderProcAdditionalInfo = new Dictionary<string, List<string>>();
            // Receives the TENDER_ID column of the TENDER_VENDORS row whose TENDER_VENDOR_ID is
            // the request's SUB_OBJECT_ID[0]. The two PO cases build the mail text for this id.
            int POIssuedTenderVendorId = -1;
            DataSet _OrderDetails = null;
            int nOrderTenderId = -1;
            int POIssuedVendorOriginId = -1;
            // Created once per call, after validation, so every random per-mail PROCESS_ID in one
            // request comes from the same sequence. Next() yields a non-negative int below
            // Int32.MaxValue.
            Random rnd;

            // A return inside this block still runs the finally below. So the Exit diagnosis is
            // recorded for the validation return and for every Failed return from a helper, not
            // only at the end.
            try
            {
                // Paired with the Exit call in finally. oDiagnose is created before the try, so it
                // exists on every path that reaches finally.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Every helper is built on the same moBaton by ref. moBaton.Messages is also where
                // this method adds its own messages.
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);

                // Stops before any database or schema work unless the header exists, OBJECT_ID has
                // at least one entry and SUB_OPERATION_ID is 1 or more, because every case reads
                // OBJECT_ID[0]. SUB_OBJECT_ID, mailInternalUsers and CONTENT_TYPE are not checked
                // here. The cases that use them either check them themselves or let an exception
                // reach the catch.
                if ((oMailList == null) || (oMailList.mailHeader == null) || (oMailList.mailHeader.OBJECT_ID == null) || (oMailList.mailHeader.OBJECT_ID.Count == 0) || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Rejects the request: a REQUEST_PARAMETER_MISSING message goes to
                    // moBaton.Messages and the initial Failed code is returned. oDsMailSchema has
                    // not been touched at this point.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MessageCategory.REQUEST_PARAMETER_MISSING, null, 1));
                    return nReturnCode;
                }

                rnd = new Random();


                // Converted once and written into every INPUT_MAIN row as OPERATION_ID. If
                // Convert.ToInt32 cannot produce an int from it, the exception goes to the catch
                // and the call returns Failed.
                nOperationID = Convert.ToInt32(oMailList.mailHeader.OPERATION_ID);

                // Read through the ProcessRequest view of the list. The result becomes the
                // PROCESS_ID shared by one mail and all its recipients in the cases that queue a
                // single mail.
                nProcessID = ((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID.Value;

                // The numeric SUB_OPERATION_ID is cast straight to the enum. A number with no
                // matching case below falls through the switch, and the method returns Successful
                // without adding any rows.
                subOperation = (CEnumerator.Tender.TenderMailSubOperation)oMailList.mailHeader.SUB_OPERATION_ID;

                // Each case first requires CONTENT_TYPE to be 1. With any other value the case
                // does nothing and the call still returns Successful. Only one case runs per call,
                // so locals shared between cases, such as nMailTemplateID and oDs, start from
                // their declared values.
                switch (subOperation)
                {
                    // Tender creation, publishing and republishing have the same shape and differ
                    // only in which TENDER_SETTINGS column gives the template id. Each queues a
                    // single mail keyed by the request's process id and sends it to the request's
                    // internal users whose MAIL_MODE is 0.
                    case Tender.TenderMailSubOperation.TenderCreation:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // Prepares oDsMailSchema before any row is added. The rows below are
                            // added to tables looked up by name in the dataset this call leaves in
                            // oDsMailSchema. Every case in the switch makes this call first.
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            // Text supplied in the request takes priority over any template, but
                            // only when both SUBJECT and MESSAGE are non-empty. If only one of
                            // them is set, the request text is ignored and the template or default
                            // path is used.
                            if (!string.IsNullOrEmpty(oMailList.mailHeader.SUBJECT) && !string.IsNullOrEmpty(oMailList.mailHeader.MESSAGE))
                            {
                                sSubject = oMailList.mailHeader.SUBJECT;
                                sMessage = oMailList.mailHeader.MESSAGE;

                                sTemplateAppliedSubject[0] = sSubject;
                                sTemplateAppliedSubject[1] = sMessage;
                                // MessageInterpreter receives the subject and message together
                                // with the MAIL object type, OBJECT_ID[0] as the object, zeros for
                                // the remaining numeric arguments, and the header's
                                // ADDITIONAL_INFORMATION.
                                if (oUtility.MessageInterpreter(ref sTemplateAppliedSubject, (int)CEnumerator.Objects.MAIL, Convert.ToInt32(oMailList.mailHeader.OBJECT_ID[0]), 0, 0, 0, oMailList.mailHeader.ADDITIONAL_INFORMATION) == ReturnCode.Successful)
                                {
                                    sSubject = sTemplateAppliedSubject[0];
                                    sMessage = sTemplateAppliedSubject[1];
                                }
                            }
                            else
                            {
                                oDs = new DataSet();
                                // Builds a one-condition filter, TENDER_ID equal to OBJECT_ID[0],
                                // in a fresh DataSet that GetFieldValue uses to find the
                                // TENDER_SETTINGS row. The discard means MakeParm's return value
                                // is not needed.
                                _ = CSQLManager.MakeParm(ref oDs, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                // Reads INVITATION_TEMPLATE_ID into nMailTemplateID by ref. For
                                // example, a stored 17 sends the case to GetConfiguredMail with
                                // template 17, while 0, or a value left at -1, goes to
                                // GetDefaultMail.
                                oDBManager.GetFieldValue("TENDER_SETTINGS", "INVITATION_TEMPLATE_ID", ref nMailTemplateID, oDs);
                                if (nMailTemplateID > 0)
                                {
                                    // GetConfiguredMail fills sSubject and sMessage by ref from
                                    // the template, for the MAIL object type with the tender id
                                    // and the request's SUB_OBJECT_ID. Null is passed as the extra
                                    // information here, unlike the PO and per-vendor cases. A
                                    // Failed result ends the whole call with Failed before any row
                                    // is added.
                                    if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, null) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                                else
                                {
                                    // With no template, the header itself is handed to
                                    // GetDefaultMail, which fills the two strings by ref. A
                                    // failure here also ends the call before any INPUT_MAIN row
                                    // exists.
                                    if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                            }
                            // Nothing is queued when either string came back empty, and the call
                            // still ends Successful. For example, a template that yields a subject
                            // but an empty message produces no mail at all.
                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                // Every row of this mail uses nProcessID, so the INPUT_MAIN row
                                // and all recipient rows added below share one key. PRIORITY is
                                // always 0, and OBJECT_ID keeps the request's OBJECT_ID[0].
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                // Only internal users with MAIL_MODE 0 are taken here, with
                                // duplicate USER_IDs removed; other modes in the request are
                                // ignored in this case. mailInternalUsers is not null-checked, so
                                // a request without that list throws here. The catch then returns
                                // Failed, and the INPUT_MAIN row already added stays in
                                // oDsMailSchema.
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                // With no mode-0 users the mail keeps its INPUT_MAIN row but gets
                                // no recipient rows.
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    // The ids are passed as one comma-separated string inside a
                                    // single-element list. For example, users 8, 3 and 8 with
                                    // MAIL_MODE 0 become a parameter holding 8 and 3 once each,
                                    // such as "8,3".
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    // Fetches and runs statement 243 of the COMMON module with
                                    // that list. Each row it returns must have a LOGIN_NAME
                                    // column, and the recipient rows store that login rather than
                                    // the user id.
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    // Only the presence of a result table is checked. An empty
                                    // table just runs the loop zero times.
                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        // Adds one recipient row per returned login, each with
                                        // MAIL_MODE 0 and the shared nProcessID, so one INPUT_MAIN
                                        // row is linked to several recipients.
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Same flow as tender creation above; only the template column differs.
                    case Tender.TenderMailSubOperation.TenderPublishing:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            if (!string.IsNullOrEmpty(oMailList.mailHeader.SUBJECT) && !string.IsNullOrEmpty(oMailList.mailHeader.MESSAGE))
                            {
                                sSubject = oMailList.mailHeader.SUBJECT;
                                sMessage = oMailList.mailHeader.MESSAGE;

                                sTemplateAppliedSubject[0] = sSubject;
                                sTemplateAppliedSubject[1] = sMessage;
                                if (oUtility.MessageInterpreter(ref sTemplateAppliedSubject, (int)CEnumerator.Objects.MAIL, Convert.ToInt32(oMailList.mailHeader.OBJECT_ID[0]), 0, 0, 0, oMailList.mailHeader.ADDITIONAL_INFORMATION) == ReturnCode.Successful)
                                {
                                    sSubject = sTemplateAppliedSubject[0];
                                    sMessage = sTemplateAppliedSubject[1];
                                }
                            }
                            else
                            {
                                oDs = new DataSet();
                                _ = CSQLManager.MakeParm(ref oDs, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                // Reads PUBLISHING_TEMPLATE_ID from the same TENDER_SETTINGS row
                                // that creation reads INVITATION_TEMPLATE_ID from.
                                oDBManager.GetFieldValue("TENDER_SETTINGS", "PUBLISHING_TEMPLATE_ID", ref nMailTemplateID, oDs);
                                if (nMailTemplateID > 0)
                                {
                                    if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, null) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                                else
                                {
                                    if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                            }
                            // Writes the same INPUT_MAIN fields as creation, so a change to the
                            // row layout has to be repeated in every case that builds one.
                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Tender.TenderMailSubOperation.TenderRepublishing:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            if (!string.IsNullOrEmpty(oMailList.mailHeader.SUBJECT) && !string.IsNullOrEmpty(oMailList.mailHeader.MESSAGE))
                            {
                                sSubject = oMailList.mailHeader.SUBJECT;
                                sMessage = oMailList.mailHeader.MESSAGE;

                                sTemplateAppliedSubject[0] = sSubject;
                                sTemplateAppliedSubject[1] = sMessage;
                                if (oUtility.MessageInterpreter(ref sTemplateAppliedSubject, (int)CEnumerator.Objects.MAIL, Convert.ToInt32(oMailList.mailHeader.OBJECT_ID[0]), 0, 0, 0, oMailList.mailHeader.ADDITIONAL_INFORMATION) == ReturnCode.Successful)
                                {
                                    sSubject = sTemplateAppliedSubject[0];
                                    sMessage = sTemplateAppliedSubject[1];
                                }
                            }
                            else
                            {
                                oDs = new DataSet();
                                _ = CSQLManager.MakeParm(ref oDs, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                // Republishing differs from publishing only here, reading
                                // REPUBLISHING_TEMPLATE_ID. The rest of the case, including the
                                // empty-text check and the mode-0 recipients, is the same.
                                oDBManager.GetFieldValue("TENDER_SETTINGS", "REPUBLISHING_TEMPLATE_ID", ref nMailTemplateID, oDs);
                                if (nMailTemplateID > 0)
                                {
                                    if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, null) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                                else
                                {
                                    if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                    {
                                        return nReturnCode;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // PO issue builds one mail whose OBJECT_ID is a notification id, while the
                    // text is built for a tender found through the tender-vendor id in
                    // SUB_OBJECT_ID[0]. Unlike the tender cases, it copies internal and external
                    // recipients for MAIL_MODE 0, 1 and 2. It also queues the INPUT_MAIN row
                    // without checking whether the subject or message is empty.
                    case Tender.TenderMailSubOperation.POIssue:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            oDs = new DataSet();
                            // Looks up MAIL_TEMPLATE_ID in NOTIFICATION_CONFIG where
                            // NOTIFICATION_ID equals OBJECT_ID[0]. So in this case OBJECT_ID[0] is
                            // read as a notification id, not a tender id.
                            _ = CSQLManager.MakeParm(ref oDs, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref nMailTemplateID, oDs);

                            oDs = new DataSet();
                            // A fresh DataSet replaces the previous filter, so this lookup has
                            // only the TENDER_VENDOR_ID condition. SUB_OBJECT_ID[0] is read
                            // without the checks OBJECT_ID got during validation, so a missing or
                            // empty SUB_OBJECT_ID throws and the catch returns Failed.
                            _ = CSQLManager.MakeParm(ref oDs, "TENDER_VENDOR_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.SUB_OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue("TENDER_VENDORS", "TENDER_ID", ref POIssuedTenderVendorId, oDs);

                            // With no configured template the default mail is built.
                            // GetDefaultMail receives only the header, so the tender id is passed
                            // to it inside the header's OBJECT_ID.
                            if (nMailTemplateID <= 0)
                            {
                                MailHeader mailHeader = new MailHeader();
                                // This copies the reference, not the header, so the next line
                                // replaces OBJECT_ID on the caller's own header while the default
                                // mail is built for the tender id read from TENDER_VENDORS. The
                                // request's OBJECT_ID is put back afterwards, so the INPUT_MAIN
                                // row below records the notification id.
                                List<int> lsRequestObjectIds = oMailList.mailHeader.OBJECT_ID;
                                mailHeader = oMailList.mailHeader;
                                mailHeader.OBJECT_ID = new List<int>() { POIssuedTenderVendorId };
                                // The return code is held in a local so that OBJECT_ID is restored
                                // on the next line before any early return. Returning straight
                                // from the call would leave the tender id in the caller's header.
                                CEnumerator.ReturnCode nDefaultMailCode = GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                                mailHeader.OBJECT_ID = lsRequestObjectIds;
                                if (nDefaultMailCode == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }
                            else
                            {
                                // The configured template is built for the tender id from
                                // TENDER_VENDORS instead of OBJECT_ID[0]. Unlike the
                                // tender-creation cases, the request's ADDITIONAL_INFORMATION is
                                // passed through.
                                if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, POIssuedTenderVendorId, oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, oMailList.mailHeader.ADDITIONAL_INFORMATION) == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }

                            nInsertedRowId = rnd.Next();

                            // No empty-text check comes before this row, so a PO issue always
                            // queues a mail once the text helper succeeds. The mail is keyed by
                            // nProcessID, like the other single-mail cases.
                            dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = nProcessID;
                            dr["SUBJECT"] = sSubject;
                            dr["MESSAGE"] = sMessage;
                            dr["OPERATION_ID"] = nOperationID;
                            dr["PRIORITY"] = 0;
                            // Stores the restored OBJECT_ID[0], the notification id, not the
                            // tender id used to build the text.
                            dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                            dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                            // The internal list is null-checked here, so a request with no
                            // internal users goes straight to the external ones. The three blocks
                            // below are the same except for the MAIL_MODE they filter on and
                            // write.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                //Intializing List
                                iUserIds = new List<int>();
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                                iUserIds = new List<int>();
                                // Mode 1 users get their own lookup and rows, and iUserIds is
                                // rebuilt from the full request list each time. A user listed
                                // under both mode 0 and mode 1 therefore gets two recipient rows,
                                // one per mode.
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 1 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 1;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                                iUserIds = new List<int>();
                                // Mode 2 is the last mode handled. Internal users with any other
                                // MAIL_MODE value are not copied at all.
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 2 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 2;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }

                            // External recipients need no database lookup: each EXTERNAL_EMAIL_ID
                            // is written straight into EXTERNAL_MAIL_ID, grouped by the same three
                            // modes.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                //Intializing List
                                lstMail = new List<string>();
                                // Distinct uses ordinary case-sensitive string equality, so two
                                // addresses that differ only in letter case, such as Info@host and
                                // info@host, both become rows.
                                lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 0 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                    dr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                                lstMail = new List<string>();
                                lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 1 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                    dr["MAIL_MODE"] = 1;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                                lstMail = new List<string>();
                                lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 2 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                    dr["MAIL_MODE"] = 2;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                            }
                        }
                        break;
                    // A bid submission sends a separate mail for each row of a tender query. Each
                    // mail is built with that row's ORIGIN_ID as VENDOR_ORIGIN_ID and addressed to
                    // that row's LOGIN_NAME.
                    case Tender.TenderMailSubOperation.BidSubmittedFromVendor:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            oDs = new DataSet();
                            _ = CSQLManager.MakeParm(ref oDs, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // Reads BID_SUBMISSION_REPLY_TEMPLATE_ID before oDs is reused below
                            // for the query result.
                            oDBManager.GetFieldValue("TENDER_SETTINGS", "BID_SUBMISSION_REPLY_TEMPLATE_ID", ref nMailTemplateID, oDs);

                            oDs = new DataSet();
                            // The query takes two positional parameters: the tender id first, then
                            // a vendor origin id.
                            List<string> _sWhereParam = new List<string>
                            {
                                oMailList.mailHeader.OBJECT_ID[0].ToString()
                            };
                            List<string> sParam2 = null;
                            if (oMailList.mailHeader.ADDITIONAL_INFORMATION != null)
                            {
                                // TryGetValue leaves sParam2 null when the key is absent. A null
                                // ADDITIONAL_INFORMATION skips the lookup altogether.
                                oMailList.mailHeader.ADDITIONAL_INFORMATION.TryGetValue("VENDOR_ORIGIN_ID", out sParam2);
                            }

                            int nVendorOriginId;
                            // Only the first list entry is parsed. For example,
                            // {"VENDOR_ORIGIN_ID": ["42"]} adds "42", while a missing key, an
                            // empty list or "abc" adds "-1".
                            if ((sParam2 != null) && (sParam2.Count > 0) && int.TryParse(sParam2[0], out nVendorOriginId))
                            {
                                _sWhereParam.Add(nVendorOriginId.ToString());
                            }
                            else
                            {
                                _sWhereParam.Add("-1");
                            }
                            // Runs statement 75 of the TENDER module. Every row it returns must
                            // have ORIGIN_ID and LOGIN_NAME. A missing or empty result queues
                            // nothing, and the call still returns Successful.
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 75, _sWhereParam), false);
                            if ((oDs != null) && (oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0))
                            {
                                for (int nRowIndex = 0; nRowIndex < oDs.Tables[0].Rows.Count; nRowIndex++)
                                {
                                    // Each row gets its own VENDOR_ORIGIN_ID and an ORIGIN_TYPE of
                                    // VENDOR, so the subject and message are built again for every
                                    // row rather than once for the case.
                                    dictTenderProcAdditionalInfo = new Dictionary<string, List<string>>();
                                    dictTenderProcAdditionalInfo.Add("VENDOR_ORIGIN_ID", new List<string>() { oDs.Tables[0].Rows[nRowIndex]["ORIGIN_ID"].ToString() });
                                    dictTenderProcAdditionalInfo.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.VENDOR).ToString() });

                                    if (nMailTemplateID <= 0)
                                    {
                                        // On the default path the header's ADDITIONAL_INFORMATION
                                        // is replaced outright. The header then no longer points
                                        // at the caller's dictionary, and any VENDOR_ORIGIN_ID the
                                        // caller sent is replaced by the current row's.
                                        oMailList.mailHeader.ADDITIONAL_INFORMATION = dictTenderProcAdditionalInfo;
                                        // A failure on a later row returns Failed, while the rows
                                        // queued for earlier rows stay in oDsMailSchema.
                                        if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                        {
                                            return nReturnCode;
                                        }
                                    }
                                    else
                                    {
                                        // The configured path leaves the header alone and passes
                                        // the per-row dictionary directly.
                                        if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, dictTenderProcAdditionalInfo) == CEnumerator.ReturnCode.Failed)
                                        {
                                            return nReturnCode;
                                        }
                                    }

                                    // A new random id per row keys this INPUT_MAIN row and the one
                                    // recipient row below. Each vendor row thus becomes a separate
                                    // mail instead of another recipient of one shared mail;
                                    // nProcessID is not used here.
                                    nInsertedRowId = rnd.Next();
                                    dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    dr["PROCESS_ID"] = nInsertedRowId;
                                    dr["SUBJECT"] = sSubject;
                                    dr["MESSAGE"] = sMessage;
                                    dr["OPERATION_ID"] = nOperationID;
                                    dr["PRIORITY"] = 0;
                                    dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                    dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = nInsertedRowId;
                                    // Takes the recipient from the same result row that supplied
                                    // the origin id used for the text.
                                    dr["LOGIN_NAME"] = oDs.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                    dr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                }
                            }
                        }
                        break;
                    // PO cancel requests get their template and tender id the same way as PO
                    // issue. Unlike PO issue, they queue a mail only when both strings are
                    // non-empty, and they copy only internal users with MAIL_MODE 0.
                    case Tender.TenderMailSubOperation.POCancelRequest:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            oDs = new DataSet();
                            _ = CSQLManager.MakeParm(ref oDs, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref nMailTemplateID, oDs);

                            oDs = new DataSet();
                            _ = CSQLManager.MakeParm(ref oDs, "TENDER_VENDOR_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.SUB_OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue("TENDER_VENDORS", "TENDER_ID", ref POIssuedTenderVendorId, oDs);

                            if (nMailTemplateID <= 0)
                            {
                                MailHeader mailHeader = new MailHeader();
                                // This copies the reference, not the header, so the next line
                                // replaces OBJECT_ID on the caller's header while the default
                                // mail is built for the tender id from TENDER_VENDORS. The
                                // request's OBJECT_ID is put back afterwards, so the INPUT_MAIN
                                // row below stores the notification id the request carried.
                                List<int> lsRequestObjectIds = oMailList.mailHeader.OBJECT_ID;
                                mailHeader = oMailList.mailHeader;
                                mailHeader.OBJECT_ID = new List<int>() { POIssuedTenderVendorId };
                                CEnumerator.ReturnCode nDefaultMailCode = GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                                mailHeader.OBJECT_ID = lsRequestObjectIds;
                                if (nDefaultMailCode == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }
                            else
                            {
                                if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, POIssuedTenderVendorId, oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, oMailList.mailHeader.ADDITIONAL_INFORMATION) == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }

                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                // Unlike PO issue, mailInternalUsers is not null-checked here and
                                // external users are not copied.
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Marking a tender obsolete follows the per-row pattern of bid submission.
                    // Here the query takes only the tender id, and the template column is
                    // OBSOLETE_TEMPLATE_ID.
                    case Tender.TenderMailSubOperation.TenderObsoleted:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            oDs = new DataSet();
                            _ = CSQLManager.MakeParm(ref oDs, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue("TENDER_SETTINGS", "OBSOLETE_TEMPLATE_ID", ref nMailTemplateID, oDs);

                            oDs = new DataSet();
                            lsTab = new List<string>();
                            lsTab.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());
                            // Runs statement 23 of the TENDER module with the tender id as its
                            // single parameter. Each returned row must have ORIGIN_ID and
                            // LOGIN_NAME.
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 23, lsTab), false);

                            if ((oDs != null) && (oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0))
                            {
                                for (int nRowIndex = 0; nRowIndex < oDs.Tables[0].Rows.Count; nRowIndex++)
                                {
                                    dictTenderProcAdditionalInfo = new Dictionary<string, List<string>>();
                                    dictTenderProcAdditionalInfo.Add("VENDOR_ORIGIN_ID", new List<string>() { oDs.Tables[0].Rows[nRowIndex]["ORIGIN_ID"].ToString() });
                                    dictTenderProcAdditionalInfo.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.VENDOR).ToString() });

                                    if (nMailTemplateID <= 0)
                                    {
                                        // As in bid submission, the default path overwrites the
                                        // caller's ADDITIONAL_INFORMATION on each row. After the
                                        // loop it holds the last row's values.
                                        oMailList.mailHeader.ADDITIONAL_INFORMATION = dictTenderProcAdditionalInfo;
                                        if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                        {
                                            return nReturnCode;
                                        }
                                    }
                                    else
                                    {
                                        if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.MAIL, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, dictTenderProcAdditionalInfo) == CEnumerator.ReturnCode.Failed)
                                        {
                                            return nReturnCode;
                                        }
                                    }

                                    // A new random key again, so mails for different vendor rows
                                    // never share an INPUT_MAIN row.
                                    nInsertedRowId = rnd.Next();
                                    dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    dr["PROCESS_ID"] = nInsertedRowId;
                                    dr["SUBJECT"] = sSubject;
                                    dr["MESSAGE"] = sMessage;
                                    dr["OPERATION_ID"] = nOperationID;
                                    dr["PRIORITY"] = 0;
                                    dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                    dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = nInsertedRowId;
                                    dr["LOGIN_NAME"] = oDs.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                    dr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                }
                            }
                        }
                        break;
                    // Award approval builds one mail for a tender-vendor object. The template id
                    // comes from statement 67 of the COMMERCIAL module and the single recipient
                    // from statement 68. The row's OBJECT_TYPE is TENDER_VENDORS instead of MAIL.
                    case Tender.TenderMailSubOperation.AwardApprovalSubmitted:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            //Intializing List
                            _OrderDetails = new DataSet();
                            lsTab = new List<string>();
                            lsTab.Add(Convert.ToString(oMailList.mailHeader.OBJECT_ID[0]));
                            // Only the first row of this result is read.
                            _OrderDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMERCIAL, 67, lsTab), false);

                            if ((_OrderDetails != null) && (_OrderDetails.Tables.Count > 0) && (_OrderDetails.Tables[0].Rows.Count > 0))
                            {
                                // int.TryParse sets its out value to 0 when the text does not
                                // parse, so a DBNull template field turns -1 into 0. Either value
                                // sends the case to the default mail. With no rows at all, the
                                // value stays -1.
                                int.TryParse(_OrderDetails.Tables[0].Rows[0]["PO_ISSUED_TEMPLATE_ID"].ToString(), out nMailTemplateID);
                                int.TryParse(_OrderDetails.Tables[0].Rows[0]["TENDER_ID"].ToString(), out nOrderTenderId);
                                int.TryParse(_OrderDetails.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out POIssuedVendorOriginId);
                            }

                            if (nMailTemplateID > 0)
                            {
                                // The configured template is built for TENDER_VENDORS with
                                // OBJECT_ID[0], and the request's ADDITIONAL_INFORMATION is passed
                                // unchanged.
                                if (GetConfiguredMail(nMailTemplateID, CEnumerator.Objects.TENDER_VENDORS, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, oMailList.mailHeader.ADDITIONAL_INFORMATION) == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }
                            else
                            {
                                if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                                {
                                    return nReturnCode;
                                }
                            }

                            //Intializing List

                            oDs = new DataSet();
                            lsTab = new List<string>();
                            lsTab.Add(Convert.ToString(oMailList.mailHeader.OBJECT_ID[0]));

                            // Runs statement 68 of the COMMERCIAL module with the same object id.
                            // No mail is queued when it returns no rows, even though the text has
                            // already been built.
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMERCIAL, 68, lsTab), false);

                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                            {
                                // Parses the key from the text of oMailList.PROCESS_ID. If that
                                // text is not an int, TryParse stores 0 and both rows are keyed by
                                // 0.
                                Int32.TryParse(oMailList.PROCESS_ID.ToString(), out nInsertedRowId);

                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nInsertedRowId;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TENDER_VENDORS;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                dr["PROCESS_ID"] = nInsertedRowId;
                                // Only the first returned login is used, so this case produces at
                                // most one recipient. No empty-text check is made before queuing.
                                dr["LOGIN_NAME"] = oDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                                dr["MAIL_MODE"] = 0;
                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                            }
                        }
                        break;
                    // Tender cancellation and vendor approval rejection always use the default
                    // mail. They then send an identical copy to each login returned by statement
                    // 18 of the TENDER module, each copy with its own random PROCESS_ID.
                    case Tender.TenderMailSubOperation.TenderCancelled:
                    case Tender.TenderMailSubOperation.VendorApprovalRejected:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            // The default mail is built once, before the recipients are known, so
                            // every copy in the loop has the same subject and message.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }

                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                oDsResults = new DataSet();
                                lsTab = new List<string>();
                                lsTab.Add(Convert.ToString(oMailList.mailHeader.OBJECT_ID[0]));
                                // OBJECT_ID[0] is the only parameter, and every returned row must
                                // have LOGIN_NAME.
                                oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 18, lsTab), false);

                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                    {
                                        // Example: three returned logins give three INPUT_MAIN
                                        // rows with the same text and three recipient rows, each
                                        // INPUT_MAIN and recipient pair sharing one random id.
                                        nInsertedRowId = rnd.Next();
                                        dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                        dr["PROCESS_ID"] = nInsertedRowId;
                                        dr["SUBJECT"] = sSubject;
                                        dr["MESSAGE"] = sMessage;
                                        dr["OPERATION_ID"] = nOperationID;
                                        dr["PRIORITY"] = 0;
                                        dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                        dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                        dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                        dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                        oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                        dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = nInsertedRowId;
                                        dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                        dr["MAIL_MODE"] = 0;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    }
                                }
                            }
                        }
                        break;
                    // These eight sub-operations share one path. It forces ORIGIN_TYPE to INTERNAL
                    // in the header's extra information, builds the default mail, and sends one
                    // mail to every login returned by statement 19 of the TENDER module.
                    case Tender.TenderMailSubOperation.TenderTimeExtended:
                    case Tender.TenderMailSubOperation.TenderClosed:
                    case Tender.TenderMailSubOperation.SwitchedTenderToNegotiation:
                    case Tender.TenderMailSubOperation.SwitchedTenderToSpot:
                    case Tender.TenderMailSubOperation.SwitchedTenderToReverse:
                    case Tender.TenderMailSubOperation.POApprovalPendingReminder:
                    case Tender.TenderMailSubOperation.CounterApprovalPendingReminder:
                    case Tender.TenderMailSubOperation.PRApprovalPendingReminder:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            Dictionary<string, List<string>> obj = new Dictionary<string, List<string>>();
                            // Fallback dictionary holding only ORIGIN_TYPE, used when the header
                            // carries no extra information.
                            obj.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.INTERNAL).ToString() });
                            // An existing non-empty dictionary is edited in place, keeping the
                            // caller's other keys. For example, {"X": ["1"]} gains an ORIGIN_TYPE
                            // entry set to the INTERNAL value. Anyone still holding that
                            // dictionary sees the change.
                            if (oMailList.mailHeader.ADDITIONAL_INFORMATION != null && oMailList.mailHeader.ADDITIONAL_INFORMATION.Count > 0)
                            {
                                if (!oMailList.mailHeader.ADDITIONAL_INFORMATION.Keys.Contains("ORIGIN_TYPE"))
                                {
                                    oMailList.mailHeader.ADDITIONAL_INFORMATION.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.INTERNAL).ToString() });
                                }
                                else if (oMailList.mailHeader.ADDITIONAL_INFORMATION.Keys.Contains("ORIGIN_TYPE"))
                                {
                                    // An ORIGIN_TYPE the caller sent is replaced whatever its
                                    // value, so these mails are always built for the internal
                                    // type.
                                    oMailList.mailHeader.ADDITIONAL_INFORMATION["ORIGIN_TYPE"] = new List<string>() { ((int)CEnumerator.Company.Type.INTERNAL).ToString() };
                                }
                            }
                            else
                            {
                                // A null or empty dictionary is replaced by obj, which gives the
                                // same result as adding the key.
                                oMailList.mailHeader.ADDITIONAL_INFORMATION = obj;
                            }

                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }

                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                oDsResults = new DataSet();
                                lsTab = new List<string>();
                                lsTab.Add(Convert.ToString(oMailList.mailHeader.OBJECT_ID[0]));
                                // The recipient query runs after the INPUT_MAIN row is queued and
                                // takes OBJECT_ID[0] as its single parameter. The request's user
                                // lists are not used in this case.
                                oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 19, lsTab), false);
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                    {
                                        dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = nProcessID;
                                        dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                        dr["MAIL_MODE"] = 0;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    }
                                }
                            }
                        }
                        break;
                    // Counter sent replaces ADDITIONAL_INFORMATION entirely instead of merging, so
                    // any keys the caller put there are dropped before the default mail is built.
                    case Tender.TenderMailSubOperation.CounterSent:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            Dictionary<string, List<string>> row = new Dictionary<string, List<string>>();
                            row.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.INTERNAL).ToString() });
                            oMailList.mailHeader.ADDITIONAL_INFORMATION = row;
                            // GetDefaultMail sees only ORIGIN_TYPE in the extra information, since
                            // the line above discarded the rest.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                                {
                                    //Inserting InputMain
                                    dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["SUBJECT"] = sSubject;
                                    dr["MESSAGE"] = sMessage;
                                    dr["OPERATION_ID"] = nOperationID;
                                    dr["PRIORITY"] = 0;
                                    dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                    // Recorded with the TENDER_VENDORS object type, like award
                                    // approval, while the recipients come from statement 81 of the
                                    // TENDER module.
                                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TENDER_VENDORS;
                                    dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                    //Intializing List
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(Convert.ToString(oMailList.mailHeader.OBJECT_ID[0]));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 81, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Removing a vendor as restricted or unqualified also resets
                    // ADDITIONAL_INFORMATION to just ORIGIN_TYPE INTERNAL. It then copies request
                    // recipients for all three modes, as PO issue does, with null checks on both
                    // lists.
                    case Tender.TenderMailSubOperation.VendorRemovedRestricted:
                    case Tender.TenderMailSubOperation.VendorRemovedUnqualified:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            Dictionary<string, List<string>> row = new Dictionary<string, List<string>>();
                            row.Add("ORIGIN_TYPE", new List<string>() { ((int)CEnumerator.Company.Type.INTERNAL).ToString() });
                            // Keys the caller sent in ADDITIONAL_INFORMATION are lost here too,
                            // both for GetDefaultMail and for the caller's view of the header.
                            oMailList.mailHeader.ADDITIONAL_INFORMATION = row;
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                                {
                                    //Inserting InputMain
                                    dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["SUBJECT"] = sSubject;
                                    dr["MESSAGE"] = sMessage;
                                    dr["OPERATION_ID"] = nOperationID;
                                    dr["PRIORITY"] = 0;
                                    dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                    dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                    // Both user lists are null-checked here, so a request that
                                    // carries only external addresses still queues a mail.
                                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                    {
                                        //Intializing List
                                        iUserIds = new List<int>();
                                        iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                        if (iUserIds.Count > 0)
                                        {
                                            oDsResults = new DataSet();
                                            lsTab = new List<string>();
                                            lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                            oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                            if (oDsResults != null && oDsResults.Tables.Count > 0)
                                            {
                                                for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                                {
                                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    dr["PROCESS_ID"] = nProcessID;
                                                    dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                                    dr["MAIL_MODE"] = 0;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                                }
                                            }
                                        }
                                        iUserIds = new List<int>();
                                        iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 1 select x.USER_ID)).Distinct().ToList();
                                        if (iUserIds.Count > 0)
                                        {
                                            oDsResults = new DataSet();
                                            lsTab = new List<string>();
                                            lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                            oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                            if (oDsResults != null && oDsResults.Tables.Count > 0)
                                            {
                                                for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                                {
                                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    dr["PROCESS_ID"] = nProcessID;
                                                    dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                                    dr["MAIL_MODE"] = 1;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                                }
                                            }
                                        }
                                        iUserIds = new List<int>();
                                        iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 2 select x.USER_ID)).Distinct().ToList();
                                        if (iUserIds.Count > 0)
                                        {
                                            oDsResults = new DataSet();
                                            lsTab = new List<string>();
                                            lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                            oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                            if (oDsResults != null && oDsResults.Tables.Count > 0)
                                            {
                                                for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                                {
                                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    dr["PROCESS_ID"] = nProcessID;
                                                    dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                                    dr["MAIL_MODE"] = 2;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                                }
                                            }
                                        }
                                    }

                                    // External addresses are copied without a lookup, in mode
                                    // order 0, 1, 2. An address listed under two modes gets a row
                                    // for each.
                                    if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                    {
                                        //Intializing List
                                        lstMail = new List<string>();
                                        lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 0 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                        for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                        }
                                        lstMail = new List<string>();
                                        lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 1 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                        for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                            dr["MAIL_MODE"] = 1;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                        }
                                        lstMail = new List<string>();
                                        lstMail = ((from x in oMailList.mailExternalUsers where x.MAIL_MODE == 2 select x.EXTERNAL_EMAIL_ID)).Distinct().ToList();
                                        for (int mailRowIndex = 0; mailRowIndex < lstMail.Count; mailRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["EXTERNAL_MAIL_ID"] = lstMail[mailRowIndex];
                                            dr["MAIL_MODE"] = 2;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // This forward request never uses a template or the default mail: the subject
                    // is fixed text and the message is the request's MESSAGE.
                    case Tender.TenderMailSubOperation.RevIndustryForwardPreviewRequest:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);

                            // The subject contains a <<Tender Reference Number>> token. If
                            // MessageInterpreter does not return Successful, the queued subject
                            // keeps the token exactly as written.
                            sSubject = "Reverse Bidding -<<Tender Reference Number>> -Message from Coordinator";
                            sMessage = oMailList.mailHeader.MESSAGE;

                            sTemplateAppliedSubject[0] = sSubject;
                            sTemplateAppliedSubject[1] = sMessage;
                            if (oUtility.MessageInterpreter(ref sTemplateAppliedSubject, (int)CEnumerator.Objects.MAIL, Convert.ToInt32(oMailList.mailHeader.OBJECT_ID[0]), 0, 0, 0, oMailList.mailHeader.ADDITIONAL_INFORMATION) == ReturnCode.Successful)
                            {
                                sSubject = sTemplateAppliedSubject[0];
                                sMessage = sTemplateAppliedSubject[1];
                            }

                            // An empty request MESSAGE fails this check, so nothing is queued and
                            // the call still returns Successful.
                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Document update builds the default mail first, then lets each non-empty
                    // request field replace its own part separately.
                    case Tender.TenderMailSubOperation.DocumentUpdated:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }
                            else
                            {
                                // Example: a request with only MESSAGE set keeps the default
                                // subject and uses its own message. With both fields empty, the
                                // default text is kept.
                                if (!string.IsNullOrEmpty(oMailList.mailHeader.MESSAGE))
                                {
                                    sMessage = oMailList.mailHeader.MESSAGE;
                                }

                                if (!string.IsNullOrEmpty(oMailList.mailHeader.SUBJECT))
                                {
                                    sSubject = oMailList.mailHeader.SUBJECT;
                                }
                                sTemplateAppliedSubject[0] = sSubject;
                                sTemplateAppliedSubject[1] = sMessage;
                                // Interpretation runs after the overrides, so whichever text was
                                // chosen, default or request, goes through MessageInterpreter with
                                // the request's ADDITIONAL_INFORMATION.
                                if (oUtility.MessageInterpreter(ref sTemplateAppliedSubject, (int)CEnumerator.Objects.MAIL, Convert.ToInt32(oMailList.mailHeader.OBJECT_ID[0]), 0, 0, 0, oMailList.mailHeader.ADDITIONAL_INFORMATION) == ReturnCode.Successful)
                                {
                                    sSubject = sTemplateAppliedSubject[0];
                                    sMessage = sTemplateAppliedSubject[1];
                                }

                                if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                                {
                                    //Inserting InputMain
                                    dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    dr["PROCESS_ID"] = nProcessID;
                                    dr["SUBJECT"] = sSubject;
                                    dr["MESSAGE"] = sMessage;
                                    dr["OPERATION_ID"] = nOperationID;
                                    dr["PRIORITY"] = 0;
                                    dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                    dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                    //Intializing List
                                    iUserIds = new List<int>();
                                    iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                    if (iUserIds.Count > 0)
                                    {
                                        oDsResults = new DataSet();
                                        lsTab = new List<string>();
                                        lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                        oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                        if (oDsResults != null && oDsResults.Tables.Count > 0)
                                        {
                                            for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                            {
                                                dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                dr["PROCESS_ID"] = nProcessID;
                                                dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                                dr["MAIL_MODE"] = 0;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // These eight sub-operations all use the default mail unchanged and send it to
                    // the request's internal users with MAIL_MODE 0, keyed by nProcessID. External
                    // users in the request are ignored.
                    case Tender.TenderMailSubOperation.InternalUserRemoved:
                    case Tender.TenderMailSubOperation.VendorApprovalApproved:
                    case Tender.TenderMailSubOperation.POApproved:
                    case Tender.TenderMailSubOperation.POUpdated:
                    case Tender.TenderMailSubOperation.POOnHold:
                    case Tender.TenderMailSubOperation.CounterApproved:
                    case Tender.TenderMailSubOperation.CounterRejected:
                    case Tender.TenderMailSubOperation.TenderAwarded:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            oMail.GetInputSchema(Mail.Operations.Insert, ref oDsMailSchema);
                            // GetDefaultMail is the only source of text for these sub-operations;
                            // the request's SUBJECT and MESSAGE are not read.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failed)
                            {
                                return nReturnCode;
                            }

                            if (!string.IsNullOrEmpty(sSubject) && !string.IsNullOrEmpty(sMessage))
                            {
                                //Inserting InputMain
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessID;
                                dr["SUBJECT"] = sSubject;
                                dr["MESSAGE"] = sMessage;
                                dr["OPERATION_ID"] = nOperationID;
                                dr["PRIORITY"] = 0;
                                dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.MAIL;
                                dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dr["SUB_OPERATION_ID"] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                                //Intializing List
                                iUserIds = new List<int>();
                                // As in the tender cases, mailInternalUsers is queried without a
                                // null check.
                                iUserIds = ((from x in oMailList.mailInternalUsers where x.MAIL_MODE == 0 select x.USER_ID)).Distinct().ToList();
                                if (iUserIds.Count > 0)
                                {
                                    oDsResults = new DataSet();
                                    lsTab = new List<string>();
                                    lsTab.Add(String.Join(",", iUserIds.Distinct().ToList()));
                                    oDsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 243, lsTab), false);

                                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                                    {
                                        for (int nRowIndex = 0; nRowIndex < oDsResults.Tables[0].Rows.Count; nRowIndex++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = nProcessID;
                                            dr["LOGIN_NAME"] = oDsResults.Tables[0].Rows[nRowIndex]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                // Reached after any case, handled or not, so an unknown sub-operation or a
                // CONTENT_TYPE other than 1 still reports Successful with nothing queued.
                nReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception in the try ends up here, including those from the row indexers or
                // the database helpers. Its message is wrapped as UNKNOWN_EXCEPTION in
                // moBaton.Messages, and nReturnCode is still Failed. Rows added to oDsMailSchema
                // before the exception stay in place.
                lsMessages = new List<string>();
                lsMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MessageCategory.UNKNOWN_EXCEPTION, lsMessages, 1));
            }
            finally
            {
                // Runs on every return from the try, early ones included, and closes the diagnosis
                // opened at entry. Clearing the locals afterwards does not change the returned
                // code.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnose = null;
                lsMessages = null;
                oUtility = null;
                oMail = null;
                lsTab = null;
            }
            return nReturnCode;
        }
    }
}
