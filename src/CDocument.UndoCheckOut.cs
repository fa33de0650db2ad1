/*
 * Clears a file's check-out lock without saving changes, checks whether a document or its links
 * may be deleted, and builds the input table the undo operation reads. UndoCheckOutDocument reads
 * FILE_ID from the INPUT_MAIN table that GetSchemaUndoCheckOut describes. It validates, opens a
 * transaction and queues one update for the file and, when the file maps to a document, a second
 * update for that document. It then runs both as one batch, writes an audit entry, and commits or
 * rolls back in its finally block. ValidateDeleteDocument lets most checks after input validation
 * fail without stopping, so several error messages can pile up on moBaton before it reports the
 * result. ValidateDeleteDocumentLinks stops at the first failed check. All methods share moBaton,
 * which carries the message list, the login name and the client time zone.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Linq;

namespace PelvaNix
{
    public partial class CDocument
    {

        #region "Undo Check out Document "

        /// <summary>
        /// To check in the Document without saving changes that was previously checked out
        /// </summary>
        /// <param name="oDsInput"></param>         Input data set which contains main table, audit table  and object table
        /// <returns></returns>
        public CEnumerator.ReturnCode UndoCheckOutDocument(ref DataSet oDsInput)
        {
            // Pairs with the MethodFinish call in the finally block, so every exit path, early
            // returns included, records both the start and the finish of the method.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oCDbManager = null;
            CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            // The finally block commits or rolls back only when this holds Success, which only the
            // Start call below can set. Returns that happen before a transaction exists therefore
            // never try to end one.
            CEnumerator.ReturnCode iTransRepReturnCode = default(CEnumerator.ReturnCode);
            // Stays Failure until the last step of the try block. Any early return after the
            // transaction starts leaves it at Failure, so the finally block rolls back.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            DataTable oDTFileProperties = null;
            DataSet oDs = null;
            List<string> asTransFields = null;
            List<string> asParams = null;
            List<string> asSQLstatements = null;
            string sSet = string.Empty;
            // These act as "not found" markers. Note that a failed int.TryParse overwrites its out
            // argument with 0, so a value that is present but cannot be parsed ends up as 0, not
            // -1.
            int iFileIdInput = -1;
            int iDocId = -1;
            int iIntRevNo = -1;
            int iMajVerInput = -1;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                #region "Input Validation"
                // Only the first row of INPUT_MAIN is read. A DBNull FILE_ID becomes an empty
                // string, which fails TryParse and takes this branch. If the FILE_ID column is
                // missing, the indexer throws instead, and the catch block handles it.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileIdInput) == false)
                {
                    // The error goes onto moBaton's message list, and Failure is returned before
                    // any transaction or database change.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return CEnumerator.ReturnCode.Failure;
                }
                #endregion

                oCDbManager = new Wrench_Utilities.CDBManager(ref moBaton);

                CUtility oCUtility = new CUtility(ref moBaton);

                // Validate undo check out
                if (ValidateUndoCheckOut(ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // ValidateUndoCheckOut runs before the transaction starts, so its rejection
                    // leaves nothing to roll back.
                    return CEnumerator.ReturnCode.Failure;
                }

                // From here on, every exit passes through the finally block, which ends this
                // transaction based on iRetVal.
                iTransRepReturnCode = oCDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if (iTransRepReturnCode == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }




                sSet = string.Empty;

                oDs = new DataSet();

                // IS_CHECKEDOUT is set to 0 and every COUT_ column is set to null, which drops the
                // recorded check-out user, time, path, COUT_MCID value and comment.
                // GetSetStatement turns these into one SET clause and is given the client time
                // zone for the date value.
                CSQLManager.MakeParm(ref oDs, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                CSQLManager.MakeParm(ref oDs, "COUT_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                CSQLManager.MakeParm(ref oDs, "COUT_ON", CEnumerator.DBManager.DataTypes.Date, null, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                CSQLManager.MakeParm(ref oDs, "COUT_PATH", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                CSQLManager.MakeParm(ref oDs, "COUT_MCID", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                CSQLManager.MakeParm(ref oDs, "COUT_COMMENT", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);

                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                asSQLstatements = new List<string>();
                asParams = new List<string>();
                // The SET clause is the first parameter and the file id the second, for BizLogic
                // statement 1007.
                asParams.Add(sSet);
                asParams.Add(iFileIdInput.ToString());

                // The statement is only queued here. It runs later with the document update,
                // inside the same transaction.
                asSQLstatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1007, asParams));



                // Get File properties
                oDTFileProperties = GetFileProperties(iFileIdInput);



                // With no properties row, iDocId, iIntRevNo and iMajVerInput all stay at -1. In
                // that case only the file update runs and the audit entry is written at file
                // level.
                if (oDTFileProperties != null && oDTFileProperties.Rows.Count > 0)
                {
                    // File Exists (whether associated with the document is not conformed) , So Update the status of the Document associated with it
                    int.TryParse(oDTFileProperties.Rows[0]["IDOC_ID"].ToString(), out iDocId);
                    // If INT_REV_NO or VERSION_NO is DBNull, TryParse yields 0, so the audit entry
                    // gets 0 rather than -1. The same holds for IDOC_ID: DBNull gives 0, which
                    // fails the iDocId > 0 test below.
                    int.TryParse(oDTFileProperties.Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(oDTFileProperties.Rows[0]["VERSION_NO"].ToString(), out iMajVerInput);
                    oDTFileProperties.Rows[0]["VAULT_PATH"].ToString();
                }

                // The document update is added only for a positive document id. An id of 0 or -1
                // skips it.
                if (iDocId > 0)
                {
                    // Update Document info 
                    sSet = string.Empty;
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                    // LAST_EDITED_BY takes the caller's login name and LAST_EDITED_ON the current
                    // time from GetDate at millisecond accuracy.
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSeconds, true), CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);

                    sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);


                    asParams = new List<string>();
                    asParams.Add(sSet);
                    asParams.Add(iDocId.ToString());

                    // Added after statement 1007, so the batch runs the file update first and the
                    // document update second.
                    asSQLstatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1001, asParams));
                }


                //Run all queries here
                if (asSQLstatements.Count > 0)
                {
                    if (oCDbManager.ExecuteSQL(asSQLstatements) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataAccess, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return CEnumerator.ReturnCode.Failure;
                    }
                }


                #region "Audit Log"

                // A document id of 0 or less means no linked document. In that case the file id is
                // logged and the document slot gets -1. When a document exists, the reverse
                // applies. Logging happens before the commit in the finally block.
                if (iDocId > 0)
                {
                    // Document Undo Check Out Audit Log
                    LogOperation(CEnumerator.Document.Operations.Undocheckout, iDocId, -1, iIntRevNo, iMajVerInput, "Document has been undo checked out.");
                }
                else
                {
                    // File Audit Log
                    LogOperation(CEnumerator.Document.Operations.Undocheckout, -1, iFileIdInput, iIntRevNo, iMajVerInput, ("File has been undo checked out."));

                }

                #endregion

                // This is the only line that sets Success, and the finally block reads it to
                // choose between commit and rollback.
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception error)
            {
                // The exception text goes into the message so the caller can see the cause. The
                // finally block still runs, and it rolls back because iRetVal is still Failure.
                asTransFields = new List<string>();
                asTransFields.Add(error.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asTransFields, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // This value was already settled by the return statements above, unless the
                // transaction end below fails.
                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    if (iTransRepReturnCode == CEnumerator.ReturnCode.Success)
                    {
                        // The flag is cleared before the attempt, so the transaction is ended at
                        // most once in this block.
                        iTransRepReturnCode = CEnumerator.ReturnCode.Failure;
                        // A failed commit is written to the transaction error log and turns the
                        // returned result into Failure, even though all statements ran.
                        if (oCDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Commit Failed", null);
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (iTransRepReturnCode == CEnumerator.ReturnCode.Success)
                    {
                        iTransRepReturnCode = CEnumerator.ReturnCode.Failure;
                        // A failed rollback is written to the transaction error log. The result is
                        // already Failure on this path.
                        if (oCDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Rollback Failed", null);
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }


                // Runs on every exit, including the early returns before the transaction started.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodFinish);

                // Destroy all the objects
                oCDiagnostics = null;
                oDTFileProperties = null;
                asTransFields = null;
                oCDbManager = null;
                asSQLstatements = null;
                oDs = null;
                asParams = null;
            }

            return iRetVal;
        }



        /// <summary>
        /// Validates Input for Delete Document. Main pupose of Validation is Check For DocLinks
        /// DocLinks Exist , cant Delete
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="bDeleteOldRevisionOnly"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateDeleteDocument(DataSet oDsInput, bool bDeleteOldRevisionOnly = false)
        {
            // After input validation, each check only clears bCan and the method keeps going. This
            // lets the caller see several reasons at once through moBaton's messages. Success is
            // returned only if bCan is still true at the end.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager objCDbManager = null;
            CSecurity objCSecurity = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDsResult = null;
            DataSet oDsResultLive = null;
            DataSet oDsInputSQL = null;
            List<string> asParams = null;
            bool bCan = true;
            int iDocId = -1;
            int iFileId = -1;
            int iDocStatus = -1;
            int iDocType = -1;
            int iIntRevNo = -1;
            bool bCanAccessObjects = false;
            // Holds the distinct ids of files attached to the document, used for the live comment
            // session check near the end.
            List<int> FileIdList = new List<int>();
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // Input Validation
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId) == false || iDocId < 1)
                {
                    // IDOC_ID must parse to 1 or more. For example, "0", "-5", "abc" or DBNull all
                    // end here.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                objCSecurity = new CSecurity(ref moBaton);
                objCDbManager = new CDBManager(ref moBaton);


                // DeleteDocument Data Validation
                if (ValidateDataDeleteDocument(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // Failure from ValidateDataDeleteDocument returns at once without adding a
                    // message here.
                    return iRetVal;
                }

                // INT_REV_NO is optional. DBNull maps to -1, while a value that cannot be parsed
                // maps to 0 through TryParse. A missing column throws and ends in the catch block.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                }
                else
                {
                    iIntRevNo = -1;
                }

                // All following checks need the document to exist. Otherwise BizLogic message 19
                // is added and bCan is cleared.
                if (IsDocumentExists(iDocId))
                {

                    // Both the operation rule and the Delete security right are checked. Either
                    // one failing clears bCan, and neither adds a message here.
                    if (CanUserDoThisOperation(iDocId, moBaton.msLoginName, CEnumerator.Document.Operations.Delete) == false)
                    {
                        bCan = false;
                    }
                    //check document level delete access
                    if (objCSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, iDocId, CEnumerator.Document.Security.Delete, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Success)
                    {
                        bCan = false;
                    }



                    oDsResult = new DataSet();
                    CSQLManager.MakeParm(ref oDsResult, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iDocId.ToString(), CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                    // Reads DOC_STATUS from DOC_INFO for this id. If the read fails, BizLogic
                    // message 258 is added, and the Discard check is skipped.
                    if (objCDbManager.GetFieldValue("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDsResult) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCan = false;
                    }
                    else
                    {


                        //check document level discard access 
                        if (iDocStatus == (int)CEnumerator.Document.Status.ReadyForApproval && objCSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, iDocId, CEnumerator.Document.Security.Discard, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Success)
                        {
                            bCan = false;
                        }
                    }


                    // For an Obsolete document, the document type is read through BizLogic
                    // statement 1, limited to the DOC_TYPE column.
                    if (iDocStatus == (int)CEnumerator.Document.Status.Obsolete)
                    {
                        asParams = new List<string>();
                        asParams.Add(iDocId.ToString());

                        oDsInputSQL = new DataSet();
                        oDsInputSQL = objCDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1, asParams), "DOC_TYPE"), false);

                        if (oDsInputSQL != null && oDsInputSQL.Tables.Count > 0)
                        {
                            if (oDsInputSQL.Tables[0].Rows.Count > 0)
                            {
                                // If no row comes back, iDocType stays -1 and the DocLink test
                                // below does not match.
                                int.TryParse(oDsInputSQL.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                            }
                        }


                        if (iDocType == (int)CEnumerator.Document.DocumentType.DocLink)
                        {
                            // An obsolete document of type DocLink cannot be deleted.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 453), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bCan = false;
                        }
                    }

                    // In old-revision mode only an admin user may go on, and the file lock and
                    // object attachment checks in the else branch are skipped.
                    if (bDeleteOldRevisionOnly == true)
                    {
                        CTools oTools = new CTools(ref moBaton);
                        if (!oTools.IsAdminUser(moBaton.msLoginName))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 174), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bCan = false;
                        }
                    }
                    else
                    {


                        // Live Mode Check
                        oDsResult = new DataSet();
                        CSQLManager.MakeParm(ref oDsResult, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iDocId.ToString(), CEnumerator.DBManager.DBOperators.AsIsNoParanthesis);
                        // The live mode check reads the document's FILE_ID from DOC_INFO. If that
                        // read fails, BizLogic message 258 is added.
                        if (objCDbManager.GetFieldValue("DOC_INFO", "FILE_ID", ref iFileId, oDsResult) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bCan = false;
                        }
                        else
                        {
                            // Check for File Lock
                            if (IsFileCheckedOut(iFileId, ref oDsResultLive))
                            {
                                bCan = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);

                            }
                            else
                            {
                                asParams = new List<string>();
                                asParams.Add(iDocId.ToString());
                                // Check for Object Attach
                                oDsResultLive = objCDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ObjectAttachment, 30, asParams), false);
                                if (oDsResultLive != null)
                                {
                                    if (oDsResultLive.Tables.Count > 0)
                                    {
                                        if (oDsResultLive.Tables[0].Rows.Count > 0)
                                        {
                                            bCan = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 124), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Check for Attached Files
                    FileIdList = new List<int>();
                    asParams = new List<string>();
                    asParams.Add(iDocId.ToString());

                    if (bDeleteOldRevisionOnly == true)
                    {
                        // In old-revision mode the revision from input is sent, which may be -1
                        // when INT_REV_NO was DBNull. Otherwise the literal "-1" is sent.
                        asParams.Add(iIntRevNo.ToString());
                    }
                    else
                    {
                        asParams.Add("-1");
                    }


                    oDsResultLive = new DataSet();
                    // BizLogic statement 388 takes the document id and revision value and returns
                    // rows carrying FILE_ID.
                    oDsResultLive = objCDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 388, asParams), false);

                    if (oDsResultLive != null && oDsResultLive.Tables.Count > 0 && oDsResultLive.Tables[0].Rows.Count > 0)
                    {

                        // Field<int> throws on a DBNull or non-integer FILE_ID, which the catch
                        // block turns into Failure. Distinct collapses repeated ids, for example
                        // 5, 5, 7 becomes 5, 7.
                        FileIdList = oDsResultLive.Tables[0].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).Distinct().ToList();


                        // Deletion is blocked if the live comment session check returns Failure or
                        // sets bCanAccessObjects to true. No message is added here for either
                        // case.
                        if (FileIdList != null && FileIdList.Count > 0
                            &&
                            (CheckLiveCommentSessionExists(FileIdList, ref bCanAccessObjects, false) == CEnumerator.ReturnCode.Failure
                             || bCanAccessObjects == true
                             )
                            )
                        {

                            bCan = false;

                        }
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    bCan = false;
                }

                // bCan is still true only if every check above passed. Otherwise iRetVal keeps its
                // starting Failure.
                if (bCan == true)
                {
                    iRetVal = CEnumerator.ReturnCode.Success;
                }

                return iRetVal;
            }
            catch (Exception error)
            {
                // An unexpected exception, such as a missing column, is reported with its text as
                // BizLogic message 1 and returns Failure.
                List<string> asTransFields = new List<string>();
                asTransFields.Add(error.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asTransFields, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Destroy local variables
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodFinish);
                oCDiagnostics = null;
                objCDbManager = null;
                objCSecurity = null;
                oDsResultLive = null;
                oDsResult = null;
                asParams = null;
                FileIdList = null;
            }
        }


        /// <summary>
        /// Validates Input for Delete Document Links (simple)
        /// </summary>
        /// <param oDsInput="Input Data set (1: IDOC_ID and optional symlink 
        /// <returns>Success/Failure</returns>
        public CEnumerator.ReturnCode ValidateDeleteDocumentLinks(DataSet oDsInput)
        {
            // Unlike ValidateDeleteDocument, this method returns at the first failed check, so at
            // most one reason is reported per call.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CSecurity objCSecurity = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            List<string> asTransFields = null;
            int iDocId = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // Input Validation
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId) == false || iDocId < 1)
                {
                    // The same IDOC_ID rule applies as in ValidateDeleteDocument: the value must
                    // parse to an integer of 1 or more.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                objCSecurity = new CSecurity(ref moBaton);

                // DeleteDocument Data Validation
                if (ValidateDataDeleteDocumentLinks(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // Failure from ValidateDataDeleteDocumentLinks returns without adding a
                    // message here.
                    return iRetVal;
                }

                // check if doc exists and delete permissions are there
                if (IsDocumentExists(iDocId))
                {

                    //check document level delete access
                    if (objCSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, iDocId, CEnumerator.Document.Security.DeleteLinks, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Success)
                    {
                        // The DeleteLinks right is required rather than Delete. Failing it returns
                        // without adding a message here.
                        return iRetVal;
                    }
                }
                else
                {
                    // A document that does not exist is reported with BizLogic message 19, as in
                    // ValidateDeleteDocument.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                // This is reached only when the input, data validation, existence and DeleteLinks
                // checks have all passed.
                iRetVal = CEnumerator.ReturnCode.Success;

                return iRetVal;
            }
            catch (Exception error)
            {
                asTransFields = new List<string>();
                asTransFields.Add(error.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asTransFields, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);

                return CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Destroy local variables
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodFinish);
                oCDiagnostics = null;
                objCSecurity = null;
                asTransFields = null;
            }
        }


        /// <summary>
        /// To get Structure of the Input Data Set
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaUndoCheckOut()
        {
            // There is no catch block, so exceptions reach the caller. The finally block still
            // records MethodFinish.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDtTable = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);

                //Create main table
                oDtTable = new DataTable();
                oDsInput = new DataSet();
                oDtTable.TableName = "INPUT_MAIN";
                // FILE_ID is the column UndoCheckOutDocument parses from the first row, and
                // PROCESS_ID is the key column.
                oCTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true);
                oCTools.AddInputDataColumn(ref oDtTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Number);
                oDsInput.Tables.Add(oDtTable);
                // Making PROCESS_ID the primary key means the DataTable rejects a row with a
                // duplicate or null PROCESS_ID value by throwing.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                // The returned set has the INPUT_MAIN structure but no rows. The caller adds a row
                // before passing it to UndoCheckOutDocument.
                return oDsInput;
            }
            finally
            {
                // Destroy all the objects
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodFinish);
                oCDiagnostics = null;
                oDtTable = null;
            }
        }

        #endregion

    }
}
