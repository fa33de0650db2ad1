/*
 * Builds and checks the input for managing transaction type distribution lists on a project order.
 * GetSchemaManageTransTypeDistributionList returns an empty DataSet whose eight named tables and
 * typed columns set out what a caller must fill in, with INPUT_MAIN keyed on PROCESS_ID.
 * ValidateDataAddOrderTransTypeDistributionList takes such a filled DataSet and checks the main
 * table and the two add tables through CTools. It leaves any messages on the shared moBaton. Both
 * methods bracket their work with START and END diagnosis calls built on moBaton.
 */
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns a new, row-free DataSet on each call, so callers can fill it without affecting
        /// one another; the table and column names here are the ones the validator below looks up
        /// by string.
        /// </summary>
        public DataSet GetSchemaManageTransTypeDistributionList()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDtInput = null;
            // There is no catch, so an exception while building the schema reaches the caller, but
            // the END diagnosis in finally still runs.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                CTools oTools = new CTools(ref moBaton);
                oDsInput = new DataSet();

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                // USER_SL_NO and NO_OF_COPIES take an extra true argument that the other columns
                // here do not, and these are the two columns the validator leaves out of its
                // not-null check.
                oTools.AddInputDataColumn(ref oDtInput, "USER_SL_NO", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oDtInput, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                // INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                // INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                // INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);


                // INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.INTEGER);
                // USER_SL_NO gets the same extra true argument as in the add table above.
                oTools.AddInputDataColumn(ref oDtInput, "USER_SL_NO", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oDsInput.Tables.Add(oDtInput);


                // INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;



                // INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtInput, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR);
                oTools.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsInput.Tables.Add(oDtInput);

                // Setting the key makes PROCESS_ID unique and non-null in INPUT_MAIN, so adding a
                // second row with the same PROCESS_ID throws a ConstraintException, and Rows.Find
                // can look a row up by it.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDtInput = null;
            }
            // Reached only when building succeeded; after an exception the finally block runs and
            // the exception propagates instead.
            return oDsInput;
        }

        /// <summary>
        /// Returns SUCCESS only when all three table checks pass, and BLANK otherwise, including
        /// for null input, fewer than two tables, or an exception. Of the eight schema tables, only
        /// INPUT_MAIN and the two add tables are checked; the remove and external tables are not
        /// examined here.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAddOrderTransTypeDistributionList(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // BLANK is the default, so every early return or caught exception reports failure
            // without further assignments.
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.BLANK;
            String lsTableName = string.Empty;
            String lsColsToCheck = string.Empty;
            String lsNotNullCheckCols = string.Empty;
            List<CMessage> loErrs = null;
            List<string> loParams = null;
            Boolean lbRetVal1 = false;
            Boolean lbRetVal2 = false;
            Boolean lbRetVal3 = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if (oDsInput != null)
                {
                    loErrs = new List<CMessage>();
                    // With fewer than two tables, message 36 of the BIZLOGIC_ORDERS module is
                    // added and the method returns BLANK at once. The finally block still runs,
                    // but loErrs is empty, so nothing more is appended.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_ORDERS, 36, null), "");
                        return oRetVal;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    lsTableName = "INPUT_MAIN";
                    lsColsToCheck = "PROCESS_ID,ORDER_ID";
                    lsNotNullCheckCols = "PROCESS_ID,ORDER_ID";
                    // Each result is kept in its own flag, so all three checks run and add their
                    // errors to the same loErrs even when an earlier check has already failed.
                    lbRetVal1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PROJECTS, ref loErrs, ref oDsInput, lsTableName, lsColsToCheck, lsNotNullCheckCols);
                    
                    lsTableName = "INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION";
                    lsColsToCheck = "PROCESS_ID,LOGIN_NAME,USER_TYPE,TRANS_TYPE_CODE,USER_SL_NO,NO_OF_COPIES,DIST_LIST_ID";
                    // Not-null columns are named only when the table exists and has rows. For a
                    // missing or empty table an empty string is passed, while the column list is
                    // still passed, so a request that only fills INPUT_MAIN is not rejected for
                    // nulls in the add tables.
                    if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION") && oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                    {                        
                        // USER_SL_NO and NO_OF_COPIES appear in the checked columns but not here,
                        // so their values may be null.
                        lsNotNullCheckCols = "PROCESS_ID,LOGIN_NAME,USER_TYPE,TRANS_TYPE_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        lsNotNullCheckCols = string.Empty;
                    }
                    lbRetVal2 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PROJECTS, ref loErrs, ref oDsInput, lsTableName, lsColsToCheck, lsNotNullCheckCols);

                    lsTableName = "INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP";
                    lsColsToCheck = "PROCESS_ID,GROUP_CODE,USER_TYPE,TRANS_TYPE_CODE,DIST_LIST_ID";
                    if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") && oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                    {                        
                        // Unlike the individual add table, every checked column in the group table
                        // must also be non-null.
                        lsNotNullCheckCols = "PROCESS_ID,GROUP_CODE,USER_TYPE,TRANS_TYPE_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        lsNotNullCheckCols = string.Empty;
                    }
                    lbRetVal3 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PROJECTS, ref loErrs, ref oDsInput, lsTableName, lsColsToCheck, lsNotNullCheckCols);
                    // All three must pass. For example, if the main and individual tables pass but
                    // the group table fails, the result stays BLANK.
                    if (lbRetVal1 && lbRetVal2 && lbRetVal3)
                        oRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    // A null DataSet adds message 2 of BIZLOGIC_PROJECTS and returns BLANK.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PROJECTS, 2, null), "");
                }
            }
            catch (Exception ex)
            {
                loParams = new List<string>();
                loParams.Add(ex.Message);
                // The exception text is passed as the only parameter of message 1. oRetVal is
                // assigned only after all checks finish, so it is still BLANK here.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PROJECTS, 1, loParams),"");
            }
            finally
            {
                // This runs in finally, so collected validation errors reach moBaton on every
                // path. After an exception they are added after the exception message.
                if (loErrs != null && loErrs.Count > 0)
                    moBaton.Messages.AddRange(loErrs);

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                loErrs = null;
                lsColsToCheck = null;
                loParams = null;
            }
            return oRetVal;
        }
        
    }
}
