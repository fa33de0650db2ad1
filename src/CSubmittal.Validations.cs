/*
 * Checks the input DataSet for each submittal transaction before that transaction runs: create,
 * attach files, submit, complete, register files, update files and detach files. Every validator
 * follows the same path. A null DataSet, or one with fewer tables than that transaction's
 * minimum-count constant, fails at once. Otherwise each required table is checked through
 * CTools.ValidateInputDataTable with a table name, a required-field list and sometimes a filter,
 * and the result is Success only when every check passes. Messages from those checks go into a
 * local list and are appended to the shared moBaton.Messages in the finally block; an exception is
 * turned into a message and the result stays Fail.
 */
#region NameSpaces
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Xml.Schema;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// Step-1 Validates all inputs received for Create Submittal Transaction.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataCreateSubmittal(DataSet oDsInput)
        {
            // The diagnostics object is bound to the shared baton. MethodBegin here is matched by
            // MethodEnd in the finally block, so the end entry is logged on every exit, including
            // the early return for too few tables.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            // The result starts as Fail and only becomes Success at the innermost nested check.
            // Any early return, exception or failed table check therefore reports Fail without
            // further assignment.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            // Validation messages are gathered here rather than written straight to moBaton, and
            // are appended as one batch in the finally block.
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;
            bool isValidInputMain = false;
            bool isValidInputSubmittalRecipientsAdd = false;
            bool isValidInputSubmittalFilesAdd = false;
            bool isValidSubmittalCustomProprty = false;

            try
            {
                
                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // A DataSet with fewer tables than the create minimum is rejected before any
                    // table is inspected. The return inside try still runs the finally block,
                    // where messageList is empty, so only the DAO message 36 added here reaches
                    // the baton.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_CREATE_SUBMITTAL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_CREATE_SUBMITTAL;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_CREATE_SUBMITTAL_FILTER;
                    // messageList and the DataSet are passed by ref, so the tool can add messages
                    // to the shared list. Each result is stored in a flag instead of returning, so
                    // all four tables are checked and every problem is reported in one pass.
                    isValidInputMain = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter);
                    #endregion

                    #region ValidateInputSubmittalRecipientsAdd
                    sTableName = CBizLogicConstants.TABLE_INPUT_SUBMITTAL_RECIPIENTS_ADD;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_SUBMITTAL_RECIPIENT_ADD;
                    // No filter argument is passed for the recipients table, unlike the main
                    // table.
                    isValidInputSubmittalRecipientsAdd = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField);
                    #endregion

                    #region ValidateInputSubmittalFilesAdd
                    sTableName = CBizLogicConstants.TABLE_INPUT_SUBMITTAL_FILES_ADD;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_SUBMITTAL_FILES_ADD;
                    isValidInputSubmittalFilesAdd = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField);
                    #endregion
                    #region TableSubmittalCustomProperty
                    sTableName = CBizLogicConstants.TABLE_SUBMITTAL_CUSTOM_PROPERTY;
                    sRequiredField = CBizLogicConstants.FIELDS_SUBMITTAL_CUSTOM_PROPERTY_CREATE;

                    // The filter is only used when the custom property table exists and has rows.
                    // The DataTableCollection name indexer returns null for a missing table, so a
                    // DataSet without that table takes the else branch instead of throwing.
                    if (oDsInput.Tables[CBizLogicConstants.TABLE_SUBMITTAL_CUSTOM_PROPERTY] != null 
                        && oDsInput.Tables[CBizLogicConstants.TABLE_SUBMITTAL_CUSTOM_PROPERTY].Rows.Count > 0)
                    {
                        sFilter = CBizLogicConstants.FIELDS_SUBMITTAL_CUSTOM_PROPERTY_CREATE_FILTER;
                    }
                    else
                    { sFilter = String.Empty; }

                        // This check is made even when the custom property table is absent or
                        // empty, in that case with an empty filter. Its result still has to be
                        // true for the create input to pass.
                        isValidSubmittalCustomProprty = oTools.ValidateInputDataTable(
                        (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                        , ref oDsInput
                        , sTableName
                        , sRequiredField
                        ,sFilter);
                    #endregion

                    // The nested ifs act as a logical AND of the four flags. For example, if main
                    // passes and recipients fails, the result stays Fail, yet the messages from
                    // all four checks are still flushed in the finally block.
                    if (isValidInputMain)
                    {
                        if (isValidInputSubmittalRecipientsAdd)
                        {
                            if (isValidInputSubmittalFilesAdd)
                            {
                                if (isValidSubmittalCustomProprty)
                                {
                                    oReturn = CEnumerator.ReturnCode.Success;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null DataSet gets BIZ_LOGIC message 2, and no table checks run.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the single substitution value for BIZ_LOGIC message
                // 1. It is added before the finally block appends messageList, so it comes before
                // any validation messages gathered before the throw.
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                // Messages are appended only when the tool produced any, so a passing input adds
                // nothing here.
                if (messageList != null && messageList.Count > 0)
                {
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                // These locals are cleared after MethodEnd is logged. The return value in oReturn
                // is not affected.
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Step-1 Validates all inputs received for Attach SubmittalFiles Transaction.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataAttachSubmittalFiles(DataSet oDsInput)
        {
            // This is the same begin/end diagnostics pairing as the create validator, here for the
            // attach-files transaction.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;
            bool isValidInputMain = false;
            bool isValidInputSubmittalProjectsFilesAdd = false;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // The attach transaction has its own minimum table count. Falling short gives
                    // the same DAO message 36 and an early Fail.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_ATTACH_SUBMITTAL_FILES)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    // The main table is checked against the attach-specific required fields and
                    // filter, not the create ones.
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_ATTACH_SUBMITTAL_FILES;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_ATTACH_SUBMITTAL_FILES_FILTER;
                    isValidInputMain = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter);
                    #endregion


                    #region ValidateInputSubmittalFilesAdd
                    sTableName = CBizLogicConstants.TABLE_INPUT_SUBMITTAL_FILES_ADD;
                    // The files-add table is the same one create checks, but the required-field
                    // constant passed here is a different one, and no filter is applied.
                    sRequiredField = CBizLogicConstants.FIELDS_SUBMITTAL_FILES_ADD;
                    isValidInputSubmittalProjectsFilesAdd = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField);
                    #endregion

                   // Success needs both the main-table check and the files-add check to pass. Both
                   // ran unconditionally above, so a failure in either still leaves the other's
                   // messages for the finally block.
                   if (isValidInputMain)
                    {
                            if (isValidInputSubmittalProjectsFilesAdd)
                            {
                            oReturn = CEnumerator.ReturnCode.Success;
                            
                            }
                    }
                }
                else
                {
                    // A null DataSet is reported with BIZ_LOGIC message 2, as in the other
                    // validators.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // Any exception from the table checks ends here, so the method returns Fail with
                // the exception text as a message instead of propagating.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Messages queued by either table check are moved to the baton in a single
                    // AddRange.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Step-1 Validates all inputs received for Submit Submittal Transaction.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataSubmitSubmittal(DataSet oDsInput)
        {
            // This validator checks a single table, so it needs no per-table result flags.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // The submit transaction compares the table count against its own minimum
                    // before touching any table.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_SUBMIT_SUBMITTAL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_SUBMIT_SUBMITTAL;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_SUBMIT_SUBMITTAL_FILTER;
                    // Only the main table is validated. The tool's boolean result decides the
                    // return value directly: true gives Success, false leaves Fail.
                    if (oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter))
                    {
                        oReturn = CEnumerator.ReturnCode.Success;
                    }
                    #endregion
                }
                else
                {
                    // A null DataSet adds BIZ_LOGIC message 2 and returns Fail.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // The exception text is passed as the value list for message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Messages from the main-table check are appended here, whether it passed or
                    // failed.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }


        /// <summary>
        /// Step-1 Validates all inputs received for Complete Submittal Transaction.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataCompleteSubmittal(DataSet oDsInput)
        {
            // This is the same single-table shape as the submit validator, with the
            // complete-transaction constants.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // A DataSet with fewer tables than the complete-transaction minimum is
                    // rejected with DAO message 36.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_COMPLETE_SUBMITTAL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_COMPLETE_SUBMITTAL;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_COMPLETE_SUBMITTAL_FILTER;
                    // The main table is checked with the complete-specific required fields and
                    // filter, and a true result is the only way to reach Success.
                    if (oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter))
                    {
                        oReturn = CEnumerator.ReturnCode.Success;
                    }
                    #endregion
                }
                else
                {
                    // A null DataSet adds BIZ_LOGIC message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // Exceptions are turned into BIZ_LOGIC message 1 and the method returns Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Queued validation messages are flushed to the shared baton after any
                    // exception message.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Step-1 Validates all inputs received for Register SubmittalFiles Transaction.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataRegisterSubmittalFiles(DataSet oDsInput)
        {
            // This validator also checks the main table only, using the register-files constants.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // The register transaction checks its own minimum table count first and
                    // returns Fail with DAO message 36 when short.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_REGISTER_SUBMITTAL_FILES)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    // The required-field and filter constants are the register-specific ones for
                    // the main table.
                    sRequiredField = CBizLogicConstants.FIELD_INPUT_MAIN_REGISTER_SUBMITTAL_FILES;
                    sFilter = CBizLogicConstants.FIELD_INPUT_MAIN_REGISTER_SUBMITTAL_FILES_FILTER;
                    // A true result from the tool is the only condition for Success; no other
                    // table is inspected.
                    if (oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter))
                    {
                        oReturn = CEnumerator.ReturnCode.Success;
                    }
                    #endregion
                }
                else
                {
                    // A null DataSet adds BIZ_LOGIC message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // The exception message is wrapped as the value for BIZ_LOGIC message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Messages from the main-table check reach the baton here.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Validates Update SubmittalFile Input
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataUpdateSubmittalFiles(DataSet oDsInput)
        {
            // This validator checks two tables, the main table and the files-update table, tracked
            // by separate flags.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;
            bool isValidInputMain = false;
            bool isValidInputSubmittalFile = false;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // The update transaction compares against its own minimum table count before
                    // any table check.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_UPDATE_SUBMITTAL_FILES)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_UPDATE_SUBMITTAL_FILES;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_UPDATE_SUBMITTAL_FILES_FILTER;
                    // The main-table result is stored rather than acted on, so the update table is
                    // checked even when main fails.
                    isValidInputMain = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter);
                    #endregion
                    #region ValidateInputSubmittalFileUpdate
                    // The files-update table is checked with its required fields only; no filter
                    // is passed.
                    sTableName = CBizLogicConstants.TABLE_INPUT_SUBMITTAL_FILES_UPDATE;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_SUBMITTAL_FILES_UPDATE;

                    isValidInputSubmittalFile = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField);
                    #endregion

                    // Both flags must be true for Success. Either one false leaves Fail, with both
                    // checks' messages still flushed.
                    if (isValidInputMain)
                    {
                        if (isValidInputSubmittalFile)
                        {
                            oReturn = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    // A null DataSet adds BIZ_LOGIC message 2 and skips every table check.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // An exception during either check yields BIZ_LOGIC message 1 and a Fail result.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Messages from both checks are appended together after any exception message.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Validates Input for Detach Submittal Files Input
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataDetachubmittalFiles(DataSet oDsInput)
        {
            // This validator checks two tables, the main table and the files-detach table.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Fail;
            String sTableName = String.Empty;
            String sFilter = String.Empty;
            String sRequiredField = String.Empty;
            List<CMessage> messageList = null;
            CTools oTools = new CTools(ref this.moBaton);
            List<string> valueList = null;
            bool isValidInputMain = false;
            bool isValidInputSubmittalFile = false;

            try
            {

                messageList = new List<CMessage>();
                if (oDsInput != null)
                {
                    // A DataSet with fewer tables than the detach minimum is rejected with DAO
                    // message 36.
                    if (oDsInput.Tables.Count < cnMIN_TABLES_IN_INPUT_DATASET_DETACH_SUBMITTAL_FILES)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DAO, 36));
                        return oReturn;
                    }
                    #region ValidateInputMain
                    sTableName = CBizLogicConstants.TABLE_INPUT_MAIN;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_MAIN_DETACH_SUBMITTAL_FILES;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_MAIN_DETACH_SUBMITTAL_FILES_FILTER;
                    // The main-table result is kept in a flag so the detach table is still
                    // validated when main fails.
                    isValidInputMain = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter);
                    #endregion
                    #region ValidateInputSubmittalFileDetach
                    // Unlike the update validator, the detach table is given a filter of its own
                    // as well as required fields.
                    sTableName = CBizLogicConstants.TABLE_INPUT_SUBMITTAL_FILES_DETACH;
                    sRequiredField = CBizLogicConstants.FIELDS_INPUT_SUBMITTAL_FILES_DETACH;
                    sFilter = CBizLogicConstants.FIELDS_INPUT_SUBMITTAL_FILES_DETACH_FILTER;

                    // The table name, the required-field list and the filter are passed to this check.
                    isValidInputSubmittalFile = oTools.ValidateInputDataTable(
                      (int)CEnumerator.Modules.BIZ_LOGIC, ref messageList
                      , ref oDsInput
                      , sTableName
                      , sRequiredField
                      , sFilter);
                    #endregion

                    // Success needs both the main check and the detach-table check to pass.
                    if (isValidInputMain)
                    {
                        if (isValidInputSubmittalFile)
                        {
                            oReturn = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    // A null DataSet adds BIZ_LOGIC message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                valueList = new List<string>();
                valueList.Add(oEx.Message);
                // Exceptions from either check become BIZ_LOGIC message 1 with the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.BIZ_LOGIC, 1, valueList));
            }
            finally
            {
                if (messageList != null && messageList.Count > 0)
                {
                    // Messages from both detach checks are moved to the shared baton here, after
                    // any exception message.
                    moBaton.Messages.AddRange(messageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                valueList = null;
                messageList = null;
                oDiag = null;
            }
            return oReturn;
        }
    }
}
