/*
 * Exposes lookups and saves for master data such as origins, plants, document number formats,
 * workflow designs and teams, cost codes, defect categories, groups and user permissions. Most
 * methods build a new helper object on each call and return its result as is. No fields are
 * declared here, so these methods share no state and can be called in any order. Some save paths
 * check input first. Workflow design links must name stages of the same design, workflow teams may
 * not repeat a user, group or origin within one list, and group permissions must target the user's
 * primary group; these checks return negative codes instead of saving. Defect categories and cost
 * codes are written back as whole lists, with parent references repointed before the save.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Wrench_DataContract.Master;
using Wrench_Utilities;
using System.Linq;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region AdminUser
        /// <summary>
        /// Like the other delegating methods in this class, this builds a new helper for each call
        /// and returns its value unchanged, so no helper instance or result is kept between calls.
        /// </summary>
        public string GetUserMenuStructure()
        {
            CAdminUser oAdminUser = new CAdminUser();
            return oAdminUser.GetUserMenuStructure();
        }

        /// <summary>
        /// Email and SMS settings come back as typed config objects from CAdminUser, with nothing
        /// added or checked here.
        /// </summary>
        public EmailConfig GetEmailSetting()
        {
            CAdminUser oAdminUser = new CAdminUser();
            return oAdminUser.GetEmailSetting();
        }

        public SMSConfig GetSMSSetting()
        {
            CAdminUser oAdminUser = new CAdminUser();
            return oAdminUser.GetSMSSetting();
        }

        #endregion
        #region Origin

        public DataSet GetOriginData()
        {
            COrigin oOrigin = new COrigin();
            return oOrigin.GetOriginData();
        }

        /// <summary>
        /// Reads one origin by id through COrigin. The two-argument GetOriginDetails further down
        /// goes through CDataEntryDetails instead, so the overload chosen decides which helper
        /// answers.
        /// </summary>
        public Origin GetOriginDetails(int iOriginID)
        {
            COrigin oOrigin = new COrigin();
            return oOrigin.GetOriginDetails(iOriginID);
        }

        public int SaveOrigin(Origin oOrigin)
        {
            COrigin oCOrigin = new COrigin();
            return oCOrigin.SaveOrigin(oOrigin);
        }
        #endregion
        #region Project

        public DataSet GetProjectsData()
        {
            CProjects oProject = new CProjects();
            return oProject.GetProjectsData();
        }

        /// <summary>
        /// The int returned is CProjects' own result; no check or translation of it happens here.
        /// </summary>
        public int SaveProject(Project oProject)
        {
            CProjects oCProject = new CProjects();
            return oCProject.SaveProject(oProject);
        }


        public Project GetProjectDetails(int iProjectID)
        {
            CProjects oProject = new CProjects();
            return oProject.GetProjectDetails(iProjectID);
        }



        #endregion
        #region Branch

        public DataSet GetBranchData()
        {
            CBranch oBranch = new CBranch();
            return oBranch.GetBranchData();
        }

        public Branch GetBranchDetails(int iBranchID)
        {
            CBranch oBranch = new CBranch();
            return oBranch.GetBranchDetails(iBranchID);
        }

        public int SaveBranch(Branch oBranch)
        {
            CBranch oCBranch = new CBranch();
            return oCBranch.SaveBranch(oBranch);
        }



        #endregion
        #region Unit

        public DataSet GetUnitData()
        {
            CUnit oUnit = new CUnit();
            return oUnit.GetUnitData();
        }

        public Unit GetUnitDetails(int iUnitID)
        {
            CUnit oUnit = new CUnit();
            return oUnit.GetUnitDetails(iUnitID);
        }

        public int SaveUnit(Unit oUnit)
        {
            CUnit oCUnit = new CUnit();
            return oCUnit.SaveUnit(oUnit);
        }



        #endregion

        #region Plant

        public DataSet GetPlantData()
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.GetPlantData();
        }

        /// <summary>
        /// Returns a DataSet directly rather than a task, so the caller waits for CPlant's result
        /// like any other call here.
        /// </summary>
        public DataSet GetPlantData_Async()
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.GetPlantData_Async();
        }
        public Wrench_DataContract.Master.Plant GetPlantDetails(int iPlantID)
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.GetPlantDetails(iPlantID);
        }

        public DataSet GetPlantDetails_Async(int iPlantID)
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.GetPlantDetails_Async(iPlantID);
        }
        public int SavePlant(Wrench_DataContract.Master.Plant oPlant)
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.SavePlant(oPlant);
        }
        /// <summary>
        /// Paging values go straight through, and the int key and plant list in the pair are what
        /// CPlant returns. A different GetUserPlants taking only a user id, further down, returns a
        /// DataSet from CUserPlants instead.
        /// </summary>
        public KeyValuePair<int, List<Wrench_DataContract.Master.Plant>> GetUserPlants(int userId, bool getAsAdmin, int recordPerPage, int pageNo)
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.GetUserPlants(userId, getAsAdmin, recordPerPage, pageNo);
        }
        /// <summary>
        /// The bool result is CPlant's as is; nothing here checks that the user holds the plant
        /// before it is made the default.
        /// </summary>
        public bool UpdateDefaultPlant(int iUserId, int iPlantId)
        {
            CPlant oCPlant = new CPlant();
            return oCPlant.UpdateDefaultPlant(iUserId, iPlantId);
        }
        #endregion

        #region DocNumber Generation Logic
        /// <summary>
        /// The pair of format list and int list is passed through from CDocNumber without change.
        /// </summary>
        public KeyValuePair<List<DocNumberFormat>, List<int>> GetDocNumberFormat()
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.GetDocNumberFormat();
        }
        public DocNumberFormat CreateSender(DocNumberFormat oDocNumberFormat)
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.CreateSender(oDocNumberFormat);
        }
        public DocNumberFormat EditSender(int iSenderID)
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.EditSender(iSenderID);
        }
        public DocNumberFormat SaveSender(DocNumberFormat oDocNumberFormat)
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.SaveSender(oDocNumberFormat);
        }
        public DocNumberFormat CopyDocNumberFormat(DocNumberFormat oDocNumberFormat)
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.CopyDocNumberFormat(oDocNumberFormat);
        }
        /// <summary>
        /// Reports its outcome as a string from CDocNumber, unlike the int results of the other
        /// deletes in this class.
        /// </summary>
        public string DeleteDocNumberFormat(int iDocNumberSetupId)
        {
            CDocNumber oCDocNumber = new CDocNumber();
            return oCDocNumber.DeleteDocNumberFormat(iDocNumberSetupId);
        }

        #endregion



        #region WorkFlowDesignMaster



        public KeyValuePair<List<WorkFlowDesignMaster>, List<int>> GetWorkFlowDesignMasterData()
        {
            CWorkFlowDesignMaster oCWorkFlowDesignMaster = new CWorkFlowDesignMaster();
            return oCWorkFlowDesignMaster.GetWorkFlowDesignMasterData();
        }

        /// <summary>
        /// Both the design id and the plant id are handed to the helper, which decides how the
        /// plant narrows the lookup.
        /// </summary>
        public WorkFlowDesignMaster GetWorkFlowDesignMasterDetails(int iWorkFlowDesignID, int iPlantId)
        {
            CWorkFlowDesignMaster oCWorkFlowDesignMaster = new CWorkFlowDesignMaster();
            return oCWorkFlowDesignMaster.GetWorkFlowDesignMasterDetails(iWorkFlowDesignID, iPlantId);
        }

        /// <summary>
        /// Checks the stage links before saving. Each link's source and destination must equal the
        /// STAGE_ID of a stage in this design's wfStageDetails. The first failing link stops the
        /// loop with -9 for its source or -10 for its destination, and source is tested first, so a
        /// link missing both gives -9. For example, stages 3 and 5 with a link 3 to 7 give -10.
        /// Only when all links pass is CWorkFlowDesignMaster asked to save, and its int is
        /// returned.
        /// </summary>
        public int SaveWorkFlowDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // An empty wfStageLinkDetails skips the loop and saves at once. The list itself must
            // not be null, because Count is read from it.
            for (int iCnt = 0; iCnt < oWorkFlowDesignMaster.wfStageLinkDetails.Count; iCnt++)
            {
                // A link whose SOURCE_STAGE_ID or DESTINATION_STAGE_ID is null names no stage and
                // is refused as such.
                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Find(x => x.STAGE_ID == oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.Value) == null)
                {
                    return -9; // Source stage not found
                }
                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Find(x => x.STAGE_ID == oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.Value) == null)
                {
                    return -10; //Destination stage not found
                }
            }
            CWorkFlowDesignMaster oCWorkFlowDesignMaster = new CWorkFlowDesignMaster();
            return oCWorkFlowDesignMaster.SaveWorkFlowDesignMaster(oWorkFlowDesignMaster);
        }



        public int GetMaxStageIDOfWorkFlowDesign()
        {
            CWorkFlowDesignMaster oCWorkFlowDesignMaster = new CWorkFlowDesignMaster();
            return oCWorkFlowDesignMaster.GetMaxStageIDOfWorkFlowDesign();
        }

        public int DeleteWorkFlowDesign(int iWorkFlowDesignSeqID)
        {
            CWorkFlowDesignMaster oCWorkFlowDesignMaster = new CWorkFlowDesignMaster();
            return oCWorkFlowDesignMaster.DeleteWorkFlowDesign(iWorkFlowDesignSeqID);
        }
        #endregion

        #region WorkFlowDesignSeq

        public DataSet GetWorkFlowDesignSeq()
        {
            CWorkFlowDesignSeq oCWorkFlowDesignSeq = new CWorkFlowDesignSeq();
            return oCWorkFlowDesignSeq.GetWorkFlowDesignSeq();
        }

        public WorkFlowDesignSeq GetWorkFlowDesignSeqDetails(int iWorkFlowDesignSeqID)
        {
            CWorkFlowDesignSeq oCWorkFlowDesignSeq = new CWorkFlowDesignSeq();
            return oCWorkFlowDesignSeq.GetWorkFlowDesignSeqDetails(iWorkFlowDesignSeqID);
        }
        /// <summary>
        /// Same lookup as the one-argument overload above, with a plant id passed on as well.
        /// </summary>
        public WorkFlowDesignSeq GetWorkFlowDesignSeqDetails(int iWorkFlowDesignSeqID, int iPlantId)
        {
            CWorkFlowDesignSeq oCWorkFlowDesignSeq = new CWorkFlowDesignSeq();
            return oCWorkFlowDesignSeq.GetWorkFlowDesignSeqDetails(iWorkFlowDesignSeqID, iPlantId);
        }
        public int SaveWorkFlowDesignSeq(WorkFlowDesignSeq oWorkFlowDesignSeq)
        {
            CWorkFlowDesignSeq oCWorkFlowDesignSeq = new CWorkFlowDesignSeq();
            return oCWorkFlowDesignSeq.SaveWorkFlowDesignSeq(oWorkFlowDesignSeq);
        }
        #endregion
        #region WorkFlowDesignStageCategory

        public DataSet GetWorkFlowDesignStageCategory()
        {
            CWorkFlowDesignStageCategory oCdata = new CWorkFlowDesignStageCategory();
            return oCdata.GetWorkFlowDesignStageCategory();
        }

        public WorkFlowDesignStageCategory GetWorkFlowDesignStageCategoryDetails(int iCategoryCode)
        {
            CWorkFlowDesignStageCategory oCdata = new CWorkFlowDesignStageCategory();
            return oCdata.GetWorkFlowDesignStageCategoryDetails(iCategoryCode);
        }


        public int SaveWorkFlowDesignStageCategory(WorkFlowDesignStageCategory WorkFlowDesignStageCategory)
        {
            CWorkFlowDesignStageCategory oCdata = new CWorkFlowDesignStageCategory();
            return oCdata.SaveWorkFlowDesignStageCategory(WorkFlowDesignStageCategory);
        }
        #endregion
        #region OriginAction

        public DataSet GetOriginActionData()
        {
            COriginAction oCOriginAction = new COriginAction();
            return oCOriginAction.GetOriginActionData();
        }

        /// <summary>
        /// An origin action is looked up by the pair of action code and action link code, both
        /// handed on unchanged.
        /// </summary>
        public OriginAction GetOriginActionDetails(int iActionCode, int iActionLinkCode)
        {
            COriginAction oCOriginAction = new COriginAction();
            return oCOriginAction.GetOriginActionDetails(iActionCode, iActionLinkCode);
        }

        public int SaveOriginAction(OriginAction oOriginAction)
        {
            COriginAction oCOriginAction = new COriginAction();
            return oCOriginAction.SaveOriginAction(oOriginAction);
        }
        #endregion

        #region WorkFlowTeam

        public DataSet GetWorkFlowTeamData()
        {
            CWorkFlowTeam oCWorkFlowTeam = new CWorkFlowTeam();
            return oCWorkFlowTeam.GetWorkFlowTeamData();
        }

        public WorkFlowTeam GetWorkFlowTeamDetails(int iTramSeqID, int iPlantId)
        {
            CWorkFlowTeam oCWorkFlowTeam = new CWorkFlowTeam();
            return oCWorkFlowTeam.GetWorkFlowTeamDetails(iTramSeqID, iPlantId);
        }
        /// <summary>
        /// Refuses a team whose member lists repeat an entry, checking in a fixed order. A repeated
        /// USER_ID in any of the three user lists returns -26, then a repeated GROUP_CODE in any of
        /// the three group lists returns -27, then a repeated ORIGIN_ID in wfTeamOrgLinks returns
        /// -28. Repeats count only within one list, so the same user once in wfTeamResUsers and
        /// once in wfTeamEscalUsers passes. A null list is skipped as if empty.
        /// </summary>
        public int SaveWorkFlowTeam(WorkFlowTeam oWorkFlowTeam)
        {
            // Repeated user ids from all three user lists are gathered in one single-column table,
            // so a single row count decides the -26 result.
            DataTable oUsers = new DataTable();

            oUsers.Columns.AddRange(new DataColumn[1] { new DataColumn("ID", typeof(int)) });
            if (oWorkFlowTeam.wfTeamResUsers != null)
            {
                // Grouping on an anonymous type compares by USER_ID value, and each group with
                // more than one member yields its id once. For USER_IDs 4, 4 and 9, only 4 is
                // added.
                var dupUsers = oWorkFlowTeam.wfTeamResUsers.GroupBy(i => new { i.USER_ID }).Where(g => g.Count() > 1).Select(g => g.Key.USER_ID);
                if (dupUsers != null)
                {
                    // The LINQ query is deferred and runs only here, as this loop enumerates it.
                    foreach (int iDupUser in dupUsers)
                        oUsers.Rows.Add(iDupUser);
                }
            }
            if (oWorkFlowTeam.wfTeamEscalUsers != null)
            {
                var dupUsers = oWorkFlowTeam.wfTeamEscalUsers.GroupBy(i => new { i.USER_ID }).Where(g => g.Count() > 1).Select(g => g.Key.USER_ID);

                if (dupUsers != null)
                {
                    foreach (int iDupUser in dupUsers)
                        oUsers.Rows.Add(iDupUser);
                }
            }
            if (oWorkFlowTeam.wfTeamCustMailUsers != null)
            {
                var dupUsers = oWorkFlowTeam.wfTeamCustMailUsers.GroupBy(i => new { i.USER_ID }).Where(g => g.Count() > 1).Select(g => g.Key.USER_ID);

                if (dupUsers != null)
                {
                    foreach (int iDupUser in dupUsers)
                        oUsers.Rows.Add(iDupUser);
                }
            }

            // Any row means some list has a repeat. The team is refused before groups or origin
            // links are examined, so a team with both repeated users and repeated groups reports
            // only -26.
            if (oUsers.Rows.Count > 0)
            {
                var distinctIds = oUsers.AsEnumerable().Select(s => s.Field<int>("item").ToString()).Distinct();
                return -26;
            }

            // The same collection is done for GROUP_CODE across wfTeamResGroups, wfTeamEscalGroups
            // and wfTeamCustMailGroups, reached only after the user check has passed.
            DataTable oGroups = new DataTable();

            oGroups.Columns.AddRange(new DataColumn[1] { new DataColumn("ID", typeof(int)) });
            if (oWorkFlowTeam.wfTeamResGroups != null)
            {
                var dupGroups = oWorkFlowTeam.wfTeamResGroups.GroupBy(i => new { i.GROUP_CODE }).Where(g => g.Count() > 1).Select(g => g.Key.GROUP_CODE);
                if (dupGroups != null)
                {
                    foreach (int iDupGroup in dupGroups)
                        oGroups.Rows.Add(iDupGroup);
                }
            }
            if (oWorkFlowTeam.wfTeamEscalGroups != null)
            {
                var dupGroups = oWorkFlowTeam.wfTeamEscalGroups.GroupBy(i => new { i.GROUP_CODE }).Where(g => g.Count() > 1).Select(g => g.Key.GROUP_CODE);

                if (dupGroups != null)
                {
                    foreach (int iDupGroup in dupGroups)
                        oGroups.Rows.Add(iDupGroup);
                }
            }
            if (oWorkFlowTeam.wfTeamCustMailGroups != null)
            {
                var dupGroups = oWorkFlowTeam.wfTeamCustMailGroups.GroupBy(i => new { i.GROUP_CODE }).Where(g => g.Count() > 1).Select(g => g.Key.GROUP_CODE);

                if (dupGroups != null)
                {
                    foreach (int iDupGroup in dupGroups)
                        oGroups.Rows.Add(iDupGroup);
                }
            }

            // Repeated group codes give -27, and origin links are then not checked at all.
            if (oGroups.Rows.Count > 0)
            {
                var distinctIds = oGroups.AsEnumerable().Select(s => s.Field<int>("item").ToString()).Distinct();
                return -27;
            }
            DataTable oOriginLinkIds = new DataTable();

            oOriginLinkIds.Columns.AddRange(new DataColumn[1] { new DataColumn("ID", typeof(int)) });

            if (oWorkFlowTeam.wfTeamOrgLinks != null)
            {
                // Here the key is ORIGIN_ID itself rather than an anonymous type; either way,
                // equal ids fall into one group. Two links with ORIGIN_ID 12 put 12 in the table
                // and lead to -28.
                var dupOriginLinkId = oWorkFlowTeam.wfTeamOrgLinks.GroupBy(x => x.ORIGIN_ID).Where(gr => gr.Count() > 1).Select(y => y.Key);
                if (dupOriginLinkId != null)
                {
                    foreach (int iDupOriginLinkId in dupOriginLinkId)
                        oOriginLinkIds.Rows.Add(iDupOriginLinkId);
                }
            }

            if (oOriginLinkIds.Rows.Count > 0)
            {
                var distinctIds = oOriginLinkIds.AsEnumerable().Select(s => s.Field<int>("item").ToString()).Distinct();
                return -28;
            }
            // Reached only when no list has a repeat; the helper's int result is returned as is.
            CWorkFlowTeam oCWorkFlowTeam = new CWorkFlowTeam();
            return oCWorkFlowTeam.SaveWorkFlowTeam(oWorkFlowTeam);
        }

        #endregion


        #region CostCodeMaster
        /// <summary>
        /// Returns a typed list from the helper, where most lookups in this class return DataSets.
        /// </summary>
        public List<CostCodeMaster> GetCostCodeMasterData()
        {
            CCostCodeMaster oCCostCodeMaster = new CCostCodeMaster();
            return oCCostCodeMaster.GetCostCodeMasterData();
        }
        public CostCodeMaster GetCostCodeMasterDetails(int iCostCodeID)
        {
            CCostCodeMaster oCCostCodeMaster = new CCostCodeMaster();
            return oCCostCodeMaster.GetCostCodeMasterDetails(iCostCodeID);
        }

        public int SaveCostCodeMaster(CostCodeMaster oCostCodeMaster)
        {
            CCostCodeMaster oCCostCodeMaster = new CCostCodeMaster();
            return oCCostCodeMaster.SaveCostCodeMaster(oCostCodeMaster);
        }
        public CostCodeMaster GetCostCodeMasterParentDetails(int iParetentCostCodeID)
        {
            CCostCodeMaster oCCostCodeMaster = new CCostCodeMaster();
            return oCCostCodeMaster.GetCostCodeMasterParentDetails(iParetentCostCodeID);
        }
        #endregion

        #region Groups


        public DataSet GetGroupsData()
        {
            CGroups oCGroups = new CGroups();
            return oCGroups.GetGroupsData();
        }

        public Groups GetGroupsDetails(int iGroupCode)
        {
            CGroups oCGroups = new CGroups();
            return oCGroups.GetGroupsDetails(iGroupCode);
        }

        public int SaveGroups(Groups oGroups)
        {
            CGroups oCGroups = new CGroups();
            return oCGroups.SaveGroups(oGroups);
        }
        #endregion


        #region DefectCategory
        /// <summary>
        /// Returns the full category list; SaveDefectCategory below reads this same list before
        /// writing it back.
        /// </summary>
        public List<DefectCategory> GetDefectCategory()
        {
            CDefectCategory oCDefectCategory = new CDefectCategory();
            return oCDefectCategory.GetDefectCategory();
        }

        /// <summary>
        /// Rewrites the whole defect category list rather than a single row. It loads every
        /// category, merges the incoming one into that list and hands the full list to the helper's
        /// SaveDefectCategory. A null or 0 SL_NO marks a new category, and any other SL_NO marks an
        /// existing one to update in place. The helper's int is returned as is.
        /// </summary>
        public int SaveDefectCategory(DefectCategory oDefectCategory)
        {
            CDefectCategory oCDefectCategory = new CDefectCategory();
            List<DefectCategory> oDefectCategory1 = oCDefectCategory.GetDefectCategory();
            //check if parent group is assigned to its own child( so removed the current parent ID from the list
            oDefectCategory1 = oDefectCategory1.Where(s => !s.SL_NO.Equals(oDefectCategory.DEFECT_CATEGORY_ID)).ToList();
            // For a new category, the list goes through Parent_Of_Node with the parent id, using 0
            // when PARENT_CATEGORY_ID is null. The incoming category is then appended to whatever
            // list that call returns.
            if (oDefectCategory.SL_NO == null || oDefectCategory.SL_NO == 0)
            {
                oDefectCategory1 = oDefectCategory.Parent_Of_Node(oDefectCategory1, oDefectCategory.PARENT_CATEGORY_ID.GetValueOrDefault());
                oDefectCategory1.Add(oDefectCategory);
            }
            else
            {
                // For an existing category, each list entry with the same SL_NO takes the incoming
                // code, contractor responsibility and parent; the stored entry's other fields are
                // kept.
                foreach (DefectCategory u in oDefectCategory1)
                {
                    if (u.SL_NO == oDefectCategory.SL_NO)
                    {
                        u.DEFECT_CATEGORY_CODE = oDefectCategory.DEFECT_CATEGORY_CODE;
                        u.CONTRACTOR_RESPONSIBILITY = oDefectCategory.CONTRACTOR_RESPONSIBILITY;
                        u.PARENT_CATEGORY_ID = oDefectCategory.PARENT_CATEGORY_ID;
                    }
                }
                // Entries whose PARENT_CATEGORY_ID equals the edited SL_NO are repointed to the
                // incoming DEFECT_CATEGORY_ID, so children follow their parent's key. With SL_NO 5
                // and DEFECT_CATEGORY_ID 12, a child whose parent is 5 ends with parent 12.
                foreach (DefectCategory x in oDefectCategory1)
                {
                    if (x.PARENT_CATEGORY_ID == oDefectCategory.SL_NO)
                    {
                        x.PARENT_CATEGORY_ID = oDefectCategory.DEFECT_CATEGORY_ID;
                    }
                }
            }

            return oCDefectCategory.SaveDefectCategory(oDefectCategory1);
        }
        #endregion
        #region CostCodeMaster


        /// <summary>
        /// First passes the cost codes to CCostCodeMaster.RearrangeCostCode. It then walks the
        /// input sorted by COST_CODE_PARENT_ID, and for each code it sets COST_CODE_PARENT_ID to
        /// that code's COST_CODE_ID on every entry of the returned list whose parent equals that
        /// code's SL_NO. The sorted input list is what gets saved, and the helper's int is
        /// returned.
        /// </summary>
        public int RearrangeCostCode(List<CostCodeMaster> oCostCodeMaster)
        {
            CCostCodeMaster oCCC = new CCostCodeMaster();
            List<CostCodeMaster> oCostCodes = oCCC.RearrangeCostCode(oCostCodeMaster);
            List<CostCodeMaster> oCostCodeSorted = oCostCodeMaster.OrderBy(x => x.COST_CODE_PARENT_ID).ToList();

            for (int iCount = 0; iCount < oCostCodeSorted.Count; iCount++)
            {
                // Select is used for its side effect: the lambda changes each match, and ToList
                // forces it to run now, since without ToList nothing would change. Running inside
                // the loop also means the lambda reads the current iCount. A code with SL_NO 3 and
                // COST_CODE_ID 40 moves each entry whose parent is 3 to parent 40.
                oCostCodes.Where(p => p.COST_CODE_PARENT_ID == oCostCodeSorted[iCount].SL_NO).Select(u =>
                {
                    u.COST_CODE_PARENT_ID = oCostCodeSorted[iCount].COST_CODE_ID; return u;
                }
                ).ToList();
            }

            return oCCC.SaveCostCodeMaster(oCostCodeSorted);
        }
        #endregion
        #region UserGroup
        /// <summary>
        /// AdminUser and paging values go straight through; the int key and the list in the pair
        /// are whatever CUserGroup returns.
        /// </summary>
        public KeyValuePair<int, List<UserGroup>> GetUserGroups(AdminUser oAdminUser, int recordPerPage, int pageNo)
        {
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.GetUserGroups(oAdminUser, recordPerPage, pageNo);
        }
        public DataSet GetGroupUserPermission(int iGroupCode)
        {
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.GetGroupUserPermission(iGroupCode);
        }
        public AdminUser GetAdminUserForGroupUserPermission(int iGroupCode)
        {
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.GetAdminUserForGroupUserPermission(iGroupCode);
        }
        /// <summary>
        /// Wraps the single group in a one-item list and calls the list overload, so both forms
        /// reach CUserGroup.AddUserGroup by one path.
        /// </summary>
        public int AddUserGroup(UserGroup oUserGroup)
        {
            List<UserGroup> oUserGroups = new List<UserGroup>();
            oUserGroups.Add(oUserGroup);
            return AddUserGroup(oUserGroups);
        }
        public int AddUserGroup(List<UserGroup> oUserGroups)
        {
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.AddUserGroup(oUserGroups);
        }
        /// <summary>
        /// Before saving, checks that iGroupCode is the primary group of the user on the first
        /// entry with OPERATION_ID 2. A different group returns -5 and nothing is saved; a match
        /// passes the whole list to CUserGroup.
        /// </summary>
        public int AddGroupUserPermission(int iGroupCode, List<GroupUsers> oGroupUsers)
        {
            int iAdminUserID = 0;
            try
            {
                // When no entry has OPERATION_ID 2, FirstOrDefault yields the default value, which
                // converts to 0, so user 0 is looked up.
                iAdminUserID = Convert.ToInt32(oGroupUsers.Where(x => x.OPERATION_ID == 2).Select(x => x.USER_ID).FirstOrDefault());
                int iUserPrimaryUserGroup = GetUserPrimaryGroup(iAdminUserID);
                if (iGroupCode != iUserPrimaryUserGroup)
                {
                    return -5;
                }
            }
            catch
            {
                // Any exception while finding the user or the primary group, including the one
                // from Where on a null oGroupUsers, returns 0 without saving.
                return 0;
            }
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.AddGroupUserPermission(iGroupCode, oGroupUsers);
        }
        /// <summary>
        /// Used by AddGroupUserPermission for its -5 check, through its own new CUserGroup.
        /// </summary>
        private int GetUserPrimaryGroup(int iUserID)
        {
            CUserGroup oCUserGroup = new CUserGroup();
            return oCUserGroup.GetUserPrimaryGroup(iUserID);
        }

        #endregion UserGroup
        #region UserPlants


        /// <summary>
        /// This overload takes only a user id and returns CUserPlants' DataSet; the paged
        /// GetUserPlants above goes through CPlant.
        /// </summary>
        public DataSet GetUserPlants(int iUserID)
        {
            CUserPlants oCUserPlants = new CUserPlants();
            return oCUserPlants.GetUserPlants(iUserID);
        }
        public DataSet GetPlantUserPermission(int iPlantId)
        {
            CUserPlants oCUserPlants = new CUserPlants();
            return oCUserPlants.GetPlantUserPermission(iPlantId);
        }
        /// <summary>
        /// Same wrapping as AddUserGroup: one item becomes a one-item list so that a single path
        /// reaches CUserPlants.
        /// </summary>
        public int AddUserPlants(UserPlants oUserPlants)
        {
            List<UserPlants> oUserPlantsList = new List<UserPlants>();
            oUserPlantsList.Add(oUserPlants);
            return AddUserPlants(oUserPlantsList);
        }
        public int AddUserPlants(List<UserPlants> oUserPlants)
        {
            CUserPlants oCUserPlants = new CUserPlants();
            return oCUserPlants.AddUserPlants(oUserPlants);
        }


        #endregion UserPlants

        #region DataEntryTypes


        public DataEntryTypes GetDataEntryTypes()
        {
            CDataEntryTypes oCDataEntryTypes = new CDataEntryTypes();
            return oCDataEntryTypes.GetDataEntryTypes();
        }
        public DataEntryTypes GetDataEntryTypesDetails(int iEntryId)
        {
            CDataEntryTypes oCDataEntryTypes = new CDataEntryTypes();
            return oCDataEntryTypes.GetDataEntryTypesDetails(iEntryId);
        }
        /// <summary>
        /// The AdminUser is passed along with the entry types, unlike most saves here, which take
        /// only the record.
        /// </summary>
        public int SaveDataEntryTypes(DataEntryTypes oDataEntryTypes, AdminUser objAdminUser)
        {
            CDataEntryTypes oCDataEntryTypes = new CDataEntryTypes();
            return oCDataEntryTypes.SaveDataEntryTypes(oDataEntryTypes, objAdminUser);
        }

        #endregion

        #region DataEntry Origin

        /// <summary>
        /// GetOrigins, GetSubOrigins and GetTransOrigins each take an entry type id and read
        /// through CDataEntryDetails.
        /// </summary>
        public DataSet GetOrigins(int iEntryTypeID)
        {
            CDataEntryDetails oCDataEntryDetails = new CDataEntryDetails();
            return oCDataEntryDetails.GetOrigins(iEntryTypeID);
        }

        public DataSet GetSubOrigins(int iEntryTypeID)
        {
            CDataEntryDetails oCDataEntryDetails = new CDataEntryDetails();
            return oCDataEntryDetails.GetSubOrigins(iEntryTypeID);
        }

        public DataSet GetTransOrigins(int iEntryTypeID)
        {
            CDataEntryDetails oCDataEntryDetails = new CDataEntryDetails();
            return oCDataEntryDetails.GetTransOrigins(iEntryTypeID);
        }

        /// <summary>
        /// Overloads the one-argument GetOriginDetails above but reads through CDataEntryDetails,
        /// using an entry type id and a plant id rather than an origin id.
        /// </summary>
        public Origin GetOriginDetails(int iEntryTypeID, int iPlantID)
        {
            CDataEntryDetails oCDataEntryDetails = new CDataEntryDetails();
            return oCDataEntryDetails.GetOriginDetails(iEntryTypeID, iPlantID);
        }
        /// <summary>
        /// SaveOrigins saves through CDataEntryDetails, while SaveOrigin above saves through
        /// COrigin.
        /// </summary>
        public int SaveOrigins(Origin oOrigin)
        {
            CDataEntryDetails oCDataEntryDetails = new CDataEntryDetails();
            return oCDataEntryDetails.SaveOrigins(oOrigin);
        }

        #endregion
    }
}
