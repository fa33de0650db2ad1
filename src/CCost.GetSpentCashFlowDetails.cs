/*
 * Reads a cost code, order, date, distribution interval, week start and distribution day from the
 * request properties. It checks the first three, then runs one COST-module SQL query through
 * CDBManager and returns the result as the table CASHFLOW_DETAILS. Problems are reported through
 * moBaton.Messages rather than thrown. A failed check also sets ProcessStatus to -1 and returns a
 * null response. A start diagnosis is written inside try and an end diagnosis in finally, so the
 * end entry is written on every exit path, early returns included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using PelvaNix;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CCost
    {

        #region GetSpentCashFlowDetails

        /// <summary>
        /// Gets the spent cash flow details of a cost code within an order
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetSpentCashFlowDetails(DataRequest oDataRequest)
        {

            // Vars
            DataResponse oDataResponse = null;
            // Built later in a fixed order, because CSQLManager.GetSQL receives the values by
            // position.
            List<string> lsParameters = null;
            List<string> lstParam;

            List<ProcessDetail> ModuleCode = new List<ProcessDetail>();


            CUtility oUtil = new CUtility(ref moBaton);
            List<SQLClass> objSQLlist = null;
            // The -1 and DateTime.MinValue starting values mean "not supplied", and the validation
            // block rejects them.
            long lOrderId = -1;
            long lCostCodeId = -1;
            DateTime dtDate = DateTime.MinValue;
            // Defaults to 1 when the request has no DISTRIBUTION_INTERVAL or its value is not a
            // long.
            long lDistributionInterval = 1;
            // The text "null", not a null reference, goes into the parameter list when no usable
            // week start or distribution day arrives.
            var weekstart = "null";
            var distributionday = "null";
            // Vars

            try
            {
                // Mandatory Steps - Start
                CDiagnostics oDiag = new CDiagnostics(ref moBaton);
                // Paired with the EndMethod call in finally.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                CDBManager oData = new CDBManager(ref moBaton);
                objSQLlist = new List<SQLClass>();



                // A null or empty list is rejected here. When this happens, the method returns a
                // null response and sets ProcessStatus to -1.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                                                 (int)CEnumerator.ExpenseMessages.DataNotAvailable,
                                                                 null), "", -1, -1, "", 1, null, CEnumerator.MessageType.InputMessage);


                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }


                // Names are matched case-insensitively through ToUpper. A value of the wrong type
                // is ignored and the previous value kept. With duplicate names, the last
                // well-typed value wins. The check "is long" needs a boxed long exactly, so
                // ORDER_ID given as a boxed int 5 leaves lOrderId at -1, and validation then
                // rejects the request.
                for (int liCtr = 0; liCtr < oDataRequest.objectProperties.Count; liCtr++)
                {
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "COST_CODE_ID")
                    {
                        lCostCodeId = (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is long) ? (long)oDataRequest.objectProperties[liCtr].PROPERTY_VALUE : lCostCodeId;
                    }
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "ORDER_ID")
                    {
                        lOrderId = (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is long) ? (long)oDataRequest.objectProperties[liCtr].PROPERTY_VALUE : lOrderId;
                    }
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "DATE")
                    {
                        dtDate = (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is DateTime) ? (DateTime)oDataRequest.objectProperties[liCtr].PROPERTY_VALUE : dtDate;
                    }
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "DISTRIBUTION_INTERVAL")
                    {
                        lDistributionInterval = (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is long) ? (long)oDataRequest.objectProperties[liCtr].PROPERTY_VALUE : lDistributionInterval;
                    }
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "WEEK_START")
                    {
                        if (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is long)
                        {
                            // A long always converts to a non-empty digit string, so the length
                            // check keeps it: 2 becomes "2", and -3 becomes "-3".
                            weekstart = Convert.ToString(oDataRequest.objectProperties[liCtr].PROPERTY_VALUE);
                            weekstart = (weekstart.Length > 0) ? weekstart : "null";
                        }
                    }
                    if (oDataRequest.objectProperties[liCtr].PROPERTY is string && oDataRequest.objectProperties[liCtr].PROPERTY.ToUpper().ToString() == "DISTRIBUTION_DAY")
                    {
                        if (oDataRequest.objectProperties[liCtr].PROPERTY_VALUE is long)
                        {
                            // Same conversion as the week start: only a boxed long replaces the
                            // "null" text.
                            distributionday = Convert.ToString(oDataRequest.objectProperties[liCtr].PROPERTY_VALUE);
                            distributionday = (distributionday.Length > 0) ? distributionday : "null";
                        }
                    }
                }
                #region Validation
                // Rejects zero, negative ids and the -1 default. The later checks run only if this
                // one passes, so at most one message is added.
                if (lOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                                                 (int)CEnumerator.ExpenseMessages.DataNotAvailable,
                                                                 null), "", -1, -1, "", 1, null, CEnumerator.MessageType.InputMessage);

                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }

                if (lCostCodeId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                                                 (int)CEnumerator.ExpenseMessages.DataNotAvailable,
                                                                 null), "", -1, -1, "", 1, null, CEnumerator.MessageType.InputMessage);

                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }

                // A DATE property that was missing or not a DateTime leaves MinValue here.
                if (dtDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                                                 (int)CEnumerator.ExpenseMessages.DataNotAvailable,
                                                                 null), "", -1, -1, "", 1, null, CEnumerator.MessageType.InputMessage);

                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }
                #endregion
                lsParameters = new List<string>();





                // Order of the values: cost code, order, date, interval, week start, distribution
                // day. Changing the order changes which value fills which slot of the query.
                lsParameters.Add(lCostCodeId.ToString());
                lsParameters.Add(lOrderId.ToString());
                // The invariant culture keeps "/" as the date separator and the Gregorian
                // calendar, whatever the current culture is.
                lsParameters.Add(dtDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                // The interval is not range-checked, so 0 or a negative value is passed on as
                // given.
                lsParameters.Add(lDistributionInterval.ToString());
                lsParameters.Add(weekstart.ToString());
                lsParameters.Add(distributionday.ToString());



                // TableName names the table that the query result is stored under in the response.
                objSQLlist.Add(new SQLClass
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.CostSQLs.GET_SPENT_CASH_FLOW_DETAILS, lsParameters),
                    TableName = "CASHFLOW_DETAILS"
                });

                // The list always holds the single query added above, so this branch always runs.
                if (objSQLlist.Count > 0)
                {
                    //Get records
                    oDataResponse = oData.GetData(objSQLlist, false);

                }

            }
            catch (Exception ex)
            {

                // The exception text becomes a LogicExceptions message. ProcessStatus is not
                // changed here, and the response stays null if the failure came before GetData
                // returned.
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                                                             (int)CEnumerator.ReportMessages.LogicExceptions,
                                                             lstParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.InputMessage);

            }
            finally
            {
                // Mandatory Steps - Start
                CDiagnostics oDiag = new CDiagnostics(ref moBaton);
                // Runs even after the early validation returns, so every StartMethod entry gets a
                // matching end.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null; // Dispose Diagnosis
                // Mandatory Steps - End
                lsParameters = null;

            }
            // Returns the GetData result on success and null after a failed check or an exception
            // thrown before GetData returned.
            return oDataResponse;
        }






        #endregion

    }
}
