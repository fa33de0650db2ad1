/*
 * Checks a DataSet before roles' actual durations are added, updated or removed, and returns
 * Success only if it passes. It first requires at least four tables. It then passes INPUT_MAIN and
 * the add, update and remove tables in turn to CTools.ValidateInputDataTable, each with its
 * required columns and required parameters. For the three operation tables, parameters are
 * required only when that table has rows. Messages from those checks collect in a local list and
 * are copied to moBaton.Messages in the finally block, so they are reported on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


// Wrench Enterprise Libraries
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract;

namespace PelvaNix
{
    /**
     * The CProject class provides common methods to use in all Items that belong to the Project.
     */
    public partial class CProjects
    {
        /// <summary>
        /// ValidateDataManageRoleActualDuration: Validates all DataTables and DataRows that are required in order to complete 
        /// an execution of a process in the CProjects class related to Add, Update and Remove Actual Duration for Roles
        /// </summary>
        /// <param name="oDsInput">System.Data.DataSet</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        /// 
        private CEnumerator.ReturnCode ValidateDataManageRoleActualDuration(DataSet oDsInput)
        {

            // Diagnostics share the batch's moBaton, and the finally block logs the exit so it
            // pairs with the entrance logged below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Starts as Fail and is set to Success in one place only, so the early return, a null
            // DataSet and a caught exception all return Fail.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Fail;
            string sTableName = string.Empty;
            string sRequiredFields = string.Empty;
            string sRequiredParameters = string.Empty;
            // Stays null when oDsInput is null, which is why the finally block checks for null
            // before merging.
            List<CMessage> oMessages = null;
            List<string> oParameters = null;

            // All four flags start false, so an exception thrown partway through leaves the later
            // checks counted as failed.
            bool bValMain = false;
            bool bValAdd = false;
            bool bValUpd = false;
            bool bValRmv = false;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entrance);

                if (oDsInput != null)
                {
                    
                    oMessages = new List<CMessage>();

                    // Validate that DataSet has received all required DataTables in order to validate DataManagement
                    if (oDsInput.Tables.Count < 4)
                    {
                        // Only the table count is checked here: four tables with any names pass,
                        // and the name checks happen in the per-table validations. This return
                        // still runs the finally block.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 36), // ValidateDataManageRoleActualDuration: There are missing DataTables to receive the input data required to Manage Role Actual Duration.
                                             "");
                        // Exit the method and return a Fail value
                        return oReturnCode;
                    }

                    // CTools gets the same moBaton by reference, so it works against the shared
                    // baton state.
                    CTools oTools = new CTools(ref moBaton);

                    #region Validate INPUT_MAIN DataTable
                    sTableName = "INPUT_MAIN";
                    sRequiredFields = "PROCESS_ID,ORDER_ID,BULK_OPERATION_ID";
                    // INPUT_MAIN always needs its parameters, whatever its row count.
                    // BULK_OPERATION_ID must exist as a column but is not among the required
                    // parameters.
                    sRequiredParameters = "PROCESS_ID,ORDER_ID";
                    bValMain = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects,
                                                          ref oMessages,
                                                          ref oDsInput,
                                                          sTableName,
                                                          sRequiredFields,
                                                          sRequiredParameters);
                    #endregion

                    #region Validate INPUT_ADD_ROLE_ACTUAL_DURATION DataTable
                    sTableName = "INPUT_ADD_ROLE_ACTUAL_DURATION";
                    sRequiredFields = "PROCESS_ID,GROUP_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";
                    // The DataTableCollection indexer returns null for an unknown name, so a
                    // missing table and an empty one both end up with no required parameters. Only
                    // the column list is passed in that case.
                    if (oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // Both BOOKING_CODE_ID and GROUP_ID must be present as columns, but only
                        // GROUP_ID appears here with the other parameters; BOOKING_CODE_ID is not
                        // a required parameter.
                        sRequiredParameters = "PROCESS_ID,GROUP_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION";
                    }
                    else
                    {
                        sRequiredParameters = string.Empty;
                    }

                    bValAdd = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects,
                                                          ref oMessages,
                                                          ref oDsInput,
                                                          sTableName,
                                                          sRequiredFields,
                                                          sRequiredParameters);

                    #endregion

                    #region Validate INPUT_UPDATE_ROLE_ACTUAL_DURATION DataTable
                    sTableName = "INPUT_UPDATE_ROLE_ACTUAL_DURATION";
                    sRequiredFields = "PROCESS_ID,ORDER_GROUP_ACTUAL_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";
                    if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // Updates key on ORDER_GROUP_ACTUAL_ID. The other columns must exist, but
                        // only these two are passed as required parameters.
                        sRequiredParameters = "PROCESS_ID,ORDER_GROUP_ACTUAL_ID";
                    }
                    else
                    {
                        sRequiredParameters = string.Empty;
                    }

                    bValUpd = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects,
                                                          ref oMessages,
                                                          ref oDsInput,
                                                          sTableName,
                                                          sRequiredFields,
                                                          sRequiredParameters);

                    #endregion

                    #region Validate INPUT_REMOVE_ROLE_ACTUAL_DURATION DataTable
                    sTableName = "INPUT_REMOVE_ROLE_ACTUAL_DURATION";
                    // Removal needs only the row's key and PROCESS_ID, so its column list and
                    // parameter list are the same.
                    sRequiredFields = "PROCESS_ID,ORDER_GROUP_ACTUAL_ID";
                    if (oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        sRequiredParameters = "PROCESS_ID,ORDER_GROUP_ACTUAL_ID";
                    }
                    else
                    {
                        sRequiredParameters = string.Empty;
                    }

                    bValRmv = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects,
                                                          ref oMessages,
                                                          ref oDsInput,
                                                          sTableName,
                                                          sRequiredFields,
                                                          sRequiredParameters);
                    #endregion
                   

                    // The non-short-circuit & combines four values that were all computed already.
                    // For example, main, add and remove true with update false gives Fail.
                    if (bValMain & bValAdd & bValUpd & bValRmv)
                    { 
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // This message goes straight to moBaton. oMessages is still null on this path,
                    // so the finally block adds nothing more.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2), // ValidateDataManageRoleActualDuration: The parameter oDsInput is empty.
                                                                "");
                }


            }
            catch (Exception goException)
            {
                // The exception text becomes the single parameter of message 1, so its wording
                // reaches the caller through the baton.
                oParameters = new List<string>();
                oParameters.Add(goException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, oParameters), // ValidateDataManageRoleActualDuration: Exception.
                                          "");
            }
            finally
            {
                // Table messages are appended after anything already put directly on moBaton, such
                // as the missing-tables or exception message. The direct messages therefore come
                // first in the list.
                if (oMessages != null && oMessages.Count > 0)
                { moBaton.Messages.AddRange(oMessages); }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // Change variables for NULL before exiting method
                oParameters = null;
                oMessages = null;
                oDiagnostics = null;
            }
            // Reached after the finally block on every path except the early return, which returns
            // the same Fail value.
            return oReturnCode;
        }
    }
}
