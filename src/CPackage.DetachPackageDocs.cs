/*
 * Detaches a set of documents from one package. The input DataSet is checked, then validated by
 * ValidateDetachPackageDocs, and the package ID is read from the first INPUT_MAIN row. For each
 * INPUT_PACKAGE_DOC_REMOVE row, two bank SQL statements are built, and the whole list is sent in
 * one ExecuteSQL call. Failures add messages to moBaton.Messages and return FAIL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace PelvaNix
{
    public partial class CPackage
    {
        /// <summary>
        /// Function to Detach a Set of Package Documents
        /// </summary>
        /// <param name="oDsInput">	<br />Main Information Table:			INPUT_MAIN
		///  <br />Package Documents to Remove:		INPUT_PACKAGE_DOC_REMOVE
        /// </param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        public Wrench_Shared.CEnumerator.ReturnCode DetachPackageDocs(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode enmReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAIL;
            DataSet oDs = new DataSet();
            List<string> sMsgParam = null;
            List<string> listSql = null;
            List<string> sParams;
            int iPackageID = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                // Only INPUT_MAIN is checked by name here; the table count must be at least two.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WCSHARED, 2, null, 1));
                    return enmReturnCode;
                }
                if (ValidateDetachPackageDocs(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.FAIL)
                {
                    return enmReturnCode;
                }
                // Only the first INPUT_MAIN row is used; an unparsable PACKAGE_ID leaves
                // iPackageID at 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out iPackageID);
                listSql = new List<string>();
                for (int i = 0; i < oDsInput.Tables["INPUT_PACKAGE_DOC_REMOVE"].Rows.Count; i++)
                {
                    long lDocID = 0;
                    // An empty or non-numeric IDOC_ID parses to 0, and that 0 still goes into both
                    // statements.
                    Int64.TryParse(oDsInput.Tables["INPUT_PACKAGE_DOC_REMOVE"].Rows[i]["IDOC_ID"].ToString(), out lDocID);
                    // Report Docs Data
                    sParams = new List<string>();
                    sParams.Add(iPackageID.ToString());
                    sParams.Add(lDocID.ToString());
                    // Statement 2011 is added before 2010 for each document, so three documents
                    // yield six statements in pairs.
                    listSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WCBIZLOGIC, 2011, sParams));
                    // LODS Data
                    sParams = new List<string>();
                    sParams.Add(iPackageID.ToString());
                    sParams.Add(lDocID.ToString());
                    listSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WCBIZLOGIC, 2010, sParams));
                }
                Wrench_Utilities.CDBManager odb = new Wrench_Utilities.CDBManager(ref moBaton);
                // Nothing is run until every statement is built, so a parse or lookup exception
                // stops the method before any SQL executes.
                if (odb.ExecuteSQL(listSql) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return enmReturnCode;
                }
                // SUCCESS is set only after every guard passes and ExecuteSQL succeeds.
                enmReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                sMsgParam = new List<string>();
                sMsgParam.Add(e.Message);
                // The exception text becomes the parameter of message 1, and the result stays
                // FAIL.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WCBIZLOGIC, 1, sMsgParam, 1));
            }
            finally
            {
                // Running in finally, the EXIT entry is written on early returns and after
                // exceptions as well.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                sMsgParam = null;
                listSql = null;
                sParams = null;
            }
            return enmReturnCode;
        }
    }
}
