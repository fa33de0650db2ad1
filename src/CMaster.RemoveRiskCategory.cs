/*
 * Removes a risk category record and checks a new risk consequence before it is created, using the
 * moBaton state shared across CMaster. Both methods open a diagnostics object at the start and
 * close it in a finally block, so it closes even on early returns. Both report problems by adding
 * error messages to moBaton.Messages, and both return Faulted unless every step passes. Removal
 * validates the input first. It then reads the category code for the log text, runs two SQL
 * statements in one ExecuteSQL call, and logs the deletion. Validation collects most failures in a
 * flag, so one call can report several problems at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Risk Category

        #region Remove RiskCategory

        /// <summary>
        /// Returns Successful only when the input is present, validation passes, the code lookup
        /// succeeds and ExecuteSQL reports Successful. Every earlier exit leaves ret at Faulted.
        /// </summary>
        public CEnumerator.ReturnCode RemoveRiskCategory(RiskCategoryMaster oRemoveRiskCategory)
        {
            //Setup default return
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.Faulted;

            //setup this diagnostic object
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataSet dsParameters = null;
            List<string> lstExceptions = null;
            List<string> lstParameters = null;
            List<string> lstSql = null;
            // lsCode starts empty and is filled by reference from GetFieldValue. It is then used
            // only to build the log message.
            string lsCode=string.Empty;

            try
            {
                //open the diagnostics
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

                //A risk category is required
                if (oRemoveRiskCategory == null)
                {
                    // A null input adds message 2 and returns Faulted. The finally block still
                    // runs and closes the diagnostics.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 2),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                    return ret;
                }

                // A Faulted validation ends the removal before any database work, and this method
                // adds no message of its own.
                if (ValidateRemoveRiskCategory(oRemoveRiskCategory) == CEnumerator.ReturnCode.Faulted)
                {
                    return ret;
                }

                //create the dbmanager
                oDBManager = new CDBManager(ref moBaton);

                //list of the sql to be updated
                lstSql = new List<string>();

                //parameters of the sql commands
                dsParameters = new DataSet();
                // The single filter matches RISK_CATEGORY_ID to the given id. Reading .Value on an
                // id with no value throws, and the catch block reports that as message 1.
                CSQLManager.MakeParm(ref dsParameters, "RISK_CATEGORY_ID", CEnumerator.DBManager.DataTypes.String, oRemoveRiskCategory.RISK_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                // The code is read before the SQL statements run, so the log line can name the
                // category. If the read fails, message 186 is added and nothing is deleted.
                if(oDBManager.GetFieldValue("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", ref lsCode, dsParameters) == CEnumerator.ReturnCode.Faulted)
                {
                    //could not retrieve the category code
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 186),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);
                    return ret;
                }

                //create the parameters for sqltable
                lstParameters = new List<string>();
                // The id is the only positional parameter, and both SQL templates below share it.
                lstParameters.Add(oRemoveRiskCategory.RISK_CATEGORY_ID.Value.ToString());
            
                //Requested SQL Statements
                lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2124, lstParameters));
                // Both statements go in one list to a single ExecuteSQL call, in the order they
                // were added: 2124 first, then 2122.
                lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2122, lstParameters));

                //delete the data from the master table
                if (oDBManager.ExecuteSQL(lstSql) == CEnumerator.ReturnCode.Successful)
                {
                    // The deletion is logged only after ExecuteSQL succeeds. For example, a code
                    // of RC01 gives "Risk category RC01 has been removed".
                    LogOperation(CEnumerator.Masters.Operations.Deleted, 108, oRemoveRiskCategory.RISK_CATEGORY_ID.Value, "Risk category " + lsCode + " has been removed");

                    // If ExecuteSQL does not return Successful, no message is added here and ret
                    // stays Faulted.
                    ret = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the only substitution parameter of message 1.
                lstExceptions = new List<string>();
                lstExceptions.Add(ex.Message);

                //retrieve the exception
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstExceptions),
                    string.Empty,
                    -1,
                    -1,
                    string.Empty,
                    1,
                    null,
                    CEnumerator.MessageType.Errors);
            }
            finally
            {
                //close the diagnostics
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
            }

            //return the value
            return ret;
        }

        #endregion

        #endregion

        #region Risk Consequence

        /// <summary>
        /// Checks permission, duplicate codes under the same parent, the parent's depth and leaf
        /// flag, the type range, and the value fields. Most failures only clear bPassed, so the
        /// later checks still run and add their own messages. Only a null input or a missing parent
        /// row returns at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateRiskConsequence(RiskConsequenceMaster oCreateRiskConsequence)
        {
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.Faulted;

            //setup diagnostics
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<SQL> oSqls = null;
            DataSet dsParameters = null;
            DataSet dsData = null;

            List<string> lstExceptions = null;
            List<string> lstParameters = null;
            // int.TryParse sets its out value to 0 when parsing fails, so these -1 defaults are
            // always overwritten. An unparsable level reads as 0 and passes the depth check.
            int iParentConsequenceConditionCount = -1;
            int iIsLeafLevel = -1;
            bool bPassed = true;

            try
            {
                //open the diagnostics
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

                //A risk consequence is required
                if (oCreateRiskConsequence == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 2),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                    return ret;
                }

                //instantiate 
                CSecurity oSecurty = new CSecurity(ref moBaton);

                // Denied access clears bPassed without adding a message here. The caller gets
                // Faulted together with any messages from the later checks.
                if (oSecurty.CheckSecurity(CEnumerator.Objects.MasterData, (int)CEnumerator.Masters.Security.CreateRiskConsequence, CEnumerator.Masters.Security.None, moBaton.msLoginName) != CEnumerator.SecurityAccess.AccessGranted)
                {
                    bPassed = false;
                }

                //create the db manager
                oDBManager = new CDBManager(ref moBaton);

                //We need to check if our masters table already contains these values
                //we have to issue an sql
                if (oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.HasValue && oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value > 0)
                {
                    // With a positive parent id, the duplicate search is limited to siblings that
                    // have the same code and the same parent id.
                    CSQLManager.MakeParm(ref dsParameters, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.String, oCreateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsParameters, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                else
                {
                    // A missing or non-positive parent id is treated as top level. The parent
                    // filter then gets the string "NULL" instead of a number.
                    dsParameters = new DataSet();
                    CSQLManager.MakeParm(ref dsParameters, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.String, oCreateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsParameters, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.String, "NULL", CEnumerator.DBManager.DBOperators.Equals);
                }

                // Any count above zero means the code already exists at that level, which adds
                // message 163.
                if (oDBManager.GetRowCount("RISK_CONSEQUENCE_MASTER", "RISK_CONSEQUENCE_CODE", dsParameters) > 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 163),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                    bPassed = false;
                }

                oSqls = new List<SQL>();

                if (oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.HasValue && oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value > 0)
                {
                    //get the number of conditions
                    lstParameters = new List<string>();

                    // Query 224 takes the parent id and must return a row that holds
                    // CONSEQUENCE_LEVEL_NUMBER and IS_LEAF_LEVEL.
                    lstParameters.Add(oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value.ToString());

                    oSqls.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.Master, 224),
                        Parameter = lstParameters
                    });

                    //instatiate the dataset
                    dsData = new DataSet();

                    dsData = oDBManager.GetData(oSqls, false);

                    // With no parent row, the function adds message 169 and returns at once,
                    // because the checks below read row 0 of the first table.
                    if (dsData == null || dsData.Tables.Count < 1 || dsData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 169),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);
                        return ret;
                    }

                    //get the num of parent consequence conditions
                    int.TryParse(dsData.Tables[0].Rows[0]["CONSEQUENCE_LEVEL_NUMBER"].ToString(), out iParentConsequenceConditionCount);

                    // The parent's level limits depth. A parent at level 3 lets the child through,
                    // while a parent at level 4 or higher adds message 170.
                    if (iParentConsequenceConditionCount >= 4)
                    {
                        //cant create this
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 170),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                        bPassed = false;
                    }

                    //check the IS_LEAF_LEVEL
                    int.TryParse(dsData.Tables[0].Rows[0]["IS_LEAF_LEVEL"].ToString(), out iIsLeafLevel);

                    // A parent whose leaf flag is 1 cannot take children, so message 176 is added.
                    if (iIsLeafLevel == 1)
                    {
                        //dont let the creation
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 176),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                        bPassed = false;
                    }
                }

                //fail if the risk consequence type is out of bounds
                if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskConsequenceType), oCreateRiskConsequence.RISK_CONSEQUENCE_TYPE.Value))
                {
                    //cant create this
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 171),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                    // Enum.IsDefined tests the raw integer against the declared members, so any
                    // value that does not match one of them fails with message 171.
                    bPassed = false;
                }

                // Only consequences whose leaf flag is 1 may carry a FINANCIAL_VALUE or
                // CONSEQUENCE_VALUE. A non-empty value on any other consequence adds message 175.
                if (oCreateRiskConsequence.IS_LEAF_LEVEL.Value != 1)
                {
                    if (!string.IsNullOrEmpty(oCreateRiskConsequence.FINANCIAL_VALUE) ||
                        !string.IsNullOrEmpty(oCreateRiskConsequence.CONSEQUENCE_VALUE))
                    {
                        moBaton.Messages.Add(
                           CMsgManager.GetMessage(CEnumerator.Modules.Master, 175),
                           string.Empty,
                           -1,
                           -1,
                           string.Empty,
                           1,
                           null,
                           CEnumerator.MessageType.Errors);

                        bPassed = false;
                    }
                }

                //fail if the FINANCIAL_VALUE has value when the risk type is not a Financial
                if (!string.IsNullOrEmpty(oCreateRiskConsequence.FINANCIAL_VALUE))
                {
                    // A financial value also needs the Financial type. For example, a non-leaf
                    // consequence of another type with a financial value gets both message 175 and
                    // message 172.
                    if (oCreateRiskConsequence.RISK_CONSEQUENCE_TYPE.Value != (int)CEnumerator.Risk.RiskConsequenceType.Financial)
                    {
                        //cant create this
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Master, 172),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        CEnumerator.MessageType.Errors);

                        bPassed = false;
                    }
                }

                // ret becomes Successful only when no check cleared bPassed.
                if (bPassed)
                {
                    ret = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the only parameter of message 1, and ret stays
                // Faulted.
                lstExceptions = new List<string>();
                lstExceptions.Add(ex.Message);

                //retrieve the exception
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstExceptions),
                    string.Empty,
                    -1,
                    -1,
                    string.Empty,
                    1,
                    null,
                    CEnumerator.MessageType.Errors);
            }
            finally
            {
                //close the diagnostics
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
            }
            //return the value
            return ret;
        }

        #endregion

    }
}
