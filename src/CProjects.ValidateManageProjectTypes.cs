/*
 * Checks a request to add, update and remove order item types on one order, and returns Successful
 * only when every check passes. Otherwise it returns ExceptionError, with messages added to
 * moBaton.Messages. After checking the input's shape and handing the column-level checks to
 * ValidateDataManageProjectTypes, it reads the order's flags and loads the order's current items.
 * It then runs the REMOVE, ADD and UPDATE checks in that order on one in-memory copy of those
 * items. Most failures only clear bValidate, so later checks still run and add their messages in
 * the same call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        // Added for AddUpdateOrderItemTypesAndProperties.
        private CEnumerator.ReturnCode ValidateManageProjectTypes(DataSet oDsInput)
        {
            // Desc: This method used for input data validation of AddUpdateOrderItemTypesAndProperties

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            // The result starts as a failure and is changed only in the Final Exit region, so the
            // early return, the catch block and any failed check all report ExceptionError.
            CEnumerator.ReturnCode oCode = CEnumerator.ReturnCode.ExceptionError;
            CCustomProperties oCProperties = null;

            // Message, parameter and SQL lists.
            List<string> oListMessage = null;
            List<string> oList = null;
            List<string> oListSql = null;

            // OrderType / OrderItem id lists.
            string sListOrderTypeIds = string.Empty;
            string sListOrderItemIds = string.Empty;
            // These collect the parsed ids of each input table so they can be joined into one
            // comma list per count query.
            List<string> oListOrderTypeIds = new List<string>();
            List<string> oListRemoveOrderItemIds = new List<string>();
            List<string> oListUpdateOrderTypeIds = new List<string>();
            List<string> oListUpdateOrderItemIds = new List<string>();

            // Main Set.
            DataSet oDsMain = new DataSet();
            DataSet oDsTemp = null;
            DataSet oDsCustomProps = null;
            DataTable oDataTable = null;
            DataRow[] drFind = null;
            DataRow drCustomProps = null;

            // SQL Implementation variables.
            DataSet oDsSQL = new DataSet();
            DataRow[] drSelect;

            // The ids start at -1, but Int32.TryParse sets its out value to 0 on failure, so an
            // unparsable id takes part in the checks as 0.
            int iOrderId = -1;
            int iOrderTypeId = -1;
            int iOrderItemTypeId = -1;
            int iTableCount = -1;
            int iOrderTypeCount = -1;
            int iOrderItemCount = -1;
            int iProjectEnquiry = -1;

            // Flag to validate.
            bool bValidate = true;
            bool bSkipCustomProperty = false;
            int iOrderStatus = 0;
            int iOrderProjectEnquiry = 0;
            string sFields = String.Empty;
            DataSet oDsOrder = null;

            try
            {
                // Paired with the RemoveOnCompletion call in the finally block, which runs even on
                // the early return below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AddLog);

                oDBM = new CDBManager(ref moBaton);

                // Validate Input Ds.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 4 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Throw exception.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2, null, 1));
                }

                // Validate Main Data Set.
                if (ValidateDataManageProjectTypes(oDsInput) != CEnumerator.ReturnCode.QueryInputDataValidationSucced)
                {
                    // Data Error.
                    return oCode;
                }

                // Holds only the ORDER_ID equality parameter that filters the PROJECT_ENQUIRY
                // lookup on ORDER_MASTER.
                oDsMain = new DataSet();
                // Order parameters validation.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                CSQLManager.MakeParm(ref oDsMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer,
                                     iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                // Only an ExceptionError result marks the request invalid. If the lookup fails any
                // other way, iProjectEnquiry may stay -1, and the ADD and UPDATE count checks
                // below then pick message 318, because they choose 317 only when the value is
                // exactly 0.
                if (oDBM.GetFieldValue<int>("ORDER_MASTER", "PROJECT_ENQUIRY", ref iProjectEnquiry, oDsMain) == CEnumerator.ReturnCode.ExceptionError)
                {
                    bValidate = false;
                }

                // Existing order items of the order.
                oListSql = new List<string>();
                oList = new List<string>();
                oList.Add(iOrderId.ToString());
                // Query 162 is run with the order id, and its first table is expected to have
                // ORD_ITEM_ID and ORDER_TYPE_ID columns, because the REMOVE and ADD regions select
                // and deduplicate on them. The regions below edit this table in memory only.
                oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 162, oList));
                oDsSQL = oDBM.GetData(oListSql, false);
                oListSql = new List<string>();

                // Custom property checks are skipped only when the column exists and its first-row
                // value is exactly "1". A missing column, an empty value or any other text leaves
                // them on.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    bSkipCustomProperty = true;
                }
                else
                {
                    bSkipCustomProperty = false;
                }

                if (oDBM == null)
                {
                    oDBM = new CDBManager(ref moBaton);
                }

                #region Order Status Validation

                oList = new List<string>();
                oList.Add(iOrderId.ToString());
                oDsOrder = new DataSet();
                sFields = "PROJECT_ENQUIRY,ORDER_STATUS";
                // FilterFields cuts query 1 down to the two columns read below. If no row comes
                // back, the status check is skipped without marking the request invalid.
                oDsOrder = oDBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 1, oList), sFields), false);

                if (oDsOrder != null &&
                    oDsOrder.Tables.Count > 0 &&
                    oDsOrder.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(oDsOrder.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                    Int32.TryParse(oDsOrder.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iOrderProjectEnquiry);

                    // Status 1 blocks any change to the order. The message then depends on the
                    // order's own PROJECT_ENQUIRY value: 1 gives message 379 and any other value
                    // gives 380.
                    if (iOrderStatus == 1)
                    {
                        if (iOrderProjectEnquiry == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 379, null, 1));
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 380, null, 1));
                        }
                        bValidate = false;
                    }
                }

                #endregion Order Status Validation

                #region REMOVE_ORDER_TYPE

                // The DataTableCollection string indexer returns null for a missing table, so an
                // input without this table just skips the region.
                if (oDsInput.Tables["REMOVE_ORDER_TYPE"] != null &&
                    oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count > 0)
                {
                    sListOrderItemIds = string.Empty;
                    iOrderItemCount = -1;
                    oDsTemp = new DataSet();
                    oList = new List<string>();
                    oListSql = new List<string>();

                    for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count; i++)
                    {
                        iOrderItemTypeId = -1;
                        // Each removed id is kept, duplicates included, for the count query below.
                        Int32.TryParse(oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows[i]["ORD_ITEM_ID"].ToString(), out iOrderItemTypeId);
                        oListRemoveOrderItemIds.Add(iOrderItemTypeId.ToString());

                        // Drop removed items from the existing configuration.
                        drSelect = oDsSQL.Tables[0].Select("ORD_ITEM_ID = " +
                                            iOrderItemTypeId.ToString());
                        if (drSelect != null && drSelect.Length > 0)
                        {
                            oDsSQL.Tables[0].Rows.Remove(drSelect[0]);
                        }
                    }

                    // For example, removed items 11, 11 and 12 give "11,11,12", which query 50
                    // receives together with the order id.
                    sListOrderItemIds = string.Join(",", oListRemoveOrderItemIds);
                    oList.Add(sListOrderItemIds);
                    oList.Add(iOrderId.ToString());
                    oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 50, oList));
                    oDsTemp = oDBM.GetData(oListSql, false);

                    if (oDsTemp != null &&
                        oDsTemp.Tables.Count > 0 &&
                        oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // The COUNT is compared with the number of distinct ORD_ITEM_ID values in
                        // the input. For rows 11, 11 and 12 the distinct count is 2, so query 50
                        // must return 2. A mismatch means some removed item does not match the
                        // order and gives message 316.
                        Int32.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iOrderItemCount);
                        oDataTable = oDsInput.Tables["REMOVE_ORDER_TYPE"].DefaultView.ToTable(true,
                            new string[] { "ORD_ITEM_ID" });

                        if (oDataTable.Rows.Count != iOrderItemCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 316, null, 1));
                            bValidate = false;
                        }
                    }
                }

                #endregion REMOVE_ORDER_TYPE

                #region ADD_ORDER_TYPE

                if (oDsInput.Tables["ADD_ORDER_TYPE"] != null &&
                    oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count > 0)
                {
                    try
                    {
                        // Merge appends the added rows to the current items by matching column
                        // names. A failed merge is swallowed, so the duplicate check then sees
                        // only what was merged.
                        oDsSQL.Tables[0].Merge(oDsInput.Tables["ADD_ORDER_TYPE"]);
                    }
                    catch
                    {
                        // Merge failures are ignored; the duplicate check below works on what was merged.
                    }

                    // Order Type Ids on the configuration should be unique.
                    if (oDsSQL.Tables[0].Rows.Count != new DataView(oDsSQL.Tables[0]).ToTable(true,
                            new string[] { "ORDER_TYPE_ID" }).Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 100, null, 1));
                        bValidate = false;
                    }

                    for (int i = 0; i < oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count; i++)
                    {
                        // Order Type parameters validation.
                        iOrderTypeId = -1;
                        // Each added type id is kept for the count query below, and its custom
                        // properties are checked as it is read.
                        Int32.TryParse(oDsInput.Tables["ADD_ORDER_TYPE"].Rows[i]["ORDER_TYPE_ID"].ToString(), out iOrderTypeId);
                        oListOrderTypeIds.Add(iOrderTypeId.ToString());

                        // Validate custom properties.
                        if (!bSkipCustomProperty &&
                            oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY") &&
                            oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null &&
                            oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            oDsCustomProps = new DataSet();
                            oCProperties = new CCustomProperties(ref moBaton);
                            // Only rows with OBJECT_TYPE 33 are checked here, and in this region
                            // OBJECT_ID is matched against the order type id. A type with no
                            // matching rows is not checked.
                            drFind = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + 33.ToString() +
                                                                                     " AND OBJECT_ID = " + iOrderTypeId.ToString());
                            if (drFind.Length > 0)
                            {
                                // The schema must come back with exactly two tables, INPUT_MAIN
                                // and INPUT_PROPERTIES, which the rows below are written into. Any
                                // other shape skips the check for this type without marking the
                                // request invalid.
                                oDsCustomProps = oCProperties.GetSchemaSaveCustomProperties();
                                if (oDsCustomProps != null && oDsCustomProps.Tables.Count == 2)
                                {
                                    drCustomProps = oDsCustomProps.Tables["INPUT_MAIN"].NewRow();
                                    // PROCESS_ID always comes from the first ORDER_CUSTOM_PROPERTY
                                    // row, whichever row matched, for both the header row and each
                                    // property row.
                                    drCustomProps["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                    drCustomProps["OBJECT_TYPE"] = 33;
                                    drCustomProps["OBJECT_ID"] = iOrderTypeId;
                                    oDsCustomProps.Tables["INPUT_MAIN"].Rows.Add(drCustomProps);

                                    for (int j = 0; j < drFind.Length; j++)
                                    {
                                        drCustomProps = oDsCustomProps.Tables["INPUT_PROPERTIES"].NewRow();
                                        drCustomProps["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                        drCustomProps["CHAR_FIELD"] = drFind[j]["CHAR_FIELD"].ToString();
                                        drCustomProps["CHAR_VALUE"] = drFind[j]["CHAR_VALUE"].ToString();
                                        drCustomProps["LOV_ID"] = drFind[j]["LOV_ID"];
                                        oDsCustomProps.Tables["INPUT_PROPERTIES"].Rows.Add(drCustomProps);
                                    }
                                    // The built rows are accepted before
                                    // ValidateSaveCustomProperties receives the set by reference.
                                    // Any result other than Successful marks the request invalid,
                                    // and that method is left to add its own messages.
                                    oDsCustomProps.AcceptChanges();

                                    if (oCProperties.ValidateSaveCustomProperties(ref oDsCustomProps) != CEnumerator.ReturnCode.Successful)
                                    {
                                        bValidate = false;
                                    }
                                }
                            }
                        }
                    }

                    sListOrderTypeIds = string.Join(",", oListOrderTypeIds);
                    iTableCount = 1;
                    oDsTemp = new DataSet();
                    oList = new List<string>();
                    oListSql = new List<string>();
                    oList.Add(sListOrderTypeIds);
                    // Query 25 in the Orders module receives the joined type ids and is expected
                    // to return one table whose COUNT row is compared with the distinct
                    // ORDER_TYPE_ID values of the added rows. If a different number of tables
                    // comes back, the check is skipped.
                    oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Orders, 25, oList));
                    oDsTemp = oDBM.GetData(oListSql, false);

                    if (oDsTemp != null &&
                        oDsTemp.Tables.Count == iTableCount &&
                        oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iOrderTypeCount);
                        oDataTable = oDsInput.Tables["ADD_ORDER_TYPE"].DefaultView.ToTable(true,
                            new string[] { "ORDER_TYPE_ID" });

                        // A mismatch means some added type id does not match in query 25. The
                        // message is 317 when the order's PROJECT_ENQUIRY is 0 and 318 otherwise.
                        if (iOrderTypeCount != oDataTable.Rows.Count)
                        {
                            if (iProjectEnquiry == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 317, null, 1));
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 318, null, 1));
                            }
                            bValidate = false;
                        }
                    }
                }

                #endregion ADD_ORDER_TYPE

                #region UPDATE_ORDER_TYPE

                if (oDsInput.Tables["UPDATE_ORDER_TYPE"] != null &&
                    oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count > 0)
                {
                    sListOrderTypeIds = string.Empty;
                    sListOrderItemIds = string.Empty;
                    iOrderTypeCount = -1;
                    iOrderItemCount = -1;
                    oDsTemp = new DataSet();
                    oList = new List<string>();
                    oListSql = new List<string>();

                    for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count; i++)
                    {
                        iOrderItemTypeId = -1;
                        // Each update row gives both an item id and a type id. Both are kept for
                        // the two count queries, duplicates included.
                        Int32.TryParse(oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i]["ORD_ITEM_ID"].ToString(), out iOrderItemTypeId);
                        iOrderTypeId = -1;
                        Int32.TryParse(oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i]["ORDER_TYPE_ID"].ToString(), out iOrderTypeId);
                        oListUpdateOrderTypeIds.Add(iOrderTypeId.ToString());
                        oListUpdateOrderItemIds.Add(iOrderItemTypeId.ToString());

                        // Validate custom properties.
                        if (!bSkipCustomProperty &&
                            oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY") &&
                            oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null &&
                            oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            oDsCustomProps = new DataSet();
                            oCProperties = new CCustomProperties(ref moBaton);
                            // In this region OBJECT_ID is matched against the order item id, not
                            // the type id, and the same OBJECT_TYPE 33 filter is used. The
                            // properties are then built and validated the same way as in the ADD
                            // region.
                            drFind = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + 33.ToString() +
                                                                                     " AND OBJECT_ID = " + iOrderItemTypeId.ToString());
                            if (drFind.Length > 0)
                            {
                                oDsCustomProps = oCProperties.GetSchemaSaveCustomProperties();
                                if (oDsCustomProps != null && oDsCustomProps.Tables.Count == 2)
                                {
                                    drCustomProps = oDsCustomProps.Tables["INPUT_MAIN"].NewRow();
                                    drCustomProps["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                    drCustomProps["OBJECT_TYPE"] = 33;
                                    drCustomProps["OBJECT_ID"] = iOrderItemTypeId;
                                    oDsCustomProps.Tables["INPUT_MAIN"].Rows.Add(drCustomProps);

                                    for (int j = 0; j < drFind.Length; j++)
                                    {
                                        drCustomProps = oDsCustomProps.Tables["INPUT_PROPERTIES"].NewRow();
                                        drCustomProps["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                        drCustomProps["CHAR_FIELD"] = drFind[j]["CHAR_FIELD"].ToString();
                                        drCustomProps["CHAR_VALUE"] = drFind[j]["CHAR_VALUE"].ToString();
                                        drCustomProps["LOV_ID"] = drFind[j]["LOV_ID"];
                                        oDsCustomProps.Tables["INPUT_PROPERTIES"].Rows.Add(drCustomProps);
                                    }
                                    oDsCustomProps.AcceptChanges();

                                    if (oCProperties.ValidateSaveCustomProperties(ref oDsCustomProps) != CEnumerator.ReturnCode.Successful)
                                    {
                                        bValidate = false;
                                    }
                                }
                            }
                        }
                    }

                    // Both lists are joined in input order, for example items "21,22" and types
                    // "5,5".
                    sListOrderTypeIds = string.Join(",", oListUpdateOrderTypeIds);
                    sListOrderItemIds = string.Join(",", oListUpdateOrderItemIds);

                    // Order item count.
                    oList.Add(sListOrderItemIds);
                    // Query 50 is sent first and query 25 second, so table 0 of the result holds
                    // the item count and table 1 holds the type count.
                    oList.Add(iOrderId.ToString());
                    oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 50, oList));

                    // Order type count.
                    iTableCount = 2;
                    oList = new List<string>();
                    oList.Add(sListOrderTypeIds);
                    oListSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Orders, 25, oList));
                    // Both queries go through one GetData call, and the checks below run only when
                    // exactly two tables come back.
                    oDsTemp = oDBM.GetData(oListSql, false);

                    if (oDsTemp != null &&
                        oDsTemp.Tables.Count == iTableCount &&
                        oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // Uses the same item check as the REMOVE region: the distinct ORD_ITEM_ID
                        // count of the update rows must equal table 0's COUNT, or message 316 is
                        // added.
                        Int32.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iOrderItemCount);
                        oDataTable = oDsInput.Tables["UPDATE_ORDER_TYPE"].DefaultView.ToTable(true,
                            new string[] { "ORD_ITEM_ID" });

                        if (oDataTable.Rows.Count != iOrderItemCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 316, null, 1));
                            bValidate = false;
                        }

                        if (sListOrderTypeIds.Length > 0)
                        {
                            // The type check reads table 1. Its COUNT must equal the distinct
                            // ORDER_TYPE_ID values of the update rows; for types 5 and 5 that is
                            // 1.
                            Int32.TryParse(oDsTemp.Tables[1].Rows[0]["COUNT"].ToString(), out iOrderTypeCount);
                            oDataTable = new DataTable();
                            oDataTable = oDsInput.Tables["UPDATE_ORDER_TYPE"].DefaultView.ToTable(true,
                                new string[] { "ORDER_TYPE_ID" });

                            if (iOrderTypeCount != oDataTable.Rows.Count)
                            {
                                if (iProjectEnquiry == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 317, null, 1));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 318, null, 1));
                                }
                                bValidate = false;
                            }
                        }
                    }
                }

                #endregion UPDATE_ORDER_TYPE

                #region Final Exit

                // Determine Validation Code.
                if (bValidate)
                {
                    // Reached only when no check cleared the flag and no exception was thrown.
                    oCode = CEnumerator.ReturnCode.Successful;
                }

                #endregion Final Exit
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of message 1, and the method
                // returns the initial ExceptionError code.
                oListMessage = new List<string>();
                oListMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, oListMessage, 1));
                return oCode;
            }
            finally
            {
                // Destroy All Local Objects.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RemoveOnCompletion);
                // Runs on every exit path, including the early return and the catch block. Only
                // the local references are released here; moBaton and its messages are left as
                // they are.
                oDiag = null;
                oDsTemp = null;
                oList = null;
                oDsMain = null;
                oDataTable = null;
                oListOrderTypeIds = null;
                oListUpdateOrderTypeIds = null;
                oListUpdateOrderItemIds = null;
                oListRemoveOrderItemIds = null;
                oDsOrder = null;
                oDsSQL = null;
                drSelect = null;
                oDBM = null;
                oListSql = null;
                oListMessage = null;
                oDsCustomProps = null;
                oCProperties = null;
            }

            return oCode;
        }
    }
}
