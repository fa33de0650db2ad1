using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Jobs 63 and 64: mail settings through the gateway, and the in-app mailbox.</summary>
    public class MailTests
    {
        private static void AddMailOperation(int iMailOperationId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO MAIL_OPERATIONS (MAIL_OPERATION_ID, MAIL_OPERATION_NAME) VALUES ({0}, {1})",
                Parameter = new List<string> { iMailOperationId.ToString(), "Test operation " + iMailOperationId }
            } });
        }

        private static ConfigMailSettingRequest SettingRequest(string sToken, int iMailOperationId, int iLinkInIntMail)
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
                        ENABLE_LINK_IN_INT_MAIL = iLinkInIntMail, ENABLE_LINK_IN_EXT_MAIL = 0
                    } }
                } }
            };
        }

        private static Dictionary<string, object> ReadSettings(string sToken, int iMailOperationId)
        {
            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "MAIL_OPERATION_ID", PROPERTY_VALUE = iMailOperationId.ToString() });
            DataResponse oResponse = new GateWay.CMail().GetMailSettings_System(oRequest);
            Assert.Equal(1, oResponse.ProcessDetails.Last().ProcessStatus);
            return oResponse.DataList["MailSettings"].Single().ToDictionary(x => x.FieldName.ToUpperInvariant(), x => (object)x.Value);
        }

        [Fact]
        public void SystemMailSettingsAreSavedAndReadBackThroughTheGateway()
        {
            string sToken = TestSession.Open(9501);
            AddMailOperation(95011);

            ProcessResponse oSaved = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95011, 0));
            Assert.Equal(1, oSaved.ProcessDetails.Last().ProcessStatus);

            Dictionary<string, object> oRow = ReadSettings(sToken, 95011);
            Assert.Equal("0", oRow["ENABLE_INT_MAIL"].ToString());
            Assert.Equal("1", oRow["ENABLE_EXT_MAIL"].ToString());
            Assert.Equal("1", oRow["IMMEDIATE_EXT_MAIL_REQD"].ToString());
        }

        [Fact]
        public void UnknownMailOperationOrLinkOnAnOperationWithoutLinksIsRefusedAndNothingChanges()
        {
            string sToken = TestSession.Open(9502);
            AddMailOperation(95021);

            ProcessResponse oUnknown = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95029, 0));
            Assert.NotEqual(1, oUnknown.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oUnknown.ProcessDetails.Last().Errors, e => e.Contains("mail operation id"));

            ProcessResponse oLink = new GateWay.CMail().ConfigureMailSettings_System(SettingRequest(sToken, 95021, 1));
            Assert.NotEqual(1, oLink.ProcessDetails.Last().ProcessStatus);
            Assert.Equal("1", ReadSettings(sToken, 95021)["ENABLE_INT_MAIL"].ToString());
        }
    }
}
