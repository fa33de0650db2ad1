/*
 * Validates and inserts line items for an existing cost change order. CreateChangeOrderItem is the
 * public entry point. It first calls ValidateCreateChangeOrderItem, which reads the change order's
 * type and order ID from the database, maps the input contract onto the table built by
 * GetSchemaManageChangeOrder, and passes that table to ValidateChangeOrderItem for per-row checks.
 * Only when validation returns GSS_OK does the entry point build one SQL statement per detail,
 * execute them together and log the operation. The three validate and create methods start with
 * GSS_ERR, report failures by adding a message to moBaton.Messages, and turn any exception into a
 * message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Gathers what the row checks need for an insert: the change order's type and order ID
        /// come from the database, and the items come from the input mapped to a DataTable. Returns
        /// GSS_OK only when ValidateChangeOrderItem does. Every other path leaves GSS_ERR and a
        /// message on moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateChangeOrderItem(Wrench_DataContract.Cost.ChangeOrder oCreateChangeOrder
                                                                )
        {
            // Default result. Only the last line of the try changes it, so early returns and
            // exceptions all report GSS_ERR.
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.GSS_ERR;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> lstrParamValue = new List<string>();
            List<string> lstSQLs = null;
            List<string> lstrObjectDtl = null;
            string strError = string.Empty;
            DataSet dsDSQL = null;
            DataSet dsDSQLValidChangeOrderItem = null;
            int iChangeOrderType = -1;
            int iOrderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);
                oDBMgr = new CDBManager(ref moBaton);
                // The header is required here because its CHANGE_ORDER_ID keys both lookups.
                // CreateChangeOrderItem checks only the detail list before calling in.
                if (oCreateChangeOrder == null || oCreateChangeOrder.changeOrderHeader == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_NULL_REFERENCE, null));
                    return enRetCode;
                }
                lstrParamValue = new List<string>();

                //*********** get PARENT_OBJECT_TYPE, PARENT_OBJECT_ID of changeOrderId
                lstrObjectDtl = new List<string>();
                // One parameter list serves both queries, so both are keyed by the same change
                // order ID.
                lstrParamValue.Add(oCreateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());
                lstrObjectDtl.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_CHANGE_ORDER_HDR_PARENT_INFO_BY_ID, lstrParamValue));

                lstrObjectDtl.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_CHANGE_ORDER_TYPE_BY_ID, lstrParamValue));

                dsDSQL = new DataSet();
                // Both statements go into one GetData call. The code expects one table per
                // statement, in the order added: the first statement's result in Tables[0] and the
                // second's in Tables[1].
                dsDSQL = oDBMgr.GetData(lstrObjectDtl, bDistinct: false);

                // Only the first table must have a row. A missing second table is handled by the
                // else branch below.
                if (dsDSQL == null || dsDSQL.Tables.Count < 1 || dsDSQL.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_CHANGE_ORDER_HEADER_DOES_NOT_EXIST, null));
                    return enRetCode;
                }

                // TryParse sets iChangeOrderType to 0 when the value won't parse, so a bad value
                // does not stay at -1 and does not trip the iChangeOrderType < 0 check in
                // ValidateChangeOrderItem.
                int.TryParse(dsDSQL.Tables[0].Rows[0]["CHANGE_ORDER_TYPE"].ToString(), out iChangeOrderType);
                if (dsDSQL.Tables.Count > 1 && dsDSQL.Tables[1].Rows.Count > 0)
                {
                    // A value that won't parse also leaves 0 here, which has the same effect as
                    // the else branch.
                    int.TryParse(dsDSQL.Tables[1].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                }
                else
                {
                    // No type row leaves the order ID at 0: ValidateChangeOrderItem takes the first item's.
                    iOrderID = 0;
                }

                dsDSQLValidChangeOrderItem = new DataSet();
                // The schema set is passed into MakeDataSet, and its result replaces the set.
                // Tables[0] of that result is the table that gets validated.
                dsDSQLValidChangeOrderItem = GetSchemaManageChangeOrder();

                //Convert oCreateChangeOrder to Dataset
                dsDSQLValidChangeOrderItem = new DataSetMapper().MakeDataSet<Wrench_DataContract.Cost.ChangeOrder>(oCreateChangeOrder, dsDSQLValidChangeOrderItem);

                // Passing Enm_INSERT_COST_CHANGE_ORDER turns on the duplicate and
                // referenced-request checks in ValidateChangeOrderItem.
                if (ValidateChangeOrderItem(oCreateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value, iOrderID, iChangeOrderType, (int)CEnumerator.Cost.Operations.Enm_INSERT_COST_CHANGE_ORDER, dsDSQLValidChangeOrderItem.Tables[0]) == CEnumerator.ReturnCode.GSS_ERR)
                {
                    return enRetCode;
                }
                enRetCode = CEnumerator.ReturnCode.GSS_OK;
            }
            catch (Exception oException)
            {
                // Any exception becomes a general failure message carrying the exception text, and
                // the result stays GSS_ERR.
                lstrParamValue = new List<string>();
                lstrParamValue.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, (int)CEnumerator.ErrorMessage.Module_Start_Failure, lstrParamValue));
            }
            finally
            {
                // TraceOut runs on every exit, including the early returns inside try, pairing
                // with the TraceIn above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                oDiagnostics = null;
                oDBMgr = null;
                lstrParamValue = null;
                oDBMgr = null; lstSQLs = null; lstrParamValue = null; lstrObjectDtl = null;
                dsDSQL = null; dsDSQLValidChangeOrderItem = null;
            }
            return enRetCode;
        }



        
        /// <summary>
        /// Public entry point that validates the change order's items and then inserts them as one
        /// batch. On success each detail in the input carries its new CHANGE_ORDER_DTL_ID, so the
        /// caller gets the IDs back through the same object. Returns GSS_ERR when validation, the
        /// batch execution or the reference-number lookup fails.
        /// </summary>
        public CEnumerator.ReturnCode CreateChangeOrderItem(Wrench_DataContract.Cost.ChangeOrder oCreateChangeOrder)
        {
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.GSS_ERR;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> lstrParamValue = new List<string>();
            List<string> lstSQLs = null;
            string strChangeOrderID = string.Empty;
            DataSet dsDSQL = null;
            int iChangeOrderItemId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);
                oDBMgr = new CDBManager(ref moBaton);
                // Only the detail list is checked here. A null header is caught by
                // ValidateCreateChangeOrderItem, which runs before any header field is read in
                // this method.
                if (oCreateChangeOrder == null || oCreateChangeOrder.changeOrderDetail == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, (int)CEnumerator.Cost.ErrorMsg.Enm_NULL_REFERENCE, null));
                    return enRetCode;
                }

                // Validation runs before any ID is requested or statement built, so a rejected
                // request draws no IDs and writes nothing.
                if (ValidateCreateChangeOrderItem(oCreateChangeOrder) == CEnumerator.ReturnCode.GSS_ERR)
                {
                    return enRetCode;
                }
                lstSQLs = new List<string>();

                if (oCreateChangeOrder.changeOrderDetail.Count > 0)
                {
                    // Each detail gets a fresh parameter set and its own statement. Statements are
                    // only collected here and are executed together after the loop.
                    for (int i = 0; i < oCreateChangeOrder.changeOrderDetail.Count; i++)
                    {
                        dsDSQL = new DataSet();
                        // One ID is requested per detail (count 1), before the statement that uses
                        // it is built.
                        iChangeOrderItemId = GetNextId(CEnumerator.Cost.Identifiers.Enm_COST_CHANGE_ORDER_DTL_ID, 1);
                        CSQLManager.MakeParm(ref dsDSQL, "CHANGE_ORDER_DTL_ID", CEnumerator.DBManager.DataTypes.enmInt, iChangeOrderItemId.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        // The header ID is the same on every row, tying each new item to the
                        // change order validated above.
                        CSQLManager.MakeParm(ref dsDSQL, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.enmInt, oCreateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        CSQLManager.MakeParm(ref dsDSQL, "OBJECT_ID", CEnumerator.DBManager.DataTypes.enmInt, oCreateChangeOrder.changeOrderDetail[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        CSQLManager.MakeParm(ref dsDSQL, "QUANTITY", CEnumerator.DBManager.DataTypes.enmFloat, oCreateChangeOrder.changeOrderDetail[i].QUANTITY.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        CSQLManager.MakeParm(ref dsDSQL, "RATE", CEnumerator.DBManager.DataTypes.enmFloat, oCreateChangeOrder.changeOrderDetail[i].RATE.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        CSQLManager.MakeParm(ref dsDSQL, "AMOUNT", CEnumerator.DBManager.DataTypes.enmFloat, oCreateChangeOrder.changeOrderDetail[i].AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        CSQLManager.MakeParm(ref dsDSQL, "CHANGE_ORDER_DTL_REMARKS", CEnumerator.DBManager.DataTypes.enmVarChar, oCreateChangeOrder.changeOrderDetail[i].CHANGE_ORDER_DTL_REMARKS, CEnumerator.DBManager.DBOperators.enmEqual);
                        // The referenced change request detail column is set only when the input
                        // has one, so items without a reference leave it out of their statement.
                        if (oCreateChangeOrder.changeOrderDetail[i].REFERED_CHANGE_REQUEST_DTL_ID != null)
                        {
                            CSQLManager.MakeParm(ref dsDSQL, "REFERED_CHANGE_REQUEST_DTL_ID", CEnumerator.DBManager.DataTypes.enmInt, oCreateChangeOrder.changeOrderDetail[i].REFERED_CHANGE_REQUEST_DTL_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                        }
                        // The table name and parameter set together produce the statement. dsDSQL
                        // is rebuilt for each detail, so parameters from one item never reach the
                        // next.
                        lstSQLs.Add(CSQLManager.GetSQL("COST_CHANGE_ORDER_DTL", dsDSQL));
                        //IMP** update the order dtl id in the input object which will be given as output of the API.
                        oCreateChangeOrder.changeOrderDetail[i].CHANGE_ORDER_DTL_ID = iChangeOrderItemId;
                    }

                    // All collected statements are executed in a single call after the loop. If
                    // that fails the method returns GSS_ERR, but the input details already hold
                    // the IDs assigned in the loop.
                    if (oDBMgr.ExecuteSQL(lstSQLs) == CEnumerator.ReturnCode.GSS_ERR)
                    {
                        return enRetCode;
                    }
                }


                // The reference number is read after the insert only to word the log entry.
                dsDSQL = new DataSet();
                CSQLManager.MakeParm(ref dsDSQL, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.enmInt, oCreateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.enmEqual);
                // If the reference number can't be read, the header-missing message is added and
                // GSS_ERR is returned.
                if (oDBMgr.GetFieldValue("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ref strChangeOrderID, dsDSQL) == CEnumerator.ReturnCode.GSS_ERR)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_CHANGE_ORDER_HEADER_DOES_NOT_EXIST, null));
                    return enRetCode;
                }
                // The log entry is keyed by the change order ID and carries the reference number
                // in its text.
                LogOperation(CEnumerator.Cost.Operations.Enm_INSERT_COST_CHANGE_ORDER_ITEM, oCreateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value, "Change order item created for change order " + strChangeOrderID);

                // With an empty detail list no statements run, but this point is still reached if
                // validation passed.
                enRetCode = CEnumerator.ReturnCode.GSS_OK;
            }
            catch (Exception oException)
            {
                lstrParamValue = new List<string>();
                lstrParamValue.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, (int)CEnumerator.ErrorMessage.Module_Start_Failure, lstrParamValue));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                oDiagnostics = null;
                oDBMgr = null;
                dsDSQL = null;
                lstrParamValue = null;
                oDBMgr = null; lstSQLs = null; strChangeOrderID = string.Empty; lstrParamValue = null;
            }

            return enRetCode;
        }

        /// <summary>
        /// Checks each item row against the change order for the given operation and returns GSS_OK
        /// only if every row passes. The first failing row adds one message and stops the check.
        /// iOrderID is the order the items must belong to. When it is below 1, the first typed
        /// item's order is adopted and each later row is compared with it.
        /// </summary>
        private CEnumerator.ReturnCode ValidateChangeOrderItem(int iChangeOrderId, int iOrderID, int iChangeOrderType, int iOperation, DataTable oDtItemDetails)
        {
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.GSS_ERR;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> lstrObjectDtl = null;
            string strSQL = string.Empty;
            DataRow[] row = null;
            DataSet dsDSQL = null, dsDetail = null, dsChangeOrderIds = null, dsRequestParentOrderId = null;
            int iParentOrderIdCheck = -1;
            int iReferedRequestDtl = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);
                oDBMgr = new CDBManager(ref moBaton);
                //If no record are in data table
                if (oDtItemDetails == null || oDtItemDetails.Rows.Count < 1 || iChangeOrderType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_NULL_REFERENCE, null));
                    return enRetCode;
                }

                lstrObjectDtl = new List<string>();
                lstrObjectDtl.Add(iChangeOrderId.ToString());
                // This result, keyed by the change order ID, is kept in dsDSQL. The loop uses it
                // as the set of existing rows whose OBJECT_ID is compared for duplicates.
                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_CHANGE_ORDER_TYPE_BY_ID, lstrObjectDtl);

                dsDSQL = new DataSet();
                dsDSQL = oDBMgr.GetData(strSQL, bDistinct: false);

                for (int i = 0; i < oDtItemDetails.Rows.Count; i++)
                {
                    // iOrderID keeps the change order's project (or, where it has none, the first item's).
                    iParentOrderIdCheck = -1;
                    // Both check values are reset for each row, so one row's lookups never carry
                    // over to the next.
                    iReferedRequestDtl = -1;

                    // Pay-item and additional types each look up the order that owns the item's
                    // OBJECT_ID in their own source. For any other type iParentOrderIdCheck stays
                    // -1, so the row passes the order check below only if iOrderID is also -1.
                    if (iChangeOrderType == (int)CEnumerator.Cost.ChangeOrderType.Enm_CO_TYPE_PAY_ITEM)
                    {
                        lstrObjectDtl = new List<string>();
                        lstrObjectDtl.Add(oDtItemDetails.Rows[i]["OBJECT_ID"].ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_COST_PAY_ITEM_ORDER_ID_BY_ID_MANAGE_CALC_QTY, lstrObjectDtl);
                        dsRequestParentOrderId = new DataSet();
                        dsRequestParentOrderId = oDBMgr.GetData(strSQL, bDistinct: false);

                        // An item with no owning order is rejected before its figures are checked.
                        if (dsRequestParentOrderId == null || dsRequestParentOrderId.Tables.Count < 1 || dsRequestParentOrderId.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_PAY_ITEM_ORDER_ID_DOES_NOT_EXIST, null));
                            return enRetCode;
                        }

                        // Example: called with iOrderID 0, the first item belongs to order 42, so
                        // iOrderID becomes 42. A second item belonging to order 43 then fails the
                        // order comparison. The parameter is a local copy, so the caller's value
                        // is unchanged.
                        if (iOrderID < 1)
                        {
                            int.TryParse(dsRequestParentOrderId.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                        }
                        // The same ORDER_ID, parsed separately, is the value this row is compared
                        // with.
                        int.TryParse(dsRequestParentOrderId.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iParentOrderIdCheck);
                    }
                    else if (iChangeOrderType == (int)CEnumerator.Cost.ChangeOrderType.Enm_CO_TYPE_ADDITIONAL)
                    {
                        lstrObjectDtl = new List<string>();
                        lstrObjectDtl.Add(oDtItemDetails.Rows[i]["OBJECT_ID"].ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_COST_TENDER_ADD_ITEM_ORDER_ID_BY_ID, lstrObjectDtl);
                        dsRequestParentOrderId = new DataSet();
                        dsRequestParentOrderId = oDBMgr.GetData(strSQL, bDistinct: false);

                        if (dsRequestParentOrderId == null || dsRequestParentOrderId.Tables.Count < 1 || dsRequestParentOrderId.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_ADD_ORDER_ID_DOES_NOT_EXIST, null));
                            return enRetCode;
                        }

                        // Same adoption rule as the pay-item branch, applied to additional items.
                        if (iOrderID < 1)
                        {
                            int.TryParse(dsRequestParentOrderId.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                        }
                        int.TryParse(dsRequestParentOrderId.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iParentOrderIdCheck);
                    }

                    //Validate Quantity Taken for row, if not given
                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["QUANTITY"]))
                    {
                        // Quantity, rate and amount are checked in that order, so a row missing
                        // several of them reports only the first.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_NO_QUANTITY_FOR_ITEM, null));
                        return enRetCode;
                    }

                    //Validate Rate Taken for row, if not given
                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["RATE"]))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_NO_RATE_FOR_ITEM, null));
                        return enRetCode;
                    }

                    //Validate Amount Taken for row, if not given
                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["AMOUNT"]))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_NO_AMOUNT_FOR_ITEM, null));
                        return enRetCode;
                    }
                    //Validate Duplication condition specfically for Create Change order Item. - Manage Change order Item.
                    //Validate the Object Id
                    if (iOrderID != iParentOrderIdCheck)
                    {
                        // Every row must belong to the same order as iOrderID. A mismatch stops
                        // validation at this row.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_INVALID_CHANGE_ORDER_ITEM_DETAIL, null));
                        return enRetCode;
                    }
                    // The duplicate and reference checks run only for this insert operation. Other
                    // operations stop after the order check.
                    if (iOperation == (int)CEnumerator.Cost.Operations.Enm_INSERT_COST_CHANGE_ORDER)
                    {
                        //Vailidate ID validation - duplication validation restricted for same request ID - cannot request multiple 
                        row = oDtItemDetails.Select("OBJECT_ID = " + oDtItemDetails.Rows[i]["OBJECT_ID"]);
                        // The row matches itself, so more than one match means the same OBJECT_ID
                        // appears again in the input. For example, OBJECT_IDs 5, 7, 5 give two
                        // matches for the first row, which fails there.
                        if (row != null && row.Length > 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_DUPLICATE_CHANGE_ORDER_ITEM, null));
                            return enRetCode;
                        }

                        //Vailidate ID validation with the dataset from the client - duplication validation restricted for same request ID - cannot request multiple 
                        if (dsDSQL != null && dsDSQL.Tables.Count > 0 && dsDSQL.Tables[0].Rows.Count > 0)
                        {
                            // Here any single match counts, because these rows come from the
                            // change order data fetched before the loop, not from the input table.
                            row = dsDSQL.Tables[0].Select("OBJECT_ID = " + oDtItemDetails.Rows[i]["OBJECT_ID"]);
                            if (row != null && row.Length > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_DUPLICATE_CHANGE_ORDER_ITEM, null));
                                return enRetCode;
                            }
                        }

                        //Validate referenced id its exists if it has valid values
                        int.TryParse(oDtItemDetails.Rows[i]["REFERED_CHANGE_REQUEST_DTL_ID"].ToString(), out iReferedRequestDtl);

                        // TryParse yields 0 for an empty or null cell, so items without a
                        // reference skip these lookups.
                        if (iReferedRequestDtl > 0)
                        {
                            // In either typed branch the list still holds the item's OBJECT_ID, so
                            // this query receives two values: the OBJECT_ID, then the referenced
                            // request detail ID.
                            lstrObjectDtl.Add(iReferedRequestDtl.ToString());
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.Cost.SQL.Enm_GET_COST_PARENT_ORDER_ID_BY_SEVERAL_ID, lstrObjectDtl);

                            dsDSQL = new DataSet();
                            // The lookup result replaces the earlier owning-order set. No row
                            // means the referenced ID is rejected.
                            dsRequestParentOrderId = oDBMgr.GetData(strSQL, bDistinct: false);

                            if (dsRequestParentOrderId == null || dsRequestParentOrderId.Tables.Count < 1 || dsRequestParentOrderId.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_INVALID_CHANGE_REQUEST_DTL_ID, null));
                                return enRetCode;
                            }

                            //Validate change order and refered change request are of the same change_order_type
                            if (iChangeOrderType != (int)dsRequestParentOrderId.Tables[0].Rows[0]["CHANGE_REQUEST_TYPE"])
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_REFERED_REQUEST_AND_ORDER_ARE_DIFF, null));
                                return enRetCode;
                            }

                            // Even when the types match, a referenced request of the addition type
                            // is rejected. The comparison is made on the integer's string form.
                            if (dsRequestParentOrderId.Tables[0].Rows[0]["CHANGE_REQUEST_TYPE"].ToString().Equals(((int)(CEnumerator.Cost.ChangeRequestType.Enm_CR_TYPE_ADDITION)).ToString()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, (int)CEnumerator.Cost.ErrorMsg.Enm_CHANGE_REQUEST_OF_ADD_TYPE_DOESNOT_HAVE_ORDER_ID, null));
                                return enRetCode;
                            }
                        }
                    }
                }

                // Reached only after every row passes all the checks that apply to it.
                enRetCode = CEnumerator.ReturnCode.GSS_OK;
            }
            catch (Exception oException)
            {
                // Exceptions, such as a missing column in a row lookup, become a general failure
                // message with the exception text.
                lstrObjectDtl = new List<string>();
                lstrObjectDtl.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, (int)CEnumerator.ErrorMessage.Module_Start_Failure, lstrObjectDtl));
            }
            finally
            {
                // TraceOut runs on every exit path, including early returns from inside the loop.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                oDiagnostics = null;
                oDBMgr = null;
                lstrObjectDtl = null;
                oDBMgr = null; lstrObjectDtl = null;
                row = null;
                dsDSQL = null;
                dsDetail = null;
                dsChangeOrderIds = null;
                dsRequestParentOrderId = null;
            }
            return enRetCode;
        }

        /// <summary>
        /// Builds the empty item table that the input contract is mapped onto before validation:
        /// one table named CHANGE_REQUEST_DET with eleven columns. Its column names include those
        /// ValidateChangeOrderItem reads from each row: OBJECT_ID, QUANTITY, RATE, AMOUNT and
        /// REFERED_CHANGE_REQUEST_DTL_ID.
        /// </summary>
        public DataSet GetSchemaManageChangeOrder()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsRetSchema = new DataSet();
            DataTable dtbl = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);
                CTools oTools = new CTools(ref moBaton);
                dtbl = new DataTable();
                dtbl.TableName = "CHANGE_REQUEST_DET";
                // Unlike the other columns, OPERATION_ID is added with two further false
                // arguments.
                oTools.AddInputDataColumn(ref dtbl, "OPERATION_ID", CEnumerator.DBManager.DataTypes.enmInt, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref dtbl, "CHANGE_ORDER_DTL_ID", CEnumerator.DBManager.DataTypes.enmInt, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "OBJECT_ID", CEnumerator.DBManager.DataTypes.enmInt, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "QUANTITY", CEnumerator.DBManager.DataTypes.enmFloat, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "RATE", CEnumerator.DBManager.DataTypes.enmFloat, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "AMOUNT", CEnumerator.DBManager.DataTypes.enmFloat, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "PROJECTED_RATE", CEnumerator.DBManager.DataTypes.enmFloat, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "PROJECTED_AMOUNT", CEnumerator.DBManager.DataTypes.enmFloat, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "CHANGE_ORDER_DTL_STATUS", CEnumerator.DBManager.DataTypes.enmInt, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "REFERED_CHANGE_REQUEST_DTL_ID", CEnumerator.DBManager.DataTypes.enmInt, true, false, null, null, null);
                oTools.AddInputDataColumn(ref dtbl, "CHANGE_ORDER_DTL_REMARKS", CEnumerator.DBManager.DataTypes.enmVarChar, true, false, null, null, null);
                // The table joins the set only after all columns are added, so an exception part
                // way through leaves the set with no tables.
                dsRetSchema.Tables.Add(dtbl);
            }
            catch (Exception Ex)
            {
                // Unlike the other methods, this one adds the raw exception text as the message.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                dtbl = null;
                oDiagnostics = null;
            }
            // The set is returned even after an exception, so callers get a set with no tables
            // rather than null.
            return dsRetSchema;
        }
    }
}
