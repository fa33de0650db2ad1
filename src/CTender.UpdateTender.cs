/*
 * Applies a multi-part tender update section by section, and checks attachment changes before they
 * are saved. UpdateTender runs each non-empty section of the request in a fixed order: properties,
 * settings, attachments, bill of quantities, vendors, management team, then bid evaluators. It
 * hands each section to its own method and stops at the first one that returns GeneralizedError,
 * so sections already applied stay applied. It also tracks the tender id, taken from the request
 * for new rows and looked up from the stored row for edits and deletes, because the BOQ status
 * update and the final tender read need it. ValidateManageTenderAttachments finds the tender's
 * status, category and order id from the first attachment row, checks that later rows belong to
 * the same tender, then applies permission checks chosen by status and category, and a description
 * rule for added addenda.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns GeneralizedError for a null request, when any section method returns
        /// GeneralizedError, or when the BOQ status update fails; it returns Success when it
        /// reaches the end of the try block, even if no section was present. Problems are reported
        /// as messages on moBaton rather than thrown.
        /// </summary>
        public CEnumerator.ReturnCode UpdateTender(Tender oUpdateTender)
        {
            // Starts as a failure so that every early return reports failure unless a later step
            // assigns something else.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.GeneralizedError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> saMsgParam = null;
            string sMsg = string.Empty;
            DataSet recordSet = new DataSet();
            // -1 means the tender is not yet known. Each later section that resolves an id
            // overwrites it, so the last section present wins: details with TENDER_ID 12 followed
            // by a vendor ADD row with TENDER_ID 15 leave 15.
            int iTenderId = -1;
            int iTenderId2 = -1;
            string tenderRefNo = string.Empty;
            string jsonOldVersionObject = string.Empty;
            List<string> saDBParam = null;
            List<SQL> tmpLstSQL = null;
            DataSet oTenderAttachmentDataSet = null;
            List<string> saSQL = null;

            try
            {
                // wrench diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                // create instance of DBManager object
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request adds the missing-parameter message and returns the initial
                // GeneralizedError before any section runs.
                if (oUpdateTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.Message.MSG_PARAM_MISSING), "",
                           (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
                    return iRetVal;
                }
                if (oUpdateTender.tenderDetails != null)
                {
                    // The id is copied only when set; otherwise the value stays as it was.
                    if (oUpdateTender.tenderDetails.TENDER_ID != null) iTenderId = (int)oUpdateTender.tenderDetails.TENDER_ID;

                    // The whole request is passed, not just the details. Only GeneralizedError
                    // stops the run; any other code falls through to the next section.
                    iRetVal = UpdateTenderProperties(oUpdateTender);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        return iRetVal;
                    }
                }
                if (oUpdateTender.tenderSettings != null)
                {
                    if (oUpdateTender.tenderSettings.TENDER_ID != null) iTenderId = (int)oUpdateTender.tenderSettings.TENDER_ID;

                    iRetVal = UpdateTenderSettings(oUpdateTender);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        return iRetVal;
                    }
                }
                // Only the first row's OPERATION_ID decides how the tender id is found, but the
                // whole list is then handed to ManageTenderAttachments.
                if (oUpdateTender.tenderAttachment != null && oUpdateTender.tenderAttachment.Count > 0)
                {
                    if (oUpdateTender.tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                    {
                        // For an addition the attachment is not stored yet, so the tender id comes
                        // straight from the request row.
                        iTenderId = (int)oUpdateTender.tenderAttachment[0].TENDER_ID;
                    }
                    else if (oUpdateTender.tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.EDIT
                        || oUpdateTender.tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE
                        || oUpdateTender.tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE_CHECK)
                    {
                        // For edit, delete and delete-check, the stored attachment is looked up by
                        // its id to find the tender that owns it.
                        saDBParam = new List<string>();
                        saDBParam.Add(oUpdateTender.tenderAttachment[0].TENDER_ATTACHMENT_ID.ToString());
                        tmpLstSQL = new List<SQL>();
                        tmpLstSQL.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_ID_DATA_BY_TENDER_ATTACHMENT_ID),
                            Parameter = saDBParam
                        });
                        oTenderAttachmentDataSet = new DataSet();
                        // GetData's result replaces the empty DataSet. The guard below leaves
                        // iTenderId unchanged when the result is null, has no table, or has no
                        // row.
                        oTenderAttachmentDataSet = oDBManager.GetData(tmpLstSQL, false);
                        if (oTenderAttachmentDataSet != null && oTenderAttachmentDataSet.Tables.Count > 0 && oTenderAttachmentDataSet.Tables[0].Rows.Count > 0)
                        {

                            // int.TryParse sets iTenderId to 0 when the value cannot be parsed,
                            // for example a DBNull that prints as an empty string. The positive-id
                            // check before the final read then skips that read.
                            int.TryParse(oTenderAttachmentDataSet.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iTenderId);
                        }
                    }
                    // The lookup above runs first, so on a delete the attachment row still exists
                    // when its tender id is read.
                    iRetVal = ManageTenderAttachments(oUpdateTender.tenderAttachment);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        return iRetVal;
                    }
                }
                if (oUpdateTender.tenderBOQ != null && oUpdateTender.tenderBOQ.Count > 0)
                {
                    // Same id-resolution pattern as the attachment section, keyed on the BOQ row
                    // id.
                    if (oUpdateTender.tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                    {
                        iTenderId = (int)oUpdateTender.tenderBOQ[0].TENDER_ID;
                    }
                    else if (oUpdateTender.tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.EDIT
                        || oUpdateTender.tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE
                        || oUpdateTender.tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE_CHECK)
                    {
                        saDBParam = new List<string>();
                        saDBParam.Add(oUpdateTender.tenderBOQ[0].TENDER_BOQ_ID.ToString());
                        tmpLstSQL = new List<SQL>();
                        tmpLstSQL.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_ID_DATA_BY_TENDER_BOQ_ID),
                            Parameter = saDBParam
                        });
                        // The attachment DataSet variable is reused here for the BOQ lookup.
                        oTenderAttachmentDataSet = new DataSet();
                        oTenderAttachmentDataSet = oDBManager.GetData(tmpLstSQL, false);
                        if (oTenderAttachmentDataSet != null && oTenderAttachmentDataSet.Tables.Count > 0 && oTenderAttachmentDataSet.Tables[0].Rows.Count > 0)
                        {

                            int.TryParse(oTenderAttachmentDataSet.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iTenderId);
                        }
                    }
                    // ManageBOQ receives every BOQ row, whatever their individual operations.
                    iRetVal = ManageBOQ(oUpdateTender.tenderBOQ);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        return iRetVal;
                    }
                    //Process BOQ Status
                    saDBParam = new List<string>();
                    // The BOQ status is recalculated for whatever tender id is current. That is
                    // the one resolved from the BOQ rows, or, if that lookup found no row, the
                    // value left by an earlier section.
                    saSQL = new List<string>();
                    saDBParam.Add(iTenderId.ToString());
                    // This GetSQL overload takes the parameters directly and yields a string for
                    // ExecuteSQL, whereas the lookups pair query text and parameters in a SQL
                    // object for GetData.
                    saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.UPDATE_TENDER_BOQ_STATUS, saDBParam));
                    if (saSQL.Count > 0)
                    {
                        // A failed status update returns GeneralizedError; sections already
                        // applied are not rolled back.
                        if (oDBManager.ExecuteSQL(saSQL) == CEnumerator.ReturnCode.Success)
                        {
                            iRetVal = CEnumerator.ReturnCode.Success;
                        }
                        else
                        {
                            iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                            return iRetVal;
                        }
                    }
                }
                if (oUpdateTender.tenderVendor != null && oUpdateTender.tenderVendor.Count > 0)
                {
                    // Vendors accept only ADD, EDIT and DELETE here. A first vendor row with any
                    // other operation leaves iTenderId unchanged, but the list is still passed to
                    // ManageVendor.
                    if (oUpdateTender.tenderVendor[0].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                    {
                        iTenderId = (int)oUpdateTender.tenderVendor[0].TENDER_ID;
                    }
                    else if (oUpdateTender.tenderVendor[0].OPERATION_ID == (int)CEnumerator.Operations.EDIT
                       || oUpdateTender.tenderVendor[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE)
                    {
                        saDBParam = new List<string>();
                        saDBParam.Add(oUpdateTender.tenderVendor[0].TENDER_VENDOR_ID.ToString());
                        tmpLstSQL = new List<SQL>();
                        tmpLstSQL.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_ID_DATA_BY_TENDER_VENDOR_ID),
                            Parameter = saDBParam
                        });
                        oTenderAttachmentDataSet = new DataSet();
                        oTenderAttachmentDataSet = oDBManager.GetData(tmpLstSQL, false);
                        if (oTenderAttachmentDataSet != null && oTenderAttachmentDataSet.Tables.Count > 0 && oTenderAttachmentDataSet.Tables[0].Rows.Count > 0)
                        {

                            int.TryParse(oTenderAttachmentDataSet.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iTenderId);
                        }
                    }
                    iRetVal = ManageVendor(oUpdateTender.tenderVendor);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        return iRetVal;
                    }
                }

                // The management team and bid evaluator sections do not change iTenderId, so they
                // have no effect on the tender read below.
                if (oUpdateTender.tenderManagementTeam != null && oUpdateTender.tenderManagementTeam.Count > 0)
                {
                    iRetVal = ManageTenderManagementTeam(oUpdateTender.tenderManagementTeam);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                        return iRetVal;
                    }
                }

                if (oUpdateTender.tenderBidEvaluators != null && oUpdateTender.tenderBidEvaluators.Count > 0)
                {
                    iRetVal = ManageTenderBidEvaluators(oUpdateTender.tenderBidEvaluators);
                    if (iRetVal == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                        return iRetVal;
                    }
                }
                //Read Old Version
                if (iTenderId > 0)
                {
                    saDBParam = new List<string>();
                    saDBParam.Add(iTenderId.ToString());
                    tmpLstSQL = new List<SQL>();
                    tmpLstSQL.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_BY_TENDER_ID),
                        Parameter = saDBParam
                    });
                    recordSet = new DataSet();
                    // The query is parameterised by the tender id alone; only the first returned
                    // row is read.
                    recordSet = oDBManager.GetData(tmpLstSQL, false);
                    if (recordSet != null && recordSet.Tables.Count > 0 && recordSet.Tables[0].Rows.Count > 0)
                    {
                        tenderRefNo = recordSet.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                        // As with the other TryParse calls, an unparsable INT_REV_NO leaves
                        // iTenderId2 at 0.
                        int.TryParse(recordSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iTenderId2);
                    }
                }

                // Reached only when no section asked to stop, so a request with no sections at all
                // also ends here with Success.
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. iRetVal is not reset in this
                // block, so the method returns the last value assigned before the exception was
                // raised.
                saMsgParam = new List<string>();
                saMsgParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, (int)
                  CEnumerator.Tender.Message.EXCEPTION_FUNCTION, saMsgParam), "",
                  (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
            }
            finally
            {
                // wrench diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                // clean up memory
                oDiagnostics = null;
                // The finally block runs on every path, including each early return, so the
                // FunctionEnd diagnosis always pairs with the FunctionBegin one.
                oDBManager = null;
                saMsgParam = null;
                recordSet = new DataSet();
            }

            return iRetVal;
        }

        /// <summary>
        /// Checks a list of attachment changes without saving anything. It returns Success only
        /// when the tender is resolved to an accepted status, every later edited or deleted row
        /// belongs to the same tender, the permission checks pass, and every added addenda row has
        /// a description. Otherwise it returns GeneralizedError, including when an exception is
        /// caught.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageTenderAttachments(List<TenderAttachment> tenderAttachment)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            // Stays GeneralizedError until the final assignment, so every early return and the
            // catch path report failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.GeneralizedError;
            List<string> saMsgParam = null;
            CUtility oUtility = null;


            // If the tender lookup finds no row, these keep -1. The later status and permission
            // checks then run with those values.
            int iStatus = -1;
            int iProjectId = -1;
            int categoryId = -1;

            List<string> saSQL = null;
            List<SQL> tmpLstSQL = null;
            DataSet recordSet = null;
            // The order id is the object id passed to each project security check.
            int iOrderId = -1;
            List<TenderAttachment> lstRevision;
            // Cleared by the addenda rule; when false, the method keeps the initial
            // GeneralizedError.
            bool allowProceed = true;


            try
            {
                // wrench diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                // create instance of DBManager object
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // A null list adds the missing-parameter message and returns immediately.
                if (tenderAttachment == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.Message.MSG_PARAM_MISSING), "",
                        (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
                    return iRetVal;
                }
                // Returns without adding its own message when ValidateInputData reports
                // GeneralizedError.
                if (oUtility.ValidateInputData(tenderAttachment) == CEnumerator.ReturnCode.GeneralizedError)
                {
                    return iRetVal;
                }
                // The first row decides how the tender is found. If an empty list gets past
                // ValidateInputData, this index throws and the catch block reports the exception.
                if (tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                {
                    // For an addition, iProjectId holds the tender id taken from the request, and
                    // the tender detail query supplies order, status and category.
                    iProjectId = (int)tenderAttachment[0].TENDER_ID;
                    saSQL = new List<string>();
                    saSQL.Add(iProjectId.ToString());
                    tmpLstSQL = new List<SQL>();
                    tmpLstSQL.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_DETAIL_BY_TENDER_ID),
                        Parameter = saSQL
                    });
                    recordSet = new DataSet();
                    recordSet = oDBManager.GetData(tmpLstSQL, false);
                    if (recordSet != null && recordSet.Tables.Count > 0 && recordSet.Tables[0].Rows.Count > 0)
                    {

                        int.TryParse(recordSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(recordSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iStatus);
                        int.TryParse(recordSet.Tables[0].Rows[0]["CATEGORY"].ToString(), out categoryId);
                    }
                }
                else if (tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.EDIT
                    || tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE
                    || tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.DELETE_CHECK)
                {
                    // For edit, delete and delete-check, the same four values come from the stored
                    // attachment row, found by its id.
                    saSQL = new List<string>();
                    saSQL.Add(tenderAttachment[0].TENDER_ATTACHMENT_ID.ToString());
                    tmpLstSQL = new List<SQL>();
                    tmpLstSQL.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_ID_DATA_BY_TENDER_ATTACHMENT_ID),
                        Parameter = saSQL
                    });
                    recordSet = new DataSet();
                    recordSet = oDBManager.GetData(tmpLstSQL, false);
                    if (recordSet != null && recordSet.Tables.Count > 0 && recordSet.Tables[0].Rows.Count > 0)
                    {

                        int.TryParse(recordSet.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iProjectId);
                        int.TryParse(recordSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(recordSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iStatus);
                        int.TryParse(recordSet.Tables[0].Rows[0]["CATEGORY"].ToString(), out categoryId);
                    }
                }

                // Every further row that changes a stored attachment must belong to the same
                // tender as the first row; added rows are saved on the first row's tender.
                for (int j = 1; j < tenderAttachment.Count; j++)
                {
                    // Starts at -1, and a failed parse yields 0. Either way an unresolved row
                    // fails the comparison below unless iProjectId holds the same value. Example:
                    // first row attachment 40 on tender 7, second row attachment 41 on tender 9; 9
                    // differs from 7, so the message is added and the method returns
                    // GeneralizedError.
                    int iRowTenderId = -1;
                    if (tenderAttachment[j].OPERATION_ID == (int)CEnumerator.Operations.EDIT
                        || tenderAttachment[j].OPERATION_ID == (int)CEnumerator.Operations.DELETE
                        || tenderAttachment[j].OPERATION_ID == (int)CEnumerator.Operations.DELETE_CHECK)
                    {
                        saSQL = new List<string>();
                        saSQL.Add(tenderAttachment[j].TENDER_ATTACHMENT_ID.ToString());
                        tmpLstSQL = new List<SQL>();
                        tmpLstSQL.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.SQL.GET_TENDER_ID_DATA_BY_TENDER_ATTACHMENT_ID),
                            Parameter = saSQL
                        });
                        DataSet oRowDataSet = oDBManager.GetData(tmpLstSQL, false);
                        if (oRowDataSet != null && oRowDataSet.Tables.Count > 0 && oRowDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oRowDataSet.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iRowTenderId);
                        }
                    }
                    else
                    {
                        // Added rows are not looked up, because they have no stored attachment
                        // yet.
                        continue;
                    }
                    if (iRowTenderId != iProjectId)
                    {
                        // The message is fetched by its literal number rather than a named
                        // constant.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, 6), "",
                            (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
                        iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                        return iRetVal;
                    }
                }

                // For any status other than Open, the user must also pass the creator check. That
                // check happens before the status-specific checks below, and no message is added
                // here when it refuses.
                if (iStatus != (int)CEnumerator.TenderStatus.Open)
                {
                    if (CanUserDoThisOperation(iProjectId, CEnumerator.Tender.TeamOperationsPermission.IsTenderCreator) == CEnumerator.ReturnCode.GeneralizedError)
                    {
                        iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                        return iRetVal;
                    }
                }

                // Only these four statuses are accepted. Reviewed uses the permissions for
                // attachments after bids are opened on the closing date; Open, Negotiation and
                // ClosedNoContractIssued use the add-and-update permissions. Categories other than
                // Options and PostClosing pass with no security check in this block.
                if (iStatus == (int)CEnumerator.TenderStatus.Reviewed || iStatus == (int)CEnumerator.TenderStatus.Open || iStatus == (int)CEnumerator.TenderStatus.Negotiation || iStatus == (int)CEnumerator.TenderStatus.ClosedNoContractIssued)
                {
                    if (iStatus == (int)CEnumerator.TenderStatus.Reviewed)
                    {
                        if (categoryId == (int)CEnumerator.TenderCategory.Options)
                        {
                            // Each security check is made against the Project object with iOrderId
                            // and the current login name. Any result other than Granted returns
                            // GeneralizedError without adding a message here.
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.UpdateOptionalTenderAttachmentUploadOnDateClosingBidOpenedTenderProject, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                                return iRetVal;
                            }
                        }
                        else if (categoryId == (int)CEnumerator.TenderCategory.PostClosing)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.UpdateTenderPostClosingAttachmentOnDateClosingBidOpenedTenderProject, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                                return iRetVal;
                            }
                        }
                    }
                    else if (iStatus == (int)CEnumerator.TenderStatus.Open || iStatus == (int)CEnumerator.TenderStatus.Negotiation || iStatus == (int)CEnumerator.TenderStatus.ClosedNoContractIssued)
                    {
                        if (categoryId == (int)CEnumerator.TenderCategory.Options)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.AddAndUpdateOptionalTenderAttachmentTenderProject, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                                return iRetVal;
                            }
                        }
                        else if (categoryId == (int)CEnumerator.TenderCategory.PostClosing)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.AddAndUpdateTenderPostClosingAttachmentOpenTenderProject, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                                return iRetVal;
                            }
                        }
                    }
                }
                else
                {
                    // Any other status, including one left at -1 by a failed lookup if that
                    // matches no accepted status, adds the invalid-status message.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.Message.MSG_INVALID_TENDER_STATUS), "",
                        (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
                    iRetVal = CEnumerator.ReturnCode.GeneralizedError;
                    return iRetVal;
                }

                // Only added rows are checked. An Addenda-sourced row whose description is null
                // fails; an empty string passes. Example: two added rows, the second an addenda
                // with a null description, add one message and end the loop at that row.
                lstRevision = tenderAttachment.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.ADD).ToList();
                if (lstRevision != null && lstRevision.Count > 0)
                {
                    for (int i = 0; i < lstRevision.Count; i++)
                    {
                        if (lstRevision[i].SOURCE == (int)CEnumerator.TenderAttachmentSourceType.Addenda && lstRevision[i].ATTACHMENT_DESCRIPTION == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TENDER, (int)CEnumerator.Tender.Message.MSG_ATTACHMENT_DESCRIPTION), "",
                                   (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Tender, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
                            allowProceed = false;
                            break;
                        }
                    }
                }
                // Success is assigned only when no addenda row failed.
                if (allowProceed)
                    iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // This handler reports through the project module's common exception message, not
                // the tender module's. iRetVal is still GeneralizedError here.
                saMsgParam = new List<string>();
                saMsgParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_PROJECT,
                    (int)CEnumerator.Common.Message.MSG_EXCEPTION_FUNCTION, saMsgParam), "",
                    (int)CEnumerator.Errors.NoError, (int)CEnumerator.Module.Project, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GeneralizedError);
            }
            finally
            {
                // wrench diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);


                // clean up memory
                oDiagnostics = null;
                // The finally block runs on every return path, so the end diagnosis always follows
                // the begin diagnosis.
                saMsgParam = null;
            }
            return iRetVal;
        }
    }
}
