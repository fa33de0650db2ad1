/*
 * Builds and runs the commitments query for one order. GetCommitments reads ORDER_ID, ADVANCED and
 * CATEGORY_ID from the request's property list and fills an ordered list of substitution strings.
 * It passes that list to CSQLManager to get the Base query, then runs the query through
 * CDBManager.GetData under the table name COMMITMENTS. Problems are reported as messages on
 * moBaton rather than thrown, and diagnostics start on entry and end in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using CCostMessage = Wrench_Shared.CEnumerator.CCostMessage;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Fetches the commitments of an order, as a summary or in detail.
        /// </summary>
        /// <param name="oCommitmentRequest"></param>
        /// <returns></returns>
        public DataResponse GetCommitments(DataRequest oCommitmentRequest)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            List<string> loStringList = null;
            List<string> loCriteria = null;
            DataResponse loResponse = null;
            // A value of -1 means the property was not supplied; the check after the loop rejects
            // an order id left at -1.
            long lnOrderId = -1;
            long lnReport = -1;
            long lnBudgetLineItemId = -1;
            CUtility loUtilityBizLogic = new CUtility(ref moBaton);
            List<SQLClass> loSQLClassList = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.api);
                loDBManager = new CDBManager(ref moBaton);
                loSQLClassList = new List<SQLClass>();

                // A missing or empty property list gets a warning and a null response; the finally
                // block still runs.
                if (oCommitmentRequest.objectProperties == null || oCommitmentRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CCostMessage.PreConditionFailure),
                                      string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.Warning);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loResponse;
                }

                for (int iCount = 0; iCount < oCommitmentRequest.objectProperties.Count; iCount++)
                {
                    // Only entries whose PROPERTY is a string are examined, and names are matched
                    // case-insensitively through ToUpper. A value must be a boxed long, so an int
                    // value is skipped. If a name repeats, the later entry overwrites the earlier
                    // one.
                    if (oCommitmentRequest.objectProperties[iCount].PROPERTY is string)
                    {
                        //Get the Order Id to filter the fetched commitments.
                        if (oCommitmentRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("ORDER_ID") && oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE is long)
                        {
                            lnOrderId = Convert.ToInt64(oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE);
                        }
                        //Get the report type as Summary/Advanced to filter the fetched commitments.
                        if (oCommitmentRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("ADVANCED") && oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE is long)
                        {
                            lnReport = Convert.ToInt64(oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE);
                        }
                        //Get the category Id to filter the fetched commitments.
                        if (oCommitmentRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("CATEGORY_ID") && oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE is long)
                        {
                            lnBudgetLineItemId = Convert.ToInt64(oCommitmentRequest.objectProperties[iCount].PROPERTY_VALUE);
                        }
                    }
                }

                // This rejects an ORDER_ID that is absent, not a long, zero or negative.
                if (lnOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CCostMessage.PreConditionFailure),
                                      string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.Warning);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loResponse;
                }

                // GetSQL receives these entries in the order they are added: order id, four
                // summary snippets, category id, then a filter clause. The list always holds seven
                // entries.
                loStringList = new List<string>();
                loStringList.Add(lnOrderId.ToString());
                // Only ADVANCED equal to 1 adds the summary snippets. Any other value, including
                // -1 when the property is absent, adds four empty strings so the positions stay
                // aligned.
                if (lnReport == 1)
                {
                    //SQL TO GET SUMMARY COMMITMENTS
                    loStringList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CCostQuerySnip.SummaryGroup));
                    loStringList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CCostQuerySnip.SummaryPrime));
                    loStringList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CCostQuerySnip.SummaryOrderBy));
                    loStringList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CCostQuerySnip.SummaryBaseJoin));
                }
                else
                {
                    loStringList.Add("");
                    loStringList.Add("");
                    loStringList.Add("");
                    loStringList.Add("");
                }
                // The category id is passed as text even when absent, for example "-1".
                loStringList.Add(lnBudgetLineItemId.ToString());
                // Only a CATEGORY_ID of exactly 1 adds the clause limiting results to rows with a
                // budget line item. A value such as 5 adds an empty string.
                if (lnBudgetLineItemId == 1) 
                {
                    loStringList.Add(" AND CC.BUDGET_LINEITEM_ID IS NOT NULL");
                }
                else
                {
                    loStringList.Add("");
                }
                loSQLClassList.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CCostQuerySnip.Base, loStringList), TableName = "COMMITMENTS" });

                // This always holds, because one query is added just above.
                if (loSQLClassList.Count > 0)
                {
                    loResponse = loDBManager.GetData(loSQLClassList);
                }
            }
            catch (Exception loEx)
            {
                // The exception text becomes the criteria for a Reject message. Unlike the warning
                // paths, ProcessStatus is not set here, and the response stays null.
                loCriteria = new List<string>();
                loCriteria.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CCostMessage.Exception, loCriteria),
                              string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.Reject);
            }
            finally
            {

                // The end-of-method diagnosis runs on every path, including both early returns.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                loDiagnostics = null;
                loDBManager = null;
                loStringList = null;
                loCriteria = null;
                loSQLClassList = null;
            }
            // This is null after a failed precondition or an exception; otherwise it holds
            // GetData's result.
            return loResponse;
        }
    }
}
