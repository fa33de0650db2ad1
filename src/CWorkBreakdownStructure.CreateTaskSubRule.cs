/*
 * Adds a child rule to a task rule, covering the quantity that the parent rule's recorded progress
 * has not yet reached. The method reads three figures: the task's budget, which the rule's planned
 * value replaces when positive; an actual quantity for the rule's serial number; and the
 * cumulative actual quantity and highest serial number for the rule. From these it works out the
 * gap. A positive gap is passed to CreateTaskRule as a one-row create request. Other outcomes
 * either add a validation message or return a warning code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;



using Wrench_Shared;
using Wrench_DataContract;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region variables declaration
        #endregion variables declaration

        #region functions declaration

        /// <summary>
        /// Returns SUCCESS when a child rule was created and SUCCESS_WITH_WARNING when there is
        /// nothing to add. FAIL comes back on bad input, on failed lookups or creation, on
        /// exceptions, and on validation branches that are silenced by bNeedToShowValidationMsg
        /// being false.
        /// </summary>
        public CEnumerator.ReturnCode CreateTaskSubRule(int iTaskId, int iRuleId, DateTime dtActDate, bool bNeedToShowValidationMsg = true)
        {
            Wrench_Utilities.CDiagnostics oDebug = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;
            Wrench_Utilities.CTools oTools;
            List<string> lstValues = null;
            List<string> lstValuesSql = null;

            DataSet dsDataForSql = null;
            DataSet dsData = null;
            DataSet dsDataForInput = null;

          


            DataRow drDataForInput;

            int iSLNo = 0;
            decimal dActQty = 0;
            decimal dPlannedValue = 0;
            decimal dBudgetedQty = 0;
            decimal dCumActQty = 0;
            decimal dSubRuleActQty = 0;
            // Starts at 1, so when the cumulative query returns no row, the new child rule gets
            // serial number 2.
            int iCurrRuleSLNo = 1;
            CEnumerator.ReturnCode rtnValue = CEnumerator.ReturnCode.FAIL;
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INPUTPARAMETERS);
                if (iTaskId <= 0 || iRuleId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
                    return rtnValue;

                }
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // DateTime.MinValue means no date was supplied, so the current day from CTools is
                // used as the actual finish date.
                if (dtActDate == DateTime.MinValue)
                {
                    DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DB_TIMESTAMP),out dtActDate);
                    
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
      
                // Sets up the TASK_ID parameter that GetFieldValue uses as its filter on
                // WBS_DETAILS.
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsDataForSql, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString());

                if (oDBManager.GetFieldValue("WBS_DETAILS", "BUDGETED_QUANTITY", ref dBudgetedQty, dsDataForSql) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK,515, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
                    return rtnValue;
                }

                // With the flag false, a non-positive budget does not stop the method. Unless a
                // positive planned value replaces it below, both gap formulas need a budget above
                // zero, so the gap stays 0.
                if (dBudgetedQty <= 0)
                {
                    if (bNeedToShowValidationMsg == true)
                    {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK, 404, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
                            return rtnValue;
                    }                    
                }
            
                //get current rule planned value.
                dsDataForSql = new DataSet();
                lstValues = new List<string>();
                lstValuesSql = new List<string>();
                
                // The argument order matters: the SQL statements are taken from the bank by number
                // with positional values, task id first.
                lstValuesSql.Add(iTaskId.ToString());
                lstValuesSql.Add(iRuleId.ToString());
                lstValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TASK, 284, lstValuesSql));

                dsData = oDBManager.GetData(lstValues, false);
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsData.Tables[0].Rows[0]["SL_NO"].ToString(), out iSLNo);
                    
                    decimal.TryParse(dsData.Tables[0].Rows[0]["PLANNED_VALUE"].ToString(), out dPlannedValue);

                    // A positive planned value on the rule replaces the task budget for all later
                    // comparisons, including the validation branches.
                    if (dPlannedValue > 0)
                    {
                        dBudgetedQty = dPlannedValue;
                    }

                }

                dsDataForSql = new DataSet();
                lstValues = new List<string>();
                lstValuesSql = new List<string>();

                lstValuesSql.Add(iTaskId.ToString());
                // Looks up the actual quantity recorded against the rule's serial number found
                // above, or 0 if that query returned no row.
                lstValuesSql.Add(iSLNo.ToString());
                lstValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TASK, 285, lstValuesSql));

                dsData = oDBManager.GetData(lstValues, false);
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    decimal.TryParse(dsData.Tables[0].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dActQty);
                }

                dsDataForSql = new DataSet();
                lstValues = new List<string>();
                lstValuesSql = new List<string>();

                lstValuesSql.Add(iTaskId.ToString());
                lstValuesSql.Add(iRuleId.ToString());
                lstValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TASK, 286, lstValuesSql));

                dsData = oDBManager.GetData(lstValues, false);
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    decimal.TryParse(dsData.Tables[0].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dCumActQty);
                    // If MAX_SL_NO is present but does not parse, TryParse writes 0, so the new
                    // rule's serial number becomes 1.
                    int.TryParse(dsData.Tables[0].Rows[0]["MAX_SL_NO"].ToString(), out iCurrRuleSLNo);

                }

                // For the first rule, the gap runs up to the full budget. For example, a budget of
                // 100 and a cumulative 30 give 70. For later rules, the gap runs up to the rule's
                // own actual quantity. For example, 60 actual and 45 cumulative give 15.
                if (dBudgetedQty > 0 && iSLNo == 1)
                {
                    dSubRuleActQty = dBudgetedQty - dCumActQty;
                }
                else if (dBudgetedQty > 0 && dActQty > 0)
                {
                    dSubRuleActQty = dActQty - dCumActQty;
                }
               

                if (dSubRuleActQty > 0)
                {                    
                    // Builds an empty create-request dataset; the INPUT_MAIN and INPUT_RULE_CREATE
                    // tables below are expected to exist in it.
                    if (GetInputSchemaManageTask(CEnumerator.Task.Operations.CREATE, ref dsDataForInput) == CEnumerator.ReturnCode.FAIL)
                    {
                        return rtnValue;
                    }
                    // The column is added only if the schema lacks it, so the flag set below can
                    // always be written.
                    if (dsDataForInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY") == false)
                    {
                        dsDataForInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                    }
              
                    drDataForInput = dsDataForInput.Tables["INPUT_MAIN"].NewRow();
                    drDataForInput["PROCESS_ID"] = 1;
                    drDataForInput["TASK_ID"] = iTaskId;
                    drDataForInput["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;

                    dsDataForInput.Tables["INPUT_MAIN"].Rows.Add(drDataForInput);

                    drDataForInput = dsDataForInput.Tables["INPUT_RULE_CREATE"].NewRow();
                    drDataForInput["PROCESS_ID"] = 1;
                    // RULE_ID 0 and PARENT_RULE_ID set to the given rule mark this as a new child
                    // rule. The gap is stored as its earned value.
                    drDataForInput["RULE_ID"] = 0;
                    drDataForInput["RULE_TYPE"] = 1;
                    drDataForInput["SL_NO"] = iCurrRuleSLNo + 1;
                    drDataForInput["ACT_FINISH_DATE"] = dtActDate;
                    drDataForInput["EARNED_VALUE"] = dSubRuleActQty;
                    drDataForInput["PARENT_RULE_ID"] = iRuleId;


                    dsDataForInput.Tables["INPUT_RULE_CREATE"].Rows.Add(drDataForInput);

                    if (CreateTaskRule(dsDataForInput) == CEnumerator.ReturnCode.FAIL)
                    {
                        return rtnValue;
                    }

                    rtnValue = CEnumerator.ReturnCode.SUCCESS;
                }
                else if (dActQty <= 0 && iSLNo != 1)
                {
                    if (bNeedToShowValidationMsg == true)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK, 405, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
                        return rtnValue;
                    }
                }
                else if (dActQty == dCumActQty && dCumActQty < dBudgetedQty && iSLNo != 1)
                {
                    if (bNeedToShowValidationMsg == true)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK, 409, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
                        return rtnValue;
                    }
                }
                else
                { 
                    // Any other non-positive gap, including a budget already fully consumed, is
                    // reported as a warning rather than an error.
                    rtnValue = CEnumerator.ReturnCode.SUCCESS_WITH_WARNING; 
                }



                
            }
            catch (Exception e)
            {
                // The exception text is passed as the message argument. The return value stays at
                // whatever it held when the exception was thrown.
                lstValues = new List<string>();

                lstValues.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TASK, 1, lstValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.INPUT_VALIDATION);
            }

            finally
            {
                // Runs on every exit path, including early returns, so the output diagnosis is
                // always recorded.
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUTPUTS);
                oDebug = null;
                oDBManager = null;
                dsDataForSql = null;
                lstValuesSql = null;
                lstValues = null;
                oTools = null;
            }


            return rtnValue;
       
        }

        #endregion function declaration
    }
}
