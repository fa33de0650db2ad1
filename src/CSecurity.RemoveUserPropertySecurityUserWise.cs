/*
 * Removes a user's property-security assignments, either by user (keyed by USER_ID) or by property
 * (keyed by SEC_USER_PROPERTY_ID), and validates input for an object-detail variant keyed by
 * SEC_OBJECT_DTL_ID. Each variant follows the same chain: a GetSchema method builds the expected
 * INPUT_MAIN table, a ValidateData method checks columns and table shape, a Validate method adds
 * existence and admin-rights checks, and a Remove method builds SQL from the first input row and
 * runs it in one database transaction. Every step reports problems by adding CMessage entries to
 * the shared moBaton.Messages and returning Fail instead of throwing. Because each Remove calls
 * its Validate, which calls its ValidateData, callers only need to invoke the Remove method.
 */
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using System.Net.Security;
using static Wrench_Utilities.CTools;
using System.Linq;



namespace PelvaNix
{
	public partial class CSecurity
	{
        /// <summary>
        /// Runs after ValidateDataRemoveUserPropertySecurityUserWise and adds the business rules:
        /// the user must exist in USER_MSTR and the logged-in caller must be an admin. Both rules
        /// are checked even if the first fails, so every reason is reported together. Returns
        /// Success only when no rule cleared bIsSuccess; an exception becomes an EXCEPTION message
        /// and a Fail result.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveUserPropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Fail so that an early return or a caught exception both yield Fail without
            // extra assignments.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet oDsTables = null;
            List<string> oListError = null;
            // Each failed rule clears this flag instead of returning, which lets later rules still
            // add their own messages.
            bool bIsSuccess = true;

