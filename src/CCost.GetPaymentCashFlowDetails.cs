/*
 * Reads a cost code id, order id, date and three optional distribution settings from a request's
 * property list, checks the required ones, and runs one query built from them to return cash flow
 * detail rows. The values go as strings, in a fixed order, to CSQLManager.GetSQL, and
 * CDBManager.GetData runs the resulting clause. Rejected input is reported through
 * moBaton.Messages with ProcessStatus -1 and a null response instead of an exception, and a caught
 * exception also becomes a message. Diagnostics begin inside the try and end in the finally, so
 * every return path closes them.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
   
    public partial class CCost
    {
        /// <summary>
        /// This function is to get the payment cashflow details
        /// </summary>
        public DataResponse GetPaymentCashFlowDetails(DataRequest oDataRequest)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> moTrace = null, moParam = null;
            DataResponse moDataResponse = null;
            List<ProcessDetail> moProcessDetailList = new List<ProcessDetail>();
            CUtility moUtility = new CUtility(ref moBaton);
            List<SQLClass> moSQLClauseList = null;
            // The -1 defaults stay in place when a request omits an id, so the checks below reject
            // it.
            long mlCostCodeId = -1;
            long mlOrderId = -1;
            // MinValue marks a date that was never supplied.
            DateTime mdDate = DateTime.MinValue;
            // The interval is 1 unless the request gives one.
            long mlDistributionInterval = 1;
            // Absent optional values are passed to GetSQL as the literal text null.
            string msWeekStart = "null";
            string msDistributionDay = "null";

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                moDBManager = new CDBManager(ref moBaton);
                moSQLClauseList = new List<SQLClass>();

                // A null or empty property list returns null with message 2 and status -1; the
                // finally block still runs.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return moDataResponse;
                }

                // Names are matched without regard to case, and a value is taken only when its
                // runtime type fits, so a COST_CODE_ID stored as an int is skipped and the id
                // stays -1. If a name repeats, the last matching entry wins.
                for (int lnCount = 0; lnCount < oDataRequest.objectProperties.Count; lnCount++)
                {
                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "COST_CODE_ID" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is long)
                        mlCostCodeId = Convert.ToInt64(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);

                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "ORDER_ID" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is long)
                        mlOrderId = Convert.ToInt64(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);

                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "DATE" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is DateTime)
                        mdDate = Convert.ToDateTime(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);

                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "DISTRIBUTION_INTERVAL" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is long)
                        mlDistributionInterval = Convert.ToInt64(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);

                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "WEEK_START" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is long)
                    {
                        // The long is kept as its decimal text, so 2 becomes "2".
                        msWeekStart = Convert.ToString(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);
                        msWeekStart = msWeekStart.Length > 0 ? msWeekStart : "null";
                    }

                    if (oDataRequest.objectProperties[lnCount].PROPERTY is string && oDataRequest.objectProperties[lnCount].PROPERTY.ToUpper().ToString() == "DISTRIBUTION_DAY" && oDataRequest.objectProperties[lnCount].PROPERTY_VALUE is long)
                    {
                        msDistributionDay = Convert.ToString(oDataRequest.objectProperties[lnCount].PROPERTY_VALUE);
                        msDistributionDay = msDistributionDay.Length > 0 ? msDistributionDay : "null";
                    }
                }

                //Validate parameters
                if (mlCostCodeId < 1)
                {
                    // Every missing or invalid value returns the same message 2 as an empty list,
                    // so the caller cannot tell which check failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return moDataResponse;
                }

                if (mlOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return moDataResponse;
                }

                // A DATE that is absent or not a DateTime leaves MinValue and is rejected here.
                if (mdDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return moDataResponse;
                }
                //SQL
                moParam = new List<string>();
                // GetSQL takes the values by position: cost code, order, date, interval, week
                // start, distribution day.
                moParam.Add(mlCostCodeId.ToString());
                moParam.Add(mlOrderId.ToString());
                // The invariant culture keeps the text as 2024/03/05 under any current culture.
                moParam.Add(mdDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                moParam.Add(mlDistributionInterval.ToString());
                moParam.Add(msWeekStart.ToString());
                moParam.Add(msDistributionDay.ToString());
                // The TableName labels the rows in the response as CASHFLOW_DETAILS.
                moSQLClauseList.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 76, moParam), TableName = "CASHFLOW_DETAILS" });

                // The list holds the one clause added above, so this branch runs and its result
                // becomes the response.
                if (moSQLClauseList.Count > 0)
                {
                    moDataResponse = moDBManager.GetData(moSQLClauseList, false);
                }

            }
            catch (Exception oException)
            {
                // The exception text goes in as the trace for message 1, and the response keeps
                // whatever value it held before the failure.
                moTrace = new List<string>();
                moTrace.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PAYMENT_CASHFLOW, 1, moTrace));
            }
            finally
            {
                // Ending the diagnosis here pairs it with Begin on the early returns as well as on
                // success.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDiag = null;
                moDBManager = null;
                moTrace = null;
                moParam = null;
                moSQLClauseList = null;
            }

            // The result is null after rejected input or an exception that came before GetData
            // returned; otherwise it is the GetData result.
            return moDataResponse;
        }


    }
}
