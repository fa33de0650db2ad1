/*
 * Validates the input datasets for comment consolidation, saving reviewed comments and hiding
 * reply-pending, and reads template and affected-document lists from the database, all inside the
 * partial CDocument class. For the first two operations, a ValidateData… method checks the
 * dataset's shape through CTools.ValidateInputDataTable. An outer method then guards FILE_ID,
 * calls that check, and queries FILE_INDEX; for comment consolidation it also checks security and
 * operation rights. Messages go to the shared moBaton.Messages list, and every method pairs
 * TraceIN with a TraceOUT in finally, so early returns still log the exit. Exceptions are caught
 * and reported through message 1 rather than rethrown.
 */
using System.Data;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Validate Input Data for Consolidating Comments
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataCommentConsolidation(DataSet oDsInput)
        {
            // Checks only the shape of the comment-consolidation input: INPUT_MAIN and
            // INPUT_COMMENTS must each pass CTools.ValidateInputDataTable. No database lookups
            // happen here, and ValidateCommentConsolidation calls it after its own FILE_ID guard.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // meReturn starts at Error, so any path that does not reach the Success assignment,
            // including the catch block, reports Error.
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            string msMandatoryTables = string.Empty;
            string msMandatoryColumns = string.Empty;
            string msATValueColumns = string.Empty;
            // oMsgCol stays null until the null and table-count checks have passed, so the finally
            // block tests it for null before publishing the collected messages.
            System.Collections.Generic.List<Wrench_Shared.CMessage> oMsgCol = null;
            System.Collections.Generic.List<string> moValues;
            bool mbValidMain = false;
            bool mbValidComments = false;

            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);

                //Validation #1-Input dataset must not be null
                if (oDsInput is null)
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 2, null));
                //Validation #2-Total no. of tables available in input dataset, should be at least 2
                if (oDsInput.Tables.Count < 2)
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AppGlobal, 36));

                Wrench_Utilities.CTools moCTools = new Wrench_Utilities.CTools(ref moBaton);

                oMsgCol = new System.Collections.Generic.List<Wrench_Shared.CMessage>();

                //Validation #3- Mandatory Table Check & Valid Column Name/Value for "INPUT_MAIN"
                msMandatoryTables = "INPUT_MAIN";
                // ASSO_TYPE is a required column but is left out of the third list, so unlike
                // PROCESS_ID, FILE_ID and PURPOSE it is not passed as a value column.
                msMandatoryColumns = "PROCESS_ID,FILE_ID,PURPOSE,ASSO_TYPE";
                msATValueColumns = "PROCESS_ID,FILE_ID,PURPOSE";
                // Both tables are validated before their results are combined, so a failure in
                // INPUT_MAIN still lets INPUT_COMMENTS add its messages to oMsgCol, and one report
                // lists problems in both tables.
                mbValidMain = moCTools.ValidateInputDataTable(
                                            Wrench_Shared.CEnumerator.Modules.Biz_Logic, ref oMsgCol, 
                                            ref oDsInput, 
                                            msMandatoryTables, 
                                            msMandatoryColumns, 
                                            msATValueColumns);
                //Validation #3- Mandatory Table Check & Valid Column Name/Value for "INPUT_COMMENTS"
                msMandatoryTables = "INPUT_COMMENTS";
                msMandatoryColumns = "PROCESS_ID,FILE_ID";
                // An empty third list means INPUT_COMMENTS is checked for its table and its two
                // columns only, with no value column named.
                msATValueColumns = "";
                mbValidComments = moCTools.ValidateInputDataTable(
                                            Wrench_Shared.CEnumerator.Modules.Biz_Logic,
                                            ref oMsgCol,
                                            ref oDsInput,
                                            msMandatoryTables,
                                            msMandatoryColumns,
                                            msATValueColumns);
                // Success only when both tables passed; otherwise meReturn keeps its initial
                // Error.
                if (mbValidMain & mbValidComments)
                    meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                // Reached by the two thrown checks above (null dataset, fewer than two tables) or
                // by any exception raised inside ValidateInputDataTable; the exception text is
                // passed as the value for message 1.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                // Runs on both success and exception, so messages gathered for INPUT_MAIN are
                // published even if the INPUT_COMMENTS check then threw.
                if (oMsgCol != null && oMsgCol.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgCol);
                }
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);

                moDiag = null;
                oMsgCol = null;
                moValues = null;
            }
            return meReturn;
        }

        /// <summary>
        /// Validate Data for Consolidating Comments
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCommentConsolidation(DataSet oDsInput)
        {
            // Full check before consolidating comments, in order: a quick FILE_ID guard, the shape
            // check, a PDF test on the main file, rights on the linked document when PURPOSE is 1,
            // and a PDF test on every file listed in INPUT_COMMENTS. The first failure returns
            // Error; Success is set only after all of them pass.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            System.Collections.Generic.List<string> moValues = null;
            System.Collections.Generic.List<string> moColParms = null;
            DataSet oDsParms = null;
            string msFileTypeVal = string.Empty;
            string msSQL = string.Empty;
            // miFileID starts at -1, is first set from INPUT_MAIN, then is reused by the
            // INPUT_COMMENTS loop for each row's file.
            int miFileID = -1;
            // mildocId is the document whose rights are checked; while it stays at -1 or 0, both
            // the security check and the operation check are skipped.
            int mildocId = -1;
            int miPurpose = -1;
            DataSet oDsCabinetInfo = null;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);
                // The || chain short-circuits left to right, so each index is reached only once
                // the earlier tests have passed. For example, a FILE_ID of "abc" fails TryParse,
                // and "0" parses but fails the > 0 test; both give message 2. The parsed value
                // stays in miFileID for the lookups below.
                if (oDsInput is null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out miFileID) || miFileID <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 2), "", -1, -1);
                    return meReturn;
                }
                // The shape check adds its own messages, so this branch returns Error without
                // adding another.
                if (ValidateDataCommentConsolidation(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return meReturn;
                }
                // The database manager is created only after the input checks have passed.
                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                //Validate FILE_ID - check if .PDF file exist
                oDsParms = null;
                // MakeParm fills oDsParms, passed by ref, with the single FILE_ID equality filter
                // that GetFieldValue uses for the FILE_INDEX lookup.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, miFileID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                // Only a missing file row (GetFieldValue's Failure, never NothingFound; CDocument_ComparePDF's read of FILE_INDEX.FILE_TYPE
                // compares it) counts here. The type test below then works on whatever value was returned.
                if (moDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref msFileTypeVal, oDsParms) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 312), "", -1, -1);
                    return meReturn;
                }

                // The stored type is upper-cased before comparing, so ".pdf" and ".Pdf" pass, but
                // "pdf" without the dot or ".PDFX" gets message 174.
                if (msFileTypeVal.ToUpper() != ".PDF")
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 174), "", -1, -1);
                    return meReturn;
                }

                //Check the PURPOSE
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PURPOSE"].ToString(), out miPurpose);
                // If PURPOSE does not parse, TryParse leaves miPurpose at 0, so the rights checks
                // below are skipped, just as for any value other than 1.
                if (miPurpose == 1)
                {
                    oDsParms = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, miFileID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                    // Failure as well as Success enters this block; only Error skips it, and with
                    // it the rights checks. Inside, mildocId decides between the direct security
                    // check and the fallback lookup.
                    if (moDBManager.GetFieldValue("DOC_INFO", "IDOC_ID", ref mildocId, oDsParms) != Wrench_Shared.CEnumerator.ReturnCode.Error)
                    {
                        // A positive id from DOC_INFO is checked straight away. CheckSecurity must
                        // answer Allowed for DOC_SEC_SFC_CONS_RO for the login name; any other
                        // answer returns Error without a message being added here.
                        if (mildocId > 0)
                        {
                            //Check the SECURITY object for "IDOC_ID"
                            if (new CSecurity(ref moBaton).CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, mildocId,
                                Wrench_Shared.CEnumerator.Document.Security.DOC_SEC_SFC_CONS_RO, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allowed)
                            {
                                return meReturn;
                            }
                        }
                        else
                        {
                            //Get the IDOC_ID for this FILE_ID
                            moColParms = new System.Collections.Generic.List<string>();
                            // With no positive id from DOC_INFO, query 226 takes FILE_ID as its
                            // only parameter, and FilterFields is given IDOC_ID as the field list.
                            moColParms.Add(miFileID.ToString());
                            msSQL = Wrench_SQLBank.CSQLManager.FilterFields(
                                            Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 226, moColParms), "IDOC_ID");
                            oDsParms = new DataSet();
                            oDsParms = moDBManager.GetData(msSQL);
                            //check if any icabinet record exist for this FILE ID
                            if (oDsParms != null && oDsParms.Tables.Count > 0 && oDsParms.Tables[0].Rows.Count > 0)
                            {
                                // Only the first returned row is used. If its IDOC_ID is not
                                // numeric, mildocId becomes 0 and both the security and the
                                // operation checks are skipped. When the query returns no rows,
                                // mildocId keeps the value read from DOC_INFO.
                                int.TryParse(oDsParms.Tables[0].Rows[0]["IDOC_ID"].ToString(), out mildocId);
                                //Check the SECURITY object for "IDOC_ID"
                                if (mildocId > 0)
                                {
                                    // Same right and same Allowed rule as the direct check above,
                                    // applied to the id found by query 226.
                                    if (new CSecurity(ref moBaton).CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, mildocId,
                                        Wrench_Shared.CEnumerator.Document.Security.DOC_SEC_SFC_CONS_RO, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allowed)
                                    {
                                        return meReturn;
                                    }
                                }
                            }
                        }

                        //Operation check for the user for the core doc
                        if (mildocId > 0 && !CanUserDoThisOperation(mildocId, moBaton.msLoginName,
                                                                          Wrench_Shared.CEnumerator.Document.Operations.REVIEW, -1, -1,
                                                                          Wrench_Shared.CEnumerator.Document.DocumentType.Invalid)
                            )
                        {
                            // For an id from either path, the user must also be allowed the REVIEW
                            // operation on the document, with -1, -1 and DocumentType.Invalid
                            // passed for the remaining arguments; a refusal returns Error.
                            return meReturn;
                        }
                    }
                }


                // An INPUT_COMMENTS table that is missing or has no rows gets message 175; the
                // loop below needs at least one file to test.
                if (!oDsInput.Tables.Contains("INPUT_COMMENTS") || oDsInput.Tables["INPUT_COMMENTS"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 175), "", -1, -1);
                    return meReturn;
                }
                // Every comment row's FILE_ID must point to a PDF in FILE_INDEX, and the first row
                // that fails stops with Error. For example, with rows for files 12 and 15 where 15
                // is ".DOCX", file 12 passes and file 15 gives message 174.
                for (int index = 0; index < oDsInput.Tables["INPUT_COMMENTS"].Rows.Count; index++)
                {

                    // A non-numeric FILE_ID in a comment row parses to 0 and is looked up as 0.
                    // The main row, by contrast, was rejected unless its FILE_ID was positive.
                    int.TryParse(oDsInput.Tables["INPUT_COMMENTS"].Rows[index]["FILE_ID"].ToString(), out miFileID);
                    oDsParms = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, miFileID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                    // GetFieldValue answers Failure for no row, never NothingFound (as CDocument_ComparePDF's read of FILE_INDEX.FILE_TYPE compares)
                    if (moDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref msFileTypeVal, oDsParms) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 312), "", -1, -1);
                        return meReturn;
                    }
                    if (msFileTypeVal.ToUpper() != ".PDF")
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 174), "", -1, -1);
                        return meReturn;
                    }
                }


                // Reached only when the main file, any rights checks and every comment file have
                // passed.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                // Any exception above ends here as Error, with the exception text as the value for
                // message 1.
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                // The finally block also runs for every early return inside try, so TraceOUT
                // always pairs with the TraceIN above.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);

                moDiag = null;
                moDBManager = null;
                moValues = null;
                oDsParms = null;
                moColParms = null;
                oDsCabinetInfo = null;
            }
            return meReturn;
        }

        /// <summary>
        /// Validate Input Data for Save Reviewed Comments
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataReviewedComments(DataSet oDsInput)
        {
            // Shape check for saving reviewed comments: only INPUT_MAIN is validated, so one table
            // is enough, and that one result alone decides Success.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            string msMandatoryTables = string.Empty;
            string msMandatoryColumns = string.Empty;
            string msATValueColumns = string.Empty;
            System.Collections.Generic.List<Wrench_Shared.CMessage> oMsgCol = null;
            System.Collections.Generic.List<string> moValues;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);

                //Validation #1-Input dataset must not be null
                if (oDsInput is null)
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 2, null));
                //Validation #2-Total no. of tables available in input dataset, should be at least 1
                if (oDsInput.Tables.Count < 1)
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AppGlobal, 36));

                Wrench_Utilities.CTools moCTools = new Wrench_Utilities.CTools(ref moBaton);

                oMsgCol = new System.Collections.Generic.List<Wrench_Shared.CMessage>();

                //Validation #3- Mandatory Table Check & Valid Column Name/Value for "INPUT_MAIN"
                msMandatoryTables = "INPUT_MAIN";
                // Eight columns must be present, but only PROCESS_ID, FILE_ID and
                // REVIEWED_FILE_URL are in the third list; the other five, such as RUN_ID and
                // ROUTING_ID, appear in the column list only.
                msMandatoryColumns = "PROCESS_ID,FILE_ID,REVIEWED_FILE_URL, DESCRIPTION, ASSO_PURPOSE, RUN_ID, ROUTING_ID, ROUTING_SUB_ID";
                msATValueColumns = "PROCESS_ID,FILE_ID,REVIEWED_FILE_URL";
                if (moCTools.ValidateInputDataTable(
                                            Wrench_Shared.CEnumerator.Modules.Biz_Logic, ref oMsgCol,
                                            ref oDsInput,
                                            msMandatoryTables,
                                            msMandatoryColumns,
                                            msATValueColumns)) meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                // Covers the null and no-table throws above; any messages already collected in
                // oMsgCol are still published in finally.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                if (oMsgCol != null && oMsgCol.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgCol);
                }
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);

                moDiag = null;
                oMsgCol = null;
                moValues = null;
            }
            return meReturn;
        }        

        /// <summary>
        /// Validate Data for Save Reviewed Comments
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateReviewedComments(DataSet oDsInput)
        {
            // Validates reviewed-comment input in three steps: the FILE_ID guard, the shape check
            // through ValidateDataReviewedComments, then the FILE_INDEX PDF test. Unlike comment
            // consolidation, no security or operation rights are checked and no second table is
            // read.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            System.Collections.Generic.List<string> moValues = null;
            Wrench_Utilities.CDBManager moDBManager = null;
            DataSet oDsParms = null;
            string msFileTypeVal = string.Empty;
            int miFileID = -1;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);
                // Same guard as for comment consolidation, except that one table is enough; a
                // missing, non-numeric or non-positive FILE_ID in the first INPUT_MAIN row gives
                // message 2.
                if (oDsInput is null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out miFileID) || miFileID <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 2), "", -1, -1);
                    return meReturn;
                }
                if (ValidateDataReviewedComments(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return meReturn;
                }
                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                //Validate FILE_ID - check if .PDF file exist
                oDsParms = null;
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, miFileID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                // GetFieldValue answers Failure for no row, never NothingFound (as CDocument_ComparePDF's read of FILE_INDEX.FILE_TYPE compares)
                if (moDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref msFileTypeVal, oDsParms) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 312), "", -1, -1);
                    return meReturn;
                }

                // Only the main file is tested, with the same upper-case comparison to ".PDF" and
                // message 174 on a mismatch.
                if(msFileTypeVal.ToUpper() != ".PDF")
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 174), "", -1, -1);
                    return meReturn;
                }


                // Success here means the shape check passed and the main file is recorded as a
                // PDF.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);

                moDiag = null;
                moDBManager = null;
                oDsParms = null;
                moValues = null;
            }
            return meReturn;
        }
        /// <summary>
        /// Description: This Function is Validate the "Input Data" is not blank and Empty.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataHideReplyPending(DataSet oDsInput)
        {
            // Unlike the other shape checks, a null dataset is reported directly as message 2
            // rather than through a thrown exception, so the catch block is not involved.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            string msMandatoryTables = string.Empty;
            string msMandatoryColumns = string.Empty;
            string msATValueColumns = string.Empty;
            System.Collections.Generic.List<Wrench_Shared.CMessage> oMsgCol = null;
            System.Collections.Generic.List<string> moValues;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);
                // The expression parses as (oDsInput is null) == false, so this block runs for any
                // non-null dataset.
                if (oDsInput is  null == false)
                {
                    //Validation #1-Input dataset must not be null
                    oMsgCol = new System.Collections.Generic.List<Wrench_Shared.CMessage>();
                    //Validation #2-Total no. of tables available in input dataset, should be at least 1
                    if (oDsInput.Tables.Count < 1) moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AppGlobal, 36), "", -1, -1);
                    // A dataset with no tables gets message 36 added straight to moBaton.Messages,
                    // but validation goes on, and ValidateInputDataTable still runs on that
                    // dataset and decides the result.
                    Wrench_Utilities.CTools moCTools = new Wrench_Utilities.CTools(ref moBaton);
                    //Validation #3- Mandatory Table Check & Valid Column Name/Value for "INPUT_MAIN"
                    msMandatoryTables = "INPUT_MAIN";
                    msMandatoryColumns = "PROCESS_ID, CORR_ID, RECIPIENTS, HIDE_REPLY_PENDING";
                    // All four columns are both required and listed in the third list, so each one
                    // is also passed as a value column.
                    msATValueColumns = "PROCESS_ID, CORR_ID, RECIPIENTS, HIDE_REPLY_PENDING";
                    if (moCTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Biz_Logic, ref oMsgCol, ref oDsInput, msMandatoryTables, msMandatoryColumns, msATValueColumns)) meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
                else moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 2), "", -1, -1);
            }
            catch (System.Exception moEx)
            {
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                // Messages from the table check are appended after any message 36 added directly
                // above, so that one appears first.
                if (oMsgCol != null && oMsgCol.Count > 0) moBaton.Messages.AddRange(oMsgCol);
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);
                moDiag = null;
                oMsgCol = null;
                moValues = null;
            }
            return meReturn;
        }

        /// <summary>
        /// Get Templates by Project and/or Genealogy
        /// </summary>
        /// <param name="iProjectID"></param>
        /// <param name="iGenealogyID"></param>
        /// <param name="oDsTemplateInfo"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetDocumentTemplates(int iProjectID, int iGenealogyID, ref DataSet oDsTemplateInfo)
        {
            // Looks up templates through a fallback chain: project and genealogy together (query
            // 60), then project alone (61), then genealogy alone (62), and a parameterless query
            // 63 when neither ID is positive. Each later step runs only if the current result is
            // null, has no tables, or has no rows in its first table.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            System.Collections.Generic.List<string> moValues = null;
            System.Collections.Generic.List<string> moColParms = null;
            string msSQL = string.Empty;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);
                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Both IDs must be positive for the combined query; for example, project 5 and
                // genealogy 7 run query 60 with the parameters in that order.
                if ((iProjectID > 0) && (iGenealogyID > 0))
                {
                    //Fetching all templates
                    moColParms = new System.Collections.Generic.List<string>();
                    moColParms.Add(iProjectID.ToString());
                    moColParms.Add(iGenealogyID.ToString());
                    msSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Template, 60, moColParms);
                    oDsTemplateInfo = new DataSet();
                    oDsTemplateInfo = moDBManager.GetData(msSQL);
                }

                // With project 5 and genealogy 7, this runs only if query 60 found nothing; with
                // project 5 and genealogy 0, it is the first query. When query 60 did not run, the
                // emptiness test reads oDsTemplateInfo as passed in, so a caller's non-empty
                // dataset is returned unchanged.
                if (iProjectID > 0)
                {
                    //If templates not found then get them by Project
                    if (oDsTemplateInfo is null || oDsTemplateInfo.Tables.Count == 0 || oDsTemplateInfo.Tables[0].Rows.Count == 0)
                    {
                        moColParms = new System.Collections.Generic.List<string>();
                        moColParms.Add(iProjectID.ToString());
                        msSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Template, 61, moColParms);
                        oDsTemplateInfo = new DataSet();
                        oDsTemplateInfo = moDBManager.GetData(msSQL);
                    }
                }
                // Last fallback for a positive genealogy ID; with both IDs set, it runs only after
                // queries 60 and 61 have both come back empty.
                if (iGenealogyID > 0)
                {
                    //If templates not found then get them by Genealogy
                    if (oDsTemplateInfo is null || oDsTemplateInfo.Tables.Count == 0 || oDsTemplateInfo.Tables[0].Rows.Count == 0)
                    {
                        moColParms = new System.Collections.Generic.List<string>();
                        moColParms.Add(iGenealogyID.ToString());
                        msSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Template, 62, moColParms);
                        oDsTemplateInfo = new DataSet();
                        oDsTemplateInfo = moDBManager.GetData(msSQL);
                    }
                }

                // Query 63 runs only when neither ID is positive (for example -1 and 0), and it
                // takes no parameters; again, a non-empty incoming dataset skips it.
                if (iProjectID < 1 && iGenealogyID < 1)
                {
                    if (oDsTemplateInfo is null || oDsTemplateInfo.Tables.Count == 0 || oDsTemplateInfo.Tables[0].Rows.Count == 0)
                    {
                        msSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Template, 63);
                        oDsTemplateInfo = new DataSet();
                        oDsTemplateInfo = moDBManager.GetData(msSQL);
                    }
                }
                // Success is returned whether or not any rows were found, so callers must inspect
                // oDsTemplateInfo; only an exception gives Error.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);

                moDiag = null;
                moDBManager = null;
                moValues = null;
                moColParms = null;
            }
            return meReturn;
        }

        /// <summary>
        /// Takes ObjectId and ObjectType for collecting the affetced document list
        /// </summary>
        /// <param name="iObjectID"></param>
        /// <param name="eObjectType"></param>
        /// <param name="oDsDocumentList"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetTheAffectedDocumentList(int iObjectID,
                                                                                Wrench_Shared.CEnumerator.Objects eObjectType,
                                                                                ref DataSet oDsDocumentList)
        {
            // Chooses a query by object type: a Document id uses query 1 of Biz_Logic and a
            // Routing id uses query 188 of Biz_Request. Each takes the id as its only parameter
            // and passes a fixed field list to FilterFields.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode meReturn = Wrench_Shared.CEnumerator.ReturnCode.Error;
            System.Collections.Generic.List<string> moValues = null;
            System.Collections.Generic.List<string> moColParms = null;
            string msSQL = string.Empty;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceIN);
                // The id must be positive in both branches; any other object type, or an id of 0
                // or less, leaves msSQL empty.
                if ((iObjectID > 0) && eObjectType == Wrench_Shared.CEnumerator.Objects.Document)
                {
                    //Get DocumentList
                    moColParms = new System.Collections.Generic.List<string>();
                    moColParms.Add(iObjectID.ToString());
                    msSQL = Wrench_SQLBank.CSQLManager.FilterFields(
                                Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moColParms), 
                            "IDOC_ID,ORDER_ID,GENO_KEY,CLIENT_REF,DEF_GENO_KEY_COMMENT,INT_REV_NO,ADD_AS_RELEASED,ORDER_ID,REV_SERIES_ID, "
                            + "ORDER_NO,USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_NO_VALUE,USER_REV_NO_STATUS,LCS_CODE");
                } else if ((iObjectID > 0) && eObjectType == Wrench_Shared.CEnumerator.Objects.Routing)
                {
                    //Get DocumentList
                    moColParms = new System.Collections.Generic.List<string>();
                    moColParms.Add(iObjectID.ToString());
                    // The Routing field list also names OBJECT_ID, OBJECT_TYPE and LINK_TYPE,
                    // which the Document list does not.
                    msSQL = Wrench_SQLBank.CSQLManager.FilterFields(
                                Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Request, 188, moColParms),
                                                    "OBJECT_ID,OBJECT_TYPE,LINK_TYPE,IDOC_ID,ORDER_ID,GENO_KEY,CLIENT_REF,DEF_GENO_KEY_COMMENT,"
                                                    + "INT_REV_NO,ADD_AS_RELEASED,REV_SERIES_ID,ORDER_NO,USER_REV_SERIES_ID,USER_REV_NO_INDEX,"
                                                    + "USER_REV_NO_VALUE,USER_REV_NO_STATUS,LCS_CODE");
                }
                // msSQL is empty exactly when neither branch matched, so its length decides
                // between running the query and returning NothingFound.
                if (msSQL.Length > 0)
                {
                    moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                    oDsDocumentList = new DataSet();
                    // oDsDocumentList is replaced only on this path; on NothingFound, the caller's
                    // dataset is left as passed.
                    oDsDocumentList = moDBManager.GetData(msSQL, true);
                }
                else
                {
                    // NothingFound here means the request was not for a positive Document or
                    // Routing id; no query ran, and finally still logs TraceOUT.
                    meReturn = Wrench_Shared.CEnumerator.ReturnCode.NothingFound;
                    return meReturn;
                }
                // Success is set once GetData returns, with no check of the rows it returned.
                meReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception moEx)
            {
                moValues = new System.Collections.Generic.List<string>();
                moValues.Add(moEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, 1, moValues), "", -1, -1);
            }
            finally
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.TraceOUT);
                moDiag = null;
                moDBManager = null;
                moValues = null;
                moColParms = null;
            }
            return meReturn;
        }

    }
}
