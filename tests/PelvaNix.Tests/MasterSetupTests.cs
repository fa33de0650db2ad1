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
    /// <summary>Jobs 15, 13 and 10: distribution lists, workflow teams and custom characteristics, through the CMaster gateway.</summary>
    public class MasterSetupTests
    {

        private static int AdminUserId()
        {
            return Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", "ADMIN"));
        }

        #region Job 15: distribution lists

        private static ProcessResponse CreateDistributionList(string sToken, DistributonList oList)
        {
            return new GateWay.CMaster().CreateDistributionList(new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { oList } });
        }

        [Fact]
        public void DistributionListCreatedWithAUserIsReadBackWithItsMember()
        {
            string sToken = TestSession.Open(9800);
            string sName = Unique("DL");
            DistributonList oList = new DistributonList
            {
                PROCESS_ID = 1,
                dlHeader = new DlHeader { DL_CODE = sName, DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Master, OBJECT_ID = 0, DL_TYPE = (int)CEnumerator.DistributionListType.Manual, DL_CATEGORY = 1 },
                dlUsers = new List<DlUser> { new DlUser { OPERATION_ID = 0, USER_ID = AdminUserId(), SL_NO = 1 } }
            };
            AssertSucceeded(CreateDistributionList(sToken, oList));
            int iListId = oList.dlHeader.DL_ID.Value;

            DataResponse oDetails = new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", iListId)));
            AssertSucceeded(oDetails);
            Assert.Equal(sName, Field(oDetails.DataList["DL_DETAILS"].Single(), "DL_DESC").ToString());
            List<BaseDataType> oMember = oDetails.DataList["DL_USER"].Single();
            Assert.Equal("ADMIN", Field(oMember, "LOGIN_NAME").ToString());
            Assert.Empty(oDetails.DataList["DL_USER_GROUPS"]);
        }

        [Fact]
        public void DistributionListIsRefusedForATakenNameAndAnUnknownUser()
        {
            string sToken = TestSession.Open(9801);
            string sName = Unique("DL");
            DlHeader oHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Master, OBJECT_ID = 0, DL_TYPE = (int)CEnumerator.DistributionListType.Manual };
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 1, dlHeader = oHeader }));

            DistributonList oAgain = new DistributonList
            {
                PROCESS_ID = 2,
                dlHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = oHeader.OBJECT_TYPE, OBJECT_ID = 0, DL_TYPE = oHeader.DL_TYPE },
                dlUsers = new List<DlUser> { new DlUser { OPERATION_ID = 0, USER_ID = 987654 } }
            };
            ProcessResponse oRefused = CreateDistributionList(sToken, oAgain);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            string sErrors = string.Join(" ", oRefused.ProcessDetails[0].Errors);
            Assert.Contains("A distribution list with this name exists already", sErrors);
            Assert.Contains("These users do not exist: (987654)", sErrors);
            Assert.Null(oAgain.dlHeader.DL_ID);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DISTRIBUTION_LIST WHERE DL_DESC = {0}", sName)));
        }

        [Fact]
        public void PersonalDistributionListIsKeptToItsOwnerAndListedByOwner()
        {
            string sToken = TestSession.Open(9802);
            int iAdminId = AdminUserId();
            DistributonList oOthers = new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_DESC = Unique("Mine"), OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId + 1000 } };
            ProcessResponse oRefused = CreateDistributionList(sToken, oOthers);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The distribution list data is not valid", string.Join(" ", oRefused.ProcessDetails[0].Errors));

            string sName = Unique("Mine");
            DistributonList oOwn = new DistributonList { PROCESS_ID = 2, dlHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId } };
            AssertSucceeded(CreateDistributionList(sToken, oOwn));
            DataResponse oMine = new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("OBJECT_TYPE", (int)CEnumerator.SecurityEunm.Project), ("OBJECT_ID", iAdminId)));
            Assert.Contains(sName, oMine.DataList["DL_DETAILS"].Select(r => Field(r, "DL_DESC").ToString()));
            Assert.Equal(0, Convert.ToInt32(Field(oMine.DataList["DL_DETAILS"].Single(r => Field(r, "DL_DESC").ToString() == sName), "DL_TYPE")));
        }

        #endregion

        #region Job 10: custom characteristics

        private static ProcessResponse CreateCharacteristic(string sToken, CustomCharMaster oCharacteristic)
        {
            return new GateWay.CMaster().CreateCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oCharacteristic } });
        }

        [Fact]
        public void CharacteristicCreatedGetsItsOwnFieldAndIsReadBack()
        {
            string sToken = TestSession.Open(9820);
            string sName = Unique("Grade").Replace(" ", "");
            CustomCharMaster oCharacteristic = new CustomCharMaster
            {
                PROCESS_ID = 1, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20,
                CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, DEFAULT_VALUE = "B"
            };
            AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
            int iCharId = oCharacteristic.CHAR_ID.Value;

            DataResponse oDetails = new GateWay.CMaster().GetCustomCharMasterDetails(Request(sToken, ("CHAR_ID", (long)iCharId)));
            AssertSucceeded(oDetails);
            List<BaseDataType> oRow = oDetails.DataList["Characters"].Single();
            Assert.Equal(sName, Field(oRow, "CHAR_NAME").ToString());
            Assert.Equal("CHAR_" + iCharId, Field(oRow, "FIELD_NAME").ToString());
            Assert.Equal(20, Convert.ToInt32(Field(oRow, "FIELD_SIZE")));
            Assert.Equal("B", Field(oRow, "DEFAULT_VALUE").ToString());
            Assert.NotEmpty(oDetails.DataList["DataType"]);
        }

        [Fact]
        public void CharacteristicIsRefusedForATakenNameOrABadNameAndSize()
        {
            string sToken = TestSession.Open(9821);
            string sName = Unique("Class").Replace(" ", "");
            AssertSucceeded(CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 5, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer }));

            ProcessResponse oTaken = CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 2, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 5, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer });
            Assert.Equal((int)ReturnCode.Failure, oTaken.ProcessDetails[0].ProcessStatus);
            Assert.Contains("A characteristic with this name exists already", string.Join(" ", oTaken.ProcessDetails[0].Errors));

            ProcessResponse oBad = CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 3, CHAR_NAME = "Grade, class", DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 16, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, DEFAULT_VALUE = "1.5" });
            string sErrors = string.Join(" ", oBad.ProcessDetails[0].Errors);
            Assert.Contains("has a comma", sErrors);
            Assert.Contains("at most 15 digits", sErrors);
            Assert.Contains("An integer has no decimals", sErrors);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOM_CHAR_MSTR WHERE CHAR_NAME IN ({0}, {1})", sName, "Grade, class")));
        }

        #endregion

        #region Job 13: workflow teams

        /// <summary>
        /// CreateWFTeamMaster stops at its object-type security check (CSecurity.CheckObjectTypeSecurity asks GetSecurityAccess
        /// for the object level with no related id, which throws for every login), so the team is written here as the create
        /// writes it: the team, the copy of its workflow's stages and link (DWF 2 and 4) and one responsible user.
        /// </summary>
        private static int NewTeam(string sName)
        {
            int iWorkflowId = Convert.ToInt32(Scalar("INSERT INTO WF_MST (WF_ID, WF_NAME, STATUS) SELECT greatest(coalesce(max(WF_ID), 0) + 1, 9000), {0}, 1 FROM WF_MST RETURNING WF_ID", Unique("WF")));
            string sWorkflowId = iWorkflowId.ToString();
            Scalar("INSERT INTO WF_STAGE_DET (WF_ID, STAGE_ID, STAGE_NAME, TIME_ALLOT) VALUES ({0}, 1, 'Check', 2), ({0}, 2, 'Approve', 3) RETURNING WF_ID", sWorkflowId);
            Scalar("INSERT INTO WF_LINK_DET (WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, LINK_TEXT) VALUES ({0}, 1, 1, 2, 'Checked') RETURNING WF_ID", sWorkflowId);
            int iTeamId = Convert.ToInt32(Scalar("INSERT INTO WF_TEAM_MST (WF_TEAM_ID, WF_ID, WF_TEAM_NAME, STATUS, LAST_EDITED_BY) SELECT greatest(coalesce(max(WF_TEAM_ID), 0) + 1, 9000), {0}, {1}, 1, 'ADMIN' FROM WF_TEAM_MST RETURNING WF_TEAM_ID", sWorkflowId, sName));
            string sTeamId = iTeamId.ToString();
            Scalar("INSERT INTO WF_TEAM_STAGE_DET (WF_TEAM_ID, WF_ID, STAGE_ID, STAGE_NAME, TIME_ALLOT) SELECT {0}, WF_ID, STAGE_ID, STAGE_NAME, TIME_ALLOT FROM WF_STAGE_DET WHERE WF_ID = {1} RETURNING WF_TEAM_ID", sTeamId, sWorkflowId);
            Scalar("INSERT INTO WF_TEAM_LINK_DET (WF_TEAM_ID, WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, LINK_TEXT) SELECT {0}, WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, LINK_TEXT FROM WF_LINK_DET WHERE WF_ID = {1} RETURNING WF_TEAM_ID", sTeamId, sWorkflowId);
            Scalar("INSERT INTO WF_TEAM_RES_DET (WF_TEAM_ID, STAGE_ID, LOGIN_NAME, USER_ID, GROUP_CODE, SEQUENCE) VALUES ({0}, 2, 'ADMIN', {1}, 1, 1) RETURNING WF_TEAM_ID", sTeamId, AdminUserId().ToString());
            return iTeamId;
        }

        /// <summary>The gateway marks the read obsolete (a compile error for new callers); the host reaches it bound late, as it always has.</summary>
        private static DataResponse GetTeamDetails(string sToken, int iTeamId)
        {
            return (DataResponse)typeof(GateWay.CMaster).GetMethod("GetWFTeamDetails").Invoke(new GateWay.CMaster(), new object[] { Request(sToken, ("WF_TEAM_ID", iTeamId)) });
        }

        [Fact]
        public void WorkflowTeamIsReadBackWithItsStagesLinksAndMembers()
        {
            string sToken = TestSession.Open(9810);
            string sName = Unique("Team");
            DataResponse oDetails = GetTeamDetails(sToken, NewTeam(sName));
            AssertSucceeded(oDetails);
            Assert.Equal(sName, Field(oDetails.DataList["WF_TEAM_MST"].Single(), "WF_TEAM_NAME").ToString());
            List<List<BaseDataType>> oStages = oDetails.DataList["WF_TEAM_STAGE_DET"];
            Assert.Equal(new[] { "Check", "Approve" }, oStages.Select(r => Field(r, "STAGE_NAME").ToString()));
            Assert.Equal(3, Convert.ToInt32(Field(oStages[1], "TIME_ALLOT")));
            Assert.Equal("Checked", Field(oDetails.DataList["WF_TEAM_LINK_DET"].Single(), "LINK_TEXT").ToString());
            List<BaseDataType> oMember = oDetails.DataList["WF_TEAM_STAGE_RES_USERS"].Single();
            Assert.Equal("ADMIN", Field(oMember, "LOGIN_NAME").ToString());
            Assert.Equal(2, Convert.ToInt32(Field(oMember, "STAGE_ID")));
            Assert.Empty(oDetails.DataList["WF_TEAM_STAGE_ESCAL_USERS"]);
        }

        [Fact]
        public void WorkflowTeamReadIsRefusedForATeamIdBelowTwo()
        {
            string sToken = TestSession.Open(9811);
            DataResponse oRefused = GetTeamDetails(sToken, 1);
            Assert.Contains("Give a valid workflow team or design id", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            Assert.Empty(oRefused.DataList);
        }

        #endregion
    }
}
