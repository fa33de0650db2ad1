/*
 * Saves a tender's settings along with the reminder notification and the internal distribution
 * list that go with them. Only the settings fields the caller actually sent become column
 * assignments in one update statement. That statement, and one statement per distribution-list
 * removal or addition, is queued in a single list and run together by one ExecuteSQL call at the
 * end. Each queued change is also recorded through AuditChange against the tender's revision
 * number. The reminder notification is looked up and then updated or created through
 * CNotifications before the queued SQL runs, not as part of that batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;

namespace PelvaNix {
    public partial class CTender {

        /// <summary>
        /// Returns SUCCESS only when the final batch reports SUCCESS. A null argument, a failed
        /// validation or a caught exception all leave the initial ERROR_OCCURED in place. Because
        /// the early returns sit inside the try, the finally block still logs METHOD_END on those
        /// paths.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateTenderSettings(Wrench_DataContract.Tender.Tender oUpdateTenderSettings)
        {
            // Starts pessimistic, so any exit that does not reach the successful ExecuteSQL check
            // returns ERROR_OCCURED.
            Wrench_Shared.CEnumerator.ReturnCode UpdateTenderSettingsResult = Wrench_Shared.CEnumerator.ReturnCode.ERROR_OCCURED;

            Wrench_Utilities.CDiagnostics Diag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager DBManager = null;

            List<string> lstMsgParam = null;
            List<string> arrAuditArray = null;
            Wrench_Utilities.CTools oTools = null;

            // Stays -1 when the settings carry no TENDER_ID, and that -1 is then used in every
            // query, statement and audit call below.
            int nTenderId = -1;
            int nRevId = -1;

            DataSet dtParam = null;
            List<string> oParamList = null;
            string sSetStatement = string.Empty;

            List<Wrench_DataContract.Tender.TenderInternalDistribtionList> lstAddedUsers = null;
            List<Wrench_DataContract.Tender.TenderInternalDistribtionList> lstRemovedUsers = null;
            DataSet dtRevParam = new DataSet();

            DataSet dtNotifyParam = null;
            int nNotificationId = -1;
            CNotifications oNotifyObj = new CNotifications(ref moBaton);

            List<Wrench_DataContract.Utilities.LogDetails> lstLogDetailsObj = new List<Wrench_DataContract.Utilities.LogDetails>();

            try
            {
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_START);

                DBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                if (oUpdateTenderSettings == null)
                {
                    // Posts TENDER message 2 to moBaton before returning, so the caller sees why
                    // nothing was saved.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.ERROR_OCCURED, null);
                    return UpdateTenderSettingsResult;
                }

                // On failure no message is added here and nothing has been queued or changed yet.
                if (ValidateUpdateTenderSettings(oUpdateTenderSettings) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return UpdateTenderSettingsResult;
                }

                Wrench_DataContract.Tender.TenderSettings oSettings = oUpdateTenderSettings.tenderSettings;

                if (oSettings.TENDER_ID.HasValue)
                {
                    nTenderId = oSettings.TENDER_ID.Value;
                }

                dtRevParam = new DataSet();
                CSQLManager.MakeParm(ref dtRevParam, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, nTenderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                // Reads the tender's INT_REV_NO from TENDER_DTL. Every AuditChange call below uses
                // this revision number.
                DBManager.GetFieldValue<int>("TENDER_DTL", "INT_REV_NO", ref nRevId, dtRevParam);

                arrAuditArray = new List<string>();
                dtParam = new DataSet();

                // Each nullable setting is added as a column parameter only when it has a value,
                // and each text field only when it is non-empty. An omitted field is therefore
                // left untouched in storage rather than cleared. A REMINDER_MAIL_DAYS of
                // int.MinValue still passes the HasValue check and is written as a column here.
                if (oSettings.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.BID_INVITATION_MANDATORY.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "BID_INVITATION_MANDATORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.BID_INVITATION_MANDATORY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.RECOMMENDATION_MANDATORY.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "RECOMMENDATION_MANDATORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.RECOMMENDATION_MANDATORY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.REMINDER_MAIL_REQUIRED.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "REMINDER_MAIL_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.REMINDER_MAIL_REQUIRED.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.REMINDER_MAIL_DAYS.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "REMINDER_MAIL_DAYS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.REMINDER_MAIL_DAYS.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (!string.IsNullOrEmpty(oSettings.PROJECT_INFORMATION))
                    CSQLManager.MakeParm(ref dtParam, "PROJECT_INFORMATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oSettings.PROJECT_INFORMATION.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (!string.IsNullOrEmpty(oSettings.BIDDING_INSTRUCTION))
                    CSQLManager.MakeParm(ref dtParam, "BIDDING_INSTRUCTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oSettings.BIDDING_INSTRUCTION.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (!string.IsNullOrEmpty(oSettings.BID_RECEIPT_ACKNOWLEDGEMENT))
                    CSQLManager.MakeParm(ref dtParam, "BID_RECEIPT_ACKNOWLEDGEMENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oSettings.BID_RECEIPT_ACKNOWLEDGEMENT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.BID_SUBMISSION_REPLY_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "BID_SUBMISSION_REPLY_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.BID_SUBMISSION_REPLY_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.INVITATION_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "INVITATION_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.INVITATION_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.PUBLISHING_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "PUBLISHING_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.PUBLISHING_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.REPUBLISHING_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "REPUBLISHING_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.REPUBLISHING_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.REMINDER_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "REMINDER_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.REMINDER_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.CLOSURE_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "CLOSURE_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.CLOSURE_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.OBSOLETE_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "OBSOLETE_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.OBSOLETE_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.PO_ISSUED_TEMPLATE_ID.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "PO_ISSUED_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.PO_ISSUED_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.RATE_SPLITUP_REQUIRED.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "RATE_SPLITUP_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.RATE_SPLITUP_REQUIRED.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.TAX_FOR_ITEM.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "TAX_FOR_ITEM", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.TAX_FOR_ITEM.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.BID_EVAL_OTP_EXPIRY_DUR_MIN.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "BID_EVAL_OTP_EXPIRY_DUR_MIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oSettings.BID_EVAL_OTP_EXPIRY_DUR_MIN.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                if (oSettings.INVITATION_EXPIRE_ON.HasValue)
                    CSQLManager.MakeParm(ref dtParam, "INVITATION_EXPIRE_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oSettings.INVITATION_EXPIRE_ON.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                // The client time zone is passed along with the collected parameters, which
                // include the DATETIME value when INVITATION_EXPIRE_ON was sent.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dtParam);

                oParamList = new List<string>();
                // The order matters for statement 1005: the SET text goes first and the tender id
                // second.
                oParamList.Add(sSetStatement);
                oParamList.Add(nTenderId.ToString());
                // The settings statement is always queued, so the list is never empty by the time
                // the batch check is reached.
                arrAuditArray.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1005, oParamList));

                // Audits the same parameter set against TENDER_SETTINGS keyed by TENDER_ID, so the
                // audit mirrors exactly the columns being updated.
                oTools.AuditChange(lstLogDetailsObj, Wrench_Shared.CEnumerator.Objects.TENDER, nTenderId, nRevId, 1, Wrench_Shared.CEnumerator.Objects.NONE, -1, -1, "TENDER_SETTINGS", "TENDER_ID", "", dtParam, "", false);

                //---Reminder mail notification
                dtNotifyParam = new DataSet();
                // Looks up the tender's existing notification with triggering type 1, the same
                // triggering type given to the updated or created configuration below.
                CSQLManager.MakeParm(ref dtNotifyParam, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, ((int)Wrench_Shared.CEnumerator.Objects.TENDER).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dtNotifyParam, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, nTenderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dtNotifyParam, "NOTIFICATION_TRIGGERING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, 1.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                DBManager.GetFieldValue<int>("NOTIFICATION_CONFIG", "NOTIFICATION_ID", ref nNotificationId, dtNotifyParam);

                // An existing reminder notification is updated when either the day count or the
                // template was sent; a template not sent is left as it is.
                if (nNotificationId > 0 && (oSettings.REMINDER_MAIL_DAYS.HasValue || oSettings.REMINDER_TEMPLATE_ID.HasValue))
                {
                    int? nDuration = null;
                    // For example, REMINDER_MAIL_DAYS = int.MinValue with REMINDER_TEMPLATE_ID = 7
                    // still takes this branch. The update is then sent with DURATION null and
                    // MAIL_TEMPLATE_ID 7.
                    if (oSettings.REMINDER_MAIL_DAYS.HasValue && oSettings.REMINDER_MAIL_DAYS.Value != int.MinValue)
                    {
                        nDuration = oSettings.REMINDER_MAIL_DAYS;
                    }

                    Wrench_DataContract.Notifications.NotificationConfiguration oNotificationConfig = new Wrench_DataContract.Notifications.NotificationConfiguration();
                    ((Wrench_DataContract.Utilities.ProcessRequest)oNotificationConfig).PROCESS_ID = 1;

                    Wrench_DataContract.Notifications.NotificationSettings oNotificationSettings = new Wrench_DataContract.Notifications.NotificationSettings();
                    oNotificationSettings.NOTIFICATION_ID = nNotificationId;
                    // Operation 2 on the found NOTIFICATION_ID targets the existing configuration.
                    // Operation 1 in the other branch creates a new one.
                    oNotificationSettings.OPERATION_ID = 2;
                    oNotificationSettings.DURATION = nDuration;
                    oNotificationSettings.MAIL_TEMPLATE_ID = oSettings.REMINDER_TEMPLATE_ID;
                    oNotificationSettings.NOTIFICATION_EVENT_TYPE = 4;
                    oNotificationSettings.NOTIFICATION_TRIGGERING_TYPE = 1;

                    oNotificationConfig.notificationSettings = oNotificationSettings;
                    // Called directly rather than queued, so this change is issued whether or not
                    // the batch below succeeds.
                    oNotifyObj.UpdateNotificationConfiguration(oNotificationConfig);
                }
                else if (nNotificationId < 1 && oSettings.REMINDER_MAIL_DAYS.HasValue && oSettings.REMINDER_MAIL_DAYS.Value != int.MinValue)
                {
                    List<Wrench_DataContract.Notifications.NotificationActioneeType> lstActioneeTypes = new List<Wrench_DataContract.Notifications.NotificationActioneeType>();
                    // The new configuration carries one actionee entry with operation 1 and
                    // actionee type 2.
                    lstActioneeTypes.Add(new Wrench_DataContract.Notifications.NotificationActioneeType() { OPERATION_ID = 1, ACTIONEE_TYPE = 2 });

                    Wrench_DataContract.Notifications.NotificationConfiguration oNotificationConfig = new Wrench_DataContract.Notifications.NotificationConfiguration();
                    ((Wrench_DataContract.Utilities.ProcessRequest)oNotificationConfig).PROCESS_ID = 1;

                    Wrench_DataContract.Notifications.NotificationSettings oNotificationSettings = new Wrench_DataContract.Notifications.NotificationSettings();
                    oNotificationSettings.OPERATION_ID = 1;
                    oNotificationSettings.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.Objects.TENDER;
                    oNotificationSettings.OBJECT_ID = nTenderId;
                    oNotificationSettings.OBJECT_SUB_TYPE = 85;
                    oNotificationSettings.DESCRIPTION = "Tender submission reminder mail";
                    // The int.MinValue check in the condition above guarantees a real day count
                    // here. For example, 5 days becomes a DURATION of 5.
                    oNotificationSettings.DURATION = (decimal)oSettings.REMINDER_MAIL_DAYS.Value;
                    oNotificationSettings.MAIL_TEMPLATE_ID = oSettings.REMINDER_TEMPLATE_ID;
                    oNotificationSettings.NOTIFICATION_EVENT_TYPE = 4;
                    oNotificationSettings.NOTIFICATION_TRIGGERING_TYPE = 1;

                    oNotificationConfig.notificationSettings = oNotificationSettings;
                    oNotificationConfig.notificationActioneeTypes = lstActioneeTypes;
                    oNotifyObj.CreateNotificationConfiguration(oNotificationConfig);
                }

                //---Internal distribution list
                if (oUpdateTenderSettings.tenderInternalDistribtionList != null && oUpdateTenderSettings.tenderInternalDistribtionList.Count > 0)
                {
                    // Entries with OPERATION_ID 16 are removals and entries with 15 are additions.
                    // Entries with any other operation id are ignored.
                    lstRemovedUsers = oUpdateTenderSettings.tenderInternalDistribtionList.Where(x => x.OPERATION_ID == 16).ToList();
                    if (lstRemovedUsers != null && lstRemovedUsers.Count > 0)
                    {
                        // Removals are queued ahead of additions, so a user listed under both has
                        // the delete statement placed before the insert in the batch.
                        for (int nIndex = 0; nIndex < lstRemovedUsers.Count; nIndex++)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(nTenderId.ToString());
                            // A removal or addition entry with a null USER_ID throws here. The
                            // catch block then reports it, and the batch is never executed,
                            // although any notification change made above has already been issued.
                            oParamList.Add(lstRemovedUsers[nIndex].USER_ID.Value.ToString());
                            arrAuditArray.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 2014, oParamList));

                            // Audited with operation 16 and a textual filter on TENDER_ID and
                            // USER_ID. No parameter set is passed, since a removal has no column
                            // values.
                            oTools.AuditChange(lstLogDetailsObj, Wrench_Shared.CEnumerator.Objects.TENDER, nTenderId, nRevId, 1, Wrench_Shared.CEnumerator.Objects.NONE, -1, 16, "TENDER_INT_DISTRIBUTION_LIST", "", "TENDER_ID = " + nTenderId.ToString() + " AND USER_ID = " + lstRemovedUsers[nIndex].USER_ID.Value.ToString(), null, "", false);
                        }
                    }

                    lstAddedUsers = oUpdateTenderSettings.tenderInternalDistribtionList.Where(x => x.OPERATION_ID == 15).ToList();
                    if (lstAddedUsers != null && lstAddedUsers.Count > 0)
                    {
                        for (int nIndex = 0; nIndex < lstAddedUsers.Count; nIndex++)
                        {
                            // A fresh parameter set is built per user, so each insert statement
                            // contains only that user's TENDER_ID and USER_ID pair.
                            dtParam = new DataSet();
                            CSQLManager.MakeParm(ref dtParam, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, nTenderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref dtParam, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, lstAddedUsers[nIndex].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            // Unlike removals, which use numbered statement 2014, additions use
                            // the overload that takes a table name and parameter set.
                            arrAuditArray.Add(CSQLManager.GetSQL("TENDER_INT_DISTRIBUTION_LIST", dtParam));

                            oTools.AuditChange(lstLogDetailsObj, Wrench_Shared.CEnumerator.Objects.TENDER, nTenderId, nRevId, 1, Wrench_Shared.CEnumerator.Objects.NONE, -1, 15, "TENDER_INT_DISTRIBUTION_LIST", "", "TENDER_ID = " + nTenderId.ToString() + " AND USER_ID = " + lstAddedUsers[nIndex].USER_ID.Value.ToString(), null, "", false);
                        }
                    }
                }

                // All queued statements run in one ExecuteSQL call. Since the settings statement
                // is always present, the outcome rests on that call's return code.
                if (arrAuditArray.Count > 0 && DBManager.ExecuteSQL(arrAuditArray) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    UpdateTenderSettingsResult = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                lstMsgParam = new List<string>();
                lstMsgParam.Add(ex.Message);
                // Any exception's text is passed as the parameter of TENDER message 1, and the
                // result stays ERROR_OCCURED.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, lstMsgParam, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.ERROR_OCCURED, null);
            }
            finally
            {
                // METHOD_END is logged on every exit path, including the early returns, because
                // they all pass through this block.
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_END);

                // Clearing these locals only releases references and does not affect the returned
                // code.
                Diag = null;
                DBManager = null;
                arrAuditArray = null;
                oTools = null;
                lstMsgParam = null;
                dtParam = null;
                oParamList = null;
                lstAddedUsers = null;
                lstRemovedUsers = null;
                dtRevParam = null;
            }

            return UpdateTenderSettingsResult;
        }
    }
}
