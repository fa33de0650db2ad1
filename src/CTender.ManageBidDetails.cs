/*
 * Saves a bid's detail lines as one batch of SQL statements, run together at the end.
 * ManageBidDetails validates the bid, reads its SUBMISSION value and splits the lines by
 * OPERATION_ID into added and revised sets. Added lines each get a new TENDER_BID_DTL_ID, which
 * their ADD_SPLIT_UP rows share. Added lines with no usable AMOUNT get rate times quantity from a
 * single item-quantity query. Revised lines and their split-ups become update statements built
 * from whichever fields are present. ValidateDataReviseBid is a separate null-and-input check, and
 * both methods report problems through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Tender;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;



namespace PelvaNix
{
    public partial class CTender
    {

        
        /// <summary>
        /// Returns OK only when the queued statements run with an OK result, NODATA when nothing
        /// was queued, and otherwise keeps ERROR or REQUESTED. Every read happens before the batch
        /// runs, and every write happens inside the one ExecuteSQL call at the end.
        /// </summary>
        private CEnumerator.ReturnCode ManageBidDetails(Bid oBid)
        {
            // Starts as ERROR so that early returns, failed validation and exceptions all report
            // failure unless a later step replaces it.
            CEnumerator.ReturnCode lnRetCode = CEnumerator.ReturnCode.ERROR;
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager loDB = null;
            List<string> loBindVars = null;
            List<string> lsSQLS = null;
            int lnBidId = -1;
            DataSet loResult = null;
            List<string> loRows = null;
            string lsSql = string.Empty;
            string lsCondition = string.Empty;
            List<BidDetails> lnlBidDetails = null;
            List<BidDetails> lnRevisedBidDetails = null;
            List<BidSplitUpDetails> lnBidSplitUpDetails = null;
            List<BidSplitUpDetails> splitUpDetails = null;
            int lnSubmission = -1;
            List<BidSplitUpDetails> splitUpListExceptRevise = null;
            int lnTemp = -1;
            int lnIsExisting = -1;
            int lnTenderBidDtlId = -1;
            DataSet loItemAmountQVResult = null;
            decimal ldReqRateAmount = decimal.MinusOne;
            decimal ldAmount = decimal.MinusOne;

            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                loDB = new CDBManager(ref moBaton);
                CTools loTools = new CTools(ref moBaton);

                // A null bid, a null detail list or an empty detail list is rejected here with
                // message 2 before any database work.
                if (oBid == null || oBid.bidDetails == null || oBid.bidDetails.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return lnRetCode;
                }

                // ValidateManageBidDetails posts its own messages, so only the return code is
                // passed back here.
                if (ValidateManageBidDetails(oBid) == CEnumerator.ReturnCode.ERROR)
                {
                    return lnRetCode;
                }

                // When BID_ID is null, lnBidId stays -1, and -1 is then bound into every query and
                // statement below.
                if (oBid.bidHeader.BID_ID != null)
                {
                    lnBidId = (int)oBid.bidHeader.BID_ID;
                }

                lsSQLS = new List<string>();
                loBindVars = new List<string>();
                loBindVars.Add(lnBidId.ToString());
                // GET_VERIFY_RECHECK is read for the SUBMISSION column, which is written into
                // every added detail row.
                lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.SQLS.GET_VERIFY_RECHECK, loBindVars));
                loResult = new DataSet();
                loResult = loDB.GetData(lsSQLS);

                if (loResult != null && loResult.Tables.Count > 0 && loResult.Tables[0].Rows.Count > 0)
                {
                    // If no row comes back, lnSubmission stays -1. If the value doesn't parse,
                    // TryParse sets it to 0.
                    int.TryParse(loResult.Tables[0].Rows[0]["SUBMISSION"].ToString(), out lnSubmission);
                }

                // Lines whose OPERATION_ID is neither ADD nor REVISED fall into neither list, so
                // they produce no statements.
                lnlBidDetails = oBid.bidDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operations.ADD).ToList();
                lnRevisedBidDetails = oBid.bidDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operations.REVISED).ToList();
                lsSQLS = new List<string>();

                // Save Bid Details
                if (lnlBidDetails != null && lnlBidDetails.Count > 0)
                {
                    lsSQLS = new List<string>();
                    loBindVars = new List<string>();
                    loBindVars.Add(lnBidId.ToString());
                    // When IS_REVERSE_BID_EXIST reads above zero, ManageReviseBidSession runs
                    // before anything is saved.
                    lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.SQLS.IS_REVERSE_BID_EXIST, loBindVars));
                    loResult = new DataSet();
                    loResult = loDB.GetData(lsSQLS);

                    if (loResult != null && loResult.Tables.Count > 0 && loResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loResult.Tables[0].Rows[0]["IS_REVERSE_BID_EXIST"].ToString(), out lnTemp);
                        if (lnTemp > 0 && ManageReviseBidSession(lnBidId) != CEnumerator.ReturnCode.OK)
                        {
                            // REQUESTED marks a session call that didn't return OK, but the result
                            // check at the end overwrites it with OK when the batch succeeds.
                            lnRetCode = CEnumerator.ReturnCode.REQUESTED;
                        }
                    }

                    loItemAmountQVResult = new DataSet();
                    lsCondition = string.Empty;
                    // Builds a comma list of item ids for the quantity query; for example, items
                    // 11 and 12 give "11,12". A single line with a null BOQ_ITEM_ID gives an empty
                    // string, and then the query is skipped.
                    lsCondition = string.Join(",", lnlBidDetails.Select(x => x.BOQ_ITEM_ID).ToArray());

                    if (lsCondition.Length > 0)
                    {
                        loBindVars = new List<string>();
                        loBindVars.Add(lsCondition);
                        // TENDER_ID.Value throws when TENDER_ID is null, and the catch block below
                        // reports it.
                        loBindVars.Add(oBid.bidHeader.TENDER_ID.Value.ToString());
                        lsSQLS = new List<string>();
                        lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.SQLS.GET_ITEM_AMOUNTS_QV, loBindVars));
                        // The result holds rows with BOQ_ITEM_ID and QTY. It is filtered per line
                        // further down, so only one query is made for all added lines.
                        loItemAmountQVResult = loDB.GetData(lsSQLS);
                    }

                    // The list is reset so the read queries above don't end up in the write batch.
                    lsSQLS = new List<string>();

                    for (int iIndex = 0; iIndex < lnlBidDetails.Count; iIndex++)
                    {
                        // A new TENDER_BID_DTL_ID is drawn for each added line before its
                        // parameters are built, so the line's split-up rows can carry the same id.
                        lnTenderBidDtlId = GetNextId(CEnumerator.Tender.Identifiers.TENDER_BID_DTL, 1);

                        DataSet loData = new DataSet();

                        // lnIsExisting receives the line's BOQ_ITEM_ID. BOQ_ITEM_ID.Value throws
                        // if the id is null.
                        int.TryParse(lnlBidDetails[iIndex].BOQ_ITEM_ID.Value.ToString(), out lnIsExisting);
                        CSQLManager.MakeParm(ref loData, "BID_ID", CEnumerator.DBManager.DataTypes.INT, lnBidId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref loData, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, lnIsExisting.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // For the numeric fields, -1 means no value, just like null: for example,
                        // RATE -1 leaves the RATE column out of this row entirely.
                        if (lnlBidDetails[iIndex].RATE != null)
                        {
                            if (lnlBidDetails[iIndex].RATE != -1)
                            {
                                CSQLManager.MakeParm(ref loData, "RATE", CEnumerator.DBManager.DataTypes.DOUBLE, lnlBidDetails[iIndex].RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            }
                        }

                        if (lnlBidDetails[iIndex].TAX_PERCENTAGE != null)
                        {
                            if (lnlBidDetails[iIndex].TAX_PERCENTAGE != -1)
                            {
                                CSQLManager.MakeParm(ref loData, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DOUBLE, lnlBidDetails[iIndex].TAX_PERCENTAGE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            }
                        }

                        if (lnlBidDetails[iIndex].TAX_AMOUNT != null)
                        {
                            if (lnlBidDetails[iIndex].TAX_AMOUNT != -1)
                            {
                                CSQLManager.MakeParm(ref loData, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, lnlBidDetails[iIndex].TAX_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            }
                        }

                        if (lnlBidDetails[iIndex].MAKE != null)
                        {
                            CSQLManager.MakeParm(ref loData, "MAKE", CEnumerator.DBManager.DataTypes.STRING, lnlBidDetails[iIndex].MAKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        if (lnlBidDetails[iIndex].MODEL != null)
                        {
                            CSQLManager.MakeParm(ref loData, "MODEL", CEnumerator.DBManager.DataTypes.STRING, lnlBidDetails[iIndex].MODEL.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        // DateTime.MinValue is treated as an unset date, so the column is left
                        // out.
                        if (lnlBidDetails[iIndex].SUBMITTED_ON != null)
                        {
                            if (lnlBidDetails[iIndex].SUBMITTED_ON != DateTime.MinValue)
                            {
                                CSQLManager.MakeParm(ref loData, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, lnlBidDetails[iIndex].SUBMITTED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            }
                        }

                        // SUBMISSION and TENDER_BID_DTL_ID are always set, whichever optional
                        // fields are present.
                        CSQLManager.MakeParm(ref loData, "SUBMISSION", CEnumerator.DBManager.DataTypes.INT, lnSubmission.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref loData, "TENDER_BID_DTL_ID", CEnumerator.DBManager.DataTypes.INT, lnTenderBidDtlId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // A given AMOUNT other than -1 is stored as is. Otherwise the amount is
                        // worked out from the line's rate and the item quantity, if the quantity
                        // query returned rows.
                        if (lnlBidDetails[iIndex].AMOUNT != null && lnlBidDetails[iIndex].AMOUNT != -1)
                        {
                            CSQLManager.MakeParm(ref loData, "AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, lnlBidDetails[iIndex].AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        else if (loItemAmountQVResult != null && loItemAmountQVResult.Tables.Count > 0 && loItemAmountQVResult.Tables[0].Rows.Count > 0)
                        {
                            // The filter expression is the item id as text; for example, item 11
                            // gives "BOQ_ITEM_ID = 11".
                            DataRow[] loQVRows= loItemAmountQVResult.Tables[0].Select("BOQ_ITEM_ID = " + lnlBidDetails[iIndex].BOQ_ITEM_ID);

                            if (loQVRows != null && loQVRows.Length > 0)
                            {
                                for (int iItem = 0; iItem < loQVRows.Length; iItem++ )
                                {
                                    // A null QTY counts as 1, so the amount becomes the rate
                                    // alone. The value is converted to an int, so a fractional
                                    // quantity is not kept.
                                    int lnQty = loQVRows[iItem]["QTY"] != DBNull.Value ? Convert.ToInt32(loQVRows[iItem]["QTY"]) : 1;
                                    // A null or -1 rate counts as 0, giving an amount of 0. For
                                    // example, RATE 12.5 with QTY 4 gives 50, while RATE -1 with
                                    // QTY 4 gives 0.
                                    if (lnlBidDetails[iIndex].RATE != null)
                                    {
                                        if (lnlBidDetails[iIndex].RATE != -1)
                                        {
                                            ldReqRateAmount = lnlBidDetails[iIndex].RATE.Value;
                                        }
                                        else
                                        {
                                            ldReqRateAmount = 0;
                                        }
                                    }
                                    else
                                    {
                                        ldReqRateAmount = 0;
                                    }

                                    ldAmount = ldReqRateAmount * lnQty;
                                    
                                    // AMOUNT is set once for each matching quantity row. When no
                                    // row matches, AMOUNT is not set at all.
                                    CSQLManager.MakeParm(ref loData, "AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, ldAmount.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                }
                            }
                        }

                        // The statement for TENDER_BID_DTL is built from the collected parameters
                        // and queued, not run.
                        lsSQLS.Add(CSQLManager.GetSQL("TENDER_BID_DTL", loData));

                        splitUpDetails = null;
                        if (lnlBidDetails[iIndex].bidsplitupdetails != null)
                        {
                            splitUpDetails = lnlBidDetails[iIndex].bidsplitupdetails.ToList();
                        }
                        
                        if (splitUpDetails != null && splitUpDetails.Count > 0)
                        {
                            // Only split-ups marked ADD_SPLIT_UP are saved for an added line; any
                            // other operation on its split-ups is ignored.
                            lnBidSplitUpDetails = splitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operations.ADD_SPLIT_UP).ToList();

                            if (lnBidSplitUpDetails != null && lnBidSplitUpDetails.Count > 0)
                            {
                                for (int iBidIndex = 0; iBidIndex < lnBidSplitUpDetails.Count; iBidIndex++)
                                {
                                    // Each split-up gets its own parameter set. It reuses the
                                    // line's TENDER_BID_DTL_ID, bid id and item id, so the rows
                                    // stay tied to the detail row queued just before them.
                                    loData = new DataSet();
                                    CSQLManager.MakeParm(ref loData, "TENDER_BID_DTL_ID", CEnumerator.DBManager.DataTypes.INT, lnTenderBidDtlId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref loData, "BID_ID", CEnumerator.DBManager.DataTypes.INT, lnBidId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref loData, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, lnIsExisting.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    // RATE_TYPE_ID.Value throws if the rate type is null.
                                    CSQLManager.MakeParm(ref loData, "RATE_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, lnBidSplitUpDetails[iBidIndex].RATE_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    if (lnBidSplitUpDetails[iBidIndex].RATE != null)
                                    {
                                        if (lnBidSplitUpDetails[iBidIndex].RATE != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "RATE", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iBidIndex].RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    if (lnBidSplitUpDetails[iBidIndex].TAX_PERCENTAGE != null)
                                    {
                                        if (lnBidSplitUpDetails[iBidIndex].TAX_PERCENTAGE != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iBidIndex].TAX_PERCENTAGE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    if (lnBidSplitUpDetails[iBidIndex].TAX_AMOUNT != null)
                                    {
                                        if (lnBidSplitUpDetails[iBidIndex].TAX_AMOUNT != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iBidIndex].TAX_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    // Split-up statements are queued right after their own detail
                                    // statement, so each detail row comes before its split-ups in
                                    // the batch.
                                    lsSQLS.Add(CSQLManager.GetSQL("TENDER_BID_DTL_RATE_SPLITUP", loData));
                                }
                            }
                        }
                    }
                }

                //// Saving revised bid details
                if (lnRevisedBidDetails != null && lnRevisedBidDetails.Count > 0)
                {
                    // Revised lines get no new TENDER_BID_DTL_ID. They are found by bid id and
                    // item id in the update statements.
                    for (int iIndex = 0; iIndex < lnRevisedBidDetails.Count; iIndex++)
                    {
                        loBindVars = new List<string>();
                        DataSet loRevData = new DataSet();
                        int.TryParse(lnRevisedBidDetails[iIndex].BOQ_ITEM_ID.Value.ToString(), out lnIsExisting);

                        // Here only null leaves a field out. A -1 rate, tax percentage or tax
                        // amount is passed on as a value, unlike for added lines.
                        if (lnRevisedBidDetails[iIndex].RATE != null)
                        {
                            CSQLManager.MakeParm(ref loRevData, "RATE", CEnumerator.DBManager.DataTypes.DOUBLE, lnRevisedBidDetails[iIndex].RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        if (lnRevisedBidDetails[iIndex].TAX_PERCENTAGE != null)
                        {
                            CSQLManager.MakeParm(ref loRevData, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DOUBLE, lnRevisedBidDetails[iIndex].TAX_PERCENTAGE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        if (lnRevisedBidDetails[iIndex].TAX_AMOUNT != null)
                        {
                            CSQLManager.MakeParm(ref loRevData, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, lnRevisedBidDetails[iIndex].TAX_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        if (lnRevisedBidDetails[iIndex].MAKE != null)
                        {
                            CSQLManager.MakeParm(ref loRevData, "MAKE", CEnumerator.DBManager.DataTypes.STRING, lnRevisedBidDetails[iIndex].MAKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        if (lnRevisedBidDetails[iIndex].MODEL != null)
                        {
                            CSQLManager.MakeParm(ref loRevData, "MODEL", CEnumerator.DBManager.DataTypes.STRING, lnRevisedBidDetails[iIndex].MODEL.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }

                        // The set of present fields becomes a SET clause, using the client time
                        // zone. It is empty when no field was given.
                        lsSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loRevData);

                        // A revised line with no field changes of its own is not updated; its
                        // split-ups are still added and revised.
                        if (lsSql.Length != 0)
                        {
                            // The bind order must match the UPDATE_REVISED_BID template: SET
                            // clause first, then bid id, item id and amount.
                            loBindVars.Add(lsSql);
                            loBindVars.Add(lnBidId.ToString());
                            loBindVars.Add(lnIsExisting.ToString());
                            // The AMOUNT given (-1 when none) is kept, else the update works it out
                            // as for an added line: the rate times the required quantity.
                            loBindVars.Add((lnRevisedBidDetails[iIndex].AMOUNT ?? -1).ToString());
                            lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.SQLS.UPDATE_REVISED_BID, loBindVars));
                        }
                        splitUpDetails = null;

                        if (lnRevisedBidDetails[iIndex].bidsplitupdetails != null)
                        {
                            splitUpDetails = lnRevisedBidDetails[iIndex].bidsplitupdetails.ToList();
                        }

                        if (splitUpDetails != null && splitUpDetails.Count > 0)
                        {
                            // A revised line's split-ups fall into two groups. ADD_SPLIT_UP rows
                            // are inserted and REVISED_SPLIT_UP rows are updated; any other
                            // operation is ignored.
                            lnBidSplitUpDetails = splitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operations.ADD_SPLIT_UP).ToList();
                            splitUpListExceptRevise = splitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operations.REVISED_SPLIT_UP).ToList();

                            if (lnBidSplitUpDetails != null && lnBidSplitUpDetails.Count > 0)
                            {
                                for (int iIndexInside = 0; iIndexInside < lnBidSplitUpDetails.Count; iIndexInside++)
                                {
                                    // No TENDER_BID_DTL_ID is set for these rows, and no new id is
                                    // drawn for a revised line. The rows are linked only by bid
                                    // id, item id and rate type.
                                    loBindVars = new List<string>();
                                    DataSet loData = new DataSet();
                                    CSQLManager.MakeParm(ref loData, "BID_ID", CEnumerator.DBManager.DataTypes.INT, lnBidId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref loData, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, lnIsExisting.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref loData, "RATE_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, lnBidSplitUpDetails[iIndexInside].RATE_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    // As with added lines, -1 leaves the field out of a new
                                    // split-up row.
                                    if (lnBidSplitUpDetails[iIndexInside].RATE != null)
                                    {
                                        if (lnBidSplitUpDetails[iIndexInside].RATE != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "RATE", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iIndexInside].RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    if (lnBidSplitUpDetails[iIndexInside].TAX_PERCENTAGE != null)
                                    {
                                        if (lnBidSplitUpDetails[iIndexInside].TAX_PERCENTAGE != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iIndexInside].TAX_PERCENTAGE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    if (lnBidSplitUpDetails[iIndexInside].TAX_AMOUNT != null)
                                    {
                                        if (lnBidSplitUpDetails[iIndexInside].TAX_AMOUNT != -1)
                                        {
                                            CSQLManager.MakeParm(ref loData, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, lnBidSplitUpDetails[iIndexInside].TAX_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }

                                    lsSQLS.Add(CSQLManager.GetSQL("TENDER_BID_DTL_RATE_SPLITUP", loData));
                                }
                            }

                            if (splitUpListExceptRevise != null && splitUpListExceptRevise.Count > 0)
                            {
                                for (int iIndexInside = 0; iIndexInside < splitUpListExceptRevise.Count; iIndexInside++)
                                {
                                    loBindVars = new List<string>();
                                    DataSet loData = new DataSet();
                                    // For revised split-ups only null leaves a field out; -1 is
                                    // passed as a value.
                                    if (splitUpListExceptRevise[iIndexInside].RATE != null)
                                    {
                                        CSQLManager.MakeParm(ref loData, "RATE", CEnumerator.DBManager.DataTypes.DOUBLE, splitUpListExceptRevise[iIndexInside].RATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    }

                                    if (splitUpListExceptRevise[iIndexInside].TAX_PERCENTAGE != null)
                                    {
                                        CSQLManager.MakeParm(ref loData, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DOUBLE, splitUpListExceptRevise[iIndexInside].TAX_PERCENTAGE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    }

                                    if (splitUpListExceptRevise[iIndexInside].TAX_AMOUNT != null)
                                    {
                                        CSQLManager.MakeParm(ref loData, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DOUBLE, splitUpListExceptRevise[iIndexInside].TAX_AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    }

                                    // A revised split-up with no fields produces an empty SET
                                    // clause and no update statement.
                                    lsSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loData);

                                    if (lsSql.Length != 0)
                                    {
                                        loBindVars.Add(lsSql);
                                        loBindVars.Add(lnBidId.ToString());
                                        loBindVars.Add(lnIsExisting.ToString());
                                        // RATE_TYPE_ID is formatted without .Value, so a null rate
                                        // type binds as an empty string instead of throwing.
                                        loBindVars.Add(splitUpListExceptRevise[iIndexInside].RATE_TYPE_ID.ToString());
                                        lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.SQLS.UPDATE_BID_SPLIT_UP, loBindVars));
                                    }
                                }
                            }
                        }
                    }
                }

                // All queued inserts and updates go to ExecuteSQL in one call, and OK comes back
                // only if that call returns OK. On any other result, lnRetCode keeps its earlier
                // value, either ERROR or REQUESTED.
                if (lsSQLS != null && lsSQLS.Count > 0)
                {
                    if (loDB.ExecuteSQL(lsSQLS) == CEnumerator.ReturnCode.OK)
                    {
                        lnRetCode = CEnumerator.ReturnCode.OK;
                    }
                }
                else if (lsSQLS == null || lsSQLS.Count == 0)
                {
                    // Reached when no statement was queued. For example, every line was revised
                    // with no field changes and no split-ups, or no line was marked ADD or
                    // REVISED.
                    lnRetCode = CEnumerator.ReturnCode.NODATA;
                }
            }
            catch (Exception exp)
            {
                // The exception text goes into message 1 of the tender module. The return code is
                // not changed, so it stays at whatever was set before the exception.
                loRows = new List<string>();
                loRows.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, loRows), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Method exit is logged on every path, including the early returns after
                // validation.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                loDiagnosis = null;
                loDB = null;
                lsSQLS = null;
                loRows = null;
                loResult = null;
                loBindVars = null;
                lnlBidDetails = null;
                lnRevisedBidDetails = null;
                lnBidSplitUpDetails = null;
                splitUpListExceptRevise = null;
            }

            return lnRetCode;
        }


        /// <summary>
        /// Returns OK only when the bid is not null and ValidateInputData doesn't return ERROR. Any
        /// other result from that check counts as a pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReviseBid(Bid oBid)
        {
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnRetCode = CEnumerator.ReturnCode.ERROR;
            List<string> loRows = null;
            CUtility loUtility = null;

            try
            {
                loUtility = new CUtility(ref moBaton);

                // A null bid gets message 2 of the tender module and an ERROR result, and
                // ValidateInputData is not called.
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return lnRetCode;
                }

                // ValidateInputData posts its own messages, so only the return code is checked
                // here.
                if (loUtility.ValidateInputData(oBid) == CEnumerator.ReturnCode.ERROR)
                {
                    return lnRetCode;
                }

                lnRetCode = CEnumerator.ReturnCode.OK;
            }
            catch (Exception exp)
            {
                loRows = new List<string>();
                loRows.Add(exp.Message);
                // Exceptions here are reported with message 1 of the reverse-auction module, not
                // the tender module, and the result is set to ERROR explicitly.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.REVERSE_AUCTION, 1, loRows), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                lnRetCode = CEnumerator.ReturnCode.ERROR;
            }
            finally
            {
                // Exit is logged on every path, including the two early returns.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                loDiagnosis = null;
                loRows = null;
                loUtility = null;
            }

            return lnRetCode;
        }

    }

}
