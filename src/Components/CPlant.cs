using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The plants (PLANT_MSTR) and the plants of a user (USER_PLANTS).</summary>
    public class CPlant : CDBoc
    {
        #region Plants

        /// <summary>Every plant.</summary>
        public DataSet GetPlantData()
        {
            return Read("SELECT * FROM PLANT_MSTR ORDER BY PLANT_NAME");
        }

        /// <summary>Every plant, for callers that read them as a data set apart from the page.</summary>
        public DataSet GetPlantData_Async()
        {
            return GetPlantData();
        }

        /// <summary>A plant, or null.</summary>
        public Plant GetPlantDetails(int iPlantID)
        {
            return ToObject<Plant>(GetPlantDetails_Async(iPlantID).Tables[0]);
        }

        /// <summary>A plant as a data set.</summary>
        public DataSet GetPlantDetails_Async(int iPlantID)
        {
            return Read("SELECT * FROM PLANT_MSTR WHERE PLANT_ID = {0}", iPlantID);
        }

        /// <summary>Adds (no PLANT_ID) or changes a plant: its id, or -1.</summary>
        public int SavePlant(Plant oPlant)
        {
            return Save("PLANT_MSTR", "PLANT_ID", oPlant.PLANT_ID, false, ("PLANT_CODE", oPlant.PLANT_CODE), ("PLANT_NAME", oPlant.PLANT_NAME), ("BRANCH_ID", oPlant.BRANCH_ID), ("IS_ACTIVE", oPlant.IS_ACTIVE));
        }

        #endregion

        #region User plants

        /// <summary>
        /// One page (pageNo from 1) of the plants of a user, or of every plant when getAsAdmin, with
        /// IS_DEFAULT set on the user's default; the key is the count of all of them.
        /// </summary>
        public KeyValuePair<int, List<Plant>> GetUserPlants(int userId, bool getAsAdmin, int recordPerPage, int pageNo)
        {
            DataSet oData = Read(Sql("SELECT P.PLANT_ID, P.PLANT_CODE, P.PLANT_NAME, P.BRANCH_ID, P.IS_ACTIVE, COALESCE(UP.IS_DEFAULT, 0) AS IS_DEFAULT " + USER_PLANTS +
                    " ORDER BY P.PLANT_NAME LIMIT {2} OFFSET {3}", userId, getAsAdmin, recordPerPage, (pageNo - 1) * recordPerPage),
                Sql("SELECT COUNT(*) " + USER_PLANTS, userId, getAsAdmin));
            return new KeyValuePair<int, List<Plant>>(System.Convert.ToInt32(oData.Tables[1].Rows[0][0]), ToList<Plant>(oData.Tables[0]));
        }

        /// <summary>Makes a plant of the user the default one: false when the plant is not the user's.</summary>
        public bool UpdateDefaultPlant(int iUserId, int iPlantId)
        {
            return Scalar("SELECT COUNT(*) FROM USER_PLANTS WHERE USER_ID = {0} AND PLANT_ID = {1}", iUserId, iPlantId) > 0
                && Execute(Sql("UPDATE USER_PLANTS SET IS_DEFAULT = CASE WHEN PLANT_ID = {1} THEN 1 ELSE 0 END WHERE USER_ID = {0}", iUserId, iPlantId)) > 0;
        }

        #endregion

        #region Private

        /// <summary>The plants of user {0}, or every plant when {1} is 1.</summary>
        private const string USER_PLANTS = "FROM PLANT_MSTR P LEFT JOIN USER_PLANTS UP ON UP.PLANT_ID = P.PLANT_ID AND UP.USER_ID = {0}::int WHERE {1}::int = 1 OR UP.USER_ID IS NOT NULL";

        #endregion
    }
}
