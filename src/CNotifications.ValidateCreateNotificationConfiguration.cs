/*
 * Checks a notification configuration before it is created. It returns Successful only when every
 * check passes; otherwise it returns Failed and adds the reason as a message on the shared baton.
 * The checks run in a fixed order and stop at the first failure: generic input validation, the
 * event and triggering types, the optional mail template, the object type with its order sub types
 * and view access, then the resources, the more-info entries and the actionee types. The object
 * checks set a module name that the actionee check reads later, so that order has to stay. Each
 * existence check builds a fresh parameter DataSet and counts matching rows in a master table, and
 * any exception becomes a failure message.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.IO;
using System.DirectoryServices;


namespace PelvaNix
{
    public partial class CNotifications
    {
        /// <summary>
        /// Returns Successful or Failed and reports its reasons only through this.moBaton.Messages,
        /// so a caller must read the baton to learn why a configuration was rejected.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCreateNotificationConfiguration( Wrench_DataContract.Notifications.NotificationConfiguration oNotificationConfiguration )
        {
            // Starts as Failed so that every early return below reports failure without having to
            // set the code again.
            Wrench_Shared.CEnumerator.ReturnCode rt = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            // All helpers get the same baton by reference, which is how their diagnostics and
            // messages reach the same message list as this method's own.
            Wrench_Utilities.CDiagnostics oCDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oCDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref this.moBaton);
            PelvaNix.CSecurity oCSecurity = new PelvaNix.CSecurity(ref this.moBaton);
            DataSet oDataSet = new DataSet();
            // Filled only in the catch block, where it carries the exception text into the failure
            // message.
            List<string> oErrorInParams = null;
            // Passed by reference to ValidateInputData, which fills it with any input problems
            // before they are copied to the baton.
            List<Wrench_Shared.CMessage> oMessages = new List<Wrench_Shared.CMessage>();
            bool pbIsValid = true;
            string sTableName = null;
            string sColName = null;
            DataSet oDataSetArgs = null;
            // Holds the message chosen for the current resource type, so that one shared lookup
            // block can report "user", "user group" or "external" absence.
            int iMsgId = -1;
            Wrench_Shared.CEnumerator.Objects eObject = Wrench_Shared.CEnumerator.Objects.Invalid;
            // Set by the object type or order sub type branch and read later to pick the enum that
            // the actionee types must belong to; it stays empty when OBJECT_TYPE is null.
            string sModuleName = string.Empty;
            // Starts true and changes only when a module-specific branch below runs. With no
            // matching module name, such as the Transmittal sub type or a missing OBJECT_TYPE,
            // every actionee type passes unchecked.
            bool bIsValid = true;
            try
            {
                // Paired with the Exit call in finally, which runs on every return path, including
                // the many early returns.
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // Generic contract validation runs first; its messages are copied to the baton
                // only when there are any, and the method stops with Failed.
                if (oCTools.ValidateInputData<Wrench_DataContract.Notifications.NotificationConfiguration>(oNotificationConfiguration, ref oMessages) == false)
                {
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        this.moBaton.Messages.AddRange(oMessages);
                    }
                    return rt;
                }
                // Rejects a null configuration with its own message before any of its settings are
                // read.
                if (oNotificationConfiguration == null)
                {
                    pbIsValid = false;
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationConfigurationArgsIsNullMsgId, null));
                    return rt;
                }
                // The value is cast to int before the check. A number with no matching member in
                // EventType, such as one outside the declared values, is rejected.
                if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Notification.EventType), (int)oNotificationConfiguration.notificationSettings.NOTIFICATION_EVENT_TYPE) == false)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationEventTypeIsInvalidMsgId, null));
                    return rt;
                }
                if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Notification.TriggeringType), (int)oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE) == false)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationTriggeringTypeIsInvalidMsgId, null));
                    return rt;
                }
                // The template lookup runs only for a positive id. A null, Int32.MinValue, zero or
                // negative id skips it and is accepted, while an id of 12 is counted against
                // TRANS_MAIL_TMPL_MSTR and fails if no row matches.
                if (oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.HasValue && oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.Value != Int32.MinValue && oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.Value > 0)
                {
                    // A new DataSet is created before each MakeParm, so every lookup starts from
                    // an empty parameter set and none of an earlier check's parameters remain.
                    oDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "TRANS_MAIL_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.DBIntType, oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    if (oCDBManager.GetRowCount("TRANS_MAIL_TMPL_MSTR", "TRANS_MAIL_TMPL_ID", oDataSet) == 0)
                    {
                        pbIsValid = false;
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationTemplateDoesnotExistMsgId, null));
                        return rt;
                    }
                }
                // A null OBJECT_TYPE skips the whole object branch, leaving sModuleName empty for
                // the actionee check.
                if (oNotificationConfiguration.notificationSettings.OBJECT_TYPE != null)
                {
                    switch ((Wrench_Shared.CEnumerator.Objects)oNotificationConfiguration.notificationSettings.OBJECT_TYPE)
                    {
                        // An order notification must name one of six sub types, must name an
                        // existing order in OBJECT_ID, and then passes a per-sub-type check.
                        case Wrench_Shared.CEnumerator.Objects.Order:
                            if (oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE != null)
                            {
                                switch (oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE)
                                {
                                    // These six cases share one body: the order lookup followed by
                                    // the inner sub-type switch. Any other sub type value falls to
                                    // the default and is rejected.
                                    case (int)Wrench_Shared.CEnumerator.Objects.Transmittal:
                                    case (int)Wrench_Shared.CEnumerator.Objects.SNAG:
                                    case (int)Wrench_Shared.CEnumerator.Objects.Issue:
                                    case (int)Wrench_Shared.CEnumerator.Objects.NCRQuality:
                                    case (int)Wrench_Shared.CEnumerator.Objects.NCRSafety:
                                    case (int)Wrench_Shared.CEnumerator.Objects.Risk:
                                        // OBJECT_ID is checked for null here, and the security
                                        // calls below rely on that check before they read
                                        // OBJECT_ID.Value.
                                        if (oNotificationConfiguration.notificationSettings.OBJECT_ID != null)
                                        {
                                            oDataSet = new DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.DBIntType, oNotificationConfiguration.notificationSettings.OBJECT_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                                            // OBJECT_ID is looked up as ORDER_ID in ORDER_MASTER;
                                            // a count of zero means the order does not exist.
                                            if (oCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) == 0)
                                            {
                                                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectDoesnotExistMsgId, null));
                                                return rt;
                                            }
                                        }
                                        else
                                        {
                                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectIdIsInvalidMsgId, null));
                                            return rt;
                                        }
                                        if (oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE != null)
                                        {
                                            switch ((Wrench_Shared.CEnumerator.Objects)oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE)
                                            {
                                                // Transmittal is the only sub type checked by an
                                                // existence lookup instead of a view permission. It
                                                // leaves sModuleName empty, so later actionee types
                                                // are not checked against a module enum.
                                                case Wrench_Shared.CEnumerator.Objects.Transmittal:
                                                    oDataSet = new DataSet();
                                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "TRANSMITTAL_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.DBIntType, oNotificationConfiguration.notificationSettings.OBJECT_SUB_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                                                    if (oCDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANSMITTAL_CODE_ID", oDataSet) == 0)
                                                    {
                                                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationSubObjectDoesnotExistMsgId, null));
                                                        return rt;
                                                    }
                                                    break;
                                                // Records the SnagList module for the actionee
                                                // check, then needs view access for the current
                                                // login on the object in OBJECT_ID.
                                                case Wrench_Shared.CEnumerator.Objects.SNAG:
                                                     sModuleName = Wrench_Shared.CEnumerator.Modules.SnagList.ToString();
                                                    // Any result other than UserHasAccess returns
                                                    // Failed, and this method adds no message of its own
                                                    // for it.
                                                    if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.SnagList.Security>(Wrench_Shared.CEnumerator.Objects.SNAG, oNotificationConfiguration.notificationSettings.OBJECT_ID.Value, Wrench_Shared.CEnumerator.SnagList.Security.SnagListView, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.UserHasAccess)
                                                    {
                                                        return rt;
                                                    } 
                                                    break;
                                                // Same pattern as SNAG, using the IssueList module
                                                // and its view right.
                                                case Wrench_Shared.CEnumerator.Objects.Issue:
                                                    sModuleName = Wrench_Shared.CEnumerator.Modules.IssueList.ToString();
                                                    if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.IssueList.Security>(Wrench_Shared.CEnumerator.Objects.Issue, oNotificationConfiguration.notificationSettings.OBJECT_ID.Value, Wrench_Shared.CEnumerator.IssueList.Security.IssueListView, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.UserHasAccess)
                                                    {
                                                        return rt;
                                                    } 
                                                    break;
                                                // Same pattern for NCR safety records, using the
                                                // NCRSafety view right.
                                                case Wrench_Shared.CEnumerator.Objects.NCRSafety:
                                                    sModuleName = Wrench_Shared.CEnumerator.Modules.NCRSafety.ToString();
                                                    if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.NCRSafety.Security>(Wrench_Shared.CEnumerator.Objects.NCRSafety, oNotificationConfiguration.notificationSettings.OBJECT_ID.Value, Wrench_Shared.CEnumerator.NCRSafety.Security.NCRSafetyView, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.UserHasAccess)
                                                    {
                                                        return rt;
                                                    } 
                                                    break;
                                                // Same pattern for NCR quality records, using the
                                                // NCRQuality view right.
                                                case Wrench_Shared.CEnumerator.Objects.NCRQuality:
                                                    sModuleName = Wrench_Shared.CEnumerator.Modules.NCRQuality.ToString();
                                                    if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.NCRQuality.Security>(Wrench_Shared.CEnumerator.Objects.NCRQuality, oNotificationConfiguration.notificationSettings.OBJECT_ID.Value, Wrench_Shared.CEnumerator.NCRQuality.Security.NCRQualityView, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.UserHasAccess)
                                                    {
                                                        return rt;
                                                    } 
                                                    break;
                                                // The permission is checked against the RiskRegister
                                                // object rather than Risk. Unlike the other cases,
                                                // the module name is set only after access is
                                                // granted.
                                                case Wrench_Shared.CEnumerator.Objects.Risk:
                                                    if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Risk.Security>(Wrench_Shared.CEnumerator.Objects.RiskRegister, oNotificationConfiguration.notificationSettings.OBJECT_ID.Value, Wrench_Shared.CEnumerator.Risk.Security.RiskView, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.UserHasAccess)
                                                    {
                                                        return rt;
                                                    } 
                                                    sModuleName = Wrench_Shared.CEnumerator.Modules.Risk.ToString();
                                                    break;
                                                // This inner default is reached only for a value
                                                // that the outer switch let through but this switch
                                                // does not list.
                                                default:
                                                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectSubTypeIsInvalidMsgId, null));
                                                    return rt;
                                            }
                                        }
                                        break;
                                    default:
                                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectSubTypeIsInvalidMsgId, null));
                                        return rt;
                                }
                            }
                            else
                            {
                                // An order object with no sub type is rejected with the
                                // sub-type-id message, which differs from the invalid-sub-type
                                // message.
                                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectSubTypeIdIsInvalidMsgId, null));
                                return rt;
                            }
                            break;
                        // UserGroupAdministrator and Tender need no further object checks; they
                        // only set the module name that later selects the general actionee enum.
                        case Wrench_Shared.CEnumerator.Objects.UserGroupAdministrator:
                            sModuleName = Wrench_Shared.CEnumerator.Modules.UserGroupAdministrator.ToString();
                            break;
                        case Wrench_Shared.CEnumerator.Objects.Tender:
                            sModuleName = Wrench_Shared.CEnumerator.Modules.Tender.ToString();
                            break;
                        // Any other object type, or a value outside the enum, is rejected.
                        default:
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectTypeIsInvalidMsgId, null));
                            return rt;
                    }
                }
                if (oNotificationConfiguration.notificationResources != null && oNotificationConfiguration.notificationResources.Count > 0)
                {
                    // Projecting to an anonymous type makes Distinct compare the three values
                    // together. Resources (User, To, 5), (User, To, 5) and (User, Cc, 5) give a
                    // count of 3 but only 2 distinct entries, so the list is rejected as not
                    // unique.
                    if (oNotificationConfiguration.notificationResources.Count != (from x in oNotificationConfiguration.notificationResources select new { x.RESOURCE_TYPE, x.RESOURCE_MODE, x.RESOURCE_ID }).Distinct().Count())
                    {
                        pbIsValid = false;
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationResourcesAreNotUniqueMsgId, null));
                        return rt;
                    }
                    for (int i = 0; i < oNotificationConfiguration.notificationResources.Count; i++)
                    {
                        // Each resource's mode must be a defined MailMode member; the first
                        // failing resource stops the loop.
                        if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Mail.MailMode), (int)oNotificationConfiguration.notificationResources[i].RESOURCE_MODE) == false)
                        {
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationResourceModeIsInvalidMsgId, null));
                            return rt;
                        }
                        // A resource with a null RESOURCE_TYPE skips the type and existence checks
                        // and is accepted.
                        if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE != null)
                        {
                            if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Notification.ResourceType), (int)oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE) == false)
                            {
                                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationResourceTypeIsInvalidMsgId, null));
                                return rt;
                            }
                            // Each resource type maps to a master table, a key column and a "does
                            // not exist" message, so one lookup block below can serve all three
                            // types.
                            if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (int)Wrench_Shared.CEnumerator.Notification.ResourceType.User)
                            {
                                sTableName = "USER_MSTR";
                                sColName = "USER_ID";
                                iMsgId = Wrench_Shared.CEnumerator.MessagesBank.NotificationResourceUserDoesnotExistMsgId;
                            }
                            else if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (int)Wrench_Shared.CEnumerator.Notification.ResourceType.UserGroup)
                            {
                                sTableName = "USER_GROUP_MSTR";
                                sColName = "GROUP_CODE";
                                iMsgId = Wrench_Shared.CEnumerator.MessagesBank.NotificationResourceUserGroupDoesnotExistMsgId;
                            }
                            else if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (int)Wrench_Shared.CEnumerator.Notification.ResourceType.ExternalId)
                            {
                                sTableName = "EMAIL_ADDRESS_BOOK_MST";
                                sColName = "EMAIL_ADDRESS_ID";
                                iMsgId = Wrench_Shared.CEnumerator.MessagesBank.NotificationResourceExternalDoesnotExistMsgId;
                            }
                            oDataSet = new DataSet();
                            // RESOURCE_ID is matched on the chosen key column; a row count of zero
                            // reports the message picked above for that resource type.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, sColName, Wrench_Shared.CEnumerator.DBManager.DataTypes.DBIntType, oNotificationConfiguration.notificationResources[i].RESOURCE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            if (oCDBManager.GetRowCount(sTableName, sColName, oDataSet) == 0)
                            {
                                pbIsValid = false;
                                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, iMsgId, null));
                                return rt;
                            }
                        }
                    }
                }
                if (oNotificationConfiguration.notificationMoreInfo != null && oNotificationConfiguration.notificationMoreInfo.Count > 0)
                {
                    // Only entries whose OPERATION_ID is Create are compared. Two Create entries
                    // with the same MORE_INFO_TYPE fail, but the same type under another operation
                    // is allowed.
                    if (oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Notification.OperationType.Create).Count() != (from x in (oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Notification.OperationType.Create)) select x.MORE_INFO_TYPE).Distinct().Count())
                    {
                        pbIsValid = false;
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationMoreInfoAreNotUniqueMsgId, null));
                        return rt;
                    }
                    for (int i = 0; i < oNotificationConfiguration.notificationMoreInfo.Count; i++)
                    {
                        // Unlike the other enum checks, MORE_INFO_TYPE is passed to Enum.IsDefined
                        // without an int cast, and every entry is checked whatever its operation.
                        if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Notification.MoreInfoType), oNotificationConfiguration.notificationMoreInfo[i].MORE_INFO_TYPE) == false)
                        {
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationObjectSubTypeIsInvalidMsgId, null));
                            return rt;
                        }
                    }
                }
                if (oNotificationConfiguration.notificationActioneeTypes != null && oNotificationConfiguration.notificationActioneeTypes.Count > 0)
                {
                    // The same Create-only uniqueness rule is applied to ACTIONEE_TYPE, and a
                    // failure here reports the more-info uniqueness message.
                    if (oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Notification.OperationType.Create).Count() != (from x in (oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Notification.OperationType.Create)) select x.ACTIONEE_TYPE).Distinct().Count())
                    {
                        pbIsValid = false;
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationMoreInfoAreNotUniqueMsgId, null));
                        return rt;
                    }
                    for (int i = 0; i < oNotificationConfiguration.notificationActioneeTypes.Count; i++)
                    {
                        // The module name fixes which actionee enum is valid. SnagList, IssueList,
                        // NCRQuality, NCRSafety and Risk each have their own enum, and
                        // UserGroupAdministrator and Tender share the general Notification one.
                        if (sModuleName == Wrench_Shared.CEnumerator.Modules.SnagList.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.SnagList.NotificationActionee), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }
                        else if (sModuleName == Wrench_Shared.CEnumerator.Modules.IssueList.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.IssueList.NotificationActionee), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }
                        else if (sModuleName == Wrench_Shared.CEnumerator.Modules.NCRQuality.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.NCRQuality.NotificationActionee), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }
                        else if (sModuleName == Wrench_Shared.CEnumerator.Modules.NCRSafety.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.NCRSafety.NotificationActionee), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }
                        else if (sModuleName == Wrench_Shared.CEnumerator.Modules.Risk.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Risk.NotificationActionee), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }
                        else if (sModuleName == Wrench_Shared.CEnumerator.Modules.UserGroupAdministrator.ToString() || sModuleName == Wrench_Shared.CEnumerator.Modules.Tender.ToString())
                        {
                            bIsValid = Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Notification.ActineeType), (int)oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE);
                        }

                        // bIsValid is not reset between loop passes, and the first actionee that
                        // fails the module's enum stops validation.
                        if (bIsValid == false)
                        {
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.NotificationActioneeTypeIsInvalidMsgId, null));
                            return rt;
                        }
                    }
                }
                // Every branch that sets pbIsValid to false also returns, so reaching this point
                // means all checks passed and the result becomes Successful.
                if (pbIsValid == true)
                {
                    rt = Wrench_Shared.CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside a database or security call, is
                // reported with its text as a message parameter, and rt stays Failed.
                oErrorInParams = new List<string>();
                oErrorInParams.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Notification, Wrench_Shared.CEnumerator.MessagesBank.UnableToValidateNotificationConfigurationMsgId, oErrorInParams));
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the Exit
                // diagnosis always matches the Entry call; the locals are then released.
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oCDBManager = null;
                oCTools = null;
                oErrorInParams = null;
                oMessages = null;
                oCSecurity = null;
                sTableName = null;
                sColName = null;
                oDataSet = null;
            }
            // Returns Successful only when the try block finished all its checks; every other path
            // returns the initial Failed.
            return rt;
        }
    }
}
