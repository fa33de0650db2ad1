/*
 * Handles the reject step for change requests (CRs) and a workflow check used before flushing a
 * CR's workflow. RejectRequest first calls ValidateRejectRequest. Only when that does not return
 * UnknownError does it build two status updates and one rejection comment for each listed request,
 * and it runs the whole batch in a single ExecuteSQL call. ValidateFlushCRWorkflow checks that the
 * CR is active, that the user may manage it, and that a workflow exists for it. Every method
 * reports problems by adding messages to moBaton.Messages, catches its own exceptions, and returns
 * UnknownError or Successful. moBaton also supplies the login name, the user id and the client
 * time zone.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.ChangeManagement;
using Wrench_FileManager;
using System.Security.Cryptography;
using System.Net.Mail;
using Enumerator = Wrench_Shared.CEnumerator;
using MessageBank = Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region "Validate Flush CR Workflow"
        /// <summary>
        /// Runs three checks in turn: the CR exists with Active status, the login has MANAGE access
        /// to it, and it has a workflow. A failed check does not stop the later ones, so several
        /// messages can queue up. Only when all three pass does the method return Successful.
        /// </summary>
        private Enumerator.ReturnCode ValidateFlushCRWorkflow(FlushCRWF oFlushCRWF)
        {
            // Stays UnknownError unless the bSuccess gate at the end of the try block passes, so
            // both the null-input return and the exception path report failure.
            Enumerator.ReturnCode iReturnValue = Enumerator.ReturnCode.UnknownError;
            // Created before the try so the finally block can always log the exit, including after
            // the early return for null input.
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            List<string> ErrParam = null;
            DataSet oMyDataSet = null;

            bool bSuccess = true;
            int iCrId = 0;
            try
            {
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Entry);
                DBManager = new CDBManager(ref moBaton);
                if (oFlushCRWF == null)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                       (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_ARGUMENT_INPUT), "", -1, -1, "");
                    return iReturnValue;
                }
                oMyDataSet = new DataSet();
                // TryParse sets iCrId to 0 if CR_ID does not parse, and every later check then
                // runs against id 0.
                Int32.TryParse(oFlushCRWF.CR_ID.ToString(), out iCrId);
                // The two parameters together form the filter CR_ID = id AND STATUS = Active, so a
                // CR that exists in any other status counts as zero rows.
                CSQLManager.MakeParm(ref oMyDataSet, "CR_ID", Enumerator.DBManager.DataTypes.Integer, iCrId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oMyDataSet, "STATUS", Enumerator.DBManager.DataTypes.Integer,((int)Enumerator.ChangeRequest.Status.Active).ToString(), Enumerator.DBManager.DBOperators.Equal);

                // Zero matching rows queues INVALID_CR. The security and workflow checks still
                // run.
                if (DBManager.GetRowCount("CR_MST", "CR_ID", oMyDataSet) == 0)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                 (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_CR), "", -1, -1, "");
                    bSuccess = false;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any result other than Granted fails the check. No message is added in this
                // method for this case.
                if (oSecurity.CheckSecurity(Enumerator.Objects.ChangeRequest, iCrId, (Enumerator.ChangeProposal.Security)Enumerator.ChangeManagement.Security.MANAGE, moBaton.msLoginName, false) != Enumerator.SecurityAccess.Granted)
                {
                    bSuccess = false;
                }

                CWorkflow oWF = new CWorkflow(ref moBaton);
                // A result of zero or less means no workflow was found for the CR, and
                // CR_NOT_IN_PROCESS is queued.
                if (oWF.GetObjectWF(Enumerator.Objects.ChangeRequest, iCrId, true) <= 0)
                {
                    bSuccess = false;
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                               (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.CR_NOT_IN_PROCESS), "", -1, -1, "");
                }

                // Single success gate: any of the three failed checks leaves the return value at
                // UnknownError.
                if (bSuccess)
                    iReturnValue = Enumerator.ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // The exception text is passed as a parameter of the UNKNOWN_ERROR message. The
                // return value stays UnknownError.
                ErrParam = new List<string>();
                ErrParam.Add(ex.Message);
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                        (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.UNKNOWN_ERROR, ErrParam), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit path, including the early return above.
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                DBManager = null;
                oMyDataSet = null;
                ErrParam = null;
            }
            return iReturnValue;
        }
        #endregion

        #region "Validate Reject Request"
        /// <summary>
        /// Validates a rejection in two stages. First the CR is checked: it must exist, must not be
        /// Obsoleted, Applied or Closed, and must either be Active with the login an active
        /// workflow user, or belong to a category whose APPROVE_CR_WITHOUT_SUBMISSION is nonzero.
        /// Then each listed request is checked: it must belong to the CR, none of its units may be
        /// checked out, its object must pass the type-specific checks, and it must not already be
        /// rejected. Most failures only clear bSuccess so messages accumulate. A few lookup
        /// failures return at once.
        /// </summary>
        private Enumerator.ReturnCode ValidateRejectRequest(CRRequests oCRRequestProcess)
        {
            Enumerator.ReturnCode iReturnValue = Enumerator.ReturnCode.UnknownError;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            CWorkflow oWF = null;
            List<string> sError = null;
            DataSet oMyDataSet = null;

            // Cleared by any failed check. It is read only once, after the request loop, to decide
            // between Successful and UnknownError.
            bool bSuccess = true;
            int iCr_Id = 0;
            List<String> szParams = null;
            List<string> szSQLs = null;
            DataSet oBODataSet = null;
            int iCRStatus = -1;
            // Despite its name, iFor holds the current request's REQUEST_STATUS, which is compared
            // with REJECTED at the end of each request's checks.
            int iFor = 0;
            int iObjectType = 0;
            // Receives DOC_STATUS for document requests and GENO_KEY for training requests. Only
            // the document value is tested.
            int iDocObsoleteFlag = -1;
            int iObjectId = 0;
            DataSet oApproversSet = null;
            DataSet oAssigneesSet = null;
            DataSet oRequestDataSet = null;
            int iCRCategoryId = -1;
            int iApproveWF = -1;




            try
            {
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Entry);
                DBManager = new CDBManager(ref moBaton);
                if (oCRRequestProcess == null)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                       (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_ARGUMENT_INPUT), "", -1, -1, "");
                    return iReturnValue;
                }
                szSQLs = new List<string>();
                oMyDataSet = new DataSet();
                Int32.TryParse(oCRRequestProcess.CR_ID.ToString(), out iCr_Id);
                szParams = new List<string>();
                szParams.Add(iCr_Id.ToString());
                // SEL_CRVALIDATE takes the CR id as its only parameter and must return CR_CATEGORY
                // and STATUS columns in its first row.
                szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.ChangeManagement, (int)Enumerator.ChangeManagement.CR_SQLS.SEL_CRVALIDATE, szParams));
                oRequestDataSet = DBManager.GetData(szSQLs, false);
                // A missing dataset, no table, or a first table with no rows, means the CR does not exist.
                // The INVALID_CR message is queued and validation ends there.
                if (oRequestDataSet == null || oRequestDataSet.Tables.Count == 0 || oRequestDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                               (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_CR), "", -1, -1, "");
                    bSuccess = false;
                    return iReturnValue;
                }

                // TryParse writes 0 on failure, so an unreadable category or status becomes 0, not
                // the -1 set above.
                Int32.TryParse(oRequestDataSet.Tables[0].Rows[0]["CR_CATEGORY"].ToString(), out iCRCategoryId);
                Int32.TryParse(oRequestDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out iCRStatus);



                // A terminal status queues COMPLETED_OR_CLOSED but does not return. Such a CR also
                // goes on to the category check in the else branch below.
                if (iCRStatus == ((int)Enumerator.ChangeRequest.Status.Obsoleted) || iCRStatus == ((int)Enumerator.ChangeRequest.Status.Applied) ||
                    iCRStatus == ((int)Enumerator.ChangeRequest.Status.Closed))
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                 (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.COMPLETED_OR_CLOSED), "", -1, -1, "");
                    bSuccess = false;
                }


                // Active CRs are checked against the workflow's active users. Every other status
                // is checked against the category flag. Example: a Closed CR whose category flag
                // is 0 queues both COMPLETED_OR_CLOSED and APPROVAL_NOT_STARTED.
                if (iCRStatus == ((int)Enumerator.ChangeRequest.Status.Active))
                {

                    oWF = new CWorkflow(ref moBaton);
                    DataSet oAccessDS = new DataSet();
                    // The comparison is made after ToUpper, so "admin" or "Admin" also skips the
                    // active-user check.
                    if (moBaton.msLoginName.ToUpper() != "ADMIN")
                    {
                        // A login that IsActiveUser reports as not active on this CR's workflow
                        // gets NOT_AUTHORIZED.
                        if (!oWF.IsActiveUser(iCr_Id, Enumerator.Objects.ChangeRequest, moBaton.msLoginName, ref oAccessDS, false))
                        {
                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                 (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.NOT_AUTHORIZED), "", -1, -1, "");
                            bSuccess = false;
                        }
                    }
                }
                else
                {
                    oMyDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oMyDataSet, "CATEGORY_ID", Enumerator.DBManager.DataTypes.Integer,iCRCategoryId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    // If the category flag cannot be read, validation ends at once with the
                    // COMPLETED_OR_CLOSED message, and no request is checked.
                    if (DBManager.GetFieldValue("CR_CATEGORY_MSTR", "APPROVE_CR_WITHOUT_SUBMISSION", ref iApproveWF, oMyDataSet) != Enumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.COMPLETED_OR_CLOSED), "", -1, -1, "");
                        return iReturnValue;
                    }
                    // A flag value of 0 queues APPROVAL_NOT_STARTED. Any nonzero value lets a CR
                    // that is not Active proceed.
                    if (iApproveWF == 0)
                    {
                        moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                  (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.APPROVAL_NOT_STARTED), "", -1, -1, "");
                        bSuccess = false;
                    }
                }


                //Validate the Request List
                int iCount = oCRRequestProcess.cRRequestList.Count;
                int iRequestId = 0;
                // Each request is checked independently. Failures clear bSuccess but the loop
                // continues, so messages for all bad requests are collected.
                for (int iFor1 = 0; iFor1 < iCount; iFor1++)
                {

                    szSQLs = new List<string>();
                    // An unparseable REQUEST_ID becomes 0 and is looked up as request 0.
                    Int32.TryParse(oCRRequestProcess.cRRequestList[iFor1].REQUEST_ID.ToString(), out iRequestId);

                    oMyDataSet = new DataSet();
                    oApproversSet = new DataSet();
                    szParams = new List<string>();
                    szParams.Add(iCr_Id.ToString());
                    // The parameter order is CR id, then request id. The same list is reused below
                    // for GET_REQUEST_UNITS.
                    szParams.Add(iRequestId.ToString());

                    szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.ChangeManagement, (int)Enumerator.ChangeManagement.CR_SQLS.SEL_CRVALIDATE1, szParams));
                    oBODataSet = DBManager.GetData(szSQLs, false);
                    // A request that the lookup does not find in the CR fails with the request-list
                    // message, and its remaining checks are skipped.
                    if (oBODataSet == null || (oBODataSet != null && oBODataSet.Tables.Count == 0) || oBODataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                  (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_REQUESTLIST), "", -1, -1, "");
                        bSuccess = false;
                    }
                    else
                    {
                        szSQLs = new List<string>();
                        szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.ChangeManagement, (int)Enumerator.ChangeManagement.CR_SQLS.GET_REQUEST_UNITS, szParams));
                        // Runs only for a request that was found. It loads that request's units,
                        // whose IS_CHECKEDOUT column is tested next.
                        oAssigneesSet = DBManager.GetData(szSQLs, false);

                        // A missing dataset or table queues INVALID_REQUESTLIST. A table with no
                        // rows passes this check and the next one.
                        if (oAssigneesSet == null || (oAssigneesSet != null && oAssigneesSet.Tables.Count == 0))
                        {
                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                      (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_REQUESTLIST), "", -1, -1, "");
                            bSuccess = false;
                        }

                        // A single unit row with IS_CHECKEDOUT = 1 is enough to queue
                        // CANNOT_PROCEED_DUE_EXTERNAL_FILE.
                        if (oAssigneesSet != null && oAssigneesSet.Tables.Count > 0 && oAssigneesSet.Tables[0].Select("IS_CHECKEDOUT=1").Count() > 0)
                        {
                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                   (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.CANNOT_PROCEED_DUE_EXTERNAL_FILE), "", -1, -1, "");
                            bSuccess = false;
                        }



                        // The status, object type and object id all come from the first row of the
                        // request lookup. Any column that does not parse becomes 0.
                        Int32.TryParse(oBODataSet.Tables[0].Rows[0]["REQUEST_STATUS"].ToString(), out iFor);

                        Int32.TryParse(oBODataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                        Int32.TryParse(oBODataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                        // For documents, only an explicit Denied fails. The part and training
                        // checks below instead require Granted.
                        if (iObjectType == ((int)(Enumerator.ChangeManagement.ObjectType.DOCUMENT)))
                        {
                            CSecurity oSecurity = new CSecurity(ref moBaton);
                            if (oSecurity.CheckSecurity(Enumerator.Objects.Document, iObjectId, Enumerator.Document.Security.CHANGE, moBaton.msLoginName, false) == Enumerator.SecurityAccess.Denied)
                            {
                                bSuccess = false;
                            }

                            oMyDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oMyDataSet, "IDOC_ID", Enumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            // Only an UnknownError from the lookup ends validation immediately.
                            // Any other non-successful code falls through to the status test with
                            // the value it left.
                            if (DBManager.GetFieldValue("DOC_INFO", "DOC_STATUS", ref iDocObsoleteFlag, oMyDataSet) == Enumerator.ReturnCode.UnknownError)
                            {
                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.DocumentManagement,
                                       (int)Enumerator.Document.ENU_DOC_MSGS.DOC_UNAVALIBLE_TO_OPERATED), "", -1, -1, "");
                                bSuccess = false;
                                return iReturnValue;
                            }
                            // DOC_STATUS 0 queues INACTIVE_DOCUMENT.
                            if (iDocObsoleteFlag == 0)
                            {
                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                     (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INACTIVE_DOCUMENT), "", -1, -1, "");
                                bSuccess = false;
                            }
                        }
                        else if (iObjectType == ((int)(Enumerator.ChangeProposal.ObjectType.PARTMASTER)))
                        {
                            oMyDataSet = new DataSet();

                            szParams = new List<string>();
                            szSQLs = new List<string>();
                            szParams.Add(iObjectId.ToString());
                            // The request row has already been read, so oBODataSet is replaced
                            // here by the part-master lookup from the Part module's SQL.
                            szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.Part, (int)Enumerator.ChangeManagement.WrenchObjects.GET_CRPARTMASTER, szParams));
                            oBODataSet = DBManager.GetData(szSQLs, false);
                            // A missing dataset or table ends validation at once with
                            // INACTIVE_PART. A table with no rows still passes.
                            if (oBODataSet == null || (oBODataSet != null && oBODataSet.Tables.Count == 0))
                            {

                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                     (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INACTIVE_PART), "", -1, -1, "");
                                bSuccess = false;
                                return iReturnValue;
                            }
                            CSecurity oSecurity = new CSecurity(ref moBaton);
                            // PART_SAVE access on the part must be Granted.
                            if (oSecurity.CheckSecurity(Enumerator.Objects.Part, iObjectId, Enumerator.Part.Security.PART_SAVE, moBaton.msLoginName, false) != Enumerator.SecurityAccess.Granted)
                            {
                                bSuccess = false;
                            }
                        }
                        else if (iObjectType == ((int)(Enumerator.ChangeProposal.ObjectType.TRAINING)))
                        {
                            CSecurity oSecurity1 = new CSecurity(ref moBaton);
                            // Training requests are checked against Objects.Part with PART_SUBMIT
                            // access, using the request's object id.
                            if (oSecurity1.CheckSecurity(Enumerator.Objects.Part, iObjectId, Enumerator.Part.Security.PART_SUBMIT, moBaton.msLoginName, false) != Enumerator.SecurityAccess.Granted)
                            {
                                bSuccess = false;
                            }


                            oMyDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oMyDataSet, "PART_ID", Enumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            // An UnknownError while reading GENO_KEY ends validation at once with
                            // INVALID_PARTMASTER.
                            if (DBManager.GetFieldValue("PART_MASTER", "GENO_KEY", ref iDocObsoleteFlag, oMyDataSet) == Enumerator.ReturnCode.UnknownError)
                            {
                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                   (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_PARTMASTER), "", -1, -1, "");
                                bSuccess = false;
                                return iReturnValue;
                            }
                        }


                        // Runs for every request that was found, whatever its object type.
                        if (iFor == (int)(Enumerator.ChangeManagement.Status.REJECTED))
                        {
                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                                   (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.ALREADY_REJECTED), "", -1, -1, "");
                            bSuccess = false;
                        }
                    }

                }
                // Successful only if no CR-level or request-level check cleared bSuccess.
                if (bSuccess)
                {
                    iReturnValue = Enumerator.ReturnCode.Successful;

                }

            }
            catch (Exception ex)
            {
                sError = new List<string>();
                sError.Add(ex.Message);
                // The exception text goes into the UNKNOWN_ERROR message. The return value stays
                // UnknownError.
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                        (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.UNKNOWN_ERROR, sError), "", -1, -1, "");
            }
            finally
            {
                // Logs the exit on every path, including the several early returns inside the try
                // block.
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Exit);
                szSQLs = null;
                Diagnostics = null;
                DBManager = null;
                oMyDataSet = null;
                sError = null;
                szParams = null;
                oBODataSet = null;
                oAssigneesSet = null;
                oRequestDataSet = null;
                oApproversSet = null;

            }
            return iReturnValue;
        }
        #endregion

        #region "Reject Request"
        /// <summary>
        /// Public entry point for rejecting requests on a CR. The messages queued by validation
        /// stay in moBaton.Messages for the caller to read. Each database change is collected first
        /// and then run in one ExecuteSQL call, so nothing is written until every request's
        /// statements have been built.
        /// </summary>
        public Enumerator.ReturnCode RejectRequest(CRRequests oCRRequestProcess)
        {
            Enumerator.ReturnCode iReturnValue = Enumerator.ReturnCode.UnknownError;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            List<string> sError = null;
            DataSet oMyDataSet = null;
            List<String> szParams = null;
            List<string> szSQLs = null;
            CTools oCTools = null;
            string szSql = string.Empty;
            int iCr_Id = -1;
            int iReqId = -1;
            try
            {
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Entry);
                DBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                if (oCRRequestProcess == null)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                       (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.INVALID_ARGUMENT_INPUT), "", -1, -1, "");
                    return iReturnValue;
                }

                // ValidateRejectRequest returns only UnknownError or Successful, so in practice
                // the rejection goes ahead only when validation succeeds.
                Enumerator.ReturnCode iRtnValue = ValidateRejectRequest(oCRRequestProcess);

                if (iRtnValue == Enumerator.ReturnCode.UnknownError)
                    return Enumerator.ReturnCode.UnknownError;

                // Created once, outside the loop, so statements from all requests collect into one
                // batch. Example: two requests give six statements, each request adding two
                // updates and then one comment insert.
                szSQLs = new List<string>();
                CWorkflow oWF = new CWorkflow(ref moBaton);
                Int32.TryParse(oCRRequestProcess.CR_ID.ToString(), out iCr_Id);

                for (int iFor = 0; iFor < oCRRequestProcess.cRRequestList.Count; iFor++)
                {
                    oMyDataSet = new DataSet();
                    // Builds the SET clause: REJECTED status, the current time, and the user id.
                    // REJECTED_REMARKS is added only when COMMENTS is not null, so a null comment
                    // leaves that column out of the update.
                    CSQLManager.MakeParm(ref oMyDataSet, "REQUEST_STATUS",  Enumerator.DBManager.DataTypes.Integer,((int)(Enumerator.ChangeManagement.RequestUpload.REJECTED)).ToString(), Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oMyDataSet, "REJECTED_ON", Enumerator.DBManager.DataTypes.DateTime,  oCTools.GetDate(Enumerator.TimeAccuracy.Exact, false),  Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oMyDataSet, "REJECTED_BY", Enumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    if (oCRRequestProcess.cRRequestList[iFor].COMMENTS != null)
                        CSQLManager.MakeParm(ref oMyDataSet, "REJECTED_REMARKS", Enumerator.DBManager.DataTypes.String, oCRRequestProcess.cRRequestList[iFor].COMMENTS.ToString(), Enumerator.DBManager.DBOperators.Equal);

                    // The SET clause is built from these parameters together with the client's
                    // time zone from moBaton.
                    szSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oMyDataSet);
                    szParams = new List<string>();
                    // Parameter order is SET clause, CR id, request id. Both update statements
                    // take this same list.
                    szParams.Add(szSql);
                    
                    szParams.Add(iCr_Id.ToString());
                    // The update uses the raw REQUEST_ID text, while the comment insert below uses
                    // the parsed iReqId.
                    szParams.Add(oCRRequestProcess.cRRequestList[iFor].REQUEST_ID.ToString());
                    szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.ChangeManagement, (int)Enumerator.ChangeManagement.RequestUpload.UPDATE_REJECTREQUEST, szParams));
                    szSQLs.Add(CSQLManager.GetSQL(Enumerator.Modules.ChangeManagement, (int)Enumerator.ChangeManagement.RequestUpload.UPDATE_RUPROCESSREJECT, szParams));
                    // A new comment id is taken for each request while the batch is being built,
                    // before any statement runs.
                    int iId = GetNextId(Enumerator.ChangeProposal.Identifiers.COMMENT);
                    Int32.TryParse(oCRRequestProcess.cRRequestList[iFor].REQUEST_ID.ToString(), out iReqId);
                    // A fresh set keeps the comment columns separate from the SET parameters
                    // above.
                    oMyDataSet = new DataSet();

                    CSQLManager.MakeParm(ref oMyDataSet, "REQUEST_ID", Enumerator.DBManager.DataTypes.Integer, iReqId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oMyDataSet, "COMMENT_ID", Enumerator.DBManager.DataTypes.Integer, iId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oMyDataSet, "COMMENT_TYPE", Enumerator.DBManager.DataTypes.Integer, ((int)Enumerator.ChangeManagement.CommentType.REJECTED).ToString(), Enumerator.DBManager.DBOperators.Equal);
                    // A null comment becomes an empty string here, unlike REJECTED_REMARKS, which
                    // is left out.
                    CSQLManager.MakeParm(ref oMyDataSet, "COMMENT", Enumerator.DBManager.DataTypes.String, oCRRequestProcess.cRRequestList[iFor].COMMENTS == null ? string.Empty : oCRRequestProcess.cRRequestList[iFor].COMMENTS.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oMyDataSet, "COMMENTED_BY", Enumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                    // This timestamp comes from a separate GetDate call, so it can differ slightly
                    // from REJECTED_ON.
                    CSQLManager.MakeParm(ref oMyDataSet, "COMMENTED_ON", Enumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(Enumerator.TimeAccuracy.Exact, false), Enumerator.DBManager.DBOperators.Equal);
                    // Builds the statement for the CR_REQUEST_COMMENTS table from the columns
                    // above and adds it after that request's two updates.
                    szSQLs.Add(CSQLManager.GetSQL("CR_REQUEST_COMMENTS", oMyDataSet));
                    

                }
                // An empty request list builds no SQL, so the method returns UnknownError without
                // adding a message here.
                if (szSQLs.Count > 0)
                {
                    // If the batch fails, the method returns UnknownError at once. Success is set
                    // only after ExecuteSQL reports Successful.
                    if (DBManager.ExecuteSQL(szSQLs) != Enumerator.ReturnCode.Successful)
                        return Enumerator.ReturnCode.UnknownError;
                    iReturnValue = Enumerator.ReturnCode.Successful;
                }

            }
            catch (Exception ex)
            {
                sError = new List<string>();
                sError.Add(ex.Message);
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Enumerator.Modules.ChangeManagement,
                        (int)Enumerator.ChangeManagement.ENU_CHG_MNG.MSGS_ERROR_ID.UNKNOWN_ERROR, sError), "", -1, -1, "");
            }

            finally
            {
                // Logs the exit on every path, including the early returns after validation and
                // after a failed batch.
                Diagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                DBManager = null;
                szSQLs = null;
                oCTools = null;
                szParams = null;
                sError = null;
            }
            return iReturnValue;
        }

        #endregion
    }
}
