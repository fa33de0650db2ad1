/*
 * Validates requests to register, update or detach submittal files before those operations run,
 * using a DataSet input whose INPUT_MAIN table carries the submittal id. Each validator follows
 * the same path. It checks the input's shape and calls a per-operation data validator. It then
 * reads the submittal's status through CDBManager and checks security. Finally it runs
 * GET_SUBMITTAL_FILE_DETAILS for each affected submittal file to read its FILE_ID and DOC_TYPE.
 * Broken input, failed lookups and denied security return Failed at once. Business-rule failures
 * add a Critical message to the shared moBaton, clear blnRetVal and let the remaining checks run,
 * so one call can report several problems. moBaton is passed by ref to the diagnostics, database
 * and security helpers and also supplies the login name for the security check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using BizLogicEnumerator = Wrench_Shared.CEnumerator;
using Wrench_FileManager;



namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region Private

        #region Register_SubmittalFiles
        /// <summary>
        /// Checks a register request: at least five input tables, a non-empty INPUT_MAIN, a
        /// submittal whose status is 1, an existing file of type SUBMITTAL_FILE with no positive
        /// FILE_ID, and some new file source. Returns Success only when no rule failed. An
        /// exception yields Failed plus an INTERNAL_LOGIC_FAILURE message.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRegisterSubmittalFiles(DataSet oDsInput)
        {
            // Diagnostics bound to the shared baton. Before is called here and After in finally,
            // so every exit, including early returns, is bracketed.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starts as Failed, so every early return and the catch path report failure; only the
            // final blnRetVal check switches it to Success.
            Wrench_Shared.CEnumerator.ReturnCode enRetValue = CEnumerator.ReturnCode.Failed;
            List<string> olsVariables = null;
            List<string> oLstValue = null;
            List<string> oLsReferences = null;
            // These -1 defaults do not survive parsing: int.TryParse sets its out value to 0 when
            // the text is blank or non-numeric.
            int liSubmittalStatus = -1;
            int liSubmittalId = -1;
            int liSubmittalFileId = -1;
            int liDocType = -1;
            int liReplacedBySubmFileId = -1;
            int liFileID = -1;
            DataSet oDsDataParm = null;
            DataSet oDatasetData = null;
            CDBManager oDbManger = null;
            // Collects business-rule failures so all of them can be reported before the method
            // decides its result.
            bool blnRetVal = true;

            try
            {
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.Before);

                // Only INPUT_MAIN is checked by name; the other tables read below are covered only
                // by the count of five.
                if (oDsInput == null || oDsInput.Tables.Count < 5 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INVALID_INPUT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                #region Input Data Validation
                // Column-level checks are delegated; no message is added here when they fail.
                if (ValidateDataRegisterSubmittalFiles(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return enRetValue;
                }
                #endregion

                #region Check Security
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Access is checked against the SUBMITTAL object, the all-files tab and
                // ADD_FILE_FROM_EXISTING_FILE for the logged-in user; a denial returns Failed
                // without adding a message here.
                if (Wrench_Shared.CEnumerator.SecurityAccess.Allowed != oSecurity.CheckSecurity(CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Submittal.Security.SUBMITTAL_TABS_SHOW_ALL_SUBMITTAL_FILES_TAB, CEnumerator.Submittal.Security.ADD_FILE_FROM_EXISTING_FILE, moBaton.msLoginName))
                {
                    return enRetValue;
                }
                #endregion

                // A blank SUBMITTAL_ID parses to 0, which sends the method into the lookup by
                // submittal file id below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out liSubmittalId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_FILE_ID"].ToString(), out liSubmittalFileId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out liFileID);

                oDbManger = new CDBManager(ref moBaton);

                #region  Getting Submittal Id 
                // Derives the parent submittal from SUBMITTAL_DET when only the file id was given.
                // For example, SUBMITTAL_ID "" and SUBMITTAL_FILE_ID "42" give 0, so SUBMITTAL_ID
                // is read where SUBMITTAL_FILE_ID equals 42.
                if (liSubmittalId <= 0)
                {
                    oDsDataParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsDataParm, "SUBMITTAL_FILE_ID", CEnumerator.DBManager.DataTypes.INT, liSubmittalFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (oDbManger.GetFieldValue("SUBMITTAL_DET", "SUBMITTAL_ID", ref liSubmittalId, oDsDataParm) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        return enRetValue;
                    }

                    // Writes the resolved id back into the caller's DataSet, so code that reads
                    // the same input after validation sees it. AcceptChanges keeps the row from
                    // showing as modified.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"] = liSubmittalId;
                    oDsInput.Tables["INPUT_MAIN"].AcceptChanges();
                }
                #endregion

                #region  Getting Submittal Status
                // A fresh parameter set is made so the SUBMITTAL_FILE_ID filter from the lookup
                // above is not carried into the status query.
                oDsDataParm = new DataSet();
                CSQLManager.MakeParm(ref oDsDataParm, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.INT, liSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (oDbManger.GetFieldValue("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref liSubmittalStatus, oDsDataParm) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                // Any status other than 1 adds the not-draft message but does not return, so the
                // file checks below still add their own messages.
                if (liSubmittalStatus != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_SUBMITTAL_STATUS_NOT_DRAFT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }

                #endregion


                #region Getting Doc type and File Id from Database
                // GET_SUBMITTAL_FILE_DETAILS takes its variables in this order: submittal id, then
                // submittal file id. FilterFields narrows the result to four columns, and only the
                // first row is read.
                olsVariables = new List<string>();
                olsVariables.Add(liSubmittalId.ToString());
                olsVariables.Add(liSubmittalFileId.ToString());

                oLsReferences = new List<string>();
                oLsReferences.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SUBMITTAL, (int)CEnumerator.SubmittalCommand.GET_SUBMITTAL_FILE_DETAILS, olsVariables), "SUBMITTAL_FILE_ID, FILE_ID, DOC_TYPE, ORIGINAL_F_NAME"));

                oDatasetData = oDbManger.GetData(oLsReferences, false);

                // No row means the file was not found under this submittal; with no file details
                // there is nothing to check, so this is a hard failure.
                if (oDatasetData == null || oDatasetData.Tables.Count < 1 || oDatasetData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                // The file's FILE_ID column goes into liReplacedBySubmFileId. A null or blank
                // value parses to 0 and passes the replaced check below.
                int.TryParse(oDatasetData.Tables[0].Rows[0]["FILE_ID"].ToString(), out liReplacedBySubmFileId);
                int.TryParse(oDatasetData.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out liDocType);                              

                #endregion Getting Doc type from Database

                #region Wrong Submittal File

                // An unparseable DOC_TYPE becomes 0 and is compared like any other value.
                if (liDocType != (int)CEnumerator.DocType.SUBMITTAL_FILE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_INVALID_SUBM_FILE_TYPE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }

                #endregion Wrong Submittal File


                #region Submittal File already Replaced/ Updated or to be replaced/updated

                // A positive FILE_ID on the existing row means a file is already attached, and it
                // is reported as replaced before.
                if (liReplacedBySubmFileId > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_GIVEN_FILE_REPLACED_BEFOR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }

                #endregion Submittal File already Replaced/ Updated or to be replaced/updated 

                #region File Id is needed.

                // A new file must come from somewhere: a positive FILE_ID in INPUT_MAIN, or at
                // least one row in INPUT_DOC_DETAILS or INPUT_REPLACE_FILE_DETAILS. Indexing a
                // table by a name the DataSet lacks throws, which ends in the catch block.
                if (liFileID <= 0 && oDsInput.Tables["INPUT_DOC_DETAILS"].Rows.Count == 0 && oDsInput.Tables["INPUT_REPLACE_FILE_DETAILS"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_FILE_ID_MISSING, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }

                #endregion File Id is needed 

                

                // Reached only when no early return happened; success still needs every rule above
                // to have left the flag set.
                if (blnRetVal)
                {
                    enRetValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the only variable of the INTERNAL_LOGIC_FAILURE
                // message, and enRetValue stays Failed.
                olsVariables = new List<string>();
                olsVariables.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INTERNAL_LOGIC_FAILURE, olsVariables), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs after early returns too, so the After diagnosis always pairs with Before.
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.After);
                oDiag = null;
                olsVariables = null;
                oDbManger = null;
                oDsDataParm = null;
                oLstValue = null;
                oLsReferences = null;
            }
            return enRetValue;
        }
        #endregion

        #region UpdateSubmittalFiles
        /// <summary>
        /// Checks an update request. It needs at least two tables and a non-empty INPUT_MAIN, and
        /// it reads SUBMITTAL_FILE_ID and SUBMITTAL_DOC_TYPE_ID from each row of
        /// INPUT_SUBMITTAL_FILES_UPDATE. Unlike the register check, it reads the status before
        /// checking security. It then validates every row's file and the distinct document types in
        /// one query.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateSubmittalFiles(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode enRetValue = CEnumerator.ReturnCode.Failed;
            List<string> olsVariables = null;
            List<string> oLstValue = null;
            List<string> oLsReferences = null;
            DataSet oDsDataParm;
            DataSet oDatasetData;
            DataTable odtDocTypes = null;
            DataSet odsDocType = null;
            CDBManager oDbManger = null;
            bool blnDocTypeErr = false;
            bool blnRetVal = true;

            int liSubmittalStatus = -1;
            int liSubmittalId = -1;
            int liSubmittalFileId = -1;
            int liDocType = -1;
            int liReplacedBySubmFileId = -1;
            string lsAssignedSubmittalDocTypeId = string.Empty;
            string lsSQLCmd = string.Empty;
            // Receives CAN_EDIT_IN_SUBMITTED_STATUS from CONFIG_SUBMITTAL; only the value 1 lets a
            // DRAFT submittal be edited here.
            int liCanEditInSubmittedStatusIsYes = 0;


            try
            {
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.Before);

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INVALID_INPUT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                #region Input Data Validation
                if (ValidateDataUpdateSubmittalFiles(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return enRetValue;
                }
                #endregion


                // Only the submittal id comes from INPUT_MAIN; the file ids come from each update
                // row.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out liSubmittalId);

                oDsDataParm = new DataSet();

                oDbManger = new CDBManager(ref moBaton);

                #region  Getting Submittal Status
                CSQLManager.MakeParm(ref oDsDataParm, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.INT, liSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                if (oDbManger.GetFieldValue("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref liSubmittalStatus, oDsDataParm) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                // A SUBMITTED submittal is rejected, and a DRAFT one depends on the config flag.
                // Any other status passes this section without a message.
                if (liSubmittalStatus == (int)BizLogicEnumerator.SubmittalHeaderStatus.SUBMITTED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.SUBMITTAL_STATUS_SUBMITTED_AND_CANNOT_EDIT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }
                if (liSubmittalStatus == (int)BizLogicEnumerator.SubmittalHeaderStatus.DRAFT)
                {
                    // Passing null parameters reads the config value without a filter, so a single
                    // setting governs all submittals.
                    if (oDbManger.GetFieldValue("CONFIG_SUBMITTAL", "CAN_EDIT_IN_SUBMITTED_STATUS", ref liCanEditInSubmittedStatusIsYes, null) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        return enRetValue;
                    }
                    if (liCanEditInSubmittedStatusIsYes != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.SUBMITTAL_IN_DRAFT_STATUS_AND_PROCESS_CANNOT_EDIT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        blnRetVal = false;
                    }
                }

                #endregion

                #region Check Security
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Unlike the register check, this uses the ADD_OR_EDIT_SUBMITTALS right.
                if (Wrench_Shared.CEnumerator.SecurityAccess.Allowed != oSecurity.CheckSecurity(CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Submittal.Security.SUBMITTAL_TABS_SHOW_ALL_SUBMITTAL_FILES_TAB, CEnumerator.Submittal.Security.ADD_OR_EDIT_SUBMITTALS, moBaton.msLoginName))
                {
                    return enRetValue;
                }
                #endregion

                // Each update row is checked on its own. Rule failures add one message per failing
                // row, so two bad rows give two sets of messages.
                for (int liCount = 0; liCount < oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows.Count; liCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[liCount]["SUBMITTAL_FILE_ID"].ToString(), out liSubmittalFileId);


                    #region Getting Doc type and File Id from Database
                    olsVariables = new List<string>();
                    olsVariables.Add(liSubmittalId.ToString());
                    olsVariables.Add(liSubmittalFileId.ToString());

                    oLsReferences = new List<string>();
                    oLsReferences.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SUBMITTAL, (int)CEnumerator.SubmittalCommand.GET_SUBMITTAL_FILE_DETAILS, olsVariables), "SUBMITTAL_FILE_ID, FILE_ID, DOC_TYPE, ORIGINAL_F_NAME"));

                    // The empty DataSet is replaced at once by the result of GetData.
                    oDatasetData = new DataSet();
                    oDatasetData = oDbManger.GetData(oLsReferences, false);

                    // If a file is not found under this submittal, the method returns at once and
                    // skips the remaining rows and the document-type check.
                    if (oDatasetData == null || oDatasetData.Tables.Count < 1 || oDatasetData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.SUBMITTAL_FILE_SELECTION_OWNED_BY_OTHERS, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        return enRetValue;
                    }

                    int.TryParse(oDatasetData.Tables[0].Rows[0]["FILE_ID"].ToString(), out liReplacedBySubmFileId);
                    int.TryParse(oDatasetData.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out liDocType);
                    #endregion Getting Doc type from Database


                    #region Wrong Submittal File
                    if (liDocType != (int)CEnumerator.DocType.SUBMITTAL_FILE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_INVALID_SUBM_FILE_TYPE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        blnRetVal = false;
                    }
                    #endregion Wrong Submittal File


                    #region Submittal File already Replaced/ Updated or to be replaced/updated

                    // The same replaced-before rule as in the register check: a positive FILE_ID
                    // on the stored row rejects the update.
                    if (liReplacedBySubmFileId > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_GIVEN_FILE_REPLACED_BEFOR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        blnRetVal = false;
                    }

                    #endregion Submittal File already Replaced/ Updated or to be replaced/updated   
                }


                #region Validate SubmittalDoctypeId
                odtDocTypes = null;
                odtDocTypes = new DataTable();
                // ToTable(true, ...) keeps only distinct SUBMITTAL_DOC_TYPE_ID values. For
                // example, rows with 4, 4, 7 and null become 4, 7 and null.
                odtDocTypes = new DataView(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"]).ToTable(true, new string[] { "SUBMITTAL_DOC_TYPE_ID" });
                if (odtDocTypes != null && odtDocTypes.Rows.Count > 0)
                {
                    lsAssignedSubmittalDocTypeId = string.Empty;
                    for (int liCount = 0; liCount < odtDocTypes.Rows.Count; liCount++)
                    {
                        int liDocTypeId;
                        // Null or non-numeric values fail TryParse and stay out of the list, so
                        // the example above gives the text "4,7".
                        if (int.TryParse(odtDocTypes.Rows[liCount]["SUBMITTAL_DOC_TYPE_ID"].ToString(), out liDocTypeId))
                        {
                            if (lsAssignedSubmittalDocTypeId.Length == 0)
                            {
                                lsAssignedSubmittalDocTypeId = liDocTypeId.ToString();
                            }
                            else
                            {
                                lsAssignedSubmittalDocTypeId = lsAssignedSubmittalDocTypeId + "," + liDocTypeId.ToString();
                            }
                        }
                    }
                    if (lsAssignedSubmittalDocTypeId.Length > 0)
                    {
                        olsVariables = new List<string>();
                        olsVariables.Add(lsAssignedSubmittalDocTypeId.ToString());
                        // The whole comma-separated list is passed as one variable. Each row the
                        // query returns is counted as one accepted document type.
                        lsSQLCmd = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SUBMITTAL, (int)CEnumerator.SubmittalCommand.VALIDATE_SUBMITTAL_FILES_DOC_TYPE, olsVariables), "DOC_TYPE");

                        odsDocType = new DataSet();
                        odsDocType = oDbManger.GetData(lsSQLCmd, false);

                        if (odsDocType == null || odsDocType.Tables.Count == 0)
                        {
                            blnDocTypeErr = true;
                        }
                        else if (odsDocType.Tables[0].Rows.Count != odtDocTypes.Select("ISNULL(SUBMITTAL_DOC_TYPE_ID,0) <> 0").Length)
                        {
                            blnDocTypeErr = true;
                        }

                        if (blnDocTypeErr)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.SUBMITTAL_INVALID_DOC_TYPE_TO_UPDATE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                            blnRetVal = false;
                        }
                    }
                }

                #endregion Validate SubmittalDoctypeId

                // Success only when no row or document-type rule cleared the flag.
                if (blnRetVal)
                {
                    enRetValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // The exception message becomes the only variable of INTERNAL_LOGIC_FAILURE, and
                // the result stays Failed.
                olsVariables = new List<string>();
                olsVariables.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INTERNAL_LOGIC_FAILURE, olsVariables), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs on every exit, so the After diagnosis pairs with Before even after early
                // returns.
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.After);
                oDiag = null;
                olsVariables = null;
                oDbManger = null;
                oDsDataParm = null;
                oLstValue = null;
                oLsReferences = null;
                oDatasetData = null;
                odtDocTypes = null;
                odsDocType = null;
            }
            return enRetValue;
        }
        #endregion UpdateSubmittalFiles

        #region ValidateDetachSubmittalFiles
        /// <summary>
        /// Checks a detach request. It needs at least two tables and a non-empty INPUT_MAIN, and it
        /// reads SUBMITTAL_FILE_ID from each row of INPUT_SUBMITTAL_FILES_DETACH. A DRAFT submittal
        /// is allowed only when the config flag is 1, status 0 is allowed outright, and any other
        /// status is rejected. Only the replaced-before rule is applied per file; DOC_TYPE is not
        /// checked.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDetachSubmittalFiles(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode enRetValue = CEnumerator.ReturnCode.Failed;
            List<string> olsVariables = null;
            List<string> oLsReferences = null;
            DataSet oDsDataParm;
            DataSet oDatasetData;
            CDBManager oDbManger = null;
            int liSubmittalStatus = -1;
            int liSubmittalId = -1;
            int liSubmittalFileId = -1;
            int liReplacedBySubmFileId = -1;
            int liCanEditInSubmittedStatusIsYes = 0;
            bool blnRetVal = true;

            try
            {
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.Before);

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INVALID_INPUT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }

                #region Input Data Validation
                // Column-level checks are delegated to ValidateDataDetachubmittalFiles; no message
                // is added here when it fails.
                if (ValidateDataDetachubmittalFiles(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return enRetValue;
                }
                #endregion

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out liSubmittalId);

                oDsDataParm = new DataSet();

                oDbManger = new CDBManager(ref moBaton);

                #region  Getting Submittal Status
                // Builds the SUBMITTAL_ID filter and reads the status on one line; a failed read
                // is a hard failure.
                CSQLManager.MakeParm(ref oDsDataParm, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.INT, liSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS); if (oDbManger.GetFieldValue("SUBMITTAL_MST", "SUBMITTAL_STATUS", ref liSubmittalStatus, oDsDataParm) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    return enRetValue;
                }
                // DRAFT depends on the same CONFIG_SUBMITTAL flag as updates but reports a
                // detach-specific message.
                if (liSubmittalStatus == (int)BizLogicEnumerator.SubmittalHeaderStatus.DRAFT)
                {
                    if (oDbManger.GetFieldValue("CONFIG_SUBMITTAL", "CAN_EDIT_IN_SUBMITTED_STATUS", ref liCanEditInSubmittedStatusIsYes, null) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INT_ERROR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        return enRetValue;
                    }

                    if (liCanEditInSubmittedStatusIsYes != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.DETACH_SUBMITTAL_FILES_FROM_DRAFT_STATUS_CANNOT_EDIT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        blnRetVal = false;
                    }
                }
                else if (liSubmittalStatus != 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.DETACH_SUBMITTAL_FILES_STATUS_NOT_EDITABLE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                    blnRetVal = false;
                }

                #endregion

                #region Check Security
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Detaching needs the same ADD_OR_EDIT_SUBMITTALS right as updating.
                if (Wrench_Shared.CEnumerator.SecurityAccess.Allowed != oSecurity.CheckSecurity(CEnumerator.Objects.SUBMITTAL, (int)CEnumerator.Submittal.Security.SUBMITTAL_TABS_SHOW_ALL_SUBMITTAL_FILES_TAB, CEnumerator.Submittal.Security.ADD_OR_EDIT_SUBMITTALS, moBaton.msLoginName))
                {
                    return enRetValue;
                }
                #endregion

                // Each detach row is looked up under the submittal from INPUT_MAIN, and a file
                // missing there returns at once.
                for (int liCount = 0; liCount < oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows.Count; liCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows[liCount]["SUBMITTAL_FILE_ID"].ToString(), out liSubmittalFileId);

                    #region Submittal File already Replaced/ Updated or to be replaced/updated

                    #region Getting Doc type and File Id from Database
                    olsVariables = new List<string>();
                    olsVariables.Add(liSubmittalId.ToString());
                    olsVariables.Add(liSubmittalFileId.ToString());

                    oLsReferences = new List<string>();
                    oLsReferences.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SUBMITTAL, (int)CEnumerator.SubmittalCommand.GET_SUBMITTAL_FILE_DETAILS, olsVariables), "SUBMITTAL_FILE_ID, FILE_ID, DOC_TYPE, ORIGINAL_F_NAME"));

                    oDatasetData = new DataSet();
                    oDatasetData = oDbManger.GetData(oLsReferences, false);

                    if (oDatasetData == null || oDatasetData.Tables.Count < 1 || oDatasetData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.SUBMITTAL_FILE_SELECTION_OWNED_BY_OTHERS, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        return enRetValue;
                    }

                    // Only FILE_ID is needed here; DOC_TYPE is returned by the query but not read.
                    int.TryParse(oDatasetData.Tables[0].Rows[0]["FILE_ID"].ToString(), out liReplacedBySubmFileId);

                    #endregion Getting Doc type from Database

                    // A positive FILE_ID on the stored row blocks detaching that file, and the
                    // loop goes on to the next row.
                    if (liReplacedBySubmFileId > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.REG_SUBMITTAL_FILES_GIVEN_FILE_REPLACED_BEFOR, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
                        blnRetVal = false;
                    }
                    #endregion  Submittal File already Replaced/ Updated or to be replaced/updated                        
                }

                // Success only when neither the status section nor any row cleared the flag.
                if (blnRetVal)
                {
                    enRetValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception, including one from indexing a missing
                // INPUT_SUBMITTAL_FILES_DETACH table, is reported with its message, and the result
                // stays Failed.
                olsVariables = new List<string>();
                olsVariables.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_SUBMITTAL, CMessageNumber.INTERNAL_LOGIC_FAILURE, olsVariables), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs on every exit, including early returns inside the loop.
                oDiag.WrenchDiagnosis(BizLogicEnumerator.DiagnosisTrigger.After);
                oDiag = null;
                olsVariables = null;
                oDbManger = null;
                oLsReferences = null;
                oDatasetData = null;
                oDsDataParm = null;
            }
            return enRetValue;
        }
        #endregion ValidateDetachSubmittalFiles
        #endregion

    }
}
