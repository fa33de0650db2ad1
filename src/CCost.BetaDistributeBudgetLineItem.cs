/*
 * Spreads one budget line item's quantity and amount across its distribution window and returns
 * the result as a DISTRIBUTION_DTL table. BetaDistributeBudgetLineItem first calls
 * ValidateBetaDistributeBudgetLineItem. The validator loads the line item and checks save access,
 * alpha and beta, the from and to window, the amount and an optional distribution date. Only after
 * that does the main method reload the row, optionally scale it by a rule percentage, choose a
 * month, week or date criterion and call CUtility.BetaDistribution with the row's alpha and beta
 * values. Both methods take the line item ID from the first request property named
 * BUDGET_LINEITEM_ID. They share moBaton.Messages for errors and status, and every failure path
 * returns an empty DataResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {

        /// <summary>
        /// Description: Beta distribute Budget Line Item
        /// </summary>
        /// <returns></returns>
        public DataResponse BetaDistributeBudgetLineItem(DataRequest oBetaDistributionRequest)
        {
            // The Entry trace here is paired with the Exit trace in the finally block, so every
            // return path, including the early ones, is traced on the way out.
            CDiagnostics oDiagnosis = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;

            List<string> sParams = null;
            List<string> sParams1 = null;
            DataResponse oListResponse = null;
            // oDS first holds the line item row and is later replaced by the rule statement query
            // result, so all line item columns must be read before that replacement.
            DataSet oDS = new DataSet();
            DataTable dtDistribution = new DataTable();
            DataSet dsListResult = new DataSet();


            Int64 lBudgetLineItemID = -1;
            string sSQL = string.Empty;           
            double dAlphaValue, dBetaValue;
            dAlphaValue = dBetaValue = 0;
            int iBudgetMonthMode = 0;
            System.DateTime dtFromDate, dtToDate;
            DateTime dtBudgetDistDate = DateTime.MinValue;
            int iBudgetWeekStart;
			Int32 iBudgetDistInterval;
            int iRuleID, iRuleSetID;
            double dQty, dRate, dAmount, dValue, dPercentage;
            dQty = dRate = dAmount = dValue = dPercentage = 0;
            // A week start of -1 means no week start was given: the column is only parsed when it
            // is not DBNull, and the WEEK criterion is chosen only for values of 0 or more.
            iBudgetWeekStart = iBudgetDistInterval = iRuleID = iRuleSetID = -1;
            CUtility oUtility = new CUtility(ref moBaton);
            // This stays NONE when the row has no month mode, no week start and no distribution
            // date.
            CEnumerator.Task.BetaDistributionCriteria eDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.NONE;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oListResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);

                // A null request or property list fails at once with an empty response; the
                // validator repeats this check, but only this method sets ProcessStatus for it.
                if (oBetaDistributionRequest == null || oBetaDistributionRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDBUDGETLINEITEMID), "", -1, -1, "", 1, null, 
                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return oListResponse;
                }

                // Validate that the input data is correct
                if (this.ValidateBetaDistributeBudgetLineItem(oBetaDistributionRequest) == CEnumerator.ReturnCode.FAILED)
                {
                    // The validator has already added its own error message, so only the status is
                    // set here.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return oListResponse;
                }



                // The property name is matched case-insensitively through ToUpper. The loop stops
                // at the first matching name even when its value is not an Int64; for example, a
                // boxed Int32 value of 5 leaves the ID at -1.
                int iField = 0;
                while (iField < oBetaDistributionRequest.objectProperties.Count)
                {
                    if (oBetaDistributionRequest.objectProperties[iField].PROPERTY is string &&
                        ((String)oBetaDistributionRequest.objectProperties[iField].PROPERTY).ToUpper() == "BUDGET_LINEITEM_ID")
                    {
                        if (oBetaDistributionRequest.objectProperties[iField].PROPERTY_VALUE is Int64)
                        {
                            lBudgetLineItemID = oBetaDistributionRequest.objectProperties[iField].PROPERTY_VALUE;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    iField++;
                }

                // A value of zero or less covers three cases: no matching property, a value that
                // is not an Int64, and a non-positive ID.
                if (lBudgetLineItemID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDBUDGETLINEITEMID), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return oListResponse;
                }

                // Get the BudgetLineItem Data
                sParams = new List<string>();
                sParams.Add(lBudgetLineItemID.ToString());

                // The BUDGETLINEITEM query is keyed only by the line item ID. It must return every
                // BUDGET_* column and the RULE_ID and RULE_SET_ID columns read below.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.BUDGETLINEITEM, sParams);
                oDS = oDBManager.GetData(sSQL, false);
                // When no row comes back, nothing in this block runs and the empty response is
                // returned. ProcessStatus is not set at this point, although validation has
                // already reported NODATAFOUND for a missing row.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {

                    // Any column that fails to parse is left at 0 by TryParse.
                    Double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_ALPHA_VALUE"].ToString(), out dAlphaValue);
                    Double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_BETA_VALUE"].ToString(), out dBetaValue);
					Int32.TryParse(oDS.Tables[0].Rows[0]["BUDGET_MONTH_MODE"].ToString(), out iBudgetMonthMode);
					// A non-null week start that is not numeric still parses to 0, which selects
					// the WEEK criterion below.
					if (oDS.Tables[0].Rows[0]["BUDGET_WEEK_START"] != DBNull.Value)
					{
						Int32.TryParse(oDS.Tables[0].Rows[0]["BUDGET_WEEK_START"].ToString(), out iBudgetWeekStart);
					}
                    // This integer is later cast straight to BetaTimeInterval. An unparsable value
                    // becomes 0.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DISTRIBUTION_INTERVAL"].ToString(), out iBudgetDistInterval);
                    // A blank distribution date keeps DateTime.MinValue, which means no DATE
                    // criterion. A non-blank value that Convert.ToDateTime cannot read throws and
                    // ends in the catch block.
                    if (oDS.Tables[0].Rows[0]["BUDGET_DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                    {
                        dtBudgetDistDate = Convert.ToDateTime(oDS.Tables[0].Rows[0]["BUDGET_DISTRIBUTION_DATE"].ToString());
                    }
                    // Converting to "yyyy/MM/dd" and parsing back drops the time of day, so a from
                    // value at 14:30 becomes midnight of the same day. A value that cannot be
                    // parsed becomes DateTime.MinValue.
                    System.DateTime.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DIST_FROM"].ToString(), out dtFromDate);
                    System.DateTime.TryParse(dtFromDate.ToString("yyyy/MM/dd"), out dtFromDate);
                    System.DateTime.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DIST_TO"].ToString(), out dtToDate);
                    System.DateTime.TryParse(dtToDate.ToString("yyyy/MM/dd"), out dtToDate);
                    double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_QUANTITY"].ToString(), out dQty);
                    double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_RATE"].ToString(), out dRate);
                    double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_AMOUNT"].ToString(), out dAmount);

                    // Get Rule Weights if present
                    int.TryParse(oDS.Tables[0].Rows[0]["RULE_ID"].ToString(), out iRuleID);
                    int.TryParse(oDS.Tables[0].Rows[0]["RULE_SET_ID"].ToString(), out iRuleSetID);
                    if (iRuleID > 0 && iRuleSetID > 0)
                    {
                        // The line item row is discarded here; every value this method needs from
                        // it has already been read above.
                        oDS = new DataSet();
                        // Get the rule statement
                        sParams1 = new List<string>();
                        sParams1.Add(iRuleSetID.ToString());
                        sParams1.Add(iRuleID.ToString());

                        // The rule statement query comes from the POSM module and takes the rule
                        // set ID first and the rule ID second.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.POSM, (int)CEnumerator.POSM.SQL.RULESTATEMENT, sParams1);
                        oDS = oDBManager.GetData(sSQL, false);

                        // If the rule statement query returns no row, quantity and amount stay
                        // unscaled and the method carries on.
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            double.TryParse(oDS.Tables[0].Rows[0]["PERCENTAGE"].ToString(), out dPercentage);
                            if (dPercentage > 0d)
                            {
                                // Quantity and amount are scaled to the rule's share, but the rate
                                // is not. For example, a quantity of 200 and an amount of 1000 at
                                // 25 percent become 50 and 250.
                                dQty = dQty * dPercentage / 100d;
                                dAmount = dAmount * dPercentage / 100d;
                            }
                            else
                            {
                                // A percentage that is zero, negative or not numeric fails the
                                // whole request instead of producing an empty distribution.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDPERCENTAGE), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                                return oListResponse;
                            }
                        }
                    }




                    // The first matching criterion wins: month mode 1, then a week start, then a
                    // distribution date. For example, month mode 0, week start 2 and a set
                    // distribution date give WEEK.
                    if (iBudgetMonthMode == 1)
                    {
                        eDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.MONTH;
                    }
                    else if (iBudgetWeekStart >= 0)
                    {
                        eDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.WEEK;
                    }
                    else if (dtBudgetDistDate != DateTime.MinValue)
                    {
                        eDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.DATE;
                    }
					
                    System.DateTime.TryParse(dtFromDate.ToString("yyyy/MM/dd"), out dtFromDate);
                    System.DateTime.TryParse(dtToDate.ToString("yyyy/MM/dd"), out dtToDate);                    
					
					
                    // BetaDistribution fills dtDistribution by reference with RATIO-type rows. On
                    // failure this method only sets the FAILED status and adds no message of its
                    // own.
                    if (oUtility.BetaDistribution(dAlphaValue, dBetaValue, dtFromDate, dtToDate, CEnumerator.Task.BetaDistibutionType.RATIO,
                        (CEnumerator.Task.BetaTimeInterval)iBudgetDistInterval, eDistributionCriteria, iBudgetWeekStart, dtBudgetDistDate, 1, 0, ref dtDistribution) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                        return oListResponse;
                    }

                    // The utility's DATE column is renamed to BUDGET_DIST_DATE; the VALUE column
                    // keeps its name and is read in the loop below.
                    if (dtDistribution.Columns.Contains("DATE"))
                    {
                        dtDistribution.Columns["DATE"].ColumnName = "BUDGET_DIST_DATE";
                    }
                    // The three decimal output columns are added only if the utility's table does
                    // not already have them.
                    if (!dtDistribution.Columns.Contains("BUDGET_DIST_QUANTITY"))
                    {
                        dtDistribution.Columns.Add("BUDGET_DIST_QUANTITY", typeof(decimal));                        
                    }
                    if (!dtDistribution.Columns.Contains("BUDGET_DIST_RATE"))
                    {
                        dtDistribution.Columns.Add("BUDGET_DIST_RATE", typeof(decimal));                        
                    }
                    if (!dtDistribution.Columns.Contains("BUDGET_DIST_AMOUNT"))
                    {
                        dtDistribution.Columns.Add("BUDGET_DIST_AMOUNT", typeof(decimal));                        
                    }
                    // Each row's VALUE is used as a multiplier for quantity and amount, and the
                    // rate is copied unchanged. For example, a VALUE of 0.2 with quantity 50 and
                    // amount 250 gives 10 and 50. A VALUE that cannot be parsed gives 0.
                    for (int iIndex=0; iIndex<dtDistribution.Rows.Count; iIndex++)
                    {
                        Double.TryParse(dtDistribution.Rows[iIndex]["VALUE"].ToString(), out dValue);
                        dtDistribution.Rows[iIndex]["BUDGET_DIST_QUANTITY"] = dValue * dQty;
                        dtDistribution.Rows[iIndex]["BUDGET_DIST_RATE"] = dRate;
                        dtDistribution.Rows[iIndex]["BUDGET_DIST_AMOUNT"] = dValue * dAmount;
                    }
                    // The table is renamed after it is added, so callers of the converted response
                    // find it as DISTRIBUTION_DTL.
                    dsListResult.Tables.Add(dtDistribution);
                    dsListResult.Tables[0].TableName = "DISTRIBUTION_DTL";

                    // SUCCESS is set only after the response has been built, so an exception
                    // during conversion leaves the status FAILED from the catch block.
                    oListResponse = oUtility.ConvertDataSetToDataResponse(dsListResult);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the parameter of generic Cost message 1, and the
                // response built so far is returned.
                sParams = new List<string>();
                sParams.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, sParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
            }
            finally
            {
                // Because this runs in finally, the Exit trace is also recorded for the early
                // returns inside the try block.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // The locals are cleared here; the response being returned is the only object that
                // is not cleared.
                oDiagnosis = null;
                oDBManager = null;
                sParams = null;
                sParams1 = null;                
                dtDistribution = null;
                dsListResult = null;
                oUtility = null;
                oDS = null;
            }

            // The response is empty on every failure path and holds DISTRIBUTION_DTL only after a
            // successful run.
            return oListResponse;
        }
                

        /// <summary>
        /// Description: Validate Beta Distribute Budget Line Item
        /// </summary>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateBetaDistributeBudgetLineItem(DataRequest oBetaDistributionRequest)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;

            List<string> sParams = null;
            DataSet oDS = new DataSet();


            // As in BetaDistributeBudgetLineItem, -1 means the ID was not found or was not an
            // Int64.
            Int64 lBudgetLineItemID = -1;
            string sSQL = string.Empty;            
            double dAlphaValue, dBetaValue;
            dAlphaValue = dBetaValue = 0;
            int iOrderID = 0;
            System.DateTime dtFromDate, dtToDate, dtBudgetDistDate;
            double dAmount;
            dAmount = 0;
            // The result starts as FAILED and becomes SUCCESS only after every check passes, so an
            // exception also returns FAILED.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                DataResponse oListResponse = new DataResponse();
                oDBManager = new CDBManager(ref this.moBaton);

                // Unlike the main method, this method adds the message but leaves ProcessStatus to
                // its caller.
                if (oBetaDistributionRequest == null || oBetaDistributionRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDBUDGETLINEITEMID), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                    return CEnumerator.ReturnCode.FAILED;
                }

                // The ID lookup follows the same rule as the main method: the first matching name
                // wins, and that value must be an Int64.
                int iField = 0;
                while (iField < oBetaDistributionRequest.objectProperties.Count)
                {
                    if (oBetaDistributionRequest.objectProperties[iField].PROPERTY is string &&
                        ((String)oBetaDistributionRequest.objectProperties[iField].PROPERTY).ToUpper() == "BUDGET_LINEITEM_ID")
                    {
                        if (oBetaDistributionRequest.objectProperties[iField].PROPERTY_VALUE is Int64)
                        {
                            lBudgetLineItemID = oBetaDistributionRequest.objectProperties[iField].PROPERTY_VALUE;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    iField++;
                }

                if (lBudgetLineItemID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDBUDGETLINEITEMID), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                    return CEnumerator.ReturnCode.FAILED;
                }

                // Get the BudgetLineItem Data
                sParams = new List<string>();
                sParams.Add(lBudgetLineItemID.ToString());

                // Query 6 of the Cost module must return the alpha, beta, order, amount, window
                // and distribution date columns read below.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost, 6, sParams);
                oDS = oDBManager.GetData(sSQL, false);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {

                    Double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_ALPHA_VALUE"].ToString(), out dAlphaValue);
                    Double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_BETA_VALUE"].ToString(), out dBetaValue);
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    double.TryParse(oDS.Tables[0].Rows[0]["BUDGET_AMOUNT"].ToString(), out dAmount);


                    // Validate Security
                    CSecurity oSecurity = new CSecurity(ref this.moBaton);
                    // The user needs SAVEOBJECT access to the line item. The Int64 ID is narrowed
                    // to int for this call, and a denial returns FAILED without adding a message
                    // here.
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.BudgetLineItem, (int)lBudgetLineItemID, CEnumerator.Cost.Security.SAVEOBJECT, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOWACCESS)
                    {
                        return CEnumerator.ReturnCode.FAILED;
                    }
                    
                    // Both shape values must be strictly positive; for example, alpha 2 with beta
                    // 0 fails with POSM message 142.
                    if (!(dAlphaValue > 0 && dBetaValue > 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.POSM, 142), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                        return CEnumerator.ReturnCode.FAILED;
                    }

                    // Both ends of the window must parse. Because of short-circuiting, the to
                    // value is not parsed when the from value already fails.
                    if (!System.DateTime.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DIST_FROM"].ToString(), out dtFromDate) ||
                        !System.DateTime.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DIST_TO"].ToString(), out dtToDate))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.EMPTYDISTROPTIONS), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                        return CEnumerator.ReturnCode.FAILED;
                    }

                    // This checks the unscaled amount. The main method applies any rule percentage
                    // only after validation has passed.
                    if (dAmount <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.EMPTYTOTAL), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                        return CEnumerator.ReturnCode.FAILED;
                    }

                    // Check if the Distribution date is within the dist window, IF one is given
                    if (System.DateTime.TryParse(oDS.Tables[0].Rows[0]["BUDGET_DISTRIBUTION_DATE"].ToString(), out dtBudgetDistDate))
                    {
                        // Both bounds are inclusive and are compared with their time of day,
                        // unlike the truncated dates in the main method. For example, a from value
                        // at 09:00 rejects a distribution date at midnight of the same day.
                        if (dtBudgetDistDate < dtFromDate || dtBudgetDistDate > dtToDate)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BetaDistribution.INVALIDDISTDATEVALUE), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }

                    // All checks have passed, so SUCCESS is the only value returned from this
                    // point.
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    // A missing line item row fails validation, which makes the main method stop
                    // before running its own query.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.BudgetProviderValidation.NODATAFOUND), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

                    return CEnumerator.ReturnCode.FAILED;
                }
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the parameter of generic Cost message 1, and
                // eReturnCode keeps its FAILED value.
                sParams = new List<string>();
                sParams.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, sParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);

            }
            finally
            {
                // The Exit trace in finally also covers the early FAILED returns above.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnosis = null;
                oDBManager = null;
                sParams = null;               
            }

            // The main method calls this validator first and stops whenever the result is FAILED.
            return eReturnCode;
        }
    }
}
