/*
 * Builds notification mails for one configured notification setting, queues them, and records
 * which pending notifications were sent to whom. The object type, sub type, trigger type and, for
 * tenders, the event type pick one pending query, whose rows are grouped by RNK. Each group or row
 * becomes a MailList with header ids, and a second query supplies its recipients. Those recipient
 * rows are also merged into one shared data set. The whole request is framed once by CMail, and
 * each framed process is then queued on its own with SetToMail. After that, the pending rows and
 * merged recipient rows are matched back by PROCESS_ID to build NOTIFICATION_PROCESS and
 * NOTIFICATION_PROCESS_RESOURCE inserts, which run as one batch at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CNotifications
    {
        /// <summary>
        /// Reads the pending notification rows for the configured object type, sub type and
        /// trigger, and builds one mail entry per rank or per row. It queues all the mails and then
        /// writes a NOTIFICATION_PROCESS row, plus its resource rows, for each processed
        /// notification. The outcome goes to moBaton.Messages.ProcessStatus, and the returned
        /// ProcessResponse is always the empty instance created at the start.
        /// </summary>
        public ProcessResponse ProcessConfiguredNotification(NotificationSettings notificationSettings)
        {
            // Holds the final outcome. It is overwritten by the nothing-to-send path, the framing
            // result or the ExecuteSQL result before it is reported.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.AbortClient;
            // Created before the try block so that the finally block can call ProcessFinish on it
            // whatever path the method leaves by.
            CDiagnostics oWrenchDiagnostics = new CDiagnostics(ref moBaton);
            // Nothing below assigns to this object, so callers learn the outcome only from
            // moBaton.Messages.ProcessStatus and the messages added there.
            ProcessResponse oProcessResponse = new ProcessResponse();
            // These helpers start as null and are created only after both settings checks pass, so
            // the early error returns touch no database or mail object.
            CDBManager oWrenchDBManager = null;
            CTools oWrenchTools = null;
            // Parameter list for the per-item recipient query. It is rebuilt for every mail, so
            // values from one item never leak into the next item's query.
            List<string> liNotIDOCSQLs = null;
            // Parameter list used by the QualityIssue and Issue pending queries and by the RFI
            // recipient query. Each use creates a fresh list.
            List<string> liPramSetsent = null;
            // Passed by ref to CSQLManager.MakeParm. A new set is created before each insert
            // statement, so parameters of an earlier row are not carried into the next statement.
            DataSet odsParamDataSet = null;
            // The pending-notification set read by whichever branch ran. It must stay untouched
            // after the switch, because the recording step reads it again to find the rows behind
            // each queued mail.
            DataSet odsDataset1 = null;
            // Distinct RNK values of the pending set. Distinct keeps them in the order in which
            // they first appear, so mails are built rank by rank in that order.
            List<int> liRanks = null;
            // Holds the rows of one rank while mails are built. The recording step later reuses it
            // for the pending rows matched to a queued mail.
            DataRow[] dataRow;
            // The single request that gathers every mail of this run, so FrameMailStructure is
            // called once for all of them.
            MailRequest ooMailRequest = null;
            // The mail being built. A fresh instance is made for each rank or row before it is
            // appended to ooMailRequest.mailList, so no two entries share header or recipient
            // lists.
            MailList ooMailList = null;
            // Output of FrameMailStructure. Only its first table is read, and each of its rows is
            // expected to carry a PROCESS_ID column.
            DataSet odsMailDataSet = null;
            // The slice of odsMailDataSet for one process id. SetToMail updates it by ref, after
            // which it is read for INPUT_MAIN.MAIL_ID and for the OBJECT_ID in its first table.
            DataSet odsHeaderDataSet = null;
            // Used twice: once to frame the full request, then once per framed row to queue that
            // process's mail.
            CMail oWrenchMail = null;
            // Reused below as the recipient type read from RESOURCE_TYPE, so this initial value
            // only matters until the first recipient row is parsed.
            int liMailType = (int)CEnumerator.Mail.DomainType.Wrench;
            // Stays at -1 until a mail has been queued. Each queued mail resets it to 0, so a mail
            // whose id cannot be read is recorded with 0.
            int liMailID = -1;
            // Scratch recipient lists for the mail being built. Their contents are copied into the
            // mail's own lists with AddRange, and they are replaced for the next mail.
            List<MailInternalUser> mailInternalUsers = null;
            List<MailExternalUser> mailExternalUsers = null;
            // Collects every recipient row from all items processed in this call. The rows are
            // told apart later only by PROCESS_ID, plus SUB_OBJECT_ID for non-PreConstruction snag
            // sub types, so each recipient query must return those columns.
            DataSet RMailInternalUsers = new DataSet();
            // Receives RESOURCE_MODE in the PreConstruction recipient loop and becomes the
            // MAIL_MODE of each user added there. The other branches read RESOURCE_MODE directly
            // in their projections.
            int liResourceType = -1;
            // Recipient rows from RMailInternalUsers that are matched to the mail being recorded.
            DataRow[] dataRows;
            // Created only after framing succeeded with rows, and used solely to draw new
            // NOTIFICATION_PROCESS ids.
            CUtility oWrenchUtility = null;
            // Holds the process id of the item being built, and later that of the framed row being
            // recorded. Every int.TryParse overwrites it and writes 0 when the text does not
            // parse.
            int liProcessNotificationMain = -1;
            // Id of the NOTIFICATION_PROCESS row being written. Each resource row written for that
            // pending row reuses it as its parent key.
            int liNotificationProcessID = -1;
            // Recipient rows returned for the current item. They are merged into
            // RMailInternalUsers before being projected into MailInternalUser objects.
            DataSet odsData;
            // Any exception inside this block, including a failed Convert or a missing column,
            // ends up in the catch. The whole run then reports AbortClient.
            try
            {
                // Paired with the ProcessFinish call in finally, which runs on every return path.
                oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                // Set before the settings checks, so even a rejected run is reported under the
                // notification process id.
                moBaton.Messages.ProcessId = (int)CBizLogicEnumerator.Process.ProcessRunNotification;
                // A null settings object cannot select a query, so the run stops with an error
                // message before any database or mail object is created.
                if (notificationSettings == null)
                {
                    // The error is added as an exception message carrying AbortClient.
                    // ProcessStatus is then set separately, because the status read by callers
                    // comes from that property.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CBizLogic, (int)CEnumerator.MessageCode.UnknownError, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ExceptionMessage, null, CEnumerator.ReturnCode.AbortClient, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                    return oProcessResponse;
                }
                // OBJECT_TYPE is nullable and is cast to the enum in the switch, so a null value
                // must be rejected here.
                if (notificationSettings.OBJECT_TYPE == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CBizLogic, (int)CEnumerator.MessageCode.UnknownError, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ExceptionMessage, null, CEnumerator.ReturnCode.AbortClient, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                    return oProcessResponse;
                }
                // Each helper gets moBaton by reference, the same object this method writes its
                // status and messages to.
                oWrenchTools = new CTools(ref moBaton);
                oWrenchDBManager = new CDBManager(ref moBaton);
                oWrenchMail = new CMail(ref moBaton);
                liNotIDOCSQLs = new List<string>();
                // Created here so it exists even when framing fails. The list is replaced with a
                // fresh one before recording starts.
                List<string> liTempNotificationMailSQL = new List<string>();
                liPramSetsent = new List<string>();
                odsData = null;
                // The mail list is created up front, so when no branch adds a mail the
                // empty-request check sees an empty list rather than a null one.
                ooMailRequest = new MailRequest();
                ooMailRequest.mailList = new List<MailList>();
                // Each case fetches at most one pending data set into odsDataset1. The recording
                // step after the switch reads that same set to find the notification rows behind
                // each queued mail.
                switch ((CEnumerator.Objects)notificationSettings.OBJECT_TYPE)
                {
                    case CEnumerator.Objects.Snag:
                        // This repeats the outer case value and restricts the sub type to the six
                        // handled below. Any other sub type, including null, takes the else branch
                        // and aborts with an error message.
                        if (notificationSettings.OBJECT_TYPE == (int)CEnumerator.Objects.Snag && (notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.PreConstruction ||
                                notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.PostConstruction ||
                                notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.Observation ||
                                notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.QualityIssue ||
                                notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.Issue ||
                                notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.KPI))
                        {
                            // Only this inner switch knows the per-sub-type queries. Its default
                            // only sets AbortClient, and that status is then replaced by
                            // CompleteWithNothing at the empty-request check.
                            switch ((CEnumerator.Objects)notificationSettings.OBJECT_SUB_TYPE)
                            {
                                case CEnumerator.Objects.PreConstruction:
                                    // Unlike the other sub types, PreConstruction uses the same
                                    // grouped query for both Event and EventGrouped triggers.
                                    if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event || notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                                    {
                                        // The new DataSet is replaced at once by the result of
                                        // GetData. The null check on the next statement covers a
                                        // null result.
                                        odsDataset1 = new DataSet();
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationSnagStartNornalGrouped), false);

                                        // A missing or empty pending set skips mail building and
                                        // leaves the request empty. The run then ends as
                                        // CompleteWithNothing.
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            // The empty list is replaced straight away by the LINQ
                                            // result on the next line.
                                            liRanks = new List<int>();
                                            // RNK must come back as a 64-bit integer, because
                                            // Field<Int64> throws on any other type or on DBNull.
                                            // Each distinct rank becomes one group of rows.
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                            // The index i is also captured by the Where lambda
                                            // below. That lambda runs inside this iteration
                                            // through ToList, so it sees the current rank.
                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                // Collects the distinct IDOC_ID values of this rank
                                                // as strings, for the IDOC_IDS entry of the mail
                                                // header. For example, rows with IDOC_ID 7, 7 and 9
                                                // give ["7", "9"].
                                                var liIDOCIds = odsDataset1.Tables[0].AsEnumerable().Where(row =>
                                                                row.Field<Int64>("RNK") == liRanks[i])
                                                                .Select(row => row.Field<Int32>("IDOC_ID").ToString()).Distinct().ToList();
                                                // Get the snags details here
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                // PreConstruction builds a single mail per rank and
                                                // takes every header field from the first row of
                                                // that rank. The other rows of the rank contribute
                                                // only their IDOC ids.
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    // If PROCESS_ID does not parse, TryParse leaves 0.
                                                    // That 0 then becomes the mail's PROCESS_ID and the
                                                    // key used when recording.
                                                    int.TryParse(dataRow[0]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                    // Every mail in this method gets its own header and
                                                    // fresh OBJECT_ID and SUB_OBJECT_ID lists before any
                                                    // id is added.
                                                    ooMailList = new MailList();
                                                    ooMailList.mailHeader = new MailHeader();
                                                    ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                    ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                    // The PROCESS_ID on the mail is carried into the
                                                    // framed rows. It is the key that links the queued
                                                    // mail back to its pending rows and recipient rows
                                                    // during recording.
                                                    ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                    ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                    // PreConstruction mails are sent as SnagUpdated with
                                                    // sub operation Add, whether the trigger was Event
                                                    // or EventGrouped.
                                                    ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.SnagUpdated;
                                                    ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.Add;
                                                    // EXT_MAIL_TYPE 1 is used by every snag and RFI
                                                    // mail. Only tender mails use 2.
                                                    ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                    // Convert.ToInt32 on the string form throws when the
                                                    // column is DBNull, because the empty string does
                                                    // not parse.
                                                    ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[0]["NOTIFICATION_ID"].ToString()));
                                                    // TRANS_ID of the first row becomes the single
                                                    // SUB_OBJECT_ID. For example, a rank whose first row
                                                    // has NOTIFICATION_ID 42 and TRANS_ID 5 gives
                                                    // OBJECT_ID [42] and SUB_OBJECT_ID [5].
                                                    ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[0]["TRANS_ID"].ToString()));
                                                    // ADDITIONAL_INFORMATION is only created when there
                                                    // are IDOC ids, so for a mail without them it stays
                                                    // unset.
                                                    if (liIDOCIds != null && liIDOCIds.Count > 0)
                                                    {
                                                        ooMailList.mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                                        ooMailList.mailHeader.ADDITIONAL_INFORMATION.Add("IDOC_IDS", liIDOCIds);
                                                    }
                                                    // The four parameters for NTFGetSnagRecipients are
                                                    // filled in this order: notification, transaction,
                                                    // process, transmittal code.
                                                    liNotIDOCSQLs = new List<string>();
                                                    liNotIDOCSQLs.Add(dataRow[0]["NOTIFICATION_ID"].ToString());
                                                    liNotIDOCSQLs.Add(dataRow[0]["TRANS_ID"].ToString());
                                                    liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());
                                                    liNotIDOCSQLs.Add(dataRow[0]["TRANSMITTAL_CODE_ID"].ToString());
                                                    odsData = new DataSet();
                                                    // The recipient query is run once per rank, using
                                                    // the first row's values only.
                                                    odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetSnagRecipients, liNotIDOCSQLs), false);
                                                    // When no recipients come back, the mail is still
                                                    // added below, with neither recipient list assigned.
                                                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                    {
                                                        // The recipient rows are kept for the recording step
                                                        // before they are turned into mail users.
                                                        RMailInternalUsers.Merge(odsData);
                                                        // Both lists are created whenever any recipient row
                                                        // exists. A mail with only external recipients
                                                        // therefore still has an empty internal list, and a
                                                        // mail with only internal ones has an empty external
                                                        // list.
                                                        ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                        ooMailList.mailExternalUsers = new List<MailExternalUser>();
                                                        mailInternalUsers = new List<MailInternalUser>();
                                                        mailExternalUsers = new List<MailExternalUser>();

                                                        // Each recipient row is read on its own, so one row
                                                        // can add at most one recipient. Rows of other
                                                        // recipient types add nothing.
                                                        for (int j = 0; j < odsData.Tables[0].Rows.Count; j++)
                                                        {
                                                            // A RESOURCE_MODE that does not parse leaves 0 as
                                                            // the mail mode.
                                                            int.TryParse(odsData.Tables[0].Rows[j]["RESOURCE_MODE"].ToString(), out liResourceType);
                                                            // A RESOURCE_TYPE that does not parse leaves 0,
                                                            // which matches none of the recipient types below,
                                                            // so that row adds no recipient.
                                                            int.TryParse(odsData.Tables[0].Rows[j]["RESOURCE_TYPE"].ToString(), out liMailType);

                                                            // User and Group rows are both added as internal
                                                            // users keyed by USER_ID. Group recipients are
                                                            // therefore expected to arrive already expanded to
                                                            // user ids.
                                                            if (liMailType == (int)CEnumerator.Mail.RecipientTypes.User)
                                                            {
                                                                // Convert.ToInt32 on the raw USER_ID value throws on
                                                                // DBNull, which sends the whole run to the catch
                                                                // block.
                                                                mailInternalUsers.Add(new MailInternalUser
                                                                {
                                                                    USER_ID = Convert.ToInt32(odsData.Tables[0].Rows[j]["USER_ID"]),
                                                                    MAIL_MODE = liResourceType
                                                                });
                                                            }
                                                            else if (liMailType == (int)CEnumerator.Mail.RecipientTypes.Group)
                                                            {
                                                                // Group rows are built exactly like User rows, so
                                                                // the two branches give the same result for the same
                                                                // USER_ID.
                                                                mailInternalUsers.Add(new MailInternalUser
                                                                {
                                                                    USER_ID = Convert.ToInt32(odsData.Tables[0].Rows[j]["USER_ID"]),
                                                                    MAIL_MODE = liResourceType
                                                                });
                                                            }
                                                            else if (liMailType == (int)CEnumerator.Mail.RecipientTypes.ExternalUser)
                                                            {
                                                                // External recipients are addressed by LOGIN_NAME
                                                                // instead of a user id. Only this PreConstruction
                                                                // branch reads external users.
                                                                mailExternalUsers.Add(new MailExternalUser
                                                                {
                                                                    EXTERNAL_EMAIL_ID = odsData.Tables[0].Rows[j]["LOGIN_NAME"].ToString(),
                                                                    MAIL_MODE = liResourceType
                                                                });
                                                            }
                                                        }

                                                        // The mail's lists stay empty, not null, when the
                                                        // loop found nothing of that kind.
                                                        if (mailInternalUsers.Count > 0)
                                                        {
                                                            ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                        }

                                                        if (mailExternalUsers.Count > 0)
                                                        {
                                                            ooMailList.mailExternalUsers.AddRange(mailExternalUsers);
                                                        }
                                                    }
                                                    // add on to the mail id
                                                    ooMailRequest.mailList.Add(ooMailList);
                                                }
                                            }
                                        }
                                    }
                                    // Exits the inner switch. The mails built here are then framed
                                    // and recorded after the outer switch.
                                    break;
                                // Post-construction snags build one mail per row rather than one
                                // per rank, so a rank with several rows yields several mails.
                                case CEnumerator.Objects.PostConstruction:
                                    // PostConstruction, Observation, KPI, QualityIssue and Issue
                                    // each use one pending query for Event and another for
                                    // EventGrouped. A trigger that is neither leaves odsDataset1
                                    // null and the request empty.
                                    if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                                    {
                                        odsDataset1 = new DataSet();
                                        // Only the Event trigger reads the pending set here.
                                        // EventGrouped uses the PP grouped query below, and any
                                        // other trigger queues nothing.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationSnagPendingNornal), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            // As in the other branches, Field<Int64> throws if RNK
                                            // is DBNull or not a 64-bit integer, and
                                            // Convert.ToInt32 throws if a rank does not fit in 32
                                            // bits.
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                // Get the snags details here
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    // Every row of the rank becomes its own mail. For
                                                    // example, a rank with three rows gives three mails,
                                                    // each with its own recipient query.
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Event-triggered post-construction mails use
                                                        // SnagCriteriaTrack with EditMultiple. The grouped
                                                        // trigger below uses KTPPSnagUpdated with
                                                        // UpdateMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.SnagCriteriaTrack;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.EditMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        // The header's OBJECT_ID is the notification id and
                                                        // its SUB_OBJECT_ID the snag id. During recording,
                                                        // that OBJECT_ID is compared with the pending rows'
                                                        // SUB_OBJECT_ID column.
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"].ToString()));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["SNAG_ID"].ToString()));
                                                        // NTFProcessNotificationSnagOpenTrack takes the snag
                                                        // id and the process id, in that order.
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["SNAG_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());
                                                        odsData = new DataSet();
                                                        // This query is keyed by the snag and the process
                                                        // only, without the notification id.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationSnagOpenTrack, liNotIDOCSQLs), false);
                                                        // When this query returns nothing, the mail is still
                                                        // queued, with mailInternalUsers never assigned.
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            // The empty list made here is replaced at once by
                                                            // the projection below, which gives one
                                                            // MailInternalUser per recipient row with no
                                                            // de-duplication.
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            // Field<int> throws if USER_ID or RESOURCE_MODE is
                                                            // DBNull or not a 32-bit integer, so the recipient
                                                            // query must return non-null ints.
                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            // The projection yields one user per row and the
                                                            // guard above ensured at least one row, so this
                                                            // check is always true at this point.
                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                                    {
                                        odsDataset1 = new DataSet();
                                        // The grouped post-construction query is parameterless.
                                        // Its rows are still split into one mail per row.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationSnagStartPPNornalGrouped), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                // Get the snags details here
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // The grouped trigger builds KTPPSnagUpdated mails
                                                        // with UpdateMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.KTPPSnagUpdated;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.UpdateMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        // This branch converts the raw column values rather
                                                        // than their strings. A numeric column converts
                                                        // directly, and DBNull still throws.
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["SNAG_ID"]));
                                                        // The grouped recipient query takes notification id,
                                                        // snag id and process id, in that order.
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(dataRow[k]["SNAG_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // Unlike the Event path, this recipient query also
                                                        // takes the notification id first.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetPPSnagRecipients, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Breaks out of the inner switch after either trigger path, or
                                    // after neither when the trigger matched no branch.
                                    break;
                                // Observation rows carry their item id in ISSUE_ID.
                                case CEnumerator.Objects.Observation:
                                    if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                                    {
                                        odsDataset1 = new DataSet();
                                        // Each pending row here is expected to carry ISSUE_ID. The
                                        // recording step also needs SUB_OBJECT_ID, OBJECT_ID,
                                        // OBJECT_TYPE and NOTIFICATION_EVENT_TYPE.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationObservationPendingNornal), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Event-triggered observation mails use
                                                        // ObservationCriteriaTrack with EditMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.ObservationCriteriaTrack;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.EditMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["ISSUE_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["ISSUE_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The track query takes the issue id and the process
                                                        // id, in that order.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationObservationOpenTrack, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                                    {
                                        odsDataset1 = new DataSet();
                                        // The grouped observation path reads a feedback grouped
                                        // query, not an observation-named one, but the mail is
                                        // still built with ObservationUpdated and ISSUE_ID.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationSnagStartFeedbackNornalGrouped), false);
                                        // An empty grouped set adds no mail, so the run ends as
                                        // CompleteWithNothing unless an earlier path added mails.
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Grouped observation mails use ObservationUpdated
                                                        // with UpdateMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.ObservationUpdated;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.UpdateMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["ISSUE_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(dataRow[k]["ISSUE_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The grouped observation recipient query takes the
                                                        // notification id, the issue id and the process id,
                                                        // in that order.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetObservationsSnagRecipients, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // KPI rows are keyed by RISK_ACTION_ID.
                                case CEnumerator.Objects.KPI:
                                    if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                                    {
                                        odsDataset1 = new DataSet();
                                        // KPI pending rows must carry RISK_ACTION_ID, which
                                        // becomes the mail's SUB_OBJECT_ID and the first
                                        // recipient-query parameter.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationKPIPendingNornal), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Event-triggered KPI mails use KPICriteriaTrack
                                                        // with EditMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.KPICriteriaTrack;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.EditMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["RISK_ACTION_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["RISK_ACTION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The KPI track query takes the risk action id and
                                                        // the process id, in that order.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationKPIOpenTrack, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                                    {
                                        odsDataset1 = new DataSet();
                                        // The grouped KPI query takes no parameters. Each row
                                        // still becomes its own KPIUpdated mail.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationKPIStartNornalGrouped), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Grouped KPI mails use KPIUpdated with
                                                        // UpdateMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.KPIUpdated;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.UpdateMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["RISK_ACTION_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(dataRow[k]["RISK_ACTION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The grouped KPI recipient query takes the
                                                        // notification id, the risk action id and the
                                                        // process id, in that order.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetKPISnagRecipients, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // QualityIssue and Issue share one path. The sub type itself is
                                // passed to the queries so they can tell the two apart.
                                case CEnumerator.Objects.QualityIssue:
                                case CEnumerator.Objects.Issue:
                                    if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                                    {
                                        odsDataset1 = new DataSet();
                                        liPramSetsent = new List<string>();
                                        // The first query parameter is 2 for QualityIssue and 1
                                        // for Issue. The second parameter is the raw sub type
                                        // value.
                                        liPramSetsent.Add((notificationSettings.OBJECT_SUB_TYPE.Value == (int)CEnumerator.Objects.QualityIssue ? 2 : 1).ToString());
                                        liPramSetsent.Add(notificationSettings.OBJECT_SUB_TYPE.Value.ToString());
                                        // This is the only snag pending query in the Event path
                                        // that takes parameters, because one query serves both
                                        // QualityIssue and Issue.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationQualityIssuePendingNornal, liPramSetsent), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Quality issue and issue mails share the operation
                                                        // QualityIssueCriteriaTrack. Only the pending
                                                        // query's parameters separate the two sub types.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.QualityIssueCriteriaTrack;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.EditMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        // Both quality issues and issues are keyed by
                                                        // NCR_ID.
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NCR_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["NCR_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The track query is keyed by NCR_ID and process id
                                                        // only, so it does not receive the sub type.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationQualityIssueOpenTrack, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                                    {
                                        odsDataset1 = new DataSet();
                                        liPramSetsent = new List<string>();
                                        liPramSetsent.Add((notificationSettings.OBJECT_SUB_TYPE.Value == (int)CEnumerator.Objects.QualityIssue ? 2 : 1).ToString());
                                        liPramSetsent.Add(notificationSettings.OBJECT_SUB_TYPE.Value.ToString());
                                        // The grouped quality-issue query gets the same two
                                        // parameters as the Event query.
                                        odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationQualityIssueStartNornalGrouped, liPramSetsent), false);
                                        if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                        {
                                            liRanks = new List<int>();
                                            liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                            for (int i = 0; i < liRanks.Count; i++)
                                            {
                                                dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                                if (dataRow != null && dataRow.Length > 0)
                                                {
                                                    for (int k = 0; k < dataRow.Length; k++)
                                                    {
                                                        int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                        ooMailList = new MailList();
                                                        ooMailList.mailHeader = new MailHeader();
                                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                        // Grouped quality issue and issue mails use
                                                        // QualityIssueUpdated with UpdateMultiple.
                                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.QualityIssueUpdated;
                                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.UpdateMultiple;
                                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                                        ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"]));
                                                        ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NCR_ID"]));
                                                        liNotIDOCSQLs = new List<string>();
                                                        liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                        liNotIDOCSQLs.Add(dataRow[k]["NCR_ID"].ToString());
                                                        liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                        odsData = new DataSet();
                                                        // The grouped recipient query takes the notification
                                                        // id, the NCR id and the process id, in that order.
                                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetQualityIssueSnagRecipients, liNotIDOCSQLs), false);
                                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                        {
                                                            RMailInternalUsers.Merge(odsData);
                                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                            mailInternalUsers = new List<MailInternalUser>();

                                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                            {
                                                                USER_ID = row.Field<int>("USER_ID"),
                                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                            }).ToList();

                                                            if (mailInternalUsers.Count > 0)
                                                            {
                                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            }
                                                        }
                                                        // add on to the mail id
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // After this break, execution continues at the empty-request
                                    // check, as it does for every other sub-type case.
                                    break;
                                default:
                                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                                    // This status only lasts until the empty-request check, which
                                    // overwrites it.
                                    break;
                            }
                        }
                        else
                        {
                            // Reached for any Snag setting whose sub type is not one of the six
                            // listed, including a null sub type. The run stops before any query
                            // runs.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CBizLogic, (int)CEnumerator.MessageCode.UnknownError, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ExceptionMessage, null, CEnumerator.ReturnCode.AbortClient, null);
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                            return oProcessResponse;
                        }
                        // Ends the Snag case once the inner switch has finished. Only the
                        // unsupported sub-type path returns earlier.
                        break;
                    // RFI is handled outside the Snag sub-type check, so OBJECT_SUB_TYPE is not
                    // looked at here.
                    case CEnumerator.Objects.RFI:
                        if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                        {
                            odsDataset1 = new DataSet();
                            // Only the Event trigger is handled for RFI. Any other trigger leaves
                            // odsDataset1 null and queues nothing.
                            odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationRFIOpenNornal), false);
                            if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                            {
                                liRanks = new List<int>();
                                // Each distinct RNK becomes one RFI mail, however many rows share
                                // it.
                                liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                for (int i = 0; i < liRanks.Count; i++)
                                {
                                    // The rows of the rank are used only through dataRow[0]. User
                                    // ids and group codes are collected separately by the LINQ
                                    // queries below, which filter on the same rank.
                                    dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                    if (dataRow != null && dataRow.Length > 0)
                                    {
                                        // One mail per rank, with the header taken from the first
                                        // row of the rank.
                                        int.TryParse(dataRow[0]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                        ooMailList = new MailList();
                                        ooMailList.mailHeader = new MailHeader();
                                        ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                        ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                        ooMailList.PROCESS_ID = liProcessNotificationMain;
                                        ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                        // RFI mails use RFIUpdated with sub operation Add, and
                                        // SUB_OBJECT_ID stays an empty list.
                                        ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.RFIUpdated;
                                        ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.Add;
                                        ooMailList.mailHeader.EXT_MAIL_TYPE = 1;

                                        // For RFI, OBJECT_ID ends up holding the distinct
                                        // responding user ids of the rank instead of a
                                        // notification id. The empty list made above is kept when
                                        // no user ids are found.
                                        var liReponseUserIds = odsDataset1.Tables[0].AsEnumerable().Where(row =>
                                                                Convert.ToInt32(row.Field<Int64>("RNK")) == liRanks[i])
                                                                .Select(row => row.Field<Int32>("USER_ID")).Distinct().ToList();

                                        // For example, rows of one rank with USER_ID 3, 3 and 8
                                        // give OBJECT_ID [3, 8].
                                        if (liReponseUserIds != null && liReponseUserIds.Count > 0)
                                        {
                                            ooMailList.mailHeader.OBJECT_ID = liReponseUserIds;
                                        }

                                        liPramSetsent = new List<string>();
                                        // Only the first row's USER_TYPE decides both the first
                                        // parameter and which path fills the second, even if other
                                        // rows of the rank differ.
                                        liPramSetsent.Add(dataRow[0]["USER_TYPE"].ToString());
                                        // Only the exact upper-case text GROUP selects the group
                                        // path. Any other USER_TYPE passes the notification id
                                        // instead.
                                        if (dataRow[0]["USER_TYPE"].ToString() == "GROUP")
                                        {
                                            // Group codes are sent as one comma-joined parameter.
                                            // For example, codes 4, 4 and 11 give "4,11".
                                            var liTOGroups = odsDataset1.Tables[0].AsEnumerable().Where(row =>
                                                                Convert.ToInt32(row.Field<Int64>("RNK")) == liRanks[i])
                                                                .Select(row => row.Field<Int32>("GROUP_CODE").ToString()).Distinct().ToList();
                                            // If the rank has no group codes, nothing is added
                                            // here, so the process id moves into the second
                                            // parameter position.
                                            if (liTOGroups != null && liTOGroups.Count > 0)
                                            {
                                                // A rank whose group codes are 4 and 11 gives the
                                                // parameters ["GROUP", "4,11", process id].
                                                liPramSetsent.Add(string.Join(",", liTOGroups));
                                            }
                                        }
                                        else
                                        {
                                            // For a non-group rank the parameters are [USER_TYPE,
                                            // notification id, process id].
                                            liPramSetsent.Add(dataRow[0]["NOTIFICATION_ID"].ToString());
                                        }
                                        // The process id is always the last parameter, whichever
                                        // path filled the second one.
                                        liPramSetsent.Add(liProcessNotificationMain.ToString());

                                        odsData = new DataSet();
                                        // Both parameter forms go to the same query,
                                        // NTFGetRFIRecipientsToGroup, with USER_TYPE as the first
                                        // parameter.
                                        odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetRFIRecipientsToGroup, liPramSetsent), false);
                                        if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                        {
                                            // The RFI recipient rows are later matched to the mail
                                            // by PROCESS_ID alone, so that column must be present.
                                            RMailInternalUsers.Merge(odsData);
                                            ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                            mailInternalUsers = new List<MailInternalUser>();

                                            mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                            {
                                                USER_ID = row.Field<int>("USER_ID"),
                                                MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                            }).ToList();

                                            if (mailInternalUsers.Count > 0)
                                            {
                                                ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                            }
                                        }
                                        // add on to the mail id
                                        ooMailRequest.mailList.Add(ooMailList);
                                    }
                                }
                            }
                        }
                        // Ends the RFI case. Its mails are framed and recorded like those of every
                        // other case.
                        break;
                    // Tender mails use EXT_MAIL_TYPE 2, while every other object type uses 1.
                    case CEnumerator.Objects.Tender:
                        if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.Event)
                        {
                            // Event type 12 is compared as a raw number. Every other Event value
                            // takes the else branch.
                            if (notificationSettings.NOTIFICATION_EVENT_TYPE == 12)
                            {
                                odsDataset1 = new DataSet();
                                // The else branch below runs the same query and builds the same
                                // invitation mails, so under the Event trigger the event type does
                                // not change the outcome.
                                odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationTenderVendorOpenNornal), false);
                                if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                {
                                    liRanks = new List<int>();
                                    liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                    for (int i = 0; i < liRanks.Count; i++)
                                    {
                                        dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                        if (dataRow != null && dataRow.Length > 0)
                                        {
                                            for (int k = 0; k < dataRow.Length; k++)
                                            {
                                                // A new dictionary per row, so mails never share
                                                // their ADDITIONAL_INFORMATION. ORIGIN_TYPE is
                                                // always "1" here.
                                                Dictionary<string, List<string>> liAdditionalInformation = new Dictionary<string, List<string>>();
                                                // VENDOR_ORIGIN_ID holds the row's ORIGIN_ID as
                                                // text, and a DBNull origin gives an empty string
                                                // rather than throwing.
                                                liAdditionalInformation.Add("VENDOR_ORIGIN_ID", new List<string>() { dataRow[k]["ORIGIN_ID"].ToString() });
                                                liAdditionalInformation.Add("ORIGIN_TYPE", new List<string>() { "1" });
                                                int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                ooMailList = new MailList();
                                                ooMailList.mailHeader = new MailHeader();
                                                ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                // Vendor invitations use TenderVendorInvitation with
                                                // sub operation Invite.
                                                ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.TenderVendorInvitation;
                                                ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.Invite;
                                                ooMailList.mailHeader.EXT_MAIL_TYPE = 2;
                                                // Invitation mails take OBJECT_ID from the pending
                                                // row's OBJECT_ID column, not from NOTIFICATION_ID.
                                                ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["OBJECT_ID"].ToString()));
                                                ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["TENDER_VENDOR_ID"].ToString()));
                                                ooMailList.mailHeader.ADDITIONAL_INFORMATION = liAdditionalInformation;
                                                liNotIDOCSQLs = new List<string>();
                                                liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                // The vendor recipient query takes the notification
                                                // id, the tender vendor id and the process id, in
                                                // that order.
                                                liNotIDOCSQLs.Add(dataRow[k]["TENDER_VENDOR_ID"].ToString());
                                                liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                odsData = new DataSet();
                                                // When this query returns no rows, the invitation
                                                // mail is dropped rather than queued without
                                                // recipients.
                                                odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetTenderVendorRecipients, liNotIDOCSQLs), false);
                                                if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                {
                                                    RMailInternalUsers.Merge(odsData);
                                                    ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                    mailInternalUsers = new List<MailInternalUser>();

                                                    mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                    {
                                                        USER_ID = row.Field<int>("USER_ID"),
                                                        MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                    }).ToList();

                                                    // Tender mails are queued only when at least one
                                                    // recipient was found, unlike the other object
                                                    // types, which queue the mail regardless.
                                                    if (mailInternalUsers.Count > 0)
                                                    {
                                                        ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                        // Adding the mail inside the recipient check means a
                                                        // tender row without recipients is neither queued
                                                        // nor recorded. Its pending row remains unrecorded.
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                odsDataset1 = new DataSet();
                                // Same query and the same per-row handling as the event-type-12
                                // branch above.
                                odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationTenderVendorOpenNornal), false);
                                if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                {
                                    liRanks = new List<int>();
                                    liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                    for (int i = 0; i < liRanks.Count; i++)
                                    {
                                        dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                        if (dataRow != null && dataRow.Length > 0)
                                        {
                                            for (int k = 0; k < dataRow.Length; k++)
                                            {
                                                Dictionary<string, List<string>> liAdditionalInformation = new Dictionary<string, List<string>>();
                                                liAdditionalInformation.Add("VENDOR_ORIGIN_ID", new List<string>() { dataRow[k]["ORIGIN_ID"].ToString() });
                                                liAdditionalInformation.Add("ORIGIN_TYPE", new List<string>() { "1" });
                                                int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                ooMailList = new MailList();
                                                ooMailList.mailHeader = new MailHeader();
                                                ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.TenderVendorInvitation;
                                                ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.Invite;
                                                ooMailList.mailHeader.EXT_MAIL_TYPE = 2;
                                                ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["OBJECT_ID"].ToString()));
                                                ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["TENDER_VENDOR_ID"].ToString()));
                                                ooMailList.mailHeader.ADDITIONAL_INFORMATION = liAdditionalInformation;
                                                liNotIDOCSQLs = new List<string>();
                                                liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                liNotIDOCSQLs.Add(dataRow[k]["TENDER_VENDOR_ID"].ToString());
                                                liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                odsData = new DataSet();
                                                odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetTenderVendorRecipients, liNotIDOCSQLs), false);
                                                if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                {
                                                    RMailInternalUsers.Merge(odsData);
                                                    ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                    mailInternalUsers = new List<MailInternalUser>();

                                                    mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                    {
                                                        USER_ID = row.Field<int>("USER_ID"),
                                                        MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                    }).ToList();

                                                    if (mailInternalUsers.Count > 0)
                                                    {
                                                        ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                        // As above, a mail is queued only when it has at
                                                        // least one internal recipient.
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (notificationSettings.NOTIFICATION_TRIGGERING_TYPE == (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped)
                        {
                            // Under EventGrouped only event types 5 and 4 are handled. Any other
                            // value queues nothing and ends as CompleteWithNothing.
                            if (notificationSettings.NOTIFICATION_EVENT_TYPE == 5)
                            {
                                odsDataset1 = new DataSet();
                                // Event type 5 reads the tender-pending query, with one
                                // TenderPending mail per row.
                                odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationTenderPendingNornal), false);
                                if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                {
                                    liRanks = new List<int>();
                                    liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                    for (int i = 0; i < liRanks.Count; i++)
                                    {
                                        dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                        if (dataRow != null && dataRow.Length > 0)
                                        {
                                            for (int k = 0; k < dataRow.Length; k++)
                                            {
                                                int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                ooMailList = new MailList();
                                                ooMailList.mailHeader = new MailHeader();
                                                ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                // Tender-pending mails use TenderPending with
                                                // EditMultiple.
                                                ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.TenderPending;
                                                ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.EditMultiple;
                                                ooMailList.mailHeader.EXT_MAIL_TYPE = 2;
                                                // Tender-pending mails carry the tender id in
                                                // OBJECT_ID and leave SUB_OBJECT_ID empty.
                                                ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["TENDER_ID"].ToString()));
                                                liNotIDOCSQLs = new List<string>();
                                                liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                liNotIDOCSQLs.Add(dataRow[k]["TENDER_ID"].ToString());
                                                liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                odsData = new DataSet();
                                                // Recipients for tender-pending mails are looked up
                                                // by notification id, tender id and process id.
                                                odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetTenderRecipients, liNotIDOCSQLs), false);
                                                if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                {
                                                    RMailInternalUsers.Merge(odsData);
                                                    ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                    mailInternalUsers = new List<MailInternalUser>();

                                                    mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                    {
                                                        USER_ID = row.Field<int>("USER_ID"),
                                                        MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                    }).ToList();

                                                    if (mailInternalUsers.Count > 0)
                                                    {
                                                        ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                        // Queued only when recipients were found, as in the
                                                        // other tender branches.
                                                        ooMailRequest.mailList.Add(ooMailList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (notificationSettings.NOTIFICATION_EVENT_TYPE == 4)
                            {
                                odsDataset1 = new DataSet();
                                // Event type 4 reads the tender action-pending query. Each row
                                // then chooses between a vendor-action and an internal-action mail
                                // by ACTIONEE_TYPE.
                                odsDataset1 = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFProcessNotificationTenderActionPending), false);
                                if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                {
                                    liRanks = new List<int>();
                                    liRanks = odsDataset1.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();

                                    for (int i = 0; i < liRanks.Count; i++)
                                    {
                                        dataRow = odsDataset1.Tables[0].Select("RNK = " + liRanks[i]);
                                        if (dataRow != null && dataRow.Length > 0)
                                        {
                                            for (int k = 0; k < dataRow.Length; k++)
                                            {
                                                // ACTIONEE_TYPE 2 builds a vendor-action mail keyed
                                                // by tender vendor, and 3 builds an internal-action
                                                // mail keyed by tender. Other values produce no
                                                // mail. A DBNull or non-numeric value throws and
                                                // aborts the run.
                                                if (Convert.ToInt32(dataRow[k]["ACTIONEE_TYPE"].ToString()) == 2)
                                                {
                                                    // Vendor-action mails carry the same
                                                    // VENDOR_ORIGIN_ID and ORIGIN_TYPE entries as the
                                                    // invitation mails.
                                                    Dictionary<string, List<string>> liAdditionalInformation = new Dictionary<string, List<string>>();
                                                    liAdditionalInformation.Add("VENDOR_ORIGIN_ID", new List<string>() { dataRow[k]["ORIGIN_ID"].ToString() });
                                                    liAdditionalInformation.Add("ORIGIN_TYPE", new List<string>() { "1" });
                                                    int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                    ooMailList = new MailList();
                                                    ooMailList.mailHeader = new MailHeader();
                                                    ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                    ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                    ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                    ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                    // Both actionee kinds share the operation
                                                    // TenderActionPending and differ only in sub
                                                    // operation, VendorAction or InternalAction.
                                                    ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.TenderActionPending;
                                                    ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.VendorAction;
                                                    ooMailList.mailHeader.EXT_MAIL_TYPE = 2;
                                                    // Unlike the invitation mails, vendor-action mails
                                                    // use NOTIFICATION_ID as OBJECT_ID, with the tender
                                                    // vendor id as SUB_OBJECT_ID.
                                                    ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["NOTIFICATION_ID"].ToString()));
                                                    ooMailList.mailHeader.SUB_OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["TENDER_VENDOR_ID"].ToString()));
                                                    ooMailList.mailHeader.ADDITIONAL_INFORMATION = liAdditionalInformation;
                                                    liNotIDOCSQLs = new List<string>();
                                                    liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                    liNotIDOCSQLs.Add(dataRow[k]["TENDER_VENDOR_ID"].ToString());
                                                    liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                    odsData = new DataSet();
                                                    odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetTenderVendorRecipients, liNotIDOCSQLs), false);
                                                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                    {
                                                        RMailInternalUsers.Merge(odsData);
                                                        ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                        mailInternalUsers = new List<MailInternalUser>();

                                                        mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                        {
                                                            USER_ID = row.Field<int>("USER_ID"),
                                                            MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                        }).ToList();

                                                        if (mailInternalUsers.Count > 0)
                                                        {
                                                            ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            ooMailRequest.mailList.Add(ooMailList);
                                                        }
                                                    }
                                                }
                                                else if (Convert.ToInt32(dataRow[k]["ACTIONEE_TYPE"].ToString()) == 3)
                                                {
                                                    // ACTIONEE_TYPE is converted a second time for this
                                                    // test. A row that is neither 2 nor 3 builds no
                                                    // mail.
                                                    int.TryParse(dataRow[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                                                    ooMailList = new MailList();
                                                    ooMailList.mailHeader = new MailHeader();
                                                    ooMailList.mailHeader.OBJECT_ID = new List<int>();
                                                    ooMailList.mailHeader.SUB_OBJECT_ID = new List<int>();
                                                    ooMailList.PROCESS_ID = liProcessNotificationMain;
                                                    ooMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.MIMEType.TextHTML;
                                                    ooMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Operation.TenderActionPending;
                                                    // InternalAction mails use the same tender recipient
                                                    // query as the tender-pending branch.
                                                    ooMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.ProcessModes.InternalAction;
                                                    ooMailList.mailHeader.EXT_MAIL_TYPE = 2;
                                                    // The internal-action mail has no
                                                    // ADDITIONAL_INFORMATION and no SUB_OBJECT_ID, and
                                                    // it is recorded through NTFGetTenderRecipients.
                                                    ooMailList.mailHeader.OBJECT_ID.Add(Convert.ToInt32(dataRow[k]["TENDER_ID"].ToString()));
                                                    liNotIDOCSQLs = new List<string>();
                                                    liNotIDOCSQLs.Add(dataRow[k]["NOTIFICATION_ID"].ToString());
                                                    liNotIDOCSQLs.Add(dataRow[k]["TENDER_ID"].ToString());
                                                    liNotIDOCSQLs.Add(liProcessNotificationMain.ToString());

                                                    odsData = new DataSet();
                                                    // The internal-action mail is queued only when this
                                                    // query returns rows and the projection is
                                                    // non-empty.
                                                    odsData = oWrenchDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CBizLogic, (int)CBizLogicEnumerator.SQLs.NTFGetTenderRecipients, liNotIDOCSQLs), false);
                                                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                                                    {
                                                        RMailInternalUsers.Merge(odsData);
                                                        ooMailList.mailInternalUsers = new List<MailInternalUser>();
                                                        mailInternalUsers = new List<MailInternalUser>();

                                                        mailInternalUsers = odsData.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                                                        {
                                                            USER_ID = row.Field<int>("USER_ID"),
                                                            MAIL_MODE = row.Field<int>("RESOURCE_MODE")
                                                        }).ToList();

                                                        if (mailInternalUsers.Count > 0)
                                                        {
                                                            ooMailList.mailInternalUsers.AddRange(mailInternalUsers);
                                                            ooMailRequest.mailList.Add(ooMailList);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Ends the Tender case. A trigger that is neither Event nor EventGrouped
                        // adds no mail.
                        break;
                    default:
                        // An unhandled object type stops the run here with AbortClient.
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                        // This early return skips the empty-request check and framing, so the
                        // status stays AbortClient.
                        return oProcessResponse;
                }

                // No mail built means nothing to queue or record. This is reported as
                // CompleteWithNothing rather than as an error.
                if (ooMailRequest == null || ooMailRequest.mailList == null || ooMailRequest.mailList.Count == 0)
                {
                    // Also reached when an inner default or an unmatched trigger set AbortClient
                    // earlier, because this assignment replaces that status.
                    eReturnCode = CEnumerator.ReturnCode.CompleteWithNothing;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oProcessResponse;
                }

                // Filled through the ref argument of FrameMailStructure.
                odsMailDataSet = new DataSet();

                // FrameMailStructure turns the whole request into one data set. It returns rows
                // carrying PROCESS_ID, and these are split again per process below.
                eReturnCode = oWrenchMail.FrameMailStructure(ooMailRequest, ref odsMailDataSet);
                // Any other framing result skips both queuing and recording, and that result
                // becomes the run's status.
                if (eReturnCode == CEnumerator.ReturnCode.CompleteWithOk)
                {
                    // Framing that succeeds but yields no rows queues nothing, and the run reports
                    // CompleteWithOk.
                    if (odsMailDataSet != null && odsMailDataSet.Tables.Count > 0 && odsMailDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Replaces the list made before the switch, which is still empty here.
                        liTempNotificationMailSQL = new List<string>();
                        // Created once and reused for every id drawn in the loop below.
                        oWrenchUtility = new CUtility(ref moBaton);
                        // Each row of the framed set is handled as its own mail. If two mails
                        // share a PROCESS_ID, each pass extracts the same process data.
                        for (int k = 0; k < odsMailDataSet.Tables[0].Rows.Count; k++)
                        {
                            // The new DataSet is replaced at once by the extracted slice on the
                            // next statements.
                            odsHeaderDataSet = new DataSet();
                            // TryParse writes 0 for an unreadable PROCESS_ID, so that row extracts
                            // and records process 0.
                            int.TryParse(odsMailDataSet.Tables[0].Rows[k]["PROCESS_ID"].ToString(), out liProcessNotificationMain);
                            // Extracts the input data belonging to this one process id, so that
                            // SetToMail queues just that mail.
                            odsHeaderDataSet = oWrenchTools.GetSingleProcessInputData<DataSet>(liProcessNotificationMain, odsMailDataSet, true);
                            // If queuing fails, this mail is skipped silently and none of its
                            // notifications are recorded.
                            if (oWrenchMail.MailOperations(CEnumerator.Mail.Operations.SetToMail, ref odsHeaderDataSet, true) == CEnumerator.ReturnCode.CompleteWithOk)
                            {
                                // Reset for every mail so an id from the previous mail is never
                                // carried over.
                                liMailID = 0;
                                // The INPUT_MAIN table must exist once any table is present,
                                // because Tables["INPUT_MAIN"] returns null for a missing name and
                                // .Rows would then throw.
                                if (odsHeaderDataSet != null && odsHeaderDataSet.Tables.Count > 0 && odsHeaderDataSet.Tables["INPUT_MAIN"].Rows.Count > 0)
                                {
                                    // MAIL_ID is read from the first INPUT_MAIN row only. If it
                                    // does not parse, liMailID is set back to 0.
                                    int.TryParse(odsHeaderDataSet.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out liMailID);
                                }
                                // odsDataset1 is the pending set fetched in the switch. These are
                                // the rows that get marked as processed.
                                if (odsDataset1 != null && odsDataset1.Tables.Count > 0 && odsDataset1.Tables[0].Rows.Count > 0)
                                {
                                    // Cleared so a failed match never reuses rows from the
                                    // previous mail.
                                    dataRow = null;
                                    if (notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.PreConstruction)
                                    {
                                        // PreConstruction matches the header's OBJECT_ID against
                                        // the pending OBJECT_ID column. The header's OBJECT_ID was
                                        // filled from NOTIFICATION_ID above, so the two must agree
                                        // in value. For example, header OBJECT_ID 42 and process 7
                                        // select the pending rows with OBJECT_ID = 42 AND
                                        // PROCESS_ID = 7.
                                        dataRow = odsDataset1.Tables[0].Select("OBJECT_ID = " + odsHeaderDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString() + " AND  PROCESS_ID = " + liProcessNotificationMain);
                                    }
                                    else if (notificationSettings.OBJECT_TYPE == (int)CEnumerator.Objects.Snag
                                        && notificationSettings.OBJECT_SUB_TYPE.HasValue
                                        && notificationSettings.OBJECT_SUB_TYPE != (int)CEnumerator.Objects.PreConstruction)
                                    {
                                        // The other snag sub types match the header's OBJECT_ID
                                        // against the pending SUB_OBJECT_ID column, so their
                                        // pending queries must return SUB_OBJECT_ID.
                                        dataRow = odsDataset1.Tables[0].Select("SUB_OBJECT_ID = " + odsHeaderDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString() + " AND  PROCESS_ID = " + liProcessNotificationMain);
                                    }
                                    else
                                    {
                                        // RFI and tender rows are matched by process id alone, so
                                        // every pending row of that process is recorded against
                                        // this mail.
                                        dataRow = odsDataset1.Tables[0].Select("PROCESS_ID = " + liProcessNotificationMain);
                                    }

                                    // No matching rows means the mail stays queued but nothing is
                                    // recorded for it.
                                    if (dataRow != null && dataRow.Length > 0)
                                    {
                                        // Each matching pending row gets its own
                                        // NOTIFICATION_PROCESS row.
                                        for (int i = 0; i < dataRow.Length; i++)
                                        {
                                            // A fresh id per pending row. The resource rows
                                            // written below all point to it.
                                            liNotificationProcessID = oWrenchUtility.GetNextId(CEnumerator.Utilities.Identifiers.NotificationProcess, 1);
                                            // Each NOTIFICATION_PROCESS insert gets its own
                                            // parameter set, created just before its parameters
                                            // are added.
                                            odsParamDataSet = new DataSet();
                                            CSQLManager.MakeParm(ref odsParamDataSet, "NOTIFICATION_PROCESS_ID", CEnumerator.DBManager.DataTypes.String, liNotificationProcessID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref odsParamDataSet, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.String, dataRow[i]["NOTIFICATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // These values come from the pending row itself, not
                                            // from the settings. A pending query that lacks one of
                                            // these columns makes the indexer throw and aborts the
                                            // run.
                                            CSQLManager.MakeParm(ref odsParamDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, dataRow[i]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref odsParamDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.String, dataRow[i]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // OBJECT_SUB_TYPE and SUB_OBJECT_ID are optional. A
                                            // DBNull leaves the parameter out rather than writing
                                            // empty text.
                                            if (dataRow[i]["OBJECT_SUB_TYPE"] != DBNull.Value)
                                            {
                                                // The sub type written is the pending row's own
                                                // value, which may differ from the configured sub
                                                // type.
                                                CSQLManager.MakeParm(ref odsParamDataSet, "OBJECT_SUB_TYPE", CEnumerator.DBManager.DataTypes.String, dataRow[i]["OBJECT_SUB_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            }
                                            if (dataRow[i]["SUB_OBJECT_ID"] != DBNull.Value)
                                            {
                                                // The pending column SUB_OBJECT_ID is written to the
                                                // OBJECT_SUB_ID field.
                                                CSQLManager.MakeParm(ref odsParamDataSet, "OBJECT_SUB_ID", CEnumerator.DBManager.DataTypes.String, dataRow[i]["SUB_OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            }
                                            // NOTIFICATION_EVENT_TYPE is required here, so every
                                            // pending query must return it, including those for
                                            // RFI and tender.
                                            CSQLManager.MakeParm(ref odsParamDataSet, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.String, dataRow[i]["NOTIFICATION_EVENT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // Every pending row recorded for this mail gets the
                                            // same MAIL_ID, which is 0 when the queued mail's id
                                            // could not be read.
                                            CSQLManager.MakeParm(ref odsParamDataSet, "MAIL_ID", CEnumerator.DBManager.DataTypes.String, liMailID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // All rows written in this run take the current time,
                                            // to the second.
                                            CSQLManager.MakeParm(ref odsParamDataSet, "PROCESSED_ON", CEnumerator.DBManager.DataTypes.DateTime, oWrenchTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equal);
                                            // Statements are only collected here. Nothing is
                                            // written until the single ExecuteSQL call after the
                                            // loop.
                                            liTempNotificationMailSQL.Add(CSQLManager.GetSQL("NOTIFICATION_PROCESS", odsParamDataSet));

                                            // RMailInternalUsers holds the recipients of every
                                            // item. The filters below pick those of the current
                                            // mail, using the same keys as the pending-row match
                                            // above.
                                            if (RMailInternalUsers != null && RMailInternalUsers.Tables.Count > 0 && RMailInternalUsers.Tables[0].Rows.Count > 0)
                                            {
                                                // Cleared so that recipients of the previous pending
                                                // row are never written again when no filter branch
                                                // matches.
                                                dataRows = null;
                                                if (notificationSettings.OBJECT_SUB_TYPE == (int)CEnumerator.Objects.PreConstruction)
                                                {
                                                    // PreConstruction recipients are chosen by process
                                                    // id only.
                                                    dataRows = RMailInternalUsers.Tables[0].Select("PROCESS_ID = " + liProcessNotificationMain);
                                                }
                                                else if (notificationSettings.OBJECT_TYPE == (int)CEnumerator.Objects.Snag
                                                    && notificationSettings.OBJECT_SUB_TYPE.HasValue
                                                    && notificationSettings.OBJECT_SUB_TYPE != (int)CEnumerator.Objects.PreConstruction)
                                                {
                                                    // The other snag sub types narrow by SUB_OBJECT_ID
                                                    // as well, so their recipient queries must also
                                                    // return SUB_OBJECT_ID.
                                                    dataRows = RMailInternalUsers.Tables[0].Select("SUB_OBJECT_ID = " + odsHeaderDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString() + " AND  PROCESS_ID = " + liProcessNotificationMain);
                                                }
                                                else
                                                {
                                                    // RFI and tender recipients are matched by process
                                                    // id alone, the same key used for their pending
                                                    // rows.
                                                    dataRows = RMailInternalUsers.Tables[0].Select("PROCESS_ID = " + liProcessNotificationMain);
                                                }

                                                // When no recipient row matches, the
                                                // NOTIFICATION_PROCESS row is still written, with no
                                                // resource rows.
                                                if (dataRows != null && dataRows.Length > 0)
                                                {
                                                    // Recipients are written once for every pending row
                                                    // of the mail. For example, 2 pending rows and 3
                                                    // recipients give 2 process rows and 6 resource
                                                    // rows.
                                                    for (int j = 0; j < dataRows.Length; j++)
                                                    {
                                                        // A fresh parameter set for each resource row, so a
                                                        // RESOURCE_GROUP_ID from a group row does not carry
                                                        // into a following user row.
                                                        odsParamDataSet = new DataSet();
                                                        CSQLManager.MakeParm(ref odsParamDataSet, "NOTIFICATION_PROCESS_ID", CEnumerator.DBManager.DataTypes.String, liNotificationProcessID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                        CSQLManager.MakeParm(ref odsParamDataSet, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.String, dataRows[j]["RESOURCE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                        // RESOURCE_TYPE and RESOURCE_MODE are written as
                                                        // their text forms. A DBNull gives empty text here,
                                                        // before the numeric test below.
                                                        CSQLManager.MakeParm(ref odsParamDataSet, "RESOURCE_MODE", CEnumerator.DBManager.DataTypes.String, dataRows[j]["RESOURCE_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                        // The recipient's USER_ID is stored as RESOURCE_ID.
                                                        // For group rows, the group is kept separately in
                                                        // RESOURCE_GROUP_ID.
                                                        CSQLManager.MakeParm(ref odsParamDataSet, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.String, dataRows[j]["USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                        // Every resource row starts with the Active workflow
                                                        // status.
                                                        CSQLManager.MakeParm(ref odsParamDataSet, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.WorkflowStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                        // A RESOURCE_TYPE that is DBNull or non-numeric
                                                        // throws here and aborts the run after mails have
                                                        // already been queued.
                                                        if (Convert.ToInt32(dataRows[j]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Mail.RecipientTypes.Group)
                                                        {
                                                            // Group rows must also return a RESOURCE_ID column.
                                                            // Reading it on a set that lacks the column throws.
                                                            CSQLManager.MakeParm(ref odsParamDataSet, "RESOURCE_GROUP_ID", CEnumerator.DBManager.DataTypes.String, dataRows[j]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                        }

                                                        // Resource inserts are added after their parent
                                                        // NOTIFICATION_PROCESS insert, so each parent comes
                                                        // first in the batch.
                                                        liTempNotificationMailSQL.Add(CSQLManager.GetSQL("NOTIFICATION_PROCESS_RESOURCE", odsParamDataSet));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // One batch for all mails of the run. An exception anywhere earlier means
                        // none of these rows are written, even though SetToMail already queued the
                        // mails.
                        if (liTempNotificationMailSQL.Count > 0)
                        {
                            // The ExecuteSQL result replaces the framing result as the run's
                            // status. When no insert was collected, the status stays
                            // CompleteWithOk.
                            eReturnCode = oWrenchDBManager.ExecuteSQL(liTempNotificationMailSQL);
                        }
                    }
                }
                // The run reports the framing result, or the ExecuteSQL result when rows were
                // written.
                moBaton.Messages.ProcessStatus = (int)eReturnCode;
                // Reached both after a recorded run and after a framing result other than
                // CompleteWithOk.
                return oProcessResponse;
            }
            catch (Exception Ex)
            {
                // Only the exception message is kept, and the status becomes AbortClient. Mails
                // already queued stay queued.
                moBaton.Messages.Add(Ex.Message);
                // Whatever status an earlier step set is replaced by AbortClient.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.AbortClient;
                return oProcessResponse;
            }
            finally
            {
                // Runs on every return path, including the early returns for invalid settings and
                // the empty request.
                oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessFinish);
                // The references are cleared only after ProcessFinish has run, because
                // oWrenchDiagnostics is still needed for that call.
                oWrenchTools = null;
                oWrenchDBManager = null;
                oWrenchMail = null;
                liNotIDOCSQLs = null;
                liPramSetsent = null;
                oWrenchDiagnostics = null;
            }
        }
    }
}
