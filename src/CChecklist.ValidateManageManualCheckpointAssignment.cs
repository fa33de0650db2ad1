/*
 * Checks a list of requested manual-checkpoint changes for a checklist assignment and returns
 * NoError only when every entry passes. For each entry it loads the assignment's header row and
 * rejects it if the row is missing or inactive. It then checks the caller's rights on the owning
 * document or task. Last, it runs the check chosen by the entry's OPERATION_ID: Void needs an
 * existing detail row, ManualCheckpoint must not duplicate a description, and SubCheckpoint must
 * not duplicate one under the same parent. Failures add a module message to the shared baton and
 * end the call at the first bad entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.Checklist;
using System.Linq;
using static Wrench_SQLBank.CSQLManager;
using SQL = Wrench_DataContract.Utilities.SQL;
 
namespace PelvaNix
{
    public partial class CChecklist
    {
        #region "Variables"

        #endregion
        // Revise Manual Checkpoint in Unallocated Assignment 
        public CEnumerator.ReturnCode ValidateManageManualCheckpointAssignment(List<ChecklistTransactionDetail> oChkPointManualAssgn)
        {
            // Starting at FunctionError means every early return below reports failure without
            // setting rc again; only finishing the whole loop reaches the NoError assignment.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FunctionError;
            // The Enter logged here pairs with the Exit in the finally block, which runs on every
            // return path.
            CDiagnostics diag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            DataSet oDataSetH = null;
            string lsSQL = string.Empty;
            List<string> loValue = null, loValue2 = null;
            List<SQL> loSQLData = null;
            // These -1 defaults are always overwritten by int.TryParse, which writes 0 when
            // parsing fails.
            int lnObjItemId = -1;
            int lnObjType = -1;
            int lnStatusFlag = -1;
            int lnParentItemId = -1;

            try
            {
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref this.moBaton);
                // A null list is rejected with message 2. An empty list skips the loop and returns
                // NoError.
                if (oChkPointManualAssgn == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 2));
                    return rc;
                }

                // Entries are checked in list order. The first failing entry returns at once, so
                // later entries are never checked.
                for (int i = 0; i < oChkPointManualAssgn.Count; i++)
                {
                    loValue = new List<string>();
                    loValue.Add(oChkPointManualAssgn[i].CHECKLIST_ASSIGN_ID.Value
.ToString());
                    // Query 28 takes the assignment id as its only positional parameter and must
                    // return the header row read below.
                    lsSQL = CSQLManager.GetSQL(Modules.CHECKLIST_ASSIGNMENT, 28);

                    loSQLData = new List<SQL>();

                    oDataSetH = new DataSet();

                    loSQLData.Add(new SQL()
                    {
                        Parameter = loValue,
                        Query = lsSQL
                    });

                    oDataSetH = oDBManager.GetData(loSQLData);

                    // A missing result, a missing table or zero rows all mean the assignment
                    // header was not found, and message 35 is reported.
                    if (oDataSetH == null || oDataSetH.Tables.Count < 1 || oDataSetH.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 35));
                        return rc;
                    }
                        
                    // int.TryParse leaves 0 when a value does not parse. For example, a DBNull
                    // IS_ACTIVE turns into an empty string, gives 0 and is treated as inactive. An
                    // unparsable OBJECT_TYPE also gives 0 and takes the document branch.
                    int.TryParse(oDataSetH.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out lnObjItemId);
                    int.TryParse(oDataSetH.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out lnObjType);
                    int.TryParse(oDataSetH.Tables[0].Rows[0]["IS_ACTIVE"].ToString(), out lnStatusFlag);
                    //1) Status
                    if (lnStatusFlag == 0)
                    {
                        // An inactive header is reported with the same message 35 as a missing
                        // one.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 35));
                        return rc;
                    }
                        
                    //2) Security Of Project Document or Project Task
                    if (lnObjType == 0)  ////Project Document
                    {
                        // Type 0 needs MAINTAIN_CHECKPOINTS on the document whose id is OBJECT_ID.
                        // Type 1 needs MANAGE_CHECKLIST on the task. Any other type skips the
                        // rights check. A denied check returns FunctionError.
                        CSecurity oSecurity = new CSecurity(ref this.moBaton);
                        bool bMaintainCheckpoint = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, lnObjItemId, CEnumerator.Document.Security.MAINTAIN_CHECKPOINTS, this.moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Allowed;
                        if (!bMaintainCheckpoint)
                            return rc;
                    }
                    else if (lnObjType == 1) //Project Task
                    {
                        CSecurity oSecurity = new CSecurity(ref this.moBaton);
                        bool bManageTask = oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.TASK, lnObjItemId, CEnumerator.Task.Security.MANAGE_CHECKLIST, this.moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Allowed;
                        if (!bManageTask)
                            return rc;
                    }

                    // For Void, at least one CHECKLIST_ASSIGNMENT_DTL row must match the item id.
                    // A count of 0 is reported with message 37.
                    if (oChkPointManualAssgn[i].OPERATION_ID == ((int)CEnumerator.DocCheckpointAssignment.ValidateRevise.Void))
                    {
                        //5) Check Checkpoint Transaction Detail
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGRAL, oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDBManager.GetRowCount("CHECKLIST_ASSIGNMENT_DTL", "CHECKLIST_ITEM_ID", oDataSet) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 37));
                            return rc;
                        }
                    }

                    //3) Check Duplication
                    if (oChkPointManualAssgn[i].OPERATION_ID == ((int)CEnumerator.DocCheckpointAssignment.ValidateRevise.ManualCheckpoint))
                    {
                        // The three values, in this order, fill the positional parameters of query
                        // 26: assignment id, item id, then description. Any row it returns counts
                        // as a duplicate and is reported with message 37.
                        loValue = new List<string>();
                        loValue.Add(oChkPointManualAssgn[i].CHECKLIST_ASSIGN_ID.Value.ToString());
                        loValue.Add(oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString());
                        loValue.Add(oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION);

                        lsSQL = CSQLManager.GetSQL(Modules.CHECKLIST_ASSIGNMENT, 26);

                        loSQLData = new List<SQL>();

                        oDataSetH = new DataSet();

                        loSQLData.Add(new SQL()
                        {
                            Parameter = loValue,
                            Query = lsSQL
                        });

                        oDataSetH = oDBManager.GetData(loSQLData);

                        if (oDataSetH != null && oDataSetH.Tables.Count > 0 && oDataSetH.Tables[0].Rows.Count > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 37));
                            return rc;
                        }
                    }
                    //4) Check Manual Detail Item
                    if (oChkPointManualAssgn[i].OPERATION_ID == ((int)CEnumerator.DocCheckpointAssignment.ValidateRevise.SubCheckpoint)
                        && !string.IsNullOrEmpty(oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION))
                    {
                        // This block is reached only for SubCheckpoint entries with a non-empty
                        // description. With an empty description, the entry passes without a
                        // duplicate check.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGRAL, oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // A result of -1 means no row of the item was found and the change is rejected.
                        if ((int)oDBManager.GetFieldValue<int>("CHECKLIST_ASSIGNMENT_DTL", "PARENT_ITEM_ID", ref lnParentItemId, oDataSet) == -1)
                        {
                            // This rejection uses message 3, unlike the duplicate and Void
                            // failures, which use 37.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 3));
                            return rc;
                        }

                        // lnParentItemId was filled through the ref argument above. It is the
                        // second of the four positional parameters of query 27, so the duplicate
                        // search is narrowed to that parent.
                        loValue = new List<string>();
                        loValue.Add(oChkPointManualAssgn[i].CHECKLIST_ASSIGN_ID.Value.ToString());
                        loValue.Add(lnParentItemId.ToString());
                        loValue.Add(oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString());
                        loValue.Add(oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION);

                        lsSQL = CSQLManager.GetSQL(Modules.CHECKLIST_ASSIGNMENT, 27);

                        loSQLData = new List<SQL>();

                        oDataSetH = new DataSet();

                        loSQLData.Add(new SQL()
                        {
                            Parameter = loValue,
                            Query = lsSQL
                        });

                        oDataSetH = oDBManager.GetData(loSQLData);

                        // A returned row means the description already exists, and message 37 is
                        // reported as in the ManualCheckpoint check.
                        if (oDataSetH != null && oDataSetH.Tables.Count > 0 && oDataSetH.Tables[0].Rows.Count > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 37));
                            return rc;
                        }
                           
                    }
                }
                // Reached only when every entry passed its checks.
                rc = CEnumerator.ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of message 1. rc stays
                // FunctionError, so the caller sees failure.
                loValue = new List<string>(); loValue.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST_ASSIGNMENT, 1, loValue, 1));
            }
            finally
            {
                // This runs on early returns from the loop as well, so Exit is always logged.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                diag = null;
                oDBManager = null;
                oDataSet = null;
                oDataSetH = null;
                loValue = null;
                loValue2 = null;
                loSQLData = null;
            }
            return rc;
        }
    }
}
