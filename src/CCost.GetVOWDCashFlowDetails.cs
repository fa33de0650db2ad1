/*
 * Reads an order id, cost code id, date and optional distribution settings from a request's
 * property list, checks the three required values, and runs one cost-module SQL statement built
 * from them. It returns the data response from that query. Input problems and query exceptions are
 * not thrown. Instead, an error message is added to moBaton.Messages, ProcessStatus is set to
 * Failed, and the response comes back null. The diagnostics start call at entry is matched by the
 * end call in the finally block, so it also runs on the early returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {

        /// <summary>
        /// Gets the VOWD cash flow details for an order and cost code
        /// </summary>
        public DataResponse GetVOWDCashFlowDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lstMessageDetail = null;
            List<string> lstQueryFilter = null;
            DataResponse oDataResponse = null;
            List<SQLClass> oSQLClasses = null;
            // The -1 defaults stay in place when ORDER_ID or COST_CODE_ID is absent, and the later
            // checks then reject them because they are below 1.
            long lCostCodeID = -1;
            long lOrderID = -1;
            // MinValue means no usable DATE arrived. A DATE explicitly equal to MinValue is
            // rejected the same way.
            DateTime dtDate = DateTime.MinValue;
            // When DISTRIBUTION_INTERVAL is not supplied, the interval defaults to 1.
            long lDistributionInterval = 1;
            // When WEEK_START or DISTRIBUTION_DAY is absent, the literal text "null" is what goes
            // into the query filter.
            string sWeekStart = "null";
            string sDistributionDay = "null";

            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);
                oSQLClasses = new List<SQLClass>();

                // A null or empty property list fails with NoData before any parsing, and null is
                // returned.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.CostMessages.NoData), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oDataResponse;
                }
                for (var i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Only entries whose name is a string are examined, and the others are skipped
                    // silently.
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        // Names are compared upper-cased, so "order_id" also matches. A value must
                        // be a boxed long: a boxed int fails the is-check and the default stays.
                        // If a name repeats, the last matching entry wins.
                        if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("COST_CODE_ID") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lCostCodeID = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("ORDER_ID") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lOrderID = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("DATE") && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            dtDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("DISTRIBUTION_INTERVAL") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lDistributionInterval = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("WEEK_START") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            // The long is turned into its decimal text, so a value of 3 becomes
                            // "3" in the filter.
                            sWeekStart = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            sWeekStart = sWeekStart.Length > 0 ? sWeekStart : "null";
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("DISTRIBUTION_DAY") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            sDistributionDay = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            sDistributionDay = sDistributionDay.Length > 0 ? sDistributionDay : "null";
                        }
                    }
                }

                // The order id is checked first, then the cost code, then the date. All three
                // failures add the same NoData message, so the caller cannot tell which value was
                // missing.
                if (lOrderID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.CostMessages.NoData), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oDataResponse;
                }

                if (lCostCodeID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.CostMessages.NoData), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oDataResponse;
                }

                if(dtDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.CostMessages.NoData), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oDataResponse;
                }

                // The six filter values are added in a fixed order: cost code, order, date,
                // interval, week start and distribution day. CSQLManager.GetSQL receives them in
                // that order.
                lstQueryFilter = new List<string>();
                lstQueryFilter.Add(lCostCodeID.ToString());
                lstQueryFilter.Add(lOrderID.ToString());
                // The date keeps only its day, for example 2024/03/07. The invariant culture keeps
                // the slash as the separator under any current culture.
                lstQueryFilter.Add(dtDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                lstQueryFilter.Add(lDistributionInterval.ToString());
                lstQueryFilter.Add(sWeekStart.ToString());
                lstQueryFilter.Add(sDistributionDay.ToString());

                // The single statement is labelled with the table name VOWD_CASHFLOW_DETAILS in
                // its SQLClass.
                oSQLClasses.Add(new SQLClass
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.CostSQLStatements.GetVOWDCashFlowDetails, lstQueryFilter),
                    TableName = "VOWD_CASHFLOW_DETAILS"
                });
                if (oSQLClasses.Count > 0)
                {
                    // On success, the response is whatever GetData returns for the one statement.
                    oDataResponse = oDBManager.GetData(oSQLClasses, false);
                }
            }
            catch (Exception ex)
            {
                // A failure from the query is turned into an UnableToFindData message carrying the
                // exception text. The exception is not rethrown, and ProcessStatus is set to
                // Failed here.
                lstMessageDetail = new List<string>();
                // The exception text becomes the only detail passed to GetMessage for the
                // UnableToFindData text.
                lstMessageDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.CostMessages.UnableToFindData, lstMessageDetail), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // The finally block runs after the early validation returns as well, so each call
                // that passed the start trigger also records the end trigger.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                lstMessageDetail = null;
                lstQueryFilter = null;
                oSQLClasses = null;
            }
            // The result is null if validation failed or an exception was caught before GetData
            // returned. Callers should check ProcessStatus rather than relying only on a non-null
            // response.
            return oDataResponse;
        }
    }
}
