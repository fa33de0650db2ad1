/*
 * Reads a per-user defect dashboard count and runs three batch-create flows for snags, issues and
 * NCRs. Each batch method hands every list item to the same-named single-item overload on a new
 * CDefectManagement that shares moBaton, and adds the ids of items that ended Successful or
 * Warning to the response. When the request carries a positive BULK_OPERATION_ID, progress rows go
 * to the bulk operation store in a fixed order: the total before the loop, a running count after
 * each item, and a final status after the loop. If an exception interrupts a batch,
 * WriteBulkErrorStatus writes an Error status instead. moBaton carries the user id, process id and
 * status, and the message list across all these calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region "--------------------------------- Get Data ---------------------------------"

        /// <summary>
        /// Builds one query, number 118 of the DefectManagement module, with the current user id
        /// from moBaton as its only parameter. The result table is named
        /// DEFECT_DASHBOARD_ACTION_COUNT. The request argument does not feed the query. On failure
        /// the caller gets the empty DataResponse created before the query ran, or null if the
        /// failure came before that object was created.
        /// </summary>
        public DataResponse GetDefectDashboardDetails(DataRequest oGetDefectDashboardRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lParameterList = null;
            List<string> PidList = null;
            List<SQLClass> oSQLClass = null;

            DataResponse oDataResponse = null;
            string sSQLName = string.Empty;
            string sTemp = string.Empty;
            string sMessageData = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDataResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                oSQLClass = new List<SQLClass>();
                PidList = new List<string>();
                // The user id is the only placeholder value passed to the stored SQL text, so the
                // counts are scoped to the caller.
                PidList.Add(moBaton.iUserId.ToString());
                oSQLClass.Add(new SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, 118, PidList), TableName = "DEFECT_DASHBOARD_ACTION_COUNT" });
                if (oSQLClass.Count > 0)
                {
                    oDataResponse = oDBManager.GetData(oSQLClass, false);
                }
                // Successful is recorded only when the query call returns without throwing; the
                // catch path leaves ProcessStatus untouched and adds a Critical message instead.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                lParameterList = new List<string>();
                lParameterList.Add(ex.Message);
                // Message 1 of the module is filled with the exception text as its single
                // parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, lParameterList), type: CEnumerator.MessageType.Critical);
            }
            finally
            {
                // Runs on both paths, so every Start diagnosis above gets a matching End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                lParameterList = null;
                PidList = null;
                oSQLClass = null;
            }

            return oDataResponse;
        }

        #endregion "------------------------------- End Get Data -------------------------------"

        #region "------------------------------- Defect Management -------------------------------"

        #region "------------------------------- Snag List -------------------------------"

        #region "------------------------------- Snag List - Upload -------------------------------"

        /// <summary>
        /// Creates each snag in the request one at a time through the single-item overload and
        /// returns ObjectInfo for the snags that ended Successful or Warning. Bulk progress is
        /// written only when BULK_OPERATION_ID is positive. An exception stops the remaining items,
        /// but snags created before it stay created and stay listed in the response.
        /// </summary>
        public ProcessResponse CreateSnag(SnagListRequest oSnagRequest)
        {
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);

            ProcessResponse oProcessResponse = new ProcessResponse();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDefectManagement oCDefectManagement = new CDefectManagement(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.Error;
            List<string> lParameterList = new List<string>();
            int Count = 0;
            CUtility oUtility = new CUtility(ref moBaton);
            int iBulkOperationId = -1;
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSet ds1 = null;
            DataRow drow1 = null;
            int iStatus = -1;
            int iError = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null or non-positive id leaves iBulkOperationId at -1 or below, which turns
                // off every bulk write in this method because each one is guarded by
                // iBulkOperationId > 0.
                if (oSnagRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationId = (int)oSnagRequest.BULK_OPERATION_ID;
                }
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    // Each bulk write fetches a fresh schema and adds one INPUT_MAIN row holding
                    // PROCESS_ID 1, the operation id, and exactly one progress column
                    // (TOTAL_COUNT, PROCESS_COUNT or PROCESS_STATUS).
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    // The total is the number of items in the request.
                    drow1["TOTAL_COUNT"] = oSnagRequest.snagLists.Count;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);
                }
                CTools oTools = new CTools(ref moBaton);
                // Count is both the loop index and, once the loop ends, the number of items
                // processed, which the final status check compares against.
                for (Count = 0; Count < oSnagRequest.snagLists.Count; Count++)
                {
                    // ProcessId is set before the create call and before ProcessStatus is assigned
                    // below, so both refer to this item's process id.
                    moBaton.Messages.ProcessId = (int)oSnagRequest.snagLists[Count].PROCESS_ID;
                    // OPERATION_ID.Value throws InvalidOperationException when the header has no
                    // operation id, which jumps to the catch block and skips every later item.
                    int iObjectId = oSnagRequest.snagLists[Count].snagHeader.OPERATION_ID.Value;
                    iResult = oCDefectManagement.CreateSnag(oSnagRequest.snagLists[Count]);
                    if (iResult == CEnumerator.ReturnCode.Successful || iResult == CEnumerator.ReturnCode.Warning)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // SNAG_ID is read after the create call, so whatever value the header
                        // holds at that point is the id reported back.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oSnagRequest.snagLists[Count].snagHeader.SNAG_ID), ProcessId = Convert.ToInt32(oSnagRequest.snagLists[Count].PROCESS_ID) });
                    }
                    // Every item's result is recorded here, including Error results, and the error
                    // tally after the loop reads from these recorded statuses.
                    moBaton.Messages.ProcessStatus = (int)iResult;
                    if (iBulkOperationId > 0)
                    {
                        ds1 = new DataSet();
                        ds1 = oCUtility.GetSchemaBulkOperation();
                        drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                        drow1["PROCESS_ID"] = 1;
                        drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                        // Count + 1 turns the zero-based index into items done: after the first
                        // item the row reports 1, and after the last it equals TOTAL_COUNT.
                        drow1["PROCESS_COUNT"] = Count + 1;

                        ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                        oCUtility.UpdateBulkOperation(ds1);
                    }
                }
                // Counts the entries in ResponseProcessStatus whose value is Error.
                iError = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == (int)CEnumerator.ReturnCode.Error).Count();
                if (iError > 0)
                {
                    // Example with 4 items: 4 errors give Error, 1 to 3 errors give Lock (a
                    // partial failure), and 0 errors give Successful.
                    if (iError == Count)
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Error;
                    }
                    else
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Lock;
                    }
                }
                else
                {
                    iStatus = (int)CEnumerator.ReturnCode.Successful;
                }
                // This final status row is written only when the loop completes. If an exception is
                // thrown, the catch block writes an Error PROCESS_STATUS instead, and items created
                // before the failure stay created.
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    drow1["PROCESS_STATUS"] = iStatus;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);

                }
            }
            catch (Exception ex)
            {
                // Only the exception text is added; the response still returns with the ObjectInfo
                // entries gathered before the failure.
                moBaton.Messages.Add(ex.Message);
                // Replaces the final status write that the try block never reached, so the bulk
                // operation does not stay without a status.
                if (iBulkOperationId > 0)
                    WriteBulkErrorStatus(oCUtility, iBulkOperationId);
            }
            finally
            {
                // End diagnosis is written whether or not the batch threw.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oCTools = new CTools(ref moBaton);
                oDiagnostics = null;
                oCDefectManagement = null;
                lParameterList = null;
            }

            // ObjectInfo stays null when no item finished Successful or Warning, including when
            // the list is empty.
            return oProcessResponse;
        }

        #endregion "------------------------------- Snag List - Upload -------------------------------"

        #region "------------------------------- Issue List ------------------------

        #region "------------------------------- Issue List - Upload -------------------------------"

        /// <summary>
        /// Same flow as CreateSnag, applied to IssueLists: each issue goes to the single-item
        /// overload, progress rows are written when BULK_OPERATION_ID is positive, and ISSUE_ID is
        /// reported for items that ended Successful or Warning.
        /// </summary>
        public ProcessResponse CreateIssue(IssueListRequest oIssueRequest)
        {
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);

            ProcessResponse oProcessResponse = new ProcessResponse();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDefectManagement oCDefectManagement = new CDefectManagement(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.Error;
            List<string> lParameterList = new List<string>();
            int Count = 0;
            int iBulkOperationId = -1;
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSet ds1 = null;
            DataRow drow1 = null;
            int iStatus = -1;
            int iError = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Bulk tracking turns on only for a positive id; a null id keeps the -1 default.
                if (oIssueRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationId = (int)oIssueRequest.BULK_OPERATION_ID;
                }
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    // TOTAL_COUNT is written before any issue is processed, so progress can be
                    // read as PROCESS_COUNT out of this total.
                    drow1["TOTAL_COUNT"] = oIssueRequest.IssueLists.Count;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);
                }
                CTools oTools = new CTools(ref moBaton);
                for (Count = 0; Count < oIssueRequest.IssueLists.Count; Count++)
                {
                    moBaton.Messages.ProcessId = (int)oIssueRequest.IssueLists[Count].PROCESS_ID;
                    // A missing OPERATION_ID on any issue header throws here and ends the batch
                    // through the catch block.
                    int iObjectId = oIssueRequest.IssueLists[Count].issueHeader.OPERATION_ID.Value;
                    iResult = oCDefectManagement.CreateIssue(oIssueRequest.IssueLists[Count]);
                    if (iResult == CEnumerator.ReturnCode.Successful || iResult == CEnumerator.ReturnCode.Warning)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // ISSUE_ID is read after the create call, so the reported id is the header
                        // value left after creation.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oIssueRequest.IssueLists[Count].issueHeader.ISSUE_ID), ProcessId = Convert.ToInt32(oIssueRequest.IssueLists[Count].PROCESS_ID) });
                    }
                    moBaton.Messages.ProcessStatus = (int)iResult;
                    if (iBulkOperationId > 0)
                    {
                        ds1 = new DataSet();
                        ds1 = oCUtility.GetSchemaBulkOperation();
                        drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                        drow1["PROCESS_ID"] = 1;
                        drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                        // Reports how many issues have been handled so far, counting failed ones
                        // as handled.
                        drow1["PROCESS_COUNT"] = Count + 1;

                        ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                        oCUtility.UpdateBulkOperation(ds1);
                    }
                }
                // The final status is derived from the Error entries in ResponseProcessStatus.
                iError = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == (int)CEnumerator.ReturnCode.Error).Count();
                if (iError > 0)
                {
                    // With 3 issues and 3 errors the status is Error; with 1 or 2 errors it is
                    // Lock; with none it is Successful.
                    if (iError == Count)
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Error;
                    }
                    else
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Lock;
                    }
                }
                else
                {
                    iStatus = (int)CEnumerator.ReturnCode.Successful;
                }
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    drow1["PROCESS_STATUS"] = iStatus;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);

                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
                // Writes an Error status in place of the final row that the interrupted try block
                // never wrote.
                if (iBulkOperationId > 0)
                    WriteBulkErrorStatus(oCUtility, iBulkOperationId);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oCTools = new CTools(ref moBaton);
                oDiagnostics = null;
                oCDefectManagement = null;
                lParameterList = null;
            }

            // Returns the ids collected before any failure; ObjectInfo is null if nothing
            // succeeded.
            return oProcessResponse;
        }

        #endregion  "------------------------------- Issue List - Upload -------------------------------"

        #region "------------------------------- NCR List - Upload -------------------------------"

        /// <summary>
        /// Same flow as CreateSnag, applied to nCRLists: each NCR goes to the single-item overload,
        /// NCR_ID is reported for items that ended Successful or Warning, and bulk progress rows
        /// are written when BULK_OPERATION_ID is positive.
        /// </summary>
        public ProcessResponse CreateNCR(NCRListRequest oNCRRequest)
        {
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);

            ProcessResponse oProcessResponse = new ProcessResponse();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDefectManagement oCDefectManagement = new CDefectManagement(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.Error;
            List<string> lParameterList = new List<string>();
            int Count = 0;
            int iBulkOperationId = -1;
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSet ds1 = null;
            DataRow drow1 = null;
            int iStatus = -1;
            int iError = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oNCRRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationId = (int)oNCRRequest.BULK_OPERATION_ID;
                }
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    // The total comes from nCRLists.Count at the start, before any item can fail.
                    drow1["TOTAL_COUNT"] = oNCRRequest.nCRLists.Count;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);
                }
                CTools oTools = new CTools(ref moBaton);
                for (Count = 0; Count < oNCRRequest.nCRLists.Count; Count++)
                {
                    moBaton.Messages.ProcessId = (int)oNCRRequest.nCRLists[Count].PROCESS_ID;
                    // A null OPERATION_ID on an NCR header throws InvalidOperationException and
                    // stops the remaining NCRs.
                    int iObjectId = oNCRRequest.nCRLists[Count].nCRHeader.OPERATION_ID.Value;
                    iResult = oCDefectManagement.CreateNCR(oNCRRequest.nCRLists[Count]);
                    if (iResult == CEnumerator.ReturnCode.Successful || iResult == CEnumerator.ReturnCode.Warning)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // NCR_ID is taken from the header after the create call returns.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oNCRRequest.nCRLists[Count].nCRHeader.NCR_ID), ProcessId = Convert.ToInt32(oNCRRequest.nCRLists[Count].PROCESS_ID) });
                    }
                    moBaton.Messages.ProcessStatus = (int)iResult;
                    if (iBulkOperationId > 0)
                    {
                        ds1 = new DataSet();
                        ds1 = oCUtility.GetSchemaBulkOperation();
                        drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                        drow1["PROCESS_ID"] = 1;
                        drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                        // After the last NCR this equals the TOTAL_COUNT written earlier, unless
                        // an exception cut the loop short.
                        drow1["PROCESS_COUNT"] = Count + 1;

                        ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                        oCUtility.UpdateBulkOperation(ds1);
                    }
                }
                iError = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == (int)CEnumerator.ReturnCode.Error).Count();
                if (iError > 0)
                {
                    // Example with 2 NCRs: 2 errors give Error, 1 error gives Lock, and 0 errors
                    // give Successful.
                    if (iError == Count)
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Error;
                    }
                    else
                    {
                        iStatus = (int)CEnumerator.ReturnCode.Lock;
                    }
                }
                else
                {
                    iStatus = (int)CEnumerator.ReturnCode.Successful;
                }
                if (iBulkOperationId > 0)
                {
                    ds1 = new DataSet();
                    ds1 = oCUtility.GetSchemaBulkOperation();
                    drow1 = ds1.Tables["INPUT_MAIN"].NewRow();
                    drow1["PROCESS_ID"] = 1;
                    drow1["BULK_OPERATION_ID"] = iBulkOperationId;
                    drow1["PROCESS_STATUS"] = iStatus;

                    ds1.Tables["INPUT_MAIN"].Rows.Add(drow1);
                    oCUtility.UpdateBulkOperation(ds1);

                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
                // An exception before the final status row leaves the bulk operation marked Error.
                if (iBulkOperationId > 0)
                    WriteBulkErrorStatus(oCUtility, iBulkOperationId);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oCTools = new CTools(ref moBaton);
                oDiagnostics = null;
                oCDefectManagement = null;
                lParameterList = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Writes a single INPUT_MAIN row with PROCESS_STATUS set to Error for the given bulk
        /// operation. It is called from the catch blocks of the three batch methods. Its own
        /// try/catch keeps a failure during this write from escaping those catch blocks, which
        /// would otherwise propagate out of the public method. Any such failure is added to
        /// moBaton.Messages instead.
        /// </summary>
        private void WriteBulkErrorStatus(CUtility oCUtility, int iBulkOperationId)
        {
            try
            {
                DataSet ds = oCUtility.GetSchemaBulkOperation();
                DataRow drow = ds.Tables["INPUT_MAIN"].NewRow();
                drow["PROCESS_ID"] = 1;
                drow["BULK_OPERATION_ID"] = iBulkOperationId;
                drow["PROCESS_STATUS"] = (int)CEnumerator.ReturnCode.Error;
                ds.Tables["INPUT_MAIN"].Rows.Add(drow);
                oCUtility.UpdateBulkOperation(ds);
            }
            catch (Exception ex)
            {
                // The status write failed, so the bulk operation may keep its last progress row
                // with no final status; only the message records the failure.
                moBaton.Messages.Add(ex.Message);
            }
        }

        #endregion "------------------------------- NCR List - Upload -------------------------------"

        #endregion

        #endregion
    }

    #endregion "------------------------------- End Defect Management -------------------------------" 
}
