/*
 * Checks whether a bid may be edited or submitted, and applies edits to the bid header, for the
 * tender-bid module. UpdateBid first runs ValidateUpdateBid. That method looks up the bid's tender
 * status, vendor status and the edit settings before allowing a change. UpdateBid then stamps the
 * header with the editing user and time, and passes non-empty detail and attachment lists on to
 * ManageBidDetails and ManageBidAttachments. ValidateSubmitBid runs ValidateDataSubmitBid, then
 * loads the bid's status row and its item rates, and refuses submission on status or unpriced
 * items. All four methods log Enter and Exit through CDiagnostics on moBaton, and turn any
 * exception into an ErrorOccured message that carries the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;
namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// Answers Success only when every check passes. A refusal returns the initial
        /// ExceptionOccured, usually after adding a specific message to moBaton.Messages. Each
        /// early return still passes through the finally block, so the Exit diagnosis is always
        /// logged.
        /// </summary>
        public ReturnCode ValidateUpdateBid(Bid oBid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTool = new CTools(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.ExceptionOccured;
            List<string> valParams = null; // valParams are the parameters replaced in the query.
            List<SQL> lstSql = null;
            DataSet oDataSet = null;
            int tenderStatus = -1;
            int vendorStatus = -1;
            int bidId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDbManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                // Without this guard, oBid.bidHeader below would throw. The catch would then
                // report a generic error instead of the NullObject message.
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.NullObject), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // ValidateDataUpdateBid answers RC_NOK (Failure) when it refuses, never ExceptionOccured (CreateBid reads ValidateDataCreateBid's RC_OK)
                if (((ReturnCode)ValidateDataUpdateBid(oBid)) != ReturnCode.RC_OK)
                {
                    return eReturnCode;
                }
                // A missing BID_ID leaves bidId at -1. The lookup then finds no row, which
                // produces the BID_NOT_EXISTS refusal.
                if (oBid.bidHeader.BID_ID != null)
                {
                    bidId = (int)oBid.bidHeader.BID_ID;
                }
                valParams = new List<string>
                    {
                        bidId.ToString()
                    };
                lstSql = new List<SQL>();
                // The order of the queries fixes the order of the tables: table 0 is the bid's
                // validation row and table 1 is the edit settings. The code below reads the tables
                // by these indexes.
                lstSql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.TenderBid, (int)TenderBid.TenderBidScript.Qry_Get_ValidateBid),
                    Parameter = valParams
                });
                // This query takes no parameters, so the edit settings it returns do not depend on
                // the bid.
                lstSql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.TenderBid, (int)TenderBid.TenderBidScript.Qry_Get_BidEditSettings)
                });

                oDataSet = new DataSet();
                // Both queries go in a single GetData call. The fresh DataSet created on the line
                // above is replaced by whatever GetData returns, including null.
                oDataSet = oDbManager.GetData(lstSql, false);
                // A null result, no tables, or an empty first table are all treated as a bid that
                // does not exist.
                if (oDataSet == null || (oDataSet != null && ((oDataSet.Tables.Count == 0) || ((oDataSet.Tables.Count > 0) && (oDataSet.Tables[0].Rows.Count == 0)))))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_NOT_EXISTS), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                if (oDataSet != null && ((oDataSet.Tables.Count > 0) && (oDataSet.Tables[0].Rows.Count > 0)))
                {
                    // The status keeps its -1 default when the column is empty. int.TryParse sets
                    // the status to 0 when the text is present but cannot be parsed.
                    if (oDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString().Length > 0)
                    {
                        int.TryParse(oDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out tenderStatus);
                    }
                    if (oDataSet.Tables[0].Rows[0]["VENDOR_STATUS"].ToString().Length > 0)
                    {
                        int.TryParse(oDataSet.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out vendorStatus);
                    }
                }
                // The submitted-state lock applies only when table 1 exists, has a row, and its
                // flag is exactly "0". A missing settings row or any other flag value lets editing
                // continue.
                if (vendorStatus == (int)BidVendorStatus.Submitted && oDataSet != null && oDataSet.Tables.Count > 1 && oDataSet.Tables[1].Rows.Count > 0 && oDataSet.Tables[1].Rows[0]["CAN_EDIT_IN_SUBMITTED_STATUS"].ToString().Length > 0 && oDataSet.Tables[1].Rows[0]["CAN_EDIT_IN_SUBMITTED_STATUS"].ToString().Equals("0"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_CAN_NOT_EDIT_IN_SUBMITTED_STATE), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Closed is checked before the general published test below, so a closed tender
                // gets its own message rather than the generic one.
                if (tenderStatus == (int)TenderStatus.Closed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_CAN_NOT_BE_ADDED_IN_TENDER_CLOSED_STATUS), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Only Published and Revised_Published tenders accept edits. An unparsed status of
                // -1 or 0 is refused here too, unless those numbers happen to match one of the two
                // enum values.
                if (!(tenderStatus == (int)TenderStatus.Published || tenderStatus == (int)TenderStatus.Revised_Published))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_PUBLISHED_STATUS_ADD), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Once the tender status is accepted, the vendor must still be Invited, Submitted
                // or Accepted. A Submitted vendor reaches this point only if the lock above did
                // not apply.
                if (!(vendorStatus == (int)BidVendorStatus.Invited || vendorStatus == (int)BidVendorStatus.Submitted || vendorStatus == (int)BidVendorStatus.Accepted))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_INVITED_STATUS_EDIT), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the ErrorOccured message.
                // This mirrors the catch blocks of the other methods.
                List<string> strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.ErrorOccured, strParams), "", -1, -1, "", 1);
                eReturnCode = ReturnCode.ExceptionOccured;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDbManager = null;
                oDataSet = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Writes the header audit fields first, then processes details and attachments. Once the
        /// header update has run, a failure in either of the later steps does not undo it. Instead
        /// the method answers ExceptionOccuredButCanContinue.
        /// </summary>
        public ReturnCode UpdateBid(Bid oBid)
        {
            ReturnCode eReturnCode = ReturnCode.ExceptionOccured;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            List<string> sqlParams = null;
            CTools oTool = null;
            int bidId = -1;
            DataSet dsParams = null;
            List<string> parms = null;
            string setStatement = string.Empty;
            string whereStatement = string.Empty;
            string query = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDbManager = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);

                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.NullObject), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // Only ExceptionOccured stops the update. ValidateUpdateBid returns exactly that
                // value for every refusal shown, so any failed check ends the update here.
                if (((ReturnCode)ValidateUpdateBid(oBid)) == ReturnCode.ExceptionOccured)
                {
                    return eReturnCode;
                }

                // bidId stays -1 when BID_ID is null. The value is formatted into the update's
                // WHERE parameter below.
                if (oBid.bidHeader.BID_ID != null)
                {
                    bidId = (int)oBid.bidHeader.BID_ID;
                }
                sqlParams = new List<string>();
                dsParams = new DataSet();
                // Each MakeParm call adds one column and value to dsParams. GetSetStatement turns
                // these into the SET clause of the update.
                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY", DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), DBManager.DBOperators.Is_Equal_To);
                // The edit time comes from GetDate at minute accuracy and is stored with the DTM
                // type.
                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON", DBManager.DataTypes.DTM, oTool.GetDate(TimeAccuracy.Minute, false), DBManager.DBOperators.Is_Equal_To);
                // The client time zone is passed along with the parameters, so the date value can
                // be rendered for that zone.
                setStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParams);

                parms = new List<string>();
                // The order of parms matters: the SET clause comes first and the bid id second,
                // matching the parameter order that Qry_Update_BidHeader is given.
                parms.Add(setStatement);
                parms.Add(bidId.ToString());
                sqlParams.Add(CSQLManager.GetSQL(Modules.TenderBid, (int)TenderBid.TenderBidScript.Qry_Update_BidHeader, parms));

                // ExecuteSQL answers Failure, never ExceptionOccured (CreateBid, CTender.CreateBid, compares RC_NOK)
                if (((ReturnCode)oDbManager.ExecuteSQL(sqlParams)) == ReturnCode.RC_NOK)
                {
                    return eReturnCode;
                }
                // Success is set before the optional steps. From here on, a failure in those steps
                // can only downgrade the result to ExceptionOccuredButCanContinue.
                eReturnCode = ReturnCode.Success;
                // The && short-circuits, so ManageBidDetails is called only for a non-null,
                // non-empty list. Any result other than Success downgrades the return code.
                if (((oBid.bidDetails != null) && (oBid.bidDetails.Count > 0)) && ((ReturnCode)ManageBidDetails(oBid)) != ReturnCode.Success)
                {
                    eReturnCode = ReturnCode.ExceptionOccuredButCanContinue;
                }

                // Attachments are processed even when the detail step has already failed. Both
                // steps set the same downgraded code, so the caller cannot tell which one failed.
                if (((oBid.bidAttachments != null) && (oBid.bidAttachments.Count > 0)) && ((ReturnCode)ManageBidAttachments(oBid)) != ReturnCode.Success)
                {
                    eReturnCode = ReturnCode.ExceptionOccuredButCanContinue;
                }



            }
            catch (Exception ex)
            {
                List<string> strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.ErrorOccured, strParams), "", -1, -1, "", 1);
                eReturnCode = ReturnCode.ExceptionOccured;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDbManager = null;
                sqlParams = null;
                oTool = null;
                dsParams = null;
                parms = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Performs the generic input check that runs before the database checks in
        /// ValidateSubmitBid. Only an ExceptionOccured from ValidateInputData counts as a failure
        /// here.
        /// </summary>
        private ReturnCode ValidateDataSubmitBid(Bid oBid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.ExceptionOccured;
            List<string> sqlParams = null;
            CUtility oUtility = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oUtility = new CUtility(ref moBaton);

                if ((oBid == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.NullObject), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // Any other result from ValidateInputData, not only Success, lets the method
                // answer Success.
                if (((ReturnCode)oUtility.ValidateInputData<Bid>(oBid) == ReturnCode.ExceptionOccured))
                {
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks in this class, this one reports the error under
                // Modules.Common rather than Modules.TenderBid.
                sqlParams = new List<string>();
                sqlParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, (int)Messages.ErrorOccured, sqlParams), "", -1, -1, "", 1);
                eReturnCode = ReturnCode.ExceptionOccured;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sqlParams = null;
                oUtility = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Runs its checks in this order: input data, bid existence, presence of item rows,
        /// submission deadline, tender status, vendor status, and finally that every item has a
        /// non-zero rate. The first check that fails adds its messages and returns
        /// ExceptionOccured.
        /// </summary>
        public ReturnCode ValidateSubmitBid(Bid oBid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTool = new CTools(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.ExceptionOccured;
            List<string> valParams = null; // valParams are the parameters replaced in the query.
            List<SQL> lstSql = null;
            DataSet dsTemp = null;
            int tenderStatus = -1;
            int vendorStatus = -1;
            int tenderId = -1;
            int originId = -1;
            int bidId = -1;
            int iTemp = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDbManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.NullObject), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // As in UpdateBid, only ExceptionOccured from the data check stops the process.
                if (((ReturnCode)ValidateDataSubmitBid(oBid) == ReturnCode.ExceptionOccured))
                {
                    return eReturnCode;
                }

                if (oBid.bidHeader.TENDER_ID != null)
                {
                    tenderId = (int)oBid.bidHeader.TENDER_ID;
                }
                if (oBid.bidHeader.ORIGIN_ID != null)
                {
                    originId = (int)oBid.bidHeader.ORIGIN_ID;
                }
                if (oBid.bidHeader.BID_ID != null)
                {
                    bidId = (int)oBid.bidHeader.BID_ID;
                }
                // Both queries below receive this same one-element list, so the bid id fills the
                // parameter of each.
                valParams = new List<string>
                {
                    bidId.ToString()
                };


                lstSql = new List<SQL>();
                lstSql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.TenderBid, (int)TenderBid.TenderBidScript.Qry_Get_ValidateBid),
                    Parameter = valParams
                });
                // Table 1 holds one row per bid item, with RATE, BOQ_ITEM_ID and
                // BOQ_ITEM_DESCRIPTION columns, which the rate check reads.
                lstSql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.TenderBid, (int)TenderBid.TenderBidScript.Qry_Get_BidRateMismatch),
                    Parameter = valParams
                });
                dsTemp = new DataSet();
                dsTemp = oDbManager.GetData(lstSql, false);
                // A null result, no tables, or an empty first table all mean that the bid does not
                // exist.
                if (dsTemp == null || (dsTemp != null && ((dsTemp.Tables.Count == 0) || (dsTemp != null && ((dsTemp.Tables.Count > 0) && (dsTemp.Tables[0].Rows.Count == 0))))))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_NOT_EXISTS), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // The empty-bid check applies only when a second table was returned. If only table
                // 0 comes back, this check is skipped, and table 1 is indexed later in the
                // Published case.
                if (dsTemp != null && (dsTemp.Tables.Count > 1 && (dsTemp.Tables[1].Rows.Count==0)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_IS_EMPTY), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // The deadline flag counts as passed only for the exact text "1". Any other value,
                // including empty, lets submission continue.
                if ((dsTemp.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString()=="1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_SUBMISSION_DATE_IS_OVER), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                if (dsTemp != null && ((dsTemp.Tables.Count > 0) && (dsTemp.Tables[0].Rows.Count > 0)))
                {
                    // No empty-string test is made here, so an empty or unparsable status becomes
                    // 0 rather than staying -1.
                    int.TryParse(dsTemp.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out tenderStatus);
                    int.TryParse(dsTemp.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out vendorStatus);
                }
                // Closed is tested before the switch so that it gets its own message instead of
                // falling to the default case.
                if (tenderStatus == (int)TenderStatus.Closed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_CAN_NOT_BE_ADDED_IN_TENDER_CLOSED_STATUS), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Only Published and Revised_Published reach the vendor and rate checks. Every
                // other status, including 0 or -1, is refused in the default case.
                switch (tenderStatus)
                {
                    case (int)TenderStatus.Published:
                    case (int)TenderStatus.Revised_Published:
                        if (!(vendorStatus == (int)BidVendorStatus.Invited || vendorStatus == (int)BidVendorStatus.Submitted || vendorStatus == (int)BidVendorStatus.Accepted))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_INVITED_STATUS_SUBMIT), "", -1, -1, "", 1);
                            return eReturnCode;
                        }
                        // An item counts as unpriced when RATE is DBNull or equals zero. The null
                        // test runs first, so Field<decimal> is never asked to read a null.
                        // Example: for rates 12.5, null and 0, the list holds the second and third
                        // items.
                        var materialDesc = dsTemp.Tables[1].AsEnumerable().Where(x => x.IsNull("RATE")||x.Field<decimal>("RATE")==0).Select(x => new { id = x.Field<int>("BOQ_ITEM_ID"), desc = x.Field<string>("BOQ_ITEM_DESCRIPTION") }).ToList();
                        iTemp = materialDesc.Count;
                        if (iTemp > 0)
                        {
                            // One message is added per unpriced item, carrying the item's id and
                            // description, so all gaps are reported at once rather than only the
                            // first.
                            for (int i = 0; i < iTemp; i++)
                            {
                                moBaton.Messages.Add(
                                            CMsgManager.GetMessage(
                                                Modules.TenderBid,
                                                (int)Tender_Messages.TenderBid_RateNotUpdated),
                                            "Bid details error",
                                            (int)Tender_Messages.TenderBid_RateNotUpdated,
                                            materialDesc[i].id,
                                            materialDesc[i].desc,
                                            1
                                        );
                            }
                            materialDesc = null;
                            return eReturnCode;
                        }
                        // Success is reached only in the Published and Revised_Published case with
                        // an eligible vendor and no unpriced items.
                        eReturnCode = ReturnCode.Success;
                        break;

                    // Covers every tender status other than the two published ones; Closed has
                    // already been handled above.
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Tender_Messages.Rx_BID_PUBLISHED_STATUS_SUBMIT), "", -1, -1, "", 1);
                        return eReturnCode;
                }
            }
            catch (Exception ex)
            {
                List<string> strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TenderBid, (int)Messages.ErrorOccured, strParams), "", -1, -1, "", 1);
                eReturnCode = ReturnCode.ExceptionOccured;
            }
            finally
            {
                // This runs on every early return as well, so each Enter diagnosis is paired with
                // an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDbManager = null;
                dsTemp = null;

            }
            return eReturnCode;
        }
    }
}
