/*
 * Validates the DataSet input for four submittal operations: create, attach files, submit and
 * complete. Each method runs the same sequence: start diagnostics, check the shape of INPUT_MAIN,
 * call its ValidateData* counterpart, check the login's security right, then check the submittal's
 * state in the database. Problems are reported through moBaton.Messages. Some problems end the
 * method at once, while others clear a local bReturn flag so the later checks still run and add
 * their own messages. A method returns Wrench_Success only when no check failed; otherwise it
 * returns Failure, including when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// Method to obtain Validation for Create Submittal.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns>Success/Failure as a enumerated constant.</returns>
        private CEnumerator.ReturnCode ValidateCreateSubmittal(DataSet oDsInput)
        {
            // The diagnostics object opened here is closed with EndMethod in the finally block, so
            // every early return is still logged as the end of the method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The method starts from Failure and only switches to Wrench_Success on its last step.
            // Every return before that point, including those inside the try, therefore reports
            // Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                // Input must have at least three tables and a non-empty INPUT_MAIN table. Only the
                // first row of INPUT_MAIN is read from here on.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return eReturnCode;
                }
                // No message is added on this path; any message comes from
                // ValidateDataCreateSubmittal itself.
                if(ValidateDataCreateSubmittal(oDsInput) == CEnumerator.ReturnCode.Failure) 
                {                    
                    return eReturnCode;
                }
                
                // bReturn collects failures that do not stop the method, so the security, property
                // and custom-property checks can each report in a single call.
                bool bReturn = true;
                int iTransType = -1;
                
                // Set once the custom-property branch has run. It decides whether the fallback
                // lookup further down is needed.
                bool bHasCustomPropertyRecord = false;
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The CREATE_SUBMITTAL right is checked for the current login. A denial only
                // clears bReturn, so property checks still run afterwards.
                if (oSecurity.CheckSecurity<CEnumerator.Submittal.Security>(CEnumerator.Objects.SUBMITTAL, CEnumerator.SECURITY_GROUP_ID.SUBMITTAL, CEnumerator.Submittal.Security.CREATE_SUBMITTAL, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    bReturn = false;
                }

                if(ValidateSubmittalProperties(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    bReturn = false;
                }

                // DataTableCollection's name indexer returns null for a missing table, so input
                // without SUBMITTAL_CUSTOM_PROPERTY skips this branch instead of throwing.
                if(oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"] != null && oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // The branch is entered only when at least one row's OBJECT_TYPE equals
                    // SUBMITTAL_TYPE. A DBNull OBJECT_TYPE makes Field<int> throw, which ends in
                    // the generic exception message.
                    if (oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.SUBMITTAL_TYPE == row.Field<int>("OBJECT_TYPE")))
                    {
                        CCustomProperties oCustomProperty = null;
                        DataSet oDsCustomProperty = new DataSet();
                        DataSet oDsParms = new DataSet();
                        DataSet oDsProperty = new DataSet();

                        #region -- GET ASSOCIATED TRANSMITTAL_TYPE_MSTR TRANS_TYPE_ID --

                        // The lookup key is the SUBMITTAL_TYPE text from the first INPUT_MAIN row,
                        // matched for equality against TRANS_CODE.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "TRANS_CODE", CEnumerator.DBManager.DataTypes.varchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        Wrench_Utilities.CDBManager oCDBManager = new CDBManager(ref moBaton);

                        // TRANS_TYPE_ID is read into iTransType. A Failure result adds
                        // PROCESS_ERROR and returns at once, because the row filter below needs
                        // that id.
                        if (oCDBManager.GetFieldValue<int>("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", ref iTransType, oDsParms) == CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                            bReturn = false;
                            return eReturnCode;
                        }

                        #endregion

                        oCustomProperty = new CCustomProperties(ref moBaton);
                        oDsCustomProperty = new DataSet();
                        oDsProperty = new DataSet();

                        // The returned schema supplies the INPUT_MAIN and INPUT_PROPERTIES tables
                        // that are filled below before ValidateSaveCustomProperties is called.
                        oDsCustomProperty = oCustomProperty.GetSchemaSaveCustomProperties();

                        if (oDsCustomProperty == null && oDsCustomProperty.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                            bReturn = false;                            
                        }

                        // The filter keeps only rows for the submittal-type object whose OBJECT_ID
                        // equals the looked-up id. For example, if iTransType is 7, rows carrying
                        // any other OBJECT_ID are ignored.
                        DataRow[] oPropertyRows = oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + ((int)CEnumerator.Objects.SUBMITTAL_TYPE).ToString() + " AND OBJECT_ID = " + iTransType.ToString());

                        // DataTable.Select returns an empty array when nothing matches. In that
                        // case the supplied properties belong to another type, so INIT_VALID is
                        // added and the method returns.
                        if (oPropertyRows != null && oPropertyRows.Length > 0)
                        {
                            // Merging the row array into the empty DataSet creates a table with
                            // the source schema. That table is the Tables[0] read a few steps
                            // later.
                            oDsProperty.Merge(oPropertyRows);
                        }
                        else
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                            bReturn = false;
                            return eReturnCode;
                        }

                        DataRow oDrCustomPropertyMain = null;

                        // The header row names the object being validated: the PROCESS_ID from the
                        // input, the looked-up type id, the submittal-type object code and
                        // revision 0.
                        oDrCustomPropertyMain = oDsCustomProperty.Tables["INPUT_MAIN"].NewRow();
                        oDrCustomPropertyMain["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrCustomPropertyMain["OBJECT_ID"] = iTransType;
                        oDrCustomPropertyMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.SUBMITTAL_TYPE;
                        oDrCustomPropertyMain["OBJECT_REV_NO"] = 0;
                        oDsCustomProperty.Tables["INPUT_MAIN"].Rows.Add(oDrCustomPropertyMain);


                        // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are copied into
                        // INPUT_PROPERTIES. Passing false to ToTable keeps duplicate rows.
                        oDsCustomProperty.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsProperty.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                        // Marks the added and merged rows as Unchanged before the DataSet is
                        // handed to the validator.
                        oDsCustomProperty.AcceptChanges();
                        // The DataSet is passed by ref, so the validator may replace it. A Failure
                        // only clears bReturn.
                        if (oCustomProperty.ValidateSaveCustomProperties(ref oDsCustomProperty) == CEnumerator.ReturnCode.Failure)
                        {
                            bReturn = false;
                        }

                        // Set even when validation failed, so the fallback block below does not
                        // run a second mandatory-property check.
                        bHasCustomPropertyRecord = true;
                    }
                }

                #region -- GET ASSOCIATED TRANSMITTAL_TYPE_MSTR TRANS_TYPE_ID --

                // Runs when no custom properties for the submittal type came with the input.
                // iTransType is looked up again here because the earlier lookup happened only
                // inside the skipped branch.
                if(!bHasCustomPropertyRecord)
                {
                    DataSet oDsParms = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "TRANS_CODE", CEnumerator.DBManager.DataTypes.varchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    Wrench_Utilities.CDBManager oCDBManager = new CDBManager(ref moBaton);

                    if (oCDBManager.GetFieldValue<int>("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", ref iTransType, oDsParms) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                        bReturn = false;
                        return eReturnCode;
                    }


                    /************ CONFIGURABLE ADDITIONAL PROPERTIES - START ************/
                    /// Inputs
                    /// 1. OBJECT_ID = trans type id for Submittal
                    /// 2. OBJECT_TYPE = 41 for Submittal
                    /// 3. OBJECT_REV_NO = 0
                    CCustomProperties oCustomProperty = new CCustomProperties(ref moBaton);
                    DataSet oDsProperties = new DataSet();

                    // Properties are fetched only for a positive type id. A lookup that leaves
                    // iTransType at zero or below skips the mandatory check.
                    if (iTransType > 0)
                    {
                        oCustomProperty.GetCustomProperties(CEnumerator.Objects.SUBMITTAL_TYPE, iTransType, 0, ref oDsProperties);
                        if (oDsProperties != null && oDsProperties.Tables.Count > 0 && oDsProperties.Tables[0].Rows.Count > 0)
                        {
                            // No properties were supplied, so any mandatory, non-obsolete property
                            // defined for this type is an error.
                            DataRow[] oMandatoryProperties = oDsProperties.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0");
                            if (oMandatoryProperties != null && oMandatoryProperties.Length > 0)
                            {
                                List<string> lsParams = new List<string>();
                                // All names go into one message parameter. For example, mandatory
                                // properties named A and B produce the single parameter "A, B".
                                lsParams.Add(string.Join(", ", oMandatoryProperties.Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTAL_PACKAGE, CEnumerator.SUBMITTAL_PACKAGE_MESSAGE_CODE.MANDATORY_CUSTOM_PROPERTY, lsParams), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                                bReturn = false;
                            }
                        }
                    }
                    /************ CONFIGURABLE ADDITIONAL PROPERTIES - END ************/
                }

                #endregion

                // Reached only if no check cleared bReturn.
                if (bReturn) { eReturnCode = CEnumerator.ReturnCode.Wrench_Success; }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. The return code is still
                // Failure here.
                List<string> lsErrParameters = new List<string>();
                lsErrParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.COMMON_MESSAGE_CODE.GENERIC_EXCEPTION_MESSAGE, lsErrParameters), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Method to obtain Validation for Attach Submittal Data.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns>Success/Failure as a enumerated constant.</returns>
        private CEnumerator.ReturnCode ValidateAttachSubmittalFiles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // This stays Failure unless the last step of the try block is reached with bReturn
            // still true.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> lsErrParams = null;
            List<string> lsSQLFieldsToBeReplaced = null;
            DataSet oDsMssqexprErp;
            Wrench_Utilities.CDBManager oCDBManagerRadar = null;
            DataTable odtDocTypes = null;
            DataSet oDsDocType = null;

            // Any doc-type problem (an unparsable id or a count mismatch) sets this flag. All such
            // problems together produce one INVALID_DOCTYPE message.
            bool bIsNotValid = false;
            bool bReturn = true;
            int iSubmittalId = -1;
            int iSubmittalStatus = -1;
            // The starting value -1 means the security check runs unless INPUT_MAIN carries
            // SKIP_EDIT_SECURITY with the value 1.
            int iSkipEditValidation = -1;

            string sqlReplaceFields = string.Empty;
            string sDocTypes = string.Empty;

            int icanEditInSubmittedStatus = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                //VALIDATE INPUT DATA
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Reached when the input is null, has fewer than two tables, or lacks a
                    // non-empty INPUT_MAIN. Later steps read only its first row and the
                    // INPUT_SUBMITTAL_FILES_ADD table.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }
                // Data-level checks come first. Their own messages stand, and no further message
                // is added here.
                if (ValidateDataAttachSubmittalFiles(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                //SUBMITTAL ID                
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);

                //*** VALIDATE SUBMITTAL STATUS
                oDsMssqexprErp = new DataSet();
                oCDBManagerRadar = new Wrench_Utilities.CDBManager(ref moBaton);

                // int.TryParse sets the id to 0 when SUBMITTAL_ID is not a number, so the status
                // query then runs with SUBMITTAL_ID 0.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsMssqexprErp, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.int32, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Any result other than Wrench_Success adds PROCESS_ERROR and returns, because the
                // status checks that follow need the value.
                if (oCDBManagerRadar.GetFieldValue<int>("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref iSubmittalStatus, oDsMssqexprErp) != CEnumerator.ReturnCode.Wrench_Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }
                //*** STATUS VALIDATION
                if (iSubmittalStatus == 1)
                {
                    // For status 1, the CAN_EDIT_IN_SUBMITTED_STATUS setting is read from
                    // CONFIG_SUBMITTAL with no filter parameters. Failing to read it adds
                    // PROCESS_ERROR and returns.
                    if (oCDBManagerRadar.GetFieldValue<int>("CONFIG_SUBMITTAL", "CAN_EDIT_IN_SUBMITTED_STATUS", ref icanEditInSubmittedStatus, null) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                        return iReturn;
                    }

                    // Unless the setting equals TrueFalse.True, the upload is refused with
                    // UPLOAD_NOT_ALLOWED. The method still goes on to the security and doc-type
                    // checks.
                    if (icanEditInSubmittedStatus != (int)CEnumerator.TrueFalse.True)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.UPLOAD_NOT_ALLOWED), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                        bReturn = false;
                    }
                }
                else if (iSubmittalStatus != 0)
                {
                    // Status 0 passes without further checks, and status 1 is handled above. Any
                    // other value is reported as INVALID_STATUS.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INVALID_STATUS), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    bReturn = false;
                }

                //SKIP_EDIT_SECURITY
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                {
                    // A non-numeric value parses to 0, which does not skip the security check.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString(), out iSkipEditValidation);
                }

                // Only the exact value 1 bypasses the EDIT_SUBMITTAL right check.
                if (iSkipEditValidation != 1)
                {
                    //*** SECURITY VALIDATION
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // A denied right returns immediately with no message added here. Messages from
                    // the status checks above remain in moBaton.
                    if (oSecurity.CheckSecurity<CEnumerator.Submittal.Security> (CEnumerator.Objects.SUBMITTAL, CEnumerator.SECURITY_GROUP_ID.SUBMITTAL, CEnumerator.Submittal.Security.EDIT_SUBMITTAL, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                    {
                        return iReturn;
                    }
                }

                //*** DOC TYPE VALIDATION
                //*** Multiple Submittal Files
                odtDocTypes = null;
                odtDocTypes = new DataTable();

                // Passing true to ToTable keeps distinct SUBMITTAL_DOC_TYPE_ID values only. For
                // example, file rows with ids 3, 3 and 5 yield two rows.
                odtDocTypes = new DataView(oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"]).ToTable(true, new string[] { "SUBMITTAL_DOC_TYPE_ID" });

                if (odtDocTypes != null && odtDocTypes.Rows.Count > 0)
                {
                    sDocTypes = string.Empty;
                    for (int DocType = 0; DocType < odtDocTypes.Rows.Count; DocType++)
                    {
                        // DBNull and empty values convert to an empty string, so files without a
                        // doc type are skipped rather than flagged.
                        if (odtDocTypes.Rows[DocType]["SUBMITTAL_DOC_TYPE_ID"].ToString().Length > 0)
                        {
                            int iDocTypeId;
                            // A value that is not an integer flags the input as invalid and is
                            // left out of the id list.
                            if (!int.TryParse(odtDocTypes.Rows[DocType]["SUBMITTAL_DOC_TYPE_ID"].ToString(), out iDocTypeId))
                            {
                                bIsNotValid = true;
                                continue;
                            }

                            // The ids are joined with commas. With ids 3 and 5 the list becomes
                            // "3,5".
                            if (sDocTypes.Length == 0)
                            {
                                sDocTypes = iDocTypeId.ToString();
                            }
                            else
                            {
                                sDocTypes = sDocTypes + "," + iDocTypeId.ToString();
                            }
                        }
                    }

                    if (sDocTypes.Length > 0)
                    {
                        lsSQLFieldsToBeReplaced = new List<string>();
                        lsSQLFieldsToBeReplaced.Add(sDocTypes);

                        // The comma list is the single replacement value for the
                        // SUBMITTAL_DOC_TYPE SQL. The result is then passed through FilterFields
                        // with "DOC_TYPE" before it is run.
                        sqlReplaceFields = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_SQL_CODE.SUBMITTAL_DOC_TYPE, lsSQLFieldsToBeReplaced), "DOC_TYPE");
                        oDsDocType = new DataSet();

                        // The query returns one row per listed id that matches a stored doc type.
                        oDsDocType = oCDBManagerRadar.GetData(sqlReplaceFields, false);

                        if (oDsDocType == null || oDsDocType.Tables.Count == 0)
                        {
                            // A missing result set counts as invalid doc types, not as a
                            // processing error.
                            bIsNotValid = true;
                        }
                        else if (oDsDocType.Tables[0].Rows.Count != odtDocTypes.Select("ISNULL(SUBMITTAL_DOC_TYPE_ID,0) <> 0").Length)
                        {
                            // The number of rows found must equal the number of distinct input ids
                            // that are neither null nor 0. For example, sending ids 3 and 5 when
                            // only 3 exists gives 1 against 2, which is marked invalid.
                            bIsNotValid = true;
                        }
                    }

                    // A single INVALID_DOCTYPE message covers however many ids failed.
                    if (bIsNotValid)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INVALID_DOCTYPE), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                        bReturn = false;
                    }
                }

                // Status, edit-permission and doc-type problems all clear bReturn, so success
                // means none of them occurred.
                if (bReturn) { iReturn = CEnumerator.ReturnCode.Wrench_Success; }
            }
            catch (Exception ex)
            {
                lsErrParams = new List<string>();
                lsErrParams.Add(ex.Message);
                // The exception text is the message parameter, and the return code stays Failure.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.COMMON_MESSAGE_CODE.GENERIC_EXCEPTION_MESSAGE, lsErrParams), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
            }
            finally
            {
                // Runs on every exit, including early returns, so EndMethod is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                lsErrParams = null;
                oDsMssqexprErp = null;
                oCDBManagerRadar = null;
                oDsMssqexprErp = null;
                oDsDocType = null;
                odtDocTypes = null;
                lsSQLFieldsToBeReplaced = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Method to obtain Validation for Submit Submittal.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns>Success/Failure as a enumerated constant.</returns>
        private CEnumerator.ReturnCode ValidateSubmitSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays Failure on every early return. It is set to Wrench_Success only at the end of
            // the try block.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> lsErrParams = null;
            int iSubmittalId = -1;
            int iSubmittalStatus = -1;
            DataSet oDsMssqexprErp = null;
            Wrench_Utilities.CDBManager oCDBManagerRadar = null;
            bool bReturn = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                //VALIDATE INPUT DATA
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Unlike the attach check, only one table is required, and it must be a
                    // non-empty INPUT_MAIN.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }

                // Returns without adding a message of its own when the data-level validation
                // fails.
                if (ValidateDataSubmitSubmittal(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                //*** SECURITY VALIDATION
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Here the SUBMIT_SUBMITTAL right is checked before any database access. A denial
                // returns immediately, so no status or file checks run.
                if (oSecurity.CheckSecurity<CEnumerator.Submittal.Security> (CEnumerator.Objects.SUBMITTAL, CEnumerator.SECURITY_GROUP_ID.SUBMITTAL, CEnumerator.Submittal.Security.SUBMIT_SUBMITTAL, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    return iReturn;
                }

                //SUBMITTAL ID                
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);

                //*** VALIDATE SUBMITTAL STATUS
                oDsMssqexprErp = new DataSet();
                oCDBManagerRadar = new Wrench_Utilities.CDBManager(ref moBaton);

                // An unparsable SUBMITTAL_ID was turned into 0 by TryParse and is queried as 0.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsMssqexprErp, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.int32, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Anything other than Success adds PROCESS_ERROR and returns, since the checks
                // below depend on the status.
                if (oCDBManagerRadar.GetFieldValue<int>("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref iSubmittalStatus, oDsMssqexprErp) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }
                //*** STATUS VALIDATION
                if (iSubmittalStatus != 0)
                {
                    // Only status 0 may be submitted. Any other value adds SUBMIT_NOT_ALLOWED but
                    // still lets the file check run.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.SUBMIT_NOT_ALLOWED), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    bReturn = false;
                }

                //*** ASSOSCIATED TO ATLEAST ONE SUBMITTAL FILE
                oDsMssqexprErp = new DataSet();
                // The file count uses a newly built parameter set that holds only SUBMITTAL_ID.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsMssqexprErp, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.int32, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // At least one SUBMITTAL_DET row must exist for the submittal. Both this check and
                // the status check can add a message in the same call.
                if (oCDBManagerRadar.GetRowCount("SUBMITTAL_DET", "SUBMITTAL_FILE_ID", oDsMssqexprErp) < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.NO_SUBMITTAL_FILE_ATTACHED), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    bReturn = false;
                }

                // Success requires both the status check and the attached-file check to pass.
                if (bReturn) { iReturn = CEnumerator.ReturnCode.Wrench_Success; }
            }
            catch (Exception ex)
            {
                lsErrParams = new List<string>();
                lsErrParams.Add(ex.Message);
                // The exception text is the message parameter, and the result stays Failure.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.COMMON_MESSAGE_CODE.GENERIC_EXCEPTION_MESSAGE, lsErrParams), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
            }
            finally
            {
                // Always runs, closing the diagnostics opened at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                lsErrParams = null;
                oDsMssqexprErp = null;
                oCDBManagerRadar = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Method to obtain Validation for Complete Submittal.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns>Success/Failure as a enumerated constant.</returns>
        private CEnumerator.ReturnCode ValidateCompleteSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Every return before the last step of the try block reports Failure.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> lsErrParams = null;
            int iSubmittalId = -1;
            int iSubmittalStatus = -1;
            DataSet oDsMssqexprErp = null;
            bool bReturn = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                //VALIDATE INPUT DATA
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Only a non-empty INPUT_MAIN table is needed, and only its first row is read.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.INIT_VALID), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }

                // Data-level failures return at once; their messages come from
                // ValidateDataCompleteSubmittal.
                if (ValidateDataCompleteSubmittal(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                //*** SECURITY VALIDATION
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied COMPLETE_SUBMITTAL right ends the check before the database is queried.
                if (oSecurity.CheckSecurity<CEnumerator.Submittal.Security> (CEnumerator.Objects.SUBMITTAL, CEnumerator.SECURITY_GROUP_ID.SUBMITTAL, CEnumerator.Submittal.Security.COMPLETE_SUBMITTAL, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    return iReturn;
                }

                //SUBMITTAL ID                
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);

                //*** VALIDATE SUBMITTAL STATUS
                oDsMssqexprErp = new DataSet();
                Wrench_Utilities.CDBManager oCDBManagerRadar = new Wrench_Utilities.CDBManager(ref moBaton);

                // SUBMITTAL_ID is taken from INPUT_MAIN by TryParse, which yields 0 when the value
                // is not a number.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsMssqexprErp, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.int32, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Anything other than Success adds PROCESS_ERROR and returns, since the status
                // value is required.
                if (oCDBManagerRadar.GetFieldValue<int>("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref iSubmittalStatus, oDsMssqexprErp) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.PROCESS_ERROR), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    return iReturn;
                }
                //*** SUBMITTED STATUS VALIDATION
                if (iSubmittalStatus != 1)
                {
                    // Only status 1 may be completed. Status 0 or any other value adds
                    // COMPLETE_NOT_ALLOWED.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.BIZ_LOGIC_MESSAGE_CODE.COMPLETE_NOT_ALLOWED), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
                    bReturn = false;
                }

                // The status check is the only one that clears bReturn in this method.
                if (bReturn) { iReturn = CEnumerator.ReturnCode.Wrench_Success; }
            }
            catch (Exception ex)
            {
                lsErrParams = new List<string>();
                lsErrParams.Add(ex.Message);
                // The exception message is passed on as the only parameter, and the result stays
                // Failure.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.COMMON_MESSAGE_CODE.GENERIC_EXCEPTION_MESSAGE, lsErrParams), string.Empty, -1, -1, string.Empty, CEnumerator.MSG_CONTROL_START, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Wrench_Failure);
            }
            finally
            {
                // Runs on all exits, so EndMethod is paired with the BeginMethod call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                lsErrParams = null;
                oDsMssqexprErp = null;
            }

            return iReturn;
        }
    }
}
