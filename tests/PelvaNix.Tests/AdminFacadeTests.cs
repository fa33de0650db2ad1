using Wrench_DataContract.Master;
using Wrench_Shared;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Job 16, the legacy admin facade (CMaster.103/.104) over its components.</summary>
    public class AdminFacadeTests
    {
        [Fact]
        public void SavedPlantIsReadBackAndChangedUnderItsId()
        {
            CBaton oBaton = new CBaton();
            CMaster oMaster = new CMaster(ref oBaton);
            int iPlantId = oMaster.SavePlant(new Plant { PLANT_CODE = "P-16", PLANT_NAME = "Plant sixteen", IS_ACTIVE = 1 });
            Assert.True(iPlantId > 0);

            Assert.Equal(iPlantId, oMaster.SavePlant(new Plant { PLANT_ID = iPlantId, PLANT_CODE = "P-16", PLANT_NAME = "Plant renamed", IS_ACTIVE = 1 }));
            Plant oRead = oMaster.GetPlantDetails(iPlantId);
            Assert.Equal("Plant renamed", oRead.PLANT_NAME);
            Assert.Equal(1, oMaster.GetUserPlants(1, true, 50, 1).Value.FindAll(p => p.PLANT_ID == iPlantId).Count);
        }
    }
}
