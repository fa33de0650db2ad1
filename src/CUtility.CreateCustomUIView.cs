/*
 * Creates a custom UI view. CreateCustomUIView is the public entry point: it calls
 * ValidateCreateCustomUIView, which first calls ValidateDataCreateCustomUIView for structural
 * table checks, then checks the request against the database and the current login. The input
 * DataSet carries the process ID, view name and UI ID in row 0 of INPUT_MAIN, plus optional
 * property rows in INPUT_PROPERTY_DTL. Each method reports problems as messages on the shared
 * moBaton and returns eSuccess or eFailed; an exception inside a method body becomes a
 * catastrophic message. On success, a header statement and one detail statement per property row
 * run in a single ExecuteSQL call, and the new view ID is written back into INPUT_MAIN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CUtility
    {
        //----Create CustomView----

        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataCreateCustomUIView(DataSet oDsInput)
        {
            // Checks only the shape of the input tables and never touches the database. The result
            // starts as eFailed and becomes eSuccess only when both table checks pass.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailed;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            string lsTableName = string.Empty;
            string lsKeys = string.Empty;
            string lsFieldList = string.Empty;
            // Receives the messages from both ValidateInputDataTable calls. The list is created
            // only for non-null input, and the finally block copies it into moBaton.Messages, so
            // the messages reach the caller on every exit path, including the early return for an
            // empty DataSet.
            List<Wrench_Shared.CMessage> loCriticalError = null;
            List<string> loMessageParms = null;
            bool lbMainValidatevalue = false;
            bool lbDetailValidatevalue = false;

            try
            {
                // Paired with the EndFn call in the finally block, which also runs when one of the
                // early returns inside this try leaves the method.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginFn);

                //Basic validdations - Null check ,Table count and Table row count
                if (oDsInput != null)
                {
                    loCriticalError = new List<Wrench_Shared.CMessage>();
                    // A DataSet with no tables fails at once with a catastrophic message, before
                    // either table check runs.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 36, null),
                                            "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                        return eReturnCode;
                    }
                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                    // For INPUT_MAIN the same three fields (process ID, view name, UI ID) form
                    // both the required field list and the key list.
                    lsTableName = "INPUT_MAIN";
                    lsKeys = FieldNames.PROCESS_ID + "," + FieldNames.CUST_UI_VIEW_NAME + "," + FieldNames.UI_ID;
                    lsFieldList = FieldNames.PROCESS_ID + "," + FieldNames.CUST_UI_VIEW_NAME + "," + FieldNames.UI_ID;
                    lbMainValidatevalue = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BizLogic, ref loCriticalError, ref oDsInput, lsTableName, lsFieldList, lsKeys);


                    // The detail field list is fixed; only the key list passed with it depends on
                    // whether detail rows are present.
                    lsTableName = "INPUT_PROPERTY_DTL";
                    lsFieldList = FieldNames.PROCESS_ID + "," + FieldNames.PROPERTY_ID + "," + FieldNames.PROPERTY_NAME + "," + FieldNames.PROPERTY_TYPE
                                + "," + FieldNames.MANDATORY + "," + FieldNames.PROPERTY_GROUP_ID + "," + FieldNames.DISPLAY_ORDER;

                    // Keys are passed only when INPUT_PROPERTY_DTL exists and has rows. For a
                    // missing or empty detail table an empty key list is passed instead, and the
                    // returned flag still decides the outcome.
                    if (oDsInput.Tables["INPUT_PROPERTY_DTL"] != null && oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        lsKeys = FieldNames.PROCESS_ID + "," + FieldNames.PROPERTY_ID + "," + FieldNames.PROPERTY_TYPE;
                    }
                    else
                    {
                        lsKeys = string.Empty;
                    }
                    // The detail check runs even after the main table has failed, so the messages
                    // for both tables are gathered in a single pass.
                    lbDetailValidatevalue = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BizLogic, ref loCriticalError, ref oDsInput, lsTableName, lsFieldList, lsKeys);

                    // Both flags must be true; if either is false the method keeps the initial
                    // eFailed.
                    if (lbMainValidatevalue && lbDetailValidatevalue)
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                    }
                }
                else
                {
                    // Null input is logged as catastrophic and the method returns eFailed;
                    // loCriticalError stays null, so the finally block adds nothing more.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                            "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                }
            }
            catch (Exception oException)
            {
                // Any exception is turned into a catastrophic message carrying the exception text,
                // and the method returns the eFailed it started with.
                loMessageParms = new List<string>();
                loMessageParms.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, loMessageParms),
                                        "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
            }
            finally
            {
                // Runs on every exit, so any table-check messages collected before an exception or
                // return are still published.
                if (loCriticalError != null && loCriticalError.Count > 0)
                {
                    moBaton.Messages.AddRange(loCriticalError);
                }
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndFn);
                loMessageParms = null;
                loCriticalError = null;
                oDiagnostics = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validation run before the insert: structural checks, then the UI ID whitelist, the
        /// duplicate-name lookup, the admin check, and per-property checks against master data.
        /// After the structural stage a failure sets lbValidation to false instead of returning, so
        /// one call reports every problem it finds. Most of these failures also add a
        /// process-detail row built from the message just logged.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCreateCustomUIView(DataSet oDsInput)
        {
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailed;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;

            List<string> loMessageParms = null;
            List<string> loSQL = null;
            DataSet loDsDBInput = null;
            DataSet loDsResult = null;
            DataTable loDtProcessDetails = null;
            DataRow[] laDr = null;

            // Reset to 0 for each property row and set to 1 when the row's ID is found in master
            // data; it works as a per-row found flag.
            int liCount = 0;
            bool lbValidation = true;
            // These three flags keep the missing-property, unknown-group and duplicate-property
            // messages to one each per call, however many rows fail.
            bool lbHavingMasterAttributeCD = false;
            bool lbMandatoryMasterAttributeCD = false;
            bool lbDuplicatePropIDType = false;
            // Holds the process ID from INPUT_MAIN. int.TryParse sets it to 0 when the text is not
            // a number.
            int liTemp = -1;
            int liUIID = -1;
            int liType = -1;
            int liPType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginFn);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    return eReturnCode;
                }

                // Requires at least two tables and an INPUT_MAIN table with at least one row. Only
                // row 0 of INPUT_MAIN is read afterwards, so any extra rows are ignored.
                if (oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    return eReturnCode;
                }

                // Any result other than eSuccess from the structural check stops here; the
                // messages that check produced are already in moBaton.
                if (ValidateDataCreateCustomUIView(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.eSuccess)
                {
                    return eReturnCode;
                }
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                loDtProcessDetails = new DataTable();

                // When the input has no PROCESS_DETAILS table, the fresh table is attached to
                // oDsInput, so rows written later appear there directly. When one already exists,
                // the new table stays detached until the Merge that runs on failure.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    loDtProcessDetails = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(loDtProcessDetails);
                }
                else
                {
                    loDtProcessDetails = oTools.CreateTableProcessDetails();
                }
                // liTemp is passed as both the process ID argument and the object ID argument in
                // every FillProcessDetails call below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out liTemp);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][FieldNames.UI_ID].ToString(), out liUIID);

                // The UI ID must equal one of six CustomUIType values. Any other value is logged
                // as catastrophic, but the remaining checks still run.
                if (liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eCMTInitiation && liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eCMTClosure
                    && liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eLRNInitiation && liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eLRNClosure
                    && liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eMDM && liUIID != (int)Wrench_Shared.CEnumerator.CustomUIType.eBPM)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 279, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    // FillProcessDetails reads the last entry in moBaton.Messages, so it must
                    // follow the Messages.Add just above it; the same pairing is repeated for each
                    // later failure.
                    oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                               oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                               Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                               -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                    lbValidation = false;
                }

                // Builds equality parameters for the view name and UI ID. A count above zero in
                // CUSTOM_UI_VIEW_HEADER means that name is already in use for this UI, which is a
                // failure.
                loDsDBInput = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDsDBInput, FieldNames.CUST_UI_VIEW_NAME, Wrench_Shared.CEnumerator.DBManager.DataTypes.eString,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDsDBInput, FieldNames.UI_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, liUIID.ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);

                if (oDBManager.GetRowCount("CUSTOM_UI_VIEW_HEADER", FieldNames.CUST_UI_VIEW_NAME, loDsDBInput) > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 83, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                                Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                    lbValidation = false;
                }
                //Check if Admin User
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // A login that IsAdminUser rejects fails validation, but the property checks below
                // still run.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 313, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                                Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                    lbValidation = false;
                }

                //Validation for property details
                if (oDsInput.Tables.Contains("INPUT_PROPERTY_DTL") && oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows.Count > 0)
                {
                    // Property checks run only when detail rows exist, so a view with no
                    // properties skips all of them. This parameter set holds only the UI ID and is
                    // used to look up OBJECT_TYPE in UI_MASTER.
                    loDsDBInput = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref loDsDBInput, FieldNames.UI_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, liUIID.ToString(),
                            Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);

                    // liType starts at -1 and keeps that value unless GetFieldValue writes one.
                    // Whatever it holds becomes the single parameter of all three master-data
                    // queries.
                    oDBManager.GetFieldValue<int>("UI_MASTER", FieldNames.OBJECT_TYPE, ref liType, loDsDBInput);

                    loSQL = new List<string>();
                    loMessageParms = new List<string>();
                    loMessageParms.Add(liType.ToString());
                    // The order in which queries are added fixes the table order the loop reads:
                    // Tables[0] holds property IDs with mandatory flags, Tables[1] holds
                    // characteristic IDs with LOV types, and Tables[2] holds property group IDs.
                    loSQL.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 129, loMessageParms),
                                                                        FieldNames.PROPERTY_ID + "," + FieldNames.MANDATORY));
                    loSQL.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ChangeManagement, 44, loMessageParms),
                                                                        FieldNames.CHAR_ID + "," + FieldNames.LOV_TYPE));
                    loSQL.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizLogic, 130, loMessageParms),
                                                                        FieldNames.PROPERTY_GROUP_ID));

                    loDsResult = new DataSet();
                    loDsResult = oDBManager.GetData(loSQL, false);

                    // Fewer than three result tables would break the indexed lookups below, so the
                    // method fails here instead.
                    if (loDsResult == null || loDsResult.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                        return Wrench_Shared.CEnumerator.ReturnCode.eFailed;
                    }

                    // LOV_TYPE is added to the caller's detail table when it is missing, so
                    // matched characteristic rows can store their value. This changes oDsInput
                    // even when validation later fails.
                    if (!oDsInput.Tables["INPUT_PROPERTY_DTL"].Columns.Contains(FieldNames.LOV_TYPE))
                    {
                        oDsInput.Tables["INPUT_PROPERTY_DTL"].Columns.Add(FieldNames.LOV_TYPE, typeof(int));
                    }

                    for (int j = 0; j < oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows.Count; j++)
                    {
                        liCount = 0;
                        //Property Validation
                        int.TryParse(oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_TYPE].ToString(), out liPType);
                        // Characteristic rows are looked up by CHAR_ID in Tables[1]; every other
                        // property type is looked up by PROPERTY_ID in Tables[0].
                        if (liPType == (int)Wrench_Shared.CEnumerator.PropertyType.pCharacteristic)
                        {
                            // The Select filter is built as text. For example, a row with
                            // PROPERTY_ID 12 gives the CHAR_ID field equal to 12. An empty ID
                            // leaves an incomplete expression, which Select rejects with an
                            // exception that the catch block logs.
                            laDr = loDsResult.Tables[1].Select(FieldNames.CHAR_ID + "=" + oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_ID].ToString());
                            // When a characteristic matches, only the LOV_TYPE of the first
                            // matching row is copied into the input row.
                            if (laDr != null && laDr.Length > 0)
                            {
                                //Check if any property holds LOVType
                                liCount = 1;

                                //Setting LOVTyep to the oDsInput
                                oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.LOV_TYPE] = laDr[0][FieldNames.LOV_TYPE];
                            }
                        }
                        else
                        {
                            // For non-characteristic rows the master row supplies the mandatory
                            // flag, which is compared with the input row's flag.
                            laDr = loDsResult.Tables[0].Select(FieldNames.PROPERTY_ID + "=" + oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_ID].ToString());
                            if (laDr != null && laDr.Length > 0)
                            {
                                // The check fails only when master data marks the property
                                // mandatory. Master "1" with input "0" fails, while master "0"
                                // with input "1" passes. The values are compared as strings, so
                                // the input must read exactly "1".
                                if (laDr[0][FieldNames.MANDATORY].ToString() == "1"
                                    && laDr[0][FieldNames.MANDATORY].ToString() != oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.MANDATORY].ToString())
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 85, null),
                                        "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                                    oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                                       oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                                       Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                       -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                                    lbValidation = false;
                                }
                                // A property found in master data counts as matched even when its
                                // mandatory flag was rejected, so it is not also reported as
                                // missing.
                                liCount = 1;
                            }
                        }
                        // A row whose property was not found fails validation. Only the first such
                        // row logs a message and a process-detail row, because the flag then
                        // blocks the rest.
                        if (liCount == 0 && lbHavingMasterAttributeCD == false)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 85, null),
                                        "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                            oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                                Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                            lbValidation = false;
                            lbHavingMasterAttributeCD = true;
                        }

                        //Validation for the group
                        laDr = loDsResult.Tables[2].Select(FieldNames.PROPERTY_GROUP_ID + "=" + oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_GROUP_ID].ToString());
                        // Each row's PROPERTY_GROUP_ID must appear in Tables[2]. The first unknown
                        // group logs one message and one process-detail row, and later ones are
                        // skipped by the flag.
                        if (laDr == null || laDr.Length == 0)
                        {
                            if (lbMandatoryMasterAttributeCD == false)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 86, null),
                                    "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                                oTools.FillProcessDetails(loDtProcessDetails, liTemp, "View Creation", Wrench_Shared.CEnumerator.Objects.VIEW, liTemp,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(),
                                Wrench_Shared.CEnumerator.ReturnCode.eFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                -1, Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);

                                lbValidation = false;
                                lbMandatoryMasterAttributeCD = true;
                            }
                        }
                        //Duplicate property type
                        laDr = oDsInput.Tables["INPUT_PROPERTY_DTL"].Select(FieldNames.PROPERTY_ID + "=" + oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_ID].ToString()
                                + " AND " + FieldNames.PROPERTY_TYPE + "=" + oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_TYPE].ToString());
                        // The Select above counts the input rows that share this row's PROPERTY_ID
                        // and PROPERTY_TYPE, and the row itself is always among them. For example,
                        // ID 12 with type 3 appearing twice gives Length 2 and trips the check.
                        // Here only a message is logged and the flags are set; no process-detail
                        // row is added.
                        if (laDr != null && laDr.Length > 1
                            && lbDuplicatePropIDType == false)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 87, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                            lbValidation = false;
                            lbDuplicatePropIDType = true;
                        }

                    }
                }

                // lbValidation carries the result of every check above. On failure, the collected
                // process-detail rows are merged into the caller's DataSet so the caller can read
                // them.
                if (lbValidation)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                }
                else
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailed;
                    oDsInput.Merge(loDtProcessDetails);
                }
            }
            catch (Exception oException)
            {
                // Exceptions, including a rejected Select filter, become a catastrophic message,
                // and the method returns eFailed.
                loMessageParms = new List<string>();
                loMessageParms.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, loMessageParms),
                                        "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
            }
            finally
            {
                // Runs after every return inside the try, including the early structural returns,
                // so the diagnostics begin and end calls always pair up.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndFn);

                oDiagnostics = null;
                oDBManager = null;
                loDsDBInput = null;
                loMessageParms = null;
                oTools = null;
                loSQL = null;
                loDsResult = null;
                laDr = null;
                loDtProcessDetails = null;
            }
            return eReturnCode;
        }
        public Wrench_Shared.CEnumerator.ReturnCode CreateCustomUIView(DataSet oDsInput)
        {
            // Public entry point: validates the request, then inserts one CUSTOM_UI_VIEW_HEADER
            // row and one CUSTOM_UI_VIEW_DTL row per property. It returns eSuccess only when the
            // statement list executes with eSuccess.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailed;
            // Create Diagnostics instance with reference to current Baton     
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;
            DataSet loDSInsert = null;
            List<string> loMessageParms = null;
            List<string> loSQL = null;
            int liCustUIViewID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginFn);
                // These null and structure guards repeat the ones in ValidateCreateCustomUIView,
                // so bad input is rejected before validation or ID allocation starts.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    return eReturnCode;
                }

                if (oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 2, null),
                                "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
                    return eReturnCode;
                }

                // Only an eFailed result stops the insert here; the validation messages are
                // already in moBaton.
                if (ValidateCreateCustomUIView(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.eFailed)
                {
                    return eReturnCode;
                }

                loSQL = new List<string>();
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // The new view ID is taken before any SQL is built, and the header and every
                // detail row share it.
                liCustUIViewID = GetNextId(Wrench_Shared.CEnumerator.Utilities.Identifiers.eCustUIViewID);

                // Header parameters: the new ID, view name and UI ID from INPUT_MAIN row 0,
                // SYSTEM_VIEW fixed at 0, the current login as creator, and a creation date at
                // seconds accuracy.
                loDSInsert = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CUST_UI_VIEW_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, liCustUIViewID.ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CUST_UI_VIEW_NAME, Wrench_Shared.CEnumerator.DBManager.DataTypes.eString,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.UI_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, oDsInput.Tables["INPUT_MAIN"].Rows[0]["UI_ID"].ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.SYSTEM_VIEW, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, "0",
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CREATED_BY, Wrench_Shared.CEnumerator.DBManager.DataTypes.eString,
                    moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CREATED_ON, Wrench_Shared.CEnumerator.DBManager.DataTypes.eCustomDate,
                    oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.eSeconds, false),
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);


                // The header statement goes first in loSQL, ahead of the detail statements that
                // carry its ID.
                loSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("CUSTOM_UI_VIEW_HEADER", loDSInsert));

                if (oDsInput.Tables.Contains("INPUT_PROPERTY_DTL") && oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows.Count > 0)
                {
                    // Each detail row gets a fresh parameter DataSet. The input PROPERTY_NAME is
                    // stored as the view's property display name, next to the type, mandatory
                    // flag, group and display order.
                    for (int j = 0; j < oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows.Count; j++)
                    {
                        loDSInsert = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CUST_UI_VIEW_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber, liCustUIViewID.ToString(),
                                            Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.PROPERTY_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_ID].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.CUST_UI_VIEW_PROPERTY_DISPLAY_NAME, Wrench_Shared.CEnumerator.DBManager.DataTypes.eString,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_NAME].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.PROPERTY_TYPE, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_TYPE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.MANDATORY, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.MANDATORY].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.PROPERTY_GROUP_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.PROPERTY_GROUP_ID].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDSInsert, FieldNames.DISPLAY_ORDER, Wrench_Shared.CEnumerator.DBManager.DataTypes.eNumber,
                            oDsInput.Tables["INPUT_PROPERTY_DTL"].Rows[j][FieldNames.DISPLAY_ORDER.ToString()].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEquals);

                        // One statement is added per input row, so n property rows give a list of
                        // n + 1 statements including the header.
                        loSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("CUSTOM_UI_VIEW_DTL", loDSInsert));

                    }
                }
                //Inserting the data to the database 
                if (loSQL.Count > 0 && oDBManager.ExecuteSQL(loSQL) == Wrench_Shared.CEnumerator.ReturnCode.eSuccess)
                {
                    // Reached only when ExecuteSQL reports eSuccess for the whole list; any other
                    // result leaves eFailed and writes no ID back.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                    // The CUST_UI_VIEW_ID column is added when missing, so the caller can read the
                    // new ID from INPUT_MAIN row 0; for example, an ID of 57 from GetNextId is
                    // stored there.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains(FieldNames.CUST_UI_VIEW_ID))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add(FieldNames.CUST_UI_VIEW_ID, typeof(int));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0][FieldNames.CUST_UI_VIEW_ID] = liCustUIViewID;
                }
            }
            catch (Exception oException)
            {
                // An exception during ID allocation, SQL building or execution becomes a
                // catastrophic message, and the method returns eFailed.
                loMessageParms = new List<string>();
                loMessageParms.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BizLogic, 1, loMessageParms),
                                        "", -1, -1, "", ValidationErrorType: Wrench_Shared.CEnumerator.ErrorType.eCatastrophic);
            }
            finally
            {
                // Closes the diagnostics begun at the start; it runs on every exit, including the
                // early returns after failed guards or validation.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndFn);

                oDiagnostics = null;
                loMessageParms = null;
                oDBManager = null;
                loDSInsert = null;
                loSQL = null;
                oTools = null;
            }
            return eReturnCode;
        }
    }   // Class

}   // Namespace
