/*
 * Reads the current stored data for one order, limited to the areas that the incoming change
 * request touches, and returns it in the caller's DataSet. It first takes ORDER_ID from the first
 * row of INPUT_MAIN. It then checks which groups of change tables hold rows and turns each group
 * into a ProjectProperties key. One GetProjectDetails call loads all those areas into
 * oDsOldProjData, and up to three group-wise lookups are merged into the same DataSet afterwards.
 * Failures are logged to moBaton.Messages and return Faliure, while the START/END diagnosis pair
 * brackets every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Web;
using Wrench_Radar;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CProjects
    {
        /* Getting information to save the old data, in case of Revert*/
        private CEnumerator.ReturnCode GetProjectOldData(DataSet oDsInput, ref DataSet oDsOldProjData)
        {
            // Passed moBaton by reference so the diagnosis shares this instance's context; START
            // is logged inside try, and END in finally, so the two stay paired even on early
            // returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts at -1, but TryParse overwrites it with 0 when parsing fails; the method
            // returns before using it in that case, so only a parsed ORDER_ID ever reaches
            // GetProjectDetails.
            int iOrderId = -1;
            List<string> olsError = null;

            // Collects the property areas that GetProjectDetails should load; it grows only for
            // change groups that actually carry rows.
            List<CEnumerator.Project.ProjectProperties> oLstProjPropKey;

            // Stays Faliure unless every step completes; the catch block leaves it unchanged, so
            // an exception returns Faliure after the error is logged.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Faliure;

            DataSet oDsProject = new DataSet();
            // Reused for each group-wise fetch below and set to null in finally.
            DataSet oDsGroupWiseResult = new DataSet();

            try
            {
                // Marks the start of the diagnosis; the matching END call is in finally.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // The conditions are evaluated left to right and short-circuit, so each check
                // protects the next one: the table is confirmed before it is indexed, and a row is
                // confirmed before Rows[0] is read. Example: a DBNull ORDER_ID gives "" from
                // ToString, so TryParse fails and the PROJECTS message 2 is logged. A missing
                // ORDER_ID column instead throws, which the catch block reports as message 1 with
                // the exception text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId) == false)
                {
                    // Logs the input-validation error and returns directly; finally still runs and
                    // closes the diagnosis.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), "", -1, -1, "", (int)CEnumerator.Manager.CURRENT, default(int?), CEnumerator.MessageType.ERROR, default(int?));
                    return CEnumerator.ReturnCode.Faliure;
                }

                // The list is rebuilt per call and handed to GetProjectDetails, so keys from one
                // request never leak into another.
                oLstProjPropKey = new List<CEnumerator.Project.ProjectProperties>();
                // ORDER is added unconditionally, so the order's own record is always part of the
                // snapshot, even when no change table has rows.
                oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.ORDER);

                // Each block below follows the same pattern: a key is added if any table in its
                // group exists and has at least one row. An existing table with zero rows counts
                // as no change for that group.
                if ((oDsInput.Tables.Contains("ADD_ORDER_RESOURCES") && oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_ORDER_RESOURCES") && oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_ORDER_RESOURCES") && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.O_RESOURCE);
                }

                // User-role changes map to the same O_RESOURCE key as order-resource changes. The
                // list can therefore hold O_RESOURCE up to three times, for example when
                // ADD_ORDER_RESOURCES, UPDATE_USER_ROLE and ADD_USER_DISCIPLINE all have rows.
                if ((oDsInput.Tables.Contains("ADD_USER_ROLE") && oDsInput.Tables["ADD_USER_ROLE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_USER_ROLE") && oDsInput.Tables["UPDATE_USER_ROLE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_USER_ROLE") && oDsInput.Tables["REMOVE_USER_ROLE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.O_RESOURCE);
                }

                // The discipline group has no UPDATE table, so only add and remove requests
                // trigger the O_RESOURCE key here.
                if ((oDsInput.Tables.Contains("ADD_USER_DISCIPLINE") && oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_USER_DISCIPLINE") && oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.O_RESOURCE);
                }

                // Timesheet user changes and timesheet activity changes are checked separately and
                // add different keys, TIMESHEET and TIMESHEET_ACTIVITY.
                if ((oDsInput.Tables.Contains("ADD_TIMESHEET_USERS") && oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_TIMESHEET_USERS") && oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.TIMESHEET);
                }

                if ((oDsInput.Tables.Contains("ADD_TIMESHEET_ACTIVITY") && oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_TIMESHEET_ACTIVITY") && oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.TIMESHEET_ACTIVITY);
                }

                if ((oDsInput.Tables.Contains("ADD_REPLICATION_SERVER") && oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_REPLICATION_SERVER") && oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.REPLICATION_SERVERS);
                }

                // System changes cover the systems themselves plus their resources and vendors; a
                // row in any of these seven tables adds the single SYSTEMS key.
                if ((oDsInput.Tables.Contains("ADD_SYSTEM") && oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_SYSTEM") && oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_SYSTEM") && oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("ADD_SYSTEM_RESOURCES") && oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_SYSTEM_RESOURCES") && oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("ADD_SYSTEM_VENDORS") && oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_SYSTEM_VENDORS") && oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.SYSTEMS);
                }

                if ((oDsInput.Tables.Contains("ADD_TRANS_TYPE") && oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_TRANS_TYPE") && oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE") && oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.TRANSMITTAL_PARTY);
                }

                if ((oDsInput.Tables.Contains("ADD_APP_STATUS_CODE") && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_APP_STATUS_CODE") && oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_APP_STATUS_CODE") && oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.APP_STATUS_CODE);
                }

                if ((oDsInput.Tables.Contains("ADD_INT_STATUS_CODE") && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_INT_STATUS_CODE") && oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_INT_STATUS_CODE") && oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.SUBMITTAL_STATUS);
                }

                if ((oDsInput.Tables.Contains("ADD_MOM_BOARD") && oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_MOM_BOARD") && oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_MOM_BOARD") && oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.MOM_BOARD);
                }

                if ((oDsInput.Tables.Contains("ADD_ORDER_TYPE") && oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_ORDER_TYPE") && oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_ORDER_TYPE") && oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.ORDER_TYPE);
                }

                if ((oDsInput.Tables.Contains("ADD_ORDER_REF") && oDsInput.Tables["ADD_ORDER_REF"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_ORDER_REF") && oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.ORDER_REF);
                }

                // Area changes and area-resource changes together add SYSTEM_AREA; there is no
                // separate key for area resources.
                if ((oDsInput.Tables.Contains("ADD_AREA") && oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_AREA") && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_AREA") && oDsInput.Tables["REMOVE_AREA"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("ADD_AREA_RESOURCES") && oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_AREA_RESOURCES") && oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.SYSTEM_AREA);
                }

                if ((oDsInput.Tables.Contains("ADD_LCS") && oDsInput.Tables["ADD_LCS"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_LCS") && oDsInput.Tables["UPDATE_LCS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_LCS") && oDsInput.Tables["REMOVE_LCS"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.LCS);
                }

                if ((oDsInput.Tables.Contains("ADD_DOC_TEMPLATES") && oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("REMOVE_DOC_TEMPLATES") && oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.DOC_TEMPLATE);
                }

                // Besides add, update and remove, line-item document links and the accept, regret
                // and open actions all load the LINE_ITEM area, for eight tables in total.
                if ((oDsInput.Tables.Contains("ADD_LINE_ITEMS") && oDsInput.Tables["ADD_LINE_ITEMS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_LINE_ITEMS") && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_LINE_ITEMS") && oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("LINK_LINE_ITEMS_DOCS") && oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("DETACH_LINE_ITEMS_DOCS") && oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("ACCEPT_LINE_ITEMS") && oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REGRET_LINE_ITEMS") && oDsInput.Tables["REGRET_LINE_ITEMS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("OPEN_LINE_ITEMS") && oDsInput.Tables["OPEN_LINE_ITEMS"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.LINE_ITEM);
                }

                // Rule changes here and rule-set changes in the next block both add RULE, so a
                // request that touches both puts RULE in the list twice.
                if ((oDsInput.Tables.Contains("ADD_RULE") && oDsInput.Tables["ADD_RULE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("ADD_RULE_DTL") && oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_RULE") && oDsInput.Tables["UPDATE_RULE"].Rows.Count > 0)
                     || (oDsInput.Tables.Contains("UPDATE_RULE_DTL") && oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count > 0)
                      || (oDsInput.Tables.Contains("REMOVE_RULE") && oDsInput.Tables["REMOVE_RULE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.RULE);
                }

                // Rule-set add, update and remove map to the same RULE key as the rule tables
                // above.
                if ((oDsInput.Tables.Contains("ADD_RULE_SET") && oDsInput.Tables["ADD_RULE_SET"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_RULE_SET") && oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_RULE_SET") && oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.RULE);
                }

                if ((oDsInput.Tables.Contains("ATTACH_DOCUMENT") && oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("DETACH_DOCUMENT") && oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.DOCUMENT);
                }

                if ((oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("UPDATE_CORRESPONDENCE") && oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("DETACH_CORRESPONDENCE") && oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.CORRESPONDENCE);
                }

                if ((oDsInput.Tables.Contains("ADD_ORDER_VIEW_RESOURCES") && oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_ORDER_VIEW_RESOURCES") && oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.ORDER_VIEW);
                }

                if ((oDsInput.Tables.Contains("ADD_FILE_OPTIONS") && oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("ADD_FILE_OPTIONS_DTL") && oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS") && oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count > 0)
                     || (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS_DTL") && oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                      || (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS") && oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count > 0)
                       || (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS_DTL") && oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.FILE_OPTION);
                }

                // These table names carry an INPUT_ prefix, unlike most groups above, so requests
                // must use exactly these names to trigger LCS_DIST_OPTION.
                if ((oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.LCS_DIST_OPTION);
                }

                if ((oDsInput.Tables.Contains("ADD_DOC_NUM_TEMPLATE") && oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("REMOVE_DOC_NUM_TEMPLATE") && oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.DOC_NUM_TEMPLATE);
                }

                if ((oDsInput.Tables.Contains("REMOVE_GENO_AGEING_DAYS") && oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("ADD_GENO_AGEING_DAYS") && oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_GENO_AGEING_DAYS") && oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.GENO_AGEING_DAYS);
                }

                if ((oDsInput.Tables.Contains("REMOVE_GENEALOGY") && oDsInput.Tables["REMOVE_GENEALOGY"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("ADD_GENEALOGY") && oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("UPDATE_GENEALOGY") && oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.GENEALOGY);
                }

                // The only single-table group: only UPDATE_ORDER_DOC_LINK_TYPES is checked, so
                // document link types are captured only for update requests.
                if (oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES")
                    && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.ORDER_DOC_LINK_TYPE);
                }

                // Role-cost changes also use INPUT_-prefixed table names; any add, update or
                // remove row adds TIMESHEET_COST_ROLE_COST.
                if ((oDsInput.Tables.Contains("INPUT_ADD_ROLE_COST") && oDsInput.Tables["INPUT_ADD_ROLE_COST"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("INPUT_UPDATE_ROLE_COST") && oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows.Count > 0)
                   || (oDsInput.Tables.Contains("INPUT_REMOVE_ROLE_COST") && oDsInput.Tables["INPUT_REMOVE_ROLE_COST"].Rows.Count > 0))
                {
                    oLstProjPropKey.Add(CEnumerator.Project.ProjectProperties.TIMESHEET_COST_ROLE_COST);
                }

                // One call loads every collected area for the order into oDsOldProjData, using the
                // login name from moBaton. A Faliure result is passed straight back without adding
                // a message here, and no group-wise data is fetched after it.
                if (GetProjectDetails(iOrderId, moBaton.msLoginName, ref oDsOldProjData, oLstProjPropKey, false) == CEnumerator.ReturnCode.Faliure)
                {
                    return CEnumerator.ReturnCode.Faliure;
                }

                // Group-wise transmittal types are fetched separately rather than through the
                // property-key list, and only when transmittal type codes are being added or
                // removed.
                if ((oDsInput.Tables.Contains("INPUT_TRANS_TYPE_CODE_ADD") && oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count > 0)
                  || (oDsInput.Tables.Contains("INPUT_TRANS_TYPE_CODE_REMOVE") && oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Count > 0))
                {
                    // A fresh DataSet for each fetch means tables from an earlier group-wise
                    // result are not merged into oDsOldProjData a second time.
                    oDsGroupWiseResult = new DataSet();
                    if (GetGroupWiseTransmittalTypeForProject(iOrderId, "", ref oDsGroupWiseResult) == CEnumerator.ReturnCode.Faliure)
                    {
                        return CEnumerator.ReturnCode.Faliure;
                    }
                    // This merges into the DataSet that GetProjectDetails filled, so it depends on
                    // that load having set oDsOldProjData. A failed group-wise fetch returns
                    // Faliure before the merge.
                    oDsOldProjData.Merge(oDsGroupWiseResult);
                }

                // The submittal type step follows the same fetch-then-merge pattern as transmittal
                // types. DataSet.Merge adds tables that are not yet present and merges rows into
                // tables of the same name, matching rows by primary key where one is defined.
                if ((oDsInput.Tables.Contains("INPUT_SUBMITTAL_TYPE_CODE_ADD") && oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("INPUT_SUBMITTAL_TYPE_CODE_REMOVE") && oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows.Count > 0))
                {
                    oDsGroupWiseResult = new DataSet();
                    if (GetGroupWiseSubmittalTypeForProject(iOrderId, "", ref oDsGroupWiseResult) == CEnumerator.ReturnCode.Faliure)
                    {
                        return CEnumerator.ReturnCode.Faliure;
                    }
                    oDsOldProjData.Merge(oDsGroupWiseResult);
                }

                // The LCS group step is the last conditional load; like the two before it, a
                // failed fetch returns Faliure and leaves earlier merges in oDsOldProjData.
                if ((oDsInput.Tables.Contains("INPUT_LCS_GRP_ADD") && oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count > 0)
                    || (oDsInput.Tables.Contains("INPUT_LCS_GRP_REMOVE") && oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows.Count > 0))
                {
                    oDsGroupWiseResult = new DataSet();
                    if (GetGroupWiseLCSForProject(iOrderId, "", ref oDsGroupWiseResult) == CEnumerator.ReturnCode.Faliure)
                    {
                        return CEnumerator.ReturnCode.Faliure;
                    }
                    oDsOldProjData.Merge(oDsGroupWiseResult);
                }

                // Reached only when validation, the details load and every requested group-wise
                // fetch have succeeded.
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as a message parameter, so the logged PROJECTS
                // message 1 carries the specific failure reason.
                olsError = new List<string>();
                olsError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, olsError, (int)CEnumerator.Manager.CURRENT), "", -1, -1, "", (int)CEnumerator.Manager.CURRENT, default(int?), CEnumerator.MessageType.ERROR, default(int?));
            }
            finally
            {
                // Runs on every exit, including the early Faliure returns inside try, so each
                // START has a matching END.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                olsError = null;
                oDsGroupWiseResult = null;
            }

            // Returns Success only from the normal path; oDsOldProjData keeps whatever was loaded
            // before a failure, so callers should check the return code before relying on it.
            return eRC;
        }
    }
}
