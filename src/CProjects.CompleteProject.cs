/*
 * Completes a project (order) after layered validation, and builds and checks the input schema for
 * managing document templates. CompleteProject calls ValidateCompleteProject, which first calls
 * ValidateDataCompleteProject to check the INPUT_MAIN table's shape, then reads the order row and
 * checks security, status, WBS, tasks and milestones, the reopen reason and custom properties.
 * Every method reports problems by adding messages to moBaton.Messages and returning Failure
 * rather than throwing, so callers must read that message list to learn why.
 * GetSchemaManageDocTemplates builds the three-table DataSet whose tables
 * ValidateDataManageDocTemplates later checks by name.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

#endregion NameSpaces

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Checks that INPUT_MAIN exists in the right form, with PROCESS_ID and ORDER_ID as key and
        /// mandatory columns, and returns Successfull only when CTools.ValidateInputDataTable
        /// accepts it. ValidateCompleteProject already rejects a null or empty DataSet before
        /// calling here, so the null and zero-table branches below are reached only by direct
        /// callers.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataCompleteProject(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sMandatoryKey = string.Empty;
            List<CMessage> allMessages = null;
            List<string> valueList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region "Validate DataSet"

                if (oDsInput != null)
                {
                    // A non-null DataSet with no tables is rejected with a SysAdmin message, not
                    // the BizLogic one used for a null DataSet.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysAdmin, 36), type: CEnumerator.MessageType.Error);   //  Invalid input DataSet for deletion of process.
                        return retCode;
                    }

                    // All Messages must get added here only, not in ValidateInputDataTable
                    allMessages = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);

                    //  MAIN (INPUT_MAIN)
                    sTableName = "INPUT_MAIN";
                    sPrimaryKey = "PROCESS_ID,ORDER_ID";     //  Primary key is mandatory for every table and cannot be specified as null.
                    sMandatoryKey = "PROCESS_ID,ORDER_ID";     //  Primary key can also be mandatory, but need not be.
                    // Messages from the table check go into allMessages, not straight onto
                    // moBaton, and the finally block copies them over, so they are reported even
                    // if a later step throws.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref allMessages, ref oDsInput, sTableName, sPrimaryKey, sMandatoryKey) == true)
                    {
                        retCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), type: CEnumerator.MessageType.Error);   //  Input DataSet to the method is not supplied.
                }

                #endregion "Validate DataSet"
            }
            catch (Exception ex)
            {
                // Any exception turns into a BizLogic message 1 carrying the exception text, and
                // retCode stays Failure.
                valueList = new List<string>();
                valueList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, valueList), type: CEnumerator.MessageType.Error);   //  Error: Validation stage."
            }
            finally
            {
                #region "Cleanup"

                // Flushing in finally means table-check messages are added whether the method
                // returns early, succeeds or throws.
                if (allMessages != null && allMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(allMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                allMessages = null;
                sPrimaryKey = null;
                valueList = null;

                #endregion "Cleanup"
            }
            return retCode;
        }

        /// <summary>
        /// Runs every business precondition for completion and returns Successfull only if none
        /// failed. The checks do not stop at the first failure: each failing check adds its message
        /// and clears bIsReleaseMandatory, so a single call reports every problem. That flag works
        /// as the overall pass flag, despite its name.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCompleteProject(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failure;
            List<string> valueList = null;
            List<string> sqlCriteriaList = null;
            string sLogMessage = string.Empty;
            string sFilterFieldsFromInput = string.Empty;
            string sFilterFieldsFromTable = string.Empty;
            string sSQL = string.Empty;
            DataSet oDsCriteria = null;
            DataSet oDsGeno = null;
            DataSet oDsTables = null;
            List<string> SqlBundle = new List<string>();
            // TryParse sets its out value to 0 when parsing fails, so these -1 starting values are
            // replaced by 0, not kept, for any field that is not a valid integer.
            int nOrderID = -1;
            int nGenoKey = -1;
            int nIsRFEnquiry = -1;
            int nLatestRevNo = -1;
            int nAddonStatus = -1;
            int nWbsStatus = -1;
            int nIsReleaseMandatory = -1;
            bool bIsReleaseMandatory = true;
            string sObjectIDText = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);

                // Throwing here sends control to the catch block, so an empty input is reported as
                // message 1 wrapping the NucleusException text, not as message 2 on its own.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !(oDsInput.Tables.Contains("INPUT_MAIN")) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2)));     //  Input DataSet provided is empty.
                }

                #region "Validate Data"

                // The shape check adds its own messages, so this method simply returns Failure
                // without adding more.
                if (ValidateDataCompleteProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return retCode;
                }

                #endregion "Validate Data"

                #region "Get Existing Project Value"

                // Only the first row of INPUT_MAIN is used; any further rows are ignored by every
                // check below.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID);

                //Getting GenoKey of the project from ORDER_MASTER
                oDsGeno = new DataSet();
                sFilterFieldsFromTable = string.Empty;
                sqlCriteriaList = new List<string>();
                sqlCriteriaList.Add(nOrderID.ToString());

                // Only these five columns are kept from SQL template 1, and the later checks read
                // each of them from the first row of oDsGeno.
                sFilterFieldsFromInput = "ORDER_ID,PROJECT_ENQUIRY,GENO_KEY,INT_REV_NO,ORDER_STATUS";
                sFilterFieldsFromTable = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1, sqlCriteriaList), sFilterFieldsFromInput);
                oDsGeno = oDBManager.GetData(sFilterFieldsFromTable);

                // With no order row there is nothing to validate, so the method returns at once
                // instead of collecting further errors.
                if (oDsGeno == null || oDsGeno.Tables.Count < 1 || oDsGeno.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 245), type: CEnumerator.MessageType.Error);   //  Error::  Invalid input/data structure for complete/unmark for completion actions
                    return retCode;
                }

                #endregion "Get Existing Project Value"

                #region "Validate Security"

                CSecurity oSecCheck = new CSecurity(ref moBaton);
                // A result other than Adequate clears the pass flag but does not stop the method,
                // so the remaining checks still add their messages.
                CEnumerator.SecurityAccess nSecApproval = oSecCheck.CheckSecurity(CEnumerator.Objects.Project, nOrderID,
                    CEnumerator.Project.Security.ProjectCompletion, moBaton.msLoginName);
                if (nSecApproval != CEnumerator.SecurityAccess.Adequate)
                {
                    bIsReleaseMandatory = false;
                }

                #endregion "Validate Security"

                #region "Validate Pre-conditions"

                // PROJECT_ENQUIRY chooses which text names the object in later messages. A value
                // of 0, or any value that does not parse (TryParse gives 0), is treated as a
                // project, not an enquiry.
                Int32.TryParse(oDsGeno.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out nIsRFEnquiry);
                if (nIsRFEnquiry == 0)
                {
                    sObjectIDText = CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 264).ToString();
                }
                else
                {
                    sObjectIDText = CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 265).ToString();
                }

                // ORDER_STATUS 1 is the value CompleteProject writes on completion, so an order
                // already at 1 is rejected here as already completed.
                Int32.TryParse(oDsGeno.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out nAddonStatus);
                if (nAddonStatus == 1)
                {
                    valueList = new List<string>();
                    valueList.Add(sObjectIDText);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24, valueList), type: CEnumerator.MessageType.Error);
                    bIsReleaseMandatory = false;
                }

                // The release rule applies only to projects (not enquiries) whose status is not 2.
                if (nIsRFEnquiry == 0 && nAddonStatus != 2)
                {
                    oDsCriteria = new DataSet();
                    Int32.TryParse(oDsGeno.Tables[0].Rows[0]["GENO_KEY"].ToString(), out nGenoKey);
                    //Checking if release is mandatory in DP_LEVEL_PROJECT for the GenoKey fetched.
                    CSQLManager.MakeParm(ref oDsCriteria, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, nGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // If the lookup fails, nIsReleaseMandatory stays -1, so the message below is
                    // not added and only the pass flag is cleared.
                    if (oDBManager.GetFieldValue("DP_LEVEL_PROJECT", "IS_RELEASE_MANDATORY", ref nIsReleaseMandatory, oDsCriteria) == CEnumerator.ReturnCode.Failure)
                    {
                        bIsReleaseMandatory = false;
                    }

                    // Example: GENO_KEY maps to IS_RELEASE_MANDATORY 1 and ORDER_STATUS is 0, so
                    // message 25 is added and the method will return Failure. With status 3 the
                    // same project would pass this check.
                    if (nIsReleaseMandatory == 1 && nAddonStatus == 0)
                    {
                        valueList = new List<string>();
                        valueList.Add(sObjectIDText);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 25, valueList), type: CEnumerator.MessageType.Error);    // Error::  mentioned opbject ID cannot be completed without release.
                        bIsReleaseMandatory = false;
                    }
                }

                // Check whether WBS is marked for completion.
                oDsTables = new DataSet();    //Validate status of relatively other tables.
                sSQL = string.Empty;
                sqlCriteriaList = new List<string>();
                sqlCriteriaList.Add(nOrderID.ToString());

                // The order of this bundle fixes the result table indexes: table 0 holds the WBS
                // status and table 1 the unfinished tasks and milestones. Reordering these lines
                // would swap what the checks below read.
                SqlBundle.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 15, sqlCriteriaList));        // Getting WBS status of project from DP_WBS
                SqlBundle.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 255, sqlCriteriaList));      // 6.2 Getting Status of Tasks and Milestones of Project from TASK, MILESTONE table

                oDsTables = oDBManager.GetData(SqlBundle);
                // If no WBS row comes back, the WBS check is skipped rather than failed; when a
                // row exists, only WBS_STATUS 2 passes.
                if (oDsTables != null && oDsTables.Tables.Count > 0 && oDsTables.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(oDsTables.Tables[0].Rows[0]["WBS_STATUS"].ToString(), out nWbsStatus);
                    if (nWbsStatus != 2)
                    {
                        valueList = new List<string>();
                        valueList.Add(sObjectIDText);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26, valueList), type: CEnumerator.MessageType.Error);
                        // Error::  WBS mark for completion is not performed. Please perform WBS mark for completion and proceed.
                        bIsReleaseMandatory = false;
                    }
                }

                // Check whether all the Tasks and Milestones of the project are in completed marked status.
                if (oDsTables != null && oDsTables.Tables.Count > 1 && oDsTables.Tables[1].Rows.Count > 0)
                {
                    // Any row at all in the second result table means some task or milestone is
                    // not marked, so the row count, not a field value, decides this check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 202), type: CEnumerator.MessageType.Error);    //  Error::  There are some of the tasks/milestones not mark. Please mark all the tasks/milestones of the project for completion and proceed.
                    bIsReleaseMandatory = false;
                }

                #endregion "Validate Pre-conditions"

                #region "Check Revision Number"

                // A revision number above 0 marks a reopened order, and only then is a reopen
                // reason required. A value that does not parse becomes 0 and skips the check.
                Int32.TryParse(oDsGeno.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nLatestRevNo);

                if (nLatestRevNo > 0)
                {
                    oDsCriteria = new DataSet();
                    CSQLManager.MakeParm(ref oDsCriteria, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A failed lookup clears the flag, and because sLogMessage stays empty, the
                    // missing-reason message below is added as well.
                    if (oDBManager.GetFieldValue("ORDER_REOPEN", "REOPEN_REASON", ref sLogMessage, oDsCriteria) == CEnumerator.ReturnCode.Failure)
                    {
                        bIsReleaseMandatory = false;
                    }

                    // Both null and empty reasons count as missing; a reason made only of spaces
                    // has a non-zero length and passes.
                    if (sLogMessage == null || sLogMessage.Length == 0)
                    {
                        valueList = new List<string>();
                        valueList.Add(sObjectIDText);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23), type: CEnumerator.MessageType.Error);    //  Error::  reopen reason is mandatory when revison number is greater than 0.
                        bIsReleaseMandatory = false;
                    }
                }

                #endregion "Check Revision Number"

                #region "Validate CustomProperties"

                CCustomProperties cCustomProperties = new CCustomProperties(ref moBaton);
                // nLatestRevNo is passed as read above, so a non-numeric INT_REV_NO reaches this
                // check as 0.
                if (cCustomProperties.CheckMandatoryCustomProperties(nOrderID, nLatestRevNo, CEnumerator.Objects.Project) != CEnumerator.ReturnCode.Successfull)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ObjectMaster, 77), type: CEnumerator.MessageType.Error);  // mandatory custom property.
                    bIsReleaseMandatory = false;
                }
                #endregion "Validate CustomProperties"

                // Successfull is set only here, after every check has had the chance to clear the
                // flag.
                if (bIsReleaseMandatory)
                {
                    retCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception ex)
            {
                // An exception from any step, including the empty-input NucleusException, ends the
                // checks and leaves retCode as Failure with message 1.
                valueList = new List<string>();
                valueList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, valueList), type: CEnumerator.MessageType.Error);   //  An error occurred on the server.
            }
            finally
            {
                // Runs on every exit path, including the early returns, so each Start logged above
                // is paired with an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                #region "Cleanup"

                oDiagnostics = null;
                oDsGeno = null;
                oDsCriteria = null;
                oDsTables = null;
                sqlCriteriaList = null;
                oDBManager = null;
                valueList = null;

                #endregion "Cleanup"
            }
            return retCode;
        }

        /// <summary>
        /// Marks a project complete: it validates through ValidateCompleteProject, runs one UPDATE
        /// built from SQL template 1001, reads the order number and revision back, and logs the
        /// Completed operation. The return value is Successfull only after the log call.
        /// </summary>
        public CEnumerator.ReturnCode CompleteProject(DataSet oDsInput)
        {
            CTools oTools = null;
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            int nOrderID = -1;
            int nOrderRevNo = -1;
            List<string> valueList = null;
            string sInputObjectID = string.Empty;
            DataSet oDsCompleted = new DataSet();
            string sOrderLogForTracelog = string.Empty;
            DataSet oDSTransaction = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                #region "Validate Parameters passed"
                oTools = new CTools(ref moBaton);
                // This repeats the guard in ValidateCompleteProject so that a bad input fails
                // before any validation query runs.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !(oDsInput.Tables.Contains("INPUT_MAIN")) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2)));     //  Input DataSet provided is empty.
                }

                #endregion "Validate Parameters passed"

                #region "Validate Input Parameters and Security"

                // Validation failures have already put their messages on moBaton, so nothing is
                // added here before returning.
                if (ValidateCompleteProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return retCode;
                }

                #endregion "Validate Input Parameters and Security"

                #region "15.2 Update LAST_EDITED_BY in PROJECT table"
                sOrderLogForTracelog = string.Empty;
                oDSTransaction = null;
                // These six parameters are added to oDSTransaction through its ref argument:
                // ORDER_STATUS 1, PERCENTAGE_COMPLETED_ORDER 100, and the login name and the date
                // from GetDate for both the completed and last-edited fields.
                CSQLManager.MakeParm(ref oDSTransaction, "ORDER_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSTransaction, "PERCENTAGE_COMPLETED_ORDER", CEnumerator.DBManager.DataTypes.Numeric, "100", CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSTransaction, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSTransaction, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Datetime,
                    oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSTransaction, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSTransaction, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Datetime, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);

                // The text that GetSetStatement produces from the parameters, together with
                // ORDER_ID from the input, fills SQL template 1001; the order of valueList must
                // match what that template expects.
                sOrderLogForTracelog = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSTransaction);
                valueList = new List<string>();
                valueList.Add(sOrderLogForTracelog.ToString());
                valueList.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                string sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1001, valueList);

                // If the template yields blank SQL, no update runs and the method goes on to log
                // completion as if it had.
                if (sSQL.ToString().Trim().Length > 0)
                {
                    // A failed update returns Failure with the SysAdmin save message, before
                    // anything is logged.
                    if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successfull)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysAdmin, 26), type: CEnumerator.MessageType.Error);
                        // Error: Unable to save file.
                        return retCode;
                    }
                }
                #endregion "15.2 Update LAST_EDITED_BY in PROJECT table"

                oDsCompleted = new DataSet();    //Validate status of relatively other tables.
                sSQL = string.Empty;
                valueList = new List<string>();
                valueList.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                string sFilterFieldsFromInput = "ORDER_NO,INT_REV_NO";
                // The same SQL template 1 used during validation is reused here, this time
                // filtered to ORDER_NO and INT_REV_NO for the log entry.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1, valueList), sFilterFieldsFromInput);
                oDsCompleted = oDBManager.GetData(sSQL);

                // At this point the completion update has already run, so a Failure returned from
                // here leaves the order row updated without a log entry.
                if (oDsCompleted == null || oDsCompleted.Tables.Count < 1 || oDsCompleted.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 245), type: CEnumerator.MessageType.Error);   //  Error::  Invalid input/data structure for complete/unmark for completion actions
                    return retCode;
                }
                sInputObjectID = oDsCompleted.Tables[0].Rows[0]["ORDER_NO"].ToString();
                // An unparsable INT_REV_NO gives revision 0 in the log call.
                Int32.TryParse(oDsCompleted.Tables[0].Rows[0]["INT_REV_NO"].ToString().Trim(), out nOrderRevNo);
                // ORDER_ID is taken from the INPUT_MAIN table of the input, wherever it sits in
                // the DataSet.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Trim(), out nOrderID);
                // Logging comes last, so Successfull means both the update and the log call were
                // reached.
                LogOperation(CEnumerator.Project.Operations.Completed, CEnumerator.Objects.Project, nOrderID, nOrderRevNo, "Project completed.");
                retCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                valueList = new List<string>();
                valueList.Add(ex.Message);
                // An exception after the update still returns Failure; the update is not undone by
                // this method.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, valueList), type: CEnumerator.MessageType.Error);   //  An error occurred on the server.
            }
            finally
            {
                #region "Cleanup"
                oDBManager = null;
                valueList = null;
                oDsCompleted = null;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDSTransaction = null;

                oTools = null;
                #endregion "Cleanup"
            }
            return retCode;
        }

        /// <summary>
        /// Builds an empty input DataSet with INPUT_MAIN (PROCESS_ID, ORDER_ID) plus
        /// ADD_DOC_TEMPLATES and REMOVE_DOC_TEMPLATES (PROCESS_ID, TEMPLATE_ID) for callers to
        /// fill. There is no catch block, so any exception reaches the caller after the finally
        /// block logs End.
        /// </summary>
        public DataSet GetSchemaManageDocTemplates()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            DataTable oDB = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                oDS = new DataSet();

                //INPUT_MAIN
                oDB = new DataTable();
                oDB.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDB, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDB, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric);
                // Table names must match the names ValidateDataManageDocTemplates looks up, or its
                // checks will not find the tables.
                oDS.Tables.Add(oDB);

                //ADD_DOC_TEMPLATES
                oDB = new DataTable();
                oDB.TableName = "ADD_DOC_TEMPLATES";
                oTools.AddInputDataColumn(ref oDB, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDB, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oDS.Tables.Add(oDB);

                //REMOVE_DOC_TEMPLATES
                oDB = new DataTable();
                oDB.TableName = "REMOVE_DOC_TEMPLATES";
                oTools.AddInputDataColumn(ref oDB, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDB, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oDS.Tables.Add(oDB);

                // ADO.NET makes a primary key column unique and non-null, so INPUT_MAIN will
                // refuse two rows with the same PROCESS_ID even when their ORDER_ID values differ.
                oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                #region "Cleanup"

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDB = null;

                #endregion "Cleanup"
            }
            return oDS;
        }

        /// <summary>
        /// Checks the three document-template tables and returns Successfull only when all three
        /// pass. Each table is validated even if an earlier one failed, so every problem is
        /// reported in one call.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageDocTemplates(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sMandatoryKey = string.Empty;
            List<CMessage> allMessages = null;
            List<string> valueList = null;
            bool bSuccessMain = false;
            bool bSuccessAdd = false;
            bool bSuccessRemove = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region "Validate DataSet according to schema"

                // Only the number of tables is tested here; whether the named tables are present
                // is left to ValidateInputDataTable.
                if (oDsInput != null && oDsInput.Tables.Count >= 3)
                {
                    // All Messages must get added here only, not in ValidateInputDataTable
                    allMessages = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);

                    //  MAIN (INPUT_MAIN)
                    sTableName = "INPUT_MAIN";
                    sPrimaryKey = "PROCESS_ID,ORDER_ID";     //  Primary key is mandatory for every table and cannot be specified as null.
                    sMandatoryKey = "PROCESS_ID,ORDER_ID";     //  Primary key can also be mandatory, but need not be.
                    // INPUT_MAIN always treats both key columns as mandatory, unlike the two
                    // template tables below.
                    bSuccessMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref allMessages, ref oDsInput, sTableName, sPrimaryKey, sMandatoryKey);

                    //  ADD_DOC_TEMPLATES
                    sTableName = "ADD_DOC_TEMPLATES";
                    sPrimaryKey = "PROCESS_ID,TEMPLATE_ID";     //  Primary key is mandatory for every table and cannot be specified as null.
                    sMandatoryKey = string.Empty;     //  Primary key can also be mandatory, but need not be.
                    // The key columns of the add table are mandatory only when it has rows, so an
                    // empty ADD_DOC_TEMPLATES passes with no mandatory columns.
                    if (oDsInput.Tables.Contains("ADD_DOC_TEMPLATES") && oDsInput.Tables["ADD_DOC_TEMPLATES"] != null && oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count > 0)
                    {
                        sMandatoryKey = "PROCESS_ID,TEMPLATE_ID";     //  Primary key can also be mandatory, but need not be.
                    }
                    bSuccessAdd = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref allMessages, ref oDsInput, sTableName, sPrimaryKey, sMandatoryKey);

                    //  REMOVE_DOC_TEMPLATES
                    sTableName = "REMOVE_DOC_TEMPLATES";
                    sPrimaryKey = "PROCESS_ID,TEMPLATE_ID";     //  Primary key is mandatory for every table and cannot be specified as null.
                    sMandatoryKey = string.Empty;     //  Primary key can also be mandatory, but need not be.
                    // The same rule applies to the remove table: with zero rows, sMandatoryKey
                    // stays empty.
                    if (oDsInput.Tables.Contains("REMOVE_DOC_TEMPLATES") && oDsInput.Tables["REMOVE_DOC_TEMPLATES"] != null && oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count > 0)
                    {
                        sMandatoryKey = "PROCESS_ID,TEMPLATE_ID";     //  Primary key can also be mandatory, but need not be.
                    }
                    bSuccessRemove = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref allMessages, ref oDsInput, sTableName, sPrimaryKey, sMandatoryKey);

                    // Example: valid INPUT_MAIN, valid add rows and a remove row missing
                    // TEMPLATE_ID give true, true, false, so retCode stays Failure while the
                    // messages for all three tables are kept.
                    if ((bSuccessMain == true) && (bSuccessAdd == true) && (bSuccessRemove == true))
                    {
                        retCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    // Fewer than three tables is reported as a missing input DataSet, the same
                    // message used for null.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), type: CEnumerator.MessageType.Error);   //  Input DataSet to the method is not supplied.
                }

                #endregion "Validate DataSet according to schema"
            }
            catch (Exception ex)
            {
                valueList = new List<string>();
                valueList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, valueList), type: CEnumerator.MessageType.Error);   //  An error occurred on the server.
            }
            finally
            {
                #region "Cleanup"

                // As in ValidateDataCompleteProject, the collected table messages reach moBaton
                // only here, on every exit path.
                if (allMessages != null && allMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(allMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                allMessages = null;
                sPrimaryKey = null;
                valueList = null;

                #endregion "Cleanup"
            }
            return retCode;
        }


    }
}
