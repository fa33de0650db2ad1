/*
 * Validates the input DataSet for the data-manage-area operation before any processing runs, and
 * reports the outcome as a return code plus messages added to the shared baton. The input must
 * exist and hold at least four tables. A main table and five area and resource tables are each
 * passed to the same tools validator with their own mandatory and primary column lists. Every
 * validator call writes into one shared error list, and the finally block copies that list into
 * the baton's messages. The method returns Success only when all six checks pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Data Manage Area

        /// <summary>
        /// Returns FunctionFailure on null input, on too few tables, on any failed table check, or
        /// on an exception. Every outcome also adds one or more messages to moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageArea(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as failure, and only the all-checks-passed branch below changes it. An early
            // return or an exception therefore reports failure without further assignment.
            CEnumerator.ReturnCode oProcessRetCode = CEnumerator.ReturnCode.FunctionFailure;
            string sRequiredColumns = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sPrimaryColumns = string.Empty;
            // Stays null when the input is null, so the finally block skips copying errors in that
            // case.
            List<CMessage> oErrorsList = null;
            List<string> oParam = null;
            bool bValidInputMain = false;
            bool bValidInputAdd = false;
            bool bValidInputUpdate = false;
            bool bValidInputRemove = false;
            bool bValidInputAddResource = false;
            bool bValidInputRemoveResource = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oErrorsList = new List<CMessage>();

                    // The return happens inside the try block, so the finally block still logs the
                    // diagnostic exit. The error list is empty at this point, so nothing is copied
                    // from it.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageProject, (int)CEnumerator.Messages.MinTableCountRequired, null));
                        return oProcessRetCode;
                    }

                    CTools oCTools = new CTools(ref moBaton);

                    #region Main table Validation

                    sRequiredColumns = "INPUT_MAIN";
                    sMandatoryColumns = "PROCESS_ID,ORDER_ID";
                    sPrimaryColumns = "PROCESS_ID,ORDER_ID";

                    // The error list and the DataSet are passed by ref to every validator call.
                    // Each call adds its findings to the same list rather than to a list of its
                    // own.
                    bValidInputMain = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion Main table Validation

                    #region ADD_AREA table Validation

                    sRequiredColumns = "ADD_AREA";
                    sMandatoryColumns = "PROCESS_ID,SL_NO,AREA_CODE,AREA_DESCRIPTION,FILTER_TASK_RES_AREA,WF_TEAM_ID,PARENT_ORD_AREA_ID,WEIGHTAGE";

                    // The DataTableCollection indexer yields null for a name it does not hold. A
                    // missing table and an empty table both take the else branch. For example, an
                    // ADD_AREA table with 3 rows gets "PROCESS_ID,AREA_CODE,AREA_DESCRIPTION",
                    // while an ADD_AREA table with 0 rows gets an empty primary column string.
                    if (oDsInput.Tables["ADD_AREA"] != null && oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,AREA_CODE,AREA_DESCRIPTION";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bValidInputAdd = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion ADD_AREA table Validation

                    #region UPDATE_AREA table Validation

                    sRequiredColumns = "UPDATE_AREA";
                    sMandatoryColumns = "PROCESS_ID,ORD_AREA_ID,SL_NO,AREA_CODE,AREA_DESCRIPTION,FILTER_TASK_RES_AREA,WF_TEAM_ID,WEIGHTAGE";

                    // Same as ADD_AREA, except that an update row is keyed by process and
                    // order-area id rather than by area code and description.
                    if (oDsInput.Tables["UPDATE_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORD_AREA_ID";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bValidInputUpdate = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion UPDATE_AREA table Validation

                    #region REMOVE_AREA table Validation

                    sRequiredColumns = "REMOVE_AREA";
                    sMandatoryColumns = "PROCESS_ID,ORD_AREA_ID,DELETE_SUB_AREA";

                    if (oDsInput.Tables["REMOVE_AREA"] != null && oDsInput.Tables["REMOVE_AREA"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORD_AREA_ID";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bValidInputRemove = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion REMOVE_AREA table Validation

                    #region ADD_AREA_RESOURCES table Validation

                    sRequiredColumns = "ADD_AREA_RESOURCES";
                    sMandatoryColumns = "PROCESS_ID,ORD_AREA_ID,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";

                    // Here the primary key spans all five mandatory columns, so only rows that
                    // repeat every one of these values share a key.
                    if (oDsInput.Tables["ADD_AREA_RESOURCES"] != null && oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORD_AREA_ID,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bValidInputAddResource = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion ADD_AREA_RESOURCES table Validation

                    #region REMOVE_AREA_RESOURCES table Validation

                    sRequiredColumns = "REMOVE_AREA_RESOURCES";
                    sMandatoryColumns = "PROCESS_ID,ORD_AREA_ID,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";

                    if (oDsInput.Tables["REMOVE_AREA_RESOURCES"] != null && oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORD_AREA_ID,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bValidInputRemoveResource = oCTools.ValidateInputDataTable(CEnumerator.Modules.ManageProject, ref oErrorsList, ref oDsInput, sRequiredColumns, sMandatoryColumns, sPrimaryColumns);

                    #endregion REMOVE_AREA_RESOURCES table Validation

                    // The six checks above run one after another with no early exit between them.
                    // One failed table therefore does not stop the others from adding their
                    // errors, and the whole set is reported together.
                    if (bValidInputMain && bValidInputAdd && bValidInputUpdate && bValidInputRemove && bValidInputAddResource && bValidInputRemoveResource)
                    {
                        oProcessRetCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageProject, (int)CEnumerator.Messages.InvalidInput, null));
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the single parameter of the PresentationException
                // message. The return code stays at failure.
                oParam = new List<string>();
                oParam.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageProject, (int)CEnumerator.Messages.PresentationException, oParam));
            }
            finally
            {
                // This runs after the catch block. Any exception message therefore comes before
                // the collected validation errors in moBaton.Messages.
                if (oErrorsList != null && oErrorsList.Count > 0)
                {
                    moBaton.Messages.AddRange(oErrorsList);
                }

                // The exit trace runs on every path, including the early return and the exception
                // path, which pairs it with the entry trace above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oErrorsList = null;
                sMandatoryColumns = null;
                oParam = null;
            }

            return oProcessRetCode;
        }

        #endregion Data Manage Area
    }
}
