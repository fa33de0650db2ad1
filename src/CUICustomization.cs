/*
 * Reserves numeric identifiers for UI customization records and creates, updates or removes
 * customized UIs, reporting problems through the shared baton. ManageCustomUI picks a path from
 * the header's OPERATION_ID. The create path runs ValidateCreateCustomUI, rereads the parent UI
 * row, takes a new UI id from GetNextId and builds and audits a UI_MASTER insert. It then starts a
 * transaction, executes the insert, hands the items to ManageUIItems and one object link to
 * ManageUIObjectLInks, and commits or rolls back in its finally block. GetNextId reports errors by
 * throwing NucleusException, while the other methods shown add a message to moBaton.Messages and
 * return FAILED_WITH_EXCEPTION. Every helper is built against the same moBaton, so messages, the
 * user id and the login name all flow through it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract;
using Wrench_DataContract.UICustomization;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Class to process all the business logic of UI customization.
    /// </summary>
    public partial class CUICustomization
    {
        #region MEMBER VARIABLES

        /// <summary>
        /// Shared context held for the object's lifetime. Each method builds its diagnostics,
        /// database and tool helpers from it, appends error messages to its Messages list and reads
        /// iUserId and msLoginName from it.
        /// </summary>
        CBaton moBaton;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="roBaton">Baton to be used by all functionalities WebWrench.</param>
        public CUICustomization(ref CBaton roBaton)
        {
            // The field keeps the caller's baton object, so messages added by these methods reach
            // the caller through that same object.
            this.moBaton = roBaton;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Method to get the next available identifiers for the specified identifier.
        /// </summary>
        /// <param name="eIdentifiers">Enumerator specifying the type of identifier.</param>
        /// <param name="iIdentifierCount">Number of identifiers to reserve.</param>
        /// <returns>Next value of identifier.</returns>
        public int GetNextId(CEnumerator.UICustomization.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // Diagnostics Start is logged inside the try and End in the finally, so the End entry
            // is written even when a NucleusException leaves this method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oDataTable = new DataTable();
            List<string> oParameters = null;

            string sSQL = string.Empty;
            string sIdentifierValue = string.Empty;
            string sIdentifierName = string.Empty;
            string sIdentifierKeyword = string.Empty;

            // The server id starts at -1, so if GetFieldValue leaves it unset, the positive check
            // below still fails.
            int iNextIdentifierValue = -1;
            int iMinNativeIdValue = -1;
            int iGlobalIdValue = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // A zero or negative count is treated as 1, so the counter query is always asked
                // to reserve at least one value.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;

                // Every identifier kind uses the same COUNTERS_UI counter name and differs only by
                // the keyword chosen below, which becomes the second query parameter.
                sIdentifierName = "COUNTERS_UI";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.UI_ID)
                    sIdentifierKeyword = "NEXT_UI_ID";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.UI_CUSTOMIZED_ITEM_ID)
                    sIdentifierKeyword = "NEXT_UI_CUSTOMIZED_ITEM_ID";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.UI_OBJECT_LINK_ID)
                    sIdentifierKeyword = "NEXT_UI_OBJECT_LINK_ID";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.UI_FILTER_CRITERIA_ID)
                    sIdentifierKeyword = "NEXT_UI_FILTER_CRITERIA_ID";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.DEFAULT_VALUE_ID)
                    sIdentifierKeyword = "NEXT_DEFAULT_VALUE_ID";

                if (eIdentifiers == CEnumerator.UICustomization.Identifiers.OPERATION_LOG_ID)
                    sIdentifierKeyword = "NEXT_OPERATION_LOG_ID";

                // The parameters are passed in this order, counter name then keyword then count,
                // to the GetNextId query of the UI customization module.
                oParameters = new List<string>();
                oParameters.Add(sIdentifierName);
                oParameters.Add(sIdentifierKeyword);
                oParameters.Add(iIdentifierCount.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION, (int)CEnumerator.SubRoutines_BizLogic.GetNextId, oParameters);
                oDataTable = new DataTable();

                // A non-success result from the database layer is turned into a thrown
                // NucleusException rather than a return code.
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDataTable) != CEnumerator.ReturnCode.SUCCESS)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.NextIdentifierGetFailed,
                        null,
                        1));
                }

                // An empty result also throws, so the first-row read below always has a row to
                // read.
                if (oDataTable == null || oDataTable.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.NoRecordsFound,
                        null,
                        1));
                }

                // Only the first column of the first row is used, and a value that does not parse
                // leaves 0. The read value is then reduced by the count: a read of 110 with a
                // count of 3 gives 107.
                int.TryParse(oDataTable.Rows[0][0].ToString(), out iNextIdentifierValue);
                iNextIdentifierValue -= iIdentifierCount;

                // The native server id from SYS_CONFIG must be positive. Only a
                // FAILED_WITH_EXCEPTION result counts as a lookup failure; any other result is
                // accepted as long as the value is above zero.
                if (oDBManager.GetFieldValue<int>(
                    "SYS_CONFIG",
                    "NATIVE_SERVER_ID",
                    ref iMinNativeIdValue) == CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION ||
                    iMinNativeIdValue <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.ServerIdentifierCannotBeZero,
                        null,
                        1));
                }

                // The global id is built as text from the server id, a literal 0 and the counter
                // value. With server id 3 and counter value 107 the string is "30107", which
                // parses to 30107. If the string is too long for an int, or holds a minus sign
                // (counter value -1 gives "30-1"), TryParse fails and leaves 0.
                int.TryParse((iMinNativeIdValue + "0" + iNextIdentifierValue), out iGlobalIdValue);

                // This rejects the failed-parse case above, because a failed parse leaves 0.
                if (iGlobalIdValue < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.NextIdentifierValueIncorrect,
                        null,
                        1));
                }
            }
            finally
            {
                // Exceptions are not caught in this method; they pass to the caller after the
                // diagnostics End entry is written.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDataTable = null;
                oParameters = null;
            }

            return iGlobalIdValue;
        }

        /// <summary>
        /// Method to customize(Create/Update/Delete) the UI.
        /// </summary>
        /// <param name="oCustomUI">Object of CustomUI containing the details of UI and its items.</param>
        /// <returns>Enum specifying the status for the operation</returns>
        public CEnumerator.ReturnCode ManageCustomUI(CustomUI oCustomUI)
        {
            // The result starts as failure and becomes SUCCESS only after the chosen operation
            // returns SUCCESS or no case matches.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oParam = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager oDBManager = new CDBManager(ref moBaton);

                // OPERATION_ID is cast to the operations enum. A value matching none of Create,
                // Update or Remove skips every case, and the method still reports SUCCESS.
                switch ((CEnumerator.UICustomization.Operations)oCustomUI.uiHeaderInfo.OPERATION_ID)
                {
                    case CEnumerator.UICustomization.Operations.Create:
                        if (CreateCustomUI(oCustomUI) != CEnumerator.ReturnCode.SUCCESS)
                            return eReturnCode;
                        break;
                    case CEnumerator.UICustomization.Operations.Update:
                        if (UpdateCustomUI(oCustomUI) != CEnumerator.ReturnCode.SUCCESS)
                            return eReturnCode;
                        break;
                    case CEnumerator.UICustomization.Operations.Remove:
                        if (RemoveCustomUI(oCustomUI) != CEnumerator.ReturnCode.SUCCESS)
                            return eReturnCode;
                        break;
                }
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oExp)
            {
                // Any exception that escapes the sub-operations becomes a ManageUIException
                // message carrying the exception text, and the method returns failure.
                oParam = new List<string>();
                oParam.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                    (int)CEnumerator.ErrorCodes.ManageUIException,
                    oParam,
                    1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Method to create a customized UI.
        /// </summary>
        /// <param name="oCustomUI">Object of CustomUI containing the details of UI and its items.</param>
        /// <returns>Enum specifying the status for the operation</returns>
        private CEnumerator.ReturnCode CreateCustomUI(CustomUI oCustomUI)
        {
            // eTransaction records whether a transaction was started. The finally block commits or
            // rolls back only when it holds SUCCESS.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION;
            CEnumerator.ReturnCode eTransaction = CEnumerator.ReturnCode.TRANSACTION_NOT_STARTED;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oParDataSet, oDataSet;
            List<string> oParam = null;
            List<string> oQuery = null;
            List<string> oParentQuery = null;
            List<LogDetails> lLogDetails = new List<LogDetails>();
            int iNewUI = -1;
            int iObjectType = -1;
            int iObjectSubType = -1;
            int iUIType = -1;
            int iSystemUIId = -1;
            CEnumerator.ReturnCode eCustomCreateUIValidity;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                // Validate Create UI
                if ((eCustomCreateUIValidity = ValidateCreateCustomUI(oCustomUI)) != CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                // Get Parent UI information in order to copy to the new UI
                int iParentUIID = (int)oCustomUI.uiHeaderInfo.PARENT_UI_ID;
                // Validation has already required a parent row, and a null PARENT_UI_ID fails
                // there, so this path does not cast null. The parent row is read again here to
                // copy its type values into the new UI.
                oParentQuery = new List<string>();
                oParentQuery.Add(iParentUIID.ToString());
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                    (int)CEnumerator.SQLQueries_BizLogic.GetParentUIInformation,
                    oParentQuery), false);
                // This second read gets the same empty-result check as validation, with the same
                // ParentUINotFound message and failure.
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.ParentUINotFound,
                        null,
                        1));
                    return eReturnCode;
                }
                // UI_TYPE, OBJECT_TYPE and SYSTEM_UI_ID must be present and numeric, or Convert
                // throws and the catch reports it. A null OBJECT_SUB_TYPE leaves -1, which is
                // later written as "-1".
                iUIType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["UI_TYPE"].ToString());
                iObjectType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                if (oDataSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value)
                    iObjectSubType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString());
                iSystemUIId = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["SYSTEM_UI_ID"].ToString());

                // Get new UI Id
                iNewUI = GetNextId(CEnumerator.UICustomization.Identifiers.UI_ID);

                // Insert UI Header details for the new UI (UI_MASTER) : we need to copy from the parent UI always.
                oQuery = new List<string>();
                // GetNextId has already reserved the new UI id before any transaction starts; if
                // it throws, the catch reports it and no transaction is open. oParDataSet collects
                // the column and value pairs that build the UI_MASTER statement and that the audit
                // call also receives.
                oParDataSet = new DataSet();

                // With a new id of 30107, a user-accessible UI without a description would be
                // named "Default_ui_30107".
                if (oCustomUI.uiHeaderInfo.UI_DESCRIPTION == null && 
                    oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY == (int)CEnumerator.UICustomization.Accessibility.User)
                    oCustomUI.uiHeaderInfo.UI_DESCRIPTION = "Default_ui_" + iNewUI;

                CSQLManager.MakeParm(ref oParDataSet, "UI_ID",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    iNewUI.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                // The description column is included only when the description is non-empty.
                if (oCustomUI.uiHeaderInfo.UI_DESCRIPTION != null && oCustomUI.uiHeaderInfo.UI_DESCRIPTION.Length > 0)
                {
                    CSQLManager.MakeParm(ref oParDataSet, "UI_DESCRIPTION",
                    CEnumerator.DBManager.DataTypes.VARCHAR,
                    oCustomUI.uiHeaderInfo.UI_DESCRIPTION,
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                }
                CSQLManager.MakeParm(ref oParDataSet, "PARENT_UI_ID",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    oCustomUI.uiHeaderInfo.PARENT_UI_ID.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                CSQLManager.MakeParm(ref oParDataSet, "UI_TYPE",
                   CEnumerator.DBManager.DataTypes.CHAR,
                   iUIType.ToString(),
                   CEnumerator.DBManager.DBOperators.EQUALSTO);
                CSQLManager.MakeParm(ref oParDataSet, "OBJECT_TYPE",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    iObjectType.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                CSQLManager.MakeParm(ref oParDataSet, "OBJECT_SUB_TYPE",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    iObjectSubType.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                // Every UI created here is given the DetailsUI category.
                CSQLManager.MakeParm(ref oParDataSet, "UI_CATEGORY",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    ((int)CEnumerator.UICustomization.Category.DetailsUI).ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                // SYSTEM_UI_ID is copied from the parent row, as are UI_TYPE, OBJECT_TYPE and
                // OBJECT_SUB_TYPE above.
                CSQLManager.MakeParm(ref oParDataSet, "SYSTEM_UI_ID",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    iSystemUIId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                // Accessibility and source are written only when supplied; validation has already
                // required accessibility.
                if (oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY != null)
                {
                    CSQLManager.MakeParm(ref oParDataSet, "UI_ACCESSIBILITY",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                }
                if (oCustomUI.uiHeaderInfo.UI_SOURCE != null)
                {
                    CSQLManager.MakeParm(ref oParDataSet, "UI_SOURCE",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    oCustomUI.uiHeaderInfo.UI_SOURCE.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                }
                // A missing status defaults to Active.
                if (oCustomUI.uiHeaderInfo.STATUS != null)
                {
                    CSQLManager.MakeParm(ref oParDataSet, "STATUS",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    oCustomUI.uiHeaderInfo.STATUS.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                }
                else
                {
                    CSQLManager.MakeParm(ref oParDataSet, "STATUS",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    ((int)CEnumerator.UICustomization.Status.Active).ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                }
                // The creator comes from the baton's user id, and the timestamp comes from CTools
                // at sub-second accuracy.
                CSQLManager.MakeParm(ref oParDataSet, "CREATED_BY",
                    CEnumerator.DBManager.DataTypes.CHAR,
                    moBaton.iUserId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                CSQLManager.MakeParm(ref oParDataSet, "CREATED_ON",
                    CEnumerator.DBManager.DataTypes.DATETIME,
                    oTools.GetDate(CEnumerator.TimeAccuracy.SubSeconds, false, 0),
                    CEnumerator.DBManager.DBOperators.EQUALSTO);
                
                // GetSQL builds the UI_MASTER statement from the parameter set. The same set is
                // then given to AuditChange, together with lLogDetails, before the transaction
                // starts.
                oQuery.Add(CSQLManager.GetSQL("UI_MASTER", oParDataSet));

                // Auditing
                oTools.AuditChange(lLogDetails,
                    CEnumerator.Objects.UI_CUSTOMIZATION,
                    iNewUI,
                    -1,
                    eAction: CEnumerator.DBManager.DBTransactionCode.DONT_USE_TRANSACTION_CONTROL,
                    eSubObjectType: CEnumerator.Objects.NONE,
                    iSubObjectId: -1,
                    iSubRevNo: -1,
                    sTableName: "UI_MASTER",
                    sKeyField: "UI_ID",
                    sDescription: "",
                    oParms: oParDataSet,
                    bSkipOldValues: false);

                // Execute the transaction.
                eTransaction = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.START_TRANSACTION);
                // Only FAILED_WITH_EXCEPTION aborts here. Any other non-success result carries on
                // without a started transaction, and the finally block then neither commits nor
                // rolls back.
                if (eTransaction == CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION)
                    return eReturnCode;

                // The header row is written first. If it fails, the method returns and the finally
                // block rolls back the started transaction.
                if (oQuery.Count > 0 && oDBManager.ExecuteSQL(oQuery) != CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                // Create UI Items for the new UI
                if (oCustomUI.uiItemDetails != null && oCustomUI.uiItemDetails.Count() > 0 &&
                    ManageUIItems(oCustomUI) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // Items are processed only when the request holds at least one. A failure
                    // leaves eReturnCode as failure, so the header insert is rolled back.
                    return eReturnCode;
                }
                // Create links. This can be for a system UI or this can also be a user who is trying
                // to create his own shortest.
                if (oCustomUI.uiObjectLinks != null)
                {
                    // Exactly one link is built from the request's link and tied to the new UI id.
                    // Its operation is forced to Create and its status to Active, whatever the
                    // request held.
                    UIs oUIs = new UIs();
                    oUIs.UI_ID = iNewUI;
                    oUIs.uiObjectLinks = new List<UIObjectLinks>();
                    oUIs.uiObjectLinks.Add(new UIObjectLinks()
                    {
                        OBJECT_ID = oCustomUI.uiObjectLinks.OBJECT_ID,
                        OBJECT_TYPE = oCustomUI.uiObjectLinks.OBJECT_TYPE,
                        PARENT_OBJECT_ID = oCustomUI.uiObjectLinks.PARENT_OBJECT_ID,
                        PARENT_OBJECT_TYPE = oCustomUI.uiObjectLinks.PARENT_OBJECT_TYPE,
                        IS_DEFAULT = oCustomUI.uiObjectLinks.IS_DEFAULT,
                        OPERATION_ID = (int)CEnumerator.UICustomization.Operations.Create,
                        STATUS = (int)CEnumerator.UICustomization.Status.Active
                    });

                    // A link failure also leaves the result as failure, so the header insert is
                    // rolled back.
                    if (ManageUIObjectLInks(oUIs) != CEnumerator.ReturnCode.SUCCESS)
                        return eReturnCode;
                }
                // This line is reached only when every step succeeded; the finally block commits
                // only in this case.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oExp)
            {
                // Errors thrown anywhere above, including by GetNextId, become a ManageUIException
                // message. The result stays failure, so a started transaction is rolled back.
                oParam = new List<string>();
                oParam.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                    (int)CEnumerator.ErrorCodes.ManageUIException,
                    oParam,
                    1));
            }
            finally
            {
                // Commit and rollback happen here so that every return path from the try, early
                // returns included, closes a started transaction.
                if (eReturnCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (eTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed commit is logged and turns the result into failure, even though
                        // every step before it succeeded.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateCustomUI" + "\t" + " Transaction Commit Failed", null);
                            eReturnCode = CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION;
                        }
                        // The flag is reset so the transaction is no longer treated as open after
                        // the commit attempt.
                        eTransaction = CEnumerator.ReturnCode.TRANSACTION_NOT_STARTED;
                    }
                }
                else
                {
                    // A failed rollback is only logged, because the result is already failure.
                    if (eTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateCustomUI" + "\t" + " Transaction Rollback Failed", null);
                        }
                    }
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Method to validate create UI
        /// </summary>
        /// <param name="oCustomUI">Object of CustomUI containing the details of UI and its items.</param>
        /// <returns>Enum specifying the status for the operation</returns>
        private CEnumerator.ReturnCode ValidateCreateCustomUI(CustomUI oCustomUI)
        {
            // Returns SUCCESS only when every check passes. Each failing check adds one message
            // and returns at once, so the caller sees only the first problem found.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED_WITH_EXCEPTION;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oParam = null;
            List<string> oQuery = null;
            DataSet oDataSet = null;
            DataSet oParDataSet = null;

            int iUIType, iObjectType, iObjectSubType;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Get the Base UI information form which this customization was tried
                if (oCustomUI.uiHeaderInfo.PARENT_UI_ID != null)
                {
                    // A null PARENT_UI_ID skips this query and leaves oDataSet null, which the
                    // next check reports as ParentUINotFound.
                    oQuery = new List<string>();
                    oQuery.Add(oCustomUI.uiHeaderInfo.PARENT_UI_ID.ToString());
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                                                                    (int)CEnumerator.SQLQueries_BizLogic.GetParentUIInformation,
                                                                    oQuery), false);
                }
                // Check the validity of parent UI
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.ParentUINotFound,
                        null,
                        1));
                    return eReturnCode;
                }
                // These reads throw on a missing or non-numeric value, and the catch turns that
                // into a ManageUIException message.
                iUIType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["UI_TYPE"].ToString());
                iObjectType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                if (oDataSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value)
                    iObjectSubType = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString());

                // A description is required and must be unique among UI_MASTER rows with the same
                // PARENT_UI_ID. GetRowCount counts the rows that match both values.
                if (oCustomUI.uiHeaderInfo.UI_DESCRIPTION != null && oCustomUI.uiHeaderInfo.UI_DESCRIPTION.Length > 0)
                {
                    oParDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oParDataSet, "UI_DESCRIPTION",
                        CEnumerator.DBManager.DataTypes.VARCHAR,
                        oCustomUI.uiHeaderInfo.UI_DESCRIPTION,
                        CEnumerator.DBManager.DBOperators.EQUALSTO);
                    CSQLManager.MakeParm(ref oParDataSet, "PARENT_UI_ID",
                        CEnumerator.DBManager.DataTypes.CHAR,
                        oCustomUI.uiHeaderInfo.PARENT_UI_ID.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALSTO);

                    if (oDBManager.GetRowCount("UI_MASTER", "UI_ID", oParDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.UIDescriptionAlreadyPresent,
                        null,
                        1));
                        return eReturnCode;
                    }
                }
                else
                {
                    // A null or empty description fails here, before any accessibility check runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.UIDescriptionMandatory,
                        null,
                        1));
                    return eReturnCode;
                }
                // Accessibility must be supplied before its value is checked against the user's
                // rights.
                if (oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.UIAccessibilityMandatory,
                        null,
                        1));
                    return eReturnCode;
                }

                // Check if provided accessibilty is really valid accessibility or not.
                if ((oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY == (int)CEnumerator.UICustomization.Accessibility.Global ||
                     oCustomUI.uiHeaderInfo.UI_ACCESSIBILITY == (int)CEnumerator.UICustomization.Accessibility.User_For_Multiple_Object) &&
                    !new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.UserHasNoRightsToChangeAccessibility,
                        null,
                        1));
                    return eReturnCode;
                }

                // The request's object link must exist and carry an OBJECT_TYPE, because
                // CreateCustomUI builds the new UI's link from it.
                if (oCustomUI.uiObjectLinks == null || oCustomUI.uiObjectLinks.OBJECT_TYPE == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                        (int)CEnumerator.ErrorCodes.ParentObjectTypeMandatoryForCreate,
                        null,
                        1));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oExp)
            {
                // As in the other methods, an exception becomes a ManageUIException message
                // carrying its text, and the method returns failure.
                oParam = new List<string>();
                oParam.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UI_CUSTOMIZATION,
                    (int)CEnumerator.ErrorCodes.ManageUIException,
                    oParam,
                    1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oParam = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
