/*
 * Reads workflow data for routed objects and for a user's sent box. Each method builds SQL text
 * through CSQLManager, runs it through CDBManager.GetData and hands the result back in a ref
 * DataSet. Failures are recorded in moBaton.Messages instead of being thrown, and each method
 * brackets its work with diagnostic enter and exit calls. GetWFMandatoryCustomPropertyDetails
 * turns a routing id into workflow, stage, team and object ids and looks up the object's
 * type-specific details. It then fetches mandatory property definitions and, only when some exist,
 * the object's current custom property values. GetSentItems returns a list or page query plus a
 * count query, and GetWFRunStageResources reads resources for one run and stage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// This is the primary methods layer for :
    /// 1. Getting or Setting the details of the work-flow
    /// 2. Performing the Actions on the Stage
    /// </summary>
    public partial class CWorkflow
    {
		#region Methods
		#region Get Methods
        /// <summary>
        /// This function is used to get the mandatory custom property details configured for the work flow stage, and the custom property values of the routed object
        /// </summary>
        /// <param name="iRoutingId"></param>
        /// <param name="oDsWFCustomDetails"></param>
        /// <param name="oDsObjectCustProperties"></param>
        /// <param name="iDestinationStageId"></param>
        /// <returns></returns>
        private ReturnCode GetWFMandatoryCustomPropertyDetails(int iRoutingId, ref DataSet oDsWFCustomDetails, ref DataSet oDsObjectCustProperties, int iDestinationStageId = 0)
        {
            // The diagnostics object is created before the try, so the finally block can always
            // record the exit, including on the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CCustomProperties oCustProperties = null;
            CTools oTools = new CTools(ref moBaton);
            // Every early return passes back this preset, so only the success steps further down
            // turn the result into Success.
            ReturnCode eReturnValue = ReturnCode.UndefinedError;
            Objects eObjectType = Objects.WF;
            List<string> oListOfArg = null;
            List<string> oListOfSQL = null;
            List<string> oListRetParams = null;
            DataSet oResultDs = null;
            DataSet oWFResultDs = null;
            string sErrorMsg = string.Empty, sObjectName = string.Empty;
            bool bRetValue = true;
            // These -1 presets survive only when a lookup finds no row; a row that is found always
            // overwrites them through TryParse.
            int iObjectId = -1, iObjectRevNo = -1, iGenericTeamId = -1;
            int iStageId = -1, iWFTeamId = -1, iWFId = -1;
          
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerEnter);
                oCustProperties = new CCustomProperties(ref moBaton);
                // First checking if the RoutingID is > 0 ~ PROPER WFID...
                if (iRoutingId <= 0)
                {
                    // A zero or negative routing id is rejected before any database work, and the
                    // method returns UndefinedError with both ref datasets untouched.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ParametersMismatch, (List<string>)null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    bRetValue = false;
                    return eReturnValue;
                }
                // As the parameter for getsql is a list, we are preparing the list and adding the RoutingId
                oListRetParams = new List<string>();
                // The routing id is the only argument for the stage and object reference query.
                oListRetParams.Add(iRoutingId.ToString());
                oListOfArg = new List<string>();
                // FilterFields narrows the select list to the six columns read below, and only the
                // first returned row is used.
                oListOfArg.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetStageObjectReferenceDetailsForAMove, oListRetParams), "WF_ID, WF_TEAM_ID, STAGE_ID, OBJECT_ID, OBJECT_TYPE, STAGE_NAME"));
                oDBManager = new CDBManager(ref moBaton);
                oResultDs = new DataSet();
                // Here GetData takes a list of statements, whereas the per-type lookups below pass
                // a single statement string.
                oResultDs = oDBManager.GetData(oListOfArg, false);
                // No Rows or No Records....
                if (oResultDs == null || oResultDs.Tables.Count == 0 || oResultDs.Tables[0].Rows.Count == 0)
                {
                    // A routing id with no matching row gets the same ParametersMismatch message
                    // as an invalid id.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ParametersMismatch, (List<string>)null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    bRetValue = false;
                    return eReturnValue;
                }
                // The OBJECT_TYPE text is mapped to an Objects value, and that value picks the
                // per-type lookup in the switch.
                eObjectType = (Objects)CSQLManager.GetObjectTypeId(oResultDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                // int.TryParse sets its output to 0 when the text is not a number, so a
                // non-numeric column yields 0 here, not -1.
                int.TryParse(oResultDs.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                int.TryParse(oResultDs.Tables[0].Rows[0]["STAGE_ID"].ToString(), out iStageId);
                int.TryParse(oResultDs.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                int.TryParse(oResultDs.Tables[0].Rows[0]["WF_ID"].ToString(), out iWFId);

                // Each branch supplies the generic team id and revision later fed into the
                // property queries. For example, a DTC object reads TASK_NAME, GENO_KEY and
                // TASK_REVNO from its task details.
                switch (eObjectType)
                {
                    case Objects.SheetMetal:
                        oListRetParams = new List<string>();
                        oListRetParams.Add(iObjectId.ToString());
                        // If the sheet metal lookup returns no row, iGenericTeamId and
                        // iObjectRevNo stay at -1 and are still passed into the property queries.
                        oWFResultDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModSMShetMetal, (int)CEnumerator.SheetMetal.GetSheetMetalDetails, oListRetParams), "DOC_NO, GENO_KEY, INT_REV_NO"), false);
                        if (oWFResultDs != null && oWFResultDs.Tables.Count > 0 && oWFResultDs.Tables[0].Rows.Count > 0)
                        {
                            sObjectName = Convert.ToString(oWFResultDs.Tables[0].Rows[0]["DOC_NO"]);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenericTeamId);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iObjectRevNo);
                        }
                        break;
                    case Objects.DTC:
                        oListRetParams = new List<string>();
                        oListRetParams.Add(iObjectId.ToString());
                        oWFResultDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModDTC, (int)CEnumerator.Task.GetTaskDetails, oListRetParams), "TASK_NAME, GENO_KEY, TASK_REVNO"), false);
                        if (oWFResultDs != null && oWFResultDs.Tables.Count > 0 && oWFResultDs.Tables[0].Rows.Count > 0)
                        {
                            sObjectName = Convert.ToString(oWFResultDs.Tables[0].Rows[0]["TASK_NAME"]);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenericTeamId);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iObjectRevNo);
                        }
                        break;
                    case Objects.Tooling:
                        oListRetParams = new List<string>();
                        oListRetParams.Add(iObjectId.ToString());
                        oWFResultDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModTooling, (int)CEnumerator.Tooling.GetToolEquipmentDetails, oListRetParams), "PART_NO, GENO_KEY, INT_REV_NO"), false);
                        if (oWFResultDs != null && oWFResultDs.Tables.Count > 0 && oWFResultDs.Tables[0].Rows.Count > 0)
                        {
                            sObjectName = Convert.ToString(oWFResultDs.Tables[0].Rows[0]["PART_NO"]);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenericTeamId);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iObjectRevNo);
                        }
                        break;

                    // Both admin types skip the lookup. The enum's own integer becomes the generic
                    // team id and the revision is fixed at 0.
                    case Objects.Admin_Accounts:
                    case Objects.Admin_WF:
                        iGenericTeamId = (int)eObjectType;
                        iObjectRevNo = 0;
                        break;
                    // For a BOM the generic team id comes from BOM_USAGE_ID, and no object name is
                    // read.
                    case Objects.BOM:
                        oListRetParams = new List<string>();
                        oListRetParams.Add(iObjectId.ToString());
                        oWFResultDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModBOMUsage, (int)CEnumerator.BOMUsage.GetBOMDetails, oListRetParams), "BOM_USAGE_ID, INT_REV_NO"), false);
                        if (oWFResultDs != null && oWFResultDs.Tables.Count > 0 && oWFResultDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString(), out iGenericTeamId);
                            int.TryParse(oWFResultDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iObjectRevNo);
                        }
                        break;
                    // Any other object type returns Success at once, leaving both ref datasets
                    // exactly as the caller passed them.
                    default:
                        bRetValue = true;
                        eReturnValue = ReturnCode.Success;
                        return eReturnValue;
                }

                // Now for the WF, we need to get the mandatory custom property details...
                //As the parameter for getsql is a list, we are preparing the list and adding the RoutingId
                oListOfArg = new List<string>();
                // Both property queries take four arguments in the same order. They differ only in
                // the third, which is the workflow team id for the default-object query.
                oListRetParams = new List<string>();
                oListRetParams.Add(iGenericTeamId.ToString());               // IN GENERIC TEAM ID
                oListRetParams.Add(iStageId.ToString());                            // IN STAGE ID.
                oListRetParams.Add(iWFTeamId.ToString());                            // IN WF TEAM ID.
                // iDestinationStageId defaults to 0 when the caller omits it, and that 0 is passed
                // through as is.
                oListRetParams.Add(iDestinationStageId.ToString());                // IN DESTINATION STAGE ID.
                oListOfArg.Add(CSQLManager.GetSQL(Modules.ModWorkflow, (int)CEnumerator.Workflow.GetMandatoryWFPropertyDetailsForDefaultObject, oListRetParams));

                // The second query uses the workflow id as its third argument instead of the
                // workflow team id.
                oListRetParams = new List<string>();
                oListRetParams.Add(iGenericTeamId.ToString());               // IN GENERIC TEAM ID
                oListRetParams.Add(iStageId.ToString());                            // IN STAGE ID.
                oListRetParams.Add(iWFId.ToString());                            // IN WF ID.
                oListRetParams.Add(iDestinationStageId.ToString());                // IN DESTINATION STAGE ID.
                oListOfArg.Add(CSQLManager.GetSQL(Modules.ModWorkflow, (int)CEnumerator.Workflow.GetMandatoryWFPropertyDetailsForSelectedWOrkflow, oListRetParams));
                // The caller's dataset is replaced by whatever GetData returns, so a null result
                // reaches the caller as null as well as being reported.
                oDsWFCustomDetails = new DataSet();
                oDsWFCustomDetails = oDBManager.GetData(oListOfArg, false);
                // An empty table is not an error here; only a missing dataset or one with no
                // tables is.
                if (((oDsWFCustomDetails == null) || (oDsWFCustomDetails.Tables.Count < 1)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModCustomProperties, (int)CEnumerator.Generic.ErrorNoRecordsFound, null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    bRetValue = false;
                    return eReturnValue;
                }

                // Table 0 holds the default-object query's result and table 1 the
                // selected-workflow query's, in the order the statements were added. The object's
                // property values are fetched only when at least one of them lists a mandatory
                // property. Otherwise oDsObjectCustProperties stays as passed in and the method
                // still succeeds.
                if (oDsWFCustomDetails.Tables[0].Rows.Count > 0 || oDsWFCustomDetails.Tables[1].Rows.Count > 0)
                {
                    //As the parameter for getsql is a list, we are preparing the list and adding the RoutingId
                    oListRetParams = new List<string>();
                    // The arguments are object type, object id, revision and the type's custom
                    // property table name, in that order.
                    oListRetParams.Add(((int)eObjectType).ToString());
                    oListRetParams.Add(iObjectId.ToString());
                    oListRetParams.Add(iObjectRevNo.ToString());
                    oListRetParams.Add(oCustProperties.GetCustomObjectTableName((int)eObjectType, false));
                    oListOfArg = new List<string>();
                    oListOfArg.Add(CSQLManager.GetSQL(Modules.ModWorkflow, (int)CEnumerator.Workflow.GetCustomPropertyDetailsForObject, oListRetParams));
                    oDsObjectCustProperties = new DataSet();
                    oDsObjectCustProperties = oDBManager.GetData(oListOfArg, false);
                    if (((oDsObjectCustProperties == null) || (oDsObjectCustProperties.Tables.Count < 1)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModCustomProperties, (int)CEnumerator.Generic.ErrorNoRecordsFound, null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                        bRetValue = false;
                        return eReturnValue;
                    }
                }

                // Every path that sets bRetValue to false has already returned, so reaching this
                // point means success.
                if (bRetValue)
                {
                    eReturnValue = ReturnCode.Success;
                }

            }
            catch (Exception exp)
            {
                // An exception leaves the result at UndefinedError because Success is only set as
                // the last step of the try. The exception text is passed as the argument of the
                // ExceptionOccured message.
                oListOfArg = new List<string>();
                oListOfArg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ExceptionOccured, oListOfArg), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
            }
            finally
            {
                // The finally block also runs after each early return, so an exit diagnosis is
                // recorded on every path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerExit);
                oDiagnostics = null;
                oDBManager = null;
                oListRetParams = null;
                oListOfArg = null;
                oListOfSQL = null;
                oResultDs = null;
                oWFResultDs = null;
                sObjectName = string.Empty;
            }
            return eReturnValue;
        }
        #endregion

        #region Sent Box
         /// <summary>
        /// This function is used to get all the sent items, along with the pagination, becuase the respective method doesnt support pagination
        /// </summary>
        /// <param name="sLoginName"></param>
        /// <param name="iRowCount"></param>
        /// <param name="sFieldList"></param>
        /// <param name="iPageNumber">0 if not pagination is enabled</param>
        /// <param name="oDsWorkspace"></param>
        /// <param name="sFilterCondition"></param>
        /// <returns></returns>
        public ReturnCode GetSentItems(string sLoginName, int iRowCount, string sFieldList, 
                                        int iPageNumber, ref DataSet oDsWorkspace,
                                        string sFilterCondition = "")
        {
            // Like the other methods, the diagnostics object is created outside the try so the
            // finally block can record the exit on every path.
            CDiagnostics      oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager        oDBManager = null;
            ReturnCode        eReturnValue = ReturnCode.UndefinedError;
            List<string>      oListOfArg = null, oListOfSQL = null, oListRetParams = null ;
            string            sTopField = string.Empty;
           // sOrderBy is never assigned before the paging branch reads it.
           string sOrderBy = string.Empty;
            string              sQryToExecute = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerEnter);

                // An empty login is rejected with ParametersMismatch. A null login throws on
                // Length and is reported through the catch as an exception message instead.
                if (sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ParametersMismatch, null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    return eReturnValue;
                }

                // A positive iRowCount becomes a prefix; for example, 20 gives "TOP 20 ". The
                // prefix is used only in the non-paged branch.
                if (iRowCount > 0)
                {
                    sTopField = "TOP " + iRowCount + " ";
                }

                // The login name is the only argument of the sent items query.
                oListRetParams = new List<string>();
                oListRetParams.Add(sLoginName);
                oListOfArg = new List<string>();

                //First Add the Fields which we need to show..
                if (sFieldList.Trim().Length > 0)
                {
                    // This query only feeds the paged branch, because the non-paged branch
                    // rebuilds its own query from the field list.
                    sQryToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetSentItems, oListRetParams), sFieldList);
                }
                else
                {
                    sQryToExecute = CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetSentItems, oListRetParams);
                }

                // A page number above 0 turns on paging, and then iRowCount acts as the page size
                // instead of a TOP limit.
                if (iPageNumber > 0)
                {
                    // sOrderBy starts empty and nothing sets it earlier, so paged results are
                    // always ordered by SEND_ON descending.
                    if (sOrderBy.Length == 0)
                    {
                        sOrderBy = " SEND_ON DESC";
                    }

                    // Consider the paging as well..
                    if (sFilterCondition.Length > 0)
                    {
                        // The filter is appended to the end of the query text as it stands, with
                        // no separator, so the caller's string must carry its own leading keyword
                        // and spacing.
                        sQryToExecute += sFilterCondition;
                    }

                    string sInnerQry = "";

                    // The distinct query is wrapped as a derived table and numbered into ROWNUM.
                    // OBJECT_ID follows SEND_ON in the ordering, so rows sent at the same time
                    // still get a defined order.
                    sInnerQry = "SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderBy + (" ,OBJECT_ID") + ") AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sQryToExecute) + ") ROW_NUM";

                    sQryToExecute = CSQLManager.MakePageWise(sInnerQry, iRowCount, iPageNumber);
                    // The page query is ordered again by the same SEND_ON expression, descending.
                    oListOfArg.Add(CSQLManager.MakeOrder(sQryToExecute, sOrderBy, DBManager.OrderBy.Descending));
                }
                else
                {
                    // The TOP prefix goes in front of the field list. For example, iRowCount 20
                    // with "A, B" gives "TOP 20 A, B", and a non-positive count adds nothing.
                    sFieldList = sTopField + sFieldList;
                    sQryToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetSentItems, oListRetParams), sFieldList);

                    if (sFilterCondition.Length > 0)
                    {
                        sQryToExecute += sFilterCondition;
                    }

                    oListOfArg.Add(sQryToExecute);
                }

                // The second statement counts every matching row with the same filter but without
                // TOP or paging, so it gives the full total rather than the page size.
                oListRetParams = new List<string>();
                oListRetParams.Add(sLoginName);
                sQryToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetSentItems, oListRetParams), "COUNT(1) TOTAL_COUNT");

                if (sFilterCondition.Length > 0)
                {
                    sQryToExecute += sFilterCondition;
                }

                oListOfArg.Add(sQryToExecute);
                oDBManager = new CDBManager(ref moBaton);
                oDsWorkspace = new DataSet();
                // Both statements go in one GetData call, so the returned dataset carries the list
                // or page together with the count result.
                oDsWorkspace = oDBManager.GetData(oListOfArg, false);
                // Success needs only at least one table, so a sent box with no rows still returns
                // Success.
                if ((oDsWorkspace != null) && (oDsWorkspace.Tables.Count > 0))
                {
                    eReturnValue = ReturnCode.Success;
                }

            }
            catch (Exception exp)
            {
                oListOfArg = new List<string>();
                oListOfArg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ExceptionOccured, oListOfArg), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerExit);
                oDiagnostics = null;
                oDBManager = null;
                oListOfArg = null;
                oListOfSQL = null;
                oListRetParams = null;
            }
            return eReturnValue;
        }
        #endregion
        
        #region Workflow
        /// <summary>
        /// This function is used to get the resources mapped to the Workflow run and the respective stage.
        /// </summary>
        /// <param name="iRunId">Workflow Run ID</param>
        /// <param name="iStageId">WF Stage Id</param>
        /// <param name="oDsWFResources">DataSet containing stagewise list of resources</param>
        /// <returns>Success when the stagewise list of resources was read</returns>
        private ReturnCode GetWFRunStageResources(int iRunId, int iStageId, ref DataSet oDsWFResources)
        {
            // The same lifecycle as the other methods: diagnostics are created outside the try,
            // failures become messages, and the result stays UndefinedError unless the read
            // succeeds.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            ReturnCode eReturnValue = ReturnCode.UndefinedError;
            CTools oTools = new CTools(ref moBaton);
            List<string> oListOfArg = null, oListOfSQL = null, oListRetParams = null;
            

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerEnter);
                // First checking if the Run ID, Stage ID is > 0 ~ PROPER
                if (iRunId <= 0 || iStageId <= 0)
                {
                    // The run id and stage id must both be positive, and either one failing
                    // returns UndefinedError before any query runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ParametersMismatch, null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    return eReturnValue;
                }

                // As the parameter for getsql is a list, we are preparing the list and adding the Run ID,StageID
                oListRetParams = new List<string>();
                // The run id comes first and the stage id second, the order in which the query
                // takes them.
                oListRetParams.Add(iRunId.ToString());
                oListRetParams.Add(iStageId.ToString());
                oListOfArg = new List<string>();
                oListOfArg.Add(CSQLManager.GetSQL(Modules.ModGeneric, (int)CEnumerator.Generic.GetWFRunStageResources, oListRetParams));

                oDBManager = new CDBManager(ref moBaton);
                oDsWFResources = new DataSet();
                // The caller's dataset is replaced by the query result, so a null result
                // overwrites whatever the caller passed in.
                oDsWFResources = oDBManager.GetData(oListOfArg, false);
                if (((oDsWFResources == null) || (oDsWFResources.Tables.Count < 1)))
                {
                    // A missing result is reported with the same ParametersMismatch message as
                    // invalid ids, not as a no-records error.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ParametersMismatch, null), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
                    return eReturnValue;
                }

                // An empty table still counts as success, because only the absence of any table is
                // treated as failure.
                eReturnValue = ReturnCode.Success;

            }
            catch (Exception exp)
            {
                // On an exception this method sets the caller's dataset to null, whereas the other
                // two methods leave it as last assigned.
                oDsWFResources = null;
                oListOfArg = new List<string>();
                oListOfArg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ModGeneric, (int)CEnumerator.Generic.ExceptionOccured, oListOfArg), String.Empty, -1, -1, String.Empty, 1, null, MessageType.Error, null, ReturnCode.UndefinedError, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisTriggerExit);
                oDiagnostics = null;
                oDBManager = null;
                oListRetParams = null;
                oListOfArg = null;
                oListOfSQL = null;
               
            }
            return eReturnValue;
        }
        #endregion
        #endregion
    }
}
