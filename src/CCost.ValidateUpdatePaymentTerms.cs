/*
 * Validates an update to a payment term before it is saved, returning OKContinue only when every
 * check that applies passes and Default otherwise. It loads the stored row of the term to find its
 * owning object, parent term and term type, rejects schedule-type terms, and checks Edit or Admin
 * rights on an owning contract or construction object. It then checks the billing percentage,
 * task, rule and VOWD percentage. For contract-owned terms it also checks planned and forecast
 * certification dates against the term's stored dates and its parent's dates, and checks the
 * budget line item. Most failed checks add one top-level message to moBaton.Messages and return at
 * once, so later checks do not run, and the finally block closes the diagnostics trace on every
 * path.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Cost;

using Wrench_FileManager;

using Wrench_MessageBank;

using Wrench_SQLBank;

using Wrench_Shared;

using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Reads only oPaymentTerm.paymentTermDetail; the stored row for its PAYMENT_TERM_ID
        /// supplies the object, parent and type, so an id with no stored row fails at the first
        /// lookup.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdatePaymentTerms(PaymentTerm oPaymentTerm)
        {

            // Inclusive upper bound for VOWD_PERCENTAGE; the billing percentage check below uses
            // the literal 100 instead.
            Int32 constVOWDMAXPERCENTAGE = 100;

            // Created from the shared moBaton before the try, so the finally block can always
            // write the end-of-procedure diagnosis, early returns included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays Default on every failure path, including the catch; only the last step of the
            // try sets OKContinue, so callers can treat any other value as a rejection.
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Default;

            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<String> oColumns = null;
            List<String> oParms = null;
            DataSet oData = null;

            // The -1 starting values are overwritten by TryParse below; a failed parse leaves 0,
            // not -1.
            Decimal lPaymentPercentage = -1;
            Int32 lObjId = -1;
            Int32 lObjType = -1;
            Int32 lParentId = -1;
            Int32 lPayTermType = -1;

            // DateTime.MinValue marks a date as unset in all the date checks; DateTime.TryParse
            // also gives MinValue for a DBNull column, whose string is empty, so a missing stored
            // date and an absent incoming date look the same.
            DateTime lParMinStartDate = DateTime.MinValue;
            DateTime lParMaxFinDate = DateTime.MinValue;
            DateTime lParForecastStart = DateTime.MinValue;
            DateTime lParForecastFin = DateTime.MinValue;
            DateTime lConMinStartDate = DateTime.MinValue;
            DateTime lConMaxFinDate = DateTime.MinValue;
            DateTime lConForecastStart = DateTime.MinValue;
            DateTime lConForecastFin = DateTime.MinValue;
            DateTime lParPlanStart = DateTime.MinValue;
            DateTime lParPlanFin = DateTime.MinValue;
            // Holds both date queries so they run in one GetData call and come back as Tables[0]
            // and Tables[1].
            List<String> lstrSQLs = null;

            try
            {

                // Diagnostics / Security Calls
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcedure);

                // oDataSet does not hold results here: MakeParm fills it with filter parameters
                // for GetRowCount in the task and rule checks.
                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                #region Validate Parent is Construction or Contract

                oParms = new List<String>();
                // Only the term id is passed; the owning object, parent and type all come from the
                // database, not from the incoming detail.
                oParms.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
                oData = new DataSet();

                // Loads the stored row of the term being updated; the column list given to
                // FilterFields names the fields read from Rows[0] below.
                oData = oDBManager.GetData(CSQLManager.FilterFields(
                                            CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.PaySQLs.GetParentPaymentTerm, oParms),
                                            "PAYMENT_TERM_LEVEL,OBJECT_ID,PAYMENT_TERM_ID,PARENT_PAYMENT_TERM_ID,PAYMENT_TERM_TYPE,OBJECT_TYPE"),
                                            false);

                // Invalid Parameters
                if ((oData == null) || (oData.Tables.Count < 1) || (oData.Tables[0].Rows.Count < 1))
                {

                    // A null result, a missing table and an empty table all end here with the
                    // InvalidInformation message and a Default result.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                        CEnumerator.Modules.COST,
                        (int)CEnumerator.Cost.Error.InvalidInformation,
                        null,
                        (int)CEnumerator.MessageLevel.Top),
                        "");

                    return lReturn;

                }

                // A DBNull column becomes 0 because TryParse fails on the empty string; for
                // example a top-level term with a null PARENT_PAYMENT_TERM_ID gets lParentId 0.
                Int32.TryParse(oData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out lObjType);
                Int32.TryParse(oData.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out lObjId);
                Int32.TryParse(oData.Tables[0].Rows[0]["PARENT_PAYMENT_TERM_ID"].ToString(), out lParentId);
                Int32.TryParse(oData.Tables[0].Rows[0]["PAYMENT_TERM_TYPE"].ToString(), out lPayTermType);

                // Folds negative parent ids into 0, the value the date checks below test for to
                // treat the term as having no parent.
                if (lParentId < 0)
                    lParentId = 0;

                // Schedule-type terms cannot be updated through this method; because of the cast,
                // a type column that failed to parse is compared as enum value 0.
                if ((CEnumerator.Cost.PaymentTermType)lPayTermType == CEnumerator.Cost.PaymentTermType.Schedule)
                {

                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                        CEnumerator.Modules.COST,
                        (Int32)CEnumerator.Cost.Error.ParentMayNotBeEditable,
                        null,
                        (Int32)CEnumerator.MessageLevel.Top),
                        "");

                    return lReturn;

                }
                #endregion

                #region Check Security

                // Contracts need Edit rights and construction objects need Admin rights; any other
                // object type passes with no security call. A denied check returns Default without
                // adding a message in this method.
                if (lObjType == (Int32)CEnumerator.Objects.Contract)
                {
                    if (new CSecurity(ref moBaton).CheckSecurity(
                        CEnumerator.Objects.Contract,
                        lObjId,
                        CEnumerator.Cost.Security.Edit,
                        moBaton.msLoginName) != CEnumerator.SecurityAccess.AccessOK)
                        return lReturn;
                }
                else if (lObjType == (int)CEnumerator.Objects.Construction)
                {
                    if (new CSecurity(ref moBaton).CheckSecurity(
                        CEnumerator.Objects.Construction,
                        lObjId,
                        CEnumerator.Cost.Security.Admin,
                        moBaton.msLoginName) != CEnumerator.SecurityAccess.AccessOK)
                        return lReturn;
                }

                #endregion

                #region Validate % < 100 to Prevent Over Billing at the Time of Entry

                // Runs only when the update carries a percentage; a null percentage skips the
                // over-billing check.
                if (oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE.HasValue)
                {

                    // Parameters for GetSumTermPercent, in order: owning object id, parent term id
                    // (0 when none) and this term's id.
                    oParms = new List<String>();
                    oParms.Add(lObjId.ToString());
                    oParms.Add(lParentId.ToString());
                    oParms.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());

                    oData = new DataSet();
                    oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COST,
                                                                  (int)CEnumerator.Cost.PaySQLs.GetSumTermPercent,
                                                                  oParms),
                                               false);

                    // When the query returns no table or no row, the percentage is not checked.
                    if ((oData != null) && (oData.Tables.Count > 0) && (oData.Tables[0].Rows.Count > 0))
                    {

                        // A DBNull sum fails to parse and sets lPaymentPercentage to 0, which
                        // sends control to the else branch.
                        Decimal.TryParse(oData.Tables[0].Rows[0]["PAYMENT_PERCENTAGE"].ToString(), out lPaymentPercentage);
                        if (lPaymentPercentage > 0)
                        {
                            // The stored sum and the new value together must stay at or below 100;
                            // for example a stored 60 plus an incoming 45 gives 105 and is
                            // rejected, while 60 plus 40 gives exactly 100 and passes.
                            if (lPaymentPercentage + Convert.ToDecimal(oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE) > 100)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (int)CEnumerator.Cost.Error.PaymentPercentage,
                                    null,
                                    (int)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;
                            }
                        }
                        else if (Convert.ToDecimal(oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE) > 100)
                        {
                            // Did not have a pre-existing payment percentage, but it is 
                            // greater than 100.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.Error.PaymentPercentage,
                                null,
                                (int)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;
                        }
                    }
                }

                #endregion

                #region Validate Task

                // Int32.MinValue is treated like null, and either one skips the task check.
                if ((oPaymentTerm.paymentTermDetail.TASK_ID.HasValue) && (oPaymentTerm.paymentTermDetail.TASK_ID != Int32.MinValue))
                {

                    oDataSet = new DataSet();
                    // Builds a TASK_ID equal-to filter that GetRowCount applies to WBS_DETAILS.
                    CSQLManager.MakeParm(ref oDataSet,
                                         "TASK_ID",
                                         CEnumerator.DBManager.DataTypes.Integer,
                                         oPaymentTerm.paymentTermDetail.TASK_ID.ToString(),
                                         CEnumerator.DBManager.DBOperators.EqualTo);

                    // A count below 1 means no WBS_DETAILS row has this task id, and the update is
                    // rejected with a message from the WBS module rather than the cost module.
                    if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDataSet) < 1)
                    {

                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                            CEnumerator.Modules.WBS,
                            (int)CEnumerator.WBS.Task.AssemblyMayNotParent,
                            null,
                            (int)CEnumerator.MessageLevel.Top),
                            "");

                        return lReturn;

                    }

                }

                #endregion

                #region Validate Rule

                // Task Rule - just need to check if exists
                if ((oPaymentTerm.paymentTermDetail.RULE_ID.HasValue) && (oPaymentTerm.paymentTermDetail.RULE_ID != Int32.MinValue))
                {

                    oDataSet = new DataSet();
                    // When a task is given, the rule must belong to that task; without a task, the
                    // rule only has to exist in WBS_TASK_RULES. As in the task check above, a
                    // TASK_ID of Int32.MinValue counts as no task and adds no filter.
                    if ((oPaymentTerm.paymentTermDetail.TASK_ID.HasValue) && (oPaymentTerm.paymentTermDetail.TASK_ID != Int32.MinValue))
                        CSQLManager.MakeParm(ref oDataSet,
                                         "TASK_ID",
                                         CEnumerator.DBManager.DataTypes.Integer,
                                         oPaymentTerm.paymentTermDetail.TASK_ID.ToString(),
                                         CEnumerator.DBManager.DBOperators.EqualTo);

                    // RULE_ID is always added, so the count below filters by rule alone or by rule
                    // and task together.
                    CSQLManager.MakeParm(ref oDataSet,
                                         "RULE_ID",
                                         CEnumerator.DBManager.DataTypes.Integer,
                                         oPaymentTerm.paymentTermDetail.RULE_ID.ToString(),
                                         CEnumerator.DBManager.DBOperators.EqualTo);

                    // No matching WBS_TASK_RULES row rejects the update with InvalidRule.
                    if (oDBManager.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDataSet) < 1)
                    {

                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                            CEnumerator.Modules.COST,
                            (int)CEnumerator.Cost.Error.InvalidRule,
                            null,
                            (int)CEnumerator.MessageLevel.Top),
                            "");

                        return lReturn;

                    }

                }
                #endregion

                #region Validate VOWD %

                // Accepts 0 through 100 inclusive: -1 or 101 fails, 0 and 100 pass, and a null
                // VOWD_PERCENTAGE skips the check.
                if ((oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE.HasValue) &&
                    ((oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE < 0) ||
                     (oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE > constVOWDMAXPERCENTAGE)))
                {

                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                        CEnumerator.Modules.COST,
                        (Int32)CEnumerator.Cost.Error.VOWDRange,
                        null,
                        (Int32)CEnumerator.MessageLevel.Top),
                        "");

                    return lReturn;

                }
                #endregion

                #region Validate Dates

                // The date and budget line item checks apply only to contract-owned terms; for any
                // other object type validation succeeds once the VOWD check passes.
                if (lObjType == (Int32)CEnumerator.Objects.Contract)
                {

                    lstrSQLs = new List<String>();

                    // Dates of this payment term
                    oParms = new List<String>();
                    // The first query reads this term's own stored row, including START_DATE and
                    // END_DATE, which are kept as lParMinStartDate and lParMaxFinDate and used as
                    // outer limits on the term's dates.
                    oParms.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
                    oData = new DataSet();
                    lstrSQLs.Add(CSQLManager.GetSQL(
                        CEnumerator.Modules.COST,
                        (Int32)CEnumerator.Cost.PaySQLs.GetConstructionDate,
                        oParms));

                    // Dates of the parent payment term
                    oParms = new List<String>();
                    // The second query uses the same SQL for the parent term id, with FilterFields
                    // given only the four certification date columns, which are read from
                    // Tables[1]; when lParentId is 0 the parameter passed is "0".
                    oParms.Add(lParentId.ToString());
                    lstrSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(
                        CEnumerator.Modules.COST,
                        (Int32)CEnumerator.Cost.PaySQLs.GetConstructionDate,
                        oParms),
                        "CERT_PLAN_START_DATE,CERT_PLAN_FINISH_DATE,CERT_FORECAST_START_DATE,CERT_FORECAST_FINISH_DATE"));

                    // Both statements run in one call, and the date checks need a row in the first
                    // result.
                    oData = oDBManager.GetData(lstrSQLs, false);

                    // Invalid Parameters
                    if ((oData == null) || (oData.Tables.Count < 1) || (oData.Tables[0].Rows.Count < 1))
                    {

                        return lReturn;

                    }

                    // Grab Parent and Construction date values
                    DateTime.TryParse(oData.Tables[0].Rows[0]["START_DATE"].ToString(), out lParMinStartDate);
                    DateTime.TryParse(oData.Tables[0].Rows[0]["END_DATE"].ToString(), out lParMaxFinDate);
                    // Each of this term's four dates takes the incoming value when present and
                    // otherwise the stored value; when both are missing it stays MinValue and the
                    // checks on that date are skipped.
                    if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.HasValue)
                        lConMinStartDate = oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.Value;
                    else if (oData.Tables[0].Rows[0]["CERT_PLAN_START_DATE"] != DBNull.Value)
                        DateTime.TryParse(oData.Tables[0].Rows[0]["CERT_PLAN_START_DATE"].ToString(), out lConMinStartDate);

                    if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue)
                        lConMaxFinDate = oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value;
                    else if (oData.Tables[0].Rows[0]["CERT_PLAN_FINISH_DATE"] != DBNull.Value)
                        DateTime.TryParse(oData.Tables[0].Rows[0]["CERT_PLAN_FINISH_DATE"].ToString(), out lConMaxFinDate);

                    if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.HasValue)
                        lConForecastStart = oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value;
                    else if (oData.Tables[0].Rows[0]["CERT_FORECAST_START_DATE"] != DBNull.Value)
                        DateTime.TryParse(oData.Tables[0].Rows[0]["CERT_FORECAST_START_DATE"].ToString(), out lConForecastStart);

                    if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)
                        lConForecastFin = oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value;
                    else if (oData.Tables[0].Rows[0]["CERT_FORECAST_FINISH_DATE"] != DBNull.Value)
                        DateTime.TryParse(oData.Tables[0].Rows[0]["CERT_FORECAST_FINISH_DATE"].ToString(), out lConForecastFin);

                    // Parent payment term dates
                    if ((oData.Tables.Count > 1) && (oData.Tables[1].Rows.Count > 0))
                    {

                        // Without a parent row all four parent dates stay MinValue, so a
                        // comparison of the form date < parent date can never fail, and the checks
                        // guarded by != MinValue are skipped.
                        DateTime.TryParse(oData.Tables[1].Rows[0]["CERT_PLAN_START_DATE"].ToString(), out lParPlanStart);
                        DateTime.TryParse(oData.Tables[1].Rows[0]["CERT_PLAN_FINISH_DATE"].ToString(), out lParPlanFin);
                        DateTime.TryParse(oData.Tables[1].Rows[0]["CERT_FORECAST_START_DATE"].ToString(), out lParForecastStart);
                        DateTime.TryParse(oData.Tables[1].Rows[0]["CERT_FORECAST_FINISH_DATE"].ToString(), out lParForecastFin);
                    }

                    // The plan start rules run in order and stop at the first failure: not before
                    // the parent plan start, not before the stored START_DATE, then not after this
                    // term's own plan finish when one is set, or, only when it is not, not after
                    // the parent plan finish and then not after END_DATE.
                    if (lConMinStartDate != DateTime.MinValue)
                    {
                        // .Date drops the time of day, so a start on the same day as the parent
                        // plan start passes whatever the two times are.
                        if (lConMinStartDate.Date < lParPlanStart.Date)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentStartDateBeforeParentPlanStart,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lParMinStartDate.Date > lConMinStartDate.Date)
                        {
                            // The stored START_DATE is also a lower bound; a proposed start one
                            // day before START_DATE is rejected here.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentPlanStartDateBeforeEditStart,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lConMaxFinDate != DateTime.MinValue)
                        {
                            // A plan start later than the plan finish is rejected; a start and
                            // finish on the same day pass.
                            if (lConMinStartDate.Date > lConMaxFinDate.Date)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.PaymentStartDateAfterConstructionEnd,
                                    null,
                                    (int)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                        }
                        else if ((lParPlanFin != DateTime.MinValue) && (lConMinStartDate.Date > lParPlanFin.Date))
                        {

                            // Reached only when this term has no plan finish, either incoming or
                            // stored.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentStartDateAfterParentFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if ((lParMaxFinDate != DateTime.MinValue) && (lConMinStartDate.Date > lParMaxFinDate.Date))
                        {

                            // Last start check: the stored END_DATE is the outer limit when it is
                            // set.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentStartDateafterParentFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                    }

                    // The plan finish is checked against END_DATE only for a term with no parent.
                    // The lower bounds, the parent plan start and START_DATE, are checked only
                    // when no plan start is known, because a set start already passed those bounds
                    // and the start-not-after-finish check above.
                    if (lConMaxFinDate != DateTime.MinValue)
                    {
                        // For example, with an incoming plan finish one day after END_DATE, a
                        // top-level term is rejected, while a term with a parent is not compared
                        // with END_DATE.
                        if (lParentId == 0 && lParMaxFinDate != DateTime.MinValue && lParMaxFinDate.Date < lConMaxFinDate.Date)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentFinishAfterConPlanFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lConMinStartDate == DateTime.MinValue)
                        {
                            if (lParPlanStart != DateTime.MinValue && lConMaxFinDate.Date < lParPlanStart)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.PaymentFinishBeforeParentStart,
                                    null,
                                    (Int32)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                            else if (lParMinStartDate != DateTime.MinValue && lConMaxFinDate.Date < lParMinStartDate)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.PaymentPlanFinishAfterStart,
                                    null,
                                    (Int32)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                        }

                    }

                    // Forecast dates follow the plan-date rules with the forecast columns, but the
                    // lower bounds are the parent forecast start and the stored START_DATE.
                    if (lConForecastStart != DateTime.MinValue)
                    {
                        // With no parent forecast start this compares against MinValue and always
                        // passes.
                        if (lConForecastStart.Date < lParForecastStart.Date)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.Error.ForecastStartBeforeConstructionPlanStart,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lParMinStartDate.Date > lConForecastStart.Date)
                        {
                            // Uses the same message as the plan-date check for a forecast start
                            // earlier than the stored START_DATE.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentPlanStartDateBeforeEditStart,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lConForecastFin != DateTime.MinValue)
                        {
                            // A forecast start after the forecast finish is rejected; a start and
                            // finish on the same day pass.
                            if (lConForecastStart.Date > lConForecastFin.Date)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.ForecastStartAfterConstructionPlanFinish,
                                    null,
                                    (Int32)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                        }
                        else if ((lParForecastFin != DateTime.MinValue) && (lConForecastStart.Date > lParForecastFin.Date))
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.ForecastStartAfterParentPlanFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if ((lParMaxFinDate != DateTime.MinValue) && (lConForecastStart.Date > lParMaxFinDate.Date))
                        {
                            // Last forecast start check: the stored END_DATE is the outer limit
                            // when it is set.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.ForecastStartAfterParentFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                    }

                    // Only a term with no parent has its forecast finish capped by END_DATE; when
                    // no forecast start is known, the finish must not fall before the parent
                    // forecast start or the stored START_DATE.
                    if (lConForecastFin != DateTime.MinValue)
                    {
                        if (lParentId == 0 && lParMaxFinDate != DateTime.MinValue && lParMaxFinDate.Date < lConForecastFin.Date)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (Int32)CEnumerator.Cost.Error.PaymentForecastFinishAfterConPlanFinish,
                                null,
                                (Int32)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }
                        else if (lConForecastStart == DateTime.MinValue)
                        {
                            if (lParForecastStart != DateTime.MinValue && lConForecastFin.Date < lParForecastStart)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.FinishBeforeConstructionForecastStart,
                                    null,
                                    (Int32)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                            else if (lParMinStartDate != DateTime.MinValue && lConForecastFin.Date < lParMinStartDate)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                    CEnumerator.Modules.COST,
                                    (Int32)CEnumerator.Cost.Error.FinishBeforeParentPlanStart,
                                    null,
                                    (Int32)CEnumerator.MessageLevel.Top),
                                    "");

                                return lReturn;

                            }
                        }
                    }

                    // The budget line item is checked only for positive ids; a null, zero or
                    // negative id skips the check.
                    if ((oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.HasValue) &&
                        (oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.Value > 0))
                    {

                        oParms = new List<String>();
                        // Parameters for GetBudgetLineItemExists, in order: owning object id, then
                        // the line item id.
                        oParms.Add(lObjId.ToString());
                        oParms.Add(oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.ToString());

                        oData = new DataSet();

                        oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COST,
                                                                      (Int32)CEnumerator.Cost.PaySQLs.GetBudgetLineItemExists,
                                                                      oParms),
                                                   false);

                        // The update is rejected only when the first result table is empty; a null
                        // result or one with no tables does not reject it.
                        if ((oData != null) && (oData.Tables.Count > 0) && (oData.Tables[0].Rows.Count == 0))
                        {

                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                CEnumerator.Modules.COST,
                                (int)CEnumerator.Cost.Error.CostCode,
                                null,
                                (int)CEnumerator.MessageLevel.Top),
                                "");

                            return lReturn;

                        }

                    }

                }

                #endregion

                // Reached only after every check that applies has passed; this is the only line
                // that sets OKContinue.
                lReturn = CEnumerator.ReturnCode.OKContinue;

            }
            catch (Exception ex)
            {


                // The exception text becomes the single message column of the CostException
                // message, and lReturn keeps Default, so an exception from a query or conversion
                // is reported as a rejection and not rethrown.
                oColumns = new List<String>();
                oColumns.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                           (Int32)CEnumerator.Cost.CostException,
                                           oColumns,
                                           (Int32)CEnumerator.MessageLevel.Top),
                    "");

            }
            finally
            {

                // Runs on every exit, early returns included, and closes the trace started at the
                // top of the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcedure);

                oDiagnostics = null;

                oDBManager = null;
                oColumns = null;
                oData = null;
                oDataSet = null;


            }

            // Returns OKContinue on success, or Default after a failed check or a caught
            // exception.
            return lReturn;

        }
    }
}
