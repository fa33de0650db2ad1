/*
 * Builds input schemas for adding, updating and deleting file associations, and carries out the
 * add and update against the FILE_INFO_ASSO table. AddAssoFile checks the input shape and calls
 * ValidateAddAssoFile. That method first runs the table-level checks in ValidateDataAddAssoFile,
 * then existence checks against the database. Only then does AddAssoFile take a new id from
 * GetNextId and execute the generated statement. UpdateAssoFile validates, then builds a SET
 * clause from the non-null input columns and runs it through a stored SQL template keyed by
 * FILE_ASSO_ID. The add, validate and update methods report problems as messages on
 * moBaton.Messages and a ReturnCode instead of letting exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using System.IO;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "File Association"

        #region "Add Asso File"

        /// <summary>
        /// Returns an empty DataSet holding one INPUT_MAIN table whose columns a caller fills
        /// before calling AddAssoFile. There is no catch block, so an exception from CTools
        /// propagates to the caller, though the finally still records the onExit diagnosis.
        /// </summary>
        public DataSet GetSchemaAddAssoFile()
        {
            // Created before the try so the finally can always pair the onEnter diagnosis with
            // onExit.
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsInput = null;
            DataTable dtInputMain = null;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);

                CTools objTools = new CTools(ref moBaton);
                dtInputMain = new DataTable();
                dsInput = new DataSet();
                dtInputMain.TableName = "INPUT_MAIN";
                // These column names must match the names AddAssoFile and ValidateAddAssoFile read
                // by indexer. A row lacking one of them makes DataRow indexing throw, which those
                // methods turn into a message 1 failure.
                objTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "PARENT_FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "ASSO_FILE_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_INFO", CEnumerator.DBManager.DataTypes.NVarchar, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, true, false);
                dsInput.Tables.Add(dtInputMain);
            }
            finally
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                // Clearing the local does not affect the result, because the table is already held
                // by dsInput.
                dtInputMain = null;
            }
            return dsInput;
        }
        /// <summary>
        /// Schema for UpdateAssoFile, keyed by FILE_ASSO_ID instead of FILE_ID and
        /// PARENT_FILE_ASSO_ID. Only FILE_ASSO_ID, FILE_ASSO_TYPE, ASSO_FILE_ID, FILE_ASSO_INFO and
        /// REMARKS are read by the update.
        /// </summary>
        public DataSet GetSchemaUpdateAssoFile()
        {
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsInput = null;
            DataTable dtInputMain = null;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);

                CTools objTools = new CTools(ref moBaton);
                dtInputMain = new DataTable();
                dsInput = new DataSet();
                dtInputMain.TableName = "INPUT_MAIN";
                objTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "ASSO_FILE_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_INFO", CEnumerator.DBManager.DataTypes.NVarchar, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, true, false);
                dsInput.Tables.Add(dtInputMain);
            }
            finally
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                dtInputMain = null;
            }
            return dsInput;
        }
        /// <summary>
        /// Schema for deleting an association: only the process id and the association id are
        /// requested.
        /// </summary>
        public DataSet GetSchemaDeleteAssoFile()
        {
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsInput = null;
            DataTable dtInputMain = null;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);

                CTools objTools = new CTools(ref moBaton);
                dtInputMain = new DataTable();
                dsInput = new DataSet();
                dtInputMain.TableName = "INPUT_MAIN";
                objTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                objTools.AddInputDataColumn(ref dtInputMain, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                dsInput.Tables.Add(dtInputMain);
            }
            finally
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                dtInputMain = null;
            }
            return dsInput;
        }
        #endregion

        /// <summary>
        /// Add Asso File
        /// </summary>
        public CEnumerator.ReturnCode AddAssoFile(DataSet oDsInput)
        {
            // Failure is the default result, so every early return and the catch path report
            // Failure unless a later line sets something else.
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CTools objTools = null;
            CDBManager objDBManager = null;
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.Failure;
            DataSet dsTemp = null;
            List<string> lstParams = null;
            List<string> lstResults = null;

            string sSQL = string.Empty;
            int FileAssoID = 0;
            int FileAssoType = 0;
            int FileID = 0;
            int AssoFileID = 0;
            int iParentFileAssoId = 0;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);

                // FILE_ID must be present and parse as an int. A DBNull FILE_ID gives an empty
                // string from ToString, so TryParse fails. The exception thrown here is caught
                // below and becomes message 1 carrying its text, with Failure returned.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out FileID))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 2));
                }

                // The validator has already queued its own messages, so this path returns Failure
                // without adding any.
                if (ValidateAddAssoFile(oDsInput) != CEnumerator.ReturnCode.ReadyToUse)
                {
                    return iReturnValue;
                }

                objDBManager = new CDBManager(ref moBaton);
                objTools = new CTools(ref moBaton);
                dsTemp = new DataSet();
                //check if the asso column not exist in response then add a comumn over there
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ASSO_ID"))
                {
                    // Lets the newly allocated id be written back into the caller's row at the
                    // end, since the add schema does not define this column.
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_ASSO_ID", typeof(System.Int32));
                }
                //Add File Association
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"].ToString(), out FileAssoType);
                // Return values are ignored, so a missing or non-numeric value leaves 0. For
                // example, an ASSO_FILE_ID of DBNull becomes "" and then 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_FILE_ID"].ToString(), out AssoFileID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ASSO_ID"].ToString(), out iParentFileAssoId);

                // One id is requested for the FILE_ASSO_ID identifier. If it is not positive, the
                // FILE_ASSO_ID parameter is left out of the statement, and that same non-positive
                // value is later written back to the input row.
                FileAssoID = GetNextId(CEnumerator.Document.Identifiers.FileAssoID, 1);
                if (FileAssoID > 0)
                {
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, FileAssoID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref dsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A parent of 0, including one from a missing or unparsable value, is not sent, so
                // the parent column is left out of the statement.
                if (iParentFileAssoId > 0)
                {
                    CSQLManager.MakeParm(ref dsTemp, "PARENT_FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, iParentFileAssoId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // The association type decides which extra column is stored. ASSO_FILE_ID is sent
                // only for RelatedFile and FILE_ASSO_INFO only for ExternalLink; other types store
                // neither, even when the caller filled them.
                if (FileAssoType == (int)CEnumerator.Document.FileAssociationType.RelatedFile)
                {
                    CSQLManager.MakeParm(ref dsTemp, "ASSO_FILE_ID", CEnumerator.DBManager.DataTypes.Int, AssoFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Int, FileAssoType.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (FileAssoType == (int)CEnumerator.Document.FileAssociationType.ExternalLink)
                {
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_INFO", CEnumerator.DBManager.DataTypes.NVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_INFO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref dsTemp, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The creation time comes from CTools.GetDate at millisecond accuracy, and the
                // creator is the current user id held on moBaton.
                CSQLManager.MakeParm(ref dsTemp, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, objTools.GetDate(CEnumerator.TimeAccuracy.Millisec, false), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                //form sql statement using CSQLManager
                sSQL = CSQLManager.GetSQL("FILE_INFO_ASSO", dsTemp);
                lstResults = new List<string>();
                lstResults.Add(sSQL);
                if (lstResults != null && lstResults.Count > 0)
                {
                    // ExecuteSQL takes a list of statements; here it holds the single statement
                    // built above. On a non-Success result, Failure is returned and the input row
                    // is left without the new id.
                    if (objDBManager.ExecuteSQL(lstResults) != CEnumerator.ReturnCode.Success)
                    {
                        return iReturnValue;
                    }
                    // The caller learns the new association id only through this write-back.
                    // AcceptChanges then marks the input rows as unchanged in the caller's
                    // DataSet.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"] = FileAssoID;
                    oDsInput.AcceptChanges();
                    iReturnValue = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    iReturnValue = CEnumerator.ReturnCode.NoRecordFound;

                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try, including the NucleusException thrown by the input
                // guard, ends up here. Its message becomes the parameter of FileManager message 1
                // at level 1, and the method returns Failure.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 1, lstParams), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
            }
            finally
            {
                // The finally also runs on the early returns after validation and after a failed
                // execution, so onExit is recorded on every path.
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                objTools = null;
                objDBManager = null;
                dsTemp = null;
                lstParams = null;
                lstResults = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Validate Add Asso File
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddAssoFile(DataSet oDsInput)
        {
            // Returns ReadyToUse only when every check passes. Otherwise it returns Failure, with
            // one message queued for each failed check.
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.Failure;
            DataSet dsTemp = null;
            List<string> lstParams = null;
            string sSQL = string.Empty;
            int iFileId = 0;
            bool bIsValid = true;
            int iParentFileAssoId = 0;
            int iFileAssoType = 0;
            int iAssoFileID = 0;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);
                // Stricter than the guard in AddAssoFile: a FILE_ID that parses to 0 is also
                // rejected.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId) || (iFileId == 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 2));
                }

                // Table-level validation runs first. If it fails, the method returns before any
                // database lookup.
                if (ValidateDataAddAssoFile(oDsInput) != CEnumerator.ReturnCode.ReadyToUse)
                {
                    bIsValid = false;
                    return iReturnValue;
                }

                // The checks below do not stop at the first failure. Each one queues its own
                // message and clears bIsValid, so the caller receives all problems at once.
                objDBManager = new CDBManager(ref moBaton);

                //Check Existing Parent File Association
                if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ASSO_ID"].ToString(), out iParentFileAssoId) && iParentFileAssoId > 0
                    && iParentFileAssoId != int.MinValue)
                {
                    dsTemp = new DataSet();
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.Int, iParentFileAssoId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (objDBManager.GetRowCount("FILE_INFO_ASSO", "FILE_ASSO_ID", dsTemp) == 0)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 326));
                    }
                }

                //Check Existing File ID
                if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    dsTemp = new DataSet();
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (objDBManager.GetRowCount("FILE_INDEX", "FILE_ID", dsTemp) == 0)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 316));
                    }
                }

                //Check Valid Association Type
                if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"].ToString(), out iFileAssoType)
                    && !Enum.IsDefined(typeof(CEnumerator.Document.FileAssociationType), iFileAssoType))
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 327));
                }

                //If Related File, Check Existing File Association With Any Associated File
                else if (iFileAssoType == (int)CEnumerator.Document.FileAssociationType.RelatedFile)
                {
                    dsTemp = new DataSet();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_FILE_ID"].ToString(), out iAssoFileID);
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iAssoFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (objDBManager.GetRowCount("FILE_INDEX", "FILE_ID", dsTemp) == 0)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 328));
                    }
                }                
                else if (iFileAssoType == (int)CEnumerator.Document.FileAssociationType.ExternalLink && string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_INFO"].ToString()))
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 329));
                }

                // Reached only if no check above cleared the flag. Otherwise the default Failure
                // is returned with the queued messages.
                if (bIsValid)
                {
                    iReturnValue = CEnumerator.ReturnCode.ReadyToUse;
                }
            }
            catch (Exception ex)
            {
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 1, lstParams), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
            }
            finally
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                objDBManager = null;
                dsTemp = null;
                lstParams = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Respective Validators For Bulk Validations
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAddAssoFile(DataSet oDsInput)
        {
            // Hands the INPUT_MAIN table to CTools.ValidateInputDataTable and maps a true result
            // to ReadyToUse. Messages it produces are collected locally and copied to moBaton in
            // the finally.
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.Failure;
            string sTables = string.Empty;
            string sPKs = string.Empty;
            string sIgnoreColumns = string.Empty;
            List<CMessage> lstMessage = null;
            List<string> lstParams = null;

            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);
                CTools objTools = new CTools(ref moBaton);
                lstMessage = new List<CMessage>();
                if (oDsInput != null)
                {
                    // A DataSet with no tables gets the common message 36 instead of a FileManager
                    // message.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
                        return iReturnValue;
                    }
                    CTools objTools2 = new CTools(ref moBaton);

                    sTables = "INPUT_MAIN";
                    // Both lists are comma-separated column names without spaces, and both name
                    // the same three columns. Keep that format when adding columns.
                    sIgnoreColumns = "PROCESS_ID,FILE_ID,FILE_ASSO_TYPE";
                    sPKs = "PROCESS_ID,FILE_ID,FILE_ASSO_TYPE";
                    // The DataSet is passed by ref together with the message list, so whatever
                    // ValidateInputDataTable collects lands in lstMessage for the finally below.
                    if (objTools2.ValidateInputDataTable(CEnumerator.Modules.FileManager, ref lstMessage, ref oDsInput, sTables, sIgnoreColumns, sPKs))
                    {
                        iReturnValue = CEnumerator.ReturnCode.ReadyToUse;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 2), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
                }
            }
            catch (Exception ex)
            {
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 1, lstParams), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
            }
            finally
            {
                // Copying in the finally means collected validation messages reach moBaton on
                // success, failure and exception paths alike.
                if (lstMessage != null && lstMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessage);
                }
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                lstParams = null;
                lstMessage = null;
                objWrenchDiagnostics = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Update Asso File
        /// </summary>

        public CEnumerator.ReturnCode UpdateAssoFile(DataSet oDsInput)
        {
            // Applies a partial update to one association identified by FILE_ASSO_ID. Only
            // non-null input columns are changed. Success is reported as ReadyToUse rather than
            // Success, so callers must test for that code.
            CDiagnostics objWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.Failure;
            List<string> lstParams = null;
            List<string> lstParamsOfFn = null;
            List<string> lstResults = null;
            DataSet dsTemp = null;
            string sSQL = string.Empty;
            string sUpdate_SQL = string.Empty;
            int AssoFileID = 0;
            int FileAssoType = 0;
            int iFileAssoId = 0;
            try
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onEnter);

                // Unlike the add path, this guard does not check FILE_ID. The association id is
                // read after validation instead.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 2));
                }

                // Any failure from ValidateUpdateAssoFile ends the update before a statement is
                // built.
                if (ValidateUpdateAssoFile(oDsInput) != CEnumerator.ReturnCode.ReadyToUse)
                {
                    return iReturnValue;
                }

                objDBManager = new CDBManager(ref moBaton);
                dsTemp = new DataSet();
                // Parse results are ignored, so an unparsable FILE_ASSO_ID becomes 0 and the
                // update template then receives 0 as the id.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"].ToString(), out FileAssoType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"].ToString(), out iFileAssoId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_FILE_ID"].ToString(), out AssoFileID);

                //Update Asso File
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"] != DBNull.Value && FileAssoType != int.MinValue)
                {
                    CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Int, FileAssoType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_FILE_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsTemp, "ASSO_FILE_ID", CEnumerator.DBManager.DataTypes.Int, AssoFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_INFO"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsTemp, "FILE_ASSO_INFO", CEnumerator.DBManager.DataTypes.NVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_INFO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }


                // REMARKS is updated on its own, independent of the association type.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTemp, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // MakeParm adds one row per column to the first table of dsTemp, so at least one
                // row means something changes. With every optional column DBNull, no SQL runs and
                // NoRecordFound is returned.
                if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                {
                    // Converts the collected parameters into a SET clause, passing the client time
                    // zone held on moBaton. Example: only REMARKS filled gives a clause that
                    // changes just REMARKS.
                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp);
                    lstResults = new List<string>();
                    lstParamsOfFn = new List<string>();
                    lstParamsOfFn.Add(sSQL);
                    lstParamsOfFn.Add(iFileAssoId.ToString());
                    // Template 1049 of the FileManager module receives the SET clause first and
                    // the association id second. Keep this order, because the template's
                    // placeholders follow the list order.
                    lstResults.Add(CSQLManager.GetSQL(CEnumerator.Modules.FileManager, 1049, lstParamsOfFn));
                    // Only an explicit Failure stops here. Any other result from ExecuteSQL falls
                    // through to ReadyToUse.
                    if (objDBManager.ExecuteSQL(lstResults) == CEnumerator.ReturnCode.Failure)
                    {
                        iReturnValue = CEnumerator.ReturnCode.Failure;
                        return iReturnValue;
                    }
                    iReturnValue = CEnumerator.ReturnCode.ReadyToUse;
                }
                else
                {
                    iReturnValue = CEnumerator.ReturnCode.NoRecordFound;
                }
            }
            catch (Exception ex)
            {
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 1, lstParams), MessageLine: -1, MessageColumn: -1, MessageLocation: "", MessageLevel: 1);
            }
            finally
            {
                objWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.onExit);
                objWrenchDiagnostics = null;
                objDBManager = null;
                dsTemp = null;
                lstParams = null;
                lstParamsOfFn = null;
                lstResults = null;
            }
            return iReturnValue;
        }
        #endregion
    }
}
