using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The sub-activities (SUB_ACTIVITY) of a plant and project type.</summary>
    public class CDBocSubActivityDetails : CDBoc
    {
        /// <summary>
        /// Saves the sub-activity (removed on OPERATION_ID Delete, added when it has no id), then each
        /// activity on its child node that names a sub-activity. Returns its id (1 for a removal), or -1.
        /// </summary>
        public int SubActivityMaintainance(SubActivityDetails objSubActivities)
        {
            int iResult = SaveOne(objSubActivities);
            if (iResult > 0 && objSubActivities.objDocumentActivitesChildNode?.DocumentActivityCollection != null)
            {
                foreach (SubActivityDetails objActivity in objSubActivities.objDocumentActivitesChildNode.DocumentActivityCollection)
                {
                    if (objActivity.SUB_ACTIVITY_ID.HasValue && SaveOne(objActivity) < 0)
                    {
                        return -1;
                    }
                }
            }
            return iResult;
        }

        private int SaveOne(SubActivityDetails o)
        {
            return Save("SUB_ACTIVITY", "SUB_ACTIVITY_ID", o.SUB_ACTIVITY_ID, o.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("SUB_ACTIVITY_DESCRIPTION", o.SUB_ACTIVITY_DESCRIPTION),
                ("PLANT_ID", o.PLANT_ID), ("PROJ_TYPE_ID", o.PROJ_TYPE_ID), ("DOC_CATEGORY_ID", o.DOC_CATEGORY_ID), ("IS_ACTIVE", o.IS_ACTIVE));
        }
    }
}
