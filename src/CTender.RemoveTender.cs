/*
 * Removes a tender and, for one tender category, sends a notification mail afterwards; it also
 * hands out new tender-related ids from a counter table. RemoveTender reads the tender's
 * reference, revision and category with one query. For category 1 it builds the mail data before
 * running a batch of nine statements in one ExecuteSQL call. It then queues the mail on a
 * background task and writes an audit log. Problems are reported through messages added to moBaton
 * and a default return code. GetNextId reserves a block of counter values, puts the native server
 * id in front of the first one and throws NucleusException on any failure.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Logic Class for handling CRUD operations related to the tender
    /// </summary>
    public partial class CTender
    {
        #region Class Variables
        #endregion Class Variables

        

        #region Methods
        /// <summary>
        /// TO REMOVE AN TENDER FROM SYSTEM
        /// </summary>
        /// <param name="oRemoveTender"></param>
        /// <returns>Rmove Tender status</returns>
        public CEnumerator.ReturnCode RemoveTender(Tender oRemoveTender)
        {
            #region Variables
            // Created only when mail rows exist, on a copy of the baton, and used only inside the
            // background task.
            CMail oMailThread;
            // Stays GS_DEFAULT_INT_VALUE on every early exit and becomes GS_CASE_EXECUTED only
            // once the statements and mail queuing are done.
            CEnumerator.ReturnCode eFunctionReturnCode = CEnumerator.ReturnCode.GS_DEFAULT_INT_VALUE;
            //Diagnosis Class
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            //DB Manager
            CDBManager oCDBManager = null;
            //To pass params for msg bank
            List<string> ParamsList = null;
            //To pass params for sql bank
            List<string> lstSQLParams = null;
            //To pass sql list to execute
            List<string> lstSQL = null;
            //Utilities
            CTools oTools = null;
            // Remains -1 when the request has no TENDER_ID, and -1 is then passed as the parameter
            // to every query below.
            int iTENDER_ID = -1;
            string sTENDER_REF_NO = string.Empty;
            string sEmail = string.Empty;
            int iCurrRev = -1;
            // Keeps -1 when no tender row is found, so no mail is framed in that case.
            int iTenderCategory = -1;
            CMail oMail = null;
            const int PROCESS_ID = 1;
            DataSet oDsMailDetails = null;
            #endregion Variables
            try
            {
                // Paired with the ExitPoint call in finally, which runs on every return path,
                // including the early validation returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oCDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);
                #region Validations
                // A null request adds message 2 and returns the default code before any database
                // work.
                if (oRemoveTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2, null, 1));
                    return eFunctionReturnCode;
                }
                // Validation that returns the default code stops the method with nothing read or
                // changed.
                if (ValidateRemoveTender(oRemoveTender) == CEnumerator.ReturnCode.GS_DEFAULT_INT_VALUE)
                {
                    return eFunctionReturnCode;
                }
                #endregion
                #region Remove Tender
                if (oRemoveTender.tenderDetails.TENDER_ID.HasValue)
                {
                    iTENDER_ID = oRemoveTender.tenderDetails.TENDER_ID.Value;
                }
                lstSQLParams = new List<string>();
                lstSQLParams.Add(iTENDER_ID.ToString());
                // Query 15 is run with the tender id as its only parameter, and only the first
                // returned row is used.
                List<SQL> lstTender = new List<SQL>() { new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 15), Parameter = lstSQLParams } };
                DataSet oDsPrepopulate = new DataSet();
                oDsPrepopulate = oCDBManager.GetData(lstTender, false);

                if (oDsPrepopulate != null && oDsPrepopulate.Tables.Count > 0 && oDsPrepopulate.Tables[0].Rows.Count > 0)
                {
                    sTENDER_REF_NO = oDsPrepopulate.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    // int.TryParse sets the output to 0 when parsing fails, so an empty or
                    // non-numeric column gives 0 rather than the initial -1.
                    int.TryParse(oDsPrepopulate.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iCurrRev);
                    int.TryParse(oDsPrepopulate.Tables[0].Rows[0]["CATEGORY"].ToString(), out iTenderCategory);
                }

                oDsMailDetails = new DataSet();

                MailRequest mailRequest = new MailRequest();
                mailRequest.mailList = new List<MailList>();
                // Only category 1 frames a mail. Whether a mail is sent later depends only on
                // whether oDsMailDetails ends up with rows.
                if (iTenderCategory == 1)
                {
                    MailList mailList = new MailList
                    {
                        PROCESS_ID = PROCESS_ID,
                        mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { iTENDER_ID },
                            OPERATION_ID = 108,
                            SUB_OPERATION_ID = 17,
                            EXT_MAIL_TYPE = 1,
                            CONTENT_TYPE = 1
                        },

                    };
                    mailRequest.mailList.Add(mailList);

                    if (oMail.FrameMailStructure(mailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.GS_CASE_EXECUTED)
                    {
                    }
                }
                // Every statement below is fetched with this same one-item list, so each gets the
                // tender id as its parameter.
                lstSQLParams = new List<string>();
                lstSQLParams.Add(iTENDER_ID.ToString());
                lstSQL = new List<string>();
                // Statement 1002 and then 2001 to 2008 are collected in this order and run
                // together by a single ExecuteSQL call.
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 1002, lstSQLParams));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2001, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2002, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2003, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2004, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2005, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2006, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2007, lstSQLParams));
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 2008, lstSQLParams));

                // Audit
                List<LogDetails> loglist = new List<LogDetails>();
                // Adds entries to loglist only. The log is written by LogOperation near the end,
                // so nothing is logged if ExecuteSQL fails.
                oTools.AuditChange(loglist, CEnumerator.Objects.TENDER, iTENDER_ID, iCurrRev, 2, CEnumerator.Objects.NULL, -1, -1, CEnumerator.AssetManagement.TENDER_DTL.ToString(), CEnumerator.AssetManagement.TENDER_ID.ToString(), "", null);

                //Function to execute command
                if (oCDBManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.GS_CASE_EXECUTED)
                {
                    // On failure the method returns here, so no mail is queued and no audit log is
                    // written.
                    return eFunctionReturnCode;
                }
                // Framing may have produced no rows, or may never have run for other categories.
                // In both cases no mail task starts.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {


                    CUtility objCUtility = new CUtility(ref moBaton);
                    // The task works on its own baton copy rather than moBaton, which this method
                    // keeps using after the task starts.
                    CBaton localBaton = objCUtility.CopyBaton(moBaton);

                    oMailThread = new CMail(ref localBaton);

                    // The task is not awaited, so the method can report success before the mail
                    // finishes, and mail errors do not change the return code. oDsMailDetails is
                    // captured by the lambda.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.GS_MAIL_ADD, ref oDsMailDetails, true, true);

                    });
                }
                #endregion Remove Tender
                // This is set before LogOperation. If logging throws, the catch adds an error
                // message but still returns GS_CASE_EXECUTED.
                eFunctionReturnCode = CEnumerator.ReturnCode.GS_CASE_EXECUTED;
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.LogOperation(loglist);

            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of message 1, and the method
                // returns whatever code is current.
                ParamsList = new List<string>();
                ParamsList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WS_LOB_ADMIN_TENDER_OPERATIONS_MAINTENANCE, 1, ParamsList, 1));
                return eFunctionReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oCDBManager = null;
                lstSQL = null;
                oTools = null;
                ParamsList = null;
            }
            return eFunctionReturnCode;
        }
        /// <summary>
        /// To get new ID for the given identifier
        /// </summary>
        /// <param name="eIdentifiers"></param>
        /// <param name="iIdentifierCount"></param>
        /// <returns></returns>
        public int GetNextId(CEnumerator.Tender.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            #region Variables
            DataTable oTable = new DataTable();
            string sSQL = string.Empty, sColumn = string.Empty, sBaseTable = string.Empty;
            List<string> lstParams = null;
            // iReturnID is both the parsed counter value and the final id. iNativeServerID is read
            // from SYS_CONFIG.
            int iReturnID = -1, iNativeServerID = -1;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                sBaseTable = "COUNTERS_TENDER";
                // A zero or negative count is treated as a request for a single id.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }
                // Maps each identifier to its counter column. An identifier not listed leaves
                // sColumn empty, and the empty value is still passed to the query.
                if (eIdentifiers == CEnumerator.Tender.Identifiers.TENDER)
                {
                    sColumn = "NEXT_TENDER_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.TENDER_ATTACHMENT)
                {
                    sColumn = "NEXT_TENDER_ATTACHMENT_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.TENDER_BOQ)
                {
                    sColumn = "NEXT_TENDER_BOQ_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.TENDER_VENDOR)
                {
                    sColumn = "NEXT_TENDER_VENDOR_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.BID_DTL)
                {
                    sColumn = "NEXT_BID_DTL_ID";
                }               
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.BID_ATTACHMENT)
                {
                    sColumn = "NEXT_BID_ATTACHMENT_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.RECOMMENDATION)
                {
                    sColumn = "NEXT_RECOMMENDATION_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.RECOMMENDATION_ATTACHMENT)
                {
                    sColumn = "NEXT_RECOMMENDATION_ATTACHMENT_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.OPERATION_LOG)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.BID_ID)
                {
                    sColumn = "NEXT_BID_ID";
                }
                else if (eIdentifiers == CEnumerator.Tender.Identifiers.BID_PARTICIPANT_ID)
                {
                    sColumn = "NEXT_BID_PARTICIPANT_ID";
                }
                lstParams = new List<string>();
                lstParams.Add(sBaseTable);
                lstParams.Add(sColumn);
                lstParams.Add(iIdentifierCount.ToString());
                // SQL 1035 receives the table, column and count in that order and is run through
                // SQLOutOfTrans.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WS_SOURCING_TENDER_MAINTENANCE, 1035, lstParams);
                oTable = new DataTable();
                if (oDBManager.SQLOutOfTrans(sSQL, ref oTable) != CEnumerator.ReturnCode.GS_CASE_EXECUTED)
                {
                    // There is no catch here, so every NucleusException thrown in this method
                    // reaches the caller after finally runs.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WS_SOURCING_TENDER_MAINTENANCE, 26, null, 1));
                }
                if (oTable == null || oTable.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WS_SOURCING_TENDER_MAINTENANCE, 32, null, 1));
                }
                // The first cell of the first row is parsed. Subtracting the count moves back to
                // the start of the reserved block: a returned 105 with count 5 gives 100.
                int.TryParse(oTable.Rows[0][0].ToString(), out iReturnID);
                iReturnID -= iIdentifierCount;
                // A missing or non-positive native server id is rejected before the id is
                // composed.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerID, null) == CEnumerator.ReturnCode.GS_DEFAULT_INT_VALUE || iNativeServerID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WS_SOURCING_TENDER_MAINTENANCE, 41, null, 1));
                }
                // The id is built as text from the server id, a literal 0 and the counter value:
                // server 3 and counter 100 give "30100", that is 30100. A negative counter such as
                // -1 gives "30-1", and too many digits overflow int. In both cases TryParse sets
                // 0.
                int.TryParse(iNativeServerID.ToString() + 0 + iReturnID, out iReturnID);
                // This catches the 0 left by a failed parse, as well as any non-positive result.
                if (iReturnID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WS_SOURCING_TENDER_MAINTENANCE, 200, null, 1));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oTable = null;
                lstParams = null;
            }
            // Only the first id of the reserved block is returned, with the server prefix applied.
            return iReturnID;
        }
        #endregion
    }
}
