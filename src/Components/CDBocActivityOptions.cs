using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>
    /// The activity catalogues the document centre offers (sub-activities, disciplines, project types,
    /// scopes of work, workflow stages) and the documents uploaded at the stages. An int key of -1
    /// matches any row, an ActiveFlag of -1 active and inactive rows alike.
    /// </summary>
    public class CDBocActivityOptions : CDBoc
    {
        #region Catalogues

        /// <summary>The sub-activities of a plant and project type.</summary>
        public List<SubActivityDetails> getSubActivity(int PlantID, int ProjTypeId, int ActiveFlag)
        {
            return ToList<SubActivityDetails>(Read("SELECT * FROM SUB_ACTIVITY WHERE " + Match("PLANT_ID", 0) + " AND " + Match("PROJ_TYPE_ID", 1) + " AND " + Match("IS_ACTIVE", 2) +
                " ORDER BY SUB_ACTIVITY_DESCRIPTION", PlantID, ProjTypeId, ActiveFlag).Tables[0]);
        }

        /// <summary>The active sub-activities of a plant and project type by document category.</summary>
        public DataSet getDocCatgSubActivity(int PlantID, int ProjTypeId)
        {
            return Read("SELECT DOC_CATEGORY_ID, SUB_ACTIVITY_ID, SUB_ACTIVITY_DESCRIPTION FROM SUB_ACTIVITY WHERE IS_ACTIVE = 1 AND " + Match("PLANT_ID", 0) + " AND " + Match("PROJ_TYPE_ID", 1) +
                " ORDER BY DOC_CATEGORY_ID, SUB_ACTIVITY_DESCRIPTION", PlantID, ProjTypeId);
        }

        /// <summary>The disciplines of a plant.</summary>
        public List<ActivityDiscplines> getDisciplines(int PlantID, int ActiveFlag)
        {
            return ToList<ActivityDiscplines>(Read("SELECT * FROM DISCIPLINE_MSTR WHERE " + Match("PLANT_ID", 0) + " AND " + Match("IS_ACTIVE", 1) + " ORDER BY DISCPLINE_CODE", PlantID, ActiveFlag).Tables[0]);
        }

        /// <summary>The project types of a plant, cost code, functional area and OTC.</summary>
        public List<ActivityProjectTypes> getProjectTypes(int PlantID, int CACode, int ActiveFlag, int FNAID, int OTCID)
        {
            return ToList<ActivityProjectTypes>(Read(PROJECT_TYPES, PlantID, CACode, ActiveFlag, FNAID, OTCID).Tables[0]);
        }

        /// <summary>The same project types as getProjectTypes with their line of business (LOB).</summary>
        public DataSet getProjectTypesForLOB(int PlantID, int CACode, int ActiveFlag, int FNAID, int OTCID)
        {
            return Read(PROJECT_TYPES, PlantID, CACode, ActiveFlag, FNAID, OTCID);
        }

        /// <summary>The scopes of work.</summary>
        public List<ActivitySOW> getSOWDetails()
        {
            return ToList<ActivitySOW>(Read("SELECT * FROM SOW_MSTR ORDER BY SOW_DESCRIPTION").Tables[0]);
        }

        #endregion

        #region Stages

        /// <summary>The stages of a workflow for a plant and project type, in their sequence.</summary>
        public List<ActivityWorkflow> getWorkflowStages(int PlantID, int WorkflowID, int ActiveFlag, int ProjTypeId)
        {
            return ToList<ActivityWorkflow>(Read("SELECT * FROM WF_STAGES WHERE " + STAGES + " ORDER BY STAGE_SEQUENCE", PlantID, WorkflowID, ActiveFlag, ProjTypeId).Tables[0]);
        }

        /// <summary>The stages of getWorkflowStages at which operation OperationId has uploaded documents.</summary>
        public List<ActivityWorkflow> getPreviousStage(int PlantID, int WorkflowID, int ActiveFlag, int ProjTypeId, int OperationId)
        {
            return ToList<ActivityWorkflow>(Read("SELECT * FROM WF_STAGES WHERE " + STAGES + " AND STAGE_ID IN (SELECT STAGE_ID FROM STAGE_DOCUMENTS WHERE OPERATION_ID = {4}) ORDER BY STAGE_SEQUENCE",
                PlantID, WorkflowID, ActiveFlag, ProjTypeId, OperationId).Tables[0]);
        }

        /// <summary>The documents uploaded at a stage for the nine keys.</summary>
        public DataSet getPreviousStageUploadedDocs(int miWF_ID, int miProjTypeID, int miDocTYPE, int miDocCATID, int miDocSTYPE, int miDocDISPLINE, int miStageID, int miRevisionNo, int miOPERATIONID)
        {
            return Read("SELECT * FROM STAGE_DOCUMENTS WHERE " + DOCUMENTS + " AND " + Match("DOC_STYPE", 7) + " AND " + Match("REVISION_NO", 8) + " ORDER BY DOC_ID",
                miWF_ID, miProjTypeID, miDocTYPE, miDocCATID, miDocDISPLINE, miStageID, miOPERATIONID, miDocSTYPE, miRevisionNo);
        }

        /// <summary>The additional documents uploaded at a stage for the seven keys.</summary>
        public DataSet getAdditionalData(int miWF_ID, int miProjTypeID, int miDocTYPE, int miDocCATID, int miDocDISPLINE, int miStageID, int miOPERATIONID)
        {
            return Read("SELECT * FROM STAGE_DOCUMENTS WHERE IS_ADDITIONAL = 1 AND " + DOCUMENTS + " ORDER BY DOC_ID", miWF_ID, miProjTypeID, miDocTYPE, miDocCATID, miDocDISPLINE, miStageID, miOPERATIONID);
        }

        #endregion

        #region Private

        private const string PROJECT_TYPES = "SELECT *, ORDER_TYPE_DESC AS ORDER_TYPE_NAME FROM ORDER_TYPE_MSTR WHERE (({0}::int = -1 OR PLANT_ID = {0}::int) AND ({1}::int = -1 OR CA_CODE = {1}::int) AND ({2}::int = -1 OR IS_ACTIVE = {2}::int) " +
            "AND ({3}::int = -1 OR FNA_ID = {3}::int) AND ({4}::int = -1 OR OTC_ID = {4}::int)) ORDER BY ORDER_TYPE_NAME";

        private const string STAGES = "({0}::int = -1 OR PLANT_ID = {0}::int) AND ({1}::int = -1 OR WF_ID = {1}::int) AND ({2}::int = -1 OR IS_ACTIVE = {2}::int) AND ({3}::int = -1 OR PROJ_TYPE_ID = {3}::int)";

        private const string DOCUMENTS = "({0}::int = -1 OR WF_ID = {0}::int) AND ({1}::int = -1 OR PROJ_TYPE_ID = {1}::int) AND ({2}::int = -1 OR DOC_TYPE = {2}::int) AND ({3}::int = -1 OR DOC_CAT_ID = {3}::int) " +
            "AND ({4}::int = -1 OR DOC_DISCIPLINE = {4}::int) AND ({5}::int = -1 OR STAGE_ID = {5}::int) AND ({6}::int = -1 OR OPERATION_ID = {6}::int)";

        #endregion
    }
}
