/*
 * Builds input schemas for removing and releasing a project, checks a remove request, and then
 * deletes the project and its dependent data inside one database transaction. A caller fills the
 * INPUT_MAIN table returned by GetSchemaRemoveProject and passes it to RemoveProject.
 * RemoveProject parses the project id itself and calls ValidateRemoveProject, which calls
 * ValidateDataRemoveProject for the column checks. All methods share the class field moBaton: each
 * helper object is built with a reference to it. The validation and remove methods record errors
 * as messages on moBaton.Messages and return Failed rather than throwing.
 */
using System; 
using System.Data; 
using System.Security;
using System.Web;
using Wrench_DataContract.RiskManagement;
using Wrench_FileManager;  
using Wrench_MessageBank;  
using Wrench_Radar;
using Wrench_Shared;  
using Wrench_SQLBank;
using Wrench_Utilities;  
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    /**********************************************************
    * CPROJECT CLASS IMPLEMENTS PROJECT RELATED 
    * INFORMATION OPERATIONS
    * ********************************************************/
    public partial class CProjects
    {
        /// <summary>
        /// FUNCTION:RemoveProject
        /// PURPOSE: EXPOSED FUNCTION HELPS TO GET OR REVERT BACK THE SCHEMA TABLE REQUIRED FOR REMOVE PROJECT  
        /// PARAMETERS: 
        ///     SINPUT
        /// RETURNS:
        ///     DATA SET - RESULT 
        /// </summary>
        public DataSet GetSchemaRemoveProject()
        {
            // Builds the empty input DataSet the remove call expects: one INPUT_MAIN table with
            // integer PROCESS_ID and PROJECT_ID columns. There is no catch block, so an exception
            // from CTools reaches the caller, while the finally block still records the Complete
            // diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtbl = null;

            try
            {
                // Each method records a Start diagnosis here and a Complete diagnosis in its
                // finally block, so the pair is written even when the method throws or returns
                // early.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();
                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbl, "PROJECT_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oDsSchema.Tables.Add(oDtbl);
                // PROCESS_ID is the primary key, so two rows with the same PROCESS_ID cannot both
                // be added. RemoveProject and ValidateRemoveProject read only the first row,
                // Rows[0].
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiagnostics = null;
                // Nulling oDtbl clears only the local reference; the table stays inside oDsSchema,
                // which is returned.
                oDtbl = null;
            }

            return oDsSchema;
        }

        /// <summary>
        /// FUNCTION:ValidateDataRemoveProject
        /// PURPOSE: EXPOSED FUNCTION HELPS TO VALIDATE INPUT DATA FOR REMOVE PROJECT  
        /// PARAMETERS: 
        ///     SINPUT
        /// RETURNS:
        ///     DATA SET - RESULT 
        /// </summary> 
        private CEnumerator.ReturnCode ValidateDataRemoveProject(DataSet oDsInput)
        {
            // Checks the shape of the INPUT_MAIN table for ValidateRemoveProject and returns
            // Normal only when CTools.ValidateInputDataTable accepts it. The result starts as
            // Failed, so every path that misses the success branch yields Failed, including the
            // early return and the catch.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failed;

            string sTable = string.Empty;
            string sNonNullableCols = string.Empty;
            string sAllNullable = string.Empty;
            List<CMessage> lvMessages = null;
            List<string> lsArgs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                
                // A null DataSet goes straight to the else branch, which records a PROJ module
                // error message and leaves the result Failed.
                if (oDsInput != null)
                {
                    // Collects the messages ValidateInputDataTable produces. The finally block
                    // appends them to moBaton.Messages, so they reach the caller whether
                    // validation passed, failed or threw.
                    lvMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        // An input with no tables gets a message from the BIZ module rather than
                        // PROJ and returns at once. The finally block still runs before the return
                        // completes.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 36, null), "",
                        -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                        null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Failed,
                        null);
                        return nRetVal;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    // PROCESS_ID and PROJECT_ID are passed both in the non-nullable list and in
                    // the second list. How each list is applied is decided inside
                    // CTools.ValidateInputDataTable.
                    sTable = "INPUT_MAIN";
                    sNonNullableCols = "PROCESS_ID,PROJECT_ID";
                    sAllNullable = "PROCESS_ID,PROJECT_ID";


                    // The parameter is passed by reference, so ValidateInputDataTable may replace
                    // the DataSet it refers to. The caller's own variable is unaffected, because
                    // oDsInput here is this method's copy of the reference.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.PROJ, ref lvMessages, ref oDsInput, sTable, sNonNullableCols, sAllNullable) == true)
                    {
                        nRetVal = CEnumerator.ReturnCode.Normal;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 2, null), "",
                        -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                        null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Failed,
                        null);
                }
            }
            catch (Exception oExp)
            {
                // Any exception becomes a PROJ error message carrying the exception text, and the
                // method returns Failed instead of rethrowing.
                lsArgs = new List<string>();
                lsArgs.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 1, lsArgs), "",
                    -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                    null, CEnumerator.MessageType.Error, null,
                    CEnumerator.ReturnCode.Failed,
                    null);
            }
            finally
            {
                if (lvMessages != null && lvMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lvMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiagnostics = null;
                lvMessages = null;
                sNonNullableCols = null;
                lsArgs = null;
            }

            return nRetVal;
        }

        /// <summary>
        /// FUNCTION:ValidateRemoveProject
        /// PURPOSE: VALIDATION OPERATIONS PERFORMED FOR REMOVE PROJECT
        /// PARAMETERS: 
        ///     SINPUT
        ///     CDBManager
        /// RETURNS:
        ///     DATA SET - RESULT 
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveProject(DataSet oDsInput)
        {
            // Decides whether a project may be removed. After checking the input, it loads the
            // project and requires ADMIN access. It then looks for linked documents, for rows from
            // the GetProjectAmbitProject query and for tender rows. bLinkExists starts true and is
            // cleared by each failing check, and nRetVal becomes Normal only if it is still true
            // at the end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failed;

            DataSet oDsParam = null;
            DataSet oDsProject = null;
            DataSet oDsLinkExists = null;

            List<string> sAdditionalInfo = null;
            List<string> sValues = null;
            string sSQLBankResult = string.Empty;
            int nProjectId = -1;
            bool bLinkExists = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The conditions are evaluated left to right with short-circuiting, so each index
                // is touched only after the previous condition showed it exists. Example: a
                // PROJECT_ID of "12" passes and sets nProjectId to 12, while a non-numeric or
                // empty value makes TryParse fail and throws.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString(), out nProjectId) == false))
                {
                    // The exception is caught by this method's own catch block, which wraps its
                    // message in a PROJ error message and returns Failed. It does not reach the
                    // caller.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 2, null)));
                }

                //Verify if the input parameters provided are valid 
                if (ValidateDataRemoveProject(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    // ValidateDataRemoveProject has already put its messages on moBaton, so this
                    // returns Failed without adding more.
                    return nRetVal;
                }

                sValues = new List<string>();
                sValues.Add(nProjectId.ToString());
                // The GetProject query for this id is narrowed by FilterFields to ORDER_ID and
                // PROJECT_ENQUIRY. The PROJECT_ENQUIRY value of the first row later picks between
                // the order and enquiry wording of each message.
                sSQLBankResult = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProject, sValues), "ORDER_ID,PROJECT_ENQUIRY");

                oDBManager = new CDBManager(ref moBaton);

                oDsProject = new DataSet();
                // The new DataSet is replaced at once by the result of GetData; the check below
                // handles a null or empty result.
                oDsProject = oDBManager.GetData(sSQLBankResult, false);
                // A missing project records an error and stops here, so no link checks run for an
                // id with no project row.
                if (oDsProject == null ||
                        oDsProject.Tables.Count < 1 ||
                        oDsProject.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 245, null), "",
                                -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                                null, CEnumerator.MessageType.Error, null,
                                CEnumerator.ReturnCode.Failed,
                                null);
                    return nRetVal;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any access level other than ADMIN for write on this project clears bLinkExists,
                // and that alone makes the final result Failed. This method adds no message in
                // that case, and the remaining checks still run.
                if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, nProjectId, CEnumerator.Project.Security.Write, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ADMIN)
                {
                    bLinkExists = false;
                }

                // Each count query gets a fresh parameter set holding one condition, ORDER_ID
                // equal to the project id.
                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, nProjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Counts DOC_INFO rows whose ORDER_ID equals the project id; one or more such rows
                // blocks removal.
                if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsParam) > 0)
                {
                    sAdditionalInfo = new List<string>();
                    // int.Parse throws if PROJECT_ENQUIRY is null or not numeric, which sends
                    // control to the catch block. A value of 0 selects the order message; any
                    // other value, such as 1, selects the enquiry message.
                    if (int.Parse(oDsProject.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString()) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.MessageList.OrderAssociatedWithDocument, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                     }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.MessageList.EnquiryAssociatedWithDocument, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                     }
                        
                    bLinkExists = false;
                }

                // sValues is rebuilt with the same single value, the project id, for the second
                // SQL bank query.
                sValues = null;
                sValues = new List<string>();
                sValues.Add(nProjectId.ToString());
                sSQLBankResult = CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectAmbitProject, sValues);
                oDsLinkExists = new DataSet();
                oDsLinkExists = oDBManager.GetData(sSQLBankResult, false);
                // Any row returned by GetProjectAmbitProject counts as an existing link and blocks
                // removal. The message is again chosen by PROJECT_ENQUIRY.
                if (oDsLinkExists != null &&
                    oDsLinkExists.Tables.Count > 0 &&
                    oDsLinkExists.Tables[0].Rows.Count > 0)
                {
                    if (int.Parse(oDsProject.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString()) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.MessageList.OrderLimsLinkExists, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.MessageList.EnquiryLimsLinkExists, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                    }
                    bLinkExists = false;
                }

                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, nProjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Tender rows in TENDER_DTL matched on ORDER_ID also block removal. These two
                // messages come from the Load message list but are looked up under the PROJ
                // module.
                if (oDBManager.GetRowCount("TENDER_DTL", "TENDER_ID", oDsParam) > 0)
                {
                    sAdditionalInfo = new List<string>();
                    if (int.Parse(oDsProject.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString()) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Load.MessageList.OrderTenderRelatedInfoExists, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, (int)CEnumerator.Load.MessageList.EnquiryTenderRelatedInfoExists, null), "",
                            -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                            null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Failed,
                            null);
                    }
                    bLinkExists = false;

                }
                // The checks do not stop at the first failure, so a caller can receive several
                // blocking messages at once. Example: a project with ADMIN access, two DOC_INFO
                // rows and no link or tender rows ends with one document message and Failed.
                if (bLinkExists)
                {
                    nRetVal = CEnumerator.ReturnCode.Normal;
                }
            }
            catch (Exception oExp)
            {
                // Exceptions become one PROJ error message with the exception text and leave the
                // result Failed. This includes the guard's NucleusException and any int.Parse
                // failure.
                sAdditionalInfo = new List<string>();
                sAdditionalInfo.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 1, sAdditionalInfo), "",
                    -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                    null, CEnumerator.MessageType.Error, null,
                    CEnumerator.ReturnCode.Failed,
                    null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiagnostics = null;
                oDBManager = null;
                oDsProject = null;
                oDsParam = null;
                oDsLinkExists = null;

                sAdditionalInfo = null;
                sValues = null;
            }

            return nRetVal;
        }

        /// <summary>
        /// FUNCTION:RemoveProject
        /// PURPOSE: METHOD IMPLEMENTS REMOVE PROJECT FUNCTIONALITY
        /// PARAMETERS: 
        ///     SINPUT
        /// RETURNS:
        ///     DATA SET - RESULT 
        /// </summary>
        public CEnumerator.ReturnCode RemoveProject(DataSet oDsInput)
        {
            // Deletes a project and its dependent data. It validates through
            // ValidateRemoveProject, builds the list of SQL bank statements, and reads the project
            // number, revision and WBS id. It then starts a transaction and removes the WBS,
            // custom properties, risk register, defects and prequalification before executing the
            // statement list. The transaction outcome is settled only in the finally block: a
            // Normal result commits and anything else rolls back.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failed;
            // Holds the result of starting the transaction. The finally block commits or rolls
            // back only when this is Normal.
            CEnumerator.ReturnCode nTransactionStarted = default(CEnumerator.ReturnCode);
            DataSet oDsParam = null;
            DataSet oDsDelete = null;
            DataSet oDsRemoveWbs = new DataSet();
            DataSet oDsCPSchema = null;
            DataRow oDRow = null;
            DataRow oDrCustomProperty = null;
            RiskRegister oRiskRegister = null;

            List<string> sAdditionalInfo = null;
            List<string> sValues = null;
            List<string> sSQLBankResults = null;
            string sSQLBankResult = string.Empty;
            string sProjNo = string.Empty;
            string sLogInfo = string.Empty;
            int nProjectId = -1;
            int nRevisionNo = -1;
            int nWbsId = -1;
            int nRiskRegisterId = -1;

            CPersonalFolder oPF = null;
            List<int> vAccessUserIDs = new List<int>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // This is the same guard as in ValidateRemoveProject. It runs here first so that
                // nProjectId is set in this method, because ValidateRemoveProject does not return
                // the parsed id.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString(), out nProjectId) == false))
                {
                    // Caught by this method's catch block, which records the message; nRetVal
                    // stays Failed.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 2, null)));

                }

                //VERIFY IF INPUT DATA IS CORRECT 
                if (ValidateRemoveProject(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    // The validation messages are already on moBaton.Messages, so nothing more is
                    // added here.
                    return nRetVal;
                }

                // The project id is the only value substituted into each statement below.
                sValues = new List<string>();
                sValues.Add(nProjectId.ToString());

                // Each statement is fetched from the SQL bank now, but none runs until the single
                // ExecuteSQL call near the end. That call comes after the WBS, custom property,
                // risk register, defect and prequalification removals.
                sSQLBankResults = new List<string>();

                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectLabForms, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectMaterial, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectIngredients, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectRemarks, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectSamples, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectInvoices, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectOrderFees, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectRecipients, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectRecipientGroups, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectRecipientNotifyEmailsByOrder, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectTransportationCost, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectAddress, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectManufacturingLocations, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectSchedule, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectTasks, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectPayment, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectCancellationDetails, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectAssignedTasks, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetOrderBeforeDispatch, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetOrderAfterDispatch, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectAdditionalServices, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Load.SQLBank.GetTender, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectFollowingJobs, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetTaskReferTo, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetTempProject, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Quote.SQLBank.GetQuotation, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectBOM, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectBWSRuns, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectBWSRunRecipes, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectPlanning, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Load.SQLBank.GetInwardProjectBOMCleanup, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.DeleteProjectBOM, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectAcceptance, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectTaskAssignee, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectContinuation, sValues));
                // This entry comes from the RWRK module. The tender and quotation entries above
                // come from the Load and Quote lists, and all of them use the same project id.
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.RWRK, (int)CEnumerator.Rework.SQLBank.GetProjectReWork, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetTransferDetails, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.DeleteMandatorySummaryLink, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectCan, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectSnapshot, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectEquipment, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectPrePrintMandatory, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectFinalDocuments, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectWeb, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectCustomDocumentForm, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectPostPrintMandatory, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectTestData, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectThirdPartyMapping, sValues));
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProjectPathMapping, sValues));

                // The CMR statement takes two values in this order: the numeric Project object
                // type, then the project id.
                var vObjectKeyValues = new List<string>();
                vObjectKeyValues.Add(((int)CEnumerator.Objects.Project).ToString());
                vObjectKeyValues.Add(nProjectId.ToString());
                sSQLBankResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.CMR, (int)CEnumerator.CMR.SQLBank.DeleteCMRContexts, vObjectKeyValues));

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Only ORDER_NO and INT_REV_NO are read from this query: the number for
                // MarkDeletedNumbers and the revision for the log entry. They are read before the
                // transaction and before any removal.
                sSQLBankResult = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)CEnumerator.Project.SQLBank.GetProject, sValues), "ORDER_NO,INT_REV_NO");

                oDsDelete = new DataSet();
                oDsDelete = oDBManager.GetData(sSQLBankResult, false);
                if (oDsDelete != null &&
                        oDsDelete.Tables.Count > 0 &&
                        oDsDelete.Tables[0].Rows.Count > 0)
                {
                    // If the project row is missing, both variables keep their initial values, -1
                    // and empty. If INT_REV_NO is present but not numeric, TryParse sets
                    // nRevisionNo to 0.
                    int.TryParse(oDsDelete.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nRevisionNo);
                    sProjNo = oDsDelete.Tables[0].Rows[0]["ORDER_NO"].ToString();
                }

                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, nProjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Reads WBS_HEADER.WBS_ID for the project into nWbsId by reference; this also
                // happens before the transaction starts.
                oDBManager.GetFieldValue("WBS_HEADER", "WBS_ID", ref nWbsId, oDsParam);

                // From here on, every early return leaves nRetVal as Failed, so the finally block
                // rolls the transaction back.
                nTransactionStarted = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if (nTransactionStarted == CEnumerator.ReturnCode.Failed)
                {
                    // Returns before any removal. nTransactionStarted is Failed, so the finally
                    // block neither commits nor rolls back.
                    return CEnumerator.ReturnCode.Failed;
                }

                // WBS removal runs only for an id greater than 0. nWbsId starts at -1, so if no
                // WBS_HEADER row sets it, this step is skipped.
                if (nWbsId > 0)
                {
                    // The WBS is removed through its own class, using the schema it provides. That
                    // schema gets a single row holding PROCESS_ID 1 and the project's WBS id.
                    CWorkBreakdownStructure oWbs = new CWorkBreakdownStructure(ref moBaton);
                    oDsRemoveWbs = new DataSet();
                    oDsRemoveWbs = oWbs.GetSchemaRemoveWBS();
                    oDRow = oDsRemoveWbs.Tables["INPUT_MAIN"].NewRow();
                    oDRow["PROCESS_ID"] = 1;
                    oDRow["WBS_ID"] = nWbsId;
                    oDsRemoveWbs.Tables["INPUT_MAIN"].Rows.Add(oDRow);
                    oDsRemoveWbs.AcceptChanges();
                    // A failed WBS removal returns Failed, which makes the finally block roll
                    // back.
                    if (oWbs.RemoveWBS(oDsRemoveWbs) == CEnumerator.ReturnCode.Failed)
                    {
                        return nRetVal;
                    }
                }

                // Custom properties are identified by the pair OBJECT_TYPE and OBJECT_ID. Here
                // that is the Project object code and the project id, with PROCESS_ID 1.
                CCustomProperties oCP = new CCustomProperties(ref moBaton);
                oDsCPSchema = new DataSet();
                oDsCPSchema = oCP.GetSchemaRemoveCustomProperties();
                oDrCustomProperty = oDsCPSchema.Tables["INPUT_MAIN"].NewRow();
                oDrCustomProperty["PROCESS_ID"] = 1;
                oDrCustomProperty["OBJECT_TYPE"] = (int)CEnumerator.Objects.Project;
                oDrCustomProperty["OBJECT_ID"] = nProjectId;
                oDsCPSchema.Tables["INPUT_MAIN"].Rows.Add(oDrCustomProperty);
                if (oCP.RemoveCustomProperties(ref oDsCPSchema) == CEnumerator.ReturnCode.Failed)
                {
                    return nRetVal;
                }


                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, nProjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The risk register lookup works like the WBS one: nRiskRegisterId starts at -1,
                // and only a positive value found in RISK_REGISTER triggers removal.
                oDBManager.GetFieldValue("RISK_REGISTER", "RISK_REGISTER_ID", ref nRiskRegisterId, oDsParam);
                if (nRiskRegisterId > 0)
                {
                    oRiskRegister = new RiskRegister();
                    oRiskRegister.RISK_REGISTER_ID = nRiskRegisterId;
                    // SKIP_EDIT_SECURITY is set to 1 on the register passed to RemoveRiskRegister.
                    // ValidateRemoveProject has already required ADMIN write access on the project
                    // itself.
                    oRiskRegister.SKIP_EDIT_SECURITY = 1;

                    CRiskManagement oRM = new CRiskManagement(ref moBaton);
                    if (oRM.RemoveRiskRegister(oRiskRegister) == CEnumerator.ReturnCode.Failed)
                    {
                        return nRetVal;
                    }
                }

                //remove defects
                if (RemoveOrderDefects(nProjectId) == CEnumerator.ReturnCode.Failed)
                {
                    return nRetVal;
                }

                // Defects and prequalification are removed by other methods of this class using
                // the project id. Either one returning Failed ends the method, and the finally
                // block rolls back.
                if (RemovePreQualification(nProjectId) == CEnumerator.ReturnCode.Failed)
                {
                    return nRetVal;
                }

                //Personal folder personal-component access clearance
                oPF = new CPersonalFolder(ref moBaton);
                // The user ids are read before the statement list executes. They are used only
                // after the statements succeed, to clear those users' cached folder structures.
                // The first argument, 3, is passed as is.
                vAccessUserIDs = oPF.GetPersonalFolderAccessUserDetails(3, nProjectId);

                // The statements run only after all the removals above have succeeded. A failed
                // batch returns Failed, and the finally block rolls back.
                if (sSQLBankResults.Count > 0 && oDBManager.ExecuteSQL(sSQLBankResults) == CEnumerator.ReturnCode.Failed)
                {
                    return nRetVal;
                }
                // From this point the transaction will be committed, because the finally block
                // looks only at nRetVal. An exception thrown by the steps below is still recorded
                // as an error message, but nRetVal stays Normal and the commit goes ahead.
                nRetVal = CEnumerator.ReturnCode.Normal;

                if (vAccessUserIDs != null && vAccessUserIDs.Count() > 0)
                {
                    try
                    {
                        // Errors from clearing the cache are swallowed, so they cannot change the
                        // outcome.
                        oPF.ClearPersonalFolderStructureUserCache(vAccessUserIDs);
                    }
                    catch
                    { }
                }

                //mark the number as deleted
                CNumberGenerator oNg = new CNumberGenerator(ref moBaton);
                // sProjNo is the ORDER_NO read before the transaction started.
                oNg.MarkDeletedNumbers(sProjNo, (int)CEnumerator.NumberType.Project);

                sLogInfo = " Project removed. ";

                // The log entry carries the project id and the revision number read earlier. The
                // revision is -1 if no project row was found.
                LogOperation(CEnumerator.Project.Operations.RemoveProject, CEnumerator.Objects.Project, nProjectId, nRevisionNo, sLogInfo);
            }
            catch (Exception oExp)
            {
                // An exception thrown before nRetVal is set to Normal leaves it Failed, so the
                // finally block rolls back. The exception text is kept in a PROJ error message.
                sAdditionalInfo = new List<string>();
                sAdditionalInfo.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJ, 1, sAdditionalInfo), "",
                    -1, -1, string.Empty, (int)Enumerators.ExceptionTypes.DOMAIN,
                    null, CEnumerator.MessageType.Error, null,
                    CEnumerator.ReturnCode.Failed,
                    null);
            }
            finally
            {
                // Commits when the work succeeded and rolls back otherwise, but only if the
                // transaction start returned Normal. nTransactionStarted is reset to the enum
                // default before each call.
                if (nRetVal == CEnumerator.ReturnCode.Normal)
                {
                    if (nTransactionStarted == CEnumerator.ReturnCode.Normal)
                    {
                        nTransactionStarted = default(CEnumerator.ReturnCode);
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Normal)
                        {
                            // A failed commit is logged through CTools and turns the result into
                            // Failed, even though every step before it reported success.
                            oTools.TransactionErrorLogger("Method Name : RemoveProject" + "\t" + " Transaction Commit Failed");
                            nRetVal = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    if (nTransactionStarted == CEnumerator.ReturnCode.Normal)
                    {
                        nTransactionStarted = default(CEnumerator.ReturnCode);
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Normal)
                        {
                            // A failed rollback is logged the same way. nRetVal is already Failed
                            // in this branch, because only Failed and Normal are ever assigned to
                            // it.
                            oTools.TransactionErrorLogger("Method Name :RemoveProject" + "\t" + " Transaction Rollback Failed");
                            nRetVal = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDsParam = null;
                oDsRemoveWbs = null;
                oDRow = null;
                oDsDelete = null;
                oDsCPSchema = null;
                oDrCustomProperty = null;
                sAdditionalInfo = null;
                sValues = null;
                oRiskRegister = null;
                sSQLBankResults = null;
            }
            return nRetVal;
        }

        /// <summary>
        /// FUNCTION:ReleaseProject
        /// PURPOSE: EXPOSED FUNCTION HELPS TO GET OR REVERT BACK THE SCHEMA TABLE REQUIRED FOR RELESE PROJECT  
        /// PARAMETERS: 
        ///     SINPUT
        /// RETURNS:
        ///     DATA SET - RESULT 
        /// </summary>
        public DataSet GetSchemaReleaseProject()
        {
            // Builds the empty input DataSet for releasing a project. It matches
            // GetSchemaRemoveProject except that the id column is ORDER_ID instead of PROJECT_ID.
            // As there, exceptions are not caught, and the Complete diagnosis is still recorded.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtbl = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();
                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbl, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oDsSchema.Tables.Add(oDtbl);
                // PROCESS_ID is the primary key, so each row in INPUT_MAIN needs a distinct
                // PROCESS_ID.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiagnostics = null;
                oDtbl = null;
            }

            return oDsSchema;
        }
    }
}
