/*
 * Creates a new tender in draft status from the supplied Tender object and returns a
 * CEnumerator.ReturnCode. It validates the input and reserves a new tender id. It then collects
 * insert statements for the header, settings, specialisations, locations and internal distribution
 * list, and runs them in one ExecuteSQL call. Settings come from the input when present, otherwise
 * from the order the tender belongs to. Reminder-mail and reverse-bid notification configurations
 * are created or edited along the way. After the batch succeeds, attachments, BOQ, vendors,
 * management team and bid evaluators go to their own Manage methods, and the reference number's
 * generation status is updated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Tender;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Net.Mail;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Utilities;
using System.Linq;
using Wrench_FileManager;
using Wrench_DataContract;
using System.Dynamic;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Saves tender in draft.
        /// </summary>
        /// <param name="oDraftTender">Tender in draft.</param>
        /// <returns>Success/ Failure.</returns>
        public CEnumerator.ReturnCode DraftTender(Tender oDraftTender)
        {
            // Starts as Failed so that every early return before a success is reached reports
            // Failed without further assignment.
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.Failed;
            // Diagnostics, the DB manager, the tools and the notification helper are all built
            // over the shared moBaton context, which also supplies the current user id and the
            // message list used for errors in this method.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> sParameters = null;
            List<String> sSQLList = null;
            CTools oTool = null;
            int iTenderID = -1;
            DataSet dsParameters = null;
            DataSet dsTender = null;
            DataSet dsInternalList = null;
            DataSet dsGetData = null;
            // The settings locals start at -1 so the fallback branch can tell a value that was
            // never read (-1) from one that failed to parse (0, which int.TryParse writes on
            // failure); template ids are then only written when above 0.
            int iAllowVendorToChange = -1;
            int iBidInvitationMandatory = -1;
            int iRecommendationMandatory = -1;
            int iReminderMailRequired = -1;
            int iReminderMailDays = -1;
            int iNotificationId = -1;
            String sBiddingInstruction = String.Empty;
            String sBidReceiptAcknowledgement = String.Empty;
            String sProjectInformation = String.Empty;
            int iBidSubmissionReplyTemplateID = -1;
            int iInvitationTemplateID = -1;
            int iPublishingTemplateID = -1;
            int iRePublishingTemplateID = -1;
            int iReminderTemplateID = -1;
            int iClosureTemplateID = -1;
            int iObsoleteTemplateId = -1;
            int iPOIssuedTemplateID = -1;
            int iUserId = -1;
            int iBidOTPExpiryDur = -1;
            // Used for both the reminder-mail and the reverse-bid notification configurations, so
            // one instance serves every notification call in the method.
            CNotifications oCNotifications = new CNotifications(ref moBaton);
            try
            {
                // Paired with the FunctionExit diagnosis in the finally block, which runs on every
                // return path including the early ones.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                oDBManager = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);

                if (oDraftTender == null)
                {
                    // Message 2 of the Tender module is reported for a null input; the method
                    // returns Failed without touching the database.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined);
                    return enRetCode;
                }

                // Any validation result other than Success ends the method here with Failed;
                // nothing has been queued or written yet.
                if (ValidateDraftTender(oDraftTender) != CEnumerator.ReturnCode.Success) return enRetCode;

                // Every insert for the tender and its child lists is only appended to this list;
                // none of them runs until the single ExecuteSQL call further down.
                sSQLList = new List<string>();
                //To Update Tender Header table
                iTenderID = GetNextId(CEnumerator.Tender.Identifiers.TENDER_ID);

                // Each table gets its own fresh DataSet of parameters; GetSQL turns the set into
                // one statement for the named table, and the same set is then handed to
                // AuditChange so the audit entry mirrors the columns written.
                dsParameters = new DataSet();
                CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                // A new draft starts at internal revision 0 and revision text "00".
                CSQLManager.MakeParm(ref dsParameters, "INT_REV_NO", CEnumerator.DBManager.DataTypes.TinyInt, "0", CEnumerator.DBManager.DBOperators.NormalOperator);
                CSQLManager.MakeParm(ref dsParameters, "REVISION", CEnumerator.DBManager.DataTypes.NVarChar, "00", CEnumerator.DBManager.DBOperators.NormalOperator);
                // ORDER_ID is read through .Value; if it has no value here the resulting
                // InvalidOperationException is caught below and the method returns Failed with the
                // exception text.
                CSQLManager.MakeParm(ref dsParameters, "ORDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                // DRAFT_BY and, further down, LAST_EDITED_BY both come from the session user on
                // moBaton, and both timestamps come from the same GetDate call shape with
                // millisecond accuracy.
                CSQLManager.MakeParm(ref dsParameters, "DRAFT_BY", CEnumerator.DBManager.DataTypes.TinyInt, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                CSQLManager.MakeParm(ref dsParameters, "DRAFT_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.MilliSec, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NormalOperator);
                // The status is fixed to Draft regardless of anything in the input.
                CSQLManager.MakeParm(ref dsParameters, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.Tender.Statuses.Draft).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // Optional header fields are added only when supplied; a field left out has no
                // parameter and so is absent from the generated statement rather than written as
                // null.
                if (oDraftTender.tenderDetails.TENDER_REF_NO != null)
                    CSQLManager.MakeParm(ref dsParameters, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderDetails.TENDER_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.TENDER_DESCRIPTION != null)
                    CSQLManager.MakeParm(ref dsParameters, "TENDER_DESCRIPTION", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderDetails.TENDER_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.BID_SUBMISSION_DATE != null)
                    CSQLManager.MakeParm(ref dsParameters, "BID_SUBMISSION_DATE", CEnumerator.DBManager.DataTypes.Date, oDraftTender.tenderDetails.BID_SUBMISSION_DATE.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.TENDER_CLOSING_DATE != null)
                    CSQLManager.MakeParm(ref dsParameters, "TENDER_CLOSING_DATE", CEnumerator.DBManager.DataTypes.Date, oDraftTender.tenderDetails.TENDER_CLOSING_DATE.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.BID_OPENING_DATE != null)
                    CSQLManager.MakeParm(ref dsParameters, "BID_OPENING_DATE", CEnumerator.DBManager.DataTypes.Date, oDraftTender.tenderDetails.BID_OPENING_DATE.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.COST_CODE_ID != null)
                    CSQLManager.MakeParm(ref dsParameters, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.COST_CODE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.TASK_ID != null)
                    CSQLManager.MakeParm(ref dsParameters, "TASK_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.CURRENCY_ID != null)
                    CSQLManager.MakeParm(ref dsParameters, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.CURRENCY_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.REMARKS != null)
                    CSQLManager.MakeParm(ref dsParameters, "REMARKS", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderDetails.REMARKS.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.SESSION_TIME != null)
                    CSQLManager.MakeParm(ref dsParameters, "SESSION_TIME", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.SESSION_TIME.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // decimal.MinValue is treated the same as null: for example a MIN_BID_DECREMENT of
                // decimal.MinValue adds no parameter, while 0.5 adds "0.5".
                if (oDraftTender.tenderDetails.MIN_BID_DECREMENT != null && oDraftTender.tenderDetails.MIN_BID_DECREMENT != decimal.MinValue)
                    CSQLManager.MakeParm(ref dsParameters, "MIN_BID_DECREMENT", CEnumerator.DBManager.DataTypes.Numeric, oDraftTender.tenderDetails.MIN_BID_DECREMENT.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.MAX_BID_DECREMENT != null && oDraftTender.tenderDetails.MAX_BID_DECREMENT != decimal.MinValue)
                    CSQLManager.MakeParm(ref dsParameters, "MAX_BID_DECREMENT", CEnumerator.DBManager.DataTypes.Numeric, oDraftTender.tenderDetails.MAX_BID_DECREMENT.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // DateTime.MinValue counts as not set for the bid start and end dates; the
                // explicit cast and the plain Nullable ToString produce the same text for a
                // non-null value.
                if (oDraftTender.tenderDetails.BID_START_DATE != null && oDraftTender.tenderDetails.BID_START_DATE != DateTime.MinValue)
                    CSQLManager.MakeParm(ref dsParameters, "BID_START_DATE", CEnumerator.DBManager.DataTypes.Date, ((DateTime)oDraftTender.tenderDetails.BID_START_DATE).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.BID_END_DATE != null && oDraftTender.tenderDetails.BID_END_DATE != DateTime.MinValue)
                    CSQLManager.MakeParm(ref dsParameters, "BID_END_DATE", CEnumerator.DBManager.DataTypes.Date, oDraftTender.tenderDetails.BID_END_DATE.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                if (oDraftTender.tenderDetails.CATEGORY != null)
                    CSQLManager.MakeParm(ref dsParameters, "CATEGORY", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderDetails.CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // The last-edited pair is always written, so a fresh draft records the same user
                // as both drafter and last editor.
                CSQLManager.MakeParm(ref dsParameters, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.TinyInt, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                CSQLManager.MakeParm(ref dsParameters, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.MilliSec, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NormalOperator);

                // The header statement is always appended, so the statement list is never empty
                // when the execute step is reached.
                sSQLList.Add(CSQLManager.GetSQL("TENDER_DTL", dsParameters));

                // Audit entries for every table are accumulated in this one list and are only
                // written out by LogOperation near the end, and only when a tender reference
                // number was supplied.
                List<LogDetails> oluList = new List<LogDetails>();
                oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, 0, CEnumerator.Objects.NONE, -1, -1, "TENDER_DTL", "TENDER_ID", "", dsParameters, "", false);

                // Looks up an existing scheduler-triggered notification configuration for this
                // tender id; the result in iNotificationId decides below whether the reminder
                // configuration is edited (above 0) or created (below 1).
                dsGetData = new DataSet();

                // Parameter 1 - Object Type
                CSQLManager.MakeParm(ref dsGetData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.Objects.TENDER).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // Parameter 2 - Object Id
                CSQLManager.MakeParm(ref dsGetData, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // Parameter 3 - Triggering Type
                CSQLManager.MakeParm(ref dsGetData, "NOTIFICATION_TRIGGERING_TYPE", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.AutoMailTypes.Scheduler).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                // Getting Notification Configuration related to this object by triggering type.
                oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "NOTIFICATION_ID", ref iNotificationId, dsGetData);

                //To Update Tender Settings table
                if (oDraftTender.tenderSettings != null)
                {
                    // A new DataSet is needed because the header parameters have already been
                    // rendered into the statement list and the audit list.
                    dsParameters = new DataSet();
                    CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // Numeric and flag settings are skipped only when null, so 0 is still written.
                    if (oDraftTender.tenderSettings.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL != null)
                        CSQLManager.MakeParm(ref dsParameters, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.BID_INVITATION_MANDATORY != null)
                        CSQLManager.MakeParm(ref dsParameters, "BID_INVITATION_MANDATORY", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.BID_INVITATION_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.RECOMMENDATION_MANDATORY != null)
                        CSQLManager.MakeParm(ref dsParameters, "RECOMMENDATION_MANDATORY", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.RECOMMENDATION_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.REMINDER_MAIL_REQUIRED != null)
                        CSQLManager.MakeParm(ref dsParameters, "REMINDER_MAIL_REQUIRED", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.REMINDER_MAIL_REQUIRED.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.REMINDER_MAIL_DAYS != null)
                        CSQLManager.MakeParm(ref dsParameters, "REMINDER_MAIL_DAYS", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.REMINDER_MAIL_DAYS.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // The text settings use IsNullOrEmpty, so an empty string is treated as
                    // absent, unlike the numeric settings which only skip null.
                    if (!string.IsNullOrEmpty(oDraftTender.tenderSettings.PROJECT_INFORMATION))
                        CSQLManager.MakeParm(ref dsParameters, "PROJECT_INFORMATION", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderSettings.PROJECT_INFORMATION.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (!string.IsNullOrEmpty(oDraftTender.tenderSettings.BIDDING_INSTRUCTION))
                        CSQLManager.MakeParm(ref dsParameters, "BIDDING_INSTRUCTION", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderSettings.BIDDING_INSTRUCTION.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (!string.IsNullOrEmpty(oDraftTender.tenderSettings.BID_RECEIPT_ACKNOWLEDGEMENT))
                        CSQLManager.MakeParm(ref dsParameters, "BID_RECEIPT_ACKNOWLEDGEMENT", CEnumerator.DBManager.DataTypes.NVarChar, oDraftTender.tenderSettings.BID_RECEIPT_ACKNOWLEDGEMENT.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.BID_SUBMISSION_REPLY_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "BID_SUBMISSION_REPLY_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.BID_SUBMISSION_REPLY_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.INVITATION_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "INVITATION_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.INVITATION_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.PUBLISHING_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "PUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.PUBLISHING_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.REPUBLISHING_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "REPUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.REPUBLISHING_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.REMINDER_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "REMINDER_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.REMINDER_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.CLOSURE_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "CLOSURE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.CLOSURE_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.OBSOLETE_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "OBSOLETE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.OBSOLETE_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.PO_ISSUED_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref dsParameters, "PO_ISSUED_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.PO_ISSUED_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.RATE_SPLITUP_REQUIRED != null)
                        CSQLManager.MakeParm(ref dsParameters, "RATE_SPLITUP_REQUIRED", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.RATE_SPLITUP_REQUIRED.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.TAX_FOR_ITEM != null)
                        CSQLManager.MakeParm(ref dsParameters, "TAX_FOR_ITEM", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.TAX_FOR_ITEM.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION != null)
                        CSQLManager.MakeParm(ref dsParameters, "AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION != null)
                        CSQLManager.MakeParm(ref dsParameters, "EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (oDraftTender.tenderSettings.BID_EVAL_OTP_EXPIRY_DUR_MIN != null)
                        CSQLManager.MakeParm(ref dsParameters, "BID_EVAL_OTP_EXPIRY_DUR_MIN", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSettings.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // DateTime.MinValue is treated as not set for the invitation expiry, matching
                    // the bid start and end dates in the header.
                    if (oDraftTender.tenderSettings.INVITATION_EXPIRE_ON != null && oDraftTender.tenderSettings.INVITATION_EXPIRE_ON != DateTime.MinValue)
                        CSQLManager.MakeParm(ref dsParameters, "INVITATION_EXPIRE_ON", CEnumerator.DBManager.DataTypes.Date, oDraftTender.tenderSettings.INVITATION_EXPIRE_ON.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                    // This is the settings statement for the caller-supplied settings; the
                    // fallback branch below builds the same table's statement from the order
                    // instead.
                    sSQLList.Add(CSQLManager.GetSQL("TENDER_SETTINGS", dsParameters));
                    oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, 0, CEnumerator.Objects.NONE, -1, -1, "TENDER_SETTINGS", "TENDER_ID", "", dsParameters, "", false);

                    // Edit branch: taken when a configuration already exists and at least one of
                    // reminder days or reminder template was supplied. Runs immediately, before
                    // the queued statements are executed.
                    if (iNotificationId > 0 && (oDraftTender.tenderSettings.REMINDER_MAIL_DAYS != null || oDraftTender.tenderSettings.REMINDER_TEMPLATE_ID != null))
                    {
                        // Duration stays null unless reminder days is set and not Int32.MinValue;
                        // for example days null with template 7 edits the configuration to
                        // duration null and template 7.
                        int? iDuration = null;

                        if (oDraftTender.tenderSettings.REMINDER_MAIL_DAYS != null && oDraftTender.tenderSettings.REMINDER_MAIL_DAYS != Int32.MinValue)
                            iDuration = oDraftTender.tenderSettings.REMINDER_MAIL_DAYS;

                        oCNotifications.UpdateNotificationConfiguration(new NotificationConfiguration()
                        {
                            PROCESS_ID = 1,
                            notificationSettings = new NotificationSettings()
                            {
                                NOTIFICATION_ID = iNotificationId,
                                OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Edit,
                                DURATION = iDuration,
                                MAIL_TEMPLATE_ID = oDraftTender.tenderSettings.REMINDER_TEMPLATE_ID.Value,
                                NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEventType.TenderReminderMail,
                                NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.AutoMailTypes.Scheduler,
                            }
                        });
                    }
                    else if (iNotificationId < 1 && oDraftTender.tenderSettings.REMINDER_MAIL_DAYS != null && oDraftTender.tenderSettings.REMINDER_MAIL_DAYS.Value != Int32.MinValue)
                    {
                        // The new configuration gets a single recipient type, the vendor, added
                        // with the Add operation.
                        List<NotificationActioneeType> oRecipients = new List<NotificationActioneeType>()
                        {
                                new NotificationActioneeType()
                                {
                                    OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                    ACTIONEE_TYPE = (int)CEnumerator.ActioneeType.Vendor,
                                }
                        };

                        // The new configuration is tied to this tender by object type, id and
                        // sub-type, with a scheduler trigger and the tender reminder event type;
                        // DURATION takes the reminder days.
                        oCNotifications.CreateNotificationConfiguration(new NotificationConfiguration()
                        {
                            PROCESS_ID = 1,
                            notificationSettings = new NotificationSettings()
                            {
                                OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                OBJECT_TYPE = (int)CEnumerator.Objects.TENDER,
                                OBJECT_ID = iTenderID,
                                OBJECT_SUB_TYPE = (int)CEnumerator.Modules.TENDER,
                                DESCRIPTION = "Tender submission reminder mail",
                                DURATION = oDraftTender.tenderSettings.REMINDER_MAIL_DAYS.Value,
                                MAIL_TEMPLATE_ID = oDraftTender.tenderSettings.REMINDER_TEMPLATE_ID,
                                NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEventType.TenderReminderMail,
                                NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.AutoMailTypes.Scheduler,
                            },
                            notificationActioneeTypes = oRecipients,
                        });
                    }
                }
                else
                {
                    // No settings were supplied, so the order's own settings are read through
                    // Order query 1, narrowed to the listed columns, and copied to the tender.
                    dsTender = new DataSet();
                    sParameters = new List<string> { oDraftTender.tenderDetails.ORDER_ID.ToString() };
                    // Several order columns carry a TENDER_ prefix (for example
                    // TENDER_RECOMMENDATION_MANDATORY, TENDER_REMINDER_MAIL_DAYS) and are written
                    // to the unprefixed tender settings columns below.
                    dsTender = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 1, sParameters), "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL,BID_INVITATION_MANDATORY,TENDER_RECOMMENDATION_MANDATORY,TENDER_REMINDER_MAIL_REQUIRED,TENDER_REMINDER_MAIL_DAYS,PROJECT_INFORMATION\r\n                        ,BIDDING_INSTRUCTION,BID_RECEIPT_ACKNOWLEDGEMENT,BID_SUBMISSION_REPLY_TEMPLATE_ID,TENDER_INVITATION_TEMPLATE_ID,TENDER_PUBLISHING_TEMPLATE_ID\r\n                        ,TENDER_REPUBLISHING_TEMPLATE_ID,TENDER_REMINDER_TEMPLATE_ID,TENDER_CLOSURE_TEMPLATE_ID,TENDER_OBSOLETE_TEMPLATE_ID,TENDER_PO_ISSUED_TEMPLATE_ID\r\n                        ,BID_EVAL_OTP_EXPIRY_DUR_MIN"), false);

                    // With no order row, every int local keeps -1 and every text local stays
                    // empty, and those values flow into the settings statement.
                    if (dsTender != null && dsTender.Tables.Count > 0 && dsTender.Tables[0].Rows.Count > 0)
                    {
                        // int.TryParse writes 0 when a column is empty or DBNull, so a present row
                        // turns an unset column into 0 rather than -1.
                        int.TryParse(dsTender.Tables[0].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"].ToString(), out iAllowVendorToChange);
                        int.TryParse(dsTender.Tables[0].Rows[0]["BID_INVITATION_MANDATORY"].ToString(), out iBidInvitationMandatory);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"].ToString(), out iRecommendationMandatory);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"].ToString(), out iReminderMailRequired);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_REMINDER_MAIL_DAYS"].ToString(), out iReminderMailDays);
                        sBiddingInstruction = dsTender.Tables[0].Rows[0]["BIDDING_INSTRUCTION"].ToString();
                        sBidReceiptAcknowledgement = dsTender.Tables[0].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"].ToString();
                        int.TryParse(dsTender.Tables[0].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"].ToString(), out iBidSubmissionReplyTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"].ToString(), out iInvitationTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"].ToString(), out iPublishingTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"].ToString(), out iRePublishingTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"].ToString(), out iReminderTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"].ToString(), out iClosureTemplateID);
                        sProjectInformation = dsTender.Tables[0].Rows[0]["PROJECT_INFORMATION"].ToString();
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"].ToString(), out iObsoleteTemplateId);
                        int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"].ToString(), out iPOIssuedTemplateID);
                        int.TryParse(dsTender.Tables[0].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"].ToString(), out iBidOTPExpiryDur);
                    }

                    // RATE_SPLITUP_REQUIRED, TAX_FOR_ITEM, the two session auto-close/extend flags
                    // and INVITATION_EXPIRE_ON are not copied from the order, so this statement
                    // does not set them.
                    dsParameters = new DataSet();
                    CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // The four flags are written unconditionally; with no order row they are
                    // written as -1, and with a DBNull column as 0.
                    CSQLManager.MakeParm(ref dsParameters, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", CEnumerator.DBManager.DataTypes.TinyInt, iAllowVendorToChange.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    CSQLManager.MakeParm(ref dsParameters, "BID_INVITATION_MANDATORY", CEnumerator.DBManager.DataTypes.TinyInt, iBidInvitationMandatory.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    CSQLManager.MakeParm(ref dsParameters, "RECOMMENDATION_MANDATORY", CEnumerator.DBManager.DataTypes.TinyInt, iRecommendationMandatory.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    CSQLManager.MakeParm(ref dsParameters, "REMINDER_MAIL_REQUIRED", CEnumerator.DBManager.DataTypes.TinyInt, iReminderMailRequired.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // Reminder days and every template id are only written when above 0, so both
                    // the -1 default and a parsed 0 are left out of the statement.
                    if (iReminderMailDays > 0)
                        CSQLManager.MakeParm(ref dsParameters, "REMINDER_MAIL_DAYS", CEnumerator.DBManager.DataTypes.TinyInt, iReminderMailDays.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    // The three text settings are always written, as an empty string when the
                    // order has none.
                    CSQLManager.MakeParm(ref dsParameters, "PROJECT_INFORMATION", CEnumerator.DBManager.DataTypes.NVarChar, sProjectInformation, CEnumerator.DBManager.DBOperators.NormalOperator);
                    CSQLManager.MakeParm(ref dsParameters, "BIDDING_INSTRUCTION", CEnumerator.DBManager.DataTypes.NVarChar, sBiddingInstruction.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    CSQLManager.MakeParm(ref dsParameters, "BID_RECEIPT_ACKNOWLEDGEMENT", CEnumerator.DBManager.DataTypes.NVarChar, sBidReceiptAcknowledgement, CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iBidSubmissionReplyTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "BID_SUBMISSION_REPLY_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iBidSubmissionReplyTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iInvitationTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "INVITATION_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iInvitationTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iPublishingTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "PUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iPublishingTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iRePublishingTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "REPUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iRePublishingTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iReminderTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "REMINDER_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iReminderTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iClosureTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "CLOSURE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iClosureTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iObsoleteTemplateId > 0)
                        CSQLManager.MakeParm(ref dsParameters, "OBSOLETE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iObsoleteTemplateId.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iPOIssuedTemplateID > 0)
                        CSQLManager.MakeParm(ref dsParameters, "PO_ISSUED_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TinyInt, iPOIssuedTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                    if (iBidOTPExpiryDur > 0)
                        CSQLManager.MakeParm(ref dsParameters, "BID_EVAL_OTP_EXPIRY_DUR_MIN", CEnumerator.DBManager.DataTypes.TinyInt, iBidOTPExpiryDur.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                    // Same table as the supplied-settings branch, but built entirely from order
                    // values.
                    sSQLList.Add(CSQLManager.GetSQL("TENDER_SETTINGS", dsParameters));
                    oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, 0, CEnumerator.Objects.NONE, -1, -1, "TENDER_SETTINGS", "TENDER_ID", "", dsParameters, "", false);

                    // Same edit decision as for supplied settings, but using order values where
                    // "present" means above 0; for example days 3 and template 0 edits the
                    // configuration to duration 3 and template 0.
                    if (iNotificationId > 0 && (iReminderMailDays > 0 || iReminderTemplateID > 0))
                    {
                        int? iDuration = null;

                        if (iReminderMailDays > 0 && iReminderMailDays != Int32.MinValue)
                            iDuration = iReminderMailDays;

                        // MAIL_TEMPLATE_ID receives the order's template id as read, which can be
                        // 0 or -1 when the order has none.
                        oCNotifications.UpdateNotificationConfiguration(new NotificationConfiguration()
                        {
                            PROCESS_ID = 1,
                            notificationSettings = new NotificationSettings()
                            {
                                NOTIFICATION_ID = iNotificationId,
                                OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Edit,
                                DURATION = iDuration,
                                MAIL_TEMPLATE_ID = iReminderTemplateID,
                                NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEventType.TenderReminderMail,
                                NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.AutoMailTypes.Scheduler,
                            }
                        });
                    }
                    else if (iNotificationId < 1 && iReminderMailDays > 0)
                    {
                        List<NotificationActioneeType> oRecipients = new List<NotificationActioneeType>()
                        {
                                new NotificationActioneeType()
                                {
                                    OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                    ACTIONEE_TYPE = (int)CEnumerator.ActioneeType.Vendor,
                                }
                        };

                        // Mirrors the create call for supplied settings, with duration and
                        // template taken from the order values.
                        oCNotifications.CreateNotificationConfiguration(new NotificationConfiguration()
                        {
                            PROCESS_ID = 1,
                            notificationSettings = new NotificationSettings()
                            {
                                OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                OBJECT_TYPE = (int)CEnumerator.Objects.TENDER,
                                OBJECT_ID = iTenderID,
                                OBJECT_SUB_TYPE = (int)CEnumerator.Modules.TENDER,
                                DESCRIPTION = "Tender submission reminder mail",
                                DURATION = iReminderMailDays,
                                MAIL_TEMPLATE_ID = iReminderTemplateID,
                                NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEventType.TenderReminderMail,
                                NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.AutoMailTypes.Scheduler,
                            },
                            notificationActioneeTypes = oRecipients,
                        });
                    }
                }

                if (oDraftTender.tenderDetails != null)
                {
                    // Only a null start date skips the reverse-bid configuration; unlike the
                    // BID_START_DATE header parameter, a DateTime.MinValue value still enters this
                    // block.
                    var dtBidStartDate = oDraftTender.tenderDetails.BID_START_DATE;
                    if (dtBidStartDate != null)
                    {
                        // Reset so the id found by the reminder lookup above cannot be mistaken
                        // for a reverse-bid configuration if this lookup sets nothing.
                        iNotificationId = -1;
                        dsGetData = new DataSet();

                        // Parameter 1 - Object Type
                        CSQLManager.MakeParm(ref dsGetData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.Objects.TENDER).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                        // Parameter 2 - Object Id
                        CSQLManager.MakeParm(ref dsGetData, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                        // Parameter 3 - Triggering Type
                        CSQLManager.MakeParm(ref dsGetData, "NOTIFICATION_TRIGGERING_TYPE", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.AutoMailTypes.Scheduler).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                        // The extra event-type filter makes this lookup match only a
                        // ReverseBidStarted configuration, not the reminder configuration found
                        // earlier for the same tender and trigger type.
                        CSQLManager.MakeParm(ref dsGetData, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.TinyInt, ((int)CEnumerator.NotificationEventType.ReverseBidStarted).ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                        // Getting Notification Configuration related to this object by triggering type and parameter.
                        oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "NOTIFICATION_ID", ref iNotificationId, dsGetData);

                        // A reverse-bid configuration is created only when none exists, and an
                        // existing one is left unchanged.
                        if (iNotificationId < 1)
                        {
                            int iReverseBidInt = -1;
                            // The scheduler interval is read from system configuration without
                            // filter parameters.
                            oDBManager.GetFieldValue("SYS_CONFIG", "SCHEDULER_INTERVAL", ref iReverseBidInt, null);

                            // A positive interval is multiplied by 60, for example 5 becomes 300;
                            // zero, negative or an unread value falls back to 60.
                            if (iReverseBidInt > 0)
                            {
                                iReverseBidInt = iReverseBidInt * 60;
                            }
                            else
                            {
                                iReverseBidInt = 60;
                            }

                            List<NotificationActioneeType> oRecipients = new List<NotificationActioneeType>()
                             {
                                new NotificationActioneeType()
                                {
                                    OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                    ACTIONEE_TYPE = (int)CEnumerator.ActioneeType.Vendor,
                                }
                             };

                            // Unlike the reminder configuration, no mail template id is set here;
                            // the duration is the derived interval value.
                            oCNotifications.CreateNotificationConfiguration(new NotificationConfiguration()
                            {
                                PROCESS_ID = 1,
                                notificationSettings = new NotificationSettings()
                                {
                                    OPERATION_ID = (int)CDataConfigMaster.ConfigOperations.Add,
                                    OBJECT_TYPE = (int)CEnumerator.Objects.TENDER,
                                    OBJECT_ID = iTenderID,
                                    OBJECT_SUB_TYPE = (int)CEnumerator.Modules.TENDER,
                                    DESCRIPTION = "Reverse Bid starting Reminder mail",
                                    DURATION = iReverseBidInt,
                                    NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEventType.ReverseBidStarted,
                                    NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.AutoMailTypes.Scheduler,
                                },
                                notificationActioneeTypes = oRecipients,
                            });
                        }
                    }
                }

                //To Update Tender Specialisation table
                if (oDraftTender.tenderSpecialisation != null && oDraftTender.tenderSpecialisation.Count > 0)
                {
                    // One insert per entry with no duplicate check, so a specialisation listed
                    // twice produces two statements; SPECIALISATION_ID is read through .Value, so
                    // an entry without one throws and ends in the catch.
                    for (int i = 0; i < oDraftTender.tenderSpecialisation.Count; i++)
                    {
                        dsParameters = new DataSet();
                        CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                        CSQLManager.MakeParm(ref dsParameters, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderSpecialisation[i].SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);

                        sSQLList.Add(CSQLManager.GetSQL("TENDER_SPECIALISATION", dsParameters));
                        // The audit entry is tagged with the SPECIALISATION field name so it can
                        // be told apart from the header and settings entries for the same tender.
                        oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, (int)CEnumerator.Tender.FieldsName.SPECIALISATION, CEnumerator.Objects.NONE, -1, -1, "TENDER_SPECIALISATION", "TENDER_ID", "", dsParameters, "", false);
                    }
                }
                //To Update Tender Location table
                if (oDraftTender.tenderLocation != null && oDraftTender.tenderLocation.Count > 0)
                {
                    // Same pattern as specialisations: one insert and one LOCATION-tagged audit
                    // entry per entry, in list order.
                    for (int i = 0; i < oDraftTender.tenderLocation.Count; i++)
                    {
                        dsParameters = new DataSet();
                        CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                        CSQLManager.MakeParm(ref dsParameters, "LOCATION_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderLocation[i].LOCATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                        sSQLList.Add(CSQLManager.GetSQL("TENDER_LOCATION", dsParameters));
                        oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, (int)CEnumerator.Tender.FieldsName.LOCATION, CEnumerator.Objects.NONE, -1, -1, "TENDER_LOCATION", "TENDER_ID", "", dsParameters, "", false);
                    }
                }
                //To Update Tender Internal Distribution List

                if (oDraftTender.tenderInternalDistribtionList != null && oDraftTender.tenderInternalDistribtionList.Count > 0)
                {
                    // A null list and an empty list are handled alike: neither is inserted from
                    // the input, and both fall through to copying the order's list below.
                    for (int i = 0; i < oDraftTender.tenderInternalDistribtionList.Count; i++)
                    {
                        dsParameters = new DataSet();
                        CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                        // USER_ID is read through .Value, so an entry without a user id throws and
                        // ends in the catch.
                        CSQLManager.MakeParm(ref dsParameters, "USER_ID", CEnumerator.DBManager.DataTypes.TinyInt, oDraftTender.tenderInternalDistribtionList[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                        sSQLList.Add(CSQLManager.GetSQL("TENDER_INT_DISTRIBUTION_LIST", dsParameters));
                        oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, (int)CEnumerator.Tender.FieldsName.TENDER_INTERNAL_DISTRIBUTION, CEnumerator.Objects.NONE, -1, -1, "TENDER_INT_DISTRIBUTION_LIST", "TENDER_ID", "", dsParameters, "", false);
                    }
                }
                else
                {
                    dsTender = new DataSet();
                    sParameters = new List<string> { oDraftTender.tenderDetails.ORDER_ID.ToString() };
                    // Order query 276 is run with the order id, and each returned row's USER_ID is
                    // copied onto this tender's internal distribution list.
                    dsInternalList = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Order, 276, sParameters), false);
                    if (dsInternalList != null && dsInternalList.Tables.Count > 0 && dsInternalList.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < dsInternalList.Tables[0].Rows.Count; j++)
                        {
                            // A USER_ID that does not parse becomes 0, and a row with user id 0 is
                            // still queued.
                            int.TryParse(dsInternalList.Tables[0].Rows[j]["USER_ID"].ToString(), out iUserId);
                            dsParameters = new DataSet();
                            CSQLManager.MakeParm(ref dsParameters, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                            CSQLManager.MakeParm(ref dsParameters, "USER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iUserId.ToString(), CEnumerator.DBManager.DBOperators.NormalOperator);
                            sSQLList.Add(CSQLManager.GetSQL("TENDER_INT_DISTRIBUTION_LIST", dsParameters));
                            // The audit entry uses the same TENDER_INTERNAL_DISTRIBUTION field tag
                            // as when the list comes from the input.
                            oTool.AuditChange(oluList, CEnumerator.Objects.TENDER, iTenderID, 0, (int)CEnumerator.Tender.FieldsName.TENDER_INTERNAL_DISTRIBUTION, CEnumerator.Objects.NONE, -1, -1, "TENDER_INT_DISTRIBUTION_LIST", "TENDER_ID", "", dsParameters, "", false);
                        }
                    }
                }

                // The header statement is always queued, so this condition holds whenever
                // execution reaches it.
                if (sSQLList.Count > 0)
                {
                    // If this call fails, the method returns Failed and the steps below do not
                    // run.
                    if (oDBManager.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Successful)
                    {
                        // Set TenderId for notification setting update.
                        oDraftTender.tenderDetails.TENDER_ID = iTenderID;
                        // Writing the id back onto the input object lets the caller read the new
                        // tender id after a successful save.
                        enRetCode = CEnumerator.ReturnCode.Successful;
                    }
                    else
                    {
                        return enRetCode;
                    }
                }

                // The remaining child lists are saved through separate Manage calls only after the
                // main batch has been executed; each of them that returns Failed ends the method
                // with Failed while the rows already written stay in place.
                if (oDraftTender.tenderAttachment != null && oDraftTender.tenderAttachment.Count > 0)
                {
                    // Only the first attachment entry is given the new tender id before the whole
                    // list is passed to ManageTenderAttachments.
                    oDraftTender.tenderAttachment[0].TENDER_ID = iTenderID;
                    if (ManageTenderAttachments(oDraftTender.tenderAttachment) == CEnumerator.ReturnCode.Failed)
                    {
                        enRetCode = CEnumerator.ReturnCode.Failed;
                        return enRetCode;
                    }
                }

                if (oDraftTender.tenderBOQ != null && oDraftTender.tenderBOQ.Count > 0)
                {
                    // As with attachments, only the first BOQ entry receives the tender id before
                    // the list is handed to ManageBOQ.
                    oDraftTender.tenderBOQ[0].TENDER_ID = iTenderID;
                    if (ManageBOQ(oDraftTender.tenderBOQ) == CEnumerator.ReturnCode.Failed)
                    {
                        enRetCode = CEnumerator.ReturnCode.Failed;
                        return enRetCode;
                    }

                    sParameters = new List<String>();
                    var sBOQlst = new List<string>();
                    sParameters.Add(iTenderID.ToString());
                    // After the BOQ is saved, Tender query 1025 is built with the tender id and
                    // executed as its own one-statement batch.
                    sBOQlst.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1025, sParameters));

                    if (sBOQlst.Count > 0)
                    {
                        // Only success changes the return code here; if this execute does not
                        // succeed, enRetCode keeps its current value and processing continues.
                        if (oDBManager.ExecuteSQL(sBOQlst) == CEnumerator.ReturnCode.Successful)
                        {
                            enRetCode = CEnumerator.ReturnCode.Successful;
                        }
                    }
                }

                if (oDraftTender.tenderVendor != null && oDraftTender.tenderVendor.Count > 0)
                {
                    // Only the first vendor entry is given the tender id before ManageVendor
                    // receives the list.
                    oDraftTender.tenderVendor[0].TENDER_ID = iTenderID;
                    if (ManageVendor(oDraftTender.tenderVendor) == CEnumerator.ReturnCode.Failed)
                    {
                        enRetCode = CEnumerator.ReturnCode.Failed;
                        return enRetCode;
                    }
                }

                if (oDraftTender.tenderManagementTeam != null && oDraftTender.tenderManagementTeam.Count > 0)
                {
                    // The management team list is passed on as received; a Failed result ends the
                    // method with Failed.
                    if (ManageTenderManagementTeam(oDraftTender.tenderManagementTeam) == CEnumerator.ReturnCode.Failed)
                    {
                        enRetCode = CEnumerator.ReturnCode.Failed;
                        return enRetCode;
                    }
                }

                if (oDraftTender.tenderBidEvaluators != null && oDraftTender.tenderBidEvaluators.Count > 0)
                {
                    // Bid evaluators follow the same rule: processed only when the list has
                    // entries, and Failed ends the method with Failed.
                    if (ManageTenderBidEvaluators(oDraftTender.tenderBidEvaluators) == CEnumerator.ReturnCode.Failed)
                    {
                        enRetCode = CEnumerator.ReturnCode.Failed;
                        return enRetCode;
                    }
                }

                // The accumulated audit entries are written, and the reference number's generation
                // status updated, only when a reference number was supplied.
                if (oDraftTender.tenderDetails.TENDER_REF_NO != null)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(oluList);
                    CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
                    // CATEGORY 1 marks the number as used by a TENDER object and CATEGORY 2 by a
                    // CONTRACTOR object; any other category skips the update.
                    if (oDraftTender.tenderDetails.CATEGORY == 1)
                    {
                        if (oNumberGenerator.UpdateNumberGenerationStatus(oDraftTender.tenderDetails.TENDER_REF_NO, (int)CEnumerator.Objects.TENDER, iTenderID) != CEnumerator.ReturnCode.Successful)
                        {
                            // A failed status update does not stop the method; it downgrades the
                            // result to Warning, which the check below preserves.
                            enRetCode = CEnumerator.ReturnCode.Warning;
                        }
                    }
                    else if (oDraftTender.tenderDetails.CATEGORY == 2)
                    {
                        if (oNumberGenerator.UpdateNumberGenerationStatus(oDraftTender.tenderDetails.TENDER_REF_NO, (int)CEnumerator.Objects.CONTRACTOR, iTenderID) != CEnumerator.ReturnCode.Successful)
                        {
                            enRetCode = CEnumerator.ReturnCode.Warning;
                        }
                    }
                }

                // Any result other than Warning becomes Successful here, so reaching this point
                // means either Successful or Warning.
                if (enRetCode != CEnumerator.ReturnCode.Warning)
                    enRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text goes into the module message. The method then returns
                // Failed.
                enRetCode = CEnumerator.ReturnCode.Failed;
                sParameters = new List<string>();
                sParameters.Add(ex.Message);
                // Message 1 of the Tender module is reported with the exception message as its
                // only parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, sParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined);
            }
            finally
            {
                // Runs on every exit path, including early returns and the catch, so each recorded
                // entry diagnosis has a matching exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                sSQLList = null;
                oTool = null;
                sParameters = null;
            }

            // Returns Failed, Warning or Successful: Failed from validation, execute, Manage or
            // exception paths, Warning from the number-generation update, Successful otherwise.
            return enRetCode;
        }
    }
}
