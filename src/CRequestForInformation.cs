/*
 * Creates request-for-information (RFI) records and reserves the identifiers they use, reporting
 * problems through the shared baton's message list. GetNextId reads a block of values from the
 * COUNTERS_RFI counter table and builds one identifier by joining the native server id, a literal
 * 0 and the first reserved value. ValidateProject looks up an order and fails if it is cancelled.
 * CreateRFI runs validation, takes a new RFI id from GetNextId, builds and audits the header
 * insert, and inside one database transaction runs the insert, ManageRFI, ManageRFIConversations,
 * the reference-number update and operation logging, then commits or rolls back in its finally
 * block. GetNextId throws NucleusException on failure, while the other two methods turn exceptions
 * into baton messages and return Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Shared context handed by reference to every helper built here (diagnostics, database
        /// manager, tools, number generator, utility); it supplies the Messages list that failures
        /// are written to and iUserId, which is stored as CREATED_BY.
        /// </summary>
        private CBaton moBaton;

        #region Constructor Starts

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="roBaton"></param>
        public CRequestForInformation(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        }

        #endregion

        #region Private Starts

        /// <summary>
        /// Returns the next identifier
        /// </summary>
        /// <param name="eIdentifiers"></param>
        /// <param name="iIdentifierCount"></param>
        /// <returns></returns>
        public int GetNextId(CEnumerator.RequestForInformation.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // Entry and exit diagnosis calls bracket the method; the exit call sits in finally so
            // it runs even when an exception is thrown.
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            DataTable oRecord = new DataTable();
            List<string> oParms = null;
            string sSQL = string.Empty, sMessage = string.Empty, sTable = string.Empty;
            string sIdentifierColumn = string.Empty, sAxis = string.Empty;
            // All three ids start at -1; iNextId stays -1 only if an exception escapes before it
            // is assigned.
            int iId = -1, iNextId = -1, iNativeServerId = -1;
            try
            {
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CDBManager oDBMan = new CDBManager(ref moBaton);
                // A count of zero or less is raised to 1, so at least one value is always
                // reserved.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }
                // All identifier kinds share this counter table and differ only in the column
                // chosen below.
                sTable = "COUNTERS_RFI";
                if (eIdentifiers == CEnumerator.RequestForInformation.Identifiers.RFI)
                {
                    sIdentifierColumn = "NEXT_RFI_ID";
                }
                else if (eIdentifiers == CEnumerator.RequestForInformation.Identifiers.RFIConversation)
                {
                    sIdentifierColumn = "NEXT_RFI_CONVERSATION_ID";
                }
                else if (eIdentifiers == CEnumerator.RequestForInformation.Identifiers.OperationLog)
                {
                    sIdentifierColumn = "NEXT_OPERATION_LOG_ID";
                }
                // Table, column and count are passed to Grid SQL template 1035 as positional
                // parameters in this order.
                oParms = new List<string>();
                oParms.Add(sTable);
                oParms.Add(sIdentifierColumn);
                oParms.Add(iIdentifierCount.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Grid, 1035, oParms);
                oRecord = new DataTable();
                // The counter query goes through SQLOutOfTrans, not the ExecuteSQL call CreateRFI
                // uses inside its transaction; a failed call throws Grid message 26, and an empty
                // result throws message 32.
                if (oDBMan.SQLOutOfTrans(sSQL, ref oRecord) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Grid, 26));
                }
                else
                {
                    if (oRecord == null || oRecord.Rows.Count <= 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Grid, 32));
                    }
                }
                // The first column of the first row is taken as the counter value, and the
                // requested count is subtracted from it to get the first value of the block; for
                // example, a returned 105 with a count of 5 gives 100. If the text does not parse,
                // TryParse sets 0, so the result becomes 0 minus the count.
                int.TryParse(oRecord.Rows[0][0].ToString(), out iId);
                iId = (iId - iIdentifierCount);
                // The native server id must be read successfully and be positive, otherwise Grid
                // message 41 is thrown.
                if (oDBMan.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerId, null) == CEnumerator.ReturnCode.Failure || iNativeServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Grid, 41));
                }
                else
                {
                    // The id is built as text, not arithmetic: server 3 and value 100 give "3" +
                    // "0" + "100" = 30100. If the joined digits exceed int.MaxValue, or a negative
                    // value puts a minus sign mid-string, TryParse fails and sets 0, which the
                    // check below rejects with message 200.
                    int.TryParse(iNativeServerId.ToString() + 0.ToString() + iId.ToString(), out iNextId);
                    if (iNextId < 1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Grid, 200));
                    }
                }
            }
            finally
            {
                // There is no catch block, so NucleusException reaches the caller after exit
                // diagnostics run.
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagonstics = null;
                oRecord = null;
                oParms = null;
            }
            return iNextId;
        }

        /// <summary>
        /// Validates Project 
        /// </summary>
        /// <param name="iOrderID"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateProject(int iOrderID)
        {
            // The result starts as Failure and becomes Success only when every check passes.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = new CDBManager(ref moBaton);
            DataSet dsOrderHDR = null;
            List<string> oInsertMsgArguments = null;
            List<string> oParms = null;
            string sQuotationType = string.Empty;
            bool bIsActive = true;
            int iOrderStatus = -1;
            int iIsQuotation = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Order ids below 1 are rejected with RFI message 2 before any query; the early
                // return still runs finally.
                if (iOrderID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                        2), "");
                    return eReturn;
                }
                // Get Order Details
                dsOrderHDR = new DataSet();
                oParms = new List<string>();
                oParms.Add(iOrderID.ToString());
                // ORD template 1 is loaded for the order and FilterFields narrows its columns to
                // four, of which only PROJECT_ENQUIRY and ORDER_STATUS are read.
                dsOrderHDR = oDBMan.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORD,
                    1, oParms),
                    "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"));
                // A null dataset, no table or no row means the order was not found, reported as
                // RFI message 4.
                if (dsOrderHDR == null || dsOrderHDR.Tables.Count < 1 || dsOrderHDR.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                        4), "");
                    return eReturn;
                }
                // TryParse sets 0 on unparseable text, so a blank PROJECT_ENQUIRY counts as 0.
                int.TryParse(dsOrderHDR.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iIsQuotation);
                int.TryParse(dsOrderHDR.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);

                // Non Active Project and Enquiry Status Checking
                if (iOrderStatus == (int)CEnumerator.OrderStatuses.Cancelled)
                {
                    // Only the Cancelled status blocks the order; the inserted label is ORD
                    // message 264 when PROJECT_ENQUIRY is 0 and message 265 for any other value,
                    // and it becomes the argument of RFI message 13.
                    sQuotationType = CMsgManager.GetMessage(CEnumerator.Modules.ORD,
                    iIsQuotation == 0 ? 264 : 265).ToString();

                    oInsertMsgArguments = new List<string>();
                    oInsertMsgArguments.Add(sQuotationType);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                        13, oInsertMsgArguments), "");
                    bIsActive = false;
                }

                // bIsActive is cleared only by the cancelled branch, so any other status passes.
                if (bIsActive)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes RFI message 1 carrying the exception text, and the method
                // returns Failure instead of throwing.
                oInsertMsgArguments = new List<string>();
                oInsertMsgArguments.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                    1, oInsertMsgArguments), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMan = null;
                oInsertMsgArguments = null;
            }
            return eReturn;
        }

        #endregion

        #region Function Statrs

        /// <summary>
        /// Create RFI Function
        /// </summary>
        /// <param name="orfi"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateRFI(RequestForInformation.RFI orfi)
        {
            // Stays Failure unless every step up to the end of the try block succeeds; finally
            // uses it to choose between commit and rollback.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            // NoAction until Begin is attempted; finally commits or rolls back only when this is
            // Success, so no transaction call is made if Begin never ran or failed.
            CEnumerator.ReturnCode eTransactionStatus = CEnumerator.ReturnCode.NoAction;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet dsStorage;
            List<string> oInsertMsgArguments = null;
            List<string> oSQLs = new List<string>();
            // Audit entries are gathered here by AuditChange, ManageRFI and
            // ManageRFIConversations, then written together by LogOperation.
            List<LogDetails> oLogDetails = new List<LogDetails>();
            int iNewID = -1, iConvID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMan = new CDBManager(ref moBaton);
                // A failed validation returns before any identifier is reserved or any transaction
                // is started.
                if (ValidateCreateRFI(orfi) != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }
                else
                {
                    oSQLs = new List<string>();
                    // Get Next ID
                    iNewID = GetNextId(CEnumerator.RequestForInformation.Identifiers.RFI);
                    // The new id is written back into the request so that ManageRFI and
                    // ManageRFIConversations, which receive orfi, see the same RFI_ID; an
                    // exception from GetNextId is caught below and reported as message 1.
                    orfi.rfiDetails.RFI_ID = iNewID;

                    dsStorage = new DataSet();
                    // Each MakeParm adds a column/value pair to dsStorage; the same dataset
                    // produces the RFI_HDR insert and is passed to AuditChange.
                    CSQLManager.MakeParm(ref dsStorage, "RFI_ID", CEnumerator.DBManager.DataTypes.Int, iNewID.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    // A new RFI always starts with internal revision 0, revision text "00" and
                    // status 0.
                    CSQLManager.MakeParm(ref dsStorage, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, 0.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "REVISION", CEnumerator.DBManager.DataTypes.Varchar, "00",
                        CEnumerator.DBManager.DBOperators.Value);
                    // ORDER_ID is read through .Value, so it has to be set on the request.
                    CSQLManager.MakeParm(ref dsStorage, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.ORDER_ID.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "RFI_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, orfi.rfiDetails.RFI_REF_NO.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "RFI_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)0).ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "RFI_SUBJECT", CEnumerator.DBManager.DataTypes.Varchar, orfi.rfiDetails.RFI_SUBJECT,
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "RFI_CATEGORY", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.RFI_CATEGORY.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.RFI_TYPE_ID.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    // IS_CONFIDENTIAL is always written, defaulting to 0; the optional fields
                    // after it are left out of the insert when null.
                    if (orfi.rfiDetails.IS_CONFIDENTIAL != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.IS_CONFIDENTIAL.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsStorage, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Int, 0.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.PRIORITY != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "PRIORITY", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.PRIORITY.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    // DateTime.MinValue is treated the same as no target date.
                    if (orfi.rfiDetails.TARGET_DATE != null && orfi.rfiDetails.TARGET_DATE != DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "TARGET_DATE", CEnumerator.DBManager.DataTypes.Date,
                            orfi.rfiDetails.TARGET_DATE.ToString(), CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.RFI_COORDINATOR != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "RFI_COORDINATOR", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.RFI_COORDINATOR.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.HAS_SCHEDULE_IMPACT != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "HAS_SCHEDULE_IMPACT", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.HAS_SCHEDULE_IMPACT.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.SCHEDULE_IMPACT_DAYS != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "SCHEDULE_IMPACT_DAYS", CEnumerator.DBManager.DataTypes.Numeric,
                            orfi.rfiDetails.SCHEDULE_IMPACT_DAYS.ToString(), CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.TASK_ID != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.TASK_ID.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.HAS_COST_IMPACT != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "HAS_COST_IMPACT", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.HAS_COST_IMPACT.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.COST_CODE_ID != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int, orfi.rfiDetails.COST_CODE_ID.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    if (orfi.rfiDetails.COST_IMPACT_AMOUNT != null)
                    {
                        CSQLManager.MakeParm(ref dsStorage, "COST_IMPACT_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric, orfi.rfiDetails.COST_IMPACT_AMOUNT.ToString(),
                            CEnumerator.DBManager.DBOperators.Value);
                    }
                    // The creator is the baton's user, and the creation time comes from CTools at
                    // minute accuracy.
                    CSQLManager.MakeParm(ref dsStorage, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                        CEnumerator.DBManager.DBOperators.Value);
                    CSQLManager.MakeParm(ref dsStorage, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false),
                        CEnumerator.DBManager.DBOperators.Value);
                    // Main Table Insert
                    oSQLs.Add(CSQLManager.GetSQL("RFI_HDR", dsStorage));

                    // The insert is audited before the transaction begins, but the entry is only
                    // written by LogOperation near the end.
                    oTools.AuditChange(oLogDetails, CEnumerator.Objects.RFI,
                        iNewID, -1, (int)CEnumerator.DBManager.DBAuditCondition.Insert, CEnumerator.Objects.None, -1, -1, "RFI_HDR", "RFI_ID",
                        "", dsStorage, "", false);
                    // Start Transaction
                    eTransactionStatus = oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    // If Begin fails, eTransactionStatus is Failure rather than Success, so
                    // finally attempts no rollback.
                    if (eTransactionStatus == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturn;
                    }
                    // Execute SQL
                    if (oSQLs.Count > 0 && oDBMan.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Failure)
                    {
                        // From here on, any failure leaves eReturn as Failure while the
                        // transaction is open, so finally rolls back the header insert together
                        // with any rows written by the later steps.
                        return eReturn;
                    }
                    // Manage RFI
                    if (ManageRFI(orfi, oLogDetails) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturn;
                    }

                    // Add Conversation 
                    if (ManageRFIConversations(orfi, CEnumerator.RequestForInformation.ConversationTypes.Conversation,
                        oLogDetails, ref iConvID) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturn;
                    }

                    // The reference number's generation status is updated only when one was
                    // supplied, linking it to the RFI object type and the new id.
                    if (orfi.rfiDetails.RFI_REF_NO != null)
                    {
                        CNumberGenerator oNumberGeneratorMgr = new CNumberGenerator(ref moBaton);

                        if (oNumberGeneratorMgr.UpdateNumberGenerationStatus(orfi.rfiDetails.RFI_REF_NO,
                            (int)CEnumerator.Objects.RFI, iNewID, false) != CEnumerator.ReturnCode.Success)
                        {
                            return eReturn;
                        }
                    }

                    // Log Operation 
                    if (new CUtility(ref moBaton).LogOperation(oLogDetails) != CEnumerator.ReturnCode.Success)
                    {
                        // Operation logging runs last inside the transaction, so a logging failure
                        // also rolls back the RFI.
                        return eReturn;
                    }

                    // Reached only when every step above succeeded.
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including NucleusException from GetNextId, are turned into RFI
                // message 1 with the exception text; eReturn stays Failure, so finally rolls back
                // if Begin succeeded.
                oInsertMsgArguments = new List<string>();
                oInsertMsgArguments.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                    1, oInsertMsgArguments), "");
            }
            finally
            {
                // Commit happens only when the work succeeded and Begin succeeded; a failed commit
                // is logged and turns the result into Failure.
                if (eReturn == CEnumerator.ReturnCode.Success)
                {
                    if (eTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        if (oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateRFI" + "\t" + " Transaction Commit Failed");
                            eReturn = CEnumerator.ReturnCode.Failure;
                        }
                        // Reset after the commit attempt so the transaction is not treated as open
                        // again.
                        eTransactionStatus = CEnumerator.ReturnCode.NoAction;
                    }
                }
                else
                {
                    // Any failure after a successful Begin triggers a rollback; a failed rollback
                    // is only logged, and the result is already Failure.
                    if (eTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        if (oDBMan.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateRFI" + "\t" + " Transaction Rollback Failed");
                        }
                    }
                }
                // Exit diagnostics run last, after the transaction has been committed or rolled
                // back.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMan = null;
                oTools = null;
                oInsertMsgArguments = null;
            }
            return eReturn;
        }
        #endregion
    }
}
