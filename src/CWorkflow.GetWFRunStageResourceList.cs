/*
 * Builds an input schema for logging workflow operations, writes one log record per input row as a
 * batch of generated SQL statements, and fetches a workflow run stage resource list by inserting
 * request filter criteria into a stored SQL template. GetSchemaLogOperation produces an INPUT_MAIN
 * table whose column names match the ones LogOperation reads row by row. moBaton is the shared
 * state: it is passed by ref to every helper, and it collects error messages, the process status
 * and the workstation ID. The schema builder and the resource-list query trace entry and exit
 * through a diagnostics object, with the exit call in finally so it runs on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PelvaNix;
using System.Threading;


namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Declarations
        /// <summary>
        /// Private variables for the class
        /// </summary>
        private static readonly Mutex oLock = new Mutex(false);



        #endregion

        #region Schemas

        #region LogOperation Schema
        /// <summary>
        /// Returns the schema object with table structure for logging a workflow operation
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        private System.Data.DataSet GetSchemaLogOperation()
        {

            // Created before the try so the finally block can always record the EXIT trace, even
            // when building a column throws.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet oDataSetReturn = new System.Data.DataSet();
            System.Data.DataTable oDataTable;


            try
            {
                oDiagnostics.WrenchDiagnosis();

                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_MAIN";


                // PROCESS_ID is made the primary key at the end, so every row added to this table
                // needs a distinct PROCESS_ID.
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, true);

                oTool.AddInputDataColumn(ref oDataTable, "LOG_TIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, false);

                oTool.AddInputDataColumn(ref oDataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);

                oTool.AddInputDataColumn(ref oDataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);

                oTool.AddInputDataColumn(ref oDataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true);

                oTool.AddInputDataColumn(ref oDataTable, "ADD_UPDATE_DELETE_REOPEN", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true);

                oTool.AddInputDataColumn(ref oDataTable, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true);

                oDataSetReturn.Tables.Add(oDataTable);

                // The key is set after the table joins the DataSet. Once a DataColumn is part of a
                // primary key, null values are not allowed and duplicate PROCESS_ID values raise
                // ConstraintException.
                oDataSetReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSetReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                // Clearing the local reference does not affect the returned DataSet, which still
                // holds the table.
                oDataTable = null;
                oDiagnostics = null;
            }


            // There is no catch block, so any exception from the column setup reaches the caller
            // after the EXIT trace.
            return oDataSetReturn;
        }


        #endregion

        /// <summary>
        /// Logs a workflow operation
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="eOperation"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode LogOperation(DataSet oDsInput, Wrench_Shared.CEnumerator.Workflow.Operations eOperation)
        {
            #region Declarations
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDbManager;
            // Every exit except the invalid-operation check returns this value. A Routing input
            // without the sub-type column, a failed batch or a caught exception therefore all come
            // back as DEFAULT, not FAILURE.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DEFAULT;
            DataSet oDsIn = null;
            int nLogID = -1;
            string sSQLOperation = string.Empty;
            List<string> ListSQL = null;
            #endregion
            try
            {

                #region Method Validations

                oDiagnostics.WrenchDiagnosis();

                oDbManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Negative values, View and Default are rejected before the input is inspected.
                if (((int)eOperation < 0) || eOperation == Wrench_Shared.CEnumerator.Workflow.Operations.View || eOperation == Wrench_Shared.CEnumerator.Workflow.Operations.Default)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                }

                // Given the previous check, the non-negative test always holds here. Routing input
                // that lacks ADD_UPDATE_DELETE_REOPEN in its first table returns DEFAULT with no
                // message. Other operations still read that column in the loop, so their input
                // without it throws there and ends in the catch.
                if (((int)eOperation >= 0) && eOperation == Wrench_Shared.CEnumerator.Workflow.Operations.Routing && oDsInput != null && (!oDsInput.Tables[0].Columns.Contains("ADD_UPDATE_DELETE_REOPEN")))
                {
                    return eReturnCode;
                }

                #endregion


                // A null input, or a first table with no rows, writes nothing and still falls
                // through to SUCCESS.
                if (oDsInput != null)
                {
                    if (oDsInput.Tables != null)
                    {
                        // The row count comes from Tables[0], while the values are read from
                        // INPUT_MAIN. Input built by GetSchemaLogOperation has only that one
                        // table, so both refer to the same rows.
                        if (oDsInput.Tables[0].Rows.Count > 0)
                        {
                            ListSQL = new List<string>();
                            for (int ct = 0; ct < oDsInput.Tables[0].Rows.Count; ct++)
                            {
                                // Each row gets its own LOG_ID, taken before its statement is
                                // built.
                                nLogID = GetNextId(Wrench_Shared.CEnumerator.Workflow.Identifiers.LogId);
                                // Reset so that the previous row's parameter set is not passed by
                                // ref into this row's MakeParm calls.
                                oDsIn = null;

                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, nLogID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                // The operation is stored as its integer enum value.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "OPERATION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, ((int)eOperation).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                                // An empty or DBNull sub-type converts to an empty string, so
                                // OPERATION_SUB_TYPE is left out of that row's parameters.
                                if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[ct]["ADD_UPDATE_DELETE_REOPEN"].ToString()))
                                {
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "OPERATION_SUB_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["ADD_UPDATE_DELETE_REOPEN"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                }
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["RUN_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["ROUTING_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["ROUTING_SUB_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["USER_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                // All values travel as strings. A DateTime's ToString uses the
                                // current culture's format.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "LOG_TIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[ct]["LOG_TIME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                // IP_ADDRESS is filled from the baton's workstation ID, not from
                                // the input row, so every row in the batch gets the same value.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsIn, "IP_ADDRESS", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, moBaton.msWorkStationID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                                // Turns the WF_OPERATION_LOG template plus this row's parameters
                                // into a single statement.
                                sSQLOperation = Wrench_SQLBank.CSQLManager.GetSQL("WF_OPERATION_LOG", oDsIn);

                                ListSQL.Add(sSQLOperation);

                            }//for (int ct = 0; ct < oDsInput.Tables[0].Rows.Count; ct++)


                            if (ListSQL.Count > 0)
                            {
                                // All of the statements go to ExecuteSQL in one call. Any result
                                // other than SUCCESS returns DEFAULT without adding a message.
                                if (oDbManager.ExecuteSQL(ListSQL) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                                {
                                    return eReturnCode;
                                }
                            }
                        }
                    }
                }

                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;



            }
            catch (Exception ex)
            {
                // Only the exception text is recorded. ProcessStatus is left unchanged and the
                // method returns DEFAULT.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                sSQLOperation = null;
            }

            return eReturnCode;
        }


        #endregion WFOperationLogging

        #region Get WOF Run Stage Resource list
        /// <summary>
        /// Gets WF run stage resource list based on the filter criteria
        /// </summary>
        /// <param name="oWFRunStageResourceListRequest"></param>
        /// <returns></returns>
        public Wrench_DataContract.Utilities.DataResponse GetWFRunStageResourceList(Wrench_DataContract.Utilities.DataRequest oWFRunStageResourceListRequest)
        {
            #region Declarations
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility oCUtility = null;
            List<string> olReplaceValue = null;
            List<string> oFinalReplaceValue = null;
            Dictionary<string, string> oDictionary = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = null;
            string sSQLFilter = string.Empty;
            string sSQL = string.Empty;
            string sFilter = string.Empty;
            string sSubSQL = string.Empty;
            Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
            #endregion
            try
            {
                #region Method validations
                oDiagnostics.WrenchDiagnosis();

                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A null request adds a message, sets ProcessStatus to -1 and returns null. The
                // finally block still records the EXIT trace.
                if (oWFRunStageResourceListRequest == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WORKFLOW, (int)Wrench_Shared.CEnumerator.Search.MessageCodes.REQUEST_XML_DATACONTRACT_OBJECT_CANNOT_BE_EMPTY, null, (int)Wrench_Shared.CEnumerator.Search.Messages.WFRunStageResourceList));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                #endregion

                #region Build Dynamic where condition count based on mandatry and optional condition passed
                oCUtility = new CUtility(ref moBaton);

                if (oWFRunStageResourceListRequest.filterCriteria != null && oWFRunStageResourceListRequest.filterCriteria.Count > 0)
                {
                    // For example, a condition of "A = 1" from MakeFilterCondition becomes " AND (
                    // A = 1 )". The leading AND means the template must already have a WHERE
                    // clause to append it to.
                    sSQLFilter = oCUtility.MakeFilterCondition(oWFRunStageResourceListRequest.filterCriteria);
                    if (sSQLFilter.Length > 0)
                    {
                        sSQLFilter = string.Concat(" AND ", "( ", sSQLFilter, " )");
                    }
                }

                #endregion

                #region Compile SQL
                oDictionary = new Dictionary<string, string>();

                olReplaceValue = new List<string>();

                // The template always gets exactly one replacement value. When there is no filter,
                // that value is an empty string.
                if(sSQLFilter.Length > 0)
                {
                    olReplaceValue.Add(sSQLFilter);
                }
                else
                {
                    olReplaceValue.Add(string.Empty);
                }

                // GetData receives this dictionary of key-to-SQL pairs. Here it holds the single
                // resource-list query.
                oDictionary.Add("WF_RESOURCE_LIST", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WORKFLOW, (int)Wrench_Shared.CEnumerator.Workflow.Identifiers.WFRUNSTAGERESOURCELIST, olReplaceValue));
                #endregion

                oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
                // Overwrites the instance created on the previous line, and uses a new CDBManager
                // rather than oDBManager.
                oDataResponse = new Wrench_Utilities.CDBManager(ref moBaton).GetData(oDictionary);

                // Set only when GetData returns without throwing.
                moBaton.Messages.ProcessStatus = 1; // TO INDICATE ITS SUCCESS
            }
            catch (Exception ex)
            {
                // The exception text is substituted into the error message template. The response
                // stays null when the failure happens before GetData returns.
                List<string> ReplaceValues = new List<string>();
                ReplaceValues.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WORKFLOW, (int)Wrench_Shared.CEnumerator.Search.MessageCodes.ERROR_GETTING_WF_RUN_STAGE_RESOURCE_LIST, ReplaceValues, (int)Wrench_Shared.CEnumerator.Search.Messages.WFRunStageResourceList));
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                olReplaceValue = null;
                oFinalReplaceValue = null;
                oDictionary = null;
                oCUtility = null;
                oTool = null;
            }
            // Returns null after a null request or an early exception. Otherwise it returns
            // whatever GetData produced.
            return oDataResponse;
        }
        #endregion


    }
}
