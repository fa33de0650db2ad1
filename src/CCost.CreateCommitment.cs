/*
 * Creates a cost commitment together with its BOQ rows and attachment rows, then runs follow-up
 * work once the inserts succeed. Validation runs first. Each row gets an ID from GetNextId, has
 * its values loaded into a parameter DataSet with MakeParm, and is turned into SQL by GetSQL. The
 * statements collect in arrStatements and are passed together to a single ExecuteSQL call. After
 * that, a linked tender leads to vendor mail sent on a background task, a tender status update and
 * a scheduled task update; without a positive tender ID, a BOQ status statement runs instead. The
 * method then logs the creation and confirms the reference number with the number generator,
 * reporting every outcome through the return code and messages on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns iSuccess only when the insert batch succeeds and neither the BOQ status update
        /// nor the number-generator confirmation returns failure. Mail, tender status, task lookup
        /// and logging results do not affect the return value, while an exception at any point
        /// turns it into iFailure.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateCommitment(Wrench_DataContract.Cost.Commitment oCommitment)
        {
            CMail oMailThread;
            CUtility oUtility = new CUtility(ref moBaton);
            var oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starting at iFailure means every early return that does not assign retVal reports
            // failure.
            var retVal = Wrench_Shared.CEnumerator.ReturnCode.iFailure;
            Wrench_Utilities.CDBManager oDBManager = null;
            System.Data.DataSet oDataSet = null;
            Wrench_Utilities.CTools oTools = null;
            List<string> arrErrMessages = null, arrStatements = null, arrRequest = null;
            // iCommitmentID stays -1 until GetNextId runs after validation, and every child row
            // reuses it as its COMMITMENT_ID.
            int iCommitmentID = -1, iCommitmentAttachmentId;
            var oNumberGenerator = new CNumberGenerator(ref moBaton);
            System.Data.DataSet oDsMailDetails = null;
            Wrench_DataContract.Mail.MailList oMailList;
            var oMailRequest = new Wrench_DataContract.Mail.MailRequest();
            CMail oMail = null;
            // The delegate mail uses this value (1), and the signatory mail uses iProcessId + 1,
            // which is 2.
            int iProcessId = 1;
            // When ORIGIN_ID is null this default stays, so the mail's VENDOR_ORIGIN_ID entry is
            // the string "-1".
            int? iVendorOriginId = -1;
            string sCommitmentBoqIds = string.Empty;
            int iTaskId = -1;
            CDocument oDocument = null;
            int iDocumentId = -1;
            System.Data.DataSet oDataSetManageAttachment = null;
            // Shared across attachment iterations and only assigned by the revision lookup in the
            // non-budget branch, which is also the only branch that writes it as OBJECT_REV_NO.
            int iIntRevNo = -1;
            // Holds only the most recently drawn BOQ row ID; each loop pass overwrites it.
            int iCommitmentBoqId = -1;
            try
            {
                // Diagnostics wake-up call
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.iStart);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                oMail = new CMail(ref moBaton);

                //Function Parameter Validation
                if (oCommitment == null)
                {
                    // A null commitment adds an invalid-object message and returns failure; the
                    // finally block still closes the diagnostics call.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                        (Wrench_Shared.CEnumerator.Modules.iCost,
                        (int)Wrench_Shared.CEnumerator.Cost.Messages.iINCOMING_OBJECT_INVALID,
                        subId: 1), MessageLocation: "");
                    return retVal;
                }

                // Any result other than iSuccess returns failure without this method adding a
                // message of its own.
                if (ValidateCreateCommitment(oCommitment) != Wrench_Shared.CEnumerator.ReturnCode.iSuccess)
                {
                    return retVal;
                }

                // Create Commitment

                // Get Next Record ID
                iCommitmentID = GetNextId(Wrench_Shared.CEnumerator.Cost.Identifiers.iCOST_COMMITMENT);

                //Assigning parameters to the collection
                if (oCommitment.ORIGIN_ID != null)
                {
                    // Kept separately from the ORIGIN_ID parameter so the tender mail can carry
                    // the vendor origin later.
                    iVendorOriginId = oCommitment.ORIGIN_ID;
                }
                // Every value goes in as a string tagged with a DataTypes code. oDataSet is still
                // null at this first call and is passed by ref; the header insert is built from
                // the parameters accumulated across all the calls that follow.
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iCommitmentID.ToString());
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_REF_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.iVARSTRING, oCommitment.COMMITMENT_REF_NO);
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.COMMITMENT_TYPE.ToString());
                CSQLManager.MakeParm(ref oDataSet, "TOTAL_AMOUNT", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.TOTAL_AMOUNT.ToString());
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iDATETIME, oCommitment.COMMITMENT_DATE.ToString());
                CSQLManager.MakeParm(ref oDataSet, "CONVERSION_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iDATETIME, oCommitment.CONVERSION_DATE.ToString());
                // The creating user and the last-editing user both come from moBaton.iUserId, so a
                // new commitment starts with the two equal.
                CSQLManager.MakeParm(ref oDataSet, "CREATED_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, moBaton.iUserId.ToString());
                // Optional columns are added only when they carry a value: strings are skipped
                // when null or empty, and nullable fields when null. A skipped column is simply
                // absent from the parameter set that GetSQL receives.
                if (!string.IsNullOrEmpty(oCommitment.COMMITMENT_DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.iVARSTRING, oCommitment.COMMITMENT_DESCRIPTION);
                }
                if (oCommitment.BUDGET_LINEITEM_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.BUDGET_LINEITEM_ID.ToString());
                }
                if (!string.IsNullOrEmpty(oCommitment.PO_NO))
                {
                    CSQLManager.MakeParm(ref oDataSet, "PO_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.iVARSTRING, oCommitment.PO_NO.ToString());

                }
                if (oCommitment.ORIGIN_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.ORIGIN_ID.ToString());
                }
                if (oCommitment.PAYMENT_DAYS != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "PAYMENT_DAYS", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.PAYMENT_DAYS.ToString());
                }
                if (oCommitment.PR_RAISED_VALUE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "PR_RAISED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.PR_RAISED_VALUE.ToString());
                }
                if (!string.IsNullOrEmpty(oCommitment.PR_NO))
                {
                    CSQLManager.MakeParm(ref oDataSet, "PR_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.iVARSTRING, oCommitment.PR_NO.ToString());
                }
                if (oCommitment.CHANGE_ORDER_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "CHANGE_ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.CHANGE_ORDER_ID.ToString());
                }
                if (oCommitment.QUANTITY != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.QUANTITY.ToString());
                }
                if (oCommitment.RATE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.RATE.ToString());
                }
                if (oCommitment.CONVERSION_RATE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "CONVERSION_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.CONVERSION_RATE.ToString());
                }
                if (oCommitment.CURRENCY_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "CURRENCY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.CURRENCY_ID.ToString());
                }
                if (oCommitment.COMMITMENT_STATUS != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.COMMITMENT_STATUS.ToString());
                }
                if (oCommitment.CATEGORY_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "CATEGORY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.CATEGORY_ID.ToString());
                }
                if (oCommitment.ORDER_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.ORDER_ID.ToString());
                }

                if (oCommitment.COST_CODE_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.COST_CODE_ID.ToString());
                }

                // CREATED_ON and LAST_EDITED_ON each make their own GetDate call, so they are not
                // taken from one shared value.
                CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.iDATETIME, oTools.GetDate());
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.iDATETIME, oTools.GetDate());
                if (oCommitment.TENDER_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.TENDER_ID.ToString());
                }

                // Commitment insert sql to be pushed into an arraylist
                arrStatements = new List<string>();
                // The header insert goes first in the list, ahead of the BOQ and attachment rows
                // that reference iCommitmentID.
                arrStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT", oDataSet));

                // Commitment BOQ
                if (oCommitment.CommitmentBOQ != null && oCommitment.CommitmentBOQ.Count > 0)
                {
                    for (int iCount = 0; iCount < oCommitment.CommitmentBOQ.Count; iCount++)
                    {
                        // Each BOQ entry draws its own ID. A new DataSet is built for every row so
                        // that parameters from the header or an earlier row are not carried into
                        // this insert.
                        iCommitmentBoqId = GetNextId(Wrench_Shared.CEnumerator.Cost.Identifiers.iCOST_COMMITMENT_BOQ);
                        oDataSet = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_BOQ_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iCommitmentBoqId.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iCommitmentID.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.CommitmentBOQ[iCount].BOQ_ITEM_ID.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.CommitmentBOQ[iCount].QUANTITY.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iMONEY, oCommitment.CommitmentBOQ[iCount].RATE.ToString());
                        // Unlike the header, BOQ rows always write all four values with no null
                        // checks.
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.CommitmentBOQ[iCount].BUDGET_LINEITEM_ID.ToString());

                        arrStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_BOQ", oDataSet));
                    }

                    // Joins the BOQ item IDs with commas, e.g. items 7, 9 and 12 give "7,9,12",
                    // keeping any duplicates. This string is only used later when there is no
                    // positive TENDER_ID.
                    sCommitmentBoqIds = string.Join(",",oCommitment.CommitmentBOQ.Select(x => x.BOQ_ITEM_ID).ToList());
                }

                oDocument = new CDocument(ref moBaton);
                // Created before the attachment loop because non-budget attachments need it for
                // the revision lookup; it is replaced before the batch executes.
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Commitment Attachments
                if (oCommitment.commitmentAttachments != null && oCommitment.commitmentAttachments.Count > 0)
                {
                    for (int iCount = 0; iCount < oCommitment.commitmentAttachments.Count; iCount++)
                    {
                        // Budget attachments resolve a document ID. When FILE_URL is present,
                        // ManageFile creates the document and returns its ID through ref
                        // iDocumentId; otherwise OBJECT_ID is taken as an existing document ID.
                        // Every other type instead looks up the document's internal revision
                        // number.
                        if (oCommitment.commitmentAttachments[iCount].OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.iBUDGET_ATTACHMENT)
                        {
                            oDataSetManageAttachment = new System.Data.DataSet();
                            // Reset so that a document ID from an earlier attachment cannot leak
                            // into this row if neither path assigns one.
                            iDocumentId = -1;
                            //If the file url has been sent then we'll create a new document
                            if (oCommitment.commitmentAttachments[iCount].FILE_URL != null && oCommitment.commitmentAttachments[iCount].FILE_URL.Length > 0)
                            {
                                // Manage File
                                if (oDocument.ManageFile(Wrench_Shared.CEnumerator.Document.DocumentType.iCOST_COMMITMENT, 
                                    oCommitment.commitmentAttachments[iCount].FILE_NAME, 
                                    oCommitment.commitmentAttachments[iCount].FILE_URL, "", 0, ref iDocumentId,
                                    "", -1, "", "", 0, 0) == Wrench_Shared.CEnumerator.ReturnCode.iFailure)
                                {
                                    // Returning here leaves every statement gathered so far
                                    // unexecuted, so no header, BOQ or attachment row is inserted.
                                    retVal = Wrench_Shared.CEnumerator.ReturnCode.iFailure;
                                    return retVal;
                                }
                            }
                            else
                            {
                                //If the file_url isnt sent then the attachment is attached from the DMS - we will get the documentID in the OBJECT_ID for that case
                                iDocumentId = (int)oCommitment.commitmentAttachments[iCount].OBJECT_ID;
                            }
                        }
                        else
                        {
                            oDataSetManageAttachment = new System.Data.DataSet();
                            // The attachment's OBJECT_ID becomes the IDOC_ID filter for reading
                            // INT_REV_NO from DOC_INFO into iIntRevNo.
                            CSQLManager.MakeParm(ref oDataSetManageAttachment, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, ((int)oCommitment.commitmentAttachments[iCount].OBJECT_ID).ToString());

                            if (oDBManager.GetFieldValue
                                (Wrench_Shared.CEnumerator.DocMgmt_DI_Objects.DOC_INFO.ToString(), 
                                Wrench_Shared.CEnumerator.DocMgmt_DI_Fields.INT_REV_NO.ToString(), 
                                ref iIntRevNo, oDataSetManageAttachment) != Wrench_Shared.CEnumerator.ReturnCode.iSuccess)
                            {
                                // A failed revision lookup adds a revision-number message and
                                // returns failure before any statement has executed.
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                        (Wrench_Shared.CEnumerator.Modules.iDoc_Mgmt,
                                        (int)Wrench_Shared.CEnumerator.Document.Message.iHEADER_REV_NO_INVALID,
                                        subId: 1), MessageLocation: "");
                                return retVal;
                            }
                        }
                        // Get Next CommitmentAttachmentID
                        iCommitmentAttachmentId = GetNextId(Wrench_Shared.CEnumerator.Cost.Identifiers.iCOST_ATTACHMENT);

                        // Fresh parameter set per attachment row, for the same reason as the BOQ
                        // rows.
                        oDataSet = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ATTACHMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iCommitmentAttachmentId.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iCommitmentID.ToString());
                        // Budget attachments store the resolved document ID as OBJECT_ID with no
                        // revision. Other types store their own OBJECT_ID together with the
                        // revision number read above.
                        if (oCommitment.commitmentAttachments[iCount].OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.iBUDGET_ATTACHMENT)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iDocumentId.ToString());
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.commitmentAttachments[iCount].OBJECT_ID.ToString());
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, iIntRevNo.ToString());
                        }
                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.commitmentAttachments[iCount].OBJECT_TYPE.ToString());
                        if(!string.IsNullOrEmpty(oCommitment.commitmentAttachments[iCount].DESCRIPTION))
                        {
                            // The description column is written only when non-empty, matching how
                            // the header treats optional strings.
                            CSQLManager.MakeParm(ref oDataSet, "ATTACHMENT_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.iVARSTRING, oCommitment.commitmentAttachments[iCount].DESCRIPTION.ToString());
                        }   
                        // Every attachment row is stamped with the current user and a fresh
                        // GetDate value.
                        CSQLManager.MakeParm(ref oDataSet, "ATTACHED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, moBaton.iUserId.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "ATTACHED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.iDATETIME, oTools.GetDate());

                        // Commitment attachments sql to be pushed into an arraylist
                        arrStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_ATTACHMENTS", oDataSet));
                    }
                }
                // The manager used for the revision lookups is replaced by a new instance, which
                // runs the batch and every later database call in this method.
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Executing added sql statements
                if (arrStatements.Count > 0 && oDBManager.ExecuteSQL(arrStatements) == Wrench_Shared.CEnumerator.ReturnCode.iSuccess)
                {
                    // The new ID is written back to the caller's object only after the inserts
                    // succeed.
                    oCommitment.COMMITMENT_ID = iCommitmentID;
                    // Set before the follow-up steps so that only the steps that explicitly return
                    // iFailure can undo it.
                    retVal = Wrench_Shared.CEnumerator.ReturnCode.iSuccess;

                    if (oCommitment.TENDER_ID != null)
                    {
                        oDsMailDetails = new System.Data.DataSet();
                        oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                        oMailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();
                        // One dictionary instance is attached to both mail headers; ORIGIN_TYPE is
                        // fixed at "1".
                        Dictionary<string, List<string>> dicVendor= new Dictionary<string, List<string>>{
                            { "VENDOR_ORIGIN_ID", new List<string> { iVendorOriginId.ToString() }},
                            { "ORIGIN_TYPE", new List<string> { "1" }},
                            };
                        //Delegation Mail(Sub 21) Process Id = 1
                        oMailList = new Wrench_DataContract.Mail.MailList();
                        // First mail entry: delegate operation with the delegate-email
                        // sub-operation, RTF content, keyed by the new commitment ID.
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                        {
                            ADDITIONAL_INFORMATION = dicVendor,
                            OBJECT_ID = new List<int>() { iCommitmentID },
                            OPERATION_ID = (int)Wrench_Shared.CEnumerator.Module_Cost.Commitment.Operations.iDELEGATE,
                            EXT_MAIL_TYPE = 1,
                            SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.Module_Cost.Commitment.Sub_Operations.iDELEGATE_EMAIL,
                            CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ContentType.iRTF
                        };
                        oMailRequest.mailList.Add(oMailList);

                        //Signatory Mail(Sub 22) Process Id = 2
                        oMailList = new Wrench_DataContract.Mail.MailList();
                        // Second mail entry: same operation and object, but the signatory-email
                        // sub-operation and process 2.
                        oMailList.PROCESS_ID = iProcessId + 1;
                        oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                        {
                            OBJECT_ID = new List<int>() { iCommitmentID },
                            OPERATION_ID = (int)Wrench_Shared.CEnumerator.Module_Cost.Commitment.Operations.iDELEGATE,
                            EXT_MAIL_TYPE = 1,
                            SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.Module_Cost.Commitment.Sub_Operations.iSIGNATORY_EMAIL,
                            CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ContentType.iRTF,
                            ADDITIONAL_INFORMATION = dicVendor
                        };
                        oMailRequest.mailList.Add(oMailList);

                        // FrameMailStructure fills oDsMailDetails. Mail is sent only when its
                        // first table has rows; a framing failure or an empty result skips sending
                        // and leaves retVal unchanged.
                        if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == Wrench_Shared.CEnumerator.ReturnCode.iSuccess && oDsMailDetails != null)
                        {
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                oUtility = new CUtility(ref moBaton);
                                // The background CMail is built on the baton returned by CopyBaton
                                // rather than on moBaton itself.
                                Wrench_Shared.CBaton objBaton1 = oUtility.CopyBaton(moBaton);
                                oMailThread = new CMail(ref objBaton1);
                                // The task is started and never awaited, so this method returns
                                // without waiting for the send, and errors inside the task do not
                                // reach the catch below.
                                Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.iSEND_MAIL, ref oDsMailDetails));
                            }
                        }
                    }

                    // Mail runs for any non-null TENDER_ID, but tender follow-up needs a value
                    // above zero. A null, zero or negative ID falls through to the BOQ status
                    // branch.
                    if (oCommitment.TENDER_ID != null && oCommitment.TENDER_ID > 0)
                    {
                        // The return code of the tender status update is not checked.
                        ManageTenderStatus((int)oCommitment.TENDER_ID);
                        oDataSet = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.iINT, oCommitment.TENDER_ID.ToString());
                        // Reads TASK_ID from TENDER_DTL for this tender; the lookup result is
                        // ignored. iTaskId starts at -1, so a schedule request is made only when a
                        // positive task ID has been read.
                        oDBManager.GetFieldValue(Wrench_Shared.CEnumerator.TND_Apps.TENDER_DTL.ToString(), Wrench_Shared.CEnumerator.TND_Fields.TASK_ID.ToString(), ref iTaskId, oDataSet);
                        if (iTaskId > 0)
                        {
                            // oUtility here is whichever instance is current, the one created at
                            // the start or the one replaced in the mail block.
                            oUtility.ScheduledProcessRequest(iTaskId, Wrench_Shared.CEnumerator.Objects.iTASK, (int)Wrench_Shared.CEnumerator.Schedule.Operations.iOPERN_TASK_UPDATE_TENDER_STATUS);
                        }
                    }
                    else if (!string.IsNullOrEmpty(sCommitmentBoqIds))
                    {
                        //update boq status for boqs but based on the contract status
                        arrStatements = new List<string>();
                        // The joined BOQ ID string is the single argument to the BOQ-addition
                        // statement, e.g. "7,9,12".
                        arrRequest = new List<string>();
                        arrRequest.Add(sCommitmentBoqIds);
                        arrStatements.Add(CSQLManager.GetSQL((Wrench_Shared.CEnumerator.Modules.iCost),
                        (int)Wrench_Shared.CEnumerator.Cost.Statement_Identifiers.COMMITMENT_BOQ_ADDITIONFROMCOMMITMENT, arrRequest));
                        // Only an explicit failure code returns here, and the create then
                        // reports failure.
                        if (arrStatements.Count > 0 && oDBManager.ExecuteSQL(arrStatements) == Wrench_Shared.CEnumerator.ReturnCode.iFailure)
                        {
                            // Nothing here reverses the commitment rows already inserted by the
                            // earlier ExecuteSQL call; only the return code changes.
                            retVal = Wrench_Shared.CEnumerator.ReturnCode.iFailure;
                            return retVal;
                        }
                    }
                    // Logged with the BILL_BOQ_ADDED operation code; a reference of "CM-01" gives
                    // "Commitment CM-01 has been created". The log result is not checked.
                    LogOperation(Wrench_Shared.CEnumerator.Cost.Operations.BILL_BOQ_ADDED, iCommitmentID, "Commitment " + oCommitment.COMMITMENT_REF_NO + " has been created");

                    //Confirming usage of auto generate number
                    if (oNumberGenerator.UpdateNumberGenerationStatus(oCommitment.COMMITMENT_REF_NO, 54, iCommitmentID, false) != Wrench_Shared.CEnumerator.ReturnCode.iSuccess)
                    {
                        // A failed confirmation reports failure even though the rows are already
                        // inserted and mail may already be sending.
                        retVal = Wrench_Shared.CEnumerator.ReturnCode.iFailure;
                        return retVal;
                    }
                }
                else
                {
                    // The list always holds at least the header insert, so this branch is reached
                    // when ExecuteSQL does not return iSuccess.
                    return retVal;
                }
            }
            catch (Exception e)
            {
                // The exception text is passed into the general-exception message. retVal is set
                // to failure.
                retVal = Wrench_Shared.CEnumerator.ReturnCode.iFailure;
                // The exception text becomes the single argument of the general-exception message.
                arrErrMessages = new List<string> { e.Message };
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.iCost,
                    (int)Wrench_Shared.CEnumerator.Cost.Messages.iGENERAL_EXCEPTION,
                    arrErrMessages,
                    subId: 1), MessageLocation: "");
            }
            finally
            {
                // The finally block runs on every return path, so each diagnostics start is paired
                // with this end call.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.iEnd);
                oDiagnostics = null;
                oDBManager = null;
                arrErrMessages = null;
                oTools = null;
                arrStatements = null;
                oDataSet = null;
                oNumberGenerator = null;
            }
            // Reached when the try block completes normally or after the catch; on the success
            // path retVal is still iSuccess here.
            return retVal;
        }
    }
}
