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
            ActivityProjectTypes o = objActProjectTypes;
            return Save("ORDER_TYPE_MSTR", "ORDER_TYPE_ID", o.ORDER_TYPE_ID, o.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("ORDER_TYPE_DESC", o.ORDER_TYPE_NAME), ("PLANT_ID", o.PLANT_ID),
                ("CA_CODE", o.CA_CODE), ("FNA_ID", o.FNA_ID), ("OTC_ID", o.OTC_ID), ("SOW_ID", o.SOW_ID), ("LOB", o.LOB), ("IS_ACTIVE", o.IS_ACTIVE));
        }

        /// <summary>Removes (OPERATION_ID Delete), adds (no SOW_ID) or changes a scope of work: its id (1 for a removal), or -1.</summary>
        public int ProjectSOWTypesMaintenance(ActivitySOW objActSOWTypes)
        {
            ActivitySOW o = objActSOWTypes;
            return Save("SOW_MSTR", "SOW_ID", o.SOW_ID, o.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("SOW_DESCRIPTION", o.SOW_DESCRIPTION), ("IS_ACTIVE", o.IS_ACTIVE));
        }
    }
}
