/*
 * Four CTender members validate and carry out two tender changes: removing a recommendation and
 * attaching a file or document to a recommendation. Each worker method (RemoveRecommendation,
 * AddRecommendationAttachment) first calls its Validate counterpart and stops when that returns
 * ucSQLFailed. Outcomes come back as a ReturnCode, while failure reasons and caught exceptions are
 * added to the shared moBaton.Messages collection. Writes are queued as SQL strings and run in one
 * ExecuteSQL call, and the audit entries gathered along the way are logged only after that call
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Budget;
using static Wrench_Shared.CEnumerator.Utilities;
using Wrench_DataContract.Document;
using System.Web;
using System.Web.Services.Protocols;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CTender
    {
        #region "Private Variables "
        #endregion

        /// <summary>
        /// Looks up the recommendation's tender, requires Modify access to it, and reads its
        /// status. Returns ucSuccess only when the input is non-null, ValidateInputData does not
        /// return ucSQLFailed, access is granted, and the tender status is neither 10 nor 11.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveRecommendation(Wrench_DataContract.Tender.TenderRecommendation oRemoveTenderRecommendation)
        {
            // Result starts as a failure so that every early return reports ucSQLFailed. Only the
            // last step of the try block sets success.
            CEnumerator.ReturnCode Result = CEnumerator.ReturnCode.ucSQLFailed;
            CDiagnostics olDiag = null;
            CDBManager olDb = null;
            CTools olTools = null;
            List<string> asErrorMessage = null;
            CUtility olutility = null;
            int iStatusId = -1;
            int iTenderId = -1;
            List<string> asParam;
            bool bEnableValidation = true;
            DataSet moDataSet = null;
            try
            {
                olDiag = new CDiagnostics(ref moBaton);
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                olDb = new CDBManager(ref moBaton);
                olTools = new CTools(ref moBaton);
                olutility = new CUtility(ref moBaton);
                // A null request adds BIZLOGIC message 2 and fails. The finally block still runs
                // the Exit diagnosis.
                if (oRemoveTenderRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                    return Result;
                }
                // Only ucSQLFailed stops validation here; any other code from ValidateInputData
                // lets it continue.
                if(olutility.ValidateInputData(oRemoveTenderRecommendation) == CEnumerator.ReturnCode.ucSQLFailed)
                {
                    return Result;
                }

                moDataSet = new DataSet();
                // A missing recommendationDetail or RECOMMENDATION_ID throws here, and the catch
                // block reports it as BIZLOGIC message 1.
                CSQLManager.MakeParm(ref moDataSet, "RECOMMENDATION_ID", CEnumerator.DBManager.DataTypes.ucNumber, oRemoveTenderRecommendation.recommendationDetail.RECOMMENDATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                // The tender id is read from TENDER_RECOMMENDATION by recommendation id, not taken
                // from the request.
                olDb.GetFieldValue("TENDER_RECOMMENDATION", "TENDER_ID", ref iTenderId, moDataSet);

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Without Modify access on the tender the method returns failure, and no message
                // is added in this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.TENDER, iTenderId, CEnumerator.Tender.Security.Modify, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return Result;
                }
                
                // Query 15 takes the tender id as its only parameter. TENDER_STATUS is read from
                // the first row of the first table.
                asParam = new List<string> { iTenderId.ToString() };
                List<SQL> SQLs = new List<SQL>();
                SQLs.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 15),
                    Parameter = asParam
                });
                moDataSet = new DataSet();
                // GetData may return null, which is why each level below is checked before the
                // first row is read.
                moDataSet = olDb.GetData(SQLs, false);
                if (moDataSet != null)
                {
                    if (moDataSet.Tables.Count > 0)
                    {
                        if (moDataSet.Tables[0].Rows.Count > 0)
                        {
                            // If no row comes back, iStatusId stays -1. If the value does not
                            // parse, TryParse sets it to 0. Neither value matches 10 or 11, so
                            // validation passes in both cases.
                            int.TryParse(moDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iStatusId);
                        }
                    }
                }
                // Status 10 or 11 blocks removal and adds BIZLOGIC message 73.
                if (iStatusId == 11 || iStatusId == 10)
                {
                    bEnableValidation = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 73), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                    return Result;
                }
                // The only path that clears bEnableValidation has already returned, so reaching
                // this point sets success.
                if (bEnableValidation == true)
                {
                    Result = CEnumerator.ReturnCode.ucSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above becomes BIZLOGIC message 1 carrying
                // ex.Message, and Result stays ucSQLFailed.
                asErrorMessage = new List<string>();
                asErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, asErrorMessage, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
            }
            finally
            {
                // Runs on every exit, including early returns, so each Enter diagnosis gets a
                // matching Exit.
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); olDiag = null;
                asErrorMessage = null;
            }
            return Result;
        }
        /// <summary>
        /// After validation, queues query 2017, reads the tender and origin for the recommendation,
        /// and records an audit entry on the tender. It then queues a vendor-status update to
        /// ReSolicitation (1007) and a tender-status update (1021), runs all three statements in
        /// one batch, and logs the audit.
        /// </summary>
        public CEnumerator.ReturnCode RemoveRecommendation(Wrench_DataContract.Tender.TenderRecommendation oRemoveTenderRecommendation)
        {
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.ucSQLFailed;
            CDiagnostics olDiag = new CDiagnostics(ref moBaton);
            CDBManager olDb = null;
            List<string> asErrorMessage = null;
            List<string> asSQLs;
            CTools olTools = null;
            List<string> asParam = null; ;
            int iTenderId = -1;
            DataSet moDataSet = null;
            int TenderId = -1;
            int OriginId = -1;
            string sSetStmt = string.Empty;
            List<SQL> dtaSQLs = null;
            DataSet dssetResult = null;
            List<LogDetails> AuditLogCollection = new List<LogDetails>();
            try
            {
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                olDb = new CDBManager(ref moBaton);
                olTools = new CTools(ref moBaton);
                CDocument olDocument = new CDocument(ref moBaton);
                if (oRemoveTenderRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                    return ReturnCode;
                }
                // Validation repeats the null check and also performs the security and status
                // checks. Only ucSQLFailed stops the removal.
                if (ValidateRemoveRecommendation(oRemoveTenderRecommendation) == CEnumerator.ReturnCode.ucSQLFailed)
                {
                    return ReturnCode;
                }
                // Despite its name, iTenderId holds the RECOMMENDATION_ID, and this value keys
                // queries 2017 and 79.
                iTenderId = oRemoveTenderRecommendation.recommendationDetail.RECOMMENDATION_ID.Value;

                //Log audit Tender recommendation details.
                asSQLs = new List<string>();
                asParam = new List<string>();
                asParam.Add(iTenderId.ToString());
                // Query 2017 is only queued here, as the first of three statements in the batch;
                // nothing is executed until ExecuteSQL.
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2017, asParam));

                asParam = new List<string>();
                asParam.Add(iTenderId.ToString());
                dtaSQLs = new List<SQL>();
                dtaSQLs.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 79),
                    Parameter = asParam
                });
                dssetResult = new DataSet();
                // Query 79 maps the recommendation id to TENDER_ID and ORIGIN_ID from the first
                // row. With no row, both stay -1, and the audit entry and statements 1007 and 1021
                // are then built with -1.
                dssetResult = olDb.GetData(dtaSQLs, false);
                if (dssetResult != null)
                {
                    if (dssetResult.Tables.Count > 0)
                    {
                        if (dssetResult.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dssetResult.Tables[0].Rows[0]["TENDER_ID"].ToString(), out TenderId);
                            int.TryParse(dssetResult.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out OriginId);
                        }
                    }
                }
                // The audit entry is recorded against the tender read above.
                olTools.AuditChange(AuditLogCollection, CEnumerator.Objects.TENDER, TenderId, -1, (int)CEnumerator.OperationType.RemoveRecommendation,
                    CEnumerator.Objects.NONE, -1, -1, "TENDER_RECOMMENDATION", "TENDER_ID");
                //Update Tender Vendor Status
                moDataSet = new DataSet();
                // The vendor status is set to ReSolicitation. GetSetStatement turns this parameter
                // set into the text passed as the first parameter of statement 1007, using the
                // client time zone.
                CSQLManager.MakeParm(ref moDataSet, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.ucNumber, ((int)CEnumerator.Tender.VendorStatus.ReSolicitation).ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                sSetStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet);
                asParam = new List<string>();
                asParam.Add(sSetStmt);
                // Statement 1007 takes its parameters in this order: the set text, then the tender
                // id, then the origin id.
                asParam.Add(TenderId.ToString());
                asParam.Add(OriginId.ToString());
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, /*Procurement.ChangeVendorStatus*/1007, asParam));

                //Update Tender Status
                asParam = new List<string>();
                asParam.Add(TenderId.ToString());
                // Statement 1021 takes only the tender id and is the last statement added to the
                // batch.
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, /*Procurement.UpdateStatusReSolicitation*/1021, asParam));

                // The list always holds three statements at this point (2017, 1007, 1021), so this
                // branch is always taken.
                if (asSQLs.Count > 0)
                {
                    // If the batch fails, the method returns failure before LogOperation, so no
                    // audit entry from this call is written.
                    if (olDb.ExecuteSQL(asSQLs) == CEnumerator.ReturnCode.ucSQLFailed)
                    {
                        return ReturnCode;
                    }
                    CUtility olUtility = new CUtility(ref moBaton);
                    // The audit entry is written only after the batch has succeeded.
                    olUtility.LogOperation(AuditLogCollection);
                    ReturnCode = CEnumerator.ReturnCode.ucSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes BIZLOGIC message 1 with ex.Message, and ReturnCode stays
                // ucSQLFailed.
                asErrorMessage = new List<string>();
                asErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, asErrorMessage, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
            }
            finally
            {
                // Runs on every exit, including early returns, so each Enter diagnosis gets a
                // matching Exit.
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); olDiag = null;
                olDb = null;
                asSQLs = null;
                olTools = null;
                asErrorMessage = null;
            }
            return ReturnCode;
        }
        /// <summary>
        /// Checks the request and requires Modify access on the tender named by the attachment. For
        /// DOCUMENTS objects it also requires either an OBJECT_ID found in FILE_INDEX or a
        /// non-empty FILE_NAME and FILE_URL. Other object types get no object check here; the
        /// worker checks them against DOC_INFO.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddRecommendationAttachment(Wrench_DataContract.Tender.TenderRecommendation oAddAttachRecommendation)
        {
            CEnumerator.ReturnCode Result = CEnumerator.ReturnCode.ucSQLFailed;
            CDiagnostics olDiag = null;
            CDBManager olDb = null;
            CTools olTools = null;
            List<string> asErrorMessage = null;
            CUtility olUtility = null;
            bool bEnableValidation = true;

            DataSet moDataSet = null;
            int iTenderId = -1;
            try
            {
                olDiag = new CDiagnostics(ref moBaton);
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                olDb = new CDBManager(ref moBaton);
                olTools = new CTools(ref moBaton);
                olUtility = new CUtility(ref moBaton);
                if (oAddAttachRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                    return Result;
                }
                if (olUtility.ValidateInputData(oAddAttachRecommendation) == CEnumerator.ReturnCode.ucSQLFailed)
                {
                    return Result;
                }
                // Unlike the remove validation, the tender id comes straight from the attachment
                // in the request.
                iTenderId = oAddAttachRecommendation.recommendationAttachment.TENDER_ID.Value;
                CSecurity oSecurity = new CSecurity(ref moBaton);
                if (oSecurity.CheckSecurity(CEnumerator.Objects.TENDER, iTenderId, CEnumerator.Tender.Security.Modify, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return Result;
                }
                
                if (oAddAttachRecommendation.recommendationAttachment.OBJECT_TYPE == (int)CEnumerator.Document.ObjectTypes.DOCUMENTS)
                {
                    // A positive OBJECT_ID refers to an indexed file. A zero, negative or null id
                    // (a lifted comparison is false) falls through to the name and URL check.
                    if (oAddAttachRecommendation.recommendationAttachment.OBJECT_ID > 0)
                    {
                        moDataSet = new DataSet();
                        CSQLManager.MakeParm(ref moDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.ucNumber, oAddAttachRecommendation.recommendationAttachment.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                        // When no FILE_INDEX row matches, FILEINDEX message 312 is added and the
                        // flag is cleared, but the method continues to the final check.
                        if(olDb.GetRowCount("FILE_INDEX", "FILE_ID", moDataSet) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEINDEX, 312), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                            bEnableValidation = false;
                        }
                    }
                    else if(oAddAttachRecommendation.recommendationAttachment.FILE_NAME.Length <= 0 || oAddAttachRecommendation.recommendationAttachment.FILE_URL.Length <= 0)
                    {
                        // Reached when OBJECT_ID is not positive and FILE_NAME or FILE_URL is
                        // empty. A null FILE_NAME or FILE_URL throws on Length instead and is
                        // reported through the catch block as message 1.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEINDEX, 428), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                        bEnableValidation = false;
                    }
                }
                // If either branch cleared the flag, Result stays ucSQLFailed, and the reason is
                // already in the messages.
                if (bEnableValidation == true)
                {
                    Result = CEnumerator.ReturnCode.ucSuccess;
                }
            }
            catch (Exception ex)
            {
                asErrorMessage = new List<string>();
                asErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, asErrorMessage, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
            }
            finally
            {
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); olDiag = null;
                asErrorMessage = null;
            }
            return Result;
        }
        /// <summary>
        /// After validation, resolves the object to attach, takes a new attachment id, builds a
        /// TENDER_RECOMMENDATION_ATTACHMENTS statement and an audit entry with operation 25, then
        /// runs the statement and logs the audit.
        /// </summary>
        public CEnumerator.ReturnCode AddRecommendationAttachment(Wrench_DataContract.Tender.TenderRecommendation oAddAttachRecommendation)
        {
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.ucSQLFailed;
            CDiagnostics olDiag = new CDiagnostics(ref moBaton);
            CDBManager olDb = null;
            List<string> asErrorMessage = null;
            List<string> asSQLs;
            CTools olTools = null;
            DataSet moDataSet = null;
            int iDocumentId = -1;
            int iRevNo = -1;
            CDocument oDocument = null;
            bool bDocOk = true;
            List<LogDetails> AuditLogCollection = new List<LogDetails>();
            try
            {
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                olDb = new CDBManager(ref moBaton);
                olTools = new CTools(ref moBaton);
                if (oAddAttachRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                    return ReturnCode;
                }
                if (ValidateAddRecommendationAttachment(oAddAttachRecommendation) == CEnumerator.ReturnCode.ucSQLFailed)
                {
                    return ReturnCode;
                }
                asSQLs = new List<string>();
                oDocument = new CDocument(ref moBaton);

                if (oAddAttachRecommendation.recommendationAttachment.OBJECT_TYPE == (int)CEnumerator.Document.ObjectTypes.DOCUMENTS)
                {
                    moDataSet = new DataSet();
                    iDocumentId = -1;
                    // A non-empty FILE_URL always goes through ManageFile, even when a positive
                    // OBJECT_ID was also supplied.
                    if (oAddAttachRecommendation.recommendationAttachment.FILE_URL != null && oAddAttachRecommendation.recommendationAttachment.FILE_URL.Length > 0)
                    {
                        // ManageFile stores the file as a MANUAL_ATTACHMENT and returns the new id
                        // through iDocumentId. On failure bDocOk is cleared, and the statement is
                        // still built but never executed.
                        if (oDocument.ManageFile(CEnumerator.Document.DocumentType.MANUAL_ATTACHMENT,
                                                oAddAttachRecommendation.recommendationAttachment.FILE_NAME,
                                                oAddAttachRecommendation.recommendationAttachment.FILE_URL, "",
                                                (int)CEnumerator.FileAccessType.ucdbsDefault, ref iDocumentId, "", -1,
                                                "", "") == CEnumerator.ReturnCode.ucSQLFailed)
                            bDocOk = false;
                    }
                    else
                    {
                        // Reached only when FILE_URL is null or empty. Validation rejects that
                        // case unless OBJECT_ID is positive and exists in FILE_INDEX, so Value is
                        // set here.
                        iDocumentId = oAddAttachRecommendation.recommendationAttachment.OBJECT_ID.Value;
                    }
                }
                else
                {
                    moDataSet = new DataSet();
                    // For any other object type, OBJECT_ID is looked up as IDOC_ID in DOC_INFO to
                    // get its INT_REV_NO. If the lookup fails, DOCUMENTSYSTEM message 26 is added
                    // and the method returns before an attachment id is requested.
                    CSQLManager.MakeParm(ref moDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.ucNumber, oAddAttachRecommendation.recommendationAttachment.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                    if (olDb.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iRevNo, moDataSet) != CEnumerator.ReturnCode.ucSuccess)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTSYSTEM, /*Document Does Not Exist*/26), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
                        return ReturnCode;
                    }
                }
                // This single id keys both the new row and the audit filter built below.
                int iAttachOperationId = GetNextId(CEnumerator.Tender.Identifiers.RECOMMENDATION_ATTACHMENT, 1);
                moDataSet = new DataSet();
                CSQLManager.MakeParm(ref moDataSet, "RECOMMENDATION_ATTACHMENT_ID", CEnumerator.DBManager.DataTypes.ucNumber, iAttachOperationId.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                CSQLManager.MakeParm(ref moDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.ucNumber, oAddAttachRecommendation.recommendationAttachment.TENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                if (oAddAttachRecommendation.recommendationAttachment.OBJECT_TYPE == (int)CEnumerator.Document.ObjectTypes.DOCUMENTS)
                {
                    // DOCUMENTS rows store the resolved iDocumentId and have no OBJECT_REV_NO.
                    // Other object types store the request's OBJECT_ID together with its revision.
                    CSQLManager.MakeParm(ref moDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.ucNumber, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                }
                else
                {
                    CSQLManager.MakeParm(ref moDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.ucNumber, oAddAttachRecommendation.recommendationAttachment.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                    CSQLManager.MakeParm(ref moDataSet, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.ucNumber, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                }

                CSQLManager.MakeParm(ref moDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.ucNumber, oAddAttachRecommendation.recommendationAttachment.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                // DESCRIPTION is added only when it is non-empty; otherwise the parameter set has
                // no DESCRIPTION entry.
                if (!string.IsNullOrEmpty(oAddAttachRecommendation.recommendationAttachment.DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref moDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.ucString, oAddAttachRecommendation.recommendationAttachment.DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                }
                // The row records the current moBaton user and a timestamp taken at one-second
                // accuracy.
                CSQLManager.MakeParm(ref moDataSet, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.ucNumber, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.ucEqual);
                CSQLManager.MakeParm(ref moDataSet, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.ucDate, olTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.ucEqual);
                // This is the only statement queued, so asSQLs always holds one entry at this
                // point.
                asSQLs.Add(CSQLManager.GetSQL("TENDER_RECOMMENDATION_ATTACHMENTS", moDataSet));

                olTools.AuditChange(AuditLogCollection, CEnumerator.Objects.TENDER, oAddAttachRecommendation.recommendationAttachment.TENDER_ID.Value, -1, 25,
                    CEnumerator.Objects.NONE, -1, -1, "TENDER_RECOMMENDATION_ATTACHMENTS", "",
                    "TENDER_ID = " + oAddAttachRecommendation.recommendationAttachment.TENDER_ID.ToString() + " AND RECOMMENDATION_ATTACHMENT_ID = " + iAttachOperationId.ToString(),
                    null, string.Empty, false);
                // The non-short-circuit & still works here because neither side has side effects.
                // When bDocOk is false the batch and the audit log are skipped, ReturnCode stays
                // ucSQLFailed, and no message is added here.
                if (asSQLs.Count > 0 & bDocOk)
                {
                    if (olDb.ExecuteSQL(asSQLs) == CEnumerator.ReturnCode.ucSQLFailed)
                    {
                        // If execution fails, the method returns before LogOperation, so the audit
                        // entry is never written.
                        return ReturnCode;
                    }
                    CUtility olUtility = new CUtility(ref moBaton);
                    olUtility.LogOperation(AuditLogCollection);
                    ReturnCode = CEnumerator.ReturnCode.ucSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes BIZLOGIC message 1 with ex.Message, and ReturnCode stays
                // ucSQLFailed.
                asErrorMessage = new List<string>();
                asErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, asErrorMessage, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ucUnknown);
            }
            finally
            {
                olDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); olDiag = null;
                olDb = null;
                asSQLs = null;
                olTools = null;
                asErrorMessage = null;
            }
            return ReturnCode;
        }
    }
}
