/*
 * Sends notification mails for a set of NCR records and then marks those records as notified. The
 * ids come from the request and are loaded with one query. The whole batch is rejected if any
 * record is already notified or is in a status other than Raised or JustificationGiven. Each
 * record then gets approver mails, collected in one DataSet, and ANR-user mails, collected in
 * another; both sets are bulk-sent in turn and merged. Follow-up retrieve and batch-send work runs
 * on background tasks that use copied batons. All outcomes are reported through moBaton's Messages
 * and ProcessStatus, not through the returned DataResponse.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Data;
    //
    using Wrench_Shared;
    using Wrench_Utilities;
    //
    using Wrench_SQLBank;
    using Wrench_MessageBank;
    //
    using Wrench_DataContract.Utilities;
    using Wrench_DataContract.Mail;

    public partial class CDefectManagement
    {
        #region Reminder Email

        /// <summary>
        /// Every exit path returns the same freshly created DataResponse with nothing filled in, so
        /// callers must read moBaton.Messages and moBaton.Messages.ProcessStatus to learn whether
        /// the notification succeeded.
        /// </summary>
        public DataResponse NotifyNCR(DataRequest oGetDataRequest)
        {
            // Created before the try block so that the finally block can always log the Exit
            // trigger, even when setup inside the try throws.
            CDiagnostics oWrenchDiagnosis = new(ref moBaton);

            CDBManager oPLSDBManager = null;
            List<string> oParameters = null;
            List<string> oInParameters = null;
            DataResponse oDataResponse = null;

            string strOperationMode = string.Empty;
            string sDefectIds = string.Empty;
            string lsDependent = string.Empty;
            List<int> oDependentIds = null;

            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet dsMailStructureSingleValue = null;
            CMail oMail = null;

            // Numbers the PROCESS_ID of each framed mail request. It starts at 1 and is shared by
            // the approver and ANR-user mails. For two Raised NCRs that each have an approver and
            // ANR users, the ids come out 1, 2, 3, 4 in loop order.
            int iProcessId = 1;

            // Local DataSet
            DataSet dsSingleValueMail = new();
            // Holds the framed mails for ANR users, while dsSingleValueMail holds the approver
            // mails. The two are sent separately so that each can be tagged with its own
            // SUB_OPERATION_ID before they are merged.
            DataSet dsMultiValueMail = new();
            DataRow[] oRows = null;
            DataSet dsMailSchema = null;
            DataRow drNew = null;

            List<int> oDistinctMap = null;
            // Collects one framed structure for each distinct BATCH_MAIL_ID. It is filled only in
            // the grouping step near the end and then handed to a background BATCH_SEND.
            DataSet dsMultiValueBulkMail = new();
            DataSet dsData = null;
            DataSet dsNew = null;

            CTools oTools = null;

            try
            {
                // Paired with the Exit trigger in finally, which also runs on every early return
                // below.
                oWrenchDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry); // Entry Entitiy

                // WFH Objects Initialization
                oDataResponse = new DataResponse();

                oPLSDBManager = new CDBManager(ref moBaton);
                oDependentIds = [];
                CUtility oUtility = new(ref moBaton);
                oMail = new CMail(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null request throws inside the try, so the catch block reports it as
                // DEFECT_ERROR carrying the exception text, not as SETUP_DATA_EMPTY.
                if (oGetDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.SETUP_DATA_EMPTY));
                }

                // Every property named NCR_ID is matched without regard to case, and their values
                // accumulate. Several NCR_ID properties therefore add up to one combined id list.
                for (int i = 0; i < oGetDataRequest.objectProperties.Count; i++)
                {
                    // The `is string` test also skips entries whose PROPERTY is null before
                    // ToUpper is called.
                    if (oGetDataRequest.objectProperties[i].PROPERTY is string && oGetDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("NCR_ID"))
                    {
                        if (oGetDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            oDependentIds.AddRange(oGetDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                    }
                }

                // With no ids there is nothing to query, so the method flags DBFailure and returns
                // without touching the database.
                if (oDependentIds.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.SETUP_DATA_EMPTY),
                    String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                    CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                    return oDataResponse;
                }

                if (oDependentIds.Count > 0)
                {
                    // Duplicates are dropped only in the SQL argument. For example, ids 5, 3, 5
                    // become "5,3", and this string is later reused for the status update.
                    sDefectIds = string.Join(",", oDependentIds.Select(x => x).Distinct().ToArray());
                }

                oInParameters = [];
                oInParameters.Add(sDefectIds);

                // Execute Query
                dsData = new DataSet();
                // Loads one row per requested NCR with its status, notification flag, approver and
                // NCR_ID, which all the checks and mail framing below read.
                dsData = oPLSDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.SelectSQLs.SelectNCRNotifyInfo, oInParameters), false);

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    // The check is all-or-nothing: if even one requested NCR already has
                    // NOTIFICATION_STATUS set, no mail is sent for any of them.
                    if (dsData.Tables[0].Select(CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NOTIFICATION_STATUS.ToString() + " = " + (int)CEnumerator.Flag.TRUE).Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.GIVEN_NCR_NOTIFICATION_COMPLETED),
                String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                        return oDataResponse;
                    }

                    // The status check is also all-or-nothing: a single NCR outside Raised and
                    // JustificationGiven blocks the whole request. After this check every row is
                    // in one of those two states.
                    if (dsData.Tables[0].Select(CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_STATUS.ToString() + " NOT IN ( " + (int)CEnumerator.DefectMgmt.NCRStatus.Raised + " , " + (int)CEnumerator.DefectMgmt.NCRStatus.JustificationGiven + " ) ").Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.NOTIFICATION_CANT_BE_SENT_IN_CURRENT_DV_CONDITION),
                String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                        return oDataResponse;
                    }

                    // For a Raised row, an approver mail is framed when APPROVER is filled, plus
                    // an ANR-user mail. For a JustificationGiven row, only the ANR-user mail is
                    // framed.
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        // An empty APPROVER value skips the approver mail, but the ANR-user lookup
                        // below still runs for the same row.
                        if (Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_STATUS.ToString()]) == (int)CEnumerator.DefectMgmt.NCRStatus.Raised)
                        {
                            //for NCR Owner
                            if (dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.APPROVER.ToString()].ToString().Length > 0)
                            {
                                oMailList = new MailList();
                                oMailRequest = new MailRequest();
                                oMailRequest.mailList = new List<MailList>();

                                // The counter is assigned here and advanced after framing, whether
                                // framing succeeds or fails, so failed requests leave gaps in the
                                // numbering.
                                oMailList.PROCESS_ID = iProcessId;
                                // OPERATION_ID is the same fixed value in every header this method
                                // builds. The SUB_OPERATION_ID tells approver mails apart from QC
                                // mails.
                                oMailList.mailHeader = new MailHeader()
                                {
                                    OBJECT_ID = new List<int>() { Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_ID.ToString()]) },
                                    OPERATION_ID = 96,
                                    SUB_OPERATION_ID = (int)CEnumerator.DefectMgmt.NCROperation.SendApproverMail,
                                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.None,
                                    CONTENT_TYPE = (int)CEnumerator.Component.MailContentType.HTML
                                };

                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                oMailList.mailInternalUsers.Add(new MailInternalUser()
                                {
                                    USER_ID = Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.APPROVER.ToString()]),
                                    MAIL_MODE = (int)CEnumerator.Mail.InputTypes.Regular,
                                });

                                oMailRequest.mailList.Add(oMailList);
                                dsMailStructureSingleValue = new DataSet();
                                // Only structures framed successfully are merged. A failed framing
                                // is silently left out of the send.
                                if (oMail.FrameMailStructure(oMailRequest, ref dsMailStructureSingleValue) == CEnumerator.ReturnCode.Success)
                                {
                                    dsSingleValueMail.Merge(dsMailStructureSingleValue);
                                }

                                iProcessId++;
                            }
                            //for NCR owner ANR of Mapped QC 
                            oInParameters = [];
                            // The query takes the NCR id and an empty second argument.
                            // FilterFields then narrows the selected columns to USER_ID.
                            oInParameters.Add(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_ID.ToString()].ToString());
                            oInParameters.Add("");

                            dsNew = new DataSet();
                            dsNew = oPLSDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.SelectSQLs.SelectDefectMapANRUser, oInParameters), CEnumerator.DefectMgmt.SelectDefectMapANRUser.USER_ID.ToString()), false);
                            if (dsNew != null && dsNew.Tables.Count > 0 && dsNew.Tables[0].Rows.Count > 0)
                            {
                                // All ANR users for one NCR go into a single mail as separate
                                // internal recipients, not one mail per user.
                                List<MailInternalUser> mailInternalUsers = dsNew.Tables[0].AsEnumerable().Select(row => new MailInternalUser()
                                {
                                    USER_ID = row.Field<int>(CEnumerator.DefectMgmt.SelectDefectMapANRUser.USER_ID.ToString()),
                                    MAIL_MODE = (int)CEnumerator.Mail.InputTypes.Regular,
                                }).ToList();

                                oMailList = new MailList();
                                oMailRequest = new MailRequest();
                                oMailRequest.mailList = new List<MailList>();

                                oMailList.PROCESS_ID = iProcessId;
                                oMailList.mailHeader = new MailHeader()
                                {
                                    OBJECT_ID = new List<int>() { Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_ID.ToString()]) },
                                    OPERATION_ID = 96,
                                    SUB_OPERATION_ID = (int)CEnumerator.DefectMgmt.NCROperation.SendQCMail,
                                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.None,
                                    CONTENT_TYPE = (int)CEnumerator.Component.MailContentType.HTML
                                };

                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                oMailList.mailInternalUsers.AddRange(mailInternalUsers);

                                oMailRequest.mailList.Add(oMailList);
                                dsMailStructureSingleValue = new DataSet();
                                // QC mails go to dsMultiValueMail, so they are sent as their own
                                // set and receive the SendQCMail sub-operation tag.
                                if (oMail.FrameMailStructure(oMailRequest, ref dsMailStructureSingleValue) == CEnumerator.ReturnCode.Success)
                                {
                                    dsMultiValueMail.Merge(dsMailStructureSingleValue);
                                }

                                iProcessId++;
                            }
                        }

                        // This uses a separate `if`, not an `else`. It is still exclusive, because
                        // one status value cannot match both checks.
                        if (Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_STATUS.ToString()]) == (int)CEnumerator.DefectMgmt.NCRStatus.JustificationGiven)
                        {
                            //for NCR owner ANR of Mapped QC 
                            oInParameters = [];
                            oInParameters.Add(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_ID.ToString()].ToString());
                            oInParameters.Add("");

                            dsNew = new DataSet();
                            // The lookup and framing here are the same as in the Raised branch's
                            // ANR-user section, producing a SendQCMail request for this NCR.
                            dsNew = oPLSDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.SelectSQLs.SelectDefectMapANRUser, oInParameters), CEnumerator.DefectMgmt.SelectDefectMapANRUser.USER_ID.ToString()), false);
                            if (dsNew != null && dsNew.Tables.Count > 0 && dsNew.Tables[0].Rows.Count > 0)
                            {
                                List<MailInternalUser> mailInternalUsers = dsNew.Tables[0].AsEnumerable().Select(row => new MailInternalUser()
                                {
                                    USER_ID = row.Field<int>(CEnumerator.DefectMgmt.SelectDefectMapANRUser.USER_ID.ToString()),
                                    MAIL_MODE = (int)CEnumerator.Mail.InputTypes.Regular,
                                }).ToList();

                                oMailList = new MailList();
                                oMailRequest = new MailRequest();
                                oMailRequest.mailList = new List<MailList>();

                                oMailList.PROCESS_ID = iProcessId;
                                oMailList.mailHeader = new MailHeader()
                                {
                                    OBJECT_ID = new List<int>() { Convert.ToInt32(dsData.Tables[0].Rows[i][CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NCR_ID.ToString()]) },
                                    OPERATION_ID = 96,
                                    SUB_OPERATION_ID = (int)CEnumerator.DefectMgmt.NCROperation.SendQCMail,
                                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.None,
                                    CONTENT_TYPE = (int)CEnumerator.Component.MailContentType.HTML
                                };

                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                oMailList.mailInternalUsers.AddRange(mailInternalUsers);

                                oMailRequest.mailList.Add(oMailList);
                                dsMailStructureSingleValue = new DataSet();
                                if (oMail.FrameMailStructure(oMailRequest, ref dsMailStructureSingleValue) == CEnumerator.ReturnCode.Success)
                                {
                                    dsMultiValueMail.Merge(dsMailStructureSingleValue);
                                }

                                iProcessId++;
                            }
                        }
                    }

                    // Approver mails are sent first and synchronously. A failure here returns
                    // before any QC mail is sent and before any status update.
                    if (dsSingleValueMail != null && dsSingleValueMail.Tables.Count > 0 && dsSingleValueMail.Tables[0].Rows.Count > 0)
                    {
                        // The column must exist before the bulk send and the later `IS NULL` and
                        // `=` filters, because DataTable.Select throws on an unknown column name.
                        if (!dsSingleValueMail.Tables[0].Columns.Contains(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString()))
                        {
                            dsSingleValueMail.Tables[0].Columns.Add(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString(), typeof(Int32));
                        }

                        // The DataSet is passed by ref, so whatever the bulk send writes into it
                        // is what the BATCH_MAIL_ID grouping below reads.
                        if (oMail.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref dsSingleValueMail) != CEnumerator.ReturnCode.Success)
                        {
                            // The generic message is added only when nothing is already queued, so
                            // a more specific message from the mail layer stays first.
                            if (moBaton.Messages.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL_MANAGEMENT, (int)CEnumerator.MAIL.DBOperationMessages.FAIL_TO_GET_MAIL_INFO_RECORD),
                                    String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                                    CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                            }
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                            return oDataResponse;
                        }

                        // Added after sending, a column with a DefaultValue fills the existing
                        // rows too. Every approver row is tagged SendApproverMail, and the batch
                        // header later reads this tag from the group's first row.
                        if (!dsSingleValueMail.Tables[0].Columns.Contains(CEnumerator.Mail.MailRequest.SUB_OPERATION_ID.ToString()))
                        {
                            DataColumn newColumn = new(CEnumerator.Mail.MailRequest.SUB_OPERATION_ID.ToString(), typeof(System.Int32));
                            newColumn.DefaultValue = (int)CEnumerator.DefectMgmt.NCROperation.SendApproverMail;
                            dsSingleValueMail.Tables[0].Columns.Add(newColumn);
                        }
                    }

                    // QC mails follow the same send-and-tag steps. A failure here returns after
                    // the approver mails have already gone out, leaving NOTIFICATION_STATUS unset.
                    if (dsMultiValueMail != null && dsMultiValueMail.Tables.Count > 0 && dsMultiValueMail.Tables[0].Rows.Count > 0)
                    {
                        if (!dsMultiValueMail.Tables[0].Columns.Contains(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString()))
                        {
                            dsMultiValueMail.Tables[0].Columns.Add(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString(), typeof(Int32));
                        }

                        if (oMail.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref dsMultiValueMail) != CEnumerator.ReturnCode.Success)
                        {
                            if (moBaton.Messages.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL_MANAGEMENT, (int)CEnumerator.MAIL.DBOperationMessages.FAIL_TO_GET_MAIL_INFO_RECORD),
                                    String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                                    CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                            }
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                            return oDataResponse;
                        }

                        // This tags the QC rows with SendQCMail before the merge. After the merge,
                        // each row keeps its own SUB_OPERATION_ID, whichever set it came from.
                        if (!dsMultiValueMail.Tables[0].Columns.Contains(CEnumerator.Mail.MailRequest.SUB_OPERATION_ID.ToString()))
                        {
                            DataColumn newColumn = new(CEnumerator.Mail.MailRequest.SUB_OPERATION_ID.ToString(), typeof(System.Int32));
                            newColumn.DefaultValue = (int)CEnumerator.DefectMgmt.NCROperation.SendQCMail;
                            dsMultiValueMail.Tables[0].Columns.Add(newColumn);
                        }

                        // From this point dsSingleValueMail holds every sent row. If it had no
                        // tables before, the merge brings in the QC table and its schema.
                        dsSingleValueMail.Merge(dsMultiValueMail);
                    }

                    // This check covers the merged set, so it is also true when only QC mails
                    // exist.
                    if (dsSingleValueMail != null && dsSingleValueMail.Tables.Count > 0 && dsSingleValueMail.Tables[0].Rows.Count > 0)
                    {
                        // Rows whose BATCH_MAIL_ID stayed null after the send are resubmitted
                        // individually, by MAIL_ID, as a RETRIEVE request.
                        oRows = dsSingleValueMail.Tables[0].Select(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString() + " IS NULL");
                        if (oRows != null && oRows.Length > 0)
                        {
                            // dsMailSchema starts out null and is filled through ref with the
                            // RETRIEVE input schema. Its INPUT_MAIN table receives one row per
                            // unbatched mail.
                            oMail.GetInputSchema(CEnumerator.Mail.Operations.RETRIEVE, ref dsMailSchema);
                            iProcessId = 1;
                            for (int i = 0; i < oRows.Length; i++)
                            {
                                // PROCESS_ID restarts at 1 for this request. Each row copies the
                                // MAIL_ID and is marked as a SEND of the Ticked mail type.
                                drNew = dsMailSchema.Tables[CEnumerator.Table.INPUT_MAIN.ToString()].NewRow();
                                drNew[CEnumerator.Mail.MailRequest.PROCESS_ID.ToString()] = iProcessId;
                                drNew[CEnumerator.Mail.MailRequest.MAIL_ID.ToString()] = oRows[i][CEnumerator.Mail.MailRequest.MAIL_ID.ToString()].ToString();
                                drNew[CEnumerator.Mail.MailRequest.SEND_RECEIVE.ToString()] = CEnumerator.Mail.MailOperationType.SEND;
                                drNew[CEnumerator.Mail.MailRequest.EXT_MAIL_TYPE.ToString()] = (int)CEnumerator.Mail.MailType.Ticked;

                                dsMailSchema.Tables[CEnumerator.Table.INPUT_MAIN.ToString()].Rows.Add(drNew);
                                iProcessId++;
                            }

                            // The background task gets its own copied baton and CMail. Its
                            // messages do not land in moBaton, and the method returns without
                            // waiting for the task.
                            CUtility oUtilityThread = new(ref moBaton);
                            CBaton oThreadBaton = oUtilityThread.CopyBaton(moBaton);
                            CMail oMailThread = new(ref oThreadBaton);

                            // The RETRIEVE is fire-and-forget. Its result and any exception are
                            // never observed here, so the method's reported success does not
                            // depend on it.
                            var oTask = Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.RETRIEVE, ref dsMailSchema, true, true);
                            });
                        }

                        oDistinctMap = new List<int>();
                        // Rows with a null BATCH_MAIL_ID are filtered out before Field<int> is
                        // read. Batch ids 7, 7, 9 give the groups [7, 9].
                        oDistinctMap = dsSingleValueMail.Tables[0].AsEnumerable().Where(row => row.Field<int?>(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString()) != null).Select(row => row.Field<int>(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString())).Distinct().ToList();
                        if (oDistinctMap.Count > 0)
                        {
                            iProcessId = 1;

                            for (int i = 0; i < oDistinctMap.Count; i++)
                            {
                                // Each group collects the OBJECT_IDs of all its rows into one
                                // header. Two rows for NCRs 11 and 12 in batch 7 become OBJECT_ID
                                // [11, 12].
                                oRows = dsSingleValueMail.Tables[0].Select(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString() + " = " + oDistinctMap[i]);
                                if (oRows != null && oRows.Length > 0)
                                {
                                    List<int> lstObjectIds = new();
                                    for (int j = 0; j < oRows.Length; j++)
                                    {
                                        lstObjectIds.Add(Convert.ToInt32(oRows[j]["OBJECT_ID"]));
                                    }

                                    oMailList = new MailList();
                                    oMailRequest = new MailRequest();
                                    oMailRequest.mailList = new List<MailList>();

                                    oMailList.PROCESS_ID = iProcessId;
                                    // The group's first row supplies SUB_OPERATION_ID, so a group
                                    // is assumed to share a single sub-operation. The header uses
                                    // the Ticked type and CalendarSent content.
                                    oMailList.mailHeader = new MailHeader()
                                    {
                                        OBJECT_ID = lstObjectIds,
                                        OPERATION_ID = 96,
                                        SUB_OPERATION_ID = Convert.ToInt32(oRows[0]["SUB_OPERATION_ID"]),
                                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.Ticked,
                                        CONTENT_TYPE = (int)CEnumerator.Component.MailContentType.CalendarSent
                                    };

                                    oMailRequest.mailList.Add(oMailList);
                                    dsMailStructureSingleValue = new DataSet();
                                    // A failed framing drops the whole group, but iProcessId still
                                    // advances.
                                    if (oMail.FrameMailStructure(oMailRequest, ref dsMailStructureSingleValue) == CEnumerator.ReturnCode.Success)
                                    {
                                        // The framed BATCH_MAIL_ID column is replaced by one whose
                                        // DefaultValue is this group's id. Adding it fills every
                                        // framed row with that id.
                                        dsMailStructureSingleValue.Tables[0].Columns.Remove(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString());

                                        if (!dsMailStructureSingleValue.Tables[0].Columns.Contains(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString()))
                                        {
                                            DataColumn newColumn = new(CEnumerator.Mail.MailRequest.BATCH_MAIL_ID.ToString(), typeof(System.Int32));
                                            newColumn.DefaultValue = Convert.ToInt32(oRows[0]["BATCH_MAIL_ID"]);
                                            dsMailStructureSingleValue.Tables[0].Columns.Add(newColumn);
                                        }

                                        // Merging accumulates every group's structure into the
                                        // single DataSet that the BATCH_SEND task receives.
                                        dsMultiValueBulkMail.Merge(dsMailStructureSingleValue);
                                    }

                                    iProcessId++;
                                }
                            }

                            // As with the RETRIEVE, the BATCH_SEND runs unawaited on a copied
                            // baton. It runs after the RETRIEVE task is started, but nothing here
                            // makes it wait for that task.
                            CUtility oUtilityThread = new(ref moBaton);
                            CBaton oThreadBaton = oUtilityThread.CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oThreadBaton);
                            var oTask = Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.BATCH_SEND, ref dsMultiValueBulkMail, true, true);
                            });
                        }
                    }
                }

                // The flag is set only when at least one mail row exists. If the query returned no
                // rows, or framing produced nothing, the else branch reports NO_NCR_ID_FOR_NOTIFY.
                if (dsSingleValueMail != null && dsSingleValueMail.Tables.Count > 0 && dsSingleValueMail.Tables[0].Rows.Count > 0)
                {
                    oInParameters = [];

                    dsNew = new DataSet();
                    // This builds a SET clause that marks the records notified and stamps the
                    // current date from CTools.
                    CSQLManager.MakeParm(ref dsNew, CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NOTIFICATION_STATUS.ToString(), CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Flag.TRUE).ToString(), CEnumerator.DBManager.DBOperators.SET);
                    CSQLManager.MakeParm(ref dsNew, CEnumerator.DefectMgmt.SelectNCRNotifyInfo.NOTIFICATION_SENT_ON.ToString(), CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(), CEnumerator.DBManager.DBOperators.SET);

                    // The SET text is rendered for the client's time zone, and the WHERE list is
                    // the full deduplicated id string. This includes NCRs that had no mail rows of
                    // their own.
                    oInParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsNew));
                    oInParameters.Add(sDefectIds);

                    // Only an explicit DBFailure from ExecuteSQL is treated as an error; any other
                    // return code falls through to Success.
                    if (oPLSDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.UpdateSQLs.UpdateNCRNotificationStatus, oInParameters)) == CEnumerator.ReturnCode.DBFailure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.SETUP_DATA_EMPTY),
                    String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                    CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                        return oDataResponse;
                    }
                }
                else
                {
                    // An empty mail set is reported as a failure, even though no earlier check
                    // failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.NO_NCR_ID_FOR_NOTIFY),
              String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
              CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.DBFailure;

                    return oDataResponse;
                }

                // Success is recorded only after both synchronous sends and the status update
                // succeed. The background tasks may still be running at this point.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message argument. ProcessStatus is left as it was
                // when the exception occurred.
                oParameters = [];
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.DefectMgmt.DBOperationMessages.DEFECT_ERROR, oParameters),
                String.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageMode.Error, null,
                CEnumerator.MessageType.InnerException, null, CEnumerator.ReturnCode.DBFailure, null);
            }
            finally
            {
                // Runs on every path, including the early returns, so Entry and Exit diagnostics
                // always come in pairs.
                oWrenchDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); // Exit Entitiy

                oWrenchDiagnosis = null;

                oPLSDBManager = null;
                oParameters = null;
                oInParameters = null;
            }

            // Reached after success or after the catch block, and returns the same empty response
            // as the early returns.
            return oDataResponse;
        }

        #endregion

    }
}
