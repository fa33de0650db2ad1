/*
 * Validates and removes security user groups and security group properties, and validates removal
 * of security group property object details. Input arrives as a DataSet whose first INPUT_MAIN row
 * carries the key. A Remove method first calls its Validate method, which calls its ValidateData
 * method to check the table shape, then confirms the key exists and the logged-in user is an
 * administrator. The Remove method then runs two SQL statements inside one transaction that its
 * finally block commits or rolls back. Every method records diagnostics on entry and exit, and
 * reports problems by adding messages to the shared moBaton rather than throwing to the caller.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns Passed only when the input holds an INPUT_MAIN row that passes data validation,
        /// any non-empty GROUP_CODE exists in USER_GROUP_MSTR, and the login is an administrator;
        /// otherwise returns GenericError with the reasons added to moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveUserGroupPropertySecurityGroupWise(DataSet oDsInput)
        {
            ///* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // This BF call is paired with the AF call in the finally block, so diagnostics record
            // both entry and exit even on an early return or a caught exception.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            CDBManager dBManager = null;
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            DataSet oDsVerify = null;
            List<String> lsErrorList = null;
            // Starts true and is cleared by each failed check after its message is added, so every
            // failure is reported together instead of stopping at the first one.
            Boolean serverFailure = true;
            try
            {
                // An exception thrown here is caught by this method's own catch block, which turns
                // its message into an Exceptions message on moBaton and leaves rtnCode as
                // GenericError.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new System.Exception(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null, 1));
                }

                // Table-structure problems are reported by the called method itself, so this only
                // needs to return early; rtnCode still holds GenericError at this point.
                if (ValidateDataRemoveUserGroupPropertySecurityGroupWise((oDsInput)) == CEnumerator.ReturnCode.GenericError)
                {
                    return rtnCode;
                }

                dBManager = new CDBManager(ref moBaton);
                // The existence lookup runs only for a non-empty GROUP_CODE; an empty code skips
                // it and leaves serverFailure unchanged. Only the first INPUT_MAIN row is read.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString().Length > 0)
                {
                    oDsVerify = new DataSet();
                    // Builds a one-parameter DataSet of GROUP_CODE equal to the input value, which
                    // GetRowCount uses to count matching USER_GROUP_MSTR rows; a count below 1
                    // means the group is unknown.
                    CSQLManager.MakeParm(ref oDsVerify, "GROUP_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (dBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDsVerify) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDSEC, CMsgManager.ErrorCode.GROUP_UNAVAILABLE, null));
                        serverFailure = false;
                    }
                }

                // Checked independently of the group lookup, so a caller who is not an admin and
                // names a missing group gets both GROUP_UNAVAILABLE and DP_ADMIN_USER_ONLY, and
                // the method returns GenericError.
                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.DP_ADMIN_USER_ONLY, null));
                    serverFailure = false;
                }

                // Example: the group exists and the user is an admin, so serverFailure is still
                // true and the method returns Passed with no messages added.
                if (serverFailure) { rtnCode = CEnumerator.ReturnCode.Passed; }
            }
            catch (Exception ex)
            {
                // Any exception, including the input-guard throw, is reported here and the method
                // returns GenericError instead of propagating it.
                lsErrorList = new List<string>();
                lsErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lsErrorList));
            }
            finally
            {
                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;

                lsErrorList = null;
            }
            return rtnCode;

        }	// End of Method : ValidateRemoveUserGroupPropertySecurityGroupWise
        /// <summary>
        /// Deletes the first INPUT_MAIN row's GROUP_CODE through two SQL statements run in one
        /// transaction, returning Passed only when validation, execution and commit all succeed.
        /// </summary>
        private CEnumerator.ReturnCode RemoveUserGroupPropertySecurityGroupWise(DataSet oDsInput)
        {
            /* BIZLOGIC : Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* BIZLOGIC : Diagnostics > Loading My Class Finished, UNPROTECTED */

            CDBManager dBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            CEnumerator.ReturnCode transRtn = CEnumerator.ReturnCode.NOTASSIGNED;

            List<String> lserrList = null;
            List<String> lsSQL = null;
            List<String> lsBenchMark = null;
            try
            {
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new System.Exception(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null, 1));
                }

                // Validation adds its own messages; returning here happens before any transaction
                // is opened, so transRtn stays NOTASSIGNED and the finally block neither commits
                // nor rolls back.
                if (ValidateRemoveUserGroupPropertySecurityGroupWise((oDsInput)) == CEnumerator.ReturnCode.GenericError)
                {
                    return rtnCode;
                }
                
                // The Tran statement is queued ahead of the Hdr statement, and ExecuteSQL receives
                // them in that order. GetSQL receives the group code as the single entry of
                // lsBenchMark to build each statement.
                lsSQL = new List<String>();
                lsBenchMark = new List<String>();
                lsBenchMark.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString());
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MSG, CEnumerator.SQL.ORDSEC.RemoveSecurityUserGroup_Tran, lsBenchMark));
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MSG, CEnumerator.SQL.ORDSEC.RemoveSecurityUserGroup_Hdr, lsBenchMark));
                
                // Both objects are created before transRtn can become Passed, so the finally block
                // only uses them after they exist.
                dBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // If BeginTransaction reports GenericError, the method returns at once; transRtn
                // is not Passed, so the finally block does not try to commit or roll back.
                transRtn = dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTransaction);
                if (transRtn == CEnumerator.ReturnCode.GenericError)
                {
                    return CEnumerator.ReturnCode.GenericError;
                }
                // Both statements were just queued, so the count is 2 and ExecuteSQL always runs;
                // a non-Passed result leaves rtnCode at GenericError, which sends the finally
                // block down the rollback path.
                if (lsSQL.Count > 0 && dBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return rtnCode;
                }
                // Reached only after both statements ran; the finally block still has to commit
                // before Passed is returned.
                rtnCode = CEnumerator.ReturnCode.Passed;

            }
            catch (Exception ex)
            {
                lserrList = new List<String>();
                lserrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lserrList));
            }
            finally
            {
                /* APPCODE: Diagnostics */
                if (rtnCode == CEnumerator.ReturnCode.Passed)
                {
                    // Commit is attempted only when the transaction was actually opened; transRtn
                    // is reset first to mark the transaction as closed.
                    if (transRtn == CEnumerator.ReturnCode.Passed)
                    {
                        transRtn = CEnumerator.ReturnCode.NOTASSIGNED;
                        if (dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTransaction)
                            != CEnumerator.ReturnCode.Passed)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveSecGroupProperty" + "\t"
                                                    + " Transaction Commit Failed",
                                                    null);
                            // A failed commit is logged through TransactionErrorLogger and turns
                            // the result to GenericError, so the caller never sees Passed for
                            // uncommitted work.
                            rtnCode = CEnumerator.ReturnCode.GenericError;
                        }
                    }
                }
                else
                {
                    // Reached after an ExecuteSQL failure or an exception raised once the
                    // transaction is open; the rollback undoes the queued deletes together.
                    if (transRtn == CEnumerator.ReturnCode.Passed)
                    {
                        transRtn = CEnumerator.ReturnCode.NOTASSIGNED;
                        if (dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBackTransaction) != CEnumerator.ReturnCode.Passed)
                        {
                            oTools.TransactionErrorLogger("Method Name :RemoveeSecGroupProperty" + "\t"
                                                    + " Transaction Rollback Failed",
                                                    null);
                            // A failed rollback is logged; rtnCode was already GenericError on
                            // this path, so the result does not change.
                            rtnCode = CEnumerator.ReturnCode.GenericError;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;

                lserrList = null;
            }
            return rtnCode;

        }	// End of Method : RemoveUserGroupPropertySecurityGroupWise

        /// <summary>
        /// Builds an empty INPUT_MAIN table with string columns PROCESS_ID and
        /// SEC_GROUP_PROPERTY_ID, describing the input expected by the property-wise removal. It
        /// has no catch block, so any error propagates to the caller after the AF diagnostic runs.
        /// </summary>
        private DataSet GetSchemaRemoveUserGroupPropertySecurityPropertyWise()
        {
            /* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            DataSet oDsSchema = null;
            DataTable oDtSchema = null;
            try
            {
                CTools oTools = new CTools(ref moBaton);
                oDsSchema = new DataSet();

                oDtSchema = new DataTable(); oDtSchema.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "SEC_GROUP_PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false);
                oDsSchema.Tables.Add(oDtSchema);
                // PROCESS_ID alone is the table key, so two rows with the same PROCESS_ID cannot
                // both be added to a table built from this schema.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;
                oDtSchema = null;

            }
            return oDsSchema;
        }	// End of Method : GetSchemaRemoveUserGroupPropertySecurityPropertyWise
        /// <summary>
        /// Checks the input DataSet's structure for property-wise removal and returns Passed only
        /// when ValidateInputDataTable accepts INPUT_MAIN. Every message found is added to moBaton
        /// in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveUserGroupPropertySecurityPropertyWise(DataSet oDsInput)
        {
            /* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            List<CMessage> lsMessage = null;
            List<String> lsErrorList = null;

            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sForeignKey = string.Empty;

            try
            {
                // A null DataSet is reported directly to moBaton and returns GenericError before
                // lsMessage exists; the finally block's null check covers that case.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null));
                    return rtnCode;
                }

                lsMessage = new List<CMessage>();

                // A table count other than one only queues a message and does not return, so the
                // ValidateInputDataTable result set below is the only thing that decides rtnCode
                // here.
                if (oDsInput.Tables.Count != 1)
                {
                    lsMessage.Add(CMsgManager.GetMessage(CEnumerator.Modules.DASWS, CMsgManager.ErrorCode.INVALID_INPUT_DOC_STRUCTURE));
                }

                CTools oTools = new CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                // Comma-separated column lists passed unchanged to ValidateInputDataTable as the
                // key and foreign-key arguments for INPUT_MAIN.
                sPrimaryKey = "PROCESS_ID,SEC_GROUP_PROPERTY_ID";
                sForeignKey = "PROCESS_ID,SEC_GROUP_PROPERTY_ID";

                if (oTools.ValidateInputDataTable(CEnumerator.Modules.MSG, ref lsMessage, ref oDsInput,
                    sTableName,
                    sPrimaryKey,
                    sForeignKey, null))
                {
                    rtnCode = CEnumerator.ReturnCode.Passed;
                }
            }
            catch (Exception ex)
            {
                lsErrorList = new List<String>();
                lsErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lsErrorList));
            }
            finally
            {
                // Runs on every exit, so messages gathered before an exception are still added to
                // moBaton ahead of the exit diagnostic.
                if (lsMessage != null && lsMessage.Count > 0)
                    moBaton.Messages.AddRange(lsMessage);

                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;
                lsMessage = null;
                lsErrorList = null;
            }
            return rtnCode;
        }	// End of method ValidateDataRemoveUserGroupPropertySecurityPropertyWise

        /// <summary>
        /// Returns Passed only when the data validation passes, SEC_GROUP_PROPERTY_ID from the
        /// first INPUT_MAIN row exists in SEC_GROUP_PROPERTY_HDR, and the login is an
        /// administrator. Unlike the group-wise check, the lookup runs even when the id is empty.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveUserGroupPropertySecurityPropertyWise(DataSet oDsInput)
        {
            ///* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            DataSet oDsVerify = null;
            List<String> lsErrorList = null;
            Boolean serverFailure = true;
            try
            {
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new System.Exception(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null, 1));
                }

                if (ValidateDataRemoveUserGroupPropertySecurityPropertyWise((oDsInput)) == CEnumerator.ReturnCode.GenericError)
                {
                    return rtnCode;
                }

                CDBManager dBManager = new CDBManager(ref moBaton);
                oDsVerify = new DataSet();
                CSQLManager.MakeParm(ref oDsVerify, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_GROUP_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A count below 1 adds SEC_PROPERTY_UNAVAILABLE and clears serverFailure, but the
                // admin check below still runs, so both failures can be reported together.
                if (dBManager.GetRowCount("SEC_GROUP_PROPERTY_HDR", "SEC_GROUP_PROPERTY_ID", oDsVerify) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDSEC, CMsgManager.ErrorCode.SEC_PROPERTY_UNAVAILABLE, null));
                    serverFailure = false;
                }

                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.DP_ADMIN_USER_ONLY, null));
                    serverFailure = false;
                }

                // Example: the property exists but the user is not an admin, so serverFailure is
                // false and the method returns GenericError with one DP_ADMIN_USER_ONLY message.
                if (serverFailure) { rtnCode = CEnumerator.ReturnCode.Passed; }
            }
            catch (Exception ex)
            {
                lsErrorList = new List<String>();
                lsErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lsErrorList));
            }
            finally
            {
                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;

                lsErrorList = null;
            }
            return rtnCode;

        }	// End of Method : ValidateRemoveUserGroupPropertySecurityPropertyWise
        /// <summary>
        /// Removes the property named by the first INPUT_MAIN row's SEC_GROUP_PROPERTY_ID using the
        /// same validate, execute and commit-or-rollback sequence as the group-wise removal.
        /// </summary>
        private CEnumerator.ReturnCode RemoveUserGroupPropertySecurityPropertyWise(DataSet oDsInput)
        {
            /* BIZLOGIC : Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* BIZLOGIC : Diagnostics > Loading My Class Finished, UNPROTECTED */

            CDBManager dBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            CEnumerator.ReturnCode transRtn = CEnumerator.ReturnCode.NOTASSIGNED;

            List<String> lserrList = null;
            List<String> lsSQL = null;
            List<String> lsBenchMark = null;
            try
            {
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new System.Exception(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null, 1));
                }

                if (ValidateRemoveUserGroupPropertySecurityPropertyWise((oDsInput)) == CEnumerator.ReturnCode.GenericError)
                {
                    return rtnCode;
                }

                lsSQL = new List<String>();
                lsBenchMark = new List<String>();
                // The property id is the only argument GetSQL receives for both statements; the
                // Tran statement is queued before the Hdr statement.
                lsBenchMark.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_GROUP_PROPERTY_ID"].ToString());
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MSG, CEnumerator.SQL.ORDSEC.RemoveSecurityGroupProperty_Tran, lsBenchMark));
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MSG, CEnumerator.SQL.ORDSEC.RemoveSecurityGroupProperty_Hdr, lsBenchMark));

                dBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A GenericError here returns immediately with no open transaction, and the
                // finally block skips both commit and rollback because transRtn is not Passed.
                transRtn = dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTransaction);
                if (transRtn == CEnumerator.ReturnCode.GenericError)
                {
                    return CEnumerator.ReturnCode.GenericError;
                }
                // The list always holds two statements, so ExecuteSQL always runs; a failure keeps
                // rtnCode at GenericError and leads to rollback.
                if (lsSQL.Count > 0 && dBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return rtnCode;
                }
                rtnCode = CEnumerator.ReturnCode.Passed;

            }
            catch (Exception ex)
            {
                lserrList = new List<String>();
                lserrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lserrList));
            }
            finally
            {
                /* APPCODE: Diagnostics */
                if (rtnCode == CEnumerator.ReturnCode.Passed)
                {
                    // Commit only when the transaction was opened; a failed commit is logged and
                    // the result becomes GenericError.
                    if (transRtn == CEnumerator.ReturnCode.Passed)
                    {
                        transRtn = CEnumerator.ReturnCode.NOTASSIGNED;
                        if (dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTransaction)
                            != CEnumerator.ReturnCode.Passed)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveSecGroupProperty" + "\t"
                                                    + " Transaction Commit Failed",
                                                    null);
                            rtnCode = CEnumerator.ReturnCode.GenericError;
                        }
                    }
                }
                else
                {
                    // Rolls back after an execution failure or an exception raised while the
                    // transaction was open; validation failures never reach here because no
                    // transaction was opened.
                    if (transRtn == CEnumerator.ReturnCode.Passed)
                    {
                        transRtn = CEnumerator.ReturnCode.NOTASSIGNED;
                        if (dBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBackTransaction) != CEnumerator.ReturnCode.Passed)
                        {
                            oTools.TransactionErrorLogger("Method Name :RemoveeSecGroupProperty" + "\t"
                                                    + " Transaction Rollback Failed",
                                                    null);
                            rtnCode = CEnumerator.ReturnCode.GenericError;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;

                lserrList = null;
            }
            return rtnCode;

        }	// End of Method : RemoveUserGroupPropertySecurityPropertyWise

        /// <summary>
        /// Builds an empty INPUT_MAIN table with string columns PROCESS_ID and SEC_OBJECT_DTL_ID,
        /// keyed on PROCESS_ID alone, for the object-detail input. Errors propagate to the caller
        /// after the AF diagnostic.
        /// </summary>
        private DataSet GetSchemaRemoveUserGroupPropertySecurityObjectDetailWise()
        {
            /* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            DataSet oDsSchema = null;
            DataTable oDtSchema = null;
            try
            {
                CTools oTools = new CTools(ref moBaton);
                oDsSchema = new DataSet();

                oDtSchema = new DataTable(); oDtSchema.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "SEC_OBJECT_DTL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false);
                oDsSchema.Tables.Add(oDtSchema);
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;
                oDtSchema = null;

            }
            return oDsSchema;
        }	// End of Method : GetSchemaRemoveUserGroupPropertySecurityObjectDetailWise
        /// <summary>
        /// Checks the input DataSet's structure for object-detail removal, with INPUT_MAIN
        /// validated against the PROCESS_ID and SEC_OBJECT_DTL_ID column lists. It returns Passed
        /// only when ValidateInputDataTable accepts it and moves all gathered messages to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveUserGroupPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            /* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            List<CMessage> lsMessage = null;
            List<String> lsErrorList = null;

            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sForeignKey = string.Empty;

            try
            {
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null));
                    return rtnCode;
                }

                lsMessage = new List<CMessage>();

                // A wrong table count queues INVALID_INPUT_DOC_STRUCTURE but validation continues,
                // so a DataSet with an extra table can still return Passed here while carrying
                // that message.
                if (oDsInput.Tables.Count != 1)
                {
                    lsMessage.Add(CMsgManager.GetMessage(CEnumerator.Modules.DASWS, CMsgManager.ErrorCode.INVALID_INPUT_DOC_STRUCTURE));
                }

                CTools oTools = new CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                sPrimaryKey = "PROCESS_ID,SEC_OBJECT_DTL_ID";
                sForeignKey = "PROCESS_ID,SEC_OBJECT_DTL_ID";

                if (oTools.ValidateInputDataTable(CEnumerator.Modules.MSG, ref lsMessage, ref oDsInput,
                    sTableName,
                    sPrimaryKey,
                    sForeignKey, null))
                {
                    rtnCode = CEnumerator.ReturnCode.Passed;
                }
            }
            catch (Exception ex)
            {
                lsErrorList = new List<String>();
                lsErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lsErrorList));
            }
            finally
            {
                // Moves any collected messages to moBaton on every exit, including after an
                // exception.
                if (lsMessage != null && lsMessage.Count > 0)
                    moBaton.Messages.AddRange(lsMessage);

                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;
                lsMessage = null;
                lsErrorList = null;
            }
            return rtnCode;
        }	// End of method ValidateDataRemoveUserGroupPropertySecurityObjectDetailWise

        /// <summary>
        /// Returns Passed only when the data validation passes, SEC_OBJECT_DTL_ID from the first
        /// INPUT_MAIN row exists in SEC_GROUP_PROPERTY_OBJECT_DTL, and the login is an
        /// administrator. Each failed check adds its own message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveUserGroupPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            ///* Diagnostics > BF, UNPROTECTED > Declarations. Inits and Start */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BF);
            /* Diagnostics End */

            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.GenericError;
            DataSet oDsVerify = null;
            List<String> lsErrorList = null;
            Boolean serverFailure = true;
            try
            {
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new System.Exception(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.PROGRAM_INPUT, null, 1));
                }

                if (ValidateDataRemoveUserGroupPropertySecurityObjectDetailWise((oDsInput)) == CEnumerator.ReturnCode.GenericError)
                {
                    return rtnCode;
                }

                CDBManager dBManager = new CDBManager(ref moBaton);
                oDsVerify = new DataSet();
                CSQLManager.MakeParm(ref oDsVerify, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A missing object detail is reported with the same SEC_PROPERTY_UNAVAILABLE
                // message used by the property-wise check.
                if (dBManager.GetRowCount("SEC_GROUP_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", oDsVerify) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDSEC, CMsgManager.ErrorCode.SEC_PROPERTY_UNAVAILABLE, null));
                    serverFailure = false;
                }

                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.DP_ADMIN_USER_ONLY, null));
                    serverFailure = false;
                }

                // Example: the detail id is found and the user is an admin, so no message is added
                // and Passed is returned; any single failed check leaves GenericError.
                if (serverFailure) { rtnCode = CEnumerator.ReturnCode.Passed; }
            }
            catch (Exception ex)
            {
                lsErrorList = new List<String>();
                lsErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSG, CMsgManager.ErrorCode.Exceptions, lsErrorList));
            }
            finally
            {
                /* Diagnostics */
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AF);
                oDiagnostics = null;

                lsErrorList = null;
            }
            return rtnCode;

        }	// End of Method : ValidateRemoveUserGroupPropertySecurityObjectDetailWise
    }
}
