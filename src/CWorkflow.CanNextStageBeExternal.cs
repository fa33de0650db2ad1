/*
 * These methods answer workflow-routing questions for a run by reading routing-history rows, stage
 * properties and run data through the shared moBaton context, which is passed by ref into every
 * helper. Each method opens a diagnostics scope and closes it in finally, so the closing call runs
 * on return and on throw alike. The sequence checks filter routing-history rows to those that are
 * Pending and of User type, then compare SEQUENCE values to decide whether a routing sub id is
 * first, last or alone. CanNextStageBeExternal combines the run's object type, its team's workflow
 * type, a stage IS_EXTERNAL flag and a mandatory-recipients property. LockProcess builds one
 * nested SQL statement for a run id, executes it and reports deadlocks through a ref flag and
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix {
    public partial class CWorkflow {
        /// <summary>
        /// Returns the STATUS stored for the history row matching the three ids, cast to
        /// ResourceStatus. Non-positive ids throw message 2, a failed lookup throws message 3, and
        /// a status still at -1 throws message 11, so the Pending default never reaches the caller.
        /// </summary>
        private Wrench_Shared.CEnumerator.Workflow.ResourceStatus GetWFResourceStatus(int iRunId, int iRoutingId, int iRoutingSubId) {
            unchecked {
                Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
                Wrench_Shared.CEnumerator.Workflow.ResourceStatus ResourceStatus = Wrench_Shared.CEnumerator.Workflow.ResourceStatus.Pending;
                System.Data.DataSet l_cDataSet = null;
                // GetFieldValue writes the column value through ref; if it is still -1 afterwards,
                // the lookup is treated as having yielded no status.
                int l_iStatus = -1;

                try {
                    diagObj.WrenchDiagnosis();
                    if (iRunId > 0 && iRoutingId > 0 && iRoutingSubId > 0) {
                        l_cDataSet = new System.Data.DataSet();
                        // Each MakeParm call adds an equality parameter to the same set, which is
                        // then passed to GetFieldValue as its filter.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref l_cDataSet, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iRunId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref l_cDataSet, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iRoutingId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref l_cDataSet, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iRoutingSubId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

                        if (new Wrench_Utilities.CDBManager(ref moBaton).GetFieldValue("WF_RUN_ROUTING_HISTORY", "STATUS", ref l_iStatus, l_cDataSet) == Wrench_Shared.CEnumerator.ReturnCode.Success) {
                            if (l_iStatus != -1) {
                                // The cast accepts any integer, so a stored value outside the
                                // enum's defined members is returned unchanged.
                                ResourceStatus = ((Wrench_Shared.CEnumerator.Workflow.ResourceStatus)l_iStatus);
                            } else {
                                throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 11, null, 1));
                            }
                        } else {
                            throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 3, null, 1));
                        }
                    } else {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null, 1));
                    }
                    return ResourceStatus;
                } finally {
                    diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                    l_cDataSet = null;
                    diagObj = null;
                }
            }
        }

        /// <summary>
        /// Function to find out whether the user's sequence is last in process flow.
        /// </summary>
        /// <param name="iRunId">Run ID</param>
        /// <param name="iRoutingId">Routing</param>
        /// <param name="iRoutingSubId">Routing Sub ID</param>
        /// <returns>Boolean to indicate if user's sequence is last in process flow</returns>
        /// <remarks>Note that this condition comes into play when the approving stage consists of more than one user.</remarks>
        private bool IsUserInLastSequence(int iRunId, int iRoutingId, int iRoutingSubId) {
            unchecked {
                // Returns false without throwing when the history table for the routing is null or
                // empty; only non-positive ids throw.
                Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
                bool bIsSequenceLast = false;
                int iMaxSequence = 0;
                System.Data.DataTable rtsRoutingHistoryStages = null;

                System.Data.DataRow[] dataRowArr = null;

                try {
                    diagObj.WrenchDiagnosis();
                    if (iRunId > 0 && iRoutingId > 0 && iRoutingSubId > 0) {
                        rtsRoutingHistoryStages = GetRoutingHistoryStageRes(iRunId, iRoutingId);
                        if (rtsRoutingHistoryStages != null && rtsRoutingHistoryStages.Rows.Count > 0) {
                            // Compute takes the highest SEQUENCE among Pending User rows. When no
                            // row matches, Compute yields DBNull, Convert.ToString gives an empty
                            // string, TryParse fails and leaves iMaxSequence at 0, and the else
                            // branch then returns true. Example: if the Pending users have
                            // sequences 10 and 20, a caller whose row has 20 gets true and one
                            // with 10 gets false.
                            int.TryParse(System.Convert.ToString(rtsRoutingHistoryStages.Compute("MAX(SEQUENCE)", "ROUTE_SUB_TYPE=" + Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceType.User).ToString() + " AND STATUS = " + Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceStatus.Pending).ToString())), out iMaxSequence);
                            if (iMaxSequence > 0) {
                                // Only the first row for this routing sub id is compared. If no
                                // row has that id, the result stays false even though pending
                                // users exist.
                                dataRowArr = rtsRoutingHistoryStages.Select("ROUTING_SUB_ID =" + iRoutingSubId.ToString());
                                if (dataRowArr != null && dataRowArr.Length != 0) {
                                    if (iMaxSequence == Convert.ToInt32(dataRowArr[0]["SEQUENCE"])) {
                                        bIsSequenceLast = true;
                                    }
                                }
                            } else {
                                bIsSequenceLast = true;
                            }
                        }
                    } else {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null, 1));
                    }
                    return bIsSequenceLast;
                } finally {
                    diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                    dataRowArr = null;
                    rtsRoutingHistoryStages = null;
                    diagObj = null;
                }
            }
        }

        /// <summary>
        /// Function to check whether the user is last in the stage 
        /// </summary>
        /// <param name="iRunId">Run ID</param>
        /// <param name="iRoutingId">Routing Id</param>
        /// <param name="iRoutingSubId">Routing Sub Id</param>
        /// <returns>True if the user is last in the stage, else false</returns>
        private bool IsUserLastInStage(int iRunId, int iRoutingId, int iRoutingSubId) {
            unchecked {
                Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
                bool bIsUserLastInStage = false;
                System.Data.DataTable rtsRoutingHistoryStages = null;
                try {
                    diagObj.WrenchDiagnosis();
                    if (iRunId > 0 && iRoutingId > 0 && iRoutingSubId > 0) {
                        rtsRoutingHistoryStages = GetRoutingHistoryStageRes(iRunId, iRoutingId);
                        if (rtsRoutingHistoryStages != null && rtsRoutingHistoryStages.Rows.Count > 0) {
                            // True when no row with a different ROUTING_SUB_ID is both Pending and
                            // of User type; the caller's own row status is ignored. Example: with
                            // sub ids 5 and 6 both Pending Users, caller 5 sees row 6 and gets
                            // false. An empty table skips this step and yields false.
                            bIsUserLastInStage = (rtsRoutingHistoryStages.Select("ROUTING_SUB_ID <>" + iRoutingSubId.ToString() + " AND STATUS=" + Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceStatus.Pending).ToString() + " AND ROUTE_SUB_TYPE=" + Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceType.User).ToString()).Length == 0);
                        }
                    } else {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null, 1));
                    }
                    return bIsUserLastInStage;
                } finally {
                    diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                    rtsRoutingHistoryStages = null;
                    diagObj = null;
                }
            }
        }

        /// <summary>
        /// Function to check if user belongs to an active sequence. Used only for approving, since this get populated for all users as 
        /// the review action is initiated. We need to clearly identify the user who is expected to approve the activity.
        /// </summary>
        /// <param name="iRunId">Run ID</param>
        /// <param name="iRoutingId">Routing ID</param>
        /// <param name="iRoutingSubId">Routing Sub ID</param>
        /// <returns>True, if the user is under a pending sequence, false otherwise (WF_RUN_ROUTING_HISTORY table)</returns>
        private bool IsUserInActiveSequence(int iRunId, int iRoutingId, int iRoutingSubId) {
            unchecked {
                Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
                bool bIsUserInSequnence = false;
                System.Data.DataTable dtRouteStageRes = null;
                int iSequence = -1;
                List<string> lstValues = null;

                try {
                    diagObj.WrenchDiagnosis();

                    if (iRunId > 0 && iRoutingId > 0 && iRoutingSubId > 0) {
                        dtRouteStageRes = GetRoutingHistoryStageRes(iRunId, iRoutingId);
                        if (dtRouteStageRes != null && dtRouteStageRes.Rows.Count > 0) {

                            // When the table holds exactly one User row, the method returns true
                            // without checking which sub id that row belongs to. The return inside
                            // try still runs the finally block.
                            if (dtRouteStageRes.Select("ROUTE_SUB_TYPE=" + System.Convert.ToString((int)Wrench_Shared.CEnumerator.Workflow.ResourceType.User)).Length == 1) {
                                bIsUserInSequnence = true;
                                return bIsUserInSequnence;
                            }

                            // If the caller's SEQUENCE cannot be parsed, for example a DBNull
                            // value, false is returned. Otherwise the user counts as active only
                            // when no Pending User row has a smaller sequence. Example: with
                            // Pending users at 10 and 20, a caller at 20 gets false and a caller
                            // at 10 gets true.
                            if (int.TryParse(dtRouteStageRes.Select("ROUTING_SUB_ID=" + iRoutingSubId.ToString())[0]["SEQUENCE"].ToString(), out iSequence) == false) {
                                return bIsUserInSequnence;
                            }

                            //If the sequence number is 10 for different stages. Scenario, when the document is in pending for another stage.
                            //Eg : Stage 1: 10, Stage 2: 10, When the document is in stage 1, have to consider Stage 2 users as in pending sequence.
                            bIsUserInSequnence = (dtRouteStageRes.Select("SEQUENCE <" + iSequence.ToString() + "AND STATUS=" + System.Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceStatus.Pending) + " AND ROUTE_SUB_TYPE=" + Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.ResourceType.User).ToString()).Length == 0);
                        } else {
                            // Unlike the other sequence checks, an empty history table here throws
                            // message 76 with one empty substitution value instead of returning
                            // false.
                            lstValues = new List<string>();
                            lstValues.Add("");
                            throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 76, lstValues, 1));
                        }
                    } else {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null, 1));
                    }
                    return bIsUserInSequnence;
                } finally {
                    diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                    dtRouteStageRes = null;
                    diagObj = null;
                    lstValues = null;
                }
            }
        }

        /// <summary>
        /// Function to check whether the next stage can be an external stage
        /// </summary>
        /// <param name="iRunId">Run Id</param>
        /// <param name="iRoutingId">Routing Id</param>
        /// <param name="iNextStageId">Next Routing Sub Id</param>
        /// <returns>True if the next stage can be external, else false</returns>
        private bool CanNextStageBeExternal(int iRunId, int iRoutingId, int iNextStageId) {
            unchecked {
                Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
                List<string> lstValues = null;
                DataSet dsData = null;
                System.Data.DataTable dtStagePropertyDetails = null;
                Wrench_Shared.CEnumerator.Objects eObjectType = Wrench_Shared.CEnumerator.Objects.Default;
                bool bSharedTeam = false;
                bool bCanBeExternal = false;
                int iObjId = -1;
                int iObjectType = -1;
                int iWorkflowTeam = -1;
                int iIsExternal = 0;
                try {
                    diagObj.WrenchDiagnosis();

                    #region Variable Checks
                    // Any id below 1 throws message 2 before any database access.
                    if (iRunId < 1 || iRoutingId < 1 || iNextStageId < 1) {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2));
                    }
                    #endregion

                    // The run id is the only substitution value for statement 1 of the BizLogic
                    // module.
                    lstValues = new List<string>();
                    lstValues.Add(iRunId.ToString());

                    // FilterFields narrows the statement's result to the three columns read below.
                    dsData = (new Wrench_Utilities.CDBManager(ref moBaton).GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, lstValues), "OBJECT_ID,WF_TEAM_ID,OBJECT_TYPE")));

                    // A missing table or row, or any value that fails to parse, throws message 2.
                    // Only the first row is used, and OBJECT_TYPE is first mapped through
                    // GetObjectTypeId before it is parsed as an integer.
                    if (dsData == null || dsData.Tables.Count <= 0 || dsData.Tables[0].Rows.Count <= 0 || !int.TryParse(dsData.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjId) || !int.TryParse(dsData.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWorkflowTeam) || !int.TryParse(Wrench_SQLBank.CSQLManager.GetObjectTypeId(dsData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out iObjectType)) {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2));
                    }
                    eObjectType = ((Wrench_Shared.CEnumerator.Objects)iObjectType);

                    // Only DOCUMENT and WORKSET objects are evaluated; every other object type
                    // returns false.
                    if (eObjectType == Wrench_Shared.CEnumerator.Objects.DOCUMENT || eObjectType == Wrench_Shared.CEnumerator.Objects.WORKSET) {
                        #region Identify Shared Team
                        // The team is treated as shared when GetWorkflowType reports Team for the
                        // run's WF_TEAM_ID.
                        bSharedTeam = GetWorkflowType(iWorkflowTeam) == Wrench_Shared.CEnumerator.Workflow.WorkflowType.Team ? true : false;
                        #endregion

                        #region "Fetch Next Stage's Is External Flag"
                        // Both the shared and non-shared paths depend on this flag, so a failed
                        // fetch, an empty result or an unparseable IS_EXTERNAL throws message 149.
                        // The flag comes from the first row returned for the run and routing ids;
                        // iNextStageId is not passed to this call.
                        if (GetRunStageProperties(iRunId, iRoutingId, ref dtStagePropertyDetails) != Wrench_Shared.CEnumerator.ReturnCode.Success || dtStagePropertyDetails == null || dtStagePropertyDetails.Rows.Count <= 0 || !int.TryParse(dtStagePropertyDetails.Rows[0]["IS_EXTERNAL"].ToString(), out iIsExternal)) {
                            throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 149));
                        }
                        #endregion

                        if (bSharedTeam == true) {

                            #region "Checking Mandatory check for Email Send from Activity while entering the record"
                            // For a shared team, a MANDATORY_RECIPIENTS value equal to the
                            // SendMail activity on the next stage allows an external stage
                            // whatever IS_EXTERNAL holds.
                            if (GetTeamStageProperty(Wrench_Shared.CEnumerator.Workflow.StageProperty.MANDATORY_RECIPIENTS, iWorkflowTeam, iNextStageId) == Convert.ToInt32(Wrench_Shared.CEnumerator.Workflow.Activity.SendMail)) {
                                bCanBeExternal = true;
                            } else if (iIsExternal == 1) {
                                CDocument oDocManager = new CDocument(ref moBaton);

                                // With IS_EXTERNAL at 1, an external stage is allowed only when
                                // the document manager reports no approval status code for the
                                // object. In the shared-team path, an IS_EXTERNAL of -1 leaves the
                                // result false.
                                bCanBeExternal = !oDocManager.ApprovalStatusCodeAvaliable(iObjId, eObjectType);
                            }

                            #endregion

                        } else {
                            // Without a shared team, IS_EXTERNAL 1 defers to the approval status
                            // code check, -1 allows an external stage and 0 forbids it. Any other
                            // value leaves the result false.
                            if (iIsExternal == 1) {
                                CDocument oDocManager = new CDocument(ref moBaton);

                                bCanBeExternal = !oDocManager.ApprovalStatusCodeAvaliable(iObjId, eObjectType);
                            } else if (iIsExternal == -1) {
                                bCanBeExternal = true;
                            } else if (iIsExternal == 0) {
                                bCanBeExternal = false;
                            }
                        }


                    }

                    return bCanBeExternal;
                } finally {
                    diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                    dtStagePropertyDetails = null;
                    dsData = null;
                    diagObj = null;
                    lstValues = null;
                }
            }
        }
        /// <summary>
        /// Returns Fail without executing anything when the input lacks an INPUT_MAIN table, a
        /// RUN_ID column or at least one row. bDeadLockExists is only ever set to true here, so the
        /// caller's initial value is kept when no deadlock is seen.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode LockProcess(DataSet oDsInput, ref bool bDeadLockExists) {
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            Wrench_Utilities.CDiagnostics diagObj = new Wrench_Utilities.CDiagnostics(ref moBaton);
            int iRunID = -1;
            string strParmColumns = string.Empty;
            string strSQL = string.Empty;

            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            DataSet oInputParamDataSet;
            Wrench_Utilities.CDBManager oDbMgr = new Wrench_Utilities.CDBManager(ref moBaton);

            List<string> lstValues;
            List<string> lstSQL = new List<string>();


            try {
                diagObj.WrenchDiagnosis();

                #region Lock Run
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0) {
                    return eReturnCode;
                }

                // Only the first row's RUN_ID is used. If parsing fails, TryParse sets iRunID to 0
                // and the statements are still built with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunID);
                oInputParamDataSet = null;
                Wrench_SQLBank.CSQLManager.MakeParm(ref oInputParamDataSet, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iRunID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                // GetSetStatement turns the RUN_ID parameter into column text using the client
                // time zone. That text and the run id fill the two placeholders of statement 1005.
                strParmColumns = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oInputParamDataSet);
                lstValues = new List<string>();
                lstValues.Add(strParmColumns);
                lstValues.Add(iRunID.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 1005, lstValues);
                // Statement 1005 is embedded, together with the run id, into template 3002, and
                // the combined text is the only entry executed.
                lstValues = new List<string>();
                lstValues.Add(iRunID.ToString());
                lstValues.Add(strSQL);
                lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 3002, lstValues));
                eReturnCode = oDbMgr.ExecuteSQL(lstSQL);
                // On Fail, the last message already in moBaton.Messages is checked for the text
                // "deadlocked". If it matches, message 71 is appended as an error and the flag is
                // raised, while the return stays Fail.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Fail) {
                    if (moBaton.Messages[moBaton.Messages.Count - 1].Message.Contains("deadlocked")) {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 71), String.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Fail, null);
                        bDeadLockExists = true;
                    }
                } else {
                    // Any result other than Fail is normalized to Success.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
                #endregion

            } catch (Exception err) {
                // Exceptions are not rethrown. A deadlock text in the exception raises the flag
                // and appends message 71, and the method returns eReturnCode as it stood when the
                // exception was thrown.
                if (err.Message.Contains("deadlocked")) {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 71), String.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Fail, null);
                    bDeadLockExists = true;
                }
            } finally {
                diagObj.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDbMgr = null;
                oDsInput = null;
                oInputParamDataSet = null;
                lstValues = null;
                lstSQL = null;
                diagObj = null;
            }

            return eReturnCode;
        }
    }
}
