/*
 * Reserves identifiers for joint measurement sheets, their items or operation logs from a counter
 * table, then builds a server-qualified id. GetNextId picks the counter column, runs a generated
 * SQL statement outside a transaction and reads back the counter. It then prefixes the counter
 * with the native server id and a "0". Every failure raises a NucleusException, and the
 * diagnostics start and end marks bracket the whole process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        /// <summary>
        /// Shared context passed by reference to the diagnostics and database manager created in
        /// each call.
        /// </summary>
        private CBaton moBaton;
        public CJointMeasurementSheet(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
        
        public int GetNextId(CEnumerator.JointMeasurementSheet.Identifiers eIdentifiers,
            int iIdentifierCount = 1)
        {
            CDiagnostics loDiagnostics;

            DataTable loResultTable;
            List<string> loClientFilterWhereFields;
            string lsSQL;

            string lsFieldName;
            string lsTableName;
            string lsIncrementColumn;
            int liNextId;
            int liServerId = -1;
            int liValue;

            loDiagnostics = new CDiagnostics(ref moBaton);

            lsSQL = string.Empty;
            lsTableName = string.Empty;
            lsIncrementColumn = string.Empty;
            lsFieldName = string.Empty;
            liNextId = -1;
            liServerId = -1;
            liValue = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS_START);

                CDBManager loDBManager = new CDBManager(ref moBaton);

                // A zero or negative count is treated as a request for one id.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // Any enum value other than the three handled leaves the field name empty.
                lsTableName = "COUNTERS_JMS";
                if (eIdentifiers == CEnumerator.JointMeasurementSheet.Identifiers.JOINT_MEASUREMENT_SHEET_ID)
                {
                    lsFieldName = "NEXT_JMS_ID";
                }
                else if (eIdentifiers == CEnumerator.JointMeasurementSheet.Identifiers.JOINT_MEASUREMENT_SHEET_ITEM_ID)
                {
                    lsFieldName = "NEXT_JMS_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.JointMeasurementSheet.Identifiers.OPERATION_LOG_ID)
                {
                    lsFieldName = "NEXT_OPERATION_LOG_ID";
                }

                // The order table, field, count is the order the values are handed to SQL template
                // 1035.
                loClientFilterWhereFields = new List<string>();
                loClientFilterWhereFields.Add(lsTableName);
                loClientFilterWhereFields.Add(lsFieldName);
                loClientFilterWhereFields.Add(iIdentifierCount.ToString());

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.JS, 1035, loClientFilterWhereFields);
                loResultTable = new DataTable();

                // The statement runs outside a transaction; a non-success return code becomes
                // message 26.
                if (loDBManager.SQLOutOfTrans(lsSQL, ref loResultTable) != CEnumerator.ReturnCode.SUCCEED)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.JS, 26).Message);
                }

                if (loResultTable == null || loResultTable.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.JS,
                        32 /*value not exists */).Message);
                }

                // A non-numeric cell leaves 0 here. Subtracting the count turns a returned 130
                // with count 5 into 125.
                int.TryParse(loResultTable.Rows[0][0].ToString(), out liNextId);
                liNextId -= iIdentifierCount;

                // The server id must be read successfully and be positive.
                if (loDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref liServerId) == CEnumerator.ReturnCode.FAIL ||
                    liServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.JS,
                        41 /*server id cannot be find */).Message);
                }

                // The id is joined as text: server 3 and counter 125 give "30125". An int overflow
                // or a negative counter makes the parse fail, leaving 0, which raises message 200.
                int.TryParse(liServerId + "0" + liNextId, out liValue);
                if (liValue < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.JS,
                        200).Message);
                }
            }
            finally
            {
                // The end mark is logged on success and on exception alike; exceptions still reach
                // the caller.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS_END);
                loDiagnostics = null;

                loResultTable = null;
                loClientFilterWhereFields = null;
            }

            return liValue;
        }
    }
}
