/*
 * Moves a document's Reference link on to the current internal revision of the referenced document
 * and records the change. UpdateAssoDocumentWithLatest first calls
 * ValidateUpdateAssoDocumentWithLatest, which calls ValidateDataUpdateAssoDocumentWithLatest to
 * check the INPUT_MAIN fields before querying the database for both documents and, for the
 * Reference type, the existing link. Only the first row of INPUT_MAIN is read. For the Reference
 * type the update runs statement 1035 with the referenced document's current revision data and
 * logs the change against the parent. When that revision differs from the one the link held, it
 * also writes a reverse DOC_REF_DOC entry unless query 263 reports one; problems are reported as
 * messages on the shared moBaton plus a return code, not as exceptions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "Private"

        /// <summary>
        /// Validate document association update with latest doc in the family.
        /// </summary>
        /// <param name="oDsInput">INPUT_MAIN(PROCESS_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE)</param>
        private CEnumerator.ReturnCode ValidateDataUpdateAssoDocumentWithLatest(DataSet oDsInput)
        {
            // Checks only the shape of the input: the dataset must exist and hold a table, and
            // then INPUT_MAIN and the two field lists go to CTools.ValidateInputDataTable.
            // Database checks are left to ValidateUpdateAssoDocumentWithLatest, which calls this
            // method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts at Pass and is lowered to Fail by a failed table validation or by any
            // exception, so Pass means nothing reported a problem.
            CEnumerator.ReturnCode lnReturn = CEnumerator.ReturnCode.Pass;

            string lsTableName = string.Empty;
            string lsMandatoryFieldList = string.Empty;
            string lsAllFieldList = string.Empty;

            // Collects the messages from ValidateInputDataTable; the finally block copies them to
            // moBaton.Messages, so they reach the caller even when an exception cut the method
            // short.
            List<CMessage> loMessages = null;
            List<string> loMsgParam = null;

            try
            {
                // Pairs with the DebugEnd call in finally, which runs on every exit path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugStart);

                #region "Validate inputs"

                // A null dataset and an empty one are thrown as NucleusException with different
                // messages; the catch below turns either into Document message 1 carrying the
                // thrown text, so the caller sees a Fail return and not an exception.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                }
                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 36));
                }

                #region "Validate input data"

                CTools loTools = new CTools(ref moBaton);
                loMessages = new List<CMessage>();

                // The field list and the mandatory list are identical, so every listed INPUT_MAIN
                // field is also mandatory.
                lsTableName = "INPUT_MAIN";

                //Mandatory fields.
                lsMandatoryFieldList = "PROCESS_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE";
                lsAllFieldList = "PROCESS_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE";

                // The dataset is passed by ref, so ValidateInputDataTable may replace the
                // reference; its messages go into loMessages, not straight onto moBaton.
                if (!loTools.ValidateInputDataTable(CEnumerator.Modules.Document,ref loMessages,ref oDsInput, lsTableName, lsAllFieldList, lsMandatoryFieldList))
                {
                    lnReturn = CEnumerator.ReturnCode.Fail;
                }
                #endregion

                #endregion

            }
            catch (Exception Ex)
            {
                lnReturn = CEnumerator.ReturnCode.Fail;
                loMsgParam = new List<string>();
                loMsgParam.Add(Ex.Message);
                // The exception text becomes the single parameter of Document message 1, giving
                // the caller one error entry.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, loMsgParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                // Adds the collected validation messages before DebugEnd, even when the try block
                // stopped partway.
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugEnd);
                oDiag = null;
                loMessages = null;
                loMsgParam = null;
            }
            return lnReturn;
        }

        /// <summary>
        /// Validate document associations update with latest document in the family.
        /// </summary>
        /// <param name="oDsInput">INPUT_MAIN(PROCESS_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE)</param>
        private CEnumerator.ReturnCode ValidateUpdateAssoDocumentWithLatest(DataSet oDsInput)
        {
            // Checks the input, then confirms in the database that the parent and associated
            // documents exist and, for the Reference type, that the parent-to-associated link
            // exists. Each failed check adds one message to moBaton and returns Fail.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts at Fail, so every early return and the catch path report Fail; only the
            // assignment at the end of the try block sets Pass.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Fail;

            DataSet loDs = null;
            List<string> loMsgParam = null;
            List<string> loSQLS = null;
            List<string> loSQLParms = null;

            int lnExists = -1;
            int lnAssocType = -1;
            int lnParentIDocId = -1;
            int lnAssoIdocId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugStart);

                #region "Validate inputs"

                // Guards the table and its first row before anything reads Rows[0]; without it the
                // indexing below would throw and be reported as the generic Document message 1
                // instead of message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                    return lnRetVal;
                }
                
                // The field-level check adds its own messages, so none is added here.
                if (ValidateDataUpdateAssoDocumentWithLatest(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return lnRetVal;
                }

                // TryParse sets its out value to 0 when the text is not an integer, so the -1
                // defaults are replaced either way and an unreadable id is queried as 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"].ToString(), out lnAssocType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_IDOC_ID"].ToString(), out lnParentIDocId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_IDOC_ID"].ToString(), out lnAssoIdocId);

                // All statements go into one list run by a single GetData call, and the result
                // tables are matched back by position, so the order of these Adds fixes which
                // table index answers which check.
                loSQLS = new List<string>();
                loSQLParms = new List<string>();

                loSQLParms.Add(lnParentIDocId.ToString());
                loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 261, loSQLParms));//Check for Parent document

                loSQLParms = new List<string>();
                loSQLParms.Add(lnAssoIdocId.ToString());
                loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 261, loSQLParms));//Check for Associated document
                
                // Only the Reference type adds the third query, so Tables[2] can exist only for
                // that type and the link check is skipped for every other type.
                if (lnAssocType==(int)CEnumerator.Document.AssociationTypes.Reference)//Reference type
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(lnParentIDocId.ToString());
                    loSQLParms.Add(lnAssoIdocId.ToString());
                    loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 262, loSQLParms));//Check for association already exists
                }

                CDBManager loDbM = new CDBManager(ref moBaton);
                loDs = new DataSet();
                // The new DataSet is replaced at once by GetData's result, which the next line
                // checks for null.
                loDs = loDbM.GetData(loSQLS, false);

                // When GetData returns null or no tables, none of the checks below run and the
                // method reaches Pass.
                if (loDs != null && loDs.Tables.Count > 0)
                {
                    if (loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                    {
                        // Table 0 answers the parent query; a COUNT below 1, or one that does not
                        // parse and so becomes 0, fails with Document message 228. An empty table
                        // skips this check.
                        int.TryParse(loDs.Tables[0].Rows[0]["COUNT"].ToString(), out lnExists);
                        if (lnExists < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 228), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                            return lnRetVal;
                        }
                    }
                    if (loDs.Tables.Count > 1 && loDs.Tables[1].Rows.Count > 0)
                    {
                        // Table 1 answers the associated-document query and fails with the same
                        // message 228, so the message alone does not say which of the two
                        // documents was missing.
                        int.TryParse(loDs.Tables[1].Rows[0]["COUNT"].ToString(), out lnExists);
                        if (lnExists < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 228), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                            return lnRetVal;
                        }
                    }
                    if (loDs.Tables.Count > 2 && loDs.Tables[2].Rows.Count > 0)
                    {
                        // Table 2 answers the Reference link query; a COUNT below 1 fails with
                        // Document message 487, whose parameter is the text of Workflow message
                        // 334.
                        int.TryParse(loDs.Tables[2].Rows[0]["COUNT"].ToString(), out lnExists);
                        if (lnExists < 1)
                        {
                            loMsgParam = new List<string>();
                            loMsgParam.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 334));//document

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 487, loMsgParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                            return lnRetVal;
                        }
                    }
                }
                #endregion  
                // Reached only when every result table that was present passed its check.
                lnRetVal = CEnumerator.ReturnCode.Pass;
            }
            catch (Exception Ex)
            {
                loMsgParam = new List<string>();
                loMsgParam.Add(Ex.Message);
                // Any exception thrown in the try block is reported as Document message 1 with its
                // text, and the return stays Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, loMsgParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugEnd);
                oDiag = null;
                loMsgParam = null;
                loSQLS = null;
                loSQLParms = null;
                loDs = null;
            }
            return lnRetVal;
        }

        #endregion

        #region "Public"

        /// <summary>
        /// Update associated document with latest document in the family.
        /// </summary>
        /// <param name="oDsInput">INPUT_MAIN(PROCESS_ID,PARENT_IDOC_ID,ASSO_IDOC_ID,ASSO_TYPE)</param>
        public CEnumerator.ReturnCode UpdateAssoDocumentWithLatest(DataSet oDsInput)
        {
            // Runs the full validation chain, then, only for the Reference association type,
            // points the parent's link at the associated document's current revision, logs it, and
            // may add the reverse link. Other association types pass validation and return Pass
            // with no database write.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager loDb = null;
            CTools loTools = null;

            // Starts at Fail; it is set to Pass once the link update statement succeeds and again
            // at the end of the try block.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Fail;

            DataSet loDsAssoicatedDoc = null;
            DataSet loDsLatestDocumentVersion = null;
            DataSet loDsParms = null;
            DataSet loDsVersionComp = null;
            DataSet loDsDocInfo = null;

            List<string> loMsgParam = null;
            List<string> loSqlParams = null;
            List<string> loSQLS = null;

            string lsSql = string.Empty;
            string lsSqlParams = string.Empty;
            string lsDescription = string.Empty;
            string lsAssociatedBy = string.Empty;

            int lnExists = -1;
            int lnAssoIdocId = -1;
            int lnParentIDocId = -1;
            int lnAssocLatestIntRevNo = -1;
            int lnParentIntRevNo = -1;
            int lnAssociatedTypes = -1;
            int lnCompAssoDocIntRevNo = -1;
            int lnVersionNo = 0;
            int lnAssoCurrentVersionNo = 0;
            string lsDocNo = string.Empty;
            // Defaults to 0, so unless INPUT_MAIN carries IS_AUTO_PROCESS with the value 1,
            // REFERRED_BY is the logged-in user's id.
            int lnIsAutoProcess = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugStart);

                #region "Validate inputs"

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                    return lnRetVal;
                }

                // Runs both validation layers; they add their own messages, so none is added here.
                if (ValidateUpdateAssoDocumentWithLatest(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return lnRetVal;
                }

                #endregion

                #region "Update association"

                loDb = new CDBManager(ref moBaton);
                loTools = new CTools(ref moBaton);
                loSQLS = new List<string>();

                // Parsed again because the validator's parsed values are local to it.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_IDOC_ID"].ToString(), out lnAssoIdocId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_IDOC_ID"].ToString(), out lnParentIDocId);

                // IS_AUTO_PROCESS is optional and not in the validated field list, so its column
                // is checked before it is read.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_AUTO_PROCESS"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_AUTO_PROCESS"].ToString(), out lnIsAutoProcess);
                }

                loSqlParams = new List<string>();

                //Get current internal revision number of the parent.
                loSqlParams.Add(lnParentIDocId.ToString());
                // FilterFields narrows query 1 to the four columns this method reads: FILE_ID,
                // INT_REV_NO, VERSION_NO and USER_REV_NO_VALUE.
                lsSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document,1,loSqlParams), "FILE_ID,INT_REV_NO,VERSION_NO,USER_REV_NO_VALUE");

                loDsDocInfo = new DataSet();
                loDsDocInfo = loDb.GetData(lsSql, false);

                // Missing parent information stops the method with Document message 258 before
                // anything is written.
                if (loDsDocInfo == null || loDsDocInfo.Tables.Count < 1 || loDsDocInfo.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                    return lnRetVal;
                }

                // The parent's current internal revision is the DOC_INT_REV_NO used to find the
                // link row and a parameter of the update statement 1035.
                int.TryParse(loDsDocInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out lnParentIntRevNo);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"].ToString(),out lnAssociatedTypes);

                // Every write in this method sits inside this branch; any other association type
                // goes straight to the Pass at the end.
                if (lnAssociatedTypes == (int)CEnumerator.Document.AssociationTypes.Reference)
                {
                    //Get the latest internal revision number of the associated document.
                    loSqlParams = new List<string>();
                    loSqlParams.Add(lnAssoIdocId.ToString());
                    // Same query as for the parent, giving the associated document's current
                    // FILE_ID, INT_REV_NO, VERSION_NO and USER_REV_NO_VALUE.
                    lsSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1, loSqlParams), "FILE_ID,INT_REV_NO,VERSION_NO,USER_REV_NO_VALUE");

                    loDsAssoicatedDoc = new DataSet();
                    loDsAssoicatedDoc = loDb.GetData(lsSql, false);

                    if (loDsAssoicatedDoc == null || loDsAssoicatedDoc.Tables.Count < 1 || loDsAssoicatedDoc.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                        return lnRetVal;
                    }

                    loDsParms = null;
                    loDsParms = new DataSet();
                    // These three parameters select the DOC_REF_DOC row for this parent, this
                    // associated document and the parent's current revision; its REF_INT_REV_NO is
                    // the revision the link held before this update.
                    CSQLManager.MakeParm(ref loDsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnParentIDocId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsParms, "REF_IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnAssoIdocId.ToString() , CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, lnParentIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // A non-Pass result ends the method with Document message 291 before any
                    // write.
                    if (loDb.GetFieldValue<Int32>("DOC_REF_DOC", "REF_INT_REV_NO", ref lnAssocLatestIntRevNo, loDsParms) != CEnumerator.ReturnCode.Pass)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 291), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                        return lnRetVal;
                    }

                    loDsVersionComp = null;
                    loDsVersionComp = new DataSet();
                    // loDsVersionComp holds the link's new values: the associated document's
                    // current file, revision, version and user revision, plus who edited and
                    // referred it and when. GetSetStatement turns them into a SET clause using
                    // moBaton.clientTimeZone.
                    CSQLManager.MakeParm(ref loDsVersionComp, "REF_FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, loDsAssoicatedDoc.Tables[0].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsVersionComp, "REF_INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, loDsAssoicatedDoc.Tables[0].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsVersionComp, "REF_VERSION_NO", CEnumerator.DBManager.DataTypes.Numeric, loDsAssoicatedDoc.Tables[0].Rows[0]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsVersionComp, "REF_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.Text, loDsAssoicatedDoc.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsVersionComp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDsVersionComp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.DateWithTime, true, CEnumerator.Utilities.CustomDateFormat.DBFormat), CEnumerator.DBManager.DBOperators.Equals);
                    // Automatic processing stores 1 as REFERRED_BY, marked System by the comment
                    // on that line; otherwise the logged-in user's id is stored.
                    if (lnIsAutoProcess == 1)
                    {
                        CSQLManager.MakeParm(ref loDsVersionComp, "REFERRED_BY", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);//System
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref loDsVersionComp, "REFERRED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    CSQLManager.MakeParm(ref loDsVersionComp, "REFERRED_ON", CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.DateWithTime, true, CEnumerator.Utilities.CustomDateFormat.DBFormat), CEnumerator.DBManager.DBOperators.Equals);
                    lsSqlParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsVersionComp);

                    // Statement 1035 takes the SET clause first, then the associated id, parent id
                    // and parent revision, in that positional order.
                    loSqlParams = new List<string>();
                    loSqlParams.Add(lsSqlParams);
                    loSqlParams.Add(lnAssoIdocId.ToString());
                    loSqlParams.Add(lnParentIDocId.ToString());
                    loSqlParams.Add(lnParentIntRevNo.ToString());

                    loSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document,1035, loSqlParams));

                    //Update latest version updation association.
                    if (loDb.ExecuteSQL(loSQLS) == CEnumerator.ReturnCode.Pass)
                    {
                        // The link update has succeeded here; the rest of this block logs it and
                        // may add the reverse link.
                        lnRetVal = CEnumerator.ReturnCode.Pass;
                        // lnCompAssoDocIntRevNo and lnVersionNo are the associated document's
                        // current revision and version, while lnAssoCurrentVersionNo comes from
                        // loDsDocInfo and so holds the parent's version.
                        int.TryParse(loDsAssoicatedDoc.Tables[0].Rows[0]["INT_REV_NO"].ToString(),out lnCompAssoDocIntRevNo);
                        int.TryParse(loDsAssoicatedDoc.Tables[0].Rows[0]["VERSION_NO"].ToString(), out lnVersionNo);
                        int.TryParse(loDsDocInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), out lnAssoCurrentVersionNo);

                        lsDocNo = string.Empty;
                        loDsParms = null;
                        loDsParms = new DataSet();
                        CSQLManager.MakeParm(ref loDsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnAssoIdocId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The associated document's DOC_NO goes into the log text; the lookup's
                        // return code is ignored, so a failed lookup leaves the number empty in
                        // the message.
                        loDb.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref lsDocNo, loDsParms);

                        // Logged on the parent at its current revision and version, since the
                        // parent's link is what changed.
                        LogOperation(CEnumerator.Document.Operations.DocumentEdited, lnParentIDocId, -1, lnParentIntRevNo, lnAssoCurrentVersionNo, CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 334).ToString() + " '" + lsDocNo + "' updated with user revision number:" + loDsAssoicatedDoc.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString() + " and version no:" + lnVersionNo + ".");

                        // Example: parent 10 at revision 3 linked to document 20 recorded at
                        // REF_INT_REV_NO 4, and document 20 is now at revision 5. The update above
                        // points the link at 5, and because 5 differs from 4 the reverse link is
                        // checked here. Had the link already held 5, this block would be skipped.
                        if (lnCompAssoDocIntRevNo != lnAssocLatestIntRevNo)
                        {
                            //Check whether there are any latest version updates pending.
                            loSqlParams = new List<string>();
                            loSqlParams.Add(lnAssoIdocId.ToString());
                            loSqlParams.Add(lnParentIDocId.ToString());
                            loSqlParams.Add(lnCompAssoDocIntRevNo.ToString());
                            loSqlParams.Add(lnParentIntRevNo.ToString());
                            // Query 263 takes the associated id, parent id, the associated
                            // document's current revision and the parent's revision, in that
                            // order, and its first row must carry an EXIST column.
                            lsSql = CSQLManager.GetSQL(CEnumerator.Modules.Document, 263, loSqlParams);

                            loDsLatestDocumentVersion = new DataSet();
                            loDsLatestDocumentVersion = loDb.GetData(lsSql, false);

                            // A missing EXIST row adds Document message 291 and stops before the
                            // reverse link is written.
                            if (loDsLatestDocumentVersion == null || loDsLatestDocumentVersion.Tables.Count < 1 || loDsLatestDocumentVersion.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 291), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                                return lnRetVal;
                            }

                            // Any EXIST value other than 0 means nothing more is written.
                            int.TryParse(loDsLatestDocumentVersion.Tables[0].Rows[0]["EXIST"].ToString(),out lnExists);

                            if (lnExists == 0)
                            {
                                // This time-zone formatted timestamp is used only in the
                                // description text, while the date columns below use the DB
                                // format.
                                lsAssociatedBy = loTools.GetDate(CEnumerator.TimeAccuracy.DateWithTime,false, CEnumerator.Utilities.CustomDateFormat.TimeZoneFormat);

                                loDsParms = new DataSet();
                                CSQLManager.MakeParm(ref loDsParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // The user's name is looked up by login name; the result code is
                                // ignored, so on failure the description carries an empty name.
                                loDb.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref lsDescription, loDsParms);

                                lsDescription = "Referred by " + lsDescription + " on " + lsAssociatedBy;

                                loDsParms = new DataSet();
                                // The reverse entry swaps the roles: the associated document
                                // becomes IDOC_ID at its current revision (DOC_INT_REV_NO), and
                                // the parent becomes REF_IDOC_ID with its revision, version, file
                                // and user revision. In the example: IDOC_ID 20, DOC_INT_REV_NO 5,
                                // REF_IDOC_ID 10, REF_INT_REV_NO 3.
                                CSQLManager.MakeParm(ref loDsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnAssoIdocId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "REF_IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnParentIDocId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "REF_INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, lnParentIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "REF_VERSION_NO", CEnumerator.DBManager.DataTypes.Numeric, loDsDocInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.DateWithTime, false, CEnumerator.Utilities.CustomDateFormat.DBFormat), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, lnCompAssoDocIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, lsDescription.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "REF_FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, loDsDocInfo.Tables[0].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDsParms, "REF_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.Text, loDsDocInfo.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lnIsAutoProcess == 1)
                                {
                                    CSQLManager.MakeParm(ref loDsParms, "REFERRED_BY", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);//System
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref loDsParms, "REFERRED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                CSQLManager.MakeParm(ref loDsParms, "REFERRED_ON", CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.DateWithTime, true, CEnumerator.Utilities.CustomDateFormat.DBFormat), CEnumerator.DBManager.DBOperators.Equals);

                                // A fresh list is needed because loSQLS still holds statement
                                // 1035, which would otherwise run a second time alongside this
                                // one.
                                loSQLS = new List<string>();
                                // GetSQL builds the DOC_REF_DOC statement from the parameter set
                                // alone, with no numbered query.
                                loSQLS.Add(CSQLManager.GetSQL("DOC_REF_DOC", loDsParms));

                                if (loDb.ExecuteSQL(loSQLS) == CEnumerator.ReturnCode.Fail)
                                {
                                    return lnRetVal;
                                }

                                lsDocNo = string.Empty;
                                loDsParms = null;
                                loDsParms = new DataSet();
                                CSQLManager.MakeParm(ref loDsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, lnParentIDocId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // The parent's DOC_NO names the new reference in the log; again
                                // the lookup's result code is ignored.
                                loDb.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref lsDocNo, loDsParms);

                                // Logged on the associated document at its current revision and
                                // version, since the new entry belongs to it.
                                LogOperation(CEnumerator.Document.Operations.DocumentEdited, lnAssoIdocId, -1, lnCompAssoDocIntRevNo, lnVersionNo, CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 334).ToString() + " '" + lsDocNo + "'" + " has been added.");
                            }
                        }
                    }
                    else
                    {
                        // A failed link update returns without logging or checking the reverse
                        // link.
                        return lnRetVal;
                    }
                }
                #endregion

                // Also reached directly by non-Reference types, which return Pass with no writes.
                lnRetVal = CEnumerator.ReturnCode.Pass;
            }
            catch (Exception Ex)
            {
                loMsgParam = new List<string>();
                loMsgParam.Add(Ex.Message);
                // Any exception is reported as Document message 1 carrying its text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, loMsgParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so DebugEnd pairs with
                // DebugStart.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugEnd);
                oDiag = null;
                loDb = null;
                loTools = null;
                loMsgParam = null;
                loSQLS = null;
                loDsVersionComp = null;
            }
            return lnRetVal;
        }
        #endregion
    }
}
