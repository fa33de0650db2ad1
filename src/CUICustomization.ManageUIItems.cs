/*
 * Saves a user's customization of a UI layout. For each item in a CustomUI request, and for the
 * item's default values, filter criteria and criteria values, it turns the requested insert,
 * update or delete into a SQL statement. Statements are only collected while the request is
 * walked, then sent together in one ExecuteSQL call at the end, so no statement from this method
 * runs if validation fails or an exception is raised while building. New rows get ids from
 * GetNextId, and the last item and criterion ids drawn are kept in locals that the nested inserts
 * after them use as parent keys, so the order of building matters. An entry and exit trace wrap
 * the whole run, and errors go to the baton's message list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CUICustomization
    {
        #region User-Customized UI Management
        /// <summary>
        /// Returns Success once every queued statement has run, or when there was nothing to write.
        /// Returns NothingToProcess when validation fails, when ExecuteSQL reports anything but
        /// Success, or when an exception is caught. For items that are not deletes, OPERATION_ID is
        /// rewritten on the caller's own objects, so after the call they show the operation that
        /// was actually chosen.
        /// </summary>
        private CEnumerator.ReturnCode ManageUIItems(Wrench_DataContract.UICustomization.CustomUI ocustomUI)
        {
            // Starts at the failure value so every early return and the catch path report
            // NothingToProcess without setting it again; only the last step of the try block
            // changes it to Success.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.NothingToProcess;
            // The diagnostics, DB manager and tools helpers are each built over the shared
            // moBaton, the same object whose client time zone and message list are used below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet odataset = null;
            DataSet ods = null;
            List<string> modDetails = null;
            // Collects statements in the order they are built: an item's own statement, then its
            // default values, then each filter criterion followed by its criteria values. The list
            // is handed to ExecuteSQL in that order.
            List<string> lstsql = new List<string>();
            List<LogDetails> logDetails = new List<LogDetails>();
            // Id of the UI being customized, copied from the header once validation has passed;
            // the lookup filters and the delete and update parameter lists below are keyed on it.
            int intUIID = -1;
            // Holds the id drawn by the latest item insert in this call and is not reset between
            // items. Default-value inserts use it as their parent key, and it stays -1 until an
            // item insert has happened.
            int intUIITEMID = -1;
            // Same pattern for filter criteria: each criterion insert sets it, and the
            // criteria-value inserts after it read it. It keeps its value across criteria and
            // across items.
            int intFilCritID = -1;
            // Shared by default-value and criteria-value inserts; each insert draws a fresh id
            // into it just before building its row.
            int intDefValueID = -1;
            try
            {
                // The entry trace is written before anything else; the matching exit trace is in
                // finally, so it also runs on early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.T_ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                // On validation failure the method returns at once with NothingToProcess, before
                // any statement is built; finally still writes the exit trace. No message is added
                // here for this case.
                if (ValidateManageUIItems(ocustomUI) != CEnumerator.ReturnCode.Success)
                    return rc;
                intUIID = (int)ocustomUI.uiHeaderInfo.UI_ID;
                // A null or empty item list skips all building. lstsql then stays empty,
                // ExecuteSQL is not called, and the method still returns Success.
                if (ocustomUI.uiItemDetails != null && ocustomUI.uiItemDetails.Count > 0)
                {
                    // Each item is handled completely (lookup, its own statement, then its nested
                    // records) before the next item starts.
                    for (int i = 0; i < ocustomUI.uiItemDetails.Count; i++)
                    {
                        // A fresh DataSet per item, so one item's lookup filter never carries the
                        // parameters of the item before it.
                        ods = new DataSet();
                        // The lookup always filters by the UI. The second condition is UI_ITEM_ID
                        // when the item has one, otherwise CUSTOM_PROPERTY_ID, so an item carrying
                        // both ids is matched on UI_ITEM_ID only.
                        CSQLManager.MakeParm(ref ods, "UI_ID", CEnumerator.DBManager.DataTypes.INT, intUIID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        if (ocustomUI.uiItemDetails[i].UI_ITEM_ID != null)
                            CSQLManager.MakeParm(ref ods, "UI_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        else
                            CSQLManager.MakeParm(ref ods, "CUSTOM_PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        // The row count is taken per item against the stored layout and overwrites
                        // the OPERATION_ID the caller sent, unless it asks for a delete (2). An item that already has a row
                        // for this UI becomes an update (1), and one with no row becomes an insert
                        // (0).
                        if (ocustomUI.uiItemDetails[i].OPERATION_ID != 2)
                        {
                            // Example: if UI 3 already has a stored row for UI_ITEM_ID 7, the
                            // count is 1, so item 7 sent with OPERATION_ID 0 is handled as an
                            // update. On a UI with no such row the count is 0 and the item is
                            // inserted. The count reads the database, not the statements queued
                            // earlier in this loop.
                            if (oDBManager.GetRowCount("UI_CUSTOMIZED_ITEMS", "UI_ID", ods) > 0)
                                ocustomUI.uiItemDetails[i].OPERATION_ID = 1;
                            else
                                ocustomUI.uiItemDetails[i].OPERATION_ID = 0;
                        }
                        // insert
                        if (ocustomUI.uiItemDetails[i].OPERATION_ID == 0)
                        {
                            // Each item insert draws exactly one new id and keeps it in
                            // intUIITEMID, so this item's default-value inserts further down can
                            // point at it.
                            intUIITEMID = GetNextId(CEnumerator.UICustomization.Identifiers.UI_CUSTOMIZED_ITEM_ID, 1); // get the next UI_CUSTOMIZED_ITEM_ID
                            odataset = new DataSet();
                            CSQLManager.MakeParm(ref odataset, "UI_CUSTOMIZED_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, intUIITEMID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Uses the header's UI_ID directly instead of intUIID; both come from
                            // the same header field.
                            CSQLManager.MakeParm(ref odataset, "UI_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiHeaderInfo.UI_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Every column after the id and the UI is optional. A null value, or
                            // an empty display name, leaves the column out of the parameter set
                            // instead of writing null or an empty string.
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_ID != null)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                CSQLManager.MakeParm(ref odataset, "CUSTOM_PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_GROUP_ID != null)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_GROUP_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The request field UI_ITEM_PROPERTY_DISPLAY_NAME is written to the
                            // column UI_ITEM_DISPLAY_NAME; the update branch uses the same
                            // mapping.
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME != null && ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME.Length > 0)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_DISPLAY_NAME", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME, CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE != null)
                                CSQLManager.MakeParm(ref odataset, "IS_MANDATORY_ATTRIBUTE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].IS_READ_ONLY_ATTRIBUTE != null)
                                CSQLManager.MakeParm(ref odataset, "IS_READ_ONLY_ATTRIBUTE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].IS_READ_ONLY_ATTRIBUTE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].PINNED != null)
                                CSQLManager.MakeParm(ref odataset, "PINNED", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].PINNED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].DISPLAY_ORDER != null)
                                CSQLManager.MakeParm(ref odataset, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].DISPLAY_ORDER.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_FILE_ID != null)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_FILE_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Builds the statement for UI_CUSTOMIZED_ITEMS from the collected
                            // parameters. It is only queued here and runs with all the others at
                            // the end.
                            lstsql.Add(CSQLManager.GetSQL("UI_CUSTOMIZED_ITEMS", odataset));
                        }
                        else if (ocustomUI.uiItemDetails[i].OPERATION_ID == 2) // delete
                        {
                            // The delete's key depends on which id the item carries. When
                            // CUSTOM_PROPERTY_ID is set, it is used with the
                            // UPDATE_CUSTOMIZED_UI_ITEM procedure number. Otherwise UI_ITEM_ID is
                            // used with DELETE_CUSTOMIZED_UI_ITEM. Both lists start with the UI
                            // id. Note that this prefers CUSTOM_PROPERTY_ID, while the lookup
                            // above prefers UI_ITEM_ID.
                            if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                            {
                                modDetails = new List<string> { intUIID.ToString(), ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID.ToString() };
                                lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.UPDATE_CUSTOMIZED_UI_ITEM, modDetails));
                            }
                            else
                            {
                                modDetails = new List<string> { intUIID.ToString(), ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString() };
                                lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.DELETE_CUSTOMIZED_UI_ITEM, modDetails));
                            }
                        }
                        else if (ocustomUI.uiItemDetails[i].OPERATION_ID == 1) // update
                        {
                            // The update parameters hold only the columns to change. Neither the
                            // UI id nor the item key is added here; the key is passed separately
                            // in modDetails below.
                            odataset = new DataSet();
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_GROUP_ID != null)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_GROUP_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME != null && ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME.Length > 0)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_DISPLAY_NAME", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].UI_ITEM_PROPERTY_DISPLAY_NAME, CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE != null)
                                CSQLManager.MakeParm(ref odataset, "IS_MANDATORY_ATTRIBUTE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].IS_READ_ONLY_ATTRIBUTE != null)
                                CSQLManager.MakeParm(ref odataset, "IS_READ_ONLY_ATTRIBUTE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].IS_READ_ONLY_ATTRIBUTE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].PINNED != null)
                                CSQLManager.MakeParm(ref odataset, "PINNED", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].PINNED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].DISPLAY_ORDER != null)
                                CSQLManager.MakeParm(ref odataset, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].DISPLAY_ORDER.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (ocustomUI.uiItemDetails[i].UI_ITEM_FILE_ID != null)
                                CSQLManager.MakeParm(ref odataset, "UI_ITEM_FILE_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].UI_ITEM_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // If every optional field was null or empty, no parameter was added
                            // and the item gets no update statement at all. This guard means
                            // GetSetStatement is only called when there is something to set.
                            if (odataset != null && odataset.Tables.Count > 0 && odataset.Tables[0].Rows.Count > 0)
                            {
                                // The first modDetails entry is the SET text built from the
                                // parameters, using the client time zone from the baton. The
                                // second is the item key: CUSTOM_PROPERTY_ID if present, otherwise
                                // UI_ITEM_ID. Unlike the delete, no UI id is passed.
                                modDetails = new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, odataset) };
                                if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                    modDetails.Add((int)ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID + "");
                                else
                                    modDetails.Add(ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString());
                                // The same UPDATE_CUSTOMIZED_UI_ITEM_BY_ID procedure number is
                                // used below for default-value, filter-criterion and
                                // criteria-value updates, with differently shaped lists: two
                                // entries here, four for filter criteria.
                                lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.UPDATE_CUSTOMIZED_UI_ITEM_BY_ID, modDetails));
                            }
                        }
                        // Default values are processed for every item, whatever the item's own
                        // operation was, including deleted items. Their OPERATION_ID is used as
                        // sent, with no database lookup, and values other than 0, 1 and 2 add no
                        // statement.
                        if (ocustomUI.uiItemDetails[i].uiItemDefaultValues != null && ocustomUI.uiItemDetails[i].uiItemDefaultValues.Count > 0)
                        {
                            for (int j = 0; j < ocustomUI.uiItemDetails[i].uiItemDefaultValues.Count; j++)
                            {
                                if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].OPERATION_ID == 0) // insert
                                {
                                    // A new id for each default value; intDefValueID is
                                    // overwritten by each insert.
                                    intDefValueID = GetNextId(CEnumerator.UICustomization.Identifiers.DEFAULT_VALUE_ID, 1); // get the next DEFAULT_VALUE_ID
                                    odataset = new DataSet();
                                    CSQLManager.MakeParm(ref odataset, "DEFAULT_VALUE_ID", CEnumerator.DBManager.DataTypes.INT, intDefValueID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // The parent key is intUIITEMID. Example: if this item was
                                    // just inserted with id 40, its new default values get
                                    // UI_CUSTOMIZED_ITEM_ID 40. If the item was classed as an
                                    // update, the value is whatever the last item insert in this
                                    // call drew, or -1 if there was none.
                                    CSQLManager.MakeParm(ref odataset, "UI_CUSTOMIZED_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, intUIITEMID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // PROPERTY_VALUE is written only when it is non-empty.
                                    // PROPERTY_KEY_VALUE is written whenever it is not null, so a
                                    // key of 0 is still stored.
                                    if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE != null && ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "DEFAULT_PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_KEY_VALUE != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    lstsql.Add(CSQLManager.GetSQL("UI_CUSTOMIZED_ITEM_DEFAULT_VALUES", odataset));
                                }
                                else if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].OPERATION_ID == 2) // delete
                                {
                                    // The delete list is the UI id plus the owning item's key
                                    // (CUSTOM_PROPERTY_ID, otherwise UI_ITEM_ID), with the
                                    // DELETE_CUSTOMIZED_UI_ITEM procedure number. Nothing from the
                                    // default value itself is passed.
                                    modDetails = new List<string> { intUIID.ToString() };
                                    if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                        modDetails.Add((int)ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID + "");
                                    else
                                        modDetails.Add(ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString());
                                    lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.DELETE_CUSTOMIZED_UI_ITEM, modDetails));
                                }
                                else if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].OPERATION_ID == 1) // update
                                {
                                    // Only the value columns go into this update. The statement is
                                    // keyed by the owning item's id, not by any id of the default
                                    // value.
                                    odataset = new DataSet();
                                    if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE != null && ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "DEFAULT_PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_KEY_VALUE != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiItemDefaultValues[j].PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // Same guard as the item update: a default value with no
                                    // non-empty value and no key produces no statement.
                                    if (odataset != null && odataset.Tables.Count > 0 && odataset.Tables[0].Rows.Count > 0)
                                    {
                                        modDetails = new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, odataset) };
                                        if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                            modDetails.Add((int)ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID + "");
                                        else
                                            modDetails.Add(ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString());
                                        lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.UPDATE_CUSTOMIZED_UI_ITEM_BY_ID, modDetails));
                                    }
                                }
                            }

                        }
                        // Filter criteria, like default values, are processed for every item
                        // whatever its operation, and use their own OPERATION_ID without a lookup.
                        if (ocustomUI.uiItemDetails[i].uiFilterCriteria != null && ocustomUI.uiItemDetails[i].uiFilterCriteria.Count > 0)
                        {
                            for (int j = 0; j < ocustomUI.uiItemDetails[i].uiFilterCriteria.Count; j++)
                            {
                                if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATION_ID == 0) // insert
                                {
                                    // The new id is kept in intFilCritID so that this criterion's
                                    // criteria-value inserts, built right after it, link to it.
                                    intFilCritID = GetNextId(CEnumerator.UICustomization.Identifiers.UI_FILTER_CRITERIA_ID, 1); // get the next UI_FILTER_CRITERIA_ID
                                    odataset = new DataSet();
                                    CSQLManager.MakeParm(ref odataset, "UI_FILTER_CRITERIA_ID", CEnumerator.DBManager.DataTypes.INT, intFilCritID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // Same rule as the other inserts: null or empty condition
                                    // strings are left out, not stored as empty.
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION1", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION2", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION3", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATOR != null)
                                        CSQLManager.MakeParm(ref odataset, "OPERATOR", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATOR.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].SL_NO != null)
                                        CSQLManager.MakeParm(ref odataset, "SL_NO", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // RANGE_ID is always written as 0 for a new criterion,
                                    // whatever the request holds; the update branch never sets it.
                                    CSQLManager.MakeParm(ref odataset, "RANGE_ID", CEnumerator.DBManager.DataTypes.INT, "0".ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    lstsql.Add(CSQLManager.GetSQL("UI_FILTER_CRITERIA", odataset));
                                }
                                else if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATION_ID == 2) // delete
                                {
                                    // A criterion is addressed by UI id, PROPERTY_ID and
                                    // PROPERTY_TYPE, in that order. These three values also form
                                    // the key passed with the update below.
                                    modDetails = new List<string> { intUIID.ToString(), ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID.ToString(), ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE.ToString() };
                                    lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.DELETE_CUSTOMIZED_UI_ITEM, modDetails));
                                }
                                else if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATION_ID == 1) // update
                                {
                                    // PROPERTY_ID and PROPERTY_TYPE appear both as columns to set
                                    // and as the key in modDetails; both take the request's
                                    // values.
                                    odataset = new DataSet();
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION1", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION1, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION2", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION2, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3 != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3.Length > 0)
                                        CSQLManager.MakeParm(ref odataset, "CONDITION3", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].CONDITION3, CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE != null)
                                        CSQLManager.MakeParm(ref odataset, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATOR != null)
                                        CSQLManager.MakeParm(ref odataset, "OPERATOR", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].OPERATOR.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].SL_NO != null)
                                        CSQLManager.MakeParm(ref odataset, "SL_NO", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // Guard as before: a criterion update with every optional
                                    // field null or empty adds no statement.
                                    if (odataset != null && odataset.Tables.Count > 0 && odataset.Tables[0].Rows.Count > 0)
                                    {
                                        // Four entries: the SET text, then the same UI id,
                                        // PROPERTY_ID and PROPERTY_TYPE key used by the criterion
                                        // delete.
                                        modDetails = new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, odataset) };
                                        modDetails.Add((int)intUIID+ "");
                                        modDetails.Add(ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_ID.ToString());
                                        modDetails.Add(ocustomUI.uiItemDetails[i].uiFilterCriteria[j].PROPERTY_TYPE.ToString());
                                        lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.UPDATE_CUSTOMIZED_UI_ITEM_BY_ID, modDetails));
                                    }
                                }
                                // Criteria values are processed for each criterion whatever that
                                // criterion's operation, right after its own statement. So when a
                                // criterion is inserted, its insert comes before its values'
                                // inserts in lstsql.
                                if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues.Count > 0)
                                {
                                    for (int l = 0; l < ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues.Count; l++)
                                    {
                                        if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].OPERATION_ID == 0) // insert
                                        {
                                            // A new id is drawn and written as
                                            // FILTER_CRITERIA_VALUE_ID.
                                            intDefValueID = GetNextId(CEnumerator.UICustomization.Identifiers.DEFAULT_VALUE_ID, 1);
                                            odataset = new DataSet();
                                            CSQLManager.MakeParm(ref odataset, "FILTER_CRITERIA_VALUE_ID", CEnumerator.DBManager.DataTypes.INT, intDefValueID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            // The parent key is intFilCritID: this criterion's new
                                            // id if it was just inserted, otherwise the last
                                            // criterion id drawn in this call, or -1 if there was
                                            // none.
                                            CSQLManager.MakeParm(ref odataset, "UI_FILTER_CRITERIA_ID", CEnumerator.DBManager.DataTypes.INT, intFilCritID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE.Length > 0)
                                                CSQLManager.MakeParm(ref odataset, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            // Unlike the other optional fields, PROPERTY_KEY_VALUE
                                            // is added here with no null check.
                                            CSQLManager.MakeParm(ref odataset, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            lstsql.Add(CSQLManager.GetSQL("UI_FILTER_CRITERIA_VALUES", odataset));
                                        }
                                        else if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].OPERATION_ID == 2) // delete
                                        {
                                            // The delete list is the UI id plus the owning item's
                                            // key. Nothing from the criterion or from the value
                                            // itself is included.
                                            modDetails = new List<string> { intUIID.ToString() };
                                            if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                                modDetails.Add((int)ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID + "");
                                            else
                                                modDetails.Add(ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString());
                                            lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.DELETE_CUSTOMIZED_UI_ITEM, modDetails));
                                        }
                                        else if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].OPERATION_ID == 1) // update
                                        {
                                            // The value update builds its SET text from the value
                                            // text and the key, like the default-value update, and
                                            // is keyed by the owning item's id (CUSTOM_PROPERTY_ID
                                            // first).
                                            odataset = new DataSet();
                                            if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE != null && ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE.Length > 0)
                                                CSQLManager.MakeParm(ref odataset, "DEFAULT_PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STR, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            if (ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_KEY_VALUE != null)
                                                CSQLManager.MakeParm(ref odataset, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.INT, ocustomUI.uiItemDetails[i].uiFilterCriteria[j].criteriaValues[l].PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                            if (odataset != null && odataset.Tables.Count > 0 && odataset.Tables[0].Rows.Count > 0)
                                            {
                                                modDetails = new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, odataset) };
                                                if (ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null)
                                                    modDetails.Add((int)ocustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID + "");
                                                else
                                                    modDetails.Add(ocustomUI.uiItemDetails[i].UI_ITEM_ID.ToString());
                                                lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEVELOPER, (int)CEnumerator.UIDevProc.UPDATE_CUSTOMIZED_UI_ITEM_BY_ID, modDetails));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // All queued statements go to the database in a single ExecuteSQL call. With an
                // empty list the call is skipped and the method reports Success. If execution
                // fails, the method returns NothingToProcess and adds no message here.
                if (lstsql.Count > 0 && oDBManager.ExecuteSQL(lstsql) != CEnumerator.ReturnCode.Success)
                    return rc;
                // Reached only when validation passed, nothing threw while building, and
                // execution, if any, succeeded.
                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // The exception text is the only detail passed on. It fills a DEVELOPER-module
                // message that is added to the baton as an Error, and rc stays NothingToProcess.
                // The exception is not rethrown, so callers must check the return code or the
                // message list.
                modDetails = new List<string> { e.Message };
                // failure message - exception occurred
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEVELOPER, 1, modDetails, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NothingToProcess, null);
            }
            finally
            {
                // Runs on every exit path, including the returns inside try, so every entry trace
                // has a matching exit trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.T_EXIT);
                oDiag = null;
                oDBManager = null;
                modDetails =null;
            }
            // Reached after the catch block or a normal finish; the early returns inside try have
            // already returned rc.
            return rc;
        }

        #endregion

    }
}
