using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The number sequences of the workflow designs (WF_DESIGN_SEQ), one per workflow and plant.</summary>
    public class CWorkFlowDesignSeq : CDBoc
    {
        /// <summary>Every sequence with its workflow's name.</summary>
        public DataSet GetWorkFlowDesignSeq()
        {
            return Read("SELECT S.*, W.WF_NAME FROM WF_DESIGN_SEQ S LEFT JOIN WF_DESIGN_MSTR W ON W.WF_ID = S.WF_ID ORDER BY S.SEQ_NAME");
        }

        /// <summary>A sequence, or null.</summary>
        public WorkFlowDesignSeq GetWorkFlowDesignSeqDetails(int iWorkFlowDesignSeqID)
        {
            return GetWorkFlowDesignSeqDetails(iWorkFlowDesignSeqID, -1);
        }

        /// <summary>A sequence of a plant (-1: of any), or null.</summary>
        public WorkFlowDesignSeq GetWorkFlowDesignSeqDetails(int iWorkFlowDesignSeqID, int iPlantId)
        {
            return ToObject<WorkFlowDesignSeq>(Read("SELECT * FROM WF_DESIGN_SEQ WHERE WF_DESIGN_SEQ_ID = {0} AND " + Match("PLANT_ID", 1), iWorkFlowDesignSeqID, iPlantId).Tables[0]);
        }

        /// <summary>Adds (no WF_DESIGN_SEQ_ID) or changes a sequence: its id, or -1.</summary>
        public int SaveWorkFlowDesignSeq(WorkFlowDesignSeq oWorkFlowDesignSeq)
        {
            return Save("WF_DESIGN_SEQ", "WF_DESIGN_SEQ_ID", oWorkFlowDesignSeq.WF_DESIGN_SEQ_ID, false, ("WF_ID", oWorkFlowDesignSeq.WF_ID), ("PLANT_ID", oWorkFlowDesignSeq.PLANT_ID), ("SEQ_NAME", oWorkFlowDesignSeq.SEQ_NAME), ("PREFIX", oWorkFlowDesignSeq.PREFIX), ("NEXT_NUMBER", oWorkFlowDesignSeq.NEXT_NUMBER));
        }
    }
}
