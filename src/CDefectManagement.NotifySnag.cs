/*
 * Sends notifications for a batch of snags that have been closed or cancelled and then marks the
 * whole batch as notified. The snag IDs come from the request and are checked against the
 * database: the batch is rejected if any snag was already notified or is still open. For each
 * closed snag, an in-app mail goes to its approver and another to the users listed for it; a
 * cancelled snag only gets the mail to its users. The framed mails are saved in bulk, and two
 * background tasks are started without waiting on them: one sends the mails that got no batch ID
 * one by one, the other sends one calendar invite per batch ID. Results reach the caller only
 * through moBaton.Messages and its ProcessStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns an empty DataResponse in every path. Success or failure is reported on moBaton:
        /// ProcessStatus is Success only after the notification status update has run without
        /// returning Failure.
        /// </summary>
        public DataResponse NotifySnag(DataRequest oGetDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> olstParameters = null;
            List<string> olstParametersOdd = null;
            DataResponse oReturnDataResponse = null;
            string ioModuleName = string.Empty;
            string ioMethodName = string.Empty;
            List<int> olstChangeInProgress = null;
            string strObjectId = string.Empty;
            DataSet odsGetObjectInformation = null;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet odsMailStructure = null;
            CMail oMail = null;
            // Running PROCESS_ID for each framed mail request. It starts at 1 and goes up by one
            // per request, and it restarts at 1 for the individual send rows and again for the
            // calendar batches.
            int iProcessId = 1;
            // Collects the framed approver mails. After the interested mails are merged into it,
            // it holds every mail for the batch.
            DataSet odsMailApproval = new DataSet();
            DataSet odsMailIntersted = new DataSet();
            DataRow[] odrs;
            DataSet oDsMailSchema = null;
            DataRow oDrMail = null;
            List<int> olstBatchMailId = null;
            // Filled by the calendar invite step and handed to the second background task.
            DataSet odsBulkMail = new DataSet();
            DataSet odsMailStatus = null;
            DataSet odsNotificationUsers = null;
            CTools oTools = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oReturnDataResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                olstChangeInProgress = new List<int>();
                CUtility oUtility = new CUtility(ref moBaton);
                oMail = new CMail(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null request is turned into an exception, so the catch block reports it as
                // ERR_EXCEPTION and not as ERR_NULL_OBJECT directly.
                if (oGetDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_NULL_OBJECT, null, 1));
                }
                // EXTRACT PARAMETERS
                for (int iParamCnt = 0; iParamCnt < oGetDataRequest.objectProperties.Count; iParamCnt++)
                {
                    // Property names are matched without regard to case, so "snag_id" and
                    // "SNAG_ID" are treated the same. Every matching property adds its values, so
                    // IDs from several properties are combined.
                    if (oGetDataRequest.objectProperties[iParamCnt].PROPERTY is string && oGetDataRequest.objectProperties[iParamCnt].PROPERTY.ToUpper().Equals("SNAG_ID"))
                    {
                        // The value is read once as a list of long only to test it. The IDs that
                        // are added come from a second read as a list of int.
                        if (oGetDataRequest.objectProperties[iParamCnt].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            olstChangeInProgress.AddRange(oGetDataRequest.objectProperties[iParamCnt].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                // PARAMETERS NOT PROVIDED
                if (olstChangeInProgress.Count < 1)
                {
                    // Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_NULL_OBJECT, null, 1));
                    // An empty or missing SNAG_ID list fails at this point, before any database
                    // call.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oReturnDataResponse;
                }
                // FORM SEARCH BATCH
                if (olstChangeInProgress.Count > 0)
                {
                    // Duplicates are dropped before joining. For example, IDs [5, 7, 5] become
                    // "5,7". This same string is used again later to update the notification
                    // status.
                    strObjectId = string.Join(",", olstChangeInProgress.Select(x => x).Distinct().ToArray());
                }
                // SEARCH ID
                olstParameters = new List<string>();
                olstParameters.Add(strObjectId);
                odsGetObjectInformation = new DataSet();
                // The joined ID list is the only parameter of the CloseSnag query, which returns
                // one row per snag with at least SNAG_ID, SNAG_STATUS, APPROVER and
                // NOTIFICATION_STATUS.
                odsGetObjectInformation = oDBManager.GetData(CSQLManager.GetSQL(Modules.Subversions, (int)SubVersionSql.Snags.CloseSnag, olstParameters), false);
                // When no rows come back, nothing is framed, so odsMailApproval stays empty and
                // the method fails later with ERR_SNAGS_NOT_UPDATED.
                if (odsGetObjectInformation != null && odsGetObjectInformation.Tables.Count > 0 && odsGetObjectInformation.Tables[0].Rows.Count > 0)
                {
                    // A single notified snag rejects the whole batch. For example, if snags 5 and
                    // 7 are requested and only 7 has NOTIFICATION_STATUS 1, no mail is sent for 5
                    // either.
                    if (odsGetObjectInformation.Tables[0].Select("NOTIFICATION_STATUS = 1").Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_SNAG_ALREADY_CLOSED, null, 1));
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                        return oReturnDataResponse;
                    }
                    else if (odsGetObjectInformation.Tables[0].Select("SNAG_STATUS NOT IN ( " + (int)SnagsStatus.Closed + " , " + (int)SnagsStatus.Cancelled + " ) ").Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_SNAG_NOT_CLOSED, null, 1));
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                        return oReturnDataResponse;
                    }
                    else
                    {
                        for (int iDataCnt = 0; iDataCnt < odsGetObjectInformation.Tables[0].Rows.Count; iDataCnt++)
                        {
                            // SNAG_STATUS must convert to an int, or Convert.ToInt32 throws and
                            // the catch block reports the exception.
                            if (Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_STATUS"]) == (int)SnagsStatus.Closed)
                            {
                                // A database null in APPROVER gives an empty string from ToString,
                                // so a snag with no approver skips the approver mail but still
                                // notifies its users.
                                if (odsGetObjectInformation.Tables[0].Rows[iDataCnt]["APPROVER"].ToString().Length > 0)
                                {
                                    // NOTIFY APPROVER THAT SNAG IS CLOSED
                                    oMailList = new MailList();
                                    oMailRequest = new MailRequest();
                                    oMailRequest.mailList = new List<MailList>();
                                    oMailList.PROCESS_ID = iProcessId;
                                    oMailList.mailHeader = new MailHeader();
                                    // The approver mail carries a single object ID, the ID of this
                                    // snag.
                                    oMailList.mailHeader.OBJECT_ID = new List<int>() { Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_ID"]) };
                                    oMailList.mailHeader.OPERATION_ID = (int)Mail.Operations.SnagClosed;
                                    oMailList.mailHeader.SUB_OPERATION_ID = (int)Mail.IntimationType.Approve;
                                    oMailList.mailHeader.EXT_MAIL_TYPE = (int)Mail.MailType.InApp;
                                    oMailList.mailHeader.CONTENT_TYPE = 1;
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["APPROVER"]), MAIL_MODE = (int)Mail.MailMode.TO });
                                    oMailRequest.mailList.Add(oMailList);
                                    odsMailStructure = new DataSet();
                                    // A failed frame is skipped without a message. PROCESS_ID
                                    // still moves on, so for that snag the next request gets the
                                    // following number.
                                    if (oMail.FrameMailStructure(oMailRequest, ref odsMailStructure) == ReturnCode.Success)
                                    {
                                        odsMailApproval.Merge(odsMailStructure);
                                    }
                                    // Worked example: a closed snag with an approver and listed
                                    // users uses PROCESS_ID 1 for the approver mail and 2 for the
                                    // users mail, so the next snag starts at 3.
                                    iProcessId = iProcessId + 1;
                                }
                                // NOTIFY INTERSTED USERS THAT SNAG IS CLOSED
                                olstParameters = new List<string>();
                                olstParameters.Add(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_ID"].ToString());
                                olstParameters.Add(string.Empty);
                                odsNotificationUsers = new DataSet();
                                // The Detail query is given the snag ID and an empty second
                                // parameter, and FilterFields cuts it down to USER_ID. Field<int>
                                // needs a non-null integer USER_ID in every row.
                                odsNotificationUsers = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Subversions, (int)SubVersionSql.Snags.Detail, olstParameters), "USER_ID"), false);
                                if (odsNotificationUsers != null && odsNotificationUsers.Tables.Count > 0 && odsNotificationUsers.Tables[0].Rows.Count > 0)
                                {
                                    // FORM MAIL DATA
                                    List<MailInternalUser> olstInternalUsers = odsNotificationUsers.Tables[0].AsEnumerable().Select(row => new MailInternalUser { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = (int)Mail.MailMode.TO }).ToList();
                                    oMailList = new MailList();
                                    oMailRequest = new MailRequest();
                                    oMailRequest.mailList = new List<MailList>();
                                    oMailList.PROCESS_ID = iProcessId;
                                    oMailList.mailHeader = new MailHeader();
                                    oMailList.mailHeader.OBJECT_ID = new List<int>() { Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_ID"]) };
                                    oMailList.mailHeader.OPERATION_ID = (int)Mail.Operations.SnagClosed;
                                    oMailList.mailHeader.SUB_OPERATION_ID = (int)Mail.IntimationType.Interested;
                                    oMailList.mailHeader.EXT_MAIL_TYPE = (int)Mail.MailType.InApp;
                                    oMailList.mailHeader.CONTENT_TYPE = 1;
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailList.mailInternalUsers.AddRange(olstInternalUsers);
                                    oMailRequest.mailList.Add(oMailList);
                                    odsMailStructure = new DataSet();
                                    if (oMail.FrameMailStructure(oMailRequest, ref odsMailStructure) == ReturnCode.Success)
                                    {
                                        odsMailIntersted.Merge(odsMailStructure);
                                    }
                                    iProcessId = iProcessId + 1;
                                }
                            }
                            // A cancelled snag uses the same SnagClosed operation and Interested
                            // sub-operation as the users mail for a closed snag. It sends no
                            // approver mail.
                            if (Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_STATUS"]) == (int)SnagsStatus.Cancelled)
                            {
                                // NOTIFY USERS THAT SNAG IS CANCELLED
                                olstParameters = new List<string>();
                                olstParameters.Add(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_ID"].ToString());
                                olstParameters.Add(string.Empty);
                                odsNotificationUsers = new DataSet();
                                odsNotificationUsers = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Subversions, (int)SubVersionSql.Snags.Detail, olstParameters), "USER_ID"), false);
                                if (odsNotificationUsers != null && odsNotificationUsers.Tables.Count > 0 && odsNotificationUsers.Tables[0].Rows.Count > 0)
                                {
                                    // FORM MAIL DATA
                                    List<MailInternalUser> olstInternalUsers = odsNotificationUsers.Tables[0].AsEnumerable().Select(row => new MailInternalUser { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = (int)Mail.MailMode.TO }).ToList();
                                    oMailList = new MailList();
                                    oMailRequest = new MailRequest();
                                    oMailRequest.mailList = new List<MailList>();
                                    oMailList.PROCESS_ID = iProcessId;
                                    oMailList.mailHeader = new MailHeader();
                                    oMailList.mailHeader.OBJECT_ID = new List<int>() { Convert.ToInt32(odsGetObjectInformation.Tables[0].Rows[iDataCnt]["SNAG_ID"]) };
                                    oMailList.mailHeader.OPERATION_ID = (int)Mail.Operations.SnagClosed;
                                    oMailList.mailHeader.SUB_OPERATION_ID = (int)Mail.IntimationType.Interested;
                                    oMailList.mailHeader.EXT_MAIL_TYPE = (int)Mail.MailType.InApp;
                                    oMailList.mailHeader.CONTENT_TYPE = 1;
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailList.mailInternalUsers.AddRange(olstInternalUsers);
                                    oMailRequest.mailList.Add(oMailList);
                                    odsMailStructure = new DataSet();
                                    if (oMail.FrameMailStructure(oMailRequest, ref odsMailStructure) == ReturnCode.Success)
                                    {
                                        odsMailIntersted.Merge(odsMailStructure);
                                    }
                                    iProcessId = iProcessId + 1;
                                }
                            }
                        }
                        // SEND APPROVAL MAIL
                        if (odsMailApproval != null && odsMailApproval.Tables.Count > 0 && odsMailApproval.Tables[0].Rows.Count > 0)
                        {
                            // BATCH_MAIL_ID is added before the save so the table already has the
                            // column that the later steps read, both for the null check and for
                            // grouping into batches.
                            if (!odsMailApproval.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                            {
                                odsMailApproval.Tables[0].Columns.Add("BATCH_MAIL_ID", typeof(int));
                            }
                            // The dataset is passed by reference, so its contents after the save
                            // are what the later steps read.
                            if (oMail.MailOperationsBulk(Mail.Operations.SaveMail, ref odsMailApproval, true, false) != ReturnCode.Success)
                            {
                                // When the save fails but moBaton already holds messages, the
                                // method does not return here and goes on to the later steps.
                                if (moBaton.Messages.Count <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Mail, CMessages.ERR_MAIL_NOT_SENT, null, 1));
                                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                                    return oReturnDataResponse;
                                }
                            }
                            // Tags every approver row with the Approve sub-operation. The column's
                            // default value is given to rows that already exist, and the calendar
                            // invite step reads it back for each batch.
                            if (!odsMailApproval.Tables[0].Columns.Contains("SUB_OPERATION_ID"))
                            {
                                DataColumn oDcSubOpeartionId = new DataColumn("SUB_OPERATION_ID", typeof(int));
                                oDcSubOpeartionId.DefaultValue = (int)Mail.IntimationType.Approve;
                                odsMailApproval.Tables[0].Columns.Add(oDcSubOpeartionId);
                            }
                        }
                        // SEND INTERSTED MAILS
                        if (odsMailIntersted != null && odsMailIntersted.Tables.Count > 0 && odsMailIntersted.Tables[0].Rows.Count > 0)
                        {
                            if (!odsMailIntersted.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                            {
                                odsMailIntersted.Tables[0].Columns.Add("BATCH_MAIL_ID", typeof(int));
                            }
                            if (oMail.MailOperationsBulk(Mail.Operations.SaveMail, ref odsMailIntersted, true, false) != ReturnCode.Success)
                            {
                                if (moBaton.Messages.Count <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Mail, CMessages.ERR_MAIL_NOT_SENT, null, 1));
                                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                                    return oReturnDataResponse;
                                }
                            }
                            // Tags every interested row with the Interested sub-operation, so the
                            // two kinds can still be told apart after the merge that follows.
                            if (!odsMailIntersted.Tables[0].Columns.Contains("SUB_OPERATION_ID"))
                            {
                                DataColumn oDcSubOpeartionId = new DataColumn("SUB_OPERATION_ID", typeof(int));
                                oDcSubOpeartionId.DefaultValue = (int)Mail.IntimationType.Interested;
                                odsMailIntersted.Tables[0].Columns.Add(oDcSubOpeartionId);
                            }
                            // From this point on, odsMailApproval holds both approver and
                            // interested rows. The send steps and the status update all test this
                            // combined set.
                            odsMailApproval.Merge(odsMailIntersted);
                        }
                        if (odsMailApproval != null && odsMailApproval.Tables.Count > 0 && odsMailApproval.Tables[0].Rows.Count > 0)
                        {
                            // SEARCH MAILS WHICH ARE NOT SENT
                            odrs = odsMailApproval.Tables[0].Select("BATCH_MAIL_ID IS NULL");
                            // Rows whose BATCH_MAIL_ID is still null after the save are sent one
                            // by one as email. Rows with a value are sent through the calendar
                            // invite step instead.
                            if (odrs != null && odrs.Length > 0)
                            {
                                // The input schema for the send operation is fetched into
                                // oDsMailSchema, and its INPUT_MAIN table gets one row per
                                // unbatched mail, identified by MAIL_ID.
                                oMail.GetInputSchema(Mail.Operations.SendMailAsMailBeeEmail, ref oDsMailSchema);
                                iProcessId = 1;
                                for (int iBatchCnt = 0; iBatchCnt < odrs.Length; iBatchCnt++)
                                {
                                    oDrMail = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    oDrMail["PROCESS_ID"] = iProcessId;
                                    oDrMail["MAIL_ID"] = odrs[iBatchCnt]["MAIL_ID"].ToString();
                                    oDrMail["SEND_RECEIVE"] = Mail.MailOperationType.Send;
                                    oDrMail["EXT_MAIL_TYPE"] = (int)Mail.MailType.Email;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDrMail);
                                    iProcessId++;
                                }
                                // The background task works through a CMail built on the baton
                                // returned by CopyBaton, not on moBaton itself.
                                CUtility oUtilityThread = new CUtility(ref moBaton);
                                CBaton oBatonThread = oUtilityThread.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oBatonThread);
                                // The task is not awaited and its return code is thrown away. The
                                // method goes on, and may return, before the sending finishes.
                                Task.Factory.StartNew(() =>
                                {
                                    ReturnCode oMailOutReturnCode = oMailThread.MailOperationsBulk(Mail.Operations.SendMailAsMailBeeEmail, ref oDsMailSchema, true, true);
                                });
                            }
                        }
                        // SEND BULK CALENDAR INVITE
                        if (odsMailApproval != null && odsMailApproval.Tables.Count > 0 && odsMailApproval.Tables[0].Rows.Count > 0)
                        {
                            // FORM BATCH ID
                            olstBatchMailId = new List<int>();
                            // Nulls are filtered out through int? before the values are read as
                            // int. Worked example: BATCH_MAIL_ID values 11, 11, 12, null give the
                            // list [11, 12].
                            olstBatchMailId = odsMailApproval.Tables[0].AsEnumerable().Where(row => row.Field<int?>("BATCH_MAIL_ID") != null).Select(row => row.Field<int>("BATCH_MAIL_ID")).Distinct().ToList();
                            if (olstBatchMailId.Count > 0)
                            {
                                iProcessId = 1;
                                for (int iBactchMailCnt = 0; iBactchMailCnt < olstBatchMailId.Count; iBactchMailCnt++)
                                {
                                    // Collects every row that shares this batch ID. Their
                                    // OBJECT_IDs become the object list of a single invite.
                                    odrs = odsMailApproval.Tables[0].Select("BATCH_MAIL_ID = " + olstBatchMailId[iBactchMailCnt]);
                                    if (odrs != null && odrs.Length > 0)
                                    {
                                        List<int> olstObjectId = new List<int>();
                                        for (int iRowCount = 0; iRowCount < odrs.Length; iRowCount++)
                                        {
                                            olstObjectId.Add(Convert.ToInt32(odrs[iRowCount]["OBJECT_ID"]));
                                        }
                                        oMailList = new MailList();
                                        oMailRequest = new MailRequest();
                                        oMailRequest.mailList = new List<MailList>();
                                        oMailList.PROCESS_ID = iProcessId;
                                        oMailList.mailHeader = new MailHeader();
                                        oMailList.mailHeader.OBJECT_ID = olstObjectId;
                                        oMailList.mailHeader.OPERATION_ID = (int)Mail.Operations.SnagClosed;
                                        // The sub-operation of the invite is taken from the first
                                        // row of the batch, as set by the column defaults added
                                        // above.
                                        oMailList.mailHeader.SUB_OPERATION_ID = Convert.ToInt32(odrs[0]["SUB_OPERATION_ID"]);
                                        oMailList.mailHeader.EXT_MAIL_TYPE = (int)Mail.MailType.Email;
                                        // Invites are framed as email with CONTENT_TYPE 2, while
                                        // the earlier per-snag mails were in-app with CONTENT_TYPE
                                        // 1.
                                        oMailList.mailHeader.CONTENT_TYPE = 2;
                                        oMailRequest.mailList.Add(oMailList);
                                        odsMailStructure = new DataSet();
                                        if (oMail.FrameMailStructure(oMailRequest, ref odsMailStructure) == ReturnCode.Success)
                                        {
                                            // Columns.Remove throws when the column is missing, so
                                            // this code needs FrameMailStructure to return a
                                            // BATCH_MAIL_ID column. The column is then added back
                                            // with the batch ID as its default, so every framed
                                            // row carries that batch's ID.
                                            odsMailStructure.Tables[0].Columns.Remove("BATCH_MAIL_ID");
                                            if (!odsMailStructure.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                                            {
                                                DataColumn oDcBatchMailId = new DataColumn("BATCH_MAIL_ID", typeof(int));
                                                oDcBatchMailId.DefaultValue = Convert.ToInt32(odrs[0]["BATCH_MAIL_ID"]);
                                                odsMailStructure.Tables[0].Columns.Add(oDcBatchMailId);
                                            }
                                            // Invites from all batches are collected into one
                                            // dataset so that a single bulk call can send them.
                                            odsBulkMail.Merge(odsMailStructure);
                                        }
                                        iProcessId = iProcessId + 1;
                                    }
                                }
                                // Starts once at least one batch ID exists, whether or not any
                                // invite was framed. Like the first task, it works on a copied
                                // baton and is never awaited.
                                CUtility oUtilityThread = new CUtility(ref moBaton);
                                CBaton oBatonThread = oUtilityThread.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oBatonThread);
                                Task.Factory.StartNew(() =>
                                {
                                    ReturnCode oMailOutReturnCode = oMailThread.MailOperationsBulk(Mail.Operations.SendBulkCalendarInvite, ref odsBulkMail, true, true);
                                });
                            }
                        }
                    }
                }
                // CHANGE SNAG STATUS TO NOTIFIED
                if (odsMailApproval != null && odsMailApproval.Tables.Count > 0 && odsMailApproval.Tables[0].Rows.Count > 0)
                {
                    odsMailStatus = new DataSet();
                    // Builds the values for the update: NOTIFICATION_STATUS becomes 1 and
                    // NOTIFICATION_SENT_ON becomes the current date and time to the second, as
                    // returned by CTools.GetDate.
                    CSQLManager.MakeParm(ref odsMailStatus, "NOTIFICATION_STATUS", DBManager.DataTypes.TYPEINT, "1", DBManager.DBOperators.IS_EQUAL_TO);
                    CSQLManager.MakeParm(ref odsMailStatus, "NOTIFICATION_SENT_ON", DBManager.DataTypes.TYPEDATE, oTools.GetDate(TimeAccuracy.TimeSec), DBManager.DBOperators.IS_EQUAL_TO);
                    olstParameters = new List<string>();
                    // The SET clause uses the client time zone from moBaton. The update covers
                    // every ID in strObjectId, including snags for which no mail was framed.
                    olstParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsMailStatus));
                    olstParameters.Add(strObjectId);
                    // The result of ExecuteSQL is read as an int and compared with the Failure
                    // code. Any other value counts as success.
                    if (Convert.ToInt32(oDBManager.ExecuteSQL(CSQLManager.GetSQL(Modules.Subversions, (int)SubVersionSql.Snags.ChangeNotificationStatus, olstParameters))) == (int)ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_NULL_OBJECT, null, 1));
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                        return oReturnDataResponse;
                    }
                }
                else
                {
                    // Reached when the batch produced no framed mail, for example when CloseSnag
                    // returned no rows or no snag had an approver or listed users.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_SNAGS_NOT_UPDATED, null, 1));
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oReturnDataResponse;
                }
                // Only set on the full path. Every early return has already set Failure.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of the ERR_EXCEPTION text.
                olstParameters = new List<string>();
                olstParameters.Add(ex.Message);
                // An exception adds a message and sets ProcessStatus to Failure. Background tasks
                // that were already started keep running.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Subversions, CMessages.ERR_EXCEPTION, olstParameters, 1));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside the
                // try block.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                olstParametersOdd = null;
                olstParameters = null;
            }
            return oReturnDataResponse;
        }
    }
}
