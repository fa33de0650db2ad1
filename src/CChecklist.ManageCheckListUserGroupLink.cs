/*
 * Applies a batch of checklist-item to user-group link changes and reads checklists. The
 * user-group method validates the request, then handles records marked Insert and records marked
 * Delete. Inserts are run as one batch. Each delete whose link row exists adds three statements to
 * a second batch. GetCheckLists wraps any filter criteria in an AND clause and fills the
 * GET_CHECKLIST query with it. Both methods catch exceptions and report them through
 * moBaton.Messages rather than rethrowing.
 */
using System;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using System.Linq;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using System.Data;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Returns Success when validation passes and neither batch reports GenericError, even if
        /// the list is empty. Every other outcome returns GenericError with a message added by this
        /// method, the validator or the database layer.
        /// </summary>
        public CEnumerator.ReturnCode ManageCheckListUserGroupLink(ChecklistUserGroup oCheckListUserGroup)
        {
            // Starts as GenericError so every early return reports failure. Only the last step of
            // the try block sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GenericError;
            var loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            List<ChecklistUserGroupHeader> loCheckListInsertedRecords = null;
            List<ChecklistUserGroupHeader> loCheckListDeletedRecords = null;
            List<string> loStringParams = null;
            List<string> loCheckListExecuteSQL = null;
            List<string> loArgs = null;
            string lsSQL = string.Empty;
            DataSet loDSCheckListLink = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                loDBManager = new CDBManager(ref moBaton);
                loCheckListExecuteSQL = new List<string>();

                if (oCheckListUserGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.NULL_EXPRESSION));
                    return eReturnCode;
                }

                // The validator adds its own messages, so a GenericError here stops the call
                // before any SQL is built.
                if (ValidateManageCheckListUserGroupLink(oCheckListUserGroup) == CEnumerator.ReturnCode.GenericError)
                    return eReturnCode;

                if (oCheckListUserGroup!= null && oCheckListUserGroup.checklistUserGroups.Count > 0)
                {
                    // Inserted Records
                    loCheckListInsertedRecords = new List<ChecklistUserGroupHeader>();

                    // Records whose OPERATION_ID is neither Insert nor Delete match neither filter
                    // and are ignored.
                    loCheckListInsertedRecords = oCheckListUserGroup.checklistUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.Insert).ToList();

                    if (loCheckListInsertedRecords != null && loCheckListInsertedRecords.Count > 0)
                    {                       
                        // The batch runs only after this loop. If a CHECKLIST_ITEM_ID or
                        // GROUP_CODE is null, .Value throws and the catch block is reached before
                        // any insert has run.
                        for (var i = 0; i <= loCheckListInsertedRecords.Count - 1; i++)
                        {
                            loStringParams = new List<string>();
                            loStringParams.Add((loCheckListInsertedRecords[i].CHECKLIST_ITEM_ID).Value.ToString());
                            loStringParams.Add((loCheckListInsertedRecords[i].GROUP_CODE).Value.ToString());
                            // The template takes the item id first and the group code second.
                            loCheckListExecuteSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Queries.CREATE_CHECK_LIST_GROUP_LINK, loStringParams));
                        }

                        // Inserts run here, before deletes are looked at, so they have already
                        // been executed if the delete batch fails later.
                        if (loCheckListExecuteSQL != null && loCheckListExecuteSQL.Count > 0)
                            if (loDBManager.ExecuteSQL(loCheckListExecuteSQL) == CEnumerator.ReturnCode.GenericError)
                                return eReturnCode;
                    }

                    // Deleted Records
                    loCheckListDeletedRecords = new List<ChecklistUserGroupHeader>();

                    loCheckListDeletedRecords = oCheckListUserGroup.checklistUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.Delete).ToList();

                    if (loCheckListDeletedRecords != null && loCheckListDeletedRecords.Count > 0)
                    {
                        // A new list keeps the statements already executed for inserts out of the
                        // delete batch.
                        loCheckListExecuteSQL = new List<string>();

                        for (var i = 0; i <= loCheckListDeletedRecords.Count - 1; i++)
                        {
                            loDSCheckListLink = new DataSet();

                            CSQLManager.MakeParm(ref loDSCheckListLink, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.eNumber, (loCheckListDeletedRecords[i].CHECKLIST_ITEM_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref loDSCheckListLink, "GROUP_CODE", CEnumerator.DBManager.DataTypes.eNumber, (loCheckListDeletedRecords[i].GROUP_CODE).Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            // Only pairs that currently exist get statements, so a delete for an
                            // absent pair is skipped without a message.
                            if (loDBManager.GetRowCount("CHECKLIST_USER_GROUP_LINK", "CHECKLIST_ITEM_ID", loDSCheckListLink) > 0)
                            {                               
                                // A new DataSet is needed because this statement carries a third
                                // parameter. INHERITED_FROM_ITEM_ID is set to the record's own
                                // CHECKLIST_ITEM_ID.
                                loDSCheckListLink = new DataSet();

                                CSQLManager.MakeParm(ref loDSCheckListLink, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.eNumber, (loCheckListDeletedRecords[i].CHECKLIST_ITEM_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDSCheckListLink, "GROUP_CODE", CEnumerator.DBManager.DataTypes.eNumber, (loCheckListDeletedRecords[i].GROUP_CODE).Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref loDSCheckListLink, "INHERITED_FROM_ITEM_ID", CEnumerator.DBManager.DataTypes.eNumber, (loCheckListDeletedRecords[i].CHECKLIST_ITEM_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                loCheckListExecuteSQL.Add(CSQLManager.GetSQL("CHECKLIST_USER_GROUP_LINK", loDSCheckListLink));

                                // ALLOW_NOT_SATISFIED and ALLOW_OVER_RIDE share this argument
                                // list, with the item id first and the group code second. For
                                // example, two existing pairs and one absent pair give six
                                // statements.
                                loArgs = new List<string>();
                                loArgs.Add((loCheckListDeletedRecords[i].CHECKLIST_ITEM_ID).Value.ToString());
                                loArgs.Add((loCheckListDeletedRecords[i].GROUP_CODE).Value.ToString());

                                loCheckListExecuteSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Queries.ALLOW_NOT_SATISFIED, loArgs));
                                loCheckListExecuteSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Queries.ALLOW_OVER_RIDE, loArgs));
                             
                            }
                        }

                        // The list holds statements only if at least one pair existed, so an
                        // all-absent delete set runs nothing.
                        if (loCheckListExecuteSQL != null && loCheckListExecuteSQL.Count > 0)
                            if (loDBManager.ExecuteSQL(loCheckListExecuteSQL) == CEnumerator.ReturnCode.GenericError)
                                return eReturnCode;
                    }
                }


                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // The exception text becomes the message parameter, and eReturnCode stays
                // GenericError.
                loStringParams = new List<string>();
                loStringParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.EXCEPTION, loStringParams));
            }
            finally
            {
                // The finally block runs on every path, including early returns, so Enter and Exit
                // diagnostics always pair up.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loCheckListInsertedRecords = null;
                loCheckListDeletedRecords = null;
                loStringParams = null;
                loCheckListExecuteSQL = null;
                lsSQL = String.Empty;
                loDSCheckListLink = null;
            }

            return eReturnCode;
        }
        /// <summary>
        /// Returns null with ProcessStatus -1 for a null request. Otherwise it returns the
        /// DataResponse from GetData, or null if an exception was thrown before GetData returned.
        /// </summary>
        public DataResponse GetCheckLists(DataRequest getCheckListRequest)
        {
            var loDiagnostics = new CDiagnostics(ref moBaton);
            CUtility loUtility = null;
            List<string> loStringParams = null;
            List<string> loArgs = null;
            Dictionary<string, string> loParams = null;
            DataResponse loGetCheckListResposnse = null;
            string lsSQL = string.Empty;
            string lsFilterCondition = string.Empty;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                if (getCheckListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.NULL_EXPRESSION));
                    moBaton.Messages.ProcessStatus = -1;
                    return loGetCheckListResposnse;
                }

                loUtility = new CUtility(ref moBaton);

                // A null or empty criteria list adds no condition, and the query runs unfiltered.
                if (getCheckListRequest.filterCriteria != null && getCheckListRequest.filterCriteria.Count > 0)
                {
                    lsFilterCondition = loUtility.MakeFilterCondition(getCheckListRequest.filterCriteria);
                    // The clause is wrapped so it can be appended to the query's own conditions.
                    // For example, a condition "X = 1" becomes " AND ( X = 1 )". An empty result
                    // from MakeFilterCondition adds nothing.
                    if(lsFilterCondition.Length > 0)
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )"; 
                }

                loParams = new Dictionary<string, string>();
                loArgs = new List<string>();

                // The query always gets exactly one argument, an empty string when there is no
                // filter, so its placeholder is filled either way.
                if (lsFilterCondition.Length > 0)
                    loArgs.Add(lsFilterCondition);
                else
                    loArgs.Add(string.Empty);

                // One query is passed under the key CHECKLIST in the dictionary that GetData
                // receives.
                loParams.Add("CHECKLIST", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Queries.GET_CHECKLIST, loArgs));
                loGetCheckListResposnse = new DataResponse();
                loGetCheckListResposnse = new CDBManager(ref moBaton).GetData(loParams);
                // ProcessStatus is set to Success only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }

            catch (Exception e)
            {
                loStringParams = new List<string>();
                loStringParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.EXCEPTION, loStringParams));
                // A failure sets ProcessStatus to -1 in addition to the message, matching the
                // null-request path.
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loStringParams = null;
                loParams = null;
                loArgs = null;
                loUtility = null;
            }
            return loGetCheckListResposnse;
        }
    }
}
