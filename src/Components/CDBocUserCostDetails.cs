using System.Data;

namespace PelvaNix
{
    /// <summary>The users set on cost keys (USER_COST_DETAILS: workflow, project type, cost code, plant, OTC, functional area, PSE).</summary>
    public class CDBocUserCostDetails : CDBoc
    {
        /// <summary>The user rows of the keys, each matched as given (-1 matches any).</summary>
        public DataSet getUserCostDetails(int WF_ID, int PROJECTTYPES, int CACODE, int PLANTID, int OTCCODE, int FNACODE, int PSECODE)
        {
            return Read("SELECT D.*, U.USER_NAME FROM USER_COST_DETAILS D LEFT JOIN USER_MSTR U ON U.USER_ID = D.USER_ID WHERE ({0}::int = -1 OR D.WF_ID = {0}::int) " +
                "AND ({1}::int = -1 OR D.PROJ_TYPE_ID = {1}::int) AND ({2}::int = -1 OR D.CA_CODE = {2}::int) AND ({3}::int = -1 OR D.PLANT_ID = {3}::int) " +
                "AND ({4}::int = -1 OR D.OTC_CODE = {4}::int) AND ({5}::int = -1 OR D.FNA_CODE = {5}::int) AND ({6}::int = -1 OR D.PSE_CODE = {6}::int)",
                WF_ID, PROJECTTYPES, CACODE, PLANTID, OTCCODE, FNACODE, PSECODE);
        }
    }
}
