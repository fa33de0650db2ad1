/*
 * Covers mail settings through the GateWay.CMail service, and the mailbox, sending, batching and
 * reply handling of PelvaNix.CMail. Helpers seed rows straight into the mail tables with
 * CDBManager. MailOf seeds a login, signs it in and returns a CMail over that session's baton, so
 * every message the mail code posts can be read from the baton handed back. Gateway results are
 * judged by the last ProcessDetail, where 1 is success. Delivery is judged by the rows the code
 * writes and by files left in the mail pickup directory or under CStandIns.RootPath. A test that
 * changes the system-wide subject prefix resets it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Mail settings through the gateway, and the in-app mailbox.</summary>
    public class MailTests
    {
        /// <summary>
        /// Registers a mail operation id in MAIL_SETTINGS_SYS. Settings for an id that is not
        /// registered are refused, as the unknown-operation test shows.
        /// </summary>
        private static void AddMailOperation(int iMailOperationId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME) VALUES ({0}, {1})",
                Parameter = new List<string> { iMailOperationId.ToString(), "Test operation " + iMailOperationId }
            } });
        }

        /// <summary>
        /// Builds a settings request with one configuration item (PROCESS_ID 1) holding one
        /// setting. Internal mail is off; external mail, immediate external mail and the subject
        /// prefix are on. The internal-mail link flag comes from the argument, the external one is
        /// 0, and the subject is optional.
        /// </summary>
        private static ConfigMailSettingRequest SettingRequest(string sToken, int iMailOperationId, int iLinkInIntMail, string sSubject = null)
        {
            return new ConfigMailSettingRequest
            {
                Token = sToken,
                configMailSettings = new List<ConfigMailSettings> { new ConfigMailSettings
                {
                    PROCESS_ID = 1,
                    mailSettings = new List<MailSetting> { new MailSetting
                    {
                        MAIL_OPERATION_ID = iMailOperationId, OPERATION_ID = 0, ENABLE_INT_MAIL = "0", ENABLE_EXT_MAIL = "1",
                        IMMEDIATE_EXT_MAIL_REQD = "1", ENABLE_SMS = "0", ENABLE_SUBJECT_PREFIX = "1",
                        ENABLE_LINK_IN_INT_MAIL = iLinkInIntMail, ENABLE_LINK_IN_EXT_MAIL = 0, MAIL_SUBJECT = sSubject
                    } }
                } }
            };
        }

        /// <summary>
        /// Reads one operation's settings through the user or system getter and asserts success.
        /// The row's field names are upper-cased so lookups do not depend on the case the response
        /// uses.
        /// </summary>
        private static Dictionary<string, object> ReadSettings(string sToken, int iMailOperationId, bool bUser = false)
        {
            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "MAIL_OPERATION_ID", PROPERTY_VALUE = iMailOperationId.ToString() });
            DataResponse oResponse = bUser ? new GateWay.CMail().GetMailSettings_User(oRequest) : new GateWay.CMail().GetMailSettings_System(oRequest);
            Assert.Equal(1, oResponse.ProcessDetails.Last().ProcessStatus);
            // Single asserts exactly one settings row for the operation.
            return oResponse.DataList["MailSettings"].Single().ToDictionary(x => x.FieldName.ToUpperInvariant(), x => (object)x.Value);
        }

        /// <summary>
        /// Saves system settings through the gateway and reads them back, then saves a user's own
        /// settings for the same operation. The user getter answers those, while the system getter
        /// still answers the system's values.
        /// </summary>
        [Fact]
        public void SystemMailSettingsAreSavedAndReadBackThroughTheGateway()
        {
            string sToken = TestSession.Open(9501);
            AddMailOperation(95011);

            ProcessResponse oSaved = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95011, 0, "Drawing issued"));
            // The last process detail carries the outcome of the whole call.
            Assert.Equal(1, oSaved.ProcessDetails.Last().ProcessStatus);

            Dictionary<string, object> oRow = ReadSettings(sToken, 95011);
            Assert.Equal("0", oRow["ENABLE_INT_MAIL"].ToString());
            Assert.Equal("1", oRow["ENABLE_EXT_MAIL"].ToString());
            Assert.Equal("1", oRow["IMMEDIATE_EXT_MAIL_REQD"].ToString());
            Assert.Equal("Drawing issued", oRow["MAIL_SUBJECT"]);

            // A user's own settings of the operation (ENGINE #3002/#37) are read back as the user's, over the system's.
            string sUserToken = TestSession.Open(72240);
            ConfigMailSettingRequest oOwn = SettingRequest(sUserToken, 95011, 0);
            oOwn.configMailSettings[0].mailSettings[0].ENABLE_INT_MAIL = "1";
            oOwn.configMailSettings[0].mailSettings[0].ENABLE_EXT_MAIL = "0";
            Assert.Equal(1, new GateWay.CMail().ConfigureMailSettings_User(oOwn).ProcessDetails.Last().ProcessStatus);
            Dictionary<string, object> oUserRow = ReadSettings(sUserToken, 95011, true);
            // IS_USER_SETTING is 1 because the answer comes from the user's own row, not from the
            // system's.
            Assert.Equal("1", oUserRow["IS_USER_SETTING"].ToString());
            Assert.Equal("1", oUserRow["ENABLE_INT_MAIL"].ToString());
            Assert.Equal("0", oUserRow["ENABLE_EXT_MAIL"].ToString());
            // The same user's token on the system getter still reads internal mail off, so the
            // user's save did not touch the system row.
            Assert.Equal("0", ReadSettings(sUserToken, 95011)["ENABLE_INT_MAIL"].ToString());
        }

        /// <summary>
        /// A user's own settings with both link flags null are saved, and then read back as the
        /// user's.
        /// </summary>
        [Fact]
        public void UserMailSettingsThatLeaveOutTheLinkFlagsAreSaved()
        {
            // The link flags are not kept per user, so a user's own settings may leave them unset.
            string sToken = TestSession.Open(72250);
            AddMailOperation(95071);
            ConfigMailSettingRequest oOwn = SettingRequest(sToken, 95071, 0);
            // Both link flags are set to null after the request is built, which overrides the
            // values SettingRequest gave them.
            oOwn.configMailSettings[0].mailSettings[0].ENABLE_LINK_IN_INT_MAIL = null;
            oOwn.configMailSettings[0].mailSettings[0].ENABLE_LINK_IN_EXT_MAIL = null;
            Assert.Equal(1, new GateWay.CMail().ConfigureMailSettings_User(oOwn).ProcessDetails.Last().ProcessStatus);
            Assert.Equal("1", ReadSettings(sToken, 95071, true)["IS_USER_SETTING"].ToString());
        }

        /// <summary>
        /// Saves a subject prefix with the system settings and checks that a mail saved afterwards
        /// has its subject led by that prefix.
        /// </summary>
        [Fact]
        public void SubjectPrefixSavedWithTheSystemMailSettingsLeadsTheSubjectsOfNewMails()
        {
            string sToken = TestSession.Open(9508);
            AddMailOperation(95081);
            ConfigMailSettingRequest oRequest = SettingRequest(sToken, 95081, 0);
            // The prefix is set on the configuration item, not on the single setting. Its trailing
            // space separates it from the subject.
            oRequest.configMailSettings[0].SUBJECT_PREFIX = "PX-2 ";
            // Internal mail is turned on so that the mail saved below goes to the mailbox, where
            // its subject can be listed.
            oRequest.configMailSettings[0].mailSettings[0].ENABLE_INT_MAIL = "1";
            try
            {
                Assert.Equal(1, new GateWay.CMail().ConfigureMailSettings_System(oRequest).ProcessDetails.Last().ProcessStatus);
                PelvaNix.CMail oMail = MailOf("ADMIN", 95082);
                SaveInternalMail(oMail, 95081, "Prefixed mail 95081", "ADMIN");
                // The listed subject is the prefix followed directly by the subject given.
                Assert.Contains("PX-2 Prefixed mail 95081", SubjectsOf(oMail, "ADMIN"));
            }
            finally
            {
                // The prefix is the whole system's: the other tests run without one.
                TestSession.Query("UPDATE SYS_CONFIG SET SUBJECT_PREFIX = NULL RETURNING 1");
            }
        }

        /// <summary>
        /// An unregistered operation id and a link flag on an operation that takes no link are
        /// refused with their errors, and the saved settings stay as they were. A configuration
        /// item without PROCESS_ID stops the gateway call.
        /// </summary>
        [Fact]
        public void UnknownMailOperationOrLinkOnAnOperationWithoutLinksIsRefusedAndNothingChanges()
        {
            string sToken = TestSession.Open(9502);
            AddMailOperation(95021);

            // 95029 was never passed to AddMailOperation.
            ProcessResponse oUnknown = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95029, 0));
            Assert.NotEqual(1, oUnknown.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oUnknown.ProcessDetails.Last().Errors, e => e.Contains("mail operation id"));

            ProcessResponse oLink = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95021, 1));
            Assert.NotEqual(1, oLink.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oLink.ProcessDetails.Last().Errors, e => e == "The link in the mails of mail operation 95021 is not valid.");
            // SettingRequest would have saved internal mail as "0", so reading "1" shows that the
            // refused call wrote nothing.
            Assert.Equal("1", ReadSettings(sToken, 95021)["ENABLE_INT_MAIL"].ToString());

            // A setting without PROCESS_ID stops the gateway, which reports the error in MAIL 1 (not another CMail text).
            ConfigMailSettingRequest oNoProcess = SettingRequest(sToken, 95021, 0);
            oNoProcess.configMailSettings[0].PROCESS_ID = null;
            // The errors of every process detail are searched, since the one carrying the message
            // is not pinned down.
            Assert.Contains(new GateWay.CMail().ConfigureMailSettings_System(oNoProcess).ProcessDetails.SelectMany(d => d.Errors), e => e.StartsWith("The mail request failed: "));
        }
            /// <summary>
            /// A login that is not the administrator is refused when it saves system settings, and
            /// the settings read by another session stay unchanged.
            /// </summary>
            [Fact]
        public void SystemMailSettingsAreRefusedToAUserWhoIsNotTheAdministrator()
        {
            // Seeds a user and its login row so that a token can be generated for a login other
            // than ADMIN.
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) VALUES ({0}, {1}, 'en-US')", Parameter = new List<string> { "MAIL.USER.9504", "Mail user" } },
                new SQL { Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES (9504, {0}, '127.0.0.1', 'tests', 1)", Parameter = new List<string> { "MAIL.USER.9504" } }
            });
            // GenerateToken makes the token for the seeded login 9504 directly, without going
            // through TestSession.
            string sToken = new CAccessControl(ref oBaton).GenerateToken("1", "9504", "MAIL.USER.9504", "127.0.0.1", "");
            AddMailOperation(95041);

            ProcessResponse oRefused = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95041, 0));
            Assert.NotEqual(1, oRefused.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oRefused.ProcessDetails.Last().Errors, e => e.Contains("administrator"));
            // The read uses a separate session (9505), so the check does not depend on the refused
            // login being allowed to read.
            Assert.Equal("1", ReadSettings(TestSession.Open(9505), 95041)["ENABLE_INT_MAIL"].ToString());
        }

        /// <summary>
        /// An internal mail saved through MailOperations is listed for its recipient. A mail whose
        /// input has no recipient rows is refused with its message.
        /// </summary>
        [Fact]
        public void InternalMailSavedThroughMailOperationsReachesItsRecipientsMailboxAndOneWithoutRecipientIsRefused()
        {
            string sToken = TestSession.Open(9506);
            AddMailOperation(95061);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // This CMail shares the signed-in baton, so the refusal message below is read from it.
            PelvaNix.CMail oMail = new PelvaNix.CMail(ref oBaton);

            SaveInternalMail(oMail, 95061, "Internal mail 95061", "ADMIN");

            DataRequest oList = new DataRequest();
            oList.objectProperties.Add(new ObjectProperty { PROPERTY = "SENT_TO", PROPERTY_VALUE = "ADMIN" });
            List<string> oSubjects = oMail.GetMailList(oList).DataList["MAIL_DETAILS"].Select(r => (string)r.Single(x => x.FieldName == "SUBJECT").Value.ToString()).ToList();
            // EndsWith rather than equality, so a subject prefix in front of the subject does not
            // break the check.
            Assert.Contains(oSubjects, x => x.EndsWith("Internal mail 95061"));

            // A mail with no recipient is refused with its message.
            System.Data.DataSet oInput = null;
            oMail.GetInputSchema(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput);
            // Rows are added by position to the main table only. Neither recipient table gets a
            // row, and that is what the refusal is about.
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, "Nobody 95061", "x", 0, 0, 1, 95061, (int)CEnumerator.Mail.ExternalMailType.INTERNAL, 0, "-", 0);
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oMail.MailOperations(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "Give each mail at least one internal or external recipient.");
        }

        /// <summary>
        /// Saves one internal mail to a single login through INTERNAL_MAIL and asserts success. The
        /// main row is filled by column name, and the recipient row is 1, the login, 1 and 1.
        /// Returns the MAIL_ID that MailOperations writes back into the input's main row.
        /// </summary>
        private static int SaveInternalMail(PelvaNix.CMail oMail, int iOperationId, string sSubject, string sTo)
        {
            System.Data.DataSet oInput = null;
            oMail.GetInputSchema(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput);
            System.Data.DataRow oMain = oInput.Tables["INPUT_MAIN"].NewRow();
            oMain["PROCESS_ID"] = 1;
            oMain["SUBJECT"] = sSubject;
            // The message is HTML. The push test expects its text, with the tags gone, in the
            // pushed record.
            oMain["MESSAGE"] = "<html><body><p>Your <b>drawing</b> is ready</p></body></html>";
            oMain["OPERATION_ID"] = iOperationId;
            oMain["EXT_MAIL_TYPE"] = (int)CEnumerator.Mail.ExternalMailType.INTERNAL;
            oMain["OBJECT_ID"] = 0;
            oMain["OBJECT_TYPE"] = 0;
            oMain["PRIORITY"] = 1;
            oMain["SUB_OPERATION_ID"] = 0;
            oMain["ACCESS_KEY"] = "-";
            oMain["ACCESS_KEY_TYPE"] = 0;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oMain);
            oInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(1, sTo, 1, 1);
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.MailOperations(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput));
            // The id is read after the call, since MailOperations fills it in the ref input.
            return System.Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"]);
        }

        /// <summary>
        /// Registers a device for one of two recipients and sends each saved mail externally. The
        /// registered recipient's mail is sent twice, and exactly one push record is found for its
        /// device; the other recipient gets no push.
        /// </summary>
        [Fact]
        public void ExternalMailIsPushedToItsRecipientsRegisteredDeviceOnceAndARecipientWithoutDeviceIsNotPushed()
        {
            // Starts the services whose records are read under CStandIns.RootPath below.
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            // MailOf is called for its seeding only: it creates each recipient's user and login.
            MailOf("PUSH.USER.67681", 67681);
            MailOf("PUSH.USER.67682", 67682);
            PelvaNix.CMail oMail = MailOf("ADMIN", 67680, out CBaton oBaton);
            AddMailOperation(676801);
            // A new device token for each run keeps push records left by earlier runs out of the
            // match below.
            string sDevice = "device-67681-" + System.Guid.NewGuid().ToString("N");
            Assert.Equal(CEnumerator.ReturnCode.Success, new CNotifications(ref oBaton).ManagePushNotificationRegister(new Wrench_DataContract.Notifications.PushNotificationRegister
            {
                OPERATION_ID = (int)CEnumerator.Operations.CREATE, REGISTRATION_TOKEN = sDevice,
                USER_ID = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'PUSH.USER.67681'"))
            }));
            int iPushed = SaveInternalMail(oMail, 676801, "Pushed mail 67681", "PUSH.USER.67681");
            int iNotPushed = SaveInternalMail(oMail, 676801, "Unpushed mail 67682", "PUSH.USER.67682");

            // The pushed mail is sent twice around the unpushed one, so a second external send of
            // a mail already pushed must not push again.
            foreach (int iMailId in new[] { iPushed, iNotPushed, iPushed })
            {
                System.Data.DataSet oExternal = null;
                oMail.GetInputSchema(CEnumerator.Mail.Operations.EXTERNAL_MAIL, ref oExternal);
                // The external row is 1, the mail id, null, the EXTERNAL type, 0, "-" and 0, by
                // position.
                oExternal.Tables["INPUT_MAIN"].Rows.Add(1, iMailId, null, (int)CEnumerator.Mail.ExternalMailType.EXTERNAL, 0, "-", 0);
                Assert.Equal(CEnumerator.ReturnCode.Success, oMail.MailOperations(CEnumerator.Mail.Operations.EXTERNAL_MAIL, ref oExternal));
            }

            string sRecords = System.IO.Path.Combine(PelvaNix.StandIns.CStandIns.RootPath, "records");
            List<string> oPushes = System.IO.Directory.GetFiles(sRecords, "*-push.txt").Select(System.IO.File.ReadAllText).Where(r => r.Contains(sDevice)).ToList();
            // Single over the records naming this device proves one push despite two sends.
            Assert.Single(oPushes);
            Assert.Contains("Pushed mail 67681", oPushes[0]);
            // The pushed text holds the message with its HTML tags gone.
            Assert.Contains("Your drawing is ready", oPushes[0]);
            // The mailbox keeps a push status per mail: 1 for the mail that was pushed, 0 for the
            // one without a device.
            Assert.Equal("1", TestSession.Scalar("SELECT PUSH_NOTIFICATION_STATUS FROM MAIL_BOX WHERE MAIL_ID = {0}::int", iPushed.ToString()).ToString());
            Assert.Equal("0", TestSession.Scalar("SELECT PUSH_NOTIFICATION_STATUS FROM MAIL_BOX WHERE MAIL_ID = {0}::int", iNotPushed.ToString()).ToString());
        }

        /// <summary>
        /// Two mails whose immediate external send fails are retried once the sender has an
        /// address, and both are delivered with their To and Cc recipients. A retry of an unknown
        /// mail id fails.
        /// </summary>
        [Fact]
        public void FailedExternalMailsAreResetAndSentAgainByTheRetryAndAnUnknownMailIsRefused()
        {
            // The pickup directory is read from the configuration and created if missing. Sent
            // mails appear there as .eml files.
            string sPickup = System.IO.Directory.CreateDirectory(System.Configuration.ConfigurationManager.AppSettings["MailPickupDirectory"]).FullName;
            PelvaNix.CMail oMail = MailOf("RETRY.USER.67701", 67701, out CBaton oBaton);
            // The operation is seeded with external mail and immediate sending on, so saving a
            // mail attempts the external send at once.
            TestSession.Scalar("INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD) VALUES (677011, {0}, 1, 1) RETURNING OPERATION_ID", "Retry 677011");
            List<int> oMailIds = new List<int>();
            // The run id goes into every subject, so only this run's .eml files are counted.
            string sRun = System.Guid.NewGuid().ToString("N");
            foreach (string sSubject in new[] { "Retried mail 677011 " + sRun, "Retried mail 677012 " + sRun })
            {
                System.Data.DataSet oInput = null;
                oMail.GetInputSchema(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput);
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, sSubject, "Retry body", 0, 0, 1, 677011, (int)CEnumerator.Mail.ExternalMailType.EXTERNAL, 0, "-", 0);
                // The modes as the framers write them: Recepient.TO (the vendor registration mail's), Mail.MailMode.CC.
                oInput.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(1, "client.67701@example.org", (int)CEnumerator.Mail.Recepient.TO, 1);
                oInput.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(1, "copy.67701@example.org", (int)CEnumerator.Mail.MailMode.CC, 2);
                // The sender has no e-mail address yet: the immediate external send fails and is recorded as failed.
                Assert.Equal(CEnumerator.ReturnCode.PartialSuccess, oMail.MailOperations(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oInput));
                oMailIds.Add(System.Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"]));
                // The recipient row whose REMARKS is not empty has MAIL_STATUS 0, the record of
                // the failed send.
                Assert.Equal("0", TestSession.Scalar("SELECT MAIL_STATUS FROM MAIL_RECIPIENTS_EXTERNAL WHERE MAIL_ID = {0}::int AND REMARKS <> ''", oMailIds.Last().ToString()).ToString());
            }
            // Giving the sender an address is what lets the retries below succeed.
            TestSession.Scalar("UPDATE USER_MSTR SET EMAIL_ADDRESS = 'retry.67701@example.org' WHERE LOGIN_NAME = {0} RETURNING USER_ID", "RETRY.USER.67701");

            // 677099 is never saved, so it is expected to fail while the two saved mails succeed.
            foreach (int iMailId in oMailIds.Concat(new[] { 677099 }))
            {
                System.Data.DataSet oRetry = null;
                oMail.GetInputSchema(CEnumerator.Mail.Operations.RETRY_FAILED_EXTERNAL_MAIL, ref oRetry);
                oRetry.Tables["INPUT_MAIN"].Rows.Add(1, iMailId);
                Assert.True((iMailId == 677099 ? CEnumerator.ReturnCode.Failure : CEnumerator.ReturnCode.Success) == oMail.MailOperations(CEnumerator.Mail.Operations.RETRY_FAILED_EXTERNAL_MAIL, ref oRetry), string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("could not be found"));
            foreach (int iMailId in oMailIds)
            {
                // Status plus both pending flags must add up to 1, as a sent recipient (1) with
                // both flags cleared (0 and 0) would.
                Assert.Equal("1", TestSession.Scalar("SELECT E.MAIL_STATUS + E.EXT_MAIL_PENDING + B.EXT_MAIL_PENDING FROM MAIL_RECIPIENTS_EXTERNAL E JOIN MAIL_BOX B ON B.MAIL_ID = E.MAIL_ID WHERE E.MAIL_ID = {0}::int", iMailId.ToString()).ToString());
            }
            List<string> oSent = System.IO.Directory.GetFiles(sPickup, "*.eml").Select(System.IO.File.ReadAllText).Where(m => m.Contains(sRun)).ToList();
            // Exactly two files for this run: each retried mail is sent once.
            Assert.Equal(2, oSent.Count);
            Assert.All(oSent, m => Assert.Contains("retry.67701@example.org", m));
            Assert.Contains(oSent, m => m.Contains("Retried mail 677012") && m.Contains("client.67701@example.org"));
            // Multiline regular expressions check that the TO recipient lands on the To header
            // line and the CC recipient on the Cc line.
            Assert.All(oSent, m => Assert.Matches("(?m)^To: .*client\\.67701@example\\.org", m));
            Assert.All(oSent, m => Assert.Matches("(?m)^Cc: .*copy\\.67701@example\\.org", m));
        }

        /// <summary>
        /// Writes a mailbox row and one recipient row straight to the tables, bypassing
        /// MailOperations. The mail is from ADMIN under operation 14, in folder 1 with mode 1.
        /// </summary>
        private static void StoreMail(int iMailId, string sSubject, string sMessage, string sTo)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO MAIL_BOX (MAIL_ID, MAIL_FROM, SUBJECT, MESSAGE, OPERATION_ID) VALUES ({0}, 'ADMIN', {1}, {2}, 14)",
                          Parameter = new List<string> { iMailId.ToString(), sSubject, sMessage } },
                new SQL { Query = "INSERT INTO MAIL_RECIPIENTS (MAIL_ID, MAIL_TO, FOLDER_ID, MAIL_MODE) VALUES ({0}, {1}, 1, 1)",
                          Parameter = new List<string> { iMailId.ToString(), sTo } }
            });
        }

        /// <summary>
        /// Lists a stored mail for its recipient only and opens it with its body and recipient. It
        /// then moves, deletes and counts mails, and checks that requests without what they need
        /// are refused, each with its message.
        /// </summary>
        [Fact]
        public void StoredMailIsListedForItsRecipientAndOpensWithItsBody()
        {
            string sToken = TestSession.Open(9503);
            StoreMail(95031, "Mailbox test 95031", "Body of mail 95031", "ADMIN");
            // This mail goes to another login and must not appear in ADMIN's list.
            StoreMail(95032, "Mailbox test 95032", "Body of mail 95032", "SOMEONE.ELSE");
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            PelvaNix.CMail oMail = new PelvaNix.CMail(ref oBaton);

            DataRequest oList = new DataRequest();
            oList.objectProperties.Add(new ObjectProperty { PROPERTY = "SENT_TO", PROPERTY_VALUE = "ADMIN" });
            DataResponse oListed = oMail.GetMailList(oList);
            List<string> oSubjects = oListed.DataList["MAIL_DETAILS"].Select(r => (string)r.Single(x => x.FieldName.ToUpperInvariant() == "SUBJECT").Value).ToList();
            Assert.Contains("Mailbox test 95031", oSubjects);
            Assert.DoesNotContain("Mailbox test 95032", oSubjects);

            DataRequest oDetails = new DataRequest();
            // MAIL_IDS is given as a JSON array of ids.
            oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "MAIL_IDS", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { 95031 }) });
            DataResponse oOpened = oMail.GetMailDetails(oDetails);
            // No message at all may be posted while opening the mail; the assertion text lists any
            // that were.
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            Dictionary<string, object> oHeader = oOpened.DataList["MAIL_BOX"].Single().ToDictionary(x => x.FieldName.ToUpperInvariant(), x => (object)x.Value);
            Assert.Equal("Body of mail 95031", oHeader["MESSAGE"].ToString());
            Assert.Equal("ADMIN", oOpened.DataList["MAIL_RECIPIENTS"].Single().Single(x => x.FieldName.ToUpperInvariant() == "MAIL_TO").Value.ToString());

            // The recipient's mails are moved to another folder and deleted (to the deleted items, folder -1); a mail id of 0 is refused.
            StoreMail(692821, "Mailbox test 692821", "Body", "ADMIN");
            StoreMail(692822, "Mailbox test 692822", "Body", "ADMIN");
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.ChangeFolder(692821, 2));
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.DeleteMail(CEnumerator.Mail.Operations.DELETE, 692822));
            // Ordered by id, the first mail is now in folder 2 and the second in folder -1.
            Assert.Equal("2,-1", string.Join(",", TestSession.Query("SELECT FOLDER_ID FROM MAIL_RECIPIENTS WHERE MAIL_ID IN (692821, 692822) ORDER BY MAIL_ID").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString())));
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oMail.DeleteMail(CEnumerator.Mail.Operations.DELETE, 0));
            Assert.Contains(oBaton.Messages, m => m.Message == "Give the mail to change.");

            // GetMyMailInfo counts a mailbox's mails, the deleted ones apart; a request naming nothing is refused.
            StoreMail(692823, "Mailbox test 692823", "Body", "MAILBOX.69282");
            StoreMail(692824, "Mailbox test 692824", "Body", "MAILBOX.69282");
            // One of the two mails is moved to the deleted folder directly.
            TestSession.Query("UPDATE MAIL_RECIPIENTS SET FOLDER_ID = -1 WHERE MAIL_ID = 692824 RETURNING MAIL_ID");
            DataResponse oInfo = oMail.GetMyMailInfo(TestSession.Request(null, ("LOGIN_NAME", "MAILBOX.69282"), ("PAGE_COUNT", 10L), ("PAGE_NO", 1L)));
            Dictionary<string, object> oCounts = oInfo.DataList["MY_MAIL_INFO"].Single().ToDictionary(x => x.FieldName, x => (object)x.Value);
            // TOTAL_MAILS is 2 and DELETED_MAILS is 1, so the total counts the deleted mail too.
            Assert.Equal("2", oCounts["TOTAL_MAILS"].ToString());
            Assert.Equal("1", oCounts["DELETED_MAILS"].ToString());
            // An empty request posts the message and sets the baton's ProcessStatus to -1. The
            // call's answer is not used.
            oMail.GetMyMailInfo(new DataRequest());
            Assert.Equal(-1, oBaton.Messages.ProcessStatus);
            Assert.Contains(oBaton.Messages, m => m.Message == "Give the login name and the page whose mail information is to be read.");
            // FetchMails without a request is refused before any mail server is asked.
            System.Data.DataSet oNoRequest = new System.Data.DataSet(), oFetched = null;
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oMail.FetchMails(ref oNoRequest, ref oFetched));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The mails cannot be fetched"));
            // The four-argument GetMailDetails refuses a mail without its object (CMAIL 2 in CMAIL 1, which had no texts).
            System.Data.DataSet oNoObject = null;
            // The arguments 0, 1 and 14 name no mail object, so Continue is not answered.
            Assert.NotEqual(CEnumerator.ReturnCode.Continue, oMail.GetMailDetails(0, 1, 14, ref oNoObject));
            Assert.Contains(oBaton.Messages, m => m.Message == "The mail request failed: The object of the mail, or the data the mail is built from, is missing.");
            // An object's mails (NOTIFICATION 1/2@CMail.GetMailList, which read notification rules) and one operation's mails on it (CMAIL #41).
            TestSession.Query("UPDATE MAIL_BOX SET OBJECT_TYPE = 1, OBJECT_ID = MAIL_ID - 692820 WHERE MAIL_ID IN (692821, 692822) RETURNING MAIL_ID");
            System.Data.DataSet oOfObject = null;
            // With 1 as the second argument, only the mail of object 1 is listed.
            Assert.Equal(CEnumerator.ReturnCode.eSuccess, oMail.GetMailList(1, 1, null, ref oOfObject));
            Assert.Equal("692821", oOfObject.Tables["MAIL_LIST"].Rows.Cast<System.Data.DataRow>().Single()["MAIL_ID"].ToString());
            // With 0 as the second argument, the mails of both objects are listed. Superset allows
            // other rows of that object type.
            Assert.Equal(CEnumerator.ReturnCode.eSuccess, oMail.GetMailList(1, 0, null, ref oOfObject));
            Assert.Superset(new HashSet<string> { "692821", "692822" }, new HashSet<string>(oOfObject.Tables["MAIL_LIST"].Rows.Cast<System.Data.DataRow>().Select(r => r["MAIL_ID"].ToString())));
            // Object 2 opens mail 692822, answering Continue with the mail's subject.
            Assert.Equal(CEnumerator.ReturnCode.Continue, oMail.GetMailDetails(2, 1, 14, ref oOfObject));
            Assert.Equal("Mailbox test 692822", oOfObject.Tables["MAIL_USER_INFO"].Rows.Cast<System.Data.DataRow>().Single()["SUBJECT"].ToString());
            // Object type -1 is refused with the message below.
            Assert.Equal(CEnumerator.ReturnCode.eFailure, oMail.GetMailList(-1, 1, null, ref oOfObject));
            Assert.Contains(oBaton.Messages, m => m.Message == "The mails of the object could not be listed: The object type of the mails is not valid.");
        }

        /// <summary>
        /// A configured mail for a MAIL object is built with its subject. The same call for a
        /// Document is answered Failed, with the reason on the baton.
        /// </summary>
        [Fact]
        public void ConfiguredMailWhoseTemplateCannotBeReadIsRefusedAsItsCallersTestIt()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 70580, out CBaton oBaton);
            // The subject and message are passed by ref and come back filled by GetConfiguredMail.
            string sSubject = "Plain 70580", sMessage = "A plain mail.";
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.GetConfiguredMail(70580, CEnumerator.Objects.MAIL, 70580, new List<int> { 70580 }, ref sSubject, ref sMessage));
            Assert.Equal("Plain 70580", sSubject);
            // The document template's queries are not in the bank: the mail is refused, as CMail.NotifyTender/.NotifySnag/.NotifyTransmittal test it.
            Assert.Equal(CEnumerator.ReturnCode.Failed, oMail.GetConfiguredMail(70580, CEnumerator.Objects.Document, 70580, new List<int> { 70580 }, ref sSubject, ref sMessage));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The configured mail could not be built:") && m.Message.Contains("no query 306"));
        }

        /// <summary>
        /// Two stored internal mails are gathered under one batch id, which is written to both
        /// mailbox rows. An empty request answers nothing and posts its message.
        /// </summary>
        [Fact]
        public void InternalMailsAreGatheredIntoOneBatchMailAndAnEmptyBatchIsRefused()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(69283), ref bIdle));
            PelvaNix.CMail oMail = new PelvaNix.CMail(ref oBaton);
            StoreMail(692831, "Batch test 692831", "Body one", "ADMIN");
            StoreMail(692832, "Batch test 692832", "Body two", "ADMIN");

            List<BatchMailOutput> oBatches = oMail.ManageBatchMail(new BatchMailRequest { ObjectType = (int)CEnumerator.Objects.Document,
                internalMailIds = new List<InternalMailId> { new InternalMailId { mailIds = new List<int> { 692831, 692832 } } } }).ToList();
            // Distinct then Single asserts that both mails got the same batch id.
            int? iBatch = oBatches.Single().internalBatchMail.Select(m => m.batchMailId).Distinct().Single();
            Assert.True(iBatch > 0, string.Join(" | ", oBaton.Messages));
            // Both mailbox rows carry that id.
            Assert.Equal(iBatch + "," + iBatch, string.Join(",", TestSession.Query("SELECT BATCH_MAIL_ID FROM MAIL_BOX WHERE MAIL_ID IN (692831, 692832)").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString())));

            Assert.Empty(oMail.ManageBatchMail(new BatchMailRequest()));
            Assert.Contains(oBaton.Messages, m => m.Message == "Give the internal mails to put in a batch.");
        }

        /// <summary>
        /// Two long message contents are queued as workflow operation 3 and processed. Each is
        /// moved into its own file; the mail that used one now points at that file and still opens
        /// with the full text, and a routing comment with no mail opens through the workflow's
        /// comment log.
        /// </summary>
        [Fact]
        public void WorkflowMessageContentsQueuedForTheSchedulerAreMovedToTheVaultAndTheirMailOpensFromThere()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 68680, out CBaton oBaton);
            // Each comment is its prefix plus 120 filler characters, making the text longer than a
            // short value.
            string sLong = "Routing comment 68681: " + new string('x', 120);
            string sOther = "Routing comment 68682: " + new string('y', 120);
            TestSession.Scalar("INSERT INTO MESSAGE_CONTENT_MASTER (MESSAGE_CONTENT_ID, MESSAGE_CONTENT, OBJECT_ID, OBJECT_TYPE) VALUES (686810, {0}, 1, 693), (686820, {1}, 1, 693) RETURNING 1", sLong, sOther);
            StoreMail(686811, "Workflow mail 686811", sLong, "ADMIN");
            // The stored mail is tied to the first content, so the moved file must follow it into
            // MAIL_BOX.
            TestSession.Scalar("UPDATE MAIL_BOX SET MESSAGE_CONTENT_ID = 686810 WHERE MAIL_ID = 686811 RETURNING 1");
            // As ProcessRoute queues a routing comment it saved (operation 3), run at the gateway's exit.
            PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref oBaton);
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.ScheduledProcessRequest(686810, CEnumerator.Objects.Workflow, 3, 0));
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.ScheduledProcessRequest(686820, CEnumerator.Objects.Workflow, 3, 0));
            // ManageScheduledProcess runs what the two requests above queued, and the assertion
            // text lists the baton's messages if it fails.
            Assert.True(CEnumerator.ReturnCode.Success == oUtility.ManageScheduledProcess(), string.Join(" | ", oBaton.Messages));
            // MIN(STATUS) of 1 means no history row for either content is below 1.
            Assert.Equal("1", TestSession.Scalar("SELECT MIN(STATUS) FROM SCHEDULED_PROCESS_HISTORY WHERE OBJECT_ID IN (686810, 686820) AND OPERATION_ID = 3").ToString());
            // After the move, the content text is cleared and a file id is set. The query reads
            // that id only when the text is NULL.
            string sFileId = TestSession.Scalar("SELECT MESSAGE_FILE_ID FROM MESSAGE_CONTENT_MASTER WHERE MESSAGE_CONTENT_ID = 686810 AND MESSAGE_CONTENT IS NULL").ToString();
            Assert.Equal(sFileId, TestSession.Scalar("SELECT MESSAGE_FILE_ID FROM MAIL_BOX WHERE MAIL_ID = 686811").ToString());
            // The second content gets a different file.
            Assert.NotEqual(sFileId, TestSession.Scalar("SELECT MESSAGE_FILE_ID FROM MESSAGE_CONTENT_MASTER WHERE MESSAGE_CONTENT_ID = 686820 AND MESSAGE_CONTENT IS NULL").ToString());
            // The mail opens with the full text read back from the file.
            Assert.Equal(sLong, MessageOf(oMail, 686811));
            // The routing comment without a mail opens from its file through the workflow's comment log.
            TestSession.Scalar("INSERT INTO WF_RUN (RUN_ID, OBJECT_ID, OBJECT_TYPE) VALUES (686830, 1, 693) RETURNING 1");
            // The routing history points ROUTING_COMMENTS_ID at the second content, which no mail
            // uses.
            TestSession.Scalar("INSERT INTO WF_RUN_ROUTING_HISTORY (RUN_ID, ROUTING_ID, ROUTING_SUB_ID, SENT_BY, SENT_TO, SENT_DATE, WF_OPERATION_ID, ROUTING_COMMENTS_ID) VALUES (686830, 686830, 1, 'ADMIN', 'ADMIN', getdate(), 6, 686820) RETURNING 1");
            DataResponse oLog = new PelvaNix.CWorkflow(ref oBaton).GetWFCommentLogDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "ROUTING_ID", PROPERTY_VALUE = 686830L }, new ObjectProperty { PROPERTY = "WF_OPERATION_ID", PROPERTY_VALUE = 6L } } });
            Assert.Equal(sOther, TestSession.Field(oLog.DataList["WF_COMMENT_LOG_DETAILS"].Single(), "ROUTING_COMMENTS").ToString());
        }

        /// <summary>
        /// The same setup as below, for callers that never read the session's messages.
        /// </summary>
        private static PelvaNix.CMail MailOf(string sLoginName, int iLoginId)
        {
            return MailOf(sLoginName, iLoginId, out CBaton _);
        }

        /// <summary>
        /// Seeds a login and signs it in, then returns a CMail over that session. A user row is
        /// inserted only for logins other than ADMIN. A new baton is taken after the token is made,
        /// so seeding messages do not land on the session's baton handed back through oSession.
        /// </summary>
        private static PelvaNix.CMail MailOf(string sLoginName, int iLoginId, out CBaton oSession)
        {
            CBaton oBaton = new CBaton();
            if (sLoginName != "ADMIN")
            {
                new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) VALUES ({0}, {0}, 'en-US')", Parameter = new List<string> { sLoginName } } });
            }
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, '127.0.0.1', 'tests', 1)", Parameter = new List<string> { iLoginId.ToString(), sLoginName } } });
            // The token comes straight from GenerateToken for the seeded login id, which is why
            // every caller passes an id not used elsewhere.
            string sToken = new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sLoginName, "127.0.0.1", "");
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            oSession = oBaton;
            return new PelvaNix.CMail(ref oBaton);
        }

        /// <summary>
        /// Lists the subjects of the mails sent to a login, in the order GetMailList answers them.
        /// </summary>
        private static List<string> SubjectsOf(PelvaNix.CMail oMail, string sLoginName)
        {
            DataRequest oList = new DataRequest();
            oList.objectProperties.Add(new ObjectProperty { PROPERTY = "SENT_TO", PROPERTY_VALUE = sLoginName });
            return oMail.GetMailList(oList).DataList["MAIL_DETAILS"].Select(r => (string)r.Single(x => x.FieldName.ToUpperInvariant() == "SUBJECT").Value.ToString()).ToList();
        }

        /// <summary>The MESSAGE of one mail as GetMailDetails opens it.</summary>
        private static string MessageOf(PelvaNix.CMail oMail, int iMailId)
        {
            // Opens one mail by id and answers its MESSAGE field.
            DataRequest oDetails = new DataRequest();
            oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "MAIL_IDS", PROPERTY_VALUE = Newtonsoft.Json.Linq.JArray.FromObject(new[] { iMailId }) });
            return TestSession.Field(oMail.GetMailDetails(oDetails).DataList["MAIL_BOX"].Single(), "MESSAGE").ToString();
        }

        /// <summary>
        /// Frames a reminder mail for each of two recipients from the operation's default message
        /// and saves both through MailOperationsBulk. Each recipient sees one mail with that
        /// subject, the queued delivery has run, and the body leads with the default message. A
        /// mail without an object id is refused and frames nothing.
        /// </summary>
        [Fact]
        public void ReminderMailIsFramedWithItsDefaultMailForEachRecipientAndSavedToTheirMailboxAndOneWithoutObjectIsRefused()
        {
            PelvaNix.CMail oFirst = MailOf("REMIND.USER.68481", 68481, out CBaton oFirstBaton);
            PelvaNix.CMail oSecond = MailOf("REMIND.USER.68482", 68482);
            PelvaNix.CMail oMail = MailOf("ADMIN", 68480, out CBaton oBaton);
            int iOperation = (int)CEnumerator.Mail.MailOperationList.ReminderMail;
            // ON CONFLICT keeps a row another test may already have written, so the subject is
            // read back below rather than assumed.
            TestSession.Scalar("INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES ({0}::int, 1, 1, 'Reminder 68480', 'A reminder.') ON CONFLICT DO NOTHING RETURNING 1", iOperation.ToString());
            TestSession.Scalar("INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES ({0}::int, 'Reminder', 1) ON CONFLICT DO NOTHING RETURNING 1", iOperation.ToString());
            string sSubject = TestSession.Scalar("SELECT SUBJECT FROM MAIL_DEFAULT_MESSAGE WHERE OPERATION_ID = {0}::int AND SUB_OPERATION_ID = 1 AND CONTENT_TYPE = 1", iOperation.ToString()).ToString();
            MailRequest oRequest = new MailRequest { mailList = new List<MailList>() };
            foreach (string sLogin in new[] { "REMIND.USER.68481", "REMIND.USER.68482" })
            {
                oRequest.mailList.Add(new MailList
                {
                    PROCESS_ID = oRequest.mailList.Count + 1,
                    mailHeader = new MailHeader { OBJECT_ID = new List<int> { 68480 }, OPERATION_ID = iOperation, SUB_OPERATION_ID = 1, EXT_MAIL_TYPE = 0, CONTENT_TYPE = 1 },
                    mailInternalUsers = new List<MailInternalUser> { new MailInternalUser { MAIL_MODE = 0,
                        USER_ID = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", sLogin)) } }
                });
            }
            System.Data.DataSet oFramed = new System.Data.DataSet();
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.FrameMailStructure(oRequest, ref oFramed));
            Assert.True(oFramed.Tables.Contains("INPUT_MAIN"), string.Join(" | ", oBaton.Messages));
            Assert.Equal(2, oFramed.Tables["INPUT_MAIN"].Rows.Count);
            // The framed recipients are in request order, one per mail.
            Assert.Equal(new[] { "REMIND.USER.68481", "REMIND.USER.68482" }, oFramed.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Cast<System.Data.DataRow>().Select(r => r["LOGIN_NAME"].ToString()));
            // As the host calls it (isFromThread left to its default): the saved mails' queued deliveries are run.
            Assert.True(CEnumerator.ReturnCode.Success == oMail.MailOperationsBulk(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oFramed), string.Join(" | ", oBaton.Messages));
            // Each recipient sees exactly one mail, under the default subject.
            Assert.Equal(new[] { sSubject }, SubjectsOf(oFirst, "REMIND.USER.68481"));
            Assert.Equal(new[] { sSubject }, SubjectsOf(oSecond, "REMIND.USER.68482"));
            string sMailId = TestSession.Scalar("SELECT MAX(MAIL_ID) FROM MAIL_RECIPIENTS WHERE MAIL_TO = 'REMIND.USER.68481'").ToString();
            // No row is left in the scheduled list for operation 4 of the mail; the history row
            // below with status 1 shows that the queued delivery ran.
            Assert.Null(TestSession.Scalar("SELECT STATUS FROM SCHEDULED_PROCESS_LIST WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = {1}::int AND OPERATION_ID = 4", sMailId, ((int)CEnumerator.Objects.MAIL).ToString()));
            Assert.Equal("1", TestSession.Scalar("SELECT STATUS FROM SCHEDULED_PROCESS_HISTORY WHERE OBJECT_ID = {0}::int AND OBJECT_TYPE = {1}::int AND OPERATION_ID = 4", sMailId, ((int)CEnumerator.Objects.MAIL).ToString()).ToString());
            string sBody = MessageOf(oFirst, int.Parse(sMailId));
            // The body begins with the default message, followed directly by more HTML starting
            // with a paragraph tag.
            Assert.True(sBody.StartsWith("A reminder.<p"), sBody + " MSGS " + string.Join(" | ", oFirstBaton.Messages));

            // A mail with no object id is refused with its message.
            oRequest.mailList[0].mailHeader.OBJECT_ID = new List<int>();
            oRequest.mailList.RemoveAt(1);
            // The count is taken first, so the message at that index is the first one posted by
            // this call.
            int iMessages = oBaton.Messages.Count;
            oFramed = new System.Data.DataSet();
            oMail.FrameMailStructure(oRequest, ref oFramed);
            // Nothing is framed: the DataSet gets no tables at all.
            Assert.Equal(0, oFramed.Tables.Count);
            Assert.Equal("A mail to frame needs its object and its sub-operation.", oBaton.Messages[iMessages].Message);
        }

        /// <summary>
        /// A login with an apostrophe reads its mail list with exactly its stored mail.
        /// </summary>
        [Fact]
        public void MailListOfALoginWithAnApostropheIsRead()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 91071);
            StoreMail(910711, "Apostrophe test 910711", "Body", "O'NEIL.91071");
            Assert.Equal(new[] { "Apostrophe test 910711" }, SubjectsOf(oMail, "O'NEIL.91071"));
        }

        /// <summary>
        /// Two reminder entries differ only in content type. A default message is seeded for type 1
        /// only, so the second entry frames nothing and the first is not framed twice.
        /// </summary>
        [Fact]
        public void ReminderListWhoseLastItemFramesNoMailFramesTheFirstMailOnce()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 91072);
            int iOperation = (int)CEnumerator.Mail.MailOperationList.ReminderMail;
            TestSession.Scalar("INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES ({0}::int, 1, 1, 'Reminder 68480', 'A reminder.') ON CONFLICT DO NOTHING RETURNING 1", iOperation.ToString());
            int iUserId = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            MailRequest oRequest = new MailRequest { mailList = new List<MailList>() };
            foreach (int iContentType in new[] { 1, 2 })
            {
                oRequest.mailList.Add(new MailList { PROCESS_ID = iContentType,
                    mailHeader = new MailHeader { OBJECT_ID = new List<int> { 91072 }, OPERATION_ID = iOperation, SUB_OPERATION_ID = 1, EXT_MAIL_TYPE = 0, CONTENT_TYPE = iContentType },
                    mailInternalUsers = new List<MailInternalUser> { new MailInternalUser { MAIL_MODE = 0, USER_ID = iUserId } } });
            }
            System.Data.DataSet oFramed = new System.Data.DataSet();
            Assert.Equal(CEnumerator.ReturnCode.Success, oMail.FrameMailStructure(oRequest, ref oFramed));
            // One main row and one recipient row: the first mail appears once.
            Assert.Equal(1, oFramed.Tables["INPUT_MAIN"].Rows.Count);
            Assert.Equal(1, oFramed.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Count);
        }

        /// <summary>
        /// A batch request whose second entry has no mails still answers both entries, and the
        /// first entry's mails get batch ids.
        /// </summary>
        [Fact]
        public void BatchMailRequestWithAnEntryWithoutMailsBatchesTheOtherEntrysMails()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 91073, out CBaton oBaton);
            StoreMail(910731, "Batch test 910731", "Body one", "ADMIN");
            StoreMail(910732, "Batch test 910732", "Body two", "ADMIN");
            List<BatchMailOutput> oBatches = oMail.ManageBatchMail(new BatchMailRequest { ObjectType = (int)CEnumerator.Objects.Document,
                internalMailIds = new List<InternalMailId> { new InternalMailId { PROCESS_ID = 1, mailIds = new List<int> { 910731, 910732 } },
                                                             new InternalMailId { PROCESS_ID = 2, mailIds = new List<int>() } } }).ToList();
            // Both entries are answered, including the empty one.
            Assert.True(oBatches.Count == 2, string.Join(" | ", oBaton.Messages));
            Assert.True(oBatches[0].internalBatchMail.All(m => m.batchMailId > 0));
        }

        /// <summary>
        /// Sends one mail to an address and one to a text with no @ through SendMailUsingSMTP. Both
        /// attempts are logged under the mail id, the first without an error and the second with
        /// one, and only the first is delivered.
        /// </summary>
        [Fact]
        public void MailSentThroughSmtpIsLoggedAndDeliveredAndOneToAnInvalidAddressIsLoggedWithItsError()
        {
            string sPickup = System.IO.Directory.CreateDirectory(System.Configuration.ConfigurationManager.AppSettings["MailPickupDirectory"]).FullName;
            PelvaNix.CMail oMail = MailOf("ADMIN", 68483, out CBaton oBaton);
            string sRun = System.Guid.NewGuid().ToString("N");
            // MAIL_ID is the key under which EXT_MAIL_LOG rows are read below. The server is the
            // local port 25.
            ExternalMail oServer = new ExternalMail { MAIL_ID = 68483, SMTP = new Smtp { SMTP_SERVER_NAME = "localhost", SMTP_PORT = 25 } };
            foreach (string sTo in new[] { "client.68483@example.org", "no address 68483" })
            {
                MailBee.Mime.MailMessage oMessage = new MailBee.Mime.MailMessage { Subject = "SMTP mail " + sRun, BodyHtmlText = "<p>Hello</p>", From = new MailBee.Mime.EmailAddress("sender.68483@example.org") };
                oMessage.To.Add(sTo);
                string sError = string.Empty;
                // The expected answer depends on whether the recipient contains @: Success for the
                // address, Failed for the other.
                Assert.True((sTo.Contains("@") ? CEnumerator.ReturnCode.Success : CEnumerator.ReturnCode.Failed) == oMail.SendMailUsingSMTP(oServer, oMessage, ref sError), sTo + ": " + sError + " | " + string.Join(" | ", oBaton.Messages));
            }
            // Only the valid recipient's mail reaches the pickup directory for this run.
            Assert.Single(System.IO.Directory.GetFiles(sPickup, "*.eml").Select(System.IO.File.ReadAllText).Where(m => m.Contains(sRun) && m.Contains("client.68483@example.org")));
            // Ordered by LOG_ID, the rows follow the sending order, so row 0 is the valid address
            // and row 1 the invalid one.
            System.Data.DataTable oLog = TestSession.Query("SELECT MAIL_TO, ERROR FROM EXT_MAIL_LOG WHERE MAIL_ID = 68483 ORDER BY LOG_ID");
            Assert.Equal(2, oLog.Rows.Count);
            Assert.Contains("client.68483@example.org", oLog.Rows[0]["MAIL_TO"].ToString());
            Assert.Equal(string.Empty, oLog.Rows[0]["ERROR"].ToString());
            Assert.Equal("no address 68483", oLog.Rows[1]["MAIL_TO"].ToString());
            Assert.NotEqual(string.Empty, oLog.Rows[1]["ERROR"].ToString());
            Assert.Contains(oBaton.Messages, m => m.ToString().StartsWith("The mail to no address 68483 could not be sent"));
        }

        /// <summary>
        /// Sends a consolidated mail for two modified documents. Each document's creator hears of
        /// it, and so does the creator of a document that links to it. An unknown document id, and
        /// a mail operation without a consolidated mail, are refused.
        /// </summary>
        [Fact]
        public void ConsolidatedMailOfModifiedDocumentsReachesTheUsersOfEachDocumentAndItsLinksAndAnUnknownDocumentIsRefused()
        {
            // These calls only seed the two creators' logins; their CMail objects are used later
            // to read their mailboxes.
            PelvaNix.CMail oPeer = MailOf("MAIL.PEER.60811", 60811);
            PelvaNix.CMail oLinker = MailOf("MAIL.LINK.60812", 60812);
            CBaton oSeed = new CBaton();
            new CDBManager(ref oSeed).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, INT_REV_NO, CREATED_BY) VALUES (608101, 'DOC-608101', 0, 'MAIL.PEER.60811'), (608102, 'DOC-608102', 0, 'MAIL.LINK.60812')" },
                new SQL { Query = "INSERT INTO DOC_INFO_LINKS (IDOC_ID, INT_REV_NO, X_IDOC_ID, X_INT_REV_NO) VALUES (608102, 0, 608101, 0)" }
            });
            PelvaNix.CMail oAdmin = MailOf("ADMIN", 60810, out CBaton oBaton);

            System.Data.DataSet oInput = null;
            Assert.Equal(CEnumerator.ReturnCode.Success, oAdmin.GetSchemaSendConsolidatedMail(CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION, ref oInput));
            // Each row is a process id and a document id written as text.
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, "608101");
            oInput.Tables["INPUT_MAIN"].Rows.Add(2, "608102");
            Assert.Equal(CEnumerator.ReturnCode.Success, oAdmin.SendConsolidatedMail(CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION, ref oInput));
            // Every input row is marked with _PROCESS_STATUS_ 1.
            Assert.All(oInput.Tables["INPUT_MAIN"].Rows.Cast<System.Data.DataRow>(), r => Assert.Equal("1", r["_PROCESS_STATUS_"].ToString()));

            // 608101 is linked by 608102: both creators hear of it; 608102 has no links: only its creator.
            Assert.Equal(new[] { "Documents modified" }, SubjectsOf(oPeer, "MAIL.PEER.60811"));
            // The linking creator gets two mails: one for its own document and one for the
            // document it links to.
            Assert.Equal(new[] { "Documents modified", "Documents modified" }, SubjectsOf(oLinker, "MAIL.LINK.60812"));

            System.Data.DataSet oUnknown = null;
            oAdmin.GetSchemaSendConsolidatedMail(CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION, ref oUnknown);
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, "608199");
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oAdmin.SendConsolidatedMail(CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION, ref oUnknown));
            // The message is looked for among all the baton's messages by its whole text.
            Assert.Contains("None of the documents given exist.", oBaton.Messages.Select(m => m.ToString()));
            // A mail operation other than the document-modification approval has no consolidated mail (ENGINE 2@CMail.ConsolidateAndSendMail, which had no text).
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oAdmin.GetSchemaSendConsolidatedMail(CEnumerator.Mail.MailOperationList.ReminderMail, ref oUnknown));
            Assert.Contains("The mail request is missing, or its mail operation takes no consolidated mail.", oBaton.Messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// Post logs an internal mail for its recipient. For an external mail it posts the
        /// transmission, stores a token and logs the external recipient. An unknown mail id answers
        /// that no API call is needed.
        /// </summary>
        [Fact]
        public void PostLogsAMailForItsInternalRecipientsOrPostsTheTransmissionOfAnExternalOneAndAnUnknownMailIsNotPosted()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 60820);
            StoreMail(608201, "Post test 608201", "Body of mail 608201", "ADMIN");
            CBaton oSeed = new CBaton();
            // The external mail is tied to transmission 6082 through TL_ID, and has one external
            // recipient.
            new CDBManager(ref oSeed).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO MAIL_BOX (MAIL_ID, MAIL_FROM, SUBJECT, OPERATION_ID, TL_ID) VALUES (608202, 'ADMIN', 'Post test 608202', 14, 6082)" },
                new SQL { Query = "INSERT INTO MAIL_RECIPIENTS_EXTERNAL (MAIL_ID, EXTERNAL_EMAIL_ID, MAIL_MODE) VALUES (608202, 'vendor.608202@example.org', 1)" },
                new SQL { Query = "INSERT INTO PM_TRANSMISSION (TL_ID, PROCESS_ID) VALUES (6082, 2)" }
            });

            PostMailOutput oInternal = oMail.Post(new InternalMailId { mailIds = new List<int> { 608201 }, PROCESS_ID = 1 });
            Assert.Equal(1, oInternal.isAPIRequired);
            Assert.Equal(1, oInternal.isSinglemail);
            // The log id answered is compared as text, and the row must be an internal one for
            // ADMIN.
            Assert.Equal("ADMIN", TestSession.Scalar("SELECT RECIPIENT FROM PM_EMAIL_LOG WHERE EMAIL_LOG_ID::text = {0} AND IS_INTERNAL = 1", oInternal.EmailLogIds).ToString());

            PostMailOutput oExternal = oMail.Post(new InternalMailId { mailIds = new List<int> { 608202 }, PROCESS_ID = 2 });
            Assert.Equal(1, oExternal.isAPIRequired);
            Assert.Equal(0, oExternal.isSinglemail);
            Assert.False(string.IsNullOrEmpty(oExternal.tlToken));
            // The answered token matches the transmission row, which is now marked as sent by
            // mail.
            Assert.Equal(oExternal.tlToken, TestSession.Scalar("SELECT TL_TOKEN FROM PM_TRANSMISSION WHERE TL_ID = 6082 AND BY_MAIL = 1").ToString());
            Assert.Equal("vendor.608202@example.org", TestSession.Scalar("SELECT RECIPIENT FROM PM_EMAIL_LOG WHERE EMAIL_LOG_ID::text = {0} AND IS_INTERNAL = 0", oExternal.EmailLogIds).ToString());

            // 608299 was never stored, so the answer says no API call is needed.
            Assert.Equal(0, oMail.Post(new InternalMailId { mailIds = new List<int> { 608299 }, PROCESS_ID = 3 }).isAPIRequired);
        }

        /// <summary>
        /// Builds one reply to an action from the given process instance and sender. Process
        /// instance 12 matches the PROCESS_ID seeded for the performers, and stage 3 comes back as
        /// STAGE_ID.
        /// </summary>
        private static ActionMailList ReplyTo(int iAction, string sInstance, string sFrom)
        {
            return new ActionMailList
            {
                strProcessInstanceId = sInstance, intProcessInsId = 12, intStageId = 3, configStageId = "S3", strRoutingId = "R1", configAssociationObjectType = "2014",
                int_field_name_string_xml = "<fields><decision>approve</decision></fields>", externalEmailID = sFrom, iSL_NO = "1", intActionId = iAction, logInfoId = 1, strUserId = "ADMIN"
            };
        }

        /// <summary>
        /// Two replies to an action whose config allows internal replies each reach the performer's
        /// mailbox under an operation-126 subject. A reply without action entries records nothing.
        /// </summary>
        [Fact]
        public void MailRepliesToAnActionArePassedOnToItsPerformersMailboxAndAReplyWithoutActionMailsRecordsNothing()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 60830);
            CBaton oSeed = new CBaton();
            new CDBManager(ref oSeed).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO PM_ACTION_MAIL_CONFIG (ACTION_ID, EXECUTIONINFO_ID, INTERNAL_REPLY, EXTERNAL_MAIL) VALUES (6083, 7, 1, 0)" },
                new SQL { Query = "INSERT INTO PM_ACTION_PERFORMER (ACTION_ID, RECIPIENT_USERID, MAIL_MODE, PROCESS_ID, FIELD_NAME, FIELD_NAME_TL) VALUES (6083, 'ADMIN', 1, 12, 'Site engineer', 'engineer@example.org')" }
            });

            // A reply to internal action mails is of mail operation 126, whose subject it takes.
            AddMailOperation(126);
            // The system subject saved for operation 126 is the one the replies take, prefixed
            // with "Re: ".
            Assert.Equal(1, new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(TestSession.Open(69521), 126, 0, "Action reply")).ProcessDetails.Last().ProcessStatus);

            MailReplyOutput oReplied = oMail.ProcessMailReply(new MailReplyInfo
            {
                content = "Approved, go ahead.",
                actionMailList = new List<ActionMailList> { ReplyTo(6083, "PI-60831", "client.60831@example.org"), ReplyTo(6083, "PI-60832", "client.60832@example.org") }
            });
            Assert.Equal(2, oReplied.resultExtObj.Count);
            Assert.All(oReplied.resultExtObj, r => Assert.Equal(3, r.STAGE_ID));
            Assert.All(oReplied.resultExtObj, r => Assert.Equal("Re: Action reply", r.MAIL_SUBJECT));

            List<string> oSubjects = SubjectsOf(oMail, "ADMIN");
            // Each mailbox subject names the reply's sender and its process instance.
            Assert.Contains("Reply from client.60831@example.org on PI-60831", oSubjects);
            Assert.Contains("Reply from client.60832@example.org on PI-60832", oSubjects);

            Assert.Empty(oMail.ProcessMailReply(new MailReplyInfo { content = "No action" }).resultExtObj);
            // The count covers the whole table: only the two replies above were recorded, and the
            // empty one added none.
            Assert.Equal("2", TestSession.Scalar("SELECT count(*) FROM PM_MAIL_REPLY").ToString());
        }

        /// <summary>A reply to an action whose performers have no reply mail set up stops, and says why on the baton.</summary>
        [Fact]
        public void AMailReplyThatStopsSaysWhy()
        {
            PelvaNix.CMail oMail = MailOf("ADMIN", 60840, out CBaton oBaton);
            // The performer is seeded without a PM_ACTION_MAIL_CONFIG row for action 6084.
            TestSession.Query("INSERT INTO PM_ACTION_PERFORMER (ACTION_ID, RECIPIENT_USERID, MAIL_MODE, PROCESS_ID) VALUES (6084, 'ADMIN', 1, 12) RETURNING ACTION_ID");
            MailReplyOutput oReplied = oMail.ProcessMailReply(new MailReplyInfo { content = "Approved.", actionMailList = new List<ActionMailList> { ReplyTo(6084, "PI-60841", "client.60841@example.org") } });
            // PROCESS_ID 0 in the answer marks that the reply stopped.
            Assert.Equal(0, oReplied.PROCESS_ID);
            Assert.Contains(oBaton.Messages, m => m.ToString().StartsWith("The mail request failed: "));
        }
    }
}
