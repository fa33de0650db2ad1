/*
 * Runs add, update and remove operations on configurable master records, driven by a DataSet whose
 * INPUT_MAIN table holds one row per process. ManageSingleProcess loops over those rows. For each
 * row it builds a per-process detail set through CTools and hands it to ManageMasterOperation,
 * which switches to AddMaster, UpdateMaster or RemoveMaster. AddMaster reads the master's table
 * name and property rows from the database and builds one insert parameter per property from the
 * input, a generated key or a default. It then executes the insert and writes the key back as
 * NEW_OBJECT_ID. Problems are recorded as messages on the shared moBaton, and most methods catch
 * exceptions and turn them into messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Shared context that every helper here (CDiagnostics, CTools, CDBManager, CUtility)
        /// receives by ref. It carries the token, the login, server and user ids, the message list
        /// with its process id and status, and the audit change list, so all methods read and write
        /// the same state through it.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// Leaves moBaton null. The methods below dereference it (for example moBaton.msToken and
        /// moBaton.Messages), so they depend on the baton-taking constructor.
        /// </summary>
        public CMaster()
        {

        }
        /// <summary>
        /// Keeps the caller's baton in the field. Every helper created later is built from this
        /// same field.
        /// </summary>
        public CMaster(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #region "ManageSingleProcess"
        /// <summary>
        /// Treats each INPUT_MAIN row of roDsInput as a separate process, all run with the same
        /// master id and operation. The response holds the baton token, the new object ids for Add
        /// and the process details filled by CTools.ExitHandler. roDsInput is changed in place: for
        /// Add it gains a NEW_OBJECT_ID column. iOperationId is cast to the operations enum, so
        /// values outside Add, Update and Remove reach the dispatcher's default case.
        /// </summary>
        public MasterDataResponse ManageSingleProcess(ref DataSet roDsInput, int iMasterId, int iOperationId)
        {
            string sInput = string.Empty;
            string sLegalEntityId = string.Empty;
            string sCultureInfo = string.Empty;
            string sWorkFlowProcessTemplate = string.Empty;
            CMessage oMessage;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode eExitCode = CEnumerator.ReturnCode.None;
            List<ProcessDetail> oProcesses = new List<ProcessDetail>();
            int iInitialProcessCount = 0;
            int iProcessId = 0;
            DataSet oDsDetailInput;
            MasterDataResponse oExitResult = new MasterDataResponse();
            try
            {
                #region "Diagnosis Request"
                // Paired with the METHOD_END call in finally, so the end marker is written on the
                // success path, the invalid-input path and the exception path alike.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                #endregion
                #region "SetResponse"
                // The token is set before any work, so it is in the response even when the input
                // is rejected or an exception is caught.
                oExitResult.Token = moBaton.msToken;
                #endregion
                // The input needs a dataset with an INPUT_MAIN table that has at least one row and
                // a PROCESS_ID column. Anything else goes to the else branch, which records an
                // invalid-input error with process id still 0.
                if (roDsInput != null && roDsInput.Tables.Contains("INPUT_MAIN") && roDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    #region "Declaration"
                    oTools = new CTools(ref moBaton);
                    // The row count is taken once before the loop, so a column added to INPUT_MAIN
                    // during the loop does not affect the iteration.
                    iInitialProcessCount = roDsInput.Tables["INPUT_MAIN"].Rows.Count;
                    #endregion
                    for (int iIndex = 0; iIndex < iInitialProcessCount; iIndex++)
                    {
                        oDsDetailInput = new DataSet();
                        #region "Parse process id"
                        // TryParse sets iProcessId to 0 when PROCESS_ID is empty or not an integer
                        // (for example "abc"), so that row still runs, under process id 0.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[iIndex]["PROCESS_ID"].ToString(), out iProcessId);
                        // Set before the operation runs, so every message added while this row is
                        // processed is tied to its process id.
                        moBaton.Messages.ProcessId = iProcessId;
                        #endregion
                        #region "Get detail input"
                        // The detail set returned here is what the operation reads and, for Add,
                        // where NEW_OBJECT_ID is written. The code reads the new id from its
                        // INPUT_MAIN row 0.
                        oDsDetailInput = oTools.GetSingleProcessInputData<DataSet>(Convert.ToInt64(iProcessId), roDsInput, true);
                        #endregion
                        #region "Start Process"
                        // The detail set is passed by ref, so the caller sees any column the
                        // operation adds to it, such as NEW_OBJECT_ID from AddMaster.
                        eExitCode = ManageMasterOperation((CEnumerator.Masters.Operations)iOperationId, iMasterId, ref oDsDetailInput);
                        #endregion
                        #region "Validate exit code"
                        if (eExitCode == CEnumerator.ReturnCode.Success)
                        {
                            // Per-row status. It is overwritten for each row and again after the
                            // loop.
                            moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.OwnerSuccess);
                            #region "Get Object Id"
                            // Only Add yields a new object id. Update and Remove leave ObjectInfo
                            // untouched, so it stays null in their responses.
                            if (iOperationId == (int)CEnumerator.Masters.Operations.Add)
                            {
                                // The column is added at most once. Later rows find it and only
                                // set their own cell.
                                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_OBJECT_ID"))
                                {
                                    roDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_OBJECT_ID", typeof(int));
                                }
                                // The new id is written to row iIndex of the outer INPUT_MAIN,
                                // the row of the process that produced it.
                                roDsInput.Tables["INPUT_MAIN"].Rows[iIndex]["NEW_OBJECT_ID"] = oDsDetailInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"];
                                // Created lazily, so ObjectInfo stays null unless at least one Add
                                // row reaches this point.
                                if (oExitResult.ObjectInfo == null)
                                {
                                    oExitResult.ObjectInfo = new List<ObjectInfo>();
                                }
                                // AddMaster stores iKeyId in the detail row before returning
                                // Success, so the value here is an integer. It is read back
                                // through its string form.
                                oExitResult.ObjectInfo.Add(new ObjectInfo
                                {
                                    ObjectId = Convert.ToInt32(oDsDetailInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"].ToString()),
                                    ProcessId = iProcessId
                                });
                            }
                            #endregion
                        }
                        else if (eExitCode == CEnumerator.ReturnCode.Failure)
                        {
                            // For Add, the id found in the detail set is still recorded in the
                            // response and input on this path, as in the success branch.
                            moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.OwnerFailure);
                            #region "Get Object Id"
                            if (iOperationId == (int)CEnumerator.Masters.Operations.Add)
                            {
                                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_OBJECT_ID"))
                                {
                                    roDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_OBJECT_ID", typeof(int));
                                }
                                roDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"] = oDsDetailInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"];
                                if (oExitResult.ObjectInfo == null)
                                {
                                    oExitResult.ObjectInfo = new List<ObjectInfo>();
                                }
                                oExitResult.ObjectInfo.Add(new ObjectInfo
                                {
                                    ObjectId = Convert.ToInt32(oDsDetailInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"].ToString()),
                                    ProcessId = iProcessId
                                });
                            }
                            #endregion
                        }
                        else if (eExitCode == CEnumerator.ReturnCode.None)
                        {
                            // In the shown paths, None comes back for an unknown operation and for
                            // every early exit or caught exception in AddMaster. All of these mark
                            // the row as Error.
                            moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Error);
                        }
                        #endregion
                    }
                    // Only the last row's exit code sets the final status. If rows 1 and 2 fail
                    // and row 3 succeeds, the status is OwnerSuccess; if the last row returns
                    // anything but Success, it is Error.
                    if (eExitCode == CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.OwnerSuccess);
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Error);
                    }
                }
                else
                {
                    // iProcessId is still 0 here because no row was parsed.
                    moBaton.Messages.ProcessId = iProcessId;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Error);
                    // Records the master id against the MASTER metric table, so the error can be
                    // traced to the master even though no process ran.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                    (int)CEnumerator.MasterType.MASTER_INVALID_INPUT_XML_FORMAT), string.Empty,
                    Convert.ToInt32(CEnumerator.MetricPrimaryTable.MASTER), iMasterId, string.Empty,
                    Convert.ToInt32(CEnumerator.MessageOriginatingSource.BL), null, CEnumerator.MessageType.ERROR);
                }
            }
            catch (Exception oEx)
            {
                // An exception from any row ends the whole loop. The raw exception text becomes
                // the message, not a catalogued message.
                oMessage = new CMessage(oEx.Message);
                moBaton.Messages.Add(oMessage, string.Empty, 
                    Convert.ToInt32(CEnumerator.MetricPrimaryTable.MASTER), iMasterId, string.Empty, 
                    Convert.ToInt32(CEnumerator.MessageOriginatingSource.BL), null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Runs on every path, including after the early invalid-input branch and after
                // exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
                oTools = null;
                oDsDetailInput = null;
                #region "SetResponse"
                // A new CTools is built because oTools was cleared just above. Both it and
                // CUtility share the same baton.
                oTools = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                // ManageScheduledProcess runs before ExitHandler, so the process details are
                // gathered after it.
                oUtility.ManageScheduledProcess(false);
                // ExitHandler fills oProcesses through the ref parameter. The filled list is then
                // placed in the response.
                oTools.ExitHandler(null, ref oProcesses);
                oExitResult.ProcessDetails = oProcesses;
                // Only the local reference is dropped; the response still holds the list.
                oProcesses = null;
                #endregion
            }
            return oExitResult;
        }
        #endregion

        #region "ManageMasterOperation"
        /// <summary>
        /// Sends one process's detail set to the add, update or remove routine and returns that
        /// routine's code. An unknown operation returns None without adding a message. An exception
        /// from a routine is logged here as ENTITY_OPERATION_FAILED and also leaves None.
        /// </summary>
        private CEnumerator.ReturnCode ManageMasterOperation(CEnumerator.Masters.Operations eOperations, int iMasterId, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eExitCode = CEnumerator.ReturnCode.None;
            List<string> oParam = null;
            try
            {
                #region "Diagnosis Request"
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                #endregion

                switch (eOperations)
                {
                    #region "ADD"
                    case CEnumerator.Masters.Operations.Add:
                        eExitCode = AddMaster(iMasterId, ref oDsInput);
                        break;
                    #endregion
                    #region "UPDATE"
                    case CEnumerator.Masters.Operations.Update:
                        eExitCode = UpdateMaster(iMasterId, ref oDsInput);
                        break;
                    #endregion
                    #region "REMOVE"
                    case CEnumerator.Masters.Operations.Remove:
                        eExitCode = RemoveMaster(iMasterId, ref oDsInput);
                        break;
                    #endregion
                    // Unrecognised operation values end here. eExitCode stays None, which the
                    // caller turns into Error status.
                    default:
                        break;
                }
            }
            catch (Exception oEx)
            {
                // The exception text is the single substitution parameter of the catalogued
                // failure message.
                oParam = new List<string>();
                oParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                    CEnumerator.Modules.MASTER,
                    (int)CEnumerator.MasterType.ENTITY_OPERATION_FAILED, oParam, 1),
                    string.Empty, -1, -1, string.Empty, 1, null,
                    CEnumerator.MessageType.ERROR);
            }
            finally
            {
                #region "Diagnosis Request"
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                #endregion
                oDiag = null;
                oParam = null;
            }
            return eExitCode;
        }
        #endregion

        #region "AddMaster"
        /// <summary>
        /// Inserts one record for master iMasterID from row 0 of INPUT_MAIN and writes its key into
        /// that row's NEW_OBJECT_ID. It returns Success only after the insert and both logging
        /// steps finish. Every early exit adds an error message and returns None. Only row 0 is
        /// read, which matches the per-process detail set ManageSingleProcess passes in.
        /// </summary>
        private CEnumerator.ReturnCode AddMaster(int iMasterID, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode eExitCode = CEnumerator.ReturnCode.None;

            CDBManager oDBManager = null;

            DataSet oDsMasterDetail = null;
            DataSet oDsParameter = null;
            DataSet oDsInserted = null;

            List<string> oParam = null;
            List<string> sKeys = null;
            List<string> sValues = null;
            List<string> sAuditLogMessage = null;

            int iDataType = -1;
            // If no property is flagged as primary key, iKeyId stays -1, and that -1 is what gets
            // written as NEW_OBJECT_ID.
            int iKeyId = -1;
            int iDefaultOnOperation = -1;

            string sTableName = string.Empty;
            string sFieldName = string.Empty;
            string sDefaultValue = string.Empty;
            string sFinalChanges = string.Empty;

            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                // This guard does not require PROCESS_ID, unlike the guard in the validation
                // methods.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                        (int)CEnumerator.MasterType.MASTER_INVALID_INPUT_XML_FORMAT),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                // Any result other than Success from ValidateAddMaster stops the insert.
                if (ValidateAddMaster(iMasterID, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eExitCode;
                }

                #region "Get Master Properties"

                // Both lookups run in one GetData call. The code expects table 0 to hold the
                // master details (TABLE_NAME) and table 1 to hold the property rows.
                sKeys = new List<string>();
                sValues = new List<string>();

                // One sValues list feeds both queries. GetSQL returns each SQL string right away,
                // so the details query is built from [masterId] and the property query from
                // [masterId, language-specific property column].
                sValues.Add(iMasterID.ToString());

                sKeys.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER,
                                (int)CEnumerator.Masters.Queries.GetMasterDetailsById,
                                sValues));

                // The column name depends on the language, so property names come back in the
                // baton's language.
                sValues.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                sKeys.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER,
                                (int)CEnumerator.Masters.Queries.GetMasterPropertyById,
                                sValues));

                oDBManager = new CDBManager(ref moBaton);
                oDsMasterDetail = new DataSet();
                oDsMasterDetail = oDBManager.GetData(sKeys, false);

                // Both result tables must exist and be non-empty. A master with no property rows
                // is reported as not configured, and no insert is attempted.
                if (oDsMasterDetail == null || oDsMasterDetail.Tables.Count < 2 ||
                    oDsMasterDetail.Tables[0].Rows.Count < 1 || oDsMasterDetail.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                (int)CEnumerator.MasterType.MASTER_DETAILS_NOT_CONFIGURED), string.Empty, -1, -1, string.Empty, 1,
                                null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }

                // The insert target is the TABLE_NAME in the first row of the master details.
                sTableName = oDsMasterDetail.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                #endregion

                #region "Build Insert Query Parameter"
                // MakeParm adds to this dataset by ref, one parameter per field that gets a value.
                oDsParameter = new DataSet();

                // Each property row adds at most one parameter, in this order of priority: a
                // generated key, then the input value, then a default. A non-key field that is
                // missing from the input and has no default is left out of the insert.
                for (int iCtrRow = 0; iCtrRow < oDsMasterDetail.Tables[1].Rows.Count; iCtrRow++)
                {
                    // TryParse sets iDataType to 0 when DATA_TYPE is not numeric. The value is
                    // later cast to the DataTypes enum without a range check.
                    int.TryParse(oDsMasterDetail.Tables[1].Rows[iCtrRow]["DATA_TYPE"].ToString(), out iDataType);

                    sFieldName = oDsMasterDetail.Tables[1].Rows[iCtrRow]["FIELD_NAME"].ToString();

                    sDefaultValue = oDsMasterDetail.Tables[1].Rows[iCtrRow]["DEFAULT_VALUE"].ToString();

                    // A non-numeric DEFAULT_ON_OPERATION parses to 0, which matches neither 1 nor
                    // 3, so that field's default is not applied.
                    int.TryParse(oDsMasterDetail.Tables[1].Rows[iCtrRow]["DEFAULT_ON_OPERATION"].ToString(), out iDefaultOnOperation);

                    #region "Validate key id"

                    // The key flag is compared to the string "1", so other truthy forms do not
                    // count. A key field absent from the input gets its value from GetNextId and
                    // is always sent as NUMBER, whatever its DATA_TYPE. Example: key field ID not
                    // in INPUT_MAIN and GetNextId returns 42; then the parameter is ID = 42 and
                    // NEW_OBJECT_ID becomes 42.
                    if (oDsMasterDetail.Tables[1].Rows[iCtrRow]["IS_PRIMARY_KEY"].ToString().Equals("1") && !oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sFieldName))
                    {
                        #region "Get Key Id"
                        iKeyId = GetNextId(iMasterID);
                        #endregion
                        CSQLManager.MakeParm(ref oDsParameter, sFieldName,
                                            CEnumerator.DBManager.DataTypes.NUMBER,
                                            iKeyId.ToString(),
                                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }
                    #endregion
                    #region "Pick column value from the input file"
                    else if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sFieldName))
                    {
                        // A supplied key is parsed into iKeyId. A non-integer key text still goes
                        // into the insert as text, but iKeyId becomes 0.
                        if (oDsMasterDetail.Tables[1].Rows[iCtrRow]["IS_PRIMARY_KEY"].ToString().Equals("1"))
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString(), out iKeyId);
                        }
                        // The cell is sent as text with the configured data type. A DBNull cell
                        // becomes an empty string, because DBNull's ToString is empty.
                        CSQLManager.MakeParm(ref oDsParameter, sFieldName,
                                                (CEnumerator.DBManager.DataTypes)iDataType,
                                                oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString(),
                                                CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    }
                    #endregion
                    #region "Check for default value"
                    else if (sDefaultValue.Trim().Length > 0)
                    {
                        #region "On Create"
                        // Only DEFAULT_ON_OPERATION values 1 and 3 apply a default in this add
                        // path. Defaults that are blank after trimming were already skipped by the
                        // enclosing condition.
                        if (iDefaultOnOperation == 3 || iDefaultOnOperation == 1)
                        {
                            // Placeholder tokens are replaced by session values; other default
                            // texts are used as written.
                            CSQLManager.MakeParm(ref oDsParameter, sFieldName,
                                (CEnumerator.DBManager.DataTypes)iDataType,
                                InterpretValue(sDefaultValue),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        #endregion
                    }
                    #endregion

                }
                #endregion

                #region "Execute Query"
                // The read queries are replaced by a single statement built from the target table
                // and the accumulated parameters.
                sKeys = new List<string>();
                sKeys.Add(CSQLManager.GetSQL(sTableName, oDsParameter));

                // When the insert does not return Success, an INSERT_FAILURE message from the
                // COMMON module is added and None is returned. NEW_OBJECT_ID is not written on
                // this path.
                if (oDBManager.ExecuteSQL(sKeys) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,
                        (int)CEnumerator.CommonType.INSERT_FAILURE), string.Empty, -1, -1, 
                        string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                // Column added only if absent, so a detail set that already carries NEW_OBJECT_ID
                // keeps its column and only the value changes.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_OBJECT_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_OBJECT_ID", typeof(int));
                }
                // If the key came from the input rather than GetNextId, iKeyId holds the value
                // read from the input.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_OBJECT_ID"] = iKeyId;
                #endregion

                #region "Log Creation Activity"
                // The audit entry is a single message key, passed to ManageLog with the input,
                // oDsInserted and the master detail set.
                sAuditLogMessage = new List<string>();
                sAuditLogMessage.Add("sAddMasterSuccess");
                ManageLog(oDsInput, oDsInserted, sAuditLogMessage, oDsMasterDetail);
                #endregion
                #region "Log changes"

                // The baton's audit fragments are joined with spaces, and one trailing semicolon
                // is dropped. Example: ["A=1;", "B=2;"] becomes "A=1; B=2;" and then "A=1; B=2".
                // An empty list gives "", so LogOperation is skipped.
                List<string> sAuditChange = moBaton.AuditChange;
                sFinalChanges = string.Join(" ", sAuditChange);
                if (sFinalChanges.EndsWith(";"))
                {
                    sFinalChanges = sFinalChanges.Remove(sFinalChanges.Length - 1, 1);
                }
                if (sFinalChanges.Length > 0)
                {
                    LogOperation(CEnumerator.Masters.Operations.Add, iMasterID, iKeyId, sFinalChanges);
                }
                #endregion

                // Success is set only after both logging steps. An exception thrown while logging
                // is caught below and the method returns None, even though the insert has already
                // run.
                eExitCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {

                oParam = new List<string>();
                oParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                    (int)CEnumerator.MasterType.ENTITY_OPERATION_FAILED, oParam, 1),
                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
                oDBManager = null;
                sValues = null;
                oTools = null;
                oParam = null;
            }
            return eExitCode;
        }
        #endregion

        #region "InterpretValue"
        /// <summary>
        /// Maps five exact placeholder tokens to the login name, current date-time, current date,
        /// server id or user id from the baton. The match is exact and case-sensitive, so a token
        /// with extra spaces or different case is returned unchanged as a literal. The method has
        /// no catch, so an exception from GetDate reaches the caller's handler.
        /// </summary>
        private string InterpretValue(string sDefaultValue)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sValue = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                if (sDefaultValue == "_#WRENCH_TAG_START#_LOGIN_NAME_#WRENCH_TAG_END#_")
                {
                    sValue = moBaton.msLoginName;
                }
                else if (sDefaultValue == "_#WRENCH_TAG_START#_DATETIME_#WRENCH_TAG_END#_")
                {
                    // Seconds accuracy for the date-time token, against Date accuracy for the
                    // date-only token below. Both use no custom format.
                    sValue = oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.NULL);
                }
                else if (sDefaultValue == "_#WRENCH_TAG_START#_DATE_#WRENCH_TAG_END#_")
                {
                    sValue = oTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.NULL);
                }
                else if (sDefaultValue == "_#WRENCH_TAG_START#_SERVER_ID_#WRENCH_TAG_END#_")
                {
                    sValue = moBaton.iServerId.ToString();
                }
                else if (sDefaultValue == "_#WRENCH_TAG_START#_USER_ID_#WRENCH_TAG_END#_")
                {
                    sValue = moBaton.iUserId.ToString();
                }
                else
                {
                    sValue = sDefaultValue;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
                oTools = null;
            }
            return sValue;
        }
        #endregion

        #region "TypeConvertion"
        /// <summary>
        /// Returns the value as text, wrapped in single quotes for codes 1 (Date) and 3 (List).
        /// Codes 0, 2, 4, 5 and 6 return the plain string, and any other code returns an empty
        /// string. Example: (3, "Red") gives "'Red'" and (5, "Red") gives "Red". A null oObjects
        /// throws for codes 0 to 6; the method has no catch, so the exception reaches the caller.
        /// </summary>
        public string TypeConvertion(int iDataType, object oObjects)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sValue = string.Empty;
            string sDate = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                switch (iDataType)
                {
                    #region "Number"
                    case 0:     //Number
                        sValue = oObjects.ToString();
                        break;
                    #endregion
                    #region "Date"
                    case 1:     //Date
                        sValue = "'" + oObjects.ToString() + "'";
                        break;
                    #endregion
                    case 2:     //Radio Button
                        sValue = oObjects.ToString();
                        break;
                    case 3:     //List
                        sValue = "'" + oObjects.ToString() + "'";
                        break;
                    #region "CheckBox"
                    case 4:     //CheckBox
                        sValue = oObjects.ToString();
                        break;
                    #endregion
                    #region "String"
                    case 5:     //String
                        sValue = oObjects.ToString();
                        break;
                    #endregion
                    #region "Text"
                    case 6:     //Text
                        sValue = oObjects.ToString();
                        break;
                        #endregion
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
            }
            return sValue;
        }
        #endregion

        #region "ValidateDataAddMaster"
        /// <summary>
        /// Checks that every property flagged IS_MANDATORY=1 for the master is present and
        /// non-blank in row 0 of INPUT_MAIN. It returns Success only when all of them pass. Each
        /// failing field adds its own VALIDATION_FIELD_MANDATORY message, named by PROPERTY_NAME,
        /// so one call reports every gap instead of stopping at the first.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataAddMaster(int iMasterId, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eExitCode = CEnumerator.ReturnCode.None;
            List<string> oParam = null;
            List<string> sParam = null;
            string sDbQuery = string.Empty;
            CDBManager oDBManager = null;
            DataSet oDsMasterProperties = null;

            int iProcessId = -1;
            DataRow[] oRows = null;
            bool bDataValid = true;

            CTools oTools = new CTools(ref moBaton);

            try
            {
                #region "Diagnosis Request"
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                #endregion

                #region "Validate Input DataSet"
                // Unlike the guard in AddMaster, this one also requires a PROCESS_ID column,
                // because the process id is checked below.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 ||
                    !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                        (int)CEnumerator.MasterType.MASTER_INVALID_INPUT_XML_FORMAT),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                #region "Get Master Properties"
                // A master id of 0 or less is rejected before any query, with
                // MASTER_INVALID_MASTER_ID.
                if (iMasterId > 0)
                {
                    sParam = new List<string>();
                    sParam.Add(iMasterId.ToString());
                    sParam.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                    sDbQuery = CSQLManager.GetSQL(CEnumerator.Modules.MASTER,
                            (int)CEnumerator.Masters.Queries.GetMasterPropertyById, sParam);
                    oDsMasterProperties = new DataSet();
                    // This overload takes one SQL string, so only the property rows are fetched
                    // and they arrive as table 0.
                    oDsMasterProperties = oDBManager.GetData(sDbQuery, false);
                    // If the master has no property rows, all checks are skipped and bDataValid
                    // stays true, so the method returns Success.
                    if (oDsMasterProperties != null && oDsMasterProperties.Tables.Count > 0 && oDsMasterProperties.Tables[0].Rows.Count > 0)
                    {
                        // A PROCESS_ID that is empty, not an integer or 0 or less ends validation
                        // with INVALID_PROCESS_ID and returns None.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                        if (iProcessId > 0)
                        {
                            #region "Validate Mandatory Field"
                            // DataTable.Select filters the property rows in memory; only rows with
                            // IS_MANDATORY equal to 1 are checked.
                            oRows = oDsMasterProperties.Tables[0].Select("IS_MANDATORY=1");
                            if (oRows != null && oRows.Length > 0)
                            {
                                for (int iCtrRow = 0; iCtrRow < oRows.Length; iCtrRow++)
                                {
                                    // A field counts as blank when its column is missing or its
                                    // trimmed text is empty. A DBNull cell counts as blank because
                                    // its ToString is empty.
                                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains(oRows[iCtrRow]["FIELD_NAME"].ToString()) ||
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0][oRows[iCtrRow]["FIELD_NAME"].ToString()].ToString().Trim().Length == 0)
                                    {
                                        oParam = new List<string>();
                                        oParam.Add(oRows[iCtrRow]["PROPERTY_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                            CEnumerator.Modules.MASTER,
                                            (int)CEnumerator.MasterType.VALIDATION_FIELD_MANDATORY, oParam, 1),
                                            string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                                        bDataValid = false;
                                    }
                                }

                            }
                            #endregion
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                (int)CEnumerator.MasterType.INVALID_PROCESS_ID),
                                string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                            return eExitCode;
                        }

                    }
                    // Any failed field makes the result None. The messages added above explain
                    // which fields failed.
                    if (bDataValid)
                    {
                        eExitCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        eExitCode = CEnumerator.ReturnCode.None;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                (int)CEnumerator.MasterType.MASTER_INVALID_MASTER_ID),
                                string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                #endregion
            }
            catch (Exception oEx)
            {
                oParam = new List<string>();
                oParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (CEnumerator.Modules.MASTER,
                    (int)CEnumerator.MasterType.ENTITY_OPERATION_FAILED, oParam, 1),
                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
                oDBManager = null;
                sParam = null;
                oParam = null;
                oTools = null;
            }
            return eExitCode;
        }
        #endregion

        #region "ValidateDataUpdateMaster"
        /// <summary>
        /// Follows the same flow as the add check, but selects rows that are mandatory or primary
        /// key and treats them differently. A key field must be present and non-blank. A non-key
        /// mandatory field fails only when its column is present but blank. Example: mandatory NAME
        /// absent from the input passes, while NAME given as "  " fails with
        /// VALIDATION_FIELD_EMPTY.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataUpdateMaster(int iMasterId, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eExitCode = CEnumerator.ReturnCode.None;
            List<string> oParam = null;
            List<string> sParam = null;
            string sDbQuery = string.Empty;
            CDBManager oDBManager = null;
            DataSet oDsMasterProperties = null;
            int iProcessId = -1;
            DataRow[] oRows = null;
            bool bDataValid = true;
            int iPrimaryKey = -1;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                #region "Diagnosis Request"
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);
                #endregion

                #region "Validate Input DataSet"
                // The same input-shape guard as the add check, with PROCESS_ID required.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 ||
                    !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.MASTER, (int)CEnumerator.MasterType.MASTER_INVALID_INPUT_XML_FORMAT),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                #region "Get Master Properties"
                if (iMasterId > 0)
                {
                    sParam = new List<string>();
                    sParam.Add(iMasterId.ToString());
                    sParam.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                    sDbQuery = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.Queries.GetMasterPropertyById, sParam);
                    oDsMasterProperties = new DataSet();
                    oDsMasterProperties = oDBManager.GetData(sDbQuery, false);
                    // With no property rows the checks are skipped and the result is Success, as
                    // in the add check.
                    if (oDsMasterProperties != null && oDsMasterProperties.Tables.Count > 0 && oDsMasterProperties.Tables[0].Rows.Count > 0)
                    {
                        // An unparsable or non-positive PROCESS_ID ends validation with
                        // INVALID_PROCESS_ID.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                        if (iProcessId > 0)
                        {
                            #region "Validate Mandatory Field"
                            // The OR filter brings in key rows even when they are not flagged
                            // mandatory, so the key is always checked.
                            oRows = oDsMasterProperties.Tables[0].Select("IS_MANDATORY=1 OR IS_PRIMARY_KEY=1");
                            if (oRows != null && oRows.Length > 0)
                            {
                                for (int iCtrRow = 0; iCtrRow < oRows.Length; iCtrRow++)
                                {
                                    // iPrimaryKey is set again on every row. A non-numeric flag
                                    // parses to 0, and the row is treated as a non-key field.
                                    int.TryParse(oRows[iCtrRow]["IS_PRIMARY_KEY"].ToString(), out iPrimaryKey);
                                    if (iPrimaryKey == 1)
                                    {
                                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains(oRows[iCtrRow]["FIELD_NAME"].ToString()) ||
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0][oRows[iCtrRow]["FIELD_NAME"].ToString()].ToString().Trim().Length == 0)
                                        {
                                            // A missing or blank key reports
                                            // VALIDATION_FIELD_MANDATORY, while a blank non-key
                                            // field below reports VALIDATION_FIELD_EMPTY.
                                            oParam = new List<string>();
                                            oParam.Add(oRows[iCtrRow]["PROPERTY_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.MASTER,
                                                (int)CEnumerator.MasterType.VALIDATION_FIELD_MANDATORY, oParam, 1),
                                                string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                                            bDataValid = false;
                                        }
                                    }
                                    else if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains(oRows[iCtrRow]["FIELD_NAME"].ToString())
                                        && oDsInput.Tables["INPUT_MAIN"].Rows[0][oRows[iCtrRow]["FIELD_NAME"].ToString()].ToString().Trim().Length == 0)
                                    {
                                        // Reached only when the column exists and its trimmed text
                                        // is empty. A column absent from the input is not an error
                                        // for non-key fields.
                                        oParam = new List<string>();
                                        oParam.Add(oRows[iCtrRow]["PROPERTY_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                            CEnumerator.Modules.MASTER,
                                            (int)CEnumerator.MasterType.VALIDATION_FIELD_EMPTY, oParam, 1),
                                            string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                                        bDataValid = false;
                                    }
                                }

                            }
                            #endregion
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.MASTER, (int)CEnumerator.MasterType.INVALID_PROCESS_ID),
                                string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                            return eExitCode;
                        }

                    }
                    // Any failed field makes the result None. Every failing field has already
                    // added its own message.
                    if (bDataValid)
                    {
                        eExitCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        eExitCode = CEnumerator.ReturnCode.None;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.MASTER, (int)CEnumerator.MasterType.MASTER_INVALID_MASTER_ID),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
                    return eExitCode;
                }
                #endregion
            }
            catch (Exception oEx)
            {
                // An exception during the query or the checks is logged with its text as the
                // parameter, and the method returns None.
                oParam = new List<string>();
                oParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                    CEnumerator.Modules.MASTER,
                    (int)CEnumerator.MasterType.ENTITY_OPERATION_FAILED, oParam, 1),
                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiag = null;
                oDBManager = null;
                sParam = null;
                oParam = null;
                oTools = null;
            }
            return eExitCode;
        }
        #endregion
    }
}
