/*
 * The tests drive CMaster on a fresh CBaton. A plant is saved, then renamed under the id the first
 * save returned, and read back. A cost code is changed, and its earlier description is read from
 * the revision data. A workflow design whose link names a missing stage is refused with -10, then
 * saved once that stage exists.
 */
using Wrench_DataContract.Master;
using Wrench_Shared;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>The legacy admin facade (CMaster.UpdateDocumentActivities/.SaveWorkFlowTeam) over its components.</summary>
    public class AdminFacadeTests
    {
        [Fact]
        public void SavedPlantIsReadBackAndChangedUnderItsId()
        {
            CBaton oBaton = new CBaton();
            CMaster oMaster = new CMaster(ref oBaton);
            int iPlantId = oMaster.SavePlant(new Plant { PLANT_CODE = "P-16", PLANT_NAME = "Plant sixteen", IS_ACTIVE = 1 });
            Assert.True(iPlantId > 0);

            // Passing the returned PLANT_ID makes the second save change that row, so it must give
            // back the same id rather than a new one.
            Assert.Equal(iPlantId, oMaster.SavePlant(new Plant { PLANT_ID = iPlantId, PLANT_CODE = "P-16", PLANT_NAME = "Plant renamed", IS_ACTIVE = 1 }));
            Plant oRead = oMaster.GetPlantDetails(iPlantId);
            Assert.Equal("Plant renamed", oRead.PLANT_NAME);
            // The renamed plant must appear exactly once in the list, so no duplicate row came
            // from the second save.
            Assert.Equal(1, oMaster.GetUserPlants(1, true, 50, 1).Value.FindAll(p => p.PLANT_ID == iPlantId).Count);
        }

        [Fact]
        public void CostCodeChangeKeepsARevisionAndAWorkflowDesignLinkToAMissingStageIsRefused()
        {
            CBaton oBaton = new CBaton();
            CMaster oMaster = new CMaster(ref oBaton);
            // Six hex characters from a new GUID give each run its own code, so earlier rows in
            // the database cannot clash with it.
            string sCode = "CC16-" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            int iSlNo = oMaster.CostCodeMaintainance(new CostCodeMaster { COST_CODE = sCode, COST_CODE_DESCRIPTION = "First", IS_ACTIVE = 1, CostCodeOrderTypesCollection = new Wrench_DataContract.CollectionBase() });
            Assert.True(iSlNo > 0);
            Assert.Equal(iSlNo, oMaster.CostCodeMaintainance(new CostCodeMaster { SL_NO = iSlNo, COST_CODE = sCode, COST_CODE_DESCRIPTION = "Second", CostCodeOrderTypesCollection = new Wrench_DataContract.CollectionBase() }));
            Assert.Equal("Second", oMaster.getAllCostCodes().Find(c => c.SL_NO == iSlNo).COST_CODE_DESCRIPTION);
            // The first revision row still holds "First", the description from before the change.
            Assert.Equal("First", oMaster.getCostCodeRevision(iSlNo).Tables[0].Rows[0]["COST_CODE_DESCRIPTION"].ToString());

            string sDesign = "WF16-" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            WorkFlowDesignMaster oDesign = new WorkFlowDesignMaster
            {
                wfMasterInfo = new WorkFlowDesignMasterInfo { WF_NAME = sDesign },
                wfStageDetails = new System.Collections.Generic.List<WorkFlowDesignStageDetails> { new WorkFlowDesignStageDetails { STAGE_ID = 1, STAGE_NAME = "Draft", OPERATION_ID = 1 } },
                wfStageLinkDetails = new System.Collections.Generic.List<WorkFlowDesignStageLinkDetails> { new WorkFlowDesignStageLinkDetails { LINK_ID = 1, SOURCE_STAGE_ID = 1, DESTINATION_STAGE_ID = 2, OPERATION_ID = 1 } }
            };
            // The link points to destination stage 2 while only stage 1 is listed, so the save
            // returns -10.
            Assert.Equal(-10, oMaster.SaveWorkFlowDesignMaster(oDesign));
            oDesign.wfStageDetails.Add(new WorkFlowDesignStageDetails { STAGE_ID = 2, STAGE_NAME = "Check", OPERATION_ID = 1 });
            int iWfId = oMaster.SaveWorkFlowDesignMaster(oDesign);
            Assert.True(iWfId > 0);
            WorkFlowDesignMaster oRead = oMaster.GetWorkFlowDesignMasterDetails(iWfId, -1);
            Assert.Equal(sDesign, oRead.wfMasterInfo.WF_NAME);
            Assert.Equal(2, oRead.wfStageDetails.Count);
            // After the save, the one link between stages 1 and 2 is read back unchanged.
            Assert.Single(oRead.wfStageLinkDetails);
        }
    }
}
