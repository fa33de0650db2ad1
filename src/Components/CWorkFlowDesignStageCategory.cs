using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The workflow stage categories (WF_STAGE_CATEGORY).</summary>
    public class CWorkFlowDesignStageCategory : CDBoc
    {
        /// <summary>Every row of the workflow stage categories.</summary>
        public DataSet GetWorkFlowDesignStageCategory()
        {
            return Read("SELECT * FROM WF_STAGE_CATEGORY ORDER BY CATEGORY_NAME");
        }

        /// <summary>One row of the workflow stage categories, or null.</summary>
        public WorkFlowDesignStageCategory GetWorkFlowDesignStageCategoryDetails(int iCategoryCode)
        {
            return ToObject<WorkFlowDesignStageCategory>(Read("SELECT * FROM WF_STAGE_CATEGORY WHERE CATEGORY_CODE = {0}", iCategoryCode).Tables[0]);
        }

        /// <summary>Adds (no CATEGORY_CODE) or changes a row of the workflow stage categories: its CATEGORY_CODE, or -1.</summary>
        public int SaveWorkFlowDesignStageCategory(WorkFlowDesignStageCategory oCategory)
        {
            return Save("WF_STAGE_CATEGORY", "CATEGORY_CODE", oCategory.CATEGORY_CODE, false, ("CATEGORY_NAME", oCategory.CATEGORY_NAME), ("IS_ACTIVE", oCategory.IS_ACTIVE));
        }
    }
}
