/*
 * Loads, links and updates document records for CDocument through the shared moBaton context,
 * which carries the message list, the client time zone and the login name. GetDocumentDetails
 * calls the single-document overload once per ID and merges each result into one caller-owned
 * DataSet. InheritAttachmentsOnRevision reads the documents tied to a revision, builds a link
 * request from GetSchemaLinkDocument, passes it to LinkDocument and then runs one follow-up SQL
 * statement. GetSchemaManageCorrespondenceFollowUp returns an empty INPUT_MAIN table layout.
 * ManageCorrespondenceFollowUp validates its input, reads only the first INPUT_MAIN row, chooses a
 * SQL template and SET clause from the follow-up status and the release flag, and executes at most
 * one statement. Each method brackets its work with diagnostics Begin and End and reports errors
 * as messages on moBaton.
 */
using System;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Get document details
        /// </summary>
        /// <param name="liDocIDs"> List of IDoc_ID</param>
        /// <param name="oDsDocumentDetails"> Out Parameter OUTPUT dataset</param>
        /// <returns> if fails then returns -1 else 1</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetDocumentDetails(System.Collections.Generic.List<int> liDocIDs, ref System.Data.DataSet oDsDocumentDetails, System.Collections.Generic.List<Wrench_Shared.CEnumerator.Document.DocumentProperties> eDocumentProperties = null)
        {
            // The diagnostics object is created before the try so that the finally block can
            // always log End, including on the early returns inside the loops.
            Wrench_Utilities.CDiagnostics oCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The result stays GSS_ERROR until every ID has loaded, so an early return or a caught
            // exception reports failure without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode eRetCode = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
            System.Collections.Generic.List<string> lsArguments = null;
            System.Data.DataSet oDataSet = null;

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);


                // An empty properties list is handled like null, so the call falls through to the
                // branch that passes no property filter.
                if (eDocumentProperties != null && eDocumentProperties.Count > 0)
                {
                    for(int indLoop = 0;indLoop < liDocIDs.Count; indLoop++)
                    {
                        // A fresh DataSet for each ID means each Merge adds only that document's
                        // tables and rows, not what earlier passes already loaded.
                        oDataSet = new System.Data.DataSet();
                        // The two branches differ only in the property list and the fifth
                        // argument, which is true only when properties were supplied; both pass -1
                        // and false for the other trailing arguments.
                        if (GetDocumentDetails(liDocIDs[indLoop], ref oDataSet, eDocumentProperties, -1, true, false) == Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR)
                        {
                            // This stops at the first failing ID; for IDs {5, 9} where 9 fails,
                            // the caller's DataSet keeps what 5 merged and GSS_ERROR is returned.
                            return eRetCode;
                        }
                        // The caller must pass a non-null DataSet, because Merge is called on it
                        // directly; a null one throws and ends in the catch block below.
                        oDsDocumentDetails.Merge(oDataSet);
                    }
                }
                else
                {
                    for(int indLoop = 0;indLoop < liDocIDs.Count; indLoop++)
                    {
                        oDataSet = new System.Data.DataSet();
                        if (GetDocumentDetails(liDocIDs[indLoop], ref oDataSet, null, -1, false, false) == Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR)
                        {
                            return eRetCode;
                        }
                        oDsDocumentDetails.Merge(oDataSet);
                    }
                }

                // An empty ID list skips both loops and reaches this line, so it returns GSS_OK
                // and leaves the caller's DataSet unchanged.
                eRetCode = Wrench_Shared.CEnumerator.ReturnCode.GSS_OK;
            }
            catch (System.Exception exc)
            {
                // Exceptions, such as those from a null ID list or a null output DataSet, become a
                // BIZLOGIC message 1 carrying the exception text, and the result stays GSS_ERROR.
                lsArguments = new System.Collections.Generic.List<string>();
                lsArguments.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsArguments), "", -1, -1);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                lsArguments = null;
            }

            return eRetCode;
        }

        /// <summary>
        /// This description Inherits Attachments on Revision
        /// </summary>
        /// <param name="iDocID">DOC_ID</param>
        /// <returns>if failed then (-1) else 1</returns>
        public Wrench_Shared.CEnumerator.ReturnCode InheritAttachmentsOnRevision(Wrench_Shared.CEnumerator.Document.AssociationType eAssoType, int iDocID)
        {
            // Diagnostics End is logged in the finally block, so every return path below, early or
            // late, closes the Begin logged here.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
            System.Data.DataSet oDataSet = null;
            System.Data.DataSet oLinkDataSet = null;
            System.Data.DataRow oLinkDataRow = null;
            System.Collections.Generic.List<string> lsArguments = null;
            System.Collections.Generic.List<string> lsSQLList = null;
            System.Collections.Generic.List<string> lsData = null;
            string sSQL = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // A negative document ID is rejected with BIZLOGIC message 2 before any database
                // access takes place.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1);
                    return eRetVal;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                lsArguments = new System.Collections.Generic.List<string>();
                lsArguments.Add(iDocID.ToString());

                // Related documents are queried only for the Revision association type; for any
                // other type oDataSet stays null and the check below returns at once.
                if (eAssoType == Wrench_Shared.CEnumerator.Document.AssociationType.Revision)
                {
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 259, lsArguments);
                    oDataSet = new System.Data.DataSet();
                    oDataSet = oDBManager.GetData(sSQL, false);
                }

                // With no query, no table or no rows, the method returns the ReturnCode default
                // without adding a message, so a revision with nothing to inherit issues no link
                // or SQL call.
                if (oDataSet == null || (oDataSet != null && oDataSet.Tables.Count == 0) || (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count < 1))
                {
                    eRetVal = default(Wrench_Shared.CEnumerator.ReturnCode);
                    return eRetVal;
                }


                // The link schema is expected to have INPUT_MAIN and INPUT_LINK_DOC_DETAILS
                // tables; the revision document goes into the main table and each queried row
                // becomes one detail row.
                oLinkDataSet = GetSchemaLinkDocument();
                oLinkDataRow = oLinkDataSet.Tables["INPUT_MAIN"].NewRow();
                // Every row uses PROCESS_ID 1, so the single main row and all detail rows belong
                // to the same link request.
                oLinkDataRow["PROCESS_ID"] = 1;
                oLinkDataRow["IDOC_ID"] = iDocID;
                oLinkDataSet.Tables["INPUT_MAIN"].Rows.Add(oLinkDataRow);

                // For example, three rows returned by SQL 259 produce three INPUT_LINK_DOC_DETAILS
                // rows, each holding that row's IDOC_ID.
                for (int ind = 0; ind < oDataSet.Tables[0].Rows.Count; ind++)
                {
                    oLinkDataRow = oLinkDataSet.Tables["INPUT_LINK_DOC_DETAILS"].NewRow();
                    oLinkDataRow["PROCESS_ID"] = 1;
                    oLinkDataRow["IDOC_ID"] = oDataSet.Tables[0].Rows[ind]["IDOC_ID"];
                    oLinkDataSet.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Add(oLinkDataRow);
                }

                // SQL 1011 runs only after LinkDocument reports GSS_OK, so when linking fails no
                // statement runs and GSS_ERROR is returned.
                if (LinkDocument(oLinkDataSet, false) == Wrench_Shared.CEnumerator.ReturnCode.GSS_OK)
                {
                    lsArguments = new System.Collections.Generic.List<string>();
                    lsArguments.Add(iDocID.ToString());

                    lsData = new System.Collections.Generic.List<string>();
                    // This statement is built from the same document ID as SQL 259 and is run
                    // through the list overload of ExecuteSQL.
                    lsData.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1011, lsArguments));

                    if (lsData.Count > 0 && oDBManager.ExecuteSQL(lsData) != Wrench_Shared.CEnumerator.ReturnCode.GSS_OK)
                    {
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
                        return eRetVal;
                    }
                }                
                else
                {
                    // A linking failure returns GSS_ERROR without adding a message of its own
                    // here.
                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
                    return eRetVal;
                }

                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_OK;
            }
            catch (System.Exception exc)
            {
                // The exception text is placed in lsData, which is passed as the arguments of
                // BIZLOGIC message 1.
                lsData = new System.Collections.Generic.List<string>();
                lsData.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsData), "", -1, -1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                lsArguments = null;
                lsData = null;
                oDiagnostics = null;
                oDBManager = null;
                lsSQLList = null;
                oDataSet = null;
                oLinkDataSet = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Builds the INPUT_MAIN layout with PROCESS_ID, IDOC_ID, FOLLOWUP_STATUS,
        /// FOLLOWUP_DUE_DATE, COMMENTS and RECIPIENTS_SENDER; there is no catch block, so any
        /// exception reaches the caller after diagnostics End is logged.
        /// </summary>
        public System.Data.DataSet GetSchemaManageCorrespondenceFollowUp()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet oDataSet = new System.Data.DataSet();
            System.Data.DataTable oDataTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);
                Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);
                oDataTable = new System.Data.DataTable();
                
                oDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID and IDOC_ID are added with false as the last argument, and the four
                // follow-up columns that come after them are added with true.
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false);
                oCTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false);
                oCTools.AddInputDataColumn(ref oDataTable, "FOLLOWUP_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oCTools.AddInputDataColumn(ref oDataTable, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true);
                oCTools.AddInputDataColumn(ref oDataTable, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, true);
                oCTools.AddInputDataColumn(ref oDataTable, "RECIPIENTS_SENDER", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true); 
                oDataSet.Tables.Add(oDataTable);
                // Making PROCESS_ID the primary key means the table rejects a second row with the
                // same PROCESS_ID.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDataTable = null;
            }

            return oDataSet;
        }

        /// <summary>
        /// This definition Manage Correspondence Follow Up
        /// </summary>
        /// <param name="oDsInput">Input dataset</param>
        /// <returns>-1 on error. Otherwise 1</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManageCorrespondenceFollowUp(ref System.Data.DataSet oDsInput, bool bIsFromRelease = false)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
            System.Collections.Generic.List<string> lsArguments = null;
            System.Collections.Generic.List<string> lsSQLList = null;
            string sSetStatement = string.Empty;
            string sSQL = string.Empty;
            System.Data.DataSet oDataSetParm;
            // The -1 starting values do not survive parsing: TryParse writes 0 to its out argument
            // when the text cannot be parsed.
            decimal iCorr_ID = -1;
            Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp eFollowUpStatus = Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.NONE;
            // RECIPIENTS_SENDER is read only as a number and is compared against
            // CorrespondenceFollowUp values in the NONE branch below.
            int recipientsSender = 0;
            int docID = -1;
            Wrench_Utilities.CTools oCTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oCTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null input, one with no tables, no INPUT_MAIN table or an empty INPUT_MAIN
                // table is rejected with BIZLOGIC message 2 before validation.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1);
                    return eRetVal;
                }

                // ValidateManageCorrespondenceFollowUp receives the release flag too and can
                // change the dataset because it is passed by reference; a non-OK result returns
                // GSS_ERROR without adding a message here.
                if (ValidateManageCorrespondenceFollowUp(ref oDsInput, bIsFromRelease) != Wrench_Shared.CEnumerator.ReturnCode.GSS_OK)
                    return eRetVal;

                // Only row 0 of INPUT_MAIN is read; CORR_ID is parsed as a decimal and IDOC_ID as
                // an int, and any other rows are ignored.
                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_ID"].ToString(), out iCorr_ID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out docID);

                // When FOLLOWUP_STATUS is DBNull no SQL is built, sSQL stays empty and the method
                // still returns GSS_OK.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"] != DBNull.Value)
                {
                    // A null RECIPIENTS_SENDER leaves recipientsSender at 0, so neither NONE
                    // sub-case below can match it.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_SENDER"] != DBNull.Value)
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_SENDER"].ToString(), out recipientsSender);

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString().Length > 0)
                    {
                        // Enum.TryParse accepts both a member name and its numeric text, so
                        // "FOLLOW_UP_ACTIVE" and that member's number pick the same branch.
                        Enum.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString(), out eFollowUpStatus);

                        // Each branch below fills parameter rows in oDataSetParm, turns them into
                        // a SET clause and picks a template: 1042 and 1038 take the correspondence
                        // ID, 1004 takes the document ID.
                        if (eFollowUpStatus == Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE)
                        {
                            //From Dist and inc doc if status is active then update thre following to cir_dar

                            if (bIsFromRelease)
                            {
                                // In release mode the status itself is written as well as the due
                                // date and comments, and the update is keyed by the correspondence
                                // ID through template 1042.
                                oDataSetParm = new System.Data.DataSet();
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString().Length > 0)
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString().Length > 0)
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString().Length > 0)
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                
                                // If none of the optional fields held a value, the parameter set
                                // has no rows, sSQL stays empty and nothing is updated.
                                if (oDataSetParm != null && oDataSetParm.Tables.Count > 0 && oDataSetParm.Tables[0].Rows.Count > 0)
                                {
                                    // The client time zone from moBaton is passed together with
                                    // the parameter rows when the SET clause is built.
                                    sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                                    lsArguments = new System.Collections.Generic.List<string>();
                                    lsArguments.Add(sSetStatement);
                                    lsArguments.Add(iCorr_ID.ToString());
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1042, lsArguments);
                                }
                            }
                            else
                            {
                                // Outside release mode only the due date and comments are set, and
                                // the update is keyed by the document ID through template 1004.
                                oDataSetParm = new System.Data.DataSet();
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString().Length > 0)
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString().Length > 0)
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                // Again, when neither the due date nor the comments is supplied,
                                // no SQL is built and the method ends with GSS_OK.
                                if (oDataSetParm != null && oDataSetParm.Tables.Count > 0 && oDataSetParm.Tables[0].Rows.Count > 0)
                                {
                                    sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                                    lsArguments = new System.Collections.Generic.List<string>();
                                    lsArguments.Add(sSetStatement);
                                    lsArguments.Add(docID.ToString());
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1004, lsArguments);
                                }
                            }
                        }
                        else if (eFollowUpStatus == Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.STOP_FOLLOWING)
                        {
                            // Stopping follow-up writes whichever of status, due date and comments
                            // are present, and template 1038 also receives the login name as a
                            // third argument.
                            oDataSetParm = new System.Data.DataSet();
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString().Length > 0)
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_STATUS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString().Length > 0)
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString().Length > 0)
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDataSetParm != null && oDataSetParm.Tables.Count > 0 && oDataSetParm.Tables[0].Rows.Count > 0)
                            {
                                sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                                lsArguments = new System.Collections.Generic.List<string>();
                                lsArguments.Add(sSetStatement);
                                lsArguments.Add(iCorr_ID.ToString());
                                lsArguments.Add(moBaton.msLoginName);
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1038, lsArguments);
                            }
                        }
                        else if (eFollowUpStatus == Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.NONE)
                        {
                            // With status NONE, RECIPIENTS_SENDER picks what is cleared; if it
                            // equals the FOLLOW_UP_ACTIVE number, the due date and comments are
                            // cleared by document ID.
                            if (recipientsSender == (int)Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE)
                            {
                                oDataSetParm = new System.Data.DataSet();
                                 
                                // Null values are passed on purpose here and below, so the SET
                                // clause clears these fields instead of skipping them.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                                lsArguments = new System.Collections.Generic.List<string>();
                                lsArguments.Add(sSetStatement);
                                lsArguments.Add(docID.ToString());


                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1004, lsArguments);
                            }
                            else if (recipientsSender == (int)Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.STOP_FOLLOWING)
                            {
                                // If RECIPIENTS_SENDER equals the STOP_FOLLOWING number, status,
                                // due date and comments are all cleared by correspondence ID, with
                                // the login name passed to template 1038.
                                oDataSetParm = new System.Data.DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                                lsArguments = new System.Collections.Generic.List<string>();
                                lsArguments.Add(sSetStatement);
                                lsArguments.Add(iCorr_ID.ToString());
                                lsArguments.Add(moBaton.msLoginName);

                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1038, lsArguments);
                            }
                        }
                        else if (eFollowUpStatus == Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.AUTO_STOP_FOLLOWING_DUE_DATE_PASSED)
                        {
                            // The passed-due-date case ignores the input due date and comments and
                            // writes its own values.
                            oDataSetParm = new System.Data.DataSet();
                            // The due date becomes the current day from CTools.GetDate at day
                            // accuracy in YYYYMMDD format.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oCTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DAY, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.YYYYMMDD), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // The status is written as the AUTO_STOP_FOLLOWING_DUE_DATE_PASSED
                            // value converted to its integer text, whatever value the input row
                            // held.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSetParm, "FOLLOWUP_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToInt32(Wrench_Shared.CEnumerator.Document.CorrespondenceFollowUp.AUTO_STOP_FOLLOWING_DUE_DATE_PASSED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetParm);
                            lsArguments = new System.Collections.Generic.List<string>();
                            lsArguments.Add(sSetStatement);
                            lsArguments.Add(iCorr_ID.ToString());
                            lsArguments.Add(moBaton.msLoginName);

                            // This uses the same template 1038 and arguments as the other stop
                            // cases, so all three differ only in the SET clause they pass.
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1038, lsArguments);
                        }
                    }
                }

                // At most one statement runs; any status that matched no branch, or a NONE row
                // whose RECIPIENTS_SENDER matched neither case, leaves sSQL empty and skips
                // execution.
                if (sSQL.Length > 0 && oDBManager.ExecuteSQL(sSQL) != Wrench_Shared.CEnumerator.ReturnCode.GSS_OK)
                {
                    // A failed update adds message 26 from the DISTRIBUTION module, not from
                    // BIZLOGIC, and returns GSS_ERROR.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DISTRIBUTION, 26), "", -1, -1);
                    return eRetVal;
                }

                // GSS_OK is returned both after a successful update and when no update was needed.
                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_OK;
            }
            catch (System.Exception exc)
            {
                // Exceptions, such as a missing CORR_ID column in the input row, end here with
                // BIZLOGIC message 1 and GSS_ERROR.
                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSS_ERROR;
                lsArguments = new System.Collections.Generic.List<string>();
                lsArguments.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsArguments), "", -1, -1);
            }
            finally
            {
                // Diagnostics End runs on every path, including the early returns after input
                // checks and validation.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                lsArguments = null;
                lsSQLList = null;
                oDataSetParm = null;
            }
            
            return eRetVal;
        }
    }
}
