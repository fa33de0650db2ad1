/*
 * Updates and removes custom UI layout records for the UI customization module. Each outcome is
 * reported as a ReturnCode, with error messages added to moBaton.Messages. UpdateCustomUI and
 * RemoveCustomUI each call their own validator first. Both validators load the layout definition
 * by UI_ID and apply the same access rule: a private layout may be changed only by its creator,
 * and any other layout only by an admin user. An update writes the supplied header fields to
 * UI_MASTER, then hands item details to ManageUIItems and the object link to ManageUIObjectLInks;
 * a removal also refuses a layout that is default for an object, then deletes its rows through one
 * ExecuteSQL call.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.UICustomization;
using Wrench_MessageBank;
using System.Data.SqlClient;
using System.Linq;

using static System.Net.Mime.MediaTypeNames;

namespace PelvaNix
{
    #region UI CUSTOMIZATION
    public partial class CUICustomization
    {
        /// <summary>
        /// Applies a partial update to an existing custom UI: header fields first, then item
        /// details, then the object link. Each later step runs only after the earlier one
        /// succeeded.
        /// </summary>
        private CEnumerator.ReturnCode UpdateCustomUI(CustomUI oCustomUI)
        {
            // Starts as failure, so every early return and the catch report failure; only reaching
            // the end of the try block sets success.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.GSS_FAILURE;
            // Compared with GSS_SUCCESS in the finally block to decide whether a commit or
            // rollback is attempted, and reset to its default after a commit attempt.
            CEnumerator.ReturnCode oTransactionFlag = default(CEnumerator.ReturnCode);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTool = new CTools(ref moBaton);

            List<string> sSQL = new List<string>();
            List<string> sErrParams = null;
            List<string> sParams;
            List<LogDetails> oLogList = new List<LogDetails>();
            int iCustomUIId = -1;
            DataSet oDataset;
            DataSet ods;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);
                // Open DB Connection
                oDBManager = new CDBManager(ref moBaton);

                // The validator adds its own error message to moBaton, so this method only returns
                // failure without adding another.
                if (ValidateUpdateCustomUI(oCustomUI) != CEnumerator.ReturnCode.GSS_SUCCESS)
                {
                    return iReturn;
                }

                // Value throws when UI_ID has no value; the catch block then turns that into an
                // SDDSERVER_ERROR message.
                iCustomUIId = oCustomUI.uiHeaderInfo.UI_ID.Value;
                
                sParams = new List<string>();
                sParams.Add(iCustomUIId.ToString());
                // Re-reads the layout definition that validation already loaded; if the row is
                // gone by now, a generic server error is reported instead of the "does not exist"
                // message.
                oDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.UICustomization_GetUICustomlayoutDefinition, sParams));

                if(oDataset==null || oDataset.Tables.Count == 0 || oDataset.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.SDDSERVER_ERROR, null, (int)CEnumerator.MessageType.ERROR));
                    return iReturn;
                }

                // ods collects only the header fields the caller supplied, so a null field is left
                // out of the SET clause and keeps its stored value.
                ods = new DataSet();
                #region Header Update
                var UiAccessibility = oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY;
                if (UiAccessibility.HasValue)
                {
                    // Nullable ToString gives the plain number, for example "1" for an
                    // accessibility value of 1.
                    CSQLManager.MakeParm(ref ods, "UI_ACCESSIBILITY", CEnumerator.DBManager.DataTypes.INTEGER, oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }

                var Status = oCustomUI.uiHeaderInfo.STATUS;
                if (Status != null)
                {
                    CSQLManager.MakeParm(ref ods, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, oCustomUI.uiHeaderInfo.STATUS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }

                // A header UPDATE and its audit entry are built only when at least one field went
                // into ods; with neither field supplied, no header SQL runs.
                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                {
                    sParams = new List<string>();
                    // The SET clause must come before the UI_ID in sParams, matching the parameter
                    // order GetSQL fills into the update statement.
                    sParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, ods));
                    sParams.Add(iCustomUIId.ToString());
                    sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.UICustomization_UpdateUICustomLayout, sParams));

                    // Records an UPDATE audit entry against UI_MASTER keyed on UI_ID, passing ods
                    // as the changed values.
                    oTool.AuditChange(oLogList, CEnumerator.Objects.UICUSTOMIZATION, iCustomUIId, -1, (int)CEnumerator.LogType.UPDATE,
                                CEnumerator.Objects.UICUSTOMIZATION, -1, (int)CEnumerator.LogTables.MAIN, "UI_MASTER",
                                "UI_ID", "", ods, "");
                }
                // The header update is executed here, before item and link handling, so it has
                // already gone to ExecuteSQL even if ManageUIItems or ManageUIObjectLInks fails
                // later.
                if (sSQL.Count > 0 && oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.GSS_SUCCESS) return iReturn;
                #endregion Header Update

                #region UI Item Details
                // A null or empty item list skips item handling entirely, leaving existing items
                // untouched.
                if (oCustomUI.uiItemDetails != null && oCustomUI.uiItemDetails.Count() > 0)
                {
                    if (ManageUIItems(oCustomUI) != CEnumerator.ReturnCode.GSS_SUCCESS) return CEnumerator.ReturnCode.GSS_FAILURE;

                }
                #endregion

                #region UI Object Links
                if (oCustomUI.uiObjectLinks != null)
                {
                    // ManageUIObjectLInks takes a UIs object, so the single link from the request
                    // is copied into a one-element list under this UI_ID.
                    UIs oTemp = new UIs();
                    oTemp.UI_ID = iCustomUIId;
                    oTemp.uiObjectLinks = new List<UIObjectLinks>()
                    {
                        new UIObjectLinks()
                        {
                            PARENT_OBJECT_ID = oCustomUI.uiObjectLinks.PARENT_OBJECT_ID,
                            PARENT_OBJECT_TYPE = oCustomUI.uiObjectLinks.PARENT_OBJECT_TYPE,
                            IS_DEFAULT = oCustomUI.uiObjectLinks.IS_DEFAULT,
                            OPERATION_ID = oCustomUI.uiObjectLinks.OPERATION_ID,
                            STATUS = oCustomUI.uiObjectLinks.STATUS
                        }
                    };

                    if (ManageUIObjectLInks(oTemp) != CEnumerator.ReturnCode.GSS_SUCCESS) return CEnumerator.ReturnCode.GSS_FAILURE;
                }
                #endregion

                // Reached only when validation, the header update and any item and link steps all
                // succeeded.
                iReturn = CEnumerator.ReturnCode.GSS_SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed Value or a failed conversion, becomes an
                // SDDSERVER_ERROR message carrying the exception text.
                sErrParams = new List<string>();
                sErrParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.SDDSERVER_ERROR, sErrParams, (int)CEnumerator.MessageType.ERROR));
                return iReturn;
            }
            finally
            {
                // Runs on every exit, including the early returns. A failed commit changes iReturn
                // to failure, and because the success path returns at the end of the method after
                // this block, the caller sees that failure.
                if (iReturn == CEnumerator.ReturnCode.GSS_SUCCESS)
                {
                    if (oTransactionFlag == CEnumerator.ReturnCode.GSS_SUCCESS)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.GSS_SUCCESS)
                        {
                            oTool.TransactionErrorLogger("Method Name : UpdateCustomUI" + "\t" + " Transaction Commit Failed");
                            iReturn = CEnumerator.ReturnCode.GSS_FAILURE;
                        }
                        oTransactionFlag = default(CEnumerator.ReturnCode);
                    }
                }
                else
                {
                    // On a failure path a rollback is attempted under the same flag; a failed
                    // rollback is only logged and the result stays failure.
                    if (oTransactionFlag == CEnumerator.ReturnCode.GSS_SUCCESS)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.GSS_SUCCESS)
                        {
                            oTool.TransactionErrorLogger("Method Name : UpdateCustomUI" + "\t" + " Transaction Rollback Failed");
                        }
                    }
                }
                // Pairs with the ENTERED diagnosis call at the start, so every exit is traced.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LEFT);
                oDiag = null;
                oDBManager = null;
                oTool = null;
                sErrParams = null;
            }
            return iReturn;
        }
        /// <summary>
        /// Checks that the layout exists and that the current user may change it. Rejections add a
        /// specific message and return failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateCustomUI(CustomUI oCustomUI)
        {
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.GSS_FAILURE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            DataSet oDataset;
            List<string> sErrParams = null;
            List<string> sParams;

            int iCustomUIId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);
                // Without a UI_ID the lookup is made with -1.
                if (oCustomUI.uiHeaderInfo.UI_ID.HasValue) iCustomUIId = oCustomUI.uiHeaderInfo.UI_ID.Value;
                #region CALL GET BY ID METHOD TO CHECK THE PARENT OBJECT EXISTS IN THE DATAABASE
                sParams = new List<string>();
                sParams.Add(iCustomUIId.ToString());
                oDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.UICustomization_GetUICustomlayoutDefinition, sParams));
                #endregion
                // A missing dataset, table or row means no layout exists for this id.
                if (oDataset == null || oDataset.Tables.Count == 0 || oDataset.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.CUSTOMUI_DOES_NOT_EXIST_IN_DATABASE, null, (int)CEnumerator.MessageType.ERROR));
                    return iReturn;
                }

                #region VALIDATION FOR ACCESS TO RECORD
                // DBNull converts to an empty string here, and Convert.ToInt32("") throws
                // FormatException, which the catch reports as a server error.
                int iUiType = Convert.ToInt32(oDataset.Tables[0].Rows[0]["UI_TYPE"].ToString());
                int iObjectType = Convert.ToInt32(oDataset.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                // Example: a private layout with CREATED_BY 12 and a caller with iUserId 15 is
                // rejected with PRIVATE_UI_CANNOT_UPDATED; caller 12 passes without an admin
                // check.
                if (Convert.ToInt32(oDataset.Tables[0].Rows[0]["UI_ACCESSIBILITY"].ToString()) == (int)CEnumerator.UIAccessibility.PRIVATE)
                {
                    if (moBaton.iUserId != Convert.ToInt32(oDataset.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.PRIVATE_UI_CANNOT_UPDATED, null, (int)CEnumerator.MessageType.ERROR));
                        return iReturn;
                    }
                }
                else
                {
                    // Any non-private layout may be changed only by a user whose login name
                    // IsAdminUser accepts, whoever created it.
                    if (!(new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.HAVENT_PERMISSION_TO_UPDATE, null, (int)CEnumerator.MessageType.ERROR));
                        return iReturn;
                    }
                }
                #endregion VALIDATION FOR ACCESS TO RECORD
                // Reached only after both the existence check and the access check passed.
                iReturn = CEnumerator.ReturnCode.GSS_SUCCESS;
            }
            catch (Exception ex)
            {
                sErrParams = new List<string>();
                sErrParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.SDDSERVER_ERROR, sErrParams, (int)CEnumerator.MessageType.ERROR));
                // Returns failure directly rather than through iReturn; the effect is the same,
                // since iReturn is still failure here.
                return CEnumerator.ReturnCode.GSS_FAILURE;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LEFT);
                oDiag = null;
                oDBManager = null;
                sErrParams = null;
            }
            return iReturn;
        }
        /// <summary>
        /// Deletes a custom UI and its dependent rows after ValidateRemoveCustomUI allows it. All
        /// deletes are sent as one list to a single ExecuteSQL call.
        /// </summary>
        private CEnumerator.ReturnCode RemoveCustomUI(CustomUI oCustomUI)
        {
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.GSS_FAILURE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTool = new CTools(ref moBaton);

            List<string> sSQL = new List<string>();
            List<string> sErrParams = null;
            List<string> sParams;
            List<LogDetails> oLogList = new List<LogDetails>();
            int iCustomUIId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);
                // Open DB Connection
                oDBManager = new CDBManager(ref moBaton);

                // Validation covers existence, access rights and the default-for-object check, and
                // adds its own message on rejection.
                if (ValidateRemoveCustomUI(oCustomUI) != CEnumerator.ReturnCode.GSS_SUCCESS)
                {
                    return iReturn;
                }
                // Every delete statement receives this same single parameter, the UI_ID.
                iCustomUIId = oCustomUI.uiHeaderInfo.UI_ID.Value;
                sParams = new List<string>();
                sParams.Add(iCustomUIId.ToString());

                #region prepare a collection of SQLs to run
                //UI Object 
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteUIObjectLinks, sParams));
                //Item Details
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteItemDetails, sParams));
                //UI Items
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteUIItems, sParams));
                // UI sections are deleted after items and before the profile and the master row.
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteUISections, sParams));
                //UI Profile
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteUIProfile, sParams));
                //UI Master
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.CustomManageUI_DeleteUIMaster, sParams));

                // The DELETE audit entry is added before the statements run and carries no field
                // values, only the UI_ID key.
                oTool.AuditChange(oLogList, CEnumerator.Objects.UICUSTOMIZATION, iCustomUIId, -1, (int)CEnumerator.LogType.DELETE,
                            CEnumerator.Objects.UICUSTOMIZATION, -1, (int)CEnumerator.LogTables.DELETED, "UI_MASTER",
                            "UI_ID", "", null, "");
                #endregion
                // The list always holds six statements here, so the result depends only on
                // ExecuteSQL.
                if (sSQL.Count > 0 && oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.GSS_SUCCESS) return iReturn;
                // Success is set only after ExecuteSQL returns success for the whole delete list.
                iReturn = CEnumerator.ReturnCode.GSS_SUCCESS;
            }
            catch (Exception ex)
            {
                sErrParams = new List<string>();
                sErrParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.SDDSERVER_ERROR, sErrParams, (int)CEnumerator.MessageType.ERROR));
                // Exception text is passed to the SDDSERVER_ERROR message so the caller sees why
                // the delete failed.
                return iReturn;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LEFT);
                oDiag = null;
                oDBManager = null;
                oTool = null;
                sErrParams = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Checks existence and access rights in the same way as the update validator, then also
        /// refuses removal while the layout is the default UI for any object link.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveCustomUI(CustomUI oCustomUI)
        {
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.GSS_FAILURE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            DataSet oDataset, oDs;
            List<string> sErrParams = null;
            List<string> sParams;

            int iCustomUIId = -1;
            int iRowCount = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);
                // Without a UI_ID the lookup is made with -1, which leads to the "does not exist"
                // message unless a row with that id is found.
                if (oCustomUI.uiHeaderInfo.UI_ID.HasValue) iCustomUIId = oCustomUI.uiHeaderInfo.UI_ID.Value;

                #region CHECK CUSTOM UI WITH THE GIVEN USER ID EXISTS
                sParams = new List<string>();
                sParams.Add(iCustomUIId.ToString());
                oDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.SQLID.UICustomization_GetUICustomlayoutDefinition, sParams));
                #endregion 

                if (oDataset == null || oDataset.Tables.Count == 0 || oDataset.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.CUSTOMUI_DOES_NOT_EXIST_IN_DATABASE, null, (int)CEnumerator.MessageType.ERROR));
                    return iReturn;
                }

                #region VALIDATION FOR ACCESS TO RECORD
                int iUiType = Convert.ToInt32(oDataset.Tables[0].Rows[0]["UI_TYPE"].ToString());
                int iObjectType = Convert.ToInt32(oDataset.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                // Same access rule as the update validator, but the private-layout rejection uses
                // the PRIVATE_UI_CANNOT_DELETED message.
                if (Convert.ToInt32(oDataset.Tables[0].Rows[0]["UI_ACCESSIBILITY"].ToString()) == (int)CEnumerator.UIAccessibility.PRIVATE)
                {
                    if (moBaton.iUserId != Convert.ToInt32(oDataset.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.PRIVATE_UI_CANNOT_DELETED, null, (int)CEnumerator.MessageType.ERROR));
                        return iReturn;
                    }
                }
                else
                {
                    // A non-admin user is rejected here with the same HAVENT_PERMISSION_TO_UPDATE
                    // message the update validator uses.
                    if (!(new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.HAVENT_PERMISSION_TO_UPDATE, null, (int)CEnumerator.MessageType.ERROR));
                        return iReturn;
                    }
                }
                #endregion VALIDATION FOR ACCESS TO RECORD

                #region PREVENT REMOVING CUSTOM UI, IF THE UI IS DEFAULT FOR OBJECT
                // Builds the filter UI_ID = id AND IS_DEFAULT = 1 for a count over
                // UI_OBJECT_LINKS.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "UI_ID", CEnumerator.DBManager.DataTypes.INTEGER, iCustomUIId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDs, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUALS);

                // Example: if UI 7 is linked to an object with IS_DEFAULT 1, the count is 1, so
                // removal is refused; links with IS_DEFAULT 0 do not block it.
                if ((iRowCount = oDBManager.GetRowCount("UI_OBJECT_LINKS", "UI_OBJECT_LINK_ID", oDs)) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.UI_ASSIGNED_TO_OBJECT_CANNOT_REMOVED, null, (int)CEnumerator.MessageType.ERROR));
                    return iReturn;
                }
                #endregion
                // Success only after existence, access and the default-link check all passed.
                iReturn = CEnumerator.ReturnCode.GSS_SUCCESS;
            }
            catch (Exception ex)
            {
                sErrParams = new List<string>();
                sErrParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, (int)CEnumerator.MessageID.SDDSERVER_ERROR, sErrParams, (int)CEnumerator.MessageType.ERROR));
                return iReturn;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LEFT);
                oDiag = null;
                oDBManager = null;
                sErrParams = null;
            }
            return iReturn;
        }
    }
    #endregion
}
