/*
 * Saves a joint measurement sheet and its dependent rows in one pass. ManageJMS reads the
 * operation code on the header, on each attachment, on each item and on each item reference, and
 * turns each one into an insert, update or delete statement. Every statement is appended to a
 * single list, and one ExecuteSQL call runs the whole list at the end. The header branch sets the
 * shared iJMSId that keys all child rows, and it sets iJMSStatus, which decides which item fields
 * may be edited. Only after the batch succeeds are the reference number status, the new header id
 * and the collected audit entries pushed out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Document;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.DocumentIndex;
using static Wrench_Shared.CEnumerator.JointMeasurementSheet;
using static Wrench_Shared.CEnumerator.Utilities;
using Identifiers = Wrench_Shared.CEnumerator.JointMeasurementSheet.Identifiers;
using JMS = Wrench_DataContract.JointMeasurementSheet.JMS;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        /// <summary>
        /// Returns Success only when the batch ran and the reference number status was either
        /// updated or not needed. Returns Failed for validation, lookup and upload failures and for
        /// an empty batch. Returns DataBaseOperationFailed when the number status update fails
        /// after the batch has already run.
        /// </summary>
        public ReturnCode ManageJMS(JMS ojms)
        {
            // Starts as Failed so that every early return, and every exception raised before
            // ExecuteSQL, reports failure without another assignment.
            ReturnCode functionReturn = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CDocument oDocument;
            DataSet odsParm;
            List<string> olsSystemMessages = null;
            List<string> olsSQLs = null;
            List<string> olsParms = null;
            List<LogDetails> olDetails = new List<LogDetails>();
            // -1 marks values not yet known. iJMSId is set only by the Add and Edit header
            // branches, and iJMSStatus only by the Edit branch, so later code that reads them sees
            // -1 in the other cases.
            int iJMSId = -1, iItemId = -1, iFileId = -1, iJMSStatus = -1, iRevNo = -1;

            try
            {
                // Paired with the MethodExit call in the finally block.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);

                // Validation runs before any statement is built, so a failed check returns Failed
                // with nothing queued.
                if (ValidateManageJMS(ojms) != ReturnCode.Success) return functionReturn;

                // Every later statement is appended here, and the order of these Add calls is the
                // order in which the statements are handed to ExecuteSQL.
                olsSQLs = new List<string>();

                if (ojms.jmsDetails.OPERATION_ID == (int)DataBaseOperation.Add)
                {
                    // A new header takes its id from GetNextId before the insert is built. The
                    // same iJMSId then keys the attachment and item rows built later in this call.
                    iJMSId = GetNextId(Identifiers.JMSId);
                    odsParm = new DataSet();

                    CSQLManager.MakeParm(ref odsParm, "JMS_ID", DBManager.DataTypes.Int, iJMSId.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "ORDER_ID", DBManager.DataTypes.Int, ((int)ojms.jmsDetails.ORDER_ID).ToString(), DBManager.DBOperators.Equals);                    
                    CSQLManager.MakeParm(ref odsParm, "COMMITMENT_ID", DBManager.DataTypes.Int, ojms.jmsDetails.COMMITMENT_ID.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "JMS_REF_NO", DBManager.DataTypes.Varchar, ojms.jmsDetails.JMS_REF_NO.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "JMS_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsDetails.JMS_DESCRIPTION.ToString(), DBManager.DBOperators.Equals);
                    // A new sheet is always stored as Submitted, whatever status the caller sent.
                    CSQLManager.MakeParm(ref odsParm, "JMS_STATUS", DBManager.DataTypes.Int, ((int)JMSStatus.Submitted).ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "CREATED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "CREATED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);                    

                    olsSQLs.Add(CSQLManager.GetSQL("JMS_HDR", odsParm));

                    // The insert is audited with the same parameter set that builds the insert
                    // statement; the entry waits in olDetails until the batch succeeds.
                    oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Insert, Objects.NullType, -1, -1, "JMS_HDR", "JMS_ID", "", odsParm);
                }
                else if (ojms.jmsDetails.OPERATION_ID == (int)DataBaseOperation.Delete)
                {
                    // Deleting a sheet queues the item detail, attachment and header deletes, in
                    // that order, all keyed by the caller's JMS_ID. iJMSId is not set in this
                    // branch and stays -1.
                    olsParms = new List<string>();

                    olsParms.Add(((int)ojms.jmsDetails.JMS_ID).ToString());

                    olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteItemDtls, olsParms));
                    olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteAttachments, olsParms));
                    olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteHeader, olsParms));

                    // A header delete has no parameter set, so null is passed as the last audit
                    // argument.
                    oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, (int)ojms.jmsDetails.JMS_ID, -1, AuditActions.Delete, Objects.NullType, -1, -1, "JMS_HDR", "JMS_ID", "", null);
                }
                else if (ojms.jmsDetails.OPERATION_ID == (int)DataBaseOperation.Edit)
                {
                    // An edit works on the caller's existing JMS_ID, which then keys the child
                    // rows below.
                    iJMSId = (int)ojms.jmsDetails.JMS_ID;
                    odsParm = new DataSet();

                    CSQLManager.MakeParm(ref odsParm, "JMS_ID", DBManager.DataTypes.Int, iJMSId.ToString(), DBManager.DBOperators.Equals);
                    // The stored status is read first because it decides which header and item
                    // fields may change. If the row can't be read, NoJMSFound is queued and the
                    // method returns Failed.
                    if (oDBManager.GetFieldValue<int>("JMS_HDR", "JMS_STATUS", ref iJMSStatus, odsParm) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(
                            GetMessage(Modules.Assessment, (int)AssessmentMsg.NoJMSFound, null, (int)LogType.System)
                            );
                        return functionReturn;
                    }
                    // Header fields are editable only while the stored status is Submitted. For
                    // any other status no header update is built, but the attachment and item
                    // changes below still go ahead.
                    if (iJMSStatus == (int)JMSStatus.Submitted)
                    {
                        odsParm = new DataSet();
                        // Each field is added only when the caller sent it, so null means "leave
                        // unchanged" rather than "clear".
                        if (ojms.jmsDetails.COMMITMENT_ID != null)
                        {
                            CSQLManager.MakeParm(ref odsParm, "COMMITMENT_ID", DBManager.DataTypes.Int, ojms.jmsDetails.COMMITMENT_ID.ToString(), DBManager.DBOperators.Equals);
                        }
                        if (ojms.jmsDetails.JMS_REF_NO != null)
                        {
                            CSQLManager.MakeParm(ref odsParm, "JMS_REF_NO", DBManager.DataTypes.Varchar, ojms.jmsDetails.JMS_REF_NO.ToString(), DBManager.DBOperators.Equals);
                        }
                        if (ojms.jmsDetails.JMS_DESCRIPTION != null)
                        {
                            CSQLManager.MakeParm(ref odsParm, "JMS_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsDetails.JMS_DESCRIPTION.ToString(), DBManager.DBOperators.Equals);
                        }

                        // The update is built only if some MakeParm call above added a row. For
                        // example, a request with all three fields null yields no header
                        // statement.
                        if (odsParm != null && odsParm.Tables.Count > 0 && odsParm.Tables[0].Rows.Count > 0)
                        {
                            // Auditing happens before the edit stamp is added, so at this call
                            // odsParm holds only the caller's fields.
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, Objects.NullType, -1, -1, "JMS_HDR", "JMS_ID", "", odsParm);

                            CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                            olsParms = new List<string>();
                            // UpdateHeader takes its arguments in this order: first the SET clause
                            // built from odsParm in the client's time zone, then the header id.
                            olsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParm));
                            olsParms.Add(ojms.jmsDetails.JMS_ID.ToString());

                            olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.UpdateHeader, olsParms));
                        }
                    }
                }

                // Attachments are processed for every header operation, keyed by whatever iJMSId
                // holds at this point.
                if (ojms.jmsAttachments != null && ojms.jmsAttachments.Count > 0)
                {
                    oDocument =  new CDocument(ref moBaton);
                    for (int i = 0; i < ojms.jmsAttachments.Count; i++)
                    {
                        if (ojms.jmsAttachments[i].OPERATION_ID == (int)DataBaseOperation.Add)
                        {
                            // Attachments of type JMSAttachment are files. When FILE_URL is
                            // non-empty it is handed to ManageFile and the new file id replaces
                            // OBJECT_ID; a null or empty URL keeps the OBJECT_ID the caller sent.
                            if (ojms.jmsAttachments[i].OBJECT_TYPE == ((int)DocumentType.JMSAttachment))
                            {
                                iFileId = -1;
                                iRevNo = -1;
                                if (ojms.jmsAttachments[i].FILE_URL != null && ojms.jmsAttachments[i].FILE_URL.Length > 0)
                                {
                                    // If ManageFile fails, FileInvalid is queued and the method
                                    // returns Failed before any statement in olsSQLs is executed.
                                    if (oDocument.ManageFile(Wrench_Shared.CEnumerator.Document.DocumentType.JMSAttachment, ojms.jmsAttachments[i].FILE_NAME, ojms.jmsAttachments[i].FILE_URL, "", 0, ref iFileId) != ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(
                                            GetMessage(Modules.Assessment, (int)AssessmentMsg.FileInvalid, null, (int)LogType.System)
                                            );
                                        return functionReturn;
                                    }
                                    // The new file id is written back into the caller's attachment
                                    // object, so the insert and the audit below both use it.
                                    ojms.jmsAttachments[i].OBJECT_ID = iFileId;
                                }
                            }
                            else
                            {
                                // Any other object type is treated as an existing document. Its
                                // INT_REV_NO is looked up by OBJECT_ID and becomes the
                                // attachment's revision; a failed lookup queues FileInvalid and
                                // returns Failed.
                                odsParm = new DataSet();
                                CSQLManager.MakeParm(ref odsParm, "IDOC_ID", DBManager.DataTypes.Int, ((int)ojms.jmsAttachments[i].OBJECT_ID).ToString(), DBManager.DBOperators.Equals);
                                if (oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iRevNo, odsParm) != ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(
                                        GetMessage(Modules.Assessment, (int)AssessmentMsg.FileInvalid, null, (int)LogType.System)
                                        );
                                    return functionReturn;
                                }
                            }

                            odsParm = new DataSet();
                            // iJMSId is the freshly generated id for an added sheet and the
                            // caller's id for an edited one.
                            CSQLManager.MakeParm(ref odsParm, "JMS_ID", DBManager.DataTypes.Int, iJMSId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "OBJECT_ID", DBManager.DataTypes.Int, ((int)ojms.jmsAttachments[i].OBJECT_ID).ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "OBJECT_TYPE", DBManager.DataTypes.Int, ((int)ojms.jmsAttachments[i].OBJECT_TYPE).ToString(), DBManager.DBOperators.Equals);
                            // iRevNo is reset for each file attachment, so a file attachment
                            // always gets -1 while a document attachment gets its revision.
                            CSQLManager.MakeParm(ref odsParm, "OBJECT_REV_NO", DBManager.DataTypes.Int, iRevNo.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "ATTACHMENT_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsAttachments[i].DESCRIPTION, DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "ATTACHED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "ATTACHED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                            olsSQLs.Add(CSQLManager.GetSQL("JMS_ATTACHMENTS", odsParm));

                            // The audit names the attached object by its type and id so the entry
                            // can be traced to the file or document.
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, (Objects)ojms.jmsAttachments[i].OBJECT_TYPE, (int)ojms.jmsAttachments[i].OBJECT_ID, 0, "JMS_ATTACHMENTS", "JMS_ID", "", odsParm);
                        }
                        else if (ojms.jmsAttachments[i].OPERATION_ID == (int)DataBaseOperation.Delete)
                        {
                            // Delete passes the sheet id, OBJECT_ID and OBJECT_TYPE to
                            // DeleteAttachment, in that order.
                            olsParms = new List<string>();
                            olsParms.Add(iJMSId.ToString());
                            olsParms.Add(((int)ojms.jmsAttachments[i].OBJECT_ID).ToString());
                            olsParms.Add(((int)ojms.jmsAttachments[i].OBJECT_TYPE).ToString());

                            olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteAttachment, olsParms));

                            // With no parameter set, the audit carries the row filter as text
                            // instead. For example, type 5, object 12 on sheet 7 gives
                            // "OBJECT_TYPE = 5 AND OBJECT_ID = 12 AND JMS_ID = 7".
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, (Objects)ojms.jmsAttachments[i].OBJECT_TYPE, (int)ojms.jmsAttachments[i].OBJECT_ID, (int)DataBaseOperation.Delete, "JMS_ATTACHMENTS", "", "OBJECT_TYPE = " + ojms.jmsAttachments[i].OBJECT_TYPE + " AND OBJECT_ID = " + ojms.jmsAttachments[i].OBJECT_ID + " AND JMS_ID = " + iJMSId, null);
                        }
                        else if (ojms.jmsAttachments[i].OPERATION_ID == (int)DataBaseOperation.Edit)
                        {
                            odsParm = new DataSet();
                            // The description is the only attachment field that can change, and it
                            // changes only when it is non-null.
                            if (ojms.jmsAttachments[i].DESCRIPTION != null)
                            {
                                CSQLManager.MakeParm(ref odsParm, "ATTACHMENT_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsAttachments[i].DESCRIPTION, DBManager.DBOperators.Equals);
                            }

                            // Unlike the header and item edits, this audit call runs even when no
                            // field was sent.
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, (Objects)ojms.jmsAttachments[i].OBJECT_TYPE, (int)ojms.jmsAttachments[i].OBJECT_ID, (int)DataBaseOperation.Edit, "JMS_ATTACHMENTS", "JMS_ID", "", odsParm);

                            // An UpdateAttachment statement is queued only when a description was
                            // supplied. Its arguments are the SET clause, the sheet id, OBJECT_ID
                            // and OBJECT_TYPE.
                            if (odsParm != null && odsParm.Tables.Count > 0 && odsParm.Tables[0].Rows.Count > 0)
                            {
                                olsParms = new List<string>();
                                olsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParm));
                                olsParms.Add(iJMSId.ToString());
                                olsParms.Add(((int)ojms.jmsAttachments[i].OBJECT_ID).ToString());
                                olsParms.Add(((int)ojms.jmsAttachments[i].OBJECT_TYPE).ToString());

                                olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment,(int)CAssessment.JointMeasurementSheetSQLs.UpdateAttachment, olsParms));
                            }
                        }
                    }
                }

                // Items are handled after attachments, and the reference loop for each item runs
                // straight after that item's own statement.
                if (ojms.jmsItems != null && ojms.jmsItems.Count > 0)
                {
                    for (int i = 0; i < ojms.jmsItems.Count; i++)
                    {
                        if (ojms.jmsItems[i].OPERATION_ID == (int)DataBaseOperation.Add)
                        {
                            // Each new item gets its own id from GetNextId. iItemId keeps it so
                            // the reference loop below can attach references to this new item.
                            iItemId = GetNextId(Identifiers.JMSItem);
                            odsParm = new DataSet();
                            CSQLManager.MakeParm(ref odsParm, "JMS_ID", DBManager.DataTypes.Int, iJMSId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "JMS_ITEM_ID", DBManager.DataTypes.Int, iItemId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "COMMITMENT_BOQ_ID", DBManager.DataTypes.Int, ojms.jmsItems[i].COMMITMENT_BOQ_ID.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "ITEM_SLNO", DBManager.DataTypes.Int, ((int)ojms.jmsItems[i].ITEM_SLNO).ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "WORK_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsItems[i].WORK_DESCRIPTION, DBManager.DBOperators.Equals);
                            // SUBMITTED_QTY is read with .Value, so a new item must carry a
                            // quantity. A null throws here, the catch queues ExceptionOccurred,
                            // and the method returns Failed.
                            CSQLManager.MakeParm(ref odsParm, "SUBMITTED_QTY", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_QTY.Value.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "SUBMITTER_REMARKS", DBManager.DataTypes.Varchar, ojms.jmsItems[i].SUBMITTER_REMARKS, DBManager.DBOperators.Equals);

                            // The measurement fields are optional on insert and are written only
                            // when supplied.
                            if (ojms.jmsItems[i].SUBMITTED_NUMBER != null)
                            {
                                CSQLManager.MakeParm(ref odsParm, "SUBMITTED_NUMBER", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_NUMBER.ToString(), DBManager.DBOperators.Equals);
                            }
                            if (ojms.jmsItems[i].SUBMITTED_LENGTH != null)
                            {
                                CSQLManager.MakeParm(ref odsParm, "SUBMITTED_LENGTH", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_LENGTH.ToString(), DBManager.DBOperators.Equals);
                            }
                            if (ojms.jmsItems[i].SUBMITTED_BREADTH != null)
                            {
                                CSQLManager.MakeParm(ref odsParm, "SUBMITTED_BREADTH", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_BREADTH.ToString(), DBManager.DBOperators.Equals);
                            }
                            if (ojms.jmsItems[i].SUBMITTED_HEIGHT != null)
                            {
                                CSQLManager.MakeParm(ref odsParm, "SUBMITTED_HEIGHT", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_HEIGHT.ToString(), DBManager.DBOperators.Equals);
                            }
                            // A new item gets both the created stamp and the last-edited stamp,
                            // each set to the current user.
                            CSQLManager.MakeParm(ref odsParm, "CREATED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "CREATED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                            olsSQLs.Add(CSQLManager.GetSQL("JMS_DTL", odsParm));

                            // The item insert is audited under the parent sheet, with the item's
                            // new id and the Add code.
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, Objects.JMSItem, iItemId, (int)DataBaseOperation.Add, "JMS_DTL", "JMS_ITEM_ID", "", odsParm);
                        }
                        else if (ojms.jmsItems[i].OPERATION_ID == (int)DataBaseOperation.Delete)
                        {
                            // Items are deleted by JMS_ITEM_ID alone.
                            olsParms = new List<string>();
                            olsParms.Add(((int)ojms.jmsItems[i].JMS_ITEM_ID).ToString());
                            olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteItem, olsParms));

                            // The audit filter text also names the sheet; for example, item 40 on
                            // sheet 7 gives "JMS_ITEM_ID = 40 AND JMS_ID = 7".
                            oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, Objects.JMSItem, (int)ojms.jmsItems[i].JMS_ITEM_ID, (int)DataBaseOperation.Delete, "JMS_DTL", "", "JMS_ITEM_ID = " + ojms.jmsItems[i].JMS_ITEM_ID + " AND JMS_ID = " + iJMSId, null);
                        }
                        else if (ojms.jmsItems[i].OPERATION_ID == (int)DataBaseOperation.Edit)
                        {
                            // iItemId is also set on edit, but the reference insert below uses the
                            // caller's JMS_ITEM_ID for any item that was not added in this call.
                            iItemId = (int)ojms.jmsItems[i].JMS_ITEM_ID;
                            odsParm = new DataSet();

                            // Which item fields may change depends on the status read in the Edit
                            // header branch: submitter fields while Submitted, approver fields
                            // once Approved. For any other status, including -1 when the header
                            // operation was not Edit, odsParm stays empty and no item update is
                            // built.
                            if (iJMSStatus == (int)JMSStatus.Submitted)
                            {
                                odsParm = new DataSet();
                                if (ojms.jmsItems[i].WORK_DESCRIPTION != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "WORK_DESCRIPTION", DBManager.DataTypes.Varchar, ojms.jmsItems[i].WORK_DESCRIPTION, DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTED_QTY != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTED_QTY", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_QTY.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTER_REMARKS != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTER_REMARKS", DBManager.DataTypes.Varchar, ojms.jmsItems[i].SUBMITTER_REMARKS, DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTED_NUMBER != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTED_NUMBER", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_NUMBER.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTED_LENGTH != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTED_LENGTH", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_LENGTH.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTED_BREADTH != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTED_BREADTH", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_BREADTH.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].SUBMITTED_HEIGHT != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "SUBMITTED_HEIGHT", DBManager.DataTypes.Double, ojms.jmsItems[i].SUBMITTED_HEIGHT.ToString(), DBManager.DBOperators.Equals);
                                }
                            }
                            else if (iJMSStatus == (int)JMSStatus.Approved)
                            {
                                odsParm = new DataSet();
                                if (ojms.jmsItems[i].APPROVED_QTY != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVED_QTY", DBManager.DataTypes.Double, ojms.jmsItems[i].APPROVED_QTY.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].APPROVER_REMARKS != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVER_REMARKS", DBManager.DataTypes.Varchar, ojms.jmsItems[i].APPROVER_REMARKS, DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].APPROVED_NUMBER != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVED_NUMBER", DBManager.DataTypes.Double, ojms.jmsItems[i].APPROVED_NUMBER.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].APPROVED_LENGTH != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVED_LENGTH", DBManager.DataTypes.Double, ojms.jmsItems[i].APPROVED_LENGTH.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].APPROVED_BREADTH != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVED_BREADTH", DBManager.DataTypes.Double, ojms.jmsItems[i].APPROVED_BREADTH.ToString(), DBManager.DBOperators.Equals);
                                }
                                if (ojms.jmsItems[i].APPROVED_HEIGHT != null)
                                {
                                    CSQLManager.MakeParm(ref odsParm, "APPROVED_HEIGHT", DBManager.DataTypes.Double, ojms.jmsItems[i].APPROVED_HEIGHT.ToString(), DBManager.DBOperators.Equals);
                                }
                            }

                            // As with the header, a statement is queued only when some field was
                            // supplied. The audit runs before the edit stamp is added.
                            if (odsParm != null && odsParm.Tables.Count > 0 && odsParm.Tables[0].Rows.Count > 0)
                            {
                                oTools.AuditChange(olDetails, Objects.JointMeasurementSheet, iJMSId, -1, AuditActions.Update, Objects.JMSItem, (int)ojms.jmsItems[i].JMS_ITEM_ID, (int)DataBaseOperation.Edit, "JMS_DTL", "JMS_ITEM_ID", "", odsParm);

                                CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                                // UpdateItem takes the SET clause followed by the item id.
                                olsParms = new List<string>();
                                olsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParm));
                                olsParms.Add(ojms.jmsItems[i].JMS_ITEM_ID.ToString());

                                olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.UpdateItem, olsParms));
                            }
                        }

                        // References are processed for each item whatever that item's own
                        // operation is.
                        if (ojms.jmsItems[i].JMSReferences != null && ojms.jmsItems[i].JMSReferences.Count > 0)
                        {
                            for (int j = 0; j < ojms.jmsItems[i].JMSReferences.Count; j++)
                            {
                                if (ojms.jmsItems[i].JMSReferences[j].OPERATION_ID == (int)DataBaseOperation.Add)
                                {
                                    odsParm = new DataSet();
                                    // A reference on an item added in this call must use iItemId,
                                    // because the generated id exists only there. For example, a
                                    // new item given id 41 gets its references inserted with
                                    // JMS_ITEM_ID 41.
                                    CSQLManager.MakeParm(ref odsParm, "JMS_ITEM_ID", DBManager.DataTypes.Int, (ojms.jmsItems[i].OPERATION_ID == (int)DataBaseOperation.Add ? iItemId : (int)ojms.jmsItems[i].JMS_ITEM_ID).ToString(), DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref odsParm, "OBJECT_ID", DBManager.DataTypes.Int, ((int)ojms.jmsItems[i].JMSReferences[j].OBJECT_ID).ToString(), DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref odsParm, "OBJECT_TYPE", DBManager.DataTypes.Int, ((int)ojms.jmsItems[i].JMSReferences[j].OBJECT_TYPE).ToString(), DBManager.DBOperators.Equals);

                                    // The revision is optional and is written only when supplied.
                                    if (ojms.jmsItems[i].JMSReferences[j].OBJECT_REV_NO != null)
                                    {
                                        CSQLManager.MakeParm(ref odsParm, "OBJECT_REV_NO", DBManager.DataTypes.Int, ((int)ojms.jmsItems[i].JMSReferences[j].OBJECT_REV_NO).ToString(), DBManager.DBOperators.Equals);
                                    }

                                    CSQLManager.MakeParm(ref odsParm, "CREATED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref odsParm, "CREATED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                                    olsSQLs.Add(CSQLManager.GetSQL("JMS_REFFERENCES", odsParm));
                                }
                                else if (ojms.jmsItems[i].JMSReferences[j].OPERATION_ID == (int)DataBaseOperation.Delete)
                                {
                                    // Reference deletion passes the item id, OBJECT_ID and
                                    // OBJECT_TYPE to DeleteRefDetail, in that order. Only the Add
                                    // and Delete codes are handled for references.
                                    olsParms = new List<string>(); olsParms.Add(((int)ojms.jmsItems[i].JMS_ITEM_ID).ToString());
                                    olsParms.Add(((int)ojms.jmsItems[i].JMSReferences[j].OBJECT_ID).ToString());
                                    olsParms.Add(((int)ojms.jmsItems[i].JMSReferences[j].OBJECT_TYPE).ToString());

                                    olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.DeleteRefDetail, olsParms));
                                }
                            }
                        }
                    }

                    // Whenever the item list is non-empty, the header's last-edited stamp is
                    // updated after all item statements, even if no item produced a statement.
                    odsParm = new DataSet();
                    CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref odsParm, "LAST_EDITED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(), DBManager.DBOperators.Equals);

                    olsParms = new List<string>();
                    olsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParm));
                    olsParms.Add(iJMSId.ToString());

                    olsSQLs.Add(CSQLManager.GetSQL(Modules.Assessment, (int)CAssessment.JointMeasurementSheetSQLs.UpdateHeader, olsParms));
                }

                // If nothing was queued, ExecuteSQL is not called and functionReturn stays Failed.
                // For example, an Edit of an Approved header with no attachments or items returns
                // Failed.
                if (olsSQLs.Count > 0)
                {
                    // The whole list goes to the database in this single call, and its result
                    // becomes the method's result.
                    functionReturn = oDBManager.ExecuteSQL(olsSQLs);
                }

                if(functionReturn == ReturnCode.Success)
                {
                    // After a successful batch, a non-null JMS_REF_NO is reported to
                    // CNumberGenerator with the sheet id. If that fails the result becomes
                    // DataBaseOperationFailed, but the batch has already run and the audit log
                    // below is still written.
                    if(ojms.jmsDetails.JMS_REF_NO != null)
                    {
                        CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);

                        if (oNumberGenerator.UpdateNumberGenerationStatus(ojms.jmsDetails.JMS_REF_NO, (int)DocumentType.JointMeasurementSheet, iJMSId) != ReturnCode.Success)
                        {
                            functionReturn = ReturnCode.DataBaseOperationFailed;
                        }
                    }

                    // Only a new sheet's id is copied back into the caller's object, which lets
                    // the caller see the id of the row just inserted.
                    if(ojms.jmsDetails.OPERATION_ID == (int)DataBaseOperation.Add)
                    {
                        ojms.jmsDetails.JMS_ID = iJMSId;
                    }
                    
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The audit entries gathered throughout the method are logged only here, so
                    // nothing is logged for a request that failed before or during ExecuteSQL.
                    oUtility.LogOperation(olDetails);
                }

            }
            catch (Exception ex)
            {
                // The exception text is passed as the message argument. functionReturn is not
                // reset, so it keeps the value it held when the exception was raised: Failed
                // before ExecuteSQL, and possibly Success after it.
                olsSystemMessages = new List<string>();
                olsSystemMessages.Add(ex.Message);
                moBaton.Messages.Add(GetMessage(Modules.Assessment, (int)AssessmentMsg.ExceptionOccurred, olsSystemMessages, (int)LogType.System));
            }
            finally
            {
                // This runs on every exit path, including the early returns inside the try block,
                // so each entry diagnosis has a matching exit.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null; oDBManager = null; oTools = null; olsSystemMessages = null;
            }

            return functionReturn;
        }
    }
}
