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

        /// <summary>The workflow master rights (create, edit, delete), granted to ADMIN at the master level, as the checks ask them of every login.</summary>
        private static void GrantWorkflowRights(string sToken)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oInput = null;
            oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Master, ref oInput);
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Objects.Workflow).ToString());
            oInput.Tables["INPUT_USERS"].Rows.Add("1", "ADMIN");
            foreach (CEnumerator.Masters.Security eRight in new[] { CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete })
            {
                oInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", ((int)eRight).ToString(), "1");
            }
            Assert.Equal(ReturnCode.Success, oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Master, ref oInput));
        }

        /// <summary>A design of a start stage (type 1) and an end stage (type 4), linked there and back.</summary>
        private static WorkFlowDesignMaster NewDesign(string sName)
        {
            return new WorkFlowDesignMaster
            {
                PROCESS_ID = 1,
                wfMasterInfo = new WorkFlowDesignMasterInfo { WF_NAME = sName, FILE_ID = 0 },
                wfStageDetails = new List<WorkFlowDesignStageDetails>
                {
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 1, STAGE_NAME = "Check", STAGE_TYPE = 1, IS_COND = 0, APPROVAL_OF_STAGE = 3, LEAD_TIME_ALLOT = 2, ACCEPTED_TEXT = "Checked" },
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 2, STAGE_NAME = "Approve", STAGE_TYPE = 4, IS_COND = 0, APPROVAL_OF_STAGE = 3, LEAD_TIME_ALLOT = 3, ACCEPTED_TEXT = "Approved" }
                },
                wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails>
                {
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 3, SOURCE_STAGE_ID = 1, DESTINATION_STAGE_ID = 2, LINK_TYPE = 0, LINK_TEXT = "Checked" },
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 4, SOURCE_STAGE_ID = 2, DESTINATION_STAGE_ID = 1, LINK_TYPE = 1, LINK_TEXT = "Returned" }
                }
            };
        }

        /// <summary>Creates and releases a design through the gateway, then a team on it with ADMIN on its second stage; returns the team id.</summary>
        private static int NewTeam(string sToken, string sName)
        {
            GrantWorkflowRights(sToken);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            AssertSucceeded(new GateWay.CMaster().ReleaseWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            WorkFlowTeamMaster oTeam = new WorkFlowTeamMaster
            {
                PROCESS_ID = 1,
                wfTeamMasterInfo = new WfTeamMasterInfo { WF_ID = oDesign.wfMasterInfo.WF_ID, WF_TEAM_NAME = sName },
                wfTeamStageDetails = new List<WfTeamStageDetail>
                {
                    new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 1, OPERATION_ID = 1 } },
                    new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 2, OPERATION_ID = 1 }, wfTeamResUsers = new List<WfTeamResUser> { new WfTeamResUser { USER_ID = AdminUserId(), OPERATION_ID = 1, SEQUENCE = 1, USER_TYPE = (int)CEnumerator.USER_TYPE.ALL } } }
                }
            };
            AssertSucceeded(new GateWay.CMaster().CreateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { oTeam } }));
            return oTeam.wfTeamMasterInfo.WF_TEAM_ID.Value;
        }

        /// <summary>The gateway marks the read obsolete (a compile error for new callers); the host reaches it bound late, as it always has.</summary>
        private static DataResponse GetTeamDetails(string sToken, int iTeamId)
        {
            return (DataResponse)typeof(GateWay.CMaster).GetMethod("GetWFTeamDetails").Invoke(new GateWay.CMaster(), new object[] { Request(sToken, ("WF_TEAM_ID", iTeamId)) });
        }

        [Fact]
        public void WorkflowTeamIsReadBackWithItsStagesLinksAndMembers()
        {
            string sToken = TestSession.Open(20130);
            string sName = Unique("Team");
            DataResponse oDetails = GetTeamDetails(sToken, NewTeam(sToken, sName));
            AssertSucceeded(oDetails);
            Assert.Equal(sName, Field(oDetails.DataList["WF_TEAM_MST"].Single(), "WF_TEAM_NAME").ToString());
            List<List<BaseDataType>> oStages = oDetails.DataList["WF_TEAM_STAGE_DET"];
            Assert.Equal(new[] { "Check", "Approve" }, oStages.Select(r => Field(r, "STAGE_NAME").ToString()));
            Assert.Equal(3, Convert.ToInt32(Field(oStages[1], "TIME_ALLOT")));
            Assert.Equal(new[] { "Checked", "Returned" }, oDetails.DataList["WF_TEAM_LINK_DET"].Select(r => Field(r, "LINK_TEXT").ToString()).OrderBy(x => x));
            List<BaseDataType> oMember = oDetails.DataList["WF_TEAM_STAGE_RES_USERS"].Single();
            Assert.Equal("ADMIN", Field(oMember, "LOGIN_NAME").ToString());
            Assert.Equal(2, Convert.ToInt32(Field(oMember, "STAGE_ID")));
            Assert.Empty(oDetails.DataList["WF_TEAM_STAGE_ESCAL_USERS"]);

            string sSecond = Unique("Team");
            NewTeam(sToken, sSecond);
            DataResponse oList = (DataResponse)typeof(GateWay.CMaster).GetMethod("GetWFTeamList").Invoke(new GateWay.CMaster(), new object[] { Request(sToken) });
            AssertSucceeded(oList);
            List<string> oNames = oList.DataList["ListWFTeams"].Select(r => Field(r, "WF_TEAM_NAME").ToString()).ToList();
            Assert.Contains(sName, oNames);
            Assert.Contains(sSecond, oNames);
        }

        [Fact]
        public void WorkflowTeamReadIsRefusedForATeamIdBelowTwo()
        {
            string sToken = TestSession.Open(20131);
            GrantWorkflowRights(sToken);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            oDesign.wfStageDetails.RemoveAt(1);
            ProcessResponse oDesignRefused = new GateWay.CMaster().CreateWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } });
            Assert.Contains("A workflow needs at least two stages.", oDesignRefused.ProcessDetails[0].Errors);
            DataResponse oRefused = GetTeamDetails(sToken, 1);
            Assert.Contains("Give a valid workflow team or design id", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            Assert.Empty(oRefused.DataList);
        }

        #endregion
    }
}
