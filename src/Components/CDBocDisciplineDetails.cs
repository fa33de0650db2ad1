using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The disciplines (DISCIPLINE_MSTR) of a plant.</summary>
    public class CDBocDisciplineDetails : CDBoc
    {
        /// <summary>Removes (OPERATION_ID Delete), adds (no id) or changes a discipline: its id (1 for a removal), or -1.</summary>
        public int DisciplinesMaintainance(ActivityDiscplines objDiscipline)
        {
            return Save("DISCIPLINE_MSTR", "DISCPLINE_ID", objDiscipline.DISCPLINE_ID, objDiscipline.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("DISCPLINE_CODE", objDiscipline.DISCPLINE_CODE),
                ("DISCPLINE_DESCRIPTION", objDiscipline.DISCPLINE_DESCRIPTION), ("PLANT_ID", objDiscipline.PLANT_ID), ("IS_ACTIVE", objDiscipline.IS_ACTIVE));
        }
    }
}
