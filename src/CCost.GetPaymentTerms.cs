/*
 * Builds and runs one payment-term query chosen by the requested object type, and returns its rows
 * as a PAYMENT_TERMS table. The request properties give an object id, an object type and an order
 * id. The type picks the contracts, orders or vendor-request query, and any caller filter criteria
 * are added to that query as an extra AND clause. Failures are reported through moBaton.Messages
 * with ProcessStatus set to -1, and the return value is null whenever no query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CCost
    {

        /// <summary>
        /// Returns null both on a validation failure and when OBJECT_TYPE matches neither CONTRACTS
        /// nor VENDORREQUESTS. Only the first case sets ProcessStatus to -1, so callers must check
        /// it to tell the two apart.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPaymentTerms(Wrench_DataContract.Utilities.DataRequest oPaymentTermRequest)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> lstMessageApplicationParams;
            List<string> lstErrorMessageParams = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = null;
            CUtility oUtility = new CUtility(ref moBaton);

            string sFilterClause = string.Empty;
            List<Wrench_DataContract.Utilities.SQLClass> oSQLInfo = null;

            long lPaymentTermTypeId = -1;
            long lCommitmentId = -1;
            long lOrderId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oSQLInfo = new List<Wrench_DataContract.Utilities.SQLClass>();

                if (oPaymentTermRequest.objectProperties == null || oPaymentTermRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Property names match case-insensitively, and a value is taken only when its
                // runtime type is long, so an int or string value leaves the -1 default. A
                // repeated name keeps its last valid value.
                for (int i = 0; i < oPaymentTermRequest.objectProperties.Count; i++)
                {
                    if (oPaymentTermRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (oPaymentTermRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "OBJECT_ID" && (oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE is long))
                        {
                            lCommitmentId = Convert.ToInt64(oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        if (oPaymentTermRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "OBJECT_TYPE" && (oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE is long))
                        {
                            lPaymentTermTypeId = Convert.ToInt64(oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        if (oPaymentTermRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "ORDER_ID" && (oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE is long))
                        {
                            lOrderId = Convert.ToInt64(oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }
                // At least one of OBJECT_ID or ORDER_ID must be 1 or more. OBJECT_TYPE is not
                // checked here, so a missing type passes this check and later runs no query.
                if (lCommitmentId < 1 && lOrderId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                if (oPaymentTermRequest.filterCriteria != null && oPaymentTermRequest.filterCriteria.Count > 0)
                {
                    // A non-empty result is wrapped as " AND ( ... )" so it can follow the query's
                    // own WHERE terms. An empty result leaves the filter empty.
                    sFilterClause = oUtility.MakeFilterCondition(oPaymentTermRequest.filterCriteria);
                    if (sFilterClause.Length > 0)
                    {
                        sFilterClause = " AND " + "( " + sFilterClause + " )";
                    }
                }

                if (lPaymentTermTypeId == (long)Wrench_Shared.CEnumerator.PaymentTermType.CONTRACTS)
                {
                    // With only an object id, the contracts query is used and the object id is its
                    // first parameter.
                    if (lCommitmentId > 0 && lOrderId < 1)
                    {
                        lstMessageApplicationParams = new List<string>();
                        lstMessageApplicationParams.Add(lCommitmentId.ToString());
                        lstMessageApplicationParams.Add(sFilterClause);
                        oSQLInfo.Add(new Wrench_DataContract.Utilities.SQLClass()
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (long)Wrench_SQLBank.CEnumerator.SQLQuery.GET_CONTRACTS_PAYMENT_TERM, lstMessageApplicationParams),
                            TableName = "PAYMENT_TERMS",
                            FilterCriteria = sFilterClause
                        });

                    }
                    else if (lOrderId > 0)
                    {
                        // With both ids, the object id is added to the filter as a commitment
                        // condition, so the orders query is limited to one commitment. For
                        // example, an empty filter and object id 42 give " AND ( CC.COMMITMENT_ID
                        // = 42 )", and an existing filter gets the same text appended after it.
                        if (lCommitmentId > 0)
                        {
                            if (sFilterClause.Length > 0)
                            {
                                sFilterClause = sFilterClause + " " + "AND" + " " + "( CC.COMMITMENT_ID" + " = " + lCommitmentId + " )";
                            }
                            else
                            {
                                sFilterClause = " " + "AND" + " " + "( CC.COMMITMENT_ID" + " = " + lCommitmentId + " )";
                            }
                        }


                        // The orders query takes the order id first and the combined filter
                        // second, and the same filter text is also stored on FilterCriteria.
                        lstMessageApplicationParams = new List<string>();
                        lstMessageApplicationParams.Add(lOrderId.ToString());
                        lstMessageApplicationParams.Add(sFilterClause);
                        oSQLInfo.Add(new Wrench_DataContract.Utilities.SQLClass()
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (long)Wrench_SQLBank.CEnumerator.SQLQuery.GET_ORDERS_PAYMENT_TERM, lstMessageApplicationParams),
                            TableName = "PAYMENT_TERMS",
                            FilterCriteria = sFilterClause
                        });
                    }
                }
                else if (lPaymentTermTypeId == (long)Wrench_Shared.CEnumerator.PaymentTermType.VENDORREQUESTS)
                {
                    // This branch uses only the object id and ignores ORDER_ID, so a request with
                    // just an order id passes -1 as the first parameter.
                    lstMessageApplicationParams = new List<string>();
                    lstMessageApplicationParams.Add(lCommitmentId.ToString());
                    lstMessageApplicationParams.Add(sFilterClause);
                    oSQLInfo.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (long)Wrench_SQLBank.CEnumerator.SQLQuery.GET_VENDORREQUEST_PAYMENT_TERM, lstMessageApplicationParams),
                        TableName = "PAYMENT_TERMS",
                        FilterCriteria = sFilterClause
                    });
                }

                // The list is empty when OBJECT_TYPE matched no branch; then no query runs and the
                // response stays null.
                if (oSQLInfo.Count > 0)
                {
                    oDataResponse = oDBManager.GetData(oSQLInfo);
                }

            }
            catch (Exception Ex)
            {
                // Any exception, including one from building the query or from GetData, becomes
                // message 1 with the exception text as its parameter and sets ProcessStatus to -1.
                // The response stays null unless GetData had already returned.
                lstErrorMessageParams = new List<string>();
                lstErrorMessageParams.Add(Ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lstErrorMessageParams));
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Runs on every path, including the early returns, so MethodEnd always pairs with
                // the MethodStart call.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
                lstErrorMessageParams = null;
                lstMessageApplicationParams = null;
                oSQLInfo = null;
                oUtility = null;
            }
            return oDataResponse;
        }
    }
}
