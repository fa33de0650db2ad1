/*
 * Master-data operations for un-guided workflow stages and workflow designs, written as members of
 * the partial CMaster class. Every method shares the instance's moBaton, which is passed by ref
 * into each helper (diagnostics, database manager, tools) and collects user-facing messages and
 * the process status, so callers must read moBaton.Messages to learn why a call failed. Each
 * method brackets its work with Enter and Exit diagnostics, builds SQL through CSQLManager from a
 * query identifier and a list of string parameters, and runs it through CDBManager. Update and
 * delete call their Validate method first and write an audit entry through LogOperation only after
 * the SQL succeeds; the read methods return a DataResponse that CDBManager.GetData fills from a
 * dictionary of named queries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Masters;
using Messages = Wrench_Shared.CMessages;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Workflow Stages


        /// <summary>
        /// Updates a stage's name and edit stamp. It checks for null, validates, builds a SET
        /// clause from the changed columns, and runs two update statements in one ExecuteSQL call;
        /// the audit log is written only when that call reports ProcessedNSuccessfully.
        /// </summary>
        public ReturnCode UpdateUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            // Starts as FailedWithErrors and is raised only after ExecuteSQL succeeds, so every
            // early return and any caught exception report failure.
            ReturnCode loRetCode = ReturnCode.FailedWithErrors;
            CDBManager loCDBManager = null;
            CTools loTools = null;
            DataSet loDataSet = null;
            List<string> loMessageList = null;
            List<string> loLiParams = null;
            List<string> loSQLs = null;
            string lsSQLSetFilter = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                loCDBManager = new CDBManager(ref this.moBaton);
                loTools = new CTools(ref this.moBaton);

                // A null stage adds NOTBUILTPROPERLY as an INFORMATION message and returns
                // failure; the finally block still records the Exit diagnosis.
                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.NOTBUILTPROPERLY), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loRetCode;
                }

                // Only a FailedWithErrors result from validation stops the update, and it stops
                // before any SQL is built.
                if (ValidateUpdateUnGuidedWorkflowStage(oUnGuidedWorkflowStage) == ReturnCode.FailedWithErrors)
                {
                    return loRetCode;
                }

                // The DataSet holds the column assignments that GetSetStatement later turns into
                // the SET clause; each MakeParm call adds one assignment.
                loDataSet = new DataSet();

                // STAGE_NAME is added only when it is non-empty. A null or empty name leaves the
                // stored name unchanged while the edit stamp is still written.
                if (!string.IsNullOrEmpty(oUnGuidedWorkflowStage.STAGE_NAME))
                {
                    CSQLManager.MakeParm(ref loDataSet, DataColumns.WF_TEAM_STAGE_DET.STAGE_NAME,
                        CEnumerator.DBManager.DataTypes.STRING, oUnGuidedWorkflowStage.STAGE_NAME.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUAL);
                }

                CSQLManager.MakeParm(ref loDataSet, DataColumns.WF_TEAM_STAGE_DET.LAST_EDITED_BY,
                        CEnumerator.DBManager.DataTypes.STRING, this.moBaton.msLoginName.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUAL);

                // DATE_ONLY accuracy means LAST_EDITED_ON is stamped without a time of day.
                CSQLManager.MakeParm(ref loDataSet, DataColumns.WF_TEAM_STAGE_DET.LAST_EDITED_ON,
                    CEnumerator.DBManager.DataTypes.DATETIME, loTools.GetDate(CEnumerator.TimeAccuracy.DATE_ONLY, false),
                    CEnumerator.DBManager.DBOperators.EQUAL);

                // The SET clause is rendered using the client's time zone from moBaton, which
                // affects how the LAST_EDITED_ON value is written.
                lsSQLSetFilter = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, loDataSet);

                // Order matters here: index 0 is the SET clause and index 1 is the stage id, and
                // both queries below receive this same list. If STAGE_ID has no value, .Value
                // throws, and the catch turns that into a failure.
                loLiParams = new List<string>();

                loLiParams.Add(lsSQLSetFilter);
                loLiParams.Add(oUnGuidedWorkflowStage.STAGE_ID.Value.ToString());

                loSQLs = new List<string>();

                // UPDATE_UNGUIDED_WORKFLOW_STAGE and UPDATE_PROCESS_OR_STAGE go to ExecuteSQL as a
                // single batch, and success is judged on the batch's one return code.
                loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.UPDATE_UNGUIDED_WORKFLOW_STAGE, loLiParams));
                loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.UPDATE_PROCESS_OR_STAGE, loLiParams));
                if (loSQLs.Count > 0 && loCDBManager.ExecuteSQL(loSQLs) == CEnumerator.ReturnCode.ProcessedNSuccessfully)
                {
                    loRetCode = CEnumerator.ReturnCode.ProcessedNSuccessfully;
                    // The log text uses the incoming STAGE_NAME, so an update with no name logs an
                    // empty name.
                    LogOperation(CEnumerator.Masters.Operations.EDITED, (int)MasterTypes.UNGUIDEDWORKFLOWSTAGE, (int)oUnGuidedWorkflowStage.STAGE_ID,
                        "Un Guided Workflow Stage " + oUnGuidedWorkflowStage.STAGE_NAME + " has been updated");

                }
            }
            // EXCEPTION BLOCK BEGINS.
            catch (Exception p_oException)
            {
                // The exception text is wrapped in the SYSTEM EXCEPTION message. loRetCode is
                // never raised on this path, so the method returns FailedWithErrors.
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "", -1, -1, "");
            }
            finally
            {
                // The finally block runs after the early returns as well, so every Enter diagnosis
                // is paired with an Exit.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiag = null;
                loCDBManager = null;
                loMessageList = null;
                loDataSet = null;
                loTools = null;
                loLiParams = null;
                loSQLs = null;
            }

            return loRetCode;
        }



        /// <summary>
        /// Checks whether a stage may be deleted. It runs GET_WORKFLOW_STAGE_SIZE_BY_ID for the
        /// stage id and treats any returned row as "in use", adding ALREADYUSED and returning
        /// failure. A null result, or one with no tables or no rows, passes.
        /// </summary>
        public ReturnCode ValidateDeleteUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            ReturnCode loRetCode = ReturnCode.FailedWithErrors;
            CDBManager loCDBManager = null;
            DataSet loDataSet = null;
            List<string> loMessageList = null;
            List<string> loLiParams = null;

            try
            {

                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                loCDBManager = new CDBManager(ref this.moBaton);

                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.NOTBUILTPROPERLY), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loRetCode;
                }

                loDataSet = new DataSet();

                loLiParams = new List<string>();
                // Unlike the other methods, this one uses STAGE_ID.ToString() rather than .Value.
                // A nullable with no value becomes an empty string parameter instead of throwing.
                loLiParams.Add(oUnGuidedWorkflowStage.STAGE_ID.ToString());

                loDataSet = loCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.GET_WORKFLOW_STAGE_SIZE_BY_ID, loLiParams), false);
                // Only the first table's row count decides. For example, one row in Tables[0]
                // blocks the delete, and zero rows allow it.
                if (loDataSet != null && loDataSet.Tables.Count > 0)
                {
                    if (loDataSet.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.ALREADYUSED), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                        return loRetCode;
                    }
                }

                // This line is reached only when the stage has no rows in the usage query.
                loRetCode = ReturnCode.ProcessedNSuccessfully;
            }
            // EXCEPTION BLOCK BEGINS.
            catch (Exception p_oException)
            {
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "", -1, -1, "");
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiag = null;
                loCDBManager = null;
                loMessageList = null;
                loLiParams = null;
            }

            return loRetCode;
        }



        /// <summary>
        /// Deletes a stage and its dependent link and rule rows. It checks for null, calls
        /// ValidateDeleteUnGuidedWorkflowStage, reads the stage name while the row still exists,
        /// and runs four statements in one ExecuteSQL call. The audit entry is written only on
        /// success.
        /// </summary>
        public ReturnCode DeleteUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            ReturnCode loRetCode = ReturnCode.FailedWithErrors;
            CDBManager loCDBManager = null;
            List<string> loMessageList = null;
            List<string> loLiParams = null;
            string lsSQLWhereFilter = string.Empty;
            string WF_STAGE_NAME = null;
            List<string> loSQLs = null;
            DataSet oDataSet = null;

            try
            {

                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                loCDBManager = new CDBManager(ref this.moBaton);
                new CTools(ref this.moBaton);

                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.NOTBUILTPROPERLY), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loRetCode;
                }

                // Validation repeats the null check and adds the usage check, so a stage still in
                // use never reaches the delete statements.
                if (ValidateDeleteUnGuidedWorkflowStage(oUnGuidedWorkflowStage) == ReturnCode.FailedWithErrors)
                {
                    return loRetCode;
                }
                // The name lookup filters on STAGE_ID equal to the given id and WF_TEAM_ID equal
                // to 1. If GetFieldValue fails, the stage is reported as ALREADYDELETED and
                // nothing is removed.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, DataColumns.WF_TEAM_STAGE_DET.STAGE_ID,
                        CEnumerator.DBManager.DataTypes.INTEGER, oUnGuidedWorkflowStage.STAGE_ID.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, DataColumns.WF_TEAM_STAGE_DET.WF_TEAM_ID,
                        CEnumerator.DBManager.DataTypes.INTEGER, "1",
                        CEnumerator.DBManager.DBOperators.EQUAL);
                // WF_STAGE_NAME is filled here by ref. It is the only source of the name for the
                // audit message, because the row is gone once the delete runs.
                if (loCDBManager.GetFieldValue("WF_TEAM_STAGE_DET", "STAGE_NAME", ref WF_STAGE_NAME, oDataSet) == CEnumerator.ReturnCode.FailedWithErrors)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.ALREADYDELETED), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loRetCode;
                }
                // All four statements take the same single-element list, which holds the stage id.
                loLiParams = new List<string>();
                loLiParams.Add(oUnGuidedWorkflowStage.STAGE_ID.Value.ToString());

                loSQLs = new List<string>();

                // The three REMOVE_… statements come before DELETE_UNGUIDED_WORKFLOW_STAGE, so the
                // stage row itself is removed last. Keep that order when adding statements.
                loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.REMOVE_WF_TEAM_LINK_DET_BY_STAGE, loLiParams));
                loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.REMOVE_WF_WOW_STAGE_RULE_DET_BY_STAGE, loLiParams));
		        loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.REMOVE_WF_WOW_USER_RULE_DET_BY_STAGE, loLiParams));
		        loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Masters.SQLQueries.DELETE_UNGUIDED_WORKFLOW_STAGE, loLiParams));
                
                if (loSQLs.Count > 0 && loCDBManager.ExecuteSQL(loSQLs) == CEnumerator.ReturnCode.ProcessedNSuccessfully)
                {
                    loRetCode = CEnumerator.ReturnCode.ProcessedNSuccessfully;
                    // The logged name is the one read before deletion, not the name on the
                    // incoming object.
                    LogOperation(CEnumerator.Masters.Operations.DELETED, (int)MasterTypes.UNGUIDEDWORKFLOWSTAGE, (int)oUnGuidedWorkflowStage.STAGE_ID,
                        "Un Guided Workflow Stage " + WF_STAGE_NAME + " has been removed");

                }
            }
            // EXCEPTION BLOCK BEGINS.
            catch (Exception p_oException)
            {
                // The exception message here is filed under the WORKFLOW module, while the other
                // methods in this section use SYSTEM or MASTERS.
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "", -1, -1, "");
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiag = null;
                loCDBManager = null;
                loMessageList = null;
                loLiParams = null;
                loSQLs = null;
                oDataSet = null;
            }

            return loRetCode;
        }


        /// <summary>
        /// Returns all un-guided workflow stages in one result keyed UNGUIDED_WORKFLOW_STAGES. The
        /// request argument is not read, so every caller gets the same full list.
        /// </summary>
        public DataResponse GetUnGuidedWorkflowStageDetails(DataRequest oGetoUnGuidedWorkflowStage)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            CDBManager loCDBManager = null;
            List<string> loMessageList = null;
            Dictionary<string, string> loQueries = null;
            DataResponse loResponse = null;
            string lsSQLWhereFilter = string.Empty;


            List<ProcessDetail> WorkflowList = new List<ProcessDetail>();


            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // A response object exists before the query runs. If GetData throws, the caller
                // still receives a non-null, empty DataResponse, and the exception appears in
                // moBaton.Messages.
                loResponse = new DataResponse();
                loCDBManager = new CDBManager(ref this.moBaton);

                if (loResponse == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.NOTBUILTPROPERLY));
                }


                loQueries = new Dictionary<string, string>();
                loQueries.Add("UNGUIDED_WORKFLOW_STAGES", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS,
                     (Int32)CEnumerator.Masters.SQLQueries.LIST_UNGUIDED_WORKFLOW_STAGES));


                loResponse = new DataResponse();

                // GetData replaces the response built just above. Whatever it returns, including
                // null, is what the caller gets.
                loResponse = loCDBManager.GetData(loQueries);

                // The status is set to ProcessedNSuccessfully whenever GetData returns without
                // throwing; an empty or null result is not checked.
                moBaton.Messages.ProcessStatus = (Int32)ReturnCode.ProcessedNSuccessfully;
            }
            // EXCEPTION BLOCK BEGINS.
            catch (Exception p_oException)
            {
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "", -1, -1, "");
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiag = null;
                loCDBManager = null;
                loMessageList = null;
            }

            return loResponse;
        }


        #endregion

        #region WF Design

        /// <summary>
        /// Returns one workflow design as three named result sets: its master row, its stages and
        /// its links. The WF_ID is read from the request's first object property.
        /// </summary>
        public DataResponse GetWFDesignDetails(DataRequest oDataRequest)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loCmd = new CDBManager(ref moBaton);
            CSecurity loCSecurity = new CSecurity(ref moBaton);
            CUtility loCUtility = new CUtility(ref moBaton);
            DataResponse loResponse = new DataResponse();
            List<string> loMessageList = null;
            List<string> loSQLParameters = null; ;
            Dictionary<string, string> loQueries = null;
            int WF_ID = -1;
            String WF_NAME = string.Empty;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                loCmd = new CDBManager(ref moBaton);
                if (oDataRequest != null && oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    // Only objectProperties[0] is examined, and only when its PROPERTY is exactly
                    // "WF_ID". For example, [{PROPERTY:"WF_ID", PROPERTY_VALUE:"7"}] gives WF_ID
                    // 7. An empty value, or a different first property, leaves WF_ID at -1.
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "WF_ID")
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        {
                            // A non-numeric value makes Convert.ToInt32 throw. The catch records
                            // the message, and the empty DataResponse created at the top is
                            // returned.
                            WF_ID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                        }
                    }

                }
                // Ids below 2 are rejected, which covers -1 (missing), 0 and 1. They add
                // NOTBUILTPROPERLY and return the empty response without querying.
                if (WF_ID < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.MasterMessageCodes.NOTBUILTPROPERLY), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loResponse;
                }
                loQueries = new Dictionary<string, string>();
                loSQLParameters = new List<string>();
                // One parameter list holding the WF_ID is shared by all three queries, and the
                // dictionary keys WF_MST, WF_STAGE_DET and WF_LINK_DET name the result sets in the
                // response.
                loSQLParameters.Add(WF_ID.ToString());
                loQueries.Add("WF_MST", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.SQLQueries.GET_WF_DESIGN_MST, loSQLParameters));
                loQueries.Add("WF_STAGE_DET", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS,
                      (int)CEnumerator.Masters.SQLQueries.GET_WF_DESIGN_STAGE_DET, loSQLParameters));
                loQueries.Add("WF_LINK_DET", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS,
                      (int)CEnumerator.Masters.SQLQueries.GET_WF_DESIGN_LINK_DET, loSQLParameters));

                loResponse = loCmd.GetData(loQueries);
                // Only a null response counts as not found. A response whose result sets are empty
                // passes and sets the status to 1.
                if (loResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                                    (Int32)CEnumerator.Masters.MasterMessageCodes.RECORDSNOTFOUND),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loResponse;
                }

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception p_oException)
            {
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                // Exceptions here are reported under MASTERS with INFORMATION type, unlike the
                // update and delete methods, which use the default message type.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;
                loCmd = null;
                loSQLParameters = null;
                loMessageList = null;
            }
            return loResponse;
        }

        /// <summary>
        /// Lists every workflow design in one result keyed ListWFDesigns. The request argument is
        /// not read.
        /// </summary>
        public DataResponse GetWFDesignList(DataRequest oDataRequest)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loCmd = new CDBManager(ref moBaton);
            CSecurity loCSecurity = new CSecurity(ref moBaton);
            CUtility loCUtility = new CUtility(ref moBaton);
            DataResponse loResponse = new DataResponse();
            List<string> loMessageList = null;
            Dictionary<string, string> loQueries = null;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // The query runs on this locally created CDBManager, not on loCmd.
                CDBManager loCDBManager = new CDBManager(ref moBaton);

                loQueries = new Dictionary<string, string>();
                loQueries.Add("ListWFDesigns", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.Masters.SQLQueries.LIST_WF_DESIGN));

                loResponse = loCDBManager.GetData(loQueries);
                // A null result adds RECORDSNOTFOUND. The response returned is then null, not the
                // empty one created at the top.
                if (loResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                                    (Int32)CEnumerator.Masters.MasterMessageCodes.RECORDSNOTFOUND),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
                    return loResponse;
                }
                // Status 1 is set only when GetData returned a non-null response without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception p_oException)
            {
                loMessageList = new List<string>();
                loMessageList.Add(p_oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS,
                        (Int32)CEnumerator.SystemMessageCodes.EXCEPTION, loMessageList), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.INFORMATION);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;
                loMessageList = null;
            }
            return loResponse;
        }

        #endregion



    }
}
