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
            ActivityDiscplines o = objDiscipline;
            return Save("DISCIPLINE_MSTR", "DISCPLINE_ID", o.DISCPLINE_ID, o.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("DISCPLINE_CODE", o.DISCPLINE_CODE),
                ("DISCPLINE_DESCRIPTION", o.DISCPLINE_DESCRIPTION), ("PLANT_ID", o.PLANT_ID), ("IS_ACTIVE", o.IS_ACTIVE));
        }
    }
}
