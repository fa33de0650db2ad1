/*
 * Imports a batch of payment terms and validates the distribution settings of one stored
 * commitment payment term. BulkImportCommitmentPaymentTerms sorts the incoming terms by SL_NO and
 * creates them one at a time through CreatePaymentTerms. After each success it repoints any child
 * that referenced the parent's SL_NO to the parent's new PAYMENT_TERM_ID. When a bulk operation id
 * is supplied, it writes a start row, per-term progress and a final status.
 * ValidatBetaDistributeCommitmentPeymentTerm loads one payment record and checks update rights on
 * its order, then walks a fixed chain of checks, stopping at the first failure. Both methods
 * report through the shared moBaton messages and status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_SQLBank;
namespace PelvaNix
{
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_MessageBank;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Remoting.Messaging;
    using Wrench_DataContract.Cost;
    using Wrench_DataContract.Utilities;

    public partial class CCost
    {
        /// <summary>
        /// Returns null for a null request; otherwise a response holding one ProcessId/ObjectId
        /// pair per successfully created term. An exception is caught and only its message is
        /// recorded in moBaton, and whatever the response held so far is still returned.
        /// </summary>
        public ProcessResponse BulkImportCommitmentPaymentTerms(PaymentTermsRequest oPaymentTerm)
        {
             int iCount;
             CDiagnostics oDiag = new CDiagnostics(ref moBaton);

             ProcessResponse oResponse = null;

             CUtility oUtility = null;

            List<PaymentTerm> oCostCodeSorted = null;

            ObjectInfo oObjectInfo = null;

            DataSet oBulkOperation = null;

            DataRow oRow = null;

            // -1 means no bulk operation tracking; progress rows are written only when the request
            // carries a positive id.
            int iBulkOPId = -1;

            int mTotalCount;
            int mStatus = -1;
            int mExceptionCount = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // A null request sets status -1 and returns null, not an empty response, so
                // callers must handle a null result.
                if (oPaymentTerm == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSt, (int)CEnumerator.Validation.REQUEST_CANNOT_BE_NULL));
                    moBaton.Messages.ProcessStatus = -1;

                    return oResponse;
                }

                CDBManager clsManager = new CDBManager(ref moBaton);
                CTools clsTools = new CTools(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // Sorting by SL_NO lets a parent be created before its children when parents carry
                // lower serial numbers. Example: parent SL_NO 1, child SL_NO 2 with
                // PARENT_PAYMENT_TERM_ID 1. The parent is handled at iCount 0, and the child's
                // parent reference is rewritten before its own creation at iCount 1.
                var datas = (from p in oPaymentTerm.paymentTerms
                             orderby p.paymentTermDetail.SL_NO ascending
                             select p);

                oCostCodeSorted = new List<PaymentTerm>();
                oCostCodeSorted = datas.ToList();
                oResponse = new ProcessResponse();
                oResponse.ObjectInfo = new List<ObjectInfo>();

                if (oPaymentTerm.BULK_OPERATION_ID.HasValue)
                    iBulkOPId = oPaymentTerm.BULK_OPERATION_ID.Value;

                // The total is taken once, before any term is processed, and is compared against
                // the failure count after the loop.
                mTotalCount = oCostCodeSorted.Count;
                // Start row for the bulk operation. Each bulk update builds a fresh schema DataSet
                // with one INPUT_MAIN row holding PROCESS_ID 1, the bulk id and only the column
                // being changed, here TOTAL_COUNT.
                if (iBulkOPId > 0)
                {
                    oBulkOperation = new DataSet();
                    oBulkOperation = oUtility.GetSchemaBulkOperation();
                    oRow = oBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["BULK_OPERATION_ID"] = iBulkOPId;
                    oRow["TOTAL_COUNT"] = mTotalCount;
                    oBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oRow);
                    oUtility.UpdateBulkOperation(oBulkOperation);
                }
                for (iCount = 0; iCount < oCostCodeSorted.Count; iCount++)
                {
                    // The term's PROCESS_ID is made current before creation and before
                    // ProcessStatus is assigned below. A term without a PROCESS_ID makes .Value
                    // throw, which ends the whole loop in the catch block.
                    moBaton.Messages.ProcessId = oCostCodeSorted[iCount].PROCESS_ID.Value;
                    if (CreatePaymentTerms(oCostCodeSorted[iCount]) == CEnumerator.ReturnCode.Success)
                    {
                        List<PaymentTerm> oPaymentTermGroup = new List<PaymentTerm>();
                        // The assignment inside Select runs when ToList forces the query. It
                        // rewrites PARENT_PAYMENT_TERM_ID from the parent's SL_NO to the
                        // PAYMENT_TERM_ID that creation just gave the parent, so later children in
                        // the sorted list refer to the stored parent.
                        oPaymentTermGroup = oCostCodeSorted.Where(p => p.paymentTermDetail.PARENT_PAYMENT_TERM_ID == oCostCodeSorted[iCount].paymentTermDetail.SL_NO).Select(u =>
                        {
                            u.paymentTermDetail.PARENT_PAYMENT_TERM_ID = oCostCodeSorted[iCount].paymentTermDetail.PAYMENT_TERM_ID; return u;
                        }
                        ).ToList();

                        moBaton.Messages.ProcessStatus = 1;
                        oObjectInfo = new ObjectInfo();
                        oObjectInfo.ProcessId = oCostCodeSorted[iCount].PROCESS_ID.Value;
                        oObjectInfo.ObjectId = oCostCodeSorted[iCount].paymentTermDetail.PAYMENT_TERM_ID.Value;
                        oResponse.ObjectInfo.Add(oObjectInfo);
                    }
                    else
                        moBaton.Messages.ProcessStatus = -1;

                    // Progress is written after every term, whether it succeeded or failed.
                    // PROCESS_COUNT is one-based, e.g. after the third term iCount is 2 and 3 is
                    // stored.
                    if (iBulkOPId > 0)
                    {
                        oBulkOperation = new DataSet();
                        oBulkOperation = oUtility.GetSchemaBulkOperation();
                        oRow = oBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        oRow["PROCESS_ID"] = 1;
                        oRow["BULK_OPERATION_ID"] = iBulkOPId;
                        oRow["PROCESS_COUNT"] = iCount + 1;
                        oBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oRow);
                        oUtility.UpdateBulkOperation(oBulkOperation);
                    }
                }
                // Failures are counted from ResponseProcessStatus entries with value -1. Example
                // with 5 terms: 5 failures give -1 (all failed), 2 failures give -3 (partial), and
                // none gives 1. An empty batch has no failures and ends with status 1.
                mExceptionCount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (mExceptionCount > 0)
                {
                    if (mExceptionCount == mTotalCount)
                        mStatus = -1;
                    else
                        mStatus = -3;
                }
                else
                    mStatus = 1; 
                // The closing row carries only PROCESS_STATUS, so the counts written earlier are
                // not resent.
                if (iBulkOPId > 0)
                {
                    oBulkOperation = new DataSet();
                    oBulkOperation = oUtility.GetSchemaBulkOperation();
                    oRow = oBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["BULK_OPERATION_ID"] = iBulkOPId;
                    oRow["PROCESS_STATUS"] = mStatus;
                    oBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oRow);
                    oUtility.UpdateBulkOperation(oBulkOperation);
                }

            }

            catch (Exception oEx)
            {
                // Only the text is recorded; ProcessStatus is not changed here and no final bulk
                // status row is written.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                // Runs on every path, including the early null-request return, so the Exit
                // diagnosis always pairs with Enter.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;

                oCostCodeSorted = null;

                oUtility = null;
            }

            return oResponse;
        }
        
        /// <summary>
        /// Returns Success only if every check passes. Each failing check adds a message and
        /// returns Error, except the security denial, which returns Error without adding a message
        /// here. Only the first row of the query result is read.
        /// </summary>
        public CEnumerator.ReturnCode ValidatBetaDistributeCommitmentPeymentTerm(int iCommitmentPaymentId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            List<string> oParams = null;
            List<string> oParams1 = null;
            DataSet oData = null;

            Double dBetaValue = 0;
            Double dAlphaValue = 0;
            int iPaymentDistribution = -1;
            decimal dPlanAmt = -1;
            decimal dFcstAmt = -1;

            CTools clsTools = null;

            int iSundayRule = -1;
            int iMonthRule = -1;
            int iDateVariable = -1;
            int iPaymentDistributionInterval = -1;
            int iOrderId = -1;
            int mParentPaymentTermId = -1;
            DateTime dPaymentDistributionDate = DateTime.MinValue;
            DateTime dPaymentDistributionDateFrom = DateTime.MinValue;
            DateTime dPaymentDistributionDateTo = DateTime.MinValue;
            DateTime dOrderStartDate = DateTime.MinValue;
            DateTime dtOrderEndDate = DateTime.MinValue;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CDBManager clsManager = new CDBManager(ref moBaton);
                clsTools = new CTools(ref moBaton);

                oParams1 = new List<string>();
                oParams1.Add(iCommitmentPaymentId.ToString());
                oData = new DataSet();

                // The payment id is the only query parameter; an empty or missing result falls
                // through to COMMITMENT_PAYMENT_NOT_FOUND.
                oData = clsManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CSt,(int)CEnumerator.CommitmentQueries.GET_COMMITMENT_PAYMENT_DETAILS, oParams1));

                if(oData!=null && oData.Tables.Count>0 && oData.Tables[0].Rows.Count>0)
                {
                    // int.TryParse sets its out value to 0 when parsing fails, so an unreadable
                    // ORDER_ID reaches the security check as order 0.
                    int.TryParse(oData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                    CSecurity clsSecurity = new CSecurity(ref moBaton);
                    if (clsSecurity.CheckSecurity(CEnumerator.Objects.COST_COMMITMENT, iOrderId, CEnumerator.Cost.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        iReturn = CEnumerator.ReturnCode.Error;
                        return iReturn;
                    }

                    // These unguarded parses overwrite the -1 defaults with 0 on null or bad data.
                    // A null parent therefore becomes 0, fails the later "> 0" test and skips the
                    // end-date checks.
                    int.TryParse(oData.Tables[0].Rows[0]["PARENT_PAYMENT_TERM_ID"].ToString(), out mParentPaymentTermId);
                    int.TryParse(oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION"].ToString(), out iPaymentDistribution);
                    Double.TryParse(oData.Tables[0].Rows[0]["PAYMENT_ALPHA_VALUE"].ToString(), out dAlphaValue);
                    Double.TryParse(oData.Tables[0].Rows[0]["PAYMENT_BETA_VALUE"].ToString(), out dBetaValue);

                    // The DBNull guards keep -1 as the "not set" value for month mode, week start
                    // and month day, which the interval checks below rely on.
                    if (oData.Tables[0].Rows[0]["PAYMENT_MONTH_MODE"] != DBNull.Value)
                    {
                        int.TryParse(oData.Tables[0].Rows[0]["PAYMENT_MONTH_MODE"].ToString(), out iMonthRule);
                    }
                    if (oData.Tables[0].Rows[0]["PAYMENT_WEEK_START"] != DBNull.Value)
                    {
                        int.TryParse(oData.Tables[0].Rows[0]["PAYMENT_WEEK_START"].ToString(), out iSundayRule);
                    }
                    if (oData.Tables[0].Rows[0]["PAYMENT_MONTH_DAY"] != DBNull.Value)
                    {
                        int.TryParse(oData.Tables[0].Rows[0]["PAYMENT_MONTH_DAY"].ToString(), out iDateVariable);
                    }

                    // The window check runs only when a distribution date is present. A From or To
                    // that fails to parse becomes DateTime.MinValue; with To at MinValue, any real
                    // date is later than it, so the check fails.
                    if(oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_DATE"] !=DBNull.Value && oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_DATE"].ToString().Trim().Length>0)
                    {
                        DateTime.TryParse(oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_DATE"].ToString(), out dPaymentDistributionDate);
                        DateTime.TryParse(oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"].ToString(), out dPaymentDistributionDateFrom);
                        DateTime.TryParse(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString(), out dPaymentDistributionDateTo);

                        if (dPaymentDistributionDate < dPaymentDistributionDateFrom ||
                            dPaymentDistributionDate > dPaymentDistributionDateTo) // if validation fails
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.PAYMENT_DATE_NOT_WITHIN_PAYMENT_TERM_DATE));
                            return iReturn;
                        }

                    }
                    // Empty values parse to 0, so a missing alpha or beta is rejected along with
                    // zero or negative ones.
                    if (dAlphaValue <= 0 || dBetaValue <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.ZERO_ALPHA_BETA_NOT_ALLOWED));
                        return iReturn;
                    }

                    // A null interval leaves -1, and neither interval branch below runs; any other
                    // value outside DAYS and MONTH is rejected.
                    if (oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_INTERVAL"] != DBNull.Value)
                    {
                        int.TryParse(oData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_INTERVAL"].ToString(), out iPaymentDistributionInterval);
                        if (iPaymentDistributionInterval != (int)CEnumerator.Interval.DAYS && iPaymentDistributionInterval != (int)CEnumerator.Interval.MONTH)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_ORDER, (int)CEnumerator.Validation.INVALID_INTERVAL));
                            return iReturn;
                        }
                    }

                    if (iPaymentDistributionInterval == (int)CEnumerator.Interval.DAYS)
                    {
                        // For DAYS, the week start must be between 0 and 6; a null week start
                        // stays -1 and fails.
                        if (iSundayRule < 0 || iSundayRule > 6)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.INVALID_SUNDAY_RULE));
                            return iReturn;
                        }
                    }
                    else if (iPaymentDistributionInterval == (int)CEnumerator.Interval.MONTH)
                    {
                        // For MONTH, a week start outside 0..6 with a month mode other than
                        // CUSTOM_MONTH needs either a distribution date or a positive month day.
                        // Example: week start null (-1), mode -1, no date and month day 15 passes;
                        // the same with a null month day fails.
                        if (iSundayRule < 0 || iSundayRule > 6)
                        {
                            if (iMonthRule != (int)CEnumerator.Month.CUSTOM_MONTH)
                            {
                                if (dPaymentDistributionDate == DateTime.MinValue && iDateVariable <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.INVALID_MONTH_RULE));
                                    return iReturn;
                                }
                            }
                        }

                    }

                    // Unparsable amounts become 0, and the "not >= 1" tests below reject them, as
                    // well as fractions such as 0.5.
                    decimal.TryParse(oData.Tables[0].Rows[0]["CERT_PLAN_AMOUNT"].ToString(), out dPlanAmt);
                    decimal.TryParse(oData.Tables[0].Rows[0]["CERT_FORECAST_AMOUNT"].ToString(), out dFcstAmt);

                    // A distribution that is neither Plan nor Forecast skips all amount and
                    // date-range checks and ends in Success.
                    if (iPaymentDistribution == (int)CEnumerator.CompareAmountBasedOn.Plan)
                    {
                        if (!(dPlanAmt >= 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.ZERO_PLAN_AMOUNT_NOT_ALLOWED));
                            return iReturn;
                        }
                        // DBNull.ToString() is empty, so this blank test also catches null dates
                        // before Convert.ToDateTime is called on them below.
                        if (oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"].ToString().Trim().Length == 0 || oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.PAYMENT_DISTRIBUTION_NOT_SELECTED));
                            return iReturn;
                        }

                        // Compare returns 1 when From is later than To. Comparing .Date ignores
                        // time of day, so From and To on the same day always pass.
                        if (DateTime.Compare(Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"]).Date, Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"]).Date) == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.FROM_DATE_CANNOT_BE_GRATER_THAN_END_DATE));
                            return iReturn;
                        }

                        // An unparsable START_DATE becomes MinValue, which is never later than
                        // From, so this check then passes.
                        DateTime.TryParse(oData.Tables[0].Rows[0]["START_DATE"].ToString(), out dOrderStartDate);
                        if(dOrderStartDate.Date > Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"]).Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.FROM_DATE_CANNOT_BEFORE_PAYMENT_TERM_START_DATE));
                            return iReturn;
                        }

                        DateTime.TryParse(oData.Tables[0].Rows[0]["END_DATE"].ToString(), out dtOrderEndDate);
                        // The order end date limits the To date only for child terms (parent id >
                        // 0) whose END_DATE parsed.
                        if (mParentPaymentTermId>0 && dtOrderEndDate != DateTime.MinValue && dtOrderEndDate.Date < Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"]).Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.TO_DATE_CANNOT_AFTER_PAYMENT_TERM_END_DATE));
                            return iReturn;
                        }
                    }
                    else if (iPaymentDistribution == (int)CEnumerator.CompareAmountBasedOn.Forecast)
                    {

                        if (!(dFcstAmt >= 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.ZERO_PLAN_AMOUNT_NOT_ALLOWED));
                            return iReturn;
                        }

                        if (oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"].ToString().Trim().Length == 0 || oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.PAYMENT_FROM_TO_DATE_RESTRICTED));
                            return iReturn;
                        }

                        // Only the Forecast path rejects a To date earlier than today's date from
                        // clsTools.GetDate, and it checks this before the From/To order.
                        if (System.Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString()).Date < System.Convert.ToDateTime(clsTools.GetDate(CEnumerator.TimeAccuracy.Date)).Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN_COMMON, (int)CEnumerator.Validation.ALPHA_TO_DATE_GRATER_THAN_CURRENT_DATE));
                            return iReturn;
                        }
                        if (DateTime.Compare(Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"]).Date, Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"]).Date) == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.FORECOAST_FROM_DATE_CANNOT_GRATER_TO_DATE));
                            return iReturn;
                        }

                        DateTime.TryParse(oData.Tables[0].Rows[0]["START_DATE"].ToString(), out dOrderStartDate);
                        if (dOrderStartDate.Date > Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_FROM"]).Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.FORECOAST_FROM_DAY_INVALID_SELECTION));
                            return iReturn;
                        }

                        DateTime.TryParse(oData.Tables[0].Rows[0]["END_DATE"].ToString(), out dtOrderEndDate);
                        if (mParentPaymentTermId>0 && dtOrderEndDate != DateTime.MinValue && dtOrderEndDate.Date < Convert.ToDateTime(oData.Tables[0].Rows[0]["PAYMENT_DIST_TO"]).Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.FORECOAST_TO_DATE_OUTSIDE_ORDER_START_DATE));
                            return iReturn;
                        }

                    }
                }
                else
                {
                    // No matching row: the payment is reported as not found and Error is returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.CommitmentQueries.COMMITMENT_PAYMENT_NOT_FOUND));
                    return iReturn;
                }

                iReturn = CEnumerator.ReturnCode.Success;

            }

            catch (Exception oEx)
            {
                // The exception text is passed as the parameter of the EXCEPTION message; iReturn
                // keeps its Error value.
                oParams = new List<string>();
                oParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CST_COMMITMENT, (int)CEnumerator.Errors.EXCEPTION, oParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oParams = null;
            }
            return iReturn;
        }
    }
}
