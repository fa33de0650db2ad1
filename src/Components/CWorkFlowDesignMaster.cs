using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The workflow designs (WF_DESIGN_MSTR) with their stages (WF_DESIGN_STAGES) and the links between them (WF_DESIGN_LINKS).</summary>
    public class CWorkFlowDesignMaster : CDBoc
    {
        #region Read

        /// <summary>Every design; the value lists the designs that workflow stages or number sequences use.</summary>
        public KeyValuePair<List<WorkFlowDesignMaster>, List<int>> GetWorkFlowDesignMasterData()
        {
            DataSet oData = Read(Sql("SELECT * FROM WF_DESIGN_MSTR ORDER BY WF_NAME"), Sql("SELECT WF_ID FROM WF_STAGES UNION SELECT WF_ID FROM WF_DESIGN_SEQ"));
            List<WorkFlowDesignMaster> oDesigns = ToList<WorkFlowDesignMasterInfo>(oData.Tables[0]).Select(x => new WorkFlowDesignMaster { wfMasterInfo = x }).ToList();
            List<int> oUsed = oData.Tables[1].Rows.Cast<DataRow>().Where(r => !r.IsNull(0)).Select(r => System.Convert.ToInt32(r[0])).ToList();
            return new KeyValuePair<List<WorkFlowDesignMaster>, List<int>>(oDesigns, oUsed.Where(x => oDesigns.Any(d => d.wfMasterInfo.WF_ID == x)).ToList());
        }

        /// <summary>A design of a plant (-1: of any) with its stages and links, or null.</summary>
        public WorkFlowDesignMaster GetWorkFlowDesignMasterDetails(int iWorkFlowDesignID, int iPlantId)
        {
            DataSet oData = Read(Sql("SELECT * FROM WF_DESIGN_MSTR WHERE WF_ID = {0} AND " + Match("PLANT_ID", 1), iWorkFlowDesignID, iPlantId),
                Sql("SELECT * FROM WF_DESIGN_STAGES WHERE WF_ID = {0} ORDER BY STAGE_ID", iWorkFlowDesignID), Sql("SELECT * FROM WF_DESIGN_LINKS WHERE WF_ID = {0} ORDER BY LINK_ID", iWorkFlowDesignID));
            WorkFlowDesignMasterInfo oInfo = ToObject<WorkFlowDesignMasterInfo>(oData.Tables[0]);
            return oInfo == null ? null : new WorkFlowDesignMaster
            {
                wfMasterInfo = oInfo,
                wfStageDetails = ToList<WorkFlowDesignStageDetails>(oData.Tables[1]),
                wfStageLinkDetails = ToList<WorkFlowDesignStageLinkDetails>(oData.Tables[2])
            };
        }

        /// <summary>The highest stage id of all designs (0 when there is none).</summary>
        public int GetMaxStageIDOfWorkFlowDesign()
        {
            return Scalar("SELECT COALESCE(MAX(STAGE_ID), 0) FROM WF_DESIGN_STAGES");
        }

        #endregion

        #region Save

        /// <summary>
        /// Adds (no WF_ID) or changes a design and sets its stages and links to the listed ones (those
        /// with OPERATION_ID Delete left out). Returns the WF_ID, or -1.
        /// </summary>
        public int SaveWorkFlowDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            WorkFlowDesignMasterInfo o = oWorkFlowDesignMaster.wfMasterInfo ?? new WorkFlowDesignMasterInfo();
            int iWfId = Save("WF_DESIGN_MSTR", "WF_ID", o.WF_ID, false, ("WF_NAME", o.WF_NAME), ("FILE_ID", o.FILE_ID), ("ZOOM_PIXEL", o.ZOOM_PIXEL), ("PROCESS_ID", oWorkFlowDesignMaster.PROCESS_ID));
            if (iWfId <= 0)
            {
                return -1;
            }
            int iDelete = (int)CEnumerator.Action.DELETE;
            List<SQL> oStatements = new List<SQL> { Sql("DELETE FROM WF_DESIGN_LINKS WHERE WF_ID = {0}", iWfId), Sql("DELETE FROM WF_DESIGN_STAGES WHERE WF_ID = {0}", iWfId) };
            oStatements.AddRange(oWorkFlowDesignMaster.wfStageDetails.Where(x => x.OPERATION_ID != iDelete).Select(x => Insert("WF_DESIGN_STAGES", x, ("WF_ID", iWfId))));
            oStatements.AddRange(oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.OPERATION_ID != iDelete).Select(x => Insert("WF_DESIGN_LINKS", x, ("WF_ID", iWfId))));
            return Execute(oStatements) < 0 ? -1 : iWfId;
        }

        /// <summary>Deletes a design with its stages and links: 1, or -1.</summary>
        public int DeleteWorkFlowDesign(int iWorkFlowDesignSeqID)
        {
            return Execute(Sql("DELETE FROM WF_DESIGN_LINKS WHERE WF_ID = {0}", iWorkFlowDesignSeqID), Sql("DELETE FROM WF_DESIGN_STAGES WHERE WF_ID = {0}", iWorkFlowDesignSeqID),
                Sql("DELETE FROM WF_DESIGN_MSTR WHERE WF_ID = {0}", iWorkFlowDesignSeqID));
        }

        #endregion
    }
}
