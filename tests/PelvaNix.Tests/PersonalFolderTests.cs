using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Job 66: personal folders created through the gateway and read back.</summary>
    public class PersonalFolderTests
    {
        /// <summary>A folder of the administrator's own that new folders go under.</summary>
        private static void AddOwnFolder(int iFolderId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO PERSONAL_FOLDER (FOLDER_ID, FOLDER_NAME, FOLDER_STRING, LEVEL_NUMBER, OBJECT_TYPE, VIEW_MODE, CREATED_USER_ID) " +
                        "SELECT {0}, {1}, {1}, 1, {2}, 3, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'",
                Parameter = new List<string> { iFolderId.ToString(), "Mine " + iFolderId, ((int)CEnumerator.Objects.All).ToString() }
            } });
        }

        private static PersonalFolderCreateRequest CreateRequest(string sToken, int iParent, string sName)
        {
            return new PersonalFolderCreateRequest
            {
                Token = sToken,
                personalfolder = new List<PersonalFolder> { new PersonalFolder
                {
                    PROCESS_ID = 1,
                    personalFolderHeader = new PersonalFolderHeader
                    {
                        PARENT_FOLDER_ID = iParent, FOLDER_NAME = sName, OBJECT_TYPE = (int)CEnumerator.Objects.All, OBJECT_SUB_TYPE = -1,
                        VIEW_MODE = (int)CEnumerator.PersonalFolder.ViewMode.Details, SKIP_VALIDATION = 1
                    }
                } }
            };
        }

        [Fact]
        public void FolderCreatedThroughTheGatewayIsReadBackWithItsPath()
        {
            string sToken = TestSession.Open(9561);
            AddOwnFolder(95611);

            ProcessResponse oCreated = new GateWay.CPersonalFolder().PersonalFolderCreate(CreateRequest(sToken, 95611, "Reports 95611"));
            Assert.True(oCreated.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));
            int iFolderId = oCreated.ObjectInfo.Single().ObjectId;

            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FOLDER_ID", PROPERTY_VALUE = (long)iFolderId });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FETCH_MODE", PROPERTY_VALUE = 1L });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "PERSONAL_FOLDER_PROPERTIES", PROPERTY_VALUE = JArray.FromObject(new[] { 2 }) });
            DataResponse oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(oRequest);
            Assert.True(oRead.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oRead.ProcessDetails.SelectMany(d => d.Errors)));
            Dictionary<string, object> oHeader = oRead.DataList["PERSONAL_FOLDER_HEADER"].Single().ToDictionary(x => x.FieldName, x => (object)x.Value);
            Assert.Equal("Reports 95611", oHeader["FOLDER_NAME"].ToString());
            Assert.Equal("95611", oHeader["PARENT_FOLDER_ID"].ToString());
            Assert.Equal("Mine 95611-->Reports 95611", oHeader["FOLDER_STRING"].ToString());
            Assert.Equal("2", oHeader["LEVEL_NUMBER"].ToString());
        }
            [Fact]
        public void DetailsRequestWithoutFetchModeIsRefused()
        {
            string sToken = TestSession.Open(9562);
            AddOwnFolder(95621);
            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FOLDER_ID", PROPERTY_VALUE = 95621L });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "PERSONAL_FOLDER_PROPERTIES", PROPERTY_VALUE = JArray.FromObject(new[] { 2 }) });
            DataResponse oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(oRequest);
            Assert.Equal(-1, oRead.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oRead.ProcessDetails.Last().Errors, e => e.Contains("fetch mode"));
            Assert.False(oRead.DataList.ContainsKey("PERSONAL_FOLDER_HEADER"));
        }
    }
}
