/*
 * Checks a live comment session's file changes before they are managed, and returns Success only
 * if every check passes. It first checks the input shape and the file rows marked OPERATION_ID 0,
 * then compares them against database queries and a per-file ValidateCopyDocument call. Last, it
 * checks them against query 365, which is run with the session ID and the FILE_IDs of the rows
 * marked OPERATION_ID 2. The first failing check adds one message to moBaton.Messages and returns
 * Failed, so later checks are skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Validate Live Comment Session Files
        /// </summary>
        /// <param name="oLiveCommentSessions"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageLiveCommentSessionFiles(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            #region [Variables]
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failed, so every early return and the catch path report failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            List<string> sMessage = null;
            bool bStatus = true;
            int nSessionID = -1;
            DataSet oOperationIDS = null;
            List<string> sParameters = null;
            List<Wrench_DataContract.Document.LiveCommentSessionFiles> oBatchDocumentFilesDelete = new List<Wrench_DataContract.Document.LiveCommentSessionFiles>();
            List<int> nOperationIDStar = new List<int>();
            List<int> nOperationIDPlus = new List<int>();
            DataSet oDS;
            DataSet oDSIDocs = new DataSet();
            DataRow oDRIDocs;
            List<string> lstCopyDocumentIDsIDocIDs = new List<string>();
            List<string> lstRelatedIDOCIDFileIDs;
            #endregion

            try
            {
                #region [Validate]
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartValidation);
                oDBManager = new CDBManager(ref moBaton);
                // The session ID must parse as an integer of at least 1; for example, SESSION_ID 0
                // fails here with message 2.
                if (!(oLiveCommentSessions != null && oLiveCommentSessions.LiveCommentSession != null && oLiveCommentSessions.LiveCommentSessionFiles != null) || !(int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out nSessionID) && nSessionID >= 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "");
                    return eReturnCode;
                }

                // A row marked OPERATION_ID 0 must carry a FILE_ID; both null and int.MinValue
                // count as missing.
                if (oLiveCommentSessions.LiveCommentSessionFiles.Where(x => x.OPERATION_ID == 0 && (x.FILE_ID == null || x.FILE_ID == int.MinValue)).ToList().Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 457), "");
                    return eReturnCode;
                }

                // nOperationIDStar holds the distinct RELATED_IDOC_IDs of the OPERATION_ID 0 rows,
                // and nOperationIDPlus holds their distinct FILE_IDs.
                nOperationIDStar = (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select Convert.ToInt32(x.RELATED_IDOC_ID)).Distinct().Select(x => x).ToList();
                nOperationIDPlus = (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select Convert.ToInt32(x.FILE_ID)).Distinct().Select(x => x).ToList();
                // A distinct count below the raw count means a repeated FILE_ID: FILE_IDs 5, 5 and
                // 7 give 2 distinct against 3 rows, so message 439 is returned.
                if (nOperationIDPlus != null && nOperationIDPlus.Count != (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select Convert.ToInt32(x.FILE_ID)).ToList().Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 439), "");
                    return eReturnCode;
                }

                // The database checks in this block run only when there is at least one
                // OPERATION_ID 0 row.
                if (nOperationIDPlus != null && nOperationIDPlus.Count > 0)
                {
                    oDS = new DataSet();
                    sParameters = new List<string>();
                    sParameters.Add(string.Join(",", nOperationIDPlus));
                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 289, sParameters), false);
                    // Query 289 gets the FILE_IDs as one comma-joined parameter, and its row count
                    // must equal the number of distinct IDs; if no table comes back, this check is
                    // skipped.
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count != nOperationIDPlus.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 471), "");
                        return eReturnCode;
                    }

                    oDS = new DataSet();
                    sParameters = new List<string>();
                    sParameters.Add(string.Join(",", nOperationIDStar));
                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 381, sParameters), false);
                    if (oDS != null && oDS.Tables.Count > 0)
                    {
                        // Pairs are built as "FILE_ID-IDOC_ID" strings on both sides, so the
                        // Except below compares file and IDOC together; for example, file 5 with
                        // IDOC 9 becomes "5-9".
                        lstCopyDocumentIDsIDocIDs = oDS.Tables[0].AsEnumerable().Select(x => x.Field<int>("FILE_ID") + "-" + x.Field<int>("IDOC_ID")).Distinct().ToList();
                        lstRelatedIDOCIDFileIDs = (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select x.FILE_ID + "-" + x.RELATED_IDOC_ID).Distinct().ToList();
                        // Any requested pair absent from the stored pairs fails with message 481.
                        // This runs whenever the query returned a table, even one with no rows.
                        if ((lstRelatedIDOCIDFileIDs.Except(lstCopyDocumentIDsIDocIDs).ToList()).Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 481), "");
                            return eReturnCode;
                        }
                    }
                    oDSIDocs = GetSchemaCopyDocument();
                    // One DataRow is created once and reused; clearing the table before each Add
                    // keeps INPUT_MAIN at a single row for each file.
                    oDRIDocs = oDSIDocs.Tables["INPUT_MAIN"].NewRow();
                    for (int nIndex = 0; nIndex < nOperationIDPlus.Count; nIndex++)
                    {
                        if (oDSIDocs.Tables["INPUT_MAIN"].Rows.Count > 0)
                        {
                            oDSIDocs.Tables["INPUT_MAIN"].Rows.Clear();
                        }
                        // PROCESS_ID 1 and the current FILE_ID are the only inputs set for each
                        // ValidateCopyDocument call.
                        oDRIDocs["PROCESS_ID"] = 1;
                        oDRIDocs["FILE_ID"] = nOperationIDPlus[nIndex];
                        oDSIDocs.Tables["INPUT_MAIN"].Rows.Add(oDRIDocs);
                        // Only a Success result leads to the CAN_VIEW check; any other result lets
                        // the loop go on to the next file.
                        if (ValidateCopyDocument(oDSIDocs) == CEnumerator.ReturnCode.Success)
                        {
                            // CAN_VIEW is read only if INPUT_MAIN has that column after the call,
                            // and any value other than "1" fails with message 465.
                            if (oDSIDocs.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW") && oDSIDocs.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 465), "");
                                return eReturnCode;
                            }
                        }
                    }
                }

                if (nOperationIDStar != null && nOperationIDStar.Count > 0)
                {
                    oDS = new DataSet();
                    sParameters = new List<string>();
                    sParameters.Add(string.Join(",", nOperationIDStar));
                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 110, sParameters), false);
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                    {
                        // Query 110's first-row COUNT is compared as text with the number of
                        // distinct RELATED_IDOC_IDs; a mismatch fails with message 242.
                        if (oDS.Tables[0].Rows[0]["COUNT"].ToString() != nOperationIDStar.Count.ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 242), "");
                            return eReturnCode;
                        }
                    }
                }

                // Rows marked OPERATION_ID 2 supply the FILE_IDs passed as the second parameter of
                // query 365.
                oBatchDocumentFilesDelete = (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 2 select x).ToList();
                oOperationIDS = new DataSet();
                sParameters = new List<string>();
                sParameters.Add(nSessionID.ToString());
                if (oBatchDocumentFilesDelete != null && oBatchDocumentFilesDelete.Count > 0)
                {
                    sParameters.Add(string.Join(",", oBatchDocumentFilesDelete.Select(X => X.FILE_ID).ToList()));
                }
                else
                {
                    // When there are no OPERATION_ID 2 rows, "-1" is passed so that the second
                    // parameter is still filled.
                    sParameters.Add("-1");
                }
                oOperationIDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 365, sParameters), false);
                if (oOperationIDS != null && oOperationIDS.Tables.Count > 0 && oOperationIDS.Tables[0].Rows.Count > 0)
                {
                    // When query 365 returns rows, the request fails with message 463 if any
                    // returned FILE_ID is also in nOperationIDPlus and there is at least one
                    // OPERATION_ID 0 row.
                    if (oLiveCommentSessions.LiveCommentSessionFiles != null && (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select x).ToList().Count > 0 && (from int x in oOperationIDS.Tables[0].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).ToList() join y in nOperationIDPlus on x equals y select x).ToList().Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 463), "");
                        return eReturnCode;
                    }
                }
                else
                if (oLiveCommentSessions.LiveCommentSessionFiles == null || (from x in oLiveCommentSessions.LiveCommentSessionFiles where x.OPERATION_ID == 0 select x).ToList().Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 458), "");
                    return eReturnCode;
                }

                // bStatus is never changed after it is set to true, so reaching this point always
                // gives Success.
                if (bStatus)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception oException)
            {
                sMessage = new List<string>();
                sMessage.Add(oException.Message);
                // Any exception is reported as message 1 with its text, and the method then
                // returns the Failed value it started with.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessage), "");
            }
            finally
            {
                #region [Finally]
                // The finally block runs on every exit, early returns included, so the
                // EndValidation call always follows the StartValidation call.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndValidation);
                oCDiagnostics = null;
                oDBManager = null;
                sMessage = null;
                oDS = null;
                nOperationIDPlus = null;
                nOperationIDStar = null;
                oDSIDocs = null;
                #endregion
            }
            return eReturnCode;
        }
    }
}
