/*
 * Three private CDocument helpers that work on document records through CDBManager. They run
 * numbered SQL statements fetched from CSQLManager. CreateXrefDocVersion counts DOC_INFO_LINKS
 * rows for a document and, when rows exist, queues statement 3010 and/or 1016, then runs the queue
 * in one ExecuteSQL call. RemoveAutoAttachSpector confirms a FILE_INDEX row exists, reads the
 * file's document id, revision and version through GetFileProperties, and runs statement 2028 with
 * them. ValidateDataRevise builds the mandatory and key column lists for INPUT_MAIN and passes
 * them to CTools.ValidateInputDataTable. Each method logs entry and exit with CDiagnostics and
 * reports failures as messages on moBaton. Each returns a ReturnCode, because any exception is
 * caught.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using Wrench_Shared;
using System.Net.Mail;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Starts as SuccessAny and becomes Error only if the batch execution reports Error or an
        /// exception is caught.
        /// </summary>
        private CEnumerator.ReturnCode CreateXrefDocVersion(int iDocID)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.SuccessAny;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> sMessage = null;
            CDBManager oDBManager = null;
            DataSet dsDBParam = null;
            List<string> sSQL = new List<string>();
            List<string> oSubParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                // An id below 1 throws, and the catch below turns the throw into Error plus
                // message 1 wrapping message 2's text.
                if (iDocID < 1) { throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1)); }

                oDBManager = new CDBManager(ref moBaton);
                dsDBParam = new DataSet();
                CSQLManager.MakeParm(ref dsDBParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Statement 3010 is queued only when DOC_INFO_LINKS has rows matching the IDOC_ID
                // parameter.
                if (oDBManager.GetRowCount("DOC_INFO_LINKS", "IDOC_ID", dsDBParam) > 0)
                {
                    oSubParam = new List<string>();
                    oSubParam.Add(iDocID.ToString());
                    sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 3010, oSubParam));
                }

                // A fresh DataSet keeps the IDOC_ID parameter from the first count out of this
                // second count, which filters on X_IDOC_ID.
                dsDBParam = new DataSet();
                CSQLManager.MakeParm(ref dsDBParam, "X_IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount("DOC_INFO_LINKS", "IDOC_ID", dsDBParam) > 0)
                {
                    oSubParam = new List<string>();
                    oSubParam.Add(iDocID.ToString());
                    sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1016, oSubParam));
                }

                // When both counts are zero, nothing runs and the method returns SuccessAny.
                // Otherwise the one or two statements go to ExecuteSQL as a single list.
                if (sSQL.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Error)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Error;
                        // Returning inside try still runs the finally block, so the ExitMethod
                        // diagnosis is logged on this path too.
                        return oReturnCode;
                    }
                }

            }
            catch (Exception oExc)
            {
                oReturnCode = CEnumerator.ReturnCode.Error;
                sMessage = new List<string>();
                sMessage.Add(oExc.Message);
                // The exception text is passed as the substitution value for message 1, so the
                // baton's message carries the original error.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                sMessage = null;
                oDBManager = null;
                dsDBParam = null;
                sSQL = null;
                oSubParam = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Finds the document, revision and version a file belongs to and runs statement 2028 for
        /// that triple.
        /// </summary>
        private CEnumerator.ReturnCode RemoveAutoAttachSpector(int iFileID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.SuccessAny;
            List<string> sMessage = null;
            CDBManager oDBManager = null;
            DataTable dtFileProperties = null;
            DataSet dsDBParam = null;
            int iIDOCID = -1;
            int iRevisionNo = -1;
            int iVersionNo = -1;
            List<string> sSubParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                // File ids below 1 go through the same throw-and-catch path as in
                // CreateXrefDocVersion.
                if (iFileID < 1) { throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1)); }

                oDBManager = new CDBManager(ref moBaton);
                dsDBParam = new DataSet();
                CSQLManager.MakeParm(ref dsDBParam, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, iFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // An unknown file is not an error. The method returns SuccessNoData and adds no
                // message, so callers can tell it apart from a failure.
                if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", dsDBParam) <= 0)
                {
                    oReturnCode = CEnumerator.ReturnCode.SuccessNoData;
                    return oReturnCode;
                }
                dtFileProperties = GetFileProperties(iFileID);
                // The file exists in FILE_INDEX but GetFileProperties gave no row, so message 19
                // is added and Error returned.
                if (dtFileProperties == null || dtFileProperties.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }
                // TryParse writes 0 when the text is not an integer, replacing the -1 start value.
                // For example, an empty or DBNull IDOC_ID gives "" and then 0, and 0 is what
                // reaches the SQL.
                int.TryParse(dtFileProperties.Rows[0]["IDOC_ID"].ToString(), out iIDOCID);
                int.TryParse(dtFileProperties.Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
                int.TryParse(dtFileProperties.Rows[0]["VERSION_NO"].ToString(), out iVersionNo);

                // The order fills statement 2028's substitution list: IDOC_ID first, then
                // INT_REV_NO, then VERSION_NO.
                sSubParam = new List<string>();
                sSubParam.Add(iIDOCID.ToString());
                sSubParam.Add(iRevisionNo.ToString());
                sSubParam.Add(iVersionNo.ToString());

                if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 2028, sSubParam)) == CEnumerator.ReturnCode.Error)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }

            }
            catch (Exception oExc)
            {
                oReturnCode = CEnumerator.ReturnCode.Error;
                sMessage = new List<string>();
                sMessage.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                sMessage = null;
                oDBManager = null;
                dsDBParam = null;
                sSubParam = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// The result stays Error unless ValidateInputDataTable passes. A null DataSet, a DataSet
        /// with no tables, a failed check and a caught exception all return Error.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRevise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            string sTableName = string.Empty;
            string sPK = string.Empty;
            string sSK = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sMessage = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        // Message 36 comes from the DocInfoQueue module, not Document. The early
                        // return happens before validation, so oMessages is still empty.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocInfoQueue, 36, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                        return oReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // These four columns must be present in INPUT_MAIN.
                    sSK = "PROCESS_ID,IDOC_ID,REV_NO_INDEX,REV_SERIES_ID";    // Mandatory colunm

                    sPK = "PROCESS_ID,IDOC_ID";    // Primary Key
                    // Each revision column, when filled in the first row, adds the other one to
                    // the key. With both filled the key becomes
                    // PROCESS_ID,IDOC_ID,REV_SERIES_ID,REV_NO_INDEX. With only REV_NO_INDEX filled
                    // it becomes PROCESS_ID,IDOC_ID,REV_SERIES_ID. Later rows are never checked.
                    if (oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REV_NO_INDEX") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0)
                    {
                        sPK = sPK + "," + "REV_SERIES_ID";
                    }
                    if (oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REV_SERIES_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                    {
                        sPK = sPK + "," + "REV_NO_INDEX";
                    }

                    // Validation messages collect in oMessages by ref and are copied to the baton
                    // in finally.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sSK, sPK, null))
                    {
                        oReturnCode = CEnumerator.ReturnCode.SuccessAny;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                }

            }
            catch (Exception oExc)
            {
                // No assignment is needed here because oReturnCode is still Error.
                sMessage = new List<string>();
                sMessage.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                // Running in finally means collected validation messages reach moBaton even when
                // the try block throws.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                sMessage = null;
                oMessages = null;
                oDiagnostics = null;
            }

            return oReturnCode;
        }
    }
}
