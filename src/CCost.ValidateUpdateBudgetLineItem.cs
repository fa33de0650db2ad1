/*
 * Creates budget line items and validates requests to edit them. CreateBudgetLineItem checks the
 * request with ValidateCreateBudgetLineItem and reserves an id with GetNextId. It then derives the
 * amount as quantity times rate, turns the fields into one SQL statement and runs it; on success
 * it copies the id back onto the request, updates number-generation status and logs the creation.
 * ValidateUpdateBudgetLineItem runs a chain of checks that stops at the first failure: the item's
 * owning order, the order's status, edit permission, the line item number's uniqueness, and
 * whether the cost code and rule set exist. Both methods report problems by adding an error
 * message to moBaton.Messages and returning IsError, and turn any exception into message 1
 * carrying the exception text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Cost;

namespace PelvaNix
{
    public partial class CCost
    {
        public CEnumerator.ReturnCode CreateBudgetLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as IsError so every early return and the catch path report failure; only a
            // successful ExecuteSQL changes it.
            CEnumerator.ReturnCode nReturnValue = CEnumerator.ReturnCode.IsError;
            CDBManager objDBManager = null;
            CNumberGenerator objNumGen = null;
            DataSet oParmDataSet = null;
            CTools objTools = null;
            List<string> oParmList = null;
            List<string> oParmListConvert = null;
            string sParms = string.Empty;
            // Stays -1 until GetNextId returns the id that becomes the new row's key.
            int nLastInsertedId = -1;
            Double dbBUDGET_QUANTITY = 0;
            Double dbBUDGET_RATE = 0;
            Double dbBUDGET_AMOUNT = 0;
            try
            {
                // Begin is matched by the End call in finally, which also runs on the early
                // returns inside this try block.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                if (oBudgetLineItemRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 2),
                        CEnumerator.MessageType.Error);
                    return nReturnValue;
                }
                // Validate Create of Budget Line Item
                if (ValidateCreateBudgetLineItem(oBudgetLineItemRequest) == CEnumerator.ReturnCode.IsError)
                { return nReturnValue; }
                // Validation runs before GetNextId, so a rejected request never reserves an id.
                objTools = new CTools(ref moBaton);
                oParmListConvert = new List<string>();
                // Get next id
                nLastInsertedId = GetNextId(CEnumerator.Cost.Identifiers.BUDGET_LINEITEM_ID, 
                    (int)CEnumerator.GetNextIdCalledFrom.CreateLineItem);
                // Set budget amount value
                if (oBudgetLineItemRequest.BUDGET_QUANTITY != null)
                {
                    if (oBudgetLineItemRequest.BUDGET_QUANTITY != null)
                    {
                        // If parsing fails, TryParse sets the out value to 0, which makes the
                        // derived amount 0.
                        Double.TryParse(oBudgetLineItemRequest.BUDGET_QUANTITY.ToString(), out dbBUDGET_QUANTITY);
                    }
                }
                if (oBudgetLineItemRequest.BUDGET_RATE != null)
                {
                    if (oBudgetLineItemRequest.BUDGET_RATE != null)
                    {
                        Double.TryParse(oBudgetLineItemRequest.BUDGET_RATE.ToString(), out dbBUDGET_RATE);
                    }
                }
                // For example, quantity 4 and rate 2.5 give an amount of 10; a missing or
                // unparsable quantity or rate gives 0.
                dbBUDGET_AMOUNT = dbBUDGET_QUANTITY * dbBUDGET_RATE;
                // Make Parameters
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.Int,
                    nLastInsertedId.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_LINEITEM_NO", CEnumerator.DBManager.DataTypes.String,
                    oBudgetLineItemRequest.BUDGET_LINEITEM_NO);
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_LINEITEM_DESC", CEnumerator.DBManager.DataTypes.String,
                    oBudgetLineItemRequest.BUDGET_LINEITEM_DESC);
                CSQLManager.MakeParm(ref oParmDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                    oBudgetLineItemRequest.ORDER_ID.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int,
                    oBudgetLineItemRequest.COST_CODE_ID.ToString());
                // A new line item always starts at revision 0.
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_REVISION", CEnumerator.DBManager.DataTypes.Int,
                    "0");
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_QUANTITY", CEnumerator.DBManager.DataTypes.Double,
                    oBudgetLineItemRequest.BUDGET_QUANTITY.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_RATE", CEnumerator.DBManager.DataTypes.Double,
                    oBudgetLineItemRequest.BUDGET_RATE.ToString());
                // BUDGET_AMOUNT is added only when the product is positive; for a zero or negative
                // amount the statement is built with no amount parameter.
                if(dbBUDGET_AMOUNT > 0)
                    CSQLManager.MakeParm(ref oParmDataSet, "BUDGET_AMOUNT", CEnumerator.DBManager.DataTypes.Double,
                    dbBUDGET_AMOUNT.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "PR_VALUE", CEnumerator.DBManager.DataTypes.Double,
                    oBudgetLineItemRequest.PR_VALUE.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Int,
                    oBudgetLineItemRequest.RULE_SET_ID.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "CREATED_USER_ID", CEnumerator.DBManager.DataTypes.Double,
                    moBaton.iUserId.ToString());
                // CREATED_ON and LAST_EDITED_ON come from separate GetDate calls with the same day
                // accuracy and format.
                CSQLManager.MakeParm(ref oParmDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date,
                    objTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.yyyymmdd_hyphen_with_time));
                CSQLManager.MakeParm(ref oParmDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.Int,
                    moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oParmDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    objTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.yyyymmdd_hyphen_with_time));
                // GetSQL turns the accumulated parameters into one statement against the
                // COST_BUDGET_LINEITEM table; the list is the shape ExecuteSQL accepts.
                oParmListConvert.Add(CSQLManager.GetSQL("COST_BUDGET_LINEITEM", oParmDataSet));
                objDBManager = new CDBManager(ref moBaton);
                if ((oParmListConvert.Count > 0))
                {
                    // The id is written back to the request and number generation is updated only
                    // after the statement runs successfully.
                    if (objDBManager.ExecuteSQL(oParmListConvert) == CEnumerator.ReturnCode.Success)
                    {
                        nReturnValue = CEnumerator.ReturnCode.Success;
                        oBudgetLineItemRequest.BUDGET_LINEITEM_ID = nLastInsertedId;
                        objNumGen = new CNumberGenerator(ref moBaton);
                        // Passes the line item number, the cost module and the new id to the
                        // number generator.
                        objNumGen.UpdateNumberGenerationStatus(
                            oBudgetLineItemRequest.BUDGET_LINEITEM_NO,
                            (int)CEnumerator.Modules.BIZ_COST, nLastInsertedId);
                        // The message has spaces around the number, so it reads e.g. "Budget
                        // line item BL-7 has been created".
                        LogOperation(CEnumerator.Cost.Operations.CREATE, nLastInsertedId,
                            "Budget line item " + oBudgetLineItemRequest.BUDGET_LINEITEM_NO + " has been created");
                    }
                }
            }
            catch (Exception e)
            {
                // Exception text becomes the parameter of message 1. If the exception is thrown
                // after ExecuteSQL succeeded, nReturnValue is already Success and is returned that
                // way.
                oParmList = new List<string>();
                oParmList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 1, oParmList),
                    CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit path, including the null-request and validation returns.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiagnostics = null;
                objDBManager = null;
                objTools = null;
                oParmList = null;
                oParmListConvert = null;
                oParmDataSet = null;
            }
            return nReturnValue;
        }
        // Validate Update of Item Line
        public CEnumerator.ReturnCode ValidateUpdateBudgetLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            // Stays IsError until every check has passed.
            CEnumerator.ReturnCode nReturnValue = CEnumerator.ReturnCode.IsError;
            CDBManager objDBManager = null;
            DataSet oDataSet = null;
            DataSet oParmDataSet = null; List<string> oParmList = null;
            List<String> SubSt = null;
            string sSQL = string.Empty;
            int nOrderId = -1;
            int nFetchedOrderId = -1;
            int nBudgetLineItemId = -1;
            string sFields = string.Empty;
            int nExists = -1;
            int nOrderStatus = -1;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                if (oBudgetLineItemRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 2),
                        CEnumerator.MessageType.Error);
                    return nReturnValue;
                }
                objDBManager = new CDBManager(ref moBaton);
                // The stored order is looked up only when the request names an existing line item;
                // otherwise nFetchedOrderId stays -1.
                if (oBudgetLineItemRequest.BUDGET_LINEITEM_ID != null)
                {
                    nBudgetLineItemId = (int)oBudgetLineItemRequest.BUDGET_LINEITEM_ID;
                    oParmList = new List<string>();
                    oParmList.Add(nBudgetLineItemId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_COST, CEnumerator.Cost.SQL.GET_BUDGETLINEITEM_ORDERID, oParmList);
                    oDataSet = new DataSet();
                    // No result set or no rows means the line item id was not found, reported as
                    // message 14.
                    oDataSet = objDBManager.GetData(sSQL, false);
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 14),
                        CEnumerator.MessageType.Error);
                        return nReturnValue;
                    }
                    // A value that does not parse, such as an empty string from a database null,
                    // sets nFetchedOrderId to 0.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nFetchedOrderId);
                }
                if (oBudgetLineItemRequest.ORDER_ID != null)
                    nOrderId = (int)oBudgetLineItemRequest.ORDER_ID;
                // && binds tighter than ||, so this rejects when a supplied ORDER_ID equals
                // int.MinValue or when the stored order differs from the requested one. With
                // neither id supplied, both values are -1 and the check passes; with only ORDER_ID
                // 5 supplied, -1 differs from 5 and the request fails with message 15.
                if (oBudgetLineItemRequest.ORDER_ID != null && nOrderId == int.MinValue || nFetchedOrderId != nOrderId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 15),
                        CEnumerator.MessageType.Error);
                    return nReturnValue;
                }
                oParmDataSet = new DataSet();
                // The status lookup uses nOrderId, which is -1 when the request carried no
                // ORDER_ID.
                CSQLManager.MakeParm(ref oParmDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, nOrderId.ToString());
                // nOrderStatus is passed by ref and keeps -1 unless this call writes to it.
                objDBManager.GetFieldValue<int>("ORDER_MASTER",
                    "ORDER_STATUS",
                    ref nOrderStatus, oParmDataSet);
                // An edit is refused with message 34 when the order's status equals Active.
                if (nOrderStatus == (int)CEnumerator.Order.OrderStatus.Active)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 34),
                        CEnumerator.MessageType.Error);
                    return nReturnValue;
                }
                // Check security
                CSecurity oSecurityLocal = new CSecurity(ref moBaton);
                // Permission is checked against nBudgetLineItemId, which is -1 when no id was
                // supplied. A denial returns IsError without adding a message here.
                if (oSecurityLocal.CheckSecurity(CEnumerator.Objects.BUDGETLINEITEM, nBudgetLineItemId, CEnumerator.Cost.Security.EDITBUDGETLINEITEM,
                    moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow) return nReturnValue;
                // A null number means the number is not being changed and skips the checks below,
                // while an empty string is rejected with message 16.
                if (oBudgetLineItemRequest.BUDGET_LINEITEM_NO != null && oBudgetLineItemRequest.BUDGET_LINEITEM_NO == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 16),
                        CEnumerator.MessageType.Error);
                    return nReturnValue;
                }
                if (oBudgetLineItemRequest.BUDGET_LINEITEM_NO != null)
                {
                    oParmList = new List<string>();
                    oParmList.Add(oBudgetLineItemRequest.BUDGET_LINEITEM_NO);
                    oParmList.Add(nOrderId.ToString());
                    // The item's own id goes to the query along with the number and the order id.
                    oParmList.Add(nBudgetLineItemId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_COST, CEnumerator.Cost.SQL.CHECK_BUDGETLINEITEM_NO, oParmList);
                    oDataSet = new DataSet();
                    oDataSet = objDBManager.GetData(sSQL, false);
                    // A missing result set is treated like a lookup failure and reported as
                    // message 14, not as proof that the number is free.
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 14),
                        CEnumerator.MessageType.Error);
                        return nReturnValue;
                    }
                    // An unparsable count leaves nExists at 0, so the number is treated as free;
                    // any positive count is reported as a duplicate with message 11.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["LINEITEM_NO_EXISTS"].ToString(), out nExists);
                    if (nExists > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 11),
                        CEnumerator.MessageType.Error);
                        return nReturnValue;
                    }
                }
                if (oBudgetLineItemRequest.COST_CODE_ID != null)
                {
                    // int.MinValue in COST_CODE_ID is rejected with message 17 before any database
                    // lookup.
                    if (oBudgetLineItemRequest.COST_CODE_ID == int.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 17),
                        CEnumerator.MessageType.Error);
                        return nReturnValue;
                    }
                    oParmDataSet = new DataSet();
                    // The parameter set is rebuilt here, so the ORDER_ID parameter from the status
                    // lookup does not carry into the cost code count.
                    CSQLManager.MakeParm(ref oParmDataSet, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int,
                        ((int)oBudgetLineItemRequest.COST_CODE_ID).ToString());
                    // Check if cost code exist
                    if (objDBManager.GetRowCount("COST_CODE_MASTER",
                    "COST_CODE_ID", oParmDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 12),
                        CEnumerator.MessageType.Error);
                        return nReturnValue;
                    }
                }
                // Check if rule set exist
                if (oBudgetLineItemRequest.RULE_SET_ID != null)
                {
                    // A rule set id of zero or less skips the existence check and is accepted as
                    // given.
                    if (oBudgetLineItemRequest.RULE_SET_ID > 0)
                    {
                        if (oBudgetLineItemRequest.RULE_SET_ID != int.MinValue)
                        {
                            oParmDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oParmDataSet, "RULE_SET_ID",
                                CEnumerator.DBManager.DataTypes.Int,
                                (oBudgetLineItemRequest.RULE_SET_ID).ToString());
                            // Zero matching rows in ORDER_RULE_SET_MSTR give message 13.
                            if (objDBManager.GetRowCount(
                                "ORDER_RULE_SET_MSTR",
                                "RULE_SET_ID", oParmDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 13),
                                CEnumerator.MessageType.Error);
                                return nReturnValue;
                            }
                        }
                    }
                }
                // Reached only after every check has passed or been skipped because its field was
                // null.
                nReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Exception text becomes the parameter of message 1, and the result stays IsError.
                SubSt = new List<string>();
                SubSt.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_COST, 1, SubSt),
                    CEnumerator.MessageType.Error);
            }
            finally
            {
                // Closes the diagnostics scope opened at the start, whichever return was taken.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiagnostics = null;
                objDBManager = null;
                SubSt = null;
                oDataSet = null;
                oParmDataSet = null;
                oParmList = null;
            }
            return nReturnValue;
        }
    }
}
