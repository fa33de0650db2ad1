/*
 * Adds, edits or deletes one bill-of-quantity item together with its area-wise quantities, rate
 * split-ups, attachments, images and custom properties, then writes an audit entry. ManageBOQ
 * validates the request and finds the item's BOQ id, item type and internal revision: for ADD from
 * the request and the BOQ_HDR row, otherwise from the stored item row. It then collects every SQL
 * statement in one list before writing anything. Files given by URL are registered through
 * CDocument while that list is built, so an upload failure ends the call before any transaction
 * opens. The list runs in one transaction together with the custom-property save, and the finally
 * block rolls that transaction back whenever the method leaves it open.
 */
using Formatting = Newtonsoft.Json.Formatting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_DataContract.BillOfQuantity;
using Wrench_MessageBank;
using Wrench_DataContract.CustomProperties;

using Newtonsoft.Json;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        /// <summary>
        /// Returns SUCCESS only after the transaction commits. On ADD the new item id is written
        /// back into oBOQItem.boqItemDetails.BOQ_ITEM_ID, and uploaded file ids are written into
        /// the attachment and image entries, so the caller can read them after the call.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageBOQ(Wrench_DataContract.BillOfQuantity.BOQItem oBOQItem)
        {
            // Starts as FAILURE so that every early return below reports failure; it becomes
            // SUCCESS only after all statements and custom properties have been saved.
            Wrench_Shared.CEnumerator.ReturnCode _ReturnCode = CEnumerator.ReturnCode.FAILURE;
            // Tracks the open transaction: SUCCESS means it was started and has not yet been
            // committed or rolled back. The finally block reads it to decide whether to roll back,
            // so every path that ends the transaction must first reset it to NOT_SET.
            Wrench_Shared.CEnumerator.ReturnCode RCTransaction = CEnumerator.ReturnCode.NOT_SET;
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager _CDBManger = null;
            CTools _CTools = new CTools(ref moBaton);
            CDocument _CDocument = null;
            CustomProperty oCustomProperties = null;


            DataSet oDS = null;
            DataSet oExistingDS = null;
            DataSet oNewDS = null;
            DataSet oOldData = null;
            List<string> lsParameters;

            List<string> lsQueries = new List<string>();
            List<string> lsInputData, lsUpdateData;

       
            // Stays -1 until it is read, from the request on ADD or from the stored item row on
            // EDIT and DELETE.
            int iBOQId = -1;
            // On ADD this becomes a newly issued id; on EDIT and DELETE it is the request's id.
            // Every child statement below is keyed by it.
            int iBOQItemId = -1;
            // Revision read from BOQ_HDR on ADD or from the stored item row otherwise; passed to
            // the custom-property header and to LogOperation.
            int iIntRevNo = 0;
            // Reset to -1 before each upload, so one entry never picks up the file id of an
            // earlier entry.
            int iFileId = -1;

            // 0 marks a header item and 1 a line item, as the audit text below shows. Only line
            // items carry pricing fields and custom properties.
            int iBOQItemType = -1;
            // Stays 0 for an item without a positive parent id; otherwise it is set to one more
            // than the parent's stored LEVEL.
            int iLevel = 0;
            string sAuditChange = string.Empty;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                _CDBManger = new CDBManager(ref moBaton);

                // Validation runs before any database read, so an invalid request returns FAILURE
                // with no transaction opened.
                if (ValidateManageBOQ(oBOQItem) == CEnumerator.ReturnCode.FAILURE)
                {
                    return _ReturnCode;
                }

                // On ADD no stored row exists yet, so the BOQ id and item type are taken from the
                // request rather than read from the database.
                if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                {
                    iBOQId = (int)oBOQItem.boqItemDetails.BOQ_ID;
                    iBOQItemType = (int)oBOQItem.boqItemDetails.BOQ_ITEM_TYPE;
                    oDS = new DataSet();
                    // The parameter set serves as the filter for the single-field lookup that
                    // follows.
                    CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ID, CEnumerator.DBManager.DataTypes.INT, iBOQId.ToString());

                    // Reads INT_REV_NO from the BOQ_HDR row whose BOQ_ID matches, so that a new
                    // item's custom properties and audit entry carry the header's current
                    // revision.
                    _CDBManger.GetFieldValue<int>("BOQ_HDR", "INT_REV_NO", ref iIntRevNo, oDS);
                    // The new item id is obtained before any statement is built, because the
                    // insert and every child row queued later use it.
                    iBOQItemId = GetNextId(CEnumerator.BillOfQuantity.Identifiers.ITEM_ID, 1);
                    // Only a positive parent id places the item below another item; null or 0
                    // leaves it at level 0.
                    if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && (int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID > 0)
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                            ((int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID).ToString());
                        // Looks up the parent's own LEVEL by its BOQ_ITEM_ID. For example, a
                        // parent stored at level 2 yields 3 for the new child.
                        _CDBManger.GetFieldValue<int>("BOQ_ITEM_DTL", "LEVEL", ref iLevel, oDS);
                        iLevel = iLevel + 1;

                    }

                    // A fresh DataSet holds the insert's column values; each MakeParm call adds
                    // one named, typed value.
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT, iBOQItemId.ToString());
                    CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ID, CEnumerator.DBManager.DataTypes.INT, iBOQId.ToString());
                    CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_TYPE, CEnumerator.DBManager.DataTypes.INT, oBOQItem.boqItemDetails.BOQ_ITEM_TYPE.ToString());

                    if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && (int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID > 0)
                    {
                        // The parent column is set only for a positive parent id; otherwise the
                        // new row gets no parent value from this statement.
                        CSQLManager.MakeParm(ref oDS, "BOQ_PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.INT,
                            ((int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID).ToString() );
                    }

                    CSQLManager.MakeParm(ref oDS, "LEVEL", CEnumerator.DBManager.DataTypes.INT, iLevel.ToString());

                    CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_CODE", CEnumerator.DBManager.DataTypes.STRING,
                        oBOQItem.boqItemDetails.BOQ_ITEM_CODE);
                    CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING,
                        oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION);
                    CSQLManager.MakeParm(ref oDS, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.REMARKS);

                    // The request's item type decides the columns. Header items (type 0) receive
                    // only code, description, remarks, level and the creation stamp, while line
                    // items (type 1) also get status ADDED and the pricing fields.
                    if ((int)oBOQItem.boqItemDetails.BOQ_ITEM_TYPE == 1)
                    {
                        CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ItemStatus.ADDED).ToString());
                        if (oBOQItem.boqItemDetails.UOM_ID != null)
                            CSQLManager.MakeParm(ref oDS, "UOM_ID", CEnumerator.DBManager.DataTypes.INT, ((int)oBOQItem.boqItemDetails.UOM_ID).ToString());
                        if (oBOQItem.boqItemDetails.CURRENCY_ID != null)
                            CSQLManager.MakeParm(ref oDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.INT,
                                oBOQItem.boqItemDetails.CURRENCY_ID.ToString());
                        CSQLManager.MakeParm(ref oDS, "MAKE", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.MAKE);
                        CSQLManager.MakeParm(ref oDS, "MODEL", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.MODEL);
                       
                        // A rate-only line item stores QTY as the text "Null" instead of a number,
                        // whatever QTY the request holds.
                        if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && (int)oBOQItem.boqItemDetails.IS_RATE_ONLY == 1)
                        {
                            CSQLManager.MakeParm(ref oDS, "QTY", CEnumerator.DBManager.DataTypes.DECIMAL, "Null");
                        }
                        else
                        {
                            if (oBOQItem.boqItemDetails.QTY != null)
                                CSQLManager.MakeParm(ref oDS, "QTY", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    oBOQItem.boqItemDetails.QTY.ToString());
                        }

                        if (oBOQItem.boqItemDetails.RATE != null)
                            CSQLManager.MakeParm(ref oDS, "RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                oBOQItem.boqItemDetails.RATE.ToString());

                        // decimal.MinValue counts as "not supplied" here, the same as null, so
                        // neither value creates a tax column.
                        if (oBOQItem.boqItemDetails.TAX_PERCENTAGE != null && oBOQItem.boqItemDetails.TAX_PERCENTAGE != decimal.MinValue)
                            CSQLManager.MakeParm(ref oDS, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                oBOQItem.boqItemDetails.TAX_PERCENTAGE.ToString());
                        if (oBOQItem.boqItemDetails.TAX_AMOUNT != null && oBOQItem.boqItemDetails.TAX_AMOUNT != decimal.MinValue)
                            CSQLManager.MakeParm(ref oDS, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DECIMAL,
                                oBOQItem.boqItemDetails.TAX_AMOUNT.ToString());

                        if (oBOQItem.boqItemDetails.ESTIMATED_RATE != null)
                            CSQLManager.MakeParm(ref oDS, "ESTIMATED_RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                ((decimal)oBOQItem.boqItemDetails.ESTIMATED_RATE).ToString());
                        CSQLManager.MakeParm(ref oDS, "MATERIAL_CODE", CEnumerator.DBManager.DataTypes.STRING,
                            oBOQItem.boqItemDetails.MATERIAL_CODE);

                        if (oBOQItem.boqItemDetails.BOQ_TYPE_ID != null)
                            CSQLManager.MakeParm(ref oDS, "BOQ_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, ((int)oBOQItem.boqItemDetails.BOQ_TYPE_ID).ToString());

                        CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_SHORT_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.BOQ_ITEM_SHORT_DESCRIPTION);
                        if (oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID != null)
                            CSQLManager.MakeParm(ref oDS, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INT,
                                ((int)oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID).ToString()); 

                    }
                    // The creation stamp is the current user from the shared baton and a date
                    // taken at day accuracy.
                    CSQLManager.MakeParm(ref oDS, "CREATED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                        _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));


                    // Builds the statement for BOQ_ITEM_DTL from the table name and the parameter
                    // set. It is only queued here and runs inside the transaction further down.
                    lsQueries.Add(CSQLManager.GetSQL("BOQ_ITEM_DTL", oDS));

                }
                else
                {
                    // EDIT and DELETE both act on an existing item, so its stored row is loaded
                    // first by the request's item id.
                    iBOQItemId = (int)oBOQItem.boqItemDetails.BOQ_ITEM_ID;
                    lsParameters = new List<string>();
                    lsParameters.Add(iBOQItemId.ToString());

                    oOldData = _CDBManger.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.GET_BOQ_ITEM_DETAILS, lsParameters), false);


                    // An unknown item id adds INVALID_BOQ_ITEM_ID to the baton messages and
                    // returns before anything is queued or any transaction starts.
                    if (oOldData == null || oOldData.Tables.Count == 0 || oOldData.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.Messages.INVALID_BOQ_ITEM_ID
                        , null, (int)CEnumerator.LoggerType.Error));
                        return _ReturnCode;
                    }

                    // The stored BOQ id, item type and revision replace anything in the request.
                    // TryParse leaves 0 for an empty or non-numeric value, so a blank
                    // BOQ_ITEM_TYPE is handled as a header item.
                    int.TryParse(oOldData.Tables[0].Rows[0]["BOQ_ID"].ToString(), out iBOQId);
                    int.TryParse(oOldData.Tables[0].Rows[0]["BOQ_ITEM_TYPE"].ToString(), out iBOQItemType);
                    int.TryParse(oOldData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);

                    // DELETE queues five statements, all given only the item id: the item detail
                    // row, rate split-ups, area-wise quantities, mapped budgets and related
                    // objects. They run in the same transaction as the rest.
                    if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                    {
                        lsParameters = new List<string>();
                        lsParameters.Add(iBOQItemId.ToString());
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_HDR,
                            lsParameters));
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_RATE_SPLITUP_DTL, lsParameters));
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_AREAWISE_QUANTITY_DTL, lsParameters));
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.delete_mapped_budgets_to_boq_item,
                            lsParameters));
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.delete_item_related_objects,
                            lsParameters));
                    }
                    else if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                    {
                        // As on ADD, the level is recomputed from the parent's stored LEVEL, but
                        // only when the request carries a positive parent id.
                        if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && (int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID > 0)
                        {
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                ((int)oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID).ToString());
                            _CDBManger.GetFieldValue<int>("BOQ_ITEM_DTL", "LEVEL", ref iLevel, oDS);
                            iLevel = iLevel + 1;

                        }

                        oDS = new DataSet();
                        // Any non-null parent id, including 0, rewrites both the parent and the
                        // level. A parent of 0 therefore writes parent 0 at level 0, while a null
                        // parent leaves both columns unchanged.
                        if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_PARENT_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LEVEL, CEnumerator.DBManager.DataTypes.INT, iLevel.ToString());
                        }


                        // Code and description change only when a non-empty value is sent, so an
                        // edit cannot clear them. REMARKS is checked only for null, so an empty
                        // string does clear it.
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_CODE != null && oBOQItem.boqItemDetails.BOQ_ITEM_CODE.Length > 0)
                            CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_CODE", CEnumerator.DBManager.DataTypes.STRING,
                                oBOQItem.boqItemDetails.BOQ_ITEM_CODE);
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION != null && oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION.Length > 0)
                            CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING,
                                oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION);

                        if (oBOQItem.boqItemDetails.REMARKS != null)
                            CSQLManager.MakeParm(ref oDS, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.REMARKS);

                        // The stored item type decides whether pricing fields may be edited, so a
                        // type sent in the request cannot turn a header into a line item.
                        if (iBOQItemType == 1)
                        {
                            if (oBOQItem.boqItemDetails.UOM_ID != null)
                                CSQLManager.MakeParm(ref oDS, "UOM_ID", CEnumerator.DBManager.DataTypes.INT, ((int)oBOQItem.boqItemDetails.UOM_ID).ToString());
                            if (oBOQItem.boqItemDetails.CURRENCY_ID != null)
                                CSQLManager.MakeParm(ref oDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oBOQItem.boqItemDetails.CURRENCY_ID).ToString());
                            if (oBOQItem.boqItemDetails.MAKE != null)
                                CSQLManager.MakeParm(ref oDS, "MAKE", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.MAKE);
                            if (oBOQItem.boqItemDetails.MODEL != null)
                                CSQLManager.MakeParm(ref oDS, "MODEL", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.MODEL);

                            // Marking a line item rate-only on edit sets QTY to the text "Null";
                            // the area-wise quantities are then removed further down.
                            if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && (int)oBOQItem.boqItemDetails.IS_RATE_ONLY == 1)
                            {
                                CSQLManager.MakeParm(ref oDS, "QTY", CEnumerator.DBManager.DataTypes.DECIMAL, "Null");
                            }
                            else
                            {
                                if (oBOQItem.boqItemDetails.QTY != null)
                                CSQLManager.MakeParm(ref oDS, "QTY", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemDetails.QTY).ToString());
                            }

                            if (oBOQItem.boqItemDetails.RATE != null)
                                CSQLManager.MakeParm(ref oDS, "RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemDetails.RATE).ToString());
                            // Unlike the ADD path, only null is skipped here, so any other
                            // supplied decimal is written as sent.
                            if (oBOQItem.boqItemDetails.TAX_PERCENTAGE != null)
                                CSQLManager.MakeParm(ref oDS, "TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemDetails.TAX_PERCENTAGE).ToString());
                            if (oBOQItem.boqItemDetails.TAX_AMOUNT != null)
                                CSQLManager.MakeParm(ref oDS, "TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemDetails.TAX_AMOUNT).ToString());

                            if (oBOQItem.boqItemDetails.ESTIMATED_RATE != null)
                                CSQLManager.MakeParm(ref oDS, "ESTIMATED_RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemDetails.ESTIMATED_RATE).ToString());

                            if (oBOQItem.boqItemDetails.MATERIAL_CODE != null)
                                CSQLManager.MakeParm(ref oDS, "MATERIAL_CODE", CEnumerator.DBManager.DataTypes.STRING,
                                    oBOQItem.boqItemDetails.MATERIAL_CODE);

                            if (oBOQItem.boqItemDetails.BOQ_TYPE_ID != null)
                                CSQLManager.MakeParm(ref oDS, "BOQ_TYPE_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oBOQItem.boqItemDetails.BOQ_TYPE_ID).ToString());

                            if(oBOQItem.boqItemDetails.BOQ_ITEM_SHORT_DESCRIPTION != null)
                                 CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_SHORT_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oBOQItem.boqItemDetails.BOQ_ITEM_SHORT_DESCRIPTION);

                            if (oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID != null)
                                CSQLManager.MakeParm(ref oDS, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID).ToString());
                        }


                        // The editor stamp is added on every edit, whichever other fields the
                        // request supplied.
                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));

                        // An update is queued only when the parameter set has at least one row to
                        // put into the set clause.
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            lsParameters = new List<string>();

                            // The set clause is built from the parameter set and the client's time
                            // zone. The item id follows it as the second parameter, and the
                            // UPDATE_BOQ_ITEM_DTL template depends on that order.
                            lsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDS));
                            lsParameters.Add(iBOQItemId.ToString());
                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.UPDATE_BOQ_ITEM_DTL, lsParameters));
                        }

                        if (iBOQItemType == 1)
                        {
                            // For a rate-only line item, every area-wise quantity row of the item
                            // is deleted in the same transaction, so no area quantities stay
                            // behind on an item with no quantity.
                            if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && (int)oBOQItem.boqItemDetails.IS_RATE_ONLY == 1)
                            {
                                lsParameters = new List<string>();
                                lsParameters.Add(iBOQItemId.ToString());
                                lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_AREA_QTY_DTL, lsParameters));
                            }
                        }

                    }
                }

                // Header items on ADD or EDIT also queue DISABLED_CHILD_ITEMS for this item id;
                // DELETE does not queue it.
                if (iBOQItemType == 0 && (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD 
                    || oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT))
                {
                    lsParameters = new List<string>();
                    lsParameters.Add(iBOQItemId.ToString());
                    lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DISABLED_CHILD_ITEMS, lsParameters));

                }

                // Each area-quantity entry carries its own OPERATION_ID, separate from the item's
                // operation. Entries whose operation is not ADD, DELETE or EDIT queue nothing.
                if (oBOQItem.boqItemAreaQuantity != null && oBOQItem.boqItemAreaQuantity.Count > 0)
                {
                    for (int i = 0; i < oBOQItem.boqItemAreaQuantity.Count; i++)
                    {

                        if (oBOQItem.boqItemAreaQuantity[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                        {
                            // An ADD with a null or decimal.MinValue quantity is skipped without
                            // any message.
                            if (oBOQItem.boqItemAreaQuantity[i].QTY != null && oBOQItem.boqItemAreaQuantity[i].QTY != decimal.MinValue)
                            {
                                oDS = new DataSet();

                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                    iBOQItemId.ToString());
                                // ORD_AREA_ID is cast from its nullable form, so it must hold a
                                // value for every ADD, DELETE and EDIT entry that reaches a cast.
                                CSQLManager.MakeParm(ref oDS, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oBOQItem.boqItemAreaQuantity[i].ORD_AREA_ID).ToString());
                                CSQLManager.MakeParm(ref oDS, "QTY", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemAreaQuantity[i].QTY).ToString());
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT,
                                    moBaton.iUserId.ToString());
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                    _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));
                                lsQueries.Add(CSQLManager.GetSQL("BOQ_ITEM_AREA_QTY", oDS));
                            }
                        }
                        else if (oBOQItem.boqItemAreaQuantity[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                        {
                            // Deleting removes the row that matches both the item id and the area
                            // id, in that parameter order.
                            lsParameters = new List<string>();
                            lsParameters.Add(iBOQItemId.ToString());
                            lsParameters.Add(((int)oBOQItem.boqItemAreaQuantity[i].ORD_AREA_ID).ToString());
                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_AREA_QTY, lsParameters));
                        }
                        else if (oBOQItem.boqItemAreaQuantity[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                        {
                            // An area edit can change only QTY; if QTY is null the entry queues
                            // nothing, not even an editor stamp.
                            if (oBOQItem.boqItemAreaQuantity[i].QTY != null)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.QTY, CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemAreaQuantity[i].QTY).ToString());
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT,
                                    moBaton.iUserId.ToString());
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                    _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));

                                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                {
                                    lsParameters = new List<string>();
                                    // Parameters are the set clause, the item id, then the area
                                    // id, which is the order the UPDATE_BOQ_ITEM_AREA_QTY_DTL
                                    // template takes.
                                    lsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                                    lsParameters.Add(iBOQItemId.ToString());
                                    lsParameters.Add(((int)oBOQItem.boqItemAreaQuantity[i].ORD_AREA_ID).ToString());
                                    lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.UPDATE_BOQ_ITEM_AREA_QTY_DTL, lsParameters));
                                }
                            }


                            


                        }


                        
                    }

                }


                // Rate split-ups are handled like area quantities, but each entry is identified by
                // its RATE_TYPE_ID within the item.
                if (oBOQItem.boqItemRateSplitUp != null && oBOQItem.boqItemRateSplitUp.Count > 0)
                {
                    for (int i = 0; i < oBOQItem.boqItemRateSplitUp.Count; i++)
                    {

                        if (oBOQItem.boqItemRateSplitUp[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                        {
                            // An ADD is queued only when BOQ_ITEM_RATE is non-null. If the rate is
                            // decimal.MinValue the row is still inserted, only without a rate
                            // column, because the inner check also excludes that value.
                            if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE != null)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                    iBOQItemId.ToString());
                                CSQLManager.MakeParm(ref oDS, "RATE_TYPE_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID).ToString());
                                if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE != null && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE != decimal.MinValue)
                                    CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                        ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE).ToString());
                                if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE != null && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE != decimal.MinValue)
                                    CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                        ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE).ToString());
                                if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT != null && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT != decimal.MinValue)
                                    CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DECIMAL,
                                        ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT).ToString());


                                 CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT,
                                        moBaton.iUserId.ToString());
                                 CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                        _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));



                                lsQueries.Add
                                (CSQLManager.GetSQL("BOQ_ITEM_RATE_SPLITUP", oDS));
                            }
                        }
                        else if (oBOQItem.boqItemRateSplitUp[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                        {
                            // A split-up is deleted by the pair of item id and rate type id.
                            lsParameters = new List<string>();
                            lsParameters.Add(iBOQItemId.ToString());
                            lsParameters.Add(((int)oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID).ToString());
                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_RATE_SPLITUP, lsParameters));
                        }
                        else if (oBOQItem.boqItemRateSplitUp[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                        {

                            // The edit sets only the supplied rate and tax fields plus the editor
                            // stamp, keyed afterwards by item id and rate type.
                            oDS = new DataSet();

                            if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE != null)
                                CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_RATE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE).ToString());
                            if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE != null)
                                CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_TAX_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE).ToString());
                            if (oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT != null)
                                CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_TAX_AMOUNT", CEnumerator.DBManager.DataTypes.DECIMAL,
                                    ((decimal)oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT).ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT,
                                     moBaton.iUserId.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                   _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.GENERAL)
                                   );

                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                            {
                                lsParameters = new List<string>();


                                lsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                                lsParameters.Add(iBOQItemId.ToString());

                                // The rate type id is the third parameter, after the set clause
                                // and the item id, matching UPDATE_BOQ_ITEM_RATE_SPLITUP_DTL.
                                lsParameters.Add(((int)oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID).ToString());
                                lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.UPDATE_BOQ_ITEM_RATE_SPLITUP_DTL, lsParameters));
                            }

                        }


                    
                    }

                }

                // One CDocument serves every upload in this loop. An upload failure returns before
                // the transaction starts, so none of the queued statements ever run.
                if (oBOQItem.boqItemAttachments != null && oBOQItem.boqItemAttachments.Count > 0)
                {
                    _CDocument = new CDocument(ref moBaton);
                    for (int i = 0; i < oBOQItem.boqItemAttachments.Count; i++)
                    {
                        if (oBOQItem.boqItemAttachments[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                        {
                            // Only attachments whose OBJECT_TYPE is 49 and that carry a non-empty
                            // FILE_URL are uploaded. All other ADD entries link the OBJECT_ID they
                            // already carry.
                            if (oBOQItem.boqItemAttachments[i].OBJECT_TYPE == 49)
                            {

                                iFileId = -1;
                                if (oBOQItem.boqItemAttachments[i].FILE_URL != null && oBOQItem.boqItemAttachments[i].FILE_URL.Length > 0)
                                {


                                    // Registers the file as a TRANSIENT document from its name and
                                    // URL, and returns the new file id through iFileId.
                                    if (_CDocument.ManageFile(CEnumerator.Document.DocumentType.TRANSIENT, oBOQItem.boqItemAttachments[i].FILE_NAME,
                                        oBOQItem.boqItemAttachments[i].FILE_URL, "", 0, ref iFileId,
                                       "", -1, string.Empty, string.Empty, decimal.Zero, decimal.Zero, 0f, null) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        // A failed upload adds ACTION_FAILED to the baton messages
                                        // and returns FAILURE.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.Messages.ACTION_FAILED
                                        , null, (int)CEnumerator.LoggerType.Error));

                                        return _ReturnCode;

                                    }
                                    else
                                    {

                                        // The uploaded file's id replaces OBJECT_ID, so the link
                                        // row below points at the new file and the caller sees the
                                        // id.
                                        oBOQItem.boqItemAttachments[i].OBJECT_ID = iFileId;
                                    }

                                }


                            }




                            // Each attachment is linked through a BOQ_ITEM_RELATED_OBJECTS row:
                            // item id, object id, object type, link type Attached, description and
                            // creation stamp.
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                iBOQItemId.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT,
                                ((int)oBOQItem.boqItemAttachments[i].OBJECT_ID).ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT,
                                ((int)oBOQItem.boqItemAttachments[i].OBJECT_TYPE).ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LINK_TYPE, CEnumerator.DBManager.DataTypes.INT,
                                ((int)CEnumerator.BillOfQuantity.LinkTypes.Attached).ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.DESCRIPTION, CEnumerator.DBManager.DataTypes.STRING,
                                oBOQItem.boqItemAttachments[i].DESCRIPTION);
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.CREATED_BY, CEnumerator.DBManager.DataTypes.INT,
                                moBaton.iUserId.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.CREATED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));
                            lsQueries.Add(CSQLManager.GetSQL("BOQ_ITEM_RELATED_OBJECTS", oDS));
                        }
                        else if (oBOQItem.boqItemAttachments[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                        {
                            // A link is deleted by four values: item id, object id, object type
                            // and link type Attached, in the order DELETE_BOQ_ITEM_ATTACHMENT
                            // takes them.
                            lsParameters = new List<string>();
                            lsParameters.Add(iBOQItemId.ToString());
                            lsParameters.Add(((int)oBOQItem.boqItemAttachments[i].OBJECT_ID).ToString());
                            lsParameters.Add(((int)oBOQItem.boqItemAttachments[i].OBJECT_TYPE).ToString());
                            lsParameters.Add(((int)CEnumerator.BillOfQuantity.LinkTypes.Attached).ToString());
                            
                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_ATTACHMENT,
                                lsParameters));
                        }
                        else if (oBOQItem.boqItemAttachments[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                        {
                            // An attachment edit can change only DESCRIPTION and adds no editor
                            // stamp, so a null description queues nothing.
                            oDS = new DataSet();
                            if (oBOQItem.boqItemAttachments[i].DESCRIPTION != null)
                                CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.DESCRIPTION, CEnumerator.DBManager.DataTypes.STRING,
                                    oBOQItem.boqItemAttachments[i].DESCRIPTION);

                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                            {
                                lsParameters = new List<string>();
                                lsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                                lsParameters.Add(iBOQItemId.ToString());
                                lsParameters.Add(((int)oBOQItem.boqItemAttachments[i].OBJECT_ID).ToString());
                                lsParameters.Add(((int)oBOQItem.boqItemAttachments[i].OBJECT_TYPE).ToString());
                                lsParameters.Add(((int)CEnumerator.BillOfQuantity.LinkTypes.Attached).ToString());
                                lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.UPDATE_BOQ_ITEM_ATTACHMENT,
                                    lsParameters));
                            }
                        }
                    }
                }

                if(oBOQItem.boqItemImages != null && oBOQItem.boqItemImages.Count > 0)
                {
                     // Images follow the attachment pattern, except that every ADD with a FILE_URL
                     // is uploaded, whatever its object type.
                     _CDocument = new CDocument(ref moBaton);
                    for (int i = 0; i < oBOQItem.boqItemImages.Count; i++)
                    {
                        if (oBOQItem.boqItemImages[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                        {
                            

                                iFileId = -1;
                                if (oBOQItem.boqItemImages[i].FILE_URL != null && oBOQItem.boqItemImages[i].FILE_URL.Length > 0)
                                {


                                    if (_CDocument.ManageFile(CEnumerator.Document.DocumentType.TRANSIENT, oBOQItem.boqItemImages[i].FILE_NAME,
                                        oBOQItem.boqItemImages[i].FILE_URL, "", 0, ref iFileId,
                                       "", -1, string.Empty, string.Empty, decimal.Zero, decimal.Zero, 0f, null) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.Messages.ACTION_FAILED
                                        , null, (int)CEnumerator.LoggerType.Error));

                                        return _ReturnCode;

                                    }
                                    else
                                    {

                                        // The new file id is stored in FILE_ID. An image sent
                                        // without a URL must already carry a FILE_ID, because the
                                        // link row below casts it.
                                        oBOQItem.boqItemImages[i].FILE_ID = iFileId;
                                    }

                                }


                            



                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.BOQ_ITEM_ID, CEnumerator.DBManager.DataTypes.INT,
                                iBOQItemId.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT,
                                ((int)oBOQItem.boqItemImages[i].FILE_ID).ToString());
                            // Image links always use object type IMAGE and link type Image, never
                            // the request's values.
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT,
                                ((int)CEnumerator.BillOfQuantity.ObjectTypes.IMAGE).ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.LINK_TYPE, CEnumerator.DBManager.DataTypes.INT,
                                ((int)CEnumerator.BillOfQuantity.LinkTypes.Image).ToString());
                          
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.CREATED_BY, CEnumerator.DBManager.DataTypes.INT,
                                moBaton.iUserId.ToString());
                            CSQLManager.MakeParm(ref oDS, CSQLManager.PARAMETER_FIELD_NAME.CREATED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                                _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));
                            lsQueries.Add(CSQLManager.GetSQL("BOQ_ITEM_RELATED_OBJECTS", oDS));
                        }
                        else if (oBOQItem.boqItemImages[i].OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                        {
                            // Image links are removed with the same attachment-delete query, given
                            // the image object type and link type so that only the image link
                            // matches.
                            lsParameters = new List<string>();
                            lsParameters.Add(iBOQItemId.ToString());
                            lsParameters.Add(((int)oBOQItem.boqItemImages[i].FILE_ID).ToString());
                            lsParameters.Add(((int)CEnumerator.BillOfQuantity.ObjectTypes.IMAGE).ToString());
                            lsParameters.Add(((int)CEnumerator.BillOfQuantity.LinkTypes.Image).ToString());

                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.DELETE_BOQ_ITEM_ATTACHMENT,
                                lsParameters));
                        }
                       
                    }
                }

                // The header's last-edited stamp is touched only when at least one item statement
                // was queued, and it is appended last so that it runs after them.
                if (lsQueries.Count > 0)
                {
                    // oOldData is reused here only as the parameter set for the header update; the
                    // stored item row it held is no longer needed.
                    oOldData = new DataSet();
                    CSQLManager.MakeParm(ref oOldData, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT,
                            moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oOldData, CSQLManager.PARAMETER_FIELD_NAME.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME,
                        _CTools.GetDate(CEnumerator.TimeAccuracy.DAY, false , CEnumerator.Utilities.CustomDateFormat.GENERAL));
                    if (oOldData != null && oOldData.Tables.Count > 0 && oOldData.Tables[0].Rows.Count > 0)
                    {
                        lsParameters = new List<string>();
                        lsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oOldData));
                        // Parameters are the set clause, then the BOQ id, which comes from the
                        // stored row on EDIT and DELETE.
                        lsParameters.Add(iBOQId.ToString());
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLQueries.Update_BOQ_HDR, lsParameters));
                    }

                }

                // The existing values are captured before the transaction and before any statement
                // runs, so the later comparison sees the item as it was before the edit. Moving
                // this after ExecuteSQL would make the audit compare the new data with itself.
                if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                {
                    oExistingDS = GetOldData(iBOQItemId, iBOQId);
                }


                // If starting the transaction fails, RCTransaction is FAILURE and the finally
                // block attempts no rollback.
                RCTransaction = _CDBManger.DBTransaction(CEnumerator.DBManager.DBTransactionCode.START);
                if (RCTransaction == CEnumerator.ReturnCode.FAILURE)
                {
                    return CEnumerator.ReturnCode.FAILURE;
                }

                // All queued statements run in one call inside the transaction. On failure the
                // method returns while RCTransaction is still SUCCESS, so the finally block rolls
                // everything back.
                if(lsQueries.Count>0 && _CDBManger.ExecuteSQL(lsQueries) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return _ReturnCode;
                }

                // Custom properties are saved only for line items that send some, after the SQL
                // has run and before the commit. A save failure returns FAILURE and the finally
                // block rolls back the transaction.
                if (iBOQItemType == 1 && oBOQItem.boqItemCustomPropertyDetails != null && oBOQItem.boqItemCustomPropertyDetails.Count > 0)
                {
                    CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
                    oCustomProperties = new CustomProperty();
                    oCustomProperties.PROCESS_ID = oBOQItem.PROCESS_ID;
                    oCustomProperties.CustomPropertyHeader = new CustomPropertyHeader();
                    // On ADD this is the newly issued item id, so the properties attach to the new
                    // row.
                    oCustomProperties.CustomPropertyHeader.OBJECT_ID = iBOQItemId;
                    oCustomProperties.CustomPropertyHeader.OBJECT_TYPE = (int) CEnumerator.CustomProperties.CustomPropertyObjects.BILLOFQUANTITYITEM;
                    oCustomProperties.CustomPropertyHeader.INT_REV_NO = iIntRevNo;
                    oCustomProperties.CustomPropertyDetails = oBOQItem.boqItemCustomPropertyDetails;

                    if (oCCustomProperties.SaveCustomProperties(oCustomProperties) != CEnumerator.ReturnCode.SUCCESS)
                        return _ReturnCode;
                }

                // Success is declared only once every write has been done; the commit comes next.
                _ReturnCode = CEnumerator.ReturnCode.SUCCESS;
                if (_ReturnCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (RCTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // RCTransaction is reset before the commit, so the finally block never
                        // rolls back after a commit attempt. A failed commit is logged and returns
                        // FAILURE without any rollback from this method.
                        RCTransaction = CEnumerator.ReturnCode.NOT_SET;
                        if (_CDBManger.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            _CTools.TransactionErrorLogger("Method Name : ManageBOQ" + '\t' + " Transaction Commit Failed");
                            return CEnumerator.ReturnCode.FAILURE;
                        }

                        
                        // Writes the effective id back to the request object. For ADD this is the
                        // only way the caller learns the new id.
                        oBOQItem.boqItemDetails.BOQ_ITEM_ID = iBOQItemId;

                        if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.ADD)
                        {
                            // Builds the audit text from the request. For example, a line item
                            // with code A1 and description Pipe gives "Line Item added  Code:A1
                            // Description:Pipe", with a double space after "added".
                            sAuditChange = ((iBOQItemType == 0) ? "Header Item" : "Line Item") + " added ";

                            sAuditChange += " Code:" + oBOQItem.boqItemDetails.BOQ_ITEM_CODE + " Description:" + oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION;
                        }

                        if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE)
                        {
                            // A delete's audit text uses the code and description sent in the
                            // request, not those of the stored row.
                            sAuditChange = ((iBOQItemType == 0) ? "Header Item" : "Line Item") + " removed ";

                            sAuditChange += " Code:" + oBOQItem.boqItemDetails.BOQ_ITEM_CODE + " Description:" + oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION;
                            
                        }
                        if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.EDIT)
                        {
                            lsInputData = new List<String>();
                            // This tag is passed to ManageLog together with the new and old data
                            // sets.
                            lsInputData.Add("sUpdateManageBOQ");

                            // The request is converted into a data set with the same shape as the
                            // snapshot, so that ManageLog can compare the two.
                            oNewDS = ConvertInputData(oBOQItem);
                            ManageLog(oNewDS, oExistingDS, lsInputData, null);
                            // ManageLog's output is read back from the shared baton's AuditChange
                            // list rather than from a return value.
                            lsUpdateData = moBaton.AuditChange;

                            // The entries are joined with spaces and one trailing semicolon is
                            // removed. For example, "Qty changed;" and "Rate changed;" become "Qty
                            // changed; Rate changed".
                            sAuditChange = string.Join(" ", lsUpdateData);
                            if (sAuditChange != null && sAuditChange.Length > 0 && sAuditChange.EndsWith(";"))
                            {
                                sAuditChange = sAuditChange.Remove(sAuditChange.Length - 1, 1);
                            }

                        }

                        // An empty audit text, such as an edit with no detected changes, writes no
                        // log entry. These steps run after the commit, so an exception here is
                        // caught below while the method still returns SUCCESS.
                        if (sAuditChange != null && sAuditChange.Length > 0)
                            LogOperation((CEnumerator.BillOfQuantity.Operations)oBOQItem.boqItemDetails.OPERATION_ID, iBOQId, iBOQItemId, iIntRevNo, sAuditChange);



                    }
                    
                }
               
                else
                {
                    

                    if (RCTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        RCTransaction = CEnumerator.ReturnCode.NOT_SET;
                        if (_CDBManger.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            _CTools.TransactionErrorLogger("Method Name : ManageBOQ" + '\t' + " Transaction Rollback Failed");
                            return CEnumerator.ReturnCode.FAILURE;
                        }
                    }

                }

            }
            catch (Exception err)
            {
                // The exception text is added as the parameter of EXCEPTION_OCCURRED. The return
                // code stays whatever it was when the exception was thrown, which is FAILURE
                // unless the commit had already succeeded.
                List<string> lsParameter = new List<string>();

                lsParameter.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.Messages.EXCEPTION_OCCURRED, lsParameter,
                    (int)CEnumerator.LoggerType.Error));
            }
            finally
            {
                // Any transaction still open at this point, whether from an early return or an
                // exception, is rolled back. A rollback failure is only logged, since the return
                // value has already been decided.
                if (RCTransaction == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (_CDBManger.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        _CTools.TransactionErrorLogger("Method Name : ManageBOQ" + '\t' + " Transaction Rollback Failed");
                    }
                }

                // Closes the diagnostics span opened by the BEGIN call at the top of the method.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                _CDiagnostics = null;
                _CDBManger = null;
                _CTools = null;

                lsParameters = null;
                lsQueries = null;
                
                oDS = null;
                _CDocument = null;
                oCustomProperties = null;

            }
            // Reached after the catch block; returns FAILURE unless _ReturnCode was set to SUCCESS
            // before the exception.
            return _ReturnCode;
        }


    }
}
