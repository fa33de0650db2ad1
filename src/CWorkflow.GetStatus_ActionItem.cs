/*
 * Reads the stored status of a minutes-of-meeting record, or of one of its action items, by id and
 * returns it as the matching enum. Each method brackets its work with a diagnostics start and end
 * call. It then builds a one-parameter equality filter in a DataSet, asks the database manager for
 * a single STATUS field, and casts the integer it gets back. An invalid id, a failed lookup or an
 * unchanged sentinel value ends in a NucleusException instead of a returned status. The file also
 * adds a two-value progress enum to the partial CWorkflow class.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Contain all the worklowo operation for a project object and its child
    /// * Task Rule Setting
    /// * Assign task to user.
    /// </summary>
    public partial class CWorkflow
    {
        /// <summary>
        /// The values 0 and 1 are set explicitly, so code that stores or compares them as integers
        /// keeps working if the members are reordered.
        /// </summary>
        public enum Task_Rule_Progress
        {
            Create = 0
            ,
            Update = 1
        }
    }

    /// <summary>
    /// Holds the baton passed in at construction and hands it by ref to every diagnostics and
    /// database helper it creates.
    /// </summary>
    internal class CMinutesOfMeeting
    {
        private CBaton moBaton;

        public CMinutesOfMeeting(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        }

        #region "Status management"

        /// <summary>
        /// Looks up STATUS in MOM_DETAILS for the row whose ITEM_ID equals the given id. For
        /// example, id 42 with a stored 1 returns the status member whose value is 1, while an id
        /// of 0 or less throws before any database call.
        /// </summary>
        public CEnumerator.ActionItem.Status GetStatus_ActionItem(int iActionItemId)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            CDBManager loDBMan = new CDBManager(ref this.moBaton);
            // Every path that returns overwrites this starting value, because each branch that
            // does not succeed throws.
            CEnumerator.ActionItem.Status lenumRetVal = CEnumerator.ActionItem.Status.Not_executed;

            DataSet loDataSet = null;
            // -1 is the sentinel: if GetFieldValue reports success but leaves the value at -1, the
            // record is treated as having no usable status.
            int liRetVal = -1;
            // The try has no catch, so exceptions reach the caller, and the finally block still
            // records the end diagnosis on every path.
            try
            {
                //=========================================
                // 1)  RECORD OPERATION TIME
                //=========================================
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                //=========================================
                // 2)  VALIDATE & SETUP
                //=========================================
                if (iActionItemId > 0)
                {
                    loDataSet = new DataSet();
                    // The id is passed as text with an Int type tag and an equality operator,
                    // which forms the filter for the field lookup.
                    CSQLManager.MakeParm(ref loDataSet, "ITEM_ID", CEnumerator.DBManager.DataTypes.Int, iActionItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);

                    if (loDBMan.GetFieldValue("MOM_DETAILS", "STATUS", ref liRetVal, loDataSet) == CEnumerator.ReturnCode.Success)
                    {
                        if (liRetVal != -1)
                        {
                            lenumRetVal = (CEnumerator.ActionItem.Status)liRetVal;
                        }
                        else
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 11));
                        }
                    }
                    else
                    {
                        // A lookup that does not return Success uses message 15 here, while
                        // GetStatus_MOM uses message 3 for the same case.
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 15));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }
            }
            finally
            {
                //=========================================
                // 4) WRAP UP
                //=========================================
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loDataSet = null;
                loDBMan = null;
                loDiag = null;
            }

            return lenumRetVal;
        }

        /// <summary>
        /// Follows the same flow as GetStatus_ActionItem, but reads MOM_MASTER keyed by MOM_ID and
        /// returns the meeting-level status enum.
        /// </summary>
        public CEnumerator.MinutesOfMeeting.Status GetStatus_MOM(int iMOMId)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            CDBManager loDBMan = new CDBManager(ref this.moBaton);
            CEnumerator.MinutesOfMeeting.Status lenumRetVal = CEnumerator.MinutesOfMeeting.Status.Not_executed;
            DataSet loDataSet = null;
            List<string> loArgs = null;
            int liRetVal = -1;
            try
            {
                //=========================================
                // 1)  RECORD OPERATION TIME
                //=========================================
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                //=========================================
                // 2)  VALIDATE & SETUP
                //=========================================
                if (iMOMId > 0)
                {
                    loDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loDataSet, "MOM_ID", CEnumerator.DBManager.DataTypes.Int, iMOMId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    // As in the action item lookup, liRetVal is passed by ref and is only cast
                    // when the call returns Success and the value has moved off -1.
                    if (loDBMan.GetFieldValue("MOM_MASTER", "STATUS", ref liRetVal, loDataSet) == CEnumerator.ReturnCode.Success)
                    {
                        if (liRetVal != -1)
                        {
                            lenumRetVal = (CEnumerator.MinutesOfMeeting.Status)liRetVal;
                        }
                        else
                        {
                            // Message 11 is filled with "MOM" as its argument here, while the
                            // action item version calls it with no arguments.
                            loArgs = new List<string> { "MOM" };
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 11, loArgs));
                        }
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }
            }
            finally
            {
                //=========================================
                // 4) WRAP UP
                //=========================================
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loDataSet = null;
                loDBMan = null;
                loDiag = null;
                loArgs = null;
            }
            return lenumRetVal;
        }

        #endregion
    }
}
