/*
 * Runs document operations that share the baton moBaton: copying a stored file into a new vault
 * entry, deleting a document's current version, loading revision series tables, checking an
 * incoming file name for duplicates, deciding whether linking is allowed for a file type, and
 * building the input schema for a PDF comparison. Each method builds its SQL through CSQLManager
 * from a module, a statement key and positional string parameters, then runs it through a
 * CDBManager created for that call. The four methods that return a ReturnCode start from Exception
 * and switch to Success only at the end of the main path. An early return therefore reports
 * Exception, or Failure in GetDocumentRevisionSeries, and the reason goes into moBaton.Messages.
 * Every method logs a diagnostic Enter at the start and an Exit in its finally block, so the two
 * pair up on every path.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_DataContract;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// Class to handle all document specific operations
    /// </summary>
    public partial class CDocument
    {
        #region  public methods

        #region CopyVaultToVault
        /// <summary>
        /// This function is used to copy file on Vault to Vault.
        /// </summary>
        /// <param name="iSourceFileId"></param>
        /// <param name="iTargetServerId"></param>
        /// <param name="iTargetFileId"></param>
        /// <param name="eDocType"></param>
        /// <param name="sWrenchDrivePath"></param>
        /// <param name="bGenerateFileId"></param>
        /// <param name="eFileOperation"></param>
        public CEnumerator.ReturnCode CopyVaultToVault(int iSourceFileId, int iTargetServerId, ref int iTargetFileId,
            CEnumerator.Document.DocumentType eDocType, string sWrenchDrivePath = "", bool bGenerateFileId = true,
            CEnumerator.Document.FileOperation eFileOperation = CEnumerator.Document.FileOperation.Copy)
        {
            //Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CFileManager oFileManager = new CFileManager(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            DataSet oDataSet = new DataSet();
            List<string> lParms = null;
            List<string> lTables = new List<string>();
            List<string> lSql = new List<string>();
            string sTempPath = string.Empty;
            string sOutFilePath = string.Empty;
            string sOriginalFileName = string.Empty;
            string sDestPath = string.Empty;
            int iIsEncrypted = -1;
            DataSet oSetClause = null;
            string sSetStatement = string.Empty;
            // lDBNullDecimal receives GPS_LONGITUDE and lGpsLocation receives GPS_LATITUDE below.
            // ManageFile takes them in the order latitude, then longitude.
            Decimal lDBNullDecimal = 0;
            Decimal lGpsLocation = 0;
            float lAltitude = 0;
            string sGpsAddress = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                // Check the mandatory parameters.
                if (iSourceFileId < 1)
                {
                    // A missing source id adds common message 2 and returns Exception without
                    // throwing. Nothing has been copied at this point.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                    return eReturnCode;
                }
                if (iSourceFileId < 1 || iTargetServerId < 1)
                {
                    // A target server id below 1 throws. The catch below turns this into common
                    // message 1 carrying the text, and the method still returns Exception.
                    throw new Wrench_Shared.NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                }

                // The source file is first copied out of the vault into a temporary location, and
                // its path comes back in sTempPath. That path is the file ManageFile stores later,
                // so this step must come before ManageFile.
                if (CopyFromVault(iSourceFileId, iTargetServerId, ref sTempPath, null, eFileOperation) !=
                    CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                #region Get the CIN Driven details
                lTables = new List<string>();
                lTables.Add(iSourceFileId.ToString());
                // Reads the source document's doc master row by id. The column list names every
                // field that the following lines read by name, so a column used below must also
                // appear in this list.
                oDataSet = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                    CEnumeratorBase.DocumentSQL.GET_F_NAME_FROM_DOC_MASTER ,lTables),"ORIGINAL_F_NAME, SOURCE_LOCATION, IS_ENCRYPTED" + ",CIN_COMMENT"+",GPS_LATITUDE"+",GPS_LONGITUDE"+ ",GPS_ALTITUDE"+",GPS_LOCATION"));
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    // With no row for the source id, common message 261 is added and Exception is
                    // returned. The temporary copy from CopyFromVault has already been made by
                    // then.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 261));
                    return eReturnCode;
                }
                #endregion Get the CIN Driven details

                #region Prepare the Original F name, Destination path, Is Encrypted
                // Prepare the Original F name, Destination path, Is Encrypted
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // Get Document Name
                    sOriginalFileName = oDataSet.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                    
                    // Get the Source Location Path
                    sDestPath = oDataSet.Tables[0].Rows[0]["SOURCE_LOCATION"].ToString();
                    
                    // int.TryParse writes 0 when it fails. An empty or DBNull IS_ENCRYPTED, whose
                    // ToString is an empty string, therefore turns the initial -1 into 0 before
                    // ManageFile sees it. The same holds for the GPS values, which fall to 0.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
                    decimal.TryParse(oDataSet.Tables[0].Rows[0]["GPS_LATITUDE"].ToString(), out lGpsLocation);
                    decimal.TryParse(oDataSet.Tables[0].Rows[0]["GPS_LONGITUDE"].ToString(), out lDBNullDecimal);
                    float.TryParse(oDataSet.Tables[0].Rows[0]["GPS_ALTITUDE"].ToString(), out lAltitude);
                    // A DBNull GPS_LOCATION leaves sGpsAddress null rather than an empty string.
                    // ManageFile can then tell a missing address from a blank one.
                    if (oDataSet.Tables[0].Rows[0]["GPS_LOCATION"] == null || oDataSet.Tables[0].Rows[0]["GPS_LOCATION"] == DBNull.Value)
                    {
                        sGpsAddress = null;
                    }
                    else
                    {
                        sGpsAddress = oDataSet.Tables[0].Rows[0]["GPS_LOCATION"].ToString();
                    }


                #endregion Prepare the Original F name, Destination path, Is Encrypted
                }
                #region Generate the File Id if required
                // Generate the file id if required
                if (bGenerateFileId == true)
                {
                    // With bGenerateFileId true, CreateFileInfo fills iTargetFileId with a new id
                    // for eDocType on the target server. With false, the caller's iTargetFileId is
                    // used as given for the update and for ManageFile, so it must already be
                    // valid.
                    if (CreateFileInfo(eDocType, ref iTargetFileId, iTargetServerId) !=
                        CEnumerator.ReturnCode.Success)
                    {
                        return eReturnCode;
                    }
                }
                #endregion Generate the File Id if required
                #region Set Clause

                // oSetClause is reset to null so that MakeParm starts a fresh parameter set
                // holding only the source CIN_COMMENT as a string.
                oSetClause = null;
                CSQLManager.MakeParm(ref oSetClause, "CIN_COMMENT", CEnumerator.DBManager.DataTypes.STRING,
                    oDataSet.Tables[0].Rows[0]["CIN_COMMENT"].ToString(),
                    CEnumerator.DBManager.DBOperators.IN_VALUES);
                // GetSetStatement turns that parameter set into the SET text, and it also receives
                // the client time zone from the baton.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oSetClause);
                #endregion Set Clause
                #region Update the doc master table with the CIN comment
                // UPDATE_DOC_MASTER_WITH_CIN takes the set statement first and the target file id
                // second, so the order of this list matters.
                lTables = new List<string>();
                lTables.Add(sSetStatement);
                lTables.Add(iTargetFileId.ToString());
                if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                          CEnumeratorBase.DocumentSQL.UPDATE_DOC_MASTER_WITH_CIN , lTables)) !=
                      CEnumerator.ReturnCode.Success)
                {
                    // A failed update adds document message 26 and returns Exception. The target
                    // id may already have been created by CreateFileInfo at this point.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT,26));
                    return eReturnCode;
                }
                #endregion Update the doc master table with the CIN comment
                #region Manage the File and Update the Source Location
                // Manage the file
                if (ManageFile(iTargetFileId, sOriginalFileName, sTempPath, sDestPath, iIsEncrypted,
                        "", -1, "", "", lGpsLocation, lDBNullDecimal, lAltitude, sGpsAddress
                        , -1, -1) !=
                    CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                #endregion Manage the File and Update the Source Location
                // Success is set only after ManageFile stores the temporary copy. It uses the
                // original file name, source location, encryption flag and GPS values read from
                // the source row, while the empty strings and -1 arguments are passed as fixed
                // values.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception ends here, including the one thrown for a bad target server. It
                // becomes common message 1 with the exception text, and eReturnCode stays
                // Exception.
                lParms = new List<string>();
                lParms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1,
                    lParms));
            }
            finally
            {
                // Exit is logged in finally so that it pairs with Enter on every path, including
                // the early returns above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lParms = null;
                lSql = null;
                oDataSet = null;
            }
            return eReturnCode;
        }
        #endregion CopyVaultToVault

        #region DeleteDocVersion
        /// <summary>
        /// This function is used to Delete Document version
        /// </summary>
        public CEnumerator.ReturnCode DeleteDocVersion(int iDocId)
        {
            //Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            DataSet oDataSet = new DataSet();
            List<string> lParams = null;
            List<string> lSql = new List<string>();
            List<string> lTables = new List<string>();
            int iCurrentVersion = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);

                if (iDocId < 1)
                {
                    // A bad id throws, so the catch reports it as common message 1.
                    // CopyVaultToVault's first check reports the same case as message 2.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                }

                lTables = new List<string>();
                lTables.Add(iDocId.ToString());
                // DELETE_CHECK_VERSION is run for the document, and its first row must carry
                // VERSION_NO, the version to be removed. With no row, common message 275 is added
                // and Exception is returned.
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                    CEnumeratorBase.DocumentSQL.DELETE_CHECK_VERSION, lTables));
                // Execute the select statment
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 275));
                    return eReturnCode;
                }

                // An unparsable VERSION_NO becomes 0. That 0 then goes to the permission check and
                // to both statements below.
                int.TryParse(oDataSet.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iCurrentVersion);

                // Check whether the user may delete this version
                if (!CanUserDoThisOperation(iDocId, moBaton.msLoginName, CEnumerator.Document.Operations.Delete,
                    -1, iCurrentVersion))
                {
                    // CanUserDoThisOperation decides whether moBaton.msLoginName may delete this
                    // version. On refusal this method returns Exception and adds no message of its
                    // own.
                    return eReturnCode;
                }

                // UPDATE_DELETED_VERSION_IN_DOC_MASTER takes the document id and then the current
                // version twice. For example, document 40 at version 3 gives the parameters 40, 3,
                // 3.
                lTables = new List<string>();
                lTables.Add(iDocId.ToString());
                lTables.Add(iCurrentVersion.ToString());
                lTables.Add(iCurrentVersion.ToString());
                lSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                    CEnumeratorBase.DocumentSQL.UPDATE_DELETED_VERSION_IN_DOC_MASTER, lTables));

                // Both statements are queued in lSql and sent in one ExecuteSQL call, with the doc
                // master update first and the version delete second.
                lTables = new List<string>();
                lTables.Add(iDocId.ToString());
                lSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                    CEnumeratorBase.DocumentSQL.DELETE_DOC_MASTER_VERSION, lTables));

                // Only an Exception result from ExecuteSQL ends the method early here. Any other
                // result goes on to Success.
                if (oDBManager.ExecuteSQL(lSql) == CEnumerator.ReturnCode.Exception)
                {
                    eReturnCode = CEnumerator.ReturnCode.Exception;
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                lParams = new List<string>();
                lParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,1, lParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lSql = null;
                lParams = null;
                lTables = null;
                oDataSet = null;
            }
            return eReturnCode;
        }
        #endregion DeleteDocVersion
        #region GetDocumentRevisionSeries

        /// <summary>
        /// Function to Get Document Revision Series Details
        /// </summary>
        public CEnumerator.ReturnCode GetDocumentRevisionSeries(ref DataSet oDsRevisionDetails, 
            List<CEnumerator.Document.DocumentRevisionSeriesDetails> eDocRevisionDetails, int iD = -1)
        {
            //Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            List<string> lParams = null;
            List<string> lSqlRevision = null;
            List<string> lDataTables = null;
            List<string> lExpirationTimes = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                lDataTables = new List<string>();
                lSqlRevision = new List<string>();
                
                // A null or empty request list returns Failure at once. No message is added and
                // oDsRevisionDetails is left unchanged.
                if (eDocRevisionDetails == null || eDocRevisionDetails.Count <= 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failure;
                    return eReturnCode;
                }

                #region Get Standard Revision Series
                // Each requested detail adds one query to lSqlRevision and its table name to
                // lDataTables at the same position. The checks run in a fixed order, so the order
                // of the request list does not change the order of the result tables.
                if (eDocRevisionDetails.Contains(CEnumerator.Document.DocumentRevisionSeriesDetails.StandardRevisionSeriesDtl))
                {
                    lSqlRevision.Add(CSQLManager.GetSQL(CEnumerator.Modules.GLOBALDEFINITION,
                        CEnumeratorBase.GlobalDefintionSQL.GET_REV_SERIES_DTL));
                    lDataTables.Add("REV_SERIES_DTL");
                }
                #endregion Get Standard Revision Series

                #region Get Default Revision Series
                if (eDocRevisionDetails.Contains(CEnumerator.Document.DocumentRevisionSeriesDetails.DefaultRevisionSeriesDtl))
                {
                    lSqlRevision.Add(CSQLManager.GetSQL(CEnumerator.Modules.GLOBALDEFINITION,
                            CEnumeratorBase.GlobalDefintionSQL.GET_DEFAULT_REV_SERIES));
                    lDataTables.Add("DEFAULT_REV_SERIES_DTL");
                }
                #endregion Get Default Revision Series

                #region Get Document Revision Series
                if (eDocRevisionDetails.Contains(CEnumerator.Document.DocumentRevisionSeriesDetails.DocGenealogyRevisionSeriesDtl))
                {
                    lExpirationTimes = new List<string>();
                    // An iD above 0 filters the genealogy rows with "=" on that id. Otherwise "<>"
                    // is used, so an iD of -1 gives the parameters "<>" and "-1".
                    if (iD > 0)
                    {
                        lExpirationTimes.Add("=");
                    }
                    else
                    {
                        lExpirationTimes.Add("<>");
                    }
                    lExpirationTimes.Add(iD.ToString());
                    lSqlRevision.Add(CSQLManager.GetSQL(CEnumerator.Modules.GLOBALDEFINITION,
                        CEnumeratorBase.GlobalDefintionSQL.GET_DOC_GENEALOGY_REV_SERIES, lExpirationTimes));
                    lDataTables.Add("DOC_GENEALOGY_REV_SERIES_DTL");
                }
                #endregion Get Document Revision Series

                #region Get Project Document Revision Series
                if (eDocRevisionDetails.Contains(CEnumerator.Document.DocumentRevisionSeriesDetails.ProjectDocRevisionSeriesDtl))
                {
                    // The project query receives the same operator and id pair as the genealogy
                    // query, built by the same rule.
                    lExpirationTimes = new List<string>();
                    if (iD > 0)
                    {
                        lExpirationTimes.Add("=");
                    }
                    else
                    {
                        lExpirationTimes.Add("<>");
                    }
                    lExpirationTimes.Add(iD.ToString());
                    lSqlRevision.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT,
                        CEnumeratorBase.ProjectSQL.GET_PROJECT_DOC_REV_SERIES, lExpirationTimes));
                    lDataTables.Add("PROJECT_DOC_REV_SERIES_DTL");
                }
                #endregion Get Project Document Revision Series

                if (lSqlRevision.Count < 1)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failure;
                }
                #region Get Revision Series
                // Get the Revision Details
                oDsRevisionDetails = new DataSet();
                // All queries go in a single GetData call. If the result holds fewer tables than
                // queries, global definition message 241 is added and the code held at that moment
                // is returned.
                oDsRevisionDetails = oDBManager.GetData(lSqlRevision);
                if (oDsRevisionDetails == null || oDsRevisionDetails.Tables.Count < lDataTables.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOBALDEFINITION, 241));
                    return eReturnCode;
                }

                // Tables are renamed by position, so the nth result table takes the nth name. For
                // example, requesting Standard and DocGenealogy gives REV_SERIES_DTL followed by
                // DOC_GENEALOGY_REV_SERIES_DTL.
                for (int iTableCount = 0; iTableCount < lDataTables.Count; iTableCount++)
                {
                    oDsRevisionDetails.Tables[iTableCount].TableName = lDataTables[iTableCount];
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
                #endregion Get Revision Series

            }
            catch (Exception exc)
            {
                lParams = new List<string>();
                lParams.Add(exc.Message);
                // Exceptions here are reported under the global definition module as message 1,
                // with the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOBALDEFINITION, 1, lParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lSqlRevision = null;
                lParams = null;
                lDataTables = null;
                lExpirationTimes = null;
            }
            return eReturnCode;
        }
        #endregion GetDocumentRevisionSeries

        #region CheckDuplicateFileName
        /// <summary>
        /// This function checks whether a document with the same file name already exists
        /// for the order or the folder, unless duplicate file names are allowed
        /// </summary>
        /// <param name="oDsInput">Contained the input parameters</param>
        public CEnumerator.ReturnCode CheckDuplicateFileName(ref DataSet oDsInput)
        {
            // Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            DataSet oDataSet = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oData = null;
            DataTable oDataTable = null;
            List<string> lParams = null;
            List<string> lSql = null;
            int iRecordCount = -1;
            int iOrderId = -1;
            int iEnableWrenchDrive = -1;
            int iAllowDuplicate = -1;
            int iTemplateId = -1;
            int iDocId = -1;
            int iGenoKey = -1;
            string sOriginalFileName = string.Empty;
            try
            {
                //Trace into diagnostics, if enabled
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);

                // Check for null input parameters and return
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // A null input, fewer than two tables, a missing INPUT_MAIN or an INPUT_MAIN
                    // with no rows is treated as nothing to check. In each of these cases the
                    // method returns Success.
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    return eReturnCode;
                }

                // A missing PROCESS_DETAILS table is created by CTools and added to the caller's
                // DataSet. The caller therefore sees that table after the call returns.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDataTable = new DataTable();
                    oDataTable = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDataTable);
                }

                // iRecordCount stays -1 unless a duplicate query runs. Only a value above 0 counts
                // as a duplicate.
                iRecordCount = -1;
                
                #region Get the incoming parameters
                // Get the incoming parameters
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(),
                    out iTemplateId);
                // TEMPLATE_ID, WRENCH_DOC_ID, ORDER_ID and GENO_KEY must exist as columns, because
                // indexing a missing column throws and the catch then returns Exception. An empty
                // or unparsable value becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WRENCH_DOC_ID"].ToString(),
                    out iDocId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                    out iOrderId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(),
                    out iGenoKey);
                // ORIGINAL_F_NAME is optional. Without it the name stays empty, the check below is
                // skipped and the method returns Success.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORIGINAL_F_NAME"))
                {
                    sOriginalFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                }
                #endregion Get the incoming parameters
                
                // Check for wrench drive id if doc is created directly from this process
                if (iTemplateId < 1 && iDocId < 1 && sOriginalFileName.Length > 0)
                {
                    #region Get Check Flags
                    // Check 'enas_wrench_drive' and 'allow_duplicate' only if doc is created from the doc process
                    if (iOrderId > 0)
                    {
                        // On the order path, the check runs only when CONFIG_WRENCH_DRIVE has a
                        // row for the order. With no such row, iRecordCount stays -1 and the
                        // result is Success.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER,
                            iOrderId.ToString(), CEnumerator.DBManager.DBOperators.IN_VALUES);
                        // Check the flag for wrench drive from Config Wrench Drive
                        if (oDBManager.GetRowCount("CONFIG_WRENCH_DRIVE", 
                            "ORDER_ID", oDataSet) > 0)
                        {
                            // The filter DataSet is rebuilt before reading
                            // ALLOW_DUPLICATE_FILE_NAME from ORDER_MASTER for the same order. A
                            // failed read adds common message 2 and returns Exception.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER,
                                iOrderId.ToString(), CEnumerator.DBManager.DBOperators.IN_VALUES);
                            if (oDBManager.GetFieldValue<int>("ORDER_MASTER", 
                                "ALLOW_DUPLICATE_FILE_NAME",
                                ref iAllowDuplicate, oDataSet) == CEnumerator.ReturnCode.Exception)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                                return eReturnCode;
                            }

                            // Check for Allow Duplicate
                            if (iAllowDuplicate != 1)
                            {
                                // When duplicates are not allowed, which is any value other than
                                // 1, CheckOrderValidationSp runs with the order id and the file
                                // name. Single quotes in the name are doubled so it stays one SQL
                                // string literal, turning O'Neil.pdf into O''Neil.pdf.
                                oDataSet = new DataSet();
                                lParams = new List<string>();
                                lParams.Add(iOrderId.ToString());
                                lParams.Add(sOriginalFileName.Replace("'", "''"));
                                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                                    CEnumerator.Common.CheckOrderValidationSp, lParams));
                                // If exception occured
                                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                                {
                                    // A missing result adds common message 261 and returns
                                    // Exception, which is kept apart from the duplicate message
                                    // below.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 261));
                                    return eReturnCode;
                                }

                                // ROW_COUNT in the first row is the number of matches. For
                                // example, 2 means two documents on the order already use this
                                // name.
                                int.TryParse(oDataSet.Tables[0].Rows[0]["ROW_COUNT"].ToString(), out iRecordCount);
                            }
                        }
                    }
                    else // Doc process from Folder
                    {
                        // The folder path is chosen when ORDER_ID is 0 or below, and it reads
                        // ENABLE_WRENCH_DRIVE from DP_LEVEL_DOC filtered by GENO_KEY.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER,
                            iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.IN_VALUES);
                        // Check the flag for wrench drive from DP Level Doc
                        if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", 
                            "ENABLE_WRENCH_DRIVE",
                            ref iEnableWrenchDrive, oDataSet) == CEnumerator.ReturnCode.Exception)
                        {
                            // A failed read adds common message 2 and returns Exception. Any
                            // ENABLE_WRENCH_DRIVE other than 1 skips the check and leaves
                            // iRecordCount at -1.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                            return eReturnCode;
                        }
                        // Continue only if wrench drive is enabled
                        if (iEnableWrenchDrive == 1)
                        {
                            // Get Allow duplicate from Config Doc
                            if (oDBManager.GetFieldValue<int>("CONFIG_DOC", 
                                "ALLOW_DUPLICATE_FILE_NAME",
                                ref iAllowDuplicate, null) == CEnumerator.ReturnCode.Exception)
                            {
                                // On this path ALLOW_DUPLICATE_FILE_NAME is read from CONFIG_DOC
                                // with a null filter instead of an id filter.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                                return eReturnCode;
                            }

                            // Check for Allow Duplicate
                            if (iAllowDuplicate != 1)
                            {
                                // CheckDuplicateFileNameSp takes the GENO_KEY and the
                                // quote-doubled name, in the same shape as the order query. Its
                                // ROW_COUNT is read the same way.
                                oDataSet = new DataSet();
                                lParams = new List<string>();
                                lParams.Add(iGenoKey.ToString());
                                lParams.Add(sOriginalFileName.Replace("'", "''"));
                                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                                    CEnumerator.Common.CheckDuplicateFileNameSp, lParams));
                                // If exception occured
                                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 261));
                                    return eReturnCode;
                                }

                                int.TryParse(oDataSet.Tables[0].Rows[0]["ROW_COUNT"].ToString(), out iRecordCount);
                            }    
                        }
                        
                    }
                    
                    // Return if record already exist
                    if (iRecordCount > 0)
                    {
                        // A positive count adds common message 163 with the unescaped file name
                        // and returns Exception. For example, a ROW_COUNT of 1 for report.pdf
                        // stops the caller with report.pdf in the message.
                        lParams = new List<string>();
                        lParams.Add(sOriginalFileName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 163,
                            lParams));
                        return eReturnCode;
                    }
                    #endregion Get Check Flags
                    
                    // Update the return Code
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // As we do not need to check for duplicate records for document attched from template or wrenchDrive from documentversioning screen
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
                
            }            
            catch (Exception exc)
            {
                // Any exception, such as a missing INPUT_MAIN column, becomes common message 1,
                // and the method returns Exception.
                lParams = new List<string>();
                lParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, lParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lSql = null;
                lParams = null;
                oDataSet = null;
                oData = null;
                oTools = null;
                oDataTable = null;
            }
            return eReturnCode;
        }
        #endregion CheckDuplicateFileName

        #region IsFileLinkingEnabled
        /// <summary>
        /// Checks whether linking is allowed for the given file type
        /// </summary>
        /// <param name="iOrderId"></param>
        /// <param name="sFileType"></param>
        public bool IsFileLinkingEnabled(int iOrderId, string sFileType)
        {
            //Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            DataSet oData = null;
            List<string> lParams = null;
            int iRecordCount = -1;
            bool bIsEnabled = false;

            // There is no catch here, so exceptions reach the caller, while finally still logs
            // Exit.
            try
            {
                //Trace into diagnostics, if enabled
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);


                // With an order id, the order-specific file details for the type are tried first.
                // sFileType must not be null, since ToString is called on it.
                if (iOrderId > 0)
                {
                    oData = null;
                    lParams = new List<string>();
                    lParams.Add(iOrderId.ToString());
                    // Single quotes in the file type are doubled so that the value stays one SQL
                    // string literal in the statement.
                    lParams.Add(sFileType.ToString().Replace("'", "''"));

                    oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                             CEnumerator.Common.GetOrderFileDetailsSp, lParams));

                    // When GetOrderFileDetailsSp returns no row, the method falls back to the
                    // ALLOW_LINKING flag in DOC_LINK_TYPES for the extension. This is the same
                    // lookup used when no order id is given.
                    if (oData == null || oData.Tables.Count < 1 || oData.Tables[0].Rows.Count < 1)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "EXTENSION",
                            CEnumerator.DBManager.DataTypes.STRING, sFileType, 
                            CEnumerator.DBManager.DBOperators.IN_VALUES);
                        // Check the allow linking flag
                        if (oDBManager.GetFieldValue<int>("DOC_LINK_TYPES",
                            "ALLOW_LINKING",
                            ref iRecordCount, oDataSet) == CEnumerator.ReturnCode.Exception)
                        {
                            // A failed read adds common message 2 and returns false.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                            return bIsEnabled;
                        }
                    }
                    else
                    {
                        // Otherwise the order row's ALLOW_LINKING is used, and an unparsable value
                        // gives 0.
                        int.TryParse(oData.Tables[0].Rows[0]["ALLOW_LINKING"].ToString(),
                                out iRecordCount);
                    }
                }
                else
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "EXTENSION",
                        CEnumerator.DBManager.DataTypes.STRING, sFileType,
                        CEnumerator.DBManager.DBOperators.IN_VALUES);
                    // Check the allow linking flag
                    if (oDBManager.GetFieldValue<int>("DOC_LINK_TYPES",
                        "ALLOW_LINKING",
                        ref iRecordCount, oDataSet) == CEnumerator.ReturnCode.Exception)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                        return bIsEnabled;
                    }
                }
                // Only an ALLOW_LINKING of exactly 1 enables linking. For example, 0, 2 or an
                // unread -1 all give false.
                if (iRecordCount == 1)
                    bIsEnabled = true;
                else
                    bIsEnabled = false;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lParams = null;
                oDataSet = null;
                oData = null;
            }

            return bIsEnabled;
        }
        #endregion IsFileLinkingEnabled

        #region GetSchemaComparePDF
        /// <summary>
        /// Returns the input schema for comparing two PDF files
        /// </summary>
        public DataSet GetSchemaComparePDF()
        {
            //Local Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oTable = null;
            DataSet oDataSet = new DataSet();
            try
            {
                //Trace into diagnostics, if enabled
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);

                // Builds INPUT_MAIN with three numeric columns: the process id and the two file
                // ids to compare.
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER,
                    false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oTable, "FILE_ID_1", CEnumerator.DBManager.DataTypes.NUMBER,
                    false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oTable, "FILE_ID_2", CEnumerator.DBManager.DataTypes.NUMBER,
                    false, false, null, null, null, false, false);
                oDataSet.Tables.Add(oTable);
                // PROCESS_ID is the primary key, so rows the caller adds must have distinct,
                // non-null process ids.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTable = null;
            }
            // The schema is returned with no rows, and the caller fills it before passing it on.
            return oDataSet;
        }
        #endregion GetSchemaComparePDF
        #endregion
    }
}
