/*
 * Validates and creates a bid header for a tender on behalf of the calling vendor, with the shared
 * moBaton context carrying the user, time zone and the message list that every error is added to.
 * ValidateCreateBid first runs ValidateDataCreateBid, then sends one batch of three queries and
 * checks the submission deadline, the tender status for its category, the vendor status and, for
 * open tenders, whether a bid already exists. CreateBid calls ValidateCreateBid before reading
 * anything else, then either inserts a new TENDER_BID_HDR row or updates an existing single-squid
 * bid, writes the bid id back into oBid, and then hands oBid to ManageBidDetails and
 * ManageBidAttachments. On a rejection the methods return RC_DEFAULT_INITIAL_VALUE rather than
 * RC_NOK, so callers should compare against RC_OK. ValidateDataUpdateBid is a separate null and
 * input-data check for a Bid.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Wrench_DataContract.Tender;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using System.Data;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CTender
    {

        #region Bid

        /// <summary>
        /// Returns RC_OK only when every check passes; each rejection adds exactly one error
        /// message to moBaton.Messages and returns the untouched initial value. Its local defaults
        /// matter: iCategory starts at 1 and the statuses at -1, so empty columns leave those
        /// values in place.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateBid(Bid oBid)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode SResult = CEnumerator.ReturnCode.RC_DEFAULT_INITIAL_VALUE;
            List<string> lstFormat = null;
            List<string> lstPara = null;
            List<SQL> lstSQLs = null;
            DataSet ds = null;
            int iTenderId = -1;
            int iOriginId = -1;
            int iCategory = 1;
            int iTenderStatus = -1;

            int iVendorStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEG);
                oDBM = new CDBManager(ref moBaton);
                new CUtility(ref moBaton);

                // CreateBid also checks for null, but this method can be called on its own, so it
                // repeats the check before bidHeader is dereferenced.
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.NULL, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                if (ValidateDataCreateBid(oBid) != CEnumerator.ReturnCode.RC_OK) return SResult;

                // Missing ids stay -1 and are still sent as "-1" query parameters, so such a bid
                // would fail later on the record checks rather than here.
                if (oBid.bidHeader.TENDER_ID != null)
                    iTenderId = (int)oBid.bidHeader.TENDER_ID;

                if (oBid.bidHeader.ORIGIN_ID != null)
                    iOriginId = (int)oBid.bidHeader.ORIGIN_ID;

                // Each query gets a fresh list because the SQL object keeps a reference to it;
                // clearing and reusing one list would change the parameters of queries already
                // added to the batch.
                lstFormat = new List<string>();
                lstFormat.Add(iTenderId.ToString());

                lstSQLs = new List<SQL>();
                lstSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (long)CEnumerator.Tender.SQLs.LIST_TENDER_FORM_VENDOR),
                    Parameter = lstFormat,
                });

                // Parameter order differs between queries (origin then tender here, tender then
                // origin below) and has to match the placeholder order in each stored query text.
                lstFormat = new List<string>();
                lstFormat.Add(iOriginId.ToString());
                lstFormat.Add(iTenderId.ToString());
                lstSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (long)CEnumerator.Tender.SQLs.CHECK_VENDOR_TENDER_INVITED),
                    Parameter = lstFormat,
                });

                lstFormat = new List<string>();
                lstFormat.Add(iTenderId.ToString());
                lstFormat.Add(iOriginId.ToString());
                lstSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (long)CEnumerator.Tender.SQLs.VALIDATE_BID_CREATE),
                    Parameter = lstFormat,
                });

                ds = new DataSet();
                // The three queries come back as result tables in order: tender row, vendor
                // invitation row, existing bid rows.
                ds = oDBM.GetData(lstSQLs, false);

                // Rejects when there are no tables, the tender table is empty, or an invitation
                // table is present but empty; an empty third table is the normal case and is not
                // checked here.
                if (ds == null || ds.Tables.Count == 0 || (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count == 0) ||
                    (ds != null && ds.Tables.Count > 1 && ds.Tables[1].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.NO_RECORDS, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                // The flag is compared as the string "1", so a null column (empty string) or any
                // other value counts as still open.
                if (ds.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_SUBMISSION_DATE_PAST, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // The length check keeps the -1 default for a null column, since
                    // DBNull.ToString() is empty; a non-empty value that fails int.TryParse sets
                    // the status to 0 instead.
                    if (ds.Tables[0].Rows[0]["TENDER_STATUS"].ToString().Length > 0)
                        int.TryParse(ds.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);   //Bid submission per open tender

                    if (ds.Tables[0].Rows[0]["CATEGORY"].ToString().Length > 0)
                        int.TryParse(ds.Tables[0].Rows[0]["CATEGORY"].ToString(), out iCategory);
                }

                // Cancelled tenders are rejected before the category rules, whatever their
                // category.
                if (iTenderStatus == (int)CEnumerator.Tender.TenderStatuses.CANCELLED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_VENDOR_STATUS_IS_CANCELLED, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                // Open tenders accept ACTIVE or U_PENDING, single-squid tenders accept only
                // ACTIVE, and any other category skips this status check entirely.
                if (iCategory == (int)CEnumerator.Tender.Category.OPEN)
                {
                    if (iTenderStatus != (int)CEnumerator.Tender.TenderStatuses.ACTIVE &&
                        iTenderStatus != (int)CEnumerator.Tender.TenderStatuses.U_PENDING)              //Bid submission per open tender
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_VENDOR_STATUS_IS_ACTIVE, null, (int)CEnumerator.MessageLevel.ERROR));
                        return SResult;
                    }
                }
                else if (iCategory == (int)CEnumerator.Tender.Category.SINGLESQUID)
                {
                    if (iTenderStatus != (int)CEnumerator.Tender.TenderStatuses.ACTIVE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_VENDOR_STATUS_IS_COMPLETED, null, (int)CEnumerator.MessageLevel.ERROR));
                        return SResult;
                    }
                }

                // If the invitation table is missing or VENDOR_STATUS is empty, iVendorStatus
                // keeps -1 and is judged by that value in the next check.
                if (ds != null && ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0 && ds.Tables[1].Rows[0]["VENDOR_STATUS"].ToString().Length > 0)
                    int.TryParse(ds.Tables[1].Rows[0]["VENDOR_STATUS"].ToString(), out iVendorStatus);

                // Only vendors that are ACTIVE or BID_IN_PROGRESS may bid.
                if (iVendorStatus != (int)CEnumerator.Tender.VendorStatuses.ACTIVE && iVendorStatus != (int)CEnumerator.Tender.VendorStatuses.BID_IN_PROGRESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_VENDOR_INACTIVE, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                };

                // Rows in the third table mean the vendor already has a bid. Only open tenders
                // reject this here, because CreateBid updates an existing single-squid bid instead
                // of inserting another.
                if (ds != null && ds.Tables.Count > 2 && ds.Tables[2].Rows.Count > 0 && iCategory == (int)CEnumerator.Tender.Category.OPEN)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.BID_AVAILABLE, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                SResult = CEnumerator.ReturnCode.RC_OK;
            }
            catch (Exception e)
            {
                // The exception text becomes the message parameter; the finally block still runs
                // and the initial value is returned.
                lstPara = new List<string>();
                lstPara.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.ERROR, lstPara, (int)CEnumerator.MessageLevel.ERROR));
                return SResult;
            }
            finally
            {
                // Runs on every exit, including the early returns, so each BEG logged above is
                // paired with an END.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                lstPara = null;
                oDBM = null;
                lstFormat = null;
                lstSQLs = null;
                ds = null;
            }

            return SResult;
        }

        /// <summary>
        /// Persists the header for a bid that passes ValidateCreateBid and returns RC_OK,
        /// RC_PARTIAL_SUCCESS if details or attachments fail after the header is saved, or the
        /// initial value on any earlier failure. On success oBid.bidHeader.BID_ID holds the new or
        /// reused id.
        /// </summary>
        public CEnumerator.ReturnCode CreateBid(Bid oBid)
        {
            CEnumerator.ReturnCode SResult = CEnumerator.ReturnCode.RC_DEFAULT_INITIAL_VALUE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            List<string> lstPara = null, lstFormat = null;
            List<string> lstSQLs = null;
            CTools oTools = null;
            int iTenderId = -1;
            int iOriginId = -1;
            int iBidId = -1;
            int iTenderVendorId = -1;
            DataSet ds = null;
            DataSet Nds = null;
            List<SQL> lstDataSQLs = null;
            string strSetStatement = string.Empty;
            int iSessionId = -1, iCategory = -1, iIsBidExist = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEG);
                oDBM = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.NULL, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                // Validation runs before any id is drawn or any statement is built, so a rejected
                // bid has written nothing.
                if (ValidateCreateBid(oBid) != CEnumerator.ReturnCode.RC_OK) return SResult;

                if (oBid.bidHeader.TENDER_ID != null)
                    iTenderId = (int)oBid.bidHeader.TENDER_ID;

                if (oBid.bidHeader.ORIGIN_ID != null)
                    iOriginId = (int)oBid.bidHeader.ORIGIN_ID;

                lstFormat = new List<string>();
                lstDataSQLs = new List<SQL>();

                // Both queries below share this one list, since both take tender id then origin
                // id.
                lstFormat.Add(iTenderId.ToString());
                lstFormat.Add(iOriginId.ToString());

                lstDataSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.SQLs.GET_TENDER_INFO_AND_VENDOR_INFO),
                    Parameter = lstFormat,
                });

                lstDataSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.SQLs.CREATE_BID_EXISTS),
                    Parameter = lstFormat,
                });

                ds = new DataSet();
                ds = oDBM.GetData(lstDataSQLs, false);

                // Only the tender/vendor table must have rows; the bid-exists table may be empty
                // when no bid is on record.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.NO_RECORDS, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Unlike ValidateCreateBid there is no length guard here, so a null or
                    // non-numeric column becomes 0 instead of staying -1.
                    int.TryParse(ds.Tables[0].Rows[0]["TENDER_VENDOR_ID"].ToString(), out iTenderVendorId);
                    int.TryParse(ds.Tables[0].Rows[0]["SESSION_ID"].ToString(), out iSessionId);
                    int.TryParse(ds.Tables[0].Rows[0]["CATEGORY"].ToString(), out iCategory);
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    // BID_ID read here is kept only for the single-squid update path; the open and
                    // new-bid paths overwrite it with a freshly drawn id.
                    int.TryParse(ds.Tables[1].Rows[0]["IS_BID_EXIST"].ToString(), out iIsBidExist);
                    int.TryParse(ds.Tables[1].Rows[0]["BID_ID"].ToString(), out iBidId);
                }
                // If the category is neither OPEN nor SINGLESQUID, no statement is added,
                // ExecuteSQL receives an empty list and BID_ID gets whatever was read above, or
                // -1.
                lstSQLs = new List<string>();
                //Only open tender needs new bid creation.
                //Single squ need availability verification if not available we need to create the bid.
                if (iCategory == (int)CEnumerator.Tender.Category.OPEN)
                {
                    //Get next id.
                    iBidId = (int)GetNextId(CEnumerator.Tender.Identifiers.BID, 1);
                    
                    Nds = new DataSet();
                    // Each MakeParm adds one column value to Nds, and GetSQL below builds the
                    // TENDER_BID_HDR statement from those columns. A new bid always starts at
                    // internal revision "1".
                    CSQLManager.MakeParm(ref Nds, "BID_ID", CEnumerator.DBManager.DataTypes.NUMBER, iBidId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                    CSQLManager.MakeParm(ref Nds, "BID_INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.NOT_SET);
                    CSQLManager.MakeParm(ref Nds, "TENDER_VENDOR_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTenderVendorId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                    // The tender revision column is only included when the caller supplied it.
                    if (oBid.bidHeader.TENDER_INT_REV_NO != null)
                        CSQLManager.MakeParm(ref Nds, "TENDER_INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, oBid.bidHeader.TENDER_INT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                    CSQLManager.MakeParm(ref Nds, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                    // Created and last-edited times come from two separate GetDate calls at minute
                    // accuracy, so they normally match but may differ if the minute rolls over
                    // between them.
                    CSQLManager.MakeParm(ref Nds, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NOT_SET), CEnumerator.DBManager.DBOperators.NOT_SET);
                    CSQLManager.MakeParm(ref Nds, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                    CSQLManager.MakeParm(ref Nds, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NOT_SET), CEnumerator.DBManager.DBOperators.NOT_SET);
                    CSQLManager.MakeParm(ref Nds, "SESSION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                    lstSQLs.Add(CSQLManager.GetSQL("TENDER_BID_HDR", Nds));
                }
                else if (iCategory == (int)CEnumerator.Tender.Category.SINGLESQUID)
                {
                    // A reusable bid needs both the exists flag set to 1 and a positive id;
                    // otherwise a new header is created. In that case iBidId keeps the existing id
                    // so it is written back to oBid below.
                    if (iIsBidExist == 1 && iBidId > 0)   //Update existing bid for SSquid with availablility
                    {
                        lstFormat = new List<string>();
                        Nds = new DataSet();
                        CSQLManager.MakeParm(ref Nds, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NOT_SET), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "SESSION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                        // Only the editor, edit time and session are changed. The SET clause is
                        // built with the client time zone and passed as the first format value,
                        // followed by the bid id, to match the stored update query.
                        strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, Nds);
                        lstFormat.Add(strSetStatement);
                        lstFormat.Add(iBidId.ToString());

                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.SQLs.UPDATE_SSQUID_BID, lstFormat));
                    }
                    else    //Create New bid in situations 1) Availability not exist 2) Availability in existing tender vendor bid which was deleted
                    {
                        iBidId = (int)GetNextId(CEnumerator.Tender.Identifiers.BID, 1);
                        // Replaces the list built above; it is still empty at this point, so
                        // nothing queued is lost.
                        lstSQLs = new List<string>();
                        Nds = new DataSet();
                        CSQLManager.MakeParm(ref Nds, "BID_ID", CEnumerator.DBManager.DataTypes.NUMBER, iBidId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "BID_INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "TENDER_VENDOR_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTenderVendorId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                        if (oBid.bidHeader.TENDER_INT_REV_NO != null)
                            CSQLManager.MakeParm(ref Nds, "TENDER_INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, oBid.bidHeader.TENDER_INT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);

                        CSQLManager.MakeParm(ref Nds, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NOT_SET), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NOT_SET), CEnumerator.DBManager.DBOperators.NOT_SET);
                        CSQLManager.MakeParm(ref Nds, "SESSION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.NOT_SET);
                        lstSQLs.Add(CSQLManager.GetSQL("TENDER_BID_HDR", Nds));
                    }
                }

                // Only RC_NOK aborts here; on that path the header was not saved and BID_ID is not
                // written back.
                if (oDBM.ExecuteSQL(lstSQLs) == CEnumerator.ReturnCode.RC_NOK) return SResult;

                // Success is set before the child steps so that a failure in either one can lower
                // it to RC_PARTIAL_SUCCESS without undoing the saved header.
                SResult = CEnumerator.ReturnCode.RC_OK;
                // The id is written back before the detail and attachment calls, which receive
                // this same oBid.
                oBid.bidHeader.BID_ID = iBidId;

                if (oBid.bidDetails != null && oBid.bidDetails.Count > 0)
                {
                    // Details and attachments are handled independently; a failure in details does
                    // not stop the attachment step.
                    if (ManageBidDetails(oBid) != CEnumerator.ReturnCode.RC_OK)
                        SResult = CEnumerator.ReturnCode.RC_PARTIAL_SUCCESS;
                }

                if (oBid.bidAttachments != null && oBid.bidAttachments.Count > 0)
                {
                    if (ManageBidAttachments(oBid) != CEnumerator.ReturnCode.RC_OK)
                        SResult = CEnumerator.ReturnCode.RC_PARTIAL_SUCCESS;
                }

            }
            catch (Exception e)
            {
                // An exception after ExecuteSQL still returns the initial value, even though the
                // header may already be stored.
                lstPara = new List<string>();
                lstPara.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.ERROR, lstPara, (int)CEnumerator.MessageLevel.ERROR));
                return SResult;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBM = null;
                lstPara = null;
                lstSQLs = null;
                oTools = null;

                ds = null;
                lstFormat = null;
                Nds = null;
            }
            return SResult;
        }
        /// <summary>
        /// Returns RC_OK unless oBid is null, CUtility.ValidateInputData reports RC_NOK, or an
        /// exception occurs. A null bid returns the initial value, while an exception returns
        /// RC_NOK.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateBid(Bid oBid)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode SResult = CEnumerator.ReturnCode.RC_DEFAULT_INITIAL_VALUE;
            List<string> lstPara = null;
            CUtility oUtil = null;

            try
            {
                oUtil = new CUtility(ref moBaton);

                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.NULL, null, (int)CEnumerator.MessageLevel.ERROR));
                    return SResult;
                }

                // Only an explicit RC_NOK fails; any other return code from the validator lets the
                // bid through as RC_OK.
                if (oUtil.ValidateInputData<Bid>(oBid) == CEnumerator.ReturnCode.RC_NOK) return SResult;

                SResult = CEnumerator.ReturnCode.RC_OK;
            }
            catch (Exception e)
            {
                lstPara = new List<string>();
                lstPara.Add(e.Message);
                // Unlike the other handlers in this file, this one sets RC_NOK explicitly.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.Messages.ERROR, lstPara, (int)CEnumerator.MessageLevel.ERROR));
                SResult = CEnumerator.ReturnCode.RC_NOK;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                lstPara = null;
                oUtil = null;
            }

            return SResult;
        }
        #endregion
    }
}