            try
            {
                // The matching Stop call sits in finally, so the Start/Stop pair stays balanced on
                // early returns and exceptions alike.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                // Rejects a null set, an empty set, a set without INPUT_MAIN, or an INPUT_MAIN
                // with no rows. The thrown exception is caught below, so the caller gets Fail plus
                // an EXCEPTION message wrapping the INCOMPLETE_DETAILS text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                }
                #endregion
                #region Validate Data
                // The data validator has already written its own messages, so this returns Fail
                // without adding more.
                if (ValidateDataRemoveUserPropertySecurityUserWise(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return nReturnCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                #region Validate Business Rules
                // Only the first row is examined. An empty USER_ID (for example a DBNull, whose
                // ToString gives an empty string) skips the existence check entirely, so only the
                // admin rule can fail in that case.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString().Length > 0)
                {
                    oDsTables = new DataSet();
                    // Builds a one-condition filter, USER_ID equal to the input value, typed as a
                    // number, into the fresh oDsTables set.
                    CSQLManager.MakeParm(ref oDsTables, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // Fewer than one matching row in USER_MSTR means the user does not exist,
                    // which fails the rule.
                    if (oDBManager.GetRowCount("USER_MSTR", "USER_ID", oDsTables) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, CMsgESecurity.UserInvalid));
                        bIsSuccess = false;
                    }
                }
                CTools oTools = new CTools(ref moBaton);
                // Checked against the login name carried in moBaton, independent of the outcome of
                // the user check above.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.USER_IS_NOT_AUTHORIZED));
                    bIsSuccess = false;
                }
                #endregion
                #region Return Code
                if (bIsSuccess)
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception er)
            {
                // The exception text is wrapped in a one-item list because GetMessage takes its
                // substitution values as a list.
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                // Runs on every exit path, including the early return after data validation.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oListError = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Validates the request, then deletes the user's property-security rows using two SQL
        /// statements built from USER_ID, inside one transaction. The try block only starts the
        /// transaction and runs the SQL; the finally block decides whether to commit or roll back,
        /// based on returnCode and whether Start succeeded.
        /// </summary>
        private CEnumerator.ReturnCode RemoveUserPropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Fail;
            // Holds the result of starting the transaction; finally commits or rolls back only
            // when this equals Success.
            CEnumerator.ReturnCode transReturn = default(CEnumerator.ReturnCode);
            List<string> oListError = null;
            List<string> oListSql = null;
            List<string> oListParam = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                // Same shape guard as the validator; a failure here throws before any transaction
                // exists, so finally has nothing to end.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                }
                #endregion
                #region Validate
                // Full validation, covering both data shape and business rules; its messages are
                // already in moBaton.
                if (ValidateRemoveUserPropertySecurityUserWise(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return returnCode;
                }
                #endregion
                oListSql = new List<string>();
                oListParam = new List<string>();
                // One parameter list is shared by both statements, holding the first row's
                // USER_ID; any further rows in INPUT_MAIN are ignored.
                oListParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString());
                // Both statements go into one list so they run together inside the transaction
                // started below and are committed or rolled back as a unit.
                oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CSQLEBizLogic.PROPERTY_SEC_REMOVE_USER_DTL_DEP, oListParam));
                oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CSQLEBizLogic.PROPERTY_SEC_REMOVE_USER_HDR_DEP, oListParam));
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // The transaction starts only after the SQL text is built, so a failure while
                // building statements cannot leave a transaction open.
                transReturn = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // Returning here leaves returnCode at Fail, and because transReturn is not
                // Success, finally neither commits nor rolls back.
                if (transReturn == CEnumerator.ReturnCode.Fail)
                {
                    return CEnumerator.ReturnCode.Fail;
                }
                // Two statements were added just above, so this test always passes here.
                if (oListSql.Count > 0)
                {
                    // A failed execution returns with returnCode still Fail, which sends finally
                    // into the rollback branch.
                    if (oDBManager.ExecuteSQL(oListSql) != CEnumerator.ReturnCode.Success)
                    {
                        return returnCode;
                    }
                }
                // Reached only after both statements ran; finally then commits, and the method's
                // closing return reports the result of that commit.
                returnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                // Commits when the work succeeded, otherwise rolls back, and in both cases only if
                // the transaction was actually started.
                if (returnCode == CEnumerator.ReturnCode.Success)
                {
                    if (transReturn == CEnumerator.ReturnCode.Success)
                    {
                        // Marks the transaction as no longer open before ending it.
                        transReturn = CEnumerator.ReturnCode.Fail;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveSecGroupProperty" + "\t" + " Transaction Commit Failed", null);
                            // The success path reaches the return after finally, so this downgrade
                            // is what the caller receives even though the statements ran.
                            returnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                {
                    if (transReturn == CEnumerator.ReturnCode.Success)
                    {
                        transReturn = CEnumerator.ReturnCode.Fail;
                        // A failed rollback is logged through TransactionErrorLogger; returnCode
                        // is already Fail on this branch.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name :RemoveeSecGroupProperty" + "\t" + " Transaction Rollback Failed", null);
                            returnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                // Diagnostics stop last, after the transaction has been closed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oListError = null;
            }
            return returnCode;
        }
        /// <summary>
        /// Builds the empty input template for property-wise removal: one INPUT_MAIN table with
        /// numeric PROCESS_ID and SEC_USER_PROPERTY_ID columns. PROCESS_ID is made the primary key,
        /// so the DataTable rejects a second row with the same PROCESS_ID. There is no catch, so
        /// any exception reaches the caller, while finally still stops diagnostics.
        /// </summary>
        private DataSet GetSchemaRemoveUserPropertySecurityPropertyWise()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oDataSet = new DataSet();
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                #region Add_Column
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number,
                    false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number,
                    false, false, null, null, null, false, false, 0);
                // The table is added to the set first, and the key is then set through the set's
                // table reference.
                oDataSet.Tables.Add(oDataTable);
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                #endregion
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDataTable = null;
            }
            return oDataSet;
        }
        /// <summary>
        /// Checks the structure of a property-wise request. A null set adds INCOMPLETE_DETAILS and
        /// returns Fail directly, without throwing. Other findings are gathered in oMessages and
        /// copied to moBaton in finally, so they are kept even if an exception occurs partway
        /// through.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveUserPropertySecurityPropertyWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            List<string> oListError = null;
            string sTableName = string.Empty;
            string sMasterColumns = string.Empty;
            string sFindColumns = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                    return nReturnCode;
                }
                oMessages = new List<CMessage>();
                // Validate only one input table "INPUT_MAIN"
                if (oDsInput.Tables.Count != 1)
                {
                    // This message is only queued; the return code below comes solely from
                    // ValidateInputDataTable.
                    oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench, CMsgEWrench.SHEET_HAS_UNFORMED_TABLES));
                }
                #endregion
                #region Validate Set Columns
                CTools oTools = new CTools(ref moBaton);
                sTableName = "INPUT_MAIN";
                // The column lists are comma-separated and match the columns built by
                // GetSchemaRemoveUserPropertySecurityPropertyWise.
                sMasterColumns = "PROCESS_ID,SEC_USER_PROPERTY_ID";
                sFindColumns = "PROCESS_ID,SEC_USER_PROPERTY_ID";
                // oMessages is passed by reference so the tool's findings land in the same list
                // that finally flushes to moBaton.
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName, sMasterColumns, sFindColumns, null))
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                // Copies every queued message in one step; the null check covers the early return
                // made before the list was created.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oMessages = null;
                oListError = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Business rules for property-wise removal: the SEC_USER_PROPERTY_ID must exist in
        /// SEC_USER_PROPERTY_HDR, and the caller must be an admin. Unlike the user-wise version,
        /// the existence check runs without first testing for an empty value. Both rules are
        /// evaluated, and Success requires both to pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveUserPropertySecurityPropertyWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet oDsTables = null;
            List<string> oListError = null;
            bool bIsSuccess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                }
                #endregion
                #region Validate Data
                // Stops before any database work when the structure check fails; that method has
                // already recorded its messages.
                if (ValidateDataRemoveUserPropertySecurityPropertyWise(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return nReturnCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                #region Validate Business Rules
                oDsTables = new DataSet();
                // Takes the id from the first row only, and filters on SEC_USER_PROPERTY_ID equal
                // to that value.
                CSQLManager.MakeParm(ref oDsTables, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // No matching header row means there is nothing to remove, which is reported as
                // SecurityIDNotFound.
                if (oDBManager.GetRowCount("SEC_USER_PROPERTY_HDR", "SEC_USER_PROPERTY_ID", oDsTables) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, CMsgESecurity.SecurityIDNotFound));
                    bIsSuccess = false;
                }
                CTools oTools = new CTools(ref moBaton);
                // Same admin gate as the other validators; failing it adds USER_IS_NOT_AUTHORIZED
                // but does not stop evaluation.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.USER_IS_NOT_AUTHORIZED));
                    bIsSuccess = false;
                }
                #endregion
                #region Return Code
                if (bIsSuccess)
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oListError = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Property-wise counterpart of RemoveUserPropertySecurityUserWise: validates, builds two
        /// statements keyed by SEC_USER_PROPERTY_ID, runs them in one transaction, and commits or
        /// rolls back in finally. The rules for when the transaction is ended match the user-wise
        /// method.
        /// </summary>
        private CEnumerator.ReturnCode RemoveUserPropertySecurityPropertyWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Fail;
            CEnumerator.ReturnCode transReturn = default(CEnumerator.ReturnCode);
            List<string> oListError = null;
            List<string> oListSql = null;
            List<string> oListParam = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                }
                #endregion
                #region Validate
                if (ValidateRemoveUserPropertySecurityPropertyWise(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return returnCode;
                }
                #endregion
                oListSql = new List<string>();
                oListParam = new List<string>();
                // Only the first row's SEC_USER_PROPERTY_ID is used, and both statements share it
                // as their single parameter.
                oListParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString());
                // The header statement and the group-detail statement are sent together, so they
                // succeed or fail as one transaction.
                oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CSQLEBizLogic.PROPERTY_SEC_REMOVE_HDR_DEP, oListParam));
                oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CSQLEBizLogic.PROPERTY_SEC_REMOVE_GROUP_DTL_DEP, oListParam));
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // If Start fails, the method returns Fail at once and finally skips both commit
                // and rollback because transReturn is not Success.
                transReturn = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if (transReturn == CEnumerator.ReturnCode.Fail)
                {
                    return CEnumerator.ReturnCode.Fail;
                }
                if (oListSql.Count > 0)
                {
                    // Any result other than Success leaves returnCode at Fail, which sends finally
                    // into rollback.
                    if (oDBManager.ExecuteSQL(oListSql) != CEnumerator.ReturnCode.Success)
                    {
                        return returnCode;
                    }
                }
                // Setting Success here is the only way finally takes the commit branch.
                returnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                if (returnCode == CEnumerator.ReturnCode.Success)
                {
                    if (transReturn == CEnumerator.ReturnCode.Success)
                    {
                        transReturn = CEnumerator.ReturnCode.Fail;
                        // A failed commit is logged and turns the result into Fail, which the
                        // closing return then passes to the caller.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveSecUserProperty" + "\t" + " Transaction Commit Failed", null);
                            returnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                {
                    if (transReturn == CEnumerator.ReturnCode.Success)
                    {
                        transReturn = CEnumerator.ReturnCode.Fail;
                        // Reached after a validation or execution failure, or an exception, once
                        // the transaction has started; a failed rollback is logged.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name :RemoveeSecUserProperty" + "\t" + " Transaction Rollback Failed", null);
                            returnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oListError = null;
            }
            return returnCode;
        }
        /// <summary>
        /// Builds the empty input template for object-detail-wise removal: INPUT_MAIN with numeric
        /// PROCESS_ID and SEC_OBJECT_DTL_ID columns, keyed on PROCESS_ID so that duplicate process
        /// ids are rejected. Exceptions are not caught here and reach the caller.
        /// </summary>
        private DataSet GetSchemaRemoveUserPropertySecurityObjectDetailWise()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oDataSet = new DataSet();
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                #region Add_Column
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number,
                    false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Number,
                    false, false, null, null, null, false, false, 0);
                oDataSet.Tables.Add(oDataTable);
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                #endregion
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDataTable = null;
            }
            return oDataSet;
        }
        /// <summary>
        /// Structure check for object-detail requests, following the same rules as the
        /// property-wise version: a null set fails at once, an extra-table warning is queued,
        /// ValidateInputDataTable alone decides the result, and every queued message is flushed to
        /// moBaton in finally.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveUserPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            List<string> oListError = null;
            string sTableName = string.Empty;
            string sMasterColumns = string.Empty;
            string sFindColumns = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                    return nReturnCode;
                }
                oMessages = new List<CMessage>();
                // Validate only one input table "INPUT_MAIN"
                if (oDsInput.Tables.Count != 1)
                {
                    oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench, CMsgEWrench.SHEET_HAS_UNFORMED_TABLES));
                }
                #endregion
                #region Validate Set Columns
                CTools oTools = new CTools(ref moBaton);
                sTableName = "INPUT_MAIN";
                // These column names must match the columns built by
                // GetSchemaRemoveUserPropertySecurityObjectDetailWise.
                sMasterColumns = "PROCESS_ID,SEC_OBJECT_DTL_ID";
                sFindColumns = "PROCESS_ID,SEC_OBJECT_DTL_ID";
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName, sMasterColumns, sFindColumns, null))
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                // The flush runs on success, failure and exception paths alike.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oMessages = null;
                oListError = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Business rules for object-detail removal: the SEC_OBJECT_DTL_ID from the first row must
        /// exist in SEC_USER_PROPERTY_OBJECT_DTL, and the caller must be an admin. Both checks run,
        /// Success requires both, and exceptions become an EXCEPTION message with Fail.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveUserPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet oDsTables = null;
            List<string> oListError = null;
            bool bIsSuccess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #region Check Valid Input
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.INCOMPLETE_DETAILS));
                }
                #endregion
                #region Validate Data
                if (ValidateDataRemoveUserPropertySecurityObjectDetailWise(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return nReturnCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                #region Validate Business Rules
                oDsTables = new DataSet();
                // Filter of SEC_OBJECT_DTL_ID equal to the first row's value, typed as a number.
                CSQLManager.MakeParm(ref oDsTables, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // A count below one means the detail row is absent, reported with the same
                // SecurityIDNotFound message as the property-wise check.
                if (oDBManager.GetRowCount("SEC_USER_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", oDsTables) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, CMsgESecurity.SecurityIDNotFound));
                    bIsSuccess = false;
                }
                CTools oTools = new CTools(ref moBaton);
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.USER_IS_NOT_AUTHORIZED));
                    bIsSuccess = false;
                }
                #endregion
                #region Return Code
                if (bIsSuccess)
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception er)
            {
                oListError = new List<string>();
                oListError.Add(er.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsgEBizLogic.EXCEPTION, oListError));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oListError = null;
            }
            return nReturnCode;
        }
    }
}
