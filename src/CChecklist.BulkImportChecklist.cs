/*
 * Runs checklist work against the database for one partial class, through a CDBManager built on
 * the shared moBaton, which also collects messages and process status, and through SQL text
 * fetched from CSQLManager by module and method type. ProcessCheckList runs automatic assignment,
 * marks items complete for acceptance batches, then triggers checklists for one object.
 * CloseChecklistTriggerUser finds an object's trigger ids and closes them all for a user in one
 * batch. GetNextId reserves a block of ids from the checklist counter table and prefixes the node
 * id. BulkImportChecklist builds checklists from a request item by item in serial-number order,
 * logging progress to a bulk-operation record. Every method brackets its work with diagnostics
 * Start and End calls, with End running in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Wrench_Shared;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Checklist = Wrench_DataContract.Checklist.Checklist;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;
using SQL = Wrench_DataContract.Utilities.SQL;
using enums = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
   public partial class CChecklist
    {
        /// <summary>
        /// Runs the checklist steps for one object and returns Success only when all of them finish
        /// without an exception. Any exception is caught, recorded on moBaton.Messages and turned
        /// into Failure. When isFromThread is true, the finally block writes a log file and calls
        /// the exit handler, whatever the outcome.
        /// </summary>
        public CEnumerator.ReturnCode ProcessCheckList(int iObectID, int iObjectType, Boolean isFromThread = false, Dictionary<string, List<string>> liColumnNames = null)
        {
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            ChecklistTransactionHeader chkRequest = null;
            ChecklistTransactionHeader chkRequest1 = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> SqlParameter = null;
            string sQuery = string.Empty;
            List<ProcessDetail> liProcessDetails = new List<ProcessDetail>();
            List<CMessageDetail> liMessageDetails = new List<CMessageDetail>();
            List<string> Parameter = null;
            List<SQL> lsqlcollection = null;
            DataSet dsCheckList = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> Parameters = null;
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);                
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                chkRequest1 = new ChecklistTransactionHeader();
                chkRequest1.OBJECT_ID = iObectID;
                chkRequest1.OBJECT_TYPE = iObjectType;
                // Automatic assignment comes first and gets its own header carrying only object id
                // and type, plus the optional column-name map. Nothing it returns is checked, so a
                // problem there only stops this method if it throws.
                ManageAutoChecklistAssignment(chkRequest1, liColumnNames);
                // Only acceptance-batch objects take this extra step. The three parameters are
                // positional for the AUTO_CHECK_LIST_ITEMS query: object id, object type, then the
                // APPROVED operation id.
                if (iObjectType == Convert.ToInt32(CEnumerator.Objects.ACCEPTANCE_BATCH))
                {
                    Parameter = new List<string>();
                    Parameter.Add(iObectID.ToString());
                    Parameter.Add(iObjectType.ToString());
                    Parameter.Add(Convert.ToInt32(CEnumerator.Operations.APPROVED).ToString());
                    lsqlcollection = new List<SQL>();
                    lsqlcollection.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Checklist, Convert.ToInt32(CEnumerator.MethodType.AUTO_CHECK_LIST_ITEMS)), Parameter = Parameter });
                    dsCheckList = new DataSet();
                    // The DataSet created just above is replaced by the one GetData returns. A
                    // null or empty result skips the loop and is not treated as an error.
                    dsCheckList = oDBManager.GetData(lsqlcollection);
                    if (dsCheckList != null && dsCheckList.Tables.Count > 0 && dsCheckList.Tables[0].Rows.Count > 0)
                    {
                        for (int iCount = 0; iCount < dsCheckList.Tables[0].Rows.Count; iCount++)
                        {
                            // Each returned CHECKLIST_ID gets a manual assignment with the
                            // CHECKLIST_ITEM_COMPLETE operation. A DBNull in that column makes
                            // Convert.ToInt32 throw, which ends processing in the catch block
                            // before TriggerChecklist runs.
                            ManageManualChecklistAssignment(new ChecklistTransactionHeader { CHECKLIST_ID = Convert.ToInt32(dsCheckList.Tables[0].Rows[iCount]["CHECKLIST_ID"]), OBJECT_ID = iObectID, OBJECT_TYPE = iObjectType, OPERATION_ID = Convert.ToInt32(CEnumerator.Operations.CHECKLIST_ITEM_COMPLETE) });
                        }
                    }
                }
                // Triggering runs last, after any assignment above, with a fresh header again
                // limited to object id and type.
                chkRequest = new ChecklistTransactionHeader();
                chkRequest.OBJECT_ID = iObectID;
                chkRequest.OBJECT_TYPE = iObjectType;
                TriggerChecklist(chkRequest);
                eReturnCode = CEnumerator.ReturnCode.Success;
                // The message detail is added only on this success path, so the file written in
                // finally for threaded calls gets one entry on success and an empty list on
                // failure.
                liMessageDetails.Add(new CMessageDetail { ProcessId = moBaton.Messages.ProcessId, ObjectId = iObectID, ObjectType = (CEnumerator.Objects)iObjectType, ObjectDesc = "ProcessCheckList", ProcessDesc = eReturnCode.ToString() });
            }
            catch (Exception ex)
            {
                SqlParameter = new List<string>();
                SqlParameter.Add(ex.Message);                
                // The exception text becomes the single parameter of System message 1. The
                // exception is not rethrown, so callers see only the Failure code and the message.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, 1, SqlParameter));
                eReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                chkRequest = null;
                chkRequest1 = null;
                oWrenchDiag = null;
                SqlParameter = null;
                // Runs after both success and failure. FileWriteMechanism receives this method's
                // name from reflection and the collected details. ExitHandler is then called with
                // a null first argument, a new empty parameter list and true.
                if (isFromThread)
                {
                    Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);
                    oCTools.FileWriteMechanism("Checklist Analyser", "ChecklistAnalyser", MethodBase.GetCurrentMethod().Name, liMessageDetails);
                    Parameters = new List<string>();
                    oCTools.ExitHandler(null, ref Parameters, true);
                }
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns Success only when trigger rows exist and the batched close statements execute
        /// successfully. eReturnCode starts at the enum's zero value, and that value is returned
        /// when no trigger rows are found or ExecuteSQL does not succeed. An exception returns
        /// Failure and adds System message 1.
        /// </summary>
        public CEnumerator.ReturnCode CloseChecklistTriggerUser(int iTriggerObjectId,int iTriggerObjectType,int iUserId)
        {
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = 0;
            List<string> SqlParameter = null;
            List<string> lsSQLArrayCollection = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> lsSQLParameters = null;
            DataSet dsChecklistTrigger = new DataSet();
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);                
                lsSQLParameters = new List<string>();
                lsSQLParameters.Add(iTriggerObjectId.ToString());
                lsSQLParameters.Add(iTriggerObjectType.ToString());
                lsSQLArrayCollection = new List<string>();
                // The GET_CHECKLIST_TRIGGER_ID text is built with object id then object type, then
                // passed through FilterFields with CHECKLIST_TRIGGER_ID, the one column read from
                // the result below.
                lsSQLArrayCollection.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Checklist, Convert.ToInt32(MethodType.GET_CHECKLIST_TRIGGER_ID), lsSQLParameters), "CHECKLIST_TRIGGER_ID"));                
                dsChecklistTrigger = new DataSet();
                dsChecklistTrigger = oDBManager.GetData(lsSQLArrayCollection);
                if(dsChecklistTrigger != null && dsChecklistTrigger.Tables.Count > 0 && dsChecklistTrigger.Tables[0].Rows.Count > 0)
                {
                    // The list is reused for the close statements: one
                    // CLOSE_CHECKLIST_TRIGGER_STATUS statement per trigger row, each with the
                    // trigger id then the user id. Three trigger rows therefore give three
                    // statements, sent together in a single ExecuteSQL call.
                    lsSQLArrayCollection = new List<string>();
                    for (int iCount = 0;iCount < dsChecklistTrigger.Tables[0].Rows.Count;iCount++)
                    {
                        lsSQLParameters = new List<string>();
                        lsSQLParameters.Add(dsChecklistTrigger.Tables[0].Rows[iCount]["CHECKLIST_TRIGGER_ID"].ToString());
                        lsSQLParameters.Add(iUserId.ToString());
                        lsSQLArrayCollection.Add(CSQLManager.GetSQL(Modules.Checklist, Convert.ToInt32(MethodType.CLOSE_CHECKLIST_TRIGGER_STATUS), lsSQLParameters));
                    }
                    if(lsSQLArrayCollection.Count > 0 && oDBManager.ExecuteSQL(lsSQLArrayCollection) == ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }

                }
            }
            catch (Exception ex)
            {
                SqlParameter = new List<string>();
                SqlParameter.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, 1, SqlParameter));
                eReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oWrenchDiag = null;
                SqlParameter = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Reserves iIdentifierCount consecutive values from the counter column chosen by
        /// eIdentifiers. It returns a single id built from the node id, a literal "0" and the
        /// reserved base value. There is no catch block, so every NucleusException thrown here and
        /// any database exception reach the caller, with only the diagnostics End call in finally.
        /// </summary>
        public int GetNextId(CEnumerator.Checklist.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataTable dtPramKey = new DataTable();
            string strQuery = string.Empty;
            string strIDKeyColumn = string.Empty;
            string strTableName = string.Empty;
            string strCounterTableName = string.Empty;
            List<string> SqlParameter = null;
            int Id = -1;
            int iNodeId = -1;
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                strCounterTableName = DatabaseTables.COUNTERS_CHECKLIST;

                // Zero or negative counts are raised to 1, so at least one value is reserved.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }
                // CHECKLIST_ITEMS and CHECKLIST_ID draw from the same NEXT_CHECKLIST_ITEM_ID
                // counter. An identifier matched by neither chain leaves the column name empty,
                // and that empty name is still passed to the update query.
                if (eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_ITEMS || eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_ID)
                {
                    strIDKeyColumn = "NEXT_CHECKLIST_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.RULES)
                {
                    strIDKeyColumn = "NEXT_RULE_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.RULE_DETAILS)
                {
                    strIDKeyColumn = "NEXT_RULE_DETAIL_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.RULE_DETAIL_FILTERS)
                {
                    strIDKeyColumn = "NEXT_RULE_DETAIL_FILTER_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_ASSIGN)
                {
                    strIDKeyColumn = "NEXT_CHECKLIST_ASSIGN_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_TRIGGER)
                {
                    strIDKeyColumn = "NEXT_CHECKLIST_TRIGGER_ID";
                }
                // This second, independent chain replaces the column name only when eIdentifiers
                // is CHECKLIST_OPERATION_LOG or CHECKLIST_TRIGGER_ATTACHMENTS.
                if (eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_OPERATION_LOG)
                {
                    strIDKeyColumn = "NEXT_OPERATION_LOG_ID";
                }
                else if (eIdentifiers == CEnumerator.Checklist.Identifiers.CHECKLIST_TRIGGER_ATTACHMENTS)
                {
                    strIDKeyColumn = "NEXT_TRIGGER_ATTACHMENTS_ID";
                }

                List<string> lsParameters = new List<string>();
                lsParameters.Add(strCounterTableName);
                lsParameters.Add(strIDKeyColumn);
                lsParameters.Add(iIdentifierCount.ToString());
                // The positional parameters are counter table, column name and count. The
                // resulting statement runs through SQLOutOfTrans, and the first cell of its first
                // returned row is read as the counter value.
                strQuery = CSQLManager.GetSQL(Modules.System, (int)MethodType.UPDATE_NEXT_IDENTIFIER, lsParameters);

                dtPramKey = new DataTable();
                if (oDBManager.SQLOutOfTrans(strQuery, ref dtPramKey) != ReturnCode.Success)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, Convert.ToInt32(MethodType.GET_NODE_ID)));
                }
                // A failed update throws above, and an empty result throws the ZERO_RECORDS
                // message here, so no id is returned without a counter row.
                if (dtPramKey != null && dtPramKey.Rows.Count > 0)
                {
                    int.TryParse(dtPramKey.Rows[0][0].ToString(), out Id);
                    // Worked example: if the first cell reads 105 and iIdentifierCount is 5, Id
                    // becomes 100. If the cell does not parse, TryParse leaves Id at 0 and it
                    // becomes the negative count. The concatenation below then fails to parse and
                    // the INVALID_ID check rejects it.
                    Id = Id - iIdentifierCount;// to get last id updated 
                }
                else
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, Convert.ToInt32(MethodType.ZERO_RECORDS)));
                }

                // The node id comes from SYS_CONFIG.NATIVE_SERVER_ID. A failed read and a value of
                // zero or below both throw INVALID_ID.
                if (oDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNodeId) == ReturnCode.Failure)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, Convert.ToInt32(MethodType.INVALID_NODE_ID)));
                }
                if (iNodeId <= 0)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, Convert.ToInt32(MethodType.INVALID_NODE_ID)));
                }
                // The id is built as text, not by arithmetic: node 12 and base 100 give "120100",
                // parsed as 120100. If the text exceeds int.MaxValue or holds a minus sign,
                // TryParse sets Id to 0 and the check below throws INVALID_ID.
                int.TryParse(iNodeId + "0" + Id, out Id);
                if (Id < 1)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.System, Convert.ToInt32(MethodType.INVALID_ID)));
                }
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oWrenchDiag = null;
                dtPramKey = null;
                SqlParameter = null;
            }
            return Id;
        }
        /// <summary>
        /// Bulk import checklist
        /// </summary>
        /// <param name="oCheckListRequest"></param>
        /// <returns></returns>
        public ProcessResponse BulkImportChecklist(ChecklistRequest oCheckListRequest)
        {
            // Creates checklists from each request entry and reports one ObjectInfo per entry,
            // carrying the entry's process id and, when one was created, the new checklist id.
            // Items are handled in SL_NO order. A Header item creates a checklist through
            // CreateChecklist, and every other item is added to the current checklist through
            // UpdateChecklist. Parent links given as serial numbers are rewritten to the created
            // item ids as items are saved.
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;
            CUtility oUtility = null;

            Checklist oCheckListSorted = null;
            Checklist oCheckList = null;
            Checklist oCheckListItemsChild = null;
            ChecklistItemDetail oCheckListItems = null;
            ProcessResponse oProcessResponse = null;
            ObjectInfo oObjectInfo = null;
            int iSeenItem = 0;
            DataSet dsInput = null;
            DataRow drow;
            int iBulkOperationId = -1;
            int iTotalCount = -1;
            int iFinalStatus = -1;
            try
            {
                oWrenchDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // A missing checklist list records REQUEST_NOT_FOUND and Failure and returns null,
                // since the response object is not built yet. No bulk-operation log is written in
                // that case.
                if (oCheckListRequest.checklist == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Utilities, (int)MethodType.REQUEST_NOT_FOUND, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return oProcessResponse;
                }
                 oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                 oTools = new Wrench_Utilities.CTools(ref moBaton);
                 oUtility = new CUtility(ref moBaton);
                oProcessResponse = new ProcessResponse();
                oProcessResponse.ObjectInfo = new List<ObjectInfo>();

                // With no bulk operation id, or one that is zero or negative, every bulk-operation
                // log update in this method is skipped.
                if (oCheckListRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationId = Convert.ToInt32(oCheckListRequest.BULK_OPERATION_ID);
                }

                iTotalCount = oCheckListRequest.checklist.Count;
                // The log is updated in three stages, each using a fresh schema DataSet holding
                // one INPUT_MAIN row with PROCESS_ID 1: the total count here, the running count
                // after each entry, and the final status after the loop.
                if (iBulkOperationId > 0)
                {
                    dsInput = new DataSet();
                    dsInput = oUtility.GetSchemaBulkOperation();
                    drow = dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].NewRow();
                    drow[enums.PROCESS_LOG.PROCESS_ID] = 1;
                    drow[enums.PROCESS_LOG.BULK_OPERATION_ID] = iBulkOperationId;
                    drow[enums.PROCESS_LOG.TOTAL_COUNT] = iTotalCount;
                    dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].Rows.Add(drow);
                    oUtility.UpdateBulkOperation(dsInput);
                }
                for (int iCount = 0; iCount < oCheckListRequest.checklist.Count; iCount++)
                {
                    // Messages.ProcessId takes the current entry's process id before any
                    // ProcessStatus assignment for that entry.
                    moBaton.Messages.ProcessId = ((ProcessRequest)oCheckListRequest.checklist[iCount]).PROCESS_ID.Value;
                    // OrderBy is stable, so items sharing an SL_NO keep their input order. A
                    // Header item reaches the creation branch before other items only if its SL_NO
                    // is the lowest among its entry's items.
                    var oCheckListChild1 = oCheckListRequest.checklist[iCount].checklistItemDetails.OrderBy(x => x.SL_NO);
                    oCheckListSorted = new Checklist();
                    oCheckListSorted.checklistHeader = new ChecklistHeader();
                    // The header created on the line above is replaced by the request entry's own
                    // header. The CHECKLIST_ID written to it below is what later items and the
                    // reported ObjectId use.
                    oCheckListSorted.checklistHeader = oCheckListRequest.checklist[iCount].checklistHeader;
                    oCheckListSorted.checklistItemDetails = new List<ChecklistItemDetail>();
                    oCheckListSorted.checklistItemDetails = oCheckListChild1.ToList();
                    for (int iChild = 0; iChild < oCheckListSorted.checklistItemDetails.Count; iChild++)
                    {
                        // Each Header item creates a separate checklist. A second Header
                        // overwrites CHECKLIST_ID, so later items join the newer checklist and
                        // only its id is reported for the entry.
                        if (oCheckListSorted.checklistItemDetails[iChild].ITEM_TYPE.Value == Convert.ToInt32(CEnumerator.ChecklistItemType.Header))
                        {
                            oCheckList = new Checklist();
                            oCheckList.checklistHeader = new ChecklistHeader();
                            oCheckList.checklistHeader.CHECKLIST_HEADER = oCheckListSorted.checklistHeader.CHECKLIST_HEADER;
                            oCheckList.checklistHeader.CHECKLIST_FOOTER = oCheckListSorted.checklistHeader.CHECKLIST_FOOTER;
                            oCheckList.checklistHeader.RECURRING_TYPE = oCheckListSorted.checklistHeader.RECURRING_TYPE;
                            oCheckList.checklistItemDetails = new List<ChecklistItemDetail>();
                            oCheckListItems = new ChecklistItemDetail();
                            oCheckListItems.ITEM_DESCRIPTION = oCheckListSorted.checklistItemDetails[iChild].ITEM_DESCRIPTION;
                            oCheckListItems.ITEM_LEVEL_CODE = oCheckListSorted.checklistItemDetails[iChild].ITEM_LEVEL_CODE;
                            oCheckListItems.SL_NO = oCheckListSorted.checklistItemDetails[iChild].SL_NO;
                            oCheckList.checklistItemDetails.Add(oCheckListItems);
                            // CreateChecklist receives only header text, footer, recurring type
                            // and one item with description, level code and SL_NO. The checklist
                            // and item ids are read back from those same objects below.
                            if (CreateChecklist(oCheckList) == ReturnCode.Failure)
                            {
                                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                                // Stops processing this checklist's items only. The outer loop
                                // continues, and a checklist with no created header is marked as
                                // failed below.
                                break;
                            }
                            oCheckListSorted.checklistHeader.CHECKLIST_ID = oCheckList.checklistHeader.CHECKLIST_ID;
                            oCheckListSorted.checklistItemDetails[iChild].CHECKLIST_ITEM_ID = oCheckList.checklistItemDetails[0].CHECKLIST_ITEM_ID;
                            // Every item whose PARENT_ITEM_ID equals this header's SL_NO is
                            // repointed to the header's new CHECKLIST_ITEM_ID. For example, a
                            // header with SL_NO 1 saved as item 5001 turns a child's
                            // PARENT_ITEM_ID 1 into 5001. The Select runs lazily, so the trailing
                            // ToList is what applies the change.
                            oCheckListSorted.checklistItemDetails.Where(p => p.PARENT_ITEM_ID == oCheckListSorted.checklistItemDetails[iChild].SL_NO).Select(u => { u.PARENT_ITEM_ID = oCheckListSorted.checklistItemDetails[iChild].CHECKLIST_ITEM_ID; return u; }).ToList();
                        }
                        else
                        {
                            // Non-header items go into a one-item checklist carrying the current
                            // CHECKLIST_ID and the header's OPERATION_ID. Before any Header item,
                            // that id is whatever the request header supplied.
                            oCheckListItemsChild = new Checklist();
                            oCheckListItemsChild.checklistHeader = new ChecklistHeader();
                            oCheckListItemsChild.checklistHeader.CHECKLIST_ID = oCheckListSorted.checklistHeader.CHECKLIST_ID;
                            oCheckListItemsChild.checklistHeader.OPERATION_ID = oCheckListSorted.checklistHeader.OPERATION_ID;
                            oCheckListItemsChild.checklistItemDetails = new List<ChecklistItemDetail>();
                            oCheckListItems = new ChecklistItemDetail();
                            oCheckListItems.OPERATION_ID = oCheckListSorted.checklistItemDetails[iChild].OPERATION_ID;
                            oCheckListItems.ITEM_LEVEL_CODE = oCheckListSorted.checklistItemDetails[iChild].ITEM_LEVEL_CODE;
                            oCheckListItems.ITEM_REMARKS = oCheckListSorted.checklistItemDetails[iChild].ITEM_REMARKS;
                            oCheckListItems.ITEM_TYPE = oCheckListSorted.checklistItemDetails[iChild].ITEM_TYPE;
                            // Only Checkpoint items carry CHECK_POINT_ID and only Item items carry
                            // ITEM_DESCRIPTION; any other type gets neither.
                            if (oCheckListSorted.checklistItemDetails[iChild].ITEM_TYPE.Value == Convert.ToInt32(CEnumerator.ChecklistItemType.Checkpoint))
                            {
                                oCheckListItems.CHECK_POINT_ID = oCheckListSorted.checklistItemDetails[iChild].CHECK_POINT_ID;
                            }
                            else if(oCheckListSorted.checklistItemDetails[iChild].ITEM_TYPE.Value == Convert.ToInt32(CEnumerator.ChecklistItemType.Item))
                            {
                                oCheckListItems.ITEM_DESCRIPTION = oCheckListSorted.checklistItemDetails[iChild].ITEM_DESCRIPTION;
                            }
                            // If the parent was saved earlier in this order, PARENT_ITEM_ID has
                            // already been rewritten to a created item id; otherwise the raw
                            // serial number is passed on.
                            oCheckListItems.PARENT_ITEM_ID = oCheckListSorted.checklistItemDetails[iChild].PARENT_ITEM_ID;
                            oCheckListItems.SL_NO = oCheckListSorted.checklistItemDetails[iChild].SL_NO;
                            oCheckListItemsChild.checklistItemDetails.Add(oCheckListItems);
                            if (UpdateChecklist(oCheckListItemsChild) == ReturnCode.Success)
                            {
                                // On success, this item's new id is stored and its own children
                                // are repointed the same way as for a header, so nested items can
                                // link to non-header parents.
                                oCheckListSorted.checklistItemDetails[iChild].CHECKLIST_ITEM_ID = oCheckListItemsChild.checklistItemDetails[0].CHECKLIST_ITEM_ID;
                                oCheckListSorted.checklistItemDetails.Where(p => p.PARENT_ITEM_ID == oCheckListSorted.checklistItemDetails[iChild].SL_NO).Select(u => { u.PARENT_ITEM_ID = oCheckListSorted.checklistItemDetails[iChild].CHECKLIST_ITEM_ID; return u; }).ToList();
                                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                            }
                            else
                            {
                                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }

                    // One ObjectInfo is added per entry whatever the outcome. ObjectId stays unset
                    // when no checklist id exists.
                    oObjectInfo = new ObjectInfo();
                    oObjectInfo.ProcessId = ((ProcessRequest)oCheckListRequest.checklist[iCount]).PROCESS_ID.Value;
                    // When the checklist had no Header item before any other item, CHECKLIST_ID is
                    // still null; that checklist is marked as failed and the import continues.
                    if (oCheckListSorted.checklistHeader.CHECKLIST_ID != null)
                    {
                        oObjectInfo.ObjectId = oCheckListSorted.checklistHeader.CHECKLIST_ID.Value;
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    }
                    oProcessResponse.ObjectInfo.Add(oObjectInfo);

                    if (iBulkOperationId > 0)
                    {
                        dsInput = new DataSet();
                        dsInput = oUtility.GetSchemaBulkOperation();
                        drow = dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].NewRow();
                        drow[enums.PROCESS_LOG.PROCESS_ID] = 1;
                        drow[enums.PROCESS_LOG.BULK_OPERATION_ID] = iBulkOperationId;
                        // PROCESS_COUNT is the number of entries handled so far, for example 3
                        // after the third entry.
                        drow[enums.PROCESS_LOG.PROCESS_COUNT] = (iCount + 1);
                        dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].Rows.Add(drow);
                        oUtility.UpdateBulkOperation(dsInput);
                    }

                }
                // Failures are counted from ResponseProcessStatus. With 4 entries, 4 failures give
                // Failure, 1 failure gives PartialSuccess, and none give Success.
                iSeenItem = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == (int)CEnumerator.ReturnCode.Failure).Count();
                if (iSeenItem > 0)
                {
                    if (iSeenItem == iTotalCount)
                    {
                        iFinalStatus = (int)CEnumerator.ReturnCode.Failure;
                    }
                    else
                    {
                        iFinalStatus = (int)CEnumerator.ResponseStatus.PartialSuccess;
                    }
                }
                else
                {
                    iFinalStatus = (int)CEnumerator.ReturnCode.Success;
                }
                // The final status is written only to the bulk-operation log. The returned
                // response carries the per-entry ObjectInfo list and no overall status.
                if (iBulkOperationId > 0)
                {
                    dsInput = new DataSet();
                    dsInput = oUtility.GetSchemaBulkOperation();
                    drow = dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].NewRow();
                    drow[enums.PROCESS_LOG.PROCESS_ID] = 1;
                    drow[enums.PROCESS_LOG.BULK_OPERATION_ID] = iBulkOperationId;
                    drow[enums.PROCESS_LOG.PROCESS_STATUS] = iFinalStatus;
                    dsInput.Tables[enums.PROCESS_LOG.INPUT_MAIN].Rows.Add(drow);
                    oUtility.UpdateBulkOperation(dsInput);
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded and no status is set here. The remaining log
                // stages are skipped, and whatever response was built so far is returned, which is
                // null if the failure came before it was created.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oWrenchDiag = null;
                oCheckListSorted = null;
            }
            return oProcessResponse;
        }
    }
}
