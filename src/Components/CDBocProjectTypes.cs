using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The project types (ORDER_TYPE_MSTR, the types projects, cost codes and activities name) and scopes of work (SOW_MSTR).</summary>
    public class CDBocProjectTypes : CDBoc
    {
        /// <summary>Removes (OPERATION_ID Delete), adds (ORDER_TYPE_ID 0) or changes a project type: its id (1 for a removal), or -1.</summary>
        public int ProjectTypesMaintenance(ActivityProjectTypes objActProjectTypes)
        {
            return Save("ORDER_TYPE_MSTR", "ORDER_TYPE_ID", objActProjectTypes.ORDER_TYPE_ID, objActProjectTypes.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("ORDER_TYPE_DESC", objActProjectTypes.ORDER_TYPE_NAME), ("PLANT_ID", objActProjectTypes.PLANT_ID),
                ("CA_CODE", objActProjectTypes.CA_CODE), ("FNA_ID", objActProjectTypes.FNA_ID), ("OTC_ID", objActProjectTypes.OTC_ID), ("SOW_ID", objActProjectTypes.SOW_ID), ("LOB", objActProjectTypes.LOB), ("IS_ACTIVE", objActProjectTypes.IS_ACTIVE));
        }

        /// <summary>Removes (OPERATION_ID Delete), adds (no SOW_ID) or changes a scope of work: its id (1 for a removal), or -1.</summary>
        public int ProjectSOWTypesMaintenance(ActivitySOW objActSOWTypes)
        {
            return Save("SOW_MSTR", "SOW_ID", objActSOWTypes.SOW_ID, objActSOWTypes.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("SOW_DESCRIPTION", objActSOWTypes.SOW_DESCRIPTION), ("IS_ACTIVE", objActSOWTypes.IS_ACTIVE));
        }
    }
}
