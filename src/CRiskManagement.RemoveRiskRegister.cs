/*
 * Updates and removes risk registers for the partial CRiskManagement class, pairing each public
 * operation with a private validator that it calls first. The validators check the input, confirm
 * the register exists by row count and confirm Modify access through CSecurity. The update
 * validator also rejects a reference number already used by another register, and the remove
 * validator can skip the security check. UpdateRiskRegister builds a SET clause from the supplied
 * fields and runs one statement. RemoveRiskRegister opens a transaction, removes each of the
 * register's risks through RemoveRisk, and commits or rolls back. Both write an audit entry
 * through AuditChange and LogOperation after their database work.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region UpdateRiskRegister

        /// <summary>
        /// This method validates the UpdateRiskRegister
        /// </summary>
        /// <param name="oUpdateRiskRegister">UpdateRiskRegister Object</param>
        /// <returns>returns the success as 1 & failure as -1</returns>
        private CEnumerator.ReturnCode ValidateUpdateRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oUpdateRiskRegister)
        {
            // Any early return leaves Failure; only reaching the end of the try block turns it
            // into Success.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet loDataSet = null;
            List<string> loSubParam = null;
            try
            {         
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #region UpdateRiskRegister parameter validation 
                // Message numbers in this file come from the RSKMGT module except for the
                // duplicate check further down.
                if (oUpdateRiskRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 2, null));
                    return lnReturnCode;
                }
                #endregion

                #region get Security Mgmt related Details
                oCDBManager = new CDBManager(ref moBaton);
                #endregion

                #region RiskRegister Loading

                loDataSet = new DataSet();
                // The register id is nullable and read with .Value, so a missing id throws here
                // and the catch reports it as message 1.
                CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // A row count on RISK_REGISTER filtered by the id serves as the existence check.
                if (oCDBManager.GetRowCount("RISK_REGISTER","RISK_REGISTER_ID",loDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 13, null));
                    return lnReturnCode;
                }
            
                #endregion

                CTools oCTools = new CTools(ref moBaton);

                #region  RiskRegister Details Duplicate null 

                // A null or empty reference number skips the duplicate check, which matches
                // UpdateRiskRegister leaving the stored number unchanged in that case.
                if (!string.IsNullOrEmpty(oUpdateRiskRegister.RISK_REGISTER_REF_NO))
                {  
                    loDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_REF_NO", CEnumerator.DBManager.DataTypes.Char, oUpdateRiskRegister.RISK_REGISTER_REF_NO, CEnumerator.DBManager.DBOperators.EqualTo);
                    // Excluding the register's own id lets an update keep its current number. For
                    // register 5 holding R-1, another row with R-1 and id 8 counts as a duplicate,
                    // while row 5 itself is not counted.
                    CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NotEqualTo);
                    if (oCDBManager.GetRowCount("RISK_REGISTER", "RISK_REGISTER_ID", loDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLACCOUNTS, 24, null));
                        return lnReturnCode;
                    }
                }
                #endregion
                                
                #region Security Check
                var oCSecurity = new CSecurity(ref moBaton);
                // A register without Modify access fails here with no message added by this
                // method.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.RISK_MANAGEMENT, oUpdateRiskRegister.RISK_REGISTER_ID.Value, CEnumerator.Risk.Security.Modify, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.HasAccess)
                {
                    return lnReturnCode;
                }
                #endregion     
                
                #region Return Success
                lnReturnCode = CEnumerator.ReturnCode.Success;
                #endregion
            }
            catch (Exception ex)
            {
                loSubParam = new List<string>();
                loSubParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 1, loSubParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                oCDBManager = null;
                loDataSet = null;
                loSubParam = null;
            }
            return lnReturnCode;
        }
        /// <summary>
        /// This method updates the RiskRegister
        /// </summary>
        /// <param name="oUpdateRiskRegister">UpdateRiskRegister Object</param>
        /// <returns>returns the success as 1 & failure as -1</returns>
        public CEnumerator.ReturnCode UpdateRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oUpdateRiskRegister)
        {
            // Failure is the starting result, so every early return below reports Failure.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet loDataSet = null;
            CTools oCTools = null;
            List<string> loSubParam = null;
            List<string> loSQLParameter = null;
            List<string> loSQL = null;
            string loRiskRegisterRefNo = string.Empty;
            string lsSetValue = string.Empty;
            List<Wrench_DataContract.Utilities.LogDetails> loLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            string lslogdetail = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #region UpdateRiskRegister parameter validation 
                if (oUpdateRiskRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 2, null));
                    return lnReturnCode;
                }
                #endregion

                #region  ValidateUpdateRiskRegister
                // The result is compared with Failure only, so the update goes ahead on any other
                // validator result.
                if (ValidateUpdateRiskRegister(oUpdateRiskRegister) == CEnumerator.ReturnCode.Failure)
                {
                    return lnReturnCode;
                }
                #endregion
                oCTools = new CTools(ref moBaton);

                loSQL = new List<string>();

                #region Prepare DataSet

                loDataSet = new DataSet();

                // Only non-empty fields enter the SET clause, so an empty reference number or
                // empty remarks leaves the stored value as it was. The last-edited user and time
                // are always set.
                if (!string.IsNullOrEmpty(oUpdateRiskRegister.RISK_REGISTER_REF_NO))
                {
                    CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_REF_NO", CEnumerator.DBManager.DataTypes.Char, oUpdateRiskRegister.RISK_REGISTER_REF_NO, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (!string.IsNullOrEmpty(oUpdateRiskRegister.RISK_REGISTER_REMARKS))
                {
                    CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_REMARKS", CEnumerator.DBManager.DataTypes.Char, oUpdateRiskRegister.RISK_REGISTER_REMARKS, CEnumerator.DBManager.DBOperators.EqualTo);
                }

                CSQLManager.MakeParm(ref loDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, (moBaton.iUserId).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The edit time comes from CTools, and GetSetStatement renders the whole parameter
                // set into a SET clause using the client's time zone.
                CSQLManager.MakeParm(ref loDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Datetime, false), CEnumerator.DBManager.DBOperators.EqualTo);
                lsSetValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataSet);


                loSQLParameter = new List<string>();
                // Query 1001 takes two positional parameters: the SET clause first, then the
                // register id.
                loSQLParameter.Add(lsSetValue);
                loSQLParameter.Add(oUpdateRiskRegister.RISK_REGISTER_ID.Value.ToString());
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RSKMGT, 1001, loSQLParameter));
                oCDBManager = new CDBManager(ref moBaton);

                #endregion

                // The update runs as a single statement with no explicit transaction. A
                // non-success result leaves Failure without a message from this method.
                if (oCDBManager.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.Success)
                {
                    // For the audit text, the reference number is taken from the request if it was
                    // supplied, otherwise it is read back from the table after the update.
                    if (!string.IsNullOrEmpty(oUpdateRiskRegister.RISK_REGISTER_REF_NO))
                    {
                        loRiskRegisterRefNo = oUpdateRiskRegister.RISK_REGISTER_REF_NO;
                    }
                    else
                    {
                        DataSet loDataSetForRefNo = new DataSet();
                        CSQLManager.MakeParm(ref loDataSetForRefNo, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // The update has already been executed at this point, so returning Failure
                        // here with message 23 leaves the changed row in place.
                        if (oCDBManager.GetFieldValue<string>("RISK_REGISTER", "RISK_REGISTER_REF_NO", ref loRiskRegisterRefNo, loDataSetForRefNo) == CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 23, null));
                            return lnReturnCode;
                        }
                    }

                    lslogdetail = "Risk Breakdown Structure has been updated" + "(Name: " + loRiskRegisterRefNo + ")";
                    // Passing the table name, key column and the same loDataSet used for the SET
                    // clause gives AuditChange the changed fields along with the summary text.
                    oCTools.AuditChange(loLogDetails, CEnumerator.Objects.RISK_MANAGEMENT, oUpdateRiskRegister.RISK_REGISTER_ID.Value, 0, CEnumerator.OperationType.Update, CEnumerator.Objects.RISK_MANAGEMENT, oUpdateRiskRegister.RISK_REGISTER_ID.Value, (int)CEnumerator.Risk.LogDetailsCategory.RiskRegister, "RISK_REGISTER", "RISK_REGISTER_ID", "", loDataSet, lslogdetail);
                    
                    CUtility oCUtility = new CUtility(ref moBaton);
                    // The log is persisted only on this success path, after the update and the
                    // reference number lookup.
                    oCUtility.LogOperation(loLogDetails);
                    lnReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                loSubParam = new List<string>();
                loSubParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 1, loSubParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                oCDBManager = null;
                loDataSet = null;
                loSubParam = null;
                oCTools = null;
                loSQLParameter = null;
                loSQL = null;
                loLogDetails = null;
            }
            return lnReturnCode;
        }
        #endregion

        #region RemoveRiskRegister

        /// <summary>
        /// This method validates the RemoveRiskRegister
        /// </summary>
        /// <param name="oRemoveRiskRegister">RemoveRiskRegister Object</param>
        /// <returns>returns the success as 1 & failure as -1</returns>
        private CEnumerator.ReturnCode ValidateRemoveRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oRemoveRiskRegister)
        {
            // Runs the same checks in the same order as ValidateUpdateRiskRegister, without the
            // duplicate check, and uses message 12 instead of 13 when the register is missing.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loDataSet = null;
            List<string> loSubParam = null;
            bool skipSecurity = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #region RemoveRiskRegister parameter validation 
                if (oRemoveRiskRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 2, null));
                    return lnReturnCode;
                }
                #endregion

                #region get Security Mgmt related Details
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                #endregion

                #region RiskRegister Loading

                loDataSet = new DataSet();
                // As in the update validator, a register id without a value throws on .Value and
                // is reported by the catch.
                CSQLManager.MakeParm(ref loDataSet, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oRemoveRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oCDBManager.GetRowCount("RISK_REGISTER","RISK_REGISTER_ID",loDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 12, null));
                    return lnReturnCode;
                }
               #endregion
                 
                 #region Get SkipSecurity
                 // A null SKIP_EDIT_SECURITY is treated the same as any value other than 1, so the
                 // security check still runs.
                 if(oRemoveRiskRegister.SKIP_EDIT_SECURITY.HasValue){
                    if(oRemoveRiskRegister.SKIP_EDIT_SECURITY.Value == 1){
                        skipSecurity = true;
                    }
                 }
                 // Security Check, this check will be skipped when SkipSecurity = 1
                 if(!skipSecurity){ 
                    var oCSecurity = new CSecurity(ref moBaton);
                    // A denied check returns Failure without adding a message here.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.RISK_MANAGEMENT, oRemoveRiskRegister.RISK_REGISTER_ID.Value, CEnumerator.Risk.Security.Modify, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.HasAccess)
                    {
                        return lnReturnCode;
                    }
                 }                                                           
                 #endregion      
                
                #region Return Success
                lnReturnCode = CEnumerator.ReturnCode.Success;
                #endregion
            }
            catch (Exception ex)
            {
                loSubParam = new List<string>();
                loSubParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 1, loSubParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                loDataSet = null;
                loSubParam = null;
            }
            return lnReturnCode;
        }

        /// <summary>
        /// This method deactivates the RiskRegister based on RiskRegister ID
        /// </summary>
        /// <param name="oRemoveRiskRegister">RemoveRiskRegister Object</param>
        /// <returns>returns the success as 1 & failure as -1</returns>
        public CEnumerator.ReturnCode RemoveRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oRemoveRiskRegister)
        {
            // Starts as Failure; Success is set only after the commit in the try block has been
            // attempted, so every early return reports Failure.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            // Tracks whether a transaction begun here is still open. It is set back to Failure
            // before every commit or rollback attempt, so the finally block never ends the same
            // transaction twice.
            CEnumerator.ReturnCode lnTransactionStatus = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet loDataSet = null;
            DataSet loDataSetForRiskRegisterRefNo = null;
            Wrench_DataContract.RiskManagement.RiskDetail oRemoveRisk = null;
            CTools oCTools = null;
            List<string> loSubParam = null;
            List<string> loSQLParameter = null;
            List<Wrench_DataContract.Utilities.SQL> loSqlList = null;
            string loRiskRegisterSQL = string.Empty;
            string loRiskRegisterRefNo = string.Empty;
            List<Wrench_DataContract.Utilities.LogDetails> loLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            string lslogdetail = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #region RiskRegister parameter validation 
                if (oRemoveRiskRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 2, null));
                    return lnReturnCode;
                }
                #endregion

                #region  ValidateRemoveRiskRegister
                // Validation runs before the transaction starts, so a rejected register opens no
                // transaction.
                if (ValidateRemoveRiskRegister(oRemoveRiskRegister) == CEnumerator.ReturnCode.Failure)
                {
                    return lnReturnCode;
                }
                #endregion

                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);


                // This second CDBManager replaces the one created two lines above. Begin, the
                // lookups, GetData and the final commit or rollback all go through this instance.
                oCDBManager = new CDBManager(ref moBaton);
                lnTransactionStatus = oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // If Begin fails the method returns without a message from here, and the finally
                // block skips rollback because the status is still Failure.
                if (lnTransactionStatus == CEnumerator.ReturnCode.Failure) { return lnReturnCode; }
                // The reference number that the log names is read while the register stands: RSKMGT #2 removes it.
                DataSet loDataSetforsetvalue = new DataSet();
                CSQLManager.MakeParm(ref loDataSetforsetvalue, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oRemoveRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Reads through the same CDBManager after Begin. A failure returns with message
                // 23, and the finally block rolls the open transaction back.
                if (oCDBManager.GetFieldValue<string>("RISK_REGISTER", "RISK_REGISTER_REF_NO", ref loRiskRegisterRefNo, loDataSetforsetvalue) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 23, null));
                    return lnReturnCode;
                }
                #region Remove Risk

                loSQLParameter = new List<string>();
                loSQLParameter.Add(oRemoveRiskRegister.RISK_REGISTER_ID.Value.ToString());
                // Query 2 is given the register id, and the rows it returns are read below for
                // their RISK_ID column.
                loRiskRegisterSQL = CSQLManager.GetSQL(CEnumerator.Modules.RSKMGT, 2);

                loSqlList = new List<Wrench_DataContract.Utilities.SQL>();
                loSqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = loRiskRegisterSQL, Parameter = loSQLParameter });

                loDataSet = new DataSet();
                loDataSet = oCDBManager.GetData(loSqlList);

                // With no rows, the register has no risks to remove and the method goes straight
                // to logging and commit.
                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int Index = 0; Index < loDataSet.Tables[0].Rows.Count; Index++)
                    {
                        oRemoveRisk = new Wrench_DataContract.RiskManagement.RiskDetail();
                        oRemoveRisk.risk = new Wrench_DataContract.RiskManagement.Risk();
                        // The (int) cast needs RISK_ID to arrive as a boxed Int32. DBNull or
                        // another numeric type throws, and the catch path leads to rollback.
                        oRemoveRisk.risk.RISK_ID = (int)loDataSet.Tables[0].Rows[Index]["RISK_ID"];
                        // RemoveRisk shares moBaton. The first failure returns at once, and with
                        // lnReturnCode still Failure the finally block rolls the transaction back.
                        if (RemoveRisk(oRemoveRisk) == CEnumerator.ReturnCode.Failure)
                        {
                            return lnReturnCode;
                        }
                    }
                }                

                #endregion 

                lslogdetail = "Risk Breakdown Structure has been removed " + "(Name: " + loRiskRegisterRefNo + ")";
                // The audit text uses the reference number read before the risks were removed.
                oCTools.AuditChange(loLogDetails, CEnumerator.Objects.RISK_MANAGEMENT, oRemoveRiskRegister.RISK_REGISTER_ID.Value, 0, CEnumerator.OperationType.Delete, CEnumerator.Objects.RISK_MANAGEMENT, oRemoveRiskRegister.RISK_REGISTER_ID.Value, (int)CEnumerator.Risk.LogDetailsCategory.RiskRegisterRemoved, "", "", "", null, lslogdetail);

                CUtility oCUtility = new CUtility(ref moBaton);
                // The log is written before the commit, so LogOperation runs even if the commit
                // that follows fails.
                oCUtility.LogOperation(loLogDetails);
                if (lnTransactionStatus == CEnumerator.ReturnCode.Success)
                {
                    // Cleared before committing so the finally block will not commit or roll back
                    // again, whether this commit succeeds or not.
                    lnTransactionStatus = CEnumerator.ReturnCode.Failure;
                    if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        oCTools.TransactionErrorLogger("Method Name : RemoveRiskRegister" + "\t" + " Transaction Commit Failed", null);
                        // This return bypasses lnReturnCode. The finally block then sees Failure
                        // with the transaction marked closed and does nothing further to it.
                        return CEnumerator.ReturnCode.Failure;
                    }
                }
                lnReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                loSubParam = new List<string>();
                loSubParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 1, loSubParam));
            }
            finally
            {
                // Success here means the try block ran to its end. The commit inside runs only if
                // the transaction is still marked open.
                if (lnReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (lnTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        lnTransactionStatus = CEnumerator.ReturnCode.Failure;
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oCTools.TransactionErrorLogger("Method Name : RemoveRiskRegister" + "\t" + " Transaction Commit Failed", null);
                            lnReturnCode = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else if (lnTransactionStatus == CEnumerator.ReturnCode.Success)
                {
                    // Reached on any failure, early return or exception while the transaction is
                    // still open. The status is cleared first so no second attempt follows.
                    lnTransactionStatus = CEnumerator.ReturnCode.Failure;
                    if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oCTools.TransactionErrorLogger("Method Name : RemoveRiskRegister" + "\t" + " Transaction Rollback Failed", null);
                        // After an early return from the try block, the returned value is already
                        // fixed, so this assignment only changes the result when control reaches
                        // the final return.
                        lnReturnCode = CEnumerator.ReturnCode.Failure;
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                oCDBManager = null;
                loSubParam = null;
                oCTools = null;
                loDataSet = null;
                oRemoveRisk = null;
                loSQLParameter = null;
                loSqlList = null;
                loLogDetails = null;
            }
            return lnReturnCode;
        }
        #endregion

    }
}
