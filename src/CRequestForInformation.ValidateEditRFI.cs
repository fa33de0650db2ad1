/*
 * Checks a proposed edit to an existing RFI before it is saved. It returns SUCCESSFUL only when
 * every check passes, and ERROR otherwise. The stored RFI row is loaded once. Its project, status,
 * confidentiality, coordinator, type, category and creation date are the baseline for comparing
 * the incoming values. Failures of the input, lookup and permission checks return at once, while
 * most field checks add a message to moBaton.Messages and clear a shared flag, so several field
 * errors can be reported together.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RequestForInformation;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
#endregion  //USING DIRECTIVES

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region PUBLIC METHODS

        /// <summary>
        /// The caller learns why validation failed only from moBaton.Messages, which this method
        /// appends to and never clears. An exception is caught and turned into a general error
        /// message, so the method does not throw.
        /// </summary>
        public CEnumerator.ReturnCode ValidateEditRFI(RFI oRfi)
        {
            // Starts as ERROR so every early return, and every exception, reports failure; only
            // the final flag check changes it.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.ERROR;
            CDiagnostics oDiog = new CDiagnostics(ref moBaton);
            CUtility oUt = new CUtility(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            CSecurity oSec;
            CTools oTools = new CTools(ref moBaton);
            DataSet oOrderSecDS = null;
            DataSet oRfiDetailsDS = null;
            DataSet oConfiguredDetailsDS = null;
            DataSet oObjectDS = null;
            DataSet oTaskDS = null;
           
            List<string> parameters = null;
            List<string> strMsg = null;
            List<string> taskMessage = null;
            string sErrMsg = string.Empty;
            string sDataToValidate = string.Empty;
            string sLoginName = string.Empty;
            string sCostCoder = string.Empty;
            // Tracks the checks that do not stop validation at once; once set to false nothing
            // sets it back to true.
            bool bFlag = true;
            bool isRfiCoordinatorMandatory = true;
            int iProjectId = -1;
            int iRfiId = -1;
            int iRfiStatus = -1;
            int iIsConfidential = -1;
            int iIsRfiCoordinatorMandatory = -1;
            int iRfiCoordinator = -1;
            int iRfiTypeID = -1;
            int iRfiCategory = -1;
            // This default is always overwritten by the stored creation date before the
            // target-date comparison, because the method returns when the stored row is missing.
            DateTime dtRfiCreated = DateTime.Now;
            try
            {
                // Matched by the FINALLY_STATEMENT call in the finally block, which also runs on
                // every early return.
                oDiog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NORMAL);

                #region Validate Input Data
                // Rejects a missing request, missing details or a null RFI_ID with message 2
                // before any database call, so later code can read RFI_ID.Value directly.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2));
                    return CEnumerator.ReturnCode.ERROR;
                }
                // On failure the method returns without adding a message of its own.
                if (oUt.ValidateInputData(oRfi) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    return CEnumerator.ReturnCode.ERROR;
                }
                #endregion

                #region Get RFI Description
                //get the description of existing RFI.
                taskMessage = new System.Collections.Generic.List<string>();
                // The query parameters are positional: the RFI id, then the language-specific
                // description column name, then the object type description column name.
                taskMessage.Add(oRfi.rfiDetails.RFI_ID.ToString());
                taskMessage.Add((oTools.GetLanguageSpecificField("DESCRIPTION")));
                taskMessage.Add((oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC")));
                oRfiDetailsDS = oDB.GetData((CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Queries.GetRfiDetailsForValidation, taskMessage)), false);
                // Only the first row of the first table is read; if there is none, the RFI is
                // treated as not found.
                if (oRfiDetailsDS != null && oRfiDetailsDS.Tables.Count > 0 && oRfiDetailsDS.Tables[0].Rows.Count > 0)
                {
                    iRfiId = oRfi.rfiDetails.RFI_ID.Value;
                    // On failure int.TryParse writes 0, not -1. For example, a DBNull
                    // RFI_COORDINATOR becomes "" and then 0, so the later coordinator comparison
                    // is against 0.
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectId);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out iRfiStatus);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iIsConfidential);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["RFI_COORDINATOR"].ToString(), out iRfiCoordinator);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["RFI_TYPE_ID"].ToString(), out iRfiTypeID);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["RFI_CATEGORY"].ToString(), out iRfiCategory);
                    int.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["IS_RFI_COORDINATOR_MANDATORY"].ToString(), out iIsRfiCoordinatorMandatory);
                    // On a parse failure DateTime.TryParse writes DateTime.MinValue. The
                    // target-date check then accepts any date.
                    DateTime.TryParse(oRfiDetailsDS.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dtRfiCreated);
                }
                else
                {
                    // Without a stored RFI there is no baseline, so validation stops here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.RFI_DETAILS_NOT_FOUND));
                    return CEnumerator.ReturnCode.ERROR;
                }
                #endregion

                //validation checks
                oSec = new CSecurity(ref moBaton);
                // Change permission on the RFI is checked for the current login; a denial returns
                // ERROR without adding a message here.
                if (oSec.CheckSecurity(CEnumerator.Objects.CHANGE_REQUEST, iRfiId, CEnumerator.RequestForInformation.Security.ChangeRFI, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOWED)
                {
                    return CEnumerator.ReturnCode.ERROR;
                }

                // When the user may not edit, one explanatory message is picked from the stored
                // status and confidentiality. The method then returns whichever branch ran.
                if (!CanUserDoThisOperation(iRfiId, CEnumerator.RequestForInformation.Operations.Edit, ref isRfiCoordinatorMandatory))
                {
                    // A status that could not be parsed (0) or is any value other than NEW or
                    // PENDING falls to the default branch.
                    switch ((CEnumerator.RequestForInformation.Status)iRfiStatus)
                    {
                        case(CEnumerator.RequestForInformation.Status.NEW):
                            // For a confidential NEW RFI the private message is used and the
                            // creator is not named; otherwise the message names the creator
                            // origin.
                            if (iIsConfidential == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.PRIVATE_RFI_ERROR));
                            }
                            else
                            {
                                strMsg = new System.Collections.Generic.List<string>();
                                strMsg.Add(oRfiDetailsDS.Tables[0].Rows[0]["CREATOR_ORIGIN_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.NEW_RFI_EDIT_ERROR, strMsg));
                            }                        
                            break;
                        case(CEnumerator.RequestForInformation.Status.PENDING):
                            // PENDING gives the same message whatever the confidentiality.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.PENDING_RFI_EDIT_ERROR));
                            break;
                        default:
                            strMsg = new System.Collections.Generic.List<string>();
                            // The status description is the only parameter for the confidential
                            // message.
                            strMsg.Add(oRfiDetailsDS.Tables[0].Rows[0]["RFI_STATUS_DESC"].ToString());                        
                            if (iIsConfidential == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.PRIVATE_RFI_EDIT_ERROR, strMsg));
                            }
                            else
                            {
                                // For the non-confidential message the list is rebuilt, with the
                                // creator origin name first and the status description second.
                                strMsg = new System.Collections.Generic.List<string>();
                                strMsg.Add(oRfiDetailsDS.Tables[0].Rows[0]["CREATOR_ORIGIN_NAME"].ToString());
                                strMsg.Add(oRfiDetailsDS.Tables[0].Rows[0]["RFI_STATUS_DESC"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.FINAL_STATUS_EDIT_RFI_ERROR, strMsg));
                            }
                            break;
                    }
                    return CEnumerator.ReturnCode.ERROR;
                }

                // A project failure only clears the flag, so the other field checks still run; no
                // message is added here.
                if (ValidateProject(iProjectId) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    bFlag = false;
                }

                #region validate reference number
                // A given reference number must be unique among RFI_HDR rows with a different
                // RFI_ID. Resubmitting this RFI's own current number is therefore not a conflict.
                if (oRfi.rfiDetails.RFI_REF_NO != null)
                {
                    oOrderSecDS = new DataSet();
                    CSQLManager.MakeParm(ref oOrderSecDS, "RFI_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oRfi.rfiDetails.RFI_REF_NO, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oOrderSecDS, "RFI_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRfi.rfiDetails.RFI_ID.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                    if (oDB.GetRowCount("RFI_HDR", "RFI_ID", oOrderSecDS) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.RFI_REFNO_EXISTS));
                        bFlag = false;
                    }
                }
                #endregion

                #region Validate RFI Type - RFI Category
                //disallow user to edit the Type if the existing value is like for example, 2 (Project - Task category)
                //and the new value is 1 (project category)
                if (oRfi.rfiDetails.RFI_TYPE_ID != null && oRfi.rfiDetails.RFI_TYPE_ID != iRfiTypeID)
                {
                    // Only a changed type is checked. The filter limits MD_GET_RFI_TYPE to the new
                    // type and to rows where ORTG.RFI_TYPE_ID is null or ORG.LOGIN_NAME equals the
                    // current login. A null login becomes empty, and single quotes are doubled
                    // before the login is inserted.
                    sDataToValidate = " AND RTM.RFI_TYPE_ID = " + oRfi.rfiDetails.RFI_TYPE_ID + " AND (ORTG.RFI_TYPE_ID IS NULL OR ORG.LOGIN_NAME =*_NCS_SINGLE_QUOTES_*" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "*_NCS_SINGLE_QUOTES_* )";
                    taskMessage = new System.Collections.Generic.List<string>();
                    taskMessage.Add(iProjectId.ToString());
                    taskMessage.Add(sDataToValidate);
                    taskMessage.Add((oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC")));
                    // Parameters are positional: project id, the extra filter text, then the
                    // object type description column.
                    oConfiguredDetailsDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER_DATA, (Int32)CEnumerator.MasterData.Queries.MD_GET_RFI_TYPE, taskMessage), false);
                    if (oConfiguredDetailsDS == null || oConfiguredDetailsDS.Tables.Count == 0 || oConfiguredDetailsDS.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.RFI_TYPE_INVALID));
                        bFlag = false;
                    }
                    else
                    {
                        // The category and coordinator-mandatory flag now come from the new type
                        // and replace the stored values. The category is also written back into
                        // oRfi, so the caller sees it. An empty column makes Convert.ToInt32
                        // throw, which ends in the general error.
                        iRfiCategory = Convert.ToInt32(oConfiguredDetailsDS.Tables[0].Rows[0]["RFI_CATEGORY"].ToString());
                        oRfi.rfiDetails.RFI_CATEGORY = iRfiCategory;
                        iIsRfiCoordinatorMandatory = Convert.ToInt32(oConfiguredDetailsDS.Tables[0].Rows[0]["IS_RFI_COORDINATOR_MANDATORY"].ToString());
                    }

                    #region RFI Category - Object Mapping

                    // The object mapping is checked even after an invalid-type error; in that case
                    // iRfiCategory still holds the stored category.
                    if (iRfiCategory != (int)CEnumerator.RequestForInformation.Category.GENERAL)
                    {
                        //select all existing objects that were mapped to RFI previously.
                        List<RFIObjects> existingObjects = new List<RFIObjects>();
                        taskMessage = new System.Collections.Generic.List<string>();
                        // Loads the object mappings already stored for this RFI as the starting
                        // set.
                        taskMessage.Add("AND RH.RFI_ID = " + iRfiId);
                        oObjectDS = oDB.GetData((CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Queries.SelectRFIObjectFromMap, taskMessage)), false);
                        if (oObjectDS != null && oObjectDS.Tables.Count > 0 && oObjectDS.Tables[0].Rows.Count > 0)
                        {
                            // Field<Int32> throws on a null or non-Int32 column, which ends in the
                            // general error.
                            existingObjects.AddRange(oObjectDS.Tables[0].AsEnumerable().Select(x => new RFIObjects { OBJECT_ID = x.Field<Int32>("OBJECT_ID"), OBJECT_TYPE = x.Field<Int32>("OBJECT_TYPE") }));
                        }

                        if (oRfi.rfiObjects != null && oRfi.rfiObjects.Count > 0)
                        {
                            // Requested operations are applied in list order: INSERT appends
                            // (duplicates are not merged), DELETE removes every entry with the
                            // same id and type, and other OPERATION_ID values are ignored. For
                            // example, stored {(5,2)} plus DELETE(5,2) then INSERT(7,2) gives
                            // {(7,2)}.
                            for (int iObjectIndex = 0; iObjectIndex < oRfi.rfiObjects.Count; iObjectIndex++)
                            {
                                if (oRfi.rfiObjects[iObjectIndex].OPERATION_ID == (int)CEnumerator.RequestForInformation.ObjectMapOperation.INSERT)
                                {
                                    existingObjects.Add(new RFIObjects
                                    {
                                        OBJECT_ID = oRfi.rfiObjects[iObjectIndex].OBJECT_ID,
                                        OBJECT_TYPE = oRfi.rfiObjects[iObjectIndex].OBJECT_TYPE
                                    });

                                }
                                else if (oRfi.rfiObjects[iObjectIndex].OPERATION_ID == (int)CEnumerator.RequestForInformation.ObjectMapOperation.DELETE)
                                {
                                    existingObjects.RemoveAll(x => x.OBJECT_ID == oRfi.rfiObjects[iObjectIndex].OBJECT_ID && x.OBJECT_TYPE == oRfi.rfiObjects[iObjectIndex].OBJECT_TYPE);
                                }
                            }
                        }
                        // After the requested changes, a non-general RFI must still map at least
                        // one object.
                        if (existingObjects.Count() == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.NO_OBJECTS_MAPPED));
                            bFlag = false;
                        }
                        // Every mapped object's type must equal the category. For example,
                        // category 2 with objects of types 2 and 1 fails. PROJECT_GENERAL gets its
                        // own message.
                        if (existingObjects.Where(x => x.OBJECT_TYPE != iRfiCategory).Count() > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, iRfiCategory == (int)CEnumerator.RequestForInformation.Category.PROJECT_GENERAL ? (Int32)CEnumerator.RequestForInformation.Messages.TASK_PROJECT_GENERAL_OBJ_ERROR : (Int32)CEnumerator.RequestForInformation.Messages.TASK_OBJ_ERROR));
                            bFlag = false;
                        }
                    }

                    #endregion
                }
                #endregion

                #region RFI Coordinator
                // The coordinator is checked only when one is supplied and differs from the stored
                // value. A stored null was parsed as 0, so any supplied non-zero id counts as a
                // change.
                if (oRfi.rfiDetails.RFI_COORDINATOR != null && oRfi.rfiDetails.RFI_COORDINATOR != iRfiCoordinator)
                {
                    // int.MinValue means the request clears the coordinator. Any other value must
                    // be an existing user.
                    if (oRfi.rfiDetails.RFI_COORDINATOR != int.MinValue)
                    {
                        oOrderSecDS = new DataSet();
                        CSQLManager.MakeParm(ref oOrderSecDS, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, ((int)oRfi.rfiDetails.RFI_COORDINATOR).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // A missing USER_MSTR row, or a failed lookup, marks the coordinator as
                        // invalid.
                        if (oDB.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref sLoginName, oOrderSecDS) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Messages.RFI_COORDINATOR_INVALID));
                            bFlag = false;
                        }
                        else if (oSec.CheckSecurity(CEnumerator.Objects.PROJECT, iProjectId, CEnumerator.Project.Security.ViewDocument, sLoginName) != CEnumerator.SecurityAccess.ALLOWED)
                        {
                            // The new coordinator must have ViewDocument access on the project. If
                            // not, the method returns at once and skips the remaining checks.
                            return CEnumerator.ReturnCode.ERROR;
                        }
                    }
                    else
                    {
                        // Clearing is refused when the coordinator is mandatory (for the new type
                        // if the type changed, otherwise the stored type) or when the stored
                        // status is ACTIVE.
                        if (iIsRfiCoordinatorMandatory == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.RFI_COORDINATOR_MANDATORY_ERROR));
                            bFlag = false;
                        }
                        else if (iRfiStatus == (int)CEnumerator.RequestForInformation.Status.ACTIVE)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Messages.RFI_COORDINATOR_MANDATORY_ERROR_ACTIVE));
                            bFlag = false;
                        }
                    }
                }
                #endregion

                #region Cost Impact
                // The cost code is checked only when cost impact is 1 and a code is given.
                // int.MinValue counts as no code, so impact without a code passes here.
                if (oRfi.rfiDetails.HAS_COST_IMPACT != null && oRfi.rfiDetails.HAS_COST_IMPACT == 1)
                {
                    if (oRfi.rfiDetails.COST_CODE_ID != null && oRfi.rfiDetails.COST_CODE_ID != int.MinValue)
                    {
                        parameters = new System.Collections.Generic.List<string>();
                        parameters.Add(iProjectId.ToString());
                        // The extra filter limits the project's cost code list to this code; no
                        // row means the code is not eligible for the project.
                        parameters.Add(" AND CCM.COST_CODE_ID = " + oRfi.rfiDetails.COST_CODE_ID.Value);
                        oTaskDS = oDB.GetData((CSQLManager.GetSQL(CEnumerator.Modules.BUDGET, (int)CEnumerator.Budget.Queries.GetCostCodeDropDown, parameters)), false);
                        if (oTaskDS == null || oTaskDS.Tables.Count == 0 || oTaskDS.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.NOT_AN_ELIGIBLE_COST_CODE));
                            bFlag = false;
                        }
                    }
                }
                #endregion

                #region Schedule Impact
                if (oRfi.rfiDetails.HAS_SCHEDULE_IMPACT != null && oRfi.rfiDetails.HAS_SCHEDULE_IMPACT == 1)
                {
                    // Like the cost code check, a task is validated only when schedule impact is 1
                    // and a task other than int.MinValue is given.
                    if (oRfi.rfiDetails.TASK_ID != null && oRfi.rfiDetails.TASK_ID != int.MinValue)
                    {
                        parameters = new System.Collections.Generic.List<string>();
                        // Parameter order is task id first, then project id.
                        parameters.Add(oRfi.rfiDetails.TASK_ID.ToString());
                        parameters.Add(iProjectId.ToString());
                        oTaskDS = oDB.GetData((CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Queries.GetTaskDetailsByProjectID, parameters)), false);
                        if (oTaskDS == null || oTaskDS.Tables.Count == 0 || oTaskDS.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.INVALID_TASK));
                            bFlag = false;
                        }
                    }
                }
                #endregion

                #region Target Date

                // A null target date or DateTime.MinValue skips the check.
                if (oRfi.rfiDetails.TARGET_DATE != null && oRfi.rfiDetails.TARGET_DATE != DateTime.MinValue)
                {
                    DateTime dtTargetDate = Convert.ToDateTime(oRfi.rfiDetails.TARGET_DATE.ToString());
                    // Only calendar days are compared, so a target at 09:00 on the creation day
                    // passes even if the RFI was created at 17:00.
                    if (dtTargetDate.Date < dtRfiCreated.Date)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (Int32)CEnumerator.RequestForInformation.Messages.TARGET_DATE_INVALID));
                        bFlag = false;
                    }
                }

                #endregion

                // Success is set only when no field check cleared the flag.
                if (bFlag)
                {
                    iRetVal = CEnumerator.ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the GENERAL_ERROR parameter; the result stays ERROR.
                strMsg = new System.Collections.Generic.List<string>();
                strMsg.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.Messages.GENERAL_ERROR, strMsg));
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the try.
                oDiog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALLY_STATEMENT);
                oDiog = null;
                oDB = null;
                oUt = null;
                strMsg = null;
            }
            return iRetVal;
        }

        #endregion
    }
}
