/*
 * Creates a new notification genealogy header for a task from an existing source genealogy, and
 * builds the input schema for managing task genealogy notifications.
 * InheritNotificationsFromTaskGenealogy first calls ValidateInheritNotificationsFromTaskGenealogy.
 * That check covers the input, the task, its WBS, edit rights and whether a source genealogy
 * exists. It records each failure in moBaton.Messages and in a PROCESS_DETAILS table that it adds
 * to the caller's DataSet. Only after validation succeeds does the public method repeat the
 * GENO_KEY, ORDER_ID and count lookups, derive the next order number and run the inserts as one
 * batch. The same iProjectResourceOnly value drives both calls; it chooses between the
 * project-resource and the user queries and inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// All mandatory field should be checked
        /// </summary>
        /// <returns>returns the status of the operation</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateInheritNotificationsFromTaskGenealogy(ref DataSet odsInputData, int iProjectResourceOnly)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);

            CDBManager oDBManager;

            // Starts as Failure, so every early return reports failure; it becomes Success only at
            // the end, and only if isResultValid is still true.
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet dsOut = null;
            List<string> lsMessage = null;
            int iTaskId = -1;
            int iGenoKey = -1;
            int iWBSID = -1;
            int iProcessID = -1;

            DataTable dtProcessDetails = null;
            // Cleared by the task-existence, GENO_KEY and security checks. These log their failure
            // but let the remaining checks run, so several problems can reach PROCESS_DETAILS in
            // one call.
            bool isResultValid = true;
            bool skipEditSecurity = false;

            string sLoginName = string.Empty;
            string sMethodName = string.Empty;
            List<string> lsMethodList = null;
            List<string> lsArgList = null;
            DataSet dsResult = null;
            DataSet dsResultInherit = null;
            int iResult = -1;
            int iCountNotif = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);

                // Validate required fields are not present
                if (odsInputData == null || odsInputData.Tables.Count < (int)Wrench_Shared.CEnumerator.DataSetTableCount.OneTable || odsInputData.Tables["INPUT_MAIN"].Rows.Count < (int)Wrench_Shared.CEnumerator.DataSetTableCount.OneTable)
                {
                    // A null DataSet, too few tables or an INPUT_MAIN with no rows all end here
                    // with NoInput, using the OneTable enum value as the threshold.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.NoInput, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    return eReturn;
                }

                // Validate data (Check mandatory fields)
                if (this.ValidateDataInheritNotificationsFromTaskGenealogy(odsInputData) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // Mandatory-field checks are delegated; if they fail, the method returns
                    // before PROCESS_DETAILS is added.
                    return eReturn;
                }

                CTools mTools = new CTools(ref moBaton);

                // add process details table if not exist
                if (!odsInputData.Tables.Contains("PROCESS_DETAILS"))
                {
                    // The details table is added to the caller's DataSet, which is passed by ref,
                    // so the failures logged below go back with the input; an existing
                    // PROCESS_DETAILS table is reused as it is.
                    dtProcessDetails = new DataTable();
                    dtProcessDetails.TableName = "PROCESS_DETAILS";

                    dtProcessDetails = mTools.CreateTableProcessDetails();
                    odsInputData.Tables.Add(dtProcessDetails);
                }

                sMethodName = "WBS Inherit Task Notification";

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                dsOut = new DataSet();

                // Validate task existence
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                // int.TryParse leaves an ID at 0 when the cell is empty or not a number, so a
                // TASK_ID of "abc" is looked up as task 0.
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);

                CSQLManager.MakeParm(ref dsOut, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                // A zero row count logs TaskDoesNotExist but does not stop; the later lookups
                // still run against the same TASK_ID parameter.
                if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", dsOut) > 0)
                {
                    //True means the taskID exist
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.TaskDoesNotExist, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    // Each failure row records the process ID, this method's label, the task ID, a
                    // Failure code, the text of the message just added and its error code.
                    mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                              iProcessID,
                                              sMethodName,
                                              CEnumerator.Objects.WorkBreakdownStructure,
                                              iTaskId,
                                              "",
                                              CEnumerator.ReturnCode.Failure,
                                              moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                              CMsgManager.GetErrorCode(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.MessageIndex.TaskDoesNotExist), // Task does not exist
                                              CEnumerator.ErrorType.Applicational);

                    isResultValid = false;
                }

                // Validate GenoKey existence
                if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "GENO_KEY", ref iGenoKey, dsOut) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // A failed GENO_KEY read is logged and does not stop either; the value itself
                    // is overwritten below when GetGenokeyOrderID returns a row.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.GetFieldValueFailed, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                               iProcessID,
                                               sMethodName,
                                               CEnumerator.Objects.WorkBreakdownStructure,
                                               iTaskId,
                                               "",
                                               CEnumerator.ReturnCode.Failure,
                                               moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                               CMsgManager.GetErrorCode(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.MessageIndex.GetFieldValueFailed), // Get field value failed
                                               CEnumerator.ErrorType.Applicational);

                    isResultValid = false;
                }

                dsOut = new DataSet();

                // Validate WBS_ID exist
                CSQLManager.MakeParm(ref dsOut, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                // Only an explicit Failure return stops here, and it stops at once, because the
                // security check below needs the WBS id.
                if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref iWBSID, dsOut) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.NoWBS, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                               iProcessID,
                                               sMethodName,
                                               CEnumerator.Objects.WorkBreakdownStructure,
                                               iTaskId,
                                               "",
                                               CEnumerator.ReturnCode.Failure,
                                               moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                               CMsgManager.GetErrorCode(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.MessageIndex.NoWBS), // No WBS
                                               CEnumerator.ErrorType.Applicational);

                    // No need to proceed
                    return eReturn;
                }

                //Then validate if there is SKIP_EDIT_SECURITY flag present
                if (odsInputData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") &&
                    odsInputData.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    // SKIP_EDIT_SECURITY is optional: the column must exist and its first-row
                    // value must be exactly "1"; values such as "true" or " 1" keep the check on.
                    skipEditSecurity = true;
                }

                if (!skipEditSecurity)
                {
                    // Edit rights are checked on the WBS the task belongs to, for the current
                    // login, and not on the task itself.
                    CSecurity cSecurity = new CSecurity(ref moBaton);
                    // Security
                    if (cSecurity.CheckSecurity<Wrench_Shared.CEnumerator.WorkBreakdownStructure.Security>(CEnumerator.Objects.WorkBreakdownStructure, iWBSID, Wrench_Shared.CEnumerator.WorkBreakdownStructure.Security.EDIT, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Granted)
                    {
                        // A denied check is logged with error code -1 and with the latest entry of
                        // moBaton.Messages as its text.
                        mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                                    iProcessID,
                                                    sMethodName,
                                                    CEnumerator.Objects.WorkBreakdownStructure,
                                                    iTaskId,
                                                    "",
                                                    CEnumerator.ReturnCode.Failure,
                                                    moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                                    -1,
                                                    CEnumerator.ErrorType.Applicational);

                        isResultValid = false;
                    }
                }

                //Check if genokeyWBS exist and get the order_id
                lsArgList = new List<string>();
                lsArgList.Add(iTaskId.ToString());

                // The task ID yields GENO_KEY and ORDER_ID; ORDER_ID is stored in iCountNotif and
                // is then passed as the order argument of the project-resource header query.
                dsResult = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetGenokeyOrderID, lsArgList), "GENO_KEY, ORDER_ID"), false);

                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsResult.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    int.TryParse(dsResult.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iCountNotif);
                }

                // Check the source genealogy if exist
                if (iProjectResourceOnly == 1)
                {
                    // A flag of 1 selects the project-resource header query with GENO_KEY and
                    // ORDER_ID; any other value selects the user header query with GENO_KEY alone.
                    lsMethodList = new List<string>();
                    lsArgList = new List<string>();
                    lsArgList.Add(iGenoKey.ToString());
                    lsArgList.Add(iCountNotif.ToString());
                    // Get the information of the previous event
                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetProjectResourceGenoHeader, lsArgList));
                }
                else
                {
                    lsMethodList = new List<string>();
                    lsArgList = new List<string>();
                    lsArgList.Add(iGenoKey.ToString());
                    // Get the information of the previous event
                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetUserGenoHeader, lsArgList));
                }

                dsResultInherit = new DataSet();
                // The list form of GetData runs the single query built above; the COUNT column in
                // the first row of its first table decides whether a source genealogy exists.
                dsResultInherit = oDBManager.GetData(lsMethodList, false);

                if (dsResultInherit != null && dsResultInherit.Tables.Count > 0 && dsResultInherit.Tables[0].Rows.Count > 0)
                {
                    // A COUNT that cannot be parsed leaves iResult at 0, which the check below
                    // treats as no genealogy found.
                    int.TryParse(dsResultInherit.Tables[0].Rows[0][CEnumerator.Genealogy.DefaultColumns.COUNT.ToString()].ToString(), out iResult);
                }
                else
                {
                    // An empty result returns Failure at once, unlike the earlier checks that only
                    // clear isResultValid.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.NoDataFound, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                                iProcessID,
                                                sMethodName,
                                                CEnumerator.Objects.WorkBreakdownStructure,
                                                iTaskId,
                                                "",
                                                CEnumerator.ReturnCode.Failure,
                                                moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                                CMsgManager.GetErrorCode(CEnumerator.Modules.WorkBreakdownStructure, 3),
                                                CEnumerator.ErrorType.Applicational);
                    return eReturn;
                }

                // A count of 0 is reported as NoGenealogyFound and returns Failure even when every
                // earlier check passed.
                if (iResult == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.Genealogy.MessageIndex.NoGenealogyFound, lsMessage, (int)CEnumerator.ValueShown.Yes));
                    mTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"],
                                                iProcessID,
                                                sMethodName,
                                                CEnumerator.Objects.WorkBreakdownStructure,
                                                iTaskId,
                                                "",
                                                CEnumerator.ReturnCode.Failure,
                                                moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                                CMsgManager.GetErrorCode(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.Genealogy.MessageIndex.NoGenealogyFound),
                                                CEnumerator.ErrorType.Applicational);

                    return eReturn;
                }

                if (isResultValid)
                {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }

                return eReturn;
            }
            catch (Exception ex)
            {
                // Exceptions, such as ArgumentException from a missing TASK_ID or PROCESS_ID
                // column, become an Exception-indexed message that carries ex.Message. The method
                // then returns Failure without writing a PROCESS_DETAILS row.
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.Exception, lsMessage, (int)CEnumerator.ValueShown.Yes));
                return eReturn;
            }
            finally
            {
                // Runs on every return path, including the early returns inside try.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);

                oDiag = null;
                oDBManager = null;
                dsOut = null;
                lsMessage = null;
            }
        }

        /// <summary>
        /// Insert GenealogyHeader
        ///     1. Validation        
        ///     2. Insert GenealogyHeader
        /// </summary>
        /// <param name="oDsInputData">it contains the Genealogy properties.This is passed by reference. At any stage of validation or exception whatever data it contains is sent back to front end</param>
        /// <returns>On success: ReturnCode.Success; On failure: ReturnCode.Failure</returns>
        public Wrench_Shared.CEnumerator.ReturnCode InheritNotificationsFromTaskGenealogy(ref DataSet oDsInputData, int iProjectResourceOnly)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools mTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;

            // Stays Failure unless the last statement in try is reached, so any exception or early
            // exit reports Failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> lsMethodList;
            List<string> lsArgs = null;
            DataSet dsData = null;
            DataSet dsDataCount = null;
            string sCurrentLoginName = string.Empty;
            int iTaskID = -1;
            int iGenoKey = -1;
            int iOrderID = -1;
            int iCountNotif = -1;
            int iNextCountGeno = -1; // this is the last count genealogy that we will insert

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);

                // Validate required fields are not present
                if (oDsInputData == null || oDsInputData.Tables.Count < (int)Wrench_Shared.CEnumerator.DataSetTableCount.OneTable || oDsInputData.Tables["INPUT_MAIN"].Rows.Count < (int)Wrench_Shared.CEnumerator.DataSetTableCount.OneTable)
                {
                    // Invalid input paramters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.NoInput, null, (int)CEnumerator.ValueShown.Yes));
                    return eReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                // Validate data (Check mandatory fields)
                if (this.ValidateInheritNotificationsFromTaskGenealogy(ref oDsInputData, iProjectResourceOnly) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // Validation failure returns here before anything is written; its messages and
                    // PROCESS_DETAILS rows are already in place.
                    return eReturn;
                }

                //Check if genokeyWBS exist and get the order_id
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID);

                lsArgs = new List<string>();
                lsArgs.Add(iTaskID.ToString());

                // The validator's lookups are repeated with fresh values here. If
                // GetGenokeyOrderID returns no row, GENO_KEY and ORDER_ID stay at -1 and are
                // passed on as -1.
                dsData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetGenokeyOrderID, lsArgs), "GENO_KEY, ORDER_ID"), false);

                if (dsData != null && dsData.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsData.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    int.TryParse(dsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                }

                // Check the source genealogy if exist
                if (iProjectResourceOnly == 1)
                {
                    // Same branch rule as the validator: 1 means project resources, with GENO_KEY
                    // and ORDER_ID; any other value means users, with GENO_KEY only.
                    lsMethodList = new List<string>();
                    lsArgs = new List<string>();
                    lsArgs.Add(iGenoKey.ToString());
                    lsArgs.Add(iOrderID.ToString());
                    // Get the information of the previous event
                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetProjectResourceGenoHeader, lsArgs));
                }
                else
                {
                    lsMethodList = new List<string>();
                    lsArgs = new List<string>();
                    lsArgs.Add(iGenoKey.ToString());
                    // Get the information of the previous event
                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.QueryIndex.GetUserGenoHeader, lsArgs));
                }

                dsDataCount = new DataSet();
                dsDataCount = oDBManager.GetData(lsMethodList, false);

                // Get the count of notification
                if (dsDataCount != null && dsDataCount.Tables.Count > 0 && dsDataCount.Tables[0].Rows.Count > 0)
                {
                    // A COUNT that cannot be parsed becomes 0, which the check below rejects.
                    int.TryParse(dsDataCount.Tables[0].Rows[0][CEnumerator.Genealogy.DefaultColumns.COUNT.ToString()].ToString(), out iCountNotif);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.MessageIndex.NoDataFound, null, (int)CEnumerator.ValueShown.Yes));
                    return eReturn;
                }
                // A count of 0 stops the method with Failure before any insert is queued.
                if (iCountNotif == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.Genealogy.MessageIndex.NoGenealogyFound, null, (int)CEnumerator.ValueShown.Yes));
                    return eReturn;
                }

                // Get the order_id for the next genealogy
                iNextCountGeno = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.OrderID, iCountNotif);

                //Insert task genealogy information
                lsMethodList = new List<string>();

                lsArgs = new List<string>();

                // The statement built from the task ID alone is queued first, so it runs ahead of
                // the header insert in the batch.
                lsArgs.Add(iTaskID.ToString()); // Task id
                lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.SQLIndex.insertWBSWithHello, lsArgs));
                // Based on the status of the flag will execute the query
                if (iProjectResourceOnly == 1)
                {
                    // Project-resource header arguments in order: task ID, GENO_KEY, ORDER_ID,
                    // login, timestamp, next order number.
                    lsArgs = new List<string>();
                    lsArgs.Add(iTaskID.ToString()); // Task ID
                    lsArgs.Add(iGenoKey.ToString());
                    lsArgs.Add(iOrderID.ToString()); // GenoKey and Ordered ID of project resource
                    lsArgs.Add(moBaton.msLoginName); // Login
                    // GetDate formats the current time at seconds accuracy with no custom format;
                    // both branches make the same call.
                    lsArgs.Add(mTools.GetDate(CEnumerator.TimeAccuracy.SecondsDateTime, false, CEnumerator.Utilities.CustomDateFormat.None)); // Datetime 
                    // iNextCountGeno was derived by GetNextId from the source count with the
                    // OrderID identifier; it goes last in the argument list.
                    lsArgs.Add(iNextCountGeno.ToString()); // Last order

                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.SQLIndex.insertWBSProjectResourceGenoHeader, lsArgs));
                }
                else
                {
                    // The user header takes no ORDER_ID, so its argument list has five values
                    // instead of six.
                    lsArgs = new List<string>();
                    lsArgs.Add(iTaskID.ToString()); // Task id
                    lsArgs.Add(iGenoKey.ToString());
                    lsArgs.Add(moBaton.msLoginName); // Login
                    lsArgs.Add(mTools.GetDate(CEnumerator.TimeAccuracy.SecondsDateTime, false, CEnumerator.Utilities.CustomDateFormat.None)); // Datetime 
                    lsArgs.Add(iNextCountGeno.ToString()); // Last order

                    lsMethodList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, CEnumerator.WorkBreakdownStructure.SQLIndex.insertWBSUserGenoHeader, lsArgs));
                }

                // Method to execute the insert 
                if (lsMethodList.Count > 0)
                {
                    // Execute sql paramters in list via transaction
                    if (oDBManager.ExecuteSQL(lsMethodList) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        // Failed to execute sql query
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterData, CEnumerator.MasterData.MessageIndex.Failed, null, (int)CEnumerator.ValueShown.Yes));
                        // A failed batch is reported with the general MasterData Failed message
                        // rather than a WBS-specific one, and the method returns Failure.
                        return eReturn;
                    }
                }
                else
                {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.NoUpdate;
                    return eReturn;
                }

                // Reached only after the batch has run successfully.
                eReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Unlike the validator, the raw exception text is added without a message
                // template, and eReturn stays Failure.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);

                oDiag = null;
                oDBManager = null;
                dsData = null;
                lsMethodList = null;
                lsArgs = null;
                mTools = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Schema to Manage the Task Genealogy Notification of WBS
        /// </summary>
        public DataSet GetSchemaManageNotificationForTaskGenealogy()
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();
            DataTable oStruct;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);
                CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                #region GET Inherit Notifications From Task Genealogy
                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                // INPUT_MAIN holds the process ID and an optional GENO_KEY, and it is the only
                // table whose PROCESS_ID becomes a primary key.
                oStruct.TableName = "INPUT_MAIN";
                // This is the only column that passes true for both flags; GENO_KEY passes false
                // for both, and every other column passes true then false.
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, true);
                oTools.AddInputDataColumn(ref oStruct, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false);
                oDs.Tables.Add(oStruct);


                #endregion

               


                #region Add Geno Task Manage Notification
                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                // User notifications are added per LOGIN_NAME, while the update and delete tables
                // address an existing entry through NOTIFICATION_GENO_ID.
                oStruct.TableName = "INPUT_ADD_TASK_GENO_USER_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.StringAny, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_EVENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                // BEFORE_EVENT and AFTER_EVENT use the Integer32 type, while the event-type and
                // ON_EVENT columns use Number.
                oTools.AddInputDataColumn(ref oStruct, "BEFORE_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "AFTER_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_DELAY_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);

                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                oStruct.TableName = "INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_GENO_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "BEFORE_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "AFTER_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_DELAY_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);

                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                oStruct.TableName = "INPUT_DELETE_TASK_GENO_USER_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_GENO_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);
                #endregion

                #region Add Geno Group Manage Notification
                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                // The group tables match the user tables, with GROUP_CODE in place of LOGIN_NAME
                // on add.
                oStruct.TableName = "INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "GROUP_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_EVENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "BEFORE_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "AFTER_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_DELAY_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);

                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                oStruct.TableName = "INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_GENO_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "BEFORE_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "AFTER_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer32, true, false);
                oTools.AddInputDataColumn(ref oStruct, "ON_DELAY_EVENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);

                // Main Input into the program oDsInputData tables
                oStruct = new DataTable();
                oStruct.TableName = "INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION";
                oTools.AddInputDataColumn(ref oStruct, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oStruct, "NOTIFICATION_GENO_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oStruct);
                #endregion

                // Set primary keys
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // There is no catch, so an exception while building a table propagates after this
                // closing diagnostics call, and the DataSet is returned only on success.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oStruct = null;
            }

            return oDs;
        }
    }
}
