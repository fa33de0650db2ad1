/*
 * Holds two private workflow helpers that share the run lookup (GetWFRunDetails), the CDiagnostics
 * start/stop pair and CDBManager instances built from the shared moBaton. UpdatePercentage works
 * out a completion percentage for a run from the requested operation and writes it to the run with
 * one of two stored statements; any exception becomes a baton message and a Fail result.
 * IsScheduledReassignAvailable finds the routing rows scheduled for reassignment for a run and,
 * when there are any, fills the caller's DataSet with INPUT_MAIN and INPUT_RESOURCES rows shaped
 * by an input schema, returning true. Unlike UpdatePercentage, it has no catch, so its exceptions
 * reach the caller.
 */
using System;
using Wrench_Shared;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// This class handles all workflow operations
    /// </summary>        
    public partial class CWorkflow
    {
        #region WorkFlow Operations
        /// <summary>
        /// Update the percent completion of work flow for the selected run id using the target routing details
        /// </summary>
        /// <param name="iRunId"></param>
        /// <param name="iTargetRoutingId"></param>
        /// <param name="eOperation"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode UpdatePercentage(int iRunId, int iTargetRoutingId, CEnumerator.Workflow.Operations eOperation)
        {
            // The Start trace is written inside the try and the Stop trace in the finally, so
            // every exit records the stop, including the early Success return and the thrown
            // validation errors.
            CDiagnostics roDiag = new CDiagnostics(ref moBaton);
            CDBManager roManager;
            // Starts as Fail and is overwritten by each database call, so the value returned is
            // the result of the last call made. If the run lookup finds no row, nothing overwrites
            // it and Fail is returned without any message.
            CEnumerator.ReturnCode reReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet roDsParam = null, roDsFrParam = null;
            DataSet roDsData = null, roDsRL = null;
            List<string> loMsgParam = null;
            string lsQuery = string.Empty;
            // ldPercentComp stays 0 when a lookup finds nothing. ldDropPcnt can only become
            // non-zero on the ActionProgress path, and its value later chooses between the two
            // update statements.
            decimal ldPercentComp = 0, ldDropPcnt = 0;
            int liFrStageId = -1, liToStageId = -1, liLinkType = -1, liWFTeamID = -1, liObjectID = -1;
            DataTable roFrParam = null;
            string lsObjectType = string.Empty, lsSetSTMT = string.Empty;
            try
            {
                roDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                roManager = new CDBManager(ref moBaton);
                // Cancel needs only a run id because it never reads the target routing. Every
                // other operation needs both ids. For example, Cancel with iTargetRoutingId 0
                // passes, while Add with 0 throws, and the catch below turns that into Fail.
                if (eOperation == CEnumerator.Workflow.Operations.Cancel)
                {
                    if (iRunId <= 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 2, null, 1));
                    }
                }
                else
                {
                    if (iRunId <= 0 || iTargetRoutingId <= 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 2, null, 1));
                    }
                }
                // When the run has no details row the whole update block is skipped.
                roFrParam = GetWFRunDetails(iRunId);
                if (roFrParam != null && roFrParam.Rows.Count > 0)
                {
                    // int.TryParse sets the out value to 0 on text it cannot parse, so the -1
                    // starting values become 0, not -1, when a column is empty.
                    int.TryParse(roFrParam.Rows[0]["WF_TEAM_ID"].ToString(), out liWFTeamID);
                    lsObjectType = roFrParam.Rows[0]["OBJECT_TYPE"].ToString();
                    CSQLManager.GetObjectTypeId(lsObjectType);
                    int.TryParse(roFrParam.Rows[0]["OBJECT_ID"].ToString(), out liObjectID);
                    // A team with no workflow type counts as success and writes nothing. The
                    // finally block still runs.
                    if (GetWorkflowType(liWFTeamID) == CEnumerator.Workflow.WorkflowType.NotAvailable)
                    {
                        return CEnumerator.ReturnCode.Success;
                    }
                    // Add takes the percentage configured for the team's start stage in
                    // WF_TEAM_STAGE_DET.
                    if (eOperation == CEnumerator.Workflow.Operations.Add)
                    {
                        roManager = new CDBManager(ref moBaton);
                        CSQLManager.MakeParm(ref roDsParam, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, liWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref roDsParam, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Int, (((int)CEnumerator.Workflow.StageRights.StartStage).ToString()), CEnumerator.DBManager.DBOperators.Equal);
                        reReturnCode = roManager.GetFieldValue<decimal>("WF_TEAM_STAGE_DET", "PERCENT_COMP", ref ldPercentComp, roDsParam);
                    }
                    else if (eOperation == CEnumerator.Workflow.Operations.Cancel)
                    {
                        // Cancel marks the run fully complete, regardless of stage data.
                        ldPercentComp = 100;
                    }
                    else
                    {
                        // Any other operation reads STAGE_ID and PERCENT_COMP from statement 3 for
                        // this run and target routing. The routing history then supplies
                        // FROM_STAGE_ID for the same pair, which is stored in liToStageId.
                        loMsgParam = new List<string>();
                        loMsgParam.Add(iRunId.ToString());
                        loMsgParam.Add((iTargetRoutingId.ToString()));
                        lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 3, loMsgParam);
                        lsQuery = CSQLManager.FilterFields(lsQuery, "STAGE_ID,PERCENT_COMP");
                        roDsFrParam = roManager.GetData(lsQuery);
                        // Only the first returned row is used. With no row, the percentage stays 0
                        // and liFrStageId stays -1.
                        if (roDsFrParam != null && roDsFrParam.Tables.Count > 0 && roDsFrParam.Tables[0].Rows.Count > 0)
                        {
                            decimal.TryParse(roDsFrParam.Tables[0].Rows[0]["PERCENT_COMP"].ToString(), out ldPercentComp);
                            int.TryParse(roDsFrParam.Tables[0].Rows[0]["STAGE_ID"].ToString(), out liFrStageId);
                        }
                        // roDsParam is still null at this point, because the Add branch that also
                        // fills it was not taken, so these two conditions are the only ones.
                        CSQLManager.MakeParm(ref roDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.Int, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref roDsParam, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Int, iTargetRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        reReturnCode = roManager.GetFieldValue<int>("WF_RUN_ROUTING_HISTORY", "FROM_STAGE_ID", ref liToStageId, roDsParam);
                        if (eOperation == CEnumerator.Workflow.Operations.ActionProgress)
                        {

                            // ActionProgress also looks up the link data for the team between the
                            // two stages, passing liToStageId before liFrStageId to statement 15.
                            loMsgParam = new List<string>();
                            loMsgParam.Add(liWFTeamID.ToString());
                            loMsgParam.Add(liToStageId.ToString());
                            loMsgParam.Add(liFrStageId.ToString());
                            lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 15, loMsgParam);
                            lsQuery = CSQLManager.FilterFields(lsQuery, "LINK_TYPE,DROP_PCNT");
                            roDsRL = roManager.GetData(lsQuery);
                            if (roDsRL != null && roDsRL.Tables.Count > 0 && roDsRL.Tables[0].Rows.Count > 0)
                            {
                                decimal.TryParse(roDsRL.Tables[0].Rows[0]["DROP_PCNT"].ToString(), out ldDropPcnt);
                                int.TryParse(roDsRL.Tables[0].Rows[0]["LINK_TYPE"].ToString(), out liLinkType);
                            }
                            // The percentage is reduced only for a Reassign link with a positive
                            // drop. Worked example: stage percent 80 and drop 25 give 80 - 80 * 25
                            // / 100 = 60. The arithmetic is decimal, so 75 with a 10 drop gives
                            // exactly 67.5.
                            if (ldDropPcnt > 0 && liLinkType == (int)CEnumerator.Workflow.LinkType.Reassign)
                            {
                                // Cleared so this lookup's parameter set does not start from the
                                // one holding RUN_ID and ROUTING_ID.
                                roDsParam = null;
                                CSQLManager.MakeParm(ref roDsParam, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, liWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref roDsParam, "STAGE_ID", CEnumerator.DBManager.DataTypes.Int, liToStageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // This replaces the percentage read from statement 3 with the
                                // configured percentage of stage liToStageId, before the drop is
                                // applied.
                                reReturnCode = roManager.GetFieldValue<decimal>("WF_TEAM_STAGE_DET", "PERCENT_COMP", ref ldPercentComp, roDsParam);
                                ldPercentComp -= (ldPercentComp * ldDropPcnt / 100);
                            }
                        }
                    }
                    roDsData = null;
                    // The decimal is passed as text through ToString, formatted with the
                    // invariant culture.
                    CSQLManager.MakeParm(ref roDsData, "PERCENTAGE_PROGRESS", CEnumerator.DBManager.DataTypes.Double, ldPercentComp.ToString(CultureInfo.InvariantCulture), CEnumerator.DBManager.DBOperators.Equal);
                    // The SET clause is built with the client time zone carried on the baton.
                    lsSetSTMT = CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDsData);
                    loMsgParam = new List<string>();
                    loMsgParam.Add(lsSetSTMT);
                    loMsgParam.Add(iRunId.ToString());
                    // Statement 1002 is used whenever a link row gave a positive drop, even if the
                    // link type was not Reassign and the percentage was left unreduced. Add and
                    // Cancel always reach statement 1011, because their drop stays 0.
                    if (ldDropPcnt > 0)
                    {
                        lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 1002, loMsgParam);
                        reReturnCode = roManager.ExecuteSQL(lsQuery);
                    }
                    else
                    {
                        // Only statement 1011 gets the percentage as a third parameter, in
                        // invariant text such as "67.5", after the SET clause and run id.
                        loMsgParam.Add(ldPercentComp.ToString(CultureInfo.InvariantCulture));
                        lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 1011, loMsgParam);
                        reReturnCode = roManager.ExecuteSQL(lsQuery);
                    }

                }
            }
            catch (Exception roEbubble)
            {
                // Exceptions are not rethrown. The error text is added to the baton's messages,
                // and the method returns Fail.
                reReturnCode = CEnumerator.ReturnCode.Fail;
                // Validation failures thrown above, such as an invalid run id, also end up here,
                // and their message text becomes the parameter of message 1.
                loMsgParam = new List<string>();
                loMsgParam.Add(roEbubble.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 1, loMsgParam));
            }
            finally
            {
                // Locals are released here. The caller gets only the return code and any message
                // added to moBaton.Messages.
                roDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loMsgParam = null;
                roManager = null;
                roDsParam = null;
                roDsFrParam = null;
                roDsRL = null;
                roDsData = null;
                roFrParam = null;
                lsQuery = null;
                roDiag = null;
            }
            return reReturnCode;
        }
        /// <summary>
        /// checks work flow is scheduled to reassign
        /// </summary>
        /// <returns>bool</returns>
        private bool IsScheduledReassignAvailable(int iRunId, int iFromRoutingId, int iFromRoutingSubId, int iStageId, ref DataSet roDsData, int iIsForeWard = -1)
        {
            // Becomes true only after rows have been added to the caller's roDsData. If no
            // scheduled rows are found, roDsData is returned as the caller passed it.
            bool lbIsSchedReassign = false;
            CDiagnostics roDiag = new CDiagnostics(ref moBaton);
            CDBManager roManager = new CDBManager(ref moBaton);
            DataSet roDsParam = null;
            DataSet roDsReass = null;
            DataRow roDrInput = null;
            DataTable roDtObjPar = new DataTable();
            DataTable roDtReass = new DataTable();
            List<string> loMsgParam = null;
            List<string> loCreTabParam = null;
            String lsQuery = string.Empty;
            String lsTodayDate = string.Empty;
            int liObjID = -1;
            int liObjectType = -1;
            // liOrderID stays -2 and liAction stays -1 when the object type selects no order
            // query, or the query returns no row. These values still go into statement 14
            // unchanged.
            int liOrderID = -2;
            int liWorkFlowTeamId = 1;
            DataSet roDsWFSearch = null;
            int liCorrSource = -1;
            int liAction = -1;
            List<string> loEnvelopParam = null;
            string lsGetObjSearchSQL = string.Empty;
            try
            {
                roDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iRunId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 2, null, 1)); //2-error code for invalid identifier
                }
                // Unlike UpdatePercentage, a run without details is an error here, not a silent
                // return.
                roDtObjPar = GetWFRunDetails(iRunId);
                if (roDtObjPar != null && roDtObjPar.Rows.Count > 0)
                {
                    int.TryParse(roDtObjPar.Rows[0]["OBJECT_ID"].ToString(), out liObjID);
                    liObjectType = CSQLManager.GetObjectTypeId(roDtObjPar.Rows[0]["OBJECT_TYPE"].ToString());
                    int.TryParse(roDtObjPar.Rows[0]["WF_TEAM_ID"].ToString(), out liWorkFlowTeamId);
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 3, null, 1)); //3-error code for unable get RUN Details
                }
                loMsgParam = new List<string>();
                loMsgParam.Add(liObjID.ToString());
                // Each object type chooses an Order-module statement, filtered to ORDER_ID,
                // together with the scheduled action state it matches. Invoice sets a query but no
                // action, so liAction stays -1. Unmatched types leave the query empty.
                if (liObjectType == (int)CEnumerator.Workflow.WorkflowBaseType.Order)
                {
                    lsQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 2, loMsgParam), "ORDER_ID");
                    liAction = (int)CEnumerator.Orders.OrderState.SchedPO;
                }
                else if (liObjectType == (int)CEnumerator.Workflow.WorkflowBaseType.SupplierQuote)
                {
                    lsQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 3, loMsgParam), "ORDER_ID");
                    liAction = (int)CEnumerator.Orders.OrderState.SchedSQ;
                    // A supplier quote defaults to SchedSQ. The first envelope row's
                    // correspondence source changes it to SchedSIV for Email or SchedFile for SCN.
                    // Any other source, or no row, keeps SchedSQ.
                    loEnvelopParam = new List<string>();
                    loEnvelopParam.Add(liObjID.ToString());
                    lsGetObjSearchSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Envelop, 48, loEnvelopParam), "CORR_SOURCE");
                    roDsWFSearch = roManager.GetData(lsGetObjSearchSQL);
                    if (roDsWFSearch != null && roDsWFSearch.Tables.Count > 0 && roDsWFSearch.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(roDsWFSearch.Tables[0].Rows[0]["CORR_SOURCE"].ToString(), out liCorrSource);
                        if (liCorrSource == (int)CEnumerator.General.CorrSource.Email)
                        {
                            liAction = (int)CEnumerator.Orders.OrderState.SchedSIV;
                        }
                        else if (liCorrSource == (int)CEnumerator.General.CorrSource.SCN)
                        {
                            liAction = (int)CEnumerator.Orders.OrderState.SchedFile;
                        }
                    }
                }
                else if (liObjectType == (int)CEnumerator.Workflow.WorkflowBaseType.Invoice)
                {
                    lsQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 4, loMsgParam), "ORDER_ID");
                }
                else if (liObjectType == (int)CEnumerator.Workflow.WorkflowBaseType.SalesOrder)
                {
                    lsQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 329, loMsgParam), "ORDER_ID");
                    liAction = (int)CEnumerator.Orders.OrderState.SchedSF;
                }
                // An empty query means the object type matched none of the branches, so no order
                // id is looked up.
                if (lsQuery != string.Empty)
                {
                    roDsParam = roManager.GetData(lsQuery);
                    if (roDsParam != null && roDsParam.Tables.Count > 0 && roDsParam.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(roDsParam.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderID);
                    }
                }
                // Today's date at day accuracy is the first parameter of every statement 14 built
                // below.
                lsTodayDate = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Days, false);
                // Only the value 1 selects the forward path. The default -1 and any other value
                // take the action/information path.
                if (iIsForeWard == 1)
                {
                    // Statement 14 takes, in order: date, action, order id, run id, from routing
                    // id, from routing sub id, stage filter, flag condition and route sub type.
                    // The stage filter is text added only for a positive iStageId. Otherwise an
                    // empty string keeps the later parameters in their positions.
                    loMsgParam = new List<string>();
                    loMsgParam.Add(lsTodayDate);
                    loMsgParam.Add(liAction.ToString());
                    loMsgParam.Add(liOrderID.ToString());
                    loMsgParam.Add(iRunId.ToString());
                    loMsgParam.Add(iFromRoutingId.ToString());
                    loMsgParam.Add(iFromRoutingSubId.ToString());
                    if (iStageId > 0)
                    {
                        loMsgParam.Add("AND WRRH.SENT_TO_STAGE_ID = " + iStageId);
                    }
                    else
                    {
                        loMsgParam.Add("");
                    }
                    loMsgParam.Add(" RSM.IS_FORWARD = 1");
                    loMsgParam.Add(((int)CEnumerator.Workflow.RouteSubType.Forward).ToString());
                    lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 14, loMsgParam);
                    // This field list, unlike the two in the other path, includes PROGRESS_MODE
                    // and PROGRESS_AND_CLOSURE, which the forward path reads below.
                    lsQuery = CSQLManager.FilterFields(lsQuery, "RUN_ID, ROUTING_ID, STAGE_ID, ROUTING_SUB_ID, LOGIN_NAME, ADD_UPDATE_DELETE_REOPEN, COMMENTS,ROUTE_SUB_TYPE,USER_TO_DELETE,ALREADY_EXIST,DELEGATION_ID,IS_ACTION,IS_FORWARD,IS_INFORMATION,PROGRESS_MODE,PROGRESS_AND_CLOSURE");
                    roDsReass = roManager.GetData(lsQuery);
                    if (roDsReass != null && roDsReass.Tables.Count > 0 && roDsReass.Tables[0].Rows.Count > 0)
                    {
                        // The schema comes from the modify-stage-resource input definition. The columns
                        // below are added only when that definition lacks them, so a second call
                        // does not try to add them twice.
                        if (GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources, ref roDsData) != CEnumerator.ReturnCode.Success)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 148, null, 1)); //148-Unable to retrieve input schema
                        }
                        if (!roDsData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                        {
                            roDsData.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));
                        }
                        if (!roDsData.Tables["INPUT_RESOURCES"].Columns.Contains("PROGRESS_MODE"))
                        {
                            roDsData.Tables["INPUT_RESOURCES"].Columns.Add("PROGRESS_MODE", typeof(int));
                        }
                        if (!roDsData.Tables["INPUT_RESOURCES"].Columns.Contains("PROGRESS_AND_CLOSURE"))
                        {
                            roDsData.Tables["INPUT_RESOURCES"].Columns.Add("PROGRESS_AND_CLOSURE", typeof(int));
                        }

                        // One INPUT_MAIN row is built from the first returned row's run, stage and
                        // comments. int.Parse throws if RUN_ID or STAGE_ID is not numeric text.
                        roDrInput = roDsData.Tables["INPUT_MAIN"].NewRow();
                        roDrInput["RUN_ID"] = int.Parse(roDsReass.Tables[0].Rows[0]["RUN_ID"].ToString());
                        roDrInput["STAGE_ID"] = int.Parse(roDsReass.Tables[0].Rows[0]["STAGE_ID"].ToString());
                        roDrInput["ROUTING_COMMENTS"] = roDsReass.Tables[0].Rows[0]["COMMENTS"].ToString();
                        roDrInput["SKIP_REASSIGN_SECURITY"] = (int)CEnumerator.Workflow.SkipReassignSecurity.Skip; //Skip reassign security check
                        roDrInput["REASSIGN_TYPE"] = (int)CEnumerator.Workflow.ReassignType.Forward;
                        roDsData.Tables["INPUT_MAIN"].Rows.Add(roDrInput);
                        roDsData.AcceptChanges();
                        // ToTable(true, ...) keeps distinct combinations of sub id, sub type and
                        // user to delete, so each user is removed once. Example: three rows
                        // sharing sub id 5, type 1 and user A, plus one row for user B, give two
                        // Deleted resource rows.
                        roDtReass = roDsReass.Tables[0].DefaultView.ToTable(true, "ROUTING_SUB_ID", "ROUTE_SUB_TYPE", "USER_TO_DELETE");
                        for (int liReassignCount = 0; liReassignCount < roDtReass.Rows.Count; liReassignCount++)
                        {
                            roDrInput = roDsData.Tables["INPUT_RESOURCES"].NewRow();
                            roDrInput["PROCESS_ID"] = (int)CEnumerator.Workflow.ResourceProcessID.None;
                            roDrInput["ROUTING_SUB_ID"] = roDtReass.Rows[liReassignCount]["ROUTING_SUB_ID"].ToString();
                            roDrInput["RESOURCE_TYPE"] = roDtReass.Rows[liReassignCount]["ROUTE_SUB_TYPE"].ToString();
                            roDrInput["LOGIN_NAME"] = roDtReass.Rows[liReassignCount]["USER_TO_DELETE"].ToString();
                            roDrInput["ADD_UPDATE_DELETE_REOPEN"] = (int)CEnumerator.Workflow.ReassignmentStatus.Deleted;
                            roDsData.Tables["INPUT_RESOURCES"].Rows.Add(roDrInput);
                        }
                        roDsData.AcceptChanges();
                        // Rows whose ALREADY_EXIST is not null are skipped. Any other row adds a
                        // user resource unless a resource row with the same login and status is
                        // already present, so duplicates among the returned rows collapse to one.
                        for (int liReassignCount = 0; liReassignCount < roDsReass.Tables[0].Rows.Count; liReassignCount++)
                        {
                            if (roDsReass.Tables[0].Rows[liReassignCount]["ALREADY_EXIST"] == DBNull.Value)
                            {
                                // Single quotes in the login are doubled so the value stays one
                                // literal inside the DataTable Select filter expression.
                                if (roDsData.Tables["INPUT_RESOURCES"].Select("LOGIN_NAME = '" + roDsReass.Tables[0].Rows[liReassignCount]["LOGIN_NAME"].ToString().Replace("'", "''") + "' AND ADD_UPDATE_DELETE_REOPEN = "
                                    + roDsReass.Tables[0].Rows[liReassignCount]["ADD_UPDATE_DELETE_REOPEN"].ToString()).Length == (int)CEnumerator.Workflow.RowCount.Zero)
                                {
                                    roDrInput = roDsData.Tables["INPUT_RESOURCES"].NewRow();
                                    roDrInput["PROCESS_ID"] = (int)CEnumerator.Workflow.ResourceProcessID.None;
                                    roDrInput["RESOURCE_TYPE"] = ((int)CEnumerator.Workflow.ActionTaker.User).ToString();
                                    roDrInput["LOGIN_NAME"] = roDsReass.Tables[0].Rows[liReassignCount]["LOGIN_NAME"].ToString();
                                    roDrInput["ADD_UPDATE_DELETE_REOPEN"] = roDsReass.Tables[0].Rows[liReassignCount]["ADD_UPDATE_DELETE_REOPEN"].ToString();
                                    roDrInput["DELEGATION_ID"] = roDsReass.Tables[0].Rows[liReassignCount]["DELEGATION_ID"].ToString();
                                    // These are unboxing casts, so the columns must hold int
                                    // values. A DBNull or any other stored type throws an
                                    // InvalidCastException.
                                    roDrInput["PROGRESS_MODE"] = (int)roDsReass.Tables[0].Rows[liReassignCount]["PROGRESS_MODE"];
                                    roDrInput["PROGRESS_AND_CLOSURE"] = (int)roDsReass.Tables[0].Rows[liReassignCount]["PROGRESS_AND_CLOSURE"];
                                    roDsData.Tables["INPUT_RESOURCES"].Rows.Add(roDrInput);
                                }
                            }
                        }
                        roDsData.AcceptChanges();
                        // Reached only when the forward query returned rows. Otherwise the method
                        // returns false with roDsData untouched.
                        lbIsSchedReassign = true;
                    }
                }
                else
                {
                    // This path builds two statement 14 texts: one with the IS_ACTION condition
                    // and Action sub type, one with IS_INFORMATION and Information sub type. Both
                    // are sent in one GetData call, and the result tables are read in that order:
                    // Tables[0] for action, Tables[1] for information.
                    loMsgParam = new List<string>();
                    loCreTabParam = new List<string>();
                    loMsgParam.Add(lsTodayDate);
                    loMsgParam.Add(liAction.ToString());
                    loMsgParam.Add(liOrderID.ToString());
                    loMsgParam.Add(iRunId.ToString());
                    loMsgParam.Add(iFromRoutingId.ToString());
                    loMsgParam.Add(iFromRoutingSubId.ToString());
                    if (iStageId > 0)
                    {
                        loMsgParam.Add("AND WRRH.SENT_TO_STAGE_ID = " + iStageId);
                    }
                    else
                    {
                        loMsgParam.Add("");
                    }
                    loMsgParam.Add(" RSM.IS_ACTION = 1");
                    loMsgParam.Add(((int)CEnumerator.Workflow.RouteSubType.Action).ToString());
                    lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 14, loMsgParam);
                    loCreTabParam.Add(CSQLManager.FilterFields(lsQuery, "RUN_ID, ROUTING_ID, STAGE_ID, ROUTING_SUB_ID, LOGIN_NAME, ADD_UPDATE_DELETE_REOPEN, COMMENTS,ROUTE_SUB_TYPE,USER_TO_DELETE,ALREADY_EXIST,DELEGATION_ID,IS_ACTION,IS_FORWARD,IS_INFORMATION"));
                    loMsgParam = new List<string>();
                    loMsgParam.Add(lsTodayDate);
                    loMsgParam.Add(liAction.ToString());
                    loMsgParam.Add(liOrderID.ToString());
                    loMsgParam.Add(iRunId.ToString());
                    loMsgParam.Add(iFromRoutingId.ToString());
                    loMsgParam.Add(iFromRoutingSubId.ToString());
                    if (iStageId > 0)
                    {
                        loMsgParam.Add("AND WRRH.SENT_TO_STAGE_ID = " + iStageId);
                    }
                    else
                    {
                        loMsgParam.Add("");
                    }
                    loMsgParam.Add(" RSM.IS_INFORMATION = 1");
                    loMsgParam.Add(((int)CEnumerator.Workflow.RouteSubType.Information).ToString());
                    lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 14, loMsgParam);
                    loCreTabParam.Add(CSQLManager.FilterFields(lsQuery, "RUN_ID, ROUTING_ID, STAGE_ID, ROUTING_SUB_ID, LOGIN_NAME, ADD_UPDATE_DELETE_REOPEN, COMMENTS,ROUTE_SUB_TYPE,USER_TO_DELETE,ALREADY_EXIST,DELEGATION_ID,IS_ACTION,IS_FORWARD,IS_INFORMATION"));
                    roDsReass = roManager.GetData(loCreTabParam);
                    if (roDsReass != null && roDsReass.Tables.Count > 0)
                    {
                        // Action rows take precedence. Information rows in Tables[1] are used only
                        // when Tables[0] is empty, so the information set is ignored whenever any
                        // action row exists.
                        if (roDsReass.Tables[0].Rows.Count > 0)
                        {
                            // This path uses the delegation input schema, not the
                            // modify-stage-resource schema of the forward path, and only
                            // INPUT_MAIN gets an extra column.
                            if (GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_Delegation, ref roDsData) != CEnumerator.ReturnCode.Success)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 148, null, 1)); //148-Unable to retrieve input schema
                            }
                            if (!roDsData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                            {
                                roDsData.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));
                            }
                            // Each returned row yields a paired INPUT_MAIN and INPUT_RESOURCES row
                            // that share PROCESS_ID = index + 1. For example, three rows give
                            // process ids 1, 2 and 3, each linking one routing to one login and
                            // delegation.
                            for (int liReassignCount = 0; liReassignCount < roDsReass.Tables[0].Rows.Count; liReassignCount++)
                            {
                                roDrInput = roDsData.Tables["INPUT_MAIN"].NewRow();
                                roDrInput["PROCESS_ID"] = liReassignCount + 1;
                                roDrInput["RUN_ID"] = int.Parse(roDsReass.Tables[0].Rows[liReassignCount]["RUN_ID"].ToString());
                                roDrInput["ROUTING_ID"] = int.Parse(roDsReass.Tables[0].Rows[liReassignCount]["ROUTING_ID"].ToString());
                                roDrInput["ROUTING_SUB_ID"] = int.Parse(roDsReass.Tables[0].Rows[liReassignCount]["ROUTING_SUB_ID"].ToString());
                                roDrInput["ROUTING_COMMENTS"] = roDsReass.Tables[0].Rows[liReassignCount]["COMMENTS"].ToString();
                                roDrInput["SKIP_REASSIGN_SECURITY"] = (int)CEnumerator.Workflow.SkipReassignSecurity.Skip; //Skip reassign security check
                                roDrInput["REASSIGN_TYPE"] = (int)CEnumerator.Workflow.ReassignType.Forward;
                                roDsData.Tables["INPUT_MAIN"].Rows.Add(roDrInput);
                                // AcceptChanges marks the new rows as unchanged. The row contents
                                // stay the same, so the extra calls after each add do not alter
                                // the data passed back.
                                roDsData.AcceptChanges();
                                roDrInput = roDsData.Tables["INPUT_RESOURCES"].NewRow();
                                roDrInput["PROCESS_ID"] = liReassignCount + 1;
                                roDrInput["LOGIN_NAME"] = roDsReass.Tables[0].Rows[liReassignCount]["LOGIN_NAME"].ToString();
                                roDrInput["DELEGATION_ID"] = roDsReass.Tables[0].Rows[liReassignCount]["DELEGATION_ID"].ToString();
                                roDsData.Tables["INPUT_RESOURCES"].Rows.Add(roDrInput);
                                roDsData.AcceptChanges();
                            }
                            roDsData.AcceptChanges();
                            lbIsSchedReassign = true;
                        }
                        else if (roDsReass.Tables[1].Rows.Count > 0)
                        {
                            if (GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_Delegation, ref roDsData) != CEnumerator.ReturnCode.Success)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 148, null, 1)); //148-Unable to retrieve input schema
                            }
                            if (!roDsData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                            {
                                roDsData.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));
                            }
                            // Same pairing as the action loop, applied to the information rows,
                            // with process ids again starting at 1.
                            for (int liReassignCount = 0; liReassignCount < roDsReass.Tables[1].Rows.Count; liReassignCount++)
                            {
                                roDrInput = roDsData.Tables["INPUT_MAIN"].NewRow();
                                roDrInput["PROCESS_ID"] = liReassignCount + 1;
                                roDrInput["RUN_ID"] = int.Parse(roDsReass.Tables[1].Rows[liReassignCount]["RUN_ID"].ToString());
                                roDrInput["ROUTING_ID"] = int.Parse(roDsReass.Tables[1].Rows[liReassignCount]["ROUTING_ID"].ToString());
                                roDrInput["ROUTING_SUB_ID"] = int.Parse(roDsReass.Tables[1].Rows[liReassignCount]["ROUTING_SUB_ID"].ToString());
                                roDrInput["ROUTING_COMMENTS"] = roDsReass.Tables[1].Rows[liReassignCount]["COMMENTS"].ToString();
                                roDrInput["SKIP_REASSIGN_SECURITY"] = (int)CEnumerator.Workflow.SkipReassignSecurity.Skip; //Skip reassign security check
                                roDrInput["REASSIGN_TYPE"] = (int)CEnumerator.Workflow.ReassignType.Forward;
                                roDsData.Tables["INPUT_MAIN"].Rows.Add(roDrInput);
                                roDsData.AcceptChanges();
                                roDrInput = roDsData.Tables["INPUT_RESOURCES"].NewRow();
                                roDrInput["PROCESS_ID"] = liReassignCount + 1;
                                roDrInput["LOGIN_NAME"] = roDsReass.Tables[1].Rows[liReassignCount]["LOGIN_NAME"].ToString();
                                roDrInput["DELEGATION_ID"] = roDsReass.Tables[1].Rows[liReassignCount]["DELEGATION_ID"].ToString();
                                roDsData.Tables["INPUT_RESOURCES"].Rows.Add(roDrInput);
                                roDsData.AcceptChanges();
                            }
                            roDsData.AcceptChanges();
                            lbIsSchedReassign = true;
                        }
                    }
                }
            }
            finally
            {
                // roDsData is not cleared here because it is the caller's output, passed by
                // reference. Exceptions raised above pass through this block unhandled to the
                // caller.
                roDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loMsgParam = null;
                roManager = null;
                roDsParam = null;
                roDsReass = null;
                roDrInput = null;
                roDtObjPar = null;
                roDtReass = null;
            }
            return lbIsSchedReassign;
        }
        #endregion
    }
}
