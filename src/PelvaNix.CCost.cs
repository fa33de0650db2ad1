/*
 * Validates and saves edits to the items of an existing change request. UpdateChangeRequestItem
 * first calls ValidateUpdateChangeRequestItem. That method loads the request's stored items, type
 * and order, lays the stored items under the incoming ones with MergeKeepingStoredValues, and
 * passes the combined table to ValidateChangeRequestItem. Only if that passes does it send one
 * update per item and log the change under the request's reference number. The methods that return
 * a code report problems by adding a message to the shared moBaton and returning Failure;
 * exceptions are caught and turned into messages the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Cost;
using static Wrench_Shared.CEnumerator.DBManager;
using Operations = Wrench_Shared.CEnumerator.Cost.Operations;

namespace PelvaNix
{
    public partial class CCost
    {
        #region manageChangeRequest

        /// <summary>
        /// Returns Success only when the request as it will look after the update passes the item
        /// checks. Every failure adds one message to moBaton before returning Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateChangeRequestItem(ChangeRequest oUpdateCRItem)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgrTools = null;
            List<string> asSQL;
            List<string> asKeyValue = null;
            DataSet poResultDataSet = null;
            int iChangeRequestType = -1;
            int iOrderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgrTools = new CDBManager(ref moBaton);

                // A missing header is rejected here, so the header reads in
                // UpdateChangeRequestItem run only with a header present.
                if ((oUpdateCRItem == null) ||
                      (oUpdateCRItem.changeRequestHeader == null) || (oUpdateCRItem.changeRequestDetail == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2));
                    return eReturnCode;
                }
                asKeyValue = new List<string>();
                // If CHANGE_REQUEST_ID has no value, .Value throws InvalidOperationException. The
                // catch below turns that into the common error message.
                asKeyValue.Add(oUpdateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());

                asSQL = new List<string>();
                // The result tables are read by position: table 0 holds the stored items keyed by
                // CHANGE_REQUEST_DTL_ID, table 1 the CHANGE_REQUEST_TYPE and table 2 the ORDER_ID.
                // Changing the order of these three queries changes what each index means.
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 36, asKeyValue));
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 25, asKeyValue));
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 26, asKeyValue));
                poResultDataSet = new DataSet();
                poResultDataSet = oDBMgrTools.GetData(asSQL);
                if (poResultDataSet == null || poResultDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 73));
                    return eReturnCode;
                }

                // A request with no type row is treated like a missing request and gets the same
                // message, 73.
                if (poResultDataSet.Tables.Count > 1 && poResultDataSet.Tables[1].Rows.Count > 0)
                {
                    // When parsing fails, TryParse sets iChangeRequestType to 0, not back to -1.
                    // An unreadable type therefore reaches the item check as 0 and is not caught
                    // by its negative-type test.
                    int.TryParse(poResultDataSet.Tables[1].Rows[0]["CHANGE_REQUEST_TYPE"].ToString(), out iChangeRequestType);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 73));
                    return eReturnCode;
                }

                if (poResultDataSet.Tables.Count > 2 && poResultDataSet.Tables[2].Rows.Count > 0)
                {
                    int.TryParse(poResultDataSet.Tables[2].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                }
                else
                {
                    // A request with no order row gets order 0; the item check then takes the
                    // order of its first item.
                    iOrderID = 0;
                }
                DataSet ds;
                ds = null;
                ds = new DataSet();

                // The mapper fills the schema table from the request. The code below treats its
                // first table as the incoming items.
                ds = GetSchemaManageChangeRequest();
                var objMapper = new DataSetMapper();
                ds = objMapper.MakeDataSet<ChangeRequest>(oUpdateCRItem, ds);

                // Both tables need CHANGE_REQUEST_DTL_ID as primary key so that Merge pairs an
                // incoming item with its stored row. Without the keys, the stored rows would be
                // appended as duplicates.
                poResultDataSet.Tables[0].PrimaryKey = new DataColumn[] { poResultDataSet.Tables[0].Columns["CHANGE_REQUEST_DTL_ID"] };
                ds.Tables[0].PrimaryKey = new DataColumn[] { ds.Tables[0].Columns["CHANGE_REQUEST_DTL_ID"] };

                // Both conditions already hold once the checks above have passed, so the merge
                // runs whenever this point is reached.
                if (poResultDataSet.Tables.Count > 0 && poResultDataSet.Tables[1].Rows.Count > 0)
                {
                    // Merging the stored items into the incoming table leaves the incoming values
                    // in place for matching IDs and adds the request's other items. Validation
                    // then checks the whole request as it will look after the update, not just the
                    // edited rows.
                    // What an item leaves out (its OBJECT_ID, which the update keeps) is the stored value.
                    MergeKeepingStoredValues(ds.Tables[0], poResultDataSet.Tables[0]);
                }

                // Operation 11 skips the duplicate OBJECT_ID checks that ValidateChangeRequestItem
                // runs only for operation 10.
                if (ValidateChangeRequestItem((int)oUpdateCRItem.changeRequestHeader.CHANGE_REQUEST_ID, iOrderID, iChangeRequestType, 11, ds.Tables[0]) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                List<string> lodData;

                lodData = new List<string>();
                lodData.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, lodData));
            }
            finally
            {
                // The finally block runs on every early return as well, so each Entry diagnosis is
                // matched by an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMgrTools = null;
                asSQL = null;
                asKeyValue = null;
                poResultDataSet = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Writes QUANTITY, RATE, AMOUNT and remarks for each item of the request, then logs one
        /// operation for the whole request. Validation runs first and reads the database again, so
        /// nothing is written for a request that fails any check.
        /// </summary>
        public CEnumerator.ReturnCode UpdateChangeRequestItem(ChangeRequest oUpdateCRItem)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgrTools = null;
            List<string> lodData;
            List<string> asKeyValue;
            List<string> assql = null;
            string sValueList;
            string sRefNo = string.Empty;
            DataSet ds = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgrTools = new CDBManager(ref moBaton);

                // A null header is not tested here; ValidateUpdateChangeRequestItem rejects it
                // before any header value is read below.
                if ((oUpdateCRItem == null) || (oUpdateCRItem.changeRequestDetail == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2));
                    return eReturnCode;
                }

                if (ValidateUpdateChangeRequestItem(oUpdateCRItem) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                assql = new List<string>();
                // With an empty item list, validation still checks the stored items. The method
                // then returns Success without executing SQL or logging anything.
                if (oUpdateCRItem.changeRequestDetail.Count > 0)
                {
                    for (int i = 0; i < oUpdateCRItem.changeRequestDetail.Count; i++)
                    {
                        // Each item gets a fresh parameter set so one item's values never leak
                        // into the next item's SET clause.
                        ds = null;
                        ds = new DataSet();

                        CSQLManager.MakeParm(ref ds, "QUANTITY", DataTypes.Integer, oUpdateCRItem.changeRequestDetail[i].QUANTITY.Value.ToString(), DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref ds, "RATE", DataTypes.Integer, oUpdateCRItem.changeRequestDetail[i].RATE.ToString(), DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref ds, "AMOUNT", DataTypes.Integer, oUpdateCRItem.changeRequestDetail[i].AMOUNT.Value.ToString(), DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref ds, "CHANGE_REQUEST_DTL_REMARKS", DataTypes.Nvarchar, oUpdateCRItem.changeRequestDetail[i].CHANGE_REQUEST_DTL_REMARKS, DBOperators.EqualTo);
                        // The four parameters become one SET list, with the client time zone
                        // passed along. Query 1007 takes that list, then the request ID, then the
                        // item ID, in that order.
                        sValueList = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);
                        asKeyValue = new List<string>();
                        asKeyValue.Add(sValueList);
                        asKeyValue.Add(oUpdateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());
                        asKeyValue.Add(oUpdateCRItem.changeRequestDetail[i].CHANGE_REQUEST_DTL_ID.Value.ToString());

                        assql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 1007, asKeyValue));
                    }

                    // All item updates are collected first and sent together in one ExecuteSQL
                    // call. If that call fails, the method returns before the reference-number
                    // lookup and the log.
                    if (oDBMgrTools.ExecuteSQL(assql) == CEnumerator.ReturnCode.Failure)
                        return eReturnCode;

                    ds = null;
                    ds = new DataSet();

                    CSQLManager.MakeParm(ref ds, "CHANGE_REQUEST_ID", DataTypes.Integer, oUpdateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), DBOperators.EqualTo);
                    // The reference number is read only for the log text. The updates have already
                    // been sent when this lookup runs, so a failure here returns Failure after
                    // they were sent.
                    if (((int)oDBMgrTools.GetFieldValue("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref sRefNo, ds)) == (int)CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 73));
                        return eReturnCode;
                    }
                    LogOperation(Operations.Update_Change_Request_Item, oUpdateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value, ("Change request item updated for change request " + sRefNo));
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                lodData = new List<string>();
                lodData.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, lodData));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMgrTools = null;
                ds = null;
                lodData = null;
                asKeyValue = null;
                assql = null;
                sValueList = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Checks each row of oDtItemDetails and stops at the first failing row with its message.
        /// The order found on each item must match iOrderID. When iOrderID is below 1, the first
        /// item that looks up its order sets it. Types 63 and 64 look up the order through
        /// OBJECT_ID using different queries, each with its own not-found message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateChangeRequestItem(int iChangeOrderId, int iOrderID, int iChangeRequestType, int iOperation, DataTable oDtItemDetails)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgrTools = null;
            List<string> lodData;
            List<string> asKeyValue;
            string sSQL;
            DataRow[] tbsHeaderRows;
            DataSet oDSCRHeader;
            DataSet oDSWOInfo = null;
            int iWOID;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgrTools = new CDBManager(ref moBaton);

                // A type below zero fails here. An empty item table also fails, so a request whose
                // merged table has no rows cannot pass.
                if ((oDtItemDetails == null) || (oDtItemDetails.Rows.Count < 1) ||
                    (iChangeRequestType < 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2));
                    return eReturnCode;
                }
                asKeyValue = new List<string>();
                asKeyValue.Add(iChangeOrderId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost, 26, asKeyValue);
                oDSCRHeader = new DataSet();
                // These stored rows are used only by the operation 10 duplicate check further
                // down.
                oDSCRHeader = oDBMgrTools.GetData(sSQL);

                for (int i = 0; i < oDtItemDetails.Rows.Count; i++)
                {
                    // iOrderID keeps the value passed in by the caller across rows. For types
                    // other than 63 and 64 iWOID takes the same value and the order check below
                    // passes.
                    iWOID = iOrderID;
                    // Example for type 63 with iOrderID 0: item A's object maps to order 7, which
                    // sets iOrderID and iWOID to 7 and passes. Item B maps to order 9, so iWOID
                    // becomes 9 and fails the match with message 59.
                    if (iChangeRequestType == 63)
                    {
                        asKeyValue = new List<string>();
                        asKeyValue.Add(oDtItemDetails.Rows[i]["OBJECT_ID"].ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost, 27, asKeyValue);
                        oDSWOInfo = oDBMgrTools.GetData(sSQL);

                        if ((oDSWOInfo == null) || (oDSWOInfo.Tables.Count < 1) || (oDSWOInfo.Tables[0].Rows.Count < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 54));
                            return eReturnCode;
                        }
                        // Only when the caller has no order is iOrderID taken from the first item;
                        // iWOID always holds the order of the current item.
                        if (iOrderID < 1)
                        {
                            int.TryParse(oDSWOInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                        }
                        // An ORDER_ID that does not parse, such as an empty value, gives 0 through
                        // TryParse.
                        int.TryParse(oDSWOInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iWOID);
                    }
                    else if (iChangeRequestType == 64)
                    {
                        asKeyValue = new List<string>();
                        asKeyValue.Add(oDtItemDetails.Rows[i]["OBJECT_ID"].ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost, 28, asKeyValue);
                        DataSet oDSITCInfo = new DataSet();
                        oDSITCInfo = oDBMgrTools.GetData(sSQL);

                        if ((oDSITCInfo == null) || (oDSITCInfo.Tables.Count < 1) || (oDSITCInfo.Tables[0].Rows.Count < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 55));
                            return eReturnCode;
                        }
                        if (iOrderID < 1)
                        {
                            int.TryParse(oDSITCInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                        }
                        int.TryParse(oDSITCInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iWOID);
                    }
                    // The zero checks compare the numeric value, so 0.00 or 0.0 fails as well.
                    // A missing value also fails.
                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["QUANTITY"]))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 56));
                        return eReturnCode;
                    }

                    // A RATE or AMOUNT that cannot be converted to a number throws inside
                    // IsZeroOrMissing. The catch below reports it as the common error message, not
                    // as message 57 or 58.
                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["RATE"]))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 57));
                        return eReturnCode;
                    }

                    if (IsZeroOrMissing(oDtItemDetails.Rows[i]["AMOUNT"]))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 58));
                        return eReturnCode;
                    }

                    if (iOrderID != iWOID)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 59));
                        return eReturnCode;
                    }

                    // For operation 10, each OBJECT_ID may appear once among the given items and
                    // must not already appear among the stored rows. Both cases give message 64.
                    if (iOperation == 10)
                    {
                        // The row itself always matches its own filter, so only more than one
                        // match means a duplicate.
                        tbsHeaderRows = oDtItemDetails.Select("OBJECT_ID = " + oDtItemDetails.Rows[i]["OBJECT_ID"]);
                        if ((tbsHeaderRows != null) && (tbsHeaderRows.Length > 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 64));
                            return eReturnCode;
                        }

                        if (oDSCRHeader != null && oDSCRHeader.Tables.Count > 0 && oDSCRHeader.Tables[0].Rows.Count > 0)
                        {
                            // Here any match counts, because the stored rows do not include the
                            // item being checked. A DBNull OBJECT_ID leaves the filter text
                            // incomplete, and Select throws into the catch below.
                            tbsHeaderRows = oDSCRHeader.Tables[0].Select("OBJECT_ID = " + oDtItemDetails.Rows[i]["OBJECT_ID"]);
                            if ((tbsHeaderRows != null) && (tbsHeaderRows.Length > 0))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 64));
                                return eReturnCode;
                            }
                        }
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                lodData = new List<string>();
                lodData.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, lodData));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMgrTools = null;

                lodData = null;
                tbsHeaderRows = null;
                oDSCRHeader = null;
                sSQL = null;
                oDSWOInfo = null;
                asKeyValue = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Treats null, DBNull and any value equal to zero as decimal as missing. Both 0 and "0.00"
        /// count as zero, while 0.01 passes.
        /// </summary>
        private static bool IsZeroOrMissing(object oValue)
        {
            // Convert.ToDecimal throws on text that is not a number. That exception propagates to
            // the caller's catch.
            return (oValue == null) || (oValue == DBNull.Value) || (Convert.ToDecimal(oValue) == 0);
        }

        /// <summary>
        /// Merges the stored items into the items given (the given values win); a value an item leaves out is
        /// taken from the stored row.
        /// </summary>
        private static void MergeKeepingStoredValues(DataTable oGiven, DataTable oStored)
        {
            // With preserveChanges true, a matched row keeps the given values as its current
            // version and gets the stored values as its original version. Stored rows with no
            // match are added whole. Example: given item 5 with OBJECT_ID null and QUANTITY 3,
            // stored item 5 with OBJECT_ID 42 and QUANTITY 2. After the merge, item 5 holds
            // QUANTITY 3, and the loop below restores OBJECT_ID 42 from the original version.
            oGiven.Merge(oStored, true);
            foreach (DataRow oRow in oGiven.Rows)
            {
                foreach (DataColumn oColumn in oStored.Columns)
                {
                    // Rows with no original version are left alone, as are cells that already hold
                    // a value. A stored DBNull stays DBNull. Because only DBNull cells are
                    // refilled, a given item can never clear a stored value through this path.
                    if (oRow.HasVersion(DataRowVersion.Original) && oRow[oColumn.ColumnName] == DBNull.Value)
                    {
                        oRow[oColumn.ColumnName] = oRow[oColumn.ColumnName, DataRowVersion.Original];
                    }
                }
            }
        }

        /// <summary>
        /// Builds the empty item table, named CHANGE_REQUEST_DET, into which the incoming request
        /// is mapped. ValidateUpdateChangeRequestItem relies on its CHANGE_REQUEST_DTL_ID,
        /// OBJECT_ID, QUANTITY, RATE and AMOUNT columns.
        /// </summary>
        public DataSet GetSchemaManageChangeRequest()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsInputTable = new DataSet();
            DataTable oDtChangeRequestDtl = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                oDtChangeRequestDtl = new DataTable();

                oDtChangeRequestDtl.TableName = "CHANGE_REQUEST_DET";
                // Each column is added through CTools with the same final flag set to true. The
                // column names must match the names of the stored item columns for Merge to line
                // them up.
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "OPERATION_ID", DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "CHANGE_REQUEST_DTL_ID", DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "OBJECT_ID", DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "QUANTITY", DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "RATE", DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "AMOUNT", DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "PROJECTED_RATE", DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "PROJECTED_AMOUNT", DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "CHANGE_REQUEST_DTL_STATUS", DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oDtChangeRequestDtl, "CHANGE_REQUEST_DTL_REMARKS", DataTypes.Nvarchar, true);

                dsInputTable.Tables.Add(oDtChangeRequestDtl);
            }
            catch (Exception e)
            {
                // On failure the raw exception text is added, and the returned set may hold no
                // table. The caller's access to Tables[0] then throws into its own catch.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDtChangeRequestDtl = null;

                oDiagnostics = null;
            }

            return dsInputTable;
        }

        #endregion

    }
}
