/*
 * Checks a joint measurement sheet request (header, attachments and item lines) against stored
 * order, commitment, user and sheet data. It returns DataValidationSucceded only when no rule
 * failed, and DataValidationFailed otherwise. Each failure adds an error to moBaton.Messages.
 * Structural problems return at once: a missing header, an unknown order or sheet, a denied
 * permission, or unusable user or commitment data. Most field rules only clear a flag, so all such
 * errors are collected in one pass. Stored header values read early drive the later rules, and for
 * non-delete requests the request items are merged with stored lines so quantity limits see the
 * sheet as it would stand after the change.
 */
using Wrench_DataContract.JointMeasurementSheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        /// <summary>
        /// This Function is used to Validate JMS before Save, Update and Post through Biz Logic
        /// </summary>
        /// <param name="ojms"></param>
        /// <returns></returns>
        public ReturnCode ValidateManageJMS(Wrench_DataContract.JointMeasurementSheet.JMS ojms)
        {
            // The three helpers are built on the shared moBaton, which is also where every error
            // message raised by this method is collected for the caller.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            DataSet odsFilters = null;
            DataSet odsProjectDetails = null;
            DataSet odsUserDetails = null;
            DataSet odsOPDetails = null;
            DataSet odsFileDetails = null;
            DataRow[] oDr;
            List<JMSItems> oJMSItems;
            List<string> asErrMsgParms = null;
            List<string> asParms = null;
            string sFilter = string.Empty;
            string sSQL = string.Empty;
            string sErrMsg = string.Empty;
            // Stays true until a non-fatal rule fails. Only its value at the end decides success,
            // so later checks keep running and keep adding messages after an earlier one has
            // already failed.
            bool IsValidateAll = true;
            // The -1 values mark "not read yet". int.TryParse writes 0 into its out variable when
            // parsing fails, so once a read has run, a blank or non-numeric column leaves 0 rather
            // than -1.
            int iProjectStatus = -1;
            int mProjectEnquiry = -1;
            int mCommitmentId = -1;
            int iTransId = -1;
            // Stays 0 unless the stored header is read. It selects which of the status rules below
            // apply: SAVED, POSTED or NEW.
            int mJMSStatus = 0;
            int mCommitmentOrigin = -1;
            int mOrigin = -1;
            int mOriginId = -1;
            int iJMSItemID = -1;
            // Two decimals is only the starting value. It is replaced by the project's
            // DECIMAL_PRECISION_GENERAL and used to round the balance shown in the
            // commitment-balance error.
            int iDecimalPrecisionGeneral = 2;
            // Starts as failure and is changed only by the final check after all rules. Every
            // earlier return and the catch path therefore report failure.
            ReturnCode oReturn = ReturnCode.DataValidationFailed;
            try
            {
                // Paired with the UnDiagnosis call in finally, which runs on every return path,
                // including the early ones.
                moDiag.WrenchDiagnosis(DiagnosisTrigger.Diagnosis);
                // Without a header there is nothing to validate, so this is a fatal error rather
                // than a collected one.
                if (ojms == null || ojms.jmsDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    return oReturn;
                }
                // No message is added in this method when the generic input check fails; it simply
                // returns failure.
                if (moUtility.ValidateInputData(ojms) != ReturnCode.InputDataValid)
                {
                    return oReturn;
                }
                int iProjectNbr = -1;
                // A positive ORDER_ID in the request must match a row in ORDER_MASTER. A missing,
                // zero or negative value skips this check and leaves iProjectNbr at -1 for now.
                if (ojms.jmsDetails.ORDER_ID != null && ojms.jmsDetails.ORDER_ID > 0)
                {
                    iProjectNbr = (int)ojms.jmsDetails.ORDER_ID;
                    odsProjectDetails = new DataSet();
                    CSQLManager.MakeParm(ref odsProjectDetails, "ORDER_ID", DBManager.DataTypes.INT, ojms.jmsDetails.ORDER_ID.ToString(), DBManager.DBOperators.EQUALTO);
                    if (moDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", odsProjectDetails) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, 4), "", -1, -1, "", 1, null, MessageType.Error);
                        return oReturn;
                    }
                }
                // For an existing sheet the stored header is loaded. Its ORDER_ID, COMMITMENT_ID,
                // JMS_STATUS and ORIGIN_ID replace what the request says, so the later checks run
                // against stored values rather than client values.
                if (ojms.jmsDetails.JMS_ID != null && ojms.jmsDetails.JMS_ID > 0)
                {
                    asParms = new List<string>();
                    asParms.Add(ojms.jmsDetails.JMS_ID.ToString());
                    odsFilters = moDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MARITIME, 1, asParms));
                    if (odsFilters != null && odsFilters.Tables.Count > 0 && odsFilters.Tables[0].Rows.Count > 0)
                    {
                        // Set only when the header row exists. For a new sheet it stays -1 and is
                        // passed that way to the security checks and to the line query further
                        // down.
                        iTransId = (int)ojms.jmsDetails.JMS_ID;
                        // The stored order overrides any request ORDER_ID, so the permission and
                        // order checks below use the sheet's own order.
                        int.TryParse(odsFilters.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectNbr);
                        int.TryParse(odsFilters.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out mCommitmentId);
                        int.TryParse(odsFilters.Tables[0].Rows[0]["JMS_STATUS"].ToString(), out mJMSStatus);
                        // The header's ORIGIN_ID is kept as the commitment origin. On a NEW sheet
                        // with a commitment it is replaced by the value read from COST_COMMITMENT.
                        int.TryParse(odsFilters.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out mCommitmentOrigin);
                    }
                    else
                    {
                        // A positive JMS_ID that has no stored header is fatal.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, 6), "", -1, -1, "", 1, null, MessageType.Error);
                        return oReturn;
                    }
                }

                // The permission checked depends on the operation. Adding checks isJMSCreate on
                // the project, deleting checks isEdit on the sheet, and every other operation
                // value checks isPost on the sheet. A denied check returns failure without adding
                // a message in this method.
                if (ojms.jmsDetails.OPERATION_ID == (int)Operation.ADD)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    ReturnCode VALIDATE_SECURITY = (ReturnCode)oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(Objects.PROJECT, iProjectNbr, Wrench_Shared.CEnumerator.Project.Security.isJMSCreate, moBaton.msLoginName);
                    if (VALIDATE_SECURITY != ReturnCode.SecurityGranted)
                    {
                        return oReturn;
                    }
                }
                else if (ojms.jmsDetails.OPERATION_ID == (int)Operation.DELETE)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    ReturnCode VALIDATE_SECURITY = (ReturnCode)oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.JointMeasurementSheet.Security>(Objects.JOINTMEASUREMENTSHEET, iTransId, Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isEdit, moBaton.msLoginName);
                    if (VALIDATE_SECURITY != ReturnCode.SecurityGranted)
                    {
                        return oReturn;
                    }
                }
                else
                {
                    ReturnCode VALIDATE_SECURITY = (ReturnCode)new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.JointMeasurementSheet.Security>(Objects.JOINTMEASUREMENTSHEET, iTransId, Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isPost, moBaton.msLoginName);
                    if (VALIDATE_SECURITY != ReturnCode.SecurityGranted)
                    {
                        return oReturn;
                    }
                }

                // A sheet whose stored status is SAVED is rejected for any operation, with a
                // different message for delete than for the others. A POSTED sheet also needs the
                // isUnPost permission. Any other status passes this step unchanged.
                if (mJMSStatus == (int)JMSStatus.SAVED)
                {
                    if (ojms.jmsDetails.OPERATION_ID == (int)Operation.DELETE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.EditNotAllowed),
                        "", -1, -1, "", 1, null, MessageType.Error);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.AlreadyPosted),
                        "", -1, -1, "", 1, null, MessageType.Error);
                    }
                    return oReturn;
                }
                else if (mJMSStatus == (int)JMSStatus.POSTED)
                {
                    ReturnCode VALIDATE_SECURITY = (ReturnCode)new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.JointMeasurementSheet.Security>(Objects.JOINTMEASUREMENTSHEET, iTransId, Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isUnPost, moBaton.msLoginName);
                    if (VALIDATE_SECURITY != ReturnCode.SecurityGranted)
                    {
                        return oReturn;
                    }
                }

                asParms = new List<string>();
                asParms.Add(moBaton.iUserId.ToString());
                // The current user's ORIGIN and ORIGIN_ID feed the origin rule applied to
                // non-delete requests. A user with no row here is rejected outright.
                odsUserDetails = moDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HR, 114, asParms));
                if (odsUserDetails != null && odsUserDetails.Tables.Count > 0 && odsUserDetails.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsUserDetails.Tables[0].Rows[0]["ORIGIN"].ToString(), out mOrigin);
                    int.TryParse(odsUserDetails.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out mOriginId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_USER_DETAILS),
                    "", -1, -1, "", 1, null, MessageType.Error);
                    return oReturn;
                }
                odsProjectDetails = new DataSet();
                asParms = new List<string>();
                asParms.Add(iProjectNbr.ToString());
                // Only the listed columns are kept from the order query. When neither a positive
                // ORDER_ID nor a stored header supplied an order number, -1 is passed here. An
                // empty result is fatal.
                odsProjectDetails = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ORDERS, 1, asParms), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS,DECIMAL_PRECISION_GENERAL"));
                if (odsProjectDetails == null || odsProjectDetails.Tables.Count < 1 || odsProjectDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, 4), "", -1, -1, "", 1, null, MessageType.Error);
                    return oReturn;
                }
                int.TryParse(odsProjectDetails.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out mProjectEnquiry);
                int.TryParse(odsProjectDetails.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iProjectStatus);
                int.TryParse(odsProjectDetails.Tables[0].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString(), out iDecimalPrecisionGeneral);
                // A completed order is a collected error, not a fatal one. The inner message is
                // chosen by the order's PROJECT_ENQUIRY (contract or enquiry wording) and passed
                // as a parameter into the JMS message.
                if (iProjectStatus == (int)ORDER_STATUS.COMPLETED)
                {
                    sErrMsg = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ORDERS, mProjectEnquiry == (int)PROJECT_ENQUIRY.ORDERS_CONTRACT ? (int)ORDERS.ContractProjectClosed : (int)ORDERS.EnquiryProjectClosed).ToString();
                    asErrMsgParms = new List<string>();
                    asErrMsgParms.Add(sErrMsg);
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.CompletedOrderProject, asErrMsgParms), "", -1, -1, "", 1, null, MessageType.Error);
                    IsValidateAll = false;
                }
                // Everything in this block is skipped for deletes. A delete that reaches this
                // point succeeds unless the completed-order check has already cleared the flag.
                if (ojms.jmsDetails.OPERATION_ID != (int)Operation.DELETE)
                {
                    // The reference number must be unique among other sheets: any JMS_HDR row with
                    // the same JMS_REF_NO and a different JMS_ID counts as a duplicate. A null
                    // reference number skips the check.
                    if (ojms.jmsDetails.JMS_REF_NO != null)
                    {
                        odsFilters = new DataSet();
                        CSQLManager.MakeParm(ref odsFilters, "JMS_REF_NO", DBManager.DataTypes.STRING, ojms.jmsDetails.JMS_REF_NO, DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsFilters, "JMS_ID", DBManager.DataTypes.INT, ojms.jmsDetails.JMS_ID.ToString(), DBManager.DBOperators.NOT_EQUAL_TO);
                        if (moDBManager.GetRowCount("JMS_HDR", "JMS_ID", odsFilters) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DuplicateJMS_REF_NO),
                            "", -1, -1, "", 1, null, MessageType.Error);
                            IsValidateAll = false;
                        }
                    }

                    // Commitment rules run only when the request carries a positive COMMITMENT_ID.
                    if (ojms.jmsDetails.COMMITMENT_ID != null && ojms.jmsDetails.COMMITMENT_ID > 0)
                    {
                        // While the stored status is NEW, the commitment may be set or changed.
                        // Its ORIGIN_ID is read from COST_COMMITMENT, and a failed read is fatal.
                        // It must also have at least one COST_COMMITMENT_BOQ row. The request's
                        // value then becomes mCommitmentId for the line query below.
                        if (mJMSStatus == (int)JMSStatus.NEW)
                        {
                            odsFilters = new DataSet();
                            CSQLManager.MakeParm(ref odsFilters, "COMMITMENT_ID", DBManager.DataTypes.INT, ojms.jmsDetails.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUALTO);
                            // mCommitmentOrigin is passed by ref to receive the commitment's
                            // ORIGIN_ID. Any result other than GetDataSucceded ends validation.
                            if (moDBManager.GetFieldValue<int>("COST_COMMITMENT", "ORIGIN_ID", ref mCommitmentOrigin, odsFilters) != ReturnCode.GetDataSucceded)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_COMMITMENT_ORIGIN),
                                    "", -1, -1, "", 1, null, MessageType.Error);
                                return oReturn;
                            }

                            odsFilters = new DataSet();
                            CSQLManager.MakeParm(ref odsFilters, "COMMITMENT_ID", DBManager.DataTypes.STRING, ojms.jmsDetails.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUALTO);
                            // A commitment without BOQ rows is a collected error, so the id is
                            // still adopted on the next step and the remaining checks continue.
                            if (moDBManager.GetRowCount("COST_COMMITMENT_BOQ", "BOQ_ITEM_ID", odsFilters) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_COMMITMENT_BOQ),
                                "", -1, -1, "", 1, null, MessageType.Error);
                                IsValidateAll = false;
                            }
                            mCommitmentId = (int)ojms.jmsDetails.COMMITMENT_ID;
                        }
                        else if (ojms.jmsDetails.COMMITMENT_ID != mCommitmentId)
                        {
                            // In any other status the commitment must equal the stored
                            // COMMITMENT_ID. When this branch is reached without a stored header,
                            // mCommitmentId is still -1, so any positive request value is
                            // reported.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.CommitmentIdCantChange),
                                    "", -1, -1, "", 1, null, MessageType.Error);
                            IsValidateAll = false;
                        }
                    }
                    //Validate
                    if (mOrigin == (int)ORDER_SQL_MAPPING.OWNER && mCommitmentOrigin != (int)ORDER_SQL_MAPPING.OWNER)
                    {
                        if (mOriginId != mCommitmentOrigin)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DifferentCommitmentOrigin),
                                    "", -1, -1, "", 1, null, MessageType.Error);
                            return oReturn;
                        }
                    }

                    //Attachments
                    if (ojms.jmsAttachments != null && ojms.jmsAttachments.Count > 0)
                    {
                        // Two attachment entries are duplicates when they share object id, type,
                        // file name, URL and operation. For example, three identical ADD entries
                        // for the same file give one repeated key and so one error.
                        var list = ojms.jmsAttachments.GroupBy(i => new { i.OBJECT_ID, i.OBJECT_TYPE, i.FILE_NAME, i.FILE_URL, i.OPERATION_ID })
                                    .Where(g => g.Count() > 1).Select(g => g.Key);

                        if (list != null && list.Count() > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DuplicateAttachments),
                                    "", -1, -1, "", 1, null, MessageType.Error);
                            IsValidateAll = false;
                        }
                        // Only attachments being added are checked one by one. Edit and delete
                        // entries are checked only by the duplicate rule above.
                        for (int i = 0; i < ojms.jmsAttachments.Count; i++)
                        {
                            if (ojms.jmsAttachments[i].OPERATION_ID == (int)Operation.ADD)
                            {
                                // An attachment already stored on this sheet with the same
                                // OBJECT_ID and OBJECT_TYPE cannot be added again.
                                odsFilters = new DataSet();
                                CSQLManager.MakeParm(ref odsFilters, "JMS_ID", DBManager.DataTypes.INT, ojms.jmsDetails.JMS_ID.ToString(), DBManager.DBOperators.EQUALTO);
                                CSQLManager.MakeParm(ref odsFilters, "OBJECT_ID", DBManager.DataTypes.INT, ojms.jmsAttachments[i].OBJECT_ID.ToString(), DBManager.DBOperators.EQUALTO);
                                CSQLManager.MakeParm(ref odsFilters, "OBJECT_TYPE", DBManager.DataTypes.INT, ojms.jmsAttachments[i].OBJECT_TYPE.ToString(), DBManager.DBOperators.EQUALTO);
                                if (moDBManager.GetRowCount("JMS_ATTACHMENTS", "JMS_ID", odsFilters) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, 8),
                                    "", -1, -1, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }

                                if (ojms.jmsAttachments[i].OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT)
                                {
                                    // A document attachment must refer to an existing document.
                                    // The cast of OBJECT_ID throws if it is null, and that
                                    // exception ends in the catch block as a general validation
                                    // error.
                                    CDocument oDocument = new CDocument(ref moBaton);
                                    if (!oDocument.IsDocumentExists((int)ojms.jmsAttachments[i].OBJECT_ID))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DOCUMENT_NOT_EXISTS),
                                            "", -1, -1, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                }
                                else if (ojms.jmsAttachments[i].OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.FILES)
                                {
                                    // A file attachment either names an existing FILE_INDEX row
                                    // through a positive OBJECT_ID or, without a positive id, must
                                    // carry both a non-empty FILE_NAME and a non-empty FILE_URL.
                                    if (ojms.jmsAttachments[i].OBJECT_ID > 0)
                                    {
                                        odsFileDetails = new DataSet();
                                        CSQLManager.MakeParm(ref odsFileDetails, "FILE_ID", DBManager.DataTypes.INT, ojms.jmsAttachments[i].OBJECT_ID.ToString(), DBManager.DBOperators.EQUALTO);
                                        if (moDBManager.GetRowCount("FILE_INDEX", "FILE_ID", odsFileDetails) < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.OBJECT_FILE_INVALID),
                                            "", -1, -1, "", 1, null, MessageType.Error);
                                            IsValidateAll = false;
                                        }
                                    }
                                    else if (ojms.jmsAttachments[i].FILE_NAME == null || ojms.jmsAttachments[i].FILE_URL == null || ojms.jmsAttachments[i].FILE_NAME.Length <= 0 || ojms.jmsAttachments[i].FILE_URL.Length <= 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.OBJECT_FILE_INVALID),
                                        "", -1, -1, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                    // A description is required for file attachments only.
                                    // Document attachments are not checked for one.
                                    if (ojms.jmsAttachments[i].DESCRIPTION == null || ojms.jmsAttachments[i].DESCRIPTION.Length < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.ATTACHMENT_DESCRIPTION_MISSING),
                                        "", -1, -1, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                }
                            }
                        }
                    }


                    // Loads the commitment's BOQ lines for this sheet using mCommitmentId and
                    // iTransId. The result replaces odsProjectDetails, so from here that variable
                    // holds line data, not order data. An empty result is fatal. The columns read
                    // are JMS_ITEM_ID, ITEM_SLNO, COMMITMENT_BOQ_ID, SUBMITTED_QTY, APPROVED_QTY,
                    // COMMITMENT_QTY and OTH_JMS_QTY.
                    asParms = new List<string>();
                    asParms.Add(mCommitmentId.ToString());
                    asParms.Add(iTransId.ToString());
                    odsProjectDetails = moDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MARITIME, 7, asParms));
                    if (odsProjectDetails == null || odsProjectDetails.Tables.Count == 0 || odsProjectDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_COMMITMENT_ORIGIN
                            ), "", -1, -1, "", 1, null, MessageType.Error);
                        return oReturn;
                    }

                    // oJMSItems is a working copy of the sheet as it would be after this request.
                    // It starts with every request item not marked for deletion, copying only the
                    // five fields the quantity rules use, so filling gaps below leaves the request
                    // objects unchanged.
                    oJMSItems = new List<JMSItems>();
                    if (ojms.jmsItems !=null && ojms.jmsItems.Where(x => x.OPERATION_ID != (int)Operation.DELETE).ToList().Count > 0)
                    {
                        oJMSItems.AddRange(ojms.jmsItems.Where(x => x.OPERATION_ID != (int)Operation.DELETE).Select(x => new JMSItems()
                        {
                            SUBMITTED_QTY = x.SUBMITTED_QTY,
                            APPROVED_QTY = x.APPROVED_QTY,
                            COMMITMENT_BOQ_ID = x.COMMITMENT_BOQ_ID,
                            ITEM_SLNO = x.ITEM_SLNO,
                            JMS_ITEM_ID = x.JMS_ITEM_ID
                        }).ToList());
                    }
                    // Stored lines are merged in next. A stored item the request does not mention
                    // is added from the database. A stored item the request deletes is left out,
                    // because it does appear in the request. Example: stored items 10, 11 and 12,
                    // where the request edits 10 and deletes 11. The list ends with 10 from the
                    // request and 12 from the database.
                    oDr = odsProjectDetails.Tables[0].Select("JMS_ITEM_ID IS NOT NULL");
                    for (int i = 0; i < oDr.Length; i++)
                    {
                        int.TryParse(oDr[i]["JMS_ITEM_ID"].ToString(), out iJMSItemID);
                        if (iJMSItemID > 0)
                        {
                            if (oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID).Count() < 1)
                            {
                                if (ojms.jmsItems == null || ojms.jmsItems.Where(X => X.JMS_ITEM_ID == iJMSItemID).Count() < 1)
                                {
                                    // A stored line without APPROVED_QTY is added with that field
                                    // left null, which the POSTED rules below treat as missing.
                                    // The other columns are converted without a null check, so a
                                    // null among them throws and ends in the catch block.
                                    if (oDr[i]["APPROVED_QTY"] != DBNull.Value)
                                    {
                                        oJMSItems.Add(new JMSItems()
                                        {
                                            JMS_ITEM_ID = iJMSItemID,
                                            ITEM_SLNO = Convert.ToInt32(oDr[i]["ITEM_SLNO"].ToString()),
                                            COMMITMENT_BOQ_ID = Convert.ToInt32(oDr[i]["COMMITMENT_BOQ_ID"].ToString()),
                                            SUBMITTED_QTY = Convert.ToDecimal(oDr[i]["SUBMITTED_QTY"].ToString()),
                                            APPROVED_QTY = Convert.ToDecimal(oDr[i]["APPROVED_QTY"].ToString())
                                        });
                                    }
                                    else
                                    {
                                        oJMSItems.Add(new JMSItems()
                                        {
                                            JMS_ITEM_ID = iJMSItemID,
                                            ITEM_SLNO = Convert.ToInt32(oDr[i]["ITEM_SLNO"].ToString()),
                                            COMMITMENT_BOQ_ID = Convert.ToInt32(oDr[i]["COMMITMENT_BOQ_ID"].ToString()),
                                            SUBMITTED_QTY = Convert.ToDecimal(oDr[i]["SUBMITTED_QTY"].ToString())
                                        });
                                    }
                                }

                            }
                            else 
                            {
                                // For a stored item the request edits, fields the request left
                                // empty are filled from the database. That covers a null
                                // SUBMITTED_QTY, a null APPROVED_QTY (only when the stored value
                                // is not null), and a COMMITMENT_BOQ_ID or ITEM_SLNO that is null
                                // or below 1. Values the request did send are kept.
                                if (oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID).Count() > 0)
                                {
                                    // ToList().ForEach runs at once, so each fill reads the
                                    // current row oDr[i].
                                    oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID && X.SUBMITTED_QTY == null).ToList().ForEach(u => u.SUBMITTED_QTY = Convert.ToDecimal(oDr[i]["SUBMITTED_QTY"].ToString()));
                                    if (oDr[i]["APPROVED_QTY"] != DBNull.Value)
                                    {
                                        oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID && X.APPROVED_QTY == null).ToList().ForEach(u => u.APPROVED_QTY = Convert.ToDecimal(oDr[i]["APPROVED_QTY"].ToString()));
                                    }

                                    oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID && (X.COMMITMENT_BOQ_ID == null || X.COMMITMENT_BOQ_ID < 1)).ToList().ForEach(u => u.COMMITMENT_BOQ_ID = Convert.ToInt32(oDr[i]["COMMITMENT_BOQ_ID"].ToString()));

                                    oJMSItems.Where(X => X.JMS_ITEM_ID == iJMSItemID && (X.ITEM_SLNO == null || X.ITEM_SLNO < 1)).ToList().ForEach(u => u.ITEM_SLNO = Convert.ToInt32(oDr[i]["ITEM_SLNO"].ToString()));
                                }
                            }
                        }
                    }
                    // Serial numbers must be unique across the merged list of new and stored
                    // lines. GroupBy treats null as an ordinary key, so two items that both lack
                    // ITEM_SLNO also count as a duplicate.
                    var items = oJMSItems.GroupBy(i => new { i.ITEM_SLNO })
                                .Where(g => g.Count() > 1).Select(g => g.Key);
                    if (items != null && items.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DuplicateBOQ),
                            "", -1, -1, "", 1, null, MessageType.Error);
                        IsValidateAll = false;
                    }

                    // Per-item rules apply to the request lines only. Messages here are tagged
                    // with ITEM_SLNO.Value, which throws for a null serial number and so ends in
                    // the catch block.
                    if (ojms.jmsItems != null && ojms.jmsItems.Count > 0)
                    {
                        for (int i = 0; i < ojms.jmsItems.Count; i++)
                        {
                            // An added line must name a COMMITMENT_BOQ_ID that appears in the
                            // commitment's BOQ lines loaded above. A missing id gets the same
                            // message as an unknown one.
                            if (ojms.jmsItems[i].OPERATION_ID == (int)Operation.ADD)
                            {
                                if (ojms.jmsItems[i].COMMITMENT_BOQ_ID != null && ojms.jmsItems[i].COMMITMENT_BOQ_ID.ToString().Length > 0)
                                {
                                    // The filter expression is built by appending the numeric id,
                                    // for example "COMMITMENT_BOQ_ID = 42".
                                    oDr = odsProjectDetails.Tables[0].Select("COMMITMENT_BOQ_ID = " + ojms.jmsItems[i].COMMITMENT_BOQ_ID.ToString());
                                    if (oDr == null || oDr.Length == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.INVALID_COMMITMENT_BOQ_ITEM),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.INVALID_COMMITMENT_BOQ_ITEM),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }
                                // Quantity rules for added lines apply only while the stored
                                // status is NEW. The submitted quantity must be present and
                                // non-zero, and a negative quantity is checked against the
                                // balances below.
                                if (mJMSStatus == (int)JMSStatus.NEW)
                                {
                                    if (ojms.jmsItems[i].SUBMITTED_QTY == null)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMS_SUBMIT_QTY_MISSING),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                    else if (ojms.jmsItems[i].SUBMITTED_QTY.Value == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSQTYZERO),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                    else if (ojms.jmsItems[i].SUBMITTED_QTY != null && ojms.jmsItems[i].SUBMITTED_QTY < 0)
                                    {
                                        if (ojms.jmsItems[i].COMMITMENT_BOQ_ID != null && ojms.jmsItems[i].COMMITMENT_BOQ_ID.ToString().Length > 0)
                                        {
                                            // A negative submitted quantity is a reduction. If the
                                            // line lists references of type JOINTMEASUREMENTSHEET
                                            // being added, their OBJECT_IDs form an extra
                                            // condition such as " AND JH.JMS_ID IN(5,9)" for the
                                            // balance query. Otherwise the condition is empty.
                                            if (ojms.jmsItems[i].JMSReferences != null && ojms.jmsItems[i].JMSReferences.Count > 0)
                                            {
                                                if (ojms.jmsItems[i].JMSReferences.Where(x => x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.JOINTMEASUREMENTSHEET &&
                                                x.OPERATION_ID == (int)Operation.ADD).Count() > 0)
                                                {
                                                    sFilter = " AND JH.JMS_ID IN(" + String.Join(",", ojms.jmsItems[i].JMSReferences.Where(x => x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.JOINTMEASUREMENTSHEET &&
                                                    x.OPERATION_ID == (int)Operation.ADD).Select(p => p.OBJECT_ID.ToString())) + ")";
                                                }
                                                else
                                                {
                                                    sFilter = string.Empty;
                                                }
                                            }
                                            else
                                            {
                                                sFilter = string.Empty;
                                            }

                                            asParms = new List<string>();
                                            asParms.Add(ojms.jmsItems[i].COMMITMENT_BOQ_ID.Value.ToString());
                                            asParms.Add(sFilter);
                                            sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MARITIME, 10, asParms);
                                            
                                            // If the balance query returns a row, both BAL_QTY and
                                            // JMS_BAL_QTY must be at least the size of the
                                            // reduction. For example, a submitted quantity of -4
                                            // against a BAL_QTY of 3 fails because 3 < 4. When no
                                            // row comes back, no error is raised here.
                                            odsOPDetails = moDBManager.GetData(sSQL);
                                            if (odsOPDetails != null && odsOPDetails.Tables.Count > 0 && odsOPDetails.Tables[0].Rows.Count > 0)
                                            {
                                                if (Convert.ToDecimal(odsOPDetails.Tables[0].Rows[0]["BAL_QTY"].ToString()) < Math.Abs(ojms.jmsItems[i].SUBMITTED_QTY.Value) ||
                                                    Convert.ToDecimal(odsOPDetails.Tables[0].Rows[0]["JMS_BAL_QTY"].ToString()) < Math.Abs(ojms.jmsItems[i].SUBMITTED_QTY.Value))
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_POST_AGAINST_OTH_JMS),
                                                    "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                    IsValidateAll = false;
                                                }
                                            }
                                        }
                                    }
                                    // An added line on a NEW sheet needs a work description; null
                                    // and empty both fail.
                                    if (ojms.jmsItems[i].WORK_DESCRIPTION == null || ojms.jmsItems[i].WORK_DESCRIPTION == string.Empty)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DESCRIPTION_MISSING),
                                            "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                }
                            }
                            else if (ojms.jmsItems[i].OPERATION_ID == (int)Operation.EDIT)
                            {
                                // The stored status is not checked for edited lines. A quantity of
                                // zero or less triggers the same reference filter and balance
                                // query as for added lines. A positive or null quantity skips
                                // them.
                                if (ojms.jmsItems[i].SUBMITTED_QTY != null && ojms.jmsItems[i].SUBMITTED_QTY <= 0)
                                {
                                    if (ojms.jmsItems[i].COMMITMENT_BOQ_ID != null && ojms.jmsItems[i].COMMITMENT_BOQ_ID.ToString().Length > 0)
                                    {
                                        if (ojms.jmsItems[i].JMSReferences != null && ojms.jmsItems[i].JMSReferences.Count > 0)
                                        {
                                            if (ojms.jmsItems[i].JMSReferences.Where(x => x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.JOINTMEASUREMENTSHEET &&
                                            x.OPERATION_ID == (int)Operation.ADD).Count() > 0)
                                            {
                                                sFilter = " AND JH.JMS_ID IN(" + String.Join(",", ojms.jmsItems[i].JMSReferences.Where(x => x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.JOINTMEASUREMENTSHEET &&
                                                x.OPERATION_ID == (int)Operation.ADD).Select(p => p.OBJECT_ID.ToString())) + ")";
                                            }
                                            else
                                            {
                                                sFilter = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            sFilter = string.Empty;
                                        }

                                        asParms = new List<string>();
                                        asParms.Add(ojms.jmsItems[i].COMMITMENT_BOQ_ID.Value.ToString());
                                        asParms.Add(sFilter);
                                        sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MARITIME, 10, asParms);
                                        
                                        odsOPDetails = moDBManager.GetData(sSQL);
                                        if (odsOPDetails != null && odsOPDetails.Tables.Count > 0 && odsOPDetails.Tables[0].Rows.Count > 0)
                                        {
                                            // The zero check sits inside the query-result branch,
                                            // so an edited quantity of 0 is reported only when the
                                            // balance query returns a row.
                                            if (ojms.jmsItems[i].SUBMITTED_QTY.Value == 0)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSQTYZERO),
                                                "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                IsValidateAll = false;
                                            }
                                            else if(Convert.ToDecimal(odsOPDetails.Tables[0].Rows[0]["BAL_QTY"].ToString()) < Math.Abs(ojms.jmsItems[i].SUBMITTED_QTY.Value) ||
                                                Convert.ToDecimal(odsOPDetails.Tables[0].Rows[0]["JMS_BAL_QTY"].ToString()) < Math.Abs(ojms.jmsItems[i].SUBMITTED_QTY.Value))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_POST_AGAINST_OTH_JMS),
                                                "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                IsValidateAll = false;
                                            }
                                        }
                                    }
                                }
                                // For edited lines a null WORK_DESCRIPTION passes. Only an
                                // explicitly empty string is reported.
                                if (ojms.jmsItems[i].WORK_DESCRIPTION != null && ojms.jmsItems[i].WORK_DESCRIPTION == string.Empty)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.DESCRIPTION_MISSING),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, ojms.jmsItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }
                            }
                        }
                    }

                    // Cross-line rules run on the merged list only if nothing has failed so far.
                    // Inside the loop the flag is not checked again, so every item is still
                    // examined, and each continue skips the remaining rules for that item only.
                    if (IsValidateAll && oJMSItems != null && oJMSItems.Count > 0)
                    {
                        for (int i = 0; i < oJMSItems.Count; i++)
                        {
                            // On a NEW sheet each merged line must point at a BOQ line of the
                            // commitment, and a null or unknown COMMITMENT_BOQ_ID is reported. The
                            // quantity limits below apply only when that BOQ line has a positive
                            // COMMITMENT_QTY.
                            if (mJMSStatus == (int)JMSStatus.NEW)
                            {
                                if (oJMSItems[i].COMMITMENT_BOQ_ID != null)
                                {
                                    if (oJMSItems[i].COMMITMENT_BOQ_ID.ToString().Length > 0)
                                    {
                                        oDr = odsProjectDetails.Tables[0].Select("COMMITMENT_BOQ_ID = " + oJMSItems[i].COMMITMENT_BOQ_ID.ToString());
                                        if (oDr != null && oDr.Length > 0)
                                        {
                                            if (oDr[0]["COMMITMENT_QTY"] != DBNull.Value && Convert.ToDecimal(oDr[0]["COMMITMENT_QTY"].ToString()) > 0)
                                            {
                                                if (oJMSItems[i].SUBMITTED_QTY != null)
                                                {
                                                    // A single line may not submit more than the
                                                    // committed quantity. For example, a COMMITMENT_QTY
                                                    // of 50 with a SUBMITTED_QTY of 60 fails.
                                                    if (Convert.ToDecimal(oDr[0]["COMMITMENT_QTY"].ToString()) < oJMSItems[i].SUBMITTED_QTY)
                                                    {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSQTYCOMMITMENTQTY),
                                                       "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                        IsValidateAll = false;
                                                        continue;
                                                    }
                                                }
                                                if (oJMSItems[i].SUBMITTED_QTY != null)
                                                {
                                                    // jms_total sums the submitted quantities of all
                                                    // merged lines on the same BOQ line, so they are
                                                    // judged together and each of them reports the
                                                    // error. Added to OTH_JMS_QTY, the total must not go
                                                    // below zero: other quantities of 10 with lines of
                                                    // -15 give -5, which fails.
                                                    decimal oth_jms_qty = Convert.ToDecimal(oDr[0]["OTH_JMS_QTY"].ToString());
                                                    decimal? jms_total = oJMSItems.Where(x => x.COMMITMENT_BOQ_ID == oJMSItems[i].COMMITMENT_BOQ_ID.Value && x.SUBMITTED_QTY != null).Sum(x => x.SUBMITTED_QTY);
                                                    if ((oth_jms_qty + jms_total) < 0)
                                                    {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_POST_AGAINST_OTH_JMS),
                                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                        IsValidateAll = false;
                                                        continue;
                                                    }
                                                    else if (oJMSItems[i].SUBMITTED_QTY != null)
                                                    {
                                                        // The combined quantity must also stay within the
                                                        // commitment. Example: COMMITMENT_QTY 100,
                                                        // OTH_JMS_QTY 70, and lines of 20 and 15 give 105,
                                                        // which exceeds 100. The message then carries the
                                                        // remaining balance 100 - 70 = 30, rounded to the
                                                        // order's decimal precision.
                                                        decimal commitment = Convert.ToDecimal(oDr[0]["COMMITMENT_QTY"].ToString());
                                                        decimal prev_other_jms_qty = Convert.ToDecimal(oDr[0]["OTH_JMS_QTY"].ToString());
                                                        jms_total = oJMSItems.Where(x => x.COMMITMENT_BOQ_ID == oJMSItems[i].COMMITMENT_BOQ_ID.Value && x.SUBMITTED_QTY != null).Sum(x => x.SUBMITTED_QTY);
                                                        if (commitment < (prev_other_jms_qty + jms_total))
                                                        {
                                                            decimal oBalance = Convert.ToDecimal(oDr[0]["COMMITMENT_QTY"].ToString()) - Convert.ToDecimal(oDr[0]["OTH_JMS_QTY"].ToString());
                                                            asErrMsgParms = new List<string>();
                                                            asErrMsgParms.Add(decimal.Round(oBalance, iDecimalPrecisionGeneral).ToString());
                                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSQTYCOMMITMENTQTYBAL, asErrMsgParms),
                                                            "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                                            IsValidateAll = false;
                                                            continue;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.INVALID_COMMITMENT_BOQ_ITEM),
                                            "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                            IsValidateAll = false;
                                        }
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.INVALID_COMMITMENT_BOQ_ITEM),
                                            "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                        IsValidateAll = false;
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.INVALID_COMMITMENT_BOQ_ITEM),
                                        "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }
                            }
                            else if (mJMSStatus == (int)JMSStatus.POSTED)
                            {
                                // On a POSTED sheet each merged line needs an APPROVED_QTY,
                                // including stored lines the request did not touch. A negative
                                // approval is rejected when the submitted quantity is positive.
                                if (oJMSItems[i].APPROVED_QTY == null || (oJMSItems[i].APPROVED_QTY < 0 &&
                                    oJMSItems[i].SUBMITTED_QTY != null && oJMSItems[i].SUBMITTED_QTY > 0))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSAPPROVALVALQTYZERO),
                                               "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }
                                else if ((oJMSItems[i].SUBMITTED_QTY != null && oJMSItems[i].SUBMITTED_QTY > 0 && (oJMSItems[i].APPROVED_QTY > oJMSItems[i].SUBMITTED_QTY)) ||
                                        (oJMSItems[i].SUBMITTED_QTY != null && oJMSItems[i].SUBMITTED_QTY < 0 && (oJMSItems[i].APPROVED_QTY > 0 || Math.Abs(oJMSItems[i].APPROVED_QTY.Value) > Math.Abs(oJMSItems[i].SUBMITTED_QTY.Value))))
                                {
                                    // The approval must stay within the submission and keep its
                                    // sign. A submission of 10 with an approval of 12 fails. For a
                                    // submission of -5, an approval of 2 fails for being positive
                                    // and -6 fails for exceeding 5 in size, while -3 passes. A
                                    // null or zero submitted quantity skips this rule.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.JMSAPPROVALSUBMITQTY),
                                               "ValidateManageJMS", (int)Objects.JOINTMEASUREMENTSHEET, oJMSItems[i].ITEM_SLNO.Value, "", 1, null, MessageType.Error);
                                    IsValidateAll = false;
                                }
                            }
                        }
                    }
                }
                // Fatal rules have already returned, so reaching here with the flag still set
                // means no collected rule failed either.
                if (IsValidateAll)
                {
                    oReturn = ReturnCode.DataValidationSucceded;
                }
            }
            catch (Exception exc)
            {
                // Any exception, including failed conversions and null .Value reads above, becomes
                // one error carrying the exception text. oReturn still holds the failure value, so
                // failure is returned.
                asErrMsgParms = new List<string>();
                asErrMsgParms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MARITIME, (int)Wrench_Shared.CEnumerator.JMS.VALIDATE_MANAGE_JMS, asErrMsgParms), "", -1, -1, "", 1, null, MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the diagnosis started on
                // entry is always closed.
                moDiag.WrenchDiagnosis(DiagnosisTrigger.UnDiagnosis);
                moDiag = null;
                moDBManager = null;
                moUtility = null;
                asErrMsgParms = null;
            }
            return oReturn;
        }
    }
}
