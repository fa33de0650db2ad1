using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region StartRelatedItemWorkFlow

        /// <summary>
        /// Starts the workflow of a task that has no workflow team of its own with the team of the item it sits
        /// under (its parent in the task directory, GetMyDirParentID), through StartWorkFlow, which gives the task
        /// that team and runs the workflow.
        /// </summary>
        /// <param name="iTaskId">Task without a workflow team.</param>
        /// <param name="bNew">Set when the parent's team was taken but the workflow did not start.</param>
        /// <returns>
        /// NoRecords when the workflow started (nothing to report); Warning when no workflow started (bNew tells
        /// whether the parent had a team); Error when the task or its parent could not be read.
        /// </returns>
        private CEnumerator.ReturnCode StartRelatedItemWorkFlow(int iTaskId, ref bool bNew)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
            DataSet oDsParent = null;
            DataSet oDsParm = null;
            DataSet oDsStart = null;
            DataRow oRow = null;
            List<string> oParameters = null;
            int iParentId = -1;
            int iParentTeamId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                bNew = false;
                oDBManager = new CDBManager(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(iTaskId.ToString());
                oDsParent = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Task.SQLCodes.GetMyDirParentID, oParameters), false);
                if (oDsParent == null || oDsParent.Tables.Count < 1 || oDsParent.Tables[0].Rows.Count < 1 ||
                    !int.TryParse(oDsParent.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentId) || iParentId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return eReturnCode;
                }

                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iParentId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "WF_TEAM_ID", ref iParentTeamId, oDsParm) != CEnumerator.ReturnCode.Success || iParentTeamId < 1)
                {
                    // The parent has no team either: no workflow to start.
                    eReturnCode = CEnumerator.ReturnCode.Warning;
                    return eReturnCode;
                }

                bNew = true;
                oDsStart = GetSchemaStartWorkFlow();
                if (oDsStart == null || !oDsStart.Tables.Contains("INPUT_MAIN"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Warning;
                    return eReturnCode;
                }
                oRow = oDsStart.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["OBJECT_ID"] = iTaskId;
                oRow["WF_ID"] = iParentTeamId;
                oDsStart.Tables["INPUT_MAIN"].Rows.Add(oRow);
                oDsStart.AcceptChanges();

                eReturnCode = StartWorkFlow(oDsStart) == CEnumerator.ReturnCode.DV_SUCCESS ? CEnumerator.ReturnCode.NoRecords : CEnumerator.ReturnCode.Warning;
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, oParameters));
                eReturnCode = CEnumerator.ReturnCode.Error;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDsParent = null;
                oDsParm = null;
                oDsStart = null;
                oParameters = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
