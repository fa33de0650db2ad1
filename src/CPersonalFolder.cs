/*
 * Reserves a block of ids for a personal-folder entity from a SQL counters table and builds a
 * server-prefixed id from the lowest one. GetNextId runs a stored SQL template outside a
 * transaction to advance the chosen counter by the requested count. It then steps back to the
 * first reserved id and prepends the native server id from SYS_CONFIG, with a 0 between them. A
 * failed step throws a NucleusException carrying a module message. The baton given to the
 * constructor is handed by reference to the diagnostics and database helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Shared context for the helpers; the parameterless constructor leaves it unset.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;

        /// <summary>
        /// Simple constructor
        /// </summary>
        public CPersonalFolder()
        {
        }

        /// <summary>
        /// Pass an existing Baton constructor
        /// </summary>
        /// <param name="roBaton">CBaton instance</param>
        public CPersonalFolder(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Get's the next ID from the DB for this entity.
        /// </summary>
        /// <param name="eIdentifiers">The entity to get the next id for. These all live in one table of counters in SQL.</param>
        /// <param name="iIdentifierCount">If more than one is being dumped.</param>
        /// <returns>integer of the id (lowest) for the entity allocated. ids are then reserved from that point.</returns>
        public int GetNextId(CEnumerator.PersonalFolder.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            string sSQL = string.Empty;
            DataTable oResults = new DataTable();
            string sTable = string.Empty;
            string sField = string.Empty;
            List<string> lsVariableList = null;
            int iNextId = -1;
            int iServerId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A zero or negative count is treated as a request for a single id.
                if (iIdentifierCount <= 0) { iIdentifierCount = 1; }

                //--Get Next Id From Counters
                sTable = "COUNTERS_PERSONAL_FOLDER";

                if (eIdentifiers == CEnumerator.PersonalFolder.Identifiers.NextFolderId)
                { sField = "NEXT_FOLDER_ID"; }
                else if (eIdentifiers == CEnumerator.PersonalFolder.Identifiers.NextOperationLogId)
                { sField = "NEXT_OPERATION_LOG_ID"; }
                else if (eIdentifiers == CEnumerator.PersonalFolder.Identifiers.NextPFCriteriaId)
                { sField = "NEXT_PF_CRITERIA_ID"; }

                lsVariableList = new List<string>();
                lsVariableList.Add(sTable);
                lsVariableList.Add(sField);
                lsVariableList.Add(iIdentifierCount.ToString());

                // Template 1035 is filled with the table, the column and the count, in that order.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1035, lsVariableList);

                oResults = new DataTable();
                if (oDBManager.SQLOutOfTrans(sSQL, ref oResults) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 26, null, 1));
                }
                else if (oResults == null || oResults.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 32, null, 1));
                }
                else
                {
                    // If the value does not parse, iNextId becomes 0, and the subtraction below
                    // then goes negative.
                    int.TryParse(oResults.Rows[0][0].ToString(), out iNextId);
                    // The returned counter sits past the reserved block, so subtracting the count
                    // gives its lowest id; for example, 105 with a count of 5 gives 100.
                    iNextId = iNextId - iIdentifierCount;

                    //--Get Server Id
                    if (oDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerId, null) == CEnumerator.ReturnCode.NoRecordsFound || iServerId <= 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 41, null, 1));
                    }
                    else
                    {
                        { int.TryParse(string.Concat(iServerId, 0, iNextId), out iNextId); }
                    }

                    if (iNextId < 1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 200, null, 1));
                    }
                }

                return iNextId;
            }
            finally
            {
                // Runs even when an exception is thrown, so the exit is always logged.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oResults = null;
                lsVariableList = null;
            }
        }
    }
}
