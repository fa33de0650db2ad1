using System.Data;
using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The workflow stages of the activities (WF_STAGES) and the other documents of a project type.</summary>
    public class CDBocActivityMaint : CDBoc
    {
        /// <summary>Removes (OPERATION_ID Delete), adds (STAGE_ID 0) or changes a stage: its id (1 for a removal), or -1.</summary>
        public int SaveActivityWorkflowMaintainance(ActivityWorkflow objActiveDetailsMaint)
        {
            return Save("WF_STAGES", "STAGE_ID", objActiveDetailsMaint.STAGE_ID, objActiveDetailsMaint.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("WF_ID", objActiveDetailsMaint.WF_ID), ("PLANT_ID", objActiveDetailsMaint.PLANT_ID), ("PROJ_TYPE_ID", objActiveDetailsMaint.PROJ_TYPE_ID),
                ("STAGE_NAME", objActiveDetailsMaint.STAGE_NAME), ("STAGE_SEQUENCE", objActiveDetailsMaint.STAGE_SEQUENCE), ("WF_TEAM_ID", objActiveDetailsMaint.WF_TEAM_ID), ("IS_ACTIVE", objActiveDetailsMaint.IS_ACTIVE));
        }

        /// <summary>The additional (other) documents uploaded for project type ProjectTypeID.</summary>
        public DataSet getAllOtherDocs(int ProjectTypeID)
        {
            return Read("SELECT * FROM STAGE_DOCUMENTS WHERE IS_ADDITIONAL = 1 AND PROJ_TYPE_ID = {0} ORDER BY DOC_ID", ProjectTypeID);
        }
    }
}
