/*
 * Validates the DataSet handed to the resource-management operation before any change is applied.
 * One private method checks a main table and six action tables through
 * CTools.ValidateInputDataTable: add, update and remove for internal resources, and the same three
 * for external email contacts. Each check appends its findings to a local message list, and that
 * list is merged into the shared baton messages in the finally block. The method returns success
 * only when all seven checks pass. The diagnostics trace is opened at entry and closed in finally,
 * so the close also runs after the early return and after an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region ManageResource


        #region Validation
        /// <summary>
        /// Returns ReturnCode.success only when every table check passes, and noaction otherwise.
        /// Problems are reported through moBaton.Messages rather than through the return value.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays noaction on every failure path, including a null DataSet, too few tables or an
            // exception. It is changed only by the combined check near the end.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = ReturnCode.noaction;
            string sTableList = string.Empty;
            string sColumnList = string.Empty;
            string sNonMandatory = string.Empty;
            // Despite its prefix this is a local list. It gathers messages from all seven
            // ValidateInputDataTable calls so they can be added to the baton together in finally.
            List<CMessage> moMsgs = null;
            List<string> oReplacements = null;
            System.Text.StringBuilder oSbColumns = null;
            bool bMain = false;
            bool bAdd = false;
            bool bUpdate = false;
            bool bRemove = false;
            bool bAddExt = false;
            bool bUpdExt = false;
            bool bRemExt = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Functions);
                if (oDsInput != null)
                {
                    moMsgs = new List<CMessage>();
                    // Only four tables are required here although seven names are checked below. A
                    // DataSet with exactly four tables passes this gate, and the other tables are
                    // then looked up by name.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECTS,
                            (int)Wrench_MessageBank.CMsgBank.MSGNO.WRCH_READ, null,
                            (int)Wrench_MessageBank.CMsgBank.MSGTYPE.CRITICAL));
                        return eReturnCode;
                    }

                    // The tool shares moBaton by reference with this class.
                    CTools oTools = new CTools(ref moBaton);
                    oSbColumns = new System.Text.StringBuilder();
                    sTableList = "INPUT_MAIN";
                    sColumnList = "PROCESS_ID,ORDER_ID";
                    // For INPUT_MAIN the sixth argument names both listed columns, whatever the
                    // input holds. The action tables below instead choose this argument from their
                    // own contents.
                    sNonMandatory = "PROCESS_ID,ORDER_ID";
                    bMain = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ,
                        ref moMsgs, ref oDsInput, sTableList, sColumnList, sNonMandatory);
                    sTableList = "ADD_ORDER_RESOURCES";
                    // The column list is built in pieces. The update table repeats the same list.
                    oSbColumns.Append("PROCESS_ID,LOGIN_NAME,EDIT_WBS,POSITION_CODE,MAIL_FETCH_ON,");
                    oSbColumns.Append("BUDGETED_DURATION,EDIT_PROJECT, CALENDAR_ID, COST_PER_HOUR,");
                    oSbColumns.Append("EDIT_CST_BUDGET,EDIT_CST_CMTMNT,EDIT_CST_CHG_ORD,APPR_REJ_CST_CHG_ORD,");
                    oSbColumns.Append("EDIT_CST_CR,");
                    oSbColumns.Append("EDIT_SNAG,EDIT_RISK,EDIT_ISSUE,EDIT_NCR_SAFETY,EDIT_NCR_QUALITY,");
                    oSbColumns.Append("MANAGE_BOQ,VIEW_CST");
                    sColumnList = oSbColumns.ToString();
                    // The name indexer returns null for a table that is not in the DataSet. An
                    // absent table and an empty table both pass an empty sixth argument, while a
                    // table with rows passes its two key columns.
                    if (oDsInput.Tables["ADD_ORDER_RESOURCES"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,LOGIN_NAME";
                    else
                        sNonMandatory = string.Empty;
                    bAdd = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);

                    // A fresh builder is required here. Reusing the previous one would append the
                    // update columns after the add columns and double the list.
                    oSbColumns = new System.Text.StringBuilder();
                    sTableList = "UPDATE_ORDER_RESOURCES";
                    oSbColumns.Append("PROCESS_ID,LOGIN_NAME,EDIT_WBS,POSITION_CODE,MAIL_FETCH_ON,");
                    oSbColumns.Append("BUDGETED_DURATION,EDIT_PROJECT, CALENDAR_ID, COST_PER_HOUR,");
                    oSbColumns.Append("EDIT_CST_BUDGET,EDIT_CST_CMTMNT,EDIT_CST_CHG_ORD,APPR_REJ_CST_CHG_ORD,");
                    oSbColumns.Append("EDIT_CST_CR,");
                    oSbColumns.Append("EDIT_SNAG,EDIT_RISK,EDIT_ISSUE,EDIT_NCR_SAFETY,EDIT_NCR_QUALITY,");
                    oSbColumns.Append("MANAGE_BOQ,VIEW_CST");
                    sColumnList = oSbColumns.ToString();
                    if (oDsInput.Tables["UPDATE_ORDER_RESOURCES"] != null && oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,LOGIN_NAME";
                    else
                        sNonMandatory = string.Empty;

                    bUpdate = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);

                    // Removal rows carry only their key columns, so the column list and the key
                    // list are the same.
                    sTableList = "REMOVE_ORDER_RESOURCES";
                    sColumnList = "PROCESS_ID,LOGIN_NAME";
                    if (oDsInput.Tables["REMOVE_ORDER_RESOURCES"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,LOGIN_NAME";
                    else
                        sNonMandatory = string.Empty;

                    bRemove = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);



                    // External contacts are keyed by EMAIL_ADDRESS on add. Update and remove
                    // instead use EMAIL_ADDRESS_ID, the identifier of an existing contact.
                    sTableList = "ADD_ORDER_RESOURCES_EXTERNAL";
                    sColumnList = "PROCESS_ID,EMAIL_NAME,EMAIL_ADDRESS,DESIGNATION,COMPANY";
                    if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,EMAIL_ADDRESS";
                    else
                        sNonMandatory = string.Empty;

                    bAddExt = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);

                    sTableList = "UPDATE_ORDER_RESOURCES_EXTERNAL";
                    sColumnList = "PROCESS_ID,EMAIL_ADDRESS_ID,EMAIL_NAME,EMAIL_ADDRESS,DESIGNATION,COMPANY";
                    if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,EMAIL_ADDRESS_ID";
                    else
                        sNonMandatory = string.Empty;

                    bUpdExt = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);

                    sTableList = "REMOVE_ORDER_RESOURCES_EXTERNAL";
                    sColumnList = "PROCESS_ID,EMAIL_ADDRESS_ID";
                    if (oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        sNonMandatory = "PROCESS_ID,EMAIL_ADDRESS_ID";
                    else
                        sNonMandatory = string.Empty;

                    bRemExt = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ, ref moMsgs, ref oDsInput,
                         sTableList, sColumnList, sNonMandatory);


                    // Every check runs even after an earlier one fails, so messages for all seven
                    // tables are collected in one pass. For example, if only bRemExt is false, the
                    // result stays noaction and the messages from all seven tables still reach the
                    // baton.
                    if (bMain && bAdd && bUpdate && bRemove && bAddExt && bUpdExt && bRemExt)
                        eReturnCode = ReturnCode.success;
                }
                else
                {
                    // A null DataSet records PARMMISSING. Because moMsgs is still null on this
                    // path, finally adds nothing more.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ,
                        (int)Wrench_MessageBank.CMsgBank.MSGNO.PARMMISSING, null,
                        (int)Wrench_MessageBank.CMsgBank.MSGTYPE.CRITICAL));
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the replacement value for the SYSERROR message.
                oReplacements = new List<string>();
                oReplacements.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECTSBIZ,
                    (int)Wrench_MessageBank.CMsgBank.MSGNO.SYSERROR, oReplacements,
                    (int)Wrench_MessageBank.CMsgBank.MSGTYPE.CRITICAL));
            }
            finally
            {
                // Collected validation messages are added after any critical message raised in try
                // or catch, so they appear later in moBaton.Messages.
                if (moMsgs != null && moMsgs.Count > 0)
                    moBaton.Messages.AddRange(moMsgs);
                // The second argument false pairs this call with the opening diagnosis call at
                // entry.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Functions, false);
                oDiagnostics = null;
                moMsgs = null;
                sTableList = null;
                oReplacements = null;
            }
            // After an exception eReturnCode still holds noaction, so callers see the same code as
            // for invalid input.
            return eReturnCode;

        #endregion  Validation

        #endregion ManageResource
        }
    }
}
