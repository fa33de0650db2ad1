/*
 * Updates or removes items of an existing cost change order and checks each request against the
 * stored order first. UpdateChangeOrderItem and RemoveChangeOrderItem both call
 * ValidateUpdateChangeOrderItem, then build one SQL statement per item and send them together in a
 * single ExecuteSQL call. After the writes they read the order's reference number and log the
 * operation. All three methods share the instance's moBaton for diagnostics, database access and
 * error messages, and report problems as messages on it rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using PelvaNix;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Class name                  : CCost
    /// Class description           :  Class(business logic) represents properties and methods used for controlling cost.
    /// </summary>
    public partial class CCost
    {
        /// <summary>        
        /// Method to validate the details provided for changing the change order item.
        /// </summary>
        /// <param name="oUpdateChangeOrderItem">Details to be updated on the change order item</param>
        /// <returns>Returns result of the operation</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateChangeOrderItem(Wrench_DataContract.Cost.ChangeOrder oUpdateChangeOrderItem)
        {
            // Start at -1, but int.TryParse below writes 0 into its out argument when a value
            // cannot be parsed, so an unreadable type or order id reaches the item check as 0.
            int changeOrderType = -1; 
            int orderId = -1; 
            DataSet changeRequestDS = null;
            DataSet inputDS = null;
            CDBManager oDBMgr = null;
            List<string> sqlLst = null;
            List<string> purPrm = null;
            CDiagnostics cCMDG = null;
            Wrench_Shared.CEnumerator.ReturnCode rtnCode = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN;

            try
            {
                cCMDG = new CDiagnostics(ref moBaton);
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceStart);

                oDBMgr = new CDBManager(ref moBaton);

                // A missing header is rejected here because its CHANGE_ORDER_ID is the key for
                // every query that follows.
                if (oUpdateChangeOrderItem == null || oUpdateChangeOrderItem.changeOrderHeader == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOST, 2), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);

                    // Every early exit returns UNKNOWN, never FAILED.
                    return rtnCode;
                }

                purPrm = new List<string>();
                sqlLst = new List<string>();

                // CHANGE_ORDER_ID is read through .Value; if it holds no value, the exception is
                // caught below and the method returns UNKNOWN with the exception text as a
                // message.
                purPrm.Add(oUpdateChangeOrderItem.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());
                                
                // Retrive SQL
                sqlLst.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZCOST, 35, purPrm));
                // The code reads table 0 as the item rows, keyed by CHANGE_ORDER_DTL_ID, and table
                // 1 as the row carrying CHANGE_ORDER_TYPE and ORDER_ID, so the two statements are
                // added in the order that indexing expects.
                sqlLst.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZCOST, 34, purPrm));
                changeRequestDS = new DataSet();

                changeRequestDS = oDBMgr.GetData(sqlLst, false);

                // A null result or a set with no tables means the stored order could not be read
                // at all.
                if ((changeRequestDS == null) || (changeRequestDS.Tables.Count < 1))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOST, 73), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }

                // Both tables must be present and table 1 must have a row; otherwise there is no
                // order type or order id to validate against.
                if ((changeRequestDS.Tables.Count > 1) && (changeRequestDS.Tables[1].Rows.Count > 0))
                {
                    int.TryParse(changeRequestDS.Tables[1].Rows[0]["CHANGE_ORDER_TYPE"].ToString(), out changeOrderType);
                    int.TryParse(changeRequestDS.Tables[1].Rows[0]["ORDER_ID"].ToString(), out orderId);
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOST, 73), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }

                // The schema fixes the table layout, and DataSetMapper then fills it from the
                // request, so table 0 holds one row per submitted item.
                inputDS = new DataSet();
                // Call Get Schema
                inputDS = GetSchemaManageChangeOrder();
                // populate the value for Dataset
                inputDS = new Wrench_Utilities.DataSetMapper().MakeDataSet(oUpdateChangeOrderItem, inputDS);

                // Both tables are keyed on CHANGE_ORDER_DTL_ID so that the merge can pair rows by
                // item id; assigning a key over duplicate or null ids throws, which ends in the
                // catch block and returns UNKNOWN.
                changeRequestDS.Tables[0].PrimaryKey = new DataColumn[] { changeRequestDS.Tables[0].Columns["CHANGE_ORDER_DTL_ID"] };
                inputDS.Tables[0].PrimaryKey = new DataColumn[] { inputDS.Tables[0].Columns["CHANGE_ORDER_DTL_ID"] };


                // By this point table 1 is known to have at least one row, so the merge always
                // runs.
                if (changeRequestDS.Tables.Count > 0 && changeRequestDS.Tables[1].Rows.Count > 0)
                {
                    //Merge oDataset [Table 0] with CostChangeOrder table
                    // An item keeps the values it gives; what it leaves out (its OBJECT_ID, a removed item's values) is the stored value.
                    MergeKeepingStoredValues(inputDS.Tables[0], changeRequestDS.Tables[0]);
                }


                // The merged table, not the raw request, is checked, so every item is judged
                // together with its stored values. Only FAILED stops the method here; any other
                // return value falls through to SUCCESS.
                if (ValidateChangeRequestItem(oUpdateChangeOrderItem.changeOrderHeader.CHANGE_ORDER_ID.Value, orderId, changeOrderType, 16, inputDS.Tables[0]) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                {
                    return rtnCode;
                }
                
                
                    rtnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;        
            }
            catch (Exception ex)
            {
                // The list is reused to carry the exception text as the message parameter; rtnCode
                // is left as UNKNOWN.
                sqlLst = new List<string>();

                sqlLst.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOMMON, 1, sqlLst), string.Empty, -1,
                    -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null,
                    Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
            }
            finally
            {
                // This runs on every exit, including the early returns inside the try, so each
                // TraceStart is matched by a TraceEnd.
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceEnd);
                cCMDG = null;
                oDBMgr = null;
                sqlLst = null;
                purPrm = null;
                changeRequestDS= null;
                inputDS = null;
            }
            return rtnCode;
        }

        /// <summary>
        /// Method to update details to a change order item. Change order header details along with list of change order detail objects are provided as input for updating details.
        /// </summary>
        /// <param name="oUpdateChangeOrder">Details of change order and their items to be updated</param>
        /// <returns>Result of the operation (SUCCESS, FAILED)</returns>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateChangeOrderItem(Wrench_DataContract.Cost.ChangeOrder oUpdateChangeOrder)
        {
            // Starts as FAILED, so every early return and the catch path report FAILED, even when
            // validation itself ended with UNKNOWN.
            Wrench_Shared.CEnumerator.ReturnCode rtnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;     //SUCCESS or FAILED;

            List<string> sqlLst = null;
            List<string> purPrm = null;

            string strSetStatement = string.Empty;                // update statement
            string strChangeOrderRefNo = string.Empty;

            CDiagnostics cCMDG = null;


            DataSet inputDS = null;
            CDBManager oDBMgr = null;
            try
            {
                cCMDG = new CDiagnostics(ref moBaton);
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceStart);
                oDBMgr = new CDBManager(ref moBaton);

                // This repeats the validation's null check but uses the BIZCOMMON message, so the
                // caller gets a message from this method's own module set.
                if (oUpdateChangeOrder == null || oUpdateChangeOrder.changeOrderHeader == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOMMON, 2), string.Empty, -1, 
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }

                // The validation returns UNKNOWN on its own failures and SUCCESS only when the request passes.
                if(ValidateUpdateChangeOrderItem(oUpdateChangeOrder) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return rtnCode;
                }
                
                // Statements are only collected in this list and none run until all items are
                // processed.
                sqlLst = new List<string>();
         

                // for each item update the Cost Change Order item with new values

                if (oUpdateChangeOrder.changeOrderDetail.Count > 0)
                {
                    // Each item adds one UPDATE statement. For example, items with detail ids 5
                    // and 7 give two statements, both tied to the same header id.
                    for (int iItemCnt = 0; iItemCnt < oUpdateChangeOrder.changeOrderDetail.Count; iItemCnt++)
                    {
                        inputDS = new DataSet();
                        // QUANTITY and AMOUNT are read through .Value, so an item that lacks
                        // either throws. Because nothing has run yet, a failure on the third item
                        // leaves all items unwritten.
                        CSQLManager.MakeParm(ref inputDS, "QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, oUpdateChangeOrder.changeOrderDetail[iItemCnt].QUANTITY.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref inputDS, "RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, oUpdateChangeOrder.changeOrderDetail[iItemCnt].RATE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref inputDS, "AMOUNT", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, oUpdateChangeOrder.changeOrderDetail[iItemCnt].AMOUNT.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref inputDS, "CHANGE_ORDER_DTL_REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oUpdateChangeOrder.changeOrderDetail[iItemCnt].CHANGE_ORDER_DTL_REMARKS, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                      
                        // When no referenced request detail is given, no parameter is added, so
                        // that column takes no part in the SET statement built below.
                        if (oUpdateChangeOrder.changeOrderDetail[iItemCnt].REFERED_CHANGE_REQUEST_DTL_ID != null)
                        {
                            CSQLManager.MakeParm(ref inputDS, "REFERED_CHANGE_REQUEST_DTL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUpdateChangeOrder.changeOrderDetail[iItemCnt].REFERED_CHANGE_REQUEST_DTL_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                

                        // The SET clause is built from the parameters collected in inputDS, with
                        // the client time zone passed along from moBaton.
                        strSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, inputDS);
                        purPrm = new List<string>();
                        // Parameter order matters to SQL 1009: the SET clause first, then the
                        // header id, then the item's detail id.
                        purPrm.Add(strSetStatement);

                        purPrm.Add(oUpdateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());
                        purPrm.Add(oUpdateChangeOrder.changeOrderDetail[iItemCnt].CHANGE_ORDER_DTL_ID.Value.ToString());
                        sqlLst.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZCOST, 1009, purPrm));
                    }
                    // All item statements go to the database in one call. If there are no items,
                    // no statement is executed, but the method still logs the operation and
                    // returns SUCCESS.
                    if (oDBMgr.ExecuteSQL(sqlLst) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                    {
                        return rtnCode;
                    }
                }

                // A fresh data set holds only the header id, used as the filter for reading the
                // reference number.
                inputDS = new DataSet();

                CSQLManager.MakeParm(ref inputDS, "CHANGE_ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUpdateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // The reference number is read after the writes have run. If this lookup fails,
                // the changes are already made but no log entry is written, and the method returns
                // FAILED.
                if ((int)oDBMgr.GetFieldValue<string>("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ref strChangeOrderRefNo, inputDS) == -1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOST, 73), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null,
                        Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }

                // The reference number is added to the log text so the entry names the change
                // order a user would recognise.
                LogOperation(Wrench_Shared.CEnumerator.Cost.Operations.UpdateItem, oUpdateChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value, "Change order item updated for change order " + strChangeOrderRefNo);

                rtnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter; rtnCode stays FAILED.
                sqlLst = new List<string>();

                sqlLst.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOMMON, 1, sqlLst), string.Empty, -1,
                    -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null,
                    Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
            }
            finally
            {
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceEnd);
                cCMDG = null;
                oDBMgr = null;
                inputDS = null;
                sqlLst = null;
                purPrm = null;
            }
            return rtnCode;
        }

        /// <summary>
        /// Method to remove change order item.
        /// </summary>
        /// <param name="oRemoveChangeOrder">Details for removing the change order item</param>
        /// <returns>Result of the operation - SUCCESS or FAILED</returns>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveChangeOrderItem(Wrench_DataContract.Cost.ChangeOrder oRemoveChangeOrder)
        {
            // Starts as FAILED, so the null check, a failed validation, a failed batch, a failed
            // lookup and the catch path all return FAILED.
            Wrench_Shared.CEnumerator.ReturnCode rtnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;  //SUCCESS or FAILED;

            List<string> sqlLst = null;
            List<string> purPrm = null;
            string strChangeOrderRefNo = string.Empty;
            CDiagnostics cCMDG = null;

            DataSet inputDS = null;
            CDBManager oDBMgr = null;

            try
            {
                cCMDG = new CDiagnostics(ref moBaton);
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceStart);
                oDBMgr = new CDBManager(ref moBaton);

                if (oRemoveChangeOrder == null || oRemoveChangeOrder.changeOrderHeader == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOMMON, 2), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }
                // The list is created before validation, but nothing is added to it unless
                // validation returns SUCCESS.
                sqlLst = new List<string>();


                // Removal reuses the update validation, with the same merged-item check.
                if(ValidateUpdateChangeOrderItem(oRemoveChangeOrder) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return rtnCode;
                }


                if (oRemoveChangeOrder.changeOrderDetail.Count > 0)
                {
                    // Only the header id and each item's CHANGE_ORDER_DTL_ID feed SQL 2013; no
                    // other item values are used in removal.
                    for (int iItemCnt = 0; iItemCnt < oRemoveChangeOrder.changeOrderDetail.Count; iItemCnt++)
                    {
                        purPrm = new List<string>();

                        purPrm.Add(oRemoveChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString());
                        purPrm.Add(oRemoveChangeOrder.changeOrderDetail[iItemCnt].CHANGE_ORDER_DTL_ID.Value.ToString());
                        // If an item has no CHANGE_ORDER_DTL_ID, .Value throws before any
                        // statement runs, so no item of the request is removed.
                        sqlLst.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZCOST, 2013, purPrm));
                    }
                    // As with updates, all removal statements are sent in a single ExecuteSQL
                    // call, and an empty item list skips this step.
                    if (oDBMgr.ExecuteSQL(sqlLst) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                    {
                        return rtnCode;
                    }
                }
                inputDS = new DataSet();
                // The header id is the only filter for reading CHANGE_ORDER_REF_NO from
                // COST_CHANGE_ORDER_HDR.
                CSQLManager.MakeParm(ref inputDS, "CHANGE_ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oRemoveChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // If this lookup fails, the items have already been removed, but no log entry is
                // written and FAILED is returned.
                if ((int)oDBMgr.GetFieldValue<string>("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ref strChangeOrderRefNo, inputDS) == -1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOST, 73), string.Empty, -1,
                        -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null,
                        Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
                    return rtnCode;
                }
                // Removal is logged under the UpdateItem operation; only the message text says the
                // item was removed.
                LogOperation(Wrench_Shared.CEnumerator.Cost.Operations.UpdateItem, oRemoveChangeOrder.changeOrderHeader.CHANGE_ORDER_ID.Value, "Change order item removed for change order " + strChangeOrderRefNo);

                rtnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                // Returning inside the try still runs the finally block first, so tracing is
                // closed on success as well.
                return rtnCode;
            }
            catch (Exception ex)
            {
                sqlLst = new List<string>();

                sqlLst.Add(ex.Message);
                // The caught exception is recorded as a BIZCOMMON message, and the method then
                // falls through to return FAILED.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZCOMMON, 1, sqlLst), string.Empty, -1,
                    -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null,
                    Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN);
            }
            finally
            {
                cCMDG.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceEnd);
                cCMDG = null;
                oDBMgr = null;
                inputDS = null;
                sqlLst = null;
                purPrm = null;
            }
            // Reached only after the catch block, because every path that completes the try
            // returns earlier.
            return rtnCode;
        }
    }
}
