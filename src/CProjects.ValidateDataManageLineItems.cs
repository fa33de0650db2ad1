/*
 * Checks the input DataSet for two project operations, meeting boards and line items, before any
 * of it is acted on. Each method first requires a minimum number of tables. It then passes a fixed
 * sequence of named tables to CTools.ValidateInputDataTable, each with its column list and key
 * columns, and all messages go into one local list. The result is OK only when every table check
 * returns true; otherwise it stays ERR999. In finally, the collected messages are appended to
 * moBaton.Messages and a diagnostics EXIT is recorded, even on early return or exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security.Principal;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using PelvaNix;
using System.Net.NetworkInformation;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region VALIDATION

        /// <summary>
        /// Validates INPUT_MAIN and the add, update and remove meeting-board tables; returns OK
        /// only when all four pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageMeetingBoard(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as the failure code, so every path that never reaches the final all-pass
            // check returns ERR999.
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.ERR999;
            string sDataTableName = string.Empty;
            string sParams = string.Empty;
            string sKeyParams = string.Empty;
            // Stays null when oDsInput is null, which is why finally tests it before calling
            // AddRange.
            List<CMessage> lMessageList = null;
            List<string> oSubstitutions = null;
            bool bInputMainOkay = false;
            bool bAddFamsOkay = false;
            bool bUpdateFamsOkay = false;
            bool bRemFamsOkay = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                if (oDsInput != null)
                {
                    lMessageList = new List<CMessage>();

                    // This counts tables and does not check their names: with four names below, a
                    // set of any four tables passes here and is left to the per-table checks.
                    if(oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SMTH_WORKS, 36));
                        // Returning inside try still runs finally, so the EXIT diagnosis is
                        // recorded; the local list is empty at this point, so only the message
                        // just added reaches moBaton.
                        return retCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    //validate input main
                    sDataTableName = "INPUT_MAIN";
                    sParams = "PROCESS_ID,ORDER_ID";
                    sKeyParams = "PROCESS_ID,ORDER_ID";

                    // INPUT_MAIN always gets its key columns, unlike the optional tables below.
                    bInputMainOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "ADD_MOM_BOARD";
                    sParams = "PROCESS_ID,BOARD_CODE,NEXT_SERIAL_NO,IS_DEFAULT";
                    // DataTableCollection's string indexer returns null for an absent name, so a
                    // missing or empty ADD_MOM_BOARD gets an empty key list; e.g. a table with 0
                    // rows is validated with sKeyParams = "".
                    if (oDsInput.Tables["ADD_MOM_BOARD"] != null && oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,BOARD_CODE";
                    else
                        sKeyParams = string.Empty;

                    // Each table is checked in its own statement, so a failure here does not skip
                    // the later checks and their messages still accumulate.
                    bAddFamsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "UPDATE_MOM_BOARD";
                    sParams = "PROCESS_ID,BOARD_CODE,NEXT_SERIAL_NO,IS_DEFAULT";
                    if (oDsInput.Tables["UPDATE_MOM_BOARD"] != null && oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,BOARD_CODE";
                    else
                        sKeyParams = string.Empty;

                    bUpdateFamsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "REMOVE_MOM_BOARD";
                    // Removal needs only the two key columns, so the column list and the key list
                    // are the same when rows exist.
                    sParams = "PROCESS_ID,BOARD_CODE";
                    if (oDsInput.Tables["REMOVE_MOM_BOARD"] != null && oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,BOARD_CODE";
                    else
                        sKeyParams = string.Empty;

                    bRemFamsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    // All four flags must be true; one false flag leaves ERR999.
                    if (bInputMainOkay && bAddFamsOkay && bUpdateFamsOkay && bRemFamsOkay)
                        retCode = CEnumerator.ReturnCode.OK;
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PRJ, 2));
            }
            catch (Exception ex)
            {
                // The exception text becomes the substitution for message 1; retCode cannot have
                // reached OK, since that assignment is the last step in try.
                oSubstitutions = new List<string>();
                oSubstitutions.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PRJ, 1, oSubstitutions));
            }
            finally
            {
                // Per-table messages are appended after any message added in catch or for a null
                // DataSet, so those come first in moBaton.Messages.
                if (lMessageList != null && lMessageList.Count > 0)
                    moBaton.Messages.AddRange(lMessageList);

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                lMessageList = null;
                sParams = null;
                oSubstitutions = null;
            }

            return retCode;
        }

        /// <summary>
        /// Same pattern as ValidateDataManageMeetingBoard, over INPUT_MAIN plus eight line-item
        /// tables covering add, update, remove, document link and detach, accept, regret and open.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageLineItems(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.ERR999;
            string sDataTableName = string.Empty;
            string sParams = string.Empty;
            string sKeyParams = string.Empty;
            List<CMessage> lMessageList = null;
            List<string> oSubstitutions = null;
            bool bInputMainOkay = false;
            bool bAddLineItemsOkay = false;
            bool bUpdateLineItemsOkay = false;
            bool bRemoveLineItemsOkay = false;
            bool bLinkLineItemsDocsOkay = false;
            bool bDetachLineItemsDocsOkay = false;
            bool bAcceptLineItemsOkay = false;
            bool bRegretLineItemsOkay = false;
            bool bOpenLineItemsOkay = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                if (oDsInput != null)
                {
                    lMessageList = new List<CMessage>();

                    // Nine is the count of table names checked below; as above, only the count is
                    // tested here, not the names.
                    if (oDsInput.Tables.Count < 9)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SMTH_WORKS, 36));
                        return retCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    //validate input main
                    sDataTableName = "INPUT_MAIN";
                    sParams = "PROCESS_ID,ORDER_ID";
                    sKeyParams = "PROCESS_ID,ORDER_ID";

                    bInputMainOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "ADD_LINE_ITEMS";
                    // The first piece ends in a comma so the joined list reads
                    // "...CUSTOMER_PART_NUMBER,QUANTITY,..."; dropping it would merge two column
                    // names into one.
                    sParams = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,DESCRIPTION,UOM,CUSTOMER_PART_NUMBER," +
                        "QUANTITY,RESPONSE_DATE,REQUIRED_DELIVERY_DATE,COMPLETED_BY,COMPLETED_ON";
                    // When rows exist, the key columns are PROCESS_ID and OBJECT_TYPE, not
                    // OBJECT_ID; the key list is empty for an absent or empty table.
                    if (oDsInput.Tables["ADD_LINE_ITEMS"] != null && oDsInput.Tables["ADD_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,OBJECT_TYPE";
                    else
                        sKeyParams = string.Empty;

                    bAddLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "UPDATE_LINE_ITEMS";
                    // Unlike the add table, update rows carry ORD_LINE_ITEM_ID in place of
                    // OBJECT_ID and OBJECT_TYPE, and that ID is the key below.
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID,DESCRIPTION,UOM,CUSTOMER_PART_NUMBER," +
                        "QUANTITY,RESPONSE_DATE,REQUIRED_DELIVERY_DATE,COMPLETED_BY,COMPLETED_ON";
                    if (oDsInput.Tables["UPDATE_LINE_ITEMS"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    else
                        sKeyParams = string.Empty;

                    bUpdateLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "REMOVE_LINE_ITEMS";
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    if (oDsInput.Tables["REMOVE_LINE_ITEMS"] != null && oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    else
                        sKeyParams = string.Empty;

                    bRemoveLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "LINK_LINE_ITEMS_DOCS";
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID,IDOC_ID";
                    // Link rows are keyed on all three columns, so the key list equals the column
                    // list when rows exist.
                    if (oDsInput.Tables["LINK_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID,IDOC_ID";
                    else
                        sKeyParams = string.Empty;

                    bLinkLineItemsDocsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "DETACH_LINE_ITEMS_DOCS";
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID,IDOC_ID";
                    // Same three-column key as the link table.
                    if (oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID,IDOC_ID";
                    else
                        sKeyParams = string.Empty;

                    bDetachLineItemsDocsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "ACCEPT_LINE_ITEMS";
                    // Accept, regret and open tables share this two-column list, and it doubles as
                    // their key when rows exist.
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    if (oDsInput.Tables["ACCEPT_LINE_ITEMS"] != null && oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    else
                        sKeyParams = string.Empty;

                    bAcceptLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "REGRET_LINE_ITEMS";
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    if (oDsInput.Tables["REGRET_LINE_ITEMS"] != null && oDsInput.Tables["REGRET_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    else
                        sKeyParams = string.Empty;

                    bRegretLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    sDataTableName = "OPEN_LINE_ITEMS";
                    sParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    if (oDsInput.Tables["OPEN_LINE_ITEMS"] != null && oDsInput.Tables["OPEN_LINE_ITEMS"].Rows.Count > 0)
                        sKeyParams = "PROCESS_ID,ORD_LINE_ITEM_ID";
                    else
                        sKeyParams = string.Empty;

                    bOpenLineItemsOkay = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_PRJ, ref lMessageList, ref oDsInput, sDataTableName, sParams, sKeyParams);

                    // All nine flags must be true for OK; since every check ran, messages from
                    // every failing table are already in lMessageList.
                    if (bInputMainOkay && bAddLineItemsOkay && bUpdateLineItemsOkay &&
                        bRemoveLineItemsOkay && bLinkLineItemsDocsOkay &&
                        bDetachLineItemsDocsOkay && bAcceptLineItemsOkay &&
                        bRegretLineItemsOkay && bOpenLineItemsOkay)
                        retCode = CEnumerator.ReturnCode.OK;
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PRJ, 2));
            }
            catch (Exception ex)
            {
                // The exception message is the single substitution for message 1, and the result
                // stays ERR999.
                oSubstitutions = new List<string>();
                oSubstitutions.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PRJ, 1, oSubstitutions));
            }
            finally
            {
                // Holds whatever the table checks collected before any exception; null only when
                // oDsInput was null.
                if (lMessageList != null && lMessageList.Count > 0)
                    moBaton.Messages.AddRange(lMessageList);

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                lMessageList = null;
                sParams = null;
                oSubstitutions = null;
            }

            return retCode;
        }

        #endregion
    }

}
