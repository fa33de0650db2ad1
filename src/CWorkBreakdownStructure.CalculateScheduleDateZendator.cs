/*
 * Decides whether a WBS task is in manual planning mode and provides a manual schedule-date entry
 * point, both reporting through the shared moBaton. CheckManualPlanningMode reads PLANNING_MODE
 * from WBS_DETAILS for the task; a value of 1 means manual, otherwise it runs WBS query 238 for
 * the task and treats a count above zero as manual. Each method brackets its work with start and
 * end diagnosis calls on moBaton. CheckManualPlanningMode rethrows failures to its caller, while
 * CalculateScheduleDateZendator catches them, records a message and returns Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        private bool CheckManualPlanningMode(int iTaskId)
        {
            // Stays false when the mode is not 1 and the count query returns no rows, zero or an
            // unparseable value.
            bool isManualPlanningMode = false;
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDs = null;
            DataSet oDSCount = null;
            List<String> laz = null;
            // Holds first the PLANNING_MODE value and later the parsed CNT; -1 matches neither the
            // value 1 nor a positive count.
            int icount = -1;

            try
            {
                diag.WrenchDiagnosis();

                oDs = new DataSet();
                // Builds the single TASK_ID = iTaskId filter that GetFieldValue applies to
                // WBS_DETAILS.
                CSQLManager.MakeParm(ref oDs, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                oDBManager = new CDBManager(ref moBaton);
                // A Failure return becomes a NucleusException carrying WBS message 515, which the
                // catch passes on to the caller.
                if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "PLANNING_MODE", ref icount, oDs) == CEnumerator.ReturnCode.Failure)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515));
                }

                if (icount == 1)
                {
                    isManualPlanningMode = true;
                }
                else
                {
                    
                    laz = new List<String>();
                    laz.Add(iTaskId.ToString());

                    //Check if it has predecessors...
                    oDSCount = new DataSet();
                    oDSCount = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 238, laz), false);

                    if ((oDSCount != null) && (oDSCount.Tables.Count > 0) && (oDSCount.Tables[0].Rows.Count > 0))
                    {
                        // If CNT cannot be parsed, TryParse sets icount to 0, so the task is
                        // treated as not manual.
                        int.TryParse(oDSCount.Tables[0].Rows[0]["CNT"].ToString(), out icount);
                        if (icount > 0)
                        {
                            isManualPlanningMode = true;
                        }
                    }

                }


            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; the finally block still ends the
                // diagnosis first.
                throw;
            }
            finally
            {
                // Closes the diagnosis opened at the start, whether the method returns or throws.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                diag = null;
                oDBManager = null;
                laz = null;
                oDs = null;
                oDSCount = null;
            }
            return isManualPlanningMode;
        }

        public CEnumerator.ReturnCode CalculateScheduleDateZendator(int iTaskId, int iPreTaskId, int iDuration, string sStartDate, string sFinishDate, ref DataSet oDsInput, bool bManualInput = false)
        {
            CDiagnostics diag = new CDiagnostics(ref moBaton);

            // Becomes Success only after the whole try body finishes, so any exception leaves the
            // result as Failure.
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> laz = null;

            DataTable oDtModel = new DataTable();

            string sValue = string.Empty;
            DateTime dPlannedStartDate = DateTime.MinValue;
            DateTime dPlannedEndDate = DateTime.MinValue;
            DataSet oDsTmp = new DataSet();

            DataRow[] dr = null;
            string sOldValue = string.Empty;

            try
            {
                diag.WrenchDiagnosis();

                // Only with bManualInput set is oDsInput examined; DataSet.Clone copies its schema
                // without any rows.
                if (bManualInput)
                {
                    //Clone the data table structure for later use
                    oDsTmp = oDsInput.Clone();

                    //Case 1 dates are given
                    if(sStartDate.Trim().Length > 0 && sFinishDate.Trim().Length > 0)
                    {
                        // The filter is built by concatenating the integer id and may match one
                        // row or several for the same task.
                        dr = oDsInput.Tables[0].Select("TASK_ID = " + iTaskId);
                        if(dr != null && dr.Length > 0)
                        {
                            if(dr.Length == 1)
                            {
                                if(dr[0]["TYPE"].ToString().ToUpper() == "FS")
                                {
                                }
                            }
                            else
                            {
                                for(int i = 0; i < dr.Length; i++)
                                {
                                    
                                }
                            }
                        }
                    }
                    else if ((sStartDate.Trim().Length <= 0) && (sFinishDate.Trim().Length <= 0))
                    {

                    }
                }

                enumReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                laz = new List<string>();
                laz.Add(ex.Message);
                // Wraps the exception text in WBS message 1 and adds it to moBaton.Messages as an
                // Exception-type message instead of rethrowing.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, laz, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Exception);
            }
            finally
            {
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                diag = null;
                laz = null;
            }
            return enumReturnCode;
        }
    }
}
