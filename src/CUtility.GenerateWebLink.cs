/*
 * Builds, for a batch of record ids of one object type, a DataTable of ready-made HTML anchor
 * strings that open each record in the web application through an internal and an external base
 * URL. One SQL statement, chosen by object type, fetches the display data for all ids at once;
 * GetAtomURL supplies the two base URLs and CreateWebLinksTable supplies the column layout. Each
 * id then becomes one output row keyed by PROCESS_ID, whose query values are encrypted with
 * CCryptography and URL-encoded before they go into the href. Document ids that come from
 * correspondence are handed to a recursive call of the same method, and its rows are merged in.
 * Exceptions are logged to moBaton.Messages and reported through the return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Newtonsoft.Json; 

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Sucess once the loop finishes, or GeneralError when the base URLs cannot be read
        /// or any step throws. oDtOutput is replaced with a new table at the start either way, so
        /// on failure the caller gets an empty or partly filled table. liAdditionalInfo is optional
        /// and is read only by the Documents, Meeting, ReverseBidding and Commitment branches, and
        /// each of them takes just the first string of a key's list. Ids are handled in array
        /// order, and each id adds one row of its own, except document ids routed to
        /// correspondence, whose rows come from the merged sub-table.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GenerateWebLink(int[] iObjectIDs, Wrench_Shared.CEnumerator.Objects eObjectType, ref DataTable oDtOutput, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            #region Variable Declaration
            // The return code stays GeneralError until the last statement of the try block.
            // Because of this, the early return after GetAtomURL and every caught exception report
            // failure without setting it.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CCryptography oCryptography = null;
            Wrench_Utilities.CTools oTools = null;

            string sInternalUrl = String.Empty;
            string sExternalUrl = String.Empty;
            string sParams = String.Empty;
            string sTransParams = String.Empty;
            string sRefNo = String.Empty;
            string sTransRefNo = String.Empty;
            // The -1 sentinels mean "nothing read". int.TryParse overwrites a sentinel with 0 when
            // the column text does not parse, including a DBNull column, whose ToString is empty.
            // After a lookup, -1 therefore means no matching row was found and 0 means the column
            // was empty or not numeric. Most checks below test for > 0 to cover both cases.
            int iRevNo = -1;
            int iVersionNo = -1;
            int iCorrSource = -1;
            int iTransID = -1;
            int iTenderID = -1;
            int iGenoKey = -1;

            // Receives the rows of the nested correspondence call made for document ids whose
            // CORR_SOURCE is 1. It is recreated before each nested call so that rows from one
            // nested call are not merged again for a later id.
            DataTable oDtSubMst = new DataTable();
            DataSet oDsParameters = new DataSet();
            DataSet oDsResults = new DataSet();

            DataRow[] oDrData = null;
            DataRow oDrNewRow = null;

            List<string> lsAll = null;
            List<string> lsInputParams = null;
            List<string> lsMessageBankParams;

            // Constructed before the try block so that the finally block can always call it, even
            // when a constructor in the initialization block throws.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            string sID = string.Empty;
            DateTime sAssignedOn = DateTime.MinValue;
            Dictionary<string, string> oStringToReturn = null;
            // Default target page for documents. Only the value "Docs" taken from liAdditionalInfo
            // changes the outcome: it suppresses the transmittal links. It is not reset per id,
            // but it is re-read from the same dictionary for each document id, so within one call
            // it keeps the same value.
            string sPageToRedirect = "Task";
            int iDocId = -1;
            int iTenderId = -1;
            #endregion Variable Declaration

            try
            {
                #region Initialization
                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                CDocument oDocument = new CDocument(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // The caller's table is replaced before anything can fail. An early return after
                // GetAtomURL therefore hands back an empty table with no columns, not whatever the
                // caller passed in.
                oDtOutput = new DataTable();
                #endregion Initialization

                // Paired with the MethodOut call in the finally block, which runs on every exit
                // path, including the early return below.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodIn);

                #region Get the SQL for the required object id
                lsAll = new List<string>();
                lsInputParams = new List<string>();
                // All ids travel as one comma-joined parameter so that a single query covers the
                // whole batch. For example, ids [5, 7, 9] become "5,7,9", and an empty array
                // becomes an empty string. A null array throws inside String.Join and ends the
                // call with GeneralError. Every SQL case below reuses this same list.
                lsInputParams.Add(String.Join(",", iObjectIDs));
                // Picks the stored statement (a module plus a statement number) whose result table
                // carries the key and display columns that the matching loop branch filters on.
                // VRLM, IDOC_DETAILS and UserHyperLinkID have no case here, so lsAll stays empty
                // for them, and their loop branches never read oDsResults.
                switch (eObjectType)
                {
                    #region Document
                    case Wrench_Shared.CEnumerator.Objects.Documents:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 182, lsInputParams));
                        break;
                    #endregion Document

                    #region Task
                    case Wrench_Shared.CEnumerator.Objects.Task:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 183, lsInputParams));
                        break;
                    #endregion Task

                    #region RS
                    case Wrench_Shared.CEnumerator.Objects.RS:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 184, lsInputParams));
                        break;
                    #endregion RS

                    #region TR
                    case Wrench_Shared.CEnumerator.Objects.TR:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 185, lsInputParams));
                        break;
                    #endregion TR

                    #region Meeting
                    case Wrench_Shared.CEnumerator.Objects.Meeting:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 187, lsInputParams));
                        break;
                    #endregion Meeting

                    #region Correspondence
                    case Wrench_Shared.CEnumerator.Objects.Correspondence:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 201, lsInputParams));
                        break;
                    #endregion Correspondence

                    #region Timelogs
                    case Wrench_Shared.CEnumerator.Objects.Timelogs:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 240, lsInputParams));
                        break;
                    #endregion Timelogs

                    #region QMS
                    case Wrench_Shared.CEnumerator.Objects.QMS:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Documents, 264, lsInputParams));
                        break;
                    #endregion QMS

                    #region Prequalification
                    case Wrench_Shared.CEnumerator.Objects.AgendaWithHyperLink:
                        // This statement takes a second input after the joined ids, and it is
                        // passed as an empty string.
                        lsInputParams.Add("");
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SDBL, 19, lsInputParams));
                        break;
                    #endregion Prequalification

                    #region Projects
                    case Wrench_Shared.CEnumerator.Objects.Projects:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Smartcontrol, 202, lsInputParams));
                        break;
                    #endregion Projects

                    #region Reverse Bidding
                    case Wrench_Shared.CEnumerator.Objects.ReverseBidding:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Audit, 15, lsInputParams));
                        break;
                    #endregion Reverse Bidding

                    #region JMS
                    case Wrench_Shared.CEnumerator.Objects.JMS:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.JMS, 1, lsInputParams));
                        break;
                    #endregion JMS

                    #region Commitment
                    case Wrench_Shared.CEnumerator.Objects.Commitment:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tenders, 69, lsInputParams));
                        break;
                    #endregion

                    #region RFI
                    case Wrench_Shared.CEnumerator.Objects.RFI:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RFIManagement, 9, lsInputParams));
                        break;
                    #endregion
                    #region Audit
                    case Wrench_Shared.CEnumerator.Objects.Audit:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, 358, lsInputParams));
                        break;
                    #endregion
                    #region ChangeProposal
                    case Wrench_Shared.CEnumerator.Objects.ChangeProposal:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ChangeProposalCreation, 55, lsInputParams));
                        break;
                    #endregion
                    #region COP
                    case Wrench_Shared.CEnumerator.Objects.COP:
                        lsAll.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.COP, 1, lsInputParams));
                        break;
                        #endregion
                }
                #endregion Get the SQL for the required object id

                // Runs the collected statement once for the whole batch. Every branch below reads
                // only Tables[0] and first checks for a null result, no tables or no rows. A
                // failed lookup therefore leaves rows with empty link text and -1 values instead
                // of throwing.
                oDsResults = oDBManager.GetData(lsAll, false);

                #region Get the Parameters required for Web Link
                // GetAtomURL fills both base URLs for the server returned by GetNativeServerID.
                // Every relative path below is joined to a base by plain concatenation, with no
                // separator added, so each base must already end where the path can follow. If the
                // call fails, the method returns GeneralError, and the finally block still runs.
                if (GetAtomURL(oTools.GetNativeServerID(), ref sInternalUrl, ref sExternalUrl) != Wrench_Shared.CEnumerator.ReturnCode.Sucess)
                {
                    return eReturnCode;
                }
                #endregion Get the Parameters required for Web Link

                // When both bases are blank, no link can be formed: the loop is skipped and the
                // method still returns Sucess with the empty, column-less table created above.
                // When only one base is blank, most branches fill only the columns of the other
                // base.
                if (!String.IsNullOrWhiteSpace(sInternalUrl) || !String.IsNullOrWhiteSpace(sExternalUrl))
                {
                    #region Create new Output DataTable
                    // These seven types get a column layout of their own from CreateWebLinksTable,
                    // and every other type uses the layout for None. Each branch below writes
                    // column names that must exist in the layout it gets; assigning a missing
                    // column through the DataRow indexer throws, which ends the call with
                    // GeneralError.
                    if (eObjectType == Wrench_Shared.CEnumerator.Objects.UserHyperLinkID ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.AgendaWithHyperLink ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.VRLM ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.Meeting ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.Commitment ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.ReverseBidding ||
                        eObjectType == Wrench_Shared.CEnumerator.Objects.Audit)
                    {
                        oDtOutput = CreateWebLinksTable(eObjectType);
                    }
                    else
                    {
                        oDtOutput = CreateWebLinksTable(Wrench_Shared.CEnumerator.Objects.None);
                    }
                    #endregion Create new Output DataTable

                    //Create an object of CWorkflow to perform common operations
                    CWorkflow oWorkflow = new CWorkflow(ref moBaton);

                    #region Run the SQL for all the objectid
                    // Walks the ids in input order. PROCESS_ID numbers the rows from 1, so ids
                    // [42, 57] give rows 1 and 2, and a duplicate id gets a row of its own with
                    // the next number.
                    for (int iCounter = 0; iCounter < iObjectIDs.Length; iCounter++)
                    {
                        // Every per-id value is reset first. Without this, an id whose row is
                        // missing from the result would inherit the previous id's reference
                        // number, revision or transmittal, and its link would point at the wrong
                        // record. oDsParameters is also recreated, so the TRANS_ID filter built by
                        // MakeParm holds only the current id.
                        sParams = String.Empty;
                        sID = String.Empty;
                        sTransParams = String.Empty;
                        sRefNo = String.Empty;
                        sTransRefNo = string.Empty;
                        iRevNo = -1;
                        iVersionNo = -1;
                        iCorrSource = -1;
                        iTransID = -1;
                        iTenderID = -1;
                        iTenderId = -1;
                        iDocId = -1;
                        iGenoKey = -1;
                        sAssignedOn = DateTime.MinValue;
                        oDsParameters = new DataSet();

                        // NewRow gives a detached row with the table's columns. It only becomes
                        // part of the output at the Rows.Add call after the switch, so a branch
                        // that uses continue discards it.
                        oDrNewRow = oDtOutput.NewRow();
                        oDrNewRow["PROCESS_ID"] = iCounter + 1;   // the key of the output table, one row an object

                        // A type with no case here, such as None, still gets a row, but that row
                        // holds only PROCESS_ID.
                        switch (eObjectType)
                        {
                            case Wrench_Shared.CEnumerator.Objects.Documents:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    // DataTable.Select runs a filter expression such as
                                    // "IDOC_ID=42" over the batch result. Only the first matching
                                    // row is used.
                                    oDrData = oDsResults.Tables[0].Select("IDOC_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        //check Corr_source
                                        int.TryParse(oDrData[0]["CORR_SOURCE"].ToString(), out iCorrSource);
                                        // A CORR_SOURCE of 1 sends this document through the
                                        // Correspondence branch, using a recursive call with its
                                        // CORR_ID. The link then points at the correspondence view
                                        // instead of the document details page. liAdditionalInfo
                                        // is not passed to the nested call.
                                        if (iCorrSource == 1)
                                        {
                                            oDtSubMst = new DataTable();
                                            // If the nested call fails, this id produces no row at
                                            // all; in both outcomes continue skips the row built
                                            // above. Convert.ToInt32 throws on a DBNull CORR_ID,
                                            // which ends the outer call with GeneralError.
                                            if (GenerateWebLink(new int[] { Convert.ToInt32(oDrData[0]["CORR_ID"]) }, Wrench_Shared.CEnumerator.Objects.Correspondence, ref oDtSubMst) != Wrench_Shared.CEnumerator.ReturnCode.Sucess)
                                            {
                                                continue;
                                            }
                                            // Appends the rows of the nested table. Their
                                            // PROCESS_ID values come from the nested call's own
                                            // loop, which counts from 1.
                                            oDtOutput.Merge(oDtSubMst);
                                            continue;
                                        }

                                        // The reference number becomes the visible text of an
                                        // anchor, so it is HTML-encoded. Characters such as < or &
                                        // in a document number would otherwise break the markup or
                                        // inject tags.
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["DOC_NO"].ToString());
                                        int.TryParse(oDrData[0]["INT_REV_NO"].ToString(), out iRevNo);
                                        int.TryParse(oDrData[0]["VERSION_NO"].ToString(), out iVersionNo);
                                        int.TryParse(oDrData[0]["TRANS_ID"].ToString(), out iTransID);
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = "DocumentID=" + iObjectIDs[iCounter].ToString() +
                                          "_ATOM_RevisionNo=" + iRevNo.ToString() +
                                          "_ATOM_GenoKey=" + "-1" + "_ATOM_ViewID=-1" +
                                          "_ATOM_VersionNo=" + iVersionNo.ToString() + "";
                                // For id 42, revision 3 and version 2, the text before encryption
                                // is
                                // DocumentID=42_ATOM_RevisionNo=3_ATOM_GenoKey=-1_ATOM_ViewID=-1_ATOM_VersionNo=2.
                                // GenoKey and ViewID are fixed at -1 here, and a missing row
                                // leaves -1 for both revision and version. The fields are joined
                                // with the _ATOM_ marker instead of &, so the whole string is
                                // encrypted as one value and sent as the single DocumentID query
                                // value.
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                {
                                    // When liAdditionalInfo is non-empty, it must contain a
                                    // DOCUMENT_DTLS key with at least one entry. A missing key
                                    // throws KeyNotFoundException and an empty list throws
                                    // ArgumentOutOfRangeException, and either one ends the whole
                                    // call with GeneralError.
                                    sPageToRedirect = liAdditionalInfo["DOCUMENT_DTLS"][0].ToString();
                                }
                                // Transmittal links are built only when the matched document row
                                // carries a positive TRANS_ID and the redirect target is not
                                // "Docs". A DBNull TRANS_ID parses to 0, so no transmittal link is
                                // made for it.
                                if(iTransID > 0 && !sPageToRedirect.Equals("Docs"))
                                {
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParameters, "TRANS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iTransID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                    // Reads TRANS_REF_NO from TRANSMITTAL_MST, filtered on the
                                    // single TRANS_ID parameter just built. The result is
                                    // HTML-encoded next because it becomes anchor text.
                                    oDBManager.GetFieldValue<string>("TRANSMITTAL_MST", "TRANS_REF_NO", ref sTransRefNo, oDsParameters);
                                    sTransRefNo = HttpUtility.HtmlEncode(sTransRefNo);
                                    sTransParams = oCryptography.EncryptString(iTransID.ToString());
                                }
                               
                                // Each anchor opens in a new tab and has a trailing space after
                                // its text. The encrypted value is URL-encoded so that any
                                // characters reserved in a query string survive being placed in
                                // the href.
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    // sTransParams is empty unless the transmittal block above
                                    // ran, so this length test is what ties the transmittal link
                                    // to a positive TRANS_ID.
                                    if(sTransParams.Length >0)
                                    {
                                        oDrNewRow["INTERNAL_TRANS_URL"] = "<a href='" + sInternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sTransParams) + "' target='_blank'>" + sTransRefNo + " </a>";
                                    }
                                   
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    if (sTransParams.Length >0)
                                    {
                                        oDrNewRow["EXTERNAL_TRANS_URL"] = "<a href='" + sExternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sTransParams) + "' target='_blank'>" + sTransRefNo + " </a>";
                                    }
                                    // Builds an empty marker tag from the id, so that id 42 gives
                                    // <doc42></doc42>. It is wrapped in a hidden div with the
                                    // visibleOnlyForExtMail class and is written only when an
                                    // external base exists.
                                    sID = iObjectIDs[iCounter].ToString();
                                    sID = "<doc" + sID + "></doc" + sID + ">";
                                    if (sID.Length > 0)
                                    {
                                        oDrNewRow["WF_SEND_OPERATIONS_URL"] = "<div class='visibleOnlyForExtMail' style='display:none;'>" + sID + "</div>";
                                    }
                                }
                                break;
                            #endregion Get the Atom URL
                            // Tasks follow the document pattern with a shorter payload. Id 42 at
                            // revision 3 gives TaskID=42_ATOM_RevisionNumber=3 before encryption.
                            // The transmittal link here depends only on a positive TRANS_ID; the
                            // "Docs" redirect value plays no part.
                            case Wrench_Shared.CEnumerator.Objects.Task:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("TASK_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["TASK_NAME"].ToString());
                                        int.TryParse(oDrData[0]["TASK_REVNO"].ToString(), out iRevNo);
                                        int.TryParse(oDrData[0]["TRANS_ID"].ToString(), out iTransID);
                                    }
                                }


                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = "TaskID=" + iObjectIDs[iCounter].ToString() + "_ATOM_RevisionNumber=" + iRevNo.ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());
                               
                                if (iTransID > 0)
                                {
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParameters, "TRANS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iTransID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                                    oDBManager.GetFieldValue<string>("TRANSMITTAL_MST", "TRANS_REF_NO", ref sTransRefNo, oDsParameters);
                                    sTransRefNo = HttpUtility.HtmlEncode(sTransRefNo);
                                    sTransParams = oCryptography.EncryptString(iTransID.ToString());
                                }


                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "TaskDetails/DisplayTaskDetails?TaskID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    if (sTransParams.Length > 0)
                                    {
                                        oDrNewRow["INTERNAL_TRANS_URL"] = "<a href='" + sInternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sTransParams) + "' target='_blank'>" + sTransRefNo + " </a>";
                                    }
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "TaskDetails/DisplayTaskDetails?TaskID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    if (sTransParams.Length > 0)
                                    {
                                        oDrNewRow["EXTERNAL_TRANS_URL"] = "<a href='" + sExternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sTransParams) + "' target='_blank'>" + sTransRefNo + " </a>";
                                    }
                                }
                                break;
                            #endregion Get the Atom URL
                            // Transmittals encrypt the bare id. Id 42 encrypts "42", and the
                            // reference text comes from TRANS_REF_NO.
                            case Wrench_Shared.CEnumerator.Objects.TR:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("TRANS_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["TRANS_REF_NO"].ToString());
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = iObjectIDs[iCounter].ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Transmittal/DisplayTransmittalUI?transmittalID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                            #endregion Get the Atom URL
                            // Submittals encrypt the bare id, like transmittals, and point at the
                            // submittal page that opens from an external link. The anchor text
                            // comes from SUBMITTAL_REF_NO.
                            case Wrench_Shared.CEnumerator.Objects.RS:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("SUBMITTAL_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["SUBMITTAL_REF_NO"].ToString());
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = iObjectIDs[iCounter].ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Submittal/OpenSubmittalFromExternalLink?SubmittalID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Submittal/OpenSubmittalFromExternalLink?SubmittalID=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                            #endregion Get the Atom URL
                            // Meetings produce three kinds of links from three separate payloads:
                            // the detail page with the encrypted bare id, the attachments page
                            // with values from liAdditionalInfo, and a guest status button with
                            // the object id and a type value.
                            case Wrench_Shared.CEnumerator.Objects.Meeting:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("MEETING_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["MEETING_REF_NO"].ToString());
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = iObjectIDs[iCounter].ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Meeting/MeetingDetails?MeetingId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))

                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Meeting/MeetingDetails?MeetingId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                // The attachments payload copies only the MeetingId, Operation and
                                // User keys, taking the first entry of each list. For example,
                                // MeetingId ["12"] alone serialises to {"MeetingId":"12"}, and no
                                // keys give {}. A present key with an empty list throws and ends
                                // the call with GeneralError.
                                oStringToReturn = new Dictionary<string, string>();
                                if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                {
                                    if (liAdditionalInfo.Keys.Contains("MeetingId"))
                                    {
                                        List<string> meetingidlist = liAdditionalInfo["MeetingId"];
                                        oStringToReturn.Add("MeetingId", meetingidlist[0].ToString());
                                    }
                                    if (liAdditionalInfo.Keys.Contains("Operation"))
                                    {
                                        List<string> operationlist = liAdditionalInfo["Operation"];
                                        oStringToReturn.Add("Operation", operationlist[0].ToString());
                                    }
                                    if (liAdditionalInfo.Keys.Contains("User"))
                                    {
                                        List<string> operationlist = liAdditionalInfo["User"];
                                        oStringToReturn.Add("User", operationlist[0].ToString());
                                    }
                                }
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                // Unlike the detail links, both attachment links are written
                                // without a blank-base check. An empty base leaves an href that
                                // starts directly with "Meeting/".
                                oDrNewRow["MEETING_ATTACHMENTS_LINK_INTERNAL"] = "<a href='" + sInternalUrl + "Meeting/AccessMeetingAttachments?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                oDrNewRow["MEETING_ATTACHMENTS_LINK_EXTERNAL"] = "<a href='" + sExternalUrl + "Meeting/AccessMeetingAttachments?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                // The third payload is rebuilt from scratch. It holds this
                                // meeting's id and an ObjectType value that is fixed for this
                                // branch, and it is serialised as a JSON object of two strings
                                // before encryption.
                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("ObjectId", iObjectIDs[iCounter].ToString());
                                oStringToReturn.Add("ObjectType", "35");
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                // The style is written inline on the anchor, so the string shows
                                // as a button with the fixed label "Update Status" wherever it is
                                // placed, without a stylesheet. This link is written even when
                                // sExternalUrl is blank.
                                oDrNewRow["EXTERNAL_EMAIL_URL"] = "<a style='" +
                                    "background-color: #008CBA;" +
                                    "border: none;" +
                                    "padding: 15px 32px; text-align: center;" +
                                    "text-decoration: none; display: inline-block;" +
                                    "font-size: 16px; text-decoration: none; font-family: Calibri;" +
                                    " font-weight:bold; color: white;" +
                                    "' href='" + sExternalUrl + "Guest/AccessMeeting?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + "Update Status" + " </a>";
                                #endregion
                                break;
                            #region Get the Atom URL
                            case Wrench_Shared.CEnumerator.Objects.Correspondence:
                                #region Get the Atom URL
                                // The batch result is keyed by CORR_ID, but the link is built from
                                // the underlying document: its IDOC_ID, VERSION_NO and GENO_KEY.
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("CORR_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["DOC_NO"].ToString());
                                        int.TryParse(oDrData[0]["IDOC_ID"].ToString(), out iDocId);
                                        int.TryParse(oDrData[0]["VERSION_NO"].ToString(), out iVersionNo);
                                        // iDocId and iGenoKey are in the per-id reset list
                                        // above. When a row is missing, they stay at -1.
                                        int.TryParse(oDrData[0]["GENO_KEY"].ToString(), out iGenoKey);
                                    }
                                }

                                //update the hyperlink
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = "DocumentID=" + iDocId + "&VersionNo=" + iVersionNo + "&GenoKey=" + iGenoKey + "&ViewID=-1&IsLatesetRevision=true&DocumentStatus=1";
                                // For document 42, version 2 and geno key 7, the text before
                                // encryption is
                                // DocumentID=42&VersionNo=2&GenoKey=7&ViewID=-1&IsLatesetRevision=true&DocumentStatus=1.
                                // Below, the encrypted and URL-encoded string follows the "?"
                                // directly, with no parameter name in front of it.
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Correspondence/ViewCorrespondence?" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Correspondence/ViewCorrespondence?" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    // An extra external anchor to the same view, with fixed text
                                    // in place of the document number.
                                    oDrNewRow["VIEW_LINK_ATOM_URL"] = "<a href='" + sExternalUrl + "Correspondence/ViewCorrespondence?" + HttpUtility.UrlEncode(sParams) + "' target='_blank'> Click this link to view the correspondence </a>";
                                }
                                break;
                            #endregion Get the Atom URL
                            #endregion
                            // Timelog links carry no id or encrypted value; they open the
                            // timesheet screens in general. The anchor text is a fixed phrase, set
                            // only when a row for the id was found, so a missing row gives an
                            // anchor with empty text.
                            case Wrench_Shared.CEnumerator.Objects.Timelogs:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("TL_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = "Click here for details";
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Timesheet/TimesheetMain" + "?iCallFromSmartFolder=1" + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Timesheet/TimesheetMain" + "?iCallFromSmartFolder=1" + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                // The approve/reject anchors have fixed text and are written
                                // whenever their base is non-blank, even if no timelog row
                                // matched.
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["TSHT_APP_REJ_ATOM_INTERNAL_URL"] = "<a href='" + sInternalUrl + "Timesheet/TimesheetMainFromExternalMail" + "' target='_blank'>" + "Click Here To Approve/Reject Timelog" + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["TSHT_APP_REJ_ATOM_EXTERNAL_URL"] = "<a href='" + sExternalUrl + "Timesheet/TimesheetMainFromExternalMail" + "' target='_blank'>" + "Click Here To Approve/Reject Timelog" + " </a>";
                                }
                                break;
                            #endregion Get the Atom URL
                            // Risk actions encrypt the bare id, and RISK_ACTION_NAME gives the
                            // anchor text.
                            case Wrench_Shared.CEnumerator.Objects.QMS:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("RISK_ACTION_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["RISK_ACTION_NAME"].ToString());
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                sParams = iObjectIDs[iCounter].ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "RBS/RiskActionDetails?RiskActionId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "RBS/RiskActionDetails?RiskActionId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                            #endregion Get the Atom URL
                            // Vendor registrations need no lookup. Id 42 serialises to
                            // {"VendorRegistrationId":"42"} before encryption, and only the
                            // external link is produced.
                            case Wrench_Shared.CEnumerator.Objects.VRLM:
                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("VendorRegistrationId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["HYPER_LINK_VIEW_REQUEST"] = "<a href='" + sExternalUrl + "VendorManagement/VendorManagementMain/DispalyVendorManagementUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + "Click here to view the submitted Registration form" + " </a>";
                                }
                                break;
                            // Prequalification links carry the submission due date from the batch
                            // result together with the detail id.
                            case Wrench_Shared.CEnumerator.Objects.AgendaWithHyperLink:
                                #region Get dt
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("PREQUALIFICATION_DTL_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        // Convert.ToDateTime throws when the due date column is
                                        // DBNull, which ends the whole call with GeneralError.
                                        // sAssignedOn is reset per id, so a missing row gives
                                        // DateTime.MinValue.
                                        sAssignedOn = Convert.ToDateTime(oDrData[0]["SUBMISSION_DUE_DATE"]);
                                    }
                                }
                                #endregion

                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("PrequalificationDtlId", iObjectIDs[iCounter].ToString());
                                // The custom format turns DateTime.MinValue into 0001/01/01
                                // 00:00:00.000. The "/" in a .NET custom format is the current
                                // culture's date separator, so the exact text can change with the
                                // thread culture.
                                oStringToReturn.Add("SubmissionDueDate", sAssignedOn.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_PRE_QUALIFICATION_LINK"] = "<a href='" + sExternalUrl + "VendorManagement/PrequalificationSubmission/DisplayVendorPrequalificationUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + "Click here to provide Prequalification details" + " </a>";
                                }
                                break;
                            #region Projects
                            // Projects are looked up by ORDER_ID, use ORDER_NO as the anchor text,
                            // and encrypt the bare id. OBJECT_ID is set after the links here,
                            // which makes no difference because the row is only added after the
                            // switch.
                            case Wrench_Shared.CEnumerator.Objects.Projects:
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("ORDER_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["ORDER_NO"].ToString());
                                    }
                                }

                                //update parameters
                                sParams = iObjectIDs[iCounter].ToString();
                                sParams = oCryptography.EncryptString(sParams.Trim());

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Project/DisplayProject?ProjectId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Project/DisplayProject?ProjectId=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                break;
                            #endregion Projects
                            #region IDOC Details
                            // Only the two base URLs are linked, with fixed text. An id of 0 or
                            // less leaves just PROCESS_ID and OBJECT_ID in the row.
                            case Wrench_Shared.CEnumerator.Objects.IDOC_DETAILS:
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                if (iObjectIDs[iCounter] > 0)
                                {
                                    if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                    {
                                        oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "' target='_blank'>" + "Internal URL to access SmartProject" + " </a>";
                                    }

                                    //update the hyperlink
                                    if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                    {
                                        oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "' target='_blank'>" + "External URL to access SmartProject" + " </a>";
                                    }
                                }
                                break;
                                #endregion
                            #region Reverse Bidding
                            // The tender information and attachment links share one payload: the
                            // optional OriginId and OriginType from liAdditionalInfo plus
                            // TenderId. Each optional key contributes the first entry of its list.
                            case Wrench_Shared.CEnumerator.Objects.ReverseBidding:
                                #region Get Tender
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("TENDER_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["TENDER_REF_NO"].ToString());
                                    }
                                }
                                #endregion
                                oStringToReturn = new Dictionary<string, string>();
                                if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                {
                                    if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                    {
                                        var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                        oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                    }
                                    if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                    {
                                        var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                        oStringToReturn.Add("OriginType", oritype[0].ToString());
                                    }
                                }
                                oStringToReturn.Add("TenderId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Tenders/VendorOperations/DisplayTenderInformationFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Tenders/VendorOperations/DisplayTenderInformationFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    oDrNewRow["TENDER_ATTACHMENTS_LINK_EXTERNAL"] = "<a href='" + sExternalUrl + "Tenders/VendorOperations/DisplayTenderAttachmentsFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    // Each further external link rebuilds its payload from
                                    // scratch, so the encrypted values differ only in the fields
                                    // added here.
                                    oStringToReturn = new Dictionary<string, string>();
                                    if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                    {
                                        if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                        {
                                            var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                            oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                        }
                                        if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                        {
                                            var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                            oStringToReturn.Add("OriginType", oritype[0].ToString());
                                        }
                                    }
                                    oStringToReturn.Add("TenderId", iObjectIDs[iCounter].ToString());
                                    oStringToReturn.Add("ResponseType", ((int)Wrench_Shared.CEnumerator.BidResponseFromVendor.Approved).ToString());
                                    sParams = JsonConvert.SerializeObject(oStringToReturn);
                                    oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                    sParams = oCryptography.EncryptString(sParams.Trim());
                                    // The approve and reject values are bare URLs, not anchors.
                                    // They carry the integer value of the Approved and Rejected
                                    // responses, so the two links differ only in ResponseType.
                                    oDrNewRow["VENDOR_APPROVE_WEB_LINK"] = sExternalUrl + "Tenders/VendorOperations/DisplayInvitationMailRespondUI?UIFilters= " + HttpUtility.UrlEncode(sParams);
                                    oStringToReturn = new Dictionary<string, string>();
                                    if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                    {
                                        if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                        {
                                            var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                            oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                        }
                                        if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                        {
                                            var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                            oStringToReturn.Add("OriginType", oritype[0].ToString());
                                        }
                                    }
                                    oStringToReturn.Add("TenderId", iObjectIDs[iCounter].ToString());
                                    oStringToReturn.Add("ResponseType", ((int)Wrench_Shared.CEnumerator.BidResponseFromVendor.Rejected).ToString());
                                    sParams = JsonConvert.SerializeObject(oStringToReturn);
                                    oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                    sParams = oCryptography.EncryptString(sParams.Trim());
                                    oDrNewRow["VENDOR_REJECT_WEB_LINK"] = sExternalUrl + "Tenders/VendorOperations/DisplayInvitationMailRespondUI?UIFilters= " + HttpUtility.UrlEncode(sParams);
                                    // The bid room payload holds only OriginId, when given, and
                                    // ReverseBidId set to this id, with no OriginType. The
                                    // published-bids link takes no parameters at all.
                                    oStringToReturn = new Dictionary<string, string>();
                                    if (liAdditionalInfo != null && liAdditionalInfo.Count > 0 && liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                    {
                                        var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                        oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                    }
                                    oStringToReturn.Add("ReverseBidId", iObjectIDs[iCounter].ToString());
                                    sParams = JsonConvert.SerializeObject(oStringToReturn);
                                    oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                    sParams = oCryptography.EncryptString(sParams.Trim());
                                    oDrNewRow["BID_ROOM_EXTERNAL_WEB_LINK"] = "<a href='" + sExternalUrl + "ReverseBidding/VendorBidRoom/DisplayVendorBidDetailsUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    oDrNewRow["REVERSE_BIDDING_EXTERNAL_WEB_LINK"] = "<a href='" + sExternalUrl + "ReverseBidding/VendorBidRoom/DisplayPublishedBidsUI" + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                break;
                            #endregion Reverse Bidding
                            #region Commitment
                            // Commitment rows are looked up by COMMITMENT_ID, but every link is
                            // built for the tender the commitment belongs to, using TENDER_ID and
                            // TENDER_REF_NO from the matched row.
                            case Wrench_Shared.CEnumerator.Objects.Commitment:
                                #region Get Commitments
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("COMMITMENT_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["TENDER_REF_NO"].ToString());
                                        int.TryParse(oDrData[0]["TENDER_ID"].ToString(), out iTenderID);
                                    }
                                }
                                #endregion
                                // Links are built only when a row matched and its TENDER_ID parses
                                // to a positive number. Otherwise the row holds only PROCESS_ID
                                // and OBJECT_ID, which is still the commitment id.
                                if (iTenderID > 0)
                                {
                                    oStringToReturn = new Dictionary<string, string>();
                                    if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                    {
                                        if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                        {
                                            var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                            oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                        }
                                        if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                        {
                                            var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                            oStringToReturn.Add("OriginType", oritype[0].ToString());
                                        }
                                    }
                                    oStringToReturn.Add("TenderId", iTenderID.ToString());
                                    sParams = JsonConvert.SerializeObject(oStringToReturn);
                                    oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                    sParams = oCryptography.EncryptString(sParams.Trim());
                                    if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                    {
                                        oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "Tenders/VendorOperations/DisplayTenderInformationFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    }

                                    //update the hyperlink
                                    if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                    {
                                        oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "Tenders/VendorOperations/DisplayTenderInformationFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                        oDrNewRow["TENDER_ATTACHMENTS_LINK_EXTERNAL"] = "<a href='" + sExternalUrl + "Tenders/VendorOperations/DisplayTenderAttachmentsFromMail?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                        oStringToReturn = new Dictionary<string, string>();
                                        if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                        {
                                            if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                            {
                                                if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                                {
                                                    var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                                    oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                                }
                                                if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                                {
                                                    var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                                    oStringToReturn.Add("OriginType", oritype[0].ToString());
                                                }
                                            }
                                        }
                                        oStringToReturn.Add("TenderId", iTenderID.ToString());
                                        oStringToReturn.Add("ResponseType", ((int)Wrench_Shared.CEnumerator.BidResponseFromVendor.Approved).ToString());
                                        sParams = JsonConvert.SerializeObject(oStringToReturn);
                                        oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                        sParams = oCryptography.EncryptString(sParams.Trim());
                                        // Just like the reverse bidding branch, these are bare
                                        // URLs whose payloads differ only in the Approved or
                                        // Rejected ResponseType, and here they are keyed by the
                                        // tender id.
                                        oDrNewRow["VENDOR_APPROVE_WEB_LINK"] = sExternalUrl + "Tenders/VendorOperations/DisplayInvitationMailRespondUI?UIFilters= " + HttpUtility.UrlEncode(sParams);
                                        oStringToReturn = new Dictionary<string, string>();
                                        if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                        {
                                            if (liAdditionalInfo != null && liAdditionalInfo.Count > 0)
                                            {
                                                if (liAdditionalInfo.Keys.Contains("VENDOR_ORIGIN_ID"))
                                                {
                                                    var origIdlist = liAdditionalInfo["VENDOR_ORIGIN_ID"];
                                                    oStringToReturn.Add("OriginId", origIdlist[0].ToString());
                                                }
                                                if (liAdditionalInfo.Keys.Contains("ORIGIN_TYPE"))
                                                {
                                                    var oritype = liAdditionalInfo["ORIGIN_TYPE"];
                                                    oStringToReturn.Add("OriginType", oritype[0].ToString());
                                                }
                                            }
                                        }
                                        oStringToReturn.Add("TenderId", iTenderID.ToString());
                                        oStringToReturn.Add("ResponseType", ((int)Wrench_Shared.CEnumerator.BidResponseFromVendor.Rejected).ToString());
                                        sParams = JsonConvert.SerializeObject(oStringToReturn);
                                        oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                        sParams = oCryptography.EncryptString(sParams.Trim());
                                        oDrNewRow["VENDOR_REJECT_WEB_LINK"] = sExternalUrl + "Tenders/VendorOperations/DisplayInvitationMailRespondUI?UIFilters= " + HttpUtility.UrlEncode(sParams);
                                    }
                                }
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                break;
                            #endregion
                            #region JMS
                            // JMS items serialise {"JmsId":"<id>"}, for example {"JmsId":"42"},
                            // before encryption. JMS_REF_NO gives the anchor text.
                            case Wrench_Shared.CEnumerator.Objects.JMS:
                                #region Get JMS
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("JMS_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["JMS_REF_NO"].ToString());
                                    }
                                }
                                #endregion
                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("JmsId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "JMS/JMSItem/DisplayJMSDetailsUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "JMS/JMSItem/DisplayJMSDetailsUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                break;
                            #endregion
                            #region RFI
                            // The lookup key is RFI_CONVERSATION_ID, and the same column is parsed
                            // into iTenderId.
                            case Wrench_Shared.CEnumerator.Objects.RFI:
                                #region Get RFI
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("RFI_CONVERSATION_ID =" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["RFI_REF_NO"].ToString());
                                        int.TryParse(oDrData[0]["RFI_CONVERSATION_ID"].ToString(), out iTenderId);
                                    }
                                }
                                #endregion
                                // iTenderId is reset to -1 for every id, so a positive value means
                                // oDrData was filled for this id. That makes the oDrData[0] reads
                                // below refer to the current row.
                                if (iTenderId > 0)
                                {
                                    oStringToReturn = new Dictionary<string, string>();
                                    // The payload uses RFI_ID and ORDER_ID from the matched row,
                                    // not the conversation id that was passed in. A DBNull column
                                    // serialises as an empty string.
                                    oStringToReturn.Add("RFIId", oDrData[0]["RFI_ID"].ToString());
                                    oStringToReturn.Add("ProjectId", oDrData[0]["ORDER_ID"].ToString());
                                    sParams = JsonConvert.SerializeObject(oStringToReturn);
                                    oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                    sParams = oCryptography.EncryptString(sParams.Trim());
                                    if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                    {
                                        oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "RFI/RFIDetails/DisplayRFISaveUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    }

                                    //update the hyperlink
                                    if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                    {
                                        oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "RFI/RFIDetails/DisplayRFISaveUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                    }
                                }
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                break;
                            #endregion
                            #region Audit
                            // Sessions are matched on SESSION_ID and use SESSION_NAME as the
                            // anchor text. The encrypted {"SessionId":"<id>"} is passed as the
                            // token query value and written to the SESSION_ link columns.
                            case Wrench_Shared.CEnumerator.Objects.Audit:
                                #region Get the Atom URL
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("SESSION_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["SESSION_NAME"].ToString());
                                        int.TryParse(oDrData[0]["VIEWER_TYPE_ID"].ToString(), out iTransID);
                                    }
                                }

                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                //update parameters
                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("SessionId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["SESSION_INTERNAL_WEB_LINK"] = "<a href='" + sInternalUrl + "LiveCommenting/LiveCommentingProcess/LiveCommentingDisplayProcess?token=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["SESSION_EXTERNAL_WEB_LINK"] = "<a href='" + sExternalUrl + "LiveCommenting/LiveCommentingProcess/LiveCommentingDisplayProcess?token=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                                #endregion Get the Atom URL
                            #endregion Audit
                            #region ChangeProposal
                            // Change proposals are matched on CR_ID and use CR_REF_NO as the
                            // anchor text. The payload is {"ChangeProposalId":"<id>"}, passed as
                            // UIFilters.
                            case Wrench_Shared.CEnumerator.Objects.ChangeProposal:
                                #region Get CR
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("CR_ID=" + iObjectIDs[iCounter].ToString());
                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["CR_REF_NO"].ToString());
                                    }
                                }
                                #endregion
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                oStringToReturn = new Dictionary<string, string>();
                                oStringToReturn.Add("ChangeProposalId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "ChangeProposal/ChangeProposalCreation/ChangeProposalDisplayProcess?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "ChangeProposal/ChangeProposalCreation/ChangeProposalDisplayProcess?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                            #endregion
                            // Every id gets OBJECT_ID "1" and the same link. The href is a fixed
                            // address written in the code, not sExternalUrl, although the link is
                            // only written when sExternalUrl is non-blank.
                            case Wrench_Shared.CEnumerator.Objects.UserHyperLinkID:
                                oDrNewRow["OBJECT_ID"] = "1";
                                oStringToReturn = new Dictionary<string, string>();
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + "http://203.0.113.10/WrenchXchange" + "'" + " target='_blank'>" + "Click on the link to Approve/Reject" + " </a>";
                                }
                                break;
                            #region COP
                            // COP records are matched on COP_ID and use COP_REF_NO as the anchor
                            // text. The payload is {"COPId":"<id>"}, passed as UIFilters.
                            case Wrench_Shared.CEnumerator.Objects.COP:
                                #region Get COP
                                if (oDsResults != null && oDsResults.Tables.Count > 0 && oDsResults.Tables[0].Rows.Count > 0)
                                {
                                    oDrData = oDsResults.Tables[0].Select("COP_ID=" + iObjectIDs[iCounter].ToString());

                                    if (oDrData != null && oDrData.Length > 0)
                                    {
                                        sRefNo = HttpUtility.HtmlEncode(oDrData[0]["COP_REF_NO"].ToString());
                                    }
                                }
                                #endregion
                                oDrNewRow["OBJECT_ID"] = iObjectIDs[iCounter].ToString();
                                oStringToReturn = new Dictionary<string, string>();
                                
                                oStringToReturn.Add("COPId", iObjectIDs[iCounter].ToString());
                                sParams = JsonConvert.SerializeObject(oStringToReturn);
                                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                                sParams = oCryptography.EncryptString(sParams.Trim());
                                if (!String.IsNullOrWhiteSpace(sInternalUrl))
                                {
                                    oDrNewRow["INTERNAL_ATOM_URL"] = "<a href='" + sInternalUrl + "COP/COPCreation/DisplayCOPDetailsUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }

                                //update the hyperlink
                                if (!String.IsNullOrWhiteSpace(sExternalUrl))
                                {
                                    oDrNewRow["EXTERNAL_ATOM_URL"] = "<a href='" + sExternalUrl + "COP/COPCreation/DisplayCOPDetailsUI?UIFilters=" + HttpUtility.UrlEncode(sParams) + "' target='_blank'>" + sRefNo + " </a>";
                                }
                                break;
                                #endregion
                        }

                        // Reached for every id except documents routed to correspondence, so
                        // unmatched ids still produce a row with whatever defaults their branch
                        // wrote.
                        oDtOutput.Rows.Add(oDrNewRow);

                    }
                    #endregion Run the SQL for all the objectid

                    // Marks every added and merged row as Unchanged, so the caller receives the
                    // table with no pending row changes.
                    oDtOutput.AcceptChanges();
                }
                // Also reached when both base URLs were blank, in which case the output table is
                // empty and has no columns.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Sucess;
            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of a Utility message taken from the
                // message bank. Only moBaton.Messages records the failure; the return code stays
                // GeneralError, and rows added before the exception remain in oDtOutput.
                lsMessageBankParams = new List<string>();
                lsMessageBankParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, 1, lsMessageBankParams), String.Empty, -1, -1, String.Empty, 1, null);
            }
            finally
            {
                // Closes the diagnosis opened with MethodIn. It runs on normal completion, on the
                // early return after GetAtomURL, and after a caught exception.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodOut);
                oDiagnostics = null;
                oCryptography = null;
                oTools = null;
                oDsResults = null;
                oDtSubMst = null;
                oDrData = null;
                oDrNewRow = null;
                lsMessageBankParams = null;
                oDsParameters = null;
                oStringToReturn = null;
            }
            // Returns the same code on every path that leaves through the finally block, except
            // the early return inside the try block, which returns its own GeneralError.
            return eReturnCode;
        }
    }
}
