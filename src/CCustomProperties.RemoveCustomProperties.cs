/*
 * Deletes the custom properties of one object, named by OBJECT_ID, OBJECT_TYPE and an optional
 * OBJECT_REV_NO in the first row of INPUT_MAIN. The method checks that input and runs
 * ValidateDataRemoveCustomProperties. It then resolves the detail and log table names for the type
 * with GetCustomObjectTableName, builds four statements from CSQLManager templates, and passes
 * them as one list to CDBManager.ExecuteSQL. Failures add a message to the shared moBaton and
 * return Failed.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;

namespace PelvaNix
{
    /// <summary>
    /// This is the class that contains the methods to handle custom properties.
    /// </summary>
    public partial class CCustomProperties
    {

        /// <summary>
        /// This method deletes the custom properties for the specified object included in the input dataset.
        /// </summary>
        /// <param name="oDsInput">
        /// This is an input parameter containing the dataset that holds data for deleting custom properties.
        /// </param>
        /// <returns>
        /// A CEnumerator.ReturnCode enumerator value indicating whether the deletion of custom properties succeeded or failed.
        /// </returns>
        public CEnumerator.ReturnCode RemoveCustomProperties(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;
            CDBManager oDBMgr;
            List<string> oParam = null;
            List<string> lstParam = null;
            List<string> lstSQL = null;

            // int.TryParse writes 0 when parsing fails, so an unparseable OBJECT_TYPE or
            // OBJECT_REV_NO reaches the SQL as 0, not as these -1 values.
            int intObjId = -1;
            int intObjType = -1;
            int intObjRevNo = -1;
            string strCustomObjTableNameLog = string.Empty;
            string strCustomObjTableName = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeEntry);
                // Only OBJECT_ID must parse here. A DBNull value becomes an empty string and fails
                // the parse, while a missing OBJECT_ID column makes the row indexer throw, which
                // goes to the catch block instead.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out intObjId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JSON, null, CEnumerator.ReturnCode.Failed, null);
                    return enReturn;
                }

                oDBMgr = new CDBManager(ref moBaton);

                // Validation runs before any SQL is built, so rejected input never reaches the
                // database.
                if (ValidateDataRemoveCustomProperties(oDsInput) != CEnumerator.ReturnCode.Succeeded)
                    return enReturn;

                // The parse result is ignored, so a bad type continues as 0 and also picks the
                // table names below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out intObjType);

                // Get the custom object table name for details
                strCustomObjTableName = GetCustomObjectTableName(intObjType, false);
                // Get the custom object table name log
                strCustomObjTableNameLog = GetCustomObjectTableName(intObjType, true);

                lstSQL = new List<string>();

                // A non-blank revision selects templates 2007 to 2010, which take the revision as
                // an extra parameter; blank, whitespace or DBNull values fall to 2003 to 2006. For
                // example, type 5, id 42 and revision "3" give the parameters 5, 42, 3 and the
                // detail table name for the first statement.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString().Trim().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString(), out intObjRevNo);
                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(intObjRevNo.ToString());
                    lstParam.Add(strCustomObjTableName);
                    // The first two statements take a table name as their last parameter, detail
                    // then log, while the last two take only the object keys.
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2007, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(intObjRevNo.ToString());
                    lstParam.Add(strCustomObjTableNameLog);
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2008, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(intObjRevNo.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2009, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(intObjRevNo.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2010, lstParam));
                }
                else
                {
                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(strCustomObjTableName);
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2003, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstParam.Add(strCustomObjTableNameLog);
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2004, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2005, lstParam));

                    lstParam = new List<string>();
                    lstParam.Add(intObjType.ToString());
                    lstParam.Add(intObjId.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2006, lstParam));
                }

                // The four statements are sent in a single call in the order they were added. A
                // failure adds a generic utility message rather than any database error text.
                if (oDBMgr.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Succeeded)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JSON, null, CEnumerator.ReturnCode.Failed, null);
                    return enReturn;
                }

                // Succeeded is set only here, so every earlier return keeps the Failed value set
                // at the start.
                enReturn = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception ex)
            {
                enReturn = CEnumerator.ReturnCode.Failed;
                oParam = new List<string>();
                oParam.Add(ex.Message);
                // The exception message is the only parameter of message 1, so the caller receives
                // the text through moBaton rather than as a thrown exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JSON, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // This runs on every path, including the early returns, so each CodeEntry
                // diagnosis is paired with a CodeExit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeExit);
                oDiagnostics = null;
                oDBMgr = null;
                lstParam = null;
                oParam = null;
                lstSQL = null;
            }
            return enReturn;
        }
    }
}
