/*
 * Adds document-linking members to CDocument: a check-out lookup, two schema builders, and the
 * LinkDocument operation. IsFileCheckedOut runs one configured query and reads its IS_CHECKEDOUT
 * flag. The schema builders return empty DataSets that callers fill in as input for LinkDocument
 * and for delete validation. LinkDocument validates its input and resolves the source document and
 * each destination. It collects forward and optional reverse DOC_REF_DOC statements, runs them in
 * a single ExecuteSQL call, then logs the operation and requests scheduled processing for tasks
 * found for the source document. Every method brackets its work with entry and exit diagnosis
 * calls on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Scheduling;
using Document = Wrench_Shared.CEnumerator.Document;
using Operations = Wrench_Shared.CEnumerator.Document.Operations;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{

    /// <summary>
    /// Provides methods to run Document Management actions.
    /// </summary>
    public partial class CDocument
    {
        #region Public Method
        /// <summary>
        /// Method to check whether a Document is Checked Out or not.
        /// </summary>
        /// <param name="iFileId">File Id of the document.</param>
        /// <returns>Returns True if Document is Checked Out, else Returns False.</returns>
        public bool IsFileCheckedOut(int iFileId, ref DataSet roDsCheckOutInfo)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            List<string> lstArgs = null;
            bool isCheckedOut = false;
            List<Wrench_DataContract.Utilities.SQL> oSQLs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_ENTRY);

                // Ids below 1 are rejected before any database work. Nothing in this method
                // catches the exception, so it reaches the caller after the finally block has
                // logged method exit.
                if (iFileId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, 2, null, 1));
                }

                oDbManager = new CDBManager(ref moBaton);
                lstArgs = new List<string>();
                lstArgs.Add(iFileId.ToString());

                // The query text comes from CSQLManager by module and number, with the file id as
                // its only argument.
                oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                oSQLs.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, 40, null),
                    Parameter = lstArgs
                });
                // The ref argument is overwritten with the query result whatever the caller passed
                // in, so the caller gets the fetched row even when the method returns false.
                roDsCheckOutInfo = oDbManager.GetData(oSQLs, false);

                // Check for Check Out of the Document
                if (roDsCheckOutInfo != null && roDsCheckOutInfo.Tables.Count > 0 && roDsCheckOutInfo.Tables[0].Rows.Count > 0)
                {
                    // Only the exact text "1" counts as checked out. A DBNull value becomes an
                    // empty string through ToString, and values such as "0" or "True" also leave
                    // the result false.
                    if (roDsCheckOutInfo.Tables[0].Rows[0]["IS_CHECKEDOUT"].ToString().Equals("1"))
                    {
                        isCheckedOut = true;
                    }
                }
                else
                {
                    // An empty or missing result throws instead of returning false, so callers
                    // must handle NucleusException for file ids the query does not find.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, 261, null, 1));

                }

                return isCheckedOut;
            }
            finally
            {
                // The exit diagnosis runs both on a normal return and when one of the exceptions
                // above is thrown.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_EXIT);
                oDiag = null;
                oDbManager = null;
                lstArgs = null;
            }
        }

        /// <summary>
        /// Method to get Input Data schema for LinkDocument.
        /// </summary>
        /// <returns>Returns the dataset with schema for LinkDocument.</returns>
        public DataSet GetSchemaLinkDocument()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDataTable = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_ENTRY);
                CTools oTools = new CTools(ref moBaton);
                //Dataset output paramter creation
                oDataTable = new DataTable();
                oDs = new DataSet();

                // INPUT_MAIN holds the source document; LinkDocument reads only its first row,
                // taking IDOC_ID and an optional INT_REV_NO.
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                // INT_REV_NO differs from the two columns above only in the fourth argument to
                // AddInputDataColumn.
                oTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oDs.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                // INPUT_LINK_DOC_DETAILS has the same three columns; LinkDocument treats each row
                // as one destination document to link to.
                oDataTable.TableName = "INPUT_LINK_DOC_DETAILS";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oDs.Tables.Add(oDataTable);

                // Create Primary Key
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_EXIT);
                oDiag = null;
                oDataTable = null;
            }

            //Return resultant dataset
            return oDs;
        }

        /// <summary>
        /// Method to Link Document.
        /// </summary>
        /// <param name="oDsInput">Input Dataset</param>
        /// <returns>Returns SUCCESS if the documents are linked, else FAILURE.</returns>
        public ReturnCode LinkDocument(DataSet oDsInput, bool bReverseLinkRequired = true)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTools = new CTools(ref moBaton);
            // This starts as FAILURE and is set to SUCCESS only at the end of the try block, so
            // every early return and the catch path report FAILURE.
            ReturnCode eReturnCode = ReturnCode.FAILURE;

            DataSet oDs = null, oDsDetails = null, oLinkDs = null;
            List<string> lstArgs = null, lstArgs2 = null, lstArgs3 = null;
            string strLinkDetails = string.Empty, strDate = string.Empty, strRevDetails = string.Empty;
            string strDocNo = string.Empty, strUser = string.Empty;
            // The value -1 marks a revision that was not supplied. Int32.TryParse writes 0, not
            // -1, when parsing fails, so a bad value becomes 0.
            int iSourceDocId = -1, iSourceIntRevNo = -1, iDestinationDocId = -1, iDestIntRevNo = -1, iFileId = -1;
            int iSourceVersionNo = -1, iDestVersionNo = -1, iDestFileId = -1, iTaskId = 0;
            string strDestUserRevNo = string.Empty;
            DataSet oDsLogActivity = null, oDsUser = null, refDs = null;
            bool bReverseLinked = false;
            CUtility oUtility = new CUtility(ref moBaton);

            List<CEnumerator.Document.DocumentProperties> lstDocProperties = new List<CEnumerator.Document.DocumentProperties>();

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_ENTRY);

                // The input needs at least two tables, an INPUT_MAIN table with a row, and an
                // integer IDOC_ID in that row. Otherwise a critical message is queued on moBaton
                // and FAILURE is returned.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iSourceDocId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, ReturnCode.FAILURE, null);
                    return eReturnCode;
                }

                oDbManager = new CDBManager(ref moBaton);

                // The two validators run in this order. A non-SUCCESS result from either returns
                // FAILURE without adding a message here.
                if (ValidateDataLinkDocument(oDsInput) != ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                if (ValidateLinkDocument(oDsInput) != ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                // Tables[0] is taken to be INPUT_MAIN. A DBNull cell gives an empty string from
                // ToString, so the length test, not the null test, is what skips a blank
                // INT_REV_NO.
                if (oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString() != null && oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString().Length > 0)
                {
                    // For example, an INT_REV_NO of "abc" fails to parse and sets iSourceIntRevNo
                    // to 0, and that 0 is then passed to GetDocumentDetails instead of -1.
                    Int32.TryParse(oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iSourceIntRevNo);
                }

                lstDocProperties.Add(CEnumerator.Document.DocumentProperties.ALL);
                // The else branch runs only when iSourceIntRevNo is -1, so both branches pass the
                // same revision value.
                if (iSourceIntRevNo != -1)
                {
                    GetDocumentDetails(iSourceDocId, ref oDs, lstDocProperties, iSourceIntRevNo);
                }
                else
                {
                    GetDocumentDetails(iSourceDocId, ref oDs, lstDocProperties, -1);
                }
                
                // A source document with no detail row stops the call with message 262 before any
                // destination is read.
                if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, 262, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, ReturnCode.FAILURE, null);
                    return eReturnCode;
                }

                //Get Source Document Internal Reivision No, Verison No and File Id
                Int32.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iSourceIntRevNo);
                // The source's revision, version, file id and user revision label are copied into
                // locals because oDs is overwritten by each destination lookup in the loop.
                // iSourceIntRevNo now holds the revision actually returned, replacing the input
                // value.
                Int32.TryParse(oDs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iSourceVersionNo);
                Int32.TryParse(oDs.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
                strRevDetails = oDs.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();
                // lstArgs2 only collects statement text. Nothing is written to the database until
                // every destination row has been resolved.
                lstArgs2 = new List<string>();

                for (int iCount = 0; iCount < oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Count; iCount++)
                {
                    // A non-numeric destination IDOC_ID parses to 0, and that 0 is used in the
                    // lookups and statements below.
                    Int32.TryParse(oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString(), out iDestinationDocId);
                    // The revision is reset for each row so a revision given on an earlier row
                    // does not carry into a row that leaves INT_REV_NO blank.
                    iDestIntRevNo = -1;
                    
                    // bReverseLinked is reset for each row, so it reflects only whether this
                    // row's destination has a DOC_CORRESPONDENCE row with CORR_SOURCE 1.
                    bReverseLinked = false;
                    if (bReverseLinkRequired)
                    {
                        // A fresh parameter set is built for each row; the count query looks at
                        // DOC_CORRESPONDENCE rows for the destination id only.
                        refDs = new DataSet();
                        //Checking whether reverse link is already present or not.
                        CSQLManager.MakeParm(ref refDs, "IDOC_ID", DBManager.DataTypes.INTEGER,
                        iDestinationDocId.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref refDs, "CORR_SOURCE", DBManager.DataTypes.VARCHAR, "1", DBManager.DBOperators.EQUALS);

                        if (oDbManager.GetRowCount("DOC_CORRESPONDENCE", "CORR_ID", refDs) > 0)
                        {
                            bReverseLinked = true;
                        }
                    }
                    
                    //Get destination Document Internal Reivision No, Verison No and File Id
                    if (oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString() != null && oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString().Length > 0)
                    {
                        // Same blank and parse handling as the source revision: a blank cell keeps
                        // -1 and an unparsable one becomes 0.
                        Int32.TryParse(oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString(), out iDestIntRevNo);
                    }

                    lstDocProperties.Add(CEnumerator.Document.DocumentProperties.ALL);

                    if (iDestIntRevNo != -1)
                    {
                        GetDocumentDetails(iDestinationDocId, ref oDs, lstDocProperties, iDestIntRevNo);
                    }
                    else
                    {
                        GetDocumentDetails(iDestinationDocId, ref oDs, lstDocProperties, -1);
                    }
                   
                    // A destination with no detail row returns FAILURE for the whole call. The
                    // statements already collected are dropped without being executed, so no links
                    // are written.
                    if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, 262, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, ReturnCode.FAILURE, null);
                        return eReturnCode;
                    }

                    // The destination's resolved revision replaces the requested one, so a -1
                    // request ends up stored as the actual revision number returned.
                    Int32.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iDestIntRevNo);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iDestVersionNo);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["FILE_ID"].ToString(), out iDestFileId);
                    strDestUserRevNo = oDs.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();

                    // This YYYYMMDD date is used only in the description text; the DATETIME
                    // columns below each get their own SYSTEM-format timestamp.
                    strDate = oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.YYYYMMDD);

                    oDsUser = new DataSet();
                    CSQLManager.MakeParm(ref oDsUser, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, moBaton.msLoginName, DBManager.DBOperators.EQUALS);
                    // The display name is looked up in USER_MSTR by the session login name, once
                    // per destination row, and goes into the description text.
                    oDbManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref strUser, oDsUser);

                    strLinkDetails = "Referred by " + strUser + " on " + strDate;

                    // Forward link: the source document (IDOC_ID, DOC_INT_REV_NO) refers to this
                    // destination (the REF_ columns). REFERRED_BY stores the numeric user id,
                    // while LAST_EDITED_BY stores the login name.
                    oLinkDs = new DataSet();
                    CSQLManager.MakeParm(ref oLinkDs, "IDOC_ID", DBManager.DataTypes.INTEGER, iSourceDocId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REF_IDOC_ID", DBManager.DataTypes.INTEGER, iDestinationDocId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REF_INT_REV_NO", DBManager.DataTypes.INTEGER, iDestIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REF_VERSION_NO", DBManager.DataTypes.INTEGER, iDestVersionNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "LAST_EDITED_BY", DBManager.DataTypes.VARCHAR, moBaton.msLoginName, DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "DOC_INT_REV_NO", DBManager.DataTypes.INTEGER, iSourceIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "DESCRIPTION", DBManager.DataTypes.VARCHAR, strLinkDetails, DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REF_FILE_ID", DBManager.DataTypes.INTEGER, iDestFileId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REF_USER_REV_NO_VALUE", DBManager.DataTypes.VARCHAR, strDestUserRevNo, DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REFERRED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oLinkDs, "REFERRED_BY", DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), DBManager.DBOperators.EQUALS);

                    // The statement text built from the parameter set is queued for the batch, one
                    // per destination row, with no check for an existing forward row.
                    lstArgs2.Add(CSQLManager.GetSQL("DOC_REF_DOC", oLinkDs));

                    //Reverse link
                    if (bReverseLinkRequired && !bReverseLinked)
                    {
                        //Checking whether reverse link is already present or not.
                        oDsUser = new DataSet();
                        CSQLManager.MakeParm(ref oDsUser, "IDOC_ID", DBManager.DataTypes.INTEGER, iDestinationDocId.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsUser, "REF_IDOC_ID", DBManager.DataTypes.INTEGER, iSourceDocId.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsUser, "REF_INT_REV_NO", DBManager.DataTypes.INTEGER, iSourceIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsUser, "DOC_INT_REV_NO", DBManager.DataTypes.INTEGER, iDestIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                        // The reverse row is queued only when GetRowCount finds no DOC_REF_DOC row
                        // where the destination already refers to the source at these two
                        // revisions.
                        if (oDbManager.GetRowCount("DOC_REF_DOC", "IDOC_ID", oDsUser) < 1)
                        {
                            // This mirrors the forward row with the roles swapped. The REF_
                            // columns take the source's version, file id and user revision label
                            // saved before the loop, and the description text is the same.
                            oLinkDs = new DataSet();
                            CSQLManager.MakeParm(ref oLinkDs, "IDOC_ID", DBManager.DataTypes.INTEGER, iDestinationDocId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REF_IDOC_ID", DBManager.DataTypes.INTEGER, iSourceDocId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REF_INT_REV_NO", DBManager.DataTypes.INTEGER, iSourceIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REF_VERSION_NO", DBManager.DataTypes.INTEGER, iSourceVersionNo.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "LAST_EDITED_BY", DBManager.DataTypes.VARCHAR, moBaton.msLoginName, DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "DOC_INT_REV_NO", DBManager.DataTypes.INTEGER, iDestIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "DESCRIPTION", DBManager.DataTypes.VARCHAR, strLinkDetails, DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REF_FILE_ID", DBManager.DataTypes.INTEGER, iFileId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REF_USER_REV_NO_VALUE", DBManager.DataTypes.VARCHAR, strRevDetails, DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REFERRED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oLinkDs, "REFERRED_BY", DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), DBManager.DBOperators.EQUALS);

                            lstArgs2.Add(CSQLManager.GetSQL("DOC_REF_DOC", oLinkDs));
                        }
                    }
                }

                // Every processed destination row adds a forward statement, so the list is empty
                // only when INPUT_LINK_DOC_DETAILS has no rows. All statements go to ExecuteSQL in
                // one call.
                if (lstArgs2.Count > 0)
                {
                    if (oDbManager.ExecuteSQL(lstArgs2) != ReturnCode.SUCCESS)
                    {
                        // An ExecuteSQL failure queues a critical message from the SCHEDULING
                        // module, skips the logging and task steps, and returns FAILURE.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SCHEDULING, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, ReturnCode.FAILURE, null);
                        return eReturnCode;
                    }
                    else
                    {
                        oDsDetails = new DataSet();
                        // After the loop, iDestinationDocId holds the last row's id. The single
                        // log entry, recorded against the source document, names only that
                        // destination's DOC_NO.
                        CSQLManager.MakeParm(ref oDsDetails, "IDOC_ID", DBManager.DataTypes.INTEGER, iDestinationDocId.ToString(), DBManager.DBOperators.EQUALS);
                        oDbManager.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref strDocNo, oDsDetails);
                        LogOperation(CEnumerator.Document.Operations.DOCUMENTREFURLED, iSourceDocId, -1, iSourceIntRevNo, iSourceVersionNo, CMsgManager.GetMessage(CEnumerator.Modules.SCHEDULING, 334, null, 1) + " '" + strDocNo + "'" + " has been added.");
                    }
                }

                // This starts at -1, but a TASK_ID that fails to parse below sets it to 0, and
                // that 0 is passed on as is.
                iTaskId = -1;
                oDsLogActivity = new DataSet();

                CWorkBreakdownStructure oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                lstArgs3 = new List<string>();

                lstArgs3.Add(iSourceDocId.ToString());
                // Task rows are fetched with the source document id as the only argument to
                // TASKMGMT query 110.
                oDsLogActivity = oDbManager.GetData(CSQLManager.GetSQL(Modules.TASKMGMT, 110, lstArgs3), false);

                if (oDsLogActivity != null)
                {
                    if (oDsLogActivity.Tables.Count > 0)
                    {
                        if (oDsLogActivity.Tables[0].Rows.Count > 0)
                        {

                            for (int iCntVar = 0; iCntVar < oDsLogActivity.Tables[0].Rows.Count; iCntVar++)
                            {
                                Int32.TryParse(oDsLogActivity.Tables[0].Rows[iCntVar]["TASK_ID"].ToString(), out iTaskId);
                                // One scheduled process request is made per returned task row, in
                                // row order. Task ids repeated in the result are requested again.
                                oUtility.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.TASKS, 2, 0);
                            }
                        }
                    }
                }
                // SUCCESS is reached only after the links, the log entry and every task request
                // have completed without an exception.
                eReturnCode = ReturnCode.SUCCESS;

            }
            catch (Exception oEx)
            {
                // Unlike IsFileCheckedOut, any exception here, including a missing
                // INPUT_LINK_DOC_DETAILS table, becomes a critical message carrying the exception
                // text, and the method returns FAILURE.
                lstArgs = new List<string>();
                lstArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCMGMT, 1, lstArgs, 1), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.FAILURE, null);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside the
                // try block.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_EXIT);
                oDiag = null;
                oDbManager = null;
                oDs = null;
                lstArgs = null;
                lstArgs2 = null;
                oDsLogActivity=null;
                oDsDetails = null;
                oLinkDs = null;
                lstArgs3=null;
                oTools = null;
                oDsUser = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Method to get Input Data schema for ValidateDeleteDocument.
        /// </summary>
        /// <returns>Returns the dataset with schema for ValidateDeleteDocument.</returns>
        public DataSet GetSchemaDeleteDocument()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDataTable = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_ENTRY);

                CTools oTools = new CTools(ref moBaton);

                //Dataset output paramter creation
                oDataTable = new DataTable();
                oDs = new DataSet();

                // The delete schema has only INPUT_MAIN with the same three column names;
                // PROCESS_ID is again its primary key.
                oDataTable.TableName = "INPUT_MAIN";
                // Here the two boolean arguments after the data type are both true, where the link
                // schema passes false for PROCESS_ID.
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.INTEGER, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                // INT_REV_NO passes "-1" in the argument position where the other columns pass
                // null, and passes false in the fourth argument, where the link schema passes
                // true.
                oTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", DBManager.DataTypes.INTEGER, false, false, "-1", null, null, false, false, 0);
                oDs.Tables.Add(oDataTable);

                // Create Primary Key
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.WRENCH_DIAGNOSIS_ON_METHOD_EXIT);
                oDiag = null;
                oDataTable = null;
            }

            //Return resultant dataset
            return oDs;
        }

        #endregion

    }
}
