/*
 * Adds three bid operations to CTender: checking whether a bid may be revised, revising it inside
 * a database transaction, and reading live bid session detail for a tender. ValidateReviseBid runs
 * ValidateDataReviseBid, loads the tender row for the bid id, and requires both the tender status
 * and the vendor status to be pending or current. ReviseBid calls ValidateReviseBid and reloads
 * the same row. It then queues delete statements and an update for the bid, runs them after
 * beginning a transaction on obzDB, and passes any bid details to ManageBidDetails; its finally
 * block commits or rolls back. Problems found here become messages on the shared moBaton, and
 * caught exceptions are turned into a message too.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
        /// Returns Success only when the bid passes ValidateDataReviseBid, its tender row exists
        /// and both status columns hold an allowed value. Every other path leaves enReturn at Err,
        /// and each failure found in this method adds one message to moBaton.
        /// </summary>
        public CEnumerator.ReturnCode ValidateReviseBid(Wrench_DataContract.Tender.Bid oBid)
        {
            CDiagnostics oDiag = default(CDiagnostics);
            oDiag = new CDiagnostics(ref moBaton);

            CDBManager obzDB = default(CDBManager);
            List<string> lsParms = default(List<string>);

            CTools oTools = default(CTools);

            oTools = new CTools(ref moBaton);

            List<System.String> lsTemp = default(List<System.String>);
            CEnumerator.ReturnCode enReturn = default(CEnumerator.ReturnCode);
            // Starts as Err so that every early return inside the try reports failure; only the
            // last step of the try sets Success.
            enReturn = CEnumerator.ReturnCode.Err;
            DataSet objTenderDS = default(DataSet);
            List<SQL> SQLs;
            // These stay -1 when a status column is blank, and the checks below then compare that
            // -1 against the allowed states.
            int TenderStatus = -1;
            int VendorStatus = -1;
            // Stays -1 when the header has no BID_ID, and the query is then run with "-1" as its
            // parameter. A null bidHeader throws on the access below and ends in the catch block.
            int intBidID = -1;
            try
            {
                oDiag.WrenchDiagnosis();
                obzDB = new CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);
                if ((oBid == null))
                {
                    // A null bid adds message 2 of the TENDER module and returns Err before any
                    // database object is used.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "");
                    return enReturn;
                }

                // A failure here returns Err without adding a message in this method.
                if (ValidateDataReviseBid(oBid) == CEnumerator.ReturnCode.Err)
                {
                    return enReturn;
                }

                if (oBid.bidHeader.BID_ID.HasValue)
                {
                    intBidID = oBid.bidHeader.BID_ID.Value;
                }

                // The bid id is the single parameter of GetTenderDetailForBid, and only the first
                // row of the first table is read from its result.
                lsParms = new List<string>();
                lsParms.Add(intBidID.ToString());
                SQLs = new List<SQL>();
                SQLs.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.GetTenderDetailForBid),
                    Parameter = lsParms

                });

                objTenderDS = new DataSet();
                objTenderDS = obzDB.GetData(SQLs);

                // A null result, a result with no tables, or an empty first table all count as not
                // found and report VENDOR_NOT_FOUND.
                if (objTenderDS == null || objTenderDS.Tables.Count == 0 || (objTenderDS != null && objTenderDS.Tables.Count > 0 && objTenderDS.Tables[0].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.VENDOR_NOT_FOUND), "");
                    return enReturn;
                }

                if (objTenderDS != null && objTenderDS.Tables.Count > 0 && objTenderDS.Tables[0].Rows.Count > 0)
                {

                    // Blank columns are skipped, so the variable keeps -1. Text that is present
                    // but not numeric makes int.TryParse set the out value to 0, not -1.
                    if (objTenderDS.Tables[0].Rows[0]["TENDER_STATUS"].ToString().Length > 0)
                    {
                        int.TryParse(objTenderDS.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out TenderStatus);
                    }
                    if (objTenderDS.Tables[0].Rows[0]["VENDOR_STATUS"].ToString().Length > 0)
                    {
                        int.TryParse(objTenderDS.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out VendorStatus);
                    }

                }

                // The tender must be in the pending or current display state. For example, a
                // TenderStatus of -1 from a blank column fails here with Tender_Not_Started.
                if (TenderStatus != (int)CEnumerator.TenderStatus.PendingTender_Disp && TenderStatus != (int)CEnumerator.TenderStatus.CurrentTender_Disp)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.Tender_Not_Started), "");
                    return enReturn;
                }

                // The vendor status on the tender must also be pending or current; otherwise the
                // revision is refused with Bid_Revise_Not_Allowed.
                if (VendorStatus != (int)CEnumerator.TenderVendorStatus.PendingTender_VEN && VendorStatus != (int)CEnumerator.TenderVendorStatus.CurrentTender_VEN)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.Bid_Revise_Not_Allowed), "");
                    return enReturn;
                }


                enReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception becomes an ExceptionOccured message carrying ex.Message, and
                // enReturn stays Err.
                lsTemp = new List<string>();
                lsTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.ExceptionOccured, lsTemp), "");
            }
            finally
            {
                // The end of the diagnosis is logged on every exit, including the early returns
                // inside the try, because finally runs for those as well.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                lsTemp = null;
                obzDB = null;
                lsParms = null;

                SQLs = null;
                objTenderDS = null;


            }

            return enReturn;
        }

        /// <summary>
        /// Queues DeleteBidHeaderPartial, DeleteBidVendorComm, DeleteBidHeaderOtherCharges,
        /// DeleteBidHeaderTC, DeleteBidHeaderCurrency, DeleteTenderBid and then S_UpdateTenderBid
        /// for the bid id. These run in one ExecuteSQL call inside a transaction, followed by
        /// ManageBidDetails, and the finally block commits or rolls back.
        /// </summary>
        public CEnumerator.ReturnCode ReviseBid(Wrench_DataContract.Tender.Bid oBid)
        {
            CEnumerator.ReturnCode enReturn = default(CEnumerator.ReturnCode);
            enReturn = CEnumerator.ReturnCode.Err;

            CDiagnostics oDiag = default(CDiagnostics);
            oDiag = new CDiagnostics(ref moBaton);

            CDBManager obzDB = default(CDBManager);
            // Records whether Begin succeeded. The finally block commits or rolls back only when
            // this is Success, so a failure before Begin touches no transaction.
            CEnumerator.ReturnCode enumTransReurn = default(CEnumerator.ReturnCode);
            List<System.String> lsTemp = default(List<System.String>);
            List<System.String> SQLS = default(List<System.String>);


            CTools oTools = null;

            int intBidID = -1;
            DataSet SQLParms = default(DataSet);
            DataSet objTenderDS = default(DataSet);
            List<System.String> lsParms = default(List<System.String>);

            string strQuery = string.Empty;
            string strWhere = string.Empty;

            List<SQL> SQLs;

            int TenderHeaderID = -1;
            int TenderID = -1;
            int OriginID = -1;
            // Stays -1 when TENDER_INT_REV_NO is null, and in that case the column is also left
            // out of the update's parameters below.
            int intRevisionNumber = -1;


            try
            {
                oDiag.WrenchDiagnosis();
                obzDB = new CDBManager(ref moBaton);

                oTools = new CTools(ref moBaton);

                if ((oBid == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "");
                    return enReturn;
                }

                // ValidateReviseBid repeats the null check and runs its own GetTenderDetailForBid
                // query, so the tender row is read twice for each revise.
                if (ValidateReviseBid(oBid) == CEnumerator.ReturnCode.Err)
                {
                    return enReturn;
                }

                if (oBid.bidHeader.BID_ID.HasValue)
                {
                    intBidID = oBid.bidHeader.BID_ID.Value;
                }
                if (oBid.bidHeader.TENDER_INT_REV_NO.HasValue)
                {
                    intRevisionNumber = oBid.bidHeader.TENDER_INT_REV_NO.Value;
                }

                lsParms = new List<string>();
                lsParms.Add(intBidID.ToString());
                SQLs = new List<SQL>();
                SQLs.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.GetTenderDetailForBid),
                    Parameter = lsParms

                });

                objTenderDS = new DataSet();
                objTenderDS = obzDB.GetData(SQLs);

                // A missing row reports VENDOR_NOT_FOUND and returns before any statement is built
                // or any transaction begun.
                if (objTenderDS != null && objTenderDS.Tables.Count > 0 && objTenderDS.Tables[0].Rows.Count > 0)
                {

                    objTenderDS.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    int.TryParse(objTenderDS.Tables[0].Rows[0]["TENDER_ID"].ToString(), out TenderID);
                    int.TryParse(objTenderDS.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out OriginID);

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.VENDOR_NOT_FOUND), "");
                    return enReturn;

                }

                // Each GetSQL call below gets a fresh one-element list holding the bid id and
                // returns finished SQL text. The reads above instead use SQL objects that pair a
                // query with its parameters.
                SQLS = new List<String>();


                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteBidHeaderPartial, lsParms));

                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteBidVendorComm, lsParms));

                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteBidHeaderOtherCharges, lsParms));

                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteBidHeaderTC, lsParms));

                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteBidHeaderCurrency, lsParms));


                // Nothing has run yet; the statements only execute together at ExecuteSQL. If
                // Begin fails, enumTransReurn is Err, so the finally block neither commits nor
                // rolls back.
                enumTransReurn = obzDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (enumTransReurn == CEnumerator.ReturnCode.Err)
                {
                    return enReturn;
                }

                lsParms = new List<String>();
                lsParms.Add(intBidID.ToString());
                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.DeleteTenderBid, lsParms));

                SQLParms = new DataSet();

                // Each MakeParm call adds a name, type, value and operator to SQLParms.
                // GetSetStatement then builds strQuery from those entries and the client time
                // zone, and strQuery becomes the first parameter of S_UpdateTenderBid, with the
                // bid id second.
                if (oBid.bidHeader.TENDER_INT_REV_NO != null)
                {
                    CSQLManager.MakeParm(ref SQLParms, "TENDER_INT_REV_NO", CEnumerator.DBManager.DataTypes.number, intRevisionNumber.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                // The editor is the current user id from moBaton, and the edit time is the value
                // returned by oTools.GetDate().
                CSQLManager.MakeParm(ref SQLParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref SQLParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.datetime, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);

                strQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, SQLParms);

                lsParms = new List<System.String>();
                lsParms.Add(strQuery);
                lsParms.Add(intBidID.ToString());

                SQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.S_UpdateTenderBid, lsParms));



                // The queued statements run in the order they were added: the five header deletes,
                // then DeleteTenderBid, then S_UpdateTenderBid. An Err here returns with enReturn
                // still Err, so the finally block rolls the transaction back.
                if (obzDB.ExecuteSQL(SQLS) == CEnumerator.ReturnCode.Err)
                {
                    return enReturn;
                }

                // Details are handled after the batch and before the transaction is closed. A null
                // or empty list skips ManageBidDetails, and an Err from it also leads to a
                // rollback.
                if (oBid.bidDetails != null)
                {
                    if (oBid.bidDetails.Count > 0)
                    {
                        if (ManageBidDetails(oBid) == CEnumerator.ReturnCode.Err)
                        {
                            return enReturn;
                        }
                    }
                }

                enReturn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                lsTemp = new List<string>();
                lsTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.TenderError.ExceptionOccured, lsTemp), "");
            }
            finally
            {

                // Commit happens only when the method reached Success and Begin had succeeded.
                // Success_RF is accepted as well, although nothing in this method sets it.
                if (enReturn == CEnumerator.ReturnCode.Success || enReturn == CEnumerator.ReturnCode.Success_RF)
                {
                    if (enumTransReurn == CEnumerator.ReturnCode.Success)
                    {
                        // Resetting enumTransReurn before the call marks the transaction as closed
                        // whether or not the commit succeeds.
                        enumTransReurn = CEnumerator.ReturnCode.Err;
                        // A failed commit is logged and turns the result into Err, so this method
                        // never returns Success for a commit that failed.
                        if (obzDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ReviseBid" + "\t" + " Transaction Commit Failed");
                            enReturn = CEnumerator.ReturnCode.Err;
                        }
                    }

                }
                else
                {
                    // Any result other than success, including one left by the catch block, rolls
                    // back a transaction that was begun. A failed rollback is logged and the
                    // result stays Err.
                    if (enumTransReurn == CEnumerator.ReturnCode.Success)
                    {
                        enumTransReurn = CEnumerator.ReturnCode.Err;
                        if (obzDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ReviseBid" + "\t" + " Transaction Rollback Failed");
                            enReturn = CEnumerator.ReturnCode.Err;
                        }
                    }
                }


                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                obzDB = null;

                oTools = null;
                lsTemp = null;
                SQLS = null;
                objTenderDS = null;
                lsParms = null;
                SQLs = null;
                SQLParms = null;


            }


            return enReturn;

        }

        /// <summary>
        /// Reads TENDER_ID from the request and, when it is a long of at least 1, runs
        /// GetLiveBidSessionDetail under the key LIVE_BID_SESSTION_DETAIL. ProcessStatus is set to
        /// -1 on bad input and to 1 after the read.
        /// </summary>
        public DataResponse GetLiveBidSessionDetail(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDiag = default(CDiagnostics);
            oDiag = new CDiagnostics(ref moBaton);

            List<System.String> lsTemp = default(List<System.String>);
            List<string> Parameter = default(List<string>);
            Dictionary<string, string> SQLs = default(Dictionary<string, string>);
            DataResponse oDataResponse = new DataResponse();
            string strQuery = string.Empty;
            CTools oTools = default(CTools);
            oTools = new CTools(ref moBaton);
            long Tender_ID = -1;

            try
            {
                oDiag.WrenchDiagnosis();
                if ((oDataRequest == null) || (oDataRequest.objectProperties == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjCommon.ReceiveError), "");
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Scans every property. The name match ignores case through ToUpper, so
                // "tender_id" also matches, and if TENDER_ID appears more than once the last long
                // value wins. A value of another type, for example an int 5, fails the is long
                // test and is ignored.
                for (int j = 0; j < oDataRequest.objectProperties.Count; j++)
                {
                    if ((((oDataRequest.objectProperties[j].PROPERTY is string) && oDataRequest.objectProperties[j].PROPERTY.ToUpper() == "TENDER_ID") && (oDataRequest.objectProperties[j].PROPERTY_VALUE is long)))
                    {
                        Tender_ID = oDataRequest.objectProperties[j].PROPERTY_VALUE;
                    }
                }

                // A missing, non-long, zero or negative id lands here and returns the empty
                // DataResponse created at the start, with ProcessStatus -1.
                if (Tender_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjCommon.ReceiveError), "");
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                SQLs = new Dictionary<string, string>();

                CDBManager zObzDB = new CDBManager(ref moBaton);
                Parameter = new List<string>();
                Parameter.Add(Tender_ID.ToString());
                SQLs.Add("LIVE_BID_SESSTION_DETAIL", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Tender.GetLiveBidSessionDetail, Parameter));
                // The result of GetData replaces the empty response created at the start and is
                // what the method returns.
                oDataResponse = zObzDB.GetData(SQLs, false);


                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception ex)
            {
                // An exception adds an Exception message but leaves ProcessStatus unchanged, and
                // the response returned is whichever one was assigned last.
                lsTemp = new List<string>();
                lsTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjCommon.Exception, lsTemp), "");

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                lsTemp = null;
                Parameter = null;
                SQLs = null;


            }

            return oDataResponse;

        }





    }
}
