/*
 * Fills a dataset with template rows plus values read from an uploaded or stored file, and
 * replaces an associated document, then either relinks the association or carries file origins
 * over to the new file. GetDetailsFromFile validates its input and picks a template query by the
 * file's extension. It then stages the file in the temp folder under its real name and passes it
 * to a reader chosen by extension. ReplaceAssoDocument checks input shaped like
 * GetSchemaReplaceAssoDocument through ValidateDataReplaceAssoDocument and calls Replace. It then
 * feeds a one-row dataset shaped by GetSchemaUpdateAssoDocumentWithLatest to
 * UpdateAssoDocumentWithLatest, or builds an origin dataset for ManageFileOrigin. Each method
 * passes the instance's moBaton to the helpers it creates and brackets its work with Start and End
 * diagnosis calls; all but the two schema builders catch exceptions and report problems as moBaton
 * messages plus a return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "GetDetailsFromFile"

        /// <summary>
        /// Fills oDsResult with the template rows for TEMPLATE_ID and returns SUCCESS; on any
        /// failure it returns FAILURE with any reason in moBaton.Messages, and oDsResult may
        /// already hold the query result. The file comes from the vault when FILE_ID is positive;
        /// otherwise it comes from TEMP_FILE_URL, whose file name is looked up in the temp folder.
        /// </summary>
        public CEnumerator.ReturnCode GetDetailsFromFile(DataSet oDsInput, ref DataSet oDsResult)
        {
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CFileManager oFileManager = null;
            List<string> sParmList = null;
            List<SQL> lstSQL = null;

            CEnumerator.ReturnCode rc_GetDetailsFromFile = CEnumerator.ReturnCode.FAILURE;
            List<string> sErrorList = null;
            // nTemplateId and nFileId start at -1, so when INPUT_MAIN has no row the file id test
            // below fails and -1 is passed to the template query.
            int nTemplateId = -1;
            DataSet oDsTemp = null;
            int nFileId = -1;
            string sTempFileUrl = string.Empty;
            string sTempLoc = string.Empty;
            string sTempDestLoc = string.Empty;
            string sFileName = string.Empty;
            try
            {
                // A switch on 1 with a single case lets any break jump straight past the remaining
                // steps to the finally block, returning the FAILURE set above; only the last step
                // sets SUCCESS.
                switch (1)
                {
                    case 1:
                        oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                        // Input that fails ValidateDataGetDetailsFromFile ends here with FAILURE.
                        if (ValidateDataGetDetailsFromFile(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                            break;

                        oDBManager = new CDBManager(ref moBaton);

                        // Values are read only when INPUT_MAIN has a row. A blank or non-numeric
                        // id makes TryParse store 0, so both an unparsable FILE_ID and an absent
                        // row leave nFileId at or below 0, which selects the temp-file route
                        // below.
                        if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out nTemplateId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out nFileId);
                            sTempFileUrl = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"].ToString();
                            sFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                        }

                        if (nFileId > 0)
                        {
                            // A stored file takes its name from FILE_INDEX.ORIGINAL_F_NAME,
                            // replacing FILE_NAME from the input, so every extension check below
                            // follows the stored name.
                            CSQLManager.MakeParm(ref oDsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes._NUMBER, nFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            oDBManager.GetFieldValue<string>("FILE_INDEX", "ORIGINAL_F_NAME", ref sFileName, oDsTemp);

                            // A name that is empty or only whitespace ends the call with FAILURE.
                            if (string.IsNullOrEmpty(sFileName) || sFileName.Trim().Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 114, null));
                                break;
                            }
                        }

                        lstSQL = new List<SQL>();
                        sParmList = new List<string>();

                        // Both queries take the template id as their only parameter. Only a .pdf
                        // name, compared upper-cased, picks query 389; any other extension or an
                        // empty name picks 296. For example, plan.Pdf selects 389 and plan.dwg
                        // selects 296.
                        sParmList.Add(nTemplateId.ToString());
                        if (sFileName.Length > 0 && Path.GetExtension(sFileName).ToUpper() == ".PDF")
                        {
                            lstSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 389, sParmList) });
                        }
                        else
                        {
                            lstSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 296, sParmList) });
                        }

                        // oDsResult is replaced by the query result here, so the caller sees it
                        // even if a later step fails.
                        oDsResult = oDBManager.GetData(lstSQL, false);
                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                        {
                            var dtResult = oDsResult.Tables[0];
                            // Ensures the first table has a string VALUE column before the dataset
                            // is handed to a file reader.
                            if (!dtResult.Columns.Contains("VALUE"))
                            {
                                dtResult.Columns.Add("VALUE", typeof(string));
                            }

                            oFileManager = new CFileManager(ref moBaton);

                            // All staging happens in this temp folder; the reader sees only
                            // sTempDestLoc, which is named after the real file so its extension
                            // drives the reader choice.
                            sTempLoc = oFileManager.GetTempFilePath();


                            if (nFileId > 0)
                            {
                                sTempDestLoc = Path.Combine(sTempLoc, Path.GetFileName(sFileName));
                                // CopyFromVault updates sTempFileUrl by reference; that file name
                                // is then taken from the temp folder and copied to the real name,
                                // overwriting an earlier copy. For example, with temp folder T, a
                                // returned name a1b2.tmp and a file plan.dwg, T/a1b2.tmp is copied
                                // to T/plan.dwg.
                                if (CopyFromVault(nFileId, moBaton.iServerId, ref sTempFileUrl) == CEnumerator.ReturnCode.SUCCESS)
                                {
                                    File.Copy(Path.Combine(sTempLoc, Path.GetFileName(sTempFileUrl)), sTempDestLoc, true);
                                    try
                                    {
                                        // The intermediate copy is removed; a failed delete is
                                        // swallowed so it cannot end the call, and only the copy
                                        // under the real name is read.
                                        File.Delete(Path.Combine(sTempLoc, Path.GetFileName(sTempFileUrl)));
                                    }
                                    catch
                                    {
                                    }

                                }
                                else
                                {
                                    // A failed vault copy ends the call with FAILURE; this method
                                    // adds no message for it.
                                    break;
                                }
                            }
                            else
                            {
                                // Without a file id, TEMP_FILE_URL must be non-blank, and its file
                                // name must already exist in the temp folder.
                                if (sTempFileUrl.Trim().Length > 0)
                                {
                                    sTempDestLoc = Path.Combine(sTempLoc, Path.GetFileName(sFileName));
                                    // The copy is skipped when the temporary file already has the
                                    // real name, since source and destination would be the same
                                    // path.
                                    if (Path.GetFileName(sTempFileUrl) != Path.GetFileName(sFileName))
                                    {
                                        File.Copy(Path.Combine(sTempLoc, Path.GetFileName(sTempFileUrl)), sTempDestLoc, true);
                                    }
                                }
                                else
                                {
                                    // Neither a file id nor a temporary file was given, so there
                                    // is nothing to read.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 254, null));
                                    break;
                                }
                            }

                            // Extensions are compared upper-cased, so .Docx and .DOCX are treated
                            // alike. A reader result other than 1 ends with FAILURE. Any other
                            // extension, such as .txt, reads nothing and still returns SUCCESS
                            // with the query rows alone.
                            string sExtension = Path.GetExtension(sTempDestLoc);

                            if (sExtension.ToUpper().Equals(".DWG"))
                            {
                                if (oFileManager.ReadFromAutocad(sTempDestLoc, ref oDsResult) != 1)
                                    break;
                            }
                            else if (sExtension.ToUpper().Equals(".DOCX") || sExtension.ToUpper().Equals(".DOTX"))
                            {
                                if (oFileManager.ReadFromWord(sTempDestLoc, ref oDsResult) != 1)
                                    break;
                            }
                            else if (sExtension.ToUpper().Equals(".XLS") || sExtension.ToUpper().Equals(".XLSM") || sExtension.ToUpper().Equals(".XLSX"))
                            {
                                if (oFileManager.ReadFromExcel(sTempDestLoc, ref oDsResult) != 1)
                                    break;
                            }
                            else if (sExtension.ToUpper().Equals(".PDF"))
                            {
                                if (oFileManager.ReadFromPDF(sTempDestLoc, ref oDsResult) != 1)
                                    break;
                            }

                            // These columns are dropped from the first table, whichever step put
                            // them there, so the caller never receives them.
                            if (oDsResult.Tables[0].Columns.Contains("LOCATION"))
                            {
                                oDsResult.Tables[0].Columns.Remove("LOCATION");
                            }
                            if (oDsResult.Tables[0].Columns.Contains("CONTAINER"))
                            {
                                oDsResult.Tables[0].Columns.Remove("CONTAINER");
                            }
                            if (oDsResult.Tables[0].Columns.Contains("BOOKMARK_MSG"))
                            {
                                oDsResult.Tables[0].Columns.Remove("BOOKMARK_MSG");
                            }
                        }
                        else
                        {
                            // No template rows means nothing to fill, so the call fails with a
                            // message; oDsResult still holds whatever the query returned.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 252, null));
                            break;
                        }

                        rc_GetDetailsFromFile = CEnumerator.ReturnCode.SUCCESS;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the file copies or readers, becomes a message
                // carrying its text, and FAILURE is returned.
                sErrorList = new List<string>();
                sErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, sErrorList));
            }
            finally
            {
                // Runs after every break and exception, so the End diagnosis always follows the
                // Start one.
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLog = null;
                oDBManager = null;
                oFileManager = null;
                sParmList = null;
                lstSQL = null;
                oDsTemp = null;
            }

            return rc_GetDetailsFromFile;
        }

        #endregion "GetDetailsFromFile"


        #region "ReplaceAssoDocument"

        /// <summary>
        /// Builds the input schema that callers of ReplaceAssoDocument fill: INPUT_MAIN keyed on
        /// PROCESS_ID, plus INPUT_FILE_ORIGIN_ADD listing extra origins per file. There is no
        /// catch, so an exception here reaches the caller after the finally block logs End.
        /// </summary>
        public DataSet GetSchemaReplaceAssoDocument()
        {
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet Ds = null;
            DataTable Dt = null;
            try
            {
                switch (1)
                {
                    case 1:
                        oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                        oTools = new CTools(ref moBaton);

                        Dt = new DataTable();
                        Ds = new DataSet();

                        #region "INPUT_MAIN"

                        // The 25 columns named here appear in the same order in the INPUT_MAIN
                        // list checked by ValidateDataReplaceAssoDocument, so a column added here
                        // has to be added there too.
                        Dt.TableName = "INPUT_MAIN";

                        oTools.AddInputDataColumn(ref Dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, true);
                        oTools.AddInputDataColumn(ref Dt, "FILE_ID", CEnumerator.DBManager.DataTypes._NUMBER, false, false);
                        oTools.AddInputDataColumn(ref Dt, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes._STRING, true, false);
                        oTools.AddInputDataColumn(ref Dt, "TEMP_FILE_URL", CEnumerator.DBManager.DataTypes._STRING, true, false);
                        oTools.AddInputDataColumn(ref Dt, "COMMENTS", CEnumerator.DBManager.DataTypes._STRING, true, false);
                        oTools.AddInputDataColumn(ref Dt, "SOURCE_LOCATION", CEnumerator.DBManager.DataTypes._STRING, true, false);//'project location
                        oTools.AddInputDataColumn(ref Dt, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes._STRING, false, false);
                        oTools.AddInputDataColumn(ref Dt, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes._DATETIME, true, false);
                        oTools.AddInputDataColumn(ref Dt, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "FILE_TYPE", CEnumerator.DBManager.DataTypes._STRING, false, false);
                        oTools.AddInputDataColumn(ref Dt, "IS_ENCRYPTED", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "NEW_FILE_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "MANAGE_PRESERVED_FILE", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "LCS_CODE", CEnumerator.DBManager.DataTypes._STRING, true, false);

                        oTools.AddInputDataColumn(ref Dt, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        oTools.AddInputDataColumn(ref Dt, "PARENT_IDOC_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ASSO_IDOC_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ASSO_TYPE", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        oTools.AddInputDataColumn(ref Dt, "REV_NO_VALUE", CEnumerator.DBManager.DataTypes._STRING, true, false);
                        oTools.AddInputDataColumn(ref Dt, "REV_REQUIRED", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        oTools.AddInputDataColumn(ref Dt, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes._NUMBER, false, false, "0");
                        oTools.AddInputDataColumn(ref Dt, "SHARE_TYPE", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        Ds.Tables.Add(Dt);

                        // The primary key makes the DataTable reject a second INPUT_MAIN row with
                        // the same PROCESS_ID.
                        Ds.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { Ds.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                        #endregion "INPUT_MAIN"

                        Dt = null;

                        #region "INPUT_FILE_ORIGIN_ADD"

                        Dt = new DataTable();
                        // This table has no key, so several origin rows may share a PROCESS_ID and
                        // FILE_ID.
                        Dt.TableName = "INPUT_FILE_ORIGIN_ADD";

                        oTools.AddInputDataColumn(ref Dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "FILE_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ORIGIN_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        Ds.Tables.Add(Dt);

                        #endregion "INPUT_FILE_ORIGIN_ADD"
                        break;
                }
            }
            finally
            {
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLog = null;
                oTools = null;
                Dt = null;
            }

            return Ds;
        }

        #region "ValidateDataReplaceAssoDocument"

        /// <summary>
        /// Checks both input tables with ValidateInputDataTable and returns SUCCESS only if both
        /// pass; the table names and column lists here must match GetSchemaReplaceAssoDocument.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReplaceAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rc_ValidateDataReplaceAssoDocument = CEnumerator.ReturnCode.FAILURE;
            string strTableName = string.Empty;
            //COLUMNLIST
            string strColumnList = string.Empty;
            string strRequiredColumns = string.Empty;
            List<CMessage> ErrorList = null;
            List<string> sParmList = null;
            bool blnMainTableResult = false;
            bool blnTranTableResult = false;
            try
            {
                switch (1)
                {
                    case 1:
                        oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                        CTools oTools = new CTools(ref moBaton);

                        ErrorList = new List<CMessage>();

                        // A null dataset adds a message and returns FAILURE; a dataset without
                        // tables does the same with a DOCUMENT_LIBRARY message.
                        if (oDsInput != null)
                        {
                            if (oDsInput.Tables.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_LIBRARY, 36, null));
                                break;
                            }

                            CTools objToolsValidation = new CTools(ref moBaton);

                            #region "INPUT_MAIN"

                            strTableName = "INPUT_MAIN";
                            strColumnList = "PROCESS_ID,FILE_ID,REV_NO_INDEX,USER_REV_NO_INDEX,USER_REV_NO_VALUE,TEMP_FILE_URL,COMMENTS,SOURCE_LOCATION,FILE_COMPOSITION,ORIGINAL_F_NAME,FILE_LAST_MODIFIED_ON,IS_PUBLISHED,FILE_TYPE,IS_ENCRYPTED,NEW_FILE_ID,MANAGE_PRESERVED_FILE,LCS_CODE,USER_REV_SERIES_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE,REV_NO_VALUE,REV_REQUIRED,USER_REV_NO_STATUS,SHARE_TYPE";
                            // Seven INPUT_MAIN columns are required, among them FILE_ID,
                            // TEMP_FILE_URL, ORIGINAL_F_NAME and the association ids and type.
                            strRequiredColumns = "PROCESS_ID,FILE_ID,TEMP_FILE_URL,ORIGINAL_F_NAME,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE";

                            blnMainTableResult = objToolsValidation.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref ErrorList, ref oDsInput, strTableName, strColumnList, strRequiredColumns);

                            #endregion "INPUT_MAIN"

                            #region "INPUT_FILE_ORIGIN_ADD"
                            strTableName = "INPUT_FILE_ORIGIN_ADD";

                            strColumnList = "PROCESS_ID,FILE_ID,ORIGIN_ID";

                            // Origin rows are optional. When the table is absent or empty the
                            // required list is blank; when it has rows, each row needs PROCESS_ID,
                            // FILE_ID and ORIGIN_ID.
                            if (oDsInput.Tables.Contains("INPUT_FILE_ORIGIN_ADD") && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                            {
                                strRequiredColumns = "PROCESS_ID,FILE_ID,ORIGIN_ID";
                            }
                            else
                            {
                                strRequiredColumns = string.Empty;
                            }

                            // Both tables are checked even if INPUT_MAIN failed, so errors for
                            // both are gathered in ErrorList in one pass.
                            blnTranTableResult = objToolsValidation.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref ErrorList, ref oDsInput, strTableName, strColumnList, strRequiredColumns);
                            #endregion "INPUT_FILE_ORIGIN_ADD"

                            #region "Common"
                            // SUCCESS needs both results true; either failing leaves FAILURE.
                            if (blnMainTableResult == true)
                            {
                                if (blnTranTableResult == true)
                                    rc_ValidateDataReplaceAssoDocument = CEnumerator.ReturnCode.SUCCESS;
                            }
                            #endregion "Common"
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2, null));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                sParmList = new List<string>();
                sParmList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, sParmList));
            }
            finally
            {
                // Collected validation errors move to moBaton.Messages here, so they are reported
                // even when an exception stopped the checks midway.
                if (ErrorList != null && ErrorList.Count > 0)
                {
                    moBaton.Messages.AddRange(ErrorList);
                }

                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sParmList = null;
                ErrorList = null;
                oLog = null;
            }

            return rc_ValidateDataReplaceAssoDocument;
        }

        #endregion "ValidateDataReplaceAssoDocument"

        /// <summary>
        /// Validates the input, replaces the document through Replace, then acts on ASSO_TYPE.
        /// DUPLICATE updates the association with the latest version, INPUT and INTERNAL_EXTERNAL
        /// record origins for the new file, and any other type finishes after Replace. SUCCESS is
        /// returned only when every step taken succeeds.
        /// </summary>
        public CEnumerator.ReturnCode ReplaceAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode rc_ReplaceAssoDocument = CEnumerator.ReturnCode.FAILURE;
            List<string> ErrorList = null;
            DataRow dr_InputMain = null;
            DataSet Ds = null;
            int nAssoType = -1;
            DataSet Ds_Origin = null;
            DataRow dr_Origin = null;
            int nOriginID = -1;
            int nFileID = -1;
            DataRow[] drr_Origin = null;
            int nProcessId = -1;
            DataSet Ds_Parm = null;

            int nSharingType = -1;
            DataSet Ds_WPSettings = null;
            // Public is the fallback sharing type for comments and markups when the settings query
            // returns no row or a zero.
            int nCommentSharingType = Convert.ToInt32(CEnumerator.DocumentSharing.Public);
            int nMarkupSharingType = Convert.ToInt32(CEnumerator.DocumentSharing.Public);

            try
            {
                switch (1)
                {
                    case 1:
                        oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                        #region "Validation"

                        // This throw is caught by the method's own catch, which records the
                        // message and returns FAILURE, so the exception never reaches the caller.
                        if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2, null));
                        }

                        if (ValidateDataReplaceAssoDocument(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                        {
                            break;
                        }
                        #endregion "Validation"

                        oDBManager = new CDBManager(ref moBaton);

                        // A failed Replace returns FAILURE without a message from this method, and
                        // nothing below runs.
                        if (Replace(oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"].ToString(), out nAssoType);

                            if (nAssoType == (int)CEnumerator.AssociatedDocType.DUPLICATE)
                            {
                                // UpdateAssoDocumentWithLatest receives a one-row dataset built
                                // from its own schema. An extra IS_AUTO_PROCESS column is set to
                                // 1, and the parent id, associated id and type are copied from the
                                // input.
                                Ds = GetSchemaUpdateAssoDocumentWithLatest();
                                if (Ds != null)
                                {
                                    if (!Ds.Tables["INPUT_MAIN"].Columns.Contains("IS_AUTO_PROCESS"))
                                    {
                                        Ds.Tables["INPUT_MAIN"].Columns.Add("IS_AUTO_PROCESS", typeof(int));
                                    }
                                }

                                dr_InputMain = Ds.Tables["INPUT_MAIN"].NewRow();
                                dr_InputMain["PROCESS_ID"] = 1;
                                dr_InputMain["PARENT_IDOC_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_IDOC_ID"];
                                dr_InputMain["ASSO_IDOC_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_IDOC_ID"];
                                dr_InputMain["ASSO_TYPE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"];
                                dr_InputMain["IS_AUTO_PROCESS"] = 1;
                                Ds.Tables["INPUT_MAIN"].Rows.Add(dr_InputMain);

                                if (UpdateAssoDocumentWithLatest(Ds) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    break;
                                }
                            }

                            if (nAssoType == (int)CEnumerator.AssociatedDocType.INPUT || nAssoType == (int)CEnumerator.AssociatedDocType.INTERNAL_EXTERNAL)
                            {
                                // SHARE_TYPE and NEW_FILE_ID come from the input; a blank or
                                // non-numeric value parses to 0.
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString(), out nSharingType);

                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"].ToString(), out nFileID);
                                // Only the Default sharing type is resolved from the settings
                                // query; any other value is used as given.
                                if (nSharingType == (int)CEnumerator.DocumentSharing.Default)
                                {
                                    Ds_WPSettings = new DataSet();
                                    Ds_WPSettings = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 345));
                                    if (Ds_WPSettings != null && Ds_WPSettings.Tables.Count > 0 && Ds_WPSettings.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(Ds_WPSettings.Tables[0].Rows[0]["COMMENT_SHARING_TYPE"].ToString(), out nCommentSharingType);
                                        int.TryParse(Ds_WPSettings.Tables[0].Rows[0]["MARKUP_SHARING_TYPE"].ToString(), out nMarkupSharingType);


                                        // A zero setting, which an unparsable column also
                                        // produces, falls back to Public.
                                        if (nMarkupSharingType == 0)
                                            nMarkupSharingType = Convert.ToInt32(CEnumerator.DocumentSharing.Public);
                                        if (nCommentSharingType == 0)
                                            nCommentSharingType = Convert.ToInt32(CEnumerator.DocumentSharing.Public);
                                    }

                                    // INPUT documents take the markup sharing type and
                                    // INTERNAL_EXTERNAL ones take the comment type. For example, a
                                    // zero comment setting and a nonzero markup value m give an
                                    // INPUT document m and an INTERNAL_EXTERNAL document Public.
                                    if (nAssoType == (int)CEnumerator.AssociatedDocType.INPUT)
                                        nSharingType = nMarkupSharingType == 0 ? Convert.ToInt32(CEnumerator.DocumentSharing.Public) : nMarkupSharingType;
                                    else
                                        nSharingType = nCommentSharingType == 0 ? Convert.ToInt32(CEnumerator.DocumentSharing.Public) : nCommentSharingType;
                                }

                                Ds_Parm = new DataSet();
                                CSQLManager.MakeParm(ref Ds_Parm, "USER_ID", CEnumerator.DBManager.DataTypes._NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                // nProcessId receives the current user's ORIGIN_ID from USER_MSTR,
                                // looked up by moBaton.iUserId; it holds -1 before the lookup.
                                oDBManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref nProcessId, Ds_Parm);
                                Ds_Origin = new DataSet();
                                Ds_Origin = GetSchemaManageFileOrigin();

                                // The new file, not the replaced one, gets the origins: INPUT_MAIN
                                // holds NEW_FILE_ID, and the first origin row is the current
                                // user's origin.
                                dr_Origin = Ds_Origin.Tables["INPUT_MAIN"].NewRow();
                                dr_Origin["PROCESS_ID"] = 1;
                                dr_Origin["FILE_ID"] = nFileID;
                                Ds_Origin.Tables["INPUT_MAIN"].Rows.Add(dr_Origin);

                                dr_Origin = Ds_Origin.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                dr_Origin["PROCESS_ID"] = 1;
                                dr_Origin["ORIGIN_ID"] = nProcessId;
                                dr_Origin["SHARE_TYPE"] = nSharingType;
                                Ds_Origin.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(dr_Origin);

                                // The table indexer yields null for a missing table, so an absent
                                // origin table skips this step. Origins given for the replaced
                                // file, selected by the old FILE_ID, carry over to the new file
                                // with the same sharing type. For example, FILE_ID 10, NEW_FILE_ID
                                // 25 and origin rows (10, 3) and (10, 7) give file 25 the user's
                                // origin plus 3 and 7.
                                if (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                                {
                                    drr_Origin = oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Select("FILE_ID=" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString());
                                    foreach (DataRow drr in drr_Origin)
                                    {
                                        // An unparsable ORIGIN_ID is added as 0.
                                        int.TryParse(drr["ORIGIN_ID"].ToString(), out nOriginID);

                                        dr_Origin = Ds_Origin.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                        dr_Origin["PROCESS_ID"] = 1;
                                        dr_Origin["ORIGIN_ID"] = nOriginID;
                                        dr_Origin["SHARE_TYPE"] = nSharingType;
                                        Ds_Origin.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(dr_Origin);
                                    }
                                }

                                // A failed ManageFileOrigin returns FAILURE even though Replace
                                // has already succeeded.
                                if (ManageFileOrigin(Ds_Origin) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    break;
                                }
                            }
                            rc_ReplaceAssoDocument = CEnumerator.ReturnCode.SUCCESS;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the input check thrown above, become a message with their
                // text, and the return stays FAILURE.
                ErrorList = new List<string>();
                ErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, ErrorList));
            }
            finally
            {
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLog = null;
                oDBManager = null;
                ErrorList = null;
                dr_InputMain = null;
                Ds = null;

                Ds_Origin = null;
                Ds_Parm = null;
                dr_Origin = null;
                drr_Origin = null;
                Ds_WPSettings = null;
            }

            return rc_ReplaceAssoDocument;
        }

        /// <summary>
        /// Builds the one-table input schema for UpdateAssoDocumentWithLatest, keyed on PROCESS_ID;
        /// ReplaceAssoDocument adds IS_AUTO_PROCESS to it before use. There is no catch, so
        /// exceptions reach the caller after the End diagnosis.
        /// </summary>
        public DataSet GetSchemaUpdateAssoDocumentWithLatest()
        {
            CDiagnostics oLog = new CDiagnostics(ref moBaton);
            DataSet Ds = new DataSet();
            DataTable Dt = null;
            try
            {
                switch (1)
                {
                    case 1:
                        oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                        CTools oTools = new CTools(ref moBaton);

                        Dt = new DataTable();
                        Dt.TableName = "INPUT_MAIN";

                        oTools.AddInputDataColumn(ref Dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, true);
                        oTools.AddInputDataColumn(ref Dt, "PARENT_IDOC_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ASSO_IDOC_ID", CEnumerator.DBManager.DataTypes._NUMBER, true, false);
                        oTools.AddInputDataColumn(ref Dt, "ASSO_TYPE", CEnumerator.DBManager.DataTypes._NUMBER, true, false);

                        Ds.Tables.Add(Dt);

                        Ds.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { Ds.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                        break;
                }
            }
            finally
            {
                oLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLog = null;
                Dt = null;
            }

            return Ds;
        }

        #endregion "ReplaceAssoDocument"

    }
}
