/*
 * Builds a batch of SQL statements that insert, update or delete a budget line item's distribution
 * header and its detail rows, then runs the whole batch in one ExecuteSQL call. The header's
 * OPERATION_ID picks the branch: 0 inserts, 1 updates, 2 deletes. Each branch only appends
 * statement text to one shared list, and nothing touches the database until that list is handed to
 * CDBManager at the end. The request is first checked for null and passed through
 * ValidateManageBudgetLineItemDistribution. Problems are reported by adding messages to
 * moBaton.Messages, and the result is a ReturnCode rather than an exception.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_DataContract;
using Wrench_DataContract.Cost;

namespace PelvaNix
{
    /// <summary>
    /// Provides methods and properties pertaining to Cost
    /// </summary>
    public partial class CCost
    {
        /// <summary>
        /// Returns OK only when at least one statement was built and ExecuteSQL returned OK. Every
        /// other path returns Error: a null request, a failed validation, an OPERATION_ID outside 0
        /// to 2, an update that produced no statements, or a caught exception.
        /// </summary>
        public CEnumerator.ReturnCode ManageBudgetLineItemDistribution(BudgetDistribution oBudgetDistributionRequest)
        {
            // Entry is logged here, and the matching Exit call sits in the finally block, so both
            // are recorded even when an exception is thrown.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Error and changes only after a successful execution, so any early exit or
            // exception leaves the failure value in place.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            string sSQL = string.Empty;
            // The next three lists are shared across the method's steps; oFilters is used only to
            // pass the exception text to the error message.
            List<string> oFilters = null;
            List<string> oSQLList = null;
            // Reassigned to a new list before each GetSQL call, so arguments from one statement
            // never carry into the next.
            List<string> sParms = null;

            // Receives the filtered subset of detail rows for each pass, first the deletes and
            // then the inserts.
            List<BudgetDistributionDetail> oListDetails = null;
            // Despite its name, this holds the header's OPERATION_ID, not BUDGET_LOADING_TYPE; -1
            // matches no branch.
            int iBudgetLoadingType = -1;
            int id = -1;
            // The next three are per-row working values for the detail delete loop; -1 means no
            // usable value was supplied.
            int iBudgetDistributionDtlId = -1;
            int iBudgetLineItemId = -1;
            int iDistributionRuleId = -1;
            
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null request gets a Cost module error message and does no work; enReturn stays
                // Error.
                if (oBudgetDistributionRequest == null)
                {
                    // Nothing else happens for a null request; the method falls through to finally
                    // and returns Error.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                }
                else if (ValidateManageBudgetLineItemDistribution(oBudgetDistributionRequest) != CEnumerator.ReturnCode.Error)
                {
                    // Reached only when validation returned anything other than Error.
                    oDBManager = new CDBManager(ref moBaton);
                    // Collects every statement for this request in the order it must be sent to
                    // ExecuteSQL.
                    oSQLList = new List<string>();
                    oSQLList = new List<string>();

                    // The three if blocks below test this one value, so at most one of them runs
                    // for a request. Any value other than 0, 1 or 2 leaves the list empty and the
                    // method returns Error.
                    iBudgetLoadingType = oBudgetDistributionRequest.budgetDistributionHeader.OPERATION_ID.Value;
                    
                    //set statement to delete if delete
                    if (iBudgetLoadingType == 2)
                    {
                        // The delete branch reads only the header's BUDGET_LINEITEM_ID;
                        // budgetDistributionDetails is not looked at for OPERATION_ID 2.
                        sParms = new List<string>();
                        sParms.Add(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LINEITEM_ID.Value.ToString());
                        
                        // The detail delete is queued before the header delete, and both
                        // statements take the same single argument, the line item id.
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_DEL_BUDGET_LINEITEM_DTL, sParms));
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_DEL_BUDGET_LINEITEM_HDR, sParms));
                    }

                    //update header data
                    if (iBudgetLoadingType == 1)
                    {
                        // Each MakeParm call below adds one row for a field the caller supplied,
                        // so a null field is left out of the SET clause and its column is not
                        // touched by the update.
                        oDataSet = new DataSet();
                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        
                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_MODE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LOADING_TYPE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_LOADING_TYPE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LOADING_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // Dates are passed as DateTime.ToString() text with the DateData type; the
                        // string therefore follows the current culture's format.
                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_FROM", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_TO", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_ALPHA_VALUE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_ALPHA_VALUE", CEnumerator.DBManager.DataTypes.DecimalData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_ALPHA_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_BETA_VALUE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_BETA_VALUE", CEnumerator.DBManager.DataTypes.DecimalData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_BETA_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_WEEK_START != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_WEEK_START", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_WEEK_START.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_MONTH_MODE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_MONTH_MODE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_MONTH_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_DATE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTED != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTED", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTED.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_INTERVAL != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_INTERVAL.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // BUDGET_LINEITEM_ID is not added to the SET rows because it is the key
                        // passed to the update statement, not a value to change.
                        if (oBudgetDistributionRequest.budgetDistributionHeader.RULE_ID != null)
                            CSQLManager.MakeParm(ref oDataSet, "RULE_ID", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        //Create UPDATE statement to update BUDGET_DISTRIBUTION_HDR
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // GetSetStatement turns the parameter rows into SET clause text and is
                            // also given moBaton.clientTimeZone. That text and the line item id
                            // fill the update template's two arguments, in that order.
                            sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParms = new List<string>();
                            sParms.Add(sSQL);
                            sParms.Add(oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LINEITEM_ID.Value.ToString());

                            // Queued only when at least one header field was supplied. With none,
                            // the header is left alone, but the detail rows below are still
                            // processed.
                            oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_UPD_BUDGET_DISTRIBUTION_PARENT, sParms));
                        }

                        //Update detail records
                        if (oBudgetDistributionRequest.budgetDistributionDetails != null && oBudgetDistributionRequest.budgetDistributionDetails.Count > 0)
                        {
                            // This empty list is replaced straight away by the filtered result on
                            // the next statement.
                            oListDetails = new List<BudgetDistributionDetail>();

                            //Delete
                            oListDetails = oBudgetDistributionRequest.budgetDistributionDetails.Where(x => x.OPERATION_ID.Value == 2).ToList();

                            if (oListDetails != null && oListDetails.Count > 0)
                            {
                                for (int i = 0; i < oListDetails.Count; i++)
                                {
                                    iBudgetDistributionDtlId = -1;
                                    iBudgetLineItemId = -1;
                                    iDistributionRuleId = -1;

                                    //Get record Id
                                    if (oListDetails[i].BUDGET_DISTRIBUTION_DTL_ID != null)
                                    {
                                        // A detail id of 0 or less is treated as if no id had been
                                        // supplied at all.
                                        iBudgetDistributionDtlId = oListDetails[i].BUDGET_DISTRIBUTION_DTL_ID.Value;
                                    }

                                    // A positive detail id deletes exactly that row, and the two
                                    // line-item-based deletes below then cannot fire, because both
                                    // require the id to be below zero.
                                    if (iBudgetDistributionDtlId > 0)
                                    {
                                        sParms = new List<string>();
                                        sParms.Add(iBudgetDistributionDtlId.ToString());
                                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_DEL_BUDGET_LINEITEM_DTL_BY_ID, sParms));
                                    }

                                    //Get Budget item Id
                                    if (oListDetails[i].BUDGET_LINEITEM_ID != null)
                                    {
                                        // These two values only matter when the row has no detail
                                        // id; they pick between deleting by line item and rule, or
                                        // by line item alone.
                                        iBudgetLineItemId = oListDetails[i].BUDGET_LINEITEM_ID.Value;
                                    }

                                    //Get Distribution Rule ID
                                    if (oListDetails[i].DISTRIBUTION_RULE_ID != null)
                                    {
                                        iDistributionRuleId = oListDetails[i].DISTRIBUTION_RULE_ID.Value;
                                    }

                                    // A detail row is deleted by line item and rule only when no
                                    // detail id has been seen. These three variables are reset at
                                    // the start of each row and are only assigned when the row's
                                    // value is non-null, so a row with null fields does not keep
                                    // values read from an earlier row in the same list.
                                    if (iBudgetLineItemId > 0 && iDistributionRuleId > 0 && iBudgetDistributionDtlId < 0)
                                    {
                                        sParms = new List<string>();
                                        sParms.Add(iBudgetLineItemId.ToString());
                                        sParms.Add(iDistributionRuleId.ToString());
                                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_DEL_BUDGET_LINEITEM_DTL_BY_BUDGET_ITEM_ID_AND_DIST_RULE_ID, sParms));
                                    }

                                    // This case covers a line item with no rule. For example, a
                                    // row with DTL_ID null, BUDGET_LINEITEM_ID 15 and no rule
                                    // deletes every detail of line item 15. The same row with rule
                                    // 3 would instead use the previous statement and delete only
                                    // rule 3's rows. A row with DTL_ID 0 queues nothing, because 0
                                    // is neither above nor below zero.
                                    if (iBudgetLineItemId > 0 && iBudgetDistributionDtlId < 0 && iDistributionRuleId <= 0)
                                    {
                                        sParms = new List<string>();
                                        sParms.Add(iBudgetLineItemId.ToString());
                                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.SQL_DEL_BUDGET_LINEITEM_DTL, sParms));
                                    }
                                }
                            }

                            //Insert
                            oListDetails = new List<BudgetDistributionDetail>();
                            
                            // New rows are those with OPERATION_ID 0. In the update branch, detail
                            // rows with any value other than 0 or 2 are not written. All deletes
                            // are queued before all inserts, whatever their order in the request.
                            oListDetails = oBudgetDistributionRequest.budgetDistributionDetails.Where(x => x.OPERATION_ID.Value == 0).ToList();

                            if (oListDetails != null && oListDetails.Count > 0)
                            {
                                for (int i = 0; i < oListDetails.Count; i++)
                                {
                                    // Each inserted row asks GetNextId for one new id, which
                                    // becomes its BUDGET_DISTRIBUTION_DTL_ID.
                                    id = GetNextId(CEnumerator.Cost.Identifiers.spBudgetDistributionId, 1);

                                    // A fresh DataSet per row keeps each insert's columns apart
                                    // from the previous row's columns and from the header
                                    // parameters.
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_DTL_ID", CEnumerator.DBManager.DataTypes.IntData, id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                   
                                    // In the update branch the line item id comes from the detail
                                    // row itself; the insert branch below takes it from the header
                                    // instead.
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.IntData, oListDetails[i].BUDGET_LINEITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    
                                    // The date, amount, SL_NO and rule id are read with .Value and
                                    // no null check, so the caller must supply them. Quantity and
                                    // rate are optional and are left out of the insert when null.
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_DATE", CEnumerator.DBManager.DataTypes.DateData, oListDetails[i].BUDGET_DIST_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if (oListDetails[i].BUDGET_DIST_QUANTITY != null)
                                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_QUANTITY", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_QUANTITY.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if (oListDetails[i].BUDGET_DIST_RATE != null)
                                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_RATE", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_AMOUNT", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    CSQLManager.MakeParm(ref oDataSet, "SL_NO", CEnumerator.DBManager.DataTypes.IntData, oListDetails[i].SL_NO.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    // GetSQL is given the table name and the parameter rows to
                                    // build the insert text for this one row.
                                    CSQLManager.MakeParm(ref oDataSet, "DISTRIBUTION_RULE_ID", CEnumerator.DBManager.DataTypes.IntData, oListDetails[i].DISTRIBUTION_RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    //Insert into BUDGET_DISTRIBUTION_DTL
                                    oSQLList.Add(CSQLManager.GetSQL("COST_BUDGET_DISTRIBUTION_DTL", oDataSet));
                                }
                            }
                        }
                    }

                    //insert header data
                    if (iBudgetLoadingType == 0)
                    {
                        // The header insert reads BUDGET_LINEITEM_ID, DISTRIBUTION,
                        // DISTRIBUTION_MODE and LOADING_TYPE with .Value and no null check, so
                        // these are required here, while the update branch treats every field as
                        // optional. No id comes from GetNextId for the header; it is keyed by the
                        // line item id.
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LINEITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_LOADING_TYPE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LOADING_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // Only BUDGET_DIST_FROM, BUDGET_DIST_TO, BUDGET_DISTRIBUTION_DATE and
                        // RULE_ID are optional in an insert; the other header values are always
                        // written.
                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_FROM", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_FROM.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_TO", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DIST_TO.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // Alpha, beta, week start and month mode are required for an insert,
                        // unlike the update branch, where each is added only when non-null.
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_ALPHA_VALUE", CEnumerator.DBManager.DataTypes.DecimalData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_ALPHA_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_BETA_VALUE", CEnumerator.DBManager.DataTypes.DecimalData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_BETA_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_WEEK_START", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_WEEK_START.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_MONTH_MODE", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_MONTH_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_DATE != null)
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // BUDGET_DISTRIBUTED and BUDGET_DISTRIBUTION_INTERVAL are also required
                        // for an insert.
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTED", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTED.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_DISTRIBUTION_INTERVAL.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oBudgetDistributionRequest.budgetDistributionHeader.RULE_ID != null)
                            CSQLManager.MakeParm(ref oDataSet, "RULE_ID", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        //Insert into BUDGET_DISTRIBUTION_HDR
                        oSQLList.Add(CSQLManager.GetSQL("COST_BUDGET_DISTRIBUTION_HDR", oDataSet));

                        //Insert detail records
                        if (oBudgetDistributionRequest.budgetDistributionDetails != null && oBudgetDistributionRequest.budgetDistributionDetails.Count > 0)
                        {
                            // In the insert branch only detail rows with OPERATION_ID 0 are
                            // written; rows marked 2 or any other value are skipped, because there
                            // is nothing stored yet to delete.
                            oListDetails = new List<BudgetDistributionDetail>();

                            //Insert
                            oListDetails = oBudgetDistributionRequest.budgetDistributionDetails.Where(x => x.OPERATION_ID.Value == 0).ToList();

                            // The header insert is queued before any detail insert, so the header
                            // row comes first in the batch.
                            if (oListDetails != null && oListDetails.Count > 0)
                            {
                                for (int i = 0; i < oListDetails.Count; i++)
                                {
                                    // As in the update branch, each row gets one new id from
                                    // GetNextId.
                                    id = GetNextId(CEnumerator.Cost.Identifiers.spBudgetDistributionId, 1);

                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DISTRIBUTION_DTL_ID", CEnumerator.DBManager.DataTypes.IntData, id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    
                                    // Each inserted detail takes the header's line item id, not
                                    // its own, so every new row belongs to the header inserted
                                    // above.
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.IntData, oBudgetDistributionRequest.budgetDistributionHeader.BUDGET_LINEITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    
                                    // The same required fields (date, amount, SL_NO, rule id) and
                                    // optional ones (quantity, rate) apply here as in the update
                                    // branch.
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_DATE", CEnumerator.DBManager.DataTypes.DateData, oListDetails[i].BUDGET_DIST_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if (oListDetails[i].BUDGET_DIST_QUANTITY != null)
                                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_QUANTITY", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_QUANTITY.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if (oListDetails[i].BUDGET_DIST_RATE != null)
                                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_RATE", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_DIST_AMOUNT", CEnumerator.DBManager.DataTypes.DecimalData, oListDetails[i].BUDGET_DIST_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    CSQLManager.MakeParm(ref oDataSet, "SL_NO", CEnumerator.DBManager.DataTypes.IntData, oListDetails[i].SL_NO.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    CSQLManager.MakeParm(ref oDataSet, "DISTRIBUTION_RULE_ID", CEnumerator.DBManager.DataTypes.IntData, oListDetails[i].DISTRIBUTION_RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    //Insert into BUDGET_DISTRIBUTION_DTL
                                    oSQLList.Add(CSQLManager.GetSQL("COST_BUDGET_DISTRIBUTION_DTL", oDataSet));
                                }
                            }
                        }
                    }

                    // An empty list means nothing is executed and enReturn stays Error. An example
                    // is an update request with no header fields and no detail rows marked 0 or 2.
                    if (oSQLList.Count > 0)
                    {
                        // The whole collected list goes to ExecuteSQL in one call, in the order it
                        // was built. Any result other than OK leaves enReturn as Error.
                        if (oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.OK)
                        {
                            enReturn = CEnumerator.ReturnCode.OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block ends up here, including a .Value read on a
                // required field the caller left empty. Its message text is passed as the filter
                // for message 1 of the Cost module.
                oFilters = new List<string>();
                oFilters.Add(ex.Message);
                
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, oFilters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
            }
            finally
            {
                // Runs on every path, success, failure or exception, and pairs with the Entry
                // diagnosis at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oFilters = null;
                oSQLList = null;
                oDataSet = null;
                sParms = null;
                oListDetails = null;
            }

            // OK only after a successful ExecuteSQL; every other outcome returns Error, and the
            // reason, if any was recorded, is in moBaton.Messages.
            return enReturn;
        }
    }
}
