/*
 * Checks a CustomUI request for managing UI items against stored data and returns SUCCESSFUL only
 * when every check passes; otherwise it returns UNDEFINED. It first resolves the object and the
 * parent UI. For a new header these come from the request, and for an existing one from the stored
 * header. It then loads either the parent's items or, for a Hard parent, the object's
 * characteristic properties, and checks each requested item against those rows. A final sweep
 * makes sure every mandatory parent attribute and, for Hard parents, every mandatory property
 * appears in the request. Each failed check adds one warning to moBaton.Messages and returns at
 * once, so only the first problem is reported.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.UICustomization;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CUICustomization
    {
        #region Private

        #region Validation
        
        private CEnumerator.ReturnCode ValidateManageUIItems(CustomUI oCustomUI) 
        {
            // Stays UNDEFINED on every early return and on any exception; only the last statement
            // of the try sets SUCCESSFUL.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UNDEFINED;
            // The ENTRY trace below is paired with the EXIT trace in finally, which also runs on
            // the early returns.
            var oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBM = new CDBManager(ref this.moBaton);
            CTools oTools = new CTools(ref this.moBaton);
            List<string> arr_oReturnVals = null;
            DataSet oDSExistingHeader = null, oDSParentHeader = null,
                oDS = null, oDSParentItm = null,
                oDSExistingCharProp = null;

            DataRow[] oDr = null;
            List<string> oParams = null;
            // -1 marks a value not yet resolved. On every path that reaches a query, each of these
            // is overwritten before it is used.
            int iExistingUIID = -1, iParentUIID = -1, iObjecttype = -1, iObjectID = -1, iUIType = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                //Get overlapped Header
                if (oCustomUI.uiHeaderInfo.OPERATION_ID != 0)
                {
                    // A non-zero OPERATION_ID means an existing UI is being managed. UI_ID.Value
                    // throws when UI_ID is null, and the catch turns that into ERR_0001.
                    iExistingUIID = oCustomUI.uiHeaderInfo.UI_ID.Value;
                    oParams = new List<string>();
                    arr_oReturnVals = new List<string>();
                    arr_oReturnVals.Add(iExistingUIID.ToString());
                    oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICU, 1, arr_oReturnVals));
                    // SQL index 1 is also used below for the parent header, so both results share
                    // one layout. Table 0 holds header fields, and table 1 is read here for object
                    // link fields and on the parent for attribute rows.
                    oDSExistingHeader = oDBM.GetData(oParams, false);
                    if (oDSExistingHeader == null || oDSExistingHeader.Tables.Count == 0 || oDSExistingHeader.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEM_MSG_WRN_0003), string.Empty, -1, -1, string.Empty, 1);
                        return iRetVal;
                    }
                }

                // New headers take the object type, object id and parent from the request.
                // Existing ones take them from the stored header and ignore what the request sends
                // for those fields.
                if (oCustomUI.uiHeaderInfo.OPERATION_ID == 0)
                {
                    iObjecttype = oCustomUI.uiObjectLinks.OBJECT_TYPE.Value;
                    iObjectID = oCustomUI.uiObjectLinks.OBJECT_ID.Value;
                    iParentUIID = oCustomUI.uiHeaderInfo.PARENT_UI_ID.Value;
                }
                else
                {
                    // Values are read through ToString and Convert.ToInt32, so a DBNull column
                    // gives an empty string. That throws FormatException, which ends in ERR_0001
                    // rather than a warning.
                    iObjecttype = Convert.ToInt32(oDSExistingHeader.Tables[1].Rows[0]["OBJECT_TYPE"].ToString());
                    iObjectID = Convert.ToInt32(oDSExistingHeader.Tables[1].Rows[0]["OBJECT_ID"].ToString());
                    iParentUIID = Convert.ToInt32(oDSExistingHeader.Tables[0].Rows[0]["PARENT_UI_ID"].ToString());
                }
                oParams = new List<string>();
                arr_oReturnVals = new List<string>();
                arr_oReturnVals.Add(iParentUIID.ToString());
                oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICU, 1, arr_oReturnVals));
                // The parent header must exist for both new and existing UIs, and its UI_TYPE
                // decides which item source the loop below checks against.
                oDSParentHeader = oDBM.GetData(oParams, false);

                if (oDSParentHeader == null || oDSParentHeader.Tables.Count == 0 || oDSParentHeader.Tables[0].Rows.Count == 0)
                {
                    //No parent UI existing for this UI
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEM_MSG_WRN_0007), string.Empty, -1, -1, string.Empty, 1);
                    return iRetVal;
                }
                iUIType = Convert.ToInt32(oDSParentHeader.Tables[0].Rows[0]["UI_TYPE"].ToString());
                if (iUIType == (int)CEnumerator.UITypes.Hard)
                {
                    //Get choices based on Object
                    arr_oReturnVals = new List<string>();
                    arr_oReturnVals.Add(iObjectID.ToString());
                    arr_oReturnVals.Add(iObjecttype.ToString());
                    // For a Hard parent, requested custom properties are matched against the
                    // object's characteristic rows by CHAR_ID rather than against the parent's
                    // items. Only a missing table fails here. If table 0 has zero rows the check
                    // passes, and any requested custom property then fails with WRN_0012 in the
                    // loop.
                    oDSExistingCharProp = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICU, (int)CEnumerator.SQLIndexes.MNG_UI_ITEMS_SQL_011, arr_oReturnVals), false);
                    if (oDSExistingCharProp == null || oDSExistingCharProp.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0011), string.Empty, -1, -1, string.Empty, 1);
                        return iRetVal;
                    }
                    //Get Parent Custom Properties
                    arr_oReturnVals = new List<string>();
                    arr_oReturnVals.Add(iParentUIID.ToString());
                    // SQL_004 loads the parent's custom properties, and at least one row is
                    // required. For Hard parents this is the set that UI_ITEM_ID entries are
                    // matched against.
                    oDSParentItm = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICU, (int)CEnumerator.SQLIndexes.MNG_UI_ITEMS_SQL_004, arr_oReturnVals), false);
                    if (oDSParentItm == null || oDSParentItm.Tables.Count == 0 || oDSParentItm.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0011), string.Empty, -1, -1, string.Empty, 1);
                        return iRetVal;
                    }
                }
                else
                {
                    //Get Parent items
                    arr_oReturnVals = new List<string>();
                    arr_oReturnVals.Add(iParentUIID.ToString());
                    // Non-Hard parents use SQL_005, and this single set serves both the UI_ITEM_ID
                    // and the CUSTOM_PROPERTY_ID lookups in the loop.
                    oDSParentItm = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICU, (int)CEnumerator.SQLIndexes.MNG_UI_ITEMS_SQL_005, arr_oReturnVals), false);
                    if (oDSParentItm == null || oDSParentItm.Tables.Count == 0 || oDSParentItm.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0011), string.Empty, -1, -1, string.Empty, 1);
                        return iRetVal;
                    }
                }

                // A null or empty item list skips the per-item checks but still meets the
                // mandatory sweep below. There, any mandatory parent attribute with a UI_ITEM_ID
                // makes the request fail.
                if (oCustomUI.uiItemDetails != null && oCustomUI.uiItemDetails.Count > 0)
                {
                    // Each item is classified by the id it carries: a UI_ITEM_ID above zero comes
                    // first, then a CUSTOM_PROPERTY_ID above zero, and an item with neither is
                    // rejected. An item with both ids is checked only as a UI item.
                    for (int i = 0; i < oCustomUI.uiItemDetails.Count; i++)
                    {
                        //Validation - if UI Item ID - if UI Exists
                        if (oCustomUI.uiItemDetails[i].UI_ITEM_ID != null &&
                            oCustomUI.uiItemDetails[i].UI_ITEM_ID != null &&
                            oCustomUI.uiItemDetails[i].UI_ITEM_ID > 0)
                        {
                            // The filter is built from the integer value, for example "UI_ITEM_ID
                            // = 42". DataTable.Select returns an empty array when nothing matches,
                            // and that raises WRN_0012.
                            oDr = oDSParentItm.Tables[0].Select("UI_ITEM_ID = " + oCustomUI.uiItemDetails[i].UI_ITEM_ID.Value);
                            if (oDr == null || oDr.Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0012), string.Empty, -1, -1, string.Empty, 1);
                                return iRetVal;
                            }

                            //Validation - if Item is allowed to remove
                            if (Convert.ToInt32(oDr[0]["UI_ITEM_TYPE"].ToString()) == (int)CEnumerator.UIItemTypes.Attribute &&
                                oDr[0]["IS_MANDATORY_ATTRIBUTE"] != System.DBNull.Value && oDr[0]["IS_MANDATORY_ATTRIBUTE"].ToString().Equals("1") &&
                                !(oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE != null && oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE.ToString().Equals("1")))
                                {
                                // Reached when the parent row is an Attribute item flagged
                                // mandatory ("1") and the request does not also send
                                // IS_MANDATORY_ATTRIBUTE as "1", so a mandatory attribute cannot
                                // be resent as optional. Item types other than Attribute skip this
                                // rule.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0014), string.Empty, -1, -1, string.Empty, 1);
                                return iRetVal;
                            }

                            //Validation - if File Exists
                            if (oCustomUI.uiItemDetails[i].UI_ITEM_FILE_ID != null)
                            {
                                // A fresh parameter set holds FILE_ID equal to the requested file
                                // id. The file is accepted only if FILE_INDEX has at least one row
                                // with that id.
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, oCustomUI.uiItemDetails[i].UI_ITEM_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (oDBM.GetRowCount("FILE_INDEX", "FILE_ID", oDS) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0013), string.Empty, -1, -1, string.Empty, 1);
                                    return iRetVal;
                                }
                            }
                        }
                        else if (oCustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID != null && oCustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID > 0)
                        {
                            if (iUIType == (int)CEnumerator.UITypes.Hard)
                            {
                                oDr = oDSExistingCharProp.Tables[0].Select("CHAR_ID = " + oCustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID.Value);
                                if (oDr == null || oDr.Length == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0012), string.Empty, -1, -1, string.Empty, 1);
                                    return iRetVal;
                                }
                                // The double negation reduces to "the stored IS_MANDATORY equals
                                // 1". For example, a stored "1" together with a request flag that
                                // is null or "0" raises WRN_0014. A stored DBNull or "0" accepts
                                // any request flag.
                                if (!(oDr[0]["IS_MANDATORY"] == System.DBNull.Value || !oDr[0]["IS_MANDATORY"].ToString().Equals("1")) && !(oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE != null && oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE.ToString().Equals("1")))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0014), string.Empty, -1, -1, string.Empty, 1);
                                    return iRetVal;
                                }
                            }
                            else
                            {
                                oDr = oDSParentItm.Tables[0].Select("CUSTOM_PROPERTY_ID = " + oCustomUI.uiItemDetails[i].CUSTOM_PROPERTY_ID.Value);
                                if (oDr == null || oDr.Length == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0012), string.Empty, -1, -1, string.Empty, 1);
                                    return iRetVal;
                                }
                                // Same rule as in the Hard branch, applied to the parent item's
                                // IS_MANDATORY_ATTRIBUTE column instead of IS_MANDATORY.
                                if (!(oDr[0]["IS_MANDATORY_ATTRIBUTE"] == System.DBNull.Value || !oDr[0]["IS_MANDATORY_ATTRIBUTE"].ToString().Equals("1")) && !(oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE != null && oCustomUI.uiItemDetails[i].IS_MANDATORY_ATTRIBUTE.ToString().Equals("1")))
                                {

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0014), string.Empty, -1, -1, string.Empty, 1);
                                    return iRetVal;
                                }
                            }
                        }
                        else
                        {
                            // An item with neither a positive UI_ITEM_ID nor a positive
                            // CUSTOM_PROPERTY_ID is rejected with message 2 of the module.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, 2), string.Empty, -1, -1, string.Empty, 1);
                            return iRetVal;
                        }
                        if (oCustomUI.uiItemDetails[i].UI_ITEM_GROUP_ID != null)
                        {
                            // When a group id is sent and the row count comes back below one, the
                            // request fails with WRN_0015.
                            if (oDBM.GetRowCount("", "UI_ITEM_GROUP_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0015), string.Empty, -1, -1, string.Empty, 1);
                                return iRetVal;
                            }
                        }
                    }
                }

                //Loop thru the parentattributes and tell user which to send back
                oDr = oDSParentHeader.Tables[1].Select("IS_MANDATORY_ATTRIBUTE = 1");
                // Runs after the loop, so the presence of mandatory attributes is judged against
                // the whole request rather than item by item. The rows come from table 1 of the
                // parent header result.
                if (oDr != null && oDr.Length > 0)
                {
                    for (int i = 0; i < oDr.Length; i++)
                    {
                        // Every mandatory attribute of the parent must appear in the request by
                        // UI_ITEM_ID, or WRN_0014 is raised. Items without a UI_ITEM_ID are
                        // skipped in this lookup.
                        if (oDr[i]["UI_ITEM_ID"] != System.DBNull.Value && (oCustomUI.uiItemDetails == null || oCustomUI.uiItemDetails.Where(x => x.UI_ITEM_ID != null && x.UI_ITEM_ID.Value == Convert.ToInt32(oDr[i]["UI_ITEM_ID"].ToString())).Count() < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0014), string.Empty, -1, -1, string.Empty, 1);
                            return iRetVal;
                        }
                    }
                }
                // Applies only to Hard parents whose object returned characteristic rows in table
                // 0. Each row of table 1 flagged IS_MANDATORY = 1 must be matched by some request
                // item's CUSTOM_PROPERTY_ID.
                if (iUIType == (int)CEnumerator.UITypes.Hard && oDSExistingCharProp != null && oDSExistingCharProp.Tables.Count > 0 && oDSExistingCharProp.Tables[0].Rows.Count > 0)
                {
                    //Loop thru the parentattributes and tell user which to send back
                    oDr = oDSExistingCharProp.Tables[1].Select("IS_MANDATORY = 1");
                    if (oDr != null && oDr.Length > 0)
                    {
                        for (int i = 0; i < oDr.Length; i++)
                        {
                            // A request item with a null CUSTOM_PROPERTY_ID, such as a plain UI
                            // item, is skipped in this lookup.
                            if (oDr[i]["CHAR_ID"] != System.DBNull.Value && (oCustomUI.uiItemDetails == null || oCustomUI.uiItemDetails.Where(x => x.CUSTOM_PROPERTY_ID != null && x.CUSTOM_PROPERTY_ID.Value == Convert.ToInt32(oDr[i]["CHAR_ID"].ToString())).Count() < 1))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEMS_MSG_WRN_0014), string.Empty, -1, -1, string.Empty, 1);
                                return iRetVal;
                            }
                        }
                    }
                }

                // Reached only when no check above returned early.
                iRetVal = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception exc)
            {
                // Any exception thrown in the checks or queries is reported as ERR_0001, with the
                // exception text as its argument. The method still returns UNDEFINED.
                arr_oReturnVals = new List<string>();
                arr_oReturnVals.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICU, (int)CEnumerator.MessageIndexes.MNG_UI_ITEM_MSG_ERR_0001, arr_oReturnVals), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so each of them
                // also records the EXIT trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBM = null;
                arr_oReturnVals = null;
            }
            // Anything other than SUCCESSFUL means a check failed or an exception was caught, and
            // the reason has been left in moBaton.Messages.
            return iRetVal;
        }
        #endregion
        #endregion
    }
}
