/*
 * Checks whether documents may be detached from a transmittal, recording every problem in
 * moBaton.Messages and returning Success or Error. It first checks the input's shape, then loads
 * the transmittal header and confirms that each requested document row exists for the transmittal.
 * When the transmittal status is positive, it checks the user's right to act, adds further
 * documents from the database to the caller's input, and reloads revision, status and transmittal
 * data for the enlarged set. Each document then goes through revision, issued, history and
 * multiple-transmittal checks. Structural failures return at once, while per-document failures are
 * collected so that every affected document gets its own message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// ValidateDetachTransmittalDocs
        /// </summary>
        private CEnumerator.ReturnCode ValidateDetachTransmittalDocs(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDB = null;
            CTools oCTools;

            // Starts as Error, so every early return below reports failure. It becomes Success
            // only after all per-document checks pass.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Error;
            DataSet oDsResult = null;
            DataSet oDsDocDetails;
            DataSet oDsMoreDocs;
            DataSet oDsDocInfo;
            DataSet oDsTransData;
            DataSet oDsParams;

            List<string> oMessageDetails = null;
            List<string> oMessageParams = null;
            string sSQL = string.Empty;
            string sIDocIds = string.Empty;

            char[] SplitChar = new char[] { ',' };
            int iProcessId = -1;
            int iTransId = -1;
            int iTransStatusId = -1;
            int iIDocId = -1;
            int iDocStatus = -1;
            int iDocRev = -1;
            int iTemp = -1;
            int iRev = -1;
            // Stays true unless a per-document check fails. Those failures add a message and let
            // the loop carry on instead of returning.
            bool bOverAllSuccess = true;
            bool bInnerSuccess = false;
            bool bResult = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // At least two tables are needed, and INPUT_MAIN must have a row, because row 0 of
                // INPUT_MAIN and the INPUT_TRANS_DOC_DETAILS table are read without further
                // checks.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 2, null, 1));
                    return oReturn;
                }
                // Field-level validation is done by the companion method. An Error from it stops
                // processing, and no message is added here.
                if (ValidateDataDetachTransmittalDocs(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return oReturn;
                }
                // int.TryParse sets the output to 0 when parsing fails, so a blank or invalid
                // TRANS_ID becomes 0, not the -1 it was set to earlier.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                oMessageParams = new List<string>();
                oMessageParams.Add(iTransId.ToString());
                List<SQL> _Queries = new List<SQL>();
                // Loads the transmittal header, limited to category, status and creator. These
                // three columns drive the permission and multiple-transmittal checks later.
                _Queries.Add(new SQL() { Query= CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SP, (int)CSQLManager.Queries.GetTransmittalData), "TRANS_CATEGORY,TRANS_STATUS,CREATED_BY") , Parameter = oMessageParams});
                oDB = new CDBManager(ref moBaton);
                oDsResult = new DataSet();
                oDsResult = oDB.GetData(_Queries , false);

               if(oDsResult == null || oDsResult.Tables.Count < 1 )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 90, null, 1));
                    return oReturn;
                }
                // No row means the transmittal id does not exist, which gets a different message
                // from a failed query.
                if (oDsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 40, null, 1));
                    return oReturn;
                }
                // Builds a comma-separated id list. For example, input rows with IDOC_ID 12 and 15
                // give "12,15," and the trim below turns it into "12,15".
                for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString(), out iIDocId);
                    sIDocIds += iIDocId + ",";
                }
                if (sIDocIds.Length > 0)
                {
                    sIDocIds = sIDocIds.TrimEnd(SplitChar);
                }
                oMessageParams = new List<string>();
                oMessageParams.Add(sIDocIds.ToString());
                oMessageParams.Add(iTransId.ToString());
                _Queries = new List<SQL>();
                // The id list and transmittal id go to GetSQL itself, not through the Parameter
                // property used for the header query.
                _Queries.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SP, (int)CSQLManager.Queries.GetTransDocDetails_DetachTran, oMessageParams), "IDOC_ID,INT_REV_NO,USER_REV_NO_VALUE")});
                oDB = new CDBManager(ref moBaton);
                oDsDocDetails = new DataSet();
                oDsDocDetails = oDB.GetData(_Queries, false);
                if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1 || oDsDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 90, null, 1));
                    return oReturn;
                }
                iTemp = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count;
                // Every input row must have a matching document row on this transmittal. If the
                // counts differ, validation stops with message 55.
                if (oDsDocDetails.Tables[0].Rows.Count != iTemp)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 55, null, 1));
                    return oReturn;
                }

                int.TryParse(oDsResult.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatusId);
                int.TryParse(oDsResult.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out int iTransCategory);
                // Only a positive status leads to the permission and per-document checks. A status
                // of 0, including an unparsable one, skips them, and the method returns Success.
                if (iTransStatusId > 0)
                {
                    oCTools = new CTools(ref moBaton);
                    // The request is refused only when all three hold: the status is not
                    // Concurrence, the user is not an admin, and the user is not the transmittal's
                    // creator.
                    if (iTransStatusId != (int)CEnumerator.TransmittalStatus.Concurrence && !oCTools.IsAdminUser(moBaton.msLoginName) && !(moBaton.msLoginName == oDsResult.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                    {
                        oMessageDetails = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 60, null, 1));
                        return oReturn;
                    }
                    oMessageParams = new List<string>();
                    oMessageParams.Add(iProcessId.ToString());
                    oMessageParams.Add(sIDocIds.ToString());
                    oMessageParams.Add(iTransId.ToString());
                    _Queries = new List<SQL>();
                    _Queries.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.SP, (int)CSQLManager.Queries.GetAddTransDocDetails, oMessageParams) });
                    oDB = new CDBManager(ref moBaton);
                    oDsMoreDocs = new DataSet();
                    oDsMoreDocs = oDB.GetData(_Queries, false);
                    if (oDsMoreDocs != null && oDsMoreDocs.Tables.Count > 0 && oDsMoreDocs.Tables[0].Rows.Count > 0)
                    {
                        // Merging changes the caller's DataSet, so the extra documents stay in
                        // INPUT_TRANS_DOC_DETAILS after this method returns. AcceptChanges marks
                        // the merged rows as unchanged.
                        oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Merge(oDsMoreDocs.Tables[0]);
                        oDsInput.AcceptChanges();
                    }
                    // Rebuilds the id list so that it includes any merged documents. Every query
                    // below uses this enlarged list.
                    sIDocIds = string.Empty;
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iCount++)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString(), out iIDocId);
                        sIDocIds += iIDocId + ",";
                    }
                    if (sIDocIds.Length > 0)
                    {
                        sIDocIds = sIDocIds.TrimEnd(SplitChar);
                    }
                    oMessageParams = new List<string>();
                    oMessageParams.Add(sIDocIds.ToString());
                    oMessageParams.Add(iTransId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SP, (int)CSQLManager.Queries.GetTransDocDetails_DetachTran, oMessageParams), "IDOC_ID,INT_REV_NO,USER_REV_NO_VALUE");
                    oDB = new CDBManager(ref moBaton);
                    oDsDocDetails = new DataSet();
                    oDsDocDetails = oDB.GetData(sSQL, false);
                    if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1 || oDsDocDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 90, null, 1));
                        return oReturn;
                    }
                    // iTemp now holds the enlarged row count. Both the detail rows and the
                    // document-info rows must match it.
                    iTemp = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count;
                    if (oDsDocDetails.Tables[0].Rows.Count != iTemp)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 55, null, 1));
                        return oReturn;
                    }
                    oMessageParams = new List<string>();
                    oMessageParams.Add(sIDocIds);
                    // Reads current revision, number, transmittal and status for each document.
                    // These are compared with the revision recorded on the transmittal.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DC, (int)CSQLManager.Queries.GetDocumentInfoForIds, oMessageParams), "IDOC_ID,INT_REV_NO,DOC_NO,TRANS_ID,DOC_STATUS");
                    oDB = new CDBManager(ref moBaton);
                    oDsDocInfo = new DataSet();
                    oDsDocInfo = oDB.GetData(sSQL, false);
                    if (oDsDocInfo == null || oDsDocInfo.Tables.Count < 1 || oDsDocInfo.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DC, 258, null, 1));
                        return oReturn;
                    }
                    if (oDsDocInfo.Tables[0].Rows.Count != iTemp)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 55, null, 1));
                        return oReturn;
                    }
                    oMessageParams = new List<string>();
                    oMessageParams.Add(sIDocIds);
                    // Reuses the CDBManager created just above for the to-do-list transmittal
                    // data. The Multiple-category check looks up each document's TRANS_ID here.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.SP, (int)CSQLManager.Queries.GetTransmittalDataForMyTransToDoList, oMessageParams);
                    oDsTransData = new DataSet();
                    oDsTransData = oDB.GetData(sSQL, false);
                    if (oDsTransData == null || oDsTransData.Tables.Count < 1 || oDsTransData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 90, null, 1));
                        return oReturn;
                    }
                    // bInnerSuccess is set to true once a failure has been reported for the
                    // current document. This skips that document's remaining checks so it gets at
                    // most one message from this chain.
                    for (int iCount = 0; iCount < oDsDocDetails.Tables[0].Rows.Count; iCount++)
                    {
                        // From here on, sIDocIds no longer holds the id list, since every query
                        // that needed it has run. It is reused to hold this row's
                        // USER_REV_NO_VALUE.
                        sIDocIds = string.Empty;
                        int.TryParse(oDsDocDetails.Tables[0].Rows[iCount]["IDOC_ID"].ToString(), out iIDocId);
                        int.TryParse(oDsDocDetails.Tables[0].Rows[iCount]["INT_REV_NO"].ToString(), out iRev);
                        string sDocNo = string.Empty;
                        // An id that failed to parse becomes 0 here, so the filter looks for
                        // IDOC_ID=0.
                        DataRow[] oDr = oDsDocInfo.Tables[0].Select("IDOC_ID=" + iIDocId);
                        bInnerSuccess = false;
                        if (oDr.Length > 0)
                        {
                            sDocNo = oDr[0]["DOC_NO"].ToString();
                            int.TryParse(oDr[0]["INT_REV_NO"].ToString(), out iDocRev);
                            // A mismatch means the document's revision differs from the one on the
                            // transmittal. For example, the transmittal row has INT_REV_NO 3 while
                            // the document is now at 4.
                            if (iDocRev != iRev)
                            {
                                bResult = false;
                                // The mismatch is allowed only when the row has a non-empty user
                                // revision value and that revision appears in DOC_LCS_HISTORY as
                                // Cancelled. In the example, the row needs IDOC_ID, that user
                                // value, INT_REV_NO 3 and status Cancelled.
                                if(oDsDocDetails.Tables[0].Columns.Contains("USER_REV_NO_VALUE")&& oDsDocDetails.Tables[0].Rows[iCount]["USER_REV_NO_VALUE"].ToString().Length>0)
                                {
                                    sIDocIds = oDsDocDetails.Tables[0].Rows[iCount]["USER_REV_NO_VALUE"].ToString();
                                    oDsParams = new DataSet();
                                    CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, sIDocIds.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, iRev.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsParams, "REVISION_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.RevisionStatusLog.Cancelled).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if (oDB.GetRowCount("DOC_LCS_HISTORY", "IDOC_ID", oDsParams) > 0)
                                    {
                                        bResult = true;
                                    }
                                }
                                // No matching Cancelled history entry, or no user revision value,
                                // means message 61 for this document.
                                if(!bResult)
                                {
                                    oMessageDetails = new List<string>();
                                    oMessageDetails.Add(sDocNo);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 61, oMessageDetails, 1));
                                    bOverAllSuccess = false;
                                    bInnerSuccess = true;
                                }
                            }
                            if (!bInnerSuccess)
                            {
                                int.TryParse(oDr[0]["DOC_STATUS"].ToString(), out iDocStatus);
                                // A document whose status is Issued cannot be detached and gets
                                // message 62.
                                if (iDocStatus == (int)CEnumerator.LCSStatus.Issued)
                                {
                                    oMessageDetails = new List<string>();
                                    oMessageDetails.Add(sDocNo);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 62, oMessageDetails, 1));
                                    bOverAllSuccess = false;
                                    bInnerSuccess = true;
                                }
                            }
                            if (!bInnerSuccess)
                            {
                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsParams, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT, iTransId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsParams, "REVISION_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.RevisionStatusLog.TakenForTransmittal).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A history row saying this document was taken for this same
                                // transmittal leads to message 63.
                                if (oDB.GetRowCount("DOC_LCS_HISTORY", "TRANS_ID", oDsParams) > 0)
                                {
                                    oMessageDetails = new List<string>();
                                    oMessageDetails.Add(sDocNo);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 63, oMessageDetails, 1));
                                    bOverAllSuccess = false;
                                    bInnerSuccess = true;
                                }
                            }
                        }
                        else
                        {
                            // A document missing from the document-info result ends the whole
                            // validation at once. Messages added for earlier documents stay in
                            // moBaton.Messages.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 55, null, 1));
                            return oReturn;
                        }
                        // This check runs even when an earlier check has already failed for the
                        // document, so one document can get two messages.
                        if (iTransCategory == (int)CEnumerator.TransmittalCategory.Multiple)
                        {
                            oDr = oDsTransData.Tables[0].Select("IDOC_ID=" + iIDocId.ToString());
                            if (oDr.Length > 0)
                            {
                                // iTemp is reused for the document's transmittal id. The row-count
                                // comparisons that used it are already finished.
                                int.TryParse(oDr[0]["TRANS_ID"].ToString(), out iTemp);
                                // For Multiple-category transmittals, the document must belong to
                                // this transmittal in the to-do-list data. Otherwise it gets
                                // message 56.
                                if (iTransId != iTemp)
                                {
                                    oMessageDetails = new List<string>();
                                    oMessageDetails.Add(sDocNo);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 56, oMessageDetails, 1));
                                    bOverAllSuccess = false;
                                }
                            }
                        }
                    }
                }
                if (bOverAllSuccess)
                {
                    oReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as message 1 with the exception text. oReturn is still
                // Error, because Success is only set as the last step of the try block.
                oMessageDetails = new List<string>();
                oMessageDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SP, 1, oMessageDetails, 1));
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the Exit
                // diagnosis always pairs with the Entry diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDB = null;
                oDsResult = null;
                oDsParams = null;
                oMessageDetails = null;
                oMessageParams = null;
                oDsDocDetails = null;
                oCTools = null;
                oDsMoreDocs = null;
                oDsDocInfo = null;
                oDsTransData = null;
            }
            // Reached after the loop or after an exception has been caught. The early returns
            // inside the try block leave before this line.
            return oReturn;
        }
    }
}
