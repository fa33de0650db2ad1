/*
 * Turns a mail request into rows of a mail-input DataSet. The public FrameMailStructure walks each
 * MailList in the request, passes it to the private overload, and merges what each item produced
 * into the caller's DataSet. The private overload checks the header and picks a Notify handler
 * from the header's OPERATION_ID; the handlers for vendor registration and vendor prequalification
 * are defined here. Those two handlers branch on SUB_OPERATION_ID, look up recipients in the
 * database, take the subject and message from GetDefaultMail, and write one INPUT_MAIN row plus
 * recipient rows that share a PROCESS_ID. Every method here catches exceptions, logs them as a
 * message on moBaton, returns ReturnCode.Error, and records an Exit diagnosis in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Web;
using System.Web.Services;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Microsoft.CSharp.RuntimeBinder;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Public entry point for a batch of mails. It returns Success once the loop finishes, even
        /// when every item failed or added nothing, so callers should look at the merged DataSet
        /// and the messages on moBaton, not just the return code. oDsMailDetails must already
        /// exist: rows are merged into it and it is never assigned here, so a null there throws
        /// inside the loop and is reported through the catch as FrameMailStructureErr.
        /// </summary>
        public CEnumerator.ReturnCode FrameMailStructure(Wrench_DataContract.Mail.MailRequest oMailRequest, ref DataSet oDsMailDetails)
        {
            var oDiagonostic = new CDiagnostics(ref moBaton);
            List<string> maParams = new List<string>();
            List<string> maFiles = new List<string>();
            List<string> putParams = new List<string>();
            // Starts as Error so that the validation return and the catch path both report failure
            // without setting it again; only the line after the loop switches it to Success.
            CEnumerator.ReturnCode returnCode = ReturnCode.Error;
            DataSet dsMailDetails = null;
            try
            {
                // A null request, a null mailList or an empty one is rejected before any item is
                // framed: the EmptyInputStructure message goes to moBaton, Error is returned, and
                // the caller's DataSet is left as it was.
                if (oMailRequest == null || oMailRequest.mailList == null || oMailRequest.mailList.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, ServerMsgType.EmptyInputStructure), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
                    return returnCode;
                }
                dsMailDetails = new DataSet();
                // Items are handled in list order, and each item's rows are merged before the next
                // item is framed.
                for (int i = 0; i < oMailRequest.mailList.Count; i++)
                {
                    // This overload call resolves to the private per-item method, because
                    // mailList[i] is a MailList. A fresh dsMailDetails is used on every pass,
                    // so only this item's rows are merged. Items
                    // that fail are only logged and skipped.
                    dsMailDetails = new DataSet();
                    // Only items that return Success and produced at least one table are merged.
                    // Merge combines tables of the same name, so rows from successive items
                    // collect in the caller's DataSet; for example, three items that each add one
                    // INPUT_MAIN row leave three INPUT_MAIN rows.
                    if (FrameMailStructure(oMailRequest.mailList[i], ref dsMailDetails) == ReturnCode.Success)
                        if (dsMailDetails != null && dsMailDetails.Tables.Count > 0)
                            oDsMailDetails.Merge(dsMailDetails);
                }
                // Reached after the whole list, whether or not any item was merged.
                returnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the only parameter of the FrameMailStructureErr
                // message. The cause therefore reaches moBaton even though the exception itself is
                // not rethrown.
                maParams = new List<string>();
                maParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, CEnumerator.ClientMsgType.FrameMailStructureErr, maParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the validation return, so each call records an
                // Exit diagnosis.
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Exit);
                oDiagonostic = null;
                maParams = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Frame Mail Structure
        /// </summary>
        /// <param name="oMailList"></param>
        /// <param name="oDsMailSchema"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode FrameMailStructure(Wrench_DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Frames a single MailList by sending it to the Notify handler chosen by the header's
            // OPERATION_ID; every handler writes into the same oDsMailSchema passed by reference.
            // The handlers' return codes are not examined, so Success from this method means only
            // that validation passed and no exception escaped the dispatch.
            var oDiagonostic = new CDiagnostics(ref moBaton);
            List<string> maParams = new List<string>();
            List<string> maFiles = new List<string>();
            List<string> putParams = new List<string>();
            CEnumerator.ReturnCode returnCode = ReturnCode.Error;
            try
            {
                // Entry is recorded before validation, so it pairs with the Exit in finally on
                // every path, the early return included.
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Entry);
                //Declaring All the CR/CB
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                CMail oCMail = new CMail(ref moBaton);

                DataSet dsDataSet = new DataSet();
                List<int> liRequestIndices = new List<int>();

                // The header must exist, carry at least one OBJECT_ID and have a SUB_OPERATION_ID
                // of 1 or more. A SUB_OPERATION_ID of 0 or below is rejected with EmptyMailList.
                // Both vendor handlers below repeat this same check at their start.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, ServerMsgType.EmptyMailList), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
                    return returnCode;
                }

                // PROCESS_ID is read through the ProcessRequest view of the list. .Value throws
                // when it has no value, and that exception is reported by the catch as
                // CreateMailSchemaErr.
                int liProcessId = ((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID.Value, liOperationId = (int)oMailList.mailHeader.OPERATION_ID;
                // Casting an int to an enum does not check that a matching member exists. An
                // OPERATION_ID with no case below therefore calls no handler, and the method still
                // returns Success with oDsMailSchema unchanged.
                CEnumerator.Mail.MailOperationList eMailOperation = (CEnumerator.Mail.MailOperationList)liOperationId;
                int liSubOperationId = oMailList.mailHeader.SUB_OPERATION_ID;

                // Many operations share one handler, which then branches on SUB_OPERATION_ID
                // itself. For example, Registration, RFQ and NegotiationRFQ all go to
                // NotifyTender, while VendorRegistration and VendorPreQualification each have a
                // handler of their own.
                switch (eMailOperation)
                {
                    case CEnumerator.Mail.MailOperationList.Timesheet:
                    case CEnumerator.Mail.MailOperationList.TSApproval:
                    case CEnumerator.Mail.MailOperationList.TSRepotees:
                    case CEnumerator.Mail.MailOperationList.TSHRApprover:
                    case CEnumerator.Mail.MailOperationList.TSHRApproverList:
                    case CEnumerator.Mail.MailOperationList.TSWeeklyReminder:
                        NotifyTimesheet(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Email:
                    case CEnumerator.Mail.MailOperationList.Task:
                    case CEnumerator.Mail.MailOperationList.Document:
                    case CEnumerator.Mail.MailOperationList.NRFI:
                    case CEnumerator.Mail.MailOperationList.CRFI:
                    case CEnumerator.Mail.MailOperationList.RFIExpectedDate:
                    case CEnumerator.Mail.MailOperationList.ClearanceRequest:
                    case CEnumerator.Mail.MailOperationList.CDProposalRequest:
                    case CEnumerator.Mail.MailOperationList.DocumentInvite:
                        NotifyWorkflow(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Project:
                        NotifyProject(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Registration:
                    case CEnumerator.Mail.MailOperationList.PreQualification:
                    case CEnumerator.Mail.MailOperationList.ProposalCall:
                    case CEnumerator.Mail.MailOperationList.ReceiveProposal:
                    case CEnumerator.Mail.MailOperationList.CommercialEvaluation:
                    case CEnumerator.Mail.MailOperationList.TechnicalProposalTender:
                    case CEnumerator.Mail.MailOperationList.CommercialProposalTender:
                    case CEnumerator.Mail.MailOperationList.SubmitTechnicalProposal:
                    case CEnumerator.Mail.MailOperationList.OpeningTechnicalProposal:
                    case CEnumerator.Mail.MailOperationList.TechnicalEvaluation:
                    case CEnumerator.Mail.MailOperationList.SubmitPackageA:
                    case CEnumerator.Mail.MailOperationList.OpeningPackageA:
                    case CEnumerator.Mail.MailOperationList.EvaluatingPackageA:
                    case CEnumerator.Mail.MailOperationList.LoaLoiIssued:
                    case CEnumerator.Mail.MailOperationList.NegotiationTender:
                    case CEnumerator.Mail.MailOperationList.URFQ:
                    case CEnumerator.Mail.MailOperationList.RFQ:
                    case CEnumerator.Mail.MailOperationList.OpeningRFQ:
                    case CEnumerator.Mail.MailOperationList.CommercialEvaluationRFQ:
                    case CEnumerator.Mail.MailOperationList.NegotiationRFQ:
                        NotifyTender(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Weekday:
                    case CEnumerator.Mail.MailOperationList.ReminderMail:
                        NotifyMail(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.ScoreSheet:
                    case CEnumerator.Mail.MailOperationList.CSSheet:
                        NotifyJointMeasurementSheet(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Transmittal:
                        NotifyTransmittal(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.MasterPush:
                    case CEnumerator.Mail.MailOperationList.MailConfigurationUpdate:
                        NotifyMaster(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.AccessControl:
                        NotifyAccessControl(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Doc_Comment:
                    case CEnumerator.Mail.MailOperationList.DEDocComment:
                        NotifyDocument(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.CloseRFIInvite:
                        NotifyRFI(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.LC_UploadLC:
                    case CEnumerator.Mail.MailOperationList.LC_AcceptLC:
                    case CEnumerator.Mail.MailOperationList.LC_Rejected:
                        NotifyLiveCommenting(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.CreateCnsdrtm:
                    case CEnumerator.Mail.MailOperationList.ApprvChangeReq:
                    case CEnumerator.Mail.MailOperationList.ImplementReq:
                        NotifyChangeRequest(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.DelegateRequest:
                        NotifyDelegateRequest(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Checklist:
                    case CEnumerator.Mail.MailOperationList.ChecklistReply:
                    case CEnumerator.Mail.MailOperationList.ChecklistApprove:
                    case CEnumerator.Mail.MailOperationList.Dashboard_Snag:
                    case CEnumerator.Mail.MailOperationList.SnagReply:
                        NotifySnag(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Observation:
                    case CEnumerator.Mail.MailOperationList.ObservationReply:
                    case CEnumerator.Mail.MailOperationList.ObservationApprove:
                    case CEnumerator.Mail.MailOperationList.Dashboard_Issue:
                    case CEnumerator.Mail.MailOperationList.IssueReply:
                        NotifyIssue(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.NCR:
                    case CEnumerator.Mail.MailOperationList.NCRReply:
                    case CEnumerator.Mail.MailOperationList.NCRApprove:
                    case CEnumerator.Mail.MailOperationList.Dashboard_NCR:
                    case CEnumerator.Mail.MailOperationList.NCRRecommend:
                        NotifyNCR(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.Hold:
                    case CEnumerator.Mail.MailOperationList.Dashboard_Risk:
                    case CEnumerator.Mail.MailOperationList.RiskReply:
                    case CEnumerator.Mail.MailOperationList.RiskApprove:
                        NotifyRisk(oMailList, ref oDsMailSchema);
                        break;
                    // VendorRegistration is a separate member from the Registration case above.
                    // Only this member reaches NotifyVendorRegistration.
                    case CEnumerator.Mail.MailOperationList.VendorRegistration:
                        NotifyVendorRegistration(oMailList, ref oDsMailSchema);
                        break;
                    // In the same way, VendorPreQualification is separate from PreQualification,
                    // which goes to NotifyTender.
                    case CEnumerator.Mail.MailOperationList.VendorPreQualification:
                        NotifyVendorPreQualification(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.WrenchXchangeInvite:
                        NotifyWrenchXchange(oMailList, ref oDsMailSchema);
                        break;
                    case CEnumerator.Mail.MailOperationList.CertificateOfPayment:
                        NotifyCertificateOfPayment(oMailList, ref oDsMailSchema);
                        break;

                }
                // Set after whichever handler ran, whatever that handler returned.
                returnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                maParams = new List<string>();
                maParams.Add(ex.Message);
                // Uses CreateMailSchemaErr, the same message the vendor handlers use, rather than
                // the FrameMailStructureErr of the public batch method.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, CEnumerator.ServerMsgType.CreateMailSchemaErr, maParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
            }
            finally
            {
                // Runs on the validation return as well as on normal and failed exits.
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Exit);

                oDiagonostic = null;
                maParams = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Notify Vendor Registration
        /// </summary>
        /// <param name="oMailList"></param>
        /// <param name="oDsMailSchema"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode NotifyVendorRegistration(Wrench_DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Builds the mail for a vendor registration, approval or rejection, or for forwarding
            // these to internal users. Only CONTENT_TYPE 1 produces rows. Other content types and
            // sub-operations with no case fall through and still return Success. Each mail that is
            // built is one INPUT_MAIN row plus recipient rows that carry the same tagged process
            // id.
            var oDiagonostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> maParams = new List<string>();
            List<string> maFiles = new List<string>();
            List<string> putParams = new List<string>();
            CEnumerator.ReturnCode returnCode = ReturnCode.Error;
            int liProcessId = -1;
            string lsSubject = string.Empty;
            string lsMessage = string.Empty;
            int liPriority = 1;
            DataRow oDataRow = null;
            string lsFileName = string.Empty;
            string lsHostName = string.Empty;
            DataSet dsMaster = null;
            string[] laReceipientExternal = new string[2];
            string lsMailToAddressVenRegdOff = string.Empty;
            // Holds the registration address first. Once the office address is appended, it holds
            // the comma-joined value written as the external recipient.
            string lsMailToAddressVenRegd = string.Empty;
            string lsVenRegName = string.Empty;
            try
            {
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Entry);
                //Declaring All the CR/CB
                oCDBManager = new CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                CMail oCMail = new CMail(ref moBaton);
                DataSet dsDataSet = new DataSet();
                List<int> liRequestIndices = new List<int>();
                // Same header rule as the dispatcher: at least one OBJECT_ID and a
                // SUB_OPERATION_ID of 1 or more, otherwise EmptyMailList and Error.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, ServerMsgType.EmptyMailList), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
                    return returnCode;
                }
                // INPUT_MAIN prepration for subject and message text
                liProcessId = (int)((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID;
                // Append the digits "10" to the incoming process id, so 57 becomes 5710. This
                // keeps these ids apart from the plain id. If the joined text overflows an int,
                // the id is kept as given.
                liProcessId = int.TryParse(liProcessId + "" + 1 + 0, out int iTaggedId) ? iTaggedId : liProcessId;
                int liOperationId = (int)oMailList.mailHeader.OPERATION_ID;
                // The sub-operation is read as a VendorManagement value, which is a different enum
                // from the mail operation used for dispatch.
                CEnumerator.VendorManagement.MailSubOperations eMailSubOperation = (CEnumerator.VendorManagement.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;
                switch (eMailSubOperation)
                {
                    case CEnumerator.VendorManagement.MailSubOperations.Registration:
                    case CEnumerator.VendorManagement.MailSubOperations.ApproveVendor:
                    case CEnumerator.VendorManagement.MailSubOperations.RejectVendor:
                        // Only CONTENT_TYPE 1 builds a mail; for any other value this case adds
                        // nothing.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The input tables must be in oDsMailSchema before any row is made,
                            // because every Tables[...] lookup below finds them by name.
                            GetInputSchema(CEnumerator.Mail.Operations.None, ref oDsMailSchema);
                            List<string> lsObjectIds = new List<string>();
                            lsObjectIds.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());
                            oCDBManager = new CDBManager(ref moBaton);
                            // In this branch dsMaster holds only the filter parameter, not query
                            // results.
                            dsMaster = new DataSet();
                            // One filter, VENDOR_REGISTRATION_ID equal to the first OBJECT_ID, is
                            // put into dsMaster and reused for the three lookups that follow. Any
                            // further OBJECT_ID entries are not read.
                            CSQLManager.MakeParm(ref dsMaster, "VENDOR_REGISTRATION_ID", CEnumerator.DBManager.DataTypes.BigInt, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            oCDBManager.GetFieldValue<string>("VENDOR_REGISTRATION", "REG_EMAIL_ID", ref lsMailToAddressVenRegd, dsMaster);
                            oCDBManager.GetFieldValue<string>("VENDOR_REGISTRATION", "VENDOR_NAME", ref lsVenRegName, dsMaster);
                            // The office address comes from VENDOR_OFFICE with that same
                            // registration filter.
                            oCDBManager.GetFieldValue<string>("VENDOR_OFFICE", "EMAIL_ID", ref lsMailToAddressVenRegdOff, dsMaster);
                            // Without a registration address no row is written, even when an
                            // office address exists, and the method still returns Success.
                            if (!string.IsNullOrEmpty(lsMailToAddressVenRegd))
                            {
                                // Both addresses go into one recipient value joined by a comma.
                                // For example, values A and B become "A,B" and are written as a
                                // single EXTERNAL_MAIL_ID row.
                                if (!string.IsNullOrEmpty(lsMailToAddressVenRegdOff))
                                    lsMailToAddressVenRegd = lsMailToAddressVenRegd + "," + lsMailToAddressVenRegdOff;
                                maParams.Clear();
                                maParams.Add(lsVenRegName);
                                putParams.Clear();
                                GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage);
                                // If GetDefaultMail reports Error, the method returns Error at
                                // once. By then the input tables have been added, but no row has.
                                if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == ReturnCode.Error)
                                {
                                    return returnCode;
                                }
                                // The INPUT_MAIN row carries the subject, message, operation and
                                // sub-operation ids, NORMAL priority, the first OBJECT_ID and
                                // object type VENDOR_REGISTRATION. Its PROCESS_ID is the key that
                                // every recipient row of this mail repeats.
                                oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].NewRow();
                                oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                oDataRow[CEnumerator.Mail.InputTable.SUBJECT.ToString()] = lsSubject;
                                oDataRow[CEnumerator.Mail.InputTable.MESSAGE.ToString()] = lsMessage;
                                oDataRow[CEnumerator.Mail.InputTable.OPERATION_ID.ToString()] = liOperationId;
                                oDataRow[CEnumerator.Mail.InputTable.SUB_OPERATION_ID.ToString()] = (int)eMailSubOperation;
                                oDataRow[CEnumerator.Mail.InputTable.PRIORITY.ToString()] = (int)CEnumerator.Mail.Priority.NORMAL;
                                oDataRow[CEnumerator.Mail.InputTable.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                oDataRow[CEnumerator.Mail.InputTable.OBJECT_TYPE.ToString()] = (int)CEnumerator.ObjectType.VENDOR_REGISTRATION;
                                oDataRow[CEnumerator.Mail.InputTable.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].Rows.Add(oDataRow);
                                // This recipient row repeats that PROCESS_ID so it joins to the
                                // main row, and the whole address value goes in as one TO
                                // recipient.
                                oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                oDataRow[CEnumerator.Mail.InputTable.EXTERNAL_MAIL_ID.ToString()] = lsMailToAddressVenRegd.ToString();
                                oDataRow[CEnumerator.Mail.InputTable.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.Recepient.TO;
                                oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDataRow);
                                // When the class field gsICERespondMailId holds non-blank text, it
                                // becomes another TO recipient of the same mail under the same
                                // PROCESS_ID.
                                if (gsICERespondMailId.Trim() != "")
                                {
                                    oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                    oDataRow[CEnumerator.Mail.InputTable.EXTERNAL_MAIL_ID.ToString()] = gsICERespondMailId;
                                    oDataRow[CEnumerator.Mail.InputTable.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.Recepient.TO;
                                    oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDataRow);
                                }
                            }
                            // The increment happens whether or not rows were written.
                            liProcessId++;
                        }
                        break;
                    case CEnumerator.VendorManagement.MailSubOperations.FwdRegistration:
                    case CEnumerator.VendorManagement.MailSubOperations.FwdApprovedVendor:
                    case CEnumerator.VendorManagement.MailSubOperations.FwdRejectedVendor:
                        // The forwarding variants, like the direct ones, act only on CONTENT_TYPE
                        // 1.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            dsMaster = new DataSet();
                            // The first result table of this procedure supplies the internal
                            // recipients. No OBJECT_ID is passed to it, so the recipients do not
                            // depend on which registration is being forwarded.
                            dsMaster = oCDBManager.GetData("up_PS_GetInternalRecepient", false);
                            if (dsMaster != null && dsMaster.Tables.Count > 0)
                            {
                                // If the procedure returns no rows, nothing is added, not even the
                                // input schema.
                                if (dsMaster.Tables[0].Rows.Count > 0)
                                {
                                    // Here the schema is added only after recipients are known,
                                    // unlike the registration branch, which adds it before its
                                    // lookups.
                                    GetInputSchema(CEnumerator.Mail.Operations.None, ref oDsMailSchema);
                                    // An Error from GetDefaultMail returns Error with the schema
                                    // added but no row written.
                                    if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == ReturnCode.Error)
                                    {
                                        return returnCode;
                                    }
                                    // Same INPUT_MAIN layout as the direct branch, keyed by the
                                    // tagged PROCESS_ID.
                                    oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].NewRow();
                                    oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                    oDataRow[CEnumerator.Mail.InputTable.SUBJECT.ToString()] = lsSubject;
                                    oDataRow[CEnumerator.Mail.InputTable.MESSAGE.ToString()] = lsMessage;
                                    oDataRow[CEnumerator.Mail.InputTable.OPERATION_ID.ToString()] = liOperationId;
                                    oDataRow[CEnumerator.Mail.InputTable.SUB_OPERATION_ID.ToString()] = (int)eMailSubOperation;
                                    oDataRow[CEnumerator.Mail.InputTable.PRIORITY.ToString()] = (int)CEnumerator.Mail.Priority.NORMAL;
                                    oDataRow[CEnumerator.Mail.InputTable.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                    oDataRow[CEnumerator.Mail.InputTable.OBJECT_TYPE.ToString()] = (int)CEnumerator.ObjectType.VENDOR_REGISTRATION;
                                    oDataRow[CEnumerator.Mail.InputTable.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].Rows.Add(oDataRow);
                                    // One INPUT_MAIL_RECIPIENTS_INTERNAL row is written per
                                    // returned user, addressed by LOGIN_NAME as TO and keyed by
                                    // the same PROCESS_ID. For example, three procedure rows give
                                    // three internal recipients of one mail.
                                    for (int i = 0; i < dsMaster.Tables[0].Rows.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                        oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                        oDataRow[CEnumerator.Mail.InputTable.LOGIN_NAME.ToString()] = dsMaster.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                        oDataRow[CEnumerator.Mail.InputTable.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.Recepient.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDataRow);
                                    }
                                    liProcessId++;
                                }
                            }
                        }
                        break;
                }
                // Success follows any sub-operation, including one that matched no case or wrote
                // nothing.
                returnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of CreateMailSchemaErr, and Error is
                // returned.
                maParams = new List<string>();
                maParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, CEnumerator.ServerMsgType.CreateMailSchemaErr, maParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
            }
            finally
            {
                // Runs on every path, including the returns after a failed GetDefaultMail.
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Exit);
                oDiagonostic = null;
                maParams = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Notify Vendor PreQualification
        /// </summary>
        /// <param name="oMailList"></param>
        /// <param name="oDsMailSchema"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode NotifyVendorPreQualification(Wrench_DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Builds one mail for the prequalification sub-operations, addressed to external
            // recipients that a database query returns for the first OBJECT_ID. Unlike the
            // registration handler, it uses the process id as given, without appending digits.
            // Only CONTENT_TYPE 1 produces rows; other values and unlisted sub-operations still
            // return Success.
            var oDiagonostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CMail oCMail = null;
            List<string> maParams = new List<string>();
            List<string> maFiles = new List<string>();
            List<string> putParams = new List<string>();
            CEnumerator.ReturnCode returnCode = ReturnCode.Error;
            int liProcessId = -1;
            string lsSubject = string.Empty;
            string lsMessage = string.Empty;
            int liPriority = 1;
            DataRow oDataRow = null;
            string lsFileName = string.Empty;
            string lsHostName = string.Empty;
            DataSet dsMaster = null;
            string[] laReceipientExternal = new string[2];
            string lsEmailId = string.Empty;
            try
            {
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Entry);
                //Declaring All the CR/CB
                oCDBManager = new CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                // oCMail is a second CMail that shares moBaton. The schema below is built through
                // it into the DataSet passed in by reference.
                oCMail = new CMail(ref moBaton);
                DataSet dsDataSet = new DataSet();
                List<int> liRequestIndices = new List<int>();
                // Same header rule as the dispatcher, with the same EmptyMailList message and
                // Error result.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, ServerMsgType.EmptyMailList), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
                    return returnCode;
                }
                // INPUT_MAIN prepration for subject and message text
                liProcessId = (int)((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID;
                // PROCESS_ID was cast with (int) on the line above, so a missing value throws and
                // is reported by the catch.
                int liOperationId = (int)oMailList.mailHeader.OPERATION_ID;
                CEnumerator.VendorManagement.MailSubOperations eMailSubOperation = (CEnumerator.VendorManagement.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;
                // Sub-operations outside the six listed add nothing. RejectVendor also appears in
                // the registration handler; which handler runs is decided by OPERATION_ID in the
                // dispatcher, not here.
                switch (eMailSubOperation)
                {
                    case CEnumerator.VendorManagement.MailSubOperations.PreQualification:
                    case CEnumerator.VendorManagement.MailSubOperations.RejectVendor:
                    case CEnumerator.VendorManagement.MailSubOperations.PreQualVendor:
                    case CEnumerator.VendorManagement.MailSubOperations.ReInviteVendor:
                    case CEnumerator.VendorManagement.MailSubOperations.InviteResendPQ:
                    case CEnumerator.VendorManagement.MailSubOperations.CancelVendorPQ:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The schema is added before the recipient query, so it is present
                            // even when no recipient is found.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.None, ref oDsMailSchema);
                            dsMaster = new DataSet();
                            putParams = new List<string>();
                            // Two SQL parameters are supplied: the first OBJECT_ID as text, then
                            // an empty string.
                            putParams.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());
                            putParams.Add("");
                            // GetSQL builds the statement for up_PS_GetVendorRecepient from those
                            // parameters, and FilterFields is given "EMAIL". The loop below reads
                            // only that column from the first table.
                            dsMaster = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BLMAIL, (int)CEnumerator.Mail.PreProcSQL.up_PS_GetVendorRecepient, putParams), "EMAIL"), false);
                            // With no table or no rows, nothing beyond the schema is written and
                            // the method returns Success.
                            if (dsMaster != null && dsMaster.Tables.Count > 0 && dsMaster.Tables[0].Rows.Count > 0)
                            {
                                // An Error from GetDefaultMail ends the method with Error before
                                // any row is added.
                                if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == ReturnCode.Error)
                                {
                                    return returnCode;
                                }
                                // The INPUT_MAIN row uses object type VENDOR_PREQUALIFICATION and
                                // NORMAL priority. Its untagged PROCESS_ID keys the recipient
                                // rows.
                                oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].NewRow();
                                oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                oDataRow[CEnumerator.Mail.InputTable.SUBJECT.ToString()] = lsSubject;
                                oDataRow[CEnumerator.Mail.InputTable.MESSAGE.ToString()] = lsMessage;
                                oDataRow[CEnumerator.Mail.InputTable.OPERATION_ID.ToString()] = liOperationId;
                                oDataRow[CEnumerator.Mail.InputTable.SUB_OPERATION_ID.ToString()] = (int)eMailSubOperation;
                                oDataRow[CEnumerator.Mail.InputTable.PRIORITY.ToString()] = (int)CEnumerator.Mail.Priority.NORMAL;
                                oDataRow[CEnumerator.Mail.InputTable.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                oDataRow[CEnumerator.Mail.InputTable.OBJECT_TYPE.ToString()] = (int)CEnumerator.ObjectType.VENDOR_PREQUALIFICATION;
                                oDataRow[CEnumerator.Mail.InputTable.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIN.ToString()].Rows.Add(oDataRow);
                                // Each returned EMAIL becomes its own external TO row, unlike
                                // registration, where two addresses share one comma-joined row.
                                // For example, two query rows give two recipient rows under the
                                // same PROCESS_ID.
                                for (int i = 0; i < dsMaster.Tables[0].Rows.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDataRow[CEnumerator.Mail.InputTable.PROCESS_ID.ToString()] = liProcessId;
                                    oDataRow[CEnumerator.Mail.InputTable.EXTERNAL_MAIL_ID.ToString()] = dsMaster.Tables[0].Rows[i]["EMAIL"].ToString();
                                    oDataRow[CEnumerator.Mail.InputTable.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.Recepient.TO;
                                    oDsMailSchema.Tables[CEnumerator.Mail.InputTable.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDataRow);
                                }
                            }
                            // The increment runs whether or not recipients were found.
                            liProcessId++;
                        }
                        break;
                }
                returnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                maParams = new List<string>();
                maParams.Add(ex.Message);
                // Logs the exception text as CreateMailSchemaErr on moBaton; Error is then
                // returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLMAIL, CEnumerator.ServerMsgType.CreateMailSchemaErr, maParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, MessageType.Error);
            }
            finally
            {
                // Records Exit on every path, including the validation return and the return after
                // a failed GetDefaultMail.
                oDiagonostic.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.Exit);

                oDiagonostic = null;
                maParams = null;
                oCMail = null;
                putParams = null;
            }
            return returnCode;
        }
    }
}
