/*
 * Validates a manual checklist assignment transaction before it is applied, returning SUCCESSFUL
 * only when every check passes and ERROR otherwise. The target object comes either from the stored
 * assignment row, when a positive assignment id is given, or from the transaction's own OBJECT_ID
 * and OBJECT_TYPE. The caller's SetChecklist right is then checked on that document or task.
 * Remove operations are refused for assignments whose ASSIGN_TYPE is 0, and set operations require
 * the checklist id to exist in CHECKLIST_MASTER. Most failures add a message to moBaton.Messages,
 * and any exception is reported as message 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CChecklist
    {

        private CEnumerator.ReturnCode ValidateManageManualChecklistAssignment(ChecklistTransactionHeader oChkLstManualAssgn)
        {
            // Starts as ERROR so that an exception caught below still makes the method return
            // ERROR; only the assignment after all checks have passed sets SUCCESSFUL.
            CEnumerator.ReturnCode taskResult = CEnumerator.ReturnCode.ERROR;
            CDiagnostics cDiag = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            System.Data.DataSet dsParms = null;
            System.Data.DataSet dsRes = null;
            string strSQL = string.Empty;
            List<string> errorList = null;
            List<string> infoList = null;
            List<SQL> sqlList = null;
            int iObjId = -1;
            int iObjType = -1;
            Byte bAssignType = 0;
            try
            {
                //Wrench Diagnostic Start
                cDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                dbManager = new CDBManager(ref this.moBaton);

                // A null transaction is reported as message 2. Returning inside the try still runs
                // the finally block, so the END diagnostic is logged on this path too.
                if (oChkLstManualAssgn == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null));
                    return CEnumerator.ReturnCode.ERROR;
                }

                //If CheckListAssignID is valid get the objectid and objecttype from db
                if (oChkLstManualAssgn.CHECKLIST_ASSIGN_ID != null && oChkLstManualAssgn.CHECKLIST_ASSIGN_ID.Value > 0)
                {
                    // The assignment id is the only parameter for GET_ASSIGNED_CHECKLIST. An empty
                    // result means the assignment is not found, which is reported as message 35.
                    infoList = new List<string>();
                    infoList.Add(oChkLstManualAssgn.CHECKLIST_ASSIGN_ID.Value.ToString());
                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (Int32)CEnumerator.Checklist.SQL.GET_ASSIGNED_CHECKLIST);
                    sqlList = new List<SQL>();
                    dsRes = new DataSet();
                    sqlList.Add(new SQL() { Query = strSQL, Parameter = infoList });
                    dsRes = dbManager.GetData(sqlList);
                    if (dsRes == null || dsRes.Tables.Count < 1 || dsRes.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 35, null));
                        return CEnumerator.ReturnCode.ERROR;
                    }
                    // Only the first returned row is read. If a column value does not parse,
                    // TryParse sets the variable to 0.
                    int.TryParse(dsRes.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjId);
                    int.TryParse(dsRes.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjType);
                }
                else
                {
                    // Without a positive assignment id, the transaction itself must carry
                    // OBJECT_ID and OBJECT_TYPE. A null value throws here and is reported as
                    // message 1 by the catch block.
                    iObjId = oChkLstManualAssgn.OBJECT_ID.Value;
                    iObjType = oChkLstManualAssgn.OBJECT_TYPE.Value;
                }
                //Check access rights for the person on doc/task object
                if (iObjType == 0)
                {
                    // OBJECT_TYPE 0 is checked against the document SetChecklist right for the
                    // login name. A denial returns ERROR without adding a message here.
                    if (new CSecurity(ref moBaton).CheckSecurity((CEnumerator.Objects)CEnumerator.Objects.DOCUMENT, iObjId, (CEnumerator.Document.Security)CEnumerator.Document.Security.SetChecklist, moBaton.msLoginName)
                        != CEnumerator.SecurityAccess.GRANTED)
                    {
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }
                // A task's assignment is OBJECT_TYPE 1, as CChecklist.ValidateManageManualCheckpointAssignment reads this column ("Project Task") and CChecklist.ManageManualChecklistAssignment writes it.
                else if (iObjType == (Int32)CEnumerator.CMObjectType.Task)
                {
                    if (new CSecurity(ref moBaton).CheckSecurity
                        ((CEnumerator.Objects)CEnumerator.Objects.TASK, iObjId, (CEnumerator.Task.Security)CEnumerator.Task.Security.SetChecklist, moBaton.msLoginName)
                        != CEnumerator.SecurityAccess.GRANTED)
                    {
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }

                //If its remove operation, check that the assignment is not an automatic one.
                if (oChkLstManualAssgn.OPERATION_ID == (Int32)CEnumerator.Checklist.ChecklistTransactionType.REMOVE)
                {
                    // REMOVE looks up ASSIGN_TYPE for the row matching CHECKLIST_ASSIGN_ID. A
                    // failed lookup gives message 3, and a value of 0 is refused with message 47.
                    // A null assignment id throws and is handled by the catch block.
                    dsParms = new DataSet();
                    CSQLManager.MakeParm(ref dsParms, "CHECKLIST_ASSIGN_ID", CEnumerator.DBManager.DataTypes.INT32, oChkLstManualAssgn.CHECKLIST_ASSIGN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQ_DB_OPERATOR);
                    if (dbManager.GetFieldValue("CHECKLIST_ASSIGNMENT_HDR", "ASSIGN_TYPE", ref bAssignType, dsParms) != CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 3, null));
                        return CEnumerator.ReturnCode.ERROR;
                    }
                    if (System.Convert.ToInt32(bAssignType) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 47, null));
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }

                //If its set operation, check if the check list type is valid value
                if (oChkLstManualAssgn.OPERATION_ID == (Int32)CEnumerator.Checklist.ChecklistTransactionType.SET)
                {
                    // SET needs at least one CHECKLIST_MASTER row with this CHECKLIST_ID, or
                    // message 14 is added. A null CHECKLIST_ID throws and is reported through the
                    // catch block.
                    dsParms = new DataSet();
                    CSQLManager.MakeParm(ref dsParms, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.INT32, oChkLstManualAssgn.CHECKLIST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQ_DB_OPERATOR);
                    if (dbManager.GetRowCount("CHECKLIST_MASTER", "CHECKLIST_ID", dsParms) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 14, null));
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }
                taskResult = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single argument of message 1, and taskResult
                // stays ERROR.
                errorList = new List<string>();
                errorList.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, errorList));
            }
            finally
            {
                //Wrench Diagnostic End
                cDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                // These locals are cleared after the END diagnostic on every exit path, including
                // the early returns inside the try block.
                cDiag = null;
                dbManager = null;
                dsParms = null;
                dsRes = null;
                strSQL = string.Empty;
                errorList = null;
                infoList = null;
                sqlList = null;
            }
            return taskResult;
        }
    }
}
