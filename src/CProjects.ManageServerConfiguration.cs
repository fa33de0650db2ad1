/*
 * Handles two order-level change requests, replica server configuration and order view resources,
 * and builds the empty input layouts callers fill for view resources and internal status codes.
 * Each Manage method checks the INPUT_MAIN header for an ORDER_ID and runs its validator. It then
 * queues remove statements ahead of add statements in one list and passes the list to
 * CDBManager.ExecuteSQL in a single call. The view-resource path validates in two stages:
 * ValidateManageOrderViewresources first calls ValidateDataManageOrderViewResources to check table
 * and column shape, then queries the database about the requested logins. All methods share
 * moBaton, which carries messages back to the caller and is handed to every helper they create;
 * the Manage and Validate methods report failures there and through return codes rather than as
 * exceptions, while the schema builders have no catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.Remoting.Messaging;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using DBManager = Wrench_Utilities.CDBManager;
using SQLManager = Wrench_SQLBank.CSQLManager;
using MsgManager = Wrench_MessageBank.CMsgManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Manage Server Configuration
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ManageServerConfiguration(DataSet oDsInput)
        {
            // Diagnostics are opened here and closed in the finally block, so the BizLogicExit
            // trace is written on every exit, including the early return after failed validation.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DBManager oDbManager = null;
            // Starts as RecordNotSaved, which is what the caller gets on failed validation, on an
            // exception, or when ExecuteSQL returns anything other than RecordSaved.
            ReturnCode nReturnCode = ReturnCode.RecordNotSaved;
            DataSet oDS = default(DataSet);
            List<string> sParams = default(List<string>);
            List<string> sSQLs = default(List<string>);
            List<string> sCDs = default(List<string>);
            int nOrderID = -1;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                // At least three tables are required even though only INPUT_MAIN is read here;
                // ORDER_ID comes from the first header row only, so further header rows are
                // ignored, and a non-numeric ORDER_ID fails TryParse and lands here.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                {
                    // This throw is caught by the method's own catch block, so the caller gets
                    // RecordNotSaved and an UNHANDLED_EXCEPTION message instead of an exception.
                    throw new NucleusException(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.MISSING_INPUT_XML_DATASET));
                }

                // Validation runs before any statement is built, so on failure nothing is sent to
                // the database.
                if (ValidateManageServerConfiguration(oDsInput) == ReturnCode.RecordValidationFailed)
                {
                    return nReturnCode;
                }

                // Removes are queued before adds and ExecuteSQL receives them in list order, so
                // for a server listed in both tables its delete statement precedes its add
                // statement.
                sSQLs = new List<string>();

                // Remove replica server configuration
                if (oDsInput.Tables.Contains("REMOVE_REPLICATION_SERVER") && oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count > 0)
                {
                    // One statement per row from the numbered delete template, with ORDER_ID then
                    // SERVER_ID as positional parameters; SERVER_ID is passed as text without
                    // being parsed.
                    for (int iLoop = 0; iLoop < oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count; iLoop++)
                    {
                        sParams = new List<string>();
                        sParams.Add(nOrderID.ToString());
                        sParams.Add(oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows[iLoop]["SERVER_ID"].ToString());

                        sSQLs.Add(SQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLBiz.ORDER_REPLICA_SERVER_CONFIG_DELETE, sParams));
                    }
                }

                // Add replica server configuration
                if (oDsInput.Tables.Contains("ADD_REPLICATION_SERVER") && oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count > 0)
                {
                    for (int iLoop = 0; iLoop < oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count; iLoop++)
                    {
                        // A new parameter set per row keeps each row's ORDER_ID and SERVER_ID
                        // apart from the previous row's; the statement is generated against
                        // ORDER_REPLICA_SERVER_CONFIG from these two integer parameters.
                        oDS = new DataSet();
                        SQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        SQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER, oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows[iLoop]["SERVER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                        sSQLs.Add(SQLManager.GetSQL("ORDER_REPLICA_SERVER_CONFIG", oDS));
                    }
                }

                oDbManager = new CDBManager(ref moBaton);

                // With no rows in either table nothing is executed and NoRecords is returned, e.g.
                // when both tables are present but empty.
                if (sSQLs.Count > 0)
                {
                    // All queued statements go in one ExecuteSQL call; any result other than
                    // RecordSaved leaves nReturnCode at RecordNotSaved.
                    if (oDbManager.ExecuteSQL(sSQLs) == CEnumerator.ReturnCode.RecordSaved)
                    {
                        nReturnCode = CEnumerator.ReturnCode.RecordSaved;
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.NoRecords;
                }
            }
            catch (Exception ex)
            {
                sParams = new List<string>();
                sParams.Add(ex.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.UNHANDLED_EXCEPTION, sParams));
            }
            finally
            {
                // Runs on every path, including the early return inside the try, so entry and exit
                // traces stay paired.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oDbManager = null;
                oDS = null;
                sParams = null;
                sSQLs = null;
                sCDs = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Method is used to get Project View Schema
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManageOrderViewResources()
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oData = null;
            DataTable oTable = null;
            // There is no catch here: an exception from CTools or DataTable setup reaches the
            // caller, while the finally block still writes the exit trace.
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);
                var oTools = new CTools(ref moBaton);
                oData = new DataSet();
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oData.Tables.Add(oTable);
                oTable = null;
                oTable = new DataTable();
                // The ADD and REMOVE tables carry the same two columns, PROCESS_ID and LOGIN_NAME,
                // so one row layout serves both directions.
                oTable.TableName = "ADD_ORDER_VIEW_RESOURCES";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DB_STRING, false, false);
                oData.Tables.Add(oTable);
                oTable = null;
                oTable = new DataTable();
                oTable.TableName = "REMOVE_ORDER_VIEW_RESOURCES";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DB_STRING, false, false);
                oData.Tables.Add(oTable);
                // Keying INPUT_MAIN on PROCESS_ID makes the DataTable throw a ConstraintException
                // when a second header row with the same PROCESS_ID is added.
                oData.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oData.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oTable = null;
            }
            return oData;
        }

        /// <summary>
        /// Method is used to Validate Project View Resources
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private ReturnCode ValidateDataManageOrderViewResources(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            // Starts as failed; only the branch where all three table checks pass sets
            // RecordValidated.
            ReturnCode nReturncode = ReturnCode.RecordValidationFailed;
            string sExpected = string.Empty;
            string sReceived = string.Empty;
            string sRequired = string.Empty;
            // Messages from ValidateInputDataTable collect here and are copied into moBaton in the
            // finally block, so they reach the caller on every exit path.
            List<CMessage> oMessages = null;
            List<string> sParams = null;
            bool lINPUT_MAIN_OK = false;
            bool lADD_ORDER_VIEW_RESOURCES_OK = false;
            bool lREMOVE_ORDER_VIEW_RESOURCES_OK = false;
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // Fewer than three tables is reported as a development error rather than a
                    // data error, and the method returns before any table is checked.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageCommon.DEVELOPMENT_ERROR));
                        return nReturncode;
                    }
                    else
                    {
                        var oTools = new CTools(ref moBaton);
                        sExpected = "INPUT_MAIN";
                        sReceived = "PROCESS_ID,ORDER_ID";
                        sRequired = "PROCESS_ID,ORDER_ID";
                        // INPUT_MAIN always requires both PROCESS_ID and ORDER_ID, whatever the
                        // other tables hold.
                        lINPUT_MAIN_OK = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, sExpected, sReceived, sRequired);
                        sExpected = "ADD_ORDER_VIEW_RESOURCES";
                        sReceived = "PROCESS_ID,LOGIN_NAME";
                        // Columns are required only when the table has rows; an absent or empty
                        // table is checked with an empty required list, e.g. a request carrying
                        // only removals.
                        if (oDsInput.Tables.Contains("ADD_ORDER_VIEW_RESOURCES") && oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                        {
                            sRequired = "PROCESS_ID,LOGIN_NAME";
                        }
                        else
                        {
                            sRequired = string.Empty;
                        }
                        lADD_ORDER_VIEW_RESOURCES_OK = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, sExpected, sReceived, sRequired);
                        sExpected = "REMOVE_ORDER_VIEW_RESOURCES";
                        sReceived = "PROCESS_ID,LOGIN_NAME";
                        if (oDsInput.Tables.Contains("REMOVE_ORDER_VIEW_RESOURCES") && oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                        {
                            sRequired = "PROCESS_ID,LOGIN_NAME";
                        }
                        else
                        {
                            sRequired = string.Empty;
                        }
                        lREMOVE_ORDER_VIEW_RESOURCES_OK = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, sExpected, sReceived, sRequired);
                        // The three results were computed before this test, so every table's
                        // messages are collected even when an earlier table fails; all three must
                        // be true to pass.
                        if (lINPUT_MAIN_OK & lADD_ORDER_VIEW_RESOURCES_OK & lREMOVE_ORDER_VIEW_RESOURCES_OK)
                        {
                            nReturncode = ReturnCode.RecordValidated;
                        }
                    }
                }
                else
                {
                    // A null dataset is reported as missing input and returns
                    // RecordValidationFailed.
                    moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.MISSING_INPUT_XML_DATASET));
                }
            }
            catch (Exception ex)
            {
                sParams = new List<string>();
                sParams.Add(ex.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.UNHANDLED_EXCEPTION, sParams));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    // Runs after the try body, its early return and the catch alike, so
                    // table-check messages are delivered even when an exception follows them.
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oMessages = null;
                sExpected = null;
                sParams = null;
            }
            return nReturncode;
        }

        /// <summary>
        /// validate Order View Resources
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private ReturnCode ValidateManageOrderViewresources(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            // Stays RecordValidationFailed unless every check below leaves flag true.
            ReturnCode nReturnCode = CEnumerator.ReturnCode.RecordValidationFailed;
            DataSet oDS = default(DataSet);
            List<string> sParams = default(List<string>);
            List<string> sSQLs = default(List<string>);
            List<string> sCDs = default(List<string>);
            string sColValues = string.Empty;
            int nOrderID = -1;
            int nDupctCnt = -1;
            // flag gathers failures from both the add and remove checks, so messages for both can
            // be reported in one call; only a failed database fetch or an exception ends the
            // checks early.
            bool flag = true;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                // The throw is caught by this method's catch block, which adds the message and
                // returns RecordValidationFailed.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                {
                    throw new NucleusException(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.MISSING_INPUT_XML_DATASET));
                }

                // Shape validation runs first; on failure its messages are already in moBaton and
                // no query is made.
                if (ValidateDataManageOrderViewResources(oDsInput) == ReturnCode.RecordValidationFailed)
                {
                    return nReturnCode;
                }

                oDbManager = new CDBManager(ref moBaton);

                // Validate Users
                if (oDsInput.Tables.Contains("ADD_ORDER_VIEW_RESOURCES") && oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                {
                    // Each login is wrapped in the fixed marker strings and the results are joined
                    // with commas, e.g. logins a and b give marker+a+marker,marker+b+marker; this
                    // one string is the list parameter for both queries.
                    var rows = oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*");
                    sColValues = string.Join(",", rows.ToArray());

                    // Comparing the distinct count with the row count catches a login repeated
                    // within the request itself, e.g. 3 rows with 2 distinct names go to the else
                    // branch; Distinct uses the default ordinal string comparison, so names
                    // differing only in case count as different.
                    if (oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count.ToString()))
                    {
                        sParams = new List<string>();
                        sParams.Add(sColValues);

                        sSQLs = new List<string>();

                        // Two queries are queued; the code reads the first result table as a count
                        // of matching users and the second as a count that, when above zero, is
                        // reported as duplicate users.
                        sSQLs.Add(SQLManager.GetSQL(CEnumerator.Modules.CMS, CEnumerator.SQLCMS.GET_USER_BY_LOGINS, sParams));

                        sParams = new List<string>();
                        sParams.Add(sColValues);
                        sParams.Add(nOrderID.ToString());
                        sSQLs.Add(SQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLBiz.ORDER_VIEW_RESOURCES, sParams));

                        oDS = new DataSet();
                        // GetData receives both statements in one call; the check below expects
                        // one result table per statement, in list order.
                        oDS = oDbManager.GetData(sSQLs, false);

                        // If we don't have any data then return error message
                        if (oDS == null || oDS.Tables.Count < 2 || oDS.Tables[0].Rows.Count < 1)
                        {
                            // Fewer than two result tables or an empty first table stops
                            // validation with a fetch-failure message and returns
                            // RecordValidationFailed.
                            moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageCommon.BIZLOGIC_DBFETCH_FAILED));
                            return nReturnCode;
                        }

                        // Check User
                        if (!oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(oDS.Tables[0].Rows[0]["COUNT"].ToString()))
                        {
                            // Reached when the counts differ, compared as strings, e.g. 3 distinct
                            // logins against COUNT 2 means one login was not matched.
                            moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.USER_INPUT_OR_DB_DATA_NOT_AVAILABLE));
                            flag = false;
                        }

                        // If COUNT does not parse, TryParse sets nDupctCnt to 0 and no duplicate
                        // is reported; an empty second table throws on Rows[0], which the catch
                        // turns into an UNHANDLED_EXCEPTION message.
                        int.TryParse(oDS.Tables[1].Rows[0]["COUNT"].ToString(), out nDupctCnt);
                        if (nDupctCnt > 0)
                        {
                            moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.DUPLICATE_USERS_ADD_VIEW_RESOURCES));
                            flag = false;
                        }
                    }
                    else
                    {
                        // Repeats within the request get the same message as the database
                        // duplicate check, and no query is made for the add rows.
                        moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.DUPLICATE_USERS_ADD_VIEW_RESOURCES));
                        flag = false;
                    }
                }

                // Validate Users
                if (oDsInput.Tables.Contains("REMOVE_ORDER_VIEW_RESOURCES") && oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                {
                    // Removal reuses the joined-list format but sends one query; its single COUNT
                    // must equal the number of distinct logins to remove.
                    var rows = oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*");
                    sColValues = string.Join(",", rows.ToArray());

                    sSQLs = new List<string>();
                    sParams = new List<string>();

                    sParams.Add(sColValues);
                    sParams.Add(nOrderID.ToString());
                    sSQLs.Add(SQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLBiz.ORDER_VIEW_RESOURCES, sParams));

                    oDS = new DataSet();
                    oDS = oDbManager.GetData(sSQLs, false);

                    // If we don't have any data then return error message
                    if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageCommon.BIZLOGIC_DBFETCH_FAILED));
                        return nReturnCode;
                    }

                    // A mismatch, e.g. 2 distinct logins to remove against COUNT 1, fails
                    // validation under the remove duplicate-users message.
                    if (!oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(oDS.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.DUPLICATE_USERS_REMOVE_VIEW_RESOURCES));
                        flag = false;
                    }
                }

                if (flag)
                {
                    nReturnCode = CEnumerator.ReturnCode.RecordValidated;
                }
            }
            catch (Exception ex)
            {
                sParams = new List<string>();
                sParams.Add(ex.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.UNHANDLED_EXCEPTION, sParams));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oDbManager = null;
                oDS = null;
                sParams = null;
                sSQLs = null;
                sCDs = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Manage View Resources
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ManageOrderViewResources(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DBManager oDbManager = null;
            ReturnCode nReturnCode = ReturnCode.RecordNotSaved;
            DataSet oDS = default(DataSet);
            List<string> sParams = default(List<string>);
            List<string> sSQLs = default(List<string>);
            List<string> sCDs = default(List<string>);
            int nOrderID = -1;
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                // This throw is caught by the catch below, so the caller gets RecordNotSaved and a
                // message rather than an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                {
                    throw new NucleusException(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.MISSING_INPUT_XML_DATASET));
                }

                // The validator covers table shape and the database checks on logins, so a login
                // that fails either stops the call here before any statement is built.
                if (ValidateManageOrderViewresources(oDsInput) == ReturnCode.RecordValidationFailed)
                {
                    return nReturnCode;
                }

                // Deletes are queued before inserts and run in list order, so for a login in both
                // tables its delete precedes its add within the one ExecuteSQL call.
                sSQLs = new List<string>();

                // Perform delete
                if (oDsInput.Tables.Contains("REMOVE_ORDER_VIEW_RESOURCES") && oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                {
                    // Each removed login becomes one statement from the numbered delete template,
                    // with ORDER_ID then LOGIN_NAME as positional text.
                    for (int iLoop = 0; iLoop < oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count; iLoop++)
                    {
                        sParams = new List<string>();
                        sParams.Add(nOrderID.ToString());
                        sParams.Add(oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString());

                        sSQLs.Add(SQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLBiz.ORDER_VIEW_RESOURCES_DELETE, sParams));
                    }
                }

                // Perform insert
                if (oDsInput.Tables.Contains("ADD_ORDER_VIEW_RESOURCES") && oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                {
                    for (int iLoop = 0; iLoop < oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count; iLoop++)
                    {
                        // Each added login gets its own parameter set, ORDER_ID as an integer and
                        // LOGIN_NAME as a string; the statement is generated against
                        // ORDER_VIEW_RESOURCES.
                        oDS = new DataSet();
                        SQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        SQLManager.MakeParm(ref oDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                        sSQLs.Add(SQLManager.GetSQL("ORDER_VIEW_RESOURCES", oDS));
                    }
                }

                oDbManager = new CDBManager(ref moBaton);

                // Empty ADD and REMOVE tables give NoRecords with no database call; an ExecuteSQL
                // result other than RecordSaved leaves RecordNotSaved.
                if (sSQLs.Count > 0)
                {
                    if (oDbManager.ExecuteSQL(sSQLs) == CEnumerator.ReturnCode.RecordSaved)
                    {
                        nReturnCode = CEnumerator.ReturnCode.RecordSaved;
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.NoRecords;
                }
            }
            catch (Exception ex)
            {
                sParams = new List<string>();
                sParams.Add(ex.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MessageBiz.UNHANDLED_EXCEPTION, sParams));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oDbManager = null;
                oDS = null;
                sParams = null;
                sSQLs = null;
                sCDs = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// This method is used to get Add/Remove Internal Status schema
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManageInternalStatusCode()
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oData = null;
            DataTable oTable = null;
            // No catch here: an exception during setup reaches the caller, while the finally block
            // still writes the exit trace.
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);
                var oTools = new CTools(ref moBaton);
                oData = new DataSet();
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oData.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                // ADD_INT_STATUS_CODE and UPDATE_INT_STATUS_CODE share one column list, with
                // INT_STATUS_DESC and REVISION_REQUIRED added under different flags from
                // INT_STATUS_CODE; REMOVE_INT_STATUS_CODE carries only PROCESS_ID and the code.
                oTable.TableName = "ADD_INT_STATUS_CODE";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.DB_STRING, false, false);
                oTools.AddInputDataColumn(ref oTable, "INT_STATUS_DESC", CEnumerator.DBManager.DataTypes.DB_STRING, true, false);
                oTools.AddInputDataColumn(ref oTable, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.DB_INTEGER, true);
                oData.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                oTable.TableName = "UPDATE_INT_STATUS_CODE";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.DB_STRING, false, false);
                oTools.AddInputDataColumn(ref oTable, "INT_STATUS_DESC", CEnumerator.DBManager.DataTypes.DB_STRING, true, false);
                oTools.AddInputDataColumn(ref oTable, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.DB_INTEGER, true);
                oData.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                oTable.TableName = "REMOVE_INT_STATUS_CODE";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DB_INTEGER);
                oTools.AddInputDataColumn(ref oTable, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.DB_STRING, false, false);
                oData.Tables.Add(oTable);

                // As in the view-resource layout, PROCESS_ID keys INPUT_MAIN, so a repeated
                // PROCESS_ID in the header is rejected when rows are added.
                oData.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oData.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnose = null;
                oTable = null;
            }
            return oData;
        }
    }
}
