/*
 * Exposes master-data operations as a thin pass-through layer: cost codes, user roles, emails,
 * configuration, AD groups, Windows authentication, user plants, user costs, activity options and
 * document-upload lookups. Each forwarding method creates a new data-layer object, passes its
 * arguments on unchanged and returns the result as is, so CMaster keeps no state between calls.
 * The cost-code, user-role, configuration and sub-activity maintenance methods first copy the
 * input's child collection into a new CollectionBase through an Update helper. That copy is then
 * either attached to a new carrier node on the input object or passed to the data layer as a
 * second argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region CostCode
        /// <summary>
        /// Builds a new CDBocCostCodeMaster for this call only and returns its list unchanged; no
        /// filtering or caching happens here.
        /// </summary>
        public List<CostCodeMaster> getCostCodes()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getCostCodes();  
        }
        /// <summary>
        /// Forwards to getAllCostCodes on a fresh data-layer object; how this differs from
        /// getCostCodes is decided in the data layer, not in this method.
        /// </summary>
        public List<CostCodeMaster> getAllCostCodes()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getAllCostCodes();
        }

        /// <summary>
        /// Same pattern as the other cost-code getters, with no arguments to pass.
        /// </summary>
        public List<CostCodeMaster> getCostCodesForVRS()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getCostCodesForVRS();
        }

        /// <summary>
        /// OPERATION_ID goes to the data layer untouched; no range or existence check is made here.
        /// </summary>
        public List<CostCodeMaster> getAllCostCodesForReplace (int OPERATION_ID )
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getAllCostCodesForReplace(OPERATION_ID);
        }
        


        /// <summary>
        /// Mutates the input: any existing costCodeMasterChildNode is replaced by a new
        /// CostCodeMaster that serves only as a carrier for the order-type collection, and the save
        /// runs after that.
        /// </summary>
        public int CostCodeMaintainance(CostCodeMaster objCostCodeMaster)
        {
            // Runs before the carrier node is built, because the node's
            // CostCodeOrderTypesCollection is set from this result.
            CollectionBase objCostCodeMasterCollectionBase = UpdateCostCodeOrderTypes(objCostCodeMaster);

            CostCodeMaster objCostCodeMasterChildNode1 = new CostCodeMaster();
            objCostCodeMasterChildNode1.CostCodeOrderTypesCollection = objCostCodeMasterCollectionBase;
            // Attaching the node before the save call is what lets the data layer see the order
            // types; without it the data layer would read whatever node the caller left there.
            objCostCodeMaster.costCodeMasterChildNode = objCostCodeMasterChildNode1;

            CDBocCostCodeMaster objDBOCCostCode = new CDBocCostCodeMaster();

            return objDBOCCostCode.CostCodeMaintainance(objCostCodeMaster);
        }

        /// <summary>
        /// SL_NO is passed through, and the revision data comes back as an untyped DataSet.
        /// </summary>
        public DataSet getCostCodeRevision( int SL_NO)
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getCostCodeRevision(SL_NO);
        }

        /// <summary>
        /// This and the next four trigger getters each create their own CDBocCostCodeMaster and
        /// return its single CostCodeMaster result unchanged.
        /// </summary>
        public CostCodeMaster getDirectCostTrigger()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getDirectCostTrigger();
        }

        public CostCodeMaster getOTCTrigger()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getOTCTrigger();
        }

        public CostCodeMaster getFunctionalAreaTrigger()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getFunctionalAreaTrigger();
        }

        public CostCodeMaster getPSETrigger()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getPSETrigger();
        }

        public CostCodeMaster getActiveTrigger()
        {
            CDBocCostCodeMaster objDBOCCostCodeMaster = new CDBocCostCodeMaster();
            return objDBOCCostCodeMaster.getActiveTrigger();
        }

        /// <summary>
        /// SL_NO selects what the data layer restores; the int it returns is passed back as is.
        /// </summary>
        public int CostCodeRestore (int SL_NO)
        {
            CDBocCostCodeMaster objDBOCCostCodeRestore = new CDBocCostCodeMaster();
            return objDBOCCostCodeRestore.CostCodeRestore( SL_NO);
        }
      
        #endregion

        #region Userroles

        /// <summary>
        /// Forwards to getUserRoles, whose name differs from this method's.
        /// </summary>
        public List<UserGroup> getUserRole()
        {
            CDBocUserRoles objDBOCUserRole = new CDBocUserRoles();
            return objDBOCUserRole.getUserRoles();
        }


        /// <summary>
        /// USER_ROLE_ID is passed through; the result is a DataSet rather than a typed list.
        /// </summary>
        public DataSet getMandatoryUserRole(int USER_ROLE_ID)
        {
              CDBocUserRoles objDBOCUserRole = new CDBocUserRoles();
              return objDBOCUserRole.getMandatoryUserRole(USER_ROLE_ID);
        }
        /// <summary>
        /// Unlike the cost-code save, the copied privilege mappings are not attached to objUser but
        /// are passed beside it as a second argument.
        /// </summary>
        public int UserRolesMaintainance(UserGroup objUser)
        {
            // A null UserGroupPrivilegeMappingCollection throws here, before any data-layer object
            // is created, so nothing reaches the save.
            CollectionBase objUserCollectionBase = UpdateUserGroupPrivilegeMapping(objUser);
            CDBocUserRoles objDBOCUserRoles = new CDBocUserRoles();
            return objDBOCUserRoles.UserRolesMaintainance(objUser, objUserCollectionBase);
        }
        #endregion

        #region Utilities
        #region Emails

        /// <summary>
        /// The Email object is handed over whole, with no copying of child collections.
        /// </summary>
        public int EmailMaintainance(Email objEmail)
        {
            CDBocEmail objEmailDBOC = new CDBocEmail();
            return objEmailDBOC.EmailMaintainance(objEmail);
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Returns the data layer's Config list unchanged.
        /// </summary>
        public List<Config> getConfigValues()
        {
            CDBocConfig objDBOCConfig = new CDBocConfig();
            return objDBOCConfig.getConfigValues();
        }
        /// <summary>
        /// Uses the same CDBocConfig type as getConfigValues, but returns a DataSet.
        /// </summary>
        public DataSet getKnowledgeBaseLink()
        {
            CDBocConfig objDBOCRimConfig = new CDBocConfig();
            return objDBOCRimConfig.getKnowledgeBaseLink();
        }

        public DataSet getSiteGuide()
        {
            CDBocConfig objDBOCRimConfig = new CDBocConfig();
            return objDBOCRimConfig.getSiteGuide();
        }

        /// <summary>
        /// The data-layer method is named addMaintenance, but it receives both the Config and the
        /// copied ConfigCodes collection.
        /// </summary>
        public int SINMaintenance(Config objConfig)
        {
            // A null ConfigCodes fails here, before the save call is reached.
            CollectionBase objConfigCodesCollectionBase = UpdateConfigCodes(objConfig);
            CDBocConfig objDBOCConfig = new CDBocConfig();
            return objDBOCConfig.addMaintenance(objConfig, objConfigCodesCollectionBase);
        }



        /// <summary>
        /// Despite the name, this returns a List&lt;Config&gt; from the data layer instead of a
        /// flag.
        /// </summary>
        public List<Config> checkActivityType()
        {
            CDBocConfig objDBOCConfig = new CDBocConfig();
            return objDBOCConfig.checkActivityType();
        }
        #endregion
        #endregion


        #region Activity User Type
        /// <summary>
        /// proj_type_id is passed through to CDBocUserRoles.
        /// </summary>
        public DataSet getActivityUserRandR(int proj_type_id)
        {
            CDBocUserRoles objDBOCUserRole = new CDBocUserRoles();
            return objDBOCUserRole.getActivityUserRandR(proj_type_id);
        }
        #endregion

        #region ADGroups
        /// <summary>
        /// Returns the data layer's list as is, with no local filtering.
        /// </summary>
        public List<WindowsAuthenticationList> getADGrpList()
        {
            CDBocWindowsAuthentication objWindowsAuthentication = new CDBocWindowsAuthentication();
            return objWindowsAuthentication.getADGrpList();
        }
        #endregion

        #region WindowsAuthentication

        /// <summary>
        /// Forwards to WinAuthMaintenance, whose name differs from this method's.
        /// </summary>
        public int WindowsAuthenticationMaintenance(WindowsAuthentication objWindowsAuthentication)
        {
            CDBocWindowsAuthentication objDBOCWindowsAuthentication = new CDBocWindowsAuthentication();
            return objDBOCWindowsAuthentication.WinAuthMaintenance(objWindowsAuthentication);
        }
        #endregion



        #region USER PLANT

        /// <summary>
        /// FNA_ID is passed to getUserPlant, whose name is singular although a list comes back.
        /// </summary>
        public List<UserPlants> getUserPlantList(int FNA_ID)
        {
            CDBocUserPlant objDBOCRimConfig = new CDBocUserPlant();
            return objDBOCRimConfig.getUserPlant(FNA_ID);
        }


        #endregion

        #region USER COST

        /// <summary>
        /// All seven parameters are ints and are passed on in declaration order. Swapping two
        /// arguments at a call site still compiles, so callers must keep this order exactly.
        /// </summary>
        public DataSet getUserCostDetails(int WF_ID, int PROJECTTYPES, int CACODE, int PLANTID, int OTCCODE, int FNACODE, int PSECODE)
        {
            CDBocUserCostDetails objDBOCRimConfig = new CDBocUserCostDetails();
            return objDBOCRimConfig.getUserCostDetails(WF_ID, PROJECTTYPES, CACODE, PLANTID, OTCCODE,FNACODE,PSECODE);
        }
    
        #endregion




         #region Document Center
        /// <summary>
        /// ActiveFlag is passed through as an int; its meaning is decided by the data layer.
        /// </summary>
        public List<SubActivityDetails> getSubActivity(int PlantID, int ProjTypeId, int ActiveFlag)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getSubActivity(PlantID,ProjTypeId,ActiveFlag);
        }

        /// <summary>
        /// Takes the same plant and project-type pair as getSubActivity but no ActiveFlag, and
        /// returns a DataSet.
        /// </summary>
        public DataSet getDocCatgSubActivity(int PlantID, int ProjTypeId)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getDocCatgSubActivity(PlantID, ProjTypeId);
        }

        /// <summary>
        /// PlantID and ActiveFlag are forwarded in this order.
        /// </summary>
        public List<ActivityDiscplines> getDisciplines(int PlantID, int ActiveFlag)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getDisciplines(PlantID, ActiveFlag);
        }

        /// <summary>
        /// Takes the same five int arguments as getProjectTypesForLOB; the only difference here is
        /// that this one returns a typed list instead of a DataSet.
        /// </summary>
        public List<ActivityProjectTypes> getProjectTypes(int PlantID, int CACode, int ActiveFlag, int FNAID, int OTCID)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getProjectTypes(PlantID, CACode, ActiveFlag, FNAID,OTCID);
        }
        /// <summary>
        /// Takes no filter arguments, so whatever the data layer returns is passed back whole.
        /// </summary>
        public List<ActivitySOW> getSOWDetails()
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getSOWDetails();
        }

        public DataSet getProjectTypesForLOB(int PlantID, int CACode, int ActiveFlag, int FNAID, int OTCID)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getProjectTypesForLOB(PlantID, CACode, ActiveFlag, FNAID, OTCID);
        }

        /// <summary>
        /// WorkflowID and ProjTypeId are separate int arguments, so their order at the call site
        /// matters.
        /// </summary>
        public List<ActivityWorkflow> getWorkflowStages(int PlantID, int WorkflowID, int ActiveFlag, int ProjTypeId)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getWorkflowStages(PlantID, WorkflowID, ActiveFlag, ProjTypeId);
        }
        #endregion

        #region ActivityMaintenance

        /// <summary>
        /// Follows the same carrier-node pattern as CostCodeMaintainance. For example, with three
        /// entries in DocumentActivityCollection, the new node's DocumentActivityCollection holds
        /// those three objects, and the data layer reads them through
        /// objDocumentActivitesChildNode.
        /// </summary>
        public int SubActivityMaintainance(SubActivityDetails objSubActivities)
        {
            CollectionBase objDocumentActivityCollectionBase = UpdateDocumentActivities(objSubActivities);

            // This SubActivityDetails is only a container for the collection; none of its other
            // members are set.
            SubActivityDetails objSubActivityDetailsCollection = new SubActivityDetails();
            objSubActivityDetailsCollection.DocumentActivityCollection = objDocumentActivityCollectionBase;
            // Replaces any child node already on the input, and must happen before the save call
            // below.
            objSubActivities.objDocumentActivitesChildNode = objSubActivityDetailsCollection;

            CDBocSubActivityDetails objSubActivityDetailsDBOC = new CDBocSubActivityDetails();

            return objSubActivityDetailsDBOC.SubActivityMaintainance(objSubActivities);
        }
        /// <summary>
        /// The discipline is saved directly, with no child-collection step.
        /// </summary>
        public int DisciplinesMaintainance(ActivityDiscplines objDiscipline)
        {
            CDBocDisciplineDetails objDisciplineDetailsDBOC = new CDBocDisciplineDetails();
            return objDisciplineDetailsDBOC.DisciplinesMaintainance(objDiscipline);
        }

        public int ProjectTypesMaintenance(ActivityProjectTypes objActProjectTypes)
        {
            CDBocProjectTypes objProjectTypesDBOC = new CDBocProjectTypes();
            return objProjectTypesDBOC.ProjectTypesMaintenance(objActProjectTypes);
        }

        /// <summary>
        /// Shares CDBocProjectTypes with ProjectTypesMaintenance but calls its SOW-specific method.
        /// </summary>
        public int ProjectSOWTypesMaintenance(ActivitySOW objActSOWTypes)
        {
            CDBocProjectTypes objProjectTypesDBOC = new CDBocProjectTypes();
            return objProjectTypesDBOC.ProjectSOWTypesMaintenance(objActSOWTypes);
        }

        /// <summary>
        /// Forwards to SaveActivityWorkflowMaintainance, whose name differs from this method's.
        /// </summary>
        public int ActivityWorkflowMaintainance(ActivityWorkflow objActiveDetailsMaint)
        {
            CDBocActivityMaint objDBOCActivityMaint = new CDBocActivityMaint();
            return objDBOCActivityMaint.SaveActivityWorkflowMaintainance(objActiveDetailsMaint);
        }
        #endregion


        #region OtherDetails
        /// <summary>
        /// ProjectTypeID is the only filter passed to the data layer.
        /// </summary>
        public DataSet getAllOtherDocs(int ProjectTypeID)
        {
            CDBocActivityMaint objDBOCActivityMaint = new CDBocActivityMaint();
            return objDBOCActivityMaint.getAllOtherDocs(ProjectTypeID);
        }
        #endregion

        #region Document Upload
        /// <summary>
        /// Takes the same arguments as getWorkflowStages plus OperationId, in the same leading
        /// order.
        /// </summary>
        public List<ActivityWorkflow> getPreviousStage(int PlantID, int WorkflowID, int ActiveFlag, int ProjTypeId, int OperationId)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getPreviousStage(PlantID, WorkflowID, ActiveFlag, ProjTypeId, OperationId);
        }
        /// <summary>
        /// Nine int arguments are forwarded in order; because they share a type, a misordered call
        /// compiles and silently queries the wrong values.
        /// </summary>
        public DataSet getPreviousStageUploadedDocs(int miWF_ID, int miProjTypeID, int miDocTYPE, int miDocCATID, int miDocSTYPE, int miDocDISPLINE, int miStageID, int miRevisionNo, int miOPERATIONID)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getPreviousStageUploadedDocs(miWF_ID, miProjTypeID, miDocTYPE, miDocCATID, miDocSTYPE, miDocDISPLINE, miStageID, miRevisionNo, miOPERATIONID);
        }
        /// <summary>
        /// Takes no sub-type or revision number, unlike getPreviousStageUploadedDocs; the other
        /// seven ints are forwarded in order.
        /// </summary>
        public DataSet getAdditionalData(int miWF_ID, int miProjTypeID, int miDocTYPE, int miDocCATID, int miDocDISPLINE, int miStageID, int miOPERATIONID)
        {
            CDBocActivityOptions objCDBActivityOptions = new CDBocActivityOptions();
            return objCDBActivityOptions.getAdditionalData(miWF_ID, miProjTypeID, miDocTYPE, miDocCATID, miDocDISPLINE, miStageID, miOPERATIONID);
        }
        #endregion

        #region Restore

        /// <summary>
        /// Returns a new collection with exactly one SubActivityDetails, the source item itself, for each entry in
        /// DocumentActivityCollection, so the count always matches the source. A null
        /// DocumentActivityCollection throws NullReferenceException; an empty one yields an empty
        /// collection.
        /// </summary>
        public CollectionBase UpdateDocumentActivities(SubActivityDetails objSubActivities)
        {          

            CollectionBase objDocumentActivityCollectionBase = new CollectionBase();

            for (int i = 0; i < objSubActivities.DocumentActivityCollection.Count; i++)
            {
                // The explicit cast throws InvalidCastException on an entry of another type, which
                // aborts SubActivityMaintainance before its save; a null entry passes the cast and
                // is added.
                SubActivityDetails objSubActivityDetailsCollectionItem = ((SubActivityDetails)(objSubActivities.DocumentActivityCollection[i]));

                // Each added entry is the cast source item, so its data reaches the data layer.
                objDocumentActivityCollectionBase.Add(objSubActivityDetailsCollectionItem);
            } 

            return objDocumentActivityCollectionBase;
        }

      

        #endregion

        /// <summary>
        /// Used by UserRolesMaintainance. An empty mapping collection yields an empty result, and a
        /// null one throws on Count.
        /// </summary>
        private CollectionBase UpdateUserGroupPrivilegeMapping(UserGroup objUser)
        {
            CollectionBase objUserCollectionBase = new CollectionBase();

            for (int i = 0; i < objUser.UserGroupPrivilegeMappingCollection.Count; i++)
            {
                // An entry that is not a UserGroup fails this cast, which stops the role save
                // before the data layer is called.
                UserGroup objItem = (UserGroup)objUser.UserGroupPrivilegeMappingCollection[i];
                objUserCollectionBase.Add(objItem);

            }

            return objUserCollectionBase;
        }
        /// <summary>
        /// Used by SINMaintenance. Like the other Update helpers, it returns a new container
        /// holding the source entries in their original order.
        /// </summary>
        public CollectionBase UpdateConfigCodes(Config objConfig)
        {
            CollectionBase objConfigCodesCollectionBase = new CollectionBase();
            for (int i = 0; i < objConfig.ConfigCodes.Count; i++)
            {
                // A non-Config entry throws InvalidCastException here, and a null entry is added
                // as is.
                Config objConfigCodesItem = (Config)objConfig.ConfigCodes[i];
                objConfigCodesCollectionBase.Add(objConfigCodesItem);
            }
            return objConfigCodesCollectionBase;
        }
        /// <summary>
        /// Lives with the role methods and forwards OperationId to CDBocUserRoles; the int it
        /// returns is passed back unchanged.
        /// </summary>
        public int CheckOperation(int OperationId)
        {
            CDBocUserRoles objDBOCUserRoles = new CDBocUserRoles();
            return objDBOCUserRoles.CheckOperation(OperationId);
        }

        /// <summary>
        /// Cost-code replacement is routed through CDBocUserRoles, not CDBocCostCodeMaster, and
        /// passes the whole object together with REPLACE_CA_CODE.
        /// </summary>
        public int replaceCostCode(CostCodeMaster objCostCodeMaster ,int REPLACE_CA_CODE)
        {
            CDBocUserRoles objDBOCUserRoles = new CDBocUserRoles();
            return objDBOCUserRoles.replaceCostCode(objCostCodeMaster,  REPLACE_CA_CODE);
        }

        #region Activity User Type
        /// <summary>
        /// UserId is a decimal and the two strings are forwarded without any null or value checks.
        /// </summary>
        public DataSet getRolesUsers(decimal UserId, string OperationType, string ActionType)
        {
            CDBocUserRoles objDBOCUserRole = new CDBocUserRoles();
            return objDBOCUserRole.getRolesUsers(UserId, OperationType, ActionType);
        }
        #endregion







        #region FnA
        /// <summary>
        /// ACTION_TYPE and FNA_ID are passed through in this order; the result is typed as a
        /// UserGroup list.
        /// </summary>
        public List<UserGroup> getFNAList(string ACTION_TYPE,int FNA_ID)
        {
            CDBocUserRoles objDBOCUserRole = new CDBocUserRoles();
            return objDBOCUserRole.getFNAList( ACTION_TYPE,  FNA_ID);
        }
        /// <summary>
        /// Both ids are ints, so swapping FNA_ID and REPLACE_FUNCTIONALAREA_ID at a call site would
        /// compile and still reach the data layer.
        /// </summary>
        public int replaceCostCodeFNA(int FNA_ID,int REPLACE_FUNCTIONALAREA_ID)
        {
            CDBocUserRoles objDBOCUserRoles = new CDBocUserRoles();
            return objDBOCUserRoles.replaceCostCodeFNA(FNA_ID, REPLACE_FUNCTIONALAREA_ID);
        }



        #endregion
    }
}
