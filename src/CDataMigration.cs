using System;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Checks on documents brought in by data migration (their physical-file tasks).
    /// </summary>
    public class CDataMigration
    {
        #region Private Members

        CBaton moBaton;

        #endregion

        #region Constructor

        public CDataMigration(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Whether the physical-file task of a document already holds the current user in the transmittal
        /// queue (a TRANS_QUEUE row of the task for this login): 1 when it does, 0 when not, -1 on a bad id or failure.
        /// </summary>
        /// <param name="iDocId">The document whose physical-file task it is.</param>
        /// <param name="iTaskId">The task.</param>
        public int IsPhysicalFileTaskUserExists(int iDocId, int iTaskId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsWhere = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iDocId < 1 || iTaskId < 1)
                {
                    return -1;
                }
                CSQLManager.MakeParm(ref oDsWhere, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString());
                CSQLManager.MakeParm(ref oDsWhere, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String,
                                     CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WRENCH));
                CSQLManager.MakeParm(ref oDsWhere, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                return new CDBManager(ref moBaton).GetRowCount(CEnumerator.Transmittal.TransmitTable.TRANS_QUEUE.ToString(), "QUEUE_ID", oDsWhere) > 0 ? 1 : 0;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                return -1;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }

        #endregion
    }
}
