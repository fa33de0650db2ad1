/*
 * Reads an order's cost-code list, and removes budget line items after a set of checks.
 * GetProjectCostCodes takes ORDER_ID from the request, adds any caller filter, and returns the
 * rows of one SQL-bank query under the COST_CODE_LIST key. RemoveBudgetLineItem first calls
 * ValidateRemoveLineItem, which requires that the line item exists, that no commitment rows
 * reference it and that the login holds CHANGE access. Only then does it run three SQL-bank
 * statements for the line item and log the removal. All three methods report problems through
 * moBaton.Messages and bracket their work with START and END diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace PelvaNix
{
    public partial class CCost
    {
        #region Public
        /// <summary>
        /// Returns the query rows for one order, or null when the request has no usable ORDER_ID or
        /// an exception occurs.
        /// </summary>
        public DataResponse GetProjectCostCodes(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> lstMessages;
            Dictionary<string, string> conditions = null;
            DataResponse oDataResponse = null;
            string sFilter = string.Empty;
            long nOrderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDBManager = new CDBManager(ref moBaton);


                // Only a null request or a null property list is caught here. An empty list passes
                // this check and then fails the order id check below with the same message.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 2), "",
                                     -1, -1, "", 1, null,
                                     CEnumerator.MessageType.ERROR,
                                     null, CEnumerator.ReturnCode.BIZ_ERROR);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.BIZ_ERROR;
                    return oDataResponse;
                }

                // ORDER_ID matches case-insensitively and only a long value is taken; a repeated
                // ORDER_ID keeps the last one.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        (oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID") &&
                        oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        nOrderID = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                if (nOrderID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 2), "",
                                     -1, -1, "", 1, null,
                                     CEnumerator.MessageType.ERROR,
                                     null, CEnumerator.ReturnCode.BIZ_ERROR);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.BIZ_ERROR;
                    return oDataResponse;
                }

                oUtility = new CUtility(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // A non-empty filter is wrapped as " AND ( ... )" so it can extend the query's
                    // WHERE clause.
                    sFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                }


                conditions = new Dictionary<string, string>();

                lstMessages = new List<string>();

                lstMessages.Add(nOrderID.ToString());

                // The query always gets exactly two parameters: the order id, then the filter or
                // an empty string. This way the second placeholder is filled even when there is no
                // filter. For example, order 15 with no criteria gives "15" and "".
                if (sFilter.Length > 0)
                {
                    lstMessages.Add(sFilter);
                }
                else
                {
                    lstMessages.Add(string.Empty);
                }

                conditions.Add("COST_CODE_LIST", CSQLManager.GetSQL(Modules.COST_BAL, 72, lstMessages));

                oDataResponse = new DataResponse();
                oDataResponse = oDBManager.GetData(conditions, false, null);

                // SUCCESS is set once GetData returns, without checking what it returned.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1. ProcessStatus is not
                // changed here, so it keeps whatever value it had when the exception occurred.
                lstMessages = new List<string>();
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 1, lstMessages),
                          "", -1, -1, "", 1, null,
                          CEnumerator.MessageType.ERROR,
                          null, CEnumerator.ReturnCode.BIZ_ERROR);
            }
            finally
            {
                // Runs on every path, so each START diagnosis is paired with an END.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;

                lstMessages = null;
                conditions = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Returns SUCCESS only when every check passes, and BIZ_ERROR otherwise; these are its
        /// only two results. The checks run in this order: the line item exists, no commitments
        /// reference it, and the login has CHANGE access. ProcessStatus is never set in this
        /// method.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode _ReturnCode = CEnumerator.ReturnCode.BIZ_ERROR;

            CDBManager oDBManager = null;
            DataSet oDataSet = null;

            List<string> lstMessages;
            int iOrderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // A null request adds message 2 and stops before any database access.
                if (oBudgetLineItemRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 2), "",
                        -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ERROR,
                                    null, CEnumerator.ReturnCode.BIZ_ERROR);

                    return _ReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                // BUDGET_LINEITEM_ID is nullable. A null id makes .Value throw, and the catch
                // turns that into message 1 and a BIZ_ERROR result.
                CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DataTypes.NUMBER,
                                     oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value.ToString(), DBOperators.EQUAL);
                // A BIZ_ERROR from reading the line item's ORDER_ID is reported as message 14 and
                // ends the checks.
                if (oDBManager.GetFieldValue("COST_BUDGET_LINEITEM", "ORDER_ID", ref iOrderID, oDataSet) == CEnumerator.ReturnCode.BIZ_ERROR)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 14), "",
                        -1, -1, "", 1, null,
                    CEnumerator.MessageType.ERROR,
                    null, CEnumerator.ReturnCode.BIZ_ERROR);
                    return _ReturnCode;
                }

                // A new parameter set with the same line item id is built for the commitment
                // count.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DataTypes.NUMBER,
                                    oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value.ToString(), DBOperators.EQUAL);
                // Any COST_COMMITMENT row that points at this line item blocks removal with
                // message 91. For example, one such row gives a count of 1 and returns BIZ_ERROR.
                if (oDBManager.GetRowCount("COST_COMMITMENT", "BUDGET_LINEITEM_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 91), "",
                                  -1, -1, "", 1, null,
                                  CEnumerator.MessageType.ERROR,
                                  null, CEnumerator.ReturnCode.BIZ_ERROR);
                    return _ReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied check returns BIZ_ERROR without adding a message in this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.COST_BUDGET_LINEITEM, oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value,
                    CEnumerator.Cost.Security.CHANGE, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return _ReturnCode;
                }


                _ReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // An exception adds message 1 with its text, and the result stays BIZ_ERROR.
                lstMessages = new List<string>();
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 1, lstMessages),
                                        "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR,
                                        null, CEnumerator.ReturnCode.BIZ_ERROR);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;

                lstMessages = null;
                oDataSet = null;
            }
            return _ReturnCode;
        }

        /// <summary>
        /// Returns SUCCESS only when validation passes, the line item number is read and the batch
        /// of statements reports SUCCESS. Every other path returns BIZ_ERROR.
        /// </summary>
        public CEnumerator.ReturnCode RemoveBudgetLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode _ReturnCode = CEnumerator.ReturnCode.BIZ_ERROR;

            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            string sLineItem = string.Empty;

            List<string> lstMessages;
            CTools oTools;
            List<string> listSQL;
            List<string> listSQLparams;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if (oBudgetLineItemRequest == null)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 2), "",
                         -1, -1, "", 1, null,
                         CEnumerator.MessageType.ERROR,
                         null, CEnumerator.ReturnCode.BIZ_ERROR);
                    return _ReturnCode;
                }

                // ValidateRemoveLineItem returns only SUCCESS or BIZ_ERROR, so this test stops on
                // every failed check. Its messages are already in moBaton.
                if (ValidateRemoveLineItem(oBudgetLineItemRequest) == CEnumerator.ReturnCode.BIZ_ERROR)
                {
                    return _ReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DataTypes.NUMBER,
                                     oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value.ToString(), DBOperators.EQUAL);
                // The line item number is read before the statements run and is used only in the
                // log text. A lookup failure adds message 14.
                if (oDBManager.GetFieldValue("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_NO", ref sLineItem, oDataSet) == CEnumerator.ReturnCode.BIZ_ERROR)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 14), "",
                        -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR,
                                        null, CEnumerator.ReturnCode.BIZ_ERROR);
                    return _ReturnCode;
                }



                oTools = new CTools(ref moBaton);
                listSQL = new List<string>();
                listSQLparams = new List<string>();
                // Every statement receives the line item id as its only parameter.
                listSQLparams.Add(oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value.ToString());

                // The three statements go to ExecuteSQL together as one list, in the order they
                // are added: 2002, 2001, then 2004.
                listSQL.Add(CSQLManager.GetSQL(Modules.COST_BAL, 2002, listSQLparams));
                listSQL.Add(CSQLManager.GetSQL(Modules.COST_BAL, 2001, listSQLparams));
                listSQL.Add(CSQLManager.GetSQL(Modules.COST_BAL, 2004, listSQLparams));

                if (listSQL.Count > 0)
                {
                    // A non-SUCCESS result leaves BIZ_ERROR in place, adds no message here and
                    // logs nothing.
                    if (oDBManager.ExecuteSQL(listSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        _ReturnCode = CEnumerator.ReturnCode.SUCCESS;
                        // The result is set before LogOperation runs, so an exception from logging
                        // adds message 1 yet the method still returns SUCCESS.
                        LogOperation(CEnumerator.Cost.Operations.BUDGET_LINEITEM_REMOVE, oBudgetLineItemRequest.BUDGET_LINEITEM_ID.Value, "Budget line item " + sLineItem + " has been removed");
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception before the statements succeed returns BIZ_ERROR, with message 1
                // carrying the exception text.
                lstMessages = new List<string>();
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_BAL, 1, lstMessages),
                                        "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR,
                                        null, CEnumerator.ReturnCode.BIZ_ERROR);
            }
            finally
            {
                // Runs on every path, including the early returns, so END is paired with START.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;

                lstMessages = null;
                listSQL = null;
                oDataSet = null;
                listSQLparams = null;
            }
            return _ReturnCode;
        }
        #endregion

    }
}
