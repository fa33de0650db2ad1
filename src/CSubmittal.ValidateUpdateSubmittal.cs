/*
 * Validates two submittal requests, an update and a removal, before any data is written. Each
 * method takes a DataSet whose INPUT_MAIN table holds one row, reads the stored submittal status
 * from SUBMITTAL_MST, and checks permissions against that status. An empty input or a failed
 * status lookup ends the method early. Most other checks only clear a shared success flag and add
 * a message to moBaton.Messages, so a caller gets every problem from one call. The update path
 * also fills missing fields in the caller's input row from the stored record before the property
 * checks read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Enumerator = Wrench_Shared.CEnumerator;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;


namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region ValidateUpdateSubmittal
        #region Code Section
        /// <summary>
        /// Returns SUCCESS only if every check passes. Order matters: shape check, field
        /// validation, edit permission, status lookup, backfill of stored values, submitted-status
        /// limits, then submittal and custom property validation. Any exception is reported as
        /// UNHANDLED_EXCEPTION and gives FAILURE.
        /// </summary>
        private Wrench_Enumerator.ReturnCode ValidateUpdateSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int iReturnValue = (int)Wrench_Enumerator.ReturnCode.FAILURE;
            CCustomProperties oCustomProperties = null;
            List<string> lsMessageParameters = null;
            List<string> lsSQLParameters = null;
            List<string> lsSQLParametersCustomProperties = null;
            List<string> lsSQLParametersAdHocNo = null;
            DataSet odsSQLParameters = null;
            DataSet odsSchemaSaveCustomProperties = null;
            DataSet odsSQLCustomProperties = null;
            DataRow odrWriteRow = null;
            CDBManager oDBManager = null;
            // -1 until parsed; a SUBMITTAL_ID that fails to parse becomes 0, not -1, because
            // int.TryParse sets its out value to 0.
            int iSubmittalID = -1;
            int iSubmittalStatus = -1;
            // Stays 0 unless the configuration read succeeds, so a failed read makes every
            // submitted-status edit check below fail as well.
            int iCanEditFlag = 0;
            // Cleared by any failing check after the security step; the method keeps going so
            // later checks still add their messages.
            bool bProcessSuccess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Enumerator.DiagnosisTrigger.Starting);

                #region Input Data
                // Only the count of tables and INPUT_MAIN are checked here, although the
                // submitted-status block below also reads the recipient and file tables by name.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                   oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.EMPTY_INPUT, null), String.Empty, -1, -1, String.Empty);
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                }

                // validate INPUT data
                iReturnValue = (int)ValidateDataUpdateSubmittal(oDsInput);
                // Returns without a message of its own; any message comes from
                // ValidateDataUpdateSubmittal.
                if (iReturnValue == (int)Wrench_Enumerator.ReturnCode.FAILURE)
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                #endregion

                #region Security Check
                // SECURITY CHECK - EDIT SUBMITTAL
                CSecurity oSecurity = new CSecurity(ref moBaton);
                iReturnValue = (int)oSecurity.CheckSecurity(Wrench_Enumerator.Objects.SUBMITTALS, (int)Wrench_Enumerator.Objects.SUBMITTALS,
                                                            Wrench_Enumerator.Submittal.Security.EDIT_SUBMITTAL,
                                                            moBaton.msLoginName, false);
                // Denied access ends the method at once, before the submittal is read. No message
                // is added here.
                if (iReturnValue != (int)Wrench_Enumerator.SecurityAccess.ALLOWED)
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                #endregion

                #region Validate Submittal for Edit
                // Only the first INPUT_MAIN row is used; any other rows are ignored by this
                // method.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalID);

                oDBManager = new CDBManager(ref moBaton);
                odsSQLParameters = new DataSet();
                CSQLManager.MakeParm(ref odsSQLParameters, "SUBMITTAL_ID", Wrench_Enumerator.DBManager.DataTypes.NUMBER, iSubmittalID.ToString(),
                                     Wrench_Enumerator.DBManager.DBOperators.EQUAL_TO);
                // GetFieldValue reads SUBMITTAL_STATUS into iSubmittalStatus for the row matching
                // the ID parameter built above. Any result other than SUCCESS is fatal, since
                // every later branch depends on the status.
                iReturnValue = (int)oDBManager.GetFieldValue("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref iSubmittalStatus, odsSQLParameters);
                if (iReturnValue != (int)Wrench_Enumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, 35, null), String.Empty, -1, -1, String.Empty);
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                }

                // A closed submittal is recorded as a failure, but checks continue so their
                // messages are collected too.
                if (iSubmittalStatus == (int)Wrench_Enumerator.Submittal.SubmittalStatus.CLOSED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, 29, null), String.Empty, -1, -1, String.Empty);
                    bProcessSuccess = false;
                }

                lsSQLParameters = new List<string>();
                lsSQLParameters.Add(iSubmittalID.ToString());
                lsSQLParametersAdHocNo = new List<string>();
                // The submittal query takes the ID as its only parameter and is passed through
                // FilterFields with the three columns copied below.
                lsSQLParametersAdHocNo.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.SelectSubmittalMTID,
                                                                                       lsSQLParameters), "SUBMITTAL_REF_NO, ORDER_ID, SUBMITTAL_TYPE"));
                DataSet odsSubmittalMST = new DataSet();
                odsSubmittalMST = oDBManager.GetData(lsSQLParametersAdHocNo, false);
                if (odsSubmittalMST != null && odsSubmittalMST.Tables.Count > 0 && odsSubmittalMST.Tables[0].Rows.Count > 0)
                {
                    // Backfill step: each of these three columns is copied from the stored record
                    // only when the input holds DBNull. A value the caller sent, even an empty
                    // string, is kept. The caller's DataSet is changed in place, so the filled
                    // values stay visible after the call.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_REF_NO"] == DBNull.Value)
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_REF_NO"] = odsSubmittalMST.Tables[0].Rows[0]["SUBMITTAL_REF_NO"];

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] == DBNull.Value)
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = odsSubmittalMST.Tables[0].Rows[0]["ORDER_ID"];

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"] == DBNull.Value)
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"] = odsSubmittalMST.Tables[0].Rows[0]["SUBMITTAL_TYPE"];
                }

                // Edits to a submitted submittal depend on one configuration flag. Each request
                // below that would change the report, recipients or files fails unless that flag
                // equals BooleanFlag.Ok.
                if (iSubmittalStatus == (int)Wrench_Enumerator.Submittal.SubmittalStatus.SUBMITTED)
                {
                    // Validate Configuration - CAN_EDIT_IN_SUBMITTED_STATUS
                    iReturnValue = (int)oDBManager.GetFieldValue("CONFIG_SUBMITTAL", "CAN_EDIT_IN_SUBMITTED_STATUS", ref iCanEditFlag, (DataSet)null);
                    if (iReturnValue != (int)Wrench_Enumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, 35, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }
                    
                    // ToString turns DBNull into an empty string, so a missing REMOVE_REPORT value
                    // counts as not removing the report. Only the exact text "1" triggers the
                    // check.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMOVE_REPORT"].ToString().Equals("1") && iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_EDIT_CONFIG_REPORT, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }

                    // A report replacement is detected only when both the URL and the file name
                    // are non-empty. A URL with no file name, for example, passes this check.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_NAME"].ToString().Length > 0 &&
                        iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_UPDATE_CONFIG_REPORT, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }

                    // Because of the else-if, removed recipients are checked only when no
                    // recipients are being added. Both cases give the same message, so at most one
                    // recipient message is added.
                    if (oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count > 0)
                    {
                        if (iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_EDIT_CONFIG_RECIPIENTS, null), String.Empty, -1, -1, String.Empty);
                            bProcessSuccess = false;
                        }
                    }
                    else if (oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows.Count > 0 && iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_EDIT_CONFIG_RECIPIENTS, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }

                    // Added, updated and detached files are checked separately, so one request can
                    // add up to three file messages.
                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Count > 0 && iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_EDIT_CONFIG_FILES, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }

                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows.Count > 0 && iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_UPDATE_CONFIG_FILES, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }

                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows.Count > 0 && iCanEditFlag != (int)Wrench_Enumerator.Submittal.BooleanFlag.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.NO_DETACH_CONFIG_FILES, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }
                }
                #endregion

                #region Validate Submittal Properties
                // Runs for every status, using the input row after the backfill above.
                if (ValidateSubmittalProperties(oDsInput) == Wrench_Enumerator.ReturnCode.FAILURE)
                    bProcessSuccess = false;
                #endregion

                #region Validate Custom Properties
                // Two paths: if the caller sent custom property rows, those are validated as a
                // save. Otherwise the properties already stored for this submittal are checked for
                // missing mandatory values.
                if (oDsInput.Tables.Contains("SUBMITTAL_CUSTOM_PROPERTY") && oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // build input dataset for saving custom properties
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    odsSchemaSaveCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();

                    DataRow[] rows = null;
                    // Only rows for this submittal are kept; the filter reads, for an ID of 42,
                    // "OBJECT_TYPE = <submittal type value> AND OBJECT_ID = 42". If no row
                    // matches, nothing is validated and the flag is left as it is.
                    rows = oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)Wrench_Enumerator.Objects.SUBMITTALS +
                                                                               " AND OBJECT_ID = " + iSubmittalID);
                    if (rows != null && rows.Length > 0)
                    {
                        odsSQLCustomProperties = new DataSet();
                        // Merge on a new DataSet creates a table shaped like the source table, so
                        // Tables[0] holds copies of the matched rows.
                        odsSQLCustomProperties.Merge(rows);

                        odrWriteRow = null;
                        odrWriteRow = odsSchemaSaveCustomProperties.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID 1 ties the single header row to each property row added
                        // below, following the layout returned by GetSchemaSaveCustomProperties.
                        odrWriteRow["PROCESS_ID"] = 1;
                        odrWriteRow["OBJECT_ID"] = iSubmittalID;
                        odrWriteRow["OBJECT_TYPE"] = (int)Wrench_Enumerator.Objects.SUBMITTALS;
                        odsSchemaSaveCustomProperties.Tables["INPUT_MAIN"].Rows.Add(odrWriteRow);
                        for (int i = 0; i < odsSQLCustomProperties.Tables[0].Rows.Count; i++)
                        {
                            odrWriteRow = null;
                            odrWriteRow = odsSchemaSaveCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                            odrWriteRow["PROCESS_ID"] = 1;
                            odrWriteRow["CHAR_FIELD"] = odsSQLCustomProperties.Tables[0].Rows[i]["CHAR_FIELD"];
                            odrWriteRow["CHAR_VALUE"] = odsSQLCustomProperties.Tables[0].Rows[i]["CHAR_VALUE"];
                            odrWriteRow["LOV_ID"] = odsSQLCustomProperties.Tables[0].Rows[i]["LOV_ID"];
                            odsSchemaSaveCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(odrWriteRow);
                        }
                        // Marks every built row as Unchanged before the DataSet is passed by
                        // reference to the validator.
                        odsSchemaSaveCustomProperties.AcceptChanges();

                        iReturnValue = (int)oCustomProperties.ValidateSaveCustomProperties(ref odsSchemaSaveCustomProperties);
                        if (iReturnValue != (int)Wrench_Enumerator.ReturnCode.SUCCESS)
                            bProcessSuccess = false;
                    }
                }
                else
                {
                    // validate any mandatory custom properties
                    lsSQLParametersCustomProperties = new List<string>();
                    lsSQLParametersCustomProperties.Add(((int)Wrench_Enumerator.Objects.SUBMITTALS).ToString());
                    lsSQLParametersCustomProperties.Add(iSubmittalID.ToString());
                    // The stored property lookup takes the object type and the submittal ID, in
                    // that order, matching the two parameters added above.
                    odsSQLCustomProperties = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Enumerator.Modules.CUSTOM_PROPERTIES,
                                                                                                             (int)Wrench_Enumerator.CustomProperty.SelectCustomPropertyByObjectAndID,
                                                                                                              lsSQLParametersCustomProperties), "FIELD_NAME,CHAR_NAME"), false);

                    // The mandatory check runs only when at least one stored property row is
                    // returned; with none, this branch adds no failure.
                    if (odsSQLCustomProperties != null && odsSQLCustomProperties.Tables.Count > 0 && odsSQLCustomProperties.Tables[0].Rows.Count > 0)
                    {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                        if (oCustomProperties.CheckMandatoryCustomProperties(iSubmittalID, 0, Wrench_Enumerator.Objects.SUBMITTALS, -1) != Wrench_Enumerator.ReturnCode.SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.CUSTOM_PROPERTIES, (int)Wrench_Enumerator.CustomProperty.MessageCode.REQUIRED_NO_PROPS, null), String.Empty, -1, -1, String.Empty);
                            bProcessSuccess = false;
                        }
                    }
                }
                #endregion

                // A cleared flag falls through to the FAILURE return after the finally block.
                if (bProcessSuccess == true)
                    return Wrench_Enumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.UNHANDLED_EXCEPTION, lsMessageParameters), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Starting diagnosis is
                // paired with Completing.
                oDiagnostics.WrenchDiagnosis(Wrench_Enumerator.DiagnosisTrigger.Completing);

                oDiagnostics = null;
                lsMessageParameters = null;
                oCustomProperties = null;
                lsSQLParametersCustomProperties = null;
                lsSQLParametersAdHocNo = null;
                odsSQLParameters = null;
                odsSchemaSaveCustomProperties = null;
                odsSQLCustomProperties = null;
                odrWriteRow = null;
                oDBManager = null;
            }
            // Reached when a check cleared the flag or an exception was caught.
            return Wrench_Enumerator.ReturnCode.FAILURE;
        }
        #endregion
        #endregion

        #region ValidateRemoveSubmittal
        #region Code Section
        /// <summary>
        /// Returns SUCCESS when the caller may remove the submittal. A submittal in authoring needs
        /// the REMOVE_IN_AUTH permission; in any other status only the login name "ADMIN" is
        /// accepted.
        /// </summary>
        private Wrench_Enumerator.ReturnCode ValidateRemoveSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int iReturnValue = (int)Wrench_Enumerator.ReturnCode.FAILURE;
            List<string> lsMessageParameters = null;
            DataSet odsSQLParameters = null;
            CDBManager oDBManager = null;
            int iSubmittalID = -1;
            int iSubmittalStatus = -1;
            bool bProcessSuccess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Enumerator.DiagnosisTrigger.Starting);

                #region Input Data
                // Unlike the update path, only INPUT_MAIN is required here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                   oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.EMPTY_INPUT, null), String.Empty, -1, -1, String.Empty);
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                }

                // validate INPUT data
                iReturnValue = (int)ValidateDataRemoveSubmittal(oDsInput);
                if (iReturnValue == (int)Wrench_Enumerator.ReturnCode.FAILURE)
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                #endregion

                #region Security Check
                // Parsed the same way as in the update path: text that is not a number becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalID);

                // validate submittal
                odsSQLParameters = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                CSQLManager.MakeParm(ref odsSQLParameters, "SUBMITTAL_ID", Wrench_Enumerator.DBManager.DataTypes.NUMBER, iSubmittalID.ToString(),
                                     Wrench_Enumerator.DBManager.DBOperators.EQUAL_TO);

                // The status decides which permission rule applies below, so a failed lookup ends
                // the method.
                iReturnValue = (int)oDBManager.GetFieldValue("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref iSubmittalStatus, odsSQLParameters);
                if (iReturnValue != (int)Wrench_Enumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, 35, null), String.Empty, -1, -1, String.Empty);
                    return Wrench_Enumerator.ReturnCode.FAILURE;
                }

                // SECURITY CHECK
                if (iSubmittalStatus == (int)Wrench_Enumerator.Submittal.SubmittalStatus.IN_AUTHORING)
                {
                    // REMOVE SUBMITTAL IN AUTHORING
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // A denied check clears the flag without adding a message here.
                    iReturnValue = (int)oSecurity.CheckSecurity(Wrench_Enumerator.Objects.SUBMITTALS, (int)Wrench_Enumerator.Objects.SUBMITTALS,
                                                                Wrench_Enumerator.Submittal.Security.REMOVE_IN_AUTH, moBaton.msLoginName, false);
                    if (iReturnValue != (int)Wrench_Enumerator.SecurityAccess.ALLOWED)
                        bProcessSuccess = false;
                }
                else
                {
                    // The comparison is exact and case-sensitive, so "admin" is refused. This
                    // branch makes no call to CSecurity.
                    if (moBaton.msLoginName != "ADMIN")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.REMOVE_FORBIDDEN, null), String.Empty, -1, -1, String.Empty);
                        bProcessSuccess = false;
                    }
                }
                #endregion

                // A cleared flag falls through to the FAILURE return after the finally block.
                if (bProcessSuccess == true)
                    return Wrench_Enumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumerator.Modules.SUBMITTALS, (int)Wrench_Enumerator.Submittal.MessageCode.UNHANDLED_EXCEPTION, lsMessageParameters), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                // Runs on every exit, including the early returns after the input and status
                // checks.
                oDiagnostics.WrenchDiagnosis(Wrench_Enumerator.DiagnosisTrigger.Completing);

                oDiagnostics = null;
                lsMessageParameters = null;
                odsSQLParameters = null;
            }
            // Reached when permission was refused or an exception was caught.
            return Wrench_Enumerator.ReturnCode.FAILURE;
        }
        #endregion
        #endregion
    }
}
