using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The units (UNIT_MSTR).</summary>
    public class CUnit : CDBoc
    {
        /// <summary>Every row of the units.</summary>
        public DataSet GetUnitData()
        {
            return Read("SELECT * FROM UNIT_MSTR ORDER BY UNIT_NAME");
        }

        /// <summary>One row of the units, or null.</summary>
        public Unit GetUnitDetails(int iUnitID)
        {
            return ToObject<Unit>(Read("SELECT * FROM UNIT_MSTR WHERE UNIT_ID = {0}", iUnitID).Tables[0]);
        }

        /// <summary>Adds (no UNIT_ID) or changes a row of the units: its UNIT_ID, or -1.</summary>
        public int SaveUnit(Unit oUnit)
        {
            return Save("UNIT_MSTR", "UNIT_ID", oUnit.UNIT_ID, false, ("UNIT_CODE", oUnit.UNIT_CODE), ("UNIT_NAME", oUnit.UNIT_NAME), ("IS_ACTIVE", oUnit.IS_ACTIVE));
        }
    }
}
