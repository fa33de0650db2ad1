/*
 * Holds the budget line item operations of CCost: one update and two reads, all reporting through
 * the shared moBaton. The update collects only the fields the request supplies into a parameter
 * DataSet. It recomputes the amount from quantity and rate, reading the stored counterpart when
 * only one of them is given. It then turns the collected parameters into a SET clause for an
 * indexed UPDATE template and, after the update succeeds, refreshes number generation and logs it.
 * Both reads find a required id among the request's objectProperties, fill a query template, and
 * return the result of CDBManager.GetData. Failures do not reach the caller as exceptions; each
 * method catches them and adds a message to moBaton.Messages.
 */
using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns Procedure_Success only when ExecuteSQL reports it; a null request, failed
        /// validation, a failed execution or any caught exception all leave the QueryNotBuilt
        /// default.
        /// </summary>
        public CEnumerator.ReturnCode UpdateBudgetLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            // Start is recorded here and End in the finally block, so every exit path, early
            // returns included, closes the diagnosis.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.QueryNotBuilt;
            CDBManager oCDBManager = null;
            List<string> strMessages = null;
            CTools oTools = null;
            DataSet dsParam = null;
            List<string> oStmts = null;
            List<string> SQLList = null;

            string sSetStatement = string.Empty;
            // Quantity and rate start at 0 and are filled from the request or from the stored row
            // before the amount is computed.
            double lnQuantity = 0;
            double lnRate = 0;
            double lnAmount = 0;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oBudgetLineItemRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                     (int)CEnumerator.MessageCode.Common_DataEstablish_Failed));
                    return iReturnValue;
                }
                // Validation runs before any parameter is built; on QueryNotBuilt this method adds
                // no message of its own.
                if (ValidateUpdateBudgetLineItem(oBudgetLineItemRequest) == CEnumerator.ReturnCode.QueryNotBuilt) return iReturnValue;
                oTools = new CTools(ref moBaton);
                SQLList = new List<string>();
                // A field becomes a SET parameter only when the request supplies it; fields left
                // null do not appear among the parameters passed to GetSetStatement.
                if (oBudgetLineItemRequest.BUDGET_LINEITEM_NO != null)
                    CSQLManager.MakeParm(ref dsParam, "BUDGET_LINEITEM_NO", CEnumerator.DBManager.DataTypes.String, oBudgetLineItemRequest.BUDGET_LINEITEM_NO,
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                if (oBudgetLineItemRequest.BUDGET_LINEITEM_DESC != null)
                    CSQLManager.MakeParm(ref dsParam, "BUDGET_LINEITEM_DESC", CEnumerator.DBManager.DataTypes.String, oBudgetLineItemRequest.BUDGET_LINEITEM_DESC,
                                        CEnumerator.DBManager.DBOperators.EqualTo);

                // Numeric values are passed to MakeParm as strings, tagged with the column's data
                // type.
                if (oBudgetLineItemRequest.ORDER_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.Long, oBudgetLineItemRequest.ORDER_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                if (oBudgetLineItemRequest.COST_CODE_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParam, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Long, oBudgetLineItemRequest.COST_CODE_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);

                if (oBudgetLineItemRequest.BUDGET_QUANTITY.HasValue)
                {
                    if (oBudgetLineItemRequest.BUDGET_QUANTITY.HasValue)
                    {
                        // The nullable's string form is parsed back so lnQuantity holds the value
                        // used for the amount; if parsing fails, lnQuantity becomes 0 while the
                        // parameter still carries the string.
                        double.TryParse(oBudgetLineItemRequest.BUDGET_QUANTITY.ToString(), out lnQuantity);
                        CSQLManager.MakeParm(ref dsParam, "BUDGET_QUANTITY", CEnumerator.DBManager.DataTypes.Double,
                                             oBudgetLineItemRequest.BUDGET_QUANTITY.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    }
                }
                if (oBudgetLineItemRequest.BUDGET_RATE.HasValue)
                {
                    if (oBudgetLineItemRequest.BUDGET_RATE.HasValue)
                    {
                        // Parsed the same way as the quantity, so lnRate feeds the amount
                        // computation.
                        double.TryParse(oBudgetLineItemRequest.BUDGET_RATE.ToString(), out lnRate);
                        CSQLManager.MakeParm(ref dsParam, "BUDGET_RATE", CEnumerator.DBManager.DataTypes.Double,
                                            oBudgetLineItemRequest.BUDGET_RATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    }
                }
                // True only when exactly one of the two is supplied; with both, no read is needed,
                // and with neither, the amount is not written.
                if (oBudgetLineItemRequest.BUDGET_QUANTITY.HasValue != oBudgetLineItemRequest.BUDGET_RATE.HasValue)
                {
                    // The one of quantity and rate not given is the stored one, so the amount follows both.
                    DataSet dsItem = null;
                    // A separate DataSet keyed on BUDGET_LINEITEM_ID acts as the lookup filter, so
                    // it never mixes with the SET parameters in dsParam.
                    CSQLManager.MakeParm(ref dsItem, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.Long, oBudgetLineItemRequest.BUDGET_LINEITEM_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                    oCDBManager = new CDBManager(ref moBaton);
                    // Given a quantity of 4 and no rate, the stored BUDGET_RATE is read into
                    // lnRate; with a stored rate of 12.5 the amount becomes 50.
                    if (oBudgetLineItemRequest.BUDGET_QUANTITY.HasValue)
                        oCDBManager.GetFieldValue("COST_BUDGET_LINEITEM", "BUDGET_RATE", ref lnRate, dsItem);
                    else
                        oCDBManager.GetFieldValue("COST_BUDGET_LINEITEM", "BUDGET_QUANTITY", ref lnQuantity, dsItem);
                }
                // Both operands now hold either request values or stored values; when neither was
                // supplied, the product is 0 but is never written.
                lnAmount = (lnQuantity * lnRate);
                // BUDGET_AMOUNT is set only alongside a quantity or rate change, so an update that
                // touches neither leaves the stored amount as it is.
                if (oBudgetLineItemRequest.BUDGET_QUANTITY.HasValue || oBudgetLineItemRequest.BUDGET_RATE.HasValue)
                {
                    CSQLManager.MakeParm(ref dsParam, "BUDGET_AMOUNT", CEnumerator.DBManager.DataTypes.Double,
                                            lnAmount.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oBudgetLineItemRequest.PR_VALUE.HasValue)
                    CSQLManager.MakeParm(ref dsParam, "PR_VALUE", CEnumerator.DBManager.DataTypes.Double, oBudgetLineItemRequest.PR_VALUE.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                if (oBudgetLineItemRequest.RULE_SET_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParam, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Long, oBudgetLineItemRequest.RULE_SET_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                // The audit columns are added on every call, so the SET clause always has at least
                // these two entries even when no other field is supplied.
                CSQLManager.MakeParm(ref dsParam, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.Long, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The edit time is taken at minute accuracy from CTools.
                CSQLManager.MakeParm(ref dsParam, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.EqualTo);
                // Every collected parameter, including the audit date, goes into one SET clause,
                // built with the client's time zone from moBaton.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParam);

                // The template receives the SET clause first and the line item id second, in that
                // order.
                oStmts = new List<string>();
                oStmts.Add(sSetStatement);
                oStmts.Add(oBudgetLineItemRequest.BUDGET_LINEITEM_ID.ToString());

                // The single UPDATE statement is placed in a list because ExecuteSQL takes a
                // batch.
                SQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.QueryIndex.UpdateBudgetLineItem, oStmts));

                oCDBManager = new CDBManager(ref moBaton);
                if (SQLList.Count > 0)
                {
                    // Any result other than Procedure_Success leaves the return value at
                    // QueryNotBuilt and skips the number and log steps.
                    if (oCDBManager.ExecuteSQL(SQLList) == CEnumerator.ReturnCode.Procedure_Success)
                    {
                        iReturnValue = CEnumerator.ReturnCode.Procedure_Success;
                        // Only a request that carries a line item number updates its generation
                        // status, tied to the BudgetLineItem module and this line item's id.
                        if (oBudgetLineItemRequest.BUDGET_LINEITEM_NO != null)
                        {
                            var oNumberGenerator = new CNumberGenerator(ref moBaton);
                            oNumberGenerator.UpdateNumberGenerationStatus(oBudgetLineItemRequest.BUDGET_LINEITEM_NO, (int)CEnumerator.Data.ModuleDetails.BudgetLineItem,
                                                                      oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value, false);
                        }
                        // The log text concatenates the number directly; when no number was sent,
                        // it simply has nothing between the two words.
                        LogOperation(CEnumerator.Cost.Operations.Updated, oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value, "Budget line item " + oBudgetLineItemRequest.BUDGET_LINEITEM_NO + " has been updated");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is wrapped into a Common_DataEstablish_Err message; the
                // return value stays QueryNotBuilt.
                strMessages = new List<string>();
                strMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                  (int)CEnumerator.MessageCode.Common_DataEstablish_Err, strMessages));
            }
            finally
            {
                // Runs even after the early returns inside try, so End always pairs with the Start
                // above.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                strMessages = null;
                oTools = null;
                oStmts = null;
                dsParam = null;
                SQLList = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Returns null and sets the Errored status when the request, its properties or a positive
        /// BUDGET_LINEITEM_ID is missing; otherwise returns the GetData result and sets Succeeded.
        /// </summary>
        public DataResponse GetBudgetLineItemDetails(DataRequest oBudgetLineItemDetailsRequest)
        {
            var oCDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strMessages = null;
            List<string> strQueryParameters = null;
            Dictionary<string, string> oColQueryConfigTranslate = null;
            string sFilterCondition = string.Empty;
            List<ProcessDetail> oFieldValidations = new List<ProcessDetail>();
            DataResponse dataResponse = null;
            long lBudgetLineItemId = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null request and a request without objectProperties are treated alike.
                if (oBudgetLineItemDetailsRequest == null || oBudgetLineItemDetailsRequest.objectProperties == null)
                {    //   request obtained is null
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.MessageCode.Common_DataEstablish_Failed));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Errored;
                    return dataResponse;
                }

                // Property names are compared upper-cased, so "budget_lineitem_id" also matches; a
                // null name fails the string check and is skipped.
                for (int iIndex = 0; (iIndex < oBudgetLineItemDetailsRequest.objectProperties.Count); iIndex++)
                {
                    if ((oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY is string) &&
                        ((oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper()) == "BUDGET_LINEITEM_ID"))
                    {
                        // The first matching name ends the scan either way; a value that is not a
                        // boxed Int64, such as an Int32 or a string, leaves the id at -1.
                        if (!(oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is Int64)) break;
                        lBudgetLineItemId = oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;
                        break;
                    }
                }

                // The -1 default, 0 and negative ids all fail here.
                if (lBudgetLineItemId < 1)
                {     //  budget Line Item Id not passed in object properties
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.MessageCode.Common_DataEstablish_Failed));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Errored;
                    return dataResponse;
                }

                oColQueryConfigTranslate = new Dictionary<string, string>();
                var oCDBManagerEx = new CDBManager(ref moBaton);
                dataResponse = new DataResponse();

                strQueryParameters = new List<string>();
                strQueryParameters.Add(lBudgetLineItemId.ToString());
                // The single details query is registered under the key LINE_ITEM_DETAILS in the
                // dictionary passed to GetData.
                oColQueryConfigTranslate.Add("LINE_ITEM_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.QueryIndex.GetBudgetLineItemDetails, strQueryParameters));

                dataResponse = new DataResponse();
                // The DataResponse created just before is replaced by whatever GetData returns.
                dataResponse = (oCDBManagerEx.GetData(oColQueryConfigTranslate));

                // Succeeded is set only when no exception occurred; the catch block adds a message
                // but does not change ProcessStatus.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Succeeded;

            }
            catch (Exception ex)
            {
                strMessages = new List<string>();
                strMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                                          (int)CEnumerator.MessageCode.Common_DataEstablish_Err, strMessages));
            }
            finally
            {
                // Runs on the early returns as well, so End is always recorded.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                strQueryParameters = null;
                strMessages = null;
                oColQueryConfigTranslate = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Lists the line items of one order. Unlike the details read, invalid input returns an
        /// empty DataResponse rather than null, because the response is created before the checks.
        /// </summary>
        public DataResponse GetBudgetLineItemList(DataRequest oBudgetLineItemDetailsRequest)
        {
            var oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CUtility oCUtility = null;
            List<string> strMessages = null;
            List<string> strQueryParameters = null;
            Dictionary<string, string> oColQueryConfigTranslate = null;
            string sFilterCondition = string.Empty;
            List<ProcessDetail> oFieldValidations = new List<ProcessDetail>();
            DataResponse dataResponse = null;
            string sQuery = string.Empty;
            long lOrderId = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dataResponse = new DataResponse();
                oCDBManager = new CDBManager(ref moBaton);

                if (oBudgetLineItemDetailsRequest == null || oBudgetLineItemDetailsRequest.objectProperties == null)
                {    //   request obtained is null
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.MessageCode.Common_DataEstablish_Failed));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Errored;
                    return dataResponse;
                }

                // ORDER_ID is found the same way as the details id: case-insensitive name, boxed
                // Int64 value, first match only.
                for (int iIndex = 0; (iIndex < oBudgetLineItemDetailsRequest.objectProperties.Count); iIndex++)
                {
                    if ((oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY is string) &&
                        ((oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper()) == "ORDER_ID"))
                    {
                        if (!(oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is Int64)) break;
                        lOrderId = oBudgetLineItemDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;
                        break;
                    }
                }

                // A missing, zero or negative order id stops here with Errored status.
                if (lOrderId < 1)
                {     //  order Id not passed in object properties
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.MessageCode.Common_DataEstablish_Failed));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Errored;
                    return dataResponse;
                }

                oCUtility = new CUtility(ref moBaton);
                // Filtering is optional; a null or empty criteria list leaves the condition empty.
                if ((oBudgetLineItemDetailsRequest.filterCriteria != null) && oBudgetLineItemDetailsRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oCUtility.MakeFilterCondition(oBudgetLineItemDetailsRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // The built condition C becomes " AND ( C )", so it narrows the order
                        // filter without breaking its precedence.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                oColQueryConfigTranslate = new Dictionary<string, string>();

                strQueryParameters = new List<string>();
                strQueryParameters.Add(lOrderId.ToString());
                // The template always receives two parameters, the order id and the filter, with
                // an empty string standing in when there is no filter.
                if (sFilterCondition.Length > 0)
                {
                    strQueryParameters.Add(sFilterCondition);
                }
                else
                {
                    strQueryParameters.Add(string.Empty);
                }
                // The list query is registered under the key LINEITEM_LIST for GetData.
                oColQueryConfigTranslate.Add("LINEITEM_LIST", CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.QueryIndex.GetBudgetLineItemList, strQueryParameters));

                dataResponse = new DataResponse();
                // The placeholder response is replaced by the GetData result.
                dataResponse = (oCDBManager.GetData(oColQueryConfigTranslate));

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Succeeded;

            }
            catch (Exception ex)
            {
                strMessages = new List<string>();
                strMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                                          (int)CEnumerator.MessageCode.Common_DataEstablish_Err, strMessages));
            }
            finally
            {
                // Runs on every exit, keeping the diagnosis Start and End paired.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                strQueryParameters = null;
                strMessages = null;
                oColQueryConfigTranslate = null;
            }
            return dataResponse;
        }
    }
}
