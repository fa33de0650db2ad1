/*
 * Validates a bid before it is managed and reports each problem as an error message on
 * moBaton.Messages instead of throwing. Detail rows are split by operation id into scratch-bid
 * rows and rate-type rows, and the tender, vendor and submission status for the bid is loaded once
 * and shared by both groups. Each group then runs window and status checks, rate, repeat and
 * tax-range checks, and existence lookups for the rows and their nested split-up rows. After that,
 * tender figures and the live flag are loaded. For overall tenders, the bid total is built from
 * quantities and compared with the current winning amount and the next-bid minimum and maximum.
 * Some checks return Failure at once; others only clear blnValidate so later checks still run and
 * add their own messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CTender
	{
        /// <summary>
        /// Returns Success only when no check failed; otherwise it returns Failure. The reasons are
        /// left in moBaton.Messages, so callers must read the messages rather than expect an
        /// exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageBidDetails(Bid oBid)
        {
            // The Function trigger at the start of the try is paired with the Response trigger in
            // the finally block, so every exit is recorded, including each early return and the
            // catch path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBmanager = null;
            List<string> lstErrorMessages = null;
            CTools oTools = new CTools(ref moBaton);
            List<string> lstSQLParameters = null;
            List<SQL> lstoSQLs = null;
            List<string> lstQueries = null;
            DataSet dsoBOM = null;
            DataSet dsRateTypes = null;
            List<BidDetails> lstBidDetails = null;
            List<BidDetails> lstBidDetailsWithRateType = null;
            List<BidSplitUpDetails> lstBidSplitUpDetails = null;
            // Set to the parent detail row's BOQ_ITEM_ID inside the rate-type loop and sent to
            // query 70. It stays -1 when the parent has no id, so "-1" is sent.
            int iOParentOperationType = -1;
            List<BidSplitUpDetails> lstBidSplitUpDetails_withRateType = null;
            List<BidSplitUpDetails> lstBidSplitUpDetails_withoutRateType = null;

            // These ids start at -1 and keep that value when the matching header or status field
            // is absent. They are turned into strings for the SQL parameters, so a missing value
            // is sent as "-1" rather than being skipped.
            int iOTenderStatusID = -1;
            int iOTenderTypeID = -1;
            int iOTenderID = -1;
            int iOOriginID = -1;
            int iOBidId = -1;
            int iOVendorStatusID = -1;

            // Starts as Failure so that every early return reports failure with no extra
            // assignment. Only the final blnValidate check switches it to Success.
            CEnumerator.ReturnCode oRCode = CEnumerator.ReturnCode.Failure;
            // Collects soft failures. A check that clears it adds its message and lets the
            // remaining checks run, so one call can report several problems before Failure is
            // returned.
            bool blnValidate = true;
            DataSet doQuantity = null;
            List<int?> lstBOQ_ITEMS = null;
            string strBOQs = string.Empty;
            List<int?> lstBOQs = null;

            // IS_LIVE stays -1 when the second result table has no rows. The live check below
            // treats any value other than 1 as not live, so -1 also rejects an overall-tender bid.
            int intIsLive = -1;
            // The MinusOne defaults remain when no tender row comes back. When a row exists but a
            // column is not numeric, decimal.TryParse writes 0 instead; DBNull reads as an empty
            // string and gives 0.
            decimal decCurrentWinningAmount = decimal.MinusOne;
            decimal decMinimumValue = decimal.MinusOne;
            decimal decMaximumValue = decimal.MinusOne;
            decimal decTotalAmount = decimal.MinusOne;
            decimal decRate = decimal.MinusOne;
            decimal decAmount = decimal.MinusOne;
            // Starts true and is set false once any scratch-bid row of an overall tender has a
            // rate or amount of zero or less. It is never set back to true.
            bool blnValidRates = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                oDBmanager = new CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);

                // A null bid gets Tender message 2 and stops before any database work.
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                    return oRCode;
                }
                // Field-level checks are handed to ValidateDataManageBidDetails. On failure this
                // method adds no message of its own and returns Failure.
                if (ValidateDataManageBidDetails(oBid) == CEnumerator.ReturnCode.Failure)
                {
                    return oRCode;
                }
                // The header ids are copied only when present; otherwise the -1 defaults flow into
                // the later queries.
                if(oBid.bidHeader.TENDER_ID!=null)
                {
                    iOTenderID = (int)oBid.bidHeader.TENDER_ID;
                }
                if (oBid.bidHeader.ORIGIN_ID != null)
                {
                    iOOriginID = (int)oBid.bidHeader.ORIGIN_ID;
                }
                if (oBid.bidHeader.BID_ID != null)
                {
                    iOBidId = (int)oBid.bidHeader.BID_ID;
                }

                // Rows are grouped by OPERATION_ID into SCRATCHBID and BIDDETAILS rows. Detail
                // rows with any other operation id get none of the checks below. ToList always
                // yields a list, possibly empty, never null.
                lstBidDetails = oBid.bidDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.SCRATCHBID).ToList();
                lstBidDetailsWithRateType = oBid.bidDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.BIDDETAILS).ToList();
                // The status row is loaded only when at least one group has rows. Both group
                // blocks below read dsoBOM.Tables[0].Rows[0], and the empty-result check here
                // ensures that row exists.
                if ((lstBidDetails != null && lstBidDetails.Count > 0) || (lstBidDetailsWithRateType != null && lstBidDetailsWithRateType.Count > 0))
                {
                    lstoSQLs = new List<SQL>();
                    lstSQLParameters = new List<string>();
                    lstSQLParameters.Add(iOBidId.ToString());

                    // Query 47 is passed as a SQL object with its parameter list, keyed by the bid
                    // id. The later lookups build the full query text through GetSQL and pass
                    // plain strings.
                    lstoSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 47), Parameter = lstSQLParameters });
                    dsoBOM = new DataSet();
                    dsoBOM = oDBmanager.GetData(lstoSQLs, false);
                    // A missing DataSet, no tables, or no rows gives Tender message 80 and
                    // Failure. Without this guard the row-indexing reads that follow would throw.
                    if(dsoBOM==null || dsoBOM.Tables.Count == 0 || (dsoBOM!=null && dsoBOM.Tables.Count>0 && dsoBOM.Tables[0].Rows.Count==0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 80), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    // int.TryParse leaves 0 when the text is empty or not numeric. A DBNull status
                    // therefore compares as 0 in the checks below.
                    int.TryParse(dsoBOM.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out iOVendorStatusID);
                    int.TryParse(dsoBOM.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iOTenderStatusID);
                    int.TryParse(dsoBOM.Tables[0].Rows[0]["CATEGORY"].ToString(), out iOTenderTypeID);
                }
                // Scratch-bid group. Its checks run only when at least one SCRATCHBID row exists.
                if (lstBidDetails != null && lstBidDetails.Count > 0)
                {
                    // Compared as text, so only the exact string "1" closes the window. Empty, "0"
                    // or "True" all pass this check.
                    if (dsoBOM.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 104), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (iOTenderStatusID == 5)
                    {
                        // A tender status value of 5 is rejected with Tender message 110 before
                        // any row-level check runs.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 110), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else
                    {
                        strBOQs = string.Empty;
                        // Joins the BOQ item ids with commas; string.Join writes a null id as an
                        // empty entry. For example, ids 3, null and 7 give "3,,7", while a single
                        // null id gives "", which skips the query below.
                        strBOQs = string.Join<int?>(",", lstBidDetails.Select(x => x.BOQ_ITEM_ID).ToList().ToArray());
                        // Only NORMAL tenders run query 82, using the item id list and the bid id.
                        // Any returned row rejects the bid with Tender message 112.
                        if (strBOQs.Length > 0 && iOTenderTypeID == (int)CEnumerator.TenderTypes.NORMAL)
                        {
                            lstSQLParameters = new List<string>();
                            lstSQLParameters.Add(strBOQs);
                            lstSQLParameters.Add(iOBidId.ToString());

                            lstQueries = new List<string>();
                            lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 82, lstSQLParameters));

                            doQuantity = new DataSet();
                            doQuantity = oDBmanager.GetData(lstQueries, false);
                            if (doQuantity != null && doQuantity.Tables.Count > 0 && doQuantity.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 112), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                return oRCode;
                            }
                        }
                        // Rate checks apply only when the vendor status equals VendorStatus.ANY. A
                        // RATE that is null, decimal.MinValue or zero counts as missing.
                        if (iOVendorStatusID == (int)CEnumerator.VendorStatus.ANY)
                        {
                            List<int?> duplicateBOQ = lstBidDetails.Where(x => x.RATE == null || x.RATE == decimal.MinValue || x.RATE == decimal.Zero).Select(x => x.BOQ_ITEM_ID).ToList();
                            // duplicateBOQ comes from ToList and is never null here, so the count
                            // is simply the number of rows with a missing rate.
                            int iDuplicateBoqCount = Convert.ToInt32(duplicateBOQ?.Count);


                            if (iDuplicateBoqCount > 0)
                            {
                                {
                                    // Adds one Tender message 87 per offending row, passing 87 and
                                    // the row's BOQ_ITEM_ID as extra arguments, then returns
                                    // Failure. A null BOQ_ITEM_ID makes the int cast throw, which
                                    // ends in the catch block.
                                    for (int k = 0; k < iDuplicateBoqCount; k++)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 87), "Bid details error", 87, (int)(duplicateBOQ[k]), strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                    }
                                    duplicateBOQ = null;
                                    return oRCode;
                                }

                            }
                        }
                        lstBOQ_ITEMS = new List<int?>();
                        // Null ids are mapped to 0 before Distinct, so a count that differs from
                        // the row count means an id repeats. For example, ids 4, 4 and 9 give 4
                        // and 9, and 2 differs from 3; two null ids also collapse into one 0.
                        lstBOQ_ITEMS = lstBidDetails.Select(x => x.BOQ_ITEM_ID ?? (int?)0).Distinct().ToList();
                        if(lstBOQ_ITEMS.Count != lstBidDetails.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 88), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                            blnValidate = false;
                        }
                        // A tax percentage outside 0 to 100 is flagged; null and decimal.MinValue
                        // are treated as unset and skipped. The Contains test keeps Tender message
                        // 89 from being added twice across the groups.
                        if (lstBidDetails.Where(x => x.TAX_PERCENTAGE != null && x.TAX_PERCENTAGE != decimal.MinValue && (x.TAX_PERCENTAGE < decimal.Zero || x.TAX_PERCENTAGE > 100)).Count() > 0)
                        {
                            if(!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89))))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                            }
                            blnValidate = false;
                        }

                        // The distinct id list, with 0 standing for null ids, goes to query 67.
                        // The result must hold exactly one row per distinct id.
                        strBOQs = string.Join<int?>(",", lstBOQ_ITEMS);
                        if (strBOQs.Length > 0)
                        {
                            lstSQLParameters = new List<string>();
                            lstSQLParameters.Add(strBOQs);

                            lstQueries = new List<string>();
                            lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender,67,lstSQLParameters));

                            doQuantity = new DataSet();
                            doQuantity = oDBmanager.GetData(lstQueries, false);
                            // No DataSet or no tables from query 67 gives Common message 4, added
                            // at most once, and Failure.
                            if(doQuantity==null || doQuantity.Tables.Count==0)
                            {
                                if(!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Common, 4))))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 4), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                }
                                return oRCode;
                            }
                            else if((doQuantity!=null && doQuantity.Tables.Count>0 && doQuantity.Tables[0].Rows.Count==0) || (doQuantity.Tables.Count>0 && doQuantity.Tables[0].Rows.Count!=lstBOQ_ITEMS.Count))
                            {
                                // No rows, or a row count different from the number of distinct
                                // ids, gives Tender message 90 and Failure. For example, two
                                // distinct ids with one returned row fail here.
                                if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90))))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                }
                                return oRCode;
                            }
                        }

                        // Each scratch-bid row's split-up rows are checked on their own. Only
                        // split-ups whose OPERATION_ID is BIDSPLITUPDETAILS are considered in this
                        // group.
                        for (int i = 0; i < lstBidDetails.Count; i++)
                        {
                            lstBidSplitUpDetails = null;
                            // Reset for every detail row, so the rate-type ids of one row are
                            // never mixed into the lookup for the next row.
                            strBOQs = string.Empty;
                            if (lstBidDetails[i].bidsplitupdetails != null)
                            {
                                lstBidSplitUpDetails = lstBidDetails[i].bidsplitupdetails.ToList<BidSplitUpDetails>();
                            }
                            if (lstBidSplitUpDetails != null && lstBidSplitUpDetails.Count > 0)
                            {
                                lstBidSplitUpDetails_withRateType = lstBidSplitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.BIDSPLITUPDETAILS).ToList();
                                if (lstBidSplitUpDetails_withRateType != null && lstBidSplitUpDetails_withRateType.Count > 0)
                                {
                                    // Rate type ids must not repeat within one detail row, with
                                    // nulls counted as 0. For example, 1, 2 and 2 give two
                                    // distinct values for three rows, so Tender message 91 is
                                    // added and the method returns Failure.
                                    if (lstBidSplitUpDetails_withRateType.Select(x => x.RATE_TYPE_ID ?? 0).Distinct().Count() != lstBidSplitUpDetails_withRateType.Count())
                                    {

                                        if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 91))))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 91), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                        }
                                        return oRCode;
                                    }
                                    else if (lstBidSplitUpDetails_withRateType.Where(x => x.TAX_PERCENTAGE != null && x.TAX_PERCENTAGE != decimal.MinValue && (x.TAX_PERCENTAGE < decimal.Zero || x.TAX_PERCENTAGE > 100)).ToList().Count>0)
                                    {
                                        // A split-up tax percentage outside 0 to 100 in this group
                                        // gives Tender message 92 and Failure. The row-level tax
                                        // check above uses message 89.
                                        if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 92))))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 92), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                        }
                                        return oRCode;
                                    }
                                    lstBOQs = new List<int?>();
                                    // Only non-null rate type ids are collected, without repeats,
                                    // for the existence lookup.
                                    lstBOQs = lstBidSplitUpDetails_withRateType.Where(x => x.RATE_TYPE_ID != null).Select(x => x.RATE_TYPE_ID).Distinct().ToList();
                                    if (strBOQs.Length > 0 && lstBOQs.Count > 0)
                                    {
                                        strBOQs = strBOQs + "," + string.Join<int?>(",", lstBOQs);
                                    }
                                    else if (lstBOQs.Count > 0)
                                    {
                                        strBOQs = string.Join<int?>(",", lstBOQs);
                                    }

                                    if (strBOQs.Length > 0)
                                    {
                                        lstSQLParameters = new List<string>();
                                        lstSQLParameters.Add(strBOQs);

                                        lstQueries = new List<string>();
                                        lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 68,lstSQLParameters));

                                        dsRateTypes = new DataSet();
                                        dsRateTypes = oDBmanager.GetData(lstQueries, false);
                                        // Query 68 must return one row per id in the comma list.
                                        // For example, "1,2" needs two rows. A mismatch adds
                                        // Tender message 93 and clears blnValidate, and the loop
                                        // goes on to the next detail row.
                                        if(dsRateTypes==null || dsRateTypes.Tables.Count==0 || (dsRateTypes!=null && dsRateTypes.Tables.Count>0 && dsRateTypes.Tables[0].Rows.Count == 0) || dsRateTypes.Tables[0].Rows.Count != strBOQs.Split(',').Length)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 93), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                            blnValidate = false;                                                
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // Rate-type group. It repeats the submission-window and status checks because it
                // can run when no scratch-bid rows exist.
                if (lstBidDetailsWithRateType != null && lstBidDetailsWithRateType.Count > 0)
                {
                    if (dsoBOM.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 104), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (iOTenderStatusID == 5)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 110), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else
                    {
                        if (iOVendorStatusID == (int)CEnumerator.VendorStatus.ANY)
                        {
                            // Same missing-rate rule as the scratch-bid group. It applies only to
                            // vendors whose status is VendorStatus.ANY and returns Failure after
                            // one message per offending row.
                            List<int?> duplicateBOQ = lstBidDetailsWithRateType.Where(x => x.RATE == null || x.RATE == decimal.MinValue || x.RATE == decimal.Zero).Select(x => x.BOQ_ITEM_ID).ToList();
                            int iDuplicateBoqCount = Convert.ToInt32(duplicateBOQ?.Count);

                            if (iDuplicateBoqCount > 0)
                            {
                                {
                                    for (int k = 0; k < iDuplicateBoqCount; k++)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 87), "Bid details error", 87, (int)(duplicateBOQ[k]), strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                    }
                                    duplicateBOQ = null;
                                    return oRCode;
                                }

                            }
                        }
                        lstBOQ_ITEMS = new List<int?>();
                        // Null ids again become 0 before Distinct. Unlike the scratch-bid group, a
                        // repeated id here is not reported by itself; it shows up only if the row
                        // count from query 69 differs.
                        lstBOQ_ITEMS = lstBidDetailsWithRateType.Select(x => x.BOQ_ITEM_ID ?? (int?)0).Distinct().ToList();

                       // Tax out of range at row level in this group gives Tender message 92,
                       // added once, as a soft failure.
                       if (lstBidDetailsWithRateType.Where(x => x.TAX_PERCENTAGE != null && x.TAX_PERCENTAGE != decimal.MinValue && (x.TAX_PERCENTAGE < decimal.Zero || x.TAX_PERCENTAGE > 100)).Count() > 0)
                        {
                            if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 92))))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 92), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                            }
                            blnValidate = false;
                        }

                        // Query 69 takes the distinct id list and the bid id. A missing result and
                        // a row-count mismatch both give Tender message 90 and Failure.
                        strBOQs = string.Join(",", lstBOQ_ITEMS);
                        if (strBOQs.Length > 0)
                        {
                            lstSQLParameters = new List<string>();
                            lstSQLParameters.Add(strBOQs);
                            lstSQLParameters.Add(iOBidId.ToString());

                            lstQueries = new List<string>();
                            lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 69, lstSQLParameters));

                            doQuantity = new DataSet();
                            doQuantity = oDBmanager.GetData(lstQueries, false);
                            if (doQuantity == null || doQuantity.Tables.Count == 0)
                            {
                                if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90))))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                }
                                return oRCode;
                            }
                            else if ((doQuantity != null && doQuantity.Tables.Count > 0 && doQuantity.Tables[0].Rows.Count == 0) || (doQuantity.Tables.Count > 0 && doQuantity.Tables[0].Rows.Count != lstBOQ_ITEMS.Count))
                            {
                                if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90))))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 90), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                }
                                return oRCode;
                            }
                        }
                        // Each rate-type detail row is checked with its split-up rows. Its
                        // BOQ_ITEM_ID becomes the parent id for query 70.
                        for (int i = 0; i < lstBidDetailsWithRateType.Count; i++)
                        {
                            lstBidSplitUpDetails = null;
                            strBOQs = string.Empty;
                            // Reset for every row, so a parent without an id sends -1 instead of
                            // the previous row's id.
                            iOParentOperationType = -1;
                            if (lstBidDetailsWithRateType[i].bidsplitupdetails != null)
                            {
                                lstBidSplitUpDetails = lstBidDetailsWithRateType[i].bidsplitupdetails.ToList<BidSplitUpDetails>();
                            }
                            if (lstBidSplitUpDetails != null && lstBidSplitUpDetails.Count > 0)
                            {
                                if (lstBidDetailsWithRateType[i].BOQ_ITEM_ID != null)
                                {
                                    iOParentOperationType = (int)lstBidDetailsWithRateType[i].BOQ_ITEM_ID;
                                }

                                lstBidSplitUpDetails_withRateType = lstBidSplitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.BIDSPLITUPDETAILS).ToList();
                                // Split-ups whose OPERATION_ID is BIDSPLITUPTYPE are kept apart.
                                // They are checked further down against query 70, which also
                                // receives the parent id and the bid id.
                                lstBidSplitUpDetails_withoutRateType = lstBidSplitUpDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.BIDSPLITUPTYPE).ToList();
                                if (lstBidSplitUpDetails_withRateType != null && lstBidSplitUpDetails_withRateType.Count > 0)
                                {
                                    // Repeated rate type ids among BIDSPLITUPDETAILS split-ups
                                    // give Tender message 91 and Failure, the same as in the
                                    // scratch-bid group.
                                    if (lstBidSplitUpDetails_withRateType.Select(x => x.RATE_TYPE_ID ?? 0).Distinct().Count() != lstBidSplitUpDetails_withRateType.Count())
                                    {

                                        if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 91))))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 91), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                        }
                                        return oRCode;
                                    }
                                    else if (lstBidSplitUpDetails_withRateType.Where(x => x.TAX_PERCENTAGE != null && x.TAX_PERCENTAGE != decimal.MinValue && (x.TAX_PERCENTAGE < decimal.Zero || x.TAX_PERCENTAGE > 100)).ToList().Count>0)
                                    {
                                        // In this group, out-of-range split-up tax gives Tender
                                        // message 89 and Failure, whereas the scratch-bid split-up
                                        // check uses message 92.
                                        if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89))))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                        }
                                        return oRCode;
                                    }
                                    lstBOQs = new List<int?>();
                                    lstBOQs = lstBidSplitUpDetails_withRateType.Where(x => x.RATE_TYPE_ID != null).Select(x => x.RATE_TYPE_ID).Distinct().ToList();
                                    if (strBOQs.Length > 0 && lstBOQs.Count > 0)
                                    {
                                        strBOQs = strBOQs + "," + string.Join<int?>(",", lstBOQs);
                                    }
                                    else if (lstBOQs.Count > 0)
                                    {
                                        strBOQs = string.Join<int?>(",", lstBOQs);
                                    }

                                    if (strBOQs.Length > 0)
                                    {
                                        lstSQLParameters = new List<string>();
                                        lstSQLParameters.Add(strBOQs);

                                        lstQueries = new List<string>();
                                        lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 68, lstSQLParameters));

                                        dsRateTypes = new DataSet();
                                        dsRateTypes = oDBmanager.GetData(lstQueries, false);
                                        // Query 68 must return a row for each rate type id in the
                                        // list; otherwise Tender message 93 is added and
                                        // blnValidate is cleared.
                                        if (dsRateTypes == null || dsRateTypes.Tables.Count == 0 || (dsRateTypes != null && dsRateTypes.Tables.Count > 0 && dsRateTypes.Tables[0].Rows.Count == 0) || dsRateTypes.Tables[0].Rows.Count != strBOQs.Split(',').Length)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 93), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                            blnValidate = false;
                                        }
                                    }
                                }
                                // BIDSPLITUPTYPE split-ups are checked even when there are no
                                // BIDSPLITUPDETAILS split-ups for the same parent.
                                if (lstBidSplitUpDetails_withoutRateType != null && lstBidSplitUpDetails_withoutRateType.Count > 0)
                                {
                                    strBOQs = string.Empty;

                                    // Tax outside 0 to 100 gives Tender message 89, added at most
                                    // once, and stops at once with Failure.
                                    if(lstBidSplitUpDetails_withoutRateType.Where(x => x.TAX_PERCENTAGE != null && x.TAX_PERCENTAGE != decimal.MinValue && (x.TAX_PERCENTAGE < decimal.Zero || x.TAX_PERCENTAGE > 100)).ToList().Count > 0)
                                    {
                                        if (!(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89))))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 89), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                        }
                                        return oRCode;
                                    }
                                    lstBOQs = new List<int?>();
                                    lstBOQs = lstBidSplitUpDetails_withoutRateType.Where(x => x.RATE_TYPE_ID != null).Select(x => x.RATE_TYPE_ID).Distinct().ToList();
                                    if (strBOQs.Length > 0 && lstBOQs.Count > 0)
                                    {
                                        strBOQs = strBOQs + "," + string.Join<int?>(",", lstBOQs);
                                    }
                                    else if (lstBOQs.Count > 0)
                                    {
                                        strBOQs = string.Join<int?>(",", lstBOQs);
                                    }

                                    // Query 70 receives the rate type ids, the parent BOQ item id
                                    // and the bid id. It must return exactly one row per id, or
                                    // Tender message 93 is added as a soft failure.
                                    if (strBOQs.Length > 0)
                                    {
                                        lstSQLParameters = new List<string>();
                                        lstSQLParameters.Add(strBOQs);
                                        lstSQLParameters.Add(iOParentOperationType.ToString());
                                        lstSQLParameters.Add(iOBidId.ToString());

                                        lstQueries = new List<string>();
                                        lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 70, lstSQLParameters));

                                        dsRateTypes = new DataSet();
                                        dsRateTypes = oDBmanager.GetData(lstQueries, false);
                                        if (dsRateTypes == null || dsRateTypes.Tables.Count == 0 ||  (dsRateTypes != null && dsRateTypes.Tables.Count > 0 && dsRateTypes.Tables[0].Rows.Count==0) || dsRateTypes.Tables[0].Rows.Count != strBOQs.Split(',').Length)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 93), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                                            blnValidate = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This part runs even when both detail groups are empty. Queries 106 and 101 share
                // one parameter list: tender id, current user id and origin id.
                lstQueries = new List<string>();
                lstSQLParameters = new List<string>();
                lstSQLParameters.Add(iOTenderID.ToString());
                lstSQLParameters.Add(moBaton.iUserId.ToString());
                lstSQLParameters.Add(iOOriginID.ToString());
                
                lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 106, lstSQLParameters));
                lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 101, lstSQLParameters));

                // dsoBOM is replaced here, and the earlier status result is no longer needed.
                // Amounts and the category are read from table 0, and IS_LIVE from table 1.
                dsoBOM = new DataSet();
                dsoBOM = oDBmanager.GetData(lstQueries, false);
                if (dsoBOM != null && dsoBOM.Tables.Count > 0 && dsoBOM.Tables[0].Rows.Count > 0)
                {
                    // IS_LIVE is read only when a second table with rows exists; otherwise
                    // intIsLive keeps -1.
                    if (dsoBOM.Tables.Count > 1 && dsoBOM.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(dsoBOM.Tables[1].Rows[0]["IS_LIVE"].ToString(), out intIsLive);
                    }
                    // The column name is used exactly as spelled. A row whose values do not parse
                    // leaves 0 in the winning, minimum and maximum amounts.
                    decimal.TryParse(dsoBOM.Tables[0].Rows[0]["CURRENT_WINNG_AMOUNT"].ToString(), out decCurrentWinningAmount);
                    decimal.TryParse(dsoBOM.Tables[0].Rows[0]["NEXT_BID_MINIMUM_VALUE"].ToString(), out decMinimumValue);
                    decimal.TryParse(dsoBOM.Tables[0].Rows[0]["NEXT_BID_MAXIMUM_VALUE"].ToString(), out decMaximumValue);
                    // Replaces the category read from query 47, so a row here decides whether the
                    // overall-tender checks run. When table 0 has no rows, the earlier value is
                    // kept.
                    int.TryParse(dsoBOM.Tables[0].Rows[0]["CATEGORY"].ToString(), out iOTenderTypeID);
                }

                // Overall tenders: the total is built only from scratch-bid rows. Rate-type rows
                // add nothing to it, and with no scratch-bid rows the total stays -1.
                if (iOTenderTypeID == (int)CEnumerator.TenderTypes.OVERALL)
                {
                    strBOQs = string.Empty;
                    // Uses the same null-as-empty joining as before; an empty string skips the
                    // quantity query, and decTotalAmount stays -1.
                    strBOQs = string.Join<int?>(",", lstBidDetails.Select(x => x.BOQ_ITEM_ID).ToList().ToArray());
                    if (strBOQs.Length > 0)
                    {
                        lstSQLParameters = new List<string>();
                        lstSQLParameters.Add(strBOQs);
                        lstSQLParameters.Add(iOTenderID.ToString());
                        lstQueries = new List<string>();
                        // Query 88 takes the item ids and the tender id. RATE and TOTAL_AMOUNT
                        // columns are added as decimal when the result lacks them, so each row can
                        // hold this bid's figures.
                        lstQueries.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 88, lstSQLParameters));
                        doQuantity = new DataSet();
                        doQuantity = oDBmanager.GetData(lstQueries, false);
                        if (doQuantity != null && doQuantity.Tables.Count > 0 && doQuantity.Tables[0].Rows.Count > 0)
                        {
                            if (!(doQuantity.Tables[0].Columns.Contains("RATE")))
                            {
                                doQuantity.Tables[0].Columns.Add("RATE", typeof(decimal));
                            }
                            if (!(doQuantity.Tables[0].Columns.Contains("TOTAL_AMOUNT")))
                            {
                                doQuantity.Tables[0].Columns.Add("TOTAL_AMOUNT", typeof(decimal));
                            }
                            for (int i = 0; i < lstBidDetails.Count; i++)
                            {
                                // A null rate or amount is taken as zero. That zero then fails the
                                // positive check below and clears blnValidRates.
                                decRate = (lstBidDetails[i].RATE != null) ? (decimal)lstBidDetails[i].RATE : decimal.Zero;
                                decAmount = (lstBidDetails[i].AMOUNT != null ) ? (decimal)lstBidDetails[i].AMOUNT : decimal.Zero;
                                if (blnValidRates)
                                {
                                    if (decRate <= decimal.Zero || decAmount <= decimal.Zero)
                                    {
                                        blnValidRates = false;
                                    }
                                }
                                // DataTable.Select finds the quantity rows for this detail row's
                                // BOQ_ITEM_ID. For example, id 12 builds the filter "BOQ_ITEM_ID =
                                // 12".
                                DataRow[] oDataRows = doQuantity.Tables[0].Select("BOQ_ITEM_ID = " + lstBidDetails[i].BOQ_ITEM_ID);
                                if (oDataRows != null && oDataRows.Length > 0)
                                {
                                    for (int m = 0; m < oDataRows.Length; m++)
                                    {
                                        // A DBNull quantity is counted as 1.
                                        int iQty = oDataRows[m]["QTY"] != DBNull.Value ? Convert.ToInt32(oDataRows[m]["QTY"]) : 1;
                                        oDataRows[m]["RATE"] = decRate;
                                        // A positive amount overrides rate times quantity. For
                                        // example, rate 25 and quantity 4 with amount 0 gives 100,
                                        // while amount 90 gives 90 whatever the rate.
                                        if (decAmount > decimal.Zero)
                                        {
                                            oDataRows[m]["TOTAL_AMOUNT"] = decAmount;
                                        }
                                        else
                                        {
                                            oDataRows[m]["TOTAL_AMOUNT"] = decRate * iQty;
                                        }
                                    }
                                }
                                // Commits the row edits for this detail row. The sum below reads
                                // the current values either way.
                                doQuantity.AcceptChanges();
                            }
                            // Sums TOTAL_AMOUNT over every returned row. Field<decimal> throws on
                            // a row whose TOTAL_AMOUNT is still DBNull, which ends in the catch
                            // block.
                            decTotalAmount = doQuantity.Tables[0].AsEnumerable().Sum(x => x.Field<decimal>("TOTAL_AMOUNT"));
                        }
                    }
                    // These checks are tried in order and the first match rejects. A tender status
                    // of LIVE or PENDING, or an IS_LIVE value other than 1, including the unread
                    // -1, gives Tender message 113.
                    if (iOTenderStatusID == (int)CEnumerator.TenderStatus.LIVE || iOTenderStatusID == (int)CEnumerator.TenderStatus.PENDING || intIsLive != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 113), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (!(blnValidRates))
                    {
                        // At least one scratch-bid row had a rate or amount of zero or less, so
                        // Tender message 143 is added and the method returns Failure.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 143), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (decTotalAmount <= decimal.Zero)
                    {
                        // A total of zero or less gives Tender message 135. This includes the -1
                        // left when no quantity rows were loaded.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 135), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (intIsLive == 1 && decMinimumValue == decimal.Zero && decMaximumValue == decimal.Zero)
                    {
                        // A live tender whose next-bid minimum and maximum are both zero gives
                        // Tender message 144.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 144), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (decCurrentWinningAmount > decimal.Zero && decTotalAmount > decCurrentWinningAmount)
                    {
                        // The winning-amount test applies only when the current winning amount is
                        // positive. For example, winning 1000 with a total of 1050 gives Tender
                        // message 114.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 114), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (decTotalAmount > decMaximumValue)
                    {
                        // The total must not exceed the maximum. When no tender row was loaded,
                        // the maximum stays -1, and any positive total fails here with Tender
                        // message 115.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 115), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                    else if (decTotalAmount < decMinimumValue)
                    {
                        // The total must be at least the minimum. For example, minimum 500 with a
                        // total of 480 gives Tender message 116.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 116), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
                        return oRCode;
                    }
                }
                // Reached only when no check returned early. Success still needs that no soft
                // check cleared blnValidate.
                if (blnValidate)
                {
                    oRCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception message is passed as a parameter to Tender message 1. oRCode was
                // never set to Success on this path, so the method returns Failure.
                lstErrorMessages = new List<string>();
                lstErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, lstErrorMessages), "", -1, -1, strMessageField: "", intStatus: 1, null, intMessageType: CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including each early return. The return value was already
                // taken, so clearing the locals here does not change the result.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Response);
                oDiagnostics = null;
                lstErrorMessages = null;
                oDBmanager = null;
                lstSQLParameters = null;
                lstoSQLs = null;
                lstQueries = null;
                dsoBOM = null;
                dsRateTypes = null;
                doQuantity = null;
                lstBOQ_ITEMS = null;
                lstBOQs = null;
                strBOQs = null;
                lstBidDetails = null;
                lstBidDetailsWithRateType = null;
                lstBidSplitUpDetails = null;
                lstBidSplitUpDetails_withRateType = null;
                lstBidSplitUpDetails_withoutRateType = null;
            }
            return oRCode;

        }


    }
}
