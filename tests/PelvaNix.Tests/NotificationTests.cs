/*
 * Exercises in-app user messages, notification rules, SMS templates and sending, device and push
 * registration, and the refusal of configured-notification runs. Each test opens its own session,
 * either with TestSession.Open or with ProjectTests.SignedIn and its own number. It then drives
 * either the CMaster gateway with the token, or the business classes (CNotifications,
 * CShortMessage, CUtility) with the signed-in CBaton. Results are checked through the API's
 * responses and reads, and also directly in the tables through CDBManager or the shared Query and
 * Scalar helpers. Subjects, logins and descriptions carry a random suffix, so rows left by other
 * runs are unlikely to match a test's filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.ShortMessage;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>In-app messages to users, through the CMaster gateway as the host calls it.</summary>
    public class NotificationTests
    {

        /// <summary>
        /// The same session both sends the message and reads the listing, so the asserts rely on
        /// that session being the recipient, user 1, and on its sender name being ADMIN.
        /// </summary>
        [Fact]
        public void MessageSentToAUserIsListedForThatUserAndItsStatusIsUpdated()
        {
            string sToken = TestSession.Open(9900);
            // Eight hex characters of a new GUID make the subject this run's own; the Single calls
            // below depend on that, since they throw when the subject matches no row or more than
            // one.
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // POPUP_STATUS starts at 0 here; the status update later sends 1 for the same message,
            // and the last read expects 1.
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "Hello", POPUP_STATUS = 0, DISPLAY_MODE = 1, ListOfUsers = new List<int> { 1 } };
            ProcessResponse oCreated = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            // On failure, the assert message joins every error of every process detail, so a
            // refusal shows its reason and not just a false condition.
            Assert.True(oCreated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));

            DataResponse oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            Assert.True(oList.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
            // The row is chosen by subject from USER_MESSAGE; the message text comes back under
            // POPUP_MESSAGE, not MESSAGE.
            List<BaseDataType> oRow = oList.DataList["USER_MESSAGE"].Single(r => sSubject.Equals(Field(r, "SUBJECT")));
            Assert.Equal("Hello", Field(oRow, "POPUP_MESSAGE"));
            Assert.Equal("ADMIN", Field(oRow, "SENT_BY"));
            // MESSAGE_ID can only be learned from the listing, and it is all the status update
            // needs besides the new POPUP_STATUS: that request carries no subject, text or users.
            int iMessageId = Convert.ToInt32(Field(oRow, "MESSAGE_ID"));

            MessageToUsers oRead = new MessageToUsers { PROCESS_ID = 1, MESSAGE_ID = iMessageId, POPUP_STATUS = 1 };
            ProcessResponse oUpdated = new GateWay.CMaster().UpdateMessageToUserStatus(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oRead } });
            Assert.True(oUpdated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oUpdated.ProcessDetails.SelectMany(d => d.Errors)));
            // The list is read again because oList still holds the rows as they were before the
            // update.
            oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            Assert.Equal(1, Convert.ToInt32(Field(oList.DataList["USER_MESSAGE"].Single(r => sSubject.Equals(Field(r, "SUBJECT"))), "POPUP_STATUS")));
        }

        /// <summary>
        /// An empty ListOfUsers must be refused with a message and must leave no trace in the
        /// queue.
        /// </summary>
        [Fact]
        public void MessageToNoUserIsRefusedAndNothingIsSent()
        {
            string sToken = TestSession.Open(9901);
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "Nobody", ListOfUsers = new List<int>() };
            ProcessResponse oRefused = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("at least one user", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            // The check reads MESSAGE_QUEUE itself with a fresh, unsigned CBaton, so any queued
            // row would be found even if the gateway's listing left it out.
            CBaton oBaton = new CBaton();
            Assert.Equal(0, new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT MESSAGE_ID FROM MESSAGE_QUEUE WHERE SUBJECT = {0}", Parameter = new List<string> { sSubject } } }, false).Tables[0].Rows.Count);
        }

        [Fact]
        public void MessageToAnotherUserIsStoredUnderItsLoginAndNotListedForTheSender()
        {
            string sToken = TestSession.Open(9902);
            // Each run gets its own upper-cased login, which is compared exactly against
            // LOGIN_NAME in the queue row below.
            string sLogin = "MSG." + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            CBaton oBaton = new CBaton();
            CDBManager oDB = new CDBManager(ref oBaton);
            // The recipient is inserted straight into USER_MSTR, with {0} filling both LOGIN_NAME
            // and USER_NAME; RETURNING USER_ID hands back the new key as the first cell of the
            // first table.
            int iUserId = Convert.ToInt32(oDB.GetData(new List<SQL> { new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", Parameter = new List<string> { sLogin } } }, false).Tables[0].Rows[0][0]);
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "For you", ListOfUsers = new List<int> { iUserId } };
            ProcessResponse oCreated = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            Assert.True(oCreated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));

            // The queue row is read directly: the request gave only the user id, so the stored
            // LOGIN_NAME must have been looked up from it.
            DataTable oStored = oDB.GetData(new List<SQL> { new SQL { Query = "SELECT LOGIN_NAME, SENT_TO_USER_ID, SENT_BY FROM MESSAGE_QUEUE WHERE SUBJECT = {0}", Parameter = new List<string> { sSubject } } }, false).Tables[0];
            // Assert.Single also proves that one recipient yields exactly one queue row.
            Assert.Equal(sLogin, Assert.Single(oStored.Rows.Cast<DataRow>())["LOGIN_NAME"]);
            Assert.Equal(iUserId, Convert.ToInt32(oStored.Rows[0]["SENT_TO_USER_ID"]));
            DataResponse oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            // The sender's own listing must not show a message addressed to someone else.
            Assert.DoesNotContain(oList.DataList["USER_MESSAGE"], r => sSubject.Equals(Field(r, "SUBJECT")));
        }

        /// <summary>
        /// Builds a USER resource for user 1. The first argument is the edit operation (1 on
        /// create, or an EditOperationType on update), and the second is the mode, which is read
        /// back later as RESOURCE_MODE.
        /// </summary>
        private static NotificationResource Resource(int iOperation, int iMode)
        {
            return new NotificationResource { OPERATION_ID = iOperation, RESOURCE_TYPE = (int)CEnumerator.Notification.ResourceType.USER, RESOURCE_MODE = iMode, RESOURCE_ID = 1 };
        }

        [Fact]
        public void NotificationRuleIsCreatedAndChangedAndAResourceItHasAlreadyIsRefused()
        {
            // ProjectTests.SignedIn gives a baton already signed in; every CNotifications below
            // shares it, so its Messages gather across all of them.
            CBaton oBaton = ProjectTests.SignedIn(16001);
            CNotifications oNotifications = new CNotifications(ref oBaton);
            string sDescription = Unique("Rule");
            NotificationConfiguration oRule = new NotificationConfiguration
            {
                notificationSettings = new NotificationSettings { OBJECT_TYPE = (int)CEnumerator.Objects.UserGroupAdministrator, NOTIFICATION_EVENT_TYPE = (int)CEnumerator.Notification.EventType.MAIL, NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.Notification.TriggeringType.Event, DURATION = 2, DESCRIPTION = sDescription },
                notificationResources = new List<NotificationResource> { Resource(1, 1) },
                notificationActioneeTypes = new List<NotificationActioneeType> { new NotificationActioneeType { OPERATION_ID = 1, ACTIONEE_TYPE = (int)CEnumerator.Notification.ActineeType.Bidder } }
            };
            // The rule starts with user 1 at mode 1, a two-unit DURATION and one Bidder actionee
            // type.
            Assert.Equal(ReturnCode.Success, oNotifications.CreateNotificationConfiguration(oRule));
            // A null configuration is refused, and its message is the last one the baton holds.
            Assert.NotEqual(ReturnCode.Success, oNotifications.CreateNotificationConfiguration(null));
            Assert.Equal("The notification configuration is missing.", oBaton.Messages[oBaton.Messages.Count - 1].Message);
            // The create writes the new NOTIFICATION_ID back onto the settings object; it is kept
            // as text for the direct queries.
            string sId = oRule.notificationSettings.NOTIFICATION_ID.ToString();

            // The change names the rule by id and swaps its resource: user 1 at mode 1 is deleted
            // and user 1 at mode 2 is added. Event, trigger and actionee types are not given, and
            // the read below shows the actionee type kept.
            NotificationConfiguration oChange = new NotificationConfiguration
            {
                notificationSettings = new NotificationSettings { NOTIFICATION_ID = oRule.notificationSettings.NOTIFICATION_ID, DESCRIPTION = sDescription + " changed" },
                notificationResources = new List<NotificationResource> { Resource(CEnumerator.EditOperationType.DELETE, 1), Resource(CEnumerator.EditOperationType.ADD, 2) }
            };
            Assert.Equal(ReturnCode.Success, oNotifications.UpdateNotificationConfiguration(oChange));
            // Request builds the read's DataRequest; no token is passed, because CNotifications
            // works on the signed-in baton.
            DataResponse oRead = new CNotifications(ref oBaton).GetNotificationDetails(Request(null, ("NOTIFICATION_ID", (long)oRule.notificationSettings.NOTIFICATION_ID)));
            Assert.Equal(sDescription + " changed", Field(Assert.Single(oRead.DataList["NOTIFICATION_CONFIG_DETAILS"]), "DESCRIPTION"));
            // A single user resource with mode 2 shows that the delete and the add both took
            // effect in one update.
            Assert.Equal(2, Convert.ToInt32(Field(Assert.Single(oRead.DataList["NOTIFICATION_CONFIG_USER"]), "RESOURCE_MODE")));
            Assert.Equal((int)CEnumerator.Notification.ActineeType.Bidder, Convert.ToInt32(Field(Assert.Single(oRead.DataList["NOTIFICATION_CONFIG_ACTIONEE_TYPE"]), "ACTIONEE_TYPE")));

            // Adding mode 2 again names a resource the rule already holds.
            oChange.notificationResources = new List<NotificationResource> { Resource(CEnumerator.EditOperationType.ADD, 2) };
            Assert.NotEqual(ReturnCode.Success, new CNotifications(ref oBaton).UpdateNotificationConfiguration(oChange));
            Assert.Contains("given more than once", string.Join(" ", oBaton.Messages.Select(m => m.Message)));
            // The refused update leaves exactly one resource row for the rule.
            Assert.Equal(1, Query("SELECT 1 FROM NOTIFICATION_RESOURCE WHERE NOTIFICATION_ID = {0}::int", sId).Rows.Count);

            // Messages are cleared so the next Contains sees only the refusal of the null update.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, new CNotifications(ref oBaton).UpdateNotificationConfiguration(null));
            Assert.Contains("The notification configuration is missing.", oBaton.Messages.Select(m => m.Message));

            // A rule on a project's snags is changed (a resource added), removed and gone from the read; the user-group rule's removal is refused.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(16001, oBaton), Unique("NTF"));
            // Rights on the snag list and on creating snags are granted before a rule on this
            // project's snags is made.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.SnagList, "ADMIN", (int)CEnumerator.Masters.Security.VIEW, (int)CEnumerator.Masters.Security.Edit);
            QualityTests.Grant(oBaton, CEnumerator.Modules.SNG, (int)CEnumerator.SnagList.Security.CREATE);
            NotificationConfiguration oSnagRule = new NotificationConfiguration
            {
                notificationSettings = new NotificationSettings { OBJECT_TYPE = (int)CEnumerator.Objects.Order, OBJECT_SUB_TYPE = (int)CEnumerator.Objects.SNAG, OBJECT_ID = iOrderId, NOTIFICATION_EVENT_TYPE = (int)CEnumerator.Notification.EventType.MAIL, NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.Notification.TriggeringType.Event, DESCRIPTION = "Snags" },
                notificationResources = new List<NotificationResource> { Resource(1, 1) }
            };
            Assert.True(new CNotifications(ref oBaton).CreateNotificationConfiguration(oSnagRule) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // oById builds a configuration that names only the rule's id, which is enough for both
            // the update and the removal below.
            Func<int?, NotificationConfiguration> oById = i => new NotificationConfiguration { notificationSettings = new NotificationSettings { NOTIFICATION_ID = i } };
            NotificationConfiguration oSnagChange = oById(oSnagRule.notificationSettings.NOTIFICATION_ID);
            oSnagChange.notificationResources = new List<NotificationResource> { Resource(CEnumerator.EditOperationType.ADD, 2) };
            Assert.True(new CNotifications(ref oBaton).UpdateNotificationConfiguration(oSnagChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oRead = new CNotifications(ref oBaton).GetNotificationDetails(Request(null, ("NOTIFICATION_ID", (long)oSnagRule.notificationSettings.NOTIFICATION_ID)));
            // Two user resources now: mode 1 from the create and mode 2 from the update.
            Assert.Equal(2, oRead.DataList["NOTIFICATION_CONFIG_USER"].Count);
            Assert.True(new CNotifications(ref oBaton).RemoveNotificationConfiguration(oById(oSnagRule.notificationSettings.NOTIFICATION_ID)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oRead = new CNotifications(ref oBaton).GetNotificationDetails(Request(null, ("NOTIFICATION_ID", (long)oSnagRule.notificationSettings.NOTIFICATION_ID)));
            // After removal the read still returns the keys, but both lists are empty.
            Assert.Empty(oRead.DataList["NOTIFICATION_CONFIG_DETAILS"]);
            Assert.Empty(oRead.DataList["NOTIFICATION_CONFIG_USER"]);
            oBaton.Messages.Clear();
            // The user-group rule made at the start cannot be removed; the Scalar read after the
            // refusal proves its row is still in NOTIFICATION_CONFIG.
            Assert.NotEqual(ReturnCode.Success, new CNotifications(ref oBaton).RemoveNotificationConfiguration(oById(oRule.notificationSettings.NOTIFICATION_ID)));
            Assert.Contains("cannot be removed", string.Join(" ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(sId, Scalar("SELECT NOTIFICATION_ID FROM NOTIFICATION_CONFIG WHERE NOTIFICATION_ID = {0}::int", sId).ToString());
        }

        [Fact]
        public void SmsTemplateIsSavedListedAndSentThroughTheProviderAndALetterInTheNumberIsRefused()
        {
            // The call runs before any provider detail is saved or any SMS is sent.
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            CBaton oBaton = ProjectTests.SignedIn(16002);
            // ALLOW_SMS is set on every CONFIG_MAIL row; RETURNING gives Query a result table to
            // return.
            Query("UPDATE CONFIG_MAIL SET ALLOW_SMS = 1 RETURNING ALLOW_SMS");
            // Templates of SMS operation 1 left by earlier runs are deleted, so the insert below
            // does not meet an existing one.
            Query("DELETE FROM SMS_TEMPLATE_MASTER WHERE SMS_OPERATION_ID = 1 RETURNING SMS_TEMPLATE_ID");
            // The account password is stored already encrypted through CCryptography on the same
            // baton.
            SMSConfigurations oConfiguration = new SMSConfigurations
            {
                sMSProviderDetails = new SMSProviderDetails { SMS_PROVIDER_ID = 1, SMS_ACCOUNT_USER_NAME = "account", SMS_ACCOUNT_PASSWORD = new CCryptography(ref oBaton).EncryptString("secret"), SMS_VERSION = "1.1", SMS_AUTH_SCHEME = "plain", SMS_METHOD = "sendMessage", SMS_FROMAT = "text" },
                sMSTemplates = new List<SMSTemplate> { new SMSTemplate { OPERATION_ID = (int)CEnumerator.ShortMessage.MANAGE_OPERATIONS.INSERT, SMS_OPERATION_ID = (int)CEnumerator.ShortMessage.SmsOperations.INITIATION, SMS_CONTENT = "<<username of initiator>> started a request" } }
            };
            Assert.Equal(ReturnCode.Success, new CShortMessage(ref oBaton).ManageSMSConfiguration(oConfiguration));
            DataResponse oTemplates = new DataResponse();
            // A request for property 0 alone already returns SMS_TEMPLATES; oTemplates is passed
            // by ref and reused by the next read.
            new CShortMessage(ref oBaton).GetSMSTemplates(Request(null, ("SMS_TEMPLATE_PROPERTIES", new List<int> { 0 })), ref oTemplates);
            Assert.Contains(oTemplates.DataList["SMS_TEMPLATES"], r => "<<username of initiator>> started a request".Equals(Field(r, "SMS_CONTENT")));
            // A request that names no SMS_TEMPLATE_PROPERTIES reads the templates and the operations.
            new CShortMessage(ref oBaton).GetSMSTemplates(Request(null), ref oTemplates);
            Assert.Contains(oTemplates.DataList["SMS_TEMPLATES"], r => "<<username of initiator>> started a request".Equals(Field(r, "SMS_CONTENT")));
            Assert.True(oTemplates.DataList.ContainsKey("SMS_OPERATIONS"));

            CNotifications oNotifications = new CNotifications(ref oBaton);
            // A number of digits only is sent through the saved provider with the INITIATION
            // template.
            Assert.Equal(ReturnCode.Success, oNotifications.SendSMS(new Sms { OPERATION_ID = (int)CEnumerator.ShortMessage.SmsOperations.INITIATION, SEND_TO = "447700900123" }));
            // The letters O in place of zeros make the number invalid, and the refusal message
            // says so.
            Assert.NotEqual(ReturnCode.Success, oNotifications.SendSMS(new Sms { OPERATION_ID = (int)CEnumerator.ShortMessage.SmsOperations.INITIATION, SEND_TO = "4477OO" }));
            Assert.Contains("digits only", string.Join(" ", oBaton.Messages.Select(m => m.Message)));
        }

        [Fact]
        public void DeviceAndPushRegistrationsAreStoredOnceAndRemovedAndPushIsSent()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            CBaton oBaton = ProjectTests.SignedIn(16003);
            DeviceRegistration oDevice = new DeviceRegistration { EXTERNAL_DEVICE_ID = Unique("PHONE") };
            // RegisterDivice fills REGISTRATION_CODE on the object, and the queries below find the
            // row by that code.
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).RegisterDivice(oDevice));
            Assert.Equal(oDevice.EXTERNAL_DEVICE_ID, Scalar("SELECT EXTERNAL_DEVICE_ID FROM EXTERNAL_DEVICE_REGISTRATION WHERE REGISTRATION_CODE = {0}", oDevice.REGISTRATION_CODE));
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).RemoveDivice(oDevice));
            Assert.Null(Scalar("SELECT 1 FROM EXTERNAL_DEVICE_REGISTRATION WHERE REGISTRATION_CODE = {0}", oDevice.REGISTRATION_CODE));

            // Unique's output has any spaces replaced by hyphens before it is used as the token.
            string sToken = Unique("push").Replace(" ", "-");
            // The same token is registered twice, and both calls report Success.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(ReturnCode.Success, new CNotifications(ref oBaton).ManagePushNotificationRegister(new PushNotificationRegister { OPERATION_ID = (int)CEnumerator.Operations.CREATE, USER_ID = 1, REGISTRATION_TOKEN = sToken }));
            }
            // Only one row exists for the token, so a repeated registration is not stored twice.
            Assert.Equal(1, Query("SELECT USER_ID FROM PUSH_NOTIFICATION_REGISTER WHERE REGISTRATION_TOKEN = {0}", sToken).Rows.Count);
            // The push is sent to the token just registered.
            Assert.Equal(ReturnCode.Success, new CNotifications(ref oBaton).SendMobileNotification(new IOTNotification { TITLE = "Mail", BODY = "A mail for you", REGISTRATION_TOKEN = new List<string> { sToken } }));
        }

        [Fact]
        public void ConfiguredNotificationsWithoutAnObjectTypeAreNotProcessedAndTheRunSaysWhy()
        {
            CBaton oBaton = ProjectTests.SignedIn(60850);
            // Only the triggering type is given, with no object type, and the run is aborted with
            // the reason in the baton's messages.
            new CNotifications(ref oBaton).ProcessConfiguredNotification(new NotificationSettings { NOTIFICATION_TRIGGERING_TYPE = 1 });
            Assert.Equal((int)ReturnCode.AbortClient, oBaton.Messages.ProcessStatus);
            Assert.Contains("The notification cannot be processed: its settings, object type or sub type are missing or unknown.", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>Notifications of an object type with no rules here are neither run nor read as done (CNotifications.ProcessConfiguredNotification and .GetTransmittalDocumentRelatedDetailsForMailSending).</summary>
        [Fact]
        public void NotificationsOfAnObjectTypeWithoutRulesAreNotReportedAsDone()
        {
            CBaton oBaton = ProjectTests.SignedIn(60851);
            // Task is an object type with settings but no rules, and its run is aborted.
            new CNotifications(ref oBaton).ProcessConfiguredNotification(new NotificationSettings { OBJECT_TYPE = (int)CEnumerator.Objects.Task, NOTIFICATION_TRIGGERING_TYPE = 1 });
            Assert.Equal((int)ReturnCode.AbortClient, oBaton.Messages.ProcessStatus);
            // The configuration read on the same baton replaces the status with FAIL, so it is not
            // read as done either.
            new CNotifications(ref oBaton).GetNotificationConfiguration(new NotificationSettings { OBJECT_TYPE = (int)CEnumerator.Objects.Task });
            Assert.Equal((int)CEnumerator.ProcessStatus.FAIL, oBaton.Messages.ProcessStatus);
        }
    }
}
