/*
 * Removes the property set named by PROPERTY_SET_ID in the first INPUT_MAIN row. RemovePropertySet
 * checks the dataset shape, then calls ValidateRemovePropertySet. That method runs
 * ValidateDataRemovePropertySet for column checks and requires the logged-in user in moBaton to be
 * an admin. Only then are two SQL statements built from the same ID and run in one ExecuteSQL
 * call. Each method reports problems through moBaton.Messages, turns exceptions into message 1 and
 * returns a ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Function to validate the data being passed in the dataset
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        private CEnumerator.ReturnCode ValidateDataRemovePropertySet(DataSet oDsInput)
        {
            // Validates only INPUT_MAIN, and returns SUCCESS when the helper accepts it. Helper
            // messages are collected in lstMessages and copied to moBaton.Messages in the finally
            // block, so they are kept on the early return and on exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            string sTableName = String.Empty;
            string sTableKeyColumns = String.Empty;
            string sColumnsToRemove = String.Empty;
            List<CMessage> lstMessages = null;
            List<string> oMsgParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // A non-null dataset with no tables returns FAIL with message 36, and
                    // lstMessages stays empty.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36)); // Input data missing.
                        return iMethodReturn;
                    }
                    else
                    {
                        // Validate all the input tables.
                        CTools oTools = new CTools(ref moBaton);

                        // Validate INPUT_MAIN table data.
                        sTableName = "INPUT_MAIN";
                        // PROCESS_ID and PROPERTY_SET_ID are passed both as the columns to remove
                        // and as the key columns.
                        sColumnsToRemove = "PROCESS_ID,PROPERTY_SET_ID";
                        sTableKeyColumns = "PROCESS_ID,PROPERTY_SET_ID";
                        if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref lstMessages, ref oDsInput, sTableName, sColumnsToRemove, sTableKeyColumns))
                            iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2)); // Input data missing
                #region commented points
                // A catch all for exceptions
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                if (lstMessages != null && lstMessages.Count > 0)
                    moBaton.Messages.AddRange(lstMessages);

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                oMsgParams = null;
                lstMessages = null;
                oDiag = null;
            }

            return iMethodReturn;
        }

        /// <summary>
        /// Function to Validate all the business rules related to this feature.
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        private CEnumerator.ReturnCode ValidateRemovePropertySet(DataSet oDsInput)
        {
            // Accepts the request only when the column checks pass and moBaton.msLoginName belongs
            // to an admin user. A non-admin gets message 310 and FAIL. bValidFlag starts true and
            // is not changed, so passing the admin check is what yields SUCCESS.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            List<string> oMsgParams = null;
            bool bValidFlag = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                CDBManager oDBO = new CDBManager(ref moBaton);

                // A single table is enough here, because only INPUT_MAIN is read for this feature.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2));// Input data missing
                }
                else if (ValidateDataRemovePropertySet(oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                {
                    CDBManager _oDbManager = new CDBManager(ref moBaton);

                    CTools oTools = new CTools(ref moBaton);

                    // USER VALIDATION.
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 310)); // Only admin user can perform this action.
                    else
                    {
                        // Successful Validation.
                        if (bValidFlag)
                            iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                #region commented points
                // A catch all for exceptions
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                // Other temp objects.
                oDiag = null;
                oMsgParams = null;
            }

            return iMethodReturn;
        }

        /// <summary>
        /// Function to remove property set.
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        public CEnumerator.ReturnCode RemovePropertySet(System.Data.DataSet oDsInput)
        {
            // Uses only the PROPERTY_SET_ID from row 0 of INPUT_MAIN. Both statements take that
            // single value and go to ExecuteSQL as one list, with 2042 first and 2016 second. If
            // ExecuteSQL returns FAIL, the method returns FAIL early, and the finally block still
            // logs the end diagnosis.
            List<string> oMsgParams = null;
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> asTemp = null;
            List<string> asSql = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                // Stops a malformed request before validation runs. ValidateRemovePropertySet
                // repeats the same check when called directly.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                   oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2));// Input data missing
                }
                else if (ValidateRemovePropertySet(oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                {
                    asSql = new List<string>();
                    asTemp = new List<string>();

                    // A DBNull PROPERTY_SET_ID turns into an empty string through ToString, and
                    // that string is passed into both statements unchanged.
                    asTemp.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_ID"].ToString());
                    asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2042, asTemp));
                    asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2016, asTemp));
                    if (asSql.Count() > 0)
                    {
                        CDBManager oDBO = new CDBManager(ref moBaton);

                        if (oDBO.ExecuteSQL(asSql) == CEnumerator.ReturnCode.FAIL)
                        {
                            return iMethodReturn;
                        }
                    }
                    // Reached only when ExecuteSQL did not return FAIL.
                    iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                }
                #region commented points
                // A catch all for exceptions
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                // An exception while building or running the statements leaves the result at FAIL
                // and adds message 1 with the exception text.
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                // Other temp objects.
                oDiag = null;
                asTemp = null;
                asSql = null;
                oMsgParams = null;
            }
            return iMethodReturn;
        }
    }
}
