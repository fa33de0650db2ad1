/*
 * Deletes a document-record view and builds and checks the input for updating one, reporting every
 * problem as a message on the shared moBaton rather than throwing. DeleteView first checks the
 * input's shape and then calls ValidateDeleteView. That method checks the shape again, runs
 * ValidateDataDeleteView for column and key rules, reads the view's creator from VIEW_HEADER, and
 * allows only the creator or an admin user. DeleteView then builds seven statements from the SQL
 * bank with the view id and hands them to one ExecuteSQL call. GetSchemaUpdateView returns the
 * empty input tables for an update, and ValidateDataUpdateView checks two of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success only when CTools.ValidateInputDataTable accepts the INPUT_MAIN table; in
        /// every other case it returns Failure and leaves the reasons on moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteView(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failure;
            string sTableName = String.Empty;
            string sMandatoryColumns = String.Empty;
            string sPrimaryKeyColumns = String.Empty;
            bool bRequiresPrimaryKeys = false;
            // Collects what ValidateInputDataTable reports. The finally block copies it into
            // moBaton.Messages, so these messages reach the caller even after an exception.
            List<Wrench_Shared.CMessage> oValidationMessages = null;
            List<string> oDynamicMessageParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                if (oDsInput != null)
                {
                    oValidationMessages = new List<Wrench_Shared.CMessage>();

                    // Only records message 36 and does not return. The result still depends on
                    // ValidateInputDataTable below.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 36, null), "", -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    }

                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString();
                    // PROCESS_ID and VIEW_ID are both mandatory and both key columns, passed as
                    // comma-separated name lists such as "PROCESS_ID,VIEW_ID".
                    sMandatoryColumns = CEnumerator.ColumnsToCheckDeleteView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckDeleteView.VIEW_ID.ToString();
                    sPrimaryKeyColumns = CEnumerator.ColumnsToCheckDeleteView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckDeleteView.VIEW_ID.ToString();

                    // The flag holds ValidateInputDataTable's pass or fail result, which alone
                    // decides Success here.
                    bRequiresPrimaryKeys = oTools.ValidateInputDataTable(CEnumerator.Modules.DS_CA_DOCRECORD, ref oValidationMessages, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryKeyColumns);

                    if (bRequiresPrimaryKeys)
                    {
                        iReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet gets message 2, and the method returns Failure.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 2, null), "", -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the single dynamic parameter of message 1.
                // iReturnCode is still Failure unless it was set before the throw.
                oDynamicMessageParameters = new List<string>();
                oDynamicMessageParameters.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 1, oDynamicMessageParameters), "", -1, -1, "",
                    (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The collected validation messages are appended before the exit diagnosis is
                // logged.
                if (oValidationMessages != null && oValidationMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oValidationMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiagnostics = null;
                oValidationMessages = null;
                oDynamicMessageParameters = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// Applies three gates in order: the input shape, column and key validation, and ownership.
        /// For example, a view created by user A and deleted by user B, who is not an admin, gets
        /// message 47 and returns Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeleteView(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDSIn = null;
            List<string> oDynamicMessageParameters = null;

            string sCreatedBy = string.Empty;
            bool bProceed = true;

            try
            {

                oDiagostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBManager = new CDBManager(ref moBaton);

                // The conditions short-circuit left to right. The Tables indexer is reached only
                // after Contains has confirmed that INPUT_MAIN exists, and an empty table also
                // gets message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString())
                    || oDsInput.Tables[CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 2, null), "", -1, -1, "",
                        (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                    return iReturnCode;
                }

                // ValidateDataDeleteView has already added its own messages, so this just returns
                // Failure.
                if (ValidateDataDeleteView(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturnCode;
                }

                // Builds a parameter set holding one filter: VIEW_ID equal to the value in the
                // first input row. Any further rows are ignored.
                oDSIn = new DataSet();

                // The UpdateView enum members are used here, but an enum's ToString yields the
                // member name, so this reads the same "INPUT_MAIN" table and "VIEW_ID" column as
                // the delete names.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSIn, CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString(), CEnumerator.DBManager.DataTypes.Number,
                   oDsInput.Tables[CEnumerator.InputTablesUpdateView.INPUT_MAIN.ToString()].Rows[0][CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Reads CREATED_BY from VIEW_HEADER for the filtered view into sCreatedBy. A
                // non-Success result gets message 219 and stops before the ownership check.
                if (oDBManager.GetFieldValue<string>(CEnumerator.Tables.VIEW_HEADER.ToString(), CEnumerator.ColumnsToCheckCommon.CREATED_BY.ToString(),
                   ref sCreatedBy, oDSIn) != CEnumerator.ReturnCode.Success)
                {
                    bProceed = false;

                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 219, null), "",
                        -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                    return iReturnCode;
                }

                oTools = new CTools(ref moBaton);
                // string.Equals(string) compares ordinally and case-sensitively, so "Name" and
                // "name" differ. Because of &&, IsAdminUser is called only when the login is not
                // the creator.
                if (!sCreatedBy.Equals(moBaton.msLoginName) && !oTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Message 47 is the one refusal for a caller who is neither the creator nor an
                    // admin.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 47, null), "",
                        -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                    bProceed = false;
                }

                // bProceed is still true only when both the creator lookup and the ownership check
                // passed.
                if (bProceed)
                {
                    iReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                oDynamicMessageParameters = new List<string>();
                oDynamicMessageParameters.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 1, oDynamicMessageParameters), "",
                    -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside try.
                oDiagostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiagostics = null;
                oDBManager = null;
                oDSIn = null;
                oTools = null;
                oDynamicMessageParameters = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// This function will delete the DocRecordView for the given input. 
        /// </summary>
        /// <param name="oDsInput">The request data for deleting the view.</param>
        /// <returns>On success returns 1. On failure returns -1.</returns>
        public CEnumerator.ReturnCode DeleteView(System.Data.DataSet oDsInput)
        {
            // Entry and exit diagnostics bracket the whole method, and the exit call is in finally
            // so that early returns still log it.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<string> oValidationMessages = null;
            List<string> oQueries = null;
            List<string> oDynamicParameters = null;

            string sQuery = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBManager = new CDBManager(ref moBaton);

                // Repeats ValidateDeleteView's shape check, so a malformed request gets message 2
                // here and never reaches the validator.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString())
                    || oDsInput.Tables[CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 2, null), "", -1, -1, "",
                        (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                    return iReturnCode;
                }

                // Covers column and key validation and the creator-or-admin rule. Any refusal has
                // already been written to moBaton.
                if (ValidateDeleteView(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturnCode;
                }

                oQueries = new List<string>();

                // One parameter list holding only the first row's VIEW_ID is shared by all seven
                // queries. The UpdateView enum names give the same "INPUT_MAIN" and "VIEW_ID"
                // strings.
                oDynamicParameters = new List<string>();
                oDynamicParameters.Add(oDsInput.Tables[CEnumerator.InputTablesDeleteView.INPUT_MAIN.ToString()].Rows[0][CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString()].ToString());

                // Queries 2002, 2003, 2055, 2090, 2091, 2004 and 2089 are added in this fixed
                // order. The list keeps that order when passed to ExecuteSQL, so reordering these
                // calls changes the sequence in which the statements reach the database.
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2002, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2003, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2055, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2090, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2091, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2004, oDynamicParameters);
                oQueries.Add(sQuery);

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DS_CA_DOCRECORD, 2089, oDynamicParameters);
                oQueries.Add(sQuery);

                // The list holds seven entries at this point, so ExecuteSQL's return code alone
                // decides whether the method reports Success.
                if (oQueries.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oQueries) == CEnumerator.ReturnCode.Success)
                    {
                        iReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception text is passed as message 1's dynamic parameter, using this string
                // list as the parameter holder.
                oValidationMessages = new List<string>();
                oValidationMessages.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 1, oValidationMessages), "",
                    -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiagnostics = null;
                oDBManager = null;
                sQuery = null;
                oValidationMessages = null;
                oQueries = null;
                oDynamicParameters = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// Returns an empty DataSet with five named tables that describe the update input: the main
        /// row, user defaults to add, criteria to add, criteria key values, and criteria to remove.
        /// There is no catch, so an exception reaches the caller after the exit diagnosis in
        /// finally.
        /// </summary>
        public DataSet GetSchemaUpdateView()
        {
            CDiagnostics oDiagostics = new CDiagnostics(ref moBaton);
            DataTable oDt = null;
            DataSet oDs = null;

            try
            {
                oDiagostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Every column below is created through CTools.AddInputDataColumn with a name and
                // data type. The PROCESS_ID columns, and a few others, also pass false as the
                // fourth argument.
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                oDs = new DataSet();
                oDt = new DataTable();

                // Table and column names come from enum ToString calls, so they match the names
                // used when the input is validated.
                oDt.TableName = CEnumerator.InputTablesUpdateView.INPUT_MAIN.ToString();

                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.VIEW_NAME.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.FILE_ID.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.ACCESSIBILITY.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.IS_MODULE_DEFAULT.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.USAGE.ToString(), CEnumerator.DBManager.DataTypes.String);

                // Each table is added to the DataSet as soon as its columns are defined.
                oDs.Tables.Add(oDt);

                // A new DataTable is needed for each table, because a DataTable can belong to only
                // one DataSet and adding the same instance again would throw.
                oDt = new DataTable();

                oDt.TableName = CEnumerator.InputTablesUpdateView.INPUT_VIEW_USER_DEFAULTS_ADD.ToString();

                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                // LOGIN_NAME is passed with false as the fourth argument, like PROCESS_ID.
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.String, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.OBJECT_ID.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.IS_MODULE_DEFAULT_PERSONAL.ToString(), CEnumerator.DBManager.DataTypes.String);

                oDs.Tables.Add(oDt);

                oDt = new DataTable();

                oDt.TableName = CEnumerator.InputTablesUpdateView.INPUT_CRITERIA_ADD.ToString();

                // The criteria table mixes Number columns (property id, operator, type, SL_NO)
                // with String columns for values and the three conditions.
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROPERTY_ID.ToString(), CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.OPERATOR.ToString(), CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.CONDITION1.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.CONDITION2.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.CONDITION3.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.SL_NO.ToString(), CEnumerator.DBManager.DataTypes.Number);

                oDs.Tables.Add(oDt);

                oDt = new DataTable();

                // The key-value table repeats PROCESS_ID, PROPERTY_KEY_VALUE and SL_NO from the
                // criteria table.
                oDt.TableName = CEnumerator.InputTablesUpdateView.INPUT_CRITERIA_ADD_KEYVALUE.ToString();

                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.SL_NO.ToString(), CEnumerator.DBManager.DataTypes.Number);


                oDs.Tables.Add(oDt);

                oDt = new DataTable();

                // Criteria to remove are identified only by PROCESS_ID and VIEW_CRITERIA_ID.
                oDt.TableName = CEnumerator.InputTablesUpdateView.INPUT_CRITERIA_REMOVE.ToString();

                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDt, CEnumerator.ColumnsToCheckUpdateView.VIEW_CRITERIA_ID.ToString(), CEnumerator.DBManager.DataTypes.Number);

                oDs.Tables.Add(oDt);

                // Makes PROCESS_ID alone the key of INPUT_MAIN, so the DataTable raises a
                // constraint error when a second row with the same PROCESS_ID is added. The key is
                // set after the table is in the DataSet and is found by name.
                oDs.Tables[CEnumerator.InputTablesUpdateView.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[] { oDs.Tables[CEnumerator.InputTablesUpdateView.INPUT_MAIN.ToString()].Columns[CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString()] };
            }
            finally
            {
                // The exit diagnosis runs even when building the schema throws.
                oDiagostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiagostics = null;
                oDt = null;
            }

            return oDs;
        }

        /// <summary>
        /// Returns Success only when both INPUT_MAIN and INPUT_VIEW_USER_DEFAULTS_ADD pass
        /// CTools.ValidateInputDataTable. Both validations always run, so messages from both tables
        /// are collected in one pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateView(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failure;
            string sTableName = String.Empty;
            string sMandatoryColumns = String.Empty;
            string sPrimaryKeyColumns = String.Empty;
            bool bMainTableValidation = false;
            bool bRequiredTableValidation = false;
            List<Wrench_Shared.CMessage> oValidationMessages = null;
            List<string> oDynamicMessageParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);


                if (oDsInput != null)
                {
                    oValidationMessages = new List<Wrench_Shared.CMessage>();

                    // As in the delete validator, this only records message 36, and the table
                    // checks below still decide the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 36, null), "", -1, -1, "", (int)CEnumerator.ObjectTypes.Object, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    }


                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = CEnumerator.InputTablesUpdateView.INPUT_MAIN.ToString();
                    // All seven INPUT_MAIN columns are mandatory, while the key list is the
                    // PROCESS_ID and VIEW_ID pair.
                    sMandatoryColumns = CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.VIEW_NAME.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.FILE_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.ACCESSIBILITY.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.IS_MODULE_DEFAULT.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.USAGE.ToString();
                    sPrimaryKeyColumns = CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.VIEW_ID.ToString();

                    bMainTableValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.DS_CA_DOCRECORD, ref oValidationMessages, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryKeyColumns);

                    //Validate user defaults
                    sTableName = CEnumerator.InputTablesUpdateView.INPUT_VIEW_USER_DEFAULTS_ADD.ToString();
                    // All four user-default columns are listed as mandatory for
                    // ValidateInputDataTable.
                    sMandatoryColumns = CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.LOGIN_NAME.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.OBJECT_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.IS_MODULE_DEFAULT_PERSONAL.ToString();
                    // DataTableCollection's name indexer returns null for a missing table. Key
                    // columns are passed only when the table exists and has rows, and otherwise an
                    // empty key list is sent. For example, a request without user defaults
                    // validates that table with no key columns.
                    if (oDsInput.Tables[CEnumerator.InputTablesUpdateView.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()] != null && oDsInput.Tables[CEnumerator.InputTablesUpdateView.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows.Count > 0)
                    {
                        sPrimaryKeyColumns = CEnumerator.ColumnsToCheckUpdateView.PROCESS_ID.ToString() + "," + CEnumerator.ColumnsToCheckUpdateView.LOGIN_NAME.ToString();
                    }
                    else
                    {
                        sPrimaryKeyColumns = string.Empty;
                    }

                    // This call reuses the same message list, so messages about the user-defaults
                    // table are added after those about INPUT_MAIN.
                    bRequiredTableValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.DS_CA_DOCRECORD, ref oValidationMessages, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryKeyColumns);

                    // A failure in either table alone makes the method return Failure.
                    if (bMainTableValidation && bRequiredTableValidation)
                    {
                        iReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet gets message 2, and neither table is validated.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 2, null), "", -1, -1, "",
                        (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
            }
            catch (Exception e)
            {
                oDynamicMessageParameters = new List<string>();
                oDynamicMessageParameters.Add(e.Message);

                // Exceptions raised while validating either table become message 1 with the
                // exception text.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DS_CA_DOCRECORD, 1, oDynamicMessageParameters), "", -1, -1, "",
                    (int)CEnumerator.ObjectTypes.Object, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The collected messages are moved to moBaton whether validation passed, failed or
                // threw.
                if (oValidationMessages != null && oValidationMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oValidationMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiagnostics = null;
                oValidationMessages = null;
                oDynamicMessageParameters = null;
            }

            return iReturnCode;
        }
    }
}
