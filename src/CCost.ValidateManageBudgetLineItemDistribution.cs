/*
 * Validates a request to manage how a budget line item's amount is distributed, before the request
 * is acted on. The method reads the operation type and line item id from the request header. It
 * looks up the line item's order and checks update security on the line item, then loads the
 * order's start and end dates. It checks the distribution from/to range against those dates, in
 * one way for Show and another for Remove. It then checks the Show detail rows and any time-phased
 * budget options. Each failed check adds a message to the shared moBaton.Messages and returns
 * FATAL_ERRORS, and SUCCESS is returned only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Reports failures through moBaton.Messages rather than by throwing, so callers must read
        /// both the return code and the baton's messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageBudgetLineItemDistribution(BudgetDistribution oBudgetDistributionRequest)
        {
            // The diagnostics object shares the baton, and its TRACE_INTO call is paired with
            // TRACE_OUT in the finally block, so every exit path is traced, including each goto.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as FATAL_ERRORS and is set to SUCCESS in only one place, after all
            // validations, so every early goto and the catch block return failure without touching
            // it.
            CEnumerator.ReturnCode loRC = CEnumerator.ReturnCode.FATAL_ERRORS;
            CDBManager loDB = null;
            DataSet loRaw = null;
            DataSet gDS = null;
            List<string> lsData = null;
            List<string> lsValues = null;
            string lsException = string.Empty;
            string lSQL = string.Empty;
            // -1 serves as a "not yet read" value for the id, the order id and the operation type.
            int liBudgetItemId = -1;
            int liOrderId = -1;
            int liOperationType = -1;
            // The order start date is not nullable. If DateTime.TryParse fails it holds
            // DateTime.MinValue, and then no from date can be earlier than it.
            DateTime gdLiStartDate;
            DateTime? gdLiEndDate;
            // These two hold the distribution range being validated. The Show branch fills them
            // from the request, and the Remove branch fills them from the stored row and then lets
            // request values override. For any other operation type they stay null.
            DateTime? gdBudgetDistStartDate = null;
            DateTime? gdBudgetDistEndDate = null;
            int liBudgetDistInval = -1;
            int liBudgetWeekStart = -1;
            DateTime ldBudgetDistDate = DateTime.MinValue;
            int? liBudgetDistributionInterval;
            int? liBudgetMonthMode;

            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_INTO);

            try
            {

                // Without a header there is nothing to validate, so the no-data message is added
                // and the method fails at once.
                if (oBudgetDistributionRequest.budgetDistributionHeader == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                               CEnumerator.Modules.COST,
                               (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_NODATA,
                               null,
                               (int)CEnumerator.Language.ENGLISH));
                    // Jumping out of the try block still runs the finally block before the label
                    // returns.
                    goto Return;
                }


                //Get the input Parameter from the passed request
                liOperationType = oBudgetDistributionRequest.budgetDistributionHeader.OPERATION_ID.Value;
                // Reading .Value on these nullable header fields throws when they are missing, and
                // the catch block then turns that into the generic validation-error message.
                liBudgetItemId = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LINEITEM_ID.Value;

                #region Validations

                loDB = new CDBManager(ref moBaton);

                loRaw = new DataSet();
                // Builds a single equality filter on BUDGET_LINEITEM_ID for the lookup that
                // follows.
                CSQLManager.MakeParm(
                    ref loRaw,
                    "BUDGET_LINEITEM_ID",
                    CEnumerator.DBManager.DataTypes.INTEGER,
                    liBudgetItemId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUAL);

                // The lookup fills liOrderId by ref with the line item's owning order. A -1 result
                // is treated as an unknown line item id.
                if ((int)loDB.GetFieldValue<int>(
                                    "COST_BUDGET_LINEITEM",
                                   "ORDER_ID",
                                   ref liOrderId,
                                   loRaw) == -1)
                {
                    //Invalid parameter value for Budget Line Item Id
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                               CEnumerator.Modules.COST,
                               (int)CEnumerator.Cost.CMsg.INVALID_BUDGET_LINEITEM_ID,
                               null,
                               (int)CEnumerator.Language.ENGLISH));
                    goto Return;
                }

                // The caller must have UPDATE_WITHIN_PROJECT_ORDER access to this specific line
                // item. Any answer other than ALLOW fails the method, and this code adds no
                // message of its own.
                CSecurity loSC = new CSecurity(ref moBaton);
                // Check security for the  corresponding line item
                if (loSC.CheckSecurity<CEnumerator.Cost.Security>(
                    CEnumerator.Objects.COST_BUDGET_LINEITEM,
                    liBudgetItemId,
                    CEnumerator.Cost.Security.UPDATE_WITHIN_PROJECT_ORDER,
                    moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
                {
                    goto Return;
                }

                lsData = new List<string>();
                // The order id is the only substitution value for the ORDER_GET_STARTENDDATE
                // query, and FilterFields narrows its output to START_DATE and END_DATE.
                lsData.Add(liOrderId.ToString());

                lSQL = CSQLManager.FilterFields(
                   CSQLManager.GetSQL(CEnumerator.Modules.PROJECT,
                   (int)CEnumerator.Project.CSQL.ORDER_GET_STARTENDDATE,
                   lsData), "START_DATE,END_DATE");

                gDS = new DataSet();
                gDS = loDB.GetData(lSQL);

                // A missing result set or zero rows means the order has no record, which is
                // reported with the project module's message.
                if (gDS == null || gDS.Tables.Count < 1 || gDS.Tables[0].Rows.Count < 1)
                {
                    //No data found in database
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                     CEnumerator.Modules.PROJECT,
                                     (int)CEnumerator.Project.CMsg.NO_RECORDS_FOR_ORDER,
                                     null,
                                     (int)CEnumerator.Language.ENGLISH));
                    goto Return;
                }


                //Order Start Date
                DateTime.TryParse(gDS.Tables[0].Rows[0]["START_DATE"].ToString(), out gdLiStartDate);
                //Order End Date
                if (gDS.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    // An empty END_DATE means an open-ended order, so later "to date beyond order
                    // end" checks are skipped. A value that cannot be converted throws, and the
                    // catch block handles it.
                    gdLiEndDate = Convert.ToDateTime(
                               gDS.Tables[0].Rows[0]["END_DATE"].ToString());                    
                }
                else
                {
                    gdLiEndDate = null;
                }

                // For Show, the range comes only from the request header. Each check runs only
                // when the values it compares are present, so a request with no from or to date
                // passes this block.
                if (liOperationType == (int)CEnumerator.Cost.COST_BUDGET_DISTRIBUTION_OPERATION.Show)
                {

                    //Check if from date is provided and
                    //from Date is less than Schedule start date
                    if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM != null)
                    {
                        gdBudgetDistStartDate = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM;
                    }                    
                    else
                    {
                        gdBudgetDistStartDate = null;
                    }

                    if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO != null)
                    {
                        gdBudgetDistEndDate = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO;
                    }
                    else
                    {
                        gdBudgetDistEndDate = null;
                    }

                    // For example, if the order starts on day 10 and the from date is day 5, this
                    // fails. A from date of day 10 or later passes.
                    if (gdBudgetDistStartDate != null && gdBudgetDistStartDate < gdLiStartDate)
                    {
                        // Budget Distribution From cannot be less than schedule start date.
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_FROMDATE_VALIDATE,
                                null,
                                (int)CEnumerator.Language.ENGLISH));
                        goto Return;
                    }

                    // Budget Distribution From cannot be greater than  Budget Distribution To date.
                    if (gdBudgetDistStartDate != null  && gdBudgetDistEndDate != null && gdBudgetDistStartDate > gdBudgetDistEndDate)
                    {
                        // For example, from day 12 with to day 8 is rejected here. This check runs
                        // before the to date is compared with the order end.
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_FROM_TODATE_VALIDATE, 
                                    null,
                                    (int)CEnumerator.Language.ENGLISH));
                        goto Return;
                    }

                    //Check if to date is provided and
                    //to date is greater than schedule end date
                    if (gdBudgetDistEndDate != null  && gdLiEndDate != null && gdBudgetDistEndDate > gdLiEndDate)
                    {
                        // The to date is bounded by the order end date only when the order has
                        // one.
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_TODATE_VALIDATE, 
                                    null,
                                    (int)CEnumerator.Language.ENGLISH));
                        goto Return;
                    }
                }
                else if (liOperationType == (int)CEnumerator.Cost.COST_BUDGET_DISTRIBUTION_OPERATION.Remove)
                {
                    // For Remove, the stored distribution range of this line item is loaded first,
                    // so that any end the request omits keeps its stored value.
                    lsData = new List<string>();
                    lsData.Add(liBudgetItemId.ToString());

                    lSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COST,
                     (int)CEnumerator.Cost.CSQL.GET_BUDGET_DISTRIBUTION_HEADERDETAIL,
                    lsData), "BUDGET_DIST_FROM,BUDGET_DIST_TO");

                    gDS = new DataSet();
                    gDS = loDB.GetData(lSQL);

                    // With no stored distribution row there is nothing to remove, and the same
                    // no-data message used for a missing header is reported.
                    if (gDS == null || gDS.Tables.Count < 1 || gDS.Tables[0].Rows.Count < 1)
                    {
                        //No budget distribution record found  to remove
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                        CEnumerator.Modules.COST,
                                        (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_NODATA,
                                        null, (int)CEnumerator.Language.ENGLISH));
                        goto Return;
                    }


                    // An empty stored column becomes null and is not converted.
                    if (gDS.Tables[0].Rows[0]["BUDGET_DIST_FROM"].ToString().Length > 0)
                    {
                        gdBudgetDistStartDate = Convert.ToDateTime(
                               gDS.Tables[0].Rows[0]["BUDGET_DIST_FROM"].ToString());
                    }
                    else
                    { 
                        gdBudgetDistStartDate = null;
                    }

                    if (gDS.Tables[0].Rows[0]["BUDGET_DIST_TO"].ToString().Length > 0)
                    {
                        gdBudgetDistEndDate = Convert.ToDateTime(
                               gDS.Tables[0].Rows[0]["BUDGET_DIST_TO"].ToString());
                    }
                    else
                    {
                        gdBudgetDistEndDate = null;
                    }

                    if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM != null)
                    {
                        // A from date in the request replaces the stored one. DateTime.MinValue is
                        // taken as an invalid date and is rejected before the date is compared
                        // with the order start.
                        gdBudgetDistStartDate = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM;

                        if (gdBudgetDistStartDate == DateTime.MinValue)
                        {
                            //From date is not valid
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_INVALID_FROMDATE,
                                 null,
                                 (int)CEnumerator.Language.ENGLISH));
                            goto Return;

                        }
                        else if (gdBudgetDistStartDate < gdLiStartDate)
                        {
                            // Budget Distribution From cannot be less than schedule start date.
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_FROMDATE_VALIDATE,
                                      null,
                                      (int)CEnumerator.Language.ENGLISH));

                            goto Return;
                        }
                    }

                    if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO != null)
                    {
                        // A to date in the request replaces the stored one and is checked in this
                        // order: not MinValue, not past the order end, then not before the from
                        // date. The from date may be stored or from the request. For example,
                        // stored from day 12 with a requested to day 8 fails the last check.
                        gdBudgetDistEndDate = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO;

                        if (gdBudgetDistEndDate == DateTime.MinValue)
                        {
                            //To date is not valid
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_INVALID_TODATE,
                                 null,
                                 (int)CEnumerator.Language.ENGLISH));

                            goto Return;
                        }

                        //Check if to date is provided and to date is greater than schedule end date
                        if (gdBudgetDistEndDate != null &&  gdLiEndDate != null 
                            &&  gdBudgetDistEndDate > gdLiEndDate)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_TODATE_VALIDATE,
                                       null,
                                       (int)CEnumerator.Language.ENGLISH));

                            goto Return;
                        }

                        // Budget Distribution From cannot be greater than Budget Distribution To date.
                        if (gdBudgetDistEndDate != null && gdBudgetDistStartDate != null
                            && gdBudgetDistEndDate < gdBudgetDistStartDate)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_FROM_TODATE_VALIDATE,
                                       null,
                                       (int)CEnumerator.Language.ENGLISH));
                            goto Return;
                        }
                    }

                }

                #endregion

                // Only detail rows whose operation is Show are checked. Reading OPERATION_ID.Value
                // throws for a detail without an operation, and the catch block reports it.
                if ((oBudgetDistributionRequest != null && oBudgetDistributionRequest.budgetDistributionDetails != null)
                   && (oBudgetDistributionRequest.budgetDistributionDetails.Count > 0))
                {
                    List<BudgetDistributionDetail> loDistDetailsToShow;
                    loDistDetailsToShow = new List<BudgetDistributionDetail>();
                    loDistDetailsToShow = oBudgetDistributionRequest.budgetDistributionDetails.Where(
                                                               x => x.OPERATION_ID.Value == (int)CEnumerator.Cost.COST_BUDGET_DISTRIBUTION_OPERATION.Show).ToList();

                    if (loDistDetailsToShow != null && loDistDetailsToShow.Count > 0)
                    {
                        for (int liBudgetDistIndex = 0; liBudgetDistIndex < loDistDetailsToShow.Count; liBudgetDistIndex++)
                        {
                            // Every Show detail needs a distribution date, and the first detail
                            // without one ends validation.
                            if (loDistDetailsToShow[liBudgetDistIndex].BUDGET_DIST_DATE == null)
                            {
                                //Date is blank
                                moBaton.Messages.Add(CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_ENTER_TO_CALCULATE,
                                     null,
                                     (int)CEnumerator.Language.ENGLISH));
                                goto Return;

                            }

                            if (loDistDetailsToShow[liBudgetDistIndex].BUDGET_DIST_DATE != null)
                            {


                                // This condition does not depend on the detail, so the first Show
                                // detail with a date decides it. Because the range stays null for
                                // operations other than Show and Remove, any Show detail fails
                                // there.
                                if ( gdBudgetDistStartDate == null || gdBudgetDistEndDate == null )
                                {
                                     //Distribution dates has null value
                                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                         CEnumerator.Modules.COST,
                                                         (int)CEnumerator.Cost.CMsg.BUDGET_LINE_ITEM_DISTRIBUTION_NO_FROMDATE_TODATE,
                                                          null,
                                                         (int)CEnumerator.Language.ENGLISH));
                                    goto Return;
                                }

                            }
                        
                        }//For budgetDistDetails.Count
                    }//loDistDetailsToShow!=null && loDistDetailsToShow.Count>0

                }//(oBudgetDistributionRequest != null && oBudgetDistributionRequest.budgetDistributionDetails != null)

                //Validate time phased budget
                liBudgetDistributionInterval = oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_INTERVAL;
                // Time-phased options are validated only when the header gives a distribution
                // interval.
                if (liBudgetDistributionInterval != null)
                {
                    //*** TIME PHASED BUDGET OPTIONS VALIDATIONS ***//

                    liBudgetDistInval = Convert.ToInt32(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_INTERVAL);
                    // If these header values are null, Convert gives 0 for the week start and
                    // month mode and DateTime.MinValue for the distribution date. MinValue is what
                    // the monthly check below treats as "no date entered".
                    liBudgetWeekStart = Convert.ToInt32(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_WEEK_START);
                    liBudgetMonthMode = Convert.ToInt32(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_MONTH_MODE);
                    ldBudgetDistDate = Convert.ToDateTime(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_DATE);

                    // Weekly distribution needs a week start day from 0 to 6 inclusive, so -1 or 7
                    // is rejected.
                    if (liBudgetDistributionInterval == (int)CEnumerator.Cost.TimePhasedBudgetMethod.WEEK)
                    {
                        /* 
                        Budget Distribution= Weeek
                        1)Validate:Time phase budget week starting day 
                          -Week start day has to be between 0 and 6
                           */

                        if (liBudgetWeekStart < 0 || liBudgetWeekStart > 6)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                           CEnumerator.Modules.COST,
                           (int)CEnumerator.Cost.CMsg.TIME_PHASED_BUDGET_PLEASE_VALID_WEEK_START_DAY,
                            null,
                            (int)CEnumerator.Language.ENGLISH));

                            goto Return;
                        }
                    }
                    else if (liBudgetDistributionInterval == (int)CEnumerator.Cost.TimePhasedBudgetMethod.MONTH)
                    {

                        /* Budget Distribution=Monthly
                         * Validate the parameters to make valid budget monthly distribution
                         *  * 
                          1)Validate:Week start day has to between 0 and 6
                          2)In_CBD_MONTH_MODE <>1 Check In_CBD_DISTRIBUTION_DATE))

                          a) When Week start day properly entered    => Leave them
                            2.a) When distribution start day properly entered  =>Leave Them
                            2.b)If distribution start day is not entered               
                                        Message:Please enter valid Week Start Day or Distribution Date
                            2.c)If no distribution start day Just ignore

                         b)When Week start day not properly entered   =>That's ok. User want their budget to 
                             align to the start of the month:Time Phased Budget – Monthly.  Ignore Week start day
                        **/

                        //When Week start day not properly entered
                        //Just ignore week start day,as CBD_MONTH_MODE=0 down below
                        //Dont get cofused -Week starting day is not applicable for monthly,similar approach in CWinBudget
                        if (liBudgetWeekStart >= 0 && liBudgetWeekStart <=6)
                        {
                            // Monthly checks run only when the week start is in 0 to 6, and any
                            // other week start skips them. A date is then required only if the
                            // month mode is neither START_DATE nor MODE_FIRSTWEEK. For example,
                            // week start 2 with such a mode and no date fails.
                            if (liBudgetMonthMode != (int)CEnumerator.Cost.BudgetStartDateMode.START_DATE)
                            {
                                if (liBudgetMonthMode != (int)CEnumerator.Cost.BudgetDistributionStartDate.MODE_FIRSTWEEK
                                    && ldBudgetDistDate == DateTime.MinValue)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                     CEnumerator.Modules.COST,
                                     (int)CEnumerator.Cost.CMsg.TIME_PHASED_BUDGET_PLEASE_ENTER_DIST_START_DATE,
                                      null,
                                      (int)CEnumerator.Language.ENGLISH));

                                    goto Return;
                                }
                            }
                        }
                    }
                }//liBudgetDistributionInterval!=null

                // This is reached only when no earlier check jumped to Return, and it is the only
                // place that success is set.
                loRC = CEnumerator.ReturnCode.SUCCESS;
                goto SaySo;
            }
            catch (Exception ex)
            {           
                // The exception text is passed as the message's only substitution value. The
                // return code stays FATAL_ERRORS because it was never set to SUCCESS.
                lsValues = new List<string>();
                lsValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                       CEnumerator.Modules.COST,
                                       (int)CEnumerator.Cost.CMsg.ERROR_VALIDATE_MANAGE_BUDGETLINE_ITEM_DISTRIBUTION,
                                       lsValues,
                                       (int)CEnumerator.Language.ENGLISH));
                goto SaySo;
            }
            finally
            {
                // The finally block runs on every exit from try or catch, gotos included, so the
                // trace-out is never skipped.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_OUT);

                // These references are only set to null, and nothing here is disposed explicitly.
                oDiagnostics = null;
                loDB = null;
                lsValues = null;
                loRaw = null;
                gDS = null;
                lsData = null;
            }

        // Both labels return loRC in the same way. SaySo follows success and the catch block,
        // while Return follows validation failures.
        SaySo:
            return loRC;
        Return:
            return loRC;         
      }
    }
}
