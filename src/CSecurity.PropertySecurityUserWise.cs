/*
 * Creates a user's property security record, and builds and checks the input for updating one. The
 * create method checks the input, takes new IDs from GetNextId and builds one header insert plus
 * one insert per detail row. It runs them as a single batch inside a database transaction. The
 * finally block commits or rolls back depending on eReturnCode and eTransReturnCode. The schema
 * method defines the three input tables that the update validator expects. The validator runs
 * CTools.ValidateInputDataTable on each table and collects the messages into moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// To create the User wise Property Security
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        ReturnCode CreatePropertySecurityUserWise(DataSet oDsInput)
        {
            // Created before the try block so that the finally block can always write the
            // EndMethod diagnosis, even when validation throws straight away.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays null until just before the transaction begins; the finally block only uses it
            // on the commit or rollback paths, which are reached only after it has been assigned.
            CTools oTools = null;
            CDBManager oDBManager = null;

            // Starts as a failure and becomes Success only at the end of the try block, so any
            // early return or exception reports CreateFailed.
            ReturnCode eReturnCode = ReturnCode.CreateFailed;

            // Stays Undefined until BEGIN runs; the finally block commits or rolls back only when
            // this is Success, so failures before the transaction never touch it.
            ReturnCode eTransReturnCode = ReturnCode.Undefined;

            DataSet oDsTemp = null;
            List<string> sSQLs = null;
            List<string> oErrorParameters = null;
            // Holds the header ID from GetNextId; every detail row reuses it as its
            // SEC_USER_PROPERTY_ID.
            int iSecUserPropertyId = -1;
            int iSecObjectDtlId = -1;

            // Failures in the format check throw into the catch below, which records
            // ExceptionInModule; a failed ValidateCreatePropertySecurityUserWise returns
            // CreateFailed without adding a message here.
            try
            {
                //WriteDiagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.BeginMethod);

                //Validate the inputs
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                    throw (new Exception(CMsgManager.GetMessage(Modules.Security,
                                                                MessageNo.Inputdatasetinimproperformat
                                                                )));

                //Validate Create Action
                if (ValidateCreatePropertySecurityUserWise(oDsInput) == ReturnCode.CreateFailed)
                    return eReturnCode;

                //get iSecUserPropertyId
                iSecUserPropertyId = GetNextId(Security.Identifiers.SecUserPropertyId);

                //*********************************************SEC_USER_PROPERTY_HDR************************************************************
                //make parameter
                oDsTemp = new DataSet();
                // The header values come from the first INPUT_MAIN row only, and each is passed as
                // a string through ToString with an INT type and the Equal operator.
                CSQLManager.MakeParm(ref oDsTemp, "SEC_USER_PROPERTY_ID", DBManager.DataTypes.INT, iSecUserPropertyId.ToString(),
                    DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "USER_ID", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString(),
                    DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_ID", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(),
                    DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_TYPE", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(),
                    DBManager.DBOperators.Equal);
                // The input column OBJECT_TYPE is stored under the name CUSTOM_OBJECT_TYPE.
                CSQLManager.MakeParm(ref oDsTemp, "CUSTOM_OBJECT_TYPE", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(),
                    DBManager.DBOperators.Equal);

                //INSERT SQL
                sSQLs = new List<string>();
                // The header statement is added to sSQLs first, ahead of all detail statements
                // built in the loop below.
                sSQLs.Add(CSQLManager.GetSQL("SEC_USER_PROPERTY_HDR ", oDsTemp));

                //*********************************************SEC_USER_PROPERTY_OBJECT_DTL*****************************************************
                //loop through INPUT_ADD_PROPERTY_OBJECT_DTL
                for (int iCtr = 0; iCtr < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; iCtr++)
                {
                    //get iSecObjectDtlId
                    iSecObjectDtlId = GetNextId(Security.Identifiers.SecUserPropertyObjectDtlId);

                    //make parameter
                    oDsTemp = new DataSet();
                    // Each detail row takes its own fresh ID, so three input rows use three
                    // GetNextId calls, all linked to the same header ID.
                    CSQLManager.MakeParm(ref oDsTemp, "SEC_OBJECT_DTL_ID", DBManager.DataTypes.INT, iSecObjectDtlId.ToString(),
                            DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "SEC_USER_PROPERTY_ID", DBManager.DataTypes.INT, iSecUserPropertyId.ToString(),
                        DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "ORDER_ID", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[iCtr]["ORDER_ID"].ToString(),
                        DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "GENO_KEY", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[iCtr]["GENO_KEY"].ToString(),
                        DBManager.DBOperators.Equal);
                    // A DBNull exclude flag is sent as "0" instead of being skipped, so every
                    // detail insert carries the column.
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[iCtr]["EXCLUDE_ACTIVE_WF_USER"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "EXCLUDE_ACTIVE_WF_USER", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[iCtr]["EXCLUDE_ACTIVE_WF_USER"].ToString(),
                            DBManager.DBOperators.Equal);
                    }
                    else
                    {
                        // Example: a row with EXCLUDE_ACTIVE_WF_USER = DBNull sends "0", and a row
                        // holding 1 sends "1".
                        CSQLManager.MakeParm(ref oDsTemp, "EXCLUDE_ACTIVE_WF_USER", DBManager.DataTypes.INT, "0",
                            DBManager.DBOperators.Equal);
                    }

                    //INSERT SQL
                    sSQLs.Add(CSQLManager.GetSQL("SEC_USER_PROPERTY_OBJECT_DTL", oDsTemp));
                }

                //make object
                oDBManager = new CDBManager(ref moBaton);
                // Only needed in the finally block, to log commit or rollback failures.
                oTools = new CTools(ref moBaton);

                //START THE TRANSACTION
                eTransReturnCode = oDBManager.DBTransaction(DBManager.DBTransactionCode.BEGIN);
                // Returns with eTransReturnCode set to CreateFailed, so the finally block neither
                // commits nor rolls back.
                if (eTransReturnCode == ReturnCode.CreateFailed)
                    return ReturnCode.CreateFailed;

                // Execute the queries
                if (sSQLs.Count > 0)
                {
                    // All statements go in one ExecuteSQL call. If it fails, eReturnCode is still
                    // CreateFailed while eTransReturnCode is Success, so the finally block rolls
                    // back.
                    if (oDBManager.ExecuteSQL(sSQLs) != ReturnCode.Success)
                        return eReturnCode;
                }

                // Only reached when every step succeeded; the finally block then commits.
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception oException)
            {
                oErrorParameters = new List<string>();
                oErrorParameters.Add(oException.Message);
                // The exception is turned into a message on the baton instead of being rethrown,
                // and eReturnCode stays CreateFailed, so an open transaction is rolled back.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security,
                                                            MessageNo.ExceptionInModule
                                                            ,
                                                            oErrorParameters
                                                            ));
            }
            finally
            {
                // Trace: BEGIN succeeded and ExecuteSQL succeeded, so this takes the commit
                // branch. If instead ExecuteSQL failed, eReturnCode is CreateFailed and the else
                // branch rolls back.
                if (eReturnCode == ReturnCode.Success)
                {
                    if (eTransReturnCode == ReturnCode.Success)
                    {
                        //COMMIT THE TRANSACTION
                        eTransReturnCode = ReturnCode.Undefined;
                        // eTransReturnCode is cleared before the call so the transaction state is
                        // not treated as still open afterwards.
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.COMMIT) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateSecUserProperty" + "\t" + " Transaction Commit Failed", null);
                            // A failed commit changes the result returned at the end of the
                            // method, because the success path returns eReturnCode after this
                            // block runs.
                            eReturnCode = ReturnCode.CreateFailed;
                        }
                    }
                }
                else
                {
                    if (eTransReturnCode == ReturnCode.Success)
                    {
                        //ROLLBACK THE TRANSACTION
                        eTransReturnCode = ReturnCode.Undefined;
                        // A rollback runs only when a transaction was actually begun successfully.
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.ROLLBACK) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name :CreateSecUserProperty" + "\t" + " Transaction Rollback Failed", null);
                            // A failed rollback leaves the result as CreateFailed, which it
                            // already was on this path.
                            eReturnCode = ReturnCode.CreateFailed;
                        }
                    }
                }
                //WriteDiagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EndMethod);

                // Locals are released after the EndMethod diagnosis; oDBManager is not cleared
                // here.
                oDiagnostics = null;
                oTools = null;
                oErrorParameters = null;
            }

            // Reached on the success path and after caught exceptions; the earlier returns inside
            // the try block keep the value they had before the finally block ran.
            return eReturnCode;

        }
        /// <summary>
        /// Pupose - To Get Schema for Update Property Security User Wise
        /// </summary>
        /// <returns></returns>
        DataSet GetSchemaUpdatePropertySecurityUserWise()
        {
            // Creating Object for CDiagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Create Dataset
            DataSet oDsSchema = null;
            // Create DataTable
            System.Data.DataTable oDtSchema = null;
            // There is no catch block, so any exception from CTools passes to the caller after the
            // finally block writes diagnostics.
            try
            {
                //WriteDiagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.BeginMethod);
                // Object for CTools
                CTools oTools = new CTools(ref moBaton);

                // Create Dataset
                oDsSchema = new DataSet();

                // Table "INPUT_MAIN"
                oDtSchema = new System.Data.DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                // The last argument is false for PROCESS_ID and the ID columns and true for the
                // order, key and exclude columns, in all three tables.
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtSchema, "SEC_USER_PROPERTY_ID", DBManager.DataTypes.INT, false);
                // INPUT_MAIN gets its primary key on PROCESS_ID below, after all three tables have
                // been added.
                oDsSchema.Tables.Add(oDtSchema);

                // Table "INPUT_ADD_PROPERTY_OBJECT_DTL"
                oDtSchema = new System.Data.DataTable();
                // This table carries no ID column; the create path shows new detail IDs coming
                // from GetNextId.
                oDtSchema.TableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtSchema, "ORDER_ID", DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDtSchema, "GENO_KEY", DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDtSchema, "EXCLUDE_ACTIVE_WF_USER", DBManager.DataTypes.INT, true);
                oDsSchema.Tables.Add(oDtSchema);

                // Table "INPUT_UPDATE_PROPERTY_OBJECT_DTL"
                oDtSchema = new System.Data.DataTable();
                // The rows here carry SEC_OBJECT_DTL_ID, which identifies an existing detail row,
                // in addition to the same value columns as the add table.
                oDtSchema.TableName = "INPUT_UPDATE_PROPERTY_OBJECT_DTL";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtSchema, "SEC_OBJECT_DTL_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtSchema, "ORDER_ID", DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDtSchema, "GENO_KEY", DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDtSchema, "EXCLUDE_ACTIVE_WF_USER", DBManager.DataTypes.INT, true);
                oDsSchema.Tables.Add(oDtSchema);

                //Setting PROCESS_ID as primary key
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs whether or not building the schema threw.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oDtSchema = null;
            }
            // The DataSet is returned with tables in the order INPUT_MAIN, add detail, update
            // detail; the validator expects exactly three tables.
            return oDsSchema;
        }
        /// <summary>
        /// Purpose -Validate Data for Update Property Security User Wise
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        ReturnCode ValidateDataUpdatePropertySecurityUserWise(DataSet oDsInput)
        {
            // Object for CDiagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Initialize ReturnCode
            ReturnCode eReturnCode = ReturnCode.CreateFailed;
            // Create List of CMessage
            List<CMessage> oMessages = null;
            // Create Errorparameter list for error messages
            List<string> sErrorParameter = null;
            // sTableName
            string sTableName = string.Empty;
            // sDisplayColumnNames
            string sDisplayColumnNames = string.Empty;
            // sPrimaryKeyColumnNames
            string sPrimaryKeyColumnNames = string.Empty;
            // bMain
            bool bMain = false;
            // bAddDetail
            bool bAddDetail = false;
            // Messages from every table check are gathered in oMessages and only copied to
            // moBaton.Messages in the finally block.
            try
            {
                //WriteDiagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.BeginMethod);

                // Check whether the input dataset is null or not
                if (oDsInput == null)
                {
                    // Added straight to the baton because oMessages is still null here, so the
                    // finally block copies nothing.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security,
                                                                MessageNo.Inputdatasetinimproperformat
                                                                ));
                    // A null input returns CreateFailed without running any table checks.
                    return eReturnCode;
                }

                // Create Object for List of CMessage
                oMessages = new List<CMessage>();
                //if count of tables is not 3 then add a message
                if (oDsInput.Tables.Count != 3)
                {
                    // The schema defines three tables and exactly 3 are expected here; a mismatch
                    // only adds a message and does not by itself change the return code.
                    oMessages.Add(CMsgManager.GetMessage(Modules.Common,
                                                         MessageNo.InputTablesCountMismatch
                                                         ));
                }
                // Object for CTools
                CTools oTools = new CTools(ref moBaton);
                // Input Table Name
                sTableName = "INPUT_MAIN";
                // Display Column Names
                sDisplayColumnNames = "PROCESS_ID,SEC_USER_PROPERTY_ID";
                // Primary Key Column Names
                sPrimaryKeyColumnNames = "PROCESS_ID,SEC_USER_PROPERTY_ID";
                // Calling Program to validate the Input Data Table
                bMain = oTools.ValidateInputDataTable(Modules.Security, ref oMessages, ref oDsInput, sTableName, sDisplayColumnNames, sPrimaryKeyColumnNames);

                // Input Table Name
                sTableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                // Display Column Names
                sDisplayColumnNames = "PROCESS_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                //Before calling the below function,check whether count of the "INPUT_ADD_PROPERTY_OBJECT_DTL"
                //is greater than zero, if yes then assign "PROCESS_ID" as primary key column.
                //Otherwise assign as empty string.
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    // Primary Key Column Names
                    sPrimaryKeyColumnNames = "PROCESS_ID";
                }
                else
                {
                    // Primary Key Column Names
                    sPrimaryKeyColumnNames = string.Empty;
                }
                // Calling Program to validate the Input Data Table
                bAddDetail = oTools.ValidateInputDataTable(Modules.Security, ref oMessages, ref oDsInput, sTableName, sDisplayColumnNames, sPrimaryKeyColumnNames);

                // Input Table Name
                sTableName = "INPUT_UPDATE_PROPERTY_OBJECT_DTL";
                // Display Column Names
                sDisplayColumnNames = "PROCESS_ID,SEC_OBJECT_DTL_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                //Before calling the below function,check whether count of the "INPUT_UPDATE_PROPERTY_OBJECT_DTL"
                //is greater than zero, if yes then assign "PROCESS_ID,SEC_OBJECT_DTL_ID" as primary key columns.
                //Otherwise assign as empty string.
                if (oDsInput.Tables.Contains("INPUT_UPDATE_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count > 0)

                {
                    // Primary Key Column Names
                    sPrimaryKeyColumnNames = "PROCESS_ID,SEC_OBJECT_DTL_ID";
                }
                else
                {
                    // Primary Key Column Names
                    sPrimaryKeyColumnNames = string.Empty;
                }
                // Calling Program to validate the Input Data Table
                oTools.ValidateInputDataTable(Modules.Security, ref oMessages, ref oDsInput, sTableName, sDisplayColumnNames, sPrimaryKeyColumnNames);

                //If the main and add detail tables are valid then assign eReturncode as Success
                if (bMain && bAddDetail)
                {
                    // The result depends only on bMain and bAddDetail. The update-detail check is
                    // still run and its messages are collected, but its return value is not
                    // stored.
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // New List for messages
                sErrorParameter = new List<string>();
                // Add Error Message
                sErrorParameter.Add(ex.Message);
                // An exception leaves eReturnCode at its last value. If it happens before this
                // point, that is CreateFailed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security,
                                                            MessageNo.ExceptionInModule
                                                            ,
                                                            sErrorParameter
                                                            ));
            }
            finally
            {
                // Add messages to the Messages object
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);

                // Runs after the collected messages have been copied, so both null-input and
                // exception paths still write the EndMethod diagnosis.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EndMethod);

                oDiagnostics = null;
                oMessages = null;
                sErrorParameter = null;
            }
            // Returns CreateFailed on null input, on an exception, or when either the main or the
            // add-detail check failed; a wrong table count alone only adds a message.
            return eReturnCode;
        }
    }
}
