using System.Collections.Generic;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The plants of a functional area (FNA_PLANTS).</summary>
    public class CDBocUserPlant : CDBoc
    {
        /// <summary>The active plants of functional area FNA_ID (all active plants when -1).</summary>
        public List<UserPlants> getUserPlant(int FNA_ID)
        {
            return ToList<UserPlants>(Read("SELECT P.PLANT_ID, P.PLANT_NAME FROM PLANT_MSTR P WHERE P.IS_ACTIVE = 1 AND ({0}::int = -1 OR P.PLANT_ID IN (SELECT PLANT_ID FROM FNA_PLANTS WHERE FNA_ID = {0}::int)) ORDER BY P.PLANT_NAME", FNA_ID).Tables[0]);
        }
    }
}
