using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Custom fields

        /// <summary>
        /// Merges the custom fields of a message (such as ACTION, STAGE APPROVAL TYPE, WF OPERATION) into
        /// its field values: each query is run and every column of its first row is set under the column
        /// name with its underscores read as spaces (STAGE_APPROVAL_TYPE gives "STAGE APPROVAL TYPE").
        /// A later query overwrites the fields of an earlier one.
        /// </summary>
        /// <param name="roFieldValues">Field values of the message (made when null).</param>
        /// <param name="oSQLs">Queries giving the custom fields.</param>
        /// <returns>Success when every query ran.</returns>
        public CEnumerator.ReturnCode SetCustomFields(ref Dictionary<string, string> roFieldValues, List<string> oSQLs)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsFields = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (roFieldValues == null)
                {
                    roFieldValues = new Dictionary<string, string>();
                }
                if (oSQLs == null || oSQLs.Count == 0)
                {
                    return CEnumerator.ReturnCode.Success;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDsFields = oDBManager.GetData(oSQLs, false);
                if (oDsFields == null || oDsFields.Tables.Count < oSQLs.Count)
                {
                    return eReturnCode;
                }

                foreach (DataTable oTable in oDsFields.Tables)
                {
                    if (oTable.Rows.Count == 0)
                    {
                        continue;
                    }
                    foreach (DataColumn oColumn in oTable.Columns)
                    {
                        roFieldValues[oColumn.ColumnName.Replace('_', ' ')] = oTable.Rows[0][oColumn] == DBNull.Value ? string.Empty : oTable.Rows[0][oColumn].ToString();
                    }
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oDsFields = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
