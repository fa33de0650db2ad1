/*
 * Validates and applies master-item security settings for sets of users and groups, and provides
 * the input schema and data validation for object-security requests. ManageMasterSecurity first
 * calls ValidateManageMasterSecurity, which in turn calls ValidateDataManageMasterSecurity. Only
 * after that does it turn each security detail row into column assignments and build an insert and
 * an update statement for each user and each group. Those statements run together in one database
 * transaction that is committed on success and rolled back otherwise. The methods share moBaton,
 * which supplies the login name and client time zone and collects every message; the validators
 * and ManageMasterSecurity report problems there and return Error instead of throwing. A DataSet
 * built by GetSchemaManageObjectSecurity has the table and column names that
 * ValidateDataManageObjectSecurity checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Checks a master-security request before ManageMasterSecurity builds any SQL, returning
        /// Success only when every check passes. Most failures clear status and keep going, so the
        /// caller receives all messages at once. A malformed input, an empty user and group list, a
        /// failed data validation or an undefined security ID return Error at once.
        /// </summary>
        CEnumerator.ReturnCode ValidateManageMasterSecurity(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Error so that every early return and the catch path report failure; only
            // the final status check turns it into Success.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Error;

            DataSet oDsOutput = null;
            List<string> saParam = null;
            List<string> saTempParam = null;
            string userName = string.Empty;
            string userGroupId = string.Empty;
            string sSQL = null;
            int intResult = -1;
            Boolean status = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // At least four tables and one INPUT_MAIN row are required; the thrown exception
                // is caught below and turned into message 1 carrying its text.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2));
                }

                // A request must name at least one user or one group; with neither there would be
                // nothing to update.
                if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System_Security, 25));
                    return nReturnCode;
                }

                if (ValidateDataManageMasterSecurity(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return nReturnCode;
                }

                // A non-admin login only clears status here, so the user and group existence
                // checks still run and add their own messages.
                CTools oTools = new CTools(ref moBaton);
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 205));
                    status = false;
                }


                oDBManager = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("INPUT_USERS") && oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                {
                    // Each login name is wrapped on both sides in the marker string, and the
                    // results are joined with commas, so names a and b become one comma-separated
                    // parameter for statement 8.
                    String[] sValue = oDsInput.Tables["INPUT_USERS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<String>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    userName = string.Join(",", sValue);
                    saParam = new List<string>();
                    saParam.Add(userName);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.System_Security, 8, saParam);
                    oDsOutput = new DataSet();
                    oDsOutput = oDBManager.GetData(sSQL, false);

                    // Compares the number of distinct requested login names with the first cell of
                    // the first row returned by statement 8, both as strings. For input a, a, b
                    // the distinct count is 2, so the check passes only if that cell reads 2;
                    // repeated names in the input therefore do not by themselves cause a mismatch.
                    if (!oDsInput.Tables["INPUT_USERS"].AsEnumerable().Select(row => row.Field<String>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(oDsOutput.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System_Security, 13));
                        status = false;
                    }

                }

                if (oDsInput.Tables.Contains("INPUT_GROUPS") && oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {
                    // Group IDs are joined as plain numbers, so 4 and 9 give "4,9" for statement
                    // 54.
                    int[] sValue = oDsInput.Tables["INPUT_GROUPS"].AsEnumerable().Select(row => row.Field<Int32>("GROUP_ID")).ToArray();
                    userGroupId = string.Join(",", sValue);
                    saParam = new List<string>();
                    saParam.Add(userGroupId);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.System_Security, 54, saParam);
                    oDsOutput = new DataSet();
                    oDsOutput = oDBManager.GetData(sSQL, false);

                    // Same distinct-count comparison as for users, made against the first cell
                    // returned by statement 54.
                    if (!oDsInput.Tables["INPUT_GROUPS"].AsEnumerable().Select(row => row.Field<Int32>("GROUP_ID")).Distinct().ToArray().Length.ToString().Equals(oDsOutput.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System_Security, 258));
                        status = false;
                    }

                }

                // SECURITY_ID must name a defined member of CEnumerator.Masters.Security. An
                // unparsable value becomes 0 through TryParse and is checked as 0. The first
                // undefined ID returns Error at once, so later rows are not checked.
                for (int rowCount = 0; rowCount < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; rowCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["SECURITY_ID"].ToString(), out intResult);
                    if (!Enum.IsDefined(typeof(CEnumerator.Masters.Security), intResult))
                    {
                        saTempParam = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 29, saTempParam));
                        status = false;
                        return nReturnCode;
                    }

                }

                // Success only when no check above cleared status.
                if (status)
                    nReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                saTempParam = new List<string>();
                saTempParam.Add(ex.Message);
                // Any exception, including the one thrown for malformed input, becomes message 1
                // with its text, and the result stays Error.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, saTempParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                oDsOutput = null;
                saParam = null;
                saTempParam = null;
            }

            return nReturnCode;
        }

        /// <summary>
        /// Applies the requested security values for one master item to every listed user and
        /// group. It validates first, then collects insert and update statements for all users and
        /// groups into one list. That list runs inside a single transaction, so either all rows
        /// change or, on any failure, the transaction is rolled back.
        /// </summary>
        public CEnumerator.ReturnCode ManageMasterSecurity(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Error;
            // Tracks whether a transaction is open; the finally block commits or rolls back only
            // when this is Success.
            CEnumerator.ReturnCode nTransactionStatus = CEnumerator.ReturnCode.Error;
            CEnumerator.Masters.Security nSecurityType = 0;
            CTools oTools = null;
            CSecurity moSecurity = null;
            DataSet oDataSetUser = null;
            DataSet oDataSetGroup = null;
            List<string> saParam = null;
            List<string> saTempParam = null;
            string loginName = string.Empty;
            string fieldNameUser = string.Empty;
            string setStatementUser = string.Empty;
            string setStatementGroup = string.Empty;
            string sAffectedKeys = string.Empty;
            int intMasterItemId = -1;
            int nGroupID = -1;
            int intResult = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2));
                }

                // Every validation message is already on moBaton.Messages, so this just returns
                // Error; no transaction has been opened yet.
                if (ValidateManageMasterSecurity(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return nReturnCode;
                }

                // FIELD_NAME is added to the caller's own table so each detail row can record the
                // column its SECURITY_ID maps to; the caller's DataSet is changed by this call.
                if (!oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Contains("FIELD_NAME"))
                {
                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Add("FIELD_NAME", typeof(string));
                }

                // Only the first INPUT_MAIN row supplies the master item; an unparsable value
                // leaves 0 here because TryParse sets its out value to 0 on failure.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MASTER_ITEM_ID"].ToString(), out intMasterItemId);
                moSecurity = new CSecurity(ref moBaton);
                oDataSetUser = new DataSet();
                oDataSetGroup = new DataSet();

                for (int rowCount = 0; rowCount < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; rowCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["SECURITY_ID"].ToString(), out intResult);
                    nSecurityType = (CEnumerator.Masters.Security)intResult;
                    // Maps the security ID to a column name at user level for this master item; an
                    // empty result means the row adds nothing to either SET list.
                    fieldNameUser = moSecurity.GetSecurityAccessFields<CEnumerator.Masters.Security>(CEnumerator.SecurityLevel.User, nSecurityType, ref sAffectedKeys, intMasterItemId);
                    if (fieldNameUser.Length > 0)
                    {
                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["FIELD_NAME"] = fieldNameUser;
                    }

                    // A row adds a column = VALUE pair only when users exist, a field name was
                    // found and VALUE is non-empty, so rows with an empty VALUE leave that column
                    // untouched.
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0 && fieldNameUser.Length > 0 && (oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["VALUE"].ToString()).Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDataSetUser, fieldNameUser, CEnumerator.DBManager.DataTypes.IntegerType, oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    }

                    // The group SET list reuses the field name from the user-level lookup above.
                    if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0 && fieldNameUser.Length > 0 && (oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["VALUE"].ToString()).Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDataSetGroup, fieldNameUser, CEnumerator.DBManager.DataTypes.IntegerType, oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[rowCount]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    }
                }

                saParam = new List<string>();
                oTools = new CTools(ref moBaton);

                // Audit columns are appended after the security columns, and the SET clause is
                // built once and shared by every user's update. IS_MODIFIED receives the master
                // item ID as its value.
                if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                {
                    //user level audit fields
                    CSQLManager.MakeParm(ref oDataSetUser, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataSetUser, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, true), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataSetUser, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.IntegerType, intMasterItemId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    setStatementUser = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetUser);
                    for (int rowCount = 0; rowCount < oDsInput.Tables["INPUT_USERS"].Rows.Count; rowCount++)
                    {
                        loginName = oDsInput.Tables["INPUT_USERS"].Rows[rowCount]["LOGIN_NAME"].ToString();

                        //insert into User master record key for all sec fields
                        saTempParam = new List<string>();
                        saTempParam.Add(intMasterItemId.ToString());
                        saTempParam.Add(loginName);
                        saTempParam.Add(moBaton.msLoginName);
                        saTempParam.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false));
                        saTempParam.Add(intMasterItemId.ToString());
                        // Statement 3009 is queued before statement 1009 for each user, and the
                        // list keeps that order. Its parameters are the master item ID, the target
                        // login, the editing login, the minute-accurate date and the master item
                        // ID again. Two users give four statements: insert, update, insert,
                        // update.
                        saParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, 3009, saTempParam));

                        saTempParam = new List<string>();
                        saTempParam.Add(setStatementUser);
                        saTempParam.Add(loginName);
                        saTempParam.Add(intMasterItemId.ToString());
                        saParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, 1009, saTempParam));
                    }
                }

                if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {

                    //group level audit fields
                    CSQLManager.MakeParm(ref oDataSetGroup, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataSetGroup, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, true), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataSetGroup, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.IntegerType, intMasterItemId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    setStatementGroup = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetGroup);
                    for (int rowCount = 0; rowCount < oDsInput.Tables["INPUT_GROUPS"].Rows.Count; rowCount++)
                    {
                        // An unparsable GROUP_ID leaves 0, and that 0 is used in both statements
                        // for this group.
                        int.TryParse(oDsInput.Tables["INPUT_GROUPS"].Rows[rowCount]["GROUP_ID"].ToString(), out nGroupID);
                        //insert into Group master record key for all sec fields
                        saTempParam = new List<string>();
                        saTempParam.Add(intMasterItemId.ToString());
                        saTempParam.Add(nGroupID.ToString());
                        saTempParam.Add(moBaton.msLoginName);
                        saTempParam.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false));
                        saTempParam.Add(intMasterItemId.ToString());
                        // Group statements mirror the user ones, 3010 then 1010 for each group,
                        // and are appended after all user statements in the same list.
                        saParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, 3010, saTempParam));

                        saTempParam = new List<string>();
                        saTempParam.Add(setStatementGroup);
                        saTempParam.Add(nGroupID.ToString());
                        saTempParam.Add(intMasterItemId.ToString());
                        saParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, 1010, saTempParam));
                    }
                }


                oDBManager = new CDBManager(ref moBaton);
                // The transaction opens only after every statement is built, so a failure while
                // building never needs a rollback.
                nTransactionStatus = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTrans);

                // Returning here still runs finally, which skips commit and rollback because
                // nTransactionStatus is Error.
                if (nTransactionStatus == CEnumerator.ReturnCode.Error)
                {
                    return CEnumerator.ReturnCode.Error;
                }

                // An empty statement list leaves the result as Error, so a request that produced
                // no SQL is reported as failed and its transaction rolled back.
                if (saParam != null && saParam.Count > 0 && oDBManager.ExecuteSQL(saParam) != CEnumerator.ReturnCode.Error)
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                saTempParam = new List<string>();
                saTempParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, saTempParam));
            }
            finally
            {
                // Commit only when the statements ran; any other outcome, including an exception
                // caught above, rolls back the open transaction.
                if (nReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (nTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        // Marks the transaction as closed before ending it, whether or not the
                        // commit call succeeds.
                        nTransactionStatus = CEnumerator.ReturnCode.Error;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTrans)
                            != CEnumerator.ReturnCode.Success)
                        {
                            // A failed commit is logged and turns the result into Error, so the
                            // caller never sees Success for uncommitted changes.
                            oTools.TransactionErrorLogger("Method Name : " + "ManageMasterSecurity" + "\t" + " Transaction Commit Failed");
                            nReturnCode = CEnumerator.ReturnCode.Error;
                        }
                    }
                }
                else
                {
                    if (nTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        nTransactionStatus = CEnumerator.ReturnCode.Error;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollbackTrans)
                            != CEnumerator.ReturnCode.Success)
                        {
                            // A failed rollback is logged; the result on this path is already
                            // Error and stays so.
                            oTools.TransactionErrorLogger("Method Name :" + "ManageMasterSecurity" + "\t" + " Transaction Rollback Failed");
                            nReturnCode = CEnumerator.ReturnCode.Error;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                moSecurity = null;
                oDataSetUser = null;
                oDataSetGroup = null;
                saParam = null;
                saTempParam = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Gets the Schema DataSet
        /// </summary>
        /// <returns>DataSet with Schema</returns>
        public DataSet GetSchemaManageObjectSecurity()
        {
            // There is no catch here, so a failure while building the schema reaches the caller
            // after finally stops diagnostics.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable dtTableMain = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);

                oDataSet = new DataSet();
                dtTableMain = new DataTable();

                // Table and column names here must match the schema lists in
                // ValidateDataManageObjectSecurity, including the space inside APPLY_TO
                // _ALL_IN_GENEALOGY, or validation will not match them.
                dtTableMain.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtTableMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "OBJECT_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "APPLY_TO _ALL_IN_GENEALOGY", CEnumerator.DBManager.DataTypes.IntegerType, true);
                oDataSet.Tables.Add(dtTableMain);

                dtTableMain = new DataTable();
                dtTableMain.TableName = "INPUT_USERS";
                oTools.AddInputDataColumn(ref dtTableMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringType, true);
                oDataSet.Tables.Add(dtTableMain);

                dtTableMain = new DataTable();
                dtTableMain.TableName = "INPUT_GROUPS";
                oTools.AddInputDataColumn(ref dtTableMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "GROUP_ID", CEnumerator.DBManager.DataTypes.IntegerType, true);
                oDataSet.Tables.Add(dtTableMain);

                dtTableMain = new DataTable();
                dtTableMain.TableName = "INPUT_SECURITY_DETAILS";
                oTools.AddInputDataColumn(ref dtTableMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "SECURITY_ID", CEnumerator.DBManager.DataTypes.IntegerType, false);
                oTools.AddInputDataColumn(ref dtTableMain, "VALUE", CEnumerator.DBManager.DataTypes.IntegerType, true);

                oDataSet.Tables.Add(dtTableMain);
                // With PROCESS_ID as the primary key of INPUT_MAIN, a caller adding two rows with
                // the same PROCESS_ID gets a constraint exception from the DataTable. PROCESS_ID
                // is also the value that ties INPUT_SECURITY_DETAILS rows to main rows.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                dtTableMain = null;
            }
            return oDataSet;
        }

        /// <summary>
        /// Validates an object-security request shaped like GetSchemaManageObjectSecurity. Messages
        /// from ValidateInputDataTable are gathered in a local list and added to moBaton.Messages
        /// in finally, so they are kept even on an early return or exception. Returns Success only
        /// when all four tables pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageObjectSecurity(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Error;
            DataRow[] foundRow = null;
            List<CMessage> omessageOutputList = null;
            List<string> saTempParam = null;

            string sTableName = string.Empty;
            string sSchemaList = string.Empty;
            string sUniqueKeys = string.Empty;
            bool mainStatus = false;
            bool detailStatus = false;
            bool usersStatus = false;
            bool groupsStatus = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    omessageOutputList = new List<CMessage>();
                    // Too few tables adds a message but does not stop the method; the table checks
                    // below still run.
                    if (oDsInput.Tables.Count < 4)
                    {
                        omessageOutputList.Add(CMsgManager.GetMessage(CEnumerator.Modules.Objects, 36));
                    }

                    oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sSchemaList = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,APPLY_TO _ALL_IN_GENEALOGY";
                    sUniqueKeys = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";
                    // INPUT_MAIN must be unique on PROCESS_ID, OBJECT_ID and OBJECT_TYPE taken
                    // together.
                    mainStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.Masters, ref omessageOutputList, ref oDsInput, sTableName, sSchemaList, sUniqueKeys);
                    // Having neither users nor groups fails the main check. This message goes
                    // straight to moBaton.Messages, so it appears ahead of the gathered list
                    // messages.
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                    {
                        mainStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 25));
                    }
                    sTableName = "INPUT_USERS";
                    sSchemaList = "PROCESS_ID,LOGIN_NAME";
                    // Users and groups are checked for schema only; an empty unique-key list means
                    // duplicate rows are allowed.
                    sUniqueKeys = string.Empty;
                    usersStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.Masters, ref omessageOutputList, ref oDsInput, sTableName, sSchemaList, sUniqueKeys);

                    sTableName = "INPUT_GROUPS";
                    sSchemaList = "PROCESS_ID,GROUP_ID";
                    sUniqueKeys = string.Empty;
                    groupsStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.Masters, ref omessageOutputList, ref oDsInput, sTableName, sSchemaList, sUniqueKeys);

                    for (int iMainRow = 0; iMainRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iMainRow++)
                    {
                    // Each main row needs at least one detail row with the same PROCESS_ID. The
                    // filter is built by concatenation, so PROCESS_ID 5 gives "PROCESS_ID = 5".
                    // The first main row without details returns Error before the details table
                    // itself is validated.
                    foundRow = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("PROCESS_ID = " + oDsInput.Tables["INPUT_MAIN"].Rows[iMainRow]["PROCESS_ID"]);
                    if (foundRow == null || foundRow.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 31));
                        return nReturnCode;
                    }
                    }
                    sTableName = "INPUT_SECURITY_DETAILS";
                    sSchemaList = "PROCESS_ID,SECURITY_ID,VALUE";
                    // Within one process a SECURITY_ID may appear only once.
                    sUniqueKeys = "PROCESS_ID,SECURITY_ID";
                    detailStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.Masters, ref omessageOutputList, ref oDsInput, sTableName, sSchemaList, sUniqueKeys);

                    if (mainStatus && detailStatus && usersStatus && groupsStatus)
                    {
                        nReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2));
                }
            }
            catch (Exception ex)
            {
                saTempParam = new List<string>();
                saTempParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, saTempParam));
            }
            finally
            {
                // Runs on every exit path, including the early return inside the main-row loop.
                if (omessageOutputList != null && omessageOutputList.Count > 0)
                {
                    moBaton.Messages.AddRange(omessageOutputList);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oTools = null;
                omessageOutputList = null;
                saTempParam = null;
            }
            return nReturnCode;
        }

    }
}
