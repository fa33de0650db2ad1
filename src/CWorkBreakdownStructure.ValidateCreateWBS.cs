/*
 * Validates the input DataSet before a work breakdown structure is updated or created, and returns
 * SuccessCompletion only when every check passes; otherwise it returns Default. The update check
 * runs the shared table validator over a main table and six optional resource and notification
 * tables. It gathers the validator's messages in a local list and copies them onto the shared
 * baton at the end. The create check reads the order id from the first main row, then queries the
 * order master and WBS header tables through the database manager. Both methods bracket their work
 * with a diagnosis Trigger call and a matching Retrieve call in finally, and exceptions raised
 * inside the try are turned into baton messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "WBS - Work Breakdown Structure"

        #region "Validate Data Before Updating WBS"

        /// *************************************************************************************
        /// <summary>  
        /// Method Name     : ValidateDataUpdateWBS
        /// Description     : This method validates the data before calling UpdateWBS
        /// </summary>
        /// <param name="odsInputdata">(IN) DataSet containing the input paramaters.</param>
        /// <returns>(CEnumerator.ReturnCode): Returns typecast int value. Value > 0 indicates success and hence operation can continue.</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataUpdateWBS(System.Data.DataSet odsInputData)
        {
            // Created before the try block, so the finally block can always make the matching
            // Retrieve call.
            var moDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode RetVal = ReturnCode.Default;
            // Validator messages are collected here first; the list stays null when the input
            // DataSet is null, and the finally block checks for that before copying.
            List<Wrench_Shared.CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sValidateColumn = string.Empty;
            string sValidateColumns = string.Empty;
            bool bValidBasicData = false;
            // The six optional-table flags start true, but each is overwritten by its validator
            // call below; only the combination of all seven results decides success.
            bool bValidCreateforResource = true;
            bool bValidUpdateResource = true;
            bool bValidDeleteResource = true;
            bool bValidCreateNotification = true;
            bool bValidUpdateNotification = true;
            bool bValidDeleteNotification = true;


            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Trigger);

                if (odsInputData != null)
                {
                    oMessages = new List<Wrench_Shared.CMessage>();
                    // An empty DataSet is reported, but validation does not stop here; the
                    // validator calls below still run against it and add their own results.
                    if (odsInputData.Tables.Count == 0)
                        oMessages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.INVALID_INPUTDATASET, null));

                    // One tools instance serves all seven validator calls, and each call appends
                    // to the same message list passed by reference.
                    var moTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sValidateColumns = "PROCESS_ID,WBS_ID,ORDER_ID,REMARKS,AUTO_SCH_OPTION,NO_OF_DAYS,AUTO_SCHEDULED_BY,PROGRESS_AS_ON_DATE";
                    sValidateColumn = "PROCESS_ID,WBS_ID";
                    // INPUT_MAIN always gets PROCESS_ID and WBS_ID as the second column list,
                    // whether or not it has rows, unlike the optional tables below.
                    bValidBasicData = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    // The same pattern repeats for each optional table: the second column list is
                    // filled only when the table exists and holds at least one row, and an absent
                    // or empty table gets an empty string there. For example,
                    // INPUT_RESOURCE_CREATE with two rows gets all four columns in both lists,
                    // while a missing INPUT_RESOURCE_CREATE gets the full list and an empty second
                    // list.
                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_RESOURCE_CREATE") &&
                        odsInputData.Tables["INPUT_RESOURCE_CREATE"].Rows.Count > 0)
                    {
                        sValidateColumn = "PROCESS_ID,WBS_ID,LOGIN_NAME,WBS_PERMISSION";
                    }
                    sTableName = "INPUT_RESOURCE_CREATE";
                    sValidateColumns = "PROCESS_ID,WBS_ID,LOGIN_NAME,WBS_PERMISSION";
                    bValidCreateforResource = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_RESOURCE_UPDATE") &&
                        odsInputData.Tables["INPUT_RESOURCE_UPDATE"].Rows.Count > 0)
                    {
                        sValidateColumn = "PROCESS_ID,WBS_ID,LOGIN_NAME,WBS_PERMISSION";
                    }
                    sTableName = "INPUT_RESOURCE_UPDATE";
                    sValidateColumns = "PROCESS_ID,WBS_ID,LOGIN_NAME,WBS_PERMISSION";
                    bValidUpdateResource = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_RESOURCE_REMOVE") &&
                        odsInputData.Tables["INPUT_RESOURCE_REMOVE"].Rows.Count > 0)
                    {
                        // For removals both lists stop at LOGIN_NAME, so WBS_PERMISSION is not
                        // passed for this table.
                        sValidateColumn = "PROCESS_ID,WBS_ID,LOGIN_NAME";
                    }
                    sTableName = "INPUT_RESOURCE_REMOVE";
                    sValidateColumns = "PROCESS_ID,WBS_ID,LOGIN_NAME";
                    bValidDeleteResource = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_CREATE") &&
                        odsInputData.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Count > 0)
                    {
                        sValidateColumn = "PROCESS_ID,MAIL_EVENT,MAIL_SUBJECT,MAIL_MESSAGE";
                    }
                    sTableName = "INPUT_NOTIFICATION_CONTENTS_CREATE";
                    sValidateColumns = "PROCESS_ID,MAIL_EVENT,MAIL_SUBJECT,MAIL_MESSAGE";
                    bValidCreateNotification = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_UPDATE") &&
                        odsInputData.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows.Count > 0)
                    {
                        sValidateColumn = "PROCESS_ID,MAIL_EVENT,MAIL_SUBJECT,MAIL_MESSAGE";
                    }
                    sTableName = "INPUT_NOTIFICATION_CONTENTS_UPDATE";
                    sValidateColumns = "PROCESS_ID,MAIL_EVENT,MAIL_SUBJECT,MAIL_MESSAGE";
                    bValidUpdateNotification = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);

                    sValidateColumn = Wrench_Shared.CConstant.C_STRING_EMPTY;
                    if (odsInputData.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_DELETE") &&
                        odsInputData.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows.Count > 0)
                    {
                        // For notification deletes both lists hold only PROCESS_ID and MAIL_EVENT;
                        // subject and message columns are not passed.
                        sValidateColumn = "PROCESS_ID,MAIL_EVENT";
                    }
                    sTableName = "INPUT_NOTIFICATION_CONTENTS_DELETE";
                    sValidateColumns = "PROCESS_ID,MAIL_EVENT";
                    bValidDeleteNotification = moTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref oMessages, ref odsInputData, sTableName, sValidateColumns, sValidateColumn);


                    // All seven results must be true. A single failing table leaves RetVal at
                    // Default, although every other table has still been validated and its
                    // messages kept.
                    if (bValidBasicData && bValidCreateforResource && bValidUpdateResource && bValidDeleteResource && bValidCreateNotification && bValidUpdateNotification && bValidDeleteNotification)
                        RetVal = ReturnCode.SuccessCompletion;
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.NULL_INPUTDATASET, null),
                        Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                        null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
            }
            catch (Exception ex)
            {
                // Only the raw exception text is added here, whereas ValidateCreateWBS wraps it in
                // a GENERAL_EXCEPTION message.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Because this runs in finally, messages gathered before an exception are still
                // copied to the baton.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);

                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Retrieve);
                oMessages = null;
                moDiagnostics = null;
            }
            return (RetVal);
        }

        #endregion "Validate Data Before Updating WBS"



        #region "Validate Data Before Creating WBS"

        /// *************************************************************************************
        /// <summary>  
        /// Method Name     : ValidateCreateWBS
        /// Description     : This method Validates the data before calling Create WBS
        /// </summary>
        /// <param name="oDsInput">(IN) DataSet containing the input paramaters.</param>
        /// <returns>(CEnumerator.ReturnCode): Returns typecast int value. Value > 0 indicates success and hence operation can continue.</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCreateWBS(System.Data.DataSet oDsInput)
        {
            // Created before the try block so the finally block can make the matching Retrieve
            // call on every exit path.
            var moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager;

            Wrench_Shared.CEnumerator.ReturnCode eRetVal = ReturnCode.Default;
            System.Data.DataSet odsInput;
            List<string> oRetVals;

            bool bValidateWBS = true;

            // Both start at -1; each is set only by the parse and the WBS header lookup below.
            int iOrderId = -1;
            int iNoOfWBS = -1;


            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Trigger);
                moDBManager = new CDBManager(ref moBaton);

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.INVALID_INPUTDATASET, null),
                    Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                    null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
                    // Returning here still runs the finally block, so the Retrieve diagnosis call
                    // is made even for null input.
                    return (eRetVal);
                }
                else
                {

                    // Only the first INPUT_MAIN row is read. A missing table or an empty row
                    // collection throws, and that exception ends up as a GENERAL_EXCEPTION message
                    // in the catch block.
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId))
                    {
                        // Values that parse but are below one, such as "0" or "-5", are rejected
                        // with INVALID_INPUTDATASET before any database call is made.
                        if (iOrderId < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.INVALID_INPUTDATASET, null),
                            Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                            null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
                            bValidateWBS = false;
                        }
                        else
                        {
                            // A parameter DataSet holding one ORDER_ID equals filter, which both
                            // lookups below share.
                            odsInput = new System.Data.DataSet();

                            CSQLManager.MakeParm(ref odsInput, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int32, iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            
                            // A count below one means no ORDER_MASTER row matches the id.
                            if (moDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", odsInput) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.INVALID_ORDER_ID, null),
                                    Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                                    null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
                                bValidateWBS = false;
                            }

                            // The order master check above does not return early, so this lookup
                            // still runs after it fails and may add a second INVALID_ORDER_ID
                            // message for the same request.
                            iNoOfWBS = -1;
                            // Creation is refused when the order already has a WBS (the lookup
                            // finds a row with a value above zero). Both this case and the
                            // missing order report INVALID_ORDER_ID.
                            if (moDBManager.GetFieldValue<int>("WBS_HEADER", "ORDER_ID", ref iNoOfWBS, odsInput) == Wrench_Shared.CEnumerator.ReturnCode.SuccessCompletion && iNoOfWBS > 0)
                            {
                                // WBS created for the entered Order ID
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.INVALID_ORDER_ID, null),
                                    Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                                    null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
                                bValidateWBS = false;
                            }
                        }
                    }

                    // bValidateWBS is cleared only by the checks above. For example, ORDER_ID 42
                    // with a matching master row and no WBS header value above zero leaves it true
                    // and returns SuccessCompletion.
                    if (bValidateWBS)
                        eRetVal = ReturnCode.SuccessCompletion;
                }
            }
            catch (System.Exception ex)
            {
                // The exception text is passed as the argument list of the GENERAL_EXCEPTION
                // message.
                oRetVals = new List<string>();
                oRetVals.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, Wrench_MessageBank.CEnumerator.MessageBizLogic.GENERAL_EXCEPTION, oRetVals),
                Wrench_Shared.CConstant.C_STRING_EMPTY, -1, -1, Wrench_Shared.CConstant.C_STRING_EMPTY, (int)moBaton.AppModule,
                null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Default, null);
            }

            finally
            {
                // This pairs with the Trigger call at the start and runs on every exit path,
                // including the early return for null input and the catch path.
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Retrieve);
                moDiagnostics = null;
                moDBManager = null;
                odsInput = null;
                oRetVals = null;
            }

            return (eRetVal);
        }

        #endregion "Validate Data Before Creating WBS"

        #endregion "WBS - Work Breakdown Structure"

    }
}
