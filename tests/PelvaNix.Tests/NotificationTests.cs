using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 65: in-app messages to users, through the CMaster gateway as the host calls it.</summary>
    public class NotificationTests
    {

        [Fact]
        public void MessageSentToAUserIsListedForThatUserAndItsStatusIsUpdated()
        {
            string sToken = TestSession.Open(9900);
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "Hello", POPUP_STATUS = 0, DISPLAY_MODE = 1, ListOfUsers = new List<int> { 1 } };
            ProcessResponse oCreated = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            Assert.True(oCreated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));

            DataResponse oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            Assert.True(oList.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
            List<BaseDataType> oRow = oList.DataList["USER_MESSAGE"].Single(r => sSubject.Equals(Field(r, "SUBJECT")));
            Assert.Equal("Hello", Field(oRow, "POPUP_MESSAGE"));
            Assert.Equal("ADMIN", Field(oRow, "SENT_BY"));
            int iMessageId = Convert.ToInt32(Field(oRow, "MESSAGE_ID"));

            MessageToUsers oRead = new MessageToUsers { PROCESS_ID = 1, MESSAGE_ID = iMessageId, POPUP_STATUS = 1 };
            ProcessResponse oUpdated = new GateWay.CMaster().UpdateMessageToUserStatus(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oRead } });
            Assert.True(oUpdated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oUpdated.ProcessDetails.SelectMany(d => d.Errors)));
            oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            Assert.Equal(1, Convert.ToInt32(Field(oList.DataList["USER_MESSAGE"].Single(r => sSubject.Equals(Field(r, "SUBJECT"))), "POPUP_STATUS")));
        }

        [Fact]
        public void MessageToNoUserIsRefusedAndNothingIsSent()
        {
            string sToken = TestSession.Open(9901);
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "Nobody", ListOfUsers = new List<int>() };
            ProcessResponse oRefused = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("at least one user", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            CBaton oBaton = new CBaton();
            Assert.Equal(0, new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT MESSAGE_ID FROM MESSAGE_QUEUE WHERE SUBJECT = {0}", Parameter = new List<string> { sSubject } } }, false).Tables[0].Rows.Count);
        }

        [Fact]
        public void MessageToAnotherUserIsStoredUnderItsLoginAndNotListedForTheSender()
        {
            string sToken = TestSession.Open(9902);
            string sLogin = "MSG." + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            CBaton oBaton = new CBaton();
            CDBManager oDB = new CDBManager(ref oBaton);
            int iUserId = Convert.ToInt32(oDB.GetData(new List<SQL> { new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", Parameter = new List<string> { sLogin } } }, false).Tables[0].Rows[0][0]);
            string sSubject = "Subject " + Guid.NewGuid().ToString("N").Substring(0, 8);
            MessageToUsers oMessage = new MessageToUsers { PROCESS_ID = 1, SUBJECT = sSubject, MESSAGE = "For you", ListOfUsers = new List<int> { iUserId } };
            ProcessResponse oCreated = new GateWay.CMaster().CreateMessageToUser(new MessageToUsersRequest { Token = sToken, messageToUsers = new List<MessageToUsers> { oMessage } });
            Assert.True(oCreated.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));

            DataTable oStored = oDB.GetData(new List<SQL> { new SQL { Query = "SELECT LOGIN_NAME, SENT_TO_USER_ID, SENT_BY FROM MESSAGE_QUEUE WHERE SUBJECT = {0}", Parameter = new List<string> { sSubject } } }, false).Tables[0];
            Assert.Equal(sLogin, Assert.Single(oStored.Rows.Cast<DataRow>())["LOGIN_NAME"]);
            Assert.Equal(iUserId, Convert.ToInt32(oStored.Rows[0]["SENT_TO_USER_ID"]));
            DataResponse oList = new GateWay.CMaster().GetMessageToUser(new DataRequest { Token = sToken });
            Assert.DoesNotContain(oList.DataList["USER_MESSAGE"], r => sSubject.Equals(Field(r, "SUBJECT")));
        }
    }
}
