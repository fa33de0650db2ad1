/*
 * Records a drive path log with its detail rows, and creates affectivity records for processes,
 * with one row per user-security entry and default status rows for each server. It also builds the
 * input schemas and validators for two operations. Callers fill a DataSet shaped by a GetSchema
 * method and pass it to the matching public method, which validates it first. Each method queues
 * SQL strings from CSQLManager.GetSQL and sends them in one ExecuteSQL call. All methods report
 * problems through moBaton.Messages, the message list they share, and wrap their work in diagnosis
 * Enter/Exit calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Writes one header statement and any number of detail statements, all under one new
        /// LOG_ID, and sends them in a single ExecuteSQL call. Only row 0 of INPUT_MAIN is read, so
        /// extra rows are ignored. Returns Good only when ExecuteSQL returns Good; every other path
        /// returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode WrenchDriveLogCreation(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDsSave = null;
            List<string> oDetails = null;
            List<string> oList = null;
            int nLogId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Short-circuit order matters: each test guards the next. For example, Rows.Count
                // is only read after the INPUT_MAIN table is known to exist.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
                    return eReturnCode;
                }
                // Any result other than Good stops here with Failed and no SQL built; this method
                // adds no message of its own on that path.
                if (ValidateWrenchDriveLogCreation(oDsInput) != CEnumerator.ReturnCode.Good)
                {
                    return eReturnCode;
                }

                // The new identifier links the header row to every detail row queued below.
                nLogId = GetNextId(CEnumerator.Utilities.Identifiers.WRENCH_DRIVE_PATH_LOG);
                oList = new List<string>();
                
                #region Save Drive Path Log
                // The header parameters come from row 0 of INPUT_MAIN. The PATH column is stored
                // as FOLDER_PATH, and the login name comes from moBaton rather than from the
                // input.
                oDsSave = new DataSet();
                CSQLManager.MakeParm(ref oDsSave, "LOG_ID", CEnumerator.DBManager.DataTypes.NUM, nLogId.ToString());
                CSQLManager.MakeParm(ref oDsSave, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUM, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                CSQLManager.MakeParm(ref oDsSave, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUM, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
                CSQLManager.MakeParm(ref oDsSave, "FOLDER_PATH", CEnumerator.DBManager.DataTypes.ALPHA, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PATH"].ToString());
                CSQLManager.MakeParm(ref oDsSave, "CONFIG_TYPE", CEnumerator.DBManager.DataTypes.NUM, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONFIG_TYPE"].ToString());
                CSQLManager.MakeParm(ref oDsSave, "CREATED_BY", CEnumerator.DBManager.DataTypes.ALPHA, moBaton.msLoginName.ToString());
                // The timestamp is taken at millisecond accuracy and passed as text.
                CSQLManager.MakeParm(ref oDsSave, "CREATED_ON", CEnumerator.DBManager.DataTypes.ALPHA, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond).ToString());


                // The header statement is queued first, so it comes before its detail rows in the
                // list given to ExecuteSQL.
                oList.Add(CSQLManager.GetSQL("WRENCH_DRIVE_PATH_LOG", oDsSave));
                // The detail table is optional. The DataTableCollection indexer returns null for a
                // missing name, so a missing table or an empty one simply queues no detail
                // statements.
                if (oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"] != null && oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows.Count; i++)
                    {
                        // A fresh parameter set is made for each row, so values from one detail
                        // row cannot carry into the next statement.
                        oDsSave = new DataSet();
                        CSQLManager.MakeParm(ref oDsSave, "LOG_ID", CEnumerator.DBManager.DataTypes.NUM, nLogId.ToString());
                        CSQLManager.MakeParm(ref oDsSave, "PATH_NODE_TYPE", CEnumerator.DBManager.DataTypes.NUM, oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows[i]["PATH_NODE_TYPE"].ToString());
                        CSQLManager.MakeParm(ref oDsSave, "PATH_NODE_FIELD_NAME", CEnumerator.DBManager.DataTypes.ALPHA, oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows[i]["PATH_NODE_FIELD_NAME"].ToString());
                        CSQLManager.MakeParm(ref oDsSave, "PATH_NODE_FIELD_VALUE", CEnumerator.DBManager.DataTypes.ALPHA, oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows[i]["PATH_NODE_FIELD_VALUE"].ToString());

                        oList.Add(CSQLManager.GetSQL("WRENCH_DRIVE_PATH_LOG_DET", oDsSave));
                    }
                }
                if (oList.Count > 0)
                {
                    // When ExecuteSQL does not return Good, the result stays Failed and no message
                    // is added here.
                    if (oDBManager.ExecuteSQL(oList) == CEnumerator.ReturnCode.Good)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Good;
                    }
                }

                #endregion
            }
            catch (Exception oException)
            {
                // Any exception becomes a BIZ_LOGIC failure message carrying the exception text,
                // and the method returns Failed.
                oDetails = new List<string>();
                oDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs on the early returns as well, so every Enter has a matching Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsSave = null;
                oTools = null;
                oDetails = null;
                oList = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds an empty DataSet with INPUT_MAIN (process, object, object type, server) and
        /// INPUT_USER_SECURITY (process, login, operation type). Callers fill these tables before
        /// calling CreateWindowsAffectivityFlag. There is no catch block, so an exception here
        /// propagates to the caller after the Exit diagnosis.
        /// </summary>
        public DataSet GetSchemaCreateWindowsAffectivityFlag()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsReturn = new DataSet();
            DataTable oDataTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUM);
                oDsReturn.Tables.Add(oDataTable);

                // Several security rows may share one PROCESS_ID. They are tied to their
                // INPUT_MAIN row by that value.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_USER_SECURITY";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.NUM);
                oDsReturn.Tables.Add(oDataTable);

                // With PROCESS_ID as the key, two INPUT_MAIN rows with the same process ID are
                // rejected when added.
                oDsReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDataTable = null;
            }
            return oDsReturn;
        }
        /// <summary>
        /// Checks both input tables through CTools.ValidateInputDataTable, which appends any
        /// problems to a local list. That list is copied to moBaton.Messages in the finally block.
        /// Returns Good only when both tables pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreateWindowsAffectivityFlag(DataSet oDsInput)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<CMessage> oMessages = null;
            List<string> oDetails = null;
            String sRows = String.Empty;
            String sColumns = String.Empty;
            String sKeys = String.Empty;
            bool flgInputMainTableDataValidations = false;
            bool flgInputUserSecurityTableDataValidations = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // Fewer than two tables adds a message but does not stop the checks. The
                    // result is still decided by the two table validations below.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36, null));
                    }
                    CTools oTools = new CTools(ref moBaton);
                    #region INPUT_MAIN Table data validations
                    sRows = "INPUT_MAIN";
                    sColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,SERVER_ID";
                    sKeys = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,SERVER_ID";
                    // sRows holds the table name. The same column list is passed as both required
                    // columns and keys.
                    flgInputMainTableDataValidations = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sRows, sColumns, sKeys);
                    #endregion
                    #region INPUT_USER_SECURITY Table data validations
                    sRows = "INPUT_USER_SECURITY";
                    sColumns = "PROCESS_ID,LOGIN_ID,OPERATION_TYPE";
                    sKeys = "PROCESS_ID,LOGIN_ID,OPERATION_TYPE";
                    flgInputUserSecurityTableDataValidations = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sRows, sColumns, sKeys);
                    #endregion
                    // Both table checks run before this test, so messages from both tables are
                    // collected even when the first one fails.
                    if (
                        flgInputMainTableDataValidations
                         )
                    {
                        if (
                            flgInputUserSecurityTableDataValidations
                            )
                        {
                            eReturnCode = CEnumerator.ReturnCode.Good;
                        }
                    }
                }
                else
                {
                    // A null input is reported under the UTILITY module, unlike the BIZ_LOGIC
                    // message used for exceptions.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
                }
            }
            catch (Exception oException)
            {
                oDetails = new List<string>();
                oDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs after a normal finish or an exception, so messages collected before a
                // failure still reach moBaton.
                if (
                    oMessages != null
                    &&
                    oMessages.Count > 0
                    )
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oMessages = null;
                oDetails = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// For each INPUT_MAIN row, takes a new WS_ID and writes it back into that row; oDsInput is
        /// passed by ref, so the caller sees these IDs. The method then queues one affectivity
        /// statement per user-security row of that process and one status statement per server from
        /// the status query. All statements go to ExecuteSQL in one call after the loop.
        /// </summary>
        public CEnumerator.ReturnCode CreateWindowsAffectivityFlag(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CDBManager oDBManager;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> oDetails;
            DataSet oDsSQLConditions;
            DataSet oDsInputIndividual;
            DataSet oDsStatus = new DataSet();
            int nProcessID = -1;
            int nServerID = -1;
            int nWSId = -1;
            int nObjectType = -1;
            int nObjectID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                // This check looks at the first table by position, not by name. The named tables
                // are checked by the validation that follows.
                if (
                    oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1
                    )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                    return eReturnCode;
                }
                if (ValidateDataCreateWindowsAffectivityFlag(oDsInput) != CEnumerator.ReturnCode.Good)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                    return eReturnCode;
                }

                #region WRENCH_DRIVE_STATUS servers fetch
                oDsStatus = new DataSet();

                oDetails = new List<string>();
                // Fetches the server list used to seed default status rows. The same list is
                // reused for every process.
                oDetails.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_DRIVE, 55));
                oDsStatus = oDBManager.GetData(oDetails, false);

                // With no servers returned, the method reports Good without generating IDs, adding
                // WS_ID or writing anything.
                if (
                    oDsStatus == null || oDsStatus.Tables.Count < 1 || oDsStatus.Tables[0].Rows.Count < 1
                    )
                {
                    eReturnCode = CEnumerator.ReturnCode.Good;
                    return eReturnCode;
                }
                #endregion
                // Adds WS_ID only when it is missing, so a caller may supply the column already.
                // Any existing values are overwritten in the loop.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("WS_ID") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("WS_ID", typeof(int));
                }
                oDetails = new List<string>();
                // Rows are processed in table order. Each row draws its own WS_ID, so N rows
                // consume N identifiers.
                for (int Counter = 0; Counter < oDsInput.Tables["INPUT_MAIN"].Rows.Count; Counter++)
                {
                    // The int.TryParse results are not checked. Text that does not parse gives 0,
                    // so "abc" would look up process 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[Counter]["PROCESS_ID"].ToString(), out nProcessID);
                    // Gets the rows for this process ID from both input tables. Row 0 of the
                    // INPUT_MAIN result supplies server, object and object type.
                    oDsInputIndividual = oTools.GetSingleProcessInputData<DataSet>(nProcessID, oDsInput);
                    int.TryParse(oDsInputIndividual.Tables["INPUT_MAIN"].Rows[0]["SERVER_ID"].ToString(), out nServerID);
                    int.TryParse(oDsInputIndividual.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out nObjectID);
                    int.TryParse(oDsInputIndividual.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out nObjectType);

                    // Generate fresh ID for Flag
                    nWSId = GetNextId(CEnumerator.Utilities.Identifiers.WRENCH_DRIVE_AFFECTIVITY_ID);

                    // Copy the flag Id into WS_ID of the Input Main Data.
                    oDsInput.Tables["INPUT_MAIN"].Rows[Counter]["WS_ID"] = nWSId;

                    // Loop Thru the individual user security data in input and get insert SQL
                    for (int Ctr2 = 0; Ctr2 < oDsInputIndividual.Tables["INPUT_USER_SECURITY"].Rows.Count; Ctr2++)
                    {
                        // Each statement gets a new parameter set. The same variable is reused for
                        // the status statements below.
                        oDsSQLConditions = new DataSet();
                        CSQLManager.MakeParm(ref oDsSQLConditions, "WS_ID", CEnumerator.DBManager.DataTypes.NUM, nWSId.ToString());
                        CSQLManager.MakeParm(ref oDsSQLConditions, "OBJECT_ID", CEnumerator.DBManager.DataTypes.ALPHA, nObjectID.ToString());
                        CSQLManager.MakeParm(ref oDsSQLConditions, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUM, nObjectType.ToString());
                        CSQLManager.MakeParm(ref oDsSQLConditions, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUM, nServerID.ToString());
                        // LOGIN_ID and OPERATION_TYPE from the security row are stored as the
                        // LOGIN_ID and OPERATION_ID parameters.
                        CSQLManager.MakeParm(ref oDsSQLConditions, "LOGIN_ID", CEnumerator.DBManager.DataTypes.ALPHA, oDsInputIndividual.Tables["INPUT_USER_SECURITY"].Rows[Ctr2]["LOGIN_ID"].ToString());
                        CSQLManager.MakeParm(ref oDsSQLConditions, "OPERATION_ID", CEnumerator.DBManager.DataTypes.ALPHA, oDsInputIndividual.Tables["INPUT_USER_SECURITY"].Rows[Ctr2]["OPERATION_TYPE"].ToString());
                        // Each statement reads the clock again, so rows in one batch can carry
                        // different millisecond timestamps.
                        CSQLManager.MakeParm(ref oDsSQLConditions, "MODIFIED_DATE", CEnumerator.DBManager.DataTypes.STRING, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond));

                        // Statements are queued in order: each affectivity statement, with the
                        // first one followed by that process's status statements.
                        oDetails.Add(CSQLManager.GetSQL("WRENCH_DRIVE_AFFECTIVITY", oDsSQLConditions));

                        #region Create Default Status data for each server in server cluster
                        // One default status row is queued per cluster server, on the first
                        // user-security row only. With 2 logins and 3 servers, one process queues 2
                        // affectivity statements and 3 status statements, all under the same
                        // WS_ID.
                        for (int i = 0; Ctr2 == 0 && i < oDsStatus.Tables[0].Rows.Count; i++)
                        {
                            // Default status rows start with STATUS 0 and ATTEMPTS 0 for each
                            // server. A process with no security rows gets no status rows either.
                            oDsSQLConditions = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQLConditions, "WS_ID", CEnumerator.DBManager.DataTypes.NUM, nWSId.ToString());
                            CSQLManager.MakeParm(ref oDsSQLConditions, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUM, oDsStatus.Tables[0].Rows[i]["SERVER_ID"].ToString());
                            CSQLManager.MakeParm(ref oDsSQLConditions, "STATUS", CEnumerator.DBManager.DataTypes.NUM, "0");
                            CSQLManager.MakeParm(ref oDsSQLConditions, "ATTEMPTS ", CEnumerator.DBManager.DataTypes.NUM, "0");
                            CSQLManager.MakeParm(ref oDsSQLConditions, "REMARKS ", CEnumerator.DBManager.DataTypes.NUM, "");

                            oDetails.Add(CSQLManager.GetSQL("WRENCH_DRIVE_AFFECTIVITY_STATUS", oDsSQLConditions));
                        }
                        #endregion
                    }
                }
                // If no process has any security rows, the list stays empty. The result is then
                // Failed with no message added, although WS_ID values were already generated and
                // written into the input.
                if (oDetails.Count > 0)
                {
                    // Every queued statement for all processes goes in this one call. A result
                    // other than Good leaves Failed for the whole batch.
                    if (oDBManager.ExecuteSQL(oDetails) == CEnumerator.ReturnCode.Good)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Good;
                    }
                }
            }
            catch (Exception oException)
            {
                // The queued SQL list is replaced here by the exception text, so nothing from this
                // call is executed after an exception.
                oDetails = new List<string>();
                oDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                oDetails = null;
                oDBManager = null;
                oDsStatus = null;
                oDsSQLConditions = null;
                oDsInputIndividual = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds an empty DataSet with INPUT_DIRECTORY (process, directory path) and
        /// INPUT_USER_SECURITY (process, Windows user name, right, access type), linked by
        /// PROCESS_ID. Like the other schema method, it has no catch block, so exceptions reach the
        /// caller.
        /// </summary>
        public DataSet GetSchemaApplyWindowsSecurityToDirectory()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsReturn = new DataSet();
            DataTable oDataTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_DIRECTORY";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "DIRECTORY_PATH", CEnumerator.DBManager.DataTypes.ALPHA);
                oDsReturn.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_USER_SECURITY";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "WINDOWS_USER_NAME", CEnumerator.DBManager.DataTypes.ALPHA);
                oTools.AddInputDataColumn(ref oDataTable, "WINDOWS_RIGHT", CEnumerator.DBManager.DataTypes.NUM);
                oTools.AddInputDataColumn(ref oDataTable, "ACCESS_TYPE", CEnumerator.DBManager.DataTypes.NUM);
                oDsReturn.Tables.Add(oDataTable);

                // PROCESS_ID is the key, so each process can have only one directory row. It can
                // still have many security rows.
                oDsReturn.Tables["INPUT_DIRECTORY"].PrimaryKey = new DataColumn[] { oDsReturn.Tables["INPUT_DIRECTORY"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDataTable = null;
            }
            return oDsReturn;
        }
        /// <summary>
        /// Same pattern as ValidateDataCreateWindowsAffectivityFlag, applied to INPUT_DIRECTORY and
        /// the Windows-user form of INPUT_USER_SECURITY. Returns Good only when both tables pass,
        /// and passes all collected messages to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataApplyWindowsSecurityToDirectory(DataSet oDsInput)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<CMessage> oMessages = null;
            List<string> oDetails = null;
            String sRows = String.Empty;
            String sColumns = String.Empty;
            String sKeys = String.Empty;
            bool flgInputDirectoryTableDataValidations = false;
            bool flgInputUserSecurityTableDataValidations = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36, null));
                    }
                    CTools oTools = new CTools(ref moBaton);
                    #region INPUT_DIRECTORY Table data validations
                    sRows = "INPUT_DIRECTORY";
                    sColumns = "PROCESS_ID,DIRECTORY_PATH";
                    sKeys = "PROCESS_ID,DIRECTORY_PATH";
                    // The directory path is listed as a key column together with PROCESS_ID.
                    flgInputDirectoryTableDataValidations = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sRows, sColumns, sKeys);
                    #endregion
                    #region INPUT_USER_SECURITY Table data validations
                    sRows = "INPUT_USER_SECURITY";
                    sColumns = "PROCESS_ID,WINDOWS_USER_NAME,WINDOWS_RIGHT,ACCESS_TYPE";
                    sKeys = "PROCESS_ID,WINDOWS_USER_NAME,WINDOWS_RIGHT,ACCESS_TYPE";
                    // All four security columns are both required and keys, matching the schema
                    // built in GetSchemaApplyWindowsSecurityToDirectory.
                    flgInputUserSecurityTableDataValidations = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sRows, sColumns, sKeys);
                    #endregion
                    // Both validations have already added their messages by this point, so the
                    // caller sees every problem at once.
                    if (
                        flgInputDirectoryTableDataValidations
                         )
                    {
                        if (
                            flgInputUserSecurityTableDataValidations
                            )
                        {
                            eReturnCode = CEnumerator.ReturnCode.Good;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
                }
            }
            catch (Exception oException)
            {
                oDetails = new List<string>();
                oDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Copies the collected messages even when an exception ended the checks early.
                if (
                    oMessages != null
                    &&
                    oMessages.Count > 0
                    )
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oMessages = null;
                oDetails = null;
            }
            return eReturnCode;
        }
    }
}
